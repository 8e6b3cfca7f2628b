using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace JSD100MA.UI
{
    public partial class DisconnectDialog : Window
    {
        public DisconnectDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when the user wants to close a "Dialog"
        /// </summary>
        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
