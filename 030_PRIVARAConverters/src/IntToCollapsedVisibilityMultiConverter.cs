/*
 * Shows an element when the first bound value is an int whose trimmed text equals that of any
 * later bound value, and collapses it otherwise. "ReverseLogic" as the parameter swaps the two
 * outcomes. ProvideValue shares one instance across all XAML uses.
 */
using PRIVARA.Common;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Converters
{
    public class IntToCollapsedVisibilityMultiConverter : MarkupExtension, IMultiValueConverter
    {
        private static IntToCollapsedVisibilityMultiConverter _converter;

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new IntToCollapsedVisibilityMultiConverter();
            }

            return _converter;
        }

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var visibility_ = Visibility.Collapsed;
            // Collapsed stays for a null array, a non-int first value or no match, and null later
            // values never match; e.g. {2, 1, "2"} gives Visible and {2, 1, 5} gives Collapsed.
            if (values != null && values[0] is int)
            {
                for (int i = 1; i < System.Linq.Enumerable.Count(values); i++)
                {
                    if (values[i] != null && values[0].ToString().Trim() == values[i].ToString().Trim())
                    {
                        visibility_ = Visibility.Visible;
                        break;
                    }
                }
            }

            if ((string)parameter == "ReverseLogic")
            {
                // Collapsed and Visible are the only states produced here, so the swap covers
                // every case and Hidden never appears.
                visibility_ = visibility_ == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }

            return visibility_;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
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
