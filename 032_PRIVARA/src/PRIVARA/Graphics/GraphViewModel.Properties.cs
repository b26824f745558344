/*
 * Holds the graph view model's state and lifecycle for one chart, in either interactive (Default)
 * or report output. The constructor wires the model to a FlexChartControl and builds its helper
 * objects in a fixed order: products are loaded first, then start/end rules and X labels, then
 * graph data and chart products. Report graphs then run the batch build, which sets up axes, draws
 * projections, history, non-base products, annotations, ECL lines and reference lines. The
 * interactive path also hooks chart events, which Dispose later unhooks, and it tracks the
 * selected product and segment. Reference-line and context-menu choices depend on the graph style
 * and axis setup.
 */
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.Properties;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.GraphPrint;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Resources.Properties;
using PRIVARA.UiCore;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using BralaNor;

namespace PRIVARA.Graphics
{
	public partial class GraphViewModel : NotifiableDataViewModel
	{
		#region variables

		public List<AnnotationData> AnnotationsList { get; } = new List<AnnotationData>();
		
		/// <summary>
		/// Starts at the widest protection level until something sets it privately.
		/// </summary>
		public PRIVARA.Common.ProtectionLevels GraphTemplateProtectionLevel { get; private set; } = ProtectionLevels.All;

		public AsOfEclLineData AasOfEclLineInfo { get; } = new AsOfEclLineData();
		public bool FastRender { get; } = true;

		public int GraphXUnits { get; set; } = 1;
		public double UnitFactorForProdReserves { get; set; } = 1d;

		public ObservableCollection<PRIVARA.Graphics.IncRecLinkedData> Incrementals { get; set; } = new ObservableCollection<IncRecLinkedData>();
		public ObservableCollection<PRIVARA.Graphics.IncRecLinkedData> Recompletions { get; set; } = new ObservableCollection<IncRecLinkedData>();
		public string WatermarkText { get; set; } = string.Empty;
		/// <summary>
		/// Fully opaque purple brush used for reference lines.
		/// </summary>
		public SolidColorBrush refLineBrush { get; set; } = new SolidColorBrush { Color = new Color { A = 255, R = 128, G = 000, B = 128 } };
		private int _gridFrequency = 1;
		public DateTime MouseDownDminDate { get; set; } = CurrentUser.DefaultDate;
		public DateTime MouseDownSegStart { get; set; } = CurrentUser.DefaultDate;
		/// <summary>
		/// Mouse-down decline and rate values start at -999 rather than zero.
		/// </summary>
		public double MouseDownDi { get; set; } = -999;
		public double MouseDownQi { get; set; } = -999;
		private Visibility _truncateSegmentStartVisibility = System.Windows.Visibility.Collapsed;
		private Visibility _truncateSegmentEndVisibility = System.Windows.Visibility.Collapsed;

		private AddSegmentActionEnum _addSegmentActionEnum1 = AddSegmentActionEnum.Cancel;

		/// <summary>
		/// Removes non-cumulative projection segments for one scenario/qualifier pair, leaving
		/// daily, test, history and incremental/recompletion segments in place.
		/// </summary>
		public void RemoveScenQualSegments(GraphProductViewModel product, int corpScenarioIdToDraw, int corpQualifierIdToDraw)
		{
			// Walks backwards so that removing an item does not shift the indexes still to be
			// visited.
			for (int i = product.NonEditableSegments.Count - 1; i >= 0; i--)
			{
				var seg = product.NonEditableSegments[i];
				if (!seg.IsCum &&
					!seg.IsDailyData &&
					!seg.IsTestData &&
					!seg.IsHistory &&
					!seg.IsIncRecomp &&
					!seg.IsCum &&
					seg.ScenarioId == corpScenarioIdToDraw &&
					seg.QualifierId == corpQualifierIdToDraw)
				{
					product.NonEditableSegments.Remove(seg);
				}
			}
		}
		/// <summary>
		/// Removes cumulative projection segments for one scenario/qualifier pair, again leaving
		/// daily, test, history and incremental/recompletion segments untouched.
		/// </summary>
		public void RemoveCumScenQualSegments(GraphProductViewModel product, int corpScenarioIdToDraw, int corpQualifierIdToDraw)
		{
			for (int i = product.NonEditableSegments.Count - 1; i >= 0; i--)
			{
				var seg = product.NonEditableSegments[i];
				if (seg.IsCum &&
					!seg.IsDailyData &&
					!seg.IsTestData &&
					!seg.IsHistory &&
					!seg.IsIncRecomp &&
					seg.IsCum &&
					seg.ScenarioId == corpScenarioIdToDraw &&
					seg.QualifierId == corpQualifierIdToDraw)
				{
					product.NonEditableSegments.Remove(seg);
				}
			}
		}
		/// <summary>
		/// Removes cumulative segments for the product's own scenario whose qualifier is 0;
		/// segments with any other qualifier stay.
		/// </summary>
		public void RemoveCumSegments(GraphProductViewModel product)
		{
			for (int i = product.NonEditableSegments.Count - 1; i >= 0; i--)
			{
				CaseSeriesData noneditable = product.NonEditableSegments[i];
				if (noneditable.IsCum && noneditable.ScenarioId == product.ScenarioId && noneditable.QualifierId == 0)
				{
					product.NonEditableSegments.Remove(noneditable);
				}
			}
		}
		/// <summary>
		/// Strips history segments from every product so that history can be drawn again without
		/// duplicates.
		/// </summary>
		private void RemoveHistorySegments()
		{
			foreach (var product in Products)
			{
				for (int j = product.NonEditableSegments.Count - 1; j >= 0; j--)
				{
					if (product.NonEditableSegments[j].IsHistory)
					{
						product.NonEditableSegments.Remove(product.NonEditableSegments[j]);
					}
				}
			}
		}

