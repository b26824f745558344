/*
 * Combines any number of bool and Visibility values with a logical AND and maps the result to
 * Visible or Hidden. The parameter can invert the result. Values of other types, including null,
 * are skipped.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters {
    public class SpecialArrayToVisibilityConverter : MarkupExtension, IMultiValueConverter {
        private static SpecialArrayToVisibilityConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider) {
            if (_converter == null) {
                _converter = new SpecialArrayToVisibilityConverter();
            }

            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // Starts true, so an empty array, or one with no bool or Visibility values, gives
            // Visible.
            bool result = true;

            foreach (var value in values) {
                if (value is bool) {
                    result = result && (bool) value;
                }

                if (value is Visibility) {
                    //Treat a visible value as true and any other visibility as false

                    bool internalReplacement = false;
                    if ((Visibility) value == Visibility.Visible) {
                        internalReplacement = true;
                    }

                    result = result && internalReplacement;
                }
            }

            // The cast throws for a non-string parameter. A null parameter passes the cast and
            // does not equal the keyword.
            if ((string) parameter == "ReverseLogic") {
                result = !result;
            }

            // A false result hides the element rather than collapsing it, so the element keeps its
            // layout space. For example, true and Visibility.Collapsed give Hidden, or Visible
            // with ReverseLogic.
            Visibility newResult = Visibility.Hidden;
            if (result) {
                newResult = Visibility.Visible;
            }

            return newResult;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException("The Hidden Visibility converter is just meant to be used one way");
        }
    }
}
