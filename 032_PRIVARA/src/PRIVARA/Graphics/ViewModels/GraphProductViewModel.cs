using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BralaNor;
using PRIVARA.Common;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.GraphProducts;

namespace PRIVARA.Graphics.ViewModels
{
    /// <summary>
    /// A product drawn on one graph: its stored graph settings (GraphProductData), its display
    /// attributes (AvailableProduct), its forecast, the series the chart draws from and the state
    /// of its own y axis.
    /// </summary>
    public partial class GraphProductViewModel : ForecastProductViewModel, IGraphProductViewModel
    {
        /// <summary>A y range of a product's axis (the product's id tells whose); YMin above YMax (or unset, -1) is not valid.</summary>
        public class MinMaxY
        {
            public int ProductId { get; set; }
            public double YMin { get; set; } = -1;
            public double YMax { get; set; } = -1;
            public byte NumLogCycles { get; set; }

            public bool Valid() => YMin >= 0 && YMax > YMin;
        }

        private string _label;
        private bool _zoomed;
        private bool _biggieSized;
        private Point? _walkPointPosition;
        private double _mouseDownMinY;
        private double _mouseDownMaxY;
        private readonly GraphProductData _savedData;

        public GraphProductViewModel(GraphProductData data, ForecastProduct forecastProduct, GraphDataModel model, GraphProdTypeEnum? productType = null)
        {
            Data = data;
            Model = model;
            if (productType.HasValue)
                ProductDataType = productType.Value;
            _savedData = Copy(data);
            AssignForecastData(forecastProduct);
            LoadProductSettings();
            UnzoomedYVals.YMin = data.MinY;
            UnzoomedYVals.YMax = data.MaxY;
            ZoomedYVals.ProductId = BiggieYVals.ProductId = UnzoomedYVals.ProductId = ProductId;
        }

        #region Stored settings

        /// <summary>The graph_product row of the product.</summary>
        public GraphProductData Data { get; }

        /// <summary>The graph the product belongs to.</summary>
        public GraphDataModel Model { get; }

        /// <summary>Colours, line styles and symbols of the product; null until LoadProductSettings finds them.</summary>
        public AvailableProduct ProductData { get; private set; }

        public override int ProductId => Data.CorpProductId;

        public override Product_TypesEnum ProductType => ProductData?.ProductType ?? Data.TypeOf;

        public override int UnitsN { get => Data.UnitsN; set { Data.UnitsN = value; OnPropertyChanged(nameof(UnitsN)); } }

        public override int UnitsD { get => Data.UnitsD; set { Data.UnitsD = value; OnPropertyChanged(nameof(UnitsD)); } }

        public override int BaseUnitN => Data.BaseUnitN;

        public override int BaseUnitD => Data.BaseUnitD;

        public override string Label
        {
            get => _label;
            protected set { _label = value; OnPropertyChanged(nameof(Label)); }
        }

        /// <summary>Test and cash formula products plot as such; the rest cumulative or monthly as set.</summary>
        protected override GraphProdTypeEnum ProductDataTypeBasedOnSettings
        {
            get
            {
                if (Data.TypeOf == Product_TypesEnum.TestProduct)
                    return GraphProdTypeEnum.Test;
                if (Data.IsCashFormula)
                    return GraphProdTypeEnum.CashFormula;
                return Data.PlotCum ? GraphProdTypeEnum.Cum : GraphProdTypeEnum.MonthlySched;
            }
        }

        public string ProductName => ProductData?.ProductLabel ?? Data.ProdLabel;

        public int GraphProductId { get => Data.GraphProductId; set => Data.GraphProductId = value; }

        public override int StreamId { get => Data.CorpStreamId; set => Data.CorpStreamId = value; }

        public override int StreamCategoryId { get => Data.CorpStreamCategoryId; set => Data.CorpStreamCategoryId = value; }

        public override Stream_InterestEnum StreamInterest { get => Data.StreamInterest; set => Data.StreamInterest = value; }

