/*
 * Keeps in-memory lookup maps over the case list DataSet, which holds case rows, nested blind
 * (group) rows and subtotal rows, and answers tree, bookmark and selection queries against them
 * for the view models. LoadCases fills the maps from the shared CaseListCl data, and
 * LoadSampleCases fills them from an XML file instead. DeleteCases and DeleteBlind delete through
 * that data and then rebuild every map. Blind rows point to their parent through column 1 and
 * cases to their blind through BlindId, and most queries walk those links while skipping Deleted
 * or Detached rows. Selection changes are queued and written to the IsSelected column by a
 * background thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.ViewModels.CaseList {
    /// <summary>
    /// Singleton that owns the lookup maps; the query methods read maps that only LoadCases,
    /// LoadSampleCases, DeleteCases and DeleteBlind assign, so a load must run before any query.
    /// </summary>
    public class CaseListDataUtilities {
        #region Constants
        /// <summary>
        /// Relation names that EnsureRelations gives to the DataRelations it adds, one per parent
        /// and child table pair.
        /// </summary>
        public const string TotalBlindToCaseRelationName = "TotalBlind_To_Case";
        public const string TotalBlindToSubTotalsRelationName = "TotalBlind_To_SubTotals";
        public const string TotalBlindToBlindRelationName = "TotalBlind_To_Blind";
        public const string BlindToBlindRelationName = "Blind_To_Blind";
        public const string BlindToCaseRelationName = "Blind_To_Case";
        public const string BlindToSubTotalsRelationName = "Blind_To_SubTotals";
        public const string SubTotalsToSubTotalsRelationName = "SubTotals To SubTotals";

        /// <summary>
        /// Table names inside the case list DataSet, used both to fetch tables and to tell which
        /// table a row belongs to.
        /// </summary>
        public const string CaseListTableName = "CaseList";
        public const string TotalBlindTableName = "TotalBlind";
        public const string BlindsTableName = "Blinds";
        public const string SubTotalTableName = "SubTotals";

        /// <summary>
        /// The case table's column names; the BookMark and CaseCaseId ordinals are cached in
        /// LoadCases.
        /// </summary>
        public const string CaseNameFieldName = "Case Name";
        public const string CaseFlagsFieldName = "Flags";
        public const string CaseIdFieldName = "CaseCaseId";
        public const string BookMarkFieldName = "BookMark";

        /// <summary>
        /// BlindId is read from case rows to find their blind, and ParentBlindId is read from blind
        /// rows to climb the tree.
        /// </summary>
        public const string BlindValueFieldName = "Value";
        public const string BlindIdFieldName = "BlindId";
        public const string ParentBlindIdFieldName = "ParentBlindId";

        /// <summary>
        /// Boolean column added to every table; the selection worker thread writes it.
        /// </summary>
        public const string IsSelectedFieldName = "IsSelected";
        /// <summary>
        /// Ordinal of the IsSelected column in the case table, set on each LoadCases; IndexOf gives
        /// -1 when the column is missing.
        /// </summary>
        public int IsSelectedFieldIndex;

        public const string WellFieldName = "Well";
        public const string LocationFieldName = "Location";
        public const string OperatorFieldName = "Operator";
        public const string FieldFieldName = "Field";
        public const string LatitudeFieldName = "Latitude";
        public const string LongitudeFieldName = "Longitude";
        public const string ReservoirFieldName = "Reservoir";
        public const string TotalDepthFieldName = "Total Depth";
        public const string CountyFieldName = "County";
        public const string StateFieldName = "State";
        public const string CountryFieldName = "Country";
        public const string WellTypeFieldName = "WellType";
        public const string ClassFieldName = "PRMS - Classification";
        public const string CategoryFieldName = "PRMS - Category";
        public const string SubCategoryFieldName = "PRMS - Subcategory";
        public const string PhaseConfigFieldName = "Phase Configuration";
        public const string GasGatherFieldName = "Gas Gather";
        public const string OilGatherFieldName = "Oil Gather";
        public const string MajorPhaseFieldName = "Major Phase";
        public const string MinorPhaseFieldName = "Minor Phase";
        public const string MajorPhaseId = "MajorPhaseId";
        public const string GasDiffPercentFieldName = "Gas Diff (%)";
        public const string OilDiffPercentFieldName = "Oil Diff (%)";
        public const string NGLDiffPercentFieldName = "NGL Diff (%)";
        public const string GasShrinkagePercentFieldName = "Gas Shrinkage (%)";

        public const string SpudDateFieldName = "Spud Date";

        // Flags
        public const string IsIncrementalFieldName = "isIncremental";
        public const string ExcludeSumFieldName = "ExcludeSum";

        // Projections
        public const string ProjectionsFieldName = "Projections";

        /// <summary>
        /// Sort field label that GenerateSortedFields treats as the grand total entry and leaves
        /// out of the returned collection.
        /// </summary>
        private const string GrandTotalSortName = "Grand Total";
        public const string BlindTotalColumnName = "Total";
        #endregion

        #region Fields
        /// <summary>
        /// Helper used only to translate stored sort directions into CaseListSortDirection values.
        /// </summary>
        private readonly CaseListUtilities _caseListUtilities;
        /// <summary>
        /// Static lock that guards _selectionQueue and the check that decides whether a new
        /// selection worker thread must be started.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Pending IsSelected writes as row-and-value pairs; the pair is the set key, so the same
        /// row may appear once with true and once with false.
        /// </summary>
        private readonly HashSet<KeyValuePair<DataRow, bool>> _selectionQueue;
        /// <summary>
        /// The most recently started selection worker; LoadCases aborts it if it is still running.
        /// </summary>
        private Thread _selectionThread;

        /// <summary>
        /// Holds the collection last built by GetSortedFields.
        /// </summary>
        private SortFieldViewModelCollection _sortedFields;

        /// <summary>
        /// Column ordinals cached by LoadCases so UpdateBookmarks can read the bookmark flag by
        /// index through ItemArray.
        /// </summary>
        private int _bookmarkColumnIndex;
        private int _caseIdColumnIndex;
        #endregion

        #region Instance
        /// <summary>
        /// Created on first read of Instance; the setter lets callers replace the shared object.
        /// </summary>
        private static CaseListDataUtilities _instance;
        public static CaseListDataUtilities Instance {
            get => _instance ?? (_instance = new CaseListDataUtilities());
            set => _instance = value;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Private so that callers go through Instance; the data source itself is fetched later by
        /// EnsureCaseData.
        /// </summary>
        private CaseListDataUtilities() {
            _selectionQueue = new HashSet<KeyValuePair<DataRow, bool>>();
            _caseListUtilities = new CaseListUtilities();
        }
        #endregion

        #region Data
        /// <summary>
        /// Shared case list data source, fetched lazily by EnsureCaseData; all loads, deletes,
        /// bookmark and sort calls go through it.
        /// </summary>
        private PRIVARA.PhdSql.CaseList.CaseListCl _caseData;
        /// <summary>
        /// Case rows keyed by the int in column 0, so enumeration runs in ascending case id order;
        /// rebuilt on load and after deletes.
        /// </summary>
        private SortedDictionary<int, DataRow> _queryableCases;
        /// <summary>
        /// Every row of the case table in table order, with no RowState filtering.
        /// </summary>
        private IList<DataRow> _allCases;
        /// <summary>
        /// Pairs of parent id text (column 1) and blind row; a set rather than a dictionary so that
        /// one parent can have many children.
        /// </summary>
        private HashSet<KeyValuePair<string, DataRow>> _queryableBlindsbyParent;
        /// <summary>
        /// Keyed by case id like _queryableCases; CheckBlindForCases scans it comparing each row's
        /// BlindId.
        /// </summary>
        private SortedDictionary<int, DataRow> _queryableCasesbyBlind;
        /// <summary>
        /// Blind rows keyed by the text of column 0; keys order as strings, so "10" sorts before
        /// "9".
        /// </summary>
        private SortedDictionary<string, DataRow> _queryableBlinds;
        private IList<DataRow> _bookmarks;
        /// <summary>
        /// Subtotal rows keyed by the int in column 0; GetParentBlind searches it when a subtotal
        /// hangs under another subtotal.
        /// </summary>
        private SortedDictionary<int, DataRow> _queryableSubTotals;

        /// <summary>
        /// Sort order and filter ids that were in force when LoadCases last ran;
        /// UpdateSortAndFilter compares requests against them.
        /// </summary>
        private int _currentSortId;
        private int _currentFilterId;
        #endregion

        #region Properties
        /// <summary>
        /// Zero before the first load, since _bookmarks is only built by UpdateBookmarks.
        /// </summary>
        public int BookmarkCount => _bookmarks == null ? 0 : _bookmarks.Count;
        /// <summary>
        /// Hands out the live list, which UpdateBookmarks replaces rather than edits.
        /// </summary>
        public IList<DataRow> Bookmarks => _bookmarks;

        public int CaseCount => _queryableCases != null ? _queryableCases.Count : 0;
        public IList<DataRow> AllCases => _allCases;
        public SortedDictionary<int, DataRow> QueryableCases => _queryableCases;
        #endregion

        #region Methods
        /// <summary>
        /// Loads a DataSet with its schema from DataSet.xml in the working directory, adds the UI
        /// columns and fills the case, blind and subtotal maps the same way LoadCases does. It does
        /// not touch _caseData, the bookmark list or the cached column ordinals.
        /// </summary>
        public DataSet LoadSampleCases() {
            DataSet ds = new DataSet();
            using (FileStream fs = new FileStream("DataSet.xml", FileMode.Open)) {
                ds.ReadXml(fs, XmlReadMode.ReadSchema);
            }

            // Update Columns on TotalBlind Table
            DataTable dtTotalBlind = ds.Tables[TotalBlindTableName];
            // The total row starts expanded while blind, subtotal and case rows start collapsed;
            // every table gets IsSelected defaulting to false.
            dtTotalBlind.Columns.Add(new DataColumn {
                DataType = typeof(bool),
                ColumnName = "IsExpanded",
                DefaultValue = true
            });
            dtTotalBlind.Columns.Add(new DataColumn {
                DataType = typeof(bool),
                ColumnName = IsSelectedFieldName,
                DefaultValue = false
            });

            // Update Columns on Blinds Table
            DataTable dtBlinds = ds.Tables[BlindsTableName];
            dtBlinds.Columns.Add(new DataColumn {
                DataType = typeof(bool),
                ColumnName = "IsExpanded",
                DefaultValue = false
            });
            dtBlinds.Columns.Add(new DataColumn {
                DataType = typeof(bool),
                ColumnName = IsSelectedFieldName,
                DefaultValue = false
            });

            // Update Columns on SubTotals Table
            DataTable dtSubTotal = ds.Tables[SubTotalTableName];
            dtSubTotal.Columns.Add(new DataColumn {
                DataType = typeof(bool),
                ColumnName = "IsExpanded",
                DefaultValue = false
            });
            dtSubTotal.Columns.Add(new DataColumn {
                DataType = typeof(bool),
                ColumnName = IsSelectedFieldName,
                DefaultValue = false
            });

            // Update Columns on CaseList Table
            DataTable dtCase = ds.Tables[CaseListTableName];
            dtCase.Columns.Add(new DataColumn {
                DataType = typeof(bool),
                ColumnName = "IsExpanded",
                DefaultValue = false
            });
            dtCase.Columns.Add(new DataColumn {
                DataType = typeof(bool),
                ColumnName = IsSelectedFieldName,
                DefaultValue = false
            });
            if (ds.Tables.Contains(CaseListTableName) && ds.Tables[CaseListTableName] != null)
            {
                // ToDictionary throws if two case rows share the same id in column 0.
                _queryableCases = new SortedDictionary<int, DataRow>(ds.Tables[CaseListTableName].AsEnumerable().Select(k => new { key = (int)k[0], k }).ToDictionary(x => x.key, x => x.k));
                _allCases = ds.Tables[CaseListTableName].AsEnumerable().ToList();
                _queryableCasesbyBlind = new SortedDictionary<int, DataRow>(new SortedDictionary<int, DataRow>(ds.Tables[CaseListTableName].AsEnumerable().Select(k => new { key = (int)k[0], k }).ToDictionary(x => x.key, x => x.k)));
            }
            else
            {
                _queryableCases = new SortedDictionary<int, DataRow>();
                _allCases = new List<DataRow>();
                _queryableCasesbyBlind = new SortedDictionary<int, DataRow>();
            }
            if (ds.Tables.Contains(BlindsTableName) && ds.Tables[BlindsTableName] != null)
            {
                // Column 1 of a blind row holds its parent id and column 0 its own id, the same
                // layout the other loaders rely on.
                _queryableBlindsbyParent = new HashSet<KeyValuePair<string, DataRow>>(ds.Tables[BlindsTableName].AsEnumerable().Select(k => new KeyValuePair<string, DataRow>(k[1].ToString(), k)));
                _queryableBlinds = new SortedDictionary<string, DataRow>(ds.Tables[BlindsTableName].AsEnumerable().Select(k => new { key = k[0].ToString(), k }).ToDictionary(x => x.key, x => x.k));
            }
            else
            {
                _queryableBlindsbyParent = new HashSet<KeyValuePair<string, DataRow>>();
                _queryableBlinds = new SortedDictionary<string, DataRow>();
            }
            if (ds.Tables.Contains(SubTotalTableName) && ds.Tables[SubTotalTableName] != null)
            {
                _queryableSubTotals = new SortedDictionary<int, DataRow>(ds.Tables[SubTotalTableName].AsEnumerable().Select(k => new { key = (int)k[0], k }).ToDictionary(x => x.key, x => x.k));
            }
            else
            {
                _queryableSubTotals = new SortedDictionary<int, DataRow>();
            }
            return ds;
        }

        /// <summary>
        /// Refreshes all maps from the shared data source: reads a page, rebuilds the case, blind
        /// and subtotal maps, caches column ordinals and the current sort and filter ids, then
        /// rebuilds bookmarks.
        /// </summary>
        public DataSet LoadCases() {
            EnsureCaseData();

            // let's get rid of any queued selections
            if (_selectionThread != null && _selectionThread.IsAlive) {
                _selectionThread.Abort();
                _selectionQueue.Clear();
            }

            DataSet ds;
            DataTable casesTable;

            // ReadPage must run before CaseListTables is read, because the tables returned are the
            // ones that ReadPage fills.
            _caseData.ReadPage();
            ds = _caseData.CaseListTables;
            casesTable = ds.Tables[CaseListTableName];
            IsSelectedFieldIndex = casesTable.Columns.IndexOf(IsSelectedFieldName);

            if (ds.Tables.Contains(CaseListTableName) && ds.Tables[CaseListTableName] != null)
            {
                _queryableCases = new SortedDictionary<int, DataRow>(casesTable.AsEnumerable().Select(k => new {key = (int)k[0], k}).ToDictionary(x=>x.key,x=>x.k));
                _allCases = casesTable.AsEnumerable().ToList();
                _queryableCasesbyBlind = new SortedDictionary<int, DataRow>(casesTable.AsEnumerable().Select(k => new { key = (int)k[0], k }).ToDictionary(x => x.key, x => x.k));
            }
            else
            {
                _queryableCases = new SortedDictionary<int, DataRow>();
                _allCases = new List<DataRow>();
                _queryableCasesbyBlind = new SortedDictionary<int, DataRow>();
            }
            if (ds.Tables.Contains(BlindsTableName) && ds.Tables[BlindsTableName] != null)
            {
                var blindsTable = ds.Tables[BlindsTableName].AsEnumerable();
                try
                {
                    // This set is assigned before the dictionary below is built, so a failure
                    // there leaves the parent set new and _queryableBlinds still holding the
                    // previous load's rows.
                    _queryableBlindsbyParent = new HashSet<KeyValuePair<string, DataRow>>(blindsTable.Select(k => new KeyValuePair<string, DataRow>(k[1].ToString(), k)));
                    // Distinct drops only rows listed twice, since the anonymous pair compares the
                    // row by reference; two different rows with the same id still make
                    // ToDictionary throw, and the catch below logs that.
                    _queryableBlinds = new SortedDictionary<string, DataRow>(blindsTable.Select(k => new { key = k[0].ToString(), k }).Distinct().ToDictionary(x => x.key, x => x.k));
                }
                catch (Exception ex)
                {
                    LogCl.Instance.Error(LogSubsysEnum.GUI, nameof(LoadCases), ex.ExceptionInfo(true), true);
                }
            }
            else
            {
                _queryableBlindsbyParent = new HashSet<KeyValuePair<string, DataRow>>();
                _queryableBlinds = new SortedDictionary<string, DataRow>();
            }
            if (ds.Tables.Contains(SubTotalTableName) && ds.Tables[SubTotalTableName] != null) {
                // This build has no try block, so a duplicate subtotal id throws out of LoadCases.
                _queryableSubTotals = new SortedDictionary<int, DataRow>(ds.Tables[SubTotalTableName].AsEnumerable().Select(k => new { key = (int)k[0], k }).Distinct().ToDictionary(x => x.key, x => x.k));
            } else {
                _queryableSubTotals = new SortedDictionary<int, DataRow>();
            }
            // The ordinals must be cached before UpdateBookmarks, which reads the bookmark flag by
            // index.
            _bookmarkColumnIndex = casesTable.Columns[BookMarkFieldName].Ordinal;
            _caseIdColumnIndex = casesTable.Columns[CaseIdFieldName].Ordinal;
            _currentSortId = _caseData.CurrentSortOrderId;
            _currentFilterId = _caseData.CurrentFilterId;

            UpdateBookmarks();

            return ds;
        }

        /// <summary>
        /// Deletes the cases selected in CaseListViewModel, removes blinds that end up holding no
        /// cases, rebuilds all lookup maps and optionally clears the current case. Returns at once
        /// while a delete is already in progress, and the mouse transaction is always closed in the
        /// finally block.
        /// </summary>
        public void DeleteCases(bool isCurrent) {
            if (CaseListViewModel.Instance.Deleting) return;
            MouseManager.StartTransactionND();
            try {
                // Get the list of cases
                List<DataRow> cases = CaseListViewModel.Instance.SelectedCases.Values.ToList();
                // A single row goes through the DataRow overload; more rows are copied into a
                // table first, and CopyToDataTable throws on an empty sequence, so at least one
                // case must be selected.
                if(cases.Count == 1) {
                    _caseData.DeleteRow(cases[0], true);
                } else {
                    _caseData.DeleteRow(cases.CopyToDataTable().Rows);
                }

                // Now, we have to clean up the list of cases and remove empty blinds
                foreach (DataRow row in cases) {
                    // The blind path is looked up before the row is removed. Once removed, the row
                    // is detached and its path can no longer be found.
                    List<DataRow> blindPath = row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted ? new List<DataRow>() : Instance.GetBlindCaseMapByRow(row).Value;
                    // The path lists the outermost blind first, so its last entry is the case's
                    // own blind and pathIndex points at it.
                    DataRow parentBlind = blindPath.LastOrDefault();
                    int pathIndex = blindPath.Count - 1;
                    // Rows that the data source already deleted or detached are skipped and
                    // trigger no blind cleanup here.
                    if ((row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted)) continue;
                    _caseData.CaseListTable.Rows.Remove(row);
                    if (parentBlind != null) {
                        // go up the heirarchy until we get to a blind that contains cases
                        while (parentBlind != null) {
                            // The next blind out is taken from the path, and the loop stops after
                            // the outermost blind.
                            DataRow parentRow = pathIndex > 0 ? blindPath[pathIndex - 1] : null;
                            pathIndex--;
                            // Deleting a blind is decided after the case row has left the table,
                            // so a blind whose only case was this row now reports no cases.
                            // Example: path [3, 7] with case in 7; 7 is empty and deleted, then 3
                            // is checked with pathIndex now 0, and the loop stops after 3.
                            if (!Instance.GetCasesByBlind(parentBlind).Any()) {
                                Instance.DeleteBlind(parentBlind);
                            } else {
                                int itemarraylength = parentBlind.ItemArray.Length;
                            }

                            if (parentRow == null) break;
                            parentBlind = parentRow;
                        }
                    }

                }
                // The case maps drop Deleted and Detached rows, while the blind maps below keep
                // every row and rely on readers filtering by RowState.
                _queryableCases =
                    new SortedDictionary<int, DataRow>(_caseData.CaseListTables.Tables[CaseListTableName].AsEnumerable().Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached).Select(k => new { key = (int)k[0], k })
                        .ToDictionary(x => x.key, x => x.k));
                _allCases = _caseData.CaseListTable.AsEnumerable().ToList();
                _queryableBlindsbyParent = new HashSet<KeyValuePair<string, DataRow>>(_caseData.CaseListTables.Tables[BlindsTableName].AsEnumerable().Select(k => new KeyValuePair<string, DataRow>(k[1].ToString(), k)));
                _queryableCasesbyBlind = new SortedDictionary<int, DataRow>(_caseData.CaseListTables.Tables[CaseListTableName].AsEnumerable().Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached)
                    .Select(k => new { key = (int)k[0], k }).ToDictionary(x => x.key, x => x.k));
                _queryableBlinds =
                    new SortedDictionary<string, DataRow>(
                        _caseData.CaseListTables.Tables[BlindsTableName].AsEnumerable().Select(k => new { key = k[0].ToString(), k })
                            .ToDictionary(x => x.key, x => x.k));
                // Only the caller knows whether the current case was among those deleted, so it
                // passes isCurrent.
                if (isCurrent) {
                    CurrentCaseCl.Instance.ClearCurrentCase();
                }
            } finally {
                MouseManager.EndTransaction(true);
            }
        }

        /// <summary>
        /// Deletes a blind through the data source, then rebuilds every map from the updated
        /// tables. Returns the ids of the cases that the data source reported as removed with it,
        /// or an empty list when it returned null, in which case the maps are left untouched.
        /// </summary>
        public List<int> DeleteBlind(DataRow blindRow) {
            DataRow[] caseRows = _caseData.DeleteBlind(blindRow);
            if (caseRows == null)
                return new List<int>();
            List<int> caseIds = caseRows.Select(r => (int)r["CaseId"]).ToList();

            _queryableCases = new SortedDictionary<int, DataRow>(_caseData.CaseListTables.Tables[CaseListTableName].AsEnumerable().Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached).Select(k => new { key = (int)k[0], k })
                .ToDictionary(x => x.key, x => x.k));
            _allCases = _caseData.CaseListTable.AsEnumerable().ToList();
            _queryableBlindsbyParent = new HashSet<KeyValuePair<string, DataRow>>(_caseData.CaseListTables.Tables[BlindsTableName].AsEnumerable().Select(k => new KeyValuePair<string, DataRow>(k[1].ToString(), k)));
            _queryableBlinds = new SortedDictionary<string, DataRow>(_caseData.CaseListTables.Tables[BlindsTableName].AsEnumerable().Select(k => new { key = k[0].ToString(), k }).ToDictionary(x => x.key, x => x.k));
            _queryableCasesbyBlind = new SortedDictionary<int, DataRow>(_caseData.CaseListTables.Tables[CaseListTableName].AsEnumerable().Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached)
                .Select(k => new { key = (int)k[0], k }).ToDictionary(x => x.key, x => x.k));
            // If the current user's case went with the blind, the current case is cleared and
            // flagged as cleared by a case list delete.
            if (caseIds.Contains(CurrentUser.CurrentCaseId)) {
                CurrentCaseCl.Instance.ClearCurrentCase();
                CurrentCaseCl.Instance.IsFromCaseListDelete = true;
            }
            return caseIds;
        }

        /// <summary>
        /// Picks the cheapest refresh: ids of 0 or less mean unchanged. Example: current sort 4 and
        /// filter 2; (5, 2) changes only the sort, (0, 3) only the filter, (5, 3) both in one call,
        /// and (4, 2) forces a full refresh; (0, 0) does nothing. The cached ids are only updated
        /// by the next LoadCases.
        /// </summary>
        public void UpdateSortAndFilter(int sortId, int filterId) {
            EnsureCaseData();
            bool diffSort = sortId > 0 && sortId != _currentSortId;
            bool diffFilter = filterId > 0 && filterId != _currentFilterId;

            if (diffSort && diffFilter) {
                _caseData.ChangeSortAndFilter(sortId, filterId, false);
                return;
            }

            if(!diffSort && diffFilter){
                _caseData.ChangeFilter(filterId);
                return;
            }

            if(diffSort){
                _caseData.ChangeSortOrder(sortId);
                return;
            }

            if(sortId > 0 || filterId > 0)
                ForceRefresh();
        }

        /// <summary>
        /// Makes sure the data source exists, then hands the refresh to it, passing through whether
        /// new cases should be cleared.
        /// </summary>
        public void ForceRefresh(bool clearNewCases = false) {
            EnsureCaseData();
            _caseData.ForceRefresh(clearNewCases);
        }

        /// <summary>
        /// Rebuilds the sort field view models from the data source's current sort order each time
        /// and keeps the result in _sortedFields.
        /// </summary>
        public SortFieldViewModelCollection GetSortedFields() {
            EnsureCaseData();
            SortOrderStruc so = _caseData.SortOrder;
            _sortedFields = GenerateSortedFields(so);
            return _sortedFields;
        }
        #endregion

        #region Data Retrieval
        #region Blinds
        /// <summary>
        /// Returns live blind rows in key order; rows marked Deleted or Detached are skipped.
        /// </summary>
        public IList<DataRow> GetAllBlinds() {
            return _queryableBlinds.Where(row => row.Value.RowState != DataRowState.Detached && row.Value.RowState != DataRowState.Deleted).Where(blind => blind.Value.RowState != DataRowState.Detached).Select(blind => blind.Value).ToList();
        }

        /// <summary>
        /// Returns every descendant of the blind, not only direct children: direct children come
        /// first, then each child's descendants found by recursion. Children are matched by
        /// comparing column 1 of each blind against this blind's column 0 as text. A null row or
        /// null id gives an empty list.
        /// </summary>
        public IList<DataRow> GetChildBlinds(DataRow blindRow) {
            List<DataRow> childBlinds = new List<DataRow>();
            if (blindRow == null) return childBlinds;
            object value = blindRow[0];
            if (value == null || value == DBNull.Value) return childBlinds.Where(row => row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted).ToList();
            string parentId = value.ToString();
            foreach (KeyValuePair<string, DataRow> childRow in _queryableBlindsbyParent.Where(childRow => childRow.Key == parentId && childRow.Value.RowState != DataRowState.Detached)) {
                childBlinds.Add(childRow.Value);
            }
            List<DataRow> grandKids = new List<DataRow>();
            foreach (var c in childBlinds) {
                grandKids.AddRange(GetChildBlinds(c));
            }
            childBlinds.AddRange(grandKids);
            return childBlinds.Where(row => row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted).ToList();
        }
        #endregion

        #region Cases
        /// <summary>
        /// Re-reads one case from the data source and copies its new values into the displayed row
        /// column by column, so both tables must have the same column order. The read runs on a
        /// pool thread and blocks on Result; any failure, including a wrapped read exception or a
        /// cast on a differing column type, is logged and shown as a warning.
        /// </summary>
        public void UpdateListCaseByRow(DataRow row) {
            if (row == null || row.RowState == DataRowState.Detached) return; // no row? no update
            int caseId = GetCaseIdByRow(row);
            try {
                DataTable updatedRow = Task.Run(() => _caseData.ReadOneCase(caseId)).Result;
                if (updatedRow != null) {
                    if (updatedRow.Rows.Count > 0) {
                        DataRow updatedRowCopy = updatedRow.Rows[0];

                        for (int i = 0; i < updatedRow.Columns.Count; i++) {
                            DataColumn currentColumn = updatedRow.Columns[i];
                            // A name is replaced only when it differs and is not blank, and the
                            // same name is pushed into the scenario manager's copy of the case
                            // when it has one.
                            if (currentColumn.ColumnName == CaseNameFieldName) {
                                string selectedName = GetCaseNameByRow(row);

                                string updatedName = updatedRowCopy[i].ToString();
                                if (selectedName != updatedName && !string.IsNullOrWhiteSpace(updatedName)) {
                                    row[i] = updatedName;

                                    // Check for scenario manager to update the case name in flyout
                                    DataRow scenarioManagerCaseRow = ScenariosFlyoutViewModel.Instance.GetCase(caseId) as DataRow;
                                    if (scenarioManagerCaseRow != null) scenarioManagerCaseRow[CaseNameFieldName] = updatedName;
                                }
                            } else if (currentColumn.ColumnName == CaseFlagsFieldName) {
                                int updatedFlags = (int)updatedRowCopy[i];
                                // With scenario linking on, flags are kept when the current
                                // scenario's child link syncs group cases, and copied otherwise or
                                // when no such link exists.
                                if (!CaseListViewModel.Instance.IsScenarioLinked) {
                                    row[i] = updatedFlags;
                                } else {
                                    var childLink = ScenarioManagerData.Instance.Links.SelectMany(l => l.ChildLinks).FirstOrDefault(c => c.ScenarioId == CurrentUser.ScenarioId);
                                    if (childLink == null || !childLink.SyncGroupCases) row[i] = updatedFlags;
                                }
                            } else if (!(currentColumn.ColumnName == BookMarkFieldName ||
                                         currentColumn.ColumnName == IsSelectedFieldName ||
                                         currentColumn.ColumnName == "IsExpanded" ||
                                         currentColumn.ColumnName == BlindIdFieldName ||
                                         currentColumn.ColumnName == CaseIdFieldName ||
                                         currentColumn.ColumnName == "Case Id")) {
                                // Each typed branch assigns only when the value differs or the old
                                // cell is DBNull, so unchanged cells are not reassigned and raise
                                // no column change events; other types, including DBNull, are
                                // always copied.
                                switch (updatedRowCopy[i]) {
                                    case int tmpInt:{
                                        if (row[i] is DBNull || (int)row[i] != tmpInt) {
                                            row[i] = tmpInt;
                                        }
                                        break;
                                    }
                                    case short tmpShort:{
                                        if (row[i] is DBNull || (short)row[i] != tmpShort) {
                                            row[i] = tmpShort;
                                        }
                                        break;
                                    }
                                    case long tmpLong:{
                                        if (row[i] is DBNull || (long)row[i] != tmpLong) {
                                            row[i] = tmpLong;
                                        }
                                        break;
                                    }
                                    case string tmpString:{
                                        if (row[i] is DBNull || row[i] as string != tmpString) {
                                            row[i] = tmpString;
                                        }
                                        break;
                                    }
                                    case double tmpDouble:{
                                        if (row[i] is DBNull || (double)row[i] != tmpDouble) {
                                            row[i] = tmpDouble;
                                        }
                                        break;
                                    }
                                    case float tmpFloat:{
                                        if (row[i] is DBNull || (float)row[i] != tmpFloat) {
                                            row[i] = tmpFloat;
                                        }
                                        break;
                                    }
                                    case DateTime tmpDateTime:{
                                        if (row[i] is DBNull || (DateTime)row[i] != tmpDateTime) {
                                            row[i] = tmpDateTime;
                                        }
                                        break;
                                    }
                                    case bool tmpBool:{
                                        if (row[i] is DBNull || (bool)row[i] != tmpBool) {
                                            row[i] = tmpBool;
                                        }
                                        break;
                                    }
                                    default:
                                        row[i] = updatedRowCopy[i];
                                        break;
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                LogCl.Instance.GuiLogMsg(ex.Message, false);
                DialogService.Instance.ShowMessage("There was a problem updating the case data in the case list: " + Environment.NewLine +
                                                   " Consider refreshing the Case List, if this problem persists contact Tech Support.", "Error", false, null, null, PrivaraMessageBoxModes.Warning, null);
            }
        }
        /// <summary>
        /// Case rows in ascending case id order; GetFlatCaseMap and GetCaseIndexById use positions
        /// in this list.
        /// </summary>
        public IList<DataRow> GetAllCases() {
            return _queryableCases.Select(x => x.Value).ToList();
        }

        /// <summary>
        /// Group children come from the data source by case id; a missing or non-numeric id gives
        /// an empty list, and Deleted or Detached children are dropped.
        /// </summary>
        public IList<DataRow> GetChildCases(DataRow caseRow) {
            List<DataRow> childCases = new List<DataRow>();
            object value = caseRow[CaseIdFieldName];
            if (value == null || value == DBNull.Value) return childCases;
            if (Int32.TryParse(value.ToString(), out int caseId)) {
                childCases = _caseData.findGroupChildren(caseId);
            }
            return childCases.Where(row => row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted).ToList();
        }

        /// <summary>
        /// A subtotal row is first replaced by its blind. If the blind holds cases directly, only
        /// those are returned; otherwise the cases of all its descendant blinds are gathered. A
        /// subtotal with no blind found gives an empty list.
        /// </summary>
        public List<DataRow> GetCasesByBlind(DataRow blindRow) {
            if (blindRow.Table.TableName == SubTotalTableName) {
                blindRow = GetParentBlind(blindRow);
            }
            List<DataRow> caseRows = CheckBlindForCases(blindRow);
            if (caseRows.Count > 0) return caseRows.Where(row => row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted).ToList();
            foreach (DataRow childBlind in GetChildBlinds(blindRow).Where(row => row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted)) {
                caseRows.AddRange(CheckBlindForCases(childBlind));
            }
            return caseRows.Where(row => row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted).ToList();
        }

        /// <summary>
        /// Collects the ids in column 0, so duplicates collapse; any failure while reading a row
        /// gives an empty set rather than an exception.
        /// </summary>
        public HashSet<int> GetCaseIdsByRow(IEnumerable<DataRow> caseRows) {
            try {
                return new HashSet<int>(caseRows.Select(k => (int)k[0]));
            } catch {
                return new HashSet<int>();
            }
        }
        /// <summary>
        /// A null or Detached row gives an empty string.
        /// </summary>
        public string GetCaseNameByRow(DataRow row) {
            return row == null || row.RowState == DataRowState.Detached ? string.Empty : (string)row[CaseNameFieldName];
        }
        #endregion
        #region Bookmarks
        /// <summary>
        /// Unknown ids are ignored.
        /// </summary>
        public void AddBookmark(int caseId) {
            DataRow row = GetCaseById(caseId);
            if (row == null) return;
            AddBookmark(row);
        }

        /// <summary>
        /// Rows already bookmarked are skipped; otherwise the data source records the bookmark and
        /// the bookmark list is rebuilt from all cases.
        /// </summary>
        public void AddBookmark(DataRow row) {
            EnsureCaseData();
            if ((bool)row[BookMarkFieldName]) return;
            _caseData.BookMark(row);
            UpdateBookmarks();
        }

        /// <summary>
        /// Each row goes through AddBookmark, so the bookmark list is rebuilt once per newly
        /// bookmarked row.
        /// </summary>
        public void AddBookmarks(IEnumerable<DataRow> caseRows) {
            foreach (DataRow row in caseRows) {
                AddBookmark(row);
            }
        }

        /// <summary>
        /// Rows that are not bookmarked are skipped, so the data source is only asked to remove
        /// existing bookmarks.
        /// </summary>
        public void DeleteBookmark(DataRow row) {
            EnsureCaseData();
            if (!(bool)row[BookMarkFieldName]) return;
            _caseData.RemoveBookMark(row);
            UpdateBookmarks();
        }

        public void DeleteBookmarks(IEnumerable<DataRow> caseRows) {
            foreach (DataRow row in caseRows) {
                DeleteBookmark(row);
            }
        }

        /// <summary>
        /// Chooses per row from its current BookMark value; the column must hold a bool, not
        /// DBNull.
        /// </summary>
        public void ToggleBookmark(DataRow row) {
            bool isBookmarked = (bool)row[BookMarkFieldName];
            if (isBookmarked)
                DeleteBookmark(row);
            else
                AddBookmark(row);
        }

        public void ToggleBookmarks(IEnumerable<DataRow> caseRows) {
            foreach (DataRow row in caseRows) {
                ToggleBookmark(row);
            }
        }

        #endregion
        #region Case Access
        /// <summary>
        /// Returns the live bookmark list once both maps exist, and a new empty list before that.
        /// </summary>
        public IList<DataRow> GetBookmarks() {
            IList<DataRow> bookmarks = new List<DataRow>();
            if (_queryableCases != null && _bookmarks != null) {
                return _bookmarks;
            }
            return bookmarks;
        }

        /// <summary>
        /// Returns null, not an empty list, when no cases are loaded or no ids are given; unknown
        /// ids are silently skipped and results keep case id order.
        /// </summary>
        public IList<DataRow> GetCasesById(IList<int> caseIds) {
            if (_queryableCases == null || _queryableCases.Count == 0 || caseIds.Count <= 0) return null;
            return new List<DataRow>(_queryableCases.Where(row => caseIds.Contains(row.Key)).Select(row => row.Value));
        }

        /// <summary>
        /// Ids of zero or less are never found.
        /// </summary>
        public DataRow GetCaseById(int caseId) {
            if (_queryableCases == null || _queryableCases.Count == 0 || caseId <= 0) return null;
            if (!_queryableCases.ContainsKey(caseId)) return null;
            return _queryableCases[caseId];
        }

        /// <summary>
        /// The first entry of the sorted map, so the case with the lowest id.
        /// </summary>
        public DataRow GetFirstCase() {
            if (_queryableCases == null || _queryableCases.Count == 0) return null;
            return _queryableCases.First().Value;
        }

        /// <summary>
        /// Reads CaseCaseId as text; a null or Detached row or a non-numeric value gives -1.
        /// </summary>
        public int GetCaseIdByRow(DataRow row) {
            int caseId = -1;
            if (row == null || row.RowState == DataRowState.Detached) return caseId;
            return !Int32.TryParse(row[CaseIdFieldName].ToString(), out caseId) ? -1 : caseId;
        }

        public int GetCaseIdByRow(DataRowView rowView) {
            return rowView == null || rowView.Row.RowState == DataRowState.Detached ? -1 : GetCaseIdByRow(rowView.Row);
        }

        /// <summary>
        /// Null or text that is not a whole number gives 0. Example: "12" gives 12, while "12.5"
        /// and "" give 0.
        /// </summary>
        public static int SafeInt(object value) {
            if (value == null) return 0;
            int result = 0;
            int.TryParse(value.ToString(), out result);
            return result;
        }

        public string GetCaseNameById(int caseId) {
            DataRow row = GetCaseById(caseId);
            return GetCaseNameByRow(row);
        }

        /// <summary>
        /// Pairs the case row with its position in id order. Example: loaded ids 3, 8 and 11 make
        /// case 8 map to index 1; an unknown id gives a null row and -1.
        /// </summary>
        public KeyValuePair<DataRow, int> GetFlatCaseMap(int caseId) {
            DataRow row = GetCaseById(caseId);
            int index = row != null ? GetAllCases().IndexOf(row) : -1;
            return new KeyValuePair<DataRow, int>(row, index);
        }

        /// <summary>
        /// Builds the chain of blinds above a case by following parent ids in column 1 until a
        /// blind whose parent is "0" or a missing parent. The list is reversed so the outermost
        /// blind comes first. Example: case in blind 7, blind 7 under 3, blind 3 under 0, gives [3,
        /// 7].
        /// </summary>
        public KeyValuePair<DataRow, List<DataRow>> GetBlindCaseMapById(int caseId) {
            DataRow caseRow = GetCaseById(caseId);
            var pathList = new List<DataRow>();
            if (caseRow != null && _queryableBlinds.Count > 0) {
                DataRow parentBlind = _queryableBlinds.Where(blindRow => blindRow.Value.RowState != DataRowState.Detached && blindRow.Value[0].ToString() == caseRow[BlindIdFieldName].ToString()).Select(blindRow => blindRow.Value).FirstOrDefault();
                if (parentBlind != null) {
                    pathList.Add(parentBlind);
                    while (parentBlind[1].ToString() != "0") {
                        parentBlind = _queryableBlinds.Where(blindRow => blindRow.Value.RowState != DataRowState.Detached && blindRow.Value[0].ToString() == parentBlind[1].ToString()).Select(blindRow => blindRow.Value).FirstOrDefault();
                        if (parentBlind == null) break;
                        pathList.Add(parentBlind);
                    }
                }
            }
            pathList.Reverse();
            return new KeyValuePair<DataRow, List<DataRow>>(caseRow, pathList);
        }

        /// <summary>
        /// Same walk as GetBlindCaseMapById but starting from a row, so callers holding the row
        /// skip the id lookup; DeleteCases uses it to find the blinds to clean up.
        /// </summary>
        public KeyValuePair<DataRow, List<DataRow>> GetBlindCaseMapByRow(DataRow caseRow) {
            var pathList = new List<DataRow>();
            if (caseRow != null && _queryableBlinds.Count > 0) {
                DataRow parentBlind = _queryableBlinds.Where(blindRow => blindRow.Value.RowState != DataRowState.Detached && blindRow.Value[0].ToString() == caseRow[BlindIdFieldName].ToString()).Select(blindRow => blindRow.Value).FirstOrDefault();
                if (parentBlind != null) {
                    pathList.Add(parentBlind);
                    while (parentBlind[1].ToString() != "0") {
                        parentBlind = _queryableBlinds.Where(blindRow => blindRow.Value.RowState != DataRowState.Detached && blindRow.Value[0].ToString() == parentBlind[1].ToString()).Select(blindRow => blindRow.Value).FirstOrDefault();
                        if (parentBlind == null) break;
                        pathList.Add(parentBlind);
                    }
                }
            }
            pathList.Reverse();
            return new KeyValuePair<DataRow, List<DataRow>>(caseRow, pathList);
        }

        /// <summary>
        /// A null row throws, a Deleted or Detached row counts as no case, and otherwise the owning
        /// table decides.
        /// </summary>
        public bool RowIsCase(DataRow row) {
            if (row == null) throw new ArgumentNullException(nameof(row));
            if (row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted)
                return false;
            return row.Table.TableName == CaseListTableName;
        }

        public bool RowIsBlind(DataRow row) {
            if (row == null) throw new ArgumentNullException(nameof(row));
            if (row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted)
                return false;
            return row.Table.TableName == BlindsTableName;
        }

        public bool RowIsTotalBlind(DataRow row) {
            if (row == null) throw new ArgumentNullException(nameof(row));
            if (row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted)
                return false;
            return row.Table.TableName == TotalBlindTableName;
        }

        /// <summary>
        /// Non-blind rows give -1; the cast requires column 1 to hold an Int64.
        /// </summary>
        public long GetBlindParentId(DataRow blindRow) {
            if (blindRow == null) throw new ArgumentNullException(nameof(blindRow));
            if (!RowIsBlind(blindRow))
                return -1;
            return (long)blindRow[1];
        }

        /// <summary>
        /// Non-blind rows give -1; the cast requires column 0 to hold an Int64.
        /// </summary>
        public long GetBlindId(DataRow blindRow) {
            if (blindRow == null) throw new ArgumentNullException(nameof(blindRow));
            if (!RowIsBlind(blindRow))
                return -1;
            return (long)blindRow[0];
        }

        /// <summary>
        /// The total row is depth 0, a blind whose parent is 0 is depth 1, and each further parent
        /// adds one. Example: blind 7 under 3 under 0 gives 2. Every parent id along the way must
        /// exist in _queryableBlinds, since a missing one hands a null row to GetBlindParentId,
        /// which throws.
        /// </summary>
        public int GetBlindNestedDepth(DataRow blindRow) {
            if (blindRow == null) throw new ArgumentNullException(nameof(blindRow));
            if (RowIsTotalBlind(blindRow)) return 0;
            if (!RowIsBlind(blindRow))
                return -1;
            long parentBlindId = GetBlindParentId(blindRow);
            int depth = 1;
            while (parentBlindId > 0) {
                KeyValuePair<string, DataRow> foundBlind = _queryableBlinds.FirstOrDefault(blind => blind.Key == parentBlindId.ToString());
                parentBlindId = GetBlindParentId(foundBlind.Value);
                depth++;
            }
            return depth;
        }

        /// <summary>
        /// Sibling here means equal nesting depth only, so blinds at the same depth under different
        /// parents also count; a null or non-blind row gives false.
        /// </summary>
        public bool BlindsAreSiblings(DataRow blindRowOne, DataRow blindRowTwo) {
            if (blindRowOne == null || blindRowTwo == null) return false;
            int firstDepth = GetBlindNestedDepth(blindRowOne);
            int secondDepth = GetBlindNestedDepth(blindRowTwo);
            if (firstDepth == -1 || secondDepth == -1)
                return false;
            return firstDepth == secondDepth;
        }

        /// <summary>
        /// Reads the IsSelected column directly, so a value still waiting in the selection queue is
        /// not seen yet.
        /// </summary>
        public bool CaseIsSelected(DataRow caseRow) {
            if (caseRow == null) throw new ArgumentNullException(nameof(caseRow));
            if (!RowIsCase(caseRow))
                return false;
            return (bool)caseRow[IsSelectedFieldName];
        }

        /// <summary>
        /// Returns the blinds lying strictly between two blinds of equal depth in key order,
        /// keeping only those at that same depth. Example: the two blinds at positions 2 and 6
        /// check positions 3, 4 and 5. Equal or adjacent positions, differing depths or a row not
        /// in the map give an empty list.
        /// </summary>
        public IList<DataRow> GetSiblingBlindsInRange(DataRow fromBlind, DataRow toBlind) {
            if (fromBlind == null) throw new ArgumentNullException(nameof(fromBlind));
            if (toBlind == null) throw new ArgumentNullException(nameof(toBlind));

            var results = new List<DataRow>();

            if (!RowIsBlind(fromBlind) || !RowIsBlind(toBlind))
                return results;

            int fromDepth = GetBlindNestedDepth(fromBlind);
            int toDepth = GetBlindNestedDepth(toBlind);
            if (fromDepth != toDepth)
                return results;

            // Sorted Ascending
            List<DataRow> blinds = _queryableBlinds.Select(x => x.Value).ToList();
            int fromIndex = blinds.IndexOf(fromBlind);
            int toIndex = blinds.IndexOf(toBlind);

            if (fromIndex == -1 || toIndex == -1 || fromIndex == toIndex || Math.Abs(fromIndex - toIndex) == 1) return results;
            int currentIndex = (fromIndex < toIndex ? fromIndex : toIndex);
            int maxIndex = (currentIndex == fromIndex ? toIndex : fromIndex);

            while (currentIndex + 1 < maxIndex) {
                currentIndex++;
                DataRow wipRow = blinds[currentIndex];
                if (GetBlindNestedDepth(wipRow) == fromDepth) {
                    results.Add(wipRow);
                }
            }

            return results;
        }
        #endregion
        #endregion

        #region Data Manipulation
        /// <summary>
        /// Ids of zero or less give an empty string without asking the data source.
        /// </summary>
        public string GetCaseName(int caseId) {
            return caseId <= 0 ? "" : _caseData.readIncrNameTitles(caseId);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Climbs to the outermost blind, not the immediate one: case rows start from BlindId and
        /// blind rows from ParentBlindId, and the climb stops at a blind whose ParentBlindId is 0
        /// or less. Example: case in blind 7, 7 under 3, 3 under 0, returns blind 3. A Deleted or
        /// Detached row, or a parent id not found, gives null.
        /// </summary>
        public DataRow GetCaseParentBlind(DataRow row) {
            string parentIdFieldName = row.Table.TableName == CaseListTableName ? BlindIdFieldName : ParentBlindIdFieldName;
            if (row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted) {
                return null;
            }
            List<KeyValuePair<string, DataRow>> parentBlind = _queryableBlinds.Where(blind => blind.Key.ToString() == row[parentIdFieldName].ToString() && blind.Value.RowState != DataRowState.Detached && blind.Value.RowState != DataRowState.Deleted).Take(1).ToList();
            if (parentBlind.Count > 0) {
                if ((long)parentBlind[0].Value[ParentBlindIdFieldName] <= 0) { return parentBlind[0].Value; } else { return GetCaseParentBlind(parentBlind[0].Value); }
            }
            return null;
        }

        /// <summary>
        /// A row without a Flags column, a deleted or detached row, a null value or a non-numeric
        /// value all count as not a group case.
        /// </summary>
        public bool RowIsGroupCase(DataRow row) {
            if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached || !row.Table.Columns.Contains(CaseFlagsFieldName)) return false;
            object flagsObj = row[CaseFlagsFieldName];
            if (flagsObj == null || flagsObj == DBNull.Value) return false;
            int flags;
            if (flagsObj is int) flags = (int)flagsObj;
            else if (!int.TryParse(flagsObj.ToString(), out flags)) return false;
            return IsGroupCase(flags);
        }

        /// <summary>
        /// True only for the eleven flag values listed.
        /// </summary>
        public static bool IsGroupCase(int caseType) {
            return caseType == 1 || caseType == 6 || caseType == 3 || caseType == 9 || caseType == 7 || caseType == 23 || caseType == 4 || caseType == 5 || caseType == 20 || caseType == 26 || caseType == 25;
        }

        /// <summary>
        /// Maps a subtotal row to its blind: column 1 holds the blind id, or "-1" when the subtotal
        /// sits under another subtotal whose id is in column 2, which is then followed recursively.
        /// Rows from any other table give null.
        /// </summary>
        private DataRow GetParentBlind(DataRow row) {
            if (row.Table.TableName == SubTotalTableName) {
                if (row[1].ToString() == "-1") {
                    List<KeyValuePair<int, DataRow>> subTotalRows = _queryableSubTotals.Where(subTotal => subTotal.Key.ToString() == row[2].ToString()).ToList();
                    if (subTotalRows.Count > 0) {
                        return GetParentBlind(subTotalRows.First().Value);
                    }
                } else {
                    List<KeyValuePair<string, DataRow>> blindRows = _queryableBlinds.Where(blind => blind.Key.ToString() == row[1].ToString() && blind.Value.RowState != DataRowState.Detached).ToList();
                    if (blindRows.Count > 0) {
                        return blindRows[0].Value;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the live cases whose BlindId text equals this blind's BlindId, scanning every
        /// case; a null, deleted or detached blind or a null id gives an empty list.
        /// </summary>
        private List<DataRow> CheckBlindForCases(DataRow blindRow) {
            var result = new List<DataRow>();
            if (blindRow == null || blindRow.RowState == DataRowState.Deleted || blindRow.RowState == DataRowState.Detached) return result;
            object value = blindRow[BlindIdFieldName];
            if (value == null || value == DBNull.Value) return result;
            string keyDataString = value.ToString();
            result = _queryableCasesbyBlind.Where(x => x.Value.RowState != DataRowState.Deleted && x.Value.RowState != DataRowState.Detached && x.Value[BlindIdFieldName].ToString() == keyDataString)
                .Select(v => v.Value).ToList();
            return result;
        }

        /// <summary>
        /// Rebuilds the DataSet relations for one of three layouts: grouped, where totals link to
        /// blinds, blinds to blinds, subtotals and cases; grand-total-only groups, where subtotals
        /// nest and cases hang off the total; and flat, where cases hang off the total. Relations
        /// are cleared first so the method can be called again on the same DataSet.
        /// </summary>
        public void EnsureRelations(DataSet dataSet, bool hasGroups, bool onlyGrandTotalHasGroups = false) {
            dataSet.Relations.Clear();
            DataColumn parent;
            DataColumn child;
            parent = dataSet.Tables[TotalBlindTableName].Columns[0];
            child = dataSet.Tables[SubTotalTableName].Columns[1];
            // Relations.Add creates matching constraints by default, so each added relation
            // expects the child column values already present to have a parent.
            dataSet.Relations.Add(TotalBlindToSubTotalsRelationName, parent, child);
            if (hasGroups) {
                parent = dataSet.Tables[TotalBlindTableName].Columns[0];
                child = dataSet.Tables[BlindsTableName].Columns[1];
                dataSet.Relations.Add(TotalBlindToBlindRelationName, parent, child);

                parent = dataSet.Tables[BlindsTableName].Columns[0];
                child = dataSet.Tables[BlindsTableName].Columns[1];
                dataSet.Relations.Add(BlindToBlindRelationName, parent, child);

                parent = dataSet.Tables[BlindsTableName].Columns[0];
                child = dataSet.Tables[SubTotalTableName].Columns[1];
                dataSet.Relations.Add(BlindToSubTotalsRelationName, parent, child);

                parent = dataSet.Tables[BlindsTableName].Columns[0];
                child = dataSet.Tables[CaseListTableName].Columns[BlindIdFieldName];
                dataSet.Relations.Add(BlindToCaseRelationName, parent, child);

                parent = dataSet.Tables[SubTotalTableName].Columns[0];
                child = dataSet.Tables[SubTotalTableName].Columns[2];
                dataSet.Relations.Add(SubTotalsToSubTotalsRelationName, parent, child);

                // The grouped layout stores 0 in the total row's BlindId, while the other two
                // layouts store 1.
                if (dataSet.Tables[TotalBlindTableName].Rows.Count > 0) {
                    dataSet.Tables[TotalBlindTableName].Rows[0][BlindIdFieldName] = 0;
                }
            } else if (onlyGrandTotalHasGroups) {
                parent = dataSet.Tables[SubTotalTableName].Columns[0];
                child = dataSet.Tables[SubTotalTableName].Columns[2];
                dataSet.Relations.Add(SubTotalsToSubTotalsRelationName, parent, child);
                parent = dataSet.Tables[TotalBlindTableName].Columns[0];
                child = dataSet.Tables[CaseListTableName].Columns[BlindIdFieldName];
                dataSet.Relations.Add(TotalBlindToCaseRelationName, parent, child);
                if (dataSet.Tables[TotalBlindTableName].Rows.Count > 0) {
                    dataSet.Tables[TotalBlindTableName].Rows[0][BlindIdFieldName] = 1;
                }
            } else {
                parent = dataSet.Tables[TotalBlindTableName].Columns[0];
                child = dataSet.Tables[CaseListTableName].Columns[BlindIdFieldName];
                dataSet.Relations.Add(TotalBlindToCaseRelationName, parent, child);
                if (dataSet.Tables[TotalBlindTableName].Rows.Count > 0) {
                    dataSet.Tables[TotalBlindTableName].Rows[0][BlindIdFieldName] = 1;
                }
            }
        }

        /// <summary>
        /// Collapses every live blind and subtotal row; the total row and case rows keep their
        /// IsExpanded values.
        /// </summary>
        public void ClearExpansion() {
            foreach (KeyValuePair<string, DataRow> blind in _queryableBlinds.Where(row => row.Value.RowState != DataRowState.Detached && row.Value.RowState != DataRowState.Deleted)) {
                blind.Value["IsExpanded"] = false;
            }
            foreach (KeyValuePair<int, DataRow> subTotalRow in _queryableSubTotals.Where(row => row.Value.RowState != DataRowState.Detached && row.Value.RowState != DataRowState.Deleted)) {
                subTotalRow.Value["IsExpanded"] = false;
            }
        }

        /// <summary>
        /// Queues a false value for every live case that is currently selected, so the column
        /// changes only when the worker thread reaches each entry.
        /// </summary>
        public void ClearSelection() {
            IEnumerable<KeyValuePair<DataRow, bool>> caseRows = _queryableCases.Where(caseRow => caseRow.Value.RowState != DataRowState.Deleted && caseRow.Value.RowState != DataRowState.Detached && (bool)caseRow.Value[IsSelectedFieldName])
                .Select(caseRow => new KeyValuePair<DataRow, bool>(caseRow.Value, false));
            QueueSelection(caseRows);
        }

        /// <summary>
        /// Deleted or Detached rows are ignored instead of queued.
        /// </summary>
        public void SetSelection(DataRow row, bool selectionFlag) {
            if (row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted)
                return;
            QueueSelection(row, selectionFlag);
        }

        /// <summary>
        /// Position of the case in id order, or -1 when it is missing, deleted or detached.
        /// </summary>
        public int GetCaseIndexById(int caseId) {
            DataRow row = GetCaseById(caseId);
            if (row == null) return -1;
            if (row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted)
                return -1;
            return GetAllCases().IndexOf(row);
        }

        /// <summary>
        /// A new worker is started only when the queue was empty; otherwise the running worker will
        /// pick up the entry. The worker leaves only after seeing an empty queue under the same
        /// lock, so an entry is never left without a worker.
        /// </summary>
        private void QueueSelection(DataRow row, bool selectionFlag) {
            lock (Lock) {
                bool empty = _selectionQueue.Count == 0;
                _selectionQueue.Add(new KeyValuePair<DataRow, bool>(row, selectionFlag));
                if (empty) {
                    _selectionThread = new Thread(SelectionThreadProcessor);
                    _selectionThread.IsBackground = true;
                    _selectionThread.Start();
                }
            }
        }

        /// <summary>
        /// Same rule as the single-row overload, for a batch merged into the set in one step.
        /// </summary>
        private void QueueSelection(IEnumerable<KeyValuePair<DataRow, bool>> rows) {
            lock (Lock) {
                bool empty = _selectionQueue.Count == 0;
                _selectionQueue.UnionWith(rows);
                if (empty) {
                    _selectionThread = new Thread(SelectionThreadProcessor);
                    _selectionThread.IsBackground = true;
                    _selectionThread.Start();
                }
            }
        }

        /// <summary>
        /// Takes one entry under the lock, writes it outside the lock, then removes it and fetches
        /// the next under the lock until the queue is empty. The row writes run on this background
        /// thread, so the rows' change event handlers run there too. Which entry First returns is
        /// not set by insertion order.
        /// </summary>
        private void SelectionThreadProcessor() {
            KeyValuePair<DataRow, bool> entry;
            lock (Lock) {
                if (_selectionQueue.Count == 0) return;
                entry = _selectionQueue.First();
            }
            while (true) {
                entry.Key[IsSelectedFieldName] = entry.Value;
                lock (Lock) {
                    _selectionQueue.Remove(entry);
                    if (_selectionQueue.Count == 0) return;
                    entry = _selectionQueue.First();
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from live case rows in id order; the cached ordinal must point at a
        /// bool column, since DBNull would fail the cast.
        /// </summary>
        private void UpdateBookmarks() {
            _bookmarks = new List<DataRow>(_queryableCases.Where(row => (bool)row.Value.ItemArray[_bookmarkColumnIndex]).Select(row => row.Value));
        }

        /// <summary>
        /// Fetches the shared data source once; if that throws, the failure is logged and _caseData
        /// stays null, so the next call tries again.
        /// </summary>
        private void EnsureCaseData() {
            if (_caseData != null) {
                return;
            }
            try {
                _caseData = PRIVARA.PhdSql.CaseList.CaseListCl.Instance;
            } catch (Exception ex) {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, $"{nameof(CaseListDataUtilities)}.{nameof(EnsureCaseData)}", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
        }

        /// <summary>
        /// Turns the stored sort order into view models, keeping the first field for each label and
        /// leaving out the grand total entry apart from noting whether it has subtotal fields. A
        /// null sort order gives an empty collection with no thresholds set.
        /// </summary>
        private SortFieldViewModelCollection GenerateSortedFields(SortOrderStruc sortOrder) {
            var result = new SortFieldViewModelCollection();

            if (sortOrder == null) return result;

            result.Threshold = sortOrder.TotalThreshold;
            result.SubTotalThreshold = sortOrder.SubTotalThreshold;

            bool grandTotalHasSubTotals = false;
            foreach (SortFieldsStruc field in sortOrder.sortFields) {
                if (result.Any(vm => vm.ColumnLabel == field.ColumnLabel)) continue;
                if (field.ColumnLabel == GrandTotalSortName) {
                    grandTotalHasSubTotals = field.SubTotalFields.Any();
                    continue;
                }

                result.Add(new SortFieldViewModel {
                    ColumnLabel = field.ColumnLabel,
                    Sequence = field.Sequence,
                    Place = field.Place,
                    SortDirection = _caseListUtilities.TranslateSortDirection(field.SortDir),
                    IsGroup = field.GroupField,
                    IsSum = field.Totals
                });
            }
            // Case Name is always present; when the sort order lacks it, an unsorted entry with
            // Sequence -1 is appended.
            if (result.FirstOrDefault(field => field.ColumnLabel == CaseNameFieldName) == null) {
                result.Add(new SortFieldViewModel {
                    ColumnLabel = CaseNameFieldName,
                    Sequence = -1,
                    Place = true,
                    SortDirection = CaseListSortDirection.None,
                    IsGroup = false
                });
            }

            // Only true when the grand total entry has subtotal fields and the collection reports
            // no groups, which EnsureRelations' grand-total-only layout corresponds to.
            result.OnlyGrandTotalHasSubTotals = grandTotalHasSubTotals && !result.HasGroups;

            return result;
        }
        #endregion
    }
}
