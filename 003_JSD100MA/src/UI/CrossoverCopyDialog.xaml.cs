using System.Windows;
using System.Windows.Input;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for CrossoverCopyDialog.xaml
    /// </summary>
    public partial class CrossoverCopyDialog : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CrossoverCopyDialog()
        {
            // Builds the visual tree from the XAML, including the CloseDialog binding.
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
