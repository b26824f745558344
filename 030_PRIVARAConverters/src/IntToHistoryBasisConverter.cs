/*
 * Turns a stored history-basis code into a display label for one-way bindings. -1 maps to "None",
 * 1 to "Scheduled", 2 to "Formula", and any other int, 0 included, to "UnKnown". ProvideValue
 * creates one instance on first use and reuses it. ConvertBack returns null whatever it receives.
 */
using System;
using System.Text;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace PRIVARA.Converters
{
    public class IntToHistoryBasisConverter : MarkupExtension, IValueConverter
    {
         #region member variable
        static IntToHistoryBasisConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToHistoryBasisConverter();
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
                case 1:
                    retLabel = "Scheduled";
                        break;
                case 2:
                    retLabel = "Formula";
                        break;
                // For example, 0 or 3 lands here.
                default:
                    retLabel = "UnKnown";
                    break;
            }
            return retLabel;
        }

        /// <summary>
        /// No label-to-code mapping is offered, so null comes back for any input.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType,
                                            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
