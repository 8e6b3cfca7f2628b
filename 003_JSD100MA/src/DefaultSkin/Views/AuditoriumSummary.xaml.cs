using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using JSD100MALib;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// The view that controls the Auditorium Summary
    /// </summary>
    public partial class AuditoriumSummary : UserControl
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public AuditoriumSummary()
        {
            // Builds the visual tree from the XAML. Everything the view shows comes from its XAML
            // and bindings.
            this.InitializeComponent();
        }
    }
}
