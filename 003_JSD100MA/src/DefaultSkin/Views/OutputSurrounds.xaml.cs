/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

using JSD100MALib;

namespace JSD100MA.DefaultSkin.Views
{
    public partial class OutputSurrounds : UserControl
    {
        public OutputSurrounds()
        {
            // Builds the control's visual tree from its XAML; named elements stay null until this
            // runs.
            this.InitializeComponent();
        }
    }
}
