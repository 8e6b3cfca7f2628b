/*
 * Draws a rounded yellow message box, with an icon and wrapped text, centred near the bottom of
 * the element it adorns. The constructor builds the Border and StackPanel tree once and registers
 * the Border as the adorner's single visual and logical child. The three child-support members
 * must agree on that single child. Text, icon and visibility come from bindings that the
 * DataContextChanged handler creates against the new data context's DisplayStatusMessage,
 * StatusMessage and StatusIcon. MeasureOverride and ArrangeOverride size the adorner to the
 * adorned element and place the box inside it.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;


namespace JSD100MA.DefaultSkin.Adorners
{
    /// <summary>
    /// Shows the auditorium's transient status message (StatusMessage with StatusIcon) over the
    /// bottom of the adorned element while DisplayStatusMessage is true.
    /// </summary>
    class StatusMessageAdorner : Adorner
    {
        #region Private state
        /// <summary>
        /// Text wraps past 375 pixels. A long message therefore grows taller, and because the box
        /// is bottom-anchored it grows upward.
        /// </summary>
        private const int MaxTextWidth = 375;
        private const int ImageWidth = 24;
        private const int ImageHeight = 24;
        /// <summary>
        /// Built lazily by the LogicalChildren getter.
        /// </summary>
        private ArrayList _logicalChildren;
        private Border _container;
        private Image _image;
        private TextBlock _message;
        #endregion

        #region Ctor
        /// <summary>
        /// The single Border is the only visual and logical child. It takes no mouse input, so the
        /// view under the message stays usable.
        /// </summary>
        public StatusMessageAdorner(UIElement element) : base(element)
        {
            _container = new Border();
            _container.Background = Brushes.LightYellow;
            _container.BorderBrush = Brushes.Black;
            _container.BorderThickness = new Thickness(1.0);
            _container.CornerRadius = new CornerRadius(5.0);
            _container.Padding = new Thickness(8.0);
            _container.Opacity = 0.9;
            // Mouse input passes through the box to the view beneath it.
            _container.IsHitTestVisible = false;

            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;

            _image = new Image();
            _image.Width = ImageWidth;
            _image.Height = ImageHeight;
            _image.Margin = new Thickness(0.0, 0.0, 8.0, 0.0);
            _image.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(_image);

            _message = new TextBlock();
            _message.MaxWidth = MaxTextWidth;
            _message.Foreground = Brushes.Black;
            _message.TextWrapping = TextWrapping.Wrap;
            _message.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(_message);

            _container.Child = panel;

            // Both calls are needed: the visual registration makes the Border render, and the
            // logical one matches what LogicalChildren reports.
            AddLogicalChild(_container);
            AddVisualChild(_container);
            // As in AuditoriumAdorner, the bindings are built when the data context arrives.
            DataContextChanged += StatusMessageAdorner_DataContextChanged;
        }
        #endregion

        #region Public / Protected / Internal Methods and Events handlers
        private void StatusMessageAdorner_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each change of data context builds fresh bindings, and SetBinding replaces the
            // previous ones.
            var visibilityBinding = new Binding("DisplayStatusMessage");
            var messageBinding = new Binding("StatusMessage");
            var imageSourceBinding = new Binding("StatusIcon");

            visibilityBinding.Mode = BindingMode.OneWay;
            messageBinding.Mode = BindingMode.OneWay;
            imageSourceBinding.Mode = BindingMode.OneWay;

            visibilityBinding.Source = messageBinding.Source = imageSourceBinding.Source = e.NewValue;
            // true maps to Visible and false to Collapsed, which hides the whole adorner.
            visibilityBinding.Converter = new BooleanToVisibilityConverter();

            SetBinding(VisibilityProperty, visibilityBinding);
            _message.SetBinding(TextBlock.TextProperty, messageBinding);
            _image.SetBinding(Image.SourceProperty, imageSourceBinding);
        }

        /// <summary>
        /// The message box keeps its own size and sits centred at the bottom of the adorned area.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // Measured against the full constraint, so DesiredSize is the box's natural size with
            // its text capped at MaxTextWidth.
            _container.Measure(constraint);
            // Reporting the adorned element's size makes ArrangeOverride receive that whole area.
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size size = _container.DesiredSize;
            // For an 800x600 area and a 300x60 box, x = (800-300)/2 = 250 and y = 600-60-10 = 530,
            // so the box sits 10 px above the bottom edge. Math.Max keeps a box larger than the
            // area at 0 rather than off-screen.
            Point p = new Point(Math.Max(0.0, (finalSize.Width - size.Width) / 2), Math.Max(0.0, finalSize.Height - size.Height - 10.0));
            _container.Arrange(new Rect(p, size));
            return finalSize;
        }
        #endregion

        #region Visual and Logical Child Support
        /// <summary>
        /// Must agree with GetVisualChild, which accepts only index 0.
        /// </summary>
        protected override int VisualChildrenCount
        { get { return 1; } }
        protected override Visual GetVisualChild(int index)
        {
            if (index == 0)
                return _container;
            else
                throw new ArgumentOutOfRangeException("index");
        }
        protected override IEnumerator LogicalChildren
        {
            get
            {
                // The list holds only the Border, the same single child that GetVisualChild
                // returns.
                if (_logicalChildren == null)
                {
                    _logicalChildren = new ArrayList();
                    _logicalChildren.Add(_container);
                }
                return _logicalChildren.GetEnumerator();
            }
        }
        #endregion
    }
}