		/// <summary>
		/// Removes every segment flagged IsStreamCat from all products.
		/// </summary>
		public void RemoveNonBaseSegments()
		{
			foreach (var product in Products)
			{
				for (int j = product.NonEditableSegments.Count - 1; j >= 0; j--)
				{
					if (product.NonEditableSegments[j].IsStreamCat)
					{
						product.NonEditableSegments.Remove(product.NonEditableSegments[j]);
					}
				}
			}
		}

		/// <summary>
		/// Builds the recompletion marker text as the resource prefix followed by the case report
		/// date in the current culture's short date pattern.
		/// </summary>
		private string RecompReportDateString
		{
			get
			{
				string rslt;
				DateTime reportDate = GraphManager.CurrentCaseData.ReportDate;
				rslt = reportDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
				if (!string.IsNullOrEmpty(rslt))
				{
					return Properties.Resources.AsOfMarker_Recomp + rslt;
				}
				// Fallback used only when the short-date text comes back empty; it appends the
				// date's default ToString form.
				return Properties.Resources.AsOfMarker_Recomp + GraphManager.CurrentCaseData.ReportDate.Date.ToString();
			}
		}

		#endregion

		#region constructor
		public GraphViewModel(int graphId, GraphOutputMode outputMode,
			FlexChartControl flexChartControl, GraphsCaseDataModel caseDataModel,
			GraphDataModel graphDataModel = null, string graphLabel = null)
		{
			// Output is set first because LoadProducts and the Products getter branch on it.
			this.Output = outputMode;

			if (graphDataModel == null)
				this.GraphData = new GraphDataModel(caseDataModel, graphId, graphLabel);
			else
				this.GraphData = graphDataModel;

			this.FlexChartControl = flexChartControl;
			this.WindowContentPane = null;
			// Report graphs force a product reload; interactive graphs do not.
			this.LoadProducts(reloadProducts: (Output == GraphOutputMode.Report));

			// Each helper receives this view model, so the helpers are created only after
			// GraphData and the products exist.
			this.Titles = new GraphTitles(this);
			this.DisplayProjections = new DisplayProjections(this);
			this.YAxisLabelsData = new YAxisLabels(this);
			this.PlotRenderer = new PlotRenderer(this);
			this.GraphStartEndData = new GraphStartEndCls(this);
			this.ReferenceLineCheckState = new ReferenceLineCheckState(this);

			var graphOptions = new BuildGraphOptions();
			// Start/end rules are validated before they are evaluated, and both use the same
			// options object that X_Labels then reads.
			this.GraphStartEndData.ValidateStartEndRules();
			this.GraphStartEndData.EvaluateRules(graphOptions);
			this.X_Labels(graphOptions);

			// The walk, move, beta-bend and cull helpers and the event hookup exist only for
			// interactive graphs; in other modes these properties stay null.
			if (this.Output == GraphOutputMode.Default)
			{
				this.WalkData = new ProjectionWalkData(this);
				this.MoveProjections = new MoveProjections(this);
				this.BetaBend = new BetaBendCls(this);
				this.CullMultiPointData = new CullMultiPointCls(this);

				this.HookUpEventsInConstructor();
			}

			this.FlexChartControl.GetXAxisTitle = this.GetXAxisTitle;

			this.LoadGraphData();

			this.InitializeMenuCommands();
			this.InitializeChartProducts();

			// Report graphs register as the current batch graph, build their whole plot
			// immediately and return early, so FirstTimeFlag is not set here for them.
			if (this.Output == GraphOutputMode.Report)
			{
				GraphManager.CurrentBatchGraph = this;
				BuildPrintBatchGraph(caseDataModel);
				return;
			}

			this.FirstTimeFlag = true;
		}
		#endregion

