/*
 * Shows a nullable double with the value -999 blanked to null, and passes edited values back as
 * nullable doubles.
 */
using System;
using System.Windows.Data;

namespace PRIVARA.Converters
{
    public class NumericConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing to double? accepts a boxed double or null; any other boxed type, such as
            // int, throws.
            double? retVal = (double?)value;
            // A null value compares unequal to -999 and stays null.
            if (retVal == -999)
            {
                retVal = null;
            }
            return retVal; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double?)value; 
        }
    }
}
