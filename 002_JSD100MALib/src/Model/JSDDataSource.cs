using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace JSD100MALib.Model {
    /// <summary>
    /// JSD Data Source that is serialized to disk at the designated path location
    /// Contains all known net devices, udp devices, and serial devices
    /// If data doesn't exist then create a new JSD dataobject file
    /// Enables grouping and create one or more groups / user preference
    /// Manages all discovery objects to gather data from across the network
    /// </summary>
    [Serializable()]
    public class JSDDataSource: BindableObject
    {
        /// <summary>
        /// Captured at load from the creating thread. Every posted log and connection callback runs
        /// on it, so the first access must be on the UI thread.
        /// </summary>
        [NonSerialized()]
        private SynchronizationContext _syncContext;

        internal static String DataStorageDirectory = null;
        static readonly String DataFilePath;
        
        #region Manage Singleton instance
        static JSDDataSource instance;
        #endregion        

        #region Manage Auditoriums
        /// <summary>
        /// Every time we serialize the data, we set this list from the 
        /// _auditoriums; but it's immediately reset to null after deserialization
        /// </summary>
        [NonSerialized()]
        private AuditoriumCollection _auditoriums;
        private List<Auditorium> _serializedAuditoriums;
        private Boolean _enableGrouping;
        private GroupCollection _groups;
        #endregion

        #region Manage NetDevices

        /// <summary>
        /// Complete list of all known net devices from auto detection and user manual entry
        /// </summary>
        private ObservableCollection<NetDevice> _netDeviceList;

        /// <summary>
        /// The I/O settings are in milliseconds. Zero means unset and is replaced by a default in
        /// the static constructor.
        /// </summary>
        private Int32 _netDeviceReadTimeout = 0; // in milliseconds
        private Int32 _netDeviceWriteTimeout = 0;
        private Int32 _netDeviceRetry = 0;

        private Int32 _netStatusPollInterval = 0;
        private Int32 _netLevelPollInterval = 0;

        #endregion

        #region Manage Serial devices
        // all dynamically created objects by user or by auto discovery process
        private ObservableCollection<SerialDevice> _serialDeviceList;

        // Default Control / Administration for I/O
        private Int32 _serialDeviceReadTimeout = 0; // in milliseconds
        private Int32 _serialDeviceWriteTimeout = 0;
        private Int32 _serialDeviceRetry = 0;

        private Int32 _serialStatusPollInterval = 0;
        private Int32 _serialLevelPollInterval = 0;

        #endregion

        #region Manage UsbDevices
        // all dynamically created objects by user or by auto discovery process
        [NonSerialized()]
        private ObservableCollection<UsbDevice> _usbDeviceList;

        // Default Control / Administration for I/O
        private Int32 _usbDeviceReadTimeout = 0; // in milliseconds
        private Int32 _usbDeviceWriteTimeout = 0;
        private Int32 _usbDeviceRetry = 0;

        private Int32 _usbStatusPollInterval = 0;
        private Int32 _usbLevelPollInterval = 0;
        #endregion

        #region Manage System Log

        [NonSerialized()]
        private ObservableCollection<String> _systemLog;

        #endregion
        #region Construction and Destruction

        [NonSerialized()]
        private static readonly BinaryFormatter _serializer;

        [NonSerialized()]
        private static readonly JSDIOCP _jsdIOCP;

        /// <summary>
        /// The order matters: the formatter and path are needed by Load, the instance must exist
        /// before the defaults are applied, and the IOCP must exist before the discoverers.
        /// </summary>
        static JSDDataSource()
        {
            _serializer = new BinaryFormatter();
            
            // path to save and load application settings
            DataStorageDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JSD100MA");
            // this should be present in 99.999999% of all cases; but doesn't hurt to check...
            if (!Directory.Exists(DataStorageDirectory))
                Directory.CreateDirectory(DataStorageDirectory);
            DataFilePath = Path.Combine(DataStorageDirectory, "JSD100MA_010000.ds");
            // Load never returns null; a missing or unreadable file yields a fresh instance.
            instance = Load();

            // this needs to be before the netdeviceDiscoverer is created below
            _jsdIOCP = new JSDIOCP();

            #region Check defaults - set if none; go ahead and apply what's already there
            // Values below 1 are treated as unset. Each assignment also pushes the value to the
            // devices already in the list.
            if (instance.NetDeviceReadTimeout < 1)
                instance.NetDeviceReadTimeout = 800;
            if (instance.NetDeviceWriteTimeout < 1)
                instance.NetDeviceWriteTimeout = 500;
            if (instance.NetDeviceRetry < 1)
                instance.NetDeviceRetry = 3;
            if (instance.NetStatusPollInterval < 1)
                instance.NetStatusPollInterval = 2000;
            if (instance.NetLevelPollInterval < 1)
                instance.NetLevelPollInterval = 250;

            if (instance.UsbDeviceReadTimeout < 1)
                instance.UsbDeviceReadTimeout = 900;
            if (instance.UsbDeviceWriteTimeout < 1)
                instance.UsbDeviceWriteTimeout = 500;
            if (instance.UsbDeviceRetry < 1)
                instance.UsbDeviceRetry = 3;
            if (instance.UsbStatusPollInterval < 1)
                instance.UsbStatusPollInterval = 2000;
            if (instance.UsbLevelPollInterval < 1)
                instance.UsbLevelPollInterval = 250;
            
            if (instance.SerialDeviceReadTimeout < 1)
                instance.SerialDeviceReadTimeout = 900;
            if (instance.SerialDeviceWriteTimeout < 1)
                instance.SerialDeviceWriteTimeout = 500;
            if (instance.SerialDeviceRetry < 1)
                instance.SerialDeviceRetry = 3;
            if (instance.SerialStatusPollInterval < 1)
                instance.SerialStatusPollInterval = 2000;
            if (instance.SerialLevelPollInterval < 1)
                instance.SerialLevelPollInterval = 250;
            #endregion

            // create objects that have to be non-blocking calls
            // these objects will have a thread that performs an I/O operation
            #region Refresh Net Devices
            try
            {   // there could be an exception creating the discoverer objects.
                // A failed discoverer is only logged and its field stays null, so
                // RefreshNetDevices and RefreshUsbDevices would throw.
                _netDeviceDiscoverer = new NetDeviceDiscovery(instance.NetDeviceList); 
            }
            catch (Exception ex)
            {
                instance.LogException(ex);
            }
            #endregion

            #region Refresh USB Devices
            try
            {
                _usbDeviceDiscoverer = new UsbDeviceDiscovery(instance.UsbDeviceList); 
            }
            catch (Exception ex)
            {
                instance.LogException(ex);
            }
            #endregion

        }
        
        /// <summary>
        /// Private, so instances only come from Load, either by deserialization or as a new object.
        /// </summary>
        private JSDDataSource()  // explicitly a singleton pattern; don't allow access anywhere else
        { }        

        [NonSerialized()]
        private static readonly NetDeviceDiscovery _netDeviceDiscoverer;
        [NonSerialized()]
        private static readonly UsbDeviceDiscovery _usbDeviceDiscoverer;

        /// <summary>
        /// The IOCP is torn down last because the discoverers still use it.
        /// </summary>
        public void Destroy()
        {
            if (_netDeviceDiscoverer != null)
            {
                _netDeviceDiscoverer.Destroy();
            }
            if (_usbDeviceDiscoverer != null)
            {
                _usbDeviceDiscoverer.Destroy();
            }
            // destroy must occur AFTER all objects that use an IOCP are destroyed; otherwise crash
            _jsdIOCP.Destroy();
        }

        // only destroy the net discoverer object from System Log command (Destroy Discoverers Cmd)
        public void DestroyNetDeviceDiscoverer()
        {
            if (_netDeviceDiscoverer != null)
            {
                _netDeviceDiscoverer.Destroy();
            }
        }

        #region Construction / Destruction Support
        public static JSDDataSource Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// persists the state of JSD Controller (to survive shutdown / crash)
        /// </summary>
        public void Save()
        {
            try
            {
                // Deleting first means a failed serialize leaves no file at all. The next load
                // then starts from defaults.
                if (File.Exists(DataFilePath))
                {
                    File.Delete(DataFilePath);
                }

                // The auditorium collection is not serialized, so it is copied into the serialized
                // list first.
                PrepareForSerialization();
                using (FileStream fs = new FileStream(DataFilePath, FileMode.Create))
                {
                    _serializer.Serialize(fs, this);
                }

            }
            catch (Exception ex)
            {
                // Save failures are reported to the user and never thrown.
                MessageBox.Show(String.Format(Properties.Resources.ErrorMsg_CouldNotSave, ex.Message),
                                Properties.Resources.ErrorTitle_CouldNotSave,
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// copies the auditoriums into the serializable list before saving
        /// </summary>
        private void PrepareForSerialization()
        {
            _serializedAuditoriums = new List<Auditorium>(_auditoriums);
        }


        /// <summary>
        /// restores the state of JSD Controller saved before shutdown / crash
        /// </summary>
        private static JSDDataSource Load()
        {
            JSDDataSource data = null;
            try
            {
                if (File.Exists(DataFilePath))
                {
                    // Any read or format error falls through and leaves data null, so a corrupt
                    // file is replaced by defaults.
                    using (FileStream fs = new FileStream(DataFilePath, FileMode.Open))
                    {
                        data = _serializer.Deserialize(fs) as JSDDataSource;
                    }
                }
            }
            catch (Exception)
            {
                //  Loading is part of the constructor, so we sync to the main thread before showing the message.
                SynchronizationContext ctx = SynchronizationContext.Current;
                // The message is shown only when a sync context exists; without one the reset
                // happens silently.
                if (ctx != null)
                {
                    ctx.Post(delegate(object a)
                    {
                        MessageBox.Show(Properties.Resources.ErrorMsg_SavedSettingsErased, 
                                        Properties.Resources.ErrorTitle_SavedSettingsErased, 
                                        MessageBoxButton.OK, 
                                        MessageBoxImage.Asterisk);
                    }, null);
                }
            }

            if (data == null)
            {
                data = new JSDDataSource();
            }

            data._syncContext = SynchronizationContext.Current;
            data.InitializeAfterDeserialization();

            return data;
        }

        /// <summary>
        /// restores the runtime state after loading (resume when application loaded)
        /// </summary>
        private void InitializeAfterDeserialization()
        {
            // A missing or empty list creates the overview group and default auditoriums. This
            // also replaces any saved groups and turns grouping on.
            if (_serializedAuditoriums == null || _serializedAuditoriums.Count == 0) // latter part for backward compatibility
            {
                _groups = new GroupCollection();
                Group grp = Group.CreateOverviewGroup();
                _groups.Add(grp);
                _enableGrouping = true;
                Auditoriums.CreateDefault(grp);
            }
            else
            {
                _serializedAuditoriums.ForEach(delegate(Auditorium auditorium) { 
                    Auditoriums.Add(auditorium); 
                });
            }

            ApplyGrouping(_enableGrouping);
            _systemLog = new ObservableCollection<string>();
            // Released after the copy into the live collection; Save rebuilds it each time.
            _serializedAuditoriums = null;  // save memory; this reference is no longer needed
        }

        #endregion

        /// <summary>
        /// identify which version of the software is in use
        /// </summary>
        public string ComponentVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        #region SynchronizationContext
        public SynchronizationContext SyncContext
        {
            get
            {
                return _syncContext;
            }
        }
        #endregion

        #region System Log

        /// <summary>
        /// Safe to call from any thread because the add is marshalled to the sync context. The
        /// message is added later, not immediately.
        /// </summary>
        public void LogSystemMessage(String message)
        {
            Instance.SyncContext.Post(delegate(object a)
            {
                _systemLog.Add(message);
            }, null);
        }

        public void LogException(Exception ex)
        {
            LogSystemMessage(ex.Message);
        }

        public ObservableCollection<String> SystemLog
        {
            get { return _systemLog; }
        }

        public void ClearSystemLog()
        {
            if (_systemLog != null)
            {
                _systemLog.Clear();
            }
        }

        #endregion
        #region Network Device management

        /// <summary>
        /// Part of the JSDDataSource so that it's persistable
        /// This allows for a immediate, and fast, discovery process should the application come back up into a functional state
        /// </summary>
        public void RefreshNetDevices()
        {
            // Throws if the discoverer failed to construct or is null.
            _netDeviceDiscoverer.AutoDetectNetDevices(true);
        }

        /// <summary>
        /// Network Device List as an ObservableCollection instead of the old version that used a thread-safe list
        /// </summary>
        public ObservableCollection<NetDevice> NetDeviceList
        {
            get
            {
                if (_netDeviceList == null)
                {
                    _netDeviceList = new ObservableCollection<NetDevice>();
                }
                return _netDeviceList;
            }
        }

        public Int32 NetDeviceReadTimeout
        {
            get { return _netDeviceReadTimeout; }
            set
            {
                if (_netDeviceReadTimeout != value)
                {
                    _netDeviceReadTimeout = value;

                    // Each device setter writes the shared value back here, and the equality check
                    // above is what stops that loop.
                    foreach (NetDevice nd in Instance.NetDeviceList)
                    {
                        nd.ReadTimeout = value;
                    }
                }
            }
        }

        public Int32 NetDeviceWriteTimeout
        {
            get { return _netDeviceWriteTimeout; }
            set
            {
                if (_netDeviceWriteTimeout != value)
                {
                    _netDeviceWriteTimeout = value;

                    foreach (NetDevice nd in Instance.NetDeviceList)
                    {
                        nd.WriteTimeout = value;
                    }
                }
            }
        }

        public Int32 NetDeviceRetry
        {
            get { return _netDeviceRetry; }
            set
            {
                if (_netDeviceRetry != value)
                {
                    _netDeviceRetry = value;

                    foreach (NetDevice nd in Instance.NetDeviceList)
                    {
                        nd.RetryCount = value;
                    }
                }
            }
        }

        public int NetStatusPollInterval
        {
            get { return _netStatusPollInterval; }
            set
            {
                if (_netStatusPollInterval != value)
                {
                    _netStatusPollInterval = value;

                    foreach (NetDevice nd in Instance.NetDeviceList)
                    {
                        nd.StatusPollInterval = value;
                    }
                }
            }
        }

        public int NetLevelPollInterval
        {
            get { return _netLevelPollInterval; }
            set
            {
                if (_netLevelPollInterval != value)
                {
                    _netLevelPollInterval = value;

                    foreach (NetDevice nd in Instance.NetDeviceList)
                    {
                        nd.LevelPollInterval = value;
                    }
                }
            }
        }
        #endregion

        #region USB Device Management

        /// <summary>
        /// There was an issue with WinUsb backend and disposing of the USB_INTERFACE_DESCRIPTOR.  
        /// The issue is that when discovering new connected USB devices, all interface handles could 
        /// be disposed of in the code.  This would prevent other operations from occurring while the 
        /// discovery thread operation was in place and THEN when handles are re-created, all work 
        /// would fail because it's using bad handles.  One solution is to destroy and re-create the 
        /// UsbDeviceDiscovery thread / object during a scan operation.  This should cleanup all the 
        /// bad handles and have fresh ones created.
        /// </summary>
        public void RefreshUsbDevices()
        {
            _usbDeviceDiscoverer.refreshUsbDeviceList();
        }

        public ObservableCollection<UsbDevice> UsbDeviceList
        {
            get
            {
                // The USB list is not persisted, so it is recreated empty after every load.
                if (_usbDeviceList == null)
                {
                    _usbDeviceList = new ObservableCollection<UsbDevice>();
                }
                return _usbDeviceList;
            }
        }

        public Int32 UsbDeviceReadTimeout
        {
            get { return _usbDeviceReadTimeout; }
            set
            {
                if (_usbDeviceReadTimeout != value)
                {
                    _usbDeviceReadTimeout = value;

                    foreach (UsbDevice nd in Instance.UsbDeviceList)
                    {
                        nd.ReadTimeout = value;
                    }
                }
            }
        }

        public Int32 UsbDeviceWriteTimeout
        {
            get { return _usbDeviceWriteTimeout; }
            set
            {
                if (_usbDeviceWriteTimeout != value)
                {
                    _usbDeviceWriteTimeout = value;

                    foreach (UsbDevice nd in Instance.UsbDeviceList)
                    {
                        nd.WriteTimeout = value;
                    }
                }
            }
        }

        public Int32 UsbDeviceRetry
        {
            get { return _usbDeviceRetry; }
            set
            {
                if (_usbDeviceRetry != value)
                {
                    _usbDeviceRetry = value;

                    foreach (UsbDevice nd in Instance.UsbDeviceList)
                    {
                        nd.RetryCount = value;
                    }
                }
            }
        }

        public int UsbStatusPollInterval
        {
            get { return _usbStatusPollInterval; }
            set
            {
                if (_usbStatusPollInterval != value)
                {
                    _usbStatusPollInterval = value;

                    foreach (UsbDevice nd in Instance.UsbDeviceList)
                    {
                        nd.StatusPollInterval = value;
                    }
                }
            }
        }

        public int UsbLevelPollInterval
        {
            get { return _usbLevelPollInterval; }
            set
            {
                if (_usbLevelPollInterval != value)
                {
                    _usbLevelPollInterval = value;

                    foreach (UsbDevice nd in Instance.UsbDeviceList)
                    {
                        nd.LevelPollInterval = value;
                    }
                }
            }
        }
        #endregion

        #region Serial Device Managment

        public ObservableCollection<SerialDevice> SerialDevices
        {
            get
            {
                // The first access builds one device per COM port. A saved list is reused as is
                // and is not compared with the ports present now.
                if (_serialDeviceList == null)
                {
                    _serialDeviceList = new ObservableCollection<SerialDevice>();
                    foreach (String s in Connection.COMPorts)
                    {
                        _serialDeviceList.Add(new SerialDevice(s));
                    }
                }
                return _serialDeviceList;
            }
        }

        public Int32 SerialDeviceReadTimeout
        {
            get { return _serialDeviceReadTimeout; }
            set
            {
                if (_serialDeviceReadTimeout != value)
                {
                    _serialDeviceReadTimeout = value;

                    foreach (SerialDevice sd in Instance.SerialDevices)
                    {
                        sd.ReadTimeout = value;
                    }
                }
            }
        }

        public Int32 SerialDeviceWriteTimeout
        {
            get { return _serialDeviceWriteTimeout; }
            set
            {
                if (_serialDeviceWriteTimeout != value)
                {
                    _serialDeviceWriteTimeout = value;

                    foreach (SerialDevice sd in Instance.SerialDevices)
                    {
                        sd.WriteTimeout = value;
                    }
                }
            }
        }

        public Int32 SerialDeviceRetry
        {
            get { return _serialDeviceRetry; }
            set
            {
                if (_serialDeviceRetry != value)
                {
                    _serialDeviceRetry = value;

                    foreach (SerialDevice sd in Instance.SerialDevices)
                    {
                        sd.RetryCount = value;
                    }
                }
            }
        }

        public int SerialStatusPollInterval
        {
            get { return _serialStatusPollInterval; }
            set
            {
                if (_serialStatusPollInterval != value)
                {
                    _serialStatusPollInterval = value;

                    foreach (SerialDevice sd in Instance.SerialDevices)
                    {
                        sd.StatusPollInterval = value;
                    }
                }
            }
        }

        public int SerialLevelPollInterval
        {
            get { return _serialLevelPollInterval; }
            set
            {
                if (_serialLevelPollInterval != value)
                {
                    _serialLevelPollInterval = value;

                    foreach (SerialDevice sd in Instance.SerialDevices)
                    {
                        sd.LevelPollInterval = value;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Exposes the Auditorium Collection so that we can use an ObservableCollection that has support tp sort and filter by group.
        /// </summary>
        public AuditoriumCollection Auditoriums
        {
            get
            {
                if (_auditoriums == null)
                {
                    _auditoriums = new AuditoriumCollection();
                }
                return _auditoriums;
            }
        }

        /// <summary>
        /// Enabling adds a new group description each time, so it relies on EnableGrouping only
        /// calling it when the value changes.
        /// </summary>
        void ApplyGrouping(Boolean enable)
        {
            if (enable)
            {
                PropertyGroupDescription pgd = new PropertyGroupDescription();
                pgd.PropertyName = "Group";
                Auditoriums.DefaultView.GroupDescriptions.Add(pgd);
            }
            else
            {
                Auditoriums.DefaultView.GroupDescriptions.Clear();
            }
        }

        /// <summary>
        /// Uses the backing field, which is null if Auditoriums has never been read.
        /// </summary>
        public void UnassignGroup(Group grp)
        {
            IEnumerable<Auditorium> groupMembership = from a in _auditoriums
                                                        where a.Group == grp
                                                        select a;
            foreach (Auditorium a in groupMembership)
            {
                a.Group = null;
            }
        }

        public Boolean EnableGrouping
        {
            get { return _enableGrouping; }
            set
            {
                if (value != _enableGrouping)
                {
                    _enableGrouping = value;
                    ApplyGrouping(_enableGrouping);
                }
            }
        }

        public GroupCollection Groups
        {
            get { return _groups; }
        }

        internal JSDIOCP IOCP
        {
            get { return _jsdIOCP; }
        }
    }
}
