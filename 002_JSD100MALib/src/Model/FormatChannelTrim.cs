/*
 * Stores the gain trim for one format and channel pair and sends changes to the device. The pair
 * is fixed at construction, and a new trim starts at -3.0 for the LSS, RSS, LRS and RRS channels
 * of FormatUser1 and at 0.0 otherwise. Setting Trim sends a format_channel_gain_trim command
 * unless updates are deferred or the unit is disconnected.
 */
using System;
using JSD100MALib.Properties;
using JSD100MALib.Model;

namespace JSD100MALib.Model
{
    public class FormatChannelTrim
    {
        private Format.Formats _format;
        private Channel.Channels _channel;
        private double _trim;
        /// <summary>
        /// Stays null until AssignAuditorium runs, so Trim cannot be changed to a new value before
        /// then.
        /// </summary>
        private Auditorium _auditorium = null;

        public FormatChannelTrim(Format.Formats format, Channel.Channels channel)
        {
            _format = format;
            _channel = channel;
            if ((format == Format.Formats.FormatUser1 && channel == Channel.Channels.LSS) ||
                (format == Format.Formats.FormatUser1 && channel == Channel.Channels.RSS) ||
                (format == Format.Formats.FormatUser1 && channel == Channel.Channels.LRS) ||
                (format == Format.Formats.FormatUser1 && channel == Channel.Channels.RRS))
                _trim = -3.0;
            else
                _trim = 0.0;
        }

        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }


        public Format.Formats format
        {
            get { return _format; }
        }

        public Channel.Channels channel
        {
            get { return _channel; }
        }

        public double Trim
        {
            get { return _trim; }
            set
            {
                if (value != _trim)
                {
                    _trim = value;
                    if ( (!_auditorium.Config.DeferUnitUpdate) && _auditorium.Connection.Connected)
                    {
                        // Format and channel go out as their enum integers and the trim as
                        // ToUnitLong(1), separated by tabs; the command is queued without waiting
                        // for a reply.
                        string cszCommand = String.Format("jsd100.sys.format_channel_gain_trim\t{0}\t{1}\t{2}", (int)_format, (int)_channel, _trim.ToUnitLong(1));
                        JSDCommand cmd = new JSDCommand(_auditorium.Connection, cszCommand);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    }
                }
            }
        }
	}
}
