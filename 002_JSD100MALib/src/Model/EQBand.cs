/*
 * Represents one graphic or shelf EQ band of a channel and keeps its gain both as a double and as
 * the long value used in unit commands. Each band maps its enum value to the unit's band number:
 * graphic bands are shifted down by one and the bass and treble shelves go to 27 and 28. Commands
 * are jsd100.sys.geq strings built from the channel index, that number and the gain. Methods
 * either write the gain to the unit, read it back with a check on the -600 to 600 range, or change
 * only local state. AssignAuditorium must run before any method that talks to the unit.
 */
namespace JSD100MALib.Model
{
    using System;

    /// <summary>
    /// Instance of an EQ Band within a channel within an EQ set within an EQ Format
    /// </summary>
    [Serializable]
    public class EQBand : BindableObject
    {
        /// <summary>
        /// _Bass is 0, the 27 graphic bands run from _40 = 1 to _16000 = 27, and _Treble is 28.
        /// Subtracting one gives unit band numbers 0 to 26, which leaves 27 and 28 free for the
        /// shelves in ShelfBands.
        /// </summary>
        public enum Bands
        {
            _Bass,
            _40, _50, _63, _80,
            _100, _125, _160, _200, _250,
            _315, _400, _500, _630, _800,
            _1000, _1250, _1600, _2000, _2500,
            _3150, _4000, _5000, _6300, _8000,
            _10000, _12500, _16000,
            _Treble,
            /// <summary>Last graphic band of the data file's per-channel block (27 values from _40).</summary>
            _32K = _16000,
        }
        public enum ShelfBands
        {
            _Base = 27,
            _Treble,
        }

        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }



        /// <summary>
        /// Create a string holding the configuration report
        /// </summary>
        /// <returns>Configuration report string</returns>
        public string ReportBandGain()
        {
            // Produces one tab-separated line ending in CRLF. For example, channel index 2, band
            // _1000 (enum 15, unit band 14) and unit gain -30 give jsd100.sys.geq, 2, 14 and -30
            // separated by tabs.
            string report;
            if (_band == Bands._Bass) report = String.Format("jsd100.sys.geq\t{0}\t{1}\t{2}", _channelNum, (int)ShelfBands._Base, _unitValue.ToString());
            else if (_band == Bands._Treble) report = String.Format("jsd100.sys.geq\t{0}\t{1}\t{2}", _channelNum, (int)ShelfBands._Treble, _unitValue.ToString());
            else report = String.Format("jsd100.sys.geq\t{0}\t{1}\t{2}", _channelNum, _bandNum, _unitValue.ToString());
            return report + "\r\n";

        }

