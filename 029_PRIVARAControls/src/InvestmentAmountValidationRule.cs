/*
 * Checks a bound input as a number strictly above Min, which defaults to 0 and has a public
 * setter. Empty text counts as 0, so it fails while Min is 0 or more. Unparseable text fails with
 * the exception's details.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PRIVARA.Constants;

namespace PRIVARA.Controls
{
    public class InvestmentAmountValidationRule : ValidationRule
    {
        double _min = 0.0;
        public InvestmentAmountValidationRule()
        {
        }
        public double Min
        {
            get { return _min; }
            set { _min = value; }
        }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double amount = 0;
            try
            {
                if (((string)value).Length > 0)
                {
                    // The text is parsed with the thread's current culture, not with the
                    // cultureInfo argument.
                    amount = Double.Parse((String)value);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.ExceptionInfo(true));
            }

            // With Min at 0, the input 0.01 passes, while 0 and -5 fail.
            if (amount <= Min)
            {
                return new ValidationResult(false,
                  "Please enter an amount greater than " + (Min.ToString() + "."));
            }

            return new ValidationResult(true, null);
        }
    }

}
