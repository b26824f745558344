/*
 * Loads, holds and edits the case-scenario rows that link a project, a scenario and a case. Each
 * row wraps a CaseScenarioStruc record, and every property setter writes into that record, raises
 * PropertyChanged and marks the row as changed. LoadList and _Load both fill the shared
 * CaseScenarioClass worklist through getByCluster, then keep only the rows whose project and
 * scenario match. Load runs _Load on a BackgroundWorker and copies the result into the target
 * collection when the worker completes. It then fires "Case_Loaded" or "Case_Cleared". The start
 * and kill dates are wrapped lazily, and a change inside either link marks the whole row dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;


namespace PRIVARA.ViewModels
{
    public partial class CaseScenarioCl : PhdBaseCl<CaseScenarioCl>,  IComparer<CaseScenarioCl>
    {
        #region Fields
        /// <summary>
        /// Kept in a field so that the same delegate instance registered for "VM_CaseChanged" stays
        /// referenced for as long as this object lives.
        /// </summary>
        private readonly Func<Object, PhdEventArgs<string>, bool> _onCaseChanging;
        /// <summary>
        /// Target collection of the latest asynchronous Load, and the collection the completion
        /// handler fills. A second Load before the first completes replaces it.
        /// </summary>
        private SortableObservableCollection<CaseScenarioCl> _workList;
        /// <summary>
        /// Result buffer from _Load. LoadBackground reads it under _loadLock and then sets it to
        /// null.
        /// </summary>
        private List<CaseScenarioCl> _newList;
        private readonly object _loadLock = new object();
        private int _projId;
        private int _scenId;
        /// <summary>
        /// Backing record for every data property, so edits made here are held in this record.
        /// </summary>
        private CaseScenarioStruc _workStruc;
        private CorpLinkDateCl _killDate;
        private CorpLinkDateCl _startDate;
        #endregion
        #region Private CTOR
        /// <summary>
        /// Handler for "VM_CaseChanged". It refreshes the bindings on CurrentCase and CurrentCaseId
        /// only when the id carried in the event data is positive. It returns false in every case.
        /// </summary>
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            int cid = (int)ea.Data;

            if (cid > 0)
            {
                RaisePropertyChanged(nameof(CurrentCase));
                RaisePropertyChanged(nameof(CurrentCaseId));
            }

            return false;
        }
        public CaseScenarioCl()
        {
            // In the designer no backing record is created and no event is registered, so the data
            // properties cannot be used there.
            if (IsDesignMode()) return;

            _workStruc = new CaseScenarioStruc();
            _onCaseChanging = OnCaseChanging;
            LclEvent.addEventItem("VM_CaseChanged", _onCaseChanging);
        }
        #endregion

        #region Single List Loader
        public void LoadList(SortableObservableCollection<CaseScenarioCl> pList, int pProjId, int pScenId)
        {
            // Ids start at 1, so a zero or negative id returns at once and leaves pList untouched,
            // not even cleared.
            if (pProjId < 1 || pScenId < 1) return;

            IncrementLoading();
            try
            {
                pList.Clear();

                // The shared worklist is cleared first so that rows from an earlier query cannot
                // leak into this one. getByCluster then refills it.
                CaseScenarioClass.CaseScenarioClassInstance.WorkList.Clear();
                CaseScenarioClass.CaseScenarioClassInstance.getByCluster(new CaseScenarioStruc
                    {ProjProjectId = pProjId, CorpScenarioId = pScenId});
                // The rows are filtered again by both ids. Only rows of the requested project and
                // scenario are kept, even when the shared list holds others.
                foreach (CaseScenarioStruc workClass in CaseScenarioClass.CaseScenarioClassInstance.WorkList.Where(
                    workClass => workClass.ProjProjectId == pProjId && workClass.CorpScenarioId == pScenId))
                {
                    var cv = (CaseScenarioCl)workClass;
                    // Rows fresh from storage start as Clean, so only later property edits mark
                    // them as changed.
                    cv.Dirty = RecordStatus.Clean;
                    pList.Add(cv);
                }
            }
            catch (Exception exp)
            {
                // An exception is logged and swallowed, so pList may be left holding only the rows
                // added before the failure.
                LogCl.Instance.GuiLogError(exp, true, LogSubsysEnum.GUI);
            }
            finally { DecrementLoading(); }
        }

        #endregion

        #region Separate List Loader
        /// <summary>
        /// Same query as LoadList, but the rows go into the private _newList, which is not bound to
        /// the UI. This lets the method run on the worker thread. Invalid ids return before
        /// _newList is replaced.
        /// </summary>
        public void _Load(int pProjId, int pScenId)
        {
            if (pProjId < 1 || pScenId < 1) return;

            IncrementLoading();
            try
            {
                _newList = new List<CaseScenarioCl>();
                CaseScenarioClass.CaseScenarioClassInstance.WorkList.Clear();
                CaseScenarioClass.CaseScenarioClassInstance.getByCluster(new CaseScenarioStruc {ProjProjectId = pProjId, CorpScenarioId = pScenId});
                foreach (CaseScenarioStruc workClass in CaseScenarioClass.CaseScenarioClassInstance.WorkList.Where(
                    workClass => workClass.ProjProjectId == pProjId && workClass.CorpScenarioId == pScenId))
                {
                    var cv = (CaseScenarioCl)workClass;
                    cv.Dirty = RecordStatus.Clean;
                    _newList.Add(cv);
                }
            }
            catch (Exception exp)
            {
                LogCl.Instance.GuiLogError(exp, true, LogSubsysEnum.GUI);
            }
            finally { DecrementLoading(); }
        }
        /// <summary>
        /// Asynchronous entry point. It clears pList at once, records the target and ids in fields
        /// for the worker, and starts a BackgroundWorker. The list is refilled later in
        /// LoadBackgroundCompleted.
        /// </summary>
        public void Load(SortableObservableCollection<CaseScenarioCl> pList, int pProjId, int pScenId)
        {
            IncLoading();

            if (pList == null)
                DecLoading();
            else
            {
                pList.Clear();
                _workList = pList;
                _projId = pProjId;
                _scenId = pScenId;
                var bw = new BackgroundWorker();
                bw.DoWork += LoadBackground;
                bw.RunWorkerCompleted += LoadBackgroundCompleted;
                bw.RunWorkerAsync(5000);
            }
        }
        private void LoadBackground(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The lock keeps one worker's fill of _newList and its handoff into e.Result from
                // mixing with another worker's, because both use the same field.
                lock (_loadLock)
                {
                    _Load(_projId, _scenId);
                    e.Result = _newList;
                    // The field is set to null after the handoff, so the finished list is
                    // reachable only through e.Result.
                    _newList = null;
                }
            }
            catch (Exception exp)
            {
                LogCl.Instance.GuiLogError(exp, true, LogSubsysEnum.GUI);
            }
        }
        /// <summary>
        /// Runs after the worker finishes. On success it copies the result into _workList. It then
        /// moves the view to the first item and fires "Case_Loaded" with that item's CaseCaseId, or
        /// "Case_Cleared" with -1 when the list is empty.
        /// </summary>
        private void LoadBackgroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {

                // On cancel or error the target is not refilled here. It stays as Load left it,
                // already cleared.
                if (e.Cancelled == false && e.Error == null)
                {
                    _workList.Clear();
                    var newList = e.Result as List<CaseScenarioCl>;
                    if (newList != null)
                    {

                        foreach (CaseScenarioCl cv in newList)
                        {
                            _workList.Add(cv);
                        }
                    }
                }
                _workList.MoveCurrentToFirst();
                try
                {
                    if (_workList.Count > 0)
                    {
                        var caseId = ((CaseScenarioCl)_workList.GetItemAt(0)).CaseCaseId;
                        EventMgr.Fire("Case_Loaded", this, new PhdEventArgs<string>("Case Loaded", caseId));
                    }
                    else
                    {
                        EventMgr.Fire("Case_Cleared", this, new PhdEventArgs<string>("Case Cleared", -1));
                    }
                }
                catch (Exception exp)
                {
                    LogCl.Instance.GuiLogError(exp, true, LogSubsysEnum.GUI);
                }
                finally
                {
                    // Placed in finally so the loading counter is decremented even when firing the
                    // event throws.
                    DecrementLoading();
                }
            }
            catch (Exception exp)
            {
                LogCl.Instance.GuiLogError(exp, true, LogSubsysEnum.GUI);
            }
        }

        #endregion

        #region Property CompareTo

        
        /// <summary>
        /// Orders rows by CaseScenarioId, with null sorting before any row. For example, null
        /// against a row gives -1, two nulls give 0, and ids 3 against 7 give a negative result.
        /// </summary>
        public int Compare(CaseScenarioCl x, CaseScenarioCl y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            else
            {
                return y == null ? 1 : x.CaseScenarioId.CompareTo(y.CaseScenarioId);
            }
        }

        #endregion

        #region Properties

        #region Current Case
        // CurrentCase is the currently selected case in ScenarioLifeView. It is NOT necessarily the case
        // that is currently loaded elsewhere. This class defines two properties
        // which serve the same purpose: to return the currently selected case id (idendical 
        // to CurrentCaseId defined in CurrentUserClass.
        static public int CurrentCaseId => CurrentUserClass.Instance.CurrentCaseId;
        /// <summary>
        /// Instance form of the static CurrentCaseId, which returns the same value and exists for
        /// bindings on an instance.
        /// </summary>
        public int CurrentCase => CurrentUserClass.Instance.CurrentCaseId;

        /// <summary>
        /// Looks up the case label on every read, using this row's CaseCaseId.
        /// </summary>
        public string CaseName => CaseCasesViewModel.GetById(CaseCaseId).Label;
        #endregion

        #region Keyed Properties

        public int CaseScenarioId
        {
            get => _workStruc.CaseScenarioId;
            set
            {
                // Each setter returns early when the value is unchanged, so setting the same value
                // raises no notification and leaves the status as it was.
                if (_workStruc.CaseScenarioId == value) return;
                _workStruc.CaseScenarioId = value;
                RaisePropertyChanged(nameof(CaseScenarioId));
                Dirty = RecordStatus.Change;
            }
        }

        # endregion

        # region Foreign Key Properties

        public int ProjProjectId
        {
            get => _workStruc.ProjProjectId;
            set
            {
                if (_workStruc.ProjProjectId == value) return;
                _workStruc.ProjProjectId = value;
                RaisePropertyChanged(nameof(ProjProjectId));
                Dirty = RecordStatus.Change;
            }
        }

        public int CorpScenarioId
        {
            get => _workStruc.CorpScenarioId;
            set
            {
                if (_workStruc.CorpScenarioId == value) return;
                _workStruc.CorpScenarioId = value;
                RaisePropertyChanged(nameof(CorpScenarioId));
                Dirty = RecordStatus.Change;
            }
        }

        public int CaseCaseId
        {
            get => _workStruc.CaseCaseId;
            set
            {
                if (_workStruc.CaseCaseId == value) return;
                _workStruc.CaseCaseId = value;
                RaisePropertyChanged(nameof(CaseCaseId));
                Dirty = RecordStatus.Change;
            }
        }

        # endregion

        # region Normal Properties

        public bool ExcludeSum
        {
            get => _workStruc.ExcludeSum;
            set
            {
                if (_workStruc.ExcludeSum == value) return;
                _workStruc.ExcludeSum = value;
                RaisePropertyChanged(nameof(ExcludeSum));
                Dirty = RecordStatus.Change;
            }
        }

        public ExcludeVolumesEnum ExcludeVol
        {
            get => _workStruc.ExcludeVol;
            set
            {
                if (_workStruc.ExcludeVol == value) return;
                _workStruc.ExcludeVol = value;
                RaisePropertyChanged(nameof(ExcludeVol));
                Dirty = RecordStatus.Change;
            }
        }

        public bool ExcludeCash
        {
            get => _workStruc.ExcludeCash;
            set
            {
                if (_workStruc.ExcludeCash == value) return;
                _workStruc.ExcludeCash = value;
                RaisePropertyChanged(nameof(ExcludeCash));
                Dirty = RecordStatus.Change;
            }
        }

        public DateTime EclDate
        {
            get => _workStruc.EclDate;
            set
            {
                if (_workStruc.EclDate == value) return;
                _workStruc.EclDate = value;
                RaisePropertyChanged("ECLDate");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// On read, a missing date record is first created empty. The wrapper is rebuilt and
        /// LinkChanged attached whenever the cached wrapper's LinkDateId no longer matches the
        /// record's. The display text is refreshed on each read.
        /// </summary>
        public CorpLinkDateCl KillDate
        {
            get
            {
                if (_workStruc.KillDate == null)
                {
                    _workStruc.KillDate = new CorpLinkDateStruc();
                    _killDate = (CorpLinkDateCl)_workStruc.KillDate;
                    _killDate.AddHandler(LinkChanged);
                }

                if (_killDate == null || (_killDate.LinkDateId != _workStruc.KillDate.LinkDateId))
                {
                    _killDate = (CorpLinkDateCl)_workStruc.KillDate;
                    _killDate.AddHandler(LinkChanged);
                }
                _killDate.UpdateText();
                return _killDate;
            }
            set
            {
                // A null value or the same record is ignored. The setter stores only the record
                // and leaves _killDate alone, and the next read re-wraps it if the LinkDateId
                // differs.
                if (value == null || _workStruc.KillDate == (CorpLinkDateStruc)value) return;
                _workStruc.KillDate = (CorpLinkDateStruc)value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(KillDate));
            }
        }

        /// <summary>
        /// Same lazy wrapping and re-wrapping by LinkDateId as KillDate, applied to the start-date
        /// record.
        /// </summary>
        public CorpLinkDateCl StartDate
        {
            get
            {
                if (_workStruc.StartDate == null)
                {
                    _workStruc.StartDate = new CorpLinkDateStruc();
                    _startDate = (CorpLinkDateCl)_workStruc.StartDate;
                    _startDate.AddHandler(LinkChanged);
                }

                if (_startDate == null || (_startDate.LinkDateId != _workStruc.StartDate.LinkDateId))
                {
                    _startDate = (CorpLinkDateCl)_workStruc.StartDate;
                    _startDate.AddHandler(LinkChanged);
                }
                _startDate.UpdateText();
                return _startDate;
            }
            set 
            {
                if (value == null || _workStruc.StartDate == (CorpLinkDateStruc)value) return;
                _workStruc.StartDate = (CorpLinkDateStruc)value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(StartDate));
            }
        }
        /// <summary>
        /// Attached to both date wrappers. A change inside either link marks this row as changed
        /// and refreshes the bindings on both dates.
        /// </summary>
        public void LinkChanged(object sender, PropertyChangedEventArgs e)
        {
            Dirty = RecordStatus.Change;
            RaisePropertyChanged(nameof(KillDate));
            RaisePropertyChanged(nameof(StartDate));
        }


        public double CaseDiscountFactor
        {
            get => _workStruc.CaseDiscountFactor;
            set
            {
                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (Math.Abs(_workStruc.CaseDiscountFactor - value) <= double.Epsilon) return;
                _workStruc.CaseDiscountFactor = value;
                RaisePropertyChanged(nameof(CaseDiscountFactor));
                Dirty = RecordStatus.Change;
            }
        }

        public bool UpdDiscountFactor
        {
            get => _workStruc.UPDDiscountFactor;
            set
            {
                if (_workStruc.UPDDiscountFactor == value) return;
                _workStruc.UPDDiscountFactor = value;
                RaisePropertyChanged(nameof(UpdDiscountFactor));
                Dirty = RecordStatus.Change;
            }
        }

        public int MaxEcoYears
        {
            get => _workStruc.MaxEcoYears;
            set
            {
                if (_workStruc.MaxEcoYears == value) return;
                _workStruc.MaxEcoYears = value;
                RaisePropertyChanged(nameof(MaxEcoYears));
                Dirty = RecordStatus.Change;
            }
        }
        public bool UpdMaxEcoYears
        {
            get => _workStruc.UPDMaxEcoYears;
            set
            {
                if (_workStruc.UPDMaxEcoYears == value) return;
                _workStruc.UPDMaxEcoYears = value;
                RaisePropertyChanged(nameof(UpdMaxEcoYears));
                Dirty = RecordStatus.Change;
            }
        }

        public int EcoStatus
        {
            get => _workStruc.EcoStatus;
            set
            {
                if (_workStruc.EcoStatus == value) return;
                _workStruc.EcoStatus = value;
                RaisePropertyChanged(nameof(EcoStatus));
                Dirty = RecordStatus.Change;
            }
        }

        # endregion

        
        #endregion

        #region Conversion Operators

        /// <summary>
        /// Wraps the given record directly rather than copying its fields. The constructor still
        /// runs first, so every converted row also registers its own "VM_CaseChanged" handler.
        /// </summary>
        public static explicit operator CaseScenarioCl(CaseScenarioStruc x)
        {
            if (x == null)
                throw new InvalidOperationException();
            return new CaseScenarioCl {_workStruc = x};
        }

        public static explicit operator CaseScenarioStruc(CaseScenarioCl x)
        {
            if (x == null)
                throw new InvalidOperationException();
            // Returns the held record itself, so the record reflects every edit made through this
            // row.
            return x._workStruc;
        }

        #endregion
    }
}
