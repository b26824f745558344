/*
 * Draws production history on the graph and works out the day count used for daily volumes.
 * DrawHistory picks its path from the graph style. Spaghetti plots only drop history segments.
 * Rate-time graphs draw the case history through the plot renderer, then histories from other
 * scenarios of group cases, then averages, then linked incremental and recompletion cases, each
 * opened and closed in the economics engine around its draw. Every other style hands off to
 * DrawHistoryRC. DrawNonActiveScenarioHist builds non-editable segments from monthly history
 * values after ClearNonActiveScenarioHistData removes the earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using BralaNor;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.Properties;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
	public partial class GraphViewModel : NotifiableDataViewModel
	{
		#region Private fields
		public const double HistoryVsProjectionMultiplier = 1;

		ObservableCollection<GraphProductViewModel> _products;
		private const string EclDateMarker = "EclDate";
		private const string ReportDateMarker = "ReportDate";

		/// <summary>
		/// Static, so one instance is shared by every GraphViewModel rather than held per graph.
		/// </summary>
		private static NormalizeRateCls _normalizeRate;
		private SegmentViewModel _selectedSegment;
		private GraphStateEnum _graphState;
		private bool _betaBendMode;
		private bool _xAxisScrollChangesMade;
		private double _lastYearsValue;
		private int _numberOfLabels, _labelFrequency, _tickFrequency;

		/// <summary>
		/// Static like the rate normalizer, so these hot-key strings are the same for every graph
		/// instance.
		/// </summary>
		private static string _globalBetaBendHotKey, _globalSelectPreviousSegmentHotKey, _globalSelectNextSegmentHotKey;
		private bool _truncateSegment;
		Visibility _eOPTextVisibility;
		string _showHideQRefLineText;
		string _showHideHRefLineText;
		string _showHideURefLineText;
		string _showHideQIndicatorText;
		string _showHideHIndicatorText;
		string _showHideUIndicatorText;
		private bool _noneIsChecked;
		private bool _mbtIsChecked;
		private bool _deltaDaysIsChecked;

		#endregion

      #region Public functions

      public bool DrawNonBaseProducts(bool allQualifiers = true, long productUniqueKey = -1)
      {
         // Passes both arguments through unchanged and returns whatever the renderer reports.
         return PlotRenderer.DrawNonBaseProducts(allQualifiers, productUniqueKey);
      }

      public void ClearHotPoints()
      {
      }

      #endregion

      #region plot curves - history
      /// <summary>
      /// Returns false only on the rate-time path when the renderer is missing or a history step
      /// fails. For other styles a missing renderer is skipped and the result is true.
      /// onlyIfAfterXAxisEop reaches only the DrawHistoryRC path.
      /// </summary>
      public bool DrawHistory(bool onlyIfAfterXAxisEop = false)
      {
         // Runs before the style branches, so spaghetti plots also get refreshed start and end
         // data in default output mode.
         if (Output == GraphOutputMode.Default)
            GraphData.UpdateGraphStartEnd(GraphStartEndData);      // this must be updated if a line is removed

         if (GraphStyle == GraphStyleEnum.spaghettiPlot)
         {
            RemoveHistorySegments();      // remove history segments if history was added (they will be re-added below)
            return true;
         }

         if (GraphStyle == GraphStyleEnum.rateTime)
         {
            // When none of these hold, existing history segments are left in place before
            // DrawHistoryRT runs.
            if (LinkedDataViewModel.Instance.CaseIsIncremental || LinkedDataViewModel.Instance.CaseIsRecompletion || GraphManager.ForceUpdateHistory)
               RemoveHistorySegments();      // remove history segments if history was added (they will be re-added below)

            // A failure here skips everything after it: other-scenario histories, averages and
            // linked-case histories.
            if (PlotRenderer == null || !PlotRenderer.DrawHistoryRT(DisplayProjections.CachedAlpha, CaseId))
               return false;

            // Report output tests the graph's own CaseData, while other modes test the case
            // GraphManager currently holds.
            if (Output == GraphOutputMode.Report)
            {
               // for report graph output we need to draw history always for the case (even when it is not the active scenario for the graph like when group member is selected in the tree)
               if (CaseData.IsGroupCase() && !CaseData.IsNormalizedCurveCase)
               {
                  if (!DrawNonActiveScenarioHist(CaseId))
                     return false;
               }
            }
            else
            {
               // In report tool first group member is selected why is it beneficial to have histories for this case too
               if (GraphManager.CurrentCaseIsGroupCase() && !GraphManager.CurrentCaseData.IsNormalizedCurveCase)
               {
                  if (!DrawNonActiveScenarioHist(CaseId))
                     return false;
               }
            }

            // Averages are drawn after every scenario history and before the linked incremental
            // and recompletion histories.
            PlotRenderer.GraphAverages();

            // Draw incremental and recompletion histories
            if (GraphData.ShowIncrRecomp)
            {
               if (LinkedDataViewModel.Instance.CaseIsIncremental)
               {
                  foreach (IncRecLinkedData linkedData in Incrementals)
                  {
                     // Standard cases need both Display and DrawHistory set on the linked case;
                     // any other case type needs only Display.
                     if (CaseData.IsStandardCase)
                     {
                        if (!linkedData.Display || !linkedData.DrawHistory)
                           continue;
                     }
                     else
                     {
                        if (!linkedData.Display)
                           continue;
                     }

                     // A failed open is only logged. The history draw and the close still run for
                     // that linked case, which is opened in the active scenario.
                     if (!CaseEco.Instance.OpenCase(linkedData.CaseId, GraphManager.ActiveScenario, 0, false))
                        LogCl.Instance.GraphLogError("GraphViewModel.DrawHistory OpenCase failed. EcoEngine error: " + CaseEco.Instance.LastError);

                     PlotRenderer.DrawIncRecompHist(linkedData.CaseId, Incr_RecomEnum.Incremental, linkedData.SelectedOpacity);

                     if (!CaseEco.Instance.CloseCase(linkedData.CaseId, GraphManager.ActiveScenario, 0))
                        LogCl.Instance.GraphLogError("GraphViewModel.DrawHistory CloseCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                  }
               }

               if (LinkedDataViewModel.Instance.CaseIsRecompletion)
               {
                  // Unlike incrementals, recompletions are filtered on Display alone, whatever the
                  // case type.
                  foreach (IncRecLinkedData linkedData in Recompletions)
                  {
                     if (linkedData.Display)
                     {
                        if (!CaseEco.Instance.OpenCase(linkedData.CaseId, GraphManager.ActiveScenario, 0, false))
                           LogCl.Instance.GraphLogError("GraphViewModel.DrawHistory OpenCase failed. EcoEngine error: " + CaseEco.Instance.LastError);

                        PlotRenderer.DrawIncRecompHist(linkedData.CaseId, Incr_RecomEnum.Recompletion, linkedData.SelectedOpacity);

                        if (!CaseEco.Instance.CloseCase(linkedData.CaseId, GraphManager.ActiveScenario, 0))
                           LogCl.Instance.GraphLogError("GraphViewModel.DrawHistory CloseCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                     }
                  }
               }
            }
         }
         else if (PlotRenderer != null && !PlotRenderer.DrawHistoryRC(onlyIfAfterXAxisEop))     // remove histories only after XAxis EOP (not needed to do when starting plotting from EOP)
            return false;

         return true;
      }

      /// <summary>
      /// Returns false only when the graph start date can't be read. An empty scenario list and
      /// per-product failures still return true.
      /// </summary>
      private bool DrawNonActiveScenarioHist(int caseId)
      {
         if (!GraphData.GetGraphStartDate(out DateTime graphStart))
            return false;

         // Runs before the scenario list is checked, so stale segments are removed even when
         // nothing new is drawn.
         ClearNonActiveScenarioHistData();      // clear any previously drawn history segments

         // We need to draw history for a product from the scenario that is not selected in the group case tree
         var scenariosList = CaseData.GetScenariosList(GraphId);
         if (scenariosList == null || scenariosList.Count == 0)     // no need to log error, if it is the only one we previously drew from active scenario
            return true;

         foreach (var scenario in scenariosList)
         {
            // The active scenario is skipped because DrawHistoryRT already drew its history.
            if (scenario.CorpScenarioId == GraphManager.ActiveScenario)
               continue;  // we've already drawn its hist
            // A failed open is only logged. Products are still queried and the case is still
            // closed for this scenario.
            if (!CaseEco.Instance.OpenCase(caseId, scenario.CorpScenarioId, 0, false))     // we do not need to load remaining forecasts and other data here, only histories for history base products and their forecast qualifiers - ECL is loaded
            {
               LogCl.Instance.GraphLogError("GraphViewModel.Drawing.DrawNonActiveScenarioHist OpenCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
            }

            foreach (var segmentVM in Products)
            {
               // A product is skipped when it isn't flagged for history, its dates can't be read,
               // or either history bound is invalid.
               if (!segmentVM.GraphHistory || !CaseEco.Instance.GetProdDates(caseId, scenario.CorpScenarioId, 0, segmentVM.ProductId, false, out ProdDates prodDates) ||
                                             !GraphUtil.DateIsValid(prodDates.minHistDate) || !GraphUtil.DateIsValid(prodDates.maxHistDate))
                  continue;

               // Used only to decide whether end labels go at the end of these histories.
               var hasProjectionDates = GraphUtil.DateIsValid(prodDates.minProjDate) && GraphUtil.DateIsValid(prodDates.maxProjDate);

               // The capacity of 600 only presizes the lists; they still grow past it.
               var yPos = new List<double>(600);
               var xPos = new List<double>(600);

               // Dates run from the product's first to last history month.
               var dates = GraphUtil.FillPlotDates(this, prodDates.minHistDate, prodDates.maxHistDate, null, false, true, false);

               if (!CaseEco.Instance.GetMonthlyValues(segmentVM.CaseId, scenario.CorpScenarioId, 0, segmentVM.ProductId, segmentVM.StreamId, (int)segmentVM.StreamInterest, Precedence.History, Precedence.History, 1, ref GraphUtil.EmptyRefList, ref dates, out List<MonthValue> monthlyValues))
                  continue;

               var inactiveSegment = new CaseSeriesData(segmentVM, segmentVM.CaseId, false, 1, true);
               // A label "Oil " with scenario abbreviation " P1" gives "Oil {P1}"; a blank
               // abbreviation gives "Oil {Unknown}".
               var name = segmentVM.Label.Trim() + " {" + (string.IsNullOrEmpty(scenario.Abbr.SafeTrim()) ? "Unknown" : scenario.Abbr.SafeTrim()) + "}";
               inactiveSegment.EndPointLabel = name;
               inactiveSegment.ScenarioId = scenario.CorpScenarioId;      // for searching backward when selecting
               inactiveSegment.QualifierId = 0;
               var drawSegment = false;
               // On a log axis, values at or below zero can't be plotted. The last one becomes NaN
               // and earlier ones are clamped to MinY times the conversion factor. Tracing log
               // values [5, 0, 0] gives 5, the clamp value, then NaN, and drawSegment is true.
               // Tracing [0, 0] gives the clamp value and NaN with drawSegment false, so no
               // segment is added. On a linear axis every point sets drawSegment.
               for (var i = 0; i < monthlyValues.Count; i++)
               {
                  var xvalue = DateToRTXPos(monthlyValues[i].date, graphStart);
                  xPos.Add(xvalue);

                  var yValue = MonthlyRateToYPos(monthlyValues[i].rate, segmentVM, true, ProdRoleEnum.projection);
                  if (IsYAxisLog() && yValue <= 0)
                  {
                     if (i == monthlyValues.Count - 1)
                        yValue = double.NaN;
                     else
                        yValue = segmentVM.MinY * segmentVM.YConversionFactor;   // do not use 0 as log axis supresses it
                  }
                  else
                     drawSegment = true;
                  yPos.Add(yValue);
                  inactiveSegment.Add(new SegmentDataPoint(xvalue, yValue));
               }

               // The segment is kept only when the check on the point lists passes, at least one
               // point exists and at least one point is plottable.
               if (DisplayProjections.VerifyXYValues(ref xPos, ref yPos) && xPos.Count > 0 && drawSegment)
               {
                  segmentVM.NonEditableSegments.Add(inactiveSegment);

                  // group member labels are also shown at ends of histories
                  if (segmentVM.GraphEndLabel && !hasProjectionDates) // if no projection dates endlabels are positioned at the end of histories
                     FlexChartControl.AddNonEditableSegmentEndPointLabel(segmentVM, inactiveSegment);
               }
            }

            // Closed once per scenario, even when the open above failed.
            if (!CaseEco.Instance.CloseCase(caseId, scenario.CorpScenarioId, 0))
               LogCl.Instance.GraphLogError("GraphViewModel.DrawNonActiveScenarioHist CloseCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
         }

         return true;
      }

      /// <summary>
      /// Removes only segments marked as history; other non-editable segments stay.
      /// </summary>
      private void ClearNonActiveScenarioHistData()
      {
         foreach (var segmentVm in Products)
         {
            // Walks backwards so each RemoveAt doesn't shift indices that are still to be visited.
            for (var i = segmentVm.NonEditableSegments.Count - 1; i >= 0; i--)
            {
               if (segmentVm.NonEditableSegments[i].IsHistory)
                  segmentVm.NonEditableSegments.RemoveAt(i);
            }
         }
      }

      #endregion

      /// <summary>
      /// Order of checks: an invalid date gives the fixed days-per-month constant, then a null
      /// product gives calendar days, then the daily-volume setting decides. A February in a leap
      /// year gives 29 calendar days.
      /// </summary>
      public double GetDays(GraphProductViewModel product, DateTime date)
      {
         if (!GraphUtil.DateIsValid(date))
            return GlobalConst.DAYS_PER_MONTH;
         else if (product == null)
            return DateTime.DaysInMonth(date.Year, date.Month);

         switch (GraphData.DailyVolumeIndex)
         {
            case (int)YAxisAttributesViewModel.DailyVolumes.DailyVol.NormalizedMonth:
               return GlobalConst.DAYS_PER_MONTH;
            case (int)YAxisAttributesViewModel.DailyVolumes.DailyVol.DaysOn:
               // Days-on is used only when it can be read and is positive; otherwise calendar days
               // are used.
               if (GetDaysOn(product, date, out double daysOn) && daysOn > 0)
                  return daysOn;
               else
                  return DateTime.DaysInMonth(date.Year, date.Month);
         }

         // Reached by any daily-volume index other than the two handled above.
         return DateTime.DaysInMonth(date.Year, date.Month);
      }

      private bool GetDaysOn(GraphProductViewModel product, DateTime date, out double daysOn)
      {
         // Reads the Days product for this product's case, scenario and stream at the given date
         // with history precedence. It returns false when the engine read fails.
         return CaseEco.Instance.GetProductValue(product.CaseId, product.ScenarioId, 0, (int)e_Prod.Days, product.StreamId, (int)product.StreamInterest, date, CurrentUser.DefaultDate, PHD.EcoEngine.Precedence.History, out daysOn);
      }
      public void UpdateWatermark()
      {
         // Explicit watermark text takes priority. Without it, an unresolved economic status shows
         // the resource text, and otherwise null is passed.
         if(!string.IsNullOrEmpty(WatermarkText))
            FlexChartControl.SetWatermark(WatermarkText, true);
         else
            FlexChartControl.SetWatermark(CaseData.EconomicStatusIsUnresolved ? Graphics.Properties.Resources.UnresolvedGroupWatermarkText : null, false);
      }
   }
}