		#region properties
		public bool IsActiveGraph
		{
			get { return CaseData.IsCurrentCase && this == GraphManager.ActiveGraph; }
		}

		/// <summary>
		/// In Report mode each read fetches products from GraphData and ignores the backing field;
		/// the setter stores the value and raises a change notification in every mode.
		/// </summary>
		public ObservableCollection<GraphProductViewModel> Products
		{
			get
			{
				if (Output == GraphOutputMode.Report)
					return GraphData.GetGraphProducts();

				return _products;
			}
			set
			{
				_products = value;
				OnPropertyChanged("Products");
			}
		}

		public bool HasProduct(GraphProductViewModel product)
		{
			// Compares by reference.
			return Products.Any(p => p == product);
		}

		public GraphProductViewModel CumXGraphProduct
		{
			get
			{
				if (Products == null)
					return null;

				// Picks the first editable product whose own ProductId equals its CumXProd.
				return Products.FirstOrDefault(p => p.SupportsSegmentEditing && p.ProductId == p.CumXProd);
			}
		}
		public GraphProductViewModel SelectedProduct { get; private set; }
		public int SelectedProductId { get { return SelectedProduct?.ProductId ?? -1; } }
		public SegmentViewModel SelectedSegment
		{
			get { return _selectedSegment; }
			// Assigns only when the value changes, and raises no change notification.
			private set
			{
				if (_selectedSegment != value)
					_selectedSegment = value;
			}
		}
		/// <summary>
		/// Returns -1 when no segment is selected; SelectedProductId follows the same rule.
		/// </summary>
		public int SelectedSegmentIndex { get { return SelectedSegment?.SegmentIndex ?? -1; } }
		
		public string Label
		{
			get
			{
				// A null or empty label yields an empty string; otherwise surrounding whitespace
				// is trimmed.
				return string.IsNullOrEmpty(GraphData.Label) ?
					string.Empty :
					GraphData.Label.Trim();
			}
		}
		public bool ZoomedOut { get { return GraphData.FitToWindow; } }
		/// <summary>
		/// A template id of 0 means no model is applied.
		/// </summary>
		public bool IsModelApplied { get { return GraphData.GraphTemplateId != 0; } }
		public bool HasSelectedSegment { get { return SelectedSegment != null; } }
		public string GraphTemplateName { get; set; }
		public int GraphTemplateUserId { get; private set; }
		public double XAxisPreCumValue { get; private set; }

		public bool BetaBendMode
		{
			get { return _betaBendMode; }
			// Pushes the mode to the chart and raises notifications for the mode, its label text
			// and its image; the segment editor is told only when this is the active graph and the
			// editor is a SegmentEditorViewModel.
			set
			{
				_betaBendMode = value;
				FlexChartControl.InBendMode = value;
				RaisePropertyChanged("BetaBendMode");
				RaisePropertyChanged("BetaBendText");
				RaisePropertyChanged("BetaBendImageSource");
				if (GraphManager.ActiveGraph == this && GraphManager.Editor.SelectedSegmentEditor is SegmentEditorViewModel)
				{
					((SegmentEditorViewModel)GraphManager.Editor.SelectedSegmentEditor).OnBetaBendLabelChanged();
				}
			}
		}
		public bool FirstTimeFlag { get; private set; }
		public CullMultiPointCls CullMultiPointData { get; private set; }
		public ProjectionWalkData WalkData { get; }

		#endregion

		#region Mouse Properties

		public Point MouseDownCoordinate { get; private set; }
		public Point MouseUpCoordinate { get; set; }
		public Point MouseDownPoint { get; set; }
		public int MouseDownXLogCycles { get; set; }
		public int MouseDownYLogCycles { get; set; }
		public Point MouseUpPoint { get; set; }

