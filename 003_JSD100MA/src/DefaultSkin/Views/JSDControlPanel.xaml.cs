/*
 * User control whose content is defined entirely in its XAML; the constructor only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
    public partial class JSDControlPanel : UserControl
    {
        public JSDControlPanel()
        {
            InitializeComponent();
        }
    }
}
