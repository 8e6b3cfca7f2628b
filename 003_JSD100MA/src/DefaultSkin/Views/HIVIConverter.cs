/*
 * Gives the display label for a HIVISources choice, from a multi-binding of the source and the
 * current Format. The Format's InputType decides whether two of the labels read "Analog" or "AES".
 * A null or string source gives null. Any other unlisted source, and any call to ConvertBack,
 * throws.
 */
using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    public class HIVIConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the source is guarded. The Format in values[1] is assumed to be present.
            if (values[0] == null || values[0].GetType() == typeof(string))
            {
                return null;
            }
            
            // format.InputType is read below without a null check, so values[1] must be a Format.
            Format format = values[1] as Format;
            // analogInput is true for the four analog inputs, and false for every other input type.
            bool analogInput = false;
            // Only InputType is tested, not FormatType. A user format fed from an analog input
            // therefore counts as analog.
            switch (format.InputType)
            {
                case JSD100MALib.Model.Format.Formats.FormatAnalog1:
                case JSD100MALib.Model.Format.Formats.FormatAnalog2:
                case JSD100MALib.Model.Format.Formats.FormatAnalog3:
                case JSD100MALib.Model.Format.Formats.FormatAnalog4:
                    analogInput = true;
                    break;
                default:
                    analogInput = false;
                    break;
            }

            // Each label follows the library's comment on its HIVISources value.
            switch ((JSD100MALib.Model.Format.HIVISources)values[0])
            {
                case JSD100MALib.Model.Format.HIVISources.LRC_R:
                    return "LRC / R";

                // With an analog input this reads "LRC / Analog 8"; every other input reads
                // "LRC / AES 8".
                case JSD100MALib.Model.Format.HIVISources.LRC_CH_8:
                    if (analogInput)
                    {
                        return "LRC / Analog 8";
                    }
                    return "LRC / AES 8";

                case JSD100MALib.Model.Format.HIVISources.LRC_AES_16:
                    return "LRC / AES 16";

                // CH_7_8 follows the same analog rule as LRC_CH_8. An analog input gives "Analog
                // 7/8" and any other input gives "AES 7/8".
                case JSD100MALib.Model.Format.HIVISources.CH_7_8:
                    if (analogInput)
                    {
                        return "Analog 7/8";
                    }
                    return "AES 7/8";

                case JSD100MALib.Model.Format.HIVISources.AES_15_16:
                    return "AES 15/16";

                case JSD100MALib.Model.Format.HIVISources.LRC_LFE:
                    return "LRC / LFE";

                // A HIVISources value without a case here throws instead of showing a blank label.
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
