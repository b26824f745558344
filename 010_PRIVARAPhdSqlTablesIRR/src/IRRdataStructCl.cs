/*
 * Defines the in-memory shapes for case hierarchy data: label trees of parameter types, categories
 * and subcategories, column positions and header labels, and case records ordered by their
 * hierarchy node. IRRBaseStruct and lookUpCase parse their LinkNode string into a SqlHierarchyId
 * whenever it is set. Their default ordering follows that id, so sorting puts a node before its
 * descendants in depth-first order. lookUpCaseById gives a second order for lookUpCase, by case
 * id. The label classes sort by Label, ignoring case.
 */
using Microsoft.SqlServer.Types;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.IRR{
    public class incrCategoryTypes:IComparable<incrCategoryTypes>
    {
        public string Label { get; set; }
        /// <summary>
        /// Created by the constructor, so it is never null on a new instance.
        /// </summary>
        public List<string> subcategories;
        public int CompareTo(incrCategoryTypes struc)
        {
            // Case is ignored, so "Revenue" and "revenue" compare as 0.
            return string.Compare(this.Label, struc.Label, true);
        }

        public incrCategoryTypes(string label)
        {
            this.Label = label;
            subcategories = new List<string>();
        }

    }
    public class incrPrmsType:IComparable<incrPrmsType>
    {
        public string Label { get; set; }
        public List<incrCategoryTypes> categories;

        public incrPrmsType(string lbl)
        {
            this.Label = lbl;
            this.categories = new List<incrCategoryTypes>();
        }
        public int CompareTo(incrPrmsType struc)
        {
            return string.Compare(this.Label, struc.Label, true);
        }
    }

    public class incrPrmsTypes
    {
        /// <summary>
        /// Stays null until the first Add, so an instance that never had a label added has no list
        /// to enumerate.
        /// </summary>
        public List < incrPrmsType > prmsTypes;
        public void Add(string label)
        {
            if (prmsTypes == null)
            {
                prmsTypes = new List<incrPrmsType>();
            }

            // No check for an existing label is made, so adding the same label twice gives two
            // entries.
            prmsTypes.Add(new incrPrmsType(label));
        }
    }

    public static class IRRBaseConst
    {
        /// <summary>
        /// Linklvl reuses these two values for its Parent and Child members.
        /// </summary>
        public const Int16 baseCaseLevel = 3;
        public const Int16 firstChildLevel = 4;

        /// <summary>
        /// These position fields are static and start at 0 until something assigns them; the label
        /// constants below give the matching column headers.
        /// </summary>
        public static Int32 CaseIdPos, parentCaseIdPos, CasenamePos, LinkNodePos, LinkLevelPos;
        public static Int32 ClassificationPos, CategoryPos, SubcategoryPos, CaseTypePos,OffsetPos,AbbrPos;

        public const string CaseIdLbl = "CaseId";
        public const string parentCaseIdLbl = "parentCaseId";
        public const string CasenameLbl = "Case name";
        public const string LinkNodeLbl = "NewPath";
        public const string LinkLevelLbl = "LinkLevel";

        public const string ClassificationLbl = "Classification";
        public const string CategoryLbl = "Category";
        public const string SubcategoryLbl = "Subcategory";
        public const string CaseTypeLbl = "CaseType";
        public const string OffsetLbl = "Offset";
        public const string AbbrLbl = "Abbr";

        public static Int32 MonthlyPos, ProjectionsPos,GeneralInfoPos, DailyDataPos, TestDataPos;
        public static Int32 FiscalModelsPos, InvestmentsPos, OwnershipPos, EcoOptionsPos;
        public static Int32 RevenuePos, ExpensesPos, ShrinkagePos;
        public const string MonthlyLbl = "Monthly";
        public const string ProjectionsLbl = "Projections";
        public const string GeneralInfoLbl = "General Info.";
        public const string DailyDataLbl = "Daily";
        public const string TestDataLbl = "Test";
        public const string FiscalModelsLbl = "Fiscal Models";
        public const string InvestmentsLbl = "Investments";
        public const string OwnershipLbl = "Ownership";
        public const string EcoOptionsLbl = "Eco Options";
        public const string RevenueLbl = "Revenue";
        public const string ExpensesLbl = "Expenses";
        public const string ShrinkageLbl = "Shrinkage";

        /// <summary>
        /// Unlike the Pos fields above, these start with fixed values 0 to 4.
        /// </summary>
        public static Int32 HidIndex=0, LinktypeIndex=1, ScenarioIdIndex=2, CaseIdIndex=3, childCaseIdIndex=4;
    }

    /// <summary>
    /// Link level of a case in a group: -1 when the case is not linked (getCaseNodeAndLevel,
    /// LookupCaseLevel), else the base case or first child level.
    /// </summary>
    public enum Linklvl
    {
        NotFound = -1,
        Parent = IRRBaseConst.baseCaseLevel,
        Child = IRRBaseConst.firstChildLevel
    }

    public static class IRRTempTableConst
	{
		/// <summary>
		/// Fixed column positions of the temp table rows, starting at 0.
		/// </summary>
		public static int hIdPos = 0;
		public static int GroupTypePos = 1;

		public static int ScenarioIdPos = 2;

		public static int caseIdPos = 3;

        public static int ClassificationPos = 4;
        public static int CategoryPos = 5;
        public static int SubcategoryPos = 6;
        public static int OffsetPos = 7;

        public static int FiscalModelsPos = 7;
        public static int DailyDataPos = 8;
		public static int InvestmentsPos =9;
		public static int MonthlyhistoryPos = 10;
		public static int OwnershipPos = 11;
		public static int ProjectionsPos = 12;
		public static int EcoOptionsPos = 13;
		public static int GeneralInfoPos = 14;
		public static int TestDataPos = 15;
        public static int RevenuePos = 16;
        public static int ExpensesPos = 17;
        public static int ShrinkagePos = 18;
    }

	public class IRRBaseStruct : IComparable<IRRBaseStruct>
    {
        /// <summary>
        /// Derived from LinkNode by LinkNodeToHid and used by CompareTo for ordering.
        /// </summary>
        internal SqlHierarchyId hId { get; set; }
        private string linkNode;
        public bool FilteredOut { get; internal set; }

		public Int32 caseId { get; set; }
        public Int32 parentCaseId { get; set; }
        public string Casename { get; set; }

        public string LinkNode
		{
			get
			{
				return linkNode;
			}
			set
			{
                linkNode=value;
                // Parsing happens at once, so hId always follows the string; for example "/1/2/"
                // becomes the second child under "/1/". If Parse rejects the text, the setter
                // throws after linkNode has already been stored.
                LinkNodeToHid();
			}
		}

        public void LinkNodeToHid()
        {
            hId = SqlHierarchyId.Parse(linkNode);
        }
		public Int16 LinkLevel { get; set; }

        public string Classification { get; set; }
        public string Category { get; set; }
        public Int32 CaseType { get; internal set; }
        public string Subcategory { get; set; }

		/// <summary>
		/// Not created here, so it is null until assigned.
		/// </summary>
		public phdBaseListCl<IRRBaseStruct> Descendants;

        public int CompareTo(IRRBaseStruct rs)
        {
            // The comparison is depth-first, so "/1/" sorts before "/1/2/", which sorts before
            // "/2/".
            return this.hId.CompareTo(rs.hId);
        }
    }
    public class lookUpCase: IComparable<lookUpCase>
    {
        internal SqlHierarchyId hId { get; set; }
        public Int32 caseId { get; set; }
        public Int32 parentCaseId { get; set; }
        public string Casename { get; set; }
        private string linkNode;

        public string LinkNode
        {
            get
            {
                return linkNode;
            }
            set
            {
                linkNode = value;
                // Same rule as IRRBaseStruct: hId is reparsed on every set, and a string that
                // fails to parse throws after the field is stored.
                LinkNodeToHid();
            }
        }

        public void LinkNodeToHid()
        {
            hId = SqlHierarchyId.Parse(linkNode);
        }
        public Int16 LinkLevel { get; set; }

        public phdBaseListCl<IRRBaseStruct> Descendants;

        public int CompareTo(lookUpCase rs)
        {
            // Orders by hierarchy node, in the same depth-first order as IRRBaseStruct.
            return this.hId.CompareTo(rs.hId);
        }
    }

    public class lookUpCaseById : IComparer<lookUpCase>
    {
        public int Compare(lookUpCase ls, lookUpCase rs)
        {
            // Only caseId is compared, so two entries with the same caseId count as equal whatever
            // their nodes or names.
            return (ls.caseId.CompareTo(rs.caseId));
        }
    }
}