		#endregion

		#region Zoom and Reference Line Properties

		public double Tolerance
		{
			// The smaller value applies while the chart is zoomed.
			get { return this.ZoomMode ? 1 : 10; }
		}

		public bool ZoomMode
		{
			get { return this.FlexChartControl.IsZoomed; }
		}

		public bool ZoomScaleChanged { get; set; }

		public List<PRIVARA.Graphics.ReferenceLine> ReferenceLines
		{
			get { return GraphManager.GraphReferenceLines; }
		}

		public bool CanDrawReferenceLines
		{
			get
			{
				// While GraphManager reports a switch to a new case, no reference lines are
				// offered regardless of axis setup.
				if (GraphManager.CaseChangingToNewCase)
					return false;

				// Slope lines need a rate-time graph with log X and log Y axes and a delta-time
				// or material-balance-time X axis.
				return this.GraphStyle == GraphStyleEnum.rateTime &&
					this.IsXAxisLog() &&
					this.IsYAxisLog() &&
					(this.GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysOfs ||
					this.GraphData.RtAxisStyle == RTXAxisStyleEnum.MatBalTime);
			}
		}
		#endregion

		/// <summary>
		/// Each slope line is looked up in GraphManager on every read by this graph's current
		/// rate-time X axis style, so changing the axis style changes which line comes back.
		/// </summary>
		public ReferenceLine ReferenceLineQuarterSlope
		{ get { return GraphManager.GetReferenceLine(this.GraphData.RtAxisStyle, ReferenceLineType.Quarter); } }

		public ReferenceLine ReferenceLineHalfSlope
		{ get { return GraphManager.GetReferenceLine(this.GraphData.RtAxisStyle, ReferenceLineType.Half); } }

		public ReferenceLine ReferenceLineUnitSlope
		{ get { return GraphManager.GetReferenceLine(this.GraphData.RtAxisStyle, ReferenceLineType.Unit); } }

		public ReferenceLineCheckState ReferenceLineCheckState { get; private set; }

		/// <summary>
		/// This method examines the checked state of each ref line on the graph.
		/// </summary>
		/// <param name="refLineType">The type of reference line to examine</param>
		/// <returns>true if the reference line is currently checked on the graph</returns>
		public bool IsRefLineActiveOnGraph(ReferenceLineType refLineType)
		{
			// Any type other than quarter, half or unit counts as not checked.
			switch (refLineType)
			{
				case ReferenceLineType.Quarter:
					return this.ReferenceLineCheckState.QuarterSlopeIsChecked;
				case ReferenceLineType.Half:
					return this.ReferenceLineCheckState.HalfSlopeIsChecked;
				case ReferenceLineType.Unit:
					return this.ReferenceLineCheckState.UnitSlopeIsChecked;
				default:
					return false;
			}
		}

		public bool AnyActiveRefLinesOnGraph()
		{
			return this.ReferenceLineCheckState.QuarterSlopeIsChecked ||
			this.ReferenceLineCheckState.HalfSlopeIsChecked ||
			this.ReferenceLineCheckState.UnitSlopeIsChecked;
		}

		public bool? ReferenceLineDimmingState
		{
			get { return GraphManager.ReferenceLineDimmingState; }
		}

		public bool DrawReferenceLineIndicators
		{
			get
			{
				// Indicators are drawn only if at least one shade option is checked and the axis
				// setup allows indicators.
				return (this.ReferenceLineCheckState.QuarterSlopeShadeIsChecked ||
					this.ReferenceLineCheckState.HalfSlopeShadeIsChecked ||
					this.ReferenceLineCheckState.UnitSlopeShadeIsChecked) &&
					this.CanDrawReferenceLineIndicators;
			}
		}

		public bool CanDrawReferenceLineIndicators
		{
			get
			{
				// Requires months on a linear X axis, while CanDrawReferenceLines requires days or
				// material-balance time, so the two never hold together for the same axis style.
				return this.GraphStyle == GraphStyleEnum.rateTime &&
					   this.IsXAxisLinear() &&
					   this.IsYAxisLog() &&
					   this.GraphData.RtAxisStyle == RTXAxisStyleEnum.MonthsOfs;
			}
		}

