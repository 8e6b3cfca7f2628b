/*
 * Dialog window whose content comes from its XAML. The code-behind only loads that markup and
 * closes the window when its close command runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSD100MALib.Model;

namespace JSD100MA.UI
{
    /// <summary>
    /// Interaction logic for ManageAuditoriums.xaml
    /// </summary>
    public partial class ManageAuditoriums : Window
    {
        public ManageAuditoriums()
        {
            InitializeComponent();
        }

        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
