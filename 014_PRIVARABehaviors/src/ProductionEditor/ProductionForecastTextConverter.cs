/*
 * Formats a double as its absolute value with DecimalPlaces decimals (3 by default) under the
 * current culture, so -1234.5 becomes "1,234.500" in en-US. Any other value gives an empty string,
 * and ConvertBack returns its input unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIVARA.Behaviors.ProductionEditor
{
	public class ProductionForecastTextConverter : IValueConverter
	{
		public ProductionForecastTextConverter()
		{
			DecimalPlaces = 3;
		}
		public int DecimalPlaces { get; set; }

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is double)
			{
				double temp = (double)value;
				if (temp < 0)
					temp = -temp;
				return temp.ToString(string.Format("N{0}", DecimalPlaces));
			}
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
		#endregion
	}
}
