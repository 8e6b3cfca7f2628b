/*
 * Holds seven free-text theater fields and keeps them in sync with the unit, each under its own
 * jsd100.sys key. ReportTheaterInfoConfiguration writes them as tab-separated key and value lines.
 * ExchangeDeviceParams either sends all seven to the unit or queries and stores them, one command
 * at a time, waiting for each reply. Each setter truncates its input, raises the change, and
 * dispatches the new value at once unless updates are deferred or the connection is down. The
 * theater name is also mirrored into the auditorium.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using JSD100MALib.Properties;

namespace JSD100MALib.Model
{
    [Serializable]
    public class TheaterInfo : BindableObject
    {        
        /// <summary>
        /// Null until AssignAuditorium runs. Every setter and ExchangeDeviceParams dereference it,
        /// so it must be assigned first.
        /// </summary>
        [NonSerialized]
        private Auditorium _auditorium;

        private string _theaterName = "";
        /// <summary>
        /// The only field with a non-empty default. The others start empty.
        /// </summary>
        private string _theaterNumber = "*FACTORY DEFAULTS*";
        private string _screenNumber = "";
        private string _digitalServer = "";
        private string _projectorModel = "";
        private string _automationSystem = "";
        private string _comments = "";



        public TheaterInfo() { }


        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        public string ReportTheaterInfoConfiguration()
        {
            string report = "# Threater Information\r\n";
            report += string.Format("jsd100.sys.theater_name\t{0}\r\n", _theaterName);
            report += string.Format("jsd100.sys.theater_number\t{0}\r\n", _theaterNumber);
            report += string.Format("jsd100.sys.auditorium\t{0}\r\n", _screenNumber);
            report += string.Format("jsd100.sys.dcs\t{0}\r\n", _digitalServer);
            report += string.Format("jsd100.sys.projector\t{0}\r\n", _projectorModel);
            report += string.Format("jsd100.sys.automation\t{0}\r\n", _automationSystem);
            report += string.Format("jsd100.sys.comments\t{0}\r\n", _comments);
            return (report);
        }
        /// <summary>
        /// With send true, each message is the key, a tab and the current value. With send false,
        /// the bare key acts as a query. The seven keys go in a fixed order, and each blocks in
        /// WaitForResponse before the next one is sent.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            string msg = "jsd100.sys.theater_name";
            if (send) { msg += "\t" + _theaterName; }
            var cmd = new JSDCommand(_auditorium.Connection, msg);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            // In send mode the reply is not stored. A failed wait leaves the field unchanged.
            // Received text is written to the fields directly, skipping the setters, so it is
            // neither truncated nor echoed back to the unit.
            if (cmd.WaitForResponse() && !send)
            {
                _theaterName = cmd.Result[0].Trim();
                // Only the theater name is copied to the auditorium, which matches what the
                // TheaterName setter does.
                _auditorium.TheaterAuditoriumName = _theaterName;
                RaisePropertyChanged("TheaterName");
            }

            // The same query-or-set pattern repeats for the remaining six keys. The screen number
            // travels under the auditorium key.
            msg = "jsd100.sys.theater_number";
            if (send) { msg += "\t" + _theaterNumber; }
            cmd = new JSDCommand(_auditorium.Connection, msg);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                _theaterNumber = cmd.Result[0].Trim();
                RaisePropertyChanged("TheaterNumber");
            }

            msg = "jsd100.sys.auditorium";
            if (send) { msg += "\t" + _screenNumber; }
            cmd = new JSDCommand(_auditorium.Connection, msg);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                _screenNumber = cmd.Result[0].Trim();
                RaisePropertyChanged("ScreenNumber");
            }

            msg = "jsd100.sys.dcs";
            if (send) { msg += "\t" + _digitalServer; }
            cmd = new JSDCommand(_auditorium.Connection, msg);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                _digitalServer = cmd.Result[0].Trim();
                RaisePropertyChanged("DigitalServer");
            }

            msg = "jsd100.sys.projector";
            if (send) { msg += "\t" + _projectorModel; }
            cmd = new JSDCommand(_auditorium.Connection, msg);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                _projectorModel = cmd.Result[0].Trim();
                RaisePropertyChanged("ProjectorModel");
            }

            msg = "jsd100.sys.automation";
            if (send) { msg += "\t" + _automationSystem; }
            cmd = new JSDCommand(_auditorium.Connection, msg);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                _automationSystem = cmd.Result[0].Trim();
                RaisePropertyChanged("AutomationSystem");
            }

            msg = "jsd100.sys.comments";
            if (send) { msg += "\t" + _comments; }
            cmd = new JSDCommand(_auditorium.Connection, msg);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                _comments = cmd.Result[0].Trim();
                RaisePropertyChanged("Comments");
            }
        }

        public string TheaterName
        {
            get { return _theaterName; }
            set
            {
                if (value != _theaterName)
                {
                    // Remove keeps the first Max characters, so a 70-character name is stored as
                    // its first 64. The equality check compares the raw input, so assigning the
                    // same over-long string again passes it and dispatches again. A null value
                    // throws on Length.
                    _theaterName = (value.Length > Const.MaxTheaterName) ? value.Remove(Const.MaxTheaterName) : value;
                    _auditorium.TheaterAuditoriumName = _theaterName;
                    RaisePropertyChanged("TheaterName");
                    // This dispatch does not wait for a response, unlike ExchangeDeviceParams.
                    // While DeferUnitUpdate is set, the change stays local.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.theater_name\t{0}", _theaterName)));
                }
            }
        }
        public string TheaterNumber
        {
            get { return _theaterNumber; }
            set
            {
                if (value != _theaterNumber)
                {
                    _theaterNumber = (value.Length > Const.MaxTheaterNumber) ? value.Remove(Const.MaxTheaterNumber) : value;
                    RaisePropertyChanged("TheaterNumber");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.theater_number\t{0}", _theaterNumber)));
                }
            }
        }
        public string ScreenNumber
        {
            get { return _screenNumber; }
            set
            {
                if (value != _screenNumber)
                {
                    _screenNumber = (value.Length > Const.MaxScreenNumber) ? value.Remove(Const.MaxScreenNumber) : value;
                    RaisePropertyChanged("ScreenNumber");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.auditorium\t{0}", _screenNumber)));
                }
            }
        }
        public string DigitalServer
        {
            get { return _digitalServer; }
            set
            {
                if (value != _digitalServer)
                {
                    _digitalServer = (value.Length > Const.MaxDigitalServer) ? value.Remove(Const.MaxDigitalServer) : value;
                    RaisePropertyChanged("DigitalServer");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.dcs\t{0}", _digitalServer)));
                }
            }
        }
        public string ProjectorModel
        {
            get { return _projectorModel; }
            set
            {
                if (value != _projectorModel)
                {
                    _projectorModel = (value.Length > Const.MaxProjectorModel) ? value.Remove(Const.MaxProjectorModel) : value;
                    RaisePropertyChanged("ProjectorModel");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.projector\t{0}", _projectorModel)));
                }
            }
        }
        public string AutomationSystem
        {
            get { return _automationSystem; }
            set
            {
                if (value != _automationSystem)
                {
                    _automationSystem = (value.Length > Const.MaxAutomationSystem) ? value.Remove(Const.MaxAutomationSystem) : value;
                    RaisePropertyChanged("AutomationSystem");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.automation\t{0}", _automationSystem)));
                }
            }
        }
        public string Comments
        {
            get { return _comments; }
            set
            {
                if (value != _comments)
                {
                    // Comments share the 128-character limit used for the number, server,
                    // projector and automation fields.
                    _comments = (value.Length > Const.MaxComments) ? value.Remove(Const.MaxComments) : value;
                    RaisePropertyChanged("Comments");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, string.Format("jsd100.sys.comments\t{0}", _comments)));
                }
            }
        }

        /// <summary>
        /// Maximum stored lengths, in characters, applied by the setters. They are static but not
        /// readonly.
        /// </summary>
        private static class Const
        {
            public static int MaxTheaterName = 64;
            public static int MaxTheaterNumber = 128;
            public static int MaxScreenNumber = 64;
            public static int MaxDigitalServer = 128;
            public static int MaxProjectorModel = 128;
            public static int MaxAutomationSystem = 128;
            public static int MaxComments = 128;
        }
    }
}
