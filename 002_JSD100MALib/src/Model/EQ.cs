using System;
using System.Windows;
using System.Collections.ObjectModel;

using JSD100MALib.Properties;

namespace JSD100MALib.Model {
	/// <summary>
	/// One equalizer set for one channel: the Bass band, the notch bands and the Treble band, plus
	/// an overall gain. The list is built from the EQBand.Bands enum, so the bands are stored in
	/// enum order.
	/// </summary>
	[Serializable]
	public class EQ : BindableObject {
		/// <summary>
		/// Shared by every instance and filled once by the static constructor with the four set
		/// values, in order. It is a list of choices for binding, not the equalizer data.
		/// </summary>
		public static ObservableCollection<EQSetType> EQSet;
		[NonSerialized]
		private Auditorium _auditorium;
		private EQSetType _set;
		private Channel _channel;
		private double _gain;				// per set for each channel
		private ObservableCollection<EQBand> _bands;

		public enum EQSetType {
			EQSet1 = 0,
			EQSet2 = 1,
			EQSet3 = 2,
			EQSet4 = 3,
			/// <summary>The last set, whose name is exchanged with the numbered sets.</summary>
			ParametricEQ = 3,
			/// <summary>End marker of the set loops.</summary>
			Invalid = 4
		}

		public enum ParameterType {
			Freq = 0,
			Gain = 1,
			Q = 2
		}

		public enum EQPattern {
			PatternFlat = 0,
			PatternPeakToPeak = 1,
			PatternZigZag = 2,
			PatternXCurve = 3,
			PatternAutoEQ = 4
		}

		static EQ() {
			EQSet = new ObservableCollection<EQSetType>();
			// This loop relies on EQSetType having consecutive values from EQSet1 to EQSet4. A new
			// set value must fit that range or it will be left out.
			for (EQSetType i = EQSetType.EQSet1; i <= EQSetType.EQSet4; ++i) {
				EQSet.Add(i);
			}
		}

		private string[] _name = {"Set 1", "Set 2", "Set 3", "Set 4"};

		public EQ(EQSetType set, Channel channel) {
			_set = set;
			_channel = channel;
			_gain = 0.0;
			_bands = new ObservableCollection<EQBand>();
			// The band list is indexed by (int)band everywhere below. Bass therefore has to be the
			// first enum value and Treble the last, with no gaps between them.
			for (EQBand.Bands band = EQBand.Bands._Bass; band <= EQBand.Bands._Treble; ++band) {
				_bands.Add(new EQBand(_set, _channel, band));
			}
		}

		/// <summary>
		/// Called to reference to the Auditorium that owns this EQ object.
		/// </summary>
		/// <param name="auditorium">The Auditorium</param>
		internal void AssignAuditorium(Auditorium auditorium) {
			_auditorium = auditorium;

			// now inform my band members
			foreach (EQBand band in _bands) {
				band.AssignAuditorium(auditorium);
			}
		}

		public ObservableCollection<EQBand> Bands { get {return _bands; } }

		/// <summary>
		/// Called by user or Auditorium class to generate the device
		/// command string for this EQ set.  It is expected that the caller
		/// will add an appropriate command prefix.
		/// </summary>
		/// <returns>The string to send to the device</returns>
		public String ReportEqConfiguration() {
			// The formatted comment line is overwritten on the next line, so it never reaches the
			// device.
			String eqSetStr = String.Format("# EQ {0} channel, CH{1}.\r\n", _channel.Name, _channel.ChannelNumber);
			// send Set command
			eqSetStr = String.Format("jsd100.sys.eq_set\t{0}\t{1}", ((int)_set).ToString(), _channel.ChannelIndex);

			// The field order is the notches from _40 up to just before Treble, then Bass, then
			// Treble, then the overall gain. GetEQResp reads the reply in this same order.
			EQBand.Bands band;
			// send notch0, notch1... (40Hz to 16kHz)
			for (band = EQBand.Bands._40; band < EQBand.Bands._Treble; ++band) {
				eqSetStr += "\t" + _bands[(int)band].Value.ToUnitLong().ToString();
			}
			// send lf_gain and hf_gain (Bass and Treble gain)
			eqSetStr += "\t" + _bands[(int)EQBand.Bands._Bass].Value.ToUnitLong().ToString();
			eqSetStr += "\t" + _bands[(int)EQBand.Bands._Treble].Value.ToUnitLong().ToString();
			// send overall gain
			eqSetStr += "\t" + _gain.ToUnitLong().ToString() + "\r\n";
			return eqSetStr;
		}

