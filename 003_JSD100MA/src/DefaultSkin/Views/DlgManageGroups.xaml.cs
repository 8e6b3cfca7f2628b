/*
 * Lets the user add, delete and rename groups on a working copy cloned from the shared data source
 * when the control loads. The copy is shown through a filtered view. Renames are edited inline and
 * committed by command or when a watched flag turns false. OK closes the dialog, writes new,
 * removed and modified groups back, and pushes the grouping toggle to its source. Cancel only
 * closes, so the copy is dropped.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Threading;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
    public partial class DlgManageGroups : UserControl
    {
        /// <summary>
        /// Working copy of the data source's groups; nothing reaches the data source until
        /// UpdateGroups runs.
        /// </summary>
        private GroupCollection _groups;
        private ListCollectionView _view;

        public DlgManageGroups()
        {
            this.InitializeComponent();
        }

        private void DMG_Loaded(object sender, RoutedEventArgs e)
        {
            JSDDataSource ds = JSDDataSource.Instance;
            _groups = ds.Groups.Clone() as GroupCollection;
            _view = CollectionViewSource.GetDefaultView(_groups) as ListCollectionView;
            _view.Filter += FilterGroups;
            groupList.ItemsSource = _view;
        }

        private bool FilterGroups(object de)
        {
            Group g = de as Group;
            // Hides the overview group and groups flagged for removal. Removed groups stay in the
            // copy so UpdateGroups can still find them.
            return g.Id != Group.OverviewGroupId && !g.IsRemoved;
        }

        private void AddGroup_Click(object sender, RoutedEventArgs e)
        {
            Group grp = new Group(Properties.Resources.NewGroup);
            // IsNew tells UpdateGroups to add this group instead of looking it up by id, and lets
            // removal drop it outright.
            grp.IsNew = true;
            _groups.Add(grp);
            groupList.SelectedItem = grp;
            EditGroupItem();
        }

        private void RemoveGroup_Click(object sender, RoutedEventArgs e)
        {
            if (groupList.SelectedItem != null)
            {
                Group group = groupList.SelectedItem as Group;
                if (MessageBox.Show(string.Format(Properties.Resources.PromptDeleteGroup, group.Name), Properties.Resources.PromptDeleteGroupCaption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    // A new group has no counterpart in the data source, so it is simply dropped.
                    // An existing one is only flagged, and Refresh is needed because the view does
                    // not re-run its filter when IsRemoved changes.
                    if (group.IsNew)
                    {
                        _groups.Remove(group);
                    }
                    else
                    {
                        group.IsRemoved = true;
                        _view.Refresh();
                    }
                }
            }
        }

        private void GroupItem_DoubleClick(object sender, RoutedEventArgs e)
        {
            EditGroupItem();
        }

        private void editGroupName_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void EditGroupItem()
        {
            if (groupList.SelectedItem == null)
                return;
            IEditableCollectionView iewc = groupList.Items;
            var selectedGroup = groupList.SelectedItem as Group;
            // Starts the edit through the list's own editable view, so CancelChange and
            // CommitChange can later end this same edit.
            iewc.EditItem(selectedGroup);

            // Focus the new Group name 
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
                new ThreadStart(delegate
                {
                    // Runs at Loaded priority so the item's container can be generated first.
                    // Moving focus Next from the container enters its content. The null check
                    // skips focusing when no container exists.
                    var uielement = groupList.ItemContainerGenerator.ContainerFromItem(selectedGroup) as UIElement;
                    if (uielement != null)
                    {
                        uielement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                }));
        }

        private void CancelChange(object sender, ExecutedRoutedEventArgs e)
        {
            IEditableCollectionView iewc = groupList.Items;
            var selectedGroup = groupList.SelectedItem as Group;
            // Acts only when the selected group is the one being edited. Afterwards the list's
            // current item is moved back to that group.
            if (selectedGroup != null
                && iewc.IsEditingItem
                && iewc.CurrentEditItem == selectedGroup)
            {
                iewc.CancelEdit();
                this.groupList.Items.MoveCurrentTo(selectedGroup);
            }
        }

        private void CommitChange(object sender, ExecutedRoutedEventArgs e)
        {
            IEditableCollectionView iewc = groupList.Items;
            var selectedGroup = groupList.SelectedItem as Group;
            if (selectedGroup != null
                && iewc.IsEditingItem
                && iewc.CurrentEditItem == selectedGroup)
            {
                iewc.CommitEdit();
                this.groupList.Items.MoveCurrentTo(selectedGroup);
            }
        }

        private void CommitChangeOnLostFocus(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Commits only when the watched boolean turns false. The null arguments are harmless
            // because CommitChange never reads them.
            if (!(bool)e.NewValue)
            {
                CommitChange(null, null);
            }
        }

        private void UpdateGroups()
        {
            JSDDataSource ds = JSDDataSource.Instance;
            // Unchanged groups are skipped; Single throws if a removed or renamed group's id is
            // not found exactly once in the data source. A removed group is first taken off its
            // auditoriums; a renamed one is renamed in place, so its auditoriums keep it.
            foreach (var grp in _groups.Where(g => g.IsRemoved || g.IsNew || g.IsModified))
            {
                if (grp.IsNew)
                {
                    ds.Groups.Add(grp);
                }
                else
                {
                    Group g = ds.Groups.Where(group => group.Id == grp.Id).Single();
                    if (grp.IsRemoved)
                    {
                        ds.UnassignGroup(g);
                        ds.Groups.Remove(g);
                    }
                    else
                    {
                        g.Name = grp.Name;
                    }
                }
            }
            // Pushes the toggle's current IsChecked value to its binding source, so the grouping
            // setting is applied at OK time together with the groups.
            BindingExpression bindingExpression = enableGrouping.GetBindingExpression(ToggleButton.IsCheckedProperty);
            bindingExpression.UpdateSource();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog closes before the groups are written. The main window shows a wait cursor
            // during the update, and its previous cursor is restored afterwards.
            Commands.CloseDialog.Execute(null, this);

            // Set hourglass cursor while the groups are updated
            Cursor cur = Application.Current.MainWindow.Cursor;
            Application.Current.MainWindow.Cursor = Cursors.Wait;
            UpdateGroups();
            Application.Current.MainWindow.Cursor = cur;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing without UpdateGroups leaves the data source as it was, and the cloned groups
            // with their edits are discarded.
            Commands.CloseDialog.Execute(null, this);
        }
    }
}