		public void DeleteReferenceLine(ReferenceLineType refLineType)
		{
			// Unknown types clear nothing, but SetFocus still runs for them.
			switch (refLineType)
			{
				case ReferenceLineType.Quarter:
					ClearQRefLine();
					break;
				case ReferenceLineType.Half:
					ClearHRefLine();
					break;
				case ReferenceLineType.Unit:
					ClearURefLine();
					break;
			}

			SetFocus(refLineType, false);
		}
		public bool XLogScaleIsVariable { get; set; }
		public double LogXMinValue { get; set; }
		public double LogXMaxValue { get; set; }


		public BetaBendCls BetaBend { get; private set; }

		/// <summary>
		/// Non-interactive output always counts as visible; interactive graphs need a content pane
		/// that is itself visible.
		/// </summary>
		public bool IsVisible { get { return Output != GraphOutputMode.Default || (WindowContentPane != null && WindowContentPane.IsVisible); } }

		public bool IsDirty { get; private set; }

		public ContentPane WindowContentPane { get; set; }
		public double XAxisMax { get; set; }
		public double XAxisMin { get; set; }
		public GraphStyleEnum GraphStyle { get { return GraphData.GraphStyle; } }
		public GraphTypeEnum GraphType { get { return GraphData.GraphType; } set { GraphData.GraphType = value; } }

		public FlexChartControl FlexChartControl { get; private set; }

		/// <summary>Gives the keyboard focus to the graph's chart.</summary>
		public void SetChartFocus()
		{
			FlexChartControl?.Chart.Focus();
		}

		public GraphDataModel GraphData { get; }
		public GraphsCaseDataModel CaseData { get { return GraphData.CaseData; } }
		public int CaseId { get { return CaseData.CaseId; } }
		public int BaseCaseId { get { return CaseData.BaseCaseId; } }
		public int GraphId { get { return GraphData.GraphId; } }
		public GraphTitles Titles { get; private set; }

		public bool ShowTitles { get { return GraphManager.CurrentUserModel.ShowGraphTitles || this.Output == GraphOutputMode.Report; } }

		public GraphModeEnum GraphMode
		{
			get
			{
				// Non-interactive outputs always render in Normal mode, whatever the global graph
				// mode is.
				if (this.Output != GraphOutputMode.Default)
					return GraphModeEnum.Normal;

				return GraphManager.GraphMode;
			}
		}

		public int MajorPhaseProductId { get { return CaseData.MajorPhaseId; } }
		public GraphStateEnum GraphState
		{
			get { return _graphState; }
			set
			{
				_graphState = value;
				// Editor flags are derived from the new state first and then copied to the chart,
				// so the editor and the chart always agree; the chart copy is skipped when no
				// chart is attached.
				GraphManager.Editor.IsCullDataMode = (GraphState == GraphStateEnum.CullDataMode);
				GraphManager.Editor.IsMultiPointMode = (GraphState == GraphStateEnum.MultiPointMode);
				if (FlexChartControl != null)
				{
					FlexChartControl.IsCullDataMode = GraphManager.Editor.IsCullDataMode;
					FlexChartControl.IsMultiPointMode = GraphManager.Editor.IsMultiPointMode;
				}
			}
		}
		public DisplayProjections DisplayProjections { get; set; }
		public GraphOutputMode Output { get; set; }
		public double ProdReserves { get; set; }
		public double ProdUltimate { get; set; }
		public YAxisLabels YAxisLabelsData { get; private set; }
		public PlotRenderer PlotRenderer { get; private set; }
		public MoveProjections MoveProjections { get; private set; }
		public GraphStartEndCls GraphStartEndData { get; private set; }

		/// <summary>
		/// The instance property returns the shared static helper, so every GraphViewModel uses the
		/// same NormalizeRateCls object.
		/// </summary>
		public NormalizeRateCls NormalizeRateHelper
		{
			get { return NormalizeRate; }
		}

		public static NormalizeRateCls NormalizeRate
		{
			get
			{
				// Created lazily on first access.
				if (_normalizeRate == null)
				{
					_normalizeRate = new NormalizeRateCls();
				}
				return _normalizeRate;
			}
		}

		#region Graph Build Properties

		public int ActualXLogCycles { get; set; }
		public long GraphEndValue { get; set; }
		public List<LinkedDataStruc> LinkedData { get; set; }
		public bool DraggingSegment { get; set; }
		public bool SaveAsNewTemplate { get; set; }
		#endregion

		#region Public methods

