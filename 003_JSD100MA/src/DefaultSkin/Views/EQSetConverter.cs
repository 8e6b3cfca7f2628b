/*
 * Maps an EQ.EQSetType value to its label from the project resources. A null or string value gives
 * null. A set outside the four listed, and any call to ConvertBack, throws.
 */
using System;
using System.Windows.Data;
using JSD100MA.Properties;
using JSD100MALib.Model;
using System.Windows;
namespace JSD100MA.DefaultSkin.Views
{
    public class EQSetConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or string value returns null here, where it would otherwise fail the enum
            // cast below.
            if (value == null || value.GetType() == typeof(string))
            {
                return null;
            }

            switch((EQ.EQSetType )value)
            {
                case EQ.EQSetType.EQSet1:
                    // The label text comes from project resources, not from a literal, so it can
                    // be changed without editing this code.
                    return Resources.EQSet1;

                case EQ.EQSetType.EQSet2:
                    return Resources.EQSet2;
                
                case EQ.EQSetType.EQSet3:
                    return Resources.EQSet3;
                
                case EQ.EQSetType.EQSet4:
                    return Resources.EQSet4;
                
                // Values outside EQSet1 to EQSet4 throw instead of showing a blank label.
                default:
                    throw new Exception("Failed to Convert (EQSetConverter)");
            }

        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Unable to ConvertBack (EQSetConverter)");
        }
    }
}
