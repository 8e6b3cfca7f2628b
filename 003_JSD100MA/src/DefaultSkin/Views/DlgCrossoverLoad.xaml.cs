/*
 * Loads a default speaker-library file into the crossover settings of one or more channels of the
 * Config in the DataContext. On load it builds the file path in the user's Documents folder from
 * the crossover type, lists the crossover collection and preselects the current channel. OK is
 * enabled only while at least one channel is selected. OK reads the same file once for each
 * selected crossover, by channel name, and then closes the dialog.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using JSD100MALib.Model;
using JSD100MA.Properties;
using JSD100MA.UI;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for DlgCrossoverLoad.xaml
    /// </summary>
    public partial class DlgCrossoverLoad : UserControl
    {
        private Config _config;

        public DlgCrossoverLoad()
        {
            InitializeComponent();
        }

        private void DlgCrossoverLoadLoaded(object sender, RoutedEventArgs e)
        {
            _config = this.DataContext as Config;

            if (_config.CrossoverCol.CrossoverType == CrossoverCollection.CrossoverTypes.Biamp)
            {
                // Biamp uses BiampDefault.ini, and every other crossover type uses the triamp
                // default. The folder resource is appended straight to the Documents path, so it
                // must begin with its own separator.
                _config.SpkrLibFilePathName = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + Properties.Resources.SpeakerFolderBiamp + "\\BiampDefault.ini";
            }
            else
            {
                _config.SpkrLibFilePathName = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + Properties.Resources.SpeakerFolderTriamp + "\\TriampDefault.ini";
            }


            Channel currentChannel = _config.SelectedChannel;
            Channel.Channels currentChannelId = currentChannel.ChannelId;

            DestinationChnlList.ItemsSource = _config.CrossoverCol;
            // A channel id below 8 selects its own row, as the crossover list holds one row per
            // channel in enum order. Any other channel starts with nothing selected and OK
            // disabled.
            if ((int)currentChannelId < 8)
            {
                DestinationChnlList.SelectedIndex = (int)currentChannelId;
                OkBtn.IsEnabled = true;
            }
            else
            {
                DestinationChnlList.SelectedIndex = -1;
                OkBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Keeps OK in step with the selection, so OK cannot run with no channel chosen.
        /// </summary>
        private void DestinationChnlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DestinationChnlList.SelectedItems.Count > 0)
            {
                OkBtn.IsEnabled = true;
            }
            else
            {
                OkBtn.IsEnabled = false;
            }
        }

        private void OnOkBtn(object sender, RoutedEventArgs e)
        {
            // Every selected row reads this one path. For example, three selected rows give three
            // SpeakerLibReadFile calls with the same file and three channel names.
            string filename = _config.SpkrLibFilePathName;
            if (DestinationChnlList.SelectedItems.Count > 0)
            {
                int selectedChannelTotal = DestinationChnlList.SelectedItems.Count;
                for (int i = 0; i < selectedChannelTotal; i++)
                {
                    Crossover crossover = (Crossover)DestinationChnlList.SelectedItems[i];
                    _config.CrossoverCol.SpeakerLibReadFile(filename, crossover.ChannelName);
                }
            }
            Commands.CloseDialog.Execute(null, this);
        }

        /// <summary>
        /// Yes to Speaker Library. Open file.
        /// </summary>
        private void OpenFile_OnClick(object sender, RoutedEventArgs e)
        {
            // Hands off to the SpeakerLibrary command. This dialog stays open.
            Commands.SpeakerLibrary.Execute(null, this);
        }

        private void OnCloseBtn(object sender, RoutedEventArgs e)
        {
            Commands.CloseDialog.Execute(null, this);
        }

    }
}
