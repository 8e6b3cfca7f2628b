/*
 * Main per-unit view. It puts a status message adorner and an auditorium adorner over itself, and
 * hides the panel cpPanel on some tabs. The adorners can only be added once an adorner layer
 * exists, so DataContext changes before loading are replayed from Loaded. Each later DataContext
 * change passes the new value to both adorners.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSD100MA.DefaultSkin.Adorners;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for UnitMainView.xaml
    /// </summary>
    public partial class UnitMainView
    {
        /// <summary>
        /// The order must match the tab order, because the values are compared with the
        /// TabControl's SelectedIndex.
        /// </summary>
        public enum UnitViewTabs { Summary, Formats, Equalizer, Ouputs1_4, Ouputs5_10, Outputs11_16, Crossovers, Global, Logging, SoftwareUpdate, Diagnostics };
        private StatusMessageAdorner _messageAdorner;
        private AuditoriumAdorner _auditoriumAdorner;
        /// <summary>
        /// -1 matches SelectedIndex when no tab is selected.
        /// </summary>
        private int selectedTab = -1;

        public UnitMainView()
        {
            InitializeComponent();
        }

        private void UnitMainView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The adorner layer exists only from the window's first layout, so a change before
            // then is left to UnitMainView_Loaded. The adorners are created once; later changes
            // only rebind their data context.
            var adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (_messageAdorner == null)
            {
                if (adornerLayer == null)
                    return;
                _messageAdorner = new StatusMessageAdorner(this);
                adornerLayer.Add(_messageAdorner);
            }

            if (_auditoriumAdorner == null)
            {
                // Both adorners are created in the same pass, so the layer check made for the
                // message adorner also covers this one.
                _auditoriumAdorner = new AuditoriumAdorner(this);
                adornerLayer.Add(_auditoriumAdorner);
            }

            _auditoriumAdorner.DataContext = e.NewValue;
            _messageAdorner.DataContext = e.NewValue;
        }

        private void UnitMainView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only NewValue is read by the handler, so null is passed as the old value.
            if (DataContext != null)
                UnitMainView_DataContextChanged(this, new DependencyPropertyChangedEventArgs(DataContextProperty, null, DataContext));
        }

        private void UnitTabViewSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            selectedTab = UnitTabView.SelectedIndex;

            // cpPanel is collapsed on the Equalizer, Crossovers and Global tabs (indices 2, 6 and
            // 7) and shown on every other tab.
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
