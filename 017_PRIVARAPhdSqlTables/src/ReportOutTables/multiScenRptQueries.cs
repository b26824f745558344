/*
 * Assembles the pieces of a T-SQL merge that copies a scenario's per-report rows into a combined
 * target table. The pieces are a select over the source table, the source column list, the matched
 * update, the insert column list and the values list, and derived classes concatenate them in that
 * order. The select builders refresh sumMaxColumns from productTypeList, and the update builder
 * reads that field, so a select must be built for the same table before its update. Every piece
 * starts with the same six key columns and then lists the table's columns in one shared order,
 * which keeps select, source, insert and values aligned by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.ReportOutTables
{
    public class multiScenRptQueries
    {
        private const string defaultDelimiter = ", ";
        /// <summary>
        /// Scratch builders that derived classes fill and concatenate. Each build overwrites them,
        /// so two statements built at the same time on one instance overwrite each other's pieces.
        /// </summary>
        protected StringBuilder selectStmt;
        protected StringBuilder sourceStmt;
        protected StringBuilder updateStmt;
        protected StringBuilder insertStmt;
        protected StringBuilder valuesStmt;
        /// <summary>
        /// Sorted aggregation rules for the table last passed to a select builder.
        /// BuildMergeUpdateColumns reads it and is left without rules if no select was built first.
        /// </summary>
        protected List<sumMaxByType> sumMaxColumns;

        /// <summary>
        /// The six names bind by position to the select list's first six expressions, so their
        /// order must match it.
        /// </summary>
        protected const string mergeSourceBegin = "source(reportRunCaseId, ReportId, EcoDate, BaseIncr, Scenario, FiscalYears, ";
        protected const string whenUpdateBegin = " when matched then update set ";
        protected const string whenInsertBegin = " when not matched then insert(reportRunCaseId, ReportId, EcoDate, BaseIncr, Scenario, FiscalYears, ";
        protected const string valuesBegin = " values(source.reportRunCaseId, source.ReportId, source.EcoDate, source.BaseIncr, source.Scenario, source.FiscalYears, ";
		/// <summary>
		/// Pairs a source row with a target row on case, date and BaseIncr.
		/// </summary>
		protected const string joinClasue = ") on \r\n    target.ReportRunCaseId = source.ReportRunCaseId and\r\n    target.EcoDate = source.EcoDate and\r\n    target.BaseIncr = source.BaseIncr ";
		/// <summary>
		/// Same as joinClasue, except the EcoDate test sits inside a SQL comment, so only case and
		/// BaseIncr are matched.
		/// </summary>
		protected const string SummaryJoinClasue = ") on \r\n    target.ReportRunCaseId = source.ReportRunCaseId and\r\n    /* --target.EcoDate = source.EcoDate and */\r\n    target.BaseIncr = source.BaseIncr ";
		/// <summary>
		/// Builds the "when matched" set list. Each column is added to the target's value, except
		/// columns whose rule is max, which keep the larger of the two. Example: target 5 and
		/// source 3 give 8 when summed and 5 under max.
		/// </summary>
		public virtual StringBuilder BuildMergeUpdateColumns(EconOutTables outTable)
        {
            int index;
            StringBuilder mergeMatchedStmt = new StringBuilder();
            sumMaxByType sumMaxName = new sumMaxByType();

            for (int indx = 0; indx < outTable.columns.Count; indx++)
            {
                if (mergeMatchedStmt.Length > 0)
                {
                    mergeMatchedStmt.Append(defaultDelimiter);
                }
                sumMaxName.Label = outTable.columns[indx].ColLabel;

                // A label with no rule gives a negative index and is added like a summed column.
                index = sumMaxColumns.BinarySearch(sumMaxName);

                // The comparison with "max" is exact and case-sensitive, so a rule stored in
                // another case is applied as a sum.
                if (index >= 0 && sumMaxColumns[index].columnAgg == "max")
                {
                    mergeMatchedStmt.Append("target." + outTable.columns[indx].ColLabel + 
                        " = case when source." + outTable.columns[indx].ColLabel + " > target." + 
                        outTable.columns[indx].ColLabel + " then source." + 
                        outTable.columns[indx].ColLabel + " else target." +
                        outTable.columns[indx].ColLabel + " end");
                }
                else
                {
                    mergeMatchedStmt.Append("target." + outTable.columns[indx].ColLabel + " = target." + outTable.columns[indx].ColLabel + " + source." + outTable.columns[indx].ColLabel);
                }
            }
            mergeMatchedStmt.Insert(0, whenUpdateBegin);
            return mergeMatchedStmt;
        }

        /// <summary>
        /// Returns SQL that creates or empties the session temp table #monthly. It then fills the
        /// table with one row per case: the first EcoDate, and that date plus months*12 months,
        /// read from RptCaseEco_&lt;reportId&gt;. Example months = 1: each case's window ends 12
        /// months after its first date.
        /// </summary>
        protected StringBuilder makeMonthlyTable(EconOutTables outTable, int reportId, int months)
        {
            StringBuilder macroProductTable = new StringBuilder();
            string tabPrefix = simplePrefix(outTable.tableName).ToLower();
            
// Truncating an existing table lets a later call in the same session refill #monthly without a
// create error. The primary key on caseId and minEcodate allows one row per case.
macroProductTable.Append("if (object_id('tempdb..#monthly') is null) begin \r\n       create table #monthly(caseId int not null, minEcodate date not null, maxEcoDate date not null primary key(caseId, minEcodate));\r\n       end;\r\n       else begin \r\n         truncate table #monthly;\r\n       end;\r\n       insert into #monthly (caseId, minEcodate, maxEcoDate)\r\n        select #p#.reportRunCaseId, min(#p#.ecodate), dateadd(month, #numMonths#, min(#p#.ecoDate))\r\n        from phdReports.phdRpt.RptCaseEco_#rptId# #p#\r\n        group by #p#.reportRunCaseId;  "
        .Replace("#p#", tabPrefix)
        .Replace("#rptId#", reportId.ToString())
        .Replace("#numMonths#", (months * 12).ToString())); 
            
            return macroProductTable;
        }


        /// <summary>
        /// Source alias list: the six fixed names, then each column label in column order.
        /// </summary>
        public virtual StringBuilder BuildMergeSourceColumns(EconOutTables outTable)
        {
            
            StringBuilder mergeSourceStmt = commaDelimitedColumnList(outTable);
            mergeSourceStmt.Insert(0, mergeSourceBegin);
            return mergeSourceStmt;
        }

        public virtual StringBuilder BuildMergeInsertColumns(EconOutTables outTable)
        {
            StringBuilder mergeInsertStmt = commaDelimitedColumnList(outTable);
            mergeInsertStmt.Insert(0, whenInsertBegin);
            // Closes the insert column list; BuildMergeValuesColumns supplies the matching values
            // in the same order.
            mergeInsertStmt.Append(") ");
            return mergeInsertStmt;
        }

        public virtual StringBuilder BuildMergeValuesColumns(EconOutTables outTable)
        {
            StringBuilder mergeValuesStmt = new StringBuilder();
            for (int indx = 0; indx < outTable.columns.Count; indx++)
            {
                if (mergeValuesStmt.Length > 0)
                {
                    mergeValuesStmt.Append(defaultDelimiter);
                }
                mergeValuesStmt.Append("source." + outTable.columns[indx].ColLabel);
            }

            mergeValuesStmt.Insert(0, valuesBegin);
            // T-SQL requires a merge statement to end with a semicolon, and the semicolon also
            // separates it from a following statement in the batch.
            mergeValuesStmt.Append("); ");
            return mergeValuesStmt;
        }


        public int getNumberMonths(int reportNamesId)
        {
            return PRIVARA.PhdSql.Tables.Rpt.ReportNamesClass.ReportNamesClassInstance.getNumberMonths(reportNamesId);
        }

        /// <summary>
        /// Builds a table alias from the first three capitals of the name, in order. Examples:
        /// RptCaseEco gives RCE and EconSummary gives ES. A name with no capitals falls back to its
        /// first two characters, so such a name needs at least two. Callers lowercase the result.
        /// </summary>
        public string simplePrefix(string tName)
        {
            char chP;
            string initialsTName = string.Empty;
            for (int indx = 0; indx < tName.Length; indx++)
            {
                chP = tName[indx];
                if (char.IsUpper(chP))
                {
                    initialsTName += chP.ToString();
                }
                if (initialsTName.Length >= 3) break;
            }
            if (initialsTName == null || initialsTName == string.Empty)
            {
                initialsTName = tName.Substring(0, 2);
            }


            return initialsTName;
        }

        /// <summary>
        /// Loads the table's rules into sumMaxColumns, then renders each column through
        /// addMultiplierToQuery, comma-separated and in column order.
        /// </summary>
        protected virtual StringBuilder commaDelimitedAggregateColumnList(EconOutTables outTable, string prefix, double multiplier)
        {
            sumMaxByType includeColName = new sumMaxByType();
			string columnText;
            StringBuilder columnList = new StringBuilder();
            sumMaxColumns = productTypeList.fillList(outTable.tableName);

            for (int indx = 0; indx < outTable.columns.Count; indx++)
            {
                if (columnList.Length > 0)
                {
                    columnList.Append(defaultDelimiter);
                }
                columnText = this.addMultiplierToQuery(outTable, indx, multiplier, prefix);
                columnList.Append(columnText);
            }
            return columnList;
        }


        /// <summary>
        /// Looks up the column's rule by label. Example: rule sum with ApplyMultiplier 1, prefix
        /// rce and multiplier 0.5 gives sum(rce.Oil * 0.5); with ApplyMultiplier 0 it gives
        /// sum(rce.Oil). A label with no rule gets no function name, only the parentheses.
        /// </summary>
        private string addMultiplierToQuery(EconOutTables outTable, int listIndex, double multiplier, string prefix)
        {
            string selectText = "";
            sumMaxByType sumMaxName = new sumMaxByType();
            int index;
            string aggregate = string.Empty;

            // Called for every column. productTypeList caches by table name, so repeat calls for
            // the same table return the already loaded list.
            sumMaxColumns = productTypeList.fillList(outTable.tableName);
            sumMaxName.Label = outTable.columns[listIndex].ColLabel;
            index = sumMaxColumns.BinarySearch(sumMaxName);
            if (index >= 0)
            {
                aggregate = sumMaxColumns[index].columnAgg;
            }
            if (index >= 0 && sumMaxColumns[index].ApplyMultiplier == 1)
            {
                selectText = aggregate + "(" + prefix + "." + outTable.columns[listIndex].ColLabel.Trim() + " * " + multiplier.ToString() + ")";
            }
            else
            {
                selectText = aggregate + "(" + prefix + "." + outTable.columns[listIndex].ColLabel.Trim() + ")";
            }
            return selectText;
        }

        /// <summary>
        /// Plain comma-separated column labels in column order, shared by the source and insert
        /// lists.
        /// </summary>
        protected virtual StringBuilder commaDelimitedColumnList(EconOutTables outTable)
        {
            StringBuilder columnList = new StringBuilder();

            for (int indx = 0; indx < outTable.columns.Count; indx++)
            {
                if (columnList.Length > 0)
                {
                    columnList.Append(defaultDelimiter);
                }
                columnList.Append(outTable.columns[indx].ColLabel);
            }
            return columnList;
        }

        /// <summary>
        /// Select for merging every dated row. It yields one source row per case, EcoDate, BaseIncr
        /// and fiscal year, which the date-matching join pairs with the same dated target row.
        /// </summary>
        public StringBuilder BuildMergeSelectColumnsAllMonthly(EconOutTables outTable, string tName, int scenId,
            int multiScenId, int reportControlId, bool TotalTable, double multiplier)
        {
            string tabPrefix = simplePrefix(outTable.tableName).ToLower();
            StringBuilder mergeSelectStmt = commaDelimitedAggregateColumnList(outTable, tabPrefix, multiplier);

            mergeSelectStmt.Insert(0, "merge " + tName + " as target using (select #p#.ReportRunCaseId, "
                .Replace("#p#", tabPrefix) + multiScenId.ToString() + ", #p#.EcoDate, #p#.BaseIncr, 'Combined', #p#.fiscalYears, "
                .Replace("#p#", tabPrefix)
                );


            if (TotalTable)
            {
                mergeSelectStmt.Append(" from phdReports.phdRpt." + outTable.tableName +
                "Tot_" + reportControlId.ToString() + " " + tabPrefix + " group by #p#.ReportRunCaseId, #p#.ecoDate, #p#.BaseIncr, #p#.fiscalYears) as "
                    .Replace("#rptId#", reportControlId.ToString())
                    .Replace("#p#", tabPrefix));
            }
            else
            {
                mergeSelectStmt.Append(" from phdReports.phdRpt." + outTable.tableName +
                    "_" + reportControlId.ToString() + " " + tabPrefix + " group by #p#.ReportRunCaseId, #p#.ecoDate, #p#.BaseIncr, #p#.fiscalYears) as "
                    .Replace("#rptId#", reportControlId.ToString())
                        .Replace("#p#", tabPrefix));
            }
            return mergeSelectStmt;
        }

        /// <summary>
        /// Like the all-monthly select, but joined to #monthly so it keeps only rows with
        /// minEcodate &lt;= EcoDate &lt; maxEcoDate. Example numberMonths = 2: only rows dated
        /// before each case's first date plus 24 months take part.
        /// </summary>
        public StringBuilder BuildMergeSelectColumnsSomeMonthly(EconOutTables outTable, string tName, int scenId,
            int multiScenId, int reportControlId, bool TotalTable, int numberMonths, double multiplier)
        {
            // #monthly must already exist in the session, created by the makeMonthlyTable text
            // earlier in the same batch.
            string subQJoinClause = " inner join #monthly m on \r\n         m.caseId = #p#.reportruncaseId and \r\n         #p#.ecoDate >= m.minEcodate and \r\n         #p#.ecoDate < m.maxEcoDate\r\n        group by #p#.ReportRunCaseId, #p#.ecoDate, #p#.BaseIncr, #p#.fiscalYears) as "
                .Replace("#p#", simplePrefix(outTable.tableName).ToLower());
            string tabPrefix = simplePrefix(outTable.tableName).ToLower();
            StringBuilder mergeSelectStmt = commaDelimitedAggregateColumnList(outTable, tabPrefix, multiplier);
            mergeSelectStmt.Insert(0, "merge " + tName + " as target using (select #p#.ReportRunCaseId, "
                .Replace("#p#", tabPrefix) + multiScenId.ToString() + ", #p#.EcoDate, #p#.BaseIncr, 'Combined', #p#.fiscalYears, "
                .Replace("#p#", tabPrefix));


            if (TotalTable)
            {
                mergeSelectStmt.Append(" from phdReports.phdRpt." + outTable.tableName +
                "Tot_" + reportControlId.ToString() + " " + tabPrefix +
                subQJoinClause
                    .Replace("#rptId#", reportControlId.ToString())
                    .Replace("#p#", tabPrefix));
            }
            else
            {
                mergeSelectStmt.Append(" from phdReports.phdRpt." + outTable.tableName +
                    "_" + reportControlId.ToString() + " " + tabPrefix +
                    subQJoinClause
                    .Replace("#rptId#", reportControlId.ToString()).Replace("#p#", tabPrefix));
            }
            return mergeSelectStmt;
        }

        /// <summary>
        /// Select for rows on or after each case's maxEcoDate in #monthly. They are grouped by case
        /// and BaseIncr only and given the latest EcoDate and fiscal year, so they become one row.
        /// The date-matching join then pairs that row with the target row holding that latest date.
        /// </summary>
        public StringBuilder BuildMergeSelectColumnsAnnual(EconOutTables outTable, string tName, int scenId,
            int multiScenRptId, int reportControlId, bool TotalTable, int numberMonths, double multiplier)
        {
            // Uses >= so a row dated exactly at maxEcoDate, which the monthly merge excludes,
            // is rolled in here.
            string subQJoinClause = " inner join #monthly m on \r\n         m.caseId = #p#.reportruncaseId and \r\n         #p#.ecoDate >= m.maxEcoDate\r\n         group by #p#.ReportRunCaseId, #p#.BaseIncr) as ";
            string tabPrefix = simplePrefix(outTable.tableName).ToLower();
            StringBuilder mergeSelectStmt = commaDelimitedAggregateColumnList(outTable, tabPrefix, multiplier);
            subQJoinClause = subQJoinClause.Replace("#p#", tabPrefix);

            mergeSelectStmt.Insert(0, "merge " + tName + " as target using (select #p#.ReportRunCaseId, "
              .Replace("#p#", tabPrefix) + multiScenRptId.ToString() + ", max(#p#.EcoDate), #p#.BaseIncr, 'Combined', max(#p#.fiscalYears), "
              .Replace("#p#", tabPrefix)
              );

            if (TotalTable)
            {
                mergeSelectStmt.Append(" from phdReports.phdRpt." + outTable.tableName +
                "Tot_" + reportControlId.ToString() + " " + tabPrefix);
            }
            else
            {
                mergeSelectStmt.Append(" from phdReports.phdRpt." + outTable.tableName +
                    "_" + reportControlId.ToString() + " " + tabPrefix);
            }
            // The join text already carries the closing parenthesis and "as", so the source
            // builder's column list can follow directly.
            mergeSelectStmt.Append(subQJoinClause);
            return mergeSelectStmt;
        }


    }



}
