/*
 * Shared vocabulary of the program: plain enums that name numeric codes, static classes that hold
 * string and integer constants, and a handful of interfaces for forms and the main window. Most
 * enums set their values explicitly, often with gaps, negative "None" members or values listed out
 * of numeric order. So the numbers, not the declaration order, are what other code and any stored
 * data depend on. Several pairs of enums cover the same concepts with the same or shifted numbers,
 * so a cast between them keeps or shifts the meaning as traced below. Only GridEditStatusEnum is a
 * bit-flag set. The interfaces only declare members, and IMainWindow merges the case-reload and
 * graph-loading contracts.
 */
using System;
using System.ComponentModel;

namespace PRIVARA.Common
{
    /// <summary>
    /// Deck_Esc and Deck_Inf both equal 4, so they compare equal, a switch cannot list both, and
    /// Enum.ToString or GetName on 4 may return either name.
    /// </summary>
    public enum Deck_ActionsEnum
    {
        None = 0,
        Deck_Multi = 1,
        Deck_Pct = 2,
        Deck_Add = 3,
        Deck_Esc = 4,
        Deck_Inf = 4,
    }

    /// <summary>
    /// The numbers have gaps (3, 4, 7, 10, 11, 13 are unused), and none is 0, so
    /// default(DeckTypesEnum) is 0 and Enum.IsDefined returns false for it. Enum.GetValues returns
    /// members sorted by value, so Deck_Percent_Escalation (14) comes before Deck_Add_Escalation
    /// (15) even though the source lists them the other way.
    /// </summary>
    public enum DeckTypesEnum
    {
        Deck_Shrinkage_Percent = 1,
        Deck_Price = 2,
        Deck_Percent_Differential = 5,
        Deck_Add_Differential = 6,
        Deck_Energy_Factor = 8,
        Deck_Expense = 9,
        Deck_StaticVariable = 12,
        Deck_Add_Escalation = 15,
        Deck_Percent_Escalation = 14,
        Deck_Shrinkage_Add = 16
    }

    /// <summary>
    /// Escalation is 0, so a field of this type that was never assigned reads as Escalation.
    /// </summary>
    public enum DeckTypeSortOrder
    {
        Escalation = 0,
        Differential = 1
    }

    public enum IncrementalPropertyEnum
    {
        None = 0,
        Static = 1,
        Stream = 2,
        Template = 3,
    }

    /// <summary>
    /// None is -1 rather than 0, so an unassigned field holds 0, which matches no member here.
    /// </summary>
    public enum ModelDeckTypeEnum
    {
        None = -1,
        CorpStaticVariable = 1,
    }

    /// <summary>
    /// The lowercase member "weight" is the identifier as written, so Enum.Parse without ignoreCase
    /// needs that exact spelling.
    /// </summary>
    public enum DeckModelUnitTypeEnum
    {
        Volume = 1,
        Energy = 2,
        weight = 3
    }

    #region DAL Things
    /// <summary>
    /// None and Unknown are both 0, so a value of 0 prints as only one of the two names. The other
    /// units run 1 to 43 without gaps, so converting a stored integer is a direct cast.
    /// </summary>
    public enum CorpUnitsEnum
    {
        None = 0,
        Unknown = 0,
        Mcf = 1,
        MMcf = 2,
        Bcf = 3,
        scf = 4,
        Tcf = 5,
        bbl = 6,
        Mbbl = 7,
        MMbbl = 8,
        Bbbl = 9,
        gal = 10,
        Mgal = 11,
        MMgal = 12,
        m3 = 13,
        E3m3 = 14,
        E6m3 = 15,
        L = 16,
        LT = 17,
        MLT = 18,
        MT = 19,
        MMT = 20,
        MMMT = 21,
        kg = 22,
        ft = 23,
        inch = 24,
        m = 25,
        mm = 26,
        km = 27,
        day = 28,
        hrs = 29,
        mo = 30,
        yr = 31,
        atm = 32,
        kPaa = 33,
        psia = 34,
        GJ = 35,
        MMBtu = 36,
        ha = 37,
        ac = 38,
        Percent = 39,
        deg_F = 40,
        deg_C = 41,
        deg_K = 42,
        deg_R = 43
    }

    /// <summary>
    /// Values below zero, zero and one separate the "newer", "no upgrade needed" and "older"
    /// comparison results. Value 2 marks a database that does not exist, 3 success, and values from
    /// 4 up name specific failing or blocking steps.
    /// </summary>
    public enum DatabaseUpgradeEnum
    {
        DatabaseIsNewer = -1,
        NoUpgradeNeeded = 0,
        DatabaseIsOlder = 1,
        DatabaseDoesNotExist = 2,
        DatabaseUpgradeSuccess = 3,
        DatabaseUpgradeFailed = 4,
        ReportDatabaseUpgradeFailed = 5,
        MainDatabaseUpgradeFailed = 6,
        RulesUpgradefailed = 7,
        UsersUpgradefailed = 8,
        DefaultssUpgradefailed = 9,
        ReportsUpgradefailed = 10,
        BackupFailed = 11,
        NoZipFilesFound = 12,
        BackupListNoIndex = 13,
        CreateWorkDirFailed = 14,
        UnzipScriptFilesFailed = 15,
        CheckForOthersFailed = 16,
        NoBackupPermission = 17,
        OtherUserLoggedIn = 18,
        SetupNotCalled = 19,
        MissingFiles = 20,
        NoAlterDbPermission = 21,
        NoSqlFilesFound = 22,
        supportBackupFailed = 23,
        supportRollbackFailed = 24,
        supportUpgradeFailed = 25,
        SetCompatabilityModeFailed = 26,
    }

