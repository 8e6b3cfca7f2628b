/*
 * Validates a host name typed into a WPF binding. Null or empty input fails, as do more than 15
 * characters or any space. Otherwise it returns success with no error content.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace JSD100MASetIP
{
    class HostNameValidationRule : ValidationRule
    {
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            string strHostName = value as string;
            if (strHostName == null || string.IsNullOrEmpty(strHostName))
            {
                return new ValidationResult(false, "Please enter a Host Name.");
            }
            if (strHostName.Length > 15)
            {
                return new ValidationResult(false, "Name exceeds maximum of 15 characters.");
            }
            // LastIndexOf is used only to test whether a space exists, so input such as "my host"
            // fails here.
            int iSpace = strHostName.LastIndexOf(' ');
            if (iSpace >= 0)
            {
                return new ValidationResult(false, "No spaces are allowed in name.");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
