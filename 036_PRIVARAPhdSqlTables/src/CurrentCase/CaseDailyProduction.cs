/*
 * Manages a case's daily production history in two forms. The first is a paged DataTable grid
 * whose product columns come from the model phase configuration. The second is an in-memory
 * SortedList, keyed by case and product, that holds daily records read straight from
 * Cases.DailyHistory or a date-range procedure. The grid path runs getProduction(caseId,
 * conventionId, phaseId) → makeDataTable → readMonthlyPhase to build the schema and load rows.
 * setAll then stages every grid row into updateTable and writes the result through an upsert
 * procedure, and it returns early until a load has set hasBeenLoaded. The list path shares
 * caseCaseId, the startDate/endDate/numberDays window and workingCaseId. The graph methods fill a
 * separate list instead of ProductionList, and every database read runs under lockObj and closes
 * the connection only if it opened it.
 */
using System;
using System.Collections.Generic;
using System.Data;

using PRIVARA.Common;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class CaseDailyProduction : ProductionTables
    {
        /// <summary>
        /// Fetched from CurrentCaseClass in the constructor, and fetched again in readMonthlyPhase
        /// if it is still null.
        /// </summary>
        private CurrentCaseClass cc;
        /// <summary>
        /// startDate, endDate and numberDays form the day window that loadDailyRange reads.
        /// DoCaseSetup sets it first, and each later call moves it backwards.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;
        private int numberDays;
        private PHD.EcoEngine.CaseEco eco;

        /// <summary>
        /// Serializes the methods that set ado command text and parameters and then execute, so two
        /// callers cannot interleave on the same command state.
        /// </summary>
        private object lockObj;
        CurrentUserClass cu;
        private int caseCaseId;

        internal int HistoryTotalRows { get { return historyDates.Count; } }
        /// <summary>
        /// When no history dates are loaded, returns 1799-12-31 as a placeholder. This falls before
        /// the year-1800 threshold that loadDailyRange uses for an unset startDate.
        /// </summary>
        internal DateTime HistoryStartDate { get { if (historyDates != null && historyDates.Count > 0) return historyDates[0].testDate; else return new DateTime(1799,12,31); } }
        internal DateTime HistoryEndDate { get { if (historyDates != null && historyDates.Count > 0) return historyDates[historyDates.Count - 1].testDate; else return new DateTime(1799,12,31); } }

        /// <summary>
        /// Stays -1 until DoCaseSetup copies the case id returned by Cases.readDailySetup.
        /// loadDailyRange sends this value as inCaseId instead of caseCaseId.
        /// </summary>
        private int workingCaseId = -1;

        /// <summary>
        /// Does nothing until a grid has been built, loaded and holds rows. Calls the upsert
        /// procedure with the table-type parameter only when at least one update row was staged.
        /// </summary>
        internal void setAll(IPhdAdo ado, int actualCaseId)
        {
            if (productionTable == null) return;
            if (!hasBeenLoaded) return;
            if (productionTable.Rows.Count <= 0) return;
            if (caseCaseId != actualCaseId)
            {
                // Staged rows take this id, because AddRowUpdate passes caseCaseId to
                // primeUpdateRow.
                caseCaseId = actualCaseId;
            }
            // Clearing first keeps rows staged by an earlier call from being sent again.
            updateTable.Rows.Clear();
            // Must be set before the loop, because AddRowUpdate uses origDateIndex as the end of
            // its status-column range.
            origDateIndex = productionTable.Columns.IndexOf("OrigDate");
            DataRowCollection rc = productionTable.Rows;
            for (int i = 0; i < rc.Count; i++)
            {
                AddRowUpdate(rc[i]);
            }
            if (updateTable.Rows.Count > 0)
            {
                WriteUpdateTable(ado, "cases.upsert_CaseDailyProduction", "cases.CaseDailyHistoryType", updateTable);
            }
        }

        /// <summary>
        /// Turns one grid row into as many update rows as primeUpdateRow accepts, one per product
        /// status column from startProductStatus up to, but not including, the OrigDate column.
        /// This relies on those status columns being contiguous and placed just before OrigDate.
        /// </summary>
        protected override void AddRowUpdate(DataRow row)
        {
            if (productionTable == null || productionTable.Rows.Count <= 0) return;
            DataRow drow = updateTable.NewRow();
            int idx, status;
            DateTime date;
            DateTime origDate;

            date = row.Field<DateTime>(productionTable.Columns.IndexOf("Date"));
            origDate = row.Field<DateTime>(productionTable.Columns.IndexOf("OrigDate"));
            // A Date that differs from OrigDate means the row's date was edited. If the row is an
            // Insert or Change, every product on it must then be rewritten under the new date.
            // Example: Date 2 Jan, OrigDate 1 Jan, RecordStatus Change gives every status column
            // the value Change.
            if (origDate.CompareTo(date) != 0)
            {
                idx = productionTable.Columns.IndexOf("RecordStatus");
                status = row.Field<int>(idx);
                if (status == (int)RecordStatus.Insert || status == (int)RecordStatus.Change)
                {
                    for (int i = startProductStatus; i < origDateIndex; i++)
                    {
                        // idx points at the RecordStatus column, so each product status column
                        // receives the row-level status.
                        row[i] = row.Field<int>(idx);
                    }
                }
            }
            for (int i = startProductStatus; i < origDateIndex; i++)
            {
                
                // Each column's own status, cast to RecordStatus, is passed so primeUpdateRow can
                // decide whether that product is staged.
                if (primeUpdateRow(drow, row,productionTable.Columns[i].ColumnName, caseCaseId, (RecordStatus)row.Field<int>(i)))
                {
                    updateTable.Rows.Add(drow);
                    // A fresh row is needed after each add, because a DataRow can belong to a
                    // table only once. The last unused row is discarded.
                    drow = updateTable.NewRow();
                }
            }
        }
        /// <summary>
        /// Rebuilds the schema and restarts paging when forceClear is set, the case changes or no
        /// table exists yet. Otherwise it loads the next page into the existing table. Setting
        /// hasBeenLoaded here is what lets setAll proceed.
        /// </summary>
        public DataTable getProduction(int caseId, int conventionId, int phaseId, int numberOfRows = 0, bool forceClear = false)
        {
            this.conventionId = conventionId;
            this.phaseId = phaseId;
            if (forceClear || caseCaseId != caseId || productionTable == null)
            {
                caseCaseId = caseId;
                makeDataTable("DailyHistory", "", caseId, phaseId);
            }
            getProduction(caseCaseId, "Cases.loadDailyHistoryTable", "Cases.LoadDailyDates", numberOfRows);
            hasBeenLoaded = true;
            return productionTable;
        }


        internal override void getProduction(int caseId, string spName, string dateSpName, int numberOfRows = 0)
        {
            DataTable newTable;
            List<dataTableParams> list = AddParameters(numberOfRows);
            
            // Clone copies the schema without rows, so the procedure fills a scratch table that
            // ResortTable then receives.
            newTable = productionTable.Clone();

            ado.LoadTable(newTable, spName, ado, list, CommandType.StoredProcedure);
            list.Clear();

            // Moves the paging cursor forward. With startRow 0, PageSize 100 and numberOfRows 0,
            // the next start is 100; with numberOfRows 25 it is 25.
            if (numberOfRows <= 0) startRow += PageSize;
            else startRow += numberOfRows;
            ResortTable(newTable);

            LoadDates(dateSpName, caseId);
        }

        public override DataRow NewRow(DateTime d)
        {
            return base.NewRow(d);
        }
        /// <summary>
        /// Builds DisplayList from the phase products that pass validProduct and validBasis, sorts
        /// it and numbers the columns from 1. It then appends a non-product RecordStatus column
        /// after them. Example: three accepted products get indexes 1, 2 and 3, and RecordStatus
        /// gets 4.
        /// </summary>
        protected override void readMonthlyPhase()
        {
            ModelPhaseConfigProductsStruc mp = new ModelPhaseConfigProductsStruc();
            if (cc == null)
            {
                cc = CurrentCaseClass.CurrentCaseClassInstance;
            }
            ProductionColumns col;
            phdBaseListCl<ModelPhaseConfigProductsStruc> mpList = cc.ModelPhaseData.Products;
            for (int i = 0; i < mpList.Count; i++)
            {
                if (!validProduct(mpList[i])) continue;
                if (!validBasis(mpList[i])) continue;
                AddDisplayColumns(mpList[i]);

            }
            // Sorting uses the ProductionColumns ordering, so column positions do not follow the
            // configuration order.
            DisplayList.Sort();
            for (int i = 0; i < DisplayList.Count; i++)
            {
                DisplayList[i].ColumnIndex = (i + 1);

            }
            col = new ProductionColumns();
            col.ColumnLabel = "RecordStatus";
            col.DisplayLabel = "RecordStatus";
            col.IsProduct = false;
            col.ColumnIndex = DisplayList.Count + 1;
            col.StatusIndex = -1;
            col.ProductId = -1;
            col.DecimalPlaces = 0;
            col.nUnitId = -1;
            col.nUnitLabel = "";
            col.dUnitId = -1;
            col.dUnitLabel = "";
            DisplayList.Add(col);

        }

        /// <summary>
        /// Only products whose history basis is Hist_Sched become daily columns.
        /// </summary>
        private bool validBasis(ModelPhaseConfigProductsStruc struc)
        {
            bool ok = false;
            if (struc.HistoryBasis == History_BasisEnum.Hist_Sched) ok = true;

            return ok;
        }

        /// <summary>
        /// Accepts Gas and Non_Gas product types and rejects every other type.
        /// </summary>
        private bool validProduct(ModelPhaseConfigProductsStruc struc)
        {
            bool ok = false;
            if (struc.ProductType == Product_TypesEnum.Non_Gas) ok = true;
            if (struc.ProductType == Product_TypesEnum.Gas) ok = true;
            if (struc.ProductType == Product_TypesEnum.Non_Gas) ok = true;
            return ok;
        }

        /// <summary>
        /// Builds one display column for a product. Columns with a positive product id get unit and
        /// format data from the convention unit list; the rest become non-product columns with
        /// default unit fields.
        /// </summary>
        private void AddDisplayColumns(ModelPhaseConfigProductsStruc struc)
        {
            ProductionColumns col = new ProductionColumns();
            CorpConventionUnitStruc cunit;

            cunit = new CorpConventionUnitStruc();
            
            if (DisplayList == null)
            {
                DisplayList = new List<ProductionColumns>();
            }
            cunit.Clear();
            if (struc.CorpProductId > 0)
            {
                // The search key takes its convention id from the first entry, so the list must be
                // non-empty here. BinarySearch also needs the list sorted by the same comparison
                // it uses.
                cunit.CorpConventionId = cc.conventionUnitsList[0].CorpConventionId;
                cunit.CorpProductId = struc.CorpProductId;
                int idx = cc.conventionUnitsList.BinarySearch(cunit);
                // If no match is found, BinarySearch returns a negative index and cunit stays
                // cleared. The column then gets the cleared struct's decimal places and unit
                // labels.
                if (idx >= 0) cunit = cc.conventionUnitsList[idx];
            }

            col.ColumnLabel = struc.ProductLabel;
            // This is a placeholder; readMonthlyPhase renumbers all columns after sorting.
            col.ColumnIndex = 0;
            // Underscores become spaces in the display text only; ColumnLabel keeps the raw label.
            col.DisplayLabel = struc.ProductLabel.Replace('_', ' ');
            col.ProductId = struc.CorpProductId;
            if (struc.CorpProductId <= 0)
            {
                col.IsProduct = false;
            }
            else
            {
                col.EditStatus = GridEditStatusEnum.Edit;
                col.IsProduct = true;
                col.DecimalPlaces = cunit.DisplayDecPlaces;
                col.nUnitId = cunit.NUnitId;
                col.nUnitLabel = cunit.NUnitLabel;
                col.baseNUnitLabel = cunit.BaseUnitLabel;
                col.dUnitId = cunit.DUnitId;
                col.dUnitLabel = cunit.DUnitLabel;
                col.baseDUnitLabel = cunit.BaseDUnitLabel;
                col.ProjectionBasis = struc.ProjectionBasis;
                col.HistoryBasis = struc.HistoryBasis;
                col.Formula = String.Empty;

            }

            DisplayList.Add(col);
        }

        protected override void makeDataTable(string tableName, string colSpName, int caseId, int phaseId)
        {
            if (productionTable == null)
            {
                productionTable = new DataTable(tableName);
            }
            else
            {
                // The primary key is dropped before the columns are cleared, because DataTable
                // will not remove columns that take part in the key.
                productionTable.PrimaryKey = null;
                productionTable.Rows.Clear();
                productionTable.Columns.Clear();
            }
            if (DisplayList == null)
            {
                DisplayList = new List<ProductionColumns>();
            }
            else
            {
                DisplayList.Clear();
            }
            // Paging restarts because the rebuilt table is empty.
            startRow = 0;
            // Runs before the column-building calls, so DisplayList is already populated when they
            // run.
            readMonthlyPhase();
            AddDefaultColumns();
            AddProductColumns(1);
            // Looked up only after the columns exist. If the column is missing, IndexOf returns
            // -1.
            recordStatusIndex = productionTable.Columns.IndexOf("RecordStatus");
            makeUpdateTable();
        }


        internal bool IsIncremental { get; set; }
        /// <summary>
        /// The setter clears ProductionList when the id changes, because every key in it carries
        /// the case id. Assigning the same value changes nothing.
        /// </summary>
        internal int CaseCaseId { get { return caseCaseId; } set { if (value != caseCaseId) { ProductionList.Clear(); caseCaseId = value; } } }
        public SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> ProductionList;

        internal CaseDailyProduction() 
        { 
            ProductionList = new SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>>(); 
            // This goes through the property setter. caseCaseId already defaults to 0, so no clear
            // happens here.
            CaseCaseId = 0 ;
            lockObj = new object();
            cu = CurrentUserClass.Instance;
            cc = CurrentCaseClass.CurrentCaseClassInstance;
            eco = PHD.EcoEngine.CaseEco.Instance;
        }
        internal CaseDailyProduction(int caseId) : this() { CaseCaseId = caseId; }
        /// <summary>
        /// Emptying ProductionList makes the next loadDailyRange call DoCaseSetup again, because
        /// that method rechecks the setup whenever the list is empty.
        /// </summary>
        internal void Clear() 
        { 
            ProductionList.Clear();
            startDate = PRIVARA.Common.CurrentUser.DefaultDate;
            endDate = PRIVARA.Common.CurrentUser.DefaultDate;
            numberDays = 0; 
        }

        /// <summary>
        /// Returns true as soon as any product list reports ListDirty. Returns false for a null or
        /// empty ProductionList.
        /// </summary>
        public bool IsDirty()
        {
            bool changed = false;

            if (ProductionList != null)
            {
                for (int i = 0; i < ProductionList.Count; i++)
                {
                    if (ProductionList.Values[i].ListDirty)
                    {
                        changed = true;
                        break;
                    }
                }
            }
            return changed;
        }
        internal int findProductIndex(CaseKeyProductionStruc keyProd)
        {
            // Returns -1 for an empty list. IndexOfKey also returns -1 for a missing key.
            if (ProductionList == null || ProductionList.Count < 1) return -1;
            return ProductionList.IndexOfKey(keyProd);
        }
        /// <summary>
        /// Counts DailyHistory rows matching the case, product, scenario and day in struc, and
        /// returns true when the count is above zero. Any failure is rethrown with the original
        /// exception as the inner exception.
        /// </summary>
        internal bool DoesDateExist(IPhdAdo ado, ref CaseDailyHistoryStruc struc)
        {
            bool exists = false;
            bool wasClosed = false;
            string dateExistsSQL = @"select count(cdh.CaseDailyHistoryId)
          from Cases.DailyHistory cdh 
          where cdh.CaseId = @inCaseId and 
                cdh.ProductId = @inProdId and 
                cdh.CorpScenarioId = @inScenId and 
                cdh.ProductionDay = @inDate";
            lock (lockObj)
            {
                ado.clearParameters();
                ado.AddInputParameter<int>("inCaseId", struc.CaseId);
                ado.AddInputParameter<int>("inProdId", struc.ProductId);
                ado.AddInputParameter<int>("inScenId", struc.CorpScenarioId);
                ado.AddInputParameter<DateTime>("inDate", struc.ProductionDay);
                try
                {
                    // Opens only a closed connection and records that it did, so the finally block
                    // leaves a caller's open connection open.
                    if (ado.State != ConnectionState.Open)
                    {
                        ado.openConnection();
                        wasClosed = true;
                    }

                    if (ado.ExecuterScalar<int>(dateExistsSQL, System.Data.CommandType.Text) > 0) exists = true;
                    
                    return exists;
                }
                catch (Exception ouch)
                {
                    throw new Exception("Date lookup for Daily Data failed.", ouch);
                }
                finally
                {
                    if (wasClosed)
                    {
                        ado.closeConnection();
                    }
                }
            }
        }

        internal void getProduction(IPhdAdo ado, int numDays, bool fromToday)
        {
            // Rejects a case id of zero or less, and rejects a negative day count; zero days
            // passes.
            if (CaseCaseId <= 0)
                throw new Exception("attempt to load case production without a Case ID.");
            IsIncremental = false;

            if (numDays < 0) throw new Exception("The number of days to load must be a positive value.");
            
            loadDailyRange( ado);
            if (ProductionList.Count > 0)
            {
                // Marks the load as incremental when the first key's case id differs from the
                // current caseCaseId.
                if (ProductionList.Keys[0].CaseCaseId != caseCaseId) IsIncremental = true;
            }
        }

        /// <summary>
        /// the list that is returned should not have it's order changed, as the order is used to write back to the database from the framework level.
        /// </summary>
        internal phdBaseListCl<CaseDailyProductionStruc> getProduction(int productId)
        {
            // Returns the stored list for this case and product, creating and registering an empty
            // one if none exists. Changes the caller makes to the returned list therefore stay in
            // ProductionList.
            CaseKeyProductionStruc keyStruc;
            keyStruc = new CaseKeyProductionStruc();

            if (productId <= 0)
                throw new Exception("Attempt to load case production without a Product ID.");

            keyStruc.CaseCaseId = caseCaseId;
            keyStruc.CorpProductId = productId;
            int idx = findProductIndex(keyStruc);
            phdBaseListCl<CaseDailyProductionStruc> prod;
            if (idx >= 0)
            {
                prod = ProductionList.Values[idx];
            }
            else
            {
                ProductionList.Add(keyStruc, new phdBaseListCl<CaseDailyProductionStruc>());
                // The index is looked up again after Add, because SortedList places the new key by
                // sort order.
                idx = ProductionList.IndexOfKey(keyStruc);
                prod = ProductionList.Values[idx];
            }
            return prod;
        }

        /// <summary>
        /// Reloads every daily row for the case. Ordering by product then day matters because
        /// readProductionRows starts a new list each time the product id changes. If one product's
        /// rows were split, a second Add of the same key would throw.
        /// </summary>
        internal void getProduction(IPhdAdo ado)
        {
            bool wasClosed = false;
            lock (lockObj)
            {
                ado.CmdText = @"select cdh.ProductId, cdh.CorpScenarioId, cdh.ProductionDay, cdh.ProductionValue
            from Cases.DailyHistory cdh 
            where (cdh.CaseId = @inCaseId)
            order by cdh.ProductId, cdh.ProductionDay asc; ";
                ado.CmdType = CommandType.Text;
                ado.clearParameters();
                ado.AddInputParameter<int>("inCaseId", CaseCaseId);
                try
                {
                    // Clearing before the read makes the list hold only this query's results. A
                    // failed read therefore leaves it empty or partly filled.
                    ProductionList.Clear();
                    if (ado.State != ConnectionState.Open)
                    {
                        ado.openConnection();
                        wasClosed = true;
                    }

                    readProductionRows( ado);
                }
                catch (Exception ouch)
                {
                    throw new Exception("Get Daily Production, All rows, failed.", ouch);
                }
                finally
                {
                    // Closes only a connection it opened itself that is not already closed.
                    if (wasClosed && ado.State != ConnectionState.Closed)
                    {
                        ado.closeConnection();
                    }
                }
            }
        }

        internal phdBaseListCl<CaseDailyProductionStruc> getProduction(IPhdAdo ado, int productId)
        {
            bool wasClosed = false;
            lock (lockObj)
            {
                ado.CmdText = @"select cdh.ProductId, cdh.CorpScenarioId, cdh.ProductionDay, cdh.ProductionValue
            from Cases.DailyHistory cdh 
            where (cdh.CaseId = @inCaseId)
            order by cdh.ProductId, cdh.ProductionDay asc; ";
                ado.CmdType = CommandType.Text;
                ado.clearParameters();
                ado.AddInputParameter<int>("inCaseId", CaseCaseId);
                try
                {
                    // Fills ProductionList for every product of the case with the same query as
                    // the all-rows overload.
                    ProductionList.Clear();
                    if (ado.State != ConnectionState.Open)
                    {
                        ado.openConnection();
                        wasClosed = true;
                    }

                    readProductionRows( ado);

                }
                catch (Exception ouch)
                {
                    throw new Exception("Get Daily Production, by day range, failed.", ouch);
                }
                finally
                {
                    if (wasClosed)
                    {
                        ado.closeConnection();
                    }
                }
            }
            return new phdBaseListCl<CaseDailyProductionStruc>();
        }

        /// <summary>
        /// On the first call (startDate before year 1800, or nothing loaded), asks DoCaseSetup for
        /// the working case id and window. Later calls move the window back: the new end is the day
        /// before the old start, and the new start is numberDays before that. Example: start 1 Mar
        /// 2023 with numberDays 30 gives end 28 Feb 2023 and start 29 Jan 2023.
        /// </summary>
        internal void loadDailyRange(IPhdAdo ado)
        {
            bool wasClosed = false;
            lock (lockObj)
            {
                if (startDate.Year < 1800 || ProductionList.Count <= 0) DoCaseSetup(ado);
                else
                {
                    endDate = startDate.AddDays(-1.0);
                    startDate = endDate.AddDays(numberDays * ((double)-1.0));
                }
                ado.CmdText = "Cases.DailyProductionRange";
                ado.CmdType = CommandType.StoredProcedure;
                ado.clearParameters();
                ado.AddInputParameter<int>("inCaseId", workingCaseId);
                ado.AddInputParameter<DateTime>("startDay", startDate);
                ado.AddInputParameter<DateTime>("endDay", endDate);
                try
                {
                    // The list is cleared before reading, so if this range returns no rows the
                    // next call runs DoCaseSetup again instead of moving further back.
                    ProductionList.Clear();
                    if (ado.State != ConnectionState.Open)
                    {
                        ado.openConnection();
                        wasClosed = true;
                    }

                    readProductionRows(ado);

                }
                catch (Exception ouch)
                {
                    throw new Exception("Get Daily Production, by day range, failed.", ouch);
                }
                finally
                {
                    if (wasClosed)
                    {
                        ado.closeConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Calls Cases.readDailySetup with the current user's scenario and case, then copies its
        /// four outputs in order: working case id, start day, end day and number of days. Running
        /// inside loadDailyRange's lock, it sets the shared window that later calls move backwards.
        /// </summary>
        private void DoCaseSetup(IPhdAdo ado)
        {
            bool wasClosed = false;
            object[] oa = new object[4];
            ado.CmdType = CommandType.StoredProcedure;

            ado.CmdText = "Cases.readDailySetup";
            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", cu.ScenarioId);
            ado.AddInputParameter<int>("incaseId", cu.CurrentCaseId);
            ado.AddOutputParameter<int>("outCaseId");
            ado.AddOutputParameter<DateTime>("startDay");
            ado.AddOutputParameter<DateTime>("endDay");
            ado.AddOutputParameter<int>("numberDays");

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    wasClosed = true;
                }

                ado.ExecuteNonQueryOut(2, oa);
                workingCaseId = (int)oa[0];
                startDate = (DateTime)oa[1];
                endDate = (DateTime)oa[2];
                numberDays = (int)oa[3];

            }
            catch (Exception ouch)
            {
                throw new Exception("Get Daily Production, by day range, failed.", ouch);
            }
            finally
            {
                if (wasClosed)
                {
                    ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// Returns null when the case and product have no list, whereas getProduction(int) creates
        /// one.
        /// </summary>
        public phdBaseListCl<CaseDailyProductionStruc> findProductProduction(int productId)
        {
            phdBaseListCl<CaseDailyProductionStruc> tempList;
            int idx;
            CaseKeyProductionStruc keyStruc;
            keyStruc = new CaseKeyProductionStruc();
            keyStruc.CaseCaseId = caseCaseId;
            keyStruc.CorpProductId = productId;
            idx = ProductionList.IndexOfKey(keyStruc);
            if (idx < 0) return null;

            tempList = ProductionList.Values[idx];
            return tempList;
        }

        /// <summary>
        /// Groups reader rows into per-product lists in arrival order, starting a list whenever the
        /// product id changes. Columns are read by position as product id, scenario, day and
        /// amount, and each record is marked Clean. lastProduct starts at -1, so the first row
        /// always creates a list.
        /// </summary>
        private void readProductionRows(IPhdAdo ado)
        {
            phdBaseListCl<CaseDailyProductionStruc> prod = null;
            CaseDailyProductionStruc struc;
            struc = new CaseDailyProductionStruc();

            int productId;
            int lastProduct = -1;
            int x;
            int rowcount = 0;
            bool hasRows = false;


            ado.ExecuteReader();
            hasRows = ado.Read();
            while (hasRows)
            {
                productId = ado.GetInt32(0);
                if (lastProduct != productId)
                {
                    x = AddProduct(productId);

                    prod = ProductionList.Values[x];
                    lastProduct = productId;
                }
                struc.CorpScenarioId = ado.GetInt32(1);
                struc.ProductionDay = ado.GetDateTime(2);
                struc.ProductionAmount = ado.GetDouble(3);
                struc.Status = RecordStatus.Clean;
                rowcount++;
                prod.Add(struc);
                hasRows = ado.Read();
            }
        }

        /// <summary>
        /// SortedList.Add throws if the key already exists, so a product must appear in one
        /// contiguous run of rows.
        /// </summary>
        private int AddProduct(int x)
        {
            CaseKeyProductionStruc keyStruc;
            keyStruc = new CaseKeyProductionStruc();
            keyStruc.CaseCaseId = CaseCaseId;
            keyStruc.CorpProductId = x;
            ProductionList.Add(keyStruc, new phdBaseListCl<CaseDailyProductionStruc>());
            return ProductionList.IndexOfKey(keyStruc);
        }

        /// <summary>
        /// Fills a new updateTable row by position in this order: case id, product id, scenario,
        /// day, amount and status.
        /// </summary>
        private void AddDataTable(int productId, CaseDailyProductionStruc mp)
        {
            DataRow row = updateTable.NewRow();

            row[0] = caseCaseId;
            row[1] = productId;
            row[2] = mp.CorpScenarioId;
            row[3] = mp.ProductionDay;
            row[4] = mp.ProductionAmount;
            row[5] = mp.Status;
        }

        private void setupRead(IPhdAdo ado, string spName, int productId = 0)
        {
            ado.CmdText = spName;
            ado.CmdType = CommandType.StoredProcedure;
            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", cu.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", CaseCaseId);
            // The product filter parameter is added only for a positive product id.
            if (productId > 0) ado.AddInputParameter<int>("inProductId", productId);

        }

        #region graphing method
        /// <summary>
        /// Graph reads fill a new list, so ProductionList and the shared date window are not
        /// changed.
        /// </summary>
        internal SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> getProductionGraph(IPhdAdo ado, int numDays)
        {
            SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> tempProductionList =
                new SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>>();


            if (CaseCaseId <= 0) throw new Exception("Attempt to load case production without a Case ID.");

            loadDailyRangeGraph(ado, numDays, ref tempProductionList);
            return tempProductionList;
        }

        internal SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> getProductionGraph(IPhdAdo ado, int ProductId, int numDays)
        {
            SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> tempProductionList =
                new SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>>();


            if (CaseCaseId <= 0) throw new Exception("Attempt to load case production without a Case ID.");

            loadDailyRangeGraph(ado, ProductId, numDays, ref tempProductionList);
            return tempProductionList;
        }

        private void loadDailyRangeGraph(IPhdAdo ado, int numDays, ref SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> readList)
        {
            bool wasClosed = false;
            lock (lockObj)
            {
                setupReadDaily(ado, numDays, false);
                try
                {
                    wasClosed = OpenConn(ado);

                    readProductionRowsGraph(ado, ref readList);
                }
                catch (Exception ouch)
                {
                    throw new Exception("Get Daily Production, by day range, failed.", ouch);
                }
                finally
                {
                    CloseConn(ado, wasClosed);
                }
            }
        }

        private void loadDailyRangeGraph(IPhdAdo ado, int ProductId, int numDays, ref SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> readList)
        {
            bool wasClosed = false;
            lock (lockObj)
            {
                setupReadDaily(ado, numDays, false, ProductId);
                try
                {
                    wasClosed = OpenConn(ado);

                    readProductionRowsGraph(ado, ref readList);
                }
                catch (Exception ouch)
                {
                    throw new Exception("Get Daily Production, by day range, failed.", ouch);
                }
                finally
                {
                    CloseConn(ado, wasClosed);
                }
            }
        }

        /// <summary>
        /// Groups rows by product in the same way readProductionRows does, but into the caller's
        /// list. lastProduct starts at 0 here.
        /// </summary>
        private void readProductionRowsGraph(IPhdAdo ado, ref SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> readList)
        {
            phdBaseListCl<CaseDailyProductionStruc> prod = null;
            CaseDailyProductionStruc struc;
            struc = new CaseDailyProductionStruc();

            int productId;
            int lastProduct = 0;
            int x;


            ado.ExecuteReader();
            while (ado.Read())
            {
                productId = ado.GetInt32(0);
                if (lastProduct != productId)
                {
                    x = AddProductGraph(productId, ref readList);
                    prod = readList.Values[x];
                    lastProduct = productId;
                }
                struc.CorpScenarioId = ado.GetInt32(1);
                struc.ProductionDay = ado.GetDateTime(2);
                struc.ProductionAmount = ado.GetDouble(3);
                struc.Status = RecordStatus.Clean;
                prod.Add(struc);
            }
        }

        private int AddProductGraph(int x, ref SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> readList)
        {
            CaseKeyProductionStruc keyStruc;
            keyStruc = new CaseKeyProductionStruc();
            keyStruc.CaseCaseId = CaseCaseId;
            keyStruc.CorpProductId = x;
            readList.Add(keyStruc, new phdBaseListCl<CaseDailyProductionStruc>());
            return readList.IndexOfKey(keyStruc);
        }

        /// <summary>
        /// Returns true only when this call opened the connection, so CloseConn can close only what
        /// was opened here.
        /// </summary>
        private bool OpenConn(IPhdAdo ado)
        {
            bool wasClosed = false;
            if (ado.State != ConnectionState.Open)
            {
                ado.openConnection();
                wasClosed = true;
            }
            return wasClosed;
        }

        private void CloseConn(IPhdAdo ado, bool openedHere)
        {
            if (openedHere && ado.State != ConnectionState.Closed)
            {
                ado.closeConnection();
            }
        }

        /// <summary>
        /// Without a product id, reads all products through cases.DailyProductionRange. A positive
        /// id adds inproductId and switches to cases.DailyProductionRangeProduct. The day count and
        /// from-today flag are sent in both cases.
        /// </summary>
        private void setupReadDaily(IPhdAdo ado, int numDays, bool fromToday, int productId = 0)
        {
            ado.CmdText = "cases.DailyProductionRange";
            ado.CmdType = CommandType.StoredProcedure;
            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", cu.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", CaseCaseId);
            if (productId > 0)
            {
                ado.AddInputParameter<int>("inproductId", productId);
                ado.CmdText = "cases.DailyProductionRangeProduct";
            }
            ado.AddInputParameter<int>("innumDays", numDays);
            ado.AddInputParameter<bool>("inFromToday", fromToday);
        }
        #endregion
    }

}
