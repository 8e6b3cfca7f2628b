/*
 * Badge control whose code only loads its XAML layout and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JSD100MALib;
using JSD100MALib.Model;
namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for JSDBadge.xaml
    /// </summary>
    public partial class JSDBadge : UserControl
    {
        public JSDBadge()
        {
            InitializeComponent();
        }
    }
}
