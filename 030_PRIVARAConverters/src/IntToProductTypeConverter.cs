/*
 * Turns a product-type code into a display label for one-way bindings. Codes 0 to 5 run from "Gas"
 * through "Custom Fiscal Term", and any other int gives "UnKnown". ProvideValue creates one
 * instance on first use and reuses it.
 */
using System;
using System.Text;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace PRIVARA.Converters
{
    public class IntToProductTypeConverter : MarkupExtension, IValueConverter
    {
         #region member variable
        static IntToProductTypeConverter _converter;
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToProductTypeConverter();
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
                case 0:
                    retLabel = "Gas";
                    break;
                case 1:
                    retLabel = "Liq./Solid (Non-Gas)";
                    break;
                case 2:
                    retLabel = "Scaler";
                    break;
                case 3:
                    retLabel = "Ratio";
                    break;
                case 4:
                    retLabel = "Test Product";
                    break;
                case 5:
                    retLabel = "Custom Fiscal Term";
                    break;
                // For example, 6 or -1 lands here.
                default:
                    retLabel = "UnKnown";
                    break;
            }
            return retLabel;
        }

        /// <summary>
        /// There is no reverse lookup from label to code; null comes back for any input.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType,
                                            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
