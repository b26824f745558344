/*
 * Pairs a five-member convert-unit column enum, numbered 0 to 4, with a static class holding the
 * same five names, capitalised, as label strings plus a position slot for each. The labels are
 * compile-time constants; the Pos fields are process-wide statics starting at 0, so every reader
 * sees the last value written.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using System;

    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpConvertUnitColId
    {
        convertUnitId, 
        corpConvertBaseId, 
        toUnit, 
        convertFactor, 
        convertExpression
    }

    public static class CorpConvertUnitConst
    {
        internal const String ConvertUnitIdLbl = "ConvertUnitId";
        internal const String CorpConvertBaseIdLbl = "CorpConvertBaseId";
        internal const String ToUnitLbl = "ToUnit";
        internal const String ConvertFactorLbl = "ConvertFactor";
        internal const String ConvertExpressionLbl = "ConvertExpression";
        internal static int ConvertUnitIdPos;
        internal static int CorpConvertBaseIdPos;
        internal static int ToUnitPos;
        internal static int ConvertFactorPos;
        internal static int ConvertExpressionPos;
    }
}
