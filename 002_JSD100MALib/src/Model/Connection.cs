/*
 * Holds the settings for reaching a JSD-100-M unit over TCP/IP, USB or RS232, and passes each
 * connect, disconnect, send, read, timeout and flush call to the device object that the Type
 * property selects. Setting PollStatus to true starts a low-priority background thread. That
 * thread keeps querying the unit's change flags, output and RTA levels and periodic status, and
 * hands the results to the owning Auditorium's settings objects. Communication failures are
 * counted by commfail and cleared by watchdog; the third failure without a reset disconnects and
 * raises CommunicationLost. BeginEdit, CancelEdit and EndEdit snapshot and restore the
 * user-editable settings for dialog-style editing.
 */
namespace JSD100MALib.Model
{
    using JSD100MALib.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows.Input;
    using WinUsbLib;

    /// <summary>
    /// Instance of a connection to a JSD-100-M unit
    /// </summary>
    [Serializable]
    public class Connection : BindableObject, IEditableObject
    {
        /// <summary>
        /// flags for whether remote settings have changed
        /// </summary>
        public enum DeltaFlags
        {
            /// <summary>
            /// Each flag is a distinct power of two, so the value returned by the unit's delta
            /// query is a bit mask that can carry several changes at once. For example, 262148 is
            /// AESErr (262144) plus Equalization (4); FormatCollection.UpdateDelta tests AESErr
            /// with a bitwise AND.
            /// </summary>
            Bass = 1,
            BSSource = 2,
            Equalization = 4,
            ChannelConfig = 8,
            EQSet = 16,
            FaderLevel = 32,
            FaderPreset = 64,
            Generator = 128,
            Headroom = 256,
            InputMode = 512,
            InputModeName = 1024,
            InputTrim = 2048,
            Mute = 4096,
            OutputTrim = 8192,
            ParametricEQ = 16384,
            SurroundDelay = 32768,
            SyncDelay = 65536,
            Treble = 131072,
            AESErr = 262144,
            Message = 524288,
            Sleep = 1048576,
            FormatConfig = 2097152,
            XO = 4194304,

        }
        /// <summary>
        /// Period of the slow unit-status poll in DateTime ticks of 100 ns, so 100000000 ticks is
        /// 10 seconds; PollStatusThread compares it directly with tick differences, without
        /// converting.
        /// </summary>
        private const long _pollRateUnitStatus = 100000000L;

        // background polling is skipped while this many IOCP commands are pending
        const int _iocpPollingThreshold = 5;
        



        /// <summary>
        /// available connection types
        /// </summary>
        public enum ConnectionType
        {
            TcpIP,
            Usb,
            RS232,
        }

        /// <summary>
        /// Automatically connect to the JSD-100-M over TCP/IP
        /// </summary>
        public bool AutoConnectTcpIP
        {
            get
            {
                return _autoConnectTcpIP;
            }
            set
            {
                if(value != _autoConnectTcpIP)
                {
                    _autoConnectTcpIP = value;
                    RaisePropertyChanged("AutoConnectTcpIP");
                }
            }
        }

        /// <summary>
        /// Automatically detect JSD-100-M units on the network
        /// </summary>
        public bool AutoDetectTcpIP
        {
            get
            {
                return _autoDetectTcpIP;
            }
            set
            {
                if (value != _autoDetectTcpIP)
                {
                    _autoDetectTcpIP = value;
                    RaisePropertyChanged("AutoDetectTcpIP");
                }
            }
        }

        /// <summary>
        /// Automatically connect to the JSD-100-M over USB
        /// </summary>
        public bool AutoConnectUsb
        {
            get
            {
                return _autoConnectUsb;
            }
            set
            {
                if (value != _autoConnectUsb)
                {
                    _autoConnectUsb = value;
                    RaisePropertyChanged("AutoConnectUsb");
                }
            }
        }

