/*
 * Decides whether the add-bookmark or remove-bookmark menu entry is shown for a collection of
 * selected DataRows, going by their BookMark column. The int parameter says which entry is asked
 * about. If the value is not such a collection or the parameter is not an int, the entry stays
 * visible.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace PRIVARA.Converters.CaseList
{
    public class BookmarkVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public const int AddParameter = 0;
        public const int RemoveParameter = 1;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ObservableCollection<DataRow> dataRows))
                return Visibility.Visible;

            if (!(parameter is int menuType))
                return Visibility.Visible;

            // This flag becomes true if any row has BookMark false. Each row needs a non-null bool
            // there, or the cast throws. For rows {true, false}, Add is Visible and Remove is
            // Collapsed. An empty collection leaves the flag false, so Add is Collapsed and Remove
            // is Visible.
            var addValue = false;

            foreach (var dataRow in dataRows)
            {
                if (!(bool)dataRow["BookMark"])
                {
                    addValue = true;
                }
            }

            if ((menuType == AddParameter && addValue) || (menuType == RemoveParameter && !addValue))
            {
                return Visibility.Visible;
            }

            if ((menuType == AddParameter && !addValue) || (menuType == RemoveParameter && addValue))
            {
                return Visibility.Collapsed;
            }

            // Only reached for menu types other than 0 or 1.
            return Visibility.Visible;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    
    }
}
