/*
 * Draws the frequency-response curves of up to four crossover bands (Low, Mid, High, EX) on a line
 * chart. Callers set WPF dependency properties, and each property's change callback decides what
 * to update. Most callbacks store any shared value on xoPlot, rebuild one band filter or all four
 * from that band's CrossoverBand data, and then call RefreshPlotData. RefreshPlotData asks xoPlot
 * for 146 samples per band and turns them into chart series. Enable gates the whole flow: while it
 * is false, most callbacks skip the rebuild, and turning it on copies the shared settings and
 * rebuilds every filter before the first draw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Controls {
    /// <summary>
    /// Interaction logic for CrossoverPlot.xaml
    /// </summary>
    public partial class CrossoverPlot : UserControl {
        public int dbgCnt = 1;
        /// <summary>
        /// Holds the filter settings and band filters that every callback rebuilds and AddData
        /// samples. It stays null until the constructor has run InitializeComponent and set Enable.
        /// </summary>
        public XoverPlot xoPlot = null;

        public CrossoverPlot() {
            // InitializeComponent must run first because the Enable callback and ClearPlotData use
            // myLineChart, which the XAML creates.
            InitializeComponent();
            Enable = false;             // Default to false
            // If the Enable callback runs for the false value, it only clears the chart and does
            // not touch xoPlot, so creating xoPlot after that assignment still works.
            xoPlot = new XoverPlot();
        }

        /// <summary>
        /// Sizes the chart to fill the grid on every resize. While enabled it also rebuilds the
        /// series list through AddData, but without the RefreshChart call that RefreshPlotData
        /// adds.
        /// </summary>
        private void rootGrid_SizeChanged(object sender, SizeChangedEventArgs e) {
            this.myLineChart.Width = this.rootGrid.ActualWidth;
            this.myLineChart.Height = this.rootGrid.ActualHeight;
            if (Enable == true) {
                AddData();
            }
        }

        /// <summary>
        /// Used whenever the control is disabled. It empties the series list and redraws, so the
        /// chart is blank rather than showing stale curves.
        /// </summary>
        public void ClearPlotData() {
            this.myLineChart.DataCollection.DataList.Clear();
            this.myLineChart.RefreshChart();
        }

        /// <summary>
        /// Rebuilds the series from xoPlot's current filters and then redraws. Every path that
        /// changes a filter ends here, so a filter built without this call stays off screen until
        /// the next refresh.
        /// </summary>
        public void RefreshPlotData() {
            AddData();
            this.myLineChart.RefreshChart();
        }

        /// <summary>
        /// Turns xoPlot's response data for the current BandChannel into one chart series per
        /// available band. It adds Low, Mid, High and EX in that order. Each series has 146 points
        /// with x equal to the sample index 0 to 145 and y equal to the sample, sometimes scaled by
        /// 1.8.
        /// </summary>
        private void AddData() {
            // Clears first so repeated calls replace the curves instead of stacking copies,
            // because every call below adds new series objects.
            this.myLineChart.DataCollection.DataList.Clear();

            // GetPlotData assigns all four out arrays, so these values are replaced. The loops
            // read indexes 0 to 145, which means each returned array must hold at least 146
            // values.
            double[] low = new double[146];
            double[] mid = new double[146];
            double[] high = new double[146];
            double[] extra = new double[146];

            // The channel chosen here decides both which response xoPlot returns and, further
            // down, which bands get the 1.8 multiplier.
            xoPlot.GetPlotData(BandChannel, 146, out low, out mid, out high, out extra);

            // This first series object goes to Low. If LowBandAvail is false it is never added,
            // and the Mid branch replaces it with a fresh object, so no series instance is added
            // twice.
            LineCharts.DataSeries DS = new LineCharts.DataSeries();
            if (LowBandAvail == true) {
                DS.SeriesName = "Low";
                DS.LineColor = Brushes.Yellow;
                DS.LineThickness = 2;
                for (int i = 0; i < 146; i++) {
                    double x = i;
                    // Low is scaled on every channel. For example, low[10] = -3.0 gives the point
                    // (10, -5.4).
                    double y = low[i] * 1.8;
                    DS.LineSeries.Points.Add(new Point(x, y));
                }
                this.myLineChart.DataCollection.DataList.Add(DS);
            }

            // Mid and High are scaled by 1.8 only on the Left channel, and every other channel
            // plots the raw value. For example, mid[20] = -3.0 gives y = -5.4 on Left and y = -3.0
            // on any other channel.
            if (MidBandAvail == true) {
                DS = new LineCharts.DataSeries();
                DS.SeriesName = "Mid";
                DS.LineColor = Brushes.Green;
                DS.LineThickness = 2;
                for (int i = 0; i < 146; i++) {
                    double x = i;
                    double y;
                    if (BandChannel == Channel.Channels.Left) {
                        y = mid[i] * 1.8;
                    }
                    else {
                        y = mid[i];
                    }
                    DS.LineSeries.Points.Add(new Point(x, y));
                }
                this.myLineChart.DataCollection.DataList.Add(DS);
            }

            if (HighBandAvail == true) {
                DS = new LineCharts.DataSeries();
                DS.SeriesName = "High";
                DS.LineColor = Brushes.Cyan;
                DS.LineThickness = 2;
                for (int i = 0; i < 146; i++) {
                    double x = i;
                    double y;
                    if (BandChannel == Channel.Channels.Left) {
                        y = high[i] * 1.8;
                    }
                    else {
                        y = high[i];
                    }
                    DS.LineSeries.Points.Add(new Point(x, y));
                }
                this.myLineChart.DataCollection.DataList.Add(DS);
            }

            // EX uses a wider rule than Mid and High. It is scaled on Left, LSS and RSS and
            // plotted raw on all other channels.
            if (ExBandAvail == true) {
                DS = new LineCharts.DataSeries();
                DS.SeriesName = "EX";
                DS.LineColor = Brushes.Purple;
                DS.LineThickness = 2;
                for (int i = 0; i < 146; i++) {
                    double x = i;
                    double y;
                    if (BandChannel == Channel.Channels.Left || BandChannel == Channel.Channels.LSS || BandChannel == Channel.Channels.RSS) {
                        y = extra[i] * 1.8;
                    }
                    else {
                        y = extra[i];
                    }
                    DS.LineSeries.Points.Add(new Point(x, y));
                }
                this.myLineChart.DataCollection.DataList.Add(DS);
            }

            // The legend is turned off after the series are added, and its position is set only so
            // it sits at the bottom centre if IsLegend is turned on again.
            this.myLineChart.IsLegend = false;
            this.myLineChart.LegendPosition = LineCharts.Legend.LegendPositionEnum.BottomCenter;
        }

        /// <summary>
        /// Lower y limit of the chart. It is written straight to myLineChart.Ymin by its callback
        /// and has no default in its metadata, so it is 0 until set.
        /// </summary>
        public double Y_MIN {
            get { return (double)GetValue(YMINBindingProperty); }
            set { SetValue(YMINBindingProperty, value); }
        }

        public static readonly DependencyProperty YMINBindingProperty =
            DependencyProperty.Register("Y_MIN", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnYMINPropertyChanged)
            ));

        /// <summary>
        /// Updates the chart's lower y limit, then redraws while enabled. A disabled panel stays
        /// empty; enabling it draws with the new limit.
        /// </summary>
        private static void OnYMINPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;
            // The limit is copied on every change, even while disabled, so a later Enable draws
            // with the latest value.
            xoverPlot.myLineChart.Ymin = xoverPlot.Y_MIN;

            if (xoverPlot.Enable == true) {
                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Master switch for drawing. false clears the chart, and most other callbacks skip
        /// rebuilding and drawing while it is false. The switch to true is where xoPlot is brought
        /// up to date.
        /// </summary>
        public bool Enable {
            get { return (bool)GetValue(EnableBindingProperty); }
            set { SetValue(EnableBindingProperty, value); }
        }

        public static readonly DependencyProperty EnableBindingProperty =
            DependencyProperty.Register("Enable", typeof(bool), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnEnablePropertyChanged)
            ));

        /// <summary>
        /// Disabling only clears the chart. Enabling copies the high pass, HEQ and SEQ values into
        /// xoPlot and rebuilds all four filters before drawing, because their callbacks skip both
        /// while disabled and xoPlot may hold old data.
        /// </summary>
        private static void OnEnablePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;
            // Only the new value matters here. Turning it on rebuilds even if it was already on
            // before, but the callback only fires on a real change.
            if (xoverPlot.Enable == false) {
                xoverPlot.ClearPlotData();
            }
            else {
                // Copies the shared settings because the HP, HEQ and SEQ callbacks write them to
                // xoPlot only while enabled. Changes made while disabled reach xoPlot only through
                // this step.
                xoverPlot.xoPlot.HPF = xoverPlot.HPFreq;
                xoverPlot.xoPlot.HPQ = xoverPlot.HP_Q;
                xoverPlot.xoPlot.HEQ_Freq = xoverPlot.HighBandHEQFreq;
                xoverPlot.xoPlot.HEQ_Gain = xoverPlot.HighBandHEQGain;
                xoverPlot.xoPlot.SEQ_Freq = xoverPlot.HighBandSEQFreq;
                xoverPlot.xoPlot.SEQ_Gain = xoverPlot.HighBandSEQGain;

                // Rebuilds every band from its current CrossoverBand data because band-data and
                // parameter changes made while disabled only cleared the chart or did nothing.
                // Without this step, stale filters would be drawn.
                xoverPlot.xoPlot.BuildLowBandFilter(xoverPlot.LowBandData);
                xoverPlot.xoPlot.BuildMidBandFilter(xoverPlot.MidBandData);
                xoverPlot.xoPlot.BuildHighBandFilter(xoverPlot.HighBandData);
                xoverPlot.xoPlot.BuildExBandFilter(xoverPlot.ExBandData);

                // Draws only after all four filters exist, so the first enabled frame shows
                // consistent curves.
                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// These four flags choose which bands AddData draws. Changing one does not rebuild any
        /// filter. It only redraws from the filters xoPlot already holds.
        /// </summary>
        public bool LowBandAvail {
            get { return (bool)GetValue(LowBandAvailBindingProperty); }
            set { SetValue(LowBandAvailBindingProperty, value); }
        }

        public bool MidBandAvail {
            get { return (bool)GetValue(MidBandAvailBindingProperty); }
            set { SetValue(MidBandAvailBindingProperty, value); }
        }

        public bool HighBandAvail {
            get { return (bool)GetValue(HighBandAvailBindingProperty); }
            set { SetValue(HighBandAvailBindingProperty, value); }
        }

        public bool ExBandAvail {
            get { return (bool)GetValue(ExBandAvailBindingProperty); }
            set { SetValue(ExBandAvailBindingProperty, value); }
        }

        /// <summary>
        /// All four availability flags share OnBandRefreshPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty LowBandAvailBindingProperty =
            DependencyProperty.Register("LowBandAvail",   typeof(bool), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandAvailBindingProperty =
            DependencyProperty.Register("MidBandAvail",   typeof(bool), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandAvailBindingProperty =
            DependencyProperty.Register("HighBandAvail",  typeof(bool), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandAvailBindingProperty =
            DependencyProperty.Register("ExBandAvail",    typeof(bool), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnBandRefreshPropertyChanged)
            ));

        /// <summary>
        /// Redraws only while enabled, using existing filters. While disabled, the flag is simply
        /// stored and read the next time AddData runs.
        /// </summary>
        private static void OnBandRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Channel whose response is plotted. AddData passes it to GetPlotData and also uses it to
        /// choose which bands are scaled by 1.8.
        /// </summary>
        public JSD100MALib.Model.Channel.Channels BandChannel {
            get { return (JSD100MALib.Model.Channel.Channels)GetValue(BandChannelBindingProperty); }
            set { SetValue(BandChannelBindingProperty, value); }
        }

        public static readonly DependencyProperty BandChannelBindingProperty =
            DependencyProperty.Register("BandChannel", typeof(JSD100MALib.Model.Channel.Channels), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnBandChannelRefreshPropertyChanged)
            ));

        /// <summary>
        /// Unlike the other callbacks, this one writes to xoPlot whether or not the control is
        /// enabled. The new channel is therefore known to xoPlot before the next build.
        /// </summary>
        private static void OnBandChannelRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            xoverPlot.xoPlot.BandChnl = xoverPlot.BandChannel;

            // When enabled, a channel change stores the channel without redrawing or rebuilding.
            // The chart keeps the previous curves until another change or a resize triggers
            // AddData.
            if (xoverPlot.Enable == false) {
                xoverPlot.ClearPlotData();
            }
        }

        /// <summary>
        /// High-pass frequency shared by all four bands. A change rebuilds every band filter, not
        /// just one.
        /// </summary>
        public int HPFreq {
            get { return (int)GetValue(HPFreqBindingProperty); }
            set   { SetValue(HPFreqBindingProperty, value); }
        }

        public static readonly DependencyProperty HPFreqBindingProperty =
            DependencyProperty.Register("HPFreq",   typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHPFilterRefreshPropertyChanged)
            ));

        /// <summary>
        /// High-pass Q. Like HPFreq, a change rebuilds all four band filters.
        /// </summary>
        public double HP_Q {
            get { return (double)GetValue(HP_QBindingProperty); }
            set { SetValue(HP_QBindingProperty, value); }
        }

        public static readonly DependencyProperty HP_QBindingProperty =
            DependencyProperty.Register("HP_Q",     typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHP_QRefreshPropertyChanged)
            ));

        /// <summary>
        /// While enabled, stores the new frequency on xoPlot and rebuilds all four filters in Low,
        /// Mid, High, EX order before redrawing once. While disabled, nothing happens and the value
        /// is picked up later by the Enable callback.
        /// </summary>
        private static void OnHPFilterRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.HPF = xoverPlot.HPFreq;

                xoverPlot.xoPlot.BuildLowBandFilter(xoverPlot.LowBandData);
                xoverPlot.xoPlot.BuildMidBandFilter(xoverPlot.MidBandData);
                xoverPlot.xoPlot.BuildHighBandFilter(xoverPlot.HighBandData);
                xoverPlot.xoPlot.BuildExBandFilter(xoverPlot.ExBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Same flow as the HPFreq callback but for HPQ. Each of the two callbacks updates only its
        /// own field on xoPlot.
        /// </summary>
        private static void OnHP_QRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.HPQ = xoverPlot.HP_Q;

                xoverPlot.xoPlot.BuildLowBandFilter(xoverPlot.LowBandData);
                xoverPlot.xoPlot.BuildMidBandFilter(xoverPlot.MidBandData);
                xoverPlot.xoPlot.BuildHighBandFilter(xoverPlot.HighBandData);
                xoverPlot.xoPlot.BuildExBandFilter(xoverPlot.ExBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Band-level values for Low. None of them is passed to xoPlot one by one. Their callback
        /// rebuilds from LowBandData as a whole.
        /// </summary>
        public double LowBandGain {
            get { return (double)GetValue(LowBandGainBindingProperty); }
            set { SetValue(LowBandGainBindingProperty, value); }
        }
        public double LowBandChnlGain {
            get { return (double)GetValue(LowBandChnlGainBindingProperty); }
            set { SetValue(LowBandChnlGainBindingProperty, value); }
        }

        /// <summary>
        /// Rebuilds the Low filter and redraws without checking Enable, unlike
        /// OnLowBandRefreshPropertyChanged, so it would draw even while the control is disabled.
        /// </summary>
        private static void OnLowBandGainRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            xoverPlot.xoPlot.BuildLowBandFilter(xoverPlot.LowBandData);

            xoverPlot.RefreshPlotData();
        }

        public int LowBandLPFreq {
            get { return (int)GetValue(LowBandLPFreqBindingProperty); }
            set { SetValue(LowBandLPFreqBindingProperty, value); }
        }

        public int LowBandHPFreq {
            get { return (int)GetValue(LowBandHPFreqBindingProperty); }
            set { SetValue(LowBandHPFreqBindingProperty, value); }
        }

        public int LowBandPEQFreq1 {
            get { return (int)GetValue(LowBandPEQFreq1BindingProperty); }
            set { SetValue(LowBandPEQFreq1BindingProperty, value); }
        }

        public int LowBandPEQQ1 {
            get { return (int)GetValue(LowBandPEQQ1BindingProperty); }
            set { SetValue(LowBandPEQQ1BindingProperty, value); }
        }

        public int LowBandPEQGain1 {
            get { return (int)GetValue(LowBandPEQGain1BindingProperty); }
            set { SetValue(LowBandPEQGain1BindingProperty, value); }
        }

        public int LowBandPEQFreq2 {
            get { return (int)GetValue(LowBandPEQFreq2BindingProperty); }
            set { SetValue(LowBandPEQFreq2BindingProperty, value); }
        }

        public int LowBandPEQQ2 {
            get { return (int)GetValue(LowBandPEQQ2BindingProperty); }
            set { SetValue(LowBandPEQQ2BindingProperty, value); }
        }

        public int LowBandPEQGain2 {
            get { return (int)GetValue(LowBandPEQGain2BindingProperty); }
            set { SetValue(LowBandPEQGain2BindingProperty, value); }
        }

        /// <summary>
        /// All ten Low parameter properties share OnLowBandRefreshPropertyChanged. A change to any
        /// of them triggers a Low-only rebuild from LowBandData, not a rebuild from the changed
        /// value.
        /// </summary>
        public static readonly DependencyProperty LowBandGainBindingProperty =
            DependencyProperty.Register("LowBandGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty LowBandChnlGainBindingProperty =
            DependencyProperty.Register("LowBandChnlGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty LowBandLPFreqBindingProperty =
            DependencyProperty.Register("LowBandLPFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty LowBandHPFreqBindingProperty =
            DependencyProperty.Register("LowBandHPFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty LowBandPEQFreq1BindingProperty =
            DependencyProperty.Register("LowBandPEQFreq1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty LowBandPEQQ1BindingProperty =
            DependencyProperty.Register("LowBandPEQQ1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty LowBandPEQGain1BindingProperty =
            DependencyProperty.Register("LowBandPEQGain1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty LowBandPEQFreq2BindingProperty =
            DependencyProperty.Register("LowBandPEQFreq2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty LowBandPEQQ2BindingProperty =
            DependencyProperty.Register("LowBandPEQQ2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty LowBandPEQGain2BindingProperty =
            DependencyProperty.Register("LowBandPEQGain2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLowBandRefreshPropertyChanged)
            ));

        /// <summary>
        /// Band-level values for Mid. Their change callback rebuilds only the Mid filter, from
        /// MidBandData.
        /// </summary>
        public double MidBandGain {
            get { return (double)GetValue(MidBandGainBindingProperty); }
            set { SetValue(MidBandGainBindingProperty, value); }
        }

        public double MidBandChnlGain {
            get { return (double)GetValue(MidBandChnlGainBindingProperty); }
            set { SetValue(MidBandChnlGainBindingProperty, value); }
        }

        public int MidBandLPFreq {
            get { return (int)GetValue(MidBandLPFreqBindingProperty); }
            set { SetValue(MidBandLPFreqBindingProperty, value); }
        }

        public int MidBandHPFreq {
            get { return (int)GetValue(MidBandHPFreqBindingProperty); }
            set { SetValue(MidBandHPFreqBindingProperty, value); }
        }

        public int MidBandPEQFreq1 {
            get { return (int)GetValue(MidBandPEQFreq1BindingProperty); }
            set { SetValue(MidBandPEQFreq1BindingProperty, value); }
        }

        public int MidBandPEQQ1 {
            get { return (int)GetValue(MidBandPEQQ1BindingProperty); }
            set { SetValue(MidBandPEQQ1BindingProperty, value); }
        }

        public int MidBandPEQGain1 {
            get { return (int)GetValue(MidBandPEQGain1BindingProperty); }
            set { SetValue(MidBandPEQGain1BindingProperty, value); }
        }

        public int MidBandPEQFreq2 {
            get { return (int)GetValue(MidBandPEQFreq2BindingProperty); }
            set { SetValue(MidBandPEQFreq2BindingProperty, value); }
        }

        public int MidBandPEQQ2 {
            get { return (int)GetValue(MidBandPEQQ2BindingProperty); }
            set { SetValue(MidBandPEQQ2BindingProperty, value); }
        }

        public int MidBandPEQGain2 {
            get { return (int)GetValue(MidBandPEQGain2BindingProperty); }
            set { SetValue(MidBandPEQGain2BindingProperty, value); }
        }

        /// <summary>
        /// All ten Mid parameter properties share OnMidBandRefreshPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty MidBandGainBindingProperty =
            DependencyProperty.Register("MidBandGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandChnlGainBindingProperty =
            DependencyProperty.Register("MidBandChnlGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandLPFreqBindingProperty =
            DependencyProperty.Register("MidBandLPFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandHPFreqBindingProperty =
            DependencyProperty.Register("MidBandHPFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandPEQFreq1BindingProperty =
            DependencyProperty.Register("MidBandPEQFreq1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandPEQQ1BindingProperty =
            DependencyProperty.Register("MidBandPEQQ1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandPEQGain1BindingProperty =
            DependencyProperty.Register("MidBandPEQGain1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandPEQFreq2BindingProperty =
            DependencyProperty.Register("MidBandPEQFreq2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandPEQQ2BindingProperty =
            DependencyProperty.Register("MidBandPEQQ2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty MidBandPEQGain2BindingProperty =
            DependencyProperty.Register("MidBandPEQGain2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMidBandRefreshPropertyChanged)
            ));

        /// <summary>
        /// High band values. Unlike Low, Mid and EX, its PEQ Q and gain are doubles and it has a
        /// third PEQ set.
        /// </summary>
        public double HighBandGain {
            get { return (double)GetValue(HighBandGainBindingProperty); }
            set { SetValue(HighBandGainBindingProperty, value); }
        }

        public double HighBandChnlGain {
            get { return (double)GetValue(HighBandChnlGainBindingProperty); }
            set { SetValue(HighBandChnlGainBindingProperty, value); }
        }

        public int HighBandLPFreq {
            get { return (int)GetValue(HighBandLPFreqBindingProperty); }
            set { SetValue(HighBandLPFreqBindingProperty, value); }
        }

        public int HighBandHPFreq {
            get { return (int)GetValue(HighBandHPFreqBindingProperty); }
            set { SetValue(HighBandHPFreqBindingProperty, value); }
        }

        public int HighBandPEQFreq1 {
            get { return (int)GetValue(HighBandPEQFreq1BindingProperty); }
            set { SetValue(HighBandPEQFreq1BindingProperty, value); }
        }

        public double HighBandPEQQ1 {
            get { return (double)GetValue(HighBandPEQQ1BindingProperty); }
            set { SetValue(HighBandPEQQ1BindingProperty, value); }
        }

        public double HighBandPEQGain1 {
            get { return (double)GetValue(HighBandPEQGain1BindingProperty); }
            set { SetValue(HighBandPEQGain1BindingProperty, value); }
        }

        public int HighBandPEQFreq2 {
            get { return (int)GetValue(HighBandPEQFreq2BindingProperty); }
            set { SetValue(HighBandPEQFreq2BindingProperty, value); }
        }

        public double HighBandPEQQ2 {
            get { return (double)GetValue(HighBandPEQQ2BindingProperty); }
            set { SetValue(HighBandPEQQ2BindingProperty, value); }
        }

        public double HighBandPEQGain2 {
            get { return (double)GetValue(HighBandPEQGain2BindingProperty); }
            set { SetValue(HighBandPEQGain2BindingProperty, value); }
        }

        public int HighBandPEQFreq3 {
            get { return (int)GetValue(HighBandPEQFreq3BindingProperty); }
            set { SetValue(HighBandPEQFreq3BindingProperty, value); }
        }

        public double HighBandPEQQ3 {
            get { return (double)GetValue(HighBandPEQQ3BindingProperty); }
            set { SetValue(HighBandPEQQ3BindingProperty, value); }
        }

        public double HighBandPEQGain3 {
            get { return (double)GetValue(HighBandPEQGain3BindingProperty); }
            set { SetValue(HighBandPEQGain3BindingProperty, value); }
        }

        /// <summary>
        /// All thirteen High parameter properties share OnHighBandRefreshPropertyChanged, which
        /// rebuilds only the High filter from HighBandData.
        /// </summary>
        public static readonly DependencyProperty HighBandGainBindingProperty =
            DependencyProperty.Register("HighBandGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandChnlGainBindingProperty =
            DependencyProperty.Register("HighBandChnlGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandLPFreqBindingProperty =
            DependencyProperty.Register("HighBandLPFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandHPFreqBindingProperty =
            DependencyProperty.Register("HighBandHPFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandPEQFreq1BindingProperty =
            DependencyProperty.Register("HighBandPEQFreq1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandPEQQ1BindingProperty =
            DependencyProperty.Register("HighBandPEQQ1", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandPEQGain1BindingProperty =
            DependencyProperty.Register("HighBandPEQGain1", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandPEQFreq2BindingProperty =
            DependencyProperty.Register("HighBandPEQFreq2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandPEQQ2BindingProperty =
            DependencyProperty.Register("HighBandPEQQ2", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandPEQGain2BindingProperty =
            DependencyProperty.Register("HighBandPEQGain2", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandPEQFreq3BindingProperty =
            DependencyProperty.Register("HighBandPEQFreq3", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandPEQQ3BindingProperty =
            DependencyProperty.Register("HighBandPEQQ3", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty HighBandPEQGain3BindingProperty =
            DependencyProperty.Register("HighBandPEQGain3", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHighBandRefreshPropertyChanged)
            ));

        /// <summary>
        /// Band-level values for EX. Their change callback rebuilds only the EX filter, from
        /// ExBandData.
        /// </summary>
        public double ExBandGain {
            get { return (double)GetValue(ExBandGainBindingProperty); }
            set { SetValue(ExBandGainBindingProperty, value); }
        }

        public double ExBandChnlGain {
            get { return (double)GetValue(ExBandChnlGainBindingProperty); }
            set { SetValue(ExBandChnlGainBindingProperty, value); }
        }

        /// <summary>
        /// Rebuilds the EX filter and redraws without checking Enable, unlike
        /// OnExBandRefreshPropertyChanged.
        /// </summary>
        private static void OnExBandGainRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            xoverPlot.xoPlot.BuildExBandFilter(xoverPlot.ExBandData);

            xoverPlot.RefreshPlotData();
        }

        public int ExBandLPFreq {
            get { return (int)GetValue(ExBandLPFreqBindingProperty); }
            set { SetValue(ExBandLPFreqBindingProperty, value); }
        }

        public int ExBandHPFreq {
            get { return (int)GetValue(ExBandHPFreqBindingProperty); }
            set { SetValue(ExBandHPFreqBindingProperty, value); }
        }

        public int ExBandPEQFreq1 {
            get { return (int)GetValue(ExBandPEQFreq1BindingProperty); }
            set { SetValue(ExBandPEQFreq1BindingProperty, value); }
        }

        public int ExBandPEQQ1 {
            get { return (int)GetValue(ExBandPEQQ1BindingProperty); }
            set { SetValue(ExBandPEQQ1BindingProperty, value); }
        }

        public int ExBandPEQGain1 {
            get { return (int)GetValue(ExBandPEQGain1BindingProperty); }
            set { SetValue(ExBandPEQGain1BindingProperty, value); }
        }

        public int ExBandPEQFreq2 {
            get { return (int)GetValue(ExBandPEQFreq2BindingProperty); }
            set { SetValue(ExBandPEQFreq2BindingProperty, value); }
        }

        public int ExBandPEQQ2 {
            get { return (int)GetValue(ExBandPEQQ2BindingProperty); }
            set { SetValue(ExBandPEQQ2BindingProperty, value); }
        }

        public int ExBandPEQGain2 {
            get { return (int)GetValue(ExBandPEQGain2BindingProperty); }
            set { SetValue(ExBandPEQGain2BindingProperty, value); }
        }

        /// <summary>
        /// All ten EX parameter properties share OnExBandRefreshPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ExBandGainBindingProperty =
            DependencyProperty.Register("ExBandGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandChnlGainBindingProperty =
            DependencyProperty.Register("ExBandChnlGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandLPFreqBindingProperty =
            DependencyProperty.Register("ExBandLPFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandHPFreqBindingProperty =
            DependencyProperty.Register("ExBandHPFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandPEQFreq1BindingProperty =
            DependencyProperty.Register("ExBandPEQFreq1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandPEQQ1BindingProperty =
            DependencyProperty.Register("ExBandPEQQ1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandPEQGain1BindingProperty =
            DependencyProperty.Register("ExBandPEQGain1", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandPEQFreq2BindingProperty =
            DependencyProperty.Register("ExBandPEQFreq2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandPEQQ2BindingProperty =
            DependencyProperty.Register("ExBandPEQQ2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        public static readonly DependencyProperty ExBandPEQGain2BindingProperty =
            DependencyProperty.Register("ExBandPEQGain2", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnExBandRefreshPropertyChanged)
            ));

        /// <summary>
        /// HEQ and SEQ values are stored on xoPlot and affect only the High filter. Each of the
        /// four properties has its own callback that writes just its own field.
        /// </summary>
        public int HighBandHEQFreq {
            get { return (int)GetValue(HighBandHEQFreqBindingProperty); }
            set { SetValue(HighBandHEQFreqBindingProperty, value); }
        }

        public static readonly DependencyProperty HighBandHEQFreqBindingProperty =
            DependencyProperty.Register("HighBandHEQFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHEQFreqFilterRefreshPropertyChanged)
            ));

        public double HighBandHEQGain {
            get { return (double)GetValue(HighBandHEQGainBindingProperty); }
            set { SetValue(HighBandHEQGainBindingProperty, value); }
        }

        public static readonly DependencyProperty HighBandHEQGainBindingProperty =
            DependencyProperty.Register("HighBandHEQGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHEQGainFilterRefreshPropertyChanged)
            ));

        public int HighBandSEQFreq {
            get { return (int)GetValue(HighBandSEQFreqBindingProperty); }
            set { SetValue(HighBandSEQFreqBindingProperty, value); }
        }

        public static readonly DependencyProperty HighBandSEQFreqBindingProperty =
            DependencyProperty.Register("HighBandSEQFreq", typeof(int), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSEQFreqFilterRefreshPropertyChanged)
            ));

        public double HighBandSEQGain {
            get { return (double)GetValue(HighBandSEQGainBindingProperty); }
            set { SetValue(HighBandSEQGainBindingProperty, value); }
        }

        public static readonly DependencyProperty HighBandSEQGainBindingProperty =
            DependencyProperty.Register("HighBandSEQGain", typeof(double), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSEQGainFilterRefreshPropertyChanged)
            ));

        /// <summary>
        /// Rebuilds only the Low filter. The other bands keep their existing filters, and
        /// RefreshPlotData still redraws every available band.
        /// </summary>
        private static void OnLowBandRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                // LowBand
                xoverPlot.xoPlot.BuildLowBandFilter(xoverPlot.LowBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Same pattern for Mid. It rebuilds from MidBandData while enabled, and does nothing while
        /// disabled.
        /// </summary>
        private static void OnMidBandRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {

                xoverPlot.xoPlot.BuildMidBandFilter(xoverPlot.MidBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Same pattern for High. HEQ and SEQ changes also route through BuildHighBandFilter, in
        /// their own callbacks.
        /// </summary>
        private static void OnHighBandRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {

                xoverPlot.xoPlot.BuildHighBandFilter(xoverPlot.HighBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Same pattern for EX. It rebuilds only the EX filter, then redraws every available band.
        /// </summary>
        private static void OnExBandRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {

                xoverPlot.xoPlot.BuildExBandFilter(xoverPlot.ExBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Stores the HEQ frequency before rebuilding, so the High build sees the new value. While
        /// disabled, neither the store nor the rebuild happens, and the Enable callback copies the
        /// value later.
        /// </summary>
        private static void OnHEQFreqFilterRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.HEQ_Freq = xoverPlot.HighBandHEQFreq;

                xoverPlot.xoPlot.BuildHighBandFilter(xoverPlot.HighBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Stores the HEQ gain, then rebuilds High and redraws. The order is the same as the
        /// frequency callback.
        /// </summary>
        private static void OnHEQGainFilterRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.HEQ_Gain = xoverPlot.HighBandHEQGain;

                xoverPlot.xoPlot.BuildHighBandFilter(xoverPlot.HighBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Stores the SEQ frequency, then rebuilds High and redraws, only while enabled.
        /// </summary>
        private static void OnSEQFreqFilterRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.SEQ_Freq = xoverPlot.HighBandSEQFreq;

                xoverPlot.xoPlot.BuildHighBandFilter(xoverPlot.HighBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// Stores the SEQ gain, then rebuilds High and redraws, only while enabled.
        /// </summary>
        private static void OnSEQGainFilterRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.SEQ_Gain = xoverPlot.HighBandSEQGain;

                xoverPlot.xoPlot.BuildHighBandFilter(xoverPlot.HighBandData);

                xoverPlot.RefreshPlotData();
            }
        }

        /// <summary>
        /// The CrossoverBand model passed to BuildLowBandFilter by every Low rebuild path,
        /// including the parameter and Enable callbacks. Its default is null.
        /// </summary>
        public CrossoverBand LowBandData {
            get { return (CrossoverBand)GetValue(LowBandDataBindingProperty); }
            set { SetValue(LowBandDataBindingProperty, value); }
        }
        
        public static readonly DependencyProperty LowBandDataBindingProperty =
            DependencyProperty.Register("LowBandData", typeof(JSD100MALib.Model.CrossoverBand), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(OnLowBandPlotRefreshPropertyChanged)
            );

        /// <summary>
        /// Setting new band data while enabled rebuilds the Low filter and redraws. While disabled
        /// it clears the chart, so assigning data to a disabled control always leaves it blank.
        /// </summary>
        private static void OnLowBandPlotRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.BuildLowBandFilter(xoverPlot.LowBandData);
                xoverPlot.RefreshPlotData();
            }
            else {
                xoverPlot.ClearPlotData();
            }
        }

        public CrossoverBand MidBandData {
            get { return (CrossoverBand)GetValue(MidBandDataBindingProperty); }
            set { SetValue(MidBandDataBindingProperty, value); }
        }

        public static readonly DependencyProperty MidBandDataBindingProperty =
            DependencyProperty.Register("MidBandData", typeof(JSD100MALib.Model.CrossoverBand), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(OnMidPlotRefreshPropertyChanged)
            );

        /// <summary>
        /// Mirrors the Low band-data callback for Mid. It rebuilds and redraws while enabled and
        /// clears otherwise.
        /// </summary>
        private static void OnMidPlotRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.BuildMidBandFilter(xoverPlot.MidBandData);
                xoverPlot.RefreshPlotData();
            }
            else {
                xoverPlot.ClearPlotData();
            }
        }

        public CrossoverBand HighBandData {
            get { return (CrossoverBand)GetValue(HighBandDataBindingProperty); }
            set { SetValue(HighBandDataBindingProperty, value); }
        }

        public static readonly DependencyProperty HighBandDataBindingProperty =
            DependencyProperty.Register("HighBandData", typeof(JSD100MALib.Model.CrossoverBand), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(OnHighPlotRefreshPropertyChanged)
            );

        /// <summary>
        /// Mirrors the Low band-data callback for High. Shared HEQ and SEQ values already stored on
        /// xoPlot are used by this rebuild.
        /// </summary>
        private static void OnHighPlotRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.BuildHighBandFilter(xoverPlot.HighBandData);
                xoverPlot.RefreshPlotData();
            }
            else {
                xoverPlot.ClearPlotData();
            }
        }

        public CrossoverBand ExBandData {
            get { return (CrossoverBand)GetValue(ExBandDataBindingProperty); }
            set { SetValue(ExBandDataBindingProperty, value); }
        }

        public static readonly DependencyProperty ExBandDataBindingProperty =
            DependencyProperty.Register("ExBandData", typeof(JSD100MALib.Model.CrossoverBand), typeof(CrossoverPlot),
            new FrameworkPropertyMetadata(OnExPlotRefreshPropertyChanged)
            );

        /// <summary>
        /// Mirrors the Low band-data callback for EX. It rebuilds and redraws while enabled and
        /// clears otherwise.
        /// </summary>
        private static void OnExPlotRefreshPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var xoverPlot = source as CrossoverPlot;

            if (xoverPlot.Enable == true) {
                xoverPlot.xoPlot.BuildExBandFilter(xoverPlot.ExBandData);
                xoverPlot.RefreshPlotData();
            }
            else {
                xoverPlot.ClearPlotData();
            }
        }
    }
}
