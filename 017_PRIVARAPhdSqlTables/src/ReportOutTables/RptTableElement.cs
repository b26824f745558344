/*
 * Describes report table columns and the aggregation rules of product columns, and supplies six
 * default key columns. RptTableElement orders by label, ignoring case, and then by sequence.
 * sumMaxByType orders by label alone; productTypeList sorts its rules with that ordering, and
 * multiScenRptQueries binary-searches them with it.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.ReportOutTables
{
    public class RptTableElement : IComparable<RptTableElement>
    {

        public string Label { get; set; }
        public int Sequence { get; set; }
        public string colLabel { get; set; }
        public string colType { get; set; }
        public bool PkCol { get; set; }
        public int MaxSize { get; set; }
        public string DefaultValue { get; set; }

        public RptTableElement()
        {
        }
        public RptTableElement( string label, int seq, string colLabel, string colType, int maxSize, bool pk = false)
        {
            this.Label = label;
            this.Sequence = seq;
            this.colLabel = colLabel;
            this.colType = colType;
            this.PkCol = pk;
            this.MaxSize = maxSize;
        }

        /// <summary>
        /// Copies the label, sequence, column name, type and key flag, but sets MaxSize to 0 and
        /// leaves DefaultValue null. The two-argument form carries a size across.
        /// </summary>
        public RptTableElement(RptTableElement ele)
        {
            this.Label = ele.Label;
            this.Sequence = ele.Sequence;
            this.colLabel = ele.colLabel;
            this.colType = ele.colType;
            this.PkCol = ele.PkCol;
            this.MaxSize = 0;
        }

        public RptTableElement(RptTableElement ele, int maxSize)
        {
            this.Label = ele.Label;
            this.Sequence = ele.Sequence;
            this.colLabel = ele.colLabel;
            this.colType = ele.colType;
            this.PkCol = ele.PkCol;
            this.MaxSize = maxSize;
        }


        /// <summary>
        /// Example: ("caselist", 200) sorts after ("CaseList", 100), because the labels compare
        /// equal when case is ignored and 200 &gt; 100.
        /// </summary>
        public int CompareTo(RptTableElement inStruc)
        {
            int comp = string.Compare(this.Label, inStruc.Label, true);
            if (comp == 0)
            {
                comp = this.Sequence.CompareTo(inStruc.Sequence);
            }
            return comp;
        }

        /// <summary>
        /// Same ordering as CompareTo, with both sides passed as arguments.
        /// </summary>
        public int Compare(RptTableElement ls, RptTableElement rs)
        {
            int comp = string.Compare(ls.Label, rs.Label, true);
            if (comp == 0)
            {
                comp = ls.Sequence.CompareTo(rs.Sequence);
            }
            return comp;
        }
    }

    public static class RptClDefine
    {
        public static List<RptTableElement> DefaultEconColumns;
        public const string fiscalYearLbl = "FiscalYears";
        /// <summary>
        /// The six defaults are ReportRunCaseId, ReportId, EcoDate, BaseIncr, Scenario and
        /// FiscalYears, all marked as key columns. These are the same leading names, in the same
        /// order, that the merge builders write. Their rising sequence numbers under one label keep
        /// that order when the list is sorted.
        /// </summary>
        static RptClDefine()
        {
            DefaultEconColumns = new List<RptTableElement>();
            DefaultEconColumns.Add(new RptTableElement("CaseList", 100, "ReportRunCaseId", "int", 0, true));
            DefaultEconColumns.Add(new RptTableElement("CaseList", 200, "ReportId", "int", 0, true));
            DefaultEconColumns.Add(new RptTableElement("CaseList", 300, "EcoDate", "Date", 0, true));
            DefaultEconColumns.Add(new RptTableElement("CaseList", 325, "BaseIncr", "bit", 0, true));
            DefaultEconColumns.Add(new RptTableElement("CaseList", 328, "Scenario", "char(60)", 0, true));
            DefaultEconColumns.Add(new RptTableElement("CaseList", 329, fiscalYearLbl, "int", 0, true));

        }
    }

    /// <summary>
    /// One column's aggregation rule. columnAgg is the SQL function name written before the column,
    /// and ApplyMultiplier equal to 1 asks for the column to be scaled by the run's multiplier.
    /// </summary>
    public class sumMaxByType:IComparable<sumMaxByType>
    {
        public string Label { get; set; }
        public int typeOf { get; set; }
        public string columnAgg { get; set; }
        public int ApplyMultiplier { get; set; }
        /// <summary>
        /// Compares labels only, ignoring case. BinarySearch needs the list sorted by this same
        /// rule, and with duplicate labels it may return any one of them.
        /// </summary>
        public int CompareTo(sumMaxByType struc)
        {
            return string.Compare(this.Label, struc.Label, true);
        }
    }
    
}
