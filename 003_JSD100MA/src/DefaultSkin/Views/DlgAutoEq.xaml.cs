/*
 * Dialog for choosing AutoEQ.DestEqSet. On load it takes the Auditorium from DataContext, lists
 * the first format's EQ set names, selects the stored DestEqSet, and moves the AutoEQ button and
 * arrow to that item's grid row. Later selections update both the row and DestEqSet, and the
 * buttons raise the AutoEqRun and CloseDialog commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for DlgAutoEq.xaml
    /// </summary>
    public partial class DlgAutoEq : UserControl
    {
        Auditorium _auditorium;
        Config _config;
        UnitControl _unitControl;

        public DlgAutoEq()
        {
            this.InitializeComponent();
        }

        private void DlgAutoEq_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must be an Auditorium; otherwise the cast yields null and the next line
            // throws.
            _auditorium = this.DataContext as Auditorium;
            _config = _auditorium.Config;
            _unitControl = _auditorium.UnitControl;
            this.DestEqSet_LB.ItemsSource = LoadListBoxData();

            DestEqSet_LB.SelectedIndex = _unitControl.AutoEQ.DestEqSet;
            // Grid rows are offset by one from list indexes, so item 0 sits in row 1.
            Grid.SetRow(AutoEQ_BTN, DestEqSet_LB.SelectedIndex + 1);
            Grid.SetRow(ArrowRight, DestEqSet_LB.SelectedIndex + 1);
        }

        List<ListTextItems> LoadListBoxData()
        {
            List<ListTextItems> collection = new List<ListTextItems>();
            // The bound is inclusive: one entry for each EQSetType value from 0 through EQSet4.
            for (int i = 0; i <= (int)EQ.EQSetType.EQSet4; i++)
            {
                collection.Add(new ListTextItems( _config.FormatsCol[ 0 ].EQSetNames[i] ));
            }
            return collection;
        }

        private void DestEqSetLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives index -1, which puts the button in row 0 and stores -1.
            Grid.SetRow(AutoEQ_BTN, DestEqSet_LB.SelectedIndex + 1);
            Grid.SetRow(ArrowRight, DestEqSet_LB.SelectedIndex + 1);
            _unitControl.AutoEQ.DestEqSet = DestEqSet_LB.SelectedIndex;
        }

        private void AutoEQ_BTN_Click(object sender, RoutedEventArgs e)
        {
            Commands.AutoEqRun.Execute(null, this);
        }

        #region EVENTS
        private void OnCloseBtn(object sender, RoutedEventArgs e) { Commands.CloseDialog.Execute(null, this); }
        #endregion

    }
}
