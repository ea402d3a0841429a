using System;
using System.Globalization;

namespace ZalroRo.Common.Utility
{
    /// <summary>
    /// Unit setting precision use utility class
    /// </summary>
    public static class UnitUtility
    {
        /// <summary>
        /// Convert unit setting precision to string
        /// </summary>
        /// <param name="precision">unit setting precision</param>
        /// <returns>Precision string</returns>
        public static string ConvertPrecisionToString(double precision)
        {
            // The number of places comes from the precision itself, so 0.01 is shown as "0.01".
            int floatDigit = GetDigit(precision);
            return GetRoundedString(precision, floatDigit);
        }

        /// <summary>
        /// Get digit when setting unit is <paramref name="unitValue"/>
        /// </summary>
        /// <param name="unitValue">Unit value</param>
        /// <returns>unit decimal digit</returns>
        public static int GetPrecisionLength(double unitValue)
        {
            // The "#.########" format keeps at most 8 decimal places and drops trailing zeros, so
            // 0.250 gives ".25" and a whole number gives no point at all.
            string unit = unitValue.ToString("#.########"); // since we won't specify a unit more than 10 decimal places, when converting double to string, we need to reserve to 8 places.
            // The "." is found only when the current culture writes it as the decimal separator;
            // otherwise the count is 0.
            int index = unit.IndexOf(Convert.ToChar("."));
            if (index == -1)
            {
                return 0;
            }

            // Counts the digits after the point, e.g. ".25" has its point at index 0, giving 3 - 0
            // - 1 = 2.
            return unit.Length - index - 1;
        }

        /// <summary>
        /// Convert unit setting precision to digit 
        /// </summary>
        /// <param name="precision">unit setting precision</param>
        /// <returns>digit length</returns>
        public static int GetDigit(double precision)
        {
            int digit = 0;
            if (0.0 < precision)
            {
                // Precision is turned into a place count by rounding -log10, e.g. 0.01 gives 2,
                // 0.001 gives 3 and 0.5 gives 0. Zero or negative precision skips this and gives 0
                // places.
                digit = (int)Math.Round(-Math.Log10(precision));
            }

            return digit;
        }

        /// <summary>
        /// Get rounded string value
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="unitValue">unit value</param>
        /// <returns>rounded string value</returns>
        public static string GetRoundedString(double value, double unitValue)
        {
            return GetRoundedString(value, GetPrecisionLength(unitValue));
        }

        ///<summary>
        /// Get rounded string value
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="unitValue">unit value</param>
        /// <returns>rounded string value</returns>
        public static string GetRoundedString(string value, double unitValue)
        {
            // double.Parse reads the text in the current culture and throws on text it cannot
            // parse.
            return GetRoundedString(double.Parse(value), GetPrecisionLength(unitValue));
        }

