/*
 * Builds the T-SQL merge text that adds one scenario's report rows into a combined multi-scenario
 * table, reusing the piece builders inherited from multiScenRptQueries. Unlike OptionThreeQuery,
 * its months == 0 select keeps one row per case, EcoDate, BaseIncr and fiscal year, and the merge
 * also matches the target on EcoDate, so dated rows stay separate. Within each branch the select
 * is built first, since that step loads the sum/max rules the update step then uses.
 */
using System;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.ReportOutTables
{
    public class OptionTwoQuery : multiScenRptQueries
    {

        /// <summary>
        /// months == -1 merges every dated row. In this class months == 0 produces the same text as
        /// -1, since both selects group by the same keys and both use the date-matching join. Any
        /// other value sets up #monthly for the first months*12 months and adds a second merge that
        /// folds later rows into one per case. The result holds one or two merge statements, each
        /// closed by "; ".
        /// </summary>
        public StringBuilder BuildMergeStatementMulti(int multiScenRptId, int reportControlId, int scenarioId, string scenLabel, 
                    string tName, EconOutTables outTable, bool TotalTable, int months, double multiplier)
        {
            StringBuilder sql = new StringBuilder();
            if (months == -1)
            { /* select all monthly*/
                selectStmt = this.BuildMergeSelectColumnsAllMonthly(outTable, tName, scenarioId, multiScenRptId, reportControlId, TotalTable,
                            multiplier);
                sourceStmt = this.BuildMergeSourceColumns(outTable);
                sourceStmt.Append(joinClasue);
                updateStmt = this.BuildMergeUpdateColumns(outTable);
                insertStmt = this.BuildMergeInsertColumns(outTable);
                valuesStmt = this.BuildMergeValuesColumns(outTable);
                sql = new StringBuilder();
                sql.Append(selectStmt.ToString() + sourceStmt.ToString() + updateStmt.ToString() 
                    + insertStmt.ToString() + valuesStmt.ToString());
                
            }
            else if (months == 0)
            {  /* select only the Combined quaterly/semi-annual reports  */

                selectStmt = this.BuildMergeSelectColumns(outTable, tName, scenarioId, multiScenRptId, reportControlId, TotalTable,
                         multiplier);
                sourceStmt = this.BuildMergeSourceColumns(outTable);
                // Matching on EcoDate as well means each dated source row updates, or inserts, its
                // own dated target row.
                sourceStmt.Append(joinClasue);
                updateStmt = this.BuildMergeUpdateColumns(outTable);
                insertStmt = this.BuildMergeInsertColumns(outTable);
                valuesStmt = this.BuildMergeValuesColumns(outTable);
                sql = new StringBuilder();
                sql.Append(selectStmt.ToString() + sourceStmt.ToString() + updateStmt.ToString() 
                    + insertStmt.ToString() + valuesStmt.ToString());                
            }
            else
            { //select only 1 and 2 year combined
                // Starts the batch with the #monthly setup, which both following merges join to,
                // so it has to come first.
                sql = this.makeMonthlyTable(outTable, reportControlId, months);
                // First merge: rows dated from a case's first EcoDate up to, but not including,
                // that date plus months*12 months, merged date by date.
                selectStmt = this.BuildMergeSelectColumnsSomeMonthly(outTable, tName, scenarioId, multiScenRptId, 
                    reportControlId, TotalTable, months, multiplier);
                sourceStmt = this.BuildMergeSourceColumns(outTable);
                sourceStmt.Append(joinClasue);
                updateStmt = this.BuildMergeUpdateColumns(outTable);
                insertStmt = this.BuildMergeInsertColumns(outTable);
                valuesStmt = this.BuildMergeValuesColumns(outTable);                
                sql.Append(selectStmt.ToString() + sourceStmt.ToString() + updateStmt.ToString() + 
                    insertStmt.ToString() + valuesStmt.ToString());

                // Second merge: all later rows of each case folded into one row dated at their
                // latest EcoDate.
                selectStmt = this.BuildMergeSelectColumnsAnnual(outTable, tName, scenarioId, multiScenRptId, reportControlId, TotalTable,
                    months, multiplier);
                sourceStmt = this.BuildMergeSourceColumns(outTable);
                sourceStmt.Append(joinClasue);
                updateStmt = this.BuildMergeUpdateColumns(outTable);
                insertStmt = this.BuildMergeInsertColumns(outTable);
                valuesStmt = this.BuildMergeValuesColumns(outTable);
                sql.Append(" " + selectStmt.ToString() + sourceStmt.ToString() + updateStmt.ToString() + 
                    insertStmt.ToString() + valuesStmt.ToString());
            }
            return sql;
        }

        /// <summary>
        /// Example with prefix rce and multiScenId 7: the text begins "merge T as target using
        /// (select rce.ReportRunCaseId, 7, rce.EcoDate, rce.BaseIncr, 'Combined', rce.fiscalYears,
        /// " and the aggregated columns follow. The group by uses the case, date, BaseIncr and
        /// fiscal year as its keys.
        /// </summary>
        public StringBuilder BuildMergeSelectColumns(EconOutTables outTable, string tName, int scenId, int multiScenId, 
                                        int reportControlId, bool TotalTable, double multiplier)
        {
            string tabPrefix = simplePrefix(outTable.tableName).ToLower();
            StringBuilder mergeSelectStmt = commaDelimitedAggregateColumnList(outTable, tabPrefix, multiplier);

            // Each Replace rewrites only the literal it is called on. Both literals carry #p#,
            // while tName and multiScenId are concatenated as they are.
            mergeSelectStmt.Insert(0, "merge " + tName + " as target using (select #p#.ReportRunCaseId, "
                .Replace("#p#", tabPrefix) + multiScenId.ToString() + ", #p#.EcoDate, #p#.BaseIncr, 'Combined', #p#.fiscalYears, "
                .Replace("#p#", tabPrefix)
                );


            if (TotalTable)
            {
                // The alias is written right after the table name from tabPrefix, so only the #p#
                // qualifiers in the group by text need rewriting.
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

    }
}
