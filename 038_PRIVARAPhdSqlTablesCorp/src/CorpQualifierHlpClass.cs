/*
 * Pairs a seven-member qualifier column enum, numbered 0 to 6, with a static class of five label
 * strings and five position slots covering the enum's first five columns in the same order. The
 * Pos fields are mutable statics that start at 0 and are shared across the process.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using System;

    using PRIVARA.Constants;

    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpQualifierColId
    {
        corpQualifierId, 
        label, 
        abbr, 
        doNotDelete, 
        notes, 
        qualTypeId, 
        scenarioId
    }

    public static class CorpQualifierConst
    {
        internal const String CorpQualifierIdLbl = "CorpQualifierId";
        internal const String LabelLbl = "Label";
        internal const String AbbrLbl = "Abbr";
        internal const String DoNotDeleteLbl = "DoNotDelete";
        internal const String NotesLbl = "Notes";
        internal static int CorpQualifierIdPos;
        internal static int LabelPos;
        internal static int AbbrPos;
        internal static int DoNotDeletePos;
        internal static int NotesPos;
    }
}
