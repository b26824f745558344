#pragma warning disable CS0108 // Hides inherited member

using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Data;
using System.Windows.Media;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Graphics.Projections;
using PRIVARA.PhdSql;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.GraphPrint;
using F = System.Windows.Controls;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel : NotifiableDataViewModel
    {
        public static string GlobalBetaBendHotKey
        {
            get { return _globalBetaBendHotKey; }
            set
            {
                // The static setter refreshes the hotkey label on every open graph. The beta-bend
                // key also refreshes the selected segment editor's label.
                _globalBetaBendHotKey = value;
                // update all graphs with the new value
                foreach (GraphViewModel g in GraphManager.Graphs)
                    g.RaisePropertyChanged("BetaBendHotKey");

                if (GraphManager.Editor.SelectedSegmentEditor is SegmentEditorViewModel spe)
                    spe.OnBetaBendLabelChanged();
            }
        }

        public static string GlobalSelectPreviousSegmentHotKey
        {
            get { return _globalSelectPreviousSegmentHotKey; }
            set
            {
                _globalSelectPreviousSegmentHotKey = value;
                // update all graphs with the new value
                foreach (GraphViewModel g in GraphManager.Graphs)
                    g.RaisePropertyChanged("SelectPreviousSegmentHotKey");
            }
        }

        public static string GlobalSelectNextSegmentHotKey
        {
            get { return _globalSelectNextSegmentHotKey; }
            set
            {
                _globalSelectNextSegmentHotKey = value;
                // update all graphs with the new value
                foreach (GraphViewModel g in GraphManager.Graphs)
                    g.RaisePropertyChanged("SelectNextSegmentHotKey");
            }
        }

        /// <summary>
        /// These instance wrappers exist so that bindings can see the shared static values, which
        /// have no change notification of their own.
        /// </summary>
        public string BetaBendHotKey => GlobalBetaBendHotKey;
        public string SelectPreviousSegmentHotKey => GlobalSelectPreviousSegmentHotKey;
        public string SelectNextSegmentHotKey => GlobalSelectNextSegmentHotKey;

        #region Context Menu Properties and Methods
        // moving to graphviewmodel so all context menu controls pull from same properties
        public DelegateCommand EOPCmd { get; private set; }
        public ICommand NextSegmentCmd
        {
            get; set;
        }
        public ICommand PreviousSegmentCmd
        {
            get; set;
        }

        public ICommand HorizLockCmd
        {
            get; set;
        }
        public ICommand VertLockCmd
        {
            get; set;
        }
        public ICommand LockPointsCmd
        {
            get; set;
        }

        //current code delegates these commands to GraphManager.Editor, so just defining here
        public DelegateCommand DeleteCurrentSegmentCommand
        {
            get { return GraphManager.Editor.DeleteCurrentSegmentCommand; }
        }
        public DelegateCommand DeleteCurrentToLastSegmentsCommand
        {
            get { return GraphManager.Editor.DeleteCurrentToLastSegmentsCommand; }
        }
        public System.Windows.Visibility DeleteCurrentToLastSegmentsVisibility
        {
            get
            {
                // Each delete menu item is collapsed rather than disabled when its editor command
                // cannot execute.
                if (!DeleteCurrentToLastSegmentsCommand.CanExecute(null))
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }
        public DelegateCommand DeleteStartToCurrentSegmentCommand
        {
            get { return GraphManager.Editor.DeleteStartToCurrentSegmentCommand; }
        }
        public System.Windows.Visibility DeleteStartToCurrentSegmentVisibility
        {
            get
            {
                if (!DeleteStartToCurrentSegmentCommand.CanExecute(null))
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }
        public DelegateCommand DeleteAllSegmentsOnProductCommand
        {
            get { return GraphManager.Editor.DeleteAllSegmentsOnProductCommand; }
        }
        public System.Windows.Visibility DeleteAllSegmentsOnProductVisibility
        {
            get
            {
                if (!DeleteAllSegmentsOnProductCommand.CanExecute(null))
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }
        public DelegateCommand DeleteSegmentsOnAllProductsCommand
        {
            get { return GraphManager.Editor.DeleteSegmentsOnAllProductsCommand; }
        }
        public System.Windows.Visibility DeleteSegmentsOnAllProductsVisibility
        {
            get
            {
                if (!DeleteSegmentsOnAllProductsCommand.CanExecute(null))
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }
        public ICommand BetaBendCmd
        {
            get; set;
        }
        public ICommand DeleteSelectedCasesCmd
        {
            get; set;
        }
        public ICommand DeleteSelectedCasesAndRecompileCmd
        {
            get; set;
        }
        public ICommand DeselectCasesCmd
        {
            get; set;
        }

        public DelegateCommand TruncateSegmentStartCmd { get; private set; }
        public DelegateCommand TruncateSegmentEndCmd { get; private set; }

        public bool EnableNextSegment
        {
            get
            {
                try
                {
                    // The next segment is enabled only when the selection is before the last
                    // segment. Any exception from the editor disables it.
                    if (GraphManager.Editor.SegmentCount > 0 &&
                        (GraphManager.Editor.SelectedSegmentIndex < (GraphManager.Editor.SegmentCount - 1)))
                        return true;
                }
                catch
                {
                    return false;
                }
                return false;
            }
        }
        public bool EnablePreviousSegment
        {
            get
            {
                try
                {
                    // The previous segment requires a selected index above 0, so the first
                    // segment disables it.
                    if (GraphManager.Editor.SegmentCount > 0
                    && (GraphManager.Editor.SelectedSegmentIndex > 0))
                        return true;
                }
                catch
                {
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Called from graphviewmodel when initializing commands which are tied to graph's context menu
        /// Connects the commands to methods
        /// </summary>
        private void InitializeMenuCommands()
        {
            EOPCmd = new DelegateCommand(MoveToEOP);
            // Segment navigation and case deletion reuse the commands held by GraphManager, so
            // every graph's context menu shares their state.
            NextSegmentCmd = GraphManager.Editor.SelectNextSegmentCommand;
            PreviousSegmentCmd = GraphManager.Editor.SelectPrecedingSegmentCommand;
            HorizLockCmd = new DelegateCommand(ToggleLock);
            LockPointsCmd = new DelegateCommand(ToggleLockPoints);
            VertLockCmd = new DelegateCommand(ToggleVerticalLock);
            BetaBendCmd = new DelegateCommand(ToggleBetaBendMode, CanToggleBFactorMode);
            DeleteSelectedCasesCmd = GraphManager.DeleteSelectedCasesCommand;
            DeleteSelectedCasesAndRecompileCmd = GraphManager.DeleteSelectedCasesAndRecompileCommand;
            DeselectCasesCmd = GraphManager.DeselectAllCasesCommand;
            ShowHideQRefLineCmd = new DelegateCommand(ShowHideQRefLine);
            ShowHideHRefLineCmd = new DelegateCommand(ShowHideHRefLine);
            ShowHideURefLineCmd = new DelegateCommand(ShowHideURefLine);
            ShowHideQIndicatorCmd = new DelegateCommand(ShowHideQIndicator);
            ShowHideHIndicatorCmd = new DelegateCommand(ShowHideHIndicator);
            ShowHideUIndicatorCmd = new DelegateCommand(ShowHideUIndicator);
            ClearQRefLineCmd = new DelegateCommand(ClearQRefLine);
            ClearHRefLineCmd = new DelegateCommand(ClearHRefLine);
            ClearURefLineCmd = new DelegateCommand(ClearURefLine);
            ChangeIndicatorSourceCmd = new DelegateCommand<string>(ChangeIndicatorSource);
            TruncateSegmentStartCmd = new DelegateCommand(TruncateSegmentStart);
            TruncateSegmentEndCmd = new DelegateCommand(TruncateSegmentEnd);

            // The reference-line menu text and indicator check states are set once all commands
            // exist, so the menu does not start out stale.
            UpdateReferenceLineMenus();
            SetIndicatorMenuItemCheckStates();
        }
        #endregion

        #region Context Menu Properties and Methods
        // moving to graphviewmodel so all context menu controls pull from same properties
        public string HotEventContextMenuHorizText
        {
            get
            {
                // The cast to object forces a reference null check, bypassing any overloaded
                // equality operator on the editor type.
                if (GraphManager.Editor != null)
                {
                    // The horizontal lock item reads VertMoveOnly, because locking horizontal
                    // movement leaves only vertical moves. The vertical item mirrors this with
                    // HorzMoveOnly.
                    if (GraphManager.Editor.VertMoveOnly)
                    {
                        return UIResources.HotPointContextMenuUnlockHorizontal;
                    }
                    else
                    {
                        return UIResources.HotPointContextMenuLockHorizontal;
                    }
                }
                else
                {
                    return UIResources.HotPointContextMenuLockHorizontal;
                }
            }
        }
        public string HotEventContextMenuVertText
        {
            get
            {
                if (GraphManager.Editor != null)
                {
                    if (GraphManager.Editor.HorzMoveOnly)
                    {
                        return UIResources.HotPointContextMenuUnlockVertical;
                    }
                    else
                    {
                        return UIResources.HotPointContextMenuLockVertical;
                    }
                }
                else
                {
                    return UIResources.HotPointContextMenuLockVertical;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the first product matching the given set of filter criteria.
        /// </summary>
        public GraphProductViewModel GetMatchingGraphProduct(
            int productId, GraphProdTypeEnum? productType = null, int? streamId = null,
            int? streamCategoryId = null, Stream_InterestEnum? streamInterest = null, int? completionId = null
            )
        {
            // Each filter narrows the previous result, and an empty result returns null at once. A
            // null filter argument means that criterion is not applied.
            var query = Products
                .Where(p => p.ProductId == productId)
                .ToList();
            if (!query.Any())
            {
                // not found! match product id was not found in this graph
                return null;
            }

            if (productType.HasValue)
            {
                query = query
                    .Where(p => p.ProductDataType == productType.Value)
                    .ToList();
                if (!query.Any())
                {
                    // not found!
                    return null;
                }
            }

            if (completionId.HasValue)
            {
                // completion id only applies to production data products
                if (productType == null || productType == GraphProdTypeEnum.MonthlySched)
                {
                    query = query
                        .Where(p => p.CompletionId == completionId.Value)
                        .ToList();
                    if (!query.Any())
                    {
                        //  not found!
                        return null;
                    }
                }
            }

            if (streamId.HasValue)
            {
                query = query
                    .Where(p => p.StreamId == streamId.Value)
                    .ToList();
                if (!query.Any())
                {
                    //not found!
                    return null;
                }
            }

            if (streamCategoryId.HasValue)
            {
                query = query
                    .Where(p => p.StreamCategoryId == streamCategoryId.Value)
                    .ToList();
                if (!query.Any())
                {
                    //not found!
                    return null;
                }
            }

            if (streamInterest.HasValue)
            {
                query = query
                    .Where(p => p.StreamInterest == streamInterest.Value)
                    .ToList();
                if (!query.Any())
                {
                    //not found!
                    return null;
                }
            }

            if (!query.Any())
            {
                //not found
                return null;
            }

            // When several products still match, the first in Products order wins.
            return query.First();
        }

        /// <summary>
        /// gets the current GraphProductViewModel whose ProductId property equals productId parameter.
        /// The better of the products sharing the same productId will be returned.
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public GraphProductViewModel GetProductById(int productId)
        {
            GraphProductViewModel retVal = null;
            var query = Products.Where(p => p.ProductId == productId).ToList();
            if (query.Any())
            {
                if (query.Count > 1)
                {
                    // more than one product found with this id
                    // favor the segment editor product
                    retVal = query.FirstOrDefault(p => p.SupportsSegmentEditing);
                }
                if (retVal == null)
                {
                    // no segment editing!, just return the first
                    retVal = query.First();
                }
            }
            return retVal;
        }

        public System.Windows.Media.Brush GetProductColor(GraphProductViewModel product, bool isDaily = false)
        {
            // Every output mode other than Display uses the print colors.
            if (Output != GraphOutputMode.Default)
            {
                // print
                return product.GetPrintColor(isDaily);
            }
            else
            {
                // display
                return product.GetProductColor(isDaily);
            }
        }

        #region Axis Methods
        /// <summary>
        /// Returns true if the Y-Axis is linear for the current graph type; false of the Y-Axis is log for the current graph type.
        /// Note, this method cannot be used for a graph that only contains a virtual rate data IE for estimating the reserves.
        /// </summary>
        public bool IsYAxisLinear()
        {
            // Only cartesian and cartLog count as linear on Y; semilog and loglog count as log. An
            // unlisted graph type is neither.
            switch (GraphType)
            {
                case GraphTypeEnum.cartesian:
                case GraphTypeEnum.cartLog:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the Y-Axis is log for the current graph type; false if the Y-Axis is linear for the current graph type.
        /// Note, this method cannot be used for a graph that only contains a virtual rate data IE for estimating the reserves.
        /// </summary>
        public bool IsYAxisLog()
        {
            return IsYAxisLog(GraphType);
        }

        /// <summary>
        /// Returns true if the Y-Axis is log for the given graph type; false if the Y-Axis is linear for the given graph type.
        /// Note, this method cannot be used for a graph that only contains a virtual rate data IE for estimating the reserves.
        /// </summary>
        public static bool IsYAxisLog(GraphTypeEnum graphType)
        {
            switch (graphType)
            {
                case GraphTypeEnum.semilog:
                case GraphTypeEnum.loglog:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the X-Axis is linear for the current graph type; false of the X-Axis is log for the current graph type.
        /// </summary>
        public bool IsXAxisLinear()
        {
            return IsXAxisLinear(GraphType);
        }

        /// <summary>
        /// Returns true if the X-Axis is linear for the current graph type; false of the X-Axis is log for the current graph type.
        /// </summary>
        public static bool IsXAxisLinear(GraphTypeEnum graphType)
        {
            // Only cartesian and semilog count as linear on X; loglog and cartLog count as log.
            switch (graphType)
            {
                case GraphTypeEnum.cartesian:
                case GraphTypeEnum.semilog:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the X-Axis is log for the current graph type; false if the X-Axis is linear for the current graph type.
        /// </summary>
        public bool IsXAxisLog()
        {
            return IsXAxisLog(GraphType);
        }

        /// <summary>
        /// Returns true if the X-Axis is log for the given graph type; false if the X-Axis is linear for the given graph type.
        /// </summary>
        public static bool IsXAxisLog(GraphTypeEnum graphType)
        {
            switch (graphType)
            {
                case GraphTypeEnum.loglog:
                case GraphTypeEnum.cartLog:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if this is a multi-well project; false if this is a single well or standard case.
        /// </summary>
        public bool IsMultiWell()
        {
            return !CaseData.IsStandardCase;
        }

        /// <summary>
        /// Converts theData to the corresponding value on the RTX axis.
        /// </summary>
        /// <param name="theDate"></param>
        /// <param name="startDate"></param>
        /// <returns></returns>
        public double DateToRTXPos(DateTime theDate, DateTime startDate, bool plottingHistory = false)
        {
            double theValue = 0;
            // Each axis style only produces a value for RT and TC graph styles. For any other
            // style, or an unlisted axis style, the result stays 0.
            if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MonthsOfs)
            {
                if ((GraphStyle == GraphStyleEnum.rateTime) || (GraphStyle == GraphStyleEnum.spaghettiPlot))
                {
                    if (IsXAxisLinear())
                    {
                        // The linear common-years position counts months from the start year plus
                        // a day fraction. For example, a start in 2020 and 15 Mar 2021 gives 12 +
                        // 2 + 15/DAYS_PER_MONTH. The start date's month and day are not
                        // subtracted.
                        theValue = (theDate.Year - startDate.Year) * GlobalConst.MONTHS_PER_YEAR + (theDate.Month - 1) + theDate.Day / GlobalConst.DAYS_PER_MONTH;
                    }
                    else
                    {
                        // On a log X axis the position is elapsed years plus 1, so the start date
                        // maps to 1 rather than 0, which a log scale cannot show.
                        theValue = ((theDate - startDate).TotalDays / GlobalConst.DAYS_PER_YEAR) + 1;
                    }
                }
            }
            if (GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysOfs)
            {
                if ((GraphStyle == GraphStyleEnum.rateTime) || (GraphStyle == GraphStyleEnum.spaghettiPlot))
                {
                    theValue = (theDate.Subtract(startDate).TotalDays);
                }
            }
            if (GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysSquared)
            {
                if ((GraphStyle == GraphStyleEnum.rateTime) || (GraphStyle == GraphStyleEnum.spaghettiPlot))
                {
                    theValue = Math.Pow(theDate.Subtract(startDate).TotalDays, 2);
                }
            }
            if (GraphData.RtAxisStyle == RTXAxisStyleEnum.SQRTDays)
            {
                if ((GraphStyle == GraphStyleEnum.rateTime) || (GraphStyle == GraphStyleEnum.spaghettiPlot))
                {
                    theValue = Math.Sqrt(theDate.Subtract(startDate).TotalDays);
                }
            }
            return theValue;
        }

        /// <summary>
        /// Converts RTXPos to the corresponding value in DateTime.
        /// </summary>
        /// <param name="xPos"></param>
        /// <param name="startDate"></param>
        /// <param name="rtAxisStyle"></param>
        /// <param name="isXAxisLinear"></param>
        /// <returns></returns>
        public static DateTime RTXPosToDate(double xPos, DateTime startDate, RTXAxisStyleEnum rtAxisStyle, bool isXAxisLinear)
        {
            try
            {
                // A NaN position maps to the start date instead of reaching AddDays.
                if (double.IsNaN(xPos))
                {
                    return startDate;
                }
                DateTime retVal = startDate;
                switch (rtAxisStyle)
                {
                    case RTXAxisStyleEnum.MonthsOfs:
                        if (isXAxisLinear)
                        {
                            // The whole part of xPos is added as months and the fraction becomes
                            // days less one. For example, 2.5 gives startDate plus 2 months plus
                            // (0.5 × DAYS_PER_MONTH − 1) days.
                            double years = Math.Truncate(xPos);
                            double fractionalMonths = xPos - years;
                            retVal = startDate.AddMonths((int)years);
                            double daysToIncrement;
                            // An exact integer position adds no days, so the "−1" day offset only
                            // applies to fractional positions.
                            if (Math.Abs(fractionalMonths) < double.Epsilon)
                            {
                                daysToIncrement = 0.0D;
                            }
                            else
                            {
                                daysToIncrement = fractionalMonths * GlobalConst.DAYS_PER_MONTH - 1;
                            }
                            retVal = retVal.AddDays(daysToIncrement);
                            // The "−1" day offset can push small positions before the start date,
                            // so the result is clamped to startDate.
                            if (retVal < startDate)
                                retVal = startDate;
                        }
                        else
                        {
                            // This is the inverse of the log-axis "+1" in DateToRTXPos: a position
                            // of 1 maps back to startDate.
                            retVal = startDate.AddDays((xPos - 1) * GlobalConst.DAYS_PER_YEAR);
                        }
                        break;
                    case RTXAxisStyleEnum.DaysOfs:
                        retVal = startDate.AddDays(xPos);
                        break;
                    case RTXAxisStyleEnum.DaysSquared:
                        // The inverse of a squared-days axis is the square root of the position.
                        // For example, 100 gives 10 days.
                        double daysForSqrRoot = Math.Sqrt(xPos);
                        retVal = startDate.AddDays(daysForSqrRoot);
                        break;
                    case RTXAxisStyleEnum.SQRTDays:
                        // The inverse of a square-root-days axis is the square. For example, 3
                        // gives 9 days.
                        double daysForSquare = Math.Pow(xPos, 2);
                        retVal = startDate.AddDays(daysForSquare);
                        break;
                }
                return retVal;
            }
            catch
            {
                // Any failure, such as an AddDays or AddMonths result outside the DateTime range,
                // returns the user's default date instead of throwing.
                return PRIVARA.Common.CurrentUser.DefaultDate;
            }
        }

        /// <summary>
        /// Converts theData to the corresponding value on the RCX axis, with regards to the user selected units for the RCX axis. Only applicable for history versus cumulative production graphs and
        /// rate vs cumulative production graphs.
        /// </summary>
        /// <param name="xCum"></param>
        /// <returns></returns>
        public double XCumToRCXPos(double xCum)
        {
            // GraphXUnits is a power of one thousand. For example, with GraphXUnits = 2, a
            // cumulative of 5,000,000 plots at 5.
            return xCum / Math.Pow(GlobalConst.ONE_THOUSAND, GraphXUnits);
        }

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="RCXPos"></param>
        /// <returns></returns>
        public double RCXPosToXCum(double RCXPos)
        {
            // This is the exact inverse of XCumToRCXPos, so the two must use the same GraphXUnits.
            return RCXPos * Math.Pow(GlobalConst.ONE_THOUSAND, GraphXUnits);
        }

        /// <summary>
        /// Returns true if theDate is critical for this graph product if user has selected "Graph Units" as days, and the selected day to month conversion is something other than normalized.
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static bool IsDateReqForGraphUnitConversion(GraphProductViewModel product)
        {
            // Only daily-plotted products under a non-normalized day-to-month setting need a date,
            // because only then do the day counts vary by month.
            if (product.DayFactor == DayFactorEnum.plotDaily)
            {
                if (SysPref.DayToMonthConversion == DaysToMonthsConversion.NormalizedMonth)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates the graphs min/max required to display the Y-Axis in "Graph Units".
        /// </summary>
        /// <param name="yMinMaxStd"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public static double YMinMaxToGraphUnits(double yMinMaxStd, GraphProductViewModel product)
        {
            // This is the same factor that GraphUnitsToYMinMax divides by, so the two are inverses
            // for a given product.
            return yMinMaxStd * product.YConversionFactor;
        }

        /// <summary>
        /// Calculates the standard units value for yMinMax/mult values in RCMinMax or any value set from the Y-Axis
        /// when the user is displaying the Y-Axis in "Graph Units".
        /// </summary>
        /// <param name="yGraphUnits"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public static double GraphUnitsToYMinMax(double yGraphUnits, GraphProductViewModel product)
        {
            return yGraphUnits / product.YConversionFactor;
        }

        /// <summary>
        /// Converts the SPU (yPos) to Standard Units Per Month (for standard rates).
        /// </summary>
        /// <param name="yPos"></param>
        /// <param name="product"></param>
        /// <param name="isNormalized"></param>
        /// <returns></returns>
        public static double YPosToMonthlyRate(double yPos, GraphProductViewModel product, bool isNormalized = true)
        {
            // The inverse flag is only honoured for normalized rates; otherwise the rate is
            // treated as a normal one.
            bool isInverse = false;
            if (isNormalized)
            {
                // note: product.IsInverseRate is always false if normalized isn't selected
                isInverse = product.IsInverseRate;
            }

            //convert to standard with the y conversion factor
            double monthlyRate = yPos / product.YConversionFactor;

            //if daily, then convert back from monthly to daily by multiplying (or dividing if inverse) by the factor
            if (product.DayFactor == DayFactorEnum.plotDaily)
            {
                // A daily position is scaled back to monthly with the fixed normalized month. It
                // does not use the date-dependent days that the MonthlyRateToYPos overloads use,
                // so round trips only match under NormalizedMonth.
                if (isInverse)
                    monthlyRate /= GlobalConst.DAYS_PER_MONTH;
                else
                    monthlyRate *= GlobalConst.DAYS_PER_MONTH;
            }
            return monthlyRate;
        }

        /// <summary>
        /// Converts the rate to graph units. Note: rates are assumed to be mulitiplied by the conversion factor as derived by
        /// UnitsCls.
        /// </summary>
        /// <param name="theRate"></param>
        /// <param name="drawAtDate"></param>
        /// <param name="product"></param>
        /// <param name="isNormalized"></param>
        /// <param name="prodRole"></param>
        /// <returns></returns>
        public double MonthlyRateToYPos(double theRate, DateTime drawAtDate, GraphProductViewModel product, bool isNormalized, ProdRoleEnum prodRole)
        {
            var dayFactor = product.DayFactor;
            var inverted = false;
            if (isNormalized)
                inverted = product.IsInverseRate;

            // Graph units are standard monthly units times YConversionFactor. A daily plot divides
            // further by the days for the draw date.
            var ypos = theRate * product.YConversionFactor;
            if (dayFactor == DayFactorEnum.plotDaily)
            {
                // dates are also used to get day for inverse rates

                ypos /= GetDays(product, drawAtDate);
            }
            return ypos;
        }

        /// <summary>
        /// Converts theRate to a position on the Y-Axis in "Graph Units". The values is assumed to be converted from Standard Units based on the mult value
        /// alone IE you will lose the day factor, normalized, and inverse rate information.
        /// Note: rates are assumed to be mulitiplied by the conversion factor as derived by
        /// UnitsCls.
        /// </summary>
        /// <param name="theRate"></param>
        /// <param name="product"></param>
        /// <param name="isNormalized"></param>
        /// <returns></returns>
        public double MonthlyRateToYPos(double theRate, GraphProductViewModel product, bool isNormalized = true, ProdRoleEnum prodRole = ProdRoleEnum.projection)
        {
            var dayFactor = product.DayFactor;
            var inverted = false;
            if (isNormalized)
                inverted = product.IsInverseRate;

            var ypos = theRate * product.YConversionFactor;
            if (dayFactor == DayFactorEnum.plotDaily)
            {

                // Without a real draw date, the user's default date is passed, so any
                // date-dependent day count comes from that date.
                ypos /= GetDays(product, CurrentUser.DefaultDate);
            }
            return ypos;
        }

        public double MonthlyRateToYPos(double theRate, GraphProductViewModel product, bool isNormalized, ProdRoleEnum prodRole, DateTime date)
        {
            var ypos = theRate * product.YConversionFactor;
            // In this overload, history rates divide by the date's day count and projection rates
            // divide by the fixed normalized month. Any other role is left monthly.
            if (GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerDay)
            {
                // baseunit 1 is daily
                // convert to daily

                // logic below from CalcForDailyGraph

                if (prodRole == ProdRoleEnum.history)
                {
                    ypos /= GetDays(product, date);
                }
                else if (prodRole == ProdRoleEnum.projection)
                {
                    ypos /= GlobalConst.DAYS_PER_MONTH;
                }
            }

            return ypos;
        }

        /// <summary>
        /// Sets the declmin property of the given relatedProduct based on the corresponding corporate default.
        /// </summary>
        /// <param name="corpProductId"></param>
        /// <param name="declMin"></param>
        public static void SetDefaultMinDecline(int corpProductId, ref double declMin)
        {
            // Only corporate product ids 1, 2 and 3 have defaults. Any other id leaves declMin
            // unchanged, which is why it is passed by ref.
            switch (corpProductId)
            {
                case (int)CorpProductsEnum.Gas:
                    declMin = SysPref.DeclMinGas;
                    break;
                case (int)CorpProductsEnum.Oil:
                    declMin = SysPref.DeclMinOil;
                    break;
                case (int)CorpProductsEnum.Water:
                    declMin = SysPref.DeclMinWater;
                    break;
            }
        }

        public string XAxisUnitString(int power = 0)
        {
            // Units text is produced only for RC graphs with a major phase product; otherwise an
            // empty string is returned.
            if (GraphStyle != GraphStyleEnum.rateCum)
            {
                return string.Empty;
            }
            var product = MajorPhaseProduct;
            if (product == null)
            {
                return string.Empty;
            }
            return UnitsCls.GetScaledUnits(power, UnitsCls.GetUnitID(UnitsCls.GetCurrentUnits(product.UnitsN, product.UnitsD)), 0);
        }

        public bool IsLinearRC(GraphProductViewModel product, SegmentViewModel segment, ForecastProductViewModel xAxisProduct)
        {
            if (GraphStyle != GraphStyleEnum.rateCum)
            {
                return false;
            }
            var xAxisProductId = xAxisProduct.ProductId;

            var drawYAxisPrecedence = GraphManager.ProjectionDrawXAxisPrecedence(product, xAxisProduct);
            switch (product.ProjectionBasis)
            {
                case ProjectionBasisEnum.TimeBased:  // plot by date
                    // A plot-by-time product is drawn linear only for a specified-decline
                    // exponential segment on a cartesian-linear graph whose X-axis product is the
                    // product itself.
                    if (IsYAxisLinear() && this.IsXAxisLinear() && (segment.SegmentType == Projection_TypesEnum.Proj_ARPS) && GraphUtil.IsExponential(segment.BFactor) && (xAxisProductId == product.ProductId))
                    {
                        // for plot by date products, the rc plotting must match the product (because we are drawing N as a function of Q and the curve INV(N) = F(Q))
                        // plot Y(Qrc)=Xcum in place of plotting Y(Q)=Qrc
                        if (drawYAxisPrecedence || segment.SegmentDate >= product.MaxHistoryDate || GraphManager.ProjectionDrawMode == RCProjDrawMode.xAxisPrecedenceWithShortCut)
                        {
                            return true;
                        }
                    }
                    break;
                case ProjectionBasisEnum.CumBased: // plot by cumulative
                    // A plot-by-cumulative product qualifies only when its cumulative X product is
                    // the graph's X-axis product. Hyperbolic and material balance segments also
                    // need both axes linear. Exponential segments need a log Y axis with a linear
                    // X axis.
                    if (product.CumXProd == xAxisProductId)
                    {
                        switch (segment.SegmentType)
                        {
                            case Projection_TypesEnum.Proj_MatBal:             // MBE
                            case Projection_TypesEnum.Proj_LinCum:               // hyperbolic
                                if (IsYAxisLinear() && this.IsXAxisLinear() && drawYAxisPrecedence)
                                {
                                    // plot Y(Qrc)=Y(Q) in place of plotting Q=Y(Qrc)
                                    // for plot by cum (or MBE) products, the rc plotting does not need to math the product, because we are drawing Q as a function of Qrc
                                    // in this case, swapping x and y axes because this is a normal adjusted rate vs cumulative curve
                                    return true;
                                }
                                break;
                            case Projection_TypesEnum.Proj_LogCum:             // exponential

                                if (this.IsYAxisLog() && this.IsXAxisLinear() && drawYAxisPrecedence)
                                {
                                    return true;
                                }
                                break;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Returns the segment that exists at xCumValue, theDate for product according to product.ProjectionBasis.
        /// </summary>
        /// <param name="xCumValue"></param>
        /// <param name="theDate"></param>
        /// <param name="product"></param>
        /// <param name="cumXProduct"></param>
        /// <returns></returns>
        public SegmentViewModel FindTheSegment(double xCumValue, DateTime theDate, GraphProductViewModel product, ForecastProductViewModel cumXProduct)
        {
            double cumAtSelDate = 0;
            switch (product.ProjectionBasis)
            {
                case ProjectionBasisEnum.TimeBased:
                    // no need for cumulative or productId because we plot the points from least to greatest
                    return GraphUtil.FindTheSegmentByDate(product, theDate);

                case ProjectionBasisEnum.CumBased:
                    //two cases to handle:
                    // 1) when the xCum is a xCum: x axis is the same xCum cumulative product
                    // 2) when the xCum axis is the cumulative product and the xCum is a date (like in RC graph)
                    if (MajorPhaseProductId == product.CumXProd)
                    {
                        //case 1
                        cumAtSelDate = xCumValue;
                    }
                    else
                    {
                        //case 2
                        if (!(ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.SpecifiedDate, theDate, cumXProduct.ProjHasPrecedence, ref cumAtSelDate)))
                        {
                            return null;
                        }
                    }
                    return GraphUtil.FindTheSegmentByCum(product, cumAtSelDate);

                case ProjectionBasisEnum.Formula:
                    //rt and mbe type plots
                    //parametric products only have one one segment to return
                    //in the drawing process, it always calls if (product.IsParametric)
                    //so if parametric, we can assume the drawing code is calling this function with theDate being equal to the segment's startdate
                    if ((theDate >= product.MinProjectionDate) && (theDate <= product.MaxProjectionDate) && product.HasSegments)
                    {
                        return product.Segments.First();
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Returns a multiplier that converts daily to monthly units based on user-selected settings.
        /// </summary>
        /// <param name="isInverseRate"></param>
        /// <param name="theDate"></param>
        /// <returns></returns>
        public double DailyToMonthlyMult(bool isInverseRate, DateTime theDate)
        {
            double theMult;

            double days;
            // An invalid date cannot be used for DaysInMonth or a schedule lookup, so the
            // normalized month length is used no matter what the user has set.
            if (!GraphUtil.DateIsValid(theDate))
            {
                days = GlobalConst.DAYS_PER_MONTH;
            }
            else
            {
                switch (SysPref.DayToMonthConversion)
                {
                    case DaysToMonthsConversion.CalendarDays:
                        days = System.DateTime.DaysInMonth(theDate.Year, theDate.Month);
                        break;
                    case DaysToMonthsConversion.NormalizedMonth:
                        days = GlobalConst.DAYS_PER_MONTH;
                        break;
                    case DaysToMonthsConversion.DaysOn:
                        var evalDate = new DateTime(theDate.Year, theDate.Month, GlobalConst.MonthlySchedDay);
                        // When the days-on lookup fails it yields 0, which the range check below
                        // turns into DAYS_PER_MONTH. This keeps a later 1/days from dividing by
                        // zero.
                        if (!GraphManager.CaseEcoInstance.GetProductValue(CaseId, GraphManager.ActiveScenario, 0, (int)e_Prod.Days, 0, 0, evalDate, CurrentUser.DefaultDate, Precedence.Case, out days))
                        {
                            days = 0;
                        }
                        var daysInMonth = System.DateTime.DaysInMonth(theDate.Year, theDate.Month);
                        // Days-on is kept between 1 and the calendar length of the month. A value
                        // outside that range, such as a 40-day schedule entry, falls back to the
                        // normalized month length.
                        if (days < 1 || days > daysInMonth)
                        {
                            //prevent overflow and divide by zero
                            days = GlobalConst.DAYS_PER_MONTH;
                        }
                        break;
                    default:
                        days = System.DateTime.DaysInMonth(theDate.Year, theDate.Month);
                        break;
                }
            }

            // An inverse rate, such as volume per unit of product, scales the opposite way to a
            // normal rate, so it gets 1/days. For example, 30 days gives a factor of 1/30 instead
            // of 30.
            if (isInverseRate)
            {
                theMult = 1.0d / days;
            }
            else
            {
                theMult = days;
            }
            return theMult;
        }

        /// <summary>
        /// Returns a multiplier that converts monthly to daily units based on user-selected settings.
        /// </summary>
        /// <param name="isInverseRate"></param>
        /// <param name="theDate"></param>
        /// <returns></returns>
        public double MonthlyToDailyMult(bool isInverseRate, DateTime theDate)
        {
            // This conversion must use runtime schedules to compute the actual daysON correctly.

            // ***THIS CALCULATION MUST BE KEPT IN SYNC WITH GRAPH CONTROL MOUSE POSITION CALCULATION***
            // ***ANY SECONDARY EDITS TO LOGIC HERE MUST BE PLACED IN THEIR APPROPRIATE LOCATION***
            double theMult = new double();

            //Note: Division by zero is checked for below; a couple of the conversion methods can produce a zero days on value
            double days = 0;
            // Days-on is read from the case schedule at the monthly schedule day of the given
            // month, so any day within the same month gives the same value.
            var evalDate = new DateTime(theDate.Year, theDate.Month, GlobalConst.MonthlySchedDay);
            if (!GraphManager.CaseEcoInstance.GetProductValue(CaseId, GraphManager.ActiveScenario, 0, (int)e_Prod.Days, 0, 0, evalDate, CurrentUser.DefaultDate, Precedence.Case, out days))
            {
                days = 0;
            };
            //If daysOn evaluates as Zero, try using the SPP method
            if (PRIVARA.ViewModels.Classes.Utils.NumberEquals(days, 0, 1E-12))
            {
                if (!GraphUtil.DateIsValid(theDate))
                {
                    days = GlobalConst.DAYS_PER_MONTH;
                }
                else
                {
                    int daysInMonth = System.DateTime.DaysInMonth(theDate.Year, theDate.Month);
                    switch (SysPref.DayToMonthConversion)
                    {
                        case DaysToMonthsConversion.CalendarDays:
                            days = daysInMonth;
                            break;
                        case DaysToMonthsConversion.NormalizedMonth:
                            days = GlobalConst.DAYS_PER_MONTH;
                            break;
                        case DaysToMonthsConversion.DaysOn:
                            // This branch runs only when days is zero, so the range check always
                            // fires and the DaysOn setting becomes DAYS_PER_MONTH whenever the
                            // schedule gives no days.
                            if (days < 1 || days > daysInMonth)
                            {
                                //prevent overflow and divide by zero
                                days = GlobalConst.DAYS_PER_MONTH;
                            }
                            break;
                        default:
                            days = daysInMonth;
                            break;
                    }
                }
            }


            // Returns the reciprocal of DailyToMonthlyMult's pattern: a normal rate is divided by
            // days to go monthly-to-daily, while an inverse rate is multiplied. For example, with
            // 31 calendar days a normal rate gets a factor of 1/31 and an inverse rate gets 31.
            if (isInverseRate)
            {
                theMult = 1.0d * days;
            }
            else
            {
                theMult = 1.0d / days;
            }
            return theMult;
        }

        /// <summary>
        /// Returns the days required based on user selected settings.
        /// </summary>
        /// <param name="theDate"></param>
        /// <param name="daysDataCls"></param>
        /// <returns></returns>
        public static double GetUserDays(DateTime theDate, HistDataCls daysDataCls)
        {
            // ***THIS CALCULATION MUST BE KEPT IN SYNC WITH GRAPH CONTROL MOUSE POSITION CALCULATION***
            // ***ANY SECONDARY EDITS TO LOGIC HERE MUST BE PLACED IN THEIR APPROPRIATE LOCATION***
            // NOTE: This method was created before the concept of TP (User Defined Functions) was in place.  There was no use of the User Defined Functions data type in this method.
            //       TP User Data Type has been converted to DaysON data type.
            var retVal = 0.0d;
            var daysInMonth = System.DateTime.DaysInMonth(theDate.Year, theDate.Month);
            if (daysDataCls != null)
            {
                //Note: Division by zero is checked for below; a couple of the conversion methods can produce a zero days value
                if (daysDataCls != null)
                {
                    // The lookup date is pinned to the monthly schedule day so that it matches how
                    // monthly schedule rows are dated.
                    var evalDate = new DateTime(theDate.Year, theDate.Month, GlobalConst.MonthlySchedDay);
                    var index = daysDataCls.FindDateIndex(evalDate);
                    // FindDateIndex may return a negative or out-of-range index when no row
                    // matches. In that case retVal stays 0 and the clamp below replaces it.
                    if (index >= 0 && index < daysDataCls.Count)
                    {
                        retVal = daysDataCls.ProdValue(index);
                    }
                };
            }
            // Anything outside 1 to the days in the month falls back to the calendar month length.
            // This includes a missing schedule, a date not found, or a zero value, and it means
            // the result is never below 1.
            if (retVal < 1 || retVal > daysInMonth)
            {
                retVal = daysInMonth;
            }
            return retVal;
        }
        #endregion Axis Methods
    }
}
