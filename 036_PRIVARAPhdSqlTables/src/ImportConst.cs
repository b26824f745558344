/*
 * Holds label constants and writable static positions for import custom views, custom maps and
 * layouts. Each position starts at 0 until assigned.
 */
namespace PRIVARA.PhdSql.Tables
{
	/// <summary>Positions of the variables in the ImportConst</summary>
	public static class ImportConst
	{
		/// <summary>
		/// The custom view fields have labels only. There are no position fields for them here.
		/// </summary>
		internal const string CustomViewIdlbl = "CustomViewId";
		internal const string CustomViewLabelLbl = "CustomViewLabel";
		internal const string QueryStrLbl = "QueryStr";

		internal static int CustomMapIdPos;
		internal static int CustomMapLayoutIdPos;
		internal static int SequencePos;
		internal static int CustomMapLabelPos;
		internal static int SrcTablePos;
		internal static int SrcColumnPos;
		internal static int ActionItemIdPos;
		internal static int ReplacePos;
		internal static int DefaultValuePos;

		internal const string CustomMapIdLbl = "CustomMapId";
		internal const string CustomMapLayoutIdLbl = "CustomMapLayoutId";
		internal const string SequenceLbl = "Sequence";
		internal const string CustomMapLabelLbl = "CustomMapLabel";
		internal const string SrcTableLbl = "SrcTable";
		internal const string SrcColumnLbl = "SrcColumn";
		internal const string ActionItemIdLbl = "ActionItemId";
		internal const string ReplaceLbl = "Replace";
		internal const string DefaultValueLbl = "DefaultValue";

		/// <summary>
		/// Layout columns, each paired with a label below.
		/// </summary>
		internal static int LayoutIdPos;
		internal static int LayoutLabelPos;

		internal const string LayoutIdLbl = "LayoutId";
		internal const string LayoutLabelLbl = "LayoutLabel";
	}
}
