/*
 * Holds the unit's formats together with the settings that apply to the whole unit rather than to
 * one format: the power-up fader level, the EQ set names and the AES error flags.
 * ExchangeDeviceParams sends or reads these over the auditorium's connection and then lets each
 * format exchange its own parameters. UpdateDelta rereads AES errors when the delta mask flags
 * them and passes the mask to every format. AssignAuditorium must be called first, because the
 * auditorium reference is not serialized.
 */
namespace JSD100MALib.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Collection of the formats as they appear in a JSD-100-M unit
    /// </summary>
    [Serializable]
    public class FormatCollection : ObservableCollection<Format>
    {
        public FormatCollection()
        {
            // Field initializers run before this body, so the unit power-up value is derived from
            // the default level of 7.
            _unitPowerUpLevel = _powerupLevel.ToUnitLong(0);
        }

        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
            foreach (Format format in this)
            {
                format.AssignAuditorium(_auditorium);
            }
        }


        

        /// <summary>
        /// Create a string holding the format configuration report
        /// </summary>
        /// <returns>Format Configuration report string</returns>
        public string ReportFormatsConfiguration()
        {
            string rpt = "# Format Configuration\r\n";
            foreach (Format format in this)
            {
                rpt += format.ReportFormatConfiguration();
            }
            return rpt;
        }

        /// <summary>
        /// With send true, values go to the unit and replies are not parsed; with send false, each
        /// reply updates local state, and AES errors are only ever read. EQ set names cover every
        /// set from EQSet1 to ParametricEQ inclusive. When sending, the names are taken from the
        /// first format of the configuration; a read copies each name into every format.
        /// </summary>
        internal void ExchangeDeviceParams(bool send)
        {
            JSDCommand cmd;
            string cmdString = "jsd100.sys.power_up_fader";
            if (send)
            {
                cmdString += "\t" + _unitPowerUpLevel.ToString();
            }
            cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send) GetPowerOnLevelResp(cmd);
            if (!send)
            {
                cmdString = "jsd100.sys.aes_error";
                cmd = new JSDCommand(_auditorium.Connection, cmdString);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse() && !send) GetAESErrorResp(cmd);
            }
            for (EQ.EQSetType eqset = EQ.EQSetType.EQSet1; eqset <= EQ.EQSetType.ParametricEQ; eqset++)
            {
                cmdString = String.Format("jsd100.sys.eq_set_name\t{0}", (int)eqset);
                if (send)
                {
                    cmdString = cmdString + "\t" + _auditorium.Config.FormatsCol[0].EQSetNames[((int)eqset)];
                }
                cmd = new JSDCommand(_auditorium.Connection, cmdString);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse() && !send) GetEQSetNameResp(cmd, eqset);
            }
            foreach (Format format in this)
            {
                format.ExchangeDeviceParams(send);
            }

        }

        /// <summary>
        /// Rereads AES errors only when the AESErr bit is set; if that query gets no response, the
        /// formats are not given this delta either.
        /// </summary>
        internal void UpdateDelta(long delta)
        {
            if ((delta & (long)Connection.DeltaFlags.AESErr) != 0)
            {
                JSDCommand cmd;
                string cmdString = "jsd100.sys.aes_error";
                cmd = new JSDCommand(_auditorium.Connection, cmdString);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse()) GetAESErrorResp(cmd);
                else return;
            }
            foreach (Format format in this)
            {
                format.UpdateDelta(delta);
            }
        }


        /// <summary>
        /// Accepts 0 to 1000 unit steps. Outside that range or on unparsable text the reply is
        /// logged, yet the level and its notification are still updated from the field, which
        /// TryParse sets to zero when the text does not parse.
        /// </summary>
        private void GetPowerOnLevelResp(JSDCommand cmd)
        {
            if (!long.TryParse(cmd.Result[0].Trim(), out _unitPowerUpLevel) || _unitPowerUpLevel < 0 || _unitPowerUpLevel > 1000)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
            }
            _powerupLevel = _unitPowerUpLevel.FromUnitLong();
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("PowerUpLevel"));
        }


        /// <summary>
        /// An empty result leaves the names unchanged; otherwise every format gets the same name at
        /// the set's index.
        /// </summary>
        private void GetEQSetNameResp(JSDCommand cmd, EQ.EQSetType set)
        {
            if (cmd.Result.Count > 0)
            {
                string setName = cmd.Result[0];
                foreach (Format format in this)
                {
                    format.EQSetNames[(int)set] = setName;
                }
            }
        }

        /// <summary>
        /// Clears every format's flag, then builds a mask from the reply bytes, shifting left by 8
        /// between bytes but not after the last, so the first byte ends up highest. For example,
        /// five replies 128, 0, 0, 0, 0 give 0x8000000000. That flags formats 0 to 2, plus formats
        /// 3 and 4 when their input type lies from FormatAnalog to FormatDig2. With eight replies,
        /// the first byte fills the top 8 bits tested by the second mask. A byte that does not
        /// parse is logged and leaves all flags cleared.
        /// </summary>
        private void GetAESErrorResp(JSDCommand cmd)
        {
            byte resultDigit;
            UInt64 aesError = 0;
            int digitCountDown = 1;
            foreach (Format format in this)
            {
                format.AESError = false;
            }
            if(_auditorium.UnitStatus.DI84Installed && cmd.Result[3].FromIntString() == 0)
            {
                // first test if DI84 output is enabled
                // if not then there can't be a DI84 error
                aesError = 0;
            }
            else
            {
                foreach (string digit in cmd.Result)
                {
                    if (!byte.TryParse(digit, out resultDigit))
                    {
                        JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, digit, cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
                        return;
                    }
                    else
                    {
                        aesError |= resultDigit;
                        if (digitCountDown < cmd.Result.Count)
                        {
                            aesError = aesError << 8;
                        }
                        digitCountDown++;
                    }
                }
            }
            // Positions 0 to 4 are used directly, so the collection must hold at least five
            // formats.
            Format format3 = this[3];
            Format format4 = this[4];
            if ((aesError & 0x8000000000) > 0)
            {
                this[0].AESError = true;
                this[1].AESError = true;
                this[2].AESError = true;
                if (format3.InputType >= Format.Formats.FormatAnalog && format3.InputType <= Format.Formats.FormatDig2)
                {
                    format3.AESError = true;
                }
                if (format4.InputType >= Format.Formats.FormatAnalog && format4.InputType <= Format.Formats.FormatDig2)
                {
                    format4.AESError = true;
                }
            }
            if ((aesError & 0xFF00000000000000) > 0)
            {
                this[2].AESError = true;
                if (format3.InputType == Format.Formats.FormatDig4)
                {
                    format3.AESError = true;
                }
                if (format4.InputType == Format.Formats.FormatDig4)
                {
                    format4.AESError = true;
                }
            }

        }

        /// <summary>
        /// Getter and Setter for the Power On Fader Level
        /// This level will be used as the default output level when a mute is released
        /// </summary>
        public double PowerUpLevel
        {
            get
            {
                return _powerupLevel;
            }
            set
            {
                if (value != _powerupLevel)
                {
                    _powerupLevel = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("PowerUpLevel"));
                    // Compares in unit steps, so a new level that converts to the same unit value
                    // sends nothing; the command is dispatched without waiting for its reply.
                    if (_unitPowerUpLevel != value.ToUnitLong(0))
                    {
                        _unitPowerUpLevel = value.ToUnitLong(0);
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        {
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, "jsd100.sys.power_up_fader\t" + _unitPowerUpLevel.ToString()));
                        }
                    }
                }
            }
        }

        [NonSerialized]
        private Auditorium _auditorium;
        /// <summary>
        /// Default level, converted in the constructor to the initial unit value.
        /// </summary>
        private double _powerupLevel = 7;
        private long _unitPowerUpLevel;

    }
}
