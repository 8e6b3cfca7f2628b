using System.Windows.Input;

namespace JSD100MA
{
    /// <summary>
    ///  Application Commands
    /// </summary>
    public static class Commands
    {

        #region Structures
        /// <summary>
        /// the command to display the Manage Auditorium Screen
        /// </summary>
        public static readonly RoutedCommand ManageAuditoriums = new RoutedCommand();

		/// <summary>
		/// the command to display the Manage Groups Screen
		/// </summary>
		public static readonly RoutedCommand ManageGroups = new RoutedCommand();

		/// <summary>
        /// the command to create a new file
        /// </summary>
        public static readonly RoutedCommand FileNew = new RoutedCommand();

        /// <summary>
        /// the command to open a file
        /// </summary>
        public static readonly RoutedCommand FileOpen = new RoutedCommand();

        /// <summary>
        /// the command to save an open file
        /// </summary>
        public static readonly RoutedCommand FileSave = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F1
        /// </summary>
        public static readonly RoutedCommand ChangeFormat1 = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F2
        /// </summary>
        public static readonly RoutedCommand ChangeFormat2 = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F3
        /// </summary>
        public static readonly RoutedCommand ChangeFormat3 = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F4
        /// </summary>
        public static readonly RoutedCommand ChangeFormat4 = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F5
        /// </summary>
        public static readonly RoutedCommand ChangeFormat5 = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F6
        /// </summary>
        public static readonly RoutedCommand ChangeFormat6 = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F7
        /// </summary>
        public static readonly RoutedCommand ChangeFormat7 = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F8
        /// </summary>
        public static readonly RoutedCommand ChangeFormat8 = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F9
        /// </summary>
        public static readonly RoutedCommand ChangeFormat9 = new RoutedCommand();

        /// <summary>
        /// the command to toggle the format shortcut key F10
        /// </summary>
        public static readonly RoutedCommand ChangeFormat10 = new RoutedCommand();

        /// <summary>
        /// Like every field here, this is a RoutedCommand with no handler of its own. Executing it
        /// does nothing unless an element on the route has a CommandBinding for it.
        /// </summary>
        public static readonly RoutedCommand SystemMuteToggle = new RoutedCommand();

        /// <summary>
        /// the command to make tcp/ip connection to the server
        /// </summary>
        public static readonly RoutedCommand CommConnect = new RoutedCommand();

        /// <summary>
        /// the command to disconnect from the server
        /// </summary>
        public static readonly RoutedCommand CommDisconnect = new RoutedCommand();

        /// <summary>
        /// the command to settings
        /// </summary>
        public static readonly RoutedCommand CommSettings = new RoutedCommand();

        /// <summary>
        /// the command to the channel configuration dialog
        /// </summary>
        public static readonly RoutedCommand ChannelConfig = new RoutedCommand();

        /// <summary>
        /// the command to the adjust headroom dialog
        /// </summary>
        public static readonly RoutedCommand AdjustHeadroom = new RoutedCommand();
        #endregion Structures

        /// <summary>
        /// the command to save the unit settings
        /// </summary>
        public static readonly RoutedCommand SaveUnitSettings = new RoutedCommand();

        /// <summary>
        /// the command to back up sd card
        /// </summary>
        public static readonly RoutedCommand BackupSDCard = new RoutedCommand();
        /// <summary>
        /// the command to clear the auditorium error
        /// </summary>
        public static readonly RoutedCommand ClearAuditoriumError = new RoutedCommand();

        /// <summary>
        /// the command to pull the latest unit log
        /// </summary>
        public static readonly RoutedCommand UnitLogGetLatest = new RoutedCommand();

        /// <summary>
        /// the command to pull the latest and all remaining unit logs
        /// </summary>
        public static readonly RoutedCommand UnitLogGetAll = new RoutedCommand();

        /// <summary>
        /// the command to save a unit log
        /// </summary>
        public static readonly RoutedCommand UnitLogSave = new RoutedCommand();

