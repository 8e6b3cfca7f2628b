using System;
using System.Collections.Generic;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Controls {
    /// <summary>
    /// Computes the magnitude responses, in dB, that CrossoverPlot draws for the four bands of one
    /// channel. Each Build*BandFilter call turns a band's settings into a chain of filter sections;
    /// GetPlotData evaluates the chains on a log frequency axis. Holds no WPF type.
    /// </summary>
    public class XoverPlot {
        /// <summary>
        /// Lowest and highest frequency of the plotted axis.
        /// </summary>
        public const double MinFreq = 20.0;
        public const double MaxFreq = 20000.0;

        /// <summary>
        /// Responses below this level are plotted at it, so a deep stop band never reaches the
        /// chart as an unbounded value.
        /// </summary>
        public const double FloorDb = -100.0;

        // Each band is a chain of sections; a section gives its level in dB at a frequency. A
        // band with no data has no chain and is plotted at the floor.
        private List<Func<double, double>> _low;
        private List<Func<double, double>> _mid;
        private List<Func<double, double>> _high;
        private List<Func<double, double>> _ex;

        /// <summary>
        /// The defaults match the unit's: high pass at 25 Hz with Butterworth Q, horn and screen
        /// EQ at 10 kHz with no gain.
        /// </summary>
        public XoverPlot() {
            BandChnl = Channel.Channels.Left;
            HPF = 25;
            HPQ = 0.707;
            HEQ_Freq = 10000;
            HEQ_Gain = 0.0;
            SEQ_Freq = 10000;
            SEQ_Gain = 0.0;
        }

        /// <summary>
        /// The channel the bands belong to. The channel high pass feeds every band except on
        /// LFE, whose crossover never enables it.
        /// </summary>
        public Channel.Channels BandChnl { get; set; }

        /// <summary>
        /// Channel high pass (second order) frequency and Q, applied to every band.
        /// </summary>
        public int HPF { get; set; }
        public double HPQ { get; set; }

        /// <summary>
        /// Horn and screen EQ of the high band: high shelves with frequency and gain.
        /// </summary>
        public int HEQ_Freq { get; set; }
        public double HEQ_Gain { get; set; }
        public int SEQ_Freq { get; set; }
        public double SEQ_Gain { get; set; }

        public void BuildLowBandFilter(CrossoverBand band) {
            _low = BuildBandFilter(band);
        }

        public void BuildMidBandFilter(CrossoverBand band) {
            _mid = BuildBandFilter(band);
        }

        /// <summary>
        /// The horn and screen shelves use HEQ_* and SEQ_* as stored here, so set them first.
        /// </summary>
        public void BuildHighBandFilter(CrossoverBand band) {
            _high = BuildBandFilter(band);
        }

        public void BuildExBandFilter(CrossoverBand band) {
            _ex = BuildBandFilter(band);
        }

        /// <summary>
        /// Fills one array per band with numPoints levels in dB, point i at Frequency(i,
        /// numPoints). The filters are those last built, for BandChnl.
        /// </summary>
        public void GetPlotData(Channel.Channels chnl, int numPoints, out double[] low, out double[] mid, out double[] high, out double[] extra) {
            low = Evaluate(_low, numPoints);
            mid = Evaluate(_mid, numPoints);
            high = Evaluate(_high, numPoints);
            extra = Evaluate(_ex, numPoints);
        }

        /// <summary>
        /// Point i of numPoints on a log axis from MinFreq to MaxFreq.
        /// </summary>
        public static double Frequency(int i, int numPoints) {
            return MinFreq * Math.Pow(MaxFreq / MinFreq, (double)i / (numPoints - 1));
        }

        /// <summary>
        /// The band's crossover slopes are fourth order Linkwitz-Riley (-6 dB at the corner). Each
        /// filter is in the chain only while the band enables it; the gains add on top.
        /// </summary>
        private List<Func<double, double>> BuildBandFilter(CrossoverBand band) {
            if (band == null) {
                return null;
            }
            var chain = new List<Func<double, double>>();
            double hpf = HPF, hpq = HPQ;
            if (BandChnl != Channel.Channels.LFE) {
                chain.Add(f => HighPass2(f, hpf, hpq));
            }
            if (band.HPFreqEnable) {
                double fc = band.HPFreq;
                chain.Add(f => HighPassLR4(f, fc));
            }
            if (band.LPFreqEnable) {
                double fc = band.LPFreq;
                chain.Add(f => LowPassLR4(f, fc));
            }
            // ParametricEnable_0 is PEQ1 on LFE, ParametricEnable_1 on every other channel.
            if (band.ParametricEnable_0 || band.ParametricEnable_1) {
                double fc = band.PEQFreq_1, q = band.PEQQ_1, g = band.PEQGain_1;
                chain.Add(f => Peak(f, fc, q, g));
            }
            if (band.ParametricEnable_2) {
                double fc = band.PEQFreq_2, q = band.PEQQ_2, g = band.PEQGain_2;
                chain.Add(f => Peak(f, fc, q, g));
            }
            if (band.ParametricEnable_3) {
                double fc = band.PEQFreq_3, q = band.PEQQ_3, g = band.PEQGain_3;
                chain.Add(f => Peak(f, fc, q, g));
            }
            if (band.HEQFreqEnable) {
                double fc = HEQ_Freq, g = HEQ_Gain;
                chain.Add(f => HighShelf(f, fc, g));
            }
            if (band.SEQFreqEnable) {
                double fc = SEQ_Freq, g = SEQ_Gain;
                chain.Add(f => HighShelf(f, fc, g));
            }
            double gain = band.Gain + band.ChannelGain;
            chain.Add(f => gain);
            return chain;
        }

        private static double[] Evaluate(List<Func<double, double>> chain, int numPoints) {
            double[] data = new double[numPoints];
            for (int i = 0; i < numPoints; i++) {
                double db = FloorDb;
                if (chain != null) {
                    double f = Frequency(i, numPoints);
                    db = 0.0;
                    foreach (Func<double, double> section in chain) {
                        db += section(f);
                    }
                }
                data[i] = Math.Max(db, FloorDb);
            }
            return data;
        }

        private static double Db(double magnitudeSquared) {
            return 10.0 * Math.Log10(magnitudeSquared);
        }

        /// <summary>
        /// Second order high pass: Q is the gain at the corner (0.707 gives -3 dB).
        /// </summary>
        private static double HighPass2(double f, double fc, double q) {
            double x = f / fc;
            double re = 1.0 - x * x;
            double im = x / q;
            return Db(Math.Pow(x, 4) / (re * re + im * im));
        }

        /// <summary>
        /// Two cascaded second order Butterworth sections: |H| = 1 / (1 + x^4).
        /// </summary>
        private static double LowPassLR4(double f, double fc) {
            double x4 = Math.Pow(f / fc, 4);
            return 2.0 * Db(1.0 / (1.0 + x4));
        }

        private static double HighPassLR4(double f, double fc) {
            double x4 = Math.Pow(f / fc, 4);
            return 2.0 * Db(x4 / (1.0 + x4));
        }

        /// <summary>
        /// Peaking EQ: the full gain at fc, bandwidth set by q.
        /// </summary>
        private static double Peak(double f, double fc, double q, double gainDb) {
            double a = Math.Pow(10.0, gainDb / 40.0);
            double x = f / fc;
            double re = 1.0 - x * x;
            double num = re * re + Math.Pow(x * a / q, 2);
            double den = re * re + Math.Pow(x / (a * q), 2);
            return Db(num / den);
        }

        /// <summary>
        /// First order high shelf: no change well below fc, the full gain well above it.
        /// </summary>
        private static double HighShelf(double f, double fc, double gainDb) {
            double g = Math.Pow(10.0, gainDb / 20.0);
            double x = f / fc;
            return Db((1.0 + g * g * x * x) / (1.0 + x * x));
        }
    }
}
