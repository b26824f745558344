/*
 * Sizes a grid column or row from a multi-binding of a bool flag and an available length. True
 * gives half the length less 10, floored at 0, and false gives the full length. Anything else
 * gives a zero-pixel GridLength.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace PRIVARA.Converters
{
    public class MultiWidthConverter : MarkupExtension, IMultiValueConverter
    {
        #region member variable
        static MultiWidthConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new MultiWidthConverter();
            }
            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays zero when the flag is not a bool or the second value is not a double, so an
            // int length is not accepted.
            GridLength retWidth = new GridLength(0);
            
            if (values != null && values[0] is bool && (bool)values[0] == true)
            {
                if (values[1] != null && values[1] is double)
                {

                    // e.g. 400 gives 190; an available width below 20 gives 0,
                    // since GridLength rejects a negative value.
                    retWidth = new GridLength(Math.Max(0, ((double)values[1]) / 2 - 10));
                }
            }
            else if (values != null && values[0] is bool && (bool)values[0] == false)
            {
                if (values[1] != null && values[1] is double)
                {
                    // False passes the length through unchanged, so 400 stays 400.
                    retWidth = new GridLength(((double)values[1]));
                }
            }
            return retWidth;
        }

        /// <summary>
        /// Works one way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
