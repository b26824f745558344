/*
 * Pairs a six-member convert-base column enum, numbered 0 to 5, with a static class holding the
 * same six names as label strings, in the same order, plus a position slot for each. The labels
 * are internal constants compiled into each use within the assembly, while the Pos fields are
 * mutable statics that start at 0 and are shared across the process.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using System;

    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpConvertBaseColId
    {
        corpConvertBaseId, 
        corpConvertId, 
        fromUnit, 
        displayLabel, 
        label, 
        doNotDelete
    }

    public static class CorpConvertBaseConst
    {
        internal const String CorpConvertBaseIdLbl = "CorpConvertBaseId";
        internal const String CorpConvertIdLbl = "CorpConvertId";
        internal const String FromUnitLbl = "FromUnit";
        internal const String DisplayLabelLbl = "DisplayLabel";
        internal const String LabelLbl = "Label";
        internal const String DoNotDeleteLbl = "DoNotDelete";
        internal static int CorpConvertBaseIdPos;
        internal static int CorpConvertIdPos;
        internal static int FromUnitPos;
        internal static int DisplayLabelPos;
        internal static int LabelPos;
        internal static int DoNotDeletePos;
    }
}
