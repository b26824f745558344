/*
 * Converts a nesting depth into a negative left margin that shifts content 14 left for every two
 * levels, plus 5. Depth 4 gives -14 * 2 - 5 = -33, and null gives a zero thickness.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIVARA.Behaviors.IncRec
{
    public class IncRecLayoutMarginConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null)
            {   
                return new Thickness(0);
            }

            int nestingDepth = (int)value;
            return new Thickness(-14 * (nestingDepth / 2) - 5, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
