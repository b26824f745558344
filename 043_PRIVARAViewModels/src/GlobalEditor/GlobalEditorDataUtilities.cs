/*
 * Sits between the editor view models and the shared global editor instance. It loads the case
 * list and option groups, forwards adds and deletes of cases and selected options, and starts
 * processing. It keeps the last case view and option list it loaded, and DeleteAllCases, AddCases
 * and GetGroup work from those, so GetCasesTable or GetGroupOptions must be called first. It also
 * finds a field's group and field positions among the selected options, and sorts rows being added
 * by their source table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.Constants;
using PRIVARA.GlobalEditor;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.ViewModels.GlobalEditor
{
    public class GlobalEditorDataUtilities
    {
        #region Public Constants
        public const string CaseIdFieldName = "Case Id";
        #endregion

        #region Private Fields

        /// <summary>
        /// Last view returned by GetCasesTable; while it is null, before loading or after Clear,
        /// DeleteAllCases and AddCases return without doing anything.
        /// </summary>
        private DataView _casesView;
        /// <summary>
        /// Last list returned by GetGroupOptions and the only list GetGroup searches; Clear
        /// replaces it with an empty list.
        /// </summary>
        private IList<GeGroupOption> _options;
        #endregion

        #region Public Methods
        /// <summary>
        /// Run
        /// </summary>
        public void Run()
        {
            GlobalEditors.Instance.ProcessAllOptions();
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            _casesView = null;
            _options = new List<GeGroupOption>();
        }

        /// <summary>
        /// Gets the cases table.
        /// </summary>
        /// <returns></returns>
        public DataView GetCasesTable(bool currSortFilterAttChanged)
        {
            // Reloads the shared case list first. When the instance has no case list, an empty
            // view is returned and kept, so later bulk deletes find no rows.
            GlobalEditors.Instance.LoadCases(currSortFilterAttChanged);
            _casesView = GlobalEditors.Instance.EditorCaseList != null
                              ? GlobalEditors.Instance.EditorCaseList.AsDataView()
                              : new DataView();
            return _casesView;
        }

        /// <summary>
        /// Reads the options.
        /// </summary>
        /// <returns></returns>
        public IList<GeGroupOption> GetGroupOptions()
        {
            _options = GlobalEditors.Instance.ReadOptions();
            return _options;
        }

        public void DeleteCase(DataRow caseRow)
        {
            if (caseRow == null)
                return;
            GlobalEditors.Instance.DeleteCase(caseRow);
        }

        public void DeleteAllCases()
        {
            try
            {
                if (_casesView == null)
                    return;
                // Copies the rows visible in the view into a fixed array before deleting, so the
                // deletion does not walk a view that changes as rows are removed.
                var rows = new DataRowView[_casesView.Count];
                _casesView.CopyTo(rows, 0);

                var dataRows = rows.Select(rowView => rowView.Row).ToArray();
                GlobalEditors.Instance.DeleteCases(dataRows);
            }
            catch (Exception e)
            {
                // Any failure is logged at Info level and not rethrown, so the caller sees no
                // error.
                LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.GUI, LogLevelEnum.Info);
            }
        }

        /// <summary>
        /// Deletes the group option.
        /// </summary>
        /// <param name="groupOption">The group option.</param>
        public void DeleteCategory(GeGroupOption groupOption)
        {
            GlobalEditors.Instance.DeleteGroupOption(groupOption);
        }

        /// <summary>
        /// Delete all category
        /// </summary>
        public void DeleteAllCategories()
        {
            GlobalEditors.Instance.ClearSelectedOptions();
        }

        /// <summary>
        /// Deletes the standard editor option.
        /// </summary>
        public void DeleteAction(GeGroupOption groupOption, StandardEditorOption editorOption)
        {
            GlobalEditors.Instance.DeleteSelectedOption(groupOption, editorOption);
        }

        /// <summary>
        /// Deletes the cases.
        /// </summary>
        /// <param name="caseRows">The case rows.</param>
        public void DeleteCases(IEnumerable<DataRow> caseRows)
        {
            if (caseRows == null)
                return;

            var cases = caseRows.ToArray();
            GlobalEditors.Instance.DeleteCases(cases);
        }

        public void AddCasesFromBlind(DataRow row)
        {
            GlobalEditors.Instance.AddCasesFromBlind(row);
        }
        /// <summary>
        /// Adds the cases.
        /// </summary>
        /// <param name="rows">The rows.</param>
        public void AddCases(IEnumerable<DataRow> rows)
        {
            // Rows are sorted by source. A row from the report-group table stands for a whole
            // group; a row from the report-group cases table, or one carrying a report-group id
            // column, is a single case from a group; any other row is a plain case. Plain cases
            // are added first, then group cases, then each whole group by id. Nothing is added
            // when rows is null or no case view has been loaded.
            if (rows == null || _casesView == null)
                return;

            var coeCases = new List<DataRow>();
            var reportGroups = new List<int>();
            var rptGroupCases = new List<DataRow>();
            ReportGroupData rptGroupData = new ReportGroupData();
            foreach (var row in rows)
            {
                //case is from reportgroup
                if (row.Table.TableName == ReportGroupUiConst.RptGrpTableName)
                {
                    var rptGroupId = rptGroupData.GetGroupId(row);
                    reportGroups.Add(rptGroupId);
                }
                // case is from rpt group cases
                else if (row.Table.TableName == ReportGroupUiConst.RptCasesTableName || row.Table.Columns.Contains(ReportGroupUiConst.ReportGroupIdColLbl))
                {
                    rptGroupCases.Add(row);
                }
                else
                {
                    coeCases.Add(row);
                }
            }

            if (coeCases.Count > 0)
            {
                GlobalEditors.Instance.AddCases(coeCases.ToArray());
            }

            if (rptGroupCases.Count > 0)
            {
                GlobalEditors.Instance.AddCasesFromRptGroup(rptGroupCases.ToArray());
            }

            if (reportGroups.Count > 0)
            {
                foreach (var reportGroup in reportGroups)
                {
                    GlobalEditors.Instance.AddCaseFromRptGroup(reportGroup);
                }
            }
        }

        /// <summary>
        /// Gets the field.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="fieldId">The field id.</param>
        /// <returns></returns>
        public StandardEditorOption GetField(GeGroupOption group, int fieldId)
        {
            // Returns null when the group has no field with that id.
            return group.FieldList.FirstOrDefault(option => option.OptionFieldId == fieldId);
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns></returns>
        public GeGroupOption GetGroup(int groupId)
        {
            return _options.FirstOrDefault(option => option.GroupOptionId == groupId);
        }

        /// <summary>
        /// Walks the selected groups and their fields in order, comparing each field with the given
        /// option, and returns {groupIndex, fieldIndex} for the first match. Example: the second
        /// field of the third group gives {2, 1}. Null means the option is not among the selected
        /// options.
        /// </summary>
        public IList<int> GetSelectedOptionIndexMap(StandardEditorOption editor)
        {
            var optionsList = GlobalEditors.Instance.SelectedOptions;
            var groupIndex = 0;
            var fieldIndex = 0;
            foreach (var group in optionsList)
            {
                fieldIndex = 0;
                foreach (var field in group.FieldList)
                {
                    if (field == editor)
                    {
                        return new List<int>() { groupIndex, fieldIndex };
                    }
                    fieldIndex += 1;
                }
                groupIndex += 1;
            }

            return null;
        }

        /// <summary>
        /// Adds the selection.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="field">The field.</param>
        public Tuple<GeGroupOption, StandardEditorOption> AddSelection(GeGroupOption group, StandardEditorOption field)
        {
            // After adding, the group is looked up again among the selected options by id, and its
            // last field is taken as the one just added. If the group isn't found, the result
            // pairs a null group with a new empty field.
            GlobalEditors.Instance.AddSelectedOption(group, field);
            var backendGroup =
                GlobalEditors.Instance.SelectedOptions.FirstOrDefault(grp => grp.GroupOptionId == group.GroupOptionId);
            var backendField = backendGroup != null ? backendGroup.FieldList[backendGroup.FieldList.Count - 1] : new StandardEditorOption();
            return new Tuple<GeGroupOption, StandardEditorOption>(backendGroup, backendField);
        }

        /// <summary>
        /// Gets the case id.
        /// </summary>
        /// <param name="view">The row view.</param>
        /// <returns></returns>
        public int GetCaseId(DataRowView view)
        {
            // Reads the case column chosen for the row's table and returns -1 when its text isn't
            // an integer, as with an empty cell.
            if (int.TryParse(view[DataGridHelper.GetCaseColumnName(view.Row.Table)].ToString(), out var caseId))
                return caseId;
            return -1;
        }
        #endregion
    }
}