        public override int CompletionId { get => Data.CompletionId; set => Data.CompletionId = value; }

        public override bool PlotCum { get => Data.PlotCum; set { Data.PlotCum = value; OnPropertyChanged(nameof(PlotCum)); } }

        public int NormalizeId { get => Data.NormalizeId; set { Data.NormalizeId = value; OnPropertyChanged(nameof(NormalizeId)); } }

        /// <summary>A normalize id above 0 names the normalization the rates are divided by.</summary>
        public bool IsNormalized => NormalizeId > 0;

        public bool NotInPhaseConfiguration => Data.NotInPhase;

        public int ProductOrder { get => Data.ProductOrder; set { Data.ProductOrder = value; OnPropertyChanged(nameof(ProductOrder)); } }

        public TitlePositionEnum TitlePosition { get => Data.TitlePosition; set { Data.TitlePosition = value; OnPropertyChanged(nameof(TitlePosition)); } }

        public bool GraphEndLabel { get => Data.GraphEndLabel; set { Data.GraphEndLabel = value; OnPropertyChanged(nameof(GraphEndLabel)); OnPropertyChanged(nameof(ShowEndPointLabel)); } }

        public bool GraphHistory { get => Data.GraphHistory; set { Data.GraphHistory = value; OnPropertyChanged(nameof(GraphHistory)); } }

        public bool GraphForecast { get => Data.GraphForcast; set { Data.GraphForcast = value; OnPropertyChanged(nameof(GraphForecast)); } }

        public bool PlotDaily { get => Data.PlotDaily; set { Data.PlotDaily = value; OnPropertyChanged(nameof(PlotDaily)); } }

        public PlotMethodEnum PlotMethod { get => Data.PlotMethod; set { Data.PlotMethod = value; OnPropertyChanged(nameof(PlotMethod)); } }

        public int YAttribute { get => Data.YAttrib; set => Data.YAttrib = value; }

        public int DisplayDecimalPoints { get => Data.DisplayDecimalPoints; set => Data.DisplayDecimalPoints = value; }

        /// <summary>The stored unit scale; GlobalConst.AUTOSCALE_UNITS means the scale follows the values.</summary>
        public int AutoScaleUnits { get => Data.AutoScale; set { Data.AutoScale = value; OnPropertyChanged(nameof(AutoScaleUnits)); } }

        /// <summary>The y range is worked out from the values while the stored limits are unset (-1).</summary>
        public bool MinMaxIsAutoScale => Data.MinY < 0 && Data.MaxY < 0;

        public void EnableAutoScale()
        {
            AutoScaleUnits = GlobalConst.AUTOSCALE_UNITS;
        }

        public void DisableAutoScale(int unitScaleCount)
        {
            AutoScaleUnits = unitScaleCount;
            UnitScaleCount = unitScaleCount;
        }

        public bool IsNew => Data.Status == RecordStatus.Insert;

        /// <summary>Any stored setting differs from the one read or last saved.</summary>
        public bool GraphProductDataIsDirty => !SameSettings(Data, _savedData);

        public bool ForecastDataIsDirty => ForecastData != null && (ForecastData.Status != RecordStatus.Clean || ProjectionStartDateIsDirty);

        #endregion

        #region Plot state

        /// <summary>Powers of 1000 the axis values are divided by (M, MM, ...).</summary>
        public int UnitScaleCount { get; set; }

        /// <summary>Money per unit (cash products with a denominator unit) scales its denominator rather than the currency.</summary>
        public bool ScaleDenominator => ProductType == Product_TypesEnum.Cash && UnitsD > 0;

        /// <summary>The product has units the user may change.</summary>
        public bool UnitsAreVariable => BaseUnitN > 0 || BaseUnitD > 0;

        public DayFactorEnum DayFactor { get; set; } = DayFactorEnum.plotMonthly;

        /// <summary>A ratio whose forecast rises (its largest value comes at the end, as a water cut or gas-oil ratio does).</summary>
        public bool IsInverseRate => ProductType == Product_TypesEnum.Ratio && HasSegments && Segments.Last().EndQ > Segments.First().BegQ;

