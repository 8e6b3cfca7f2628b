using System.Windows;
using System.Windows.Input;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for CommSettingsDialog.xaml
    /// </summary>
    public partial class CommSettingsDialog : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CommSettingsDialog()
        {
            // Builds the visual tree from the XAML. Named elements and the CloseDialog binding do
            // not exist until this has run.
            this.InitializeComponent();
        }

        /// <summary>
        /// called when the user requests the dialog to close
        /// </summary>
        /// <param name="sender">the sender of the command</param>
        /// <param name="e">the event data</param>
        void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Runs for the CloseDialog routed command. Closing also ends a ShowDialog call that is
            // waiting on this window.
            this.Close();
        }
    }
}
