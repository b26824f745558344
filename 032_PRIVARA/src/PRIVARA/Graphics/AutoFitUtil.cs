/*
 * Fits a new forecast segment for one product and replaces the product's segment list with it.
 * AutoFit checks the request when a graph is given, then lets GetPointCount gather points from
 * monthly history, from history inside a culled polygon, or from picked multi-point marks. It
 * hands those points to the engine's fitters for a log-cum, lin-cum, linear-time, SEDM or Arps
 * curve, and falls back to CreateDefaultSeg or CreateDefaultCumSeg when a fit fails or finds
 * nothing. The result travels in a NewSegment, which FillSegInfoStruc converts and
 * UpdateProductAndGraphs saves and redraws. The point builders and the local least-squares
 * routines (HypDecline and its helpers, used for projected schedule segments) share the static
 * _xValues and _yValues buffers, so a builder must run before any fit that reads them. Mode flags,
 * the last error text and FFT scaling state are static as well, and the rest of the code finds
 * edges in a series through Gaussian smoothing done by FFT convolution.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using PRIVARA.Graphics.AutofitOptions;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Graphics.Projections;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PHD;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using System.Windows;
using PRIVARA.PHD.EcoEngine;
using System.Windows.Media;
using System.Windows.Shapes;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Utilities;

namespace PRIVARA.Graphics
{
    using PRIVARA.Graphics.Properties;

    /// <summary>
    /// Every member is static, so the mode flags, point buffers, error text and FFT scale state
    /// outlive a single call. One fit's values stay visible to the next call until some method
    /// overwrites them, and fits running at the same time would share them.
    /// </summary>
    public static class AutoFitUtil
    {
        /// <summary>
        /// Orders culled or multi-point entries by xDate, earliest first. BuildFromMultiPnt sorts
        /// with it so that entry zero supplies firstDate, the origin for every time-based x value.
        /// </summary>
        public class CullDataListSort : IComparer<CullDataStruct>
        {
            public int Compare(CullDataStruct x, CullDataStruct y)
            {
                // Equal dates compare as 0, and List.Sort is not a stable sort, so two marks on
                // the same date may swap places after sorting.
                if (x.xDate > y.xDate)
                    return 1;
                else if (x.xDate < y.xDate)
                    return -1;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Carries one candidate segment between the engine fitters, the default builders and
        /// FillSegInfoStruc. It is a struct, so methods take it by ref; otherwise they would change
        /// a copy and the caller would never see the new values.
        /// </summary>
        public struct NewSegment
        {
            public double abandonRate;
            public DateTime segmentDate;
            public DateTime segmentEnd;
            public double q_Beg;
            public double q_End;
            public double begCum;
            public double endCum;
            public double decline;
            public double declMin;
            public double bFactor;
            public double productRisk;
            /// <summary>
            /// Solve-for code handed to FillSegInfoStruc. A value of zero or less makes
            /// FillSegInfoStruc ask GraphUtil.GetDefaultSolveFor for graph products. Clear does not
            /// touch this field.
            /// </summary>
            public int solveFor;

            /// <summary>
            /// Zeroes every rate, cum, decline and factor field and puts both dates at
            /// CurrentUser.DefaultDate. solveFor keeps its value.
            /// </summary>
            public void Clear()
            {
                abandonRate = 0;
                segmentDate = CurrentUser.DefaultDate;
                segmentEnd = CurrentUser.DefaultDate;
                q_Beg = 0;
                q_End = 0;
                begCum = 0;
                endCum = 0;
                decline = 0;
                declMin = 0;
                bFactor = 0;
                productRisk = 0;
            }
        }

        /// <summary>
        /// Wraps one product so its cumulative value can be read at any date. BuildFromHistData and
        /// BuildFromCulled create one for cum-based products and use it to turn each monthly date
        /// into a cum x value.
        /// </summary>
        public class CumXFromDateClass
        {
            /// <summary>
            /// Static, so every instance passes the same precedence flag to
            /// ProductsUtil.GetCumVDateParametric.
            /// </summary>
            private static bool _cumXPrecedence = false;
            private ForecastProductViewModel _product;

            public CumXFromDateClass(ForecastProductViewModel product)
            {
                _product = product;
            }

            public bool GetCumVDate(DateTime theDate, out double cumVal)
            {
                cumVal = 0;
                // A failed lookup and a negative result are handled the same way: cumVal goes back
                // to 0 and the method returns false. The callers then drop that month rather than
                // store a zero cum.
                if (!ProductsUtil.GetCumVDateParametric(_product, SpecialDatesEnum.SpecifiedDate, theDate, _cumXPrecedence, ref cumVal))
                {
                    cumVal = 0;
                    return false;
                }
                if (cumVal < 0)
                {
                    cumVal = 0;
                    return false;
                }
                return true;
            }
        }

        #region vars
        /// <summary>
        /// Written by GetBothIndexes and read by GetDateOffset. When true, the point count ends at
        /// the chosen end edge; otherwise it runs to two before the end of the series.
        /// </summary>
        private static bool _edgeToEdge;
        private static bool _showEdges = false;
        private static bool _useLog = false;
        /// <summary>
        /// Twiddle tables for TableFFT. Initialize builds them, and TableFFT calls it again
        /// whenever the table length differs from the current transform size.
        /// </summary>
        private static double[] cosTable;
        private static double[] sinTable;
        /// <summary>
        /// The minimum gap, in samples, that GetBothIndexes needs between two adjacent edges; the
        /// static constructor sets it to 12.
        /// </summary>
        private static int _datapoints = 0;
        /// <summary>
        /// Caps the window length in GetDateOffset; the static constructor sets it to 48.
        /// </summary>
        private static int _maxdatapoints = 0;
        /// <summary>
        /// Edge thresholds and smoothing scales for AnalyzeEdge. AnalyzeEdge reads only the fourth
        /// threshold and the fourth scale, and CreateGaussScaleSpace also builds its kernel from
        /// the last scale.
        /// </summary>
        private static double _t1 = .02;
        private static double _t2 = .05;
        private static double _t3 = .1;
        private static double _t4 = .2;
        private static double _s1 = .5;
        private static double _s2 = 1;
        private static double _s3 = 2;
        private static double _s4 = 4;
        /// <summary>
        /// Upper bound on the number of points a builder collects; FindStartDate also uses it as
        /// the size of its second-derivative buffer.
        /// </summary>
        private const int data_Array_Size = 5000;
        /// <summary>
        /// Limits the fit window in GetPointCount to this many years before end of production.
        /// FindQiE and FindQiH also use it as their cap on Newton steps, so they take at most 50
        /// steps.
        /// </summary>
        private const int maxFitYears = 50;
        private static CullDataListSort _cullDataListSort = new CullDataListSort();
        /// <summary>
        /// Shared x/y buffers. Every builder clears them before filling them, and the fit helpers
        /// read them with index dateOffset + 1 as the time origin. AutoFit's culled lin-cum and
        /// log-cum path reads them directly after GetPointCount has run.
        /// </summary>
        private static List<double> _xValues = new List<double>();
        private static List<double> _yValues = new List<double>();
        /// <summary>
        /// Time origin for x values when firstDate is still the default date; it is fixed to
        /// CurrentUser.DefaultDate when the type is first used.
        /// </summary>
        private static DateTime _clarionBaseDate = CurrentUser.DefaultDate;
        /// <summary>
        /// Copied from AutoFit's arguments on every call. CheckForErrors, GetPointCount and
        /// ClearCullMultiPoints read them later, so they must be set before those methods run.
        /// </summary>
        private static bool _useCulled = false;
        private static bool _useMultiPnt = false;
        /// <summary>
        /// ClearCullMultiPoints turns cull or multi-point mode off only while this is true.
        /// UpdateProductAndGraphs sets it back to false after it turns the mode off itself.
        /// </summary>
        private static bool _needCullOff = false;

        /// <summary>
        /// Holds an internal failure text. CheckForErrors keeps a different wording here from the
        /// message it returns, and GetPointCount's failures leave their reason only in this field.
        /// </summary>
        private static string _errorStr = string.Empty;

        #endregion

        #region Properties
        private static bool AdjustDates { get; set; } = true;
        #endregion

        /// <summary>
        /// Runs once, before any member is used. It turns log edge analysis on, overriding the
        /// false field initialiser, and sets the edge spacing to 12 and the window cap to 48
        /// samples.
        /// </summary>
        static AutoFitUtil()
        {
            UseLog = true;
            Datapoints = 12;
            MaxDatapoints = 48;
        }

        #region Autofit
        /// <summary>
        /// Autofits the given product.  If the product is not fitted the default.
        /// Calls either AutofitCurrentCase or one of its derivatives.
        /// </summary>
        /// <param name="product"></param>
        /// <returns> An error message </returns>
        public static string AutoFit(this ForecastProductViewModel product, ForecastProductViewModel cumXProduct, GraphViewModel currentGraph, bool useCulled = false, bool useMultiPnt = false, double maxEndCum = 0,
                              double forceQi = 0, bool forceExp = false, bool useBDF = false, bool useL = false, bool useB = false, bool isBatchAutoFit = false,
                              bool useLinCum = false, bool useLogCum = false, bool useSEDM = false, bool useLinTime = false)
        {
            // AutoFit returns an error text, an empty string or null. The normal path ends in
            // ClearCullMultiPoints, which returns null. A GetPointCount failure also ends in null,
            // so null alone does not tell a caller whether the fit succeeded.
            var startTime = CurrentUser.DefaultDate;
            string errorStr = string.Empty;
            // These must be stored before CheckForErrors runs, because it decides the culled and
            // multi-point checks from the static copies.
            _useCulled = useCulled;
            _useMultiPnt = useMultiPnt;

            // Batch callers pass no graph; then CheckForErrors, BetaBendMode and the wait cursor
            // are all skipped.
            if (currentGraph != null)
            {
                errorStr = CheckForErrors(currentGraph, product);
                if (!String.IsNullOrEmpty(errorStr))
                {
                    return errorStr;
                }

                // The wait cursor turned on here is turned off later by ClearCullMultiPoints or by
                // the zero-count branch.
                currentGraph.BetaBendMode = false;
                GraphManager.SetWaitCursor(true);
            }
         
            int count = 0;
            DateTime sDate = product.MinHistoryDate;
            DateTime eDate = product.MaxHistoryDate;
            DateTime firstDate = CurrentUser.DefaultDate;
            List<MonHistStruct> histData;
            // GetPointCount returns null only after it has called ClearCullMultiPoints because a
            // culled or multi-point x value could not be converted. _errorStr then holds the
            // reason.
            if (GetPointCount(currentGraph, product, cumXProduct, startTime, out count, out sDate, out eDate, out firstDate, out histData) == null)
            {
                return null;
            }

            // No usable point was collected. In multi-point mode this usually means GetPointCount
            // removed every mark lying past the maximum cum, which the message explains. errorStr
            // is empty here, since any check failure has already returned.
            if (count == 0)
            {
                if (_useMultiPnt)
                {
                    DialogService.Instance.ShowMessage("Points that occur after the end of historical or projected production cannot be used for the multi-point fit and were ignored.", "Multi-point Error");
                }
                GraphManager.SetWaitCursor(false);
                return errorStr;
            }

            // Linear-time takes precedence over SEDM, and Arps is used when neither flag is set.
            // The lin-cum and log-cum branch below replaces this choice.
            Projection_TypesEnum newTypeCurve = Projection_TypesEnum.Proj_ARPS;
            if (useLinTime)
                newTypeCurve = Projection_TypesEnum.Proj_LinTim;
            else if (useSEDM)
                newTypeCurve = Projection_TypesEnum.Proj_SEDM;

            // Starts with all fields zero and solveFor 0. A branch that never sets solveFor
            // therefore lets FillSegInfoStruc pick the default solve-for.
            NewSegment content = new NewSegment();
            bool isDefaultSeg = false;
            string defaultSegError = string.Empty;

            if (count < 1)
            {
                if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                {
                    content.solveFor = 8;
                    newTypeCurve = useLinCum ? Projection_TypesEnum.Proj_LinCum : Projection_TypesEnum.Proj_LogCum;
                    defaultSegError = CreateDefaultCumSeg(currentGraph, product, null, null, true, newTypeCurve, ref isDefaultSeg, ref content);
                }
                else
                {
                    defaultSegError = CreateDefaultSeg(currentGraph, product, null, newTypeCurve, ref isDefaultSeg, ref content);
                }

                if (!String.IsNullOrEmpty(defaultSegError))
                {
                    return defaultSegError;
                }
            }

            // This next block of code is to fit based on the selected adjust method and the selected points
            if (!isDefaultSeg)
            {
                // Cum-based fit. Lin-cum wins when both flags are set, and solveFor becomes 8 for
                // either curve.
                if(useLinCum || useLogCum)
                {
                    content.solveFor = 8;
                    newTypeCurve = useLinCum ? Projection_TypesEnum.Proj_LinCum : Projection_TypesEnum.Proj_LogCum;


                    // First and Last throw on an empty list. Reaching this point means count is
                    // above zero, and each builder adds every counted point to histData, so the
                    // list has at least one entry.
                    MonHistStruct eopValue = histData.Last();
                    MonHistStruct sopValue = histData.First();

                    List<MonthValue> history = new List<MonthValue>();
                    // The multi-point history is taken straight from the graph's marks, with cum x
                    // and rate scaled by YConversionFactor. The culled history comes from the
                    // shared buffers. With neither flag set, an empty history is passed to the
                    // fitter.
                    if (useMultiPnt)
                    {
                        for (int i = 0; i < currentGraph.CullMultiPointData.CullDataList.Count; i++)
                        {
                            MonthValue mv = new MonthValue() { cum = currentGraph.CullMultiPointData.CullDataList[i].xCoorCum, rate = (currentGraph.CullMultiPointData.CullDataList[i].yCoor * product.YConversionFactor), };
                            history.Add(mv);
                        }
                    }
                    else if (useCulled)
                    {
                        // An empty or mismatched buffer pair first produces a default cum segment.
                        // The fitter still runs afterwards, but isDefaultSeg is now true, so its
                        // result is never copied over the default.
                        if(_xValues.Count() == 0 || _xValues.Count() != _yValues.Count())
                        {
                            defaultSegError = CreateDefaultCumSeg(currentGraph, product, sopValue, eopValue, true, newTypeCurve, ref isDefaultSeg, ref content);
                            if (!String.IsNullOrEmpty(defaultSegError))
                            {
                                return defaultSegError;
                            }
                        }

                        for (int p = 0; p < _xValues.Count; p++)
                        {
                            MonthValue m = new MonthValue() { cum = _xValues[p], rate = (_yValues[p] * product.YConversionFactor), };
                            history.Add(m);
                        }
                    }

                    CumProjStruct cum = new CumProjStruct();
                    // If the engine fit fails, a default cum segment is built with
                    // fromFailedAutoFit true. That makes CreateDefaultCumSeg ignore the product's
                    // existing segments.
                    if (useLogCum)
                    {
                        if (!CaseEco.Instance.AutofitLogCum(product.ProductId, history, out cum))
                        {
                            defaultSegError = CreateDefaultCumSeg(currentGraph, product, sopValue, eopValue, true, newTypeCurve, ref isDefaultSeg, ref content);
                            if (!String.IsNullOrEmpty(defaultSegError))
                            {
                                return defaultSegError;
                            }
                        }
                    }
                    else if (useLinCum)
                    {
                        if (!CaseEco.Instance.AutofitLinCum(product.ProductId, history, out cum))
                        {
                            defaultSegError = CreateDefaultCumSeg(currentGraph, product, sopValue, eopValue, true, newTypeCurve, ref isDefaultSeg, ref content);
                            if (!String.IsNullOrEmpty(defaultSegError))
                            {
                                return defaultSegError;
                            }
                        }
                    }

                    // Copies rates, cums and decline from the engine result. Segment dates are not
                    // set here, and FillSegInfoStruc writes default dates anyway for cum-based
                    // products.
                    if (!isDefaultSeg)
                    {
                        content.q_Beg = cum.Qi;
                        content.q_End = cum.Qf;
                        content.begCum = cum.Cumi;
                        content.endCum = cum.Cumf;
                        content.decline = cum.Decl;
                    }
                }
                else
                {
                    // situation is filled by whichever engine fitter runs. autofitOptions stays
                    // default-constructed on the linear-time path, which skips the editor options.
                    ProjectionStruct situation = new ProjectionStruct();
                    AutofitOptionsStruct autofitOptions = new AutofitOptionsStruct();
                    RTXAxisStyleEnum rtxAxisStyle = default(RTXAxisStyleEnum);

                    if (!useLinTime)
                    {
                        // Takes incline, Dm, the b-factor limits, history overlap, the years past
                        // EOP and the data-to-fit choice from the forecast editor's autofit
                        // settings.
                        AutofitOptionsViewModel autofitOpts = ForecastEditorViewModel.Instance.AutofitOptions;
                        autofitOptions = new AutofitOptionsStruct
                        {
                            allowIncline = autofitOpts.AllowIncliningForecast,
                            dMin = autofitOpts.Dm,
                            minBfact = autofitOpts.MinBFactor,
                            maxBfact = autofitOpts.MaxBFactor,
                            overlapHistory = autofitOpts.OverlapHistory,
                            yrsPastEOP = autofitOpts.MaxYearsPastEOP,
                            fitAllData = (autofitOpts.SelectedDataToFitOption == DataToFitEnum.AllData),
                            corpProductId = product.ProductId
                        };

                        // A normalized-curve case always fits all data, whatever the editor's
                        // data-to-fit choice says.
                        var cData = GraphManager.GetCaseData(product);
                        if (cData.IsNormalizedCurveCase == true)
                        {
                            autofitOptions.fitAllData = (cData.IsNormalizedCurveCase == true);
                        }

                        // The active graph's reference-line indicator source picks the axis style:
                        // delta days or material balance time. Any other source leaves the default
                        // style. Only the BDF, half-slope and quarter-slope branches use this
                        // value, to find their reference line.
                        if (GraphManager.ActiveGraph != null)
                        {
                            switch (GraphManager.ActiveGraph.ReferenceLineCheckState.IndicatorSource)
                            {
                                case (int)ReferenceLineViewModel.IndicatorSourceEnum.DeltaDays:
                                    {
                                        rtxAxisStyle = RTXAxisStyleEnum.DaysOfs;
                                        break;
                                    }
                                case (int)ReferenceLineViewModel.IndicatorSourceEnum.MBT:
                                    {
                                        rtxAxisStyle = RTXAxisStyleEnum.MatBalTime;
                                        break;
                                    }
                            }
                        }
                    }

                    // variables for SEDM
                    if (useLinTime || useSEDM)
                    {
                        List<PRIVARA.PHD.EcoEngine.MonthValue> convertedHistory = new List<MonthValue>();
                        // Culled or multi-point fits go to AutofitCullData with histData.
                        // Otherwise the product-based engine fitter runs, and the list converted
                        // here is what the linear-time fitter receives.
                        if (useCulled || useMultiPnt)
                        {
                            foreach (MonHistStruct m in histData)
                            {
                                MonthValue mv = new MonthValue() { date = m.prodDate, rate = m.value, };
                                convertedHistory.Add(mv);
                            }
                        }

                        if (useLinTime)
                        {
                            if (!(useCulled || useMultiPnt ? CaseEco.Instance.AutofitCullData(histData, newTypeCurve, autofitOptions, out situation) : CaseEco.Instance.AutofitLinTime(product.ProductId, convertedHistory, out situation)))
                            {
                                // On failure, a time-based product gets a default segment that
                                // starts at the last history point. Any other basis returns an
                                // empty string, and nothing is saved.
                                var eopValue = histData?.Any() == true ? (MonHistStruct?)histData.Last() : null;

                                defaultSegError = string.Empty;
                                if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                                {
                                    defaultSegError = CreateDefaultSeg(currentGraph, product, eopValue, newTypeCurve, ref isDefaultSeg, ref content);
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                        }
                        else if (useSEDM)
                        {
                            // A successful SEDM fit still has its end rate checked against the
                            // start rate below. A failed fit follows the same fallback as linear
                            // time.
                            if ((useCulled || useMultiPnt ? CaseEco.Instance.AutofitCullData(histData, newTypeCurve, autofitOptions, out situation) : CaseEco.Instance.AutofitSEDM(product.ProductId, 0, true, autofitOptions, out situation, out var sedmAutofilHistory)))
                            {
                                // Example: Qi 1000 and Qf 1000 give Qf 999. GetSEDMTau then solves
                                // a new tau from the rates, the start date and the end date, which
                                // is the start plus segLength seconds.
                                if (situation.Qf > situation.Qi * 0.999)
                                {
                                    // Seems to happen when you have a constant value before eop that goes under Minimum minEUR Hist points
                                    // Wels need this as the decline is required for situation rates and other parts of the code
                                    situation.Qf = situation.Qi * 0.999;
                                    var decline = situation.Decline;
                                    // If tau cannot be solved, a time-based product falls back to
                                    // a default segment. The decline is still written into
                                    // situation, but isDefaultSeg keeps it from being used.
                                    if (!ParametricFunctions.GetSEDMTau(situation.Qi, situation.Qf, situation.startDate, situation.startDate.AddSeconds(situation.segLength), situation.bFactor, ref decline))
                                    {
                                        var eopValue = histData?.Any() == true ? (MonHistStruct?)histData.Last() : null;

                                        if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                                        {
                                            defaultSegError = CreateDefaultSeg(currentGraph, product, eopValue, newTypeCurve, ref isDefaultSeg, ref content);
                                        }
                                    }

                                    situation.Decline = decline;

                                }
                            }
                            else
                            {
                                var eopValue = histData?.Any() == true ? (MonHistStruct?)histData.Last() : null;

                                if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                                {
                                    defaultSegError = CreateDefaultSeg(currentGraph, product, eopValue, newTypeCurve, ref isDefaultSeg, ref content);
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Arps path. Culled and multi-point fits use histData as built. The BDF,
                        // half-slope and quarter-slope modes first cut histData down to the window
                        // their reference line defines. Otherwise the engine fits the whole case,
                        // with forceExp passed through.
                        if (useCulled || useMultiPnt)
                        {
                            if (!CaseEco.Instance.AutofitCullData(histData, newTypeCurve, autofitOptions, out situation))
                            {
                                return "Eco Engine Autofit error";
                            }
                        }
                        else if (useBDF)
                        {
                            // The reference line must have exactly two x values; a missing graph
                            // yields null, which leads to the no-reference-line error.
                            var bdf = currentGraph == null ? null : GraphManager.GetReferenceLine(rtxAxisStyle, ReferenceLineType.Unit);

                            if (bdf != null && bdf.XValues != null && bdf.XValues.Count == 2)
                            {
                                if (!GraphUtil.DateIsValid(GraphManager.BdfStartDate))
                                {
                                    return "Invalid BDFStartDate";
                                }

                                // The BDF start date keeps its month and year with the day set to
                                // 15 before the index search.
                                DateTime bdfDate = new DateTime(GraphManager.BdfStartDate.Year, GraphManager.BdfStartDate.Month, 15);
                                // When GetBDFHistList returns false (fewer than two history
                                // points), no fit is run and an error text is returned.
                                if (GetBDFHistList(bdfDate, ref histData))
                                {
                                    // histData may be empty here, because GetBDFHistList clears it
                                    // and still returns true when the start index is at or past
                                    // the last point.
                                    if (!CaseEco.Instance.AutofitCullData(histData, newTypeCurve, autofitOptions, out situation))
                                    {
                                        return "Eco Engine Autofit error";
                                    }
                                }
                                else
                                {
                                    return "Auto fit failed - not enough data.";
                                }
                            }
                            else
                            {
                                return "Auto fit failed - no reference line.";
                            }
                        }
                        else if (useL)
                        {
                            // Half-slope mode works like BDF mode, except that the window lies
                            // between the two stored half-slope dates and an empty window produces
                            // a default segment instead of an error.
                            var halfslope = currentGraph == null ? null : GraphManager.GetReferenceLine(rtxAxisStyle, ReferenceLineType.Half);

                            if (halfslope != null && halfslope.XValues != null && halfslope.XValues.Count == 2)
                            {
                                // An empty date list, or any date still at its default value,
                                // means the user has not placed both ends of the line.
                                if (GraphManager.HalfDates.Count == 0 || GraphManager.HalfDates.Any(d => d == CurrentUser.DefaultDate))
                                {
                                    return "Invalid HalfSlopeDates";
                                }
                                else if (GetSubHistList(GraphManager.HalfDates, ref histData))
                                {
                                    // An empty window gives a default time segment rather than a
                                    // fit of zero points.
                                    if (histData.Count < 1)
                                    {
                                        defaultSegError = CreateDefaultSeg(currentGraph, product, null, newTypeCurve, ref isDefaultSeg, ref content);
                                        if (!String.IsNullOrEmpty(defaultSegError))
                                        {
                                            return defaultSegError;
                                        }
                                    }
                                    else
                                    {
                                        if (!CaseEco.Instance.AutofitCullData(histData, newTypeCurve, autofitOptions, out situation))
                                        {
                                            return "Eco Engine Autofit error";
                                        }
                                    }
                                }
                                else
                                {
                                    return "Auto fit failed - not enough data.";
                                }
                            }
                            else
                            {
                                return "Auto fit failed - no reference line.";
                            }
                        }
                        else if (useB)
                        {
                            // Quarter-slope mode is identical to half-slope mode, using the
                            // quarter-slope reference line and its dates.
                            var qtrSlope = currentGraph == null ? null : GraphManager.GetReferenceLine(rtxAxisStyle, ReferenceLineType.Quarter);

                            if (qtrSlope != null && qtrSlope.XValues != null && qtrSlope.XValues.Count == 2)
                            {
                                if (GraphManager.QuarterDates.Count == 0 || GraphManager.QuarterDates.Any(d => d == CurrentUser.DefaultDate))
                                {
                                    return "Invalid QuarterSlopeDates";
                                }
                                else if (GetSubHistList(GraphManager.QuarterDates, ref histData))
                                {
                                    if (histData.Count < 1)
                                    {
                                        defaultSegError = CreateDefaultSeg(currentGraph, product, null, newTypeCurve, ref isDefaultSeg, ref content);
                                        if (!String.IsNullOrEmpty(defaultSegError))
                                        {
                                            return defaultSegError;
                                        }
                                    }
                                    else
                                    {
                                        if (!CaseEco.Instance.AutofitCullData(histData, newTypeCurve, autofitOptions, out situation))
                                        {
                                            return "Eco Engine Autofit error";
                                        }
                                    }
                                }
                                else
                                {
                                    return "Auto fit failed - not enough data.";
                                }
                            }
                            else
                            {
                                return "Auto fit failed - no reference line.";
                            }
                        }
                        else if (!CaseEco.Instance.AutofitCurrentCase(product.ProductId, 0, true, forceExp, autofitOptions, out situation, out var eocAutofitHistory))
                        {
                            var eopValue = histData?.Any() == true ? (MonHistStruct?)histData.Last() : null;
                            var sopValue = histData?.Any() == true ? (MonHistStruct?)histData.First() : null;

                            defaultSegError = string.Empty;
                            if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                            {
                                defaultSegError = CreateDefaultCumSeg(currentGraph, product, sopValue, eopValue, true, Projection_TypesEnum.Proj_LogCum, ref isDefaultSeg, ref content);
                            }
                            else if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                            {
                                defaultSegError = CreateDefaultSeg(currentGraph, product, eopValue, newTypeCurve, ref isDefaultSeg, ref content);
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }

                        if (!String.IsNullOrEmpty(defaultSegError))
                        {
                            return defaultSegError;
                        }
                    }

                    // Catches error text left by the linear-time and SEDM branches, which assign
                    // defaultSegError without returning.
                    if (!String.IsNullOrEmpty(defaultSegError))
                    {
                        return defaultSegError;
                    }

                    // if it is not a default fit, which we need to know the time to use...
                    if (!isDefaultSeg)
                    {
                        // Copies the engine fit. The end date is the start plus segLength seconds;
                        // for example, 31,557,600 seconds is 365.25 days past the start.
                        content.bFactor = situation.bFactor;
                        content.decline = situation.Decline;
                        content.declMin = situation.dMin;
                        content.q_Beg = situation.Qi;
                        content.q_End = situation.Qf;                        
                        content.segmentDate = situation.startDate;
                        content.segmentEnd = situation.startDate.AddSeconds(situation.segLength);
                    }

                    // With major-phase EUR locked, the segment is cut at the major product's last
                    // projection date. The end rate there comes from GetArpsQt, and nothing
                    // changes if that call fails.
                    if (product.LockMajEUR)
                    {
                        var majorPhaseProduct = GraphManager.GetMajorPhaseProduct(product);
                        if (majorPhaseProduct != null && GraphUtil.DateIsValid(majorPhaseProduct.MaxProjectionDate))
                        {
                            double testQt = -1;
                            if (ParametricFunctions.GetArpsQt(majorPhaseProduct.MaxProjectionDate, content.segmentDate, content.q_Beg, content.decline, content.bFactor, content.declMin, ref testQt))
                            {
                                content.segmentEnd = majorPhaseProduct.MaxProjectionDate;
                                content.q_End = testQt;
                            }
                        }

                    }

                    if (errorStr != string.Empty)
                    {
                        return errorStr;
                    }
                }
            }

            // Default and fitted paths meet here. The product ends up with this one segment, and
            // the call after it restores the cursor and turns cull or multi-point mode off when
            // required.
            UpdateProductAndGraphs(currentGraph, product, newTypeCurve, ref content);
            return ClearCullMultiPoints(currentGraph);
        }

        /// <summary>
        /// Builds a flat or nearly flat default for a ratio product. Values are chosen only for a
        /// scalar product with no segments. For any other product the content stays zero with
        /// default dates, and that zero segment still replaces the product's segments.
        /// </summary>
        public static string CreateRatioDefaultSeg(this ForecastProductViewModel product, GraphViewModel currentGraph, Projection_TypesEnum segmentType)
        {
            NewSegment content = new NewSegment();

            if (product.ProductType == Product_TypesEnum.Scalar && product.Segments.Count == 0)
            {
                if (segmentType == Projection_TypesEnum.Proj_SEDM)
                {
                    // SEDM needs a small nonzero decline of 0.01. Other types get 0, which makes a
                    // constant-rate segment.
                    content.decline = 0.01;
                }
                else
                {
                    content.decline = 0;
                }

                if (GraphUtil.DateIsValid(product.MaxHistoryDate))
                {
                    content.segmentDate = product.MaxHistoryDate;
                    double yVal;

                    // Reads the historical value 1 ms before MaxHistoryDate so that the last
                    // history month is used. A failed read returns the engine's LastError before
                    // anything is saved.
                    if (!CaseEco.Instance.GetProductValue(
                            product.CaseId,
                            product.ScenarioId,
                            0,
                            product.ProductId,
                            0,
                            0,
                            product.MaxHistoryDate.AddMilliseconds(-1.0),
                            CurrentUser.DefaultDate,
                            Precedence.History,
                            out yVal))
                    {
                        return CaseEco.Instance.LastError;
                    }

                    // A zero last value becomes 1.0, so the segment starts from a positive rate.
                    if (Utils.NumberEqualsZero(yVal))
                    {
                        yVal = 1.0;
                    }

                    content.q_Beg = yVal;
                    content.q_End = content.q_Beg;
                }
                else
                {
                    // Without a valid history date the segment starts at the case start. The rate
                    // is ten times the product's MinY, for example MinY 0.5 gives 5, or 100 when
                    // MinY is zero or no graph is given.
                    content.segmentDate = GraphManager.CurrentCaseData.StartDate;

                    if (currentGraph != null && product != null)
                    {
                        if (!Utils.NumberEqualsZero(product.MinY))
                        {
                            content.q_Beg = product.MinY * 10;
                        }
                        else
                        {
                            content.q_Beg = 100;
                        }
                    }
                    else
                    {
                        content.q_Beg = 100;
                    }

                    content.q_End = content.q_Beg;
                }

                // Choosing the end date: with no major-phase product, three years and locked; when
                // the major product has segments and a valid projection end later than this start,
                // that end and locked; otherwise three years and unlocked.
                var majorPhaseProduct = GraphManager.GetMajorPhaseProduct(product);

                if (majorPhaseProduct == null)
                {
                    content.segmentEnd = content.segmentDate.AddYears(3);
                    product.LockMajEUR = true;
                }
                else if (majorPhaseProduct.HasSegments && GraphUtil.DateIsValid(majorPhaseProduct.MaxProjectionDate) && content.segmentDate < majorPhaseProduct.MaxProjectionDate)
                {
                    content.segmentEnd = majorPhaseProduct.MaxProjectionDate;
                    product.LockMajEUR = true;
                }
                else
                {
                    content.segmentEnd = content.segmentDate.AddYears(3);
                    product.LockMajEUR = false;
                }
            }
            // Rates are divided by the ratio's y conversion factor before saving; for example, 5
            // with a factor of 1000 is stored as 0.005.
            content.q_Beg /= GraphManager.GetRatioYConvFactor(product);
            content.q_End /= GraphManager.GetRatioYConvFactor(product);
            UpdateProductAndGraphs(currentGraph, product, segmentType, ref content);

            return string.Empty;
        }

        private static void UpdateProductAndGraphs(GraphViewModel currentGraph, ForecastProductViewModel product, Projection_TypesEnum segmentType, ref NewSegment newSegment)
        {
            // Fills the segment info, then clears every existing segment before adding the new
            // one, so the product ends up with exactly one segment.
            GraphSegmentInfoStruc si;
            FillSegInfoStruc(product, ref newSegment, segmentType, out si);
            product.Segments.Clear();

            SegmentViewModel svm = new SegmentViewModel(si, product, true);

            // set the X-Axis Projection	
            if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
            {
                // Time-based segments get dates and cum-based segments get cums; for any other
                // basis neither call runs.
                svm.SetSegmentDates(svm.SegmentDate, svm.SegmentEnd);
            }
            else if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
                svm.SetSegmentCums(svm.BegCum, svm.EndCum);
            }

            // SegId != 0 will set start calendar date, while
            // SegId == 0 will calc new seg.start date
            svm.ForecastProduct.SetProjectionStartDate(svm.SegmentDate, Link_DatesEnum.Link_Hard);

            // add new segment to product
            product.Segments.Add(svm);

            // Forces the product to save itself
            product.SaveForecastData(true);

            // this will save the straight product that is not
            // held on any graph below
            if (currentGraph != null)
            {
                // With a graph, only that graph is synchronised and the cached segment values are
                // cleared. Without one, every open graph is synchronised with the product's new
                // segment list.
                GraphManager.SynchGraphsWithSegmentListChanges(currentGraph, product, false);
                CacheSegmentValues.ClearCachedSegmentValues(null);
            }
            else
            {
                foreach (GraphViewModel gVm in GraphManager.Graphs)
                {
                    GraphManager.SynchGraphsWithSegmentListChanges(gVm, product, false);
                }
            }

            if (currentGraph != null)
            {
                // Leaves cull or multi-point mode, then selects the new last segment and redraws
                // it on the current graph.
                currentGraph.CullOrMultiPointModeOff();

                SegmentViewModel lastSegment = product.Segments.LastOrDefault();

                if (lastSegment != null)
                {
                    GraphManager.SelectSegment(lastSegment);
                    currentGraph.MoveProjections.UpdateGraphAfterSegmentChange(lastSegment, true);
                }
                _needCullOff = false;
            }
            else if (currentGraph != null && GraphManager.ActiveGraph != null)
            {
                SegmentViewModel lastSegment = product.Segments.LastOrDefault();

                if (lastSegment != null)
                {
                    GraphManager.SelectSegment(lastSegment);
                    currentGraph.MoveProjections.UpdateGraphAfterSegmentChange(lastSegment, true, false);
                }
            }
            else
            {
                // Without a graph, the new segment is selected and every open graph that has a
                // matching segment is redrawn.
                SegmentViewModel lastSegment = product.Segments.LastOrDefault();

                if (lastSegment != null)
                {
                    GraphManager.SelectSegment(lastSegment);

                    foreach (GraphViewModel graph in GraphManager.Graphs)
                    {
                        SegmentViewModel segment = graph.HasMatchingSegment(lastSegment);

                        if (segment != null)
                        {
                            graph.MoveProjections.UpdateGraphAfterSegmentChange(segment, true, true, false);
                        }
                    }
                }



                if (currentGraph != null)
                {
                    GraphUtil.EcoUpdate_Projections(currentGraph, product);
                }
            }

            // This happens if we have a GraphManager.reset() before this function is called.
            GraphManager.IsDirty = true;
        }

        /// <summary>
        /// Builds a placeholder time segment when there is nothing to fit or the fit failed. If the
        /// product has a segment (the graph's selected segment takes precedence over the last one)
        /// and the curve is not linear time, its start date is reused with a temporary Qi.
        /// Otherwise the last history point, or graph-based fallbacks, give the start. It sets
        /// isDefaultSeg on success and returns error text or an empty string.
        /// </summary>
        private static string CreateDefaultSeg(
            GraphViewModel currentGraph,
            ForecastProductViewModel product,
            MonHistStruct? eopValue,
            Projection_TypesEnum newTypeCurve,
            ref bool isDefaultSeg,
            ref NewSegment newSegment)
        {
            SegmentViewModel se = product.Segments.Any() ? product.Segments.Last() : null;

            // if we're reshowing the last point...which it looks like we aren't ... we obviously can't pick it as the default segment
            // we should use currentGraph.SelectedSegment instead of
            // the last point in product.Segments if it is available
            if (currentGraph != null && currentGraph.SelectedSegment != null)
            {
                se = currentGraph.SelectedSegment;
            }

            // solveFor starts at 48, and the branch below may replace it.
            newSegment.solveFor = 48;

            // if there is a last segment...
            // (this can still happen even if there aren't any points on a graph because the user picked/deleted all the points from a (1, second, or last) segment),
            // and we aren't  choosing(the user hasn't selected) an Exponential segment, use the values from last segment
            if (se != null && newTypeCurve != Projection_TypesEnum.Proj_LinTim)
            {
                double qi = SegmentUtils.GetTempQi(product);
                DateTime segDate = GraphManager.CurrentCaseData.StartDate;

                if (newTypeCurve == Projection_TypesEnum.Proj_LinTim)
                {
                    newSegment.solveFor = 24;
                }
                else
                {
                    // A default that follows an earlier segment takes over that segment's
                    // solve-for code.
                    newSegment.solveFor = se.SolveFor;
                }

                // Only without a graph does a zero temporary Qi become 5000; with a graph, a zero
                // Qi fails the positive-rate test below and ends in the not-enough-data error.
                if (currentGraph == null && Utils.NumberEqualsZero(qi))
                {
                    qi = 5000;
                }

                if (GraphUtil.DateIsValid(se.SegmentDate))
                {
                    segDate = se.SegmentDate;
                }

                // The default is an exponential decline (b 0) from the nominal equivalent of a 10
                // tangent-effective decline. GetDefaultSegmentEndDate then sets the end rate and
                // the end date, and replaces these values for SEDM.
                if (GraphUtil.DateIsValid(segDate) && qi > 0)
                {
                    newSegment.decline = GraphUtil.ConvertTanEffectiveToNominalDecline(10.0);
                    newSegment.bFactor = 0;
                    newSegment.q_Beg = qi;
                    newSegment.segmentDate = segDate;

                    if (newSegment.q_Beg <= 0)
                    {
                        newSegment.q_Beg = 5000;
                    }

                    string eodErrorStr = GetDefaultSegmentEndDate(ref newSegment, newTypeCurve);
                    if (!string.IsNullOrEmpty(eodErrorStr))
                    {
                        return eodErrorStr;
                    }

                    isDefaultSeg = true;
                }
                else
                {
                    // Failure here resets the graph state through ClearCullMultiPoints and returns
                    // the error text, and isDefaultSeg stays false.
                    _errorStr = "Auto fit failed - not enough data.";
                    ClearCullMultiPoints(currentGraph);
                    return _errorStr;
                }
            }
            else
            {
                // No reference segment, or a linear-time curve: linear time gets solve-for 24 and
                // a flat decline of 0.
                if (newTypeCurve == Projection_TypesEnum.Proj_LinTim)
                {
                    newSegment.solveFor = 24;
                    newSegment.decline = 0;
                }
                else
                {
                    newSegment.decline = GraphUtil.ConvertTanEffectiveToNominalDecline(10.0);
                }

                // The starting rate falls back in order: the last history value if positive; with
                // a graph, the temporary Qi on a log y axis; on a linear axis, MinY times MaxY
                // halved, so MinY 10 and MaxY 1000 give 5000.
                newSegment.q_Beg = 5000;
                GraphProductViewModel gp = product as GraphProductViewModel;

                if (currentGraph == null || gp == null)
                {
                    if (eopValue.HasValue && eopValue.Value.value > 0)
                    {
                        newSegment.q_Beg = eopValue.Value.value;
                    }
                }
                else if (currentGraph != null)
                {
                    if (eopValue.HasValue && eopValue.Value.value > 0)
                    {
                        newSegment.q_Beg = eopValue.Value.value;
                    }
                    else if (currentGraph.IsYAxisLog())
                    {
                        newSegment.q_Beg = SegmentUtils.GetTempQi(product);
                    }
                    else
                    {
                        newSegment.q_Beg = (gp.MinY * gp.MaxY) / 2;
                    }
                }

                // The start date is the last history date if valid, otherwise the case start date,
                // otherwise the case report date.
                if (eopValue.HasValue && GraphUtil.DateIsValid(eopValue.Value.prodDate))
                {
                    newSegment.segmentDate = eopValue.Value.prodDate;
                }
                else if (currentGraph == null || currentGraph.CaseData == null || GraphUtil.DateIsValid(currentGraph.CaseData.StartDate))
                {
                    newSegment.segmentDate = currentGraph.CaseData.StartDate;
                }
                else if (currentGraph != null)
                {
                    newSegment.segmentDate = currentGraph.CaseData.ReportDate;
                }

                if (newSegment.q_Beg <= 0)
                {
                    newSegment.q_Beg = 5000;
                }

                // Linear time gets a flat segment running ten calendar years from its start date.
                if (newTypeCurve == Projection_TypesEnum.Proj_LinTim)
                {
                    newSegment.q_End = newSegment.q_Beg;
                    newSegment.segmentEnd = newSegment.segmentDate.AddYears(10);
                }
                else
                {
                    string eodErrorStr = GetDefaultSegmentEndDate(ref newSegment, newTypeCurve);
                    if (!string.IsNullOrEmpty(eodErrorStr))
                    {
                        return eodErrorStr;
                    }
                }

                isDefaultSeg = true;
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the end rate to one hundredth of the start rate (5000 becomes 50) and asks the
        /// curve's own formula how many years that drop takes. A failed call or a result of zero or
        /// less returns an error containing the years value. Otherwise the end is that many years,
        /// times GlobalConst.DAYS_PER_YEAR days, after the start.
        /// </summary>
        private static string GetDefaultSegmentEndDate(ref NewSegment newSegment, Projection_TypesEnum newTypeCurve)
        {
            newSegment.q_End = newSegment.q_Beg / 100;
            newSegment.bFactor = 0;
            double years = 10;
            if (newTypeCurve == Projection_TypesEnum.Proj_SEDM)
            {
                // SEDM replaces whatever the caller set with b 1 and decline 19.5 before solving
                // for years.
                newSegment.bFactor = 1;
                newSegment.decline = 19.5;
                if (!ParametricFunctions.GetSEDMYears(newSegment.q_Beg, newSegment.q_End,
                                                newSegment.segmentDate, newSegment.decline, newSegment.bFactor, ref years )
                                                    || years <= 0)
                    return "Error calculating GetSEDMYears. Calculated years: " + years.ToString();
            }
            else if(newTypeCurve == Projection_TypesEnum.Proj_LinTim)
            {
                if(!ParametricFunctions.GetLinTimYears(newSegment.q_Beg, newSegment.q_End, newSegment.decline, ref years)
                                                    || years <= 0)
                    return "Error calculating GetLinTimYears. Calculated years: " + years.ToString();
            }
            else if (newTypeCurve == Projection_TypesEnum.Proj_ARPS)
            {
                if (!ParametricFunctions.GetArpsYears(newSegment.q_Beg, newSegment.q_End, newSegment.bFactor,
                                                    newSegment.decline, newSegment.declMin, ref years)
                                                        || years <= 0)
                    return "Error calculating GetArpsYears. Calculated years: " + years.ToString();
            }
            else
            {
                return newTypeCurve.ToString() + " is not a valid curve type for CreateDefaultSeg.";
            }

            newSegment.segmentEnd = newSegment.segmentDate.AddDays(years * GlobalConst.DAYS_PER_YEAR);

            return string.Empty;
        }

        /// <summary>
        /// Builds a placeholder cum-based segment. A reference segment gives an exponential default
        /// from its start date. Without one (always the case when fromFailedAutoFit is true), the
        /// segment is flat at the last history rate, with cums taken from the history window or the
        /// graph's start limits. newTypeCurve is not read.
        /// </summary>
        private static string CreateDefaultCumSeg(
                GraphViewModel currentGraph,
                ForecastProductViewModel product,
                MonHistStruct? sopValue,
                MonHistStruct? eopValue,
                bool fromFailedAutoFit,
                Projection_TypesEnum newTypeCurve,
                ref bool isDefaultSeg,
                ref NewSegment s)
        {
            // When fromFailedAutoFit is true the existing segments are ignored, so a failed fit is
            // never seeded from the segment it was meant to replace.
            SegmentViewModel se = product.Segments.Any() ? product.Segments.Last() : null;

            // This sets the default segment for the case where a stage occurs
            // first in a case and caused the default values in an unexpected way
            if (fromFailedAutoFit)
                se = null;
            // if we're reshowing the last point...which it looks like we aren't ... we obviously can't pick it as the default segment
            // we should use currentGraph.SelectedSegment instead of
            // the last point in product.Segments if it is available
            else if (currentGraph != null && currentGraph.SelectedSegment != null)
            {
                se = currentGraph.SelectedSegment;
            }

            // if there is a last segment...
            // (this can still happen even if there aren't any points on a graph because the user picked/deleted all the points from a (1, second, or last) segment),
            // and we aren't  choosing(the user hasn't selected) an Exponential segment, use the values from last segment
            if (se != null)
            {
                double qi = SegmentUtils.GetTempQi(product);
                DateTime segDate = GraphManager.CurrentCaseData.StartDate;

                if (currentGraph == null && Utils.NumberEqualsZero(qi))
                {
                    qi = 5000;
                }

                if (GraphUtil.DateIsValid(se.SegmentDate))
                {
                    segDate = se.SegmentDate;
                }

                if (GraphUtil.DateIsValid(segDate) && qi > 0)
                {
                    s.decline = GraphUtil.ConvertTanEffectiveToNominalDecline(10.0);
                    s.bFactor = 0;
                    s.q_Beg = qi;
                    s.segmentDate = segDate;
                    if (s.q_Beg <= 0)
                    {
                        s.q_Beg = 5000;

                    }
                    // The end rate is 1 when the start rate is at least 1; otherwise it is the
                    // power of ten at or below it. For example, 0.37 gives log10 −0.43, floored to
                    // −1, so 0.1.
                    s.q_End = (s.q_Beg >= 1) ? 1 : Math.Pow(10, Math.Floor(Math.Log10(s.q_Beg)));

                    // The value named years is passed to AddDays, so it counts days. For example,
                    // start 5000, end 1 and decline 0.1 give ln 5000 = 8.517, and 8.517 / 0.1 ×
                    // 365.25 ≈ 31,109 days.
                    double years = Math.Log(s.q_Beg / s.q_End) / s.decline * 365.25;
                    s.segmentEnd = s.segmentDate.AddDays(years);

                    isDefaultSeg = true;
                }
                else
                {
                    _errorStr = "Auto fit failed - not enough data.";
                    return ClearCullMultiPoints(currentGraph);
                }
            }
            else
            {
                // With no reference segment the decline is 0, so the rate stays flat between the
                // default begin and end cums.
                s.decline = 0;
                s.bFactor = 0;
                s.q_Beg = 5000;

                GraphProductViewModel gp = product as GraphProductViewModel;

                if (currentGraph == null || gp == null)
                {
                    if (eopValue.HasValue && eopValue.Value.value > 0)
                    {
                        s.q_Beg = eopValue.Value.value;
                        s.q_End = s.q_Beg;
                    }
                    // Without a graph, the cums come from history: the begin cum at one third of
                    // the way from SOP to EOP, and the end cum 100,000 past the cum at EOP.
                    s.begCum = GetDefaultBegCum(sopValue, eopValue);
                    s.endCum = GetDefaultEndCum(eopValue, s.begCum);
                }
                else if (currentGraph != null)
                {
                    if (eopValue.HasValue && eopValue.Value.value > 0)
                    {
                        s.q_Beg = eopValue.Value.value;
                        s.q_End = s.q_Beg;
                    }
                    else
                    {
                        if (currentGraph.IsYAxisLog())
                        {
                            s.q_Beg = SegmentUtils.GetTempQi(product);
                        }
                        else
                        {
                            s.q_Beg = (gp.MinY * gp.MaxY) / 2;
                        }

                        s.q_End = s.q_Beg;
                    }

                    string errorStr = string.Empty;
                    DateTime tempDate = CurrentUser.DefaultDate;
                    double begCum = 0;
                    // With a graph, the begin cum is the graph's projection start limit. The date
                    // and error text from GetStartLimits are not used.
                    GraphManager.GetStartLimits(product, product.ProjectionBasis, ref tempDate, ref begCum, ref errorStr);
                    s.begCum = begCum;
                    s.endCum = GetDefaultEndCum(eopValue, s.begCum);
                }

                // A non-positive start rate, for example from a linear axis whose MinY is 0, is
                // replaced by a flat 5000.
                if (s.q_Beg <= 0)
                {
                    s.q_Beg = 5000;
                    s.q_End = s.q_Beg;
                }
                isDefaultSeg = true;
            }

            return string.Empty;
        }

        /// <summary>
        /// Always adds 100,000 to some base. Example: begCum 500,000 and a cum at EOP of 420,000
        /// give 600,000, because a cum at or below begCum falls back to begCum; a cum of 700,000
        /// would give 800,000. The cum comes from the current case's major-phase product, not from
        /// the product being fitted.
        /// </summary>
        private static double GetDefaultEndCum(MonHistStruct? eopValue, double begCum)
        {
            if (eopValue.HasValue && GraphUtil.DateIsValid(eopValue.Value.prodDate))
            {
                if (!CaseEco.Instance.GetCumVDate(
                        GraphManager.CurrentCaseId,
                        GraphManager.ActiveScenario,
                        0,
                        GraphManager.MajorPhaseProductId,
                        eopValue.Value.prodDate,
                        Precedence.Case,
                        out double cumVal))
                {
                    return begCum + 100000;
                }

                if (cumVal == 0 || cumVal <= begCum)
                {
                    return begCum + 100000;
                }
                return cumVal + 100000;
            }

            return begCum + 100000;
        }

        /// <summary>
        /// Reads the major-phase cum at the date one third of the way from SOP to EOP. For example,
        /// points 300 days apart give a date 100 days after SOP. A missing point, a failed read or
        /// a zero cum gives the fixed default.
        /// </summary>
        private static double GetDefaultBegCum(MonHistStruct? sopValue, MonHistStruct? eopValue)
        {
            if (sopValue.HasValue &&
                GraphUtil.DateIsValid(sopValue.Value.prodDate) &&
                eopValue.HasValue &&
                GraphUtil.DateIsValid(eopValue.Value.prodDate))
            {
                double secondsBetweenPoints = (eopValue.Value.prodDate - sopValue.Value.prodDate).TotalSeconds;
                DateTime thirdOfThePointsDate = sopValue.Value.prodDate.AddSeconds(secondsBetweenPoints / 3);

                if (!CaseEco.Instance.GetCumVDate(
                        GraphManager.CurrentCaseId,
                        GraphManager.ActiveScenario,
                        0,
                        GraphManager.MajorPhaseProductId,
                        thirdOfThePointsDate,
                        Precedence.Case,
                        out double cumVal) || cumVal == 0)
                {
                    return 500000;
                }
                return cumVal;
            }

            return 500000; // 500,000mcf base cum default
        }

        /// <summary>
        /// Keeps the points from the BDF start up to, but not including, the last point. Fewer than
        /// two points returns false, which the caller reports as not enough data.
        /// </summary>
        private static bool GetBDFHistList(DateTime BDFstart, ref List<MonHistStruct> histData)
        {
            int lastIndex = histData.Count - 1;
            if (lastIndex <= 0)
            {
                return false;
            }

            // histData must be sorted by date for GetMatchingIndex, which maps a date outside the
            // list to its first or last index.
            int startIndex = GetMatchingIndex(BDFstart, histData, 0, lastIndex);

            if (startIndex < 0 || startIndex >= lastIndex)
            {
                histData.Clear();
                return true;
            }

            // GetRange takes a count, so the last point is left out. For example, 10 points (last
            // index 9) with a start index of 4 keep indices 4 through 8.
            histData = histData.GetRange(startIndex, lastIndex - startIndex);
            return true;
        }

        /// <summary>
        /// Cuts histData to a window bounded by the first two dates in the list, each set to the
        /// 15th of its month. An empty list returns false; a window that cannot be found is
        /// cleared, and the method still returns true.
        /// </summary>
        private static bool GetSubHistList(List<DateTime> dates, ref List<MonHistStruct> histData)
        {
            if (histData.Count == 0)
            {
                return false;
            }

            // HalfSlopeDates are dates selected by the user. HalfSlopeDates are to have the start and end 
            // Dates rounded to the nearest 15th of a month. HalfSlopeDates params ensures that the first 
            // date is the one with the latest rounded date.
            DateTime end = new DateTime(dates[0].Year, dates[0].Month, 15);
            // The second date is searched only from the first date's index onward, so its result
            // can never lie before that index.
            DateTime start = new DateTime(dates[1].Year, dates[1].Month, 15);

            // find the index of the date 'start'.
            int startIndex = GetMatchingIndex(end, histData, 0, histData.Count - 1);

            // if we cant get an index, clear and return.
            if (startIndex < 0)
            {
                histData.Clear();
                return true;
            }

            // find the index of the date 'end'.
            int endIndex = GetMatchingIndex(start, histData, startIndex, histData.Count - 1);

            // if we don't have an index for date or its not between start and end, 
            // clear and return.
            if (endIndex < 0 || startIndex >= endIndex)
            {
                histData.Clear();
                return true;
            }

            // endIndex is excluded; indices 3 and 7 keep elements 3 to 6.
            histData = histData.GetRange(startIndex, endIndex - startIndex);
            return true;
        }

        // This imitates the index of search using binary search.
        private static int GetMatchingIndex(DateTime date, List<MonHistStruct> histData, int min, int max)
        {
            // histData must be sorted by date and not empty. Dates outside the list's range map to
            // index 0 or the last index, without regard to min and max.
            if (date < histData[0].prodDate)
                return 0;
            if (date > histData[histData.Count - 1].prodDate)
                return histData.Count - 1;

            if (min >= max)
            {
                return min;
            }

            // when histData has an odd count, and min and max are the last two values, min is incremented
            // so it doesnt get stuck on max which is lesser than min
            else if (max - min == 1)
            {
                // With two candidates left, an exact match on the lower one returns it. Any other
                // date returns the upper one, so a date falling between two months maps to the
                // later month.
                if (histData[min].prodDate == date)
                {
                    return min;
                }
                else
                {
                    return max;
                }
            }

            // Each step halves the range but keeps mid in the half it recurses into. For example,
            // months at indices 0 to 4 and a date between 1 and 2 narrow to the pair 1 and 2, and
            // the method returns 2.
            int mid = (min + max) / 2;

            if (mid <= 0)
                return mid;

            if (date > histData[mid].prodDate)
            {
                return GetMatchingIndex(date, histData, mid, max);
            }
            else if (date < histData[mid].prodDate)
            {
                return GetMatchingIndex(date, histData, min, mid);
            }

            return mid;
        }

        /// <summary>
        /// Fills a segment info structure from the product and the new segment values.
        /// This structure is used to create the new segment in UpdateProductAndGraphs.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="newSegment"></param>
        /// <param name="newTypeCurve"></param>
        /// <param name="si"></param>
        private static void FillSegInfoStruc(ForecastProductViewModel product, ref NewSegment newSegment, Projection_TypesEnum newTypeCurve, out GraphSegmentInfoStruc si)
        {
            // Clear comes first so that every field not set below has a known value.
            si = new GraphSegmentInfoStruc();
            si.Clear();
            si.CaseProjectionQualifierId = product.CaseProjectionQualifierId;
            si.CorpProductId = product.ProductId;
            si.CorpQualifierId = product.QualifierId;
            // The cum-x product is always the case's major phase, whatever product is passed in.
            si.CumXProductId = GraphManager.GetCaseData(product).MajorPhaseId;
            if (product.HasSegments)
            {
                // Keeps the model projection id of the first existing segment, because
                // UpdateProductAndGraphs removes that segment right after this call.
                si.ModelProjectionId = product.Segments.First().Segment.ModelProjectionId;
            }
            // Cum-based segments are located by cum rather than by date, so their dates are left
            // at the default.
            if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
                si.SegmentDate = CurrentUser.DefaultDate;
                si.SegmentEnd = CurrentUser.DefaultDate;
            }
            else
            {
                si.SegmentDate = newSegment.segmentDate;
                si.SegmentEnd = newSegment.segmentEnd;
            }
            si.linkDate = new CorpLinkDateStruc()
            {
                CaseCaseId = product.CaseId,
                LinkDate = product.ProjectionStartDate.LinkDate,
                LinkType = product.ProjectionStartDate.LinkType,
                ProductId = product.ProductId,
                Status = RecordStatus.Clean
            };
            si.Q_Beg = newSegment.q_Beg;
            si.Q_End = newSegment.q_End;
            // Time-based fits leave both cums at zero, so the length passed to
            // ValidateCumSegmentLength starts at zero.
            si.segmentCum = newSegment.endCum - newSegment.begCum;

            si.segmentCum = GraphUtil.ValidateCumSegmentLength(si.segmentCum);

            si.BegCum = newSegment.begCum;
            si.EndCum = newSegment.endCum;
            si.Decline = newSegment.decline;
            si.DeclMin = newSegment.declMin;
            si.BFactor = newSegment.bFactor;
            si.Status = RecordStatus.Clean;
            si.DMinDate = CurrentUser.DefaultDate;
            si.SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>();
            si.ProjSchedListisDirty = false;
            si.UserGridList = false;
            si.SegAi = 0;
            si.SegDMinAi = 0;
            si.SegDMinQi = 0;
            si.SegNdx = 0;
            si.TypeCurve = newTypeCurve;
            // A non-positive solveFor on a product that is not a GraphProductViewModel leaves
            // SolveFor at the value Clear gave it.
            if (newSegment.solveFor <= 0)
            {
                if (product is GraphProductViewModel)
                {
                    GraphProductViewModel gp = (GraphProductViewModel)product;
                    si.SolveFor = GraphUtil.GetDefaultSolveFor(si.TypeCurve, product.ProductType, gp.StreamId, gp.StreamCategoryId);
                }
            }
            else
            {
                si.SolveFor = newSegment.solveFor;
            }
        }

        #endregion

        #region CheckCount
        /// <summary>
        /// Various error checking
        /// </summary>
        /// <param name="currentGraph"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        private static string CheckForErrors(GraphViewModel currentGraph, ForecastProductViewModel product)
        {
            // Each failure stores an internal text in _errorStr and returns a separate user
            // message. The product null check must come first, because every later check
            // dereferences the product.
            if (product == null)
            {
                _errorStr = "Auto fit failed - product is not on a graph.";
                return "The product is not on the graph.";
            }

            if (product.IsNonBaseProduct)
            {
                _errorStr = "Auto fit failed - reference product.";
                return "The stream must be a non Gross type stream.";
            }

            if (product.CaseId <= 0)
            {
                _errorStr = "Auto fit failed - invalid case id.";
                return "There is an error with the Case ID.";
            }

            if (product.ProductDataType == GraphProdTypeEnum.Test)
            {
                _errorStr = "Auto fit failed - no zone specified for test product.";
                return "The product must not be a test product.";
            }

            // A missing SOP or EOP outside multi-point mode records text but does not stop the
            // fit.
            if (!_useMultiPnt)
            {
                if (!GraphUtil.DateIsValid(product.Eop) || !GraphUtil.DateIsValid(product.Sop))
                {
                    _errorStr = "Auto fit failed - multipoint fit and no eop/sop.";
                }
            }

            // A culled fit needs at least GraphConst.MinCullDataPnts polygon points, and it needs
            // a graph.
            if (_useCulled)
            {
                if (currentGraph == null || currentGraph.CullMultiPointData.CullDataList.Count < GraphConst.MinCullDataPnts)
                {
                    _errorStr = "Auto fit failed - no culled data.";
                    return "There is an error with the Culled data.";
                }
            }

            if (_useCulled && _useMultiPnt)
            {
                _errorStr = "Auto fit failed - cull and multipoint both cannot be true.";
                return "Culled and Multipoint parameters cannot both be true.";
            }

            if (!_useCulled && !_useMultiPnt && currentGraph != null)
            {
                // We don't want to do this in batch AutoFit or AutoFitAll because it clears the culled points and causes the AutoFit to fail.
                currentGraph.CullOrMultiPointModeOff(true, true);
            }

            // Cum products are rejected last, after a plain fit has already left cull mode.
            if (product.ProductDataType == GraphProdTypeEnum.Cum)
            {
                _errorStr = "Auto fit failed - no autofit for cum product.";
                return "Autofit does not support Cumulative product types.";
            }

            return string.Empty;
        }

        private static string ClearCullMultiPoints(GraphViewModel currentGraph)
        {
            // Returns null in every case. AutoFit treats a null from GetPointCount as the sign
            // that it failed.
            if (currentGraph != null)
            {
                if (_useCulled || _useMultiPnt)
                {
                    if (_needCullOff)
                        currentGraph.CullOrMultiPointModeOff(true);
                }

                GraphManager.SetWaitCursor(false);
            }
            return null;
        }

        /// <summary>
        /// Converts x axis coordinate system from the graph format to linear format
        /// Finds the end of data and max startDate and converts to days
        /// Find start and end indexes
        /// </summary>
        /// <param name="currentGraph"></param>
        /// <param name="product"></param>
        /// <param name="origDate"></param>
        /// <param name="count"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="firstDate"></param>
        /// <returns></returns>
        private static string GetPointCount(
            GraphViewModel currentGraph,
            ForecastProductViewModel product,
            ForecastProductViewModel cumXProduct,
            DateTime origDate,
            out int count,
            out DateTime startDate,
            out DateTime endDate,
            out DateTime firstDate,
            out List<MonHistStruct> histData
        )
        {
            // Collects the fit points into the shared buffers and histData for the active mode,
            // and returns the count through count. On rate-cum graphs the culled or multi-point
            // marks first get real dates from their cum x values. It returns an empty string
            // normally, or null after a conversion failure.
            firstDate = CurrentUser.DefaultDate;
            count = 0;

            startDate = product.Sop;
            endDate = product.Eop;
            histData = new List<MonHistStruct>();

            // The window is limited to 50 times GlobalConst.DAYS_PER_YEAR days before EOP; earlier
            // history is dropped.
            if ((endDate - startDate).TotalDays >= GlobalConst.DAYS_PER_YEAR * maxFitYears)
            {
                startDate = endDate.AddDays(-GlobalConst.DAYS_PER_YEAR * maxFitYears);
            }

            if (product.HasSegments)
            {
                origDate = product.Segments.First().SegmentDate;
            }
            else
            {
                origDate = CurrentUser.DefaultDate;
            }

            //  Change cumulative boundary points into time boundary points
            if (currentGraph != null)
            {
                // On a rate-cum graph the marks hold cum x values. The major-phase product
                // converts them to dates, and xMax, its cum at the product's EOP, bounds them.
                if (_useCulled || _useMultiPnt)
                {
                    double xMax = 0;
                    ForecastProductViewModel xProduct = null;

                    if (currentGraph.GraphStyle == GraphStyleEnum.rateCum)
                    {
                        xProduct = GraphManager.GetMajorPhaseProduct(product, currentGraph);
                        if (xProduct == null)
                        {
                            _errorStr = "Auto fit failed - no x-axis product information.";
                            return ClearCullMultiPoints(currentGraph);
                        }

                        if (!ProductsUtil.GetCumVDateParametric(xProduct, SpecialDatesEnum.SpecifiedDate, product.Eop, false, ref xMax))
                        {
                            _errorStr = "Auto fit failed, could not calculate max cumx value.";
                            return ClearCullMultiPoints(currentGraph);
                        }
                    }

                    // Multi-point on a rate-cum graph walks backwards so that RemoveAt does not
                    // shift entries not yet visited. xMax is read again at the major product's
                    // MaxFormDate for each entry, replacing the EOP value.
                    if (_useMultiPnt && currentGraph.GraphStyle == GraphStyleEnum.rateCum)
                    {
                        //remove points that are over the max cumulative value
                        for (int ndx = currentGraph.CullMultiPointData.CullDataList.Count - 1; ndx >= 0; ndx--)
                        {
                            CullDataStruct s = currentGraph.CullMultiPointData.CullDataList[ndx];
                            if (!ProductsUtil.GetCumVDateParametric(xProduct, SpecialDatesEnum.SpecifiedDate, xProduct.MaxFormDate, false, ref xMax))
                            {
                                _errorStr = "Auto fit failed, could not calculate max cumx value.";
                                return ClearCullMultiPoints(currentGraph);
                            }

                            if (s.xCoorCum >= xMax)
                            {
                                // Marks at or beyond the maximum cum are dropped. If all of them
                                // go, the build returns zero points and AutoFit shows the
                                // multi-point message.
                                currentGraph.CullMultiPointData.CullDataList.RemoveAt(ndx);
                            }
                            else
                            {
                                DateTime d = CurrentUser.DefaultDate;
                                if (!ProductsUtil.GetDateAtCumParametric(xProduct, s.xCoorCum, false, ref d))
                                {
                                    _errorStr = "Auto fit failed - error converting cum to date.";
                                    return ClearCullMultiPoints(currentGraph);
                                }
                                s.xDate = d;
                                // List indexers return a copy of a struct, so the changed entry
                                // has to be written back to the list.
                                currentGraph.CullMultiPointData.CullDataList[ndx] = s;
                            }
                        }
                    }
                    else
                    {
                        for (int ndx = 0; ndx < currentGraph.CullMultiPointData.CullDataList.Count; ndx++)
                        {
                            CullDataStruct s = currentGraph.CullMultiPointData.CullDataList[ndx];
                            if (currentGraph.GraphStyle == GraphStyleEnum.rateCum)
                            {
                                // Culled vertices past the EOP cum are pulled back to that cum and
                                // the EOP date, so the polygon stays within production.
                                if (_useCulled && s.xCoorCum > xMax)
                                {
                                    s.xCoorCum = xMax;
                                    s.xCoorDate = product.Eop;
                                    s.xDate = product.Eop;
                                }
                                else if (xProduct != null)
                                {
                                    DateTime d = CurrentUser.DefaultDate;
                                    if (!ProductsUtil.GetDateAtCumParametric(xProduct, s.xCoorCum, false, ref d))
                                    {
                                        _errorStr = "Auto fit failed - error converting cum to date.";
                                        return ClearCullMultiPoints(currentGraph);
                                    }

                                    s.xDate = d;
                                }
                            }

                            // Using true date format, IP, Forecast
                            if (currentGraph.GraphStyle == GraphStyleEnum.rateTime || currentGraph.GraphStyle == GraphStyleEnum.rateTime)
                            {
                                s.xDate = s.xCoorDate;
                            }
                            currentGraph.CullMultiPointData.CullDataList[ndx] = s;
                        }
                    }
                }
            }

            // Should have real dates now, use them to find the count of points
            if (_useMultiPnt)
            {
                // Exactly one builder runs. Each clears and refills _xValues and _yValues and
                // returns its point count.
                count = BuildFromMultiPnt(currentGraph, product, ref firstDate, cumXProduct, out histData);
            }
            else if (_useCulled)
            {
                count = BuildFromCulled(currentGraph, product as GraphProductViewModel, startDate, CurrentUser.DefaultDate, ref firstDate, cumXProduct, out histData);
            }
            else
            {
                count = BuildFromHistData(product, startDate, endDate, ref firstDate, cumXProduct, out histData);
            }

            return string.Empty;
        }

        private static void GetDefaultSegment(HistDataCls prodDataCls, ref NewSegment newSegment)
        {
            // No data gives a fresh, all-zero segment. A last value of zero leaves the segment as
            // it was passed in.
            if ((prodDataCls == null) || (prodDataCls.Count == 0))
            {
                newSegment = new NewSegment();
                return;
            }

            if (Math.Abs(prodDataCls[prodDataCls.Count - 1].prodValue) < double.Epsilon)
            {
                return;
            }

            newSegment.decline = GraphUtil.ConvertTanEffectiveToNominalDecline(10.0);
            newSegment.bFactor = 0;
            newSegment.q_Beg = prodDataCls[prodDataCls.Count - 1].prodValue;
            newSegment.segmentDate = prodDataCls[prodDataCls.Count - 1].prodDate;
            // Same end-rate and day-count rule as the cum default: the segment runs from the last
            // point at an exponential decline until the rate reaches 1, or the power of ten at or
            // below a start rate under 1.
            newSegment.q_End = (newSegment.q_Beg >= 1) ? 1 : Math.Pow(10, Math.Floor(Math.Log10(newSegment.q_Beg)));

            double years = Math.Log(newSegment.q_Beg / newSegment.q_End) / newSegment.decline * 365.25;
            newSegment.segmentEnd = newSegment.segmentDate.AddDays(years);
        }

        /// <summary>These dates are forced to the 15th of the month.</summary>
        private static DateTime RoundDateToNearest15(DateTime d)
        {
            // The day is set to 15 within the same month, so the 28th becomes the 15th, not the
            // 15th of the next month.
            return new DateTime(d.Year, d.Month, 15);
        }

        #endregion

        #region Fitting
        /// <summary>
        /// This function finds the number of projected scheduled data points and adds their y and x values in the respective lists.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="sourceSegment"></param>
        /// <returns></returns>
        private static int GetProjSchedDataCount(DateTime startDate, SegmentViewModel sourceSegment)
        {
            // Only time-based manual schedule segments with at least one schedule row give points.
            // A default start date starts at row 0; otherwise it starts at the first row on or
            // after the date.
            int count = 0;
            if (sourceSegment.SegmentType != Projection_TypesEnum.Proj_ProjSched)
            {
                return 0;
            }
            if (sourceSegment.ForecastProduct.ProjectionBasis != ProjectionBasisEnum.TimeBased)
            {
                return 0;
            }

            phdBaseListCl<GraphSchedSegmentInfoStruc> projSchedList = sourceSegment.Segment.SchedSegList;

            if (projSchedList == null || projSchedList.Count <= 0)
            {
                return 0;
            }

            int startNdx;
            if (!GraphUtil.DateIsValid(startDate))
            {
                startNdx = 0;
            }
            else
            {
                startNdx = GraphUtil.ProjSchedFindGTE(ref projSchedList, startDate);
            }

            if (startNdx < 0)
            {
                return 0;
            }

            // The buffers are cleared only after every early return, so a zero-count early exit
            // leaves the previous contents in place.
            _xValues.Clear();
            _yValues.Clear();
            int end = projSchedList.Count;

            for (int i = startNdx; i < end; i++)
            {
                double y = projSchedList[i].ProductValue;
                // x counts days from row 0, not from the start row, and rows with a non-positive
                // value or a date before row 0 are skipped.
                double x = (projSchedList[i].ProdDate - projSchedList[0].ProdDate).TotalDays;
                if (y <= 0 || x < 0)
                {
                    continue;
                }

                _yValues.Add(y);
                _xValues.Add(x);
                count++;
                // Stops once data_Array_Size points have been stored.
                if (count >= data_Array_Size)
                {
                    break;
                }
            }

            return count;
        }

        /// <summary>
        /// This function finds the actual and estimate values for the entire history & the projections on the graph and adds their y and x values 
        /// in the respective lists.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="firstDate"></param>
        /// <param name="cumXProduct"></param>
        /// <param name="histData"></param>
        /// <returns></returns>
        private static int BuildFromHistData(ForecastProductViewModel product, DateTime startDate,
                                     DateTime endDate, ref DateTime firstDate,
                                     ForecastProductViewModel cumXProduct, out List<MonHistStruct> histData)
        {
            // Walks the product's history one month at a time and records a date, a rate and an x
            // value for each month. x is days since the first kept month for time-based products,
            // or the cum-x product's cumulative value for cum-based ones. Months past endDate end
            // the walk.
            histData = new List<MonHistStruct>();
            if (product == null)
            {
                return 0;
            }

            int count = 0;
            _xValues.Clear();
            _yValues.Clear();
            firstDate = CurrentUser.DefaultDate;

            CumXFromDateClass cumXFromDateClass = null;
            double x;
            double y;
            DateTime date;
            HistDataCls prodDataCls = null;
            int startNdx = 0, endNdx = 0;

            // Scheduled history is read from a monthly HistDataCls, starting at the first month on
            // or after startDate.
            if (product.HistoryBasis == History_BasisEnum.Hist_Sched)
            {
                prodDataCls = new HistDataCls(product, GraphProdTypeEnum.MonthlySched, -1, false);
                startNdx = prodDataCls.FindIndexGTE(startDate);
                if (startNdx < 0)
                {
                    return count;
                }

                // The loop runs while the index is below endNdx, so the last history month is not
                // visited.
                endNdx = prodDataCls.Count - 1;
            }
            else
            {
                // if we don't have history, iterate over the months between start and end date
                startNdx = 0;
                // Without scheduled history, months are generated from startDate and the rate at
                // each comes from ProductsUtil.GetVolume, for graph products only; other products
                // keep a rate of 0.
                endNdx = startNdx + GraphUtil.monthDifference(startDate, endDate);
            }

            if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
                // For cum-based products the day of the start date is set to
                // GlobalConst.MonthlySchedDay, which the generated months then inherit.
                startDate = new DateTime(startDate.Year, startDate.Month, GlobalConst.MonthlySchedDay);
            }

            if ((product.ProjectionBasis == ProjectionBasisEnum.CumBased) && (cumXProduct != null))
            {
                cumXFromDateClass = new CumXFromDateClass(cumXProduct);
            }

            // Histories iterate over monthly intervals
            for (int historyMonthNdx = startNdx; historyMonthNdx < endNdx; historyMonthNdx++)
            {
                if (prodDataCls != null)
                {
                    // Asking for yValue over documented interval, and we should have a live product
                    date = prodDataCls[historyMonthNdx].prodDate;
                    y = prodDataCls[historyMonthNdx].prodValue;
                }
                else
                {
                    // Or asking for yValue over projected interval
                    date = startDate.AddMonths(historyMonthNdx);
                    y = 0;
                    if (product is GraphProductViewModel)
                    {
                        ProductsUtil.GetVolume((GraphProductViewModel)product, SpecialDatesEnum.SpecifiedDate, SpecialDatesEnum.WantRate, date, CurrentUser.DefaultDate, false, ref y);
                    }
                }

                if (endDate != CurrentUser.DefaultDate)
                {
                    if (date > endDate)
                    {
                        break;
                    }
                }

                // count rises before the cum lookup. A failed lookup lowers it again and skips the
                // month, so count matches the stored points.
                count++;
                if (count >= data_Array_Size)
                {
                    break;
                }

                // The first kept month becomes the origin, so the first time-based x is 0 and the
                // next months follow at 31, 59 and so on.
                if (count == 1)
                {
                    firstDate = date;
                }

                if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                {
                    // The cum is read at stopTime: the month of date set to day 1, plus one month,
                    // so each point carries the cum through the end of its month.
                    DateTime stopTime = GraphUtil.ForceDayOfMonth(date, 1).AddMonths(1);

                    // A cum-based product without a cum-x product yields no points at all.
                    if (cumXFromDateClass == null)
                    {
                        count = 0;
                        break;
                    }

                    if (!cumXFromDateClass.GetCumVDate(stopTime, out x) || x < 0)
                    {
                        count--;
                        continue;
                    }
                }
                else if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                {
                    // firstDate is set before the first x is computed, so the base-date branch
                    // runs only when a month's date equals the default date.
                    if (firstDate == CurrentUser.DefaultDate)
                    {
                        x = (date - _clarionBaseDate).TotalDays;
                    }
                    else
                    {
                        x = (date - firstDate).TotalDays;
                    }
                }
                else
                {
                    count = 0;
                    break;
                }

                if (count > 0)
                {
                    _xValues.Add(x);
                    _yValues.Add(y);

                    MonHistStruct m = new MonHistStruct()
                    {
                        prodDate = date,
                        value = y
                    };
                    histData.Add(m);
                }
            }

            return count;
        }

        /// <summary>
        /// This function finds the multi point values and adds their y and x values in the respective lists.
        /// </summary>
        /// <param name="currentGraph"></param>
        /// <param name="product"></param>
        /// <param name="firstDate"></param>
        /// <param name="cumXProduct"></param>
        /// <param name="histData"></param>
        /// <returns></returns>
        private static int BuildFromMultiPnt(GraphViewModel currentGraph, ForecastProductViewModel product,
                                  ref DateTime firstDate, ForecastProductViewModel cumXProduct, out List<MonHistStruct> histData)
        {
            // Turns the graph's multi-point marks into points, sorted by date. Time-based x is
            // days since the earliest mark. Cum-based x is the mark's own cum when the product's
            // cum-x is the case major phase, and otherwise the cum-x product's cum at the mark's
            // date. y is the mark's raw yCoor.
            int hits = 0;

            _xValues.Clear();
            _yValues.Clear();
            histData = new List<MonHistStruct>();

            if (currentGraph == null)
            {
                return hits;
            }
            if (currentGraph.CullMultiPointData.CullDataList.Count <= 0)
            {
                return hits;
            }
            if (product.ProjectionBasis != ProjectionBasisEnum.TimeBased && product.ProjectionBasis != ProjectionBasisEnum.CumBased)
            {
                return hits;
            }

            // Sorting in place also reorders the graph's list, so later readers of CullDataList
            // see it sorted by date.
            currentGraph.CullMultiPointData.CullDataList.Sort(_cullDataListSort);
            firstDate = currentGraph.CullMultiPointData.CullDataList[0].xDate;

            double x = 0;
            bool majorPhase = false;

            if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
                // For a cum-based product whose cum-x is not the major phase, a cum-x product is
                // needed to convert dates.
                if (currentGraph.CaseData.MajorPhaseId == product.CumXProd)
                {
                    majorPhase = true;
                }
                else if (cumXProduct == null)
                {
                    return hits;
                }
            }
            for (int ndx = 0; ndx < currentGraph.CullMultiPointData.CullDataList.Count; ndx++)
            {
                var m = new MonHistStruct();
                if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                {
                    if (!GraphUtil.DateIsValid(firstDate))
                    {
                        x = (currentGraph.CullMultiPointData.CullDataList[ndx].xDate - _clarionBaseDate).TotalDays;
                    }
                    else
                    {
                        x = (currentGraph.CullMultiPointData.CullDataList[ndx].xDate - firstDate).TotalDays;
                    }
                }
                else if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                {
                    if (majorPhase)
                    {
                        x = currentGraph.CullMultiPointData.CullDataList[ndx].xCoorCum;
                    }
                    else
                    {
                        ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.SpecifiedDate,
                                                    currentGraph.CullMultiPointData.CullDataList[ndx].xDate, false, ref x);
                    }
                }
                else
                {
                    hits = 0;
                    break;
                }
                _xValues.Add(x);
                // Unlike the lin-cum branch in AutoFit, the value stored here is not scaled by any
                // conversion factor.
                _yValues.Add(currentGraph.CullMultiPointData.CullDataList[ndx].yCoor);
                hits++;

                m.prodDate = currentGraph.CullMultiPointData.CullDataList[ndx].xDate;
                m.value = currentGraph.CullMultiPointData.CullDataList[ndx].yCoor;

                histData.Add(m);
            }
            return hits;
        }

        /// <summary>
        /// This function finds the culled mean values and adds their y and x values in the respective lists.
        /// </summary>
        /// <param name="currentGraph"></param>
        /// <param name="product"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="firstDate"></param>
        /// <param name="cumXProduct"></param>
        /// <param name="histData"></param>
        /// <returns></returns>
        private static int BuildFromCulled(GraphViewModel currentGraph, ForecastProductViewModel product,
                                    DateTime startDate, DateTime endDate, ref DateTime firstDate,
                                    ForecastProductViewModel cumXProduct, out List<MonHistStruct> histData)
        {
            // Keeps the scheduled monthly history points that lie inside the polygon drawn by the
            // culled marks. The polygon test uses y scaled by the ratio conversion factor; the
            // stored values divide that factor out again. Without scheduled history no point is
            // collected.
            histData = new List<MonHistStruct>();

            int hits = 0;

            _xValues.Clear();
            _yValues.Clear();

            if (currentGraph == null || product == null)
            {
                return hits;
            }
            else if (currentGraph.CullMultiPointData.CullDataList.Count < GraphConst.MinCullDataPnts)
            {
                return hits;
            }
            else if (product.ProjectionBasis != ProjectionBasisEnum.TimeBased && product.ProjectionBasis != ProjectionBasisEnum.CumBased)
            {
                return hits;
            }

            double x = 0;
            double y;
            DateTime date;

            HistDataCls prodDataCls = null;
            // The history is loaded with the graph product's PreCumValue passed to HistDataCls.
            if ((product.HistoryBasis == History_BasisEnum.Hist_Sched) || (product.HistoryBasis == History_BasisEnum.Hist_Sched))
            {
                double pws = 0;

                var gp = product as GraphProductViewModel;
                if (gp != null)
                {
                    pws = gp.PreCumValue;
                }

                prodDataCls = new HistDataCls(product, GraphProdTypeEnum.MonthlySched, -1, false, pws);
            }

            CumXFromDateClass cumXFromDateClass = null;
            if ((product.ProjectionBasis == ProjectionBasisEnum.CumBased) && (cumXProduct != null))
            {
                cumXFromDateClass = new CumXFromDateClass(cumXProduct);
            }

            // For example, a factor of 1000 and a monthly value of 2 are tested against the
            // polygon as 2000 and stored back as 2.
            double yValueConversionFactor = GraphManager.GetRatioYConvFactor(product);
            int productCount = 0;

            if (prodDataCls != null)
            {
                productCount = prodDataCls.Count;
            }

            for (int ndx = 0; ndx < productCount; ndx++)
            {
                if (prodDataCls != null)
                {
                    date = prodDataCls[ndx].prodDate;
                    y = prodDataCls[ndx].prodValue * yValueConversionFactor;
                }
                else if (product is GraphProductViewModel)
                {
                    date = startDate.AddMonths(ndx);
                    date = new DateTime(date.Year, date.Month, GlobalConst.MonthlySchedDay);
                    y = 0;
                    ProductsUtil.GetVolume((GraphProductViewModel)product, SpecialDatesEnum.SpecifiedDate, SpecialDatesEnum.WantRate, date, CurrentUser.DefaultDate, false, ref y);
                }
                else
                {
                    y = 0;
                    date = CurrentUser.DefaultDate;
                }

                if (endDate != CurrentUser.DefaultDate)
                {
                    if (date > endDate)
                    {
                        break;
                    }
                }

                // Months with a non-positive rate, or outside the culled polygon, are skipped
                // before they are counted.
                if (y <= 0 || !InsidePolygon(currentGraph, date, y))
                {
                    continue;
                }

                hits++;
                if (hits >= data_Array_Size)
                {
                    break;
                }

                if (hits == 1)
                {
                    firstDate = date;
                }

                // Cum x uses the same end-of-month cum rule as BuildFromHistData, and a failed
                // lookup uncounts the point.
                if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                {
                    DateTime stopTime = GraphUtil.ForceDayOfMonth(date, 1).AddMonths(1);

                    if (cumXFromDateClass == null)
                    {
                        hits = 0;
                        break;
                    }

                    if (!cumXFromDateClass.GetCumVDate(stopTime, out x) || x < 0)
                    {
                        --hits;
                        continue;
                    }
                }
                else if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                {
                    if (firstDate == CurrentUser.DefaultDate)
                    {
                        x = (date - _clarionBaseDate).TotalDays;
                    }
                    else
                    {
                        x = (date - firstDate).TotalDays;
                    }
                }

                if (hits > 0)
                {
                    _xValues.Add(x);
                    MonHistStruct m = new MonHistStruct();
                    // A zero factor cannot be divided out, so the polygon-scale value is stored as
                    // it is.
                    if (Utils.NumberEqualsZero(yValueConversionFactor))
                    {
                        _yValues.Add(y);
                        m = new MonHistStruct()
                        {
                            prodDate = date,
                            value = y
                        };
                    }
                    else
                    {
                        _yValues.Add(y / yValueConversionFactor);
                        m = new MonHistStruct()
                        {
                            prodDate = date,
                            value = (y / yValueConversionFactor)
                        };
                    }
                    histData.Add(m);
                }
            }

            return hits;
        }

        /// <summary>
        /// Reports a successful SEDM fit without changing the given values.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="decl"></param>
        /// <param name="Qi"></param>
        /// <param name="nFact"></param>
        /// <param name="dateOffset"></param>
        /// <param name="forceQi"></param>
        /// <param name="forceExp"></param>
        /// <param name="hypDeclineErrorStr"></param>
        /// <param name="stdDev"></param>
        /// <returns></returns>
        private static bool HypDeclineSEDM2(int count, ref double decl, ref double Qi, ref double nFact,
                                            int dateOffset, double forceQi, bool forceExp,
                                            out string hypDeclineErrorStr, out double stdDev)
        {
            // stdDev −1 shows that no deviation was computed.
            stdDev = -1;
            hypDeclineErrorStr = string.Empty;
            return true;
        }

        /// <summary>
        /// Moves a rate along the curve by daysBack days. The annual decline becomes a daily one,
        /// then Arps hyperbolic or exponential is applied. For example, a daily decline of 0.001, b
        /// 0.5 and 100 days give 1000 × 1.05^−2 ≈ 907. SEDM uses FindBackQiSEDM instead.
        /// </summary>
        private static double FindBackQi(PRIVARA.Common.Projection_TypesEnum newTypeCurve, double Qi, double bFact, double decl, double daysBack)
        {
            if (newTypeCurve == Projection_TypesEnum.Proj_SEDM)
                return FindBackQiSEDM(Qi, bFact, decl, daysBack);

            double nomDec, Qt;
            nomDec = decl / GlobalConst.DAYS_PER_YEAR;

            if (!GraphUtil.IsExponential(bFact))
            {
                Qt = Qi * Math.Pow(1.0 + nomDec * bFact * daysBack, -1 / bFact);
            }
            else
            {
                Qt = Qi * Math.Exp(-nomDec * daysBack);
            }

            return Qt;
        }

        /// <summary>
        /// Divides by the SEDM factor exp(−(t/tau)^n), with t = |daysBack| in years. For example, t
        /// 1, tau 2 and n 0.5 give (0.5)^0.5 = 0.707, and 1000 / e^−0.707 ≈ 2028, so the rate is
        /// projected back to a higher value. Zero days return the rate unchanged.
        /// </summary>
        private static double FindBackQiSEDM(double oldQi, double n, double tau, double daysBack)
        {
            if (daysBack == 0)
                return oldQi;

            double newQi, t;
            t = Math.Abs(daysBack / GlobalConst.DAYS_PER_YEAR);

            double e = -1.0 * Math.Pow(t, n) * Math.Pow(tau, -n);

            newQi = oldQi / Math.Exp(e);

            return newQi;
        }

        /// <summary>
        /// This function finds the start date for a series of data calculates the index. 
        /// A different index is substituted if the time the index is found is more than 18 months before the end of history.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="data"></param>
        /// <param name="sens"></param>
        /// <returns></returns>
        private static int FindStartDate(int count, ref double[] data, double sens)
        {
            // Scans the second derivatives backward from three before the end and stops at the
            // first value above both sens / 4.5 and sens times their standard deviation. A hit
            // more than 18 points before the end moves 6 points later, so with endIndex 40 a hit
            // at 10 returns 16. No hit returns −1.
            double slopeEst = 4.5;
            int endIndex = count - 1;
            int startIndex = 0;
            int origStartIndex = startIndex - 1;
            double[] secDeriv = new double[data_Array_Size];
            double stdev = FindStdev(count, ref data, ref secDeriv);

            for (int ndx = endIndex - 3; ndx >= startIndex; --ndx)
            {
                if (secDeriv[ndx] > sens / (slopeEst) && secDeriv[ndx] > sens * stdev)
                {
                    if (endIndex - ndx > 18)
                    {
                        origStartIndex = ndx + 6;
                    }
                    else
                    {
                        origStartIndex = ndx;
                    }
                    break;
                }
            }

            if (origStartIndex > endIndex)
            {
                origStartIndex = startIndex - 1;
            }

            return origStartIndex;
        }

        /// <summary>
        /// This function performs calculations to find the standard deviation for a series of data, using statistic formula.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="data"></param>
        /// <param name="secDeriv"></param>
        /// <returns></returns>
        private static double FindStdev(int count, ref double[] data, ref double[] secDeriv)
        {
            Find2nd(count, ref data, ref secDeriv);
            double mean = FindMean(count, ref secDeriv);
            // This is the sample standard deviation of the count − 2 second derivatives: (Σx² −
            // mean²·(count − 2)) / (count − 3), square-rooted. count must exceed 3.
            return Math.Sqrt((SumSqrs(count, ref secDeriv) - (Math.Pow(mean, 2) * (count - 2))) / (count - 3));
        }

        /// <summary>
        /// This function finds the second derivatives for a series of data and adds them to the secDeriv string.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="data"></param>
        /// <param name="secDeriv"></param>
        private static void Find2nd(int count, ref double[] data, ref double[] secDeriv)
        {
            for (int ndx = 0; ndx < count - 2; ndx++)
            {
                // Each entry is the change in the size of successive log10 steps. For example,
                // 100, 50, 40 give steps of 0.301 and 0.097, so the entry is 0.204. All data
                // values must be positive.
                secDeriv[ndx] = Math.Abs(Math.Abs(Math.Log10(data[ndx + 2]) - Math.Log10(data[ndx + 1])) - Math.Abs(Math.Log10(data[ndx + 1]) - Math.Log10(data[ndx])));
            }
        }

        /// <summary>
        /// This function takes the series of data in the the string and calculates the sum of squares.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="secDeriv"></param>
        /// <returns></returns>
        private static double SumSqrs(int count, ref double[] secDeriv)
        {
            double sum = 0;

            // Sums over the same count − 2 entries that Find2nd filled.
            for (int ndx = 0; ndx < count - 2; ndx++)
            {
                sum += Math.Pow(secDeriv[ndx], 2);
            }

            return sum;
        }

        /// <summary>
        /// This function adds a series of data together, and divides them by their count to find the mean.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="secDeriv"></param>
        /// <returns></returns>
        private static double FindMean(int count, ref double[] secDeriv)
        {
            double sum = 0;

            for (int ndx = 0; ndx < count - 2; ndx++)
            {
                sum += secDeriv[ndx];
            }

            // The mean is over count − 2 entries, one per second derivative.
            sum = sum / (count - 2);
            return sum;
        }

        /// <summary>
        /// This function calculates and finds the best possible standard deviation, decline rate, and b-factor through an iterative process for the Value vs. Time curves.
        /// Sets a true or false value for if the fit is successfull or not.
        /// The standard deviation and resulting b-factor must pass the given tolerence.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="decl"></param>
        /// <param name="Qi"></param>
        /// <param name="bFact"></param>
        /// <param name="dateOffset"></param>
        /// <param name="forceQi"></param>
        /// <param name="forceExp"></param>
        /// <param name="stdDev"></param>
        /// <returns></returns>
        private static bool HypDecline(int count, ref double decl, ref double Qi, ref double bFact,
                                       int dateOffset, double forceQi, bool forceExp, out double stdDev)
        {
            // Fits a decline to the shared buffers in two stages. It first bisects on an
            // exponential decline per day with FindQiE and FindDixE. Unless exponential is forced,
            // it then searches b-factors, refitting each through CalcNewDi, and keeps whichever of
            // exponential or hyperbolic has the lower RMS. Decline is returned per year.
            bool bFitFound = false;

            // Two points cannot support a b-factor, so the fit is exponential only.
            if (count == 2)
            {
                forceExp = true;
            }

            double lastStepLength = 1000;

            // The bisection bracket is −13 to 20 per year, converted to per-day declines because x
            // is in days.
            double dHigh = 20 / GlobalConst.DAYS_PER_YEAR;
            double dLow = -13 / GlobalConst.DAYS_PER_YEAR;
            double lastQi = _yValues[dateOffset + 1];
            // Only the value at the low end is kept as the reference sign; this call's result is
            // not stored.
            FindDixE(count, dateOffset, dHigh, lastQi);
            double lastDix = FindDixE(count, dateOffset, dLow, lastQi);
            double di = 0;
            int tryCount = 1;
            for (tryCount = 1; tryCount <= 500; ++tryCount)
            {
                //	b. initialize D_i, q_i, h
                //	Find D_i
                di = (dLow + dHigh) / 2;

                //	put Di = -dix in f(q) = q_fit(Di; q_i, y_data)
                //	converge on q
                lastQi = FindQiE(count, dateOffset, di);

                //        Put the intial q_i guess into the function,
                //	f(Di) = (D_i^*(t))/(dD_i) f(q)
                //	evaluate to locate D_i
                double dix = FindDixE(count, dateOffset, di, lastQi);

                // Stops when the midpoint moves less than 0.00001 per day, or after 500 halvings.
                if (Math.Abs((lastStepLength - di)) < 0.000010)
                {
                    break;
                }

                lastStepLength = di;

                // A sign change since lastDix means the root lies below di, so the upper bound
                // moves down. Otherwise the lower bound and its reference sign move up.
                if ((dix * lastDix) < 0)
                {
                    dHigh = di;
                }
                else
                {
                    dLow = di;
                    lastDix = dix;
                }
            }

            lastQi = FindQiE(count, dateOffset, di);
            // Exponential only
            if (forceExp)
            {
                if (forceQi > 0.0)
                {
                    Qi = forceQi;
                }
                else
                {
                    Qi = lastQi;
                }

                // The daily decline is turned back into an annual one.
                decl = di * GlobalConst.DAYS_PER_YEAR;
                bFitFound = true;
                stdDev = FindRmsE(count, dateOffset, di, Qi);
                bFact = 0;
            }
            else
            {
                //Stdev and b-factor must pass the tolerance
                double bestStdev = FindRmsE(count, dateOffset, di, lastQi);
                // The b-factor search starts at 0 with a step of 0.1.
                bFact = 0;
                //	b. initialize D_i, q_i, h
                //	Find D_i

                double step = 0.1;
                double rms = -1;
                double lastRms = -1;
                tryCount = 0;
                double lastDi = 0;

                while (true)
                {
                    lastRms = rms;

                    double fitDi;
                    if (CalcNewDi(bFact, out rms, dateOffset, count, out Qi, out fitDi))
                    {
                        lastDi = fitDi;
                    }

                    // When RMS gets worse, the last step is undone and the step is halved with its
                    // sign reversed, so 0.1 becomes −0.05 and then 0.025.
                    if ((lastRms > 0) && (rms > lastRms))
                    {
                        bFact = bFact - step;
                        step = step / -2;
                    }

                    // A b-factor outside ±20 is treated as divergence and stops the search.
                    if ((bFact > 20) || (bFact < -20))
                    {
                        break;
                    }

                    bFact = bFact + step;
                    tryCount++;

                    // The search ends once the step is 0.001 or smaller, or after 500 tries; only
                    // the step condition reports a fit as found.
                    if (!((Math.Abs(step) > 0.001) && (tryCount < 500)))
                    {
                        break;
                    }
                }

                if (Math.Abs(step) <= 0.001)
                {
                    bFitFound = true;
                }

                if (forceQi > 0.0)
                {
                    Qi = forceQi;
                }

                // An in-range b-factor is clamped to the system preference limits. If the clamped
                // value is exponential, the exponential fit is used; otherwise Di and Qi are
                // fitted again at the clamped b.
                if ((bFact < 20) && (bFact > -20))
                {
                    if (bFact > SysPref.MaxBFactor)
                    {
                        bFact = SysPref.MaxBFactor;
                    }

                    if (bFact < SysPref.MinBFactor)
                    {
                        bFact = SysPref.MinBFactor;
                    }

                    if (bFact == 0)
                    {
                        bFact = 0;
                    }

                    if (GraphUtil.IsExponential(bFact))
                    {
                        forceExp = true;
                    }
                    else
                    {
                        lastRms = rms;

                        double fitDi;
                        if (CalcNewDi(bFact, out rms, dateOffset, count, out Qi, out fitDi))
                        {
                            lastDi = fitDi;
                        }
                    }
                }
                else
                {
                    forceExp = true;
                }

                // Invalid RMS values are raised to the maximum value, so the comparison below
                // chooses the other fit.
                GraphUtil.BadRealToMaxValue(ref bestStdev);

                GraphUtil.BadRealToMaxValue(ref rms);

                // The exponential result wins on lower RMS or when forced, and then b is reset to
                // 0.
                if ((bestStdev < rms) || forceExp)
                {
                    if (forceQi > 0.0)
                    {
                        Qi = forceQi;
                    }
                    else
                    {
                        Qi = lastQi;
                    }

                    decl = di * GlobalConst.DAYS_PER_YEAR;
                    stdDev = FindRmsE(count, dateOffset, di, Qi);
                    bFact = 0;
                }
                else
                {
                    decl = lastDi * GlobalConst.DAYS_PER_YEAR;
                    stdDev = FindRmsH(count, dateOffset, bFact, lastDi, Qi);
                }
            }

            return bFitFound;
        }

        /// <summary>
        /// For a fixed b-factor, bisects the daily decline between 0.025 and −0.025 per day,
        /// solving Qi at each midpoint. A b within ±0.0001 uses the exponential helpers. Returns
        /// true when the midpoint converged, with R the RMS of that fit.
        /// </summary>
        private static bool CalcNewDi(double bFact, out double R, int dateOffset, int count, out double Qi, out double Di)
        {
            bool bestFitFound = false;
            Di = 0;
            Qi = _yValues[dateOffset + 1];
            double lastStepLength = 1000;
            double dHigh = -.025;
            double dLow = .025;
            double lastDix = 0;

            // The exponential helpers are used here because the hyperbolic formula raises to −1/b,
            // which grows without bound as b approaches zero.
            if ((bFact > -0.0001) && (bFact < 0.0001))
            {
                FindDixE(count, dateOffset, dHigh, Qi);
                lastDix = FindDixE(count, dateOffset, dLow, Qi);
            }
            else
            {
                FindDixH(count, dateOffset, bFact, dHigh, Qi);
                lastDix = FindDixH(count, dateOffset, bFact, dLow, Qi);
            }

            double dix = 0;
            int tryCount = 1;
            for (tryCount = 1; tryCount <= 500; ++tryCount)
            {
                //	b. initialize D_i, q_i, h
                //	Find D_i
                Di = (dLow + dHigh) / 2;

                //	putting D_i in to find q_i
                //	converge on q
                if ((bFact > -0.0001) && (bFact < 0.0001))
                {
                    Qi = FindQiE(count, dateOffset, Di);
                    dix = FindDixE(count, dateOffset, Di, Qi);
                }
                else
                {
                    Qi = FindQiH(count, dateOffset, bFact, Di);
                    dix = FindDixH(count, dateOffset, bFact, Di, Qi);
                }

                // Convergence is declared when the midpoint moves less than 0.00001 per day.
                if (Math.Abs((lastStepLength - Di)) < 0.000010)
                {
                    bestFitFound = true;
                    break;
                }

                lastStepLength = Di;
                // Same sign-change rule as in HypDecline: a change moves the upper bound down to
                // the midpoint.
                if ((dix * lastDix) < 0)
                {
                    dHigh = Di;
                }
                else
                {
                    dLow = Di;
                    lastDix = dix;
                }
            }

            // After convergence Qi is solved again at the final Di before the RMS is taken.
            if (bestFitFound)
            {
                if ((bFact > -0.0001) && (bFact < 0.0001))
                {
                    Qi = FindQiE(count, dateOffset, Di);
                }
                else
                {
                    Qi = FindQiH(count, dateOffset, bFact, Di);
                }

                R = FindRmsH(count, dateOffset, bFact, Di, Qi);
            }
            else
            {
                if ((bFact > -0.0001) && (bFact < 0.0001))
                {
                    R = FindRmsE(count, dateOffset, Di, Qi);
                }
                else
                {
                    R = FindRmsH(count, dateOffset, bFact, Di, Qi);
                }
            }
            return bestFitFound;
        }

        /// <summary>
        /// This function evalutates and calculates the initial rate for exponential decline.
        /// </summary>
        /// <returns> The calculated initial rate</returns>
        private static double FindQiE(int count, int dateOffset, double Di)
        {
            // Finds the least-squares Qi for the curve q·e^(−Di·t), with t in days since the
            // origin point. The model is linear in q, so one Newton step already lands on the best
            // value. For example, f = 1 with y = 80 and 100 from q = 100 gives a step of −20 / 2,
            // so q becomes 90.
            double qest = _yValues[dateOffset + 1];
            // Stops when a step is under 0.01% of the first guess.
            double t1 = qest * 0.0001;
            double lastStepLength = 1000;
            for (int iter = 1; iter <= maxFitYears; ++iter)
            {
                double sum1 = 0;
                double sum2 = 0;
                for (int ndx = 1 + dateOffset; ndx < count; ++ndx)
                {
                    //populate time and historic production in the loop below
                    double t = _xValues[ndx] - _xValues[dateOffset + 1];
                    double actualValue = _yValues[ndx];

                    //in the loop below calculate the fit production by hypothetically varying the values of Di and q_i
                    double fitValue = Math.Exp(-1 * Di * (t));

                    //sum squared differences between fit and historical production values, add the sums to the sum counters
                    sum1 = sum1 + ((qest * fitValue - actualValue) * fitValue);
                    sum2 = sum2 + (fitValue * fitValue);
                }

                //	match function
                lastStepLength = -sum1 / sum2;
                // The step −Σ(q·f − y)·f / Σf² minimises the squared error for this fixed decline.
                qest = qest + lastStepLength;

                if (Math.Abs(lastStepLength) < t1)
                {
                    break;
                }
            }

            return qest;
        }

        /// <summary>
        /// This function finds the hyperbolic derivative and calculates the change in y / change in D 
        /// by multiplying the differences between historial and fit values.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="dateOffset"></param>
        /// <param name="Di"></param>
        /// <param name="Qi"></param>
        /// <returns></returns>
        private static double FindDixE(int count, int dateOffset, double Di, double Qi)
        {
            // Returns the derivative of half the squared error with respect to Di. The bisection
            // in HypDecline and CalcNewDi uses only its sign, which changes at the best decline.
            double sum = 0;

            for (int ndx = dateOffset + 1; ndx < count; ++ndx)
            {
                // Points before dateOffset + 1 are excluded, and that point's x is the time
                // origin.
                double y = _yValues[ndx];
                double t = _xValues[ndx] - _xValues[dateOffset + 1];

                //	match function
                double x = (Qi * Math.Exp(-1 * Di * t)) - y;

                //	derivative of func
                double deri = -1 * t * Qi * Math.Exp(-1 * Di * t);

                //Difference between historial and fit values
                sum = sum + (x * deri);
            }

            return sum;
        }

        /// <summary>
        /// This function evalutates and calculates the initial rate for hyperbolic decline.
        /// </summary>
        /// <returns> The calculated initial rate</returns>
        private static double FindQiH(int count, int dateOffset, double bFact, double Di)
        {
            double qest = (double)_yValues[dateOffset + 1];
            // Same Newton step as FindQiE but on the hyperbolic shape (1 + b·Di·t)^(−1/b), with a
            // tighter tolerance of 0.001% of the first guess.
            double t1 = qest * 0.00001;
            double lastStepLength = 1000;

            for (int iter = 1; iter <= maxFitYears; ++iter)
            {
                double sum1 = 0;
                double sum2 = 0;
                for (int ndx = 1 + dateOffset; ndx < count; ++ndx)
                {
                    double t = (double)_xValues[ndx] - _xValues[dateOffset + 1];
                    double actualValue = (double)_yValues[ndx];

                    double fitValue = Math.Pow((1 + bFact * Di * (t)), (-1 / bFact));
                    sum1 = sum1 + ((qest * fitValue - actualValue) * fitValue);
                    sum2 = sum2 + (fitValue * fitValue);
                }

                //	match function
                lastStepLength = -sum1 / sum2;
                qest = qest + lastStepLength;

                if (Math.Abs(lastStepLength) < t1)
                {
                    break;
                }
            }

            return qest;
        }

        /// <summary>
        /// This function finds the hyperbolic derivative and calculates the change in y / change in D 
        /// by multiplying the differences between historial and fit values.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="dateOffset"></param>
        /// <param name="bfact"></param>
        /// <param name="Di"></param>
        /// <param name="Qi"></param>
        /// <returns></returns>
        private static double FindDixH(int count, int dateOffset, double bfact, double Di, double Qi)
        {
            // Like FindDixE but for a hyperbolic curve. The derivative factor used, t·(1 +
            // b·Di·t)^(−1/b − 1), carries no −Qi factor. That flips the sum's sign, but a
            // bisection that tracks only sign changes reaches the same root.
            double sum = 0;

            for (int ndx = 1 + dateOffset; ndx < count; ++ndx)
            {
                double t = _xValues[ndx] - _xValues[dateOffset + 1];
                double y = _yValues[ndx];

                //	match function
                double fitValue = 1 + bfact * Di * t;
                // A base that is zero or negative, possible when b·Di·t ≤ −1 on an inclining fit,
                // gives an infinite or NaN term.
                double x = (Qi * Math.Pow(fitValue, (-1 / bfact))) - y;

                //	derivative of func
                double deri = t * Math.Pow(fitValue, (-1 / bfact - 1));

                //Difference between historial and fit values
                sum = sum + (x * deri);
            }

            return sum;
        }

        /// <summary>
        /// This function calculates and finds the rms deviation for hyperbolic declines.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="dateOffset"></param>
        /// <param name="bfact"></param>
        /// <param name="Di"></param>
        /// <param name="Qi"></param>
        /// <returns></returns>
        private static double FindRmsH(int count, int dateOffset, double bfact, double Di, double Qi)
        {
            // Root-mean-square error of the hyperbolic fit over the points from dateOffset + 1 on.
            double sum = 0;

            for (int ndx = 1 + dateOffset; ndx < count; ++ndx)
            {
                double t = _xValues[ndx] - _xValues[dateOffset + 1];
                double y = _yValues[ndx];
                double x = (Qi * Math.Pow((1 + bfact * Di * t), (-1 / bfact))) - y;
                sum = sum + (x * x);
            }

            // The divisor is count − dateOffset + 1. With dateOffset −1 and 10 points, 10 squared
            // residuals are divided by 12.
            sum /= count - dateOffset + 1;
            sum = Math.Sqrt(sum);
            return sum;
        }

        /// <summary>
        /// This function calculates and finds the rms deviation for exponential declines.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="dateOffset"></param>
        /// <param name="Di"></param>
        /// <param name="Qi"></param>
        /// <returns></returns>
        private static double FindRmsE(int count, int dateOffset, double Di, double Qi)
        {
            // Root-mean-square error of the exponential fit, with the same divisor as FindRmsH.
            double sum = 0;

            for (int ndx = 1 + dateOffset; ndx < count; ++ndx)
            {
                double t = _xValues[ndx] - _xValues[dateOffset + 1];
                double y = _yValues[ndx];
                double x = (Qi * Math.Exp(-1 * Di * t)) - y;
                sum = sum + (x * x);
            }

            sum /= count - dateOffset + 1;
            sum = Math.Sqrt(sum);
            return sum;
        }

        /// <summary>
        /// This function calculates and finds the linear fit
        /// through linear algebra.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="m"></param>
        /// <param name="b"></param>
        /// <param name="useLog"></param>
        private static void LinFit(int count, ref double m, ref double b, bool useLog, DateTime firstDate)
        {
            // Ordinary least-squares line through the shared buffers. In log mode y is log10, and
            // the intercept is returned as 10^b; otherwise x becomes days since the default date.
            // Points with x ≤ 0 are skipped, but the means still divide by count.
            double lxsum = 0;
            double lysum = 0;
            double lx2sum = 0;
            double ly2sum = 0;
            double lxysum = 0;
            double lx = 0;
            double ly = 0;

            for (int ndx = 0; ndx < count; ndx++)
            {
                if (useLog)
                {
                    lx = _xValues[ndx];
                }
                else
                {
                    // In linear mode each x offset is added to firstDate to rebuild an absolute
                    // day number.
                    lx = (firstDate.AddDays(_xValues[ndx]) - CurrentUser.DefaultDate).TotalDays;
                }

                if (lx <= 0)
                {
                    continue;
                }

                if (useLog)
                {
                    ly = Math.Log10(_yValues[ndx]);
                }
                else
                {
                    ly = _yValues[ndx];
                }

                lxsum += lx;
                lysum += ly;
                lx2sum += lx * lx;
                ly2sum += ly * ly;
                lxysum += lx * ly;
            }

            m = (lxysum - lxsum * lysum / count) / (lx2sum - lxsum * lxsum / count);
            b = lysum / count - m * lxsum / count;
            if (useLog)
            {
                // Example in log mode: (1, 10) and (2, 100) give log10 values 1 and 2, so m = 1, b
                // = 0, and the returned intercept is 10^0 = 1.
                b = Math.Pow(10, b);
            }
        }

        /// <summary>
        /// This function is used to find the multi point autofit type for the new segment.
        /// </summary>
        /// <param name="currentGraph"></param>
        /// <param name="product"></param>
        /// <param name="newTypeCurve"></param>
        /// <returns></returns>
        private static bool SelectNewSegmentTypeCurve(GraphViewModel currentGraph, ForecastProductViewModel product, out Projection_TypesEnum newTypeCurve)
        {
            // Picks a curve type for a new segment. Time-based products take the type of their
            // first Arps or SEDM segment, otherwise Arps. Cum-based products take lin-cum with no
            // graph or a linear y axis, and log-cum with a log axis. Any other basis returns
            // false.
            Boolean ret = false;

            newTypeCurve = Projection_TypesEnum.Proj_ARPS;
            if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
            {
                newTypeCurve = Projection_TypesEnum.Proj_ARPS;
                foreach (var s in product.Segments)
                {
                    if ((s.SegmentType == Projection_TypesEnum.Proj_ARPS) || (s.SegmentType == Projection_TypesEnum.Proj_SEDM))
                    {
                        newTypeCurve = s.SegmentType;
                        break;
                    }
                }
                ret = true;
            }
            else if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
                ret = true;
                if ((currentGraph == null) || (currentGraph.IsYAxisLinear()))
                {
                    newTypeCurve = Projection_TypesEnum.Proj_LinCum;
                }
                else
                {
                    newTypeCurve = Projection_TypesEnum.Proj_LogCum;
                }
            }

            return ret;
        }

        /// <summary>
        /// This function is used to return the appropriate PDP Category.
        /// </summary>
        /// <param name="caseID"></param>
        /// <param name="listToCheckID"></param>
        /// <param name="pdpCat"></param>
        /// <returns></returns>
        public static bool PDPCatCheck(int caseID, PDPCatListToCheckID listToCheckID, out string pdpCat)
        {
            // Gives the category name only for the current case; any other case keeps the unknown
            // text and returns false. The result is true only when the current case is shut in,
            // whatever list is asked for.
            bool ret = false;

            pdpCat = Resources.PDPCAT_Unknown;
            if (GraphManager.CurrentCaseId == caseID)
            {
                pdpCat = GraphManager.CurrentCaseData.PDPCategoryName;
            }
            else
            {
                return false;
            }

            if (GraphManager.CurrentCaseData.ShutIn)
            {
                return true;
            }
            if (listToCheckID == PDPCatListToCheckID.eShutInList)
            {
                ret = GraphManager.CurrentCaseData.ShutIn;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Multiplies the cross products of (p2 − p1) with (p3 − p1) and with (p4 − p2). The second
        /// equals the cross product with (p4 − p1), because the extra term crosses a vector with
        /// itself. A value ≤ 0 means p3 and p4 lie on opposite sides of the line through p1 and p2,
        /// or on it.
        /// </summary>
        private static double Same(DateTime x1, double y1, DateTime x2, double y2, DateTime x3, double y3, DateTime x4, double y4)
        {
            double dx = (x2 - x1).TotalDays;
            double dy = y2 - y1;
            double dx1 = (x3 - x1).TotalDays;
            double dy1 = y3 - y1;
            double dx2 = (x4 - x2).TotalDays;
            double dy2 = y4 - y2;
            return (dx * dy1 - dy * dx1) * (dx * dy2 - dy * dx2);
        }

        private static bool Intersect(DateTime x1, double y1, DateTime x2, double y2, DateTime x3, double y3, DateTime x4, double y4)
        {
            // Two segments meet when each one's ends straddle the other's line, with touching
            // counted as meeting.
            if (Same(x1, y1, x2, y2, x3, y3, x4, y4) <= 0 && Same(x3, y3, x4, y4, x1, y1, x2, y2) <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether the point lies inside the polygon formed by the culled points of the graph.
        /// </summary>
        private static bool InsidePolygon(GraphViewModel currentGraph, DateTime xt, double yt)
        {
            // Even-odd test: a horizontal ray from the point back to the default date is crossed
            // against each polygon edge, plus the closing edge. An odd count means inside; for
            // example, 3 crossings is inside and 2 is outside. Fewer than the minimum number of
            // culled points gives false.
            bool inside = false;
            int crossings = 0;

            if (currentGraph == null || currentGraph.CullMultiPointData.CullDataList.Count < GraphConst.MinCullDataPnts)
            {
                return inside;
            }

            DateTime firstX = currentGraph.CullMultiPointData.CullDataList[0].xDate;
            double firstY = currentGraph.CullMultiPointData.CullDataList[0].yCoor;
            DateTime prevX = firstX;
            double prevY = firstY;
            DateTime curX = CurrentUser.DefaultDate;
            double curY = 0;

            // On the first pass prev and cur are the same vertex, so that edge has zero length.
            for (int ndx = 0; ndx < currentGraph.CullMultiPointData.CullDataList.Count; ndx++)
            {
                curX = currentGraph.CullMultiPointData.CullDataList[ndx].xDate;
                curY = currentGraph.CullMultiPointData.CullDataList[ndx].yCoor;

                if (Intersect(xt, yt, CurrentUser.DefaultDate, yt, prevX, prevY, curX, curY))
                {
                    crossings++;
                }

                prevX = curX;
                prevY = curY;
            }

            if (Intersect(xt, yt, CurrentUser.DefaultDate, yt, prevX, prevY, firstX, firstY))
            {
                crossings++;
            }

            if (crossings % 2 > 0)
            {
                inside = true;
            }

            return inside;
        }

        /// <summary>
        /// Fits a curve to the scheduled values of a manual schedule segment and fills the new segment with the result.
        /// </summary>
        public static bool AutoFitProjectedScheduledSegment(SegmentViewModel sourceSegment, ref GraphSegmentInfoStruc newSegment, Projection_TypesEnum newTypeCurve)
        {
            // Refits a manual schedule segment. Its schedule values become the points, Qi is
            // forced to the segment's BegQ, and dateOffset −1 makes the first schedule row the
            // time origin. The segment keeps its own dates and ids, with the end rate taken again
            // from the new curve. Fewer than two points, a failed fit, or a failed end rate return
            // false.
            int count = GetProjSchedDataCount(CurrentUser.DefaultDate, sourceSegment);
            if (count < 2)
            {
                return false;
            }

            bool fitFound = false;
            NewSegment content = new NewSegment();
            double forceQi = sourceSegment.BegQ;
            int dateOffset = -1;
            double stdDev;

            if (newTypeCurve == Projection_TypesEnum.Proj_ARPS)
            {
                fitFound = HypDecline(count, ref content.decline, ref content.q_Beg, ref content.bFactor, dateOffset, forceQi, false, out stdDev);
            }
            else if (newTypeCurve == Projection_TypesEnum.Proj_SEDM)
            {
                string hypDeclineErrorStr;
                // The SEDM call leaves the zero decline and rate in content and reports success.
                fitFound = HypDeclineSEDM2(count, ref content.decline, ref content.q_Beg, ref content.bFactor, dateOffset, forceQi, false, out hypDeclineErrorStr, out stdDev);
            }

            if (!fitFound)
            {
                return false;
            }

            // An SEDM end rate above 99.9% of the start is set to 0.98901 of it, for example 1000
            // to 989.01, and tau is solved again from that gap.
            if (newTypeCurve == Projection_TypesEnum.Proj_SEDM && content.q_End / content.q_Beg > 0.999)
            {
                content.q_End = content.q_Beg * 0.98901;
                double tau = 0;
                ParametricFunctions.GetSEDMTau(content.q_Beg, content.q_End, content.segmentDate, content.segmentEnd, content.bFactor, ref tau);
                content.decline = tau;
            }

            // The new curve keeps the source segment's start and end dates, so only its shape and
            // rates change.
            content.segmentDate = sourceSegment.SegmentDate;
            content.segmentEnd = sourceSegment.SegmentEnd;

            double qEnd = 0;
            bool qEndFound = false;
            switch (newTypeCurve)
            {
                case Projection_TypesEnum.Proj_ARPS:
                    qEndFound = ParametricFunctions.GetArpsQt(content.segmentEnd, content.segmentDate, content.q_Beg, content.decline, content.bFactor, content.declMin, ref qEnd);
                    break;
                case Projection_TypesEnum.Proj_SEDM:
                    qEndFound = ParametricFunctions.GetSEDMQt(content.q_Beg, content.segmentDate, content.segmentEnd, content.decline, content.bFactor, ref qEnd);
                    break;
            }

            if (!qEndFound)
            {
                return false;
            }

            // The major-phase id comes from the source product's case, or from the current case
            // when the segment has no product.
            int cumXProductId = 0;
            if (sourceSegment.ForecastProduct != null)
            {
                cumXProductId = GraphManager.GetCaseData(sourceSegment.ForecastProduct).MajorPhaseId;
            }
            else
            {
                cumXProductId = GraphManager.MajorPhaseProductId;
            }

            content.q_End = qEnd;

            newSegment.SegId = sourceSegment.Segment.SegId;
            newSegment.SegNdx = sourceSegment.SegmentIndex;
            newSegment.SolveFor = sourceSegment.SolveFor;
            newSegment.ModelProjectionId = sourceSegment.ModelProjectionId;
            newSegment.CaseProjectionQualifierId = sourceSegment.Segment.CaseProjectionQualifierId;
            newSegment.CorpProductId = sourceSegment.ProductId;
            newSegment.CorpQualifierId = sourceSegment.ForecastProduct.QualifierId;
            newSegment.CumXProductId = cumXProductId;
            newSegment.SegmentDate = content.segmentDate;
            newSegment.SegmentEnd = content.segmentEnd;
            newSegment.Q_Beg = content.q_Beg;
            newSegment.Q_End = content.q_End;
            newSegment.segmentCum = GraphUtil.ValidateCumSegmentLength(content.endCum - content.begCum);
            newSegment.BegCum = content.begCum;
            newSegment.EndCum = content.endCum;
            newSegment.Decline = content.decline;
            newSegment.DeclMin = content.declMin;
            newSegment.BFactor = content.bFactor;
            newSegment.TypeCurve = newTypeCurve;

            // A clean source stays clean; any other status becomes Change, so the refit is saved.
            if (sourceSegment.Segment.Status == RecordStatus.Clean)
            {
                newSegment.Status = RecordStatus.Clean;
            }
            else
            {
                newSegment.Status = RecordStatus.Change;
            }

            // A fresh, empty schedule list marked dirty replaces the manual schedule rows.
            newSegment.SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>();
            newSegment.ProjSchedListisDirty = true;
            newSegment.DMinDate = CurrentUser.DefaultDate;
            newSegment.UserGridList = false;
            newSegment.SegAi = 0;
            newSegment.SegDMinAi = 0;
            newSegment.SegDMinQi = 0;
            return true;
        }
        #endregion

        #region Culled
        #region prop/vars
        /// <summary>
        /// These wrappers expose the edge thresholds and scales to AnalyzeEdge.
        /// </summary>
        private static double T1
        {
            get { return _t1; }
            set { _t1 = value; }
        }
        private static double T2
        {
            get { return _t2; }
            set { _t2 = value; }
        }
        private static double T3
        {
            get { return _t3; }
            set { _t3 = value; }
        }
        private static double T4
        {
            get { return _t4; }
            set { _t4 = value; }
        }
        private static double S1
        {
            get { return _s1; }
            set { _s1 = value; }
        }
        private static double S2
        {
            get { return _s2; }
            set { _s2 = value; }
        }
        private static double S3
        {
            get { return _s3; }
            set { _s3 = value; }
        }
        private static double S4
        {
            get { return _s4; }
            set { _s4 = value; }
        }
        private static bool EdgeToEdge
        {
            get { return _edgeToEdge; }
            set { _edgeToEdge = value; }
        }
        private static bool ShowEdges
        {
            get { return _showEdges; }
            set { _showEdges = value; }
        }

        /// <summary>
        /// Edge spacing read by GetBothIndexes.
        /// </summary>
        private static int Datapoints
        {
            get { return _datapoints; }
            set { _datapoints = value; }
        }

        /// <summary>
        /// Window cap read by GetDateOffset.
        /// </summary>
        private static int MaxDatapoints
        {
            get { return _maxdatapoints; }
            set { _maxdatapoints = value; }
        }
        /// <summary>
        /// Chooses whether GetDateOffset analyses the log or the linear series.
        /// </summary>
        private static bool UseLog
        {
            get { return _useLog; }
            set { _useLog = value; }
        }
        #endregion

        #region stuff

        /// <summary>
        /// Draws a vertical marker for a multi-point mark: a 30 × 200 canvas with a line at x = 15
        /// and the mark number centred on it, 33 units above the bottom. The number turns red when
        /// an edge was used.
        /// </summary>
        private static object CreateMultiPointSymbol(int num, Brush multiPointColor, bool edgeUsed)
        {
            Canvas c = new Canvas { Height = 200, Width = 30 };

            double center = 15;
            Line line = new Line
            {
                X1 = center,
                X2 = center,
                Y1 = 0,
                Y2 = 200,
                Stroke = multiPointColor,
                Fill = multiPointColor,
                StrokeThickness = 1
            };
            c.Children.Add(line);

            TextBlock numTextBlock = new TextBlock();
            numTextBlock.Foreground = multiPointColor;
            numTextBlock.Background = Brushes.White;
            numTextBlock.FontFamily = new FontFamily("Arial");
            numTextBlock.FontSize = 12;
            numTextBlock.Text = num.ToString();
            // Measuring with unlimited space gives DesiredSize before layout, and half of that
            // width centres the text on the line.
            numTextBlock.Measure(new Size(double.MaxValue, double.MaxValue));
            double width = numTextBlock.DesiredSize.Width / 2;
            c.Children.Add(numTextBlock);
            Canvas.SetBottom(numTextBlock, 33);
            Canvas.SetLeft(numTextBlock, center - width);
            if (edgeUsed)
            {
                numTextBlock.Foreground = new SolidColorBrush(Colors.Red);
            }
            return c;
        }

        /// <summary>
        /// Gets the start date and the final date for a given production for a given case and scenario
        /// Also the index offset for that product
        /// </summary>
        /// <param name="prodDataCls"></param>
        /// <param name="dateOffset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private static bool GetDateOffset(HistDataCls prodDataCls, ref int dateOffset, ref int count)
        {
            // Picks the fit window from edges in the history. It reads values and dates, takes
            // natural logs, smooths and finds edges, and takes a window from GetBothIndexes.
            // dateOffset moves to the last MaxDatapoints samples when the window is longer, so
            // start 10, end 80 and a cap of 48 give 32. Any exception returns false.
            try
            {
                double[] monthly = GetTableData(prodDataCls);
                DateTime[] monthYear = GetTableMonth(prodDataCls);

                // Values at or below zero become 0 in the log series.
                double[] log = LogOrZero(monthly);

                double[] filteredCurve;

                if (UseLog)
                {
                    filteredCurve = AnalyzeEdge(log);
                }
                else //- Use Linear
                {
                    filteredCurve = AnalyzeEdge(monthly);
                }

                // The last sample index is always added as a final edge.
                int[] edges = GetEdgeDates(monthYear, filteredCurve);

                int startIndex, endIndex;

                GetBothIndexes(monthly.Length - 1, edges, out startIndex, out endIndex);

                GetDataSet(monthly, startIndex, endIndex);

                // The trim needs a cap above 1 and enough room so that the new offset stays at or
                // after the start edge.
                if (((endIndex - startIndex) > MaxDatapoints) && ((endIndex - MaxDatapoints) >= startIndex) && (MaxDatapoints > 1))
                {
                    dateOffset = (endIndex - MaxDatapoints);
                }
                else
                {
                    dateOffset = startIndex;
                }

                // Edge-to-edge windows count up to and including the end edge; otherwise the count
                // stops two before the end of the series.
                if (EdgeToEdge == true)
                {
                    count = endIndex + 1;
                }
                else
                {
                    count = monthly.Length - 2;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Values pass through a DataTable whose columns were added without a type, so they are
        /// stored as strings and converted back here.
        /// </summary>
        private static double[] GetTableData(HistDataCls prodDataCls)
        {
            DataTable curProdData = FillDataTable(prodDataCls);

            int rows = curProdData.Rows.Count;
            double[] monthly = new double[rows];

            for (int i = 0; i < rows; i++)
            {
                DateTime date = Convert.ToDateTime(curProdData.Rows[i]["Date"]);

                // The date read on each row is not used.
                monthly[i] = Convert.ToDouble(curProdData.Rows[i]["Value"]);
            }
            return monthly;
        }

        private static DateTime[] GetTableMonth(HistDataCls prodDataCls)
        {
            DataTable curProdData = FillDataTable(prodDataCls);

            int rows = curProdData.Rows.Count;
            DateTime[] monthly = new DateTime[rows];

            for (int i = 0; i < rows; i++)
            {
                DateTime date = Convert.ToDateTime(curProdData.Rows[i]["Date"]);

                monthly[i] = Convert.ToDateTime(curProdData.Rows[i]["Date"]);
            }
            return monthly;
        }

        /// <summary>
        /// Columns added by name only default to string, so each date and value is stored as text.
        /// </summary>
        private static DataTable FillDataTable(HistDataCls prodDataCls)
        {
            DataTable curProdData = new DataTable();
            curProdData.Columns.Add("Date");
            curProdData.Columns.Add("Value");

            for (int i = 0; i < prodDataCls.Count; i++)
            {
                DataRow row = curProdData.NewRow();

                row["Date"] = prodDataCls[i].prodDate;

                row["Value"] = prodDataCls[i].prodValue;
                curProdData.Rows.Add(row);
            }

            return curProdData;
        }

        private static double[] LogOrZero(double[] data)
        {
            double[] list = new double[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] <= 0)
                {
                    list[i] = 0;
                }
                else
                {
                    // Natural log; for example, e² gives 2.
                    list[i] = Math.Log(data[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// Smooths the series with the first derivative of a Gaussian, so edges show up as peaks.
        /// It then marks local extremes at the fourth threshold and scale.
        /// </summary>
        private static double[] AnalyzeEdge(double[] log)
        {
            double[] thresholds = new double[] { T1, T2, T3, T4 };
            double[] scales = new double[] { S1, S2, S3, S4 };

            double[] curve = CreateGaussScaleSpace(log, 1, scales);

            return FindLocalExtrema(curve, thresholds[3], scales[3]);
        }

        /// <summary>
        /// Convolves the series with a Gaussian-derivative kernel. Each end is padded by the kernel
        /// length with copies of its edge value, the padded series is convolved by FFT, and the
        /// centred slice of the original length is returned. The series must not be empty.
        /// </summary>
        private static double[] CreateGaussScaleSpace(double[] log, int dev, double[] scales)
        {
            double[] curve = new double[log.Length];
            double[] gauss = GaussianKernel1D(scales[scales.Length - 1], dev);

            double[] expLog = new double[log.Length + (2 * gauss.Length)];

            // Repeating the first and last values keeps the ends from looking like steps to zero.
            for (int i = 0; i < expLog.Length; i++)
            {
                if (i < gauss.Length)
                {
                    expLog[i] = log[0];
                }
                else if (i >= gauss.Length && i < expLog.Length - gauss.Length)
                {
                    expLog[i] = log[i - gauss.Length];
                }
                else
                {
                    expLog[i] = log[log.Length - 1];
                }
            }

            double[] convolution = Fft(expLog, gauss);

            // Example: 20 samples and a kernel of 7 give 34 padded samples and a start of (34 + 7
            // − 1 − 20) / 2 = 10, so curve[i] = convolution[i + 9].
            int start = ((expLog.Length + gauss.Length - 1) - log.Length) / 2;
            for (int i = 0; i < log.Length; i++)
            {
                curve[i] = convolution[i + start - 1];
            }

            return curve;
        }

        /// <summary>
        /// Marks samples that are local maxima within ±s samples. The test runs once on data
        /// divided by its maximum and once on data divided by its minimum, and each sample gets 0,
        /// 1 or 2. Samples within the window of either end stay 0.
        /// </summary>
        private static double[] FindLocalExtrema(double[] data, double threshold, double s)
        {
            // Convert.ToInt32 rounds half to even, so a scale of 2.5 gives a window of 2.
            int window = Convert.ToInt32(s);
            double[] noiseRed = new double[data.Length];
            double[] normData = new double[data.Length];

            for (int i = 0; i < data.Length; i++)
            {
                noiseRed[i] = data[i] / data.Max();
                normData[i] = data[i] / data.Min();
            }

            double[] maxima = new double[data.Length];
            double[] minima = new double[data.Length];

            // Each window holds 2·window + 1 samples, and its maximum is stored for the sample at
            // its centre.
            for (int i = window; i < data.Length - window; i++)
            {
                double[] range = new double[(2 * window) + 1];
                Array.Copy(noiseRed, i - window, range, 0, (2 * window) + 1);
                maxima[i] = range.Max();

                Array.Copy(normData, i - window, range, 0, (2 * window) + 1);
                minima[i] = range.Max();
            }

            int[] posList = new int[data.Length];
            int[] negList = new int[data.Length];
            double[] bothList = new double[data.Length];

            for (int i = window; i < data.Length - window; i++)
            {
                if (noiseRed[i] >= threshold && noiseRed[i] >= maxima[i])
                {
                    posList[i] = 1;
                }
                else
                {
                    posList[i] = 0;
                }

                if (normData[i] >= threshold && normData[i] >= minima[i])
                {
                    negList[i] = 1;
                }
                else
                {
                    negList[i] = 0;
                }

                // GetEdgeDates keeps only samples whose sum is exactly 1.
                bothList[i] = posList[i] + negList[i];
            }
            return bothList;
        }

        /// <summary>
        /// Builds a sampled Gaussian, multiplied by the Hermite factor for derivative order dev (0
        /// to 4). sigma = sqrt(scale / 2π), and the width is 6·ceil(sigma) + 1. For example, scale
        /// 4 gives sigma 0.798, width 7, and a centre at the fourth position.
        /// </summary>
        private static double[] GaussianKernel1D(double scale, int dev)
        {
            int kernelWidth = 3;
            double sigma = Math.Sqrt(scale / (2 * Math.PI));

            int[] range = new int[Convert.ToInt32((2 * kernelWidth * Math.Ceiling(sigma)) + 1)];
            for (int i = 0; i < range.Length; i++)
            {
                range[i] = i + 1;
            }

            // The positions run from 1, and the mean is the middle position.
            double mean = range[Convert.ToInt32(Math.Ceiling(Convert.ToDouble(range.Length) / 2) - 1)];

            double[,] deriv = new double[5, range.Length];
            double[] kernel = new double[range.Length];

            for (int i = 0; i < range.Length; i++)
            {
                deriv[0, i] = 1;
                deriv[1, i] = -((range[i] - mean) / Math.Pow(sigma, 2));
                deriv[2, i] = (Math.Pow(range[i] - mean, 2) - Math.Pow(sigma, 2)) / Math.Pow(sigma, 4);
                deriv[3, i] = -(Math.Pow(range[i] - mean, 3) - 3 * Math.Pow(sigma, 2) * (range[i] - mean)) / Math.Pow(sigma, 6);
                deriv[4, i] = (Math.Pow(range[i] - mean, 4) - 6 * Math.Pow(sigma, 2) * Math.Pow(range[i] - mean, 2) + 3 * Math.Pow(sigma, 4)) / Math.Pow(sigma, 8);

                // The Gaussian density is multiplied by the chosen derivative factor.
                kernel[i] = ((1 / (sigma * Math.Sqrt(2 * Math.PI))) * Math.Exp(-Math.Pow(range[i] - mean, 2) / (2 * Math.Pow(sigma, 2)))) * deriv[dev, i];
            }
            return kernel;
        }

        /// <summary>
        /// Convolves two series by FFT. Both are zero-padded to the next power of two at least as
        /// long as the longer input, transformed, multiplied point by point and transformed back,
        /// and the real parts are returned. For example, lengths 34 and 7 give 64, enough for the
        /// full 40-sample linear result without wraparound.
        /// </summary>
        private static double[] Fft(double[] d0, double[] g0)
        {
            int power = Convert.ToInt32(Math.Pow(2, Math.Ceiling(Math.Log(Math.Max(d0.Length, g0.Length), 2))));

            double[] convolution = new double[power];
            double[] data = new double[power];
            double[] gauss = new double[power];


            for (int i = 0; i < power; i++)
            {
                if (i < d0.Length) { data[i] = d0[i]; }
                if (i > d0.Length) { data[i] = 0; }
                if (i < g0.Length) { gauss[i] = g0[i]; }
                if (i > d0.Length) { gauss[i] = 0; }
            }

            // The complex arrays interleave real and imaginary parts, so they are twice the padded
            // length.
            double[] complData = new double[power * 2];
            double[] complGauss = new double[power * 2];
            double[] complConv = new double[power * 2];


            for (int i = 0; i < data.Length; i++)
            {
                complData[2 * i] = data[i];
                complData[(2 * i) + 1] = 0;
            }

            for (int i = 0; i < gauss.Length; i++)
            {
                complGauss[2 * i] = gauss[i];
                complGauss[(2 * i) + 1] = 0;
            }

            FFT(complData, true);
            FFT(complGauss, true);

            // Complex product (a + bi)(c + di) = (ac − bd) + (ad + bc)i, computed for each
            // frequency.
            for (int i = 0; i < power; i++)
            {
                complConv[2 * i] = (complData[2 * i] * complGauss[2 * i]) - (complData[(2 * i) + 1] * complGauss[(2 * i) + 1]);
                complConv[(2 * i) + 1] = (complData[2 * i] * complGauss[(2 * i) + 1]) + (complData[(2 * i) + 1] * complGauss[2 * i]);
            }

            FFT(complConv, false);

            // Only the real part is kept, because both inputs were real.
            for (int i = 0; i < power; i++)
            {
                convolution[i] = complConv[2 * i];
            }

            return convolution;
        }

        /// <summary>
        /// Keeps the indices whose edge value is exactly 1 and always appends the last date index,
        /// so the result has at least one entry.
        /// </summary>
        private static int[] GetEdgeDates(DateTime[] dt, double[] ed)
        {
            List<int> Edge = new List<int>();
            for (int i = 0; i < ed.Length; i++)
            {
                if (ed[i] == 1)
                {
                    Edge.Add(i);
                }
            }

            Edge.Add(dt.Count() - 1);

            return Edge.ToArray();
        }

        /// <summary>
        /// Walks adjacent edge pairs from the end toward the front and returns the first pair at
        /// least Datapoints apart. For example, edges 3, 10, 30, 35 with 12 reject the pair 30 and
        /// 35 (gap 5) and return 10 and 30. With no such pair it uses the first edge and the last
        /// index, and sets EdgeToEdge false.
        /// </summary>
        private static bool GetBothIndexes(int lastIndexPossible, int[] edgeidx, out int startidx, out int endidx)
        {
            int hI = Datapoints;
            int minidx = 0;
            int maxidx = 0;

            for (int i = edgeidx.Length - 1; i > 0; i--)
            {
                if (i == edgeidx.Length && lastIndexPossible - edgeidx[i] >= hI)
                {
                    startidx = edgeidx[i];
                    endidx = lastIndexPossible;
                    EdgeToEdge = false;
                    return true;
                }
                else if (Math.Abs(edgeidx[i] - edgeidx[i - 1]) >= hI)
                {
                    // This branch leaves EdgeToEdge at whatever value it already had.
                    minidx = edgeidx[i - 1];
                    maxidx = edgeidx[i];
                    startidx = minidx;
                    endidx = maxidx;
                    return true;
                }
            }
            startidx = edgeidx[0];
            endidx = lastIndexPossible;
            EdgeToEdge = false;
            return true;
        }

        /// <summary>
        /// Copies the inclusive slice from start to end, so it holds end − start + 1 values.
        /// </summary>
        private static double[] GetDataSet(double[] monthly, int start, int end)
        {
            int tempCount = 0;

            double[] newArr = new double[end - start + 1];

            for (int i = start; i <= end; i++)
            {
                newArr[tempCount] = monthly[i];
                tempCount++;
            }

            return newArr;
        }

        #endregion

        #region FFT
        /// <summary>
        /// Sign state shared by the FFT routines. FFT sets B to −1, and Scale then sets A = −B = 1,
        /// which in turn sets the scale factors.
        /// </summary>
        private static int A { get; set; }
        private static int B { get; set; }

        /// <summary>
        /// Reorders interleaved real and imaginary pairs into bit-reversed index order, two pairs
        /// per pass. i and j advance through the reversed and natural counters until j reaches n.
        /// </summary>
        private static void Reverse(double[] data, int n)
        {
            int i = 0;
            int j = 0;

            //	bit-reversal
            int m = n >> 1;
            while (true)
            {
                double d = data[i + 2];
                data[i + 2] = data[j + n];
                data[j + n] = d;

                d = data[i + 3];
                data[i + 3] = data[j + n + 1];
                data[j + n + 1] = d;

                if (i > j)
                {
                    d = data[i];
                    data[i] = data[j];
                    data[j] = d;

                    d = data[i + 1];
                    data[i + 1] = data[j + 1];
                    data[j + 1] = d;

                    d = data[i + n + 2];
                    data[i + n + 2] = data[j + n + 2];
                    data[j + n + 2] = d;

                    d = data[i + n + 3];
                    data[i + n + 3] = data[j + n + 3];
                    data[j + n + 3] = d;
                }
                j += 4;
                if (j >= n) break;
                int mmax = m;
                while (i >= mmax)
                {
                    i -= mmax;
                    mmax >>= 1;
                }
                i += mmax;
            }
        }

        /// <summary>
        /// In-place radix-2 transform of interleaved complex data: bit reversal first, then
        /// butterfly stages whose twiddle factor is rotated by the angle ±π / i. Forward uses the
        /// angle sign B = −1. Scale runs at the end.
        /// </summary>
        private static void FFT(double[] data, bool forward)
        {
            // complex array of the form {real, imag, real, imag, ...}
            // assumes data.length is a power of 2
            int n = data.Length;
            // n & (n − 1) is zero only for powers of two, so, for example, 128 passes and 96
            // throws.
            if ((n & (n - 1)) != 0)
            {
                throw new ArgumentException("data length " + n + " in FFT is not a power of 2");
            }
            // n becomes the number of complex values.
            n = n >> 1;
            Reverse(data, n);
            B = -1; //	conjugate input array

            double Ha = forward ? B : -B;
            for (int i = 1; n > i; i = i << 1)
            {
                int j = i << 1;
                double thet = Ha * Math.PI / i;
                double wi = 1.0;
                double wr = 0.0;
                double wpr = (double)Math.Cos(thet);
                double wpi = (double)Math.Sin(thet);
                for (int m = 0; m < j; m = m + 2)
                {
                    // Each butterfly combines the entry at mn with the one j positions later,
                    // using the current twiddle factor.
                    for (int mn = m; mn < (n << 1); mn = mn + (j << 1))
                    {
                        int mx = mn + j;
                        double tempr = wi * data[mx] - wr * data[mx + 1];
                        double tempi = wr * data[mx] + wi * data[mx + 1];
                        data[mx] = data[mn] - tempr;
                        data[mx + 1] = data[mn + 1] - tempi;
                        data[mn] = data[mn] + tempr;
                        data[mn + 1] = data[mn + 1] + tempi;
                    }
                    double wki = wi;
                    // Rotates the twiddle factor by the stage angle, using the cosine and sine
                    // computed before the loop.
                    wi = wi * wpr - wr * wpi;
                    wr = wr * wpr + wki * wpi;
                }
            }

            // With A equal to 1 a forward pass is left unscaled, while an inverse pass is divided
            // by n, for example by 64.
            Scale(data, n, forward);
        }

        /// <summary>
        /// Same transform as FFT, but the twiddle factors come from precomputed cosine and sine
        /// tables, with the sine's sign set by B and the direction.
        /// </summary>
        private static void TableFFT(double[] data, bool forward)
        {
            //
            // complex array of the form {real, imag, real, imag, ...}
            // assumes data.length is a power of 2
            //
            int n = data.Length;

            if ((n & (n - 1)) != 0)
            {
                throw new ArgumentException("data length " + n + " in FFT is not a power of 2");
            }

            // switch from the number of complex data pairs to the number of real data
            n = n >> 1;
            Reverse(data, n);

            // The tables are rebuilt whenever the transform size differs from the size they were
            // made for.
            if (cosTable == null || cosTable.Length != n)
            {
                Initialize(n);
            }

            double theta = B * (forward ? 1 : -1);
            int mmax, istep;
            int j = 0;
            for (mmax = 1; n > mmax; mmax = istep)
            {
                istep = mmax << 1;
                for (int i = 0; i < istep; i += 2)
                {
                    double wr = cosTable[j];
                    double wi = theta * sinTable[j++];

                    int mn;
                    for (mn = i; mn < (n << 1); mn += istep << 1)
                    {
                        int mx = mn + istep;

                        double tempr = wr * data[mx] - wi * data[mx + 1];
                        double tempi = wi * data[mx] + wr * data[mx + 1];

                        data[mx] = data[mn] - tempr;
                        data[mx + 1] = data[mn + 1] - tempi;
                        data[mn] += tempr;
                        data[mn + 1] += tempi;
                    }
                }
            }

            Scale(data, n, forward);
        }



        /// <summary>
        /// Real-input transform. The forward pass runs TableFFT and then splits the packed complex
        /// result using the pairs i and n/2 − i. The inverse pass reverses that split before an
        /// inverse TableFFT. Both passes scale by powers of 2 that depend on A.
        /// </summary>
        private static void RealFFT(double[] data, bool forward)
        {
            //
            // assumes data.length is a power of 2
            //
            int n = data.Length;

            if ((n & (n - 1)) != 0)
            {
                throw new ArgumentException("data length " + n + " in FFT is not a power of 2");
            }

            double flip = -1.0;

            if (forward)
            {
                TableFFT(data, true);
                flip = 1.0;

                // An A of 1 means no extra forward scale.
                if (A != 1)
                {
                    double sc = Math.Pow(2.0, (A - 1) / 2.0);
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] *= sc;
                    }
                }
            }

            // The half-angle twiddle e^(iθ), θ = ±2π / n, is advanced by one rotation for each
            // pair.
            double theta = B * (flip) * 2.0 * Math.PI / n;
            double wr = Math.Cos(theta);
            double wi = Math.Sin(theta);
            double e_r = wr;
            double e_i = wi;

            for (int i = 1; i <= n / 4; i++)
            {
                int j = n / 2 - i;

                double real1 = data[2 * j];
                double imag1 = data[2 * j + 1];

                double real2 = data[2 * i];
                double imag2 = data[2 * i + 1];

                double adjustment1R = (real2 - real1) * e_i;
                double adjustment1l = (imag2 + imag1) * e_r;
                double adjustment2R = (real2 - real1) * e_r;
                double adjustment2l = (imag2 + imag1) * e_i;

                double w_r = real2 + real1;
                double w_i = imag2 - imag1;

                data[2 * i] = 0.5 * (w_r + flip * (adjustment1R + adjustment1l));
                data[2 * i + 1] = 0.5 * (w_i + flip * (adjustment2l - adjustment2R));
                data[2 * j] = 0.5 * (w_r - flip * (adjustment1l + adjustment1R));
                data[2 * j + 1] = 0.5 * (flip * (adjustment2l - adjustment2R) - w_i);

                double tempR = e_r;
                e_r = e_r * wr - e_i * wi;
                e_i = tempR * wi + e_i * wr;
            }

            // The DC and Nyquist terms sit together in the first two slots and are unpacked as
            // their sum and their difference.
            if (forward)
            {
                double tempForward = data[0];
                data[0] = data[0] + data[1];
                data[1] = tempForward - data[1];
            }
            else
            {
                double tempNotForward = data[0];
                data[0] = 0.5 * (tempNotForward + data[1]);
                data[1] = 0.5 * (tempNotForward - data[1]);
                TableFFT(data, false);

                double inverseScale = Math.Pow(2.0, -((double)A + 1) / 2.0) * 2.0;
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] *= inverseScale;
                }
            }
        }

        /// <summary>
        /// Applies the normalisation chosen by A. A forward pass is scaled by n^((A − 1)/2), an
        /// inverse pass by n^(−(A + 1)/2). With A = 1 that means no forward scale and an inverse
        /// divided by n.
        /// </summary>
        private static void Scale(double[] data, int n, bool forward)
        {
            // A is set from B here, so it changes only when B does.
            A = -B;

            if (forward && A != 1.0)
            {
                double sc = Math.Pow(n, (A - 1) / 2.0);
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] *= sc;
                }
            }

            if (!forward && A != -1.0)
            {
                double sc = Math.Pow(n, -(double)(A + 1) / 2.0);
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] *= sc;
                }
            }
        }

        /// <summary>
        /// Fills the twiddle tables stage by stage, for mmax = 1, 2, 4 and so on below size. Each
        /// stage writes mmax entries, so size 8 fills stages 1, 2 and 4, a total of 7 entries.
        /// </summary>
        private static void Initialize(int size)
        {
            cosTable = new double[size];
            sinTable = new double[size];
            int mmax;
            int istep;
            int j = 0;
            for (mmax = 1; size > mmax; mmax = istep)
            {
                istep = mmax << 1;
                double theta = Math.PI / mmax;
                double wr = 1.0;
                double wi = 0.0;
                // wpi = −2·sin²(θ/2) = cos θ − 1, which keeps the recurrence exact when θ is
                // small.
                double wpr = Math.Sin(theta);
                double wpi = Math.Sin(0.5 * theta);
                wpi = -2.0 * wpi * wpi;

                for (int i = 0; i < istep; i += 2)
                {
                    cosTable[j] = wr;
                    sinTable[j++] = wi;

                    double wtemp = wr;
                    // Adds wpi and wpr terms to the current value, which rotates (wr, wi) by θ:
                    // the new wr is wr·cos θ − wi·sin θ.
                    wr = wr * wpi - wi * wpr + wr;
                    wi = wi * wpi + wtemp * wpr + wi;
                }
            }
        }
        #endregion
        #endregion
    }
}
