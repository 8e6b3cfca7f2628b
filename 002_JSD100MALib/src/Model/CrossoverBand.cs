/*
 * Models one crossover band (Low, Mid, High or Ex) of one channel: it holds each filter, gain,
 * delay, mute and phase setting with its own allowed range, and turns those settings into
 * tab-separated text commands. The constructor seeds values and ranges from the band and from
 * whether the channel is LFE. After that, each range-checked property setter stores the value,
 * dispatches a set command through the auditorium's connection, then raises a change notification.
 * ExchangeDeviceParams walks the same settings either to write them all or to query them and feed
 * each reply back through the setters, and ReportCrossoverBandConfiguration renders an active band
 * as a block of command lines. GetFilterNumber is the shared mapping from a logical parameter to
 * the filter slot number that every xo_filter command carries. AssignAuditorium must run before
 * ExchangeDeviceParams or the public Band*Value methods, which use _auditorium.Connection
 * directly.
 */
using System;

namespace JSD100MALib.Model
{
    /// <summary>
    /// Fields marked NonSerialized are not restored by the formatter, and no constructor or field
    /// initializer runs on deserialization. A restored band therefore has a null _auditorium until
    /// AssignAuditorium is called again, and the Send* methods quietly do nothing until then.
    /// _bandName is serialized, so the name tables are not needed after restore.
    /// </summary>
    [Serializable]
    public class CrossoverBand : BindableObject
    {
        #region Enums

        /// <summary>
        /// Logical parameters of a band. GetFilterNumber maps each one to a numeric filter slot
        /// that depends on the band and on whether the channel is LFE. GAIN, DELAY, INV and MUTE
        /// all resolve to the band's DELAY slot.
        /// </summary>
        public enum BandParamTypes
        {
            LP, HP, PEQ1, PEQ2, PEQ3, HORN, SCREEN, GAIN, DELAY, INV, MUTE,
        }

        /// <summary>
        /// The report casts these members to int, so their declared order (Freq 0, Gain 1, Q 2,
        /// Slope 3) is the value-type number written out. GetValueType produces the same digits as
        /// strings, and gives " " for INVALID. Reordering the members would change the report's
        /// numbers but not GetValueType's.
        /// </summary>
        public enum FilterValueTypes
        { 
            Freq, Gain, Q, Slope, INVALID, 
        }

        /// <summary>
        /// Filter index numbers.
        /// </summary>
        public enum LowFilterNum
        {
            /// <summary>
            /// Slot numbers for the non-LFE Low band, written as the filter argument of xo_filter.
            /// Several numbers recur in other enums, for example 7 is LowFilterNum.PEQ2,
            /// MidFilterNum.PEQ1 and SwFilterNum.SW2. A slot number alone therefore does not tell
            /// which band it belongs to.
            /// </summary>
            LP = 9, PEQ1 = 10, PEQ2 = 7, DELAY = 11,
        }

        /// <summary>
        /// Slot numbers for the non-LFE Mid band. Mid is the only band that has both an LP and an
        /// HP slot.
        /// </summary>
        public enum MidFilterNum
        {
            HP = 5, LP = 6, PEQ1 = 7, PEQ2 = 15, DELAY = 8,
        }

        /// <summary>
        /// Slot numbers for the non-LFE High band. The Ex band also uses DELAY = 4 here for its
        /// gain, delay, mute and invert parameters.
        /// </summary>
        public enum HighFilterNum
        {
            HP = 0, PEQ1 = 1, PEQ2 = 14, PEQ3 = 15, HORN = 2, SCREEN = 3, DELAY = 4,
        }

        /// <summary>
        /// Slots used on the LFE channel. The report picks SW1 to SW4 by band, and GetFilterNumber
        /// uses SW4 and SW4Delay for the Ex band. The other LFE bands reach the same numbers
        /// through the per-band enums: SW3 = 10 = LowFilterNum.PEQ1 and SW1DELAY = 4 =
        /// HighFilterNum.DELAY.
        /// </summary>
        public enum SwFilterNum
        {
          SW1 = 1,  SW2 = 7, SW3 = 10, SW4 = 12, SW1DELAY = 4, SW2DELAY = 8, SW3DELAY = 11, SW4Delay = 13, 
        }
        
        #endregion Enums

        #region Fields

        /// <summary>
        /// Provides the connection and the DeferUnitUpdate flag for every command. It is set only
        /// through AssignAuditorium and is not persisted.
        /// </summary>
        [NonSerialized]
        private Auditorium _auditorium;
        /// <summary>
        /// Both _channel and _band are fixed by the constructor. (int)_channel is the channel
        /// argument of every command this class builds.
        /// </summary>
        private Channel.Channels _channel;
        private Crossover.Bands _band;
        /// <summary>
        /// Band index used by the channel_xo_band_* commands. It is set per case in the
        /// constructor: non-LFE Low/Ex 0, Mid 1, non-LFE High 2, LFE Low/Ex 2, LFE High 0.
        /// </summary>
        private int _unitBandNumber;
        private string _bandName;
        /// <summary>
        /// When false, the report returns "" and ExchangeDeviceParams does nothing. The property
        /// setters and Send* methods do not check this flag.
        /// </summary>
        private bool _bandActive;
        /// <summary>
        /// Checked only by the setter-driven Send* methods. The query/set methods called from
        /// ExchangeDeviceParams ignore it.
        /// </summary>
        private bool _crossoverAvail;
        /// <summary>
        /// Stored and exposed only; nothing else in this class reads it.
        /// </summary>
        private CrossoverCollection.CrossoverTypes _crossoverType;
        /// <summary>
        /// Of these four flags, only _paramentricEnable_2 (PEQ2 in the Low report) and
        /// _paramentricEnable_3 (PEQ3 in the High report) change any output. The others are exposed
        /// through properties only.
        /// </summary>
        private bool _paramentricEnable_0;
        private bool _paramentricEnable_1;
        private bool _paramentricEnable_2;
        private bool _paramentricEnable_3;
        /// <summary>
        /// These flags are stored and exposed only; they never block a send, a query or a report
        /// line.
        /// </summary>
        private bool _hpFreqEnable;
        private bool _lpFreqEnable;
        private bool _seqFreqEnable;
        private bool _heqFreqEnable;

        /// <summary>
        /// Each setting is a value/max/min triple. Max and min are set only in the constructor, and
        /// the matching setter silently ignores any value outside [min, max].
        /// </summary>
        private int _hpFreq;
        private int _hpFreqMax;
        private int _hpFreqMin;

        private int _lpFreq;
        private int _lpFreqMax;
        private int _lpFreqMin;

        private double _gain;
        private double _gainMax;
        private double _gainMin;

        private double _delay;
        private double _delayMax;
        private double _delayMin;

        private int _seqFreq;
        private int _seqFreqMax;
        private int _seqFreqMin;

        private int _heqFreq;
        private int _heqFreqMax;
        private int _heqFreqMin;

        private int _peqFreq_1;
        private int _peqFreqMax_1;
        private int _peqFreqMin_1;

        private double _peqQ_1;
        private double _peqQMax_1;
        private double _peqQMin_1;

        private double _peqGain_1;
        private double _peqGainMax_1;
        private double _peqGainMin_1;

        private int _peqFreq_2;
        private int _peqFreqMax_2;
        private int _peqFreqMin_2;

        private double _peqQ_2;
        private double _peqQMax_2;
        private double _peqQMin_2;

