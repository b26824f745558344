/*
 * Subtracts a number, given as the converter parameter, from a bound double. ConvertBack adds the
 * same number back, so a two-way binding round-trips to the original value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters {
    public class SimpleMathSubtractConverter : MarkupExtension, IValueConverter {
        private static SimpleMathSubtractConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider) {
            if (_converter == null) {
                _converter = new SimpleMathSubtractConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Anything other than a boxed double with a string parameter yields 0. A boxed int
            // value is not a double, so it also gives 0.
            double result = 0;

            if (value != null && value is double && parameter is string) {
                string newParameter = (string) parameter;
                result = (double) value;

                double valueChange = 0;
                // The parse uses the current culture, not the culture argument, and an unparsable
                // parameter leaves the value unchanged. For example, 100.0 with "20" gives 80.
                if (Double.TryParse(newParameter, out valueChange)) {
                    result = result - valueChange;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            double result = 0;

            if (value != null && value is double && parameter is string) {
                string newParameter = (string) parameter;
                result = (double) value;

                double valueChange = 0;
                if (Double.TryParse(newParameter, out valueChange)) {
                    // This is the inverse of Convert: 80.0 with "20" gives 100.
                    result = result + valueChange;
                }
            }

            return result;
        }
    }
}
