/*
 * Holds one JSD100 network device's identity and per-device I/O settings, and runs its TCP
 * conversation on port 10001. Connect starts an asynchronous connect whose completion is posted to
 * the data source's synchronization context, where Connect_Complete updates the auditorium and
 * queues a parameter query. Send writes an ASCII command and Read collects bytes until a trailing
 * carriage return; a failed read sets a flag so the next Send first drains stale input. The
 * timeout, retry and poll setters write through to the JSDDataSource defaults, whose own setters
 * push the value to every listed device. CompareNetIPDevices matches devices by IP address, using
 * the DNS-resolved address where one exists.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using JSD100MALib;

namespace JSD100MALib.Model
{
    [Serializable()]
    public class NetDevice : BindableObject, IEditableObject
    {
        /// <summary>
        /// Every connect, by IP or by DNS name, targets this TCP port.
        /// </summary>
        public const Int32 JSD100Port = 10001;

        /// <summary>
        /// Not serialized, so a device loaded from disk starts with Available false until something
        /// sets it again.
        /// </summary>
        [NonSerialized()]
        private bool _available;
        private String _address;
        private UriHostNameType _addressType;
        private String _macAddress;
        private String _hostName;
        private String _serialNumber;
        private String _theaterName;
        private String _screenNumber;
        private Boolean _autoDetected;
        private Int32 _writeTimeout;
        private Int32 _readTimeout;
        private Int32 _retryCount;
        /// <summary>
        /// Sizes both the Read buffer and the FlushRead buffer. Because the field is serialized, a
        /// loaded device keeps its saved value.
        /// </summary>
        private Int32 _readBufferLen = 1024;
        private Int32 _statusPollInterval;
        private Int32 _levelPollInterval;

        /// <summary>
        /// Null until Connect and again after Disconnect; Send and Read throw a no-connect
        /// JSDIOException while it is null.
        /// </summary>
        [NonSerialized()]
        private Socket _sock;

        /// <summary>
        /// Set by Read when it gives up; the next Send clears it through FlushRead before writing.
        /// </summary>
        [NonSerialized()]
        private Boolean _flushBeforeSend;

        /// <summary>
        /// Snapshot taken by BeginEdit and used only by CancelEdit; it is dropped on both EndEdit
        /// and CancelEdit.
        /// </summary>
        [NonSerialized()]
        private NetDevice _cachedCopy;

        [NonSerialized()]
        private bool _isInEditMode;

        /// <summary>
        /// Used by BeginEdit to build a snapshot without trimming strings or copying the data
        /// source defaults.
        /// </summary>
        internal NetDevice()
        {
        }

        /// <summary>
        /// Every string argument is trimmed, so a null argument throws NullReferenceException.
        /// Address is set before AddressType because the AddressType setter starts a DNS lookup of
        /// Address, and Available is set after Address because the Address setter forces it to
        /// false.
        /// </summary>
        public NetDevice(string address, string macAddress, string hostname, string serialNumber, string theaterName, string screenNumber, bool available, bool autoDetected)
        {
            Address = address.Trim();
            AddressType = Uri.CheckHostName(address);
            MACAddress = macAddress.Trim();
            HostName = hostname.Trim();
            SerialNumber = serialNumber.Trim();
            TheaterName = theaterName.Trim();
            ScreenNumber = screenNumber.Trim();
            Available = available;
            AutoDetected = autoDetected;
            _flushBeforeSend = false;

            // The defaults go straight into the fields, not through the setters, so they raise no
            // change notification and are not written back to the data source.
            _writeTimeout = JSDDataSource.Instance.NetDeviceWriteTimeout;
            _readTimeout = JSDDataSource.Instance.NetDeviceReadTimeout;
            _retryCount = JSDDataSource.Instance.NetDeviceRetry;
            _statusPollInterval = JSDDataSource.Instance.NetStatusPollInterval;
            _levelPollInterval = JSDDataSource.Instance.NetLevelPollInterval;
        }

        /// <summary>
        /// Only address, address type, auto-detected flag, availability and the socket are
        /// snapshotted; edits to other properties survive CancelEdit.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            _cachedCopy = new NetDevice();
            _cachedCopy._address = Address;
            _cachedCopy._addressType = AddressType;
            _cachedCopy._autoDetected = AutoDetected;
            _cachedCopy._available = Available;

            // when we edit a net device, we have to close down
            // the connection and re-open it with the new IP setup
            _cachedCopy._sock = _sock;

            IsInEditMode = true;
        }

        void IEditableObject.CancelEdit()
        {
            if (_cachedCopy != null)
            {
                // Restoring through the setters raises change notifications. Address comes before
                // Available so the restored availability is not overwritten by the Address
                // setter's reset to false.
                Address = _cachedCopy._address;
                AddressType = _cachedCopy._addressType;
                AutoDetected = _cachedCopy._autoDetected;
                Available = _cachedCopy._available;
                _sock = _cachedCopy._sock;
            }
            _cachedCopy = null;
            IsInEditMode = false;
        }

        void IEditableObject.EndEdit()
        {
            _cachedCopy = null;
            IsInEditMode = false;
        }

        #region Internal utility functions

        /// <summary>
        /// Each call creates a new socket. The result arrives in SocketOperation_Completed on a
        /// thread-pool thread, not on the caller's thread.
        /// </summary>
        internal void Connect(Auditorium auditorium)
        {
            auditorium.ShowStatusMessage(String.Format(Properties.Resources.ConnectingNetworkDevice, Address),
                                            Properties.Resources.pngConnecting, -1);
            _sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            SocketAsyncEventArgs soaArgs = new SocketAsyncEventArgs();
            soaArgs.Completed += new EventHandler<SocketAsyncEventArgs>(SocketOperation_Completed);

            // A DNS name uses the address resolved earlier. If that resolve has not finished or
            // failed, the name itself is given, and the connect resolves it or fails.
            if (AddressType == UriHostNameType.Dns)
                soaArgs.RemoteEndPoint = (null == ResolvedAddress) ? (EndPoint)new DnsEndPoint(Address, JSD100Port)
                                                                   : new IPEndPoint(IPAddress.Parse(ResolvedAddress), JSD100Port);
            else
                soaArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(Address), JSD100Port);
            // The auditorium travels in the event args so the completion handler knows which
            // auditorium to update.
            soaArgs.UserToken = auditorium;
            _sock.ConnectAsync(soaArgs);
        }

        /// <summary>
        /// Runs on the synchronization context's thread because SocketOperation_Completed posts it
        /// there.
        /// </summary>
        internal void Connect_Complete(Auditorium auditorium, bool success)
        {
            auditorium.Connection.Connected = success;

            if (success)
            {
                auditorium.Problem = false;
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ConnectNetDeviceSuccess, Address));
                JSDDataSource.Instance.SyncContext.Post(delegate(object a)
                {
                    // The device parameter query is posted again, so it runs after this completion
                    // handler has finished.
                    auditorium.QueryDeviceParameters();
                }, null);
            }
            else
            {
                auditorium.Problem = true;
                auditorium.ShowStatusMessage(String.Format(Properties.Resources.ConnectNetDeviceFailed, Address),
                                                Properties.Resources.cancel,
                                                auditorium.MessageDisplayTime);
            }
        }

        /// <summary>
        /// Expects a connected socket. Setting it to null makes later Send and Read calls fail with
        /// the no-connect error until Connect runs again.
        /// </summary>
        internal void Disconnect(Connection con)
        {
            _sock.Disconnect(false);
            _sock = null;   // will not let it get used until it gets reconnected
            con.Connected = false;
            String disconnectedMessage = String.Format(Properties.Resources.DisconnectNetDeviceSuccess, Address);
            JSDDataSource.Instance.LogSystemMessage(disconnectedMessage);
        }

        /// <summary>
        /// Throws JSDIOException if not connected or on any socket error, including a write that
        /// does not become ready within the write timeout.
        /// </summary>
        internal void Send(string cmd)
        {
            if (_sock == null)
            {
                throw new JSDIOException(String.Format(Properties.Resources.WriteFailedNetDeviceNoConnect, Address));
            }
            if (_flushBeforeSend)
                FlushRead();

            Int32 start = 0;
            Byte[] writeData = Encoding.ASCII.GetBytes(cmd);
            try
            {
                while (true)
                {
                    // Poll takes microseconds, so the millisecond timeout is multiplied by 1000;
                    // for example, 500 ms becomes 500000 µs.
                    if (_sock.Poll(_writeTimeout * 1000, SelectMode.SelectWrite))
                    {
                        // After a partial write the next send starts at the first byte not yet
                        // sent. Example: 10 bytes, 4 sent, the next send starts at offset 4.
                        Int32 bytesWritten = _sock.Send(writeData, start, writeData.Length - start, SocketFlags.None);
                        // A zero-byte send makes no progress, so the loop polls again without
                        // moving the offset.
                        if (bytesWritten < 1)
                            continue;
                        start += bytesWritten;
                        if (start == writeData.Length)
                            break;
                    }
                    else
                        throw new SocketException((Int32)SocketError.TimedOut);
                }
            }
            catch (SocketException ex)
            {
                throw new JSDIOException(String.Format(Properties.Resources.WriteFailedNetDevice, Address, ex.Message));
            }
        }

        /// <summary>
        /// Discards at most one buffer of pending input and waits only 1000 µs (1 ms) for it. The
        /// flag is cleared even when nothing was waiting.
        /// </summary>
        private void FlushRead()
        {
            // flush the read stream        
            Byte[] readData = new Byte[_readBufferLen];
            bool gotDataToRead = _sock.Poll(1000, SelectMode.SelectRead);
            if (gotDataToRead)
                _sock.Receive(readData, 0, readData.Length, SocketFlags.None);

            _flushBeforeSend = false;
        }

        internal void Read(ref String response)
        {
            // first check that socket is still initialized
            if (_sock == null)
            {
                throw new JSDIOException(String.Format(Properties.Resources.ReadFailedNetDeviceNoConnect, Address));
            }
            
            Int32 start = 0;
            // preset buffer length to 1024 which should be long enough for any JSD100 response
            Byte[] readData = new Byte[_readBufferLen];
            // Cleared first, so a failed read never leaves an earlier value in the caller's
            // variable.
            response = "";

            bool successfulReadCompleted;
            // Counts consecutive failed polls. With _retryCount 3, three timeouts in a row throw,
            // and any partial read resets the count to 3. If _retryCount is below 1 the loop never
            // runs and the no-response error below is thrown.
            Int32 retry = _retryCount;
            while (retry > 0)   // Fixed a case where total local_retry could grow past specified retry
            {
                try
                {
                    // The milliseconds are converted to microseconds for Poll; for example, 800 ms
                    // becomes 800000 µs.
                    successfulReadCompleted = _sock.Poll(_readTimeout * 1000, SelectMode.SelectRead);
                    if (successfulReadCompleted)
                    {
                        Int32 offset = (start > 0 ? start : 0);
                        Int32 readBytes = _sock.Receive(readData, offset, readData.Length - start, SocketFlags.None);
                        // A zero-byte receive (the peer has closed, or the buffer is full without a
                        // carriage return) uses up a retry like a timeout.
                        if (readBytes < 1)
                            throw new SocketException((Int32)SocketError.ConnectionReset);
                        start += readBytes;
                        // A response ends only when the last byte received is a carriage return.
                        // Example: "OK\r" arriving as "OK" and then "\r" gives start 2 on the
                        // first read, so the loop continues, and start 3 ending in CR on the
                        // second.
                        if (readData[start - 1] == '\r')
                        {
                            // Includes the trailing carriage return and decodes every byte
                            // received so far as UTF-8.
                            response = Encoding.UTF8.GetString(readData, 0, start);
                            break;
                        }
                        // reset the retry count due to a successful data read IO
                        retry = _retryCount;
                    }
                    else
                        throw new SocketException((Int32)SocketError.TimedOut);
                }
                catch (SocketException ex)
                {
                    retry--;
                    if (retry < 1)
                    {
                        // Bytes still in flight after a failed read could be taken as the next
                        // reply, so the next Send drains them first.
                        _flushBeforeSend = true;
                        throw new JSDIOException(String.Format(Properties.Resources.ReadFailedNetDevice, Address, ex.Message));
                    }
                }
            }   // end (retry > 0) while loop

            // Reached without a trailing CR only when the loop never ran, which happens when
            // _retryCount is below 1; every other way out of the loop either breaks with a full
            // response or throws.
            if(!response.EndsWith("\r")) 
            { 
                _flushBeforeSend = true;
                throw new JSDIOException(String.Format(Properties.Resources.ReadFailedNetDeviceNoResponse, Address));
            }
        }

        /// <summary>
        /// Reads whole responses while data arrives within 1 ms and prints them to the console.
        /// Each Read may throw JSDIOException, which ends the loop.
        /// </summary>
        public void Flush()
        {
            while (_sock.Poll(1000, SelectMode.SelectRead))
            {
                String s = "";
                Read(ref s);
                Console.WriteLine(s);
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread; all UI-facing work is posted to the data source's
        /// synchronization context.
        /// </summary>
        private void SocketOperation_Completed(object sender, SocketAsyncEventArgs e)
        {
            if (e.LastOperation == SocketAsyncOperation.Connect)
            {
                if (e.SocketError != SocketError.Success)
                {
                    // The exception is thrown inside the posted delegate, so it appears on the
                    // context's thread, not in this handler.
                    JSDDataSource.Instance.SyncContext.Post(delegate(object a)
                    {
                        SocketException ex = new SocketException((Int32)e.SocketError);
                        String s = String.Format(Properties.Resources.ConnectNetDeviceException, _address, ex.Message);
                        throw new JSDIOException(s);
                    }, null);
                }
                // invoke the event anyway so the GUI can be updated
                JSDDataSource.Instance.SyncContext.Post(delegate(object a)
                {
                    // Posted after any error delegate, so Connect_Complete runs second and always
                    // receives the success or failure result.
                    Connect_Complete((Auditorium)e.UserToken, e.SocketError == SocketError.Success);
                }, null);
            }
        }

        #endregion

        #region External methodable properties

        public bool Available
        {
            get { return _available; }
            set
            {
                if (value != _available)
                {
                    _available = value;
                    RaisePropertyChanged("Available");
                }
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (value != _address)
                {
                    _address = value;
                    Available = false;  // Everytime the user changes the Address to a new value, it is assumed available=false
                    RaisePropertyChanged("Address");
                }
            }
        }

        /// Resolved from DNS to IP
        private String _resolvedAddress;

        /// <summary>
        /// Stays null until AddressResolve succeeds. The setter runs on the DNS callback thread, so
        /// the change notification is raised from that thread.
        /// </summary>
        public string ResolvedAddress
        {
            get
            {
                return _resolvedAddress;
            }
            internal set
            {
                if (_resolvedAddress != value)
                {
                    _resolvedAddress = value;
                    RaisePropertyChanged("ResolvedAddress");
                }
            }
        }

        /// <summary>
        /// Takes the first address of the host entry. Any failure is swallowed and leaves
        /// ResolvedAddress unchanged, so Connect falls back to a DnsEndPoint and the comparer
        /// compares names.
        /// </summary>
        private static void AddressResolve(IAsyncResult ar)
        {
            try
            {
                NetDevice device = ar.AsyncState as NetDevice;
                IPHostEntry hostEntry = Dns.EndGetHostEntry(ar);
                if (hostEntry != null && hostEntry.AddressList.Length > 0)
                {
                    device.ResolvedAddress = hostEntry.AddressList[0].ToString();
                }
            }
            catch (Exception ex)
            {
                String s = ex.Message;
            }
        }

        public UriHostNameType AddressType
        {
            get { return _addressType; }
            // Setting the type to Dns starts a lookup of the current Address, so Address must
            // already hold the name.
            set
            {
                if (value != _addressType)
                {
                    _addressType = value;
                    RaisePropertyChanged("AddressType");

                    // if its a dns entry, then resolve it to an ip address
                    if (_addressType == UriHostNameType.Dns)
                    {
                        Dns.BeginGetHostEntry(Address, new AsyncCallback(AddressResolve), this);
                    }
                }
            }
        }

        public string MACAddress
        {
            get { return _macAddress; }
            set
            {
                if (value != _macAddress)
                {
                    _macAddress = value;
                    RaisePropertyChanged("MACAddress");
                }
            }
        }

        public string HostName
        {
            get { return _hostName; }
            set
            {
                if (value != _hostName)
                {
                    _hostName = value;
                    RaisePropertyChanged("HostName");
                }
            }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (value != _serialNumber)
                {
                    _serialNumber = value;
                    RaisePropertyChanged("SerialNumber");
                }
            }
        }

        /// <summary>
        /// Unlike most properties here, this setter raises no change notification, and neither does
        /// the ScreenNumber setter.
        /// </summary>
        public string TheaterName
        {
            get { return _theaterName; }
            set
            {
                if (value != _theaterName)
                {
                    _theaterName = value;
                }
            }
        }

        public string ScreenNumber
        {
            get { return _screenNumber; }
            set
            {
                if (value != _screenNumber)
                {
                    _screenNumber = value;
                }
            }
        }

        public Boolean AutoDetected
        {
            get { return _autoDetected; }
            set
            {
                if (value != _autoDetected)
                {
                    _autoDetected = value;
                    RaisePropertyChanged("AutoDetected");
                }
            }
        }

        public Int32 RetryCount
        {
            get { return _retryCount; }
            // Also sets the data source default, whose setter copies the value to every listed
            // device, so one device's change applies to all of them. For this device the value is
            // already equal, so the call does not repeat.
            set
            {
                if (value != _retryCount)
                {
                    _retryCount = value;
                    JSDDataSource.Instance.NetDeviceRetry = value;
                    RaisePropertyChanged("RetryCount");
                }
            }
        }

        public Int32 WriteTimeout
        {
            get { return _writeTimeout; }
            // Writes through to the data source default in the same way as RetryCount, so every
            // listed device gets the new write timeout.
            set
            {
                if (value != _writeTimeout)
                {
                    _writeTimeout = value;
                    JSDDataSource.Instance.NetDeviceWriteTimeout = value;
                    RaisePropertyChanged("WriteTimeout");
                }
            }
        }

        public Int32 ReadTimeout
        {
            get { return _readTimeout; }
            // Writes through to the data source default in the same way as RetryCount, so every
            // listed device gets the new read timeout.
            set
            {
                if (value != _readTimeout)
                {
                    _readTimeout = value;
                    JSDDataSource.Instance.NetDeviceReadTimeout = value;
                    RaisePropertyChanged("ReadTimeout");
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
                    JSDDataSource.Instance.NetStatusPollInterval = value;
                    RaisePropertyChanged("StatusPollInterval");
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
                    JSDDataSource.Instance.NetLevelPollInterval = value;
                    RaisePropertyChanged("LevelPollInterval");
                }
            }
        }

        /// <summary>
        /// Raised on BeginEdit and cleared on EndEdit or CancelEdit.
        /// </summary>
        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            internal set
            {
                if (value != _isInEditMode)
                {
                    _isInEditMode = value;
                    RaisePropertyChanged("IsInEditMode");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// A device whose address is a DNS name compares by its resolved address with the other
    /// device's IP address; a name that is still unresolved equals only the same name.
    /// </summary>
    public class CompareNetIPDevices : EqualityComparer<NetDevice>
    {
        public override bool Equals(NetDevice x, NetDevice y)
        {
            if (x.AddressType == UriHostNameType.Dns)
            {
                if (null == x.ResolvedAddress)
                    return x.Address == y.Address;
                return x.ResolvedAddress == ((y.AddressType == UriHostNameType.Dns) ? y.ResolvedAddress : y.Address);
            }
            else if (y.AddressType == UriHostNameType.Dns)
            {
                return y.ResolvedAddress == x.Address;
            }
            else
            {
                return x.Address == y.Address;
            }
        }

        public override int GetHashCode(NetDevice obj)
        {
            // The hash is the lower-cased ToString text of the device.
            return obj.ToString().ToLower().GetHashCode();
        }
    }
}