    public static class DbEvents
    {
        /// <summary>
        /// Callers receive the string value, not the member name, so renaming the member is safe
        /// but changing the value changes what is passed along.
        /// </summary>
        public const string UserMutexName = "UserMutex";
    }

    public static class EvtConstants
    {
        /// <summary>
        /// Each value is the string callers receive, and it does not always follow the member name.
        /// For example, UpdateModelCashTemplate carries "EvtModelCashTemplate" and
        /// UpdateCaseOwnership carries "EvtCaseOwnership".
        /// </summary>
        public const string UpdateProductFormula = "EvtUpdateProductFormula";
        public const string UpdateCashFormula = "EvtUpdateCashFormula";
        public const string UpdateModelCashTemplate = "EvtModelCashTemplate";
        public const string UpdateCaseOwnership = "EvtCaseOwnership";
    }

    public enum DbUserMode
    {
        /// <summary>
        /// Members are numbered 0 to 2, so multi_User is also the default of an unassigned field.
        /// </summary>
        multi_User = 0,
        single_user = 1,
        resticted_user = 2
    }

    public enum DiscountingTypeEnum
    {
        /// <summary>
        /// Continuously takes the next value, 2, by implicit numbering.
        /// </summary>
        n_Times_a_Year = 1,
        Continuously
    }

    /// <summary>
    /// Implicit numbering gives Daily 0 up to Revenue 10. Inserting a member anywhere but the end
    /// renumbers every member after it.
    /// </summary>
    public enum DisableGroup
    {
        Daily = 0,
        Eco,
        Fiscal,
        GeneralInfo,
        Investments,
        MonthlyHistory,
        Ownership,
        Projection,
        TestData,
        Expenses,
        Revenue
    }

    public enum DeclineDisplayFormatEnum
    {
        /// <summary>
        /// None is -1, so TangentEffective (0) is what an unassigned field holds.
        /// </summary>
        None = -1,
        TangentEffective = 0,
        Nominal = 1,
        SecantEffective = 2,
    }

    public enum EconomicBasisEnum
    {
        Calendar_Year = 1,
        /// <summary>
        /// Fiscal is implicitly 2.
        /// </summary>
        Fiscal
    }

    public enum EcoLifeEnum
    {
        MaxCumCashFlow = 1,
        TechnicalEUR = 2,
        MaxEcoYears = 3
    }

    public enum EconomicLifeEnum
    {
        NotLinked = 1,
        /// <summary>
        /// GEL is implicitly 2.
        /// </summary>
        GEL
    }

    public enum ExcludeVolumesEnum
    {
        /// <summary>
        /// None (-1) sits below NotExcluded (0), so a field that was never set reads as
        /// NotExcluded, not None.
        /// </summary>
        None = -1,
        NotExcluded = 0,
        FromReports = 1,
        FromSummaryReports = 2,
        GrossVolumeFromSummary = 3,
    }
    public enum ExtraDisplayColumnsEnum
    {
        /// <summary>
        /// The single member is 3, and it is the only value this enum defines.
        /// </summary>
        numberExtra = 3,
    }

    public enum FormTypeEnum
    {
        NonGraph = 0,
        Graph,
        Tranche
    }

    public enum FiscalModelsLinkEnum
    {
        NotUsed = 0,
        Linked,
        Referenced
    }

    /// <summary>
    /// The values skip 2 and 4 (1, 3, 5, 6), so a cast from an integer in that gap yields an
    /// undefined member.
    /// </summary>
    public enum GatherVolumeUntilEnum
    {
        EconomicLimit = 1,
        EndOfProduction = 3,
        TechnicalEUR = 5,
        DoNotGatherVolumes = 6
    }

    public enum GlobalEventEnum
    {
        /// <summary>
        /// Implicit numbering runs from ScenarioUpdated 0 to ShrinkageQualifierUpdated 12. Adding a
        /// member in the middle shifts every later code.
        /// </summary>
        ScenarioUpdated = 0,
        QualifierUpdated,
        ProjectUpdated,
        MultipliersQualifierUpdated,
        OwnershipQualifierUpdated,
        PricesQualiferUpdate,
        ProductionTaxesQualiferUpdated,
        ProjectionQualifierUpdate,
        InvestmentQualifierUpdated,
        ExpensesQualiferUpdated,
        ServerNameUpdated,
        DatabaseNameUpdate,
        ShrinkageQualifierUpdated,
    }

    public enum GraphProdTypeEnum
    {
        /// <summary>
        /// The implicit values are MonthlySched 0, DailySched 1, Test 2, Cum 3 and CashFormula 4.
        /// ReferenceLines is pinned at 9, the same number as Product_TypesEnum.ReferenceLine.
        /// </summary>
        None = -1,
        MonthlySched = 0,
        DailySched,
        Test,
        Cum,
        CashFormula,
        ReferenceLines = 9,

    }

    public enum GraphStartOrEndEnum
    {
        Start = 0,
        End
    }

