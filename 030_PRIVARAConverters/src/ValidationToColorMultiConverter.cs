/*
 * Chooses a border brush from validation state. It normally returns the application's
 * MainControlBorderBrush resource, and returns a new red brush when the first bound value is false
 * and the second is a non-zero int. It is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace PRIVARA.Converters
{
    public class ValidationToColorMultiConverter : MarkupExtension, IMultiValueConverter
    {
        private static ValidationToColorMultiConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new ValidationToColorMultiConverter();
            }

            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // FindResource throws when no resource with this key is reachable from the
            // application.
            var mainBorder = (SolidColorBrush)Application.Current.FindResource("MainControlBorderBrush");

            if (values != null && values[0] is bool && (bool)values[0] == false && values[1] is int)
            {
                //The 1st value is set to 0 for a checklist where none of the items have been checked.
                if (values[1] is int && (int)values[1] != 0)
                {
                    mainBorder = new SolidColorBrush(Colors.Red);
                }
            }

            return mainBorder;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
