namespace PRIVARA.Controls.GridEditor {
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using System.Data;

	using GridEditor;
	using Utilities;
	using ViewModels.GridEditor;

	/// <summary>
	/// Supplies an edit mask for a linked date cell; the converter parameter is the mask used when
	/// the row's "Type" is not "Date".
	/// </summary>
	class GridEditorLinkedDateMaskConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {

			string defaultValue = parameter as string;
			DataRowView editedRow = value as DataRowView;
			if (editedRow == null) {
				return defaultValue;
			}

			int index = DataGridHelper.GetColumnIndex(editedRow.Row.Table, "Type");
			// Index 0 is treated as not found too, so a "Type" column in the first position also
			// falls back to the parameter.
			if (index <= 0) {
				//if unable to find the index for a column that should exist, return No ReversionType
				//	means that there is no need to check this column, assume that it is not EndOfYear
				return defaultValue;
			}

			string data = editedRow.Row[index] as string;
			if (data == null) {
				//this should still be considered a 'No' for reversion type
				return defaultValue;
			}

			if (data == "Date") {
				// The culture format has "MM" lowered to "mm" before being returned as the mask.
				string replacedFormat = PHDWinWPFHelper.GetCurrentCultureFormat("M/d/yyyy").Replace("MM", "mm");
				return replacedFormat;
			}

			// Unlike the early exits, this path turns a missing parameter into an empty string
			// rather than null.
			return defaultValue ?? "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}

	}
}
