/*
 * Describes a product-display table in three parts: a fifteen-member column enum numbered 0 to 14,
 * three event values for list additions, changes and deletions, and a static class of fifteen
 * label strings with a position slot for each. The label strings name the same columns in the same
 * order as the enum.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpProductDisplayColId
    {
        corpProductDisplayId,
        corpProductId,
        caseProjectionQualifierId,
        displayAttr,
        prodType,
        productColor,
        productLine,
        printColor,
        productSymbol,
        productPLine,
        histSym,
        projSym,
        projOverHist,
        corpStreamId,
        streamInterest
    }

    public enum CorpProductDisplayEvEnum
    {
        CorpProductDisplayListAdded,
        CorpProductDisplayListChanged,
        CorpProductDisplayListDeleted
    }

    /// <summary>
    /// Everything in this class is public; because the labels are public constants, other
    /// assemblies embed their values at compile time and must be rebuilt after a label changes.
    /// </summary>
    public static class CorpProductDisplayConst
    {
        public const string CorpProductDisplayIdLbl = "CorpProductDisplayId";
        public const string CorpProductIdLbl = "CorpProductId";
        public const string CaseProjectionQualifierIdLbl = "CaseProjectionQualifierId";
        public const string DisplayAttrLbl = "DisplayAttr";
        public const string ProdTypeLbl = "ProdType";
        public const string ProductColorLbl = "ProductColor";
        public const string ProductLineLbl = "ProductLine";
        public const string PrintColorLbl = "PrintColor";
        public const string ProductSymbolLbl = "ProductSymbol";
        public const string ProductPLineLbl = "ProductPLine";
        public const string HistSymLbl = "HistSym";
        public const string ProjSymLbl = "ProjSym";
        public const string ProjOverHistLbl = "ProjOverHist";
        public const string CorpStreamIdLbl = "CorpStreamId";
        public const string StreamInterestLbl = "StreamInterest";

        /// <summary>
        /// The position slots are public static fields, writable from any assembly. They start at 0
        /// and are shared by every reader in the process, so a value stored for one result set is
        /// seen by every later user.
        /// </summary>
        public static int CorpProductDisplayIdPos;
        public static int corpProductIdPos;
        public static int caseProjectionQualifierIdPos;
        public static int displayAttrPos;
        public static int prodTypePos;
        public static int productColorPos;
        public static int productLinePos;
        public static int printColorPos;
        public static int productSymbolPos;
        public static int productPLinePos;
        public static int histSymPos;
        public static int projSymPos;
        public static int projOverHistPos;
        public static int corpStreamIdPos;
        public static int streamInterestPos;
    }
}
