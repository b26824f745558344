using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Windows.Surface
{
    /// <summary>
    /// This will convert a value to the string and back using a collection passed in
    /// Be sure to pass a list of CustomListItem
    /// </summary>
    public class CustomItemListConverter : IValueConverter
	{
		/// <summary>
		/// Returns the single list item whose Value matches value's string form, or null if none.
		/// Two matches make SingleOrDefault throw, and a null value throws.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
		    string originalValue = value.ToString();
		    return parameter.As<List<CustomListItem>>().SingleOrDefault(x => x.Value.Equals(originalValue));
		}

		/// <summary>
		/// Reverses Convert by returning the selected item's Value string.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
            return value.As<CustomListItem>().Value;
        }
	}
}