    public enum GraphStyleEnum
    {
        /// <summary>
        /// The members start at 1, so rateCum is 2 and spaghettiPlot is 3, and the default 0
        /// matches no member.
        /// </summary>
        rateTime = 1,
        rateCum,
        spaghettiPlot
    }

    public enum GraphStartEndRuleEnum
    {
        /// <summary>
        /// None is 0 and the rules run 1 to 12 without gaps.
        /// </summary>
        None = 0,
        HardDate = 1,
        CaseStartDate = 2,
        ReportDate = 3,
        MajorSOP = 4,
        MinorSOP = 5,
        FixedNumberOfYears = 6,
        FixedCumValue = 7,
        XAxisEUR = 8,
        EaliestSOP = 9,
        LatestEOP = 10,
        MajorTechEur = 11,
        MinorTechEur = 12

    }

    /// <summary>
    /// This is the only enum marked as a bit-flag set. Each base member is a single bit (1, 2, 4,
    /// 8, …, 2048), and the combined members are ORs of them, so HasFlag or a bitwise AND tests
    /// each capability separately. No member is 0, so default(GridEditStatusEnum) has no name.
    /// </summary>
    [Flags]
    public enum GridEditStatusEnum
    {
        Hidden = 1,
        ReadOnly = 2,
        HiddenReadOnly = Hidden | ReadOnly,
        Edit = 4,
        HiddenEdit = Hidden | Edit,
        NotForDisplay = 8,
        Fixed = 16,
        /// <summary>
        /// Fixed | 2 is 16 + 2 = 18, the same bits as Fixed | ReadOnly.
        /// </summary>
        FixedNoEdit = Fixed | 2,
        FixedAllowEdit = Fixed | Edit,
        Key = 32,
        EditKey = Edit | 32,
        /// <summary>
        /// Fixed | Key | Edit is 16 + 32 + 4 = 52, so HasFlag(EditKey) is true for it as well.
        /// </summary>
        EditKeyFixed = Fixed | Key | Edit,
        LinkDate = 64,
        Drop = 128,
        EditDrop = Edit | 128,
        Date = 256,
        /// <summary>
        /// The sum is 4 + 512 + 128 = 644. Bit 512 has no member of its own, so this combined value
        /// is the only place it appears. HasFlag(EditDrop) is true for it.
        /// </summary>
        EditDropDependsOn = Edit | 512 | 128,
        Time = 1024,
        FullDate = 2048
    }

    public enum GroupCaseEnum
    {
        SumPlot = 1,
        VolumeInterest,
        VolumeGather,
        EconomicLife,
        CaseLife
    }

    /// <summary>
    /// The values are not in declaration order (Fiscal_Models 198 sits among the 120s, and
    /// Special_PHDWin_Functions is 116), and some numbers such as 130 are unused. A new entry needs
    /// a number no other member uses, or the two will alias.
    /// </summary>
    public enum HelpId
    {
        Arps_Calculations = 100,
        ARPs_Projections = 101,
        Autofit_Projections = 102,
        Balance__Depreciation_Pools = 103,
        Case_List = 104,
        Case_List_Icons = 105,
        Case_Profiles = 106,
        Cash_Formulas = 107,
        Changing_Color_Interface = 108,
        Chat = 109,
        Classification_Categories = 110,
        CompilingCases = 111,
        Converting_Cash_Formulas_from = 112,
        Creating_Custom_Forms = 113,
        Currency_Conversions = 114,
        Custom_Imports = 115,
        Custom_Report_Tables = 117,
        Custom_Reports = 118,
        Customizing_Toolbar_Ribbon = 119,
        Daily_Data = 120,
        Depreciation_Methods = 122,
        Eco_Options = 123,
        Economic_Indicator_Calculation = 124,
        Entering_Case_Data = 125,
        Expenses = 126,
        Fields__Reservoirs__Zones = 127,
        Filtering = 128,
        Fiscal_Models = 198,
        Forecasting_Products_on_the_Gr = 129,
        General_Info = 131,
        Global_Editor = 132,
        Graph_Notes = 133,
        Graph_Settings = 134,
        Graph_Templates = 135,
        Graphs = 136,
        Grid_Editor = 137,
        Group_Reversions = 138,
        ID_Code_labels = 139,
        ID_Codes = 140,
        Importing = 141,
        Importing__Exporting_FiscModels = 142,
        Importing_Version_2_DB = 143,
        Incremental_Cases = 144,
        Installation__Licensing = 145,
        Installing_PHDWin = 146,
        Installing_SQL_Server = 147,
        Investments = 148,
        Investments_Depreciation = 149,
        Keyboard_Shortcuts = 150,
        Lin_Time_Equations = 151,
        Lin_Time_Projections = 152,
        Linked_Dates = 153,
        Logging_in = 154,
        Making_Changes_to_All_Cases = 155,
        Merging = 156,
        Models = 157,
        Monthly_History = 158,
        Navigating_Program_Interface = 159,
        Norm_Curve = 160,
        Overview_Contact_Info = 161,
        Ownership = 162,
        PHDReports_Database = 163,
        Platform = 164,
        Portfolio_Settings = 121,
        Prices = 165,
        Printing_Graphs = 166,
        Product_Properties = 167,
        Products_Configuration = 168,
        Projection_Editing_Tools = 169,
        Public_Private_All_Access = 170,
        Recompletion_Cases = 171,
        Report_Groups = 172,
        Report_Settings = 173,
        Report_Shortcuts = 174,
        Reports = 175,
        RequestingLicenseFile = 176,
        Ring_fences = 177,
        General_Scenario_Settings = 178,
        Scenario_Explanation = 179,
        Scenario_Links = 180,
        Scenario_Qualifier_Hierarchy = 181,
        Scenarios_Qualifiers = 182,
        Scheduled_Projections = 183,
        SEDM_Calculations = 184,
        Setting_up_user_roles = 185,
        Shrinkage = 186,
        Sorting = 187,
        Special_PHDWin_Functions = 116,
        Standard_Cases = 188,
        Standard_Functions = 189,
        Standard_Predefined_Imports = 190,
        Standard_Reports = 191,
        State_Tax_Template = 192,
        Static_Variables = 193,
        Streams = 194,
        Stretched_Exponential_Projections = 195,
        Summary_Plot_Cases = 196,
        System_Requirements = 197,
        Test_Data = 199,
        Tranches__Sliding_Scales = 200,
        Troubleshooting = 201,
        types_of_cases = 202,
        Unit_Cases = 203,
        Unit_Conventions = 204,
        Unit_Conversions = 205,
        Walk_Mode = 206,
        Transfer_files = 221,
        Hurdles = 225,
        Completion_Records = 240,
        Status_Bar = 245,
        Case_Settings_Ribbon = 246,
        Graph_Settings_2 = 248,
        Choosing_cases_for_a_scenario = 249,
        PRMS_Projects = 251,
        Prospect_Rig_Scheduler = 252,
        Stored_Report_Data = 253,
        Memo = 262,
        Present_Worth_Profile = 265,
        Database_Manager = 283,
        Default_Graphs = 311,
        Multi_Scenario_Reporting = 313,
    }

