/*
 * Renders a boolean as the lower-case text "true" or "false" and reads text back into a boolean,
 * with ProvideValue returning one instance kept in a static field.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
        public class BoolToStringConverter : MarkupExtension, IValueConverter
        {
                private static BoolToStringConverter _converter = null;

                public override object ProvideValue(IServiceProvider serviceProvider)
                {
                        if (_converter == null)
                        {
                                _converter = new BoolToStringConverter();
                        }
                        return _converter;
                }


                public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
                {
                        string retVal = "";
                        // The cast requires a boxed bool; null or another type throws instead of
                        // producing text.
                        if ((bool)value)
                        {
                                retVal = "true";
                        }
                        else
                        {
                                retVal = "false";
                        }
                        return retVal;

                }

                public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                {
                        // The comparison is exact and case-sensitive: only "true" gives true, so
                        // "True", " true", null or any other text all give false.
                        if ((string)value == "true")
                        {
                                return true;
                        }
                        else
                        {
                                return false;
                        }
                }

        }
}