        /// <summary>Cumulative before the first history month, set by the graph when it loads its products.</summary>
        public double PreCumValue { get; set; }

        public bool SmoothEnabled { get; set; }

        /// <summary>Only monthly rate products can be smoothed.</summary>
        public bool IsSmoothable => ProductDataType == GraphProdTypeEnum.MonthlySched && !PlotCum;

        public bool SupportsProjections => ForecastData != null && ProductDataType != GraphProdTypeEnum.Test && ProductDataType != GraphProdTypeEnum.DailySched;

        public bool IsSelectable => GraphForecast && SupportsProjections;

        public bool NeedsSurrogate { get; set; }

        /// <summary>The product whose segments this product draws: its cum-x product when it has one.</summary>
        public ForecastProductViewModel SegmentUnion => GraphManager.GetCumXForecastData(this) ?? this;

        public double MinPlotY { get; set; } = double.MaxValue;
        public double MaxPlotY { get; set; } = double.MinValue;
        public double MinCum { get; set; } = double.MaxValue;
        public double MaxCum { get; set; } = double.MinValue;

        /// <summary>Cumulatives at the start and the end of production.</summary>
        public double SOPCum { get; set; }
        public double EOPCum { get; set; }

        public bool LinearRegression => LinearRegressionStartDate.DateIsValid() && LinearRegressionEndDate.DateIsValid();
        public DateTime LinearRegressionStartDate { get; set; } = CurrentUser.DefaultDate;
        public DateTime LinearRegressionEndDate { get; set; } = CurrentUser.DefaultDate;
        public double LinearRegressionSlope { get; set; }
        public double LinearRegressionIntercept { get; set; }

        public long UniqueKey => GetUniqueProductKey();

        #endregion

        #region Y axis

        public MinMaxY ZoomedYVals { get; set; } = new MinMaxY();
        public MinMaxY BiggieYVals { get; set; } = new MinMaxY();
        public MinMaxY UnzoomedYVals { get; set; } = new MinMaxY();

        public bool Zoomed
        {
            get => _zoomed;
            set { _zoomed = value; OnPropertyChanged(nameof(Zoomed)); }
        }

        public bool BiggieSized
        {
            get => _biggieSized;
            set { _biggieSized = value; OnPropertyChanged(nameof(BiggieSized)); }
        }

        /// <summary>The y range in use: the zoomed one while zoomed, else the enlarged one while enlarged, else the unzoomed one.</summary>
        private MinMaxY CurrentYVals => Zoomed ? ZoomedYVals : BiggieSized ? BiggieYVals : UnzoomedYVals;

        public override double MinY
        {
            get => CurrentYVals.YMin;
            set { CurrentYVals.YMin = value; OnPropertyChanged(nameof(MinY)); }
        }

        public override double MaxY
        {
            get => CurrentYVals.YMax;
            set { CurrentYVals.YMax = value; OnPropertyChanged(nameof(MaxY)); }
        }

        private GraphViewModel Graph => GraphManager.GetGraphFromGraphId(Model.GraphId);

        public GraphStyleEnum GraphStyle => Model.GraphStyle;

        public bool IsYAxisLog => GraphViewModel.IsYAxisLog(Model.GraphType);

        public bool IsXAxisLog => GraphViewModel.IsXAxisLog(Model.GraphType);

        public int NumberOfLogCycles => BiggieSized && Model.BiggieLogCycles > 0 ? Model.BiggieLogCycles : Model.NumLogCycles;

        public int XLogCycles => Model.XLogCycles;

        public ObservableCollection<YAxisLabel> AxisLabels { get; } = new ObservableCollection<YAxisLabel>();

        public string GetYAxisLabel() => Label;

        public Brush GetYAxisColor(bool isPrint, bool isDaily = false) => isPrint ? GetPrintColor(isDaily) : GetProductColor(isDaily);

