/*
 * Holds the configuration of one auditorium's unit and keeps it in step with a connected unit
 * through tab-separated jsd100.sys commands. The configuration covers formats, channels,
 * crossovers, a channel-by-set grid of EQs, headroom, AES output rate, NTP and SNMP settings. A
 * Config is built with defaults, loaded through ConfigFile or binary deserialization, or imported
 * from a fixed JSD-80 byte layout. AssignAuditorium has to run before the views, selected-item
 * properties or unit commands are used, because it creates the collection views and wires their
 * current-item events. Setters store a value, raise a change and send a command only while not
 * deferred and connected; ExchangeDeviceParams and UpdateDelta query the unit and hand replies to
 * the Get...Resp parsers. SD-card backup runs on a worker thread guarded by a mutex and two
 * events, and the flash save completes in a response callback.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using JSD100MALib.Properties;

namespace JSD100MALib.Model
{
	/// <summary>
	/// Serializable with IDeserializationCallback: fields marked NonSerialized come back null or
	/// default after deserialization and are rebuilt in AssignAuditorium, which OnDeserialization
	/// calls.
	/// </summary>
	[Serializable]
	public class Config : BindableObject, IDeserializationCallback
	{
		/// <summary>
		/// Read timeout that SaveUnitSettings applies to the connection for the save_settings
		/// command; saveSettings_ResponseReceived restores the connection's normal timeout when the
		/// reply arrives.
		/// </summary>
		private const int _saveSettingsTimeout = 3000;

		private const ChannelConfiguration DefaultChannelConfig = ChannelConfiguration.Chnls15_1;

		/// <summary>
		/// Full path of the speaker library file; SpkrLibFileName returns only the part after the
		/// last backslash.
		/// </summary>
		[NonSerialized]
		private string _spkrLibFileName;

		/// <summary>
		/// Display names indexed by ChannelConfiguration value, shared by all instances and filled
		/// once by the static constructor; SetActiveChannels copies the matching entry into
		/// _channelConfigText.
		/// </summary>
		[NonSerialized]
		private static string[] channelConfigText;

		private string _channelConfigText;

		/// <summary>
		/// Choices offered for the AES output rate, filled by the constructor and by
		/// AssignAuditorium when null.
		/// </summary>
		[NonSerialized]
		private ObservableCollection<AesOutputSampleRates> _aesOutputSampleRatesCol;

		/// <summary>
		/// Selected AES output rate; the setter sends it through ToAesSampleRate and
		/// GetAesOutputSampleRateResp stores the unit's reply.
		/// </summary>
		private AesOutputSampleRates _aesOutputSampleRate;

		private string _ntpIpAddress;

		private bool _ntpEnable;

		private string _snmpCommunityWrite;

		private string _snmpCommunityRead;

		private string _snmpContact;

		private string _snmpDescription;

		private string _snmpLocation;

		private string _snmpName;

		/// <summary>
		/// Owning auditorium, reached for its connection, unit control, status display and current
		/// Config; set by AssignAuditorium and not serialized, so members that talk to the unit
		/// need AssignAuditorium to have run first.
		/// </summary>
		[NonSerialized]
		private Auditorium _auditorium;

		private TheaterInfo _theaterInfo;

		/// <summary>
		/// Created afresh in every AssignAuditorium call rather than serialized.
		/// </summary>
		[NonSerialized]
		private NetworkInfo _networkInfo;

		/// <summary>
		/// Format the unit starts in after power-up; sent as its integer value in the
		/// power_up_input_format command.
		/// </summary>
		private Format.Formats _powerOnFormat;

		/// <summary>
		/// Shared list behind PowerOnFormats, the same instance for every Config; ImportFromJSD80
		/// takes entry 0 when the file's power-on flag is set.
		/// </summary>
		[NonSerialized]
		private static ObservableCollection<Format.Formats> _powerOnFormats;

		/// <summary>
		/// Default collection view over _formats, set in AssignAuditorium; its current item decides
		/// the current format and therefore the EQ set in use.
		/// </summary>
		[NonSerialized]
		private ListCollectionView _formatsView;

		/// <summary>
		/// One Format per format type, added in enum order by the constructor, so lookups such as
		/// _formats[(int)fmt] use the type as the position.
		/// </summary>
		private FormatCollection _formats;

		/// <summary>
		/// Default collection view over _channels; its current item is the selected channel used by
		/// SelectedChannel, SelectedCrossover and SelectedEQ.
		/// </summary>
		[NonSerialized]
		private ListCollectionView _channelView;

		/// <summary>
		/// Channels and crossovers are added in the same loop in the constructor, so the same
		/// position in both collections refers to the same channel.
		/// </summary>
		private ChannelCollection _channels;

		private CrossoverCollection _crossovers;

		/// <summary>
		/// Two-dimensional grid of EQ objects, first index channel and second EQ set, so every
		/// access in this class is GetValue(channel, set).
		/// </summary>
		private Array _eqs;

		/// <summary>
		/// Headroom in UI units; _unitHeadroom holds the integer form exchanged with the unit, and
		/// the Headroom setter and GetHeadroomResp update the two together.
		/// </summary>
		private double _headroom;

		private long _unitHeadroom;

		/// <summary>
		/// Current speaker layout; every change goes through SetActiveChannels so channel activity,
		/// crossover type and display text follow it.
		/// </summary>
		private ChannelConfiguration _channelConfig;

		/// <summary>
		/// When true, setters change only local state and send nothing; setters read the flag on
		/// the auditorium's current Config, not necessarily on this instance.
		/// </summary>
		[NonSerialized]
		private bool _deferUnitUpdate;

		/// <summary>
		/// Auditorium handed to a Config while loading; Load sets it before reading, and both
		/// OnDeserialization and ImportFromJSD80 read it because neither receives the auditorium as
		/// an argument.
		/// </summary>
		[NonSerialized]
		private static Auditorium _serializingAuditorium;

		/// <summary>
		/// Mutex and two events for the SD-card backup; created lazily by BackupToSDCard and shared
		/// with the worker thread it starts.
		/// </summary>
		[NonSerialized]
		private Mutex _backupMutex;

		[NonSerialized]
		private AutoResetEvent _backupStart;

		[NonSerialized]
		private AutoResetEvent _backupComplete;

		/// <summary>
		/// Carry the options of SaveUnitSettings over to saveSettings_ResponseReceived, which runs
		/// later when the unit answers.
		/// </summary>
		[NonSerialized]
		private bool _disconnectAfterSaving;

		[NonSerialized]
		private bool _savingSDandFlashMsg;

		/// <summary>
		/// Changed in this class only by Save, which clears it after a successful write.
		/// </summary>
		[NonSerialized]
		private bool _isDirty;

		/// <summary>
		/// Unit-level settings built last in the constructor from this Config and its formats;
		/// public field, also reachable through UnitConfiguration.
		/// </summary>
		[NonSerialized]
		public UnitConfig _unitConfiguration;

		/// <summary>
		/// Cached values that BackSurroundsItemsAvail and LcRcItemsAvail push to every format when
		/// they change.
		/// </summary>
		[NonSerialized]
		private bool _backSurroundItemsAvail;

		[NonSerialized]
		private bool _LcRcItemsAvail;

		/// <summary>
		/// AES output rates, converted to and from the unit's text by ToAesSampleRate and
		/// FromAesSampleRate.
		/// </summary>
		public enum AesOutputSampleRates
		{
			AES48kHz,
			AES96kHz
		}

		/// <summary>
		/// Speaker layouts; the declared values 0 to 12 are also positions in the channelConfigText
		/// table, so a new value needs a table entry at the same position.
		/// </summary>
		public enum ChannelConfiguration
		{
			Chnls5_1,
			Chnls5_1Biamp,
			Chnls5_1Triamp,
			Chnls7_1Stage,
			Chnls7_1BiampStage,
			Chnls7_1TriampStage,
			Chnls7_1Ex,
			Chnls7_1BiampEx,
			Chnls7_1TriampEx,
			Chnls13_1,
			Chnls13_1Biamp,
			Chnls13_1Triamp,
			Chnls15_1,
			INVALID = -1,
			/// <summary>Not in the name table, so it takes the value after the last named one.</summary>
			Chnls1_0 = 13
		}

		/// <summary>
		/// Runs once per type, building the shared display-name table and the shared list of
		/// power-on choices.
		/// </summary>
		static Config()
		{
			// Order must follow ChannelConfiguration: entry 0 belongs to Chnls5_1 and entry 12,
			// the last, to Chnls15_1.
			channelConfigText = new string[]
			{
				"5.1",
				"5.1 Biamp",
				"5.1 Triamp",
				"7.1SDDS Lc/Rc",
				"7.1SDDS Biamp",
				"7.1SDDS Triamp",
				"7.1DS Lrs/Rrs",
				"Biamp Channels",
				"Triamp Channels",
				"13.1",
				"13.1 Biamp",
				"13.1 Triamp",
				"15.1 Channels"
			};

			// Entry 0 is LastSelected, followed by every format from FormatDig1 to FormatAnalog4.
			// The import relies on index 0 meaning LastSelected.
			Config._powerOnFormats = new ObservableCollection<Format.Formats>();
			Config._powerOnFormats.Add(Format.Formats.LastSelected);
			for (Format.Formats formatType = Format.Formats.FormatDig1;
				formatType <= Format.Formats.FormatAnalog4;
				formatType++)
			{
				Config._powerOnFormats.Add(formatType);
			}
		}

		/// <summary>
		/// Builds a default configuration with no auditorium attached: one Format per format type,
		/// one Channel and one Crossover per unit channel, and an EQ for every channel and set
		/// pair. AssignAuditorium has to follow before the object is bound to views or used with a
		/// unit.
		/// </summary>
		public Config()
		{
			this._theaterInfo = new TheaterInfo();
			this._powerOnFormat = Format.Formats.FormatAnalog2;
			this._formats = new FormatCollection();
			for (Format.Formats formatType = Format.Formats.FormatDig1;
				formatType <= Format.Formats.FormatAnalog4;
				formatType++)
			{
				this._formats.Add(new Format(formatType));
			}
			// Rows are channels up to UnitChannels and there are 4 set columns; the inner loop
			// below fills columns from EQSet1 up to Invalid.
			this._eqs = Array.CreateInstance(typeof(EQ), (int)Channel.Channels.UnitChannels, 4);
			this._channels = new ChannelCollection();
			this._crossovers = new CrossoverCollection();
			for (Channel.Channels channelId = Channel.Channels.Left; channelId < Channel.Channels.UnitChannels; channelId++)
			{
				Channel channel = new Channel(channelId);
				// All channels start active; SetActiveChannels below then applies the 15.1 layout
				// to them.
				channel.Active = true;
				this._channels.Add(channel);
				// Each crossover is told whether its channel offers a crossover, taken from the
				// Channel just built.
				this._crossovers.Add(new Crossover(channelId, channel.ChannelXoverAvail));
				for (EQ.EQSetType eqsetType = EQ.EQSetType.EQSet1; eqsetType < EQ.EQSetType.Invalid; eqsetType++)
				{
					this._eqs.SetValue(new EQ(eqsetType, channel), (int)channelId, (int)eqsetType);
				}
			}
			// Default headroom of -6.0, with the unit integer derived from it so both fields agree
			// from the start; HeadroomBtnText then shows 26 dB.
			this._headroom = -6.0;
			this._unitHeadroom = this._headroom.ToUnitLong(0);
			this._aesOutputSampleRate = AesOutputSampleRates.AES48kHz;
			this._aesOutputSampleRatesCol = new ObservableCollection<AesOutputSampleRates>();
			this._aesOutputSampleRatesCol.Add(AesOutputSampleRates.AES48kHz);
			this._aesOutputSampleRatesCol.Add(AesOutputSampleRates.AES96kHz);
			this._channelConfig = ChannelConfiguration.Chnls15_1;
			// Needs _channels and _crossovers already filled, because it indexes ChannelsCol and
			// sets the crossover type.
			this.SetActiveChannels();
			this._ntpIpAddress = "";
			this._snmpCommunityWrite = "snmp_wr";
			this._snmpCommunityRead = "snmp_rd";
			this._snmpContact = "support";
			this._snmpDescription = "jsd100ma";
			this._snmpLocation = "tornevio";
			this._snmpName = "usb-1000";
			// Created last because it receives this Config and the finished format collection.
			this._unitConfiguration = new UnitConfig(this, this._formats);
		}

		/// <summary>
		/// Attaches the configuration to an auditorium and rebuilds what is not serialized: network
		/// info, the AES rate list, both collection views and their current-item handlers. The
		/// theater info, formats, crossovers, channels, every EQ and the unit configuration get the
		/// auditorium too. Any exception is logged and shown in a message box posted to the UI
		/// synchronization context, and the steps after the failing one do not run.
		/// </summary>
		public void AssignAuditorium(Auditorium auditorium)
		{
			this._auditorium = auditorium;
			try
			{
				this._theaterInfo.AssignAuditorium(auditorium);
				this._networkInfo = new NetworkInfo();
				this._networkInfo.AssignAuditorium(auditorium);
				this._formats.AssignAuditorium(auditorium);
				// Null NTP and SNMP community strings get default values here; contact,
				// description, location and name have no such fallback.
				if (this._ntpIpAddress == null)
				{
					this._ntpIpAddress = "69.25.96.13";
				}
				if (this._snmpCommunityWrite == null)
				{
					this._snmpCommunityWrite = "snmp_wr";
				}
				if (this._snmpCommunityRead == null)
				{
					this._snmpCommunityRead = "snmp_rd";
				}
				this._crossovers.AssignAuditorium(auditorium);
				// Runs after the crossovers have the auditorium, since it sets their crossover
				// type.
				this.SetActiveChannels();
				this._channels.AssignAuditorium(auditorium);
				// Enumerating the two-dimensional array visits every channel and set pair.
				foreach (EQ eq in this._eqs)
				{
					eq.AssignAuditorium(auditorium);
				}
				// Rebuilt only when null, which is the case after deserialization because the
				// field is marked NonSerialized.
				if (this._aesOutputSampleRatesCol == null)
				{
					this._aesOutputSampleRatesCol = new ObservableCollection<AesOutputSampleRates>();
					this._aesOutputSampleRatesCol.Add(AesOutputSampleRates.AES48kHz);
					this._aesOutputSampleRatesCol.Add(AesOutputSampleRates.AES96kHz);
				}
				// A collection's default view is shared, so the getters below that call
				// GetDefaultView again see the same view and current item as these fields.
				this._formatsView = (CollectionViewSource.GetDefaultView(this._formats) as ListCollectionView);
				this._channelView = (CollectionViewSource.GetDefaultView(this._channels) as ListCollectionView);
				this._channelView.CurrentChanged += this.Channel_CurrentChanged;
				this._formatsView.CurrentChanged += this.Format_CurrentChanged;
				// FormatDig4 becomes the initially selected and current format every time an
				// auditorium is assigned.
				this._formats[(int)Format.Formats.FormatDig4].FormatSelected = true;
				this._formatsView.MoveCurrentTo(this._formats[(int)Format.Formats.FormatDig4]);
				this._channelView.MoveCurrentToFirst();
				// The unit configuration is attached last, after formats and views are ready.
				this._unitConfiguration.AssignAuditorium(auditorium);
			}
			catch (Exception ex)
			{
				JSDDataSource.Instance.LogSystemMessage("Failed to load configuration file '" + ex.Message + "'");
				JSDDataSource.Instance.SyncContext.Post(delegate(object o)
				{
					MessageBox.Show(ex.Message, "Config File Problem", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}, null);
			}
		}

		/// <summary>
		/// Copies every EQ set of one channel row in aSrc to a row in aDest; EQ is a reference
		/// type, so the references are copied, not the EQ objects.
		/// </summary>
		private void CopyEqArraySet(Array aSrc, int indxSrc, Array aDest, int indxDest)
		{
			for (EQ.EQSetType eqsetType = EQ.EQSetType.EQSet1; eqsetType < EQ.EQSetType.Invalid; eqsetType++)
			{
				int setIndex = (int)eqsetType;
				aDest.SetValue(aSrc.GetValue(indxSrc, setIndex), indxDest, setIndex);
			}
		}

		/// <summary>
		/// Runs when the selected channel changes: bindings re-read the crossover and EQ for the
		/// new channel, and the unit control updates its auto-EQ state.
		/// </summary>
		private void Channel_CurrentChanged(object sender, EventArgs e)
		{
			this.RaisePropertyChanged("SelectedCrossover");
			this.RaisePropertyChanged("SelectedEQ");
			this._auditorium.UnitControl.UpdateAutoEqEnable();
		}

		/// <summary>
		/// Runs when the selected format changes; each format carries its own EQ set, so the
		/// selected EQ and every channel's EQ-set display are refreshed.
		/// </summary>
		private void Format_CurrentChanged(object sender, EventArgs e)
		{
			this.RaisePropertyChanged("SelectedEQ");
			foreach (Channel channel in this._auditorium.Config.ChannelsCol)
			{
				channel.NotifyEQSetChanged();
			}
		}

		/// <summary>
		/// Lets bindings re-read the selected EQ and the set label after the current format's EQ
		/// set changes.
		/// </summary>
		internal void NotifyEQSetChanged()
		{
			this.RaisePropertyChanged("SelectedEQ");
			this.RaisePropertyChanged("CurrentEQSetName");
		}

		/// <summary>
		/// Copies the name of one EQ set from fmt to every other format, so all formats show the
		/// same name for that set, then refreshes the current set label.
		/// </summary>
		internal void NotifyEQSetInputNameChanged(Format fmt, EQ.EQSetType set)
		{
			foreach (Format format in this._formats)
			{
				if (format.FormatType != fmt.FormatType)
				{
					format.EQSetNames[(int)set] = fmt.EQSetNames[(int)set];
				}
			}
			this.RaisePropertyChanged("CurrentEQSetName");
		}

		/// <summary>
		/// Sends the channels whose generator is active as one command, each channel index preceded
		/// by a tab; with none active it sends off. For example, generators on channel indices 1
		/// and 3 give jsd100.sys.generator followed by tab 1 tab 3. Nothing is sent while updates
		/// are deferred or the unit is disconnected.
		/// </summary>
		internal void NotifyGeneratorChanged()
		{
			if (this._auditorium.Config.DeferUnitUpdate || !this._auditorium.Connection.Connected)
			{
				return;
			}
			string text = "";
			var generatorChannels = from channel in this._channels
			where channel.GeneratorActive
			select channel;
			foreach (Channel generatorChannel in generatorChannels)
			{
				text = text + "\t" + generatorChannel.ChannelIndex.ToString();
			}
			if (text == "")
			{
				text = "\toff";
			}
			JSDCommand command = new JSDCommand(this._auditorium.Connection, "jsd100.sys.generator" + text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(command);
		}

		/// <summary>
		/// Called by binary deserialization once the object graph is complete; the auditorium comes
		/// from the static field that Load set before reading.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			this.AssignAuditorium(Config._serializingAuditorium);
		}

		/// <summary>
		/// Writes the file through ConfigFile for the attached auditorium and clears IsDirty only
		/// when that succeeds; a failure is shown directly in a message box.
		/// </summary>
		public void Save(string filepath)
		{
			try
			{
				JSDDataSource.Instance.LogSystemMessage(string.Format("Saving configuration to file '{0}'", Path.GetFileName(filepath)));
				ConfigFile configFile = new ConfigFile(this._auditorium);
				configFile.SaveConfiguration(filepath);
				this.IsDirty = false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Resources.ErrorMsg_CouldNotSave, ex.Message), Resources.ErrorTitle_CouldNotSave, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Reads the JSD-80 layout from a stream that Load has already moved past the signature.
		/// The new Config is attached and installed as the auditorium's Config with DeferUnitUpdate
		/// on before any value is set, because setters read the deferral flag through the
		/// auditorium's Config. Blocks are read one after another, so the order of reads below has
		/// to match the file.
		/// </summary>
		public static Config ImportFromJSD80(FileStream stream)
		{
			Config config = new Config();
			config.AssignAuditorium(Config._serializingAuditorium);
			config.DeferUnitUpdate = true;
			Config._serializingAuditorium.Config = config;
			byte[] leadingBytes = new byte[4];
			stream.Read(leadingBytes, 0, 4);
			int leadingWord = BitConverter.ToInt32(leadingBytes, 0);
			// If every bit of the mask is present in the leading word, XOR clears those bits and
			// leaves the rest.
			if ((leadingWord & 305397760) == 305397760)
			{
				leadingWord ^= 305397760;
			}
			// Two 64-byte tables hold 8 doubles each, one per channel. The first feeds the bass band
			// and the second the treble band of each channel's EQ set 1.
			byte[] bassTable = new byte[64];
			byte[] trebleTable = new byte[64];
			stream.Read(bassTable, 0, 64);
			stream.Read(trebleTable, 0, 64);
			// The file stores channels in a different order. The EQ target index is shifted: LFE
			// moves up one slot and LSS moves down one. The byte offset into the tables keeps the
			// unshifted position (fileIndex).
			for (Channel.Channels channel = Channel.Channels.Left; channel <= Channel.Channels.LSS; channel++)
			{
				int eqIndex = (int)channel - 1;
				int fileIndex = eqIndex;
				if (channel == Channel.Channels.LFE)
				{
					eqIndex++;
				}
				else if (channel == Channel.Channels.LSS)
				{
					eqIndex--;
				}
				// Only EQ set 1 (column 0) of each channel receives imported values; the other
				// sets keep their defaults.
				EQ eq = config._eqs.GetValue(eqIndex, 0) as EQ;
				eq.Bands.ElementAt((int)EQBand.Bands._Bass).Value = BitConverter.ToDouble(bassTable, fileIndex * 8);
				eq.Bands.ElementAt((int)EQBand.Bands._Treble).Value = BitConverter.ToDouble(trebleTable, fileIndex * 8);
				// Each channel's block holds band values as doubles; band b is read at byte (b -
				// 1) * 8, so the 216 bytes cover up to 27 values.
				byte[] bandTable = new byte[216];
				stream.Read(bandTable, 0, 216);
				for (EQBand.Bands band = EQBand.Bands._40; band <= EQBand.Bands._32K; band++)
				{
					int index = (int)band - 1;
					eq.Bands.ElementAt((int)band).Value = BitConverter.ToDouble(bandTable, index * 8);
				}
			}
			// Eight doubles of gain, then eight 4-byte entries each for mute and invert; ToBoolean
			// reads only the first byte of an entry, and any nonzero byte means true.
			byte[] gainTable = new byte[64];
			byte[] muteTable = new byte[32];
			byte[] invertTable = new byte[32];
			stream.Read(gainTable, 0, 64);
			stream.Read(muteTable, 0, 32);
			stream.Read(invertTable, 0, 32);
			// Here the shift is on the file side: channel slots stay in order while LFE reads the
			// entry one after its own position and LSS the entry one before.
			for (Channel.Channels channel = Channel.Channels.Left; channel <= Channel.Channels.LSS; channel++)
			{
				int fileIndex = (int)channel - 1;
				int channelIndex = fileIndex;
				if (channel == Channel.Channels.LFE)
				{
					fileIndex++;
				}
				else if (channel == Channel.Channels.LSS)
				{
					fileIndex--;
				}
				config._channels.ElementAt(channelIndex).Gain = BitConverter.ToDouble(gainTable, fileIndex * 8);
				config._channels.ElementAt(channelIndex).Mute = BitConverter.ToBoolean(muteTable, fileIndex * 4);
				config._channels.ElementAt(channelIndex).Invert = BitConverter.ToBoolean(invertTable, fileIndex * 4);
			}
			// Moves past 56 bytes, a 4-byte word and 48 further bytes to reach the analog input
			// trims.
			stream.Seek(56L, SeekOrigin.Current);
			byte[] skippedWord = new byte[4];
			stream.Read(skippedWord, 0, 4);
			BitConverter.ToInt32(skippedWord, 0);
			stream.Seek(48L, SeekOrigin.Current);
			byte[] analog1Trim = new byte[8];
			stream.Read(analog1Trim, 0, 8);
			// FormatAnalog1 takes one trim value, FormatAnalog2 takes the mean of two doubles, and
			// FormatAnalog3 takes the first of two doubles. For example, trims of -2.0 and -4.0 give
			// -3.0 for FormatAnalog2.
			config.FormatsCol[(int)Format.Formats.FormatAnalog1].InputTrim = BitConverter.ToDouble(analog1Trim, 0);
			byte[] analog2Trims = new byte[16];
			stream.Read(analog2Trims, 0, 16);
			double analog2Trim = BitConverter.ToDouble(analog2Trims, 0) + BitConverter.ToDouble(analog2Trims, 8);
			analog2Trim /= 2.0;
			config.FormatsCol[(int)Format.Formats.FormatAnalog2].InputTrim = analog2Trim;
			byte[] analog3Trims = new byte[16];
			stream.Read(analog3Trims, 0, 16);
			config.FormatsCol[(int)Format.Formats.FormatAnalog3].InputTrim = BitConverter.ToDouble(analog3Trims, 0);
			// Bit 128 of the trailing flag word selects the first power-on choice; without it the
			// constructor's FormatAnalog2 stays.
			byte[] flagBytes = new byte[4];
			stream.Read(flagBytes, 0, 4);
			long flags = BitConverter.ToInt32(flagBytes, 0);
			if ((flags & 128L) == 128L)
			{
				config._powerOnFormat = Config._powerOnFormats[0];
			}
			// Updates are allowed again only once every imported value is in place.
			config.DeferUnitUpdate = false;
			JSDDataSource.Instance.LogSystemMessage("Import of JSD-80 configuration file was successful");
			return config;
		}

		/// <summary>
		/// Returns a Config built with defaults only; no file is written and no auditorium is
		/// attached, so the caller has to call AssignAuditorium. A construction error is reported
		/// on the UI context and null is returned.
		/// </summary>
		public static Config New(string filepath, Auditorium auditorium)
		{
			Config result = null;
			try
			{
				JSDDataSource.Instance.LogSystemMessage(string.Format("Creating default configuration file '{0}'", Path.GetFileName(filepath)));
				Config config = new Config();
				result = config;
			}
			catch (Exception ex)
			{
				JSDDataSource.Instance.SyncContext.Post(delegate(object o)
				{
					MessageBox.Show(ex.Message, "Config File Problem", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}, null);
			}
			return result;
		}

		/// <summary>
		/// Loads a configuration from the path, returning null if the file is missing or any step
		/// throws. The first six bytes are read as UTF-16 text and compared with a fixed signature;
		/// a match hands the open stream, positioned just after those bytes, to ImportFromJSD80,
		/// and otherwise the stream is closed and ConfigFile reads the file again from its path.
		/// </summary>
		public static Config Load(string filepath, Auditorium auditorium)
		{
			Config result = null;
			try
			{
				JSDDataSource.Instance.LogSystemMessage(string.Format("Loading configuration from file '{0}'", Path.GetFileName(filepath)));
				if (File.Exists(filepath))
				{
					using (FileStream fileStream = new FileStream(filepath, FileMode.Open))
					{
						// Must be set before either branch reads the file, since both paths take
						// the auditorium from this static field.
						Config._serializingAuditorium = auditorium;
						byte[] signature = new byte[6];
						fileStream.Read(signature, 0, 6);
						if (Encoding.Unicode.GetString(signature, 0, 6) == "TORNEVIO")
						{
							JSDDataSource.Instance.LogSystemMessage("Importing JSD-80 configuration file");
							result = Config.ImportFromJSD80(fileStream);
						}
						else
						{
							// Closed here so ConfigFile can open the same path itself.
							fileStream.Close();
							ConfigFile configFile = new ConfigFile(auditorium);
							result = configFile.LoadConfiguration(filepath);
						}
					}
				}
			}
			catch (Exception ex)
			{
				JSDDataSource.Instance.LogSystemMessage("Failed to load configuration file '" + ex.Message + "'");
				JSDDataSource.Instance.SyncContext.Post(delegate(object o)
				{
					MessageBox.Show(ex.Message, "Config File Problem", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}, null);
			}
			return result;
		}

		/// <summary>
		/// Builds the system part of a text report, one key, a tab and a value per line ending in
		/// CR LF, with the same keys as the unit commands.
		/// </summary>
		public string ReportConfiguration()
		{
			string text = "# Unit Configuration\r\n";
			text += string.Format("jsd100.sys.headroom\t{0}\r\n", this._unitHeadroom.ToString());
			text += string.Format("jsd100.sys.power_up_input_format\t{0}\r\n", ((int)this._powerOnFormat).ToString());
			text += "# NTP settings.\r\n";
			// Dots in the NTP address become tabs, so each part of the address is a separate
			// tab-separated field.
			text += string.Format("jsd100.sys.ntp\t{0}\r\n", this._ntpIpAddress.Replace('.', '\t'));
			text += string.Format("jsd100.sys.snmp.community.write\t{0}\r\n", this._snmpCommunityWrite);
			text += string.Format("jsd100.sys.snmp.community.read\t{0}\r\n", this._snmpCommunityRead);
			text += string.Format("jsd100.sys.snmp.contact\t{0}\r\n", this._snmpContact);
			text += string.Format("jsd100.sys.snmp.description\t{0}\r\n", this._snmpDescription);
			text += string.Format("jsd100.sys.snmp.location\t{0}\r\n", this._snmpLocation);
			return text + string.Format("jsd100.sys.snmp.name\t{0}\r\n", this._snmpName);
		}

		/// <summary>
		/// Lists EQs set by set and, within a set, channel by channel up to UnitChannels; the set
		/// count comes from the array's second dimension.
		/// </summary>
		public string ReportEqsConfiguration()
		{
			string text = "# EQ Configuration.\r\n";
			for (int i = 0; i < this._eqs.GetLength(1); i++)
			{
				text += string.Format("# EQ Set Number {0}.\r\n", i);
				for (int j = 0; j < (int)Channel.Channels.UnitChannels; j++)
				{
					EQ eq = this._eqs.GetValue(j, i) as EQ;
					text += eq.ReportEqConfiguration();
				}
			}
			return text;
		}

		/// <summary>
		/// Prefixes a heading to the crossover collection's own report.
		/// </summary>
		public string ReportCrossoverConfiguration()
		{
			return "# Crossover Configuration.\r\n" + this._crossovers.ReportCrossoverConfiguration();
		}

		/// <summary>
		/// Returns the format of the given type, or null when none or more than one match.
		/// </summary>
		public Format FindFormat(Format.Formats fmt)
		{
			var matches = from f in this._formats
			where f.FormatType == fmt
			select f;
			if (matches.Count() == 1)
			{
				return matches.First();
			}
			return null;
		}

		/// <summary>
		/// Reads the current item of the formats view, so it needs the view created by
		/// AssignAuditorium.
		/// </summary>
		public Format.Formats GetCurrentFormatType()
		{
			Format format = this._formatsView.CurrentItem as Format;
			return format.FormatType;
		}

		/// <summary>
		/// Only when the format actually changes is the old selection cleared and the new one
		/// marked. The set name is raised every time. An fmt with no matching format, such as
		/// LastSelected (255) from the unit, leaves the selection as it is.
		/// </summary>
		public void SetCurrentFormat(Format.Formats fmt)
		{
			Format format = this._formatsView.CurrentItem as Format;
			Format newFormat = this.FindFormat(fmt);
			if (fmt != format.FormatType && newFormat != null)
			{
				format.FormatSelected = false;
				newFormat.FormatSelected = true;
				this._formatsView.MoveCurrentTo(newFormat);
			}
			this.RaisePropertyChanged("CurrentEQSetName");
		}

		/// <summary>
		/// Label for the current format's EQ set, formed as EQ followed by the set's input name.
		/// </summary>
		public string CurrentEQSetName
		{
			get
			{
				Format format = this._formatsView.CurrentItem as Format;
				return "EQ " + format.EQSetInputName;
			}
		}

		/// <summary>
		/// Indexes _formats by the enum value, which relies on each format's position matching its
		/// type as the constructor builds them.
		/// </summary>
		public void SetCurrentEqSet(Format.Formats fmt, EQ.EQSetType set)
		{
			this._formats[(int)fmt].EQSet = set;
		}

		/// <summary>
		/// Same positional lookup as SetCurrentEqSet, starting from the format that is current in
		/// the view.
		/// </summary>
		public EQ.EQSetType GetCurrentEqSet()
		{
			Format format = this._formatsView.CurrentItem as Format;
			return this._formats[(int)format.FormatType].EQSet;
		}

		/// <summary>
		/// Runs the full exchange with the unit, sending local values when send is true and
		/// otherwise querying the unit's values. Each system setting is one command that is
		/// dispatched and waited for; on send the value follows a tab, and on receive a reply that
		/// arrives goes to the matching Get...Resp parser while a timeout leaves the local value.
		/// The formats, unit configuration, channels, crossovers, theater and network info and
		/// every EQ follow in that order, with status messages between the stages.
		/// </summary>
		internal void ExchangeDeviceParams(bool send)
		{
			// Each format is told whether the DI84 board is installed before any format parameters
			// are exchanged.
			bool DI84Installed = this._auditorium.UnitStatus.DI84Installed;
			foreach (Format format in this._formats)
			{
				format.DI84Installed = DI84Installed;
			}
			this._auditorium.ShowStatusMessage((!send) ? Resources.ReceivingSystemParameters : Resources.SendingSystemParameters, Resources.pngConnecting, -1L);
			string text = "jsd100.sys.xo_type";
			if (send)
			{
				text = text + "\t" + this._crossovers.CrossoverType.ToCrossoverTypeString();
			}
			JSDCommand jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetCrossoverTypeResp(jsdcommand);
			}
			text = "jsd100.sys.headroom";
			if (send)
			{
				text = text + "\t" + this._unitHeadroom.ToString();
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetHeadroomResp(jsdcommand);
			}
			text = "jsd100.sys.output_aes_ksps";
			if (send)
			{
				text = text + "\t" + this._aesOutputSampleRate.ToAesSampleRate().ToString();
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetAesOutputSampleRateResp(jsdcommand);
			}
			text = "jsd100.sys.ntp";
			if (send)
			{
				text = text + "\t" + this._ntpIpAddress;
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetNtpResp(jsdcommand);
			}
			text = "jsd100.sys.snmp.community.write";
			if (send)
			{
				text = text + "\t" + this._snmpCommunityWrite;
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetSNMPCommunityWriteResp(jsdcommand);
			}
			text = "jsd100.sys.snmp.community.read";
			if (send)
			{
				text = text + "\t" + this._snmpCommunityRead;
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetSNMPCommunityReadResp(jsdcommand);
			}
			
			text = "jsd100.sys.snmp.contact";
			if (send)
			{
				text = text + "\t" + this._snmpContact;
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetSNMPContactReadResp(jsdcommand);
			}
			
			text = "jsd100.sys.snmp.description";
			if (send)
			{
				text = text + "\t" + this._snmpDescription;
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetSNMPDescriptionReadResp(jsdcommand);
			}
			
			text = "jsd100.sys.snmp.location";
			if (send)
			{
				text = text + "\t" + this._snmpLocation;
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetSNMPLocationReadResp(jsdcommand);
			}
			
			text = "jsd100.sys.snmp.name";
			if (send)
			{
				text = text + "\t" + this._snmpName;
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetSNMPNameReadResp(jsdcommand);
			}
			// In this method the current input format is only read from the unit, not sent.
			if (!send)
			{
				text = "jsd100.sys.format";
				jsdcommand = new JSDCommand(this._auditorium.Connection, text);
				JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
				if (jsdcommand.WaitForResponse() && !send)
				{
					this.GetFormatResp(jsdcommand);
				}
			}
			text = "jsd100.sys.power_up_input_format";
			if (send)
			{
				text = text + "\t" + ((int)this._powerOnFormat).ToString();
			}
			jsdcommand = new JSDCommand(this._auditorium.Connection, text);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse() && !send)
			{
				this.GetPowerOnFormatResp(jsdcommand);
			}
			this._auditorium.UnitControl.MicGain = 12.01;
			this._auditorium.ShowStatusMessage((!send) ? Resources.ReceivingFormatParams : Resources.SendingFormatParams, Resources.pngConnecting, -1L);
			this._formats.ExchangeDeviceParams(send);
			// The unit configuration is exchanged here and, if CheckUnitConfig passes after the
			// EQs, once more below.
			this._unitConfiguration.ExchangeDeviceParams(send);
			this._auditorium.ShowStatusMessage((!send) ? Resources.ReceivingChannelParams : Resources.SendingChannelParams, Resources.pngConnecting, -1L);
			this._channels.ExchangeDeviceParams(send);
			this._auditorium.ShowStatusMessage((!send) ? Resources.ReceivingCrossoverParams : Resources.SendingCrossoverParams, Resources.pngConnecting, -1L);
			this._crossovers.ExchangeDeviceParams(send);
			this._auditorium.ShowStatusMessage((!send) ? Resources.ReceivingProfileParams : Resources.SendingProfileParams, Resources.pngConnecting, -1L);
			this._theaterInfo.ExchangeDeviceParams(send);
			this._networkInfo.ExchangeDeviceParams(send);
			this._auditorium.ShowStatusMessage((!send) ? Resources.ReceivingEQParams : Resources.SendingEQParams, Resources.pngConnecting, -1L);
			// The channel count comes from the unit control rather than from the array, so each
			// set is exchanged only for the channels that control reports.
			for (EQ.EQSetType set = EQ.EQSetType.EQSet1; set < EQ.EQSetType.Invalid; set++)
			{
				for (int i = 0; i < this._auditorium.UnitControl.UnitChannels; i++)
				{
					EQ eq = this._eqs.GetValue(i, (int)set) as EQ;
					eq.ExchangeDeviceParams(send);
				}
			}
			if (this._unitConfiguration.CheckUnitConfig())
			{
				this._unitConfiguration.ExchangeDeviceParams(send);
			}
			// Reapplies channel activity and crossover type from the current channel configuration
			// once the exchange is done.
			this.SetActiveChannels();
			this._auditorium.UnitControl.UpdateAutoEqEnable();
		}

		/// <summary>
		/// Refreshes the parts named by the change mask from the unit: the Headroom, ChannelConfig
		/// and InputMode (current format) flags. If any query times out, the method
		/// returns and the collections are not refreshed.
		/// </summary>
		internal void UpdateDelta(long delta)
		{
			if ((delta & (long)Connection.DeltaFlags.Headroom) != 0L)
			{
				JSDCommand jsdcommand = new JSDCommand(this._auditorium.Connection, "jsd100.sys.headroom");
				JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
				if (!jsdcommand.WaitForResponse())
				{
					return;
				}
				this.GetHeadroomResp(jsdcommand);
			}
			if ((delta & (long)Connection.DeltaFlags.ChannelConfig) != 0L)
			{
				JSDCommand jsdcommand = new JSDCommand(this._auditorium.Connection, "jsd100.sys.channel_config");
				JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
				if (!jsdcommand.WaitForResponse())
				{
					return;
				}
				this.GetChanConfigResp(jsdcommand);
				// Adds further bits to delta after a channel-configuration change, so the format,
				// channel and EQ updates below also run for them.
				delta |= 131077L;
			}
			if ((delta & (long)Connection.DeltaFlags.InputMode) != 0L)
			{
				JSDCommand jsdcommand = new JSDCommand(this._auditorium.Connection, "jsd100.sys.format");
				JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
				if (!jsdcommand.WaitForResponse())
				{
					return;
				}
				this.GetFormatResp(jsdcommand);
			}
			// Each child refreshes only the parts whose bits are set in delta.
			this._formats.UpdateDelta(delta);
			this._channels.UpdateDelta(delta);
			foreach (EQ eq in this._eqs)
			{
				eq.UpdateDelta(delta);
			}
		}

		/// <summary>
		/// Parses the headroom integer into _unitHeadroom; only 0, -300, -600, -900 and -1200 pass
		/// the check, and any other text is logged. The UI headroom is then derived from the stored
		/// integer and both headroom properties are raised.
		/// </summary>
		private void GetHeadroomResp(JSDCommand cmd)
		{
			if (!long.TryParse(cmd.Result[0].Trim(), out this._unitHeadroom) || (this._unitHeadroom != 0L && this._unitHeadroom != -300L && this._unitHeadroom != -600L && this._unitHeadroom != -900L && this._unitHeadroom != -1200L))
			{
				JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[]
				{
					'\r'
				})));
			}
			this._headroom = this._unitHeadroom.FromUnitLong();
			this.RaisePropertyChanged("Headroom");
			this.RaisePropertyChanged("HeadroomBtnText");
		}

		/// <summary>
		/// Converts the unit's crossover-type text and stores it on the crossover collection.
		/// </summary>
		private void GetCrossoverTypeResp(JSDCommand cmd)
		{
			this._crossovers.CrossoverType = cmd.Result[0].FromCrossoverTypeString();
		}

		/// <summary>
		/// Converts the unit's text to a ChannelConfiguration, then reapplies channel activity so
		/// the channel list follows the unit.
		/// </summary>
		private void GetChanConfigResp(JSDCommand cmd)
		{
			this._channelConfig = cmd.Result[0].Trim().FromChannelConfig(cmd);
			this.RaisePropertyChanged("ChannelConfig");
			this.SetActiveChannels();
		}

		/// <summary>
		/// Accepts numbers from 0 to FormatAnalog4 or LastSelected; other or unparsable text is
		/// logged, after which the parsed number is stored and raised.
		/// </summary>
		private void GetPowerOnFormatResp(JSDCommand cmd)
		{
			int formatNumber;
			if (!int.TryParse(cmd.Result[0].Trim(), out formatNumber) || ((formatNumber < 0L || formatNumber > (int)Format.Formats.FormatAnalog4) && formatNumber != (int)Format.Formats.LastSelected))
			{
				JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[]
				{
					'\r'
				})));
			}
			this._powerOnFormat = (Format.Formats)formatNumber;
			this.RaisePropertyChanged("PowerOnFormat");
		}

		/// <summary>
		/// Unlike the power-on parser, a bad value returns right after logging, so the current
		/// format changes only for a valid number.
		/// </summary>
		private void GetFormatResp(JSDCommand cmd)
		{
			long formatNumber;
			if (!long.TryParse(cmd.Result[0].Trim(), out formatNumber) || ((formatNumber < 0L || formatNumber > (int)Format.Formats.FormatAnalog4) && formatNumber != (int)Format.Formats.LastSelected))
			{
				JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[]
				{
					'\r'
				})));
				return;
			}
			Format.Formats fmt = (Format.Formats)formatNumber;
			this.SetCurrentFormat(fmt);
		}

		/// <summary>
		/// An empty reply is logged and leaves the rate unchanged.
		/// </summary>
		public void GetAesOutputSampleRateResp(JSDCommand cmd)
		{
			if (cmd.Result.Count == 0)
			{
				JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, string.Empty, cmd.ToCommandString().TrimEnd(new char[]
				{
					'\r'
				})));
				return;
			}
			this._aesOutputSampleRate = cmd.Result[0].Trim().FromAesSampleRate(cmd);
			this.RaisePropertyChanged("AesOutputSampleRateSel");
		}

		/// <summary>
		/// Starts the SD-card backup on a worker thread and returns once that thread has started;
		/// it throws if the mutex cannot be taken within 100 ms. The caller takes the mutex, waits
		/// for the thread to signal start, then releases it; the thread then takes the mutex and
		/// holds it until the backup ends, so a second call meanwhile fails its wait. Callers wait
		/// for the result with BackupWaitToComplete.
		/// </summary>
		public void BackupToSDCard()
		{
			if (this._backupMutex == null)
			{
				this._backupMutex = new Mutex();
			}
			if (this._backupStart == null)
			{
				this._backupStart = new AutoResetEvent(false);
			}
			if (this._backupComplete == null)
			{
				this._backupComplete = new AutoResetEvent(false);
			}
			if (!this._backupMutex.WaitOne(100))
			{
				throw new JSDIOException(Resources.OperationAlreadyInProgress);
			}
			// A completion left by an earlier backup that nobody waited for must not end the wait
			// for this one.
			this._backupComplete.Reset();
			new Thread(new ThreadStart(this.doBackupToSDCard))
			{
				Name = "Backup To SD Card"
			}.Start();
			// Blocks until the worker is running, so the mutex is released only once the thread
			// exists to take it.
			this._backupStart.WaitOne();
			this._backupMutex.ReleaseMutex();
		}

		/// <summary>
		/// Returns once the backup started by BackupToSDCard signals _backupComplete.
		/// </summary>
		public void BackupWaitToComplete()
		{
			// Waits in 3-second slices with no overall limit.
			do
			{
			}
			while (!this._backupComplete.WaitOne(3000));
		}

		/// <summary>
		/// Worker body of the backup: it signals the starting caller, takes the mutex the caller
		/// releases and stops status polling while the unit saves. A reply of 0 is success; 1, 2
		/// and 3 are logged as specific failures, and anything else is logged as unparsable. Every
		/// path ends by releasing the mutex, turning polling back on and setting _backupComplete.
		/// </summary>
		private void doBackupToSDCard()
		{
			this._backupStart.Set();
			this._backupMutex.WaitOne();
			this._auditorium.Connection.PollStatus = false;
			JSDDataSource.Instance.LogSystemMessage(Resources.BackingUpToSDCard);
			this._auditorium.ShowStatusMessage(Resources.BackingUpToSDCard, SystemIcons.Information, -1L);
			JSDCommand jsdcommand = new JSDCommand(this._auditorium.Connection, "jsd100.sys.save_settings_sd");
			jsdcommand.ShouldRetryRead = true;
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
			if (jsdcommand.WaitForResponse())
			{
				int result;
				if (!int.TryParse(jsdcommand.Result[0], out result) || result < 0 || result > 3)
				{
					JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, jsdcommand.Result[0], jsdcommand.ToCommandString().TrimEnd(new char[]
					{
						'\r'
					})));
					JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ResponseTime, jsdcommand.Time));
				}
				else
				{
					switch (result)
					{
					case 1:
						JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationFailedNoCard);
						break;
					case 2:
						JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationFailedWriteProtected);
						break;
					case 3:
						JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationFailedFormat);
						break;
					default:
						JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationSuccess);
						JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ResponseTime, jsdcommand.Time));
						this._auditorium.ShowStatusMessage(Resources.BackupOperationSuccess, SystemIcons.Information, this._auditorium.MessageDisplayTime);
						// The success path releases, resumes polling and signals here, then
						// returns, so the failure tail below does not also run.
						this._backupMutex.ReleaseMutex();
						this._auditorium.Connection.PollStatus = true;
						this._backupComplete.Set();
						return;
					}
				}
			}
			else
			{
				JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationFailedTimeout);
			}
			this._auditorium.ShowStatusMessage(Resources.BackupOperationFailed, Resources.cancel, this._auditorium.MessageDisplayTime);
			this._backupMutex.ReleaseMutex();
			this._auditorium.Connection.PollStatus = true;
			this._backupComplete.Set();
		}

		/// <summary>
		/// Starts a flash save and returns without waiting; saveSettings_ResponseReceived handles
		/// the reply. Bypass is turned off, status polling stopped and the save timeout set before
		/// the command goes out, and the two flags are stored so the handler knows which messages
		/// to show and whether to disconnect.
		/// </summary>
		public void SaveUnitSettings(bool disconnect, bool savingSDandFlashMsg)
		{
			this._auditorium.UnitControl.Bypass = false;
			this._auditorium.Connection.PollStatus = false;
			this._auditorium.Connection.SetReadTimeout(_saveSettingsTimeout);
			JSDCommand jsdcommand = new JSDCommand(this._auditorium.Connection, "jsd100.sys.save_settings");
			jsdcommand.ShouldRetryRead = true;
			this._disconnectAfterSaving = disconnect;
			this._savingSDandFlashMsg = savingSDandFlashMsg;
			// Subscribed before dispatch so the handler is in place before any reply can arrive.
			jsdcommand.ResponseReceived += this.saveSettings_ResponseReceived;
			if (savingSDandFlashMsg)
			{
				JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashandSD);
				this._auditorium.ShowStatusMessage(Resources.SavingParametersToFlashandSD, Resources.connect, -1L);
			}
			else
			{
				JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlash);
				this._auditorium.ShowStatusMessage(Resources.SavingParametersToFlash, Resources.connect, -1L);
			}
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
		}

		/// <summary>
		/// Restores the read timeout first, then treats a reply above 0 as success. On success it
		/// may disconnect and post a command requery to the UI thread so command states refresh;
		/// polling resumes unless it disconnected. On failure the disconnect request is cleared and
		/// polling resumes.
		/// </summary>
		private void saveSettings_ResponseReceived(object sender, EventArgs e)
		{
			this._auditorium.Connection.RestoreReadTimeout();
			JSDCommand jsdcommand = sender as JSDCommand;
			if (jsdcommand.Result[0].FromIntString() > 0)
			{
				if (this._savingSDandFlashMsg)
				{
					JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashandSDSuccess);
					this._auditorium.ShowStatusMessage(Resources.SavingParametersToFlashandSDSuccess, Resources.connect, this._auditorium.MessageDisplayTime);
				}
				else
				{
					JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashSuccess);
					this._auditorium.ShowStatusMessage(Resources.SavingParametersToFlashSuccess, Resources.connect, this._auditorium.MessageDisplayTime);
				}
				JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ResponseTime, jsdcommand.Time));
				if (this._disconnectAfterSaving)
				{
					this._auditorium.Connection.Disconnect();
					JSDDataSource.Instance.SyncContext.Post(delegate(object o)
					{
						CommandManager.InvalidateRequerySuggested();
					}, null);
				}
			}
			else
			{
				if (this._savingSDandFlashMsg)
				{
					JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashandSDFailed);
				}
				else
				{
					JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashFailed);
				}
				JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ResponseTime, jsdcommand.Time));
				this._auditorium.Connection.PollStatus = true;
				this._disconnectAfterSaving = false;
			}
			if (!this._disconnectAfterSaving)
			{
				this._auditorium.Connection.PollStatus = true;
			}
		}

		/// <summary>
		/// Asks the unit to store the current format's EQ set and waits for the reply; skipped
		/// while updates are deferred or the unit is disconnected.
		/// </summary>
		public void SaveEqSet()
		{
			if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
			{
				string commandString = "jsd100.sys.geq_save\t" + this.CurrentEqSetNumber.ToString();
				JSDCommand command = new JSDCommand(this._auditorium.Connection, commandString);
				JSDDataSource.Instance.IOCP.DispatchJSDCommand(command);
				command.WaitForResponse();
			}
		}

		/// <summary>
		/// Same as the overload above, for an explicit set number.
		/// </summary>
		public void SaveEqSet(int setNum)
		{
			if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
			{
				string commandString = "jsd100.sys.geq_save\t" + setNum.ToString();
				JSDCommand command = new JSDCommand(this._auditorium.Connection, commandString);
				JSDDataSource.Instance.IOCP.DispatchJSDCommand(command);
				command.WaitForResponse();
			}
		}

		public bool DeferUnitUpdate
		{
			get
			{
				return this._deferUnitUpdate;
			}
			set
			{
				if (value != this._deferUnitUpdate)
				{
					this._deferUnitUpdate = value;
				}
			}
		}

		/// <summary>
		/// Sets the power-on format and raises the change without sending anything, unlike the
		/// PowerOnFormat setter.
		/// </summary>
		public void SetPowerOnFormat(Format.Formats fmt)
		{
			this._powerOnFormat = fmt;
			this.RaisePropertyChanged("PowerOnFormat");
		}

		public Format.Formats PowerOnFormat
		{
			get
			{
				return this._powerOnFormat;
			}
			// Sends the format's integer value when not deferred and connected; the command is not
			// waited for.
			set
			{
				if (value != this._powerOnFormat)
				{
					this._powerOnFormat = value;
					this.RaisePropertyChanged("PowerOnFormat");
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string commandString = "jsd100.sys.power_up_input_format\t" + ((int)this._powerOnFormat).ToString();
						JSDCommand command = new JSDCommand(this._auditorium.Connection, commandString);
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(command);
					}
				}
			}
		}

		public ObservableCollection<Format.Formats> PowerOnFormats
		{
			get
			{
				return Config._powerOnFormats;
			}
		}

		public TheaterInfo TheaterInfo
		{
			get
			{
				return this._theaterInfo;
			}
		}

		public NetworkInfo NetworkInfo
		{
			get
			{
				return this._networkInfo;
			}
		}

		/// <summary>
		/// The collection view, not the collection itself; null until AssignAuditorium has run.
		/// </summary>
		public ListCollectionView Formats
		{
			get
			{
				return this._formatsView;
			}
		}

		public FormatCollection FormatsCol
		{
			get
			{
				return this._formats;
			}
		}

		public ListCollectionView Channels
		{
			get
			{
				return this._channelView;
			}
		}

		public ChannelCollection ChannelsCol
		{
			get
			{
				return this._channels;
			}
		}

		/// <summary>
		/// Uses the current channel's ChannelId as its position in _channels.
		/// </summary>
		public Channel SelectedChannel
		{
			get
			{
				ListCollectionView channelsView = CollectionViewSource.GetDefaultView(this._channels) as ListCollectionView;
				int index = (int)((Channel)channelsView.CurrentItem).ChannelId;
				return this._channels[index];
			}
		}

		public CrossoverCollection CrossoverCol
		{
			get
			{
				return this._crossovers;
			}
		}

		/// <summary>
		/// The getter also raises SelectedChannelCrossoverAvailable, so bindings re-read that flag
		/// whenever the crossover is fetched.
		/// </summary>
		public Crossover SelectedCrossover
		{
			get
			{
				ListCollectionView channelsView = CollectionViewSource.GetDefaultView(this._channels) as ListCollectionView;
				int index = (int)((Channel)channelsView.CurrentItem).ChannelId;
				this.RaisePropertyChanged("SelectedChannelCrossoverAvailable");
				return this._crossovers[index];
			}
		}

		/// <summary>
		/// Taken from the current channel in the channel view.
		/// </summary>
		public bool SelectedChannelCrossoverAvailable
		{
			get
			{
				ListCollectionView channelsView = CollectionViewSource.GetDefaultView(this._channels) as ListCollectionView;
				return ((Channel)channelsView.CurrentItem).ChannelXoverAvail;
			}
		}

		public Crossover GetChannelCrossover(Channel.Channels channel)
		{
			return this._crossovers[(int)channel];
		}

		public CrossoverBand GetLFECrossoverLowBand
		{
			get
			{
				// The LFE crossover's band collection holds at least 4 bands.
				return this._crossovers[(int)Channel.Channels.LFE].BandCol[0];
			}
		}

		public CrossoverBand GetLFECrossoverMidBand
		{
			get
			{
				return this._crossovers[(int)Channel.Channels.LFE].BandCol[1];
			}
		}

		public CrossoverBand GetLFECrossoverHighBand
		{
			get
			{
				return this._crossovers[(int)Channel.Channels.LFE].BandCol[2];
			}
		}

		public CrossoverBand GetLFECrossoverExBand
		{
			get
			{
				return this._crossovers[(int)Channel.Channels.LFE].BandCol[3];
			}
		}

		public Array EQs
		{
			get
			{
				return this._eqs;
			}
		}

		/// <summary>
		/// setNum comes first in the arguments, but the array is indexed channel first.
		/// </summary>
		public EQ GetEQ(int setNum, int channel)
		{
			return (EQ)this._eqs.GetValue(channel, setNum);
		}

		/// <summary>
		/// Combines both views: the current channel picks the row and the current format's EQ set
		/// picks the column.
		/// </summary>
		public EQ SelectedEQ
		{
			get
			{
				ListCollectionView formatsView = CollectionViewSource.GetDefaultView(this._formats) as ListCollectionView;
				ListCollectionView channelsView = CollectionViewSource.GetDefaultView(this._channels) as ListCollectionView;
				int channel = (int)((Channel)channelsView.CurrentItem).ChannelId;
				int eqSet = (int)((Format)formatsView.CurrentItem).EQSet;
				return (EQ)this._eqs.GetValue(channel, eqSet);
			}
		}

		/// <summary>
		/// Uses the current format's EQ set with the channel given by the caller rather than the
		/// selected one.
		/// </summary>
		public EQ GetSelectedChannelEQ(Channel.Channels channel)
		{
			ListCollectionView formatsView = CollectionViewSource.GetDefaultView(this._formats) as ListCollectionView;
			int eqSet = (int)((Format)formatsView.CurrentItem).EQSet;
			return (EQ)this._eqs.GetValue((int)channel, eqSet);
		}

		public int CurrentEqSetNumber
		{
			get
			{
				ListCollectionView formatsView = CollectionViewSource.GetDefaultView(this._formats) as ListCollectionView;
				return (int)((Format)formatsView.CurrentItem).EQSet;
			}
		}

		/// <summary>
		/// Reads the gain of the given channel in the current format's EQ set.
		/// </summary>
		public double getSelectedEqSetGain(int chnl)
		{
			ListCollectionView formatsView = CollectionViewSource.GetDefaultView(this._formats) as ListCollectionView;
			int eqSet = (int)((Format)formatsView.CurrentItem).EQSet;
			EQ eq = (EQ)this._eqs.GetValue(chnl, eqSet);
			return eq.Gain;
		}

		/// <summary>
		/// Writing the EQ back stores the same reference; the change itself is made by the Gain
		/// setter.
		/// </summary>
		public void setSelectedEqSetGain(int chnl, double gain)
		{
			ListCollectionView formatsView = CollectionViewSource.GetDefaultView(this._formats) as ListCollectionView;
			int eqSet = (int)((Format)formatsView.CurrentItem).EQSet;
			EQ eq = (EQ)this._eqs.GetValue(chnl, eqSet);
			eq.Gain = gain;
			this._eqs.SetValue(eq, chnl, eqSet);
		}

		public double GetEqSetGain(int chnl, int set)
		{
			EQ eq = (EQ)this._eqs.GetValue(chnl, set);
			return eq.Gain;
		}

		/// <summary>
		/// Same as setSelectedEqSetGain, with the set given by the caller instead of the current
		/// format.
		/// </summary>
		public void SetEqSetGain(int chnl, int set, double gain)
		{
			EQ eq = (EQ)this._eqs.GetValue(chnl, set);
			eq.Gain = gain;
			this._eqs.SetValue(eq, chnl, set);
		}

		/// <summary>
		/// Unlike SaveEqSet, this sends without checking deferral or connection and does not wait
		/// for a reply.
		/// </summary>
		public void SaveSelectedEqSet()
		{
			ListCollectionView formatsView = CollectionViewSource.GetDefaultView(this._formats) as ListCollectionView;
			int eqSet = (int)((Format)formatsView.CurrentItem).EQSet;
			string commandString = "jsd100.sys.geq_save\t" + eqSet.ToString();
			JSDCommand command = new JSDCommand(this._auditorium.Connection, commandString);
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(command);
		}

		public void SetEqBand(Channel.Channels channel, EQBand.Bands band, double value)
		{
		}

		public double Headroom
		{
			get
			{
				return this._headroom;
			}
			// Keeps _unitHeadroom in step and sends the integer form when not deferred and
			// connected.
			set
			{
				if (value != this._headroom)
				{
					this._headroom = value;
					this.RaisePropertyChanged("Headroom");
					this.RaisePropertyChanged("HeadroomBtnText");
					this._unitHeadroom = this._headroom.ToUnitLong(0);
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string commandString = "jsd100.sys.headroom\t" + this._unitHeadroom.ToString();
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(this._auditorium.Connection, commandString));
					}
				}
			}
		}

		/// <summary>
		/// Shows the negation of -20 plus headroom; the default headroom of -6.0 gives -26.0, which
		/// becomes 26 dB.
		/// </summary>
		public string HeadroomBtnText
		{
			get
			{
				double gainDb = -20.0;
				gainDb += this._headroom;
				gainDb *= -1.0;
				return gainDb.ToString() + " dB";
			}
		}

		public ChannelConfiguration ChannelConfig
		{
			get
			{
				return this._channelConfig;
			}
			// Applies the channel layout locally before raising the change, then sends its name
			// through config_string when not deferred and connected.
			set
			{
				if (value != this._channelConfig)
				{
					this._channelConfig = value;
					this.SetActiveChannels();
					this.RaisePropertyChanged("ChannelConfig");
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string text = "jsd100.sys.config_string\t";
						text += this._channelConfig.ToChannelConfigName();
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(this._auditorium.Connection, text));
					}
				}
			}
		}

		public bool IsDirty
		{
			get
			{
				return this._isDirty;
			}
			set
			{
				if (value != this._isDirty)
				{
					this._isDirty = value;
				}
			}
		}

		public ObservableCollection<AesOutputSampleRates> AesOutputSampleRatesCol
		{
			get
			{
				return this._aesOutputSampleRatesCol;
			}
		}

		public AesOutputSampleRates AesOutputSampleRateSel
		{
			get
			{
				return this._aesOutputSampleRate;
			}
			set
			{
				if (value != this._aesOutputSampleRate)
				{				
					this._aesOutputSampleRate = value;
					this.RaisePropertyChanged("AesOutputSampleRateSel");
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string commandString = "jsd100.sys.output_aes_ksps\t";
						commandString += this._aesOutputSampleRate.ToAesSampleRate();
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(this._auditorium.Connection, commandString));
					}
				}
			}
		}

		/// <summary>
		/// True only when the unit control reports the AES_EBU32 output board.
		/// </summary>
		public bool AesOutputSampleRateAvail
		{
			get
			{
				return this._auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU32;
			}
		}

		private void GetNtpResp(JSDCommand cmd)
		{
			if (cmd.Result.Count != 0 && cmd.Result[0].Length > 6 && cmd.Result[0] != "0.0.0.0")
			{
				this.NtpIpAddress = cmd.Result[0];
				this.NtpEnable = true;
				return;
			}
			this.NtpEnable = false;
		}

		public string NtpIpAddress
		{
			get
			{
				return this._ntpIpAddress;
			}
			// Also copies the address into NetworkInfo, so AssignAuditorium must have created it.
			set
			{
				if (this._ntpIpAddress != value)
				{
					this._ntpIpAddress = value;
					this.NetworkInfo.Ntp = value;
					this.RaisePropertyChanged("NtpIpAddress");
				}
			}
		}

		public bool NtpEnable
		{
			get
			{
				return this._ntpEnable;
			}
			set
			{
				if (this._ntpEnable != value)
				{
					if (!value)
					{
						this.SetNtpAddressCommand("0.0.0.0");
					}
					else
					{
						this.SetNtpAddressCommand(this._ntpIpAddress);
					}
					this._ntpEnable = value;
					this.RaisePropertyChanged("NtpEnable");
				}
			}
		}

		public void SetNtpAddress()
		{
			this.SetNtpAddressCommand(this._ntpIpAddress);
		}

		/// <summary>
		/// Sends and waits; a timeout is logged, any exception while sending is logged as an
		/// unrecognised command instead of being thrown, and nothing is sent when disconnected.
		/// </summary>
		public void SetNtpAddressCommand(string ipAddress)
		{
			if (this._auditorium.Connection.Connected)
			{
				string commandString = "jsd100.sys.ntp\t" + ipAddress;
				try
				{
					JSDCommand jsdcommand = new JSDCommand(this._auditorium.Connection, commandString);
					JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
					if (!jsdcommand.WaitForResponse())
					{
						JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.CommandResponseTimeout, jsdcommand.ToCommandString().TrimEnd(new char[]
						{
							'\r'
						})));
					}
				}
				catch
				{
					JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.CommandNotRecognized, "jsd100.sys.ntp"));
				}
			}
		}

		/// <summary>
		/// The SNMP parsers store the reply untrimmed and raise the matching property; an empty
		/// reply is logged and the old value kept.
		/// </summary>
		private void GetSNMPCommunityWriteResp(JSDCommand cmd)
		{
			if (cmd.Result.Count != 0)
			{
				this._snmpCommunityWrite = cmd.Result[0];
				this.RaisePropertyChanged("SNMP_CommunityWrite");
				return;
			}
			JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, string.Empty, cmd.ToCommandString().TrimEnd(new[]{'\r'})));
		}

		private void GetSNMPCommunityReadResp(JSDCommand cmd)
		{
			if (cmd.Result.Count != 0)
			{
				this._snmpCommunityRead = cmd.Result[0];
				this.RaisePropertyChanged("SNMP_CommunityRead");
				return;
			}
			JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, string.Empty, cmd.ToCommandString().TrimEnd(new[]{'\r'})));
		}

		public string SNMP_CommunityWrite
		{
			get
			{
				return this._snmpCommunityWrite;
			}
			// The SNMP setters send the new text only when not deferred and connected; the command
			// is not waited for.
			set
			{
				if (value != this._snmpCommunityWrite)
				{
					this._snmpCommunityWrite = value;
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string commandString = "jsd100.sys.snmp.community.write" + "\t" + this._snmpCommunityWrite;
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(this._auditorium.Connection, commandString));
					}
					this.RaisePropertyChanged("SNMP_CommunityWrite");
				}
			}
		}

		public string SNMP_CommunityRead
		{
			get
			{
				return this._snmpCommunityRead;
			}
			set
			{
				if (value != this._snmpCommunityRead)
				{
					this._snmpCommunityRead = value;
					this.RaisePropertyChanged("SNMP_CommunityRead");
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string commandString = "jsd100.sys.snmp.community.read" + "\t" + this._snmpCommunityRead;
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(this._auditorium.Connection, commandString));
					}
				}
			}
		}

		private void GetSNMPContactReadResp(JSDCommand cmd)
		{
			if (cmd.Result.Count != 0)
			{
				this._snmpContact = cmd.Result[0];
				this.RaisePropertyChanged("SNMP_Contact");
				return;
			}
			JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, string.Empty, cmd.ToCommandString().TrimEnd(new[]{'\r'})));
		}

		public string SNMP_Contact
		{
			get
			{
				return this._snmpContact;
			}
			set
			{
				if (value != this._snmpContact)
				{
					this._snmpContact = value;
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string commandString = "jsd100.sys.snmp.contact" + "\t" + this._snmpContact;
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(this._auditorium.Connection, commandString));
					}
					this.RaisePropertyChanged("SNMP_Contact");
				}
			}
		}

		private void GetSNMPDescriptionReadResp(JSDCommand cmd)
		{
			if (cmd.Result.Count != 0)
			{
				this._snmpDescription = cmd.Result[0];
				this.RaisePropertyChanged("SNMP_Description");
				return;
			}
			JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, string.Empty, cmd.ToCommandString().TrimEnd(new[]{'\r'})));
		}

		public string SNMP_Description
		{
			get
			{
				return this._snmpDescription;
			}
			set
			{
				if (value != this._snmpDescription)
				{
					this._snmpDescription = value;
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string commandString = "jsd100.sys.snmp.description" + "\t" + this._snmpDescription;
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(this._auditorium.Connection, commandString));
					}
					this.RaisePropertyChanged("SNMP_Description");
				}
			}
		}

		private void GetSNMPLocationReadResp(JSDCommand cmd)
		{
			if (cmd.Result.Count != 0)
			{
				this._snmpLocation = cmd.Result[0];
				this.RaisePropertyChanged("SNMP_Location");
				return;
			}
			JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, string.Empty, cmd.ToCommandString().TrimEnd(new[]{'\r'})));
		}

		private void GetSNMPNameReadResp(JSDCommand cmd)
		{
			if (cmd.Result.Count != 0)
			{
				this._snmpName = cmd.Result[0];
				this.RaisePropertyChanged("SNMP_Name");
				return;
			}
			JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, string.Empty, cmd.ToCommandString().TrimEnd(new[]{'\r'})));
		}

		public string SNMP_Location
		{
			get
			{
				return this._snmpLocation;
			}
			set
			{
				if (value != this._snmpLocation)
				{
					this._snmpLocation = value;
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string commandString = "jsd100.sys.snmp.location" + "\t" + this._snmpLocation;
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(this._auditorium.Connection, commandString));
					}
					this.RaisePropertyChanged("SNMP_Location");
				}
			}
		}

		public string SNMP_Name
		{
			get
			{
				return this._snmpName;
			}
			set
			{
				if (value != this._snmpName)
				{
					this._snmpName = value;
					if (!this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected)
					{
						string commandString = "jsd100.sys.snmp.name" + "\t" + this._snmpName;
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(this._auditorium.Connection, commandString));
					}
					this.RaisePropertyChanged("SNMP_Name");
				}
			}
		}

		/// <summary>
		/// Maps the channel configuration to channel activity, crossover type and display text.
		/// Each layout group switches positions 4 to 7 and 10 to 15; positions 0 to 3, 8 and 9 are
		/// not touched here. Biamp and Triamp variants choose the matching crossover type, the rest
		/// NoXoverAndFilter, and every branch sets both item-available flags to false.
		/// </summary>
		private void SetActiveChannels()
		{
			if (this._channelConfig == ChannelConfiguration.Chnls5_1 || this._channelConfig == ChannelConfiguration.Chnls5_1Biamp || this._channelConfig == ChannelConfiguration.Chnls5_1Triamp)
			{
				// 5.1 layouts switch off all ten positions handled here.
				this.ChannelsCol[4].Active = false;
				this.ChannelsCol[5].Active = false;
				this.ChannelsCol[12].Active = false;
				this.ChannelsCol[13].Active = false;
				this.ChannelsCol[10].Active = false;
				this.ChannelsCol[11].Active = false;
				this.ChannelsCol[14].Active = false;
				this.ChannelsCol[15].Active = false;
				this.ChannelsCol[6].Active = false;
				this.ChannelsCol[7].Active = false;
				if (this._channelConfig == ChannelConfiguration.Chnls5_1Biamp)
				{
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.Biamp;
				}
				else if (this._channelConfig == ChannelConfiguration.Chnls5_1Triamp)
				{
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.Triamp;
				}
				else
				{
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.NoXoverAndFilter;
				}
				this.BackSurroundsItemsAvail = false;
				this.LcRcItemsAvail = false;
			}
			else if (this._channelConfig == ChannelConfiguration.Chnls7_1Stage || this._channelConfig == ChannelConfiguration.Chnls7_1BiampStage || this._channelConfig == ChannelConfiguration.Chnls7_1TriampStage)
			{
				// Stage layouts keep 4 and 5 on, except in the Triamp variant, which switches them
				// off along with 6, 7 and 10 to 15.
				this.ChannelsCol[12].Active = false;
				this.ChannelsCol[13].Active = false;
				this.ChannelsCol[10].Active = false;
				this.ChannelsCol[11].Active = false;
				this.ChannelsCol[14].Active = false;
				this.ChannelsCol[15].Active = false;
				this.ChannelsCol[6].Active = false;
				this.ChannelsCol[7].Active = false;
				if (this._channelConfig == ChannelConfiguration.Chnls7_1TriampStage)
				{
					this.ChannelsCol[4].Active = false;
					this.ChannelsCol[5].Active = false;
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.Triamp;
				}
				else if (this._channelConfig == ChannelConfiguration.Chnls7_1BiampStage)
				{
					this.ChannelsCol[4].Active = true;
					this.ChannelsCol[5].Active = true;
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.Biamp;
				}
				else
				{
					this.ChannelsCol[4].Active = true;
					this.ChannelsCol[5].Active = true;
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.NoXoverAndFilter;
				}
				this.BackSurroundsItemsAvail = false;
				this.LcRcItemsAvail = false;
			}
			else if (this._channelConfig == ChannelConfiguration.Chnls7_1Ex || this._channelConfig == ChannelConfiguration.Chnls7_1TriampEx || this._channelConfig == ChannelConfiguration.Chnls7_1BiampEx)
			{
				// Ex layouts add positions 10 and 11 to the Stage set, with the same Triamp rule
				// for 4 and 5.
				this.ChannelsCol[12].Active = false;
				this.ChannelsCol[13].Active = false;
				this.ChannelsCol[10].Active = true;
				this.ChannelsCol[11].Active = true;
				this.ChannelsCol[14].Active = false;
				this.ChannelsCol[15].Active = false;
				this.ChannelsCol[6].Active = false;
				this.ChannelsCol[7].Active = false;
				if (this._channelConfig == ChannelConfiguration.Chnls7_1TriampEx)
				{
					this.ChannelsCol[4].Active = false;
					this.ChannelsCol[5].Active = false;
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.Triamp;
				}
				else if (this._channelConfig == ChannelConfiguration.Chnls7_1BiampEx)
				{
					this.ChannelsCol[4].Active = true;
					this.ChannelsCol[5].Active = true;
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.Biamp;
				}
				else
				{
					this.ChannelsCol[4].Active = true;
					this.ChannelsCol[5].Active = true;
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.NoXoverAndFilter;
				}
				this.BackSurroundsItemsAvail = false;
				this.LcRcItemsAvail = false;
			}
			else if (this._channelConfig == ChannelConfiguration.Chnls13_1 || this._channelConfig == ChannelConfiguration.Chnls13_1Biamp || this._channelConfig == ChannelConfiguration.Chnls13_1Triamp)
			{
				// 13.1 layouts turn on every handled position except 14 and 15.
				this.ChannelsCol[4].Active = true;
				this.ChannelsCol[5].Active = true;
				this.ChannelsCol[12].Active = true;
				this.ChannelsCol[13].Active = true;
				this.ChannelsCol[10].Active = true;
				this.ChannelsCol[11].Active = true;
				this.ChannelsCol[14].Active = false;
				this.ChannelsCol[15].Active = false;
				this.ChannelsCol[6].Active = true;
				this.ChannelsCol[7].Active = true;
				if (this._channelConfig == ChannelConfiguration.Chnls13_1Biamp)
				{
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.Biamp;
				}
				else if (this._channelConfig == ChannelConfiguration.Chnls13_1Triamp)
				{
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.Triamp;
				}
				else
				{
					this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.NoXoverAndFilter;
				}
				this.BackSurroundsItemsAvail = false;
				this.LcRcItemsAvail = false;
			}
			else if (this._channelConfig == ChannelConfiguration.Chnls15_1)
			{
				// 15.1 turns on all ten handled positions and has no Biamp or Triamp variant.
				this.ChannelsCol[4].Active = true;
				this.ChannelsCol[5].Active = true;
				this.ChannelsCol[12].Active = true;
				this.ChannelsCol[13].Active = true;
				this.ChannelsCol[10].Active = true;
				this.ChannelsCol[11].Active = true;
				this.ChannelsCol[14].Active = true;
				this.ChannelsCol[15].Active = true;
				this.ChannelsCol[6].Active = true;
				this.ChannelsCol[7].Active = true;
				this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.NoXoverAndFilter;
				this.BackSurroundsItemsAvail = false;
				this.LcRcItemsAvail = false;
			}
			else
			{
				// Any other value leaves channel activity as it was and only resets the crossover
				// type and the flags.
				this._crossovers.CrossoverType = CrossoverCollection.CrossoverTypes.NoXoverAndFilter;
				this.BackSurroundsItemsAvail = false;
				this.LcRcItemsAvail = false;
			}
			// The enum value is the index into the name table; for example Chnls7_1Ex (6) gives
			// 7.1DS Lrs/Rrs.
			this.ChannelConfigText = Config.channelConfigText[(int)this._channelConfig];
		}

		/// <summary>
		/// Copies one channel's band values and gain between sets, reading the grid through the
		/// auditorium's Config; each band is matched by its Band value used as index. The full Gain
		/// setter is used only when the destination is the current format's set, otherwise
		/// GainValueOnly stores the number alone; SendEqBandSet on the destination ends the copy.
		/// </summary>
		public void CopyEqChnl(int EqSetDest, int ChnlDest, int EqSetSource, int ChnlSource)
		{
			Array eqs = this._auditorium.Config.EQs;
			EQ sourceEq = (EQ)eqs.GetValue(ChnlSource, EqSetSource);
			EQ destEq = (EQ)eqs.GetValue(ChnlDest, EqSetDest);
			foreach (EQBand eqband in sourceEq.Bands)
			{
				destEq.Bands[(int)eqband.Band].ValueOnly = sourceEq.Bands[(int)eqband.Band].ValueOnly;
			}
			if (EqSetDest == (int)this.GetCurrentEqSet())
			{
				destEq.Gain = sourceEq.Gain;
			}
			else
			{
				destEq.GainValueOnly = sourceEq.Gain;
			}
			destEq.SendEqBandSet();
		}

		/// <summary>
		/// Copies every channel between two sets and leaves out channel 3 (LFE).
		/// </summary>
		public void CopyEqSet(int EqSetDest, int EqSetSource)
		{
			Array eqs = this._auditorium.Config.EQs;
			// The loop runs to NumChannels, where the constructor filled rows up to UnitChannels.
			for (int i = 0; i < (int)Channel.Channels.NumChannels; i++)
			{
				if (i != (int)Channel.Channels.LFE)
				{
					EQ sourceEq = (EQ)eqs.GetValue(i, EqSetSource);
					EQ destEq = (EQ)eqs.GetValue(i, EqSetDest);
					foreach (EQBand eqband in sourceEq.Bands)
					{
						destEq.Bands[(int)eqband.Band].ValueOnly = sourceEq.Bands[(int)eqband.Band].ValueOnly;
					}
					// Same gain rule as CopyEqChnl: only the current set goes through the full
					// Gain setter.
					if (EqSetDest == (int)this.GetCurrentEqSet())
					{
						destEq.Gain = sourceEq.Gain;
					}
					else
					{
						destEq.GainValueOnly = sourceEq.Gain;
					}
					destEq.SendEqBandSet();
				}
			}
		}

		public string SpkrLibFilePathName
		{
			get
			{
				return this._spkrLibFileName;
			}
			// Raises SpkrLibFileName, the derived short name, rather than this property's own
			// name.
			set
			{
				if (value != this._spkrLibFileName)
				{
					this._spkrLibFileName = value;
					this.RaisePropertyChanged("SpkrLibFileName");
				}
			}
		}

		/// <summary>
		/// Returns the text after the last backslash; with no backslash LastIndexOf gives -1 and
		/// the whole string is returned.
		/// </summary>
		public string SpkrLibFileName
		{
			get
			{
				int lastSeparator = this._spkrLibFileName.LastIndexOf('\\');
				return this._spkrLibFileName.Substring(lastSeparator + 1);
			}
		}

		/// <summary>
		/// Copies the selected channel's crossover to the channels before LSS, leaving out the
		/// channel itself and LFE.
		/// </summary>
		public void CrossoverCopyAll()
		{
			Channel selectedChannel = this.SelectedChannel;
			Channel.Channels channelId = selectedChannel.ChannelId;
			for (Channel.Channels channel = Channel.Channels.Left; channel < Channel.Channels.LSS; channel++)
			{
				if (channelId != channel && channel != Channel.Channels.LFE)
				{
					this.CrossoverCopy(channelId, channel);
				}
			}
		}

		/// <summary>
		/// Copies band positions 0 to 2 only; a fourth band, such as the LFE crossover has, is left
		/// as it is.
		/// </summary>
		public void CrossoverCopy(Channel.Channels Source, Channel.Channels Dest)
		{
			this.CrossoverBandCopy(this._crossovers[(int)Source].BandCol[0], this._crossovers[(int)Dest].BandCol[0]);
			this.CrossoverBandCopy(this._crossovers[(int)Source].BandCol[1], this._crossovers[(int)Dest].BandCol[1]);
			this.CrossoverBandCopy(this._crossovers[(int)Source].BandCol[2], this._crossovers[(int)Dest].BandCol[2]);
		}

		/// <summary>
		/// Copies filter frequencies, gain, delay and every equaliser frequency, Q and gain; each
		/// assignment goes through the destination band's setter.
		/// </summary>
		private void CrossoverBandCopy(CrossoverBand srcBand, CrossoverBand destBand)
		{
			destBand.LPFreq = srcBand.LPFreq;
			destBand.HPFreq = srcBand.HPFreq;
			destBand.Gain = srcBand.Gain;
			destBand.Delay = srcBand.Delay;
			destBand.PEQFreq_1 = srcBand.PEQFreq_1;
			destBand.PEQQ_1 = srcBand.PEQQ_1;
			destBand.PEQGain_1 = srcBand.PEQGain_1;
			destBand.PEQFreq_2 = srcBand.PEQFreq_2;
			destBand.PEQQ_2 = srcBand.PEQQ_2;
			destBand.PEQGain_2 = srcBand.PEQGain_2;
			destBand.PEQFreq_3 = srcBand.PEQFreq_3;
			destBand.PEQQ_3 = srcBand.PEQQ_3;
			destBand.PEQGain_3 = srcBand.PEQGain_3;
			destBand.HEQFreq = srcBand.HEQFreq;
			destBand.HEQGain = srcBand.HEQGain;
			destBand.SEQFreq = srcBand.SEQFreq;
			destBand.SEQGain = srcBand.SEQGain;
		}

		public bool BackSurroundsItemsAvail
		{
			get
			{
				return this._backSurroundItemsAvail;
			}
			// Only a real change is pushed on to every format.
			set
			{
				if (value != this._backSurroundItemsAvail)
				{
					this._backSurroundItemsAvail = value;
					foreach (Format format in this._formats)
					{
						format.BackSurroundsAvail = value;
					}
				}
			}
		}

		public bool LcRcItemsAvail
		{
			get
			{
				return this._LcRcItemsAvail;
			}
			// Only a real change is pushed on to every format as its Lc/Rc source flag.
			set
			{
				if (value != this._LcRcItemsAvail)
				{
					this._LcRcItemsAvail = value;
					foreach (Format format in this._formats)
					{
						format.LcRcSourceAvail = value;
					}
				}
			}
		}

		public UnitConfig UnitConfiguration
		{
			get
			{
				return this._unitConfiguration;
			}
		}

		public string ChannelConfigText
		{
			get
			{
				return this._channelConfigText;
			}
			set
			{
				if (value != this._channelConfigText)
				{
					this._channelConfigText = value;
					this.RaisePropertyChanged("ChannelConfigText");
				}
			}
		}

		/// <summary>
		/// Constant true with no backing field.
		/// </summary>
		public bool doPolling
		{
			get { return true; }
		}
	}
}
