/*
 * Yields true when the first bound value is an int whose trimmed text equals the trimmed text of
 * any later bound value, and inverts the result when the parameter is "ReverseLogic". Values are
 * compared as strings, so 3 matches both the int 3 and the string " 3". ConvertBack returns null,
 * which makes it one-way.
 */
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class IntToBoolMultiConverter : MarkupExtension, IMultiValueConverter
    {
        private static IntToBoolMultiConverter _converter;

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToBoolMultiConverter();
            }

            return _converter;
        }

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isMatched = false;
            // A null array, a non-int first value or no match leaves false, and null later values
            // are skipped.
            if (values != null && values[0] is int)
            {
                for (int i = 1; i < System.Linq.Enumerable.Count(values); i++)
                {
                    if (values[i] != null && values[0].ToString().Trim() == values[i].ToString().Trim())
                    {
                        isMatched = true;
                        break;
                    }
                }
            }

            if ((string)parameter == "ReverseLogic")
            {
                isMatched = !isMatched;
            }

            return isMatched;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
