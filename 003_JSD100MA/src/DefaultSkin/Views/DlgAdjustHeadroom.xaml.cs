/*
 * A user control with no code of its own beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
    public partial class DlgAdjustHeadroom : UserControl
    {
        public DlgAdjustHeadroom()
        {
            this.InitializeComponent();
        }
    }
}
