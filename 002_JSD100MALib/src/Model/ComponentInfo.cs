/*
 * Gathers identity and version strings for a connected unit and formats them as a block of "#"
 * comment lines. UpdateComponentInfo asks the unit for its serial number with a command dispatched
 * through JSDDataSource's IOCP and waits for the reply. It then reads version and output-board
 * strings from the auditorium's UnitControl, caches them in fields and raises change
 * notifications. ReportComponentInformation only reads those cached fields, so before any update
 * it reports empty values. The GUI version is the only value read live, and it comes from the
 * executing assembly.
 */
using System;
using System.Reflection;

namespace JSD100MALib.Model
{
    public class ComponentInfo : BindableObject
    {
        /// <summary>
        /// Supplies the Connection used for the serial-number query and the UnitControl that holds
        /// the version strings; it is set once by the constructor.
        /// </summary>
        private Auditorium _auditorium;

        private string _SerialNumber;
        private string _picVersion;
        private string _dsp1Version;
        private string _dsp2Version;
        private string _outputModuleType;


        public ComponentInfo(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        public string ReportComponentInformation()
        {
            // Every report line starts with "#" and ends in CRLF, so the block can sit among
            // command lines as commentary.
            string result = "# Component Information\r\n";

            result += string.Format("# GUI Version: {0}\r\n", ComponentVersion);
            result += string.Format("# PIC Version: {0}\r\n", PicVersion);
            result += string.Format("# DSP 1 Version: {0}\r\n", Dsp1Version);
            result += string.Format("# DSP 2 Version: {0}\r\n", Dsp2Version);
            result += string.Format("# Serial Num: {0}\r\n", SerialNumber);
            result += string.Format("# Output Rear Board Type: {0}\r\n", OutputModuleType);
            return result;
        }

        public void UpdateComponentInfo()
        {
            // First get serial number
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.serial_number");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);

            // If the wait fails or the reply is empty, the serial number keeps its previous value,
            // which is null on the first update.
            if (cmd.WaitForResponse() && cmd.Result.Count != 0)
            {
                _SerialNumber = cmd.Result[0].Trim();
            }

            var version = _auditorium.UnitControl.Version;
            // The joined form is MainPCB_MainPIC-RearPCB_RearPIC-FrontPCB_FrontPIC, with "_"
            // inside each board pair and "-" between boards.
            _picVersion = version[(int)UnitControl.VersionItem.MainPCB] + "_" + version[(int)UnitControl.VersionItem.MainPIC] + "-" +
                          version[(int)UnitControl.VersionItem.RearPCB] + "_" + version[(int)UnitControl.VersionItem.RearPIC] + "-" +
                          version[(int)UnitControl.VersionItem.FrontPCB] + "_" + version[(int)UnitControl.VersionItem.FrontPIC];
            _dsp1Version = version[(int)UnitControl.VersionItem.DSP1];
            _dsp2Version = version[(int)UnitControl.VersionItem.DSP2];

            // Raised only after the fields are written, so bound views reading the properties get
            // the new values.
            RaisePropertyChanged("SerialNumber");
            RaisePropertyChanged("PicVersion");
            RaisePropertyChanged("Dsp1Version");
            RaisePropertyChanged("Dsp2Version");

            _outputModuleType = _auditorium.UnitControl.OutputBoardName;
            RaisePropertyChanged("OutputModuleType");
        }

        #region property

        public string ComponentVersion
        {
            // Evaluated on every read and reports the assembly that contains this code, not
            // anything read from the unit.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string SerialNumber
        {
            get { return _SerialNumber; }
        }

        public string OutputModuleType
        {
            get { return _outputModuleType; }
        }

        public string PicVersion
        {
            get { return _picVersion; }
        }

        public string Dsp1Version
        {
            get { return _dsp1Version; }
        }

        public string Dsp2Version
        {
            get { return _dsp2Version; }
        }

        #endregion

    }
}
