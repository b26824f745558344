/*
 * Decides whether a multi-item drag indicator is shown for a list of dragged filter items. The
 * parameter picks the test: "Group" shows it when any FilterGroupViewModel is in the list, "Field"
 * when any FilterFieldViewModel is, and any other or missing parameter when the list has more than
 * one item.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using PRIVARA.ViewModels.SortFilter.Editing;

namespace PRIVARA.Converters.SortFilter
{
    public class FilterFieldMultiDragVisibilityConverter : IValueConverter
    {
        public const string GroupParameter = "Group";
        public const string FieldParameter = "Field";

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
                if (p == GroupParameter)
                {
                    return list.OfType<FilterGroupViewModel>().Any() ? Visibility.Visible : Visibility.Collapsed;
                }

                if (p == FieldParameter)
                {
                    return list.OfType<FilterFieldViewModel>().Any() ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            // Fallback for null or unrecognized parameters: a single item gives Collapsed, while
            // two or more give Visible.
            return list.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
