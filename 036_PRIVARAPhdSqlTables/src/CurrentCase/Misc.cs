using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Common.Enums;
using PRIVARA.Common.DbEnums;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class MonthlyDateStructLabel : IComparer<MonthlyDateStruct>
    {
        public int Compare(MonthlyDateStruct ls, MonthlyDateStruct rs)
        {
            // Case-insensitive compare that ignores surrounding whitespace. A null productLabel
            // throws.
            return String.Compare(ls.productLabel.Trim(), rs.productLabel.Trim(), true);
        }
    }

    /// <summary>
    /// Thin wrapper that passes fixed zero options to the shared engine instance for remarks, node,
    /// economic limit and alternative.
    /// </summary>
    public class monthlyEco
    {
        public PRIVARA.PHD.EcoEngine.CaseEco eco;

        public monthlyEco()
        {
            eco = PRIVARA.PHD.EcoEngine.CaseEco.Instance;
        }

        public void getMonthlyCumValue(int caseId, int scenarioId, int productId, MonthlyDateStruct production)
        {
            // Rate products fill productionValues and cumulative products fill cumValues; the
            // other array is left unchanged. Both cover the form date range, so the dates should
            // be set first with getProductDate.
            if (!production.IsCumable)
                eco.GetMonthlyValues(
                    caseId: caseId,
                    scenarioId: scenarioId,
                    remarksSet: 0,
                    productId: productId,
                    productNode: 0,
                    econLimit: 0,
                    startDate: production.productionDates.minFormDate,
                    endDate: production.productionDates.maxFormDate,
                    alternativeUsed: 0,
                    monthlyValues: out production.productionValues,
                    getRemarks: false,
                    remarksId: 0
                    );
            else
                eco.GetMonthlyCumValues(
                    caseId: caseId,
                    scenarioId: scenarioId,
                    remarksSet: 0,
                    productId: productId,
                    beginDate: production.productionDates.minFormDate,
                    endDate: production.productionDates.maxFormDate,
                    econLimit: 0,
                    monthlyCumValues: out production.cumValues
                    );
        }
        public bool getProductDate(int caseId, int scenarioId,
            MonthlyDateStruct production)
        {
            bool returnValue = true;
            // Unlike getProductDates, this single-record version truncates every date, end dates
            // included. A cumulative record is not refreshed from the engine; only its existing
            // form and history dates are truncated.
            if (!production.IsCumable)
            {
                // Overwrites productionDates before the dates are truncated, so the truncation
                // always acts on freshly fetched engine dates.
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
            // Always true; the engine result is not checked.
            return returnValue;
        }

        /// <summary>
        /// Reads each record over its form date range, which includes forecast months; the dates
        /// must already be set by getProductDates.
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
                        remarksSet: 0,
                        productId: production[i].productId,
                        productNode: 0,
                        econLimit: 0,
                        startDate: production[i].productionDates.minFormDate,
                        endDate: production[i].productionDates.maxFormDate,
                        alternativeUsed: 0,
                        monthlyValues: out production[i].productionValues,
                        getRemarks: false,
                        remarksId: 0
                        );
                else
                    eco.GetMonthlyCumValues(
                       caseId: caseId,
                       scenarioId: scenarioId,
                       remarksSet: 0,
                       productId: production[i].productId,
                       beginDate: production[i].productionDates.minFormDate,
                       endDate: production[i].productionDates.maxFormDate,
                       econLimit: 0,
                       monthlyCumValues: out production[i].cumValues
                       );
            }
        }

        /// <summary>
        /// Same as the projection version but limited to the history date range, so no forecast
        /// months are returned.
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
                        remarksSet: 0,
                        productId: production[i].productId,
                        productNode: 0,
                        econLimit: 0,
                        startDate: production[i].productionDates.minHistDate,
                        endDate: production[i].productionDates.maxHistDate,
                        alternativeUsed: 0,
                        monthlyValues: out production[i].productionValues,
                        getRemarks: false,
                        remarksId: 0
                        );
                else
                    eco.GetMonthlyCumValues(
                       caseId: caseId,
                       scenarioId: scenarioId,
                       remarksSet: 0,
                       productId: production[i].productId,
                       beginDate: production[i].productionDates.minHistDate,
                       endDate: production[i].productionDates.maxHistDate,
                       econLimit: 0,
                       monthlyCumValues: out production[i].cumValues
                       );
            }
        }

        /// <summary>
        /// Returns whatever array the engine passes out, with dependencies taken on a product
        /// basis.
        /// </summary>
        public int[] getDependentProduct(int caseId, int scenarioId, int productId)
        {
            int[] dependent;
            eco.GetDependentProducts(
                caseId: caseId,
                scenarioId: scenarioId,
                remarksSet: 0,
                productId: productId,
                dependentPorducts: out dependent,
                depBasis: DepBasis.depBasisProduct
                );
            return dependent;
        }
        /// <summary>
        /// Rounds up to the next month start unless already exactly at midnight on the 1st;
        /// milliseconds are not checked. Example: 15 Mar 2020 becomes 1 Apr 2020, 1 Mar 2020 00:00
        /// stays 1 Mar 2020.
        /// </summary>
        private DateTime RoundMonth(DateTime dt)
        {
            DateTime newDate = new DateTime(dt.Year, dt.Month, 1);
            if (dt.Day > 1 || dt.Hour > 0 || dt.Minute > 0 || dt.Second > 0)
                newDate = newDate.AddMonths(1);
            return newDate;
        }
        public bool getProductDates(int caseId, int scenarioId,
            List<MonthlyDateStruct> production)
        {
            bool returnValue = true;
            int valueCount = production.Count;
            for (int i = 0; i < valueCount; i++)
            {
                if (!production[i].IsCumable)
                {
                    // Dates are fetched from the engine only for rate products; cumulative
                    // products never call the engine here and depend on the copy below.
                    getProdDates(caseId, scenarioId, production[i]);
                    production[i].productionDates.minFormDate = new DateTime(
                        production[i].productionDates.minFormDate.Year,
                        production[i].productionDates.minFormDate.Month, 1);

                    // End dates round up to the next month start, while start dates truncate, so a
                    // partial final month is still covered by the range.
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

                // A cumulative entry takes its dates from the entry just before it, so a
                // cumulative record must directly follow the rate record it belongs to. If the
                // cumulative entry comes first in the list, or follows another cumulative entry,
                // it keeps whatever dates it already had.
                if ((i + 1) < production.Count && production[i + 1].IsCumable)
                {
                    production[i + 1].productionDates.minFormDate = new DateTime(
                        production[i].productionDates.minFormDate.Year,
                        production[i].productionDates.minFormDate.Month, 1);

                    // The source max dates were already rounded up when the previous entry was a
                    // rate entry, and rounding a month start again leaves it unchanged, so the
                    // pair end on the same month.
                    production[i + 1].productionDates.maxFormDate = RoundMonth(production[i].productionDates.maxFormDate);

                    production[i + 1].productionDates.minHistDate = new DateTime(
                        production[i].productionDates.minHistDate.Year,
                        production[i].productionDates.minHistDate.Month, 1);

                    production[i + 1].productionDates.maxHistDate = RoundMonth(production[i].productionDates.maxHistDate);

                }
            }
            return returnValue;
        }
        public void getProdDates(int caseId, int scenarioId,
            MonthlyDateStruct production)
        {
            eco.GetProdDates(
                caseId: caseId,
                scenarioId: scenarioId,
                remarksSet: 0,
                productId: production.productId,
                forceRedo: false,
                theProdDates: out production.productionDates
                );
        }
        /// <summary>
        /// Passes on the engine's success flag; getProdDates drops it.
        /// </summary>
        public bool getEclChangedDates(int caseId, int scenarioId,
            EclChangedData changedData)
        {
            return eco.GetProdDates(
                caseId: caseId,
                scenarioId: scenarioId,
                remarksSet: 0,
                productId: changedData.productId,
                forceRedo: false,
                theProdDates: out changedData.productionDates
                );
        }
        /// <summary>
        /// Reads forecast values from the changed date through the end of projections.
        /// productionDates must be filled first, for example by getEclChangedDates.
        /// </summary>
        public bool getEclChangedValues(int caseId, int scenarioId,
            EclChangedData changedData)
        {
            return eco.GetMonthlyValues(
                caseId: caseId,
                scenarioId: scenarioId,
                remarksSet: 0,
                productId: changedData.productId,
                productNode: 0,
                econLimit: 0,
                startDate: changedData.eclChangedDate,
                endDate: changedData.productionDates.maxProjDate,
                alternativeUsed: 0,
                monthlyValues: out changedData.forecastValues,
                getRemarks: false,
                remarksId: 0
                );
        }
        /// <summary>
        /// The range starts at the caller's date and ends at the end of history, so forecast months
        /// are left out.
        /// </summary>
        public void getCumValues(int caseId, int scenarioId,
            DateTime d, MonthlyDateStruct production)
        {
            eco.GetMonthlyCumValues(
                caseId: caseId,
                scenarioId: scenarioId,
                remarksSet: 0,
                productId: production.productId,
                beginDate: d,
                endDate: production.productionDates.maxHistDate,
                econLimit: 0,
                monthlyCumValues: out production.cumValues
                );
        }
        /// <summary>
        /// Cumulative values run from the changed date through the end of projections.
        /// </summary>
        public void getCumValuesForecast(int caseId, int scenarioId, EclChangedData changed)
        {
            eco.GetMonthlyCumValues(
                caseId: caseId,
                scenarioId: scenarioId,
                remarksSet: 0,
                productId: changed.productId,
                beginDate: changed.eclChangedDate,
                endDate: changed.productionDates.maxProjDate,
                econLimit: 0,
                monthlyCumValues: out changed.cumValues
                );
        }

        /// <summary>
        /// Ends at maxHistDate; getMonthlyValuesWithForecasts ends at maxFormDate instead.
        /// </summary>
        public void getMonthlyValues(int caseId, int scenarioId,
            DateTime d, MonthlyDateStruct production)
        {
            eco.GetMonthlyValues(
                caseId: caseId,
                scenarioId: scenarioId,
                remarksSet: 0,
                productId: production.productId,
                productNode: 0,
                econLimit: 0,
                startDate: d,
                endDate: production.productionDates.maxHistDate,
                alternativeUsed: 0,
                monthlyValues: out production.productionValues,
                getRemarks: false,
                remarksId: 0
                );
        }

        public void getMonthlyValuesWithForecasts(int caseId, int scenarioId,
           DateTime d, MonthlyDateStruct production)
        {
            eco.GetMonthlyValues(
                caseId: caseId,
                scenarioId: scenarioId,
                remarksSet: 0,
                productId: production.productId,
                productNode: 0,
                econLimit: 0,
                startDate: d,
                endDate: production.productionDates.maxFormDate,
                alternativeUsed: 0,
                monthlyValues: out production.productionValues,
                getRemarks: false,
                remarksId: 0
                );
        }

        /// <summary>
        /// Returns -1 when the engine reports failure, so callers can tell a failure apart from a
        /// real prior history of zero.
        /// </summary>
        public double getPriorHistory(int caseId, int scenarioId, int productId)
        {
            double priorHistory;
            if(!eco.GetPriorHistory(caseId: caseId,
                scenarioId: scenarioId, 
                remarksSet: 0, productId: productId,
                priorHistory: out priorHistory))
                priorHistory = -1;
            return priorHistory;
        }
    }

    /// <summary>
    /// Plain data holder for one production cell, with its month, amount, running cumulative total
    /// and grid position.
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
