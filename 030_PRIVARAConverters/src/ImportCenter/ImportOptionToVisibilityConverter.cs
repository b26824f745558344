/*
 * Shows an element only when the import option named by the converter parameter is in the
 * dictionary and mapped to true. Every other case returns Hidden, so the element keeps its layout
 * space.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using PRIVARA.Common;

#endregion

namespace PRIVARA.Converters.ImportCenter
{
    public class ImportOptionToVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Dictionary<ImportOptionEnum, bool> importOptions))
                return Visibility.Hidden;

            string parameterStr = parameter.ToString();
            if (string.IsNullOrEmpty(parameterStr))
                return Visibility.Hidden;

            // The TryParse result is ignored. On failure, the option stays
            // default(ImportOptionEnum), and the lookup below goes on with that value.
            Enum.TryParse(parameterStr, out ImportOptionEnum option);
            if (!importOptions.ContainsKey(option))
                return Visibility.Hidden;

            // The key is known to exist here, so First finds that entry.
            return importOptions.First(o => o.Key == option).Value ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
