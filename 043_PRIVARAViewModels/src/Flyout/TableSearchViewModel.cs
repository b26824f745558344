/*
 * Finds the rows of a case table whose text contains the search string. GetSearchParameters turns
 * the chosen column into a list of column names, and Search walks the DataView in its order,
 * testing each row against those columns and keeping it once on the first match.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using PRIVARA.Core;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.ViewModels.Flyout;

namespace PRIVARA.ViewModels.Flyout
{
    /// <summary>
    /// Search over the rows of a case table (a DataView): the rows whose chosen column, or any
    /// column, holds the search text, in the order of the view.
    /// </summary>
    public class TableSearchViewModel : CaseSearchViewModel<DataView, List<DataRowView>, IList<string>>
    {
        public TableSearchViewModel(Func<object, int> caseIdLocator, Action nextCaseCallback) : base(caseIdLocator, nextCaseCallback)
        {
        }

        protected override IList<string> GetSearchParameters()
        {
            var columns = new List<string>();

            // Key -1 is the all-columns choice: every listed column is searched except the
            // all-columns entry itself, picked out by its label.
            if (SelectedSearchColumn.Key == -1)
            {
                columns.AddRange(SearchColumns
                    .Where(column => column.Value != UIResources.CaseSearchAllColumnsLabel)
                    .Select(column => column.Value));
            }
            else
            {
                columns.Add(SelectedSearchColumn.Value);
            }
            return columns;
        }

        protected override List<DataRowView> Search()
        {
            var rowMatches = new List<DataRowView>();

            if (Data == null || Data.Count == 0 || string.IsNullOrWhiteSpace(SearchString) || SearchParameters == null)
                return rowMatches;

            // Without CaseSensitive both the search text and each cell text are lowercased before
            // comparing.
            var caseSearchString = CaseSensitive ? SearchString : SearchString.ToLower();

            foreach (DataRowView row in Data)
            {
                foreach (var column in SearchParameters)
                {
                    // Names the table lacks are skipped rather than throwing.
                    if (!Data.Table.Columns.Contains(column)) continue;
                    var rowString = row[column].ToString();
                    if (!CaseSensitive)
                        rowString = rowString.ToLower();

                    if (!rowString.Contains(caseSearchString)) continue;
                    // Whole-word matching adds a regex test: the escaped search text is put into
                    // MatchWholeWordExpression.
                    if (MatchWholeWord && !Regex.IsMatch(rowString, string.Format(MatchWholeWordExpression, Regex.Escape(caseSearchString))))
                        continue;

                    rowMatches.Add(row);
                    // break stops at the first matching column, so a row is added at most once.
                    break;
                }
            }
            return rowMatches;
        }
    }
}
