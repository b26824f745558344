/*
 * ProjectScenarioCl wraps one ProjectScenarioStruc row from ProjectScenarioClass's table list,
 * marks itself Change on each property write, and copies records between that table list and a
 * bindable collection: LoadList and Refresh fill the collection, while both Save overloads push
 * Change, Insert and Delete records back and call setAll. ProjectScenarioViewModel keeps a lazily
 * built singleton holding the scenarios of one project, reloads it on a project-changed event,
 * tracks the selected scenario in the current user's state and fires Scenario_Changing and
 * Scenario_Changed events. It also exposes a view filtered by label. A static Loading counter on
 * the record base class suppresses status changes and reloads while a load is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    #region ProjectScenarioCl

    public class ProjectScenarioCl : PhdBaseCl<ProjectScenarioCl>, IComparer<ProjectScenarioCl>
    {
        /// <summary>
        /// Backing record: each property reads and writes it directly, and the Dirty status lives
        /// in its Status field so the status travels with the row into the table list on Save.
        /// </summary>
        private ProjectScenarioStruc _workStruc;
        public int ProjectScenarioId
        {
            get { return _workStruc.ProjectScenarioId; }

            // Every write, even of an equal value, raises PropertyChanged and marks the record
            // Change, except while loading, when the Dirty setter ignores it.
            set
            {
                _workStruc.ProjectScenarioId = value;
                RaisePropertyChanged("ProjectScenarioId");
                Dirty = RecordStatus.Change;
            }
        }

        public int ProjProjectId
        {
            get { return _workStruc.ProjProjectId; }

            set
            {
                _workStruc.ProjProjectId = value;
                RaisePropertyChanged("ProjProjectId");
                Dirty = RecordStatus.Change;
            }
        }

        public int CorpScenarioId
        {
            get { return _workStruc.CorpScenarioId; }

            set
            {
                _workStruc.CorpScenarioId = value;
                RaisePropertyChanged("CorpScenarioId");
                Dirty = RecordStatus.Change;
            }
        }

        public DateTime ReportDate
        {
            get { return _workStruc.ReportDate; }

            set
            {
                _workStruc.ReportDate = value;
                RaisePropertyChanged("ReportDate");
                Dirty = RecordStatus.Change;
            }
        }

        public override RecordStatus Dirty
        {
            get
            {
                // While loading, the base copy is brought in line with the struc, so both report
                // the status the table row carried.
                if (Loading > 0 && base.Dirty != _workStruc.Status)
                    base.Dirty = _workStruc.Status;
                return _workStruc.Status;
            }

            set
            {
                // don't change status if loading
                if (Loading > 0)
                    return;

                // Syncing first makes the base setter start from the struc's status; afterwards
                // the struc takes whatever base.Dirty ends up holding.
                if (base.Dirty != _workStruc.Status)
                    base.Dirty = _workStruc.Status;
                base.Dirty = value;
                _workStruc.Status = base.Dirty;
            }
        }

        public ProjectScenarioCl()
        {
        }

        /// <summary>
        /// Null throws InvalidOperationException. Otherwise the struc becomes the new record's
        /// backing row without passing through the setters, so Dirty is not touched.
        /// </summary>
        public static explicit operator ProjectScenarioCl(ProjectScenarioStruc x)
        {
            if (x == null)
                throw new System.InvalidOperationException();
            return new ProjectScenarioCl { _workStruc = x };
        }

        public static explicit operator ProjectScenarioStruc(ProjectScenarioCl x)
        {
            if (x == null)
                throw new System.InvalidOperationException();
            // Returns the backing row; both Save overloads use this to reach the table-side
            // record.
            return x._workStruc;
        }

        public override void LoadList(SortableObservableCollection<ProjectScenarioCl> pList)
        {
            // Raising the counter makes the Dirty setter ignore writes for the whole copy below.
            IncrementLoading();
            try
            {
                // clear out old data
                pList.Clear();

                // load all records
                PhdSql.Tables.Projects.ProjectScenarioClass.ProjectScenarioClassInstance.getAll();

                // copy to the list
                foreach (ProjectScenarioStruc lrec in PhdSql.Tables.Projects.ProjectScenarioClass.ProjectScenarioClassInstance.WorkList)
                {
                    var cl = (ProjectScenarioCl)lrec;
                    // While the counter is raised this assignment is ignored, so each record keeps
                    // the Status its struc already carries from the table.
                    cl.Dirty = RecordStatus.Clean;
                    // add to view model collection
                    pList.Add(cl);
                }

            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed; records added before the failure stay in the
                // list.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "PorjectScenarioCl.LoadList", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
            finally
            {
                // Lowers the counter even after a failure, so later status writes are not silently
                // dropped.
                DecrementLoading();
            }

        }

        public override void Save(SortableObservableCollection<ProjectScenarioCl> pList)
        {
            try
            {
                // by iterating backwards when we delete the tables list the enumerator gets hosed
                for (var i = pList.Count - 1; i >= 0; i--)
                {
                    var cl = pList[i];
                    // Only records with a pending status are written back; Clean ones are skipped.
                    if (cl.Dirty != RecordStatus.Clean)
                    {
                        var workClass = (ProjectScenarioStruc)cl;
                        switch (cl.Dirty)
                        {
                            case RecordStatus.Change:
                                workClass.Status = RecordStatus.Change;
                                // The table list indexer keyed by the struc replaces the stored
                                // row for that record.
                                ProjectScenarioClass.ProjectScenarioClassInstance.WorkList[workClass] = workClass;
                                break;
                            case RecordStatus.Insert:
                                workClass.Status = RecordStatus.Insert;

                                ProjectScenarioClass.ProjectScenarioClassInstance.WorkList.Add(workClass);
                                break;
                            case RecordStatus.Delete:
                                workClass.Status = RecordStatus.Delete;

                                // Here the row stays in the table list marked Delete, and the
                                // record leaves the bindable list at once.
                                ProjectScenarioClass.ProjectScenarioClassInstance.WorkList[workClass] = workClass;
                                pList.Remove(cl);
                                break;
                        }
                        // setAll runs inside the loop, once per dirty record, so three pending
                        // records give three calls.
                        ProjectScenarioClass.ProjectScenarioClassInstance.setAll();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop; records at lower indexes keep their pending status
                // and are not written.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "PorjectScenarioCl.Save", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
        }

        public override void Save()
        {
            try
            {
                // Saves just this record; unlike the list overload, Delete here takes the row out
                // of the table list.
                var workClass = (ProjectScenarioStruc)this;
                switch (Dirty)
                {
                    case RecordStatus.Change:
                        workClass.Status = RecordStatus.Change;
                        ProjectScenarioClass.ProjectScenarioClassInstance.WorkList[workClass] = workClass;
                        break;
                    case RecordStatus.Insert:
                        workClass.Status = RecordStatus.Insert;
                        ProjectScenarioClass.ProjectScenarioClassInstance.WorkList.Add(workClass);
                        break;
                    case RecordStatus.Delete:
                        // Re-reads the table's stored row before marking it, so the Delete status
                        // goes on that row.
                        workClass = ProjectScenarioClass.ProjectScenarioClassInstance.WorkList[workClass];
                        workClass.Status = RecordStatus.Delete;
                        // The row returned by setById is removed from the table list, and the
                        // list's DeletedList is emptied before setAll runs below.
                        ProjectScenarioClass.ProjectScenarioClassInstance.WorkList.Remove(
                            ProjectScenarioClass.ProjectScenarioClassInstance.setById(workClass)
                        );
                        ProjectScenarioClass.ProjectScenarioClassInstance.WorkList.DeletedList.Clear();
                        break;
                }
                // Dirty is unchanged by the switch, so setAll runs for any non-Clean status,
                // including one the switch does not handle.
                if (Dirty != RecordStatus.Clean)
                    ProjectScenarioClass.ProjectScenarioClassInstance.setAll();
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "PorjectScenarioCl.Save", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
        }

        public int Compare(ProjectScenarioCl x, ProjectScenarioCl y)
        {
            // Null-aware order: nulls first, two nulls equal, otherwise by ProjectScenarioId.
            return x != null ? y != null ? x.ProjectScenarioId.CompareTo(y.ProjectScenarioId) : 1 : y != null ? -1 : 0;
        }

        public override int CompareTo(ProjectScenarioCl other)
        {
            // other must not be null; the order is by ProjectScenarioId only.
            return ProjectScenarioId.CompareTo(other.ProjectScenarioId);
        }

        public void PrimeUnique(ref ProjectScenarioStruc workStruc, ProjectScenarioCl cv)
        {
            // Copies only the key into the target struc; no other field changes.
            workStruc.ProjectScenarioId = cv.ProjectScenarioId;
        }

        private string _label;

        public string Label
        {
            get
            {
                // Looked up lazily from CorpScenarioViewModel by CorpScenarioId and cached. An
                // empty result is not cached, so every read repeats the lookup until a label is
                // found.
                if (string.IsNullOrEmpty(_label))
                    _label = CorpScenarioViewModel.GetById(CorpScenarioId).Label;
                return _label;
            }

            // Setting null or empty makes the next read look the label up again.
            set { _label = value; }
        }

        public void LoadList(SortableObservableCollection<ProjectScenarioCl> pList, int pId)
        {
            // Same counter rule as the other LoadList: the Clean assignments below are ignored
            // while it is raised.
            IncrementLoading();
            try
            {
                // clear out old data
                pList.Clear();
                // Re-reading the table list before the copy gives the loop below current records to
                // read.
                ProjectScenarioClass.ProjectScenarioClassInstance.getAll();

                // copy to the list
                foreach (ProjectScenarioStruc lrec in PhdSql.Tables.Projects.ProjectScenarioClass.ProjectScenarioClassInstance.WorkList
                    .Where(workClass => workClass.ProjProjectId == pId)
                    .Select(workClass => workClass))
                {
                    var cl = (ProjectScenarioCl)lrec;
                    cl.Dirty = RecordStatus.Clean;
                    // add to view model collection
                    pList.Add(cl);
                }
                // Example: labels "Low", "All Cases", "High" end as "All Cases", "High", "Low".
                // Without an "All Cases" entry the method returns here and the list keeps table
                // order, unsorted.
                var allScen = pList.Find(t => t.Label == "All Cases");
                if (allScen == null)
                    return;
                pList.Remove(allScen);
                pList.Sort(cl => cl.Label, ListSortDirection.Ascending);
                pList.Insert(0, allScen);
            }
            catch (System.Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0);
            }
            finally
            {
                // Also runs on the early return above, so the counter is always lowered.
                DecrementLoading();
            }
        }

        /// <summary>
        /// Always reads "No Abbr"; writes are discarded.
        /// </summary>
        public string Abbr { get => "No Abbr" ; set {} }
        #region New Abbreviation handling for Scenarios
        /// <summary>
        /// Same filtered copy as LoadList(pList, pId), but without getAll, so it uses the table
        /// list as it stands. It raises no counter, so the Clean assignments take effect unless
        /// another load is running, and it does no "All Cases" reordering.
        /// </summary>
        public void Refresh(SortableObservableCollection<ProjectScenarioCl> pList, int pId)
        {
            try
            {
                // clear out old data
                pList.Clear();

                // copy to the list
                foreach (ProjectScenarioStruc lrec in PhdSql.Tables.Projects.ProjectScenarioClass.ProjectScenarioClassInstance.WorkList
                    .Where(workClass => workClass.ProjProjectId == pId)
                    .Select(workClass => workClass))
                {
                    var cl = (ProjectScenarioCl)lrec;
                    cl.Dirty = RecordStatus.Clean;
                    // add to view model collection
                    pList.Add(cl);
                }
            }
            catch (System.Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0);
            }
        }


        #endregion END New Abbreviation handling for Scenarios

        /// <summary>
        /// Reads the current user's scenario, not this record's CorpScenarioId.
        /// </summary>
        public int CurrentScenarioId => CurrentUserClass.Instance.ScenarioId;
    }
    #endregion

    #region ProjectScenarioViewModel
    public class ProjectScenarioViewModel : PhdBaseViewModel<ProjectScenarioCl>
    {
        /// <summary>
        /// Singleton reference with the same double-checked locking as Instance below.
        /// </summary>
        private static volatile ProjectScenarioViewModel _csVm;
        private static readonly object StopLock = new object();

        /// <summary>
        /// Delegates to the two handlers, assigned once when Instance builds the singleton.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onProjectChanged;
        private Func<object, PhdEventArgs<string>, bool> _onScenarioChanging;

        private ProjPropScenClass _selectedItem;
        /// <summary>
        /// ProjectScenarioId of the last item SelectedItem accepted; a repeat of the same id is
        /// skipped.
        /// </summary>
        private int _projScenId;
        /// <summary>
        /// Empty shows every item in WorkView.
        /// </summary>
        private string _filterString = "";

        public ProjectScenarioViewModel()
        {
            // WorkStruct is the loader behind Load and Load(int).
            WorkStruct = new ProjectScenarioCl();
            ViewModelName = "ProjectScenario";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        public override ProjectScenarioCl this[ProjectScenarioCl index]
        {
            get
            {
                var val = new ProjectScenarioCl();
                // Lookup by ProjectScenarioId; a miss returns the new blank record, never null.
                using (var enumerator = _workList.Where(t => t.ProjectScenarioId == index.ProjectScenarioId).GetEnumerator())
                {
                    if (enumerator.MoveNext())
                        val = enumerator.Current;
                }
                return val;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                // A null value throws; with no matching id nothing is replaced.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ProjectScenarioId == index.ProjectScenarioId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        /// <summary>
        /// Unlike other singletons, the list is not loaded here; Load(int) or the project-changed
        /// handler fills it.
        /// </summary>
        public static ProjectScenarioViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            var vm = new ProjectScenarioViewModel();
                            vm._onProjectChanged = vm.OnProjectChanged;
                            vm._onScenarioChanging = vm.OnScenarioChanging;
                            _csVm = vm;
                        }
                    }
                }
                return _csVm;
            }
        }

        public static void Clear()
        {
            _csVm?.Dispose(true);

            _csVm = null;
        }

        public ProjPropScenClass SelectedItem
        {
            get { return _selectedItem; }

            set
            {
                // Null or the same id only raises the notification so bound controls re-read; no
                // state changes.
                if (value == null || _projScenId == value.ProjectScenarioId)
                {
                    RaisePropertyChanged("SelectedItem");
                    return;
                }
                _projScenId = value.ProjectScenarioId;
                _selectedItem = value;
                // The current user's scenario id and label are set before the event fires, so
                // anything reading CurrentUserClass during it sees the new scenario.
                CurrentUserClass.Instance.ScenarioId = _selectedItem.CorpScenarioId;
                CurrentUserClass.Instance.ScenarioLabel = _selectedItem.Label;
                WorkList.MoveCurrentTo(_selectedItem);
                RaisePropertyChanged("SelectedItem");

                // The event and setLoggedInUser run only when no load is in progress.
                if (Loading <= 0 && _selectedItem != null)
                {
                    EventMgr.Fire("Scenario_Changed", this, new PhdEventArgs<string>("Scenario Changed", _selectedItem.CorpScenarioId));
                    var ll = new LoggedInUser();
                    ll.setLoggedInUser();
                }
            }
        }

        public void Load(int pId, bool pLoad)
        {
            // With pLoad the inner load runs between IncLoading and DecLoading.
            if (pLoad)
                IncLoading();

            Load(pId);
            if (pLoad)
                DecLoading();
        }

        public void Load(int pId)
        {
            // While any record-level load is running, this call returns and the list keeps its old
            // contents.
            if (PhdBaseCl<ProjectScenarioCl>.Loading != 0)
                return;

            _workList.Clear();
            WorkStruct.LoadList(_workList, pId);
        }

        public static ProjectScenarioCl GetById(int pProjScenId)
        {
            // The probe carries only the id; a missing id returns a new blank record, not null.
            return Instance[new ProjectScenarioCl { ProjectScenarioId = pProjScenId }];
        }

        public static bool ScenarioInProject(int pProjId, int pScenId)
        {
            // Side effect: the shared list is replaced with pProjId's scenarios. If a load is
            // running, Load returns early and the existing list is checked instead.
            Instance.Load(pProjId);
            return Instance.WorkList.Where(x => x.ProjProjectId == pProjId && x.CorpScenarioId == pScenId).Any();
        }

        private bool OnProjectChanged(object sender, PhdEventArgs<string> ea)
        {
            // Only events labelled "Project Changed" act; the handler returns false in every case.
            if (ea.SenderLabel == "Project Changed")
            {
                // Data holds the project id: a positive id loads and selects the first scenario,
                // zero or negative empties the list.
                if ((int)ea.Data > 0)
                {
                    Load((int)ea.Data);
                    _workList.MoveCurrentToFirst();
                    // A project with no scenarios fires no event.
                    if (WorkList.CurrentObject == null)
                        return false;
                    EventMgr.Fire("Scenario_Changing", this, new PhdEventArgs<string>("Scenario Changing", _workList.CurrentObject));
                }
                else
                {
                    WorkList.Clear();
                }
            }
            return false;
        }

        private bool OnScenarioChanging(object sender, PhdEventArgs<string> ea)
        {
            if (ea.Data != null)
            {
                // prime list to current record
                WorkList.MoveCurrentTo(ea.Data);
                // Sets _selectedItem directly, bypassing the setter, so _projScenId and the
                // current user's scenario are not updated here. Data must be a ProjPropScenClass
                // or the cast throws.
                if (Loading <= 0 && ea.Data != null)
                {
                    var item = (ProjPropScenClass)ea.Data;
                    _selectedItem = item;
                    RaisePropertyChanged("SelectedItem");
                    EventMgr.Fire("Scenario_Changed", this, new PhdEventArgs<string>("Scenario Changed", _selectedItem.CorpScenarioId));
                    var ll = new LoggedInUser();
                    ll.setLoggedInUser();
                }
            }
            return false;
        }

        private void CurrentScenarioChanged()
        {
            // An empty property name tells WPF bindings that every property changed.
            RaisePropertyChanged(string.Empty);
        }

        [Bindable(true)]
        public ListCollectionView WorkView
        {
            get
            {
                // The filter is installed once, on first read; DeferRefresh makes the view refresh
                // a single time, when the using block ends.
                if (_workList.CollectionView.Filter == null)
                {
                    using (_workList.CollectionView.DeferRefresh())
                    {
                        _workList.CollectionView.Filter = ListFilter;
                    }
                }
                return _workList.CollectionView;
            }
        }

        [Bindable(true)]
        public string FilterString
        {
            get { return _filterString; }

            set
            {
                _filterString = value;
                RaisePropertyChanged("FilterString");
                // Refresh reruns ListFilter over every item so the view matches the new text.
                WorkView.Refresh();
            }
        }

        private bool ListFilter(object item)
        {
            var entry = item as ProjectScenarioCl;
            if (entry == null)
                return false;
            // Case-insensitive substring match via ToUpper: "case" matches "All Cases". Items with
            // an empty Label are hidden unless the filter is empty, and reading Label may trigger
            // its lookup.
            return string.IsNullOrEmpty(_filterString) ||
                   (!string.IsNullOrEmpty(entry.Label) && entry.Label.ToUpper().Contains(_filterString.ToUpper()));
        }

        public void SetSelected(int scenarioId, bool pQuiet = false)
        {
        }

        public void ListUpdated()
        {
            // Tells bindings to re-read WorkList after its contents were changed elsewhere.
            RaisePropertyChanged(nameof(WorkList));
        }
    }
    #endregion
}