        private double _peqGain_2;
        private double _peqGainMax_2;
        private double _peqGainMin_2;

        private int _peqFreq_3;
        private int _peqFreqMax_3;
        private int _peqFreqMin_3;

        private double _peqQ_3;
        private double _peqQMax_3;
        private double _peqQMin_3;

        private double _peqGain_3;
        private double _peqGainMax_3;
        private double _peqGainMin_3;

        private double _seqGain;
        private double _seqGainMax;
        private double _seqGainMin;

        private double _heqGain;
        private double _heqGainMax;
        private double _heqGainMin;

        /// <summary>
        /// ChannelGain never produces a command; it is only stored and notified.
        /// </summary>
        private double _ChannelGain;
        private bool   _mute;
        private bool _invert;

        /// <summary>
        /// Indexed by (int)band in the constructor. The LFE channel takes its names from
        /// _LFEbandNames, and every other channel from this table.
        /// </summary>
        [NonSerialized]
        private string[] _bandNames = { "Low Band", "Mid Band", "High Band", "EX Band", };
        [NonSerialized]
        private string[] _LFEbandNames = { "LFE 1", "LFE 2", "LFE 3", "LFE 4", };
        [NonSerialized]
        private string[] _LsbandNames = { "Ls", "Ls ", "Ls 1", "Ls 1", };
        [NonSerialized]
        private string[] _RsbandNames = { "Rs", "Rs ", "Rs 1", "Rs 1", };

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Applies generic defaults first, then overwrites values, ranges, unit band number and
        /// enable flags per band and channel. Anything a branch does not touch keeps the generic
        /// value. For example, the non-LFE Mid band ends with HP 300 in [130,1000], LP 200 in
        /// [200,4000], PEQ1 800 in [100,4000] and unit band 1. No command is sent here, because
        /// _auditorium is still null.
        /// </summary>
        public CrossoverBand(Channel.Channels channel, Crossover.Bands band, bool crossoverAvail)
        {
            _channel = channel;
            _band = band;
            
			// (int)band indexes a four-entry array, so a band whose underlying value is outside
			// 0–3 throws IndexOutOfRangeException.
			if(channel == Channel.Channels.LFE)
			{
				_bandName = _LFEbandNames[(int)band];
			}
			else
			{
				_bandName = _bandNames[(int)band];
			}

            _crossoverAvail = crossoverAvail;

            // The default crossover type. The property setter can replace it, but nothing in this
            // class depends on it.
            _crossoverType = CrossoverCollection.CrossoverTypes.NoXoverAndFilter;

            _ChannelGain = 0.0;
            _mute = false;
            _invert = false;

            // Baseline HP and LP values. Low and Ex bands never enable HP; Mid narrows the HP
            // range; High keeps 2500 and 4000 but replaces the minimum.
            _hpFreq = 2500;
            _hpFreqMax = 4000;
            _hpFreqMin = 130;

            _lpFreq = 200;
            _lpFreqMax = 4000;
            _lpFreqMin = 200;

            _bandActive = true;

            _gain = 0.0;
            _gainMax = 6.0;
            _gainMin = -12.0;

            _delay = 0.0;
            _delayMax = 10.0;
            _delayMin = 0.0;

            // Generic PEQ defaults. Every branch below resets PEQ1, and the Low/Ex and Mid
            // branches reset PEQ2 as well.
            _peqFreq_1 = 1000;
            _peqFreqMax_1 = 20000;
            _peqFreqMin_1 = 40;

            _peqQ_1 = 1.0;
            _peqQMax_1 = 10.0;
            _peqQMin_1 = 0.5;

            _peqGain_1 = 0.0;
            _peqGainMax_1 = 6.0;
            _peqGainMin_1 = -12.0;

            _peqFreq_2 = 3000;
            _peqFreqMax_2 = 20000;
            _peqFreqMin_2 = 300;

            _peqQ_2 = 1.0;
            _peqQMax_2 = 10.0;
            _peqQMin_2 = 0.5;

            _peqGain_2 = 0.0;
            _peqGainMax_2 = 6.0;
            _peqGainMin_2 = -12.0;

            _peqFreq_3 = 3000;
            _peqFreqMax_3 = 20000;
            _peqFreqMin_3 = 300;

            _peqQ_3 = 1.0;
            _peqQMax_3 = 10.0;
            _peqQMin_3 = 0.5;

            _peqGain_3 = 0.001;
            _peqGainMax_3 = 6.0;
            _peqGainMin_3 = -12.0;

            // Screen and horn EQ: frequency 1000–15000 with default 10000. Their gain ranges start
            // at 0, so only boost from 0 to 6 is accepted.
            _seqFreq = 10000;
            _seqFreqMax = 15000;
            _seqFreqMin = 1000;

            _seqGain = 0.0;
            _seqGainMax = 6.0;
            _seqGainMin = 0.0;

            _heqFreq = 10000;
            _heqFreqMax = 15000;
            _heqFreqMin = 1000;

            _heqGain = 0.0;
            _heqGainMax = 6.0;
            _heqGainMin = 0.0;

            // This is overwritten by every branch below; it only matters if a branch is added that
            // does not set it.
            _paramentricEnable_1 = true;

            _seqFreqEnable = false;
            _heqFreqEnable = false;

            // Low and Ex share one set of defaults. Both use the low-frequency PEQ ranges: PEQ1 60
            // in [20,800] and PEQ2 80 in [25,800].
            if (band == Crossover.Bands.Low || band == Crossover.Bands.Ex)
            {
                _peqFreq_1 = 60;
                _peqFreqMax_1 = 800;
                _peqFreqMin_1 = 20;

                _peqFreq_2 = 80;
                _peqFreqMax_2 = 800;
                _peqFreqMin_2 = 25;

                _hpFreqEnable = false;
                _lpFreqEnable = true;

                // On LFE the LP range becomes [20,160] with default 120. PEQ1's maximum drops to
                // 120, so its default 60 stays inside [20,120].
                if (channel == Channel.Channels.LFE)
                {
                    _unitBandNumber = 2;
                    _lpFreq = 120;
                    _lpFreqMax = 160;
                    _lpFreqMin = 20;
                    _lpFreqEnable = false; 
                    _peqFreqMax_1 = 120;
                    _paramentricEnable_0 = true;
                    _paramentricEnable_1 = false;
                }
                else
                {
                    // Non-LFE Low and Ex both use unit band number 0, so their channel_xo_band_*
                    // commands address the same band index.
                    _unitBandNumber = 0;
                    _paramentricEnable_0 = false;
                    _paramentricEnable_1 = true;
                }

                _paramentricEnable_2 = false;
                _paramentricEnable_3 = false;  
            }
            else if (band == Crossover.Bands.Mid)
            {
                // Mid uses unit band 1 on every channel.
                _unitBandNumber = 1;
                if (channel == Channel.Channels.LFE)
                {
                    _lpFreq = 120;
                    _lpFreqMax = 160;
                    _lpFreqMin = 20;
                    // The LFE Mid band starts inactive, so it is neither reported nor exchanged
                    // until BandActive is set to true.
                    _bandActive = false;
                    _peqFreq_1 = 60;
                    _peqFreqMax_1 = 130;
                    _peqFreqMin_1 = 20;
                    _paramentricEnable_0 = true;
                    _paramentricEnable_1 = false;
                }
                else
                {
                    _peqFreq_1 = 800;
                    _peqFreqMax_1 = 4000;
                    _peqFreqMin_1 = 100;

                    _paramentricEnable_0 = false;
                    _paramentricEnable_1 = true;     

                    // Mid's HP range [130,1000] lies below High's HP range, and its PEQ ranges
                    // span 100–4000.
                    _hpFreqEnable = true;
                    _hpFreq = 300;
                    _hpFreqMax = 1000;
                    _hpFreqMin = 130;

                    _peqFreq_2 = 1000;
                    _peqFreqMax_2 = 4000;
                    _peqFreqMin_2 = 100;

                    _lpFreqEnable = true;

                    // This flag only affects the Low report. The Mid report always writes PEQ2
                    // whatever its value.
                    _paramentricEnable_2 = true; 
                }
                _paramentricEnable_3 = false;                
            }
            else
            {
                // Covers High and any other band value not matched above.
                if (channel == Channel.Channels.LFE)
                {
                    // The LFE High band starts inactive and uses unit band 0, the same index as
                    // the non-LFE Low and Ex bands.
                    _unitBandNumber = 0;
                    _bandActive = false;
                    _lpFreq = 120;
                    _lpFreqMax = 160;
                    _lpFreqMin = 20;
                    _peqFreq_1 = 60;
                    _peqFreqMax_1 = 120;
                    _peqFreqMin_1 = 20;
                    _paramentricEnable_0 = true;
                    _paramentricEnable_1 = false;
                    _paramentricEnable_2 = false;
                    _paramentricEnable_3 = false;                   
                }
                else
                {
                    // Non-LFE High uses unit band 2. It keeps HP 2500 with max 4000 and takes its
                    // minimum from the channel check below.
                    _unitBandNumber = 2;

                    _peqFreq_1 = 3000;
                    _peqFreqMax_1 = 20000;
                    _peqFreqMin_1 = 300;

                    _paramentricEnable_0 = false;
                    _paramentricEnable_1 = true;      

                    _hpFreqEnable = true;
                    _hpFreq = 2500;
                    _hpFreqMax = 4000;
                    // LSS and RSS accept HP frequencies from 10, while every other non-LFE
                    // channel's High band accepts only 200–4000. For example, HPFreq = 150 is
                    // stored on LSS but ignored on other channels.
                    if (channel == Channel.Channels.LSS || channel == Channel.Channels.RSS)
                    {
                        _hpFreqMin = 10;
                    }
                    else
                    {
                        _hpFreqMin = 200;
                    }
                    _lpFreqEnable = false;

                    // Screen and horn EQ are enabled only for the non-LFE High band, which is also
                    // the only band whose report writes them.
                    _seqFreqEnable = true;
                    _heqFreqEnable = true;

                    _paramentricEnable_2 = true;
                    _paramentricEnable_3 = false;  
                }
            }
        }