        /// <summary>
        /// Connect to the first USB device found
        /// </summary>
        public bool ConnectToFirstUsb
        {
            get
            {
                return _connectToFirstUsb;
            }
            set
            {
                if (value != _connectToFirstUsb)
                {
                    _connectToFirstUsb = value;
                    RaisePropertyChanged("ConnectToFirstUsb");
                }
            }
        }

        /// <summary>
        /// Type of the connection to the JSD-100-M
        /// </summary>
        public ConnectionType Type
        {
            get
            {
                return _connectionType;
            }
            set
            {
                if (value != _connectionType)
                {
                    _connectionType = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Network device used for a TCP/IP connection
        /// </summary>
        public NetDevice NetDevice
        {
            get
            {
                return _netDevice;
            }
            set
            {
                if (value != _netDevice)
                {
                    _netDevice = value;
                    RaisePropertyChanged("NetDevice");
                }
            }
        }

        /// <summary>
        /// USB device used for a USB connection
        /// </summary>
        public UsbDevice UsbDevice
        {
            get
            {
                // With ConnectToFirstUsb set, the stored _usbDevice is ignored and the first entry
                // of the shared USB device list is returned, or null when that list is empty, so
                // the result can change as devices appear or disappear.
                if (_connectToFirstUsb)
                {
                    if (JSDDataSource.Instance.UsbDeviceList.Count > 0)
                        return JSDDataSource.Instance.UsbDeviceList[0];
                    return null;
                }
                return _usbDevice;
            }
            set
            {
                if (value != _usbDevice)
                {
                    _usbDevice = value;
                    RaisePropertyChanged("UsbDevice");
                }
            }
        }

        /// <summary>
        /// Serial device used for an RS232 connection
        /// </summary>
        public SerialDevice SerialDevice
        {
            get
            {
                return _serialDevice;
            }
            set
            {
                if (value != _serialDevice)
                {
                    _serialDevice = value;
                    RaisePropertyChanged("SerialDevice");
                }
            }
        }

        /// <summary>
        /// Connection state of the JSD-100-M
        /// </summary>
        /// <returns>true if connected otherwise false</returns>
        public bool Connected
        {
            get
            {
                return _connected;
            }
            internal set
            {
                if (value != _connected)
                {
                    _connected = value;
                    RaisePropertyChanged("Connected");
                    // Only a change to disconnected asks WPF to requery every command's
                    // CanExecute, so commands that need a live unit are re-evaluated at once
                    // rather than at the next input event.
                    if (!_connected) CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Starts or stops the background poller. The setter acts only on a change of value and the
        /// field starts false, so the stop branch always finds the event and thread created by an
        /// earlier start.
        /// </summary>
        public bool PollStatus
        {
            get 
            { 
                return _pollStatus; 
            }
            set 
            {
                if (value != _pollStatus)
                {
                    // A fresh unsignalled event is created for each run, so a thread started after
                    // a stop does not see the earlier Set and exit at once.
                    if(value)
                    {
                        _statusThreadTerminate = new ManualResetEvent(false);
                        _statusThread = new Thread(new ThreadStart(PollStatusThread));
                        _statusThread.Name = "Poll Status Thread";
                        _statusThread.Start();
                    }
                    if(!value)
                    {
                        // Signals the loop to leave and waits up to 10 seconds for it; if the
                        // thread has not ended by then, the property is still set to false and the
                        // call returns.
                        _statusThreadTerminate.Set();
                        _statusThread.Join(10000);
                    }
                    _pollStatus = value;
                    RaisePropertyChanged("PollStatus");
                }
            }
        }

        /// <summary>
        /// Reads the interval in milliseconds from the device that matches Type; the 1000 ms
        /// fallback is reached only if Type holds a value outside the three defined members.
        /// </summary>
        public int StatusPollInterval
        {
            get
            {
                switch (Type)
                {
                    case ConnectionType.TcpIP:
                        return NetDevice.StatusPollInterval;
                    case ConnectionType.Usb:
                        return UsbDevice.StatusPollInterval;
                    case ConnectionType.RS232:
                        return SerialDevice.StatusPollInterval;
                }
                return 1000;
            }
        }

        public int LevelPollInterval
        {
            get
            {
                switch (Type)
                {
                    case ConnectionType.TcpIP:
                        return NetDevice.LevelPollInterval;
                    case ConnectionType.Usb:
                        return UsbDevice.LevelPollInterval;
                    case ConnectionType.RS232:
                        return SerialDevice.LevelPollInterval;
                }
                return 1000;
            }
        }

        public string COMPort
        {
            get { return _comPort; }
            set
            {
                if (value != _comPort)
                {
                    _comPort = value;
                    RaisePropertyChanged("COMPort");
                }
            }
        }


        #region Disconnect event
        public delegate void CommunicationLostHandler(object sender, EventArgs e);
        /// <summary>
        /// Handlers are combined and removed without a lock. Each accessor builds a new delegate
        /// from the value it read and publishes it with CompareExchange, retrying when another
        /// thread changed the field in between, so concurrent subscriptions are not lost.
        /// </summary>
        public event CommunicationLostHandler CommunicationLost
        {
            add
            {
                CommunicationLostHandler current;
                CommunicationLostHandler expected;
                current = this._communicationLost;
                do
                {
                    expected = current;
                    CommunicationLostHandler updated = (CommunicationLostHandler)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _communicationLost, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                CommunicationLostHandler current;
                CommunicationLostHandler expected;
                current = this._communicationLost;
                do
                {
                    expected = current;
                    CommunicationLostHandler updated = (CommunicationLostHandler)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _communicationLost, updated, expected);
                }
                while (current != expected);
            }
        }
        /// <summary>
        /// Excluded from serialization, so subscribers are not written out with the settings and a
        /// deserialized instance starts with none.
        /// </summary>
        [NonSerialized]
        private CommunicationLostHandler _communicationLost = null;
        #endregion


        /// <summary>
        /// Fills the shared port-name list once per process; i runs from 1 while below 10, giving
        /// the nine entries COM1 to COM9.
        /// </summary>
        static Connection()
        {
            COMPorts = new List<String>();
            for(int i = 1; i < 10; i++)
            {
                COMPorts.Add("COM" + i.ToString());
            }
        }

        /// <summary>
        /// Constructor for the JSD-100-M connection class
        /// </summary>
        internal Connection(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }


        #region IEditableObject members

        /// <summary>
        /// Takes a snapshot of the six user-editable settings in a separate Connection that shares
        /// the same Auditorium. The device objects and runtime state are not copied, so CancelEdit
        /// cannot roll them back.
        /// </summary>
        public void BeginEdit()
        {
            _cachedCopy = new Connection(_auditorium);
            _cachedCopy._autoDetectTcpIP = AutoDetectTcpIP;
            _cachedCopy._autoConnectTcpIP = AutoConnectTcpIP;
            _cachedCopy._autoConnectUsb = AutoConnectUsb;
            _cachedCopy._connectToFirstUsb = ConnectToFirstUsb;
            _cachedCopy._connectionType = Type;
            _cachedCopy._comPort = COMPort;
            IsInEditMode = true;
        }

        /// <summary>
        /// Restores the snapshot through the public setters, so each value that differs raises its
        /// own change notification; without an earlier BeginEdit there is no snapshot and only the
        /// edit flag is cleared.
        /// </summary>
        public void CancelEdit()
        {
            if (null != _cachedCopy)
            {
                AutoDetectTcpIP = _cachedCopy._autoDetectTcpIP;
                AutoConnectTcpIP = _cachedCopy._autoConnectTcpIP;
                ConnectToFirstUsb = _cachedCopy._connectToFirstUsb;
                AutoConnectUsb = _cachedCopy._autoConnectUsb;
                Type = _cachedCopy._connectionType;
                COMPort = _cachedCopy._comPort;
            }
            _cachedCopy = null;
            IsInEditMode = false;
        }

        /// <summary>
        /// Keeps the edited values and drops the snapshot, so a later CancelEdit has nothing to
        /// roll back.
        /// </summary>
        public void EndEdit()
        {
            _cachedCopy = null;
            IsInEditMode = false;
        }

        #endregion

        /// <summary>
        /// Connect to a JSD-100-M based on current configuration
        /// </summary>
        public void Connect()
        {
            // A missing device for the selected type is reported as a status message with the
            // cancel resource and the auditorium's display time, and no connection is attempted;
            // otherwise the device connects, using the Auditorium it is given.
            switch (Type)
            {
                case ConnectionType.TcpIP:
                    if (null == NetDevice) _auditorium.ShowStatusMessage(Resources.NoConfiguredNetDevice, Resources.cancel, _auditorium.MessageDisplayTime);
                    else NetDevice.Connect(_auditorium);
                    break;
                case ConnectionType.Usb:
                    if (null == UsbDevice) _auditorium.ShowStatusMessage(Resources.NoConfiguredUsbDevice, Resources.cancel, _auditorium.MessageDisplayTime);
                    else UsbDevice.Connect(_auditorium);
                    break;
                case ConnectionType.RS232:
                    if (null == SerialDevice) _auditorium.ShowStatusMessage(Resources.NoConfiguredSerialDevice, Resources.cancel, _auditorium.MessageDisplayTime);
                    else SerialDevice.Connect(_auditorium);
                    break;
            }
        }

        /// <summary>
        /// Disconnect from the JSD-100
        /// If the device was purposefully opened by the GUI application then disconnect from the device
        /// If the device is in use by another application or an instance of this GUI application and hence the GUI application holds no handle to the device then this is safe and no action is required to disconnect
        /// </summary>
        public void Disconnect()
        {
            // Automatic EQ is switched off and the poller is stopped and joined before the device
            // is closed, so the polling thread has normally ended before its link goes away.
            _auditorium.UnitControl.AutoEqRun = false;
            PollStatus = false;
            switch (Type)
            {
                case ConnectionType.TcpIP:
                    NetDevice.Disconnect(this);
                    break;
                case ConnectionType.Usb:
                    // With ConnectToFirstUsb and an empty device list (the unit was unplugged) there
                    // is no device left to close, so only the flag is cleared.
                    if (null == UsbDevice) Connected = false;
                    else UsbDevice.Disconnect(this);
                    break;
                case ConnectionType.RS232:
                    SerialDevice.Disconnect(this);
                    break;
            }
        }

        internal void Send(string command)
        {
            switch (Type)
            {
                case ConnectionType.TcpIP:
                    NetDevice.Send(command);
                    break;
                case ConnectionType.Usb:
                    UsbDevice.Send(command);
                    break;
                case ConnectionType.RS232:
                    SerialDevice.Send(command);
                    break;
            }
        }

        /// <summary>
        /// Fills response through the device selected by Type; with a Type outside the three
        /// members it is left as passed in.
        /// </summary>
        internal void Read(ref string response)
        {
            switch (Type)
            {
                case ConnectionType.TcpIP:
                    NetDevice.Read(ref response);
                    break;
                case ConnectionType.Usb:
                    UsbDevice.Read(ref response);
                    break;
                case ConnectionType.RS232:
                    SerialDevice.Read(ref response);
                    break;
            }
        }

        /// <summary>
        /// Saves the device's current timeout in a single slot before replacing it, so each call
        /// must be paired with RestoreReadTimeout. A second call before the restore would save the
        /// temporary timeout, and the restore would then return to that value. Type should also
        /// stay the same between the two calls, because the restore targets whichever device is
        /// selected at that moment.
        /// </summary>
        public void SetReadTimeout(int newTimeout)
        {
            switch (Type)
            {
                case ConnectionType.TcpIP:
                    _readTimeoutSetting = NetDevice.ReadTimeout;
                    NetDevice.ReadTimeout = newTimeout;
                    break;
                case ConnectionType.Usb:
                    _readTimeoutSetting = UsbDevice.ReadTimeout;
                    UsbDevice.ReadTimeout = newTimeout;
                    break;
                case ConnectionType.RS232:
                    _readTimeoutSetting = SerialDevice.ReadTimeout;
                    SerialDevice.ReadTimeout = newTimeout;
                    break;
            }
        }
        public void RestoreReadTimeout()
        {
            switch (Type)
            {
                case ConnectionType.TcpIP:
                    NetDevice.ReadTimeout = _readTimeoutSetting;
                    break;
                case ConnectionType.Usb:
                    UsbDevice.ReadTimeout = _readTimeoutSetting;
                    break;
                case ConnectionType.RS232:
                    SerialDevice.ReadTimeout = _readTimeoutSetting;
                    break;
            }
        }

        #region internal methods
        void Flush()
        {
            switch (Type)
            {
                case ConnectionType.TcpIP:
                    NetDevice.Flush();
                    break;
                case ConnectionType.Usb:
                    UsbDevice.Flush();
                    break;
                case ConnectionType.RS232:
                    SerialDevice.Flush();
                    break;
            }
        }

        /// <summary>
        /// Body of the background poller, with three schedules in one loop: the change-flag query
        /// every StatusPollInterval, the output and RTA level queries every LevelPollInterval, and
        /// unit status every 10 seconds. Each pass sleeps on the terminate event for the shorter
        /// interval, then runs whichever schedules are due. With intervals of 1000 and 250 ms, the
        /// loop wakes every 250 ms and sends the delta query on about every fourth pass.
        /// </summary>
        private void PollStatusThread()
        {
            // Lowest priority, so polling yields to the application's other threads.
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            JSDCommand cmd;
            long delta;
            long LastStatusPoll = DateTime.Now.Ticks;
            long LastLevelPoll = DateTime.Now.Ticks;
            // Unlike the other two timestamps this one starts at zero, so the unit-status schedule
            // is due on the very first pass while the status and level schedules wait a full
            // interval.
            long LastUnitStatus = 0;
            // WaitOne returns true once PollStatus signals the event, which ends the loop; both
            // interval properties are read again on each pass, so a changed setting takes effect
            // at the next wake-up.
            while (!_statusThreadTerminate.WaitOne(Math.Min(StatusPollInterval, LevelPollInterval)))
            {
                // The intervals are in milliseconds and the timestamps in 100 ns ticks.
                if (DateTime.Now.Ticks - LastStatusPoll >= StatusPollInterval * TimeSpan.TicksPerMillisecond)
                {
                    // Polling is skipped while five or more commands are queued, so background
                    // traffic does not deepen a backlog. The 1 ms WaitOne is a last check for a
                    // stop request before starting a blocking round trip.
                    if (JSDDataSource.Instance.IOCP.IOBacklog < _iocpPollingThreshold && !_statusThreadTerminate.WaitOne(1))
                    {
                        cmd = new JSDCommand(this, "jsd100.sys.delta");
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                        if (cmd.WaitForResponse())
                        {
                            // A reply that does not parse leaves delta at zero, so no change flags
                            // are passed on.
                            long.TryParse(cmd.Result[0].Trim(), out delta);
                            _auditorium.SleepSettings.UpdateDelta(delta);
                            _auditorium.UnitControl.UpdateDelta(delta);
                            _auditorium.Config.UpdateDelta(delta);
                        }
                    }
                    // The timestamp advances even when the poll was skipped for backlog, so a
                    // skipped poll is not retried until the next full interval.
                    LastStatusPoll = DateTime.Now.Ticks;
                }
                if (DateTime.Now.Ticks - LastLevelPoll >= LevelPollInterval * TimeSpan.TicksPerMillisecond)
                {
                    if (JSDDataSource.Instance.IOCP.IOBacklog < _iocpPollingThreshold)
                    {
                        if (!_statusThreadTerminate.WaitOne(1))
                        {
                            cmd = new JSDCommand(this, "jsd100.sys.output_level");
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                            if (cmd.WaitForResponse())
                            {
                                _auditorium.UnitControl.GetOutputLevelsResp(cmd);
                            }
                        }
                        if (!_statusThreadTerminate.WaitOne(1))
                        {
                            // RTA levels are requested only after a second stop check and only
                            // when the unit control reports an RTA present; a stop request
                            // arriving after the output-level query skips the RTA query.
                            if (_auditorium.UnitControl.RTAPresent)
                            {
                                cmd = new JSDCommand(this, "jsd100.sys.rta");
                                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                                if (cmd.WaitForResponse())
                                {
                                    _auditorium.UnitControl.GetRTALevelsResp(cmd);
                                }
                            }
                        }
                    }
                    LastLevelPoll = DateTime.Now.Ticks;
                }
                // Every 10 seconds, sleep time, temperature and unit time are refreshed through
                // the owning objects, again only when no stop is pending and the backlog is under
                // the threshold.
                if (DateTime.Now.Ticks - LastUnitStatus >= _pollRateUnitStatus)
                {
                    if (!_statusThreadTerminate.WaitOne(1) && JSDDataSource.Instance.IOCP.IOBacklog < _iocpPollingThreshold)
                    {
                        _auditorium.SleepSettings.UpdateSleepTime();
                        _auditorium.UnitStatus.UpdateTemperature();
                        _auditorium.UnitControl.GetUnitTime();
                    }
                    LastUnitStatus = DateTime.Now.Ticks;
                }
            }
            // clear level meters
            _auditorium.UnitControl.ClearLevels();
        }

        /// <summary>
        /// Counts communication failures; watchdog resets the count to zero. The third failure
        /// without a reset disconnects, releases bypass, marks the auditorium as having a problem
        /// and raises CommunicationLost.
        /// </summary>
        internal void commfail()
        {
            _connectionLost++;
            if (_connectionLost > 2)
            {
                Disconnect();
                _auditorium.UnitControl.Bypass = false;
                _auditorium.Problem = true;
                // The handler is copied to a local first, so a concurrent unsubscribe between the
                // null test and the call cannot leave a null delegate to invoke.
                CommunicationLostHandler handler = _communicationLost;
                if (null != handler)
                {
                    handler(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Same teardown as the third communication failure, but immediate and without raising
        /// CommunicationLost.
        /// </summary>
        internal void deviceNotPresent()
        {
            Disconnect();
            _auditorium.UnitControl.Bypass = false;
            _auditorium.Problem = true;
        }

        internal void watchdog()
        {
            _connectionLost = 0;
        }
        #endregion

        public bool IsInEditMode
        {
            get
            {
                return _isInEditMode;
            }
            internal set
            {
                if (value != _isInEditMode)
                {
                    _isInEditMode = value;
                    RaisePropertyChanged("IsInEditMode");
                }
            }
        }

        #region private members

        /// <summary>
        /// Defaults: detection and auto-connection enabled, first USB device preferred and TCP/IP
        /// selected. These, the devices and the COM port are serialized, while the fields marked
        /// NonSerialized below are runtime state that starts fresh after deserialization.
        /// </summary>
        private bool _autoDetectTcpIP = true;
        private bool _autoConnectTcpIP = true;
        private bool _autoConnectUsb = true;
        private bool _connectToFirstUsb = true;

        private Auditorium _auditorium;

        private ConnectionType _connectionType = ConnectionType.TcpIP;
        [NonSerialized]
        private bool _connected = false;

        //Network
        private NetDevice _netDevice;

        // Usb
        private UsbDevice _usbDevice;

        // Serial
        private SerialDevice _serialDevice;

        [NonSerialized]
        private bool _pollStatus;

        // status thread
        [NonSerialized]
        private Thread _statusThread;
        [NonSerialized]
        private ManualResetEvent _statusThreadTerminate;

        /// <summary>
        /// Failure count raised by commfail and cleared by watchdog.
        /// </summary>
        [NonSerialized]
        private int _connectionLost = 0;

        [NonSerialized]
        private int _readTimeoutSetting;

        [NonSerialized]
        private bool _isInEditMode;
        [NonSerialized]
        private Connection _cachedCopy = null;

        [NonSerialized]
        public static readonly List<String> COMPorts;
        private string _comPort = "COM1";

        #endregion

    }
}