    /// <summary>
    /// HistoryFormula is implicitly 2, matching History_BasisEnum.Hist_Form, so the two enums cast
    /// into each other for 1 and 2. History_BasisEnum also has None as -1.
    /// </summary>
    public enum HistoryBasisEnum
    {
        HistoryScheduled = 1,
        HistoryFormula,
    }
    public enum History_BasisEnum
    {
        None = -1,
        Hist_Sched = 1,
        Hist_Form,
    }

    public enum HurdleTypeEnum
    {
        None = -1,
        /// <summary>
        /// The three hurdle kinds are 0 to 2, so an unset field reads as PositiveNonDisc, not None.
        /// </summary>
        PositiveNonDisc = 0,
        PositiveDisc = 1,
        ROI = 2
    }

    /// <summary>
    /// Values are implicit, from GeneralInfo 0 to WellboreData 12. The Description attribute holds
    /// the display text, which is readable through reflection or TypeDescriptor, while ToString
    /// still returns the identifier.
    /// </summary>
    public enum ImportDataTypeEnum
    {
        [Description("General Info")] GeneralInfo,
        [Description("ID Codes")] IdCodes,
        [Description("Memos")] Memos,
        [Description("Projections")] Projections,
        [Description("Ownership")] Ownership,
        [Description("Investments")] Investments,
        [Description("Prices")] Prices,
        [Description("Expenses")] Expenses,
        [Description("Taxes")] Taxes,
        [Description("Monthly Production")] MonthlyProduction,
        [Description("Daily Production")] DailyProduction,
        [Description("Test Data")] TestData,
        [Description("Wellbore Data")] WellboreData,
    }
    public enum IdCodeLevelEnum
    {
        None = -1,
        CorpId = 0,
        ProjectId = 1,
        CaseId = 2
    }

    public static class IdCodeMarker
    {
        /// <summary>
        /// The value begins with a space, so text joined to it stays separated, for example "Well
        /// A" + Marker gives "Well A (Id Code)".
        /// </summary>
        public const string Marker = " (Id Code)";
    }

    public enum ImportOptionEnum
    {
        /// <summary>
        /// ClearAllData is 0, so an unassigned option field reads as the clearing choice.
        /// </summary>
        ClearAllData = 0,
        ReplaceOverlappingAppendNew = 1,
        OnlyAppendNew = 2,
        DoNotImport = 3,
    }

    public enum IncrementalClassId
    {
        Classification = 1,
        Category = 2,
        /// <summary>
        /// Subcategory is implicitly 3.
        /// </summary>
        Subcategory
    }

    /// <summary>
    /// Recompletion 7 and Incremental 8 share their numbers with LinksGroupTypeEnum, so a cast
    /// between the two enums keeps the meaning for those two members.
    /// </summary>
    public enum Incr_RecomEnum
    {
        Recompletion = 7,
        Incremental = 8,
        RiskTree = 12,
    }

    public enum InstanceStatusEnum
    {
        /// <summary>
        /// emptyInstance is 0, so a new field of this type reads as empty until it is assigned.
        /// </summary>
        emptyInstance = 0,
        validInstance = 1,
        oneOrMoreMissing = 2,
        OldFilesFound = 3,
        creationFailed = 4
    }

    public enum Link_DatesEnum
    {
        /// <summary>
        /// With None at -1 and Link_Hard at 0, the implicit members run Link_Start 1 up to
        /// Link_Proj 10.
        /// </summary>
        None = -1,
        Link_Hard = 0,
        Link_Start,
        Link_Sop,
        Link_Eop,
        Link_Ecl,
        Link_EndProj,
        Link_Seg,
        Link_Declseg,
        Link_Cum,
        Link_FProd,
        Link_Proj
    }

