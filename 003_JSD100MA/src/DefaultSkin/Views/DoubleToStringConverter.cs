/*
 * Shows a double with two decimal places and parses edited text back to a double. Text that is
 * empty or cannot be parsed becomes 0.0 instead of raising an error.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using JSD100MALib.Model;

namespace JSD100MA.DefaultSkin.Views
{
    public class DoubleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double dValue = (double)value;
            // For example, 3.14159 becomes "3.14". Formatting uses the current thread culture, not
            // the culture parameter.
            return dValue.ToString("F2");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strValue = (string)value;
            // Empty text becomes "0.0", which parses to zero. A null value would throw at Length.
            if (strValue.Length == 0)
            {
                strValue = "0.0";
            }

            double retVal;
            // For example, "abc" fails to parse and gives 0.0. Parsing also uses the current
            // thread culture.
            if (!double.TryParse(strValue, out retVal))
            {
                retVal = 0.0;
            }
            return retVal;
        }
    }
}
