using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Maps an EQ band to its axis label. Values at 1 kHz and above carry a "k" suffix.
    /// </summary>
    public class BandLabelConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // There is no null or string guard here, unlike the other converters. value must be an
            // EQBand.Bands or the cast throws.
            switch((EQBand.Bands )value)
            {
                // Bass and Treble are named shelf bands. The bands between them are labelled by
                // centre frequency in Hz, for example Low63 gives "63".
                case EQBand.Bands.Bass:
                    return "Bass";

                case EQBand.Bands.WideBass:
                    return "40";

                case EQBand.Bands.SlimBass:
                    return "50";

                case EQBand.Bands.Low63:
                    return "63";

                case EQBand.Bands.Low80:
                    return "80";

                case EQBand.Bands.Low100:
                    return "100";

                case EQBand.Bands.Low125:
                    return "125";

                case EQBand.Bands.Low160:
                    return "160";

                case EQBand.Bands.Mid200:
                    return "200";

                case EQBand.Bands.Mid250:
                    return "250";

                case EQBand.Bands.Mid315:
                    return "315";

                case EQBand.Bands.Mid400:
                    return "400";

                case EQBand.Bands.Mid500:
                    return "500";

                case EQBand.Bands.Mid630:
                    return "630";

                case EQBand.Bands.Mid800:
                    return "800";

                case EQBand.Bands.High1k:
                    return "1k";

                // High1k25, High3k15 and Tone12k5 return "1.25", "3.15" and "12.5" with no "k".
                // Any code that parses these labels must allow for that.
                case EQBand.Bands.High1k25:
                    return "1.25";

                case EQBand.Bands.High1k6:
                    return "1.6k";

                case EQBand.Bands.High2k:
                    return "2k";

                case EQBand.Bands.High2k5:
                    return "2.5k";

                case EQBand.Bands.High3k15:
                    return "3.15";

                case EQBand.Bands.High4k:
                    return "4k";

                case EQBand.Bands.High5k:
                    return "5k";

                case EQBand.Bands.High6k3:
                    return "6.3k";

                case EQBand.Bands.High8k:
                    return "8k";

                case EQBand.Bands.Tone10k:
                    return "10k";

                case EQBand.Bands.Tone12k5:
                    return "12.5";

                case EQBand.Bands.Tone16k:
                    return "16k";

                case EQBand.Bands.Treble:
                    return "Treble";
                default:
                    throw new Exception("Failed to Convert (BandLabelConverter)");
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Unable to ConvertBack (BandLabelConverter)");
        }
    }
}
