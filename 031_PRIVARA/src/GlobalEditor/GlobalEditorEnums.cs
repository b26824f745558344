/*
 * Defines the integer-coded choices the global editor works with: list actions, step input kinds,
 * general actions, option categories and column kinds. Every member has an explicit value, so a
 * cast from an integer picks a member by that value and not by its position in the list. Gaps in
 * the numbering, such as 200, 210 and 220 in GeneralAction, leave room for members to be added
 * between existing ones without renumbering them.
 */
using System;

namespace PRIVARA.GlobalEditor {
    /// <summary>
    /// None is -1, so an unset action can be told apart from a real one. The values skip 9 to 11,
    /// 13 and 14, so casting those integers yields an unnamed value.
    /// </summary>
    public enum ActionListTypeEnum {
        None = -1,
        ApplyReplace = 1,
        Apply = 2,
        EnableDisable = 3,
        Replace = 4,
        AlignForce = 5,
        Clear = 6,
        ClearAdjust = 7,
        DeepWater = 8,
        Update = 12,
        ApplyRemove = 15,
        aReplace = 16,
    }
    /// <summary>
    /// The values rise in steps of 100, with halfway values such as 550 and 650 for variants placed
    /// next to their base kind.
    /// </summary>
    public enum ActionStepTypeEnum {
        StringOperators = 100,
        TextEntry = 200,
        DropList = 300,
        Date = 400,
        NumericEntry = 500,
        NumericEntryInt = 550,
        NumericSpin = 600,
        Percentage = 650,
        DateEntry = 700,
        DateSpin = 800,
        LinkDate = 850,
        NumericOperators = 900,
        MultiLineEntry = 1000,
        StaticText = 1100,
    }
    /// <summary>
    /// The only named value is -1, which a caller can pass in place of a product to mean every
    /// product.
    /// </summary>
    public enum AutoFitProduct {
        AllProducts = -1,
    }
    /// <summary>
    /// Replace is listed before Disable but holds the larger value (330 against 320), so
    /// comparisons and sorting follow the numbers and not the order written here.
    /// </summary>
    public enum GeneralAction {
        None = -1,
        Apply = 200,
        ReplaceEntire = 210,
        ReplaceMatch = 220,
        Enable = 300,
        Replace = 330,
        Disable = 320,
        ApplyDollar = 400,
        ApplyPercent = 420,
        ClearAll = 500,
        ClearAfter = 520,
        ClearBefore = 540,
        Force = 600,
        Connect = 700,
        Disconnect = 720,
        LinkDateAdd = 900,
        LinkDateChange = 920,
        LinkDateRemove = 940,
        /// <summary>
        /// This will add/copy model to cases.
        /// </summary>
        ApplyModel = 1000,
        /// <summary>
        /// This will remove model from cases.
        /// </summary>
        RemoveModel = 1010,
        /// <summary>
        /// This will completely remove record.
        /// </summary>
        DeleteModel = 1020,
        /// <summary>
        /// This will delete and then copy model to cases.
        /// </summary>
        ReplaceModel = 1200,
        Lock = 3000,
        Unlock = 3010,

        ApplyFiscalModel = 4010,
        RemoveFiscalModel = 4020,
        ReplaceFiscalModel = 4030,
        ClearFiscalModels = 4040,

        ShowQualifier = 5100,
        HideQualifier = 5110,
        ShowScenario = 5200,
        HideScenario = 5210,

        ApplyGraphModel = 5500,
        RemoveGraphModel = 5510,

        ApplyEnergyModel = 6010,

        ClearAllMemos = 8000,
        ClearByDateMemos = 8010,

        AddProduct = 8020,
        DeleteProduct = 8030,
    }
    /// <summary>
    /// Values run from 0 to 17 with no gaps, so each integer in that range maps to exactly one
    /// option.
    /// </summary>
    public enum GeOptions {
        GenInfo = 0,
        Eco = 1,
        Prices = 2,
        Expenses = 3,
        Taxes = 4,
        Products = 5,
        Projections = 6,
        ProjectionFormula = 7,
        CashFromula = 8,
        GraphLayouts = 9,
        GraphProducts = 10,
        Ownership = 11,
        GroupEco = 12,
        Misc = 13,
        CaseProfile = 14,
        MonthlyHistory = 15,
        TestData = 16,
        PhaseConfiguration = 17
    }
    public enum GeColumnTypes {
        Entry = 100,
        Numeric = 101,
        NumericSpin = 102,
        DateTime = 103,
        DropList = 104,
    }
}
