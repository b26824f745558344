/*
 * Picks a brush from a match result: ints are checked against one, bools against true. The two
 * named brushes come from application resources, and the transparent and red cases build a new
 * brush on each call.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace PRIVARA.Converters {
    public class MatchToColorConverter : MarkupExtension, IValueConverter
    {
        private static MatchToColorConverter _converter;
        public override object
            ProvideValue(IServiceProvider serviceProvider) {
            return _converter ?? (_converter = new MatchToColorConverter());
        }

        /// <summary>
        /// Null gives a transparent brush. An int other than one gives red; otherwise true gives
        /// MainInvalidBrush, and everything else gives MainFontForegroundBrush.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Brush resultBrush = new SolidColorBrush(Colors.Transparent);
            if (value != null) {
                // The int test runs first, so an int never reaches the bool branch. For example, 0
                // or 2 gives red, while 1 falls through to MainFontForegroundBrush.
                if (value is int && (int)value != 1)
                {
                    resultBrush = new SolidColorBrush {
                        Color = Colors.Red
                    };
                }
                else if (value.GetType() == typeof(Boolean) && (bool)value == true) {
                    // TryFindResource gives null when the key is missing, and the cast passes that
                    // null through. A resource of some other brush type makes the cast throw.
                    resultBrush = (SolidColorBrush)Application.Current.TryFindResource("MainInvalidBrush");
                }
                else {
                    // Reached for the int 1, for false, and for any other non-null type such as a
                    // string.
                    resultBrush = (SolidColorBrush)Application.Current.TryFindResource("MainFontForegroundBrush"); 
                }
            }

            return resultBrush;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
