/*
 * Maps each EQBand.Bands value to the short label shown for that band. The two shelf bands get
 * names and every other band gets its frequency. Any value not listed, and any attempt to convert
 * back, throws.
 */
using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    public class BandLabelConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // There is no null or string guard as in the other converters. A null value throws
            // when it is unboxed, and a value of another type throws InvalidCastException.
            switch((EQBand.Bands )value)
            {
                // Bass and Treble are named shelf bands. The bands between them are labelled by
                // centre frequency in Hz, for example _63 gives "63".
                case EQBand.Bands._Bass:
                    return "Bass";

                case EQBand.Bands._40:
                    return "40";

                case EQBand.Bands._50:
                    return "50";

                case EQBand.Bands._63:
                    return "63";

                case EQBand.Bands._80:
                    return "80";

                case EQBand.Bands._100:
                    return "100";

                case EQBand.Bands._125:
                    return "125";

                case EQBand.Bands._160:
                    return "160";

                case EQBand.Bands._200:
                    return "200";

                case EQBand.Bands._250:
                    return "250";

                case EQBand.Bands._315:
                    return "315";

                case EQBand.Bands._400:
                    return "400";

                case EQBand.Bands._500:
                    return "500";

                case EQBand.Bands._630:
                    return "630";

                case EQBand.Bands._800:
                    return "800";

                // Bands from 1000 Hz up are written in kHz with a "k" suffix. For example, _6300
                // becomes "6.3k" and _16000 becomes "16k".
                case EQBand.Bands._1000:
                    return "1k";

                // _1250, _3150 and _12500 return "1.25", "3.15" and "12.5" with no "k".
                // Any code that parses these labels must allow for that.
                case EQBand.Bands._1250:
                    return "1.25";

                case EQBand.Bands._1600:
                    return "1.6k";

                case EQBand.Bands._2000:
                    return "2k";

                case EQBand.Bands._2500:
                    return "2.5k";

                case EQBand.Bands._3150:
                    return "3.15";

                case EQBand.Bands._4000:
                    return "4k";

                case EQBand.Bands._5000:
                    return "5k";

                case EQBand.Bands._6300:
                    return "6.3k";

                case EQBand.Bands._8000:
                    return "8k";

                case EQBand.Bands._10000:
                    return "10k";

                case EQBand.Bands._12500:
                    return "12.5";

                case EQBand.Bands._16000:
                    return "16k";

                case EQBand.Bands._Treble:
                    return "Treble";
                // Any Bands value without a case above throws rather than showing a blank label,
                // so a new band needs a new case here.
                default:
                    throw new Exception("Failed to Convert (BandLabelConverter)");
            }
        }


        /// <summary>
        /// Band labels are display-only and cannot be turned back into a Bands value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Unable to ConvertBack (BandLabelConverter)");
        }
    }
}
