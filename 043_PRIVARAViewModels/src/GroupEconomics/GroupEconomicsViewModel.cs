/*
 * Backs the group-economics settings panel of the open case: LoadCases reads its group record and
 * member cases into a grid, maps the stored group type to a combo selection, and per-type state
 * methods decide which options are shown, enabled and defaulted. One lazily created instance holds
 * this state and is reloaded when the case changes. Option setters write into
 * _currentCaseGroupProperties and mark pending changes, except while the Loading counter is above
 * zero. Type changes may prompt to save, reload or revert the case. Compiles run CaseEco on a
 * BackgroundWorker after any pending save, and adds, deletes and selections are broadcast through
 * EventMgr.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Flyout;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ViewModels;
using PRIVARA.ViewModels.ViewModels.GroupEconomics;

namespace PRIVARA.ViewModels.GroupEconomics
{
    /// <summary>
    /// A single instance of this flyout view-model is kept and reloaded per case rather than
    /// recreated. The private constructor and the Instance getter enforce this. Dispose clears the
    /// instance only once Initialized has dropped to zero, so the next Instance read builds a fresh
    /// one.
    /// </summary>
    public class GroupEconomicsViewModel : CaseTableFlyoutViewModel
    {
        #region Cargo Cult / Backflip Stuff

        /// <summary>
        /// Singleton instance of this view-model.
        /// </summary>
        private static GroupEconomicsViewModel _instance;

        /// <summary>
        /// Singleton instance of <see cref="GroupEconomicsViewModel"/>.
        /// </summary>
        public static GroupEconomicsViewModel Instance
        {
            get
            {
                // The first read constructs the view-model and runs Initialize, which builds the
                // option lists through InitializeViewModel. Later reads return the same object
                // until Dispose sets _instance back to null.
                if (_instance != null) return _instance;
                _instance = new GroupEconomicsViewModel();
                _instance.Initialize();
                return _instance;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// These constants are compared with GroupCaseOption.EnumValue and with the record's
        /// SumPlot value to choose per-type behaviour. They must match the values produced by
        /// GroupCasePropertyLists, or the switches below fall through to their default branches.
        /// </summary>
        private const int IndividualTypeValue = 0;
        private const int SimpleSumPlotTypeValue = 20;
        private const int AllocationGELUnit = 3;
        private const int NonGELAllocationUnit = 27;
        private const int NonGELUnit = 26;
        private const int AggregateUnit = 6;
        private const int ProjectionUnit = 4;
        private const int WaterFlood = 25;
        private const int NormalizedCurveTypeValue = 23;
        private const int UnitCaseTypeValue = 1;
        private const int IncomeTaxTypeValue = 7;
        /// <summary>
        /// This grid column holds each member's case id. Deletion, graph selection, de-duplication
        /// on drop and the event payloads all read it.
        /// </summary>
        public const string ChildCaseIdColumnName = "ChildCaseId";

        private GroupCasePropertyLists _groupCasePropertyList;
        private GroupCasesUi _groupCaseUi;
        /// <summary>
        /// This is the group record of the open case, taken from GroupPropertiesList[0] in
        /// LoadCases. Every option setter writes into it and stamps its Status.
        /// </summary>
        private CaseGroupPropertyStruc _currentCaseGroupProperties;
        /// <summary>
        /// This is the economic-limit entry of VolumeGatheringTypes. It is held so
        /// ChangeToNormCurveState can remove it and the other state methods can put it back.
        /// </summary>
        private GroupCaseOption _ecoLimitOption;
        private int _caseCount;
        /// <summary>
        /// This is the open case id captured in LoadCases. ViewIsCurrentCase compares dropped rows
        /// against it, so a case is not added to its own group.
        /// </summary>
        private int _currentCaseId;
        private bool _disableGELforQC;
        /// <summary>
        /// This flag is true only while the DisableGELforQC setter calls IsDirty. It tells IsDirty
        /// to flag the panel without marking the current case as changed.
        /// </summary>
        private bool _isFromDisableGELforQC;
        private bool _casesCanDieBeforeEcoLimit;
        private bool _userBlendedOwnership;
        private bool _sumDailyHistory;
        private bool _bOEAllocation;
        private bool _showDropHelper;
        private bool _isLinked;
        private bool _showIndividualDropCasesMessage;
        /// <summary>
        /// This is set when the user declines to save before a type change. CaseRefreshed acts only
        /// while it is true, and it clears the flag on entry.
        /// </summary>
        private bool _caseTypeChanging;
        /// <summary>
        /// These flags are raised around deletions and selections driven from the graph side
        /// (OnDeleteSelectedCases, SelectCases). While they are set, those operations skip their
        /// own change events, so the change is not echoed back.
        /// </summary>
        private bool _isFromGraphDelete;
        private bool _isFromGraphsSelectionChanged;
        private bool _isVolumeGatheringEnabled;
        private bool _isGatherVolumesEnabled;
        private bool _isUseBlendedOwnershipEnabled;
        private bool _isVolumeGatheringVisible;
        private bool _isGatherVolumesVisible;
        private bool _isBeginNormalizationAtVisible;
        private bool _isNormalizedOnVisible;
        private bool _isUserBlendedOwnershipVisible;
        private bool _isCasesCanDieVisible;
        private bool _isDisableGELVisible;
        private bool _isCaseTypeEditable;
        private bool _isSumDailyHistoryEnabled;
        private bool _isSumDailyHistoryVisible;
        private bool _isBOEAllocationEnabled;
        private bool _isBOEAllocationVisible;
        private string _caseName;
        private ObservableCollection<UiGroupCaseOption> _caseTypes;
        private ObservableCollection<GroupCaseOption> _volumeGatheringTypes;
        private ObservableCollection<GroupCaseOption> _volumeInterestTypes;
        private ObservableCollection<GroupEcoOptionsStruc> _normalizedOnOptions;
        private ObservableCollection<GroupEcoOptionsStruc> _beginNormalizationOptions;
        private UiGroupCaseOption _selectedGroupEconomicsType;
        /// <summary>
        /// These four case-type options are removed from CaseTypes in LoadInitialData and kept
        /// here. LoadCases and CaseRefreshed select them from these fields because a search of
        /// CaseTypes would not find them.
        /// </summary>
        private UiGroupCaseOption _sumPlotCaseTypeOption;
        private UiGroupCaseOption _normCurveCaseTypeOption;
        private UiGroupCaseOption _standardCaseTypeOption;
        private UiGroupCaseOption _waterfloodCaseTypeOption;
        private int _selectedCaseTypeIndex;
        /// <summary>
        /// This is the requested type, remembered across the case reload that CaseRefreshed waits
        /// for after a "No" answer.
        /// </summary>
        private GroupCaseOption _newGroupEconomicsType;
        private GroupCaseOption _selectedVolumeGathering;
        private GroupCaseOption _selectedVolumeInterest;
        private GroupEcoOptionsStruc _selectedNormalizedOn;
        private GroupEcoOptionsStruc _selectedBeginNormalization;
        /// <summary>
        /// The handler delegates are stored in fields so that the exact instance passed to
        /// addEventItem can later be passed to removeEventHandler. This is what makes one-shot
        /// subscriptions possible.
        /// </summary>
        private readonly Func<object, PhdEventArgs<string>, bool> _onCaseLoaded;
        private readonly Func<object, PhdEventArgs<string>, bool> _onCaseSaved;
        private readonly Func<object, PhdEventArgs<string>, bool> _onCaseRefreshed;
        /// <summary>
        /// This worker runs CaseEco compilation off the calling thread. Its IsBusy flag also
        /// disables ApplyCommand.
        /// </summary>
        private readonly BackgroundWorker _buildCaselistData;
        private Visibility _isPendingChangesVisible;
        /// <summary>
        /// This is a nesting counter, read atomically through Loading. While it is above zero,
        /// setters record Clean status, IsDirty writes are dropped, and most defaults and events
        /// are skipped. Every increment must be matched by a decrement.
        /// </summary>
        private long _loading;

        #endregion

        #region Constructor

        /// <summary>
        /// The new modifier hides the base member, so code that holds a base-typed reference reads
        /// the base member and not this auto-property.
        /// </summary>
        public new bool FormIsLoaded { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupEconomicsViewModel"/> class.
        /// </summary>
        private GroupEconomicsViewModel()
        {
            // Fired events go through the shared PhdEventMgrCl manager. LclEvent holds the
            // subscriptions this instance adds and removes.
            EventMgr = PhdEventMgrCl.EventManager;

            LclEvent = new localEventCl();

            // One worker is reused for every compile. DoWork calls CaseEco, and RunWorkerCompleted
            // restores the UI and announces the result.
            _buildCaselistData = new BackgroundWorker();
            _buildCaselistData.DoWork += CompileBackground;
            _buildCaselistData.RunWorkerCompleted += CompileBackgroundCompleted;

            // listen for case changes (because this is a singleton with phd-specific case data)
            _onCaseLoaded = GroupCompile;
            // Only the save and case-list-delete handlers are attached here, and they stay
            // attached for the object's life. _onCaseLoaded and _onCaseRefreshed are attached to
            // Case_Changed later, as one-shot handlers, by the compile path and the type-change
            // path.
            _onCaseSaved = OnCaseSaved;
            _onCaseRefreshed = CaseRefreshed;
            LclEvent.addEventItem("Case_Saved", _onCaseSaved);
            LclEvent.addEventItem("CaseList_Delete", OnCaseListDeleted);
        }

        // get rid of lclevent
        ~GroupEconomicsViewModel()
        {
            // The finalizer releases the local event subscriptions held by LclEvent.
            if (LclEvent != null) LclEvent.Dispose();
        }

        #endregion

        #region Bindable Properties

        #region Case Type Combo Properties

        /// <summary>
        /// Gets the visibility of themain grid, hides for "single case" type
        /// </summary>
        public Visibility CompileVisibility
        {
            get
            {
                // The getter also resyncs IsPendingChangesVisible from IsDirty, so each binding
                // read refreshes the pending-changes indicator as a side effect.
                IsPendingChangesVisible = IsDirty ? Visibility.Visible : Visibility.Hidden;
                // With no selection the area stays visible, while GridVisibility collapses in that
                // case. A standard (individual) type collapses the area and any other type shows
                // it.
                if (SelectedGroupEconomicsType == null) return Visibility.Visible;
                return SelectedGroupEconomicsType.Data.EnumValue == IndividualTypeValue
                           ? Visibility.Collapsed
                           : Visibility.Visible;
            }
        }

        #endregion

        #region Data Grid Visibility


        public bool UseBlendedOwnership
        {
            get { return _userBlendedOwnership; }
            set
            {
                // Each option setter follows one pattern: return if unchanged, notify, copy the
                // value into the group record, stamp Status Clean while loading or Change
                // otherwise, then mark dirty only outside loading. For example, LoadCases sets
                // this with Loading at 1, so the record stays Clean and IsDirty is untouched.
                if (_userBlendedOwnership == value)
                    return;
                _userBlendedOwnership = value;
                OnPropertyChanged("UseBlendedOwnership");
                _currentCaseGroupProperties.UseBlendedOwnership = value;
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
                IsDirty = Loading <= 0;
            }
        }

        public bool CasesCanDieBeforeEcoLimit
        {
            get { return _casesCanDieBeforeEcoLimit; }
            set
            {
                if (_casesCanDieBeforeEcoLimit == value) return;
                _casesCanDieBeforeEcoLimit = value;
                OnPropertyChanged("CasesCanDieBeforeEcoLimit");
                _currentCaseGroupProperties.CasesCanDieBeforeTheGEL = value;
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
                IsDirty = Loading <= 0;
            }
        }

        public bool SumDailyHistory
        {
            get { return _sumDailyHistory; }
            set
            {
                if (_sumDailyHistory == value) return;
                _sumDailyHistory = value;
                OnPropertyChanged("SumDailyHistory");
                _currentCaseGroupProperties.SumDaily = value;
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
                IsDirty = Loading <= 0;
            }
        }

        public bool BOEAllocation
        {
            get { return _bOEAllocation; }
            set
            {
                if (_bOEAllocation == value) return;
                _bOEAllocation = value;
                _currentCaseGroupProperties.BOEAllocations = value;
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
                IsDirty = Loading <= 0;

                OnPropertyChanged("BOEAllocation");
            }
        }

        /// <summary>
        /// LoadCases rebuilds this collection from the record's AGUnitOptions and attaches
        /// AgUnitOptionsChanged through AddHandler. Flipping an option therefore marks the record
        /// changed.
        /// </summary>
        public SortableObservableCollection<CaseGroupAllocationCl> AGUnitOptions { get; set; }

        public bool DisableGELforQC
        {
            get { return _disableGELforQC; }
            set
            {
                if (_disableGELforQC == value) return;
                _disableGELforQC = value;
                OnPropertyChanged("DisableGELforQC");
                _currentCaseGroupProperties.DisableGELforQC = value;
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
                // The flag brackets the IsDirty call, so the panel shows pending changes but
                // CurrentCaseCl is not marked dirty. If nothing else is dirty, toggling this
                // switch alone lets OnCompileDataCommandExecuted compile at once with the new
                // value instead of saving first.
                _isFromDisableGELforQC = true;
                IsDirty = Loading <= 0;
                _isFromDisableGELforQC = false;
            }
        }

        #endregion

        #region Combo Collections

        /// <summary>
        /// Gets or sets a collection of the editable case types.
        /// </summary>
        public new ObservableCollection<UiGroupCaseOption> CaseTypes
        {
            // LoadInitialData replaces the option collections wholesale, so these setters only
            // notify. The ChangeTo*State methods edit VolumeGatheringTypes in place.
            get { return _caseTypes; }
            set
            {
                _caseTypes = value;
                OnPropertyChanged("CaseTypes");
            }
        }

        public ObservableCollection<GroupCaseOption> VolumeGatheringTypes
        {
            get { return _volumeGatheringTypes; }
            set
            {
                _volumeGatheringTypes = value;
                OnPropertyChanged("VolumeGatheringTypes");
            }
        }

        public ObservableCollection<GroupCaseOption> VolumeInterestTypes
        {
            get { return _volumeInterestTypes; }
            set
            {
                _volumeInterestTypes = value;
                OnPropertyChanged("VolumeInterestTypes");
            }
        }

        public ObservableCollection<GroupEcoOptionsStruc> NormalizedOnOptions
        {
            get { return _normalizedOnOptions; }
            set
            {
                _normalizedOnOptions = value;
                OnPropertyChanged("NormalizedOnOptions");
            }
        }

        public ObservableCollection<GroupEcoOptionsStruc> BeginNormalizationOptions
        {
            get { return _beginNormalizationOptions; }
            set
            {
                _beginNormalizationOptions = value;
                OnPropertyChanged("BeginNormalizationOptions");
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Gets or sets a bool indicating whether or not there are pending changes.
        /// </summary>
        public override bool IsDirty
        {
            get { return base.IsDirty; }
            set
            {
                // Writes made while loading are dropped entirely. Setter calls during LoadCases
                // therefore cannot leave pending-change state behind.
                if (Loading > 0) return;
                base.IsDirty = value;
                // A dirty panel also marks the shared current case as Change. That makes the next
                // compile or type change save first. The DisableGELforQC setter suppresses this
                // step through _isFromDisableGELforQC.
                if (Loading <= 0 && base.IsDirty)
                {
                    if (!_isFromDisableGELforQC)
                    {
                        CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
                    }
                }

                // The indicator is updated on every accepted write, both true and false.
                IsPendingChangesVisible = base.IsDirty ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility IsPendingChangesVisible
        {
            get { return _isPendingChangesVisible; }
            set
            {
                _isPendingChangesVisible = value;
                OnPropertyChanged("IsPendingChangesVisible");
            }
        }
        #endregion

        #region Selected Properties

        /// <summary>
        /// Gets or sets the currently selected group case type.
        /// </summary>
        public UiGroupCaseOption SelectedGroupEconomicsType
        {
            get { return _selectedGroupEconomicsType; }
            set
            {
                // All confirm, save and revert logic lives in SetSelectedGroupEconomicsType.
                // GridVisibility derives from the selection, so it is re-announced here.
                SetSelectedGroupEconomicsType(value);
                OnPropertyChanged("GridVisibility");
            }
        }

        // the group case type that you're toggling between.
        public int SelectedCaseTypeIndex
        {
            // This index is bound to the combo. SetSelectedGroupEconomicsType sets it to -1 and
            // then posts the previous index back, which forces the combo to redisplay an earlier
            // selection.
            get { return _selectedCaseTypeIndex; }
            set
            {
                _selectedCaseTypeIndex = value;
                OnPropertyChanged("SelectedCaseTypeIndex");
            }
        }

        public GroupCaseOption SelectedVolumeGathering
        {
            get { return _selectedVolumeGathering; }
            set
            {
                // Unlike the bool options, IsDirty is set before the null check. Clearing the
                // selection outside loading therefore still flags pending changes, while the
                // record keeps its stored value.
                if (_selectedVolumeGathering == value) return;
                _selectedVolumeGathering = value;
                OnPropertyChanged("SelectedVolumeGathering");
                IsDirty = Loading <= 0;
                if (value == null) return;
                // EnumValue is cast straight into the record's enum, so each option in
                // VolumeGatheringTypes must carry a GatherVolumeUntilEnum value.
                _currentCaseGroupProperties.VolumeGather = (GatherVolumeUntilEnum)value.EnumValue;
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
                // The gather-until change is announced only while a normalized-curve type is
                // selected.
                if (SelectedGroupEconomicsType != null && SelectedGroupEconomicsType.Data.EnumValue == NormalizedCurveTypeValue)
                {
                    EventMgr.Fire("GatherUntilChanged", this, new PhdEventArgs<object>("Group Eco Gather Until Changed"));
                }
            }
        }

        public GroupCaseOption SelectedVolumeInterest
        {
            get { return _selectedVolumeInterest; }
            set
            {
                if (_selectedVolumeInterest == value) return;
                _selectedVolumeInterest = value;
                OnPropertyChanged("SelectedVolumeInterest");
                IsDirty = Loading <= 0;
                if (value == null) return;
                _currentCaseGroupProperties.VolumeInterest = (VolumeInterestEnum)value.EnumValue;
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
            }
        }

        public GroupEcoOptionsStruc SelectedNormalizedOn
        {
            get { return _selectedNormalizedOn; }
            set
            {
                if (_selectedNormalizedOn == value) return;
                _selectedNormalizedOn = value;
                OnPropertyChanged("SelectedNormalizedOn");
                IsDirty = Loading <= 0;
                if (value == null) return;
                _currentCaseGroupProperties.NormalizeOn = (NormalizeOnEnum)value.EnumValue;
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
                // This event has no loading guard. It fires on every non-null change, including
                // the selection LoadCases restores from the record and the defaults of
                // ChangeToNormCurveState.
                EventMgr.Fire("NormalizedOnChanged", this, new PhdEventArgs<object>("Group Eco Normalized On changed"));
            }
        }

        public GroupEcoOptionsStruc SelectedBeginNormalization
        {
            get { return _selectedBeginNormalization; }
            set
            {
                if (_selectedBeginNormalization == value) return;
                _selectedBeginNormalization = value;
                OnPropertyChanged("SelectedBeginNormalization");
                IsDirty = Loading <= 0;
                if (value == null) return;
                _currentCaseGroupProperties.BeginNormalization =  (BeginNormalizationEnum)value.EnumValue; 
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
                // Like NormalizedOnChanged, this fires during loading as well whenever a non-null
                // value differs from the current one.
                EventMgr.Fire("BeginNormalizationChanged", this, new PhdEventArgs<object>("Group Eco Begin Normalization changed"));
            }
        }

        public string CaseName
        {
            // The getter adds the prefix, while the setter and its equality check use the bare
            // name. Setting "Well A" therefore displays "Case: Well A".
            get { return "Case: " + _caseName; }
            set
            {
                if (_caseName == value) return;
                _caseName = value;
                OnPropertyChanged("CaseName");
            }
        }

        public int CaseCount
        {
            get { return _caseCount; }
            set
            {
                _caseCount = value;
                OnPropertyChanged("CaseCount");
            }
        }
        #endregion

        #region Enabling Fields

        public bool IsVolumeGatheringEnabled
        {
            get { return _isVolumeGatheringEnabled; }
            set
            {
                _isVolumeGatheringEnabled = value;
                OnPropertyChanged("IsVolumeGatheringEnabled");
            }
        }

        public bool IsGatherVolumesEnabled
        {
            get { return _isGatherVolumesEnabled; }
            set
            {
                _isGatherVolumesEnabled = value;
                OnPropertyChanged("IsGatherVolumesEnabled");
            }
        }

        public bool IsUseBlendedOwnershipEnabled
        {
            get { return _isUseBlendedOwnershipEnabled; }
            set
            {
                _isUseBlendedOwnershipEnabled = value;
                OnPropertyChanged("IsUseBlendedOwnershipEnabled");
            }
        }


        #endregion

        #region Visibility Fields

        public bool IsVolumeGatheringVisible
        {
            get { return _isVolumeGatheringVisible; }
            set
            {
                _isVolumeGatheringVisible = value;
                OnPropertyChanged("IsVolumeGatheringVisible");
            }
        }

        public bool IsGatherVolumesVisible
        {
            get { return _isGatherVolumesVisible; }
            set
            {
                _isGatherVolumesVisible = value;
                OnPropertyChanged("IsGatherVolumesVisible");
            }
        }

        public bool IsBeginNormalizationAtVisible
        {
            get { return _isBeginNormalizationAtVisible; }
            set
            {
                _isBeginNormalizationAtVisible = value;
                OnPropertyChanged("IsBeginNormalizationAtVisible");
            }
        }

        public bool IsNormalizedOnVisible
        {
            get { return _isNormalizedOnVisible; }
            set
            {
                _isNormalizedOnVisible = value;
                OnPropertyChanged("IsNormalizedOnVisible");
            }
        }

        public bool IsUserBlendedOwnershipVisible
        {
            get { return _isUserBlendedOwnershipVisible; }
            set
            {
                _isUserBlendedOwnershipVisible = value;
                OnPropertyChanged("IsUserBlendedOwnershipVisible");
            }
        }

        public bool IsCasesCanDieVisible
        {
            get { return _isCasesCanDieVisible; }
            set
            {
                _isCasesCanDieVisible = value;
                OnPropertyChanged("IsCasesCanDieVisible");
            }
        }

        public bool IsDisableGELVisible
        {
            get { return _isDisableGELVisible; }
            set
            {
                _isDisableGELVisible = value;
                OnPropertyChanged("IsDisableGELVisible");
            }
        }

        public bool IsSumDailyHistoryEnabled
        {
            get { return _isSumDailyHistoryEnabled; }
            set
            {
                _isSumDailyHistoryEnabled = value;
                OnPropertyChanged("IsSumDailyHistoryEnabled");
            }
        }

        public bool IsSumDailyHistoryVisible
        {
            get { return _isSumDailyHistoryVisible; }
            set
            {
                _isSumDailyHistoryVisible = value;
                OnPropertyChanged("IsSumDailyHistoryVisible");
            }
        }

        public bool IsBOEAllocationEnabled
        {
            get { return _isBOEAllocationEnabled; }
            set
            {
                _isBOEAllocationEnabled = value;
                OnPropertyChanged("IsBOEAllocationEnabled");
            }
        }

        public bool IsBOEAllocationVisible
        {
            get { return _isBOEAllocationVisible; }
            set
            {
                _isBOEAllocationVisible = value;
                OnPropertyChanged("IsBOEAllocationVisible");
            }
        }


        public Visibility GridVisibility
        {
            get
            {
                // The grid collapses when nothing is selected and for the standard type.
                // CompileVisibility treats a null selection differently.
                if (SelectedGroupEconomicsType == null) return Visibility.Collapsed;
                return SelectedGroupEconomicsType.Data.EnumValue == IndividualTypeValue ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public bool ShowIndividualDropCasesMessage
        {
            get { return _showIndividualDropCasesMessage; }
            set
            {
                _showIndividualDropCasesMessage = value;
                OnPropertyChanged("ShowIndividualDropCasesMessage");
            }
        }

        public bool ShowDropHelper
        {
            // The drop helper is hidden for linked cases whatever the stored flag says. This is
            // why the IsLinked setter also notifies ShowDropHelper.
            get { return _showDropHelper && !IsLinked; }
            set
            {
                _showDropHelper = value;
                OnPropertyChanged("ShowDropHelper");
            }
        }

        public bool IsLinked
        {
            // LoadCases sets this from GroupCasesUi.IsLinked after loading the members. IsEditable
            // and ShowDropHelper both derive from it.
            get { return _isLinked; }
            set
            {
                _isLinked = value;
                OnPropertyChanged("IsLinked");
                // bind fake properties for readible stuff
                OnPropertyChanged("IsEditable");
                OnPropertyChanged("ShowDropHelper");
            }
        }

        // some cases are readonly based on the environment.
        // this is the opposite of IsLinked (more readable)
        public bool IsEditable 
        { 
            get { return !IsLinked; }
        }

        public string CaseTypeTooltip
        {
            get
            {
                // The tooltip is an empty string with no selection and null for a type not listed.
                // The three allocation-style types share one resource text.
                if (SelectedGroupEconomicsType == null)
                    return "";
                switch (SelectedGroupEconomicsType.Data.EnumValue)
                {
                    case IndividualTypeValue:
                        return UIResources.CaseSettingsStandardTooltip;
                    case UnitCaseTypeValue:
                        return UIResources.CaseSettingsGelTooltip;
                    case SimpleSumPlotTypeValue:
                        return UIResources.CaseSettingsSumPlotTooltip;
                    case NormalizedCurveTypeValue:
                        return UIResources.CaseSettingsNormalizedTooltip;
                    case AllocationGELUnit:
                        return UIResources.CaseSettingsAllocTooltip;
                    case NonGELAllocationUnit:
                        return UIResources.CaseSettingsAllocTooltip;
                    case NonGELUnit:
                        return UIResources.CaseSettingsAllocTooltip;
                    case ProjectionUnit:
                        return UIResources.CaseSettingsProjectionTooltip;
                    case WaterFlood:
                        return UIResources.CaseSettingsWaterFloodTooltip;
                    case AggregateUnit:
                        return UIResources.CaseSettingsAggregateTooltip;
                    case IncomeTaxTypeValue:
                        return UIResources.CaseSettingsIncomeTaxTooltip;
                    default:
                        return null;
                }
            }
        }

        public bool IsCaseTypeEditable
        {
            // Each ChangeTo*State method sets this flag. The standard, plot, normalized-curve and
            // waterflood states turn it off.
            get { return _isCaseTypeEditable; }
            set
            {
                _isCaseTypeEditable = value;
                OnPropertyChanged("IsCaseTypeEditable");
            }
        }

        /// <summary>
        /// This is true only while OnCompileDataCommandExecuted is inside its Save call. The
        /// finally block resets it even when the save throws.
        /// </summary>
        public bool Recompiling { get; private set; }

        #endregion
        #endregion
        #region Backgroundworker Events

        /// <summary>
        /// This handler stays attached to Case_Saved. A save clears the panel's pending changes.
        /// The false return value goes back to the event manager.
        /// </summary>
        private bool OnCaseSaved(object arg1, PhdEventArgs<string> arg2)
        {
            IsDirty = false;
            IsPendingChangesVisible = IsDirty ? Visibility.Visible : Visibility.Collapsed;
            return false;
        }
        /// <summary>
        /// This is the one-shot Case_Changed handler added by OnCompileDataCommandExecuted when the
        /// case was dirty. It detaches itself first, so later case changes do not recompile, and
        /// then starts the compile on the saved case.
        /// </summary>
        private bool GroupCompile(object arg1, PhdEventArgs<string> arg2)
        {
            LclEvent.removeEventHandler(_onCaseLoaded);
            _buildCaselistData.RunWorkerAsync();
            return false;
        }

        /// <summary>
        /// This is the one-shot Case_Changed handler for the "No" answer in
        /// SetSelectedGroupEconomicsType. Once the case has reloaded with its edits discarded, it
        /// applies the requested type. Case_Changed events that arrive while _caseTypeChanging is
        /// false are ignored and leave it attached.
        /// </summary>
        private bool CaseRefreshed(object arg1, PhdEventArgs<string> arg2)
        {
            if (!_caseTypeChanging)
                return false;
            _caseTypeChanging = false;
            LclEvent.removeEventHandler(_onCaseRefreshed);

            if (CaseTypes != null)
            {
                UiGroupCaseOption caseTypeOption;
                // The four held-aside types are not in CaseTypes, so they come from their fields,
                // and the other types are searched in CaseTypes. With no match the first listed
                // type is used, or null when the list is empty.
                switch (_newGroupEconomicsType.EnumValue)
                {
                    case SimpleSumPlotTypeValue:
                        caseTypeOption = _sumPlotCaseTypeOption;
                        break;
                    case NormalizedCurveTypeValue:
                        caseTypeOption = _normCurveCaseTypeOption;
                        break;
                    case IndividualTypeValue:
                        caseTypeOption = _standardCaseTypeOption;
                        break;
                    case WaterFlood:
                        caseTypeOption = _waterfloodCaseTypeOption;
                        break;
                    default:
                        caseTypeOption =
                            CaseTypes.FirstOrDefault(c => c.Data.EnumValue == _newGroupEconomicsType.EnumValue);
                        break;
                }
                if (caseTypeOption != null)
                {
                    // The backing field is set directly so the setter's confirm and save path is
                    // skipped. The notifications below then update the view.
                    _selectedGroupEconomicsType = caseTypeOption;
                }
                else if (CaseTypes.Any())
                {
                    _selectedGroupEconomicsType = CaseTypes.First();
                }
                else
                {
                    _selectedGroupEconomicsType = null;
                }
            }
            else
            {
                _selectedGroupEconomicsType = null;
            }
            OnPropertyChanged("SelectedGroupEconomicsType");
            OnPropertyChanged("CompileVisibility");
            // This applies per-type visibility and defaults. If Loading is zero, the defaults,
            // exclude flags and CaseTypeChanged event take effect.
            ProcessGroupEconomicsTypeComboBoxChange();
            // If the reloaded record already has the requested type, the method stops here and
            // returns false. Otherwise the type is written into both the group record and the case
            // scenario and saved, and the method returns true.
            if (_newGroupEconomicsType == null || _currentCaseGroupProperties.SumPlot == (GroupTypesEnum)_newGroupEconomicsType.EnumValue)
                return false;
            IsDirty = Loading <= 0;
            _currentCaseGroupProperties.SumPlot = (GroupTypesEnum)_newGroupEconomicsType.EnumValue;
            _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
            CurrentCaseCl.Instance.CaseType = _newGroupEconomicsType.EnumValue;
            CurrentCaseCl.Instance.CaseScenarioStruc.Status = RecordStatus.Change;
            CurrentCaseCl.Instance.Save(true, false, true);
            return true;
        }
        private bool CanExecuteCompileDataCommand()
        {
            // ApplyCommand is disabled while a compile is running, because RunWorkerAsync on a
            // busy BackgroundWorker throws InvalidOperationException.
            return !(_buildCaselistData.IsBusy);
        }

        public void OnCompileDataCommandExecuted()
        {
            // This starts the busy cursor and the loading overlay. CompileBackgroundCompleted ends
            // both after a compile, and the failure branches below end them when no compile will
            // follow.
            MouseManager.StartTransaction();
            LoadingViewModel.Instance.StartLoading(this);
            // A clean case compiles at once. A dirty one is saved first, and GroupCompile,
            // attached to Case_Changed, starts the compile after the save, so the compile works
            // from the saved case.
            if (CurrentCaseCl.Instance.Dirty == RecordStatus.Clean)
            {
                _buildCaselistData.RunWorkerAsync();
            }
            else
            {
                try
                {
                    Recompiling = true;
                    LclEvent.addEventItem("Case_Changed", _onCaseLoaded);
                    // A false return means no compile will follow. The one-shot handler is removed
                    // here, otherwise an unrelated later Case_Changed would start a compile, and
                    // the overlay, indicator and cursor are released.
                    if (!CurrentCaseCl.Instance.Save(true, true, false))
                    {
                        LclEvent.removeEventHandler(_onCaseLoaded);
                        LoadingViewModel.Instance.StopLoading(this, null, 10);
                        IsPendingChangesVisible = Visibility.Hidden;
                        MouseManager.EndTransaction(true);
                    }
                }
                catch (Exception ex)
                {
                    // On an exception the cleanup is the same as for a refused save, followed by a
                    // detailed error dialog.
                    LclEvent.removeEventHandler(_onCaseLoaded);
                    LoadingViewModel.Instance.StopLoading(this, null, 10);
                    MouseManager.EndTransaction(true);
                    DialogService.Instance.ShowDetailedError(ex.ExceptionInfo(true), "Error on case save", "Exit Application");
                }
                finally
                {
                    Recompiling = false;
                }
            }
        }

        void CompileBackgroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This runs when the worker finishes, on the synchronization context that started it.
            LoadingViewModel.Instance.StopLoading(this, null, 10);
            IsPendingChangesVisible = Visibility.Hidden;
            // The QC switch is reset through its field, so the reset neither dirties the panel nor
            // writes to the record. The next compile runs with it off unless the user sets it
            // again.
            if (DisableGELforQC)
            {
                _disableGELforQC = false;
                OnPropertyChanged("DisableGELforQC");
            }
            var cmd = ApplyCommand as DelegateCommand;
            if (cmd != null)
                cmd.RaiseCanExecuteChanged();
            // GroupEcoGroupCompiled carries the current case id. The event fires even if
            // CompileGroup reported a failure, since that is only logged.
            EventMgr.Fire("GroupEcoGroupCompiled", this, new PhdEventArgs<string>("Case Settings Compiled", CurrentCaseCl.Instance.CaseId));
            MouseManager.EndTransaction(true);
        }

        private void CompileBackground(object sender, DoWorkEventArgs e)
        {
            // This runs on a worker thread. A false result from CompileGroup is logged with
            // CaseEco's LastError, and the completion handler runs either way.
            if (!CaseEco.Instance.CompileGroup(DisableGELforQC))
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
        }
        #endregion

        #region GroupCaseOption.Label/Data Binding Types

        /// <summary>
        /// Pairs a display label with its GroupCaseOption, so the combo text can differ from the
        /// option's own Label. SortCaseTypes uses this to relabel options from resources, while
        /// LoadInitialData keeps the option's label.
        /// </summary>
        public class UiGroupCaseOption
        {
            public UiGroupCaseOption(string label, GroupCaseOption data)
            {
                Label = label;
                Data = data;
            }

            /// <summary>
            /// Gets or sets the label for display purposes.
            /// </summary>
            public string Label { get; set; }

            /// <summary>
            /// Gets or sets the data associated to the label.
            /// </summary>
            public GroupCaseOption Data { get; set; }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Checks to see if it is possible to execute the <see cref="OnDropCasesCommandExecuted"/> command.
        /// </summary>
        /// <param name="parameter"> The parameter of the command is of type <see cref="DropCommandParameterNew"/>.</param>
        private bool CanExecuteDropCasesCommand(DropCommandParameterNew parameter)
        {
            // Missing data or a missing target refuses the drop. A single folder row is accepted
            // only from the Blinds table, and a folder row view from Blinds or TotalBlind.
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
                return false;

            if (parameter.Data is DataRow)
            {
                if ((parameter.Data as DataRow).Table.TableName != "Blinds")
                {
                    return false;
                }
            }
            else if (parameter.Data is DataRowView)
            {
                var view = parameter.Data as DataRowView;
                if (view.Row.Table.TableName != "Blinds"
                    && view.Row.Table.TableName != "TotalBlind")
                {
                    return false;
                }
            }
            else if (parameter.Data is IEnumerable<object>)
            {
                // A multi-row drag must not be empty. When it holds exactly one row, that row must
                // not be the open case. Longer lists are not checked here, and AddCases skips the
                // open case among them.
                var list = (parameter.Data as IEnumerable<object>).ToList();
                if (list.Count == 0)
                    return false;
                if (list.Count == 1)
                {
                    var first = list.First();
                    if (first is DataRow)
                    {
                        if (ViewIsCurrentCase(first as DataRow))
                        {
                            return false;
                        }
                    }
                    else if (first is DataRowView)
                    {
                        if (ViewIsCurrentCase((first as DataRowView).Row))
                        {
                            return false;
                        }
                    }
                }
            }

            // Every accepted shape, and any other data type, falls through to this check, which
            // refuses drops while the standard type is selected.
            return SelectedGroupEconomicsType != null && SelectedGroupEconomicsType.Data.EnumValue != IndividualTypeValue;
        }

        /// <summary>
        /// Will add a case or a report group to the collection of cases based on what is dragged to the grid.
        /// </summary>
        /// <param name="parameter"> A type of <see cref="DropCommandParameterNew"/> with the data, if a single datarow, or list of data for multi-drag. </param>
        private void OnDropCasesCommandExecuted(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
                return;

            var isCaseFolderSelected = false;
            DataRow caseFolderRow = null;
            List<DataRow> caselistGridRows = null;
            // 2 drag paths, if it is a case folder, or multiple drags from the caselist
            if (parameter.Data is DataRow)
            {
                // A single row or row view is a case-list folder node, while a list is a selection
                // from the case-list grid. A list whose first element is neither a DataRow nor a
                // DataRowView leaves both unset, so the drop is ignored below.
                caseFolderRow = parameter.Data as DataRow;
                isCaseFolderSelected = true;
            }
            else if (parameter.Data is DataRowView)
            {
                caseFolderRow = (parameter.Data as DataRowView).Row;
                isCaseFolderSelected = true;
            }
            else if (parameter.Data is IEnumerable<object>)
            {
                var enumerable = (parameter.Data as IEnumerable<object>).ToList();
                if (enumerable.Count == 0)
                    return;
                var first = enumerable.First();
                if (first is DataRow)
                {
                    caselistGridRows = enumerable.Cast<DataRow>().ToList();
                }
                else if (first is DataRowView)
                {
                    caselistGridRows = enumerable.Cast<DataRowView>().Select(view => view.Row).ToList();
                }
            }

            if (caselistGridRows == null && !isCaseFolderSelected)
                return;

            List<int> rptIds = null;

            // if not a folder add them all at once
            if (!isCaseFolderSelected)
            {
                // Rows whose case id already appears as a ChildCaseId in the grid are filtered
                // out. For example, if the group holds 5 and 9 and the drop brings 9 and 12, only
                // 12 goes on to AddCases.
                var grpCaseGridRows =
                    caselistGridRows.Where(
                        view => CaseData.Cast<DataRowView>().All(caseView => GetChildCaseId(caseView) != CaseListDataUtilities.Instance.GetCaseIdByRow(view))).ToList();

                if (grpCaseGridRows.Count > 0)
                {
                    // I am considering calling AddCases on every drag to be a "syncrounous" approach (each case info is added to memory one at a time)
                    AddCases(_currentCaseGroupProperties, grpCaseGridRows);
                }
                // rptIds lists the CaseCaseId values that passed the filter and is sent with
                // GroupEcoCasesAdded. For folder drops it stays null.
                rptIds = grpCaseGridRows.Select(r => (int)r["CaseCaseId"]).ToList();
            }
            else if (caseFolderRow.Table.TableName == "TotalBlind")
            {
                // The TotalBlind node adds every case, and any other folder node adds the cases
                // under it. Both write into _currentCaseGroupProperties by reference.
                _groupCaseUi.AddAllCases(ref _currentCaseGroupProperties);
            }
            else
            {
                _groupCaseUi.AddCasesFromNode(ref _currentCaseGroupProperties, caseFolderRow);
            }
            EventMgr.Fire("GroupEcoCasesAdded", this, new PhdEventArgs<List<int>>("Group Eco New Cases Added", rptIds));
            // RefreshCases(true) recounts the rows and flags pending changes unless _ignoreDirty
            // is set. The delete commands are re-evaluated because the grid may have gone from
            // empty to filled.
            RefreshCases(true);
            (DeleteAllCasesCommand as DelegateCommand).RaiseCanExecuteChanged();
            (DeleteCaseCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            OnPropertyChanged("ActiveCaseId");
        }

        /// <summary>
        /// Deletes all the cases associated to a group.
        /// </summary>
        private void OnDeleteAllCasesCommandExecuted()
        {
            DeleteAllCases();
        }

        /// <summary>
        /// Checks to see if it is possible to execute the <see cref="OnDeleteAllCasesCommandExecuted"/> command.
        /// </summary>
        private bool CanExecutedDeleteAllCasesCommand()
        {
            // Delete-all is available whenever the grid has at least one row.
            return CaseData != null && CaseData.Count > 0;
        }

        /// <summary>
        /// Deletes the supplied case.
        /// </summary>
        /// <param name="arg">A datarowview that matches the data row format of the Case Selection folder table.</param>
        private void OnDeleteCaseCommandExecuted(object arg)
        {
            var dataRow = arg as DataRowView;
            // A non-row argument, or a row no longer attached to a table, is ignored.
            if (dataRow == null || dataRow.Row.RowState == DataRowState.Detached) return;

            // attempt to delete user-selected case(s)
            List<int> childCaseIds = new List<int>() { (int)dataRow.Row[ChildCaseIdColumnName] };
            // The id was read into childCaseIds before this call, so the event can still report it
            // after the row is removed.
            _groupCaseUi.DeleteCase(ref _currentCaseGroupProperties, dataRow.Row);

            // refresh cases
            if (!_isFromGraphDelete)
            {
                // For graph-initiated deletes the refresh and the event are skipped.
                RefreshCases();
                EventMgr.Fire("GroupEcoCasesDeleted", this, new PhdEventArgs<List<int>>("Group Eco Cases Deleted", childCaseIds));
            }
            (DeleteAllCasesCommand as DelegateCommand).RaiseCanExecuteChanged();
            (DeleteCaseCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Checks to see if it is possible to execute the <see cref="OnDeleteCaseCommandExecuted"/> command.
        /// </summary>
        /// <param name="arg">A datarowview that matches the data row format of the Case Selection folder table.</param>
        private bool CanExecuteDeleteCaseCommand(object arg)
        {
            // Single-row delete is enabled by any row in the grid, not by the argument.
            return (CaseData != null && CaseData.Count > 0);
        }



        /// <summary>
        /// Checks to see if it is possible to execute the <see cref="OnDeleteSelectedCases"/> command.
        /// </summary>
        private bool CanExecuteDeleteSelectedCasesCommand()
        {
            // Delete-selected requires at least one selected grid row.
            return SelectedCases != null && SelectedCases.Count > 0;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when one or more cases are deleted as a result of a user removing them or from an action raised by CaseList UI.
        /// </summary>
        /// <param name="rows">An array of <see cref="DataRow"/> objects.</param>
        public void DeleteCases(DataRow[] rows)
        {
            // Null or empty input does nothing, not even a refresh.
            if (rows == null || !rows.Any())
                return;

            // prepare property changed data for event
            List<int> childCaseIds = new List<int>();
            // Graph deletes send no ids and fire no event, so ids are collected only for other
            // callers.
            if (!_isFromGraphDelete)
            {
                childCaseIds = rows.Select(r => (int)r[ChildCaseIdColumnName]).ToList();
            }

            // if we're working against a cleared/loaded group, then we don't need to work on the table/database
            if (CaseData != null && CaseData.Table.Rows.Count > 0)
            {
                // The group table is touched only when the grid has rows. The refresh below runs
                // either way.
                _groupCaseUi.DeleteCases(ref _currentCaseGroupProperties, rows);
            }

            // refresh cases
            if (!_isFromGraphDelete)
            {
                EventMgr.Fire("GroupEcoCasesDeleted", this, new PhdEventArgs<List<int>>("Group Eco Cases Deleted", childCaseIds));
            }
            // Unlike the single-row delete, this refresh also runs for graph deletes. It flags
            // pending changes unless _ignoreDirty or Loading suppress it.
            RefreshCases();

            (DeleteAllCasesCommand as DelegateCommand).RaiseCanExecuteChanged();
            (DeleteCaseCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Deletes all cases in the case grid.
        /// </summary>
        private void DeleteAllCases()
        {
            if (CaseData != null && CaseData.Table.Rows.Count > 0)
            {
                // The rows are copied into an array first, so DeleteCases works from a fixed list
                // while the table changes underneath.
                var rows = new DataRow[CaseData.Table.Rows.Count];
                CaseData.Table.Rows.CopyTo(rows, 0);
                _groupCaseUi.DeleteCases(ref _currentCaseGroupProperties, rows);
            }
            RefreshCases();
            // The all-deleted event is suppressed during loading, for example when
            // ChangeToSingleCaseState runs while a standard case is being loaded.
            if (Loading <= 0)
                EventMgr.Fire("GroupEcoAllCasesDeleted", this, new PhdEventArgs<object>("Group Eco All Cases Deleted", null));

            (DeleteAllCasesCommand as DelegateCommand).RaiseCanExecuteChanged();
            (DeleteCaseCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
        }

        #region Other Methods

        /// <summary>
        /// Updates properties related to the case count and re-loads the grid to update the aggregate functions.
        /// </summary>
        /// <param name="isInitialized">indicates whether or not this is the initial loading of the viewmodel.</param>
        private void RefreshCases(bool isInitialized = true)
        {
            // CaseCount keeps its previous value if CaseData is null. The drop helper shows only
            // on an empty grid when the standard-case message is not shown.
            if (CaseData != null)
            {
                CaseCount = CaseData.Count;
            }
            ShowDropHelper = (CaseCount == 0 && !ShowIndividualDropCasesMessage);
            OnPropertyChanged("CaseData");
            // _ignoreDirty lets OnCaseListDeleted remove rows without flagging pending changes.
            // Otherwise IsDirty takes isInitialized: load paths pass false to clear it, and edit
            // paths use the default true. Both are dropped while Loading is above zero.
            if (!_ignoreDirty)
            {
                IsDirty = isInitialized;
            }
            IsPendingChangesVisible = IsDirty ? Visibility.Visible : Visibility.Hidden;
        }

        private void LoadInitialData()
        {
            // This builds every combo source once per initialization. Each of the four special
            // types must be present in CaseTypeList, because First throws
            // InvalidOperationException when nothing matches. These types are removed from the
            // combo list and held in fields.
            _groupCasePropertyList = new GroupCasePropertyLists();
            CaseTypes = new ObservableCollection<UiGroupCaseOption>(_groupCasePropertyList.CaseTypeList.Select(ct => new UiGroupCaseOption(ct.Label, ct)));
            //get simple, normalized, individual and waterflood out
            _sumPlotCaseTypeOption = CaseTypes.First(ct => ct.Data.EnumValue == SimpleSumPlotTypeValue);
            CaseTypes.Remove(_sumPlotCaseTypeOption);
            _normCurveCaseTypeOption = CaseTypes.First(ct => ct.Data.EnumValue == NormalizedCurveTypeValue);
            CaseTypes.Remove(_normCurveCaseTypeOption);
            _standardCaseTypeOption = CaseTypes.First(ct => ct.Data.EnumValue == IndividualTypeValue);
            CaseTypes.Remove(_standardCaseTypeOption);
            _waterfloodCaseTypeOption = CaseTypes.First(ct => ct.Data.EnumValue == WaterFlood);
            CaseTypes.Remove(_waterfloodCaseTypeOption);

            VolumeGatheringTypes = SortOptions(_groupCasePropertyList.VolumeGatherList);
            // The economic-limit gather option is remembered here so the state methods can remove
            // it and re-insert it.
            _ecoLimitOption = VolumeGatheringTypes.FirstOrDefault(vgt => vgt.EnumValue == (int)GatherVolumeUntilEnum.EconomicLimit);

            VolumeInterestTypes = SortOptions(_groupCasePropertyList.VolumeInterestList);

            // The normalization options come from GroupEcoOptionsClass after LoadOptions. Like the
            // volume lists, they are sorted by label.
            var options = new GroupEcoOptionsClass();
            options.LoadOptions();
            NormalizedOnOptions = SortOptions(options.NormalizeOnList);
            BeginNormalizationOptions = SortOptions(options.BeginNormalizationList);
        }

        private ObservableCollection<GroupCaseOption> SortOptions(ICollection<GroupCaseOption> options)
        {
            // The result is a new label-sorted collection. Null or empty input gives an empty
            // collection, so bindings and FirstOrDefault lookups need no null check.
            if (options == null || options.Count == 0)
                return new ObservableCollection<GroupCaseOption>();

            return new ObservableCollection<GroupCaseOption>(options.OrderBy(option => option.Label));
        }

        private ObservableCollection<GroupEcoOptionsStruc> SortOptions(ICollection<GroupEcoOptionsStruc> options)
        {
            if (options == null || options.Count == 0)
                return new ObservableCollection<GroupEcoOptionsStruc>();

            return new ObservableCollection<GroupEcoOptionsStruc>(options.OrderBy(option => option.Label));
        }

        private ObservableCollection<UiGroupCaseOption> SortCaseTypes(ICollection<GroupCaseOption> options)
        {
            // Standard and unit types are ordered first and the rest by label. The display list
            // then holds at most four entries, each matched by enum value or by label text and
            // relabelled from resources, in the order standard, summary plot, normalized curve,
            // unit. An option matching none of the four is left out.
            if (options == null || options.Count == 0)
                return new ObservableCollection<UiGroupCaseOption>();

            var sortedCaseTypes = new List<GroupCaseOption>();

            // case types are *hard-coded* to be 0 (standard) 20 (sum plot) 23 (normalized curve) and 1 (unit case)
            var standardCase = options.FirstOrDefault(option => option.EnumValue == IndividualTypeValue);
            if (standardCase != null)
                sortedCaseTypes.Add(standardCase);

            var unitCase = options.FirstOrDefault(option => option.EnumValue == UnitCaseTypeValue);
            if (unitCase != null)
                sortedCaseTypes.Add(unitCase);

            sortedCaseTypes.AddRange(options.Where(option => !sortedCaseTypes.Contains(option)).OrderBy(option => option.Label));

            var returnValue = new ObservableCollection<UiGroupCaseOption>();

            var sortedTypeDisplay = sortedCaseTypes.FirstOrDefault(c => c.EnumValue == IndividualTypeValue || c.Label == "Standard Case");
            if (sortedTypeDisplay != null)
                returnValue.Add(new UiGroupCaseOption(UIResources.StandardCase, sortedTypeDisplay));

            sortedTypeDisplay = sortedCaseTypes.FirstOrDefault(c => c.EnumValue == SimpleSumPlotTypeValue || c.Label == "Simple Sum Plot");
            if (sortedTypeDisplay != null)
                returnValue.Add(new UiGroupCaseOption(UIResources.SummaryPlot, sortedTypeDisplay));

            sortedTypeDisplay = sortedCaseTypes.FirstOrDefault(c => c.EnumValue == NormalizedCurveTypeValue || c.Label == "Normalized Curve");
            if (sortedTypeDisplay != null)
                returnValue.Add(new UiGroupCaseOption(UIResources.NormalizedCurve, sortedTypeDisplay));

            sortedTypeDisplay = sortedCaseTypes.FirstOrDefault(c => c.EnumValue == UnitCaseTypeValue || c.Label == "Unit Case");
            if (sortedTypeDisplay != null)
                returnValue.Add(new UiGroupCaseOption(UIResources.UnitCase, sortedTypeDisplay));

            return returnValue;
        }

        /// <summary>
        /// Performs actions when the group type to display changes.
        /// </summary>
        private void ProcessGroupEconomicsTypeComboBoxChange()
        {
            // Without a selection this does nothing. The projection and waterflood types share one
            // state method and are told apart by its flag.
            if (SelectedGroupEconomicsType == null)
                return;
            switch (SelectedGroupEconomicsType.Data.EnumValue)
            {
                case IndividualTypeValue:
                    ChangeToSingleCaseState();
                    break;
                case UnitCaseTypeValue:
                    ChangeToEconomicLifeState();
                    break;
                case SimpleSumPlotTypeValue:
                    ChangeToPlotState();
                    break;
                case NormalizedCurveTypeValue:
                    ChangeToNormCurveState();
                    break;
                case AllocationGELUnit:
                    ChangeToAllocationUnitState();
                    break;
                case NonGELAllocationUnit:
                    ChangeToAllocationUnitState();
                    break;
                case AggregateUnit:
                    ChangeToAggregateUnitState();
                    break;
                case ProjectionUnit:
                case WaterFlood:
                    ChangeToProjectionUnitState(SelectedGroupEconomicsType.Data.EnumValue == WaterFlood);
                    break;
                case NonGELUnit:
                    ChangeToNonGelUnitState();
                    break;
                case IncomeTaxTypeValue:
                    ChangeToIncomeTaxState();
                    break;
            }
            // Leaving the standard type hides its drop message and refreshes the grid. The refresh
            // flags pending changes unless loading or _ignoreDirty.
            if (SelectedGroupEconomicsType.Data.EnumValue != IndividualTypeValue)
            {
                ShowIndividualDropCasesMessage = false;
                RefreshCases();
            }
            // CaseTypeChanged fires only for changes made outside loading, so restoring a case's
            // stored type is not announced.
            if (Loading <= 0)
                EventMgr.Fire("CaseTypeChanged", this, new PhdEventArgs<int>("Case Type Changed",
                                                          SelectedGroupEconomicsType.Data.EnumValue));
        }

        /// <summary>
        /// Changes the active/visible fields to match economic life (GEL) case best practices.
        /// </summary>
        private void ChangeToEconomicLifeState()
        {
            // The economic-limit option is re-inserted at index 1, the second position, if it is
            // missing, as after ChangeToNormCurveState. The insert needs at least one other option
            // already in the list.
            if (!VolumeGatheringTypes.Contains(_ecoLimitOption))
            {
                VolumeGatheringTypes.Insert(1, _ecoLimitOption);
            }
            IsCaseTypeEditable = true;
            IsVolumeGatheringVisible = true;
            IsVolumeGatheringEnabled = false;
            // Interest and gathering are forced to Net and EconomicLimit even while loading, with
            // their combos disabled. A loaded unit case therefore shows and records these values
            // whatever was stored.
            SelectedVolumeInterest =
                VolumeInterestTypes.FirstOrDefault(x => x.EnumValue == (int)VolumeInterestEnum.Net);
            IsGatherVolumesVisible = true;
            IsGatherVolumesEnabled = false;
            SelectedVolumeGathering =
                VolumeGatheringTypes.FirstOrDefault(x => x.EnumValue == (int)GatherVolumeUntilEnum.EconomicLimit);

            IsBeginNormalizationAtVisible = false;

            IsNormalizedOnVisible = false;

            IsUserBlendedOwnershipVisible = true;
            IsUseBlendedOwnershipEnabled = true;
            IsSumDailyHistoryEnabled = true;
            // The defaults for blended ownership, cases-can-die and the QC switch apply only
            // outside loading, so values restored from the record survive a load.
            if (Loading <= 0)
                UseBlendedOwnership = true;

            IsCasesCanDieVisible = true;
            if (Loading <= 0)
                CasesCanDieBeforeEcoLimit = true;

            IsDisableGELVisible = true;
            if (Loading <= 0)
                DisableGELforQC = false;

            IsSumDailyHistoryVisible = true;

            IsBOEAllocationEnabled = false;
            IsBOEAllocationVisible = false;

            // The current case's exclude flags are set only for user-driven changes. A loaded case
            // keeps the flags stored with it.
            if (Loading <= 0)
            {
                CurrentCaseCl.Instance.ExcludeIndividual = true;
                CurrentCaseCl.Instance.ExcludeSummary = false;
                CurrentCaseCl.Instance.ExcludeGross = false;
                CurrentCaseCl.Instance.NotExcluded = false;
                CurrentCaseCl.Instance.ExcludeCash = false;
                CurrentCaseCl.Instance.ExcludeSum = false;
            }
        }

        /// <summary>
        /// Changes the active/visible fields to match single case best practices. Single case is displayed as blank by the Combo Binding.
        /// </summary>
        private void ChangeToSingleCaseState()
        {
            // A standard case has no group members. All rows are deleted and every group option is
            // hidden and cleared. The bool options are written to the record, while clearing a
            // combo selection leaves the record's stored value in place.
            IsCaseTypeEditable = false;
            ShowIndividualDropCasesMessage = true;
            ShowDropHelper = false;
            // DeleteAllCases also fires GroupEcoAllCasesDeleted unless loading, and each reset
            // below flags pending changes when made outside loading.
            DeleteAllCases();
            RefreshCases();

            IsVolumeGatheringVisible = false;

            IsGatherVolumesVisible = false;

            IsBeginNormalizationAtVisible = false;

            IsNormalizedOnVisible = false;

            IsUserBlendedOwnershipVisible = false;

            IsCasesCanDieVisible = false;

            IsDisableGELVisible = false;

            IsSumDailyHistoryEnabled = false;
            IsSumDailyHistoryVisible = false;

            IsBOEAllocationEnabled = false;
            IsBOEAllocationVisible = false;

            UseBlendedOwnership = false;

            CasesCanDieBeforeEcoLimit = false;

            DisableGELforQC = false;

            SelectedVolumeGathering = null;

            SelectedVolumeInterest = null;

            SelectedBeginNormalization = null;

            SelectedNormalizedOn = null;

        }

        private void ChangeToProjectionUnitState(bool isWaterflood)
        {
            if (!VolumeGatheringTypes.Contains(_ecoLimitOption))
            {
                VolumeGatheringTypes.Insert(1, _ecoLimitOption);
            }
            // This is shared by the projection and waterflood types, and only waterflood locks the
            // type combo. Gathering is forced to EndOfProduction even during loading, while Net
            // interest is defaulted only outside loading.
            IsCaseTypeEditable = !isWaterflood;
            IsVolumeGatheringVisible = true;
            IsVolumeGatheringEnabled = true;
            if (Loading <= 0)
                SelectedVolumeInterest =
                    VolumeInterestTypes.FirstOrDefault(x => x.EnumValue == (int)VolumeInterestEnum.Net);

            IsGatherVolumesVisible = true;
            IsGatherVolumesEnabled = false;
            SelectedVolumeGathering =
                VolumeGatheringTypes.FirstOrDefault(x => x.EnumValue == (int)GatherVolumeUntilEnum.EndOfProduction);

            IsBeginNormalizationAtVisible = false;

            IsNormalizedOnVisible = false;

            IsUserBlendedOwnershipVisible = false;
            IsUseBlendedOwnershipEnabled = false;

            IsCasesCanDieVisible = false;

            IsDisableGELVisible = false;

            // These three options are hidden for this type and cleared unconditionally. During a
            // load the record's stored values are replaced, though with Clean status.
            UseBlendedOwnership = false;
            CasesCanDieBeforeEcoLimit = false;
            DisableGELforQC = false;

            IsSumDailyHistoryEnabled = true;
            IsSumDailyHistoryVisible = true;

            IsBOEAllocationEnabled = false;
            IsBOEAllocationVisible = false;

            if (Loading <= 0)
            {
                CurrentCaseCl.Instance.ExcludeIndividual = false;
                CurrentCaseCl.Instance.ExcludeSummary = false;
                CurrentCaseCl.Instance.ExcludeGross = false;
                CurrentCaseCl.Instance.NotExcluded = true;
                CurrentCaseCl.Instance.ExcludeCash = false;
                CurrentCaseCl.Instance.ExcludeSum = false;
            }
        }

        private void ChangeToAggregateUnitState()
        {
            // The layout matches the projection state, but the type stays editable and gathering
            // is forced to EconomicLimit, even during loading. Net interest is defaulted only
            // outside loading.
            if (!VolumeGatheringTypes.Contains(_ecoLimitOption))
            {
                VolumeGatheringTypes.Insert(1, _ecoLimitOption);
            }
            IsCaseTypeEditable = true;
            IsVolumeGatheringVisible = true;
            IsVolumeGatheringEnabled = true;
            if (Loading <= 0)
                SelectedVolumeInterest =
                    VolumeInterestTypes.FirstOrDefault(x => x.EnumValue == (int)VolumeInterestEnum.Net);
            IsGatherVolumesVisible = true;
            IsGatherVolumesEnabled = false;
            SelectedVolumeGathering =
                VolumeGatheringTypes.FirstOrDefault(x => x.EnumValue == (int)GatherVolumeUntilEnum.EconomicLimit);

            IsBeginNormalizationAtVisible = false;

            IsNormalizedOnVisible = false;

            IsUserBlendedOwnershipVisible = false;
            IsUseBlendedOwnershipEnabled = false;

            IsCasesCanDieVisible = false;

            IsDisableGELVisible = false;

            UseBlendedOwnership = false;
            CasesCanDieBeforeEcoLimit = false;
            DisableGELforQC = false;

            IsSumDailyHistoryEnabled = true;
            IsSumDailyHistoryVisible = true;

            IsBOEAllocationEnabled = false;
            IsBOEAllocationVisible = false;

            if (Loading <= 0)
            {
                CurrentCaseCl.Instance.ExcludeIndividual = false;
                CurrentCaseCl.Instance.ExcludeSummary = false;
                CurrentCaseCl.Instance.ExcludeGross = false;
                CurrentCaseCl.Instance.NotExcluded = true;
                CurrentCaseCl.Instance.ExcludeCash = false;
                CurrentCaseCl.Instance.ExcludeSum = false;
            }
        }

        private void ChangeToIncomeTaxState()
        {
            // The gathering and interest settings mirror the unit-case state and are forced even
            // while loading. Blended ownership, cases-can-die and the QC switch are hidden and
            // cleared unconditionally.
            if (!VolumeGatheringTypes.Contains(_ecoLimitOption))
            {
                VolumeGatheringTypes.Insert(1, _ecoLimitOption);
            }
            IsCaseTypeEditable = true;
            IsVolumeGatheringVisible = true;
            IsVolumeGatheringEnabled = false;
            SelectedVolumeInterest =
                VolumeInterestTypes.FirstOrDefault(x => x.EnumValue == (int)VolumeInterestEnum.Net);

            IsGatherVolumesVisible = true;
            IsGatherVolumesEnabled = false;
            SelectedVolumeGathering =
                VolumeGatheringTypes.FirstOrDefault(x => x.EnumValue == (int)GatherVolumeUntilEnum.EconomicLimit);

            IsBeginNormalizationAtVisible = false;

            IsNormalizedOnVisible = false;

            IsUserBlendedOwnershipVisible = false;
            IsUseBlendedOwnershipEnabled = false;

            IsCasesCanDieVisible = false;

            IsDisableGELVisible = false;

            UseBlendedOwnership = false;
            CasesCanDieBeforeEcoLimit = false;
            DisableGELforQC = false;

            IsSumDailyHistoryEnabled = true;
            IsSumDailyHistoryVisible = true;

            IsBOEAllocationEnabled = false;
            IsBOEAllocationVisible = false;

            if (Loading <= 0)
            {
                CurrentCaseCl.Instance.ExcludeIndividual = true;
                CurrentCaseCl.Instance.ExcludeSummary = false;
                CurrentCaseCl.Instance.ExcludeGross = false;
                CurrentCaseCl.Instance.NotExcluded = false;
                CurrentCaseCl.Instance.ExcludeCash = false;
                CurrentCaseCl.Instance.ExcludeSum = false;
            }
        }

        private void ChangeToAllocationUnitState()
        {
            // This state is used for both allocation types and is the only one that shows and
            // enables BOE allocation. Interest and gathering are forced even during loading.
            // Outside loading, blended ownership and cases-can-die default on, and ExcludeCash and
            // ExcludeSum are set along with ExcludeIndividual.
            if (!VolumeGatheringTypes.Contains(_ecoLimitOption))
            {
                VolumeGatheringTypes.Insert(1, _ecoLimitOption);
            }
            IsCaseTypeEditable = true;
            IsVolumeGatheringVisible = true;
            IsVolumeGatheringEnabled = false;
            SelectedVolumeInterest =
                VolumeInterestTypes.FirstOrDefault(x => x.EnumValue == (int)VolumeInterestEnum.Net);
            IsGatherVolumesVisible = true;
            IsGatherVolumesEnabled = false;
            SelectedVolumeGathering =
                VolumeGatheringTypes.FirstOrDefault(x => x.EnumValue == (int)GatherVolumeUntilEnum.EconomicLimit);

            IsBeginNormalizationAtVisible = false;

            IsNormalizedOnVisible = false;

            IsUserBlendedOwnershipVisible = true;
            IsUseBlendedOwnershipEnabled = true;

            IsCasesCanDieVisible = true;

            IsSumDailyHistoryEnabled = true;
            IsSumDailyHistoryVisible = true;

            IsBOEAllocationEnabled = true;
            IsBOEAllocationVisible = true;

            if (Loading <= 0)
                CasesCanDieBeforeEcoLimit = true;

            IsDisableGELVisible = true;
            if (Loading <= 0)
                DisableGELforQC = false;

            if (Loading <= 0)
            {
                UseBlendedOwnership = true;
                CurrentCaseCl.Instance.ExcludeIndividual = true;
                CurrentCaseCl.Instance.ExcludeSummary = false;
                CurrentCaseCl.Instance.ExcludeGross = false;
                CurrentCaseCl.Instance.NotExcluded = false;
                CurrentCaseCl.Instance.ExcludeCash = true;
                CurrentCaseCl.Instance.ExcludeSum = true;
            }

        }

        private void ChangeToNonGelUnitState()
        {
            // Interest and gathering are defaulted only outside loading. Sum-daily history is
            // enabled but hidden. Blended ownership is hidden and cleared unconditionally, while
            // cases-can-die defaults on outside loading even though it is hidden.
            if (!VolumeGatheringTypes.Contains(_ecoLimitOption))
            {
                VolumeGatheringTypes.Insert(1, _ecoLimitOption);
            }
            IsCaseTypeEditable = true;
            IsVolumeGatheringVisible = true;
            IsVolumeGatheringEnabled = false;
            if (Loading <= 0)
                SelectedVolumeInterest =
                    VolumeInterestTypes.FirstOrDefault(x => x.EnumValue == (int)VolumeInterestEnum.Net);
            IsGatherVolumesVisible = true;
            IsGatherVolumesEnabled = false;
            if (Loading <= 0)
                SelectedVolumeGathering =
                    VolumeGatheringTypes.FirstOrDefault(x => x.EnumValue == (int)GatherVolumeUntilEnum.EconomicLimit);

            IsBeginNormalizationAtVisible = false;

            IsNormalizedOnVisible = false;

            IsUserBlendedOwnershipVisible = false;
            IsUseBlendedOwnershipEnabled = false;
            UseBlendedOwnership = false;

            IsCasesCanDieVisible = false;

            IsSumDailyHistoryEnabled = true;
            IsSumDailyHistoryVisible = false;

            IsBOEAllocationEnabled = false;
            IsBOEAllocationVisible = false;

            if (Loading <= 0)
                CasesCanDieBeforeEcoLimit = true;
            IsDisableGELVisible = false;
            if (Loading <= 0)
                DisableGELforQC = false;
            if (Loading <= 0)
            {
                CurrentCaseCl.Instance.ExcludeIndividual = true;
                CurrentCaseCl.Instance.ExcludeSummary = false;
                CurrentCaseCl.Instance.ExcludeGross = false;
                CurrentCaseCl.Instance.NotExcluded = false;
                CurrentCaseCl.Instance.ExcludeCash = false;
                CurrentCaseCl.Instance.ExcludeSum = false;
            }
        }

        /// <summary>
        /// Changes the active/visible fields to match plot case best practices.
        /// </summary>
        private void ChangeToPlotState()
        {
            if (!VolumeGatheringTypes.Contains(_ecoLimitOption))
            {
                // Apart from the normalized curve, this is the only state that enables the
                // gather-until combo. Its interest and gathering defaults apply only outside
                // loading, so a loaded sum plot keeps its stored choices.
                VolumeGatheringTypes.Insert(1, _ecoLimitOption);
            }
            IsCaseTypeEditable = false;
            IsVolumeGatheringVisible = true;
            IsVolumeGatheringEnabled = true;
            if (Loading <= 0)
                SelectedVolumeInterest =
                    VolumeInterestTypes.FirstOrDefault(x => x.EnumValue == (int)VolumeInterestEnum.Net);
            IsGatherVolumesVisible = true;
            IsGatherVolumesEnabled = true;
            if (Loading <= 0)
                SelectedVolumeGathering =
                    VolumeGatheringTypes.FirstOrDefault(x => x.EnumValue == (int)GatherVolumeUntilEnum.EconomicLimit);

            IsBeginNormalizationAtVisible = false;

            IsNormalizedOnVisible = false;

            IsUserBlendedOwnershipVisible = false;

            IsCasesCanDieVisible = false;

            IsDisableGELVisible = false;

            UseBlendedOwnership = false;
            CasesCanDieBeforeEcoLimit = false;
            DisableGELforQC = false;

            IsSumDailyHistoryEnabled = true;
            IsSumDailyHistoryVisible = true;

            IsBOEAllocationEnabled = false;
            IsBOEAllocationVisible = false;

            if (Loading <= 0)
            {
                CurrentCaseCl.Instance.ExcludeIndividual = false;
                CurrentCaseCl.Instance.ExcludeSummary = false;
                CurrentCaseCl.Instance.ExcludeGross = false;
                CurrentCaseCl.Instance.NotExcluded = true;
                CurrentCaseCl.Instance.ExcludeCash = true;
                CurrentCaseCl.Instance.ExcludeSum = true;
            }
        }

        /// <summary>
        /// Changes the active/visible fields to match normalized curve case best practices.
        /// </summary>
        private void ChangeToNormCurveState()
        {
            // This shows the normalization combos and, outside loading, defaults them to
            // PeakProduction and TotalWells. Interest is forced to Net even while loading, and
            // sum-daily history is hidden and disabled.
            IsCaseTypeEditable = false;
            IsVolumeGatheringVisible = true;
            IsVolumeGatheringEnabled = false;
            SelectedVolumeInterest =
                VolumeInterestTypes.FirstOrDefault(x => x.EnumValue == (int)VolumeInterestEnum.Net);
            IsGatherVolumesVisible = true;
            IsGatherVolumesEnabled = true;
            if (Loading <= 0)
                SelectedVolumeGathering =
                    VolumeGatheringTypes.FirstOrDefault(x => x.EnumValue == (int)GatherVolumeUntilEnum.EconomicLimit);

            IsBeginNormalizationAtVisible = true;
            if (Loading <= 0)
                SelectedBeginNormalization =
                BeginNormalizationOptions.FirstOrDefault(
                    x => x.EnumValue == (int)BeginNormalizationEnum.PeakProduction);

            IsNormalizedOnVisible = true;
            if (Loading <= 0)
                SelectedNormalizedOn = NormalizedOnOptions.FirstOrDefault(x => x.EnumValue == (int)NormalizeOnEnum.TotalWells);

            IsUserBlendedOwnershipVisible = false;

            IsCasesCanDieVisible = false;

            IsDisableGELVisible = false;

            UseBlendedOwnership = false;
            CasesCanDieBeforeEcoLimit = false;
            DisableGELforQC = false;

            IsSumDailyHistoryEnabled = false;
            IsSumDailyHistoryVisible = false;

            IsBOEAllocationEnabled = false;
            IsBOEAllocationVisible = false;

            // The economic-limit option leaves the gather-until list while this type is selected.
            // The other state methods put it back at index 1.
            VolumeGatheringTypes.Remove(_ecoLimitOption);
            if (Loading <= 0)
            {
                CurrentCaseCl.Instance.ExcludeIndividual = false;
                CurrentCaseCl.Instance.ExcludeSummary = false;
                CurrentCaseCl.Instance.ExcludeGross = false;
                CurrentCaseCl.Instance.NotExcluded = true;
                CurrentCaseCl.Instance.ExcludeCash = true;
                CurrentCaseCl.Instance.ExcludeSum = true;
            }
        }

        /// <summary>
        /// Changes the active/visible fields to match waterflood case best practices.
        /// </summary>
        private void ChangeToWaterfloodState()
        {
            IsCaseTypeEditable = false;
        }

        /// <summary>
        /// Gets the case Id associated to the datarow.
        /// </summary>
        /// <param name="row">A type of <see cref="DataRow"/> that matches the schema of the GroupCases table.</param>
        private int GetCaseId(DataRow row)
        {
            int result;
            // CaseCaseId is parsed through its string form, and any value that is not an integer
            // gives -1. This lets callers compare ids without casting.
            if (!int.TryParse(row["CaseCaseId"].ToString(), out result))
                return -1;
            return result;
        }

        /// <summary>
        /// Gets the case Id associated to the datarowview.
        /// </summary>
        /// <param name="view">A type of <see cref="DataRowView"/> that matches the schema of the Case Selection table.</param>
        private int GetChildCaseId(DataRowView view)
        {
            int result;
            // ChildCaseId is parsed the same way from a view, again returning -1 when it cannot be
            // parsed.
            if (!int.TryParse(view[ChildCaseIdColumnName].ToString(), out result))
                return -1;
            return result;
        }

        /// <summary>
        /// Called to process requested cases prior to adding them to the group.
        /// </summary>
        private void AddCases(CaseGroupPropertyStruc model, IEnumerable<DataRow> rows)
        {
            // Nothing happens without rows or a loaded grid. Rows are sorted three ways:
            // report-group headers, resolved to group ids; rows from the report-group case table
            // or carrying a report-group id column; and plain case rows, of which the open case is
            // skipped.
            if (rows == null || CaseData == null) return;

            var caseRows = new List<DataRow>();
            var reportGroupIds = new List<int>();
            var reportGroupRows = new List<DataRow>();

            ReportGroupData existingGroups = new ReportGroupData();

            foreach (var row in rows)
            {
                if (row.Table.TableName == ReportGroupUiConst.RptGrpTableName)
                {
                    int groupId = existingGroups.GetGroupId(row);
                    reportGroupIds.Add(groupId);
                }
                else if (row.Table.TableName == ReportGroupUiConst.RptCasesTableName
                         || row.Table.Columns.Contains(ReportGroupUiConst.ReportGroupIdColLbl))
                {
                    reportGroupRows.Add(row);
                }
                else if (!ViewIsCurrentCase(row))
                {
                    caseRows.Add(row);
                }
            }

            try
            {

                if (caseRows.Count > 0)
                {
                    // Success is judged by table growth. For example, if 3 rows are sent and
                    // GroupCases grows from 10 to 12, one was refused and the plural warning
                    // appears.
                    var startCount = _groupCaseUi.GroupCases.Rows.Count;
                    _groupCaseUi.AddCases(ref model, caseRows.ToArray());
                    if (_groupCaseUi.GroupCases.Rows.Count != (startCount + caseRows.Count))
                        DialogService.Instance.ShowMessage((caseRows.Count == 1 ? "This case " : "One or more of these cases ")
                                                        + "can not be added to this group.",
                                                        "Error", false, null, null, PrivaraMessageBoxModes.Warning);
                }
                if (reportGroupRows.Count > 0)
                {
                    // Report-group member rows go through one AddCasesReportGroup overload, and
                    // whole report groups through the other, one id at a time.
                    _groupCaseUi.AddCasesReportGroup(ref model, reportGroupRows.ToArray());
                }

                if (reportGroupIds.Count <= 0) return;
                foreach (var groupId in reportGroupIds)
                {
                    _groupCaseUi.AddCasesReportGroup(ref model, groupId);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the adds is logged with a stack-frame location and shown as
                // the duplicate-case message, and the caller continues with its refresh.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GroupEconomicsViewModel.AddCases", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
                DialogService.Instance.ShowMessage(UIResources.GroupEcoDupCaseAddErrorMessage, "Error", false, null, null, PrivaraMessageBoxModes.Warning);
            }

        }

        /// <summary>
        /// Checks to see if the data-row belongs to the active current case.
        /// </summary>
        /// <param name="row">A type of <see cref="DataRow"/> that matches the schema of the main <see cref="CaseListDataUtilities.CaseSelectionDataTable"/>.</param>
        private bool ViewIsCurrentCase(DataRow row)
        {
            // True when the row's CaseCaseId equals the case id captured in LoadCases.
            return GetCaseId(row) == _currentCaseId;
        }

        /// <summary>
        /// prompts with save dialog.
        /// </summary>
        private void ConfirmSave(string newGroupEconomicTypeLabel, Action<PrivaraDialogResults> resultCallback)
        {
            // Shows a Yes/No/Cancel question built from the resource format and the new type's
            // label, and passes the answer to resultCallback.
            var caption = string.Format(UIResources.CaseTypeSaveConfirmation, newGroupEconomicTypeLabel);
            DialogService.Instance.Show(new ConfirmViewModel()
            {
                Message = caption,
                MessageBoxButtons = PrivaraMessageBoxButtons.YesNoCancel,
                Mode = PrivaraMessageBoxModes.Question,
                DialogTitle = UIResources.DialogConfirmationTitle,
                OnDialogClosed = resultCallback
            });
        }

        #endregion

        #region SelectedGroupEconomicsType

        private void SetSelectedGroupEconomicsType(UiGroupCaseOption value)
        {
            // While loading, the selection is applied and the per-type state is set without a
            // prompt, a save or an equality check. The status-bar button is updated because the
            // group type may have changed.
            if (Loading > 0)
            {
                _selectedGroupEconomicsType = value;
                OnPropertyChanged("SelectedGroupEconomicsType");
                OnPropertyChanged("CompileVisibility");
                OnPropertyChanged("CaseTypeTooltip");
                ProcessGroupEconomicsTypeComboBoxChange();
                AppStatusBarViewModel.AppStatusBarViewModelInstance?.UpdateShowGroupEcoButton();
                return;
            }

            // Re-selecting the current type outside loading does nothing.
            if (_selectedGroupEconomicsType == value) return;

            // Pervent switching to a group type of a case in a Recom or LECOM folder
            if (value != null && CaseListDataUtilities.IsGroupCase(value.Data.EnumValue) && CurrentCaseCl.Instance.CaseType == (int)PRIVARA.Common.CaseType.Recompletion)
            {
                // Only group types are blocked, so switching a recompletion case to a non-group
                // type continues below.
                DialogService.Instance.Error("A Recompletion case cannot be changed to a Group Case. " +
                    Environment.NewLine + "To make this a group case, first remove this case from being a Recompletion case in the Recompletions form.", "Error");

                // Returns the selection to the current type
                var selectionIndex = CaseTypes.IndexOf(_selectedGroupEconomicsType);
                if (selectionIndex >= 0)
                {
                    // Setting -1 first guarantees a real change when the old index is posted back
                    // with BeginInvoke, so the combo redisplays the previous type once the current
                    // call has returned.
                    SelectedCaseTypeIndex = -1;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { SelectedCaseTypeIndex = selectionIndex; }), DispatcherPriority.Normal, null);
                }

                AppStatusBarViewModel.AppStatusBarViewModelInstance?.UpdateShowGroupEcoButton();
                return;
            }

            // oldValue is the revert target for the failure paths. Because the loading case
            // returned earlier, it is always captured here.
            UiGroupCaseOption oldValue = null;
            if (Loading <= 0)
                oldValue = _selectedGroupEconomicsType;

            var saveChanges = false;
            // Only a dirty case prompts, and a clean one goes straight to the save below.
            // saveChanges is also set from inside the dialog callback.
            if (Loading <= 0 && CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            {
                ConfirmSave(value.Label, result =>
                    {
                        switch (result)
                        {
                            case PrivaraDialogResults.Yes:
                            case PrivaraDialogResults.Yes2:
                                try
                                {
                                        // Yes saves the case with its pending edits, and the type
                                        // change then goes ahead.
                                        CurrentCaseCl.Instance.Save(true, true, true);
                                }
                                catch (Exception ex)
                                {
                                    // log this exception and allow us to exit
                                    DialogService.Instance.ShowDetailedError(ex.ExceptionInfo(true), "Error on case save","Exit Application");

                                    // The revert is posted at Send priority and wrapped in
                                    // _loading, so it takes the loading path: no prompt, no save
                                    // and no CaseTypeChanged event.
                                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        _loading++;
                                        SelectedGroupEconomicsType = oldValue;
                                        OnPropertyChanged("SelectedGroupEconomicsType");
                                        OnPropertyChanged("CaseTypeTooltip");
                                        _loading--;
                                    }), DispatcherPriority.Send, null);
                                }
                                saveChanges = true;
                                break;
                            case PrivaraDialogResults.Cancel:
                                // Cancel sets the new value and then posts the original back at
                                // ContextIdle. The two rounds of notification make the bound combo
                                // drop the user's pick and show the original type again.
                                var origValue = _selectedGroupEconomicsType;
                                _selectedGroupEconomicsType = value;
                                OnPropertyChanged("SelectedGroupEconomicsType");
                                OnPropertyChanged("CaseTypeTooltip");
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    _selectedGroupEconomicsType = origValue;
                                    OnPropertyChanged("SelectedGroupEconomicsType");
                                    OnPropertyChanged("CaseTypeTooltip");
                                }), DispatcherPriority.ContextIdle, null);
                                break;
                            case PrivaraDialogResults.No:
                                // No discards the edits. The case is reloaded from storage, and
                                // CaseRefreshed, attached as a one-shot Case_Changed handler,
                                // applies the new type once the reload is done.
                                _newGroupEconomicsType = value.Data;
                                _caseTypeChanging = true;

                                LclEvent.addEventItem("Case_Changed", _onCaseRefreshed);
                                CurrentCaseCl.Instance.Load(CurrentUserClass.Instance.CurrentCaseId, false, false);
                                saveChanges = true;
                                break;
                        }
                    });
            }
            else
            {
                saveChanges = true;
            }

            if (saveChanges)
            {
                _selectedGroupEconomicsType = value;
                OnPropertyChanged("SelectedGroupEconomicsType");
                OnPropertyChanged("CompileVisibility");
                OnPropertyChanged("CaseTypeTooltip");
                ProcessGroupEconomicsTypeComboBoxChange();
                // The method stops after updating the UI when there is no value, when loading, or
                // when the record already has this type. Otherwise the type goes into the group
                // record and the case scenario and is saved.
                if (value == null || Loading > 0 || _currentCaseGroupProperties.SumPlot == (GroupTypesEnum)value.Data.EnumValue)
                    return;
                IsDirty = Loading <= 0;
                _currentCaseGroupProperties.SumPlot = (GroupTypesEnum)value.Data.EnumValue;
                _currentCaseGroupProperties.Status = Loading > 0 ? RecordStatus.Clean : RecordStatus.Change;
                CurrentCaseCl.Instance.CaseType = value.Data.EnumValue;
                try
                {
                    CurrentCaseCl.Instance.CaseScenarioStruc.Status = RecordStatus.Change;
                    CurrentCaseCl.Instance.Save(true, true, true);
                    //only fire this if we've successfully saved
                    _loading += 1;
                    // After a successful save, the notifications and the state method run again
                    // inside a raised _loading. This refreshes the view without re-applying
                    // defaults or firing CaseTypeChanged a second time.
                    OnPropertyChanged("SelectedGroupEconomicsType");
                    OnPropertyChanged("CompileVisibility");
                    OnPropertyChanged("CaseTypeTooltip");
                    ProcessGroupEconomicsTypeComboBoxChange();
                    _loading -= 1;
                }
                catch (Exception ex)
                {
                    //This can occur if, you have a group like:
                    //              case1
                    //              case1
                    //              case2
                    //and try to change "Standard" group to a "UnitCase", because Standard allows duplicate cases
                    //while unitCase is not allowed, you need to tell the use to remove the duplicates.
                    //And we can't do this based on indexes (like group case indexes) because those are wrong in this case
                    if (ex.Message.Contains("Error Code -> 1477"))
                    {
                        // need to tell the user that save failed...
                        var failedItemsText = "Changing this case to a " + value.Data.Label + " would create a group with duplicate cases." + Environment.NewLine;
                        // Each entry of DuplicateGrpNames is listed as name and id, for example
                        // "Well A - (42)".
                        foreach (var dupName in CurrentCaseClass.CurrentCaseClassInstance.DuplicateGrpNames)
                        {
                            failedItemsText += Environment.NewLine + dupName.caseName + $" - ({dupName.caseId})";
                        }

                        DialogService.Instance.ShowMessage(failedItemsText, "Can't save type change",false,"Close",null,PrivaraMessageBoxModes.Warning);
                        // The revert runs only when an old type exists. The case type is restored
                        // at once, and the posted callback marks the case Clean and restores the
                        // selection and combo index under _loading.
                        if (oldValue != null)
                        {
                            CurrentCaseCl.Instance.CaseType = oldValue.Data.EnumValue;
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                _loading += 1;
                                CurrentCaseCl.Instance.Dirty = RecordStatus.Clean;
                                _selectedGroupEconomicsType = oldValue;
                                var selectionIndex = CaseTypes.IndexOf(_selectedGroupEconomicsType);
                                if (selectionIndex >= 0) SelectedCaseTypeIndex = selectionIndex;
                                OnPropertyChanged("SelectedGroupEconomicsType");
                                OnPropertyChanged("CaseTypeTooltip");
                                _loading -= 1;
                            }), DispatcherPriority.Normal, null);
                        }
                    }
                    else
                    {
                        // log this exception and allow us to exit
                        DialogService.Instance.ShowDetailedError(ex.ExceptionInfo(true), "Error on case save","Exit Application","Error",true);
                        // Other save errors show a detailed error and post a revert through the
                        // setter under _loading, which takes the loading path.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _loading += 1;
                            SelectedGroupEconomicsType = oldValue;
                            OnPropertyChanged("SelectedGroupEconomicsType");
                            OnPropertyChanged("CaseTypeTooltip");
                            _loading -= 1;
                        }), DispatcherPriority.Send, null);
                    }
                    
                }
            }
        }
        
        #endregion

        #region Initiaize/InitViewModel/Dispose/GetCaseId

        /// <summary>
        /// Create instances of commands to bind the UI to.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            // ApplyCommand's CanExecute is re-raised in CompileBackgroundCompleted. The delete
            // commands are re-raised after each grid change.
            ApplyCommand = new DelegateCommand(OnCompileDataCommandExecuted, CanExecuteCompileDataCommand);
            DropCasesCommand = new DelegateCommand<DropCommandParameterNew>(OnDropCasesCommandExecuted, CanExecuteDropCasesCommand);

            DeleteCaseCommand = new DelegateCommand<object>(OnDeleteCaseCommandExecuted, CanExecuteDeleteCaseCommand);
            DeleteSelectedCasesCommand = new DelegateCommand(OnDeleteSelectedCases, CanExecuteDeleteSelectedCasesCommand);
            DeleteAllCasesCommand = new DelegateCommand(OnDeleteAllCasesCommandExecuted, CanExecutedDeleteAllCasesCommand);
        }

        protected override SortFieldViewModelCollection ProcessSortFields(SortFieldViewModelCollection sortFields)
        {
            return sortFields.Reduce(3);
        }

        /// <summary>
        /// Called when the view-model is opened from a command in the main project tree.
        /// Ensures that the model is loaded, and then reloads options.
        /// </summary>
        public void OnViewOpened()
        {
            // The first open, or an open after Dispose has reset Initialized, runs full
            // initialization. Later opens reload the grid and clear pending changes through
            // RefreshCases(false).
            if (Initialized <= 0)
            {
                // this is the first time, we need to set baselines/combo values
                // and other defaults.
                Initialize();
                return;
            }

            // if we've already established these baselines, we can just refresh
            ReloadCases();
            RefreshCases(false);
        }

        /// <summary>
        /// attach to events and call load initial data.
        /// </summary>
        protected override void InitializeViewModel()
        {
            // The option lists and the held-aside type fields are built first, because LoadCases
            // selects stored values from them.
            LoadInitialData();

            base.InitializeViewModel();
            RefreshCases(false);
        }

        protected override void OnCaseChanged(int caseId)
        {
            base.OnCaseChanged(caseId);
            // On a case switch the grid is reloaded and the queued CaseIdsToAddOnLoad are dropped
            // in. The final RefreshCases(false) then clears the panel's pending flag that the drop
            // raised.
            ReloadCases();
            AddInitialCases();
            RefreshCases(false);
        }

        /// <summary>
        /// this class is a singleton. We don't want to dispose its resources when the ViewModel is disposed (it is
        /// only disposed when the tab is closed). We set initialized to zero when we are disposed in case the user attempts
        /// to reload the instance (e.g. from the main project tree.).
        /// </summary>
        public void DisposeViewModel()
        {
            Dispose(true);
        }

        protected override void Dispose(bool native)
        {
            base.Dispose(native);
            // The singleton is cleared only when Initialized has reached zero, so a later Instance
            // read builds and initializes a fresh object.
            if (Initialized <= 0)
                _instance = null;

        }

        protected override int GetCaseId(object dataItem)
        {
            // Grid items that are not row views get -1. Row views give their ChildCaseId.
            if (!(dataItem is DataRowView)) return -1;
            return GetChildCaseId(dataItem as DataRowView);
        }

        /// <summary>
        /// all cases dropped in have their own events
        /// because this is a hybrid derived from multiple singletons
        /// rather than tracking cases with events, lets just do it manually.
        /// </summary>
        public override string InteractionKey
        {
            get { return string.Empty; }
        }

        #region Loading

        /// <summary>
        /// Increments the loading state and returns the result.
        /// </summary>
        public long IncrementLoading()
        {
            // This increment is atomic, and each call must be paired with DecrementLoading.
            return Interlocked.Increment(ref _loading);
        }

        /// <summary>
        /// Decrements the loading state and returns the result.
        /// </summary>
        /// <exception cref="Exception">Is thrown if the result is below 0.</exception>
        public long DecrementLoading()
        {
            // For example, a decrement at 0 gives -1. The counter is then reset to 0 and the
            // exception reports the unmatched call.
            long result = Interlocked.Decrement(ref _loading);
            // b/c we use _loading checks as coverage for events
            // we absolutely cannot let it get below 0.
            if (result < 0)
            {
                Interlocked.Exchange(ref _loading, 0);
                throw new Exception("GroupEconomicsViewModel.Loading was decremented below 0 in DecrementLoading. " +
                    "A Mismatch exists with IncrementLoading.");
            }
            return result;
        }

        /// <summary>
        /// Gets the loading state.
        /// </summary>
        protected long Loading { get { return Interlocked.Read(ref _loading); } }

        #endregion

        /// <summary>
        /// Loads the group properties and the group's cases for the (grid) caselist.
        /// </summary>
        protected override DataView LoadCases()
        {
            // The project label is copied into CurrentUser only when a project is active.
            if (ProjectPropertiesViewModel.Instance.ActiveProject != null)
            {
                CurrentUser.ProjectLabel = ProjectPropertiesViewModel.Instance.ActiveProject.Label;
            }

            // No open case clears the name. Without a case id above zero, or without group
            // properties, the method returns null and keeps the previous selections.
            CaseName = CurrentCaseCl.Instance.CaseId <= 0 ? string.Empty : CurrentCaseCl.Instance.CaseName;

            _currentCaseId = CurrentCaseCl.Instance.CaseId;

            if (_currentCaseId <= 0)
                return null;

            var currentCaseProperties = CurrentCaseClass.CurrentCaseClassInstance.GroupPropertiesList;
            if (currentCaseProperties.Count <= 0)
                return null;

            // The setters below run with Loading raised, so the record stays Clean and nothing is
            // marked dirty. DecrementLoading at the end balances this call.
            IncrementLoading();
            // The handler is detached from the previous collection before it is replaced, so the
            // old options stop marking the record.
            if (AGUnitOptions != null)
                AGUnitOptions.RemoveHandler(AgUnitOptionsChanged);
            _currentCaseGroupProperties = currentCaseProperties[0];
            if (_currentCaseGroupProperties != null && _currentCaseGroupProperties.AGUnitOptions != null && _currentCaseGroupProperties.AGUnitOptions.Count > 0)
            {
                AGUnitOptions = new SortableObservableCollection<CaseGroupAllocationCl>(_currentCaseGroupProperties.AGUnitOptions.Select(x => (CaseGroupAllocationCl)x).ToList());
                AGUnitOptions.AddHandler(AgUnitOptionsChanged);
            }
            else
                AGUnitOptions = new SortableObservableCollection<CaseGroupAllocationCl>();
            OnPropertyChanged("AGUnitOptions");

            // The stored values are read into locals before any setter runs, since the setters and
            // the per-type state triggered by the type switch write back into the same record.
            var caseType = _currentCaseGroupProperties.SumPlot;
            var volumeGathering = _currentCaseGroupProperties.VolumeGather;
            var volumeInterest = _currentCaseGroupProperties.VolumeInterest;
            var normalizedOn = _currentCaseGroupProperties.NormalizeOn;
            var beginNormalization = _currentCaseGroupProperties.BeginNormalization;

            CasesCanDieBeforeEcoLimit = _currentCaseGroupProperties.CasesCanDieBeforeTheGEL;
            DisableGELforQC = _currentCaseGroupProperties.DisableGELforQC;
            UseBlendedOwnership = _currentCaseGroupProperties.UseBlendedOwnership;
            SumDailyHistory = _currentCaseGroupProperties.SumDaily;


            // A stored value with no matching option selects null, and the setter then leaves the
            // record unchanged.
            SelectedBeginNormalization = BeginNormalizationOptions.FirstOrDefault(x => x.EnumValue == (int)beginNormalization);
            SelectedNormalizedOn = NormalizedOnOptions.FirstOrDefault(x => x.EnumValue == (int)normalizedOn);
            SelectedVolumeInterest = VolumeInterestTypes.FirstOrDefault(x => x.EnumValue == (int)volumeInterest);
            SelectedVolumeGathering = VolumeGatheringTypes.FirstOrDefault(x => x.EnumValue == (int)volumeGathering);

            // This second nesting level sits inside the one from IncrementLoading. It keeps
            // SetSelectedGroupEconomicsType on its loading path, with no prompt and no save.
            _loading += 1;
            switch ((int)caseType)
            {
                case SimpleSumPlotTypeValue:
                    SelectedGroupEconomicsType = _sumPlotCaseTypeOption;
                    break;
                case NormalizedCurveTypeValue:
                    SelectedGroupEconomicsType = _normCurveCaseTypeOption;
                    break;
                // The value 0 here is the same as IndividualTypeValue, the standard type.
                case 0:
                    SelectedGroupEconomicsType = _standardCaseTypeOption;
                    break;
                case WaterFlood:
                    SelectedGroupEconomicsType = _waterfloodCaseTypeOption;
                    break;
                default:
                    SelectedGroupEconomicsType = CaseTypes.FirstOrDefault(x => x.Data.EnumValue == (int)caseType);
                    break;
            }
            _loading -= 1;

            try
            {
                // A new GroupCasesUi builds a temporary table for this case and loads its members.
                // A failure is logged and shown, and the method continues.
                _groupCaseUi = new GroupCasesUi();
                _groupCaseUi.SetUpTempTable(_currentCaseId);
                _groupCaseUi.LoadCases(_currentCaseId);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogMsg(ex.ExceptionInfo(true));
                DialogService.Instance.ShowMessage("An error occurred while loading the case list:  " + ex.Message, "Error", false, null, null, PrivaraMessageBoxModes.Warning);
            }
            // IsLinked is read from the loader after the load, and the loader's DefaultView is
            // returned as the grid view.
            IsLinked = _groupCaseUi.IsLinked;
            DecrementLoading();
            return _groupCaseUi.GroupCases.DefaultView;
        }

        private void AgUnitOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsOn changes made outside loading mark the record changed. IsDirty and the
            // pending indicator are not touched.
            if (Loading > 0)
                return;
            if (e.PropertyName != "IsOn")
                return;
            _currentCaseGroupProperties.Status = RecordStatus.Change;
        }

        private void OnCaseListDeleted(object sender, PhdEventArgs<string> ea)
        {
            // CaseList_Delete delivers the deleted ids as a List<int>, and any other payload is
            // ignored.
            var caseIds = ea.Data as List<int>;
            if (caseIds == null || caseIds.Count == 0) return;
            var data = CaseData;

            if (data == null) return;

            var count = data.Count;
            if (count == 0)
                return;
            var rowViews = new DataRowView[count];
            data.CopyTo(rowViews, 0);

            // Grid rows are joined to the deleted ids by ChildCaseId. For example, if the group
            // holds 4, 7 and 9 and ids 7 and 11 are deleted, only the row for 7 is removed.
            var rows = rowViews
                .Select(rowView => rowView.Row)
                .ToArray()
                .Join(caseIds, r => (int)r[ChildCaseIdColumnName], id => id, (row, i) => row).ToList();

            // ignore setting dirty when deleting data on case delete, or when loading data from scenarios
            _ignoreDirty = true;
            DeleteCases(rows.ToArray());
            _ignoreDirty = false;
        }

        #region CaseList View

        public override void AddInitialCases()
        {
            // CaseIdsToAddOnLoad holds case ids queued to join the group. They go through the drop
            // command like a multi-row drag, and the queue is then emptied and set to null.
            if (CaseIdsToAddOnLoad == null) return;

            IList<DataRow> list = CaseListCl.Instance.findCaseListDataRows(CaseIdsToAddOnLoad.ToList());
            var parameter = new DropCommandParameterNew();
            parameter.Data = list;
            parameter.TargetObject = Instance;
            DropCasesCommand.Execute(parameter);

            CaseIdsToAddOnLoad.Clear();
            CaseIdsToAddOnLoad = null;
        }

        protected override void SelectedCasesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Events without added or removed items are skipped. So are events raised by graph
            // deletes or by selection pushed in through SelectCases, so that selection is not
            // fired back.
            if (e.NewItems == null && e.OldItems == null || _isFromGraphDelete || _isFromGraphsSelectionChanged) return;
            base.SelectedCasesCollectionChanged(sender, e);
            var childCaseIds = SelectedCases.Select(c => (int)c.Row[ChildCaseIdColumnName]).ToList();
            EventMgr.Fire("SelectedCasesChanged", this, new PhdEventArgs<List<int>>("Group Eco Selected Cases Changed", childCaseIds));
        }

        public void SelectCases(ObservableCollection<int> caseIds)
        {
            // The grid selection is replaced with the rows whose id is in caseIds.
            if (CaseData == null)
                return;
            // An empty selection collection is created even when caseIds is null.
            if (SelectedCases == null)
                SelectedCases = new ObservableCollection<DataRowView>();
            if (caseIds == null)
                return;
            _isFromGraphsSelectionChanged = true;
            SelectedCases.Clear();
            try
            {
                // Rows are matched on ChildCaseId, or on CaseCaseId when the table lacks it. With
                // neither column the selection stays cleared.
                var colName = ChildCaseIdColumnName;
                if (!CaseData.Table.Columns.Contains(colName))
                    colName = "CaseCaseId";
                if (!CaseData.Table.Columns.Contains(colName)) return;
                foreach (var id in caseIds)
                {
                    var rows = CaseData.Table.Rows.Cast<DataRow>().Where(dr => (int)dr[colName] == id).ToList();
                    if (!rows.Any()) continue;
                    foreach (var dataRow in rows)
                    {
                        // Every row with a matching id is selected, and the row's table index is
                        // used as the DataView index.
                        var view = CaseData[CaseData.Table.Rows.IndexOf(dataRow)];
                        SelectedCases.Add(view);
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally
            {
                _isFromGraphsSelectionChanged = false;
            }
        }

        public void OnDeleteSelectedCases()
        {
            if (SelectedCases == null || SelectedCases.Count() == 0)
                return;
            // The graph-delete flag keeps DeleteCases from firing GroupEcoCasesDeleted and stops
            // selection-change events while the selected rows are deleted.
            _isFromGraphDelete = true;
            // The rows are copied out first, so the deletion works from a fixed list while
            // SelectedCases may change.
            var rows = new List<DataRow>(SelectedCases.Select(dv => dv.Row));
            DeleteCases(rows.ToArray());
            _isFromGraphDelete = false;
        }
        public void RemoveTable()
        {
            // This does nothing when no case has been loaded yet.
            _groupCaseUi?.RemoveTable();
        }

        bool IsCaseNotInGroup(DataRow view)
        {
            // True when no grid row's ChildCaseId matches the row's case id, the same test the
            // drop handler applies inline.
            return CaseData.Cast<DataRowView>().All(caseView => GetChildCaseId(caseView) != CaseListDataUtilities.Instance.GetCaseIdByRow(view));
        }

        #endregion

        #endregion

        #endregion
    }
}
