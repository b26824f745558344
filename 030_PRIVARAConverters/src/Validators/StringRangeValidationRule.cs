/*
 * Rejects text whose length falls outside a configurable range, reporting ErrorMessage as the
 * error content.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace PRIVARA.Converters.Validators
{
    public class StringRangeValidationRule : ValidationRule
    {
        /// <summary>
        /// The default of -1 disables the minimum check, since no length is below it; a
        /// MaximumLength of zero or less likewise disables the maximum check.
        /// </summary>
        private int _minimumLength = -1;
        private int _maximumLength = -1;
        private string _errorMessage;

        public int MinimumLength
        {
            get { return _minimumLength; }
            set { _minimumLength = value; }
        }

        public int MaximumLength
        {
            get { return _maximumLength; }
            set { _maximumLength = value; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public override ValidationResult Validate(object value,
                                                CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);
            // A null value is checked as an empty string. Example: with Min 3 and Max 10, "ab" and
            // an 11-character string both fail.
            String uValue = (value ?? String.Empty).ToString();

            if (((uValue.Length < this.MinimumLength) ||
                    ((this.MaximumLength > 0) && (uValue.Length > this.MaximumLength))))
            {
                result = new ValidationResult(false, this.ErrorMessage);
            }

            return result;
        }
    }
}
