
namespace PRIVARA.GlobalEditor {
    public static class GlobalEditConst {
        public const string genInfoOpts = @"select clc.C_ListColumnsId [SysId], clc.Label, clc.FieldType [Src], clc.OptionHint, 0
         from metaData.Columns clc 
         where clc.C_ListColumnGroupsId = @inGrpId and clc.TitleColumn = 1";

        public const string standOptSelect = @"select fld.OptionFieldsId [SysId], fld.Label, fld.EditorTypeId [Src], fld.OptionHint 
        from GlbEdit.OptionFields fld
        where fld.EditorTypeId = @inGrpId";

        /// <summary>
        /// Ordinals into the rows of genInfoOpts and standOptSelect; they must follow the select
        /// list order above.
        /// </summary>
        public static int opt_SysId = 0;
        public static int opt_Label = 1;
        public static int opt_SourceId = 2;
        public static int opt_OptionHint = 3;
    }

    /// <summary>
    /// Placeholders in a step's SqlCode template (as in GeEvalFunctions' case-change template) and
    /// the physical column names of fields whose label differs from their column.
    /// </summary>
    public static class GeStringConst {
        public const string ActualColumn = "ActualColumn";
        public const string JoinTableName = "JoinTName";
        public const string CaseNameLabel = "Label";
        public const string TotalDepthLabel = "TotalDepth";
    }
}
