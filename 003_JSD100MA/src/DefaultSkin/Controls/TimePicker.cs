using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSD100MA.DefaultSkin.Controls
{
    /// <summary>
    /// Edits a time of day as hours, minutes and seconds boxes. SelectedTime binds two way; a box
    /// commits its value when it loses focus or on Enter, and SelectedTimeChanged reports the old
    /// and new time. The parts are built in code, so the control has no template of its own.
    /// </summary>
    public class TimePicker : UserControl
    {
        private readonly TextBox _hours;
        private readonly TextBox _minutes;
        private readonly TextBox _seconds;

        public TimePicker()
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            _hours = AddBox(panel, false);
            _minutes = AddBox(panel, true);
            _seconds = AddBox(panel, true);
            Content = panel;
            ShowTime(SelectedTime);
        }

        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime", typeof(TimeSpan), typeof(TimePicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnSelectedTimePropertyChanged)));

        public TimeSpan SelectedTime
        {
            get { return (TimeSpan)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        public static readonly RoutedEvent SelectedTimeChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedTimeChanged", RoutingStrategy.Bubble,
            typeof(TimeSelectedChangedEventHandler), typeof(TimePicker));

        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        private static void OnSelectedTimePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var picker = source as TimePicker;
            picker.ShowTime((TimeSpan)e.NewValue);

            var args = new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent);
            args.OldTime = (TimeSpan)e.OldValue;
            args.NewTime = (TimeSpan)e.NewValue;
            picker.RaiseEvent(args);
        }

        private TextBox AddBox(Panel panel, bool separator)
        {
            if (separator)
            {
                TextBlock colon = new TextBlock();
                colon.Text = ":";
                colon.VerticalAlignment = VerticalAlignment.Center;
                colon.Margin = new Thickness(2, 0, 2, 0);
                panel.Children.Add(colon);
            }
            TextBox box = new TextBox();
            box.Width = 28;
            box.MaxLength = 2;
            box.HorizontalContentAlignment = HorizontalAlignment.Right;
            box.GotKeyboardFocus += (s, e) => box.SelectAll();
            box.LostKeyboardFocus += (s, e) => CommitTime();
            box.KeyDown += (s, e) => { if (e.Key == Key.Enter) CommitTime(); };
            panel.Children.Add(box);
            return box;
        }

        /// <summary>
        /// Only the time of day is shown; a box being typed in is left alone, so a running clock
        /// does not overwrite the edit.
        /// </summary>
        private void ShowTime(TimeSpan time)
        {
            ShowPart(_hours, time.Hours);
            ShowPart(_minutes, time.Minutes);
            ShowPart(_seconds, time.Seconds);
        }

        private static void ShowPart(TextBox box, int value)
        {
            if (!box.IsKeyboardFocused)
            {
                box.Text = value.ToString("00");
            }
        }

        /// <summary>
        /// Hours 0-23, minutes and seconds 0-59. Anything else is dropped and the boxes show the
        /// current time again.
        /// </summary>
        private void CommitTime()
        {
            int h, m, s;
            if (int.TryParse(_hours.Text, out h) && h >= 0 && h <= 23 &&
                int.TryParse(_minutes.Text, out m) && m >= 0 && m <= 59 &&
                int.TryParse(_seconds.Text, out s) && s >= 0 && s <= 59)
            {
                SelectedTime = new TimeSpan(h, m, s);
            }
            _hours.Text = SelectedTime.Hours.ToString("00");
            _minutes.Text = SelectedTime.Minutes.ToString("00");
            _seconds.Text = SelectedTime.Seconds.ToString("00");
        }
    }
}
