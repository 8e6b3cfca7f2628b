/*
 * Window for loading and saving microphone calibration files through the UnitControl's AutoEQ.
 * Loaded takes the UnitControl from DataContext, so the open and save commands depend on it having
 * run. Each command shows a file dialog limited to the IniFileType resource, starting in the mic
 * library folder under the user's documents, and hands the chosen path to AutoEQ.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JSD100MA.DefaultSkin.Views;
using JSD100MALib.Model;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for MicrophoneCalDialog.xaml
    /// </summary>
    public partial class MicrophoneCalDialog : Window
    {
        UnitControl _UnitControl;

        public MicrophoneCalDialog()
        {
            this.InitializeComponent();
        }

        private void MicrophoneCalDialog_Loaded(object sender, RoutedEventArgs e)
        {
            _UnitControl = this.DataContext as UnitControl;
        }

        private void MicLibraryOpen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // In a command binding handler, sender is the element that owns the binding. It must
            // be this window, since its Owner parents the file dialog.
            MicrophoneCalDialog This = sender as MicrophoneCalDialog;
            CommonDialog dlg = new CommonDialog();
            dlg.Filter.Add(new FilterEntry(Properties.Resources.IniFileType, Properties.Resources.IniFileType));
            dlg.DefaultExtension = Properties.Resources.IniFileType;
            // The folder resource is appended directly, so it must supply its own leading path
            // separator.
            dlg.InitialDirectory = Environment.GetFolderPath(
                Environment.SpecialFolder.Personal) + Properties.Resources.MicLibraryFolder;
            if (dlg.ShowOpen(This.Owner))
            {
                String filename = null;

                filename = dlg.FileName;

                if (filename != null)
                {
                    // Reached only when ShowOpen reports success and a file name was chosen.
                    _UnitControl.AutoEQ.MicLibReadFile(filename);
                }
            }
        }

        private void MicLibrarySave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MicrophoneCalDialog This = sender as MicrophoneCalDialog;
            CommonDialog dlg = new CommonDialog();
            dlg.Filter.Add(new FilterEntry(Properties.Resources.IniFileType, Properties.Resources.IniFileType));
            dlg.DefaultExtension = Properties.Resources.IniFileType;
            dlg.InitialDirectory = Environment.GetFolderPath(
                Environment.SpecialFolder.Personal) + Properties.Resources.MicLibraryFolder;
            if (dlg.ShowSave(This.Owner))
            {
                String filename = null;

                filename = dlg.FileName;

                if (filename != null)
                {
                    _UnitControl.AutoEQ.WriteMicCalFile(filename);
                }
            }
        }

        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
