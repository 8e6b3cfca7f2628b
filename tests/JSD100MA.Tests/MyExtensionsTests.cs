/*
 * Checks MyExtensions' conversions between model values and the unit's text. These cover numbers
 * to and from hundredths, enums to and from their number strings, reply parsing that takes the
 * command, choice of bypass source by trim, bools and Unix seconds. Most cases convert out and
 * back and compare the result with the start.
 */
using System;
using JSD100MALib;
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    public class MyExtensionsTests
    {
        [Theory]
        [InlineData(-6.0, 0, -600L)]
        [InlineData(1.236, 0, 124L)]
        [InlineData(0.29, 1, 29L)]
        [InlineData(12.01, 3, 1201L)]
        public void ModelValuesAreSentAsRoundedHundredths(double value, int precision, long expected)
        {
            // Worked case: 1.236 is 123.6 hundredths and rounds to 124. The scale stays hundredths
            // whatever the precision, so 12.01 with precision 3 still gives 1201.
            Assert.Equal(expected, value.ToUnitLong(precision));
        }

        [Fact]
        public void UnitStringsReadBackFromHundredths()
        {
            Assert.Equal(100000L, 1000.ToUnitLong(2));
            Assert.Equal(1000, "100000".FromUnitLongStringToInt());
            // The reverse direction divides by 100, so -250 reads as -2.5 and 600 reads as 6.0.
            Assert.Equal(-2.5, "-250".FromUnitLongString());
            Assert.Equal(6.0, "600".FromUnitDoubleString());
            Assert.Equal(6.0, 600L.FromUnitLong());
        }

        [Fact]
        public void EnumNumbersRoundTrip()
        {
            Assert.Equal(Format.AnalogSources.Analog, Format.AnalogSources.Analog.ToAnalogSourceIntString().FromAnalogSourceIntString());
            Assert.Equal("34", Format.DigitalSources.COAX2.ToDigitalSourceIntString());
            Assert.Equal(Format.Formats.FormatAnalog2, Format.Formats.FormatAnalog2.ToFormatIntString().FromFormatIntString());
            Assert.Equal(CrossoverCollection.CrossoverTypes.Triamp, CrossoverCollection.CrossoverTypes.Triamp.ToCrossoverTypeString().FromCrossoverTypeString());
        }

        [Fact]
        public void UnknownTypeNumbersReadAsInvalid()
        {
            Assert.Equal(CrossoverCollection.CrossoverTypes.Invalid, "9".FromCrossoverTypeString());
            // Filter value type 2 maps to Q, while 4 falls outside the known numbers and gives
            // INVALID, as 9 does for crossover types.
            Assert.Equal(CrossoverBand.FilterValueTypes.Q, "2".FromFilterValueTypeString());
            Assert.Equal(CrossoverBand.FilterValueTypes.INVALID, "4".FromFilterValueTypeString());
        }

        [Fact]
        public void UnitRepliesWithTheirCommandRoundTrip()
        {
            JSDCommand cmd = new JSDCommand(null, "jsd100.sys.output_aes_ksps");

            // These parsers take the command the reply answers, here the AES output rate command.
            Assert.Equal(Config.AesOutputSampleRates.AES96kHz, Config.AesOutputSampleRates.AES96kHz.ToAesSampleRate().ToString().FromAesSampleRate(cmd));
            Assert.Equal(Config.ChannelConfiguration.Chnls7_1Ex, "6".FromChannelConfig(cmd));
            // The name is two tab-separated fields, and its second, 6, is the number
            // FromChannelConfig reads back.
            Assert.Equal("10\t6", Config.ChannelConfiguration.Chnls7_1Ex.ToChannelConfigName());
            Assert.Equal(Format.BypassSources.NS2, Format.BypassSources.NS2.ToBypassSource().FromBypassSource(cmd));
        }

        [Theory]
        [InlineData(5.0, Format.BypassSources.NS1)]
        [InlineData(7.0, Format.BypassSources.NS2)]
        [InlineData(9.6, Format.BypassSources.NS3)]
        public void NonSyncBypassSourceFollowsTheTrim(double trim, Format.BypassSources expected)
        {
            // For the FormatAnalog2 format, a trim of 5.0 gives NS1, 7.0 gives NS2 and 9.6 gives
            // NS3.
            Assert.Equal(expected, Format.Formats.FormatAnalog2.ToBypassSource(trim));
        }

        [Fact]
        public void BoolAndUnixTimeRoundTrip()
        {
            Assert.True(true.ToBoolString().FromBoolString());
            Assert.False(false.ToBoolString().FromBoolString());
            // 86400 seconds is exactly one day from the Unix epoch; the conversion back gives the
            // same count as a double.
            Assert.Equal(new DateTime(1970, 1, 2), MyExtensions.ToDateTime(86400));
            Assert.Equal(86400.0, MyExtensions.ToUnixTime(new DateTime(1970, 1, 2)));
        }

        [Fact]
        public void TextThatIsNotANumberThrows()
        {
            Assert.Throws<JSDResponseException>(() => "abc".FromIntString("format_delay"));
        }
    }
}
