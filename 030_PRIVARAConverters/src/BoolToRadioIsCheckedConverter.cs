/*
 * Converts a boolean in both directions against a boolean parameter: a true parameter passes the
 * value through and a false one inverts it, so a pair of radio buttons can bind to one flag. It is
 * not a markup extension, so it is used as a resource instance.
 */
using System;
using System.Windows.Data;

namespace PRIVARA.Converters
{
    public class BoolToRadioIsCheckedConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool retVal = false;
            // Non-bool values, including null, give false without reading the parameter.
            if (value is bool)
            {
                retVal = System.Convert.ToBoolean(value);
                // A null parameter counts as false and inverts; "True" or "False" parse, and other
                // text throws.
                if (!System.Convert.ToBoolean(parameter))
                {
                    retVal = !retVal;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same rule as Convert, since inverting twice restores the flag; e.g. parameter "False"
        /// with checked true writes back false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool retVal = false;
            if (value is bool)
            {
                retVal = System.Convert.ToBoolean(value);
                if (!System.Convert.ToBoolean(parameter))
                {
                    retVal = !retVal;
                }
            }
            return retVal;
        }
    }
}
