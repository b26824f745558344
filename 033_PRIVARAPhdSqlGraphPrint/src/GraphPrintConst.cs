/*
 * Holds a set of static integers, each named as a position, plus one constant text value. The
 * integers are plain static fields rather than readonly, so they are state shared by the whole
 * process. Any code that assigns one changes the value every later reader sees, and nothing here
 * orders or guards those writes. Only the rt_ and ag_ fields get starting values; every other
 * integer starts at zero, so it reads as position 0 until it is assigned.
 */
namespace PRIVARA.PhdSql.GraphPrint
{
    public static class GraphPrintConst
    {
        /// <summary>
        /// These two are fixed at 0 and 1. Other fields that are never assigned also read as 0, so
        /// rt_caseIdPos can share a value with them.
        /// </summary>
        public static int rt_caseIdPos = 0;
        public static int rt_graphIdPos = 1;

        /// <summary>
        /// Every field from here through pds_ProductValuePos has no initializer and so holds 0 by
        /// default. Reading one before it is set gives position 0, which is the same position as
        /// rt_caseIdPos and ag_caseIdPos. Distinct values exist only after something assigns them.
        /// </summary>
        public static int CaseCaseIdPos;
        public static int c_LabelPos;
        public static int c_majorPhaseIdPos;
        public static int c_CorpConventionIdPos;
        public static int c_CaseTypePos;
        public static int q_ProjectionHasPrecedencePos;
        public static int q_MajorPhaseIdPos;
        public static int q_eclDatePos;
        public static int ip_FiscalModelsPos;
        public static int ip_DailyDataPos;
        public static int ip_InvestmentsPos;
        public static int ip_MonthlyHistoryPos;
        public static int ip_OwnershipPos;
        public static int ip_ProjectionsAllPos;
        public static int ip_EcoOptionsPos;
        public static int ip_GeneralInfoPos;
        public static int ip_TestDataPos;
        public static int ip_RevenuePos;
        public static int ip_ExpensesPos;
        public static int ip_ShrinkagePos;
        public static int baseCaseIdPos;
        public static int c_FieldPos;
        public static int c_reservoirPos;
        public static int c_locationPos;
        public static int c_gasgatherPos;
        public static int c_oilgatherPos;
        public static int c_statePos;
        public static int c_countyPos;
        public static int c_countryPos;
        public static int c_wellPos;
        public static int c_totalDepthPos;
        public static int rc_labelPos;
        public static int rca_labelPos;
        public static int c_operatorNamePos;
        public static int wt_labelPos;
        public static int pq_CaseCaseIdPos;
        public static int Pq_CorpQualifierIdPos;
        public static int QualifierWithDataPos;
        public static int Pq_CaseProductProjectionIdPos;
        public static int pp_ProductIdPos;
        public static int pp_TypeOfPos;
        public static int m_ModelProjectionIdPos;
        public static int m_BegCumPos;
        public static int ld_LinkDateIdPos;
        public static int ld_CaseCaseIdPos;
        public static int StartDatePos;
        public static int ld_LinkTypePos;
        public static int ld_OffsetPos;
        public static int ld_ProductIdPos;
        public static int ld_LinkSegmentPos;
        public static int ld_CumValPos;
        public static int pp_LockMajorEURPos;
        public static int pp_CumXProductIdPos;
        public static int pp_ProjectionBasisPos;
        public static int pp_HistoryBasisPos;
        public static int pp_ProjectionHasPrecedencePos;
        public static int ps_ModelProjSegmentIdPos;
        public static int ps_SegmentPos;
        public static int ps_ProjectionTypePos;
        public static int ps_SegmentLengthPos;
        public static int ps_QiPos;
        public static int ps_qfPos;
        public static int ps_DeclinePos;
        public static int ps_BFactorPos;
        public static int ps_SegmentCumPos;
        public static int ps_DMinPos;
        public static int ps_SolveForPos;
        public static int ps_LockScheduledVolumePos;
        public static int ps_DeclineTypePos;
        public static int pss_ModelProjSchedSegmentIdPos;
        public static int pss_MonthOffsetPos;
        public static int pss_ProductValuePos;
        public static int pds_ModelProjDeckSegmentIdPos;
        public static int pds_SequencePos;
        public static int pds_MonthOffsetPos;
        public static int pds_ProductValuePos;

        /// <summary>
        /// This group also has no initializers, so each field starts at 0, the same as the group
        /// above.
        /// </summary>
        public static int CaseIdPos;
        public static int CorpIdCodeIdPos;
        public static int DateValuePos;
        public static int DoubleValuePos;
        public static int stringValuePos;
        public static int TypeIdCodePos;
        public static int LabelPos;
        public static int GroupLabelPos;
        public static int graphIdPos;
        /// <summary>
        /// The ag_ fields take six consecutive positions, 0 through 5, and their values are
        /// distinct as declared. They are static but not readonly, so a run-time assignment to one
        /// would be seen by every caller and could make two of them equal.
        /// </summary>
        public static int ag_caseIdPos = 0;
        public static int ag_sortIdPos = 1;
        public static int ag_graphIdPos = 2;
        public static int ag_rptPositionPos = 3;
        public static int ag_rptScenarioPos = 4;
        public static int ag_graphImagePos = 5;

        /// <summary>
        /// A const is copied into each referencing assembly at compile time. Changing this text
        /// therefore only reaches callers that are rebuilt, unlike the static fields, which are
        /// read at run time.
        /// </summary>
        public const string ScenDefaultText = "(Default)";
        /// <summary>
        /// The cs_ positions have no initializers either and start at 0 until assigned.
        /// </summary>
        public static int cs_CaseScenarioIdPos;
        public static int cs_ProjProjectIdPos;
        public static int cs_CorpScenarioIdPos;
        public static int cs_CaseCaseIdPos;
        public static int cs_DeletedPos;
        public static int cs_ModelPhaseConfigurationIdPos;
        public static int cs_ExcludeSumPos;
        public static int cs_ExcludeVolPos;
        public static int cs_ExcludeCashPos;
        public static int cs_CaseDiscountFactorPos;
        public static int cs_MaxEcoYearsPos;
        public static int cs_EcoStatusPos;
        public static int cs_CaseAttributesPos;
        public static int cs_lifeOptionPos;
        public static int cs_EclPos;
        public static int cs_KillDateLinkIdPos;
        public static int cs_StartDateLinkIdPos;
        public static int cs_UPDMaxEcoYearsPos;
        public static int cs_UPDDiscountFactorPos;
        public static int cs_ReportDatePos;
        public static int cs_parentCaseIdPos;
        public static int cs_parentEclDatePos;
        public static int cs_parentEclStatusPos;
    }
}
