using System.Windows;
using System.Windows.Input;
using JSD100MALib.Model;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for AdjustHeadroomDialog.xaml
    /// </summary>
    public partial class AdjustHeadroomDialog : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="config">the configuration whose headroom is adjusted</param>
        public AdjustHeadroomDialog(Config config)
        {
            this.InitializeComponent();
            this.DataContext = config;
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
