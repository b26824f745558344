/*
 * Backs a shared reference-line settings tab: one lazily created instance holds the user's slope,
 * shade and indicator choices for the active graph until they are saved or cancelled. Initialize
 * reads the active graph's current state and caches what CancelChanges restores. Slope check boxes
 * write straight into the active graph's check state. Shade flags and the indicator source stay
 * local until save. SaveChanges validates the slope combination, writes every setting back to the
 * graph, persists it, empties any reference-line data marked for clearing, and reports whether the
 * graph must be rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Graphics.Projections;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics {
  public class ReferenceLineViewModel : NotifiableDataViewModel, IGraphPropertyViewModel {
    #region Public Enums
    /// <summary>
    /// The numeric values are stored as an int in the graph's check state and cast back in
    /// Initialize. They differ from the positions in IndicatorSourceList.
    /// </summary>
    public enum IndicatorSourceEnum {
      None = -1,
      DeltaDays = 0,
      MBT = 1
    }
    #endregion

    #region Private
    /// <summary>
    /// Lock object for the double-checked creation in Instance. It guards nothing else.
    /// </summary>
    private static readonly object StopLock = new object();
    /// <summary>
    /// Volatile so the first null check in Instance, made outside the lock, sees a fully
    /// constructed instance.
    /// </summary>
    private static volatile ReferenceLineViewModel _vm;

    /// <summary>
    /// Live indicator choice. SelectedIndicatorIndex writes this field directly so the two setters
    /// do not call each other.
    /// </summary>
    private IndicatorSourceEnum _indicatorSource;
    /// <summary>
    /// The _cached fields are snapshots taken at the end of Initialize. CancelChanges writes them
    /// back.
    /// </summary>
    private IndicatorSourceEnum _cachedIndicatorSource;
    private bool _cachedQuarterSlopeIsChecked;
    private bool _cachedGraphHalfSlopeIsChecked;
    private bool _cachedGraphUnitSlopeIsChecked;
    /// <summary>
    /// The Clear*Enabled fields record whether a stored line has data to clear. They are set false
    /// once a clear is requested.
    /// </summary>
    private bool _quarterClearEnabled;
    private bool _halfClearEnabled;
    private bool _unitClearEnabled;
    /// <summary>
    /// Shade choices are held here rather than on the graph. SaveShadeCheckStatesToActiveGraph
    /// copies them across on save.
    /// </summary>
    private bool _activeGraphQuarterShadeIsChecked;
    private bool _activeGraphHalfShadeIsChecked;
    private bool _activeGraphUnitShadeIsChecked;
    /// <summary>
    /// Position in IndicatorSourceList, which is ordered None, MBT, Delta Time. The start value 2
    /// matches the DeltaDays default of _indicatorSource.
    /// </summary>
    private int _selectedIndicatorIndex = 2;
    #endregion

    #region Constructors
    /// <summary>
    /// Protected, so callers reach the shared object through Instance.
    /// </summary>
    protected ReferenceLineViewModel() {
      ClearReferenceLineCommand = new DelegateCommand<string>(ClearReferenceLine);
      LineBrush = new SolidColorBrush(Color.FromArgb(255, 128, 0, 128));
      IndicatorLineBrush = new SolidColorBrush(Color.FromArgb(255, 211, 167, 211));
      IndicatorFillBrush = new SolidColorBrush(Color.FromArgb(24, 128, 0, 128));
      LineStyle = 0;
      // List order must match the index mapping in IndicatorSource and SelectedIndicatorIndex: 0
      // is None, 1 is MBT, 2 is Delta Time.
      IndicatorSourceList = new List<string>() { "None", "Use MBT Values", "Use Delta Time Values" };
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Call before showing the tab. It resets pending clears and loads the active graph's state.
    /// With no active graph, only the flags are reset and the current values are cached.
    /// </summary>
    public void Initialize() {
      ClearQuarterSlopeData = false;
      ClearHalfSlopeData = false;
      ClearUnitSlopeData = false;
      if(GraphManager.ActiveGraph != null) {
        // Assigning through the property also resyncs SelectedIndicatorIndex. For example, a
        // stored 1 gives MBT and index 1.
        IndicatorSource = (IndicatorSourceEnum)GraphManager.ActiveGraph.ReferenceLineCheckState.IndicatorSource;
        // Lines are looked up for the graph's current x-axis style. A null result leaves the
        // matching Clear*Enabled flag unchanged.
        ReferenceLine quarterLine = GraphManager.GetReferenceLine(GraphManager.ActiveGraph.GraphData.RtAxisStyle, ReferenceLineType.Quarter);
        if(quarterLine != null) {
          QuarterClearEnabled = quarterLine.HasData;
        }
        ReferenceLine halfLine = GraphManager.GetReferenceLine(GraphManager.ActiveGraph.GraphData.RtAxisStyle, ReferenceLineType.Half);
        if(halfLine != null) {
          HalfClearEnabled = halfLine.HasData;
        }
        ReferenceLine unitLine = GraphManager.GetReferenceLine(GraphManager.ActiveGraph.GraphData.RtAxisStyle, ReferenceLineType.Unit);
        if(unitLine != null) {
          UnitClearEnabled = unitLine.HasData;
        }
        ActiveGraphQuarterShadeIsChecked = GraphManager.ActiveGraph.ReferenceLineCheckState.QuarterSlopeShadeIsChecked;
        ActiveGraphHalfShadeIsChecked = GraphManager.ActiveGraph.ReferenceLineCheckState.HalfSlopeShadeIsChecked;
        ActiveGraphUnitShadeIsChecked = GraphManager.ActiveGraph.ReferenceLineCheckState.UnitSlopeShadeIsChecked;
      }
      Initialized = true;
      // Caching happens after the load, so Cancel returns to the values the tab opened with.
      _cachedIndicatorSource = IndicatorSource;
      _cachedQuarterSlopeIsChecked = ActiveGraphQuarterSlopeIsChecked;
      _cachedGraphHalfSlopeIsChecked = ActiveGraphHalfSlopeIsChecked;
      _cachedGraphUnitSlopeIsChecked = ActiveGraphUnitSlopeIsChecked;
      // The slope, support and help properties read the graph directly and have no backing field.
      // Raising these events is what refreshes their bindings after a graph change.
      OnPropertyChanged("ActiveGraphQuarterSlopeIsChecked");
      OnPropertyChanged("ActiveGraphHalfSlopeIsChecked");
      OnPropertyChanged("ActiveGraphUnitSlopeIsChecked");
      OnPropertyChanged("ActiveGraphSupportsReferenceLines");
      OnPropertyChanged("HowToAddReferenceLinesString");
      OnPropertyChanged("SelectedIndicatorIndex");
    }

    public bool CanSaveChanges() {
      return true;
    }

    /// <summary>
    /// Every save helper runs even if an earlier one reports failure. SaveFailed then outranks
    /// RebuildGraph, which outranks SaveSuccessful.
    /// </summary>
    public GraphPropertyViewModelSaveFlag SaveChanges() {
      // An invalid slope combination stops the save before anything is written.
      if(!ValidateActiveReferences()) {
        return GraphPropertyViewModelSaveFlag.SaveFailed;
      }
      ForecastEditorViewModel.Instance.UpdateReferenceLineStates();
      GraphPropertyViewModelSaveFlag result = GraphPropertyViewModelSaveFlag.SaveSuccessful;
      GraphPropertyViewModelSaveFlag checkStatesResult = SaveRefLineCheckStatesToActiveGraph();
      GraphPropertyViewModelSaveFlag shadeResult = SaveShadeCheckStatesToActiveGraph();
      GraphPropertyViewModelSaveFlag indicatorResult = SaveIndicatorSourceToActiveGraph();
      // The DAL save receives this object's values, including the shade flags and indicator
      // source.
      GraphPropertyViewModelSaveFlag dalResult = SaveRefLineChangesToDAL();
      // Clearing runs last, after the check states are persisted.
      GraphPropertyViewModelSaveFlag clearResult = ClearRefLineData();
      if(checkStatesResult == GraphPropertyViewModelSaveFlag.SaveFailed || dalResult == GraphPropertyViewModelSaveFlag.SaveFailed ||
         shadeResult == GraphPropertyViewModelSaveFlag.SaveFailed || indicatorResult == GraphPropertyViewModelSaveFlag.SaveFailed ||
         clearResult == GraphPropertyViewModelSaveFlag.SaveFailed) {
        return GraphPropertyViewModelSaveFlag.SaveFailed;
      }
      if(checkStatesResult == GraphPropertyViewModelSaveFlag.RebuildGraph || dalResult == GraphPropertyViewModelSaveFlag.RebuildGraph ||
         shadeResult == GraphPropertyViewModelSaveFlag.RebuildGraph || indicatorResult == GraphPropertyViewModelSaveFlag.RebuildGraph ||
         clearResult == GraphPropertyViewModelSaveFlag.RebuildGraph) {
        result = GraphPropertyViewModelSaveFlag.RebuildGraph;
      }
      return result;
    }

    /// <summary>
    /// Restores only the indicator and the three slope checks. Shade flags and pending clear
    /// requests are left as they are until the next Initialize.
    /// </summary>
    public void CancelChanges() {
      if(Initialized) {
        IndicatorSource = _cachedIndicatorSource;
        if(GraphManager.ActiveGraph != null) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.QuarterSlopeIsChecked = _cachedQuarterSlopeIsChecked;
          GraphManager.ActiveGraph.ReferenceLineCheckState.HalfSlopeIsChecked = _cachedGraphHalfSlopeIsChecked;
          GraphManager.ActiveGraph.ReferenceLineCheckState.UnitSlopeIsChecked = _cachedGraphUnitSlopeIsChecked;
        }
        OnPropertyChanged("ActiveGraphQuarterSlopeIsChecked");
        OnPropertyChanged("ActiveGraphHalfSlopeIsChecked");
        OnPropertyChanged("ActiveGraphUnitSlopeIsChecked");
      }
    }

    /// <summary>
    /// A new style always replaces the old one. The brush is replaced only when the current brush
    /// is a SolidColorBrush of a different colour; any other brush type is kept.
    /// </summary>
    public void SetLineAttributes(Color color, int lineStyle) {
      if(LineStyle != lineStyle) {
        LineStyle = lineStyle;
        OnPropertyChanged("LineStyle");
      }
      if(LineBrush is SolidColorBrush && ((SolidColorBrush)LineBrush).Color != color) {
        LineBrush = new SolidColorBrush(color);
        OnPropertyChanged("LineBrush");
      }
    }

    /// <summary>
    /// This tab never reports an error; the slope check is done in SaveChanges instead.
    /// </summary>
    public bool TabHasError(out string error) {
      error = string.Empty;
      return false;
    }

    public void ReloadProductList() {
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Double-checked locking: the lock is taken only while no instance exists, and the null check
    /// is repeated inside it so only one instance is created.
    /// </summary>
    public static ReferenceLineViewModel Instance {
      get {
        if(_vm == null) {
          lock(StopLock) {
            if(_vm == null) {
              _vm = new ReferenceLineViewModel();
            }
          }
        }
        return _vm;
      }
    }

    public bool Initialized { get; private set; }

    public Brush LineBrush { get; private set; }

    public Brush IndicatorLineBrush { get; }

    public Brush IndicatorFillBrush { get; }

    public int LineStyle { get; private set; }

    public IndicatorSourceEnum IndicatorSource {
      get { return _indicatorSource; }
      // SelectedIndicatorIndex is recomputed and notified even when the value is unchanged. Any
      // value other than DeltaDays or MBT, such as None, maps to index 0.
      set {
        if(_indicatorSource != value) {
          _indicatorSource = value;
          OnPropertyChanged("IndicatorSource");
        }
        switch(_indicatorSource) {
          case IndicatorSourceEnum.DeltaDays:
            _selectedIndicatorIndex = 2;
            break;
          case IndicatorSourceEnum.MBT:
            _selectedIndicatorIndex = 1;
            break;
          default:
            _selectedIndicatorIndex = 0;
            break;
        }
        OnPropertyChanged("SelectedIndicatorIndex");
      }
    }

    public int SelectedIndicatorIndex {
      get { return _selectedIndicatorIndex; }
      // Writes _indicatorSource directly rather than through IndicatorSource, so the two setters
      // do not call back into each other. Any index other than 1 or 2, for example -1 from an
      // empty selection, becomes None.
      set {
        if(_selectedIndicatorIndex == value) {
          return;
        }
        _selectedIndicatorIndex = value;
        OnPropertyChanged("SelectedIndicatorIndex");
        switch(_selectedIndicatorIndex) {
          case 1:
            _indicatorSource = IndicatorSourceEnum.MBT;
            break;
          case 2:
            _indicatorSource = IndicatorSourceEnum.DeltaDays;
            break;
          default:
            _indicatorSource = IndicatorSourceEnum.None;
            break;
        }
        OnPropertyChanged("IndicatorSource");
      }
    }

    public List<string> IndicatorSourceList { get; }

    /// <summary>
    /// Reads and writes the active graph's state directly, so a change is visible on the graph
    /// before SaveChanges. Without an active graph it reads false and the write is dropped.
    /// </summary>
    public bool ActiveGraphQuarterSlopeIsChecked {
      get { return GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.ReferenceLineCheckState.QuarterSlopeIsChecked; }
      set {
        if(GraphManager.ActiveGraph != null) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.QuarterSlopeIsChecked = value;
        }
        // If the new combination breaks ValidateActiveReferences, the setter calls itself with
        // false. That second pass validates, because quarter is then unchecked.
        if(!ValidateActiveReferences()) {
          ActiveGraphQuarterSlopeIsChecked = false;
        }
        // Checking a line again cancels any clear requested for it.
        if(value) {
          ClearQuarterSlopeData = false;
        }
        OnPropertyChanged("ActiveGraphQuarterSlopeIsChecked");
      }
    }

    public bool ActiveGraphHalfSlopeIsChecked {
      get { return GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.ReferenceLineCheckState.HalfSlopeIsChecked; }
      set {
        if(GraphManager.ActiveGraph != null) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.HalfSlopeIsChecked = value;
        }
        if(!ValidateActiveReferences()) {
          ActiveGraphHalfSlopeIsChecked = true;
        }
        if(value) {
          ClearHalfSlopeData = false;
        }
        OnPropertyChanged("ActiveGraphHalfSlopeIsChecked");
      }
    }

    /// <summary>
    /// When validation fails the unit check is turned back off through a recursive call, as for the
    /// quarter line.
    /// </summary>
    public bool ActiveGraphUnitSlopeIsChecked {
      get { return GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.ReferenceLineCheckState.UnitSlopeIsChecked; }
      set {
        if(GraphManager.ActiveGraph != null) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.UnitSlopeIsChecked = value;
        }
        if(!ValidateActiveReferences()) {
          ActiveGraphUnitSlopeIsChecked = false;
        }
        if(value) {
          ClearUnitSlopeData = false;
        }
        OnPropertyChanged("ActiveGraphUnitSlopeIsChecked");
      }
    }

    /// <summary>
    /// Shade flags are kept only in this object until SaveShadeCheckStatesToActiveGraph writes them
    /// to the graph.
    /// </summary>
    public bool ActiveGraphQuarterShadeIsChecked {
      get { return _activeGraphQuarterShadeIsChecked; }
      set {
        _activeGraphQuarterShadeIsChecked = value;
        OnPropertyChanged("ActiveGraphQuarterShadeIsChecked");
      }
    }

    public bool ActiveGraphHalfShadeIsChecked {
      get { return _activeGraphHalfShadeIsChecked; }
      set {
        _activeGraphHalfShadeIsChecked = value;
        OnPropertyChanged("ActiveGraphHalfShadeIsChecked");
      }
    }

    public bool ActiveGraphUnitShadeIsChecked {
      get { return _activeGraphUnitShadeIsChecked; }
      set {
        _activeGraphUnitShadeIsChecked = value;
        OnPropertyChanged("ActiveGraphUnitShadeIsChecked");
      }
    }

    public bool ActiveGraphSupportsReferenceLines {
      get { return GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.ReferenceLineCheckState.SupportsReferenceLines; }
    }

    public bool FlowRegimeSectionIsVisible {
      get { return GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.CanDrawReferenceLineIndicators; }
    }

    /// <summary>
    /// Returns null when reference lines are supported. Otherwise it returns a heading plus one
    /// bullet line per unmet requirement. Example: a linear X axis with the Delta Time style yields
    /// only the log-scale bullet. With no active graph neither bullet is added, so the result is
    /// null.
    /// </summary>
    public string HowToAddReferenceLinesString {
      get {
        if(ActiveGraphSupportsReferenceLines) {
          return null;
        }
        string requirements = null;
        if(GraphManager.ActiveGraph != null) {
          if(!GraphManager.ActiveGraph.IsXAxisLog() || !GraphManager.ActiveGraph.IsYAxisLog()) {
            requirements = requirements + System.Environment.NewLine + " •  X and Y axes must be set to Log scale.";
          }
        }
        if(GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.GraphData.RtAxisStyle != RTXAxisStyleEnum.DaysOfs &&
           GraphManager.ActiveGraph.GraphData.RtAxisStyle != RTXAxisStyleEnum.MatBalTime) {
          requirements = requirements + System.Environment.NewLine + " •  X axis must be Delta Time or MBT(Mat Bal Time).";
        }
        if(requirements != null) {
          requirements = "To enable Reference Lines, the following must be true:" + requirements;
        }
        return requirements;
      }
      // Any assigned value is discarded.
      set { }
    }

    /// <summary>
    /// The Clear*SlopeData flags are set by ClearReferenceLine and consumed, then reset, by
    /// ClearRefLineData during save.
    /// </summary>
    public bool ClearQuarterSlopeData { get; set; }

    public bool ClearHalfSlopeData { get; set; }

    public bool ClearUnitSlopeData { get; set; }

    public bool QuarterClearEnabled {
      get { return _quarterClearEnabled; }
      set {
        if(_quarterClearEnabled != value) {
          _quarterClearEnabled = value;
          OnPropertyChanged("QuarterClearEnabled");
        }
      }
    }

    public bool HalfClearEnabled {
      get { return _halfClearEnabled; }
      set {
        if(_halfClearEnabled != value) {
          _halfClearEnabled = value;
          OnPropertyChanged("HalfClearEnabled");
        }
      }
    }

    public bool UnitClearEnabled {
      get { return _unitClearEnabled; }
      set {
        if(_unitClearEnabled != value) {
          _unitClearEnabled = value;
          OnPropertyChanged("UnitClearEnabled");
        }
      }
    }

    public ICommand ClearReferenceLineCommand { get; }
    #endregion

    #region Private Methods
    /// <summary>
    /// Does nothing unless a graph is active, reference lines exist, and the x-axis is MBT or Delta
    /// Time. For each requested clear, it finds the line for that axis, resets the request flag,
    /// empties the line's values, saves it, and reports RebuildGraph.
    /// </summary>
    private GraphPropertyViewModelSaveFlag ClearRefLineData() {
      GraphPropertyViewModelSaveFlag result = GraphPropertyViewModelSaveFlag.SaveSuccessful;
      if(GraphManager.GraphReferenceLines.Count == 0 || GraphManager.ActiveGraph == null) {
        return GraphPropertyViewModelSaveFlag.SaveSuccessful;
      }
      RTXAxisStyleEnum xAxisToUse = GraphManager.ActiveGraph.GraphData.RtAxisStyle;
      if(xAxisToUse != RTXAxisStyleEnum.MatBalTime && xAxisToUse != RTXAxisStyleEnum.DaysOfs) {
        return GraphPropertyViewModelSaveFlag.SaveSuccessful;
      }
      ReferenceLine refLine = GraphManager.GraphReferenceLines.FirstOrDefault(r => r.LineType == ReferenceLineType.Quarter && r.XAxisType == xAxisToUse);
      if(ClearQuarterSlopeData) {
        ClearQuarterSlopeData = false;
        // A line that is missing or already empty needs no save. The method returns success at
        // this point.
        if(refLine == null || (refLine.XValues.Count == 0 && refLine.YValues.Count == 0)) {
          return GraphPropertyViewModelSaveFlag.SaveSuccessful;
        }
        ClearXandYValues(refLine);
        GraphManager.SaveReferenceLineDataToDAL(refLine, xAxisToUse, true);
        result = GraphPropertyViewModelSaveFlag.RebuildGraph;
      }
      if(ClearHalfSlopeData) {
        refLine = GraphManager.GraphReferenceLines.FirstOrDefault(r => r.LineType == ReferenceLineType.Half && r.XAxisType == xAxisToUse);
        ClearHalfSlopeData = false;
        if(refLine == null || (refLine.XValues.Count == 0 && refLine.YValues.Count == 0)) {
          return GraphPropertyViewModelSaveFlag.SaveSuccessful;
        }
        ClearXandYValues(refLine);
        GraphManager.SaveReferenceLineDataToDAL(refLine, xAxisToUse, true);
        result = GraphPropertyViewModelSaveFlag.RebuildGraph;
      }
      if(ClearUnitSlopeData) {
        refLine = GraphManager.GraphReferenceLines.FirstOrDefault(r => r.LineType == ReferenceLineType.Unit && r.XAxisType == xAxisToUse);
        ClearUnitSlopeData = false;
        if(refLine == null || (refLine.XValues.Count == 0 && refLine.YValues.Count == 0)) {
          return GraphPropertyViewModelSaveFlag.SaveSuccessful;
        }
        ClearXandYValues(refLine);
        GraphManager.SaveReferenceLineDataToDAL(refLine, xAxisToUse, true);
        result = GraphPropertyViewModelSaveFlag.RebuildGraph;
      }
      return result;
    }

    /// <summary>
    /// Both lists are emptied so X and Y stay paired.
    /// </summary>
    private void ClearXandYValues(ReferenceLine refLine) {
      refLine.XValues.Clear();
      refLine.YValues.Clear();
    }

    /// <summary>
    /// Persists all six check flags and the indicator source in one call. Only when that call
    /// reports RebuildGraph is the graph definition also saved.
    /// </summary>
    private GraphPropertyViewModelSaveFlag SaveRefLineChangesToDAL() {
      GraphPropertyViewModelSaveFlag result = GraphPropertyViewModelSaveFlag.SaveSuccessful;
      if(GraphManager.ActiveGraph == null) {
        return result;
      }
      GraphPropertyViewModelSaveFlag saveResult = GraphManager.ActiveGraph.SaveReferenceLineCheckStatesToDAL(ActiveGraphQuarterSlopeIsChecked, ActiveGraphHalfSlopeIsChecked,
        ActiveGraphUnitSlopeIsChecked, ActiveGraphQuarterShadeIsChecked, ActiveGraphHalfShadeIsChecked, ActiveGraphUnitShadeIsChecked, (int)IndicatorSource);
      if(saveResult == GraphPropertyViewModelSaveFlag.SaveFailed) {
        return GraphPropertyViewModelSaveFlag.SaveFailed;
      }
      if(saveResult == GraphPropertyViewModelSaveFlag.RebuildGraph) {
        result = GraphPropertyViewModelSaveFlag.RebuildGraph;
        GraphManager.ActiveGraph.GraphData.SaveGraphDefinitionData(false);
      }
      return result;
    }

    /// <summary>
    /// Copies each slope flag onto the active graph's check state. Any difference found sets the
    /// result to RebuildGraph.
    /// </summary>
    private GraphPropertyViewModelSaveFlag SaveRefLineCheckStatesToActiveGraph() {
      GraphPropertyViewModelSaveFlag result = GraphPropertyViewModelSaveFlag.SaveSuccessful;
      if(GraphManager.ActiveGraph != null) {
        if(GraphManager.ActiveGraph.ReferenceLineCheckState.QuarterSlopeIsChecked != ActiveGraphQuarterSlopeIsChecked) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.QuarterSlopeIsChecked = ActiveGraphQuarterSlopeIsChecked;
          result = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if(GraphManager.ActiveGraph.ReferenceLineCheckState.HalfSlopeIsChecked != ActiveGraphHalfSlopeIsChecked) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.HalfSlopeIsChecked = ActiveGraphHalfSlopeIsChecked;
          result = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if(GraphManager.ActiveGraph.ReferenceLineCheckState.UnitSlopeIsChecked != ActiveGraphUnitSlopeIsChecked) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.UnitSlopeIsChecked = ActiveGraphUnitSlopeIsChecked;
          result = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
      }
      return result;
    }

    /// <summary>
    /// Copies the local shade flags onto the graph. Any difference means the graph must be redrawn.
    /// </summary>
    private GraphPropertyViewModelSaveFlag SaveShadeCheckStatesToActiveGraph() {
      GraphPropertyViewModelSaveFlag result = GraphPropertyViewModelSaveFlag.SaveSuccessful;
      if(GraphManager.ActiveGraph != null) {
        if(GraphManager.ActiveGraph.ReferenceLineCheckState.QuarterSlopeShadeIsChecked != ActiveGraphQuarterShadeIsChecked) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.QuarterSlopeShadeIsChecked = ActiveGraphQuarterShadeIsChecked;
          result = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if(GraphManager.ActiveGraph.ReferenceLineCheckState.HalfSlopeShadeIsChecked != ActiveGraphHalfShadeIsChecked) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.HalfSlopeShadeIsChecked = ActiveGraphHalfShadeIsChecked;
          result = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if(GraphManager.ActiveGraph.ReferenceLineCheckState.UnitSlopeShadeIsChecked != ActiveGraphUnitShadeIsChecked) {
          GraphManager.ActiveGraph.ReferenceLineCheckState.UnitSlopeShadeIsChecked = ActiveGraphUnitShadeIsChecked;
          result = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
      }
      return result;
    }

    /// <summary>
    /// The enum is stored on the graph as its int value.
    /// </summary>
    private GraphPropertyViewModelSaveFlag SaveIndicatorSourceToActiveGraph() {
      GraphPropertyViewModelSaveFlag result = GraphPropertyViewModelSaveFlag.SaveSuccessful;
      if(GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.ReferenceLineCheckState.IndicatorSource != (int)IndicatorSource) {
        GraphManager.ActiveGraph.ReferenceLineCheckState.IndicatorSource = (int)IndicatorSource;
        result = GraphPropertyViewModelSaveFlag.RebuildGraph;
      }
      return result;
    }

    /// <summary>
    /// The only rejected combination is quarter and unit checked with half unchecked. In that case
    /// an informational message is shown and false is returned.
    /// </summary>
    private bool ValidateActiveReferences() {
      if(ActiveGraphQuarterSlopeIsChecked && !ActiveGraphHalfSlopeIsChecked && ActiveGraphUnitSlopeIsChecked) {
        DialogService.Instance.ShowMessage(UIResources.GraphReferenceLinesContiguousErrorMessage, UIResources.GraphReferenceLines, false, null, null,
          PrivaraMessageBoxModes.Information, null);
        return false;
      }
      return true;
    }

    /// <summary>
    /// The command parameter selects the line. Unknown strings are ignored. Unchecking goes through
    /// the slope setter, which also runs validation.
    /// </summary>
    private void ClearReferenceLine(string lineType) {
      switch(lineType) {
        case "Quarter":
          ClearQuarterSlopeData = true;
          QuarterClearEnabled = false;
          ActiveGraphQuarterSlopeIsChecked = false;
          break;
        case "Half":
          ClearHalfSlopeData = true;
          HalfClearEnabled = false;
          ActiveGraphHalfSlopeIsChecked = false;
          break;
        case "Unit":
          ClearUnitSlopeData = true;
          UnitClearEnabled = false;
          ActiveGraphUnitSlopeIsChecked = false;
          break;
      }
    }
    #endregion
  }
}
