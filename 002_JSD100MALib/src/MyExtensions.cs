using System;
using System.Globalization;
using JSD100MALib.Model;
using JSD100MALib.Properties;

namespace JSD100MALib
{
    /// <summary>
    /// Conversions between model values and the strings the unit and the configuration file use.
    /// The unit counts levels, times and frequencies in hundredths (1000 Hz is 100000, -6 dB is
    /// -600) and enum values by their integer value.
    /// </summary>
    public static class MyExtensions
    {
        #region Unit numbers
        /// <summary>
        /// Scales a value to the unit's hundredths. The hundredths are rounded to precision
        /// decimals (0 to 3) before the whole count is taken, so 0 rounds to the nearest count
        /// and the rounding also absorbs floating-point noise (0.29 gives 29).
        /// </summary>
        public static long ToUnitLong(this double value, int precision = 0)
        {
            return (long)Math.Round(value * 100.0, precision);
        }

        public static long ToUnitLong(this int value, int precision)
        {
            return ((double)value).ToUnitLong(precision);
        }

        /// <summary>
        /// Unit hundredths back to the model value: 600 gives 6.0.
        /// </summary>
        public static double FromUnitLong(this long value)
        {
            return value / 100.0;
        }

        /// <summary>
        /// A whole number from the unit or the configuration file. Text that is not a number
        /// throws, with paramName in the message.
        /// </summary>
        public static int FromIntString(this string value, string paramName = null)
        {
            int result;
            if (!Int32.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                throw new JSDResponseException(String.Format(Resources.ConfigParameterError, paramName));

            return result;
        }

        public static double FromUnitLongString(this string value)
        {
            return ParseLong(value, null).FromUnitLong();
        }

        /// <summary>
        /// Unit hundredths as a whole model value, for frequencies: "100000" gives 1000.
        /// </summary>
        public static int FromUnitLongStringToInt(this string value)
        {
            return (int)Math.Round(value.FromUnitLongString());
        }

        /// <summary>
        /// Unit hundredths that may carry decimals: "-250" gives -2.5.
        /// </summary>
        public static double FromUnitDoubleString(this string value, string paramName = null)
        {
            double result;
            if (!Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                throw new JSDResponseException(String.Format(Resources.ConfigParameterError, paramName));

            return result / 100.0;
        }

        private static long ParseLong(string value, string paramName)
        {
            long result;
            if (!Int64.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                throw new JSDResponseException(String.Format(Resources.ConfigParameterError, paramName));

            return result;
        }
        #endregion

        #region Bool and time
        public static string ToBoolString(this bool value)
        {
            return value ? "1" : "0";
        }

        /// <summary>
        /// Any non-zero number is true; anything else, including text that is not a number, is
        /// false.
        /// </summary>
        public static bool FromBoolString(this string value)
        {
            int result;
            return Int32.TryParse(value, out result) && result != 0;
        }

        /// <summary>
        /// Unix seconds to a date, counted from 1970-01-01 00:00:00 with no time zone applied.
        /// </summary>
        public static DateTime ToDateTime(double unixTime)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(unixTime);
        }

        public static double ToUnixTime(DateTime dateTime)
        {
            return (dateTime - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        }
        #endregion

        #region Unit replies that carry their command
        /// <summary>
        /// The unit reports the AES output rate in kilo-samples per second, "48" or "96". Any
        /// other reply is logged and reads as 48 kHz.
        /// </summary>
        public static Config.AesOutputSampleRates FromAesSampleRate(this string value, JSDCommand cmd)
        {
            if (value == "96")
                return Config.AesOutputSampleRates.AES96kHz;

            if (value != "48")
                LogParseFailure(value, cmd);

            return Config.AesOutputSampleRates.AES48kHz;
        }

        public static int ToAesSampleRate(this Config.AesOutputSampleRates rate)
        {
            return rate == Config.AesOutputSampleRates.AES96kHz ? 96 : 48;
        }

        /// <summary>
        /// The channel_config reply is the configuration's number. A number that names no
        /// configuration is logged and reads as INVALID.
        /// </summary>
        public static Config.ChannelConfiguration FromChannelConfig(this string value, JSDCommand cmd)
        {
            int result;
            if (Int32.TryParse(value, out result) && Enum.IsDefined(typeof(Config.ChannelConfiguration), result))
                return (Config.ChannelConfiguration)result;

            LogParseFailure(value, cmd);
            return Config.ChannelConfiguration.INVALID;
        }

        /// <summary>
        /// The configuration as the unit's config_string entry: item 10, a tab, then its number.
        /// </summary>
        public static string ToChannelConfigName(this Config.ChannelConfiguration config)
        {
            return String.Format("{0}\t{1}", (int)UnitConfig.ConfigItems.ChannelConfig, (int)config);
        }

        /// <summary>
        /// A number that names no bypass source is logged and still used, as 0 when it is not a
        /// number at all.
        /// </summary>
        public static Format.BypassSources FromBypassSource(this string value, JSDCommand cmd)
        {
            int result;
            if (!Int32.TryParse(value, out result) || !Enum.IsDefined(typeof(Format.BypassSources), result))
                LogParseFailure(value, cmd);

            return (Format.BypassSources)result;
        }

        public static string ToBypassSource(this Format.BypassSources source)
        {
            return ((int)source).ToString();
        }

        /// <summary>
        /// The bypass source a format's input expects. NON/SYNC follows the trim: NS1 up to 5.00,
        /// NS2 up to 9.50, NS3 above.
        /// </summary>
        public static Format.BypassSources ToBypassSource(this Format.Formats format, double trim)
        {
            switch (format)
            {
                case Format.Formats.FormatDig1:
                    return Format.BypassSources.SPDIF1;
                case Format.Formats.FormatDig2:
                    return Format.BypassSources.SPDIF2;
                case Format.Formats.FormatDig3:
                    return Format.BypassSources.SPDIF3;
                case Format.Formats.FormatAnalog1:
                    return Format.BypassSources.Analog;
                case Format.Formats.FormatAnalog2:
                    if (trim <= 5.00)
                        return Format.BypassSources.NS1;
                    else if (trim <= 9.50)
                        return Format.BypassSources.NS2;
                    else
                        return Format.BypassSources.NS3;
                case Format.Formats.FormatAnalog3:
                case Format.Formats.FormatAnalog4:
                    return Format.BypassSources.Aux;
                default:
                    return Format.BypassSources.AESEBU;
            }
        }

        private static void LogParseFailure(string value, JSDCommand cmd)
        {
            JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed, value,
                cmd.ToCommandString().TrimEnd('\r')));
        }
        #endregion

        #region Enum numbers
        /// <summary>
        /// A number that names no crossover type reads as Invalid.
        /// </summary>
        public static CrossoverCollection.CrossoverTypes FromCrossoverTypeString(this string value)
        {
            int result;
            if (Int32.TryParse(value, out result) && Enum.IsDefined(typeof(CrossoverCollection.CrossoverTypes), result))
                return (CrossoverCollection.CrossoverTypes)result;

            return CrossoverCollection.CrossoverTypes.Invalid;
        }

        public static string ToCrossoverTypeString(this CrossoverCollection.CrossoverTypes type)
        {
            return ((int)type).ToString();
        }

        /// <summary>
        /// "0" is Freq, "1" Gain, "2" Q and "3" Slope; anything else is INVALID.
        /// </summary>
        public static CrossoverBand.FilterValueTypes FromFilterValueTypeString(this string value)
        {
            int result;
            if (Int32.TryParse(value, out result) &&
                result >= (int)CrossoverBand.FilterValueTypes.Freq && result <= (int)CrossoverBand.FilterValueTypes.Slope)
                return (CrossoverBand.FilterValueTypes)result;

            return CrossoverBand.FilterValueTypes.INVALID;
        }

        public static Format.AnalogSources FromAnalogSourceIntString(this string value)
        {
            return (Format.AnalogSources)value.FromIntString();
        }

        public static string ToAnalogSourceIntString(this Format.AnalogSources source)
        {
            return ((int)source).ToString();
        }

        public static Format.DigitalSources FromDigitalSourceIntString(this string value)
        {
            return (Format.DigitalSources)value.FromIntString();
        }

        public static string ToDigitalSourceIntString(this Format.DigitalSources source)
        {
            return ((int)source).ToString();
        }

        public static Format.Formats FromFormatIntString(this string value, string paramName = null)
        {
            return (Format.Formats)value.FromIntString(paramName);
        }

        public static string ToFormatIntString(this Format.Formats format)
        {
            return ((int)format).ToString();
        }

        /// <summary>
        /// The format's display name from the resources; a value without one gives its enum name.
        /// </summary>
        public static string ToFormatName(this Format.Formats format)
        {
            switch (format)
            {
                case Format.Formats.FormatDig1: return Resources.DigFormat1;
                case Format.Formats.FormatDig2: return Resources.DigFormat2;
                case Format.Formats.FormatDig3: return Resources.DigFormat3;
                case Format.Formats.FormatDig4: return Resources.DigFormat4;
                case Format.Formats.FormatUser1: return Resources.UserFormat1;
                case Format.Formats.FormatUser2: return Resources.UserFormat2;
                case Format.Formats.FormatAnalog1: return Resources.AnalogFormat1;
                case Format.Formats.FormatAnalog2: return Resources.AnalogFormat2;
                case Format.Formats.FormatAnalog3: return Resources.AnalogFormat3;
                case Format.Formats.FormatAnalog4: return Resources.AnalogFormat4;
                default: return format.ToString();
            }
        }

        public static string ToInputSourceString(this InputSource.ChannelPairs pair)
        {
            return ((int)pair).ToString();
        }

        public static Config.ChannelConfiguration FromChannelConfigIntString(this string value)
        {
            return (Config.ChannelConfiguration)value.FromIntString();
        }

        public static Format.AudioDecodes FromAudioDecodesIntString(this string value)
        {
            return (Format.AudioDecodes)value.FromIntString();
        }

        public static Format.BSSources FromBSSourceIntString(this string value)
        {
            return (Format.BSSources)value.FromIntString();
        }

        public static Format.HIVISources FromHiVnSourcesIntString(this string value)
        {
            return (Format.HIVISources)value.FromIntString();
        }

        public static Format.LcRcSources FromLcRcSourcesIntString(this string value)
        {
            return (Format.LcRcSources)value.FromIntString();
        }

        public static Format.MicChannels FromMicChannelIntString(this string value)
        {
            return (Format.MicChannels)value.FromIntString();
        }

        public static UnitConfig.ConfigItems FromUnitConfigIntString(this string value)
        {
            return (UnitConfig.ConfigItems)value.FromIntString();
        }
        #endregion
    }
}