		/// <summary>
		/// For use on connect or when setting local view to match hardware
		/// </summary>
		public void ExchangeDeviceParams(bool send) {
			// When send is false, only the set and channel go out, which works as a query. The
			// reply is then parsed into the bands.
			String eqSetStr = String.Format("jsd100.sys.eq_set\t{0}\t{1}", ((int)_set).ToString(), _channel.ChannelIndex);

			if(send) {
				EQBand.Bands band;

				// send notch0, notch1... (40Hz to 16kHz)
				for (band = EQBand.Bands._40; band <= EQBand.Bands._16000; ++band) {
					eqSetStr += "\t" + _bands[(int)band].Value.ToUnitLong();
				}
				// send lf_gain and hf_gain (Bass and Treble gain)
				eqSetStr += "\t" + _bands[(int)EQBand.Bands._Bass].Value.ToUnitLong();
				eqSetStr += "\t" + _bands[(int)EQBand.Bands._Treble].Value.ToUnitLong();
				// send overall gain
				eqSetStr += "\t" + _gain.ToUnitLong();
            }

			// This needs AssignAuditorium to have been called first, because _auditorium is not
			// serialized and is null until it is assigned.
			JSDCommand cmd = new JSDCommand(_auditorium.Connection, eqSetStr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
			if(cmd.WaitForResponse() && !send) {
				GetEQResp(cmd);
			}
		}

		/// <summary>
		/// Called only from Auditorium.UpdateDelta
		/// </summary>
		/// <param name="delta">The output flags bitfield from poll or returned from server</param>
		internal void UpdateDelta(long delta) {
			// Bit 2 of delta marks an EQ change. The LFE channel never exchanges EQ here.
			if (((delta & (long)Connection.DeltaFlags.Equalization) != 0) && (_channel.ChannelId != Channel.Channels.LFE)) {
				string eqSetStr;
				// disregarding 'delta' we will send command matching the EQ
				if (_set == _auditorium.Config.GetCurrentEqSet()) {
					// The set number -1 is used in place of the set index when this set is the
					// current one.
					eqSetStr = string.Format("jsd100.sys.eq_set\t-1\t{0}", _channel.ChannelIndex);
				} else {
					eqSetStr = string.Format("jsd100.sys.eq_set\t{0}\t{1}", ((int)_set).ToString(), _channel.ChannelIndex);
				}
				JSDCommand cmd = new JSDCommand(_auditorium.Connection, eqSetStr);
				JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
				if (cmd.WaitForResponse()) {
					GetEQResp(cmd);
				}
			}
		}

		/// <summary>
		/// The reply fields have to arrive in the order notches, Bass, Treble, gain. A field that
		/// fails to parse or is out of range is logged but still applied. A failed parse gives 0
		/// and an out-of-range value is kept, because val is assigned either way.
		/// </summary>
		private void GetEQResp(JSDCommand cmd) {
			long val;
			var rslt = cmd.Result.GetEnumerator();
			// parse notch values
			for (EQBand.Bands band = EQBand.Bands._40; band < EQBand.Bands._Treble; ++band) {
				rslt.MoveNext();
				// The band limit of ±600 device units equals the pattern limits in ApplyPattern.
				if (!Int64.TryParse(rslt.Current.Trim(), out val) || val < -600 || val > 600) {
					JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed, rslt.Current, cmd.ToCommandString().TrimEnd('\r')));
				}
				_bands[(int)band].ValueOnly = val.FromUnitLong();
			}
			// parse bass value
			rslt.MoveNext();
			if (!Int64.TryParse(rslt.Current.Trim(), out val) || val < -600 || val > 600) {
				JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed, rslt.Current, cmd.ToCommandString().TrimEnd('\r')));
			}
			_bands[(int)EQBand.Bands._Bass].ValueOnly = val.FromUnitLong();
			// parse treble value
			rslt.MoveNext();
			if (!Int64.TryParse(rslt.Current.Trim(), out val) || val < -600 || val > 600) {
				JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed, rslt.Current, cmd.ToCommandString().TrimEnd('\r')));
			}
			_bands[(int)EQBand.Bands._Treble].ValueOnly = val.FromUnitLong();
			// parse global gain value
			rslt.MoveNext();
			// The overall gain has a different range from the bands: -2200 to 800 device units.
			if (!Int64.TryParse(rslt.Current.Trim(), out val) || val < -2200 || val > 800) {
				JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed, rslt.Current, cmd.ToCommandString().TrimEnd('\r')));
			}
			_gain = val.FromUnitLong();
			// ValueOnly is set on the bands and _gain is set directly, so nothing is sent back to
			// the device while applying a reply.
			RaisePropertyChanged("Gain");
		}

		/// <summary>
		/// Sends the notch and bass and treble settings for this EQ set.
		/// This method is used when notch patterns are applied and the entire
		/// set should be sent.
		/// </summary>
		public void SendEqBandSet() {
			// When the connection is down nothing is sent and the local values stay as they are.
			if (_auditorium.Connection.Connected) {
				String eqSetStr = String.Format("jsd100.sys.eq_set\t{0}\t{1}", ((int)_set).ToString(), _channel.ChannelIndex);

				EQBand.Bands band;
				// send notch0, notch1... (40Hz to 16kHz)
				for (band = EQBand.Bands._40; band <= EQBand.Bands._16000; ++band) {
					eqSetStr += "\t" + _bands[(int)band].Value.ToUnitLong();
				}
				// send lf_gain and hf_gain (Bass and Treble gain)
				eqSetStr += "\t" + _bands[(int)EQBand.Bands._Bass].Value.ToUnitLong();
				eqSetStr += "\t" + _bands[(int)EQBand.Bands._Treble].Value.ToUnitLong();
				// send overall gain
				eqSetStr += "\t" + _gain.ToUnitLong();
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, eqSetStr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
			}
		}

		public bool PatternChanged {
			get {
				// dummy that always reports a change
				return true;
			}
		}

		public double Gain {
			get { return _gain; }
			set {
				if (_gain != value) {
					_gain = value;
					// The write is passed to the channel, which does the device I/O. _gain is
					// updated first so the channel sees the new value.
					_channel.Gain = value;		// we can I/O now (called from property pane)
				}
			}
		}

		public double GainValueOnly {
			get { return _gain; }
			set {
				_gain = value;
				RaisePropertyChanged("Gain");	// we're only to update data value, do not I/O (called from XML before we can I/O)
			}
		}

		/// <summary>
		/// Every band assignment here goes through Value, which is the setter that can do I/O. LFE
		/// is left untouched.
		/// </summary>
		public void ApplyPattern(EQPattern pattern) {
			const Int64 maxlimit = 600;
			const Int64 minlimit = -600;
			double sweeper;
			bool direction = false;

			// we don't deal with LFE channel
			if (_channel.ChannelId == Channel.Channels.LFE)
				return;

			switch (pattern) {
				case EQPattern.PatternFlat:
					// we'll reset all to 0 gain
					foreach (EQBand band in Bands) {
						band.ResetGain();
					}
					break;
				case EQPattern.PatternPeakToPeak:
					sweeper = maxlimit.FromUnitLong();
					foreach (EQBand band in Bands) {
						// we skip bass and treble bands, swinging peak to peak between neighbouring bands
						if (band.Band != EQBand.Bands._Bass && band.Band != EQBand.Bands._Treble) {
							// The sign flips before each assignment, so the first notch gets the
							// negative limit and the following notches alternate between the
							// limits.
							sweeper = -sweeper;
							band.Value = sweeper;
						}
					}
					break;

				case EQPattern.PatternZigZag:
					sweeper = maxlimit.FromUnitLong();
					foreach (EQBand band in Bands) {
						// we skip bass and treble bands, stepping down and up between the limits
						if (band.Band != EQBand.Bands._Bass && band.Band != EQBand.Bands._Treble) {
							// The value starts at the maximum and goes down by 1.0 per notch,
							// reversing at either limit. Direction only flips when the value lands
							// exactly on a limit converted from units.
							sweeper += (direction) ? 1.0 : -1.0;
							band.Value = sweeper;
							if (sweeper == maxlimit.FromUnitLong() || sweeper == minlimit.FromUnitLong()) {
								direction = !direction;
							}
						}
					}
					break;

				case EQPattern.PatternXCurve:
					foreach (EQBand band in Bands) {
						switch (band.Band) {
							case EQBand.Bands._Bass:
								band.Value = -3.0;
								break;
							case EQBand.Bands._40:
								band.Value = -2.0;
								break;
							case EQBand.Bands._50:
								band.Value = -1.0;
								break;
							case EQBand.Bands._2500:
								band.Value = -1.0;
								break;
							case EQBand.Bands._3150:
								band.Value = -2.0;
								break;
							case EQBand.Bands._4000:
								band.Value = -3.0;
								break;
							case EQBand.Bands._5000:
								band.Value = -4.0;
								break;
							case EQBand.Bands._6300:
								band.Value = -5.0;
								break;
							case EQBand.Bands._8000:
								band.Value = -6.0;
								break;
							case EQBand.Bands._10000:
								band.Value = -7.0;
								break;
							case EQBand.Bands._12500:
								band.Value = -9.0;
								break;
							case EQBand.Bands._16000:
								band.Value = -11.0;
								break;
							case EQBand.Bands._Treble:
								band.Value = -12.0;
								break;
							default:
								// all other bands are set to 0
								band.Value = 0.0;
								break;
						}
					}
					break;
				case EQPattern.PatternAutoEQ:
					foreach (EQBand band in Bands) {
						switch (band.Band) {
							case EQBand.Bands._Bass:
								band.Value = -6.0;
								break;
							case EQBand.Bands._40:
								band.Value = -3.0;
								break;
							case EQBand.Bands._50:
								band.Value = -1.0;
								break;
							case EQBand.Bands._16000:
								band.Value = -3.0;
								break;
							case EQBand.Bands._Treble:
								band.Value = -6.0;
								break;
							default:
								// all other bands are set to 0
								band.Value = 0.0;
								break;
						}
					}
					break;
			}

			// The set is only saved when connected, so patterns applied offline stay local.
			if (_auditorium.Connection.Connected) {
				_auditorium.Config.SaveEqSet();
			}
			RaisePropertyChanged("PatternChanged");
		}
		public string Name {
			// This always returns "Test", whatever the set is.
			get { return "Test"; }
		}

		public EQSetType Set {
			get { return _set; }
		}
	}
}
