/*
 * Offers three choices for the Auditorium in the DataContext. Yes saves the unit settings, and
 * when the SD checkbox (ticked on load) is set it first backs up to the SD card and waits for the
 * backup. No turns bypass and status polling off and disconnects without saving. The third button
 * only closes the dialog.
 */
using JSD100MA.UI;
using JSD100MALib.Model;
using System.Windows;
using System.Windows.Controls;
using JSD100MA.Properties;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for DlgDisconnect.xaml
    /// </summary>
    public partial class DlgDisconnect : UserControl
    {
        public DlgDisconnect()
        {
            InitializeComponent();
        }

        private void DlgDisconnect_Loaded(object sender, RoutedEventArgs e)
        {
            SaveToSD_CheckBox.IsChecked = true;
        }

        private void yes_Click(object sender, RoutedEventArgs e)
        {
            Auditorium auditorium = this.DataContext as Auditorium;

            // The order here is backup, wait, then save. The second SaveUnitSettings argument is
            // true only on this path.
            if (SaveToSD_CheckBox.IsChecked == true)
            {
                auditorium.Config.BackupToSDCard();
                auditorium.Config.BackupWaitToComplete();
                auditorium.Config.SaveUnitSettings(true, true);
            }
            else
                auditorium.Config.SaveUnitSettings(true, false);

            Commands.CloseDialog.Execute(null, this);
        }

        private void no_Click(object sender, RoutedEventArgs e)
        {
            Auditorium auditorium = this.DataContext as Auditorium;
            auditorium.UnitControl.Bypass = false;
            auditorium.Connection.PollStatus = false;
            auditorium.Connection.Disconnect();
            Commands.CloseDialog.Execute(null, this);
        }

        private void remain_Click(object sender, RoutedEventArgs e)
        {
            Commands.CloseDialog.Execute(null, this);
        }
    }
}
