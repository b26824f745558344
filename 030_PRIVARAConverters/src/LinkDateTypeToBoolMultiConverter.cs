/*
 * Drives a pair of toggles from two Link_DatesEnum values. Convert is true when both bound values
 * are the same enum value, and the result is inverted for the "ReverseLogic" parameter. Checking a
 * toggle writes Link_Hard to both sources, or Link_Start then Link_Hard for "ReverseLogic".
 */
using PRIVARA.Common;
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class LinkDateTypeToBoolMultiConverter : MarkupExtension, IMultiValueConverter
    {
        private static LinkDateTypeToBoolMultiConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new LinkDateTypeToBoolMultiConverter();
            }

            return _converter;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool convertedValue = false;

            // A null array, a non-enum entry or unequal values all give false before any
            // inversion.
            if (values != null && values[0] is Link_DatesEnum && values[1] is Link_DatesEnum && (Link_DatesEnum)values[1] == (Link_DatesEnum)values[0])
            {
                convertedValue = true;
            }

            if ((string)parameter == "ReverseLogic")
            {
                convertedValue = !convertedValue;
            }

            return convertedValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always gives two entries, since the binding expects one per source. A button being
            // unchecked writes nothing, so it cannot overwrite the date its checked partner wrote.
            if (Equals(value, false))
            {
                return new object[] { Binding.DoNothing, Binding.DoNothing };
            }

            // These writes round-trip. Hard/Hard makes Convert true for the plain toggle.
            // Start/Hard makes Convert false, which "ReverseLogic" turns back to true. Either way,
            // the toggle just checked stays checked.
            object[] convertedValue = new object[2];
            convertedValue[0] = Link_DatesEnum.Link_Hard;
            convertedValue[1] = Link_DatesEnum.Link_Hard;

            if ((string)parameter == "ReverseLogic")
            {
                convertedValue[0] = Link_DatesEnum.Link_Start;
            }

            return convertedValue;
        }
    }
}
