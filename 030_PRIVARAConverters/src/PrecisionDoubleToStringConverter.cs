/*
 * Formats a double as grouped number text rounded to a chosen count of decimals, taken from the
 * parameter as an int or numeric string and defaulting to 2. ConvertBack parses text back into a
 * double and yields NaN for anything it cannot read.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using PRIVARA.Utilities;

namespace PRIVARA.Converters
{
    public class PrecisionDoubleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, NaN and non-double values, including boxed floats or decimals, all display as
            // zero.
            Double workingValue = 0;
            if (value != null)
            {
                if (value is double)
                {
                    double testValue = (double)value;
                    if (!Double.IsNaN(testValue))
                    {
                        workingValue = testValue;
                    }
                }
            }

            // Example: parameter "3" and value 1234.56789 give "1,234.568" under en-US; no
            // parameter gives "1,234.57".
            int digits = 2;
            if (parameter != null)
            {
                if (parameter is string)
                {
                    // Unparseable strings keep the default of 2 digits.
                    if (int.TryParse((string)parameter, out int testValue))
                    {
                        digits = testValue;
                    }
                }
                else if (parameter is int)
                {
                    digits = (int)parameter;
                }
            }

            // Math.Round accepts 0 to 15 digits and throws outside that range, rounding midpoints
            // to even; "N" then pads to the same count, e.g. 2.5 shows as "2.50", using the
            // current culture rather than the culture argument.
            return Math.Round(workingValue, digits).ToString("N" + digits.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double retVal = Double.NaN;
            if (value != null)
            {
                if (value is string)
                {
                    string stringValue = (string)value;
                    if (!string.IsNullOrWhiteSpace(stringValue))
                    {
                        // TryParse uses the current culture and allows group separators, so text
                        // produced by Convert parses back.
                        if (Double.TryParse(stringValue, out double parseResult))
                        {
                            retVal = parseResult;
                        }
                    }
                }
            }
            // Null, blank, non-string and unparseable input all return NaN.
            return retVal;
        }
    }
}
