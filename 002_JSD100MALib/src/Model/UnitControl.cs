/*
 * Keeps the host-side model of one unit's system-level settings (mute, main fader, clock, time
 * zone, bypass, RTA display and AutoEQ state) in step with the hardware. Property setters update
 * local state, raise change notifications and, only while the auditorium config is not deferring
 * updates and the connection is up, dispatch a tab-separated "jsd100.sys.*" command through the
 * shared IOCP dispatcher. QueryDevice and UpdateDelta go the other way: they issue blocking
 * queries and hand each reply to a Get…Resp parser that writes the backing fields directly, so a
 * value read from the unit is not sent back to it. The RTA band table is built once in static
 * lists shared by every instance, and each instance copies it into its own observable RTAData
 * collection.
 */
using JSD100MALib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;

namespace JSD100MALib.Model
{
    /// <summary>
    /// Bindable model for one unit's system settings, owned by an Auditorium whose Config and
    /// Connection decide whether changes are pushed to the hardware.
    /// </summary>
    public class UnitControl : BindableObject
    {
        /// <summary>
        /// Positions in the static Versions list; the order matches the order of the fields in the
        /// "jsd100.sys.ver" reply.
        /// </summary>
        public enum VersionItem
        {
            MainPCB,
            MainPIC,
            DSP1,
            DSP2,
            RearPCB,
            RearPIC,
            FrontPCB,
            FrontPIC,
            /// <summary>
            /// Count sentinel (8), used as the minimum field count a version reply must have.
            /// </summary>
            numItems
        }

        public enum AesOutputSampleRates
        {
            AES48KHZ,
            AES96KHZ
        }

        /// <summary>
        /// Numeric values are compared against the board-type field of the model reply, and they
        /// index OutputBoardNames.
        /// </summary>
        public enum OutputBoards
        {
            Analog8,
            Analog8_2,
            Analog16,
            AES_EBU32,
            Iosono
        }
        /// <summary>
        /// Values line up with the integers held in RTASource and parsed by GetRTASourceResp; None
        /// sends no source command.
        /// </summary>
        public enum RtaMicInputs
        {
            None = -1,
            Cal = 0,
            PA = 1
        }

        /// <summary>
        /// Display names indexed by the OutputBoards value; the five entries line up with the five
        /// enum members, so Analog8 and Analog8_2 share a name.
        /// </summary>
        private string[] OutputBoardNames = { "Analog 8", "Analog 8", "Analog 16", "AES 32", "Iosono" };

        private Auditorium _auditorium;
        /// <summary>
        /// Channel count assumed for every board except Analog8, and the starting value before the
        /// model is read.
        /// </summary>
        private const int MaximumUnitChannels = 16;
        /// <summary>
        /// Output meter range in the unit's units; GetOutputLevelsResp maps this span of 48 onto
        /// 0.0–1.0.
        /// </summary>
        private const int OutputLevelMinimum = -28;
        private const int OutputLevelMaximum = 20;

        private bool _muted;
        private double _faderLevel;
        /// <summary>
        /// Main fader in the unit's integer format, kept next to the double _faderLevel so the
        /// command can send it unchanged.
        /// </summary>
        private Int64 _unitLevel;
        /// <summary>
        /// Fires every second to advance _dateTime locally between reads of the unit clock.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Local copy of the unit clock; written by the timer, the DateTime setter and GetTimeResp.
        /// </summary>
        private DateTime _dateTime;
        private string _jsdDate;
        private string _jsdTime;
        private Int64 _unitDateTime;
        private UnitTimeZone _timezone;
        /// <summary>
        /// Static, so every UnitControl shares one list and each constructor replaces it with eight
        /// empty strings.
        /// </summary>
        public static List<string> Versions;
        private int _mainPicVer;
        private OutputBoards _outputBoard;
        private int _unitChannels;
        /// <summary>
        /// One normalized level per configured channel, indexed by channel index.
        /// </summary>
        private ObservableCollection<double> _outputLevels;
        /// <summary>
        /// One entry per band in RTAOctaves, holding the measured value and the target curve with
        /// its upper and lower limits.
        /// </summary>
        private ObservableCollection<RTAData> _rtaData;
        private Int64 _rtaDecay;
        private double _rtaOffset;
        private bool _rtaPresent;
        private int _rtaSource;
        private double _rtaCurveOffset;
        private double _micGain;
        private Int64 _unitMicGain;
        private double _micOffset;
        private double _micSPL;
        private bool _splEnable;
        private AutoEQ _autoEQ;
        private bool _autoEqEnable;
        /// <summary>
        /// Nullable: null is kept as-is by RunAutoEQ, true starts AutoEQ and false stops it.
        /// </summary>
        private bool? _autoEqRun;
        private string _autoEqStatusMessage;
        private bool _genFreqAvail;
        bool _CrossoverRtaView;
        /// <summary>
        /// Band centre frequencies in Hz; index i here lines up with index i of the three
        /// response-curve lists, _iniBandNames and _rtaData.
        /// </summary>
        public static List<double> RTAOctaves;
        /// <summary>
        /// Target response per band in dB, static and shared; RespCurveFile overwrites it, and
        /// RTACurveOffset adds its offset on top of it.
        /// </summary>
        static List<double> ResponseCurve;
        static List<double> ResponseCurveLower;
        static List<double> ResponseCurveUpper;

