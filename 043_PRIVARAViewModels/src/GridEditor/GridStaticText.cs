/*
 * Holds, as compile-time constants, the header texts the grid editor's tables use for their
 * columns, plus a few fixed cell values such as model names, the initial reversion, an unknown
 * placeholder and a default of twelve months. Code that builds or matches those columns can refer
 * to one shared spelling.
 */
namespace PRIVARA.ViewModels.GridEditor
{
    /// <summary>
    /// Column names of the grid editor's tables and the fixed texts shown in their cells.
    /// </summary>
    public static class GridStaticText
    {
        /// <summary>
        /// Because these are const, each value is copied into the code of any assembly that reads
        /// it, so a changed text reaches that assembly only once it is rebuilt.
        /// </summary>
        public const string COLUMN_CASEID = "Case ID";
        /// <summary>
        /// Differs from COLUMN_CASEID only in the case of its last letter, so a case-sensitive
        /// comparison treats the two as separate columns.
        /// </summary>
        public const string COLUMN_CASEIDALT = "Case Id";
        public const string COLUMN_CASENAME = "Case Name";
        public const string COLUMN_ORIGCASENAME = "OrigCaseName";
        public const string COLUMN_DELETEDCASES = "Deleted Cases";
        public const string COLUMN_DATE = "Date";
        public const string COLUMN_TIME = "Time";
        public const string COLUMN_SPUDDATE = "Spud Date";
        public const string COLUMN_FIELD = "Field";
        public const string COLUMN_RESERVOIR = "Reservoir";
        public const string COLUMN_PRODUCT = "Product";
        public const string COLUMN_STREAM = "Stream";
        public const string COLUMN_DECKTYPE = "Deck Type";
        public const string COLUMN_MODEL = "Model";
        public const string COLUMN_UNITNAME = "Unit";
        public const string COLUMN_SEQUENCE = "Sequence";
        public const string COLUMN_MONTHS = "Months";
        public const string COLUMN_SEGMENTDATE = "Segment Date";
        public const string COLUMN_SEGMENTMONTHS = "Segment Months";
        public const string COLUMN_SEGMENTVALUE = "Segment Value";
        public const string COLUMN_CAPVALUE = "Cap Value";
        public const string COLUMN_VARNAME = "Variable";
        public const string COLUMN_VARTYPE = "Variable Type";
        public const string COLUMN_INVNAME = "Investment Name";
        public const string COLUMN_INVCATEGORY = "Investment Category";
        public const string COLUMN_INVDATE = "Investment Date";
        public const string COLUMN_INSERVICEDATE = "In Service Date";
        public const string COLUMN_INVMULTIPLIER = "Multiplier";
        public const string COLUMN_TANAMOUNT = "Tangible Amount";
        public const string COLUMN_INTAMOUNT = "Intangible Amount";
        public const string COLUMN_CUSTOMIZE_INVESTMENTS = "Customize";
        public const string COLUMN_CUSTOMVALUE_INVESTMENTS = "Custom Value";

        public const string MODEL_CASESPECIFIC = "Case Specific";
        public const string MODEL_EXPCUMLIMIT = "ECL";
        public const string MODELTYPE_MULTISEG = "Multi-Segment";
        public const string VARTYPE_MULTISEGONLY = "Multi-Segment Only";
        public const string REVERSION_INITIAL = "Initial";
        public const string UNKNOWN_GENERIC = "Unknown";
        /// <summary>
        /// Text and integer forms of the same default of 12; change both together or they disagree.
        /// </summary>
        public const string MONTHSPERSECVALUE_DEFAULT = "12";
        public const int MONTHSPERSECVALUE_DEFAULT_INT = 12;
    }
}
