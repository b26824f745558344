/*
 * Picks which of two sum icons a case-list row shows, from its IsSum and HasSubTotals columns and
 * a numeric converter parameter. Parameter 0 asks about sums that have subtotals, and 1 asks about
 * sums that have none.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIVARA.Converters.CaseList
{
    public class SumIconVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public const int SumAndSubTotalParameter = 0;
        public const int SumParameter = 1;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If the parameter does not parse as an int, the bound value is returned unchanged.
            if (!int.TryParse(parameter.ToString(), out int parameterValue))
                return value;

            // Detached rows are passed through without reading their columns.
            if (!(value is DataRowView dataRowView) || dataRowView.Row.RowState == DataRowState.Detached)
                return value;

            object isSumObject = dataRowView.Row["IsSum"];

            bool isSum = false;

            // Non-bool cell values, such as DBNull, count as false.
            if (isSumObject is bool)
            {
                isSum = (bool)isSumObject;
            }

            object hasSubTotalsObject = dataRowView.Row["HasSubTotals"];

            bool hasSubTotals = false;

            if (hasSubTotalsObject is bool)
            {
                hasSubTotals = (bool)hasSubTotalsObject;
            }

            // Example: with IsSum true and HasSubTotals false, parameter 0 gives Hidden and
            // parameter 1 gives Visible.
            switch (parameterValue)
            {
                case SumAndSubTotalParameter:
                    return isSum && hasSubTotals ? Visibility.Visible : Visibility.Hidden;
                case SumParameter:
                    return isSum && !hasSubTotals ? Visibility.Visible : Visibility.Hidden;
            }

            // Any other parameter number gives Collapsed rather than Hidden.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