    public enum LinksGroupTypeEnum
    {
        None = 0,
        Recompletion = 7,
        Incrementals = 8
    }

    /// <summary>
    /// Both members are negative (-1 and -2), while ModelDepreciationMethodsEnum uses 9 and 10 for
    /// the same names, so casting between them does not preserve meaning.
    /// </summary>
    public enum ModelDepreciationEnum
    {
        None = -1,
        Expensed = -2
    }

    public enum ModelDepreciationMethodsEnum
    {
        None = 9,
        Expensed = 10,
    }

    public enum NormalizedOnEnum
    {
        /// <summary>
        /// NormalizedOnEnum and NormalizeOnEnum hold the same three names and values, so a cast
        /// between them keeps the meaning.
        /// </summary>
        TotalWells = 1,
        Proppant = 2,
        LateralLength = 3
    }

    public enum NormalizeOnEnum
    {
        TotalWells = 1,
        Proppant = 2,
        LateralLength = 3
    }

    public enum OwnerInterestTypeEnum
    {
        /// <summary>
        /// This enum runs from 0 (_88) to 6 (ORRI), while Ownership_InterestEnum runs from 1
        /// (OWN_8_8) to 7 (Own_ORRI). Converting between them therefore needs ±1; for example, NRI
        /// 3 corresponds to Own_Nri 4.
        /// </summary>
        _88 = 0,
        WI,
        RI,
        NRI,
        NPI,
        Custom,
        ORRI
    }

    public enum Ownership_InterestEnum
    {
        OWN_8_8 = 1,
        Own_WI,
        Own_Ri,
        Own_Nri,
        Own_Npi,
        Own_Custom,
        Own_ORRI
    }

    public enum PhaseAttributesEnum
    {
        /// <summary>
        /// None is 0, WaterFlood 1 and GasPlant 2.
        /// </summary>
        None = 0,
        WaterFlood,
        GasPlant
    }

    public static class PhdReportsConst
    {
        /// <summary>
        /// defaultReportExe and defaultReportDatabase hold identical strings, so a caller cannot
        /// tell them apart by value.
        /// </summary>
        public const string defaultReportExe = "PhdReports";
        public const string defaultReportDatabase = "PhdReports";
        public const string ReportDatabaseSS = "PhdReports.SNP";
        public const string optionsDalLabel = "ReportOptions";
        public const string defaultDatabaseSS = "phdsql.snp";
    }

    public enum PhdVariantType
    {
        /// <summary>
        /// None is -1, and String 0, Double 1, DateTime 2 and Int 3 follow by implicit numbering.
        /// </summary>
        None = -1,
        String = 0,
        Double,
        DateTime,
        Int
    }

    public enum PlotMethodEnum
    {
        /// <summary>
        /// The values are sparse (0, 2, 3, 8, 17), so casting an arbitrary integer can produce an
        /// undefined member.
        /// </summary>
        Line = 0,
        Points = 2,
        Area = 3,
        Points_plus_BFL = 8,
        Points_plus_Line = 17,
    }

    /// <summary>
    /// These are int constants rather than an enum, so the compiler accepts any integer where they
    /// are used. The numbering has gaps (4 to 6 and 8 are absent).
    /// </summary>
    public static class ProductLineType
    {
        public const int ThinSolid = 0;
        public const int ThinDash = 1;
        public const int DottedLine = 2;
        public const int DashDot = 3;
        public const int Medium1 = 7;
        public const int Medium2 = 9;
        public const int Thick = 10;
    }

    /// <summary>
    /// These are also plain int constants, numbered 0 to 9 with no gaps.
    /// </summary>
    public static class ProductSymbolShape
    {
        public const int Cross = 0;
        public const int DiagonalCross = 1;
        public const int Circle = 2;
        public const int Dot = 3;
        public const int Square = 4;
        public const int Box = 5;
        public const int Diamond = 6;
        public const int FilledDiamond = 7;
        public const int Triangle = 8;
        public const int FilledTriangle = 9;
    }

    public enum Product_TypesEnum
    {
        /// <summary>
        /// None is -1 and the kinds run 0 to 9. ReferenceLine 9 has the same number as
        /// GraphProdTypeEnum.ReferenceLines.
        /// </summary>
        None = -1,
        Gas = 0,
        Non_Gas = 1,
        Scalar = 2,
        Ratio = 3,
        TestProduct = 4,
        Cash = 5,
        Pseudo = 6,
        Well_Count = 7,
        Cumable_Scalar = 8,
        ReferenceLine = 9,
    }

    public enum ProductionEditorTypeEnum
    {
        Monthly = 0,
        Daily = 1,
        Test = 2
    }

    public static class ProductionPageSize
    {
        /// <summary>
        /// The two page sizes are separate constants that happen to be equal (100), so either can
        /// change without affecting the other.
        /// </summary>
        public const int TestHistory = 100;
        public const int DailyHistory = 100;
    }

    public enum ProductionTypeEnum
    {
        History = 0,
        /// <summary>
        /// Projection is implicitly 1.
        /// </summary>
        Projection
    }

    public enum ProgWinType
    {
        Modal = 0,
        nonModal = 1
    }

