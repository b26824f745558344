/*
 * Maps the column names of the id-code options result set to their ordinal positions. The name
 * constants must match the column names the load returns. The position fields hold 0 until
 * IdCodeOptionClass.PrimeOrdinals fills them from the open reader. Because they are static, every
 * IdCodeOptionClass instance writes to and reads from the same positions.
 */
namespace PRIVARA.GlobalEditor.GridEditor {
    public static class IdCodeOptionConst {
        internal static int BaseQueryIdPos;
        internal static int GroupLabelPos;
        internal static int BaseColumnIdPos;
        internal static int SequencePos;
        internal static int DisplayLabelPos;
        internal static int EditStatusPos;
        internal static int EditControlTypePos;
        internal static int DecimalPlacesPos;
        internal static int ControlSourcePos;
        internal static int AllowUserEditPos;
        internal static int IdCodeIdPos;
        internal static int ColumnLabelPos;
        internal static int DataTypePos;
        internal static int MaxWidthPos;
        internal static int tableNamePos;
        internal static int tableAliasPos;

        internal const string BaseQueryIdLbl = "BaseQueryId";
        internal const string GroupLabelLbl = "GroupLabel";
        internal const string BaseColumnIdLbl = "BaseColumnId";
        internal const string SequenceLbl = "Sequence";
        internal const string DisplayLabelLbl = "DisplayLabel";
        internal const string EditStatusLbl = "EditStatus";
        internal const string EditControlTypeLbl = "EditControlType";
        internal const string DecimalPlacesLbl = "DecimalPlaces";
        internal const string ControlSourceLbl = "ControlSource";
        internal const string AllowUserEditLbl = "AllowUserEdit";
        internal const string IdCodeIdLbl = "IdCodeId";
        internal const string ColumnLabelLbl = "ColumnLabel";
        internal const string DataTypeLbl = "DataType";
        internal const string MaxWidthLbl = "MaxWidth";
        /// <summary>
        /// The last two names start with a lowercase letter, unlike the rest. They still have to
        /// match the result-set columns exactly as written here.
        /// </summary>
        internal const string tableNameLbl = "tableName";
        internal const string tableAliasLbl = "tableAlias";
    }
}
