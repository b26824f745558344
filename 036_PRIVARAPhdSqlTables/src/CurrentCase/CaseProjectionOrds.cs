namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// From case projection qualifier to the qiSeparation and the cumSeparation
    /// </summary>
     public static class CaseProjectionOrds
    {
        #region positions
        /// <summary>
        /// position of case projection qualifier id
        /// </summary>
        public static int CaseProjectionQualifierIdPos;
        /// <summary>
        /// position of case case id
        /// </summary>
        public static int CaseCaseIdPos;
        /// <summary>
        /// position of corp qualifier id (functional flow)
        /// </summary>
        public static int CorpQualifierIdPos;     
        /// <summary>
        /// position of ProjectionHasPrecedence flag
        /// </summary>
        public static int ProjectionHasPrecedencePos ;
        /// <summary>
        /// position of RecompletionOffset flag
        /// </summary>
        public static int RecompletionOffsetPos;
        /// <summary>
        /// position of EclDate
        /// </summary>
        public static int EclDatePos ;       
        /// <summary>
        /// position of LookupCaseId
        /// </summary>        
        public static int lookupCaseIdPos;
        /// <summary>
        /// position of ModelPhaseConfigurationId
        /// </summary>
        public static int modelPhaseConfigIdPos;

        #endregion

        #region Labels
        /// <summary>
        /// name of column holding case projection qualifier id
        /// </summary>
        public const string CaseProjectionQualifierIdLbl = "CaseProjectionQualifierId";
        /// <summary>
        /// name of column holding case id
        /// </summary>
        public const string CaseCaseIdLbl = "CaseCaseId";
        /// <summary>
        /// name of column holding corp qualifier id field
        /// </summary>
        public const string  CorpQualifierIdLbl = "CorpQualifierId";
        /// <summary>
        /// name of column holding ProjectionHasPrecedence  field
        /// </summary>
       public const string ProjectionHasPrecedenceLbl = "ProjectionHasPrecedence";
        /// <summary>
        /// name of column holding RecompletionOffset field
        /// </summary>
       public const string RecompletionOffsetLbl = "RecompletionOffset";
        /// <summary>
        /// name of column holding EclDate field
        /// </summary>
       public const string EclDateLbl = "EclDate";
        /// <summary>
        /// name of the column holding lookup case id
        /// </summary>
       public const string lookupCaseIdLbl = "lookupCaseId";
        /// <summary>
        /// name of the column holding model phase configuration
        /// </summary>
       public const string modelPhaseConfigIdLbl = "ModelPhaseConfigurationId";
        #endregion



       #region positions
       /// <summary>
       /// position of cpp_CaseProjectionQualifierId
       /// </summary>
       public static int cpp_CaseProjectionQualifierIdPos;
       /// <summary>
       /// position of cpp_ProductId
       /// </summary>
       public static int cpp_ProductIdPos;
       /// <summary>
       /// position of mpcp_CaseBasisId
       /// </summary>
       public static int mpcp_CaseBasisIdPos;
       /// <summary>
       /// position of cpp_LockMajorEUR
       /// </summary>
       public static int cpp_LockMajorEURPos ;
       /// <summary>
       /// position of mpcp_ProjectionBasis
       /// </summary>       
       public static int mpcp_ProjectionBasisPos;
       /// <summary>
       /// position of mpcp_HistoryBasis
       /// </summary>
       public static int mpcp_HistoryBasisPos;
       /// <summary>
       /// position of cpp_CaseProductProjectionId
       /// </summary>
       public static int cpp_CaseProductProjectionIdPos;
       /// <summary>
       /// position of cpp_StartDateOffset
       /// </summary>
       public static int cpp_StartDateOffsetPos;
       /// <summary>
       /// position of cpp_QiOffset
       /// </summary>
       public static int cpp_QiOffsetPos;
       /// <summary>
       /// position of cpp_BeginCum
       /// </summary>
       public static int cpp_BeginCumOffsetPos;
       /// <summary>
       /// position of mm_ModelProjectionId
       /// </summary>
       public static int mm_ModelProjectionIdPos;
       #endregion

       #region Labels
       /// <summary>
       /// cpp_CaseProjectionQualifierIdLbl
       /// </summary>
       public const string cpp_CaseProjectionQualifierIdLbl = "cpp_CaseProjectionQualifierId";
       /// <summary>
       /// cpp_ProductId
       /// </summary>
       public const string cpp_ProductIdLbl = "cpp_ProductId";
       /// <summary>
       /// cpp_LockMajorEUR
       /// </summary>
       public const string cpp_LockMajorEURLbl = "cpp_LockMajorEUR";
       /// <summary>
       /// mpcp_ProjectionBasis
       /// </summary>
       public const string mpcp_ProjectionBasisLbl = "mpcp_ProjectionBasis";
       /// <summary>
       /// mpcp_HistoryBasis
       /// </summary>
       public const string mpcp_HistoryBasisLbl = "mpcp_HistoryBasis";
       /// <summary>
       /// cpp_CaseProductProjectionId
       /// </summary>
       public const string cpp_CaseProductProjectionIdLbl = "cpp_CaseProductProjectionId";
       /// <summary>
       /// string cpp_StartDateOffset
       /// </summary>
       public const string cpp_StartDateOffsetLbl = "cpp_StartDateOffset";
       /// <summary>
       /// string cpp_QiOffset
       /// </summary>
       public const string cpp_QiOffsetLbl = "cpp_QiOffset";
       /// <summary>
       /// string cpp_BeginCumOffset
       /// </summary>
       public const string cpp_BeginCumOffsetLbl = "cpp_BeginCumOffset";
       /// <summary>
       /// string mm_ModelProjectionId
       /// </summary>
       public const string mm_ModelProjectionIdLbl = "mm_ModelProjectionId";
       #endregion



    }
}
