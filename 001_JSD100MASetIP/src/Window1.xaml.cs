/*
 * Lets a technician configure and test units attached over USB, one selected unit at a time. A
 * discovery object fills an observable device list, and selecting an entry connects to that unit
 * and reads its network settings, host name and serial number into dependency properties. Each
 * button handler sends tab-separated, carriage-return-terminated text commands to the selected
 * unit and reads one reply per command. Handlers show a wait cursor for the exchange and restore
 * it in a finally block. Key presses check that cursor to tell whether a command is still running.
 * Reading or writing the serial number also updates the derived address that SetSerialIP writes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using JSD100MALib;
using JSD100MALib.Model;
using System.Reflection;
using System.Net;

namespace JSD100MASetIP
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        #region Constants

        /// <summary>
        /// Values that SetDefaultIP writes before pushing settings. csDefaultIP also seeds _AutoIP,
        /// whose last octet is replaced once a serial number has been read.
        /// </summary>
        const string csDefaultIP = "169.254.1.10";
        const string csDefaultSubMask = "255.255.255.0";
        const string csDefaultGateway = "169.254.1.1";
        const string csDefaultDns1 = "8.8.8.8";
        const string csDefaultDns2 = "8.8.4.4";
        const string csDefaultNtp = "pool.ntp.org";
        /// <summary>
        /// Values assigned to UsbDevice.ReadTimeout. The short one is used for ordinary query/reply
        /// commands, and cUsbReadTimeoutCopyPic for save and copy commands that take longer to
        /// answer.
        /// </summary>
        const int cUsbReadtimeout = 1000;
        const int cUsbReadTimeoutCopyPic = 15000;
        const int cUsbReadTimeoutCopySd = 10000;
		#endregion

		#region Private Properties

		/// <summary>
		/// Assembly version string, set once in the constructor and appended to the window title.
		/// </summary>
		string _version;
		/// <summary>
		/// Holds the device's read timeout while SetAesUpdateRate reads the save reply, so that it
		/// can be put back afterwards.
		/// </summary>
		int _UsbReadTimeout = cUsbReadtimeout;

        string _AutoIP = csDefaultIP;

        /// <summary>
        /// Shared with UsbDeviceDiscovery, which is given this collection in the constructor.
        /// Window_Loaded wraps it in a view for the list box.
        /// </summary>
        private ObservableCollection<UsbDevice> _usbDevices = new ObservableCollection<UsbDevice>();


        /// <summary>
        /// View over _usbDevices that serves as the list box's ItemsSource. It is created in
        /// Window_Loaded.
        /// </summary>
        private ListCollectionView _viewUsbDevices;

        /// <summary>
        /// Kept in a field for the window's lifetime once it has been constructed over _usbDevices.
        /// </summary>
        private UsbDeviceDiscovery _usbDiscovery;
		#endregion


		#region DependencyProperties

		/// <summary>
		/// Editable unit settings. The handlers read these properties when building commands and
		/// write them when replies arrive. The registered defaults are shown until a unit is read,
		/// and they differ from the cs* constants that SetDefaultIP applies.
		/// </summary>
		public static readonly DependencyProperty IPAddressProperty =
			DependencyProperty.Register("IPAddress", typeof(string), typeof(Window1),
			new UIPropertyMetadata("192.168.1.200"));
        public String IPAddress
        {
            get { return (String)GetValue(IPAddressProperty); }
            set { SetValue(IPAddressProperty, value); }
        }

        public static readonly DependencyProperty SubMaskProperty =
            DependencyProperty.Register("SubMask", typeof(String), typeof(Window1),
            new UIPropertyMetadata("255.255.255.0"));
        public String SubMask
        {
            get { return (String)GetValue(SubMaskProperty); }
            set { SetValue(SubMaskProperty, value); }
        }

        public static readonly DependencyProperty GatewayProperty =
            DependencyProperty.Register("Gateway", typeof(String), typeof(Window1),
            new UIPropertyMetadata("192.168.1.1"));
        public String Gateway
        {
            get { return (String)GetValue(GatewayProperty); }
            set { SetValue(GatewayProperty, value); }
        }

        public static readonly DependencyProperty Dns1Property =
            DependencyProperty.Register("Dns1", typeof(String), typeof(Window1),
            new UIPropertyMetadata("8.8.8.8"));
        public String Dns1
        {
            get { return (String)GetValue(Dns1Property); }
            set { SetValue(Dns1Property, value); }
        }

        public static readonly DependencyProperty Dns2Property =
            DependencyProperty.Register("Dns2", typeof(String), typeof(Window1),
            new UIPropertyMetadata("8.8.4.4"));
        public String Dns2
        {
            get { return (String)GetValue(Dns2Property); }
            set { SetValue(Dns2Property, value); }
        }

        public static readonly DependencyProperty NtpProperty =
            DependencyProperty.Register("Ntp", typeof(String), typeof(Window1),
            new UIPropertyMetadata("pool.ntp.org"));
        public String Ntp
        {
            get { return (String)GetValue(NtpProperty); }
            set { SetValue(NtpProperty, value); }
        }

        public static readonly DependencyProperty HostNameProperty =
            DependencyProperty.Register("HostName", typeof(String), typeof(Window1),
            new UIPropertyMetadata("Hostname"));
        public String HostName
        {
            get { return (String)GetValue(HostNameProperty); }
            set { SetValue(HostNameProperty, value); }
        }

        /// <summary>
        /// After any read from a unit, UpdateUI and SetSerial left-pad this value with zeros to at
        /// least six characters.
        /// </summary>
        public static readonly DependencyProperty UnitSerialNumberProperty =
            DependencyProperty.Register("UnitSerialNumber", typeof(String), typeof(Window1),
            new UIPropertyMetadata("00000"));
        public String UnitSerialNumber
        {
            get { return (String)GetValue(UnitSerialNumberProperty); }
            set { SetValue(UnitSerialNumberProperty, value); }
        }
        #endregion


        #region Public Methods

        public Window1()
		{
			// Controls must exist before Title is extended and before Window_Loaded touches them.
			InitializeComponent();

			_version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			Title += (" v" + _version);

			//Start Discovery of JSD100 Devices connected with USB, all types networked devices
			//are not filled in the list 
			_usbDiscovery = new UsbDeviceDiscovery(_usbDevices);
			// Discovery here covers USB devices only, so the data source's network discoverer is
			// torn down right after the USB discovery starts.
			JSDDataSource.Instance.DestroyNetDeviceDiscoverer();

			// List setup and command-line handling wait until the window has loaded.
			this.Loaded += Window_Loaded;
		}
		#endregion


		#region Private Methods


		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			//Init list of USB devices
			_viewUsbDevices = new ListCollectionView(_usbDevices);
            // Binding happens here, not in the constructor, so the list is set up only once the
            // window has loaded.
            usbDeviceList.ItemsSource = _viewUsbDevices;
            // The "not found" notice stays visible until usbDeviceListSelChng sees a selection.
            UsbDeviceNotFoundTxtBlk.Visibility = Visibility.Visible;

            // Get the command line args
            string[] cmdLine = System.Environment.GetCommandLineArgs();
            int result = 0;
            // Each argument, including the executable path in position zero, is compared exactly
            // and case-sensitively. "ultra" reveals the default-IP and serial-number controls.
            // "ultratest" reveals the same controls plus TestGroup.
            foreach (string s in cmdLine)
            {
                result = string.Compare(s, "ultra");
                if (result == 0)
                {
                    SetDefaultIpBtn.Visibility = Visibility.Visible;
                    SetSerialNumber.Visibility = Visibility.Visible;
                    UnitSerialNumberBox.IsReadOnly = false;
                }
                result = string.Compare(s, "ultratest");
                if (result == 0)
                {
                    SetDefaultIpBtn.Visibility = Visibility.Visible;
                    SetSerialNumber.Visibility = Visibility.Visible;
                    UnitSerialNumberBox.IsReadOnly = false;
                    TestGroup.Visibility = Visibility.Visible;
                }
            }
            // If TestGroup is still collapsed after the arguments are checked, the window is
            // narrowed to 650.
            if (TestGroup.Visibility == Visibility.Collapsed)
                this.Width = 650;
		}

        /// <summary>
        /// Send network settings to jsd100 server. Have to read confirmation back so out buffer
        /// doesn't get backed up.
        /// </summary>
        private void SetIP(object sender, RoutedEventArgs e)
        {
            // Pushes whatever the IP, DNS and NTP properties currently hold. The host name and
            // serial number are not sent.
            SetUnitIP();

            usbDeviceList.Focus();
        }

        /// <summary>
        /// Replaces the address, mask, gateway, DNS and NTP values with the constants, then pushes
        /// them. The host name is left as it is.
        /// </summary>
        private void SetDefaultIP(object sender, RoutedEventArgs e)
        {
            IPAddress = csDefaultIP;
            SubMask = csDefaultSubMask;
            Gateway = csDefaultGateway;
            Dns1 = csDefaultDns1;
            Dns2 = csDefaultDns2;
            Ntp = csDefaultNtp;

            SetUnitIP();

            usbDeviceList.Focus();
        }

        private void SetSerialIP(object sender, RoutedEventArgs e)
        {
            // _AutoIP only carries the serial-derived octet after UpdateUI or SetSerial has run.
            // Before that it is csDefaultIP. DNS and NTP keep their current values.
            IPAddress = _AutoIP;
            SubMask = csDefaultSubMask;
            Gateway = csDefaultGateway;

            SetUnitIP();

            usbDeviceList.Focus();
        }

        /// <summary>
        /// Requires a selected unit, because SelectedItem is dereferenced without a check. The
        /// related buttons are enabled only once usbDeviceListSelChng has handled a selection.
        /// Sends ip, dns and ntp settings in that order, reading and discarding one reply after
        /// each so replies do not pile up. It then issues save_settings.
        /// </summary>
        private void SetUnitIP()
        {
            string sResult = null;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            // Resets the short timeout in case an earlier handler left the longer one in place.
            usbDevice.ReadTimeout = cUsbReadtimeout;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                string strCommand = string.Format("jsd100.sys.ip\t{0}\t{1}\t{2}\r", IPAddress, SubMask, Gateway);
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);

                strCommand = string.Format("jsd100.sys.dns\t{0}\t{1}\r", Dns1, Dns2);
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);

                strCommand = string.Format("jsd100.sys.ntp\t{0}\r", Ntp);
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);

                strCommand = "jsd100.sys.save_settings\r";
                usbDevice.Send(strCommand);
                // The save reply gets the longer timeout. It is set back to the short one
                // afterwards, but only if this read returns without throwing.
                usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;
                usbDevice.Read(ref sResult);
                usbDevice.ReadTimeout = cUsbReadtimeout;
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        /// <summary>
        /// Take network setting from node and display.
        /// </summary>
        private void usbDeviceListSelChng(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, the notice is shown and the controls that act on the
            // selected unit are disabled again, since their handlers dereference SelectedItem.
            if (usbDeviceList.SelectedItem == null)
            {
                UsbDeviceNotFoundTxtBlk.Visibility = Visibility.Visible;
                UsbDeviceFoundTxtBlk.Visibility = Visibility.Collapsed;
                SetIpBtn.IsEnabled = false;
                IpSettingsGroup.IsEnabled = false;
                HostNameBox.IsEnabled = false;
                UnitSerialNumberBox.IsEnabled = false;
                SetHostName.IsEnabled = false;
                SetSerialNumber.IsEnabled = false;
                RefreshBtn.IsEnabled = false;
                SetDefaultIpBtn.IsEnabled = false;
                TestGroup.IsEnabled = false;
                return;
            }

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            // Connect runs on every new selection, before any queries are sent.
            usbDevice.Connect();

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                // UpdateUI runs before the controls are enabled. If a query fails and throws, the
                // remaining enabling steps are skipped, and only the cursor and focus are
                // restored.
                UpdateUI();

                SetIpBtn.IsEnabled = true;
                UsbDeviceNotFoundTxtBlk.Visibility = Visibility.Collapsed;
                // Text is blanked as well as collapsed.
                UsbDeviceNotFoundTxtBlk.Text = " ";
                UsbDeviceFoundTxtBlk.Visibility = Visibility.Visible;
                IpSettingsGroup.IsEnabled = true;
                HostNameBox.IsEnabled = true;
                UnitSerialNumberBox.IsEnabled = true;
                SetHostName.IsEnabled = true;
                SetSerialNumber.IsEnabled = true;
                RefreshBtn.IsEnabled = true;
                SetDefaultIpBtn.IsEnabled = true;
                TestGroup.IsEnabled = true;
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }


        private void SetName(object sender, RoutedEventArgs e)
        {
            string upperHostName = null;
            string sResult = null;

            // Uppercased with the current culture. The property is updated so the box shows
            // exactly what is sent.
            upperHostName = HostName.ToUpper();
            HostName = upperHostName;

            // Requires a selected unit, because SelectedItem is dereferenced without a check.
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            usbDevice.ReadTimeout = cUsbReadtimeout;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                string strCommand = "jsd100.sys.netname" + '\t';
                strCommand = strCommand + upperHostName + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);

                strCommand = "jsd100.sys.save_settings\r";
                usbDevice.Send(strCommand);
                // Longer timeout for the save reply, as in SetUnitIP.
                usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;
                usbDevice.Read(ref sResult);
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        private void SetSerial(object sender, RoutedEventArgs e)
        {
            int lastOctetStart;
            string newAutoIP;
            string sResult = null;
            string serialReply = null;

            // Requires a selected unit, because SelectedItem is dereferenced without a check.
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            usbDevice.ReadTimeout = cUsbReadtimeout;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Writes the typed serial number, then queries it back, so that the displayed
                // value and _AutoIP come from what the unit reports rather than from the text box.
                string strCommand = "jsd100.sys.serial_number" + '\t';
                strCommand = strCommand + UnitSerialNumber + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);

                strCommand = "jsd100.sys.serial_number" + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
                // A null reply would throw here before any padding or saving happens.
                serialReply = sResult.Trim('\r');
                int iLen = serialReply.Length;
                // Left-pads with zeros to six characters. For example, reply "1234" has length 4,
                // so 6 - 4 = 2 zeros are added, giving "001234". A reply of six or more characters
                // is kept as is.
                if (iLen < 6)
                {
                    iLen = 6 - iLen;
                    String sSerNmLead = null;
                    while (iLen > 0)
                    {
                        sSerNmLead = sSerNmLead + "0";
                        iLen--;
                    }
                    UnitSerialNumber = sSerNmLead;
                    UnitSerialNumber += serialReply;
                }
                else
                {
                    UnitSerialNumber = serialReply;
                }
                lastOctetStart = _AutoIP.LastIndexOf('.') + 1;
                newAutoIP = _AutoIP.Remove(lastOctetStart);
                // UnitSerialNumber has at least six characters at this point, so taking the last
                // two is always in range.
                newAutoIP = newAutoIP + '1' + UnitSerialNumber.Substring(UnitSerialNumber.Length - 2);
                _AutoIP = newAutoIP;
                // Settings are saved only after the read-back and the _AutoIP update have
                // succeeded.
                strCommand = "jsd100.sys.save_settings\r";
                usbDevice.Send(strCommand);
                usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;
                usbDevice.Read(ref sResult);
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        /// <summary>
        /// Push current network settings from device.
        /// </summary>
        private void Refresh(object sender, RoutedEventArgs e)
        {
            // Clears the previous test result before re-reading.
            TestResultTxtBlk.Text = null;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Re-reads the selected unit's settings without reconnecting.
                UpdateUI();
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        /// <summary>
        /// Get the node network settings and update UI.
        /// </summary>
        private void UpdateUI()
        {
            // Each query gets its own reply variable.
            string sResult1 = null;
            string sResult2 = null;
            string sResult3 = null;
            string sResult4 = null;
            string sResult5 = null;
            string[] fields;
            int lastOctetStart;
            string newAutoIP;

            // Runs five queries in a fixed order: ip, dns, ntp, netname, serial_number. Each reply
            // is read before the next command is sent.
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            string strCommand = "jsd100.sys.ip\r";
            usbDevice.Send(strCommand);
            usbDevice.Read(ref sResult1);
            // The reply is trimmed of carriage returns and split on tabs. It must yield at least
            // three fields, or the indexing below throws and the remaining queries are skipped.
            string ipSettings = sResult1.Trim('\r');
            fields = ipSettings.Split('\t');
            IPAddress = fields[0];
            SubMask = fields[1];
            Gateway = fields[2];

            strCommand = "jsd100.sys.dns\r";
            usbDevice.Send(strCommand);
            usbDevice.Read(ref sResult2);
            string dnsServers = sResult2.Trim('\r');
            // At least two tab-separated fields are required, the same way as for the ip reply.
            fields = dnsServers.Split('\t');
            Dns1 = fields[0];
            Dns2 = fields[1];

            strCommand = "jsd100.sys.ntp\r";
            usbDevice.Send(strCommand);
            usbDevice.Read(ref sResult3);
            Ntp = sResult3.Trim('\r');

            strCommand = "jsd100.sys.netname\r";
            usbDevice.Send(strCommand);
            usbDevice.Read(ref sResult4);
            // Trim() here strips all surrounding whitespace, not only '\r'.
            HostName = sResult4.Trim();

            strCommand = "jsd100.sys.serial_number\r";
            usbDevice.Send(strCommand);
            usbDevice.Read(ref sResult5);

            string serialReply = sResult5.Trim('\r');
            // Either of these two serial values unlocks the serial-number box and shows
            // SerialNumberError instead of HostNameError. The else branch does not make the box
            // read-only again, so once unlocked it stays editable for the rest of the session.
            if (serialReply == "12345" || serialReply == "012345")
            {
                SetSerialNumber.Visibility = Visibility.Visible;
                UnitSerialNumberBox.IsReadOnly = false;
                SerialNumberError.Visibility = Visibility.Visible;
                HostNameError.Visibility = Visibility.Collapsed;
            }
            else
            {
                SerialNumberError.Visibility = Visibility.Collapsed;
                HostNameError.Visibility = Visibility.Visible;
            }

            // Same six-character zero padding as in SetSerial. For example, "12345" becomes
            // "012345".
            int iLen = serialReply.Length;
            if (iLen < 6)
            {
                iLen = 6 - iLen;
                String sSerNmLead = null;
                while (iLen > 0)
                {
                    sSerNmLead = sSerNmLead + "0";
                    iLen--;
                }
                UnitSerialNumber = sSerNmLead;
                UnitSerialNumber += serialReply;
            }
            else
            {
                UnitSerialNumber = serialReply;
            }
            // Recomputes _AutoIP from the padded serial number. See the worked example at the
            // field.
            lastOctetStart = _AutoIP.LastIndexOf('.') + 1;
            newAutoIP = _AutoIP.Remove(lastOctetStart);
            newAutoIP = newAutoIP + '1' + UnitSerialNumber.Substring(UnitSerialNumber.Length - 2);
            _AutoIP = newAutoIP;
        }

        /// <summary>
        /// Test RS485 lines.
        /// </summary>
        private void TestRS485(object sender, RoutedEventArgs e)
        {
            // Sends "test!" with tx485, discards the acknowledgement, then asks rx485 for what was
            // received. The test passes only if that reply ends with "test!\r". No ReadTimeout is
            // set, so the device keeps whatever value the last handler left.
            string sResult = null;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                string strCommand = "tx485" + '\t' + "test!" + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);

                strCommand = "rx485" + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
                if (sResult.EndsWith("test!\r"))
                {
                    TestResultTxtBlk.Foreground = Brushes.Blue;
                    TestResultTxtBlk.Text = "\tTest Pass";
                }
                else
                {
                    TestResultTxtBlk.Foreground = Brushes.Red;
                    TestResultTxtBlk.Text = "Test Failed :" + sResult;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }
        /// <summary>
        /// Test External Flash memory chips.
        /// </summary>
        private void TestFlash(object sender, RoutedEventArgs e)
        {
            // Positions of the three "FlashN ok" markers in the reply. A value of -1 means the
            // marker is absent.
            string sResult = null;
            int flash0;
            int flash1;
            int flash2;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            usbDevice.ReadTimeout = cUsbReadtimeout;
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                TestResultTxtBlk.Foreground = Brushes.Black;
                TestResultTxtBlk.Text = "\tTesting Flash";

                string strCommand = "checkextflash" + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
                flash0 = sResult.IndexOf("Flash0 ok");
                flash1 = sResult.IndexOf("Flash1 ok");
                flash2 = sResult.IndexOf("Flash2 ok");
                // Passes only if all three markers appear, in any order.
                if ((flash0 != -1) && (flash1 != -1) && (flash2 != -1))
                {
                    TestResultTxtBlk.Foreground = Brushes.Blue;
                    TestResultTxtBlk.Text = "\tTest Pass";
                }
                else
                {
                    // sResult is reused to build the failure list. For example, if only Flash1 is
                    // missing, the text becomes "Test Failed :\nFlash 1 ".
                    sResult = "\n";
                    sResult += (flash0 >= 0) ? "" : "Flash 0 ";
                    sResult += (flash1 >= 0) ? "" : "Flash 1 ";
                    sResult += (flash2 >= 0) ? "" : "Flash 2 ";
                    TestResultTxtBlk.Foreground = Brushes.Red;
                    TestResultTxtBlk.Text = "Test Failed :" + sResult;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }
        /// <summary>
        /// Copy Boot code to top of Flash.
        /// </summary>
        private void CopyPicFlash(object sender, RoutedEventArgs e)
        {
            string sResult = null;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                string strCommand = "CopyPicCodeToRestoreFlash" + '\r';
                usbDevice.Send(strCommand);
                // Copying gets the longer timeout. Only an exact "0\r" reply counts as success.
                usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;
                usbDevice.Read(ref sResult);
                usbDevice.ReadTimeout = cUsbReadtimeout;
                if (sResult != "0\r")
                {
                    TestResultTxtBlk.Foreground = Brushes.Red;
                    TestResultTxtBlk.Text = "Copy PIC To Flash Failed :" + sResult;
                }
                else
                {
                    TestResultTxtBlk.Foreground = Brushes.Blue;
                    TestResultTxtBlk.Text = "\tCopied PIC To Flash";
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        /// <summary>
        /// Copy user settings from Flash to SD..
        /// </summary>
        private void CopyToSd(object sender, RoutedEventArgs e)
        {
            string sResult = null;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                TestResultTxtBlk.Foreground = Brushes.Black;
                TestResultTxtBlk.Text = "\tSaving Settings To SD";

                // Same success rule as CopyPicFlash: an exact "0\r" reply within the longer
                // timeout.
                string strCommand = "jsd100.sys.save_settings_sd" + '\r';
                usbDevice.Send(strCommand);
                usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;
                usbDevice.Read(ref sResult);
                usbDevice.ReadTimeout = cUsbReadtimeout;
                if (sResult != "0\r")
                {
                    TestResultTxtBlk.Foreground = Brushes.Red;
                    TestResultTxtBlk.Text = "Copy To SD Fail: " + sResult;
                }
                else
                {
                    TestResultTxtBlk.Foreground = Brushes.Blue;
                    TestResultTxtBlk.Text = "\tCopied Settings SD";
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        /// <summary>
        /// Set node time to PC UTC.
        /// </summary>
        private void SetTime(object sender, RoutedEventArgs e)
        {
            double unixTime;
            string sResult = null;

            // Seconds since 1970-01-01 UTC, truncated to a whole number and sent as a UInt32.
            unixTime = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            UInt32 uiTime = (UInt32)(unixTime);
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            usbDevice.ReadTimeout = cUsbReadtimeout;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                TestResultTxtBlk.Foreground = Brushes.Black;
                TestResultTxtBlk.Text = "\tSetting Time";

                string strCommand = "jsd100.sys.time\t" + uiTime.ToString() + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
                if (sResult.Contains("Bad") || (sResult.Length < 3))
                {
                    TestResultTxtBlk.Foreground = Brushes.Red;
                    TestResultTxtBlk.Text = "Set Time Failed :" + sResult;
                }
                else
                {
                    unixTime = System.Convert.ToDouble(sResult);
                    // The reply is converted back to a date from the same epoch, so the unit's
                    // clock can be compared with the PC.
                    DateTime unitTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(unixTime);
                    TestResultTxtBlk.Foreground = Brushes.Blue;
                    TestResultTxtBlk.Text = "UTC: " + unitTime.ToString("G", null);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        /// <summary>
        /// Setup RX485.
        /// </summary>
        private void Setup485(object sender, RoutedEventArgs e)
        {
            string sResult = null;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                TestResultTxtBlk.Foreground = Brushes.Black;
                TestResultTxtBlk.Text = "\tTesting RS485";
                usbDevice.ReadTimeout = cUsbReadtimeout;
                // Arms the RS485 test. Success means the unit echoes exactly "1\r".
                string strCommand = "test485" + '\t' + '1' + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
                if (sResult != "1\r")
                {
                    TestResultTxtBlk.Foreground = Brushes.Red;
                    TestResultTxtBlk.Text = "Setup 485 Test Failed :" + sResult;
                }
                else
                {
                    TestResultTxtBlk.Foreground = Brushes.Blue;
                    TestResultTxtBlk.Text = "\t485 Test Ready";
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        /// <summary>
        /// Get DI Option Card Status.
        /// </summary>
        private void DIStatus(object sender, RoutedEventArgs e)
        {
            string sResult = null;
            string statusText = null;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                TestResultTxtBlk.Foreground = Brushes.Black;
                TestResultTxtBlk.Text = "\tGetting DI Status";

                string strCommand = "jsd100.sys.di80\r";
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
                // Only the first character of the reply is checked, and '1' means installed. An
                // empty reply would throw here.
                if (sResult[0] == '1')
                {
                    statusText = "\tDI80 Installed";
                }
                else
                {
                    statusText = "\tNo DI80";
                }
                strCommand = "jsd100.sys.di84\r";
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
                if (sResult[0] == '1')
                {
                    // '\r' separates the two status lines in the result text.
                    statusText += "\r\tDI84 Installed";
                }
                else
                {
                    statusText += "\r\tNo DI84";
                }
                TestResultTxtBlk.Foreground = Brushes.Blue;
                TestResultTxtBlk.Text = statusText;
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        /// <summary>
        /// Get node temperature in degrees Celcius.
        /// </summary>
        private void Temperature(object sender, RoutedEventArgs e)
        {
            string sResult = null;
            // Stays at -270 and is displayed as such when the reply contains "Bad".
            double deg = -270;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                TestResultTxtBlk.Foreground = Brushes.Black;
                TestResultTxtBlk.Text = "\tGetting Temperature";

                string strCommand = "jsd100.sys.temperature\r";
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
                if (!sResult.Contains("Bad"))
                {
                    deg = System.Convert.ToDouble(sResult);
                    // The unit reports hundredths of a degree. For example, "2534" becomes 25.34.
                    deg = deg / 100;
                }
                TestResultTxtBlk.Foreground = Brushes.Blue;
                TestResultTxtBlk.Text = "\t" + deg.ToString() + " °C";
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        /// <summary>
        /// Create a log event.
        /// </summary>
        private void LogEntry(object sender, RoutedEventArgs e)
        {
            string sResult = null;

            // Length is checked before touching the device, so the text must be 1 to 50 characters
            // long.
            if (LogEntryBox.Text.Length == 0)
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "No Event Text Entered";
                return;
            }
            if(LogEntryBox.Text.Length > 50)
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Text Too Long";
                return;
            }


            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            usbDevice.ReadTimeout = cUsbReadtimeout;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The text is sent as typed. The reply is read to keep the buffer clear but is not
                // shown.
                string strCommand = "jsd100.sys.log_write" + '\t' + LogEntryBox.Text + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }
        /// <summary>
        /// Set AES error free time.
        /// </summary>
        private void SetAesUpdateRate(object sender, RoutedEventArgs e)
        {
            string sResult = null;
            try
            {
                // This only checks that the text parses as a whole number; the parsed value is
                // discarded and the raw text is what gets sent. Values out of Int32 range are
                // refused with the same message.
                Convert.ToInt32(AesEntryBox.Text);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Value must be numerical.";
                return;
            }

            // Requires a selected unit, because SelectedItem is dereferenced without a check.
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            usbDevice.ReadTimeout = cUsbReadtimeout;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                string strCommand = "jsd100.sys.aes_error_free_seconds" + '\t' + AesEntryBox.Text + '\r';
                usbDevice.Send(strCommand);
                usbDevice.Read(ref sResult);
                TestResultTxtBlk.Foreground = Brushes.Blue;
                // The unit's echo of the value is shown, with the carriage return trimmed, as a
                // number of seconds.
                TestResultTxtBlk.Text = "AES Update Rate: " + sResult.Trim('\r') + "s";

                strCommand = "jsd100.sys.save_settings\r";
                usbDevice.Send(strCommand);
                // Unlike the other handlers, this one reads the save reply with the short timeout.
                // The device's previous value is kept in _UsbReadTimeout and put back after the
                // read.
                _UsbReadTimeout = usbDevice.ReadTimeout;
                usbDevice.ReadTimeout = cUsbReadtimeout;
                usbDevice.Read(ref sResult);
                usbDevice.ReadTimeout = _UsbReadTimeout;
            }
            finally
            {
                Mouse.OverrideCursor = null;
                usbDeviceList.Focus();
            }
        }

        private void Button_MousePreview(object sender, MouseButtonEventArgs e)
        {
            // Shows a busy message as soon as a button is pressed. The command handler that
            // follows overwrites it with its own result.
            TestResultTxtBlk.Foreground = Brushes.Black;
            TestResultTxtBlk.Text = "  Executing Command...";
        }

        private void Button_KeyPreview(object sender, KeyEventArgs e)
        {
            // Mouse.OverrideCursor is non-null only while a handler's device exchange is running,
            // so a key press then leaves the status text alone.
            if (Mouse.OverrideCursor != null)
                return;

            TestResultTxtBlk.Foreground = Brushes.Black;
            TestResultTxtBlk.Text = "";
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Disconnects and destroys the data source only when a unit is selected. With nothing
            // selected, neither call is made.
            if (usbDeviceList.SelectedItem != null)
            {
                UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
                usbDevice.Disconnect();

                JSDDataSource.Instance.Destroy();
            }
        }

        private void IpSetCancel(object sender, RoutedEventArgs e)
        {
            // Closing the window raises Window_Closing, which disconnects the selected unit.
            Close();
        }

        #endregion

    }
}
