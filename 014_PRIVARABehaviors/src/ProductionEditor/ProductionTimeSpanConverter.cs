using Infragistics.Windows.DataPresenter;
using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.GridEditor;

namespace PRIVARA.Behaviors.ProductionEditor;

[ValueConversion(typeof(TimeSpan), typeof(string))]
public class ProductionTimeSpanConverter : IValueConverter
{
	/// <summary>
	///  Converts from the data type into a formatted string
	/// </summary>
	/// <param name="value"></param>
	/// <param name="targetType"></param>
	/// <param name="parameter"></param>
	/// <param name="culture"></param>
	/// <returns></returns>
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Only the hour, minute and second parts are shown, so days drop out: 1 day 2 hours shows
		// as 02:00:00. A non-TimeSpan value shows 00:00:00 with a fixed colon.
		if (value is TimeSpan timeSpan)
			return $"{timeSpan.Hours:00}{DateTimeFormatInfo.CurrentInfo.TimeSeparator}{timeSpan.Minutes:00}{DateTimeFormatInfo.CurrentInfo.TimeSeparator}{timeSpan.Seconds:00}";
		return "00:00:00";
	}

	/// <summary>
	///  Converts from a string back to the data type
	/// </summary>
	/// <param name="value"></param>
	/// <param name="targetType"></param>
	/// <param name="parameter"></param>
	/// <param name="culture"></param>
	/// <returns></returns>
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// We'll be passed the record to update so we can determine the productionInterval type
		if (value is string text)
		{
			// A bare integer is read as hours here because TimeSpan.TryParse would read "5" as
			// five days. For example, "5" becomes 05:00:00, while "24" is rejected.
			if (int.TryParse(text, out var hours))
			{
				TimeSpan result = new TimeSpan(hours, 0, 0);
				if (result.TotalHours < 24) return result;
			}
			else
			{
				// Other text such as "1:30" goes through TimeSpan.TryParse, and results of a day
				// or more are rejected.
				if (TimeSpan.TryParse(text, out var result) && result.TotalHours < 24) return result;
			}
		}

		//---------- Set to actual value in the cell, set value has not been called at this point to update the value
		if (parameter is DataRecord record && record.DataItem is DataRowView dataItem)
		{
			// On any rejection, the cell's current "Time" value from the record passed as
			// parameter is kept. Failing that, the result is zero.
			var time = GridEditorDataHelper.Instance.GetCellData(dataItem, "Time");
			if (time is TimeSpan time1) return time1;
		}
		return new TimeSpan();
	}
}