        /// <summary>
        /// With send, the current unit gain is appended and the reply is not examined. Without it,
        /// the command is a query whose first result is range-checked and applied through Value.
        /// That setter also runs SetBandGain, so the value is written back to the unit when updates
        /// are not deferred and the connection is up.
        /// </summary>
        public void ExchangeBandGain(bool send)
        {
            string cmdString;
            if (_band == Bands._Bass) cmdString = String.Format("jsd100.sys.geq\t{0}\t{1}", _channelNum, (int)ShelfBands._Base);
            else if (_band == Bands._Treble) cmdString = String.Format("jsd100.sys.geq\t{0}\t{1}", _channelNum, (int)ShelfBands._Treble);
            else cmdString = String.Format("jsd100.sys.geq\t{0}\t{1}", _channelNum, _bandNum);
            if (send)
            {
                cmdString += "\t" + _unitValue.ToString();
            }
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                long val;
                // Accepted gain range is -600 to 600 unit steps. Values outside it, or text that
                // does not parse, are logged and the gain is kept.
                if (!long.TryParse(cmd.Result[0].Trim(), out val) || val < -600 || val > 600)
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
                    return;
                }
                Value = val.FromUnitLong();
            }
        }

        /// <summary>
        /// Writes the stored unit gain only when unit updates are not deferred and the connection
        /// is up; otherwise the change stays local.
        /// </summary>
        public void SetBandGain()
        {
            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                int eqBand;
                if (_band == Bands._Bass) eqBand = (int)ShelfBands._Base;
                else if (_band == Bands._Treble) eqBand = (int)ShelfBands._Treble;
                else eqBand = (int)_band - 1;
                string cmdString = String.Format("jsd100.sys.geq\t{0}\t{1}\t{2}", _channelNum, eqBand, _unitValue);
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdString);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                cmd.WaitForResponse();
            }
        }

        /// <summary>
        /// Unlike ExchangeBandGain, a valid reply is stored straight into both fields and
        /// announced, bypassing the Value setter, so nothing is sent back to the unit.
        /// </summary>
        public void GetBandGain()
        {
            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                int eqBand;
                if (_band == Bands._Bass) eqBand = (int)ShelfBands._Base;
                else if (_band == Bands._Treble) eqBand = (int)ShelfBands._Treble;
                else eqBand = (int)_band - 1;
                string cmdString = String.Format("jsd100.sys.geq\t{0}\t{1}", _channelNum, eqBand);
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdString);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse())
                {
                    long val;
                    if (!long.TryParse(cmd.Result[0].Trim(), out val) || val < -600 || val > 600)
                    {
                        JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
                        return;
                    }

                    _value = val.FromUnitLong();
                    _unitValue = val;
                    RaisePropertyChanged("Value");
                }
            }
        }


        /// <summary>
        /// Clears the gain locally and notifies first, so the display resets even when the unit is
        /// disconnected or updates are deferred; 0 is then sent for this band if the unit can be
        /// updated.
        /// </summary>
        public void ResetGain()
        {
            _unitValue = 0;
            _value = 0.0;
            RaisePropertyChanged("Value");
            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                string cmdString = String.Format("jsd100.sys.geq\t{0}\t{1}\t0", _channelNum, _bandNum);
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdString);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                cmd.WaitForResponse();
            }
        }






        /// <summary>
        /// Create a new Instance of respective EQ Band implementation 
        /// </summary>
        /// <param name="set">the EQ set which this band belongs to</param>
        /// <param name="channel">the channel which the EQ set belongs to</param>
        public EQBand(EQ.EQSetType set, Channel channel, Bands band)
        {
            // _auditorium is not set here, so AssignAuditorium must run before any method that
            // builds a command; the channel and band numbers are fixed here using the same mapping
            // as the command methods.
            _set = set;
            _channel = channel;
            _band = band;
            _value = 0;
            _unitValue = _value.ToUnitLong(1);
            _channelNum = _channel.ChannelIndex;
            if (_band == Bands._Bass) _bandNum = (int)ShelfBands._Base;
            else if (_band == Bands._Treble) _bandNum = (int)ShelfBands._Treble;
            else _bandNum = (int)_band - 1;
        }

        /// <summary>
        /// Getter for this bands band
        /// </summary>
        public Bands Band
        {
            get
            {
                return _band;
            }
        }

        /// <summary>
        /// Getter for this bands index
        /// </summary>
        public int BandIndex
        {
            get
            {
                return (int)_band;
            }
        }

        /// <summary>
        /// Getter and Setter for the gain value of this band
        /// </summary>
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Clamps to the gain equivalent of -600 and 600 unit steps, then stores, notifies,
                // converts to the unit value and pushes it through SetBandGain, so any assignment
                // can cause a blocking round trip to the unit.
                long max = 600;
                long min = -600;
                if (value > max.FromUnitLong()) value = max.FromUnitLong();
                if (value < min.FromUnitLong()) value = min.FromUnitLong();
                _value = value;
                RaisePropertyChanged("Value");
                _unitValue = value.ToUnitLong(1);
                SetBandGain();
            }
        }

        /// <summary>
        /// Sets the gain locally without any unit command or clamping, while still raising the
        /// Value notification so bindings to Value update.
        /// </summary>
        public double ValueOnly
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                _unitValue = value.ToUnitLong(1);
                RaisePropertyChanged("Value");
            }
        }
        #region "Private values"

        /// <summary>
        /// Excluded from serialization, so it is null after deserialization until AssignAuditorium
        /// sets it again.
        /// </summary>
        [NonSerialized]
        private Auditorium _auditorium;


        private EQ.EQSetType _set;
        private Channel _channel;
        private Bands _band;

        private double _value;
        private long _unitValue;
        private int _channelNum;
        private int _bandNum;

        #endregion
    }
}
