/*
 * Models one output channel of a JSD100 unit (name, trim gain, delay, mute and polarity, plus
 * flags for the UI) and keeps it in step with the device over the auditorium's connection. Setters
 * for name, gain, delay, mute and invert store the value and raise change notifications through
 * BindableObject. Unless the auditorium config defers unit updates or the connection is down, they
 * then dispatch a tab-separated jsd100.sys.channel_* command without waiting for a reply.
 * ExchangeDeviceParams and UpdateDelta instead wait on each command, and the Get*Resp helpers
 * check the reply's range, log bad values, store the result and notify. AssignAuditorium has to
 * run before any setter or exchange that reaches the connection or config.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JSD100MALib.Model;

namespace JSD100MALib.Model
{
    [Serializable]
    public class Channel : BindableObject
    {        
        /// <summary>
        /// Default display names, indexed by the Channels value, so Left (0) gets "L" and LSS (8)
        /// gets "Lss".
        /// </summary>
        [NonSerialized]
        private string[] DefaultName = new string[] { "L", "R", "C", "LFE", "LH", "RH", "CEA", "CEB","Lss", "Rss", "Lrs", "Rrs", "Lsf", "Rsf", "Lsh", "Rsh" };
        /// <summary>
        /// Default channel numbers, indexed like DefaultName: Left is 1, LH (4) is 7 and CEA (6) is
        /// 15.
        /// </summary>
        private int[] DefaultChannelNumber = new int[] { 1, 2, 3, 4, 7, 8, 15, 16, 5, 6, 11, 12, 9, 10, 13, 14 };

        /// <summary>
        /// Owning auditorium, which supplies the connection and the shared config. It stays null
        /// until AssignAuditorium runs.
        /// </summary>
        [NonSerialized]
        private Auditorium _auditorium;
        private Channels _channel;
        /// <summary>
        /// The gain and delay doubles are the UI values, and the Int64 fields beside them hold the
        /// device's integer form. Conversion between the two uses ToUnitLong and FromUnitLong.
        /// </summary>
        private double _gain;
        private Int64 _unitGainValue;
        private double _delay;
        private Int64 _unitDelayValue;
        private bool _mute;
        private bool _invert;
        private bool _active;
        private bool _delayAvailable;
        private string _name;
        [NonSerialized]
        private bool _NameReadOnly = true;

        private bool _advanceEqSettingsAvail;
        private bool _channelXoverAvail;
        [NonSerialized]
        private bool _generatorActive;
        private int _channelNumber;
       
        public enum Channels
        {            
            Left = 0,
            Right = 1,
            Center = 2,
            LFE = 3,
            LH = 4,
            RH = 5,
            CEA = 6,
            CEB = 7,
            LSS = 8, 
            RSS = 9, 
            LRS = 10, 
            RRS = 11, 
            LSF = 12, 
            RSF = 13, 
            LSH = 14, 
            RSH = 15, 
            /// <summary>
            /// Both counts equal the length of the default tables, so only 0 through 15 can index
            /// them.
            /// </summary>
            NumChannels = 16,
            /// <summary>Channels the unit has: the bound of the per-channel EQ rows.</summary>
            UnitChannels = 16
        };

        private static class Const
        {
            public static int MaxChannelName = 19;
        }

        /// <summary>
        /// Fills the name and channel number from the default tables, then sets the capability
        /// flags from the channel. Delay is available on every channel except LFE, and crossover is
        /// available only on Left, Right, Center, LFE, LH and RH.
        /// </summary>
        public Channel(Channels channel)
        {
            _channel = channel;
            _active = true;
            _name = DefaultName[(int)channel];
            _channelNumber = DefaultChannelNumber[(int)channel];
            _advanceEqSettingsAvail = false;

            // gain delay mute invert
            switch (channel)
            {
                case Channels.LFE:
                    _delayAvailable = false;
                    break;
                
                default:
                    _delayAvailable = true;
                    break;
            }

            switch (channel)
            {
                case Channels.Left:
                case Channels.Right:
                case Channels.Center:
                case Channels.LFE:
                case Channels.LH:
                case Channels.RH:
                    _channelXoverAvail = true;
                    break;
                case Channels.CEA:
                case Channels.CEB:
                case Channels.LSS:
                case Channels.RSS:
                case Channels.LRS:
                case Channels.RRS:
                case Channels.LSF:
                case Channels.RSF:
                case Channels.LSH:
                case Channels.RSH:
                    _channelXoverAvail = false;
                    break;
            }

        }

        /// <summary>
        /// Must run before any setter or exchange that talks to the device, because those paths
        /// read _auditorium.Connection and _auditorium.Config.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        /// <summary>
        /// Builds text from the cached unit values, not the doubles, so it shows what was last sent
        /// to or read from the device. Mute is written as 1/0 and phase as -1 for inverted, 1 for
        /// normal.
        /// </summary>
        public string ReportChannelConfiguration()
        {
            string report =string.Format("# Channel {0} configuration.\r\n", ChannelIndex);
            // note that serial commands and report format are identical
            report += string.Format("jsd100.sys.channel_name\t{0}\t{1}\r\n", ChannelIndex, _name);
            report += string.Format("jsd100.sys.channel_trim\t{0}\t{1}\r\n", ChannelIndex, _unitGainValue);
            report += string.Format("jsd100.sys.channel_delay\t{0}\t{1}\r\n", ChannelIndex, _unitDelayValue);
            report += string.Format("jsd100.sys.channel_mute\t{0}\t{1}\r\n", ChannelIndex, _mute ? "1" : "0");
            report += string.Format("jsd100.sys.channel_phase\t{0}\t{1}\r\n", ChannelIndex, _invert ? "-1" : "1");
            return report;
        }

        /// <summary>
        /// With send true, each of the five commands carries the local value as a write. With send
        /// false, each is a bare query whose reply is parsed. Commands run one after another, each
        /// waiting for its response, in the order name, trim, delay, mute, phase. A command that
        /// gets no response is skipped and the next one still runs.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            JSDCommand cmd;
            string cmdString;
            string index = ChannelIndex.ToString();

            cmdString =   "jsd100.sys.channel_name\t" + index;
            if (send)
                cmdString += "\t" + _name;
            cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                if (!send)
                    GetChannelNameResp(cmd);
            }
            // The name is made editable once the name exchange is done, whether or not the device
            // answered.
            this.NameReadOnly = false;

            cmdString = "jsd100.sys.channel_trim\t" + index;
            if (send)
            {
                // The trim is computed from _gain here, while the delay below uses the cached
                // _unitDelayValue.
                cmdString += "\t" + _gain.ToUnitLong().ToString();
            }
            cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                if (!send)
                    GetChannelTrimResp(cmd);
            }

            cmdString = "jsd100.sys.channel_delay\t" + index;
            if (send)
            {
                cmdString += "\t" + _unitDelayValue.ToString();
            }
            cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                if (!send)
                    GetDelayResp(cmd);
            }

            cmdString = "jsd100.sys.channel_mute\t" + index;
            if (send)
            {
                cmdString += "\t" + (_mute ? "1" : "0");
            }
            cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                if (!send)
                    GetMuteResp(cmd);
            }

            cmdString = "jsd100.sys.channel_phase\t" + index;
            if (send)
            {
                cmdString += "\t" + (_invert ? "-1" : "1");
            }
            cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                if (!send)
                    GetInvertResp(cmd);
            }
        }

        /// <summary>
        /// The delta is a bit mask of Connection.DeltaFlags, and only the OutputTrim and
        /// SurroundDelay bits are read. If the trim query gets no response, the method returns
        /// before the delay is queried.
        /// </summary>
        internal void UpdateDelta(Int64 delta)
        {
            if ((delta & (Int64)Connection.DeltaFlags.OutputTrim) != 0)
            {
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.channel_trim\t" + ChannelIndex.ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse())
                    return;
                GetChannelTrimResp(cmd);
            }
            if ((delta & (Int64)Connection.DeltaFlags.SurroundDelay) != 0)
            {
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.channel_delay\t" + ChannelIndex.ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse())
                    return;
                GetDelayResp(cmd);
            }
        }

        private void GetChannelNameResp(JSDCommand cmd)
        {
            // Takes the first result field as the name. It is not truncated to MaxChannelName the
            // way the setter truncates.
            _name = cmd.Result[0].Trim(); 
            RaisePropertyChanged("Name");
        }

        private void GetChannelTrimResp(JSDCommand cmd)
        {
            // Accepts -2200 through 800. The value is only logged when it is out of range.
            // TryParse leaves 0 when parsing fails, and that value is still converted and
            // published below.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out _unitGainValue) || _unitGainValue < -2200 || _unitGainValue > 800)
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }
            _gain = _unitGainValue.FromUnitLong();
            RaisePropertyChanged("Gain");
        } 

        private void GetDelayResp(JSDCommand cmd)
        {
            // Accepts 0 through 15000. As with trim, a bad reply is logged and the stored value (0
            // if unparsable) is still applied.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out _unitDelayValue) || _unitDelayValue < 0 || _unitDelayValue > 15000)
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }
            _delay = _unitDelayValue.FromUnitLong();
            RaisePropertyChanged("Delay");
        } 

        /// <summary>
        /// Stores the parsed trim into the given EQ set's gain in the config. The channel's own
        /// Gain is left unchanged and no notification is raised, although _unitGainValue is
        /// overwritten.
        /// </summary>
        private void GetChannelOutputTrimResp(JSDCommand cmd, EQ.EQSetType set)
        {
            if (!Int64.TryParse(cmd.Result[0].Trim(), out _unitGainValue) || _unitGainValue < -2200 || _unitGainValue > 800)
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }
            double gain = _unitGainValue.FromUnitLong();
            _auditorium.Config.SetEqSetGain(ChannelIndex, (int)set, gain); // Don't need to notify gain changed to UI
        }

        private void GetMuteResp(JSDCommand cmd)
        {
            Int64 result;
            // Accepts only 0 or 1. After logging, any nonzero parsed value is treated as muted.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out result) || (result != 1 && result != 0))
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }
            _mute = (result != 0);
            RaisePropertyChanged("Mute");
        }

        private void GetInvertResp(JSDCommand cmd)
        {
           Int64 result;
            // Accepts only 1 or -1. Only -1 sets invert, so a failed parse (0) leaves the channel
            // non-inverted.
            if (!Int64.TryParse(cmd.Result[0].Trim(), out result) || (result != 1 && result != -1))
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }
            _invert = result == -1;
            RaisePropertyChanged("Invert");
        }

        [XmlIgnore]
        public Auditorium Auditorium
        {
            get { return _auditorium; }
        }      

        public Channels ChannelId
        {
            get { return _channel; }
        }

        public int ChannelNumber
        {
            get { return _channelNumber; }
        }

        public int ChannelIndex
        {
            // The index sent in every command is the enum value, so Left is 0, whereas
            // ChannelNumber for Left is 1.
            get { return ((int)_channel); }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    // Names longer than 19 characters are cut to their first 19. A 25-character
                    // entry keeps characters 0 through 18, and that truncated text is both
                    // notified and sent.
                    _name = value.Length > Channel.Const.MaxChannelName ? value.Remove(Channel.Const.MaxChannelName) : value;
                    RaisePropertyChanged("Name");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection,
                           string.Format("jsd100.sys.channel_name\t{0}\t{1}", ChannelIndex, _name));
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }

        internal void NotifyEQSetChanged()
        {
            // Reloads the gain from the currently selected EQ set after the selection changes. No
            // command is sent to the device.
            _gain = _auditorium.Config.getSelectedEqSetGain((int)_channel);
            RaisePropertyChanged("Gain");
        }

        public double Gain
        {
            get { return _gain; }
            set
            {
                if (value != _gain)
                {
                    _gain = value;
                    // The gain belongs to the selected EQ set, so it is also written there and
                    // mirrored into this channel's crossover entry. These writes happen even when
                    // nothing is sent to the device.
                    _auditorium.Config.setSelectedEqSetGain((int)_channel, _gain); // Gain of current selected Eq Set
                    RaisePropertyChanged("Gain");
                    _auditorium.Config.CrossoverCol[(int)_channel].ChannelGain = _gain;
                    // A command goes out only when the change alters the integer unit value. A
                    // change too small to change ToUnitLong's result updates the UI and config but
                    // sends nothing. The selected EQ set is saved only when the trim is actually
                    // dispatched.
                    if (_unitGainValue != value.ToUnitLong())
                    {
                        _unitGainValue = value.ToUnitLong();
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        {
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                                 new JSDCommand(_auditorium.Connection,
                                     string.Format("jsd100.sys.channel_trim\t{0}\t{1}", ChannelIndex, _unitGainValue.ToString())));
                            _auditorium.Config.SaveSelectedEqSet();
                        }
                    }
                }
            }
        }

        public bool DelayAvailable
        {
            get { return _delayAvailable; }
            // Changes here raise no notification, unlike most other setters.
            set
            {
                if (value != _delayAvailable)
                {
                    _delayAvailable = value;
                }
            }
        }

        public double Delay
        {
            get { return _delay; }
            set
            {
                if (value != _delay)
                {
                    _delay = value;

                    RaisePropertyChanged("Delay");
                    
                    // As with Gain, the delay command is sent only when the integer unit value
                    // differs from the cached one.
                    if (_unitDelayValue != value.ToUnitLong())
                    {
                        _unitDelayValue = value.ToUnitLong();
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        {
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                                new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.channel_delay\t{0}\t{1}", ChannelIndex, _unitDelayValue.ToString())));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the same _gain as Gain. CopySettings reads it from the source channel.
        /// </summary>
        public double OldGain
        {
            get
            {
                return _gain;
            }
        }

        public bool GeneratorActive
        {
            get { return _generatorActive; }
            set
            {
                if (value != _generatorActive)
                {
                    _generatorActive = value;
                    RaisePropertyChanged("GeneratorActive");
                    // After the local notification, tells the config so it can react to the
                    // generator state across channels.
                    _auditorium.Config.NotifyGeneratorChanged();
                }
            }
        }

        public bool Mute
        {
            get { return _mute; }
            set
            {
                if (value != _mute)
                {
                    _mute = value;
                    RaisePropertyChanged("Mute");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                            new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.channel_mute\t{0}\t{1}", ChannelIndex, value ? "1" : "0")));
                    }
                }
            }
        }

        public bool Invert
        {
            get { return _invert; }
            set
            {
                if (value != _invert)
                {
                    _invert = value;
                    RaisePropertyChanged("Invert");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                            new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.channel_phase\t{0}\t{1}", ChannelIndex, value ? "-1" : "1")));
                    }
                }
            }
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                // Local state only. Nothing is sent to the device.
                if (value != _active)
                {
                    _active = value;
                    RaisePropertyChanged("Active");
                }
            }
        }

        public bool NameReadOnly
        {
            get
            {
                return _NameReadOnly;
            }
            set
            {
                if (value != _NameReadOnly)
                {
                    _NameReadOnly = value;
                    RaisePropertyChanged("NameReadOnly");
                }
            }
        }

        public bool AdvanceEqSettingsAvail
        {
            get { return _advanceEqSettingsAvail; }
            // Changes here raise no notification.
            set
            {
                if (value != _advanceEqSettingsAvail)
                {
                    _advanceEqSettingsAvail = value;            
                }
            }
        }

        public bool ChannelXoverAvail
        {
            get { return _channelXoverAvail; }
            set
            {
                if (value != _channelXoverAvail)
                {
                    _channelXoverAvail = value;          
                    RaisePropertyChanged("ChannelXoverAvail");
                }
            }
        }

        /// <summary>
        /// Replaces the name and crossover flag using a separate CHn table indexed by the channel
        /// value. This table is not in the same order as the constructor defaults.
        /// </summary>
        public void SetDefault(Channels channel)
        {
             // Call after new Auditorium Created
            string[] numberedNames = { "CH1", "CH3", "CH2", "CH4", "CH5", "CH6", "CH7", "CH8", "CH9", "CH10", "CH11", "CH12", "CH13", "CH14", "CH15", "CH16" };
           
            // Also reassigns the channel id, so ChannelIndex and every later command index follow
            // the new value. The channel number and delay flag are left as they were.
            this._channel = channel;
            _active = true;
            _name = numberedNames[(int)channel];          
            _advanceEqSettingsAvail = false;
            // Channel values 0 through 8 (Left through LSS) get crossover. For example, CEA (6)
            // becomes "CH7" with crossover enabled, and RSS (9) becomes "CH10" without.
            if ((int)channel <= 8)
            {
                _channelXoverAvail = true;
            }
            else
            {
                _channelXoverAvail = false;
            }
        }

        /// <summary>
        /// Writes the fields directly, so no change notification is raised and no command reaches
        /// the device. Delay and name are not copied.
        /// </summary>
        public void CopySettings(Channel sourceChnl)
        {
            _gain = sourceChnl.OldGain;
            _mute = sourceChnl.Mute;
            _invert = sourceChnl.Invert;
        }
    }
}
