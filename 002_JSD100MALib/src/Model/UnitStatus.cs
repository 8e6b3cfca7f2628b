/*
 * Polls a unit over its command connection for temperature, DI80 and DI84 interface state and AES
 * input error flags, and turns each reply into display strings or status objects that raise change
 * notifications for binding. Each query builds a JSDCommand on the auditorium's connection,
 * dispatches it through the shared data source's IOCP, blocks in WaitForResponse and then parses
 * Result. AES state is held as eight collections of five AesStatus objects, one collection per
 * channel pair, reached through _aesStatusColList so that a pair number and an AesStatusItems
 * value pick out one object. The DI80Installed value left by GetUnitDIstatus decides whether
 * GetAesStatus updates pairs 5 to 8.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media;

namespace JSD100MALib.Model
{
    /// <summary>
    /// One indicator for a single AES error condition on one channel pair; it starts UNKNOWN and is
    /// moved between GOOD, BAD and UNKNOWN by UnitStatus.
    /// </summary>
    public class AesStatus : INotifyPropertyChanged
    {
        public enum AesStatusTypes
        {
            GOOD,   // When no AES status bits set
            BAD,    // When any AES status bits set
            UNKNOWN // When no response from AES status query
        };

        private AesStatusTypes _statusType;
        private SolidColorBrush _statusColor;

        public AesStatus()
        {
            _statusType = AesStatusTypes.UNKNOWN;
            _statusColor = new SolidColorBrush(Colors.Yellow);
        }
        public AesStatusTypes StatusType
        {
            get
            {
                return _statusType;
            }

            set
            {
                // There is no equality check, so every assignment raises PropertyChanged even when
                // the value is unchanged; each AES poll therefore notifies for every object it
                // touches.
                _statusType = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StatusType"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given arguments and does nothing when no handler is
        /// subscribed.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

    }
    public class UnitStatus : BindableObject
    {
        /// <summary>
        /// Supplies the Connection that every status command is sent on.
        /// </summary>
        private Auditorium _auditorium;
        private string _temperature;
        private string _di80Status;
        private bool _di80Installed;
        private string _di84Status;
        private bool _di84Installed;
        /// <summary>
        /// Within this class only the AESStatus property reads or writes this word.
        /// </summary>
        private int _AESStatus;       // Hex word with bit indicating different AES error conditions
        /// <summary>
        /// Each of the eight collections holds five AesStatus objects, one per AesStatusItems
        /// value, in that enum's order.
        /// </summary>
        public ObservableCollection<AesStatus> _aes1StatusCol;
        public ObservableCollection<AesStatus> _aes2StatusCol;
        public ObservableCollection<AesStatus> _aes3StatusCol;
        public ObservableCollection<AesStatus> _aes4StatusCol;
        public ObservableCollection<AesStatus> _aes5StatusCol;
        public ObservableCollection<AesStatus> _aes6StatusCol;
        public ObservableCollection<AesStatus> _aes7StatusCol;
        public ObservableCollection<AesStatus> _aes8StatusCol;
        /// <summary>
        /// Position i holds channel pair i, matching the AesChnlPairs ordinals, so
        /// UpdateAESErrorStatus can index by pair number directly.
        /// </summary>
        public List<ObservableCollection<AesStatus>> _aesStatusColList;

        /// <summary>
        /// Matched against the second field of a di84 reply. AAC is 8, so codes 5, 6 and 7 match no
        /// member and fall to the switch default.
        /// </summary>
        public enum DI84StatusValues
        {
            PRESENT,
            WAITING,
            PCM,
            AC3,
            DTS,
            AAC = 8
        };

        public enum AesChnlPairs
        {
            AES_CH_PAIR1,
            AES_CH_PAIR2,
            AES_CH_PAIR3,
            AES_CH_PAIR4,
            AES_CH_PAIR5,
            AES_CH_PAIR6,
            AES_CH_PAIR7,
            AES_CH_PAIR8
        };

        /// <summary>
        /// Masks for bits 3 to 7 of each pair's error word: 0x0008 is bit 3 and 0x0080 is bit 7;
        /// bits 0 to 2 are not tested.
        /// </summary>
        public enum AesErrorBits
        {
            DATA_STATUS_BIT = 0x0008,
            VALID_STATUS_BIT = 0x0010,
            PCM_STATUS_BIT = 0x0020,
            PARITY_BIPHASE_STATUS_BIT = 0x0040,
            PLL_STATUS_BIT = 0x0080,
        };
        /// <summary>
        /// Each ordinal is an index into a pair's collection, DATA at 0 through PLL at 4, which is
        /// why the constructor adds five objects per pair.
        /// </summary>
        public enum AesStatusItems
        {
            DATA,   // same as DATA_STATUS_BIT
            VAILID, // same as VALID_STATUS_BIT
            PCM,    // same as PCM_STATUS_BIT
            PARITY_BIPHASE, // same as PARITY_BIPHASE_STATUS_BIT
            PLL,    // same as PLL_STATUS_BIT
        };

        public UnitStatus(Auditorium auditorium)
        {
            _auditorium = auditorium;

            // Set all to same initial values to avoid spurious events from setting one by one
            _temperature = Properties.Resources.Unknown;
            _di80Status = Properties.Resources.Unknown;
            _di84Status = Properties.Resources.Unknown;
            // DI80 starts as installed, so a GetAesStatus call made before GetUnitDIstatus updates
            // all eight pairs; DI84 starts as absent.
            _di80Installed = true;
            _di84Installed = false;
            _aes1StatusCol = new ObservableCollection<AesStatus>();
            _aes2StatusCol = new ObservableCollection<AesStatus>();
            _aes3StatusCol = new ObservableCollection<AesStatus>();
            _aes4StatusCol = new ObservableCollection<AesStatus>();
            _aes5StatusCol = new ObservableCollection<AesStatus>();
            _aes6StatusCol = new ObservableCollection<AesStatus>();
            _aes7StatusCol = new ObservableCollection<AesStatus>();
            _aes8StatusCol = new ObservableCollection<AesStatus>();

            // Five objects per pair, one per AesStatusItems member, each starting UNKNOWN.
            for (int j = 0; j < 5; j++)
            {
                _aes1StatusCol.Add(new AesStatus());
                _aes2StatusCol.Add(new AesStatus());
                _aes3StatusCol.Add(new AesStatus());
                _aes4StatusCol.Add(new AesStatus());
                _aes5StatusCol.Add(new AesStatus());
                _aes6StatusCol.Add(new AesStatus());
                _aes7StatusCol.Add(new AesStatus());
                _aes8StatusCol.Add(new AesStatus());
            }

            // The order of these Add calls fixes the pair index used by UpdateAESErrorStatus.
            _aesStatusColList = new List<ObservableCollection<AesStatus>>();
            _aesStatusColList.Add(_aes1StatusCol);
            _aesStatusColList.Add(_aes2StatusCol);
            _aesStatusColList.Add(_aes3StatusCol);
            _aesStatusColList.Add(_aes4StatusCol);
            _aesStatusColList.Add(_aes5StatusCol);
            _aesStatusColList.Add(_aes6StatusCol);
            _aesStatusColList.Add(_aes7StatusCol);
            _aesStatusColList.Add(_aes8StatusCol);
        }

        /// <summary>
        /// Reads the unit temperature. The reply's first field is in hundredths of a degree, so a
        /// reply of "2537" becomes 25.37 and is shown as "25.37 °C".
        /// </summary>
        public void UpdateTemperature()
        {
            // Get the temperature of the MA
            String cmd = "jsd100.sys.temperature";

            try
            {
                JSDCommand tempCommand = new JSDCommand(_auditorium.Connection, cmd);

                JSDDataSource.Instance.IOCP.DispatchJSDCommand(tempCommand);

                // On timeout the last displayed temperature is kept rather than set to Unknown.
                if (!tempCommand.WaitForResponse())
                {
                    return;
                }
                // An empty result also leaves the previous value in place.
                if (tempCommand.Result.Count > 0)
                {
                    Double temp = Convert.ToDouble(tempCommand.Result[0]);
                    temp = temp / 100;
                    UnitTemperature = temp.ToString() + " °C";
                }
            }
            catch
            {
                // Any exception, including a parse failure, shows Unknown.
                UnitTemperature = Properties.Resources.Unknown;
            }


        }
        // DI80 and DI84 status are just indicators -- no need to check at high frequency
        public void GetUnitDIstatus()
        {
            // Get the DI80 status (present or not)
            String cmd = "jsd100.sys.di80";
            // Runs two independent queries, DI80 and then DI84, each with its own try block, so a
            // failure of the first does not stop the second.
            JSDCommand diCommand;

            try
            {
                diCommand = new JSDCommand(_auditorium.Connection, cmd);

                JSDDataSource.Instance.IOCP.DispatchJSDCommand(diCommand);

                // On timeout neither the DI80 text nor its flag changes, and nothing is logged.
                if (diCommand.WaitForResponse())
                {
                    if (diCommand.Result.Count > 0)
                    {
                        // Only an exact "0" means absent; any other first field, including
                        // non-numeric text, counts as installed.
                        if (diCommand.Result[0] == "0")
                        {
                            DI80Status = Properties.Resources.NotPresent;
                            DI80Installed = false;
                        }
                        else
                        {
                            DI80Status = Properties.Resources.DI80Installed;
                            DI80Installed = true;
                        }
                    }
                    else
                    {
                        // DI80Installed keeps its previous value here, so the AES gating keeps its
                        // last decision.
                        DI80Status = Properties.Resources.Unknown;
                        // The trailing carriage returns are trimmed from the command string so the
                        // log entry stays on one line.
                        JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, diCommand.Result.Count, diCommand.ToCommandString().TrimEnd(new char[] { '\r' })));
                    }
                }
            }
            catch
            {
                DI80Status = Properties.Resources.Unknown;
                // Every exception is logged as an unrecognized command, whatever its actual cause.
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.CommandNotRecognized, "jsd100.sys.di80"));
            }

            // Get the DI84 status (present or not)
            cmd = "jsd100.sys.di84";

            try
            {
                diCommand = new JSDCommand(_auditorium.Connection, cmd);

                JSDDataSource.Instance.IOCP.DispatchJSDCommand(diCommand);

                if (diCommand.WaitForResponse())
                {
                    if (diCommand.Result.Count > 0)
                    {
                        // A first field of "1" means present, and the second field then carries
                        // the state code; for example "1","3" shows the AC3 text.
                        if (diCommand.Result[0] == "1")
                        {
                            // The cast does not validate the number, so codes with no matching
                            // member, such as 5 or 9, take the default branch and show the generic
                            // Present text. A present reply with no second field throws here and
                            // ends in the catch.
                            DI84StatusValues diStatus = (DI84StatusValues)(Convert.ToInt32(diCommand.Result[1]));
                            switch (diStatus)
                            {
                                case DI84StatusValues.PRESENT:
                                    DI84Status = Properties.Resources.DI84Installed;
                                    break;
                                case DI84StatusValues.WAITING:
                                    DI84Status = Properties.Resources.DI84WaitingForData;
                                    break;
                                case DI84StatusValues.PCM:
                                    DI84Status = Properties.Resources.DI84PCM;
                                    break;
                                case DI84StatusValues.AC3:
                                    DI84Status = Properties.Resources.DI84AC3;
                                    break;
                                case DI84StatusValues.DTS:
                                    DI84Status = Properties.Resources.DI84DTS;
                                    break;
                                case DI84StatusValues.AAC:
                                    DI84Status = Properties.Resources.DI84AAC;
                                    break;
                                default:
                                    DI84Status = Properties.Resources.Present;
                                    break;
                            }
                            // Set for every present reply, whichever state text was chosen.
                            DI84Installed = true;
                        }
                        else
                        {
                            DI84Status = Properties.Resources.NotPresent;
                            DI84Installed = false;
                        }
                    }
                    else
                    {
                        DI84Status = Properties.Resources.Unknown;
                        DI84Installed = false;
                        JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, diCommand.Result.Count, diCommand.ToCommandString().TrimEnd(new char[] { '\r' })));
                    }
                }
            }
            catch
            {
                DI84Status = Properties.Resources.Unknown;
                DI84Installed = false;
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.CommandNotRecognized, "jsd100.sys.di84"));
            }
        }
        /// <summary>
        /// Expects exactly eight fields, one decimal error word per channel pair in AesChnlPairs
        /// order.
        /// </summary>
        public void GetAesStatus()
        {
            // Get the AES status
            String cmd = "jsd100.sys.aes_error";

            try
            {
                JSDCommand aesCommand = new JSDCommand(_auditorium.Connection, cmd);

                JSDDataSource.Instance.IOCP.DispatchJSDCommand(aesCommand);

                // Unlike a temperature timeout, an AES timeout resets every indicator to UNKNOWN.
                if (!aesCommand.WaitForResponse())
                {
                    ClearAesStatus();
                    return;
                }
                if (aesCommand.Result.Count == 8)
                {
                    // A non-numeric field throws into the catch, which resets all pairs, including
                    // those already updated in this pass.
                    UpdateAESErrorStatus((int)AesChnlPairs.AES_CH_PAIR1, (Convert.ToInt32(aesCommand.Result[0])));
                    UpdateAESErrorStatus((int)AesChnlPairs.AES_CH_PAIR2, (Convert.ToInt32(aesCommand.Result[1])));
                    UpdateAESErrorStatus((int)AesChnlPairs.AES_CH_PAIR3, (Convert.ToInt32(aesCommand.Result[2])));
                    UpdateAESErrorStatus((int)AesChnlPairs.AES_CH_PAIR4, (Convert.ToInt32(aesCommand.Result[3])));
                    // Without a DI80, pairs 5 to 8 are left as they were: UNKNOWN from
                    // construction or their last update.
                    if (DI80Installed == true)
                    {
                        UpdateAESErrorStatus((int)AesChnlPairs.AES_CH_PAIR5, (Convert.ToInt32(aesCommand.Result[4])));
                        UpdateAESErrorStatus((int)AesChnlPairs.AES_CH_PAIR6, (Convert.ToInt32(aesCommand.Result[5])));
                        UpdateAESErrorStatus((int)AesChnlPairs.AES_CH_PAIR7, (Convert.ToInt32(aesCommand.Result[6])));
                        UpdateAESErrorStatus((int)AesChnlPairs.AES_CH_PAIR8, (Convert.ToInt32(aesCommand.Result[7])));
                    }
                }
                else
                {
                    // A field count other than eight resets everything to UNKNOWN and logs the
                    // count together with the command.
                    ClearAesStatus();
                    JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, aesCommand.Result.Count, aesCommand.ToCommandString().TrimEnd(new char[] { '\r' })));
                }
            }
            catch
            {
                ClearAesStatus();
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.CommandNotRecognized, "jsd100.sys.aes_error"));
            }
        }
        /// <summary>
        /// Sets the five indicators of pair Chnl, BAD where its bit is set and GOOD where it is
        /// clear. For example, 72 (0x0048) sets the DATA bit 0x0008 and the PARITY_BIPHASE bit
        /// 0x0040, so those two become BAD and VALID, PCM and PLL become GOOD. Chnl outside 0 to 7
        /// makes the list index throw.
        /// </summary>
        public void UpdateAESErrorStatus(int Chnl, int errorBits)
        {
            if ((errorBits & (int)AesErrorBits.DATA_STATUS_BIT) == 0)
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.DATA].StatusType = AesStatus.AesStatusTypes.GOOD;
            }
            else
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.DATA].StatusType = AesStatus.AesStatusTypes.BAD;
            }

            if ((errorBits & (int)AesErrorBits.VALID_STATUS_BIT) == 0)
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.VAILID].StatusType = AesStatus.AesStatusTypes.GOOD;
            }
            else
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.VAILID].StatusType = AesStatus.AesStatusTypes.BAD;
            }

            if ((errorBits & (int)AesErrorBits.PCM_STATUS_BIT) == 0)
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.PCM].StatusType = AesStatus.AesStatusTypes.GOOD;
            }
            else
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.PCM].StatusType = AesStatus.AesStatusTypes.BAD;
            }

            if ((errorBits & (int)AesErrorBits.PARITY_BIPHASE_STATUS_BIT) == 0)
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.PARITY_BIPHASE].StatusType = AesStatus.AesStatusTypes.GOOD;
            }
            else
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.PARITY_BIPHASE].StatusType = AesStatus.AesStatusTypes.BAD;
            }

            if ((errorBits & (int)AesErrorBits.PLL_STATUS_BIT) == 0)
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.PLL].StatusType = AesStatus.AesStatusTypes.GOOD;
            }
            else
            {
                _aesStatusColList[Chnl][(int)AesStatusItems.PLL].StatusType = AesStatus.AesStatusTypes.BAD;
            }
        }

        /// <summary>
        /// Sets all forty indicators to UNKNOWN, including pairs 5 to 8 whatever DI80Installed
        /// says.
        /// </summary>
        public void ClearAesStatus()
        {
            foreach (AesStatus aesStatus in _aes1StatusCol)
            {
                aesStatus.StatusType = AesStatus.AesStatusTypes.UNKNOWN;
            }
            foreach (AesStatus aesStatus in _aes2StatusCol)
            {
                aesStatus.StatusType = AesStatus.AesStatusTypes.UNKNOWN;
            }
            foreach (AesStatus aesStatus in _aes3StatusCol)
            {
                aesStatus.StatusType = AesStatus.AesStatusTypes.UNKNOWN;
            }
            foreach (AesStatus aesStatus in _aes4StatusCol)
            {
                aesStatus.StatusType = AesStatus.AesStatusTypes.UNKNOWN;
            }
            foreach (AesStatus aesStatus in _aes5StatusCol)
            {
                aesStatus.StatusType = AesStatus.AesStatusTypes.UNKNOWN;
            }
            foreach (AesStatus aesStatus in _aes6StatusCol)
            {
                aesStatus.StatusType = AesStatus.AesStatusTypes.UNKNOWN;
            }
            foreach (AesStatus aesStatus in _aes7StatusCol)
            {
                aesStatus.StatusType = AesStatus.AesStatusTypes.UNKNOWN;
            }
            foreach (AesStatus aesStatus in _aes8StatusCol)
            {
                aesStatus.StatusType = AesStatus.AesStatusTypes.UNKNOWN;
            }
        }


        /// <summary>
        /// Notifies only when the text actually changes, so repeated identical readings raise no
        /// event.
        /// </summary>
        public string UnitTemperature
        {
            get { return _temperature; }

            set
            {
                if (value != _temperature)
                {
                    _temperature = value;

                    this.RaisePropertyChanged("UnitTemperature");
                }
            }
        }

        public string DI80Status
        {
            get { return _di80Status; }

            set
            {
                if (value != _di80Status)
                {
                    _di80Status = value;

                    this.RaisePropertyChanged("DI80Status");
                }
            }
        }

        /// <summary>
        /// The setter stores a new value but raises no change notification, unlike the other
        /// properties.
        /// </summary>
        public bool DI80Installed
        {
            get { return _di80Installed; }

            set 
            {
                if (value != _di80Installed)
                {
                    _di80Installed = value;
                }
            }
        }

        public bool DI84Installed
        {
            get { return _di84Installed; }

            set
            {
                if (value != _di84Installed)
                {
                    _di84Installed = value;

                    this.RaisePropertyChanged("DI84Installed");
                }
            }
        }

        public int AESStatus
        {
            get { return _AESStatus; }

            set
            {
                if (value != _AESStatus)
                {
                    _AESStatus = value;

                    this.RaisePropertyChanged("AESStatus");
                }
            }
        }

        public string DI84Status
        {
            get { return _di84Status; }

            set
            {
                if (value != _di84Status)
                {
                    _di84Status = value;

                    this.RaisePropertyChanged("DI84Status");
                }
            }
        }

        /// <summary>
        /// The eight getters return the same collections the polling methods update in place, so a
        /// binding sees every StatusType change through the items' own notifications.
        /// </summary>
        public ObservableCollection<AesStatus> AES1StatusCol
        {
            get { return _aes1StatusCol; }
        }
        public ObservableCollection<AesStatus> AES2StatusCol
        {
            get { return _aes2StatusCol; }
        }
        public ObservableCollection<AesStatus> AES3StatusCol
        {
            get { return _aes3StatusCol; }
        }
        public ObservableCollection<AesStatus> AES4StatusCol
        {
            get { return _aes4StatusCol; }
        }
        public ObservableCollection<AesStatus> AES5StatusCol
        {
            get { return _aes5StatusCol; }
        }
        public ObservableCollection<AesStatus> AES6StatusCol
        {
            get { return _aes6StatusCol; }
        }
        public ObservableCollection<AesStatus> AES7StatusCol
        {
            get { return _aes7StatusCol; }
        }
        public ObservableCollection<AesStatus> AES8StatusCol
        {
            get { return _aes8StatusCol; }
        }
    }
}
