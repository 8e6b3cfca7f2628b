/*
 * Draws a real-time analyser display as a templated WPF control: one column per octave band from
 * UnitControl.RTAOctaves, with rotated frequency labels in one grid and, in a scrolling plot grid,
 * one row per dB graduation. Each band gets a selection highlight, a peak bar and three thin
 * traces. Each shape is placed by binding its Grid.Row to a property of the matching RTAData item
 * through DBToRowConverter. OnApplyTemplate looks up the template parts and builds everything; a
 * change of DBStep or ItemsSource clears and rebuilds it, while SelectedColumn only toggles the
 * highlights. Dragging with the left button scrolls the plot vertically, and the ZoomIn and
 * ZoomOut commands step the font size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Collections.Generic;
using JSD100MALib.Model;
using System.Collections.ObjectModel;
using System.Windows.Shapes;

namespace JSD100MA.DefaultSkin.Controls
{
    [TemplatePart(Name = "PART_OctaveGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_PlotGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_PlotScrollViewer", Type = typeof(ScrollViewer))]
    public class RTAControl : Control
    {
        /// <summary>
        /// Font-size bounds checked by the zoom CanExecute handlers; each zoom step changes the
        /// size by 2.
        /// </summary>
        private const double MaxFontSize = 14;
        private const double MinFontSize = 8;

        Grid _octaveGrid;
        Grid _plotGrid;
        ScrollViewer _plotScrollViewer;

        /// <summary>
        /// Pointer position and vertical offset captured on left-button down. Each later move
        /// scrolls relative to these, so a long drag does not accumulate error.
        /// </summary>
        Point _scrollPoint;
        Double _scrollStartY;

        /// <summary>
        /// One highlight per band, in band order; entry n is shown when SelectedColumn equals n. It
        /// stays null until the first grid build, and SelectedColumnChanged uses that to skip early
        /// calls.
        /// </summary>
        List<Border> _columnSelectors;

        /// <summary>
        /// Per-band shapes, each list in band order, so entry n lines up with the n-th RTAData item
        /// when bindings are made.
        /// </summary>
        List<Rectangle> _indicators;
        List<Rectangle> _responses;
        List<Rectangle> _respUpperLimit;
        List<Rectangle> _respLowerLimit;
        /// <summary>
        /// Cached copy of ItemsSource, set in ItemsSourceChanged; UpdateRanges reads this field
        /// rather than the property.
        /// </summary>
        ObservableCollection<RTAData> _items;

        /// <summary>
        /// Static, so every instance shares one converter of each kind.
        /// </summary>
        static DBToRowConverter _dbToRowConverter;
        static BooleanToVisibilityConverter _booleanToVisibilityConverter;

        static RTAControl()
        {
            _dbToRowConverter = new DBToRowConverter();
            _booleanToVisibilityConverter = new BooleanToVisibilityConverter();
            // Makes the control pick up the style keyed by its own type in the theme resources,
            // which is where a template with the three named parts comes from.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RTAControl), new FrameworkPropertyMetadata(typeof(RTAControl)));
        }

        public RTAControl()
        {
            // The zoom commands are bound on the control itself, so they are handled when invoked
            // on the control or on anything inside it. The CanExecute handlers keep the font size
            // near MinFontSize..MaxFontSize.
            CommandBindings.Add(new CommandBinding(Commands.ZoomIn, ZoomIn_Executed, ZoomIn_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ZoomOut, ZoomOut_Executed, ZoomOut_CanExecute));


        }

        public override void OnApplyTemplate()
        {
            // Parts are fetched with as, so a template that lacks one of them, or gives it another
            // type, leaves a null field; the event wiring or UpdateRanges then throws.
            _octaveGrid = GetTemplateChild("PART_OctaveGrid") as Grid;
            _plotGrid = GetTemplateChild("PART_PlotGrid") as Grid;
            _plotScrollViewer = GetTemplateChild("PART_PlotScrollViewer") as ScrollViewer;
            // Preview events tunnel, so these handlers run before any child of the scroll viewer
            // can mark the mouse events handled.
            _plotScrollViewer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(plotScrollViewer_PreviewMouseLeftButtonDown);
            _plotScrollViewer.PreviewMouseMove += new MouseEventHandler(plotScrollViewer_PreviewMouseMove);
            _plotScrollViewer.PreviewMouseUp += new MouseButtonEventHandler(plotScrollViewer_PreviewMouseUp);
            // First build of the grid. Before this point, property callbacks find _plotGrid null
            // and skip the rebuild.
            UpdateRanges();
        }

        /// <summary>
        /// Clears both grids and rebuilds them from scratch: a spacer column, one column per octave
        /// band, one row per dB graduation plus a zero-height final row, then binds each band's
        /// shapes to its item when items exist. Every shape list is replaced, so the old shapes are
        /// dropped.
        /// </summary>
        private void UpdateRanges()
        {
            // X is the bottom of the scale and Y the top; the row loop counts down from Y to X.
            Vector dbRange = DBRange;

            _octaveGrid.Children.Clear();
            _octaveGrid.ColumnDefinitions.Clear();

            _plotGrid.Children.Clear();
            _plotGrid.ColumnDefinitions.Clear();
            _plotGrid.RowDefinitions.Clear();

            _columnSelectors = new List<Border>();

            _indicators = new List<Rectangle>();
            _responses = new List<Rectangle>();
            _respUpperLimit = new List<Rectangle>();
            _respLowerLimit = new List<Rectangle>();

            // Column 0 of both grids is a narrow tick column, capped at 15 and in the same
            // SharedSizeGroup. Band n therefore sits in column n + 1.
            ColumnDefinition spacerColumn = new ColumnDefinition { MaxWidth = 15, SharedSizeGroup = "TickColumn" };
            _plotGrid.ColumnDefinitions.Add(spacerColumn);

            ColumnDefinition spacerColumn2 = new ColumnDefinition { MaxWidth = 15, SharedSizeGroup = "TickColumn" };
            _octaveGrid.ColumnDefinitions.Add(spacerColumn2);

            // add octave bands
            Border spacer = new Border();
            Grid.SetColumn(spacer, 0);
            Grid.SetIsSharedSizeScope(spacer, true);
            bool alternate = false;
            int columnIndex = 0;
            // Each band adds one column to both grids, so the band position, the column index
            // minus one and the per-band list index all stay equal.
            foreach (double octave in UnitControl.RTAOctaves)
            {
                double band = octave;
                ColumnDefinition column = new ColumnDefinition();
                _octaveGrid.ColumnDefinitions.Add(column);
                TextBlock tb = new TextBlock();
                _octaveGrid.Children.Add(tb);
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                // Rotated 90 degrees so long labels fit in narrow band columns. LayoutTransform
                // rotates the measured size too, not only the drawing.
                tb.LayoutTransform = new RotateTransform(90);
                // Labels below 1000 are whole numbers, e.g. 500 gives "500". Whole thousands get
                // K, e.g. 2000 gives "2K". Other values use two decimals with trailing zeros
                // dropped, e.g. 1250 gives "1.25" and 1600 gives "1.60", then "1.6".
                if (band < 1000)
                    tb.Text = band.ToString("F0");
                else if (band >= 1000)
                {
                    if ((band % 1000) == 0)
                        tb.Text = (band / 1000).ToString("F0") + "K";
                    else
                        tb.Text = (band / 1000).ToString("F2").TrimEnd('0');
                }
                Grid.SetColumn(tb, _octaveGrid.ColumnDefinitions.IndexOf(column));

                // add plot grids
                ColumnDefinition plotColumn = new ColumnDefinition();
                _plotGrid.ColumnDefinitions.Add(plotColumn);

                Border columnSelector = new Border();
                _plotGrid.Children.Add(columnSelector);
                // Translucent red overlay for the selected band; the other bands' overlays are
                // hidden, not collapsed.
                columnSelector.Background = Brushes.Red;
                columnSelector.Opacity = 0.1;
                // columnIndex is 0-based here and in SelectedColumnChanged. Both paths must agree
                // if either is changed.
                columnSelector.Visibility = SelectedColumn == columnIndex++ ? Visibility.Visible : Visibility.Hidden;
                _columnSelectors.Add(columnSelector);
                Grid.SetColumn(columnSelector, _plotGrid.ColumnDefinitions.IndexOf(plotColumn));
                // The rows do not exist yet at this point, so a span of 1000 is used to cover
                // every graduation row that DBRange and DBStep produce. Grid clamps a span that
                // runs past the last row.
                Grid.SetRowSpan(columnSelector, 1000);
                // Z order within a band column: row background 0, highlight 1, peak bar 2,
                // response 3, upper limit 4, lower limit 5.
                Panel.SetZIndex(columnSelector, 1);

                // Peak bar, 6 high, centred in whichever row its binding to the item's Value
                // selects.
                Rectangle indicator = new Rectangle();
                _plotGrid.Children.Add(indicator);
                indicator.HorizontalAlignment = HorizontalAlignment.Stretch;
                indicator.VerticalAlignment = VerticalAlignment.Center;
                indicator.Height = 6;
                indicator.Stroke = Brushes.Yellow;
                indicator.Fill = Brushes.LimeGreen;
                _indicators.Add(indicator);
                Grid.SetColumn(indicator, _plotGrid.ColumnDefinitions.IndexOf(plotColumn));
                Panel.SetZIndex(indicator, 2);

                // add response
                DoubleCollection strokeDash = new DoubleCollection();
                strokeDash.Add(3);
                strokeDash.Add(3);
                Rectangle response = new Rectangle();
                _plotGrid.Children.Add(response);
                response.HorizontalAlignment = HorizontalAlignment.Stretch;
                response.VerticalAlignment = VerticalAlignment.Center;
                response.Height = 1;
                response.Stroke = Brushes.LightGreen;
                response.Fill = Brushes.LightGreen;
                response.StrokeDashArray = strokeDash;
                response.StrokeDashCap = PenLineCap.Round;
                response.Opacity = .8;

                Rectangle respUpperLimit = new Rectangle();
                _plotGrid.Children.Add(respUpperLimit);
                respUpperLimit.HorizontalAlignment = HorizontalAlignment.Stretch;
                // The upper-limit line sits at the top edge of its row, the lower-limit line at
                // the bottom edge, and the response line in the middle.
                respUpperLimit.VerticalAlignment = VerticalAlignment.Top;
                respUpperLimit.Height = 1;
                respUpperLimit.Stroke = Brushes.Yellow;
                respUpperLimit.Fill = Brushes.Black;
                respUpperLimit.StrokeDashArray = strokeDash;
                respUpperLimit.StrokeDashCap = PenLineCap.Round;
                respUpperLimit.Opacity = .8;

                Rectangle respLowerLimit = new Rectangle();
                _plotGrid.Children.Add(respLowerLimit);
                respLowerLimit.HorizontalAlignment = HorizontalAlignment.Stretch;
                respLowerLimit.VerticalAlignment = VerticalAlignment.Bottom;
                respLowerLimit.Height = 1;
                respLowerLimit.Stroke = Brushes.Cyan;
                respLowerLimit.Fill = Brushes.Black;
                respLowerLimit.StrokeDashArray = strokeDash;
                respLowerLimit.StrokeDashCap = PenLineCap.Round;
                respLowerLimit.Opacity = .8;

                // One binding object is applied to all three traces. They show only while
                // TrackPeaks is true; the converter gives Collapsed for false.
                Binding visibilityBinding = new Binding("TrackPeaks");
                visibilityBinding.Source = this;
                visibilityBinding.Converter = _booleanToVisibilityConverter;
                response.SetBinding(Rectangle.VisibilityProperty, visibilityBinding);
                respUpperLimit.SetBinding(Rectangle.VisibilityProperty, visibilityBinding);
                respLowerLimit.SetBinding(Rectangle.VisibilityProperty, visibilityBinding);

                _responses.Add(response);
                _respUpperLimit.Add(respUpperLimit);
                _respLowerLimit.Add(respLowerLimit);

                Grid.SetColumn(response, _plotGrid.ColumnDefinitions.IndexOf(plotColumn));
                Panel.SetZIndex(response, 3);

                Grid.SetColumn(respUpperLimit, _plotGrid.ColumnDefinitions.IndexOf(plotColumn));
                Panel.SetZIndex(respUpperLimit, 4);

                Grid.SetColumn(respLowerLimit, _plotGrid.ColumnDefinitions.IndexOf(plotColumn));
                Panel.SetZIndex(respLowerLimit, 5);
            }

            // add dB plot graduations for peak level indicators
            for (double db = dbRange.Y; db >= dbRange.X; db -= DBStep)
            {
                RowDefinition row = new RowDefinition();
                _plotGrid.RowDefinitions.Add(row);
                TextBlock tb = new TextBlock();
                _plotGrid.Children.Add(tb);
                tb.HorizontalAlignment = HorizontalAlignment.Right;
                tb.VerticalAlignment = VerticalAlignment.Center;
                // The label goes in tick column 0 of this row.
                tb.Text = db.ToString();
                Grid.SetRow(tb, _plotGrid.RowDefinitions.IndexOf(row));
                Grid.SetColumn(tb, 0);
                Grid.SetIsSharedSizeScope(tb, true);

                // Dimmed black cell background spanning every band column, i.e. the column count
                // minus the tick column.
                Border border = new Border();
                _plotGrid.Children.Add(border);
                border.Margin = new Thickness(0, 1, 0, 1);
                border.Background = Brushes.Black;
                border.BorderBrush = Brushes.Black;
                border.Opacity = .25;
                Grid.SetRow(border, _plotGrid.RowDefinitions.IndexOf(row));
                Grid.SetColumn(border, 1);
                Grid.SetColumnSpan(border, _plotGrid.ColumnDefinitions.Count - 1);
                Panel.SetZIndex(border, 0);

                // Odd-index rows (1, 3, 5, ...) also get a white line, 1 high, across the band
                // columns; with the defaults that is 18 lines.
                if ((_plotGrid.RowDefinitions.IndexOf(row) & 1) == 1)
                {
                    Rectangle r = new Rectangle();
                    _plotGrid.Children.Add(r);
                    r.Height = 1;
                    if (alternate)
                        r.Fill = Brushes.White;
                    else
                        r.Fill = Brushes.White;
                    alternate = !alternate;
                    r.Opacity = .5;

                    Grid.SetRow(r, _plotGrid.RowDefinitions.IndexOf(row));
                    Grid.SetColumn(r, 1);
                    Grid.SetColumnSpan(r, _plotGrid.ColumnDefinitions.Count - 1);
                    Panel.SetZIndex(r, 0);
                }
            }

            // Zero-height row appended after the graduations. Its index equals the number of
            // graduation rows, which is 36 with the defaults.
            RowDefinition overloadRow = new RowDefinition();
            overloadRow.Height = new GridLength(0, GridUnitType.Pixel);
            _plotGrid.RowDefinitions.Add(overloadRow);

            // Bar rows are bound only if items exist when the grid is built. Setting ItemsSource
            // later rebuilds the grid, which binds them.
            if (_items != null)
            {
                // The enumerator is walked in step with each shape list, so shape n binds to item
                // n, and the items must follow the order of UnitControl.RTAOctaves. It is
                // restarted for each of the four lists.
                System.Collections.Generic.IEnumerator<RTAData> itemsEnumerator = _items.GetEnumerator();
                foreach (Rectangle r in _indicators)
                {
                    itemsEnumerator.MoveNext();
                    // The bar's Grid.Row is bound, not set once, so it follows the item's Value
                    // through DBToRowConverter; the control itself is passed as the converter
                    // parameter.
                    Binding indicatorBinding = new Binding("Value");
                    indicatorBinding.Source = itemsEnumerator.Current;
                    indicatorBinding.Converter = _dbToRowConverter;
                    indicatorBinding.ConverterParameter = this;
                    r.SetBinding(Grid.RowProperty, indicatorBinding);
                }

                itemsEnumerator = _items.GetEnumerator();
                foreach (Rectangle r in _responses)
                {
                    itemsEnumerator.MoveNext();
                    // The response, upper and lower traces bind the same way, to CurveValue,
                    // CurveUpperLimit and CurveLowerLimit.
                    Binding indicatorBinding = new Binding("CurveValue");
                    indicatorBinding.Source = itemsEnumerator.Current;
                    indicatorBinding.Converter = _dbToRowConverter;
                    indicatorBinding.ConverterParameter = this;
                    r.SetBinding(Grid.RowProperty, indicatorBinding);
                }

                itemsEnumerator = _items.GetEnumerator();
                foreach (Rectangle r in _respUpperLimit)
                {
                    itemsEnumerator.MoveNext();
                    Binding indicatorBinding = new Binding("CurveUpperLimit");
                    indicatorBinding.Source = itemsEnumerator.Current;
                    indicatorBinding.Converter = _dbToRowConverter;
                    indicatorBinding.ConverterParameter = this;
                    r.SetBinding(Grid.RowProperty, indicatorBinding);
                }

                itemsEnumerator = _items.GetEnumerator();
                foreach (Rectangle r in _respLowerLimit)
                {
                    itemsEnumerator.MoveNext();
                    Binding indicatorBinding = new Binding("CurveLowerLimit");
                    indicatorBinding.Source = itemsEnumerator.Current;
                    indicatorBinding.Converter = _dbToRowConverter;
                    indicatorBinding.ConverterParameter = this;
                    r.SetBinding(Grid.RowProperty, indicatorBinding);
                }

            }
        }

        /// <summary>
        /// Change callback for DBStep only; DBRange is registered without it, so changing the range
        /// alone does not rebuild the grid. Before the template is applied there is no grid yet;
        /// OnApplyTemplate builds it with the new step.
        /// </summary>
        private static void RangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RTAControl control = d as RTAControl;
            if (control._plotGrid == null)
                return;
            control.UpdateRanges();
            // A rebuild resets the rows, so the highest bar is scrolled back into view.
            control.BringPeakIndicatorIntoView();
        }

        /// <summary>
        /// Scrolls to the peak bar with the smallest row index, which is the highest dB because row
        /// 0 is the top. For example, bars in rows 5, 3 and 12 pick row 3. On a tie the first band
        /// wins, and a bar in row 1000 or beyond is never picked.
        /// </summary>
        private void BringPeakIndicatorIntoView()
        {
            Rectangle rectToScroll = null;
            int highestRow = 1000;
            foreach (Rectangle rect in _indicators)
            {
                int row = (int) rect.GetValue(Grid.RowProperty);
                if (row < highestRow)
                {
                    rectToScroll = rect;
                    highestRow = row;
                }
            }
            if (rectToScroll != null)
                rectToScroll.BringIntoView();
        }

        void plotScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _scrollPoint = e.GetPosition(_plotScrollViewer);
            _scrollStartY = _plotScrollViewer.VerticalOffset;
            // The ScrollNS cursor appears only when the content is taller than the viewport, i.e.
            // when a drag can actually scroll; mouse up restores the arrow.
            Cursor = _plotScrollViewer.ExtentHeight > _plotScrollViewer.ViewportHeight ?
                Cursors.ScrollNS : Cursors.Arrow;
        }

        void plotScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Get the vertical offset
                Point currentPoint = e.GetPosition(_plotScrollViewer);
                // Both branches equal _scrollPoint.Y - currentPoint.Y. Dragging down 40 gives -40,
                // so the offset drops and the content follows the pointer; ScrollToVerticalOffset
                // clamps the offset to the scrollable range.
                double offset = currentPoint.Y > _scrollPoint.Y ?
                    -(currentPoint.Y - _scrollPoint.Y) : (_scrollPoint.Y - currentPoint.Y);

                _plotScrollViewer.ScrollToVerticalOffset(_scrollStartY + offset);
            }
        }

        private void plotScrollViewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        #region DBRange

        /// <summary>
        /// X is the lowest and Y the highest graduation; the default is -50 to 20.
        /// </summary>
        public Vector DBRange
        {
            get { return (Vector)GetValue(DBRangeProperty); }
            set { SetValue(DBRangeProperty, value); }
        }

        public static readonly DependencyProperty DBRangeProperty =
            DependencyProperty.Register("DBRange", typeof(Vector), typeof(RTAControl), new PropertyMetadata(new Vector(-50, 20)));

        #endregion

        #region DBStep

        /// <summary>
        /// Distance between graduation rows; each rebuild walks down from DBRange.Y by this amount.
        /// </summary>
        public double DBStep
        {
            get { return (double)GetValue(DBStepProperty); }
            set { SetValue(DBStepProperty, value); }
        }

        public static readonly DependencyProperty DBStepProperty =
            DependencyProperty.Register("DBStep", typeof(double), typeof(RTAControl), new PropertyMetadata(2.0, RangeChanged));

        #endregion

        #region ItemsSource

        /// <summary>
        /// Caches the new collection and, once the template has built the grid, rebuilds it so the
        /// bars are bound to the new items.
        /// </summary>
        public static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RTAControl control = d as RTAControl;
            // A null source leaves _items null, so the rebuild creates bars with no row bindings.
            control._items = e.NewValue as ObservableCollection<RTAData>;
            if (control._plotGrid != null)
                control.UpdateRanges();
        }

        public ObservableCollection<RTAData> ItemsSource
        {
            get { return (ObservableCollection<RTAData>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(ObservableCollection<RTAData>), typeof(RTAControl),
            new PropertyMetadata(null, ItemsSourceChanged));

        #endregion

        #region CornerRadius

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(RTAControl));

        #endregion

        #region TrackPeaks

        /// <summary>
        /// Drives the Visibility binding of every response and limit trace created in UpdateRanges.
        /// </summary>
        public bool TrackPeaks
        {
            get { return (bool)GetValue(TrackPeaksProperty); }
            set { SetValue(TrackPeaksProperty, value); }
        }

        public static readonly DependencyProperty TrackPeaksProperty =
            DependencyProperty.Register("TrackPeaks", typeof(bool), typeof(RTAControl),
            new PropertyMetadata(false));

        #endregion

        #region SelectedColumn

        /// <summary>
        /// Before the first build there are no highlights. UpdateRanges reads SelectedColumn
        /// itself, so a value set early is still applied. Any value outside 0 to the band count
        /// minus 1, such as the default -1, hides every highlight.
        /// </summary>
        public static void SelectedColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RTAControl control = d as RTAControl;
            int columnIndex = 0;
            if (control._columnSelectors == null)
                return;

            int columnToSelect = (int)e.NewValue;

            foreach(Border columnSelector in control._columnSelectors)
            {
                if(columnToSelect == columnIndex)
                    columnSelector.Visibility = Visibility.Visible;
                else
                    columnSelector.Visibility = Visibility.Hidden;
                columnIndex++;
            }
        }

        public int SelectedColumn
        {
            get { return (int)GetValue(SelectedColumnProperty); }
            set { SetValue(SelectedColumnProperty, value); }
        }

        public static readonly DependencyProperty SelectedColumnProperty =
            DependencyProperty.Register("SelectedColumn", typeof(int), typeof(RTAControl),
            new PropertyMetadata(-1, SelectedColumnChanged));

        #endregion

        #region Decay

        public long Decay
        {
            get { return (long)GetValue(DecayProperty); }
            set { SetValue(DecayProperty, value); }
        }

        public static readonly DependencyProperty DecayProperty =
            DependencyProperty.Register("Decay", typeof(long), typeof(RTAControl),
            new PropertyMetadata((long)0));

        #endregion

        #region DataOffset

        public double DataOffset
        {
            get { return (double)GetValue(DataOffsetProperty); }
            set { SetValue(DataOffsetProperty, value); }
        }

        public static readonly DependencyProperty DataOffsetProperty =
            DependencyProperty.Register("DataOffset", typeof(double), typeof(RTAControl),
            new PropertyMetadata(0.0));

        #endregion

        #region CurveOffset

        public double CurveOffset
        {
            get { return (double)GetValue(CurveOffsetProperty); }
            set { SetValue(CurveOffsetProperty, value); }
        }

        public static readonly DependencyProperty CurveOffsetProperty =
            DependencyProperty.Register("CurveOffset", typeof(double), typeof(RTAControl),
            new PropertyMetadata(0.0));

        #endregion

        #region RTASource

        public string RTASource
        {
            get { return (string)GetValue(RTASourceProperty); }
            set { SetValue(RTASourceProperty, value); }
        }

        public static readonly DependencyProperty RTASourceProperty =
            DependencyProperty.Register("RTASource", typeof(string), typeof(RTAControl),
            new PropertyMetadata("cal"));

        #endregion

        #region Font Zoom

        /// <summary>
        /// Reads the inherited text font size, which the band and dB labels pick up unless it is
        /// set on them directly.
        /// </summary>
        private double GetFontSize()
        {
            return (double)GetValue(TextElement.FontSizeProperty);
        }

        private void ZoomIn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetFontSize() < MaxFontSize;
        }

        private void ZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Sets a local font size 2 larger. CanExecute checks only the current size, so a start
            // of 13 reaches 15. Bigger labels change the layout, so the peak bar is brought back
            // into view.
            SetValue(TextElement.FontSizeProperty, GetFontSize() + 2);
            BringPeakIndicatorIntoView();
        }

        private void ZoomOut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetFontSize() > MinFontSize;
        }

        private void ZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Shrinks by 2 the same way; from 10 it steps to 8, and then the command is disabled.
            SetValue(TextElement.FontSizeProperty, GetFontSize() - 2);
            BringPeakIndicatorIntoView();
        }

        #endregion
    }
}
