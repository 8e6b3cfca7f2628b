/*
 * Holds one channel's high-pass crossover frequency and Q and keeps them in step with the unit
 * through "jsd100.sys.xo_filter" commands addressed to filter slot 16. The HPFreq and HP_Q setters
 * push a changed value at once through SendHPFreq or SendHPQ. Those methods return early until
 * AssignAuditorium has been called, and they send nothing while updates are deferred or the
 * connection is down. ExchangeDeviceParams either sends both values or queries them and stores the
 * replies through the same setters. Values are scaled with ToUnitLong before sending and converted
 * back with FromUnitLong on reading.
 */
#define NO_LOCKING

using System;
using System.Runtime.CompilerServices;

namespace JSD100MALib.Model
{
    [Serializable]
    public class CrossoverHighPass : BindableObject
    {
        /// <summary>
        /// Used as the filter-index field in every xo_filter command this class builds.
        /// </summary>
        public const int HighPassFilter = 16;

        /// <summary>
        /// Not serialized, so a deserialized instance has a null auditorium until AssignAuditorium
        /// is called, and the Send methods do nothing until then.
        /// </summary>
        [NonSerialized]
        private Auditorium _auditorium;
        private int _HPFreq;
        private double _HPQ;
        private bool _HPFilterAvailable;
        private bool _HPFilterEnable;
        private Channel.Channels _channel;


        public CrossoverHighPass(Channel.Channels channel)
        {
            _channel = channel;

            _HPFreq = 25;
            // 0.707 is one of the three Q values that reading from the unit can produce: 0.707,
            // 1.0 and 2.0.
            _HPQ = .707; // Butterworth

            _HPFilterAvailable = true;
            _HPFilterEnable = true;
            // The field is already true, so this setter call changes nothing and raises no
            // notification.
            HPFilterAvailable = true;
        }

        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        public string ReportCrossoverHighPassConfiguration()
        {
            string result = string.Format("# Crossover configuration for channel {0}.\r\n", (int)_channel);
            result += string.Format("# Highpass Filter\r\n");
            // Report lines use the same tab-separated set-command form that SendHPFreq and SendHPQ
            // send: frequency scaled with ToUnitLong(1) and Q with ToUnitLong(2).
            result += string.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", (int)_channel, HighPassFilter, (int)CrossoverBand.FilterValueTypes.Freq, _HPFreq.ToUnitLong(1));
            result += string.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}\r\n", (int)_channel, HighPassFilter, (int)CrossoverBand.FilterValueTypes.Q, _HPQ.ToUnitLong(2));
            return result;
        }

        public void ExchangeDeviceParams(bool send)
        {
            string chan = _auditorium.Config.ChannelsCol[(int)_channel].ChannelIndex.ToString();

            // HP First
            string cmdStr = string.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}",
                (int)_channel, HighPassFilter, (int)CrossoverBand.FilterValueTypes.Freq);

            // With a value appended the command sets the unit; without one the same text is a
            // query.
            if (send)
            {
                cmdStr += '\t' + _HPFreq.ToUnitLong(1).ToString();
            }

            JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdStr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);

            long unitFreq;

            // Replies are parsed only when querying, and only when there is exactly one field;
            // otherwise the local value stays as it is.
            if (cmd.WaitForResponse() && !send && cmd.Result.Count == 1)
            {
                if (!long.TryParse(cmd.Result[0].Trim(), out unitFreq))
                {
                    JSDDataSource.Instance.LogSystemMessage(
                        string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0],
                            cmd.ToCommandString().TrimEnd(new[] {'\r'})));
                }
                else
                {
                    // Going through the setter means a changed frequency is also sent back to the
                    // unit when it is connected and not deferred. The explicit notification fires
                    // even when the value did not change.
                    HPFreq = (int) unitFreq.FromUnitLong();
                    RaisePropertyChanged("HPFreq");
                }
            }

            // HPQ Second
            cmdStr = string.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}", (int) _channel, HighPassFilter, (int)CrossoverBand.FilterValueTypes.Q);

            if (send)
            {
                cmdStr += '\t' + HP_Q.ToUnitLong(2).ToString();
            }

            cmd = new JSDCommand(_auditorium.Connection, cmdStr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);

            int unitQ;

            if (cmd.WaitForResponse() && !send && cmd.Result.Count == 1)
            {
                if (!int.TryParse(cmd.Result[0].Trim(), out unitQ))
                {
                    JSDDataSource.Instance.LogSystemMessage(
                        string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0],
                            cmd.ToCommandString().TrimEnd(new[] {'\r'})));
                }
                else
                {
                    // A raw Q below 70 is written back to the unit as 0.707. SendHPQ is called
                    // directly so the send happens even if the local value was already 0.707.
                    if (unitQ < 70)
                    {
                        HP_Q = .707;
                        SendHPQ();
                    }

                    // Raw 100 maps to 1.0 and 200 maps to 2.0; anything else, for example 150,
                    // maps to 0.707.
                    if (unitQ == 100)
                        HP_Q = 1.0;
                    else if (unitQ == 200)
                        HP_Q = 2.0;
                    else
                        HP_Q = .707;

                    RaisePropertyChanged("HP_Q");
                }
            }
        }

        private void SendHPFreq()
        {
            if (_auditorium == null)
            {
                return;
            }

            // When deferred or disconnected, only the local field has changed; nothing here queues
            // the value for later.
            if (_auditorium.Config.DeferUnitUpdate == false && _auditorium.Connection.Connected)
            {
                string cmdStr = string.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}",
                    (int) _channel, HighPassFilter, (int)CrossoverBand.FilterValueTypes.Freq, _HPFreq.ToUnitLong(1));
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdStr);
                // The command is fired without waiting for a response.
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            }
        }

        private void SendHPQ()
        {
            if (_auditorium == null)
            {
                return;
            }

            if (_auditorium.Config.DeferUnitUpdate == false && _auditorium.Connection.Connected)
            {
                string cmdStr = string.Format("jsd100.sys.xo_filter\t{0}\t{1}\t{2}\t{3}",
                    (int) _channel, HighPassFilter, (int)CrossoverBand.FilterValueTypes.Q, _HPQ.ToUnitLong(2));
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdStr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            }
        }

        public bool HPFilterAvailable
        {
            get { return _HPFilterAvailable; }
            set
            {
                // Each setter compares before writing, so assigning the current value neither
                // sends nor notifies.
                if (value != _HPFilterAvailable)
                {
                    _HPFilterAvailable = value;
                    RaisePropertyChanged("HPFilterAvailable");
                }
            }
        }

        public bool HPFilterEnable
        {
            get { return _HPFilterEnable; }
            set
            {
                if (value != _HPFilterEnable)
                {
                    _HPFilterEnable = value;
                    RaisePropertyChanged("HPFilterEnable");
                }
            }
        }

        public int HPFreq
        {
            get { return _HPFreq; }
            set
            {
                if (value != _HPFreq)
                {
                    _HPFreq = value;
                    // The value is sent to the unit before listeners are notified.
                    SendHPFreq();
                    RaisePropertyChanged("HPFreq");
                }
            }
        }

        public double HP_Q
        {
            get { return _HPQ; }
            set
            {
                // This is an exact double comparison; values read from the unit come from the
                // fixed constants above.
                if (value != _HPQ)
                {
                    _HPQ = value;
                    SendHPQ();
                    RaisePropertyChanged("HP_Q");
                }
            }
        }
    }
}
