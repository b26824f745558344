/*
 * Gives the record at index 0 the fixed label "PRE  " and any other value the current-culture mask
 * for the parameter, with "mm/" turned into "MM/". ConvertBack throws.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Windows.Data;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.ProductionEditor;

public class ProductionMonthlyRowConverter : IValueConverter
{
	#region IValueConverter Members

	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		if (value is Record record && record.Index == 0) return "PRE  ";
		return PHDWinWPFHelper.GetCurrentCultureMask(parameter as string).Replace("mm/", "MM/");
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotSupportedException();
	}

	#endregion
}
