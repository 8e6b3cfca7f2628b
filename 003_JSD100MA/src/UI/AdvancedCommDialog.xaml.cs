using System.Windows;
using System.Windows.Input;
using JSD100MALib.Model;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for AdvancedCommDialog.xaml: the timeouts and poll intervals of one
    /// network, USB or serial device.
    /// </summary>
    public partial class AdvancedCommDialog : Window
    {
        public AdvancedCommDialog(NetDevice device)
        {
            this.InitializeComponent();
            this.DataContext = device;
        }

        public AdvancedCommDialog(UsbDevice device)
        {
            this.InitializeComponent();
            this.DataContext = device;
        }

        public AdvancedCommDialog(SerialDevice device)
        {
            this.InitializeComponent();
            this.DataContext = device;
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
