using Infragistics.Windows.Editors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.Graphics.AutofitOptions;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// The editor's state: the selected graph, product and segment, the product list of the
    /// ribbon, one segment editor per segment of the selected product, and the segment add,
    /// delete and truncate operations.
    /// </summary>
    public partial class ForecastEditorViewModel
    {
        private static ForecastEditorViewModel _instance;

        private AutofitOptionsViewModel _autofitOptions;
        private readonly List<ISegmentEditor> _cachedEditors = new List<ISegmentEditor>();
        private bool _caseSelected;
        private bool _initializingData;
        private bool _currentCaseIsReadOnly;
        private bool _walkDateEnabled;
        private DateTime _walkDate = CurrentUser.DefaultDate;
        private DateTime _walkMinimum = DateTime.MinValue;
        private DateTime _walkMaximum = DateTime.MaxValue;
        private ValueConstraint _walkConstraint;
        private double _walkIncrement = 1;
        private int _walkPrecedenceSelectedIndex;
        private string _walkQAct = string.Empty;
        private string _walkQProj = string.Empty;
        private string _walkDProj = string.Empty;
        private string _cumDateLabel = string.Empty;
        private string _cumDateValueString = string.Empty;
        private string _remValueString = string.Empty;
        private string _eurValueString = string.Empty;
        private string _unitString = string.Empty;
        private GraphModeEnum _graphMode = GraphModeEnum.Normal;
        private bool _referenceLineModeIsActive;
        private int _precedenceComboSelectedIndex = -1;
        private bool _horzMoveOnly;
        private bool _vertMoveOnly;
        private bool _lockPoints;
        private string _graphTemplateName = string.Empty;
        private string _graphTemplateAccessString = string.Empty;
        private bool _graphModelApplied;

        private GraphViewModel _selectedGraph;
        private ForecastProductViewModel _selectedProduct;
        private SegmentViewModel _selectedSegment;
        private int _selectedSegmentIndex = -1;
        private bool? _multiEditorViewState = false;
        private bool _primaryQualifierSelected = true;
        private bool _isCullDataMode;
        private bool _isMultiPointMode;
        private bool _addSegmentButtonIsVisible = true;
        private string _projectionsCaption = string.Empty;
        private string _eurFlagLabel = string.Empty;

        /// <summary>
        /// The one editor of the program (GraphManager.Editor).
        /// </summary>
        public static ForecastEditorViewModel Instance => _instance ?? (_instance = new ForecastEditorViewModel());

        /// <summary>
        /// The constructor is private, so Instance is the only way to get an editor.
        /// </summary>
        private ForecastEditorViewModel()
        {
            AddNewNoteCommand = new DelegateCommand(AddNewNote, () => SelectedGraph != null && !ForecastIsReadOnly);
            OpenAutofitOptionsCommand = new DelegateCommand(OpenAutofitOptions);
            AutofitCommand = new DelegateCommand<string>(RunAutofit, CanRunAutofit);
            CullDataAutofitCommand = new DelegateCommand<string>(RunCullDataAutofit, CanRunCullDataAutofit);
            MultiPointAutofitCommand = new DelegateCommand<string>(RunMultiPointAutofit, CanRunMultiPointAutofit);
            ForceVolumesCommand = new DelegateCommand<string>(ForceVolumes, CanForceVolumes);
            AddRemoveGraphProductCommand = new DelegateCommand(AddRemoveGraphProduct, CanAddRemoveGraphProduct);
            ToggleZoomModeCommand = new DelegateCommand(ToggleZoomMode, CanToggleZoomMode);
            PrintGraphCommand = new DelegateCommand(PrintActiveGraph, CanPrintGraph);
            PrintGraphToFileCommand = new DelegateCommand(PrintActiveGraphToFile, CanPrintGraph);
            PrintGraphToClipboardCommand = new DelegateCommand(PrintActiveGraphToClipboard, CanPrintGraph);
            PrintAllGraphsForCaseCommand = new DelegateCommand(PrintAllGraphsForCurrentCase, () => CaseSelected);
            EditTitlesCommand = new DelegateCommand(EditTitles, CanEditTitles);
            ToggleTitlesCommand = new DelegateCommand(ToggleTitles, () => SelectedGraph != null);
            SaveGraphTemplateCommand = new DelegateCommand(SaveGraphTemplate, () => SelectedGraph != null && !ForecastIsReadOnly);
            ApplyGraphTemplateCommand = new DelegateCommand(ApplyGraphTemplate, GraphTemplateNotApplied);
            ManageModelsCommand = new DelegateCommand(ManageModelsExecute, () => SelectedGraph != null && !ForecastIsReadOnly);
            RemoveGraphTemplateCommand = new DelegateCommand(RemoveGraphTemplate, CanRemoveGraphTemplate);
            OpenGraphProductsDialogCommand = new DelegateCommand(OpenGraphProductsDialog, CanOpenGraphProductsDialog);
            ToggleWalkModeCommand = new DelegateCommand(ToggleWalkMode, () => WalkToggleEnabled);

            // Next requires a selection that is not the last segment. With 3 segments, index 2
            // cannot go on. Both commands go through the SelectedSegmentIndex setter.
            SelectNextSegmentCommand = new DelegateCommand(() => SelectedSegmentIndex += 1,
                () => SelectedSegmentIndex >= 0 && SelectedSegmentIndex < SegmentCount - 1);
            SelectPrecedingSegmentCommand = new DelegateCommand(() => SelectedSegmentIndex -= 1,
                () => SelectedSegmentIndex > 0);
            DeleteCurrentSegmentCommand = new DelegateCommand(() => DeleteSegment(SelectedSegment, DeleteSegmentMode.Single, true),
                () => CanDeleteSegment);
            // To-end needs segments after the current one, and to-start needs segments before it.
            // Otherwise they would do the same as single delete.
            DeleteCurrentToLastSegmentsCommand = new DelegateCommand(() => DeleteSegment(SelectedSegment, DeleteSegmentMode.ToEnd, true),
                () => CanDeleteSegment && SelectedSegmentIndex < SegmentCount - 1);
            DeleteStartToCurrentSegmentCommand = new DelegateCommand(() => DeleteSegment(SelectedSegment, DeleteSegmentMode.ToStart, true),
                () => CanDeleteSegment && SelectedSegmentIndex > 0);
            DeleteAllSegmentsOnProductCommand = new DelegateCommand(() => DeleteSegment(SelectedSegment, DeleteSegmentMode.All, true),
                () => CanDeleteSegment);
            DeleteSegmentsOnAllProductsCommand = new DelegateCommand(DeleteSegmentsOnAllProducts, () => CanDeleteSegment);
        }

        #region Selection

        /// <summary>
        /// The products of the ribbon: those of the selected graph, then the case's other forecast
        /// products after a separator.
        /// </summary>
        public ObservableCollection<ForecastProductViewModel> Products { get; } = new ObservableCollection<ForecastProductViewModel>();

        /// <summary>
        /// One editor per segment of the selected product, in segment order.
        /// </summary>
        public ObservableCollection<ISegmentEditor> Segments { get; } = new ObservableCollection<ISegmentEditor>();

        /// <summary>
        /// This counts the editors, not the product's segments. The two match once
        /// UpdateSegmentsList has run.
        /// </summary>
        public int SegmentCount => Segments.Count;

        public GraphViewModel SelectedGraph
        {
            get => _selectedGraph;
            // There is no equality check, so assigning the same graph still raises both
            // notifications.
            private set
            {
                _selectedGraph = value;
                OnPropertyChanged(nameof(SelectedGraph));
                OnPropertyChanged(nameof(GraphIsActive));
            }
        }

        public ForecastProductViewModel SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                // Assigning the same product returns early, so the segment and menu lists are not
                // rebuilt.
                if (_selectedProduct == value)
                    return;
                _selectedProduct = value;
                OnPropertyChanged(nameof(SelectedProduct));
                OnPropertyChanged(nameof(IsForecastProduct));
                OnPropertyChanged(nameof(ProjectionBasis));

                // Everything that depends on the product is refreshed here. State added later that
                // depends on the product must be refreshed here too.
                SelectedGraph?.SetActiveProduct(value);
                UpdateSegmentsList();
                UpdateChangeSegmentTypesList();
                UpdateProjectionsCaption();
                UpdateEurFlagProperties();
                UpdateGraphProductStates();
                UpdateVolumes();
            }
        }

        public SegmentViewModel SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                // Assigning the same segment raises no notifications.
                if (_selectedSegment == value)
                    return;
                _selectedSegment = value;
                // The index follows only a segment found in the selected product's list. Otherwise
                // the previous index stays.
                if (value != null && SelectedProduct != null)
                {
                    var index = SelectedProduct.Segments.IndexOf(value);
                    if (index >= 0)
                        _selectedSegmentIndex = index;
                    SelectedGraph?.SetActiveSegment(value, SelectedProduct.ProductId);
                }
                // This is raised even when no product is selected.
                RaiseSelectedSegmentIndexChanged();
            }
        }

        /// <summary>
        /// Index of the selected segment in the selected product; setting it selects that segment,
        /// an index out of range selects none.
        /// </summary>
        public int SelectedSegmentIndex
        {
            get => _selectedSegmentIndex;
            set
            {
                var segments = SelectedProduct?.Segments;
                // An index out of range, or no product, gives -1 and no selection. With 3
                // segments, both 3 and -2 give -1. Writing the fields directly skips the
                // SelectedSegment equality check, so notifications are always raised.
                _selectedSegmentIndex = segments != null && value >= 0 && value < segments.Count ? value : -1;
                _selectedSegment = _selectedSegmentIndex >= 0 ? segments[_selectedSegmentIndex] : null;
                // The graph is told only when a segment is selected. Clearing the selection leaves
                // the graph's active segment as it was.
                if (_selectedSegment != null)
                    SelectedGraph?.SetActiveSegment(_selectedSegment, SelectedProduct.ProductId);
                RaiseSelectedSegmentIndexChanged();
            }
        }

        /// <summary>
        /// Editors and product segments are matched by index. The bounds check covers an editor
        /// list that is shorter.
        /// </summary>
        public ISegmentEditor SelectedSegmentEditor =>
            SelectedSegmentIndex >= 0 && SelectedSegmentIndex < Segments.Count ? Segments[SelectedSegmentIndex] : null;

        public ProjectionSegmentEditorType SelectedSegmentEditorType => SelectedSegmentEditor?.EditorType ?? ProjectionSegmentEditorType.None;

        public Projection_TypesEnum SelectedSegmentType => SelectedSegment?.SegmentType ?? Projection_TypesEnum.None;

        public ProjectionBasisEnum ProjectionBasis => SelectedProduct?.ProjectionBasis ?? ProjectionBasisEnum.None;

        /// <summary>
        /// A real product is selected (not the ribbon's separator).
        /// </summary>
        public bool IsForecastProduct => SelectedProduct != null && !(SelectedProduct is RibbonProductSeparator);

        public void RaiseSelectedSegmentIndexChanged()
        {
            OnPropertyChanged(nameof(SelectedSegment));
            OnPropertyChanged(nameof(SelectedSegmentIndex));
            OnPropertyChanged(nameof(SelectedSegmentEditor));
            OnPropertyChanged(nameof(SelectedSegmentEditorType));
            OnPropertyChanged(nameof(SelectedSegmentType));
            OnPropertyChanged(nameof(SelectedSegmentTypeValue));
            OnPropertyChanged(nameof(CanDeleteSegment));
            // These commands' CanExecute depends on the index, so they must be re-queried after
            // every selection change.
            SelectNextSegmentCommand.RaiseCanExecuteChanged();
            SelectPrecedingSegmentCommand.RaiseCanExecuteChanged();
            DeleteCurrentSegmentCommand.RaiseCanExecuteChanged();
            DeleteCurrentToLastSegmentsCommand.RaiseCanExecuteChanged();
            DeleteStartToCurrentSegmentCommand.RaiseCanExecuteChanged();
            DeleteAllSegmentsOnProductCommand.RaiseCanExecuteChanged();
            DeleteSegmentsOnAllProductsCommand.RaiseCanExecuteChanged();
            UpdateProjectionsCaption();
        }

        /// <summary>
        /// Takes the active graph as the editor's graph and reloads the product list, selecting
        /// the product and segment given (when they exist).
        /// </summary>
        public void OnGraphSelected(int? productId = null, int? segmentIndex = null)
        {
            // The graph and case flags are set before the product list is rebuilt, and the rebuild
            // reads them.
            SelectedGraph = GraphManager.ActiveGraph;
            // Only a case id above zero counts as a selected case.
            CaseSelected = GraphManager.CurrentCaseId > 0;
            CurrentCaseIsReadOnly = GraphManager.GraphsAreReadOnly;

            ForecastProductViewModel product = null;
            // A product id not on the graph gives no product.
            if (productId.HasValue && SelectedGraph != null)
                product = SelectedGraph.Products.FirstOrDefault(p => p.ProductId == productId.Value);
            UpdateRibbonProductsList(product);

            // A missing or negative index leaves the selection that the list rebuild made.
            if (segmentIndex.HasValue && segmentIndex.Value >= 0)
                SelectedSegmentIndex = segmentIndex.Value;

            UpdateGraphProductStates();
            OnPropertyChanged(nameof(InZoomMode));
        }

        /// <summary>
        /// Selects a product (and its segment at segmentIndex) picked on a graph.
        /// </summary>
        public void OnProductSelected(ForecastProductViewModel product, ForecastProductViewModel previousProduct,
            SegmentViewModel previousSegment, int segmentIndex)
        {
            if (product == null)
                return;
            // A product not in the ribbon list causes the list to be rebuilt around it. Otherwise
            // it is simply selected.
            if (!Products.Contains(product))
                UpdateRibbonProductsList(product);
            else
                SetSelectedProduct(product);
            // The index is set even when the product was unchanged. An index out of range selects
            // no segment.
            SelectedSegmentIndex = segmentIndex;
        }

        public void OnForecastPaneVisibilityChanged()
        {
            // While the pane is hidden, the segment list and volumes are not refreshed.
            if (!GraphManager.ForecastPaneIsVisible)
                return;
            UpdateSegmentsList();
            UpdateVolumes();
        }

        #endregion

        #region States

        public bool PrimaryQualifierSelected
        {
            get => _primaryQualifierSelected;
            set
            {
                // There is no equality check, so the edit and add/delete flags are always
                // re-raised.
                _primaryQualifierSelected = value;
                OnPropertyChanged(nameof(PrimaryQualifierSelected));
                OnPropertyChanged(nameof(CanEditSegments));
                OnPropertyChanged(nameof(CanAddSegment));
                OnPropertyChanged(nameof(CanDeleteSegment));
            }
        }

        /// <summary>
        /// Set while a segment is being edited on the active graph with the mouse.
        /// </summary>
        public bool SegmentEditOnActiveGraph { get; set; }

        /// <summary>
        /// Editors shown: false one at a time, true all expanded, null all collapsed.
        /// </summary>
        public bool? MultiEditorViewState
        {
            get => _multiEditorViewState;
            set
            {
                _multiEditorViewState = value;
                OnPropertyChanged(nameof(MultiEditorViewState));
            }
        }

        public bool IsCullDataMode
        {
            get => _isCullDataMode;
            set
            {
                _isCullDataMode = value;
                OnPropertyChanged(nameof(IsCullDataMode));
            }
        }

        public bool IsMultiPointMode
        {
            get => _isMultiPointMode;
            set
            {
                _isMultiPointMode = value;
                OnPropertyChanged(nameof(IsMultiPointMode));
            }
        }

        public bool CanEditSegments => !ForecastIsReadOnly && PrimaryQualifierSelected && IsForecastProduct;

        /// <summary>
        /// Adding stops at GraphConst.maxSegmentsPerProjection segments and is blocked in walk
        /// mode.
        /// </summary>
        public bool CanAddSegment => CanEditSegments && !InWalkMode && SegmentCount < GraphConst.maxSegmentsPerProjection;

        /// <summary>
        /// Deleting needs a selected segment and is blocked in walk mode.
        /// </summary>
        public bool CanDeleteSegment => CanEditSegments && !InWalkMode && SelectedSegment != null;

        public bool AutoFitIsEnabled => CanEditSegments && !InWalkMode && SelectedGraph != null && SelectedProductIsGraphProduct;

        public bool MultiPointModeIsEnabled => AutoFitIsEnabled;

        public bool CullDataEnabled => SelectedGraph != null && SelectedProductIsGraphProduct && !InWalkMode;

        public bool AddSegmentButtonIsVisible
        {
            get => _addSegmentButtonIsVisible;
            set
            {
                _addSegmentButtonIsVisible = value;
                OnPropertyChanged(nameof(AddSegmentButtonIsVisible));
            }
        }

        public string ProjectionsCaption
        {
            get => _projectionsCaption;
            set
            {
                _projectionsCaption = value;
                OnPropertyChanged(nameof(ProjectionsCaption));
            }
        }

        /// <summary>
        /// Size of a keyboard nudge of a segment, in percent; MinorUnit with Ctrl held.
        /// </summary>
        public double MajorUnit { get; set; } = 5;

        public double MinorUnit { get; set; } = 1;

        #endregion

        #region Commands

        public DelegateCommand SelectNextSegmentCommand { get; private set; }
        public DelegateCommand SelectPrecedingSegmentCommand { get; private set; }
        public DelegateCommand DeleteCurrentSegmentCommand { get; private set; }
        public DelegateCommand DeleteCurrentToLastSegmentsCommand { get; private set; }
        public DelegateCommand DeleteStartToCurrentSegmentCommand { get; private set; }
        public DelegateCommand DeleteAllSegmentsOnProductCommand { get; private set; }
        public DelegateCommand DeleteSegmentsOnAllProductsCommand { get; private set; }

        #endregion

        #region Segment types

        /// <summary>
        /// Menu items adding a segment of each type valid for the selected product.
        /// </summary>
        public ObservableCollection<MenuItemViewModel> AddSegmentTypes { get; } = new ObservableCollection<MenuItemViewModel>();

        /// <summary>
        /// Menu items changing the selected segment to each type valid for the selected product.
        /// </summary>
        public ObservableCollection<MenuItemViewModel> ChangeSegmentTypes { get; } = new ObservableCollection<MenuItemViewModel>();

        public MenuItemViewModel SelectedSegmentTypeValue
        {
            // This is null when there is no segment, or when its type is not valid for the
            // product.
            get => ChangeSegmentTypes.FirstOrDefault(m => m.Value == (int)SelectedSegmentType);
            set
            {
                // Choosing the current type again changes nothing.
                if (value == null || value.Value == (int)SelectedSegmentType)
                    return;
                ChangeCurrentSegmentType((Projection_TypesEnum)value.Value);
                OnPropertyChanged(nameof(SelectedSegmentTypeValue));
            }
        }

        private void UpdateChangeSegmentTypesList()
        {
            AddSegmentTypes.Clear();
            ChangeSegmentTypes.Clear();
            if (SelectedProduct == null)
                return;
            // All add items share one command. SegmentCount is read when the command runs, so the
            // new segment is always appended at the end.
            var addCommand = new DelegateCommand<object>(p => AddSegment((Projection_TypesEnum)p, SegmentCount), p => CanAddSegment);
            foreach (var segmentType in SelectedProduct.GetValidSegmentTypes().ToList())
            {
                var description = GraphUtil.TypecurveToString(segmentType);
                AddSegmentTypes.Add(new MenuItemViewModel
                {
                    Description = description,
                    Value = (int)segmentType,
                    Command = addCommand,
                    CommandParameter = segmentType
                });
                ChangeSegmentTypes.Add(new MenuItemViewModel
                {
                    Description = description,
                    Value = (int)segmentType,
                    ToolTip = description
                });
            }
            // The change-type list was rebuilt, so the bound selection must be looked up again.
            OnPropertyChanged(nameof(SelectedSegmentTypeValue));
        }

        #endregion

        #region Lock to major phase EUR

        public string EurFlagLabel
        {
            get => _eurFlagLabel;
            set
            {
                _eurFlagLabel = value;
                OnPropertyChanged(nameof(EurFlagLabel));
            }
        }

        /// <summary>
        /// The selected product's projection ends at the major phase's EUR.
        /// </summary>
        public bool EurFlagIsChecked
        {
            get => SelectedProduct != null && SelectedProduct.LockMajEUR;
            set
            {
                // With no product, or no change, nothing is saved and the graphs are not marked
                // dirty.
                if (SelectedProduct == null || SelectedProduct.LockMajEUR == value)
                    return;
                // The flag is saved before the editors are told, and the editors are told before
                // the graph is marked dirty.
                SelectedProduct.LockMajEUR = value;
                EurFlagChanged = true;
                SelectedProduct.SaveForecastData();
                foreach (var editor in Segments)
                    editor.OnEurFlagChanged();
                GraphManager.IsDirty = true;
                OnPropertyChanged(nameof(EurFlagIsChecked));
            }
        }

        /// <summary>
        /// Only a product other than the major phase can be locked to the major phase's EUR.
        /// </summary>
        public bool EurFlagIsVisible => IsForecastProduct && SelectedProduct.ProductId != CurrentCaseMajorPhaseId
                                        && SelectedProduct.ProjectionBasis == ProjectionBasisEnum.TimeBased;

        /// <summary>
        /// Enabling also requires segments, edit rights, and an overlap with the major phase.
        /// </summary>
        public bool EurFlagIsEnabled => EurFlagIsVisible && CanEditSegments && SelectedProduct.HasSegments && CanLockToMajorEur();

        public void UpdateEurFlagProperties()
        {
            UpdateEurLabel(CanLockToMajorEur());
            OnPropertyChanged(nameof(EurFlagIsChecked));
            OnPropertyChanged(nameof(EurFlagIsVisible));
            OnPropertyChanged(nameof(EurFlagIsEnabled));
        }

        /// <summary>
        /// The product's projection must overlap the major phase's projection to end at its EUR.
        /// </summary>
        private bool CanLockToMajorEur()
        {
            if (SelectedProduct == null || !SelectedProduct.HasSegments)
                return false;
            var major = SelectedProduct.GetMajorPhaseProduct(SelectedGraph);
            // A product that is itself the major phase, or a major phase without segments, cannot
            // lock.
            if (major == null || major == SelectedProduct || !major.HasSegments)
                return false;
            // The end must be strictly later: a major phase ending exactly at the product's start
            // cannot lock.
            return major.GetEndDate() > SelectedProduct.GetStartDate();
        }

        private string CreateEurLabel()
        {
            var majorLabel = GraphManager.CurrentCaseData.MajorPhaseLabel;
            // A blank major-phase label falls back to the generic text.
            return string.IsNullOrWhiteSpace(majorLabel) ? "Lock to EUR" : $"Lock to {majorLabel.Trim()} EUR";
        }

        #endregion

        #region Volumes

        /// <summary>
        /// Shows the selected product's cumulative at the report date, its remaining and its EUR.
        /// </summary>
        public void UpdateVolumes()
        {
            var product = SelectedProduct;
            // No product, the ribbon separator, or a non-base product clears all three labels.
            if (product == null || !IsForecastProduct || product.IsNonBaseProduct)
            {
                ClearVolumeLabels();
                return;
            }
            // Without a current case, the projection takes precedence.
            var projHasPrecedence = CurrentCaseCl.Instance == null || CurrentCaseCl.Instance.ProjectionHasPrecedence;
            double cum = 0, eur = 0;
            // Both volumes must be found. If either lookup fails, all three labels are cleared.
            if (!ProductsUtil.GetCumVDateParametric(product, SpecialDatesEnum.AsOf, GraphManager.GetCaseData(product).ReportDate, projHasPrecedence, ref cum) ||
                !ProductsUtil.GetCumVDateParametric(product, SpecialDatesEnum.TechnicalEUR, CurrentUser.DefaultDate, projHasPrecedence, ref eur))
            {
                ClearVolumeLabels();
                return;
            }
            // Remaining never goes below zero. With a cum of 120 and an EUR of 100, remaining
            // shows 0, not -20.
            UpdateVolumeLabels(cum, Math.Max(0, eur - cum), eur);
        }

        #endregion

        #region Segment changes

        /// <summary>
        /// Tells the economics engine of the selected product's new projection.
        /// </summary>
        private void UpdateProjectionsInEcoEngine()
        {
            // The event fires only when GraphManager reports a changed projection.
            if (SelectedProduct != null && GraphManager.ProjectionChanged(SelectedProduct))
            {
                PhdEventMgrCl.EventManager.Fire("GraphProjectionChanged", SelectedProduct,
                    new PhdEventArgs<string>("GraphProjectionChanged", SelectedProduct.ProductId));
            }
        }

        /// <summary>
        /// Redraws the selected product on every graph after its segment list changed.
        /// </summary>
        private void SynchGraphsWithSegmentListChanges()
        {
            if (SelectedProduct == null)
                return;
            GraphManager.RedrawProjections(true, SelectedProduct.ProductId);
            GraphManager.DrawSegmentHotPoints();
            UpdateEurFlagProperties();
            UpdateVolumes();
        }

        private void OnSegmentListChanged(int selectIndex)
        {
            // Product dates are updated first, and the editors are rebuilt before selecting, since
            // the clamp below reads the new count.
            GraphManager.UpdateProductInfoDates(SelectedProduct);
            UpdateSegmentsList();
            // The selection is clamped to the last segment. Deleting the last of 3 segments with
            // index 2 selects index 1. An empty list gives -1.
            SelectedSegmentIndex = Math.Min(selectIndex, SegmentCount - 1);
            GraphManager.IsDirty = true;
            UpdateProjectionsInEcoEngine();
            // The cached segment values are cleared before the graphs are redrawn.
            CacheSegmentValues.ClearCachedSegmentValues();
            SynchGraphsWithSegmentListChanges();
            OnPropertyChanged(nameof(CanAddSegment));
        }

        /// <summary>
        /// Adds a segment of the type at the index of the selected product. It starts where the
        /// segment before it ends (or at startDate) at that segment's end rate (or at begQ when
        /// begQ is not negative), and runs to the next segment's start or a year on.
        /// </summary>
        public void AddSegment(Projection_TypesEnum segmentType, int index, DateTime? startDate = null, double begQ = -1)
        {
            var product = SelectedProduct;
            // Nothing is added without forecast data, without edit rights, or at the segment
            // limit.
            if (product == null || product.ForecastData == null || !CanEditSegments || SegmentCount >= GraphConst.maxSegmentsPerProjection)
                return;
            // The index is clamped to the list. With 3 segments, 7 becomes 3 (append) and -1
            // becomes 0.
            index = Math.Max(0, Math.Min(index, product.Segments.Count));
            var previous = index > 0 ? product.Segments[index - 1] : null;
            var next = index < product.Segments.Count ? product.Segments[index] : null;

            // The start comes from the given date, else the previous segment's end, else the
            // projection start, else the default date.
            DateTime start = startDate ?? previous?.SegmentEnd ?? product.ProjectionStartDate?.LinkDate ?? CurrentUser.DefaultDate;
            // An invalid start falls back to one month after the last history, or else to the
            // report date.
            if (!start.DateIsValid())
                start = product.MaxHistoryDate.DateIsValid() ? product.MaxHistoryDate.AddMonths(1) : GraphManager.GetCaseData(product).ReportDate;
            // The end is the next segment's start when that lies after the start. Otherwise the
            // segment runs one year.
            DateTime end = next != null && next.SegmentDate > start ? next.SegmentDate : start.AddYears(1);

            var si = new GraphSegmentInfoStruc();
            si.Clear();
            si.TypeCurve = segmentType;
            si.CorpProductId = product.ProductId;
            si.CumXProductId = product.CumXProd;
            si.Status = RecordStatus.Insert;
            // A negative begQ means none was given. The rate then falls back to the previous end
            // rate, the next start rate, or 0.
            si.Q_Beg = begQ >= 0 ? begQ : previous?.EndQ ?? next?.BegQ ?? 0;
            // The new segment starts flat, with the end rate equal to the start rate.
            si.Q_End = si.Q_Beg;
            si.SegmentDate = start;
            si.SegmentEnd = end;
            // The cumulative carries on from the previous segment, or from the product's original
            // cum.
            si.BegCum = previous?.EndCum ?? product.OrigCum;
            // Without a next segment, the segment spans no cumulative until it is edited.
            si.EndCum = next?.BegCum ?? si.BegCum;

            // Editor saves stay off while the segment is inserted and shaped, and are turned back
            // on even if a step throws.
            SuspendEditorSaves(true);
            try
            {
                var segment = new SegmentViewModel(si, product, true);
                product.InsertSegment(index, segment);
                // The segment's extent is set in the product's basis: cums for cum based, dates
                // otherwise.
                if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                    segment.SetSegmentCums(si.BegCum, si.EndCum);
                else
                    segment.SetSegmentDates(start, end);
                // Segment indices are renumbered before the save, so the new segment is saved with
                // its final index.
                product.ValidateSegmentIndices(false);
                segment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
            }
            finally
            {
                SuspendEditorSaves(false);
            }
            // The new segment becomes the selection.
            OnSegmentListChanged(index);
        }

        /// <summary>
        /// Deletes the segment alone, it and those before it, it and those after it, or all
        /// segments of its product; with confirm the user is asked first.
        /// </summary>
        public void DeleteSegment(SegmentViewModel segment, DeleteSegmentMode mode, bool confirm)
        {
            if (segment == null || segment.ForecastProduct == null)
                return;
            var product = segment.ForecastProduct;
            var index = product.Segments.IndexOf(segment);
            // A segment missing from its product's list deletes nothing.
            if (index < 0)
                return;
            // Declining the confirmation deletes nothing.
            if (confirm && !DialogService.Instance.ShowMessage("Delete the selected segment(s)?", "Delete Segments",
                    true, null, null, PrivaraMessageBoxModes.Question, null))
                return;

            int first = index, last = index;
            switch (mode)
            {
                case DeleteSegmentMode.ToStart:
                    first = 0;
                    break;
                case DeleteSegmentMode.ToEnd:
                    last = product.Segments.Count - 1;
                    break;
                case DeleteSegmentMode.All:
                    first = 0;
                    last = product.Segments.Count - 1;
                    break;
            }
            // Deleting from last to first keeps the lower indices valid while the list shrinks.
            // With index 1 and ToEnd on 4 segments, 3, 2 and 1 are removed.
            for (int i = last; i >= first; i--)
            {
                product.DeleteSegment(i);
            }
            // Indices are renumbered once, after all deletions.
            product.ValidateSegmentIndices(true);
            // For another product the graphs are only redrawn, and the current selection is
            // untouched.
            if (product == SelectedProduct)
                OnSegmentListChanged(first);
            else
                GraphManager.RedrawProjections(true, product.ProductId);
        }

        public void DeleteProductSegment()
        {
            DeleteSegment(SelectedSegment, DeleteSegmentMode.Single, true);
        }

        private void DeleteSegmentsOnAllProducts()
        {
            if (!DialogService.Instance.ShowMessage("Delete the segments of all products?", "Delete Segments",
                    true, null, null, PrivaraMessageBoxModes.Question, null))
                return;
            // One confirmation covers every product, so each delete passes false. The list is
            // copied before deleting, and the separator and empty products are skipped.
            foreach (var product in Products.Where(p => p.HasSegments && !(p is RibbonProductSeparator)).ToList())
            {
                DeleteSegment(product.Segments.First(), DeleteSegmentMode.All, false);
            }
        }

        /// <summary>
        /// Ends the selected (time based) segment at the date and drops the segments after it.
        /// </summary>
        public void TruncateSegment(DateTime date)
        {
            var segment = SelectedSegment;
            // The end must fall after the segment's start.
            if (segment == null || !CanEditSegments || date <= segment.SegmentDate)
                return;
            // Following segments are removed before the end moves, so none overlaps the new end.
            DeleteFollowingSegments(segment);
            segment.SetSegmentDates(segment.SegmentDate, date);
            segment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
            // The selection stays on the truncated segment.
            OnSegmentListChanged(SelectedSegmentIndex);
        }

        /// <summary>
        /// Starts the selected (time based) segment at the date and drops the segments before it.
        /// </summary>
        public void TruncateSegmentStart(DateTime date)
        {
            var segment = SelectedSegment;
            if (segment == null || !CanEditSegments || date >= segment.SegmentEnd)
                return;
            // The truncated segment becomes the first, which is why index 0 is selected below.
            DeletePrecedingSegments(segment);
            segment.SetSegmentDates(date, segment.SegmentEnd);
            segment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
            OnSegmentListChanged(0);
        }

        /// <summary>
        /// Ends the selected (cum based) segment at the cumulative and drops the segments after it.
        /// </summary>
        public void TruncateSegmentEndCum(double cum)
        {
            var segment = SelectedSegment;
            // The end cumulative must exceed the segment's starting cum.
            if (segment == null || !CanEditSegments || cum <= segment.BegCum)
                return;
            DeleteFollowingSegments(segment);
            segment.SetSegmentCums(segment.BegCum, cum);
            segment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
            OnSegmentListChanged(SelectedSegmentIndex);
        }

        /// <summary>
        /// Starts the selected (cum based) segment at the cumulative and drops the segments before it.
        /// </summary>
        public void TruncateSegmentStartCum(double cum)
        {
            var segment = SelectedSegment;
            // The start cumulative must be below the segment's end cum.
            if (segment == null || !CanEditSegments || cum >= segment.EndCum)
                return;
            DeletePrecedingSegments(segment);
            segment.SetSegmentCums(cum, segment.EndCum);
            segment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
            OnSegmentListChanged(0);
        }

        /// <summary>
        /// Splits the segment holding the walk date there: it ends at the walk date and a new
        /// segment of its type starts there at the walk point's projected rate. Returns false when
        /// the walk date lies in no segment.
        /// </summary>
        public bool TruncateWalkPointSegment()
        {
            var product = SelectedProduct;
            if (product == null || !CanEditSegments || !WalkDate.DateIsValid())
                return false;
            // The walk date must fall strictly inside a segment. A date on a boundary splits
            // nothing and returns false.
            var segment = product.Segments.FirstOrDefault(s => WalkDate > s.SegmentDate && WalkDate < s.SegmentEnd);
            if (segment == null)
                return false;
            var index = product.Segments.IndexOf(segment);
            var walkDate = WalkDate;
            // The old end is kept so the new segment can be given it after this segment is
            // shortened.
            var oldEnd = segment.SegmentEnd;
            // -1 means no walk rate, so the split segment's end rate is used instead. A rate of 0
            // is kept.
            var walkQ = SelectedGraph?.WalkData?.QProj ?? -1;
            segment.SetSegmentDates(segment.SegmentDate, walkDate);
            segment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
            SelectedSegmentIndex = index;
            AddSegment(segment.SegmentType, index + 1, walkDate, walkQ >= 0 ? walkQ : segment.EndQ);
            // The new segment takes over the rest of the split segment.
            var added = product.GetSegment(index + 1);
            // AddSegment ends the new segment at the next segment's start, or else one year on.
            // When that differs from the old end, the old end is restored.
            if (added != null && added.SegmentEnd != oldEnd)
            {
                added.SetSegmentDates(walkDate, oldEnd);
                added.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
            }
            return true;
        }

        /// <summary>
        /// Unlike DeletePrecedingSegments, this does not call ValidateSegmentIndices; the segments
        /// kept stay at their positions.
        /// </summary>
        private void DeleteFollowingSegments(SegmentViewModel segment)
        {
            var product = segment.ForecastProduct;
            var index = product.Segments.IndexOf(segment);
            // Deleting from the end keeps the lower indices valid.
            for (int i = product.Segments.Count - 1; i > index; i--)
                product.DeleteSegment(i);
        }

        private void DeletePrecedingSegments(SegmentViewModel segment)
        {
            var product = segment.ForecastProduct;
            var index = product.Segments.IndexOf(segment);
            for (int i = index - 1; i >= 0; i--)
                product.DeleteSegment(i);
            // The remaining segments moved down, so indices are renumbered.
            product.ValidateSegmentIndices(true);
        }

        #endregion
    }
}
