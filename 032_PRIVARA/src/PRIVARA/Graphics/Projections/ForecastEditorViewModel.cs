/*
 * Holds the bindable state behind the forecast editor's ribbon and graph controls: adding products
 * to and removing them from the active graph, walk mode with a clamped walk date, hot-point lock
 * options, history versus projection precedence, and graph model (template) commands. Most setters
 * store a field, raise change notification, and then push the new value into shared objects such
 * as GraphManager, CurrentCaseCl.Instance or CaseEco.Instance. UpdateGraphProductStates is the
 * main refresh point after a product or graph change. It re-queries command CanExecute states,
 * re-raises dependent properties, and then runs the title, reference line, unit, mode and template
 * updaters. Mode changes go through SetGraphMode, whose setter path calls UpdateGraphModeStates
 * and then UpdateDynamicLabels to rebuild labels and resync precedence.
 */
using Infragistics.Windows.Editors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.Graphics.AutofitOptions;
using PRIVARA.Graphics.Properties;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// A non-modal view model (in the Graphics assembly) that the forecast editor is bound to.
    /// It serves as a body for the editor's view, providing data that the view can display and
    /// handling operations related to such data that originate in the view.
    /// </summary>
    public partial class ForecastEditorViewModel : PhdBaseViewModel
    {
        public DelegateCommand AddNewNoteCommand { get; private set; }

        /// <summary>
        /// Creates the autofit options view model on first read and returns that same instance on
        /// every later read.
        /// </summary>
        public AutofitOptionsViewModel AutofitOptions
        {
            get
            {
                if (_autofitOptions == null)
                {
                    _autofitOptions = new AutofitOptionsViewModel();
                }
                return _autofitOptions;
            }
        }
        public ICommand OpenAutofitOptionsCommand { get; set; }

        public DelegateCommand<string> AutofitCommand { get; set; }
        public DelegateCommand<string> CullDataAutofitCommand { get; set; }
        public DelegateCommand<string> MultiPointAutofitCommand { get; set; }
        public ICommand ForceVolumesCommand { get; private set; }
        public DelegateCommand AddRemoveGraphProductCommand { get; private set; }

        /// <summary>
        /// There are two ways to decide whether the selection counts as a graph product. Before the
        /// status bar is flagged initialized, or when there is no displayed qualifier or it is
        /// primary, only the runtime type is checked. With a non-primary qualifier, the selection
        /// is matched by unique product key, so a plain forecast product can count as already
        /// assigned.
        /// </summary>
        public bool SelectedProductIsGraphProduct
        {
            get
            {
                if (!AppStatusBarVMInitialized)
                {
                    return SelectedGraph != null && SelectedProduct is GraphProductViewModel;
                }

                if (AppStatusBarViewModel.AppStatusBarViewModelInstance == null || AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier == null ||
                    AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier.IsPrimary)
                {
                    return SelectedGraph != null && SelectedProduct is GraphProductViewModel;
                }
                else
                {
                    if (SelectedProduct != null && SelectedGraph != null)
                    {
                        // Checks each product on the graph in turn and returns true at the first
                        // one whose unique key equals the selection's key. If nothing matches, or
                        // there is no product or graph, the result is false.
                        for (int ctr = 0; ctr < SelectedGraph.Products.Count; ctr++)
                        {
                            if (GraphUtil.GetUniqueProductKey(SelectedGraph.Products[ctr]) == GraphUtil.GetUniqueProductKey(SelectedProduct))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Determines whether a graph is currently active -- visible and being edited.
        /// </summary>
        public bool GraphIsActive
        {
            get { return SelectedGraph != null; }
        }

        // used to control visibility of graph context menu items (production info won't be available when no case is selected, but other items may be shown)
        public bool CaseSelected
        {
            get { return _caseSelected; }
            set
            {
                _caseSelected = value;
                OnPropertyChanged(nameof(CaseSelected));
            }
        }

        /// <summary>
        /// Walk mode can be toggled only while the selected product is on the graph; ToggleWalkMode
        /// returns early when this is false.
        /// </summary>
        public bool WalkToggleEnabled
        {
            get { return SelectedProductIsGraphProduct; }
        }

        public bool InWalkMode
        {
            get { return GraphMode == GraphModeEnum.Walk; }
        }

        public bool WalkDateEnabled
        {
            get { return _walkDateEnabled; }
            set
            {
                _walkDateEnabled = value;
                OnPropertyChanged(nameof(WalkDateEnabled));
            }
        }

        public bool UpdatingWalkDate { get; private set; }

        /// <summary>
        /// The walk date is clamped into the range WalkMinimum to WalkMaximum before it is stored.
        /// A value earlier than the minimum is stored as the minimum, and a value later than the
        /// maximum as the maximum. Changing the bounds later does not re-clamp a date already
        /// stored.
        /// </summary>
        public DateTime WalkDate
        {
            get { return _walkDate; }
            set
            {
                if (value < WalkMinimum)
                {
                    value = WalkMinimum;
                }
                else if (value > WalkMaximum)
                {
                    value = WalkMaximum;
                }
                _walkDate = value;

                // Both the notification and OnWalkDateChanged run on every assignment, even when
                // the clamped value equals the old one. Handlers therefore always see the clamped
                // value.
                OnPropertyChanged(nameof(WalkDate));
                OnWalkDateChanged();
            }
        }

        public string WalkQAct
        {
            get { return _walkQAct; }
            set
            {
                _walkQAct = value;
                OnPropertyChanged(nameof(WalkQAct));
            }
        }

        public string WalkQProj
        {
            get { return _walkQProj; }
            set
            {
                _walkQProj = value;
                OnPropertyChanged(nameof(WalkQProj));
            }
        }

        public string WalkDProj
        {
            get { return _walkDProj; }
            set
            {
                _walkDProj = value;
                OnPropertyChanged(nameof(WalkDProj));
            }
        }

        /// <summary>
        /// Created lazily. The WalkMinimum and WalkMaximum setters copy their bounds into it so the
        /// bound date editor enforces the same range the WalkDate setter clamps to.
        /// </summary>
        public ValueConstraint WalkConstraint
        {
            get
            {
                if (_walkConstraint == null)
                {
                    _walkConstraint = new ValueConstraint();
                }
                return _walkConstraint;
            }
        }

        public DateTime WalkMinimum
        {
            get { return _walkMinimum; }
            set
            {
                // WalkMinimum raises its own notification only on a real change. The constraint
                // bound is copied, and WalkConstraint re-raised, on every assignment, so the
                // editor refreshes even when the same minimum is set again.
                if (_walkMinimum != value)
                {
                    _walkMinimum = value;
                    OnPropertyChanged(nameof(WalkMinimum));
                }
                WalkConstraint.MinInclusive = WalkMinimum;
                OnPropertyChanged(nameof(WalkConstraint));
            }
        }

        public DateTime WalkMaximum
        {
            get { return _walkMaximum; }

            set
            {
                // Same pattern as WalkMinimum: notify only on a real change, but always copy the
                // value into WalkConstraint.MaxInclusive.
                if (_walkMaximum != value)
                {
                    _walkMaximum = value;
                    OnPropertyChanged(nameof(WalkMaximum));
                }
                WalkConstraint.MaxInclusive = WalkMaximum;
                OnPropertyChanged(nameof(WalkConstraint));
            }
        }

        public double WalkIncrement
        {
            get { return _walkIncrement; }
            set
            {
                _walkIncrement = value;
                OnPropertyChanged(nameof(WalkIncrement));
            }
        }

        // index of the currently selected item walk precedence combo box
        public int WalkPrecedenceSelectedIndex
        {
            // There is no equality guard, so each assignment redraws the active walk point. Index
            // 1 makes the walk use projection precedence; index 0, or any other index, sets the
            // flag to false.
            get { return _walkPrecedenceSelectedIndex; }
            set
            {
                _walkPrecedenceSelectedIndex = value;
                OnPropertyChanged(nameof(WalkPrecedenceSelectedIndex));
                GraphManager.WalkPrecedenceIsProjection = (_walkPrecedenceSelectedIndex == 1);
                GraphManager.DrawActiveWalkPoint();
            }
        }

        /// <summary>
        /// The autofit, mouse-move and volume groups are shown only outside walk mode.
        /// UpdateGraphModeStates re-raises them when the mode changes.
        /// </summary>
        public bool AutoFitGroupIsVisible
        {
            get { return !InWalkMode; }
        }

        public bool MouseMoveGroupIsVisible
        {
            get { return !InWalkMode; }
        }

        #region Projection Results Vars

        public string CumDateLabel
        {
            get { return _cumDateLabel; }
            set
            {
                _cumDateLabel = value;
                OnPropertyChanged(nameof(CumDateLabel));
            }
        }

        public string CumDateValueString
        {
            get { return _cumDateValueString; }
            set
            {
                _cumDateValueString = value;
                OnPropertyChanged(nameof(CumDateValueString));
            }
        }

        public string RemLabel
        {
            get { return Properties.Resources.ForecastREM; }
        }

        public string ForceExpLabel
        {
            get { return Properties.Resources.ForceExpLabel; }
        }

        public string RemValueString
        {
            get { return _remValueString; }
            set
            {
                _remValueString = value;
                OnPropertyChanged(nameof(RemValueString));
            }
        }

        public string EurLabel
        {
            get { return Properties.Resources.ForecastEUR; }
        }

        public string EurValueString
        {
            get { return _eurValueString; }
            set
            {
                _eurValueString = value;
                OnPropertyChanged(nameof(EurValueString));
            }
        }

        #endregion Projection Results Vars

        #region Tab Group Header Vars

        /// <summary>
        /// The setter is private; other callers change the mode through SetGraphMode. It acts only
        /// on a real change: it notifies, refreshes every mode-dependent property, and redraws
        /// projections when the truncate-at-ECL option is checked and the case is not in the middle
        /// of switching to a new case.
        /// </summary>
        public GraphModeEnum GraphMode
        {
            get { return _graphMode; }
            private set
            {
                if (_graphMode != value)
                {
                    _graphMode = value;
                    OnPropertyChanged("GraphMode");
                    UpdateGraphModeStates();
                    if (GraphSettingsViewModel.Instance.TruncateAtECLIsChecked && !GraphManager.CaseChangingToNewCase)
                    {
                        GraphManager.RedrawProjections(true);
                    }
                }
            }
        }

        public string ForecastHeaderString
        {
            get
            {
                if (!InWalkMode)
                {
                    return "Projections";
                }
                else
                {
                    return "Walk";
                }
            }
        }

        #endregion Tab Group Header Vars

        #region GroupAssignGroup

        /// <summary>
        /// The add/remove control is shown whenever a graph is selected. IsAddRemoveProductEnabled
        /// additionally requires that no model is applied to that graph.
        /// </summary>
        public bool AddRemoveGraphProductIsVisible
        {
            get { return SelectedGraph != null; }
        }

        /// <summary>
        /// Due to the selection being locked in Summary Mode, need to allow users to remove product when in 'Summary Mode'
        /// </summary>
        public bool IsAddRemoveProductEnabled
        {
            get { return SelectedGraph != null && !SelectedGraph.IsModelApplied; }
        }

        /// <summary>
        /// The label and description switch between assign and remove wording based on the same
        /// SelectedProductIsGraphProduct test that AddRemoveGraphProduct uses.
        /// </summary>
        public string AddRemoveGraphProductLabel
        {
            get
            {
                if (!SelectedProductIsGraphProduct)
                {
                    return "Assign Product to Graph";
                }
                else
                {
                    return "Remove Product from Graph";
                }
            }
        }

        public string AddRemoveGraphProductDescription
        {
            get
            { 
                if (!SelectedProductIsGraphProduct)
                {
                    return "Assigns the selected product to the the current graph.";
                }
                else
                {
                    return "Removes the selected product from the current graph.";
                }
            }
        }

        public string UnitString
        {
            get { return _unitString; }
            set
            {
                _unitString = value;
                OnPropertyChanged(nameof(UnitString));
            }
        }

        #endregion GroupAssignGroup

        #region GroupReferenceLine

        public bool GraphHasReferenceLines
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// On a real change, all hot points are cleared before the segment hot points are drawn
        /// again, so markers from the previous mode do not stay on screen.
        /// </summary>
        public bool ReferenceLineModeIsActive
        {
            get { return _referenceLineModeIsActive; }
            set
            {
                if (_referenceLineModeIsActive != value)
                {
                    _referenceLineModeIsActive = value;
                    GraphManager.ClearAllHotPoints();
                    GraphManager.DrawSegmentHotPoints();
                    OnPropertyChanged(nameof(ReferenceLineModeIsActive));
                }
            }
        }

        #endregion GroupReferenceLine

        #region PrecedenceGroup

        // precedence combobox binding
        public int PrecedenceComboSelectedIndex
        {
            // Index 1 means projection precedence and index 0 means history. A real change writes
            // the flag to the case, lets the editor recompute volumes, notifies, and then passes
            // the matching Precedence value to CaseEco. VolumesCaption is re-raised even when the
            // index is unchanged.
            get { return _precedenceComboSelectedIndex; }
            set
            {
                // The guard means that when UpdateDynamicLabels sets the index from the case on
                // each mode refresh and the value matches, volumes are not recomputed and CaseEco
                // is not updated again.
                if (_precedenceComboSelectedIndex != value)
                {
                    _precedenceComboSelectedIndex = value;
                    CurrentCaseCl.Instance.ProjectionHasPrecedence = (value == 1);
                    GraphManager.Editor.UpdateVolumes();
                    OnPropertyChanged("PrecedenceComboSelectedIndex");
                    Precedence precedence = (CurrentCaseCl.Instance.ProjectionHasPrecedence ? Precedence.Projection : Precedence.History);
                    CaseEco.Instance.UpdatePrecedence(precedence);
                }

                OnPropertyChanged(nameof(VolumesCaption));
            }
        }

        public bool VolumeGroupIsVisible
        {
            get { return !InWalkMode; }
        }

        /// <summary>
        /// Returns an empty string until the main window exists and has loaded. After that it is
        /// the Volumes resource text plus a precedence suffix, added only outside walk mode. For
        /// example, with projection precedence in forecast mode it reads as the Volumes text
        /// followed by " (Forecast Prec.)"; in walk mode it is the resource text alone.
        /// </summary>
        public string VolumesCaption
        {
            get
            {
                if(System.Windows.Application.Current.MainWindow == null || !System.Windows.Application.Current.MainWindow.IsLoaded) { return string.Empty; }

                string prec = Properties.Resources.Volumes;
                if (VolumeGroupIsVisible && CurrentCaseCl.Instance != null)
                {
                    prec += CurrentCaseCl.Instance.ProjectionHasPrecedence ? " (Forecast Prec.)" : " (History Prec.)";
                }
                return prec;
            }
        }

        #endregion PrecedenceGroup

        #region PointsGroup

        /// <summary>
        /// Locking horizontal movement leaves points able to move vertically only, so this menu
        /// text follows VertMoveOnly. VertLockText below follows HorzMoveOnly in the same way.
        /// </summary>
        public string HorzLockText
        {
            get
            {
                if (_vertMoveOnly)
                {
                    return UIResources.HotPointContextMenuUnlockHorizontal;
                }
                return UIResources.HotPointContextMenuLockHorizontal;
            }
        }

        public string VertLockText
        {
            get
            {
                if (_horzMoveOnly)
                {
                    return UIResources.HotPointContextMenuUnlockVertical;
                }
                return UIResources.HotPointContextMenuLockVertical;
            }
        }

        public string LockPointsText
        {
            get
            {
                if (_lockPoints)
                {
                    return UIResources.HotPointContextMenuUnlockSegments;
                }
                return UIResources.HotPointContextMenuLockSegments;
            }
        }

        /// <summary>
        /// HorzMoveOnly and VertMoveOnly are mutually exclusive. Turning one on clears the other
        /// and raises its notification. For example, with VertMoveOnly true, setting HorzMoveOnly
        /// to true makes VertMoveOnly false. Both lock texts are then re-raised because each
        /// depends on the other flag.
        /// </summary>
        public bool HorzMoveOnly
        {
            get { return _horzMoveOnly; }
            set
            {
                if (_horzMoveOnly != value)
                {
                    _horzMoveOnly = value;
                    if (_horzMoveOnly && _vertMoveOnly)
                    {
                        _vertMoveOnly = false;
                        OnPropertyChanged(nameof(VertMoveOnly));
                    }
                    OnPropertyChanged(nameof(HorzMoveOnly));
                    OnPropertyChanged(nameof(HorzLockText));
                    OnPropertyChanged(nameof(VertLockText));
                    // After the flags settle, hot points are rebuilt on every graph and the active
                    // graph's lock menus are refreshed so they match the new texts.
                    GraphManager.UpdateAllGraphsHotPoints();
                    if (GraphManager.ActiveGraph != null)
                    {
                        GraphManager.ActiveGraph.UpdateLockStateMenus();
                    }
                }
            }
        }

        public bool VertMoveOnly
        {
            get { return _vertMoveOnly; }
            set
            {
                // This setter mirrors HorzMoveOnly: it acts only on a real change, and turning it
                // on clears HorzMoveOnly.
                if (_vertMoveOnly != value)
                {
                    _vertMoveOnly = value;
                    if (_horzMoveOnly && _vertMoveOnly)
                    {
                        _horzMoveOnly = false;
                        OnPropertyChanged(nameof(HorzMoveOnly));
                    }
                    OnPropertyChanged(nameof(VertMoveOnly));
                    OnPropertyChanged(nameof(VertLockText));
                    OnPropertyChanged(nameof(HorzLockText));
                    GraphManager.UpdateAllGraphsHotPoints();
                    if (GraphManager.ActiveGraph != null)
                    {
                        GraphManager.ActiveGraph.UpdateLockStateMenus();
                    }
                }
            }
        }

        public bool LockPoints
        {
            get { return _lockPoints; }

            set
            {
                // On a real change, the setter notifies and refreshes the active graph's lock
                // menus. When locking, it may also change the projection and then stores the flag
                // on the selected segment's forecast product.
                if (_lockPoints != value)
                {
                    _lockPoints = value;
                    OnPropertyChanged(nameof(LockPoints));
                    OnPropertyChanged(nameof(LockPointsText));
                    if (GraphManager.ActiveGraph != null)
                    {
                        GraphManager.ActiveGraph.UpdateLockStateMenus();
                    }
                    if (_lockPoints)
                    {
                        // Locking calls SegmentUtils.LockDown at the mid projection point for the
                        // selected segment index. Only when LockDown returns true is the graph
                        // marked dirty. Then, if the projection actually changed,
                        // GraphProjectionChanged is fired with the product id.
                        if (SelectedSegment != null && SegmentUtils.LockDown(SelectedSegment.ForecastProduct, HotEventTypeEnum.MidProjectionPt, SelectedSegmentIndex))
                        {
                            GraphManager.IsDirty = true;
                            if (SelectedProduct != null && GraphManager.ProjectionChanged(SelectedProduct))
                            {
                                PhdEventMgrCl.EventManager.Fire("GraphProjectionChanged", SelectedProduct,
                                    new PhdEventArgs<string>("GraphProjectionChanged", SelectedProduct.ProductId));
                            }
                        }
                    }
                    // Both locking and unlocking copy the flag to the forecast product; the inner
                    // comparison skips writing a value it already holds.
                    if (SelectedSegment != null && SelectedSegment.ForecastProduct != null)
                    {
                        if (SelectedSegment.ForecastProduct.LockSegments != value)
                        {
                            SelectedSegment.ForecastProduct.LockSegments = value;
                        }
                    }
                }
            }
        }

        #endregion PointsGroup

        #region ViewGroup

        /// <summary>
        /// True only when a graph is selected and that graph reports ZoomedOut.
        /// </summary>
        public bool InZoomMode
        {
            get
            {
                return SelectedGraph != null && SelectedGraph.ZoomedOut;
            }
        }

        public DelegateCommand ToggleZoomModeCommand { get; private set; }

        #endregion ViewGroup

        #region OutputGroup

        public DelegateCommand PrintGraphCommand { get; private set; }
        public DelegateCommand PrintGraphToFileCommand { get; private set; }
        public DelegateCommand PrintGraphToClipboardCommand { get; private set; }
        public DelegateCommand PrintAllGraphsForCaseCommand { get; private set; }

        public DelegateCommand EditTitlesCommand { get; private set; }
        public DelegateCommand ToggleTitlesCommand { get; private set; }

        /// <summary>
        /// The leading space is part of the displayed text. The text follows the current user
        /// model's ShowGraphTitles setting.
        /// </summary>
        public string ToggleTitlesString
        {
            get
            {
                return GraphManager.CurrentUserModel.ShowGraphTitles ? " Hide Titles" : " Show Titles";
            }
        }
        #endregion

        #region Model Vars

        public string GraphTemplateName
        {
            get { return _graphTemplateName; }
            set
            {
                _graphTemplateName = value;
                OnPropertyChanged(nameof(GraphTemplateName));
            }
        }

        public bool GraphModelApplied
        {
            get { return _graphModelApplied; }
            set
            {
                _graphModelApplied = value;

                OnPropertyChanged(nameof(GraphModelApplied));
            }
        }

        public string GraphTemplateAccessString
        {
            get { return _graphTemplateAccessString; }
            set
            {
                _graphTemplateAccessString = value;
                OnPropertyChanged(nameof(GraphTemplateAccessString));
            }
        }

        public DelegateCommand SaveGraphTemplateCommand { get; private set; }
        public DelegateCommand ApplyGraphTemplateCommand { get; private set; }
        public DelegateCommand ManageModelsCommand  { get; private set; }
        public DelegateCommand RemoveGraphTemplateCommand { get; private set; }
        public DelegateCommand OpenGraphProductsDialogCommand { get; private set; }       

        #endregion Model Vars

        public bool IsSEDMOptionVisible
        {
            get
            {
                return false;
            }
        }

        public bool IsLinTimOptionVisible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Starts false. Until it is set to true, SelectedProductIsGraphProduct uses only the type
        /// check and ignores the displayed qualifier.
        /// </summary>
        public bool AppStatusBarVMInitialized { get; set; } = false;

        /// <summary>
        /// Toggles the selected product's membership in the active graph through the shared
        /// SelectProductViewModel. It then commits with Save and, only when Save succeeds, marks
        /// the graph dirty, rebuilds and refreshes the ribbon. The busy cursor is reset in the
        /// finally block on every path, including the early return for a null product, and
        /// exceptions are logged rather than rethrown.
        /// </summary>
        private void AddRemoveGraphProduct()
        {
            //assume that this cannot be executed unless CanAddRemoveGraphProduct() executes successfully
            if (!CanAddRemoveGraphProduct()) { return; }

            if (GraphManager.ActiveGraph == null) { return; }

            try
            {
                MouseManager.SetCursor(true);
                // The shared SelectProductViewModel is initialized before RemoveGraphProduct,
                // AddProduct and Save act on it.
                SelectProductViewModel.Instance.Initialize();

                ForecastProductViewModel prodToAdd = SelectedProduct;

                if (prodToAdd == null) { return; }

                // check if it is being checked/unchecked from the top level hierarchy view control
                if (AppStatusBarViewModel.AppStatusBarViewModelInstance != null &&
                    AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier != null &&
                    !AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier.IsPrimary)
                {
                    // This flag is set to true when a graph product with the same unique key is
                    // found and removed. When it stays false, the product is added instead.
                    bool unmatched = false;
                    // Products are matched by unique key rather than by reference, because in
                    // qualifier view the selection may be a different instance from the graph's
                    // own product. Only the first match is removed.
                    foreach (GraphProductViewModel graphProduct in GraphManager.ActiveGraph.Products)
                    {
                        if (GraphUtil.GetUniqueProductKey(graphProduct) == GraphUtil.GetUniqueProductKey(prodToAdd))
                        {
                            // remove graph product if exists in graph
                            unmatched = true;
                            SelectProductViewModel.Instance.RemoveGraphProduct(graphProduct);
                            break;
                        }
                    }
                    if (!unmatched)
                    {
                        // Graphs hold at most six products. With five, the add goes ahead and the
                        // graph reaches six; with six, nothing is added and Save still runs.
                        if (GraphManager.ActiveGraph.Products.Count < 6)
                        {
                            // add if it doesn't exist in the graph
                            if (SelectProductViewModel.Instance.AddProduct(ref prodToAdd))
                            {
                                GraphManager.ActiveGraph.WatermarkText = string.Empty;
                            }
                        }
                    }
                }
                else
                {
                    // In this branch SelectedProductIsGraphProduct reduces to the type check, so a
                    // true result means the cast to GraphProductViewModel succeeds.
                    if (SelectedProductIsGraphProduct)
                    {
                        SelectProductViewModel.Instance.RemoveGraphProduct(prodToAdd as GraphProductViewModel);
                    }
                    else if (GraphManager.ActiveGraph.Products.Count < 6)
                    {
                        if (SelectProductViewModel.Instance.AddProduct(ref prodToAdd))
                        {
                            GraphManager.ActiveGraph.WatermarkText = string.Empty;
                        }
                    }
                }

                // Save's result gates all refresh work. When it returns false, nothing is marked
                // dirty and the ribbon states are not re-raised.
                if (SelectProductViewModel.Instance.Save())
                {
                    GraphManager.IsDirty = true;
                    GraphManager.ActiveGraph.MakeDirty();
                    // Every graph, not only the active one, is asked to rebuild if it is dirty.
                    foreach (GraphViewModel aGraph in GraphManager.Graphs)
                    {
                        aGraph.RebuildIfDirty(true, false);
                    }
                    // When the displayed qualifier's type is Primary, the qualifier is redrawn on
                    // the active graph and the ribbon's product list is refreshed for the
                    // selection.
                    if (AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier != null &&
                        AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier.QualifierType == CorpQualifierTypeEnum.Primary)
                    {
                        GraphManager.DrawDisplayQualifier(AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier, GraphManager.ActiveGraph);
                        UpdateRibbonProductsList(SelectedProduct, !AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier.IsPrimary, false);
                    }
                    OnGraphSelected();
                    UpdateGraphProductStates();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GraphLogError(ex, true);
            }
            finally
            {
                MouseManager.SetCursor(false);
            }
        }

        /// <summary>
        /// Returns false when the forecast is read-only or there is no product or graph. Removal is
        /// always allowed for a product already on the graph; adding is allowed only while the
        /// graph has fewer than six products. For example, a graph with six products and a
        /// selection that is not on it returns false.
        /// </summary>
        private bool CanAddRemoveGraphProduct()
        {
            if (ForecastIsReadOnly)
            {
                return false;
            }
            if (SelectedProduct == null)
            {
                return false;
            }
            if (SelectedGraph == null)
            {
                return false;
            }
            // in the qualifier view, forecast is removed when visible
            if (SelectedProductIsGraphProduct)
            {
                return true;
            }
            if (!SelectedProductIsGraphProduct && SelectedGraph.Products.Count < 6)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Executes code to update unit strings of on screen controls
        /// </summary>
        public void UpdateUnitString()
        {
            // Uses GraphManager's unit string for the selection and the active graph.
            UnitString = GraphManager.GetUnitString(SelectedProduct, GraphManager.ActiveGraph);
        }

        /// <summary>
        /// Starts from the product's base numerator and denominator units. When the case has
        /// convention units for the product, these override the starting IDs: ratio products take
        /// NUnitId and DUnitId, other products take the base unit IDs. A graph product on an active
        /// graph gets units scaled by its UnitScaleCount; otherwise the plain unit name is
        /// returned. With no product, the result is an empty string.
        /// </summary>
        private string GetUnitString()
        {
            if (SelectedProduct == null)
            {
                return string.Empty;
            }
            int nScaleUnitId = SelectedProduct.BaseUnitN, dScaleUnitId = SelectedProduct.BaseUnitD;

            if (GraphManager.CurrentCaseData.GetConventionUnitStruc(SelectedProduct.ProductId,
                out PhdSql.Tables.Corp.CorpConventionUnitStruc convUnits))
            {
                // In Forecast units for phase products map differently
                if (SelectedProduct.ProductType == Product_TypesEnum.Ratio)
                {
                    nScaleUnitId = convUnits.NUnitId;
                    dScaleUnitId = convUnits.DUnitId;
                }
                else
                {
                    nScaleUnitId = convUnits.NBaseUnitId;
                    dScaleUnitId = convUnits.DBaseUnitId;
                }
            }

            if (GraphManager.ActiveGraph != null)
            {
                if (SelectedProduct is GraphProductViewModel)
                {
                    GraphProductViewModel graphProd = SelectedProduct as GraphProductViewModel;
                    return UnitsCls.GetScaledUnits(graphProd, nScaleUnitId, dScaleUnitId, graphProd.UnitScaleCount);
                }
            }

            return UnitsCls.GetUnitName(nScaleUnitId, dScaleUnitId);
        }

        private void ToggleWalkMode()
        {
            // Does nothing when the selection is not on the graph. Otherwise walk mode switches to
            // forecast mode, and any other mode switches to walk.
            if (!WalkToggleEnabled) return;
            SetGraphMode(InWalkMode ? GraphModeEnum.Forecast : GraphModeEnum.Walk);
        }

        /// <summary>
        /// The old mode is captured before the assignment overwrites it. GraphManager is told only
        /// on a real change, and only after the setter has refreshed properties and possibly
        /// redrawn projections.
        /// </summary>
        public void SetGraphMode(GraphModeEnum mode)
        {
            var modeChanging = GraphMode != mode;
            var lastMode = GraphMode;
            GraphMode = mode;
            if (modeChanging)
            {
                GraphManager.ChangeGraphMode(mode, lastMode);
            }
        }

        /// <summary>
        /// Call this after the selected product or graph changes. It re-queries command CanExecute
        /// states, re-raises every selection-dependent property, and then runs the other updaters,
        /// including the unit string and the mode and template states.
        /// </summary>
        private void UpdateGraphProductStates()
        {
            AddRemoveGraphProductCommand.RaiseCanExecuteChanged();
            AddNewNoteCommand.RaiseCanExecuteChanged();
            ToggleZoomModeCommand.RaiseCanExecuteChanged();
            PrintGraphCommand.RaiseCanExecuteChanged();
            AutofitCommand.RaiseCanExecuteChanged();
            MultiPointAutofitCommand.RaiseCanExecuteChanged();
            OnPropertyChanged("ForecastIsReadOnly");
            OnPropertyChanged(nameof(SelectedProductIsGraphProduct));
            OnPropertyChanged(nameof(AddRemoveGraphProductLabel));
            OnPropertyChanged(nameof(AddRemoveGraphProductDescription));
            OnPropertyChanged("AddRemoveGraphProductIsEnabled");
            OnPropertyChanged(nameof(AddRemoveGraphProductIsVisible));
            OnPropertyChanged(nameof(IsAddRemoveProductEnabled));
            OnPropertyChanged(nameof(WalkToggleEnabled));
            OnPropertyChanged(nameof(AutoFitIsEnabled));
            OnPropertyChanged(nameof(MultiPointModeIsEnabled));
            OnPropertyChanged(nameof(InZoomMode));

            UpdateGraphTitlesStates();
            UpdateReferenceLineStates();
            UpdateUnitString();
            UpdateGraphModeStates();
            UpdateGraphTemplateStates();
        }

        public void UpdateReferenceLineStates()
        {
            OnPropertyChanged(nameof(GraphHasReferenceLines));
        }

        public void UpdateGraphTitlesStates()
        {
            OnPropertyChanged(nameof(ToggleTitlesString));
            EditTitlesCommand.RaiseCanExecuteChanged();
            ToggleTitlesCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Re-raises the properties that depend on GraphMode, then rebuilds labels and precedence
        /// through UpdateDynamicLabels. It also re-queries autofit commands and hides the
        /// add-segment button in walk mode.
        /// </summary>
        private void UpdateGraphModeStates()
        {
            OnPropertyChanged("InWalkMode");
            OnPropertyChanged("AutoFitGroupIsVisible");
            OnPropertyChanged("MouseMoveGroupIsVisible");
            OnPropertyChanged("VolumeGroupIsVisible");
            OnPropertyChanged("VolumesCaption");
            OnPropertyChanged("CumDateLabel");
            OnPropertyChanged("ForecastHeaderString");
            OnPropertyChanged(nameof(AutoFitIsEnabled));
            OnPropertyChanged(nameof(MultiPointModeIsEnabled));
            OnPropertyChanged("CanEditSegments");
            OnPropertyChanged("CanDeleteSegment");
            OnPropertyChanged("CanAddSegment");
            OnPropertyChanged("SegmentTypeIsEnabled");
            OnPropertyChanged("SegmentComboIsEnabled");

            UpdateDynamicLabels();
            AutofitCommand.RaiseCanExecuteChanged();
            MultiPointAutofitCommand.RaiseCanExecuteChanged();
            AddSegmentButtonIsVisible = !InWalkMode;

            // The decline list refresh runs only for the default editor type, and the conditional
            // access skips it when the editor is null or of another type.
            if (SelectedSegmentEditorType == ProjectionSegmentEditorType.Default)
            {
                (SelectedSegmentEditor as SegmentEditorViewModel)?.UpdateDeclineListVisibility();
            }
        }

        private void UpdateGraphTemplateStates()
        {
            // The template name falls back to the graph's Label when no template name is stored.
            // When no model is applied, the text shows that none is applied, with the Public
            // access string. The three template commands are then re-queried.
            GraphModelApplied = GraphModelIsApplied();

            if (GraphModelApplied)
            {
                GraphTemplateName = String.IsNullOrEmpty(SelectedGraph.GraphTemplateName) ? SelectedGraph.Label : SelectedGraph.GraphTemplateName;
                GraphTemplateAccessString = GraphTemplateManager.ConvertProtectionLevelToString(SelectedGraph.GraphTemplateProtectionLevel);
            }
            else
            {
                GraphTemplateName = UIResources.GraphTemplateNoneApplied;
                GraphTemplateAccessString = GraphTemplateManager.ConvertProtectionLevelToString(ProtectionLevels.Public);
            }
            SaveGraphTemplateCommand.RaiseCanExecuteChanged();
            ApplyGraphTemplateCommand.RaiseCanExecuteChanged();
            RemoveGraphTemplateCommand.RaiseCanExecuteChanged();
        }

        private bool GraphModelIsApplied()
        {
            // Returns false for read-only forecasts and spaghetti plots even when the graph itself
            // reports that a model is applied.
            return (SelectedGraph != null && !ForecastIsReadOnly
                && (SelectedGraph.GraphStyle != GraphStyleEnum.spaghettiPlot)
                && SelectedGraph.IsModelApplied);
        }

        // controls if the 'Apply Model' button is enabled or not
        private bool GraphTemplateNotApplied()
        {
            if( ForecastIsReadOnly )
            {
                return false;
            }
            else if(SelectedGraph != null)
            {
                if(SelectedGraph.GraphStyle == GraphStyleEnum.spaghettiPlot)
                {
                    return false;
                }
                else
                {
                    return !SelectedGraph.IsModelApplied;
                }
            }
            return false;
        }

        private void SaveGraphTemplate()
        {
            if (SelectedGraph == null)
            {
                return;
            }
            // Does nothing without a selected graph; otherwise opens the save-as dialog for that
            // graph.
            GraphManager.OpenGraphTemplateSaveAsDialog(SelectedGraph);
        }

        private void ApplyGraphTemplate()
        {
            if (SelectedGraph == null)
                return;

            // Applying a model requires a clean case. If the user declines to save, nothing opens.
            // If they accept, the case is saved and the dialog is queued on the dispatcher.
            if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            {
                if (DialogService.Instance.ShowMessage(
                    "The current case needs to be saved before applying a Model. Save the case before continuing?",
                    "Save Case?",
                    true, null, null, PrivaraMessageBoxModes.Question, null))
                {
                    CurrentCaseCl.Instance.Save(forceSave: false, reopen: false);
                    // use dispatcher.begininvoke to open dialog after the current case dialogs are completely closed
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GraphManager.OpenGraphTemplateApplyDialog();
                    }));
                }
            }
            else
            {
                GraphManager.OpenGraphTemplateApplyDialog();
            }
        }

        private void ManageModelsExecute()
        {
            if (SelectedGraph == null)
                return;

            // Follows the same save-first flow as ApplyGraphTemplate, but opens the manage-models
            // dialog.
            if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            {
                if (DialogService.Instance.ShowMessage(
                    "The current case needs to be saved before applying a Model. Save the case before continuing?",
                    "Save Case?",
                    true, null, null, PrivaraMessageBoxModes.Question, null))
                {
                    CurrentCaseCl.Instance.Save(forceSave: false, reopen: false);

                    // use dispatcher.begininvoke to open dialog after the current case dialogs are completely closed
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GraphManager.OpenManageModelsDialog();
                    }));
                }
            }
            else
            {
                GraphManager.OpenManageModelsDialog();
            }
        }

        private bool CanRemoveGraphTemplate()
        {
            // Removal is considered only while a model counts as applied. Permission is decided by
            // GraphTemplateManager from the template's protection level, the template's user id
            // and the graph definition's user id.
            if (GraphModelIsApplied() && SelectedGraph != null)
            {
                return GraphTemplateManager.CanRemoveTemplateFromGraph(SelectedGraph.GraphTemplateProtectionLevel,
                    SelectedGraph.GraphTemplateUserId, SelectedGraph.GraphData.GraphDefinitionData.UserId);
            }
            else
            {
                return false;
            }
        }

        private void RemoveGraphTemplate()
        {
            if (SelectedGraph == null)
                return;

            // After the template is removed, the applied flag and name are reset. A graph left
            // with no products gets a two-line watermark, any other graph has its watermark
            // cleared, and UpdateWatermark then displays the result.
            GraphTemplateManager.RemoveTemplate(SelectedGraph);
            GraphModelApplied = false;
            GraphTemplateName = @"";
            if (!SelectedGraph.Products.Any())
            {
                SelectedGraph.WatermarkText = @"Model applied contains" + Environment.NewLine + "no valid products";
            }
            else
            {
                SelectedGraph.WatermarkText = string.Empty;
            }
            SelectedGraph.UpdateWatermark();
        }

        private void UpdateDynamicLabels()
        {
            // The label is rebuilt from the resource on every call, so the report date suffix
            // added in forecast mode is not appended twice.
            CumDateLabel = Properties.Resources.ForecastCUM;

            if (CurrentCaseCl.Instance != null)
            {
                // An invalid walk date is replaced with the case's report date. UpdatingWalkDate
                // is raised around that assignment so WalkDate change handlers can tell a
                // programmatic reset from a user edit, and it is cleared on every call even when
                // the date was already valid. WalkDateEnabled changes only in this branch.
                if (!GraphUtil.DateIsValid(WalkDate))
                {
                    UpdatingWalkDate = true;

                    WalkDate = CurrentCaseCl.Instance.RptDate;
                    WalkDateEnabled = (InWalkMode);
                }
                UpdatingWalkDate = false;

                if (GraphMode == GraphModeEnum.Forecast)
                {
                    CumDateLabel += string.Format(" ({0})", CurrentCaseCl.Instance.ReportDate);
                }

                // Syncs the combo from the case flag. Because of the setter's equality guard, this
                // leads to no CaseEco update when nothing has changed.
                PrecedenceComboSelectedIndex = (CurrentCaseCl.Instance.ProjectionHasPrecedence) ? 1 : 0;
            }
            else
            {
                // Without a current case, the backing field is written directly because the setter
                // writes to CurrentCaseCl.Instance, which is null here. The index defaults to 1,
                // projection, and both dependent notifications are raised by hand.
                _precedenceComboSelectedIndex = 1;
                OnPropertyChanged(nameof(PrecedenceComboSelectedIndex));
                OnPropertyChanged(nameof(VolumesCaption));
            }
            // Volume values are shown as not applicable when the selected graph product is a
            // non-base product or not a volume stream.
            if (SelectedGraph != null && SelectedProductIsGraphProduct)
            {
                GraphProductViewModel forecastProd = SelectedProduct as GraphProductViewModel;
                if (forecastProd == null || forecastProd.IsNonBaseProduct || !GraphUtil.IsVolumeStream(forecastProd.ProductType, forecastProd.StreamId, forecastProd.StreamCategoryId))
                {
                    ClearVolumeLabels();
                }
            }
        }

        public void ClearVolumeLabels()
        {
            // PadLeft(13) right-aligns each value to width 13. For example, a three-character
            // string gets ten leading spaces, and a string of 13 or more characters is left
            // unchanged.
            CumDateValueString = Properties.Resources.NotApplicableString.PadLeft(13);
            RemValueString = Properties.Resources.NotApplicableString.PadLeft(13);
            EurValueString = Properties.Resources.NotApplicableString.PadLeft(13);
        }
    }
}
