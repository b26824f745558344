/*
 * Loads one kind of production history for a case (monthly, cumulative, test or daily) and exposes
 * it as indexed points for graphing, each with a date, a value, a cumulative value and a source
 * case ID. Both public constructors funnel into HiddenConstructor, which picks which list to fill
 * from the GraphProdTypeEnum and records its size in pointCount. Every accessor then switches on
 * that same type to read the matching list, returning -1 or a default date for out-of-range
 * positions. The lookup methods binary-search the loaded list by date, using comparer objects and
 * reusable key records, and turn misses into insertion points or -1.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Graphics.ProjectSettings;

namespace PRIVARA.Graphics
{

    public class HistDataCls
    {
        /// <summary>
        /// Filled through the out parameter of MonHxCls.GetMonHx, and only for the MonthlySched and
        /// Cum types; it stays null for the other types.
        /// </summary>
        public List<MonthProductionStruc> MonHxData;
        /// <summary>
        /// Loaded only for the Test type and sorted by testDateComparer, so that the binary
        /// searches below can rely on ascending test dates.
        /// </summary>
        private List<CaseTestHistValueStruc> testHxData;
        private List<CaseDailyProductionStruc> dailyHxData;
        /// <summary>
        /// Search key reused by the monthly lookups; each search overwrites its ProductionMonth
        /// before calling BinarySearch.
        /// </summary>
        private MonthProductionStruc tempMonHx = new MonthProductionStruc();
        private MonHxDateSort monHxDateComparer = new MonHxDateSort();
        private MonHxMonYearSort monHxMonYearSort = new MonHxMonYearSort();
        private TestDateSort testDateComparer = new TestDateSort();
        private DailyDateSort dailyDateComparer = new DailyDateSort();
        /// <summary>
        /// Number of points in whichever list was loaded; it bounds every position check and is 0
        /// for unhandled types.
        /// </summary>
        private int pointCount;
        private int pCode;
        /// <summary>
        /// Offset added to monthly cumulative values; HiddenConstructor never lets it go below 0.
        /// </summary>
        private double preCumValue;

        private int caseID;
        private GraphProdTypeEnum prodType;
        private int zoneID;
        private HistDataStruct hds;
        /// <summary>
        /// Test and daily search keys, reused like tempMonHx: only their date is set before each
        /// search.
        /// </summary>
        private CaseTestHistValueStruc tempTestHx;
        private CaseDailyProductionStruc tempDailyHx;
        private int xAxisProduct;

        public HistDataCls(PRIVARA.Graphics.ViewModels.ForecastProductViewModel product, GraphProdTypeEnum productDataType, int xAxisPCode, bool isSmoothed, double? preCumData = null)
        {
            // This local shadows the field and is handed to HiddenConstructor, which stores it. An
            // explicit preCumData is used as given, even for graph products.
            double preCumValue = preCumData ?? 0;  //if preCum is null then 0

            var caseData = GraphManager.GetCaseData(product);

            if (product is PRIVARA.Graphics.ViewModels.GraphProductViewModel)
            {
                var graphProdForForecastCase = (PRIVARA.Graphics.ViewModels.GraphProductViewModel)product;

                // Only when no value was passed is the pre-cumulative looked up from the product;
                // a missing result falls back to 0.
                if (preCumData == null)
                    preCumValue = ProductsUtil.GetPreCumValue(graphProdForForecastCase) ?? 0;

                HiddenConstructor(caseData, graphProdForForecastCase.ProductId, productDataType, graphProdForForecastCase.ScenarioId, 0
                                            , graphProdForForecastCase.StreamCategoryId, graphProdForForecastCase.StreamId
                                            , graphProdForForecastCase.StreamInterest, graphProdForForecastCase.CompletionId
                                            , product.ProductType, xAxisPCode, isSmoothed, preCumValue);
            }
            else
            {
                // Products that are not GraphProductViewModel get no stream category, stream or
                // completion (all 0) and gross interest. Both branches pass qualifier 0.
                HiddenConstructor(caseData, product.ProductId, productDataType, product.ScenarioId, 0
                                            , 0, 0
                                            , PRIVARA.Common.Stream_InterestEnum.Int_Gross, 0
                                            , product.ProductType, xAxisPCode, isSmoothed, preCumValue);
            }
        }

        public HistDataCls(GraphsCaseDataModel caseData, int ppCode, int corpScenarioId, int corpQualifierId, GraphProdTypeEnum pprodType
                           , int corpStreamCategoryId, int corpStreamId, Stream_InterestEnum streamInterest, int pzoneID, Product_TypesEnum productType
                           , int xAxisPCode, bool isSmoothed, double preCum
                    )
        {
            HiddenConstructor(caseData, ppCode, pprodType, corpScenarioId, corpQualifierId
                , corpStreamCategoryId, corpStreamId, streamInterest, pzoneID
                , productType, xAxisPCode, isSmoothed, preCum);
        }

        private void HiddenConstructor(GraphsCaseDataModel caseData, int ppCode, GraphProdTypeEnum pprodType, int corpScenarioId, int corpQualifierId
                                       , int corpStreamCategoryId, int corpStreamId, Stream_InterestEnum streamInterest, int pzoneID
                                       , Product_TypesEnum productType, int xAxisPCode, bool isSmoothed, double preCum
                        )
        {
            pCode = ppCode;
            caseID = caseData.CaseId;

            prodType = pprodType;
            zoneID = pzoneID;
            xAxisProduct = xAxisPCode;

            preCumValue = preCum;
            // A negative pre-cumulative is clamped, so cumulative values are never lowered. For
            // example, -50 becomes 0.
            if (preCumValue < 0) preCumValue = 0;

            //for batch print, always use the active scenario of the case.
            if (caseData.IsBatchPrint)
            {
                // The passed scenario is replaced before any data is loaded, so for a batch print
                // every list comes from the active scenario.
                corpScenarioId = caseData.ActiveScenario.CorpScenarioId;
            }


            // Exactly one list is loaded per instance. Later calls read it through the same
            // prodType switch, so prodType must not change after construction.
            switch (prodType)
            {
                case GraphProdTypeEnum.MonthlySched:
                case GraphProdTypeEnum.Cum:
                    // MonthlySched and Cum share the same monthly rows. They differ only in which
                    // column ProdValue reports.
                    MonHxCls.GetMonHx(caseData, pCode, corpScenarioId, corpQualifierId
                                          , corpStreamCategoryId, corpStreamId, streamInterest
                                          , isSmoothed, productType, out MonHxData);
                    pointCount = MonHxData.Count;
                    break;
                case GraphProdTypeEnum.Test:
                    DateTime testHistStartDate = caseData.GetTestHistoryStartDate(zoneID, pCode);
                    DateTime testHistEndDate = caseData.GetTestHistoryEndDate(zoneID, pCode);
                    testHxData = caseData.GetTestHistory(zoneID, pCode, testHistStartDate, testHistEndDate);
                    // Sorting is required because FindIndexGTE, FindIndexGT, FindDateIndex and
                    // FindNearestTestPoint binary-search this list with the same comparer.
                    testHxData.Sort(testDateComparer);
                    pointCount = testHxData.Count;
                    break;
                case GraphProdTypeEnum.DailySched:
                    // The daily list is used in the order returned; the daily binary searches
                    // assume it is already in dailyDateComparer order.
                    dailyHxData = DailyHistoryUtil.GetDailyHistory(caseData, pCode);
                    pointCount = dailyHxData.Count;
                    break;
                default:
                    // Unhandled types load nothing, so Count is 0 and the accessors return their
                    // out-of-range defaults.
                    pointCount = 0;
                    break;
            }


        }

        public HistDataStruct this[int idx]
        {
            get
            {
                // Fills the single hds field from the four accessors and returns it; an
                // out-of-range idx yields the default date and -1 values with case ID 0.
                hds.prodDate = ProdDate(idx);
                hds.prodValue = ProdValue(idx);
                hds.sourceCaseID = SourceCaseID(idx);
                hds.cumToDate = CumValue(idx);
                return hds;
            }
        }

        public int Count
        {
            get
            {
                return pointCount;
            }
        }

        public int SourceCaseID(int pos)
        {
            int retVal = 0;

            // Only test points carry a source case, parsed from WellBoreNumber. Other types, bad
            // positions and non-numeric text all give 0, since a failed TryParse sets retVal to 0.
            if (prodType == GraphProdTypeEnum.Test)
            {
                if (pos >= 0 && pos < pointCount)
                {
                    Int32.TryParse(testHxData[pos].WellBoreNumber,out retVal);
                }
            }
            return retVal;
        }

        public double PreCumValue()
        {
            return preCumValue;
        }

        public DateTime ProdDate(int pos)
        {
            DateTime retVal;

            // Out-of-range positions return CurrentUser.DefaultDate rather than throwing.
            if (pos < 0 || pos >= pointCount)
                return CurrentUser.DefaultDate;

            switch (prodType)
            {
                case GraphProdTypeEnum.MonthlySched:
                case GraphProdTypeEnum.Cum:
                    retVal = MonHxData[pos].ProductionMonth;
                    break;
                case GraphProdTypeEnum.Test:
                    retVal = testHxData[pos].TestDate;
                    break;
                case GraphProdTypeEnum.DailySched:
                    retVal = dailyHxData[pos].ProductionDay;
                    break;
                default:
                    retVal = CurrentUser.DefaultDate;
                    break;
            }
            return retVal;
        }

        public double CumValue(int pos)
        {
            double retVal;

            if (pos < 0 || pos >= pointCount)
                return -1;

            switch (prodType)
            {
                case GraphProdTypeEnum.MonthlySched:
                case GraphProdTypeEnum.Cum:
                    // Adds the pre-cumulative offset: for example, CumToDate 1200 with preCumValue
                    // 300 gives 1500.
                    retVal = MonHxData[pos].CumToDate + preCumValue;
                    break;
                case GraphProdTypeEnum.Test:
                    // Negative test values map to the -1 sentinel. Daily points have no cumulative
                    // value, so they fall to the default case and return -1.
                    retVal = testHxData[pos].TestValue < 0 ? -1 : testHxData[pos].TestValue;
                    break;
                default:
                    retVal = -1;
                    break;
            }
            return retVal;
        }

        public double ProdValue(int pos)
        {
            double retVal;

            if (pos < 0 || pos >= pointCount)
                return -1;

            switch (prodType)
            {
                case GraphProdTypeEnum.MonthlySched:
                    // MonthlySched reports the month's own amount, while Cum below reports the
                    // running total plus the offset. Test values here are not clamped, unlike in
                    // CumValue.
                    retVal = MonHxData[pos].ProductionAmount;
                    break;
                case GraphProdTypeEnum.Test:
                    retVal = testHxData[pos].TestValue;
                    break;
                case GraphProdTypeEnum.DailySched:
                    retVal = dailyHxData[pos].ProductionAmount;
                    break;
                case GraphProdTypeEnum.Cum:
                    retVal = MonHxData[pos].CumToDate + preCumValue;
                    break;
                default:
                    retVal = -1;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the index of the first point dated on or after pDT, or -1 when the list is
        /// empty, every point is earlier, or the type is unhandled.
        /// </summary>
        public int FindIndexGTE(DateTime pDT)
        {
            int idx = -1;
            int histCount = 0;

            switch (prodType)
            {
                case GraphProdTypeEnum.MonthlySched:
                case GraphProdTypeEnum.Cum:
                    tempMonHx.ProductionMonth = pDT;
                    histCount = MonHxData.Count;
                    if (histCount > 0)
                    {
                        idx = MonHxData.BinarySearch(tempMonHx, monHxDateComparer);
                    }
                    break;
                case GraphProdTypeEnum.Test:
                    tempTestHx.TestDate = pDT;
                    histCount = testHxData.Count;
                    if (histCount > 0)
                    {
                        idx = testHxData.BinarySearch(tempTestHx, testDateComparer);
                    }
                    break;
                case GraphProdTypeEnum.DailySched:
                    tempDailyHx.ProductionDay = pDT;
                    histCount = dailyHxData.Count();
                    if (histCount > 0)
                    {
                        idx = dailyHxData.BinarySearch(tempDailyHx, dailyDateComparer);
                    }

                    break;
            }

            //if we didn't find the exact desired date this returns the index of the next larger date, but with the bit-wise not operator (~) applied on top of it.
            if (histCount > 0 && idx < 0)
            {
                // The complement gives the insertion point. For example, with points for Jan, Feb
                // and Mar, searching mid-Feb returns -3, and ~(-3) = 2 selects Mar; searching
                // after Mar gives 3, which equals the count and becomes -1.
                idx = ~idx;
                if (idx >= histCount)
                {
                    idx = -1;
                }
            }


            return idx;
        }

        //Only used by test graphs, does a binary search to find the nearest test point
        public bool FindNearestTestPoint(DateTime theDate, out double theValue)
        {
            // Reads testHxData directly, so it needs an instance built with the Test type. It
            // returns false only when there are no test points.
            theValue = 0;

            if (testHxData.Count <= 0)
                return false;

            tempTestHx.TestDate = theDate;
            int retVal = testHxData.BinarySearch(tempTestHx, testDateComparer);


            //if exact match return it.
            if (retVal >= 0)
            {
                theValue = testHxData[retVal].TestValue;
                return true;
            }

            //get the index of the next later date
            int actualIdx = ~retVal;
            // A date after the last test point takes the last value, with no extrapolation.
            if (actualIdx >= testHxData.Count)
            {
                //return the closest date in the past, we're at the end
                theValue = testHxData[testHxData.Count - 1].TestValue;
                return true;
            }

            int idxLower = actualIdx - 1;
            if (idxLower < 0)
            {
                // A date before the first test point takes the first value.
                theValue = testHxData[actualIdx].TestValue;
                return true;
            }

            double theValHigh = testHxData[actualIdx].TestValue;
            double theValLow = testHxData[idxLower].TestValue;
            // Between two tests the result is the plain mean of the neighbours, for example 40 and
            // 60 give 50. The halves are added separately instead of summing first.
            theValue = (theValHigh / 2) + (theValLow / 2);
            return true;
        }

        /// <summary>
        /// Exact-match lookup: returns the index only when the comparer reports equality; any miss,
        /// and unhandled types, give -1.
        /// </summary>
        public int FindDateIndex(DateTime pDT)
        {
            int retVal;

            switch (prodType)
            {
                case GraphProdTypeEnum.MonthlySched:
                case GraphProdTypeEnum.Cum:
                    tempMonHx.ProductionMonth = pDT;
                    retVal = MonHxData.BinarySearch(tempMonHx, monHxDateComparer);
                    break;
                case GraphProdTypeEnum.Test:
                    tempTestHx.TestDate = pDT;
                    retVal = testHxData.BinarySearch(tempTestHx, testDateComparer);
                    break;
                case GraphProdTypeEnum.DailySched:
                    tempDailyHx.ProductionDay = pDT;
                    retVal = dailyHxData.BinarySearch(tempDailyHx, dailyDateComparer);
                    break;
                default:
                    retVal = -1;
                    break;
            }

            if (retVal < 0)  //Not found is always reported as -1.
                retVal = -1;

            return retVal;
        }

        //Only used by monthly graph, does a binary search to find the nearest monthly point
        public bool FindNearestMonthlyPoint(DateTime theDate, out double theValue)
        {
            theValue = 0;

            //If empty list return 0.
            if (MonHxData.Count <= 0)
                return false;

            // An invalid date falls back to the first month's amount instead of searching.
            if (!GraphUtil.DateIsValid(theDate))
            {
                theValue = MonHxData[0].ProductionAmount;
                return true;
            }

            // Normalises the date to the monthly schedule day, so any day within a month targets
            // that month's stored point.
            DateTime seekingDate = new DateTime(theDate.Year, theDate.Month, GlobalConst.MonthlySchedDay);
            int pos = FindIndexGTE(seekingDate);

            //Beyond the end so return the last month's production
            if (pos < 0)
            {

                theValue = MonHxData[MonHxData.Count - 1].ProductionAmount;
                return true;
            }
            else
            {
                // When the point found is a later month and not the first one, the result is the
                // mean of it and the month before. For example, 100 and 80 give 90.
                if (MonHxData[pos].ProductionMonth != seekingDate && pos > 0)
                {
                    //we are average, grab the other half from the previous month
                    double bigPoint = MonHxData[pos].ProductionAmount;
                    double smallPoint = MonHxData[pos - 1].ProductionAmount;
                    theValue = (bigPoint / 2) + (smallPoint / 2);
                    return true;
                }
                else //perfect or first point
                {
                    // Either an exact match, or a date before the first month; the latter returns
                    // the first amount.
                    theValue = MonHxData[pos].ProductionAmount;
                    return true;
                }
            }
        }

        public int FindDateByMonthYearIndex(DateTime pDT)
        {
            int retVal;

            switch (prodType)
            {
                case GraphProdTypeEnum.MonthlySched:
                case GraphProdTypeEnum.Cum:
                    tempMonHx.ProductionMonth = pDT;
                    // For monthly data this uses monHxMonYearSort rather than monHxDateComparer.
                    // Test and daily searches are the same as in FindDateIndex.
                    retVal = MonHxData.BinarySearch(tempMonHx, monHxMonYearSort);
                    break;
                case GraphProdTypeEnum.Test:
                    tempTestHx.TestDate = pDT;
                    retVal = testHxData.BinarySearch(tempTestHx, testDateComparer);
                    break;
                case GraphProdTypeEnum.DailySched:
                    tempDailyHx.ProductionDay = pDT;
                    retVal = dailyHxData.BinarySearch(tempDailyHx, dailyDateComparer);
                    break;
                default:
                    retVal = -1;
                    break;
            }

            if (retVal < 0)  //Not found is always reported as -1.
                retVal = -1;

            return retVal;
        }

        /// <summary>
        /// Returns the index of the first point strictly after pDT, or -1 when there is none, the
        /// list is empty, or the type is unhandled.
        /// </summary>
        public int FindIndexGT(DateTime pDT)
        {
            int idx = -1;
            int histCount = 0;

            switch (prodType)
            {
                case GraphProdTypeEnum.MonthlySched:
                case GraphProdTypeEnum.Cum:
                    tempMonHx.ProductionMonth = pDT;
                    histCount = MonHxData.Count;
                    if (histCount > 0)
                    {
                        idx = MonHxData.BinarySearch(tempMonHx, monHxDateComparer);
                    }
                    break;
                case GraphProdTypeEnum.Test:
                    tempTestHx.TestDate = pDT;
                    histCount = testHxData.Count;
                    if (histCount > 0)
                    {
                        idx = testHxData.BinarySearch(tempTestHx, testDateComparer);
                    }
                    break;
                case GraphProdTypeEnum.DailySched:
                    tempDailyHx.ProductionDay = pDT;
                    histCount = dailyHxData.Count();
                    if (histCount > 0)
                    {
                        idx = dailyHxData.BinarySearch(tempDailyHx, dailyDateComparer);
                    }

                    break;
            }

            //get the index of the next date greater than requested
            if (histCount > 0 && idx >= 0)
            {
                // An exact hit steps to the next point. With Jan, Feb and Mar, searching Feb gives
                // 1 and then 2; searching Mar gives 3, which becomes -1.
                idx++;
                if (idx >= histCount)
                {
                    idx = -1;
                }
            }
            else if (histCount > 0 && idx < 0)
            {
                // A miss uses the insertion point, which is already the first later date; past the
                // end it becomes -1.
                idx = ~idx;
                if (idx >= histCount)
                {
                    idx = -1;
                }
            }
            else if(histCount <= 0)
            {
                // Covers empty lists and unhandled types, where no search ran.
                idx = -1;
            }


            return idx;
        }
    }
}
