/*
 * Turns a projection-basis code into a display label for one-way bindings. Both -1 and 0 read
 * "None", 1 reads "Time", 2 "Cum" and 3 "Formula", and any other int reads "UnKnown". ProvideValue
 * hands out one shared instance, and ConvertBack returns null.
 */
using System;
using System.Text;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace PRIVARA.Converters
{
    public class IntToProjectionBasisConverter : MarkupExtension, IValueConverter
    {
        #region member variable
        static IntToProjectionBasisConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToProjectionBasisConverter();
            }
            return _converter;
        }

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType,
                                     object parameter, System.Globalization.CultureInfo culture)
        {
            string retLabel = "UnKnown";
            // The value is unboxed directly, so a null or non-int value throws before any label is
            // chosen.
            switch ((int)value)
            {
                // Two codes share "None", so that label could not be mapped back to a single code.
                case -1:
                    retLabel = "None";
                    break;
                case 0:
                    retLabel = "None";
                    break;

                case 1:
                    retLabel = "Time";
                    break;

                case 2:
                    retLabel = "Cum";
                    break;

                case 3:
                    retLabel = "Formula";
                    break;

                // For example, 4 or -2 lands here.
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
