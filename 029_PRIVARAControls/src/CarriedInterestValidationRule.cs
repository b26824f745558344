/*
 * Checks that text typed into a WPF binding is a number from 0 up to, but not including, 1.
 * Validate parses the string, returns a failure carrying the parse error when parsing throws, and
 * otherwise checks the bounds.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PRIVARA.Constants;

namespace PRIVARA.Controls
{
    public class CarriedInterestValidationRule : ValidationRule
    {
        private double _min = 0;
        private double _max = 1;

        public CarriedInterestValidationRule()
        {
        }

        private double Min { get { return _min; } set { _min = value; } }
        private double Max { get { return _max; } set { _max = value; } }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double doubleValue = 0;
            // The bounds are reset on every call, so the range stays 0 to 1 whatever the
            // properties held before.
            Min = 0;
            Max = 1;

            try
            {
                // An empty string skips parsing and leaves the value at 0, which passes.
                if (((string)value).Length > 0) { doubleValue = double.Parse((string)value); }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.ExceptionInfo(true));
            }

            // The upper bound is exclusive: 0.999 passes, but 1 fails.
            if ((doubleValue < Min) || (doubleValue >= Max))
            {
                return new ValidationResult(false, "Please enter an amount greater than or equal to " + Min.ToString() + @" and less than " + Max.ToString() + @".");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