        /// <summary>
        /// Labels at each power of ten of a log axis, else at ten even steps of the range.
        /// </summary>
        public void UpdateAxisLabels(bool zoomed = false)
        {
            var range = zoomed ? ZoomedYVals : CurrentYVals;
            AxisLabels.Clear();
            if (!range.Valid())
                return;

            if (IsYAxisLog)
            {
                double value = Math.Pow(10, Math.Floor(Math.Log10(Math.Max(range.YMin, double.Epsilon))));
                for (; value <= range.YMax * (1 + GraphUtil.Epsilon); value *= 10)
                {
                    if (value >= range.YMin * (1 - GraphUtil.Epsilon))
                        AxisLabels.Add(new YAxisLabel { Value = value });
                }
            }
            else
            {
                double step = (range.YMax - range.YMin) / 10.0;
                for (int i = 0; i <= 10; i++)
                    AxisLabels.Add(new YAxisLabel { Value = range.YMin + i * step });
            }
            OnPropertyChanged(nameof(AxisLabels));
        }

        /// <summary>Back to the range of the plotted values.</summary>
        public void ResetAxis()
        {
            Zoomed = false;
            if (MinPlotY <= MaxPlotY)
                SetAxis(IsYAxisLog && MinPlotY <= 0 ? Math.Max(MaxPlotY / Math.Pow(10, NumberOfLogCycles), GraphUtil.Epsilon) : MinPlotY, MaxPlotY);
            else
                UpdateAxisLabels();
        }

        public void ResetAxisUnzoom()
        {
            Zoomed = false;
            UpdateAxisLabels();
        }

        public void SetAxis(double min, double max)
        {
            MinY = min;
            MaxY = max;
            UpdateAxisLabels(Zoomed);
        }

        /// <summary>Keeps the range when an axis drag starts.</summary>
        public void SetMouseDownInfo(double yPos)
        {
            _mouseDownMinY = MinY;
            _mouseDownMaxY = MaxY;
        }

        /// <summary>
        /// Moves the range kept at mouse down by the drag's share of the plot height; with the
        /// modifier key down only the top of the range moves, which stretches the axis.
        /// </summary>
        public void ScrollAxis(double origYPos, double yPos, bool modifierDown)
        {
            double plotHeight = Graph?.FlexChartControl?.PlotHeight ?? 0;
            if (plotHeight <= 0)
                return;

            double share = (yPos - origYPos) / plotHeight;
            double min = _mouseDownMinY, max = _mouseDownMaxY;
            if (IsYAxisLog && min > 0 && max > 0)
            {
                double factor = Math.Pow(max / min, share);
                max *= factor;
                if (!modifierDown)
                    min *= factor;
            }
            else
            {
                double shift = (max - min) * share;
                max += shift;
                if (!modifierDown)
                    min += shift;
            }

            if (max > min)
                SetAxis(min, max);
        }

        #endregion

        #region Series

        public ObservableCollection<GraphSegmentData> GraphSegmentDataPoints { get; } = new ObservableCollection<GraphSegmentData>();

        /// <summary>History and projections of other cases, qualifiers and scenarios, drawn but not edited.</summary>
        public ObservableCollection<CaseSeriesData> NonEditableSegments { get; } = new ObservableCollection<CaseSeriesData>();

        public SeriesData HistoryData { get; set; } = new SeriesData();

        /// <summary>Points added by hand in multi-point and cull-data modes.</summary>
        public SeriesData DynamicEditData { get; } = new SeriesData();

        public SeriesData HistorySymbolPoints { get; } = new SeriesData();
        public SeriesData DailySymbolPoints { get; } = new SeriesData();
        public SeriesData ProjectionSymbolPoints { get; } = new SeriesData();

        public bool ShowHistorySymbols => GraphHistory && GetHistSym() && HistorySymbolPoints.Any();
        public bool ShowDailySymbols => PlotDaily && GetHistSym() && DailySymbolPoints.Any();
        public bool ShowProjectionSymbols => GraphForecast && GetProjSym(false) && ProjectionSymbolPoints.Any();

