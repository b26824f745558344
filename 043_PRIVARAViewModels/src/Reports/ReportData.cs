/*
 * Builds the key/label option lists for report settings from corporate currency, unit and
 * currency-prefix records and from the shared report option lists. Each private builder returns an
 * empty list, never null, for null or empty input. It also turns selected grid items, which arrive
 * as DataRowViews or DataRows, into the DataRows behind them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt;

namespace PRIVARA.ViewModels.Reports
{
    public class ReportData
    {
        public IList<KeyValuePair<int, string>> GetCurrencyData()
        {
            var currencies = CorpCurrencyClass.CorpCurrencyClassInstance.getAll();
            return GetCurrencyOptions(currencies);
        }

        public IList<KeyValuePair<int, string>> GetUnitData()
        {
            var units = CorpConventionClass.CorpConventionClassInstance.getAll();
            return GetUnitOptions(units);
        }

        public IList<KeyValuePair<string, string>> GetRevenueData(string currSym = "$")
        {
            var revenues = CorpCurrencyPrefixClass.CorpCurrencyPrefixClassInstance.getAll();
            // Sorted by Factor ascending so the options run from the smallest conversion factor
            // upward; the sort is applied to the list getAll returned.
            revenues.Sort((x, y) => x.Factor.CompareTo(y.Factor));
            return GetRevenueOptions(revenues, currSym);
        }

        public IList<KeyValuePair<int, string>> GetSummarizationData()
        {    //Scenario Option
            return GetSummarizationOptions(ReportOptionsLists.RptSummaryOptions);
        }

        public IList<KeyValuePair<int, string>> GetDefaultDestinationData()
        {
            return GetDestinationOptions(ReportOptionsLists.RptDestinationOptions);

        }

        public IList<KeyValuePair<int, string>> GetCsvDestinationData()
        {
            var options = new List<KeyValuePair<int, string>>();
            var destList = ReportOptionsLists.RptDestinationOptions;
            if (destList == null || destList.Count == 0)
                return options;

            foreach (var item in destList)
            {
                // Keeps only destination options with id 5 or 9, in their original order; the list
                // is empty when none match.
                if (item.ReportOptionId == 5
                    || item.ReportOptionId == 9)
                {
                    options.Add(new KeyValuePair<int, string>(item.ReportOptionId, item.Label));
                }
            }
            return options;
        }

        public DataRow GetDataRow(object row)
        {
            var drv = row as DataRowView; //we cant do anything else here to figure out if this is selected or not. why? usercontrol which holds this in a collection gets all the selected items in DataRowViews
            // A view whose row is detached is not returned here; the cast below then gives null,
            // because a DataRowView is not a DataRow.
            if (drv != null && drv.Row.RowState != DataRowState.Detached)
            {
                return drv.Row;
            }

            // Plain DataRow items pass through and anything else becomes null.
            return row as DataRow;
        }

        public IList<DataRow> GetDataRows(IEnumerable objects)
        {
            // Items that resolve to null, such as detached rows or unrelated objects, are dropped,
            // so the result can be shorter than the input.
            return objects.Cast<object>()
                   .Select(GetDataRow)
                   .Where(dRow => dRow != null)
                   .ToList();
        }



        private IList<KeyValuePair<int, string>> GetCurrencyOptions(IList<CorpCurrencyStruc> strucs)
        {
            var options = new List<KeyValuePair<int, string>>();
            if (strucs == null || strucs.Count == 0)
                return options;

            // The key is the currency id and the label joins code and symbol; for example, code
            // "EUR" and symbol "€" give "EUR (€)".
            options.AddRange(strucs.Select(currency => new KeyValuePair<int, string>(currency.CorpCurrencyId,
                currency.CurrencyCode + " (" + currency.Symbol + ")")));
            return options;
        }

        private IList<KeyValuePair<int, string>> GetUnitOptions(IList<CorpConventionStruc> strucs)
        {
            var options = new List<KeyValuePair<int, string>>();
            if (strucs == null || strucs.Count == 0)
                return options;

            options.AddRange(strucs.Select(unit => new KeyValuePair<int, string>(unit.CorpConventionId, unit.Label)));
            return options;
        }

        /// <summary>
        /// If a conversion factor different than 1 is provided, then the returned options will show the returned prefix AND symbol. Otherwise, 
        /// only the symbol will be displayed, provided a currency rate of 1 will have undesirable display results.
        /// </summary>
        /// <param name="strucs">the Pw Currency Prefix structs (nullable)</param>
        /// <param name="currSym">the corp currency symbol (nullable)</param>
        /// <returns>A KeyValue Pair, where the Key is the 'Prefix', and the Value is the prefix/symbol combo</returns>
        private IList<KeyValuePair<string, string>> GetRevenueOptions(ICollection<CorpCurrencyPrefixStruc> strucs, string currSym = "$")
        {
            var options = new List<KeyValuePair<string, string>>();
            if (strucs == null || strucs.Count == 0)
                return options;

            // The key is always the prefix. With currSym "$", a record with prefix "K" and factor
            // 1000 gives "K$", while a factor of exactly 1 gives just "$".
            options.AddRange(strucs.Select(revenue => new KeyValuePair<string, string>(revenue.Prefix,
                revenue.Factor != 1 ? revenue.Prefix + currSym : currSym)));
            return options;
        }

        private IList<KeyValuePair<int, string>> GetSummarizationOptions(IList<DisplayReportOptions> strucs)
        {
            var options = new List<KeyValuePair<int, string>>();
            if (strucs == null || strucs.Count == 0)
                return options;

            // Summarization and destination options both map ReportOptionId to Label unchanged.
            options.AddRange(strucs.Select(option => new KeyValuePair<int, string>(option.ReportOptionId, option.Label)));
            return options;
        }

        private IList<KeyValuePair<int, string>> GetDestinationOptions(IList<DisplayReportOptions> strucs)
        {
            var options = new List<KeyValuePair<int, string>>();
            if (strucs == null || strucs.Count == 0)
                return options;

            options.AddRange(strucs.Select(option => new KeyValuePair<int, string>(option.ReportOptionId, option.Label)));
            return options;
        }
    }
}
