/*
 * Collects column-name strings for case product stream rows, product stream deck rows, model deck
 * rows and model deck segments; it holds names only, no ordinals. The nested regions only group
 * the text and have no effect on the constants.
 */
using System;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Constants used for case Production 
    /// </summary>
    static class ConstantsCaseProd
    {
        #region Labels

        #region CaseProductStreamListColId

        /// <summary>
        /// caseProductStreamId ("CaseProductStreamId") and psdCaseProductStreamId
        /// ("PsdCaseProductStreamId") are distinct names, as are corpProductId versus
        /// mdCorpProductId and modelDeckId versus segModelDeckId, which keeps same-stem columns
        /// apart.
        /// </summary>
        internal const string caseProductStreamId = "CaseProductStreamId";
        internal const string caseProductId = "CaseProductId";
        internal const string caseId = "CaseId";
        internal const string corpProductId = "CorpProductId";
        internal const string corpStreamId = "CorpStreamId";        
        internal const string netInterest = "NetInterest";
        internal const string affectEcl = "AffectEcl";
        internal const string eclInterest = "EclInterest";
        internal const string combinedMode = "CombinedMode";
        internal const string inputStream = "InputStream";
        internal const string InputInterest = "InputInterest";
        /// <summary>
        /// ProductLabel and ProductLabelLbl both hold "ProductLabel", so either names the same
        /// column.
        /// </summary>
        internal const string ProductLabel = "ProductLabel";
        internal const string StreamLabel = "StreamLabel";
        internal const string StreamAbbr = "StreamAbbr";
        ///int, 1 is a stream, 2 is a stream history, 3 is an emission stream
        internal const string StreamCategoryId = "StreamType";
        internal const string ProductType = "ProductType";
        internal const string IsEnergyLbl = "IsEnergy";
        internal const string CorpUnitLabelLbl = "Unit";

        #endregion

        #region ProdStreamDeck

        internal const string prodStreamDeckId = "ProdStreamDeckId";
        internal const string psdCaseProductStreamId = "PsdCaseProductStreamId";
        internal const string corpQualifierId = "CorpQualifierId";
        internal const string sequence = "Sequence";
        internal const string CorpDeckTypesId = "CorpDeckTypesId";
        /// <summary>
        /// CorpDeckLabelLbl and DeckTypeLabel share the value "DeckTypeLabel".
        /// </summary>
        internal const string CorpDeckLabelLbl = "DeckTypeLabel";

        #region ModelDeckList

        internal const string modelDeckId = "ModelDeckId";
        internal const string mdCorpProductId = "mdCorpProductId";
        internal const string action = "Action";
        internal const string capValue = "CapValue";
        internal const string isPublished = "isPublished";
        internal const string mdlabel = "MdLabel";
        internal const string startDate = "StartDate";
        internal const string DoNotApplyCap = "DoNotApplyCap";
        /// <summary>
        /// Search by the identifier as spelled here; its value is "CorpQualifierTypeId".
        /// </summary>
        internal const string corpQuailiferTypeId = "CorpQualifierTypeId";
        internal const string DeckTypeLabel = "DeckTypeLabel";

        #endregion

        #region ProductList

        internal const string ProductLabelLbl = "ProductLabel";
        
        #endregion

        #endregion

        #region ModelDeckSegment

        internal const string modelDeckSegmentId = "ModelDeckSegmentId";
        internal const string segModelDeckId = "SegModelDeckId";
        /// <summary>
        /// The value "segSequence" starts in lowercase, unlike "Sequence" above, so the two name
        /// different columns.
        /// </summary>
        internal const string segSequence = "segSequence";
        internal const string length = "Length";
        internal const string segmentValue = "SegmentValue";
        #endregion

        #endregion


    }
}
