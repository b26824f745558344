/*
 * Column names and ordinal slots for reading grid option types and their sub-options, plus event
 * codes for changes to that list. The Pos fields are not set anywhere here, so they hold 0 until
 * something assigns them.
 */
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

using PRIVARA.GlobalEditor;

namespace PRIVARA.GridEditor {
    public static class GridOptionTypesConst {
        internal static int OptionIdPos;
        internal static int LabelPos;
        internal static int QueryIdPos;
        internal static int DescriptionPos;
        internal static int SubOptionIdPos;
        internal static int SubLabelPos;
        internal static int SubDescriptionPos;
        internal static int ShowIdCodesPos;

        internal const string OptionIdLbl = "OptionId";
        internal const string LabelLbl = "Label";
        internal const string QueryIdlLbl = "QueryId";
        internal const string DescriptionLbl = "Description";
        internal const string SubOptionIdLbl = "SubOptionId";
        internal const string SubLabelLbl = "SubLabel";
        internal const string SubDescriptionLbl = "SubDescription";
        internal const string ShowIdCodesLbl = "ShowIdCodes";
    }
    public enum GridOptionTypesEvEnum {
        GridOptionTypesListAdded = 0,
        GridOptionTypesListChanged = 1,
        GridOptionTypesListDeleted = 2
    }
    /// <summary>
    /// Column indices for an option grid, in the order the columns appear.
    /// </summary>
    enum GridOptionTypesColId {
        optionId = 0,
        label = 1,
        description = 2,
        SubOptionsList = 3
    }
    /// <summary>
    /// The sub-option grid puts subOptionId first and the parent optionId second, so each shared
    /// column sits one index later than in GridOptionTypesColId.
    /// </summary>
    enum GridSubOptionTypesColId {
        subOptionId = 0,
        optionId = 1,
        label = 2,
        description = 3,
        SubOptionsList = 4
    }
}
