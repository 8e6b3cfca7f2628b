/*
 * Code-behind for the Crossovers view, plus a converter that joins a read-only collection of
 * validation errors into one text message.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSD100MA.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for Crossovers.xaml
    /// </summary>
    public partial class Crossovers
    {
        public Crossovers()
        {
            InitializeComponent();
        }
    }

    public class ErrorToMessageConverter : IValueConverter
    {
        /// <summary>
        /// Each error with non-null content adds one line ending in a newline; any other input,
        /// null included, yields an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sb = new System.Text.StringBuilder();

            var errors = value as ReadOnlyCollection<ValidationError>;
            if (errors != null)
                foreach (var error in errors.Where(e => e.ErrorContent != null))
                    sb.AppendLine(error.ErrorContent.ToString());

            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
