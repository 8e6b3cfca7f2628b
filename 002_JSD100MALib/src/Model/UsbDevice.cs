/*
 * Represents one USB-attached unit identified by its device path: it derives a display serial
 * number from the path, opens and initializes a WinUsbLib handle, and moves ASCII commands out and
 * CR-terminated replies in. Timeouts, the retry count and poll intervals are copied from the
 * JSDDataSource singleton at construction and written back to it when changed through the
 * properties. Connect must open the device before Send or Read, which throw JSDIOException on an
 * invalid handle; the auditorium overload opens, initializes with the timeouts and then drains
 * stale input with FlushRx. Only the serial number, timeouts, intervals, retry count and buffer
 * length are serialized; the path, state flags and handle are NonSerialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Diagnostics;
using WinUsbLib;

namespace JSD100MALib.Model
{
    [Serializable]
    public class UsbDevice : BindableObject
    {
        /// <summary>
        /// Holds the UsbPort text plus the segment taken from the path, or the error text, rather
        /// than a bare serial.
        /// </summary>
        private string _serialNumber;       // the serial number of the device
        private int _writeTimeout;          // timeout setting passed to the WinUsbLib library
        private int _readTimeout;
        private int _statusPollInterval;    // polling interval for getting status
        private int _levelPollInterval;     // polling interval for level metering
        private int _retryCount;            // number of retries allowed within JSDCommands to this device
        [NonSerialized]
        private string _usbDevicePathName;    // The path passed to CreateFile() to open a device handle
        [NonSerialized]
        private bool _available;            // this device is available at this time
        [NonSerialized]
        private bool _connected;            // a connection has been established for this UsbDevice
        /// <summary>
        /// Bounds both the single FlushRx drain and the whole reply gathered by Read.
        /// </summary>
        private int _readBufferLen = 512;       // size of the buffer used for USB communications
        [NonSerialized]
        private WinUsbLibDevice _WinUsbLibDev = new WinUsbLibDevice();
        [NonSerialized]
        private string WinUsbLib_GUID_STRING = Properties.Resources.WinUsbGUID;

        /// <summary>
        /// An empty path stores the error text and leaves _usbDevicePathName null, so
        /// Connect(auditorium) later reports that no device is configured.
        /// </summary>
        public UsbDevice(string pathName)
        {
            _readTimeout = JSDDataSource.Instance.UsbDeviceReadTimeout;

            _writeTimeout = JSDDataSource.Instance.UsbDeviceWriteTimeout;

            _retryCount = JSDDataSource.Instance.UsbDeviceRetry;

            _statusPollInterval = JSDDataSource.Instance.UsbStatusPollInterval;

            _levelPollInterval = JSDDataSource.Instance.UsbLevelPollInterval;
        
            if (pathName.Length > 0)
            {
                ParseUsbPathName(pathName);
            }
            else
            {
                _serialNumber = Properties.Resources.UsbDeviceError;
                _available = false;
            }
        }

        /// <summary>
        /// Takes the text after the last '&amp;' and keeps it up to the first '#'. A path ending
        /// "&amp;ab12#tail" gives "ab12", shown as the UsbPort text plus " ab12". With no '&amp;'
        /// LastIndexOf returns -1, the +1 makes it 0 and the whole path is split; a '#' right after
        /// the last '&amp;' gives an empty segment and the error text.
        /// </summary>
        private void ParseUsbPathName(String pathName)
        {
            String serialPart;
            char[] delimiterChars = { '#' };

            // save the usb pathname to manage the connection to this device later
            _usbDevicePathName = pathName;

            serialPart = pathName.Substring((pathName.LastIndexOf("&") + 1));  // add one to get past the "&"

            string[] segments = serialPart.Split(delimiterChars);

            if (segments[0].Length > 0)
            {
                _serialNumber = Properties.Resources.UsbPort + " " + segments[0];
                _available = true;
            }
            else
            {
                _serialNumber = Properties.Resources.UsbDeviceError;
                _available = false;
            }
        }

        /// <summary>
        /// The interactive connect: it reports progress and results through the auditorium, and on
        /// success posts QueryDeviceParameters to the captured SynchronizationContext, so the query
        /// runs later on that context's thread rather than inside this call.
        /// </summary>
        public void Connect(Auditorium auditorium)
        {
            if (_usbDevicePathName == null)
            {
                // With no stored path nothing is opened; both connection flags are cleared and the
                // user is told.
                auditorium.ShowStatusMessage(Properties.Resources.NoConfiguredUsbDevice, Properties.Resources.cancel, auditorium.MessageDisplayTime);

                auditorium.Connection.Connected = false;

                _connected = false;

                return;
            }

            auditorium.ShowStatusMessage(string.Format(Properties.Resources.ConnectingUsbDevice , this.SerialNumber), Properties.Resources.pngConnecting, -1);

            bool retcode = _WinUsbLibDev.OpenUsbDev(_usbDevicePathName);

            // The handle is initialized with the timeouts and then drained before
            // Connection.Connected is set and the parameter query is queued, so the first query
            // does not read stale bytes.
            if (retcode)
            {
                // set Connected flag
                _connected = true;

                // Initialize USB
                _WinUsbLibDev.InitializeDevice((uint)_writeTimeout, (uint)_readTimeout);

                // Clear the read buffer.
                this.FlushRx();

                auditorium.Problem = false;

                auditorium.Connection.Connected = true;

                // Add a log entry that we can reference later
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ConnectUsbDeviceSuccess, this.SerialNumber));

                // Post changes back to the UI thread if invoked from another thread.
                JSDDataSource.Instance.SyncContext.Post
                    (
                        delegate { auditorium.QueryDeviceParameters(); }
                    , null);
            }
            else
            {
                // After a failed open the device object is closed and the auditorium flagged;
                // Connection.Connected is left as it was on this path.
                _WinUsbLibDev.CloseUsbDev();
                auditorium.Problem = true;

                auditorium.ShowStatusMessage(string.Format(Properties.Resources.ConnectUsbDeviceFailed, SerialNumber), Properties.Resources.cancel, auditorium.MessageDisplayTime);
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ConnectUsbDeviceFailed, SerialNumber));
            }
        }

        /// <summary>
        /// A silent variant with no messages, no drain and no auditorium updates; the outcome is
        /// visible only through Connected.
        /// </summary>
        public void Connect()
        {
             bool retcode = _WinUsbLibDev.OpenUsbDev(_usbDevicePathName);

             if (retcode)
             {
                 // set Connected flag
                 _connected = true;

                 // Initialize USB device
                 _WinUsbLibDev.InitializeDevice((uint)_writeTimeout, (uint)_readTimeout);
             }
             else
             {
                 _WinUsbLibDev.CloseUsbDev();
                 _connected = false;
             }
        }

        /// <summary>
        /// Closes the handle only if this object opened it and the library does not already report
        /// it closed; the flags are cleared and the log entry written either way.
        /// </summary>
        public void Disconnect(Connection con)
        {
            if (_connected == true && _WinUsbLibDev.IsClosedUsbDev == false)
            {
                _WinUsbLibDev.CloseUsbDev();
            }

            con.Connected = false;
            _connected = false;

            string logMsg = string.Format(Properties.Resources.DisconnectUsbDeviceSuccess, SerialNumber);
            JSDDataSource.Instance.LogSystemMessage(logMsg);
        }

        /// <summary>
        /// Closes unconditionally, writes no log and leaves any Connection object untouched.
        /// </summary>
        public void Disconnect()
        {
            _WinUsbLibDev.CloseUsbDev();
            _connected = false;
        }

        /// <summary>
        /// Succeeds only when the library reports success and the full byte count was written; a
        /// short write throws. ASCII encoding turns any non-ASCII character into '?'. The inner
        /// JSDIOException is caught and rethrown with its message as detail, while other exception
        /// types pass through unchanged.
        /// </summary>
        public void Send(string cmd)
        {
            if (_WinUsbLibDev.IsInValidUsbDev() == true)
            {
                throw new JSDIOException(string.Format(Properties.Resources.WriteFailedUsbDeviceNoConnect, SerialNumber));
            }

            byte[] cmdBytes = System.Text.Encoding.ASCII.GetBytes(cmd);

            try
            {
                uint bytesWritten = 0;
                uint bufferLen = Convert.ToUInt32(cmdBytes.Length);
                bool retcode = _WinUsbLibDev.Write(cmdBytes, bufferLen, ref bytesWritten);

                if ((retcode == true) && (bytesWritten == bufferLen))
                {
                    return;
                }

                throw new JSDIOException(string.Format(Properties.Resources.WriteFailedUsbDevice, SerialNumber, ""));
            }
            catch (JSDIOException e)
            {
                throw new JSDIOException(string.Format(Properties.Resources.WriteFailedUsbDevice, SerialNumber, e.Message));
            }

        }

        /// <summary>
        /// Issues one read of up to 512 bytes with the read timeout and discards the data; anything
        /// beyond that single read stays queued.
        /// </summary>
        public void FlushRx()
        {
            byte[] readBuffer = new byte[_readBufferLen];
            uint bufferLen = Convert.ToUInt32(readBuffer.Length);
            uint rcvLen = 0;

            _WinUsbLibDev.Read(ref readBuffer, bufferLen, ref rcvLen, (uint)ReadTimeout);
        }

        
        /// <summary>
        /// Gathers chunks until a read ends in CR. For example, a first read of "OK 1" (4 bytes) is
        /// appended as partial text, and a second read of "2\r" brings totalLen to 6; the last byte
        /// is 0x0D, so response is rebuilt from all six bytes as "OK 12\r". Partial chunks consume
        /// no retries; only failed or empty reads do, and running out of retries throws.
        /// </summary>
        public void Read(ref string response)
        {
            if (_WinUsbLibDev.IsInValidUsbDev() == true)
            {
                throw new JSDIOException(string.Format(Properties.Resources.ReadFailedUsbDeviceNoConnect, SerialNumber));
            }

            uint totalLen = 0;
            byte[] reply = new byte[_readBufferLen];
            byte[] chunk = new byte[_readBufferLen];
            int retriesLeft = _retryCount;
            response = "";

            while (retriesLeft > 0)
            {
                try
                {
                    uint offset = totalLen;
                    uint rcvLen = 0;
                    // The space left shrinks as bytes accumulate. A reply that fills all 512 bytes
                    // without a CR leaves zero room, so the next read gets nothing.
                    uint remainLen = Convert.ToUInt32(reply.Length) - totalLen;

                    bool retcode = _WinUsbLibDev.Read(ref chunk, remainLen, ref rcvLen, (uint)ReadTimeout);

                    if (retcode == false)
                    {
                        throw new JSDIOException(string.Format(Properties.Resources.ReadFailedUsbDevice, SerialNumber, ""));
                    }

                    // An empty read uses up a retry like a failed one.
                    if (rcvLen < 1)
                    {
                        throw new JSDIOException(string.Format(Properties.Resources.ReadFailedUsbDevice, SerialNumber, ""));
                    }

                    // Each read lands at the start of chunk; its bytes go after those already received.
                    Array.Copy(chunk, 0, reply, offset, rcvLen);
                    totalLen += rcvLen;

                    // The CR must be the last byte of a read; a CR followed by more bytes in the
                    // same read does not end the reply.
                    if (reply[totalLen - 1] == 0x0D)
                    {
                        // valid
                        response = System.Text.Encoding.UTF8.GetString(reply, 0, (int)totalLen);
                        break;
                    }
                    else
                    {
                        response += System.Text.Encoding.UTF8.GetString(reply, (int)offset, (int)rcvLen);
                    }

                }
                catch (JSDIOException e)
                {
                    --retriesLeft;

                    if (retriesLeft < 1)
                    {
                        throw new JSDIOException(string.Format(Properties.Resources.ReadFailedUsbDevice, SerialNumber, e.Message));
                    }
                }
                
            }

            // Validate the response as being correct.
            if (!response.EndsWith("\r"))
            {
                throw new JSDIOException(string.Format(Properties.Resources.ReadFailedUsbDeviceNoResponse, SerialNumber));
            }

        }

        /// <summary>
        /// The Conditional attribute removes calls to this method from builds without DEBUG
        /// defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void DumpResponse(string response)
        {
            System.Console.WriteLine(response);
        }

        public void Flush()
        {

        }

        public bool Available
        {
            get { return _available; }
            set
            {
                if (value != _available)
                {
                    _available = value;

                    this.RaisePropertyChanged("Available");
                }
            }
        }

        public bool Connected { get { return _connected; } }

        public string SerialNumber { get { return _serialNumber; } }

        public String PathName { get { return _usbDevicePathName; } }

        /// <summary>
        /// The new value is also written to the data source, which the constructor reads, so later
        /// devices start with it.
        /// </summary>
        public int RetryCount
        {
            get { return _retryCount; }
            set
            {
                if (value != _retryCount)
                {
                    _retryCount = value;
                    JSDDataSource.Instance.UsbDeviceRetry = value;
                    this.RaisePropertyChanged("RetryCount");
                }
            }
        }

        public int WriteTimeout
        {
            get { return _writeTimeout; }
            set 
            {
                if (value != _writeTimeout)
                {
                    _writeTimeout = value;
                    JSDDataSource.Instance.UsbDeviceWriteTimeout = value;
                    this.RaisePropertyChanged("WriteTimeout");
                }
            }
        }

        public int ReadTimeout
        {
            get { return _readTimeout; }
            set 
            {
                if (value != _readTimeout)
                {
                    _readTimeout = value;
                    JSDDataSource.Instance.UsbDeviceReadTimeout = value;
                    this.RaisePropertyChanged("ReadTimeout");
                }
            }
        }

        public int StatusPollInterval
        {
            get { return _statusPollInterval; }
            set
            {
                if (value != _statusPollInterval)
                {
                    _statusPollInterval = value;
                    JSDDataSource.Instance.UsbStatusPollInterval = value;
                    this.RaisePropertyChanged("StatusPollInterval");
                }
            }
        }

        public int LevelPollInterval
        {
            get { return _levelPollInterval; }
            set
            {
                if (value != _levelPollInterval)
                {
                    _levelPollInterval = value;
                    JSDDataSource.Instance.UsbLevelPollInterval = value;
                    this.RaisePropertyChanged("LevelPollInterval");
                }
            }
        }
    }

    public class CompareUsbDevices : EqualityComparer<UsbDevice>
    {
        /// <summary>
        /// Two devices are equal when their display serial strings match, whatever their paths.
        /// </summary>
        public override bool Equals(UsbDevice x, UsbDevice y)
        {
            return (x.SerialNumber == y.SerialNumber);
        }

        public override int GetHashCode(UsbDevice obj)
        {
            return obj.ToString().ToLower().GetHashCode();
        }
    }

}
