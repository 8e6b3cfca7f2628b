/*
 * Mirrors unit config strings 0–9 (formats) and 10 (channel configuration) between a Config object
 * and the unit using "jsd100.sys.config_string" commands. ExchangeDeviceParams either sends all
 * eleven entries through SendUnitConfig or reads each one back, parsing format replies in
 * GetFormatUnitConfigResp. CheckUnitConfig queries the same entries and rewrites any that came
 * back incomplete. SaveFormatConfig sends a single format, and ReportUnitConfiguration writes the
 * same set commands as text. The device methods use the auditorium's connection, so
 * AssignAuditorium must be called first. Values come from the constructor's Config, while the
 * deferral flag is read from the auditorium's Config.
 */
#define NO_LOCKING

using System;

namespace JSD100MALib.Model
{
    public class UnitConfig
    {
        /// <summary>
        /// These are config-string indexes on the unit: 0–9 select a format and 10 is the channel
        /// configuration, giving 11 entries in all.
        /// </summary>
        public enum ConfigItems
        {
            Format0 = 0,
            Format1 = 1,
            Format2 = 2,
            Format3 = 3,
            Format4 = 4,
            Format5 = 5,
            Format6 = 6,
            Format7 = 7,
            Format8 = 8,
            Format9 = 9,
            ChannelConfig = 10, // FS1 Sound Field configuration
            NumItems = 11
        };

        /// <summary>
        /// These are positions in a format reply's Result list; NumItems (6) is the minimum count a
        /// reply needs to be parsed.
        /// </summary>
        public enum FormatItems
        {
            // Format config string items
            LcRcSource = 0,
            BSSource,
            InputType,
            HiVnSource,
            AudioDecode,
            MicChannel,
            NumItems
        };


        /// <summary>
        /// _config is both the source of values sent and the target of values read.
        /// </summary>
        private Config _config;
        private FormatCollection _formats;
        private Auditorium _auditorium;

        public UnitConfig(Config config, FormatCollection formats)
        {
            _config = config;
            _formats = formats;
        }

        public void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        public string ReportUnitConfiguration()
        {
            string result = string.Format("# Unit configuration settings.\r\n");

            // Channel Config
            result += string.Format(
                "# Channel Configuration index 10, defines the Sound Field and speaker type (full/biamp/triamp).\r\n");
            result +=
                string.Format(
                    "# There's a dependency with the xo_type that defines if in full band or a crossover type.\r\n");
            result += string.Format("jsd100.sys.config_string\t{0}\t{1}\r\n", (int) ConfigItems.ChannelConfig, (int) _config.ChannelConfig);

            // Format Config
            result += string.Format("# Format configurations.  FMT LcRc BS Input HI Dec PA/MIC\r\n");

            // The bound is fixed, so FormatsCol must have entries at indexes 0 through 9.
            for (int ii = 0; ii <= 9; ii++)
            {
                Format fmt = _config.FormatsCol[ii];

                // The field order LcRc, BS, Input, HI, Dec, Mic matches the header line above and
                // the FormatItems positions.
                result += string.Format("jsd100.sys.config_string\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\r\n",
                    ii, (int) fmt.LcRcSource, (int) fmt.BSSource, (int) fmt.InputType,
                    (int) fmt.HIVISource, (int) fmt.AudioDecodeSel, (int) fmt.MicChannel);
            }

            return result;
        }

        internal void ExchangeDeviceParams(bool send)
        {
            // Sending delegates entirely to SendUnitConfig, which skips everything when updates
            // are deferred or the connection is down.
            if (send)
            {
                SendUnitConfig();
            }
            else
            {
                string cmdStr;

                for (int ii = 0; ii <= 9; ii++)
                {
                    cmdStr = string.Format("jsd100.sys.config_string\t{0}", ii);

                    JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdStr);
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);

                    // A format whose query gets no response keeps its local values, and short
                    // replies are ignored inside GetFormatUnitConfigResp.
                    if (cmd.WaitForResponse())
                        GetFormatUnitConfigResp(cmd, ii);
                }

                cmdStr = string.Format("jsd100.sys.config_string\t{0}", (int) ConfigItems.ChannelConfig);
                JSDCommand channelConfigCmd = new JSDCommand(_auditorium.Connection, cmdStr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(channelConfigCmd);

                // The channel configuration is overwritten only when the reply's first field is
                // present and non-empty.
                if (channelConfigCmd.WaitForResponse() && channelConfigCmd.Result.Count >= 1 &&
                    channelConfigCmd.Result[0] != null && channelConfigCmd.Result[0].Length > 0)
                {
                    _config.ChannelConfig = MyExtensions.FromChannelConfigIntString(channelConfigCmd.Result[0]);
                }
            }
        }

