using JSD100MA.DefaultSkin.Controls;
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    public class XoverPlotTests
    {
        // Four points on the plot axis fall on 20 Hz, 200 Hz, 2 kHz and 20 kHz.
        private const int Points = 4;

        [Fact]
        public void LowBandIsSixDbDownAtItsCornerAndFarDownADecadeAbove()
        {
            var band = new CrossoverBand(Channel.Channels.Left, Crossover.Bands.Low, true);
            band.LPFreq = 200;
            var plot = new XoverPlot();
            plot.BuildLowBandFilter(band);

            double[] low, mid, high, ex;
            plot.GetPlotData(Channel.Channels.Left, Points, out low, out mid, out high, out ex);

            Assert.InRange(low[1], -6.1, -5.9);
            Assert.InRange(low[2], -81.0, -79.0);
            // The 25 Hz channel high pass already pulls 20 Hz down.
            Assert.InRange(low[0], -5.5, -5.2);
        }

        [Fact]
        public void HornShelfAddsItsGainAboveTheHighBandCorner()
        {
            var band = new CrossoverBand(Channel.Channels.Left, Crossover.Bands.High, true);
            var plot = new XoverPlot { HEQ_Freq = 1000, HEQ_Gain = 6.0 };
            plot.BuildHighBandFilter(band);

            double[] low, mid, high, ex;
            plot.GetPlotData(Channel.Channels.Left, Points, out low, out mid, out high, out ex);

            Assert.InRange(high[3], 5.9, 6.1);
            // The 2.5 kHz fourth order high pass cuts 200 Hz deeply.
            Assert.True(high[1] < -50.0);
        }
    }
}