        /// <summary>
        /// Get rounded string value
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="placesOfDecimals">decimal digit</param>
        /// <returns>rounded string value</returns>
        public static string GetRoundedString(double value, int placesOfDecimals)
        {
            // Cuts toward zero rather than rounding, e.g. 1.239 at 2 places gives 123.9, then 123,
            // then "1.23"; -1.239 gives "-1.23".
            double roundedValue = value;
            roundedValue *= Math.Pow(10, placesOfDecimals);
            // Keeps the 15 significant digits a double holds, so 28.999999999999996 reads as 29.
            roundedValue = double.Parse(roundedValue.ToString("G15", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            // Floor for non-negative and Ceiling for negative values both drop the fraction toward
            // zero.
            if (roundedValue >= 0)
            {
                roundedValue = Math.Floor(roundedValue);
            }
            else
            {
                roundedValue = Math.Ceiling(roundedValue);
            }
            roundedValue /= Math.Pow(10, placesOfDecimals);

            // The "F" format pads the result back to exactly placesOfDecimals digits, so 1.2 at 3
            // places gives "1.200".
            return roundedValue.ToString("F" + placesOfDecimals.ToString());
        }

        /// <summary>
        /// Get truncated string value
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="placesOfDecimals">decimal digit</param>
        /// <returns>truncated string value</returns>
        public static string GetTruncateString(double value, int placesOfDecimals)
        {
            // Truncation here works on the text of the value, so "3.14159" at 2 places is cut to
            // "3.14" and never rounded.
            string res = value.ToString();
            int index = res.IndexOf(Convert.ToChar("."));

            if (index != -1)
            {
                int length = res.Substring(index + 1).Length;

                if (length > placesOfDecimals)
                {
                    res = res.Substring(0, index + placesOfDecimals + 1);
                }
                else if (length < placesOfDecimals)
                {
                    // Shorter fractions are padded by the "F" format, which gives the requested
                    // number of places.
                    res = value.ToString("F" + placesOfDecimals.ToString());
                }
            }
            else
            {
                res = value.ToString("F" + placesOfDecimals.ToString());
            }

            return res;
        }

        public static int CalcSetValue(double tmpDoubleVal, int placesOfDecimals)
        {
            double sub = 0.1;
            double absVal = tmpDoubleVal;

            for (int i = 0; i < placesOfDecimals; i++)
            {
                absVal = absVal * 10;
                sub = sub * 0.1;
            }

            // The integer part is kept before the half is added, so the result can be compared
            // against the plain truncated value below.
            int tmpIntVal = (int)absVal;

            if (absVal > 0)
                absVal = absVal + 0.5;
            else
                absVal = absVal - 0.5;

            // Adding or subtracting 0.5 and then casting (which truncates toward zero) rounds half
            // away from zero, e.g. 12.5 becomes 13 and -12.5 becomes -13.
            System.Int32 rtnVal = (System.Int32)absVal;

            /* When the value which do not accept finite motor spec */
            if (placesOfDecimals == 0)
                return rtnVal;

            // Rounding already went up past the truncated value, e.g. 1.25 at 1 place gives 12.5,
            // then 12 and 13, so 13 is returned.
            if ((rtnVal - tmpIntVal) > 0)
                return rtnVal;

            // sub is 10 to the power -(placesOfDecimals + 1); the result is 1 only when the
            // leftover fraction plus sub reaches a whole unit. For 1.23 at 1 place, 12.8 - 12 +
            // 0.01 = 0.81 truncates to 0, so 12 is returned.
            System.Int32 nnfAxSetValStop = (System.Int32)(absVal - rtnVal + sub);

            if (nnfAxSetValStop > 0)
                return rtnVal + 1;
            else
                return rtnVal;

        }

        /// <summary>
        /// Get rounded string value
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="placesOfDecimals">decimal digit</param>
        /// <returns>rounded string value</returns>
        public static string GetRoundedString(int value, int placesOfDecimals)
        {
            double rounder = Math.Pow(10, -placesOfDecimals);
            // Scales a stored integer down by the place count, e.g. 1234 at 2 places gives 12.34.
            double roundedValue = value * rounder;

            return roundedValue.ToString("F" + placesOfDecimals.ToString());
        }

        /// <summary>
        /// Get rounded string value
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="placesOfDecimals">decimal digit</param>
        /// <returns>rounded string value</returns>
        public static string GetRoundedOffString(double value, int placesOfDecimals)
        {
            return GetRoundedOffValue(value, placesOfDecimals).ToString();
        }

        /// <summary>
        /// True when value lies between minValue and maxValue (both included) and is a whole
        /// multiple of precision, e.g. 0.125 with precision 0.001 is in, 0.1255 is not.
        /// </summary>
        public static bool IsInRange(double value, double minValue, double maxValue, double precision)
        {
            double steps = value / precision;
            return minValue <= value && value <= maxValue
                && Math.Abs(steps - Math.Round(steps)) <= 1e-9 * Math.Max(1.0, Math.Abs(steps));
        }

        /// <summary>
        /// Compare now units
        /// </summary>
        /// <param name="deviceSettingUnit">Device setting value unit</param>
        /// <param name="deviceCommandUnit">Device command value unit</param>
        /// <param name="currentSettingUnit">Current setting value unit</param>
        /// <param name="currentCommandUnit">Current command value unit</param>
        /// <returns>result</returns>
        public static bool CompareUnits(string deviceSettingUnit, string deviceCommandUnit
            , string currentSettingUnit, string currentCommandUnit)
        {
            // Both pairs must match exactly, using ordinal string equality, so two null units also
            // count as equal.
            if (deviceSettingUnit == currentSettingUnit && deviceCommandUnit == currentCommandUnit)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get rounded value
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="placesOfDecimals">Decimal digit</param>
        /// <returns>rounded value</returns>
        public static double GetRoundedValue(int value, int placesOfDecimals)
        {
            double rounder = Math.Pow(10, -placesOfDecimals);
            return value * rounder;
        }

        /// <summary>
        /// Get rounded value
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="placesOfDecimals">Decimal digit</param>
        /// <returns>rounded value</returns>
        public static double GetRoundedOffValue(double value, int placesOfDecimals)
        {
            // AwayFromZero rounds 2.5 to 3 and -2.5 to -3, where the default would round to the
            // even neighbour.
            return Math.Round(value, placesOfDecimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Round up the number to specified decimal place.<br />
        /// The scaled value is read to 15 significant digits first, so 0.56 at 2 places stays 0.56.
        /// </summary>
        /// <param name="val">The number to be rounded up</param>
        /// <param name="digits">Decimal place to be left</param>
        /// <returns>Rounded up result. Any value greater than 0 wont be rounded down</returns>
        public static double ToRoundUp(double val, int digits)
        {
            double multiplier;

            // A place count of zero or less rounds to whole numbers.
            if (digits < 1)
            {
                multiplier = 1;
            }
            else
            {
                multiplier = Math.Pow(10, digits);
            }

            // Rounds away from zero on both sides, e.g. 1.231 at 2 places gives 1.24 and -1.231
            // gives -1.24.
            double scaled = double.Parse((val * multiplier).ToString("G15", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (val < 0)
            {
                return Math.Floor(scaled) / multiplier;
            }
            else
            {
                return Math.Ceiling(scaled) / multiplier;
            }
        }

        /// <summary>
        /// Round down the number to specified decimal place.<br />
        /// The scaled value is read to 15 significant digits first, so 0.29 at 2 places stays 0.29.
        /// </summary>
        /// <param name="val">The number to be rounded down</param>
        /// <param name="digits">Decimal place to be left</param>
        /// <returns>Rounded down result. Any number smaller than 0 wont go rounded up.</returns>
        public static double ToRoundDown(double val, int digits)
        {
            double multiplier;

            if (digits < 1)
            {
                multiplier = 1;
            }
            else
            {
                multiplier = Math.Pow(10, digits);
            }

            // Truncate drops the fraction toward zero, e.g. 1.239 at 2 places gives 1.23 and
            // -1.239 gives -1.23.
            return Math.Truncate(double.Parse((val * multiplier).ToString("G15", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)) / multiplier;
        }

        /// <summary>
        /// Returns the first number in a caption such as "12: name" ("12"), or "" when it holds none.
        /// </summary>
        public static string GetNumberFromString(string text)
        {
            return System.Text.RegularExpressions.Regex.Match(text ?? string.Empty, @"[-+]?\d+(\.\d+)?").Value;
        }
    }

    /// <summary>
    /// Exception type
    /// </summary>
    public enum ExceptionTypes
    {
        /// <summary>
        /// Warning
        /// </summary>
        Warning,
        /// <summary>
        /// Error
        /// </summary>
        Error,
        Critical,
        ILLEGAL_ARGUMENT,
        USER_EXCEPTION,
        Message,
        SystemException,
        DirectSetting,
        Unspecified,
        // An error shown as a message, and one that closes the window.
        MESSAGE_ERROR = Error, Internal = Critical, ShowAndClose = Critical,
    }
}
