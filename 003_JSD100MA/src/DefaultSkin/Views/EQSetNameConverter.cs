/*
 * Gives the display name of an EQ set from a multi-binding of the set and the current Format. If
 * the Format has no EQSetNames, a fixed "SET n" label is used. Otherwise the name at the set's
 * position is returned.
 */
using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    public class EQSetNameConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only values[0] is guarded. values[1] is assumed to be a Format.
            if (values[0] == null || values[0].GetType() == typeof(string))
            {
                return null;
            }

            // Every case below reads format.EQSetNames, so if values[1] is not a Format, format is
            // null and that access throws.
            Format format = values[1] as Format;
            switch((EQ.EQSetType )values[0])
            {
                case EQ.EQSetType.EQSet1:
                    if (format.EQSetNames == null)
                    {
                        return "SET 1";
                    }
                    // EQSet1 to EQSet4 read indices 0 to 3, so a non-null EQSetNames must hold at
                    // least four entries. For example, EQSet3 returns EQSetNames[2].
                    return format.EQSetNames[0];

                case EQ.EQSetType.EQSet2:
                    if (format.EQSetNames == null)
                    {
                        return "SET 2";
                    }
                    return format.EQSetNames[1];

                case EQ.EQSetType.EQSet3:
                    if (format.EQSetNames == null)
                    {
                        return "SET 3";
                    }
                    return format.EQSetNames[2];

                case EQ.EQSetType.EQSet4:
                    if (format.EQSetNames == null)
                    {
                        return "SET 4";
                    }
                    return format.EQSetNames[3];

                // Any set outside the four listed throws.
                default:
                    throw new Exception("Failed to Convert (EQSetConverter)");
            }

        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Unable to ConvertBack (EQSetConverter)");
        }
    }
}
