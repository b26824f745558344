/*
 * Turns any bound value into its upper-case text for display; it is one-way, since ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIVARA.Controls.Converters
{
    public class UppercaseConverter : IValueConverter
    {
        #region IValueConverter Members-------------------------------------------------

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToUpper() uses the current culture, and null gives an empty string rather than null.
            return value?.ToString().ToUpper() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members-----------------------------------------------
    }
}