        /// <summary>
        /// the command to clear the downloaded unit logs
        /// </summary>
        public static readonly RoutedCommand UnitLogClear = new RoutedCommand();

        /// <summary>
        /// the command to cancel getting logs
        /// </summary>
        public static readonly RoutedCommand UnitLogCancel = new RoutedCommand();

        /// <summary>
        /// Has no behaviour of its own. The action happens wherever a CommandBinding for this
        /// command is attached.
        /// </summary>
        public static readonly RoutedCommand SetDateTime = new RoutedCommand();

        /// <summary>
        /// Has no behaviour of its own. Only a CommandBinding on the route gives it an effect.
        /// </summary>
        public static readonly RoutedCommand SetNtpAddress = new RoutedCommand();

        /// <summary>
        /// The paired increment and decrement commands are separate instances, so each needs its
        /// own binding.
        /// </summary>
        public static readonly RoutedCommand SleepTimeIncrement = new RoutedCommand();

        public static readonly RoutedCommand SleepTimeDecrement = new RoutedCommand();

        /// <summary>
        /// SleepTimeoutSet and SleepTimeoutSetMax are distinct commands. Binding one does not
        /// enable the other.
        /// </summary>
        public static readonly RoutedCommand SleepTimeoutSet = new RoutedCommand();

        public static readonly RoutedCommand SleepTimeoutSetMax = new RoutedCommand();

        /// <summary>
        /// CanExecute stays false, and bound buttons stay disabled, until some element on the route
        /// binds this command.
        /// </summary>
        public static readonly RoutedCommand AESStatusGet = new RoutedCommand();

        /// <summary>
        /// the command to display the Mic Calibration Dialog
        /// </summary>
        public static readonly RoutedCommand MicCalibration = new RoutedCommand();

        /// <summary>
        /// the command to open the mic library
        /// </summary>
        public static readonly RoutedCommand MicLibraryOpen = new RoutedCommand();

        /// <summary>
        /// the command to save the mic library
        /// </summary>
        public static readonly RoutedCommand MicLibrarySave = new RoutedCommand();

        /// <summary>
        /// the command to manage the auto eq controls
        /// </summary>
        public static readonly RoutedCommand AutoEQ = new RoutedCommand();

        /// <summary>
        /// the command to run the auto eq
        /// </summary>
        public static readonly RoutedCommand AutoEqRun = new RoutedCommand();


        /// <summary>
        /// the command to manage the eq flatten and spread controls
        /// </summary>
        public static readonly RoutedCommand FlattenEQ = new RoutedCommand();

        /// <summary>
        /// the command to manage the eq copy panel controls
        /// </summary>
        public static readonly RoutedCommand CopyEQ = new RoutedCommand();

        /// <summary>
        /// the command to manage the eq copy treebtn
        /// and eq copy tool btn
        /// </summary>
        public static readonly RoutedCommand CopyEQTreeBtn = new RoutedCommand();


        /// <summary>
        /// the command to manage the eq open curve file
        /// </summary>
        public static readonly RoutedCommand OpenCurveFile = new RoutedCommand();

        /// <summary>
        /// the command to manage the speaker library controls
        /// </summary>
        public static readonly RoutedCommand SpeakerLibrary = new RoutedCommand();


        /// <summary>
        /// the command to manage copy xover control
        /// </summary>
        public static readonly RoutedCommand CopyXover = new RoutedCommand();
        /// <summary>
        /// Handles the button to download firmware in swupdate
        /// </summary>
        public static readonly RoutedCommand SWUpdateDownload = new RoutedCommand();

        /// <summary>
        /// Handles the config buttons for the adorners
        /// </summary>
        public static readonly RoutedCommand AdornerCommand = new RoutedCommand();
        
        /// <summary>
        /// the command to close a dialog
        /// </summary>
        public static readonly RoutedCommand CloseDialog = new RoutedCommand();
    }
}
