namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for ComponentInfoPanel.xaml
    /// </summary>
    public partial class ComponentInfoPanel
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; named elements are null before it runs.
        /// </summary>
        public ComponentInfoPanel()
        {
            InitializeComponent();
        }
    }
}
