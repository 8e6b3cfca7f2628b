// A stand-in for the outside library WinUsbLib (the unit's USB link through WinUSB), which no
// package registry serves. Written from the project's callers (002_JSD100MALib/src/
// UsbDeviceDiscovery.cs and Model/UsbDevice.cs, and the commands 001_JSD100MASetIP sends): only
// the members they use. No USB is touched: it presents one unit that answers the command framing
// itself, starting from a plain factory state and keeping what is set.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace WinUsbLib
{
    public class DeviceManagement
    {
        /// <summary>
        /// Adds the path of the one unit; the serial number follows the last '&amp;'.
        /// </summary>
        public bool FindDeviceFromGuid(Guid guid, ref List<string> devicePaths)
        {
            devicePaths.Add(@"\\?\usb#vid_04d8&pid_fd3f&" + Unit.UsbSerial + "#{" + guid + "}");
            return true;
        }

        /// <summary>
        /// There are no device arrival or removal messages here, so nothing is registered.
        /// </summary>
        public bool RegisterForDeviceNotifications(string devPath, IntPtr windowHandle, Guid guid, ref IntPtr notificationHandle)
        {
            return false;
        }
    }

    public class WinUsbLibDevice
    {
        private bool _open;
        private readonly StringBuilder _request = new StringBuilder();
        private readonly List<byte> _reply = new List<byte>();

        public bool OpenUsbDev(string path)
        {
            _open = path != null && path.Contains("&" + Unit.UsbSerial + "#");
            return _open;
        }

        public void InitializeDevice(uint writeTimeout, uint readTimeout)
        {
        }

        public void CloseUsbDev()
        {
            _open = false;
            _request.Length = 0;
            _reply.Clear();
        }

        public bool IsClosedUsbDev
        {
            get { return !_open; }
        }

        public bool IsInValidUsbDev()
        {
            return !_open;
        }

        /// <summary>
        /// Each request that ends in CR is answered at once; the reply waits for Read.
        /// </summary>
        public bool Write(byte[] buf, uint len, ref uint written)
        {
            if (!_open)
                return false;

            _request.Append(Encoding.ASCII.GetString(buf, 0, (int)len));
            string text = _request.ToString();
            int end;
            while ((end = text.IndexOf('\r')) >= 0)
            {
                _reply.AddRange(Encoding.UTF8.GetBytes(Unit.Answer(text.Substring(0, end)) + "\r"));
                text = text.Substring(end + 1);
            }
            _request.Length = 0;
            _request.Append(text);
            written = len;
            return true;
        }

        /// <summary>
        /// Copies up to len bytes of the pending reply to the start of buf. With nothing pending it
        /// waits timeoutMs and returns false.
        /// </summary>
        public bool Read(ref byte[] buf, uint len, ref uint received, uint timeoutMs)
        {
            received = 0;
            if (!_open || _reply.Count == 0)
            {
                Thread.Sleep((int)timeoutMs);
                return false;
            }
            int count = Math.Min((int)len, _reply.Count);
            _reply.CopyTo(0, buf, 0, count);
            _reply.RemoveRange(0, count);
            received = (uint)count;
            return true;
        }
    }

    /// <summary>
    /// The one unit: the values last set for each command, shared by every handle.
    /// </summary>
    static class Unit
    {
        internal const string UsbSerial = "1001";

        // Plain factory state; the address is the link-local one the set-IP tool derives from
        // the serial number (169.254.1.1 followed by its last two digits).
        private static readonly Dictionary<string, string[]> _values = new Dictionary<string, string[]>
        {
            { "jsd100.sys.ip", new[] { "169.254.1.101", "255.255.255.0", "169.254.1.1" } },
            { "jsd100.sys.dns", new[] { "0.0.0.0", "0.0.0.0" } },
            { "jsd100.sys.ntp", new[] { "0.0.0.0" } },
            { "jsd100.sys.netname", new[] { "UNIT" + UsbSerial } },
            { "jsd100.sys.serial_number", new[] { UsbSerial } },
            { "jsd100.sys.time", new[] { ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() } },
            { "jsd100.sys.temperature", new[] { "2500" } },
            { "jsd100.sys.di80", new[] { "0" } },
            { "jsd100.sys.di84", new[] { "0" } },
        };

        // Commands that only report that they ran. A save answers a positive result, which is
        // the library's success (Config.saveSettings_ResponseReceived); the SD backup answers 0.
        private static readonly Dictionary<string, string> _fixed = new Dictionary<string, string>
        {
            { "jsd100.sys.save_settings", "1" },
            { "jsd100.sys.save_settings_sd", "0" },
            { "CopyPicCodeToRestoreFlash", "0" },
            { "checkextflash", "Flash0 ok\tFlash1 ok\tFlash2 ok" },
        };

        /// <summary>
        /// A request with parameters sets them and is answered with them (the echo); one without
        /// is answered with the values last set. What is sent on the RS485 line (tx485) comes back
        /// on rx485.
        /// </summary>
        internal static string Answer(string request)
        {
            string[] parts = request.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "Bad command";

            string name = parts[0] == "tx485" ? "rx485" : parts[0];
            lock (_values)
            {
                string result;
                if (_fixed.TryGetValue(name, out result))
                    return result;

                if (parts.Length > 1)
                {
                    string[] values = new string[parts.Length - 1];
                    Array.Copy(parts, 1, values, 0, values.Length);
                    _values[name] = values;
                    return string.Join("\t", values);
                }

                string[] last;
                if (_values.TryGetValue(name, out last))
                    return string.Join("\t", last);
            }
            return "Bad command";
        }
    }
}
