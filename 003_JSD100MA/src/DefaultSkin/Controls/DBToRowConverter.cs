using System;
using System.Windows;
using System.Windows.Data;

namespace JSD100MA.DefaultSkin.Controls
{
    /// <summary>
    /// Преобразует значение дБ в насечку оси Y на графике
    /// </summary>
    public class DBToRowConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dbVal = (double)value;
            // parameter must be the RTAControl; DBRange.X is the lowest dB shown and Y the
            // highest.
            var rta = parameter as RTAControl;

            var yRange = rta.DBRange;

            // Values outside DBRange give row 1000 instead of a real row.
            if (dbVal < yRange.X || dbVal > yRange.Y)
                return 1000;

            // Rows count down from the top: range -60..0 with step 6 puts -18 dB in row 3. Halves
            // round to even, so 2.5 gives 2. Grid.Row takes an int.
            var r = new decimal((yRange.Y - dbVal) / rta.DBStep);
            return (int)decimal.Round(r);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
