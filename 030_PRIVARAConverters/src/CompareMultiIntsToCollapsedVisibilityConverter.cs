/*
 * Makes an element visible only when the first two values of a multi-binding are equal ints, and
 * collapsed otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters {
    public class CompareMultiIntsToCollapsedVisibilityConverter : MarkupExtension, IMultiValueConverter {
        /// <summary>
        /// One instance is created on the first ProvideValue call, and every XAML use of the
        /// extension shares it.
        /// </summary>
        private static CompareMultiIntsToCollapsedVisibilityConverter _converter;
        public override object
            ProvideValue(IServiceProvider serviceProvider) {
            if (_converter == null) {
                _converter = new CompareMultiIntsToCollapsedVisibilityConverter();
            }

            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            Visibility result = Visibility.Collapsed;
            // Only the first two values are read, and an array with fewer than two throws. A null
            // or a boxed long fails the int test, so 3 and 3 give Visible while 3 and null give
            // Collapsed.
            if (values[0] != null && values[0] is int && values[1] != null && values[1] is int
                && (int) values[0] == (int) values[1]) {
                result = Visibility.Visible;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