    public enum ProjectionBasisEnum
    {
        /// <summary>
        /// TimeBased 1, CumBased 2 and Formula 3 line up with Basis_Time, Basis_Cum and Basis_Form
        /// in Projection_BasisEnum, which adds Basis_None at 0.
        /// </summary>
        None = -1,
        TimeBased = 1,
        CumBased,
        Formula
    }

    public enum Projection_TypesEnum
    {
        /// <summary>
        /// The implicit members run Proj_LinTim 2 through Proj_SEDM 8, 9 is unused, and
        /// Proj_DeckProjection is pinned at 10.
        /// </summary>
        None = -1,
        Proj_ARPS = 1,
        Proj_LinTim,
        Proj_LinCum,
        Proj_LogCum,
        Proj_MatBal,
        Proj_ProjSched,
        Proj_Formula,
        Proj_SEDM,
        Proj_DeckProjection = 10
    }

    public enum Projection_BasisEnum
    {
        None = -1,
        Basis_None = 0,
        Basis_Time = 1,
        Basis_Cum = 2,
        Basis_Form = 3
    }

    public enum ProspectOffsetTypeEnum
    {
        days = 0,
        months = 1
    }

    public enum ProtectionLevels
    {
        /// <summary>
        /// ProtectionLevels and ProtectionLevelsEnum declare the same names with the same values
        /// (-1 to 2), so a cast between them is exact.
        /// </summary>
        PRIVARA = -1,
        All = 0,
        Public = 1,
        Private = 2
    }

    public enum ProtectionLevelsEnum
    {
        PRIVARA = -1,
        All = 0,
        Public = 1,
        Private = 2
    }

    public enum ReversionTypeEnum
    {
        /// <summary>
        /// Payout, Date and Cum are implicitly 1 to 3.
        /// </summary>
        Initial = 0,
        Payout,
        Date,
        Cum
    }

    public enum RTXAxisStyleEnum
    {
        /// <summary>
        /// Implicit numbering gives MonthsOfs 0 to MatBalTime 4.
        /// </summary>
        MonthsOfs = 0,
        DaysOfs,
        DaysSquared,
        SQRTDays,
        MatBalTime
    }

    public enum ReadTestDaily
    {
        /// <summary>
        /// ByPoints is 1 and All is 2.
        /// </summary>
        ByDays = 0,
        ByPoints,
        All
    }

    public enum RecordStatus
    {
        /// <summary>
        /// Clean is 0, so a freshly created record with no status assigned counts as Clean. Insert,
        /// Change, Delete and Reset follow as 1 to 4.
        /// </summary>
        Clean = 0,
        Insert,
        Change,
        Delete,
        Reset
    }

    public enum ReferenceLineIndicatorEnum
    {
        /// <summary>
        /// None is -1, DeltaDays 0 and MBT 1.
        /// </summary>
        None = -1,
        DeltaDays = 0,
        MBT = 1
    }

    public enum ReferenceLineType
    {
        /// <summary>
        /// Half is 1 and Unit is 2.
        /// </summary>
        Quarter = 0,
        Half,
        Unit
    }

    public enum ReportCaseSums
    {
        /// <summary>
        /// The first three values are 1 to 3, and CasesAndSummaries jumps to 10.
        /// </summary>
        CasesOnly = 1,
        SummariesOnly = 2,
        GrandTotalOnly = 3,
        CasesAndSummaries = 10,
    }

    public enum ReportCtrlUiTypes
    {
        Standard = 0,
        Data_Only = 1,
        PetroVisual = 2,
    }

    public enum ReportCtrlUsers
    {
        All = 0,
        CurrentUser
    }

    public enum ReportDetinations
    {
        /// <summary>
        /// Starting at 4, the implicit members are Preview 5, PDF 6, ExcelXlsx 7, ExcelXls 8 and
        /// Data_Only 9. Rosetta is pinned at 11, leaving 10 unused.
        /// </summary>
        Printer = 4,
        Preview,
        PDF,
        ExcelXlsx,
        ExcelXls,
        Data_Only,
        Rosetta = 11,
    }

    public enum ReportTypesEnum
    {
        /// <summary>
        /// The three report types are 1, 2 and 3. ReportOptionListTypes uses 12, 13 and 14 for the
        /// same three names in the same order, so one maps to the other by adding 11.
        /// </summary>
        DevExpress = 1,
        Excel, Rosetta,
    }

    public enum ReportOptionListTypes
    {
        DevExpress = 12,
        Excel = 13,
        Rossetta = 14,
    }

    /// <summary>
    /// These are plain string constants, and callers see the values, not the member names.
    /// </summary>
    public static class ReportConstTitles
    {
            public const string readerTitle = "blockReader";
            public const string writerTitle = "blockWriter";
            public const string MMTitle = "MM_Rpt_";
            public const string hWaitTitle = "ReportWait";
    }

    public enum ReportNameUse
    {
        /// <summary>
        /// The values start at 1, so a default 0 is none of InUse, NotInUse or InvalidName.
        /// </summary>
        InUse = 1,
        NotInUse = 2,
        InvalidName = 3,
    }

    public enum ReportOptions
    {
        Summary = 1,
        Destination = 2,
        ReportTypes = 3
    }

    public enum ServiceBrokerEnum
    {
        /// <summary>
        /// IsEnabled is 0, so an unassigned result reads as enabled.
        /// </summary>
        IsEnabled = 0,
        NotEnable = 1,
        AlterPermissionOff = 2,
        AttemptFailed = 3,
        AttemptPassed = 4,
    }