        public bool ShowEndPointLabel => GraphEndLabel || GraphManager.ForceEndpointLabels;

        public string EndPointLabel => string.IsNullOrEmpty(HistoryData?.EndPointLabel) ? Label : HistoryData.EndPointLabel;

        public Point? WalkPointPosition
        {
            get => _walkPointPosition;
            set { _walkPointPosition = value; OnPropertyChanged(nameof(WalkPointPosition)); }
        }

        public string GetProductSeriesName(SegmentDataType segmentType = SegmentDataType.Projections) => $"{UniqueKey}_{segmentType}";

        public void AssignHistoryData(List<double> xValues, List<double> yValues)
        {
            HistoryData.AssignData(xValues, yValues);
            OnPropertyChanged(nameof(HistoryData));
        }

        public void AddHistoryCaseSeriesData(CaseSeriesData caseSeriesData)
        {
            if (caseSeriesData == null)
                return;

            var old = NonEditableSegments.Where(s => s.CaseId == caseSeriesData.CaseId && s.IsHistory == caseSeriesData.IsHistory
                                                     && s.IsDailyData == caseSeriesData.IsDailyData && s.IsTestData == caseSeriesData.IsTestData
                                                     && s.ScenarioId == caseSeriesData.ScenarioId && s.QualifierId == caseSeriesData.QualifierId
                                                     && s != caseSeriesData).ToList();
            foreach (var series in old)
                NonEditableSegments.Remove(series);

            if (!NonEditableSegments.Contains(caseSeriesData))
                NonEditableSegments.Add(caseSeriesData);
        }

        public CaseSeriesData GetNewTestHistorySeriesData(int caseId) =>
            new CaseSeriesData(this, caseId, isHistory: true, isTestData: true, completionId: CompletionId);

        public CaseSeriesData GetNewDailyHistorySeriesData(int caseId) =>
            new CaseSeriesData(this, caseId, isHistory: true, isDailyData: true);

        public void RemoveDailyHistorySeriesData(int caseId)
        {
            foreach (var series in NonEditableSegments.Where(s => s.CaseId == caseId && s.IsDailyData).ToList())
                NonEditableSegments.Remove(series);
            DailySymbolPoints.Clear();
        }

        /// <summary>
        /// Stores the points of one segment (or, with no segment, of the whole projection) in the
        /// series the chart draws, reusing the series already held for the segment.
        /// </summary>
        public void AddSegmentData(GraphViewModel graph, GraphProductViewModel product, SegmentViewModel segment, List<double> xValues, List<double> yValues, bool isZeroSegment = false)
        {
            int segmentIndex = segment?.SegmentIndex ?? 0;
            var segmentType = segment?.SegmentType ?? Projection_TypesEnum.None;
            int segmentId = segment?.Segment?.SegId ?? -1;

            var segmentData = GraphSegmentDataPoints.FirstOrDefault(s => s.SegmentIndex == segmentIndex && s.SegmentType == segmentType && s.IsZeroSegment == isZeroSegment);
            if (segmentData == null)
            {
                segmentData = new GraphSegmentData(product ?? this, segmentType, segmentIndex, segmentId, isZeroSegment);
                GraphSegmentDataPoints.Add(segmentData);
            }

            segmentData.AssignData(xValues, yValues, NeedsSurrogate, segment?.DeckProjectionList);
        }

        public void ClearSegmentData()
        {
            GraphSegmentDataPoints.Clear();
            ProjectionSymbolPoints.Clear();
        }

        public void RedrawSegments()
        {
            foreach (var segmentData in GraphSegmentDataPoints)
                segmentData.Update();
            OnPropertyChanged(nameof(GraphSegmentDataPoints));
        }

        public void AddProjectionSymbolsSeriesPoints(List<double> xValues, List<double> yValues, DateTime graphStartDate)
        {
            ProjectionSymbolPoints.AssignData(xValues, yValues);
            OnPropertyChanged(nameof(ProjectionSymbolPoints));
        }

