/*
 * Describes one result shape for investment rows: the select text, a label for each column, and a
 * static ordinal slot for each column. PrimeOrdinals fills the slots from an open reader. After
 * priming, callers read a row by position through the Pos fields. investmentStruc holds one row,
 * with one field for each of the 34 columns. The ordinals are static and shared by every user, so
 * each priming overwrites the last one. Reading before any priming uses 0 for every column.
 */
using System;
using System.Data.SqlClient;

namespace gridEditUpdate
{
    public static class investmentConst
    {        
        public const String selectStatment = @"select [Case ID] ,[OrigCaseId] ,[ParentId], [Case Name] ,[CaseInvestmentId] ,[ci_CaseCaseId] ,[CorpQualifierId]
              ,[ownershipQid], [DepreciationCatId], [Investment Category], [ci_linkDateId], [Investment Name]
              ,[Eco Indicators], [In Service], [Intangible Amount], [Tangible Amount], [Investment Multiplier]
              ,[Sequence], [Enable Cust. Interest], [Custom Interest], [ld_LinkDateId], [ld_caseCaseId]
              ,[Inv. Date], [ld_LinkType], [ld_Offset], [ld_ProductId], [ld_LinkSegment], [ld_cumVal]
              ,[ld_Invalid], [LinkDateStr], [FillerRow], [IsLinked], [RecordStatus], [SysId]
       from #tableName# gei
       where gei.[Case id] = @inCaseId; ";
              
        /// <summary>
        /// One slot per selected column. Each stays 0 until PrimeOrdinals runs, so using a slot
        /// earlier reads the first column instead.
        /// </summary>
        public static int CaseIdPos;
        public static int origCaseIdPos;
        public static int parnetIdPos;
        public static int CaseNamePos;
        public static int CaseInvestmentIdPos;
        public static int ci_CaseCaseIdPos;
        public static int CorpQualifierIdPos;        
        public static int ownershipQidPos;
        public static int DepreciationCatIdPos;
        public static int InvestmentCategoryPos;
        public static int ci_linkDateIdPos;
        public static int InvestmentNamePos;
        public static int EcoIndicatorsPos;
        public static int InServicePos;
        public static int IntangibleAmountPos;
        public static int TangibleAmountPos;
        public static int InvestmentMultiplierPos;
        public static int SequencePos;
        public static int EnableCustInterestPos;
        public static int CustomInterestPos;
        public static int ld_LinkDateIdPos;
        public static int ld_caseCaseIdPos;
        public static int LinkDatePos;
        public static int ld_LinkTypePos;
        public static int ld_OffsetPos;
        public static int ld_ProductIdPos;
        public static int ld_LinkSegmentPos;
        public static int ld_cumValPos;
        public static int ld_InvalidPos;
        public static int LinkDateStrPos;
        public static int FillerRowPos;
        public static int isLinkedPos;
        public static int RecordStatusPos;
        public static int SysIdPos;
        

        /// <summary>
        /// These names are resolved with GetOrdinal, which tries an exact match first and then one
        /// that ignores case. That is how "Case Id" finds [Case ID] and "parentId" finds
        /// [ParentId]. LinkDateLbl is "Inv. Date", the name the query uses for that column.
        /// </summary>
        public const String CaseIdLbl = "Case Id";
        public const String origCaseIdLbl = "origCaseId";
        public const String parnetIdLbl = "parentId";
        public const String CaseNameLbl = "Case Name";
        public const String CaseInvestmentIdLbl = "CaseInvestmentId";
        public const String ci_CaseCaseIdLbl = "ci_CaseCaseId";
        public const String CorpQualifierIdLbl = "CorpQualifierId";        
        public const String ownershipQidLbl = "ownershipQid";
        public const String DepreciationCatIdLbl = "DepreciationCatId";
        public const String InvestmentCategoryLbl = "Investment Category";
        public const String ci_linkDateIdLbl = "ci_linkDateId";
        public const String InvestmentNameLbl = "Investment Name";
        public const String EcoIndicatorsLbl = "Eco Indicators";
        public const String InServiceLbl = "In Service";
        public const String IntangibleAmountLbl = "Intangible Amount";
        public const String TangibleAmountLbl = "Tangible Amount";
        public const String InvestmentMultiplierLbl = "Investment Multiplier";
        public const String SequenceLbl = "Sequence";
        public const String EnableCustInterestLbl = "Enable Cust. Interest";
        public const String CustomInterestLbl = "Custom Interest";
        public const String ld_LinkDateIdLbl = "ld_LinkDateId";
        public const String ld_caseCaseIdLbl = "ld_caseCaseId";
        public const String LinkDateLbl = "Inv. Date";
        public const String ld_LinkTypeLbl = "ld_LinkType";
        public const String ld_OffsetLbl = "ld_Offset";
        public const String ld_ProductIdLbl = "ld_ProductId";
        public const String ld_LinkSegmentLbl = "ld_LinkSegment";
        public const String ld_cumValLbl = "ld_cumVal";
        public const String ld_InvalidLbl = "ld_Invalid";
        public const String LinkDateStrLbl = "LinkDateStr";
        public const String FillerRowLbl = "FillerRow";
        public const String IsLinkedLbl = "IsLinked";
        public const String RecordStatusLbl = "RecordStatus";
        public const String SysIdLbl = "SysId";


