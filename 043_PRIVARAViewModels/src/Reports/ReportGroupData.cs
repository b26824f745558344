/*
 * Wraps a report-group store and exposes its tables as DataViews for a grouping UI that mixes a
 * header row, group rows and case rows. GetReportGroups must run first: it creates and loads the
 * store and caches the group and case views that most other methods read, returning the header
 * view. A row's kind is decided by the name of its table, and a group's HasCases value drives
 * whether it can take cases or be edited, with -2 for a new group without cases and -3 blocking
 * edits. Additions, edits and deletions are passed straight on to the store.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.CaseList.ReportGroups;

namespace PRIVARA.ViewModels.Reports
{
    public class ReportGroupData
    {
        #region Public Fields
        public const string AllTableName = "Header";
        public const string AllGroupRelationName = "MainHeaderToBlind";
        public const string CaseCaseIdColumnName = "CaseId";

        public static string GroupTableName = ReportGroupUiConst.RptGrpTableName;
        public static string CaseTableName = ReportGroupUiConst.RptCasesTableName;
        public static string GroupCaseRelationName = ReportGroupUiConst.GroupToCasesRelationName;
        private const string NewGroupDefaultLabel = "New Report Group";
        private const string NewGroupIncrementedLabel = "New Report Group ({0})";
        public const string IterationString = " {0}";
        public static readonly string ReportGroupColumnName = ReportGroupUiConst.ReportGroupLabelColLbl;
        /// <summary>
        /// Index of the column holding the group id, read as an int throughout.
        /// </summary>
        public static readonly int ReportGroupColumnId = 0;
        #endregion

        #region Private Members
        /// <summary>
        /// Null until GetReportGroups runs; GetNewGroup and GetGroupLabels return empty results
        /// while it is null.
        /// </summary>
        private ReportGroupUi _reportGroupData;
        private DataView _casesView = null;
        private DataView _groupView = null;
        #endregion

        #region Public Properties
        public DataTable GroupTable
        {
            // Only usable after GetReportGroups has set the view.
            get { return _groupView.Table; }
        }

        public DataTable CaseTable
        {
            get { return _casesView.Table; }
        }
        #endregion

        #region Public Methods
        public void LoadCases(DataRowView group)
        {
            // The group id is read from column 0 and the store loads that group's cases.
            int groupId = (int)group[ReportGroupColumnId];
            _reportGroupData.LoadCase(groupId);
        }

        public DataView GetReportGroups()
        {
            if (_reportGroupData == null)
            {
                _reportGroupData = new ReportGroupUi(false);
            }

            // Returns null when loading fails or no group table comes back, leaving the cached
            // views as they were.
            if (_reportGroupData == null || !_reportGroupData.LoadReportGroups() || _reportGroupData.RptGroupBlindTable == null)
            {
                return null;
            }
            _groupView = _reportGroupData.RptGroupBlindTable.DefaultView;
            _casesView = _reportGroupData.RptGroupCaseTable.DefaultView;

            // The header table's view is the tree root; the group and case views are kept for the
            // other methods.
            return _reportGroupData.RptMainGroupTable.DefaultView;
        }

        public bool RowIsGroup(DataRowView view)
        {
            return view.Row.Table.TableName == GroupTableName;
        }

        public bool RowIsCase(DataRowView view)
        {
            return view.Row.Table.TableName == CaseTableName;
        }

        public DataRowView GetNewGroup()
        {
            if (_reportGroupData == null)
                return null;
            var groupTable = _reportGroupData.RptGroupBlindTable;
            var row = groupTable.NewRow();
            // -1 marks an id not yet assigned, and HasCases -2 lets the group accept cases while
            // reporting none.
            row[ReportGroupColumnId] = -1;
            row[ReportGroupUiConst.ReportGroupLabelColLbl] = GetNewLabel();
            row[ReportGroupUiConst.HasCasesColLbl] = -2;
            _reportGroupData.AddReportGroup(row);

            // The view entry is found by its row, so sorting, filtering and deleted rows do not
            // shift the result.
            return groupTable.DefaultView.Cast<DataRowView>().FirstOrDefault(view => view.Row == row);
        }

        public void SaveGroup(DataRow group)
        {
            // Rows from any other table are ignored.
            if (group.Table.TableName != GroupTableName)
                return;
            _reportGroupData.EditReportGroup(group);
        }

        public bool GroupCanHaveCases(DataRow group)
        {
            // -2 and higher can take cases; -3 or a non-numeric value cannot.
            if (int.TryParse(group[ReportGroupUiConst.HasCasesColLbl].ToString(), out int cases))
            {
                return (cases >= -2);
            }
            return false;
        }

        public bool GroupHasCases(DataRowView group)
        {
            if (int.TryParse(group[ReportGroupUiConst.HasCasesColLbl].ToString(), out int cases))
            {
                // Strictly above -2, so a new group marked -2 reports no cases.
                return (cases > -2);
            }
            return false;
        }

        public bool GroupLabelExists(string label, int pId = -1)
        {
            if (_groupView == null || _groupView.Count == 0)
            {
                return false;
            }

            // Both sides are trimmed and deleted rows skipped; with pId set that group's own row
            // is excluded, so group 5 labelled Q1 gives false for label "Q1 " with pId 5 and true
            // with pId -1.
            if (pId == -1)
            {
                return _groupView.Cast<DataRowView>()
                    .Where(view => view.Row.RowState != DataRowState.Deleted &&
                    ((string)view[ReportGroupColumnName]).Trim() == label.Trim())
                    .Select(view => ((string)view[ReportGroupColumnName]).Trim())
                    .Any();
            }
            else
            {
                return _groupView.Cast<DataRowView>()
                    .Where(view => view.Row.RowState != DataRowState.Deleted &&
                    (int)view[ReportGroupColumnId] != pId &&
                    ((string)view[ReportGroupColumnName]).Trim() == label.Trim())
                    .Select(view => ((string)view[ReportGroupColumnName]).Trim())
                    .Any();
            }
        }

        public IEnumerable<string> GetGroupLabels(int pId = -1)
        {
            if (_reportGroupData == null || _reportGroupData.RptGroupBlindTable == null)
            {
                return new List<string>();
            }

            IEnumerable<string> labels;

            // Deleted rows are skipped; the query is deferred, so the table is read when the
            // result is enumerated, not when it is returned.
            if (pId == -1)
            {
                labels = _reportGroupData.RptGroupBlindTable.AsEnumerable()
                                       .Where(g => g.RowState != DataRowState.Deleted)
                                       .Select(g => g.Field<string>(ReportGroupColumnName))
                                       .AsEnumerable();
            }
            else
            {
                labels = _reportGroupData.RptGroupBlindTable.AsEnumerable()
                                       .Where(g => g.RowState != DataRowState.Deleted &&
                                       g.Field<int>(ReportGroupColumnId) != pId)
                                       .Select(g => g.Field<string>(ReportGroupColumnName))
                                       .AsEnumerable();
            }

            return labels;
        }

        public void AddCasesToGroup(DataRowView group, IList<DataRow> cases)
        {
            if (cases == null || cases.Count == 0)
            {
                return;
            }
            // A null or detached group row yields id -1, which is passed to the store as is.
            int groupId = GetGroupId(group);
            DataRow[] caseArray = cases.ToArray();
            _reportGroupData.AddCases(groupId, caseArray);
        }

        public void DeleteGroup(DataRowView group)
        {
            if (group == null)
            {
                return;
            }
            _reportGroupData.DeleteReportGroup(group.Row);
        }

        public void DeleteCases(IList<DataRow> cases)
        {
            if (cases == null || cases.Count == 0)
            {
                return;
            }
            // Every case is treated as belonging to the first row's group.
            int groupId = (int)cases[0][ReportGroupUiConst.ReportGroupIdColLbl];
            _reportGroupData.DeleteCases(groupId, cases.ToArray());
        }

        public DataRowView GetGroupById(int groupId)
        {
            if (_reportGroupData == null || _groupView == null)
            {
                return null;
            }
            try
            {
                IEnumerable<DataRowView> views = _groupView.OfType<DataRowView>();
                if (views == null || !views.Any())
                {
                    return null;
                }

                // Ids are compared through their string forms and the first matching row wins.
                IEnumerable<DataRowView> filteredViews = views.Where(view => view[ReportGroupUiConst.ReportGroupIdColLbl].ToString() == groupId.ToString());
                if (filteredViews == null)
                {
                    return null;
                }

                List<DataRowView> groups = filteredViews.ToList();

                return groups.Count == 0 ? null : groups.First();
            }
            catch (Exception e)
            {
                // Any failure is logged and null returned.
                LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface,
                LogLevelEnum.Error,
                0,
                0,
                "ReportGroupData.GetGroupId",
                new StackFrame(0, true).GetFileLineNumber(),
                e.ExceptionInfo(true));
            }
            return null;
        }

        public bool CanModifyGroup(int groupId)
        {
            // An id with no row in the cached group view cannot be modified.
            DataRowView groupView = GetGroupById(groupId);

            if (groupView == null)
            {
                return false;
            }

            return CanModifyRow(groupView);
        }

        public bool CanModifyRow(DataRowView view)
        {
            // Header rows cannot be modified, case rows always can, and group rows can unless
            // HasCases is -3; rows of other tables give true, and any exception, such as a failed
            // cast, gives false.
            try
            {
                if (view.Row.Table.TableName == AllTableName)
                {
                    return false;
                }

                if (view.Row.Table.TableName == CaseTableName)
                {
                    return true;
                }

                if (view.Row.Table.TableName == GroupTableName)
                {
                    if ((int)view[ReportGroupUiConst.HasCasesColLbl] == -3)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public int GetGroupId(DataRowView view)
        {
            if (view == null)
                return -1;
            return GetGroupId(view.Row);
        }

        public int GetGroupId(DataRow row)
        {
            if (row == null)
                return -1;
            // Detached rows, such as one made by NewRow and never added, and non-integer ids both
            // give -1.
            if (row.RowState != DataRowState.Detached && int.TryParse(row[ReportGroupColumnId].ToString(), out int gId))
            {
                return gId;
            }
            return -1;
        }

        public string GetGroupLabel(DataRowView view)
        {
            string label;
            // A case row's label is its parent group's, found by the case's group id in the cached
            // group view.
            if (RowIsCase(view))
            {
                int gId = (int)view[ReportGroupUiConst.ReportGroupIdColLbl];
                DataRowView group = GetGroupById(gId);
                label = GetGroupLabel(group);
            }
            else
            {
                label = view[ReportGroupUiConst.ReportGroupLabelColLbl] as string;
            }
            return label;
        }

        public System.Collections.ObjectModel.ObservableCollection<ViewModels.OptionViewModel> GetGroupOptions()
        {
            var options = new System.Collections.ObjectModel.ObservableCollection<ViewModels.OptionViewModel>();
            if (_groupView == null || _groupView.Count == 0)
            {
                return options;
            }

            // One option per row of the group view, in the view's order.
            foreach (DataRowView view in _groupView)
            {
                options.Add(GetGroupOption(view));
            }
            return options;
        }

        public ViewModels.OptionViewModel GetGroupOption(DataRowView view)
        {
            if (view == null)
                return new ViewModels.OptionViewModel();
            // Id and label come from a new ReportGroupData instance rather than this one; the
            // label is trimmed.
            var helper = new ReportGroupData();
            return new ViewModels.OptionViewModel()
            {
                Value = helper.GetGroupId(view),
                Text = helper.GetGroupLabel(view).Trim()
            };
        }

        public int GetGroupCaseCount(DataRowView view)
        {
            // Non-group rows give -1; a group row gives the row count of the cached case view.
            if (!RowIsGroup(view))
            {
                return -1;
            }
            return _casesView.Count;
        }

        public int GetCaseCaseId(DataRowView rowView)
        {
            return (int)rowView[CaseCaseIdColumnName];
        }

        public void RemoveEventHandlers()
        {
            // Does nothing if groups were never loaded.
            _reportGroupData?.RemoveEventHandlers();
        }
        #endregion

        #region Private Methods
        private string GetNewLabel()
        {
            // The default label is made unique against all current non-deleted group labels.
            return StringExtensions.GetUniqueLabel(NewGroupDefaultLabel, GetGroupLabels(), IterationString, 60);
        }
        #endregion
    }
}
