/*
 * Wraps the case economics engine so it can fill production objects with monthly date ranges and
 * values, and adds a label sorter and a grid-cell record. A caller normally runs getProductDates
 * or getProductDate first. These ask the engine for each product's date ranges and snap them to
 * month boundaries. One of the value methods then runs and reads those ranges back as the start
 * and end of each engine request. Results are written into the fields of the passed objects
 * through out arguments, so those objects carry the shared state between calls. Items flagged
 * IsCumable get cumulative values instead of monthly ones, and in list form they take their date
 * ranges from the item just before them.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Orders MonthlyDateStruct items by product label, ignoring case and surrounding whitespace,
    /// so "Oil " and "oil" compare as equal.
    /// </summary>
    public class MonthlyDateStructLabel : IComparer<MonthlyDateStruct>
    {
        public int Compare(MonthlyDateStruct ls, MonthlyDateStruct rs)
        {
            // Both labels must be non-null, because Trim is called on each before comparing.
            return String.Compare(ls.productLabel.Trim(), rs.productLabel.Trim(), true);
        }
    }

    public class monthlyEco
    {
        /// <summary>
        /// Every engine request in this class goes through this object, which the constructor takes
        /// from CaseEco.Instance.
        /// </summary>
        public PRIVARA.PHD.EcoEngine.CaseEco eco;

        public monthlyEco()
        {
            eco = PRIVARA.PHD.EcoEngine.CaseEco.Instance;
        }

        /// <summary>
        /// Fetches one product's values over its form date range, from minFormDate to maxFormDate.
        /// Non-cumable items get monthly values in productionValues; cumable items get cumulative
        /// values in cumValues. The range must already be filled, for example by getProductDate.
        /// </summary>
        public void getMonthlyCumValue(int caseId, int scenarioId, int productId, MonthlyDateStruct production)
        {
            if (!production.IsCumable)
                eco.GetMonthlyValues(
                    caseId: caseId,
                    scenarioId: scenarioId,
                    qualifierId: 0,
                    corpProductId: productId,
                    stream: 0,
                    intType: 0,
                    start: production.productionDates.minFormDate,
                    end: production.productionDates.maxFormDate,
                    prec: Precedence.Case,
                    vals: out production.productionValues
                    );
            else
                eco.GetMonthlyCumValues(
                    caseId: caseId,
                    scenarioId: scenarioId,
                    qualifierId: 0,
                    corpProductId: productId,
                    start: production.productionDates.minFormDate,
                    end: production.productionDates.maxFormDate,
                    precedence: (int)Precedence.Case,
                    vals: out production.cumValues
                    );
        }
        /// <summary>
        /// Prepares one product's date ranges. A non-cumable item fetches its dates from the
        /// engine, and each of its six min and max dates is truncated to the first of its month, so
        /// 2021-07-19 becomes 2021-07-01. Unlike getProductDates, max dates are not rounded up
        /// here. Returns true on every path.
        /// </summary>
        public bool getProductDate(int caseId, int scenarioId,
            MonthlyDateStruct production)
        {
            bool returnValue = true;
            if (!production.IsCumable)
            {
                getProdDates(caseId, scenarioId, production);

                production.productionDates.minFormDate = new DateTime(
                    production.productionDates.minFormDate.Year,
                    production.productionDates.minFormDate.Month, 1);

                production.productionDates.maxFormDate = new DateTime(
                    production.productionDates.maxFormDate.Year,
                    production.productionDates.maxFormDate.Month, 1);

                production.productionDates.minHistDate = new DateTime(
                    production.productionDates.minHistDate.Year,
                    production.productionDates.minHistDate.Month, 1);

                production.productionDates.maxHistDate = new DateTime(
                    production.productionDates.maxHistDate.Year,
                    production.productionDates.maxHistDate.Month, 1);

                production.productionDates.minProjDate = new DateTime(
                    production.productionDates.minProjDate.Year,
                    production.productionDates.minProjDate.Month, 1);

                production.productionDates.maxProjDate = new DateTime(
                    production.productionDates.maxProjDate.Year,
                    production.productionDates.maxProjDate.Month, 1);
            }
            // Cumable items are not fetched here; only their existing form and history dates are
            // truncated, and their projection dates stay as they were. These dates have to be put
            // there beforehand, as getProductDates does by copying them from the preceding item.
            if (production.IsCumable)
            {
                production.productionDates.minFormDate = new DateTime(
                    production.productionDates.minFormDate.Year,
                    production.productionDates.minFormDate.Month, 1);

                production.productionDates.maxFormDate = new DateTime(
                    production.productionDates.maxFormDate.Year,
                    production.productionDates.maxFormDate.Month, 1);

                production.productionDates.minHistDate = new DateTime(
                    production.productionDates.minHistDate.Year,
                    production.productionDates.minHistDate.Month, 1);

                production.productionDates.maxHistDate = new DateTime(
                    production.productionDates.maxHistDate.Year,
                    production.productionDates.maxHistDate.Month, 1);
            }
            return returnValue;
        }

        /// <summary>
        /// Fills every item in the list over its form date range, choosing monthly or cumulative
        /// values per item just as getMonthlyCumValue does. An empty list makes no engine call.
        /// </summary>
        public void getMonthlyValuesWithProjections(int caseId, int scenarioId,
         List<MonthlyDateStruct> production)
        {
            int valueCount = production.Count;
            for (int i = 0; i < valueCount; i++)
            {
                if (!production[i].IsCumable)
                    eco.GetMonthlyValues(
                        caseId: caseId,
                        scenarioId: scenarioId,
                        qualifierId: 0,
                        corpProductId: production[i].productId,
                        stream: 0,
                        intType: 0,
                        start: production[i].productionDates.minFormDate,
                        end: production[i].productionDates.maxFormDate,
                        prec: Precedence.Case,
                        vals: out production[i].productionValues
                        );
                else
                    eco.GetMonthlyCumValues(
                       caseId: caseId,
                       scenarioId: scenarioId,
                       qualifierId: 0,
                       corpProductId: production[i].productId,
                       start: production[i].productionDates.minFormDate,
                       end: production[i].productionDates.maxFormDate,
                       precedence: (int)Precedence.Case,
                       vals: out production[i].cumValues
                       );
            }
        }

        /// <summary>
        /// Uses the same per-item choice as getMonthlyValuesWithProjections, but each request spans
        /// only minHistDate to maxHistDate, so no month after the end of history is requested.
        /// </summary>
        public void getMonthlyValuesNoProjections(int caseId, int scenarioId,
         List<MonthlyDateStruct> production)
        {
            int valueCount = production.Count;
            for (int i = 0; i < valueCount; i++)
            {
                if (!production[i].IsCumable)
                    eco.GetMonthlyValues(
                        caseId: caseId,
                        scenarioId: scenarioId,
                        qualifierId: 0,
                        corpProductId: production[i].productId,
                        stream: 0,
                        intType: 0,
                        start: production[i].productionDates.minHistDate,
                        end: production[i].productionDates.maxHistDate,
                        prec: Precedence.Case,
                        vals: out production[i].productionValues
                        );
                else
                    eco.GetMonthlyCumValues(
                       caseId: caseId,
                       scenarioId: scenarioId,
                       qualifierId: 0,
                       corpProductId: production[i].productId,
                       start: production[i].productionDates.minHistDate,
                       end: production[i].productionDates.maxHistDate,
                       precedence: (int)Precedence.Case,
                       vals: out production[i].cumValues
                       );
            }
        }

        /// <summary>
        /// Returns the product ids the engine reports as dependent on productId, on a projection
        /// basis; the array is whatever the engine's out argument holds.
        /// </summary>
        public int[] getDependentProduct(int caseId, int scenarioId, int productId)
        {
            int[] dependent;
            eco.GetDependentProducts(
                caseId: caseId,
                scenarioId: scenarioId,
                qualifierId: 0,
                corpProductId: productId,
                depProducts: out dependent,
                depBasis: DepBasis.Projection
                );
            return dependent;
        }
        /// <summary>
        /// Rounds a date up to the start of the next month unless it already falls at midnight on
        /// the first. For example, 2020-03-15 gives 2020-04-01, while 2020-03-01 00:00 stays
        /// 2020-03-01.
        /// </summary>
        private DateTime RoundMonth(DateTime dt)
        {
            DateTime newDate = new DateTime(dt.Year, dt.Month, 1);
            if (dt.Day > 1 || dt.Hour > 0 || dt.Minute > 0 || dt.Second > 0)
                newDate = newDate.AddMonths(1);
            return newDate;
        }
        /// <summary>
        /// Prepares date ranges for a whole list. Min dates are truncated to their month and max
        /// dates are rounded up with RoundMonth, so a range ending mid-month still covers that
        /// month. Each cumable item copies the form and history ranges of the item just before it,
        /// so list order matters: a cumable entry must sit right after its base product, and one at
        /// index 0 receives no dates here. Returns true on every path.
        /// </summary>
        public bool getProductDates(int caseId, int scenarioId,
            List<MonthlyDateStruct> production)
        {
            bool returnValue = true;
            int valueCount = production.Count;
            for (int i = 0; i < valueCount; i++)
            {
                if (!production[i].IsCumable)
                {
                    // Only non-cumable items are fetched; cumable ones get their dates from the
                    // copy step below.
                    getProdDates(caseId, scenarioId, production[i]);
                    production[i].productionDates.minFormDate = new DateTime(
                        production[i].productionDates.minFormDate.Year,
                        production[i].productionDates.minFormDate.Month, 1);

                    production[i].productionDates.maxFormDate = RoundMonth(production[i].productionDates.maxFormDate);

                    production[i].productionDates.minHistDate = new DateTime(
                        production[i].productionDates.minHistDate.Year,
                        production[i].productionDates.minHistDate.Month, 1);

                    production[i].productionDates.maxHistDate = RoundMonth(production[i].productionDates.maxHistDate);

                    production[i].productionDates.minProjDate = new DateTime(
                        production[i].productionDates.minProjDate.Year,
                        production[i].productionDates.minProjDate.Month, 1);

                    production[i].productionDates.maxProjDate = RoundMonth(production[i].productionDates.maxProjDate);
                }

                // Copies into the next item from this item after this item has been normalized, so
                // in [oil, oilCum] the oilCum entry gets oil's finished ranges. A run of several
                // cumable items passes the same ranges on from one to the next, because applying
                // the truncation and RoundMonth again leaves already-normalized dates unchanged.
                // Projection dates are not copied.
                if ((i + 1) < production.Count && production[i + 1].IsCumable)
                {
                    production[i + 1].productionDates.minFormDate = new DateTime(
                        production[i].productionDates.minFormDate.Year,
                        production[i].productionDates.minFormDate.Month, 1);

                    production[i + 1].productionDates.maxFormDate = RoundMonth(production[i].productionDates.maxFormDate);

                    production[i + 1].productionDates.minHistDate = new DateTime(
                        production[i].productionDates.minHistDate.Year,
                        production[i].productionDates.minHistDate.Month, 1);

                    production[i + 1].productionDates.maxHistDate = RoundMonth(production[i].productionDates.maxHistDate);

                }
            }
            return returnValue;
        }
        /// <summary>
        /// Asks the engine for the product's dates, keeping history, and stores them in
        /// productionDates. The dates come back unrounded, so callers such as getProductDate
        /// normalize them afterwards.
        /// </summary>
        public void getProdDates(int caseId, int scenarioId,
            MonthlyDateStruct production)
        {
            eco.GetProdDates(
                caseId: caseId,
                scenarioId: scenarioId,
                qualifierId: 0,
                corpProductId: production.productId,
                ignoreHist: false,
                dates: out production.productionDates
                );
        }
        /// <summary>
        /// Makes the same date request as getProdDates, but for an EclChangedData, and passes the
        /// engine's success flag back to the caller.
        /// </summary>
        public bool getEclChangedDates(int caseId, int scenarioId,
            EclChangedData changedData)
        {
            return eco.GetProdDates(
                caseId: caseId,
                scenarioId: scenarioId,
                qualifierId: 0,
                corpProductId: changedData.productId,
                ignoreHist: false,
                dates: out changedData.productionDates
                );
        }
        /// <summary>
        /// Fetches monthly forecast values from eclChangedDate to maxProjDate. maxProjDate comes
        /// from productionDates, which getEclChangedDates fills, so that method must run first.
        /// Returns the engine's success flag.
        /// </summary>
        public bool getEclChangedValues(int caseId, int scenarioId,
            EclChangedData changedData)
        {
            return eco.GetMonthlyValues(
                caseId: caseId,
                scenarioId: scenarioId,
                qualifierId: 0,
                corpProductId: changedData.productId,
                stream: 0,
                intType: 0,
                start: changedData.eclChangedDate,
                end: changedData.productionDates.maxProjDate,
                prec: Precedence.Case,
                vals: out changedData.forecastValues
                );
        }
        /// <summary>
        /// Fetches cumulative values from the caller's start date d to maxHistDate and stores them
        /// in cumValues; maxHistDate must already be set.
        /// </summary>
        public void getCumValues(int caseId, int scenarioId,
            DateTime d, MonthlyDateStruct production)
        {
            eco.GetMonthlyCumValues(
                caseId: caseId,
                scenarioId: scenarioId,
                qualifierId: 0,
                corpProductId: production.productId,
                start: d,
                end: production.productionDates.maxHistDate,
                precedence: (int)Precedence.Case,
                vals: out production.cumValues
                );
        }
        /// <summary>
        /// Fetches cumulative values from eclChangedDate to maxProjDate and stores them in
        /// cumValues, covering the same range as getEclChangedValues.
        /// </summary>
        public void getCumValuesForecast(int caseId, int scenarioId, EclChangedData changed)
        {
            eco.GetMonthlyCumValues(
                caseId: caseId,
                scenarioId: scenarioId,
                qualifierId: 0,
                corpProductId: changed.productId,
                start: changed.eclChangedDate,
                end: changed.productionDates.maxProjDate,
                precedence: (int)Precedence.Case,
                vals: out changed.cumValues
                );
        }

        /// <summary>
        /// Fetches monthly values from d to maxHistDate and stores them in productionValues. Unlike
        /// getMonthlyValuesNoProjections, the start date comes from the caller rather than from
        /// minHistDate.
        /// </summary>
        public void getMonthlyValues(int caseId, int scenarioId,
            DateTime d, MonthlyDateStruct production)
        {
            eco.GetMonthlyValues(
                caseId: caseId,
                scenarioId: scenarioId,
                qualifierId: 0,
                corpProductId: production.productId,
                stream: 0,
                intType: 0,
                start: d,
                end: production.productionDates.maxHistDate,
                prec: Precedence.Case,
                vals: out production.productionValues
                );
        }

        /// <summary>
        /// Works like getMonthlyValues but runs to maxFormDate, the end of the form range, instead
        /// of to the end of history.
        /// </summary>
        public void getMonthlyValuesWithForecasts(int caseId, int scenarioId,
           DateTime d, MonthlyDateStruct production)
        {
            eco.GetMonthlyValues(
                caseId: caseId,
                scenarioId: scenarioId,
                qualifierId: 0,
                corpProductId: production.productId,
                stream: 0,
                intType: 0,
                start: d,
                end: production.productionDates.maxFormDate,
                prec: Precedence.Case,
                vals: out production.productionValues
                );
        }

        /// <summary>
        /// Returns the engine's prior-history value for the product, or -1 when the engine call
        /// reports failure.
        /// </summary>
        public double getPriorHistory(int caseId, int scenarioId, int productId)
        {
            double priorHistory;
            if(!eco.GetPriorHistory(caseId: caseId,
                scenarioId: scenarioId, 
                qualifierId: 0, corpProductId: productId,
                val: out priorHistory))
                priorHistory = -1;
            return priorHistory;
        }
    }

    /// <summary>
    /// Holds one month of production for a product in a given case and scenario: the amount, the
    /// cumulative total to date, the row and column it belongs to, a forecast flag and a record
    /// status.
    /// </summary>
    public class MonthlyProductionCellData : IMonthProduction
    {
        public int CaseId
        {
            get;
            set;
        }

        public int CorpProductId
        {
            get;
            set;
        }
        public int CorpScenarioId
        {
            get;
            set;
        }

        public DateTime ProductionMonth
        {
            get;
            set;
        }

        public double ProductionAmount
        {
            get;
            set;
        }

        public double CumToDate
        {
            get;
            set;
        }

        public int RowIndex
        {
            get;
            set;
        }

        public string ColumnName
        {
            get;
            set;
        }

        public bool IsForecastCell
        {
            get;
            set;
        }

        public RecordStatus Status
        {
            get;
            set;
        }
    }
}
