/*
 * Maps a Boolean to the integers 1 and 0 and back; ProvideValue hands out one shared instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    [ValueConversion(typeof(string), typeof(Boolean))]
    public class InvestmentCostToBooleanConverter : MarkupExtension, IValueConverter
    {
        private static InvestmentCostToBooleanConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new InvestmentCostToBooleanConverter();
            }
            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed Boolean; anything else fails the unboxing cast.
            if(((Boolean)value)) return 1; 
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only exactly 1 maps back to true; 0, 2 or -1 all give false.
            if (((Int32)value) == 1) return true;
            return false;
        }
    }
}
