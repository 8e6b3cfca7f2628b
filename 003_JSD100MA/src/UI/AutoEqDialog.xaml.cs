using System.Windows;
using System.Windows.Input;
using JSD100MALib.Model;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for AutoEqDialog.xaml
    /// </summary>
    public partial class AutoEqDialog : Window
    {
        /// <summary>
        /// Constructor; the caller sets the Auditorium as DataContext.
        /// </summary>
        public AutoEqDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The view's run button raises AutoEqRun, which starts or stops the unit's Auto EQ.
        /// </summary>
        void AutoEqRun_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Auditorium auditorium = this.DataContext as Auditorium;
            auditorium.UnitControl.RunAutoEQ();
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
