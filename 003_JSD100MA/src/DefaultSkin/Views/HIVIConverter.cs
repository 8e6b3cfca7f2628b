using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Builds the routing label for a HIVI source. Some labels read "Analog" instead of "AES"
    /// depending on the input type of the Format.
    /// </summary>
    public class HIVIConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] == null || values[0].GetType() == typeof(string))
            {
                return null;
            }
            
            Format format = values[1] as Format;
            // anAlog8 is true for DTS, SPDIF, ADAT and TDIF inputs, and false for every other
            // input type.
            bool anAlog8 = false;
            switch (format.InputType)
            {
                case JSD100MALib.Model.Format.Formats.DTS:
                case JSD100MALib.Model.Format.Formats.SPDIF:
                case JSD100MALib.Model.Format.Formats.ADAT:
                case JSD100MALib.Model.Format.Formats.TDIF:
                    anAlog8 = true;
                    break;
                default:
                    anAlog8 = false;
                    break;
            }

            // The enum names and the label strings do not line up one to one. For example,
            // FifteenSixteen shows "LRC / LFE" and SevenEight shows "AES 15/16". Match by the enum
            // value when editing, not by the name.
            switch ((JSD100MALib.Model.Format.HIVISources)values[0])
            {
                case JSD100MALib.Model.Format.HIVISources.BonusDecode:
                    return "LRC / R";

                // With a DTS input this reads "LRC / Analog 8"; other inputs outside the four
                // listed read "LRC / AES 8".
                case JSD100MALib.Model.Format.HIVISources.RightOneChannel:
                    if (anAlog8)
                    {
                        return "LRC / Analog 8";
                    }
                    return "LRC / AES 8";

                case JSD100MALib.Model.Format.HIVISources.LRC:
                    return "LRC / AES 16";

                case JSD100MALib.Model.Format.HIVISources.LRCLfe:
                    if (anAlog8)
                    {
                        return "Analog 7/8";
                    }
                    return "AES 7/8";

                case JSD100MALib.Model.Format.HIVISources.SevenEight:
                    return "AES 15/16";

                case JSD100MALib.Model.Format.HIVISources.FifteenSixteen:
                    return "LRC / LFE";

                default:
                    throw new Exception("Failed to Convert (HIVIConverter)");
            }

        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Unable to ConvertBack (HIVIConverter)");
        }
    }
}
