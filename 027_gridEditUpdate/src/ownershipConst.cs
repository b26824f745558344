/*
 * Maps the columns of a staged ownership result set to positions, and holds one row of it as an
 * OwnershipStruc. PrimeOrdinals asks the reader for each label's ordinal through GetOrdinal and
 * stores it in a static field. The positions are therefore shared by the whole process and are
 * replaced whenever another reader is primed. Unlike DeckConst, every label here is required, and
 * the date column has a fixed label.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace gridEditUpdate
{
    /// <summary>
    /// Column ordinals for the staged ownership rows. The Pos fields stay zero until
    /// PrimeOrdinals has run against a reader of the staged table.
    /// </summary>
    public static class ownerwshipConst
    {
        /// <summary>
        /// Each Pos field is the zero-based column index of its matching Lbl constant, and a single
        /// set of them serves every ownership reader.
        /// </summary>
        public static int CaseCaseIdPos;
        public static int origcaseidPos;
        public static int parentIdPos;
        public static int CaseNamePos;
        public static int CaseOwnershipIdPos;
        public static int OwnerCaseIdPos;
        public static int CorpQualifierIdPos;
        public static int SequencePos;
        public static int ReversionTypePos;
        public static int InitialBalancePos;
        public static int WIPos;
        public static int RIPos;
        public static int NRIPos;
        public static int ORRIPos;
        public static int DiscountRatePos;
        public static int InterestTypePos;
        public static int CorpProductIdPos;
        public static int NPIAdjNetVolumePos;
        public static int InterestRatePos;
        public static int ReversionValuePos;
        public static int IncludeInvestmentsPos;
        public static int ld_LinkDateIdPos;
        public static int ld_caseCaseIdPos;
        /// <summary>
        /// LinkDatePos is filled from LinkDateLbl, "Rev. Date", which stays the same for every row
        /// and reader.
        /// </summary>
        public static int LinkDatePos;
        public static int ld_LinkTypePos;
        public static int ld_OffsetPos;
        public static int ld_ProductIdPos;
        public static int ld_LinkSegmentPos;
        public static int ld_cumValPos;
        public static int ld_InvalidPos;
        public static int LinkDateStrPos;
        public static int IsLinkedPos;
        public static int RecordStatusPos;

        /// <summary>
        /// Several labels differ from their field names: CaseOwnershipIdPos reads "Ownership Id",
        /// CorpQualifierIdPos reads "Qualifier Id", and ORRIPos reads "Royalty".
        /// </summary>
        public const String CaseCaseIdLbl = "Case Id";
        public const String origcaseidLbl = "OrigCaseId";
        public const String parentIdLbl = "ParentId";
        public const String CaseNameLbl = "Case Name";
        public const String CaseOwnershipIdLbl = "Ownership Id";
        public const String OwnerCaseIdLbl = "OwnerCaseId";
        public const String CorpQualifierIdLbl = "Qualifier Id";
        public const String SequenceLbl = "Sequence";
        public const String ReversionTypeLbl = "Reversion Type";
        public const String InitialBalanceLbl = "Initial Balance";
        public const String WILbl = "WI";
        public const String RILbl = "RI";
        public const String NRILbl = "NRI";
        public const String ORRILbl = "Royalty";
        public const String DiscountRateLbl = "Discount Rate";
        public const String InterestTypeLbl = "Interest Type";
        public const String CorpProductIdLbl = "CorpProductId";
        public const String NPIAdjNetVolumeLbl = "NPI Adj. Net Volume";
        public const String InterestRateLbl = "Interest Rate";
        public const String ReversionValueLbl = "Reversion Value";
        public const String IncludeInvestmentsLbl = "Include Investments";
        public const String ld_LinkDateIdLbl = "ld_LinkDateId";
        public const String ld_caseCaseIdLbl = "ld_caseCaseId";
        public const String LinkDateLbl = "Rev. Date";
        public const String ld_LinkTypeLbl = "ld_LinkType";
        public const String ld_OffsetLbl = "ld_Offset";
        public const String ld_ProductIdLbl = "ld_ProductId";
        public const String ld_LinkSegmentLbl = "ld_LinkSegment";
        public const String ld_cumValLbl = "ld_cumVal";
        public const String ld_InvalidLbl = "ld_Invalid";
        public const String LinkDateStrLbl = "LinkDateStr";
        public const String IsLinkedLbl = "IsLinked";
        public const String RecordStatusLbl = "RecordStatus";

        /// <summary>
        /// Call once per reader, before reading rows by position. GetOrdinal throws
        /// IndexOutOfRangeException if a label is missing from the result set.
        /// </summary>
        public static void PrimeOrdinals(SqlDataReader reader)
        {
            // The lookups run in order, and the first missing label throws out of the method. The
            // fields before it then already hold this reader's positions, while the fields after
            // it keep what the last successful call left.
            CaseCaseIdPos = reader.GetOrdinal(CaseCaseIdLbl);
            origcaseidPos = reader.GetOrdinal(origcaseidLbl);
            parentIdPos = reader.GetOrdinal(parentIdLbl);
            CaseNamePos = reader.GetOrdinal(CaseNameLbl);
            CaseOwnershipIdPos = reader.GetOrdinal(CaseOwnershipIdLbl);
            OwnerCaseIdPos = reader.GetOrdinal(OwnerCaseIdLbl);
            CorpQualifierIdPos = reader.GetOrdinal(CorpQualifierIdLbl);
            SequencePos = reader.GetOrdinal(SequenceLbl);
            ReversionTypePos = reader.GetOrdinal(ReversionTypeLbl);
            InitialBalancePos = reader.GetOrdinal(InitialBalanceLbl);
            WIPos = reader.GetOrdinal(WILbl);
            RIPos = reader.GetOrdinal(RILbl);
            NRIPos = reader.GetOrdinal(NRILbl);
            ORRIPos = reader.GetOrdinal(ORRILbl);
            DiscountRatePos = reader.GetOrdinal(DiscountRateLbl);
            InterestTypePos = reader.GetOrdinal(InterestTypeLbl);
            CorpProductIdPos = reader.GetOrdinal(CorpProductIdLbl);
            NPIAdjNetVolumePos = reader.GetOrdinal(NPIAdjNetVolumeLbl);
            InterestRatePos = reader.GetOrdinal(InterestRateLbl);
            ReversionValuePos = reader.GetOrdinal(ReversionValueLbl);
            IncludeInvestmentsPos = reader.GetOrdinal(IncludeInvestmentsLbl);
            ld_LinkDateIdPos = reader.GetOrdinal(ld_LinkDateIdLbl);
            ld_caseCaseIdPos = reader.GetOrdinal(ld_caseCaseIdLbl);
            LinkDatePos = reader.GetOrdinal(LinkDateLbl);
            ld_LinkTypePos = reader.GetOrdinal(ld_LinkTypeLbl);
            ld_OffsetPos = reader.GetOrdinal(ld_OffsetLbl);
            ld_ProductIdPos = reader.GetOrdinal(ld_ProductIdLbl);
            ld_LinkSegmentPos = reader.GetOrdinal(ld_LinkSegmentLbl);
            ld_cumValPos = reader.GetOrdinal(ld_cumValLbl);
            ld_InvalidPos = reader.GetOrdinal(ld_InvalidLbl);
            LinkDateStrPos = reader.GetOrdinal(LinkDateStrLbl);
            IsLinkedPos = reader.GetOrdinal(IsLinkedLbl);
            RecordStatusPos = reader.GetOrdinal(RecordStatusLbl);
        }
    }

    /// <summary>
    /// One staged ownership row, plus one adjustment entry per adjusted product.
    /// </summary>
    public class OwnershipStruc
    {
        /// <summary>
        /// The fields match the Pos columns: ids and flags are ints, amounts and rates are doubles,
        /// and text columns such as ReversionType, InterestType and IncludeInvestments are strings.
        /// </summary>
        public int CaseCaseId;
        public int origcaseid;
        public int parentId;
        public String CaseName;
        public int CaseOwnershipId;
        public int OwnerCaseId;
        public int CorpQualifierId;
        public int Sequence;
        /// <summary>
        /// ReversionType holds the label text; ReversionLabels.getReversionId turns it into an id,
        /// with 0 for the initial reversion.
        /// </summary>
        public String ReversionType;
        public double InitialBalance;
        public double WI;
        public double RI;
        public double NRI;
        public double ORRI;
        /// <summary>
        /// NPI has no position or label in ownerwshipConst, so PrimeOrdinals gives it no column.
        /// </summary>
        public double NPI;
        public double DiscountRate;
        /// <summary>
        /// For example, InterestType "n/a " with a ReversionType of id 0 passes validInterestType
        /// once trimmed, while the same value with any other reversion fails.
        /// </summary>
        public String InterestType;
        public int CorpProductId;
        public String NPIAdjNetVolume;
        public double InterestRate;
        public double ReversionValue;
        public String IncludeInvestments;
        public int ld_LinkDateId;
        public int ld_caseCaseId;
        public String LinkDate;
        public int ld_LinkType;
        public int ld_Offset;
        public int ld_ProductId;
        public int ld_LinkSegment;
        public double ld_cumVal;
        /// <summary>
        /// ld_Invalid and IsLinked are int flags, and trueFalseCheck.CheckValue, 1, is their set
        /// value.
        /// </summary>
        public int ld_Invalid;
        public String LinkDateStr;
        public int IsLinked;
        /// <summary>
        /// Compared with the recordStatus values: 0 for a row with no case edits, 3 for a deleted
        /// case.
        /// </summary>
        public int RecordStatus;
        /// <summary>
        /// The class does not create this list, so it is null until some code assigns one.
        /// </summary>
        public List<adjProducts> adjustmentProducts;
    }
}
