using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSD100MA.DefaultSkin.Adoners;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for UnitMainView.xaml
    /// </summary>
    public partial class UnitMainView
    {
        /// <summary>
        /// The enum order must match the order of the TabItems, because selection is compared by
        /// index.
        /// </summary>
        public enum UnitViewTabs { Summary, Formats, Equalizer, Ouputs1_4, Ouputs5_10, Outputs11_16, Crossovers, Global, Logging, SoftwareUpdate, Diagnostics };
        private StatusMessageAdorner _messageAdorner;
        private AuditoriumAdorner _aditoriumAdorner;
        private int selectedTab = -1;

        public UnitMainView()
        {
            InitializeComponent();
        }

        private void UnitMainView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The adorners are created once, on the first DataContext change, since the adorner
            // layer exists by then; later changes only rebind their data context.
            if (_messageAdorner == null)
            {
                _messageAdorner = new StatusMessageAdorner(this);
                var adornerLayer = AdornerLayer.GetAdornerLayer(this);
                adornerLayer.Add(_messageAdorner);
            }

            if (_aditoriumAdorner == null)
            {
                _aditoriumAdorner = new AuditoriumAdorner(this);
                var adornerLayer = AdornerLayer.GetAdornerLayer(this);
                adornerLayer.Add(_aditoriumAdorner);
            }

            _aditoriumAdorner.DataContext = e.NewValue;
            _messageAdorner.DataContext = e.NewValue;
        }

        private void UnitTabViewSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            selectedTab = UnitTabView.SelectedIndex;

            // The control panel is hidden on the Equalizer, Crossovers and Global tabs and shown
            // on every other tab.
            if (selectedTab == (int)UnitViewTabs.Equalizer || selectedTab == (int)UnitViewTabs.Crossovers
                || selectedTab == (int)UnitViewTabs.Global)
            {
                cpPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                cpPanel.Visibility = Visibility.Visible;
            }
        }
    }
}
