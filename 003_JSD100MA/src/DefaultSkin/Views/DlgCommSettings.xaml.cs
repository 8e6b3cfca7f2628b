/*
 * Lets the user choose the network, USB and serial devices for the Connection in the DataContext,
 * as one edit on that connection. Loading calls BeginEdit and wraps the shared JSDDataSource
 * device lists in collection views. OK closes the dialog, writes the three list selections to the
 * connection and calls EndEdit. Cancel closes the dialog and calls CancelEdit. Network entries
 * that were not auto-detected can be renamed in place through the list's IEditableCollectionView.
 * A committed address is classified with Uri.CheckHostName, and the user is warned, but the edit
 * is not rejected, when it is neither IPv4 nor a DNS name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JSD100MA.Properties;
using System.Net;
using JSD100MALib.Model;
using JSD100MA.UI;
using System.Threading;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for DlgCommSettings.xaml
    /// </summary>
    public partial class DlgCommSettings : UserControl
    {
        /// <summary>
        /// Assigned from the DataContext in DCS_Loaded. The handlers below use it without a null
        /// check.
        /// </summary>
        private Connection _connection;
        /// <summary>
        /// Filtering and grouping on these views change only what this dialog shows. The shared
        /// source lists are left as they are.
        /// </summary>
        private ListCollectionView _viewNetDevices;
        private ListCollectionView _viewUsbDevices;
        private ListCollectionView _viewSerialDevices;
        public DlgCommSettings()
        {
            InitializeComponent();
        }

        private void DCS_Loaded(object sender, RoutedEventArgs e)
        {
            _connection = this.DataContext as Connection;
            // Opens the edit that UpdateCommSettings ends and CancelUpdate cancels. The device
            // assignments made in between belong to this edit.
            _connection.BeginEdit();
            _viewNetDevices = new ListCollectionView(JSDDataSource.Instance.NetDeviceList);
            // Groups net devices by their AutoDetected value, so detected and hand-entered entries
            // appear in separate groups.
            _viewNetDevices.GroupDescriptions.Add(new PropertyGroupDescription("AutoDetected"));
            // Applies the connection's auto-detect setting to the view before the list is bound,
            // so hidden entries never show.
            netDisplayAutoDetected(_connection.AutoDetectTcpIP);
            netDeviceList.ItemsSource = _viewNetDevices;
            _viewUsbDevices = new ListCollectionView(JSDDataSource.Instance.UsbDeviceList);
            usbDeviceList.ItemsSource = _viewUsbDevices;

            _viewSerialDevices = new ListCollectionView(JSDDataSource.Instance.SerialDevices);
            serialDeviceList.ItemsSource = _viewSerialDevices;
        }

        private void UpdateCommSettings()
        {
            // A list with no selection gives null through the as cast, so that device is set to
            // null on the connection.
            _connection.NetDevice = netDeviceList.SelectedItem as NetDevice;
            _connection.UsbDevice = usbDeviceList.SelectedItem as UsbDevice;
            _connection.SerialDevice = serialDeviceList.SelectedItem as SerialDevice;
            _connection.EndEdit();
        }

        private void netDeviceList_Loaded(object sender, RoutedEventArgs e)
        {
            netDeviceList.SelectedItem = _connection.NetDevice;
        }
        #region NetDevice Commands.......
        private void netDisplayAutoDetected(bool display)
        {
            // A null filter shows every device.
            if (display)
                _viewNetDevices.Filter = null;
            else
            {
                _viewNetDevices.Filter += FilterAutoDetectNet;
            }
        }

        /// <summary>
        /// Filter predicate: keeps (true) devices whose AutoDetected is false and drops
        /// auto-detected ones.
        /// </summary>
        public bool FilterAutoDetectNet(object de)
        {
            NetDevice nd = de as NetDevice;
            if (!nd.AutoDetected)
                return true;

            return false;
        }

        private void displayAutoDetectNet_Click(object sender, RoutedEventArgs e)
        {
            netDisplayAutoDetected((bool)displayAutoDetectNet.IsChecked);
        }

        private void ipManualAdd_Click(object sender, RoutedEventArgs e)
        {
            NetDevice nd = new NetDevice(Properties.Resources.NewIPAddress, Properties.Resources.Unknown, Properties.Resources.Unknown,
                Properties.Resources.Unknown, Properties.Resources.Unknown, Properties.Resources.Unknown, false, false);

            // The entry is added to the shared list and appears through _viewNetDevices. It is
            // then selected, and EditNetDevice puts it straight into in-place editing if it is not
            // auto-detected.
            JSDDataSource.Instance.NetDeviceList.Add(nd);

            netDeviceList.SelectedItem = nd;
            EditNetDevice();
        }

        private void ipManualRemove_Click(object sender, RoutedEventArgs e)
        {

            if (netDeviceList.SelectedItem != null)
            {
                NetDevice nd = netDeviceList.SelectedItem as NetDevice;
                // The device is removed only when the user answers Yes. The prompt is formatted
                // with the device's address.
                if (MessageBox.Show(string.Format(Properties.Resources.PromptDeleteNetDevice,nd.Address), 
                    Properties.Resources.PromptDeleteNetDeviceCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    JSDDataSource.Instance.NetDeviceList.Remove(nd);
                }
            }
        }

        private void netDevice_AdvancedClick(object sender, RoutedEventArgs e)
        {
            if (netDeviceList.SelectedItem == null)
                return;

            NetDevice nd = netDeviceList.SelectedItem as NetDevice;
            // ShowDialog blocks until the advanced dialog closes, and making the main window its
            // owner keeps the dialog above that window.
            AdvancedCommDialog acDlg = new AdvancedCommDialog(nd);
            acDlg.Owner = Application.Current.MainWindow;
            acDlg.ShowDialog();
        }

        private void netDeviceList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditNetDevice();
        }

        private void editIPAddress_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectAll();
        }

        private void EditNetDevice()
        {
            //if not a manually entered item, dont allow editing...
            if (netDeviceList.SelectedItem == null)
                return;

            // EditItem on the list's editable view starts a row edit. CancelChangeAddress and
            // CommitChangeAddress later end it, and both check that this same item is the one
            // being edited.
            IEditableCollectionView itemsView = netDeviceList.Items;
            NetDevice selectedDevice = netDeviceList.SelectedItem as NetDevice;

            if (!selectedDevice.AutoDetected)
            {
                itemsView.EditItem(selectedDevice);
                // The focus move is queued at Loaded priority so it runs after the row has been
                // re-rendered for editing. The container can be null when no row exists for the
                // item, and focus is then left alone.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new ThreadStart(delegate
                {
                    UIElement uiSelectedDevice = netDeviceList.ItemContainerGenerator.ContainerFromItem(selectedDevice) as UIElement;
                    if (uiSelectedDevice != null)
                        uiSelectedDevice.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }));
            }
        }

        private void CancelChangeAddress(object sender, ExecutedRoutedEventArgs e)
        {
            IEditableCollectionView itemsView = netDeviceList.Items;
            NetDevice nd = netDeviceList.SelectedItem as NetDevice;

            // Acts only while the selected device is the item being edited, so the command does
            // nothing outside an edit.
            if ((nd != null) && itemsView.IsEditingItem && (itemsView.CurrentEditItem == nd))
            {
                itemsView.CancelEdit();
                netDeviceList.Items.MoveCurrentTo(nd); //sets the focus so the list item loses edit mode
            }
        }

        private void CommitChangeAddress(object sender, ExecutedRoutedEventArgs e)
        {
            IEditableCollectionView itemsView = netDeviceList.Items;
            NetDevice nd = netDeviceList.SelectedItem as NetDevice;


            //committing an edit of a NetDevice item
            if (nd != null && itemsView.IsEditingItem && (itemsView.CurrentEditItem == nd))
            {
                // CheckHostName classifies the text: four dotted numbers give IPv4, a plain host
                // name gives Dns, and an IPv6 literal gives IPv6, which also triggers the warning.
                UriHostNameType type = Uri.CheckHostName(nd.Address);
                nd.AddressType = type;

                //warn the user to fix the change
                if (type != UriHostNameType.IPv4 && type != UriHostNameType.Dns)
                {
                    // The warning is queued instead of shown inline, so the commit below still
                    // runs and the row leaves edit mode. An invalid address is kept and only
                    // flagged by its AddressType.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        MessageBox.Show(Properties.Resources.InvalidIPEntry, Properties.Resources.InvalidEntry, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }));
                }

                itemsView.CommitEdit();
                netDeviceList.Items.MoveCurrentTo(nd); //sets the focus so the list item loses edit mode

                JSDDataSource.Instance.RefreshNetDevices();
            }
        }

        private void CommitChangeAddressOnLostFocus(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every change of keyboard focus on the editor. Only the loss of focus
            // commits.
            bool keyboardFocus = (bool)e.NewValue;

            if (!keyboardFocus)
            {
                // Nulls are passed because CommitChangeAddress uses neither argument.
                CommitChangeAddress(null, null);
            }
        }
        #endregion
        #region Usb Device Comm
        private void usbDevice_AdvancedClick(object sender, RoutedEventArgs e)
        {
            if (usbDeviceList.SelectedItem == null)
                return;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            AdvancedCommDialog acDlg = new AdvancedCommDialog(usbDevice);
            acDlg.Owner = Application.Current.MainWindow;
            acDlg.ShowDialog();
        }

        private void usbManualRemove_Click(object sender, RoutedEventArgs e)
        {
            if (usbDeviceList.SelectedItem != null)
            {
                UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
                // Unlike network devices, USB devices are removed without asking for confirmation.
                JSDDataSource.Instance.UsbDeviceList.Remove(usbDevice);
            }
        }
        #endregion
        #region Serial Device Comm
        private void serialDeviceList_Loaded(object sender, RoutedEventArgs e)
        {
            serialDeviceList.SelectedItem = _connection.SerialDevice;
        }

        private void serialDevice_AdvancedClick(object sender, RoutedEventArgs e)
        {
            if (serialDeviceList.SelectedItem == null)
                return;

            SerialDevice sd = serialDeviceList.SelectedItem as SerialDevice;
            AdvancedCommDialog acDlg = new AdvancedCommDialog(sd);
            acDlg.Owner = Application.Current.MainWindow;
            acDlg.ShowDialog();
        }
        #endregion
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Commands.CloseDialog.Execute(null, this);
            UpdateCommSettings();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Commands.CloseDialog.Execute(null, this);
            CancelUpdate();
        }

        private void CancelUpdate()
        {
            // Ends the edit opened in DCS_Loaded without keeping it. The list selections are never
            // written back on this path.
            _connection.CancelEdit();

        }
    }
}
