/*
 * Turns an AudioDecodes value into its display label, such as "Simple Matrix". A null or string
 * value gives null. Any other value not listed throws, and ConvertBack always throws.
 */
using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    public class AudioDecodeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A string value returns null here, where it would otherwise fail the enum cast below.
            // Null also returns null, so an empty label is shown.
            if (value == null || value.GetType() == typeof(string))
            {
                return null;
            }

            switch((JSD100MALib.Model.Format.AudioDecodes )value)
            {
                case JSD100MALib.Model.Format.AudioDecodes.L_R:
                    return "Left-Right";

                case JSD100MALib.Model.Format.AudioDecodes.L_C_R:
                    return "Left-Center-Right";
                
                case JSD100MALib.Model.Format.AudioDecodes.SIMPLE_MATRIX:
                    return "Simple Matrix";
                
                case JSD100MALib.Model.Format.AudioDecodes.ACTIVE_MATRIX:
                    return "Active Matrix";
                
                // A decode value added to the enum without a case here throws at display time.
                default:
                    throw new Exception("Failed to Convert (AudioDecodeConverter)");
            }

        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Unable to ConvertBack (AudioDecodeConverter)");
        }
    }
}
