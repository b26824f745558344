/*
 * Holds, for each stream column, a static ordinal slot and a constant column label, both prefixed
 * cs_. The ordinal fields are not assigned here, so they start at zero. Each label pairs with its
 * slot by name, for example cs_labelPos with cs_labelLbl.
 */
namespace PRIVARA.PhdSql.Tables.Corp {
    class CorpStreamOrds {
        #region fields

        /// <summary>
        /// These fields are static, so one assignment changes the value for every reader in the
        /// assembly.
        /// </summary>
        internal static int cs_streamIdPos;
        internal static int cs_labelPos;
        internal static int cs_abbrPos;
        internal static int cs_streamCategoryIdPos;
        internal static int cs_eclInterestPos;
        internal static int cs_netInterestPos;
        internal static int cs_inputStreamPos;
        internal static int cs_inputInterestPos;
        internal static int cs_doNotDeletePos;
        internal static int cs_typeLabelPos;
        internal static int cs_annualSumPos;

        #endregion

        #region Labels

        internal const string cs_streamIdLbl = "cs_streamId";
        internal const string cs_labelLbl = "cs_Label";
        internal const string cs_abbrLbl = "cs_abbr";
        internal const string cs_streamCategoryIdLbl = "cs_streamCategoryId";
        internal const string cs_eclInterestLbl = "cs_eclInterest";
        internal const string cs_netInterestLbl = "cs_netInterest";
        internal const string cs_inputStreamLbl = "cs_inputStream";
        internal const string cs_inputInterestLbl = "cs_inputInterest";
        internal const string cs_doNotDeleteLbl = "cs_doNotDelete";
        internal const string cs_typeLabelLbl = "cs_typeLabel";
        internal const string cs_annualSumLbl = "cs_annualSum";

        #endregion
    }

}
