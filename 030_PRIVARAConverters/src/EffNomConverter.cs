/*
 * Passes a bool through or inverts it depending on the converter parameter: "Effective" keeps the
 * value, and any other parameter flips it, in both directions. Binding two controls to one bool,
 * one with "Effective" and one with another parameter, makes them show opposite states.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class EffNomConverter : MarkupExtension, IValueConverter
    {
        private static EffNomConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new EffNomConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            // A null value or parameter yields false; a non-null value must be a bool, or the cast
            // throws.
            if (value != null && parameter != null)
            {
                var val = (bool)value;
                if (parameter.ToString() == "Effective")
                {
                    result = val;
                }
                else
                {
                    result = !val;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            if (value != null && parameter != null)
            {
                var val = (bool)value;
                // Inverting is its own inverse, so ConvertBack mirrors Convert: with parameter
                // "X", true shows as false, and writing false back stores true.
                if (parameter.ToString() == "Effective")
                {
                    result = val;
                }
                else
                {
                    result = !val;
                }
            }

            return result;
        }
    }
}
