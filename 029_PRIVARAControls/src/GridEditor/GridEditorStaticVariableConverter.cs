/*
 * Decides whether the grid cell for the column named by the converter parameter may be edited. A
 * null value, a missing column name, an empty or DBNull cell, an "N/A" or "ECL" cell, or a
 * Sequence cell on a row that is not a multi-segment static variable row gives false; anything
 * else gives true.
 */
namespace PRIVARA.Controls.GridEditor {
	using System;
	using System.Data;
	using System.Globalization;
	using System.Windows.Data;

	using PRIVARA.ViewModels.GridEditor;

	[ValueConversion(typeof(DataRowView), typeof(bool))]
	public class GridEditorStaticVariableConverter : IValueConverter {

		#region Interface Implementations

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (value == null) {
				return false;
			}

			string editedColumnName = parameter as string;
			if (String.IsNullOrEmpty(editedColumnName)) {
				return false;
			}

			// Values that are not a DataRowView skip every check and fall through to true.
			if (value is DataRowView) {
				DataRowView dataRowView = (DataRowView)value;

				if (editedColumnName == "Sequence") {
					if (!DataGridHelper.IsMultiSegStaticVariableRow(dataRowView.Row)) {
						return false;
					}
				}

				object cellData = GridEditorDataHelper.Instance.GetCellData(dataRowView, editedColumnName);
				if (cellData == null || cellData == DBNull.Value) {
					return false;
				}

				DataGridHelper.GetRowData<string>(dataRowView.Row, editedColumnName);
				if (cellData is string) {
					string strData = (string)cellData;
					// The comparison ignores case, so "n/a" or "Ecl" also blocks editing.
					if (strData.Equals("N/A", StringComparison.OrdinalIgnoreCase)
						|| strData.Equals("ECL", StringComparison.OrdinalIgnoreCase)) {
						//we don't want to allow edits for these columns
						return false;
					}
				}
			}

			return true;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}

		#endregion

	}
}
