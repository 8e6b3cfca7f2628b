/*
 * Finds USB devices through WinUsbLib.DeviceManagement by the device-interface GUID stored in the
 * resources and keeps an ObservableCollection of UsbDevice entries matched to them. The
 * constructor fills the given list from one scan. refreshUsbDeviceList rescans and reconciles
 * JSDDataSource's list by path, appending new devices and updating Available. RegDevNotification
 * registers the main window for device notifications for one path.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Linq;
using JSD100MALib.Model;
using JSD100MALib.Properties;
using System.Collections.ObjectModel;

namespace JSD100MALib
{
    public class UsbDeviceDiscovery
    {
        public const int TORNEVIOVendorId = 0x04D8; // vendor ID
        public const int JSDProductId = 0xFD3F;    // JSD 100/MA product ID for gray device

        /// <summary>
        /// GUID string read from resources and parsed again each time a scan or registration needs
        /// it.
        /// </summary>
        private string WinUsbLib_GUID_STRING;

        WinUsbLib.DeviceManagement usbDeviceManagement;

        /// <summary>
        /// Appends one entry per path found without checking what the list already holds; when
        /// nothing is found the list is left as it is.
        /// </summary>
        public UsbDeviceDiscovery(ObservableCollection<UsbDevice> list)
        {
            this.WinUsbLib_GUID_STRING = Resources.WinUsbGUID;
            this.usbDeviceManagement = new WinUsbLib.DeviceManagement();

            this._detected = new List<UsbDevice>();

            this._devicePaths = new List<string>();

            this._list = list;

            bool found;
            Guid guid = new Guid(WinUsbLib_GUID_STRING);
            found = usbDeviceManagement.FindDeviceFromGuid(guid, ref _devicePaths);
            if (found)
            {
                for (int i = 0; i < _devicePaths.Count; i++)
                {
                    UsbDevice dev = new UsbDevice(_devicePaths[i]);
                    _list.Add(dev);
                }
            }
        }

        /// <summary>
        /// Works on JSDDataSource.Instance.UsbDeviceList, whatever list the constructor was given,
        /// and matches devices to its entries by path.
        /// </summary>
        public void refreshUsbDeviceList()
        {
            this._list = JSD100MALib.Model.JSDDataSource.Instance.UsbDeviceList;
            // Paths are cleared before each scan and refilled by FindDeviceFromGuid.
            this._devicePaths.Clear();
            bool found;
            Guid guid = new Guid(WinUsbLib_GUID_STRING);
            found = usbDeviceManagement.FindDeviceFromGuid(guid, ref _devicePaths);
            if (found)
            {
                for (int i = 0; i < _devicePaths.Count; i++)
                {
                    // Built for every path but used only when the path is new.
                    UsbDevice dev = new UsbDevice(_devicePaths[i]);
                    // A path not in the list yet means a new device, which is appended.
                    if (deviceInList(_list, _devicePaths[i]) == false)
                    {
                        _list.Add(dev);
                    }
                    else
                    {
                        // The entry with this path
                        UsbDevice listed = _list.First(d => d.PathName == _devicePaths[i]);
                        // Device is not already connected
                        if (listed.Connected != true)
                        {
                            // A listed device counts as available only while it is not connected.
                            listed.Available = true;
                        }
                        else
                        {
                            listed.Available = false;
                        }
                    }
                }
                // Entries whose paths were not found are marked unavailable but kept. The check
                // runs only when the list outnumbers the paths: with 3 entries and 2 paths, the
                // missing one is marked. Appending new paths above raises the list count, so
                // swapping one device for another still triggers the check.
                if (_devicePaths.Count < _list.Count)
                {
                    for (int k = 0; k < _list.Count; k++)
                    {
                        string pathName = _list[k].PathName;
                        if (deviceInList(_devicePaths, pathName) == false)
                            _list[k].Available = false;
                    }
                }
            }
            else
            {
                // When no device is found, the list is emptied entirely.
                _list.Clear();
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive path comparison; the overload below does the same
        /// over plain path strings.
        /// </summary>
        private bool deviceInList(ObservableCollection<UsbDevice> list, string devicePath)
        {
            string listedPath;
            for (int i = 0; i < list.Count; i++)
            {
                listedPath = list[i].PathName;
                if (listedPath == devicePath)
                    return true;
            }
            return false;
        }

        private bool deviceInList(List<string> list, string devicePath)
        {
            string listedPath;
            for (int i = 0; i < list.Count; i++)
            {
                listedPath = list[i];
                if (listedPath == devicePath)
                    return true;
            }
            return false;
        }
    
        IntPtr deviceNotificationHandle;
        IntPtr windowHandle;
        ObservableCollection<JSD100MALib.Model.UsbDevice> _list;

        List<JSD100MALib.Model.UsbDevice> _detected;
        List<string> _devicePaths;

        internal void Destroy()
        {
        }

        /// <summary>
        /// WindowInteropHelper returns a zero handle until the main window has been created, so
        /// this needs a created main window. On failure the stored window handle is reset to zero.
        /// </summary>
        public void RegDevNotification(string devPath)
        {
            Guid guid = new Guid(WinUsbLib_GUID_STRING);
            // Notifications go to the application's main window.
            windowHandle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
            bool success = usbDeviceManagement.RegisterForDeviceNotifications(devPath, windowHandle, guid, ref deviceNotificationHandle);
            if (!success)
            {
                windowHandle = new IntPtr(0);
            }
        }
        private void MergeDetectedDevices()
        { }
    }
}
