using System.Windows;
using System.Windows.Controls;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for Logging.xaml
    /// </summary>
    public partial class Logging : UserControl
    {
        /// <summary>
        /// Holds only the XAML setup; the log view is defined by its markup.
        /// </summary>
        public Logging()
        {
            this.InitializeComponent();
        }
    }
}