        /// <summary>
        /// Returns false if any format reply has fewer than 6 fields or an empty first field. That
        /// format is then rewritten from the local copy. A missing channel config is restored too,
        /// but it does not affect the return value. Restore commands are not awaited.
        /// </summary>
        public bool CheckUnitConfig()
        {
            bool configOk = true;
            string cmdStr;

            for (int ii = 0; ii <= 9; ii++)
            {
                cmdStr = string.Format("jsd100.sys.config_string\t{0}", ii);
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdStr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                // A format whose query gets no response is neither restored nor counted as a
                // failure.
                if (cmd.WaitForResponse())
                {
                    // A complete reply has the six values after the echoed index, as
                    // GetFormatUnitConfigResp reads them.
                    if ((cmd.Result.Count < (int) FormatItems.NumItems) || (cmd.Result[0] == null) || (cmd.Result[0].Length == 0))
                    {
                        // Restore the format
                        Format fmt = _config.FormatsCol[ii];

                        cmdStr = string.Format("jsd100.sys.config_string\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",
                            ii, (int) fmt.LcRcSource, (int) fmt.BSSource, (int) fmt.InputType,
                            (int) fmt.HIVISource, (int) fmt.AudioDecodeSel, (int) fmt.MicChannel);

                        cmd = new JSDCommand(_auditorium.Connection, cmdStr);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                        configOk = false;
                    }
                }
            }

            cmdStr = string.Format("jsd100.sys.config_string\t{0}", (int) ConfigItems.ChannelConfig);
            JSDCommand channelConfigCmd = new JSDCommand(_auditorium.Connection, cmdStr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(channelConfigCmd);

            // With no response, the channel configuration is left as it is on the unit.
            if (channelConfigCmd.WaitForResponse())
            {
                if ((channelConfigCmd.Result.Count == 0) || (channelConfigCmd.Result[0] == null) || (channelConfigCmd.Result[0].Length == 0))
                {
                    // Restore the config
                    cmdStr = string.Format("jsd100.sys.config_string\t{0}\t{1}",
                        (int) ConfigItems.ChannelConfig, (int) _config.ChannelConfig);
                    channelConfigCmd = new JSDCommand(_auditorium.Connection, cmdStr);
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(channelConfigCmd);
                }
            }

            return configOk;
        }


        private void GetFormatUnitConfigResp(JSDCommand cmd, int formatIndex)
        {
            // Each field is converted by the parser for its position. For example, Result[2]
            // becomes InputType and Result[5] becomes MicChannel.
            if (cmd.Result.Count >= (int) FormatItems.NumItems)
            {
                Format form = _config.FormatsCol[formatIndex];
                form.LcRcSource = MyExtensions.FromLcRcSourcesIntString(cmd.Result[(int) FormatItems.LcRcSource]);
                form.BSSource = MyExtensions.FromBSSourceIntString(cmd.Result[(int) FormatItems.BSSource]);
                form.InputType = MyExtensions.FromFormatIntString(cmd.Result[(int) FormatItems.InputType]);
                form.HIVISource = MyExtensions.FromHiVnSourcesIntString(cmd.Result[(int) FormatItems.HiVnSource]);
                form.AudioDecodeSel =
                    MyExtensions.FromAudioDecodesIntString(cmd.Result[(int) FormatItems.AudioDecode]);
                form.MicChannel = MyExtensions.FromMicChannelIntString(cmd.Result[(int) FormatItems.MicChannel]);
            }
        }


        private void SendUnitConfig()
        {
            // The whole batch is skipped when deferred or disconnected; nothing is queued for
            // later.
            if (_auditorium.Config.DeferUnitUpdate == false && _auditorium.Connection.Connected)
            {
                string cmdStr;

                // Send the format settings
                for (int ii = 0; ii <= 9; ii++)
                {
                    Format form = _config.FormatsCol[ii];

                    cmdStr = string.Format("jsd100.sys.config_string\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",
                        ii, (int) form.LcRcSource, (int) form.BSSource, (int) form.InputType,
                        (int) form.HIVISource, (int) form.AudioDecodeSel, (int) form.MicChannel);

                    JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdStr);
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                }

                // Now channel mode config
                cmdStr = string.Format("jsd100.sys.config_string\t{0}\t{1}", (int) ConfigItems.ChannelConfig, (int) _config.ChannelConfig);
                JSDCommand channelConfigCmd = new JSDCommand(_auditorium.Connection, cmdStr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(channelConfigCmd);
            }
        }

        public void SaveFormatConfig(Format.Formats fmt)
        {
            // The enum value serves both as the FormatsCol index and as the config-string index,
            // so Format.Formats values must fall in 0–9.
            if (_auditorium.Config.DeferUnitUpdate == false && _auditorium.Connection.Connected)
            {
                Format form = _config.FormatsCol[(int) fmt];

                string cmdStr = string.Format("jsd100.sys.config_string\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",
                    (int) fmt, (int) form.LcRcSource, (int) form.BSSource, (int) form.InputType,
                    (int) form.HIVISource, (int) form.AudioDecodeSel, (int) form.MicChannel);

                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdStr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            }
        }
    }
}
