/*
 * Dialog window whose content is defined in its XAML. The code-behind just loads that markup and
 * closes the window when the close command executes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSD100MALib.Model;
using System.Windows.Controls.Primitives;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for ManageGroups.xaml
    /// </summary>
    public partial class ManageGroups : Window
    {
        public ManageGroups()
        {
            InitializeComponent();
        }

        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
