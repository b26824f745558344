/*
 * Decides between Visible and Collapsed from the first two values of a multi-binding and an
 * optional "ReverseLogic" parameter. The checks run in order and the first that matches decides: a
 * true first value, an int first value below 1, a false second value, or a second value equal to
 * int 1. Only the int-below-1 case collapses regardless of the parameter; the other three collapse
 * only under ReverseLogic. With no match the result is Visible.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace PRIVARA.Converters
{
    public class MultiCollapsedVisiblityConverter : MarkupExtension, IMultiValueConverter
    {
        static MultiCollapsedVisiblityConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new MultiCollapsedVisiblityConverter();
            }
            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility retVisibility = Visibility.Visible;

            // A true first value ends the checks without looking at the second value. A false
            // first value goes on to the second-value checks.
            if (values != null && values[0] is bool && (bool)values[0])
            {
                // The parameter is cast to string, so it must be a string or null; null simply
                // fails the comparison and leaves Visible.
                if ((string)parameter == "ReverseLogic")
                {
                    retVisibility = Visibility.Collapsed;
                }
            }
            else if (values != null && values[0] is int && (int)values[0] < 1)
            {
                // A count of 0 or -1 in the first slot collapses even without ReverseLogic.
                retVisibility = Visibility.Collapsed;
            }
            else if (values != null && values[1] is bool && !(bool)values[1])
            {
                // Reached only when the first value is neither true nor an int below 1; for
                // example, {false, false} or {5, false} with ReverseLogic collapses.
                if ((string)parameter == "ReverseLogic")
                {
                    retVisibility = Visibility.Collapsed;
                }
            }
            else if (values != null && values[1] is int && (int)values[1] == 1)
            {
                // For example, {5, 1} collapses under ReverseLogic and stays Visible without it.
                if ((string)parameter == "ReverseLogic")
                {
                    retVisibility = Visibility.Collapsed;
                }
            }

            return retVisibility;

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
