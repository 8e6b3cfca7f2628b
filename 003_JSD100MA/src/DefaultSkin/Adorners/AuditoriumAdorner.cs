/*
 * Draws a semi-transparent rounded panel over an adorned element, holding an icon, a faded mirror
 * image of that icon, a wrapped message and a command button. The constructor builds the whole
 * element tree once and registers the border as the adorner's single visual and logical child, but
 * it sets no content. Visibility, text, icon and button state arrive only when DataContext
 * changes, when the handler binds the adorner and its parts to properties of the new context
 * object. ArrangeOverride then stretches the border over the whole area the adorner is given.
 */
using JSD100MA.DefaultSkin.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


namespace JSD100MA.DefaultSkin.Adorners
{
    /// <summary>
    /// Расширяем функционал визуального интерфейса при закрытии аудитории
    /// </summary>
    class AuditoriumAdorner: Adorner
    {
        #region Private state
        private const int MaxTextWidth = 375; // Максимальный размер текста верхнего информационного сообщения
        private const int ImageWidth = 36; // Ширина информационной иконки
        private const int ImageHeight = 36; // Высота информационной иконки
        /// <summary>
        /// Filled lazily by LogicalChildren, with the border as its only entry.
        /// </summary>
        private ArrayList _logicalChildren;
        /// <summary>
        /// Root of the adorner's content and its only visual child; every other element lives
        /// inside its grid.
        /// </summary>
        private Border _container;
        private Image _image;
        private Button _button;
        private TextBlock _message;
        #endregion

        #region Ctor
        public AuditoriumAdorner(UIElement element): base(element)
        {
            // Opacity 0.8 on the border also applies to the icon, text and button inside it.
            _container = new Border();
            _container.Background = Brushes.AliceBlue;
            _container.BorderBrush = Brushes.Black;
            _container.BorderThickness = new Thickness(1.0);// Размер границы
            _container.CornerRadius = new CornerRadius(5.0);// Радиус закругления
            _container.Padding = new Thickness(10.0);
            _container.HorizontalAlignment = HorizontalAlignment.Center;// Выравнивание панели по вертикали и горизонтали
            _container.VerticalAlignment = VerticalAlignment.Center;
            _container.Opacity = 0.8;// Степень прозрачности панели 


            // Two auto-sized rows and columns: row 0 holds the icon in column 0 and both the text
            // and the button in column 1, and row 1 holds only the icon's reflection under column
            // 0.
            Grid grid1 = new Grid();
            grid1.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid1.VerticalAlignment = VerticalAlignment.Stretch;

            ColumnDefinition col1 = new ColumnDefinition();
            ColumnDefinition col2 = new ColumnDefinition();
            RowDefinition row1 = new RowDefinition();
            RowDefinition row2 = new RowDefinition();

            row1.Height = new GridLength(1, GridUnitType.Auto);
            row2.Height = new GridLength(1, GridUnitType.Auto);

            grid1.RowDefinitions.Add(row1);
            grid1.RowDefinitions.Add(row2);

            col1.Width = new GridLength(1, GridUnitType.Auto);
            col2.Width = new GridLength(1, GridUnitType.Auto);

            grid1.ColumnDefinitions.Add(col1);
            grid1.ColumnDefinitions.Add(col2);




            _image = new Image();
            if (_image != null)// Создаем новый элемент Image
            {
                _image.Width = ImageWidth; //Ширина иконки
                _image.Height = ImageHeight; //Высота иконки
                _image.HorizontalAlignment = HorizontalAlignment.Center;
                _image.VerticalAlignment = VerticalAlignment.Center;
                _image.Margin = new Thickness(200.0, 500.0, 0.0, 0.0);

                Grid.SetColumn(_image, 0);
                Grid.SetRow(_image, 0);

                grid1.Children.Add(_image);
                // The brush paints the live image, so the reflection follows whatever Source the
                // binding sets later.
                VisualBrush brush = new VisualBrush(_image);
                // ScaleY of -1 around centre y = 36 / 2 = 18 flips the picture upside down within
                // its own 36×36 box; ScaleX of 1 leaves it unmirrored sideways.
                brush.Transform = new ScaleTransform(1, -1, _image.Width, _image.Height / 2);
                // Used as an opacity mask, it gives full opacity at the top edge of the reflection
                // and fades to fully transparent at 75% of its height (27 of 36 pixels) and below.
                LinearGradientBrush gbrush = new LinearGradientBrush();
                gbrush.StartPoint = new Point(0.5, 0);
                gbrush.EndPoint = new Point(0.5, 1);
                gbrush.GradientStops.Add(
                new GradientStop(Colors.Black, 0.0));
                gbrush.GradientStops.Add(
                new GradientStop(Colors.Transparent, 0.75));


                // Sized like the icon so the flipped brush maps onto it one to one.
                Border flectBack = new Border();
                flectBack.Width = _image.Width;
                flectBack.Height = _image.Height;
                flectBack.Background = brush;
                flectBack.OpacityMask = gbrush;

                Grid.SetRow(flectBack, 1);
                    Grid.SetColumn(flectBack, 0);

                    grid1.Children.Add(flectBack);
            }
            
            _message = new TextBlock();
            // Text wider than 375 wraps onto new lines, and each full line is stretched to both
            // edges.
            _message.MaxWidth = MaxTextWidth; // Устанавливаем максимальную ширину текста
            _message.Foreground = Brushes.Black;
            _message.VerticalAlignment = VerticalAlignment.Stretch;
            _message.HorizontalAlignment = HorizontalAlignment.Stretch;
            _message.TextWrapping = TextWrapping.Wrap; // Переносит текст
            _message.TextAlignment = TextAlignment.Justify; // по ширине
            _message.VerticalAlignment = VerticalAlignment.Center;
            _message.Margin = new Thickness(160.0, 100.0, 0.0, 0.0);
            _message.FontFamily = new FontFamily("Tahoma");
            _message.FontSize = 20.00;

            // The message and the button share this cell; their top margins of 100 and 200 keep
            // the button below the text.
            Grid.SetColumn(_message, 1);
            Grid.SetRow(_message, 0);
            
            grid1.Children.Add(_message);


            _button = new Button();
            // The as cast yields null when the resource is missing or is not a Style, and the
            // button then keeps its default look.
            _button.Style = Application.Current.Resources["AdornerButton"] as Style;
            _button.VerticalAlignment = VerticalAlignment.Center;
            _button.Margin = new Thickness(175.0, 200.0, 0.0, 0.0);

            Grid.SetColumn(_button, 1);
            Grid.SetRow(_button, 0);
            grid1.Children.Add(_button);

            _container.Child = grid1;

            // Both calls are needed: the visual one makes the border render and hit-test, and the
            // logical one ties it into the logical tree that LogicalChildren reports.
            AddLogicalChild(_container);
            AddVisualChild(_container);
            // Bindings are created only in this handler, so until a DataContext is set the message
            // is empty, the image has no source and the button has no content.
            DataContextChanged += AuditoriumAdorner_DataContextChanged;
        }
        #endregion

