/*
 * Copies the current row of an open reader into CorpLinkDateStruc values. PrimeOrdinals looks up
 * each column's position by name once and stores it in static fields. Either fillWorkStruct
 * overload then reads the row by those positions, with no name lookups per row. PrimeOrdinals must
 * run after the reader is opened and before any fill call. The positions are static, so every
 * instance shares them, and a later prime against a different result set replaces them for all
 * callers.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.GraphPrint
{
    /// <summary>
    /// Summary description for clsCaseLinkDates.
    /// </summary>
    internal class CaseLinkDates  
    {
        #region Declarations

        #region ordinals

        /// <summary>
        /// Column positions cached by PrimeOrdinals; they stay 0 until it runs, so a fill call made
        /// before priming reads column 0 for every field.
        /// </summary>
        internal static int cld_LinkDateIdPos;
        internal static int cld_CaseCaseIdPos;
        internal static int LinkDatePos;
        internal static int LinkTypePos;
        internal static int OffsetPos;
        internal static int ProductIdPos;
        internal static int LinkSegmentPos;
        internal static int CumValPos;

        /// <summary>
        /// Column names as they must appear in the result set; each position field above is looked
        /// up through the label of the same name.
        /// </summary>
        internal const string cld_LinkDateIdLbl     = "cld_LinkDateId";
        internal const string cld_CaseCaseIdLbl     = "cld_CaseCaseId";
        internal const string LinkDateLbl           = "cld_LinkDate";
        internal const string LinkTypeLbl           = "cld_LinkType";
        internal const string OffsetLbl             = "cld_Offset";
        internal const string ProductIdLbl          = "cld_ProductId";
        internal const string LinkSegmentLbl        = "cld_LinkSegment";
        internal const string CumValLbl             = "cld_CumVal";

        #endregion

        #endregion

        #region Constructor

        internal CaseLinkDates()
        {
        }

        #endregion

        #region Readers and Writers

        /// <summary>
        /// Resolves each label to its ordinal in the reader's current result set. Call it once per
        /// result set, because positions can differ between queries.
        /// </summary>
        internal void PrimeOrdinals(IPhdAdo ado)
        {
            cld_LinkDateIdPos = ado.GetOrdinal(cld_LinkDateIdLbl);
            LinkDatePos = ado.GetOrdinal(LinkDateLbl);
            LinkTypePos = ado.GetOrdinal(LinkTypeLbl);
            LinkSegmentPos = ado.GetOrdinal(LinkSegmentLbl);
            CumValPos = ado.GetOrdinal(CumValLbl);


            cld_CaseCaseIdPos = ado.GetOrdinal(cld_CaseCaseIdLbl);
            ProductIdPos = ado.GetOrdinal(ProductIdLbl);

            OffsetPos = ado.GetOrdinal(OffsetLbl);
        }
 
        /// <summary>
        /// Fills the caller's variable in place. Passing it by ref means the values land in the
        /// caller's own copy even if CorpLinkDateStruc is a value type.
        /// </summary>
        internal void fillWorkStruct( ref CorpLinkDateStruc workStruct ,IPhdAdo ado)
        {
            workStruct.LinkDateId = ado.GetInt32(cld_LinkDateIdPos);
            workStruct.CaseCaseId = ado.GetInt32(cld_CaseCaseIdPos);
            workStruct.LinkDate = ado.GetDateTime(LinkDatePos);
            // An enum cast does not check its range, so any stored integer becomes a
            // Link_DatesEnum value, named or not.
            workStruct.LinkType = (Link_DatesEnum)ado.GetInt32(LinkTypePos);
            workStruct.LinkSegment = ado.GetInt32(LinkSegmentPos);
            workStruct.CumVal = ado.GetDouble(CumValPos);

            workStruct.CaseCaseId = ado.GetInt32(cld_CaseCaseIdPos);
            workStruct.ProductId = ado.GetInt32(ProductIdPos);
            workStruct.Offset = ado.GetInt32(OffsetPos);        
        }

        /// <summary>
        /// Same mapping as the ref overload, but it builds and returns a new CorpLinkDateStruc, for
        /// callers that do not already hold one.
        /// </summary>
        internal  CorpLinkDateStruc fillWorkStruct(IPhdAdo ado)
        {
            var workStruct = new CorpLinkDateStruc();
            workStruct.LinkDateId = ado.GetInt32(cld_LinkDateIdPos);
            workStruct.CaseCaseId = ado.GetInt32(cld_CaseCaseIdPos);
            workStruct.LinkDate = ado.GetDateTime(LinkDatePos);
            workStruct.LinkType = (Link_DatesEnum)ado.GetInt32(LinkTypePos);
            workStruct.LinkSegment = ado.GetInt32(LinkSegmentPos);
            workStruct.CumVal = ado.GetDouble(CumValPos);

            workStruct.CaseCaseId = ado.GetInt32(cld_CaseCaseIdPos);
            workStruct.ProductId = ado.GetInt32(ProductIdPos);
            workStruct.Offset = ado.GetInt32(OffsetPos);
            
            return workStruct;
        }

        #endregion
    }
}
