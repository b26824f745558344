/*
 * Builds a month-by-month production list with running cumulative totals for one product, stream
 * and scenario of a case, and supplies two comparers for ordering such records. GetMonHx first
 * settles a start and end date, and the rule it uses depends on whether the product counts as a
 * non-base product. It then fills the list from special-stream values, from the engine's smoothed
 * series or from raw monthly values, adding each month's amount to a running sum. An empty list is
 * returned when the date range is unusable, when smoothing fails or when any exception is thrown.
 */
namespace PRIVARA.Graphics
{
	using System;
	using System.Collections.Generic;
	using PRIVARA.Graphics.ProjectSettings;
	using PRIVARA.PhdSql.Tables.CurrentCase;
	using PRIVARA.ViewModels;

    /// <summary>
    /// Monthly Production Historical Cum
    /// </summary>
    internal class MonHxDateSort : IComparer<MonthProductionStruc>
    {
        /// <summary>
        /// Compares the whole DateTime, so day and time of day count as well as month and year;
        /// only identical instants give 0.
        /// </summary>
        public int Compare(MonthProductionStruc x, MonthProductionStruc y)
        {
            // sort by month and year
            if (x.ProductionMonth > y.ProductionMonth)
                return 1;
            else if (x.ProductionMonth < y.ProductionMonth)
                return -1;
            else
                return 0;
        }
    }

    internal class MonHxMonYearSort : IComparer<MonthProductionStruc>
    {
        /// <summary>
        /// Orders by year and then by month only, so records in the same month with different days
        /// or times compare equal; for example 15 Mar 2020 and 1 Mar 2020 give 0.
        /// </summary>
        public int Compare(MonthProductionStruc x, MonthProductionStruc y)
        {
            if (x.ProductionMonth.Year > y.ProductionMonth.Year)
                return 1;
            else if (x.ProductionMonth.Year < y.ProductionMonth.Year)
                return -1;
            else if (x.ProductionMonth.Month > y.ProductionMonth.Month)
                return 1;
            else if (x.ProductionMonth.Month < y.ProductionMonth.Month)
                return -1;
            else
                return 0;
        }
    }

    public static class MonHxCls
    {
        static MonHxDateSort monHxDateSort = new MonHxDateSort();
        static MonHxMonYearSort monHxMonYearSort = new MonHxMonYearSort();
        /// <summary>
        /// Static, so a single dictionary is shared by every call for the life of the process; it
        /// is created with an initial capacity of 200 entries.
        /// </summary>
        static Dictionary<int, List<MonthProductionStruc>> prodLst = new Dictionary<int, List<MonthProductionStruc>>(200);
        static MonthProductionStruc findMonHx = new MonthProductionStruc();

        /// <summary>
        /// Resets the record in place: the month becomes the current user's default date, and the
        /// amount and cumulative become zero.
        /// </summary>
        private static void ClearMonthlyHist(ref MonthProductionStruc monHx)
        {
            monHx.ProductionMonth = Common.CurrentUser.DefaultDate;
            monHx.ProductionAmount = 0;
            monHx.CumToDate = 0.0;
        }