        public void AddHistorySymbolsSeriesPoints(List<double> xValues, List<double> yValues, DateTime graphStartDate)
        {
            HistorySymbolPoints.AssignData(xValues, yValues);
            OnPropertyChanged(nameof(HistorySymbolPoints));
        }

        #endregion

        #region Segments on the chart

        public bool IsSelectedInRibbon => ReferenceEquals(GraphManager.ActiveProduct, this);

        public int GetSelectedSegmentIndex()
        {
            var graph = Graph;
            return graph != null && ReferenceEquals(graph.SelectedProduct, this) ? graph.SelectedSegmentIndex : -1;
        }

        public void SelectSegment(GraphSegmentData segmentData, int? selectedDeckIndex, bool forceSelect = false)
        {
            if (segmentData == null || segmentData.SegmentIndex < 0 || segmentData.SegmentIndex >= Segments.Count)
                return;

            if (!forceSelect && GetSelectedSegmentIndex() == segmentData.SegmentIndex && selectedDeckIndex == null)
                return;

            GraphManager.SelectSegment(Segments[segmentData.SegmentIndex], false, selectedDeckIndex.HasValue);
        }

        private GraphSegmentData GetSegmentData(int segmentIndex) =>
            GraphSegmentDataPoints.FirstOrDefault(s => s.SegmentIndex == segmentIndex && !s.IsZeroSegment)
            ?? GraphSegmentDataPoints.FirstOrDefault(s => s.SegmentIndex == segmentIndex);

        public Point? GetSegmentMidpoint(int segmentIndex, int? deckIndex = null)
        {
            SeriesData points = GetSegmentData(segmentIndex);
            if (points != null && deckIndex.HasValue && ((GraphSegmentData)points).Children != null)
                points = ((GraphSegmentData)points).Children.FirstOrDefault(c => c.DeckIndex == deckIndex.Value) ?? points;

            if (points == null || points.Count == 0)
                return null;

            var middle = points.FirstOrDefault(p => p.IsMiddleIndex) ?? points[points.Count / 2];
            return middle.GetPoint();
        }

        /// <summary>The selected segment's bend (its middle point), when the product has a selected segment drawn.</summary>
        public Point? GetSelectedSegmentBendPoint()
        {
            int index = GetSelectedSegmentIndex();
            if (index < 0)
                return null;

            var bend = GetSegmentData(index)?.FirstOrDefault(p => p.IsMiddleIndex);
            return bend?.GetPoint();
        }

        public bool GetBendXPos(out double bendXPos)
        {
            var bend = GetSelectedSegmentBendPoint();
            bendXPos = bend?.X ?? 0;
            return bend.HasValue;
        }

        public void SetZoomBendDate(bool zoomed)
        {
            Zoomed = zoomed;
            UpdateAxisLabels(zoomed);
        }

        public bool GetDeckIndices(ref GraphSegmentData segment, ref List<int> deckIndices)
        {
            if (segment?.Children == null)
                return false;

            deckIndices = segment.Children.Select(c => c.DeckIndex).ToList();
            return deckIndices.Count > 0;
        }

        /// <summary>
        /// Segments partly off the plot are moved by surrogate handles (true while the product
        /// needs them). Scheduled and deck segments only move up and down, by their middle handle.
        /// </summary>
        public bool SegmentSupportsSurrogateHandles(int segmentIndex, out bool middleHandleOnly)
        {
            middleHandleOnly = false;
            var segment = GetSegment(segmentIndex);
            if (segment == null || !NeedsSurrogate)
                return false;

            middleHandleOnly = segment.SegmentType == Projection_TypesEnum.Proj_ProjSched || segment.SegmentType == Projection_TypesEnum.Proj_DeckProjection;
            return true;
        }

        #endregion

        #region Display attributes

