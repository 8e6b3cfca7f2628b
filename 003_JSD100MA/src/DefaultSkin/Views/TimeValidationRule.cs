/*
 * Accepts a value only if its string form parses as an integer no greater than 99. Null or
 * non-string input fails as not numeric, because it reaches TryParse as null.
 */
using System;
using System.Windows.Controls;

namespace JSD100MA.DefaultSkin.Views
{
    class TimeValidationRule : ValidationRule
    {

        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            string input = (value as string);
            int time;

            if (!int.TryParse(input, out time))
            {
                return new ValidationResult(false, "Not Numeric");
            }

            if (time > 99)
            {
                return new ValidationResult(false, "Value Too Large > 99");
            }

            return new ValidationResult(true, null);
        }
    };
}
