/*
 * Maps yes/no text to a bool and back. With IsNumeric set, "1" also reads as true, and the values
 * written back are "1"/"0" instead of "YES"/"NO". Any text other than "YES" in any case, or "1"
 * when numeric, reads as false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Converters
{
    public class StringToBooleanConverter : IValueConverter
    {
        public bool IsNumeric { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = value.ToString();
            return (source.EqualsIgnoringCase("YES") || (IsNumeric  &&  source == "1"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The target value must be a bool, and a round trip normalizes the text, so a source
            // of "yes" is written back as "YES".
            var val = (bool)value;

            if (IsNumeric)
            {
                if (!val)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            else
            {
                if (!val)
                {
                    return "NO";
                }
                else
                {
                    return "YES";
                }
            }
        }
    }
}
