/*
 * Builds the T-SQL merge text that adds one scenario's report rows into a combined multi-scenario
 * table, using the piece builders inherited from multiScenRptQueries. Its own select for months ==
 * 0 collapses every date of a case into one row per case and BaseIncr. That row is matched to the
 * target on case and BaseIncr only. Each branch builds the select before the update, because
 * building the select loads the per-column sum/max rules that the update step reads.
 */
using System;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.ReportOutTables
{
    public class OptionThreeQuery : multiScenRptQueries
    {


        /// <summary>
        /// months picks the shape. -1 merges every dated row one for one, and 0 merges one summary
        /// row per case. Any other value merges rows inside the first months*12 months date by date
        /// and folds later rows into one. Each merge is the concatenation select + source + update
        /// + insert + values and ends in "; ". Example months = 2: the text starts with the
        /// #monthly setup covering 24 months, then the dated merge, then the folding merge.
        /// </summary>
        public StringBuilder BuildMergeStatementQueryMulti(int multiScenRptId, int reportControlId, int scenarioId, string scenLabel,
                        string tName, EconOutTables outTable, bool TotalTable, int months, double multiplier)
        {
            
            StringBuilder sql = new StringBuilder();
            if (months == -1)
            { /* select all monthly*/
                selectStmt = this.BuildMergeSelectColumnsAllMonthly(outTable, tName, scenarioId, multiScenRptId, 
                    reportControlId, TotalTable, multiplier);
                sourceStmt = this.BuildMergeSourceColumns(outTable);
                sourceStmt.Append(joinClasue);
                updateStmt = this.BuildMergeUpdateColumns(outTable);
                insertStmt = this.BuildMergeInsertColumns(outTable);
                valuesStmt = this.BuildMergeValuesColumns(outTable);
                sql = new StringBuilder();
                sql.Append(selectStmt.ToString() + sourceStmt.ToString() + updateStmt.ToString() +
                    insertStmt.ToString() + valuesStmt.ToString());
                
            }
            else if (months == 0)
            {  /* select only the Combined quaterly/semi-annual reports  */
                selectStmt = this.BuildMergeSelectColumns(outTable, tName, scenarioId, multiScenRptId, reportControlId, TotalTable,
                    multiplier);
                sourceStmt = this.BuildMergeSourceColumns(outTable);
                // The summary join leaves EcoDate out of the match, so a source row carrying
                // max(EcoDate) meets the target row of the same case and BaseIncr whatever date
                // that row holds.
                sourceStmt.Append(SummaryJoinClasue);
                updateStmt = this.BuildMergeUpdateColumns(outTable);
                insertStmt = this.BuildMergeInsertColumns(outTable);
                valuesStmt = this.BuildMergeValuesColumns(outTable);
                sql = new StringBuilder();
                sql.Append(selectStmt.ToString() + sourceStmt.ToString() + updateStmt.ToString() +
                    insertStmt.ToString() + valuesStmt.ToString());
                
            }
            else
            { //select only 1 and 2 year combined
                // Starting sql with makeMonthlyTable's text puts the #monthly setup ahead of both
                // merges, since both join to it.
                sql = this.makeMonthlyTable(outTable, reportControlId, months);
                selectStmt = this.BuildMergeSelectColumnsSomeMonthly(outTable, tName, scenarioId, multiScenRptId, reportControlId,
                    TotalTable, months, multiplier);
                sourceStmt = this.BuildMergeSourceColumns(outTable);
                sourceStmt.Append(joinClasue);
                updateStmt = this.BuildMergeUpdateColumns(outTable);
                insertStmt = this.BuildMergeInsertColumns(outTable);
                valuesStmt = this.BuildMergeValuesColumns(outTable);
                sql.Append(selectStmt.ToString() + sourceStmt.ToString() + updateStmt.ToString() +
                    insertStmt.ToString() + valuesStmt.ToString());

                selectStmt = this.BuildMergeSelectColumnsAnnual(outTable, tName, scenarioId, multiScenRptId, 
                    reportControlId, TotalTable, months, multiplier);
                sourceStmt = this.BuildMergeSourceColumns(outTable);
                sourceStmt.Append(joinClasue);
                updateStmt = this.BuildMergeUpdateColumns(outTable);
                insertStmt = this.BuildMergeInsertColumns(outTable);
                valuesStmt = this.BuildMergeValuesColumns(outTable);
                // Appended after the first merge in the same batch; the space only separates the
                // two statements.
                sql.Append(" " + selectStmt.ToString() + sourceStmt.ToString() + updateStmt.ToString() +
                    insertStmt.ToString() + valuesStmt.ToString());
            }

            return sql;
        }

        /// <summary>
        /// Select part for months == 0. It yields one row per ReportRunCaseId and BaseIncr,
        /// carrying the latest EcoDate and fiscal year and each column aggregated by its rule,
        /// scaled by multiplier where the rule asks. The first six expressions must keep
        /// mergeSourceBegin's order: case, report id (here multiScenId), date, BaseIncr, the
        /// literal scenario 'Combined', and fiscal years.
        /// </summary>
        public StringBuilder BuildMergeSelectColumns(EconOutTables outTable, string tName, int scenId, int multiScenId, 
                    int reportControlId, bool TotalTable, double multiplier)
        {
            // Example: a table named RptCaseEco gives the alias rce. The aggregated column list
            // below is qualified with this prefix, and the alias in the from text is rewritten to
            // match it.
            string tabPrefix = simplePrefix(outTable.tableName).ToLower();
            StringBuilder mergeSelectStmt = commaDelimitedAggregateColumnList(outTable, tabPrefix, multiplier);

            mergeSelectStmt.Insert(0, "merge " + tName + " as target using (select ReportRunCaseId, " +
                multiScenId.ToString() + ", max(EcoDate), BaseIncr, 'Combined', max(fiscalYears), ");

            // TotalTable picks the Tot_ table: tableName RptCaseEco with reportControlId 42 reads
            // phdRpt.RptCaseEcoTot_42 instead of phdRpt.RptCaseEco_42.
            if (TotalTable)
            {
                // Replace runs only over the from/group by text, so the "rce" alias there becomes
                // the table prefix while table names and column labels are left as they are.
                mergeSelectStmt.Append(" from phdReports.phdRpt." + outTable.tableName +
                "Tot_" + reportControlId.ToString() + " rce group by rce.ReportRunCaseId, rce.BaseIncr) as "
                .Replace("rce", tabPrefix));
            }
            else
            {
                mergeSelectStmt.Append(" from phdReports.phdRpt." + outTable.tableName +
                    "_" + reportControlId.ToString() + " rce group by rce.ReportRunCaseId, rce.BaseIncr) as "
                .Replace("rce", tabPrefix));
            }
            return mergeSelectStmt;
        }

    }
}
