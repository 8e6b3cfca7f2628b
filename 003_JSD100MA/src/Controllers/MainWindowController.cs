/*
 * Backs the main window's commands with CanExecute/Executed pairs that act on the auditorium
 * currently selected in the shared data source's default view. The constructor listens for
 * CurrentChanged and then moves to the first item, so _auditorium follows the selection from the
 * start; it can be null or the overview entry. The CanExecute properties check the selection and
 * often the connection state. The matching Executed methods do not check again, so they depend on
 * CanExecute having returned true. Closing the main window saves the data source, clears bypass on
 * and disconnects each connected auditorium, and then destroys the data source.
 */
using System;
using System.Windows;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MA.UI;
using JSD100MALib.Model;
using Channel = JSD100MALib.Model.Channel;

namespace JSD100MA.Controllers
{
    internal class MainWindowController
    {
        /// <summary>
        /// Owner of every modal dialog opened here and parent of every file dialog; its Closed
        /// event starts the shutdown sequence.
        /// </summary>
        private readonly Window1 _mainWindow;
        /// <summary>
        /// Shared default view of all auditoriums; its current item is the selection that every
        /// command works on.
        /// </summary>
        private readonly ListCollectionView _auditoriumsView;
        /// <summary>
        /// Cached current item of _auditoriumsView. It is null when the view has no current item or
        /// that item is not an Auditorium.
        /// </summary>
        private Auditorium _auditorium;

        public MainWindowController(Window1 mainWindow)
        {
            _mainWindow = mainWindow;
            _mainWindow.Closed += OnMainWindowClosed;
            _auditoriumsView = JSDDataSource.Instance.Auditoriums.DefaultView;
            // The handler is attached before MoveCurrentToFirst so the move can fill _auditorium.
            // With an empty list the current item stays null, and every command that checks the
            // selection stays disabled.
            _auditoriumsView.CurrentChanged += OnAuditoriumChanged;
            _auditoriumsView.MoveCurrentToFirst();
        }

        private void OnAuditoriumChanged(object sender, EventArgs e)
        {
            // The "as" cast yields null rather than throwing when nothing, or something other than
            // an Auditorium, is current.
            _auditorium = _auditoriumsView.CurrentItem as Auditorium; 
        }

        private void OnMainWindowClosed(object sender, EventArgs e)
        {
            // A failed save is reported to the user but does not stop shutdown; the disconnect
            // loop and Destroy still run.
            try
            {
                JSDDataSource.Instance.Save();
            }
            catch (Exception exception)
            {
                // The resource string is used as a composite format string with the exception
                // message as argument 0.
                var message = string.Format(Resources.ErrorMsg_AnErrorOcurred, exception.Message);
                MessageBox.Show(message, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            foreach (var auditorium in JSDDataSource.Instance.Auditoriums)
            {
                // Only open connections are touched. Bypass is cleared while the link is still up,
                // before Disconnect is called.
                if (auditorium.Connection.Connected)
                {
                    auditorium.UnitControl.Bypass = false;
                    auditorium.Connection.Disconnect();
                }
            }

            // Destroy runs last, after the loop above has finished reading Auditoriums.
            JSDDataSource.Instance.Destroy();
        }

        /// <summary>
        /// False for no selection and for the overview entry, whose Id equals
        /// Auditorium.OverviewId. The format, mute, file and communication commands use this. Most
        /// commands further down only check for null.
        /// </summary>
        private bool ValidAuditoriumSelected
        {
            get { return _auditorium != null && _auditorium.Id != Auditorium.OverviewId; }
        }

        #region ChangeFormat Commands

        /// <summary>
        /// The ten ChangeFormat pairs map numbers 1–4 to FormatDig1–4, 5–6 to FormatUser1–2 and
        /// 7–10 to FormatAnalog1–4; each simply sets that format on the current config.
        /// </summary>
        public bool ChangeFormat1_CanExecute { get { return ValidAuditoriumSelected; } }
        
        /// <summary>
        /// Reads the current item of the config's Formats view, and yields null if that item is not
        /// a Format. No CanExecute guards it, so it needs a non-null _auditorium.
        /// </summary>
        public Format GetCurrentFormat()
        {
            return _auditorium.Config.Formats.CurrentItem as Format;
        }

        public void ChangeFormat1_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatDig1);
        }

