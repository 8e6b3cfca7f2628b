/*
 * Draws an analog clock from a TimeSpan by rotating three template rectangles used as hands.
 * OnApplyTemplate looks up the hands and gives each a RotateTransform. Size changes set each
 * hand's length, position and pivot from the control's actual size. Changes to Time set the
 * rotation angles, and these angle updates are skipped until the template has been applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace JSD100MA.DefaultSkin.Controls
{
    /// <summary>
    /// The template must supply all three hand rectangles; the size handler uses them without
    /// null checks. A time set before the template is applied is shown when it is applied.
    /// </summary>
    [TemplatePart(Name = "PART_Image", Type = typeof(Image))]
    [TemplatePart(Name = "PART_SecondHand", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_MinuteHand", Type = typeof(Rectangle))]
    [TemplatePart(Name = "PART_HourHand", Type = typeof(Rectangle))]
    public class AnalogClock : Control
    {
        private Image _image;
        private Rectangle _secondHand, _minuteHand, _hourHand;

        /// <summary>
        /// Registered with a change callback so every new Time value re-angles the hands.
        /// </summary>
        public static readonly DependencyProperty TimeProperty =
            DependencyProperty.Register(
            "Time",
            typeof(TimeSpan),
            typeof(AnalogClock),
            new PropertyMetadata(OnTimeChanged));

        static AnalogClock()
        {
            // Makes WPF look up the default style, and so the template, keyed by the AnalogClock
            // type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AnalogClock), new FrameworkPropertyMetadata(typeof(AnalogClock)));
        }

        public AnalogClock()
            : base()
        {
            SizeChanged += AnalogClock_SizeChanged;
        }

        private void AnalogClock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The hands are 1/2.5, 1/3 and 1/4 of the height. A left margin of half the width and
            // a right margin one less leave a 1-unit strip at the horizontal center. The bottom
            // margin of half the height puts each hand's lower end at the center. Setting CenterY
            // to the hand's height makes it pivot there. For a height of 200 the hands are 80,
            // about 66.7 and 50 long.
            _secondHand.Height = ActualHeight / 2.5;
            _secondHand.Margin = new Thickness(ActualWidth / 2, 0, ActualWidth / 2 - 1, ActualHeight / 2);
            ((RotateTransform)_secondHand.RenderTransform).CenterY = _secondHand.Height;

            _minuteHand.Height = ActualHeight / 3;
            _minuteHand.Margin = new Thickness(ActualWidth / 2, _minuteHand.Height / 2, ActualWidth / 2 - 1, ActualHeight / 2);
            ((RotateTransform)_minuteHand.RenderTransform).CenterY = _minuteHand.Height;

            _hourHand.Height = ActualHeight / 4;
            _hourHand.Margin = new Thickness(ActualWidth / 2, ActualHeight / 2 - _hourHand.Height, ActualWidth / 2 - 1, ActualHeight / 2);
            ((RotateTransform)_hourHand.RenderTransform).CenterY = _hourHand.Height;
        }

        public override void OnApplyTemplate()
        {
            _image = GetTemplateChild("PART_Image") as Image;

            _secondHand = GetTemplateChild("PART_SecondHand") as Rectangle;
            _secondHand.RenderTransform = new RotateTransform();

            _minuteHand = GetTemplateChild("PART_MinuteHand") as Rectangle;
            _minuteHand.RenderTransform = new RotateTransform();

            _hourHand = GetTemplateChild("PART_HourHand") as Rectangle;
            // The hour hand starts with a pivot Y of 70. The first size change replaces it with
            // the hand's height, as for the other hands.
            _hourHand.RenderTransform = new RotateTransform(0, 0, 70);
            // Replays the callback so the current Time is applied to the new transforms.
            OnTimeChanged(this, new DependencyPropertyChangedEventArgs());
        }

        public TimeSpan Time
        {
            get
            {
                return (TimeSpan)GetValue(TimeProperty);
            }
            set
            {
                SetValue(TimeProperty, value);
            }
        }

        private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as AnalogClock;
            // _hourHand is assigned last in OnApplyTemplate, so a non-null value means all three
            // lookups have run.
            if (uc._hourHand == null)
                return;
            // Each second or minute is 6 degrees (360/60). The hour hand moves 30 degrees per hour
            // plus 0.5 per minute. At 3:30 the hour angle is 3*30 + 30*0.5 = 105. An hour of 15
            // gives 450, which draws the same as 90.
            var time = uc.Time;
            ((RotateTransform)uc._secondHand.RenderTransform).Angle = time.Seconds * 6;
            ((RotateTransform)uc._minuteHand.RenderTransform).Angle = time.Minutes * 6;
            ((RotateTransform)uc._hourHand.RenderTransform).Angle = time.Hours * 30 + time.Minutes * .5;
        }
    }
}
