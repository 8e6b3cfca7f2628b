using System;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace JSD100MALib.Model
{
    [Serializable]
    public class Format : BindableObject
    {
        #region Enums
        public enum Formats
        {
            FormatDig1,
            FormatDig2,
            FormatDig3,
            FormatDig4,
            FormatUser1,
            FormatUser2,
            FormatAnalog1,
            FormatAnalog2,
            FormatAnalog3,
            FormatAnalog4,
            /// <summary>
            /// Special value placed outside the FormatDig1..FormatAnalog4 range, so loops bounded
            /// by FormatAnalog4 never reach it.
            /// </summary>
            LastSelected = 0xFF,     //Special value.
            /// <summary>
            /// Lower bound of the coax input range FormatAnalog..FormatDig2; placed below FormatDig1
            /// so that it names no format of its own.
            /// </summary>
            FormatAnalog = -1,
        };

        /// <summary>
        /// The integer value of each member is sent to the unit as the analog source, so the
        /// numbering must not change.
        /// </summary>
        public enum AnalogSources
        {
            Digital,
            NonSync,
            Auxiliary,
            PAmono,
            PAsurround,
            CalMic,
            /// <summary>
            /// Explicitly numbered, so the values 6 and 7 belong to no member. A cast of either
            /// from the unit gives an unnamed value.
            /// </summary>
            Analog = 8,
        }

        /// <summary>
        /// The integer value of each member is sent to the unit as the src4 source. DI84 is 0.
        /// </summary>
        public enum DigitalSources
        {
            DI84,
            /// <summary>
            /// The members after this one continue from it: COAX1 is 33, COAX2 is 34 and TOSLINK is
            /// 35.
            /// </summary>
            Digital = 32,
            COAX1,
            COAX2,
            TOSLINK
        }

        public enum BSSources
        {
            EX,
            CH_7_8,
            AES_11_12,
            LS_RS
        }

        public enum BypassSources
        {
            Analog,
            AESEBU,
            SPDIF1,
            SPDIF2,
            SPDIF3,
            NS1,
            NS2,
            NS3,
            Aux
        }

        public enum LcRcSources
        {
            CH_7_8,
            L_R_C,
            Silent
        }

        public enum HIVISources
        {
            LRC_R,      //LRC & HI-VI from Right input
            LRC_CH_8,   //LRC & HI-VI from Channel 8 input
            LRC_AES_16, //LRC & HI-VI from AES16
            CH_7_8,     //Left surround from channel 7 & LRC & HI-VI from Channel 8 input
            AES_15_16,  //Left Surround from AES15, LRC & HI-VI from AES16
            LRC_LFE     //LCR output = (L+R)/2 HI-VI from LFE input
        }

        /// <summary>
        /// L_R through ACTIVE_MATRIX are 0 to 3 and are cast to and from the device's decode
        /// number.
        /// </summary>
        public enum AudioDecodes
        {
            L_R,
            L_C_R,
            SIMPLE_MATRIX,
            ACTIVE_MATRIX,
            /// <summary>
            /// Lies outside the 0..3 range, so it is not in the decode list offered for selection.
            /// </summary>
            INVALID = -1,
        }

        public enum FaderPresets
        {
            Last,
            Enabled,
            Off
        }

        public enum MicChannels
        {
            Stage,
            Surrounds,
            Both
        }
        #endregion

        #region Fields
        //Each format only appears once in the collections so there
        //is no point in duplicating them!
        [NonSerialized]
        private Auditorium _auditorium;

        /// <summary>
        /// Starts as a single space rather than empty. EQSetInputNameChange hands it out until the
        /// first change count replaces it.
        /// </summary>
        [NonSerialized]
        private String _change = " ";

        [ NonSerialized]
        private Boolean _selected;
        private Formats _format;

        //Fader Preset - based on XML filter digital risk
        private double _presetLevel;                    //Actual preset level in dB
        /// <summary>
        /// Unit form of _presetLevel, made with ToUnitLong(1). It is kept so setters can skip a
        /// send when a new level maps to the same unit value.
        /// </summary>
        private Int64 _unitPresetLevel;       //Unit preset level

        private double _inputDelay;                     //Actual time in milliseconds
        /// <summary>
        /// Unit form of _inputDelay, made with ToUnitLong(0), which is a different conversion
        /// argument from the preset and trim.
        /// </summary>
        private Int64 _unitInputDelay;        //Unit value for delay


        // Analog Trim - based on XML Analog Input Risk
        private Boolean _inputTrimAvail;

        private double _inputTrim;
        /// <summary>
        /// Unit form of _inputTrim, made with ToUnitLong(1). The device range accepted on read-back
        /// is -2400..1200.
        /// </summary>
        private Int64 _unitInputTrim;


        /// <summary>
        /// Each format may have different combinations of source inputs
        /// configured. In Format 4, the STAGE MIC, and ANALOG 8 are combined with
        /// the input audio that is not mapped in some way.
        /// </summary>
        private AnalogSources _analogSource;

        private DigitalSources _digitalSource;


        /// <summary>
        /// DI-84 is selected as a user option. This is controlled by JS Status Audio Decode Block risk.
        /// Normally, it's enabled for the Analog n formats and the digital formats.
        /// </summary>
        private Boolean _enableDI84;
        private Boolean _di84Installed;
        private Boolean _useDi84Source;


        /// <summary>
        /// This object defines how the input audio sources are combined together
        /// to feed the JSD100's audio processing channels.
        /// </summary>
        [NonSerialized]
        private InputSourceChnlPairs _dspSourceChnlPairs;


        /// <summary>
        /// Holds one entry per channel, in channel order from Left, 16 entries in all.
        /// SetSurroundTrims relies on positions 8 to 11 in this list.
        /// </summary>
        [NonSerialized]
        private ObservableCollection<FormatChannelTrim> _formatChannelTrims;

        //The next 4 objects deal with Back surround and Lc Rc source settings --
        //only  Dolby Surround has some of the sources avaliable.
        static private ObservableCollection<BSSources> _bsSources;
        private BSSources _bsSource;


        static private ObservableCollection<LcRcSources> _LcRcSources;
        private LcRcSources _LcRcSource;

        static private ObservableCollection<HIVISources> _hiviSources;
        private HIVISources _hiviSource;

        static private ObservableCollection<AudioDecodes> _audioDecodes;
        private AudioDecodes _audioDecode;

        static private ObservableCollection<FaderPresets> _faderPresets;
        private FaderPresets _faderPreset;

        //Differs per Format class.
        private Boolean _inputTypeAvail;

        static private ObservableCollection<Formats> _inputs;
        private Formats _inputType;

        private Boolean _micPhaseAvail;

        //Stage/surrounds mic selection for Format 4.
        static private ObservableCollection<MicChannels> _micChannelsCol;
        /// <summary>
        /// Static, so a single mic channel value is shared by every Format instance. An analog
        /// source read-back on any format overwrites it.
        /// </summary>
        static private MicChannels _micChannel;


        //String array of names per EQPreset
        private EQ.EQSetType _eqSet;
        /// <summary>
        /// Indexed by (int)_eqSet, so it must keep four entries, one for each EQ set 0..3.
        /// </summary>
        private string[] _eqSetNames;

        private BypassSources _bypassSource;

        private String _inputName;

        [NonSerialized]
        private int _changeCount;

        [NonSerialized]
        private Boolean _aesError;
        #endregion


        /// <summary>
        /// Builds the shared selection lists once per process. Each list is added in display order.
        /// </summary>
        static Format()
        {
            //The inputs collection won't change.
            _inputs = new ObservableCollection<Formats>();
            // Relies on the enum being contiguous from FormatDig1 to FormatAnalog4. User1 and
            // User2 are skipped so they can never be offered as an input type, matching the
            // InputType setter, which throws for them.
            for (Formats fmt = Formats.FormatDig1; fmt <= Formats.FormatAnalog4; ++fmt) {
                if (fmt != Formats.FormatUser1 && fmt != Formats.FormatUser2)
                    _inputs.Add(fmt);
            }

            // For build 12 and higher update
            _LcRcSources = new ObservableCollection<LcRcSources>();
            _LcRcSources.Add(LcRcSources.CH_7_8);
            _LcRcSources.Add(LcRcSources.L_R_C);
            _LcRcSources.Add(LcRcSources.Silent);

            _bsSources = new ObservableCollection<BSSources>();
            // LS_RS is listed first although it is last in the enum.
            _bsSources.Add(BSSources.LS_RS);
            _bsSources.Add(BSSources.EX);
            _bsSources.Add(BSSources.CH_7_8);
            _bsSources.Add(BSSources.AES_11_12);

            _hiviSources = new ObservableCollection<HIVISources>();
            _hiviSources.Add(HIVISources.LRC_R);
            _hiviSources.Add(HIVISources.LRC_CH_8);
            _hiviSources.Add(HIVISources.CH_7_8);
            _hiviSources.Add(HIVISources.LRC_AES_16);
            _hiviSources.Add(HIVISources.AES_15_16);
            _hiviSources.Add(HIVISources.LRC_LFE);

            _audioDecodes = new ObservableCollection<AudioDecodes>();
            _audioDecodes.Add(AudioDecodes.L_R);
            _audioDecodes.Add(AudioDecodes.L_C_R);
            _audioDecodes.Add(AudioDecodes.SIMPLE_MATRIX);
            _audioDecodes.Add(AudioDecodes.ACTIVE_MATRIX);

            _micChannelsCol = new ObservableCollection<MicChannels>();
            _micChannelsCol.Add(MicChannels.Stage);
            _micChannelsCol.Add(MicChannels.Surrounds);
            // Starting value of the shared mic channel, set once for all instances.
            _micChannel = MicChannels.Stage;

            _faderPresets = new ObservableCollection<FaderPresets>();
            _faderPresets.Add(FaderPresets.Last);
            _faderPresets.Add(FaderPresets.Enabled);
            _faderPresets.Add(FaderPresets.Off);
        }

        #region Implmentation
        /// <summary>
        /// Constructor for Input selector object.
        /// </summary>
        /// <param name="format">Format string tag. See JSD100 User Manual, page 37</param>
        public Format(Formats format)
        {
            // _format identifies this object on the unit and never changes after construction.
            _format = format;


            //JS User - Page 41 - No defaults for any fader preset available
            _faderPreset = FaderPresets.Last;

            _presetLevel = 7.00d;
            // The default 7 dB level gets its unit value now, so a report or send made before any
            // edit still carries it.
            _unitPresetLevel = _presetLevel.ToUnitLong(1);


            //Default set per JS User documentation
            if (format == Formats.FormatDig4 || format == Formats.FormatAnalog1)
                _bsSource = BSSources.LS_RS;
            else
                _bsSource = BSSources.EX;

            // For build 12 and higher update
            _LcRcSource = LcRcSources.L_R_C;

            // Formats without HI-VI on the right input default to channel 8.
            if (format == Formats.FormatDig1 || format == Formats.FormatDig2 || format == Formats.FormatDig3 ||
                format == Formats.FormatAnalog2 || format == Formats.FormatAnalog3 || format == Formats.FormatAnalog4)
                _hiviSource = HIVISources.LRC_R;
            else
                _hiviSource = HIVISources.LRC_CH_8;


            //NO Input Delay Avaliable - Display set to zero, per JS user manual page 43
            _inputDelay = 0.00d;
            // The delay uses conversion argument 0, unlike the preset and trims, which use 1.
            _unitInputDelay = _inputDelay.ToUnitLong(0);

            _eqSet = Model.EQ.EQSetType.EQSet1;


            //USER configured formast have non-static values per device, so initialize to sane values.
            if (format == Formats.FormatUser1 || format == Formats.FormatUser2)
            {
                // User formats need a real input type to decide decodes, sources and bypass. They
                // start as FormatDig4.
                _inputType = Formats.FormatDig4;
                _inputTypeAvail = true;
                if (format == Formats.FormatUser1)
                    _bsSource = BSSources.AES_11_12;
                else
                    _bsSource = BSSources.LS_RS;
            }
            else
                _inputType = format;

            //Format 2/3/4 have a trim avialable per device.
            if (format == Formats.FormatAnalog2 || format == Formats.FormatAnalog3 ||
                format == Formats.FormatAnalog4)
                _inputTrimAvail = true;

            //Format 4 always has this enabled. CCV 1732
            if (format == Formats.FormatAnalog4)
                _micPhaseAvail = true;

            //These audio decode modes are not available on the JSD80
            if (format == Formats.FormatAnalog2 || format == Formats.FormatAnalog3)
                _audioDecode = AudioDecodes.L_R;

            // Needs _format, which is set above.
            SetDefaultAnalogDigitalSource();

            //Set up the channel trim objects.
            _formatChannelTrims = new ObservableCollection<FormatChannelTrim>();
            // Counts up from Left while below NumChannels (16). Each trim keeps the
            // owning format and channel, and those values are what the report and the exchange
            // send.
            for (Channel.Channels channel = Channel.Channels.Left; channel < Channel.Channels.NumChannels; ++channel)
            {
                FormatChannelTrim trim = new FormatChannelTrim(_format, channel);
                _formatChannelTrims.Add(trim);
            }

            //Set the format based on input type
            switch (format)
            {
                case Formats.FormatDig1:
                    _bypassSource = BypassSources.SPDIF1;
                    _inputName = "COAX1";
                    break;
                case Formats.FormatDig2:
                    _bypassSource = BypassSources.SPDIF2;
                    _inputName = "COAX2";
                    break;
                case Formats.FormatDig3:
                    _bypassSource = BypassSources.SPDIF3;
                    _inputName = "TOSLINK";
                    break;
                case Formats.FormatDig4:
                    _bypassSource = BypassSources.AESEBU;
                    _inputName = "Digital 16";
                    break;
                case Formats.FormatUser1:
                    _bypassSource = BypassSources.AESEBU;
                    _inputName = "Digital 5.1";
                    break;
                case Formats.FormatUser2:
                    _bypassSource = BypassSources.AESEBU;
                    _inputName = "Digital 7.1";
                    break;
                case Formats.FormatAnalog1:
                    _bypassSource = BypassSources.Analog;
                    _inputName = "Analog 8";
                    break;
                case Formats.FormatAnalog2:
                    _bypassSource = BypassSources.NS1;
                    _inputName = "NON/SYNC";
                    break;
                case Formats.FormatAnalog3:
                    _bypassSource = BypassSources.Aux;
                    _inputName = "AUX";
                    break;
                case Formats.FormatAnalog4:
                    _bypassSource = BypassSources.Aux;
                    _inputName = "MIC";
                    break;
            }

            // Must exist before AssignAuditorium, which forwards the auditorium to it.
            _dspSourceChnlPairs = new InputSourceChnlPairs(_format);

            _enableDI84 = false;

            _eqSetNames = new string[] { "Set 1", "Set 2", "Set 3", "Set 4" };

            // This later assignment replaces the Last set above, so a new format starts with the
            // preset Enabled.
            _faderPreset = FaderPresets.Enabled;
        }

        /// <summary>
        /// Sets the same source pairs as SetAnalogDigitalSource, but keyed on _format and without
        /// sending anything, because no auditorium is assigned yet during construction.
        /// </summary>
        private void SetDefaultAnalogDigitalSource()
        {
            switch (_format)
            {
                default:
                    break;
                case Formats.FormatDig1:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.COAX1;
                    break;
                case Formats.FormatDig2:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.COAX2;
                    break;
                case Formats.FormatDig3:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.TOSLINK;
                    break;
                case Formats.FormatDig4:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.Digital;
                    break;
                case Formats.FormatUser1:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.Digital;
                    break;
                case Formats.FormatUser2:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.Digital;
                    break;
                case Formats.FormatAnalog1:
                    _analogSource = AnalogSources.Analog;
                    _digitalSource = DigitalSources.DI84;
                    break;
                case Formats.FormatAnalog2:
                    _analogSource = AnalogSources.NonSync;
                    _digitalSource = DigitalSources.DI84;
                    break;
                case Formats.FormatAnalog3:
                    _analogSource = AnalogSources.Auxiliary;
                    _digitalSource = DigitalSources.DI84;
                    break;
                case Formats.FormatAnalog4:
                    _analogSource = AnalogSources.PAmono;
                    _digitalSource = DigitalSources.DI84;
                    break;
            }
        }

        /// <summary>
        /// Must run before any setter, response handler or exchange. They all dereference
        /// _auditorium, and the channel pairs and trims need it as well.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
            _dspSourceChnlPairs.AssignAuditorium(auditorium);
            foreach (var trim in _formatChannelTrims)
                trim.AssignAuditorium(auditorium);
        }

        // For Build 12 and higher update
        public String ReportFormatConfiguration()
        {
            // Each line has the form key, tab, format number, tab, value, CRLF. Channel trims add
            // the channel number as an extra field.
            String report = String.Format("# Format {0} configuration.\r\n", _format.ToFormatName());
            int format = (int)_format;

            report += String.Format("jsd100.sys.format_analog_source\t{0}\t{1}\r\n",           //Risk 10861
                                format, (int)_analogSource);

            report += String.Format("jsd100.sys.format_src4_source\t{0}\t{1}\r\n",
                                format, (int)_digitalSource);

            report += String.Format("jsd100.sys.format_use_di84\t{0}\t{1}\r\n",
                                format, _enableDI84.ToBoolString());

            Int64 unitPresetLevel;
            // The fader preset travels as one number. 1280 means Last, 2550 means Off, and any
            // other value is an enabled level. SendFaderPreset and GetFaderPresetResp use the same
            // two codes.
            if (_faderPreset == FaderPresets.Enabled)
                unitPresetLevel = _unitPresetLevel;
            else if (_faderPreset == FaderPresets.Last)
                unitPresetLevel = 1280;         //Unit value for last preset level
            else
                unitPresetLevel = 2550;         //Unit value for fader preset off


            report += String.Format("jsd100.sys.format_fader_preset\t{0}\t{1}\r\n",
                                format, unitPresetLevel);

            report += String.Format("jsd100.sys.format_delay\t{0}\t{1}\r\n",
                                format, _unitInputDelay);

            report += String.Format("jsd100.sys.format_name\t{0}\t{1}\r\n", format, _inputName);

            report += String.Format("jsd100.sys.format_analog_input_trim\t{0}\t{1}\r\n",
                                format, _unitInputTrim);

            report += String.Format("jsd100.sys.format_eq_set\t{0}\t{1}\r\n",
                                format, ((int)EQSet).ToString());

            report += String.Format("jsd100.sys.eq_set_name\t{0}\t{1}\r\n",           //Risk 10867
                                format, _eqSetNames[(int)_eqSet]);

            foreach (var chnlTrim in _formatChannelTrims)
            {
                // The trim is converted at report time with ToUnitLong(1), the same conversion the
                // exchange uses when sending.
                report += String.Format("jsd100.sys.format_channel_gain_trim\t{0}\t{1}\t{2}\r\n",
                            (int) chnlTrim.format, (int) chnlTrim.channel, chnlTrim.Trim.ToUnitLong(1));
            }

            //Risk 10950
            report += _dspSourceChnlPairs.ReportFormatConfiguration();

            return report;
        }

        //IMPORTANT: SAME ORDER AS JSDRestore method ApplyFormatReport().
        public void ExchangeDeviceParams(Boolean send)
        {
            JSDCommand cmd;
            String param, format;     //Avoid repetitve string construction

            int fmt = (int)_format;
            // The format number is built once as a string and reused for every key below.
            format = fmt.ToString();

            param = "jsd100.sys.format_analog_source\t" + format;
            if (send)       //Attach the value to send to the device.
                param += "\t" + _analogSource.ToAnalogSourceIntString();

            // The command is built with _format's number, whereas the AnalogSource setter uses
            // _inputType's.
            cmd = new JSDCommand(_auditorium.Connection, param);
            //This enqueues the command.
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
                GetAnalogSourceResp(cmd);

            param = "jsd100.sys.format_src4_source\t" + format;
            if (send)       //Attach the value to send to the device.
                param += "\t" + _digitalSource.ToDigitalSourceIntString();

            cmd = new JSDCommand(_auditorium.Connection, param);
            //This enqueues the command.
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
                GetDigitalSourceResp(cmd);

            //Using DI84 node - Risk 10875
            param = "jsd100.sys.format_use_di84\t" + format;
            if (send)       //Attach the value to send to the device.
                param += "\t" + _enableDI84.ToBoolString();

            cmd = new JSDCommand(_auditorium.Connection, param);
            //This enqueues the command.
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
                GetUseDI84Resp(cmd);

            // On send, the preset goes through SendFaderPreset, which maps Last and Off to their
            // codes and does not wait for a reply.
            if (send)
                SendFaderPreset();
            else
            {
                param = "jsd100.sys.format_fader_preset\t" + format;
                cmd = new JSDCommand(_auditorium.Connection, param);
                //This enqueues the command.
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse() && !send)
                    GetFaderPresetResp(cmd);
            }

            param = "jsd100.sys.format_delay\t" + format;
            if (send)       //Attach the value to send to the device.
                param += "\t" + _unitInputDelay;

            cmd = new JSDCommand(_auditorium.Connection, param);
            //This enqueues the command.
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
                GetSyncDelayResp(cmd);

            param = "jsd100.sys.format_name\t" + format;
            if (send)       //Attach the value to send to the device.
                param += "\t" + _inputName;

            cmd = new JSDCommand(_auditorium.Connection, param);
            //This enqueues the command.
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
                GetInputNameResp(cmd);

            param = "jsd100.sys.format_analog_input_trim\t" + format;
            if (send)       //Attach the value to send to the device.
                param += "\t" + _unitInputTrim;

            cmd = new JSDCommand(_auditorium.Connection, param);
            //This enqueues the command.
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
                GetInputTrimResp(cmd);

            param = "jsd100.sys.format_eq_set\t" + format;
            if (send)       //Attach the value to send to the device.
                param += "\t" + ((int)EQSet).ToString();

            cmd = new JSDCommand(_auditorium.Connection, param);
            //This enqueues the command.
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
                GetEQSetResp(cmd);

            param = "jsd100.sys.bypass_audio_source\t" + format;
            if (send)       //Attach the value to send to the device.
                param += "\t" + _bypassSource.ToBypassSource();

            cmd = new JSDCommand(_auditorium.Connection, param);
            //This enqueues the command.
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
                GetBypassAudioResp(cmd);

            //Restores each channel pair configuration.
            _dspSourceChnlPairs.ExchangeDeviceParams(send);

            //Restore all the channel trims.
            foreach (var chnlTrim in _formatChannelTrims)
            {
                // Each trim carries its own format and channel numbers rather than this object's.
                param = "jsd100.sys.format_channel_gain_trim\t" + ((int)chnlTrim.format).ToString();
                param += "\t" + ((int)chnlTrim.channel).ToString();

                if (send)       //Attach the value to send to the device.
                    param += "\t" + chnlTrim.Trim.ToUnitLong(1).ToString();

                cmd = new JSDCommand(_auditorium.Connection, param);
                //This enqueues the command.
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse() && !send)
                    GetFormatChannelTrim(cmd, chnlTrim);
            }
        }

        /// <summary>
        /// Re-reads only the fields whose flags are set: FaderPreset, InputTrim (the analog trim),
        /// EQSet and InputModeName (the name). The first query that gets no reply ends the
        /// method, so the remaining bits are not read.
        /// </summary>
        internal void UpdateDelta(Int64 delta)
        {
            // Update for build 12 and higher
            JSDCommand cmd;

            //Order is by format object,
            if ((delta & (long)Connection.DeltaFlags.FaderPreset) != 0)    //Fader preset changed
            {
                // Queries fader_preset_enable, but the reply goes through the same parser as
                // format_fader_preset, with the 1280 and 2550 codes.
                cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.fader_preset_enable\t" + ((int)_format).ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse())
                    return;
                GetFaderPresetResp(cmd);
            }

            if ((delta & (long)Connection.DeltaFlags.InputTrim) != 0)    //Analog input trim changed
            {
                cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.format_analog_input_trim\t" + ((int)_format).ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse())
                    return;
                GetInputTrimResp(cmd);
            }

            if ((delta & (long)Connection.DeltaFlags.EQSet) != 0)    //EQ set changed
            {
                cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.format_eq_set\t" + ((int)_format).ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse())
                    return;
                GetEQSetResp(cmd);
            }

            if ((delta & (long)Connection.DeltaFlags.InputModeName) != 0)    //Input name changed
            {
                cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.format_name\t" + ((int)_format).ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse())
                    return;
                GetInputNameResp(cmd);
            }
        }
        #endregion

        #region JSDCommand Response Callbacks
        //Response to risk 10871
        private void GetAudioDecodeResp(JSDCommand cmd)
        {
            // TryParse sets the out value to 0 on failure.
            int decodeMode;
            //Check result from command sent to device.
            if (!Int32.TryParse(cmd.Result[0].Trim(), out decodeMode) ||
                (decodeMode < (int)AudioDecodes.L_R || decodeMode > (int)AudioDecodes.ACTIVE_MATRIX))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd(new Char[] { '\x0d' })));
            }
            _audioDecode = (AudioDecodes)decodeMode;
            RaisePropertyChanged("AudioDecodeSel");
        }

        //Response to risk 10861
        private void GetAnalogSourceResp(JSDCommand cmd)
        {
            _analogSource = cmd.Result[0].Trim().FromAnalogSourceIntString();

            // Only PAsurround maps to Surrounds. Every other source, including digital ones,
            // resets the shared mic channel to Stage.
            if (_analogSource == AnalogSources.PAsurround)
                _micChannel = MicChannels.Surrounds;
            else
                _micChannel = MicChannels.Stage;
            RaisePropertyChanged("MicChannel");
        }

        //Response to risk 10862
        private void GetDigitalSourceResp(JSDCommand cmd)
        {
            _digitalSource = cmd.Result[0].Trim().FromDigitalSourceIntString();
        }

        //Risk 10875
        public void GetUseDI84Resp(JSDCommand cmd)
        {
            _enableDI84 = cmd.Result[0].Trim().FromBoolString();
        }

        private void GetBypassAudioResp(JSDCommand cmd)
        {
            Boolean fmtMismatch = false;

            // FromBypassSource receives the command, so the conversion has the command as well as
            // the reply text.
            _bypassSource = cmd.Result[0].Trim().FromBypassSource(cmd);
            // User formats are checked against the bypass source their input type expects, not
            // their own.
            Formats fmt = _format == Formats.FormatUser1 || _format == Formats.FormatUser2 ? _inputType : _format;


            switch (fmt)
            {
                case Formats.FormatDig1:
                    fmtMismatch = (_bypassSource != BypassSources.SPDIF1);
                    break;
                case Formats.FormatDig2:
                    fmtMismatch = (_bypassSource != BypassSources.SPDIF2);
                    break;
                case Formats.FormatDig3:
                    fmtMismatch = (_bypassSource != BypassSources.SPDIF3);
                    break;
                case Formats.FormatDig4:
                    fmtMismatch = (_bypassSource != BypassSources.AESEBU);
                    break;
                case Formats.FormatAnalog1:
                    fmtMismatch = (_bypassSource != BypassSources.Analog);
                    break;
                case Formats.FormatAnalog2:
                    // The NON/SYNC bypass depends on the current trim. At 5.00 or below it expects
                    // NS1, up to 9.50 it expects NS2, and above that NS3. For example, a trim of
                    // 7.0 expects NS2.
                    if (_inputTrim <= 5.00)
                        fmtMismatch = (_bypassSource != BypassSources.NS1);
                    else if (_inputTrim <= 9.50)
                        fmtMismatch = (_bypassSource != BypassSources.NS2);
                    else
                        fmtMismatch = (_bypassSource != BypassSources.NS3);
                    break;
                case Formats.FormatAnalog3:
                    fmtMismatch = (_bypassSource != BypassSources.Aux);
                    break;
                case Formats.FormatAnalog4:
                    //Has no fmtBypass values set per input trim in JS.
                    fmtMismatch = false;
                    break;
            }
            //Report format / audio source mismatch per risk 10866.
            if (fmtMismatch)
                JSDDataSource.Instance.LogSystemMessage( 
                    String.Format(Properties.Resources.FormatBypassSourceMismatch, _format.ToFormatName(),
                    _bypassSource.ToBypassSource()));
        }

        //Risk 10872
        private void GetSyncDelayResp(JSDCommand cmd)
        {
            //Check result from command sent to device.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out _unitInputDelay) ||
                (_unitInputDelay < 0 || _unitInputDelay > 20000))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd(new Char[] { '\x0d' })));
            }
            _inputDelay = _unitInputDelay.FromUnitLong();
            RaisePropertyChanged("InputDelay");
        }

        //Risk 10873
        private void GetInputNameResp(JSDCommand cmd)
        {
            // With no reply text, the name becomes a single space, never an empty string.
            if (cmd.Result.Count > 0)
                _inputName = cmd.Result[0].Trim();      //Should be ONE result exactly!
            else
                _inputName = " ";

            RaisePropertyChanged("InputName");
        }

        //Risk 10874
        private void GetInputTrimResp(JSDCommand cmd)
        {
            //Check result from command sent to device.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out _unitInputTrim) ||
                (_unitInputTrim < -2400 || _unitInputTrim > 1200))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd(new Char[] { '\x0d' })));
            }
            _inputTrim = _unitInputTrim.FromUnitLong();
            RaisePropertyChanged("InputTrim");
        }

        //Risk 10876
        private void GetEQSetResp(JSDCommand cmd)
        {
            Int64 unitEQSet;
            //Check result from command sent to device.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out unitEQSet) ||
                (unitEQSet < 0 || unitEQSet > 3) )
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd(new Char[] { '\x0d' })));
            }

            // Listeners are notified only when the set actually changes.
            if (_eqSet != (EQ.EQSetType)unitEQSet)
            {
                _eqSet = (EQ.EQSetType)unitEQSet;
                RaisePropertyChanged("EQSet");

                //Notify dynamic controls to make the adjustment!
                _auditorium.Config.NotifyEQSetChanged();
            }
            // The counter gives a new string on every read-back, so bindings on
            // EQSetInputNameChange refresh even when the set is unchanged.
            EQSetInputNameChange = Convert.ToString(_changeCount++);
            RaisePropertyChanged("EQSetInputName");
        }

        //Risk 10879     
        private void GetFaderPresetResp(JSDCommand cmd)
        {
            Int64 unitFaderPreset;
            //Check result from command sent to device.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out unitFaderPreset))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd(new Char[] { '\x0d' })));
                return;
            }

            //Value indicates last preset level
            if (unitFaderPreset == 1280)
                 _faderPreset = FaderPresets.Last;
            else if (unitFaderPreset == 2550)
                _faderPreset = FaderPresets.Off;
            else
            {
                //A fader preset is active. Yeldd a new level.
                _faderPreset = FaderPresets.Enabled;
                 _unitPresetLevel = unitFaderPreset;
                _presetLevel = _unitPresetLevel.FromUnitLong();
            }

            // All three are raised because EnablePreset is derived from the selection, and the
            // level may have changed.
            RaisePropertyChanged("FaderPresetSel");
            RaisePropertyChanged("PresetLevel");
            RaisePropertyChanged("EnablePreset");
        }

        //Risk 10990 or 10991     
        private void GetFormatChannelTrim(JSDCommand cmd, FormatChannelTrim chnlTrim)
        {
            Int64 unitGain;
            //Check result from command sent to device.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out unitGain))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd(new Char[] { '\x0d' })));
                return;
            }
            // Assigning through Trim leaves any notification or sending to FormatChannelTrim.
            chnlTrim.Trim = unitGain.FromUnitLong();
        }
        #endregion

        //Dis-embodies from public setter to make it a bit easier to read.
        /// <summary>
        /// Sends the format's current value for fader preset to the JSD100.
        /// </summary>
        public void SendFaderPreset()
        {
            //Implicient conversion of int prdocues a different string value!
            String param = "jsd100.sys.format_fader_preset";
            // This is the format number that the preset codes below are sent with.
            param += "\t" + ((int)_format).ToString();

            String val;
            //JS User - Page 41 - No explicit default selection, so don't assume that either.

            if (_faderPreset == FaderPresets.Off)
            {
                val = 2550L.ToString();
            }
            else if (_faderPreset == FaderPresets.Last)
                val = 1280L.ToString();
            else
            {
                // The unit level is recomputed from the dB level on each enabled send, so the
                // stored unit value follows the last edit.
                _unitPresetLevel = _presetLevel.ToUnitLong(1);
                val = _unitPresetLevel.ToString();
            }
            param += "\t" + val;

            // Dispatched without waiting for a reply. Callers that need the value confirmed must
            // read it back.
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, param);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
        }

        /// <summary>
        /// Positions 8 to 11 come from the constructor's channel order starting at Left. Changing
        /// that order moves which channels receive the surround trim.
        /// </summary>
        private void SetSurroundTrims(double trim)
        {
            _formatChannelTrims[8].Trim = trim;
            _formatChannelTrims[9].Trim = trim;
            _formatChannelTrims[10].Trim = trim;
            _formatChannelTrims[11].Trim = trim;
        }

        //Setter based on "Route" properies in the "routeMix'" risk in the JSD100.
        private void SetAudioDecode(AudioDecodes decode)
        {
            // Decode changes act only for these formats, or for user formats whose input type is
            // one of them. For any other format the selection is stored by AudioDecodeSel but
            // nothing here changes. This list includes user formats with Analog4 input, which
            // AudioDecodeAvail does not.
            if (_format == Formats.FormatAnalog2 || _format == Formats.FormatAnalog3 ||
                _format == Formats.FormatDig1 || _format == Formats.FormatDig2 ||
                _format == Formats.FormatDig3 ||
                (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig1) ||
                (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig2) ||
                (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig3) ||
                (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog2) ||
                (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog3) ||
                (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog4) ||
                (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig1) ||
                (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig2) ||
                (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig3) ||
                (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog2) ||
                (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog3) ||
                (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog4))
            {
                //FormatDig4 should never have its analog source (DI84) modified here!
                switch (decode)
                {
                    // Only ACTIVE_MATRIX turns on the DI-84 path. The two matrix modes set
                    // surround trims 8 to 11 to -3 dB, and the others set them to 0 dB.
                    case AudioDecodes.L_R:
                        UseDi84 = false;
                        _dspSourceChnlPairs.SetChannelMix(AudioDecodes.L_R, _inputType);
                        SetSurroundTrims(0.0);
                        break;
                    case AudioDecodes.L_C_R:
                        UseDi84 = false;
                        _dspSourceChnlPairs.SetChannelMix(AudioDecodes.L_C_R, _inputType);
                        SetSurroundTrims(0.0);
                        break;
                    case AudioDecodes.SIMPLE_MATRIX:
                        UseDi84 = false;
                        _dspSourceChnlPairs.SetChannelMix(AudioDecodes.SIMPLE_MATRIX, _inputType);
                        SetSurroundTrims(-3.0);
                        break;
                    case AudioDecodes.ACTIVE_MATRIX:
                        UseDi84 = true;
                        _dspSourceChnlPairs.SetChannelMix(AudioDecodes.ACTIVE_MATRIX, _inputType);
                        SetSurroundTrims(-3.0);
                        break;
                    // Any value outside the four modes, such as INVALID, is treated as L_C_R.
                    default:
                        UseDi84 = false;
                        _dspSourceChnlPairs.SetChannelMix(AudioDecodes.L_C_R, _inputType);
                        SetSurroundTrims(0.0);
                        break;
                }
                // Saved once, after the DI-84 flag, the channel mix and the trims have all been
                // updated.
                _auditorium.Config.UnitConfiguration.SaveFormatConfig(_format);
            }
        }

        /// <summary>
        /// Keyed on the input type rather than _format, so a user format takes the sources of the
        /// format it imitates. The sends still use _format's number.
        /// </summary>
        private void SetAnalogDigitalSource(Formats input)
        {
            switch (input)
            {
                case Formats.FormatDig1:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.COAX1;
                    break;
                case Formats.FormatDig2:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.COAX2;
                    break;
                case Formats.FormatDig3:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.TOSLINK;
                    break;
                case Formats.FormatDig4:

                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.Digital;
                    break;
                case Formats.FormatUser1:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.Digital;
                    break;
                case Formats.FormatUser2:
                    _analogSource = AnalogSources.Digital;
                    _digitalSource = DigitalSources.Digital;
                    break;
                case Formats.FormatAnalog1:
                    _analogSource = AnalogSources.Analog;
                    _digitalSource = DigitalSources.DI84;
                    break;
                case Formats.FormatAnalog2:
                    _analogSource = AnalogSources.NonSync;
                    _digitalSource = DigitalSources.DI84;
                    break;
                case Formats.FormatAnalog3:
                    _analogSource = AnalogSources.Auxiliary;
                    _digitalSource = DigitalSources.DI84;
                    break;
                case Formats.FormatAnalog4:
                    _analogSource = AnalogSources.PAmono;
                    _digitalSource = DigitalSources.DI84;
                    break;
            }

            // Nothing is sent while unit updates are deferred or while the connection is down. The
            // fields still change, so a later exchange can send them.
            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)       //Updated by startup command string execution..
            {
                //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                //no JSD100 to talk to.
                String param = String.Format("jsd100.sys.format_analog_source\t{0}\t{1}", (int)_format, (int)_analogSource);
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, param);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);

                param = String.Format("jsd100.sys.format_src4_source\t{0}\t{1}", (int)_format, (int)_digitalSource);
                cmd = new JSDCommand(_auditorium.Connection, param);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            }
        }

        /// <summary>
        /// Sent only when the value actually flips, so repeated decode selections do not resend it.
        /// </summary>
        private Boolean UseDi84
        {
            get { return _useDi84Source; }
            set
            {
                if (value != _useDi84Source)
                {
                    _useDi84Source = value;
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)       //Updated by startup command string execution..
                    {
                        //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                        //no JSD100 to talk to.
                        String param = "jsd100.sys.format_use_di84\t" + _inputType.ToFormatIntString();
                        if (value)
                            param += "\t1";
                        else
                            param += "\t0";

                        //Low-level device unit, so send it the _inputType value, not Format 4
                        //implicient value.
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, param);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }

        #region Public properties
        public Boolean FormatSelected
        {
            get { return _selected; }
            set
            {
                // Only selecting a format sends anything. Deselecting just notifies the view.
                if (value != _selected)
                {
                    _selected = value;
                    RaisePropertyChanged("FormatSelected");

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (value && !_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        //Set selected format in DSP, which is a write-only command.
                        String param = String.Format("jsd100.sys.format\t{0}", (int)_format);
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, param);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }

        public Formats FormatType
        {
            get { return _format; }
        }


        /// <summary>
        /// Sets the analog source for format. One of six choices is available.
        /// </summary>
        public AnalogSources AnalogSource
        {
            get { return _analogSource; }
            set
            {
                if (value != _analogSource)
                {
                    _analogSource = value;

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        // Sent under _inputType's number, whereas ExchangeDeviceParams reads and
                        // writes this key under _format's number.
                        String param = String.Format("jsd100.sys.format_analog_source\t{0}\t{1}",
                            (int)_inputType, (int)_analogSource);
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, param);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the digital source for format.
        /// </summary>
        public DigitalSources DigitalSource
        {
            get { return _digitalSource; }
            set
            {
                if (value != _digitalSource)
                {
                    _digitalSource = value;

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        // Sent under _inputType's number, like AnalogSource.
                        String param = String.Format("jsd100.sys.format_src4_source\t{0}\t{1}",
                            (int)_inputType, (int)_digitalSource);
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, param);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }


        /// <summary>
        /// Determines if this MA instance is controlling a JSD-100 with a DI-84 installed.
        /// </summary>
        public Boolean DI84Installed
        {
            get { return _di84Installed; }
            set
            {
                if (value != _di84Installed)
                {
                    _di84Installed = value;
                    RaisePropertyChanged("DI84Installed");
                }
            }
        }

        /// <summary>
        /// Determines if the DI-84 is used by this format.
        /// </summary>
        public Boolean EnableDI84
        {
            get { return _enableDI84; }
            // Changes only the stored flag. No command is sent, and no change is raised.
            set
            {
                if (value != _enableDI84)
                {
                    _enableDI84 = value;
                }
            }
        }

        public Boolean EnablePreset
        {
            // Derived from the selection. Setters that change the selection raise this name as
            // well.
            get { return _faderPreset == FaderPresets.Enabled; }
        }

        public ObservableCollection<FaderPresets> FaderPresetsCol
        {
            get { return _faderPresets; }
        }

        public FaderPresets FaderPresetSel
        {
            get { return _faderPreset; }
            set
            {
                if (value != _faderPreset)
                {
                    _faderPreset = value;
                    RaisePropertyChanged("EnablePreset");
                    RaisePropertyChanged("FaderPresetSel");

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        SendFaderPreset();
                }
            }
        }

        /// <summary>
        /// Sets the fader preset level.
        /// </summary>
        public double PresetLevel
        {
            get { return _presetLevel; }
            set
            {
                if (value != _presetLevel)
                {
                    _presetLevel = value;
                    RaisePropertyChanged("PresetLevel");

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (_unitPresetLevel != value.ToUnitLong(1))
                    {
                        _unitPresetLevel = value.ToUnitLong(1);
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        {
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                                String.Format("jsd100.sys.format_fader_preset\t{0}\t{1}", ((int)_format).ToString(), _unitPresetLevel.ToString())));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the input delay amount.
        /// </summary> 
        public double InputDelay
        {
            get { return _inputDelay; }
            set
            {
                if (value != _inputDelay)
                {
                    _inputDelay = value;
                    RaisePropertyChanged("InputDelay");

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (_unitInputDelay != value.ToUnitLong(0))
                    {
                        _unitInputDelay = value.ToUnitLong(0);

                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        {
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                                String.Format("jsd100.sys.format_delay\t{0}\t{1}", ((int)_format).ToString(), _unitInputDelay.ToString())));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This class owns the channel pairs, each pair has settings that determine
        /// how the source audio is combined.
        /// </summary>
        public InputSourceChnlPairs DspSourceChnlPairs
        {
            get { return _dspSourceChnlPairs; }
        }


        // For build 12 and higher update
        public ObservableCollection<LcRcSources> LcRcSourceCol
        {
            get { return _LcRcSources; }
        }

        public LcRcSources LcRcSource
        {
            get { return _LcRcSource; }
            set
            {
                if (_LcRcSource != value)
                {
                    _LcRcSource = value;
                    RaisePropertyChanged("LcRcSource");
                    // Saved before the channel pairs are updated. The LcRc, BS and HI-VI setters
                    // all follow this order.
                    _auditorium.Config.UnitConfiguration.SaveFormatConfig(_format);
                    _dspSourceChnlPairs.SetLcRcSource(_LcRcSource);
                }
            }
        }

        /// <summary>
        /// Returns the collection of available back surround sources.
        /// </summary>
        public ObservableCollection<BSSources> BSSourceCol
        {
            get { return _bsSources; }
        }

        public BSSources BSSource
        {
            get { return _bsSource; }
            set
            {
                if (_bsSource != value)
                {
                    _bsSource = value;
                    RaisePropertyChanged("BSSource");
                    _auditorium.Config.UnitConfiguration.SaveFormatConfig(_format);
                    _dspSourceChnlPairs.SetBSSource(_bsSource);
                }
            }
        }

        public ObservableCollection<HIVISources> HIVISourceCol
        {
            get { return _hiviSources; }
        }

        public HIVISources HIVISource
        {
            get { return _hiviSource; }
            set
            {
                if (_hiviSource != value)
                {
                    _hiviSource = value;
                    RaisePropertyChanged("HIVISource");
                    _auditorium.Config.UnitConfiguration.SaveFormatConfig(_format);
                    _dspSourceChnlPairs.SetHiVnSource(_hiviSource);
                }
            }
        }

        public Boolean HIVISourceAvail
        {
            get
            {
                // HI-VI selection applies only to Dig4 and Analog1, directly or as the input type
                // of a user format.
                if (_format == Formats.FormatDig4 || _format == Formats.FormatAnalog1 ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog1) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig4) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig4) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog1)
                    )
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Returns an array of available decode modes - the selection for the 
        /// Dolby Digital decoder.
        /// </summary>
        public ObservableCollection<AudioDecodes> AudioDecodeCol
        {
            get { return _audioDecodes; }
        }

        public AudioDecodes AudioDecodeSel
        {
            get { return _audioDecode; }
            set
            {
                if (value != _audioDecode)
                {
                    // Stored before SetAudioDecode runs, so the selection is kept even for formats
                    // that SetAudioDecode ignores.
                    _audioDecode = value;
                    SetAudioDecode(value);
                    RaisePropertyChanged("AudioDecodeSel");
                }
            }
        }

        public Boolean AudioDecodeAvail
        {
            get
            {
                //Has the device info about the installed status of this JS, if it is not
                //installed in the unit, cannot enable audio decodes.
                if (!_auditorium.UnitStatus.DI80Installed)
                    return false;

                if (_format == Formats.FormatAnalog2 || _format == Formats.FormatAnalog3 ||
                    _format == Formats.FormatDig1 || _format == Formats.FormatDig2 ||
                    _format == Formats.FormatDig3 ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig1) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig2) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig3) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog2) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog3) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig1) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig2) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig3) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog2) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog3))
                {
                    return true;
                }
                return false;
            }
        }

        public ObservableCollection<Formats> InputTypeCol
        {
            get { return _inputs; }
        }

        public Boolean InputTypeAvail
        {
            get { return _inputTypeAvail; }
        }

        public Formats InputType
        {
            get
            {
                return _inputType;
            }
            set
            {
                if (value != _inputType)
                {
                    // A user format cannot imitate another user format. The exception is thrown
                    // before any state changes.
                    if (value == Formats.FormatUser1 || value == Formats.FormatUser2)
                        throw new System.Exception("InputType set to invalid format, it must be set to a predefined format!");

                    _inputType = value;

                    // Saved before the channel pairs and sources are updated, the same order as
                    // the other routing setters.
                    _auditorium.Config.UnitConfiguration.SaveFormatConfig(_format);

                    //This sets all the JSDigitalSourses and paths
                    _dspSourceChnlPairs.SetInputType(value);

                    //This sets which data on the JSD09 bus goes where in the unit.
                    SetAnalogDigitalSource(value);
                    //Set the mixing mode to L-R for Format 2 Or 3 unconditionally,
                    //which is the same as the internal code the JSD80 does.
                    if (_inputType == Formats.FormatAnalog2 || _inputType == Formats.FormatAnalog3)
                    {
                        // Calls SetAudioDecode directly, so _audioDecode and its binding are not
                        // updated here.
                        SetAudioDecode(AudioDecodes.L_R);
                    }

                    RaisePropertyChanged("InputType");
                    RaisePropertyChanged("AudioDecodeAvail");

                    //There are defaults set per input type #AU800-62.
                    BSSource = BSSources.LS_RS;

                    //Default set per JS User documentation
                    if (_inputType == Formats.FormatDig1 || _inputType == Formats.FormatDig2 ||
                        _inputType == Formats.FormatDig3 || _inputType == Formats.FormatAnalog2 ||
                        _inputType == Formats.FormatAnalog3 || _inputType == Formats.FormatAnalog4)
                        HIVISource = HIVISources.LRC_R;
                    else
                        HIVISource = HIVISources.LRC_CH_8;

                    if (_inputType == Formats.FormatAnalog4)
                        MicPhaseAvail = true;
                    else
                        MicPhaseAvail = false;

                    // Relies on the enum order Analog2 < Analog3 < Analog4.
                    InputTrimAvail = ((int)value >= (int)Formats.FormatAnalog2 &&
                                                (int)value <= (int)Formats.FormatAnalog4);
                    RaisePropertyChanged("HIVISourceAvail");
                    RaisePropertyChanged("BackSurroundsAvail");
                }

                //write back to the device what was just typed.
                BypassSources currSource = _format == Formats.FormatUser1 || _format == Formats.FormatUser2
                    ? _inputType.ToBypassSource(_inputTrim) : _format.ToBypassSource(_inputTrim);
                if (_bypassSource != currSource)
                {
                    _bypassSource = currSource;
                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                            String.Format("jsd100.sys.bypass_audio_source\t{0}\t{1}", ((int)_format).ToString(), _bypassSource.ToBypassSource())));
                    }
                }
            }
        }


        public Boolean InputTrimAvail
        {
            get { return _inputTrimAvail; }
            private set
            {
                if (value != _inputTrimAvail)
                {
                    _inputTrimAvail = value;
                    RaisePropertyChanged("InputTrimAvail");
                }
            }
        }

        public double InputTrim
        {
            get { return _inputTrim; }
            set
            {
                if (_inputTrim != value)
                {
                    _inputTrim = value;
                    RaisePropertyChanged("InputTrim");

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (_unitInputTrim != value.ToUnitLong(1))
                    {
                        _unitInputTrim = _inputTrim.ToUnitLong(1);
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        {
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                                String.Format("jsd100.sys.format_analog_input_trim\t{0}\t{1}", ((int)_format).ToString(), _unitInputTrim.ToString())));
                        }
                    }

                    // For NON/SYNC inputs the bypass source follows the trim thresholds, 5.00 and
                    // 9.50, so crossing one of them sends a new bypass source.
                    if (_format == Formats.FormatAnalog2 ||
                        (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog2) ||
                        (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog2))
                    {
                        BypassSources currSource = _format == Formats.FormatAnalog2
                                                ? _format.ToBypassSource(_inputTrim) : _inputType.ToBypassSource(_inputTrim);

                        if (_bypassSource != currSource)
                        {
                            _bypassSource = currSource;
                            //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                            //no JSD100 to talk to.
                            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                            {
                                JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                                    String.Format("jsd100.sys.bypass_audio_source\t{0}\t{1}", ((int)_format).ToString(), _bypassSource.ToBypassSource())));
                            }
                        }
                    }
                }
            }
        }

        public Boolean MicPhaseAvail
        {
            get { return _micPhaseAvail; }
            private set
            {
                if (value != _micPhaseAvail)
                {
                    _micPhaseAvail = value;
                    RaisePropertyChanged("MicPhaseAvail");
                }
            }
        }

        public ObservableCollection<MicChannels> MicChannelsCol
        {
            get { return _micChannelsCol; }
        }

        public MicChannels MicChannel
        {
            get { return _micChannel; }
            set
            {
                if (value != _micChannel)
                {
                    _micChannel = value;
                    // Only Analog4 acts on the change. On other formats the shared static value
                    // changes without a save or a send.
                    if (FormatType == Formats.FormatAnalog4)
                    {
                        _auditorium.Config.UnitConfiguration.SaveFormatConfig(_format);
                        _dspSourceChnlPairs.SetMicChannel(_micChannel);

                        //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                        //no JSD100 to talk to.
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        {
                            AnalogSources src;
                            if (_micChannel == MicChannels.Stage)
                                src = AnalogSources.PAmono;
                            else
                                src = AnalogSources.PAsurround;

                            // Sent without a format number.
                            String param = "jsd100.sys.analog_source\t" + src.ToAnalogSourceIntString();
                            JSDCommand cmd = new JSDCommand(_auditorium.Connection, param);
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);

                            // Goes through the AnalogSource setter, which sends
                            // format_analog_source again under _inputType's number.
                            AnalogSource = src;
                        }

                        RaisePropertyChanged("MicChannel");
                    }
                }
            }
        }
        
        public String InputName
        {
            get { return _inputName; }
            set 
            {
                if (value != _inputName)
                {
                    _inputName = value;
                    RaisePropertyChanged("InputName");

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        String param = String.Format("jsd100.sys.format_name\t{0}\t{1}",
                            (int) _format, _inputName);
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, param);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }

        public String[] EQSetNames
        {
            get { return _eqSetNames; }
        }

        public String EQSetInputName
        {
            get
            {
                if (_eqSetNames != null)
                    return _eqSetNames[(int)_eqSet];
                else
                    return "";
            }

            set
            {
                // Renames the entry for the current EQ set only. The other three names are kept.
                if (value != _eqSetNames[(int)_eqSet])
                {
                    _eqSetNames[(int)_eqSet] = value;
                    RaisePropertyChanged("EQSetInputName");
                    _auditorium.Config.NotifyEQSetInputNameChanged(this, _eqSet);

                    // Bumping the counter gives listeners of EQSetInputNameChange a new value on
                    // every rename.
                    EQSetInputNameChange = Convert.ToString(_changeCount++);

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        // The key is given the EQ set index, not the format number.
                        String param = String.Format("jsd100.sys.eq_set_name\t{0}\t{1}",
                         (int)_eqSet, value);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, param));
                    }
                }
            }
        }

        public String EQSetInputNameChange
        {
            get
            {
                return _change;
            }
            set 
            {
                _change = value;
                RaisePropertyChanged("EQSetInputNameChange");
            }
        }


        /// <summary>
        /// Set the EQ Preset0 for the selected Input.
        /// </summary>
        public EQ.EQSetType EQSet
        {
            get { return _eqSet; }
            set
            {
                if (value != _eqSet)
                {
                    _eqSet = value;
                    RaisePropertyChanged("EQSet");
                    RaisePropertyChanged("EQSetInputName");

                    //Notify dynamic controls to make the adjustment!
                    _auditorium.Config.NotifyEQSetChanged();
                    // Every channel is notified, because each channel's EQ display depends on the
                    // active set.
                    foreach (Channel chnl in _auditorium.Config.ChannelsCol)
                    {
                        chnl.NotifyEQSetChanged();
                    }

                    //Do nothing if MA is not online - otherwise there'd be errors becuase there's
                    //no JSD100 to talk to.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        int index = (int)_eqSet;
                        string param = String.Format("jsd100.sys.format_eq_set\t{0}\t{1}", (int)_format, index);
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, param);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                        // Blocks until the unit replies or the wait gives up, unlike the other
                        // setters, which only dispatch.
                        cmd.WaitForResponse();
                    }
                }
            }
        }

        public Boolean AESError
        {
            get { return _aesError; }
            set
            {
                if (value != _aesError)
                {
                    _aesError = value;
                    RaisePropertyChanged("AESError");
                }
            }
        }

        public Boolean EQNamesAvail
        {
            get { return _eqSetNames != null; }
            // The assigned value is ignored. Setting only raises the notification, so the binding
            // re-reads the getter.
            set
            {
                RaisePropertyChanged("EQNamesAvail");
            }
        }

        //Only used to set bindings.
        public Boolean BackSurroundsAvail
        {
            get
            {
                return _auditorium.Config.BackSurroundsItemsAvail;
            }

            // Assigning any value only raises the notification. The getter reads the auditorium
            // configuration.
            set
            {
                RaisePropertyChanged("BackSurroundsAvail");
            }
        }

        //Only used to set bindings.
        // For build 12 and higher update
        public Boolean LcRcSourceAvail
        {
            get { return _auditorium.Config.LcRcItemsAvail; }
            set { RaisePropertyChanged("LcRcSourceAvail"); }
        }

        public ObservableCollection<FormatChannelTrim> FormatChannelTrims
        {
            get { return _formatChannelTrims; }
        }
        #endregion
    }
}
