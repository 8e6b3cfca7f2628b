/*
 * Hosts the main WPF window and hands each command handled here to one MainWindowController, which
 * the constructor builds with a reference to the window itself. Each command has a pair of
 * handlers. The CanExecute handler copies a boolean member of the controller into the routed
 * event's CanExecute flag. The Executed handler calls the controller method with the same stem,
 * with no arguments and dropping sender and event data. The window keeps no state of its own
 * beyond that controller, so when a command is enabled and what it does are decided there. The
 * only local logic caps the window size to the screen's work area once the window has loaded.
 */
using System.Windows;
using System.Windows.Input;

using System.Windows.Threading;

using JSD100MA.Controllers;


namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>

    public partial class Window1 : Window
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced, before any command event can reach
        /// the window; every handler below reads it.
        /// </summary>
        private readonly MainWindowController _controller;

        /// <summary>
        /// Builds the window's visual content, then attaches the single controller that serves it
        /// for the window's whole life.
        /// </summary>
        public Window1()
        {
            // Loads the markup first, so the window's content already exists when the controller
            // is handed this window. Swapping the two lines would give the controller a window
            // whose elements are not built yet.
            InitializeComponent();
            // The controller gets the window instance itself. In the other direction, the window
            // only talks to the controller through the handler pairs below.
            _controller = new MainWindowController(this);
        }

        #region windowhandlers
        
        /// <summary>
        /// Runs when the window is first laid out and shown. SystemParameters.WorkArea is the
        /// primary screen's desktop area minus the taskbar, in device-independent units. The limits
        /// are read only at this point.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set the max width and height to be the working area, minus a little width for the border
            MaxWidth = SystemParameters.WorkArea.Width - 2;
            // For example, a work area of 1920 by 1040 gives MaxWidth 1918 and MaxHeight 1040, so
            // resizing cannot push the window over the taskbar. Height gets no border allowance,
            // unlike width.
            MaxHeight = SystemParameters.WorkArea.Height;
            
        }
        #endregion
        #region menufilecommand

        #region ManageAuditoriums

        /// <summary>
        /// WPF calls this on each command requery, such as after focus or input changes, so the
        /// controller member is read often and needs to stay cheap. Its value enables or greys out
        /// whatever is bound to the command.
        /// </summary>
        private void ManageAuditoriums_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The member is read without parentheses, so on the controller it is a boolean value
            // rather than a method call.
            e.CanExecute = _controller.ManageAuditoriums_CanExecute;
        }

        /// <summary>
        /// Menu items and buttons bound to the command are disabled while the matching CanExecute
        /// reports false. A direct Execute call on the routed command still reaches this handler
        /// without that check.
        /// </summary>
        private void ManageAuditoriums_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ManageAuditoriums_Executed();
        }
        #endregion
        #region ManageSpeakerGroups

        /// <summary>
        /// Same forwarding shape as the auditorium pair. The event arguments carry the command
        /// parameter, but it is not passed on, so a parameter set on the bound control has no
        /// effect here.
        /// </summary>
        private void ManageGroups_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ManageGroups_CanExecute;
        }

        private void ManageGroups_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ManageGroups_Executed();
        }
        #endregion
        #region FileNew

        /// <summary>
        /// The window never inspects document data. Whether New, Open and Save are enabled depends
        /// only on the three controller flags read in these pairs.
        /// </summary>
        private void FileNew_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.FileNew_CanExecute;
        }

        private void FileNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.FileNew_Executed();
        }
        #endregion
        #region FileOpen

        private void FileOpen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.FileOpen_CanExecute;
        }

        private void FileOpen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.FileOpen_Executed();
        }
        #endregion
        #region FileSave

        /// <summary>
        /// Save has its own gate, separate from New and Open, so the controller can offer saving
        /// independently of the other file commands.
        /// </summary>
        private void FileSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.FileSave_CanExecute;
        }

        private void FileSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.FileSave_Executed();
        }
        #endregion
        #endregion
        #region menudocformatcommand

        #region ManageFormat1

        /// <summary>
        /// The ten numbered format pairs are identical except for the number in the member names.
        /// ChangeFormat3 handlers, for example, reach only the ChangeFormat3 members on the
        /// controller. Adding a format therefore means adding both handlers here and both members
        /// on the controller.
        /// </summary>
        private void ChangeFormat1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat1_CanExecute;
        }

        private void ChangeFormat1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat1_Executed();
        }
        #endregion
        #region ManageFormat2

        private void ChangeFormat2_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat2_CanExecute;
        }

        private void ChangeFormat2_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat2_Executed();
        }
        #endregion
        #region ManageFormat3

        private void ChangeFormat3_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat3_CanExecute;
        }

        private void ChangeFormat3_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat3_Executed();
        }
        #endregion
        #region ManageFormat4

        private void ChangeFormat4_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat4_CanExecute;
        }

        private void ChangeFormat4_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat4_Executed();
        }
        #endregion
        #region ManageFormat5

        private void ChangeFormat5_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat5_CanExecute;
        }

        private void ChangeFormat5_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat5_Executed();
        }
        #endregion
        #region ManageFormat6

        private void ChangeFormat6_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat6_CanExecute;
        }

        private void ChangeFormat6_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat6_Executed();
        }
        #endregion
        #region ManageFormat7

        private void ChangeFormat7_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat7_CanExecute;
        }

        private void ChangeFormat7_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat7_Executed();
        }
        #endregion
        #region ManageFormat8

        private void ChangeFormat8_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat8_CanExecute;
        }

        private void ChangeFormat8_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat8_Executed();
        }
        #endregion
        #region ManageFormat9

        private void ChangeFormat9_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat9_CanExecute;
        }

        private void ChangeFormat9_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat9_Executed();
        }
        #endregion
        #region ManageFormat10

        /// <summary>
        /// Format 10 closes the run; the numbered pairs go from 1 to 10 with no gaps.
        /// </summary>
        private void ChangeFormat10_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChangeFormat10_CanExecute;
        }

        private void ChangeFormat10_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChangeFormat10_Executed();
        }
        #endregion
        #region MuteToggle

        /// <summary>
        /// Executed passes no argument, so the controller is never told a desired on or off value.
        /// Each invocation leaves the resulting state entirely to the controller.
        /// </summary>
        private void SystemMuteToggle_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SystemMuteToggle_CanExecute;
        }

        private void SystemMuteToggle_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SystemMuteToggle_Executed();
        }
        #endregion
        #endregion
        #region operationconnectupdatechangecommands

        #region CommConnect

        /// <summary>
        /// Connect and Disconnect are gated by two separate controller flags. The window does not
        /// tie them together, so whether both can be enabled at once depends only on the
        /// controller.
        /// </summary>
        private void CommConnect_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.CommConnect_CanExecute;
        }

        private void CommConnect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.CommConnect_Executed();
        }
        #endregion
        #region CommDisconnect

        private void CommDisconnect_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.CommDisconnect_CanExecute;
        }

        private void CommDisconnect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.CommDisconnect_Executed();
        }
        #endregion
        #region CommSettings

        /// <summary>
        /// Connection settings have their own flag, independent of the connect and disconnect state
        /// read above.
        /// </summary>
        private void CommSettings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.CommSettings_CanExecute;
        }

        private void CommSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.CommSettings_Executed();
        }
        #endregion
        #region ChannelConfig

        /// <summary>
        /// From here the operation commands follow the same pairing. None of them hands a channel,
        /// level or file choice through the event; any such value comes from the controller.
        /// </summary>
        private void ChannelConfig_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ChannelConfig_CanExecute;
        }

        private void ChannelConfig_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ChannelConfig_Executed();
        }
        #endregion
        #region AdjustHeadroom

        private void AdjustHeadroom_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.AdjustHeadroom_CanExecute;
        }

        private void AdjustHeadroom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.AdjustHeadroom_Executed();
        }
        #endregion
        #region SaveUnitSettings

        private void SaveUnitSettings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SaveUnitSettings_CanExecute;
        }

        private void SaveUnitSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SaveUnitSettings_Executed();
        }
        #endregion
        #region BackupSDCard

        private void BackupSDCard_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.BackupSDCard_CanExecute;
        }

        private void BackupSDCard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.BackupSDCard_Executed();
        }
        #endregion
        #region clearauditoriumerror

        /// <summary>
        /// Clearing the auditorium error is gated like the rest, so the flag decides when the
        /// command is offered.
        /// </summary>
        private void ClearAuditoriumError_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.ClearAuditoriumError_CanExecute;
        }

        private void ClearAuditoriumError_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.ClearAuditoriumError_Executed();
        }
        #endregion
        #region UnitLog

        /// <summary>
        /// Five unit-log commands share this region, each with its own gate. Cancel has a separate
        /// flag, so the controller alone decides whether it is available alongside GetLatest or
        /// GetAll.
        /// </summary>
        private void UnitLogGetLatest_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.UnitLogGetLatest_CanExecute;
        }

        private void UnitLogGetLatest_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.UnitLogGetLatest_Executed();
        }

        private void UnitLogGetAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.UnitLogGetAll_CanExecute;
        }

        private void UnitLogGetAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.UnitLogGetAll_Executed();
        }

        /// <summary>
        /// Save and Clear of the log are forwarded in the same way. Any log content they work on is
        /// held by the controller, not by this window.
        /// </summary>
        private void UnitLogSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.UnitLogSave_CanExecute;
        }

        private void UnitLogSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.UnitLogSave_Executed();
        }

        private void UnitLogClear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.UnitLogClear_CanExecute;
        }

        private void UnitLogClear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.UnitLogClear_Executed();
        }

        private void UnitLogCancel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.UnitLogCancel_CanExecute;
        }

        private void UnitLogCancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.UnitLogCancel_Executed();
        }
        #endregion
        #endregion
        #region systemconfigurationcommands

        #region SetDateTime

        /// <summary>
        /// No date, time or address value travels through these handlers. Whatever the controller
        /// applies comes from its own state.
        /// </summary>
        private void SetDateTime_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SetDateTime_CanExecute;
        }

        private void SetDateTime_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SetDateTime_Executed();
        }
        #endregion
        #region SetNtpAddress

        private void SetNtpAddress_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SetNtpAddress_CanExecute;
        }

        private void SetNtpAddress_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SetNtpAddress_Executed();
        }
        #endregion
        #region SleepTimeIncrement

        /// <summary>
        /// Increment and decrement each call the controller once per invocation with no step
        /// argument. A repeated shortcut or button press therefore reaches the controller once each
        /// time, and the step size is decided there.
        /// </summary>
        private void SleepTimeIncrement_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SleepTimeIncrement_CanExecute;
        }

        private void SleepTimeIncrement_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SleepTimeIncrement_Executed();
        }
        #endregion
        #region SleepTimeDecrement

        private void SleepTimeDecrement_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SleepTimeDecrement_CanExecute;
        }

        private void SleepTimeDecrement_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SleepTimeDecrement_Executed();
        }
        #endregion
        #region SleepTimeoutSet
        /// <summary>
        /// Set and SetMax have separate gates and separate controller calls. The maximum is not
        /// computed here.
        /// </summary>
        private void SleepTimeoutSet_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SleepTimeoutSet_CanExecute;
        }

        private void SleepTimeoutSet_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SleepTimeoutSet_Executed();
        }
        #endregion
        #region SleepTimeoutSetMax

        private void SleepTimeoutSetMax_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SleepTimeoutSetMax_CanExecute;
        }

        private void SleepTimeoutSetMax_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SleepTimeoutSetMax_Executed();
        }
        #endregion

        #region AESStatus

        /// <summary>
        /// AESStatus is named as it stands on the controller; the pair forwards to those members
        /// unchanged.
        /// </summary>
        private void AESStatus_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.AESStatus_CanExecute;
        }

        private void AESStatus_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.AESStatus_Executed();
        }
        #endregion

        #endregion
        #region eqcalcontrolcommands

        #region flattenEQ
        /// <summary>
        /// The EQ and calibration commands start here, each gated by its own controller flag.
        /// </summary>
        private void FlattenEQ_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.FlattenEQ_CanExecute;
        }

        private void FlattenEQ_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.FlattenEQ_Executed();
        }
        #endregion
        #region OpenCurveFile
        private void OpenCurveFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.OpenCurveFile_CanExecute;
        }

        private void OpenCurveFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.OpenCurveFile_Executed();
        }
        #endregion
        #region MicCalibration

        private void MicCalibration_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.MicCalibration_CanExecute;
        }

        private void MicCalibration_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.MicCalibration_Executed();
        }
        #endregion
        #region setmiccalibrationfolder

        /// <summary>
        /// The region is labelled for a calibration folder, while the handlers and controller
        /// members use MicLibraryOpen. Both handlers forward to the MicLibraryOpen members.
        /// </summary>
        private void MicLibraryOpen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.MicLibraryOpen_CanExecute;
        }

        private void MicLibraryOpen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.MicLibraryOpen_Executed();
        }
        #endregion
        #region CopyEQ

        /// <summary>
        /// No source or target channel is carried by the event, so which EQ is copied, and where
        /// to, is decided by the controller.
        /// </summary>
        private void CopyEQ_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.CopyEQ_CanExecute;
        }

        private void CopyEQ_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.CopyEQ_Executed();
        }
        #endregion
        #region AutoEQ

        private void AutoEQ_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.AutoEQ_CanExecute;
        }

        private void AutoEQ_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.AutoEQ_Executed();
        }
        #endregion
        #region SpeakerLibrary

        private void SpeakerLibrary_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SpeakerLibrary_CanExecute;
        }

        private void SpeakerLibrary_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SpeakerLibrary_Executed();
        }
        #endregion
        #region CopyXover

        /// <summary>
        /// Crossover copying works the same way as CopyEQ, with its own flag and its own controller
        /// call.
        /// </summary>
        private void CopyXover_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.CopyXover_CanExecute;
        }

        private void CopyXover_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.CopyXover_Executed();
        }
        #endregion
        #endregion
        #region MenuUpdateAndHelp

        #region SWUpdateDownload
        /// <summary>
        /// Download is gated separately, so the controller can withhold it without affecting any
        /// other command.
        /// </summary>
        private void SWUpdateDownload_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.SWUpdateDownload_CanExecute;
        }

        private void SWUpdateDownload_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.SWUpdateDownload_Executed();
        }
        #endregion

        #region update and help
        /// <summary>
        /// AdornerCommand is named as it stands in the controller; this pair only forwards to it
        /// like the others.
        /// </summary>
        private void AdornerCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _controller.AdornerCommand_CanExecute;
        }

        private void AdornerCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _controller.AdornerCommand_Executed();
        }
        #endregion
        #endregion
    }
}