		/// <summary>
		/// Releases helper references and unhooks the chart; YAxisLabelsData must still be set when
		/// this runs because it is disposed without a null check.
		/// </summary>
		public void Dispose()
		{
			this.Titles = null;
			this.DisplayProjections = null;

			this.YAxisLabelsData.Dispose();
			this.YAxisLabelsData = null;
			this.PlotRenderer = null;
			this.MoveProjections = null;
			this.BetaBend = null;
			this.CullMultiPointData = null;
			this.GraphStartEndData = null;
			this.ClearGraphContextMenu();

			if (this.FlexChartControl != null)
			{
				this.FlexChartControl.GetXAxisTitle = null;
				// Event handlers are removed only for Default output, which is the only mode in
				// which the constructor hooks them up; removing via a new delegate works because
				// delegates compare by target and method.
				if (this.Output == GraphOutputMode.Default)
				{
					this.FlexChartControl.MouseDown -= new MouseButtonEventHandler(OnFlexChartControlMouseLeftButtonDown);
					this.FlexChartControl.MouseInteraction -= new EventHandler<FlexChartControl.GraphMouseActionArgs>(OnFlexChartMouseInteraction);
					this.FlexChartControl.GetDMinPoint = null;
				}
			}
		}

		public void AddFlexChartContextMenus()
		{
			// Both menus are cleared first, so non-interactive graphs, and graphs with no matching
			// menu, end up with none.
			this.FlexChartControl.DefaultContextMenu = null;
			this.FlexChartControl.HotPointContextMenu = null;

			if (this.Output != GraphOutputMode.Default)
				return;

			ContextMenu hotPointContextMenu = (Application.Current.TryFindResource("HotPointContextMenu") as ContextMenu);
			if (hotPointContextMenu != null)
			{
				// The menu's DataContext is pointed at this view model so its bindings resolve
				// here; a missing resource simply leaves the hot-point menu unset.
				hotPointContextMenu.DataContext = this;
				this.FlexChartControl.HotPointContextMenu = hotPointContextMenu;
			}

			string defaultContextMenuResource = null;
			// Priority order: slope-line menu, then indicator menu, then spaghetti-plot menu; all
			// other graph styles get no default menu.
			if (this.CanDrawReferenceLines)
			{
				defaultContextMenuResource = "RefLineContextMenu";
			}
			else if (this.CanDrawReferenceLineIndicators)
			{
				defaultContextMenuResource = "RefLineIndicatorContextMenu";
			}
			else if (this.GraphStyle == GraphStyleEnum.spaghettiPlot)
			{
				defaultContextMenuResource = "SpaghettiPlotContextMenu";
			}

			if (defaultContextMenuResource == null)
				return;

			ContextMenu defaultContextMenu = (Application.Current.TryFindResource(defaultContextMenuResource) as ContextMenu);
			if (defaultContextMenu == null)
				return;

			defaultContextMenu.DataContext = this;
			this.FlexChartControl.DefaultContextMenu = defaultContextMenu;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reloads the graph definition, reloads the products, rebuilds the graph data, then
		/// reapplies start/end settings before re-creating the chart products.
		/// </summary>
		public void InitializeGraphData(int graphId, string label)
		{
			this.GraphData.LoadGraphData(graphId, label);
			this.LoadProducts(true);

			// FirstTimeFlag is raised again for every mode except Report.
			if (Output != GraphOutputMode.Report)
				this.FirstTimeFlag = true;

			this.LoadGraphData();
			this.GraphData.UpdateGraphStartEnd(GraphStartEndData);

			this.InitializeChartProducts();
		}
		public void SetActiveProduct(ForecastProductViewModel product)
		{
			// Reference comparison: re-selecting the same product does nothing, not even clearing
			// reference-line focus.
			if (SelectedProduct == product)
				return;

			// Switching products drops reference-line selection and focus and leaves beta-bend
			// mode.
			if (this.CanDrawReferenceLines)
			{
				this.FlexChartControl.ClearReferenceLineSelection();
				foreach (ReferenceLine rLine in this.ReferenceLines)
				{
					rLine.HasFocus = false;
				}
			}
			BetaBendMode = false;

			if (product != null)
			{
				// Matches by ForecastData rather than by view model reference; if nothing matches,
				// or the product has no segments, SelectedSegment keeps its previous value.
				SelectedProduct = Products.FirstOrDefault(p => p.ForecastData == product.ForecastData);
				if (SelectedProduct != null && SelectedProduct.Segments.Count > 0)
				{
					// A cached index is used only if it is in range; for example, a cached index
					// of 3 on a product with 2 segments falls back to segment 0.
					if (GraphManager.CachedSegmentIndex >= 0 &&
						GraphManager.CachedSegmentIndex < SelectedProduct.Segments.Count)
					{
						SelectedSegment = SelectedProduct.Segments[GraphManager.CachedSegmentIndex];
					}
					else
					{
						SelectedSegment = SelectedProduct.Segments[0];
					}
				}

				// Segment hot points are drawn only on graphs that cannot show reference lines.
				if (!CanDrawReferenceLines)
				{
					GraphManager.DrawSegmentHotPoints();
				}
			}
			else
			{
				// A null product clears the product selection but leaves SelectedSegment as it
				// was.
				SelectedProduct = null;
			}
		}

		/// <summary>
		/// Builds a whole report graph in sequence; each failed step is logged at Info level and
		/// the remaining steps still run, while an exception is logged and rethrown.
		/// </summary>
		private void BuildPrintBatchGraph(GraphsCaseDataModel caseDataModel)
		{
			try
			{
				if (caseDataModel == null)
					return;

				if (!this.SetUpBatchGraph())
				{
					LogCl.Instance.LogMsg(LogSubsysEnum.Graphics,
						LogLevelEnum.Info, 0, 0, "BuildPrintBatchGraph",
						-1, "SetUpBatchGraph failed for caseId " +
						this.CaseId.ToString() + " and graphId " + this.GraphId.ToString());
				}

				// The scenario tree is refreshed before the scenarios list is built from it.
				caseDataModel.UpdateScenarioTreeList();
				this.DisplayProjections.BuildScenariosList(caseDataModel, Output == GraphOutputMode.Default);

				if (!this.DisplayProjections.DrawProjections(-1, -1, true, this.SelectedProduct, true, DateTime.Now, false))
				{
					LogCl.Instance.LogMsg(LogSubsysEnum.Graphics,
						LogLevelEnum.Info, 0, 0, "BuildPrintBatchGraph",
						-1, "DrawProjections failed for caseId " +
						this.CaseId.ToString() + " and graphId " + this.GraphId.ToString());
				}

				if (!this.DrawHistory(false))
				{
					LogCl.Instance.LogMsg(LogSubsysEnum.Graphics,
						LogLevelEnum.Info, 0, 0, "BuildPrintBatchGraph",
						-1, "DrawHistory failed for caseId " +
						this.CaseId.ToString() + " and graphId " + this.GraphId.ToString());
				}

				if (!this.DrawNonBaseProducts(true, -1))
				{
					LogCl.Instance.LogMsg(LogSubsysEnum.Graphics,
						LogLevelEnum.Info, 0, 0, "BuildPrintBatchGraph",
						-1, "DrawReference failed for caseId " +
						this.CaseId.ToString() + " and graphId " + this.GraphId.ToString());
				}

				// The watermark text is set only when a template is linked but yields no products;
				// otherwise it is cleared.
				if (!this.Products.Any() && this.GraphData.GraphTemplateId > 0)
				{
					this.WatermarkText = "Model linked contains" + Environment.NewLine + "no valid products";
				}
				else
				{
					this.WatermarkText = string.Empty;
				}

				this.UpdateWatermark();

				this.LoadAnnotations();

				this.DrawReportEclLines();
				this.Titles.UpdateAllProductTitles();

				// Product titles are updated before Titles.Initialize runs, and reference lines
				// are drawn last.
				this.Titles.Initialize();
				this.DrawBatchReferenceLines(caseDataModel);
			}
			catch (Exception ex)
			{
				GraphError(ex);
				throw;
			}
		}

		/// <summary>
		/// Clears existing shaded markers and reference lines, then redraws either the saved slope
		/// lines or the indicators, depending on which one the axis setup allows.
		/// </summary>
		private void DrawBatchReferenceLines(GraphsCaseDataModel caseDataModel)
		{
			foreach (ReferenceLine refLine in ReferenceLines)
			{
				this.FlexChartControl.RemoveShadedMarker(refLine.Name);
			}

			this.FlexChartControl.RemoveAllReferenceLines();

			if (CanDrawReferenceLines)
			{
				GraphStruc graphInfo = caseDataModel.Graphs.FirstOrDefault(g => g.GraphId == this.GraphId);
				// A GraphId of 0 is treated as no saved entry for this graph, so no slope lines
				// are drawn.
				if (graphInfo.GraphId == 0)
					return;

				foreach (PRIVARA.PhdSql.Tables.CurrentCase.CaseReferenceLine refLine in caseDataModel.ReferenceLines)
				{
					// Only lines saved for this graph's current X axis style are drawn.
					if (refLine.XAxisType != this.GraphData.RtAxisStyle)
					{
						continue;
					}

					// Quarter slope is the default label and type; the half and unit cases
					// overwrite them, and every case skips lines that are unchecked in this
					// graph's saved state.
					string label = UIResources.GraphReferenceLineQuarterSlope;
					ReferenceLineType refLineType = ReferenceLineType.Quarter;
					switch (refLine.LineType)
					{
						case ReferenceLineType.Quarter:
							if (!graphInfo.ReflineCheckedState.QuarterSlopeIsChecked)
							{
								continue;
							}
							break;
						case ReferenceLineType.Half:
							if (!graphInfo.ReflineCheckedState.HalfSlopeIsChecked)
							{
								continue;
							}
							label = UIResources.GraphReferenceLineHalfSlope;
							refLineType = ReferenceLineType.Half;
							break;
						case ReferenceLineType.Unit:
							if (!graphInfo.ReflineCheckedState.UnitSlopeIsChecked)
							{
								continue;
							}
							label = UIResources.GraphReferenceLineUnitSlope;
							refLineType = ReferenceLineType.Unit;
							break;
						default:
							continue;
					}
					ReferenceLine batchRefLine = new ReferenceLine(label, refLineType,
						refLine.XValues, refLine.YValues)
					{
						XAxisType = this.GraphData.RtAxisStyle
					};

					// All batch lines are drawn against the major-phase product; the as-cast
					// yields null if it is not a GraphProductViewModel.
					GraphProductViewModel product = this.MajorPhaseProduct as GraphProductViewModel;

					this.DisplayProjections.DrawReferenceLine(product, batchRefLine, false, this.CanDrawReferenceLines);
				}
			}
			else if (CanDrawReferenceLineIndicators)
			{
				this.DisplayProjections.DrawBatchReferenceLineIndicators(caseDataModel);
			}
		}

		/* Get the Annotation comments for the current case and this graph. */
		public void LoadAnnotations()
		{
			// The list and the chart notes are cleared first so that repeated calls do not
			// duplicate notes; a null comment list leaves no annotations.
			this.AnnotationsList.Clear();
			this.FlexChartControl.RemoveAllAnnotationNotes();

			List<GraphCommentStruc> graphComments = this.GraphData.GetGraphAnnotations();
			if (graphComments != null)
			{
				foreach (GraphCommentStruc commentStruc in graphComments)
				{
					this.AnnotationsList.Add(new AnnotationData(commentStruc, this));
				}
			}

			foreach (AnnotationData annotationData in AnnotationsList)
			{
				this.FlexChartControl.DrawAnnotationNote(annotationData);
			}
		}
		private void GraphError(Exception exception)
		{
			GraphManager.LogError(exception);
		}
		private void GraphError(String message)
		{
			GraphManager.LogError(message);
		}

		/// <summary>
		/// Prepares a report graph's appearance and axes, returning false when start/end data is
		/// missing or the Y scales cannot be set.
		/// </summary>
		private bool SetUpBatchGraph()
		{
			var graphOptions = new BuildGraphOptions();

			// Initialization, grid color, background and axis titles come before the start/end
			// rules are applied.
			this.GraphInit();
			this.GraphData.GridColor = FontsColorsViewModel.Instance.GridLineColor;
			ApplyCustomBackground();

			this.ValidateAxisTiTles();

			if (this.GraphStartEndData == null)
				return false;

			this.GraphStartEndData.ValidateStartEndRules();
			this.GraphStartEndData.EvaluateRules(graphOptions);
			this.GraphDataUpdates();
			// The X log base is updated before X_Labels runs, so the labels reflect the current
			// axis type.
			this.FlexChartControl?.UpdateXAxisLogBase(IsXAxisLog());
			this.X_Labels(graphOptions);

			if (!this.YAxisLabelsData.SetScales(updateOneProduct: null, evaluateStartEndData: false))
				return false;

			// Set only after the scales succeed.
			this.DisplayProjections.HistDaysOffset = int.MinValue;
			return true;
		}

		#endregion
	}
}
