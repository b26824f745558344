namespace PRIVARA.Controls.GridEditor {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Linq;
	using System.Windows.Data;

	using ViewModels.GridEditor;
	
	/// <summary>
	/// Convert a <see cref="DataRowView"/> into a bool, by checking the value in the "Reversion Type" column
	/// </summary>
	[ValueConversion(typeof(DataRowView), typeof(bool))]
	public class GridEditorReversionConverter : IValueConverter {

		#region Interface Implementations


		/// <summary>
		/// Converts the given value to look for the "Reversion Type" column data
		/// </summary>
		/// <param name="value">the row of data to check the "Reversion Type" column for</param>
		/// <param name="targetType">type basis of conversion; should be boolean</param>
		/// <param name="parameter"> One or more values to be tested against the reversiontype value for this record.</param>
		/// <param name="culture">default culture the converter should use during execution</param>
		/// <returns>true if data the "reversion type" column data is toggled, false otherwise</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (value == null || value == DBNull.Value) {
				return false;
			}
			bool result = false;
			// Rows that are not a DataRowView reach the helper as null.
			object reversionTypeData = GridEditorDataHelper.Instance.GetCellData(value as DataRowView, "Reversion Type");
			if (reversionTypeData != null && 
				reversionTypeData != DBNull.Value && 
				reversionTypeData is string) {
				// The parameter may be a single string or a List<string>; any other type leaves
				// the list null and the result false.
				List<string> allowableData = null;
				if(parameter is string) {
					allowableData = new List<string>() {(string)parameter};
				}
				else if(parameter is List<string>) { 
					allowableData = (List<string>)parameter;
				}
				// An empty allowable list never matches, so the cell is reported as not toggled.
				if(allowableData == null || !allowableData.Any()) {
					return false;
				}
				string dataString = (string)reversionTypeData;
				// Matching ignores case, so "eoy" and "EOY" both match a parameter of "EOY".
				result = allowableData.Any(r => r.Equals(dataString, StringComparison.InvariantCultureIgnoreCase));
			}

			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}

		#endregion

	}
}
