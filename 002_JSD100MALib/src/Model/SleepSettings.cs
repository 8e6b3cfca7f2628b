/*
 * Tracks the device's sleep countdown and sleep timeout, and drives entering and leaving sleep.
 * Each read or write sends a jsd100.sys.sleep or jsd100.sys.sleep_timeout command through
 * JSDDataSource's IOCP and blocks on WaitForResponse; the sends are wrapped so that timeouts and
 * exceptions are logged. Times travel as whole seconds and are shown as two-digit strings: the
 * Hour properties hold minutes, the Minute properties hold seconds, and SleepTimeout keeps the
 * total. A Sleep delta with the last read countdown at one second or less stops polling and shows
 * a sleep message. ExitSleep sends a wake-up command and reconnects after 30 seconds.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using JSD100MALib.Properties;

namespace JSD100MALib.Model
{
    public class SleepSettings : BindableObject 
    {
        /// <summary>
        /// Interval for the one-shot reconnection timer, in milliseconds as System.Timers.Timer
        /// expects.
        /// </summary>
        private const double cReConnectTimeout = 30000;   // 30s
        /// <summary>
        /// The code treats this value as seconds: SetMaxSleepTimeout divides 60000 by 60 and shows
        /// SleepTimeoutHour 1000 and SleepTimeoutMinute 00.
        /// </summary>
        private const string  cszMaxTimeoutMinutes = "60000";

        private Auditorium _auditorium = null;

        private bool _sleep;
        private bool _sleepTimerDisable;
        /// <summary>
        /// Total timeout in seconds as text; it is null until the first read or edit, and
        /// Convert.ToInt32 reads null as 0.
        /// </summary>
        private string _sleepTimeout;
        /// <summary>
        /// Sleep countdown in seconds from the last GetSleepTime. It starts at 0, so a Sleep delta
        /// that arrives before any read already passes the at-most-one-second test in UpdateDelta.
        /// </summary>
        private int _sleepTime;
        private string _sleepHour;
        private string _sleepMinute;
        private string _sleepSecond;
        private string _sleepTimeoutHour;
        private string _sleepTimeoutMinute;
        private string _sleepTimeoutSecond;
        private System.Timers.Timer reconnectionTimer;

        public SleepSettings (Auditorium auditorium)
        {
            _auditorium = auditorium;
            _sleepTimerDisable = false;
            _sleep = false;
            // Initial display values, kept until GetSleepTime replaces SleepHour and SleepMinute.
            _sleepHour = "99";
            _sleepMinute = "59";
            _sleepSecond = "00";
            _sleepTimeoutHour = "00";
            _sleepTimeoutMinute = "00";
            _sleepTimeoutSecond = "00";
        }


        public void UpdateDelta(Int64 delta)
        {
            if ((delta & (Int64)Connection.DeltaFlags.Sleep) != 0)
            {
                // The Sleep guard makes this a one-time transition: later Sleep deltas do nothing
                // until ReConnect or UpdateSleepTime clears the flag.
                if ((_sleepTime <= 1) && (!Sleep))
                {
                    Sleep = true;
                    EnterSleep();
                }
            }

        }
        
        /// <summary>
        /// When disconnected there is no countdown to read, so the sleep flag is cleared instead.
        /// </summary>
        public void UpdateSleepTime(){
            if (_auditorium.Connection.Connected)
                GetSleepTime();
            else
                Sleep = false;
        }

         public void GetSleepTime()
        {
            const string cszCommand = "jsd100.sys.sleep";
            int SleepTimeMinutes;
            int SleepTimeSeconds;
            string reply;
 
 
            try
            {
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cszCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse())
                {
                    if(cmd.Result.Count > 0)
                    {

                        reply = cmd.Result[0].ToString();
                        // The first reply item is whole seconds; 125 gives _sleepTime 125,
                        // SleepHour 02 and SleepMinute 05. A non-numeric reply throws here and is
                        // logged as an unrecognized command.
                        _sleepTime = SleepTimeSeconds = Convert.ToInt32(reply);
                        SleepTimeMinutes = SleepTimeSeconds / 60;
                        SleepTimeSeconds -= (60 * SleepTimeMinutes);

                        SleepHour = SleepTimeMinutes.ToString("D2");
                        SleepMinute = SleepTimeSeconds.ToString("D2");
                    }
                    else
                    {
                        // An empty reply is logged with its item count, 0, in place of unparsable
                        // text.
                        JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed, cmd.Result.Count, cmd.ToCommandString().TrimEnd('\r')));
                    }
                    
                    
                }
                else
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandResponseTimeout, cmd.ToCommandString().TrimEnd('\r')));
                }
            }
            catch (Exception)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandNotRecognized, "jsd100.sys.sleep"));
            }

        }

        /// <summary>
        /// Pushes the current _sleepTimeout value with jsd100.sys.sleep. It returns false on a
        /// missing reply or an exception, and true for any reply, empty or not.
        /// </summary>
        private bool SetSleepTime()
        {
            const string cszCommand = "jsd100.sys.sleep";

           try
            {
                string cszCmd = cszCommand + "\t" + _sleepTimeout;
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cszCmd);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse())
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandResponseTimeout, cmd.ToCommandString().TrimEnd('\r')));
                    return false;
                }
                else
                {   
                    if (cmd.Result.Count == 0)
                        return true;

                    return true;
                }
            }
            catch (Exception)
            {
               JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandNotRecognized, "jsd100.sys.sleep")); 
               return false;
            }
           
        }

        public void GetSleepTimeout()
        {
            int SleepTimeoutTimeMinutes;
            int SleepTimeoutTimeSeconds;
            const string cszCommand = "jsd100.sys.sleep_timeout";

            try
            {
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cszCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse())
                {
                    if(cmd.Result.Count > 0)
                    {
                        // The raw reply is stored first, then the two display setters run. The
                        // hour setter can briefly recompute SleepTimeout from the old minute part,
                        // and the minute setter restores the total, so a reply of 90 ends as 01,
                        // 30 with SleepTimeout 90.
                        _sleepTimeout = cmd.Result[0].ToString();
                        SleepTimeoutTimeSeconds = Convert.ToInt32(_sleepTimeout);
                        SleepTimeoutTimeMinutes = SleepTimeoutTimeSeconds / 60;
                        SleepTimeoutTimeSeconds -= (60 * SleepTimeoutTimeMinutes);

                        SleepTimeoutHour = SleepTimeoutTimeMinutes.ToString("D2");
                        SleepTimeoutMinute = SleepTimeoutTimeSeconds.ToString("D2");
                    }
                }
                else
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandResponseTimeout, cmd.ToCommandString().TrimEnd('\r')));
                }
            }
            catch (Exception)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandNotRecognized, "jsd100.sys.sleep_timeout"));
            }
        }

        private void StopSleepTimer()
        {
            // A timeout of 0 is sent to stop the device timer. _sleepTimeout itself is kept, so
            // clearing SleepTimerDisable later sends it again.
            const string cszCommand = "jsd100.sys.sleep_timeout\t0";
            if (_auditorium.Connection.Connected)
            {
                try
                {
                    JSDCommand cmd = new JSDCommand(_auditorium.Connection, cszCommand);
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    if (!cmd.WaitForResponse())
                    {
                        JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandResponseTimeout, cmd.ToCommandString().TrimEnd('\r')));
                    }
                    else
                    {
                        // Once the device accepts the stop, the countdown display is refreshed
                        // from the device.
                        GetSleepTime();
                    }
                }
                catch (Exception)
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandNotRecognized, "jsd100.sys.sleep_timeout"));
                }
            }
        }

        /// <summary>
        /// Adjusts the local timeout by one second and refreshes the display strings without
        /// contacting the device; SetSleepTimeout sends the result. For example, 59 becomes 60 and
        /// shows 01 and 00.
        /// </summary>
        public void IncrementSleepTimeout()
        {
            int timeoutSeconds;
            int timeoutMinutes;

            timeoutSeconds = Convert.ToInt32(_sleepTimeout);
            timeoutSeconds++;
            _sleepTimeout = timeoutSeconds.ToString();
            timeoutMinutes = timeoutSeconds / 60;
            timeoutSeconds -= (60 * timeoutMinutes);

            SleepTimeoutHour = timeoutMinutes.ToString("D2");
            SleepTimeoutMinute = timeoutSeconds.ToString("D2");

        }

        public void DecrementSleepTimeout()
        {
            int timeoutSeconds;
            int timeoutMinutes;

            timeoutSeconds = Convert.ToInt32(_sleepTimeout);

            // Stops at zero, so the timeout never goes negative.
            if (timeoutSeconds > 0)
            {
                timeoutSeconds--;
                _sleepTimeout = timeoutSeconds.ToString();
                timeoutMinutes = timeoutSeconds / 60;
                timeoutSeconds -= (60 * timeoutMinutes);

                SleepTimeoutHour = timeoutMinutes.ToString("D2");
                SleepTimeoutMinute = timeoutSeconds.ToString("D2");
            }

        }

        public void SetSleepTimeout()
        {
            int timeoutSeconds;
            int timeoutMinutes;
            const string cszCommand = "jsd100.sys.sleep_timeout";

            if (_auditorium.Connection.Connected)
            {
                timeoutSeconds = Convert.ToInt32(_sleepTimeout);
                // Timeouts under a minute are raised to 60 seconds before sending, so 45 is sent
                // as 60.
                if (timeoutSeconds < 60)
                {
                    timeoutSeconds = 60;
                    _sleepTimeout = timeoutSeconds.ToString();
                }

                string cszCmd = cszCommand + "\t" + _sleepTimeout;
                try
                {
                    JSDCommand cmd = new JSDCommand(_auditorium.Connection, cszCmd);
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    if (!cmd.WaitForResponse())
                    {
                        JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandResponseTimeout, cmd.ToCommandString().TrimEnd('\r')));
                    }
                    else
                    {
                        // The display is refreshed only after the device replies. Then
                        // jsd100.sys.sleep is sent with the same seconds through SetSleepTime,
                        // whose result is not checked.
                        timeoutSeconds = Convert.ToInt32(_sleepTimeout);
                        timeoutMinutes = timeoutSeconds / 60;
                        timeoutSeconds -= (60 * timeoutMinutes);

                        SleepTimeoutHour = timeoutMinutes.ToString("D2");
                        SleepTimeoutMinute = timeoutSeconds.ToString("D2");

                        SetSleepTime();
                    }
                }
                catch (Exception)
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandNotRecognized, "jsd100.sys.sleep_timeout"));
                }
            }
        }

        public void SetMaxSleepTimeout()
        {
            int timeoutSeconds;
            int timeoutMinutes;
            const string cszCommand = "jsd100.sys.sleep_timeout";

            // Unlike SetSleepTimeout, this sends without checking the connection and without the
            // 60-second floor. _sleepTimeout is overwritten before the send, so it keeps the
            // maximum even if the reply times out.
            _sleepTimeout = cszMaxTimeoutMinutes;

            string cszCmd = cszCommand + "\t" + _sleepTimeout;
            try
            {
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cszCmd);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse())
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandResponseTimeout, cmd.ToCommandString().TrimEnd('\r')));
                }
                else
                {
                    timeoutSeconds = Convert.ToInt32(_sleepTimeout);
                    timeoutMinutes = timeoutSeconds / 60;
                    timeoutSeconds -= (60 * timeoutMinutes);

                    SleepTimeoutHour = timeoutMinutes.ToString("D2");
                    SleepTimeoutMinute = timeoutSeconds.ToString("D2");

                    SetSleepTime();
                }
            }
            catch (Exception)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandNotRecognized, "jsd100.sys.sleep_timeout"));
            }
        }

        private void WakeUpCmd()
        {
            // Wakes the unit by re-sending the current format; no reply is expected, so the
            // command is queued and not waited on.
            int iFormatVal = (int)_auditorium.Config.GetCurrentFormatType();
            string cszCmd;
            cszCmd = String.Format("jsd100.sys.format\t{0}", iFormatVal);
            try
            {
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cszCmd);
                cmd.NoResponseExpected = true;
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            }
            catch (Exception)
            {
                // Can't actually get a response back from the wake up command...so ignore it
            }
        
        }

        private void EnterSleep()
        {
            //Stop Polling
            _auditorium.Connection.PollStatus = false;
            // Polling is switched off before the message is shown; nothing in this class turns it
            // back on, and ReConnect only disconnects and connects.
            _auditorium.ShowAuditoriumMessage(Resources.SleepStatusMsg, null, -1, true, Resources.SleepExit);            
        }
        
        public void ExitSleep()
        {
               // The wake-up command is queued first, then the 30-second timer starts; the
               // reconnect happens when the timer fires, not on any reply.
               WakeUpCmd();
               StartReconnectionTimer();
               _auditorium.ShowAuditoriumMessage("JSD-100MA Exiting Sleep", null, 30000);
        }

        public void StartReconnectionTimer()
        {
            // Each call builds a new one-shot timer (AutoReset false), so ReConnect fires once per
            // call; its Elapsed handler runs on a thread-pool thread, not the caller's.
            reconnectionTimer = new System.Timers.Timer(cReConnectTimeout);
            reconnectionTimer.Elapsed += new System.Timers.ElapsedEventHandler(ReConnect);
            reconnectionTimer.AutoReset = false;
            reconnectionTimer.Enabled = true;
           
        }

        public void ReConnect(object source, ElapsedEventArgs e)
        {
            // Clears Sleep before reconnecting, so a later Sleep delta can enter sleep again.
            Sleep = false;
            _auditorium.HideAuditoriumMessage();

            // Disconnect followed by Connect rebuilds the connection after the device has woken.
            _auditorium.Connection.Disconnect();
            _auditorium.Connection.Connect();
        }

        public bool? SleepTimerDisable
        {
            get { return _sleepTimerDisable; }
            set
            {
                // True sends the stop command (timeout 0); false sends the stored timeout through
                // SetSleepTimeout, which applies the 60-second floor. The change event is raised
                // after the blocking command call returns.
                if (value != _sleepTimerDisable)
                {
                    _sleepTimerDisable = (bool)value;
                    if (_sleepTimerDisable)
                        StopSleepTimer();
                    else
                        SetSleepTimeout();
                    RaisePropertyChanged("SleepTimerDisable");
                }
            }
        }

        /// <summary>
        /// Minutes part of the sleep countdown as two-digit text, written by GetSleepTime.
        /// </summary>
        public String SleepHour
        {
            get { return _sleepHour; }
            set
            {
                if (value != _sleepHour)
                {
                    _sleepHour = value;
                    RaisePropertyChanged("SleepHour");
                }
            }
        }

        public String SleepMinute
        {
            get { return _sleepMinute; }
            set
            {
                if (value != _sleepMinute)
                {
                    _sleepMinute = value;
                    RaisePropertyChanged("SleepMinute");
                }
            }
        }

        public String SleepSecond
        {
            get { return _sleepSecond; }
            set
            {
                if (value != _sleepSecond)
                {
                    _sleepSecond = value;
                    RaisePropertyChanged("SleepSecond");
                }
            }
        }

        public String SleepTimeoutHour
        {
            get { return _sleepTimeoutHour; }
            set
            {
                // Setting this recomputes SleepTimeout as this value times 60 plus
                // SleepTimeoutMinute, so 02 and 30 give 150. Both parts must parse as integers, or
                // Convert.ToInt32 throws FormatException.
                if (value != _sleepTimeoutHour)
                {
                    _sleepTimeoutHour = value;
                    int mins = Convert.ToInt32(_sleepTimeoutHour);
                    int totalSeconds = Convert.ToInt32(_sleepTimeoutMinute);
                    totalSeconds += (mins * 60);
                    SleepTimeout = totalSeconds.ToString();
                    RaisePropertyChanged("SleepTimeoutHour");
                }
            }
        }

        public String SleepTimeoutMinute
        {
            get { return _sleepTimeoutMinute; }
            set
            {
                if (value != _sleepTimeoutMinute)
                {
                    _sleepTimeoutMinute = value;
                    int mins = Convert.ToInt32(_sleepTimeoutHour);
                    int totalSeconds = Convert.ToInt32(_sleepTimeoutMinute);
                    totalSeconds += (mins * 60);
                    SleepTimeout = totalSeconds.ToString();
                    // Raises SleepTimeoutHour as well as its own change, since both feed the
                    // recomputed SleepTimeout.
                    RaisePropertyChanged("SleepTimeoutHour");
                    RaisePropertyChanged("SleepTimeoutMinute");
                }
            }
        }

        public String SleepTimeoutSecond
        {
            get { return _sleepTimeoutSecond; }
            set
            {
                if (value != _sleepTimeoutSecond)
                {
                    _sleepTimeoutSecond = value;
                    RaisePropertyChanged("SleepTimeoutSecond");
                }
            }
        }

        public String SleepTimeout
        {
            get { return _sleepTimeout; }
            set
            {
                // Stores the total seconds text without parsing it; the hour and minute fields are
                // not updated from it.
                if (value != _sleepTimeout)
                {
                    _sleepTimeout = value;
                    RaisePropertyChanged("SleepTimeout");
                }
            }
        }

        public bool Sleep
        {
            get { return _sleep; }
            set
            {
                if (value != _sleep)
                {
                    _sleep = value;
                    RaisePropertyChanged("Sleep");
                }
            }
        }

    }

}
