/*
 * Decides whether a multi-item drag indicator is shown for a list of dragged sort items.
 * "Attribute" as parameter shows it when the list holds any SortAttributeViewModel, "SubTotal"
 * when it holds any SortSubTotalViewModel, and any other or missing parameter when the list holds
 * more than one item of any kind.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using PRIVARA.ViewModels.SortFilter.Editing;

namespace PRIVARA.Converters.SortFilter
{
    public class SortMultiDragVisibilityConverter : IValueConverter
    {
        public const string AttributeParameter = "Attribute";
        public const string SubTotalParameter = "SubTotal";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is IList))
            {
                return 0;
            }

            var list = value as IList;

            var p = parameter as string;
            if (p != null)
            {
                if (p == AttributeParameter)
                {
                    return list.OfType<SortAttributeViewModel>().Any() ? Visibility.Visible : Visibility.Collapsed;
                }

                if (p == SubTotalParameter)
                {
                    return list.OfType<SortSubTotalViewModel>().Any() ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            // Parameter matching is exact and case-sensitive, so "subtotal" falls through to this
            // count test.
            return list.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
