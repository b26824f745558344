/*
 * Declares the small value types and constant tables the engine passes around. Field-only structs
 * carry dates, rates, declines and per-product settings, and const-only structs name integer
 * codes. The data structs have no constructors or methods, so default(T) leaves doubles at 0,
 * DateTime fields at DateTime.MinValue, bools false, and string, list and array fields null.
 * Assignment copies the fields, but a copied EcoStatusStruct or PhaseConfigProduct still shares
 * its List<int> or byte[] with the original.
 */
using System;

using PRIVARA.Common;

namespace PRIVARA.PHD.EcoEngine
{
    public struct CumProjStruct
    {
        public double Qi;
        public double Qf;
        public double Cumi;
        public double Cumf;
        public double Decl;
    }

    /// <summary>
    /// A default instance has Enabled false and CutoffVal 0.
    /// </summary>
    public struct CutoffStruct
    {
        public int CorpProductId;
        public double CutoffVal;
        public bool Enabled;
    }

    /// <summary>
    /// A default instance has ecoStatus set to EcoStatus.NonEconomic, whose value is 0, not
    /// Unresolved (-1), so it reads as non-economic until the field is set. Its products list is
    /// null until one is assigned.
    /// </summary>
    public struct EcoStatusStruct
    {
        public uint mask;
        public DateTime eclDate;
        public EcoStatus ecoStatus;
        public double discValue;
        public double IROR;
        public double ROI;
        public double Payout;
        public System.Collections.Generic.List<int> products;
        public DateTime caseStartDate;
    }

    /// <summary>
    /// The values are distinct powers of two, so they combine and test as bit flags: NewECL | IsGEL
    /// gives 5, and 5 &amp; ProductUpdated gives 0.
    /// </summary>
    public struct EventMask
    {
        public const int NewECL = 1;
        public const int ProductUpdated = 2;
        public const int IsGEL = 4;
        public const int RecompletionOffsetChanged = 8;
    }

    /// <summary>
    /// These codes are sequential, not bits. ORing two of them yields another code: 1 | 2 = 3,
    /// which is BcstTextRcvd. EvtType.NewECL and EventMask.NewECL are both 1 but belong to
    /// different sets.
    /// </summary>
    public struct EvtType
    {
        public const int Shutdown = -1;
        // End Global Messages

        // Standard Messages
        public const int NewECL = 1;
        public const int TextReceived = 2;
        public const int BcstTextRcvd = 3;
        public const int ReportProgress = 4;
        public const int GroupCompileProgress = 5;
        public const int NetLicenseWarn = 6;
        public const int NetLicenseKill = 7;
        public const int MonthlyHistoryUpdated = 8;
        public const int DailyHistoryUpdated = 9;
        public const int HistoryUpdated = 10;

        // Economic Engine Messages
        public const int PetroVisual = 2000;
        public const int SelectCases = 2001;
        public const int BookmarkCases = 2002;
        public const int ActivateCase = 2003;
    }

    public struct FormulaStruct
    {
        public int CaseId;
        public int corpProductId;
        public bool rc;
        public String Formula;
    }

    /// <summary>
    /// The Gas, Oil, NGL and Water fields follow one pattern: the phase name plus EcoEUR, TechEUR,
    /// RemRsv, HistCum, FirstProd and HistEndDate. Each phase also has Init and RptDate groups of
    /// Decl, Qi and BFact, plus RptDateCum. The initial forecast method is a string per phase,
    /// while the report-date method is an int. A default EconomicStatus is NonEconomic (0).
    /// </summary>
    public struct GraphTitleStruct
    {
        public double DiscROI;
        public double DiscRate;
        public double DiscValue;
        public double EcoLifeRem;
        public double EcoLifeTotal;
        public double IROR;
        public double NonDiscROI;
        public double NonDiscValue;
        public double Payout;
        public DateTime ECL;
        public EcoStatus EconomicStatus;
        // below are the new fields added in 3A
        public double WorkingInterest;
        public double RevenueInterest;
        public double LeaseNRI;
        public DateTime MajorSOP;
        public DateTime MajorEOP;
        // new initial values
        public double NGLInitDecl;
        public double NGLInitQi;
        public double NGLInitBFact;  
        public double WaterInitDecl;  
        public double WaterInitQi;  
        public double WaterInitBFact;
        // final new values based on EUR
        public double GasEcoEUR;
        public DateTime GasFirstProd;
        public double GasRemRsv;
        public double GasTechEUR;
        public double OilEcoEUR;
        public DateTime OilFirstProd;
        public double OilRemRsv;
        public double OilTechEUR;
        public double NGLEcoEUR;
        public DateTime NGLFirstProd;
        public double NGLRemRsv;
        public double NGLTechEUR;
        public double WaterEcoEUR;
        public DateTime WaterFirstProd;
        public double WaterRemRsv;
        public double WaterTechEUR;
        public DateTime MajorFirstProd;
        public double GasInitDecl;
        public double GasInitQi;
        public double GasInitBFact;
        public double GasHistCum;
        public double OilInitDecl;
        public double OilInitQi;
        public double OilInitBFact;
        public double OilHistCum;
        public double NGLHistCum;
        public double WaterHistCum;
        public DateTime OilHistEndDate;
        public DateTime GasHistEndDate;
        public DateTime WaterHistEndDate;
        public DateTime NGLHistEndDate;
        public string GasInitForecastMethod;
        public string OilInitForecastMethod;
        public string NGLInitForecastMethod;
        public string WaterInitForecastMethod;
        public int GasRptDateForecastMethod;
        public int OilRptDateForecastMethod;
        public int NGLRptDateForecastMethod;
        public int WaterRptDateForecastMethod;
        public double GasRptDateDecl;
        public double GasRptDateQi;
        public double GasRptDateBFact;
        public double OilRptDateDecl;
        public double OilRptDateQi;
        public double OilRptDateBFact;
        public double NGLRptDateDecl;
        public double NGLRptDateQi;
        public double NGLRptDateBFact;
        public double WaterRptDateDecl;
        public double WaterRptDateQi;
        public double WaterRptDateBFact;
        public double OilRptDateCum;
        public double GasRptDateCum;
        public double NGLRptDateCum;
        public double WaterRptDateCum;
        public double MajorPhaseVariance;
    }

