/*
 * Builds, edits and saves a DataTable of one case and scenario's monthly production: a
 * prior-history row first, then one row per month. getHistory turns the model phase products into
 * MonthlyDateStruct entries, one per product plus a "Cum " entry for each cumulative product,
 * indexed by label and by id, and fills them through monEco. It then lays out date, product,
 * RecordStatus, per-product status and OrigDate columns and copies the values in. Edits write a
 * cell through the base class, then reload the product, its cumulative column and any dependents
 * from that row's date. setAll upserts non-Clean status cells, the prior row separately from the
 * monthly rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Data.SqlTypes;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Production is held in table format to allow for simple display in a grid.
    /// 
    /// Row [0] is the prior history row. Rows [1...x] hold the monthly data in chronological order,
    /// one row per month of the history (or history and forecast) range.
    /// 
    /// Column [0] is the date, followed by one column per product (and per cumulative product),
    /// the RecordStatus column, one status column per non-cumulative product and the OrigDate column.
    /// </summary>
    public class CaseMonthlyProduction : ProductionTables
    {
        /// <summary>
        /// monEco does the per-product loads here (dates, monthly values, cumulatives, prior
        /// history, dependent ids), while eco supplies formulas, date refreshes and ECL
        /// cumulatives.
        /// </summary>
        monthlyEco monEco;
        /// <summary>
        /// Holds an item only for products whose dependent-id array is non-empty. It is sorted
        /// after filling so hasDependentProducts can binary-search it by label, and it survives
        /// getHistory calls for the same case and scenario.
        /// </summary>
        List<DepenedentProducts> dependentProductsList;
        bool withForeCasts;
        /// <summary>
        /// Suffix for cumulative keys. With the joining space, product "Oil" gets the key "Oil Cum
        /// ", trailing space included, and every lookup rebuilds the key the same way.
        /// </summary>
        const string cumColExt = "Cum ";
        /// <summary>
        /// Entries follow table column order: entry i backs column i + 1, and a cumulative entry
        /// comes straight after its product's entry.
        /// </summary>
        List<MonthlyDateStruct> production;
        /// <summary>
        /// Keyed by trimmed label, cumulative keys such as "Oil Cum " included. Add throws on a
        /// repeated key, so the list must be emptied before products are added again.
        /// </summary>
        SortedList<string, MonthlyDateStruct> productionByLabel;
        /// <summary>
        /// Holds only non-cumulative entries, because a cumulative entry reuses its product's id
        /// and would collide as a key.
        /// </summary>
        SortedList<int, MonthlyDateStruct> productionById;

        CaseEco eco;
        CurrentCaseClass cc;
        /// <summary>
        /// Created once by makePriorUpdateTable and emptied and refilled on every save.
        /// </summary>
        DataTable priorHistUpdateTable;
        /// <summary>
        /// Case and scenario of the loaded table, set by getHistory and passed to every monEco and
        /// eco load. Saved rows carry caseCaseId instead.
        /// </summary>
        int caseId;
        int scenarioId;
        DataTable workTable;

        int caseCaseId;
        /// <summary>
        /// Only Cleara and IsDirty use this list in this class; IsDirty looks here, not at
        /// productionTable.
        /// </summary>
        public SortedList<CaseKeyProductionStruc, phdBaseListCl<MonthProductionStruc>> ProductionList;
        CurrentUserClass cu;

        public bool ProjectionHasPrecedence
        {
            get
            {
                return cc.ProjectionHasPrecedence;
            }

        }

        public bool WithForecasts
        {
            get
            {
                return withForeCasts;
            }
        }

        /// <summary>
        /// Find product start (not formation) date
        /// </summary>
        /// <param name="colLabel">This should be a product (data) label, not the display counterpart</param>
        internal DateTime StartProduction(string colLabel)
        {
            // An unknown label returns 1799-12-31, a date that the year checks in this class (year
            // 1800 or later) treat as no date.
            DateTime d = new DateTime(1799, 12, 31);
            int ndx = productionByLabel.IndexOfKey(colLabel);

            if (ndx >= 0)
            {
                d = productionByLabel.Values[ndx].productionDates.minHistDate;
            }
            return d;
        }

        /// <summary>
        /// Find product last production date (not formation date)
        /// </summary>
        /// <param name="colLabel">This should be a product (data) label, not the display counterpart</param>
        internal DateTime EndProduction(string colLabel)
        {
            // Same lookup as StartProduction but returns maxHistDate, with the same 1799-12-31
            // result for an unknown label.
            DateTime d = new DateTime(1799, 12, 31);
            int ndx = productionByLabel.IndexOfKey(colLabel);

            if (ndx >= 0)
            {
                d = productionByLabel.Values[ndx].productionDates.maxHistDate;
            }
            return d;
        }

        /// <summary>
        /// Returns the first projection month of the labelled product, or 1799-12-31 when the label
        /// is not a key.
        /// </summary>
        internal DateTime StartProjections(string colLabel)
        {
            DateTime d = new DateTime(1799, 12, 31);
            int ndx = productionByLabel.IndexOfKey(colLabel);

            if (ndx >= 0)
            {
                d = productionByLabel.Values[ndx].productionDates.minProjDate;
            }
            return d;
        }

        /// <summary>
        /// Returns the last projection month of the labelled product, or 1799-12-31 when the label
        /// is not a key.
        /// </summary>
        internal DateTime EndProjections(string colLabel)
        {
            DateTime d = new DateTime(1799, 12, 31);
            int ndx = productionByLabel.IndexOfKey(colLabel);

            if (ndx >= 0)
            {
                d = productionByLabel.Values[ndx].productionDates.maxProjDate;
            }
            return d;
        }

        /// <summary>
        /// Prepare to read/re-read production.
        /// </summary>
        private void Clear()
        {
            // The current table object is emptied in place (rows, key, columns), so anything still
            // bound to it sees an empty table until getHistory assigns the rebuilt one.
            if (productionTable != null)
            {
                productionTable.Rows.Clear();
                productionTable.PrimaryKey = null;
                productionTable.Columns.Clear();
            }
            if (historyDates != null)
            {
                historyDates.Clear();
            }
            else
            {
                historyDates = new List<ProductionDates>();
            }

            if (production != null)
            {
                production.Clear();
            }
            else
            {
                production = new List<MonthlyDateStruct>();
            }

            if (productionByLabel == null)
            {
                productionByLabel = new SortedList<string, MonthlyDateStruct>();
            }
            else
            {
                productionByLabel.Clear();
            }

            if (productionById == null)
            {
                productionById = new SortedList<int, MonthlyDateStruct>();
            }
            else
            {
                productionById.Clear();
            }

            if (DisplayList == null)
            {
                DisplayList = new List<ProductionColumns>();
            }
            else
            {
                DisplayList.Clear();
            }

            // The dependents list is only created here and never emptied; getHistory decides
            // separately whether to clear it.
            if (dependentProductsList == null)
                dependentProductsList = new List<DepenedentProducts>();

        }

        /// <summary>
        /// Find the cumable column label - having already been prepared during buildTable().Then load full monthly
        /// cumlative column for given cumable product - across full monthly date history range. Cumable columns always begin
        /// at BOM origination.
        /// </summary>
        private int  loadMonthlyCumForPrior(string colLabel)
        {
            int ndx = -1;
            // The cumulative key is the label plus " " plus "Cum ", so "Oil" is looked up as "Oil
            // Cum ". The dates are loaded first so minFormDate is current when the cumulatives are
            // read from it; a missing key returns -1 and loads nothing.
            int ndx2 = productionByLabel.IndexOfKey(colLabel + " " + cumColExt);
            if (ndx2 >= 0)
            {
                ndx = ndx2;
                monEco.getProdDates(caseId, scenarioId, productionByLabel.Values[ndx2]);                
                monEco.getCumValues(caseId, scenarioId, productionByLabel.Values[ndx2].productionDates.minFormDate, productionByLabel.Values[ndx2]);
            }
            return ndx;
        }

        /// <summary>
        /// Find the cumable column label - having already been prepared during buildTable().Then load the monthly
        /// cumlative column for given cumable product from the given date.
        /// </summary>
        private int loadMonthlyCum(string colLabel, DateTime d)
        {
            int ndx = -1;
            
            // Same key rule as loadMonthlyCumForPrior, but the cumulatives start at d instead of
            // the product's minimum formation date.
            int ndx2 = productionByLabel.IndexOfKey(colLabel + " " + cumColExt);
            if (ndx2 >= 0)
            {
                ndx = ndx2;
                monEco.getProdDates(caseId, scenarioId, productionByLabel.Values[ndx2]);
                monEco.getCumValues(caseId, scenarioId, d, productionByLabel.Values[ndx2]);
            }

            return ndx;
        }

        /// <summary>
        /// Load a full monthly histry range of product data by label. Uniqueness is assumed because load
        /// is run against a combination of cases(local), case/scenario(local), and product (also assumed to be unique and specific to case/scenario).
        /// </summary>
        private void loadMonthlyValue(MonthlyDateStruct mds)
        {
            // The dates must be read first, because the value load starts at the freshly read
            // minFormDate.
            monEco.getProdDates(caseId, scenarioId, mds);
            monEco.getMonthlyValues(caseId, scenarioId, mds.productionDates.minFormDate, mds);
        }

        /// <summary>
        /// Load a production history for given row range for product identified.
        /// </summary>
        private void loadMonthlyValue(MonthlyDateStruct mds, DateTime d )
        {
            // Dates are refreshed first, but the values start at the caller's d, so rows before d
            // are not reloaded.
            monEco.getProdDates(caseId, scenarioId, mds);
            monEco.getMonthlyValues(caseId, scenarioId, d, mds);
        }

        /// <summary>
        /// Seek out product by label, and load its monthly values from the given date.
        /// </summary>
        private int loadMonthlyValue(string colLabel, MonthlyDateStructLabel mdsl, DateTime d)
        {
            int ndx = -1;
            // Returns the entry's position in productionByLabel after loading its dates and its
            // values from d, or -1 when the label is not a key.
            int x2 = productionByLabel.IndexOfKey(colLabel);
            if (x2 >= 0)
            {
                ndx = x2;
                monEco.getProdDates(caseId, scenarioId, productionByLabel.Values[x2]);
                monEco.getMonthlyValues(caseId, scenarioId, d, productionByLabel.Values[x2]);
            }

            return ndx;
        }

        /// <summary>
        /// Load the dependent products of every product of the case/scenario, sorted for lookup by product label.
        /// </summary>
        private void ReadDependentProducts()
        {
            // Every entry is queried, cumulative ones included, so a cumulative entry that has
            // dependents gets its own item under its "Cum " label.
            for (int ndx = 0; ndx < production.Count; ndx++)
            {
                AddDependentProduct(production[ndx].productId, production[ndx].productLabel);
            }
            // Must follow the last Add, since hasDependentProducts binary-searches this list.
            dependentProductsList.Sort();
        }

        private void AddDependentProduct(int productId, string productLabel)
        {
            DepenedentProducts dependents;

            // A null or empty result adds nothing, so such a product is never found by
            // hasDependentProducts.
            int[] dynamicProducts = monEco.getDependentProduct(caseId, scenarioId, productId);
            if (dynamicProducts != null && dynamicProducts.Length > 0)
            {
                dependents = new DepenedentProducts();
                dependents.ProductId = productId;
                dependents.ProductLabel = productLabel;
                dependents.dependentProducts = dynamicProducts;
                dependentProductsList.Add(dependents);
            }
        }

        /// <summary>
        /// Writes each dependent's stored prior-history value into row 0 of that dependent's own
        /// column. Ids of zero or less, and ids without a display column, are skipped.
        /// </summary>
        private void updatePriorDepenedentProducts(int index, string colLabel)
        {
            ProductionColumns pc = null;
            DepenedentProducts dependent;

            dependent = dependentProductsList[index];
            int pbyIndex, pdIndex;
            double value;

            for (int i = 0; i < dependent.dependentProducts.Length; i++)
            {
                if (dependent.dependentProducts[i] > 0)
                {
                    pc = FindDisplayListById(dependent.dependentProducts[i]);
                    if (pc != null)
                    {
                        // The value is written to the dependent pc's own table column.
                        pbyIndex = productionByLabel.IndexOfKey(colLabel);
                        value = monEco.getPriorHistory(caseId, scenarioId, pc.ProductId);
                        productionTable.Rows[0].SetField<double>(pc.ColumnIndex, value);
                    }
                }
            }
        }

        /// <summary>
        /// Reloads each dependent from its minimum formation date and rewrites its column from that
        /// date's row, so the dependent's whole range is redone after a prior-history change.
        /// </summary>
        private void updatePriorDepenedentProducts(int index, string colLabel, DataRow dr)
        {
            ProductionColumns pc = null;
            DepenedentProducts dependent;

            dependent = dependentProductsList[index];
            int pbiIndex, pbyIndex, pdIndex;

            for (int i = 0; i < dependent.dependentProducts.Length ; i++)
            {
                if (dependent.dependentProducts[i] > 0)
                {
                    pc = FindDisplayListById(dependent.dependentProducts[i]);
                    if (pc != null)
                    {
                        pbiIndex = productionById.IndexOfKey(dependent.dependentProducts[i]);
                        pbyIndex = productionByLabel.IndexOfKey(productionById.Values[pbiIndex].productLabel);

                        loadMonthlyValue(productionByLabel.Values[pbyIndex], productionById.Values[pbiIndex].productionDates.minFormDate);
                        ResetProductValues(productionById.Values[pbiIndex], productionById.Values[pbiIndex].productionDates.minFormDate, pc.ColumnIndex);
                    }
                }
            }
        }

        /// <summary>
        /// For each dependent id above zero that has a display column, reloads the dependent's
        /// values from the edited row's date and writes them down its column from that row on;
        /// earlier rows keep their values.
        /// </summary>
        private void updateDepenedentProducts(int index, string colLabel, DataRow dr)
        {
            ProductionColumns pc = null;
            DepenedentProducts dependent;

            dependent = dependentProductsList[index];
            int pbiIndex, pbyIndex, pdIndex;

            for (int i = 0; i < dependent.dependentProducts.Length; i++)
            {
                if (dependent.dependentProducts[i] > 0)
                {
                    pc = FindDisplayListById(dependent.dependentProducts[i]);
                    if (pc != null)
                    {
                        pbiIndex = productionById.IndexOfKey(dependent.dependentProducts[i]);
                        // An id that is not a key in productionById gives -1 and is skipped, as is
                        // any id at or past the end of its values.
                        if (productionById.Values != null && pbiIndex >= 0 && productionById.Values.Count > pbiIndex)
                        {
                            pbyIndex = productionByLabel.IndexOfKey(productionById.Values[pbiIndex].productLabel);

                            loadMonthlyValue(productionByLabel.Values[pbyIndex], dr.Field<DateTime>(0));
                            ResetProductValues(productionById.Values[pbiIndex], dr.Field<DateTime>(0), pc.ColumnIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the dependent's index in dependentProductsList, or -1. The probe carries only
        /// ProductLabel, so a match depends on the list being ordered by the same comparison
        /// BinarySearch uses, as Sort in ReadDependentProducts arranged.
        /// </summary>
        private int hasDependentProducts(string colLabel)
        {
            int ndx = -1;

            DepenedentProducts dynamicProducts = new DepenedentProducts();
            dynamicProducts.ProductLabel = colLabel;
            int pdIndex = dependentProductsList.BinarySearch(dynamicProducts);
            if (pdIndex >= 0)
            {
                ndx = pdIndex;
            }
            return ndx;
        }

        #region new table methods

        /// <summary>
        /// Load the current primed table defined by the product (data) columns and load them with data per the given cases incoming.
        /// Note that the display tables are also setup. The Display table acts more as a UI definition - and as an index to the
        /// application's product data columns.
        /// </summary>
        public DataTable getHistory(int caseId, int scenarioId, bool withForeCasts=true, bool forceClear=false)
        {
            DataTable dtable;
            // Only getHistory takes lockObj, so concurrent reloads rebuild the shared lists and
            // table one after another.
            lock (lockObj)
            {
                // Product state is always rebuilt, since readMonthlyPhase adds every product again
                // and the sorted lists reject duplicate keys.
                Clear();
                // Dependents are dropped only when forced or when the case or scenario changed.
                // Otherwise the earlier list is reused, and because it is not empty
                // ReadDependentProducts below is skipped.
                if (forceClear || this.caseId != caseId || this.scenarioId != scenarioId)
                {
                    dependentProductsList.Clear();
                }
                this.withForeCasts = withForeCasts;
                this.caseId = caseId;
                this.scenarioId = scenarioId;
                // readMonthlyPhase must come first: it creates the production entries that the
                // date and value loads then fill in place.
                readMonthlyPhase();
                monEco.getProductDates(this.caseId, this.scenarioId, production);
                // withForeCasts also decides whether AddRowsByDate and AddTableHistory use the
                // formation range or only the history range.
                if (withForeCasts)
                {
                    monEco.getMonthlyValuesWithProjections(this.caseId, this.scenarioId, production);
                }
                else
                {
                    monEco.getMonthlyValuesNoProjections(this.caseId, this.scenarioId, production);
                }
                dtable = buidTable();
                // Rows are added only once every column exists; AddTableHistory nulls each entry's
                // value arrays as it copies them.
                AddTableData(dtable);

                if (dependentProductsList.Count <= 0)
                {
                    ReadDependentProducts();
                }

                // The rebuilt table replaces the one Clear emptied, and is what every later edit
                // and save works on.
                productionTable = dtable;
            }
            return productionTable;
        }

        protected override void readMonthlyPhase()
        {
            phdBaseListCl<ModelPhaseConfigProductsStruc> products;
            // dx starts at 1 because column 0 is the date. Each display entry takes the next
            // index, product first and then its cumulative, matching the column order
            // AddProductColumns builds from production.
            int dx = 1;

            if (cc == null)
            {
                // cc comes from the shared instance and is fetched on first use only.
                cc = CurrentCaseClass.CurrentCaseClassInstance;
            }

            products = cc.ModelPhaseData.Products;

            for (int x = 0; x < products.Count; x++)
            {
                // A product can pass both checks; it then gets a plain entry and a cumulative
                // entry, in that order, each with a display column.
                if (productChecks.validProduct(products[x]))
                {
                    addProduct(products[x]);
                    dx = AddDisplayColumns(products[x], dx, products[x].ProductType);
                }
                if (productChecks.validCumProduct(products[x]))
                {
                    addProduct(products[x], cumColExt);
                    // The cumulative display entry is given CorpProductId, so it shares its
                    // product's id and FindDisplayListById returns whichever of the two comes
                    // first in DisplayList.
                    dx = AddDisplayColumns(products[x], dx, products[x].CorpProductId, cumColExt);
                }
            }
        }

        private void addPriorHistoryRow(DataTable dt)
        {
            DataRow dr =dt.NewRow();


            // The prior row carries CurrentUser.DefaultDate instead of a month.
            dr[0] = CurrentUser.DefaultDate;

            int ndx;
            double d;
            ProductionColumns pcol;

            // Only non-cumulative entries are handled. Each prior value goes to the product's
            // column and the next column, which is the product's cumulative column when
            // readMonthlyPhase created one right after it.
            for (int px = 0; px < production.Count; px++)
            {
                pcol = FindDisplayColumn(production[px].productLabel, out ndx);

                if (!production[px].IsCumable)
                {
                    d = getMonthlyPriorHistory(pcol.ProductId);

                    dr[pcol.ColumnIndex] = d;
                    dr[pcol.ColumnIndex + 1] = d;

                    if (!production[px].IsCumable)
                    {
                        // Starting as Clean means the save skips these cells until an edit changes
                        // their status.
                        dr[pcol.StatusIndex] = (int)RecordStatus.Clean;
                    }
                }
            }
            dt.Rows.Add(dr);
        }

        private double getMonthlyPriorHistory(int productId)
        {
            double d = 0;

            d = monEco.getPriorHistory(caseId, scenarioId, productId);

            return d;
        }

        /// <summary>
        /// Rebuilds the prior-history update rows from row 0's status cells and writes them only
        /// when at least one is not Clean.
        /// </summary>
        private void updatePriorHistory(IPhdAdo ado)
        {
            if (priorHistUpdateTable == null)
            {
                makePriorUpdateTable();
            }

            priorHistUpdateTable.Rows.Clear();

            AddPriorHistoryRowUpdate();

            if (priorHistUpdateTable.Rows.Count > 0)
            {
                // Sent through the given stored procedure name and table type; the column order of
                // priorHistUpdateTable must match that type.
                WriteUpdateTable(ado, "cases.upsert_PriorHistory", "cases.CasePriorHistoryType", priorHistUpdateTable);
            }

        }

        protected void makePriorUpdateTable()
        {
            // Columns are filled by position 0 to 4 in primePriorHistoryUpdateRow, so their order
            // here must not change.
            priorHistUpdateTable = new DataTable("prior");

            DataColumn dc;

            dc = new DataColumn("priorHistoryId", System.Type.GetType("System.Int32"));
            priorHistUpdateTable.Columns.Add(dc);

            dc = new DataColumn("PriorValue", System.Type.GetType("System.Double"));
            priorHistUpdateTable.Columns.Add(dc);

            dc = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            priorHistUpdateTable.Columns.Add(dc);

            dc = new DataColumn("ProductId", System.Type.GetType("System.Int32"));
            priorHistUpdateTable.Columns.Add(dc);

            dc = new DataColumn("RowAction", System.Type.GetType("System.Int32"));
            priorHistUpdateTable.Columns.Add(dc);
        }

        protected void AddPriorHistoryRowUpdate()
        {
            DataRow updaterow = priorHistUpdateTable.NewRow();
            int status;
            ProductionColumns pc;

            // startProductStatus and origDateIndex, set by setAll, bound exactly the per-product
            // status columns, so each product is checked once.
            for (int i = startProductStatus; i < origDateIndex ; i++)
            {
               // A row is added only when priming returns true, and a fresh row is then created so
               // the next product does not overwrite the one just added.
               if (primePriorHistoryUpdateRow(updaterow, productionTable.Rows[0], productionTable.Columns[i].ColumnName, caseCaseId, 
                   (RecordStatus)productionTable.Rows[0].Field<int>(i)))
                {
                    priorHistUpdateTable.Rows.Add(updaterow);
                    updaterow = priorHistUpdateTable.NewRow();
                }
            }
        }

        protected virtual bool primePriorHistoryUpdateRow(DataRow destRow, DataRow srcRow, string colLabel, int caseId, RecordStatus status)
        {
            if (status == RecordStatus.Clean)
            {
                return false;
            }

            // The status column's name is mapped back to its product's display entry, whose
            // ColumnIndex gives the value cell in the source row.
            ProductionColumns pc = FindDisplayColumnByStatus(colLabel);

            // Ids are negative and count down per added row, -1 for the first and -2 for the
            // second, because Rows.Count is read before this row is added.
            destRow.SetField<int>(0, (priorHistUpdateTable.Rows.Count + 1) * -1);
            destRow.SetField<double>(1, srcRow.Field<double>(pc.ColumnIndex));
            destRow.SetField<int>(2, caseId);
            destRow.SetField<int>(3, pc.ProductId);
            destRow.SetField<int>(4, (int) status);

            return true;

        }

        #endregion

        #region support methods

        /// <summary>
        /// given this situation, SetProductValue does not account for reloading the history when forecasted. It just
        /// reloads the single cell of data which leaves the history hips to pop when zones trended are reloaded. This
        /// method handles/manages the condition where a change is made and reload history is invoked.
        /// </summary>
        public DataRow ResetProductValuesWithForecasts(List<IMonthProduction> prodList)
        {
            if (prodList == null || prodList.Count <= 0)
            {
                return null;
            }

            int ndx;
            int pdIndex;

            // The base call skips this class's SetProductValue override, so no reload runs per
            // item; the column, cumulative and dependent reloads below run once for the whole
            // list.
            DataRow dr = base.SetProductValue(prodList[0].RowIndex, prodList[0].ColumnName, prodList[0].ProductionAmount, prodList[0].IsForecastCell);
            // A row index of 0 or less is the prior row. SetPriorProductValue also updates the
            // cumulative prior cell and reloads the product, and a single prior-row item returns
            // here with its row.
            if (prodList[0].RowIndex <= 0)
            {
                SetPriorProductValue(prodList[0].RowIndex, prodList[0].ColumnName, prodList[0].ProductionAmount, prodList[0].IsForecastCell);
                if (prodList.Count == 1)
                {
                    return dr;
                }
            }


            // The remaining items are written as given, with no reload between them.
            for (int mpx = 1; mpx < prodList.Count; mpx++)
            {
                base.SetProductValue(prodList[mpx]);
            }

            ProductionColumns pc;
            DateTime mDate;
            int mndx;
            MonthlyDateStruct mds;

            pc = FindDisplayColumn(prodList[0].ColumnName, out ndx);

            if (pc != null)
            {
                // Expects the display label to be a key in productionByLabel, since the index is
                // used without a check.
                mndx = productionByLabel.IndexOfKey(pc.ColumnLabel);
                mds = productionByLabel.Values[mndx];
                monEco.getProdDates(caseId, scenarioId, mds);
                // Values are reloaded with forecasts from minFormDate and written down the column
                // from that date's row, so the product's whole formation range is rewritten.
                monEco.getMonthlyValuesWithForecasts(caseId, scenarioId, mds.productionDates.minFormDate, mds);
                resetDisplayTableHistory(pc, mds, mds.productionDates.minFormDate);
            }

            // The cumulative column, when the product has one, is reloaded from the first item's
            // row date onward.
            pc = FindDisplayColumn(prodList[0].ColumnName + " " + cumColExt, out ndx);
            if (pc != null)
            {
                processCumableColumn(pc, dr.Field<DateTime>(0));
            }

            pdIndex = hasDependentProducts(prodList[0].ColumnName);
            if (pdIndex >= 0)
            {
                updateDepenedentProducts(pdIndex, prodList[0].ColumnName, dr);
            }

            // After a multi-item or monthly-row edit this returns null; only the single prior-row
            // case returns the edited row.
            return null;

        }

        /// <summary>
        /// Reload a given product (usually the entire column).
        /// </summary>
        public void ReloadProduct(List<IMonthProduction> prodList)
        {
            // Each item is reloaded on its own, so a list holding the same product twice reloads
            // it twice.
            for (int ndx = 0; ndx < prodList.Count; ndx++)
            {
                ReloadProductForDelete(prodList[ndx]);
            }
        }

        public void deleteProducts(int rowIndex, string colLabel, int numberRows)
        {
            deleteProduct(rowIndex, colLabel, numberRows);
        }

        /// <summary>
        /// Reloads deleted/forecast-cancelled products from the database, both individually and forcumable if
        /// the deletion orginated with the Cumable column.
        /// </summary>
        public void ReloadProductForDelete(IMonthProduction product)
        {
            MonthlyDateStruct mds = new MonthlyDateStruct();
            // Expects product.CorpProductId to be in productionById. The label of that entry then
            // finds both the productionByLabel entry and the table column.
            int pIndex = productionById.IndexOfKey(product.CorpProductId);
            int mIndex = productionByLabel.IndexOfKey(productionById.Values[pIndex].productLabel);
            int cIndex = productionTable.Columns.IndexOf(productionById.Values[pIndex].productLabel);

            // The product is reloaded from its minimum formation date and written from that date's
            // row; ResetProductValues then refreshes the entry's dates.
            loadMonthlyValue(productionByLabel.Values[mIndex], productionById.Values[pIndex].productionDates.minFormDate);
            // The table column is found by the product's column name.
            ResetProductValues(productionById.Values[pIndex], productionById.Values[pIndex].productionDates.minFormDate, cIndex);

            // The cumulative entry is found by its own key; products without one are skipped.
            int cumIndex = loadMonthlyCum(productionByLabel.Values[mIndex].productLabel, productionById.Values[pIndex].productionDates.minFormDate);
            // For a cumulative entry ResetProductValues finds its column by the entry's own label,
            // so the index passed here does not decide where the cumulatives go.
            if (cumIndex >= 0)
            {
                ResetProductValues(productionByLabel.Values[cumIndex], productionById.Values[pIndex].productionDates.minFormDate, cIndex);
            }
        }

        /// <summary>
        /// Handle Value sets/reloads for product operations that require forecasts date ranges (EDLA, deleteProduct, DiretctEntryDlg, EditForecast and AnnualEditor).
        /// Each are responsible for extracting the forecast date range and building the rows list of day/productRange's.
        /// </summary>
        public DataRow ResetProductValues(List<IMonthProduction> prodList)
        {
            if (prodList == null || prodList.Count <= 0)
            {
                return null;
            }

            int ndx;
            int pdIndex;
            ProductionColumns pc;
            DataRow dr;

            // A delete on a monthly row (index above 0) goes through DeleteValues, which also
            // reloads cumulatives and dependents; the first cell is then written again through the
            // base class and its row returned.
            if (prodList[0].Status == RecordStatus.Delete && prodList[0].RowIndex > 0)
            {
                DeleteValues(prodList);
                dr = base.SetProductValue(prodList[0].RowIndex, prodList[0].ColumnName, prodList[0].ProductionAmount, prodList[0].IsForecastCell);
                return dr;
            }

            dr = base.SetProductValue(prodList[0].RowIndex, prodList[0].ColumnName, prodList[0].ProductionAmount, prodList[0].IsForecastCell);
            // As in ResetProductValuesWithForecasts, the prior row also updates its cumulative
            // prior cell, and a single prior-row item returns early.
            if (prodList[0].RowIndex <= 0)
            {
                SetPriorProductValue(prodList[0].RowIndex, prodList[0].ColumnName, prodList[0].ProductionAmount, prodList[0].IsForecastCell);
                if (prodList.Count == 1)
                {
                    return dr;
                }
            }


            for (int mpx = 1; mpx < prodList.Count; mpx++)
            {
                base.SetProductValue(prodList[mpx]);
            }

            pc = FindDisplayColumn(prodList[0].ColumnName, out ndx);

            if (pc != null)
            {
                // The cumulative column is reloaded from the first item's row date onward; rows
                // dated in 1800 or earlier skip this.
                reloadProductCums(pc, dr);
            }

            pdIndex = hasDependentProducts(prodList[0].ColumnName);
            if (pdIndex >= 0)
            {
                // Dependents are reloaded from the same row date, after the cumulative column.
                updateDepenedentProducts(pdIndex, prodList[0].ColumnName, dr);
            }
            return dr;
        }

        private void DeleteValues(List<IMonthProduction> prodList)
        {
            int ndx, ndx2, ndx4, ndx3;
            ProductionColumns pc;
            DataRow dr;

            for (int i = 0; i < prodList.Count; i++)
            {
                // Each item is deleted through deleteProduct, and the first index FindColumnIndex
                // returns for its column is set to 0 in the item's row.
                deleteProduct(prodList[i].RowIndex, prodList[i].ColumnName);
                FindColumnIndex(prodList[i].ColumnName, out ndx, out ndx2);
                productionTable.Rows[prodList[i].RowIndex].SetField<int>(ndx, 0);
            }

            // Every reload below starts at the first item's row, even for items on later rows.
            dr = productionTable.Rows[prodList[0].RowIndex];

            for (int i = 0; i < prodList.Count; i++)
            {
                pc = FindDisplayColumn(prodList[i].ColumnName, out ndx4);

                if (pc != null)
                {
                    reloadProductCums(pc, dr);
                }

                ndx3 = hasDependentProducts(prodList[i].ColumnName);
                if (ndx3 >= 0)
                {
                    updateDepenedentProducts(ndx3, prodList[i].ColumnName, dr);
                }

            }

        }

        #region code for management of metadata reload

        /// <summary>
        /// Simple value reload(via SetProductValue) for displayed values based on the defined cases mindate and maxdate. Nothing added to the DataSource metadata.
        /// </summary>
        public override DataRow SetProductValue(int index, string colLabel, double newValue, bool isForecastCell = false)//columnIndex works
        {
            int cumableColumnIndex;
            int ndx;
            DataRow dr;

            // The base write comes first; the cumulative column and dependents are then reloaded
            // from this row's date onward.
            dr = base.SetProductValue(index, colLabel, newValue, isForecastCell);

            //load changed cumable columns
            ProductionColumns pc = FindDisplayColumn(colLabel, out cumableColumnIndex);
            if (pc != null)
            {
                reloadProductCums(pc, dr);
            }

            ndx = hasDependentProducts(colLabel);
            if (ndx >= 0)
            {
                updateDepenedentProducts(ndx, colLabel, dr);
            }
            return dr;
        }

        /// <summary>
        /// Simple reload of product based on label
        /// </summary>
        public bool ReLoadProductColumn(int rowIndex, double newValue, string colLabel, bool isForecastCell = false)
        {
            bool f = true;
            // The value is written through the base class, then the product and its cumulative
            // column are reloaded from minHistDate rather than from the edited row. The method
            // always returns true.
            base.SetProductValue(rowIndex, colLabel, newValue);

            int ndx;
            ProductionColumns pc;
            MonthlyDateStruct mds;
            int mndx;

            pc = FindDisplayColumn(colLabel, out ndx);
            if (pc != null)
            {
                mndx = productionByLabel.IndexOfKey(pc.ColumnLabel);
                if (mndx >= 0)
                {
                    mds = productionByLabel.Values[mndx];
                    // Reload, column rewrite and cumulative reload all start at the same
                    // minHistDate, so their values line up row for row.
                    reloadProductValues(mds);
                    resetDisplayTableHistory(pc, mds, mds.productionDates.minHistDate);
                    loadCumableColumn(pc, mds.productionDates.minHistDate);
                }
            }
            return f;
        }

        private void loadCumableColumn(ProductionColumns pc, DateTime d)
        {
            int cumableColumnIndex;
            MonthlyDateStruct cumMds;

            // Only products with a "Cum " key have anything to reload; the cumulative display
            // entry then gives the column to write.
            cumableColumnIndex = productionByLabel.IndexOfKey(pc.ColumnLabel + " " + cumColExt);
            if (cumableColumnIndex >= 0)
            {
                cumMds = productionByLabel.Values[cumableColumnIndex];
                reloadCums(d, cumMds);
                ProductionColumns cumPC = FindDisplayColumn(pc.ColumnLabel + " " + cumColExt, out cumableColumnIndex);
                resetDisplayTableCumable(cumPC, cumMds, d);
            }
        }

        /// <summary>
        /// Finds a single column, assuing it ws just added/changed based on some date found in the DataRow.
        /// that date is assumed to be sufficent enough to include the full range - from datarow[columnIndex].Date.min to Date.max
        /// </summary>
        private bool reloadProduct(ProductionColumns pc , DataRow dr)
        {
            // Reloads the product from the row's date (with forecasts when the table has them),
            // rewrites its column from that row, then reloads its cumulative column. Rows dated in
            // 1800 or earlier change nothing and still report true.
            bool b = true;
            MonthlyDateStruct mds;
            int mndx;
            DateTime d = dr.Field<DateTime>(0);

            if (d.Year <= 1800)
            {
                return true;
            }

            mndx = productionByLabel.IndexOfKey(pc.ColumnLabel);
            if (mndx >= 0)
            {
                mds = productionByLabel.Values[mndx];
                reloadProductValues(mds, d);
                resetDisplayTableHistory(pc, mds, d);
                processCumableColumn(pc, d);
            }

            return b;
        }

        private bool reloadProductFromPrior(ProductionColumns pc)
        {
            bool b = true;

            MonthlyDateStruct mds;
            int mndx;

            mndx = productionByLabel.IndexOfKey(pc.ColumnLabel);
            if (mndx >= 0)
            {
                mds = productionByLabel.Values[mndx];
                // The dates are replaced before the reload so getProdDates fills a fresh
                // ProdDates, and the values then start at the newly read minHistDate.
                mds.productionDates = new ProdDates();
                reloadProductValues(mds);
                resetDisplayTableHistory(pc, mds, mds.productionDates.minHistDate);
                processCumableColumn(pc, mds.productionDates.minHistDate);
            }

            return b;
        }

        /// <summary>
        /// Find cumable product, and ask that it be reloaded from the date of the given row.
        /// </summary>
        private bool reloadProductCums(ProductionColumns pc, DataRow dr)
        {
            bool b = true;
            int cumableIndex;
            DateTime d = dr.Field<DateTime>(0);

            if (d.Year <= 1800)
            {
                return true;
            }

            // The label is trimmed before the suffix is added, matching how addProduct builds
            // cumulative keys.
            cumableIndex = productionByLabel.IndexOfKey(pc.ColumnLabel.Trim() + " " + cumColExt);
            if (cumableIndex >= 0)
            {
                 processCumableColumn(pc, d);
            }

            return b;
        }

        private void processCumableColumn(ProductionColumns pc, DateTime d)
        {
          int cumableColumnIndex;
          MonthlyDateStruct cumMds;

          // A label containing "Cum " is taken as the cumulative column itself; otherwise its key
          // is built, so "Oil" becomes "Oil Cum ".
          if (pc.ColumnLabel.Contains(cumColExt))
          {
              cumableColumnIndex = productionByLabel.IndexOfKey(pc.ColumnLabel);
          }
          else
          {
              cumableColumnIndex = productionByLabel.IndexOfKey(pc.ColumnLabel + " " + cumColExt);
          }

          if (cumableColumnIndex >= 0)
          {
              cumMds = productionByLabel.Values[cumableColumnIndex];
              // Cumulatives are loaded from d and written from d's row, so rows before d keep
              // their earlier cumulative values.
              reloadCums(d, cumMds);
              ProductionColumns cumPC; 
              if (pc.ColumnLabel.Contains(cumColExt))
              {
                  cumPC = FindDisplayColumn(pc.ColumnLabel, out cumableColumnIndex);
              }
              else
              {
                cumPC = FindDisplayColumn(pc.ColumnLabel + " " + cumColExt, out cumableColumnIndex);
              }
              resetDisplayTableCumable(cumPC, cumMds, d);
          }
        }

        private void processPriorCumable(int cumNdx, MonthlyDateStruct cumMds)
        {
            // Writes the product's stored prior value into row 0 at the given column index.
            double value = monEco.getPriorHistory(caseId, scenarioId, cumMds.productId);
            productionTable.Rows[0].SetField<double>(cumNdx, value);
        }

        private void processCumableColumn(ProductionColumns pc)
        {
            int cumableColumnIndex;
            double value;

            cumableColumnIndex = productionByLabel.IndexOfKey(pc.ColumnLabel + " " + cumColExt);
            if (cumableColumnIndex >= 0)
            {
                value = monEco.getPriorHistory(caseId, scenarioId, pc.ProductId);
            }
        }

        /// <summary>
        /// Find the start of the given product date range, and load it out to the product's max date. Because we search for the start and end of the
        /// Product column, it is not critical that the primeDate be accurate. It just has to exists within the product's range.
        /// </summary>
        private void resetDisplayTableHistory(ProductionColumns pc, MonthlyDateStruct mds, DateTime d  )
        {
            DateTime testDate;
            int ndx;

            // The date literal uses the sortable format with the T replaced by a space, so it
            // reads the same under any culture. When no row has that date the column and the
            // values are left untouched.
            DataRow[] dr = productionTable.Select("Date = #" + d.ToString("s").Replace("T", " ") + "#");
            if (dr.Length == 0)
            {
                return;
            }

            ndx = productionTable.Rows.IndexOf(dr[0]);

            // Values go to consecutive rows from the matched one. A value of -1 keeps the existing
            // cell, other values are multiplied by inHistoryRange, and the loop stops at the table
            // end.
            for (int i = 0; i < mds.productionValues.Length; i++)
            {
                testDate = productionTable.Rows[ndx].Field<DateTime>(0);

                if (!(mds.productionValues[i] == -1))
                {
                    productionTable.Rows[ndx].SetField<double>(pc.ColumnIndex, mds.productionValues[i] *  inHistoryRange(mds.productionDates, testDate));
                }
                ndx++;
                if (ndx >= productionTable.Rows.Count)
                {
                    break;
                }
            }
            // The values are dropped after use, so every reset must follow a fresh load.
            mds.productionValues = null;
        }

        private void resetDisplayTableCumable(ProductionColumns pc, MonthlyDateStruct mds, DateTime d)
        {
            DateTime testDate;
            int ndx;

            DataRow[] dr = productionTable.Select("Date = #" + d.ToString("s").Replace("T", " ") + "#");
            if (dr.Length == 0)
            {
                return;
            }

            ndx = productionTable.Rows.IndexOf(dr[0]);
            // One row is written per cumulative value from the matched row with no end-of-table
            // stop, so cumValues must fit in the rows that remain; no -1 filter applies here.
            for (int i = 0; i < mds.cumValues.Length; i++)
            {
                testDate = productionTable.Rows[ndx].Field<DateTime>(0);

                if (!(mds.cumValues[i] == -1))
                {
                    productionTable.Rows[ndx].SetField<double>(pc.ColumnIndex, mds.cumValues[i] * inHistoryRange(mds.productionDates, testDate));
                }
                ndx++;
            }
            mds.cumValues = null;
        }

        /// <summary>
        /// Simple reload of given product based only on the span of range given be the product (parmeters mds and date)
        /// </summary>
        private void reloadProductValues(MonthlyDateStruct mds,  DateTime d)
        {
            // Dates are refreshed first; withForeCasts then picks getMonthlyValuesWithForecasts or
            // getMonthlyValues, both started at d.
            monEco.getProdDates(caseId, scenarioId, mds);
            if (withForeCasts)
            {
                monEco.getMonthlyValuesWithForecasts(caseId, scenarioId, d, mds);
            }
            else
            {
                monEco.getMonthlyValues(caseId, scenarioId, d, mds);
            }
         }

        /// <summary>
        /// Reload the product's dates, then its monthly values from the minimum history date.
        /// </summary>
        private void reloadProductValues(MonthlyDateStruct mds)
        {
            monEco.getProdDates(caseId, scenarioId, mds);
            // The start is minHistDate, so formation months before the history are not reloaded by
            // this overload.
            monEco.getMonthlyValues(caseId, scenarioId, mds.productionDates.minHistDate, mds);       
        }

        private void reloadCums(DateTime d, MonthlyDateStruct cumMds)
        {
            // Only the cumulative values are loaded here; the entry's dates stay as they were.
            monEco.getCumValues(caseId, scenarioId, d, cumMds);
        }

        private bool reloadPriorHistory(ProductionColumns pc)
        {
            double priorValue;
            bool f = true;

            priorValue = monEco.getPriorHistory(caseId, scenarioId, pc.ProductId);
            // A negative prior value leaves row 0 unchanged and returns false.
            if (priorValue >= 0)
            {
                productionTable.Rows[0].SetField<double>(pc.ColumnIndex, priorValue);
                
            }
            else
            {
                f = false;
            }
            return f;
        }

        #endregion

        public DataRow SetPriorProductValue(int index, string colLabel, double newValue, bool isForecastCell=false)//columnIndex works
        {
            int cumableColumnIndex;
            DataRow dr;
            int ndx;

            // The new prior value is written to the product cell and copied into row 0 of the
            // cumulative column. The product is then reloaded from its history start, and
            // dependents' prior values are refreshed.
            dr =  base.SetProductValue(index, colLabel, newValue, isForecastCell);
            ProductionColumns pc = FindDisplayColumn(colLabel + " " + cumColExt, out cumableColumnIndex);
            if (pc != null)
            {
                productionTable.Rows[0].SetField<double>(pc.ColumnIndex, newValue);
            }

            pc = FindDisplayColumn(colLabel, out cumableColumnIndex);
            if (pc != null)
            {
                reloadProductFromPrior(pc);
            }

            ndx = hasDependentProducts(colLabel);
            if (ndx >= 0)
            {
                updatePriorDepenedentProducts(ndx, colLabel);
            }
            return dr;
        }

        private ProductionColumns FindDisplayListById(int productId)
        {
            ProductionColumns pc = null;

            // Linear scan that returns the first entry with the id, or null. Cumulative entries
            // share their product's id, so list order decides which one is returned.
            for (int i = 0; i < DisplayList.Count; i++)
            {
                if (DisplayList[i].ProductId == productId)
                {
                    pc = DisplayList[i];
                    break;
                }

            }

            return pc;


        }

        private DataTable buidTable()
        {
            DataTable dt = new DataTable("Monthly History");

            AddTableColumns(dt);
            return dt;
        }

        /// <summary>
        /// Column are named for the product, e.g. gas, oil, oil Cum
        /// All product columns are Type = 'System.Double'
        /// display columns are named as defined by the Model Phase Products
        /// </summary>
        private bool AddTableColumns(DataTable dt)
        {
            bool f = true;
            ModelPhaseConfigProductsStruc struc = new ModelPhaseConfigProductsStruc();
            DataColumn[] x = new DataColumn[1];

            // startRow is reset here because every rebuild starts a new table whose row 0 is the
            // prior row.
            startRow = 0;
            AddDefaultColumns(dt);

            AddProductColumns(dt);

            DataColumn dc = new DataColumn("RecordStatus", System.Type.GetType("System.Int32"));
            // A default of 0 means new rows start out unchanged, assuming 0 is
            // RecordStatus.Clean.
            dc.DefaultValue = 0;
            dt.Columns.Add(dc);

            // RecordStatus sits right after the product columns; setAll later derives
            // startProductStatus from its name plus one.
            recordStatusIndex = dt.Columns.Count - 1;
            struc.ProductLabel = "RecordStatus";
            struc.CorpProductId = -1;
            // The RecordStatus display entry gets product id -1, so it is built as a non-product
            // with no units or formula.
            AddDisplayColumns(struc, dt.Columns.Count - 1, -1);

            // Sorted before the status pass, which finds display entries by label through
            // updateDisplayColumns.
            DisplayList.Sort();

            AddProductStatusColumns(dt);
            
            dc = new DataColumn("OrigDate", System.Type.GetType("System.DateTime"));
            dt.Columns.Add(dc);
            // OrigDate is the last column, and the status loops stop just before it.
            origDateIndex = dt.Columns.IndexOf("OrigDate");

            return f;
        }

        private void AddProductColumns(DataTable dt)
        {
            DataColumn dc;
            for (int i = 0; i < production.Count; i++)
            {
                // Columns are named by productLabel, so cumulative columns carry names such as
                // "Oil Cum "; DataTable rejects a repeated name.
                dc = new DataColumn(production[i].productLabel, System.Type.GetType("System.Double"));
                dc.AllowDBNull = true;
                dt.Columns.Add(dc);
            }
        }

        private void AddProductStatusColumns(DataTable dt)
        {
            DataColumn dc;
            for (int i = 0; i < production.Count; i++)
            {
                if (!production[i].IsCumable)
                {
                    // Status columns are named label plus "Status" and exist only for
                    // non-cumulative products; their index is stored as the display entry's
                    // StatusIndex.
                    dc = new DataColumn(production[i].productLabel + "Status", System.Type.GetType("System.Int32"));
                    dc.DefaultValue = 0;
                    dt.Columns.Add(dc);
                    updateDisplayColumns(production[i].productLabel, dt.Columns.Count - 1);
                }
            }
         }

        private void AddTableData(DataTable dt)
        {
            // The order is fixed: the prior row must be row 0 before the monthly rows, and values
            // can only be copied once those rows exist.
            addPriorHistoryRow(dt);
            AddRowsByDate(dt);
            AddTableHistory(dt);
        }

        private void AddRowsByDate(DataTable dt)
        {
            DateTime smallest, largest;
            DateTime primedate;
            ProductionDates pd;

            bool loop = true;

            // With forecasts the rows span the formation range of all non-cumulative products,
            // otherwise only their history range.
            if (withForeCasts)
            {
                smallest = findSmallestFormDate();
                largest = findLargestFormDate();
            }
            else
            {
                smallest = findSmallestHistoryDate();
                largest = findLargestHistoryDate();
            }

            // With no usable start date no monthly rows are added, leaving only the prior row.
            if (smallest.Year >= 1800)
            {
                primedate = smallest;

                // A row is added before the test, so at least one month is added, and the month
                // equal to largest is not. Example: largest three months after smallest gives rows
                // for smallest and the next two months.
                while (loop)
                {
                    AddDataRow(dt, primedate);
                    AddHistoryDate(primedate);
                    primedate = primedate.AddMonths(1);
                    if (primedate >= largest)
                    {
                        loop = false;
                    }
                }
            }
            // The prior row's date is inserted at index 0 so each historyDates index equals its
            // table row index.
            pd = new ProductionDates();
            pd.testDate = CurrentUser.DefaultDate;
            historyDates.Insert(0, pd);
        }

        private void AddDataRow(DataTable dt, DateTime primedate)
        {
            DataRow dr = dt.NewRow();
            dr[0] = primedate;
            // OrigDate keeps the row's first date next to the editable Date column.
            dr[origDateIndex] = primedate;

            dt.Rows.Add(dr);

        }

        private void AddHistoryDate(DateTime d)
        {
            if (d.Year < 1800)
            {
                return;
            }
            ProductionDates pd = new ProductionDates();
            pd.testDate = d;
            historyDates.Add(pd);
        }

        private void AddTableHistory(DataTable dt)
        {
            DateTime testDate;
            DateTime rowDate;
            int ndx;

            DataRow[] dr;
            for (int i = 0; i < production.Count; i++)
            {
                if (withForeCasts)
                {
                    // The start row follows the same range choice as AddRowsByDate, so each
                    // product's first value lands on its first month.
                    testDate = production[i].productionDates.minFormDate;
                }
                else
                {
                    testDate = production[i].productionDates.minHistDate;
                }

                if (testDate.Year >= 1800)
                {
                    String dateString = testDate.ToString("s").Replace("T", " ");
                    // The same sortable date literal as in resetDisplayTableHistory.
                    dr = dt.Select("Date = #" + dateString + "#"); ;
                    if (dr.Length == 0)
                    {
                        // A product whose start date has no matching row is skipped; later
                        // products in the list are still filled.
                        continue;
                    }

                    ndx = dt.Rows.IndexOf(dr[0]);
                    if (!production[i].IsCumable)
                    {
                        for (int j = 0; j < production[i].productionValues.Length; j++)
                        {
                            rowDate = dt.Rows[ndx].Field<DateTime>(0);
                            // Non-cumulative value j goes to column i + 1 on the jth row from the
                            // start, and -1 leaves that cell empty.
                            if (!(production[i].productionValues[j] == -1))
                            {
                                // inHistoryRange gives 1 or -1, so a value of 50 in a month
                                // outside the product's history window is stored as -50.
                                dt.Rows[ndx].SetField<double>(i + 1, production[i].productionValues[j] * 
                                    inHistoryRange(production[i].productionDates, rowDate));
                            }
                            ndx++;
                        }
                        // The arrays are released once copied; later resets load them again.
                        production[i].productionValues = null;
                    }
                    else
                    {
                        for (int j = 0; j < production[i].cumValues.Length; j++)
                        {
                            rowDate = dt.Rows[ndx].Field<DateTime>(0);
                            // Cumulative values are copied with no -1 filter, and their sign too
                            // follows inHistoryRange.
                            dt.Rows[ndx].SetField<double>(i + 1, production[i].cumValues[j] * 
                                inHistoryRange(production[i].productionDates, rowDate));
                            ndx++;
                        }
                        production[i].cumValues = null;
                    }
                }

            }
        }

        private void ResetProductValues(MonthlyDateStruct mds, DateTime d, int columnIndex)
        {
            // Dates before 1800 mean no start date and change nothing.
            if (d.Year < 1800)
            {
                return;
            }
            DateTime testDate;
            int ndx;
            int primedateIndex;
            int maxRowIndex;

            // The date literal uses the sortable format, as in AddTableHistory, so it reads the
            // same under any culture. If no row matches, the method returns without changing
            // anything and leaves productionDates as it was.
            DataRow[] dr = productionTable.Select("Date = #" + d.ToString("s").Replace("T", " ") + "#");
            if (dr.Length == 0)
            {
                return;
            }

            ndx = productionTable.Rows.IndexOf(dr[0]);
            // maxRowIndex stops the write at the last row when the values reach past the table.
            maxRowIndex = productionTable.Rows.Count;


            if (!mds.IsCumable)
            {
                for (int j = 0; j < mds.productionValues.Length; j++)
                {
                    testDate = productionTable.Rows[ndx].Field<DateTime>(0);

                    if (!(mds.productionValues[j] == -1))
                    {
                        productionTable.Rows[ndx].SetField<double>(columnIndex, mds.productionValues[j] * 
                            inHistoryRange(mds.productionDates, testDate));
                    }
                    ndx++;
                    if (ndx >= maxRowIndex)
                    {
                        break;
                    }
                }
                // The dates are re-read after the write so mds.productionDates reflect the product
                // after this change; the cumulative branch does the same.
                eco.GetProdDates(caseId, scenarioId, 0, mds.productId, false, out mds.productionDates);
                return;
            }

            columnIndex = productionByLabel.IndexOfKey(mds.productLabel);
            // For cumulative entries the columnIndex argument is replaced, and the column is found
            // by the entry's label among the table's column names.
            primedateIndex = productionTable.Columns.IndexOf(mds.productLabel);
            
            for (int j = 0; j < mds.cumValues.Length; j++)
            {
                testDate = productionTable.Rows[ndx].Field<DateTime>(0);
                productionTable.Rows[ndx].SetField<double>(primedateIndex, mds.cumValues[j] * inHistoryRange(mds.productionDates, testDate));
                ndx++;
                if (ndx >= maxRowIndex)
                {
                    break;
                }
            }
            eco.GetProdDates(caseId, scenarioId, 0, mds.productId, false, out mds.productionDates);
        }

        private int inHistoryRange(ProdDates productDates, DateTime d)
        {
            int ndx = -1;
            // The upper bound is one month before maxHistDate, so that month itself counts as
            // outside. Example: minHistDate in January and maxHistDate in June give 1 for January
            // to May and -1 for June.
            if (d >= productDates.minHistDate && d <= productDates.maxHistDate.AddMonths(-1))
                ndx = 1;

            return ndx;
        }

        private void updateDisplayColumns(string colLabel, int ndx)
        {
            ProductionColumns pc;
            int index;
            // Only an existing display entry gets the index; a label with no entry is ignored.
            pc = FindDisplayColumn(colLabel, out index);
            if (pc != null)
            {
                pc.StatusIndex = ndx;
            }
        }

        private int AddDisplayColumns(ModelPhaseConfigProductsStruc struc, int ndx, Product_TypesEnum typeOf = Product_TypesEnum.None)
        {
            // Uses the structure's own CorpProductId as the display entry's product id.
            ndx = AddDisplayColumns(struc, ndx, struc.CorpProductId, typeOf);
            return ndx;
        }

        private int AddDisplayColumns(ModelPhaseConfigProductsStruc struc, int ndx, int productId, Product_TypesEnum typeOf = Product_TypesEnum.None)
        {
            ProductionColumns pc = new ProductionColumns();
            CorpConventionUnitStruc struc2;
            struc2 = new CorpConventionUnitStruc();

            if (DisplayList == null)
                DisplayList = new List<ProductionColumns>();

            struc2.Clear();
            int x;

            // Units are looked up by the first convention's id plus this product's id, and only
            // for ids above zero.
            if (productId > 0)
            {
                struc2.CorpConventionId = cc.conventionUnitsList[0].CorpConventionId;
                struc2.CorpProductId = productId;
                // BinarySearch needs conventionUnitsList sorted by its comparer. A miss leaves
                // struc2 cleared, and the unit fields below take those cleared values.
                x = cc.conventionUnitsList.BinarySearch(struc2);

                if (x >= 0)
                {
                    struc2 = cc.conventionUnitsList[x];
                }
            }

            pc.ColumnLabel = struc.ProductLabel;
            pc.ColumnIndex = ndx;
            pc.DisplayLabel = struc.ProductLabel.Replace('_', ' ');
            pc.ProductId = productId;
            // Products with a Hist_Form history basis are shown fixed but still editable; all
            // others are plain editable.
            if (struc.HistoryBasis == History_BasisEnum.Hist_Form)
            {
                pc.EditStatus = GridEditStatusEnum.FixedAllowEdit;
            }
            else
            {
                pc.EditStatus = GridEditStatusEnum.Edit;
            }
            pc.HistoryBasis = struc.HistoryBasis;
            pc.typeProduct = struc.ProductType;

            String formula;
            // Ids of zero or less (RecordStatus uses -1) give a non-product entry with no units,
            // projection basis or formula.
            if (productId <= 0)
            {
                pc.IsProduct = false;
            }
            else
            {
                pc.IsProduct = true;
                pc.DecimalPlaces = struc2.DisplayDecPlaces;
                pc.nUnitId = struc2.NUnitId;
                pc.nUnitLabel = struc2.NUnitLabel;
                // Cash products use their own unit labels as base labels; other products take the
                // separate base labels.
                if (typeOf == Product_TypesEnum.Cash)
                {
                    pc.baseNUnitLabel = struc2.NUnitLabel;
                    pc.baseDUnitLabel = struc2.DUnitLabel;
                }
                else
                {
                    pc.nUnitId = struc2.NUnitId;
                    pc.baseNUnitLabel = struc2.BaseUnitLabel;
                    pc.baseDUnitLabel = struc2.BaseDUnitLabel;
                }
                pc.dUnitId = struc2.DUnitId;
                pc.dUnitLabel = struc2.DUnitLabel;
                pc.ProjectionBasis = struc.ProjectionBasis;
                pc.ProjectionBasis = struc.ProjectionBasis;
                // The formula is read per product from eco by the phase product id.
                eco.GetModelFormula(struc.ModelPhaseConfigProductsId, out formula);
                pc.Formula = formula;
             }

            DisplayList.Add(pc);
            // Returns the next free column index, so successive calls number the columns 1, 2, 3
            // and on.
            ndx++;
            return ndx;

        }

        private int AddDisplayColumns(ModelPhaseConfigProductsStruc struc, int ndx, int productId,  string cumable)
        {
            ProductionColumns pc;

            int x = AddDisplayColumns(struc, ndx, productId, Product_TypesEnum.None);
            // The entry just added is the last one in DisplayList; its label and edit status are
            // then changed for the cumulative column.
            pc = DisplayList[DisplayList.Count - 1];
            pc.EditStatus = GridEditStatusEnum.FixedAllowEdit;
            // Product "Oil_Gas" gets column label "Oil_Gas Cum " and display label "Cum Oil Gas";
            // the cumulative column is always fixed but editable.
            pc.ColumnLabel = struc.ProductLabel.Trim() + ' ' + cumable;
            pc.DisplayLabel = cumable + struc.ProductLabel.Replace('_', ' ');

            return x;
        }

        /// <summary>
        /// Load a production dataStructure with its product name and id.
        /// </summary>
        /// <param name="struc">Product struture loaded from the phase</param>
        private void addProduct(ModelPhaseConfigProductsStruc struc)
        {
                        //production
            MonthlyDateStruct mds = new MonthlyDateStruct();
            mds.productId = struc.CorpProductId;
            mds.productLabel = struc.ProductLabel;
            mds.productionDates = new ProdDates();
            mds.IsCumable = false;
            production.Add(mds);
            // Keyed by the trimmed label while productLabel itself stays as given; Add throws
            // ArgumentException if the label or id is already present.
            productionByLabel.Add(mds.productLabel.Trim(), mds);
            productionById.Add(mds.productId, mds);
        }

        /// <summary>
        /// Adds a new cumable-qualifed product (datatable and production display table).
        /// </summary>
        private void addProduct(ModelPhaseConfigProductsStruc struc, string cumableCol)
        {
            //production
            MonthlyDateStruct mds = new MonthlyDateStruct();
            mds.productId = struc.CorpProductId;
            mds.productLabel = struc.ProductLabel.Trim() + ' ' + cumableCol;
            mds.productionDates = new ProdDates();
            mds.IsCumable = true;
            production.Add(mds);
            // The cumulative entry goes into productionByLabel only, because its id would repeat
            // its product's key in productionById.
            productionByLabel.Add(mds.productLabel, mds);
        }

        private DateTime findSmallestFormDate()
        {
            // The first pass seeds with the first usable date and the second finds the minimum.
            // Cumulative entries and years before 1800 are ignored, and with none the result stays
            // 1799-12-31, so AddRowsByDate adds no months.
            DateTime x = new DateTime(1799, 12, 31);
            for (int i = 0; i < production.Count; i++)
            {
                if (!production[i].IsCumable && production[i].productionDates.minFormDate.Year >= 1800)
                {
                    x = production[i].productionDates.minFormDate;
                    break;
                }
            }
            for (int i = 0; i < production.Count; i++)
            {
                if (!production[i].IsCumable && production[i].productionDates.minFormDate.Year >= 1800)
                    if (production[i].productionDates.minFormDate < x)
                    {
                        x = production[i].productionDates.minFormDate;
                    }
            }
            return x;
        }

        private DateTime findSmallestHistoryDate()
        {
            // Same two-pass search as findSmallestFormDate, over minHistDate.
            DateTime x = new DateTime(1799, 12, 31);
            for (int i = 0; i < production.Count; i++)
            {
                if (!production[i].IsCumable && production[i].productionDates.minHistDate.Year >= 1800)
                {
                    x = production[i].productionDates.minHistDate;
                    break;
                }
            }
            for (int i = 0; i < production.Count; i++)
            {
                if (!production[i].IsCumable && production[i].productionDates.minHistDate.Year >= 1800)
                    if (production[i].productionDates.minHistDate < x)
                    {
                        x = production[i].productionDates.minHistDate;
                    }
            }
            return x;
        }

        private DateTime findLargestFormDate()
        {
            // No year filter is needed: starting from 1799-12-31, any later maxFormDate of a
            // non-cumulative product wins.
            DateTime x = new DateTime(1799, 12, 31);
            for (int i = 0; i < production.Count; i++)
            {
                if (!production[i].IsCumable)
                    if (production[i].productionDates.maxFormDate > x)
                    {
                        x = production[i].productionDates.maxFormDate;
                    }
            }
            return x;
        }

        private DateTime findLargestHistoryDate()
        {
            // Same scan as findLargestFormDate, over maxHistDate.
            DateTime x = new DateTime(1799, 12, 31);
            for (int i = 0; i < production.Count; i++)
            {
                if (!production[i].IsCumable)
                    if (production[i].productionDates.maxHistDate > x)
                    {
                        x = production[i].productionDates.maxHistDate;
                    }
            }
            return x;
        }

        #endregion

        private object lockObj = new object();
        #region setup, manage, handle change
        internal CaseMonthlyProduction()
        {
            // monEco and the dependents list are created per instance, while cu and eco come from
            // shared instances.
            ProductionList = new SortedList<CaseKeyProductionStruc, phdBaseListCl<MonthProductionStruc>>();
            CaseCaseId = 0;
            // workTable gets its fixed columns once, here.
            makeDataTable();
            cu = CurrentUserClass.Instance;
            eco = CaseEco.Instance;
            monEco = new monthlyEco();
            dependentProductsList = new List<DepenedentProducts>();

        }

        internal CaseMonthlyProduction(int caseId)
            : this()
        {
            CaseCaseId = caseId;
        }

        internal int CaseCaseId
        {
            get
            {
                return caseCaseId;
            }
            set
            {
                // caseCaseId changes only through this setter or setAll, never through getHistory.
                if (value != caseCaseId)
                {
                    caseCaseId = value;
                }
            }
        }

        /// <summary>
        /// Clear out the list of product production - which is structured by product then list of dates
        /// and their related values
        /// </summary>
        internal void Cleara()
        {
            // Clears only ProductionList; the grid table and the product lists are untouched.
            ProductionList.Clear();
        }

        /// <summary>
        /// Check production dates/values for changes
        /// </summary>
        public bool IsDirty()
        {
            bool a = false;
            // Reports dirty as soon as one list in ProductionList has ListDirty set; an empty or
            // null ProductionList reports clean.
            if (ProductionList != null)
            {
                for (int i = 0; i < ProductionList.Count; i++)
                {
                    if (ProductionList.Values[i].ListDirty)
                    {
                        a = true;
                        break;
                    }
                }
            }
            return a;
        }

        /// <summary>
        /// Write the prior history row and the changed monthly rows of the production table to the database
        /// for the given case.
        /// </summary>
        internal void setAll(IPhdAdo ado, int actualCaseId)
        {
            if (productionTable == null)
            {
                return;
            }
            if (productionTable.Rows.Count <= 0)
            {
                return;
            }
            // A positive actualCaseId that differs replaces caseCaseId before any rows are primed,
            // so every upsert carries it.
            if (actualCaseId > 0 && caseCaseId != actualCaseId)
            {
                caseCaseId = actualCaseId;
            }

            // Both indexes are read back from the column names so the status loops match this
            // table's layout.
            origDateIndex = productionTable.Columns.IndexOf("OrigDate");
            startProductStatus = productionTable.Columns.IndexOf("RecordStatus") + 1;
            // The prior row is saved before the monthly rows, each in its own write.
            updatePriorHistory(ado);
            updateHistory(ado);
        }

        /// <summary>
        /// Update table based on changes to current table data. This should be a complete properly setup table.
        /// </summary>
        private void updateHistory(IPhdAdo ado)
        {
            if (updateTable == null)
            {
                makeUpdateTable();
            }

            updateTable.Rows.Clear();
            DataRowCollection dra = productionTable.Rows;

            // Row 0 is the prior row and is saved by updatePriorHistory, so this loop starts at
            // row 1.
            for (int i = 1; i < dra.Count; i++)
            {
                AddRowUpdate(dra[i]);
            }

            if (updateTable.Rows.Count > 0)
            {
                // Written only when at least one monthly status cell is not Clean.
                WriteUpdateTable(ado, "cases.upsert_CaseMonthlyProduction", "cases.CaseDailyHistoryType", updateTable);
            }
        }

        /// <summary>
        /// Add an update row for each changed product status in the given row.
        /// </summary>
        protected override void AddRowUpdate(DataRow row)
        {
            DataRow updaterow = updateTable.NewRow();

            // Each product whose status cell passes primeUpdateRow gives one update row, so one
            // table row can give several.
            for (int i = startProductStatus; i < origDateIndex; i++)
            {
               if (primeUpdateRow(updaterow, row, productionTable.Columns[i].ColumnName, caseCaseId, (RecordStatus)row.Field<int>(i)))
                {
                    updateTable.Rows.Add(updaterow);
                    updaterow = updateTable.NewRow();
                }
            }
        }

        private void makeDataTable()
        {
            // Columns of the work table for case id, product id, scenario, month, amount and row
            // action.
            workTable = new DataTable("mp");

            DataColumn dc;
            dc = new DataColumn("CaseCaseId", System.Type.GetType("System.Int32"));
            workTable.Columns.Add(dc);

            dc = new DataColumn("CorpProductId", System.Type.GetType("System.Int32"));
            workTable.Columns.Add(dc);

            dc = new DataColumn("CorpScenario", System.Type.GetType("System.Int32"));
            workTable.Columns.Add(dc);

            dc = new DataColumn("ProductionMonth", System.Type.GetType("System.DateTime"));
            workTable.Columns.Add(dc);

            dc = new DataColumn("ProductionAmount", System.Type.GetType("System.Double"));
            workTable.Columns.Add(dc);
            dc = new DataColumn("RowAction", System.Type.GetType("System.Int32"));
            workTable.Columns.Add(dc);
  
        }
        #endregion

        #region support:data ranges, nearest date, index manipulation

        /// <summary>
        /// Locate a given date rowIndex based on the passed parameter 'd'
        /// </summary>
        public override bool FindNearestDate(DateTime d, out int ndx)
        {
            // Defers to the base class unchanged.
            return base.FindNearestDate(d, out ndx);
        }

        /// <summary>
        /// Assumes that the first row is in [1]...[x]
        /// </summary>
        internal DateTime HistoryStartDate
        {
            get
            {
                // Index 0 is the prior row's entry, so [1] is the first month, and at least two
                // entries are needed.
                if (historyDates != null && historyDates.Count > 1)
                    return historyDates[1].testDate;
                else
                    return new DateTime(1799, 12, 31);

            }
        }

        internal DateTime HistoryEndDate
        {
            get
            {
                // With only the prior entry this returns that entry's date rather than a month.
                if (historyDates != null && historyDates.Count > 0)
                    return historyDates[historyDates.Count - 1].testDate;
                else
                    return new DateTime(1799, 12, 31);
            }
        }

        public int HistoryTotalRows
        {
            get
            {
                // The count includes the prior-row entry, so it equals the table's row count after
                // getHistory.
                return historyDates.Count;
            }
        }
        #endregion

        #region ECL interaction
        public List<EclChangedData> loadUpdatedForecasts(EcoStatusStruct evData)
        {
            ProductionColumns pc;
            int arrayNdx;
            List<EclChangedData> changedProducts = new List<EclChangedData>();
            EclChangedData ecd;

            for (int i = 0; i < evData.products.Count; i++)
            {
                // Products without a display column are skipped and never reported.
                pc = FindDisplayListById(evData.products[i]);
                if (pc != null)
                {
                    ecd = new EclChangedData();
                    ecd.ColumnIndex = pc.ColumnIndex;
                    arrayNdx = productionByLabel.IndexOfKey(pc.ColumnLabel.Trim() + " " + cumColExt);
                    // The product has a cumulative column when its cumulative key is present.
                    if (arrayNdx >= 0)
                    {
                        // ColumnIndex + 1, because readMonthlyPhase places the cumulative column
                        // straight after its product.
                        ecd.CumableColumnIndex = pc.ColumnIndex + 1;
                    }
                    else
                    {
                        ecd.CumableColumnIndex = -1;
                    }
                    ecd.productId = evData.products[i];

                    // A failed load drops the product from the result.
                    if (loadEclChangedValues(ecd))
                    {
                        ecd.RowIndex = findDataRowIndex(ecd.eclChangedDate);
                        // RowsToAdd is the number of forecast values that do not fit below
                        // RowIndex. Example: 10 rows and RowIndex 7 leave 3 rows, so 5 values need
                        // 2 more; negative results become 0.
                        ecd.RowsToAdd = ecd.forecastValues.Length - (productionTable.Rows.Count - ecd.RowIndex);
                        if (ecd.RowsToAdd < 0)
                        {
                            ecd.RowsToAdd = 0;
                        }
                        changedProducts.Add(ecd);
                    }
                }
            }
            return changedProducts;
        }

        private bool loadEclChangedValues(EclChangedData changed)
        {
            bool success = false;

            // Each step runs only if the one before succeeded, and the first failure is returned.
            success = monEco.getEclChangedDates(caseId, scenarioId, changed);
            if (success)
            {
                success = monEco.getEclChangedValues(caseId, scenarioId, changed);
                if (success && changed.CumableColumnIndex >= 0)
                {
                     // Cumulatives are fetched only when the product has a cumulative column, from
                     // the change date to maxProjDate.
                     success = eco.GetMonthlyCumValues(caseId, scenarioId, 0, changed.productId, changed.eclChangedDate, changed.productionDates.maxProjDate, 0, out changed.cumValues);
                }

            }
            return success;
        }

        private DataRow MakeNewRow(DateTime d)
        {
            // The row gets its date and a matching historyDates entry but is not added to
            // productionTable; the caller must add it.
            DataRow dr = productionTable.NewRow();
            dr.SetField<DateTime>(0, d);
            ProductionDates pd = new ProductionDates();
            pd.testDate = d;
            historyDates.Add(pd);
            return dr;
        }

        private int findDataRowIndex(DateTime d)
        {
            // Returns 1, the first monthly row, when no row matches the date.
            int ndx = 1;

            DataRow[] dr = productionTable.Select("Date = '" + d.ToShortDateString() + "'");
            if (dr.Length != 0)
            {
                ndx = productionTable.Rows.IndexOf(dr[0]);
            }

            return ndx;
        }

        #endregion

    }
}
