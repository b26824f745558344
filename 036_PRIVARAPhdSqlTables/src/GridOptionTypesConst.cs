using System;

namespace PRIVARA.PhdSql.Tables
{
	// ========================================================================
	//      positions for the Grid Option Types Object
	// ========================================================================
	/// <summary>Const holding the dataset positions of objects of type 'RptBaseQueriesProds '</summary>
	public static class GridOptionTypesConst
	{
		/// <summary>
		/// Positions start at 0 until assigned and are shared by every reader of this data set.
		/// </summary>
		internal static int BaseQueryIdPos;
		internal static int BaseColumnIdPos;
		internal static int BaseTableIdPos; // This corresponds to a table id, to associate the column with the table.
		internal static int bc_SequencePos;
		internal static int bc_LabelPos;
		internal static int bc_DisplayLabelPos;
		internal static int bc_DataTypePos;
		internal static int bc_editStatusPos;
		internal static int bt_LabelPos;
		internal static int bt_AliasPos;
		internal static int bc_ControlSourcePos;

		internal const string BaseQueryIdLbl = "BaseQueryId";
		internal const string BaseColumnIdLbl = "BaseColumnId";
		internal const string BaseTableIdLbl = "BaseTableId"; //used by row
		internal const string bc_SequenceLbl = "bc_Sequence";
		internal const string bc_LabelLbl = "bc_Label"; // Label carried over from BaseQueriesColumns
		internal const string bc_DisplayLabelLbl = "bc_DisplayLabel"; // display label is the column header name in the Grid Option Manager
		internal const string bc_DataTypeLbl = "bc_DataType";
		internal const string bc_editStatusLbl="bc_editStatus";
		internal const string bt_LabelLbl = "bt_Label";
		internal const string bt_AliasLbl = "bt_Alias";
		/// <summary>
		/// The label text is "ControlSource", without the bc_ prefix that its position field
		/// carries.
		/// </summary>
		internal const string ControlSourceLbl = "ControlSource";
	}
}
