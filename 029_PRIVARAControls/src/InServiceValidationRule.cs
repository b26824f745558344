/*
 * Checks a bound input as a whole number that is not negative. Empty text counts as 0 and passes.
 * Text that does not parse as an int fails with the exception's details, and anything below 0
 * fails with a message naming the minimum.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PRIVARA.Constants;

namespace PRIVARA.Controls
{
    public class InServiceValidationRule : ValidationRule
    {
        double _min = 0.0;
        double _max = 1.0;
        public InServiceValidationRule()
        {
        }
        private double Min
        {
            get { return _min; }
            set { _min = value; }
        }
        private double Max
        {
            get { return _max; }
            set { _max = value; }
        }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            int amount = 0;
            // Min is reset to 0 on every call, so 0 is the only bound applied.
            Min = 0;
            try
            {
                // A null or non-string value throws inside the try and is reported as illegal
                // characters.
                if (((string)value).Length > 0)
                {
                    amount = int.Parse((String)value);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.ExceptionInfo(true));
            }

            if (amount < Min)
            {
                return new ValidationResult(false,
                  "Please enter an amount greater than or equal to " + (Min.ToString() + "."));
            }

            return new ValidationResult(true, null);
        }
    }
}
