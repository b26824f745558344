/*
 * Returns Italic when the first two multi-binding values are equal ints and Normal otherwise. The
 * class is its own markup extension, so XAML can use it inline, and every such use gets the one
 * shared instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters {
    public class CompareTwoIntsToFontStyleConverter : MarkupExtension, IMultiValueConverter {
        private static CompareTwoIntsToFontStyleConverter _converter;
        public override object
            ProvideValue(IServiceProvider serviceProvider) {
            if (_converter == null) {
                _converter = new CompareTwoIntsToFontStyleConverter();
            }

            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            FontStyle result = FontStyles.Normal;
            // Any value that is not a boxed int, such as null or a double, yields Normal, and
            // values after the second are ignored.
            if (values[0] != null && values[0] is int && values[1] != null && values[1] is int
                && (int) values[0] == (int) values[1]) {
                result = FontStyles.Italic;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            // Bindings that write back through this converter throw, so it suits one-way bindings
            // only.
            throw new NotImplementedException();
        }
    }
}
