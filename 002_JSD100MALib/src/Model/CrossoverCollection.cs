/*
 * Manages one crossover per channel plus a crossover type shared by all of them, and can fill one
 * channel's filter and band settings from a speaker library INI file. AssignAuditorium must run
 * first, because the loaders and the crossovers reach the auditorium's configuration through it.
 * Setting CrossoverType pushes the new type into every crossover, and SpeakerLibReadFile loads a
 * file only when its band count matches that type. ReportCrossoverConfiguration and
 * ExchangeDeviceParams walk the channels in collection order, handling each channel's high-pass
 * filter before its band crossover.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using JSD100MALib.Properties;

namespace JSD100MALib.Model
{
    [Serializable]
    public class CrossoverCollection : ObservableCollection<Crossover>
    {
        /// <summary>
        /// Setting CrossoverType copies one of these into every crossover. Only Biamp and Triamp
        /// let SpeakerLibReadFile load a file; every other value leads to its error path.
        /// </summary>
        public enum CrossoverTypes
        {
            NoXoverAndFilter,       // 0
            NoXover,                // 1
            Biamp,                  // 2
            Triamp,                 // 3
            Invalid                 // 4
        }

        /// <summary>
        /// Not serialized, so it is null until AssignAuditorium runs. Both speaker loaders
        /// dereference it, and would throw before that.
        /// </summary>
        [NonSerialized]
        private Auditorium _auditorium;

        /// <summary>
        /// Not serialized either. Binary deserialization does not run field initializers, so a
        /// restored collection holds the enum's zero value, NoXoverAndFilter, rather than NoXover
        /// until the property is set again.
        /// </summary>
        [NonSerialized]
        private CrossoverTypes _crossoverType = CrossoverTypes.NoXover;



        public CrossoverCollection() { }


        /// <summary>
        /// Passes the auditorium only to the crossovers present at the time of the call. Items
        /// added afterwards need another call.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
            foreach (var xo in this) { xo.AssignAuditorium(_auditorium); }
        }

        /// <summary>
        /// Builds the text by string concatenation with CRLF line endings. It writes the type key
        /// first, then for each crossover its high-pass block followed by its channel block. An
        /// empty collection yields only the two header lines and the xo_type line.
        /// </summary>
        public string ReportCrossoverConfiguration()
        {
            string report = string.Format("# The Channel Configuration with the crossover type must match.\r\n");
            report += string.Format("# 0 = No crossover, 1 = Full range with all filters, 2 = Biamp, 3 = Triamp.\r\n");
            report += string.Format("jsd100.sys.xo_type\t{0}\r\n", _crossoverType.ToCrossoverTypeString());
            foreach (var xo in this)
            {
                report += xo.HighPassFilter.ReportCrossoverHighPassConfiguration();
                report += xo.ReportCrossoverChannelConfiguration();
            }
            return (report);
        }

        /// <summary>
        /// Every channel's high-pass filter is exchanged, but band crossover parameters are
        /// exchanged only where CrossoverAvailable is true. The same send flag selects the
        /// direction for both.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            foreach (var xo in this)
            {
                xo.HighPassFilter.ExchangeDeviceParams(send);
                if (xo.CrossoverAvailable)
                {
                    xo.ExchangeDeviceParams(send);                    
                }
            }
        }



        /// <summary>
        /// The setter has no equality check, so assigning the current value still calls
        /// CrossoverType on every item again.
        /// </summary>
        public CrossoverTypes CrossoverType
        {
            get { return _crossoverType; }
            set
            {
                _crossoverType = value;
                foreach (var xo in this)
                {
                    xo.CrossoverType(_crossoverType);
                }
            }
        }


        /// <summary>
        /// The file's Bands value must match the current type: 2 needs Biamp and 3 needs Triamp.
        /// For example, Bands = 3 while the type is Biamp logs the band error and shows a modal
        /// warning box, and nothing is loaded. Any Bands value other than 2 or 3 takes the same
        /// path.
        /// </summary>
        public void SpeakerLibReadFile(string fname, Channel.Channels channel)
        {
            IniParser spkrFile = new IniParser(fname);
            int bands = spkrFile.GetIntSetting("Model", "Bands");
            if ((bands == 2) && (_crossoverType == CrossoverTypes.Biamp))
            {
                LoadBiampSpeaker(spkrFile, channel);
            }
            else if ((bands == 3) && (_crossoverType == CrossoverTypes.Triamp))
            {
                LoadTriampSpeaker(spkrFile, channel);
            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(Resources.SpeakerLibraryBandError);
                MessageBox.Show(Resources.PromptLibraryFileTypeError, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        ///  Note: To make SpeakerLibrary layout work, should always send bi-amp parameters to the JSD-100 first.
        ///  
        ///  SpeakerLibrary dBA file Example:
        ///  
        ///  [Model]
        ///  Name = 
        ///  Manufacturer = 
        ///  Bands = 2
        ///        
        //       [HP Filter]
        ///  HPF = 220
        ///  HPQ = 0.707          
        ///  
        ///  [Low Band]
        ///  LPFreq = 1
        ///  Gain = -18
        ///  Delay = 0.00031777779
        ///  PEQ1Freq = 68
        ///  PEQ1Q = 3.2
        ///  PEQ1Gain = -7
        ///  PEQ2Freq = 175
        ///  PEQ2Q = 4
        ///  PEQ2Gain = 6.2
        ///  
        ///  [High Band]
        ///  HPFreq = 119
        ///  Gain = 2
        ///  Delay = 0
        ///  PEQ1Freq = 57
        ///  PEQ1Q = 3.2
        ///  PEQ1Gain = -12.4
        ///  PEQ2Freq = 123
        ///  PEQ2Q = 3
        ///  PEQ2Gain = -4
        ///  PEQ3Freq = 1794
        ///  PEQ3Q = 2.6
        ///  PEQ3Gain = -4
        ///  SEQFreq = 7352
        ///  SEQGain = 6
        ///  HEQFreq = 16000
        ///  HEQGain = 1.2         
        /// </summary>        
        private void LoadBiampSpeaker(IniParser spkrFile, Channel.Channels channel)
        {
            // The channel enum is cast to an index into the auditorium configuration's
            // CrossoverCol, not into this instance's own items, so channel order must match that
            // collection's order.
            int channelIndex = (int)channel;
            var xo = _auditorium.Config.CrossoverCol[channelIndex];
            var low = _auditorium.Config.CrossoverCol[channelIndex].BandCol[(int)Crossover.Bands.Low];
            var high = _auditorium.Config.CrossoverCol[channelIndex].BandCol[(int)Crossover.Bands.High];     

            // One section variable is reassigned for each INI section. Each setting is read with
            // the int or double getter that matches the target property's type.
            string section = "HP Filter";
            xo.HighPassFilter.HPFreq = spkrFile.GetIntSetting(section, "HPF");
            xo.HighPassFilter.HP_Q = spkrFile.GetDoubleSetting(section, "HPQ");

            section = "Low Band";
            low.LPFreq = spkrFile.GetIntSetting(section, "LPFreq");
            low.Gain = spkrFile.GetDoubleSetting(section, "Gain");
            low.Delay = spkrFile.GetDoubleSetting(section, "Delay");
            low.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            low.PEQQ_1 = spkrFile.GetDoubleSetting(section, "PEQ1Q");
            low.PEQGain_1 = spkrFile.GetDoubleSetting(section, "PEQ1Gain");
            low.PEQFreq_2 = spkrFile.GetIntSetting(section, "PEQ2Freq");
            low.PEQQ_2 = spkrFile.GetDoubleSetting(section, "PEQ2Q");
            low.PEQGain_2 = spkrFile.GetDoubleSetting(section, "PEQ2Gain");

            // The high band takes three PEQs plus the SEQ and HEQ pairs, where the low band takes
            // only two PEQs and an LPFreq.
            section = "High Band";
            high.HPFreq = spkrFile.GetIntSetting(section, "HPFreq");
            high.Gain = spkrFile.GetDoubleSetting(section, "Gain");
            high.Delay = spkrFile.GetDoubleSetting(section, "Delay");
            high.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            high.PEQQ_1 = spkrFile.GetDoubleSetting(section, "PEQ1Q");
            high.PEQGain_1 = spkrFile.GetDoubleSetting(section, "PEQ1Gain");
            high.PEQFreq_2 = spkrFile.GetIntSetting(section, "PEQ2Freq");
            high.PEQQ_2 = spkrFile.GetDoubleSetting(section, "PEQ2Q");
            high.PEQGain_2 = spkrFile.GetDoubleSetting(section, "PEQ2Gain");
            high.PEQFreq_3 = spkrFile.GetIntSetting(section, "PEQ3Freq");
            high.PEQQ_3 = spkrFile.GetDoubleSetting(section, "PEQ3Q");
            high.PEQGain_3 = spkrFile.GetDoubleSetting(section, "PEQ3Gain");
            high.SEQFreq = spkrFile.GetIntSetting(section, "SEQFreq");
            high.SEQGain = spkrFile.GetDoubleSetting(section, "SEQGain");
            high.HEQFreq = spkrFile.GetIntSetting(section, "HEQFreq");
            high.HEQGain = spkrFile.GetDoubleSetting(section, "HEQGain");
        }

        /// <summary>
        ///  Note: To make SpeakerLibrary layout work, should always send bi-amp parameters to the JSD-100 first.
        ///  
        ///  SpeakerLibrary dBA file Example:
        ///  
        ///  [Model]
        ///  Name = Triamp UIB SL560 (WIP)
        ///  Manufacturer = LoudSpeaker Library
        ///  Bands = 3
        ///  
        ///  [HP Filter]
        ///  HPF = 35
        ///  HPQ = 0.707 
        ///  
        ///  [Low Band]
        ///  LPFreq = 40
        ///  Gain = -35
        ///  Delay = 0.0011783219
        ///  PEQ1Freq = 20
        ///  PEQ1Q = 0.5
        ///  PEQ1Gain = -30
        ///  
        ///  [Mid Band]
        ///  HPFreq = 35
        ///  LPFreq = 791
        ///  Gain = -35
        ///  Delay = 0.0011138972
        ///  PEQ1Freq = 93
        ///  PEQ1Q = 13.7
        ///  PEQ1Gain = 3.4
        ///  PEQ2Freq = 259
        ///  PEQ2Q = 8.7
        ///  PEQ2Gain = -10
        ///  
        ///  [High Band]
        ///  HPFreq = 754
        ///  Gain = -28
        ///  Delay = 0.0008559027
        ///  PEQ1Freq = 1099
        ///  PEQ1Q = 1.5
        ///  PEQ1Gain = -10
        ///  PEQ2Freq = 2099
        ///  PEQ2Q = 2
        ///  PEQ2Gain = -1.6
        ///  PEQ3Freq = 15407
        ///  PEQ3Q = 17.5
        ///  PEQ3Gain = -5.6
        ///  SEQFreq = 19299
        ///  SEQGain = 5.6
        ///  HEQFreq = 18107
        ///  HEQGain = 3.1       
        /// </summary>        
        private void LoadTriampSpeaker(IniParser spkrFile, Channel.Channels channel)
        {
            // Same index mapping as the biamp loader, with the Mid band added. The low band here
            // reads a single PEQ, while in biamp it reads two.
            int channelIndex = (int)channel;
            var xo = _auditorium.Config.CrossoverCol[channelIndex];
            var low = _auditorium.Config.CrossoverCol[channelIndex].BandCol[(int)Crossover.Bands.Low];
            var mid = _auditorium.Config.CrossoverCol[channelIndex].BandCol[(int)Crossover.Bands.Mid];
            var high = _auditorium.Config.CrossoverCol[channelIndex].BandCol[(int)Crossover.Bands.High];

            string section = "HP Filter";
            xo.HighPassFilter.HPFreq = spkrFile.GetIntSetting(section, "HPF");
            xo.HighPassFilter.HP_Q = spkrFile.GetDoubleSetting(section, "HPQ");

            section = "Low Band";
            low.LPFreq = spkrFile.GetIntSetting(section, "LPFreq");
            low.Gain = spkrFile.GetDoubleSetting(section, "Gain");
            low.Delay = spkrFile.GetDoubleSetting(section, "Delay");
            low.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            low.PEQQ_1 = spkrFile.GetDoubleSetting(section, "PEQ1Q");
            low.PEQGain_1 = spkrFile.GetDoubleSetting(section, "PEQ1Gain");

            // The mid band is the only band given both an HPFreq and an LPFreq, its two crossover
            // edges.
            section = "Mid Band";
            mid.HPFreq = spkrFile.GetIntSetting(section, "HPFreq");
            mid.LPFreq = spkrFile.GetIntSetting(section, "LPFreq");
            mid.Gain = spkrFile.GetDoubleSetting(section, "Gain");
            mid.Delay = spkrFile.GetDoubleSetting(section, "Delay");
            mid.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            mid.PEQQ_1 = spkrFile.GetDoubleSetting(section, "PEQ1Q");
            mid.PEQGain_1 = spkrFile.GetDoubleSetting(section, "PEQ1Gain");
            mid.PEQFreq_2 = spkrFile.GetIntSetting(section, "PEQ2Freq");
            mid.PEQQ_2 = spkrFile.GetDoubleSetting(section, "PEQ2Q");
            mid.PEQGain_2 = spkrFile.GetDoubleSetting(section, "PEQ2Gain");

            section = "High Band";
            // Unlike the biamp load, PEQ3 is not read here, even when the file holds it: in triamp
            // its unit filter (15) is the mid band's PEQ2, so the high band's third PEQ is off.
            high.HPFreq = spkrFile.GetIntSetting(section, "HPFreq");
            high.Gain = spkrFile.GetDoubleSetting(section, "Gain");
            high.Delay = spkrFile.GetDoubleSetting(section, "Delay");
            high.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            high.PEQQ_1 = spkrFile.GetDoubleSetting(section, "PEQ1Q");
            high.PEQGain_1 = spkrFile.GetDoubleSetting(section, "PEQ1Gain");
            high.PEQFreq_2 = spkrFile.GetIntSetting(section, "PEQ2Freq");
            high.PEQQ_2 = spkrFile.GetDoubleSetting(section, "PEQ2Q");
            high.PEQGain_2 = spkrFile.GetDoubleSetting(section, "PEQ2Gain");
            high.SEQFreq = spkrFile.GetIntSetting(section, "SEQFreq");
            high.SEQGain = spkrFile.GetDoubleSetting(section, "SEQGain");
            high.HEQFreq = spkrFile.GetIntSetting(section, "HEQFreq");
            high.HEQGain = spkrFile.GetDoubleSetting(section, "HEQGain");
        }
    }
}
