/*
 * Turns a value into true when its text equals the converter parameter's text, as compared by
 * EqualsIgnoringCase, and writes the parameter back when the target becomes true. Controls bound
 * to one source with different parameters are each true only for their own value. Unlike most
 * converters here it is not a markup extension.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Converters
{
    public class DataSourceToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return false;
                }

                var source = value.ToString();
                // A null parameter throws here, and the catch turns that into UnsetValue.
                var param = parameter.ToString();
                return source.EqualsIgnoringCase(param);
            }
            catch
            {
                return DependencyProperty.UnsetValue; //returning DependencyProperty.UnsetValue will let the binding use the default value.
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A non-bool value fails this cast and likewise ends in UnsetValue.
                if ((bool)value)
                {
                    return parameter.ToString();
                }
                else
                {
                    return DependencyProperty.UnsetValue; //returning DependencyProperty.UnsetValue will let the binding use the default value.
                }
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
