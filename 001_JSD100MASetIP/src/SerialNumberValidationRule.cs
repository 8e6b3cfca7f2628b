/*
 * Validates a serial number typed into a WPF binding. The checks run in order: empty, over 15
 * characters, any space, and then whether it parses as an unsigned 32-bit integer. The first
 * failed check's message is returned.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace JSD100MASetIP
{
    class SerialNumberValidationRule : ValidationRule
    {
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            string strSerialNumber = value as string;
            if (strSerialNumber == null || string.IsNullOrEmpty(strSerialNumber))
            {
                return new ValidationResult(false, "Please enter a Serial Number.");
            }
            if (strSerialNumber.Length > 15)
            {
                return new ValidationResult(false, "Serial number exceeds maximum of 15 characters.");
            }
            int iSpace = strSerialNumber.LastIndexOf(' ');
            if (iSpace >= 0)
            {
                return new ValidationResult(false, "No spaces are allowed in name.");
            }
            try
            {
                // The input is parsed only to test it, and the result is discarded. For example,
                // "4294967296" passes the length check but throws OverflowException, "-1" also
                // overflows, and "12a" throws FormatException.
                Convert.ToUInt32(strSerialNumber);
            }
            catch (OverflowException)
            {
                return new ValidationResult(false, "Value too large.");
            }
            catch (FormatException)
            {
                return new ValidationResult(false, "Value must be numerical.");
            }
            return new ValidationResult(true, null);
        }
    }
}
