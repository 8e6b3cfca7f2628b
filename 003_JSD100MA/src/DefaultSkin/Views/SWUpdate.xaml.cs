using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO.Ports;

using System.Timers;
using System.Text.RegularExpressions;
using System.Windows.Threading;

using JSD100MALib;
using JSD100MALib.Model;
using Microsoft.Win32;

namespace JSD100MA.DefaultSkin.Views {
    /// <summary>
    /// Interaction logic for SW update.xaml
    /// </summary>
    public partial class SWUpdate : UserControl {
        public SWUpdate() {
            InitializeComponent();
        }

        // filter out unwanted characters commonly used as delimiters
        private void Filter_TextChanged(object sender, TextChangedEventArgs e) {

            // if we don't do this the cursor will move to the end of the line, in this SW we can live
            // without blocking the key strokes
            TextBox myTb = (TextBox) sender;
            // The caret position is saved because replacing Text would move the caret to the end
            // of the line.
            int myCaret = myTb.SelectionStart;

            // Removes tab, pipe and slash. Inside a character class the pipe is literal, so
            // "a|b/c" becomes "abc". Assigning Text raises TextChanged again, but that second pass
            // removes nothing, so it goes no further.
            myTb.Text = Regex.Replace(myTb.Text, "[\t|/]", "");

            // set the cursor position back to where it was before the replace
            myTb.SelectionStart = myCaret;
        }


        /// <summary>
        /// Starts as "none", which matches no target, so the first list selection always disables
        /// the download button.
        /// </summary>
        private string _lastTargetDevice = "none";
        /// <summary>
        /// Maps the list index to the processor that gets the firmware, so the list order must stay
        /// pic, dsp1, dsp2.
        /// </summary>
        private void OnDeviceFirmwareSel(object sender, SelectionChangedEventArgs e) {
            Download dw = firmwareDownload.DataContext as Download;
            int index = DeviceFirmwareLst.SelectedIndex;

            // Any other index, including -1 for no selection, leaves TargetDevice and the button
            // states unchanged.
            switch( index ) {
                case 0:
                    dw.TargetDevice = "pic";
                    RestoreInstructions.Visibility = Visibility.Visible;
                    BrowseBtn.IsEnabled = true;
                    break;
                case 1:
                    dw.TargetDevice = "dsp1";
                    RestoreInstructions.Visibility = Visibility.Hidden;
                    BrowseBtn.IsEnabled = true;
                    break;
                case 2:
                    dw.TargetDevice = "dsp2";
                    RestoreInstructions.Visibility = Visibility.Hidden;
                    BrowseBtn.IsEnabled = true;
                    break;
    
            }
            // Changing to a different processor disables download, so a file loaded for one
            // processor is not sent to another. Picking the same one again keeps the current
            // state.
            if( String.Compare(dw.TargetDevice, this._lastTargetDevice) != 0 ) {
                this.DownloadBtn.IsEnabled = false;
            }
            this._lastTargetDevice = dw.TargetDevice;

        }

        /// <summary>
        /// Path of the last firmware file picked. It is null when no pick is pending.
        /// </summary>
        string _dlFile = null;
        private void OnBrowseBtn(object sender, RoutedEventArgs e) {
            // Cleared first so that a cancelled browse leaves no earlier path behind.
            _dlFile = null;
            Download dw = firmwareDownload.DataContext as Download;
            
            CommonDialog cd = new CommonDialog();

            cd.Filter.Add(new FilterEntry(Properties.Resources.JSD100DLFilter, Properties.Resources.JSD100DLExt));
            cd.DefaultExtension = Properties.Resources.JSD100DLExt;

            // Returns false when the user cancels the open dialog.
            if( cd.ShowOpen(Application.Current.MainWindow) ) {
                _dlFile = cd.FileName;
                this.DownFileName.Text = _dlFile;
                // Download is enabled only when the load succeeds and DownloadConnectionStatus
                // holds; otherwise it is disabled, even when an earlier file had enabled it.
                if( dw.Load(_dlFile) && dw.DownloadConnectionStatus ) {     // if dw.Load is not successful then keep the DownloadBtn disabled
                    this.DownloadBtn.IsEnabled = true;
                }
                else {
                    this.DownloadBtn.IsEnabled = false;
                }
            }
            else {
                // Cancelling disables download even when an earlier file had loaded.
                this.DownloadBtn.IsEnabled = false;
            }
        }

  

    }
}
