/*
 * Passes a bool through or inverts it depending on the converter parameter: "Prj" keeps the value,
 * and any other non-null parameter flips it. ConvertBack applies the same mapping. Two controls
 * bound to one bool, one with "Prj" and one with another parameter, always show opposite states.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class ProjPrecedenceConverter : MarkupExtension, IValueConverter
    {
        private static ProjPrecedenceConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new ProjPrecedenceConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            // A null value or parameter gives false in both directions, and a non-null value that
            // is not a bool makes the cast throw.
            if (value != null && parameter != null)
            {
                var val = (bool)value;
                if (parameter.ToString() == "Prj")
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
                // Inverting twice restores the value, so a round trip with parameter "X" turns a
                // source true into false on screen and back into true.
                if (parameter.ToString() == "Prj")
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
