/*
 * Shows a status box only when its group, looked up by using the parameter as a map label, exists
 * and is selected. A missing list, an empty label or an unmatched label all collapse the box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using PRIVARA.ViewModels.StatusBar;

namespace PRIVARA.Converters {
    /// <summary>
    /// Used to determine the visibility of a given status box based on its group's
    /// IsSelected property
    /// </summary>
    public class StatusBarGroupToVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var groups = value as List<StatusBarGroup>;
            // A null parameter throws a NullReferenceException here.
            var groupMapValue = parameter.ToString();

            if (groups == null || string.IsNullOrEmpty(groupMapValue)) {
                return Visibility.Collapsed;
            }

            var selectedGroups = groups.Where(g => g.MapLabel == groupMapValue);

            if (selectedGroups == null || selectedGroups.Count() == 0) {
                return Visibility.Collapsed;
            }

            // Only the first group with the label counts, so a selected duplicate later in the
            // list is ignored. For example, groups A (unselected) and A (selected) with parameter
            // "A" give Collapsed.
            return selectedGroups.First().IsSelected ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }
    }
}