    public enum SetPrimQualEnum
    {
        /// <summary>
        /// The three copy modes are 0 to 2.
        /// </summary>
        CopySave = 0,
        CopySaveAdvance = 1,
        CopySaveNextCaseNoPrimary = 2,
    }

    public enum SFEnums
    {
        /// <summary>
        /// Every member is numbered implicitly from 0 (ecoCaseMultipier) onward in declaration
        /// order. If these numbers are stored or exchanged anywhere, a member must only ever be
        /// added at the end, since an insertion or removal renumbers every later member.
        /// Identifiers keep their spelling as written.
        /// </summary>
        ecoCaseMultipier,
        ecoCashFormula,
        ecoCashTemplate,
        ecoDiscountRate,
        ecoEcoLifeYears,
        ecoExclGrossVol,
        ecoExclVolSum,
        ecoExcludeCash,
        ecoExcludeVol,
        ecoFixedCost,
        ecoGasEnergyFactor,
        ecoGasPrice,
        ecoGasPriceDiffDollar,
        ecoGasPriceDIffPercent,
        ecoGasPriceModel,
        ecoGasShrinkageModel,
        ecoGroupMembers,
        ecoIROR,
        ecoInitialGrossCost,
        ecoInvestmentCategory,
        ecoInveastmentText,
        ecoLeaseNRI,
        ecoMaxEcoYears,
        ecoOilPrice,
        ecoOilPriceDiffDollar,
        ecoOilPriceDIffPercent,
        ecoOilPriceModel,
        ecoOilQualityGravity,
        ecoOilQualityRoyalty,
        ecoOilShrinkageModel,
        ecoPayout,
        ecoROI,
        ecoRevenueInterest,
        ecoUserDefinedProducts,
        ecoValuemDollar,
        ecoVolumeMultiplier,
        ecoWellCost,
        ecoWOrkingInterest,
        fluAnalyDate,
        fluByConst,
        fluByGravity,
        fluCondensate,
        fluC1,
        fluC2,
        fluC3,
        fluIC4,
        fluNC4,
        fluIC5,
        fluNC5,
        fluNC6,
        fluNC7,
        fluNC8,
        fluNC9,
        fluNC10,
        fluN2,
        fluCO2,
        fluH2S,
        fluO2,
        fluH2,
        fluHe,
        fluH2O,
        fluResPress,
        fluResTemp,
        fluB_Temp,
        fluB_Press,
        fluInitialAnal,
        fluGGravity,
        fluGSGravity,
        fluTCriticalg,
        fluPressCriticalg,
        fluTCriticalo,
        fluPressCriticalo,
        fluNetHeat,
        fluGrossHeat,
        fluGrossHeatW,
        fluOilGravity,
        fluGOR,
        fluRSi,
        fluSepPress,
        fluSepTemp,
        fluBP,
        fluBg,
        fluBgOvr,
        fluBo,
        fluBoOvr,
        fluBt,
        fluBtOvr,
        fluPor,
        fluPorOvr,
        fluSg,
        fluSo,
        fluSw,
        fluTBoil,
        fluCo,
        fluCg,
        fluCw,
        fluZ,
        fluOilUd,
        fluOilUl,
        fluMWg,
        fluMWo,
        fluGasU,
        fluBw,
        fluRSW,
        fluNaCl,
        fluCFR,
        fluTIC,
        fluUw,
        fluResType,
        genBitumen,
        genCaseAttributes,
        genCaseName,
        genChalk,
        genCoalBedMethane,
        genCounty,
        genCountry,
        genErrorConditions,
        genField,
        genGasGather,
        genGraphTabName,
        genHydrates,
        genLatitude,
        genLocation,
        genLongitude,
        genLowPermeability,
        genLowerPref,
        genMajorPhase,
        genMemo,
        genOffShore,
        genOilGather,
        genOperatorName,
        genProductionType,
        genResevoir,
        genRsvCategory,
        genRsvClass,
        genRsvClassCategory,
        genShale,
        genSpacing,
        genState,
        genSyntheticOil,
        genTotalDepth,
        genUpperPref,
        genWell,
        genWellCount,
        genWelltype,
        prjArchiveActive,
        prjArchiveDisplayed,
        prjGasAsOfDecl,
        prjGasAsOfRate,
        prjGasBFactor,
        prjGasEUR,
        prjGasInitDecline,
        prjGasQi,
        prjMajorStartDate,
        prjOilAsOfDate,
        prjOilAsOfRate,
        prjOilBFactor,
        prjOilEUR,
        prjOilInitDecline,
        prjOilQi,
        prjPhaseConfiguration,
        resBeginProductionDate,
        resCalcRecoveryFactor,
        resCutOffBHP_Z,
        resCutOffFTP,
        resCutOffOilCut,
        resCutOffOilRate,
        resCutOffRecoveryFactor,
        resCutOffWaterRate,
        resEndProductionDate,
        resGasHistoryCum,
        resGasProjectionCum,
        resGasReserves,
        resGasShrinkagePercent,
        resGroupExtendLife,
        resGroupKillDate,
        resKillDate,
        resNetEq,
        resOilGravity,
        resOilHistoryCum,
        resOilProjectionCum,
        resOilReserves,
        resOilShrinkagePercent,
        resParentCutOff,
        resReserveMethod,
        resWaterHistoryCum,
        resWaterProjectionCum,
        volDrainage,
        volGasRecoveryFactor,
        volGasSaturation,
        volOilRecoveryFactor,
        volOilSaturation,
        volOrigGasInPlace,
        volOrigOilInPlace,
        volPorosity,
        volPressure,
        volTemperature,
        volThickness,
        volV_Bg,
        volV_Bo,
        volWaterSaturation,
    }