        public bool ChangeFormat2_CanExecute { get { return ValidAuditoriumSelected; } }
        
        public void ChangeFormat2_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatDig2);
        }

        public bool ChangeFormat3_CanExecute { get { return ValidAuditoriumSelected; } }

        public void ChangeFormat3_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatDig3);
        }

        public bool ChangeFormat4_CanExecute { get { return ValidAuditoriumSelected; } }
        
        public void ChangeFormat4_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatDig4);
        }

        public bool ChangeFormat5_CanExecute { get { return ValidAuditoriumSelected; } }

        public void ChangeFormat5_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatUser1);
        }

        public bool ChangeFormat6_CanExecute { get { return ValidAuditoriumSelected; } }

        public void ChangeFormat6_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatUser2);
        }

        public bool ChangeFormat7_CanExecute { get { return ValidAuditoriumSelected; } }

        public void ChangeFormat7_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatAnalog1);
        }

        public bool ChangeFormat8_CanExecute { get { return ValidAuditoriumSelected; } }

        public void ChangeFormat8_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatAnalog2);
        }

        public bool ChangeFormat9_CanExecute { get { return ValidAuditoriumSelected; } }

        public void ChangeFormat9_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatAnalog3);
        }

        public bool ChangeFormat10_CanExecute { get { return ValidAuditoriumSelected; } }

        public void ChangeFormat10_Executed()
        {
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatAnalog4);
        }

        #endregion

        #region Mute

        public bool SystemMuteToggle_CanExecute { get { return ValidAuditoriumSelected; } }

        public void SystemMuteToggle_Executed()
        {
            _auditorium.UnitControl.SystemMuteToggle();
        }

        #endregion

        #region Open Manage Auditoriums

        /// <summary>
        /// No check is needed because opening the dialog does not use _auditorium. ShowDialog
        /// blocks until the user closes the window.
        /// </summary>
        public bool ManageAuditoriums_CanExecute { get { return true; } }

        public void ManageAuditoriums_Executed()
        {
            var manageAuditoriums = new ManageAuditoriums()
                                        {
                                            Owner = _mainWindow
                                        };

            manageAuditoriums.ShowDialog();
        }

        #endregion

        #region Open Manage Groups

        public bool ManageGroups_CanExecute { get { return true; } }

        public void ManageGroups_Executed()
        {
            var manageGroups = new ManageGroups()
                                        {
                                            Owner = _mainWindow
                                        };

            manageGroups.ShowDialog();
        }

        #endregion

        #region New

        public bool FileNew_CanExecute
        {
            get { return ValidAuditoriumSelected; }
        }

        public void FileNew_Executed()
        {
            var dlg = new CommonDialog
                          {
                              Filter = { new FilterEntry(Resources.JSD100MAFilter, Resources.JSDMAExt) },
                              DefaultExtension = Resources.JSDMAExt
                          };
            // The folder path is built by plain concatenation, so any path separator has to come
            // from the ConfigFolder resource.
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Resources.ConfigFolder;
            dlg.InitialDirectory = folder;
            var result = dlg.ShowSave(_mainWindow);
            // ShowSave returns false when the user cancels, and in that case nothing is created.
            if (result)
            {
                // Nothing is assigned or saved when Config.New returns null. Save writes the
                // auditorium's configuration, so the new one is handed to it first.
                var config = Config.New(dlg.FileName, _auditorium);
                if (config != null)
                {
                    config.AssignAuditorium(_auditorium);
                    _auditorium.Config = config;
                    // Device parameters are sent only over an open connection, and this happens
                    // before the file is written.
                    if (_auditorium.Connection.Connected)
                    {
                        _auditorium.SendDeviceParameters();
                    }
                    config.Save(dlg.FileName);
                }
            }
        }

        #endregion

        #region Open

        public bool FileOpen_CanExecute
        {
            get { return ValidAuditoriumSelected; }
        }

        public void FileOpen_Executed()
        {
            var dlg = new CommonDialog
                          {
                              Filter =
                                  {
                                      new FilterEntry(Resources.JSD100MAFilter, Resources.JSDMAExt),
                                      new FilterEntry(Resources.JsdMaCfgFilter, Resources.CFGExt)
                                  },
                              DefaultExtension = Resources.JSDMAExt
                          };
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Resources.ConfigFolder;
            dlg.InitialDirectory = folder;
            var result = dlg.ShowOpen(_mainWindow);
            if (result)
            {
                // The current format is captured before loading so the loaded config can be
                // switched to the same format. For example, if FormatAnalog2 was active, the
                // opened config also starts on FormatAnalog2.
                var format = _auditorium.Config.Formats.CurrentItem as Format;
                var config = Config.Load(dlg.FileName, _auditorium);
                // When Load returns null, the existing config and its format stay in place.
                if (config != null)
                {
                    config.SetCurrentFormat(format.FormatType);
                    _auditorium.Config = config;
                    if (_auditorium.Connection.Connected)
                    {
                        _auditorium.SendDeviceParameters();
                    }
                }
            }
        }

        #endregion
        
        #region Save

        public bool FileSave_CanExecute
        {
            get { return ValidAuditoriumSelected; }
        }

        /// <summary>
        /// Every call asks for a file name and then writes the current config to it; there is no
        /// remembered path.
        /// </summary>
        public void FileSave_Executed()
        {
            var dlg = new CommonDialog
                          {
                              Filter = { new FilterEntry(Resources.JSD100MAFilter, Resources.JSDMAExt) },
                              DefaultExtension = Resources.JSDMAExt
                          };
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Resources.ConfigFolder;
            dlg.InitialDirectory = folder;
            var result = dlg.ShowSave(_mainWindow);
            if (result)
            {
                _auditorium.Config.Save(dlg.FileName);
            }
        }

        #endregion

        #region Connect

        /// <summary>
        /// Connect and Connection Settings are enabled only while disconnected. Disconnect and Set
        /// Date/Time are enabled only while connected. So for one auditorium these two groups are
        /// never enabled together.
        /// </summary>
        public bool CommConnect_CanExecute
        {
            get
            {
                if (!ValidAuditoriumSelected)
                    return false;

                return !_auditorium.Connection.Connected;
            }
        }

        public void CommConnect_Executed() 
        {
            _auditorium.Connection.Connect();
        }

        #endregion

        #region Disconnect

        public bool CommDisconnect_CanExecute
        {
            get
            {
                if (!ValidAuditoriumSelected)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        /// <summary>
        /// Disconnecting goes through a dialog bound to the whole auditorium; Connection.Disconnect
        /// is not called from here.
        /// </summary>
        public void CommDisconnect_Executed()
        {
            var disconnectDialog = new DisconnectDialog
                                       {
                                           Owner = _mainWindow,
                                           DataContext = _auditorium
                                       };
            disconnectDialog.ShowDialog();
        }

        #endregion

        #region Connection Settings

        public bool CommSettings_CanExecute
        {
            get
            {
                if (!ValidAuditoriumSelected)
                    return false;

                return !_auditorium.Connection.Connected;
            }
        }

        public void CommSettings_Executed()
        {
            // The USB device list is refreshed before the settings dialog is shown for the
            // auditorium's connection.
            JSDDataSource.Instance.RefreshUsbDevices();

            var settings = new CommSettingsDialog
                {
                    Owner = _mainWindow,
                    DataContext = _auditorium.Connection
                };
            settings.ShowDialog();
        }

        #endregion

        #region Set Unit Date/Time

        public bool SetDateTime_CanExecute
        {
            get
            {
                if (!ValidAuditoriumSelected)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void SetDateTime_Executed()
        {
            // The unit's time and time zone are requested before the dialog bound to UnitControl
            // opens.
            _auditorium.UnitControl.GetUnitTime();
            _auditorium.UnitControl.GetUnitTimeZone();

            var setTime = new SetDateTimeDialog
                              {
                                  Owner = _mainWindow,
                                  DataContext = _auditorium.UnitControl
                              };
            setTime.ShowDialog();
        }

        #endregion

        #region Open Channel Config 

        /// <summary>
        /// Only a null selection disables this; the overview entry is accepted. The same null-only
        /// check is used by Adjust Headroom, Copy EQ, the library and crossover commands, Clear
        /// Auditorium Error, Clear and Cancel Unit Log, and Adorner Routing.
        /// </summary>
        public bool ChannelConfig_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        public void ChannelConfig_Executed()
        {
            var channelConfig = new ChannelConfigDialog(_auditorium)
                                    {
                                        Owner = _mainWindow
                                    };
            channelConfig.ShowDialog();
        }

        #endregion

        #region Open Adjust Headroom 

        public bool AdjustHeadroom_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        public void AdjustHeadroom_Executed()
        {
            var adjustHeadroom = new AdjustHeadroomDialog(_auditorium.Config)
                                     {
                                         Owner = _mainWindow
                                     };
            adjustHeadroom.ShowDialog();
        }

        #endregion

        #region Window Items

        #region Download Unit Settings

        /// <summary>
        /// Needs a selection and an open connection but, unlike ValidAuditoriumSelected, does not
        /// exclude the overview entry. This form is shared by the backup, calibration, AutoEQ,
        /// firmware, unit log, NTP and AES commands.
        /// </summary>
        public bool SaveUnitSettings_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void SaveUnitSettings_Executed()
        {
            _auditorium.Config.SaveUnitSettings(false, false);
        }

        #endregion

        #endregion

        #region Tools Commands

        #region Libary Commands


        #region Backup Unit SD Card

        public bool BackupSDCard_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void BackupSDCard_Executed()
        {
            _auditorium.Config.BackupToSDCard();
        }
        #endregion

        #region Flatten EQ

        public bool FlattenEQ_CanExecute
        {
            get
            {
                // NumChannels is no real channel, so every channel has a curve to flatten; the
                // current channel must be non-null or the ChannelId check throws.
                if (_auditorium == null || _auditorium.Config.Channels == null)
                    return false;

                var channel = _auditorium.Config.Channels.CurrentItem as Channel;

                return channel.ChannelId != Channel.Channels.NumChannels;
            }
        }

        public void FlattenEQ_Executed()
        {
            var message = Resources.PromptOverWritingEQSettings;

            var result = MessageBox.Show(message, Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            // Any answer other than Yes leaves the selected EQ unchanged.
            if (result == MessageBoxResult.Yes)
            {
                _auditorium.Config.SelectedEQ.ApplyPattern(EQ.EQPattern.PatternFlat);
            }
        }

        #endregion

        #region Open MIC Calibration Dialog

        public bool MicCalibration_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void MicCalibration_Executed()
        {
            // Switches to FormatDig4 before the calibration dialog opens, the same switch
            // AutoEQ_Executed makes.
            _auditorium.Config.SetCurrentFormat(Format.Formats.FormatDig4);

            var dlg = new MicrophoneCalDialog
                          {
                              Owner = _mainWindow, 
DataContext = _auditorium.UnitControl
                          };

            dlg.ShowDialog();
        }

        #endregion

        #region Microphone Library Open

        public bool MicLibraryOpen_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        public void MicLibraryOpen_Executed()
        {
            var dlg = new CommonDialog
                          {
                              Filter = { new FilterEntry(Resources.IniFileType, Resources.IniFileType) },
                              DefaultExtension = Resources.IniFileType
                          };
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Resources.MicLibraryFolder;
            dlg.InitialDirectory = folder;
            var result = dlg.ShowOpen(_mainWindow);

            if (result)
            {
                string filePath = null;
                
                filePath = dlg.FileName;

                // The microphone library is read only when the dialog returned a file name.
                if (filePath != null)
                {
                    _auditorium.UnitControl.AutoEQ.MicLibReadFile(filePath);
                }
            }
        }

        #endregion
        #endregion

        #region Copy EQ

        public bool CopyEQ_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        public void CopyEQ_Executed()
        {
            var dlg = new EqCopyDialog
                          {
                              Owner = _mainWindow,  
                              DataContext = _auditorium.Config
                          };

            dlg.ShowDialog();
        }

        #endregion

        #region Automatic Equalization

        public bool AutoEQ_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void AutoEQ_Executed()
        {
            // AutoEqRun is a nullable bool. false starts a run: the format is set and the dialog
            // is shown. true or null stops it by setting false. So the same command starts and
            // stops a run.
            switch (_auditorium.UnitControl.AutoEqRun)
            {
                case false:
                    //make sure we have the format that allows AEQ mode
                    _auditorium.Config.SetCurrentFormat(Format.Formats.FormatDig4);

                    var dlg = new AutoEqDialog
                                  {
                                      Owner = _mainWindow, 
                                      DataContext = _auditorium
                                  };
                    dlg.ShowDialog();
                    break;
                case true:
                case null:
                    _auditorium.UnitControl.AutoEqRun = false;
                    break;
            }
        }

        #endregion

        #region Open Curve File

        public bool OpenCurveFile_CanExecute
        {
            get
            {
                if (_auditorium == null || _auditorium.Config.Channels == null)
                    return false;

                var channel = _auditorium.Config.Channels.CurrentItem as Channel;

                // Response curves follow the same NumChannels exclusion as FlattenEQ.
                return channel.ChannelId != Channel.Channels.NumChannels;
            }
        }

        public void OpenCurveFile_Executed()
        {
            var dlg = new CommonDialog
                          {
                              Filter = { new FilterEntry(Resources.J100ResponseFilter, Resources.J100ResponseExt) },
                              DefaultExtension = Resources.J100ResponseExt
                          };
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Resources.EQCurveFolder;
            dlg.InitialDirectory = folder;
            var result = dlg.ShowOpen(_mainWindow);

            if (result)
            {
                // The chosen file path goes straight to UnitControl.RespCurveFile; cancelling does
                // nothing.
                _auditorium.UnitControl.RespCurveFile(dlg.FileName);
            }
        }

        #endregion
        #endregion

        #region Open Load Speaker Library  

        public bool SpeakerLibrary_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        public void SpeakerLibrary_Executed()
        {
            var speakerLib = new CrossoverLoadDialog
                                 {
                                     Owner = _mainWindow,
                                     DataContext = _auditorium.Config
                                 };

            speakerLib.ShowDialog();
        }

        #endregion

        #region Copy Crossover

        public bool CopyXover_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        public void CopyXover_Executed()
        {
            var dlg = new CrossoverCopyDialog
                          {
                              Owner = _mainWindow,
                              DataContext = _auditorium.Config
                          };

            dlg.ShowDialog();
        }

        #endregion

        public bool SWUpdateDownload_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void SWUpdateDownload_Executed()
        {
            // Starts the firmware load on the selected auditorium's Download object.
            _auditorium.Download.LoadFirmware();
        }

        #region Clear Auditorium Error

        public bool ClearAuditoriumError_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Clears the Problem flag on the selected auditorium only, but empties the whole system
        /// log. A message is then written so the log records that it was cleared.
        /// </summary>
        public void ClearAuditoriumError_Executed()
        {
            _auditorium.Problem = false;
            JSDDataSource.Instance.ClearSystemLog();
            JSDDataSource.Instance.LogSystemMessage(Resources.SystemLogClear);
        }

        #endregion

        #region Get Latest Unit Log

        public bool UnitLogGetLatest_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void UnitLogGetLatest_Executed()
        {
            _auditorium.UnitLog.DownloadLatest();
        }

        #endregion

        #region Get All Unit Log

        public bool UnitLogGetAll_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void UnitLogGetAll_Executed()
        {
            _auditorium.UnitLog.DownLoadAll();
        }

        #endregion

        #region Save Unit Log

        public bool UnitLogSave_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void UnitLogSave_Executed()
        {
            var dlg = new CommonDialog();
            // The log save dialog starts in the same folder as the configuration files.
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Resources.ConfigFolder;
            dlg.InitialDirectory = folder;
            dlg.Filter.Add(new FilterEntry(Resources.J100LogFilter, Resources.J100LogExt));
            dlg.DefaultExtension = Resources.J100LogExt;
            var result = dlg.ShowSave(_mainWindow);
            if (result)
            {
                _auditorium.UnitLog.SaveUnitLog(dlg.FileName);
            }
        }

        #endregion

        #region Clear Unit Log

        public bool UnitLogClear_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Clear and Cancel Unit Log need only a selection, not an open connection.
        /// </summary>
        public void UnitLogClear_Executed()
        {
            _auditorium.UnitLog.ClearUnitLog();
        }

        #endregion

        #region Cancel Unit Log

        public bool UnitLogCancel_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        public void UnitLogCancel_Executed()
        {
            _auditorium.UnitLog.CancelUnitLog();
        }

        #endregion

        #region Network Time Server

        public bool SetNtpAddress_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void SetNtpAddress_Executed()
        {
            _auditorium.Config.SetNtpAddress();
        }

        #endregion

        #region Sleep Timer

        #region Increment Sleep Time

        public bool SleepTimeIncrement_CanExecute
        {
            get 
            {
                if (_auditorium == null)
                    return false;

                // SleepTimerDisable is a nullable bool. The command is enabled only when it is
                // known, false and the link is open. Cases: null gives false, true gives false,
                // false while disconnected gives false, and false while connected gives true. The
                // other three sleep commands use the same test.
                var disable = _auditorium.SleepSettings.SleepTimerDisable;
                return disable != null && (!(bool) disable && _auditorium.Connection.Connected);
            }
        }

        public void SleepTimeIncrement_Executed()
        {
            // Each sleep command forwards straight to SleepSettings; the timeout arithmetic is not
            // done here.
            _auditorium.SleepSettings.IncrementSleepTimeout();
        }

        #endregion

        #region Decrement Sleep Time

        public bool SleepTimeDecrement_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                var disable = _auditorium.SleepSettings.SleepTimerDisable;
                return disable != null && (!(bool)disable && _auditorium.Connection.Connected);
            }
        }

        public void SleepTimeDecrement_Executed()
        {
            _auditorium.SleepSettings.DecrementSleepTimeout();
        }

        #endregion

        #region Set Sleep Timeout

        public bool SleepTimeoutSet_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                var disable = _auditorium.SleepSettings.SleepTimerDisable;
                return disable != null && (!(bool)disable && _auditorium.Connection.Connected);
            }
        }

        public void SleepTimeoutSet_Executed()
        {
            _auditorium.SleepSettings.SetSleepTimeout();
        }

        #endregion

        #region Set Sleep Timeout Max

        public bool SleepTimeoutSetMax_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                var disable = _auditorium.SleepSettings.SleepTimerDisable;
                return disable != null && (!(bool)disable && _auditorium.Connection.Connected);
            }
        }

        public void SleepTimeoutSetMax_Executed()
        {
            _auditorium.SleepSettings.SetMaxSleepTimeout();
        }

        #endregion
        
        #endregion

        #region AES Status

        public bool AESStatus_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return _auditorium.Connection.Connected;
            }
        }

        public void AESStatus_Executed()
        {
            // Asks UnitStatus for the AES status over the open connection.
            _auditorium.UnitStatus.GetAesStatus();
        }

        #endregion

        #region Adorner Routing

        public bool AdornerCommand_CanExecute
        {
            get
            {
                if (_auditorium == null)
                    return false;

                return true;
            }
        }

        public void AdornerCommand_Executed()
        {
            // Forwards to the auditorium, which handles the adorner command.
            _auditorium.AdornerCommand();
        }

        #endregion
    }
}