    /// <summary>
    /// Monthly and Daily are separate bits, 1 and 2, so both together give 3. Renumbering them
    /// would break their match with the stored typeId values.
    /// </summary>
    public struct HistoryMask
    {
        // these need to map to the typeId values in that tbl
        public const UInt32 Monthly = 1;
        public const UInt32 Daily = 2;
    }

    public struct MonHistStruct
    {
        public DateTime prodDate;
        public double value;
    }

    public struct MonthValue
    {
        public DateTime date;
        public double cum;
        public double rate;
        public double volume;
    }

    /// <summary>
    /// BinForm is an array reference, so copying this struct copies only the reference. Writing
    /// bytes through one copy changes what the other copy sees. XMLForm and StringForm are
    /// immutable strings and cannot be changed that way.
    /// </summary>
    public struct PhaseConfigProduct
    {
        public int ModelPhaseConfigProductsId;
        public int CorpProductId;
        public bool IsMajorPhase;
        public HistoryBasisEnum HistoryBasis;
        public ProjectionBasisEnum ForecastBasis;
        public String XMLForm;
        public String StringForm;
        public byte[] BinForm;
    }

    public struct ProdDates
    {
        public DateTime minHistDate;
        public DateTime maxHistDate;
        public DateTime minProjDate;
        public DateTime maxProjDate;
        public DateTime minFormDate;
        public DateTime maxFormDate;
    }

    public struct ProductConstituent
    {
        public int ConstituentProductId;
        public int ConstituentProductType;
    }

    public struct ProjLinkDate
    {
        public DateTime hardDate;
        public Link_DatesEnum linkType;
        public int offset;
        public int corpProductId;
        public int segment;
    }

    public struct ProjectionStruct
    {
        public DateTime startDate;
        public long segLength;
        public double Qi;
        public double Qf;
        public double Decline;
        public double bFactor;
        public double dMin;
    }

    public struct ScenarioRpt
    {
        public int ScenarioId;
        public int ReportId;
        public double Multiplier;
    }

    /// <summary>
    /// Describes a segment by explicit start and end dates, where ProjectionStruct gives a start
    /// date and a segLength count.
    /// </summary>
    public struct SegStruct
    {
        public double Qi;
        public DateTime StartDate;
        public double Qf;
        public DateTime EndDate;
        public double Di;
        public double bFactor;
    }

    public struct TextMsg
    {
        public String origUser;
        public String text;
    }

    // Must match the ModelProductValuesTable type constants
    struct ValType
    {
        /// <summary>
        /// The struct has no access modifier, so it is internal and these codes 1 to 7 are visible
        /// only inside this assembly. They are typed ushort, not int.
        /// </summary>
        public const ushort Short = 1;
        public const ushort Int = 2;
        public const ushort Int64 = 3;
        public const ushort Double = 4;
        public const ushort Date = 5;
        public const ushort String = 6;
        public const ushort ByteArray = 7;
    }

    public struct VolumeMultStruct
    {
        public int CorpProductId;
        public Double VolMult;
    }

    public struct YrsPastEOPStruct
    {
        public int corpProductId;
        public int yrsPastEOP;
    }
}
