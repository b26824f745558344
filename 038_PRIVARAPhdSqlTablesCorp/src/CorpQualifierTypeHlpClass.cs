/*
 * Pairs a four-member qualifier-type column enum, numbered 0 to 3, with a static class of five
 * label strings and five position slots. The slots are mutable statics that start at 0 and keep a
 * single value for the whole process.
 */
using System;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    internal enum CorpQualifierTypeColId
    {
        corpQualifierTypeId,
        displayLabel,
        label,
        doNotDelete
    }

    public static class CorpQualifierTypeConst
    {
        internal const String CorpQualifierTypeIdLbl = "CorpQualifierTypeId";
        internal const String DisplayLabelLbl = "DisplayLabel";
        internal const String LabelLbl = "Label";
        internal const String AbbrLbl = "Abbr";
        internal const String DoNotDeleteLbl = "DoNotDelete";
        internal static int CorpQualifierTypeIdPos;
        internal static int DisplayLabelPos;
        internal static int LabelPos;
        internal static int AbbrPos;
        internal static int DoNotDeletePos;
    }
}
