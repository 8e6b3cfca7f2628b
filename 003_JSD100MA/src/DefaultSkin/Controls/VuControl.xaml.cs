/*
 * Sizes a rectangle over a meter element so that the uncovered part follows Value, and publishes
 * the centre of a second element as CenterX and CenterY. The rectangle is recomputed both when
 * Value changes and after every layout pass, so resizing keeps it in proportion.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSD100MA.DefaultSkin.Controls
{
	/// <summary>
	/// Interaction logic for VuControl.xaml
	/// </summary>
	public partial class VuControl : UserControl
	{
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(VuControl), new PropertyMetadata(ValueChanged));
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(VuControl));
        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(VuControl));

        public VuControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The rectangle covers the part of vu not filled by Value as a fraction: with ActualHeight
        /// 200 and Value 0.25 it gets 150, while values above 1 would go negative and are clamped
        /// to 0.
        /// </summary>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var vc = d as VuControl;

            var val = vc.vu.ActualHeight - vc.vu.ActualHeight * vc.Value;
            vc.valueRect.Height = (val >= 0 ? val : 0);
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public double CenterX
        {
            get { return (double)GetValue(CenterXProperty); }
            set { SetValue(CenterXProperty, value); }
        }
        public double CenterY
        {
            get { return (double)GetValue(CenterYProperty); }
            set { SetValue(CenterYProperty, value); }
        }

        private void vuReflect_LayoutUpdated(object sender, EventArgs e)
        {
            CenterX = vuReflect.ActualWidth / 2;
            CenterY = vuReflect.ActualHeight / 2 + 2;
        }

        /// <summary>
        /// The event args are empty because ValueChanged reads Value itself; this recomputes the
        /// rectangle after size changes.
        /// </summary>
        private void VuControl_LayoutUpdated(object sender, EventArgs e)
        {
            ValueChanged(this, new DependencyPropertyChangedEventArgs());
        }
	}
}
