/*
 * Turns a type-curve method code into a display label for one-way bindings. The listed codes are
 * -1, 0, 1, 2, 4, 6, 8, 9, 10 and 12, and every other int gives "UnKnown". ProvideValue hands out
 * one shared instance, and ConvertBack returns null.
 */
using System;
using System.Text;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace PRIVARA.Converters
{
    public class IntToTypeCurveConverter : MarkupExtension, IValueConverter
    {
         #region member variable
        static IntToTypeCurveConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToTypeCurveConverter();
            }
            return _converter;
        }

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType,
                                     object parameter, System.Globalization.CultureInfo culture)
        {
            string retLabel = "UnKnown";
            // The value is unboxed directly, so a null or non-int value throws instead of reaching
            // the default label.
            switch ((int)value)
            { 
                case -1:
                    retLabel = "None";
                        break;
                case 0:
                    retLabel = "Arps";
                        break;
                case 1:
                    retLabel = "Cumulative";
                        break;
                case 2:
                    retLabel = "LinTime";
                        break;
                // The codes are not contiguous: 3, 5 and 7 have no case and fall through to
                // "UnKnown".
                case 4:
                    retLabel = "Matbal";
                        break;
                case 6:
                    retLabel = "Forumla";
                        break;
                case 8:
                    retLabel = "Scheduled";
                        break;
                case 9:
                    retLabel = "LogCum";
                        break;
                case 10:
                    retLabel = "LinCum";
                        break;
                case 12:
                    retLabel = "ProjSched";
                        break;
                // Reached by 3, 5, 7, 11, 13 and any other unlisted int.
                default:
                    retLabel = "UnKnown";
                    break;
            }
            return retLabel;
        }

        /// <summary>
        /// Null comes back for any input.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType,
                                            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
