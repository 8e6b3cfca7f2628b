/*
 * Holds one channel's crossover settings: four bands, stored in the order of the Bands enum, plus
 * a separate high-pass filter, each given defaults that depend on the channel. CrossoverType
 * decides which bands are active, which filter controls are enabled and whether the crossover is
 * available. It bases this on the channel, the requested mode and, when an auditorium is set, that
 * auditorium's output board and channel configuration. ExchangeDeviceParams,
 * ReportCrossoverChannelConfiguration and VisibleState read the auditorium's configuration, so
 * AssignAuditorium must run before them. The auditorium reference and YMIN are not serialized, and
 * AssignAuditorium restores them.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace JSD100MALib.Model{
[Serializable()]
	public class Crossover : BindableObject
	{
		/// <summary>
		/// Each value doubles as an index into _bands, and numBands (4) is the bound of every loop
		/// over the bands.
		/// </summary>
		public enum Bands : int {Low=0,Mid,High,Ex,numBands};
		public Crossover(Channel.Channels channel, bool crossoverAvail)
		{
			_channel = channel;
			// _channelXoverAvail keeps the constructor's value for the object's whole life, while
			// _crossoverAvail starts out equal to it and is later changed by CrossoverType.
			_channelXoverAvail = _crossoverAvail = crossoverAvail;
			_bands = new ObservableCollection<CrossoverBand>();
			// Bands are added in enum order, so _bands[(int)b] is band b; the indexing used
			// throughout the class depends on this.
			for(Bands j = Bands.Low; j < Bands.numBands; j++)
			{
				_bands.Add(new CrossoverBand(channel, j, crossoverAvail));
			}
			_HighPass = new CrossoverHighPass (channel);
			_YMIN = -60.0;
			setDefaultSettings();
		}
		private void setDefaultSettings()
		{
			CrossoverBand LBand = _bands[(int)Bands.Low];
			CrossoverBand MBand = _bands[(int)Bands.Mid];
			CrossoverBand HBand = _bands[(int)Bands.High];
			CrossoverBand ExBand = _bands[(int)Bands.Ex];
				
			_HighPass.HPFreq = 25;
			_HighPass.HP_Q = 0.707;
			// LSS and RSS get a full-range Low band from 20 Hz to 20 kHz, LFE only opens the Mid
			// band's low-pass to 20 kHz, and every other channel splits Low and Mid at 200 Hz and
			// Mid and High at 1600 Hz.
			if(_channel == Channel.Channels.LSS || _channel == Channel.Channels.RSS)
			{
				LBand.HPFreq = 20; LBand.LPFreq = 20000;
			}
			else if(_channel == Channel.Channels.LFE)
			{
				MBand.LPFreq = 20000;
			}
			else
			{
				LBand.LPFreq = 200;
				MBand.LPFreq = 1600;
			}
			LBand.Gain = 0; LBand.Delay = 0; LBand.PEQFreq_1 = 60; LBand.PEQQ_1 = 2.0; LBand.PEQGain_1 = 0;
			MBand.HPFreq = 316; MBand.Gain = 0; MBand.Delay = 0; 
			MBand.PEQFreq_1 = 800; MBand.PEQQ_1 = 1.0; MBand.PEQGain_1 = 0; MBand.PEQFreq_2 = 800; MBand.PEQQ_2 = 1.0; MBand.PEQGain_2 = 0;
			if(_channel == Channel.Channels.LSS || _channel == Channel.Channels.RSS)
			{
				ExBand.HPFreq = 20; ExBand.LPFreq = 20000;
			}
			else
			{
				HBand.HPFreq = 2500; HBand.LPFreq = 1600;
			}
			HBand.Gain = 0; HBand.Delay = 0; 
			HBand.SEQFreq = 10000; HBand.HEQFreq = 10000; HBand.SEQGain = 0; HBand.HEQGain = 0; 
			HBand.PEQFreq_1 = 3000; HBand.PEQQ_1 = 1.0; HBand.PEQGain_1 = 0; 
			HBand.PEQFreq_2 = 3000; HBand.PEQQ_2 = 0.0; HBand.PEQGain_2 = 0; 
			HBand.PEQFreq_3 = 3000; HBand.PEQQ_3 = 1.0; HBand.PEQGain_3 = 0;
			ExBand.Gain = 0; ExBand.Delay = 0; ExBand.PEQFreq_1 = 60; ExBand.PEQQ_1 = 2.0; ExBand.PEQGain_1 = 0;
			ChannelGain = 0;
		}
		/// <summary>
		/// Passes the send flag on to the bands. In the configurations 1.0, 7.1 Stage, 7.1 Ex,
		/// 13.1, 15.1 and INVALID only the Low band takes part; in all others every band does.
		/// _auditorium is dereferenced, so AssignAuditorium must have been called.
		/// </summary>
		public void ExchangeDeviceParams(bool send)
		{
			// Goes through the YMIN setter, so a change from the current value raises a YMIN
			// notification.
			YMIN = -60.0;
			if(_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls1_0||
				_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1Stage||
				_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1Ex||
				_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1||
				_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls15_1||
				_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.INVALID)
			{
				_bands[(int)Bands.Low].ExchangeDeviceParams(send);
			}
			else
			{
				foreach (CrossoverBand band in BandCol)
				{
					band.ExchangeDeviceParams(send);
				}
			}
		}
		public ObservableCollection<CrossoverBand> BandCol{ get{ return _bands; } }
		/// <summary>
		/// Call this after construction and again after deserialization. It hands the auditorium to
		/// every band and to the high pass, and resets _YMIN, which is NonSerialized and so comes
		/// back as 0.
		/// </summary>
		internal void AssignAuditorium(Auditorium auditorium)
		{
			_auditorium = auditorium;
			for(Bands j = Bands.Low; j < Bands.numBands; j++)
			{
				_bands[(int)j].AssignAuditorium(_auditorium);
			}
			_HighPass.AssignAuditorium(_auditorium);
			_YMIN = -60.0;
		}
		/// <summary>
		/// Returns an empty string while the crossover is unavailable. Otherwise it joins the band
		/// reports: only the Low band for the same configuration set that ExchangeDeviceParams
		/// uses, else all four bands in enum order.
		/// </summary>
		public string ReportCrossoverChannelConfiguration()
		{
			string report = "";
			if(_crossoverAvail)
			{
				if(_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls1_0||
					_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1Stage||
					_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1Ex||
					_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1||
					_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls15_1||
					_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.INVALID)
				{
					report += _bands[(int)Bands.Low].ReportCrossoverBandConfiguration();
				}
				else
				{
					for(Bands j = Bands.Low; j < Bands.numBands; j++)
					{
						report += _bands[(int)j].ReportCrossoverBandConfiguration();
					}
				}
			}
			return (report);
		}
		private void SetBandsAvailability(bool available)
		{
			for(Bands j = Bands.Low; j < Bands.numBands; j++)
			{
				_bands[(int)j].CrossoverAvailable = available;
			}
		}
		/// <summary>
		/// Applies a crossover mode. A channel created without crossover only has its Ex band
		/// deactivated; LFE and the other channels take separate branches below.
		/// </summary>
		public void CrossoverType(CrossoverCollection.CrossoverTypes mode)
		{
			if(_channelXoverAvail)
			{
				if(_channel != Channel.Channels.LFE)
				{
					_HighPass.HPFilterEnable = true;
					if(_channel == Channel.Channels.LSS || _channel == Channel.Channels.RSS)
					{
						_bands[(int)Bands.Ex].BandActive = true;
					}
					else
					{
						_bands[(int)Bands.Ex].BandActive = false;
					}
					// Triamp activates Mid and turns off the second Low and third High parametric
					// stages; Biamp does the reverse. Any other mode leaves these flags as they
					// are.
					if(mode == CrossoverCollection.CrossoverTypes.Triamp)
					{
						_bands[(int)Bands.Mid].BandActive = true;
						_bands[(int)Bands.Low].ParametricEnable_2 = false;
						_bands[(int)Bands.High].ParametricEnable_3 = false;
						foreach (CrossoverBand band in BandCol)
						{
							band.CrossoverType = CrossoverCollection.CrossoverTypes.Triamp;
						}
					}
					else if(mode == CrossoverCollection.CrossoverTypes.Biamp)
					{
						_bands[(int)Bands.Mid].BandActive = false;
						_bands[(int)Bands.Low].ParametricEnable_2 = true;
						_bands[(int)Bands.High].ParametricEnable_3 = true;
						foreach (CrossoverBand band in BandCol)
						{
							band.CrossoverType = CrossoverCollection.CrossoverTypes.Biamp;
						}
					}
					// For LSS and RSS every filter control is disabled, and the mode falls back to
					// NoXover unless the board is AES_EBU32 and the configuration is a triamp one.
					// For example, LSS on an Analog16 board with Triamp ends up as NoXover with
					// the crossover unavailable. Without an auditorium the requested mode is kept.
					if(_channel == Channel.Channels.LSS || _channel == Channel.Channels.RSS)
					{
						_bands[(int)Bands.Mid].BandActive = false;
						foreach (CrossoverBand band in BandCol)
						{
							band.ParametricEnable_0 = false;
							band.ParametricEnable_1 = false;
							band.ParametricEnable_2 = false;
							band.ParametricEnable_3 = false;
							band.HEQFreqEnable = false;
							band.SEQFreqEnable = false;
							band.LPFreqEnable = false;
							band.HPFreqEnable = false;
						}
						if(_auditorium != null)
						{
							if(_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU32)
							{
								if(_auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls5_1Triamp&&
									_auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls7_1TriampEx&&
									_auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls7_1TriampStage&&
									_auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls13_1Triamp)
								{
									mode = CrossoverCollection.CrossoverTypes.NoXover;
								}
							}
							else
							{
								mode = CrossoverCollection.CrossoverTypes.NoXover;
							}
						}
					}
					// The final mode, which may have been lowered to NoXover above, sets the
					// availability of the crossover and of every band.
					if(mode == CrossoverCollection.CrossoverTypes.NoXover || mode == CrossoverCollection.CrossoverTypes.Invalid)
					{
						SetBandsAvailability(false);
						CrossoverAvailable = false;
					}
					else
					{
						SetBandsAvailability(true);
						CrossoverAvailable = true;
					}
					// Overrides the Triamp or Biamp type assigned earlier, so the bands end up
					// with the possibly lowered mode.
					foreach (CrossoverBand band in BandCol)
					{
						band.CrossoverType = mode;
					}
				}
				else
				{
					// LFE branch: without an auditorium all bands are inactive. With one, Low is
					// always active. Mid and High are active only on an AES_EBU32 or Analog16
					// board when the mode is neither Biamp nor Triamp. Ex is never activated.
					foreach (CrossoverBand band in BandCol)
					{
						band.CrossoverType = mode;
						if(_auditorium != null)
						{
							if(band.Band == Bands.Low)
							{
								band.BandActive = true;
								if(_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1 || 
									_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls15_1)
								{
									// Low comes first in the collection, so for 13.1 and 15.1 the
									// loop stops right after setting Low active. The remaining
									// bands keep their previous type and enables, and Low skips
									// the disables below.
									break;
								}
							}
							else if(_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU32||
								_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Analog16)
							{
								if(band.Band == Bands.Ex)
								{
									band.BandActive = false;
								}
								else if(mode == CrossoverCollection.CrossoverTypes.Biamp ||
									mode == CrossoverCollection.CrossoverTypes.Triamp)
								{
									band.BandActive = false;
								}
								else
								{
									band.BandActive = true;
								}
							}
							else
							{
								band.BandActive = false;
							}
						}
						else
						{
							band.BandActive = false;
						}
						// ParametricEnable_0 is not cleared here, unlike in the LSS/RSS path.
						band.HPFreqEnable = false;
						band.LPFreqEnable = false;
						band.ParametricEnable_1 = false;
						band.ParametricEnable_2 = false;
						band.ParametricEnable_3 = false;
						band.SEQFreqEnable = false;
						band.HEQFreqEnable = false;
					}
					SetBandsAvailability(true);
					CrossoverAvailable = true;
				}
			}
			else
			{
				_bands[(int)Bands.Ex].BandActive = false;
			}
		}
		public Auditorium Auditorium
		{
			get
			{
				return _auditorium;
			}
		}
		public Channel.Channels ChannelName
		{
			get
			{
				return _channel;
			}
			set
			{
				_channel = value;
			}
		}
		public double ChannelGain
		{
			get
			{
				return _chGain;
			}
			set
			{
				// Passes the gain to all four bands only when it changes, and raises no
				// notification.
				if(value != _chGain)
				{
					_chGain = value;
					_bands[(int)Bands.Low].ChannelGain = _chGain;
					_bands[(int)Bands.Mid].ChannelGain = _chGain;
					_bands[(int)Bands.High].ChannelGain = _chGain;
					_bands[(int)Bands.Ex].ChannelGain = _chGain;
				}
			}
		}
		public bool CrossoverAvailable
		{
			get
			{
				return _crossoverAvail;
			}
			set
			{
				// Raises a notification only on an actual change.
				if(value != _crossoverAvail)
				{
					_crossoverAvail = value;
					RaisePropertyChanged("CrossoverAvailable");
				}
			}
		}
		/// <summary>
		/// LFE, LSS and RSS are always collapsed. LH and RH are shown only in the Stage and 13.1
		/// biamp and triamp configurations, which requires an auditorium. Any other channel is
		/// shown when it was constructed with crossover available, whatever CrossoverAvailable says
		/// now.
		/// </summary>
		public Visibility VisibleState
		{
			get
			{
				if(_channel == Channel.Channels.LFE || 
					_channel == Channel.Channels.LSS ||
					_channel == Channel.Channels.RSS)
				{
					return Visibility.Collapsed;
				}
				else if(_channel == Channel.Channels.LH || _channel == Channel.Channels.RH)
				{
					if(_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1BiampStage ||
						_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1TriampStage ||		
						_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1Biamp ||			
						_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1Triamp)
					{
						return Visibility.Visible;
					}
					else
					{
						return Visibility.Collapsed;
					}
				}
				else if(_channelXoverAvail == false)
				{
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
		}
		public CrossoverBand LowBand { get{ return _bands[(int)Bands.Low]; } }
		public CrossoverBand MidBand { get{ return _bands[(int)Bands.Mid]; } }
		public CrossoverBand HighBand { get{ return _bands[(int)Bands.High]; } }
		public CrossoverBand ExBand { get{ return _bands[(int)Bands.Ex]; } }
		public CrossoverHighPass HighPassFilter { get { return _HighPass;} }
		public double YMIN
		{
			get { return _YMIN; }
			set
			{
				// Both values are truncated toward zero before they are compared and stored:
				// setting -60.7 stores -60, and setting -60.4 while the value is -60 changes
				// nothing and raises nothing.
				int currentYMin = (int)_YMIN;
				int newYMin = (int)value;
				if(currentYMin != newYMin)
				{
					_YMIN = newYMin;
					RaisePropertyChanged("YMIN");
				}
			}
		}
		private CrossoverHighPass _HighPass;
		private ObservableCollection<CrossoverBand> _bands;
		/// <summary>
		/// Fixed at construction; read by CrossoverType and VisibleState.
		/// </summary>
		private bool _channelXoverAvail;
		private bool _crossoverAvail;
		private double _chGain;
		/// <summary>
		/// NonSerialized, so after deserialization both fields are default until AssignAuditorium
		/// runs.
		/// </summary>
		[NonSerialized] private double _YMIN;
		private Channel.Channels _channel;
		[NonSerialized] private Auditorium _auditorium;
	}
}
