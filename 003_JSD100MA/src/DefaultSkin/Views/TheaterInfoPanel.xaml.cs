/*
 * Code-behind for the theater info panel, which cleans text box input as the user types. One
 * handler strips tab, "|" and "/" characters. The other keeps only digits and drops leading zeros.
 * Both then restore the caret position and push the text to the bound source straight away.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using JSD100MALib.Model;
using System.Windows.Data;
using System.Windows.Threading;

namespace JSD100MA.DefaultSkin.Views
{
    #region Control

    // Interaction logic for TheaterInfoPanel.xaml
    public partial class TheaterInfoPanel : UserControl
    {
        public TheaterInfoPanel()
        {
            InitializeComponent();
        }

        private void Filter_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox t = (sender as TextBox);
            // The caret is saved before Text is replaced, because assigning Text moves the caret.
            int prevCaretIndex = t.SelectionStart;
            // Inside the brackets "|" is a literal character, so tab, pipe and slash are all
            // removed.
            t.Text = Regex.Replace(t.Text, "[\t|/]", ""); 
            t.SelectionStart = prevCaretIndex;
            BindingExpression be = t.GetBindingExpression(TextBox.TextProperty);
            // Pushing the value now sends the cleaned text to the source, without waiting for the
            // binding's normal update trigger.
            be.UpdateSource();
        }

        private void FilterNumeric_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox t = (sender as TextBox);
            int prevCaretIndex = t.SelectionStart;
            // For example, "0a12" becomes "012" and then "12". "000" becomes an empty string.
            t.Text = Regex.Replace(t.Text, "[^0-9]", "").TrimStart(new char[] { '0' });
            t.SelectionStart = prevCaretIndex;
            BindingExpression be = t.GetBindingExpression(TextBox.TextProperty);
            // The digits-only text is written to the bound source straight away.
            be.UpdateSource();
        }
    }

    #endregion //TheaterInfoPanel
}