        /// <summary>
        /// Fills the 30-band table: the nominal curve is flat at 0 from 50 Hz to 2 kHz and rolls
        /// off at both ends, each band with its own upper and lower limit.
        /// </summary>
        static UnitControl()
        {
            RTAOctaves = new List<double>();
            ResponseCurve = new List<double>();
            ResponseCurveLower = new List<double>();
            ResponseCurveUpper = new List<double>();

            // Each group adds one band to all four lists in step, so the lists stay the same
            // length; for example 1 kHz gets target 0 with limits +3 and −3, and 20 kHz gets −13
            // with limits −10 and −20.
            RTAOctaves.Add(25.0);
            ResponseCurve.Add(-3.0);
            ResponseCurveUpper.Add(0.0);
            ResponseCurveLower.Add(-8.0);

            RTAOctaves.Add(31.0);
            ResponseCurve.Add(-2.0);
            ResponseCurveUpper.Add(1.0);
            ResponseCurveLower.Add(-7.0);

            RTAOctaves.Add(40.0);
            ResponseCurve.Add(-1.0);
            ResponseCurveUpper.Add(2.0);
            ResponseCurveLower.Add(-6.0);

            RTAOctaves.Add(50.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-5.0);

            RTAOctaves.Add(63.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-4.0);

            RTAOctaves.Add(80.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(100.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(125.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(160.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(200.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(250.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(315.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(400.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(500.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(630.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(800.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(1000.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(1250.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(1600.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(2000.0);
            ResponseCurve.Add(0.0);
            ResponseCurveUpper.Add(3.0);
            ResponseCurveLower.Add(-3.0);

            RTAOctaves.Add(2500.0);
            ResponseCurve.Add(-1.0);
            ResponseCurveUpper.Add(2.0);
            ResponseCurveLower.Add(-4.0);

            RTAOctaves.Add(3150.0);
            ResponseCurve.Add(-2.0);
            ResponseCurveUpper.Add(1.0);
            ResponseCurveLower.Add(-5.0);

            RTAOctaves.Add(4000.0);
            ResponseCurve.Add(-3.0);
            ResponseCurveUpper.Add(0.0);
            ResponseCurveLower.Add(-6.0);

            RTAOctaves.Add(5000.0);
            ResponseCurve.Add(-4.0);
            ResponseCurveUpper.Add(-1.0);
            ResponseCurveLower.Add(-7.0);

            RTAOctaves.Add(6300.0);
            ResponseCurve.Add(-5.0);
            ResponseCurveUpper.Add(-2.0);
            ResponseCurveLower.Add(-8.0);

            RTAOctaves.Add(8000.0);
            ResponseCurve.Add(-6.0);
            ResponseCurveUpper.Add(-3.0);
            ResponseCurveLower.Add(-9.0);

            RTAOctaves.Add(10000.0);
            ResponseCurve.Add(-7.0);
            ResponseCurveUpper.Add(-4.0);
            ResponseCurveLower.Add(-10.0);

            RTAOctaves.Add(12500.0);
            ResponseCurve.Add(-9.0);
            ResponseCurveUpper.Add(-6.0);
            ResponseCurveLower.Add(-14.0);

            RTAOctaves.Add(16000.0);
            ResponseCurve.Add(-11.0);
            ResponseCurveUpper.Add(-8.0);
            ResponseCurveLower.Add(-17.0);

            RTAOctaves.Add(20000.0);
            ResponseCurve.Add(-13.0);
            ResponseCurveUpper.Add(-10.0);
            ResponseCurveLower.Add(-20.0);
        }


        /// <summary>
        /// Sets defaults and starts the one-second clock timer; no command is sent, and the device
        /// values arrive later through QueryDevice.
        /// </summary>
        public UnitControl(Auditorium auditorium)
        {
            _auditorium = auditorium;
            // Replaces the shared static list, so version strings read by an earlier instance are
            // cleared.
            UnitControl.Versions = new List<string>();
            for (VersionItem i = VersionItem.MainPCB; i <= VersionItem.FrontPIC; i++)
            {
                UnitControl.Versions.Add("");
            }
            _unitChannels = MaximumUnitChannels;
            _outputBoard = OutputBoards.Analog16;

            _muted = false;

            // Starting fader of 7.0, with its unit-format copy derived right away so both stay
            // consistent.
            _faderLevel = 7.0;
            _unitLevel = MyExtensions.ToUnitLong(_faderLevel, 1);
            _outputLevels = new ObservableCollection<double>();

            // Sizes OutputLevels to the channel count in the config at construction time;
            // GetOutputLevelsResp writes by channel index into these slots.
            foreach (Channel ch in _auditorium.Config.ChannelsCol)
            {
                _outputLevels.Add(0.0);
            }

            // Each band starts at −60 with the static curve values, so the display has a full set
            // before the first RTA reply.
            _rtaData = new ObservableCollection<RTAData>();
            int index = 0;
            foreach (double d in RTAOctaves)
            {
                _rtaData.Add(new RTAData(-60, ResponseCurve[index], ResponseCurveUpper[index], ResponseCurveLower[index]));
                index++;
            }
            // −1 matches RtaMicInputs.None.
            _rtaSource = -1;
            _rtaCurveOffset = 0.0;
            _micGain = 0.0;
            _unitMicGain = 0;
            _micOffset = 0.0;
            _micSPL = 0.0;
            _splEnable = false;
            _autoEQ = new AutoEQ(auditorium);
            _autoEqEnable = true;
            _autoEqRun = false;
            _autoEqStatusMessage = "";
            _genFreqAvail = true;
            _CrossoverRtaView = false;

            // Seeds the clock from host time; GetTimeResp later replaces it with the unit's own
            // clock.
            _dateTime = new DateTime(System.DateTime.Now.Ticks);
            // The callback runs on a thread-pool thread and writes _dateTime directly, so ticking
            // never sends a time command; only the DateTime notification is raised.
            _timer = new Timer((a) =>
                    {
                        _dateTime += new TimeSpan(0, 0, 1);
                        this.RaisePropertyChanged("DateTime");
                    }, null, 1000, 1000);

            // These two strings are fixed at construction; later time updates change JsdTime but
            // not JsdDate.
            _jsdDate = _dateTime.ToString("MM/dd/yyyy");
            _jsdTime = _dateTime.ToString("HH:mm:ss");

            _timezone = new UnitTimeZone();
            _remoteDisplayTimeout = 10;
            _Bypass = false;
            _CalibrationStatus = false;
        }

        /// <summary>
        /// Changes only the local field: no notification and no command.
        /// </summary>
        public OutputBoards OutputBoard
        {
            get { return _outputBoard; }
            set
            {
                if (value != _outputBoard)
                {
                    _outputBoard = value;
                }
            }
        }

        public int UnitChannels
        {
            get { return _unitChannels; }
            set
            {
                if (value != _unitChannels)
                {
                    _unitChannels = value;
                }
            }
        }

        /// <summary>
        /// Toggles the Unit's ABC (AllBroadCast) mute.
        /// </summary>
        public void SystemMuteToggle()
        {
            Muted = !Muted;
        }

        /// <summary>
        /// Setting a new value raises Muted and, when not deferred and connected, sends
        /// "jsd100.sys.mute" with 1 or 0 without waiting for a reply.
        /// </summary>
        public bool Muted
        {
            get { return _muted; }
            set
            {
                if (value != _muted)
                {
                    _muted = value;
                    this.RaisePropertyChanged("Muted");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        int cmdVal = _muted ? 1 : 0;
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.mute\t" + cmdVal.ToString());
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// New values are converted to the unit's integer format and sent as "jsd100.sys.fader"
        /// when updates are not deferred and the link is up; no reply is awaited.
        /// </summary>
        public double MainFader
        {
            get { return _faderLevel; }
            set
            {
                if (value != _faderLevel)
                {
                    _faderLevel = value;
                    this.RaisePropertyChanged("MainFader");
                    // The unit-format copy is recomputed from the new value so the command below
                    // carries the current level.
                    if (_unitLevel != MyExtensions.ToUnitLong(value, 1))
                    {
                        _unitLevel = MyExtensions.ToUnitLong(value, 1);
                    }
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.fader\t" + _unitLevel.ToString());
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// A new value is converted to whole Unix seconds for the unit, JsdTime is refreshed, and
        /// the time command is sent when allowed.
        /// </summary>
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                if (value != _dateTime)
                {
                    _dateTime = value;
                    // The cast to Int64 drops any fraction of a second before sending.
                    _unitDateTime = (Int64)MyExtensions.ToUnixTime(_dateTime);

                    // TimeOfDay.ToString gives the hh:mm:ss form and does not include the date.
                    this.JsdTime = _dateTime.TimeOfDay.ToString();

                    this.RaisePropertyChanged("DateTime");

                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string argStr = "jsd100.sys.time" + "\t" + _unitDateTime;
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, argStr);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }
        
        /// <summary>
        /// The unit gets the argument string built by UnitTimeZone.GetTimeZoneCmdArgs, and only
        /// when the reference differs from the current one.
        /// </summary>
        public UnitTimeZone TimeZone
        {
            get { return _timezone; }
            set
            {
                if (value != _timezone)
                {
                    _timezone = value;
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string argStr = "jsd100.sys.tz" + "\t" + _timezone.GetTimeZoneCmdArgs();
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, argStr);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
                // Raised on every assignment, including when the same object is set again, so the
                // view refreshes after the time zone object has been changed in place.
                this.RaisePropertyChanged("TimeZone");
            }
        }
        
        public ObservableCollection<double> OutputLevels
        {
            get { return _outputLevels; }
        }

        public bool RTAPresent
        {
            get { return _rtaPresent; }
        }

        public ObservableCollection<RTAData> RTAData
        {
            get { return _rtaData; }
        }

        /// <summary>
        /// The offset is always added to the static base curves, not to the current display values,
        /// so it is absolute: with offset 2 the 25 Hz band shows −1 with limits 2 and −6, and
        /// setting it back to 0 restores −3, 0 and −8.
        /// </summary>
        public double RTACurveOffset
        {
            get { return _rtaCurveOffset; }
            set
            {
                if (value != _rtaCurveOffset)
                {
                    _rtaCurveOffset = value;
                    int index = 0;
                    // Each of the three loops walks one base list by a running index into
                    // _rtaData; all lists have 30 entries, so the indexes match.
                    foreach (double curveValue in ResponseCurve)
                    {
                        _rtaData[index++].CurveValue = curveValue + _rtaCurveOffset;
                    }
                    index = 0;
                    foreach (double curveValue in ResponseCurveUpper)
                    {
                        _rtaData[index++].CurveUpperLimit = curveValue + _rtaCurveOffset;
                    }
                    index = 0;
                    foreach (double curveValue in ResponseCurveLower)
                    {
                        _rtaData[index++].CurveLowerLimit = curveValue + _rtaCurveOffset;
                    }
                    this.RaisePropertyChanged("RTACurveOffset");
                }
            }
        }

        /// <summary>
        /// A new decay value is sent as "jsd100.sys.rta_decay" when allowed; GetRTADecayResp also
        /// assigns through this setter.
        /// </summary>
        public Int64 RTADecay
        {
            get { return _rtaDecay; }
            set
            {
                if (value != _rtaDecay)
                {
                    _rtaDecay = value;
                    this.RaisePropertyChanged("RTADecay");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string argStr = "jsd100.sys.rta_decay" + "\t" + _rtaDecay;
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, argStr);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }

        public double RTAOffset
        {
            get { return _rtaOffset; }
            set
            {
                if (value != _rtaOffset)
                {
                    _rtaOffset = value;
                    this.RaisePropertyChanged("RTAOffset");
                }
            }
        }

        /// <summary>
        /// A change is cast to RtaMicInputs and pushed through SetRtaSource before RTASource is
        /// raised; the call can block while SetRtaSource waits for the format reply.
        /// </summary>
        public int RTASource
        {
            get { return _rtaSource; }
            set
            {
                if (value != _rtaSource)
                {
                    _rtaSource = value;
                    // Runs for reads from the unit too, since GetRTASourceResp assigns through
                    // this property.
                    SetRtaSource((RtaMicInputs)value);
                    this.RaisePropertyChanged("RTASource");
                }
            }
        }


        /// <summary>
        /// Sends a format command first and selects the analog source only if that command is
        /// answered; nothing is sent while deferred or disconnected.
        /// </summary>
        private void SetRtaSource(RtaMicInputs src)
        {
            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                // Format argument is the fixed value 3.
                string argStr = "jsd100.sys.format" + "\t" + 3.ToString();
                JSDCommand setupCmd = new JSDCommand(_auditorium.Connection, argStr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(setupCmd);
                // Blocks the caller until the format command completes or times out; on timeout no
                // source command follows.
                if (setupCmd.WaitForResponse())
                {
                    argStr = "jsd100.sys.analog_source" + "\t";
                    // Cal is sent as 5 and PA as 3; None leaves without sending a source command,
                    // although the format command has already gone out.
                    if (src == RtaMicInputs.Cal)
                        argStr += "5";
                    else if (src == RtaMicInputs.PA)
                        argStr += "3";
                    else
                        return;
                    JSDCommand cmd = new JSDCommand(_auditorium.Connection, argStr);
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                }
            }

        }

        /// <summary>
        /// Loads a response curve from an INI file into the static curve lists and the displayed
        /// RTA data, logging success or failure by file name.
        /// </summary>
        public void RespCurveFile(string fileName)
        {            
            // Only the part after the last backslash is used in log messages; with no backslash,
            // LastIndexOf gives −1 and the whole name is kept.
            int lastSeparator = fileName.LastIndexOf('\\');
            string shortFileName = fileName.Substring(lastSeparator + 1);            
            try
            {
                if (File.Exists(fileName))
                {
                    IniParser iniParser = new IniParser(fileName);

                    // For each band, the section named in _iniBandNames supplies Value, Max and
                    // Min.
                    for (int i = 0; i < RTAOctaves.Count; i++)
                    {
                        // Each chained assignment sets the shared static base and the display
                        // entry together; the current RTACurveOffset is not added, but a later
                        // offset change will be applied on top of these loaded values.
                        _rtaData[i].CurveValue = ResponseCurve[i] = iniParser.GetDoubleSetting(_iniBandNames[i], "Value");
                        _rtaData[i].CurveUpperLimit = ResponseCurveUpper[i] = iniParser.GetDoubleSetting(_iniBandNames[i], "Max");
                        _rtaData[i].CurveLowerLimit = ResponseCurveLower[i] = iniParser.GetDoubleSetting(_iniBandNames[i], "Min");
                    }
                    JSDDataSource.Instance.LogSystemMessage(Resources.ResponseCurveFile + " " + shortFileName);
                }
                else
                {
                    JSDDataSource.Instance.LogSystemMessage(Resources.FileOpenError + " " + shortFileName);
                    return;
                }
            }
            catch
            {
                // Any exception lands here; bands that were read before the failing one keep their
                // new values.
                JSDDataSource.Instance.LogSystemMessage(Resources.FileOpenError + " " + shortFileName);
                return;
            }
        }


      
        /// <summary>
        /// Reads the unit's full system state in a fixed order, each query blocking until answered
        /// or timed out; a query that gets no reply is skipped and the sequence goes on.
        /// </summary>
        internal void QueryDevice()
        {
            // Puts up a status message before the series of blocking queries begins.
            _auditorium.ShowStatusMessage(Resources.ReceivingSystemControlParams, Resources.pngConnecting, -1);
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.ver");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetUnitVersionResp(cmd); 
            }

            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.model");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetUnitModelResp(cmd);
            }
            
            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.time");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetTimeResp(cmd);
            }
           
            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.tz");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetTimeZoneResp(cmd);
            }
            
            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.mute");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetMuteResp(cmd);
            }

            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.fader");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetFaderResp(cmd);
            }
            
            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.output_level");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetOutputLevelsResp(cmd);
            }
           
            // The RTA query is the only one here with read retry turned on, and whether it is
            // answered decides RTAPresent.
            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.rta");
            cmd.ShouldRetryRead = true;
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                // Set before parsing, so RTAPresent reflects whether the unit answered, not
                // whether the levels parsed cleanly.
                _rtaPresent = true;
                GetRTALevelsResp(cmd);
            }
            else
            {
                _rtaPresent = false;
            }
           
            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.rta_decay");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetRTADecayResp(cmd);
            }
           
            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.analog_source");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetRTASourceResp(cmd);
            }

            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.rv_timeout");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetRemoteDisplayTimeoutResp(cmd);
            }
            
            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.bypass");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetBypassResp(cmd);
            }

            // After the system parameters, the other status and sleep components are refreshed in
            // turn.
            _auditorium.ComponentInfo.UpdateComponentInfo();

            _auditorium.UnitStatus.GetUnitDIstatus();
            _auditorium.UnitStatus.GetAesStatus();
            _auditorium.SleepSettings.GetSleepTime();
            _auditorium.SleepSettings.GetSleepTimeout();
        }

        /// <summary>
        /// Refreshes only the values whose bits are set in the delta mask from the connection;
        /// fader is read before mute.
        /// </summary>
        internal void UpdateDelta(Int64 delta)
        {
            JSDCommand cmd;
            
            // Example: a delta with only the Mute bit set skips the fader query and reads only the
            // mute state.
            if ((delta & (Int64)Connection.DeltaFlags.FaderLevel) != 0)
            {
                cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.fader");
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                // A fader timeout ends the whole update, so a mute change in the same delta is not
                // read either.
                if (!cmd.WaitForResponse())
                    return;
                GetFaderResp(cmd);
            }
            
            if ((delta & (Int64)Connection.DeltaFlags.Mute) != 0)
            {
                cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.mute");
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse())
                    return;
                GetMuteResp(cmd);
            }
        }

        

        /// <summary>
        /// Copies the eight version strings in VersionItem order and parses the MainPIC field into
        /// MainPicVer.
        /// </summary>
        private void GetUnitVersionResp(JSDCommand cmd)
        {
            // Replies with fewer than eight fields are ignored, and the previous strings stay in
            // place.
            if (cmd.Result.Count >= (int)VersionItem.numItems)
            {
                UnitControl.Versions[(int)VersionItem.MainPCB] = cmd.Result[0];
                UnitControl.Versions[(int)VersionItem.MainPIC] = cmd.Result[1];
                UnitControl.Versions[(int)VersionItem.DSP1] = cmd.Result[2];
                UnitControl.Versions[(int)VersionItem.DSP2] = cmd.Result[3];
                UnitControl.Versions[(int)VersionItem.RearPCB] = cmd.Result[4];
                UnitControl.Versions[(int)VersionItem.RearPIC] = cmd.Result[5];
                UnitControl.Versions[(int)VersionItem.FrontPCB] = cmd.Result[6];
                UnitControl.Versions[(int)VersionItem.FrontPIC] = cmd.Result[7];

                // A non-numeric MainPIC version leaves MainPicVer at 0.
                if (!int.TryParse(cmd.Result[1].Trim(), out _mainPicVer))
                    _mainPicVer = 0;
            }
        }

        public List<string> Version
        {
            get { return Versions; }
        }

        public int MainPicVer
        {
            get { return _mainPicVer; }
        }

        
            
        /// <summary>
        /// Takes the board type from the second reply field and sets the board and channel count
        /// directly, without notifications.
        /// </summary>
        private void GetUnitModelResp(JSDCommand cmd)
        {
            int boardType;
            // An unparsable board type, or any type not listed below (including Analog8_2 and
            // Iosono), falls back to Analog16 with 16 channels.
            if (int.TryParse(cmd.Result[1].Trim(), out boardType))
            {
                switch (boardType)
                {
                    // Analog8 is the only board with a channel count other than 16: it is given
                    // 10.
                    case (int)OutputBoards.Analog8:
                    {
                        _outputBoard = OutputBoards.Analog8;
                        _unitChannels = 10;
                        break;
                    }
                    case (int)OutputBoards.Analog16:
                    {
                        _outputBoard = OutputBoards.Analog16;
                        _unitChannels = MaximumUnitChannels;
                        break;
                    }
                    case (int)OutputBoards.AES_EBU32:
                    {
                        _outputBoard = OutputBoards.AES_EBU32;
                        _unitChannels = MaximumUnitChannels;
                        break;
                    }
                    default:
                    {
                        _outputBoard = OutputBoards.Analog16;
                        _unitChannels = MaximumUnitChannels;
                        break;
                    }
                }
            }
            else
            {
                _outputBoard =  OutputBoards.Analog16;
                _unitChannels = MaximumUnitChannels;
            }
        }

        /// <summary>
        /// Stand-alone read of the unit clock, using the same parser as QueryDevice.
        /// </summary>
        public void GetUnitTime()
        {
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.time");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetTimeResp(cmd);
            }
        }

        /// <summary>
        /// Converts the unit's Unix-seconds reply into the local clock; the backing field is set
        /// directly, so no time command is sent back.
        /// </summary>
        private void GetTimeResp(JSDCommand cmd)
        {
            double unixSeconds;
            // The failure is only logged: TryParse leaves 0 in unixSeconds, and that value is
            // still applied below.
            if (!double.TryParse(cmd.Result[0].Trim(), out unixSeconds))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }

            // The integer copy keeps whole seconds; for example 1.5 becomes 1.
            _unitDateTime = (Int64)unixSeconds;
            _dateTime = MyExtensions.ToDateTime(unixSeconds);

            this.JsdTime = MyExtensions.ToDateTime(unixSeconds).TimeOfDay.ToString();

            this.RaisePropertyChanged("DateTime");
        }

        public string JsdTime
        {
            get { return _jsdTime; }
            set
            {
                if (value != _jsdTime)
                {
                    _jsdTime = value;
                    this.RaisePropertyChanged("JsdTime");
                }
            }
        }

        public string JsdDate
        {
            get { return _jsdDate; }
            set
            {
                if (value != _jsdDate)
                {
                    _jsdDate = value;
                    this.RaisePropertyChanged("JsdDate");
                }
            }
        }
        
        public void GetUnitTimeZone()
        {
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.tz");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                GetTimeZoneResp(cmd);
            }
        }

        /// <summary>
        /// Expects four fields: offset seconds, a daylight-saving flag, the standard name and the
        /// daylight name.
        /// </summary>
        private void GetTimeZoneResp(JSDCommand cmd)
        {
            // Short replies are logged with their field count and leave the time zone unchanged.
            if (cmd.Result.Count < 4)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result.Count.ToString(), cmd.ToCommandString().TrimEnd('\r')));
                return;
            }

            Int64 offsetSeconds;
            if (!Int64.TryParse(cmd.Result[0].Trim(), out offsetSeconds))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }

            // Applied even when the offset failed to parse, in which case it is 0.
            _timezone.SetTimeZoneSeconds(offsetSeconds);
            // Only the exact string "1" counts as daylight saving observed; the active name is
            // then the fourth field, otherwise the third.
            if (cmd.Result[1] == "1")
            {
                _timezone.DaylightSavingsObserved = true;
                _timezone.TimeZoneName = cmd.Result[3];
            }
            else
            {
                _timezone.DaylightSavingsObserved = false;
                _timezone.TimeZoneName = cmd.Result[2];
            }
            // Both names are stored whichever one is active, so switching the flag later has both
            // available.
            _timezone.StdNameTimeZone = cmd.Result[2];
            _timezone.DstNameTimeZone = cmd.Result[3];

            this.RaisePropertyChanged("TimeZone");
        }