        #region Public / Protected / Internal Methods and Events handlers
        /// <summary>
        /// Обработка изменения контекста данных (привязывание)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AuditoriumAdorner_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            #region Создание привязок
            var visibilityBinding = new Binding("DisplayAuditoriumMessage");// Флаг необходимости отображения адорнера
            var messageBinding = new Binding("AuditoriumMessage");// Информационное сообщение
            var imageSourceBinding = new Binding("StatusIcon");// Путь к иконке
            var buttonVisibilityBinding = new Binding("DisplayButton");// Флаг необходимости отображения кнопки
            var buttonTextBinding = new Binding("DisplayButtonText");// Текст кнопки

            visibilityBinding.Mode = BindingMode.OneWay;
            messageBinding.Mode = BindingMode.OneWay;
            imageSourceBinding.Mode = BindingMode.OneWay;
            buttonVisibilityBinding.Mode = BindingMode.OneWay;
            buttonTextBinding.Mode = BindingMode.OneWay;

            // Each binding's Source is set explicitly to the new context object rather than taken
            // from the inherited DataContext.
            visibilityBinding.Source = messageBinding.Source = imageSourceBinding.Source = buttonVisibilityBinding.Source = buttonTextBinding.Source = e.NewValue;
            // True maps to Visible and false to Collapsed, so a false flag removes the whole
            // adorner, not just the message, from layout and hit-testing.
            visibilityBinding.Converter = new BooleanToVisibilityConverter();
            buttonVisibilityBinding.Converter = new BooleanToVisibilityConverter();
            #endregion

            #region Установка привязок
            // SetBinding replaces any binding made for a previous data context, so repeated
            // context changes do not stack bindings.
            SetBinding(VisibilityProperty, visibilityBinding);
            _message.SetBinding(TextBlock.TextProperty, messageBinding);
            _image.SetBinding(Image.SourceProperty, imageSourceBinding);
            _button.SetBinding(VisibilityProperty, buttonVisibilityBinding);
            _button.SetBinding(ContentControl.ContentProperty, buttonTextBinding);
            // Reassigned with the same shared command on every context change.
            _button.Command = Commands.AdornerCommand;
            #endregion
        }

        /// <summary>
        /// Переопределение базового метода. Установка размеров адорнера.
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The border is placed at the adorner's origin and given the full final size, so it
            // covers the adorned element's whole area.
            Point p = new Point(0, 0);
            Rect reg = new Rect(p, finalSize);
            _container.Arrange(reg);
            // Pinning Width and Height to the final size keeps later measure passes from shrinking
            // the centred border down to its content.
            _container.Height = finalSize.Height;
            _container.Width = finalSize.Width;
            return finalSize;
        }
        #endregion

        #region Visual and Logical Child Support
        /// <summary>
        /// Must agree with GetVisualChild, where only index 0 is valid.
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
                // Built on first request and reused afterwards; the border is assigned only in the
                // constructor, so the list needs no refresh.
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
