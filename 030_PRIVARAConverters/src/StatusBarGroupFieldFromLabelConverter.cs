/*
 * Picks, from a list of status bar group fields, the first whose FieldLabel equals the converter
 * parameter, and falls back to a new empty GroupField. It is not a markup extension, so XAML must
 * create it as an object, for example a resource.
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
    /// Converter used to obtain a status bar group field based on its field label
    /// </summary>
    public class StatusBarGroupFieldFromLabelConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var groupFields = value as List<GroupField>;
            // A null parameter throws here, because the emptiness check below only covers an empty
            // string.
            var fieldLabel = parameter.ToString();

            if (groupFields == null || string.IsNullOrEmpty(fieldLabel)) {
                return new GroupField();
            }

            var selectedGroupFields = groupFields.Where(f => f.FieldLabel == fieldLabel);

            // Count scans the filtered list once, and First scans it again.
            if (selectedGroupFields == null || selectedGroupFields.Count() == 0) {
                return new GroupField();
            }

            return selectedGroupFields.First();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }
    }
}
