// A stand-in for the outside chart control LineChartControl, which no package registry serves.
// Written from the project's callers (003_JSD100MA/src/DefaultSkin/Controls/CrossoverPlot.xaml
// and CrossoverPlot.xaml.cs): only the members they use. Each data series is drawn as a line on a
// canvas, scaled to the range of the data; no axes, grid or legend are drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LineCharts;

namespace LineChartControl
{
    public class LineChartControlLib : UserControl
    {
        private readonly Canvas _canvas = new Canvas { ClipToBounds = true };

        public LineChartControlLib()
        {
            DataCollection = new DataCollection();
            Ymin = double.NaN;
            Content = _canvas;
            SizeChanged += delegate { RefreshChart(); };
        }

        public DataCollection DataCollection { get; private set; }

        /// <summary>
        /// Kept for the callers; this stand-in draws no legend.
        /// </summary>
        public bool IsLegend { get; set; }

        public Legend.LegendPositionEnum LegendPosition { get; set; }

        /// <summary>
        /// Lower limit of the y axis; NaN takes the lowest data value.
        /// </summary>
        public double Ymin { get; set; }

        /// <summary>
        /// Redraws every series in DataCollection.DataList.
        /// </summary>
        public void RefreshChart()
        {
            _canvas.Children.Clear();
            List<Point> all = DataCollection.DataList.SelectMany(ds => ds.LineSeries.Points).ToList();
            if (all.Count == 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return;

            double xMin = all.Min(p => p.X), xMax = all.Max(p => p.X);
            double yMin = double.IsNaN(Ymin) ? all.Min(p => p.Y) : Ymin, yMax = all.Max(p => p.Y);
            double xSpan = xMax > xMin ? xMax - xMin : 1;
            double ySpan = yMax > yMin ? yMax - yMin : 1;

            foreach (DataSeries ds in DataCollection.DataList)
            {
                Polyline line = new Polyline { Stroke = ds.LineColor, StrokeThickness = ds.LineThickness };
                foreach (Point p in ds.LineSeries.Points)
                {
                    line.Points.Add(new Point((p.X - xMin) / xSpan * ActualWidth, (yMax - p.Y) / ySpan * ActualHeight));
                }
                _canvas.Children.Add(line);
            }
        }
    }
}

namespace LineCharts
{
    public class DataCollection
    {
        public DataCollection()
        {
            DataList = new List<DataSeries>();
        }

        public List<DataSeries> DataList { get; private set; }
    }

    /// <summary>
    /// One curve: its points in data units are held in LineSeries.Points.
    /// </summary>
    public class DataSeries
    {
        public DataSeries()
        {
            LineSeries = new Polyline();
            LineColor = Brushes.Black;
            LineThickness = 1;
        }

        public string SeriesName { get; set; }

        public Brush LineColor { get; set; }

        public double LineThickness { get; set; }

        public Polyline LineSeries { get; set; }
    }

    public class Legend
    {
        public enum LegendPositionEnum
        {
            BottomCenter
        }
    }
}