        /// <summary>
        /// The output list is created before the try block, so callers always get a list object,
        /// though it may be empty.
        /// </summary>
        public static void GetMonHx(this GraphsCaseDataModel model, int corpProductId, int corpScenarioId, int corpQualifierId, int corpStreamCategoryId,
             int corpStreamId, Common.Stream_InterestEnum streamInterest, bool isSmoothed, Common.Product_TypesEnum productType, out List<MonthProductionStruc> hxLstParam)
        {
            // Both bounds start at the user's default date and remain there unless a branch below
            // assigns them; the range check further down decides whether the result is usable.
            DateTime minDate = Common.CurrentUser.DefaultDate;
            DateTime maxDate = Common.CurrentUser.DefaultDate;

            hxLstParam = new List<MonthProductionStruc>();
            DateTime formDate;
            PHD.EcoEngine.ProdDates prodDates = new PHD.EcoEngine.ProdDates();
            double[] monHxValues;

            double prodSum = 0;
            bool ret;
            bool datesOk = false;
            bool historyOk = false;
            PHD.EcoEngine.CaseEco caseEco = null;

            try
            {
                caseEco = GraphManager.CaseEcoInstance;

                if (GraphUtil.IsNonBaseProduct(corpStreamId, streamInterest, productType))
                {
                    if (productType == Common.Product_TypesEnum.Well_Count)
                    {
                        // For well counts the range runs from the case start to the engine's ECL
                        // date; if that lookup fails, maxDate keeps the default date.
                        minDate = model.GetCaseStartDate(corpScenarioId);
                        PHD.EcoEngine.EcoStatusStruct ecoOutput;
                        if (PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetECLDate(model.CaseId, corpScenarioId, 0, out ecoOutput))
                            maxDate = ecoOutput.eclDate;
                        else
                            maxDate = Common.CurrentUser.DefaultDate;
                    }
                    else
                    {
                        // Special streams skip the minimum form date lookup and pass the default
                        // date instead.
                        if (GraphUtil.IsSpecialStream(corpStreamId, corpStreamCategoryId))
                            formDate = Common.CurrentUser.DefaultDate;
                        else if (!caseEco.GetMinFormDate(model.CaseId, corpScenarioId, corpQualifierId, corpProductId, false, out formDate))
                            formDate = Common.CurrentUser.DefaultDate;
                        GraphUtil.GetDateRangeForReferenceProduct(model, corpScenarioId, corpStreamId, streamInterest, formDate, productType, out minDate, out maxDate);
                        if(GraphUtil.DateIsValid(maxDate))
                        {
                            // Rounds any end that falls after the first of its month up to the
                            // first of the next month: 17 Jun 2021 becomes 1 Jul 2021, while 1 Jun
                            // 2021 at midnight stays unchanged.
                            DateTime newD = new DateTime(maxDate.Year, maxDate.Month, 1);
                            if(maxDate > newD)
                            {
                                maxDate = new DateTime(maxDate.Year, maxDate.Month, 1).AddMonths(1);
                            }
                        }
                    }
                    // Both flags are set on this path whatever the lookups returned, so only the
                    // date checks below can reject the range.
                    datesOk = true;
                    historyOk = true;
                }
                else
                {
                    // Base products use the historical date range of the model's active scenario
                    // rather than the corpScenarioId argument; if the lookup fails, the flags stay
                    // false and the list ends up empty.
                    if (GraphManager.GetProdDates(model, model.ActiveScenario.CorpScenarioId, 0, corpProductId, false, out prodDates, false))
                    {
                        minDate = prodDates.minHistDate;
                        maxDate = prodDates.maxHistDate;
                        datesOk = true;
                        historyOk = true;
                    }
                }

                // Empties the list when the range is reversed, when the flags are unset or when
                // either bound fails DateIsValid.
                if (maxDate < minDate || !datesOk || !historyOk || !GraphUtil.DateIsValid(minDate) || !GraphUtil.DateIsValid(maxDate))
                    hxLstParam.Clear();
                else if (GraphUtil.IsSpecialStream(corpStreamId, corpStreamCategoryId))
                {
                    ProductsUtil.SpecialStreams.GetMonthlyValues(isSmoothed, model.CaseId, corpScenarioId, corpQualifierId, corpProductId, corpStreamId, streamInterest, minDate, maxDate, ref hxLstParam);
                }
                else
                {
                    if (isSmoothed)
                    {
                        // The smoothing call requests diffm monthly values that start at minDate,
                        // and the list is pre-sized to that count.
                        int diffm = GraphUtil.monthDifference(minDate, maxDate);
                        List<double> smoothList = new List<double>(diffm);
                        ret = caseEco.SmoothDataList(model.CaseId, corpScenarioId, corpProductId, minDate, diffm, SysPref.SmoothFactor, false, false, ref smoothList);
                        monHxValues = smoothList.ToArray();
                        // On smoothing failure the error is logged and the method returns early
                        // with an empty list.
                        if (!ret)
                        {
                            Constants.LogCl.Instance.DbgError(Constants.LogSubsysEnum.Graphics, "GetMonHx", "caseEco.SmoothDataList returned error: " + PHD.EcoEngine.CaseEco.Instance.LastError);
                            hxLstParam.Clear();
                            return;
                        }

                        // Each entry is dated on day MonthlySchedDay of its month, and the date
                        // steps forward one month per value; CumToDate is the running sum, so
                        // values 10, 5 and 7 give cumulatives 10, 15 and 22.
                        DateTime monthlyDt = new DateTime(minDate.Year, minDate.Month, GlobalConst.MonthlySchedDay);

                        foreach (double d in smoothList)
                        {
                            MonthProductionStruc monHx = new MonthProductionStruc();

                            monHx.CaseId = model.CaseId;
                            monHx.CorpProductId = corpProductId;
                            monHx.CorpScenarioId = corpScenarioId;
                            monHx.Status = Common.RecordStatus.Clean;
                            prodSum += d;
                            monHx.CumToDate = prodSum;
                            monHx.ProductionAmount = d;
                            monHx.ProductionMonth = monthlyDt;
                            monthlyDt = monthlyDt.AddMonths(1);
                            hxLstParam.Add(monHx);
                        }
                    }
                    else
                    {
                        // A stream category with no specific stream (corpStreamId below zero)
                        // reads category-level values instead; the end bound passed in is three
                        // seconds before maxDate.
                        if (corpStreamCategoryId >= 0 && corpStreamId < 0)
                        {
                            if (!caseEco.GetMonthlyStreamCatValues(model.CaseId, corpScenarioId, corpProductId, corpStreamCategoryId, (int)streamInterest, minDate, maxDate.AddSeconds(-3), out monHxValues))
                                GraphManager.ShowFatalError(string.Format("Eco Engine GetMonthlyStreamCatValues error: {0}", caseEco.LastError));
                        }
                        else
                            if (!caseEco.GetMonthlyValues(model.CaseId, corpScenarioId, corpQualifierId, corpProductId, corpStreamId, (int)streamInterest,
                            minDate, maxDate, PHD.EcoEngine.Precedence.Case, out monHxValues))
                            GraphManager.ShowFatalError(string.Format("Eco Engine GetMonthlyValues error: {0}", caseEco.LastError));

                        // Dates and cumulatives are built in the same way as in the smoothed
                        // branch, and prodSum starts at zero because only one branch runs per
                        // call.
                        DateTime monthlyDt = new DateTime(minDate.Year, minDate.Month, GlobalConst.MonthlySchedDay);

                        foreach (double d in monHxValues)
                        {
                            MonthProductionStruc monHx = new MonthProductionStruc();

                            monHx.CaseId = model.CaseId;
                            monHx.CorpProductId = corpProductId;
                            monHx.CorpScenarioId = corpScenarioId;
                            monHx.Status = Common.RecordStatus.Clean;
                            prodSum += d;
                            monHx.CumToDate = prodSum;
                            monHx.ProductionAmount = d;
                            monHx.ProductionMonth = monthlyDt;
                            monthlyDt = monthlyDt.AddMonths(1);
                            hxLstParam.Add(monHx);
                        }
                    }
                }
            }
            catch
            {
                // Any exception is swallowed here, and the caller receives an empty list with no
                // error being reported.
                hxLstParam.Clear();
            }
        }
    }
}
