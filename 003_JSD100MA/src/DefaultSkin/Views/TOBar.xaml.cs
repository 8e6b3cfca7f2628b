using System.Windows;
using System.Windows.Controls;

namespace JSD100MA.DefaultSkin.Views
{
	/// <summary>
	/// Interaction logic for TOBar.xaml
	/// </summary>
	public partial class TOBar : UserControl
	{
		/// <summary>
		/// Holds only the XAML setup; the bar's behaviour lives in its markup.
		/// </summary>
		public TOBar()
		{
			this.InitializeComponent();
		}
	}
}
