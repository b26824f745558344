/*
 * Compares a bound int with the number written in the converter parameter, giving true on a match.
 * On the way back it turns a true or non-bool value into that number. The parameter is cast to
 * string, so it must be string text of an integer.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class IntToBoolWithParameterConverter : MarkupExtension, IValueConverter
    {
        static IntToBoolWithParameterConverter _converter;

        public override object ProvideValue( System.IServiceProvider serviceProvider )
        {
            return _converter ?? ( _converter = new IntToBoolWithParameterConverter() );
        }

        public object Convert( object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture )
        {
            // False covers a null or non-int value and a missing parameter.
            bool retVal = false;

            if (value != null && value is int && parameter != null)
            {
                // With parameter "3", a value of 3 gives true and 2 gives false; text that is not
                // an integer makes Convert.ToInt32 throw a FormatException.
                retVal = (System.Convert.ToInt32((string)parameter) == (int)value);
            }

            return retVal;
        }

        public object ConvertBack( object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture )
        {
            // With no parameter there is no number to write back.
            if ( parameter == null )
            {
                return null;
            }
            // Writes the parameter's number back unless the incoming value is false, so a checked control
            // sets the source to its own value.
            if ( value is bool && !(bool)value )
            {
                return Binding.DoNothing;
            }
            // Reached for true and for any non-bool value, e.g. parameter "3" stores 3.
            return System.Convert.ToInt32( (string)parameter );
        }
    }
}
