using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JSD100MA.Properties;
using JSD100MA.UI;
using JSD100MALib.Model;
using System.Collections.ObjectModel;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for DlgManageAuditoriums.xaml
    /// </summary>
    public partial class DlgManageAuditoriums : UserControl
    {
        private AuditoriumCollection _auditoriums;
        private ListCollectionView _view;
        private ListCollectionView _groupsView;
        private GroupCollection _groups;
        private ObservableCollection<NetDevice> _netDeviceList;

        public DlgManageAuditoriums()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edits run against clones of the shared auditorium and group collections; nothing reaches
        /// JSDDataSource until OK calls UpdateGroups and UpdateAuditoriums.
        /// </summary>
        private void DMA_Loaded(object sender, RoutedEventArgs e)
        {
            JSDDataSource ds = JSDDataSource.Instance;

            _auditoriums = ds.Auditoriums.Clone() as AuditoriumCollection;
            this._view = CollectionViewSource.GetDefaultView(_auditoriums) as ListCollectionView;
            // The filter also hides auditoriums marked IsRemoved, so a soft delete only disappears
            // from the list after the view is refreshed.
            this._view.Filter += FilterAuditoriums;
            this._view.MoveCurrentToFirst();
            this.auditoriumsList.ItemsSource = _view;			//bind list box to new set
            this.auditoriumDetails.DataContext = _view;		    //bind details selection to new set

            _groups = ds.Groups .Clone() as GroupCollection;
            // This view wraps ds.Groups and not the _groups clone, so new groups in _groups do not
            // show in the selector until AutoGroup rebuilds it over _groups.
            this._groupsView = new ListCollectionView(ds.Groups );
            this._groupsView.Filter += FilterGroupSelector;
            this.groupSelector.ItemsSource = _groupsView;

            _netDeviceList = new ObservableCollection<NetDevice>(JSDDataSource.Instance.NetDeviceList);
        }

        private bool FilterAuditoriums(object de)
        {
            // Assumes that every item is an Auditorium; any other type gives null and throws on
            // a.Id.
            Auditorium a = de as Auditorium;
            return a.Id != Auditorium.OverviewId && !a.IsRemoved;
        }

        private bool FilterGroupSelector(object de)
        {
            Group g = de as Group;
            return g.Id != Group.OverviewGroupId;
        }

        #region Auditorium Set Manipulation

        private void AddAuditorium_Click(object sender, RoutedEventArgs e)
        {
            // Get an Auditorium name and put it in the list.  Point the selection at it
            string name = Properties.Resources.NewAuditoriumScreen + _auditoriums.Count().ToString();
            Auditorium newA = new Auditorium(name);
            newA.IsNew = true;
            this._auditoriums.Add(newA);
            this.auditoriumsList.SelectedItem = newA;

            auditoriumName.Focus();
            auditoriumName.SelectAll();
        }

        private void RemoveAuditorium_Click(object sender, RoutedEventArgs e)
        {
            if (auditoriumsList.SelectedItem != null)
            {
                Auditorium rmA = auditoriumsList.SelectedItem as Auditorium;


                if (MessageBox.Show(string.Format(Properties.Resources.PromptDeleteAuditorium,
                    rmA.AuditoriumName ), Properties.Resources.PromptDeleteAuditoriumCaption,
                     MessageBoxButton.YesNo, MessageBoxImage.Exclamation)
                     == MessageBoxResult.Yes)
                {
                    // remove it from the underlying array list
                    if (rmA.IsNew)
                        _auditoriums.Remove(rmA);
                    else
                    {
                        rmA.IsRemoved = true;
                        this._view.Refresh();
                    }
                }
            }
        }

        private void commSettings_Click(object sender, RoutedEventArgs e)
        {
            Auditorium selected = auditoriumsList.SelectedItem as Auditorium;
            if (selected != null)
            {
                CommSettingsDialog dlg = new CommSettingsDialog();
                dlg.Owner = System.Windows.Application.Current.MainWindow;
                dlg.DataContext = selected.Connection;
                dlg.ShowDialog();
            }
        }


        private void UpdateGroups()
        {
            JSDDataSource ds = JSDDataSource.Instance;
            // A group that is both new and removed never reached ds.Groups, so it is skipped.
            IEnumerable<Group> modifiedGroups = from g in _groups where g.IsRemoved != g.IsNew select g;

            foreach (var grp in modifiedGroups)
            {
                if (grp.IsNew)
                    ds.Groups.Add(grp);
                else
                {
                    // Single() throws if zero or several groups in ds.Groups match this Id.
                    Group orig = ds.Groups.Where(group => group.Id == grp.Id).Single();
                    ds.Groups.Remove(orig);
                }
            }
        }

        private void UpdateAuditoriums()
        {
            JSDDataSource ds = JSDDataSource.Instance;
            var modifiedAuditoriums = from a in _auditoriums where a.IsRemoved || a.IsModified || a.IsNew select a;

            // Auditoriums that are both new and removed are still added, because IsNew is checked
            // first.
            foreach (Auditorium a in modifiedAuditoriums)
            {
                if (a.IsNew)
                    ds.Auditoriums.Add(a);
                else if (a.IsRemoved || a.IsModified)
                {
                    // I am finding the item in the main list, then deleting it
                    // or copying the new data into it
                    Auditorium orig = ds.Auditoriums.Where(auditorium => auditorium.Id == a.Id).Single();
                    if (a.IsRemoved)
                        ds.Auditoriums.Remove(orig);
                    else
                    {
                        // Removing and reinserting at the same index raises collection change
                        // notifications, so bound views pick up the copied data while the order
                        // stays the same.
                        int idx = ds.Auditoriums.IndexOf(orig);
                        ds.Auditoriums.Remove(orig);
                        orig.CopyFrom(a);
                        ds.Auditoriums.Insert(idx, orig);
                    }
                }
            }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Clear the association between the current Auditorium and any Group it has been assigned to.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearGroup_Click(object sender, RoutedEventArgs e)
        {
            Auditorium current = _view.CurrentItem as Auditorium;
            
            if (current != null)
            {
                // Clear the selected auditorium.  This is simple...
                current.Group = null;

                // Clear ALL the existing groups but the overview group and any auditorims that have been assigned to a group.
                foreach (Group g in _groups)
                {
                    if (g.Id != Group.OverviewGroupId)
                        g.IsRemoved = true;
                }
                foreach (Auditorium a in _auditoriums)
                {
                    //  Only operate on NetDevice created Auditoriums
                    if (a.Connection.NetDevice != null)
                    {
                        a.Group = null;
                    }
                }
                
            }
        }


        /// <summary>
        /// Check the new Group Name against the existing Group Name
        /// </summary>
        /// <param name="newGroupName"></param>
        /// <returns></returns>
        private bool CheckNewGroup(string newGroupName)
        {
            bool Result = true;

            // With zero or one group the check is skipped, so a name that duplicates a single
            // existing group is still accepted.
            if (_groups.Count > 1)
            {
                for (int i = 0; i < _groups.Count; i++)
                {
                    if (_groups[i].Name == newGroupName)
                    {
                        Result = false;
                        break;
                    }
                    else
                    {
                        Result = true;

                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Check the new device ip address to make sure it's not already in the auditorium.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        private bool CheckNewDevice(string ipAddress)
        {
            bool Result = true;

            // Returns false as soon as any auditorium already uses this device address;
            // auditoriums without a device are ignored.
            foreach (Auditorium a in _auditoriums)
            {
                if (a.Connection.NetDevice == null)
                {
                    Result = true;
                }
                else
                {
                    if (a.Connection.NetDevice.Address == ipAddress)
                    {
                        Result = false;
                        break;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Automatically group groups by Net Device Theater Name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoGroup_Click(object sender, RoutedEventArgs e)
        {
            _netDeviceList = JSD100MALib.Model.JSDDataSource.Instance.NetDeviceList;

            // Does nothing unless an auditorium is selected.
            if (auditoriumsList.SelectedIndex != -1)
            {
                for (int i = 0; i < _netDeviceList.Count; i++)
                {
                    // Insert a new group based on the Net Device Theater Name.
                    if (!string.IsNullOrEmpty(_netDeviceList[i].TheaterName) && CheckNewGroup(_netDeviceList[i].TheaterName))
                    {
                        Group newGroup = new Group(_netDeviceList[i].TheaterName);
                        newGroup.IsNew = true;
                        this._groups.Add(newGroup);
                        // Rebuilds the selector view over _groups after each add, so the new group
                        // is offered in the combo box.
                        this._groupsView = new ListCollectionView(_groups);
                        this.groupSelector.ItemsSource = _groupsView;

                        //Go though all the auditoriums to find one that corresponds to the new group and assign it.
                        foreach (Auditorium a in _auditoriums)
                        {
                            if (a.AuditoriumName == _netDeviceList[i].TheaterName)
                            {
                                a.Group = newGroup;
                            }
                        }
                    }

                }

                // Assign an Auditorium a correct group.
                for (int x = 0; x < _groups.Count; x++)
                {
                    foreach (Auditorium ax in _auditoriums)
                    {
                        // Existing Auditorium has a DHU assigned & there a TheaterName exists & the DHU TheaterName matches the group name & 
                        //  the auditorium group is different from the group in the list.
                        if (ax.Connection.NetDevice != null && !string.IsNullOrEmpty(ax.Connection.NetDevice.TheaterName) && ax.Connection.NetDevice.TheaterName == _groups[x].Name && ax.Group != _groups[x])
                        {
                            ax.Group = _groups[x];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Automatically populate the list with Net Devices
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoAddAuditorium_Click(object sender, RoutedEventArgs e)
        {
            _netDeviceList = JSD100MALib.Model.JSDDataSource.Instance.NetDeviceList;
            int listCount = _netDeviceList.Count;
            int gridCount = _auditoriums.Count;

            if (listCount > 0)
            {
                string _auditoriumName;
                // With nothing selected the duplicate-address check is bypassed, so devices that
                // are already listed are added again.
                bool NoSelectedAuditorium = auditoriumsList.SelectedIndex == -1 ? true : false;


                for (int i = 0; i < listCount; i++)
                {

                    // Get an Auditorium name and put it in the list.  Point the selection at it.

                    if (!string.IsNullOrEmpty(_netDeviceList[i].ScreenNumber))
                    {
                        _auditoriumName = Properties.Resources.NewAuditoriumScreen + " " + _netDeviceList[i].ScreenNumber;
                    }
                    else if (!string.IsNullOrEmpty(_netDeviceList[i].TheaterName))// Only attach a theater name
                    {
                        _auditoriumName = _netDeviceList[i].TheaterName;
                    }
                    else if (!string.IsNullOrEmpty(_netDeviceList[i].HostName)) // Only attach a hostname
                    {
                        _auditoriumName = _netDeviceList[i].HostName;
                    }

                    else// No hostname or any key...just use the regular naming scheme but offset it from the auditorium list count.
                    {
                        // The count grows with each add in this loop, so unnamed devices get
                        // distinct suffixes.
                        _auditoriumName = Properties.Resources.NewAuditoriumScreen + _auditoriums.Count().ToString();
                        
                    }

                    //New local reference to a new Auditorium with the above naming convention
                    Auditorium newA = new Auditorium(_auditoriumName);
                    newA.IsNew = true; //Initalized to be new when the device is connected

                    newA.Connection.NetDevice = _netDeviceList[i];

                    //Check to make sure we are not adding the same device. But if the selection is blank, go ahead automatically run
                    if (CheckNewDevice(_netDeviceList[i].Address) == true || NoSelectedAuditorium == true)
                    {
                        this._auditoriums.Add(newA); //Add into the auditorium list
                        this.auditoriumsList.SelectedItem = newA;
                    }

                }

                auditoriumName.Focus();
                auditoriumName.SelectAll();
            }
        }

        /// <summary>
        /// Clear the selected Auditorium and assign back to the Net Device List.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearAuditoriums_Click(object sender, RoutedEventArgs e)
        {
            if (auditoriumsList.SelectedItem != null)
            {
                JSDDataSource ds = JSDDataSource.Instance;

                Auditorium rmA = auditoriumsList.SelectedItem as Auditorium;


                if (MessageBox.Show(Properties.Resources.PromptDeleteAuditoriums, Properties.Resources.PromptDeleteAuditoriumCaption,
                     MessageBoxButton.YesNo, MessageBoxImage.Exclamation)
                     == MessageBoxResult.Yes)
                {
                    // remove it from the underlying array list

                    // Always takes the first listed item: removing or flagging it drops it from
                    // the filtered view, so the next one moves up until the list is empty.
                    while (auditoriumsList.Items.Count > 0)
                    {
                        auditoriumsList.SelectedIndex = 0; //Added to avoid selecting the instruct screen
                        rmA = auditoriumsList.SelectedItem as Auditorium; 
                        if (rmA.IsNew)
                            this._auditoriums.Remove(rmA);
                        else
                        {
                           rmA.IsRemoved = true;
                           this._view.Refresh();
                        }
                    }

                    _netDeviceList = JSDDataSource.Instance.NetDeviceList;
                    // Empties the shared device list in place, so that anything bound to it sees
                    // the removals, and then asks the data source to refresh it.
                    while (_netDeviceList.Count > 0)
                    {
                        NetDevice dev = _netDeviceList[0];
                        JSDDataSource.Instance.NetDeviceList.Remove(dev);

                    }
                    ds.RefreshNetDevices();
                }
            }
        }

#endregion

        #region Dialog "OK" & "CANCEL"  Handlers

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            ((ICommand)Commands.CloseDialog).Execute(null);
            Cursor previousCursor = Application.Current.MainWindow.Cursor;
            Application.Current.MainWindow.Cursor = Cursors.Wait;
            // Groups are committed before auditoriums, so any new group an auditorium refers to is
            // already in ds.Groups.
            UpdateGroups();
            UpdateAuditoriums();

            // If either update throws, the wait cursor is not restored.
            Application.Current.MainWindow.Cursor = previousCursor;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ((ICommand)Commands.CloseDialog).Execute(null);
        }
        #endregion
    }
}