        /// <summary>Reads the product's colours, lines and symbols, and builds its label (cum, completion, stream and interest included).</summary>
        public void LoadProductSettings()
        {
            ProductData = this.GetAvailableProductData(ProductDataType);
            Label = ProductsUtil.GetProductLabel(ProductName, ProductId, PlotCum ? GraphProdTypeEnum.Cum : ProductDataType,
                ProductType, CompletionId, StreamId, StreamCategoryId, StreamInterest);
        }

        public bool GetProjOverHist() => ProductData?.ProjOverHist ?? false;

        public bool GetHistSym() => ProductData?.HistSym ?? false;

        public bool GetProjSym(bool isDaily) => ProductData?.ProjSym ?? false;

        public int GetProductSymbol(bool isDaily) => ProductData?.ProductSymbol ?? 0;

        public int GetProductLine(bool isDaily) => ProductData?.ProductLine ?? 0;

        public int GetProductPLine(bool isDaily) => ProductData?.ProductPLine ?? 0;

        public Brush GetProductColor(bool isDaily) => new SolidColorBrush(ProductData?.ProductColor ?? Colors.Black);

        public Brush GetPrintColor(bool isDaily) => new SolidColorBrush(ProductData?.PrintColor ?? Colors.Black);

        public bool ProductHasProjection() => HasSegments;

        public bool IsGroupCase() => Model.CaseData?.IsGroupCase() ?? false;

        public void OnEditProductTitle()
        {
            GraphManager.EditGraphTitles(Graph);
        }

        #endregion

        #region Saving

        /// <summary>Writes the product's stored settings through the graph when they changed.</summary>
        public void SaveGraphProduct()
        {
            if (!IsNew && !GraphProductDataIsDirty)
                return;

            // An auto-scaled product keeps its unset (-1) limits, so its range is worked out again next time.
            if (!MinMaxIsAutoScale)
            {
                Data.MinY = UnzoomedYVals.YMin;
                Data.MaxY = UnzoomedYVals.YMax;
            }
            if (IsNew)
                Model.AddGraphProductData(Data);
            else
                Model.SaveGraphProductData(Data);
            CopyTo(Data, _savedData);
        }

        /// <summary>Writes the settings the graph changes by itself (order, limits), without marking the graph changed.</summary>
        public void SilentSaveProduct()
        {
            Model.SavePartialGraphProductData(Data);
            CopyTo(Data, _savedData);
        }

        public void Delete()
        {
            Model.RemoveGraphProductData(Data);
        }

        public void UpdateMinMaxHistDates() => UpdateMinMaxDates(true);

        /// <summary>Reads the product's history, projection and form dates from the engine; without reload only when it has none yet.</summary>
        public void UpdateMinMaxDates(bool reload)
        {
            if (!reload && MinHistoryDate.DateIsValid())
                return;

            if (CaseEco.Instance.GetProdDates(CaseId, ScenarioId, 0, ProductId, false, out ProdDates prodDates))
                UpdateMinMaxDates(prodDates);
        }

        public void Dispose()
        {
            GraphSegmentDataPoints.Clear();
            NonEditableSegments.Clear();
            HistoryData.Clear();
            DynamicEditData.Clear();
            HistorySymbolPoints.Clear();
            DailySymbolPoints.Clear();
            ProjectionSymbolPoints.Clear();
            AxisLabels.Clear();
        }

        private static GraphProductData Copy(GraphProductData data)
        {
            var copy = new GraphProductData();
            CopyTo(data, copy);
            return copy;
        }

        private static void CopyTo(GraphProductData from, GraphProductData to)
        {
            foreach (var property in typeof(GraphProductData).GetProperties().Where(p => p.CanRead && p.CanWrite))
                property.SetValue(to, property.GetValue(from));
        }

        private static bool SameSettings(GraphProductData a, GraphProductData b) =>
            typeof(GraphProductData).GetProperties().Where(p => p.CanRead && p.Name != nameof(GraphProductData.Status))
                .All(p => Equals(p.GetValue(a), p.GetValue(b)));

        #endregion
    }
}
