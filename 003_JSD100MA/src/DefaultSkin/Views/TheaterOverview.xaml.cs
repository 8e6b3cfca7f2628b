using System.Windows;
using System.Windows.Controls;

namespace JSD100MA.DefaultSkin.Views
{
	/// <summary>
	/// Interaction logic for TheaterOverview.xaml
	/// </summary>
	public partial class TheaterOverview : UserControl
	{
		/// <summary>
		/// Holds only the XAML setup; the overview is defined by its markup.
		/// </summary>
		public TheaterOverview()
		{
			this.InitializeComponent();
        }
    }
}
