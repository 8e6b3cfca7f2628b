using System.Windows;
using System.Windows.Controls;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for DlgCrossoverCopy.xaml
    /// </summary>
    public partial class DlgCrossoverCopy : UserControl
    {
        public DlgCrossoverCopy()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copy is enabled once a source and at least one destination are selected.
        /// </summary>
        private void ChnlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CopyBtn.IsEnabled = SourceChnlList.SelectedItem != null && DestinationChnlList.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Copies the source channel's crossover into each selected destination but the source.
        /// </summary>
        private void OnCopyBtn(object sender, RoutedEventArgs e)
        {
            Config config = DataContext as Config;
            Crossover source = (Crossover)SourceChnlList.SelectedItem;
            foreach (Crossover destination in DestinationChnlList.SelectedItems)
            {
                if (destination != source)
                {
                    config.CrossoverCopy(source.ChannelName, destination.ChannelName);
                }
            }
        }

        private void OnCloseBtn(object sender, RoutedEventArgs e)
        {
            Commands.CloseDialog.Execute(null, this);
        }
    }
}
