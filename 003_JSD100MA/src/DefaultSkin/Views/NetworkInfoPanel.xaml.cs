namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for NetworkInfoPanel.xaml
    /// </summary>
    public partial class NetworkInfoPanel
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; named elements are null before it runs.
        /// </summary>
        public NetworkInfoPanel()
        {
            InitializeComponent();
        }
    }
}
