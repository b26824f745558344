/*
 * Bolds text when the first two multi-binding values are equal ints and leaves it normal
 * otherwise. It serves as its own markup extension and hands out a single shared instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters {
    public class CompareTwoIntsToFontWeightConverter : MarkupExtension, IMultiValueConverter {
        /// <summary>
        /// Created lazily by the first ProvideValue call and reused afterwards.
        /// </summary>
        private static CompareTwoIntsToFontWeightConverter _converter;
        public override object
            ProvideValue(IServiceProvider serviceProvider) {
            if (_converter == null) {
                _converter = new CompareTwoIntsToFontWeightConverter();
            }

            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            FontWeight result = FontWeights.Normal;
            // For example, 7 and 7 give Bold and 7 and 8 give Normal. With fewer than two values,
            // the indexing throws.
            if (values[0] != null && values[0] is int && values[1] != null && values[1] is int
                && (int) values[0] == (int) values[1]) {
                result = FontWeights.Bold;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
