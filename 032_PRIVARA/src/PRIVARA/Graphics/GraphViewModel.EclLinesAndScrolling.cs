/*
 * Builds the text for the report-date and economic-limit (ECL) marker lines, and turns horizontal
 * drags on the x axis into new axis ranges. ShowRptEclLines and HideRptEclLines set visibility
 * flags on AasOfEclLineInfo. UpdateRptEclLabels then rebuilds both label strings through
 * InitializeRptEclStrings and GetEclLineLabelString, and refreshes the markers. OnScrollXAxis
 * ignores small drags and passes the rest to a log or a linear handler. Those handlers change
 * GraphData fields (RCXMin/RCXMax, RTNumberYears, XLogCycles) and persist them with
 * SaveGraphDefinitionData. Helpers at the end strip selected kinds of non-editable segments from
 * every product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using PRIVARA.ViewModels;
using BralaNor;
using C1.WPF.Chart;
using System.Windows;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.GraphPrint;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Behaviors;
using PRIVARA.ViewModels.Classes;
using System.Windows.Controls;
using System.Drawing;
using PRIVARA.ViewModels.Interfaces;
using System.Windows.Media.Animation;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.EventManager;
using System.Security.Cryptography;
using Infragistics.Windows.Editors;

namespace PRIVARA.Graphics
{
    using Resources = PRIVARA.Graphics.Properties.Resources;

    public partial class GraphViewModel : NotifiableDataViewModel
    {
        #region Methods
        /// <summary>
        /// returns the string representation for the ECL line and also set the x postions (x axis coordinates) for the various strings.
        /// Note: All coordinates are based on the chart's x axis coordinate
        /// </summary>
        public string GetEclLineLabelString(DateTime abandonDay, double eclXPos, double asofXPos, double asofStringXDist, double asEclXDist, double eclRxDist)
        {
            if (this.SelectedSegment != null)
            {
                var caseId = this.SelectedSegment.ForecastProduct.CaseId;
                var caseId1 = this.CaseId;
            }
            // Starts empty, so when the as-of position is not past zero and no later rule matches,
            // only the date or rate suffix is added below.
            var turningLabelStr = "";
            var majorProduct = this.MajorPhaseProduct;
            // Rate-versus-cumulative graphs have no time axis. The label therefore comes from the
            // major-phase product, not from the economic cut-off rules.
            if (this.GraphData.GraphStyle == GraphStyleEnum.rateCum)
            {
                if (majorProduct == null)
                {
                    // With no major-phase product the ECL line gets no label;
                    // InitializeRptEclStrings then leaves EclLength unchanged.
                    return string.Empty;
                }

                // Replaces the caller's abandon day, so the rest of the method works with the
                // product's last forecast date.
                abandonDay = majorProduct.MaxFormDate;

                turningLabelStr = majorProduct.Label.Trim();
            }
            else
            {
                //get the earliest cut-off date.
                var cutOffDate = CurrentUser.DefaultDate;

                var cutOffType = 0;

                // The status-based label is chosen only when the ECL line lies right of the axis
                // origin. Each later match below overwrites it, so the last applicable rule wins.
                if (eclXPos > 0)
                {
                    // Commercial cases get one label, and the three non-commercial statuses share
                    // another. Any other status falls back to the generic ECL marker text.
                    if (this.CaseData.EconomicStatus == EcoStatus.Commercial)
                    {
                        turningLabelStr = Resources.CommercialLabel;
                    }
                    else if (this.CaseData.EconomicStatus == EcoStatus.NonCommercialNDCash ||
                             this.CaseData.EconomicStatus == EcoStatus.NonCommercialDCash ||
                             this.CaseData.EconomicStatus == EcoStatus.NonCommercialROI)
                    {
                        turningLabelStr = Resources.NonCommercialLabel;
                    }
                    else
                    {
                        turningLabelStr = Resources.GraphECLLineMarker;
                    }
                }
                //get the earliest cut-off date.
                // By being passed by reference to the native function, ecoCutOffDate gets the answer
                // of what the end of life of the economic ratio is.
                if (abandonDay == this.CaseData.GetMaximumEcoRunDate(this.CaseData.ReportDate))
                {
                    turningLabelStr = Resources.GraphECLLineMaxLife;
                }

                // Both values start at the user's default date and zero and are filled through ref
                // by the economics engine. The engine may leave them unchanged.
                EcoInfo.FindEarliestCutOffDateAndType(ref cutOffDate, ref cutOffType);


                // Only when the earliest cut-off falls exactly on the abandon day does its rule
                // type pick the label. A cut-off type not listed keeps the label chosen earlier.
                if (cutOffDate == (abandonDay))
                {
                    switch (cutOffType)
                    {
                        case (int)RuleTypeEnum.GroupKill:
                            turningLabelStr = Resources.GraphECLLineGroupKill;
                            break;
                        case (int)RuleTypeEnum.Gas:
                            turningLabelStr = Resources.GraphECLLineCutOffGas;
                            break;
                        case (int)RuleTypeEnum.Water:
                            turningLabelStr = Resources.GraphECLLineCutOffWater;
                            break;
                        case (int)RuleTypeEnum.BHPZ:
                            turningLabelStr = Resources.GraphECLLineCutOffBHPZ;
                            break;
                        case (int)RuleTypeEnum.FlowingTubingPressure:
                            turningLabelStr = Resources.GraphECLLineCutOffFTP;
                            break;
                        case (int)RuleTypeEnum.OilRate:
                            turningLabelStr = Resources.GraphECLLineCutOffOil;
                            break;
                        case (int)RuleTypeEnum.OilCut:
                            turningLabelStr = Resources.GraphECLLineCutOffOilCut;
                            break;
                        case (int)RuleTypeEnum.RemainingReserves:
                            turningLabelStr = Resources.GraphECLLineCutOffRecovery;
                            break;
                        case (int)RuleTypeEnum.FieldKill:
                            // A field-level kill carries its own underlying rule type. That type
                            // is read separately and mapped to the field variant of each cut-off
                            // label.
                            var typeOfRule = 0;
                            EcoInfo.GetFieldCutOffType(ref typeOfRule);
                            switch (typeOfRule)
                            {
                                case (int)RuleTypeEnum.GroupKill:
                                    turningLabelStr = Resources.GraphECLLineCutOffFldKill;
                                    break;
                                case (int)RuleTypeEnum.Gas:
                                    turningLabelStr = Resources.GraphECLLineCutOffFldGas;
                                    break;
                                case (int)RuleTypeEnum.Water:
                                    turningLabelStr = Resources.GraphECLLineCutOffFldWat;
                                    break;
                                case (int)RuleTypeEnum.BHPZ:
                                    turningLabelStr = Resources.GraphECLLineCutOffFldBHPZ;
                                    break;
                                case (int)RuleTypeEnum.FlowingTubingPressure:
                                    turningLabelStr = Resources.GraphECLLineCutOffFldFTP;
                                    break;
                                case (int)RuleTypeEnum.OilRate:
                                    turningLabelStr = Resources.GraphECLLineCutOffFldOil;
                                    break;
                                case (int)RuleTypeEnum.OilCut:
                                    turningLabelStr = Resources.GraphECLLineCutOffFldOilCut;
                                    break;
                                case (int)RuleTypeEnum.RemainingReserves:
                                    turningLabelStr = Resources.GraphECLLineCutOffFldRecovery;
                                    break;
                            }
                            break;
                    }

                }
                else
                {
                    //get the group kill date, if group kill change the label.
                    DateTime groupKillDate = CurrentUser.DefaultDate;
                    // Reached only when no cut-off date matches. A group kill on the abandon day
                    // still overrides the status-based label.
                    EcoInfo.GetGroupKillDate(ref groupKillDate);
                    if (groupKillDate == (abandonDay))
                    {
                        turningLabelStr = Resources.GraphECLLineGroupKill;
                    }
                }
            }
            //needed by the line to find the middle.
            var turningLabelStrDiv2 = FlexChartControl.GetTextWidth(turningLabelStr) / 2;

            // Second pass: appends the value part of the label, a cumulative amount for rate-cum
            // graphs or a date and rate for time graphs.
            if (this.GraphData.GraphStyle == GraphStyleEnum.rateCum)
            {
                if (majorProduct != null)
                {

                    //get the cum
                    var analysisType = majorProduct.ProjHasPrecedence ? Precedence.Projection : Precedence.History;
                    double cum;

                    // The cumulative value at the product's last forecast date is appended only
                    // when the lookup succeeds. It is converted into axis units and shown with two
                    // decimals.
                    if (CaseEco.Instance.GetCumVDate(CaseId, GraphManager.ActiveScenario, 0, GraphManager.MajorPhaseProductId, majorProduct.MaxFormDate, analysisType, out cum))
                    {
                        turningLabelStr += ": " + this.XCumToRCXPos(cum).ToString("N2");

                    }
                    // Unit text is built for a single scaled unit of the product's current
                    // numerator and denominator units; an empty result adds nothing.
                    string unitStr = majorProduct == null ? string.Empty : UnitsCls.GetScaledUnits(1, UnitsCls.GetUnitID(UnitsCls.GetCurrentUnits(majorProduct.BaseUnitN, majorProduct.BaseUnitD)), 0, false);

                    if (!string.IsNullOrEmpty(unitStr))
                    {
                        turningLabelStr += " " + unitStr;
                    }
                }
            }
            else
            {
                //we don't display the rate if the asofLine = abandonDay
                if (abandonDay != this.CaseData.ReportDate)
                {
                    //add abandon day.
                    var abandonDayStr = ": " + abandonDay.ToShortDateString();
                    turningLabelStr += abandonDayStr;
                }
                // The rate suffix is added only for statuses outside the commercial and three
                // non-commercial ones, and only in Forecast or Walk mode.
                if (this.CaseData.EconomicStatus != EcoStatus.Commercial
                    && this.CaseData.EconomicStatus != EcoStatus.NonCommercialNDCash
                     && this.CaseData.EconomicStatus != EcoStatus.NonCommercialDCash
                    && this.CaseData.EconomicStatus != EcoStatus.NonCommercialROI)
                {
                    //add rate.
                    if (this.GraphMode == GraphModeEnum.Forecast ||
                          this.GraphMode == GraphModeEnum.Walk)
                    {
                        var calcResultsProduct = this.SelectedProduct;
                        if (calcResultsProduct != null)
                        {
                            var abandonDayForRateCalc = abandonDay;
                            // Abandon days up to 35 days past the product's last forecast date
                            // read the rate at that last date instead. For example, an abandon day
                            // 20 days later uses the last forecast date, while one 40 days later
                            // keeps its own date.
                            if (abandonDay > calcResultsProduct.MaxFormDate && GraphUtil.DateIsValid(calcResultsProduct.MaxFormDate))
                            {
                                TimeSpan timeDiff = abandonDay - calcResultsProduct.MaxFormDate;
                                double daysBetween = Math.Abs(timeDiff.TotalDays);
                                if (daysBetween < 35)
                                {
                                    abandonDayForRateCalc = calcResultsProduct.MaxFormDate;
                                }
                            }
                            bool isDataPeriodCalc = false;
                            double qecln = 0;
                            // Scalar products and products without segments never compute a rate,
                            // so isDataPeriodCalc stays false and no rate text is added.
                            if (calcResultsProduct.ProductType != Product_TypesEnum.Scalar && calcResultsProduct.HasSegments)
                            {
                                isDataPeriodCalc = ProductsUtil.GetRateVDate(calcResultsProduct, abandonDayForRateCalc, calcResultsProduct.ProjHasPrecedence, ref qecln, false);
                            }
                            // Negative rates are dropped. Accepted rates are converted into
                            // display units before they are formatted.
                            if (isDataPeriodCalc && (qecln >= 0))
                            {
                                qecln *= calcResultsProduct.YConversionFactor;
                                // Small rates keep five decimals and rates above 10 keep two. For
                                // example, 12.345678 shows as 12.35 and 0.1234567 shows as
                                // 0.12346.
                                var dec = 5;
                                if (qecln > 10)
                                {
                                    dec = 2;
                                }
                                string rateStr;
                                // A rate that counts as zero shows N/A rather than a string of
                                // zeros.
                                if (Utils.NumberEqualsZero(qecln))
                                {
                                    rateStr = ": " + Resources.QeclLabel + "=" + "N/A";
                                }
                                else
                                {
                                    rateStr = ": " + Resources.QeclLabel + "=" + qecln.ToString("F" + dec.ToString()).Trim();

                                }
                                turningLabelStr += rateStr;
                            }
                        }
                    }
                }
            }
            return turningLabelStr;
        }


        /// <summary>
        /// Initialize the text strings and lengths for the report date (displayed when no actuals) and ECL point line labels. 
        /// </summary>
        private void InitializeRptEclStrings()
        {
            // An empty pad string marks the line info as not ready; without it no width can be
            // measured, so both labels are left as they were.
            if (string.IsNullOrEmpty(this.AasOfEclLineInfo.PadStr))
            {
                return;
            }
            double padWidth = FlexChartControl.GetTextWidth(AasOfEclLineInfo.PadStr);

            // The as-of text is built first. Its measured width becomes AsofStringXDist, which the
            // ECL label call below receives.
            this.AasOfEclLineInfo.AsofText = GetReportDateLineLabelString(AasOfEclLineInfo.AbandonDay, AasOfEclLineInfo.AsofXDist, AasOfEclLineInfo.AsofRxDist, AasOfEclLineInfo.AsEclXDist, padWidth);

            //need this for checking for wrap # of lines
            //get the length of the date string, use this if greater than xaxis distance
            if (string.IsNullOrEmpty(this.AasOfEclLineInfo.AsofText) == false)
            {
                // Widths are measured only for non-empty text, so an empty label keeps its
                // previous length value.
                this.AasOfEclLineInfo.AsofLength = FlexChartControl.GetTextWidth(AasOfEclLineInfo.AsofText);
            }

            this.AasOfEclLineInfo.AsofStringXDist = AasOfEclLineInfo.AsofLength;

            // Must run after AsofStringXDist is set above, because the ECL label takes it as an
            // argument.
            this.AasOfEclLineInfo.EclText = this.GetEclLineLabelString(AasOfEclLineInfo.AbandonDay, AasOfEclLineInfo.EclXPos, AasOfEclLineInfo.AsofXPos, AasOfEclLineInfo.AsofStringXDist, AasOfEclLineInfo.AsEclXDist, AasOfEclLineInfo.EclRxDist);

            //need this for checking for wrap # of lines
            //get the length of the date string, use this if greater than xaxis distance
            if (string.IsNullOrEmpty(this.AasOfEclLineInfo.EclText) == false)
            {
                this.AasOfEclLineInfo.EclLength = FlexChartControl.GetTextWidth(AasOfEclLineInfo.EclText);
            }

        }

        /// <summary>
        /// Update the report date rate and date, and ECL rate and date for all cases.  This can be used if the graph
        /// is more than 2 years and the "as of" year line is being displayed.  When moving the "as of" year line so it's overlapping
        /// the "as of" line, the labels need to be updated to accommodate the new lengths.  
        /// </summary>
        public void UpdateRptEclLabels()
        {
            // Before the line info is initialized there are no positions or pad string to work
            // from, so nothing is rebuilt or redrawn.
            if (!this.AasOfEclLineInfo.IsInitialized)
            {
                return;
            }
            this.InitializeRptEclStrings();
            // Markers are refreshed only after the label text and widths are rebuilt, so they are
            // drawn with the current strings.
            this.ShowHideMarkers();
        }

        /// <summary>
        /// explicitly called to display ECL lines and labels, can only ask to shown via this call
        /// A show call implies we are causing a remeasure of x position and changing labels based on x position
        /// Visibility will eventually become binding based so the logic to determine visibility and value is done here
        /// </summary>
        /// <param name="minX"></param>
        public void ShowRptEclLines(double minX)
        {
            // Each line is visible only when its x position lies right of minX. Styles other than
            // rate-time and rate-cum leave the visibility flags untouched.
            switch (this.GraphStyle)
            {
                case GraphStyleEnum.rateTime:
                    this.AasOfEclLineInfo.AsofIsVisible = (this.AasOfEclLineInfo.AsofXPos > minX);
                    this.AasOfEclLineInfo.EclIsVisible = ((this.AasOfEclLineInfo.EclXPos > minX));
                    break;
                case GraphStyleEnum.rateCum:
                    // Rate-cum graphs have no report-date position on their axis, so the as-of
                    // line is always hidden there.
                    this.AasOfEclLineInfo.AsofIsVisible = false;
                    this.AasOfEclLineInfo.EclIsVisible = (this.AasOfEclLineInfo.EclXPos > minX);
                    break;
            }
            // Visibility is set even when the line info is not initialized, but the label rebuild
            // is then skipped.
            this.UpdateRptEclLabels();
        }

        /// <summary>
        /// only update visibility value, no measure of position nor update of labels
        /// </summary>
        public void HideRptEclLines()
        {
            if (!this.AasOfEclLineInfo.IsInitialized)
            {
                return;
            }
            // Only the flags change; label text and widths are kept, so a later show call can
            // redraw them without measuring again.
            this.AasOfEclLineInfo.EclIsVisible = false;
            this.AasOfEclLineInfo.AsofIsVisible = false;
            this.ShowHideMarkers();
        }

        public void ApplyCustomBackground()
        {

        }
        public bool DrawLinearRegression(GraphProductViewModel product)
        {
            // Delegates to the plot renderer and returns its result unchanged.
            return this.PlotRenderer.DrawLinearRegression(product);
        }
        /// <summary>
        /// Call this to handle scroll operations.  
        /// </summary>
        private bool OnScrollXAxis(double mouseDownXPos, double xPos)			     
        {
            // On a linear axis a drag shorter than 10 units is ignored. On a log axis the drag
            // must change the position by at least 10 percent.
            if (this.IsXAxisLinear())
            {

                if(GraphStyle == GraphStyleEnum.rateCum)
                {
                    // Rate-cum graphs measure the drag with the stored mouse-down and current
                    // points instead of the passed positions.
                    if (Math.Abs(this.mouseDownPoint.X - this.mouseCurrentPoint.X) < 10)
                        return false;
                }
                else
                {
                    if (Math.Abs(mouseDownXPos - xPos) < 10)
                    {
                        return false;
                    }
                }
              
            }
            else
            {
                // Positions at or below zero cannot form a ratio, so a log-axis drag starting or
                // ending there is ignored.
                if (mouseDownXPos <= 0 || xPos <= 0)
                {
                    return false;
                }
                // For example, a drag from 200 to 215 gives a ratio of 1.075. Because 0.075 is
                // below 0.1, the drag is ignored; a drag to 230 (ratio 1.15) goes through.
                var ratioOfChange = xPos / mouseDownXPos;
                if (Math.Abs(1 - ratioOfChange) < 0.1)
                {
                    return false;
                }
            }

            // Once the drag passes the threshold, the axis type chooses the handler, and its
            // result tells the caller whether the axis changed.
            if (this.IsXAxisLog())
            {
                return this.OnScrollXLogAxis(mouseDownXPos, xPos);
            }
            else
            {
                return this.OnScrollXLinearAxis(mouseDownXPos, xPos);
            }
        }

        /// <summary>
        /// Holds the mouse x position at which the last variable-scale log cycle was added or
        /// removed on a rate-cum graph. The next change needs movement past this point.
        /// </summary>
        public double PreviousXPos { get; set; }

        /// <summary>
        /// Call this to handle scroll operations on log axis.  We need to adj the labels and ticks.
        /// NOTE: graph styles drop thru setter/updater to refresh graph
        /// </summary>
        private bool OnScrollXLogAxis(double mouseDownXPos, double xPos)
        {
            var mouseDownX = this.mouseDownPoint.X;
            var mouseCurX = this.mouseCurrentPoint.X;
            // Each product title placed on the left takes 21.65 units of width, and each on the
            // right takes the same from the plot width. What remains, less a 6-unit margin, is the
            // usable plot area.
            var titleAreaSize = 21.65 * this.Products.Count(p => p.TitlePosition == TitlePositionEnum.Left);
            var titleAreaWidth = FlexChartControl.PlotWidth - (21.65 * this.Products.Count(p => p.TitlePosition == TitlePositionEnum.Right));
            var additionalBottomMargin = 6;
            var plotAreaSize = titleAreaWidth - titleAreaSize - additionalBottomMargin;
            // Width of one decade on screen, based on the cycle count captured at mouse down.
            // mouseDownOldPos is the decade index under the mouse-down point.
            var cycleWidth = plotAreaSize / this.MouseDownXLogCycles;
            var mouseDownOldPos = Convert.ToInt32(Math.Round(mouseDownPoint.X / cycleWidth));
            var mouseCurrentPos = this.mouseCurrentPoint.X - titleAreaSize - additionalBottomMargin;

            var ChartXAxisMinLog = Convert.ToInt32(Math.Log10(this.ChartXAxisMin));
            var ChartXAxisMaxLog = Convert.ToInt32(Math.Log10(this.ChartXAxisMax));

            var ChartXAxisMajor = (ChartXAxisMaxLog - ChartXAxisMinLog);
            var cycleWidth2 = plotAreaSize / ChartXAxisMajor;

            if (this.GraphStyle == GraphStyleEnum.rateCum)
            {
                if (this.XLogScaleIsVariable)
                {
                    // Dragging left past the boundary of the mouse-down decade adds a decade and
                    // multiplies RCXMax by 10, up to 10 cycles. Dragging right removes one and
                    // divides by 10, down to 1 cycle.
                    if (this.mouseCurrentPoint.X < this.PreviousXPos)
                    {
                        var leftRegion = (plotAreaSize / (this.ActualXLogCycles + 1)) * mouseDownOldPos;

                        if (this.mouseCurrentPoint.X < leftRegion && this.ActualXLogCycles < 10)
                        {
                            // Recording the position makes each further cycle change need new
                            // movement from here, not from the original mouse-down point.
                            this.PreviousXPos = this.mouseCurrentPoint.X;
                            this.ActualXLogCycles++;
                            this.GraphData.RCXMax *= 10;
                        }
                    }
                    else if (this.mouseCurrentPoint.X > this.PreviousXPos)
                    {
                        var rightRegion = (plotAreaSize / (this.ActualXLogCycles - 1)) * mouseDownOldPos;

                        if (this.mouseCurrentPoint.X > rightRegion && this.ActualXLogCycles > 1)
                        {
                            this.PreviousXPos = this.mouseCurrentPoint.X;
                            this.ActualXLogCycles--;
                            this.GraphData.RCXMax /= 10;
                        }
                    }

                }
                else
                {
                    // The shift counts whole decades between the down and current positions. For
                    // example, a down index of 3 and a current index of 2 move the minimum up one
                    // decade, to MouseDownMinX times 1000 times 10.
                    var mouseCurrentNewPos = Convert.ToInt32(Math.Round(this.mouseCurrentPoint.X / cycleWidth));
                    var mouseTheDiffNewCurrentInPos = mouseDownOldPos - mouseCurrentNewPos;

                    // The 1000 factor scales MouseDownMinX up here; SetCumXAxisLogOffset divides
                    // RCXMin by 1000 again when it derives the log offset.
                    var minXVal = this.MouseDownMinX * 1000 * Math.Pow(10, mouseTheDiffNewCurrentInPos);
                    // The maximum stays the same number of decades above the minimum as at mouse
                    // down, so the decade count does not change during the drag.
                    var maxXVal = minXVal * Math.Pow(10, this.MouseDownXLogCycles);

                    this.GraphData.RCXMin = minXVal;
                    this.GraphData.RCXMax = maxXVal;
                }

                // The new range is saved first; the cumulative log offset is then recomputed from
                // the saved RCXMin.
                this.GraphData.SaveGraphDefinitionData(false);
                this.SetCumXAxisLogOffset();
                return true;
            }
            else
            {
                //a guard to ensure the MAJOR value user wants to move to won't be above 1e5
                var UPPER_LIMIT_FOR_LOG_AXIS = 100000;
                // Handles time-style axes only when cycles were captured at mouse down; otherwise
                // control falls to the decade-shift code after this block.
                if (this.MouseDownXLogCycles > 0)
                {
                    if (this.XLogScaleIsVariable)
                    {
                        var mouseDownOldXPos = mouseDownPoint.X - titleAreaSize - additionalBottomMargin;
                        var mouseDownNewXPos = mouseCurrentPos - mouseDownOldXPos;
                        var numberOfForEachCycleXPos = GraphData.XLogCycles;

                        if (mouseDownNewXPos < 0)
                        {
                            // The new cycle count scales the mouse-down count by the ratio of the
                            // down distance to the current distance. Moving left floors the
                            // result, moving right rounds it up. For example, a down distance of
                            // 300, a current distance of 200 and 3 cycles give 4.5, so a left drag
                            // yields 4.
                            numberOfForEachCycleXPos = Convert.ToInt32(Math.Floor(mouseDownOldXPos / mouseCurrentPos * this.MouseDownXLogCycles));
                        }
                        else if (mouseDownNewXPos > 0)
                        {
                            numberOfForEachCycleXPos = Convert.ToInt32(Math.Ceiling(mouseDownOldXPos / mouseCurrentPos * this.MouseDownXLogCycles));
                        }

                        // Cycle counts outside 1 to 10, or a maximum above 100000, reject the drag
                        // without saving anything.
                        if (numberOfForEachCycleXPos > 10 || numberOfForEachCycleXPos < 1)
                        {
                            return false;
                        }

                        if (this.ChartXAxisMin * Math.Pow(10, numberOfForEachCycleXPos) > UPPER_LIMIT_FOR_LOG_AXIS)
                        {
                            return false;
                        }

                        if (this.GraphData.XLogCycles != numberOfForEachCycleXPos)
                        {
                            this.GraphData.XLogCycles = numberOfForEachCycleXPos;
                        }

                        this.GraphData.SaveGraphDefinitionData(false);

                        return true;
                    }
                    else
                    {
                        // Fixed-scale axes shift the whole range by the decade difference under
                        // the mouse. For example, a minimum of 1 shifted up one decade over 3
                        // cycles gives a range of 10 to 10000.
                        var mouseCurCurrentNewPos = Convert.ToInt32(Math.Round(mouseCurrentPoint.X / cycleWidth));
                        var mouseCurrentTheDiffNewCurrentInPos = mouseDownOldPos - mouseCurCurrentNewPos;

                        var minXVal = this.MouseDownMinX * Math.Pow(10, mouseCurrentTheDiffNewCurrentInPos);
                        var maxXVal = minXVal * Math.Pow(10, this.MouseDownXLogCycles);

                        if (maxXVal > UPPER_LIMIT_FOR_LOG_AXIS)
                        {
                            return false;
                        }

                        // Convert.ToInt32 rounds the log to the nearest integer (ties to even), so
                        // a minimum of 50 gives an offset of 2.
                        var newMinLog = Convert.ToInt32(Math.Log10(minXVal));

                        //If RTAxis is Mnth, Qtr or HYR, we must ensure the log scale start/offset is not -1.
                        var rtAxisTmFrame = -1;

                        // Rate-time axes in the three day-based styles must not start below offset
                        // 0; every other case allows offsets down to -1. No case allows more than
                        // 4.
                        if (this.GraphStyle == GraphStyleEnum.rateTime)
                        {
                            RTXAxisStyleEnum rTXAxisStyle = this.GraphData.RtAxisStyle;

                            switch (rTXAxisStyle)
                            {

                                case RTXAxisStyleEnum.DaysOfs:
                                case RTXAxisStyleEnum.DaysSquared:
                                case RTXAxisStyleEnum.SQRTDays:
                                    rtAxisTmFrame = 0;
                                    break;
                                default:
                                    break;
                            }
                        }

                        if (newMinLog < rtAxisTmFrame || newMinLog > 4)
                        {
                            return false;
                        }

                        // The accepted offset is pushed to the shared axis-limits view model, so
                        // its selection matches the scrolled axis.
                        XAxisLimitsViewModel.Instance.LogOffsetSelectedValue = newMinLog;

                        //We have to look for the values in GraphStartEndRule: RC fixed value/Field extrapolation
                        if (this.GraphData.GraphStartEndList != null && this.GraphData.GraphStartEndList.Count > 0)
                        {
                            // Only the first fixed-cumulative start/end rule gets the new offset.
                            // Marking it as changed is what makes the save below write it.
                            if (this.GraphData.GraphStartEndList.FirstOrDefault(r => r.GraphStartEndRule == GraphStartEndRuleEnum.FixedCumValue) is GraphStartEndStruc)
                            {
                                var graphRule = this.GraphData.GraphStartEndList.FirstOrDefault(r => r.GraphStartEndRule == GraphStartEndRuleEnum.FixedCumValue);
                                graphRule.GraphRuleOffset = newMinLog;
                                graphRule.Status = RecordStatus.Change;
                            }
                        }

                        // Check that log x values are properly updated before calling SaveGraphDefnitionData
                        // if not properly updated then we may get negative values which would erase the graph start end rule
                        this.LogXMinValue = minXVal;
                        this.LogXMaxValue = maxXVal;

                        this.GraphData.SaveGraphDefinitionData(false);

                        return true;
                    }
                }
            }

            //a quick fix for CR_21544
            if (this.GraphData.RtAxisStyle != RTXAxisStyleEnum.MonthsOfs && this.IsXAxisLog())
            {
                // Reached for log axes without captured mouse-down cycles. The current chart range
                // becomes the starting point for a one-step change.
                this.LogXMinValue = this.ChartXAxisMin;
                this.LogXMaxValue = this.ChartXAxisMax;

                if (this.XLogScaleIsVariable)
                {
                    // For a variable scale, the cycle count is rebuilt from the rounded decade
                    // span of the chart. A left drag then adds one cycle up to 10, and a right
                    // drag removes one but never goes below 2.
                    this.GraphData.XLogCycles = Convert.ToInt32(Math.Log10(this.ChartXAxisMax)) -
                                      Convert.ToInt32(Math.Log10(this.ChartXAxisMin));

                    if (mouseCurrentPoint.X < mouseDownPoint.X)
                    {
                        if (this.GraphData.XLogCycles < 10)
                        {
                            this.GraphData.XLogCycles++;
                        }
                    }
                    else if (this.GraphData.XLogCycles > 2)
                    {
                        this.GraphData.XLogCycles--;
                    }

                    this.XLogScaleIsVariable = true;
                    this.GraphData.SaveGraphDefinitionData(false);
                    return true;

                }

                // A fixed scale moves the whole range one decade per drag: left moves it up while
                // the maximum stays at or below 1e7, right moves it down while the minimum stays
                // at least 1.
                if (mouseCurrentPoint.X < mouseDownPoint.X)
                {
                    if (this.LogXMaxValue * 10 <= 1e7)
                    {
                        this.LogXMinValue *= 10;
                        this.LogXMaxValue *= 10;
                        return true;
                    }
                }
                else if (this.LogXMinValue / 10 >= 1)
                {
                    this.LogXMinValue /= 10;
                    this.LogXMaxValue /= 10;
                    return true;
                }

                // At either limit the range stays as it was, and false tells the caller that
                // nothing changed.
                return false;
            }

            // Months-offset and non-log axes reach here without any change and still report true.
            return true;
        }

        /// <summary>
        /// Updates the GraphRuleOffset for rule: CumTimeStartValue. FS 28175 Ability to specify a CumTime start value for CT Fixed units
        /// This applies only to CumTime graphs, normally we call this if we change the RCMin value from the Axis Settings dialog
        /// or from graph scrolling of x axis.
        /// </summary>
        private void SetCumXAxisLogOffset()
        {
            if (this.GraphStyle != GraphStyleEnum.rateCum)
            {
                return;
            }

            // Needs at least one start/end rule and a log axis. The offset is written only into
            // the first fixed-cumulative rule found.
            if (this.GraphData.GraphStartEndList != null && this.GraphData.GraphStartEndList.Count > 0 && this.IsXAxisLog())
            {
                if (this.GraphData.GraphStartEndList.FirstOrDefault(r => r.GraphStartEndRule == GraphStartEndRuleEnum.FixedCumValue) is GraphStartEndStruc)
                {
                    var graphRule = this.GraphData.GraphStartEndList.FirstOrDefault(r => r.GraphStartEndRule == GraphStartEndRuleEnum.FixedCumValue);
                    // RCXMin is divided by 1000 before taking the log. For example, an RCXMin of
                    // 50000 gives 50, whose log 1.7 rounds to an offset of 2.
                    var newMinLog = (double)(this.GraphData.RCXMin / Math.Pow(1000, 1));

                    // A zero or negative minimum has no logarithm, so the rule keeps its current
                    // offset.
                    if (newMinLog <= 0)
                    {
                        return;
                    }
                    var newMinLogLog = Convert.ToInt32(Math.Log10(newMinLog));

                    //The minimum offset value supported on log scale is -1
                    if (newMinLogLog < -1 || newMinLogLog > 4)
                    {
                        return;
                    }

                    // The offset is written only when it differs. The rule's status is not changed
                    // here, so the caller's save decides whether it is stored.
                    if (graphRule.GraphRuleOffset != newMinLogLog)
                    {
                        graphRule.GraphRuleOffset = newMinLogLog;
                    }
                }
            }
        }
        private bool OnScrollXLinearAxis(double mouseDownXPos, double xPos)
        {
            // Set before each successful return inside the try, so the finally block can tell
            // whether the projection refresh is needed.
            bool isChanged = false;
            try
            {
                var mouseDownPointXDist = mouseDownXPos;
                var mouseCurrentXDist = xPos;

                if (GraphStyle == GraphStyleEnum.rateCum)
                {
                    mouseDownPointXDist = this.mouseDownPoint.X;
                    mouseCurrentXDist = this.mouseCurrentPoint.X;

                    // Dragging left makes the ratio greater than 1 and stretches the maximum;
                    // dragging right shrinks it.
                    var cumRatio = mouseDownPointXDist / mouseCurrentXDist;
                    var unitsFactor = 1 / Math.Pow(1000, GraphXUnits);

                    // The new maximum is rounded to whole display units. For example, with
                    // GraphXUnits 1 the factor is 0.001, so a ratio of 2 on an RCXMax of 123456
                    // gives 246.912, which rounds to 247, a maximum of 247000.
                    var RcxmaxNew = Math.Round(cumRatio * this.mouseDownRCXMax * unitsFactor, 0) / unitsFactor;

                    // A maximum that does not stay above the minimum leaves the axis as it was.
                    if (RcxmaxNew <= GraphData.RCXMin)
                    {
                        return false;
                    }

                    GraphData.RCXMax = RcxmaxNew;

                    // The fixed-units start/end rule is updated to the new range before the graph
                    // definition is saved, so both stay in step.
                    GraphStartEndData.UpdateRCFixedUnitsRule(GraphData.RCXMin, GraphData.RCXMax, true, true);

                    GraphData.SaveGraphDefinitionData(true);
                    isChanged = true;
                    return true;
                }
                else
                {
                    if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MonthsOfs)
                    {
                        // Rate-time months axes resize by date, not by tick units. Title widths
                        // and margin use the same 21.65 and 6 values as the log handler.
                        var imageHeight = Products.Count(p => p.TitlePosition == TitlePositionEnum.Left) * 21.65;
                        var plotAreaWidth = FlexChartControl.PlotWidth - (21.65 * Products.Count(p => p.TitlePosition == TitlePositionEnum.Right));
                        var additionalLeftMargin = 6;

                        DateTime startDay;
                        // Without a graph start date no positions can be turned into dates, so the
                        // drag is rejected.
                        if (!GraphData.GetGraphStartDate(out startDay)) { return false; }

                        var tmpMouseDownDate = RTXPosToDate(mouseDownXPos, startDay, GraphData.RtAxisStyle, this.IsXAxisLinear());
                        // On graphs of one year or less, a left drag moves the mouse-down date one
                        // year later, so shrinking the pointer distance still stretches the span.
                        if (GraphData.RTNumberYears <= 1 && mouseDownPointXDist > mouseCurrentXDist)
                        {
                            tmpMouseDownDate = tmpMouseDownDate.AddYears(1);                        
                        }

                        var newTmpMouseDownDate = RTXPosToDate(xPos, startDay, GraphData.RtAxisStyle, this.IsXAxisLinear());
                        // When both positions fall on the same date, or the new date is at or
                        // before the start, nothing changes but the drag is still reported as
                        // handled.
                        if (GraphUtil.DateEquals(newTmpMouseDownDate, tmpMouseDownDate))
                        {
                            isChanged = true;
                            return true;
                        }

                        DateTime endDate = startDay.AddYears(GraphData.RTNumberYears);
                        if (newTmpMouseDownDate <= startDay)
                        {
                            isChanged = true;
                            return true;
                        }

                        var daysDiffOld = tmpMouseDownDate - startDay;
                        var daysDiffNew = newTmpMouseDownDate - startDay;

                        // The year count is scaled by the old span over the new span. For example,
                        // 10 years with the mouse going from 5 years in to 4 years in gives 1.25,
                        // so 12.5, which Math.Round turns into 12.
                        double factor = daysDiffOld.TotalSeconds / daysDiffNew.TotalSeconds;

                        // The result is capped at 300 years and raised to at least 1.
                        var newYears = (int)Math.Round((endDate.Year - startDay.Year) * factor, 0);
                        if (newYears > 300)
                        {
                            newYears = 300;
                        }

                        GraphData.RTNumberYears = newYears < 1 ? 1 : newYears;

                        if (GraphData.RTNumberYears <= 0)
                        {
                            isChanged = true;
                            return true;
                        }

                        var lastValue = 0.0d;
                        // The end value is recomputed from the new year count, so the axis end
                        // matches the new number of years.
                        this.CalculateNewEndValue(out lastValue);
                        GraphEndValue = Convert.ToInt64(lastValue);

                        // The fixed-units rate-time rule gets the start year and the new year
                        // count before the save.
                        GraphStartEndData.UpdateRTFixedUnitsRule(GraphData.RTStartYear, GraphData.RTNumberYears, true, true);

                        GraphData.SaveGraphDefinitionData(true);
                        isChanged = true;
                        return true;
                    }

                    // Other rate-time styles change only when the drag covers at least one major
                    // tick unit.
                    if (Math.Abs(xPos - mouseDownXPos) < this.ChartXAxisMajorUnit) { return false; }

                    var ChartXAxisMajorUnitValue = ChartXAxisMajorUnit;
                    var upto1970TmFrameOffset = GetScaleFactor(GraphData.RtAxisStyle);

                    //fs20521: these tmframes are scaled by tmframe scale factor
                    if (GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysSquared)
                    {
                        ChartXAxisMajorUnitValue = ChartXAxisMajorUnitValue / upto1970TmFrameOffset;
                        ChartXAxisMajorUnitValue = Math.Sqrt(ChartXAxisMajorUnitValue);
                    }

                    var distDiff = xPos - mouseDownXPos;
                    if (distDiff < 0)
                    {
                        //user scroll negatively, decrease graph timeframe
                        if (GraphData.RtAxisStyle == RTXAxisStyleEnum.SQRTDays)
                        {
                            // A left drag on a square-root-days axis extends the end by one major
                            // unit. The result is squared, multiplied by 0.00273785 and floored to
                            // give years. For example, a maximum of 60 plus a unit of 10 gives
                            // 4900, which yields 13 years.
                            var pow = Math.Pow(this.ChartXAxisMax + ChartXAxisMajorUnitValue, 2);
                            GraphData.RTNumberYears = ((int)Math.Floor(0.00273785 * pow));
                        }
                        else
                        {
                            if (GraphData.RTNumberYears > 0)
                            {
                                // Other styles add the major unit rounded up to whole years. For
                                // example, a unit worth 1.9 years adds 2. The end year must stay
                                // below 9999, or the drag is rejected.
                                if (GraphData.RTStartYear + GraphData.RTNumberYears + (int)Math.Ceiling(ChartXAxisMajorUnitValue / GlobalConst.DAYS_PER_YEAR) < 9999)
                                {
                                    GraphData.RTNumberYears += (int)Math.Ceiling(ChartXAxisMajorUnitValue / GlobalConst.DAYS_PER_YEAR);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }

                        GraphData.SaveGraphDefinitionData(true);
                        isChanged = true;
                        return true;
                    }

                    // A right drag on a square-root-days axis pulls the end in by one major unit,
                    // using the same squaring and flooring.
                    if (GraphData.RtAxisStyle == RTXAxisStyleEnum.SQRTDays)
                    {
                        var pow = Math.Pow(ChartXAxisMax - ChartXAxisMajorUnitValue, 2);
                        GraphData.RTNumberYears = (int)Math.Floor(0.00273785 * pow);


                        GraphData.SaveGraphDefinitionData(true);
                        isChanged = true;
                        return true;
                    }

                    // Other styles shrink only if at least one major unit stays on the axis and
                    // the year count stays above zero.
                    if ((this.ChartXAxisMax - ChartXAxisMajorUnitValue) >= ChartXAxisMajorUnitValue)
                    {
                        if (GraphData.RTNumberYears - (int)Math.Ceiling(ChartXAxisMajorUnitValue / GlobalConst.DAYS_PER_YEAR) <= 0)
                        {
                            return false;
                        }

                        GraphData.RTNumberYears -= (int)Math.Ceiling(ChartXAxisMajorUnitValue / GlobalConst.DAYS_PER_YEAR);

                        GraphData.SaveGraphDefinitionData(true);
                        isChanged = true;
                        return true;
                    }
                    return false;

                }
            }
            finally
            {
                // Runs after every return above, even on rejected drags. The axis maximum is
                // refreshed from the graph's year settings whenever that value is positive.
                var chartXAxisMax = this.GetGraphLastYearsValue();

                if (chartXAxisMax > 0)
                {
                    this.ChartXAxisMax = chartXAxisMax;
                }

                if (isChanged)
                {
                    // Projections are redrawn only after a drag was handled, through the isChanged
                    // flag set before each such return.
                    UpdateSelectedProductDataPoints();
                }
            }
        }

        /// <summary>
        /// Display product projections (first time only) based on the surrogate settings.
        /// </summary>
        private void UpdateSelectedProductDataPoints()
        {
            // No selected product or segment, a product that cannot be selected, a segment not on
            // the graph, or no data points all leave the projection as it is.
            if ((SelectedProduct == null) || (SelectedSegment == null) ||
                         !SelectedProduct.IsSelectable || !SelectedSegment.IsSegmentOnGraph ||
                         (SelectedProduct.GraphSegmentDataPoints.Any() == false))
            {
                return;
            }

            if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
            {
                // For deck projections, drawing goes ahead only while there are at most 2 points
                // per deck entry (integer division). For example, 10 points over 4 entries gives 2
                // and goes ahead, while 12 over 4 gives 3 and stops.
                if ((SelectedSegment.DeckProjectionList.Count == 0) ||
                    ((SelectedProduct.GraphSegmentDataPoints[0].Count / SelectedSegment.DeckProjectionList.Count) > 2))
                {
                    return;
                }
            }
            else
            {
                // Other segment types go ahead only when the first point series holds at most 3
                // points, meaning the curve has not been drawn yet.
                if (SelectedProduct.GraphSegmentDataPoints[0].Count() > 3)
                {
                    return;
                }
            }

            // Even a sparse curve is drawn only when the surrogate settings call for it.
            if (!DisplayProjections.IsSurrogateNeeded(SelectedProduct, SelectedSegment)) { return; }


            DisplayProjections.DrawProductProjection(SelectedProduct, this.CaseId);


        }


        /// <summary>
        /// Set the end value to a value that is considered to be 'reasonable' if the RT X axis parameters are updated.  
        /// </summary>
        private void CalculateNewEndValue(out double lastValue)
        {
            double lastValues = 0;

            // Linear axes use the year count converted into the style's own units: months, days,
            // days squared or the square root of days, with days rounded up. Unknown styles give
            // 0.
            if (this.IsXAxisLinear())
            {
                switch (GraphData.RtAxisStyle)
                {
                    case RTXAxisStyleEnum.MonthsOfs:
                        {
                            // Months need no rounding because the year count is a whole number.
                            lastValues = GraphData.RTNumberYears * 12;
                            break;
                        }
                    case RTXAxisStyleEnum.DaysOfs:
                        {
                            lastValues = GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR;
                            lastValues = Math.Ceiling(lastValues);
                            break;
                        }
                    case RTXAxisStyleEnum.DaysSquared:
                        {
                            lastValues = Math.Pow(GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR, 2);
                            lastValues = Math.Ceiling(lastValues);
                            break;
                        }
                    case RTXAxisStyleEnum.SQRTDays:
                        {
                            lastValues = Math.Sqrt(GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR);
                            lastValues = Math.Ceiling(lastValues);
                            break;
                        }
                    case RTXAxisStyleEnum.MatBalTime:
                        {
                            lastValues = GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR;
                            lastValues = Math.Ceiling(lastValues);
                            break;
                        }
                    default:
                        break;
                }
            }
            else
            {
                switch (GraphData.RtAxisStyle)
                {
                    // Log axes with a set cycle count end at 10 to the power of that count.
                    // Otherwise the linear value is rounded up to the next power of ten.
                    case RTXAxisStyleEnum.MonthsOfs:
                        {
                            lastValues = GraphData.RTNumberYears * 12;
                            if (this.GraphData.XLogCycles > 0)
                            {
                                lastValues = Math.Pow(10, this.GraphData.XLogCycles);
                            }
                            else
                            {
                                // For example, 3 years of days is about 1096; its log of 3.04
                                // rounds up to 4, so the end is 10000. A year count of 0 gives a
                                // log of minus infinity and an end of 0.
                                lastValues = Math.Pow(10, Math.Ceiling(Math.Log10(lastValues)));
                            }
                            break;
                        }
                    case RTXAxisStyleEnum.DaysOfs:
                        {
                            lastValues = GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR;
                            if (this.GraphData.XLogCycles > 0)
                            {
                                lastValues = Math.Pow(10, this.GraphData.XLogCycles);
                            }
                            else
                            {
                                lastValues = Math.Pow(10, Math.Ceiling(Math.Log10(lastValues)));
                            }
                            break;
                        }
                    case RTXAxisStyleEnum.DaysSquared:
                        {
                            lastValues = Math.Pow(GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR, 2);
                            if (this.GraphData.XLogCycles > 0)
                            {
                                lastValues = Math.Pow(10, this.GraphData.XLogCycles);
                            }
                            else
                            {
                                lastValues = Math.Pow(10, Math.Ceiling(Math.Log10(lastValues)));
                            }
                            break;
                        }
                    case RTXAxisStyleEnum.SQRTDays:
                        {
                            lastValues = Math.Sqrt(GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR);
                            if (this.GraphData.XLogCycles > 0)
                            {
                                lastValues = Math.Pow(10, this.GraphData.XLogCycles);
                            }
                            else
                            {
                                lastValues = Math.Pow(10, Math.Ceiling(Math.Log10(lastValues)));
                            }
                            break;
                        }
                    case RTXAxisStyleEnum.MatBalTime:
                        {
                            lastValues = GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR;
                            if (this.GraphData.XLogCycles > 0)
                            {
                                lastValues = Math.Pow(10, this.GraphData.XLogCycles);
                            }
                            else
                            {
                                lastValues = Math.Pow(10, Math.Ceiling(Math.Log10(lastValues)));
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
            lastValue = lastValues;
        }
        /// <summary>
        /// used to remove all inc recomp segments: used to handle case when user removes recomp and refreshes graphs. 
        /// </summary>
        public void RemoveIncRecompSegments(long UniqueKey = -1)
        {
            // A key of -1 removes matching segments from every product; any other key limits the
            // removal to the product with that key.
            foreach (var product in Products)
            {
                if (UniqueKey == -1 || product.UniqueKey == UniqueKey) //when unique key is passed then we only want to remove that one
                {
                    // Walks backwards so that removing a segment does not shift the ones still to
                    // be checked.
                    for (var i = product.NonEditableSegments.Count - 1; i >= 0; i--)
                    {
                        var segment = product.NonEditableSegments[i];
                        // Only incremental recompletion segments that are not history are removed;
                        // history versions stay on the graph.
                        if (segment.IsIncRecomp && !segment.IsHistory)
                        {
                            product.NonEditableSegments.Remove(segment);
                        }
                    }
                }
            }

        }
        public void RemoveNonActiveScenQualSegments(int qualifierId = -1)
        {
            // Ignore if Normalized Curve Case
            if (GraphManager.CurrentCaseData.IsNormalizedCurveCase == true)
            {
                return;
            }
            foreach (var product in Products)
            {
                for (var i = product.NonEditableSegments.Count - 1; i >= 0; i--)
                {
                    var segment = product.NonEditableSegments[i];
                    // Only plain forecast segments are candidates; daily, history, test,
                    // incremental recompletion and stream category segments are always kept.
                    if (!segment.IsDailyData && !segment.IsHistory && !segment.IsTestData && !segment.IsIncRecomp && !segment.IsStreamCat)
                    {
                        // A positive qualifier id removes only segments with that qualifier. Zero
                        // or any negative id removes every candidate segment.
                        if (qualifierId > 0)
                        {
                            if (segment.QualifierId == qualifierId)
                            {
                                product.NonEditableSegments.Remove(segment);
                            }
                        }
                        else
                        {
                            product.NonEditableSegments.Remove(segment);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
