using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace JSD100MA.DefaultSkin.Controls
{
    /// <summary>
    /// Interaction logic for HPFilterControl.xaml
    /// </summary>
    public partial class HPFilterControl : UserControl
    {

        private const int smallChange = 1;
        private const int largeChange = 5;
        private Int32 _maxValue;
        private Int32 _minValue;

        /// <summary>
        /// The defaults are a range of 20 to 40 with 30 as the starting value.
        /// </summary>
        public HPFilterControl()
        {
            InitializeComponent();
            _maxValue = 40;
            _minValue = 20;
            this.InputText.Text = "30";
        }

        /// <summary>
        /// Any typed text containing a non-digit is rejected before it reaches the box.
        /// </summary>
        private void InputText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !NumericCharChecker(e.Text);
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Validates if the input char is a number
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool NumericCharChecker(string str)
        {
            foreach (char c in str)
            {
                if (!Char.IsNumber(c))
                {
                    return false;
                }
            }
            return true;
        }

        private void InputTextIncrementValue(object sender, RoutedEventArgs e)
        {
            IncrementValue(largeChange);
        }

        private void InputTextDecreaseValue(object sender, RoutedEventArgs e)
        {
            DecrementValue(largeChange);
        }

        /// <summary>
        /// Up and Down step the value by 1 and mark the key handled, so the caret does not move.
        /// </summary>
        private void InputText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (e.Key == Key.Up)
                {
                    IncrementValue(smallChange);
                }
                if (e.Key == Key.Down)
                {
                    DecrementValue(smallChange);
                }
                e.Handled = true;
            }
        }

        private void InputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            #region Validate entered text..
            // An empty box is set to "0". Setting Text here raises TextChanged again, and the
            // second pass sees "0" and leaves it unchanged.
            if (this.InputText.Text.Length == 0)
            {
                this.InputText.Text = "0";
            }
            else
            {
                // Values above the maximum are clamped to it, for example "55" becomes "40". Only
                // values below zero are replaced by the minimum. Pasted digits too many for an int
                // give the maximum, other pasted text that is not a number the minimum.
                Int32 value;
                if (!Int32.TryParse(this.InputText.Text, out value))
                {
                    value = NumericCharChecker(this.InputText.Text) ? _maxValue : _minValue;
                }
                if (value > _maxValue)
                {
                    value = _maxValue;
                }
                if (value < 0)
                {
                    value = _minValue;
                }
                // Writing the text back re-enters this handler once, and that pass finds a value
                // already in range.
                this.InputText.Text = value.ToString();
            }
            #endregion
        }

        /// <summary>
        /// The button step adds 5 and clamps to the maximum, for example 38 + 5 = 43, which becomes
        /// 40.
        /// </summary>
        private void IncrementValue(int incBy)
        {
            //Have to force the update because no notifications sent
            //if entered text valid
            Int32 value = Convert.ToInt32(this.InputText.Text);
            value += incBy;
            if (value > _maxValue)
            {
                value = _maxValue;
            }
            this.InputText.Text = value.ToString();
        }

        /// <summary>
        /// The step down clamps to the minimum, for example 22 - 5 = 17, which becomes 20.
        /// </summary>
        private void DecrementValue(int decBy)
        {
            //Have to force the update because no notifications sent
            //if entered text valid
            Int32 value = Convert.ToInt32(this.InputText.Text);
            value -= decBy;
            if (value < _minValue)
            {
                value = this.MinValue;
            }
            this.InputText.Text = value.ToString();
        }

        public int MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public int MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }
    }
}
