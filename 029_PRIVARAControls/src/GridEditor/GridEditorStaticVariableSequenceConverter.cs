/*
 * Formats and parses the Sequence value of a grid record, using the DataRecord passed as converter
 * parameter to tell whether the row is a multi-segment static variable row. Convert shows the
 * number for such rows and "N/A" otherwise; ConvertBack turns edited text into a number string for
 * those rows and returns the stored Sequence cell for other rows.
 */
namespace PRIVARA.Controls.GridEditor {
	using System;
	using System.Data;
	using System.Globalization;
	using System.Windows.Data;

	using Infragistics.Windows.DataPresenter;

	using ViewModels.GridEditor;

	/// <summary>
	/// give a sequence number if appropriate, "N/A" for non-segment rows
	/// </summary>
	[ValueConversion( typeof( string ), typeof( string ) )]
	public class GridEditorStaticVariableSequenceConverter : IValueConverter {

		#region Interface Implementations

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
			if (value == null || value == DBNull.Value) {
				return "N/A";
			}

			// Without a DataRecord parameter the row check is skipped and the value is formatted
			// as given.
			DataRecord dr = parameter as DataRecord;
			if(dr != null && dr.DataItem is DataRowView) {
				if(!DataGridHelper.IsMultiSegStaticVariableRow( ((DataRowView)dr.DataItem).Row )) {
					return "N/A";
				}
			}

			return GetNumberFromValue(value, true);
		}


		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
			//if this is being converted back as a multi-segment row, convert it to a number
			DataRecord dr = parameter as DataRecord;
			if(dr != null && dr.DataItem is DataRowView) {
				DataRowView drv = (DataRowView)dr.DataItem;
				if(DataGridHelper.IsMultiSegStaticVariableRow(drv.Row)) {
					return GetNumberFromValue(value, false);
				} else {
					return GridEditorDataHelper.Instance.GetCellData(drv, "Sequence");
				}
			}

			return value;
		}

		#endregion

		/// <summary>
		/// Accepts a string, int or double: doubles are truncated, so 3.9 gives "3", and unparsable
		/// input stays -1. For display, 0 or less shows "N/A", while ConvertBack returns "-1" or
		/// "0" as is.
		/// </summary>
		private string GetNumberFromValue(object data, bool forDisplay) {
			int num = -1;
			if(data is string) {
				int tempNum;
				if(Int32.TryParse((string)data, out tempNum)) {
					num = tempNum;
				}
			} else if(data is Int32) {
				num = (int)data;
			} else if(data is Double) { 
				num = (int)(double)data;
			}

			if (forDisplay && num <= 0) {
				return "N/A";
			}

			return num.ToString();
		}

	}
}
