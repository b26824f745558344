/*
 * Picks a background brush from a multi-binding whose first value is an index and whose later
 * values are candidate brushes. Index n selects values[n + 1], and white is used when the checks
 * on that pick fail.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace PRIVARA.Converters
{
    public class IntToMultiBackgroundConverter : MarkupExtension, IMultiValueConverter
    {
        #region Member Variable
        static IntToMultiBackgroundConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToMultiBackgroundConverter();
            }
            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // White stays when the first value is not an int or the chosen slot does not hold a
            // Brush.
            System.Windows.Media.Brush retColor = Brushes.White;
            // With {1, brushA, brushB} the result is brushB, and an index of 0 takes the brush
            // straight after it.
            if (values != null && values[0] is int && values [((int)values[0])+1] is Brush)
            {
                retColor = (Brush)values[((int)values[0]) + 1];
            }

            return retColor;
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