        #endregion Constructors

        #region Methods
        
        /// <summary>
        /// The auditorium is not serialized, so this must be called again after a band is
        /// deserialized. Until then every Send* method returns early.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        /// <summary>
        /// Returns "" for an inactive band. Otherwise it returns CRLF-terminated, tab-separated
        /// lines: a '#' header, four band-level lines (gain, delay, mute, phase) addressed by
        /// _unitBandNumber, then the xo_filter lines for the band's filters. Each filter line
        /// carries the channel index, slot number, value-type number and value.
        /// </summary>
        public string ReportCrossoverBandConfiguration()
        {
            if (_bandActive)
            {                
                int channelIndex = (int)_channel;
                
                string output = String.Format("# Channel {0}, Crossorver {1} configuration.\r\n", channelIndex, _bandName);
                output += String.Format("jsd100.sys.channel_xo_band_gain\t{0}\t{1}\t{2}\r\n", channelIndex, _unitBandNumber, _gain.ToUnitLong(1));
                output += String.Format("jsd100.sys.channel_xo_band_delay\t{0}\t{1}\t{2}\r\n", channelIndex, _unitBandNumber, _delay.ToUnitLong(1));
                output += String.Format("jsd100.sys.channel_xo_band_mute\t{0}\t{1}\t{2}\r\n", channelIndex, _unitBandNumber, _mute.ToBoolString());
                // Phase is written as -1 when inverted and 1 otherwise, the same encoding that
                // BandInvertValue reads back.
                output += String.Format("jsd100.sys.channel_xo_band_phase\t{0}\t{1}\t{2}\r\n", channelIndex, _unitBandNumber, _invert ? "-1" : "1");
                
                // On the LFE channel only the PEQ1 triple is reported, under the SW slot chosen by
                // band. For example, the Mid band writes slot 7 with value types 0, 2 and 1 for
                // frequency, Q and gain.
                if (_channel == Channel.Channels.LFE)
                {
                    int filterIndex;
                    switch (_band)
                    {
                        case Crossover.Bands.Low: filterIndex = (int)SwFilterNum.SW1; break;
                        case Crossover.Bands.Mid: filterIndex = (int)SwFilterNum.SW2; break;
                        case Crossover.Bands.High: filterIndex = (int)SwFilterNum.SW3; break;
                        case Crossover.Bands.Ex: filterIndex = (int)SwFilterNum.SW4; break;
                        default: filterIndex = (int)SwFilterNum.SW1; break;
                    }
                    // The int frequency goes through the static form of ToUnitLong.
                    // (int)FilterValueTypes supplies the value-type column: Freq 0, Q 2, Gain 1.
                    output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_peqFreq_1, 2));
                    output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Q, _peqQ_1.ToUnitLong(1));
                    output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _peqGain_1.ToUnitLong(1));
                }
                else
                {
                    int filterIndex;
                    switch (_band)
                    {
                        // Low: LP at slot 9 and PEQ1 at slot 10, then PEQ2 at slot 7 only if
                        // _paramentricEnable_2 is set. The constructor leaves that flag false for
                        // Low, so PEQ2 is left out by default. The switch has no Ex case, so a
                        // non-LFE Ex band reports only its four band-level lines.
                        case Crossover.Bands.Low:
                            filterIndex = (int)LowFilterNum.LP;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_lpFreq, 2));
                            filterIndex = (int)LowFilterNum.PEQ1;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_peqFreq_1, 2));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Q, _peqQ_1.ToUnitLong(1));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _peqGain_1.ToUnitLong(1));
                            if (_paramentricEnable_2)
                            {
                                filterIndex = (int)LowFilterNum.PEQ2;
                                output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_peqFreq_2, 2));
                                output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Q, _peqQ_2.ToUnitLong(1));
                                output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _peqGain_2.ToUnitLong(1));
                            }
                            break;
                        // Mid writes LP (slot 6), HP (5), PEQ1 (7) and PEQ2 (15) unconditionally.
                        case Crossover.Bands.Mid:
                            filterIndex = (int)MidFilterNum.LP;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_lpFreq, 2));
                            filterIndex = (int)MidFilterNum.HP;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_hpFreq, 2));
                            filterIndex = (int)MidFilterNum.PEQ1;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_peqFreq_1, 2));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Q, _peqQ_1.ToUnitLong(1));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _peqGain_1.ToUnitLong(1));
                            filterIndex = (int)MidFilterNum.PEQ2;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_peqFreq_2, 2));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Q, _peqQ_2.ToUnitLong(1));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _peqGain_2.ToUnitLong(1));
                            break;
                        // High writes HP (0), PEQ1 (1) and PEQ2 (14), then PEQ3 (15) if enabled,
                        // then screen (3) and horn (2). Screen and horn emit only frequency and
                        // gain, never Q.
                        case Crossover.Bands.High:
                            filterIndex = (int)HighFilterNum.HP;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_hpFreq, 2));
                            filterIndex = (int)HighFilterNum.PEQ1;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_peqFreq_1, 2));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Q, _peqQ_1.ToUnitLong(1));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _peqGain_1.ToUnitLong(1));
                            filterIndex = (int)HighFilterNum.PEQ2;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_peqFreq_2, 2));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Q, _peqQ_2.ToUnitLong(1));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _peqGain_2.ToUnitLong(1));
                            if (_paramentricEnable_3)
                            {
                                filterIndex = (int)HighFilterNum.PEQ3;
                                output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_peqFreq_3, 2));
                                output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Q, _peqQ_3.ToUnitLong(1));
                                output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _peqGain_3.ToUnitLong(1));
                            }

                            filterIndex = (int)HighFilterNum.SCREEN;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_seqFreq, 2));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _seqGain.ToUnitLong(1));
                            filterIndex = (int)HighFilterNum.HORN;
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Freq, MyExtensions.ToUnitLong(_heqFreq, 2));
                            output += String.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", channelIndex, filterIndex, (int)FilterValueTypes.Gain, _heqGain.ToUnitLong(1));
                            break;
                    }
                }
                return output;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// With send = true, every stored value is written. With send = false, each value is
        /// queried and the reply is assigned through the property setter. A reply that differs from
        /// the stored value and is in range therefore also triggers the setter's own set command,
        /// while out-of-range replies are dropped. Any exception, such as a null _auditorium, is
        /// logged and ends the exchange at that point, leaving the earlier assignments in place.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            try
            {
                if (_bandActive)
                {
                    // On LFE only PEQ1 is exchanged, in the order gain, Q, frequency.
                    if (_channel == Channel.Channels.LFE)
                    {
                        this.PEQGain_1 =    this.BandFilterValue(BandParamTypes.PEQ1, FilterValueTypes.Gain, _peqGain_1,    send);
                        this.PEQQ_1 =       this.BandFilterValue(BandParamTypes.PEQ1, FilterValueTypes.Q, _peqQ_1,          send);
                        this.PEQFreq_1 =    (int)this.BandFilterValue(BandParamTypes.PEQ1, FilterValueTypes.Freq, _peqFreq_1,    send);                        
                    }
                    else
                    {
                        // Every filter is tried on every non-LFE band. Parameters the band lacks
                        // map to "-1" in GetFilterNumber, and BandFilterValue returns the current
                        // value for them, so the setter sees no change. The (int) casts truncate
                        // fractional frequency replies.
                        this.LPFreq =       (int)this.BandFilterValue(BandParamTypes.LP, FilterValueTypes.Freq, _lpFreq,    send);
                        this.HPFreq =       (int)this.BandFilterValue(BandParamTypes.HP, FilterValueTypes.Freq, _hpFreq,    send);

                        this.PEQFreq_1 =    (int)this.BandFilterValue(BandParamTypes.PEQ1, FilterValueTypes.Freq, _peqFreq_1,    send);
                        this.PEQFreq_2 =    (int)this.BandFilterValue(BandParamTypes.PEQ2, FilterValueTypes.Freq, _peqFreq_2,    send);
                        this.PEQFreq_3 =    (int)this.BandFilterValue(BandParamTypes.PEQ3, FilterValueTypes.Freq, _peqFreq_3,    send);

                        this.SEQFreq =      (int)this.BandFilterValue(BandParamTypes.SCREEN, FilterValueTypes.Freq, _seqFreq,    send);
                        this.HEQFreq =      (int)this.BandFilterValue(BandParamTypes.HORN, FilterValueTypes.Freq, _heqFreq,    send);
                
                        this.SEQGain =      this.BandFilterValue(BandParamTypes.SCREEN, FilterValueTypes.Gain, _seqGain,    send);
                        this.HEQGain =      this.BandFilterValue(BandParamTypes.HORN, FilterValueTypes.Gain, _heqGain,    send);

                        this.PEQQ_1 =       this.BandFilterValue(BandParamTypes.PEQ1, FilterValueTypes.Q, _peqQ_1,          send);
                        this.PEQQ_2 =       this.BandFilterValue(BandParamTypes.PEQ2, FilterValueTypes.Q, _peqQ_2,          send);
                        this.PEQQ_3 =       this.BandFilterValue(BandParamTypes.PEQ3, FilterValueTypes.Q, _peqQ_3,          send);

                        this.PEQGain_1 =    this.BandFilterValue(BandParamTypes.PEQ1, FilterValueTypes.Gain, _peqGain_1,    send);
                        this.PEQGain_2 =    this.BandFilterValue(BandParamTypes.PEQ2, FilterValueTypes.Gain, _peqGain_2,    send);
                        this.PEQGain_3 =    this.BandFilterValue(BandParamTypes.PEQ3, FilterValueTypes.Gain, _peqGain_3,    send);
                    }

                    // The band-level values are exchanged for every active band, LFE included,
                    // after the filter values.
                    this.Gain =         this.BandGainValue(send);
                    this.Delay =        this.BandDelayValue(send);
                    this.Mute =         this.BandMuteValue(send);
                    this.Invert =       this.BandInvertValue(send);
                }
            }
            catch (Exception ex) { JSDDataSource.Instance.LogException(ex); }
        }
        
        /// <summary>
        /// Maps a logical parameter to the slot number string for this band, or "-1" when the band
        /// has no such filter. Non-LFE examples: High + PEQ3 gives "15" and Mid + PEQ3 gives "-1".
        /// Ex falls into the Low branch for PEQ1 and PEQ2 and into the High branch for the
        /// band-level DELAY slot.
        /// </summary>
        private string GetFilterNumber(CrossoverBand.BandParamTypes parameterType)
        {
            int number = 0;

            if (_channel != Channel.Channels.LFE)
            {
                switch (parameterType)
                {
                    case CrossoverBand.BandParamTypes.LP:
                        {
                            if (_band == Crossover.Bands.Mid)
                            {
                                number = (int)CrossoverBand.MidFilterNum.LP;
                            }
                            else if (_band == Crossover.Bands.Low)
                            {
                                number = (int)CrossoverBand.LowFilterNum.LP;
                            }
                            else
                            {
                                number = -1;
                            }
                        }
                        break;
                    case CrossoverBand.BandParamTypes.HP:
                        {
                            if (_band == Crossover.Bands.High)
                            {
                                number = (int)CrossoverBand.HighFilterNum.HP;
                            }
                            else if (_band == Crossover.Bands.Mid)
                            {
                                number = (int)CrossoverBand.MidFilterNum.HP;
                            }
                            else
                            {
                                number = -1;
                            }
                        }
                        break;
                    case CrossoverBand.BandParamTypes.PEQ1:
                        {
                            if (_band == Crossover.Bands.High)
                            {
                                number = (int)CrossoverBand.HighFilterNum.PEQ1;
                            }
                            else if (_band == Crossover.Bands.Mid)
                            {
                                number = (int)CrossoverBand.MidFilterNum.PEQ1;
                            }
                            else
                            {
                                number = (int)CrossoverBand.LowFilterNum.PEQ1;
                            }
                        }
                        break;
                    case CrossoverBand.BandParamTypes.PEQ2:
                        {
                            if (_band == Crossover.Bands.High)
                            {
                                number = (int)CrossoverBand.HighFilterNum.PEQ2;
                            }
                            else if (_band == Crossover.Bands.Mid)
                            {
                                number = (int)CrossoverBand.MidFilterNum.PEQ2;
                            }
                            else
                            {
                                number = (int)CrossoverBand.LowFilterNum.PEQ2;
                            }
                        }
                        break;
                    case CrossoverBand.BandParamTypes.PEQ3:
                        {
                            if (_band == Crossover.Bands.High)
                            {
                                number = (int)CrossoverBand.HighFilterNum.PEQ3;
                            }
                            else
                            {
                                number = -1;
                            }
                        }
                        break;
                    case CrossoverBand.BandParamTypes.HORN:
                        {
                            if (_band == Crossover.Bands.High)
                            {
                                number = (int)CrossoverBand.HighFilterNum.HORN;
                            }
                            else
                            {
                                number = -1;
                            }
                        }
                        break;
                    case CrossoverBand.BandParamTypes.SCREEN:
                        {
                            if (_band == Crossover.Bands.High)
                            {
                                number = (int)CrossoverBand.HighFilterNum.SCREEN;
                            }
                            else
                            {
                                number = -1;
                            }
                        }
                        break;
                    // All band-level parameters share the band's DELAY slot: High and Ex use 4,
                    // Mid uses 8 and Low uses 11.
                    case CrossoverBand.BandParamTypes.GAIN:
                    case CrossoverBand.BandParamTypes.DELAY:
                    case CrossoverBand.BandParamTypes.INV:
                    case CrossoverBand.BandParamTypes.MUTE:
                        {
                            if (_band == Crossover.Bands.High || _band == Crossover.Bands.Ex)
                            {
                                number = (int)CrossoverBand.HighFilterNum.DELAY;
                            }
                            else if (_band == Crossover.Bands.Mid)
                            {
                                number = (int)CrossoverBand.MidFilterNum.DELAY;
                            }
                            else
                            {
                                number = (int)CrossoverBand.LowFilterNum.DELAY;
                            }
                        }
                        break;
                    default:
                        number = -1;
                        break;
                }
            }
            else // for LFE channel
            {
                // On LFE only PEQ1 and the band-level parameters have slots. LP is listed
                // explicitly, and HP, PEQ2, PEQ3, HORN and SCREEN reach default, so all of them
                // give "-1".
                switch (parameterType)
                {
                    case CrossoverBand.BandParamTypes.LP:
                        {
                            number = -1;
                        }
                        break;
                    // The per-band enums are reused here because their numbers equal the SW slots
                    // the report uses. High gives 10 (SW3), Mid gives 7 (SW2) and Low gives 1
                    // (SW1), so reads and writes address the same slots as the report.
                    case CrossoverBand.BandParamTypes.PEQ1:
                        {
                            if (_band == Crossover.Bands.Ex)
                            {
                                number = (int)CrossoverBand.SwFilterNum.SW4;
                            }
                            else if (_band == Crossover.Bands.High)
                            {
                                number = (int)CrossoverBand.LowFilterNum.PEQ1;
                            }
                            else if (_band == Crossover.Bands.Mid)
                            {
                                number = (int)CrossoverBand.MidFilterNum.PEQ1;
                            }
                            else
                            {
                                number = (int)CrossoverBand.HighFilterNum.PEQ1;
                            }
                        }
                        break;
                    case CrossoverBand.BandParamTypes.GAIN:
                    case CrossoverBand.BandParamTypes.DELAY:
                    case CrossoverBand.BandParamTypes.INV:
                    case CrossoverBand.BandParamTypes.MUTE:
                        {
                            // This follows the same scheme as PEQ1: High gives 11 (SW3DELAY), Mid
                            // gives 8 (SW2DELAY), Low gives 4 (SW1DELAY) and Ex gives 13.
                            if (_band == Crossover.Bands.Ex)
                            {
                                number = (int)CrossoverBand.SwFilterNum.SW4Delay;
                            }
                            else if (_band == Crossover.Bands.High)
                            {
                                number = (int)CrossoverBand.LowFilterNum.DELAY;
                            }
                            else if (_band == Crossover.Bands.Mid)
                            {
                                number = (int)CrossoverBand.MidFilterNum.DELAY;
                            }
                            else
                            {
                                number = (int)CrossoverBand.HighFilterNum.DELAY;
                            }
                        }
                        break;
                    default:
                        number = -1;
                        break;
                }
            }

            return number.ToString();
        }

        /// <summary>
        /// Returns the value-type column as a string: Freq "0", Gain "1", Q "2", Slope "3", and " "
        /// for anything else. These digits match the enum ordinals that the report uses.
        /// </summary>
        private string GetValueType(CrossoverBand.FilterValueTypes parameterType)
        {
            string number = "";
            switch (parameterType)
            {
                case CrossoverBand.FilterValueTypes.Freq:
                    number = "0";
                    break;
                case CrossoverBand.FilterValueTypes.Gain:
                    number = "1";
                    break;
                case CrossoverBand.FilterValueTypes.Q:
                    number = "2";
                    break;
                case CrossoverBand.FilterValueTypes.Slope:
                    number = "3";
                    break;
                default:
                    number = " ";
                    break;
            }

            return number;
        }

        /// <summary>
        /// This is a one-way set: the command is dispatched without waiting for a reply. Nothing is
        /// sent without an auditorium, while updates are deferred, while disconnected, or when the
        /// crossover is unavailable. The value is taken from the argument, so a setter must assign
        /// its field before calling.
        /// </summary>
        private void SendBandFilterValue(CrossoverBand.BandParamTypes bandParameterType, CrossoverBand.FilterValueTypes valueType, double setting)
        {
            if (_auditorium == null) return;

            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                string command = "";
                string channel = ((int)_channel).ToString();
                string filterNumber = this.GetFilterNumber(bandParameterType);
                string valueNumber = GetValueType(valueType);
                long unitValue = setting.ToUnitLong(2);

                // _crossoverAvail is checked after the strings are built. Its effect is the same
                // as the guard at the top of the other Send* methods.
                if( _crossoverAvail )
                {
                    command = "jsd100.sys.xo_filter" + "\t" + channel + "\t" + filterNumber + "\t" + valueNumber + "\t" + unitValue.ToString();

                    JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);

                }
            }
        }

        /// <summary>
        /// Reads _gain rather than taking an argument, so the Gain setter must store the new value
        /// first. Like the other Send* methods, it dispatches without waiting for a reply.
        /// </summary>
        private void SendBandGainValue()
        {
            if (_auditorium == null) return;

            if (_crossoverAvail && !_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                long unitValue = _gain.ToUnitLong(2);
                string command = string.Format("jsd100.sys.channel_xo_band_gain\t{0}\t{1}\t{2}", (int)_channel, _unitBandNumber, unitValue);
                JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);
            }
        }

        /// <summary>
        /// Sends a query (no value) when send is false, or a set carrying _gain when send is true,
        /// then waits for the response. Only a read that returns exactly one result line is parsed.
        /// A parse failure is logged and returns _gain, and every other outcome also returns _gain.
        /// Unlike SendBandGainValue, it checks neither _crossoverAvail, DeferUnitUpdate nor the
        /// connection state.
        /// </summary>
        public double BandGainValue(bool send)
        {
            string command = string.Format("jsd100.sys.channel_xo_band_gain\t{0}\t{1}",
                (int)_channel, _unitBandNumber);
            if (send)
            {
                long valueToSend = _gain.ToUnitLong(2);
                command += '\t' + valueToSend.ToString();
            }

            JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);

            long valueReceived;
            if (jsdc.WaitForResponse() && !send && jsdc.Result.Count == 1)
            {
                if (!long.TryParse(jsdc.Result[0].Trim(), out valueReceived))
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, jsdc.Result[0], jsdc.ToCommandString().TrimEnd('\r')));
                    return _gain;
                }
                // The reply is converted back with FromUnitLong, the counterpart of the ToUnitLong
                // used when sending.
                return valueReceived.FromUnitLong();
            }
            else
            {
                return _gain;
            }
        }

        /// <summary>
        /// Reads _delay, so the Delay setter must store the value before calling. It uses the same
        /// guards as SendBandGainValue.
        /// </summary>
        private void SendBandDelayValue()
        {
            if (_auditorium == null) return;

            if (_crossoverAvail && !_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                long unitValue = _delay.ToUnitLong(2);
                string command = string.Format("jsd100.sys.channel_xo_band_delay\t{0}\t{1}\t{2}", (int)_channel, _unitBandNumber, unitValue);
                JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);
            }
        }

        /// <summary>
        /// Delay counterpart of BandGainValue, with the same query/set choice and the same fallback
        /// to the stored _delay on a missing, multi-line or unparsable reply.
        /// </summary>
        public double BandDelayValue(bool send)
        {
            string command = string.Format("jsd100.sys.channel_xo_band_delay\t{0}\t{1}",
                (int)_channel, _unitBandNumber);
            if (send)
            {
                long valueToSend = _delay.ToUnitLong(2);
                command += '\t' + valueToSend.ToString();
            }

            JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);

            long valueReceived;
            if (jsdc.WaitForResponse() && !send && jsdc.Result.Count == 1)
            {
                if (!long.TryParse(jsdc.Result[0].Trim(), out valueReceived))
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, jsdc.Result[0], jsdc.ToCommandString().TrimEnd('\r')));
                    return _delay;
                }
                return valueReceived.FromUnitLong();
            }
            else
            {
                return _delay;
            }
        }

        /// <summary>
        /// Takes the mute state as an argument and writes "1" or "0". The Mute setter passes the
        /// just-stored _mute.
        /// </summary>
        public void SendBandMuteValue(bool setting)
        {
            if (_auditorium == null) return;

            if (_crossoverAvail && !_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                string command = string.Format("jsd100.sys.channel_xo_band_mute\t{0}\t{1}\t{2}", (int)_channel, _unitBandNumber, setting ? "1" : "0");
                JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);
            }
        }

        /// <summary>
        /// Reads _invert, so the Invert setter stores it first. The phase is sent as -1 when
        /// inverted and 1 otherwise.
        /// </summary>
        public void SendBandInvertValue()
        {
            if (_auditorium == null) return;

            if (_crossoverAvail && !_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                string command = string.Format("jsd100.sys.channel_xo_band_phase\t{0}\t{1}\t{2}", (int)_channel, _unitBandNumber, _invert ? "-1" : "1");
                JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);
            }
        }

        /// <summary>
        /// Returns the reading, or _mute when nothing was read, so the caller's Mute setter sees the
        /// change.
        /// </summary>
        public bool BandMuteValue(bool send)
        {
            string command = string.Format("jsd100.sys.channel_xo_band_mute\t{0}\t{1}",
                (int)_channel, _unitBandNumber);
            if (send)
            {
                string valueToSend = _mute.ToBoolString();
                command += '\t' + valueToSend;
            }

            JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);

            if (jsdc.WaitForResponse() && !send && jsdc.Result.Count == 1)
            {
                return MyExtensions.FromBoolString(jsdc.Result[0].Trim());
            }
            return _mute;
        }

        /// <summary>
        /// The query/set pattern matches BandGainValue, but the phase is sent as -1 or 1 instead of
        /// a unit value.
        /// </summary>
        public bool BandInvertValue(bool send)
        {
            string command = string.Format("jsd100.sys.channel_xo_band_phase\t{0}\t{1}",
                (int)_channel, _unitBandNumber);
            if (send)
            {
                long valueToSend = _invert ? -1 : 1;
                command += '\t' + valueToSend.ToString();
            }

            JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);

            long valueReceived;
            if (jsdc.WaitForResponse() && !send && jsdc.Result.Count == 1)
            {
                if (!long.TryParse(jsdc.Result[0].Trim(), out valueReceived))
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, jsdc.Result[0], jsdc.ToCommandString().TrimEnd('\r')));
                    return _invert;
                }
                // Only a reply of exactly -1 means inverted; 1, 0 and any other integer read as
                // not inverted.
                if (valueReceived != -1)
                    return false;
                else
                    return true;
            }
            else
            {
                return _invert;
            }
        }

        /// <summary>
        /// Performs one query or set for a filter value. Parameters the band does not have ("-1")
        /// send nothing and return currentValue. On read, a single-line reply is converted with
        /// FromUnitLong. Anything else returns currentValue unchanged.
        /// </summary>
        private double BandFilterValue(CrossoverBand.BandParamTypes bandParameterType,
            CrossoverBand.FilterValueTypes filterValueType, double currentValue, bool send)
        {        
            // A "-1" result skips the command entirely, so asking a band for a filter it lacks
            // costs no round trip.
            string filterNumber = this.GetFilterNumber(bandParameterType);

            if (filterNumber != "-1")
            {
                string valueNumber = GetValueType(filterValueType);
                string command = "jsd100.sys.xo_filter" + "\t" + ((int)_channel).ToString()
                    + "\t" + filterNumber + "\t" + valueNumber;

                // Without a value the command is a query; with one appended it becomes a set. A
                // set never parses the reply.
                if (send)
                {
                    long valueToSend = currentValue.ToUnitLong(2);
                    command += '\t' + valueToSend.ToString();
                }

                JSDCommand jsdc = new JSDCommand(_auditorium.Connection, command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdc);

                long value;
                // The !send test means a set returns currentValue even when a reply arrives, so
                // ExchangeDeviceParams' setters see no change and send nothing more.
                if (jsdc.WaitForResponse() && !send && jsdc.Result.Count == 1)
                {
                    if (!long.TryParse(jsdc.Result[0].Trim(), out value))
                    {
                        JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, jsdc.Result[0], jsdc.ToCommandString().TrimEnd('\r')));
                        return currentValue;
                    }
                    return value.FromUnitLong();
                }
            }
            return currentValue;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// This setter raises no change notification and sends nothing, unlike most setters in this
        /// class.
        /// </summary>
        public CrossoverCollection.CrossoverTypes CrossoverType
        {
            set
            {
                if (value != _crossoverType)
                {
                    _crossoverType = value;
                }
            }

            get { return _crossoverType; }

        }

        /// <summary>
        /// Toggling this sends no command. It only changes whether the report and
        /// ExchangeDeviceParams include the band.
        /// </summary>
        public bool BandActive
        {
            set
            {
                if (value != _bandActive)
                {
                    _bandActive = value;
                    this.RaisePropertyChanged("BandActive");
                }
            }

            get { return _bandActive; }
        }

        /// <summary>
        /// Turning this on does not resend stored values. It only lets later setter changes reach
        /// the connection.
        /// </summary>
        public bool CrossoverAvailable
        {
            set
            {
                if (value != _crossoverAvail)
                {
                    _crossoverAvail = value;
                    this.RaisePropertyChanged("CrossoverAvailable");
                }
            }

            get { return _crossoverAvail; }
        }

        /// <summary>
        /// The four ParametricEnable properties raise notifications but send nothing. Only _2 and
        /// _3 affect the report.
        /// </summary>
        public bool ParametricEnable_0
        {
            set
            {
                if (value != _paramentricEnable_0)
                {
                    _paramentricEnable_0 = value;
                    this.RaisePropertyChanged("ParametricEnable_0");
                }
            }

            get { return _paramentricEnable_0; }
        }

        public bool ParametricEnable_1
        {
            set
            {
                if (value != _paramentricEnable_1)
                {
                    _paramentricEnable_1 = value;
                    this.RaisePropertyChanged("ParametricEnable_1");
                }
            }

            get { return _paramentricEnable_1; }
        }

        public bool ParametricEnable_2
        {
            set
            {
                if (value != _paramentricEnable_2)
                {
                    _paramentricEnable_2 = value;
                    this.RaisePropertyChanged("ParametricEnable_2");
                }
            }

            get { return _paramentricEnable_2; }
        }

        public bool ParametricEnable_3
        {
            set
            {
                if (value != _paramentricEnable_3)
                {
                    _paramentricEnable_3 = value;
                    this.RaisePropertyChanged("ParametricEnable_3");
                }
            }

            get { return _paramentricEnable_3; }
        }

        /// <summary>
        /// These four enable properties have plain accessors with no notification and no effect on
        /// sends or range checks.
        /// </summary>
        public bool HPFreqEnable
        {
            get { return _hpFreqEnable; }
            set { _hpFreqEnable = value; }
        }

        public bool LPFreqEnable
        {
            get { return _lpFreqEnable; }
            set { _lpFreqEnable = value; }
        }

        public bool SEQFreqEnable
        {
            get { return _seqFreqEnable; }
            set { _seqFreqEnable = value; }
        }

        public bool HEQFreqEnable
        {
            get { return _heqFreqEnable; }
            set { _heqFreqEnable = value; }
        }

        /// <summary>
        /// Stored and notified only. No command carries this value.
        /// </summary>
        public double ChannelGain
        {
            set
            {
                if (value != _ChannelGain)
                {
                    _ChannelGain = value;
                    this.RaisePropertyChanged("ChannelGain");
                }
            }

            get { return _ChannelGain; }
        }

        /// <summary>
        /// The new value must differ from the stored one and lie within [HPFreqMin, HPFreqMax];
        /// otherwise it is dropped with no send and no notification. For example, on a non-LFE Mid
        /// band 1200 is ignored because the maximum is 1000. The field is stored first because
        /// SendBandFilterValue is given the stored field and sends its value.
        /// </summary>
        public int HPFreq
        {
            set
            {
                if (value != _hpFreq && value >= _hpFreqMin && value <= _hpFreqMax)
                {
                    _hpFreq = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.HP, FilterValueTypes.Freq, _hpFreq);

                    this.RaisePropertyChanged("HPFreq");
                }
            }

            get { return _hpFreq; }
        }

        /// <summary>
        /// The HP range is read-only from outside. It is fixed by the constructor's band and
        /// channel choice.
        /// </summary>
        public int HPFreqMax
        {
            get { return _hpFreqMax; }
        }

        public int HPFreqMin
        {
            get { return _hpFreqMin; }
        }

        /// <summary>
        /// Same rules as HPFreq. The LFE branches allow [20,160]; the other bands start at
        /// [200,4000].
        /// </summary>
        public int LPFreq
        {
            set
            {
                if (value != _lpFreq && value >= _lpFreqMin && value <= _lpFreqMax)
                {
                    _lpFreq = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.LP, FilterValueTypes.Freq, _lpFreq);

                    this.RaisePropertyChanged("LPFreq");
                }
            }

            get { return _lpFreq; }
        }

        public int LPFreqMax
        {
            get { return _lpFreqMax; }
        }

        public int LPFreqMin
        {
            get { return _lpFreqMin; }
        }

        /// <summary>
        /// Accepts values from -12 to 6. The send goes through SendBandGainValue, the band-level
        /// command addressed by _unitBandNumber, not through a filter slot.
        /// </summary>
        public double Gain
        {
            set
            {
                if (value != _gain && value >= _gainMin && value <= _gainMax)
                {
                    _gain = value;

                    // Send JSD 100 command.
                    this.SendBandGainValue();

                    this.RaisePropertyChanged("Gain");
                }
            }

            get { return _gain; }
        }

        public double GainMax
        {
            get { return _gainMax; }
        }

        public double GainMin
        {
            get { return _gainMin; }
        }

        /// <summary>
        /// Accepts values from 0 to 10. The delay command is addressed by _unitBandNumber.
        /// </summary>
        public double Delay
        {
            set
            {
                if (value != _delay && value >= _delayMin && value <= _delayMax)
                {
                    _delay = value;
                    
                    // Send JSD 100 command.
                    this.SendBandDelayValue();

                    this.RaisePropertyChanged("Delay");
                }
            }

            get { return _delay; }
        }

        public double DelayMax
        {
            get { return _delayMax; }
        }

        public double DelayMin
        {
            get { return _delayMin; }
        }

        /// <summary>
        /// Accepts values from 1000 to 15000. It maps to the SCREEN slot, which exists only on the
        /// non-LFE High band.
        /// </summary>
        public int SEQFreq
        {
            set
            {
                if (value != _seqFreq && value >= _seqFreqMin && value <= _seqFreqMax)
                {
                    _seqFreq = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.SCREEN, FilterValueTypes.Freq, _seqFreq);

                    this.RaisePropertyChanged("SEQFreq");
                }
            }

            get { return _seqFreq; }
        }

        public int SeqFreqMax
        {
            get { return _seqFreqMax; }
        }

        public int SeqFreqMin
        {
            get { return _seqFreqMin; }
        }

        /// <summary>
        /// The 0–6 range means a negative screen gain is always ignored.
        /// </summary>
        public double SEQGain
        {
            set
            {
                if (value != _seqGain && value >= _seqGainMin && value <= _seqGainMax)
                {
                    _seqGain = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.SCREEN, FilterValueTypes.Gain, _seqGain);

                    this.RaisePropertyChanged("SEQGain");
                }
            }

            get { return _seqGain; }
        }

        public double SEQGainMax
        {
            get { return _seqGainMax; }
        }

        public double SEQGainMin
        {
            get { return _seqGainMin; }
        }

        /// <summary>
        /// Accepts values from 1000 to 15000. It maps to the HORN slot (2) on the non-LFE High
        /// band.
        /// </summary>
        public int HEQFreq
        {
            set
            {
                if (value != _heqFreq && value >= _heqFreqMin && value <= _heqFreqMax)
                {
                    _heqFreq = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.HORN, FilterValueTypes.Freq, _heqFreq);

                    this.RaisePropertyChanged("HEQFreq");
                }
            }

            get { return _heqFreq; }
        }

        public int HEQFreqMax
        {
            get { return _heqFreqMax; }
        }

        public int HEQFreqMin
        {
            get { return _heqFreqMin; }
        }

        /// <summary>
        /// Like SEQGain, only values from 0 to 6 are accepted.
        /// </summary>
        public double HEQGain
        {
            set
            {
                if (value != _heqGain && value >= _heqGainMin && value <= _heqGainMax)
                {
                    _heqGain = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.HORN, FilterValueTypes.Gain, _heqGain);

                    this.RaisePropertyChanged("HEQGain");
                }
            }

            get { return _heqGain; }
        }

        public double HEQGainMax
        {
            get { return _heqGainMax; }
        }

        public double HEQGainMin
        {
            get { return _heqGainMin; }
        }

        /// <summary>
        /// The range depends on band and channel. For example, non-LFE Low accepts [20,800], LFE
        /// Low [20,120], Mid [100,4000] and High [300,20000].
        /// </summary>
        public int PEQFreq_1
        {
            set
            {
                if (value != _peqFreq_1 && value >= _peqFreqMin_1 && value <= _peqFreqMax_1)
                {
                    _peqFreq_1 = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.PEQ1, FilterValueTypes.Freq, _peqFreq_1);

                    this.RaisePropertyChanged("PEQFreq_1");
                }
            }

            get { return _peqFreq_1; }
        }

        public int PEQFreqMax_1
        {
            get { return _peqFreqMax_1; }
        }

        public int PEQFreqMin_1
        {
            get { return _peqFreqMin_1; }
        }

        /// <summary>
        /// Accepts values from 0.5 to 10 on every band; the comparisons are exact double
        /// comparisons.
        /// </summary>
        public double PEQQ_1
        {
            set
            {
                if (value != _peqQ_1 && value >= _peqQMin_1 && value <= _peqQMax_1)
                {
                    _peqQ_1 = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.PEQ1, FilterValueTypes.Q, _peqQ_1);

                    this.RaisePropertyChanged("PEQQ_1");
                }
            }

            get { return _peqQ_1; }
        }

        public double PEQQMax_1
        {
            get { return _peqQMax_1; }
        }

        public double PEQQMin_1
        {
            get { return _peqQMin_1; }
        }

        /// <summary>
        /// Accepts values from -12 to 6. On LFE this is the only gain sent through a filter slot.
        /// </summary>
        public double PEQGain_1
        {
            set
            {
                if (value != _peqGain_1 && value >= _peqGainMin_1 && value <= _peqGainMax_1)
                {
                    _peqGain_1 = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.PEQ1, FilterValueTypes.Gain, _peqGain_1);

                    this.RaisePropertyChanged("PEQGain_1");
                }
            }

            get { return _peqGain_1; }
        }

        public double PEQGainMax_1
        {
            get { return _peqGainMax_1; }
        }

        public double PEQGainMin_1
        {
            get { return _peqGainMin_1; }
        }

        /// <summary>
        /// The constructor sets [25,800] for Low/Ex and [100,4000] for non-LFE Mid. All other bands
        /// keep the generic [300,20000].
        /// </summary>
        public int PEQFreq_2
        {
            set
            {
                if (value != _peqFreq_2 && value >= _peqFreqMin_2 && value <= _peqFreqMax_2)
                {
                    _peqFreq_2 = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.PEQ2, FilterValueTypes.Freq, _peqFreq_2);

                    this.RaisePropertyChanged("PEQFreq_2");
                }
            }

            get { return _peqFreq_2; }
        }

        public int PEQFreqMax_2
        {
            get { return _peqFreqMax_2; }
        }

        public int PEQFreqMin_2
        {
            get { return _peqFreqMin_2; }
        }

        public double PEQQ_2
        {
            set
            {
                if (value != _peqQ_2 && value >= _peqQMin_2 && value <= _peqQMax_2)
                {
                    _peqQ_2 = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.PEQ2, FilterValueTypes.Q, _peqQ_2);

                    this.RaisePropertyChanged("PEQQ_2");
                }
            }

            get { return _peqQ_2; }
        }

        public double PEQQMax_2
        {
            get { return _peqQMax_2; }
        }

        public double PEQQMin_2
        {
            get { return _peqQMin_2; }
        }

        public double PEQGain_2
        {
            set
            {
                if (value != _peqGain_2 && value >= _peqGainMin_2 && value <= _peqGainMax_2)
                {
                    _peqGain_2 = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.PEQ2, FilterValueTypes.Gain, _peqGain_2);

                    this.RaisePropertyChanged("PEQGain_2");
                }
            }

            get { return _peqGain_2; }
        }

        public double PEQGainMax_2
        {
            get { return _peqGainMax_2; }
        }

        public double PEQGainMin_2
        {
            get { return _peqGainMin_2; }
        }

        /// <summary>
        /// PEQ3 is reported only for the High band, and only when ParametricEnable_3 is true.
        /// </summary>
        public int PEQFreq_3
        {
            set
            {
                if (value != _peqFreq_3 && value >= _peqFreqMin_3 && value <= _peqFreqMax_3)
                {
                    _peqFreq_3 = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.PEQ3, FilterValueTypes.Freq, _peqFreq_3);

                    this.RaisePropertyChanged("PEQFreq_3");
                }
            }

            get { return _peqFreq_3; }
        }

        public int PEQFreqMax_3
        {
            get { return _peqFreqMax_3; }
        }

        public int PEQFreqMin_3
        {
            get { return _peqFreqMin_3; }
        }

        public double PEQQ_3
        {
            set
            {
                if (value != _peqQ_3 && value >= _peqQMin_3 && value <= _peqQMax_3)
                {
                    _peqQ_3 = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.PEQ3, FilterValueTypes.Q, _peqQ_3);

                    this.RaisePropertyChanged("PEQQ_3");
                }
            }

            get { return _peqQ_3; }
        }

        public double PEQQMax_3
        {
            get { return _peqQMax_3; }
        }

        public double PEQQMin_3
        {
            get { return _peqQMin_3; }
        }

        public double PEQGain_3
        {
            set
            {
                if (value != _peqGain_3 && value >= _peqGainMin_3 && value <= _peqGainMax_3)
                {
                    _peqGain_3 = value;

                    // Send JSD 100 command.
                    this.SendBandFilterValue(BandParamTypes.PEQ3, FilterValueTypes.Gain, _peqGain_3);

                    this.RaisePropertyChanged("PEQGain_3");
                }
            }

            get { return _peqGain_3; }
        }

        public double PEQGainMax_3
        {
            get { return _peqGainMax_3; }
        }

        public double PEQGainMin_3
        {
            get { return _peqGainMin_3; }
        }

        /// <summary>
        /// Mute has no range; any change is stored, sent as "1" or "0", and notified.
        /// </summary>
        public bool Mute
        {
            set
            {
                if (value != _mute)
                {
                    _mute = value;

                    // Send JSD 100 command.
                    this.SendBandMuteValue(_mute);

                    this.RaisePropertyChanged("Mute");
                }
            }

            get { return _mute; }
        }

        /// <summary>
        /// Any change is stored, sent as a phase of -1 or 1, and notified.
        /// </summary>
        public bool Invert
        {
            set
            {
                if (value != _invert)
                {
                    _invert = value;

                    // Send JSD 100 command.
                    this.SendBandInvertValue();

                    this.RaisePropertyChanged("Invert");
                }
            }

            get { return _invert; }
        }

        /// <summary>
        /// Set once in the constructor from the band-name tables; it is serialized with the band.
        /// </summary>
        public string BandName
        {
            get { return _bandName; }
        }

        public Crossover.Bands Band
        {
            get { return _band; }
        }

        public Channel.Channels CrossoverChannel
        {
            get { return _channel; }
        }

        #endregion Properties
    }
}
