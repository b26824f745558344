/*
 * Works out the vertical scale and axis title for each product plotted on a graph, on either a
 * linear or a logarithmic axis. SetScales drives the whole process in three passes over
 * Graph.Products. The first pass picks MinY and MaxY for each product, from auto-scaling, from
 * fit-to-window values or by holding a fixed number of log cycles. The second pass chooses the
 * unit scale (thousands, millions and so on) through ShiftScales and builds the axis titles. The
 * third pass applies the conversion factor and hands the final range to the chart through
 * FormatAxis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Def;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Graphics.Projections;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Utilities;
using PRIVARA.Constants;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels.Classes;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace
PRIVARA.Graphics
{
    using PRIVARA.Graphics.Properties;

    /// <summary>
    /// Holds no chart state apart from the owning graph, the title cache and two flags. Every scale
    /// it computes is written back onto the product view models.
    /// </summary>
    public class YAxisLabels
    {
        
        /// <summary>
        /// Every method reads graph data, axis type and products through this reference, so it must
        /// be set before SetScales runs.
        /// </summary>
        public GraphViewModel Graph { get; private set; }
        /// <summary>
        /// Set near the end of SetScales: 0 on a linear axis, otherwise GraphData.NumLogCycles, or
        /// 2 when a log graph has no products. The third pass of SetScales uses it to rebuild a log
        /// range.
        /// </summary>
        public int NumberOfLogCycles { get; private set; }

        /// <summary>
        /// Caches the title built by AxisTitles for each product. GetYAxisTitle reads it and falls
        /// back to the product label when a product has no entry yet.
        /// </summary>
        private readonly Dictionary<GraphProductViewModel, string> _yAxisTitles = new Dictionary<GraphProductViewModel, string>();

        /// <summary>
        /// Chooses which sign convention TestMinValues uses when it compares the two candidate
        /// minimums.
        /// </summary>
        private enum AutoScaleRegion { Top, Middle, Bottom }

        /// <summary>
        /// Only stores the graph. No scale is computed until SetScales is called.
        /// </summary>
        public YAxisLabels(GraphViewModel graphViewModel)
        {
            Graph = graphViewModel;
        }

        #region Housekeeping

        /// <summary>
        /// Drops the graph reference. Any later call that dereferences Graph, SetScales included,
        /// would then hit a null.
        /// </summary>
        public void Dispose()
        {
            Graph = null;
        }

        /// <summary>
        /// Empties the title cache, so GetYAxisTitle returns plain labels until AxisTitles runs
        /// again.
        /// </summary>
        public void ClearTitles()
        {
            _yAxisTitles.Clear();
        }

        #endregion

        /// <summary>
        /// Read by GetUnitScaleCount on linear axes. SetScales clears it after its first pass, and
        /// GetUnitScaleCount clears it after using it.
        /// </summary>
        public bool IsInitializing;
        /// <summary>
        /// When positive, it replaces GraphData.NumLogCycles as the cycle count for the first pass
        /// of SetScales only. The final NumberOfLogCycles still comes from GraphData.
        /// </summary>
        public int TempYLogCycles { get; set; } = 0;
        /// <summary>
        /// Recomputes scales for every product, or only for updateOneProduct when one is given,
        /// since each loop skips other instances by reference. It returns false early, skipping
        /// titles and axis formatting, when 10 raised to the cycle count compares as zero. In every
        /// other case it returns true.
        /// </summary>
        public bool SetScales(GraphProductViewModel updateOneProduct = null, bool evaluateStartEndData = false)
        {
            // Cycle count used to auto-scale and to enforce log spans in the first pass below.
            var calcLogCycles = TempYLogCycles > 0 ? TempYLogCycles : Graph.GraphData.NumLogCycles;

            // Re-evaluating the start and end rules first lets GraphData know the date range
            // before any product values are looked up for auto-scaling.
            if (evaluateStartEndData)
            {
                var buildData = new BuildGraphOptions();
                Graph.GraphStartEndData.ValidateStartEndRules();
                Graph.GraphStartEndData.EvaluateRules(buildData);

                if (buildData != null && buildData.ForceXAxisValues)
                {
                    // set Graph.GraphData.FirstDate and Graph.GraphData.LastDate so that we'll have
                    // these values for GraphData.GetGraphData
                    Graph.GraphData.UpdateGraphStartEnd(buildData);
                }
            }

            // First pass: settle MinY and MaxY for each product, in the product's own units.
            foreach (var product in Graph.Products)
            {
                // The same reference filter appears in all three passes, so a single-product
                // update leaves the other products' scales untouched.
                if (updateOneProduct != null && !ReferenceEquals(product, updateOneProduct)) continue;
                InitializeDayFactor(product);

                // A product whose stored min and max are both zero is treated as auto-scaled, even
                // when its auto-scale flag is off.
                bool AutoOnAIfEntriesBlank = Utils.NumberEqualsZero(product.MinY) && Utils.NumberEqualsZero(product.MaxY);

                if (product.MinMaxIsAutoScale | AutoOnAIfEntriesBlank)
                {
                    double minY, maxY;
                    // Tries the value-based range first. When that reports failure, it falls back
                    // to the overload that rebuilds the range from history with resetValues set.
                    if (!GetProductMinMax(product, Graph.IsYAxisLog(), calcLogCycles, product.DayFactor, out minY, out maxY))
                    {
                        GetProductMinMax(product, out minY, out maxY, Graph.IsYAxisLog(), calcLogCycles, product.DayFactor, true);
                    }

                    // Ratio products store their range multiplied by the graph manager's ratio
                    // conversion factor. Other products store the raw values.
                    if (product.ProductType == Product_TypesEnum.Ratio)
                    {
                        product.MinY = minY * GraphManager.GetRatioYConvFactor(product);
                        product.MaxY = maxY * GraphManager.GetRatioYConvFactor(product);
                    }
                    else
                    {
                        product.MinY = minY;
                        product.MaxY = maxY;
                    }
                    product.SaveGraphProduct();
                    product.SilentSaveProduct();
                }
                else
                {
                    // Fit-to-window uses the stored per-product values from BiggleYValues when one
                    // matches the ProductId. Otherwise, on a log axis, it rebuilds MaxY from MinY
                    // with a cycle count.
                    if (Graph.GraphData.FitToWindow)
                    {
                        // Matched by ProductId, not by reference, so products that share an id
                        // share the stored values.
                        var biggle = Graph.GraphData.BiggleYValues.FirstOrDefault(b => b.ProductId == product.ProductId);
                        if (biggle == null)
                        {
                            if (Graph.IsYAxisLog())
                            {
                                // Order of preference for the cycle count: the graph's stored
                                // count, then the first stored entry's count, then 5. Whichever is
                                // chosen is written back, so later products reuse it.
                                var logCycles = Graph.GraphData.BiggieLogCycles;
                                if (logCycles <= 0)
                                {
                                    if (Graph.GraphData.BiggleYValues.Any() && Graph.GraphData.BiggleYValues.First().NumLogCycles > 0)
                                    {
                                        logCycles = Graph.GraphData.BiggleYValues.First().NumLogCycles;
                                        Graph.GraphData.BiggieLogCycles = logCycles;
                                    }
                                    else
                                    {
                                        logCycles = 5;
                                        Graph.GraphData.BiggieLogCycles = logCycles;
                                    }
                                }
                                // A log axis cannot start at zero or below, so MinY is lifted to 1
                                // before it is multiplied up. For example, with 5 cycles MaxY
                                // becomes 1 × 10^5 = 100000.
                                if (product.MinY <= 0)
                                {
                                    product.MinY = 1;
                                }
                                product.MaxY = product.MinY * Math.Pow(10, logCycles);
                            }
                            else
                            {
                                Graph.GraphData.BiggieLogCycles = 0;
                            }
                        }
                        else
                        {
                            product.MinY = biggle.YMin;
                            product.MaxY = biggle.YMax;
                        }
                    }

                    // On a log axis the stored span must match calcLogCycles. A missing end is
                    // filled in from the other end, and a mismatched span is corrected by moving
                    // MaxY.
                    if (Graph.IsYAxisLog())
                    {
                        // Math.Pow(10, n) underflows to zero only for a very negative n. Returning
                        // here also skips the title and formatting passes.
                        if (Utils.NumberEqualsZero(Math.Pow(10, calcLogCycles)))
                        {
                            return false;
                        }

                        // Only one missing end is filled. When both are zero, MaxY / 10^n stays
                        // zero and the log of zero below is negative infinity.
                        if (Utils.NumberEqualsZero(product.MinY))
                        {
                            product.MinY = product.MaxY / Math.Pow(10, calcLogCycles);
                        }
                        else if (Utils.NumberEqualsZero(product.MaxY))
                        {
                            product.MaxY = product.MinY * Math.Pow(10, calcLogCycles);
                        }

                        double logOfMaxY = Math.Log10(product.MaxY);
                        double logOfMinY = Math.Log10(product.MinY);

                        // The cast truncates toward zero. With MinY = 10 and MaxY = 5000 the
                        // difference is 2.69, giving 2. With 4 cycles that differs, so MaxY
                        // becomes 10 × 10^4 = 100000 and is saved.
                        int logDiff = (int)(logOfMaxY - logOfMinY);

                        if (logDiff != calcLogCycles)
                        {
                            product.MaxY = product.MinY * Math.Pow(10, calcLogCycles);
                            product.SaveGraphProduct();
                            product.SilentSaveProduct();
                        }
                    }
                }
            }

            // Cleared here so that the second pass's call into GetUnitScaleCount, through
            // ShiftScales, does not take its initializing branch.
            IsInitializing = false;

            var isYScaleUnitVariable = false;

            // Second pass: pick the unit scale and conversion factor for each product, then
            // rebuild its title from the updated scale.
            foreach (var product in Graph.Products)
            {
                if (updateOneProduct != null && !ReferenceEquals(product, updateOneProduct)) continue;
                // ShiftScales returns true on every path, so the flag below is raised whenever the
                // editor's selected product is among those processed.
                if (ShiftScales(product))
                {
                    if (ReferenceEquals(GraphManager.Editor.SelectedProduct, product))
                    {
                        isYScaleUnitVariable = true;
                    }
                }
                AxisTitles(product);
            }

            // While the y axis is being dragged, reference lines are redrawn with their hot points
            // so they follow the new scale.
            if (Graph.DraggingYAxis)
            {
                if (GraphManager.GraphReferenceLines != null)
                {
                    foreach (var referenceLine in GraphManager.GraphReferenceLines)
                    {
                        GraphManager.DrawReferenceLine(referenceLine, initializing: false, drawHotPoints: true);
                    }
                }
            }

            // The editor is refreshed once, after all products have their new scale, rather than
            // once per product.
            if (isYScaleUnitVariable)
            {
                GraphManager.Editor.UpdateEditorOnScaleChange();
            }

            // A graph that is neither linear nor log in IsYAxisLinear terms takes the log-cycle
            // count here.
            if (Graph.IsYAxisLinear())
            {
                NumberOfLogCycles = 0;
            }
            else
            {
                NumberOfLogCycles = Graph.GraphData.NumLogCycles;
            }

            // With no products, log graphs report 2 cycles and linear graphs 0. The third pass
            // below then has nothing to format.
            if (!Graph.Products.Any())
            {
                if (Graph.IsYAxisLog())
                {
                    NumberOfLogCycles = 2;
                }
                else
                {
                    NumberOfLogCycles = 0;
                }
            }

            // Third pass: convert the stored range into display units and send it to the chart.
            foreach (var product in Graph.Products)
            {
                if (updateOneProduct != null && !ReferenceEquals(product, updateOneProduct)) continue;
                // YConversionFactor comes from SetYConversionFactor, which is 1 /
                // 1000^UnitScaleCount. A MaxY of 5,000,000 at scale 2 gives a displayed max of 5.
                double productMax = product.MaxY * product.YConversionFactor;
                double productMin = product.MinY * product.YConversionFactor;

                if (Graph.IsYAxisLog())
                {
                    // An empty or inverted log range is reset to start at 1 and span
                    // NumberOfLogCycles. The product's stored values are overwritten here.
                    if (productMin >= productMax)
                    {
                        productMin = 1;
                        product.MinY = 1;
                        productMax = productMin * Math.Pow(10, NumberOfLogCycles);
                        product.MaxY = productMax;
                    }

                    // Values at or below GraphConst.MinYValue are clamped for display only. The
                    // product's MinY is not changed in this branch.
                    if (productMin <= GraphConst.MinYValue)
                    {
                        productMin = GraphConst.MinYValue;
                        productMax = productMin * Math.Pow(10, NumberOfLogCycles);
                    }
                }

                // The chart receives the converted values, not the stored MinY and MaxY.
                FormatAxis(product, productMin, productMax);
            }

            return true;
        }

        /// <summary>
        /// Sends one product's axis range and tick spacing to the FlexChart control. It reads no
        /// other state besides the axis type.
        /// </summary>
        public void FormatAxis(GraphProductViewModel product, double prodMin, double prodMax)
        {
            // Rounding to 8 decimals removes floating noise left by the unit conversions before
            // the values reach the chart.
            prodMin = Math.Round(prodMin, 8);
            prodMax = Math.Round(prodMax, 8);
            double majorUnit, minorUnit;

            // On a log axis the spacing is fixed: minor units of 1 and major units of 10.
            if (Graph.IsYAxisLog())
            {
                minorUnit = 1;
                majorUnit = 10;
            }
            else
            {
                // A linear axis gets five major and twenty minor intervals. A range of 0 to 1000
                // gives major 200 and minor 50.
                majorUnit = (prodMax - prodMin) / 5;
                minorUnit = (prodMax - prodMin) / 20;

                if (prodMin <= 0)
                {
                    List<double> tickList = new List<double>(6);
                    for (int i = 0; i <= 5; i++)
                    {
                        tickList.Add(prodMin + i * majorUnit);
                    }
                }
            }

            Graph.FlexChartControl.SetProductAxisAttributes(product, Graph.IsYAxisLog(), prodMin, prodMax, minorUnit, majorUnit);
        }

        /// <summary>
        /// Returns the cached title from AxisTitles, or the raw product label when none has been
        /// built.
        /// </summary>
        public string GetYAxisTitle(GraphProductViewModel product)
        {
            if (!_yAxisTitles.ContainsKey(product))
            {
                return product.Label;
            }
            return _yAxisTitles[product];
        }

        //We need a SegmentEditor change caused by a a YConversionFactor update
        //in order to correctly display the scale unit text box and adjusted Declines
        private void SetYConversionFactor(GraphProductViewModel product)
        {
            // Inverse-rate products get a factor of 1000^UnitScaleCount and skip the editor
            // refresh. Scale 1 gives 1000.
            if (product.IsInverseRate)
            {
                product.YConversionFactor = 1 / Math.Pow(1000, (product.UnitScaleCount * -1));
                return;
            }

            // The editor is captured first so it can be told about the new factor once the factor
            // has changed.
            var oldSelectEd = GraphManager.Editor.SelectedSegmentEditor as SegmentEditorViewModel;
            var newConverFactor = 1 / Math.Pow(1000, product.UnitScaleCount);
            // Declines are recalculated only on a real change and when a segment is selected. The
            // volume scale is refreshed on every call that has a segment editor.
            if (Utils.NumberNotEquals(product.YConversionFactor, newConverFactor))
            {
                product.YConversionFactor = newConverFactor;
                if (Graph.SelectedSegment != null && oldSelectEd != null)
                {
                    oldSelectEd.OnDeclineValueChanged();
                }
            }
            if (oldSelectEd != null)
                oldSelectEd.UpdateVolumeScale();
        }

        /// <summary>
        /// Stores on the product the day factor implied by the graph's base unit, for later use by
        /// the min/max calculations.
        /// </summary>
        public void InitializeDayFactor(GraphProductViewModel product)
        {
            product.DayFactor = GetDayFactorFromBaseUnit(product, Graph.GraphData.BaseUnit);
        }

        /// <summary>
        /// Returns plotMonthly unless the base unit is days. Days yields plotDaily for
        /// volume-stream products that are not CashFormula, and for any Cumable_Scalar product.
        /// </summary>
        public DayFactorEnum GetDayFactorFromBaseUnit(GraphProductViewModel product, byte baseUnit)
        {
            DayFactorEnum dayFactor = DayFactorEnum.plotMonthly;

            if (baseUnit == BaseUnitsEnum.Days)
            {
                try
                {
                    // Because && binds tighter than ||, the Cumable_Scalar test stands alone. Such
                    // a product plots daily on a days base regardless of its data type.
                    if (product.ProductDataType != GraphProdTypeEnum.CashFormula &&
                        product.ProductDataType != GraphProdTypeEnum.CashFormula &&
                        (GraphUtil.IsVolumeStream(product.ProductType, product.StreamId, product.StreamCategoryId)) ||
                        product.ProductType == Product_TypesEnum.Cumable_Scalar
                        )
                    {
                        dayFactor = DayFactorEnum.plotDaily;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during the stream test is logged and the monthly default is
                    // returned.
                    PRIVARA.Constants.LogCl.Instance.GraphLogError(ex);
                }
            }

            return dayFactor;
        }

        //These methods cover use case situations where 
        //a date did not exist or the data is monthly or daily
        private bool DateIsWithinGraphBounds(DateTime date)
        {
            // On rate-versus-cumulative graphs the date is turned into a cumulative value for the
            // major phase, using history only, and tested against the x range. Other styles
            // compare the date itself.
            double relativeCumeDate;
            if (Graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                return CaseEco.Instance.GetCumVDate(
                    Graph.CaseId,
                    GraphManager.ActiveScenario,
                    0,
                    Graph.MajorPhaseProductId,
                    date,
                    Precedence.HistoryOnly,
                    out relativeCumeDate
                ) && (relativeCumeDate >= Graph.GraphData.RCXMin &&
                      relativeCumeDate <= Graph.GraphData.RCXMax);

            }

            // A graph with no start or end date treats every date as out of bounds.
            if (!Graph.GraphData.GetGraphStartDate(out var graphFirstDate))
                return false;

            if (!Graph.GraphData.GetGraphEndDate(out var graphLastDate))
                return false;

            // Both ends are inclusive.
            return ((date >= graphFirstDate) && (date <= graphLastDate));
        }

        /// <summary>
        /// Finds a single positive product value to scale from. It first picks a date and a history
        /// or projection precedence, then searches back month by month. A return of true means
        /// qValue holds a non-zero value.
        /// </summary>
        private bool GetQValueOld(GraphProductViewModel product, out double qValue)
        {
            qValue = -1;

            ProdDates prodDates;
            // Report output reads the corporate scenario of the case's active scenario. Other
            // output uses the product's own scenario.
            if (Graph.Output == GraphOutputMode.Report)
            {
                if (!CaseEco.Instance.GetProdDates(product.CaseId, Graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                        product.ProductId,
                        false, out prodDates))
                {
                    qValue = 0;
                    return false;
                }
            }
            else if (!CaseEco.Instance.GetProdDates(product.CaseId, product.ScenarioId, 0, product.ProductId,
                        false, out prodDates))
            {
                qValue = 0;
                return false;
            }

            // Defaults used when the report date is not usable. The branches below replace them.
            DateTime valueDate = CurrentUser.DefaultDate;
            Precedence precedence = Precedence.ProjectionOnly;

            // Preference order: the case report date when it falls on the graph, then the last
            // history date, then the first projection date. If none of these is on the graph, no
            // value is found.
            if (GraphUtil.DateIsValid(product.Model.CaseData.ReportDate) && DateIsWithinGraphBounds(product.Model.CaseData.ReportDate))
            {
                valueDate = product.Model.CaseData.ReportDate;
                // The report date uses history precedence when it lies inside the history span,
                // and projection precedence when it lies inside the projection span.
                if (GraphUtil.DateIsValid(prodDates.maxHistDate) && GraphUtil.DateIsValid(prodDates.minHistDate) &&
                    product.Model.CaseData.ReportDate >= prodDates.minHistDate &&
                    product.Model.CaseData.ReportDate <= prodDates.maxHistDate)
                {
                    precedence = Precedence.HistoryOnly;
                }
                else if (GraphUtil.DateIsValid(prodDates.maxProjDate) && GraphUtil.DateIsValid(prodDates.minProjDate) &&
                         product.Model.CaseData.ReportDate >= prodDates.minProjDate &&
                         product.Model.CaseData.ReportDate <= prodDates.maxProjDate)
                {
                    precedence = Precedence.ProjectionOnly;
                }
                else
                {
                    // When the report date lies in neither span, this falls back to the same
                    // last-history and first-projection dates used when there is no report date.
                    qValue = 0;
                    if (GraphUtil.DateIsValid(prodDates.maxHistDate) && DateIsWithinGraphBounds(prodDates.maxHistDate))
                    {
                        valueDate = prodDates.maxHistDate;
                        precedence = Precedence.HistoryOnly;
                    }
                    else if (GraphUtil.DateIsValid(prodDates.minProjDate) && DateIsWithinGraphBounds(prodDates.minProjDate))
                    {
                        valueDate = prodDates.minProjDate;
                        precedence = Precedence.ProjectionOnly;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if (GraphUtil.DateIsValid(prodDates.maxHistDate) && DateIsWithinGraphBounds(prodDates.maxHistDate))
            {
                // Last history month shown on the graph.
                valueDate = prodDates.maxHistDate;
                precedence = Precedence.HistoryOnly;
            }
            else if (GraphUtil.DateIsValid(prodDates.minProjDate) && DateIsWithinGraphBounds(prodDates.minProjDate))
            {
                valueDate = prodDates.minProjDate;
                precedence = Precedence.ProjectionOnly;
            }
            else
            {
                qValue = 0;
                return false;
            }

            // Searches the chosen month and up to eleven months before it. It stops at the first
            // non-zero value, and any failed lookup ends the search with false.
            if (!(qValue > 0))
            {
                for (int i = 0; i < 12; i++)
                {

                    if (Graph.Output == GraphOutputMode.Report)
                    {
                        if (!CaseEco.Instance.GetProductValue(product.CaseId, Graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                                product.ProductId,
                                product.StreamId, (int)product.StreamInterest, valueDate.AddMonths(-i),
                                CurrentUser.DefaultDate,
                                precedence, out qValue))
                        {
                            return false;
                        }
                    }
                    else if (!CaseEco.Instance.GetProductValue(product.CaseId, product.ScenarioId, 0, product.ProductId,
                                 product.StreamId, (int)product.StreamInterest, valueDate.AddMonths(-i), CurrentUser.DefaultDate,
                                 precedence, out qValue))
                    {
                        return false;
                    }

                    // Values are compared with a tolerance through Utils, not with exact equality
                    // to zero.
                    if (!Utils.NumberEqualsZero(qValue)) break;
                }
                return !Utils.NumberEqualsZero(qValue);
            }

            return true;
        }

        /// <summary>
        /// Produces the reference value q that auto-scaling is built around. It takes the larger of
        /// a minimum-side and a maximum-side value from projection or history, and on a log axis it
        /// may raise q by one decade. It returns false when no positive pair can be found.
        /// </summary>
        private bool GetQValue(GraphProductViewModel product, out double qValue)
        {
            qValue = 0D;

            ProdDates prodDates;
            // Same scenario selection as GetQValueOld. Only the date lookup depends on output
            // mode; the projection value lookups below always use the active corporate scenario.
            if (Graph.Output == GraphOutputMode.Report)
            {
                if (!CaseEco.Instance.GetProdDates(product.CaseId, Graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                        product.ProductId,
                        false, out prodDates))
                {
                    return false;
                }
            }
            else if (!CaseEco.Instance.GetProdDates(product.CaseId, product.ScenarioId, 0, product.ProductId,
                        false, out prodDates))
            {
                return false;
            }


            Precedence precedence = Precedence.ProjectionOnly;

            double minVValue = -1;
            double maxVValue = -1;

            // Every branch below needs the graph's date window, so a graph without one cannot
            // auto-scale from values.
            if (!Graph.GraphData.GetGraphStartDate(out var graphFirstDate))
                return false;

            if (!Graph.GraphData.GetGraphEndDate(out var graphLastDate))
                return false;

            #region SEG EXTREMES
            // Products without a decline take q as the largest monthly stream-category value up to
            // the earlier of the case ECL date and the graph end. It must be positive.
            if (product.IsNonBaseProduct) //for those things that don't have decline, i.e., NGL prodType 21 of prodRate
            {
                var grossVMonthlyValues = new double[] { };
                var fromDate = Graph.CaseData.StartDate;
                // Ends the window at the economic limit when that comes before the graph end.
                var toDate = Graph.CaseData.EclDate < graphLastDate ? Graph.CaseData.EclDate : graphLastDate;

                if (!CaseEco.Instance.GetMonthlyStreamCatValues(product.CaseId, product.ScenarioId, product.ProductId, product.StreamCategoryId, (int)product.StreamInterest, fromDate, toDate, out grossVMonthlyValues) ||
                    !grossVMonthlyValues.Any())
                {
                    return false;
                }

                // With monthly values 120, 450 and 300, q is 450.
                qValue = grossVMonthlyValues.ToList().Max();

                return qValue > 0;
            }

            // A product whose segments start and end at zero rate, and that is not formula-based,
            // is scaled from history instead of projection.
            bool isProductLowSG = product.Segments.Any() &&
                                  Utils.NumberEqualsZero(product.Segments[0].BegQ) &&
                                  Utils.NumberEqualsZero(product.Segments.Last().EndQ) && product.ProjectionBasis != ProjectionBasisEnum.Formula;
            // Projection branch: the minimum side comes from the projection start and the maximum
            // side from the projection end. Each end is replaced by the graph's own edge date when
            // it falls off the graph.
            if (GraphUtil.DateIsValid(prodDates.maxProjDate) && GraphUtil.DateIsValid(prodDates.minProjDate) && !isProductLowSG)
            {
                precedence = Precedence.ProjectionOnly;

                if (DateIsWithinGraphBounds(prodDates.minProjDate))
                {
                    // Formula products look the value up at the projection start. Segment products
                    // read the first segment's starting rate. A non-formula product with no
                    // segments keeps -1 and fails the positivity check below.
                    if (product.ProjectionBasis == ProjectionBasisEnum.Formula)
                    {
                        if (!CaseEco.Instance.GetProductValue(product.CaseId, Graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                                product.ProductId,
                                product.StreamId, (int)product.StreamInterest, prodDates.minProjDate,
                                CurrentUser.DefaultDate,
                                precedence, out minVValue))
                        {
                            return false;
                        }
                    }
                    else if (product.Segments.Any())
                    {
                        minVValue = product.Segments[0].BegQ;
                    }
                }
                else if (!CaseEco.Instance.GetProductValue(product.CaseId, Graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                             product.ProductId,
                             product.StreamId, (int)product.StreamInterest, graphFirstDate, CurrentUser.DefaultDate,
                             precedence, out minVValue))
                {
                    return false;
                }

                // Mirrors the start side, using the projection end date and the last segment's
                // ending rate.
                if (DateIsWithinGraphBounds(prodDates.maxProjDate))
                {
                    if (product.ProjectionBasis == ProjectionBasisEnum.Formula)
                    {
                        if (!CaseEco.Instance.GetProductValue(product.CaseId, Graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                                product.ProductId,
                                product.StreamId, (int)product.StreamInterest, prodDates.maxProjDate,
                                CurrentUser.DefaultDate,
                                precedence, out maxVValue))
                        {
                            return false;
                        }
                    }
                    else if (product.Segments.Any())
                    {
                        maxVValue = product.Segments.Last().EndQ;
                    }
                }
                else if (!CaseEco.Instance.GetProductValue(product.CaseId, Graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                             product.ProductId,
                             product.StreamId, (int)product.StreamInterest, graphLastDate, CurrentUser.DefaultDate,
                             precedence, out maxVValue))
                {
                    return false;
                }

            }
            else if (GraphUtil.DateIsValid(prodDates.maxHistDate) && GraphUtil.DateIsValid(prodDates.minHistDate))
            {
                // History branch: the window is the history span, with each end moved to the graph
                // edge when it is off the graph.
                precedence = Precedence.HistoryOnly;

                var firstDate = prodDates.minHistDate;
                var lastDate = prodDates.maxHistDate;

                if (!DateIsWithinGraphBounds(firstDate))
                {
                    firstDate = graphFirstDate;
                }

                if (!DateIsWithinGraphBounds(lastDate))
                {
                    lastDate = graphLastDate;
                }

                // Loads the product's monthly history with smoothing off, so the extremes reflect
                // the unsmoothed amounts.
                var histDataCls = new HistDataCls(product, GraphProdTypeEnum.None, -1, false);

                if (histDataCls == null || histDataCls.MonHxData == null || histDataCls.MonHxData.Count(m => true) == 0)
                {
                    return false;
                }

                // Keeps only the months inside the clamped window, both ends inclusive.
                var histData = histDataCls.MonHxData.Where(h => h.ProductionMonth >= firstDate && h.ProductionMonth <= lastDate).ToList();

                if (histData.Count(h => true) == 0)
                {
                    return false;
                }

                // Here minVValue takes the largest amount and maxVValue the smallest positive one,
                // which is int.MaxValue when no amount is positive. Only the larger of the two is
                // used as q below.
                minVValue = histData.Max(h => h.ProductionAmount);
                maxVValue = histData.Where(h => h.ProductionAmount > 0).Select(h => h.ProductionAmount).DefaultIfEmpty(int.MaxValue).Min();
            }
            #endregion SEG EXTREMES

            // Both sides must be positive. That rejects the -1 defaults and any zero or negative
            // value that was looked up.
            if (minVValue <= 0 || maxVValue <= 0) return false;

            if (Graph.IsYAxisLog())
            {
                // A value above 80% of the next power of ten is pushed up a full decade. 850 has
                // ceiling decade 1000 and is above 800, so q becomes 10000. 500 stays 500.
                double maxValueQ = Math.Max(minVValue, maxVValue);
                double roundedLog = Math.Pow(10, Math.Ceiling(Math.Log10(maxValueQ)));

                if (maxValueQ > roundedLog * .8)
                    qValue = roundedLog * 10;
                else
                    qValue = maxValueQ;
            }
            else
            {
                // A linear axis uses the larger value as is.
                qValue = Math.Max(minVValue, maxVValue);
            }


            return true;
        }

        /// <summary>
        /// Builds an auto-scaled range from q. On a log axis the range spans numLogCycles decades
        /// placed by CalculateMinY. On a linear axis it runs from zero to a rounded multiple of q.
        /// When q cannot be found, a default range is returned. Every path returns true.
        /// </summary>
        public bool GetProductMinMax(GraphProductViewModel product, bool isYAxisLog, int numLogCycles, DayFactorEnum dayFactor, out double minY, out double maxY)
        {
            if (GetQValue(product, out var qValue))
            {
                if (!Utils.NumberEqualsZero(qValue))
                {
                    // For daily plotting, q is divided by the days-per-month constant so the range
                    // matches daily rates.
                    if (dayFactor == DayFactorEnum.plotDaily)
                    {
                        qValue = qValue / GlobalConst.DAYS_PER_MONTH;
                    }

                    if (isYAxisLog)
                    {
                        // Success fixes the span at exactly numLogCycles decades. With MinY = 1
                        // and 4 cycles, MaxY is 10000.
                        if (CalculateMinY(product, numLogCycles, qValue, out minY))
                        {
                            maxY = minY * Math.Pow(10, numLogCycles);
                        }
                        else
                        {
                            // Fallback when CalculateMinY rejects its result. The top is set from
                            // the integer decade of q plus a share of the cycles, and the bottom
                            // is then divided back down from that top.
                            var numLogCyclesHalf = (int)Math.Round(numLogCycles / 2D);
                            var fqLogIntFloor = (int)Math.Log10(qValue);

                            // The major phase sits lower on the axis. Other products get a higher
                            // top so their lines sit apart from it.
                            if (product.ProductId == product.Model.CaseData.MajorPhaseId)
                            {
                                maxY = Math.Pow(10, (fqLogIntFloor + numLogCyclesHalf));
                            }
                            else
                            {
                                maxY = Math.Pow(10, (fqLogIntFloor + numLogCyclesHalf * 3 - 1)); // By having to hit -1 instead of just -.5, we ensure that in the cases where numLogCycles == 2 we're always getting even LOG values
                            }

                            minY = maxY / Math.Pow(10, (fqLogIntFloor - numLogCyclesHalf));
                        }
                    }
                    else
                    {
                        minY = 0;
                        var fqLogIntFloor = (int)Math.Log10(qValue);
                        double factorMagnitude = Math.Pow(10, (fqLogIntFloor + 1));
                        // Rounds q up to the next multiple of one decade above it. For q = 3500,
                        // the decade is 10^4 and ceiling(0.35) × 10^4 gives 10000.
                        double ratioRoundedMagnitude = Math.Ceiling(qValue / factorMagnitude) * factorMagnitude;

                        // The major phase gets the rounded value, volume streams get twice it, and
                        // other streams three times it. So q = 3500 gives 10000, 20000 or 30000.
                        if (product.ProductId == product.Model.CaseData.MajorPhaseId)
                        {
                            maxY = ratioRoundedMagnitude;
                        }
                        else if (GraphUtil.IsVolumeStream(product.ProductType, product.StreamId, product.StreamCategoryId))
                        {
                            maxY = ratioRoundedMagnitude * 2;
                        }
                        else
                        {
                            //non volume streams
                            maxY = ratioRoundedMagnitude * 3;
                        }
                    }
                    return true;
                }
            }

            if (isYAxisLog)
            {
                // A log default starts at the product's unzoomed minimum when fit-to-window sizing
                // is on and that minimum is positive. Otherwise it starts at 1.
                minY = product.BiggieSized && product.UnzoomedYVals.YMin > 0
                           ? product.UnzoomedYVals.YMin
                           : 1;

                maxY = minY * Math.Pow(10, numLogCycles);
            }
            else
            {
                // A linear default is 0 to 1000.
                minY = 0;
                maxY = 1000;
            }

            return true;
        }

        /// <summary>
        /// Picks the bottom of a log axis so that q lands at a chosen height: near the top decade
        /// for the major phase, near the middle for other products. It returns false when the
        /// result is not positive on a log axis, or is negative on a linear one.
        /// </summary>
        private bool CalculateMinY(GraphProductViewModel product, int numLogCycles, double qValue, out double minY)
        {
            // True only when q is an exact power of ten, such as 1000.
            bool isExponentOfTen = Math.Log10(qValue) % 1 == 0;

            if (product.ProductId == product.Model.CaseData.MajorPhaseId)
            {
                if (isExponentOfTen)
                {
                    minY = qValue / Math.Pow(10, numLogCycles);
                    return true;
                }

                // Major phase: take the decade at or above q, or the one beyond it when q exceeds
                // 70% of that decade, then drop numLogCycles decades. q = 350 with 4 cycles gives
                // 1000 / 10^4 = 0.1. q = 800 gives 10^4 / 10^4 = 1.
                var fqLogIntCeiling = Math.Ceiling(Math.Log10(qValue));
                var ratioRoundedMagnitudeFloor = Math.Pow(10, fqLogIntCeiling);

                if (qValue > ratioRoundedMagnitudeFloor * .7)
                {
                    ratioRoundedMagnitudeFloor = Math.Pow(10, fqLogIntCeiling + 1);
                }

                minY = ratioRoundedMagnitudeFloor / Math.Pow(10, numLogCycles);
            }
            else
            {
                // Other products are placed using half the cycle count, rounded down.
                var numLogCyclesQuit = Math.Floor(numLogCycles / 2D);

                // An exact power of ten is divided by one more than the half count. q = 1000 with
                // 4 cycles gives 1000 / 10^3 = 1.
                if (isExponentOfTen)
                {
                    minY = qValue / Math.Pow(10, (numLogCyclesQuit + 1)); //projection B does this
                    return true;
                }

                // Divides the decade below q by half the cycle count. q = 350 with 4 cycles gives
                // 100 / 10^2 = 1, so the axis runs from 1 to 10^4. With 3 cycles, the floor of 1.5
                // is 1, giving 100 / 10 = 10.
                var fqLogIntFloor = Math.Floor(Math.Log10(qValue));
                var rMag = Math.Pow(10, fqLogIntFloor);

                if (numLogCycles % 2 == 0)
                    minY = rMag / Math.Pow(10, numLogCycles / 2D);
                else
                    minY = rMag / Math.Pow(10, numLogCyclesQuit);
            }

            // && binds tighter than ||, so this checks the log test and the linear test
            // separately.
            if (Graph.IsYAxisLog() && minY <= 0 || Graph.IsYAxisLinear() && minY < 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Alternative placement of the log minimum. It forms two candidate powers of ten around q
        /// and lets TestMinValues choose between them based on where q would fall inside the span.
        /// </summary>
        private bool CalculateMinYOld(GraphProductViewModel product, int numLogCycles, double qValue, out double minY)
        {

            double p = 0;
            int n = numLogCycles;
            double y = qValue;
            // The region depends on the product: major phase Top, volume stream Middle, others
            // Bottom. All three branches use the same fraction GraphConst.AutoScaleHalf.
            var region = AutoScaleRegion.Top;

            if (product.ProductId == product.Model.CaseData.MajorPhaseId)
            {
                p = GraphConst.AutoScaleHalf;
            }
            else if (GraphUtil.IsVolumeStream(product.ProductType, product.StreamId, product.StreamCategoryId))
            {
                region = AutoScaleRegion.Middle;
                p = GraphConst.AutoScaleHalf;
            }
            else
            {
                region = AutoScaleRegion.Bottom;
                p = GraphConst.AutoScaleHalf;
            }

            // Candidate minimums are the powers of ten just above and just below q divided by
            // 10^(n·p).
            double logCalc = Math.Log10(y / Math.Pow(10, n * p));
            double ceiling = Math.Ceiling(logCalc);
            double floor = Math.Floor(logCalc);

            if (TestMinValues(y, ceiling, floor, n, p, region, out minY))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For each candidate minimum, it measures how far up the n-cycle span q would sit, as
        /// log10(q / candidate) / n. It compares that with p and keeps a candidate only when the
        /// difference is positive. When both are positive, the smaller difference wins.
        /// </summary>
        private bool TestMinValues(double y, double ceiling, double floor, int numLogCycles, double p, AutoScaleRegion region, out double minY)
        {
            minY = 0;
            double ceilingMagnitude = Math.Pow(10, ceiling);
            double floorMagnitude = Math.Pow(10, floor);
            // Dividing by numLogCycles turns decades into a fraction of the axis height.
            double logCalcCeiling = Math.Log10(y / ceilingMagnitude) / numLogCycles;
            double logCalcFloor = Math.Log10(y / floorMagnitude) / numLogCycles;

            double diffCeiling = 0;
            double diffFloor = 0;
            // Top and Middle need q above the target fraction. Bottom flips the sign so that q
            // needs to be below it.
            switch (region)
            {
                case AutoScaleRegion.Top:
                    diffCeiling = logCalcCeiling - p;
                    diffFloor = logCalcFloor - p;
                    break;
                case AutoScaleRegion.Middle:
                    diffCeiling = logCalcCeiling - p;
                    diffFloor = logCalcFloor - p;
                    break;
                case AutoScaleRegion.Bottom:
                    diffCeiling = p - logCalcCeiling;
                    diffFloor = p - logCalcFloor;
                    break;
            }

            // Returns false, leaving minY at 0, only when neither candidate gives a positive
            // difference.
            if (diffCeiling > 0)
            {
                if (diffFloor > 0)
                {
                    minY = diffCeiling < diffFloor ? ceilingMagnitude : floorMagnitude;
                }
                else
                {
                    minY = ceilingMagnitude;
                }
                return true;
            }

            if (diffFloor > 0)
            {
                minY = floorMagnitude;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds a product's range from its history and projection when resetValues is set or
        /// forced. Otherwise it keeps the stored range. Either way, the result goes through
        /// ValidateScales, which derives the log minimum from the maximum.
        /// </summary>
        public void GetProductMinMax(GraphProductViewModel product, out double minY, out double maxY, bool isYAxisLog, int numLogCycles, DayFactorEnum dayFactor, bool resetValues)
        {
            // Starts from the stored range, so a non-reset call returns it apart from the final
            // validation.
            minY = product.MinY;
            maxY = product.MaxY;

            // With no log cycles, the stored values are returned untouched.
            if (isYAxisLog && numLogCycles <= 0) return;

            // A stored -999 at either end forces a rebuild.
            if (Utils.NumberEquals(minY, -999, GraphUtil.Epsilon) || Utils.NumberEquals(maxY, -999, GraphUtil.Epsilon))
            {
                resetValues = true;
            }

            // While the product list is being built, no rebuild happens, even when it was
            // requested or forced above.
            if (YAxisAttributesViewModel.Instance.BuildingProductList)
            {
                resetValues = false;
            }

            if (resetValues)
            {
                minY = 0;
                maxY = 0;
            }

            // Find our lowest/highest values
            double checkMin = 0; // we will normally set this later, timing is a bit odd with hist/forecast products

            // Starting at double.MinValue lets the code tell "no data seen" apart from a real
            // maximum of zero, for both rebuilds and log axes.
            double checkMax = 0;

            // On a non-reset linear call checkMax starts at 0, so history can only raise it.
            if (resetValues || isYAxisLog)
            {
                checkMax = double.MinValue; // this is the value that will be set later
            }

            // now check all our 'historical' points
            ValidateMinMaxNumbers(product, ref checkMin, ref checkMax, dayFactor);

            // The history scan fills checkMin and checkMax before this block. What follows
            // supplies a maximum when history gave none, then converts it for daily plotting.
            if (resetValues)
            {
                var projHasPrecedence = product.ProjHasPrecedence;
                // Percent products always use the NetPSaleExtreme constant as their maximum.
                if (product.UnitsN == BaseUnitsEnum.Percent)
                {
                    checkMax = GraphConst.NetPSaleExtreme;
                }
                else
                {
                    if (Utils.NumberEquals(checkMax, double.MinValue, GraphUtil.Epsilon))
                    {
                        // With no usable history, the maximum comes from projection: the start or
                        // end rate of the segments, a formula rate near the major phase's form
                        // dates, or a default constant.
                        switch (product.ProjectionBasis)
                        {
                            case ProjectionBasisEnum.TimeBased:
                            case ProjectionBasisEnum.CumBased:
                                {
                                    // Inverse-rate products use the last segment's ending rate.
                                    // Others use the first segment's starting rate. Segments must
                                    // exist and start above zero.
                                    if (product.HasSegments && product.Segments.First().BegQ > 0)
                                    {
                                        if (product.IsInverseRate)
                                        {
                                            checkMax = product.Segments.Last().EndQ;
                                            break;
                                        }
                                        else
                                        {
                                            checkMax = product.Segments.First().BegQ;
                                            break;
                                        }
                                    }

                                    // Products 4 and 5 without positive segments take
                                    // DefaultMaxGRate. All others take DefaultMaxQ.
                                    if (product.ProductId == 4 || product.ProductId == 5)
                                    {
                                        checkMax = GraphConst.DefaultMaxGRate;
                                        break;
                                    }
                                    checkMax = GraphConst.DefaultMaxQ;
                                    break;
                                }
                            // Formula products read the rate at the major phase's first form date,
                            // or its last form date for inverse rates. The result counts only if
                            // normalization succeeds.
                            case ProjectionBasisEnum.Formula:
                                {
                                    var invRate = product.IsInverseRate;
                                    DateTime firstMajSeg;
                                    if (FindMajSeg1(out firstMajSeg, product, invRate))
                                    {
                                        var fq_BvalueOut = 0.0;
                                        var rateDate = firstMajSeg;
                                        // When the product's own precedence finds nothing and
                                        // projection does not already have precedence, a second
                                        // try forces projection.
                                        var isDateSuccess = ProductsUtil.GetRateVDate(product, firstMajSeg, projHasPrecedence, ref fq_BvalueOut);
                                        if (!isDateSuccess && !projHasPrecedence)
                                        {
                                            isDateSuccess = ProductsUtil.GetRateVDate(product, firstMajSeg, true, ref fq_BvalueOut);
                                        }
                                        // When the form-date lookup fails, it retries at the
                                        // midpoint of the product's own form range, provided both
                                        // ends are set. If no midpoint can be found, the method
                                        // returns the reset range without validation.
                                        if (!isDateSuccess)
                                        {
                                            var minFormDate = product.MinFormDate;
                                            var maxFormDate = product.MaxFormDate;
                                            if (minFormDate != CurrentUser.DefaultDate && maxFormDate != DateTime.MaxValue)
                                            {
                                                if (!GraphUtil.GetMidDate(minFormDate, maxFormDate, out var midDate))
                                                {
                                                    return;
                                                }
                                                rateDate = midDate;
                                                isDateSuccess = ProductsUtil.GetRateVDate(product, midDate, projHasPrecedence, ref fq_BvalueOut);
                                            }
                                        }
                                        if (isDateSuccess)
                                        {
                                            bool isNormalized;
                                            fq_BvalueOut = Graph.NormalizeRateHelper.NormalizedRate(product, fq_BvalueOut, rateDate, out isNormalized);
                                            if (isNormalized)
                                            {
                                                checkMax = fq_BvalueOut;
                                            }
                                        }
                                    }
                                    break;
                                }
                            default:
                                break;
                        }

                        // Last resort: the rate one year before the major-phase date, with the
                        // same retry forcing projection precedence.
                        if (Utils.NumberEquals(checkMax, double.MinValue, GraphUtil.Epsilon))
                        {
                            try
                            {
                                var inverseRate = product.IsInverseRate;
                                DateTime majSegDate;
                                if (FindMajSeg1(out majSegDate, product, inverseRate))
                                {
                                    double rateValue = 0;
                                    var isRateFound = ProductsUtil.GetRateVDate(product, majSegDate.AddDays(-GlobalConst.DAYS_PER_YEAR), projHasPrecedence, ref rateValue);
                                    if (!isRateFound && !projHasPrecedence)
                                    {
                                        isRateFound = ProductsUtil.GetRateVDate(product, majSegDate.AddDays(-GlobalConst.DAYS_PER_YEAR), true, ref rateValue);
                                    }
                                    if (isRateFound)
                                    {
                                        checkMax = rateValue;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                PRIVARA.Constants.LogCl.Instance.GraphLogError(ex);
                            }
                        }
                    }

                    // 100000 is used when nothing was found, or when the maximum does not exceed
                    // the minimum.
                    if (Utils.NumberEquals(checkMax, double.MinValue, GraphUtil.Epsilon) || checkMax <= checkMin)
                    {
                        checkMax = 100000;
                    }

                    // Daily plotting converts a monthly maximum to daily by dividing by the
                    // days-per-month constant, or multiplying for inverse rates. Products 4 and 5,
                    // and a zero maximum, are left as they are.
                    if (product.ProductId != 4
                        && product.ProductId != 5
                        && Utils.NumberNotEquals(checkMax, 0, GraphUtil.Epsilon)
                        && dayFactor == DayFactorEnum.plotDaily)
                    {
                        if (product.IsInverseRate)
                        {
                            checkMax *= GlobalConst.DAYS_PER_MONTH;
                        }
                        else
                        {
                            checkMax /= GlobalConst.DAYS_PER_MONTH;
                        }
                    }
                }

            }

            // A rebuilt log maximum is raised to the next power of ten between 10^-4 and 10^10. A
            // value of 3400 becomes 10^4. Values above 10^10 keep their own value.
            if (isYAxisLog)
            {
                if (resetValues)
                {
                    maxY = checkMax;

                    // Now try increasing our upper limit on our Y axis
                    for (int i = -4; i <= 10; i++)
                    {
                        if (maxY <= Math.Pow(10, i))
                        {
                            maxY = Math.Pow(10, i);
                            break;
                        }
                    }
                }
            }
            else
            {
                if (resetValues)
                {
                    // Adds a 10% margin in the direction away from zero, so a negative maximum is
                    // multiplied by 0.9 instead.
                    if (checkMax <= 0)
                    {
                        maxY = checkMax * .9; //Scale maximum by 10 percent
                    }
                    else
                    {
                        maxY = checkMax * 1.1; //Scale maximum by 10 percent
                    }

                    // Rounds the maximum up to a tidy value. The first range that contains it
                    // picks its step: 3740 falls within 5000 and steps by 1000, giving 4000.
                    // CheckRangeExponent always returns true, so the chain ends on its first pass.
                    double vertmax = maxY;
                    for (int i = 0; i < 10; i++)
                    {
                        if (
                            CheckRangeMax(0.5, 0.005, ref vertmax) ||
                            CheckRangeMax(10, 1.0, ref vertmax) ||
                            CheckRangeMax(50, 10.0, ref vertmax) ||
                            CheckRangeMax(100, 20.0, ref vertmax) ||
                            CheckRangeMax(1000, 200.0, ref vertmax) ||
                            CheckRangeMax(5000, 1000.0, ref vertmax) ||
                            CheckRangeMax(10000, 2000.0, ref vertmax) ||
                            CheckRangeMax(50000, 10000.0, ref vertmax) ||
                            CheckRangeMax(100000, 20000.0, ref vertmax) ||
                            CheckRangeMax(500000, 100000.0, ref vertmax) ||
                            CheckRangeExponent(ref vertmax)
                            )
                            break;
                    }

                    maxY = vertmax;

                    // Only a negative minimum is widened and rounded. A positive linear minimum is
                    // reset to zero in ValidateScales.
                    if (checkMin < 0)
                    {
                        // -37 widens to -40.7, falls in the range up to 50 with step 10, and
                        // rounds out to -50.
                        double vertmin = checkMin * 1.1;
                        for (int i = 0; i < 10; i++)
                        {
                            if (
                                CheckRangeMin(0.5, 0.005, ref vertmin) ||
                                CheckRangeMin(10, 1.0, ref vertmin) ||
                                CheckRangeMin(50, 10.0, ref vertmin) ||
                                CheckRangeMin(100, 20.0, ref vertmin) ||
                                CheckRangeMin(1000, 200.0, ref vertmin) ||
                                CheckRangeMin(5000, 1000.0, ref vertmin) ||
                                CheckRangeMin(10000, 2000.0, ref vertmin) ||
                                CheckRangeMin(50000, 10000.0, ref vertmin) ||
                                CheckRangeMin(100000, 20000.0, ref vertmin) ||
                                CheckRangeMin(500000, 100000.0, ref vertmin) ||
                                CheckRangeExponent(ref vertmin)
                                )
                                break;
                        }

                        minY = vertmin;
                    }
                }
            }

            // A rebuilt maximum of zero would leave an empty axis, so it becomes 1000.
            if (resetValues)
            {
                if (Utils.NumberEqualsZero(maxY))
                {
                    maxY = 1000;
                }
            }

            // On a log axis, product 4, unless it is a cash formula, always spans at least
            // 10^numLogCycles.
            if (product.ProductId == 4 && product.ProductDataType != GraphProdTypeEnum.CashFormula)
            {
                if (isYAxisLog && numLogCycles > 0 && maxY < Math.Pow(10, numLogCycles))
                {
                    maxY = Math.Pow(10, numLogCycles);
                }
            }

            // ValidateScales works on copies passed by ref, which are then copied back to the out
            // values.
            double vmax = maxY;
            double vmin = minY;
            ValidateScales(numLogCycles, ref vmax, ref vmin, product.ProductId, isYAxisLog);
            maxY = vmax;
            minY = vmin;
        }

        /// <summary>
        /// When |vert| is within rangeMax, it snaps vert to the first multiple of incr above |vert|
        /// and returns true. Otherwise it leaves vert and returns false. 37 with (50, 10) becomes
        /// 40.
        /// </summary>
        private static bool CheckRangeMax(double rangeMax, double incr, ref double vert)
        {
            // A value exactly on a multiple moves to the next one, because the comparison is
            // strict. 40 becomes 50.
            if (Math.Abs(vert) <= rangeMax)
            {
                for (double range = 0; range <= rangeMax; range += incr)
                {
                    if (Math.Abs(vert) < range)
                    {
                        if (vert >= 0)
                        {
                            vert = range;
                        }
                        else
                        {
                            // A negative maximum is rounded toward zero. -37 with step 10 becomes
                            // -30.
                            vert = (-1 * (range - incr));
                        }
                        break;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as CheckRangeMax, except that a negative value is rounded away from zero, so a
        /// minimum never rises above the data. -37 with step 10 becomes -40.
        /// </summary>
        private static bool CheckRangeMin(double rangeMax, double incr, ref double vert)
        {
            if (Math.Abs(vert) <= rangeMax)
            {
                for (double range = 0; range <= rangeMax; range += incr)
                {
                    if (Math.Abs(vert) < range)
                    {
                        if (vert >= 0)
                        {
                            vert = range;
                        }
                        else
                        {
                            vert = (-1 * (range));
                        }
                        break;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used only after every fixed range has failed, so |vert| is above 500000. It returns
        /// ±10^k, rounding up any |vert| above 10^6 to the next power of ten, and it always returns
        /// true.
        /// </summary>
        private static bool CheckRangeExponent(ref double vert)
        {
            bool found = false;
            // When vert exceeds 10^i, it is replaced by 10^ceiling(log10|vert|), and the loop then
            // stops at that i. 3.2e7 becomes 1e8.
            for (int i = 6; i <= 300; i++)
            {
                if (Math.Abs(vert) <= Math.Pow(10, i))
                {
                    if (vert >= 0)
                    {
                        vert = Math.Pow(10, i);
                        found = true;
                    }
                    else
                    {
                        vert = (-1 * Math.Pow(10, i));
                        found = true;
                    }
                    break;
                }

                if (!found)
                {
                    var next = Math.Ceiling(Math.Log10(Math.Abs(vert)));
                    if (vert >= 0)
                    {
                        vert = Math.Pow(10, next);
                    }
                    else
                    {
                        vert = (-1 * Math.Pow(10, next));
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Chooses the date used for formula-rate lookups: the major-phase product's last form date
        /// when findMax is set, otherwise its first. It reports whether that date is valid.
        /// </summary>
        private bool FindMajSeg1(out DateTime majSeg1, GraphProductViewModel product, bool findMax)
        {
            // A product that is itself the major phase uses its own form dates.
            if (product.ProductId == Graph.MajorPhaseProductId)
            {
                majSeg1 = findMax ? product.MaxFormDate : product.MinFormDate;
            }
            else
            {
                // Without a major-phase product it fails, returning the user's default date.
                var majPhaseProduct = Graph.MajorPhaseProduct;
                if (majPhaseProduct == null)
                {
                    majSeg1 = CurrentUser.DefaultDate;
                    return false;
                }
                majSeg1 = findMax ? majPhaseProduct.MaxFormDate : majPhaseProduct.MinFormDate;
            }

            return GraphUtil.DateIsValid(majSeg1);
        }



        /// <summary>
        /// Widens checkMin and checkMax over the product's normalized history values. Daily-plotted
        /// products also scan the monthly-schedule data. Only values whose normalization succeeded
        /// are counted.
        /// </summary>
        private void ValidateMinMaxNumbers(GraphProductViewModel product, ref double checkMin, ref double checkMax, DayFactorEnum dayFactor)
        {
            // This scan honours the product's smoothing and pre-cum value, so the range matches
            // what is drawn.
            var histData = new HistDataCls(product, GraphProdTypeEnum.None, -1, product.SmoothEnabled, product.PreCumValue);
            bool normalized;
            for (int i = 0;
                i < histData.Count;
                i++)
            {
                var valToDraw = Graph.NormalizeRateHelper.NormalizedRate(product, histData.ProdValue(i), histData.ProdDate(i), out normalized);
                if (normalized)
                {
                    // Negative values count only when the product allows negative rates.
                    if (valToDraw >= 0 || GraphUtil.NegativeRatesAllowed(product))
                    {
                        if (valToDraw > checkMax)
                        {
                            checkMax = valToDraw;
                        }

                        if (valToDraw < checkMin)
                        {
                            checkMin = valToDraw;
                        }
                    }
                }
            }

            // This second scan has no sign filter. Its values are converted to monthly with
            // DailyToMonthlyMult when the axis is not daily.
            if (product.PlotDaily)
            {
                // Loads the history from the case's data model for the active scenario, instead of
                // from the product view model.
                var histDataDaily = new HistDataCls(GraphManager.GetCaseData(product), product.ProductId, GraphManager.ActiveScenario, 0, 
                    GraphProdTypeEnum.MonthlySched, product.StreamCategoryId, product.StreamId, product.StreamInterest, 
                    product.CompletionId, product.ProductType, -1, false, product.PreCumValue);// use datamodel.eco data

                for (int i = 0; i < histDataDaily.Count; i++)
                {
                    double daily;
                    if (dayFactor == DayFactorEnum.plotDaily)
                    {
                        daily = Graph.NormalizeRateHelper.NormalizedRate(product, histDataDaily.ProdValue(i), histDataDaily.ProdDate(i), out normalized);
                    }
                    else
                    {
                        daily = Graph.NormalizeRateHelper.NormalizedRate(product, histDataDaily.ProdValue(i), histDataDaily.ProdDate(i), out normalized) * Graph.DailyToMonthlyMult(product.IsInverseRate, histDataDaily.ProdDate(i));
                    }
                    if (normalized)
                    {
                        double dValue = daily;

                        if (dValue > checkMax)
                        {
                            checkMax = dValue;
                        }

                        if (dValue < checkMin)
                        {
                            checkMin = dValue;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Fills in a maximum that is still unset, then ties the minimum to it. On a log axis the
        /// minimum is exactly numLogs decades below the maximum. On a linear axis a positive
        /// minimum is reset to zero.
        /// </summary>
        private static void ValidateScales(int numLogs, ref double vertMax, ref double vertMin, int productId, bool isYAxisLog)
        {
            // A log axis with no cycles uses 3 here.
            if (isYAxisLog && numLogs <= 0) numLogs = 3;

            // Products 4, 6 and 9 fall back to 100, all others to 10000.
            if (Utils.NumberEquals(vertMax, double.MinValue, GraphUtil.Epsilon))
            {
                switch (productId)
                {
                    case 4:
                    case 6:
                    case 9:
                        vertMax = 100;
                        break;
                    default:
                        vertMax = 10000;
                        break;
                }
            }

            // For example, vertMax = 10000 with 3 cycles gives vertMin = 10^(4-3) = 10.
            if (isYAxisLog)
            {
                vertMin = Math.Pow(10, (Math.Log10(vertMax) - numLogs));
            }
            else
            {
                if (vertMin > 0)
                {
                    vertMin = 0;
                }
            }
        }

        /// <summary>
        /// Builds a label such as "Title (scaled units)". Units come from the case's unit
        /// convention, or from the product when no convention is found. Price and non-primary
        /// streams get a currency form. The rest use the scaled unit string with a per-day or
        /// per-month suffix. Failures are logged and return whatever was built.
        /// </summary>
        public string UnitString(GraphProductViewModel product, bool forceUnit, int forceValue, ProdRoleEnum prodRole = ProdRoleEnum.history, bool noProductName = false)
        {
            string retval = string.Empty;

            // Day and month unit names used as the rate suffix for day-based and month-based
            // graphs.
            var hxUnits = UnitsCls.GetUnitStdName((int)CorpUnitsEnum.day);
            var fxUnits = UnitsCls.GetUnitStdName((int)CorpUnitsEnum.mo);
            var title = product.Label;

            int unitsN = -1, unitsD = -1;

            // Ratio products use the display units. Others use the base units, from the convention
            // or from the product.
            if (GraphManager.CurrentCaseData.GetConventionUnitStruc(product.ProductId, out var unitStruc))
            {
                if (product.ProductType == Product_TypesEnum.Ratio)
                {
                    unitsN = unitStruc.NUnitId;
                    unitsD = unitStruc.DUnitId;
                }
                else
                {
                    unitsN = unitStruc.NBaseUnitId;
                    unitsD = unitStruc.DBaseUnitId;
                }
            }
            else
            {
                if (product.ProductType == Product_TypesEnum.Ratio)
                {
                    unitsN = product.UnitsN;
                    unitsD = product.UnitsD;

                }
                else
                {
                    unitsN = product.BaseUnitN;
                    unitsD = product.BaseUnitD;
                }
            }

            if (GraphManager.GetProductStreamCat(product, out var inheritAttribute))
            {
                string prefix = string.Empty;

                // The magnitude prefix is skipped when the scale applies to the denominator.
                if (!product.ScaleDenominator)
                {
                    prefix = GetProductPrefix(product.UnitScaleCount);
                }

                // Price products read "currency per unit". Base and stream products with a stream
                // id other than 1 read "currency per day or month". Stream id 1 continues to the
                // general path.
                switch (inheritAttribute)
                {
                    case GraphManager.ProductAttribute.Price:
                        retval = title + " (" + prefix + UnitsCls.currencySymbol + "/" + UnitsCls.GetUnitName(unitsN, unitsD) + ")";
                        return retval;
                    case GraphManager.ProductAttribute.Base:
                    case GraphManager.ProductAttribute.Stream:
                        if (product.StreamId != 1)
                        {
                            //for gross stream of NGL
                            if (Graph != null && Graph.GraphData != null)
                            {
                                // If the graph or its data is null, the currency label is skipped
                                // and an empty string is returned.
                                var unitStdName = Graph.GraphData.BaseUnit == BaseUnitsEnum.Days ? hxUnits : fxUnits;
                                retval = title + " (" + prefix + UnitsCls.currencySymbol + "/" + unitStdName + ")";
                            }

                            return retval;
                        }
                        break;
                }
            }

            try
            {
                // forceUnit lets a caller preview a label for a scale count other than the
                // product's current one.
                var count = forceUnit ? forceValue : product.UnitScaleCount;
                var ret = UnitsCls.GetScaledUnits(product, unitsN, unitsD, count);
                // Without a scaled unit string, the title alone is returned.
                if (string.IsNullOrEmpty(ret)) return string.IsNullOrEmpty(title) ? string.Empty : title;

                // Percent and count units are labelled without a scale or rate suffix.
                switch (UnitsCls.GetUnitName(unitsN, unitsD))
                {
                    case "%":
                    case "Percent":
                        if (noProductName)
                            retval = "(%)";
                        else
                            retval = title + " (%)";
                        break;
                    case "#":
                        if (noProductName)
                            retval = "#";
                        else
                            retval = title;
                        break;
                    default:
                        // Cash formulas show the scaled units as they are.
                        switch (product.ProductDataType)
                        {
                            case GraphProdTypeEnum.CashFormula:
                                if (noProductName)
                                    retval = ret;
                                else
                                    retval = title + " (" + ret + ")";
                                break;
                            default:
                                // The Days product is labelled with the resource name and the day
                                // or month unit, with or without noProductName.
                                if (product.ProductId == (int)PRIVARA.ViewModels.e_Prod.Days)
                                {
                                    if (noProductName)
                                    {
                                        if (Graph.GraphData.BaseUnit == BaseUnitsEnum.Days)
                                            retval = Resources.Days + " (" + hxUnits + ")";
                                        else
                                            retval = Resources.Days + " (" + fxUnits + ")";
                                    }
                                    else
                                    {
                                        if (Graph.GraphData.BaseUnit == BaseUnitsEnum.Days)
                                            retval = Resources.Days + " (" + hxUnits + ")";
                                        else
                                            retval = Resources.Days + " (" + fxUnits + ")";
                                    }
                                }
                                else if (ret.IndexOf('/') > 0)
                                {
                                    // A unit string containing '/' after its first character is
                                    // already a rate, so it only passes through ModifyScaleString.
                                    // Others get a day or month suffix added.
                                    if (noProductName)
                                        retval = Graph.NormalizeRateHelper.ModifyScaleString(product, ret, null);
                                    else
                                        retval = title + " (" + Graph.NormalizeRateHelper.ModifyScaleString(product, ret, null) + ")";
                                }
                                else if (Graph.GraphData.BaseUnit == BaseUnitsEnum.Days)
                                {
                                    if (noProductName)
                                        retval = Graph.NormalizeRateHelper.ModifyScaleString(product, ret, null) + "/" + hxUnits;
                                    else
                                        retval = title + " (" + Graph.NormalizeRateHelper.ModifyScaleString(product, ret, null) + "/" + hxUnits + ")";
                                }
                                else
                                {
                                    if (noProductName)
                                        retval = Graph.NormalizeRateHelper.ModifyScaleString(product, ret, null) + "/" + fxUnits;
                                    else
                                        retval = title + " (" + Graph.NormalizeRateHelper.ModifyScaleString(product, ret, null) + "/" + fxUnits + ")";
                                }
                                break;
                        }
                        break;

                }

            }
            catch (Exception ex)
            {
                PRIVARA.Constants.LogCl.Instance.GraphLogError(ex);
            }

            return retval;
        }

        /// <summary>
        /// Maps a scale count to a magnitude prefix: 1 is "M", 2 "MM", 3 "B", 4 "T", and anything
        /// else is empty.
        /// </summary>
        private string GetProductPrefix(int unitScaleCount)
        {
            string retval = string.Empty;
            switch (unitScaleCount)
            {
                case 1:
                    retval = "M";
                    break;
                case 2:
                    retval = "MM";
                    break;
                case 3:
                    retval = "B";
                    break;
                case 4:
                    retval = "T";
                    break;
                default:
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Inverse rates are rescaled by ShiftScalesInverse. Other products get a new unit scale
        /// from GetUnitScaleCount and then a matching conversion factor.
        /// </summary>
        private bool ShiftScales(GraphProductViewModel product)
        {
            if (product.IsInverseRate)
            {
                ShiftScalesInverse(product);
                return true;
            }

            // Writes only on change. SetYConversionFactor still runs on every call so that the
            // factor and the editor stay in step.
            var unitScale = GetUnitScaleCount(product);
            if (product.UnitScaleCount != unitScale)
            {
                product.UnitScaleCount = unitScale;
            }

            //Adjust the YConversionFactor whenever we adjust the unitScaleCount.
            SetYConversionFactor(product);
            return true;
        }

        /// <summary>
        /// Chooses how many thousands-steps to divide by, from MinY on a log axis or MaxY on a
        /// linear one. Only products with variable units change. Ratios never go below 0, base
        /// streams are clamped and other streams are kept at 0 or above.
        /// </summary>
        public int GetUnitScaleCount(GraphProductViewModel product, double minY = -1, double maxY= -1)
        {
            int unitScale = product.UnitScaleCount;

            // A -1 at either end means no range was passed, so the product's stored range is used.
            if (Utils.NumberEquals(minY, -1, GraphUtil.Epsilon) || Utils.NumberEquals(maxY, -1, GraphUtil.Epsilon))
            {
                minY = product.MinY;
                maxY = product.MaxY;
            }

            if (Graph.IsYAxisLog())
            {
                if (product.UnitsAreVariable)
                {
                    // Cuts MinY to 6 decimals before taking its log.
                    minY = Math.Truncate((minY * 1000000)) / 1000000;

                    var werd = Math.Log10(minY);

                    var remainder = werd % 3;

                    // The cast truncates toward zero. MinY = 2e6 has log 6.30 and gives 2. MinY =
                    // 0.5 has log -0.30 and gives 0.
                    unitScale = (int)(werd / 3);

                    // Keeps the current scale when it already matches and MinY is not an exact
                    // power of ten.
                    if (unitScale == product.UnitScaleCount && !Utils.NumberEqualsZero(remainder)) return product.UnitScaleCount;

                    // Ratios are set to scale 0 directly on the product and returned, skipping the
                    // clamps.
                    if (product.ProductType == Product_TypesEnum.Ratio && unitScale < 0)
                    {
                        product.UnitScaleCount = 0;
                        return product.UnitScaleCount;
                    }

                    GraphManager.ProductAttribute inheritAttribute;
                    // Log-axis clamps: base streams stay within -1 to 4, other stream categories
                    // at 0 or above.
                    if (GraphManager.GetProductStreamCat(product, out inheritAttribute))
                    {
                        if (inheritAttribute == GraphManager.ProductAttribute.Base)
                        {
                            if (unitScale < -1)
                                unitScale = -1;

                            else if (unitScale > 4)
                                unitScale = 4;
                        }
                        else
                        {
                            if (unitScale < 0)
                                unitScale = 0;
                        }
                    }
                }
            }
            else
            {
                // A negative MaxY leaves the scale unchanged on a linear axis.
                if (product.UnitsAreVariable && maxY >= 0)
                {
                    // Integer count of digits minus one. MaxY = 40000 gives 4.
                    var divBy3 = (int)Math.Truncate(Math.Log10(maxY));
                    var maxLogCycle = 0;

                    // The scale set in this block is replaced by the calculation that follows it,
                    // so on the linear path the block only clears IsInitializing.
                    if (IsInitializing)
                    {
                        if (divBy3 > 3)
                        {
                            maxLogCycle = divBy3 / 3;
                        }

                        if (unitScale != maxLogCycle - 1)
                        {
                            unitScale = maxLogCycle - 1;
                        }

                        IsInitializing = false;
                    }

                    // Digit counts 3, 6 and 9 give one step less than a third. Others round the
                    // third up, then subtract one. 2,500,000 (6) gives 1, 40000 (4) gives 1, 500
                    // (2) gives 0 and 5 (0) gives -1.
                    if ((divBy3 % 3) == 0)
                    {
                        unitScale = (divBy3 / 3) - 1;
                    }
                    else
                    {
                        unitScale = (int)(Math.Ceiling(divBy3 / 3D) - 1);
                    }

                    if (product.ProductType == Product_TypesEnum.Ratio && unitScale < 0)
                    {
                        product.UnitScaleCount = 0;
                        return product.UnitScaleCount;
                    }

                    GraphManager.ProductAttribute inheritAttribute;
                    // Linear-axis clamps: base streams within -1 to 3, other stream categories at
                    // 0 or above.
                    if (GraphManager.GetProductStreamCat(product, out inheritAttribute))
                    {
                        if (inheritAttribute == GraphManager.ProductAttribute.Base)
                        {
                            if (unitScale < -1)
                                unitScale = -1;

                            else if (unitScale > 3)
                                unitScale = 3;
                        }
                        else
                        {
                            if (unitScale < 0)
                                unitScale = 0;
                        }
                    }
                }
            }

            // Anything below -2 falls back to no scaling.
            if (unitScale < -2)
            {
                unitScale = 0;
            }

            return unitScale;
        }

        /// <summary>
        /// Chooses a thousands exponent for an inverse-rate product, then rescales its stored MinY
        /// and MaxY by 1000^exponent. Because the stored values are changed in place, each call
        /// works from the previous result.
        /// </summary>
        private void ShiftScalesInverse(GraphProductViewModel product)
        {
            try
            {
                int shifterUser = product.UnitScaleCount;
                // A fixed user scale that the numerator unit does not support is treated as
                // variable.
                if (shifterUser != GlobalConst.VARIABLE_UNITS)
                {
                    if (!UnitsCls.HasUnitExponent(product.UnitsN, shifterUser)) shifterUser = GlobalConst.VARIABLE_UNITS;
                }

                bool hadAnyExp = false;
                int highestExp = 0;
                int testUnit = product.UnitsN;
                bool bSet = false;
                if (shifterUser == GlobalConst.VARIABLE_UNITS)
                {
                    // Variable units try exponents from 6 down to -2 and take the first one the
                    // unit supports whose scaled maximum prints in 8 characters or fewer.
                    for (shifterUser = 6; shifterUser >= -2; shifterUser--)
                    {
                        if (UnitsCls.HasUnitExponent(testUnit, shifterUser))
                        {
                            hadAnyExp = true;
                            highestExp = shifterUser;
                            // kMaxY is MaxY multiplied by 1000^exponent. With MaxY = 5 and comma
                            // grouping, exponent 2 prints "5,000,000" (9 characters) and is
                            // skipped, while exponent 1 prints "5,000" and is taken.
                            var factor2 = Math.Pow(1000, (-1 * shifterUser));
                            double kMaxY = product.MaxY / factor2;
                            string valueQ;
                            // Values below 1 are shown with four decimals, so they count as at
                            // least six characters.
                            if (kMaxY < 1)
                            {
                                kMaxY = Math.Round(kMaxY, 4);
                                valueQ = kMaxY.ToString("N4");
                            }
                            else
                            {
                                valueQ = kMaxY.ToString("N0");
                            }

                            if (valueQ.Length <= 8)
                            {
                                bSet = true;
                                break;
                            }
                        }
                    }

                    // If nothing fits, the last exponent the unit supported, which is the lowest
                    // tried, is used. With no supported exponent, 0 is used.
                    if (!bSet)
                    {
                        if (hadAnyExp)
                        {
                            shifterUser = highestExp;
                        }
                        else
                        {
                            shifterUser = 0;
                        }

                    }
                }

                product.UnitScaleCount = shifterUser;

                // Dividing by 1000^(-exponent) is the same as multiplying by 1000^exponent.
                // Exponent 1 turns a MaxY of 5 into 5000.
                var factor = Math.Pow(1000, (-1 * shifterUser));
                product.MaxY = product.MaxY / factor;
                product.MinY = product.MinY / factor;
            }
            catch (Exception ex)
            {
                PRIVARA.Constants.LogCl.Instance.GraphLogError(ex);
            }
        }

        /// <summary>
        /// True for the three test product ids, or when the numerator unit converts as a volume
        /// rate. The product reference is not reassigned.
        /// </summary>
        public bool IsTestProductVolumeBased(ref GraphProductViewModel product)
        {
            switch (product.ProductId)
            {
                case GlobalConst.JCOND_PROD:
                case GlobalConst.JHCTEST_PROD:
                case GlobalConst.JWTEST_PROD:
                    return true;
            }

            var unitStruc = UnitsCls.GetUnitsByID(product.UnitsN);
            if (unitStruc.CorpConvertId == GlobalConst.VOLUME_CONVERT_RATE)
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// Builds the axis title for one product and stores it in the cache that GetYAxisTitle
        /// reads. Cash formulas, rate test products and volume test products have fixed formats.
        /// Everything else goes through UnitString.
        /// </summary>
        private void AxisTitles(GraphProductViewModel product)
        {
            string retval = string.Empty;

            var hxUnits = UnitsCls.GetUnitStdName((int)CorpUnitsEnum.day);

            // Cash formulas show the magnitude prefix before the dollar sign, for example "(MM$)".
            if (product.ProductDataType == GraphProdTypeEnum.CashFormula)
            {
                retval = product.Label + " (" + GetProductPrefix(product.UnitScaleCount) + "$)";
            }
            else
            {
                // Rate test products show their current units. Volume test products add a per-day
                // suffix.
                switch (product.ProductId)
                {
                    case GlobalConst.QDCAS_RTEST_PROD:
                    case GlobalConst.QDC_RTEST_PROD:
                    case GlobalConst.QOR_RTEST_PROD:
                    case GlobalConst.QOR_GTEST_PROD:
                    case GlobalConst.QVL_RTEST_PROD:
                    case GlobalConst.QVL_RES_GROSS_RTEST_PROD:
                        retval = product.Label + " (" + UnitsCls.GetCurrentUnits(product.UnitsN, product.UnitsD) + ")";
                        break;
                    case GlobalConst.JCOND_PROD:
                    case GlobalConst.JHCTEST_PROD:
                    case GlobalConst.JWTEST_PROD:
                        retval = product.Label + " (" + UnitsCls.GetCurrentUnits(product.UnitsN, product.UnitsD) + "/" + hxUnits + ")";
                        break;
                    // General products use UnitString at the product's own scale, with its product
                    // name.
                    default:
                        {
                            retval = UnitString(product, false, 0);
                        }
                        break;
                }
            }

            // Smoothed products are marked with a leading asterisk.
            if (product.SmoothEnabled)
            {
                retval = "*" + retval;
            }

            // Replaces the existing entry or adds a new one, so each product has at most one
            // cached title.
            if (_yAxisTitles.ContainsKey(product))
            {
                _yAxisTitles[product] = retval;
            }
            else
            {
                _yAxisTitles.Add(product, retval);
            }
        }
    }
}
