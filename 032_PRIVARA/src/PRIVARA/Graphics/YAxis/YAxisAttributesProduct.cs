/*
 * Edits the y-axis settings of one graph product and writes only the changed ones back to it. The
 * constructor copies the product's state into bindable properties through Load, and the first
 * value assigned to each tracked property becomes its baseline in _initialSettings. IsDirty and
 * Save compare current values with those baselines, so later edits count as changes and the values
 * from loading do not. Save copies changed values to the product, converts display limits back to
 * raw units and reloads the active graph's products. Rescale recomputes limits and the unit from
 * the product's data, then feeds them back through BuildLimitsLists and SelectedUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics.YAxis
{
    /// <summary>
    /// One instance per product row. It reads GraphManager.ActiveGraph and the
    /// YAxisAttributesViewModel and XAxisLimitsViewModel singletons, so those must exist while it
    /// is in use.
    /// </summary>
    public class YAxisAttributesProduct : NotifiableDataViewModel
    {
        private bool _showEndPointLabel;
        private bool _plotDaily;
        private bool _plotDailySupported;
        private bool _plotHistory;
        private bool _plotForecast;
        /// <summary>
        /// Each pair holds a unit label and its scale count, where a count n means values are shown
        /// divided by 1000^n. The list stays empty when the product has no scalable units.
        /// </summary>
        private List<Tuple<string, int>> _unitIds = new();
        private bool _plotForecastSupported;
        private bool _smooth;
        private bool _smoothSupported;
        /// <summary>
        /// Pairs each history plot-method label with its enum value, so the selected label can be
        /// mapped back when saving.
        /// </summary>
        private List<Tuple<string, PlotMethodEnum>> _historyMethodIds;
        private string _selectedHistoryMethod;
        private bool _historyMethodComboBoxIsEnabled;
        private string _selectedUnit;
        private bool _unitsDisplaySupported;
        private bool _unitsDisplayListIsEnabled;
        private bool _unitIsVariable;
        private List<string> _unitsDisplayList;
        /// <summary>
        /// Log-axis limit choices as label and value pairs in display units, one entry per power of
        /// ten. A single index, _selectedMinMaxLogValueIndex, selects from both lists.
        /// </summary>
        private List<Tuple<string, double>> _minLogIds;
        private List<Tuple<string, double>> _maxLogIds;
        /// <summary>
        /// Baseline value of each tracked property, keyed by property name. Only the first write
        /// for a name is stored.
        /// </summary>
        private readonly Dictionary<string, object> _initialSettings;
        private int _selectedMinMaxLogValueIndex;
        private double _selectedMinLinearValue;
        private double _selectedMaxLinearValue;
        private bool _isYAxisLog;
        private List<string> _minLogValues;
        private List<string> _maxLogValues;
        private bool _minMaxSupported;
        private List<string> _historyDisplayMethodList;

        public YAxisAttributesProduct(GraphProductViewModel product)
        {
            _initialSettings = new Dictionary<string, object>();
            // CanRescale only checks for an active graph and a product, so the command is enabled
            // whenever both exist.
            RescaleCommand = new DelegateCommand(Rescale, CanRescale);
            CorpProductId = product.ProductId;
            SelectedProduct = product;
            MinY = product.MinY;
            MaxY = product.MaxY;
            // Label has to be set before Load runs, because Load exits early when it is blank.
            Label = SelectedProduct.Label;
            Load();
        }

        /// <summary>
        /// Fills every editable property from SelectedProduct. Because these are the first
        /// assignments, they also become the baselines used by IsDirty and Save. IsValid stays
        /// false when the method returns early and is set false on an exception.
        /// </summary>
        public void Load()
        {
            if (GraphManager.ActiveGraph == null || SelectedProduct == null)
            {
                return;
            }
            try
            {
                // A negative product id or a blank label leaves all properties at their defaults
                // and IsValid false.
                if (CorpProductId < 0 || string.IsNullOrWhiteSpace(Label))
                {
                    return;
                }

                ShowEndPointLabel = SelectedProduct.GraphEndLabel;
                PlotDailySupported = GraphUtil.HasDaily(SelectedProduct);
                PlotDaily = PlotDailySupported && SelectedProduct.PlotDaily;
                PlotHistory = SelectedProduct.GraphHistory;
                var lin = SelectedProduct.LinearRegression;
                var nonBase = SelectedProduct.IsNonBaseProduct;
                // A normalize id counts only for monthly-scheduled products on a volume stream. In
                // every other case it is 0, so isNormal is false.
                var normalId = SelectedProduct.ProductDataType == GraphProdTypeEnum.MonthlySched && GraphUtil.IsVolumeStream(SelectedProduct.ProductType, SelectedProduct.StreamId, SelectedProduct.StreamCategoryId)
                    ? SelectedProduct.NormalizeId
                    : 0;
                var isNormal = normalId > 0;
                // Forecast plotting is offered only for a base product that is neither a linear
                // regression nor normalized. Otherwise PlotForecast is forced to false whatever
                // the product has stored.
                PlotForecastSupported = !lin && !nonBase && !isNormal;
                PlotForecast = PlotForecastSupported && SelectedProduct.GraphForecast;
                SmoothSupported = SelectedProduct.IsSmoothable;
                Smooth = SelectedProduct.SmoothEnabled;
                // Order matters here. The units list has to exist before BuildLimitsLists and
                // SelectPresetUnit, which both look up units by label.
                BuildHistoryDisplayMethodList();
                BuildUnitsDisplayList();
                BuildLimitsLists(SelectedProduct.MinY, SelectedProduct.MaxY, GraphManager.ActiveGraph.IsYAxisLog(), SelectedProduct.YConversionFactor);
                // Runs even after BuildUnitsDisplayList has chosen a unit, so the unit matching
                // the product's own label string wins when that string is in the list.
                SelectPresetUnit();
                IsValid = true;
            }
            catch (Exception e)
            {
                LogCl.Instance.GraphLogError(e, true, LogSubsysEnum.Graphics, LogLevelEnum.Error, 0, 0);
                IsValid = false;
            }
        }

        /// <summary>
        /// Always returns true, even when an exception is caught and logged. The product is
        /// persisted and the graph reloaded only if some setting changed and the product reports
        /// its data as dirty.
        /// </summary>
        public bool Save()
        {
            if (GraphManager.ActiveGraph == null || SelectedProduct == null)
            {
                return true;
            }
            try
            {
                var produtChanged = false;
                if (UnitsDisplaySupported)
                {
                    var selectedUnitCount = 0;
                    // An unknown or null unit label leaves selectedUnitCount at 0, which gives a
                    // conversion factor of 1.
                    var selectedUnit = _unitIds.FirstOrDefault(f => f.Item1 == SelectedUnit);
                    if (selectedUnit != null)
                    {
                        selectedUnitCount = selectedUnit.Item2;
                    }

                    // Switching to variable units enables auto-scale, and the fixed-unit code
                    // below is skipped. Switching to a fixed unit stores the scale count and
                    // disables auto-scale here; the block below then applies a changed unit.
                    var skipFurtherUnitsSettings = true;
                    if (SettingHasChanged(UnitIsVariable))
                    {
                        if (UnitIsVariable)
                        {
                            SelectedProduct.EnableAutoScale();
                            produtChanged = true;
                            skipFurtherUnitsSettings = false;
                        }
                        else
                        {
                            SelectedProduct.AutoScaleUnits = selectedUnitCount;
                            SelectedProduct.DisableAutoScale(selectedUnitCount);
                            produtChanged = true;
                        }
                    }

                    if (skipFurtherUnitsSettings && SettingHasChanged(SelectedUnit))
                    {
                        if (SelectedProduct.UnitScaleCount != selectedUnitCount)
                        {
                            SelectedProduct.UnitScaleCount = selectedUnitCount;
                        }
                        // Example: a scale count of 2 gives 1 / 1000^2 = 1e-6, so a raw 3,000,000
                        // is shown as 3.
                        var newYConverstionFactor = 1 / Math.Pow(1000, SelectedProduct.UnitScaleCount);
                        if (!Utils.NumberEquals(SelectedProduct.YConversionFactor, newYConverstionFactor))
                        {
                            SelectedProduct.YConversionFactor = newYConverstionFactor;
                        }
                        produtChanged = true;
                        if (!UnitIsVariable)
                        {
                            SelectedProduct.DisableAutoScale(selectedUnitCount);
                        }
                    }
                }
                // Limits are handled after units, so the divisions below use the conversion factor
                // that may just have been updated.
                if (MinMaxSupported)
                {
                    double? min = null, max = null;
                    if (IsYAxisLog)
                    {
                        if (SettingHasChanged(SelectedMinMaxLogValueIndex))
                        {
                            // An out-of-range index falls back to the first entry of both lists.
                            if (SelectedMinMaxLogValueIndex >= _minLogIds.Count || SelectedMinMaxLogValueIndex >= _maxLogIds.Count)
                            {
                                SelectedMinMaxLogValueIndex = 0;
                            }
                            min = _minLogIds[SelectedMinMaxLogValueIndex].Item2;
                            max = _maxLogIds[SelectedMinMaxLogValueIndex].Item2;
                        }
                    }
                    else
                    {
                        if (SettingHasChanged(SelectedMinLinearValue) || SettingHasChanged(SelectedMaxLinearValue))
                        {
                            min = SelectedMinLinearValue;
                            max = SelectedMaxLinearValue;
                        }
                    }
                    if (min.HasValue)
                    {
                        // Converts display units back to raw values. Example: a display maximum of
                        // 5 with factor 0.001 stores 5000.
                        SelectedProduct.MaxY = max.Value / SelectedProduct.YConversionFactor;
                        SelectedProduct.MinY = min.Value / SelectedProduct.YConversionFactor;
                        produtChanged = true;
                    }
                }
                if (SettingHasChanged(ShowEndPointLabel))
                {
                    SelectedProduct.GraphEndLabel = ShowEndPointLabel;
                    produtChanged = true;
                }
                if (PlotDailySupported && SettingHasChanged(PlotDaily))
                {
                    SelectedProduct.PlotDaily = PlotDaily;
                    produtChanged = true;
                }
                if (SettingHasChanged(PlotHistory))
                {
                    SelectedProduct.GraphHistory = PlotHistory;
                    produtChanged = true;
                }
                if (PlotForecastSupported && SettingHasChanged(PlotForecast))
                {
                    SelectedProduct.GraphForecast = PlotForecast;
                    produtChanged = true;
                }
                if (SmoothSupported && SettingHasChanged(Smooth))
                {
                    SelectedProduct.SmoothEnabled = Smooth;
                    produtChanged = true;
                }
                if (SettingHasChanged(SelectedHistoryMethod))
                {
                    var plotMethod = _historyMethodIds.FirstOrDefault(f => f.Item1 == SelectedHistoryMethod);
                    if (plotMethod != null)
                    {
                        SelectedProduct.PlotMethod = plotMethod.Item2;
                        produtChanged = true;
                    }
                }

                // produtChanged alone is not enough to persist. The product must also report
                // GraphProductDataIsDirty.
                if (produtChanged && SelectedProduct.GraphProductDataIsDirty)
                {
                    SelectedProduct.SaveGraphProduct();
                    GraphManager.IsDirty = true;
                    if (GraphManager.ActiveGraph != null)
                    {
                        // Reloads the products and then re-initializes the chart, so the saved
                        // settings take effect on the active graph.
                        GraphManager.ActiveGraph.LoadProducts(true);
                        GraphManager.ActiveGraph.InitializeChartProducts();
                    }
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GraphLogError(e, true, LogSubsysEnum.Graphics, LogLevelEnum.Error, 0, 0);
            }
            return true;
        }

        public int CorpProductId { get; }
        public GraphProductViewModel SelectedProduct { get; }

        public bool IsValid { get; private set; }

        /// <summary>
        /// Covers each user-editable setting. The *Supported flags, lists and IsYAxisLog are not
        /// compared.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return SettingHasChanged(ShowEndPointLabel) ||
                       SettingHasChanged(PlotDaily) ||
                       SettingHasChanged(PlotHistory) ||
                       SettingHasChanged(PlotForecast) ||
                       SettingHasChanged(Smooth) ||
                       SettingHasChanged(UnitIsVariable) ||
                       SettingHasChanged(SelectedHistoryMethod) ||
                       SettingHasChanged(SelectedUnit) ||
                       SettingHasChanged(SelectedMinMaxLogValueIndex) ||
                       SettingHasChanged(SelectedMinLinearValue) ||
                       SettingHasChanged(SelectedMaxLinearValue);
            }
        }

        public string Label { get; }

        public bool ShowEndPointLabel
        {
            get => _showEndPointLabel;
            set
            {
                _showEndPointLabel = value;
                OnPropertyChanged();
                // The first call records this value as the baseline for ShowEndPointLabel. Later
                // calls do not change that baseline. The other tracked setters below follow the
                // same pattern.
                SetInitialSettings(value);
            }
        }
        public bool PlotDaily
        {
            get => _plotDaily;
            set
            {
                _plotDaily = value;
                OnPropertyChanged();
                SetInitialSettings(value);
            }
        }
        public bool PlotDailySupported
        {
            get => _plotDailySupported;
            set
            {
                _plotDailySupported = value;
                OnPropertyChanged();
            }
        }

        public bool PlotHistory
        {
            get => _plotHistory;
            set
            {
                _plotHistory = value;
                OnPropertyChanged();
                SetInitialSettings(value);
            }
        }

        public bool PlotForecast
        {
            get => _plotForecast;
            set
            {
                _plotForecast = value;
                OnPropertyChanged();
                SetInitialSettings(value);
            }
        }

        public bool PlotForecastSupported
        {
            get => _plotForecastSupported;
            set
            {
                _plotForecastSupported = value;
                OnPropertyChanged();
            }
        }

        public bool Smooth
        {
            get => _smooth;
            set
            {
                _smooth = value;
                OnPropertyChanged();
                SetInitialSettings(value);
            }
        }
        public bool SmoothSupported
        {
            get => _smoothSupported;
            set
            {
                _smoothSupported = value;
                OnPropertyChanged();
            }
        }

        public List<string> HistoryDisplayMethodList
        {
            get => _historyDisplayMethodList;
            private set
            {
                _historyDisplayMethodList = value;
                OnPropertyChanged();
            }
        }

        public string SelectedHistoryMethod
        {
            get => _selectedHistoryMethod;
            set
            {
                _selectedHistoryMethod = value;
                OnPropertyChanged();
                SetInitialSettings(value);
            }
        }

        public bool HistoryMethodComboBoxIsEnabled
        {
            get => _historyMethodComboBoxIsEnabled;
            set
            {
                _historyMethodComboBoxIsEnabled = value;
                OnPropertyChanged();
            }
        }

        public List<string> UnitsDisplayList
        {
            get => _unitsDisplayList;
            private set
            {
                _unitsDisplayList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When the unit changes, the other products' limits are rescaled through the shared
        /// YAxisAttributesViewModel. Example: going from scale count 1 to 2 gives factorChanged =
        /// 1000^2 / 1000^1 = 1000.
        /// </summary>
        public string SelectedUnit
        {
            get => _selectedUnit;
            set
            {
                // The old unit has to be looked up before _selectedUnit is overwritten.
                var oldUnit = _unitIds.FirstOrDefault(f => f.Item1 == _selectedUnit);
                var newUnit = _unitIds.FirstOrDefault(f => f.Item1 == value);
                var factorChanged = 1d;
                // During Rescale the ratio stays 1, and the absolute factor for the new unit is
                // passed instead.
                if (oldUnit != null && newUnit != null && !wasRescaleAction)
                {
                    factorChanged = Math.Pow(1000d, newUnit.Item2) / Math.Pow(1000d, oldUnit.Item2);
                }
                _selectedUnit = value;
                OnPropertyChanged();
                SetInitialSettings(value);
                var yAxisFactorChanged = 1d;
                if (wasRescaleAction)
                {
                    // Rescale only assigns labels taken from _unitIds, so newUnit is found on this
                    // path.
                    var unitCount = newUnit.Item2;
                    yAxisFactorChanged = 1 / Math.Pow(1000, unitCount); 
                }
                YAxisAttributesViewModel.Instance.ReloadLimits(factorChanged,false, CorpProductId, yAxisFactorChanged);
            }
        }

        public bool UnitsDisplaySupported
        {
            get => _unitsDisplaySupported;
            set
            {
                _unitsDisplaySupported = value;
                OnPropertyChanged();
            }
        }

        public bool UnitsDisplayListIsEnabled
        {
            get => _unitsDisplayListIsEnabled;
            set
            {
                _unitsDisplayListIsEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool UnitIsVariable
        {
            get => _unitIsVariable;
            set
            {
                _unitIsVariable = value;
                OnPropertyChanged();
                SetInitialSettings(value);
                // Holding Ctrl while toggling copies the choice to every other product in the
                // list. The static ProcessingOption flag stops each peer's setter from copying the
                // value on again. The initialization check keeps Load's first assignment from
                // spreading to the others.
                if (!ProcessingOption && OptionKeyDown && SettingIsInitialized(nameof(UnitIsVariable)) && 
                    UnitsDisplayListIsEnabled && YAxisAttributesViewModel.Instance != null && YAxisAttributesViewModel.Instance.ProductsList != null)
                {
                    ProcessingOption = true;
                    foreach (var p in YAxisAttributesViewModel.Instance.ProductsList)
                    {
                        if (this != p)
                        {
                            p.UnitIsVariable = _unitIsVariable;
                        }
                    }
                    ProcessingOption = false;
                }
                // A fixed unit list is editable only when units are supported and auto-scale is
                // off.
                UnitsDisplayListIsEnabled = UnitsDisplaySupported && !_unitIsVariable;
            }
        }

        /// <summary>
        /// Records baselines for whichever pair of limit properties matches the axis type. The
        /// names are passed explicitly because CallerMemberName would otherwise supply IsYAxisLog.
        /// </summary>
        public bool IsYAxisLog
        {
            get => _isYAxisLog;
            private set
            {
                _isYAxisLog = value;
                OnPropertyChanged();
                if (_isYAxisLog)
                {
                    SetInitialSettings(SelectedMinLogValue, nameof(SelectedMinLogValue));
                    SetInitialSettings(SelectedMaxLogValue, nameof(SelectedMaxLogValue));
                }
                else
                {
                    SetInitialSettings(SelectedMinLinearValue, nameof(SelectedMinLinearValue));
                    SetInitialSettings(SelectedMaxLinearValue, nameof(SelectedMaxLinearValue));
                }
            }
        }

        public List<string> MinLogValues
        {
            get => _minLogValues;
            private set
            {
                _minLogValues = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// One index selects both the minimum and the maximum log limit. The two derived string
        /// properties are re-announced so bindings read the new pair.
        /// </summary>
        public int SelectedMinMaxLogValueIndex
        {
            get => _selectedMinMaxLogValueIndex;
            set
            {
                _selectedMinMaxLogValueIndex = value;
                OnPropertyChanged();
                SetInitialSettings(value);
                RaisePropertyChanged(nameof(SelectedMinLogValue));
                RaisePropertyChanged(nameof(SelectedMaxLogValue));
            }
        }

        public string SelectedMinLogValue
        {
            get
            {
                // Returns an empty string instead of throwing when the list is missing or empty,
                // or when the index is -1 as set by BuildLimitsLists.
                if (MinLogValues == null || !MinLogValues.Any() || (SelectedMinMaxLogValueIndex < 0 || SelectedMinMaxLogValueIndex >= MinLogValues.Count))
                {
                    return string.Empty;
                }
                return MinLogValues[SelectedMinMaxLogValueIndex];
            }
            set
            {
                if (string.IsNullOrEmpty(value) || MinLogValues == null)
                {
                    return;
                }
                var index = MinLogValues.IndexOf(value);
                if (index >= 0 && index < MinLogValues.Count && SelectedMinMaxLogValueIndex != index)
                {
                    SelectedMinMaxLogValueIndex = index;
                }
                
                // A label that does not parse, such as Auto-Scale, leaves MinY and MaxY unchanged.
                if(double.TryParse(value, out var dValue))
                {
                    var unit = _unitIds.FirstOrDefault(u => u.Item1 == SelectedUnit);
                    if (unit != null)
                    {
                        var unitCount = unit.Item2;
                        var factor = 1 / Math.Pow(1000, unitCount);
                        // Converts to raw units and spans the graph's log cycles. Example: scale
                        // count 1 gives factor 0.001, so "10" gives MinY 10,000, and with 3 cycles
                        // MaxY is 10,000,000.
                        MinY = dValue / factor;
                        MaxY = MinY * Math.Pow(10, GraphManager.ActiveGraph.GraphData.NumLogCycles);
                    }
                }
            }
        }

        public string SelectedMaxLogValue
        {
            get
            {
                // Same range guard as SelectedMinLogValue, applied to the maximum list.
                if (MaxLogValues == null || !MaxLogValues.Any() || (SelectedMinMaxLogValueIndex < 0 || SelectedMinMaxLogValueIndex >= MaxLogValues.Count))
                {
                    return string.Empty;
                }
                return MaxLogValues[SelectedMinMaxLogValueIndex];
            }
            set
            {
                if (string.IsNullOrEmpty(value) || MaxLogValues == null)
                {
                    return;
                }
                var index = MaxLogValues.IndexOf(value);
                if (index >= 0 && index < MaxLogValues.Count && SelectedMinMaxLogValueIndex != index)
                {
                    SelectedMinMaxLogValueIndex = index;
                }

                if (double.TryParse(value, out var dValue))
                {
                    var unit = _unitIds.FirstOrDefault(u => u.Item1 == SelectedUnit);
                    if (unit != null)
                    {
                        var unitCount = unit.Item2;
                        var factor = 1 / Math.Pow(1000, unitCount);
                        MaxY = dValue / factor;
                        // Mirrors the minimum setter. The maximum is fixed first and the minimum
                        // lies NumLogCycles decades below it.
                        MinY = MaxY / Math.Pow(10, GraphManager.ActiveGraph.GraphData.NumLogCycles);
                    }
                }
            }
        }

        public double SelectedMinLinearValue
        {
            get => _selectedMinLinearValue;
            set
            {
                _selectedMinLinearValue = value;
                OnPropertyChanged();
                SetInitialSettings(value);
                // Keeps min below max once the value differs from its baseline. Example: with min
                // 10 and max 5, max becomes 11. The max setter then sees 11 ≥ 10 and stops, so the
                // two setters do not keep calling each other.
                if (SettingHasChanged(SelectedMinLinearValue) && SelectedMaxLinearValue < SelectedMinLinearValue)
                {
                    // On the first assignment from BuildLimitsLists the baseline equals the value,
                    // so loading never adjusts the maximum.
                    SelectedMaxLinearValue = SelectedMinLinearValue + 1;
                }
            }
        }

        public List<string> MaxLogValues
        {
            get => _maxLogValues;
            private set
            {
                _maxLogValues = value;
                OnPropertyChanged();
            }
        }

        public double SelectedMaxLinearValue
        {
            get => _selectedMaxLinearValue;
            set
            {
                _selectedMaxLinearValue = value;
                OnPropertyChanged();
                SetInitialSettings(value);
                // Mirror of the rule in SelectedMinLinearValue: a changed max below min pulls min
                // down to max - 1.
                if (SettingHasChanged(SelectedMaxLinearValue) && SelectedMaxLinearValue < SelectedMinLinearValue)
                {
                    SelectedMinLinearValue = SelectedMaxLinearValue - 1;
                }
            }
        }

        /// <summary>
        /// False when the product's limits are not defined. Save then skips the min/max block.
        /// </summary>
        public bool MinMaxSupported
        {
            get => _minMaxSupported;
            private set
            {
                _minMaxSupported = value;
                OnPropertyChanged();
            }
        }

        public ICommand RescaleCommand { get; }

        /// <summary>
        /// Static, so it is shared by every instance. This is what lets it guard the cross-product
        /// copy in UnitIsVariable.
        /// </summary>
        private static bool ProcessingOption { get; set; }
        /// <summary>
        /// Reads the live keyboard state at the moment a setter runs, so it only reflects user
        /// input while the setter is called from the UI.
        /// </summary>
        private static bool OptionKeyDown => (Keyboard.Modifiers & ModifierKeys.Control) != 0;

        /// <summary>
        /// Raw-unit limits. They start from the product and are updated only by the log-limit
        /// string setters.
        /// </summary>
        public double MinY
        {
            get;
            private set;
        }

        public double MaxY
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds the method list if it has never been built or is empty. Otherwise it only
        /// reselects from the existing list. A reset skips the forced Points choice in
        /// SelectHistoryPlotMethod.
        /// </summary>
        public void UpdateSelectedHistoryMethod(bool reset = false)
        {
            if ( HistoryDisplayMethodList == null || HistoryDisplayMethodList.Count == 0)
            {
                BuildHistoryDisplayMethodList(reset);
                return;
            }
            SelectHistoryPlotMethod(reset);
        }

        #region Rescale

        /// <summary>
        /// Line is offered for rate-time graphs, and for other product types except Test and
        /// CashFormula. Points+Line is offered for rate-time graphs only. Points, Area and
        /// Points+BFL are always offered, so the list is never empty.
        /// </summary>
        private void BuildHistoryDisplayMethodList(bool reset = false)
        {
            _historyMethodIds = new List<Tuple<string, PlotMethodEnum>>();
            if (GraphManager.ActiveGraph.GraphStyle == GraphStyleEnum.rateTime ||
                GraphManager.ActiveGraph.GraphStyle == GraphStyleEnum.rateTime ||
                (SelectedProduct.ProductDataType != GraphProdTypeEnum.Test &&
                SelectedProduct.ProductDataType != GraphProdTypeEnum.CashFormula))
            {
                _historyMethodIds.Add(new Tuple<string, PlotMethodEnum>(UIResources.PlotMethod_Line, PlotMethodEnum.Line));
            } 
            
            _historyMethodIds.Add(new Tuple<string, PlotMethodEnum>(UIResources.PlotMethod_Points, PlotMethodEnum.Points));
            
            if (GraphManager.ActiveGraph.GraphStyle == GraphStyleEnum.rateTime ||
                GraphManager.ActiveGraph.GraphStyle == GraphStyleEnum.rateTime
                )
            {
                _historyMethodIds.Add(new Tuple<string, PlotMethodEnum>(UIResources.PlotMethod_PointsplusLine, PlotMethodEnum.Points_plus_Line));
            }
            _historyMethodIds.Add(new Tuple<string, PlotMethodEnum>(UIResources.PlotMethod_Area, PlotMethodEnum.Area));
            _historyMethodIds.Add(new Tuple<string, PlotMethodEnum>(UIResources.PlotMethod_PointsplusBFL, PlotMethodEnum.Points_plus_BFL));

            HistoryDisplayMethodList = _historyMethodIds.Select(t => t.Item1).ToList();
            SelectHistoryPlotMethod(reset);
        }

        /// <summary>
        /// A rate-time graph whose x-axis uses MonthsOfs forces Points and locks the combo box,
        /// unless reset is requested. A method that is not in the list falls back to the first
        /// entry.
        /// </summary>
        private void SelectHistoryPlotMethod(bool reset)
        {
            var initialPlotMethod = SelectedProduct.PlotMethod;
            HistoryMethodComboBoxIsEnabled = true; ;
            if (!reset && GraphManager.ActiveGraph.GraphStyle == GraphStyleEnum.rateTime && XAxisLimitsViewModel.Instance.XAxisRTListSelectedValue == RTXAxisStyleEnum.MonthsOfs)
            {
                initialPlotMethod = PlotMethodEnum.Points;
                HistoryMethodComboBoxIsEnabled = false;
            }

            var historyMethod = _historyMethodIds.FirstOrDefault(f => f.Item2 == initialPlotMethod);
            if (historyMethod == null)
            {
                SelectedHistoryMethod = HistoryDisplayMethodList[0];
                return;
            }

            SelectedHistoryMethod = historyMethod.Item1;
        }

        /// <summary>
        /// Well-count and test products get a single fixed label and no scale choices, and _unitIds
        /// stays empty for them. Other products get one entry per scale count whose unit string is
        /// not blank.
        /// </summary>
        private void BuildUnitsDisplayList()
        {
            _unitIds.Clear();
            UnitsDisplaySupported =
                SelectedProduct.ProductType != Product_TypesEnum.Well_Count &&
                SelectedProduct.ProductType != Product_TypesEnum.TestProduct;
            if (!UnitsDisplaySupported)
            {
                var histUnits = GraphManager.ActiveGraph.YAxisLabelsData.UnitString(SelectedProduct, false, 0, ProdRoleEnum.history, false);
                UnitsDisplayList = new List<string>() { histUnits };
                SelectedUnit = histUnits;
                UnitIsVariable = false;
                UnitsDisplayListIsEnabled = false;
                return;
            }

            if (SelectedProduct.UnitsN > 0)
            {
                int i;
                int stop;

                // Range example: with ScaleDenominator and UnitScaleCount 0, counts run -3 to 1.
                // Without it, they run -1 to 3, and the upper end grows with UnitScaleCount when
                // UnitScaleCount is above 4.
                if (SelectedProduct.ScaleDenominator)
                {
                    i = -3;
                    stop = SelectedProduct.UnitScaleCount + 1 > 2 ? SelectedProduct.UnitScaleCount + 1 : 2;
                }
                else
                {
                    i = -1;
                    stop = SelectedProduct.UnitScaleCount > 4 ? SelectedProduct.UnitScaleCount : 4;
                }
                for (; i < stop; i++)
                {
                    var unitString = GraphManager.ActiveGraph.YAxisLabelsData.UnitString(SelectedProduct, true, i, ProdRoleEnum.history, true);
                    if (string.IsNullOrWhiteSpace(unitString))
                    {
                        continue;
                    }
                    _unitIds.Add(new Tuple<string, int>(unitString, i));
                }
            }
            UnitsDisplayList = _unitIds.Select(u => u.Item1).ToList();
            // Auto-scale units leave the unit choice to the later SelectPresetUnit call in Load.
            UnitIsVariable = SelectedProduct.UnitsAreVariable;
            if (!UnitIsVariable)
            {
                var scaleCnt = SelectedProduct.UnitScaleCount;
                var presetUnit = _unitIds.FirstOrDefault(u => u.Item2 == scaleCnt);
                // Falls back to the preset label when the stored scale count produced no entry,
                // for example because its unit string was blank.
                if (presetUnit == null)
                {
                    SelectPresetUnit();
                }
                else
                {
                    SelectedUnit = presetUnit.Item1;
                }
            }
        }

        private void SelectPresetUnit()
        {
            var unitLLabel = GraphManager.ActiveGraph.YAxisLabelsData.UnitString(SelectedProduct, false, 0, ProdRoleEnum.history, true);
            // Prefers the entry equal to the product's own history unit string, otherwise takes
            // the first list entry. When the list is empty, the unit is left unchanged.
            var unit = UnitsDisplayList.FirstOrDefault(u => u == unitLLabel);
            if (unit != null)
            {
                SelectedUnit = unit;
                return;
            }

            if ( UnitsDisplayList != null && UnitsDisplayList.Any())
            {
                SelectedUnit = UnitsDisplayList[0];
            }
        }

        /// <summary>
        /// Rebuilds the limit choices in display units, that is raw values times yConversionFactor.
        /// It is called from Load and from Rescale.
        /// </summary>
        public void BuildLimitsLists(double minYLinear, double maxYLinear, bool isYAxisLog, double yConversionFactor)
        {
            // Limits count as defined only when neither bound equals -999.
            var productMinMaxIsDefined = MinMaxSupported = !Utils.NumberEquals(minYLinear, -999) && !Utils.NumberEquals(maxYLinear, -999);
            // The backing field is set directly so that -1 is not recorded as the baseline for
            // this index.
            _selectedMinMaxLogValueIndex = -1;
            // Announcing the -1 index clears the bound selections before the lists are replaced.
            RaisePropertyChanged(nameof(SelectedMinMaxLogValueIndex));
            if (!productMinMaxIsDefined)
            {
                // Without defined limits the only choice is Auto-Scale. The axis is then treated
                // as logarithmic so the log combo boxes are used.
                MinLogValues = new List<string> { "Auto-Scale" };
                MaxLogValues = new List<string> { "Auto-Scale" };
                SelectedMinMaxLogValueIndex = 0;
                IsYAxisLog = true;
                return;
            }
            IsYAxisLog = isYAxisLog;

            if (!IsYAxisLog)
            {
                // Converts raw limits to display units. Example: a raw 5000 with factor 0.001
                // shows 5.
                SelectedMinLinearValue = minYLinear * yConversionFactor;
                SelectedMaxLinearValue = maxYLinear * yConversionFactor;
                return;
            }
           
            _minLogIds = new List<Tuple<string, double>>();

            int minPresetIndex = -1;
            // The lists cover 13 decades centred on the rounded log of the display limit. Example:
            // a raw minimum of 2500 with factor 0.001 gives 2.5, so exp is 0 and the entries run
            // from 1e-6 to 1e6 with the preset at index 6.
            var exp = (int) Math.Round(Math.Log10(minYLinear * yConversionFactor));
            for (int i = exp - 6; i <= exp + 6; i++)
            {
                var num = Math.Pow(10, i);
                var numString = GraphManager.ActiveGraph.StringNum(num);
                _minLogIds.Add(new Tuple<string, double>(numString, num));
                if (i == exp)
                {
                    minPresetIndex = _minLogIds.Count - 1;
                }
            }

            _maxLogIds = new List<Tuple<string, double>>();
            int maxPresetIndex = -1;
            exp = (int)Math.Round(Math.Log10(maxYLinear * yConversionFactor));
            for (int i = exp - 6; i <= exp + 6; i++)
            {
                var num = Math.Pow(10, i);
                var numString = GraphManager.ActiveGraph.StringNum(num);
                // Very small values use the default number format. Blank or repeated labels are
                // dropped, so this list can hold fewer than 13 entries.
                if (num < Math.Pow(10, -7))
                {
                    numString = num.ToString();
                }
                if (!string.IsNullOrEmpty(numString) && !_maxLogIds.Any(t => t.Item1 == numString))
                {
                    _maxLogIds.Add(new Tuple<string, double>(numString, num));
                    if (i == exp && i == exp)
                    {
                        maxPresetIndex = _maxLogIds.Count - 1;
                    }
                }
            }

            MinLogValues = _minLogIds.Select(m => m.Item1).ToList();
            MaxLogValues = _maxLogIds.Select(m => m.Item1).ToList();
            // The minimum's decade is preferred as the shared selection, then the maximum's, then
            // the first entry.
            if (minPresetIndex >= 0 && minPresetIndex < MinLogValues.Count)
            {
                SelectedMinMaxLogValueIndex = minPresetIndex;
                return;
            }
            if (maxPresetIndex >= 0 && maxPresetIndex < MaxLogValues.Count)
            {
                SelectedMinMaxLogValueIndex = maxPresetIndex;
                return;
            }
            SelectedMinMaxLogValueIndex = 0;
        }

        private bool CanRescale()
        {
            return GraphManager.ActiveGraph != null && SelectedProduct != null;
        }

        /// <summary>
        /// Tells the SelectedUnit setter that the unit change comes from Rescale, so it passes an
        /// absolute axis factor instead of a unit-to-unit ratio.
        /// </summary>
        private bool wasRescaleAction { get; set; }

        /// <summary>
        /// Recomputes the limits from the product's data and then selects the unit for the
        /// resulting scale count. The finally block clears wasRescaleAction even if a call throws.
        /// </summary>
        private void Rescale()
        {
            void stop()
            {
                wasRescaleAction = false;
            }

            try
            {
                wasRescaleAction = true;
                if (!CanRescale())
                {
                    stop();
                    return;
                }
                // Uses the temporary log-cycle count when it is positive, and the graph's stored
                // count otherwise.
                var autoScaleCnt = GraphManager.ActiveGraph.YAxisLabelsData.TempYLogCycles > 0 ? GraphManager.ActiveGraph.YAxisLabelsData.TempYLogCycles : GraphManager.ActiveGraph.GraphData.NumLogCycles;

                var unitScaleCount = SelectedProduct.UnitScaleCount;
                var yConversionFactor = 1 / Math.Pow(1000, unitScaleCount);
                if (GraphManager.ActiveGraph.YAxisLabelsData.GetProductMinMax(SelectedProduct, GraphManager.ActiveGraph.IsYAxisLog(), autoScaleCnt, SelectedProduct.DayFactor, out var min, out var max))
                {
                    // Variable units take the scale count the label data computes for the new
                    // range. Fixed units keep the user's selected unit.
                    if (UnitIsVariable)
                    {
                        unitScaleCount = GraphManager.ActiveGraph.YAxisLabelsData.GetUnitScaleCount(SelectedProduct, min, max);
                    }
                    else
                    {
                        var witchUnit = _unitIds.FirstOrDefault(f => f.Item1 == SelectedUnit);
                        if (witchUnit != null)
                        {
                            unitScaleCount = witchUnit.Item2;
                        }
                    }
                    yConversionFactor = 1 / Math.Pow(1000, unitScaleCount);
                    BuildLimitsLists(min, max, GraphManager.ActiveGraph.IsYAxisLog(), yConversionFactor);
                }
                // Setting SelectedUnit while the flag is still set passes 1 / 1000^count to
                // ReloadLimits.
                var unit = _unitIds.FirstOrDefault(u => u.Item2 == unitScaleCount);
                if (unit != null)
                {
                    SelectedUnit = unit.Item1;
                }
            }
            finally
            {
                stop();
            }
        }

        #endregion

        /// <summary>
        /// First write wins. Later calls for the same property are ignored, so the value stays the
        /// baseline until the instance is discarded.
        /// </summary>
        private void SetInitialSettings(object data, [CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName) || _initialSettings.ContainsKey(propertyName))
            {
                return;
            }

            _initialSettings[propertyName] = data;
        }
        private bool SettingIsInitialized(string propertyName)
        {
            return !string.IsNullOrEmpty(propertyName) && _initialSettings.ContainsKey(propertyName);
        }

        /// <summary>
        /// True when the property passed differs from its baseline value.
        /// </summary>
        private bool SettingHasChanged(object value, [CallerArgumentExpression("value")] string propertyName = null)
        {
            // The key is the literal argument text, so callers must pass the bare property, for
            // example SettingHasChanged(PlotDaily). With any other expression, or an untracked
            // name, the method returns false. Boxed values are compared by value through
            // object.Equals.
            return SettingIsInitialized(propertyName) && !Equals(_initialSettings[propertyName], value);
        }
    }
}
