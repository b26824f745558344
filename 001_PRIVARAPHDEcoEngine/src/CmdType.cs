/*
 * Defines the integer command codes as named constants on one struct, so callers pass and compare
 * plain int values. The codes fall into three separate ranges: 0 through 129 as one unbroken run,
 * 1000 through 1003, and 2000 through 2001. As const fields, the values are copied at compile time
 * into every assembly that reads them, so a renumbered code only takes effect in code that is
 * rebuilt.
 */
namespace PRIVARA.PHD.EcoEngine
{
    /// <summary>
    /// Holds only const members, so an instance carries no data and every member is read through
    /// the type name, as CmdType.OpenCase.
    /// </summary>
    public struct CmdType
    {
        /// <summary>
        /// No two constants in this struct share a value. A new command in this run takes the next
        /// free number, 130, because two names with one value could not be told apart by any
        /// comparison on the code.
        /// </summary>
        public const int CheckVersion = 0;
        public const int OpenDatabase = 1;
        public const int CloseDatabase = 2;
        public const int OpenCase = 3;
        public const int CloseCase = 4;
        public const int GetResolvedDeckValue = 5;
        public const int GetMonthlyDeckValues = 6;
        public const int GetProductValue = 7;
        /// <summary>
        /// In the pairs 7/8, 9/10, 18/19, 21/22 and 25/26 the Seg code is the plain code plus one.
        /// GetMonthlyValuesSeg2 at 87 sits far from GetMonthlyValuesSeg at 10.
        /// </summary>
        public const int GetProductValueSeg = 8;
        public const int GetMonthlyValues = 9;
        public const int GetMonthlyValuesSeg = 10;
        /// <summary>
        /// The min and max date queries take three consecutive pairs, 11/12, 13/14 and 15/16, and
        /// their names match the six date fields of ProdDates.
        /// </summary>
        public const int GetMinHistDate = 11;
        public const int GetMaxHistDate = 12;
        public const int GetMinProjDate = 13;
        public const int GetMaxProjDate = 14;
        public const int GetMinFormDate = 15;
        public const int GetMaxFormDate = 16;
        public const int GetAllProdDates = 17;
        public const int GetProdDates = 18;
        public const int GetProdDatesSeg = 19;
        public const int GetSegmentDates = 20;
        public const int GetCumVDate = 21;
        public const int GetCumVDateSeg = 22;
        /// <summary>
        /// List forms come two codes after their single-value forms: GetCumVDate 21 and
        /// GetCumVDateList 23, GetDateAtCum 25 and GetDateAtCumList 27, and likewise the Seg forms
        /// 22/24 and 26/28.
        /// </summary>
        public const int GetCumVDateList = 23;
        public const int GetCumVDateSegList = 24;
        public const int GetDateAtCum = 25;
        public const int GetDateAtCumSeg = 26;
        public const int GetDateAtCumList = 27;
        public const int GetDateAtCumSegList = 28;
        public const int GetStreamCatValue = 29;
        public const int GetMonthlyStreamCatValues = 30;
        public const int GetMonthlyCumValues = 31;
        public const int GetPriorHistory = 32;
        public const int GetNormalizedValues = 33;
        public const int GetDependentCFs = 34;
        public const int GetAntecedentCFs = 35;
        /// <summary>
        /// The name at 36 still fills its slot. Every value is written out explicitly, so removing
        /// it would leave a gap between 35 and 37 but would not shift any later code.
        /// </summary>
        public const int Unused = 36;
        /// <summary>
        /// The formula codes run from 37 to 46, with each Get directly followed by its Compile:
        /// 37/38, 39/40 and 41/42.
        /// </summary>
        public const int GetFormula = 37;
        public const int CompileFormula = 38;
        public const int GetCashFormula = 39;
        public const int CompileCashFormula = 40;
        public const int GetModelFormula = 41;
        public const int CompileModelFormula = 42;
        public const int ValidateProdFormula = 43;
        public const int ValidateCashFormula = 44;
        public const int ValidatePhaseConfig = 45;
        public const int GetStringForm = 46;
        public const int GetSmoothPoint = 47;
        public const int GetSmoothList = 48;
        public const int GetDependentProducts = 49;
        public const int GetAntecedentProducts = 50;
        public const int GetSegmentCount = 51;
        public const int ReloadCorpProduct = 52;
        public const int CompileGroup = 53;
        public const int GetECLDate = 54;
        public const int RunCurrentCaseRpt = 55;
        public const int RunMultiCaseRpt = 56;
        public const int CancelReport = 57;
        public const int GetEvalOrder = 58;
        public const int StartEventQueue = 59;
        public const int GetLocalUsers = 60;
        public const int GetNetworkUsers = 61;
        public const int SendText = 62;
        public const int SendAll = 63;
        public const int GetVersionString = 64;
        public const int ProjectionChanged = 65;
        public const int GetUnitConversionFactor = 66;
        public const int GetCurrencyConversionFactor = 67;
        public const int ResolveLinkedDate = 68;
        public const int ImportCashFormulas = 69;
        public const int ExportCashFormulas = 70;
        public const int ReplaceFormulaProds = 71;
        public const int GetLicense = 72;
        public const int GetNetworkLicenseUsers = 73;
        public const int CheckoutLicense = 74;
        public const int CheckinLicense = 75;
        public const int LogInit = 76;
        public const int IsLicenseCheckedOut = 77;
        public const int IsPetroVisualLicensed = 78;
        public const int CaseSaved = 79;
        public const int AutofitMulti = 80;
        public const int AutofitCurrentCase = 81;
        public const int AutofitCullData = 82;
        /// <summary>
        /// Codes 89 through 110 all begin with Update, as do 113, 116, 120 and 128.
        /// </summary>
        public const int SetYrsPastEOP = 83;
        public const int TruncateFirstSegment = 84;
        public const int SetDMinMulti = 85;
        public const int GetGraphTitlesData = 86;
        public const int GetMonthlyValuesSeg2 = 87;
        public const int GetBlendedOwnership = 88;
        public const int UpdateReportTables = 89;
        public const int UpdateMonProduction = 90;
        public const int UpdateCashFormula = 91;
        public const int UpdateCaseCashTemplateLink = 92;
        public const int UpdateModelDeck = 93;
        public const int UpdatePriorCum = 94;
        public const int UpdateCaseScenario = 95;
        public const int UpdateCashTemplate = 96;
        public const int UpdateOwnership = 97;
        public const int UpdateInvestments = 98;
        public const int UpdateCaseStatVar = 99;
        public const int UpdatePhaseConfig = 100;
        public const int UpdateTemplateStatVar = 101;
        public const int UpdateTemplateTranches = 102;
        public const int UpdateTemplatePools = 103;
        public const int UpdateCorpProduct = 104;
        public const int UpdateDepreciation = 105;
        public const int UpdateCutoffs = 106;
        public const int UpdateMultipliers = 107;
        public const int UpdateLockMajEUR = 108;
        public const int UpdateCorpStatVar = 109;
        public const int UpdateCorpConventions = 110;
        public const int GetReversionOrder = 111;
        public const int GetInvestmentOrder = 112;
        public const int UpdatePrecedence = 113;
        public const int ReleaseLicense = 114;
        public const int ModelsChanged = 115;
        public const int UpdateCashFormulaLabel = 116;
        public const int CopyProjectionSegments = 117;
        public const int EditProjectionSegments = 118;
        public const int GetConstituentProductTypes = 119;
        public const int UpdateInvestmentInflation = 120;
        public const int RunMultiScenarioRpt = 121;
        public const int RecompletionOffsetChanged = 122;
        public const int FitLinCum = 123;
        public const int FitLogCum = 124;
        public const int FitLinTime = 125;
        public const int FitSEDM = 126;
        public const int DeleteAllProductSegments = 127;
        public const int UpdateCaseGravity = 128;
        public const int GetProductEURs = 129;                       

        // Event Management Commands
        public const int EndTask = 1000;
        /// <summary>
        /// The 1000-series codes and NewDatabase and NewScenario at 2000 and 2001 lie well above
        /// 129, so the main run can grow up to 999 without colliding with them.
        /// </summary>
        public const int Event = 1001;
        public const int NetworkFind = 1002;
        public const int NetworkRsp = 1003;
        public const int NewDatabase = 2000;
        public const int NewScenario = 2001;
    }
}
