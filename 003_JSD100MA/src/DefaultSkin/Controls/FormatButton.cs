/*
 * Defines a button that takes its look from a theme style keyed to its own type and exposes a text
 * label plus six boolean flags as dependency properties, so that style can bind to them and
 * trigger on them. The CLR properties only wrap GetValue and SetValue, so bindings and styles that
 * set the dependency properties directly never pass through them.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSD100MA.DefaultSkin.Controls
{
    public class FormatButton : Button
    {
        /// <summary>
        /// Registered without metadata, so Label is null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(FormatButton));

        /// <summary>
        /// This flag and the five below all default to false, so a trigger on any of them stays off
        /// until the flag is set or bound.
        /// </summary>
        public static readonly DependencyProperty IsMuteProperty =
            DependencyProperty.Register("IsMute", typeof(bool), typeof(FormatButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDigitalProperty =
            DependencyProperty.Register("IsDigital", typeof(bool), typeof(FormatButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IsUserProperty =
            DependencyProperty.Register("IsUser", typeof(bool), typeof(FormatButton), new PropertyMetadata(false));

        public static readonly DependencyProperty FormatSelectedProperty =
            DependencyProperty.Register("FormatSelected", typeof(bool), typeof(FormatButton), new PropertyMetadata(false));

        public static readonly DependencyProperty MutedProperty =
            DependencyProperty.Register("Muted", typeof(bool), typeof(FormatButton), new PropertyMetadata(false));

        public static readonly DependencyProperty AESErrorProperty =
            DependencyProperty.Register("AESError", typeof(bool), typeof(FormatButton), new PropertyMetadata(false));

        static FormatButton()
        {
            // Overriding the default style key makes WPF look up a style for FormatButton in the
            // theme resources instead of using the plain Button style. Without it the control
            // would render as an ordinary Button.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FormatButton),
                new FrameworkPropertyMetadata(typeof(FormatButton)));
        }

        public FormatButton()
        {
        }

        public override void OnApplyTemplate()
        {
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool IsMute
        {
            get { return (bool)GetValue(IsMuteProperty); }
            set { SetValue(IsMuteProperty, value); }
        }

        public bool IsDigital
        {
            get { return (bool)GetValue(IsDigitalProperty); }
            set { SetValue(IsDigitalProperty, value); }
        }

        public bool IsUser
        {
            get { return (bool)GetValue(IsUserProperty); }
            set { SetValue(IsUserProperty, value); }
        }

        public bool FormatSelected
        {
            get { return (bool)GetValue(FormatSelectedProperty); }
            set { SetValue(FormatSelectedProperty, value); }
        }

        public bool Muted
        {
            get { return (bool)GetValue(MutedProperty); }
            set { SetValue(MutedProperty, value); }
        }

        public bool AESError
        {
            get { return (bool)GetValue(AESErrorProperty); }
            set { SetValue(AESErrorProperty, value); }
        }
    }
}
