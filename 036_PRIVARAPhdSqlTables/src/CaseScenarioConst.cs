/*
 * Pairs twenty-three static position fields with twenty-five constant column labels. The position
 * fields have no initializer, so each reads 0 until something assigns it. The two sets of members
 * and CaseScenarioColId do not line up one to one, so a position or label cannot be assumed to
 * exist for every column of that enum.
 */
namespace PRIVARA.PhdSql.Tables
{
    public static class CaseScenarioConst
    {
        internal static int CaseScenarioIdPos;
        internal static int ProjProjectIdPos;
        internal static int CorpScenarioIdPos;
        internal static int CaseCaseIdPos;
        internal static int DeletedPos;
        internal static int ModelPhaseConfigurationIdPos;
        internal static int ExcludeSumPos;
        internal static int ExcludeVolPos;
        internal static int ExcludeCashPos;
        internal static int CaseDiscountFactorPos;
        internal static int MaxEcoYearsPos;
        internal static int EcoStatusPos;
        internal static int CaseAttributesPos;
        /// <summary>
        /// EclDatePos is declared before LifeOptionPos, the reverse of their order in
        /// CaseScenarioColId.
        /// </summary>
        internal static int EclDatePos;
        internal static int KillDateLinkIdPos;
        internal static int StartDateLinkIdPos;
        internal static int LifeOptionPos;
        /// <summary>
        /// CaseScenarioColId spells the matching members ufdMaxEcoYears and ufdDiscountFactor, with
        /// ufd rather than UPD.
        /// </summary>
        internal static int UPDMaxEcoYearsPos;
        internal static int UPDDiscountFactorPos;
        internal static int ReportDatePos;
        /// <summary>
        /// MinimumLife, ExtendedLife and isRecompletion have no member in CaseScenarioColId.
        /// </summary>
        internal static int MinimumLifePos;
        internal static int ExtendedLifePos;
        internal static int isRecompletionPos;

        internal const string CaseScenarioIdLbl = "CaseScenarioId";
        internal const string ProjProjectIdLbl = "ProjProjectId";
        internal const string CorpScenarioIdLbl = "CorpScenarioId";
        internal const string CaseCaseIdLbl = "CaseCaseId";
        internal const string DeletedLbl = "Deleted";
        internal const string ModelPhaseConfigurationIdLbl = "ModelPhaseConfigurationId";
        internal const string ExcludeSumLbl = "ExcludeSum";
        internal const string ExcludeVolLbl = "ExcludeVol";
        internal const string ExcludeCashLbl = "ExcludeCash";
        /// <summary>
        /// CorpLinkIdLbl has no position field in this class.
        /// </summary>
        internal const string CorpLinkIdLbl = "CorpLinkId";
        /// <summary>
        /// The text is "ECL", shorter than the constant's name.
        /// </summary>
        internal const string ECLDateLbl = "ECL";
        internal const string CaseDiscountFactorLbl = "CaseDiscountFactor";
        internal const string MaxEcoYearsLbl = "MaxEcoYears";
        internal const string EcoStatusLbl = "EcoStatus";
        internal const string CaseAttributesLbl = "CaseAttributes";
        internal const string KillDateLinkIdLbl = "KillDateLinkId";
        internal const string StartDateLinkIdLbl = "StartDateLinkId";
        internal const string LifeOptionLbl = "LifeOption";
        internal const string UPDMaxEcoYearsLbl = "UPDMaxEcoYears";
        internal const string UPDDiscountFactorLbl = "UPDDiscountFactor";
        internal const string ReportDateLbl = "ReportDate";
        /// <summary>
        /// InflationModelIdLbl has no position field in this class.
        /// </summary>
        internal const string InflationModelIdLbl = "InflationModelId";
        internal const string MinimumLifeLbl = "MinimumLife";
        internal const string ExtendedLifeLbl = "ExtendedLife";
        internal const string isRecompletionLbl = "isRecompletion";
    }
}
