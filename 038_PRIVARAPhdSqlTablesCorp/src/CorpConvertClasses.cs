/*
 * Declares three convert-list event values, numbered 0 to 2, and a static class of four convert
 * column label strings with one position slot each. The position slots are shared statics that
 * stay 0 until something assigns them.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using System;

    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;


    public enum CorpConvertEvEnum
    {
        CorpConvertListAdded, 
        CorpConvertListChanged, 
        CorpConvertListDeleted
    }

    public static class CorpConvertConst
    {
        internal const String CorpConvertIdLbl = "CorpConvertId";
        internal const String DisplayLabelLbl = "DisplayLabel";
        internal const String LabelLbl = "Label";
        internal const String DoNotDeleteLbl = "DoNotDelete";
        internal static int CorpConvertIdPos;
        internal static int DisplayLabelPos;
        internal static int LabelPos;
        internal static int DoNotDeletePos;
    }
}
