/*
 * Enumerations and label constants used by the grid editor to choose a data area, a control kind,
 * a row position, a sort order and an update outcome. Members carry explicit values, so a cast
 * from a stored integer maps by value. The label class supplies display text and a date format
 * pattern.
 */
using System;

namespace PRIVARA.GlobalEditor {
    /// <summary>
    /// Ownership is listed out of numeric order with the value 4. Values 8 and 10 are unused.
    /// </summary>
    public enum GridOptions {
        None = -1,
        DailyData = 1,
        Expenses = 2,
        GeneralInfo = 3,
        Investments = 5,
        ProductGravity = 6,
        MonthlyHist = 7,
        Ownership = 4,
        Revenue = 9,
        TestData = 11,
        Shrinkage = 12,
        PriceEscalation = 13,
        PriceDifferential = 14,
        EcoOptions = 15,
        WellboreCompletions = 16,
        StaticVariables = 17,
        DeckModels = 18
    }
    public static class GridEditLabels {
        public const string eclLabel = "ecl";
        /// <summary>
        /// A .NET custom format of two-digit month, two-digit day and four-digit year. In that
        /// format "/" is replaced by the current culture's date separator.
        /// </summary>
        public const string dateFormatLabel = "MM/dd/yyyy";

        public const string ldTypeLabel = "ld_LinkType";
        public const string lengthLabel = "# of Months";

        /// <summary>
        /// Each abbreviation ends with a space, so a label can be appended directly after it.
        /// </summary>
        public const string investmentAbbr = "Inv. ";
        public const string priceAbbr = "Pri. ";
        public const string ownershipAbbr = "Rev. ";
        public const string expenseAbbr = "Exp. ";
        public const string shrinkageAbbr = "Shr. ";

        public const string dateLabel = "Date";
        public const string sequenceLabel = "Sequence";

        public const string priceLabel = "Price";
        public const string expenseLabel = "Expense";
        public const string shrinkageLabel = "Shrinkage";
    }
    /// <summary>
    /// These values start at 0, so a column with no stored control type comes out as String.
    /// </summary>
    public enum GridEditControlEnum {
        String = 0,
        NumericInteger = 1,
        NumericDouble = 2,
        Date = 3,
        LinkDate = 4,
        Bool = 5
    }
    public enum GridEditSourceEnum {
        ProductsList = 1
    }
    public enum GridAddRowPositionEnum {
        Above = 0,
        Below = 1
    }
    public enum GridEditSortOrder {
        bySequence = 0,
        byLabel = 1
    }
    public enum GridTableEnum {
        None = -1,
        MonthlyProduction = 1,
        DailyProduction = 2
    }
    public enum GridUpdateStatus {
        Nothing = 0,
        Success = 1,
        Fail = 2
    }
    public enum SubGridOptions {
        None = -1,
        Expenses = 1,
        OpCosts = 2,
        EnergyFactor = 3,
        PriceDifferential = 4,
        PriceEscalation = 5,
        Prices = 6,
    }

    public static class autoFitLabels {
        public const string standardType = "Standard";
        public const string forceExponent = "Force Exponential";
    }
    /// <summary>
    /// Positions, starting at 0, of three default values in an indexed collection: Dm first, then
    /// the minimum and maximum b factor.
    /// </summary>
    public enum autoDefaultsPositions {
        Dm = 0,
        minBfactor = 1,
        maxBfactor = 2,
    }
}
