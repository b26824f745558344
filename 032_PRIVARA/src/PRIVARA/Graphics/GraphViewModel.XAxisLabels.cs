/*
 * Computes the chart's x axis: its range, major and minor units, log cycles and tick labels, for
 * either a rate-versus-time graph or a cumulative-style graph. X_Labels reads and adjusts
 * GraphData, gets the log offset from the start/end rules and the time span from
 * GetGraphLastYearsValue, and writes the ChartXAxis* properties. It then fills ChartXAxisLabels
 * through a label converter and refreshes FlexChartControl. Last, it saves the graph definition
 * and updates the fixed-units start/end rule when the range differs from the one found on entry.
 * Further helpers round a cumulative maximum, pick a units exponent from a range, and attach test
 * and daily history series to matching products.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BralaNor;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Common;
using PRIVARA.Constants;
using System.Windows.Controls;
using PRIVARA.Graphics.Properties;
using PRIVARA.UiCore;
using PRIVARA.Controls;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels.Classes;
using PRIVARA.PhdSql.GraphPrint;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel : NotifiableDataViewModel
    {
        /// <summary>
        /// Builds the whole x axis in one pass. It returns early with nothing changed when
        /// GraphData is null or no major phase product exists. In the material-balance time path it
        /// can also return after some axis values are set, when production dates can't be loaded.
        /// In that case no labels are produced and nothing is saved.
        /// </summary>
        public void X_Labels(BuildGraphOptions? buildGraphOptions = null)
        {
            // majorDelta becomes a power-of-ten scale factor only for linear DaysSquared axes with
            // large units; everywhere else it stays 1.
            var majorDelta = 1.0; //delta for tick and grid frequency
            var offsetMin = 0.0; //lower limit of xaxis including offset
            var startXAxis = 1.0; //starting point for xaxis
            var endXAxis = 0.0; //ending point for xaxis
            var minProdYear = 0; //lower limit not including offset, only for calendar years>= use graph data min
            var maxProdYear = 0;
            AxisLabelConverter? labelConverter = null;

            if (GraphData is null)
            {
                return;
            }

            // More than ten log cycles is treated as unusable. The count is reset to 0, which
            // later code reads as "choose cycles automatically", and the scale is flagged as
            // variable.
            if (GraphData != null && GraphData.XLogCycles > 10)
            {
                GraphData.XLogCycles = 0;
                XLogScaleIsVariable = true;
            }

            // These locals snapshot the range before any fit-to-window or forced update. The save
            // checks at the end compare against them to decide whether the definition changed.
            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                startXAxis = GraphData.RCXMin;
                endXAxis = GraphData.RCXMax;
            }
            else if (GraphStyle == GraphStyleEnum.rateTime
                     || GraphStyle == GraphStyleEnum.rateTime)
            {
                minProdYear = GraphData!.RTStartYear;
                maxProdYear = GraphData.RTNumberYears;
            }

            // A stored fit-to-window range is applied only when it looks real: a start year after
            // 1800 and a positive number of years. Otherwise, options that force x values override
            // the stored start and end.
            if (GraphData.FitToWindow)
            {
                if (GraphData.BiggieStartYear > 1800 && GraphData.BiggieNumberYears > 0)
                {
                    GraphData.UpdateGraphStartEnd(GraphData.BiggieStartYear, GraphData.BiggieNumberYears);
                }
            }
            else if (buildGraphOptions is not null && buildGraphOptions.ForceXAxisValues)
            {
                GraphData.UpdateGraphStartEnd(buildGraphOptions);
            }

            // Computed once and shared by both branches, so both use the same rule offset as a
            // power-of-ten shift of the log axis minimum.
            int logOffset = GetLogOffset();

            if (GraphStyle == GraphStyleEnum.rateTime || GraphStyle == GraphStyleEnum.rateTime)
            {
                // Grid spacing is in months. Up to three years gets a yearly grid of 12. Longer
                // spans get whole years per half-span, e.g. 30 years gives ceil(30/2/12) = 2, so
                // 24 months.
                if (GraphData.RTNumberYears <= 3)
                {
                    _gridFrequency = 12; //monthly
                }
                else
                {
                    _gridFrequency = 12 * (int)Math.Ceiling(GraphData.RTNumberYears / 2.0 / 12.0);
                }

                if (offsetMin > 0.0 && offsetMin < 1.0)
                {
                    _numberOfLabels = (int)Math.Round(GraphData.RTNumberYears * 12 * offsetMin, 0);

                    if (_numberOfLabels < 24)
                    {
                        _gridFrequency = 1;
                    }
                }
                else
                {
                    // Spans the label count over the grid in months, e.g. a grid of 24 gives 288.
                    // The bands below use this count to choose tick and label spacing.
                    _numberOfLabels = _gridFrequency * 12;
                }

                if (startXAxis > 0.0)
                {
                    _numberOfLabels = (int)(_numberOfLabels * startXAxis);
                }

                // When the axis is at its default start and the graph isn't zoomed, the label
                // spacing is doubled so labels fall on every second grid step.
                short numToZoom = (Utils.NumberEquals(startXAxis, 1.0, 1e-12) && ZoomMode == false) ? (short)2 : (short)1;

                // The bands pick tick and label spacing from the month count. For example, 288
                // falls in the up-to-360 band: ticks every 12 months, and labels every 12 or 24
                // months depending on numToZoom.
                if (_numberOfLabels <= 36) //if less than 36 months, label frequency is 1 month,
                {
                    if (_numberOfLabels <= 12)
                    {
                        _labelFrequency = 1; //monthly
                    }
                    else
                    {
                        _labelFrequency = 2; //bimonthly
                    }
                    _tickFrequency = 1; //monthly
                }
                else if (_numberOfLabels <= 168) //if not more than 14 years
                {
                    _tickFrequency = 3; //quarterly
                    _labelFrequency = _gridFrequency * numToZoom;
                }
                else if (_numberOfLabels <= 240) //if not more than 20 years
                {
                    _tickFrequency = 12; //yearly
                    _labelFrequency = _gridFrequency * numToZoom;
                }
                else if (_numberOfLabels <= 360) //up to 30 years
                {
                    _gridFrequency = 12;
                    _tickFrequency = 12;
                    _labelFrequency = _gridFrequency * numToZoom;
                }
                else if (_numberOfLabels <= 600) //up to 50 years
                {
                    _gridFrequency = 24; //2 years
                    _tickFrequency = 12; //yearly
                    _labelFrequency = _gridFrequency * numToZoom;
                }
                else //more than 50 years
                {
                    // Past 600 months the spacings scale with the span; the integer division
                    // happens before conversion. For example, 720 gives a grid of 60 and ticks
                    // every 30.
                    _gridFrequency = Convert.ToInt32(_numberOfLabels / 12); //years
                    _tickFrequency = Convert.ToInt32(_numberOfLabels / 24); //biyearly
                    _labelFrequency = _gridFrequency * numToZoom;
                }

                // The grid is forced onto the label spacing so every labelled position has a grid
                // line.
                _gridFrequency = _labelFrequency;

                // This must run before the log-cycle check below: GetGraphLastYearsValue clears
                // XLogCycles when the scale is variable, which lets the check re-derive the cycle
                // count.
                _lastYearsValue = GetGraphLastYearsValue();

                if (this.IsXAxisLog())
                {
                    // Cycles are the whole decades in the span minus the offset, and at least 1.
                    // For example, 5000 days with offset 0 gives (int)3.7 = 3.
                    ActualXLogCycles = _lastYearsValue > 0.0
                        ? Math.Max((int)Math.Log10(_lastYearsValue) - logOffset, 1)
                        : GraphConst.DefaultGraphLogCycles;

                    // With automatic cycles, the derived count is written back to GraphData. A
                    // non-positive span is replaced by 10^(offset+cycles), so the axis maximum is
                    // always a positive power of ten.
                    if (GraphData.XLogCycles == 0)
                    {
                        GraphData.XLogCycles = ActualXLogCycles;
                        XLogScaleIsVariable = true;
                        if (_lastYearsValue <= 0.0)
                        {
                            _lastYearsValue = Math.Pow(10, logOffset) * Math.Pow(10, ActualXLogCycles);
                        }
                    }
                }

                // Each rate-time axis style gets an XAxisLabelConverter built from the same label
                // spacing and span. Only the months style varies the per-year label count; the
                // day-based styles pass 10.
                if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MonthsOfs)
                {
                    var xLog = this.IsXAxisLog();

                    // Integer division decides this. A 144-month count gives 12 years, so four
                    // labels a year; 288 gives 24 years, so two.
                    int numLabelsperyear = 2; //for prettier label axis
                    if (_numberOfLabels / 12 <= 12)
                    {
                        numLabelsperyear = 4;
                    }

                    labelConverter = new XAxisLabelConverter(this, _labelFrequency, _lastYearsValue, numLabelsperyear,
                        xLog, GraphData.RtAxisStyle);
                }
                else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysOfs)
                {
                    var xLog = this.IsXAxisLog();
                    labelConverter = new XAxisLabelConverter(this, _labelFrequency, _lastYearsValue, 10, xLog,
                        GraphData.RtAxisStyle);
                }
                else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysSquared)
                {
                    var xLog = this.IsXAxisLog();
                    labelConverter = new XAxisLabelConverter(this, _labelFrequency, _lastYearsValue, 10, xLog,
                        GraphData.RtAxisStyle);
                }
                else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.SQRTDays)
                {
                    var xLog = this.IsXAxisLog();
                    labelConverter = new XAxisLabelConverter(this, _labelFrequency, _lastYearsValue, 10, xLog,
                        GraphData.RtAxisStyle);
                }
                else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MatBalTime)
                {
                    var xLog = this.IsXAxisLog();
                    labelConverter = new XAxisLabelConverter(this, _labelFrequency, _lastYearsValue, 10, xLog,
                        GraphData.RtAxisStyle);
                }

                // Reset before the linear branch, so only the DaysSquared case can change the
                // scale factor handed to the converter.
                majorDelta = 1.0;

                //update the xaxis overall limits
                if (this.IsXAxisLinear())
                {
                    // Linear axes start at 0 and end at the span unless a style below moves them
                    // to rounded, offset-adjusted limits.
                    ChartXAxisIsLog = false;
                    ChartXAxisMax = _lastYearsValue;
                    ChartXAxisMin = 0;
                    // The MajorSOP rule in the x-axis limits list supplies the offset that shifts
                    // the linear minimum for the day-based styles.
                    var rateRule = XAxisLimitsViewModel.Instance.MinRuleList["MajorSOP"];
                    var offsetvalue = rateRule.GraphRuleOffset;
                    if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MonthsOfs)
                    {
                        ChartXAxisMajorUnit = _gridFrequency;
                        ChartXAxisMinorUnit = _tickFrequency;
                    }
                    else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysOfs)
                    {
                        // Rounds the major unit up on its leading digit. For example, a span of
                        // 3653 over 24 gives 152.2; the exponent is 2, ceil(1.522) = 2, so the
                        // unit is 200. The span then becomes ceil(3653/200)*200 = 3800, with a
                        // minor unit of 40.
                        var majorUnitIncrement1 = _lastYearsValue / _gridFrequency;
                        var exponentTest = Math.Floor(Math.Log10(majorUnitIncrement1));

                        majorUnitIncrement1 = Math.Round(
                            Math.Ceiling(majorUnitIncrement1 / Math.Pow(10, exponentTest)) *
                            Math.Pow(10, exponentTest), 0);
                        _lastYearsValue = Math.Ceiling(_lastYearsValue / majorUnitIncrement1) * majorUnitIncrement1;
                        var majorUnitIncrement2 = majorUnitIncrement1 / 5;
                        ChartXAxisMin = Math.Round(offsetvalue, 0);
                        ChartXAxisMax = _lastYearsValue + Math.Round(offsetvalue, 0);
                        ChartXAxisMajorUnit = majorUnitIncrement1;
                        ChartXAxisMinorUnit = majorUnitIncrement2;
                    }
                    else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysSquared)
                    {
                        // Squared days grow fast, so the rounding step depends on magnitude. Units
                        // are rounded up to 10^2, or to 10^5 from 1000, or to 10^8 above a
                        // billion. The extra power (3 or 6) is passed to the converter as a scale
                        // factor so labels stay short.
                        var addLevel = 0;
                        int amountToAdd = 2;
                        var majorUnitIncrement1 = _lastYearsValue / _gridFrequency;
                        if (majorUnitIncrement1 >= 1000) // add px => 3, 6
                        {
                            addLevel = 3;
                        }

                        if (majorUnitIncrement1 > 1000000000) // add px => 3, 6
                        {
                            addLevel = 6;
                        }

                        amountToAdd += addLevel;
                        // Example: a unit of 741,667 is at least 1000, so it rounds up to a
                        // multiple of 10^5, giving 800,000. The span is recomputed as 800,000*24 =
                        // 19,200,000, so the span divides exactly into major units.
                        majorUnitIncrement1 = Math.Round(Math.Ceiling(majorUnitIncrement1 / Math.Pow(10, amountToAdd)) * Math.Pow(10, amountToAdd));
                        // labelConverter is non-null here because the matching DaysSquared
                        // converter was created above. The guard only skips scaling when no extra
                        // power was added.
                        if (addLevel > 0 && labelConverter is not null)
                        {
                            majorDelta = Math.Pow(10, addLevel);
                            labelConverter.SetScaleFactor(majorDelta);
                        }

                        _lastYearsValue = majorUnitIncrement1 * _gridFrequency;
                        var majorUnitIncrement2 = majorUnitIncrement1 / 5;
                        var offsetsign = offsetvalue < 0 ? -1 : 1;
                        // The offset is squared to match the axis, but its sign is kept. For
                        // example, an offset of -3 gives a minimum of -9.
                        ChartXAxisMin = Math.Round(Math.Pow(offsetvalue, 2), 0) * offsetsign;
                        ChartXAxisMax = _lastYearsValue;
                        ChartXAxisMajorUnit = majorUnitIncrement1;
                        ChartXAxisMinorUnit = majorUnitIncrement2;
                    }
                    else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.SQRTDays)
                    {
                        var majorUnitIncrement1 = _lastYearsValue / _gridFrequency;
                        var exponentTest = Math.Floor(Math.Log10(majorUnitIncrement1));

                        majorUnitIncrement1 = Math.Round(Math.Ceiling(majorUnitIncrement1 / Math.Pow(10, exponentTest)) * Math.Pow(10, exponentTest), 0);
                        _lastYearsValue = Math.Ceiling(_lastYearsValue / majorUnitIncrement1) * majorUnitIncrement1;
                        var majorUnitIncrement2 = majorUnitIncrement1 / 5;
                        var offsetsign = offsetvalue < 0 ? -1 : 1;
                        // On a square-root axis the offset's magnitude is square-rooted and its
                        // sign restored. For example, -16 gives -4.
                        ChartXAxisMin = Math.Round(Math.Sqrt(Math.Abs(offsetvalue)), 0) * offsetsign;
                        ChartXAxisMax = _lastYearsValue;
                        ChartXAxisMajorUnit = majorUnitIncrement1;
                        ChartXAxisMinorUnit = majorUnitIncrement2;
                    }
                    else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MatBalTime)
                    {
                        var majorUnitIncrement1 = _lastYearsValue / _gridFrequency;
                        var exponentTest = Math.Floor(Math.Log10(majorUnitIncrement1));

                        majorUnitIncrement1 = Math.Round(Math.Ceiling(majorUnitIncrement1 / Math.Pow(10, exponentTest)) *
                            Math.Pow(10, exponentTest), 0);
                        _lastYearsValue = Math.Ceiling(_lastYearsValue / majorUnitIncrement1) * majorUnitIncrement1;
                        // Caps the axis at 24 major divisions by raising the unit to span/24 when
                        // the rounded unit would be smaller.
                        if (majorUnitIncrement1 < _lastYearsValue / 24 && this.IsXAxisLinear())
                        {
                            majorUnitIncrement1 = _lastYearsValue / 24;
                        }

                        var majorUnitIncrement2 = majorUnitIncrement1 / 5;
                        var productId = MajorPhaseProductId;
                        // For a non-negative product id, the limits are set here from production
                        // dates. For -1, the limits from the plain linear setup above are kept.
                        if (productId >= 0
                        ) // if productid = -1 means nahc/exponential curves so we should use normal time axis
                        {
                            ProdDates pDates;
                            // Report output reads dates for the case's active scenario.
                            // Interactive output reads them for the graph manager's active
                            // scenario. Failure to load dates ends X_Labels without labels or
                            // saving.
                            if (Output == GraphOutputMode.Report)
                            {
                                if (!GraphManager.GetProdDates(CaseData, CaseData.ActiveScenario.CorpScenarioId, 0, productId, false, out pDates, false))
                                {
                                    return;
                                }
                            }
                            else
                            {
                                if (!GraphManager.GetProdDates(CaseData, GraphManager.ActiveScenario, 0, productId, false, out pDates, false))
                                {
                                    return;
                                }
                            }

                            var hiddenvalue = 0.0;
                            DateTime maxDate = pDates.maxProjDate > pDates.maxHistDate
                                ? pDates.maxProjDate
                                : pDates.maxHistDate;
                            DateTime minDate = pDates.minProjDate < pDates.minHistDate
                                ? pDates.minProjDate
                                : pDates.minHistDate;
                            if (minDate.DateIsValid() && GraphManager.ActiveProduct is not null)
                            {
                                CaseEco.Instance.GetCumVDate(CaseId, GraphManager.ActiveScenario, 0, productId, maxDate, PRIVARA.PHD.EcoEngine.Precedence.Case, out var cumv);
                                CaseEco.Instance.GetProductValue(CaseId, GraphManager.ActiveScenario, 0, productId,
                                    GraphManager.ActiveProduct.StreamId, (int)GraphManager.ActiveProduct.StreamInterest,
                                    minDate, CurrentUser.DefaultDate, PRIVARA.PHD.EcoEngine.Precedence.Case, out var curvalue);
                                hiddenvalue = cumv / (curvalue / 30.4375);
                                hiddenvalue = Math.Floor(hiddenvalue);
                                ChartXAxisMin = hiddenvalue;
                            }
                            // The axis starts one major unit below zero and ends at the rounded
                            // span.
                            ChartXAxisMin = -majorUnitIncrement1;
                            ChartXAxisMax = _lastYearsValue;
                            ChartXAxisMajorUnit = majorUnitIncrement1;
                            ChartXAxisMinorUnit = majorUnitIncrement2;
                        }
                    }
                }
                else
                {
                    // Log axes take the span as their maximum. The minimum comes from the axis
                    // style; major units are one decade.
                    ChartXAxisIsLog = true;
                    ChartXAxisMax = _lastYearsValue;
                    if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MonthsOfs)
                    {
                        ChartXAxisMin = 1; //months
                    }
                    else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MatBalTime)
                    {
                        // The material-balance log axis starts one decade above the offset and
                        // spans the stored cycle count. For example, offset 0 and 3 cycles gives
                        // 10 to 10,000.
                        ChartXAxisMin = Math.Pow(10, logOffset + 1);
                        ChartXAxisMax = ChartXAxisMin * Math.Pow(10, GraphData.XLogCycles);
                    }
                    else
                    {
                        // A pending log minimum and maximum are used once and then cleared. This
                        // happens only when both are positive and the cycle count is fixed;
                        // otherwise the minimum is 10^offset.
                        if (LogXMinValue > 0.0 && LogXMaxValue > 0.0 && GraphData.XLogCycles > 0)
                        {
                            ChartXAxisMin = LogXMinValue;
                            ChartXAxisMax = LogXMaxValue;
                            LogXMinValue = 0.0;
                            LogXMaxValue = 0.0;
                        }
                        else
                        {
                            ChartXAxisMin = Math.Pow(10, logOffset);
                        }
                    }

                    ChartXAxisMajorUnit = 1; //month
                }
            }
            else // if GraphStyle == RateCumulativeCorner then Cumulative (Navigator) to X axis setup
            {
                var prodid = MajorPhaseProductId;
                bool xAxisIsLog;

                // A linear cumulative axis can't start below zero. A log axis starts at 10^offset
                // in base units. For example, offset 2 with GraphXUnits 1 gives 100*1000 =
                // 100,000.
                if (this.IsXAxisLinear())
                {
                    xAxisIsLog = false;
                    if (GraphData.RCXMin < 0.0)
                    {
                        GraphData.RCXMin = 0.0;
                    }
                }
                else
                {
                    xAxisIsLog = true;
                    GraphData.RCXMin = Math.Pow(10, logOffset) *
                                       Math.Pow(1000.0, GraphXUnits);
                }

                // A missing maximum is rebuilt. For a single-well IP plot it comes from the peak
                // running cumulative of monthly gas history, starting from XAxisPreCumValue, plus
                // 10%.
                if (GraphData.RCXMax <= 0.0) // maybe do this when fitting to window, based on product max & units
                {
                    if (!IsMultiWell() && GraphData.IsIpPlot)
                    {
                        List<MonthProductionStruc> mhData;
                        MonHxCls.GetMonHx(CaseData, prodid, GraphManager.ActiveScenario, 0, 0, 0,
                            Stream_InterestEnum.Int_Gross, false, Product_TypesEnum.Gas, out mhData);
                        double cumValue = XAxisPreCumValue;
                        double maxCumValue = 0.0;
                        for (int i = 0; i < mhData.Count; i++)
                        {
                            // The pre-cum value is added once overall, as the starting
                            // cumulative before the first month.
                            cumValue = cumValue + mhData[i].ProductionAmount;
                            if (cumValue > maxCumValue)
                            {
                                maxCumValue = cumValue;
                            }
                        }

                        GraphData.RCXMax = maxCumValue * 1.1;
                    }

                    // A positive maximum gets another 10% and is rounded to the nearest 1000. For
                    // example, 110,000 becomes 121,000. A non-positive one falls back to the graph
                    // manager's initial cumulative maximum.
                    if (GraphData.RCXMax > 0.0)
                    {
                        GraphData.RCXMax = Math.Round((GraphData.RCXMax * 1.1) / 1000) * 1000;
                    }
                    else
                    {
                        double currentRCXMax = 0;
                        GraphManager.InitializeMaxRCCumVal(ref currentRCXMax);
                        GraphData.RCXMax = currentRCXMax;
                    }
                }

                // Without a major phase product, no axis values, labels or saves are produced.
                ForecastProductViewModel prod = MajorPhaseProduct;
                if (prod == null)
                {
                    return;
                }

                // A still-zero maximum falls back to the product's original ultimate plus 10%, or
                // else to 1000. Then it gets 10% more, rounded to 1000s. For example, 500,000
                // becomes 550,000, then 605,000.
                if (Utils.NumberEqualsZero(GraphData.RCXMax))
                {
                    if (prod != null && prod.OrigUlt > 0.0)
                    {
                        GraphData.RCXMax = prod.OrigUlt * 1.1;
                    }

                    if (GraphData.RCXMax <= 0.0)
                    {
                        GraphData.RCXMax = 1000;
                    }

                    if (Utils.NumberNotEquals(GraphData.RCXMax, 0.0, 1e-12))
                    {
                        GraphData.RCXMax = Math.Round(GraphData.RCXMax * 1.1 / 1000, 0) * 1000;
                    }
                }

                if (this.IsXAxisLog())
                {
                    if (GraphData.XLogCycles == 0)
                    {
                        // With automatic cycles the maximum rises to the next power of ten, e.g.
                        // 605,000 becomes 1,000,000. If that isn't above the minimum, it is pushed
                        // 10^offset decades, or two decades, above it.
                        GraphData.RCXMax = Math.Pow(10, Math.Ceiling(Math.Log10(GraphData.RCXMax)));
                        if (GraphData.RCXMax <= GraphData.RCXMin)
                        {
                            if (logOffset > 0)
                            {
                                GraphData.RCXMax = GraphData.RCXMin * Math.Pow(10, logOffset);
                            }
                            else
                            {
                                GraphData.RCXMax = GraphData.RCXMin * Math.Pow(10, 2);
                            }
                        }
                    }
                    else
                    {
                        // With fixed cycles, the maximum is derived from the minimum: for example,
                        // a minimum of 1000 and 3 cycles gives 1,000,000.
                        GraphData.RCXMax = GraphData.RCXMin * Math.Pow(10, GraphData.XLogCycles);
                    }
                }

                // Keeps the minimum below the maximum. A log axis with a zero maximum becomes 1 to
                // 100; otherwise the minimum drops one decade under the maximum. A linear axis
                // restarts at 0.
                if (GraphData.RCXMin >= GraphData.RCXMax)
                {
                    if (this.IsXAxisLog())
                    {
                        if (Utils.NumberEqualsZero(GraphData.RCXMax))
                        {
                            GraphData.RCXMin = 1;
                            GraphData.RCXMax = GraphData.RCXMin * Math.Pow(10, 2);
                        }
                        else
                        {
                            GraphData.RCXMin = GraphData.RCXMax * Math.Pow(10, -1);
                        }
                    }
                    else
                    {
                        GraphData.RCXMin = 0;
                    }
                }

                if (this.IsXAxisLog())
                {
                    double minLogValue = Math.Log10(GraphData.RCXMin);
                    double maxLogValue = Math.Log10(GraphData.RCXMax);
                    // Cycles are the decade difference, rounded by Convert.ToInt32. For example,
                    // 100,000 to 1,000,000 gives 1.
                    ActualXLogCycles = Convert.ToInt32(maxLogValue - minLogValue);
                    if (GraphData.XLogCycles == 0)
                    {
                        XLogScaleIsVariable = true;
                    }
                }

                string units = prod == null
                    ? string.Empty
                    : UnitsCls.GetScaledUnits(1, UnitsCls.GetUnitID(UnitsCls.GetCurrentUnits(prod.BaseUnitN, prod.BaseUnitD)),
                        0, false);

                // Stored cumulative limits are in base units. The chart shows them divided by
                // 1000^GraphXUnits, e.g. 1,000,000 with GraphXUnits 1 is shown as 1000.
                double xAxisMax = GraphData.RCXMax / Math.Pow(1000.0, GraphXUnits);
                double xAxisMin = GraphData.RCXMin / Math.Pow(1000.0, GraphXUnits);
                if (this.IsXAxisLinear())
                {
                    ChartXAxisMin = xAxisMin;
                    ChartXAxisMax = xAxisMax;

                }
                else
                {
                    // A log axis can't start at or below zero, so a non-positive scaled minimum is
                    // replaced before the maximum is derived from it.
                    if (xAxisMin <= 0.0)
                    {
                        ChartXAxisMin = 1.0 * Math.Pow(1000.0, GraphXUnits);
                        xAxisMin = 1;
                    }
                    else
                    {
                        ChartXAxisMin = xAxisMin;
                    }
                    // With automatic cycles the scaled stored maximum is used. With fixed cycles
                    // the maximum is the scaled minimum times 10^cycles, so the axis shows exactly
                    // that many decades.
                    if (GraphData.XLogCycles == 0)
                    {
                        xAxisMax = GraphData.RCXMax / Math.Pow(1000.0, GraphXUnits);
                    }
                    else
                    {
                        xAxisMax = xAxisMin * Math.Pow(10, GraphData.XLogCycles);
                    }
                    ChartXAxisMax = xAxisMax;
                }
                // The converter is created after the limits are final. Then the maximum is rounded
                // up to two significant digits so the last label is a round number.
                labelConverter = new XAxisLabelConverterRC(this, xAxisIsLog);
                ChartXAxisMax = RoundChartXAxisMax(ChartXAxisMax);
            }

            // XAxisMax is scaled back up by 1000^GraphXUnits, while XAxisMin keeps the chart's
            // value.
            XAxisMax = ChartXAxisMax * Math.Pow(1000.0, GraphXUnits);
            XAxisMin = ChartXAxisMin;

            if (labelConverter is not null)
            {
                // Rate-cum axes have no minor unit. The major unit is the truncated maximum over
                // the fixed division count.
                if (GraphStyle == GraphStyleEnum.rateCum)
                {
                    ChartXAxisMinorUnit = double.NaN;
                    ChartXAxisMajorUnit = (int)(XAxisMax / GraphConst.CumXAxisDivisions);
                }

                if (this.IsXAxisLog())
                {
                    ChartXAxisMinorUnit = 1;
                }

                // The label count passed depends on the axis: the cycle count on log axes, the
                // fixed division count on rate-cum axes, and otherwise the integer major unit.
                // Labels are written into ChartXAxisLabels before the chart control refreshes
                // them.
                labelConverter.GetLabels(ChartXAxisLabels, ChartXAxisMin, ChartXAxisMax, this.IsXAxisLog() ? GraphData.XLogCycles : (GraphStyle == GraphStyleEnum.rateCum ? GraphConst.CumXAxisDivisions : (int)ChartXAxisMajorUnit), this.IsXAxisLog());
                FlexChartControl.UpdateXAxisLabels();
            }
            
            // The definition is saved only when the cumulative limits moved from their values on
            // entry, and never for report output. The fixed-units rule is updated either way.
            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                if (Utils.NumberNotEquals(startXAxis, GraphData.RCXMin, 1e-12) ||
                    Utils.NumberNotEquals(endXAxis, GraphData.RCXMax, 1e-12))
                {
                    if (Output != GraphOutputMode.Report)
                    {
                        GraphData.SaveGraphDefinitionData(false);
                    }
                }

                GraphStartEndData.UpdateRCFixedUnitsRule(GraphData.RCXMin, GraphData.RCXMax, false, false);
            }
            
            if (GraphStyle == GraphStyleEnum.rateTime || GraphStyle == GraphStyleEnum.rateTime)
            {
                GraphStartEndData.ValidateStartEndRules();
                // The start year and number of years are compared with the snapshot taken on
                // entry. Only a change triggers a save, which is skipped for reports, and an
                // update of the rate-time rule.
                if ((minProdYear != GraphData.RTStartYear || maxProdYear != GraphData.RTNumberYears)
                ) //if coverage range different from graph range update RT XAxis rule
                {
                    if (Output != GraphOutputMode.Report)
                    {
                        GraphData.SaveGraphDefinitionData(false);
                    }

                    GraphStartEndData.UpdateRTFixedUnitsRule(GraphData.RTStartYear, GraphData.RTNumberYears, false, false);
                }
            }

        }
        /// <summary>
        /// Returns the decade shift for log axes, and 0 for linear axes or when there are no rules.
        /// Rate-cum graphs read the first FixedCumValue rule; other graphs read the first MajorSOP
        /// rule. Convert.ToInt16 rounds the offset and throws OverflowException outside the Int16
        /// range.
        /// </summary>
        private int GetLogOffset()
        {
            int logOffset = 0;
            if (GraphData.GraphStartEndList != null && GraphData.GraphStartEndList.Count > 0 && this.IsXAxisLog())
            {
                GraphStartEndStruc? min_rule = null;
                if (GraphStyle == GraphStyleEnum.rateCum)
                {
                    min_rule =
                        GraphData.GraphStartEndList.FirstOrDefault(r =>
                            r.GraphStartEndRule == GraphStartEndRuleEnum.FixedCumValue);
                }
                else
                {
                    min_rule =
                        GraphData.GraphStartEndList.FirstOrDefault(r =>
                            r.GraphStartEndRule == GraphStartEndRuleEnum.MajorSOP);
                }

                if (min_rule != null)
                {
                    logOffset = Convert.ToInt16(min_rule.GraphRuleOffset);
                }
            }

            return logOffset;
        }

        /// <summary>
        /// Returns the far end of a rate-time axis in the axis style's own units: months, days,
        /// squared days or square-root days. Callers must expect side effects on GraphData: the
        /// cycle count is cleared when the scale is variable, and a non-positive year count is
        /// replaced by the default on linear axes.
        /// </summary>
        private double GetGraphLastYearsValue()
        {
            //delta between first and last x-values
            var graphRange = 0.0;
            
            if (XLogScaleIsVariable)
            {
                GraphData.XLogCycles = 0;
            }

            if (this.IsXAxisLinear())
            {
                if (GraphData.RTNumberYears <= 0)
                {
                    GraphData.RTNumberYears = GraphConst.DefaultGraphNumberYears;
                }

                switch (GraphData.RtAxisStyle)
                {
                    case RTXAxisStyleEnum.MonthsOfs:
                        // One extra year of months is added. For example, 10 years gives (10+1)*12
                        // = 132.
                        graphRange = (GraphData.RTNumberYears + 1) * 12;
                        break;

                    case RTXAxisStyleEnum.DaysOfs:
                        graphRange = GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR;
                        graphRange = Math.Ceiling(graphRange);
                        break;

                    case RTXAxisStyleEnum.DaysSquared:
                        // Squared before rounding up, so the span lives in the same squared units
                        // the DaysSquared axis plots.
                        graphRange = Math.Pow(GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR, 2);
                        graphRange = Math.Ceiling(graphRange);
                        break;

                    case RTXAxisStyleEnum.SQRTDays:
                        graphRange = Math.Sqrt(GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR);
                        graphRange = Math.Ceiling(graphRange);
                        break;

                    case RTXAxisStyleEnum.MatBalTime:
                        graphRange = GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR;
                        graphRange = Math.Ceiling(graphRange);
                        break;
                }
            }
            else
            {
                // Log spans end on a power of ten. A fixed cycle count sets it directly, including
                // the offset for day-based styles; otherwise the natural span is rounded up to the
                // next decade.
                ForecastProductViewModel? prod = MajorPhaseProduct;
                int logOffset = GetLogOffset();
                switch (GraphData.RtAxisStyle)
                {
                    case RTXAxisStyleEnum.MonthsOfs:
                        // For example, 10 years is 120 months, which rounds up to 1000 when cycles
                        // are automatic.
                        graphRange = GraphData.RTNumberYears * 12;
                        if (GraphData.XLogCycles > 0)
                        {
                            graphRange = Math.Pow(10, GraphData.XLogCycles);
                        }
                        else
                        {
                            graphRange = Math.Pow(10, Math.Ceiling(Math.Log10(graphRange)));
                        }

                        break;

                    case RTXAxisStyleEnum.DaysOfs:
                        // The natural span is the product's days from start of production to its
                        // maximum forecast date, e.g. 2500 days rounds up to 10,000. Invalid dates
                        // give 0, which falls to the default cycle count.
                        if (prod == null)
                        {
                            graphRange = (GraphData.RTNumberYears) * GlobalConst.DAYS_PER_YEAR;
                        }
                        else if (!prod.MaxFormDate.DateIsValid() || !prod.Sop.DateIsValid())
                        {
                            graphRange = 0.0;
                        }
                        else
                        {
                            graphRange = (prod.MaxFormDate - prod.Sop).Days;
                        }

                        if (GraphData.XLogCycles > 0)
                        {
                            graphRange = Math.Pow(10, GraphData.XLogCycles + logOffset);
                        }
                        else if (graphRange <= 0.0)
                        {
                            graphRange = Math.Pow(10, logOffset) * Math.Pow(10, GraphConst.DefaultGraphLogCycles);
                        }
                        else
                        {
                            graphRange = Math.Pow(10, Math.Ceiling(Math.Log10(graphRange)));
                        }

                        break;

                    case RTXAxisStyleEnum.DaysSquared:
                        if (prod == null)
                        {
                            graphRange = Math.Pow((GraphData.RTNumberYears) * GlobalConst.DAYS_PER_YEAR, 2);
                        }
                        else
                        {
                            graphRange = Math.Pow((prod.MaxFormDate - prod.Sop).Days, 2);
                        }

                        if (GraphData.XLogCycles > 0)
                        {
                            graphRange = Math.Pow(10, GraphData.XLogCycles + logOffset);
                        }
                        else
                        {
                            graphRange = Math.Pow(10, Math.Ceiling(Math.Log10(graphRange)));
                        }

                        break;

                    case RTXAxisStyleEnum.SQRTDays:
                        if (prod == null)
                        {
                            graphRange = Math.Sqrt((GraphData.RTNumberYears) * GlobalConst.DAYS_PER_YEAR);
                        }
                        else
                        {
                            graphRange = Math.Sqrt((prod.MaxFormDate - prod.Sop).Days);
                        }

                        if (GraphData.XLogCycles > 0)
                        {
                            graphRange = Math.Pow(10, GraphData.XLogCycles + logOffset);
                        }
                        else
                        {
                            graphRange = Math.Pow(10, Math.Ceiling(Math.Log10(graphRange)));
                        }

                        break;

                    // The precedence is: fixed cycles, then a positive GraphEndValue, then the
                    // current chart maximum rounded up to a decade, and last the year count in
                    // days.
                    case RTXAxisStyleEnum.MatBalTime:
                        graphRange = GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR;
                        if (GraphData.XLogCycles > 0)
                        {
                            graphRange = Math.Pow(10, GraphData.XLogCycles + logOffset);
                        }
                        else if (GraphEndValue > 0)
                        {
                            graphRange = GraphEndValue;
                        }
                        else if (ChartXAxisMax > 0.0)
                        {
                            graphRange = Math.Pow(10, Math.Ceiling(Math.Log10(ChartXAxisMax)));
                        }
                        else
                        {
                            graphRange = Math.Pow(10, Math.Ceiling(Math.Log10(graphRange)));
                        }

                        break;
                }
            }

            return graphRange;
        }

        /// <summary>
        /// Rounds up to two significant digits: 1234 gives exponent 2, ceil(12.34) = 13, so 1300. A
        /// non-positive input returns 1000.
        /// </summary>
        public double RoundChartXAxisMax(double chartXAxisMax)
        {
            if (chartXAxisMax <= 0)
            {
                return 1000;
            }
            var exponenttest = (int)Math.Log10(chartXAxisMax) - 1;
            return Math.Ceiling(chartXAxisMax / Math.Pow(10, exponenttest)) * Math.Pow(10, exponenttest);
        }

        /// <summary>
        /// Returns 0, 1 or 2 by magnitude; each boundary is exclusive. For example, 90,000 gives 0
        /// and 500,000 gives 1.
        /// </summary>
        public int GetXAxisRCUnits(double RCXRange)
        {
            if (RCXRange > 90000000)
            {
                return 2; // Mcf/MBO
            }

            if (RCXRange > 90000)
            {
                return 1; //MCF/BO
            }

            return 0; //Mcf/B
        }

        /// <summary>
        /// Each test-production entry goes to the first product with the same product id and
        /// completion id. Entries without a completion id, or with no match, are skipped. A fresh
        /// test-history series is filled as non-daily data and added to the product.
        /// </summary>
        internal void UpdateTestData(List<ProductionColumnValues> testData)
        {
            foreach (var testProductData in testData)
            {
                var prod = this.Products.FirstOrDefault(p =>
                    (p.ProductId == testProductData.CorpProductId &&
                     (testProductData.TestCompletionId != null && p.CompletionId == testProductData.TestCompletionId)));
                if (prod != null)
                {
                    var caseSeriesData = prod.GetNewTestHistorySeriesData(CaseId);
                    FillXYValues(prod, testProductData.ProductionValues, isDaily: false, caseSeriesData);
                    prod.AddHistoryCaseSeriesData(caseSeriesData);
                }
            }
        }

        /// <summary>
        /// Each daily entry goes only to the first product that plots daily and has the same
        /// product id. Unmatched entries are skipped, and matches get a new daily-history series
        /// filled as daily data.
        /// </summary>
        public void UpdateDailyHistory(List<ProductionColumnValues> dailyData)
        {
            foreach (var dailyProductData in dailyData)
            {
                var prod = this.Products.FirstOrDefault(p =>
                    p.PlotDaily && (p.ProductId == dailyProductData.CorpProductId));
                if (prod != null)
                {
                    var caseSeriesData = prod.GetNewDailyHistorySeriesData(CaseId);
                    FillXYValues(prod, dailyProductData.ProductionValues, isDaily: true, caseSeriesData);
                    prod.AddHistoryCaseSeriesData(caseSeriesData);
                }
            }
        }
    }
}
