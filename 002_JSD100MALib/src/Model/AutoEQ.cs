/*
 * Drives an automatic equalisation of one channel: a worker thread plays pink noise through it and
 * reads the analyser (RTA) and microphone SPL. It then steps the main fader, channel gain, RTA
 * offset and EQ bands until the response fits the curve limits. AutoEqStart prepares the unit and
 * fields on the caller's thread, then starts AutoEqThread, whose state machine runs one pass about
 * every 100 ms. All unit, channel and EQ access goes through SyncContext.Send, so the worker
 * blocks on each step. The loop ends only when AutoEqStop signals, and DestEqSet must be set
 * before AutoEqStart because it picks both the edited and the saved EQ set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;

namespace JSD100MALib.Model
{
    /// <summary>
    /// Holds one run's parameters, measurement state and thread handles for a single auditorium.
    /// Fields set by AutoEqStart on the caller's thread are read afterwards by the worker thread.
    /// </summary>
    public class AutoEQ
    {
        #region defines

        /// <summary>
        /// Listed in the order a full run passes through them. Smooth is entered only when
        /// smoothing is enabled and OffSetBands only when band offsetting is enabled. A failed
        /// check in Initialize, Fader, SPL or FinalSPL jumps to Exit.
        /// </summary>
        public enum AutoEQStates
        {
            Initialize,
            Fader,
            SPL,
            Normalize,
            Execute,
            Smooth,
            OffSetBands,
            FinalSPL,
            Exit
        }

        /// <summary>
        /// Thirty one-third-octave positions from 25 Hz to 20 kHz. The values are the indices into
        /// _micResp and _NormalizeData, and BandFreqToBandIndex returns them as ints.
        /// </summary>
        public enum Bands
        {
            Band25 = 0,
            Band31,
            Band40,
            Band50,
            Band63,
            Band80,
            Band100,
            Band125,
            Band160,
            Band200,
            Band250,
            Band315,
            Band400,
            Band500,
            Band630,
            Band800,
            Band1000,
            Band1250,
            Band1600,
            Band2000,
            Band2500,
            Band3150,
            Band4000,
            Band5000,
            Band6300,
            Band8000,
            Band10000,
            Band12500,
            Band16000,
            Band20000,
            /// <summary>
            /// Not a band: its value, 30, is the count used to size the per-band lists.
            /// </summary>
            NumBands
        }

        /// <summary>
        /// EQ_SPL targets _eqSpl while measuring; Final_SPL targets the stage or surround level
        /// that setAuditoriumSpl picks by channel.
        /// </summary>
        public enum SPLModes
        {
            EQ_SPL,
            Final_SPL
        }

        #endregion

        #region variables

        /// <summary>
        /// Length in ms of one state-machine pass (the end-event wait), the step added to the pass
        /// counter, and the mutex timeout in AutoEqStart.
        /// </summary>
        private const int threadWait = 100;
        /// <summary>
        /// Delay in ms in the Exit state before AutoEqRun is cleared; also the status-message
        /// duration.
        /// </summary>
        private const int exitWait = 3000;
        /// <summary>
        /// Minimum ms between level adjustments in Fader, SPL, Smooth and FinalSPL, and the join
        /// timeout in AutoEqStop.
        /// </summary>
        private const int splWait = 500;
        /// <summary>
        /// Gap in dB between target and measured SPL above which setAuditoriumSpl takes the coarse
        /// 1 dB step in EQ_SPL mode instead of 0.5 dB.
        /// </summary>
        private const double splFineAdj = 5;
        /// <summary>
        /// Once channel gain has risen this many dB since the last checkpoint, SPL must have risen
        /// at least minSplChange dB or the run aborts. For example, gain going from -20 to -10
        /// while SPL goes from 60 to 60.5 aborts.
        /// </summary>
        private const double ChannelGainChange = 10;
        private const double minSplChange = 1;

        private Auditorium _auditorium;
        private Channel _channel;
        private EQ _eq;
        /// <summary>
        /// Index of the EQ set that is edited and saved; AutoEqStart casts it to EQ.EQSetType.
        /// </summary>
        private int _destEqSet;
        /// <summary>
        /// Channel id copied in AutoEqStart and used to pick the final SPL target.
        /// </summary>
        private Channel.Channels _channelId;

        private Thread _autoEqThread;
        /// <summary>
        /// Held by the worker thread for its whole run, so AutoEqStart cannot start a second worker
        /// while one is active.
        /// </summary>
        private Mutex _autoEqMutex;
        /// <summary>
        /// Set by the worker as soon as it runs, telling AutoEqStart it may release the mutex.
        /// </summary>
        private AutoResetEvent _autoEqStart;
        /// <summary>
        /// Signalled by AutoEqStop. The worker tests it once per pass and leaves its loop when it
        /// is set.
        /// </summary>
        private AutoResetEvent _autoEqEnd;
        private AutoEQStates _autoEQState;

        /// <summary>
        /// Pass counter shared by the states. Most transitions reset it, and setFaderLevel,
        /// setAuditoriumSpl, UpdateNormalizeData and updateEQs each advance it in their own way.
        /// </summary>
        private int _sampleCount;

        /// <summary>
        /// Current RTA data offset, moved in 0.1 dB steps by setRtaOffset.
        /// </summary>
        private double _rtaDataOffset = 0;
        /// <summary>
        /// Raised by 0.5 dB with each Final_SPL gain step and written to RTACurveOffset.
        /// </summary>
        private double _rtaXcurveOffset = 0;
        private long _rtaDecay = 120;

        /// <summary>
        /// Read from Completion/OffsetEQBands. When true, OffsetEqBands runs once before FinalSPL.
        /// </summary>
        private bool _offsetEqBands = false;

        private string _micManufacture;
        private string _micName;
        /// <summary>
        /// Thirty per-band microphone response values, filled by MicLibReadFile and handed out
        /// through MicResp.
        /// </summary>
        private List<double> _micResp;

        /// <summary>
        /// Initialize settling time in ms (INI seconds × 1000). For example, 5 s becomes 5000 ms,
        /// about 50 passes.
        /// </summary>
        private double _initSettling;
        /// <summary>
        /// Gain written to the selected channel. After AutoEqStart sets it, setAuditoriumSpl only
        /// ever raises it.
        /// </summary>
        private double _channelGain;
        /// <summary>
        /// Main fader level at which the Fader state stops raising the fader.
        /// </summary>
        private double _faderLevel;
        /// <summary>
        /// Highest background SPL accepted before the generated noise is unmuted.
        /// </summary>
        private double _quietLevel;
        /// <summary>
        /// SPL target of the SPL state and the ceiling checked by the Fader state.
        /// </summary>
        private double _eqSpl;
        /// <summary>
        /// Gain and SPL at the last checkpoint, each stored plus 100; the offset cancels in the
        /// differences setAuditoriumSpl takes.
        /// </summary>
        private double _lastChannelGain;
        private double _lastSpl;

        /// <summary>
        /// One entry per band. UpdateEnable says whether the band may be adjusted, and entries 1
        /// and 29 also act as the bass and treble shelf switches. SampleStatus says whether the
        /// band counts in the normalise average, and Value holds the last level read.
        /// </summary>
        private List<AutoEQData> _NormalizeData;

        /// <summary>
        /// Final SPL target for the Left, Right and Center channels; _surroundSpl below serves the
        /// surround and height channels.
        /// </summary>
        private double _stageSpl;
        private double _surroundSpl;

        /// <summary>
        /// Band indices that bound the bass and treble shelf scans in updateEQs;
        /// AutoEQParamReadFile replaces them from frequencies.
        /// </summary>
        private int _bassCutOff = 5;
        private int _trebleCutOff = 20;

        /// <summary>
        /// Offsets in dB from the reference level within which a band still counts in the average.
        /// Their difference is the width of the sliding window in UpdateNormalizeData.
        /// </summary>
        private double _normMinLimit;
        private double _normMaxLimit;
        /// <summary>
        /// Number of RTA sampling passes in the Normalize state.
        /// </summary>
        private int _normSamples;
        /// <summary>
        /// Wait in ms between Normalize passes.
        /// </summary>
        private double _normSettling;
        /// <summary>
        /// Mean of the bands still counted, computed by NormalizeDataAverage; setRtaOffset drives
        /// it into -1..1 dB.
        /// </summary>
        private double _normAverage;

        /// <summary>
        /// Range that each EQ band value is checked against before it is stepped.
        /// </summary>
        private double _eqMaximum = 6;
        private double _eqMinimum = -6;
        /// <summary>
        /// Pass count after which updateEQs forces both shelves off and starts testing the other
        /// bands for settling.
        /// </summary>
        private int _completionCount = 15;
        /// <summary>
        /// Window, relative to a band's previous value, inside which the band counts as settled.
        /// </summary>
        private double _completionMax = 0.8;
        private double _completionMin = -0.8;
        private bool _runSmoothing;
        /// <summary>
        /// Difference in dB between neighbouring EQ bands at which EQSmoothing replaces the middle
        /// one.
        /// </summary>
        private double _smoothingThreshold;
        /// <summary>
        /// When true as the worker loop ends, the edited EQ set is saved.
        /// </summary>
        private bool _AutoEQComplete;
        /// <summary>
        /// Each band's EQ value from the previous updateEQs pass, used for the settling test. It is
        /// sized once, from the EQ selected at construction.
        /// </summary>
        private List<double> _eqBands;

        /// <summary>
        /// CSV log path for the run, built in AutoEqStart.
        /// </summary>
        private string _fileName;
		/// <summary>
		/// The root is joined to the host and channel name with no separator, so log files sit in
		/// the JSD-100MA folder with names starting "RtaData".
		/// </summary>
		private string _fileRootName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + 
                                        @"\USL\JSD-100MA\RtaData";

		/// <summary>
		/// Parameter file read by AutoEQParamReadFile at the start of each real run.
		/// </summary>
		private string _ParamfileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) +
                                        @"\USL\JSD-100MA\AutoEQ.ini";

        #endregion

        #region constructor

        /// <summary>
        /// Sets defaults for the fields the INI file later overrides, builds the per-band lists and
        /// sizes _eqBands from the EQ selected now. The INI file is read only in AutoEqStart, not
        /// here.
        /// </summary>
        public AutoEQ( Auditorium auditorium )
        {
            _auditorium = auditorium;
            _autoEQState = AutoEQStates.Initialize;


            _channelGain = 0;
            _faderLevel = 5;
            _quietLevel = 50;
            _eqSpl = 70;
            _stageSpl = 73;
            _surroundSpl = 70;
            _rtaDataOffset = 0;
            _rtaDecay = 120;

            CreateMicResp();
            CreateNormalizeDataList();

            _completionCount = 15;
            _completionMax = 0.8;
            _completionMin = -0.8;
            _runSmoothing = true;
            _smoothingThreshold = 4;
            _AutoEQComplete = false;

            // AutoEqStart looks the EQ object up again; this one only fixes the length of
            // _eqBands.
            _eq = _auditorium.Config.SelectedEQ;
            _eqBands = new List<double>();
            for (int bandNum = 0; bandNum < _eq.Bands.Count; bandNum++)
            {
                _eqBands.Add(0);
            }
        }
        #endregion

        #region file io

        /// <summary>
        /// Fills one zero per Bands value so MicLibReadFile can assign by index.
        /// </summary>
        private void CreateMicResp()
        {
            _micResp = new List<double>();

            for (int bandNum = 0; bandNum < (int)Bands.NumBands; bandNum++)
            {
                _micResp.Add(0);
            }
        }

        /// <summary>
        /// Builds 30 entries, all adjustable except 0, 1, 28 and 29, so the bass and treble shelves
        /// (1 and 29) stay off until the INI file enables them.
        /// </summary>
        private void CreateNormalizeDataList()
        {
            _NormalizeData = new List<AutoEQData>();

            for (int bandNum = 0; bandNum < (int)Bands.NumBands; bandNum++)
            {
                AutoEQData band = new AutoEQData();

                band.UpdateEnable = true;
                _NormalizeData.Add(band);
            }
            _NormalizeData[0].UpdateEnable = false;
            _NormalizeData[1].UpdateEnable = false;
            _NormalizeData[28].UpdateEnable = false;
            _NormalizeData[29].UpdateEnable = false;
        }

        /// <summary>
        /// Loads the run parameters from AutoEQ.ini, converting settling times from seconds to ms.
        /// For several keys a read value of 0 is replaced by a default: channel gain -20, fader 2,
        /// EQ SPL 80, stage and surround SPL 80, smoothing threshold 4, and cutoffs of 100 Hz and
        /// 8000 Hz. As a result, 0 itself cannot be configured for those keys.
        /// </summary>
        private void AutoEQParamReadFile()
        {
            IniParser inifile = new IniParser(_ParamfileName);

            _initSettling = inifile.GetDoubleSetting("Initialize", "Settling") * 1000;
            _quietLevel = inifile.GetDoubleSetting("Initialize", "QuietLevel");
            _channelGain = inifile.GetDoubleSetting("Initialize", "ChannelGain");
            if (_channelGain == 0)
            {
                _channelGain = -20;
            }

            _faderLevel = inifile.GetDoubleSetting("Initialize", "Fader");
            if (_faderLevel == 0)
            {
                _faderLevel = 2;
            }
            _eqSpl = inifile.GetDoubleSetting("Initialize", "EQSPL");
            if (_eqSpl == 0)
            {
                _eqSpl = 80;
            }
            // Decay is taken as read, with no fallback.
            _rtaDecay = inifile.GetIntSetting("Initialize", "Decay");

            _stageSpl = inifile.GetDoubleSetting("Normalize", "StageSPL");
            if (_stageSpl == 0)
            {
                _stageSpl = 80;
            }
            _surroundSpl = inifile.GetDoubleSetting("Normalize", "SurroundSPL");
            if (_surroundSpl == 0)
            {
                _surroundSpl = 80;
            }
            _normMinLimit = inifile.GetDoubleSetting("Normalize", "Minimum");
            _normMaxLimit = inifile.GetDoubleSetting("Normalize", "Maximum");
            // An empty or reversed window would never slide in UpdateNormalizeData; it falls back
            // to ±3 dB.
            if (_normMinLimit >= _normMaxLimit)
            {
                _normMaxLimit = 3;
                _normMinLimit = -3;
            }
            _normSamples = inifile.GetIntSetting("Normalize", "Samples");
            _normSettling = inifile.GetDoubleSetting("Normalize", "Settling") * 1000;


            // Completion values are taken as read, with no fallback; a count of 0 makes updateEQs
            // drop the shelves and test settling from its first pass.
            _completionCount = inifile.GetIntSetting("Completion", "Count");
            _completionMax = inifile.GetDoubleSetting("Completion", "Max");
            _completionMin = inifile.GetDoubleSetting("Completion", "Min");

            // Any non-zero integer enables smoothing.
            _runSmoothing = Convert.ToBoolean(inifile.GetIntSetting("Smoothing", "Enable"));
            _smoothingThreshold = inifile.GetDoubleSetting("Smoothing", "Threshold");
            if (_smoothingThreshold == 0)
            {
                _smoothingThreshold = 4;
            }

            _eqMaximum = inifile.GetDoubleSetting("EQBandRange", "EQMaximumDB");
            _eqMinimum = inifile.GetDoubleSetting("EQBandRange", "EQMinimumDB");

            // A reversed or empty EQ range falls back to ±6 dB.
            if (_eqMinimum >= _eqMaximum )
            {
                _eqMaximum = 6;
                _eqMinimum = -6;
            }

            // If parsing fails, bands set before the failing key keep their new flags. The rest,
            // and _offsetEqBands, keep their previous values, and only a log message is written.
            try
            {
                // Entry 0 is never enabled. Entry 1 comes from key Bass and entry 29 from key
                // Treble, and updateEQs uses those two as the shelf switches.
                _NormalizeData[0].UpdateEnable = false;
                _NormalizeData[1].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Bass"));
                _NormalizeData[2].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band40"));
                _NormalizeData[3].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band50"));
                _NormalizeData[4].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band63"));
                _NormalizeData[5].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band80"));
                _NormalizeData[6].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band100"));
                _NormalizeData[7].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band125"));
                _NormalizeData[8].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band160"));
                _NormalizeData[9].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band200"));
                _NormalizeData[10].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band250"));
                _NormalizeData[11].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band315"));
                _NormalizeData[12].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band400"));
                _NormalizeData[13].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band500"));
                _NormalizeData[14].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band630"));
                _NormalizeData[15].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band800"));
                _NormalizeData[16].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band1000"));
                _NormalizeData[17].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band1250"));
                _NormalizeData[18].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band1600"));
                _NormalizeData[19].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band2000"));
                _NormalizeData[20].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band2500"));
                _NormalizeData[21].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band3150"));
                _NormalizeData[22].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band4000"));
                _NormalizeData[23].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band5000"));
                _NormalizeData[24].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band6300"));
                _NormalizeData[25].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band8000"));
                _NormalizeData[26].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band10000"));
                _NormalizeData[27].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band12500"));
                _NormalizeData[28].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Band16000"));
                _NormalizeData[29].UpdateEnable = Convert.ToBoolean(inifile.GetIntSetting("BandsToEQ", "Treble"));
                _offsetEqBands = Convert.ToBoolean(inifile.GetIntSetting("Completion", "OffsetEQBands"));
            }
            catch (Exception)
            {
                JSDDataSource.Instance.LogSystemMessage("Auto EQ Ini file parse error, bands enable.");
            }

            // Cutoffs are frequencies in Hz mapped to band indices; the defaults 100 and 8000 give
            // indices 6 and 25.
            int cutOffFreq = inifile.GetIntSetting("BassTrebleRange", "Bass");
            if (cutOffFreq == 0)
            {
                cutOffFreq = 100;
            }
            _bassCutOff = BandFreqToBandIndex(cutOffFreq);
            cutOffFreq = inifile.GetIntSetting("BassTrebleRange", "Treble");
            if (cutOffFreq == 0)
            {
                cutOffFreq = 8000;
            }
            _trebleCutOff = BandFreqToBandIndex(cutOffFreq);
        }

        /// <summary>
        /// Reads a microphone description file: model names, MicGain and MicOffset (written
        /// straight to the unit control), and 30 response values in Bands order.
        /// </summary>
        public void MicLibReadFile(string fname)
        {
            IniParser inifile = new IniParser(fname);

            _micManufacture = inifile.GetSetting("Model", "Manufacture");
            _micName = inifile.GetSetting("Model", "Name");

            _auditorium.UnitControl.MicGain = inifile.GetDoubleSetting("SPL", "MicGain");
            _auditorium.UnitControl.MicOffset = inifile.GetDoubleSetting("SPL", "MicOffset");

            _micResp[0]  = inifile.GetDoubleSetting("Response", "Band25");
            _micResp[1]  = inifile.GetDoubleSetting("Response", "Band31");
            _micResp[2]  = inifile.GetDoubleSetting("Response", "Band40");
            _micResp[3]  = inifile.GetDoubleSetting("Response", "Band50");
            _micResp[4]  = inifile.GetDoubleSetting("Response", "Band63");
            _micResp[5]  = inifile.GetDoubleSetting("Response", "Band80");
            _micResp[6]  = inifile.GetDoubleSetting("Response", "Band100");
            _micResp[7]  = inifile.GetDoubleSetting("Response", "Band125");
            _micResp[8]  = inifile.GetDoubleSetting("Response", "Band160");
            _micResp[9]  = inifile.GetDoubleSetting("Response", "Band200");
            _micResp[10] = inifile.GetDoubleSetting("Response", "Band250");
            _micResp[11] = inifile.GetDoubleSetting("Response", "Band315");
            _micResp[12] = inifile.GetDoubleSetting("Response", "Band400");
            _micResp[13] = inifile.GetDoubleSetting("Response", "Band500");
            _micResp[14] = inifile.GetDoubleSetting("Response", "Band630");
            _micResp[15] = inifile.GetDoubleSetting("Response", "Band800");
            _micResp[16] = inifile.GetDoubleSetting("Response", "Band1000");
            _micResp[17] = inifile.GetDoubleSetting("Response", "Band1250");
            _micResp[18] = inifile.GetDoubleSetting("Response", "Band1600");
            _micResp[19] = inifile.GetDoubleSetting("Response", "Band2000");
            _micResp[20] = inifile.GetDoubleSetting("Response", "Band2500");
            _micResp[21] = inifile.GetDoubleSetting("Response", "Band3150");
            _micResp[22] = inifile.GetDoubleSetting("Response", "Band4000");
            _micResp[23] = inifile.GetDoubleSetting("Response", "Band5000");
            _micResp[24] = inifile.GetDoubleSetting("Response", "Band6300");
            _micResp[25] = inifile.GetDoubleSetting("Response", "Band8000");
            _micResp[26] = inifile.GetDoubleSetting("Response", "Band10000");
            _micResp[27] = inifile.GetDoubleSetting("Response", "Band12500");
            _micResp[28] = inifile.GetDoubleSetting("Response", "Band16000");
            _micResp[29] = inifile.GetDoubleSetting("Response", "Band20000");
        }

        /// <summary>
        /// Writes the current MicGain with one decimal using "N1" in the current culture, so 12.34
        /// becomes "12.3". An existing file only has its MicGain key updated; otherwise a new file
        /// gets default model entries and a flat response of 0.0 for every band.
        /// </summary>
        public  void WriteMicCalFile(string fileName)
        {
            string sMicGain;

            Double micGain = _auditorium.UnitControl.MicGain;
            sMicGain = micGain.ToString("N1");

            IniParser inifile = new IniParser(fileName);

            if ( System.IO.File.Exists(fileName) )
            {
                inifile.AddSetting("SPL", "MicGain", sMicGain );
                inifile.SaveSettings();
                return;
            }

            inifile.AddSetting("SPL", "MicGain", sMicGain );
            inifile.AddSetting("Model", "Manufacture", "TORNEVIO");
            inifile.AddSetting("Model", "Name", "ULTRA");

            inifile.AddSetting("Response", "Band25",    "0.0");
            inifile.AddSetting("Response", "Band31",    "0.0");
            inifile.AddSetting("Response", "Band40",    "0.0");
            inifile.AddSetting("Response", "Band50",    "0.0");
            inifile.AddSetting("Response", "Band63",    "0.0");
            inifile.AddSetting("Response", "Band80",    "0.0");
            inifile.AddSetting("Response", "Band100",   "0.0");
            inifile.AddSetting("Response", "Band125",   "0.0");
            inifile.AddSetting("Response", "Band160",   "0.0");
            inifile.AddSetting("Response", "Band200",   "0.0");
            inifile.AddSetting("Response", "Band250",   "0.0");
            inifile.AddSetting("Response", "Band315",   "0.0");
            inifile.AddSetting("Response", "Band400",   "0.0");
            inifile.AddSetting("Response", "Band500",   "0.0");
            inifile.AddSetting("Response", "Band630",   "0.0");
            inifile.AddSetting("Response", "Band800",   "0.0");
            inifile.AddSetting("Response", "Band1000",  "0.0");
            inifile.AddSetting("Response", "Band1250",  "0.0");
            inifile.AddSetting("Response", "Band1600",  "0.0");
            inifile.AddSetting("Response", "Band2000",  "0.0");
            inifile.AddSetting("Response", "Band2500",  "0.0");
            inifile.AddSetting("Response", "Band3150",  "0.0");
            inifile.AddSetting("Response", "Band4000",  "0.0");
            inifile.AddSetting("Response", "Band5000",  "0.0");
            inifile.AddSetting("Response", "Band6300",  "0.0");
            inifile.AddSetting("Response", "Band8000",  "0.0");
            inifile.AddSetting("Response", "Band10000",  "0.0");
            inifile.AddSetting("Response", "Band12500",  "0.0");
            inifile.AddSetting("Response", "Band16000",  "0.0");
            inifile.AddSetting("Response", "Band20000",  "0.0");

            inifile.SaveSettings();
        }

        #endregion

        #region AutoEq
        /// <summary>
        /// Prepares one run and starts its worker. With run true it reads the INI file, resets the
        /// offsets and EQ to flat, sets the channel gain and routes pink noise to the selected
        /// channel only. With run false the worker starts in Exit, shows the cancel message and
        /// clears AutoEqRun after exitWait. The worker starts only if the mutex is free within 100
        /// ms, meaning no earlier worker still holds it.
        /// </summary>
        public void AutoEqStart(bool run)
        {
            // The format is forced to FormatDig4 before the channel and EQ set are chosen.
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatDig4);
            _channel = _auditorium.Config.SelectedChannel;

            // Make sure that we set the EQ sets for the preset we will edit and save at the end of the Auto EQ run 
            _auditorium.Config.SetCurrentEqSet(Format.Formats.FormatDig4, (EQ.EQSetType)_destEqSet);
            _eq = _auditorium.Config.SelectedEQ;

            // For example, host H and channel "left" give ...\JSD-100MA\RtaDataH_LEFT.csv.
            _fileName = _fileRootName + _auditorium.Config.NetworkInfo.HostName + "_" + _channel.Name.ToUpper() + ".csv";

            _AutoEQComplete = false;

            if (run)
            {
                _autoEQState = AutoEQStates.Initialize;

                AutoEQParamReadFile();
                _auditorium.UnitControl.MainFader = 2;							// Turn on Main Fader 2dB
                _auditorium.UnitControl.RTACurveOffset = 0;						// Flat default RTA curve
                _auditorium.UnitControl.RTAOffset = 0;							// No RTA offset
                _auditorium.UnitControl.RTADecay = _rtaDecay;
                _auditorium.Config.SelectedEQ.ApplyPattern(EQ.EQPattern.PatternFlat);
                _rtaXcurveOffset = 0;
                _rtaDataOffset = 0;
                // Bands marked out of range by an earlier run count in the average again.
                foreach (AutoEQData band in _NormalizeData)
                {
                    band.SampleStatus = true;
                }

                _channelId = _channel.ChannelId;
                // Gain starts from the INI value (default -20), and setAuditoriumSpl raises it
                // later.
                _channel.Gain = _channelGain;
                // turn off all channels except the selected channel
                foreach (Channel channel in _auditorium.Config.ChannelsCol)
                {
                    if (channel.Active)
                    {
                        channel.GeneratorActive = false;
                        channel.Mute = false;
                    }
                }
                // The selected channel carries the generator but stays muted, so
                // preCheckAuditorium measures background noise only; Initialize unmutes it after
                // that check passes.
                _channel.Mute = true;
                _channel.GeneratorActive = true;
                _auditorium.Config.ChannelsCol.GenMode = ChannelCollection.GeneratorMode.Pink;
                _auditorium.UnitControl.Muted = false;
            }
            else
            {
                _autoEQState = AutoEQStates.Exit;
            }

            // wait for logic thread to get a chance to init before acessing
            if (_autoEqMutex == null)
            {
                _autoEqMutex = new Mutex();
            }
            if (_autoEqStart == null)
            {
                _autoEqStart = new AutoResetEvent(false);
            }
            if (_autoEqEnd == null)
            {
                _autoEqEnd = new AutoResetEvent(false);
            }

            // Handshake: the caller holds the mutex while the worker starts. The worker sets
            // _autoEqStart and then blocks on the mutex, so it runs its states only after this
            // method releases it.
            if (_autoEqMutex.WaitOne(threadWait))
            {
                _autoEqThread = new Thread(AutoEqThread);
                _autoEqThread.Name = "Auto EQ";
                _autoEqThread.Start();
                // Waits without a timeout for the worker's start signal.
                _autoEqStart.WaitOne();

                _autoEqMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Signals the worker to leave its loop and waits up to 500 ms for it to finish restoring
        /// polling and, for a completed run, saving the EQ set. Does nothing if AutoEqStart was
        /// never called.
        /// </summary>
        public void AutoEqStop()
        {
            if (_autoEqEnd != null)
            {
                _autoEqEnd.Set();
                _autoEqThread.Join(splWait);
            }
        }

        /// <summary>
        /// Worker body, holding the mutex for its whole life. Each pass runs the current state
        /// once, then waits up to threadWait on the end event, so wait counts time in threadWait
        /// steps and leaves out the work itself. States change _autoEQState themselves, and helpers
        /// running under Send may also set it to Exit.
        /// </summary>
        private void AutoEqThread()
        {
            int wait = 0;

            _autoEqStart.Set();
            _autoEqMutex.WaitOne();

            if (_autoEQState == AutoEQStates.Initialize)
            {
                JSDDataSource.Instance.SyncContext.Send((obj) =>
                {
                    // Status polling stays off for the whole run and is restored after the loop.
                    _auditorium.Connection.PollStatus = false;
                    _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQStart;
                    _auditorium.ShowStatusMessage(Properties.Resources.AutoEQStart, Properties.Resources.pngConnecting, exitWait);
                }, null);
                // Only a real run deletes the previous log.
                createRtaFile();
            }
            else
            {
                JSDDataSource.Instance.SyncContext.Send((obj) =>
                {
                    _auditorium.Connection.PollStatus = false;
                    _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQCanceled;
                    _auditorium.ShowStatusMessage(Properties.Resources.AutoEQCanceled, Properties.Resources.pngConnecting, exitWait);
                }, null);
            }

            do
            {
                switch (_autoEQState)
                {
                    #region Initialize
                    case AutoEQStates.Initialize:			// Initialize and settling period
                        // Each state reads the RTA twice in a row; when both respond, the second
                        // reading is what stays in UnitControl.RTAData.
                        GetRtaData();
                        GetRtaData();
                        // With an _initSettling of 0, the noise check runs on the first pass.
                        if (wait >= _initSettling)
                        {
                            if (preCheckAuditorium())
                            {
                                JSDDataSource.Instance.SyncContext.Send((obj) =>
                                {
                                    // Noise check passed: the channel is unmuted so the pink noise
                                    // is heard from here on.
                                    _channel.Mute = false;
                                    _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQAdjMainFader;
                                    _auditorium.ShowStatusMessage(Properties.Resources.AutoEQAdjMainFader, Properties.Resources.pngConnecting, exitWait + 2000);
                                }, null);

                                _autoEQState = AutoEQStates.Fader;
                            }
                            else
                            {
                                // Noise too high: the generator stops and the run goes to Exit
                                // without saving.
                                JSDDataSource.Instance.SyncContext.Send((obj) =>
                                {
                                    _auditorium.UnitControl.MainFader = 2;				// pink noise fader
                                    _channel.GeneratorActive = false;
                                    _channel.Mute = false;
                                }, null);

                                _autoEQState = AutoEQStates.Exit;
                            }
                            _sampleCount = 0;
                            wait = 0;
                        }
                        else
                        {
                            wait += threadWait;
                        }
                        break;
                    #endregion
                    #region Fader
                    case AutoEQStates.Fader:				// auto adjust main fader
                        if (wait >= splWait)
                        {
                            GetRtaData();
                            GetRtaData();

                            // Raises the fader 0.5 dB per call. It may set the state to Exit
                            // itself, in which case it returns false and the next pass runs Exit.
                            if (setFaderLevel())
                            {
                                JSDDataSource.Instance.SyncContext.Send((obj) =>
                                {
                                    _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQAdjSPL;
                                    _auditorium.ShowStatusMessage(Properties.Resources.AutoEQAdjSPL, Properties.Resources.pngConnecting, exitWait + 2000);
                                }, null);
                                _sampleCount = 0;
                                _autoEQState = AutoEQStates.SPL;
                            }
                            wait = 0;
                        }
                        else
                        {
                            wait += threadWait;
                        }
                        break;
                    #endregion
                    #region SPL
                    case AutoEQStates.SPL:					// auto adjust spl
                        if (wait >= splWait)
                        {
                            GetRtaData();
                            GetRtaData();

                            // Returns true once SPL reaches _eqSpl; until then each call raises
                            // the channel gain.
                            if (setAuditoriumSpl(SPLModes.EQ_SPL))
                            {
                                _sampleCount = 0;
                                _autoEQState = AutoEQStates.Normalize;
                                JSDDataSource.Instance.SyncContext.Send((obj) =>
                                {
                                    _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQAdjRTADataOffset;
                                    _auditorium.ShowStatusMessage(Properties.Resources.AutoEQAdjRTADataOffset, Properties.Resources.pngConnecting, exitWait + 2000);
                                }, null);
                            }
                            wait = 0;
                        }
                        else
                        {
                            wait += threadWait;
                        }
                        break;
                    #endregion
                    #region Normalize
                    case AutoEQStates.Normalize:			// initial settling and data sampling
                        if (wait >= _normSettling )
                        {
                            GetRtaData();
                            GetRtaData();
                            wait = 0;
                            // True once _normSamples samples are taken. Later passes only
                            // re-average and nudge the RTA offset, staying in Normalize until
                            // setRtaOffset accepts the offset.
                            if (UpdateNormalizeData())
                            {
                                NormalizeDataAverage();
                                // Writes Status and Data lines to the log on every such pass.
                                LogNormalizeData();
                                if (setRtaOffset())
                                {
                                    _sampleCount = 0;
                                    _autoEQState = AutoEQStates.Execute;
                                    JSDDataSource.Instance.SyncContext.Send((obj) =>
                                    {
                                        _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQAdjEquilization;
                                        _auditorium.ShowStatusMessage(Properties.Resources.AutoEQAdjEquilization, Properties.Resources.pngConnecting, exitWait);
                                    }, null);
                                }
                            }
                        }
                        else
                        {
                            wait += threadWait;
                        }
                        break;
                    #endregion
                    #region Execute
                    case AutoEQStates.Execute:				// auto adjust eq
                        // wait is reset to 0 and then still gains threadWait, so updates come
                        // every tenth pass, about once per second.
                        if (wait >= 1000)
                        {
                            GetRtaData();
                            GetRtaData();

                            // Moves the bass and treble shelves first and the other bands after;
                            // true means those bands have settled.
                            if (updateEQs())
                            {
                                if (_runSmoothing)
                                {
                                    _autoEQState = AutoEQStates.Smooth;
                                }
                                else
                                {
                                    // Marks the run complete before the final level step, so
                                    // stopping during FinalSPL still saves the EQ set. On the
                                    // smoothing path, only FinalSPL marks completion.
                                    _AutoEQComplete = true;
                                    _sampleCount = 0;
                                    if (_offsetEqBands)
                                    {
                                        _autoEQState = AutoEQStates.OffSetBands;
                                    }
                                    else
                                    {
                                        _autoEQState = AutoEQStates.FinalSPL;
                                    }
                                    JSDDataSource.Instance.SyncContext.Send((obj) =>
                                    {
                                        _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQAdjSPL;
                                        _auditorium.ShowStatusMessage(Properties.Resources.AutoEQAdjSPL, Properties.Resources.pngConnecting, exitWait);
                                    }, null);
                                }
                            }
                            wait = 0;
                        }
                        wait += threadWait;
                        break;
                    #endregion
                    #region Smooth
                    case AutoEQStates.Smooth:				// auto adjust eq
                        if (wait >= splWait)
                        {
                            // wait is not reset in this state and keeps growing, so the first
                            // FinalSPL pass after it already meets its splWait check.
                            EQSmoothing();
                            _sampleCount = 0;
                            if (_offsetEqBands)
                            {
                                _autoEQState = AutoEQStates.OffSetBands;
                            }
                            else
                            {
                                _autoEQState = AutoEQStates.FinalSPL;
                            }
                            JSDDataSource.Instance.SyncContext.Send((obj) =>
                            {
                                _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQAdjSPL;
                                _auditorium.ShowStatusMessage(Properties.Resources.AutoEQAdjSPL, Properties.Resources.pngConnecting, exitWait);
                            }, null);
                        }
                        wait += threadWait;
                        break;
                    #endregion
                    #region OffsetBands
                    case AutoEQStates.OffSetBands:			// Offset eq bands to normalize average
                        // Runs once and moves straight on.
                        OffsetEqBands();
                        _sampleCount = 0;
                        _autoEQState = AutoEQStates.FinalSPL;
                        break;
                    #endregion
                    #region FinalSPL
                    case AutoEQStates.FinalSPL:				// auto adjust spl
                        if (wait >= splWait)
                        {
                            GetRtaData();
                            // The sleep spaces the two readings by threadWait.
                            Thread.Sleep(threadWait);
                            GetRtaData();
                            // Only every fourth qualifying pass adjusts the level: counts 0, 1 and
                            // 2 only read, and 3 adjusts and resets. The post-increment leaves
                            // _sampleCount at 4 inside setAuditoriumSpl, so it compares against
                            // the stored checkpoint rather than taking a new one.
                            if (_sampleCount++ == 3)
                            {
                                if (setAuditoriumSpl(SPLModes.Final_SPL))
                                {
                                    _AutoEQComplete = true;
                                    _autoEQState = AutoEQStates.Exit;
                                    JSDDataSource.Instance.SyncContext.Send((obj) =>
                                    {
                                        _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQComplete;
                                        _auditorium.ShowStatusMessage(Properties.Resources.AutoEQComplete, Properties.Resources.pngConnecting, exitWait);
                                    }, null);
                                }
                                _sampleCount = 0;
                            }
                            wait = 0;
                        }
                        else
                        {
                            wait += threadWait;
                        }
                        break;
                    #endregion
                    #region Exit
                    case AutoEQStates.Exit:					// exit wait
                        // Once exitWait has passed, AutoEqRun is cleared on every further pass;
                        // the loop keeps running until the end event is signalled.
                        if (wait >= exitWait )
                        {
                            JSDDataSource.Instance.SyncContext.Send((obj) =>
                            {
                                _auditorium.UnitControl.AutoEqRun = false;
                            }, null);
                        }
                        else
                        {
                            wait += threadWait;
                        }
                        break;
                        #endregion
                }
            }
            while (_autoEqEnd.WaitOne(threadWait) == false);

            // Runs on the sync context after the loop: polling resumes, and a completed run saves
            // the edited EQ set into slot _destEqSet.
            JSDDataSource.Instance.SyncContext.Send((obj) =>
            {
                _auditorium.Connection.PollStatus = true;
                if (_AutoEQComplete)
                {
                    // Save the eq set to order
                    _auditorium.Config.SaveEqSet(_destEqSet);

                    _auditorium.UnitControl.AutoEqStatusMessage = Properties.Resources.AutoEQExit;
                    _auditorium.ShowStatusMessage(Properties.Resources.AutoEQExit, Properties.Resources.pngConnecting, exitWait);
                }
            }, null);

            // Releases the mutex taken at the start so a later AutoEqStart can take it.
            _autoEqMutex.ReleaseMutex();
        }


        /// <summary>
        /// Reads MicSPL while the selected channel is still muted and accepts it only if it is at
        /// or below _quietLevel; otherwise it shows the noise message and returns false. With a
        /// quiet level of 50, a reading of 52 fails and 50 passes.
        /// </summary>
        private bool preCheckAuditorium()
        {
            bool result = false;

            JSDDataSource.Instance.SyncContext.Send((obj) =>
            {
                double auditoriumSPL = _auditorium.UnitControl.MicSPL;

                if ( auditoriumSPL > _quietLevel )
                {
                    _auditorium.ShowStatusMessage(Properties.Resources.AutoEQNoiseLevelTooHigh, Properties.Resources.pngConnecting, exitWait);
                }
                else
                {
                    result = true;
                }
            }, null);

            return result;
        }

        /// <summary>
        /// Called once per Fader pass. If the first call finds SPL already above _eqSpl, the pink
        /// noise is too loud and the run goes to Exit. While SPL is below _eqSpl, the fader rises
        /// 0.5 dB per call and the step completes at _faderLevel: from 2 with _faderLevel 5 that
        /// takes six calls. An SPL at or above _eqSpl on a later call, or exactly equal on the
        /// first, also leads to Exit.
        /// </summary>
        private bool setFaderLevel()
        {
			bool result = false;

			JSDDataSource.Instance.SyncContext.Send((obj) =>
			{
				double auditoriumSPL = _auditorium.UnitControl.MicSPL;
                if (_sampleCount++ == 0 && auditoriumSPL > _eqSpl)
                {
                    _auditorium.ShowStatusMessage(Properties.Resources.AutoEQFaderLevelPinkNoiseHigh, Properties.Resources.pngConnecting, exitWait);
                    _autoEQState = AutoEQStates.Exit;
                }
                else if ( auditoriumSPL < _eqSpl)
				{
					double mainFader = _auditorium.UnitControl.MainFader;
					mainFader += 0.5;
					_auditorium.UnitControl.MainFader = mainFader;

					if ( mainFader >= _faderLevel)
					{
						result = true;
					}
				}
				else
				{
					_auditorium.ShowStatusMessage( Properties.Resources.AutoEQAplifierHigh, Properties.Resources.pngConnecting, exitWait);
					_autoEQState = AutoEQStates.Exit;
				}

			}, null);

			return result;
    	}

		/// <summary>
		/// Raises channel gain toward a target SPL one step per call and returns true once the
		/// measured SPL is at or above the target; gain is never lowered here. Final_SPL picks the
		/// target by channel group, and EQ_SPL uses _eqSpl.
		/// </summary>
		private bool setAuditoriumSpl(SPLModes mode )
		{
			bool result = false;
			double level;

			if (mode == SPLModes.Final_SPL)
			{
				switch (_channelId)
				{
					case Channel.Channels.Left:
					case Channel.Channels.Right:
					case Channel.Channels.Center:
						level = _stageSpl;
						break;

					case Channel.Channels.LH:
					case Channel.Channels.RH:
					case Channel.Channels.CEA:
					case Channel.Channels.CEB:
					case Channel.Channels.LSS:
					case Channel.Channels.RSS:
					case Channel.Channels.LRS:
					case Channel.Channels.RRS:
					case Channel.Channels.LSF:
					case Channel.Channels.RSF:
					case Channel.Channels.LSH:
					case Channel.Channels.RSH:
						level = _surroundSpl;
						break;
					case Channel.Channels.LFE:
					default:
						// LFE and any unlisted channel get -60, so the final step accepts any
						// reading of -60 or more at once unless the no-sound check below fires.
						level = -60;
						break;
				}
			}
			else
			{
				level = _eqSpl;
			}

			JSDDataSource.Instance.SyncContext.Send((obj) =>
			{
				double auditoriumSPL = _auditorium.UnitControl.MicSPL;

                // With channel gain above -6 dB and SPL still under 50, no sound is taken to be
                // reaching the microphone and the run goes to Exit.
                if (_channelGain > -6 && auditoriumSPL < 50)
                {
                    _auditorium.ShowStatusMessage(Properties.Resources.AutoEQNoSoundPresent, Properties.Resources.pngConnecting, exitWait);
                    _autoEQState = AutoEQStates.Exit;
                }
				else if (auditoriumSPL < level )
				{
					// The first call stores a checkpoint. Whenever gain has since risen
					// ChannelGainChange dB, SPL must have risen minSplChange dB, which moves the
					// checkpoint; otherwise the generator stops and the run goes to Exit.
					if (_sampleCount++ == 0)
					{
						_lastChannelGain = _channelGain + 100;
						_lastSpl = auditoriumSPL + 100;
					}
					else
					{
						double newGain = _channelGain + 100;
						double newSpl = auditoriumSPL + 100;
						if (newGain - _lastChannelGain >= ChannelGainChange)
						{
							if (newSpl - _lastSpl >= minSplChange)
							{
								_lastChannelGain = _channelGain + 100;
								_lastSpl = auditoriumSPL + 100;
							}
							else
							{
								_auditorium.UnitControl.MainFader = 2;				// pink noise fader
								_channel.GeneratorActive = false;
								_auditorium.ShowStatusMessage(Properties.Resources.AutoEQNoGainChange, Properties.Resources.pngConnecting, exitWait + 2000);
								_autoEQState = AutoEQStates.Exit;
								result = false;
							}
						}
					}

					// Being more than splFineAdj below target gives +1 dB in EQ_SPL mode;
					// otherwise, and always in Final_SPL mode, the step is +0.5 dB. With a target
					// of 80, a reading of 72 gives +1 and 77 gives +0.5, and in Final_SPL the
					// curve offset rises by the same 0.5 dB.
					if (level - auditoriumSPL > splFineAdj)
					{
						if (mode == SPLModes.Final_SPL)
						{
							_channelGain += 0.5;
							_rtaXcurveOffset += 0.5;
							_auditorium.UnitControl.RTACurveOffset = _rtaXcurveOffset;
						}
						else
						{
							_channelGain++;
						}
					}
					else
					{
						_channelGain += .5;
						if (mode == SPLModes.Final_SPL)
						{
							_rtaXcurveOffset += 0.5;
							_auditorium.UnitControl.RTACurveOffset = _rtaXcurveOffset;
						}
					}
					_channel.Gain = _channelGain;
				}
				else
				{
					result = true;
				}
			}, null);

			return result;
		}


		/// <summary>
		/// Moves the RTA data offset 0.1 dB per call until _normAverage lies within -1..1 dB, then
		/// returns true. The direction comes from comparing the average with the current offset: an
		/// average of 3 with offset 0 gives -0.1.
		/// </summary>
		private bool setRtaOffset()
		{
			bool result = false;

			if ((_normAverage < -1.0) || (_normAverage > 1.0) )
			{
				if (_normAverage > _rtaDataOffset)
				{
					_rtaDataOffset -= 0.1;
				}
				else
				{
					_rtaDataOffset += 0.1;
				}
				JSDDataSource.Instance.SyncContext.Send((obj) =>
				{
					_auditorium.UnitControl.RTAOffset = _rtaDataOffset;
				}, null);
			}
			else
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Samples while _sampleCount ≤ _normSamples and returns true once the count reaches
		/// _normSamples, advancing it on every call. With _normSamples 3, calls 1 and 2 return
		/// false and call 3 true. Call 4 samples again and returns true, and from call 5 on it only
		/// returns true.
		/// </summary>
		public Boolean UpdateNormalizeData()
		{
			int BandNum = 0;
			double Value = 0;
			double avgValue = 0;
			double maxValue = 0;
			double minValue = 0;
			ObservableCollection<RTAData> RtaData = _auditorium.UnitControl.RTAData;

			if (_sampleCount <= _normSamples)
			{
				JSDDataSource.Instance.SyncContext.Send((obj) =>
				{
					// get average
					while (BandNum < RtaData.Count)
					{
						avgValue += RtaData[BandNum].Value;
						BandNum++;
					}
					// The mean of all bands also seeds min and max, so both bound it.
					avgValue /= RtaData.Count;

					// find absolute minimum and maximum
					minValue = maxValue = avgValue;
					BandNum = 0;
					while (BandNum < RtaData.Count)
					{
						Value = RtaData[BandNum].Value;
						if (Value > maxValue)
						{
							maxValue = Value;
						}
						if (Value < minValue)
						{
							minValue = Value;
						}
						BandNum++;
					}

                    // move window across and find sample with most average bands
                    int samples, maxSamples;
                    double windowSum;

                    samples = maxSamples = 0;
                    windowSum = 0;
                    double windowBottom, windowTop;
                    // A window of width Max−Min slides down from just under the loudest band,
                    // counting bands in (bottom, top]. The mean of the window holding the most
                    // bands becomes the reference, and a tie keeps the higher window. With ±3 and
                    // a loudest band of 80, the windows are (76, 82], (70, 76] and so on until the
                    // bottom reaches the quietest band. If no window holds a band, the reference
                    // stays the plain mean.
                    windowTop = maxValue - 1.0 + _normMaxLimit;
                    windowBottom = maxValue - 1.0 + _normMinLimit;
                    do
                    {
                        windowSum = 0;
                        BandNum = 0;
                        while (BandNum < RtaData.Count)
                        {
							Value = RtaData[BandNum].Value;
							if (Value <= windowTop && Value > windowBottom )
							{
                                windowSum += Value;
                                samples++;
                            }
                            BandNum++;
                        }

                        if (samples > maxSamples)
                        {
                            windowSum /= samples;

                            avgValue = windowSum;
                            maxSamples = samples;
                        }
                        samples = 0;
                        windowTop = windowBottom;
                        windowBottom -= (_normMaxLimit + _normMinLimit * -1.0);
                    } while (windowBottom > minValue);

					// save levels
                    BandNum = 0;
                    double diff;
                    // RTA indices double as _NormalizeData indices, so RTAData must not hold more
                    // than 30 bands.
                    while (BandNum < RtaData.Count)
					{
                        Value = RtaData[BandNum].Value;
                        diff = Value - avgValue;
                        // Marks the band invalid if it lies outside Min..Max of the reference.
                        // The band stays excluded for the rest of the run; AutoEqStart clears the
                        // mark.
                        if (diff > _normMaxLimit || diff < _normMinLimit )
                        {
                            _NormalizeData[BandNum].SampleStatus = false;
                        }
                        _NormalizeData[BandNum].Value = Value;
						BandNum++;
					}
				}, null);
			}

			return (++_sampleCount >= _normSamples);
		}

		/// <summary>
		/// Overwrites each entry's Value with the current RTA reading and averages the entries
		/// still marked SampleStatus. If none are marked, the average is -60. RTAData needs at
		/// least as many entries as _NormalizeData.
		/// </summary>
		public void NormalizeDataAverage()
		{
            int BandNum = 0;
            int ValidSampleCount = 0;

			ObservableCollection<RTAData> RtaData = _auditorium.UnitControl.RTAData;

			_normAverage = 0;

			JSDDataSource.Instance.SyncContext.Send((obj) =>
			{
				while (BandNum < _NormalizeData.Count)
				{
					_NormalizeData[BandNum].Value = RtaData[BandNum].Value;
					if (_NormalizeData[BandNum].SampleStatus)
					{
						_normAverage += _NormalizeData[BandNum].Value;
                        ValidSampleCount++;
					}
                    BandNum++;
 				}
			}, null);
            if (ValidSampleCount > 0)
            {
                _normAverage /= ValidSampleCount;
            }
            else
            {
                _normAverage = -60;
            }
        }

		/// <summary>
		/// One EQ pass, run about once per second in Execute. While either shelf switch (entries 1
		/// and 29) is on, only the shelves move, by 1 dB per pass, and after _completionCount
		/// passes both are forced off and the counter restarts. After that the other bands move
		/// each pass, and the method returns true once they settle.
		/// </summary>
		private bool updateEQs()
		{
			bool result = false;
            bool updateOnce = true;

			int bandIndex;
			double upperLimit, lowerLimit, curveValue, bandValue, eqValue;
			bool TrebleBassIncrease, TrebleBassDecrease;

			ObservableCollection<RTAData> RtaData = _auditorium.UnitControl.RTAData;

			_sampleCount++;

			JSDDataSource.Instance.SyncContext.Send((obj) =>
			{
				if (_NormalizeData[1].UpdateEnable || _NormalizeData[29].UpdateEnable)
				{
					if (_NormalizeData[1].UpdateEnable)
					{
						TrebleBassIncrease = false;
						TrebleBassDecrease = false;
						// Bass shelf: scans RTA bands 2 up to _bassCutOff, which is 6 with the
						// default 100 Hz. EQ band 0 moves only while every scanned band lies
						// outside the curve limits on the same side. A band inside the limits
						// stops the scan and turns the shelf off, as do readings on both sides or
						// reaching the EQ range bound.
						bandIndex = 1;
						while (bandIndex < _bassCutOff)
						{
							upperLimit = RtaData[bandIndex + 1].CurveUpperLimit;
							lowerLimit = RtaData[bandIndex + 1].CurveLowerLimit;
							curveValue = RtaData[bandIndex + 1].CurveValue;
							bandValue = RtaData[bandIndex + 1].Value;
							if (bandValue < lowerLimit)
							{
								TrebleBassIncrease = true;
							}
							else if (bandValue > upperLimit)
							{
								TrebleBassDecrease = true;
							}
							else
							{
								TrebleBassIncrease = TrebleBassDecrease = false;
								break;
							}
							bandIndex++;
						}

						eqValue = _eq.Bands[0].Value;
						if (TrebleBassIncrease && TrebleBassDecrease)
						{
							_NormalizeData[1].UpdateEnable = false;
						}
						else if (TrebleBassDecrease && eqValue > _eqMinimum)
						{
							--eqValue;
							_eq.Bands[0].Value = eqValue;
						}
						else if (TrebleBassIncrease && eqValue < _eqMaximum)
						{
							++eqValue;
							_eq.Bands[0].Value = eqValue;
						}
						else
						{
							_NormalizeData[1].UpdateEnable = false;
						}
					}
					if (_NormalizeData[29].UpdateEnable)
					{
						TrebleBassIncrease = false;
						TrebleBassDecrease = false;
						// Treble shelf: the same test over RTA bands _trebleCutOff through the
						// last (25 to 29 with the default 8000 Hz and 30 bands), moving the last
						// EQ band.
						bandIndex = _trebleCutOff - 1;
						while (bandIndex < RtaData.Count - 1)
						{
							upperLimit = RtaData[bandIndex + 1].CurveUpperLimit;
							lowerLimit = RtaData[bandIndex + 1].CurveLowerLimit;
							curveValue = RtaData[bandIndex + 1].CurveValue;
							bandValue = RtaData[bandIndex + 1].Value;
							if (bandValue < lowerLimit)
							{
								TrebleBassIncrease = true;
							}
							else if (bandValue > upperLimit)
							{
								TrebleBassDecrease = true;
							}
							else
							{
                                TrebleBassIncrease = TrebleBassDecrease = false;
                                break;
							}
							bandIndex++;
						}

						int index = _eq.Bands.Count - 1;
						eqValue = _eq.Bands[index].Value;
						if (TrebleBassIncrease && TrebleBassDecrease)
						{
							_NormalizeData[29].UpdateEnable = false;
						}
						else if (TrebleBassDecrease && eqValue > _eqMinimum)
						{
							--eqValue;
							_eq.Bands[index].Value = eqValue;
						}
						else if (TrebleBassIncrease && eqValue < _eqMaximum)
						{
							++eqValue;
							_eq.Bands[index].Value = eqValue;
						}
						else
						{
							_NormalizeData[29].UpdateEnable = false;
						}
					}
					if (_sampleCount >= _completionCount)
					{
						_NormalizeData[1].UpdateEnable = false;
						_NormalizeData[29].UpdateEnable = false;
                        _sampleCount = 0;
                    }
				}
				else
				{
					// EQ band i, for 2 ≤ i < RTA count − 2, is judged by RTA band i + 1 and gated
					// by _NormalizeData[i]. It moves 1 dB when outside the limits and 0.2 dB
					// toward the curve when inside them, in each case only while it is still
					// inside the EQ range. If none of these bands is enabled, the result stays
					// false.
					bandIndex = 2;
					while (bandIndex < RtaData.Count - 2)
					{
						if (_NormalizeData[bandIndex].UpdateEnable)
						{
							upperLimit = RtaData[bandIndex + 1].CurveUpperLimit;
							lowerLimit = RtaData[bandIndex + 1].CurveLowerLimit;
							curveValue = RtaData[bandIndex + 1].CurveValue;
							bandValue = RtaData[bandIndex + 1].Value;
							eqValue = _eq.Bands[bandIndex].Value;
							if (bandValue < lowerLimit && eqValue < _eqMaximum)
							{
								++eqValue;
								_eq.Bands[bandIndex].Value = eqValue;
							}
							else if (bandValue > upperLimit && eqValue > _eqMinimum)
							{
								--eqValue;
								_eq.Bands[bandIndex].Value = eqValue;
							}
							else if (bandValue < curveValue && eqValue < _eqMaximum)
							{
								eqValue += 0.2;
								_eq.Bands[bandIndex].Value = eqValue;
							}
							else if (bandValue > curveValue && eqValue > _eqMinimum)
							{
								eqValue -= .2;
								_eq.Bands[bandIndex].Value = eqValue;
							}
							// With the defaults, a band counts as settled when it moved less than
							// 0.8 dB since the previous pass, e.g. 2.0 then 2.4. The result is true
							// only when every enabled band checked has settled, and a forced true
							// comes 10 passes after the completion count.
							if (_sampleCount >= _completionCount)
							{
								// settledUpper is the previous value + Max and settledLower the
								// previous value + Min.
								double settledUpper = _eqBands[bandIndex] + _completionMax;
								double settledLower = _eqBands[bandIndex] + _completionMin;
								if ( eqValue < settledUpper && eqValue > settledLower )
								{
									if( updateOnce )
									{
										updateOnce = false;
										result = true;
									}
								}
								else if (_sampleCount >= _completionCount + 10)
								{
									result = true;
								}
								else
								{
									updateOnce = false;
									result = false;
								}
							}
							// Stored after the test, so the next pass compares against this pass's
							// value.
							_eqBands[bandIndex] = _eq.Bands[bandIndex].Value;
						}
						bandIndex++;
					}
				}
			}, null);

			return result;
		}

		/// <summary>
		/// One smoothing pass over EQ bands 1 to Count−2, each gated by its _NormalizeData flag. A
		/// band that differs from either neighbour by at least _smoothingThreshold becomes the mean
		/// of itself and both neighbours. Updates happen in place from low to high, so a smoothed
		/// band serves as the left neighbour in the next test; with threshold 4, 0, 6, 0 becomes 0,
		/// 2, 0.
		/// </summary>
		private void EQSmoothing()
		{
			JSDDataSource.Instance.SyncContext.Send((obj) =>
			{
				double bandValue, bandN1Value, bandN2Value;

				int bandIndex = 2;

				while (bandIndex < _eq.Bands.Count)
				{
					if (_NormalizeData[bandIndex - 1].UpdateEnable)
					{
						// The +100 shifts cancel in the differences, and the mean drops them again
						// below.
						bandValue = _eq.Bands[bandIndex].Value + 100;
						bandN1Value = _eq.Bands[bandIndex - 1].Value + 100;
						bandN2Value = _eq.Bands[bandIndex - 2].Value + 100;

						double deltaN2 = bandN1Value - bandN2Value;
						if (deltaN2 < 0)
						{
							deltaN2 *= -1;
						}
						double deltaN = bandN1Value - bandValue;
						if (deltaN < 0)
						{
							deltaN *= -1;
						}

						if (deltaN2 >= _smoothingThreshold || deltaN >= _smoothingThreshold)
						{
							double smoothValue = (bandValue + bandN1Value + bandN2Value) / 3;
							smoothValue -= 100;
							_eq.Bands[bandIndex - 1].Value = smoothValue;
						}
					}
					bandIndex++;
				}
			}, null);
		}

		/// <summary>
		/// Adds minus half an average to every EQ band except the last, where the average is the
		/// sum of all but the last band divided by the full band count. With four bands 2, 2, 2, x:
		/// 6 / 4 = 1.5, halved to 0.75, so the first three become 1.25 and x stays as it is.
		/// </summary>
		private void OffsetEqBands()
		{
			int bandIndex;

			double valueAvg = 0;
			bandIndex = 0;
			while (bandIndex < _eq.Bands.Count - 1)
			{
				valueAvg += _eq.Bands[bandIndex].Value;
				bandIndex++;
			}
			valueAvg /= _eq.Bands.Count;
			valueAvg /= 2;
			valueAvg *= -1;

			bandIndex = 0;
			while (bandIndex < _eq.Bands.Count - 1)
			{
				double value = _eq.Bands[bandIndex].Value + valueAvg;
				_eq.Bands[bandIndex].Value = value;
				bandIndex++;
			}
		}

		/// <summary>
		/// Sends the generator frequency command through the dispatcher without waiting for a
		/// reply. The value, converted with ToUnitLong(1), follows a tab after the command name.
		/// </summary>
		public void SetGeneratorFreq(double freq)
		{
			long lFreq;
			string freqCmd;
			lFreq = freq.ToUnitLong(1);

			freqCmd = "jsd100.sys.generator_frequency\t";
			freqCmd += lFreq.ToString();
			JSDDataSource.Instance.SyncContext.Send((obj) =>
			{
				JSDCommand command = new JSDCommand(_auditorium.Connection, freqCmd );
				JSDDataSource.Instance.IOCP.DispatchJSDCommand(command);
			}, null);
		}

		/// <summary>
		/// Requests one RTA reading and, if a response arrives, has UnitControl parse it into
		/// RTAData; without a response the previous data stay. The wait happens inside Send, so the
		/// sync context is blocked meanwhile.
		/// </summary>
		public void GetRtaData()
		{
			JSDDataSource.Instance.SyncContext.Send((obj) =>
			{
				JSDCommand command = new JSDCommand( _auditorium.Connection, "jsd100.sys.rta");

				JSDDataSource.Instance.IOCP.DispatchJSDCommand(command);
				if (command.WaitForResponse())
				{
					_auditorium.UnitControl.GetRTALevelsResp(command);
				}
			}, null);
		}

		/// <summary>
		/// Maps a frequency in Hz to the Bands index whose range contains it, with ranges covering
		/// every integer: below 28 gives 0 and above 18000 gives 29. The Band1000 test repeats the
		/// lower bound 714, but 715..900 is already taken by Band800, so it applies only to
		/// 901..1124.
		/// </summary>
		private int BandFreqToBandIndex(int frequency)
		{
			AutoEQ.Bands bandIndex = Bands.Band25;

			if (frequency < 28)
			{
				bandIndex = Bands.Band25;
			}
			else if (frequency > 27 && frequency < 35)
			{
				bandIndex = Bands.Band31;
			}
			else if (frequency > 34 && frequency < 45)
			{
				bandIndex = Bands.Band40;
			}
			else if (frequency > 44 && frequency < 57)
			{
				bandIndex = Bands.Band50;
			}
			else if (frequency > 56 && frequency < 71)
			{
				bandIndex = Bands.Band63;
			}
			else if (frequency > 70 && frequency < 91)
			{
				bandIndex = Bands.Band80;
			}
			else if (frequency > 90 && frequency < 113)
			{
				bandIndex = Bands.Band100;
			}
			else if (frequency > 112 && frequency < 143)
			{
				bandIndex = Bands.Band125;
			}
			else if (frequency > 142 && frequency < 177)
			{
				bandIndex = Bands.Band160;
			}
			else if (frequency > 176 && frequency < 226)
			{
				bandIndex = Bands.Band200;
			}
			else if (frequency > 225 && frequency < 275)
			{
				bandIndex = Bands.Band250;
			}
			else if (frequency > 274 && frequency < 357)
			{
				bandIndex = Bands.Band315;
			}
			else if (frequency > 356 && frequency < 451)
			{
				bandIndex = Bands.Band400;
			}
			else if (frequency > 450 && frequency < 565)
			{
				bandIndex = Bands.Band500;
			}
			else if (frequency > 564 && frequency < 715)
			{
				bandIndex = Bands.Band630;
			}
			else if (frequency > 714 && frequency < 901)
			{
				bandIndex = Bands.Band800;
			}
			else if (frequency > 714 && frequency < 1125)
			{
				bandIndex = Bands.Band1000;
			}
			else if (frequency > 1124 && frequency < 1425)
			{
				bandIndex = Bands.Band1250;
			}
			else if (frequency > 1424 && frequency < 1801)
			{
				bandIndex = Bands.Band1600;
			}
			else if (frequency > 1800 && frequency < 2251)
			{
				bandIndex = Bands.Band2000;
			}
			else if (frequency > 2250 && frequency < 2825)
			{
				bandIndex = Bands.Band2500;
			}
			else if (frequency > 2824 && frequency < 3575)
			{
				bandIndex = Bands.Band3150;
			}
			else if (frequency > 3574 && frequency < 4501)
			{
				bandIndex = Bands.Band4000;
			}
			else if (frequency > 4500 && frequency < 5651)
			{
				bandIndex = Bands.Band5000;
			}
			else if (frequency > 5650 && frequency < 7151)
			{
				bandIndex = Bands.Band6300;
			}
			else if (frequency > 7150 && frequency < 9001)
			{
				bandIndex = Bands.Band8000;
			}
			else if (frequency > 9000 && frequency < 11051)
			{
				bandIndex = Bands.Band10000;
			}
			else if (frequency > 11050 && frequency < 14251)
			{
				bandIndex = Bands.Band12500;
			}
			else if (frequency > 14250 && frequency < 18001)
			{
				bandIndex = Bands.Band16000;
			}
			else if (frequency > 18000)
			{
				bandIndex = Bands.Band20000;
			}
			return (int)bandIndex;
		}

		/// <summary>
		/// Appends one CSV line to the run log: the given frequency, every RTA band value, then the
		/// microphone SPL. FileMode.Append creates the file if it is missing.
		/// </summary>
		public void LogRtaData( double freq )
		{
			int RtaLevelsLen, BandNum;

            string FileLine = freq.ToString() + ",";
			ObservableCollection<RTAData> RtaData = _auditorium.UnitControl.RTAData;

            RtaLevelsLen = RtaData.Count;
			for (BandNum = 0; BandNum < RtaLevelsLen; BandNum++)
			{
				FileLine += String.Format("{0},", RtaData[BandNum].Value);
			}
			FileLine += _auditorium.UnitControl.MicSPL;
			FileLine += "\n";

			System.Text.Encoding enc = System.Text.Encoding.ASCII;
			byte[] fileBytes = enc.GetBytes(FileLine);

			using (FileStream file = new FileStream(_fileName, FileMode.Append, FileAccess.Write))
			{
				file.Write(fileBytes, 0, fileBytes.Length);
				file.Close();
			}
		}

		/// <summary>
		/// Appends a Status line with each band's SampleStatus and a Data line with each band's
		/// Value to the same log that LogRtaData uses.
		/// </summary>
		public void LogNormalizeData()
		{
			// create stream for writing bytes
			string Line = "Status,";
			FileStream file = new FileStream(_fileName, FileMode.Append, FileAccess.Write);

			try
			{
				for (int i = 0; i < _NormalizeData.Count; i++)
				{
					Line += String.Format("{0},", _NormalizeData[i].SampleStatus );
				}
				Line += "\nData,";
				for (int i = 0; i < _NormalizeData.Count; i++)
				{
					Line += String.Format("{0},", _NormalizeData[i].Value);
				}
				Line += "\n";

				System.Text.Encoding enc = System.Text.Encoding.ASCII;
				byte[] fileBytes = enc.GetBytes(Line);
				file.Write(fileBytes, 0, fileBytes.Length);
				file.Close();
			}
			finally
			{
				if (file != null)
				{
					file.Dispose();
				}
			}
		}

		/// <summary>
		/// Deletes the previous log for this host and channel so each real run starts a new file;
		/// the worker calls it only when the run starts in Initialize.
		/// </summary>
		public void createRtaFile()
		{
			if (File.Exists(_fileName))
			{
				File.Delete(_fileName);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Index of the EQ set the run edits and saves. It must be set before AutoEqStart, which
		/// selects that set, and it is read again when the worker saves.
		/// </summary>
		public int DestEqSet
		{
			get { return _destEqSet; }
			set
			{
				if (value != _destEqSet)
				{
					_destEqSet = value;
				}
			}
		}

        /// <summary>
        /// Returns the list itself, so callers see later MicLibReadFile values and can change the
        /// entries.
        /// </summary>
        public List<double> MicResp
        {
            get { return _micResp; }
        }
        #endregion
    }
}
