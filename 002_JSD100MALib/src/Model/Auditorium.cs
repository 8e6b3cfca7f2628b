/*
 * Models one auditorium as a serializable, bindable object. Its identity, name, group, connection
 * and message display time persist through serialization. Its device-facing sub-objects are
 * created lazily on first read and are dropped by serialization. Property setters raise change
 * notifications and, outside cloning, flag the object as modified, while IEditableObject snapshots
 * these references so an edit can be rolled back. Two message channels drive the UI, each hidden
 * by a one-shot thread-pool timer. Device queries and sends run on dedicated worker threads,
 * handed off through a mutex and a start event, and post their UI updates back through
 * JSDDataSource's SyncContext.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows.Input;
using JSD100MALib.Properties;
using System.Drawing;

namespace JSD100MALib.Model
{
    /// <summary>
    /// Only fields without [NonSerialized] travel through serialization. After deserialization the
    /// others hold their type defaults (null, false) rather than their initializers, so the lazy
    /// getters rebuild the sub-objects and the message strings start as null, not empty.
    /// </summary>
    [Serializable()]
    public class Auditorium : BindableObject, ICloneable, IEditableObject, IDeserializationCallback
    {
        /// <summary>
        /// Fixed id given to the overview auditorium by CreateOverview in place of a fresh GUID.
        /// </summary>
        [NonSerialized]
        public static readonly string OverviewId = "F24E9F5D-D91D-46e3-8B8A-5E50F1663F5B";
        /// <summary>
        /// Milliseconds; serialized with the object, so the default of 4000 applies only to newly
        /// constructed instances.
        /// </summary>
        int _messageDisplayTime=4000;

        string _id;
        string _name;
        Group _group;
        Connection _connection;
        /// <summary>
        /// Prefix for TheaterAuditoriumName; while it is null the plain name is shown.
        /// </summary>
        [NonSerialized]
        string _theaterName;
        [NonSerialized]
        bool _problem;
        [NonSerialized]
        string _statusMessage = "";
        [NonSerialized]
        string _auditoriumMessage = "";
        [NonSerialized]
        string _displayButtonText = "";

        /// <summary>
        /// Backing fields for the lazy properties below; each getter creates its object, bound to
        /// this auditorium, when the field is null.
        /// </summary>
        [NonSerialized]
        UnitControl _unitControl;
        [NonSerialized]
        UnitStatus _unitStatus;
        [NonSerialized]
        SleepSettings _sleepSettings;
        [NonSerialized]
        Download _download;
        [NonSerialized]
        UnitLog _unitLog;
        [NonSerialized]
        ComponentInfo _componentInfo;
        [NonSerialized]
        Config _config;

        /// <summary>
        /// True only while Clone fills a new instance, so the setters skip marking it modified.
        /// </summary>
        [NonSerialized]
        bool _cloning;
        /// <summary>
        /// Snapshot written by BeginEdit and read by CancelEdit; null outside an edit.
        /// </summary>
        [NonSerialized]
        Auditorium _cachedCopy;
        [NonSerialized]
        bool _isInEditMode;
        [NonSerialized]
        bool _isNew;
        [NonSerialized]
        bool _isRemoved;
        [NonSerialized]
        bool _isModified;
        [NonSerialized]
        bool _displayStatusMessage;
        [NonSerialized]
        bool _displayAuditoriumMessage;
        [NonSerialized]
        BitmapFrame _statusIcon;
        [NonSerialized]
        bool _displayAuditoriumButton;
        /// <summary>
        /// One-shot timers that hide the status and auditorium messages; their callbacks run on
        /// thread-pool threads, so the hide and its change notifications happen there.
        /// </summary>
        [NonSerialized]
        Timer _hideTimer;
        [NonSerialized]
        Timer _auditoriumHideTimer;
        [NonSerialized]
        bool _userCancel;
        /// <summary>
        /// Guard against overlapping query or send operations; each mutex is held by its worker
        /// thread for the whole operation.
        /// </summary>
        [NonSerialized]
        Mutex _queryMutex;
        [NonSerialized]
        Mutex _sendMutex;
        /// <summary>
        /// Signalled by a worker thread once it has started, so the launching call knows it may
        /// release the mutex for the worker to take.
        /// </summary>
        [NonSerialized]
        AutoResetEvent _queryStart;
        [NonSerialized]
        AutoResetEvent _sendStart;
        [NonSerialized]
        Diagnostics _diagnostics;

        /// <summary>
        /// Bare instance used by Clone and BeginEdit: no id, no Connection and no CommunicationLost
        /// handler.
        /// </summary>
        internal Auditorium()
            : base()
        {
        }

        /// <summary>
        /// Gives the auditorium a new GUID string as its id and its own Connection, whose
        /// communication-loss event is routed to OnCommunicationLost.
        /// </summary>
        public Auditorium(string name, Group group)
            : base()
        {
            _id = Guid.NewGuid().ToString();
            _name = name;
            _group = group;
            _connection = new Connection(this);
            _connection.CommunicationLost += new Connection.CommunicationLostHandler(OnCommunicationLost);
        }

        /// <summary>
        /// An auditorium in no group.
        /// </summary>
        public Auditorium(string name)
            : this(name, null)
        {
        }

        /// <summary>
        /// The object initializer runs after the constructor, so the GUID the constructor generated
        /// is replaced by the constant OverviewId.
        /// </summary>
        internal static Auditorium CreateOverview(Group overviewGroup)
        {
            return new Auditorium(Resources.OverviewGroupName, overviewGroup) { _id = OverviewId };
        }

        /// <summary>
        /// Shallow copy: the clone shares the same Group, Connection and sub-object instances.
        /// Reading the source's lazy properties first creates any missing sub-objects on the
        /// source. UnitLog and ComponentInfo are not copied, so the clone builds its own on first
        /// access, and the clone gets no CommunicationLost subscription.
        /// </summary>
        public Object Clone()
        {
            Auditorium clone = new Auditorium();
            // Set around the assignments so the clone starts with IsModified false.
            clone._cloning = true;

            clone.Id = this.Id;
            clone.AuditoriumName = this.AuditoriumName;
            clone.Group = this.Group;
            clone.Connection = this.Connection;
            clone.Problem = this.Problem;
            clone.UnitControl = this.UnitControl;
            clone.UnitStatus = this.UnitStatus;
            clone.SleepSettings = this.SleepSettings;
            clone.Download = this.Download;
            clone.Config = this.Config;
            clone.MessageDisplayTime = this.MessageDisplayTime;
            clone.Diagnostics = this.Diagnostics;

            clone._cloning = false;
            return clone;
        }

        /// <summary>
        /// Copies the same references as Clone but without the _cloning guard, so every value that
        /// differs from this instance's current one sets _isModified. The flag is written to the
        /// field, so no IsModified change notification is raised.
        /// </summary>
        public void CopyFrom(Auditorium source)
        {
            this.Id = source.Id;
            this.AuditoriumName = source.AuditoriumName;
            this.Group = source.Group;
            this.Connection = source.Connection;
            this.Problem = source.Problem;
            this.UnitControl = source.UnitControl;
            this.UnitStatus = source.UnitStatus;
            this.SleepSettings = source.SleepSettings;
            this.Download = source.Download;
            this.Config = source.Config;
            this.MessageDisplayTime = source.MessageDisplayTime;
            this.Diagnostics = source.Diagnostics;
        }

        #region IEditableObject Implementation

        /// <summary>
        /// Writes the snapshot straight into the copy's fields, bypassing its setters. A second
        /// BeginEdit without EndEdit or CancelEdit replaces the earlier snapshot.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            _cachedCopy = new Auditorium();
            _cachedCopy._id = this.Id;
            _cachedCopy._name = this.AuditoriumName;
            _cachedCopy._group = this.Group;
            _cachedCopy._connection = this.Connection;
            _cachedCopy._problem = this.Problem;
            _cachedCopy._unitControl = this.UnitControl;
            _cachedCopy._unitStatus = this.UnitStatus;
            _cachedCopy._sleepSettings = this.SleepSettings;
            _cachedCopy._download = this.Download;
            _cachedCopy._config = this.Config;
            _cachedCopy._messageDisplayTime = this.MessageDisplayTime;
            _cachedCopy._diagnostics = this.Diagnostics;

            this.IsInEditMode = true;
        }

        /// <summary>
        /// Restores through the setters, so each restored value that differs raises its change
        /// notification and, since _cloning is false, also sets _isModified. Without a prior
        /// BeginEdit only the edit-mode flag is cleared.
        /// </summary>
        void IEditableObject.CancelEdit()
        {
            if (_cachedCopy != null)
            {
                this.Id = _cachedCopy._id;
                this.AuditoriumName = _cachedCopy._name;
                this.Group = _cachedCopy._group;
                this.Connection = _cachedCopy._connection;
                this.Problem = _cachedCopy._problem;
                this.UnitControl = _cachedCopy._unitControl;
                this.UnitStatus = _cachedCopy._unitStatus;
                this.SleepSettings = _cachedCopy._sleepSettings;
                this.Download = _cachedCopy._download;
                this.Config = _cachedCopy._config;
                this.MessageDisplayTime = _cachedCopy._messageDisplayTime;
                this.Diagnostics = _cachedCopy._diagnostics;
            }

            _cachedCopy = null;
            this.IsInEditMode = false;
        }

        /// <summary>
        /// Commits by discarding the snapshot; IsModified becomes true even if nothing changed.
        /// </summary>
        void IEditableObject.EndEdit()
        {
            _cachedCopy = null;

            this.IsInEditMode = false;
            this.IsModified = true;
        }

        #endregion IEditableObject Implementation

        #region IDeserializationCallback Implementation

        /// <summary>
        /// Deserialization runs no constructor, so the handler that the public constructor attaches
        /// is attached here to the restored Connection.
        /// </summary>
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            _connection.CommunicationLost += new Connection.CommunicationLostHandler(OnCommunicationLost);
        }

        #endregion IDeserializationCallback Implementation

        #region Event Handlers

        /// <summary>
        /// Requerying WPF command states is posted to JSDDataSource's SyncContext, while the status
        /// message itself is set on the calling thread.
        /// </summary>
        internal void OnCommunicationLost(object sender, EventArgs e)
        {
            JSDDataSource.Instance.SyncContext.Post(delegate(object state)
            {
                CommandManager.InvalidateRequerySuggested();
            }, null);
            this.ShowStatusMessage("Communication lost", System.Drawing.SystemIcons.Exclamation, this.MessageDisplayTime);
        }

        #endregion Event Handlers

        #region StatusMessage

        /// <summary>
        /// A timeout of -1 still hides after 60000 ms. Each call disposes the previous _hideTimer,
        /// so an earlier timer cannot hide the newer message.
        /// </summary>
        public void ShowStatusMessage(string message, Icon icon, long timeout)
        {
            // Timeout is in milliseconds and the timer fires once (period Infinite); a timeout of
            // 4000 hides the message about four seconds later.
            this.StatusMessage = message;
            this.StatusIcon = ImageHelpers.BmpFrameFromIco(icon);
            this.DisplayStatusMessage = true;
            // Exchange takes the pending timer out atomically, so only one of this call and a
            // concurrent HideStatusMessage disposes it.
            Timer previous = Interlocked.Exchange(ref _hideTimer, null);
            if (previous != null)
                previous.Dispose();
            // Any other value is passed to Timer as its due time; values below -1 make the Timer
            // constructor throw ArgumentOutOfRangeException.
            if (timeout != -1)
            {
                _hideTimer = new Timer(delegate(object state)
                {
                    this.HideStatusMessage();
                }, null, timeout, Timeout.Infinite);

            }
            else
            {
                _hideTimer = new Timer(delegate(object state)
                {
                    this.HideStatusMessage();
                }, null, 60000, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Same flow as the Icon overload, except that -1 hides after MessageDisplayTime + 60000
        /// ms, e.g. 4000 + 60000 = 64000 ms with the default display time.
        /// </summary>
        public void ShowStatusMessage(string message, Bitmap image, long timeout)
        {
            this.StatusMessage = message;
            this.StatusIcon = ImageHelpers.BmpFrameFromBmp(image);
            this.DisplayStatusMessage = true;
            Timer previous = Interlocked.Exchange(ref _hideTimer, null);
            if (previous != null)
                previous.Dispose();
            if (timeout != -1)
            {
                _hideTimer = new Timer(delegate(object state)
                {
                    this.HideStatusMessage();
                }, null, timeout, Timeout.Infinite);

            }
            else
            {
                _hideTimer = new Timer(delegate(object state)
                {
                    this.HideStatusMessage();
                }, null, this.MessageDisplayTime+60000, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Clears the flag, then takes and disposes whatever timer is pending. Disposing a timer
        /// from inside its own callback is allowed, which is how a timed hide ends.
        /// </summary>
        public void HideStatusMessage()
        {
            this.DisplayStatusMessage = false;
            Timer timer = Interlocked.Exchange(ref _hideTimer, null);
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// Like the other setters in this class, this one raises PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        public bool DisplayStatusMessage
        {
            get { return _displayStatusMessage; }
            set
            {
                if (value != _displayStatusMessage)
                {
                    _displayStatusMessage = value;
                    this.RaisePropertyChanged("DisplayStatusMessage");
                }
            }
        }

        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                if (value != _statusMessage)
                {
                    _statusMessage = value;
                    this.RaisePropertyChanged("StatusMessage");
                }
            }
        }

        public BitmapFrame StatusIcon
        {
            get
            {
                return _statusIcon;
            }
            set
            {
                if (value != _statusIcon)
                {
                    _statusIcon = value;
                    this.RaisePropertyChanged("StatusIcon");
                }
            }
        }


        #endregion StatusMessage

        #region AudtiorumMessage

        /// <summary>
        /// Whether the auditorium message shows its action button; AdornerCommand chooses what the
        /// button does from DisplayButtonText.
        /// </summary>
        public bool DisplayButton
        {
            get
            {
                return _displayAuditoriumButton;
            }
            set
            {
                if (value != _displayAuditoriumButton)
                {
                    _displayAuditoriumButton = value;
                    this.RaisePropertyChanged("DisplayButton");
                }
            }
        }

        public string DisplayButtonText
        {
            get
            {
                return _displayButtonText;
            }
            set
            {
                if (value != _displayButtonText)
                {
                    _displayButtonText = value;
                    this.RaisePropertyChanged("DisplayButtonText");
                }
            }
        }

        /// <summary>
        /// Dispatches the button by comparing its current text with resource strings: the
        /// log-cancel text cancels the unit log, the sleep-exit text exits sleep, and any other
        /// text does nothing. It uses the backing fields rather than the lazy getters, so the
        /// target object must already have been created.
        /// </summary>
        public void AdornerCommand()
        {
            if (String.Equals(Resources.Downlaod_Log_Cancel, _displayButtonText))
                this._unitLog.CancelUnitLog();
            else if (String.Equals(Resources.SleepExit, _displayButtonText))
            {
                this._sleepSettings.ExitSleep();
            }
        }

        /// <summary>
        /// Shares StatusIcon with the status message, so showing one changes the other's icon, and
        /// a null icon clears it. This overload always hides the button. A timeout of -1 creates a
        /// timer that never fires, leaving the message up until HideAuditoriumMessage is called.
        /// </summary>
        public void ShowAuditoriumMessage(string message, Icon icon, long timeout)
        {
            {
                this.AuditoriumMessage = message;
                if (icon != null)
                    this.StatusIcon = ImageHelpers.BmpFrameFromIco(icon);
                else
                    this.StatusIcon = null;
                this.DisplayAuditoriumMessage = true;
                this.DisplayButton = false;
                this.DisplayButtonText = "";
                if (timeout != -1)
                {
                    _auditoriumHideTimer = new Timer(delegate(object state)
                    {
                        this.HideAuditoriumMessage();
                    }, null, timeout, Timeout.Infinite);

                }
                else
                {
                    _auditoriumHideTimer = new Timer(delegate(object state)
                    {
                        this.HideAuditoriumMessage();
                    }, null, -1, -1);
                }
            }
        }

        /// <summary>
        /// Same as the overload above, but the caller decides whether the button shows and its
        /// text, which AdornerCommand later matches.
        /// </summary>
        public void ShowAuditoriumMessage(string message, Icon icon, long timeout, bool fButton, string btnText)
        {
            {
                this.AuditoriumMessage = message;
                if (icon != null)
                    this.StatusIcon = ImageHelpers.BmpFrameFromIco(icon);
                else
                    this.StatusIcon = null;
                this.DisplayAuditoriumMessage = true;
                this.DisplayButton = fButton;
                this.DisplayButtonText = btnText;
                if (timeout != -1)
                {
                    _auditoriumHideTimer = new Timer(delegate(object state)
                    {
                        this.HideAuditoriumMessage();
                    }, null, timeout, Timeout.Infinite);

                }
                else
                {
                    _auditoriumHideTimer = new Timer(delegate(object state)
                    {
                        this.HideAuditoriumMessage();
                    }, null, -1, -1);
                }
            }
        }

        /// <summary>
        /// An exception from Dispose is swallowed, and the field is cleared in either case.
        /// </summary>
        public void HideAuditoriumMessage()
        {
            this.DisplayAuditoriumMessage = false;
            try
            {
                if (_auditoriumHideTimer != null)
                {
                    _auditoriumHideTimer.Dispose();
                    _auditoriumHideTimer = null;
                }
            }
            catch (Exception)
            {
                _auditoriumHideTimer = null;
            }
        }

        public bool DisplayAuditoriumMessage
        {
            get { return _displayAuditoriumMessage; }
            set
            {
                if (value != _displayAuditoriumMessage)
                {
                    _displayAuditoriumMessage = value;
                    this.RaisePropertyChanged("DisplayAuditoriumMessage");
                }
            }
        }

        public string AuditoriumMessage
        {
            get
            {
                return _auditoriumMessage;
            }
            set
            {
                if (value != _auditoriumMessage)
                {
                    _auditoriumMessage = value;
                    this.RaisePropertyChanged("AuditoriumMessage");
                }
            }
        }

        #endregion AudtiorumMessage

        
        /// <summary>
        /// Starts the query on a new thread and returns without waiting for it to finish. Throws
        /// JSDIOException when the mutex cannot be taken within 100 ms, as happens while an earlier
        /// query thread still holds it.
        /// </summary>
        public void QueryDeviceParameters()
        {
            // Created on first use; both are [NonSerialized] and start null again after
            // deserialization.
            if (_queryMutex == null)
                _queryMutex = new Mutex();

            if (_queryStart == null)
                _queryStart = new AutoResetEvent(false);

            if (_queryMutex.WaitOne(100)) // try to get mutex within 0.1seconds
            {
                
                JSDDataSource.Instance.LogSystemMessage(Resources.QueryingUnitParameters);
                Thread queryProc = new Thread(new ThreadStart(QueryDeviceThread));
                queryProc.Name = "Query Device Parameters";
                queryProc.Start();

                // wiat for Query thread to start before releasing mutex
                _queryStart.WaitOne();
                // A Mutex belongs to the thread that acquired it, so this thread has to release it
                // itself; the worker, already blocked in WaitOne, then takes it over for the rest
                // of the query.
                _queryMutex.ReleaseMutex();
            }
            else
            {
                throw new JSDIOException(Resources.OperationAlreadyInProgress);
            }
        }

        /// <summary>
        /// Holds the query mutex for the whole run and releases it after the try/catch, so an
        /// exception from the device calls still frees it for the next query.
        /// </summary>
        void QueryDeviceThread()
        {
            // Signals the launcher before waiting, so the launcher can release the mutex that this
            // thread then acquires.
            _queryStart.Set();
            _queryMutex.WaitOne();

            // Config update deferral stays on during the query and is switched off again after the
            // try/catch.
            this.Config.DeferUnitUpdate = true;

            try
            {
                // Four slots with two filled: the loop stops at the first null slot, so index 2
                // ends it after UnitControl.QueryDevice and Config.ExchangeDeviceParams(false).
                // The trailing null keeps Current from being read past the end of the array.
                Array queryTargets = Array.CreateInstance(typeof(object), 4);
                
                queryTargets.SetValue(this.UnitControl, 0);
                queryTargets.SetValue(this.Config, 1);

                System.Collections.IEnumerator enumerator = queryTargets.GetEnumerator();
                enumerator.MoveNext();
                // _userCancel is checked before each target, so a cancel stops the sequence
                // between steps, not during one.
                while (!this._userCancel && enumerator.Current != null)
                {
                    if (enumerator.Current.GetType() == typeof(UnitControl))
                        ((UnitControl)enumerator.Current).QueryDevice();
                    if (enumerator.Current.GetType() == typeof(Config))
                        ((Config)enumerator.Current).ExchangeDeviceParams(false);
                    enumerator.MoveNext();
                }

                if (!this._userCancel)
                {
                    JSDDataSource.Instance.LogSystemMessage(Resources.QueryingUnitSuccess);

                    // SLMU-32 - Polling after Query Device
                    JSDDataSource.Instance.SyncContext.Post(delegate(object state)
                    {
                        // Runs on the SyncContext: polling is turned on or off as the config's
                        // doPolling says, then the success message is shown and commands are
                        // requeried.
                        this.Connection.PollStatus = this.Config.doPolling;

                        this.ShowStatusMessage(Resources.QueryingUnitSuccess, Resources.pngConnecting, this.MessageDisplayTime);
                        CommandManager.InvalidateRequerySuggested();
                    }, null);
                }
                else
                {
                    JSDDataSource.Instance.LogSystemMessage(Resources.UserCancelledOperation);

                    // A cancelled query disconnects the unit.
                    JSDDataSource.Instance.SyncContext.Post(delegate(object state)
                    {
                        this.Connection.Disconnect();
                        this.ShowStatusMessage(Resources.UserCancelledOperation, Resources.cancel, this.MessageDisplayTime);
                    }, null);
                }
            }
            catch(Exception e)
            {
                // The error is logged and the connection marked as having no device, both on the
                // SyncContext; the exception is not rethrown.
                JSDDataSource.Instance.SyncContext.Post(delegate(object state)
                {
                    JSDDataSource.Instance.LogException(e);
                    this.Connection.deviceNotPresent();
                    CommandManager.InvalidateRequerySuggested();
                }, null);
            }
            this.Config.DeferUnitUpdate = false;
            _queryMutex.ReleaseMutex();
        }

        /// <summary>
        /// Same launch pattern as QueryDeviceParameters but with its own mutex and start event, so
        /// a query and a send do not block each other's launch.
        /// </summary>
        public void SendDeviceParameters()
        {
            if (_sendMutex == null)
                _sendMutex = new Mutex();

            if (_sendStart == null)
                _sendStart = new AutoResetEvent(false);

            if (_sendMutex.WaitOne(100)) // try to get mutex within 0.1seconds
            {
                JSDDataSource.Instance.LogSystemMessage(Resources.SendingUnitParameters);
                Thread sendProc = new Thread(new ThreadStart(SendDeviceThread));
                sendProc.Name = "Send Device Parameters";
                sendProc.Start();

                // wiat for Send thread to start before releasing mutex
                _sendStart.WaitOne();
                _sendMutex.ReleaseMutex();
            }
            else
            {
                throw new JSDIOException(Resources.OperationAlreadyInProgress);
            }
        }

        /// <summary>
        /// Sends parameters with status polling paused. Polling is switched back on afterwards on
        /// the SyncContext whether the send succeeded or failed, regardless of its setting before.
        /// </summary>
        void SendDeviceThread()
        {
            _sendStart.Set();
            _sendMutex.WaitOne();

            // Unlike the query, update deferral is turned off here, before the exchange.
            this.Config.DeferUnitUpdate = false;

            try
            {
                this.Connection.PollStatus = false;
                this.Config.ExchangeDeviceParams(true);

                JSDDataSource.Instance.LogSystemMessage(Resources.SendingUnitSuccess);

                JSDDataSource.Instance.SyncContext.Post(delegate(object state)
                {
                    this.Connection.PollStatus = true;
                    this.HideStatusMessage();
                }, null);
            }
            catch (Exception e)
            {

                JSDDataSource.Instance.SyncContext.Post(delegate(object state)
                {
                    JSDDataSource.Instance.LogException(e);
                    this.Connection.PollStatus = true;
                    this.HideStatusMessage();
                }, null);
            }

            _sendMutex.ReleaseMutex();
        }

        /// <summary>
        /// Like the other persisted properties, the setter writes _isModified directly unless Clone
        /// is running, so no IsModified notification is raised.
        /// </summary>
        public String Id
        {
            get
            {
                return _id;
            }
            internal set
            {
                if (value != _id)
                {
                    _id = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("Id");
                }
            }
        }

        public string AuditoriumName
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("AuditoriumName");
                }
            }
        }

        /// <summary>
        /// The getter composes and the setter stores only the theater part. With theater "Main" and
        /// name "A1" the getter returns "Main - A1"; setting null falls back to the plain name. A
        /// change of AuditoriumName raises no notification for this property.
        /// </summary>
        public string TheaterAuditoriumName
        {
            get
            {
                if (_theaterName == null)
                    return _name;
                else
                    return _theaterName + " - " + _name;
            }
            set
            {
                if (value != _theaterName)
                {
                    _theaterName = value;
                    this.RaisePropertyChanged("TheaterAuditoriumName");
                }
            }
        }

        public Group Group
        {
            get
            {
                return _group;
            }
            set
            {
                if (value != _group)
                {
                    _group = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("Group");
                }
            }
        }

        /// <summary>
        /// Runtime flag; not serialized and not counted as a modification.
        /// </summary>
        public bool Problem
        {
            get
            {
                return _problem;
            }
            set
            {
                if (value != _problem)
                {
                    _problem = value;
                    this.RaisePropertyChanged("Problem");
                }
            }
        }

        /// <summary>
        /// Milliseconds, used as the timeout for the status messages shown by this class.
        /// </summary>
        public int MessageDisplayTime
        {
            get
            {
                return _messageDisplayTime;
            }
            set
            {
                if (value != _messageDisplayTime)
                {
                    _messageDisplayTime = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("MessageDisplayTime");
                }
            }
        }

        public Connection Connection
        {
            get
            {
                return _connection;
            }
            internal set
            {
                if (value != _connection)
                {
                    _connection = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("Connection");
                }
            }
        }

        /// <summary>
        /// Created on first read and bound to this auditorium. The internal setter can replace it,
        /// including with null, after which the next read creates a new one.
        /// </summary>
        public UnitControl UnitControl
        {
            get
            {
                if (_unitControl == null)
                    _unitControl = new UnitControl(this);
                return _unitControl;
            }
            internal set
            {
                if (value != _unitControl)
                {
                    _unitControl = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("UnitControl");
                }
            }
        }

        public UnitStatus UnitStatus
        {
            get
            {
                if (_unitStatus == null)
                    _unitStatus = new UnitStatus(this);
                return _unitStatus;
            }
            internal set
            {
                if (value != _unitStatus)
                {
                    _unitStatus = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("UnitStatus");
                }
            }
        }

        public SleepSettings SleepSettings
        {
            get
            {
                if (_sleepSettings == null)
                    _sleepSettings = new SleepSettings(this);
                return _sleepSettings;
            }
            internal set
            {
                if (value != _sleepSettings)
                {
                    _sleepSettings = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("SleepSettings");
                }
            }
        }

        public Download Download
        {
            get
            {
                if (_download == null)
                    _download = new Download(this);
                return _download;
            }
            internal set
            {
                if (value != _download)
                {
                    _download = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("Download");
                }
            }
        }

        public UnitLog UnitLog
        {
            get
            {
                if (_unitLog == null)
                    _unitLog = new UnitLog(this);
                return _unitLog;
            }
            internal set
            {
                if (value != _unitLog)
                {
                    _unitLog = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("UnitLog");
                }
            }
        }

        public ComponentInfo ComponentInfo
        {
            get
            {
                if (_componentInfo == null)
                    _componentInfo = new ComponentInfo(this);
                return _componentInfo;
            }
            internal set
            {
                if (value != _componentInfo)
                {
                    _componentInfo = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("ComponentInfo");
                }
            }
        }

        /// <summary>
        /// Built with the parameterless constructor and then linked through AssignAuditorium.
        /// Unlike the other sub-objects, its setter is public.
        /// </summary>
        public Config Config
        {
            get
            {
                if (_config == null)
                {
                    _config = new Config();
                    _config.AssignAuditorium(this);
                }
                return _config;
            }
            set
            {
                if (value != _config)
                {
                    _config = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("Config");
                }
            }
        }

        public Boolean IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                if (value != _isNew)
                {
                    _isNew = value;
                    this.RaisePropertyChanged("IsNew");
                }
            }
        }

        /// <summary>
        /// Only assignments through this property raise the IsModified notification; the other
        /// setters write the field directly.
        /// </summary>
        public Boolean IsModified
        {
            get
            {
                return _isModified;
            }
            set
            {
                if (value != _isModified)
                {
                    _isModified = value;
                    this.RaisePropertyChanged("IsModified");
                }
            }
        }

        public Boolean IsRemoved
        {
            get
            {
                return _isRemoved;
            }
            set
            {
                if (value != _isRemoved)
                {
                    _isRemoved = value;
                    this.RaisePropertyChanged("IsRemoved");
                }
            }
        }

        public Boolean IsInEditMode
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
                    this.RaisePropertyChanged("IsInEditMode");
                }
            }
        }

        /// <summary>
        /// Lazy like the other sub-objects.
        /// </summary>
        public Diagnostics Diagnostics
        {
            get
            {
                if (_diagnostics == null)
                    _diagnostics = new Diagnostics(this);
                return _diagnostics;
            }
            internal set
            {
                if (value != _diagnostics)
                {
                    _diagnostics = value;
                    if (!_cloning)
                        _isModified = true;
                    this.RaisePropertyChanged("Diagnostics");
                }
            }
        }
    }
}
