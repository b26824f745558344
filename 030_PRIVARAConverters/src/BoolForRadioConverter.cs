/*
 * Maps a boolean binding onto a radio button by comparing it with a "true" or "false" converter
 * parameter, so each radio in a pair checks for one value. As a markup extension it returns one
 * shared instance, created on first use.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
        public class BoolForRadioConverter :MarkupExtension, IValueConverter
        {
        /// <summary>
        /// Single cached instance that ProvideValue returns to every XAML use of the extension.
        /// </summary>
        private static BoolForRadioConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new BoolForRadioConverter();
            }
            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
            // The parameter must parse as a boolean, case-insensitively; a null parameter or other
            // text throws here, before value is checked for null.
            bool param = bool.Parse(parameter.ToString());
            if (value == null)
            {
                return false;
            }
            // Example: value true with parameter "False" gives false, so the radio for False stays
            // unchecked.
            return ((bool)value) == param;
        }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)

            {
            // Returns whether the incoming checked state equals the parameter, e.g. checked true
            // with parameter "False" gives false.
            bool param = bool.Parse(parameter.ToString());
            return ((bool)value) == param;

        }

    }
}
