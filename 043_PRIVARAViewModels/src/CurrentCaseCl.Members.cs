/*
 * Holds the current case's state: the case record in _workStruc, the shared CurrentCaseClass that
 * owns the scenario rows and sub-lists, cached lists, and the handler delegates. Record setters
 * write into _workStruc and then call CaseEdited. Outside a load, CaseEdited marks both the record
 * and the case as Change. Values that depend on the scenario (volume, cash and summary exclusion,
 * report, start and kill dates) come from CaseScenarioStruc, the row for the user's current
 * scenario, and edits to them set that row's own Status. Most lists are kept in fields that stay
 * null until their first read.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The current case's fields and the general-information and scenario properties read from the
    /// case record (_workStruc) and the case's row for the current scenario.
    /// </summary>
    public partial class CurrentCaseCl
    {
        #region Fields

        private static CurrentCaseCl _csVm;
        /// <summary>
        /// These command fields are static, so each command object is shared by every CurrentCaseCl
        /// rather than made per instance.
        /// </summary>
        private static NextCaseCommand _nextCase, _nextAndSaveCase;
        private static PreviousCaseCommand _prevCase, _prevAndSaveCase;
        private static NextBookmarkCommand _nextBookmark;
        private static PreviousBookmarkCommand _prevBookmark;
        private static CaseSaveCommand _saveCaseCommand;
        private static CaseRestoreCommand _restoreCaseCommand;

        /// <summary>
        /// Taken from the shared CurrentCaseClass instance when this object is created. The
        /// scenario rows, volume multipliers, cutoffs and qualified products all come from it.
        /// </summary>
        private CurrentCaseClass _workCl = CurrentCaseClass.CurrentCaseClassInstance;
        /// <summary>
        /// The case record behind every general-information property; CaseEdited sets its Status so
        /// the record is written on save.
        /// </summary>
        private CaseCasesStruc _workStruc;

        private SortableObservableCollection<CaseOverStaticVarCl> _staticVariablesList, _altStaticVariablesList;
        private CaseOwnershipViewModel _caseOwnershipList;
        private SortableObservableCollection<CaseOwnershipCl> _altQualOwnershipList;
        private SortableObservableCollection<ModelCashTemplateCl> _cashTemplateList;
        private ModelTrancheViewModel _modelTrancheList;
        private ModelBalancePoolViewModel _modelBalancePoolList;
        private ModelDepreciationPoolViewModel _modelDepreciationPoolList;
        private ObservableCollection<ViewFormsCl> _fiscalTerms;
        private ObservableCollection<ClassificationCl> _classifications;
        private ObservableCollection<CorpRsvClassCl> _categories;
        private ObservableCollection<CorpRsvCategoryCl> _subCategories;
        private SortableObservableCollection<QualifiedProductCl> _qualProducts;
        private ObservableCollection<DisplayPhaseConfig> _modelPhaseConfigurationList;
        private DisplayPhaseConfig _modelPhaseConfig;
        private CorpWellTypeViewModel _wellTypeList;
        private CorpWellTypeCl _selectedWellType;
        private WellboreCompletionViewModel _wellboreCompletions;
        private ProductionEditorViewModel _testProduction;
        /// <summary>
        /// Read by Ecl, DiscValue, IROR, Payout and ROI; replaced as a whole through
        /// EcoStatusValues.
        /// </summary>
        private EcoStatusStruct _ecoStatusStruct;
        /// <summary>
        /// Copies taken by LoadStartDate and LoadKillDate. They are not refreshed when read, so
        /// they keep their values until those loaders run again.
        /// </summary>
        private CorpLinkDateCl _startDate, _killDate;

        // Lists built by the case's other screens; only released here when the case changes.
        private IDisposable _caseProductList, _caseMultipliers, _completions, _projectionQualifier,
            _volumeMultipliers, _cuttoffProducts, _volumeMultiProducts, _cutOffs, _caseNotesList;

        /// <summary>
        /// WorkerSupportsCancellation lets CancelAsync be called on this worker; without it,
        /// CancelAsync throws InvalidOperationException.
        /// </summary>
        private readonly BackgroundWorker _reLoadCase = new BackgroundWorker { WorkerSupportsCancellation = true };
        private int _loadingCaseId, _waitingCaseId;
        private bool _waitingOnCaseList, _isReadOnly, _isFromPhaseConfigChange, caseNoteAdded;

        private Func<object, PhdEventArgs<string>, bool> _onIdCodeUpdating, _onCaseChanging, _onCaseCleared,
            _onScenarioListChanged, _onClassChanged, _onStaticVariableChanged, _onStaticVariableSegmentAdded,
            _onStaticVariableSegmentDeleted, _onCasListLoaded;
        private Action<object, PhdEventArgs<string>> _onDisplayQualifierChanged, _onReloadQualifier;
        private Func<object, PhdEventArgs<int>, bool> _onGainedReadWrite;
        /// <summary>
        /// The type matches OnNewEcl, whose event carries an EcoStatusStruct rather than a string.
        /// </summary>
        private Func<object, PhdEventArgs<EcoStatusStruct>, bool> _onNewEcl;

        #endregion

        #region Case record

        public int CaseId
        {
            // The setter raises the change but does not call CaseEdited, so assigning an id never
            // marks the case dirty.
            get => _workStruc.CaseCaseId;
            set { _workStruc.CaseCaseId = value; RaisePropertyChanged(nameof(CaseId)); }
        }

        public string CaseName
        {
            get => _workStruc.Label;
            // This setter and the general-information setters below do not compare against the old
            // value. Assigning the same name again outside a load still marks the case as Change.
            set { _workStruc.Label = value; CaseEdited(nameof(CaseName)); }
        }

        public int CorpConventionId
        {
            get => _workStruc.CorpConventionId;
            set { _workStruc.CorpConventionId = value; CaseEdited(nameof(CorpConventionId)); }
        }

        public int CurrencyId
        {
            get => _workStruc.CorpCurrencyId;
            // Raises CurrencySymbol as well, because that property is worked out from CurrencyId
            // on every read.
            set { _workStruc.CorpCurrencyId = value; CaseEdited(nameof(CurrencyId)); RaisePropertyChanged(nameof(CurrencySymbol)); }
        }

        public string CurrencySymbol => CurrencyFunc.GetSymbol(CurrencyId);

        public int CaseType
        {
            get => _workStruc.CaseType;
            set { _workStruc.CaseType = value; CaseEdited(nameof(CaseType)); }
        }

        public int WellType
        {
            get => _workStruc.WellType;
            set { _workStruc.WellType = value; CaseEdited(nameof(WellType)); }
        }

        public string Field
        {
            get => _workStruc.Field;
            set { _workStruc.Field = value; CaseEdited(nameof(Field)); }
        }

        public string Reservoir
        {
            get => _workStruc.Reservoir;
            set { _workStruc.Reservoir = value; CaseEdited(nameof(Reservoir)); }
        }

        public double TotalDepth
        {
            get => _workStruc.TotalDepth;
            set { _workStruc.TotalDepth = value; CaseEdited(nameof(TotalDepth)); }
        }

        public bool OnShore
        {
            get => _workStruc.OnShore;
            set { _workStruc.OnShore = value; CaseEdited(nameof(OnShore)); }
        }

        public bool DeepWater
        {
            get => _workStruc.DeepWater;
            set { _workStruc.DeepWater = value; CaseEdited(nameof(DeepWater)); }
        }

        public string Location
        {
            get => _workStruc.Location;
            set { _workStruc.Location = value; CaseEdited(nameof(Location)); }
        }

        public string OperatorName
        {
            get => _workStruc.OperatorName;
            set { _workStruc.OperatorName = value; CaseEdited(nameof(OperatorName)); }
        }

        public string Well
        {
            get => _workStruc.Well;
            set { _workStruc.Well = value; CaseEdited(nameof(Well)); }
        }

        public string Country
        {
            get => _workStruc.Country;
            set { _workStruc.Country = value; CaseEdited(nameof(Country)); }
        }

        public string County
        {
            get => _workStruc.County;
            set { _workStruc.County = value; CaseEdited(nameof(County)); }
        }

        public string State
        {
            get => _workStruc.State;
            set { _workStruc.State = value; CaseEdited(nameof(State)); }
        }

        public double Area
        {
            get => _workStruc.Area;
            set { _workStruc.Area = value; CaseEdited(nameof(Area)); }
        }

        public string GasGather
        {
            get => _workStruc.GasGather;
            set { _workStruc.GasGather = value; CaseEdited(nameof(GasGather)); }
        }

        public string OilGather
        {
            get => _workStruc.OilGather;
            set { _workStruc.OilGather = value; CaseEdited(nameof(OilGather)); }
        }

        public double Latitude
        {
            get => _workStruc.Latitude;
            set { _workStruc.Latitude = value; CaseEdited(nameof(Latitude)); }
        }

        public double Longitude
        {
            get => _workStruc.Longitude;
            set { _workStruc.Longitude = value; CaseEdited(nameof(Longitude)); }
        }

        public string ConventionLabel => _workStruc.ConventionLabel;

        public int ClassSortNumber
        {
            get => _workStruc.ClassSortNumber;
            // Classification, category and sub-category form a chain. A new classification
            // rebuilds the category list after the record is updated, so the rebuild sees the new
            // sort number.
            set { _workStruc.ClassSortNumber = value; CaseEdited(nameof(ClassSortNumber)); UpdateCategoriesList(); }
        }

        public int RsvClassSortNumber
        {
            get => _workStruc.RsvClassSortNumber;
            // In the same way, a new category rebuilds the sub-category list that depends on it.
            set { _workStruc.RsvClassSortNumber = value; CaseEdited(nameof(RsvClassSortNumber)); UpdateSubCategoriesList(); }
        }

        public int RsvCatSortNumber
        {
            get => _workStruc.RsvCatSortNumber;
            set { _workStruc.RsvCatSortNumber = value; CaseEdited(nameof(RsvCatSortNumber)); }
        }

        /// <summary>
        /// Read-only here; it changes only when the record's phase is changed, for example through
        /// CasePhaseLabel, which raises MajorPhase.
        /// </summary>
        public int MajorPhase => _workStruc.MajorPhaseId;

        public string MajorPhaseLabel => _workStruc.MajorPhaseLabel;

        public bool IsFromCaseListDelete { get; set; }

        /// <summary>
        /// These lists are created empty on first read, so a binding never receives null.
        /// </summary>
        public ObservableCollection<ClassificationCl> Classifications => _classifications ?? (_classifications = new ObservableCollection<ClassificationCl>());

        public ObservableCollection<CorpRsvClassCl> Categories => _categories ?? (_categories = new ObservableCollection<CorpRsvClassCl>());

        public ObservableCollection<CorpRsvCategoryCl> SubCategories => _subCategories ?? (_subCategories = new ObservableCollection<CorpRsvCategoryCl>());

        /// <summary>
        /// Returns the position of the first item whose sort number equals the case's. For example,
        /// classifications with sort numbers 10, 20 and 30 and a ClassSortNumber of 20 give 1. An
        /// empty list or no match gives -1.
        /// </summary>
        public int SelectedClassificationIndex => IndexOf(Classifications, c => c.ClassSortNumber == ClassSortNumber);

        public int SelectedCategoriesIndex => IndexOf(Categories, c => c.RsvClassSortNumber == RsvClassSortNumber);

        public int SelectedSubCategoriesIndex => IndexOf(SubCategories, c => c.RsvCatSortNumber == RsvCatSortNumber);

        public CorpWellTypeCl SelectedWellType
        {
            get => _selectedWellType;
            set
            {
                // The selection is stored even when it is null. A null leaves WellType unchanged.
                _selectedWellType = value;
                // The id is copied only when it differs, so choosing the type the case already has
                // does not mark the case edited.
                if (value != null && value.CorpWellTypeId != WellType)
                {
                    WellType = value.CorpWellTypeId;
                }
                RaisePropertyChanged(nameof(SelectedWellType));
            }
        }

        /// <summary>The case's products as qualified for the current scenario.</summary>
        public SortableObservableCollection<QualifiedProductCl> QualProducts
        {
            get
            {
                // Built only once. With no saved case (CaseId 0 or less) the list stays empty, and
                // it is returned as is until _qualProducts is set back to null.
                if (_qualProducts == null)
                {
                    _qualProducts = new SortableObservableCollection<QualifiedProductCl>();
                    if (CaseId > 0)
                    {
                        foreach (QualifiedProductsStruc product in _workCl.getAllQualifiedProducts())
                        {
                            _qualProducts.Add((QualifiedProductCl)product);
                        }
                    }
                }
                return _qualProducts;
            }
        }

        #endregion

        #region Scenario row

        /// <summary>The case's row for the current scenario (the first row when none matches).</summary>
        public CaseScenarioStruc CaseScenarioStruc =>
            _workCl.CaseScenarioList.FirstOrDefault(s => s.CorpScenarioId == CurrentUser.ScenarioId)
            ?? _workCl.CaseScenarioList.FirstOrDefault();

        private ExcludeVolumesEnum ExcludeVol
        {
            // With no scenario row, the case counts as not excluded.
            get => CaseScenarioStruc?.ExcludeVol ?? ExcludeVolumesEnum.NotExcluded;
            set
            {
                var scenario = CaseScenarioStruc;
                // With no scenario row, or no actual change, nothing is marked and no change is
                // raised.
                if (scenario == null || scenario.ExcludeVol == value) return;
                scenario.ExcludeVol = value;
                // Marks the scenario row itself so that row is saved. CaseEdited then marks the
                // case and raises the first option, and the lines below raise the other three. For
                // example, moving from FromReports to NotExcluded lets ExcludeIndividual turn
                // false while NotExcluded turns true.
                scenario.Status = RecordStatus.Change;
                CaseEdited(nameof(ExcludeIndividual));
                RaisePropertyChanged(nameof(ExcludeSummary));
                RaisePropertyChanged(nameof(ExcludeGross));
                RaisePropertyChanged(nameof(NotExcluded));
            }
        }

        // The four volume choices are one setting; setting one of them true chooses it.
        public bool ExcludeIndividual { get => ExcludeVol == ExcludeVolumesEnum.FromReports; set { if (value) ExcludeVol = ExcludeVolumesEnum.FromReports; } }
        /// <summary>
        /// Setting any of these to false does nothing. The choice changes only when another option
        /// is set true.
        /// </summary>
        public bool ExcludeSummary { get => ExcludeVol == ExcludeVolumesEnum.FromSummaryReports; set { if (value) ExcludeVol = ExcludeVolumesEnum.FromSummaryReports; } }
        public bool ExcludeGross { get => ExcludeVol == ExcludeVolumesEnum.GrossVolumeFromSummary; set { if (value) ExcludeVol = ExcludeVolumesEnum.GrossVolumeFromSummary; } }
        public bool NotExcluded { get => ExcludeVol == ExcludeVolumesEnum.NotExcluded; set { if (value) ExcludeVol = ExcludeVolumesEnum.NotExcluded; } }

        public bool ExcludeCash
        {
            // With no scenario row, the value reads as false, and the setter below does nothing.
            get => CaseScenarioStruc?.ExcludeCash ?? false;
            set
            {
                var scenario = CaseScenarioStruc;
                if (scenario == null || scenario.ExcludeCash == value) return;
                scenario.ExcludeCash = value;
                scenario.Status = RecordStatus.Change;
                CaseEdited(nameof(ExcludeCash));
            }
        }

        public bool ExcludeSum
        {
            // Works like ExcludeCash: the value is false when there is no row, and an actual
            // change marks both the row and the case.
            get => CaseScenarioStruc?.ExcludeSum ?? false;
            set
            {
                var scenario = CaseScenarioStruc;
                if (scenario == null || scenario.ExcludeSum == value) return;
                scenario.ExcludeSum = value;
                scenario.Status = RecordStatus.Change;
                CaseEdited(nameof(ExcludeSum));
            }
        }

        public CorpLinkDateCl StartDate => _startDate;

        public CorpLinkDateCl KillDate => _killDate;

        /// <summary>The scenario's report date (the user's default date when there is no case).</summary>
        public DateTime RptDate => CaseScenarioStruc?.ReportDate ?? CurrentUser.DefaultDate;

        public string ReportDate => RptDate.ToShortDateString();

        /// <summary>The later of the case start date and the report date.</summary>
        public CorpLinkDateCl LaterDate =>
            StartDate != null && StartDate.HardDate > RptDate ? StartDate : (CorpLinkDateCl)RptDate;

        private void LoadStartDate()
        {
            // Reads the date of the current scenario row. It stays null when there is no row or
            // that row has no start date.
            var struc = CaseScenarioStruc?.StartDate;
            _startDate = struc == null ? null : (CorpLinkDateCl)struc;
            RaisePropertyChanged(nameof(StartDate));
            // LaterDate compares this date with the report date, so it is raised too.
            RaisePropertyChanged(nameof(LaterDate));
        }

        private void LoadKillDate()
        {
            // Works like LoadStartDate, but only KillDate depends on this field.
            var struc = CaseScenarioStruc?.KillDate;
            _killDate = struc == null ? null : (CorpLinkDateCl)struc;
            RaisePropertyChanged(nameof(KillDate));
        }

        #endregion

        #region Economics status

        public EcoStatusStruct EcoStatusValues
        {
            get => _ecoStatusStruct;
            set
            {
                // Only EcoStatusValues is raised here. Ecl, DiscValue and the other values read
                // from this struct are raised only where their own code raises them.
                _ecoStatusStruct = value;
                RaisePropertyChanged(nameof(EcoStatusValues));
            }
        }

        #endregion

        private void CaseEdited(string propertyName)
        {
            // Any IsLoading of 0 or below counts as not loading. Values filled in during a load
            // leave both statuses untouched.
            if (IsLoading <= 0)
            {
                // Both the record's Status and the case's Dirty are set. The record status decides
                // whether the record row is written, and Dirty reports that the case has unsaved
                // edits.
                _workStruc.Status = RecordStatus.Change;
                Dirty = RecordStatus.Change;
            }
            // The change is raised even during a load, so bindings show the loaded values.
            RaisePropertyChanged(propertyName);
        }

        private static int IndexOf<T>(ObservableCollection<T> list, Func<T, bool> match)
        {
            // Scans in order and stops at the first match, so with duplicate sort numbers the
            // earliest item wins.
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i])) return i;
            }
            return -1;
        }
    }
}
