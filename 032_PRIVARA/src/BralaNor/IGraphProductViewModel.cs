/*
 * Sets out what a graphed product exposes to the graph. This covers its segment, history, daily
 * and projection symbol series, and its product, completion and stream identity. It also covers
 * its Y axis state, with zoomed, biggie-sized and unzoomed ranges and log settings, and segment
 * selection with surrogate handles. Change notification goes through PropertyChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Graphics;
using PRIVARA.Graphics.ViewModels;

namespace BralaNor
{
    public interface IGraphProductViewModel
    {
        ObservableCollection<GraphSegmentData> GraphSegmentDataPoints { get; }
        ObservableCollection<CaseSeriesData> NonEditableSegments { get; }
        ObservableCollection<YAxisLabel> AxisLabels { get; }
        SeriesData HistoryData { get; set; }
        SeriesData DynamicEditData { get; }
        int ProductId { get; }
        int CompletionId { get; }
        GraphProdTypeEnum ProductDataType { get; }
        int StreamId { get; }
        Stream_InterestEnum StreamInterest { get; }
        bool SupportsSegmentEditing { get; }
        string Label { get; }
        /// <summary>
        /// With no argument, the series name is looked up for the Projections segment type.
        /// </summary>
        string GetProductSeriesName(SegmentDataType segmentType = SegmentDataType.Projections);
        TitlePositionEnum TitlePosition { get; }
        int ProductOrder { get; }
        /// <summary>
        /// Three separate min/max Y pairs are held, for the zoomed, biggie-sized and unzoomed
        /// views, alongside the Zoomed and BiggieSized flags.
        /// </summary>
        GraphProductViewModel.MinMaxY ZoomedYVals { get; set; }
        GraphProductViewModel.MinMaxY BiggieYVals { get; set; }
        GraphProductViewModel.MinMaxY UnzoomedYVals { get; set; }
        bool BiggieSized { get; set; }
        bool Zoomed { get; set; }
        double MinY { get; }
        double MaxY { get; }
        DayFactorEnum DayFactor { get; }
        double YConversionFactor { get; }
        bool IsYAxisLog { get; }
        bool IsXAxisLog { get; }
        int NumberOfLogCycles { get; }
        int XLogCycles { get; }
        bool ShowEndPointLabel { get; }
        string EndPointLabel { get; }
        /// <summary>
        /// WalkPointPosition, GetSelectedSegmentBendPoint and GetSegmentMidpoint return a nullable
        /// Point, so callers must handle the case with no point.
        /// </summary>
        Point? WalkPointPosition { get; }
        bool ShowHistorySymbols { get; }
        SeriesData HistorySymbolPoints { get; }
        bool ShowDailySymbols { get; }
        SeriesData DailySymbolPoints { get; }
        bool ShowProjectionSymbols { get; }
        SeriesData ProjectionSymbolPoints { get; }
        int GetProductSymbol(bool isDaily);
        bool ProductHasProjection();
        /// <summary>
        /// This event has the same shape as INotifyPropertyChanged's, so a view model implementing
        /// both can satisfy it with one event.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// selectedDeckIndex is nullable, so a segment can be selected without a deck, and
        /// forceSelect defaults to false.
        /// </summary>
        void SelectSegment(GraphSegmentData segmentData, int? selectedDeckIndex, bool forceSelect = false);
        Point? GetSelectedSegmentBendPoint();
        string GetYAxisLabel();
        Brush GetYAxisColor(bool isPrint, bool isDaily = false);
        void UpdateAxisLabels(bool zoomed = false);
        void OnEditProductTitle();
        void ResetAxis();
        void ResetAxisUnzoom();
        void SetAxis(double min, double max);
        void ScrollAxis(double origYPos, double yPos, bool modifierDown);
        PlotMethodEnum PlotMethod { get; }
        bool IsSelectable { get; }
        GraphStyleEnum GraphStyle { get; }
        void SetMouseDownInfo(double yPos);
        Point? GetSegmentMidpoint(int segmentIndex, int? deckIndex = null);
        int GetSelectedSegmentIndex();
        bool GraphHistory { get; }
        bool PlotDaily { get; }
        int GetProductLine(bool isDaily);
        int GetProductPLine(bool isDaily);
        bool IsNonBaseProduct { get; }
        bool GraphForecast { get; }
        bool IsGroupCase();
        /// <summary>
        /// Dispose is declared here instead of through IDisposable, so a using statement cannot be
        /// applied to a variable of this interface type.
        /// </summary>
        void Dispose();
        long UniqueKey { get; }
        bool NeedsSurrogate { get; }
        /// <summary>
        /// Both arguments are passed by ref, so the implementation may replace the segment and the
        /// list instance as well as change their contents; a bool is returned beside them.
        /// </summary>
        bool GetDeckIndices(ref GraphSegmentData segment, ref List<int> deckIndices);
        void RedrawSegments();
        /// <summary>
        /// GetBendXPos and SegmentSupportsSurrogateHandles pass values back through out parameters,
        /// which C# requires the implementation to assign even when it returns false.
        /// </summary>
        bool GetBendXPos(out double bendXPos);
        void SetZoomBendDate(bool zoomed);
        bool SegmentSupportsSurrogateHandles(int segmentIndex, out bool middleHandleOnly);
        bool IsSelectedInRibbon { get; }
    }
}
