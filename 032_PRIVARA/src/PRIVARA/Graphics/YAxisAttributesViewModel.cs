/*
 * Singleton view model behind the Y-axis settings of the graph held by GraphManager.ActiveGraph.
 * It keeps pending selections for axis type, log cycles, vertical units and daily-volume mode, and
 * one YAxisAttributesProduct limit editor per product. Initialize copies the graph's values in and
 * rebuilds the editors. The axis-type, log-cycle and unit setters call ReloadLimits to recompute
 * every editor's min and max, except while _initializing is set. SaveChanges writes the values
 * that differ back to the graph, saves dirty editors and reports whether a rebuild is needed.
 * Enabled-state properties read the active graph live, combined with the editability found by the
 * last Initialize.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.Toolbar;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Graphics.YAxis;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;

using Classes = PRIVARA.ViewModels.Classes.Utils;

namespace PRIVARA.Graphics
{
    public class YAxisAttributesViewModel : NotifiableDataViewModel, IGraphPropertyViewModel
    {
        /// <summary>
        /// While true, the axis-type, log-cycle and units setters skip ReloadLimits. The
        /// constructor, Initialize and ReloadLimits set it and reset it in finally blocks.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// Assigned only in Initialize, so before the first Initialize every property that returns
        /// it reports false.
        /// </summary>
        private bool _activeGraphCanBeModified;
        private AxisTypeEnum _yAxisTypeListSelectedValue;
        private int _YlogCycleListSelectedValue;
        private byte _verticalUnitsListSelectedValue;
        private int _dailyVolumesSelectedValue;
        private bool _dailyVolumesComboIsVisible;
        /// <summary>
        /// Volatile for the double-checked locking in Instance.
        /// </summary>
        private static volatile YAxisAttributesViewModel _vm;

        /// <summary>
        /// Protected, so instances come only through Instance. It fills the choice lists and takes
        /// initial selections from the active graph when there is one. The finally block clears
        /// _initializing even if a step throws.
        /// </summary>
        protected YAxisAttributesViewModel()
        {
            try
            {
                _initializing = true;
                YAxisTypeList = new ObservableCollection<YAxisTypeItem>
                {
                    new YAxisTypeItem(AxisTypeEnum.Linear, Properties.Resources.AxisTypeEnum_Linear),
                    new YAxisTypeItem(AxisTypeEnum.Log, Properties.Resources.AxisTypeEnum_Log)
                };
                DailyVolumesList = new ObservableCollection<DailyVolumes>
                {
                    new DailyVolumes((int)DailyVolumes.DailyVol.CalendarDay, "Calendar Day"),
                    new DailyVolumes((int)DailyVolumes.DailyVol.NormalizedMonth, "Normalized Month"),
                    new DailyVolumes((int)DailyVolumes.DailyVol.DaysOn, "Days On")
                };
                // Only indexes 0 to 2 are accepted, matching the three DailyVol entries. Anything
                // else, for example 5, falls back to CalendarDay.
                DailyVolumesSelectedValue = (GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.GraphData != null && GraphManager.ActiveGraph.GraphData.DailyVolumeIndex >= 0 && GraphManager.ActiveGraph.GraphData.DailyVolumeIndex <= 2) ? GraphManager.ActiveGraph.GraphData.DailyVolumeIndex : (int)DailyVolumes.DailyVol.CalendarDay;
                if (GraphManager.ActiveGraph != null)
                {
                    // The graph type encodes both axis types, and only the Y part is used here.
                    GraphViewModel.GraphTypeToAxisTypeEnums(GraphManager.ActiveGraph.GraphType, out _, out var yAxisType);
                    YAxisTypeListSelectedValue = yAxisType;
                }
                else
                {
                    YAxisTypeListSelectedValue = YAxisTypeList.First().Id;
                }
                YLogCycleList = new ObservableCollection<LogCycleItem>();
                // Offers 1 to 10 cycles, each with its number as the label.
                for (byte i = 1; i <= 10; i++)
                {
                    YLogCycleList.Add(new LogCycleItem(i, i.ToString()));
                }
                if (GraphManager.ActiveGraph != null)
                {
                    // The log-cycle setter also writes TempYLogCycles into the active graph, even
                    // during construction.
                    YLogCycleListSelectedValue = GraphManager.ActiveGraph.GraphData.NumLogCycles;
                }
                VerticalUnitsList = new ObservableCollection<VerticalUnitsItem>
                {
                    new VerticalUnitsItem((int)GraphBaseUnitEnum.VolPerDay, Properties.Resources.BaseUnitEnum_Daily),
                    new VerticalUnitsItem((int)GraphBaseUnitEnum.VolPerMonth, Properties.Resources.BaseUnitEnum_Monthly)
                };
                // The units setter sets DailyVolumesComboIsVisible to true whenever this value
                // differs from the field's initial zero.
                VerticalUnitsListSelectedValue = (byte)GraphBaseUnitEnum.VolPerMonth;

                ProductsList = new ObservableCollection<YAxisAttributesProduct>();

                RescaleAllCommand = new DelegateCommand(RescaleAll);
            }
            finally
            {
                _initializing = false;
            }
        }

        /// <summary>
        /// Refreshes all selections and editors from the active graph. With no graph it only
        /// disables editing, and the finally block still runs.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (GraphManager.ActiveGraph == null)
                {
                    _activeGraphCanBeModified = false;
                    return;
                }
                _initializing = true;
                MouseManager.SetCursor(true);
                var graph = GraphManager.ActiveGraph;
                // Editing is allowed only when this check passes for the definition's user and
                // template. The result drives the enabled-state properties.
                _activeGraphCanBeModified = GraphTemplateManager.GraphCanBeModifiedAndNoTemplateApplied(graph.GraphData.GraphDefinitionData.UserId, graph.GraphData.GraphDefinitionData.GraphTemplateId);

                GraphViewModel.GraphTypeToAxisTypeEnums(graph.GraphType, out _, out var yAxisType);
                YAxisTypeListSelectedValue = yAxisType;
                YLogCycleListSelectedValue = graph.GraphData.NumLogCycles;
                VerticalUnitsListSelectedValue = graph.GraphData.BaseUnit;
                // Uses the same 0 to 2 range check as the constructor.
                DailyVolumesSelectedValue = (GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.GraphData != null && GraphManager.ActiveGraph.GraphData.DailyVolumeIndex >= 0 && GraphManager.ActiveGraph.GraphData.DailyVolumeIndex <= 2) ? GraphManager.ActiveGraph.GraphData.DailyVolumeIndex : (int)DailyVolumes.DailyVol.CalendarDay;
                // Runs with _initializing still true, so the assignments above trigger no
                // ReloadLimits.
                BuildProductList();
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so selections set before the failure
                // remain.
                LogCl.Instance.GraphLogError(PRIVARA.Constants.Extensions.ExceptionInfo(ex, true), true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
            }
            finally
            {
                // These properties are computed getters without setters, so the view learns of
                // changes only through these explicit notifications. YAxisLimitsEnabled and
                // ModelAppliedTooltip are not raised here.
                RaisePropertyChanged("YAxisSetAttributesButtonEnabled");
                RaisePropertyChanged("YAxisFormatComboEnabled");
                RaisePropertyChanged("YAxisLogCyclesEnabled");
                RaisePropertyChanged("YAxisVerticalUnitsEnabled");
                MouseManager.SetCursor(false);
                _initializing = false;
            }
        }

        public bool CanSaveChanges()
        {
            // Always true, and TabHasError always reports no error, so this tab never blocks a
            // save.
            return true;
        }

        public GraphPropertyViewModelSaveFlag SaveChanges()
        {
            if (GraphManager.ActiveGraph == null)
            {
                // With no graph there is nothing to write, and success is reported.
                return GraphPropertyViewModelSaveFlag.SaveSuccessful;
            }
            // -1 discards the pending log-cycle count, so BuildProductList falls back to
            // NumLogCycles because only positive temp values are used.
            GraphManager.ActiveGraph.YAxisLabelsData.TempYLogCycles = -1;
            bool dataChanged = false;
            var graph = GraphManager.ActiveGraph;
            GraphViewModel.GraphTypeToAxisTypeEnums(graph.GraphType, out var curXAxisType, out var curYAxisType);
            if (YAxisTypeListSelectedValue != curYAxisType)
            {
                dataChanged = true;
                // The current X-axis type is kept, and only the Y part of the graph type changes.
                graph.GraphType = GraphViewModel.XandYAxisTypeToGraphType(curXAxisType, YAxisTypeListSelectedValue);
            }
            if (graph.GraphData.NumLogCycles != (byte)YLogCycleListSelectedValue)
            {
                dataChanged = true;
                // NumLogCycles is a byte, so the selected int is narrowed here and in the
                // comparison above.
                graph.GraphData.NumLogCycles = (byte) YLogCycleListSelectedValue;
            }
            if (graph.GraphData.BaseUnit != VerticalUnitsListSelectedValue)
            {
                dataChanged = true;
                graph.GraphData.BaseUnit = VerticalUnitsListSelectedValue;
                foreach (var product in graph.Products)
                {
                    // A change of base unit changes each product's day factor, so every product is
                    // reinitialized.
                    graph.YAxisLabelsData.InitializeDayFactor(product);
                }
            }

            if (graph.GraphData.DailyVolumeIndex != DailyVolumesSelectedValue)
            {
                dataChanged = true;
                graph.GraphData.DailyVolumeIndex = DailyVolumesSelectedValue;
            }
            if (dataChanged)
            {
                // The definition is persisted only in Default output mode, and the graph is marked
                // dirty only when it is not fitted to the window.
                if (graph.Output == GraphOutputMode.Default)
                {
                    graph.GraphData.SaveGraphDefinitionData(false);
                    if (!graph.GraphData.FitToWindow)
                    {
                        GraphManager.IsDirty = true;
                    }
                }

                // Cached segment values depend on the settings just changed, so both caches are
                // cleared, passing null.
                CacheSegmentValues.ClearCachedSegmentValues(null);
                CacheSegmentValues.ClearCachedCumSegmentValues(null);
            }

            // Editor saves run after the block above, so a change made only in the editors returns
            // RebuildGraph without saving the definition or clearing the caches.
            foreach (var product in ProductsList)
            {
                if (product.IsDirty)
                {
                    product.Save();
                    dataChanged = true;
                }
            }
            if (graph.SelectedSegment != null)
            {
                // The segment editor is notified whenever a segment is selected, even if nothing
                // changed.
                if (GraphManager.Editor.SelectedSegmentEditor is SegmentEditorViewModel selectedSegmentEditor)
                    selectedSegmentEditor.OnDeclineValueChanged();
            }

            if (dataChanged)
            {
                // Any graph-level or editor change asks the caller to rebuild the graph.
                return GraphPropertyViewModelSaveFlag.RebuildGraph;
            }

            return GraphPropertyViewModelSaveFlag.SaveSuccessful;
        }

        /// <summary>
        /// Passes reset to every editor in list order.
        /// </summary>
        public void UpdateHistoryPlotList(bool reset)
        {
            for (int i = 0; i < ProductsList.Count; ++i)
            {
                ProductsList[i].UpdateSelectedHistoryMethod(reset);
            }
        }

        /// <summary>
        /// Recomputes the limits of every editor, or only the one whose CorpProductId equals
        /// productId when productId is positive. A divisor of 1 recomputes limits from the data,
        /// and any other divisor rescales the user's current limits for a unit change.
        /// logCycleChange selects the log-cycle path, and yConversionFactor is passed on to
        /// BuildLimitsLists.
        /// </summary>
        public void ReloadLimits(double divisor, bool logCycleChange = false, int productId = -1, double yConversionFactor = 1)
        {
            if (GraphManager.ActiveGraph == null)
            {
                return;
            }
            try
            {
                _initializing = true;
                MouseManager.SetCursor(true);
                GraphViewModel graph = GraphManager.ActiveGraph;
                // Uses the pending selection, not the graph's saved type.
                bool isLog = YAxisTypeListSelectedValue == AxisTypeEnum.Log;
                foreach (var product in ProductsList)
                {
                    var localDivisor = divisor;
                    if (productId <= 0 || productId == product.CorpProductId)
                    {
                        // Editors without a matching graph product keep their limits unchanged.
                        var gpvm = graph.Products.FirstOrDefault(p => p.ProductId == product.CorpProductId);
                        if (gpvm != null)
                        {
                            double min = product.MinY;
                            double max = product.MaxY;
                            // Log-cycle path. With 0 cycles the limits are computed from the data.
                            // Otherwise the span is fixed at 10^cycles: both limits 0 with 3
                            // cycles give 1 to 1000, min 0 and max 5000 with 2 cycles give 50 to
                            // 5000, and min 10 with 3 cycles gives 10 to 10000.
                            if (isLog && logCycleChange)
                            {
                                if (YLogCycleListSelectedValue == 0)
                                {
                                    graph.YAxisLabelsData.GetProductMinMax(product.SelectedProduct, isLog, YLogCycleListSelectedValue, graph.YAxisLabelsData.GetDayFactorFromBaseUnit(product.SelectedProduct, VerticalUnitsListSelectedValue), out min, out max);
                                }
                                else if (Classes.NumberEqualsZero(min))
                                {
                                    if (Classes.NumberEqualsZero(max))
                                    {
                                        min = 1;
                                        max = min * Math.Pow(10, YLogCycleListSelectedValue);
                                    }
                                    else
                                    {
                                        min = max / Math.Pow(10, YLogCycleListSelectedValue);
                                    }
                                }
                                else
                                {
                                    max = min * Math.Pow(10, YLogCycleListSelectedValue);
                                }
                            }
                            else if (Classes.NumberEquals(localDivisor, 1))
                            {
                                // A divisor of 1 recomputes the limits from the data, using the
                                // day factor of the pending vertical unit.
                                graph.YAxisLabelsData.GetProductMinMax(product.SelectedProduct, isLog, YLogCycleListSelectedValue, graph.YAxisLabelsData.GetDayFactorFromBaseUnit(product.SelectedProduct, VerticalUnitsListSelectedValue), out min, out max);
                            }
                            else
                            {
                                try
                                {
                                    if (isLog)
                                    {
                                        // Log limits are held as strings. If one does not parse,
                                        // the graph product's stored limit is used.
                                        if (!double.TryParse(product.SelectedMinLogValue, out min))
                                        {
                                            min = gpvm.MinY;
                                        }
                                        if (!double.TryParse(product.SelectedMaxLogValue, out max))
                                        {
                                            max = gpvm.MaxY;
                                        }
                                    }
                                    else
                                    {
                                        min = product.SelectedMinLinearValue;
                                        max = product.SelectedMaxLinearValue;
                                    }

                                    // Scalar, ratio and well-count products are not divided and
                                    // keep their limits.
                                    if (gpvm.ProductType != Product_TypesEnum.Scalar && gpvm.ProductType != Product_TypesEnum.Ratio && gpvm.ProductType != Product_TypesEnum.Well_Count)
                                    {
                                        // Rescales for the unit switch. Switching to VolPerDay
                                        // uses divisor 10, so 3000 becomes 300, and switching to
                                        // monthly uses 0.1, so 300 becomes 3000.
                                        min /= localDivisor;
                                        max /= localDivisor;
                                    }
                                }
                                catch
                                {
                                    // Any failure while reading or scaling the selected limits
                                    // falls back to limits computed from the data.
                                    graph.YAxisLabelsData.GetProductMinMax(product.SelectedProduct, isLog, YLogCycleListSelectedValue, graph.YAxisLabelsData.GetDayFactorFromBaseUnit(product.SelectedProduct, VerticalUnitsListSelectedValue), out min, out max);
                                }
                            }

                            // The editor rebuilds its choice lists from the final min and max.
                            product.BuildLimitsLists(min, max, isLog, yConversionFactor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GraphLogError(PRIVARA.Constants.Extensions.ExceptionInfo(ex, true), true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
            }
            finally
            {
                MouseManager.SetCursor(false);
                // Cleared even after a logged exception, so later setter calls reload again.
                _initializing = false;
            }
        }

        /// <summary>
        /// Rebuilds ProductsList from SelectProductViewModel's selection when it is non-null, and
        /// otherwise from the active graph's products. Both paths need an active graph.
        /// </summary>
        private void BuildProductList()
        {
            ProductsList.Clear();
            if (SelectProductViewModel.Instance.SelectedProducts != null)
            {
                System.Collections.Generic.List<GraphProductViewModel> productsAdded = new System.Collections.Generic.List<GraphProductViewModel>();
                foreach (SelectedGraphProduct selProduct in SelectProductViewModel.Instance.SelectedProducts)
                {
                    // First find the selected product
                    if (selProduct.GraphProduct == null)
                    {
                        // New product, needs to be created
                        var newProductId = SelectProductViewModel.Instance.SelectedProducts.Min(p => p.GraphProductId);
                        newProductId--;    // ensure that new products have unique negative numbers
                        // The new id is one below the current minimum. For example, a minimum of
                        // -1 gives -2.
                        selProduct.CreateNewProduct (newProductId, GraphManager.ActiveGraph.GraphData);
                    }
                    else if (selProduct.NeedsReload)
                    {
                        // Existing product, need to recreate (reload from disk) because product type has changed.
                        selProduct.CreateNewProduct(selProduct.GraphProductId, GraphManager.ActiveGraph.GraphData);
                        // Cleared so later rebuilds do not reload this product again.
                        selProduct.NeedsReload = false;
                    }

                    // become defensive to ensure that only one instance of the same GraphProduct in SelectedProducts is processed
                    if (!productsAdded.Any(p => p.UniqueKey == selProduct.GraphProduct.UniqueKey))
                    {
                        if (selProduct.GraphProduct.MinMaxIsAutoScale)
                        {
                            // A positive TempYLogCycles is a log-cycle count selected but not yet
                            // saved. It takes precedence so autoscaled limits match the pending
                            // choice.
                            var logCycles = GraphManager.ActiveGraph.YAxisLabelsData.TempYLogCycles > 0 ? GraphManager.ActiveGraph.YAxisLabelsData.TempYLogCycles : GraphManager.ActiveGraph.GraphData.NumLogCycles;
                            if (GraphManager.ActiveGraph.YAxisLabelsData.GetProductMinMax(selProduct.GraphProduct, GraphManager.ActiveGraph.IsYAxisLog(), logCycles, selProduct.GraphProduct.DayFactor, out var min, out var max))
                            {
                                // The limits are applied only when GetProductMinMax reports
                                // success, and otherwise the product keeps its current ones.
                                selProduct.GraphProduct.MinY = min;
                                selProduct.GraphProduct.MaxY = max;
                            }
                        }
                        // Create a new instance
                        BuildingProductList = true;
                        // BuildingProductList is true only for the duration of this constructor
                        // call.
                        YAxisAttributesProduct newVm = new YAxisAttributesProduct(selProduct.GraphProduct);
                        BuildingProductList = false;
                        // Invalid editors are dropped and not recorded in productsAdded, so a
                        // later duplicate of the same product is tried again.
                        if (newVm.IsValid)
                        {
                            ProductsList.Add(newVm);
                            productsAdded.Add(selProduct.GraphProduct);
                        }
                    }
                }
            }
            else
            {
                // This fallback path has no duplicate check.
                foreach (GraphProductViewModel product in GraphManager.ActiveGraph.Products)
                {
                    BuildingProductList = true;
                    YAxisAttributesProduct newVm = new YAxisAttributesProduct(product);
                    BuildingProductList = false;
                    if (newVm.IsValid)
                    {
                        ProductsList.Add(newVm);
                    }
                }
            }
        }

        public bool BuildingProductList { get; private set; }

        /// <summary>
        /// Runs each valid editor's RescaleCommand when its CanExecute allows it.
        /// </summary>
        private void RescaleAll()
        {
            foreach (var product in ProductsList)
            {
                if (product.IsValid)
                {
                    if (product.RescaleCommand.CanExecute(null))
                    {
                        product.RescaleCommand.Execute(null);
                    }
                }
            }
        }

        public bool TabHasError(out string error)
        {
            error = string.Empty;
            return false;
        }

        public void ReloadProductList()
        {
            BuildProductList();
        }

        /// <summary>
        /// Rebuilds the editors first, then returns their products in ProductsList order, leaving
        /// out products whose editor was invalid.
        /// </summary>
        public System.Collections.Generic.List<GraphProductViewModel> GetGraphProductList()
        {
            BuildProductList();
            var gpList = new System.Collections.Generic.List<GraphProductViewModel>();
            foreach (var product in ProductsList)
            {
                gpList.Add(product.SelectedProduct);
            }
            return gpList;
        }

        #region Properties

        public ObservableCollection<YAxisAttributesProduct> ProductsList { get; }

        #endregion

        #region ICommands Instances

        public ICommand RescaleAllCommand { set; get; }

        #endregion
        #region Controls state

        public bool YAxisSetAttributesButtonEnabled
        {
            // Reads the graph live, but editability comes from the last Initialize.
            get 
            {
                if (GraphManager.ActiveGraph == null)
                {
                    return false;
                }
                return _activeGraphCanBeModified;
            }
        }

        public bool YAxisFormatComboEnabled
        {
            get
            {
                if (GraphManager.ActiveGraph == null)
                {
                    return false;
                }
                else if (GraphManager.ActiveGraph.GraphData.FitToWindow)
                {
                    return false;
                }
                return _activeGraphCanBeModified;
            }
        }

        public bool YAxisLimitsEnabled
        {
            get
            {
                // Unlike the other enabled-state properties, this one ignores editability and
                // blocks limits only when a model is applied.
                return GraphManager.ActiveGraph == null || !GraphManager.ActiveGraph.IsModelApplied;
            }
        }

        public string ModelAppliedTooltip
        {
            get
            {
                if (GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.IsModelApplied)
                {
                    var graphTemplateName = GraphManager.ActiveGraph.GraphTemplateName;
                    // %1 becomes the settings title and %2 becomes the template name. Without an
                    // applied model the tooltip is null.
                    return UIResources.ModelAppliedTooltip.Replace("%1", UIResources.YAxisSettingsTitle).Replace("%2", graphTemplateName);
                }
                return null;
            }
        }

        public bool YAxisLogCyclesEnabled
        {
            get
            {
                if (GraphManager.ActiveGraph == null)
                {
                    return false;
                }
                else if (GraphManager.ActiveGraph.GraphData.FitToWindow)
                {
                    return false;
                }
                return _activeGraphCanBeModified;
            }
        }

        public bool YAxisVerticalUnitsEnabled
        {
            get
            {
                if (GraphManager.ActiveGraph == null)
                {
                    return false;
                }
                return _activeGraphCanBeModified;
            }
        }

        #region Daily Volumes
        /// <summary>
        /// VolumeIndex holds a DailyVol ordinal from 0 to 2, the same scale as
        /// GraphData.DailyVolumeIndex.
        /// </summary>
        public class DailyVolumes
        {
            public DailyVolumes(int id, string label)
            {
                VolumeIndex = id;
                Label = label;
            }
            public enum DailyVol
            {
                CalendarDay,
                NormalizedMonth,
                DaysOn,
            }

            public int VolumeIndex { get; set; }

            public string Label { get; set; }
        }
        #endregion
        public ObservableCollection<DailyVolumes> DailyVolumesList { get; }

        public int DailyVolumesSelectedValue
        {
            get
            {
                return _dailyVolumesSelectedValue;
            }
            set
            {
                // Notifies only on change and triggers no limit reload.
                if (_dailyVolumesSelectedValue != value)
                {
                    _dailyVolumesSelectedValue = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool DailyVolumesComboIsVisible
        {
            get => _dailyVolumesComboIsVisible;
            set
            {
                // In this class it is set only to true, by the units setter.
                if (_dailyVolumesComboIsVisible != value)
                {
                    _dailyVolumesComboIsVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// List of y axis types.
        /// </summary>
        public ObservableCollection<YAxisTypeItem> YAxisTypeList { get; }

        public AxisTypeEnum YAxisTypeListSelectedValue
        {
            get
            {
                return _yAxisTypeListSelectedValue;
            }
            set
            {
                if (_yAxisTypeListSelectedValue != value)
                {
                    _yAxisTypeListSelectedValue = value;
                    OnPropertyChanged();
                }
                // The reload with divisor 1 runs even when the value is unchanged, as long as the
                // view model is not initializing and a graph exists.
                if (!_initializing && GraphManager.ActiveGraph != null)
                {
                    ReloadLimits(1);
                }
            }
        }

        public ObservableCollection<LogCycleItem> YLogCycleList { get; }

        public int YLogCycleListSelectedValue
        {
            get
            {
                return _YlogCycleListSelectedValue;
            }
            set
            {
                if (_YlogCycleListSelectedValue != value)
                {
                    _YlogCycleListSelectedValue = value;
                    RaisePropertyChanged();
                }
                if (GraphManager.ActiveGraph != null)
                {
                    // Written on every set, even during initialization, so BuildProductList
                    // autoscales with the pending count.
                    GraphManager.ActiveGraph.YAxisLabelsData.TempYLogCycles = value;
                    if (!_initializing)
                    {
                        // Reloads through the log-cycle path of ReloadLimits.
                        ReloadLimits(1, true);
                    }
                }
            }
        }

        public ObservableCollection<VerticalUnitsItem> VerticalUnitsList { get; }

        public byte VerticalUnitsListSelectedValue
        {
            get
            {
                return _verticalUnitsListSelectedValue;
            }
            set
            {
                // This stays 1 unless the value actually changes outside initialization. A
                // same-value set therefore recomputes the limits from the data instead of
                // rescaling them.
                double localDivisor = 1;
                if (_verticalUnitsListSelectedValue != value)
                {
                    _verticalUnitsListSelectedValue = value;
                    RaisePropertyChanged();
                    DailyVolumesComboIsVisible = true;

                    if (!_initializing)
                    {
                        // VolPerDay gives 10 and any other unit gives 0.1. ReloadLimits divides
                        // the current limits by this value.
                        localDivisor = _verticalUnitsListSelectedValue == (int)GraphBaseUnitEnum.VolPerDay ? 10 : (double).1;
                    }
                }
                if (!_initializing && GraphManager.ActiveGraph != null)
                {
                    ReloadLimits(localDivisor);
                }
            }
        }

        /// <summary>
        /// Guards the creation of the singleton in Instance.
        /// </summary>
        private static readonly object StopLock = new object();

        #endregion

        #region IGraphPropertyViewModel
        public static YAxisAttributesViewModel Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists. The
                // constructor reads the graph that is active at first access, and later changes
                // come in through Initialize.
                if (_vm == null)
                {
                    lock (StopLock)
                    {
                        if (_vm == null)
                            _vm = new YAxisAttributesViewModel();
                    }
                }
                return _vm;
            }
        }

        #endregion
    }
}
