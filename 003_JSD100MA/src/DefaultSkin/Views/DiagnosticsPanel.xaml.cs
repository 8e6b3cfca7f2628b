using System.Windows;
using System.Windows.Controls;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for DiagnosticsPanel.xaml
    /// </summary>
    public partial class DiagnosticsPanel : UserControl
    {
        public DiagnosticsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sends the typed command to the unit and appends the command and its reply.
        /// </summary>
        private void OnSendBtn(object sender, RoutedEventArgs e)
        {
            Auditorium auditorium = DataContext as Auditorium;
            string resp = null;
            auditorium.Diagnostics.SendCommand(CommandText.Text, ref resp);
            ResponseText.AppendText(CommandText.Text + "\r\n" + resp);
            ResponseText.ScrollToEnd();
        }
    }
}
