/*
 * Wraps one incremental-case record for data binding and raises PropertyChanged as its fields are
 * read and written. The option-flag and list setters share one pattern. They skip unchanged values
 * and store the new one. Unless loading or marked as a select-all change, they ask the data layer
 * to update all child cases. They reload the current case and the case list when this row or any
 * row under it is the current case. The constructor fills the combo lists while IsLoading is true,
 * then registers three named event handlers that Dispose removes. ChildRows links rows into a tree
 * that IsCurrentCase and InParentBranch walk recursively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.PhdSql.Tables.IRR;
using PRIVARA.PhdSql.Tables;


namespace PRIVARA.ViewModels.IncRec
{
    public class IncrementalCreationViewModel : IIncrementalCreationViewModel
    {
        /// <summary>
        /// Backing value for SelectAllOptions; only its setter changes it, and the individual flag
        /// setters leave it alone.
        /// </summary>
        bool _selectAllOptions;
        /// <summary>
        /// Reentrancy guard that is true while the SelectAllOptions setter runs. A nested set
        /// raised from one of its PropertyChanged notifications returns at once instead of
        /// repeating the bulk update.
        /// </summary>
        bool _selectAllRunning;
        /// <summary>
        /// Delegates for the three named events, held in fields so the instances registered with
        /// _lclEvent stay referenced for this object's lifetime.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private Func<object, PhdEventArgs<string>, bool> _onScenarioChanged;
        private Func<object, PhdEventArgs<string>, bool> _onCaseListLoaded;
        #region Datarecords

        /// <summary>
        /// Record behind most properties. The field is readonly, yet its members are assigned, so
        /// it is a reference type and edits here change the object the caller passed in; it is also
        /// exposed as BaseStruct.
        /// </summary>
        private readonly IncrementalStruct _iRRStruct;
        /// <summary>
        /// Local event registry. Dispose sets it to null, so later Dispose calls, including the
        /// finalizer's, do nothing.
        /// </summary>
        private localEventCl _lclEvent;
        /// <summary>
        /// Data layer for the combo lists, the wfIncremental collection, the IsLinked state and
        /// updateAllChildCases.
        /// </summary>
        private readonly IncrementalCases _incrementalsDAL;

        #endregion

        #region IIncremental phierarchy

        /// <summary>
        /// Order matters here. IsLoading is raised before GetComboboxLists, so the list setters it
        /// calls skip the child-case update and the current-case reload. ChildRows is still null
        /// during that call, and IsCurrentCase tolerates this through its null check. Handlers are
        /// registered only after the lists are loaded, and IsLoading is cleared last.
        /// </summary>
        public IncrementalCreationViewModel(IncrementalStruct irrStruct, IncrementalCases incrementalDal)
        {
            _iRRStruct = irrStruct;
            _incrementalsDAL = incrementalDal;
            IsLoading = true;
            GetComboboxLists();
            _lclEvent = new localEventCl();

            _onCaseChanging = OnCaseChanging;
            _onScenarioChanged = OnScenarioChanged;
            _onCaseListLoaded = OnCaseListLoaded;

            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
            _lclEvent.addEventItem("Scenario_Changed", _onScenarioChanged);
            _lclEvent.addEventItem("CaseList_Loaded", _onCaseListLoaded);

            // Created after the lists are loaded, so IsCurrentCase saw null while GetComboboxLists
            // ran.
            ChildRows = new ObservableCollection<IIncrementalCreationViewModel>();
            OnPropertyChanged(nameof(IsEditable));
            IsLoading = false;
        }

        /// <summary>
        /// Removes the event registrations even if the owner never calls Dispose.
        /// </summary>
        ~IncrementalCreationViewModel()
        {
            Dispose();
        }

        public IncrementalStruct BaseStruct => _iRRStruct;
        public int CaseId => _iRRStruct.caseId;
        /// <summary>
        /// The setter notifies on every assignment, even when the value is unchanged.
        /// OnCaseListLoaded refreshes Casename only when this value is above zero.
        /// </summary>
        public int ParentCaseId
        {
            get => _iRRStruct.parentCaseId;
            set
            {
                _iRRStruct.parentCaseId = value;
                OnPropertyChanged(nameof(ParentCaseId));
            }
        }
        /// <summary>
        /// Also notifies CasenameTooltip, because the tooltip text is built from Casename.
        /// </summary>
        public string Casename
        {
            get => _iRRStruct.Casename;
            set
            {
                if (_iRRStruct.Casename == value) return;
                _iRRStruct.Casename = value;
                OnPropertyChanged(nameof(Casename));
                OnPropertyChanged(nameof(CasenameTooltip));
            }
        }

        public string CasenameTooltip
        {
            // Example: Casename "Base" and CaseId 42 give "Base", a line break, then "Case ID:
            // 42".
            get => string.Format("{0}{1}Case ID: {2}", Casename, Environment.NewLine, CaseId);
        }

        public string LinkNode
        {
            get => _iRRStruct.LinkNode;
            set
            {
                _iRRStruct.LinkNode = value;
                OnPropertyChanged(nameof(LinkNode));
            }
        }
        public short LinkLevel
        {
            get => _iRRStruct.LinkLevel;
            set
            {
                _iRRStruct.LinkLevel = value;
                OnPropertyChanged(nameof(LinkLevel));
            }
        }
        /// <summary>
        /// Null and unchanged values are ignored. A new classification reloads the category list
        /// and the subcategory list, using the new classification together with the Category
        /// currently stored in the record.
        /// </summary>
        public string Classification
        {
            get => _iRRStruct.Classification;
            set
            {
                if (_iRRStruct.Classification == value || value == null) return;

                _iRRStruct.Classification = value;
                // Assigns the backing fields instead of the Categories and Subcategories setters.
                // This way the child-case update and the current-case reload run once below rather
                // than three times, and the two notifications are raised by hand.
                _categories = _incrementalsDAL.readCategories(value);
                _subcategories = _incrementalsDAL.readSubCategories(value, _iRRStruct.Category);
                OnPropertyChanged(nameof(Categories));
                OnPropertyChanged(nameof(Subcategories));
                // Skipped while loading and when a checkbox has marked the change as part of
                // select-all, which leaves a single bulk update to the select-all path.
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                // IsCurrentCase is true for the current case and for every row above it. Editing
                // any of these rows forces the current case to reload and the case list to refresh
                // its data.
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Classification));
            }
        }
        /// <summary>
        /// Null and unchanged values are ignored. Unlike Classification, this setter reloads no
        /// combo list.
        /// </summary>
        public string Category
        {
            get => _iRRStruct.Category;
            set
            {
                if (_iRRStruct.Category == value || value == null) return;

                _iRRStruct.Category = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Category));
            }
        }
        /// <summary>
        /// Same guards and side effects as Category.
        /// </summary>
        public string Subcategory
        {
            get => _iRRStruct.Subcategory;
            set
            {
                if (_iRRStruct.Subcategory == value || value == null) return;

                _iRRStruct.Subcategory = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Subcategory));
            }
        }
        /// <summary>
        /// The getter lazily creates an empty list, so bindings never receive null. The setter has
        /// no equality check, so every assignment, including the constructor's, reaches the update
        /// and reload guards.
        /// </summary>
        private List<string> _classifications;
        public List<string> Classifications
        {
            get => _classifications ?? (_classifications = new List<string>());
            set
            {
                _classifications = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Classifications));
            }
        }
        /// <summary>
        /// Assigned wholesale by GetComboboxLists. The Classification setter bypasses this setter
        /// and writes _categories directly.
        /// </summary>
        private List<string> _categories;
        public List<string> Categories
        {
            get => _categories ?? (_categories = new List<string>());
            set
            {
                _categories = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Categories));
            }
        }
        /// <summary>
        /// Same lazy-empty getter and unchecked setter as Categories; Classification also writes
        /// _subcategories directly.
        /// </summary>
        private List<string> _subcategories;
        public List<string> Subcategories
        {
            get => _subcategories ?? (_subcategories = new List<string>());
            set
            {
                _subcategories = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Subcategories));
            }
        }
        /// <summary>
        /// Each boolean option below follows this shape: return if unchanged, store into the
        /// record, update child cases unless loading or select-all, reload the current case when
        /// relevant, then notify.
        /// </summary>
        public bool FiscalModels
        {
            get => _iRRStruct.FiscalModels;
            set
            {
                if (_iRRStruct.FiscalModels == value) return;

                _iRRStruct.FiscalModels = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(FiscalModels));
            }
        }
        public bool DailyData
        {
            get => _iRRStruct.DailyData;
            set
            {
                if (_iRRStruct.DailyData == value) return;

                _iRRStruct.DailyData = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(DailyData));
            }
        }
        public bool Investments
        {
            get => _iRRStruct.Investments;
            set
            {
                if (_iRRStruct.Investments == value) return;

                _iRRStruct.Investments = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Investments));
            }
        }
        /// <summary>
        /// Clearing monthly history while wfIncremental has entries also clears Forecasts. It is
        /// written to the record directly, so the Forecasts setter's own update does not run.
        /// Example: both flags are true and wfIncremental is non-empty; setting this to false
        /// leaves both false after one updateAllChildCases call. The coupling is skipped while
        /// loading or under select-all.
        /// </summary>
        public bool Monthlyhistory
        {
            get => _iRRStruct.Monthlyhistory;
            set
            {
                if (_iRRStruct.Monthlyhistory == value) return;

                _iRRStruct.Monthlyhistory = value;
                if (!IsFromSelectAll && !IsLoading)
                {
                    if (!value && _incrementalsDAL.wfIncremental != null && _incrementalsDAL.wfIncremental.Any())
                    {
                        _iRRStruct.Forecasts = false;
                        OnPropertyChanged(nameof(Forecasts));
                    }
                    _incrementalsDAL.updateAllChildCases();
                }
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Monthlyhistory));
            }
        }
        public bool Ownership
        {
            get => _iRRStruct.Ownership;
            set
            {
                if (_iRRStruct.Ownership == value) return;

                _iRRStruct.Ownership = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Ownership));
            }
        }
        /// <summary>
        /// Mirror of the Monthlyhistory rule. Turning forecasts on while wfIncremental has entries
        /// also turns monthly history on, again through the record, so only one child-case update
        /// follows.
        /// </summary>
        public bool Forecasts
        {
            get => _iRRStruct.Forecasts;
            set
            {
                if (_iRRStruct.Forecasts == value) return;

                _iRRStruct.Forecasts = value;
                if (!IsFromSelectAll && !IsLoading)
                {
                    if (value && _incrementalsDAL.wfIncremental != null && _incrementalsDAL.wfIncremental.Any())
                    {
                        _iRRStruct.Monthlyhistory = true;
                        OnPropertyChanged(nameof(Monthlyhistory));
                    }
                    _incrementalsDAL.updateAllChildCases();
                }
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Forecasts));
            }
        }
        public bool EcoOptions
        {
            get => _iRRStruct.EcoOptions;
            set
            {
                if (_iRRStruct.EcoOptions == value) return;

                _iRRStruct.EcoOptions = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(EcoOptions));
            }
        }
        public bool GeneralInfo
        {
            get => _iRRStruct.GeneralInfo;
            set
            {
                if (_iRRStruct.GeneralInfo == value) return;

                _iRRStruct.GeneralInfo = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(GeneralInfo));
            }
        }
        public bool TestData
        {
            get => _iRRStruct.TestData;
            set
            {
                if (_iRRStruct.TestData == value) return;

                _iRRStruct.TestData = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(TestData));
            }
        }
        public bool Revenue
        {
            get => _iRRStruct.Revenue;
            set
            {
                if (_iRRStruct.Revenue == value) return;

                _iRRStruct.Revenue = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Revenue));
            }
        }
        public bool Expenses
        {
            get => _iRRStruct.Expenses;
            set
            {
                if (_iRRStruct.Expenses == value) return;

                _iRRStruct.Expenses = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Expenses));
            }
        }
        public bool Shrinkage
        {
            get => _iRRStruct.Shrinkage;
            set
            {
                if (_iRRStruct.Shrinkage == value) return;

                _iRRStruct.Shrinkage = value;
                if (!IsFromSelectAll && !IsLoading)
                    _incrementalsDAL.updateAllChildCases();
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(Shrinkage));
            }
        }
        /// <summary>
        /// Writes all twelve option flags straight into the record, bypassing their setters. No
        /// per-flag update or reload runs, and the Forecasts/Monthlyhistory coupling is not
        /// applied, since both simply take the same value. One child-case update follows, then one
        /// notification per flag. Unlike the single-flag setters, this update checks
        /// IsFromSelectAll but not IsLoading, and there is no unchanged-value check.
        /// </summary>
        public bool SelectAllOptions
        {
            get => _selectAllOptions;
            set
            {
                // Drops nested sets raised while the bulk update is in progress.
                if (_selectAllRunning) return;

                _selectAllRunning = true;
                _selectAllOptions = value;
                _iRRStruct.Shrinkage = value;
                _iRRStruct.Expenses = value;
                _iRRStruct.Revenue = value;
                _iRRStruct.TestData = value;
                _iRRStruct.GeneralInfo = value;
                _iRRStruct.EcoOptions = value;
                _iRRStruct.Forecasts = value;
                _iRRStruct.Ownership = value;
                _iRRStruct.Monthlyhistory = value;
                _iRRStruct.Investments = value;
                _iRRStruct.DailyData = value;
                _iRRStruct.FiscalModels = value;
                if (!IsFromSelectAll)
                    _incrementalsDAL.updateAllChildCases();
                OnPropertyChanged(nameof(Shrinkage));
                OnPropertyChanged(nameof(Expenses));
                OnPropertyChanged(nameof(Revenue));
                OnPropertyChanged(nameof(TestData));
                OnPropertyChanged(nameof(GeneralInfo));
                OnPropertyChanged(nameof(EcoOptions));
                OnPropertyChanged(nameof(Forecasts));
                OnPropertyChanged(nameof(Ownership));
                OnPropertyChanged(nameof(Monthlyhistory));
                OnPropertyChanged(nameof(Investments));
                OnPropertyChanged(nameof(DailyData));
                OnPropertyChanged(nameof(FiscalModels));
                // The current case reloads once after all flags change, rather than once per flag.
                if (IsCurrentCase && !IsLoading)
                {
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
                    CaseListViewModel.Instance.UpdateCurrentCaseData();
                }
                OnPropertyChanged(nameof(SelectAllOptions));
                // Cleared only after every notification has been raised, so handlers reacting to
                // them cannot restart the bulk update.
                _selectAllRunning = false;
            }
        }
        /// <summary>
        /// A flag to differentiate if the value was changed from the select all or not,
        /// doing this we avoid multiple calls to the db, the flag will be handled by the Checkboxes.
        /// </summary>
        public bool IsFromSelectAll { get; set;}

        /// <summary>
        /// True when this row's link level equals the base level constant.
        /// </summary>
        public bool IsBaseCase => LinkLevel == IncRecConstants.BaseLinkLevel;

        /// <summary>
        /// True when this row is the current case or, recursively, when any row under it is.
        /// Example: in a chain A, B, C with C current, all three report true and a sibling of C
        /// reports false. The null check covers construction, before ChildRows is set.
        /// </summary>
        public bool IsCurrentCase => CaseId != CurrentCaseCl.Instance.CaseId
                    ? ChildRows != null && ChildRows.Any(c => c.IsCurrentCase)
                    : true;

        public bool IsLoading { get; set; }
        /// <summary>
        /// Editable when there is no data layer or the data layer is not linked; re-notified on
        /// each Scenario_Changed event.
        /// </summary>
        public bool IsEditable => _incrementalsDAL == null || !_incrementalsDAL.IsLinked;
        /// <summary>
        /// Child rows of this case; IsCurrentCase, InParentBranch and IsDescendantOf all recurse
        /// through it.
        /// </summary>
        public ObservableCollection<IIncrementalCreationViewModel> ChildRows { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Removes the handlers registered in the constructor, disposes the registry and clears the
        /// field, so repeat calls find null and do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandlers();
                _lclEvent.Dispose();
                _lclEvent = null;
            }
        }

        /// <summary>
        /// Re-notifies only this row's IsCurrentCase. Every row registers its own handler, so
        /// ancestors refresh through their own calls.
        /// </summary>
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            OnPropertyChanged(nameof(IsCurrentCase));
            return true;
        }

        /// <summary>
        /// True when this row's CaseId appears anywhere beneath any of the given rows. The given
        /// rows themselves are not matched, so passing only this row gives false unless its CaseId
        /// recurs below it. An empty list gives false.
        /// </summary>
        public bool InParentBranch(List<IIncrementalCreationViewModel> pModels)
        {
            return pModels.Any(p => IsDescendantOf(p));
        }

        /// <summary>
        /// Depth-first search that matches by CaseId rather than by reference, so a different view
        /// model for the same case also counts. Every visited row must have non-null ChildRows,
        /// which the constructor sets.
        /// </summary>
        private bool IsDescendantOf(IIncrementalCreationViewModel baseModel)
        {
            return baseModel.ChildRows.Any(child => child.CaseId == CaseId || IsDescendantOf(child));
        }



        #endregion

        /// <summary>
        /// Re-notifies IsEditable so bindings reread the data layer's IsLinked value for the new
        /// scenario.
        /// </summary>
        private bool OnScenarioChanged(object sender, PhdEventArgs<string> ea)
        {
            OnPropertyChanged(nameof(IsEditable));
            return false;
        }
        /// <summary>
        /// Goes through the public list setters. It must therefore run while IsLoading is true to
        /// avoid child-case updates and current-case reloads, and the constructor arranges that.
        /// </summary>
        private void GetComboboxLists()
        {
            Classifications = _incrementalsDAL.readClassifications();
            Categories = _incrementalsDAL.readCategories(_iRRStruct.Classification);
            Subcategories = _incrementalsDAL.readSubCategories(_iRRStruct.Classification, _iRRStruct.Category);
        }

        /// <summary>
        /// Refreshes the name from the loaded case list only for rows whose ParentCaseId is above
        /// zero. The record is written directly and Casename notified, without the Casename
        /// setter's equality check.
        /// </summary>
        private bool OnCaseListLoaded(object sender, PhdEventArgs<string> ea)
        {
            if (ParentCaseId > 0)
            {
                _iRRStruct.Casename = CaseListDataUtilities.Instance.GetCaseNameById(CaseId);
                OnPropertyChanged(nameof(Casename));
            }
            return true;
        }
    }
}
