/*
 * Chooses a scroll bar visibility from the first value of a multi-binding. False gives Auto, while
 * true, a non-bool value or a null array gives Hidden, and any further values are ignored.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Controls;

namespace PRIVARA.Converters
{
    public class MultiBoolToScrollBarVisibilityConverter : MarkupExtension, IMultiValueConverter
    {
        #region Member Variable
        static MultiBoolToScrollBarVisibilityConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new MultiBoolToScrollBarVisibilityConverter();
            }
            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ScrollBarVisibility retVisibility = ScrollBarVisibility.Hidden;

            // Only values[0] is read, so {false, true} gives Auto and {true, false} gives Hidden.
            if (values != null && values[0] is bool && !(bool)values[0])
            {
                retVisibility = ScrollBarVisibility.Auto;
            }
            return retVisibility;

        }


        /// <summary>
        /// Works one way only.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
