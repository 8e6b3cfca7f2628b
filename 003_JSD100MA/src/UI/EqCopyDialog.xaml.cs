using System.Windows;
using System.Windows.Input;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for EqCopyDialog.xaml
    /// </summary>
    public partial class EqCopyDialog : Window
    {
        /// <summary>
        /// Constructor; the caller sets the Config as DataContext.
        /// </summary>
        public EqCopyDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// called when the user requests the dialog to close
        /// </summary>
        void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
    }
}