        /// <summary>
        /// Looks up each label's position in the reader's current result set and stores it in the
        /// matching static slot. GetOrdinal throws IndexOutOfRangeException when a name is absent.
        /// In that case the earlier slots are already updated and the later ones keep their old
        /// values. Each lookup is by name, so the order of assignments does not matter; isLinked is
        /// set before FillerRow here, unlike in the select list.
        /// </summary>
        public static void PrimeOrdinals(SqlDataReader reader)
        {
            CaseIdPos = reader.GetOrdinal(CaseIdLbl);
            origCaseIdPos = reader.GetOrdinal(origCaseIdLbl);
            parnetIdPos = reader.GetOrdinal(parnetIdLbl);
            CaseNamePos = reader.GetOrdinal(CaseNameLbl);
            CaseInvestmentIdPos = reader.GetOrdinal(CaseInvestmentIdLbl);
            ci_CaseCaseIdPos = reader.GetOrdinal(ci_CaseCaseIdLbl);
            CorpQualifierIdPos = reader.GetOrdinal(CorpQualifierIdLbl);            
            ownershipQidPos = reader.GetOrdinal(ownershipQidLbl);
            DepreciationCatIdPos = reader.GetOrdinal(DepreciationCatIdLbl);
            InvestmentCategoryPos = reader.GetOrdinal(InvestmentCategoryLbl);
            ci_linkDateIdPos = reader.GetOrdinal(ci_linkDateIdLbl);
            InvestmentNamePos = reader.GetOrdinal(InvestmentNameLbl);
            EcoIndicatorsPos = reader.GetOrdinal(EcoIndicatorsLbl);
            InServicePos = reader.GetOrdinal(InServiceLbl);
            IntangibleAmountPos = reader.GetOrdinal(IntangibleAmountLbl);
            TangibleAmountPos = reader.GetOrdinal(TangibleAmountLbl);
            InvestmentMultiplierPos = reader.GetOrdinal(InvestmentMultiplierLbl);
            SequencePos = reader.GetOrdinal(SequenceLbl);
            EnableCustInterestPos = reader.GetOrdinal(EnableCustInterestLbl);
            CustomInterestPos = reader.GetOrdinal(CustomInterestLbl);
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
            isLinkedPos = reader.GetOrdinal(IsLinkedLbl);
            FillerRowPos = reader.GetOrdinal(FillerRowLbl);
            RecordStatusPos = reader.GetOrdinal(RecordStatusLbl);
            SysIdPos = reader.GetOrdinal(SysIdLbl);
        }

        /// <summary>
        /// Returns only 6 of the 34 columns. PrimeOrdinals cannot run on a reader from this query,
        /// because GetOrdinal would throw at the first missing label, "parentId". With no order by,
        /// which row top 1 picks is not fixed.
        /// </summary>
        public const String topRowSelectStatment = @"select top 1 [Case ID] ,[OrigCaseId], [CorpQualifierId] ,[FillerRow], [RecordStatus], [SysId]
      from #tableName# gei; ";

    }

    /// <summary>
    /// Has one field per column of selectStatment, in the same order. Numeric columns are int or
    /// double and text columns are String; for example, EnableCustInterest is a String while
    /// CustomInterest is a double. LinkDate corresponds to the "Inv. Date" column.
    /// </summary>
    public class investmentStruc
    {
        public int CaseId;
        public int origCaseId;
        public int parentId;
        public String CaseName;
        public int CaseInvestmentId;
        public int ci_CaseCaseId;
        public int CorpQualifierId;        
        public int ownershipQid;
        public int DepreciationCatId;
        public String InvestmentCategory;
        public int ci_linkDateId;
        public String InvestmentName;
        public int EcoIndicators;
        public int InService;
        public double IntangibleAmount;
        public double TangibleAmount;
        public double InvestmentMultiplier;
        public int Sequence;
        public String EnableCustInterest;
        public double CustomInterest;
        public int ld_LinkDateId;
        public int ld_caseCaseId;
        public String LinkDate;
        public int ld_LinkType;
        public int ld_Offset;
        public int ld_ProductId;
        public int ld_LinkSegment;
        public double ld_cumVal;
        public int ld_Invalid;
        public String LinkDateStr;
        public int FillerRow;
        public int IsLinked;
        public int RecordStatus;
        public int SysId;
    }
}
