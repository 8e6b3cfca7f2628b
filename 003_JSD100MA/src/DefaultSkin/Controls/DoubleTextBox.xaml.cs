/*
 * Edits a double as text in InputText, kept within MinValue through MaxValue (0 to 100 unless
 * set). NumericCharChecker filters typed characters. The Up and Down keys step by smallChange and
 * the increase and decrease handlers step by largeChange; each step parses the text, moves and
 * clamps it, and writes it back with two decimals. TextChanged colours the text red while it is
 * unparsable or out of range, and losing focus clamps an out-of-range value to the nearer bound in
 * blue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;


namespace JSD100MA.DefaultSkin.Controls
{
    /// <summary>
    /// Interaction logic for Numeric Up Down box
    /// </summary>
    public partial class DoubleTextBox : UserControl
    {
        /// <summary>
        /// Step for the Up and Down arrow keys; largeChange is the step for the increase and
        /// decrease handlers.
        /// </summary>
        private const double smallChange = 0.05;
        private const double largeChange = 0.1;
        /// <summary>
        /// Backs TextValue; the registered name must match the wrapper property's name for bindings
        /// to reach it.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("TextValue", typeof(string), typeof(DoubleTextBox));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(DoubleTextBox));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(DoubleTextBox));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(DoubleTextBox));

        public DoubleTextBox()
        {
            this.InitializeComponent();
            // Local defaults; values set in markup after construction replace them.
            MaxValue = 100;
            MinValue = 0;
        }
        // check for numerics and reject all else
        private void NewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the whole typed text when any character in it fails
            // the check.
            e.Handled = !NumericCharChecker(e.Text);
            base.OnPreviewTextInput(e);
        }

        // check that the user hasn't attempted to input an invalid numeric    
        private bool NumericCharChecker(string str)
        {
            // The characters are checked against the text already in the box. Any space in the box
            // rejects the input. A '.' or '-' is accepted only while the box holds none yet, and
            // it ends the check at once with success. Every other character must pass
            // Char.IsNumber. For example, with "1.5" in the box a typed "." fails, since the box
            // already has a point.
            char[] charArray = str.ToCharArray();
            foreach (char theChar in charArray)
            {
                if (InputText.Text.IndexOf(' ') != -1)
                    return false;

                if (InputText.Text.IndexOf('.') == -1 && theChar == '.')
                    return true;

                if (InputText.Text.IndexOf('-') == -1 && theChar == '-')
                    return true;

                if (Char.IsNumber(theChar) == false)
                    return false;
            }
            return true;
        }

        // increment timer run up the value
        private void InputTextIncrementValue(object sender, RoutedEventArgs e)
        {
            IncrementValue(largeChange);
        }

        // decrement timer run down the value
        private void InputTextDecreaseValue(object sender, RoutedEventArgs e)
        {
            DecrementValue(largeChange);
        }

        private void InputText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (e.Key == Key.Up) IncrementValue(smallChange);
                if (e.Key == Key.Down) DecrementValue(smallChange);
                // Handling the key keeps the caret from moving on Up and Down.
                e.Handled = true;
            }
        }

        // set to red if value not between min/max values
        private void InputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (InputText.Text.Length == 0)
            {
                // Setting the text raises TextChanged again, which then parses 0.0 and sets its
                // colour; the return skips the rest of this pass.
                InputText.Text = "0.0";
                return;
            }

            double val;
            if (Double.TryParse(InputText.Text, out val))
            {
                // Values equal to MinValue or MaxValue keep the blue a clamp gives them, but lose
                // the red of an out-of-range entry.
                if (val < MinValue || val > MaxValue) InputText.Foreground = Brushes.Red;
                else if ((val > MinValue && val < MaxValue) || InputText.Foreground == Brushes.Red) InputText.Foreground = Brushes.Black;
            }
            else
                InputText.Foreground = Brushes.Red;
        }

        // Clamp if out of range ( min - max )
        private void InputText_LostFocus(object sender, RoutedEventArgs e)
        {
            double val;
            if (Double.TryParse(InputText.Text, out val))
            {
                // Writing the clamped text raises TextChanged, which keeps the blue because the
                // value now equals a bound. With MaxValue 100, an entry of 150 becomes "100.00" in
                // blue.
                if (val > MaxValue) { InputText.Foreground = Brushes.Blue; InputText.Text = MaxValue.ToString("0.00"); }
                if (val < MinValue) { InputText.Foreground = Brushes.Blue; InputText.Text = MinValue.ToString("0.00"); }
            }
        }

        // Handle text increment value
        private void IncrementValue(double incBy)
        {
            double val;
            // Unparsable text leaves the box unchanged. Only the upper bound applies here, so with
            // MaxValue 100, 99.97 plus 0.05 gives 100.02 and is written as "100.00".
            if (Double.TryParse(InputText.Text, out val))
            {
                val += incBy;
                if (val > MaxValue) val = MaxValue;
                InputText.Text = val.ToString("0.00");
            }
        }

        // Handle text decrement value
        private void DecrementValue(double decBy)
        {
            double val;
            // Mirrors IncrementValue, applying only the lower bound.
            if (Double.TryParse(InputText.Text, out val))
            {
                val -= decBy;
                if (val < MinValue) val = MinValue;
                InputText.Text = val.ToString("0.00");
            }
        }

        public String TextValue
        {
            get
            {
                return (String)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        public String Label
        {
            get
            {
                return (String)GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
    }
}
