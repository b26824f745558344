/*
 * Turns the history, test, daily, regression, average and non-base projection data of one
 * GraphViewModel's products into x/y point lists and series data, which the products and the chart
 * control then hold. Each public Draw method walks _graph.Products and skips products that don't
 * fit its case. It reads points through HistDataCls or the eco engine, maps dates or major-phase
 * cums to x positions and rates to y positions through _graph helpers, and clamps or drops points
 * outside the product's MinY/MaxY band. The results go to calls such as AssignHistoryData,
 * AddHistoryCaseSeriesData or NonEditableSegments.Add. CountHistoryPoints and CountDailyPoints
 * pick the index range and thinning step that the drawing loops share. DrawNonBaseProducts clears
 * non-base segments and then calls DrawStreamCat once per scenario, passing two small sorted-list
 * trackers so that cash formulas and special streams are drawn only once per scenario.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DragDrop;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using Infragistics.Windows.Themes;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Printing.IndexedProperties;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Graphics.Utility;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using BralaNor;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// <para>
    /// This class is responsible for loading all of the renderable product data
    /// onto the specified GraphViewModel's FlexChart instance.
    /// </para>
    /// </summary>
    public class PlotRenderer
    {
        #region structures & classes

        /// <summary>
        /// <para>
        /// Class used to keep track of CashFormulas for a given Scenario
        /// Cash Formulas are product independent, so we need to make sure
        /// not to plot a CashFormula for a given scenario more than once
        /// </para>
        /// </summary>
        public class CashFormulaScenarioPlottedClass
        {
            /// <summary>
            /// Scratch key reused by HasBeenPlotted and AddCashFormulaScenario. Because it is a
            /// struct, List.Add stores a copy, so overwriting the field for the next lookup leaves
            /// entries already in the list unchanged.
            /// </summary>
            private CashFormulaScenarioPlottedStruct cfsp;
            private CashFormulaScenarioPlottedStructComparer cashFormulaScenarioPlottedStructComparer = new CashFormulaScenarioPlottedStructComparer();
            /// <summary>
            /// Kept sorted by the comparer after every add, because BinarySearch in HasBeenPlotted
            /// needs sorted input; an unsorted list would make lookups miss entries. The 1000 is
            /// only an initial capacity, not a limit.
            /// </summary>
            private List<CashFormulaScenarioPlottedStruct> plotList = new List<CashFormulaScenarioPlottedStruct>(1000);

            private struct CashFormulaScenarioPlottedStruct
            {
                public int corpScenarioId;
                public long uniqueKey;
            }

            /// <summary>
            /// Orders keys by uniqueKey first and corpScenarioId second, so two entries are equal
            /// only when both fields match. For example (5, 2) sorts before (5, 3), which sorts
            /// before (6, 1).
            /// </summary>
            private class CashFormulaScenarioPlottedStructComparer : IComparer<CashFormulaScenarioPlottedStruct>
            {
                public CashFormulaScenarioPlottedStructComparer()
                {
                }

                int IComparer<CashFormulaScenarioPlottedStruct>.Compare(CashFormulaScenarioPlottedStruct x, CashFormulaScenarioPlottedStruct y)
                {
                    if (x.uniqueKey > y.uniqueKey)
                    {
                        return (1);
                    }
                    if (x.uniqueKey < y.uniqueKey)
                    {
                        return (-1);
                    }

                    if (x.corpScenarioId > y.corpScenarioId)
                    {
                        return (1);
                    }
                    if (x.corpScenarioId < y.corpScenarioId)
                    {
                        return (-1);
                    }

                    return (0);
                }
            }

            public CashFormulaScenarioPlottedClass()
            {
            }

            /// <summary>
            /// Returns true when this product key and scenario pair was added before. An empty list
            /// answers false without searching. Otherwise BinarySearch returns a non-negative index
            /// only on an exact match, and a negative complement when the pair is absent.
            /// </summary>
            public bool HasBeenPlotted(long uniqueKey, int corpScenarioId)
            {
                if (plotList.Count <= 0)
                {
                    return (false);
                }

                cfsp.uniqueKey = uniqueKey;
                cfsp.corpScenarioId = corpScenarioId;

                int i = plotList.BinarySearch(cfsp, cashFormulaScenarioPlottedStructComparer);
                if ((i >= 0) && (i < plotList.Count))
                {
                    return (true);
                }

                return (false);
            }

            /// <summary>
            /// Adds the pair and then resorts the whole list so the next binary search stays valid.
            /// No duplicate check is made here; DrawStreamCat calls HasBeenPlotted first and adds
            /// only when that returned false.
            /// </summary>
            public void AddCashFormulaScenario(long uniqueKey, int corpScenarioId)
            {
                cfsp.uniqueKey = uniqueKey;
                cfsp.corpScenarioId = corpScenarioId;

                plotList.Add(cfsp);
                plotList.Sort(cashFormulaScenarioPlottedStructComparer);
            }
        }

        /// <summary>
        /// <para>
        /// Class used to keep track of ScenarioIds for each SpecialStream plotted.
        /// SpecialStreams are product dependent but scenario independent, so we need to make sure
        /// not to plot the same SpecialStream for a given scenario more than once.
        /// </para>
        /// </summary>
        public class SpecialStreamScenarioPlottedClass
        {
            /// <summary>
            /// Scratch key for lookups and adds; as a struct it is copied into the list on Add, so
            /// reusing it is harmless to stored entries.
            /// </summary>
            private SpecialStreamScenarioPlottedStruct specialStreamScenarioPlottedStruct;
            private SpecialStreamScenarioPlottedStructComparer specialStreamScenarioPlottedStructComparer = new SpecialStreamScenarioPlottedStructComparer();
            /// <summary>
            /// Sorted after every add with the same comparer used for searching, which the binary
            /// search depends on.
            /// </summary>
            private List<SpecialStreamScenarioPlottedStruct> plotList = new List<SpecialStreamScenarioPlottedStruct>(1000);

            /// <summary>
            /// Lookup key for special streams; all five fields take part in the comparison.
            /// </summary>
            private struct SpecialStreamScenarioPlottedStruct
            {
                public int corpProductId;
                public int corpScenarioId;
                public int corpStreamId;
                public Stream_InterestEnum StreamInterest;
                public int corpStreamCategoryId;
            }

            /// <summary>
            /// Orders by product, scenario, stream, stream category and finally stream interest,
            /// comparing the enum by its underlying value. The first field that differs decides the
            /// order, and 0 is returned only when all five match.
            /// </summary>
            private class SpecialStreamScenarioPlottedStructComparer : IComparer<SpecialStreamScenarioPlottedStruct>
            {
                public SpecialStreamScenarioPlottedStructComparer()
                {
                }

                int IComparer<SpecialStreamScenarioPlottedStruct>.Compare(SpecialStreamScenarioPlottedStruct x, SpecialStreamScenarioPlottedStruct y)
                {
                    if (x.corpProductId > y.corpProductId)
                    {
                        return (1);
                    }
                    if (x.corpProductId < y.corpProductId)
                    {
                        return (-1);
                    }

                    if (x.corpScenarioId > y.corpScenarioId)
                    {
                        return (1);
                    }
                    if (x.corpScenarioId < y.corpScenarioId)
                    {
                        return (-1);
                    }

                    if (x.corpStreamId > y.corpStreamId)
                    {
                        return (1);
                    }
                    if (x.corpStreamId < y.corpStreamId)
                    {
                        return (-1);
                    }

                    if (x.corpStreamCategoryId > y.corpStreamCategoryId)
                    {
                        return (1);
                    }
                    if (x.corpStreamCategoryId < y.corpStreamCategoryId)
                    {
                        return (-1);
                    }

                    if (x.StreamInterest > y.StreamInterest)
                    {
                        return (1);
                    }
                    if (x.StreamInterest < y.StreamInterest)
                    {
                        return (-1);
                    }

                    return (0);
                }
            }

            public SpecialStreamScenarioPlottedClass()
            {
            }

            /// <summary>
            /// True only when an entry with all five fields equal exists. Like the cash formula
            /// tracker, it relies on the list being sorted by the same comparer used for the
            /// search; an empty list returns false at once.
            /// </summary>
            public bool HasBeenPlotted(int corpProductId, int corpScenarioId, int corpStreamId, int corpStreamCategoryId, Stream_InterestEnum streamInterest)
            {
                if (plotList.Count <= 0)
                {
                    return (false);
                }

                specialStreamScenarioPlottedStruct.corpProductId = corpProductId;
                specialStreamScenarioPlottedStruct.corpScenarioId = corpScenarioId;
                specialStreamScenarioPlottedStruct.corpStreamId = corpStreamId;
                specialStreamScenarioPlottedStruct.corpStreamCategoryId = corpStreamCategoryId;
                specialStreamScenarioPlottedStruct.StreamInterest = streamInterest;

                int i = plotList.BinarySearch(specialStreamScenarioPlottedStruct, specialStreamScenarioPlottedStructComparer);
                if ((i >= 0) && (i < plotList.Count))
                {
                    return (true);
                }

                return (false);
            }

            /// <summary>
            /// Stores the key and resorts the list. corpStreamCategoryId is not assigned here, so
            /// the entry takes whatever value the scratch struct already holds. In DrawStreamCat,
            /// that is the category id just set by HasBeenPlotted for the same product.
            /// </summary>
            public void AddSpecialStreamScenario(int corpProductId, int corpScenarioId, int corpStreamId, Stream_InterestEnum streamInterest)
            {
                specialStreamScenarioPlottedStruct.corpProductId = corpProductId;
                specialStreamScenarioPlottedStruct.corpScenarioId = corpScenarioId;
                specialStreamScenarioPlottedStruct.corpStreamId = corpStreamId;
                specialStreamScenarioPlottedStruct.StreamInterest = streamInterest;

                plotList.Add(specialStreamScenarioPlottedStruct);
                plotList.Sort(specialStreamScenarioPlottedStructComparer);
            }
        }

        #endregion

        #region fields

        /// <summary>
        /// Graph whose products, settings, case data and chart control the drawing methods read and
        /// write; the renderer keeps no other state across calls.
        /// </summary>
        private readonly GraphViewModel _graph;

        #endregion

        public PlotRenderer(GraphViewModel graphViewModel)
        {
            _graph = graphViewModel;
        }

        #region methods

        /// <summary>
        /// <para>
        /// This function draws monthly and daily history for the specified case.
        /// </para>
        /// </summary>
        public bool DrawHistoryRT(byte alpha, int caseId)
        {
            // Non-base products are drawn by DrawNonBaseProducts, so this loop handles only base
            // products. Test products go through DrawTestData; other products go through
            // DrawMonthlyHistory when their GraphHistory flag is set.
            foreach (GraphProductViewModel product in _graph.Products)
            {
                if (product.IsNonBaseProduct)
                {
                    continue;
                }

                if (product.ProductType == Product_TypesEnum.TestProduct)
                {
                    // A false result from DrawTestData (invalid test dates or no usable points) is
                    // not treated as a failure of the whole call; the loop just moves on to the
                    // next product.
                    if (DrawTestData(caseId, product))
                    {
                        continue;
                    }
                }
                else
                {
                    if (product.GraphHistory)
                    {
                        DrawMonthlyHistory(product);
                    }
                }
            }

            // Daily data is drawn once for all products after the per-product pass. Only its
            // failure, when the graph start or end date can't be read, makes this method return
            // false.
            if (!DrawDailyData(caseId))
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Reads the product's history date range, stores it on the product, loads the monthly
        /// points in that range and assigns them as the product's history series. Returns false
        /// when the dates are missing or invalid or no usable history exists. Returns true without
        /// changing the history series when no points were produced.
        /// </summary>
        public bool DrawMonthlyHistory(GraphProductViewModel product)
        {
            PRIVARA.PHD.EcoEngine.ProdDates prodDates;

            bool isValid = false;

            // Report output reads dates for the case's own active scenario, while interactive
            // output uses the globally active scenario.
            if (_graph.Output == GraphOutputMode.Report)
            {
                isValid = GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                        product.ProductId, false, out prodDates, false);
            }
            else
            {
                isValid = GraphManager.GetProdDates(_graph.CaseData, GraphManager.ActiveScenario, 0,
                        product.ProductId, false, out prodDates, false);
            }

            if (!isValid)
            {
                return (false);
            }

            // Both ends of the history range must be valid dates. If either is invalid, the
            // product's stored dates stay unchanged and nothing is drawn.
            if ((!GraphUtil.DateIsValid(prodDates.minHistDate)) ||
                    (!GraphUtil.DateIsValid(prodDates.maxHistDate)))
            {
                return (false);
            }

            // The product range is updated before FillXYValues runs, because that method compares
            // each point date against MinHistoryDate and MaxHistoryDate.
            if (product.MinHistoryDate != prodDates.minHistDate)
            {
                product.MinHistoryDate = prodDates.minHistDate;
            }

            if (product.MaxHistoryDate != prodDates.maxHistDate)
            {
                product.MaxHistoryDate = prodDates.maxHistDate;
            }

            //force history date to the middle of the month
            DateTime monthlySchedDate = new DateTime(prodDates.minHistDate.Year, prodDates.minHistDate.Month, GlobalConst.MonthlySchedDay);
            // Both bounds are moved to the same fixed day of their months, so the range covers
            // whole months from the first to the last history month, whatever day the stored dates
            // carry.
            DateTime lastHistDate = new DateTime(prodDates.maxHistDate.Year, prodDates.maxHistDate.Month, GlobalConst.MonthlySchedDay);

            // FillHistClsData returns false when the product has no history or every value in the
            // range is zero or negative, which ends the drawing here.
            if (!FillHistClsData(product, monthlySchedDate, lastHistDate,
                    out int numPoints, out int startPoint, out int endPoint, out int stepPoint,
                    out HistDataCls histDataCls))
            {
                return (false);
            }

            List<double> XValues = new List<double>();
            List<double> YValues = new List<double>();
            CaseSeriesData caseSeriesData = null;
            // FillXYValues replaces both lists with new ones through ref. caseSeriesData is null
            // here, so no series points are recorded for these non-test products.
            if (!FillXYValues(product, numPoints, startPoint, endPoint, stepPoint, monthlySchedDate, ref histDataCls, ref XValues, ref YValues, ref caseSeriesData))
            {
                return (false);
            }

            // don't replot if we don't have at least one valid point somewhere!
            if (YValues.Count > 0 && XValues.Count > 0)
            {
                product.AssignHistoryData(XValues, YValues);
            }

            return (true);
        }

        /// <summary>
        /// Draws a test product's history. When test production data exists for the current case,
        /// the matching record is converted by _graph.FillXYValues. Otherwise points come from the
        /// case's test history dates through FillHistClsData and FillXYValues. The series data
        /// created up front receives the points in either path and is attached to the product at
        /// the end.
        /// </summary>
        public bool DrawTestData(int caseId, GraphProductViewModel product)
        {
            bool res = false;
            // Read before the case check. The record lookup only happens when caseId is the
            // current case and the data is non-null and non-empty.
            var ProductionData = ProductionHistoryData.ReadTestData(_graph);
            var caseSeriesData = product.GetNewTestHistorySeriesData(caseId);
            if (ProductionData != null && caseId == GraphManager.CurrentCaseId && ProductionData.Any())
            {
                // better be available as we're replotting and checked above...
                var data = ProductionData.FirstOrDefault(d => d.CorpProductId == product.ProductId && d.TestCompletionId is int && d.TestCompletionId == product.CompletionId);
                if (data != null)
                {
                    _graph.FillXYValues(product, data.ProductionValues, false, caseSeriesData);
                    res = true;
                }
            }

            // Fallback when no matching record was found or the case isn't the current one.
            if (!res)
            {
                //Original logic
                DateTime testHistoryStartDate = _graph.CaseData.GetTestHistoryStartDate(product.CompletionId, product.ProductId);
                DateTime testHistoryEndDate = _graph.CaseData.GetTestHistoryEndDate(product.CompletionId, product.ProductId);

                if ((!GraphUtil.DateIsValid(testHistoryStartDate)) ||
                        (!GraphUtil.DateIsValid(testHistoryEndDate)))
                {
                    return (false);
                }

                // A positive TestMonths limits the window to that many months before the last test
                // date. For example, an end date of 15 Jun 2022 with TestMonths 6 gives a start of
                // 15 Dec 2021. Zero or less keeps the full test history.
                if (GraphSettingsViewModel.Instance.TestMonths > 0)
                {
                    testHistoryStartDate = testHistoryEndDate.AddMonths(-GraphSettingsViewModel.Instance.TestMonths);
                }

                if (!FillHistClsData(product, testHistoryStartDate, testHistoryEndDate,
                        out int numPoints, out int startPoint, out int endPoint, out int stepPoint,
                        out HistDataCls histDataCls))
                {
                    return (false);
                }

                List<double> XValues = new List<double>(numPoints);
                List<double> YValues = new List<double>(numPoints);

                // The series created at the top is passed by ref; since this is a test product,
                // FillXYValues appends each point to it.
                if (!FillXYValues(product, numPoints, startPoint, endPoint, stepPoint,
                        testHistoryStartDate, ref histDataCls, ref XValues, ref YValues, ref caseSeriesData))
                {
                    return (false);
                }
            }

            // Reached after either the fast path or a successful fallback, so both attach their
            // series here.
            product.AddHistoryCaseSeriesData(caseSeriesData);

            return (true);
        }

        /// <summary>
        /// Converts the points from startPoint to endPoint, taking every stepPoint-th index, into
        /// chart x positions and y values. Every visited index adds exactly one x and one y, so the
        /// lists stay the same length. Rejected points are not skipped; they are set to -1 and then
        /// go through the same clamping as other values. Also widens the product's MinPlotY and
        /// MaxPlotY to cover the nonzero values seen. Returns false only when the graph has no
        /// start date.
        /// </summary>
        private bool FillXYValues(GraphProductViewModel product,
                int numPoints, int startPoint, int endPoint, int stepPoint, DateTime minFormDate,
                ref HistDataCls histDataCls, ref List<double> XValues, ref List<double> YValues, ref CaseSeriesData seriesData)
        {
            if (!_graph.GraphData.GetGraphStartDate(out DateTime graphStartDate))
            {
                return (false);
            }

            double prodValue = 0;
            bool bRejectPoint = false;

            // The caller's lists are replaced here, sized for the expected point count.
            YValues = new List<double>(numPoints);
            XValues = new List<double>(numPoints);

            if (product.ProductDataType == GraphProdTypeEnum.Cum)
            {
                // Cum products get room for the whole rate-time span in months, or numPoints if
                // that is larger. For example, 10 years gives 120 unless more than 120 points are
                // expected.
                int rtNumMonths = (_graph.GraphData.RTNumberYears) * 12;

                if (numPoints > rtNumMonths)
                {
                    rtNumMonths = numPoints;
                }

                YValues = new List<double>(rtNumMonths);
                XValues = new List<double>(rtNumMonths);
            }

            // loop through all the points looking at all bits of data
            for (int idx = startPoint; idx <= endPoint; idx += stepPoint)
            {
                DateTime date_time = histDataCls.ProdDate(idx);
                // For example, a point dated 15 Mar 2020 becomes 1 Apr 2020 on a days axis.
                if (_graph.IsXAxisDays())
                {
                    // Set the production date reference to the first day of the following month
                    // to accurately calculate the number of days per month for MBT graphs.
                    date_time = new DateTime(date_time.Year, date_time.Month, 1).AddMonths(1);
                }

                bRejectPoint = false;

                // Normalization uses the stored date, not the shifted one. When the helper reports
                // that the rate can't be normalized, the point is rejected.
                prodValue = _graph.NormalizeRateHelper.NormalizedRate(product, histDataCls.ProdValue(idx), histDataCls.ProdDate(idx), out bool normalizeRates);

                if (!normalizeRates)
                {
                    bRejectPoint = true;
                }

                // Negative values mark missing history. Inside the product's history range,
                // monthly scheduled and cum products show them as zero unless SysPref allows null
                // points. In other cases the negative value passes through and is handled as a
                // non-positive value below.
                if (!bRejectPoint && prodValue < 0 &&
                    date_time >= product.MinHistoryDate && date_time <= product.MaxHistoryDate)
                {
                    // if we don't have enough data to pass the history binning rules
                    // (e.g. min number of wells per product), show a zero
                    if ((product.ProductDataType == GraphProdTypeEnum.MonthlySched) ||
                        (product.ProductDataType == GraphProdTypeEnum.Cum))
                    {
                        if (!SysPref.AllowNullDataPoints)
                        {
                            bRejectPoint = false;
                            prodValue = 0;
                        }
                    }
                }

                // Zero values don't affect the plot range. A MinPlotY that equals zero is treated
                // as unset, so the first nonzero value becomes the new minimum.
                if (!prodValue.NumberEqualsZero())
                {
                    if (prodValue > product.MaxPlotY)
                    {
                        product.MaxPlotY = prodValue;
                    }

                    if (product.MinPlotY.NumberEqualsZero() || prodValue < product.MinPlotY)
                    {
                        product.MinPlotY = prodValue;
                    }
                }

                if (!bRejectPoint)
                {
                    // On material balance time axes the y conversion is skipped here and done
                    // further down, after the x position is computed.
                    if (_graph.GraphData.RtAxisStyle != RTXAxisStyleEnum.MatBalTime)
                    {
                        if (prodValue > 0)
                        {
                            // Daily base unit for a product that is neither a ratio nor a test
                            // product and plots daily: the monthly value is divided by the days
                            // GetDays returns for that date and scaled by the product's y factor.
                            // For example, 3000 over 30 days gives 100 times the factor. Other
                            // cases go through MonthlyRateToYPos.
                            if (_graph.GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerDay &&
                                product.ProductType != Product_TypesEnum.Ratio &&
                                product.ProductType != Product_TypesEnum.TestProduct &&
                                product.PlotDaily)
                            {
                                // graph as a daily rate. that is normalize the prodvalue
                                // to a 30 day month...we need to convert this number
                                // by the number of days prior to xy conversion.  conversion
                                // to xy format isn't needed past this.
                                prodValue /= _graph.GetDays(product, date_time);
                                prodValue *= product.YConversionFactor;
                            }
                            else
                            {
                                prodValue = _graph.MonthlyRateToYPos(prodValue, date_time, product, true, ProdRoleEnum.history);
                            }
                        }
                        // scaleByYConvFactor with this ratio.
                        var ratioYConvFactor = GraphManager.GetRatioYConvFactor(product);
                        prodValue *= ratioYConvFactor;
                    }
                }
                else
                {
                    // -1 marks a rejected point; it still receives an x and a y below.
                    prodValue = -1;
                }

                // reject this point if it is after the last recomp
                DateTime lastRecompDate = product.MaxHistoryDate;
                // For monthly scheduled products on a date x axis, points after the product's last
                // history date become rejected points; day-based x axes are exempt from this
                // check.
                if (GraphUtil.DateIsValid(product.MaxHistoryDate) &&
                    (date_time > lastRecompDate) &&
                    product.ProductDataType == GraphProdTypeEnum.MonthlySched &&
                    !_graph.IsXAxisDays())
                {
                    prodValue = -1;   // skip
                    bRejectPoint = true;
                }

                histDataCls.SourceCaseID(idx);

                // Multi-well graphs clamp every value into the band from MinY to MaxY scaled by
                // YConversionFactor. A rejected -1 therefore lands on the lower edge whenever that
                // edge is above -1.
                if (_graph.IsMultiWell())
                {
                    if (prodValue > product.MaxY * product.YConversionFactor)
                    {
                        YValues.Add(product.MaxY * product.YConversionFactor);
                    }
                    else if (prodValue < product.MinY * product.YConversionFactor)
                    {
                        YValues.Add(product.MinY * product.YConversionFactor);
                    }
                    else
                    {
                        YValues.Add(prodValue);
                    }

                    XValues.Add(_graph.DateToRTXPos(date_time, graphStartDate, true));
                }
                else
                {
                    if (_graph.GraphData.RtAxisStyle == RTXAxisStyleEnum.MatBalTime)
                    {
                        // The material balance time x position comes from the date and the raw
                        // value; "/= 1.0" leaves the value unchanged. The y conversion happens
                        // only after this call.
                        XValues.Add(_graph.DisplayProjections.DateToRTXPosMBT(date_time, prodValue /= 1.0));
                        prodValue = _graph.MonthlyRateToYPos(prodValue, date_time, product, true, ProdRoleEnum.history);
                    }
                    else
                    {
                        XValues.Add(_graph.DateToRTXPos(date_time, graphStartDate, true));
                    }

                    // Zero, negative and rejected values are drawn at the bottom. They go just
                    // under the lower band edge (99 percent of it) when out-of-band values are
                    // shown, and otherwise at a tenth of MinY without the y factor.
                    if (prodValue <= 0)
                    {
                        if (GraphManager.ShowOOBYValues)
                        {
                            YValues.Add(product.MinY * product.YConversionFactor * .99);
                        }
                        else
                        {
                            YValues.Add(product.MinY * .1);
                        }
                    }
                    else if (prodValue > product.MaxY * product.YConversionFactor && GraphManager.ShowOOBYValues)
                    {
                        YValues.Add(product.MaxY * product.YConversionFactor);
                    }
                    else if (prodValue < product.MinY * product.YConversionFactor && GraphManager.ShowOOBYValues)
                    {
                        YValues.Add(product.MinY * product.YConversionFactor);
                    }
                    else
                    {
                        YValues.Add(prodValue);
                    }
                }

                // Only test products feed the case series; for other products the caller uses the
                // x and y lists.
                if (product.ProductType == Product_TypesEnum.TestProduct)
                {
                    if (seriesData != null)
                    {
                        seriesData.Add(new SegmentDataPoint(XValues.Last(), YValues.Last()));
                    }
                }
            }

            return (true);
        }

        /// <summary>
        /// <para>
        /// Draws a daily rate time product for the specified case.
        /// </para>
        /// </summary>
        public bool DrawDailyData(int caseId)
        {
            if (!_graph.GraphData.GetGraphStartDate(out DateTime graphStartDate))
            {
                return (false);
            }

            if (!_graph.GraphData.GetGraphEndDate(out DateTime graphEndDate))
            {
                return (false);
            }

            List<double> XValues = new List<double>();
            List<double> YValues = new List<double>();
            double prodValue = 0;
            bool bIsRejectedPoint = false;

            // Axes other than months offset start at the major phase's first history date when
            // that date is valid, so the daily range follows the history instead of the graph's
            // own start.
            if (_graph.GraphData.RtAxisStyle != RTXAxisStyleEnum.MonthsOfs)
            {
                var MBTresults = GraphManager.GetProdDates(_graph.CaseData, GraphManager.ActiveScenario, 0, _graph.CaseData.MajorPhaseId,
                        false, out var dates, false);
                if (MBTresults && GraphUtil.DateIsValid(dates.minHistDate))
                {
                    graphStartDate = dates.minHistDate;
                }
            }

            // An invalid, empty or reversed range is not an error; true is returned with nothing
            // drawn, so DrawHistoryRT still succeeds.
            if (!GraphUtil.DateIsValid(graphStartDate) || 
                !GraphUtil.DateIsValid(graphEndDate) || graphEndDate <= graphStartDate)
            {
                return (true);
            }

            XValues = new List<double>();
            YValues = new List<double>();

            List<ProductionColumnValues> ProductionData = ProductionHistoryData.ReadDailyData(_graph);
            bool bAnyTrendsToBePlotted = false;
            foreach (var product in _graph.Products)
            {
                if (bAnyTrendsToBePlotted && !product.PlotDaily)
                {
                    product.PlotDaily = true;
                }

                // Daily history is drawn only for products with an id above -1, on stream 0 with
                // gross interest. Any other product has its daily series for this case removed.
                if (!product.PlotDaily || product.ProductId <= -1 || product.StreamId != 0 || product.StreamInterest != Stream_InterestEnum.Int_Gross)
                {
                    product.RemoveDailyHistorySeriesData(caseId);
                    continue;
                }

                // On rate-time graphs only the product whose id is 4 keeps daily history; every
                // other product's daily series for the case is removed.
                if (_graph.GraphStyle == GraphStyleEnum.rateTime &&
                    product.ProductId != 4)
                {
                    product.RemoveDailyHistorySeriesData(caseId);
                    continue;
                }

                bool showDailyHistory = false;
                // A new daily series for the case; points from either path below go into it.
                var caseSeriesData = product.GetNewDailyHistorySeriesData(caseId);
                if (product.PlotDaily && ProductionData != null && caseId == GraphManager.CurrentCaseId && ProductionData.Any())
                {
                    // Takes the first record for the product; later records for the same product
                    // are ignored.
                    var data = ProductionData.FirstOrDefault(d => d.CorpProductId == product.ProductId); // can't filter by completionId as null for daily!
                    if (data != null)
                    {
                        _graph.FillXYValues(product, data.ProductionValues, true, caseSeriesData);
                        showDailyHistory = true;
                    }
                }

                if (!showDailyHistory)
                {
                    // History is built for the active scenario as monthly scheduled data;
                    // CountDailyPoints below restricts it to the graph range.
                    HistDataCls histDataCls = new HistDataCls(_graph.CaseData, product.ProductId, GraphManager.ActiveScenario, 0,
                            GraphProdTypeEnum.MonthlySched, 0, 0, 0, 0, product.ProductType, -1, false,
                            product.PreCumValue);

                    if (histDataCls.Count <= 0 && !bAnyTrendsToBePlotted)
                    {
                        continue;
                    }

                    // CountDailyPoints returns the index range inside the graph dates and a step
                    // that thins it. An empty or reversed result skips the product.
                    CountDailyPoints(out int dailyStartPoint, out int dailyEndPoint, out int dailyDataPoints, out int dailyStepPoints,
                            ref histDataCls, graphStartDate, graphEndDate);
                    if (dailyDataPoints <= 0 || dailyStartPoint < 0 || dailyEndPoint < dailyStartPoint)
                    {
                        continue;
                    }

                    XValues = new List<double>(dailyDataPoints);
                    YValues = new List<double>(dailyDataPoints);

                    DateTime minHistoryDate = graphStartDate;

                    // A positive DailyMonths keeps only points within that many months of the last
                    // history point. For example, a last point on 10 Aug 2023 with DailyMonths 3
                    // keeps points from 10 May 2023 on; earlier points are skipped in the loop.
                    if (GraphSettingsViewModel.Instance.DailyMonths > 0)
                    {
                        HistDataStruct hds = histDataCls[histDataCls.Count - 1];
                        minHistoryDate = hds.prodDate.AddMonths(-(GraphSettingsViewModel.Instance.DailyMonths));
                    }

                    for (int idx = dailyStartPoint; idx <= dailyEndPoint; idx += dailyStepPoints)
                    {
                        prodValue = histDataCls.ProdValue(idx);
                        DateTime date_time = histDataCls.ProdDate(idx);
                        if (date_time < minHistoryDate)
                        {
                            continue;
                        }

                        // Negative values mark missing data. They become zero unless null points
                        // are allowed, in which case the point is dropped.
                        if (prodValue < 0)
                        {
                            bIsRejectedPoint = true;
                            if (!SysPref.AllowNullDataPoints)
                            {
                                bIsRejectedPoint = false;
                                prodValue = 0;
                            }
                        }
                        else
                        {
                            bIsRejectedPoint = false;
                        }

                        // Only positive values are normalized and scaled; a zero stays zero and is
                        // plotted as zero.
                        if (prodValue > 0)
                        {
                            prodValue = _graph.NormalizeRateHelper.NormalizedRate(product, prodValue, date_time, out bool normalizeRates);

                            if (normalizeRates)
                            {
                                prodValue *= product.YConversionFactor;

                                // Volume-per-month units multiply the daily value by the days in
                                // its month. For example, 100 per day in February 2021 gives 2800.
                                if (_graph.GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerMonth)
                                {
                                    int daysInMonth = DateTime.DaysInMonth(date_time.Year, date_time.Month);
                                    prodValue *= daysInMonth;
                                }

                                // Values outside the band are clamped to its edges, not dropped.
                                if (prodValue > product.MaxY * product.YConversionFactor)
                                {
                                    prodValue = product.MaxY * product.YConversionFactor;
                                }
                                else if (prodValue < product.MinY * product.YConversionFactor)
                                {
                                    prodValue = product.MinY * product.YConversionFactor;
                                }
                            }
                            else
                            {
                                bIsRejectedPoint = true;
                            }
                        }

                        // Unlike FillXYValues, rejected daily points are left out of the lists
                        // entirely.
                        if (bIsRejectedPoint == false)
                        {
                            double xpos = _graph.DateToRTXPos(histDataCls.ProdDate(idx), graphStartDate);
                            double ypos = prodValue;
                            XValues.Add(xpos);
                            YValues.Add(ypos);
                            caseSeriesData.Add(new SegmentDataPoint(xpos, ypos));
                        }
                    }
                }

                // Series data takes precedence; the plain x and y lists are assigned only when the
                // series is empty.
                if (caseSeriesData.Any())
                {
                    product.AddHistoryCaseSeriesData(caseSeriesData);
                }
                else if (YValues.Count > 0 && XValues.Count > 0)
                {
                    product.AssignHistoryData(XValues, YValues);
                }
            }

            return (true);
        }

        // ReSharper disable once InconsistentNaming
        private bool FillHistClsData(GraphProductViewModel product, DateTime startDate15, DateTime endDate15,
            out int numPoints, out int startPoint, out int endPoint, out int stepPoint, out HistDataCls histDataCls)
        {
            var graphProdType = GraphProdTypeEnum.MonthlySched;
            if (product.ProductType == Product_TypesEnum.TestProduct)
            {
                graphProdType = GraphProdTypeEnum.Test;
            }

            // The outputs are set before the early return, so callers get defined values even when
            // false comes back.
            startPoint = 0;
            endPoint = 0;
            stepPoint = 1;
            numPoints = 0;

            histDataCls = new HistDataCls(product,
                graphProdType, -1, product.SmoothEnabled, product.PreCumValue);
            if (histDataCls.Count == 0)
            {
                return (false);
            }

            // countHistoryPoints will only count as many points as we need to take into account
            CountHistoryPoints(
                out startPoint, out endPoint, out numPoints, out stepPoint,
                ref histDataCls,
                startDate15, endDate15);
            // AllNullCheck scans every index from start to end, not just the thinned points.
            if (numPoints > 0 && AllNullCheck(startPoint, endPoint, ref histDataCls))
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Draws the history of an incremental or recompletion case as history series data on each
        /// graph product. A null incRec or a failed date lookup draws nothing. For each product
        /// with dates in that case, monthly history values between its first and last history date
        /// are read from the eco engine and converted to chart positions. An end point label naming
        /// the case is added when the product shows one.
        /// </summary>
        public void DrawIncRecompHist(int caseId, Incr_RecomEnum? incRec, double incRecOpacity)
        {
            Dictionary<int, PRIVARA.PHD.EcoEngine.ProdDates> prodDatesList = new Dictionary<int, PRIVARA.PHD.EcoEngine.ProdDates>();
            if (!incRec.HasValue)
            {
                return;
            }

            if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetAllProdDates(caseId, GraphManager.ActiveScenario, 0, out prodDatesList))
            {
                return;
            }

            if (prodDatesList == null) //just in case
            {
                return;
            }

            // The start date stays at the default for other graph styles; only rate-time graphs
            // read the graph start, and a failed read ends the method.
            DateTime graphStartDate = CurrentUser.DefaultDate;

            if (_graph.GraphStyle == GraphStyleEnum.rateTime ||
                    _graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                if (!_graph.GraphData.GetGraphStartDate(out graphStartDate))
                {
                    return;
                }
            }

            foreach (var product in _graph.Products)
            {
                // Products without dates for this case are skipped; the dictionary indexer below
                // relies on this check.
                if (!prodDatesList.ContainsKey(product.ProductId))
                {
                    continue;
                }

                double ratioYConvFactor = GraphManager.GetRatioYConvFactor(product);
                PRIVARA.PHD.EcoEngine.ProdDates prodDates = prodDatesList[product.ProductId];
                DateTime minHistoryDate = prodDates.minHistDate;
                DateTime maxHistoryDate = prodDates.maxHistDate;

                // One product with an invalid date range ends the whole method, so later products
                // are not drawn.
                if (!GraphUtil.DateIsValid(prodDates.minHistDate) || !GraphUtil.DateIsValid(prodDates.maxHistDate))
                {
                    return; //our best course at this point is to just bail out.
                }

                var xvalues = new List<double>();
                var yvalues = new List<double>();

                // These plot dates decide which months the eco engine returns below.
                List<DateTime> dates = GraphUtil.FillPlotDates(_graph, minHistoryDate, maxHistoryDate, null, false);
                var caseSeriesData = new CaseSeriesData(product, caseId, isIncRecomp: true, opacity: incRecOpacity, isHistory: true);
                if (PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetMonthlyValues(
                        caseId, GraphManager.ActiveScenario, 0, product.ProductId,
                        product.StreamId,(int) product.StreamInterest,
                        PRIVARA.PHD.EcoEngine.Precedence.History, PRIVARA.PHD.EcoEngine.Precedence.History,
                        1, ref GraphUtil.EmptyRefList, ref dates, out List<PRIVARA.PHD.EcoEngine.MonthValue> values))
                {
                    foreach (PRIVARA.PHD.EcoEngine.MonthValue m in values)
                    {
                        var prodValue = _graph.MonthlyRateToYPos(m.rate, product, true, ProdRoleEnum.history);

                        // A log y axis can't show zero or negative values, so these become NaN.
                        if (_graph.IsYAxisLog() && prodValue <= 0)
                        {
                            prodValue = double.NaN;
                        }

                        // NaN stays NaN after the ratio factor is applied.
                        prodValue *= ratioYConvFactor;
                        yvalues.Add(prodValue);

                        var xpos = _graph.DateToRTXPos(m.date, graphStartDate, false);
                        xvalues.Add(xpos);
                        caseSeriesData.Add(new SegmentDataPoint(xpos, prodValue));
                    }
                }

                // VerifyXYValues gets both lists by ref. The series is attached only when it
                // returns true and both lists still hold points.
                if (_graph.DisplayProjections.VerifyXYValues(ref xvalues, ref yvalues))
                {
                    if (yvalues.Count > 0 && xvalues.Count > 0)
                    {
                        product.AddHistoryCaseSeriesData(caseSeriesData);

                        if (product.ShowEndPointLabel)
                        {
                            var caseLabel = string.Empty;
                            if (incRec == Incr_RecomEnum.Incremental)
                            {
                                var i = _graph.Incrementals.FirstOrDefault(n => n.CaseId == caseId);
                                if (i != null)
                                {
                                    caseLabel = i.CaseLabel;
                                }
                            }
                            else
                            {
                                var r = _graph.Recompletions.FirstOrDefault(n => n.CaseId == caseId);
                                if (r != null)
                                {
                                    caseLabel = r.CaseLabel;
                                }
                            }

                            // The interpolated string writes the trimmed product label followed by
                            // the case label in braces; the tripled braces produce literal braces.
                            // For example, label "Gas " and case label "R2" give "Gas{R2}". When
                            // no matching case is found the label ends in "{}".
                            caseSeriesData.EndPointLabel = $@"{product.Label.Trim()}{{{caseLabel}}}";
                            _graph.FlexChartControl.AddNonEditableSegmentEndPointLabel(product, caseSeriesData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fits a least-squares line to a product's history on rate-time graphs and stores its date
        /// range, slope and intercept on the product. Other graph styles return true with no
        /// change. Returns false without changes when regression is off. Clears the stored values
        /// and returns false when there are fewer than two usable points or the date range is
        /// empty.
        /// </summary>
        public bool DrawLinearRegression(GraphProductViewModel product)
        {
            DateTime graphStartDate = CurrentUser.DefaultDate, graphEndDate = CurrentUser.DefaultDate;
            if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                if (!_graph.GraphData.GetGraphStartDate(out graphStartDate))
                {
                    return (false);
                }

                if (!_graph.GraphData.GetGraphEndDate(out graphEndDate))
                {
                    return (false);
                }
            }
            else
            {
                return (true);
            }

            if (!product.LinearRegression)
            {
                return (false);
            }

            // A line needs at least two history points; with fewer, the stored regression is
            // cleared.
            HistDataCls histDataCls = new HistDataCls(product, GraphProdTypeEnum.MonthlySched,
                    -1, product.SmoothEnabled, product.PreCumValue);
            if (histDataCls.Count < 2)
            {
                ClearRegressionValues(product);
                return (false);
            }

            DateTime minDate = histDataCls.ProdDate(0);
            DateTime maxDate = histDataCls.ProdDate(histDataCls.Count - 1);

            //dependent on mindate and maxdate, make sure those dates are in the graph range if they are not
            //then (if they are in the graph range) assign them to lastregressionstartdate and lastregressionenddate
            GetMinMaxRegressionDate(product, ref minDate, ref maxDate);

            // A reversed or empty range, or one with an invalid end, clears the stored regression.
            if (minDate >= maxDate || !GraphUtil.DateIsValid(minDate) || !GraphUtil.DateIsValid(maxDate))
            {
                ClearRegressionValues(product);
                return (false);
            }

            // Running sums for the least-squares fit: the point count n and the sums of x, y, x*y
            // and x squared.
            double slope = 0, intercept = 0, Sx = 0, Sy = 0, Sxy = 0, Sxx = 0, n = 0, sum = 0, x = 0, xValue = 0, yValue = 0;

            DateTime currentDate = CurrentUser.DefaultDate, defaultDate = CurrentUser.DefaultDate;
            RTXAxisStyleEnum rtAxisStyle;
            if (_graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
            {
                rtAxisStyle = RTXAxisStyleEnum.MonthsOfs;
            }
            else
            {
                rtAxisStyle = _graph.GraphData.RtAxisStyle;
            }

            for (int i = 0; i < histDataCls.Count; i++)
            {
                // Only points inside both the regression range and the graph range take part in
                // the fit.
                if (histDataCls.ProdDate(i) < minDate || histDataCls.ProdDate(i) < graphStartDate ||
                    histDataCls.ProdDate(i) > maxDate || histDataCls.ProdDate(i) > graphEndDate)
                {
                    continue;
                }

                if (currentDate == defaultDate)
                {
                    currentDate = histDataCls.ProdDate(i);
                }

                var date_time = histDataCls.ProdDate(i);
                // The x value follows the axis style and is measured from the graph start: days,
                // days squared, the square root of days, or months for the other styles.
                switch (rtAxisStyle)
                {
                    case RTXAxisStyleEnum.DaysOfs:
                        x = (date_time - graphStartDate).TotalDays;
                        break;

                    case RTXAxisStyleEnum.DaysSquared:
                        x = (date_time - graphStartDate).TotalDays;
                        x *= x;
                        break;

                    case RTXAxisStyleEnum.SQRTDays:
                        x = (date_time - graphStartDate).TotalDays;
                        x = Math.Sqrt(x);
                        break;

                    // When the whole-month difference is zero, the day difference divided by
                    // DAYS_PER_MONTH gives a fractional month instead.
                    default:
                        x = GraphUtil.monthDifference(graphStartDate, histDataCls.ProdDate(i));
                        if (x == 0)
                        {
                            x = (date_time - graphStartDate).TotalDays / GlobalConst.DAYS_PER_MONTH;
                        }

                        break;
                }

                // On log axes the fit is done in log10 space; points at or below zero can't be
                // logged and are left out.
                if (_graph.IsXAxisLog())
                {
                    if (x <= 0)
                    {
                        continue;
                    }

                    xValue = Math.Log10(x);
                }
                else
                {
                    xValue = x;
                }

                // Cum plots fit the cumulative value; other plots fit the monthly value.
                if (product.PlotCum)
                {
                    sum = histDataCls.CumValue(i);
                }
                else
                {
                    sum = histDataCls.ProdValue(i);
                }

                // Normalized products fit the normalized value; points that can't be normalized
                // are left out.
                if (product.IsNormalized)
                {
                    bool normalizeRates = false;
                    sum = _graph.NormalizeRateHelper.NormalizedRate(product, sum, histDataCls.ProdDate(i), out normalizeRates);
                    if (!normalizeRates)
                    {
                        continue;
                    }
                }

                if (_graph.IsYAxisLog())
                {
                    if (sum <= 0)
                    {
                        continue;
                    }

                    yValue = Math.Log10(sum);
                }
                else
                {
                    yValue = sum;
                }

                n++;
                Sx += xValue;
                Sxx += xValue * xValue;
                Sxy += xValue * yValue;
                Sy += yValue;
            }

            // Fewer than two points that survived the filters also clear the stored regression;
            // this check also keeps n from being zero in the division below.
            if (n < 2)
            {
                ClearRegressionValues(product);
                return (false);
            }

            // Standard least-squares formulas. For example, points (1,2), (2,4) and (3,6) give
            // n=3, Sx=6, Sy=12, Sxy=28 and Sxx=14, so slope = (84-72)/(42-36) = 2 and intercept =
            // (12-2*6)/3 = 0.
            slope = (n * Sxy - Sx * Sy) / (n * Sxx - Sx * Sx);
            intercept = (Sy - slope * Sx) / n;

            // The line's dates are limited to the graph range, and these clipped dates are the
            // ones stored on the product below.
            if (minDate < graphStartDate)
            {
                minDate = graphStartDate;
            }

            if (maxDate > graphEndDate)
            {
                maxDate = graphEndDate;
            }

            List<double> YValues = new List<double>(2);
            List<double> XValues = new List<double>(2);

            // Each end of the line is evaluated from the fit, converted to a y position and
            // limited to the product's band.
            double YPos = CalcRegressionLinePointsForDate(minDate, rtAxisStyle, graphStartDate, slope, intercept);
            YPos = _graph.MonthlyRateToYPos(YPos, minDate, product, true, ProdRoleEnum.history);
            if (YPos > product.MaxY * product.YConversionFactor)
            {
                YPos = product.MaxY * product.YConversionFactor;
            }

            if (YPos < product.MinY * product.YConversionFactor)
            {
                YPos = product.MinY * product.YConversionFactor;
            }

            YValues.Add(YPos);
            XValues.Add(_graph.DateToRTXPos(minDate, graphStartDate));

            YPos = CalcRegressionLinePointsForDate(maxDate, rtAxisStyle, graphStartDate, slope, intercept);
            YPos = _graph.MonthlyRateToYPos(YPos, minDate, product, true, ProdRoleEnum.history);
            if (YPos > product.MaxY)
            {
                YPos = product.MaxY;
            }

            if (YPos < product.MinY)
            {
                YPos = product.MinY;
            }

            YValues.Add(YPos);
            XValues.Add(_graph.DateToRTXPos(maxDate, graphStartDate));

            // GetMinMaxRegressionDate reads these stored dates back on the next call, so later
            // fits reuse this clipped range. Each property is written only when its value differs.
            if (product.LinearRegressionStartDate != minDate)
            {
                product.LinearRegressionStartDate = minDate;
            }

            if (product.LinearRegressionEndDate != maxDate)
            {
                product.LinearRegressionEndDate = maxDate;
            }

            if (product.LinearRegressionSlope != slope)
            {
                product.LinearRegressionSlope = slope;
            }

            if (product.LinearRegressionIntercept != intercept)
            {
                product.LinearRegressionIntercept = intercept;
            }

            return (true);
        }

        /// <summary>
        /// Resets the stored regression to the default date and a zero slope and intercept. After
        /// that, GetMinMaxRegressionDate falls back to the history's full date range.
        /// </summary>
        private void ClearRegressionValues(GraphProductViewModel product)
        {
            if (product.LinearRegressionStartDate != CurrentUser.DefaultDate)
            {
                product.LinearRegressionStartDate = CurrentUser.DefaultDate;
            }

            if (product.LinearRegressionEndDate != CurrentUser.DefaultDate)
            {
                product.LinearRegressionEndDate = CurrentUser.DefaultDate;
            }

            if (product.LinearRegressionSlope != 0)
            {
                product.LinearRegressionSlope = 0;
            }

            if (product.LinearRegressionIntercept != 0)
            {
                product.LinearRegressionIntercept = 0;
            }
        }

        /// <summary>
        /// Replaces the history's first and last dates with the stored regression range when both
        /// stored dates are set and the end is after the start; otherwise the history bounds are
        /// kept.
        /// </summary>
        private void GetMinMaxRegressionDate(GraphProductViewModel product, ref DateTime minDate, ref DateTime maxDate)
        {
            if (product.LinearRegressionStartDate != CurrentUser.DefaultDate && product.LinearRegressionEndDate != CurrentUser.DefaultDate)
            {
                if (product.LinearRegressionEndDate > product.LinearRegressionStartDate)
                {
                    minDate = product.LinearRegressionStartDate;
                    maxDate = product.LinearRegressionEndDate;
                }
            }
        }

        /// <summary>
        /// Evaluates the fitted line at a date. It builds the same kind of x used in the fit for
        /// the axis style, takes log10 on a log x axis, computes slope * x + intercept, and raises
        /// 10 to that result on a log y axis. For example, on a days offset with a linear x axis, a
        /// date 100 days after the start with slope 0.01 and intercept 1 gives 2, which becomes 100
        /// on a log y axis.
        /// </summary>
        public double CalcRegressionLinePointsForDate(DateTime plotDate, RTXAxisStyleEnum xStyle, DateTime startDateOfGraph, double regressionSlope, double yIntercept)
        {
            double x;
            switch (xStyle)
            {
                case RTXAxisStyleEnum.DaysOfs:
                    x = (plotDate - startDateOfGraph).TotalDays;
                    break;

                case RTXAxisStyleEnum.DaysSquared:
                    x = (plotDate - startDateOfGraph).TotalDays;
                    x *= x;
                    break;

                case RTXAxisStyleEnum.SQRTDays:
                    x = (plotDate - startDateOfGraph).TotalDays;
                    x = Math.Sqrt(x);
                    break;

                default:
                    x = GraphUtil.monthDifference(startDateOfGraph, plotDate);

                    break;
            }

            double linePlotPointX;
            if (_graph.IsXAxisLog())
            {
                // Values below 1 would give a negative or undefined log, so they are placed at log
                // x 0, the log of 1.
                if (x < 1)
                {
                    linePlotPointX = 0;
                }
                else
                {
                    linePlotPointX = Math.Log10(x);
                }
            }
            else
            {
                linePlotPointX = x;
            }

            double linePlotPointY;
            double unLogedY = regressionSlope * linePlotPointX + yIntercept;
            if (_graph.IsYAxisLog())
            {
                linePlotPointY = Math.Pow(10, unLogedY);
            }
            else
            {
                linePlotPointY = unLogedY;
            }

            return (linePlotPointY);
        }

        /// <summary>
        /// Removes existing non-base segments, then draws non-base products for the current case,
        /// either for every scenario in the display list or once for the active scenario. An
        /// onlyProductUniqueKey above 0 limits drawing to that product. Returns false when a
        /// rate-time graph lacks usable dates or any scenario fails to draw. A case that isn't
        /// current draws nothing and returns true.
        /// </summary>
        public bool DrawNonBaseProducts(bool allQualifiers, long onlyProductUniqueKey = -1)
        {
            _graph.RemoveNonBaseSegments();
            DateTime startDate = CurrentUser.DefaultDate, endDate = CurrentUser.DefaultDate;
            // New trackers for each call, shared by every DrawStreamCat call below, so a cash
            // formula or special stream already drawn for a scenario in this pass isn't drawn
            // again.
            CashFormulaScenarioPlottedClass cashFormulaScenarioPlottedClass = new CashFormulaScenarioPlottedClass();
            SpecialStreamScenarioPlottedClass specialStreamScenarioPlottedClass = new SpecialStreamScenarioPlottedClass();

            if (_graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                // Rate-time range: from the case start (or the graph start when the case start is
                // invalid) to the graph end, cut back to the case's ECL date when that is earlier.
                DateTime eclDate = _graph.CaseData.EclDate;
                startDate = _graph.CaseData.StartDate;

                if (!GraphUtil.DateIsValid(startDate))
                {
                    if (!_graph.GraphData.GetGraphStartDate(out startDate))
                    {
                        return (false);
                    }
                }

                // The end date is checked for validity below rather than through this call's
                // return value.
                _graph.GraphData.GetGraphEndDate(out endDate);

                if (!GraphUtil.DateIsValid(endDate))
                {
                    return (false);
                }

                if (GraphUtil.DateIsValid(eclDate) && eclDate < endDate)
                {
                    endDate = eclDate;
                }
            }

            bool bOk = true;

            if (_graph.CaseData.IsCurrentCase)
            {
                ScenarioInfoStruct scenarioInfoStruct;

                if (allQualifiers)
                {
                    int i;

                    // draw this case for all scenarios / qualifiers

                    for (i = 0; i < _graph.DisplayProjections.ScenarioList.Count; i++)
                    {
                        // A failing scenario sets the result to false, but the loop continues with
                        // the rest.
                        scenarioInfoStruct = _graph.DisplayProjections.ScenarioList[i];
                        if (!DrawStreamCat(scenarioInfoStruct.corpScenarioId, scenarioInfoStruct.corpQualifierId, startDate, endDate, ref scenarioInfoStruct, cashFormulaScenarioPlottedClass, specialStreamScenarioPlottedClass, onlyProductUniqueKey))
                        {
                            bOk = false;
                        }
                    }
                }
                else
                {
                    // If no scenario is interactive, the struct keeps the last list entry, or the
                    // default value when the list is empty. Its abbreviations go into labels and
                    // its corpScenarioId keys the cash formula tracker. The drawing itself uses
                    // the active scenario with qualifier 0.
                    scenarioInfoStruct = default(ScenarioInfoStruct);

                    // find the scenario/qualifier that is interactive

                    for (int i = 0; i < _graph.DisplayProjections.ScenarioList.Count; i++)
                    {
                        scenarioInfoStruct = _graph.DisplayProjections.ScenarioList[i];
                        if (scenarioInfoStruct.isInteractive)
                        {
                            break;
                        }
                    }

                    bOk = DrawStreamCat(GraphManager.ActiveScenario, 0, startDate, endDate, ref scenarioInfoStruct, cashFormulaScenarioPlottedClass, specialStreamScenarioPlottedClass, onlyProductUniqueKey);
                }
            }

            return (bOk);
        }

        //if onlyProductUniqueKey is >0, will only plot cash formulas and cash categories
        //that are tied to that product - used when running on background thread caused by
        //changing the in/out on a product
        private bool
        DrawStreamCat(int corpScenarioId, int corpQualifierId, DateTime startDate, DateTime endDate, ref ScenarioInfoStruct scenarioInfoStruct,
                CashFormulaScenarioPlottedClass cashFormulaScenarioPlottedClass,
                SpecialStreamScenarioPlottedClass specialStreamScenarioPlottedClass, long onlyProductUniqueKey)
        {
            // Rate-time graphs plot each non-base product against dates, either as a cum
            // projection, as monthly history values, or as stream category values from the eco
            // engine. Spaghetti plots use the major phase's cumulative as x and read projection
            // values for the product and for the gas ribbon product on the same dates. A failed
            // eco engine read in the spaghetti branch returns false at once, so later products are
            // not drawn.
            List<double> YValues = new List<double>();
            List<double> XValues = new List<double>();

            var histDataCls = (HistDataCls)null;
            BatchCumVDateCls cumVDateCls = null;
            bool bHaveToCalcCumbySlow = true;
            int startPoint = 0, endPoint = 0, stepPoint = 1, dataPoints = 0;
            double minX = 0, maxX = 0,
                prodValue = 0,
                cumvalue = 0,
                XPos = 0;
            ForecastProductViewModel majorPhaseProduct = null;
            // Spaghetti plots need the major phase product for cum lookups and the RC x range for
            // filtering; without that product the method fails.
            if (_graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
            {
                majorPhaseProduct = _graph.MajorPhaseProduct;
                if (majorPhaseProduct == null)
                {
                    return (false);
                }

                maxX = _graph.GraphData.RCXMax;
                minX = _graph.GraphData.RCXMin;
            }

            DateTime ECLDate = _graph.CaseData.EclDate; // so, not 1-Jan-0001

            if (_graph.GraphStyle == GraphStyleEnum.rateTime ||
                _graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                if (!_graph.GraphData.GetGraphStartDate(out DateTime date))
                {
                    return (false);
                }

                if (!_graph.GraphData.GetGraphEndDate(out DateTime date2))
                {
                    return (false);
                }

                foreach (var product in _graph.Products)
                {
                    // An onlyProductUniqueKey above 0 narrows drawing to that single product; zero
                    // or negative draws all non-base products.
                    if (onlyProductUniqueKey > 0)
                    {
                        // if only given a specific product then only plot
                        // corresponding cash formula/stream category
                        if (product.UniqueKey != onlyProductUniqueKey)
                        {
                            continue;
                        }
                    }

                    if (!product.IsNonBaseProduct)
                    {
                        continue;
                    }

                    // Products with a positive stream or stream category id are drawn only when
                    // the case has a valid ECL date; other products are drawn regardless.
                    if ((product.StreamId <= 0 && product.StreamCategoryId <= 0) || GraphUtil.DateIsValid(ECLDate))
                    {
                        var exist = false;

                        bool plotCum = product.PlotCum;

                        var casePlottedMinDate = startDate;
                        var casePlottedMaxDate = endDate;

                        PRIVARA.PHD.EcoEngine.ProdDates pd;
                        if (_graph.Output == GraphOutputMode.Report)
                        {
                            exist = GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                                    product.ProductId, false, out pd);
                        }
                        else
                        {
                            exist = GraphManager.GetProdDates(GraphManager.CurrentCaseData, GraphManager.ActiveScenario, 0,
                                    product.ProductId, false, out pd);
                        }

                        if (!exist)
                        {
                            continue;
                        }

                        // For stream 0 with a valid forecast range, the plotted range becomes its
                        // overlap with the graph range. For example, forecast dates 2015 to 2030
                        // and graph dates 2020 to 2025 give 2020 to 2025. Otherwise the range
                        // passed in is kept.
                        if (product.StreamId == 0 && GraphUtil.DateIsValid(pd.minFormDate) && (pd.maxFormDate > pd.minFormDate) &&
                                GraphUtil.DateIsValid(date) && date2 > date)
                        {
                            casePlottedMinDate = pd.minFormDate > date ? pd.minFormDate : date;
                            casePlottedMaxDate = pd.maxFormDate < date2 ? pd.maxFormDate : date2;
                        }

                        // An empty overlap skips the product.
                        if (casePlottedMinDate >= casePlottedMaxDate)
                        {
                            continue;
                        }

                        var caseSeriesData = new CaseSeriesData(product, product.CaseId, false, 1, false, false, false, null, false, true);

                        // The label is the trimmed product label followed by the scenario and
                        // qualifier abbreviations in braces, separated by a slash, taken from the
                        // scenario entry passed in.
                        caseSeriesData.EndPointLabel = product.Label.Trim() + " {" + scenarioInfoStruct.scenarioAbbr + "/" + scenarioInfoStruct.qualifierAbbr + "}";
                        caseSeriesData.ScenarioId = corpScenarioId;
                        caseSeriesData.QualifierId = corpQualifierId;
                        caseSeriesData.IsCum = plotCum;

                        XValues = new List<double>();
                        YValues = new List<double>();

                        // Cum products are drawn by DrawCumProjection into this series; the cash
                        // formula and special stream trackers are not consulted on this path.
                        if (plotCum)
                        {
                            _graph.RemoveCumSegments(product);
                            DrawCumProjection(product, casePlottedMinDate, casePlottedMaxDate, corpScenarioId, corpQualifierId, ref caseSeriesData);
                            if (product.ShowEndPointLabel)
                            {
                                _graph.FlexChartControl.AddNonEditableSegmentEndPointLabel(product, caseSeriesData);
                            }
                        }
                        else
                        {
                            if (product.ProductType == Product_TypesEnum.Cash ||
                                product.ProductType == Product_TypesEnum.Cash)
                            {
                                // Cash formulas are keyed by product unique key and by the
                                // scenario of the entry passed in, so the same formula is drawn
                                // once per scenario across DrawStreamCat calls.
                                if (cashFormulaScenarioPlottedClass.HasBeenPlotted(product.UniqueKey, scenarioInfoStruct.corpScenarioId))
                                {
                                    continue;
                                }

                                // Registered before drawing, so a product that then draws no
                                // points still blocks later duplicates for the same key.
                                cashFormulaScenarioPlottedClass.AddCashFormulaScenario(product.UniqueKey, scenarioInfoStruct.corpScenarioId);
                            }

                            if (GraphUtil.IsSpecialStream(product))
                            {
                                // the special streams do not depend on product or stream category, but they do depend on scenario
                                // so we need to avoid graphing the same special stream for a given scenario more than once

                                if (specialStreamScenarioPlottedClass.HasBeenPlotted(product.ProductId, product.ScenarioId, product.StreamId, product.StreamCategoryId, product.StreamInterest))
                                {
                                    continue;
                                }

                                specialStreamScenarioPlottedClass.AddSpecialStreamScenario(product.ProductId, product.ScenarioId, product.StreamId, product.StreamInterest);
                            }

                            // Products with a stream id of zero or more, or with both ids
                            // negative, take the history path. A negative stream with a category
                            // of zero or more takes the stream category path below.
                            if (product.StreamId >= 0 || (product.StreamId < 0 && product.StreamCategoryId < 0))
                            {
                                histDataCls = new HistDataCls(product,
                                    GraphProdTypeEnum.MonthlySched, -1, false, product.PreCumValue);

                                if (histDataCls.Count > 0)
                                {
                                    // Spaghetti plots use every point; rate-time plots limit the
                                    // points to the graph range with the same thinning used for
                                    // history.
                                    if (_graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
                                    {
                                        startPoint = 0;
                                        endPoint = histDataCls.Count - 1;
                                        dataPoints = endPoint - startPoint + 1;
                                        stepPoint = 1;
                                    }
                                    else
                                    {
                                        //force history date to the middle of the month
                                        var graphMinDate = new DateTime(startDate.Year, startDate.Month, GlobalConst.MonthlySchedDay);
                                        var graphMaxDate = new DateTime(endDate.Year, endDate.Month, GlobalConst.MonthlySchedDay);

                                        // An invalid or reversed graph range skips the product.
                                        if (!GraphUtil.DateIsValid(startDate) || !GraphUtil.DateIsValid(endDate) || endDate <= startDate)
                                        {
                                            continue;
                                        }

                                        CountHistoryPoints(out startPoint, out endPoint, out dataPoints, out stepPoint, ref histDataCls,
                                                graphMinDate, graphMaxDate);
                                    }
                                }

                                DateTime plotDate;
                                if (_graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
                                {
                                    // Collects every plotted date and fetches the major phase cums
                                    // for them in one batch.
                                    cumVDateCls = new BatchCumVDateCls(majorPhaseProduct, false);
                                    for (var i = startPoint; i <= endPoint; i += stepPoint)
                                    {
                                        plotDate = histDataCls.ProdDate(i);
                                        // Only the first and last points of the whole history
                                        // (indices 0 and Count - 1) are moved to the plotted range
                                        // bounds; with thinning or a clipped range, these indices
                                        // may not be visited.
                                        if (i == 0 && plotDate != casePlottedMinDate && GraphUtil.DateIsValid(casePlottedMinDate))
                                        {
                                            plotDate = casePlottedMinDate;
                                        }
                                        else if (i == histDataCls.Count - 1 &&
                                                 plotDate != casePlottedMaxDate && GraphUtil.DateIsValid(casePlottedMaxDate))
                                        {
                                            plotDate = casePlottedMaxDate;
                                        }

                                        cumVDateCls.AddDate(plotDate);
                                    }

                                    if (!cumVDateCls.FetchCums())
                                    {
                                        bHaveToCalcCumbySlow = true;
                                    }
                                }

                                for (var i = startPoint; i <= endPoint; i += stepPoint)
                                {
                                    plotDate = histDataCls.ProdDate(i);
                                    if (i == 0 && plotDate != casePlottedMinDate && GraphUtil.DateIsValid(casePlottedMinDate))
                                    {
                                        plotDate = casePlottedMinDate;
                                    }
                                    else if (i == histDataCls.Count - 1 && plotDate != casePlottedMaxDate && GraphUtil.DateIsValid(casePlottedMaxDate))
                                    {
                                        plotDate = casePlottedMaxDate;
                                    }

                                    if (plotCum)
                                    {
                                        prodValue = histDataCls.CumValue(i);
                                    }
                                    else
                                    {
                                        prodValue = histDataCls.ProdValue(i);
                                    }

                                    // Positive values are normalized; values that can't be
                                    // normalized become zero.
                                    if (prodValue > 0)
                                    {
                                        prodValue = _graph.NormalizeRateHelper.NormalizedRate(product, prodValue, plotDate, out var normalizeRates);
                                        if (!normalizeRates)
                                        {
                                            prodValue = 0;
                                        }
                                    }

                                    // Zero or negative values sit just below the lower band edge,
                                    // at 99 percent of MinY times the factor; other values are
                                    // converted with MonthlyRateToYPos.
                                    if (prodValue <= 0)
                                    {
                                        prodValue = product.MinY * product.YConversionFactor * .99;
                                    }
                                    else
                                    {
                                        prodValue = _graph.MonthlyRateToYPos(prodValue, plotDate, product, true, ProdRoleEnum.history);
                                    }

                                    histDataCls.SourceCaseID(i);

                                    if (_graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
                                    {
                                        cumvalue = 0;

                                        // With the slow path set, the cum for the x position comes
                                        // from the parametric lookup, and points with no cum are
                                        // skipped. The batch path also skips a cum of -1 or one
                                        // outside the RC x range.
                                        if (bHaveToCalcCumbySlow == true)
                                        {
                                            if (!ProductsUtil.GetCumVDateParametric(majorPhaseProduct, SpecialDatesEnum.SpecifiedDate,
                                                    plotDate, false, ref cumvalue))
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            cumvalue = cumVDateCls.GetCum(plotDate);
                                            if ((cumvalue == -1) || (cumvalue < minX) || (cumvalue > maxX))
                                            {
                                                continue;
                                            }
                                        }

                                        XPos = _graph.XCumToRCXPos(cumvalue);
                                    }
                                    else
                                    {
                                        // The graph start is read for every point, and a failed
                                        // read ends the whole method with false.
                                        if (!_graph.GraphData.GetGraphStartDate(out DateTime gsd))
                                        {
                                            return (false);
                                        }

                                        XPos = _graph.DateToRTXPos(plotDate, gsd);
                                    }

                                    YValues.Add(prodValue);
                                    XValues.Add(XPos);
                                    caseSeriesData.Add(new SegmentDataPoint(XPos, prodValue));
                                }
                            }
                            else
                            {
                                var corpStreamCategoryTable = (phdSqlBaseTable<CorpStreamCategoryStruc>)CorpStreamCategoryClass.CorpStreamCategoryClassInstance;

                                corpStreamCategoryTable.getAll();

                                DateTime caseECLDate = _graph.CaseData.EclDate;

                                // Stream category values cover the case start to the ECL date, one
                                // per month; GetXValues builds x positions for the same span and
                                // count.
                                PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetMonthlyStreamCatValues(product.CaseId, product.ScenarioId, product.ProductId, product.StreamCategoryId, (int)product.StreamInterest, _graph.CaseData.StartDate, caseECLDate, out double[] monthlyRateArr);

                                List<double> xVals = GetXValues(product, _graph.CaseData.StartDate, caseECLDate, monthlyRateArr.Length);

                                // make sure the calculated x-values are equal to the count of monthlyRates
                                if (xVals.Count != monthlyRateArr.Length)
                                {
                                    // A count mismatch is only logged; drawing continues.
                                    LogCl.Instance.DbgError(LogSubsysEnum.GUI, "Load_Data.DrawStreamCat", "XValue and YValue count do not match");
                                }

                                for (var i = 0; i < xVals.Count; i++)
                                {
                                    double y = 0;
                                    // Each monthly value is converted as a projection, not as
                                    // history.
                                    y = _graph.MonthlyRateToYPos(monthlyRateArr[i], product, true, ProdRoleEnum.projection);
                                    YValues.Add(y);
                                    XValues.Add(xVals[i]);
                                    caseSeriesData.Add(new SegmentDataPoint(xVals[i], y));
                                }
                            }

                            // The series joins the product's non-editable segments only when it
                            // has points, but the end point label is requested either way.
                            if (YValues.Count > 0 && XValues.Count > 0)
                            {
                                product.NonEditableSegments.Add(caseSeriesData);
                            }

                            if (product.ShowEndPointLabel)
                            {
                                _graph.FlexChartControl.AddNonEditableSegmentEndPointLabel(product, caseSeriesData);
                            }
                        }
                    }
                }
            }
            else if (_graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
            {
                // Spaghetti x positions come from the ribbon product of the major phase; without
                // it the method fails.
                RibbonForecastProduct gasRibbonProduct = _graph.CaseData.GetRibbonProduct(GraphManager.MajorPhaseProductId);
                if (gasRibbonProduct == null)
                {
                    return (false);
                }

                foreach (var product in _graph.Products)
                {
                    if (onlyProductUniqueKey > 0)
                    {
                        // if only given a specific product then only plot
                        // corresponding cash formula/stream category
                        if (product.UniqueKey != onlyProductUniqueKey)
                        {
                            continue;
                        }
                    }

                    if (!product.IsNonBaseProduct)
                    {
                        continue;
                    }

                    if ((product.StreamId <= 0 && product.StreamCategoryId <= 0) || GraphUtil.DateIsValid(ECLDate))
                    {
                        bool exist = false;

                        PRIVARA.PHD.EcoEngine.ProdDates pd;
                        if (_graph.Output == GraphOutputMode.Report)
                        {
                            exist = GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                                    product.ProductId, false, out pd);
                        }
                        else
                        {
                            exist = GraphManager.GetProdDates(GraphManager.CurrentCaseData, GraphManager.ActiveScenario, 0,
                                    product.ProductId, false, out pd);
                        }

                        if (!exist)
                        {
                            continue;
                        }

                        // A true cum curve is read only for the gross base stream with no stream
                        // category. PlotCum on other products reads cumulative values through
                        // GetMonthlyCumValues instead.
                        bool plotCum = product.PlotCum &&
                                       product.StreamCategoryId <= 0 &&
                                       product.StreamId == 0 &&
                                       product.StreamInterest == Stream_InterestEnum.Int_Gross;
                        DateTime minProjDate = GraphUtil.FirstDayOfMonth(_graph.CaseData.StartDate);
                        DateTime maxProjDate = GraphUtil.ForceToStartOfNextMonth(_graph.CaseData.EclDate);

                        // Cum curves use the product's forecast range instead of the case start
                        // and ECL range.
                        if (plotCum)
                        {
                            minProjDate = GraphUtil.FirstDayOfMonth(pd.minFormDate);
                            maxProjDate = GraphUtil.ForceToStartOfNextMonth(pd.maxFormDate);
                        }

                        if (minProjDate >= maxProjDate)
                        {
                            continue;
                        }

                        List<DateTime> datesToPlot = new List<DateTime>();
                        // Plot dates stop one month before maxProjDate. The same list is used for
                        // both the product and the ribbon reads, so their values line up index by
                        // index.
                        _graph.DisplayProjections.FillCumPlotDates(minProjDate, maxProjDate.AddMonths(-1), ref datesToPlot);

                        CaseSeriesData caseSeriesData = new CaseSeriesData(product, product.CaseId, false, 1, false, false, false, null, false, true);

                        caseSeriesData.EndPointLabel = product.Label.Trim() + " {" + scenarioInfoStruct.scenarioAbbr + "/" + scenarioInfoStruct.qualifierAbbr + "}";
                        caseSeriesData.ScenarioId = corpScenarioId;
                        caseSeriesData.QualifierId = corpQualifierId;
                        caseSeriesData.IsCum = product.PlotCum;

                        _graph.RemoveCumSegments(product);

                        List<PRIVARA.PHD.EcoEngine.MonthValue> monthValuesOD = new List<PRIVARA.PHD.EcoEngine.MonthValue>();
                        IList<IGraphInfo> infoOD = GraphUtil.EmptyRefList;

                        // Chooses the value source: the cum curve, a monthly cumulative array,
                        // stream category values, special stream values, or ordinary monthly
                        // projection values. Arrays are wrapped into MonthValue entries with only
                        // rate set.
                        if (product.PlotCum)
                        {
                            if (plotCum)
                            {
                                if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetMonthlyValues(product.CaseId, corpScenarioId, corpQualifierId, product.ProductId, product.StreamId, (int)product.StreamInterest, PRIVARA.PHD.EcoEngine.Precedence.Projection, PRIVARA.PHD.EcoEngine.Precedence.Projection, 2, ref infoOD, ref datesToPlot, out monthValuesOD))
                                {
                                    return (false);
                                }
                            }
                            else
                            {
                                if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetMonthlyCumValues(product.CaseId, corpScenarioId, corpQualifierId, product.ProductId, product.StreamId, product.StreamCategoryId, (int)product.StreamInterest, minProjDate, maxProjDate, (int)PRIVARA.PHD.EcoEngine.Precedence.Projection, out double[] cumValues))
                                {
                                    return (false);
                                }

                                // Cumulative values are stored in rate, because the read below
                                // takes cum only when plotCum is true.
                                for (int i = 0; i < cumValues.Length; i++)
                                {
                                    PRIVARA.PHD.EcoEngine.MonthValue mv = new PRIVARA.PHD.EcoEngine.MonthValue
                                    {
                                        rate = cumValues[i]
                                    };

                                    monthValuesOD.Add(mv);
                                }
                            }
                        }
                        else if (product.StreamCategoryId > 0)
                        {
                            if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetMonthlyStreamCatValues(product.CaseId, corpScenarioId, product.ProductId, product.StreamCategoryId, (int)product.StreamInterest, minProjDate, maxProjDate, out double[] mCumOut))
                            {
                                return (false);
                            }

                            for (int i = 0; i < mCumOut.Length; i++)
                            {
                                PRIVARA.PHD.EcoEngine.MonthValue mv = new PRIVARA.PHD.EcoEngine.MonthValue
                                {
                                    rate = mCumOut[i]
                                };

                                monthValuesOD.Add(mv);
                            }
                        }
                        else if (GraphUtil.IsSpecialStream(product.StreamId, product.StreamCategoryId))
                        {
                            List<MonthProductionStruc> monthProd = new List<MonthProductionStruc>();
                            ProductsUtil.SpecialStreams.GetMonthlyValues(false, product.CaseId, corpScenarioId, corpQualifierId, product.ProductId,
                                product.StreamId, product.StreamInterest, minProjDate, maxProjDate, ref monthProd);

                            for (int i = 0; i < monthProd.Count; i++)
                            {
                                PRIVARA.PHD.EcoEngine.MonthValue mv = new PRIVARA.PHD.EcoEngine.MonthValue
                                {
                                    rate = monthProd[i].ProductionAmount
                                };

                                monthValuesOD.Add(mv);
                            }
                        }
                        else if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetMonthlyValues(product.CaseId, corpScenarioId, corpQualifierId, product.ProductId, product.StreamId, (int)product.StreamInterest, PRIVARA.PHD.EcoEngine.Precedence.Projection, PRIVARA.PHD.EcoEngine.Precedence.Projection, 1, ref infoOD, ref datesToPlot, out monthValuesOD))
                        {
                            return (false);
                        }

                        IList<IGraphInfo> infoGD = GraphUtil.EmptyRefList;
                        // The ribbon product's values on the same dates supply the cums used for x
                        // positions.
                        if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetMonthlyValues(gasRibbonProduct.CaseId, corpScenarioId, corpQualifierId, gasRibbonProduct.ProductId, gasRibbonProduct.StreamId, (int)gasRibbonProduct.StreamInterest, PRIVARA.PHD.EcoEngine.Precedence.Projection, PRIVARA.PHD.EcoEngine.Precedence.Projection, 2, ref infoGD, ref datesToPlot, out List<PRIVARA.PHD.EcoEngine.MonthValue> monthValuesGD))
                        {
                            return (false);
                        }

                        // The product and ribbon lists must match in length because the loop pairs
                        // them by index; a mismatch fails the whole method.
                        if (monthValuesOD.Count != monthValuesGD.Count)
                        {
                            return (false);
                        }

                        double shift = 0;
                        // The shift from GetCumShift is subtracted from each ribbon cum before it
                        // is converted to an x position.
                        if (!_graph.DisplayProjections.GetCumShift(gasRibbonProduct, ref infoGD, out shift))
                        {
                            return (false);
                        }

                        double lastXValue = 0;
                        // Negative ribbon cums are skipped, and so is any x not greater than the
                        // previous one, which keeps x increasing. For example, x positions 10, 12,
                        // 12, 15 keep 10, 12 and 15.
                        for (int i = 0; i < monthValuesGD.Count; i++)
                        {
                            if (monthValuesGD[i].cum < 0)
                            {
                                continue;
                            }

                            var XValue = _graph.XCumToRCXPos(monthValuesGD[i].cum - shift);
                            if (XValues.Count > 0 && XValue <= lastXValue)
                            {
                                continue;
                            }

                            lastXValue = XValue;
                            // Cum curves use the cum field; everything else uses rate, which also
                            // carries the arrays wrapped above.
                            var yRateOrCum = plotCum ? monthValuesOD[i].cum : monthValuesOD[i].rate;

                            var prodValueOD = _graph.MonthlyRateToYPos(yRateOrCum, product, true, ProdRoleEnum.projection);
                            var ratioYConvFactor = GraphManager.GetRatioYConvFactor(product);

                            // multiply the ratioYConv factor only for special product types (e.g. Gas for Water %)
                            if (product.ProductType == Product_TypesEnum.Ratio && ratioYConvFactor > 0)
                            {
                                prodValueOD *= ratioYConvFactor;
                            }

                            // Non-positive values can't be placed on a log axis and become NaN.
                            if (_graph.IsYAxisLog() && prodValueOD <= 0)
                            {
                                prodValueOD = double.NaN;
                            }

                            XValues.Add(XValue);
                            YValues.Add(prodValueOD);
                            caseSeriesData.Add(new SegmentDataPoint(XValue, prodValueOD));
                        }

                        if (YValues.Count > 0 && XValues.Count > 0)
                        {
                            product.NonEditableSegments.Add(caseSeriesData);
                        }

                        if (product.ShowEndPointLabel)
                        {
                            _graph.FlexChartControl.AddNonEditableSegmentEndPointLabel(product, caseSeriesData);
                        }
                    }
                }
            }

            return (true);
        }

        /// <summary>
        /// Reads monthly cumulative values between the two dates, with projection or history
        /// precedence as the product sets. It pairs them with x positions from GetXValues and
        /// appends them to the given series, adding the series to the product's non-editable
        /// segments when it has points. Fewer than two values or x positions draw nothing. The
        /// product's existing cum segments are removed first.
        /// </summary>
        public void DrawCumProjection(GraphProductViewModel product, DateTime minDate, DateTime maxDate,
            int corpScenarioId, int corpQualifierId, ref CaseSeriesData caseSeriesData)
        {
            _graph.RemoveCumSegments(product);

            List<double> YValues = new List<double>();
            List<double> XValues = new List<double>();

            var precedence = product.ProjHasPrecedence ? PRIVARA.PHD.EcoEngine.Precedence.Projection : PRIVARA.PHD.EcoEngine.Precedence.History;
            if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetMonthlyCumValues(product.CaseId, corpScenarioId, corpQualifierId,
                    product.ProductId, product.StreamId, product.StreamCategoryId, (int)product.StreamInterest,
                    minDate, maxDate, (int)precedence,
                    out double[] cumValues))
            {
                return;
            }

            List<double> Xvalues = GetXValues(product, minDate, maxDate, cumValues.Length);
            if (cumValues.Length <= 1 || Xvalues.Count <= 1)
            {
                return;
            }

            // make sure the calculated x-values are equal to the count of monthlyRates
            if (Xvalues.Count != cumValues.Length)
            {
                LogCl.Instance.DbgError(LogSubsysEnum.GUI, "Load_Data.DrawStreamCat", "XValue and YValue count do not match");
            }

            for (var i = 0; i < Xvalues.Count; i++)
            {
                double y = 0;
                y = _graph.MonthlyRateToYPos(cumValues[i], product, true, ProdRoleEnum.projection);
                YValues.Add(y);
                XValues.Add(Xvalues[i]);
                caseSeriesData.Add(new SegmentDataPoint(Xvalues[i], y));
            }

            if (YValues.Count > 0 && XValues.Count > 0)
            {
                product.NonEditableSegments.Add(caseSeriesData);
            }
        }

        /// <summary>
        /// Builds x positions for monthly values between the case start and the ECL date. Spaghetti
        /// plots step month by month from the start to the ECL date inclusive, converting the
        /// product's projected cum at each date, and add one ECL point if still short of count.
        /// Other plots put the first point at the start, count - 2 points on the 15th of each
        /// following month and the last at the ECL date. For example, count 4 from 20 Jan to 3 Apr
        /// gives 20 Jan, 15 Feb, 15 Mar and 3 Apr.
        /// </summary>
        public List<double> GetXValues(GraphProductViewModel product, DateTime caseStartDate, DateTime ECLDate, int count)
        {
            List<double> xVals = new List<double>();
            if (_graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
            {
                double xVal = 0;
                double cum = 0;

                for (var d = caseStartDate; d <= ECLDate; d = d.AddMonths(1))
                {
                    PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetCumVDate(product.CaseId, product.ScenarioId, 0, product.ProductId, d, PRIVARA.PHD.EcoEngine.Precedence.Projection, out cum);
                    xVal = _graph.XCumToRCXPos(cum);
                    xVals.Add(xVal);
                }

                // make sure the calculated x-values are equal to the count of monthlyRates
                if (xVals.Count < count)
                {
                    PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetCumVDate(product.CaseId, product.ScenarioId, 0, product.ProductId, ECLDate, PRIVARA.PHD.EcoEngine.Precedence.Projection, out cum);
                    xVal = _graph.XCumToRCXPos(cum);
                    xVals.Add(xVal);
                }
            }
            else
            {
                // Without a graph start date an empty list comes back, which DrawCumProjection
                // treats as nothing to draw.
                if (!_graph.GraphData.GetGraphStartDate(out DateTime date))
                {
                    return (xVals);
                }

                xVals.Add(_graph.DateToRTXPos(caseStartDate, date));
                var monthlyRateProductionDate = GetNextDate(caseStartDate);
                for (var i = 0; i < count - 2; i++)
                {
                    xVals.Add(_graph.DateToRTXPos(monthlyRateProductionDate, date));
                    monthlyRateProductionDate = GetNextDate(monthlyRateProductionDate);
                }

                xVals.Add(_graph.DateToRTXPos(ECLDate, date));
            }

            return xVals;
        }

        /// <summary>
        /// Moves to the same day of the next month and then to the 15th. AddMonths clamps
        /// end-of-month days first, so 31 Jan 2023 becomes 28 Feb 2023 and then 15 Feb 2023.
        /// </summary>
        private DateTime GetNextDate(DateTime date)
        {
            date = date.AddMonths(1);
            return new DateTime(date.Year, date.Month, 15);
        }

        //a point only gets counted if it is going to be drawn. Number will be controlled
        //so that not too many points are drawn because of performance/display reasons
        private void CountDailyPoints(out int dailyStartPoint, out int dailyEndPoint, out int dailyDataPoints, out int dailyStepPoints,
            ref HistDataCls dailyHistDataCls, DateTime startDate, DateTime endDate)
        {
            // Same rules as CountHistoryPoints, except that an empty history returns at once with
            // -1 indices and no points instead of reading index 0.
            dailyStartPoint = -1;
            dailyEndPoint = -1;
            dailyDataPoints = 0;
            dailyStepPoints = 1;

            if (dailyHistDataCls.Count <= 0)
            {
                return;
            }

            if (dailyHistDataCls.ProdDate(0) >= startDate)
            {
                dailyStartPoint = 0;
            }
            else
            {
                dailyStartPoint = dailyHistDataCls.FindIndexGTE(startDate);
                if (dailyStartPoint < 0)
                {
                    dailyStartPoint = -1;
                }
            }

            dailyEndPoint = dailyHistDataCls.FindIndexGT(endDate);
            if (dailyEndPoint < 0)
            {
                dailyEndPoint = dailyHistDataCls.Count - 1;
            }
            else if (dailyEndPoint > 0 && dailyHistDataCls.ProdDate(dailyEndPoint) > endDate)
            {
                dailyEndPoint -= 1;
            }

            if (dailyEndPoint < 0 || dailyStartPoint < 0 || dailyEndPoint < dailyStartPoint)
            {
                dailyDataPoints = 0;
            }
            else
            {
                dailyDataPoints = dailyEndPoint - dailyStartPoint + 1;
            }

            int plottedPoints = dailyDataPoints;
            // Same thinning as CountHistoryPoints: the step grows until the point count divided by
            // it fits the cap.
            while (plottedPoints > GraphConst.MaxHistoryPointsToPlotForASingleProduct)
            {
                dailyStepPoints++;
                plottedPoints = dailyDataPoints / dailyStepPoints;
            }

            dailyDataPoints = plottedPoints;
        }

        // Counts the number of points that will be graphed for a product (given start and end dates)
        // Will apply a restriction so that no more than 7500 points are graphed
        public void CountHistoryPoints(out int startPoint, out int endPoint, out int numPoints, out int stepPoint,
            ref HistDataCls histDataCls,
            DateTime startDate, DateTime endDate)
        {
            // Expects histDataCls to hold at least one point, since index 0 is read without a
            // count check; FillHistClsData and DrawStreamCat check Count before calling.
            startPoint = -1;
            endPoint = -1;
            numPoints = 0;
            stepPoint = 1;

            // Now set the start and stop dates for the points in the data
            if (histDataCls.ProdDate(0) >= startDate)
            {
                startPoint = 0;
            }
            else
            {
                // When the first point is before startDate, FindIndexGTE supplies the start index;
                // a negative result stays -1, which later gives zero points.
                startPoint = histDataCls.FindIndexGTE(startDate);
                if (startPoint < 0)
                {
                    startPoint = -1;
                }
            }

            // FindIndexGT supplies the end index, and a negative result means the range runs to
            // the last point. When the returned point is dated after endDate, the index steps back
            // one so the range ends on the point before it; index 0 is never stepped back.
            endPoint = histDataCls.FindIndexGT(endDate);
            if (endPoint < 0)
            {
                endPoint = histDataCls.Count - 1;
            }
            else if (endPoint > 0 && histDataCls.ProdDate(endPoint) > endDate)
            {
                endPoint--;
            }

            // Set the Step value for the data points
            stepPoint = 1;
            // A missing or reversed range gives zero points; otherwise the count is inclusive, so
            // indices 3 to 7 give 5.
            if (startPoint < 0 || endPoint < 0 || endPoint < startPoint)
            {
                numPoints = 0;
            }
            else
            {
                numPoints = endPoint - startPoint + 1;
            }

            int plottedPoints = numPoints;
            // The step grows until the whole range divided by it fits the cap. For example, with a
            // cap of 100 and 250 points, step 2 gives 125 and step 3 gives 83, so every third
            // point is drawn. numPoints returns the thinned count, while callers walk start to end
            // by the step.
            while (plottedPoints > GraphConst.MaxHistoryPointsToPlotForASingleProduct)
            {
                stepPoint++;
                plottedPoints = numPoints / stepPoint;
            }

            numPoints = plottedPoints;
        }

        //return true if all the rate values in idx range are 0
        private bool AllNullCheck(int startPoint, int endPoint, ref HistDataCls histDataCls)
        {
            // Returns true when no value in the inclusive range is above zero, so a range with
            // only zero or negative values counts as empty; a range whose start is after its end
            // also returns true.
            bool res = true;
            for (int i = startPoint; i <= endPoint; i++)
            {
                if (histDataCls.ProdValue(i) > 0)
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// <para>
        /// Draws the monthly and daily history of the graph products against the
        /// cum of the major phase product.
        ///
        /// If onlyIfAfterXAxisEOP is true then only products whose history goes
        /// past the x axis eop of the major product are drawn.
        /// </para>
        /// </summary>
        public bool DrawHistoryRC(bool onlyIfAfterXAxisEOP)
        {
            // Fails when the graph has no major phase product, because every x position is that
            // product's cumulative at a point's date.
            ForecastProductViewModel majorPhaseProduct = _graph.MajorPhaseProduct;
            if (majorPhaseProduct == null)
            {
                return (false);
            }

            bool bIsAWell = _graph.IsMultiWell();
            bool bUsePriorCumForPastRcxMax = false;
            DateTime priorCumDate = CurrentUser.DefaultDate;
            bool bRejectPoint = false;
            double cum = 0, prodValue = 0;
            int startPoint, endPoint, dataPoints, stepPoint;
            startPoint = 0;
            endPoint = 0;
            dataPoints = 0;
            stepPoint = 0;

            // loop through all the graph products
            foreach (GraphProductViewModel product in _graph.Products)
            {
                // First pass: monthly or test history of base products that have GraphHistory set
                // and an id above -1.
                if (!product.GraphHistory || product.ProductId <= -1 || product.IsNonBaseProduct)
                {
                    continue;
                }

                if (onlyIfAfterXAxisEOP)
                {
                    // With onlyIfAfterXAxisEOP, products whose history ends on or before the major
                    // phase's end of production are left as they are.
                    if (product.MaxHistoryDate <= majorPhaseProduct.Eop)
                    {
                        continue;
                    }
                }

                product.UpdateMinMaxDates(true);
                _graph.GetProductColor(product);

                // Non-test products need a valid start of production; test products are drawn
                // without one.
                if (!GraphUtil.DateIsValid(product.Sop) && product.ProductType != Product_TypesEnum.TestProduct)
                {
                    continue;
                }
                
                GraphProdTypeEnum graphProdType = GraphProdTypeEnum.MonthlySched;
                if (product.ProductType == Product_TypesEnum.TestProduct)
                {
                    graphProdType = GraphProdTypeEnum.Test;
                }

                // The cum offset here uses the graph's x-axis pre-cum value rather than the
                // product's own.
                HistDataCls histDataCls = new HistDataCls(product, graphProdType, _graph.MajorPhaseProductId,
                        product.SmoothEnabled, _graph.XAxisPreCumValue);
                if (histDataCls.Count == 0)
                {
                    continue;
                }
                
                dataPoints = histDataCls.Count;
                startPoint = 0;
                endPoint = dataPoints - 1;

                // A history with no positive values is skipped.
                if (dataPoints > 0 && AllNullCheck(startPoint, endPoint, ref histDataCls))
                {
                    continue;
                }

                int dataStep = 0;

                // When the history exceeds the cap, every dataStep-th index is dropped. For
                // example, with a cap of 7500 and endPoint 9999, 9999 / 2499 rounds to 4, so
                // indices divisible by 4 are skipped and about three quarters of the points
                // remain.
                if (endPoint >= GraphConst.MaxHistoryPointsToPlotForASingleProduct)
                {
                    dataStep = (int)Math.Round(endPoint / (endPoint - (double)GraphConst.MaxHistoryPointsToPlotForASingleProduct), 0);
                    dataPoints = GraphConst.MaxHistoryPointsToPlotForASingleProduct;
                }

                List<double> YValues = new List<double>(dataPoints);
                List<double> XValues = new List<double>(dataPoints);
                List<double> YValuesM = new List<double>(dataPoints);
                List<double> XValuesM = new List<double>(dataPoints);

                bUsePriorCumForPastRcxMax = false;
                priorCumDate = CurrentUser.DefaultDate;
                bRejectPoint = false;
                prodValue = 0;
                cum = 0;

                // When ProjHasPrecedence is set, GetProjOverHist returns false, the graph is in
                // normal mode or output isn't default, and the product's projection basis isn't
                // time based and it isn't a cum product, points dated on or after MinFormDate are
                // rejected below.
                if (product.ProjHasPrecedence && (!product.GetProjOverHist()))
                {
                    if ((GraphManager.GraphMode == GraphModeEnum.Normal) || (_graph.Output != GraphOutputMode.Default))
                    {
                        if ((product.ProjectionBasis != ProjectionBasisEnum.TimeBased) &&
                            (product.ProductDataType != GraphProdTypeEnum.Cum))
                        {
                            bUsePriorCumForPastRcxMax = true;
                            priorCumDate = product.MinFormDate;
                        }
                    }
                }

                int count = 0;
                DateTime dateToPlot;
                double daliyRate = 0;
                // Collects the dates of the points to draw and fetches their major phase cums in
                // one batch; the drawing loop uses the same index filter, so both loops walk the
                // same points.
                BatchCumVDateCls priorCum = new BatchCumVDateCls(majorPhaseProduct, false);
                for (int i = startPoint; i <= endPoint; i++)
                {
                    if ((dataStep == 0) || ((i % dataStep != 0) && (count <= GraphConst.MaxHistoryPointsToPlotForASingleProduct)))
                    {
                        priorCum.AddDate(histDataCls.ProdDate(i));
                    }
                }

                bool bPriorCumWasBatchLookedUp = priorCum.FetchCums();
                for (int i = startPoint; i <= endPoint; i++)
                {
                    if ((dataStep == 0) || ((i % dataStep != 0) && (count <= GraphConst.MaxHistoryPointsToPlotForASingleProduct)))
                    {
                        dateToPlot = histDataCls.ProdDate(i);
                        daliyRate = histDataCls.ProdValue(i);

                        histDataCls.SourceCaseID(i);
                        bRejectPoint = false;

                        // Non-test products plot only points on the monthly scheduled day; points
                        // on other days are rejected.
                        if (product.ProductDataType != GraphProdTypeEnum.Test && dateToPlot.Day != GlobalConst.MonthlySchedDay)
                        {
                            bRejectPoint = true;
                        }
                        else if (bUsePriorCumForPastRcxMax && (dateToPlot >= priorCumDate))
                        {
                            bRejectPoint = true;
                        }

                        double yFactor = GraphManager.GetRatioYConvFactor(product);

                        if (bRejectPoint == false)
                        {
                            // Accepted points are normalized, converted to a y position when
                            // positive, scaled for ratio products with a positive factor, and
                            // clamped into the band.
                            prodValue = _graph.NormalizeRateHelper.NormalizedRate(product, daliyRate, dateToPlot, out bool normalizeRates);

                            if (!normalizeRates)
                            {
                                bRejectPoint = true;
                            }
                            else
                            {
                                if (prodValue > 0)
                                {
                                    prodValue = _graph.MonthlyRateToYPos(prodValue, dateToPlot, product, true, ProdRoleEnum.history);
                                }

                                if (product.ProductType == Product_TypesEnum.Ratio && yFactor > 0)
                                {
                                    prodValue *= yFactor;
                                }

                                if (prodValue < product.MinY * product.YConversionFactor)
                                {
                                    prodValue = product.MinY * product.YConversionFactor;
                                }
                                else if (prodValue > product.MaxY * product.YConversionFactor)
                                {
                                    prodValue = product.MaxY * product.YConversionFactor;
                                }
                            }
                        }

                        if (bRejectPoint == false)
                        {
                            // get the cum for the daily/monthly history value
                            var cumRetrieved = false;
                            // The batch cum is used when the batch fetch succeeded and returned a
                            // value above -1; otherwise the parametric lookup is tried, and a
                            // point with no cum is dropped.
                            if (bPriorCumWasBatchLookedUp)
                            {
                                cum = priorCum.GetCum(dateToPlot);
                                if (cum > -1)
                                {
                                    cumRetrieved = true;
                                }
                            }

                            if (!cumRetrieved)
                            {
                                cumRetrieved = ProductsUtil.GetCumVDateParametric(majorPhaseProduct, SpecialDatesEnum.SpecifiedDate, dateToPlot,
                                        false, ref cum);
                            }

                            if (cumRetrieved)
                            {
                                double xValue = _graph.XCumToRCXPos(cum);

                                // Both branches store the rate in XValues and the major phase x
                                // position in YValues. AssignHistoryData below receives YValues
                                // first, so the cum positions go in as its first list.
                                if (bIsAWell)
                                {
                                    XValues.Add(prodValue);
                                    YValues.Add(xValue);
                                }
                                else
                                {
                                    XValues.Add(prodValue);
                                    YValues.Add(xValue);
                                }

                                count++;
                            }
                        }
                    }
                }

                // finally assign historydata
                if (XValues.Count > 0 && YValues.Count > 0)
                {
                    // normal MW method
                    product.AssignHistoryData(YValues, XValues);
                }
                else if (XValuesM.Count > 0 && YValuesM.Count > 0)
                {
                    // multiwell, only where history results as daily
                    product.AssignHistoryData(YValuesM, XValuesM);
                }
            }

            // gather values for Daily *Rate-Time* ONLY - never Cum-time/EURs etc.

            foreach (GraphProductViewModel product in _graph.Products)
            {
                // Second pass: daily history of products with an id above -1 that plot daily on
                // stream 0 with gross interest, drawn against the same major phase cums.
                if (product.ProductId <= -1 || !product.PlotDaily || product.StreamId != 0 || product.StreamInterest != Stream_InterestEnum.Int_Gross)
                {
                    continue;
                }

                if (onlyIfAfterXAxisEOP)
                {
                    // A product whose end of production is set and not after the major phase's is
                    // skipped; the last history date is checked again further down.
                    if (product.Eop > CurrentUser.DefaultDate && product.Eop <= majorPhaseProduct.Eop)
                    {
                        continue;
                    }
                }

                bUsePriorCumForPastRcxMax = false;
                // Same precedence test as the first pass, without the projection-basis and
                // cum-product conditions.
                if (product.ProjHasPrecedence && (!product.GetProjOverHist()))
                {
                    if ((GraphManager.GraphMode == GraphModeEnum.Normal) || (_graph.Output != GraphOutputMode.Default))
                    {
                        bUsePriorCumForPastRcxMax = true;
                        priorCumDate = product.MinFormDate;
                    }
                }

                // color
                _graph.GetProductColor(product, true);

                HistDataCls histDataCls = new HistDataCls(product, GraphProdTypeEnum.MonthlySched, -1, false, product.PreCumValue);

                if (histDataCls.Count == 0)
                {
                    continue;
                }

                dataPoints = histDataCls.Count;
                startPoint = 0;
                endPoint = dataPoints - 1;
                stepPoint = 0;

                // Same thinning rule as the first pass; below the cap every point is drawn.
                if (endPoint >= GraphConst.MaxHistoryPointsToPlotForASingleProduct)
                {
                    stepPoint = (int)Math.Round(endPoint / (endPoint - (double)GraphConst.MaxHistoryPointsToPlotForASingleProduct), 0);
                    dataPoints = GraphConst.MaxHistoryPointsToPlotForASingleProduct;
                }
                else
                {
                    dataPoints = endPoint + 1;
                }

                if (dataPoints <= 0)
                {
                    continue;
                }

                List<double> YValues = new List<double>(dataPoints);
                List<double> XValues = new List<double>(dataPoints);
                List<double> YValuesM = new List<double>(dataPoints);
                List<double> XValuesM = new List<double>(dataPoints);

                // With onlyIfAfterXAxisEOP, a history whose last point is on or before the major
                // phase's end of production is skipped.
                if (onlyIfAfterXAxisEOP && histDataCls.ProdDate(endPoint) <= majorPhaseProduct.Eop)
                {
                    continue;
                }

                int count = 0;
                BatchCumVDateCls priorCum = new BatchCumVDateCls(majorPhaseProduct, false);
                for (int i = startPoint; i <= endPoint; i++)
                {
                    // The prefetch counts only the dates it adds and stops adding once the cap is
                    // reached while thinning; count is reset before the drawing loop.
                    if ((stepPoint == 0) || ((i % stepPoint != 0) && (count < GraphConst.MaxHistoryPointsToPlotForASingleProduct)))
                    {
                        if (!bUsePriorCumForPastRcxMax || (histDataCls.ProdDate(i) < priorCumDate))
                        {
                            count++;
                            priorCum.AddDate(histDataCls.ProdDate(i));
                        }
                    }
                }

                bool bPriorCumWasBatchLookedUp = priorCum.FetchCums();
                count = 0;

                for (int i = startPoint; i <= endPoint; i++)
                {
                    if ((stepPoint == 0) || ((i % stepPoint != 0) && (count < GraphConst.MaxHistoryPointsToPlotForASingleProduct)))
                    {
                        bRejectPoint = false;

                        if (bUsePriorCumForPastRcxMax && (histDataCls.ProdDate(i) >= priorCumDate))
                        {
                            bRejectPoint = true;
                        }

                        if (bRejectPoint == false)
                        {
                            prodValue = histDataCls.ProdValue(i);
                            prodValue = _graph.NormalizeRateHelper.NormalizedRate(product, prodValue, histDataCls.ProdDate(i), out bool normalizeRates);

                            if (!normalizeRates)
                            {
                                bRejectPoint = true;
                            }
                            else
                            {
                                if (prodValue > 0)
                                {
                                    prodValue = _graph.MonthlyRateToYPos(prodValue, histDataCls.ProdDate(i), product, true, ProdRoleEnum.history);
                                }

                                // Volume-per-month units multiply by the days in the point's
                                // month, after the y conversion.
                                if (_graph.GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerMonth)
                                {
                                    DateTime date = histDataCls.ProdDate(i);
                                    int daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);
                                    prodValue *= daysInMonth;
                                }

                                if (prodValue < product.MinY * product.YConversionFactor)
                                {
                                    prodValue = product.MinY * product.YConversionFactor;
                                }
                                else if (prodValue > product.MaxY * product.YConversionFactor)
                                {
                                    prodValue = product.MaxY * product.YConversionFactor;
                                }
                            }
                        }

                        if (bRejectPoint == false)
                        {
                            // Test products use their stored cum when it isn't -1. Other points
                            // try the batch cum and then the parametric lookup, with -1 meaning no
                            // cum and therefore no point.
                            if (product.ProductDataType == GraphProdTypeEnum.Test && histDataCls.CumValue(i) != -1)
                            {
                                cum = histDataCls.CumValue(i);
                            }
                            else
                            {
                                bool gotCum = false;
                                if (bPriorCumWasBatchLookedUp)
                                {
                                    cum = priorCum.GetCum(histDataCls.ProdDate(i));
                                    if (cum > -1)
                                    {
                                        gotCum = true;
                                    }
                                }

                                if (!gotCum)
                                {
                                    gotCum = ProductsUtil.GetCumVDateParametric(majorPhaseProduct, SpecialDatesEnum.SpecifiedDate, histDataCls.ProdDate(i),
                                            false, ref cum);
                                    if (!gotCum)
                                    {
                                        cum = -1;
                                    }
                                }
                            }

                            if (cum != -1)
                            {
                                double xValue = _graph.XCumToRCXPos(cum);

                                if (bIsAWell)
                                {
                                    // can't use midpointfixone
                                    XValues.Add(prodValue);
                                    YValues.Add(xValue);
                                }
                                else
                                {
                                    // can't use midpointfixone
                                    XValues.Add(prodValue);
                                    YValues.Add(xValue);
                                }
                            }

                            // count grows for every accepted point, including those without a cum,
                            // so the cap counts attempted points.
                            count++;
                        }
                    }
                }

                // ok, now add to the list of things to do...
                if (XValues.Count > 0 && YValues.Count > 0)
                {
                    product.AssignHistoryData(YValues, XValues);
                }
            }

            return (true);
        }

        /// <summary>
        /// Plots one yearly average per product as history symbols on rate-time graphs. Each
        /// monthly scheduled product with valid start and end of production, an id above -1 and
        /// history symbols turned on gets a point at 1 July of each year. The points run from its
        /// start year up to its end date, each averaging that year's part of the production span.
        /// </summary>
        public void GraphAverages()
        {
            if (_graph.GraphStyle != GraphStyleEnum.rateTime)
            {
                return;
            }

            if (!_graph.GraphData.GetGraphStartDate(out DateTime graphStartDate))
            {
                return;
            }

            if (!_graph.GraphData.GetGraphEndDate(out DateTime lastGraphDate))
            {
                return;
            }

            foreach (var product in _graph.Products)
            {
                DateTime startDate15, endDate15;

                if (product.ProductDataType != GraphProdTypeEnum.MonthlySched)
                {
                    continue;
                }

                if (!GraphUtil.DateIsValid(product.Sop))
                {
                    continue;
                }

                if (!GraphUtil.DateIsValid(product.Eop))
                {
                    continue;
                }

                if (product.ProductId <= -1)
                {
                    continue;
                }

                if (!product.GetHistSym())
                {
                    continue;
                }

                startDate15 = graphStartDate;

                endDate15 = startDate15;
                DateTime graphEndDate = lastGraphDate;

                // Outside forecast and walk modes, the end is cut back to the case's ECL date. It
                // is then cut to the last forecast date when the projection has precedence, and to
                // the product's end of production.
                if (GraphManager.GraphMode != GraphModeEnum.Forecast && GraphManager.GraphMode != GraphModeEnum.Walk)
                {
                    DateTime clDate;
                    clDate = _graph.CaseData.EclDate;

                    if (GraphUtil.DateIsValid(clDate) && (clDate < graphEndDate))
                    {
                        graphEndDate = clDate;
                    }
                }

                if (product.ProjHasPrecedence && (GraphUtil.DateIsValid(product.MaxFormDate)) && (product.MaxFormDate < graphEndDate))
                {
                    graphEndDate = product.MaxFormDate;
                }

                if (GraphUtil.DateIsValid(product.Eop) && (product.Eop < graphEndDate))
                {
                    graphEndDate = product.Eop;
                }

                List<double> xValues = new List<double>();
                List<double> yValues = new List<double>();

                // one average point per year, plotted in the middle of the year
                DateTime plotDate = new DateTime(startDate15.Year, 7, 1);
                // For example, with graph start 1 Mar 2018, start of production 10 May 2019 and an
                // end of 1 May 2021: 2018 is skipped, 2019 averages 10 May to 31 Dec, 2020
                // averages the whole year, and the loop stops because 1 Jul 2021 is after the end.
                while (plotDate <= graphEndDate)
                {
                    plotDate = new DateTime(plotDate.Year, 7, 1);

                    if (plotDate.Year < product.Sop.Year)
                    {
                        plotDate = plotDate.AddYears(1);
                        continue;
                    }

                    if (plotDate > graphEndDate)
                    {
                        break;
                    }

                    // The first year starts at the start of production, and the year of the end
                    // date ends at the product's end of production, even when the end date was cut
                    // earlier.
                    DateTime minDateToAve = plotDate.Year == product.Sop.Year ? product.Sop : new DateTime(plotDate.Year, 1, 1);
                    DateTime maxDateToAve = plotDate.Year == graphEndDate.Year ? product.Eop : new DateTime(plotDate.Year, 12, 31);

                    double aveValue = GraphUtil.GetTimeAve(product, minDateToAve, maxDateToAve, product.ProjHasPrecedence, product.Eop, product.Sop);
                    // A -1 from GetTimeAve, compared with a 1e-12 tolerance, means no average, and
                    // that year gets no point.
                    if (PRIVARA.ViewModels.Classes.Utils.NumberNotEquals(aveValue, -1, 1e-12))
                    {
                        // The point is kept only when the helper reports that the product can be
                        // normalized for that date.
                        _graph.NormalizeRateHelper.NormalizedRate(product, aveValue, plotDate, out bool normalizeRates);
                        if (normalizeRates)
                        {
                            aveValue = _graph.MonthlyRateToYPos(aveValue, plotDate, product, true, ProdRoleEnum.history);
                            // x is measured from endDate15, which holds the graph start date.
                            double xpos = _graph.DateToRTXPos(plotDate, endDate15, false);

                            // Averages outside the band and negative x positions become NaN rather
                            // than being clamped, so the point stays in the lists without a
                            // position.
                            if (aveValue < product.MinY * product.YConversionFactor)
                            {
                                aveValue = double.NaN;
                            }
                            else if (aveValue > product.MaxY * product.YConversionFactor)
                            {
                                aveValue = double.NaN;
                            }

                            if (xpos < 0)
                            {
                                xpos = double.NaN;
                            }

                            yValues.Add(aveValue);
                            xValues.Add(xpos);
                        }
                    }

                    plotDate = plotDate.AddYears(1);
                }

                // The lists are passed with the display projections' start date, even when they
                // are empty.
                product.AddHistorySymbolsSeriesPoints(xValues, yValues, _graph.DisplayProjections.GraphStartDate);
            }
        }

        #endregion
    }
}
