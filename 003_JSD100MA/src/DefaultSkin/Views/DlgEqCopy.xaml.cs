/*
 * Lets the user copy equalizer settings from one channel and EQ set to another, or a whole EQ set
 * onto another set, using the Config found in the DataContext. On load it builds separate source
 * and destination channel lists whose Active flags mirror the config, and exposes them through
 * collection views that the XAML lists bind to. The four selection handlers keep the
 * selected-index fields up to date and decide when the copy button is shown. UpdateDestChannelList
 * greys out the source channel as a target whenever both sets match. The click handler calls
 * CopyEqChnl for each selected destination channel, or CopyEqSet when no channel is selected.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JSD100MALib.Model;


namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for DlgEqCopy.xaml
    /// </summary>
    public partial class DlgEqCopy : UserControl
    {
        /// <summary>
        /// Set in EQcopyLoaded and used by every later handler, so those handlers can only run
        /// after Loaded.
        /// </summary>
        Config _config;
        EQ _eq;
        Channel _channel;
        /// <summary>
        /// These are new Channel objects, not the config's own, so the Active changes made by
        /// UpdateDestChannelList only affect these list entries.
        /// </summary>
        ChannelCollection _eqCopyDestChannels;
        System.Windows.Data.ListCollectionView _eqCopyDestChannelsView;
        ChannelCollection _eqCopySourceChannels;
        System.Windows.Data.ListCollectionView _eqCopySourceChannelsView;
        /// <summary>
        /// Selected indexes that the copy button reads; each selection handler keeps its own field
        /// current.
        /// </summary>
        int nSelSourceChnl = 1;
        int nSelSourceSet;
        int nSelDestChnl = 1;
        int nSelDestSet;

        public DlgEqCopy()
        {
            InitializeComponent();
        }

        private void EQcopyLoaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must already be a Config when Loaded fires.
            _config = (this.DataContext as Config);
            _channel = _config.SelectedChannel;
            _eq = _config.SelectedEQ;

//          Setup the ListBox's list for the source eq set list
            _eqCopySourceChannels = new ChannelCollection();
            // Walks the enum from Left up to but not including NumChannels, so the entry at
            // position n is channel n.
            for (Channel.Channels chnl = Channel.Channels.Left; chnl < Channel.Channels.NumChannels; chnl++)
            {
                Channel newchnl = new Channel(chnl);
                newchnl.Active = _config.ChannelsCol[(int)chnl].Active;    //Match the channel's active flag
                _eqCopySourceChannels.Add(newchnl);
            }
            // For a list-based collection the default view is a ListCollectionView; it is
            // published through EqCopySourceChannels.
            _eqCopySourceChannelsView = System.Windows.Data.CollectionViewSource.GetDefaultView(_eqCopySourceChannels) as System.Windows.Data.ListCollectionView;

//          Setup the ListBox's list for the destination eq set list
            _eqCopyDestChannels = new ChannelCollection();
            for (Channel.Channels chnl = Channel.Channels.Left; chnl < Channel.Channels.NumChannels; chnl++)
            {
                Channel newchnl = new Channel(chnl);
                newchnl.Active = _config.ChannelsCol[(int)chnl].Active;    //Match the channel's active flag
                _eqCopyDestChannels.Add(newchnl);
            }
            _eqCopyDestChannelsView = System.Windows.Data.CollectionViewSource.GetDefaultView(_eqCopyDestChannels) as System.Windows.Data.ListCollectionView;
            // The lists read the views through their bindings only when their DataContext is set,
            // so that is done once both views exist.
            sourceChannelSelectList.DataContext = this;
            destChannelSelectList.DataContext = this;
            // This index matches the list position because the list is filled in enum order
            // starting from Left, one entry per channel; this raises the source selection handler,
            // which indexes _eqCopyDestChannels.
            sourceChannelSelectList.SelectedIndex = (int) _channel.ChannelId;
//          Load in the list box for the eq sets
            List<ListTextItems> eqSetItems = LoadListBoxData();
            // Both set lists share one item list, so only their selected indexes differ.
            sourceEqSetSelectList.ItemsSource = eqSetItems;
            destEqSetSelectList.ItemsSource = eqSetItems;
            // Both fields are set before SelectedIndex changes, because each change raises a set
            // handler that compares nSelSourceSet with nSelDestSet.
            nSelDestSet = nSelSourceSet = ((int) _eq.Set);
            sourceEqSetSelectList.SelectedIndex = nSelSourceSet;
            destEqSetSelectList.SelectedIndex = nSelDestSet;
            // A final refresh once both sets are known; with equal sets the source channel is now
            // disabled as a target.
            UpdateDestChannelList();
        }

        private List<ListTextItems> LoadListBoxData()
        {
            List<ListTextItems> allList = new List<ListTextItems>();
            // Covers indexes 0 through EQSet4 inclusive, so item i is the name of set i, taken
            // from the first format.
            for (int i = 0; i <= (int)EQ.EQSetType.EQSet4; i++)
            { 
                allList.Add(new ListTextItems(_config.FormatsCol[0].EQSetNames[i]));
            }
            return allList;
        }

        /// <summary>
        /// Refreshes which destination channels may be chosen: it follows the config, and within
        /// the same set the source channel cannot be its own target.
        /// </summary>
        private void UpdateDestChannelList()
        {
            // Every entry is reset from the config first, so a channel greyed out for an earlier
            // source can be chosen again.
            for (Channel.Channels chnl = Channel.Channels.Left; chnl < Channel.Channels.NumChannels; chnl++)
            {
                _eqCopyDestChannels[(int)chnl].Active = _config.ChannelsCol[(int)chnl].Active;
            }
            // For example, with source channel 2 and both sets equal to 1, destination entry 2 is
            // made inactive.
            if( (sourceChannelSelectList.SelectedIndex >=0) && (nSelSourceSet == nSelDestSet)) _eqCopyDestChannels[sourceChannelSelectList.SelectedIndex].Active = false;
        }

        private void SourceChannelSelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            nSelSourceChnl = sourceChannelSelectList.SelectedIndex;
            // Clears any destination choice, since it may now be the greyed-out source; this
            // raises the destination handler.
            destChannelSelectList.SelectedIndex = -1;
            UpdateDestChannelList();
            if (nSelSourceSet == nSelDestSet) EqCopyBtn.Visibility = System.Windows.Visibility.Hidden;
        }

        private void SourceEqSetSelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            nSelSourceSet = sourceEqSetSelectList.SelectedIndex;
            UpdateDestChannelList();
            // The button shows when the sets differ, because a whole-set copy is then possible, or
            // when a destination channel is picked. It hides only when the sets match and no
            // channel is picked.
            if (nSelSourceSet != nSelDestSet)
            {
                EqCopyBtn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                if (destChannelSelectList.SelectedIndex == -1)
                {
                    EqCopyBtn.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private void DestinationChannelSelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            nSelDestChnl = destChannelSelectList.SelectedIndex;
            // Picking any destination channel makes a channel copy possible, even when both sets
            // are the same.
            if (destChannelSelectList.SelectedIndex != -1)
            {
                EqCopyBtn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                if (nSelSourceSet == nSelDestSet)
                {
                    EqCopyBtn.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private void DestinationEqSetSelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            nSelDestSet = destEqSetSelectList.SelectedIndex;
            UpdateDestChannelList();
            if (nSelSourceSet != nSelDestSet)
            {
                EqCopyBtn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                if (destChannelSelectList.SelectedIndex == -1)
                {
                    EqCopyBtn.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Binding source for the destination list; it is null until EQcopyLoaded has run.
        /// </summary>
        public ListCollectionView EqCopyDestChannels {
            get {
                return _eqCopyDestChannelsView;
            }
        }

        public ListCollectionView EqCopySourceChannels
        {
            get
            {
                return _eqCopySourceChannelsView;
            }
        }
        
        private void EQcopyBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Hidden after a copy until a selection handler shows it again.
            EqCopyBtn.Visibility = System.Windows.Visibility.Hidden;
            int count = destChannelSelectList.SelectedItems.Count;
            if (count > 0)
            {
                for (int i = 0; i < count;++i )
                {
                    Channel destChnl = (Channel) destChannelSelectList.SelectedItems[i];
                    // Uses the item's own index because the list allows several selections; after
                    // the loop the field holds the last one.
                    nSelDestChnl = destChnl.ChannelIndex;
                    // Skips copying a channel onto itself. For example, with set 1 to set 1,
                    // source 0 and destination 0 are skipped.
                    if ((nSelSourceSet != nSelDestSet) || (nSelSourceChnl != nSelDestChnl))
                    {
                        // The destination arguments come first, then the source.
                        _config.CopyEqChnl(nSelDestSet, nSelDestChnl, nSelSourceSet, nSelSourceChnl);
                    }
                }
            }
            else 
            {
                // With no channel picked, the whole set is copied, but only between different
                // sets.
                if (nSelSourceSet != nSelDestSet)
                {
                    _config.CopyEqSet(nSelDestSet, nSelSourceSet);
                }
            }
        }
        
        /// <summary>
        /// Closes through the shared CloseDialog command and makes no further copy.
        /// </summary>
        private void OnCloseBtn( object sender, RoutedEventArgs e)
        {
            ((System.Windows.Input.ICommand)Commands.CloseDialog).Execute(null);
        }

    }

    /// <summary>
    /// Read-only wrapper that gives each EQ set name an ItemText property for the set lists to
    /// display.
    /// </summary>
    public class ListTextItems
    {
        private string _itemText;
        public ListTextItems(string txt)
        {
            this._itemText = txt;
        }

        public string ItemText
        {
            get { return this._itemText; }
        }
    }
}
