/*
 * Turns a WPF binding's collection of validation errors into one multi-line string for display,
 * with one line per error that has content; converting back is not supported.
 */
namespace JSD100MASetIP
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class ErrorToMessageConverter : IValueConverter
    {
        /// <summary>
        /// Concatenate the validation messages into a single string.
        /// </summary>
        /// <param name="value">The Validation.Errors attached property.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sb = new StringBuilder();
            // Any other input type, or null, gives null here, so the converter returns an empty
            // string.
            var validationErrors = value as ReadOnlyCollection<ValidationError>;

            if (validationErrors != null)
            foreach (var error in validationErrors.Where(e => !(e.ErrorContent == null)))
            {
                // AppendLine adds a newline after every entry, so the errors "A" and "B" become
                // "A", newline, "B", newline.
                sb.AppendLine(error.ErrorContent.ToString());
            }

            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
