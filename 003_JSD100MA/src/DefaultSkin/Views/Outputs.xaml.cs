/*
 * Code-behind for the Outputs view; the constructor only loads the view's markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for Outputs.xaml
    /// </summary>
    public partial class Outputs : UserControl
    {
        public Outputs()
        {
            this.InitializeComponent();
        }
    }
}
