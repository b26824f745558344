/*
 * YAxisLabelConverter is a one-way WPF converter that rounds numeric axis values to a set number
 * of decimal places, prints whole results without decimals and prints other results with fixed
 * decimals.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIVARA.Graphics
{
    public class YAxisLabelConverter : IValueConverter
    {
        private int decimalPlaces;
        private string decimalFormatString;
        private string integerFormatString;
        private double minimumValue;

        public YAxisLabelConverter (int decimalPlaces)
        {
            // A negative decimalPlaces value becomes 0.
            if (decimalPlaces < 0) 
                decimalPlaces = 0;
            else if (decimalPlaces > 15) 
                decimalPlaces = 12;

            this.decimalPlaces = decimalPlaces;
            this.decimalFormatString = "F" + decimalPlaces.ToString();
            this.integerFormatString = "F0";
            // This is the smallest nonzero magnitude at the chosen precision; for example, 2
            // decimal places give 0.01.
            this.minimumValue = Math.Pow(10, -decimalPlaces);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double dVal = 0;  
            try
            {
                if (value == null) return "";
                dVal = Math.Round(System.Convert.ToDouble(value), decimalPlaces);
            }
            catch  { return ""; }

            string outStr;
            // For example, with 2 decimal places, 3.999 rounds to 4 and prints as "4", while
            // 3.14159 rounds to 3.14 and prints as "3.14". The culture argument is not passed, so
            // ToString formats with the thread's current culture.
            if (IsInteger(dVal)) outStr = dVal.ToString(integerFormatString);
            else if (Math.Abs(dVal) < minimumValue) outStr = dVal.ToString();
            else outStr = dVal.ToString(decimalFormatString);
            return outStr;
        }

        private bool IsInteger( double doubleVal)
        {   
            if (doubleVal % 1 == 0) return true;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way, so converting a label back to a value is rejected.
            throw new NotSupportedException();
        }
    }
}
