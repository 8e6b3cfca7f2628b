/*
 * Modal dialog that MainWindowController opens, bound to UnitControl; its only code closes the
 * window when its close command runs.
 */
using System.Windows;
using System.Windows.Input;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for SetDateTimeDialog.xaml
    /// </summary>
    public partial class SetDateTimeDialog
    {
        public SetDateTimeDialog()
        {
            InitializeComponent();
        }
        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
