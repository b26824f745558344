/*
 * Formats a double for display with two decimals, or three when the parameter is "3". It parses
 * edited text back to a number and falls back to 0 when the text can't be read.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Automation;
using System.Globalization;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class InvestmentsDoubleToStringConverter : MarkupExtension, IValueConverter
    {
        private static InvestmentsDoubleToStringConverter _converter;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // NaN is shown as a single dash instead of being formatted.
            if(Double.IsNaN((Double)value)) return "-";
            String doubleStr = null;
            // When present, the parameter must parse as an integer. A value of 2.5 gives "2.500"
            // with "3" and "2.50" otherwise, formatted with the current culture.
            if (parameter!= null && Int32.Parse((String)parameter)==3){
                doubleStr = String.Format("{0:0.000}", (Double)value);
            }
            else{
                doubleStr = String.Format("{0:0.00}", (Double)value);
            }
            return doubleStr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Object doubleValue = null;
            try
            {
                // Empty text becomes 0, and text that can't be parsed lands in the catch, which
                // also returns 0.
                doubleValue = (value.ToString().Equals(String.Empty)) ? 0 : Double.Parse(value.ToString());
            }
            catch
            {
                doubleValue = 0;
                return doubleValue;
            }

            return doubleValue;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new InvestmentsDoubleToStringConverter();
            }
            return _converter;
        }
     }
}
