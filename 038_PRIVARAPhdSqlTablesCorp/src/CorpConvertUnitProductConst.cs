/*
 * Pairs a four-member convert-unit-product column enum, numbered 0 to 3, with a static class of
 * the four matching label strings and a position slot for each. The slots are mutable statics
 * initialised to 0 and shared by every user in the process.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using System;

    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;


    internal enum CorpConvertUnitProductColId
    {
        corpConvertUnitProductId, 
        convertUnitId, 
        productId, 
        convertFactor
    }

    public static class CorpConvertUnitProductConst
    {
        internal const String CorpConvertUnitProductIdLbl = "CorpConvertUnitProductId";
        internal const String ConvertUnitIdLbl = "ConvertUnitId";
        internal const String ProductIdLbl = "ProductId";
        internal const String ConvertFactorLbl = "ConvertFactor";
        internal static int CorpConvertUnitProductIdPos;
        internal static int ConvertUnitIdPos;
        internal static int ProductIdPos;
        internal static int ConvertFactorPos;
    }
}
