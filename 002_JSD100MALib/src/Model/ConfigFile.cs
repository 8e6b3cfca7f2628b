/*
 * Loads a tab-separated JSD-100MA configuration text file into the auditorium's Config, and writes
 * the auditorium's current state back out as such a file. LoadConfiguration reads the file line by
 * line and keeps lines whose dotted command starts with jsd100 and sys. It splits each kept line
 * into the shared cmdParams list, with the command name first and the values after it, and then
 * calls ProcessFileCommands, which hands the list to one private handler per setting. Most
 * handlers check indexes and value ranges and leave Config unchanged when a check fails, while any
 * exception ends the whole load and is logged. SaveConfiguration replaces the target file and
 * writes report sections through WriteFileData, which needs the _fileStream field to be open.
 */
namespace JSD100MALib.Model
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Configuration file handling
    /// </summary>
    public class ConfigFile
    {
        /// <summary>
        /// the auditorium
        /// </summary>
        private Auditorium _auditorium;

        /// <summary>
        /// the configuration
        /// </summary>
        private Config _config;

        /// <summary>
        /// the file stream
        /// </summary>
        private FileStream _fileStream;

        /// <summary>
        /// the configuration file
        /// </summary>
        private TextReader _configFile;

        /// <summary>
        /// for reading a "line" in a file
        /// </summary>
        private string _strLine;

        /// <summary>
        /// List of command parameters
        /// </summary>
        private List<string> cmdParams;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigFile"/> class.
        /// </summary>
        /// <param name="auditorium">The auditorium.</param>
        public ConfigFile(Auditorium auditorium)
        {
            // Kept so SaveConfiguration can reach the component, network, theater and unit
            // reports; the loader works only through the Config captured on the next line.
            this._auditorium = auditorium;
            // The Config is taken once, here. LoadConfiguration writes into _config and returns
            // it, while SaveConfiguration reads through _auditorium.Config instead.
            this._config = auditorium.Config;

            // No reader exists until LoadConfiguration opens one, and the catch block there tests
            // for null before closing it.
            this._configFile = null;
            this._strLine = null;

            // One list is reused for every line: LoadConfiguration puts the command name at index
            // 0 and the values after it, and clears the list after each non-comment line.
            this.cmdParams = new List<string>();
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The configuration</returns>
        public Config LoadConfiguration(string fileName)
        {
            // Set before any handler runs and not cleared in this method, so the Config returned
            // below still has DeferUnitUpdate set to true.
            this._config.DeferUnitUpdate = true;

            try
            {
                // If the file cannot be opened, for example because the path is missing, control
                // goes straight to the catch block below, which logs the failure. At that point
                // only DeferUnitUpdate has changed.
                this._configFile = new StreamReader(fileName);

                // The first line is read before the do-while so that the loop test can check each
                // later ReadLine for null, which marks the end of the file. An empty file gives
                // null here, the first StartsWith call then throws, and the load ends in the catch
                // block.
                this._strLine = this._configFile.ReadLine();
                do
                {
                    // Lines starting with '#', including the header that SaveConfiguration writes,
                    // are skipped without touching cmdParams. So are lines of 12 characters or
                    // fewer.
                    if (!this._strLine.StartsWith("#") && this._strLine.Length > 12)
                    {
                        string tmpStr = this._strLine.Trim(new char[] { '\r', '\n' });
                        // This split is used only to find the prefix and the command name. For
                        // jsd100.sys.channel_name<TAB>Left the parts are jsd100, sys, channel_name
                        // and Left, so cmdParts[2] is the command name.
                        string[] cmdParts = tmpStr.Split(new char[] { '.', '\t' });

                        // Only lines in the jsd100.sys namespace are processed. A line with any
                        // other prefix is dropped, but cmdParams is still cleared below.
                        if (cmdParts[0] == "jsd100" && cmdParts[1] == "sys")
                        {
                            // The command name becomes cmdParams[0], which ProcessFileCommands
                            // switches on and the catch block names in its log message.
                            this.cmdParams.Add(cmdParts[2]);

                            // indexOffset is tested and then incremented once per split field.
                            // Starting at 0, the test below skips only the first field, which is
                            // the whole dotted command, so only the tab-separated values are
                            // added.
                            int indexOffset = 0;
                            // With no limit, the plain split breaks the line at every tab.
                            int fieldCount = int.MaxValue;
                            // Both entries are tab for ordinary commands, so the split below
                            // breaks only at tabs and a value containing dots, such as a name or
                            // an address, stays whole. The SNMP branch replaces the second entry
                            // with '.'.
                            char[] separator = new char[] { '\t', '\t' };
                            // SNMP lines carry their sub-command after a dot, for example
                            // "jsd100.sys.snmp.community.read<TAB>value". Splitting on '.' as well
                            // as tab and starting indexOffset at -2 skips the four leading fields
                            // "jsd100", "sys", "snmp" and the sub-command, so cmdParams ends up as
                            // ["snmp", sub-command, ...] with the values after the sub-command.
                            // The SNMP handlers read their value from index 2 or 3 for this
                            // reason. Only the command is split at dots: the field count stops the
                            // split there, so a value holding dots stays in one piece.
                            if (cmdParts[2] == "snmp")
                            {
                                indexOffset = -2;
                                separator[1] = '.';
                                // For jsd100.sys.snmp.contact<TAB>value the command part has 4 dot
                                // pieces, so fieldCount is 5. The split then yields jsd100, sys,
                                // snmp, contact and value. The offsets -2, -1 and 0 drop the first
                                // three fields, which leaves cmdParams as snmp, contact, value.
                                fieldCount = tmpStr.Split('\t')[0].Split('.').Length + 1;
                            }

                            // Split with a count returns at most fieldCount pieces, and the last
                            // piece holds the rest of the line unsplit.
                            string[] parsedValues = this._strLine.Trim(new char[] { '\r', '\n' }).Split(separator, fieldCount);
                            foreach (string subStr in parsedValues)
                            {
                                // Whitespace-only fields are dropped, so two tabs in a row do not
                                // create an empty value and the value indexes the handlers use
                                // stay packed. The kept values are added without trimming, which
                                // is why some handlers call Trim themselves. A theater_name line
                                // with only whitespace after it leaves just the command in
                                // cmdParams.
                                if (indexOffset++ > 0 && subStr.Trim() != string.Empty)
                                {
                                    this.cmdParams.Add(subStr);
                                }
                            }

                            // Runs the handler for this line while cmdParams holds exactly this
                            // line's command and values. A handler that indexes past the end of
                            // the list throws, which ends the load here.
                            this.ProcessFileCommands();
                        }

                        // Cleared for every non-comment line, whether it was processed or not, so
                        // values never carry over into the next line.
                        this.cmdParams.Clear();
                    }

                    this._strLine = this._configFile.ReadLine();
                }
                while (this._strLine != null);

                // Reached only when the whole file was read without an exception.
                this._configFile.Close();
            }
            catch (Exception)
            {
                // Any exception from opening, reading, splitting or a handler ends the load at
                // that line. Settings from earlier lines stay in Config, and later lines are never
                // read. When a handler threw, cmdParams still holds the failing line's command, so
                // the log names it. The exception is not rethrown.
                JSDDataSource.Instance.LogSystemMessage(string.Format("Load configuration file error, command '{0}'", this.cmdParams.Count > 0 ? this.cmdParams[0] : string.Empty));
                // _configFile is null when the StreamReader constructor itself failed, so there is
                // nothing to close.
                if (this._configFile != null)
                {
                    this._configFile.Close();
                }
            }

            // Returned whether or not the load succeeded; a failure shows only in the system log.
            return this._config;
        }

        /// <summary>
        /// Processes the file commands.
        /// </summary>
        public void ProcessFileCommands()
        {
            // cmdParams[0] is the command name put there by LoadConfiguration; calling this method
            // with an empty list throws.
            switch (this.cmdParams[0])
            {
                case "theater_name":
                    this.Config_theater_name();
                    break;
                case "theater_number":
                    this.Config_theater_number();
                    break;
                case "auditorium":
                    this.Config_auditorium();
                    break;
                case "dcs":
                    this.Config_dcs();
                    break;
                case "projector":
                    this.Config_projector();
                    break;
                case "automation":
                    this.Config_automation();
                    break;
                case "comments":
                    this.Config_comments();
                    break;
                case "config_string":
                    this.Config_config_string();
                    break;
                case "headroom":
                    this.Config_headroom();
                    break;
                case "power_up_input_format":
                    this.Config_power_up_input_format();
                    break;
                case "ntp":
                    this.Config_ntp();
                    break;
                // SNMP lines carry their setting name in cmdParams[1]. An unknown SNMP name is
                // ignored without a log entry, unlike an unknown top-level command.
                case "snmp":
                    switch (this.cmdParams[1])
                    {
                        case "community":
                            this.Config_community();
                            break;
                        case "contact":
                            this.Config_contact();
                            break;
                        case "description":
                            this.Config_description();
                            break;
                        case "location":
                            this.Config_location();
                            break;
                        case "name":
                            this.Config_name();
                            break;
                        default:
                            break;
                    }

                    break;
                case "format_analog_source":
                    this.Config_format_analog_source();
                    break;
                case "format_src4_source":
                    this.Config_format_src4_source();
                    break;
                case "format_use_di84":
                    this.Config_format_use_di84();
                    break;
                case "format_fader_preset":
                    this.Config_format_fader_preset();
                    break;
                case "format_delay":
                    this.Config_format_delay();
                    break;
                case "format_name":
                    this.Config_format_name();
                    break;
                case "format_analog_input_trim":
                    this.Config_format_analog_input_trim();
                    break;
                case "format_eq_set":
                    this.Config_format_eq_set();
                    break;
                case "eq_set_name":
                    this.Config_eq_set_name();
                    break;
                case "format_channel_gain_trim":
                    this.Config_format_channel_gain_trim();
                    break;
                case "format_channel_pair_source":
                    this.Config_format_channel_pair_source();
                    break;
                case "channel_name":
                    this.Config_channel_name();
                    break;
                case "channel_trim":
                    this.Config_channel_trim();
                    break;
                case "channel_mute":
                    this.Config_channel_mute();
                    break;
                case "channel_phase":
                    this.Config_channel_phase();
                    break;
                case "channel_delay":
                    this.Config_channel_delay();
                    break;
                // The handler for xo_type does nothing, so this loader does not set
                // CrossoverCol.CrossoverType from the file. Config_xo_filter uses whatever type
                // the Config already holds.
                case "xo_type":
                    this.Config_xo_type();
                    break;
                case "channel_xo_band_delay":
                    this.Config_xo_band_delay();
                    break;
                case "channel_xo_band_gain":
                    this.Config_channel_xo_band_gain();
                    break;
                case "channel_xo_band_mute":
                    this.Config_channel_xo_band_mute();
                    break;
                case "channel_xo_band_phase":
                    this.Config_channel_xo_band_phase();
                    break;
                case "xo_filter":
                    this.Config_xo_filter();
                    break;
                case "eq_set":
                    this.Config_eq_set();
                    break;
                // These commands are recognised but not applied by this loader, so they neither
                // change Config nor reach the error log below.
                case "host":
                case "ip":
                case "mask":
                case "gateway":
                case "dns":
                case "tz":
                case "biamp":
                case "fader_disable":
                case "rta_gain":
                case "rta_decay":
                case "bypass_audio_source":
                case "display_bar":
                case "rv_timeout":
                case "sleep_timeout":
                case "output_aes_ksps":
                case "power_up_fader":
                    break;
                default:
                    // An unknown command is only logged, and loading continues with the next line.
                    JSDDataSource.Instance.LogSystemMessage(string.Format("Load configuration file error, command '{0}'", this.cmdParams[0]));
                    break;
            }
        }

        /// <summary>
        /// Configuration on theater_name.
        /// </summary>
        private void Config_theater_name()
        {
            // A line with the command and no value has Count 1 and clears the theater name instead
            // of keeping the old one. Any values after the first are ignored.
            if (this.cmdParams.Count >= 2)
            {
                this._config.TheaterInfo.TheaterName = this.cmdParams[1];
            }
            else
            {
                this._config.TheaterInfo.TheaterName = string.Empty;
            }
        }

        /// <summary>
        /// Configuration on theater_number.
        /// </summary>
        private void Config_theater_number()
        {
            if (this.cmdParams.Count >= 2)
            {
                this._config.TheaterInfo.TheaterNumber = this.cmdParams[1];
            }
            else
            {
                this._config.TheaterInfo.TheaterNumber = string.Empty;
            }
        }

        /// <summary>
        /// Configuration on auditorium.
        /// </summary>
        private void Config_auditorium()
        {
            if (this.cmdParams.Count >= 2)
            {
                this._config.TheaterInfo.ScreenNumber = this.cmdParams[1];
            }
            else
            {
                this._config.TheaterInfo.ScreenNumber = string.Empty;
            }
        }

        /// <summary>
        /// Config on dcs.
        /// </summary>
        private void Config_dcs()
        {
            if (this.cmdParams.Count >= 2)
            {
                this._config.TheaterInfo.DigitalServer = this.cmdParams[1];
            }
            else
            {
                this._config.TheaterInfo.DigitalServer = string.Empty;
            }
        }

        /// <summary>
        /// Config on projector.
        /// </summary>
        private void Config_projector()
        {
            if (this.cmdParams.Count >= 2)
            {
                this._config.TheaterInfo.ProjectorModel = this.cmdParams[1];
            }
            else
            {
                this._config.TheaterInfo.ProjectorModel = string.Empty;
            }
        }

        /// <summary>
        /// Config of automation info.
        /// </summary>
        private void Config_automation()
        {
            if (this.cmdParams.Count >= 2)
            {
                this._config.TheaterInfo.AutomationSystem = this.cmdParams[1];
            }
            else
            {
                this._config.TheaterInfo.AutomationSystem = string.Empty;
            }
        }

        /// <summary>
        /// Config on comments.
        /// </summary>
        private void Config_comments()
        {
            // A comment containing a tab keeps only the text before that tab, because later fields
            // become separate values and only cmdParams[1] is read.
            if (this.cmdParams.Count >= 2)
            {
                this._config.TheaterInfo.Comments = this.cmdParams[1];
            }
            else
            {
                this._config.TheaterInfo.Comments = string.Empty;
            }
        }

        /// <summary>
        /// Config on config_string.
        /// </summary>
        private void Config_config_string()
        {
            // The parameter count selects the layout. Three entries mean an item number and its
            // value, and eight entries mean a format row. Any other count is ignored.
            if (this.cmdParams.Count == 3)
            {
                // channel config
                if (this.cmdParams[1].FromUnitConfigIntString() == UnitConfig.ConfigItems.ChannelConfig)
                {
                    // Of the three-entry form, only the channel-config item is applied; other item
                    // numbers are ignored.
                    this._config.ChannelConfig = this.cmdParams[2].FromChannelConfigIntString();
                }
            }
            else if (this.cmdParams.Count == 8)
            {
                // The format index here is 0-based and is checked against 0 to 9 before FormatsCol
                // is indexed. An index outside that range skips the whole row.
                int format_idx = this.cmdParams[1].FromIntString();
                if (format_idx >= 0 && format_idx <= 9)
                {
                    Format format = this._config.FormatsCol[format_idx];

                    // The six values follow the index in a fixed order, so cmdParams[2] through
                    // cmdParams[7] map one to one onto LcRcSource, BSSource, InputType,
                    // HIVISource, AudioDecodeSel and MicChannel.
                    format.LcRcSource = this.cmdParams[2].FromLcRcSourcesIntString();
                    format.BSSource = this.cmdParams[3].FromBSSourceIntString();
                    format.InputType = this.cmdParams[4].FromFormatIntString();
                    format.HIVISource = this.cmdParams[5].FromHiVnSourcesIntString();
                    format.AudioDecodeSel = this.cmdParams[6].FromAudioDecodesIntString();
                    format.MicChannel = this.cmdParams[7].FromMicChannelIntString();
                }
            }
        }

        /// <summary>
        /// Config on audio_decode.
        /// </summary>
        private void Config_audio_decode()
        {
            int fmt_idx = this.cmdParams[1].FromIntString("audio_decode");

            fmt_idx--;
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                this._config.FormatsCol[fmt_idx].AudioDecodeSel = this.cmdParams[2].FromAudioDecodesIntString();
            }
        }

        /// <summary>
        /// Config on headroom.
        /// </summary>
        private void Config_headroom()
        {
            long longValue;
            // A value that does not parse as a whole number leaves Headroom as it was. A headroom
            // line with no value throws on cmdParams[1] and ends the load.
            if (Int64.TryParse(this.cmdParams[1], out longValue))
            {
                this._config.Headroom = longValue.FromUnitLong();
            }
        }

        /// <summary>
        /// Config on power_up_input_format.
        /// </summary>
        private void Config_power_up_input_format()
        {
            // No range check is made here. A line with no value throws on cmdParams[1] and ends
            // the load.
            this._config.PowerOnFormat = this.cmdParams[1].FromFormatIntString("power_up_input_format");
        }

        /// <summary>
        /// Config on ntp.
        /// </summary>
        private void Config_ntp()
        {
            // With no address, the current NTP setting is kept and SetNtpAddress is not called.
            if (this.cmdParams.Count < 2)
            {
                return;
            }

            // Four or more values are taken as an address written in tab-separated parts: parts a,
            // b, c and d are joined into a.b.c.d, and any fifth value is ignored.
            if (this.cmdParams.Count >= 5)
            {
                this._config.NtpIpAddress = this.cmdParams[1] + '.' + this.cmdParams[2] + '.' + this.cmdParams[3] + '.' + this.cmdParams[4];
            }
            else
            {
                // One, two or three values: cmdParams[1] is used as it is, so a dotted address
                // written in a single field stays intact.
                this._config.NtpIpAddress = this.cmdParams[1];
            }

            // Runs after either branch, once NtpIpAddress holds the new text.
            this._config.SetNtpAddress();
        }

        /// <summary>
        /// Config on community.
        /// </summary>
        private void Config_community()
        {
            // Needs four entries: snmp, community, the read or write word, and the value. For
            // jsd100.sys.snmp.community.write<TAB>v the list is snmp, community, write, v.
            if (this.cmdParams.Count < 4)
            {
                return;
            }

            // Any word other than write or read is ignored.
            if (this.cmdParams[2] == "write")
            {
                this._config.SNMP_CommunityWrite = this.cmdParams[3];
            }
            else if (this.cmdParams[2] == "read")
            {
                this._config.SNMP_CommunityRead = this.cmdParams[3];
            }
        }

        /// <summary>
        /// Config on SNMP contact.
        /// </summary>
        private void Config_contact()
        {
            // A missing value leaves SNMP_Contact unchanged, unlike the theater fields, which are
            // cleared.
            if (this.cmdParams.Count >= 3)
            {
                this._config.SNMP_Contact = this.cmdParams[2];
            }
        }

        /// <summary>
        /// Config on SNMP description
        /// </summary>
        private void Config_description()
        {
            if (this.cmdParams.Count >= 3)
            {
                this._config.SNMP_Description = this.cmdParams[2];
            }
        }

        /// <summary>
        /// Config on SNMP location.
        /// </summary>
        private void Config_location()
        {
            if (this.cmdParams.Count >= 3)
            {
                this._config.SNMP_Location = this.cmdParams[2];
            }
        }

        /// <summary>
        /// Config on SNMP name.
        /// </summary>
        private void Config_name()
        {
            // Uses the same layout as contact: the value is at index 2 and the setting is left
            // unchanged when the value is missing.
            if (this.cmdParams.Count >= 3)
            {
                this._config.SNMP_Name = this.cmdParams[2];
            }
        }

        /// <summary>
        /// Config on format_analog_source.
        /// </summary>
        private void Config_format_analog_source()
        {
            // The format index is 0-based, and values outside 0 to 9 are ignored. The value is
            // trimmed because LoadConfiguration adds fields untrimmed. A missing value throws on
            // cmdParams[2].
            int fmt_idx = this.cmdParams[1].FromIntString("fader_preset_enable");
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                this._config.FormatsCol[fmt_idx].AnalogSource = this.cmdParams[2].Trim().FromAnalogSourceIntString();
            }
        }

        /// <summary>
        /// Config on format_src4_source.
        /// </summary>
        private void Config_format_src4_source()
        {
            int fmt_idx = this.cmdParams[1].FromIntString("fader_preset_enable");
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                this._config.FormatsCol[fmt_idx].DigitalSource = this.cmdParams[2].Trim().FromDigitalSourceIntString();
            }
        }

        /// <summary>
        /// Config on format_use_di84.
        /// </summary>
        private void Config_format_use_di84()
        {
            int fmt_idx = this.cmdParams[1].FromIntString("fader_preset_enable");
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                this._config.FormatsCol[fmt_idx].EnableDI84 = this.cmdParams[2].Trim().FromBoolString();
            }
        }

        /// <summary>
        /// Config on format_fader_preset.
        /// </summary>
        private void Config_format_fader_preset()
        {
            int fmt_idx;
            long presetVal;

            // The value has three meanings. 0 to 1000 is a preset level, 1280 selects Last and
            // 2550 selects Off. Any other number, such as 1100, and any text that does not parse,
            // changes nothing.
            fmt_idx = this.cmdParams[1].FromIntString("format_fader_preset");
            if (fmt_idx >= 0 && fmt_idx <= 9 && Int64.TryParse(this.cmdParams[2].Trim(), out presetVal))
            {
                if (presetVal >= 0 && presetVal <= 1000)
                {
                    // A level such as 500 sets PresetLevel from 500 and always switches
                    // FaderPresetSel to Enabled.
                    this._config.FormatsCol[fmt_idx].PresetLevel = presetVal.FromUnitLong();
                    this._config.FormatsCol[fmt_idx].FaderPresetSel = Format.FaderPresets.Enabled;
                }
                else if (presetVal == 1280)
                {
                    // Last and Off leave PresetLevel as it was.
                    this._config.FormatsCol[fmt_idx].FaderPresetSel = Format.FaderPresets.Last;
                }
                else if (presetVal == 2550)
                {
                    this._config.FormatsCol[fmt_idx].FaderPresetSel = Format.FaderPresets.Off;
                }
            }
        }

        /// <summary>
        /// Config on format_delay.
        /// </summary>
        private void Config_format_delay()
        {
            int fmt_idx = this.cmdParams[1].FromIntString("format_delay");
            long delay;
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                // Delays from 0 to 20000 are accepted. A negative value, a larger one or one that
                // does not parse leaves InputDelay unchanged.
                if (Int64.TryParse(this.cmdParams[2], out delay) && delay >= 0 && delay <= 20000)
                {
                    this._config.FormatsCol[fmt_idx].InputDelay = delay.FromUnitLong();
                }
            }
        }

        /// <summary>
        /// Config on format_name.
        /// </summary>
        private void Config_format_name()
        {
            int fmt_idx = this.cmdParams[1].FromIntString("format_name");
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                // A missing name clears InputName to an empty string.
                this._config.FormatsCol[fmt_idx].InputName = this.cmdParams.Count >= 3 ? this.cmdParams[2] : string.Empty;
            }
        }

        /// <summary>
        /// Config on format_analog_input_trim.
        /// </summary>
        private void Config_format_analog_input_trim()
        {
            int fmt_idx = this.cmdParams[1].FromIntString("formate_analog_input_trim");
            long longTrim;
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                // The accepted trim range is -2400 to 1200, checked before FromUnitLong is
                // applied. For example, -600 is stored and -3000 is ignored.
                if (Int64.TryParse(this.cmdParams[2], out longTrim) && (longTrim >= -2400) && (longTrim <= 1200))
                {
                    this._config.FormatsCol[fmt_idx].InputTrim = longTrim.FromUnitLong();
                }
            }
        }

        /// <summary>
        /// Config on format_eq_set.
        /// </summary>
        private void Config_format_eq_set()
        {
            int fmt_idx = this.cmdParams[1].FromIntString("format_eq_set");
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                // 0 to 3 is cast straight to EQ.EQSetType, so the number in the file is the enum's
                // underlying value.
                long eq_idx = this.cmdParams[2].FromIntString("format_eq_set");
                if (eq_idx >= 0 && eq_idx <= 3)
                {
                    this._config.FormatsCol[fmt_idx].EQSet = (EQ.EQSetType)eq_idx;
                }
            }
        }

        /// <summary>
        /// Config on eq_set_name.
        /// </summary>
        private void Config_eq_set_name()
        {
            int fmt_idx;
            fmt_idx = this.cmdParams[1].FromIntString("eq_set_name");
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                // cmdParams[1] picks a format from 0 to 9, and the name is stored on that format;
                // a missing name clears it.
                this._config.FormatsCol[fmt_idx].EQSetInputName = this.cmdParams.Count >= 3 ? this.cmdParams[2] : string.Empty;
            }
        }

        /// <summary>
        /// Config on format_channel_gain_trim.
        /// </summary>
        private void Config_format_channel_gain_trim()
        {
            int fmt_idx = this.cmdParams[1].FromIntString("format_channel_gain_trim");
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                // Needs a format, a channel and a value. The channel index runs from 0 to 15, and
                // the trim value itself is not range-checked here.
                int chnl_idx = this.cmdParams[2].FromIntString("format_channel_gain_trim");
                if (chnl_idx >= 0 && chnl_idx <= 15)
                {
                    this._config.FormatsCol[fmt_idx].FormatChannelTrims[chnl_idx].Trim = this.cmdParams[3].FromUnitDoubleString("format_channel_gain_trim");
                }
            }
        }

        /// <summary>
        /// Config on format_channel_pair_source.
        /// </summary>
        private void Config_format_channel_pair_source()
        {
            int fmt_idx = this.cmdParams[1].FromIntString("format_channel_pair_source");
            if (fmt_idx >= 0 && fmt_idx <= 9)
            {
                int src_idx = this.cmdParams[2].FromIntString("format_channel_pair_source");
                // Source slots run from 0 to 8, and the source number in cmdParams[3] is stored
                // without a range check.
                if (src_idx >= 0 && src_idx <= 8)
                {
                    var pairs = this._config.FormatsCol[fmt_idx].DspSourceChnlPairs;
                    pairs.InputSources[src_idx].Source = this.cmdParams[3].FromIntString("format_channel_pair_source");
                }
            }
        }

        /// <summary>
        /// Config on channel_name.
        /// </summary>
        private void Config_channel_name()
        {
            int chnl_idx = this.cmdParams[1].FromIntString("channel_name");
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                // A missing name clears the channel name.
                this._config.ChannelsCol[chnl_idx].Name = this.cmdParams.Count >= 3 ? this.cmdParams[2] : string.Empty;
            }
        }

        /// <summary>
        /// Config on channel_trim.
        /// </summary>
        private void Config_channel_trim()
        {
            int chnl_idx = this.cmdParams[1].FromIntString("channel_trim");
            long longTrim;
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                // Channel gain accepts -2200 to 800; any other value leaves Gain as it was.
                if (Int64.TryParse(this.cmdParams[2], out longTrim) && (longTrim >= -2200) && (longTrim <= 800))
                {
                    this._config.ChannelsCol[chnl_idx].Gain = longTrim.FromUnitLong();
                }
            }
        }

        /// <summary>
        /// Config on channel_mute.
        /// </summary>
        private void Config_channel_mute()
        {
            int chnl_idx = this.cmdParams[1].FromIntString("channel_mute");
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                // Any value above zero mutes the channel, and 0 or a negative number unmutes it.
                int val = this.cmdParams[2].FromIntString();
                this._config.ChannelsCol[chnl_idx].Mute = (val > 0) ? true : false;
            }
        }

        /// <summary>
        /// Config on channel_phase.
        /// </summary>
        private void Config_channel_phase()
        {
            int chnl_idx = this.cmdParams[1].FromIntString("channel_phase");
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                int val = this.cmdParams[2].FromIntString();
                // The file stores phase with positive meaning normal: 1 gives Invert false and 0
                // gives Invert true, the reverse of the mute mapping above.
                this._config.ChannelsCol[chnl_idx].Invert = (val > 0) ? false : true;
            }
        }

        /// <summary>
        /// Config on channel_delay.
        /// </summary>
        private void Config_channel_delay()
        {
            int chnl_idx = this.cmdParams[1].FromIntString("channel_trim");
            long longDelay;
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                // Channel delay accepts 0 to 15000.
                if (Int64.TryParse(this.cmdParams[2], out longDelay) && (longDelay >= 0) && (longDelay <= 15000))
                {
                    this._config.ChannelsCol[chnl_idx].Delay = longDelay.FromUnitLong();
                }
            }
        }

        /// <summary>
        /// Config on xo_type.
        /// </summary>
        private void Config_xo_type()
        {
            // do nothing
        }

        /// <summary>
        /// Config on channel_xo_band_delay.
        /// </summary>
        private void Config_xo_band_delay()
        {
            int chnl_idx = this.cmdParams[1].FromIntString("channel_xo_band_delay");
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                int bandIdx = this.cmdParams[2].FromIntString();
                // Each crossover has three bands, indexes 0 to 2, from low to high. The file holds
                // the unit's band number, which on LFE (channel 3) runs from high to low (see
                // CrossoverBand's constructor).
                bandIdx = (chnl_idx == 3) ? 2 - bandIdx : bandIdx;
                long longDelay;
                // The band delay has no range check, unlike the channel delay.
                if (Int64.TryParse(this.cmdParams[3], out longDelay) && (bandIdx >= 0) && (bandIdx < 3))
                {
                    // For channel 3, file band 0 becomes bandIdx 2, so the delay goes to
                    // BandCol[2]. File band 5 on channel 3 gives -3 and is rejected by the check
                    // above.
                    this._config.CrossoverCol[chnl_idx].BandCol[bandIdx].Delay = longDelay.FromUnitLong();
                }
            }
        }

        /// <summary>
        /// Config on channel_xo_band_gain.
        /// </summary>
        private void Config_channel_xo_band_gain()
        {
            int chnl_idx = this.cmdParams[1].FromIntString("channel_xo_band_gain");
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                int bandIdx = this.cmdParams[2].FromIntString();
                bandIdx = (chnl_idx == 3) ? 2 - bandIdx : bandIdx;
                long longGain;
                // Gain has no range check either; only the parse and the band index decide whether
                // the value is stored.
                if (Int64.TryParse(this.cmdParams[3], out longGain) && (bandIdx >= 0) && (bandIdx < 3))
                {
                    this._config.CrossoverCol[chnl_idx].BandCol[bandIdx].Gain = longGain.FromUnitLong();
                }
            }
        }

        /// <summary>
        /// Config on channel_xo_band_mute.
        /// </summary>
        private void Config_channel_xo_band_mute()
        {
            int chnl_idx = this.cmdParams[1].FromIntString("channel_xo_band_mute");
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                int bandIdx = this.cmdParams[2].FromIntString();
                bandIdx = (chnl_idx == 3) ? 2 - bandIdx : bandIdx;
                if (bandIdx >= 0 && bandIdx < 3)
                {
                    // FromBoolString interprets the mute text, and the channel 3 band reversal
                    // applies here as in the delay and gain handlers.
                    this._config.CrossoverCol[chnl_idx].BandCol[bandIdx].Mute = this.cmdParams[3].FromBoolString();
                }
            }
        }

        /// <summary>
        /// Config on channel_xo_band_phase.
        /// </summary>
        private void Config_channel_xo_band_phase()
        {
            int chnl_idx = this.cmdParams[1].FromIntString("channel_xo_band_phase");
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                int bandIdx = this.cmdParams[2].FromIntString();
                bandIdx = (chnl_idx == 3) ? 2 - bandIdx : bandIdx;
                if (bandIdx >= 0 && bandIdx < 3)
                {
                    long val = this.cmdParams[3].FromIntString();
                    // Same sense as channel_phase: a positive value means not inverted.
                    this._config.CrossoverCol[chnl_idx].BandCol[bandIdx].Invert = (val > 0) ? false : true;
                }
            }
        }

        /// <summary>
        /// Config on xo_filter.
        /// </summary>
        private void Config_xo_filter()
        {
            // The layout is channel, filter number, value type, value. cmdParams[4] must exist, or
            // the load ends.
            int chnl_idx = this.cmdParams[1].FromIntString("xo_filter");
            if (chnl_idx >= 0 && chnl_idx <= 15)
            {
                // The filter number selects the band and the property to write, and part of its
                // meaning depends on the crossover type read below.
                int filter_band = this.cmdParams[2].FromIntString("xo_filter");
                CrossoverBand.FilterValueTypes valueType = this.cmdParams[3].FromFilterValueTypeString();
                // Read once from the collection as it stands, so an xo_filter line is interpreted
                // with whatever crossover type the Config already has.
                var crossoverType = this._config.CrossoverCol.CrossoverType;
                // Filter 16 is the channel's high-pass filter, which sits outside the three bands.
                // Only Freq and Q are used, and the return keeps filter 16 out of the band
                // switches below.
                if (filter_band == 16)
                {
                    if (valueType == CrossoverBand.FilterValueTypes.Freq)
                    {
                        this._config.CrossoverCol[chnl_idx].HighPassFilter.HPFreq = this.cmdParams[4].FromUnitLongStringToInt();
                    }
                    else if (valueType == CrossoverBand.FilterValueTypes.Q)
                    {
                        this._config.CrossoverCol[chnl_idx].HighPassFilter.HP_Q = this.cmdParams[4].FromUnitLongString();
                    }

                    return;
                }
                else
                {
                    // Biamp maps 14 and 15 to the high band's PEQ 2 and 3, and maps 10 and 7 to
                    // the low band's PEQ 1 and 2.
                    if (crossoverType == CrossoverCollection.CrossoverTypes.Biamp)
                    {
                        if (filter_band == 14)
                        {
                            switch (valueType)
                            {
                                case CrossoverBand.FilterValueTypes.Freq:
                                    this._config.CrossoverCol[chnl_idx].BandCol[2].PEQFreq_2 = this.cmdParams[4].FromUnitLongStringToInt();
                                    break;
                                case CrossoverBand.FilterValueTypes.Gain:
                                    this._config.CrossoverCol[chnl_idx].BandCol[2].PEQGain_2 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                case CrossoverBand.FilterValueTypes.Q:
                                    this._config.CrossoverCol[chnl_idx].BandCol[2].PEQQ_2 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                default:
                                    break;
                            }
                        }
                        else if (filter_band == 15)
                        {
                            switch (valueType)
                            {
                                case CrossoverBand.FilterValueTypes.Freq:
                                    this._config.CrossoverCol[chnl_idx].BandCol[2].PEQFreq_3 = this.cmdParams[4].FromUnitLongStringToInt();
                                    break;
                                case CrossoverBand.FilterValueTypes.Gain:
                                    this._config.CrossoverCol[chnl_idx].BandCol[2].PEQGain_3 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                case CrossoverBand.FilterValueTypes.Q:
                                    this._config.CrossoverCol[chnl_idx].BandCol[2].PEQQ_3 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                default:
                                    break;
                            }                       
                        }
                        else if (filter_band == 10)
                        {
                            switch (valueType)
                            {
                                case CrossoverBand.FilterValueTypes.Freq:
                                    this._config.CrossoverCol[chnl_idx].BandCol[0].PEQFreq_1 = this.cmdParams[4].FromUnitLongStringToInt();
                                    break;
                                case CrossoverBand.FilterValueTypes.Gain:
                                    this._config.CrossoverCol[chnl_idx].BandCol[0].PEQGain_1 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                case CrossoverBand.FilterValueTypes.Q:
                                    this._config.CrossoverCol[chnl_idx].BandCol[0].PEQQ_1 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                default:
                                    break;
                            }   
                        }
                        else if (filter_band == 7)
                        {
                            switch (valueType)
                            {
                                case CrossoverBand.FilterValueTypes.Freq:
                                    this._config.CrossoverCol[chnl_idx].BandCol[0].PEQFreq_2 = this.cmdParams[4].FromUnitLongStringToInt();
                                    break;
                                case CrossoverBand.FilterValueTypes.Gain:
                                    this._config.CrossoverCol[chnl_idx].BandCol[0].PEQGain_2 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                case CrossoverBand.FilterValueTypes.Q:
                                    this._config.CrossoverCol[chnl_idx].BandCol[0].PEQQ_2 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                default:
                                    break;
                            }      
                        }
                    }
                    else if (crossoverType == CrossoverCollection.CrossoverTypes.Triamp)
                    {
                        // Triamp maps 7 and 15 to the mid band's PEQ 1 and 2. For a crossover type
                        // that is neither, no type-specific mapping runs, and only the enum
                        // switches below apply.
                        if (filter_band == 7)
                        {
                            switch (valueType)
                            {
                                case CrossoverBand.FilterValueTypes.Freq:
                                    this._config.CrossoverCol[chnl_idx].BandCol[1].PEQFreq_1 = this.cmdParams[4].FromUnitLongStringToInt();
                                    break;
                                case CrossoverBand.FilterValueTypes.Gain:
                                    this._config.CrossoverCol[chnl_idx].BandCol[1].PEQGain_1 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                case CrossoverBand.FilterValueTypes.Q:
                                    this._config.CrossoverCol[chnl_idx].BandCol[1].PEQQ_1 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                default:
                                    break;
                            }  
                        }
                        else if (filter_band == 15)
                        {
                            switch (valueType)
                            {
                                case CrossoverBand.FilterValueTypes.Freq:
                                    this._config.CrossoverCol[chnl_idx].BandCol[1].PEQFreq_2 = this.cmdParams[4].FromUnitLongStringToInt();
                                    break;
                                case CrossoverBand.FilterValueTypes.Gain:
                                    this._config.CrossoverCol[chnl_idx].BandCol[1].PEQGain_2 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                case CrossoverBand.FilterValueTypes.Q:
                                    this._config.CrossoverCol[chnl_idx].BandCol[1].PEQQ_2 = this.cmdParams[4].FromUnitLongString();
                                    break;
                                default:
                                    break;
                            }                       
                        }
                    }
                }

                // These three switches run after the type-specific mapping for every number other
                // than 16. A number that is defined in a band enum is therefore also written to
                // that enum's band. Of the numbers above, only 10 (LowFilterNum.PEQ1) is also a
                // case here, and it writes the same low-band PEQ1 again.
                switch ((CrossoverBand.LowFilterNum)filter_band)
                {
                    // LP ignores the value type: whatever type is named, cmdParams[4] is stored as
                    // the frequency.
                    case CrossoverBand.LowFilterNum.LP:
                        this._config.CrossoverCol[chnl_idx].BandCol[0].LPFreq = this.cmdParams[4].FromUnitLongStringToInt();
                        break;
                    case CrossoverBand.LowFilterNum.PEQ1:
                        switch (valueType)
                        {
                            case CrossoverBand.FilterValueTypes.Freq:
                                this._config.CrossoverCol[chnl_idx].BandCol[0].PEQFreq_1 = this.cmdParams[4].FromUnitLongStringToInt();
                                break;
                            case CrossoverBand.FilterValueTypes.Gain:
                                this._config.CrossoverCol[chnl_idx].BandCol[0].PEQGain_1 = this.cmdParams[4].FromUnitLongString();
                                break;
                            case CrossoverBand.FilterValueTypes.Q:
                                this._config.CrossoverCol[chnl_idx].BandCol[0].PEQQ_1 = this.cmdParams[4].FromUnitLongString();
                                break;
                            default:
                                break;
                        }
                        break;
                    case CrossoverBand.LowFilterNum.DELAY:
                        // Delays use FromUnitLongString, not the int variant that the frequencies
                        // use.
                        this._config.CrossoverCol[chnl_idx].BandCol[0].Delay = this.cmdParams[4].FromUnitLongString();
                        break;
                }

                // The three switches are independent, so a number that matches a case in more than
                // one of them writes each matching band.
                switch ((CrossoverBand.MidFilterNum)filter_band)
                {
                    case CrossoverBand.MidFilterNum.HP:
                        this._config.CrossoverCol[chnl_idx].BandCol[1].HPFreq = this.cmdParams[4].FromUnitLongStringToInt();
                        break;
                    case CrossoverBand.MidFilterNum.LP:
                        this._config.CrossoverCol[chnl_idx].BandCol[1].LPFreq = this.cmdParams[4].FromUnitLongStringToInt();
                        break;
                    case CrossoverBand.MidFilterNum.DELAY:
                        this._config.CrossoverCol[chnl_idx].BandCol[1].Delay = this.cmdParams[4].FromUnitLongString();
                        break;
                }

                switch ((CrossoverBand.HighFilterNum)filter_band)
                {
                    case CrossoverBand.HighFilterNum.HP:
                        this._config.CrossoverCol[chnl_idx].BandCol[2].HPFreq = this.cmdParams[4].FromUnitLongStringToInt();
                        break;
                    case CrossoverBand.HighFilterNum.PEQ1:
                        switch (valueType)
                        {
                            case CrossoverBand.FilterValueTypes.Freq:
                                // On channel 3, the high-band PEQ1 number writes BandCol[0]
                                // instead of BandCol[2]. The same holds for gain and Q below.
                                if (chnl_idx == 3)
                                {
                                    this._config.CrossoverCol[chnl_idx].BandCol[0].PEQFreq_1 = this.cmdParams[4].FromUnitLongStringToInt();
                                }
                                else
                                {
                                    this._config.CrossoverCol[chnl_idx].BandCol[2].PEQFreq_1 = this.cmdParams[4].FromUnitLongStringToInt();
                                }

                                break;
                            case CrossoverBand.FilterValueTypes.Gain:
                                if (chnl_idx == 3)
                                {
                                    this._config.CrossoverCol[chnl_idx].BandCol[0].PEQGain_1 = this.cmdParams[4].FromUnitLongString();
                                }
                                else
                                {
                                    this._config.CrossoverCol[chnl_idx].BandCol[2].PEQGain_1 = this.cmdParams[4].FromUnitLongString();
                                }

                                break;
                            case CrossoverBand.FilterValueTypes.Q:
                                if (chnl_idx == 3)
                                {
                                    this._config.CrossoverCol[chnl_idx].BandCol[0].PEQQ_1 = this.cmdParams[4].FromUnitLongString();
                                }
                                else
                                {
                                    this._config.CrossoverCol[chnl_idx].BandCol[2].PEQQ_1 = this.cmdParams[4].FromUnitLongString();
                                }

                                break;
                            default:
                                break;
                        }

                        break;
                    case CrossoverBand.HighFilterNum.HORN:
                        // HORN and SCREEN take only Freq and Gain; a Q value for them is ignored.
                        switch (valueType)
                        {
                            case CrossoverBand.FilterValueTypes.Freq:
                                this._config.CrossoverCol[chnl_idx].BandCol[2].HEQFreq = this.cmdParams[4].FromUnitLongStringToInt();
                                break;
                            case CrossoverBand.FilterValueTypes.Gain:
                                this._config.CrossoverCol[chnl_idx].BandCol[2].HEQGain = this.cmdParams[4].FromUnitLongString();
                                break;
                            default:
                                break;
                        }

                        break;
                    case CrossoverBand.HighFilterNum.SCREEN:
                        switch (valueType)
                        {
                            case CrossoverBand.FilterValueTypes.Freq:
                                this._config.CrossoverCol[chnl_idx].BandCol[2].SEQFreq = this.cmdParams[4].FromUnitLongStringToInt();
                                break;
                            case CrossoverBand.FilterValueTypes.Gain:
                                this._config.CrossoverCol[chnl_idx].BandCol[2].SEQGain = this.cmdParams[4].FromUnitLongString();
                                break;
                            default:
                                break;
                        }

                        break;
                    case CrossoverBand.HighFilterNum.DELAY:
                        this._config.CrossoverCol[chnl_idx].BandCol[2].Delay = this.cmdParams[4].FromUnitLongString();
                        break;
                }
            }
        }

        /// <summary>
        /// Config on eq.
        /// </summary>
        private void Config_eq_set()
        {
            // The layout is set index, channel index, then the band values, so the band values
            // start at cmdParams[3].
            int set_idx = this.cmdParams[1].FromIntString("eq");
            int chnl_idx = this.cmdParams[2].FromIntString("eq");
            // The set index is limited to 0 to 3, the range of EQSetType, and the channel index to
            // 0 to 15.
            if (set_idx >= 0 && set_idx <= 3 && chnl_idx >= 0 && chnl_idx <= 15)
            {
                EQ eq = this._config.GetEQ(set_idx, chnl_idx);
                int cmdIdx = 3;
                // The band values are listed in file order: bands _40 through _16000 first, then
                // _Bass, then _Treble, then the overall gain. That is 3 + (28 - _40 index) + 3
                // parameters. A shorter line throws and aborts the load.
                for (EQBand.Bands eqPoint = EQBand.Bands._40; eqPoint <= EQBand.Bands._16000; eqPoint++)
                {
                    // Each value is parsed with FromUnitDoubleString, and cmdIdx advances once per
                    // band, so the bass value is read right after the _16000 band.
                    eq.Bands[(int)eqPoint].Value = this.cmdParams[cmdIdx++].FromUnitDoubleString();
                }

                eq.Bands[(int)EQBand.Bands._Bass].Value = this.cmdParams[cmdIdx++].FromUnitDoubleString();
                eq.Bands[(int)EQBand.Bands._Treble].Value = this.cmdParams[cmdIdx++].FromUnitDoubleString();
                // cmdIdx is not advanced after this last read, and any entries beyond it are
                // ignored.
                eq.GainValueOnly = this.cmdParams[cmdIdx].FromUnitDoubleString();
                // Every channel is notified, not only chnl_idx, and only after all bands of this
                // EQ are set.
                foreach (Channel ch in this._config.ChannelsCol)
                {
                    ch.NotifyEQSetChanged();
                }
            }
        }

        /// <summary>
        /// Save to configuration file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void SaveConfiguration(string fileName)
        {
            // The timestamp goes only into the header comment, which the loader skips.
            DateTime cfgCreateTime;

            // overwrite the file
            if (File.Exists(fileName))
            {
                // Deleting first makes the Append mode below start from an empty file, so the
                // result holds only this save.
                File.Delete(fileName);
            }

            // The stream is stored in the field so that WriteFileData can reach it, and it is
            // valid only inside this using block. An exception from a report or a write leaves the
            // method with the stream disposed and the file partly written.
            using (this._fileStream = new FileStream(fileName, FileMode.Append, FileAccess.Write))
            {
                cfgCreateTime = DateTime.Now;
                // The header starts with '#', so LoadConfiguration skips it when the file is read
                // back. DateTime.ToString uses the current culture's format.
                this.WriteFileData(string.Format("# JSD-100MA Configuration file created on: {0}\r\n", cfgCreateTime.ToString()));

                // Sections are written in this order, each as one string produced by its owner.
                // Nothing is added between them, so each report must end its own lines.
                this.WriteFileData(this._auditorium.ComponentInfo.ReportComponentInformation());

                this.WriteFileData(this._auditorium.Config.NetworkInfo.ReportNetworkConfiguration());

                this.WriteFileData(this._auditorium.Config.TheaterInfo.ReportTheaterInfoConfiguration());

                this.WriteFileData(this._auditorium.Config.UnitConfiguration.ReportUnitConfiguration());
                
                this.WriteFileData(this._auditorium.Config.ReportConfiguration());

                this.WriteFileData(this._auditorium.Config.FormatsCol.ReportFormatsConfiguration());

                this.WriteFileData(this._auditorium.Config.ChannelsCol.ReportChannelsConfiguration());

                this.WriteFileData(this._auditorium.Config.ReportEqsConfiguration());

                this.WriteFileData(this._auditorium.Config.ReportCrossoverConfiguration());

                // Both this Close and the dispose at the end of the using block run; the second
                // has no further effect.
                this._fileStream.Close();
            }
        }

        /// <summary>
        /// Writes the file data.
        /// </summary>
        /// <param name="fileConfigData">The file configuration data.</param>
        private void WriteFileData(string fileConfigData)
        {
            byte[] dataBytes;
            // GetBytes returns only the encoded text, with no byte order mark, so the file starts
            // with the header characters.
            UTF8Encoding utfEncoder = new UTF8Encoding();
            dataBytes = utfEncoder.GetBytes(fileConfigData);

            // Writes at the stream's current position, which Append mode keeps at the end, so each
            // call's text follows directly after the previous call's.
            this._fileStream.Write(dataBytes, 0, dataBytes.Length);
        }
    }
}
