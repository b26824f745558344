/*
 * Shows a boolean as a Bold (true) or Normal (false) font weight and maps a weight back to a
 * boolean, with ProvideValue handing out one instance cached in a static field on first use.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
        public class BoolToFontWeightConverter : MarkupExtension, IValueConverter
        {
                /// <summary>
                /// Lazily created instance shared by every binding that uses the extension.
                /// </summary>
                private static BoolToFontWeightConverter _converter = null;

                public override Object ProvideValue(IServiceProvider serviceProvider)
                {
                        if (_converter == null)
                        {
                                _converter = new BoolToFontWeightConverter();
                        }
                        return _converter;
                }


                public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
                {
                        FontWeight retVal = FontWeights.Normal;
                        // Unboxing requires a bool; null or any other type throws here instead of
                        // defaulting to Normal.
                        if ((bool)value)
                        {
                                retVal = FontWeights.Bold;
                        }
                        return retVal;

                }

                public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
                {
                        // Only Bold maps back to true; every other weight, such as SemiBold or
                        // Normal, maps to false. A value that is not a FontWeight throws on the
                        // cast.
                        if ((FontWeight)value == FontWeights.Bold)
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
