/*
 * Shows a bool as "Off" or "On" and reads such text back into a bool.
 */
using System;
using System.Windows.Data;

namespace JSD100MA.DefaultSkin.Views
{
    public class BooleanToOnOffConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value throws when it is unboxed.
            bool val = (bool)value;
            if (val == false)
			{
                return "Off";
			}
			return "On";
		}

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strValue = (string)value;
            // The comparison ignores case, so "ON" and "on" both give true. Every other string,
            // including "Off", gives false.
            return (String.Compare(strValue, "on", true) == 0);
		}
	}
}
