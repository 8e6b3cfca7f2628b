// A stand-in for the outside library WinUsbLib (the unit's USB link through WinUSB), which no
// package registry serves. Written from the project's callers (002_JSD100MALib/src/
// UsbDeviceDiscovery.cs and Model/UsbDevice.cs, and the commands 001_JSD100MASetIP sends): only
// the members they use. No USB is touched: it presents one unit, a plain stand-in for the device.
// It knows each command that the library, the main program and the set-IP tool send, and how many
// of its leading parameters are indices. A query reads the values last set under its indices, which
// start at plain factory values taken from the library's own defaults; a set stores them. It has no
// acoustics and no firmware: the levels and the RTA are fixed, and firmware records are only echoed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace WinUsbLib
{
    public class DeviceManagement
    {
        /// <summary>
        /// Adds the path of the one unit; the serial number follows the last '&amp;'.
        /// </summary>
        public bool FindDeviceFromGuid(Guid guid, ref List<string> devicePaths)
        {
            devicePaths.Add(@"\\?\usb#vid_04d8&pid_fd3f&" + Unit.UsbSerial + "#{" + guid + "}");
            return true;
        }

        /// <summary>
        /// There are no device arrival or removal messages here, so nothing is registered.
        /// </summary>
        public bool RegisterForDeviceNotifications(string devPath, IntPtr windowHandle, Guid guid, ref IntPtr notificationHandle)
        {
            return false;
        }
    }

    public class WinUsbLibDevice
    {
        private const int PacketSize = 64;

        private bool _open;
        private readonly StringBuilder _request = new StringBuilder();
        private readonly List<byte> _reply = new List<byte>();

        public bool OpenUsbDev(string path)
        {
            _open = path != null && path.Contains("&" + Unit.UsbSerial + "#");
            return _open;
        }

        public void InitializeDevice(uint writeTimeout, uint readTimeout)
        {
        }

        public void CloseUsbDev()
        {
            _open = false;
            _request.Length = 0;
            _reply.Clear();
        }

        public bool IsClosedUsbDev
        {
            get { return !_open; }
        }

        public bool IsInValidUsbDev()
        {
            return !_open;
        }

        /// <summary>
        /// Each request that ends in CR is answered at once; the reply waits for Read.
        /// </summary>
        public bool Write(byte[] buf, uint len, ref uint written)
        {
            if (!_open)
                return false;

            _request.Append(Encoding.ASCII.GetString(buf, 0, (int)len));
            string text = _request.ToString();
            int end;
            while ((end = text.IndexOf('\r')) >= 0)
            {
                _reply.AddRange(Encoding.UTF8.GetBytes(Unit.Answer(text.Substring(0, end)) + "\r"));
                text = text.Substring(end + 1);
            }
            _request.Length = 0;
            _request.Append(text);
            written = len;
            return true;
        }

        /// <summary>
        /// Copies up to len bytes of the pending reply to the start of buf, at most one packet of
        /// the unit's full-speed bulk endpoint, so a longer reply takes several reads. With nothing
        /// pending it waits timeoutMs and returns false.
        /// </summary>
        public bool Read(ref byte[] buf, uint len, ref uint received, uint timeoutMs)
        {
            received = 0;
            if (!_open || _reply.Count == 0)
            {
                Thread.Sleep((int)timeoutMs);
                return false;
            }
            int count = Math.Min(Math.Min((int)len, PacketSize), _reply.Count);
            _reply.CopyTo(0, buf, 0, count);
            _reply.RemoveRange(0, count);
            received = (uint)count;
            return true;
        }
    }

    /// <summary>
    /// The one unit: the commands it knows, and the values last set under each command and its
    /// indices, shared by every handle.
    /// </summary>
    static class Unit
    {
        internal const string UsbSerial = "1001";

        /// <summary>
        /// A command the unit knows: how many leading parameters are indices, and the factory
        /// values that a query under given indices answers until a set stores others.
        /// </summary>
        private class Command
        {
            internal readonly int Indices;
            internal readonly Func<int[], string> Factory;

            internal Command(int indices, Func<int[], string> factory)
            {
                Indices = indices;
                Factory = factory;
            }

            internal Command(int indices, string values)
                : this(indices, i => values)
            {
            }
        }

        // Factory values per format 0..9 and per output channel 0..15, from the library's defaults
        // (Format's constructor, InputSourceChnlPairs, Channel).
        private static readonly string[] _formatNames = { "COAX1", "COAX2", "TOSLINK", "Digital 16", "Digital 5.1", "Digital 7.1", "Analog 8", "NON/SYNC", "AUX", "MIC" };
        private static readonly int[] _analogSources = { 0, 0, 0, 0, 0, 0, 8, 1, 2, 3 };
        private static readonly int[] _digitalSources = { 33, 34, 35, 32, 32, 32, 0, 0, 0, 0 };
        private static readonly int[] _bypassSources = { 2, 3, 4, 1, 1, 1, 0, 5, 8, 8 };
        // config_string items 0..9: Lc/Rc source, BS source, input type, HI/VN source, audio
        // decode, mic channel.
        private static readonly string[] _formatConfigs = { "1\t0\t0\t0\t0\t0", "1\t0\t1\t0\t0\t0", "1\t0\t2\t0\t0\t0", "1\t3\t3\t1\t0\t0", "1\t2\t3\t1\t0\t0",
                                                            "1\t3\t3\t1\t0\t0", "1\t3\t6\t1\t0\t0", "1\t0\t7\t0\t0\t0", "1\t0\t8\t0\t0\t0", "1\t0\t9\t0\t0\t0" };
        // Source of each channel pair L_R .. USER_DEFINED, per format.
        private static readonly int[][] _pairSources =
        {
            new[] { 2, 8, 15, 15, 10, 8, 15, 15, 8, 15 }, new[] { 2, 8, 15, 15, 10, 8, 15, 15, 8, 15 }, new[] { 2, 8, 15, 15, 10, 8, 15, 15, 8, 15 },
            new[] { 0, 1, 2, 4, 0, 4, 3, 5, 10, 15 }, new[] { 0, 1, 15, 15, 0, 0, 15, 15, 8, 15 }, new[] { 0, 1, 15, 15, 0, 4, 15, 15, 8, 15 },
            new[] { 0, 1, 15, 15, 0, 2, 15, 15, 8, 15 }, new[] { 3, 8, 15, 15, 9, 8, 15, 15, 8, 15 }, new[] { 3, 8, 15, 15, 9, 8, 15, 15, 8, 15 },
            new[] { 3, 8, 15, 15, 15, 15, 15, 15, 8, 15 },
        };
        private static readonly string[] _channelNames = { "L", "R", "C", "LFE", "LH", "RH", "CEA", "CEB", "Lss", "Rss", "Lrs", "Rrs", "Lsf", "Rsf", "Lsh", "Rsh" };
        // Crossover filter frequencies in Hz by filter number (CrossoverBand's filter numbers):
        // the band defaults, and where two bands share a number, one that both accept. Filter 16
        // is each channel's high-pass; every LFE filter starts at 60 Hz.
        private static readonly int[] _xoFreqs = { 2500, 3000, 10000, 10000, 0, 316, 1600, 800, 0, 200, 60, 0, 60, 0, 3000, 800, 25 };

        private static readonly Dictionary<string, Command> _commands = new Dictionary<string, Command>
        {
            // The unit and its status (UnitControl, ComponentInfo, UnitStatus, SleepSettings,
            // Connection's polling). The model is a 16-channel output board (Analog16); the
            // levels and the RTA are fixed, since there is no microphone.
            { "jsd100.sys.ver", new Command(0, Repeat("1", 8)) },
            { "jsd100.sys.model", new Command(0, "0\t2") },
            { "jsd100.sys.time", new Command(0, i => (UnixNow() + _clockOffset).ToString()) },
            { "jsd100.sys.tz", new Command(0, "0\t0\tUTC\tUTC") },
            { "jsd100.sys.mute", new Command(0, "0") },
            { "jsd100.sys.fader", new Command(0, "700") },
            { "jsd100.sys.output_level", new Command(0, Repeat("-28", 16)) },
            { "jsd100.sys.rta", new Command(0, Repeat("-6000", 30) + "\t-8500") },
            { "jsd100.sys.rta_decay", new Command(0, "0") },
            { "jsd100.sys.analog_source", new Command(0, "-1") },
            { "jsd100.sys.analog_input_trim", new Command(0, "1201") },
            { "jsd100.sys.rv_timeout", new Command(0, "10") },
            { "jsd100.sys.bypass", new Command(0, "0") },
            { "jsd100.sys.serial_number", new Command(0, UsbSerial) },
            { "jsd100.sys.di80", new Command(0, "0") },
            { "jsd100.sys.di84", new Command(0, "0") },
            { "jsd100.sys.aes_error", new Command(0, Repeat("0", 8)) },
            { "jsd100.sys.aes_error_free_seconds", new Command(0, "0") },
            { "jsd100.sys.sleep", new Command(0, "5999") },
            { "jsd100.sys.sleep_timeout", new Command(0, "0") },
            { "jsd100.sys.delta", new Command(0, "0") },
            { "jsd100.sys.temperature", new Command(0, "2500") },
            { "jsd100.sys.generator", new Command(0, "off") },
            { "jsd100.sys.generator_frequency", new Command(0, "pink") },
            { "jsd100.sys.log_read", new Command(1, i => i.Length == 0 ? "0" : "0\tNone\tNone") },
            { "jsd100.sys.log_write", new Command(0, "") },

            // Config's settings: 15.1 layout, -6 dB headroom, 48 kHz AES, format 3 selected,
            // FormatAnalog2 at power-on.
            { "jsd100.sys.xo_type", new Command(0, "0") },
            { "jsd100.sys.headroom", new Command(0, "-600") },
            { "jsd100.sys.output_aes_ksps", new Command(0, "48") },
            { "jsd100.sys.ntp", new Command(0, "0.0.0.0") },
            { "jsd100.sys.snmp.community.write", new Command(0, "snmp_wr") },
            { "jsd100.sys.snmp.community.read", new Command(0, "snmp_rd") },
            { "jsd100.sys.snmp.contact", new Command(0, "support") },
            { "jsd100.sys.snmp.description", new Command(0, "jsd100ma") },
            { "jsd100.sys.snmp.location", new Command(0, "tornevio") },
            { "jsd100.sys.snmp.name", new Command(0, "usb-1000") },
            { "jsd100.sys.format", new Command(0, "3") },
            { "jsd100.sys.power_up_input_format", new Command(0, "7") },
            { "jsd100.sys.channel_config", new Command(0, "12") },
            { "jsd100.sys.power_up_fader", new Command(0, "700") },
            { "jsd100.sys.config_string", new Command(1, i => i[0] == 10 ? "12" : _formatConfigs[i[0]]) },
            { "jsd100.sys.eq_set_name", new Command(1, i => "Set " + (i[0] + 1)) },
            { "jsd100.sys.theater_name", new Command(0, "") },
            { "jsd100.sys.theater_number", new Command(0, "*FACTORY DEFAULTS*") },
            { "jsd100.sys.auditorium", new Command(0, "") },
            { "jsd100.sys.dcs", new Command(0, "") },
            { "jsd100.sys.projector", new Command(0, "") },
            { "jsd100.sys.automation", new Command(0, "") },
            { "jsd100.sys.comments", new Command(0, "") },

            // Formats: index format 0..9; the fader preset is enabled at 7 dB.
            { "jsd100.sys.format_analog_source", new Command(1, i => _analogSources[i[0]].ToString()) },
            { "jsd100.sys.format_src4_source", new Command(1, i => _digitalSources[i[0]].ToString()) },
            { "jsd100.sys.format_use_di84", new Command(1, "0") },
            { "jsd100.sys.format_fader_preset", new Command(1, "700") },
            { "jsd100.sys.fader_preset_enable", new Command(1, "700") },
            { "jsd100.sys.format_delay", new Command(1, "0") },
            { "jsd100.sys.format_name", new Command(1, i => _formatNames[i[0]]) },
            { "jsd100.sys.format_analog_input_trim", new Command(1, "0") },
            { "jsd100.sys.format_eq_set", new Command(1, "0") },
            { "jsd100.sys.bypass_audio_source", new Command(1, i => _bypassSources[i[0]].ToString()) },
            { "jsd100.sys.format_channel_pair_source", new Command(2, i => _pairSources[i[0]][i[1]].ToString()) },
            // FormatUser1 starts its side and rear surrounds (channels 8..11) at -3 dB.
            { "jsd100.sys.format_channel_gain_trim", new Command(2, i => i[0] == 4 && i[1] >= 8 && i[1] <= 11 ? "-300" : "0") },

            // Output channels, crossovers and EQ: index channel 0..15.
            { "jsd100.sys.channel_name", new Command(1, i => _channelNames[i[0]]) },
            { "jsd100.sys.channel_trim", new Command(1, "0") },
            { "jsd100.sys.channel_delay", new Command(1, "0") },
            { "jsd100.sys.channel_mute", new Command(1, "0") },
            { "jsd100.sys.channel_phase", new Command(1, "1") },
            // Channel, filter, value type (0 frequency in hundredths of Hz, 1 gain in hundredths
            // of dB, 2 Q times 100; the high-pass Q is 0.707).
            { "jsd100.sys.xo_filter", new Command(3, i => i[2] == 1 ? "0" : i[2] == 2 ? (i[1] == 16 ? "70" : "100")
                                                      : ((i[0] == 3 && i[1] != 16 ? 60 : _xoFreqs[i[1]]) * 100).ToString()) },
            { "jsd100.sys.channel_xo_band_gain", new Command(2, "0") },
            { "jsd100.sys.channel_xo_band_delay", new Command(2, "0") },
            { "jsd100.sys.channel_xo_band_mute", new Command(2, "0") },
            { "jsd100.sys.channel_xo_band_phase", new Command(2, "1") },
            // EQ set (-1: the current one), channel: 27 graphic bands, bass, treble and gain, flat.
            { "jsd100.sys.eq_set", new Command(2, Repeat("0", 30)) },
            { "jsd100.sys.geq", new Command(2, "0") },
            { "jsd100.sys.geq_save", new Command(1, "") },

            // Network settings (the set-IP tool and NetworkInfo). The address is the link-local
            // one the set-IP tool derives from the serial number (169.254.1.1 followed by its
            // last two digits).
            { "jsd100.sys.ip", new Command(0, "169.254.1.101\t255.255.255.0\t169.254.1.1") },
            { "jsd100.sys.dns", new Command(0, "0.0.0.0\t0.0.0.0") },
            { "jsd100.sys.netname", new Command(0, "UNIT" + UsbSerial) },

            // Actions. A save answers a positive result, which is the library's success
            // (Config.saveSettings_ResponseReceived); the SD backup answers 0. Firmware records
            // are taken and answered with their echo.
            { "jsd100.sys.save_settings", new Command(0, "1") },
            { "jsd100.sys.save_settings_sd", new Command(0, "0") },
            { "jsd100.sys.bootload", new Command(0, "") },
            { "jsd100.sys.bldata", new Command(0, "") },
            { "CopyPicCodeToRestoreFlash", new Command(0, "0") },
            { "checkextflash", new Command(0, "Flash0 ok\tFlash1 ok\tFlash2 ok") },
            { "test485", new Command(0, "0") },
            { "rx485", new Command(0, "") },
        };

        // Values set, by command and indices.
        private static readonly Dictionary<string, string[]> _values = new Dictionary<string, string[]>();

        // What a set of the time moved the unit's clock from this machine's.
        private static long _clockOffset;

        private static string Repeat(string value, int count)
        {
            return string.Join("\t", new string[count].Select(v => value));
        }

        private static long UnixNow()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// A request that carries no more than its command's indices is a query: it is answered
        /// with the indices, then the values set under them, or else the factory values. One that
        /// carries more is a set: its values are stored under its indices and it is answered with
        /// the echo. What is sent on the RS485 line (tx485) comes back on rx485. An unknown
        /// command, or an index the unit does not have, answers "Bad command".
        /// </summary>
        internal static string Answer(string request)
        {
            string[] parts = request.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "Bad command";

            string name = parts[0] == "tx485" ? "rx485" : parts[0];
            Command command;
            if (!_commands.TryGetValue(name, out command))
                return "Bad command";

            string[] indices = parts.Skip(1).Take(command.Indices).ToArray();
            string[] values = parts.Skip(1 + indices.Length).ToArray();
            string key = name + "\t" + string.Join("\t", indices);
            string echo = string.Join("\t", parts.Skip(1));
            try
            {
                lock (_values)
                {
                    if (values.Length > 0)
                    {
                        if (name == "jsd100.sys.time")
                            _clockOffset = long.Parse(values[0]) - UnixNow();
                        else
                            _values[key] = values;
                        return echo;
                    }

                    string[] last;
                    string answer = _values.TryGetValue(key, out last)
                        ? string.Join("\t", last)
                        : command.Factory(indices.Select(int.Parse).ToArray());
                    return string.Join("\t", new[] { echo, answer }.Where(a => a.Length > 0));
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                return "Bad command";
            }
        }
    }
}
