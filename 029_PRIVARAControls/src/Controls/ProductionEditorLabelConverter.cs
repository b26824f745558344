/*
 * Splits a bound string at the first occurrence of SeparatorString and returns the part before it
 * ("Product") or after it ("Units"), as the converter parameter asks; any input it cannot split,
 * or any other parameter, is passed back unchanged.
 */
namespace PRIVARA.Controls.Controls {
	using System;
	using System.Globalization;
	using System.Windows.Data;

	/// <summary>
	/// Convert the production editor string into its product or units, depending on the context.
	/// </summary>
	public class ProductionEditorLabelConverter : IValueConverter {
		/// <summary>
		/// While this is null or empty no split happens, so it must be set before Convert runs.
		/// </summary>
		public string SeparatorString { get; set; }

		#region Interface Implementations

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			string strParameter = parameter as string;
			if(String.IsNullOrEmpty(strParameter)) {
				return value;
			}
			string workingString = (value as string);
			if(String.IsNullOrEmpty(SeparatorString) || String.IsNullOrEmpty(workingString)) {
				return value;
			}
			// The ordinal search finds the first match: for "10 | bbl | d" with separator " | ",
			// index is 2, so Units yields Substring(5), "bbl | d".
			int index = workingString.IndexOf(SeparatorString, StringComparison.Ordinal);
			if(index < 0) {
				return value;
			}
			switch(strParameter) {
				case "Product":
					return workingString.Substring(0, index);
				case "Units":
					return workingString.Substring(index + SeparatorString.Length);
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}

		#endregion
	}
}
