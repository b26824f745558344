/*
 * Turns a field chooser's entries into a three-state check value. It gives false when no field is
 * visible, true when all are, and null when only some are, which shows an indeterminate checkbox.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Infragistics.Windows.DataPresenter;
using System.Windows;

namespace PRIVARA.Converters.GridEditor
{
    public class FieldChooserFieldsToIsCheckedConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ReadOnlyObservableCollection<object> fields))
                return false;

            // Each item must be a FieldChooserEntry whose Field is a FieldItem, or the cast
            // throws. Example: with 3 of 5 fields visible, the result is null.
            int count = fields.Count(i => ((FieldItem)((FieldChooserEntry)i).Field).Visibility == Visibility.Visible);

            // An empty collection returns false here, before the all-visible check.
            if (count == 0)
                return false;

            if (count == fields.Count)
                return true;

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