    public enum SpecialtyGraphEnum
    {
        /// <summary>
        /// OneOverQLog is implicitly 2.
        /// </summary>
        None = 0,
        OneOverQ = 1,
        OneOverQLog
    }

    public enum StaticVarTypeEnum
    {
        /// <summary>
        /// None is -1, and SingleNumeric 0 to Model 3 follow.
        /// </summary>
        None = -1,
        SingleNumeric = 0,
        MultiNumeric,
        Date,
        Model
    }

    public enum StatusIconEnum
    {
        /// <summary>
        /// None 0, Error 1 and Warn 2 let a plain numeric comparison rank severity.
        /// </summary>
        None = 0,
        Error = 1,
        Warn = 2
    }

    public static class DefaultDelimiter
    {
        #region Delimiter constants

        /// <summary>
        /// The delimiter is a comma followed by a space, so splitting on "," alone leaves a leading
        /// space on each piece after the first.
        /// </summary>
        public const string DefDelimiter = ", ";

        #endregion
    }

    public enum StaticIncrementalPropertyEnum
    {
        /// <summary>
        /// None is -1 and the property kinds are 1 to 12, so 0 is unused and matches no member.
        /// </summary>
        None = -1,
        DailyData = 1,
        Investments = 2,
        MonthlyHistory = 3,
        Ownership = 4,
        ProjectionsAll = 5,
        FiscalModels = 6,
        EcoOptions = 7,
        GeneralInfo = 8,
        TestData = 9,
        Prices = 10,
        Expenses = 11,
        Shrinkage = 12,
    }
    #endregion

    /// <summary>
    /// Declaring Dispose here does not make an implementer an IDisposable, so a using statement
    /// only accepts the type if it also implements IDisposable.
    /// </summary>
    public interface IDisposableComponent
    {
        void Dispose();
    }

    public interface ISearchableComponent
    {
        bool ActivateSearch();
    }

    public interface ISaveableForm
    {
        bool HasChanges { get; }
        /// <summary>
        /// The default reloadCase = true is compiled into each call site, so a call with no
        /// argument passes true whatever an implementation declares.
        /// </summary>
        void SaveChanges(bool reloadCase = true);
        void CancelChanges();
    }

    public interface IEditFormContainer
    {
        /// <summary>
        /// The content is a WPF UIElement, so callers need a reference to the WPF assemblies.
        /// </summary>
        void SetContent(System.Windows.UIElement element);
        void ChildrenDispose();
    }

    public interface IReloadCase
    {
        /// <summary>
        /// The case, the scenario and whether graphs reload are all passed together, and
        /// ReloadGraphs covers the graphs-only path.
        /// </summary>
        void ReloadCaseId(int caseId, int scenarioId, bool reloadGraphs);
        void ReloadGraphs();
    }

    public interface IGraphLoader
    {
        /// <summary>
        /// slotNumber defaults to -1 when omitted, while NewTemplatedGraph and
        /// NewNormalizedCurveGraph require an explicit slot.
        /// </summary>
        void NewGraph(GraphStyleEnum graphStyle, SpecialtyGraphEnum specialtyGraphEnum, string label, int slotNumber = -1);
        void NewTemplatedGraph(GraphStyleEnum graphStyle, int graphTemplateId, string label, int slotNumber, bool saveAsNewTemplate);
        void NewNormalizedCurveGraph(string label, int productId, int slotNumber);
        bool InNormalizedCurveGraphsMode();
        void EditGraphName(object model);
        string DailyDataRangeLabel();
        void UpdateGraph(int controlId);
        void RemoveGraph(int graphId);
    }

    /// <summary>
    /// An implementer must supply every member of IReloadCase and IGraphLoader in addition to the
    /// members declared here.
    /// </summary>
    public interface IMainWindow : IReloadCase, IGraphLoader
    {
        void LoadSelectedViewLayout(bool reselectActiveForm = false);
        void RefreshAfterMerge();
        void PrepareLists();
        void SaveSelectedViewLayout();
        void SaveNewSelectedViewLayout();
        bool SelectViewLayout(string name);
        PRIVARA.Constants.PhdSqlConnStrCl OpenMergeConnectDialog();
        void CloseLoginWindow();
        void OpenProductsConfigurationDialog();
        void OpenOptionsDialog();
        bool InSingleUser { get; set; }
        void ImportCases();
        void TogglePinCasesList();
        void TogglePinFormsList();
        void ToggleMaximizeMode();
        void RecompletionOffsetChanged(int pCaseId);
        string SelectedRibbonTab { get; }
        /// <summary>
        /// Both out parameters must be assigned by any implementation before it returns, as C#
        /// requires for out arguments.
        /// </summary>
        void GetActiveScenarioData(out System.Collections.IEnumerable collection, out object activeScenario);
        void SetActiveScenario(object scenario);
        System.Windows.Window LoginScreen { get; }
    }
}
