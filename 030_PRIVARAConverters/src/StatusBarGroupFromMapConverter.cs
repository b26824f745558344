/*
 * Finds, in a list of status bar groups, the first whose MapLabel matches the parameter text. It
 * returns a new empty StatusBarGroup when the value is not a List of StatusBarGroup, when the
 * label is empty, or when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using PRIVARA.ViewModels.StatusBar;
using System.Windows;

namespace PRIVARA.Converters {
    /// <summary>
    /// Converter used to obtain a status bar field's group based on its map label
    /// </summary>
    public class StatusBarGroupFromMapConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var groups = value as List<StatusBarGroup>;
            // A null parameter throws here, before any fallback can apply.
            var groupMapValue = parameter.ToString();

            if (groups == null || string.IsNullOrEmpty(groupMapValue)) {
                return new StatusBarGroup();
            }

            var selectedGroups = groups.Where(g => g.MapLabel == groupMapValue);

            if (selectedGroups == null || selectedGroups.Count() == 0) {
                return new StatusBarGroup();
            }

            // When map labels repeat, the earliest matching group in the list wins.
            return selectedGroups.First();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }
    }
}
