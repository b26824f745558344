/*
 * Decides, for a multi-binding, whether the log-cycle control is enabled: the result is true only
 * when the first value is the Log axis type. As a markup extension it gives XAML one shared static
 * instance.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Graphics {
    public class AxisTypeToLogCycleEnabledConverter : MarkupExtension, IMultiValueConverter {

		public override object ProvideValue(System.IServiceProvider serviceProvider) {
			if (_converter == null) {
				_converter = new AxisTypeToLogCycleEnabledConverter();
			}
			return _converter;
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
			bool rt = false;

			if (values.Length >= 1 && values[0]!= null && values[0] is AxisTypeEnum && (AxisTypeEnum)values[0] == AxisTypeEnum.Log) {
				rt = true;
			}
			// A second value can only turn the result off: if it is missing or not a bool, a Log
			// axis still returns true, and a bool false returns false.
			if (rt && values.Length >= 2 && values[1] != null && values[1] is bool) {
				rt = (bool)values[1];
			}
			return rt;
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) {
			return null;
		}
		
		#region Private Variables
		private static AxisTypeToLogCycleEnabledConverter _converter;
		#endregion
	}
}