        /// <summary>
        /// Reads mute into the backing field and raises Muted without sending a mute command back
        /// to the unit.
        /// </summary>
        private void GetMuteResp(JSDCommand cmd)
        {
            Int64 result;
            if (!Int64.TryParse(cmd.Result[0].Trim(), out result) ||
                ((result != 1) && (result != 0)))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }
            // Any nonzero value means muted; a failed parse leaves result at 0, which reads as
            // unmuted.
            _muted = (result == 0) ? false : true;
            this.RaisePropertyChanged("Muted");
        }

        /// <summary>
        /// Parses straight into _unitLevel, then derives the double fader value and raises
        /// MainFader without sending a command.
        /// </summary>
        private void GetFaderResp(JSDCommand cmd)
        {
            // Replies outside 0–1000 are logged but still converted and shown.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out _unitLevel) ||
                ((_unitLevel < 0) || (_unitLevel > 1000)))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }
            //Convert from unit's native format (xx.x) to floating point.
            _faderLevel = MyExtensions.FromUnitLong(_unitLevel);
            this.RaisePropertyChanged("MainFader");
        }

        /// <summary>
        /// Maps each channel's reported level onto 0.0–1.0 across the −28 to 20 range and stores it
        /// in OutputLevels.
        /// </summary>
        public void GetOutputLevelsResp(JSDCommand cmd)
        {
            // At least eight fields are required; shorter replies are logged and the levels stay
            // as they were.
            if (cmd.Result.Count >= 8)
            {
                
                foreach (Channel chan in _auditorium.Config.ChannelsCol)
                {
                    int index = chan.ChannelIndex;
                    double result;
                    if (!double.TryParse(cmd.Result[index].Trim(), out result))
                    {
                        // A parse failure is logged once and not again until some field parses;
                        // because any good field clears the flag, one bad channel among good ones
                        // can be logged on each reply.
                        if (!_outputLvlErrReported)
                        {
                            JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result[index], cmd.ToCommandString().TrimEnd('\r')));
                            _outputLvlErrReported = true;
                        }
                    }
                    else
                    {
                        _outputLvlErrReported = false;
                    }

                    // Example: 20 gives 48/48 = 1.0, −4 gives 24/48 = 0.5 and −28 gives 0.0;
                    // values outside the range give results outside 0–1. An unparsable field
                    // counts as 0, giving 28/48.
                    double levelAboveMinimum = result - OutputLevelMinimum;
                    OutputLevels[index] = levelAboveMinimum / (OutputLevelMaximum - OutputLevelMinimum);
                }
            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result.Count.ToString(), cmd.ToCommandString().TrimEnd('\r')));
                _outputLvlErrReported = true;
            }
        }

        /// <summary>
        /// Suppress repeated parse-failure logging for meter replies, which arrive often.
        /// </summary>
        bool _outputLvlErrReported = false;
        bool _rtaLvlErrReported = false;

        
        /// <summary>
        /// Parses the RTA reply: the first 29 fields fill bands 1–29, the 30th fills band 0 (25
        /// Hz), and the 31st is turned into the mic SPL.
        /// </summary>
        public void GetRTALevelsResp(JSDCommand cmd)
        {
            Int64 rtaLevel;
            // Starts at 1 because the first field belongs to band 1; band 0 is filled from field
            // 30.
            int index = 1;
            if (cmd.Result.Count >= 31)
            {
                // Preset so band 0 shows −60 if the loop never reaches field 30.
                _rtaData[0].Value = -60.0;
                foreach (string field in cmd.Result)
                {
                    
                    
                    if (!Int64.TryParse(field.Trim(), out rtaLevel))
                    {
                        if (!_rtaLvlErrReported)
                        {
                            JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, field, cmd.ToCommandString().TrimEnd('\r')));
                            _rtaLvlErrReported = true;
                        }
                    }
                    else
                    {
                        _rtaLvlErrReported = false;
                    }
                    // The 31st field gives SPL as the converted level plus 85 plus the mic offset;
                    // for example, a converted level of −20 with offset 0 gives 65. The loop ends
                    // there and any later fields are ignored.
                    if (index == 31)
                    {
                        MicSPL = MyExtensions.FromUnitLong(rtaLevel) + 85.0 + _micOffset;
                        break;
                    }
                    // Each band value is the converted level plus the mic response correction for
                    // that band, the mic offset and the RTA display offset; band 0 uses
                    // MicResp[0].
                    if (index == 30 )
                    {
                        _rtaData[0].Value = MyExtensions.FromUnitLong(rtaLevel) + AutoEQ.MicResp[0] + _micOffset + _rtaOffset;
                    }
                    else
                    {
                        _rtaData[index].Value = MyExtensions.FromUnitLong(rtaLevel) + AutoEQ.MicResp[index] + _micOffset + _rtaOffset;
                    }
                    index++;
                }
            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result.Count.ToString(), cmd.ToCommandString().TrimEnd('\r')));
                _rtaLvlErrReported = true;
            }
        }

        /// <summary>
        /// Parses decay, expecting 0–250, and assigns it through RTADecay.
        /// </summary>
        public void GetRTADecayResp(JSDCommand cmd)
        {
            Int64 result;
            if (!Int64.TryParse(cmd.Result[0].Trim(), out result) ||
                ((result < 0) || (result > 250)))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }
            // Going through the property means a changed value is sent back to the unit as
            // "jsd100.sys.rta_decay" when not deferred; out-of-range or unparsed values (0) are
            // still assigned.
            RTADecay = result;
        }

        /// <summary>
        /// Accepts only −1, 0 or 1 and ignores anything else without logging.
        /// </summary>
        public void GetRTASourceResp(JSDCommand cmd)
        {
            int val = cmd.Result[0].Trim().FromIntString();
            // Setting the property instead of the field means a change also runs SetRtaSource,
            // which sends the format and source commands to the unit.
            if (val == -1 || val == 0 || val == 1)
                RTASource = val;
        }

        /// <summary>
        /// Reads bypass into the field, mirrors it into CalibrationStatus and raises Bypass without
        /// sending a bypass command back.
        /// </summary>
        private void GetBypassResp(JSDCommand cmd)
        {

            if(cmd.Result.Count > 0)
            {
                Int64 result;
                if (!Int64.TryParse(cmd.Result[0].Trim(), out result) ||
                    ((result != 1) && (result != 0)))
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
                }
                // A nonzero value means bypassed; an unparsed value is 0, which means not
                // bypassed.
                _Bypass = (result == 0) ? false : true;
                CalibrationStatus = _Bypass;
                this.RaisePropertyChanged("Bypass");
            }
        }
        
        /// <summary>
        /// Resets meters: output levels to 0.0 and every RTA band to −100.
        /// </summary>
        public void ClearLevels()
        {
            foreach (Channel chan in _auditorium.Config.ChannelsCol)
            {
                int index = (int)chan.ChannelId;
                OutputLevels[index] = 0.0;
            }

            foreach (RTAData rta in _rtaData)
                rta.Value = -100;
        }

        /// <summary>
        /// This flag and CrossoverPlotView are two views of the same field and are always
        /// opposites; both notifications are raised so bound controls switch together.
        /// </summary>
        public bool CrossoverRtaView
        {
            get {return _CrossoverRtaView;}
            set 
            {
                if(value != _CrossoverRtaView)
                {
                    _CrossoverRtaView = value;
                    this.RaisePropertyChanged("CrossoverRtaView");
                    this.RaisePropertyChanged("CrossoverPlotView");
                }
            }
        }

        /// <summary>
        /// The getter is the negation of _CrossoverRtaView; the setter raises both names even when
        /// nothing changes.
        /// </summary>
        public bool CrossoverPlotView
        {
            get
            {
                  if(_CrossoverRtaView)
                  {
                      return false;
                  }

                  return true;
            }
            set 
            {
                if (value)
                {
                    _CrossoverRtaView = false;
                }
                else
                {
                    _CrossoverRtaView = true;
                }

                this.RaisePropertyChanged("CrossoverPlotView");
                this.RaisePropertyChanged("CrossoverRtaView");
            }
        }
        

        


        /// <summary>
        /// Reads the remote display timeout into the field and raises the change without sending a
        /// command.
        /// </summary>
        public void GetRemoteDisplayTimeoutResp(JSDCommand cmd)
        {
            if (cmd.Result.Count > 0)
            {
                int result;
                if (!int.TryParse(cmd.Result[0].Trim(), out result))
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
                }
                // An unparsable reply is stored as 0.
                _remoteDisplayTimeout = result;
                this.RaisePropertyChanged("RemoteDisplayTimeout");
            }
        }

        private int _remoteDisplayTimeout;

        /// <summary>
        /// A new value is sent to the unit, and the caller waits for the reply; notification is
        /// raised only when the command is answered or when nothing had to be sent.
        /// </summary>
        public int RemoteDisplayTimeout
        {
            get { return _remoteDisplayTimeout; }
            set
            {
                if (value != _remoteDisplayTimeout)
                {
                    _remoteDisplayTimeout = value;
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {                        
                        string argStr = "jsd100.sys.rv_timeout" + "\t" + _remoteDisplayTimeout.ToString();
                        try
                        {
                            JSDCommand cmd = new JSDCommand(_auditorium.Connection, argStr);
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                            // On timeout or exception the field keeps the new value but the change
                            // notification is skipped.
                            if (!cmd.WaitForResponse())
                            {
                                JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.CommandResponseTimeout, cmd.ToCommandString().TrimEnd('\r')));
                                return;
                            }
                        }
                        catch
                        {
                            JSDDataSource.Instance.LogSystemMessage(String.Format(JSD100MALib.Properties.Resources.CommandNotRecognized, "jsd100.sys.rv_timeout"));
                            return;
                        }
                    }
                    this.RaisePropertyChanged("RemoteDisplayTimeout");
                }
            }
        }

        private bool _CalibrationStatus;
        public bool CalibrationStatus
        {
            get { return _CalibrationStatus; }
            set
            {
                if (value != _CalibrationStatus)
                {
                    _CalibrationStatus = value;
                    this.RaisePropertyChanged("CalibrationStatus");
                }
            }
        }

        /// <summary>
        /// Bypass and CalibrationStatus move together: every bypass change also sets the
        /// calibration flag.
        /// </summary>
        private bool _Bypass;
        public bool Bypass
        {
            get { return _Bypass; }
            set
            {                
                if (value != _Bypass)
                {                  
                    
                    _Bypass = value;
                    CalibrationStatus = value;                    
                    this.RaisePropertyChanged("Bypass");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        int cmdVal = _Bypass ? 1 : 0;
                        string argStr = "jsd100.sys.bypass" + "\t" + cmdVal.ToString();
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, argStr);
                        
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                        // Blocks until the unit answers or the wait times out; the result is not
                        // checked.
                        cmd.WaitForResponse();
                        
                    }
                }
            }
        }

        /// <summary>
        /// Turned off while AutoEQ runs and on again when it stops.
        /// </summary>
        public bool GenFreqAvail
        {
            get { return _genFreqAvail; }
            set
            {
                if (value != _genFreqAvail)
                {
                    _genFreqAvail = value;
                    this.RaisePropertyChanged("GenFreqAvail");
                }
            }
        }

        public bool SPLEnable
        {
            get { return _splEnable; }
            set
            {
                if (value != _splEnable)
                {
                    _splEnable = value;
                    this.RaisePropertyChanged("SPLEnable");
                }
            }
        }

        public AutoEQ AutoEQ
        {
            get { return _autoEQ; }
        }

        /// <summary>
        /// The getter forces the stored flag to false when disconnected, without a notification, so
        /// the next change after reconnecting is seen as a change.
        /// </summary>
        public bool AutoEqEnable
        {
            get
            {
                // A read-side rule: being disconnected always wins over the stored value.
                if (!_auditorium.Connection.Connected)
                {
                    _autoEqEnable = false;
                    return false;
                }
                return _autoEqEnable;
            }
            set
            {
                if (value != _autoEqEnable)
                {
                    _autoEqEnable = value;
                    this.RaisePropertyChanged("AutoEqEnable");
                }
            }
        }

        /// <summary>
        /// Recomputes whether AutoEQ may run, given the selected channel, mic gain and measured
        /// SPL.
        /// </summary>
        public void UpdateAutoEqEnable()
        {
            if (_auditorium == null)
            {
                AutoEqEnable = false;
                return;
            }

            Channel channel = _auditorium.Config.SelectedChannel;
            if (channel.ChannelId == Channel.Channels.LFE)
            {
                AutoEqEnable = false;
                return;
            }

            // A mic gain of exactly 12.01 or an SPL below 1.0 disables AutoEQ; for example, MicSPL
            // 0.5 gives false whatever the channel.
            if ((_micGain == 12.01) || (_micSPL < 1.0))
            {
                AutoEqEnable = false;
                return;
            }
            AutoEqEnable = true;
        }

        /// <summary>
        /// Flips true and false; a null state stays null and nothing is started or stopped.
        /// </summary>
        public void RunAutoEQ()
        {
            AutoEqRun = _autoEqRun == null ? (bool?)null : !_autoEqRun.Value;
        }

        /// <summary>
        /// Read-only in practice: setting it only raises the notification and ignores the value.
        /// </summary>
        public bool? AutoEqRunStatus
        {
            get { return _autoEqRun; }
            set { RaisePropertyChanged("AutoEqRunStatus"); }
        }

        /// <summary>
        /// True starts AutoEQ when connected, turning on calibration status and blocking the
        /// generator; false or null stops it and restores both.
        /// </summary>
        public bool? AutoEqRun
        {
            get { return _autoEqRun; }
            set
            {
                if ((value != _autoEqRun) || ((value == null) != (_autoEqRun == null)))
                {
                    _autoEqRun = value;
                    RaisePropertyChanged("AutoEqRunStatus");
                    // GetValueOrDefault is false for null, so null takes the stop branch.
                    if (_autoEqRun.GetValueOrDefault() && (_autoEqRun != null))
                    {
                        if (_auditorium.Connection.Connected)
                        {
                            _autoEQ.AutoEqStart(true);
                            CalibrationStatus = true;
                            GenFreqAvail = false;
                        }
                        else
                        {
                            // When disconnected, the run flag drops back to false without
                            // AutoEqStop being called; AutoEqRun is still raised below.
                            _autoEqRun = false;
                        }
                    }
                    else
                    {
                        _autoEQ.AutoEqStop();
                        CalibrationStatus = false;
                        GenFreqAvail = true;
                    }
                    RaisePropertyChanged("AutoEqRun");
                }
            }
        }

      
        /// <summary>
        /// Raises the notification on every assignment, even when the text is unchanged.
        /// </summary>
        public string AutoEqStatusMessage
        {
            get { return _autoEqStatusMessage; }
            set
            {
                _autoEqStatusMessage = value;
                this.RaisePropertyChanged("AutoEqStatusMessage");
            }
        }

        /// <summary>
        /// A change sends the trim in unit format, sets SPL display on or off, and rechecks AutoEQ
        /// eligibility before raising MicGain.
        /// </summary>
        public double MicGain
        {
            get { return _micGain; }
            set
            {
                if (value != _micGain)
                {
                    _micGain = value;
                    // The unit-format copy is recomputed so the trim command carries the new
                    // value.
                    if (_unitMicGain != MyExtensions.ToUnitLong(value, 3))
                    {
                        _unitMicGain = MyExtensions.ToUnitLong(value, 3);
                    }
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.analog_input_trim\t" + _unitMicGain.ToString());
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }

                    // Exactly 12.01 turns SPL display off; any other value turns it on.
                    if (_micGain == 12.01)
                    {
                        SPLEnable = false;
                    }
                    else
                    {
                        SPLEnable = true;
                    }
                   
                    UpdateAutoEqEnable();
                    this.RaisePropertyChanged("MicGain");
                }
            }
        }


        /// <summary>
        /// Stored silently: no notification and no command. It is added to every RTA band and to
        /// the SPL on the next RTA reply.
        /// </summary>
        public double MicOffset
        {
            get { return _micOffset; }
            set
            {
                if (value != _micOffset)
                {
                    _micOffset = value;
                }
            }
        }

        /// <summary>
        /// Written from GetRTALevelsResp and read by UpdateAutoEqEnable.
        /// </summary>
        public double MicSPL
        {
            get { return _micSPL; }
            set
            {
                if (value != _micSPL)
                {
                    _micSPL = value;
                    this.RaisePropertyChanged("MicSPL");
                }
            }
        }

        /// <summary>
        /// INI section names for RespCurveFile; entry i has to describe the band at RTAOctaves[i],
        /// all 30 of them.
        /// </summary>
        string[] _iniBandNames = {"Band25Hz",
        "Band31Hz",
        "Band40Hz",
        "Band50Hz",
        "Band63Hz",
        "Band80Hz",
        "Band100Hz",
        "Band125Hz",
        "Band160Hz",
        "Band200Hz",
        "Band250Hz",
        "Band315Hz",
        "Band400Hz",
        "Band500Hz",
        "Band630Hz",
        "Band800Hz",
        "Band1kHz",
        "Band1.25kHz",
        "Band1.6kHz",
        "Band2kHz",
        "Band2.5kHz",
        "Band3.15kHz",
        "Band4kHz",
        "Band5kHz",
        "Band6.3kHz",
        "Band8kHz",
        "Band10kHz",
        "Band12.5kHz",
        "Band16kHz",
        "Band20kHz"
        };

        /// <summary>
        /// Looks up the display name by the numeric value of the current board.
        /// </summary>
        public string OutputBoardName
        {
            get { return OutputBoardNames[(int)_outputBoard]; }
        }

    }
}
