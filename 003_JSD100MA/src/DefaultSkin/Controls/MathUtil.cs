/*
 * Clamps an integer, or text parsed to one, into an inclusive range, and steps a value by one
 * inside that range. Text that will not parse counts as 0. The minimum is applied before the
 * maximum, so if minValue exceeds maxValue the result is maxValue.
 */
using System;

namespace JSD100MA.DefaultSkin.Controls
{
    public static class MathUtil
    {
        public static int IncrementDecrementNumber(string num, int minValue, int maxVal, bool increment)
        {
            int n = ValidateNumber(num, minValue, maxVal);
            if (increment)
            {
                // For example, "7" in 1..7 stays 7, and "abc" in 3..9 becomes 3.
                n = Math.Min(n + 1, maxVal);
            }
            else
            {
                n = Math.Max(n - 1, minValue);
            }
            return n;
        }

        public static int ValidateNumber(string newNum, int minValue, int maxValue)
        {
            int ival;
            // Text that does not parse counts as 0, clamped like any other value.
            if (!Int32.TryParse(newNum, out ival))
            {
                return ValidateNumber(0, minValue, maxValue);
            }
            return ValidateNumber(ival, minValue, maxValue);
        }

        public static int ValidateNumber(int newNum, int minValue, int maxValue)
        {
            newNum = Math.Max(newNum, minValue);
            newNum = Math.Min(newNum, maxValue);
            return newNum;
        }
    }
}
