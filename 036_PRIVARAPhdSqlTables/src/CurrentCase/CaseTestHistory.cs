using System;
using System.Data;
using System.Text;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class CaseTestHistory:ProductionTables, IComparer<ProductionDates>
    {
        private List<Int32> loadedCompletions;
        internal TestHistorySort HistorySort = TestHistorySort.DateTimeCompletion;

        private SequenceGenerator sg = new SequenceGenerator(-1, -1);

        private DateTime startDate;
        private DateTime endDate;
        private int caseCaseId;
        private CurrentUserClass currentUser = CurrentUserClass.Instance;

        public SortedList<CaseTestHistKeyStruc, phdBaseListCl<CaseTestHistValueStruc>> ProductionList;
        private phdBaseListCl<CaseTestHistKeyStruc> deletedList;

        internal phdBaseListCl<testProductsUnits> testProducts;

        /// <summary>
        /// Normal constructor for creating instance and initializing fields.
        /// </summary>
        /// <param name="caseId">Currently selected Case Id.</param>
        internal CaseTestHistory(int caseId)
            : base()
        {
            ProductionList = new SortedList<CaseTestHistKeyStruc, phdBaseListCl<CaseTestHistValueStruc>>();
            CaseCaseId = caseId;
        }

        /// <summary>
        /// Returns the test products of a completion. An empty list is returned when
        /// there is no production list, otherwise null.
        /// </summary>
        /// <returns></returns>
        internal List<testProductsUnits> CompletionProducts(int completionId)
        {
            List<testProductsUnits> compTestProducts;

            // A non-null production list gives null, not the products, so callers must handle both
            // results.
            if (ProductionList == null)
            {   //empty list
                compTestProducts = new List<testProductsUnits>();
            }
            else
            {
                compTestProducts = null;
            }
            return compTestProducts;
        }

        internal void Clear()
        {
            startRow = 0;
            if (productionTable != null)
                productionTable.Rows.Clear();
            if (historyDates != null)
                historyDates.Clear();
            ProductionList.Clear();
            if (testProducts != null)
                testProducts.Clear();

            startRow = 0;
            startDate = CurrentUser.DefaultDate;
            endDate = CurrentUser.DefaultDate;
        }

        /// <summary>
        /// Checks the production lists to see if there is a value entered or changed that
        /// has not been saved to the database. Returns true if the database needs to be
        /// updated, otherwise returns false.
        /// </summary>
        /// <returns></returns>
        public bool IsDirty()
        {
            // The list is dirty as soon as any product list reports ListDirty. A null
            // ProductionList counts as clean.
            bool result = false;

            if (ProductionList != null)
            {
                for (int x = 0; x < ProductionList.Count; x++)
                {
                    if (ProductionList.Values[x].ListDirty == true)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the oldest date for which we have Production Test data.
        /// </summary>
        /// <returns>Oldest Test date</returns>
        internal DateTime GetStartDate(int completionId, int productId)
        {
            DateTime result = new DateTime();

            ado.clearParameters();
            ado.AddReturnValue("retv", result);
            ado.AddInputParameter("incompletionId", completionId);
            ado.AddInputParameter("inProductId", productId);
            try
            {
                ado.openConnection();
                result = ado.callScalar<DateTime>("caseTH.TestHistStartDateByProduct");
            }
            catch (Exception dbEx)
            {
                throw new Exception("Cannot read starting date for test history.", dbEx);
            }
            finally
            {
                ado.closeConnection();
            }
            return result;
        }

        /// <summary>
        /// Gets the newest date for which we have Production Test data.
        /// </summary>
        /// <returns>Newest Test date</returns>
        internal DateTime GetEndDate(int competionId, int productId)
        {
            DateTime result = new DateTime();

            ado.clearParameters();
            ado.AddReturnValue("retv", result);
            ado.AddInputParameter("incompletionId", competionId);
            ado.AddInputParameter("inProductId", productId);
            try
            {
                ado.openConnection();
                result = ado.callScalar<DateTime>("caseTH.TestHistEndDateByProduct");
            }
            catch (Exception dbEx)
            {
                throw new Exception("Cannot read ending date for test history.", dbEx);
            }
            finally
            {
                ado.closeConnection();
            }
            return result;
        }

        internal void AddProduct(Int32 completionId, Int32 productId)
        {
            int index;
            CaseTestHistKeyStruc cthks = new CaseTestHistKeyStruc();
            cthks.CompletionId = completionId;
            cthks.CorpProductId = productId;

            // Adding is idempotent. An existing completion and product pair keeps its list.
            // testProducts must already be loaded by getTestProducts, or the search throws an
            // exception.
            index = ProductionList.IndexOfKey(cthks);
            if (index < 0)
                ProductionList.Add(cthks, new phdBaseListCl<CaseTestHistValueStruc>());

            testProductsUnits tpu = new testProductsUnits();
            tpu.ProductId = productId;
            index = testProducts.BinarySearch(tpu);
            // The product is inserted at the complement of the search result to keep testProducts
            // in search order.
            if (index < 0)
                testProducts.Insert(~index, tpu);
        }

        internal void DeleteProduct(Int32 completionId, Int32 productId)
        {
            int index;
            CaseTestHistKeyStruc cthks = new CaseTestHistKeyStruc();
            cthks.CompletionId = completionId;
            cthks.CorpProductId = productId;

            // Only pairs that were present are recorded as deleted, and each pair is recorded
            // once.
            index = ProductionList.IndexOfKey(cthks);
            if (index >= 0)
            {
                ProductionList.RemoveAt(index);
                if (deletedList == null)
                    deletedList = new phdBaseListCl<CaseTestHistKeyStruc>();
                index = deletedList.IndexOf(cthks);
                if (index < 0)
                    deletedList.Add(cthks);
            }

            testProductsUnits tpu = new testProductsUnits();
            tpu.ProductId = productId;
            index = testProducts.BinarySearch(tpu);
            if (index >= 0)
                testProducts.RemoveAt(index);
        }

        public Int32 AddTestHistory(Int32 completionId, Int32 productId, CaseTestHistValueStruc histStruc)
        {
            Int32 result = -1;
            Int32 index;
            Int32 histIndex;
            CaseTestHistKeyStruc struc = new CaseTestHistKeyStruc();
            struc.CompletionId = completionId;
            struc.CorpProductId = productId;

            index = ProductionList.IndexOfKey(struc);
            if (index >= 0)
            {
                // If the value is already in the list, it is inserted in front of the match
                // instead of replacing it. The method returns -1 when the completion and product
                // pair has no list.
                histIndex = ProductionList.Values[index].IndexOf(histStruc);
                if (histIndex < 0)
                {
                    ProductionList.Values[index].Add(histStruc);
                    result = ProductionList.Values[index].Count - 1;
                }
                else
                {
                    ProductionList.Values[index].Insert(histIndex, histStruc);
                    result = histIndex;
                }
            }
            return result;
        }

        /// <summary>
        /// Method to get the list of the products that are able to be test history products 
        /// for the convention for the Phase and Scenario that is currently selected. It will
        /// only return the products using the current valid schema.
        /// </summary>
        /// <returns></returns>
        public phdBaseListCl<testProductsUnits> getTestProducts(Int32 conventionId)
        {
            if (testProducts == null)
                testProducts = new phdBaseListCl<testProductsUnits>();
            else
            {
                // The cached products are reused only for the same convention and when the list is
                // not empty. Otherwise they are reloaded from the database.
                if (this.conventionId == conventionId && testProducts.Count > 0)
                    return testProducts;
                else
                    testProducts.Clear();
            }

            ado.clearParameters();
            ado.AddInputParameter("inConventionId", conventionId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "cases.loadTestProducts";
            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                while (ado.Read())
                {
                    testProductsUnits prodCorp = new testProductsUnits();
                    prodCorp.ProductId = ado.GetInt32(0);
                    prodCorp.Label = ado.GetString(1).Trim();
                    prodCorp.UnitId = ado.GetInt32(2);
                    prodCorp.UnitLabel = ado.GetString(3).Trim();
                    prodCorp.DunitId = ado.GetInt32(4);
                    prodCorp.DunitLabel = ado.GetString(5).Trim();
                    testProducts.Add(prodCorp);
                }
            }
            catch (Exception dbErr)
            {
                throw new Exception("Unable to read the Case Test Products.", dbErr);
            }
            finally
            {
                // The connection is closed only if it is still open, because an exception may have
                // left it in any state.
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
            return testProducts;
        }


        private Int32 AddCompletionProduct(Int32 completionId, Int32 ProductId)
        {
            CaseTestHistKeyStruc ccct = new CaseTestHistKeyStruc();

            try
            {
                ccct.CompletionId = completionId;
                ccct.CorpProductId = ProductId;
                // An existing pair is left as it is. The returned index is the pair's position in
                // the sorted keys.
                if (ProductionList.Keys.IndexOf(ccct) < 0)
                    ProductionList.Add(ccct, new phdBaseListCl<CaseTestHistValueStruc>());
            }
            catch (ArgumentException)
            {
                // It's ok to ignore this error
            }
            return ProductionList.Keys.IndexOf(ccct);
        }

        #region Input/Out of values

        internal void getProduction(List<Int32> completionIds, Int32 caseId, Int32 conventionId, Int32 numberOfRows = 0, bool forceLoad = false)
        {
            this.conventionId = conventionId;
            Stopwatch s = new Stopwatch();
            s.Start();
            // The table is rebuilt when forced, when the case changes, or when it does not yet
            // exist. Otherwise the next page is appended.
            if (forceLoad == true || caseCaseId != caseId || productionTable == null)
            {
                caseCaseId = caseId;
                makeDataTable();
                Clear();
            }

            getProduction(completionIds, caseCaseId, "Cases.loadTestHistoryTable", "Cases.LoadTestDates", numberOfRows);
            s.Stop();
        }

        internal void getProduction(List<Int32> completionIds, Int32 caseId,
            String spName, String dateSpName, Int32 numberOfRows = 0)
        {
            // Make call to get new set of data if current case changes
            if (comletionListsEqual(completionIds) == false)
            {
                if (historyDates != null) historyDates.Clear();
                // A change in the completion list reloads as many rows as were shown before,
                // starting again from row 0. The dates are cleared here so LoadDates refetches
                // them for the new wells.
                numberOfRows = productionTable.Rows.Count;
                this.startRow = 0;
                productionTable.Rows.Clear();
            }

            List<dataTableParams> parameterList = AddParameters(numberOfRows, completionIds);

            // The page is loaded into a clone with the same schema and then merged, so existing
            // rows and their edit states are kept.
            DataTable tempTable = productionTable.Clone();

            ado.LoadTable(tempTable, spName, ado, parameterList, CommandType.StoredProcedure);

            // startRow advances by the rows just fetched, so the next call asks the server for the
            // following page.
            startRow += tempTable.Rows.Count;
            ResortTable(tempTable);

            // parameterList[0] is always the completion id table built by BuildCompletionIdParams.
            LoadDates(dateSpName, caseId, parameterList[0]);
        }

        // Overriden version for Test History.
        protected override void ResortTable(DataTable dt)
        {
            DataView dv = new DataView();

            productionTable.Merge(dt);
            dv.Table = productionTable;
            if (HistorySort == TestHistorySort.DateTimeCompletion)
            {
                dv.Sort = "Date asc, Time asc, [Well Number]";
            }
            else
            {
                dv.Sort = "[Well Number], Date asc, Time asc";
            }
            // ToTable replaces productionTable with a new, sorted table, so any references held to
            // the old table or its rows no longer see it.
            productionTable = dv.ToTable();
        }

        protected void LoadDates(String spName, Int32 caseId, dataTableParams completionIds)
        {
            if (historyDates == null)
            {
                historyDates = new List<ProductionDates>();
            }

            // Dates are fetched only once per set of completions. The list is emptied by Clear or
            // by a change of completions, and only then is it reloaded.
            if (historyDates.Count > 0)
                return;

            ado.openConnection();
            ado.clearParameters();
            ado.AddInputParameter("inCaseId", caseId);
            ado.AddTableParameterByType("inCompletionIds", "rptData.CaseIdType", (DataTable)completionIds.ParamValue);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = spName;
            ado.ExecuteReader();
            while (ado.Read())
            {
                ProductionDates pds = new ProductionDates();
                // Only columns 1 and 2, the date and time, are read. Column 0 is ignored.
                pds.testDate = ado.GetDateTime(1);
                pds.testTime = ado.GetTimeSpan(2);
                historyDates.Add(pds);
            }

            ado.closeConnection();
        }

        /// <summary>
        /// A function to pull the rows following the last loaded date up to the
        /// given end date from the SQL server to the datatable.
        /// </summary>
        /// <param name="completionIds">The current completion ids.</param>
        /// <param name="caseId">The current case id.</param>
        /// <param name="endDate">last date of returned rows.</param>
        internal void getProduction(List<Int32> completionIds, Int32 caseId, DateTime endDate)
        {
            DateTime startDate;
            Int32 rowIndex;

            List<dataTableParams> parameterList = new List<dataTableParams>();
            dataTableParams dtParam = new dataTableParams();

            //If case id has change, clear data and get new data.
            if (caseCaseId != caseId)
            {
                caseCaseId = caseId;
                makeDataTable();
                Clear();
            }

            if (productionTable.Rows.Count > 0)
            {
                rowIndex = productionTable.Rows.Count - 1;
                // Column 2 is Date. The next fetch starts the day after the last loaded row, so
                // that day is not loaded twice.
                startDate = productionTable.Rows[rowIndex].Field<DateTime>(2);
                startDate = startDate.AddDays(1.0);
            }
            else
            {
                // With no rows loaded, the fetch starts from the user's default date.
                startDate = CurrentUser.DefaultDate;
            }

            dtParam = BuildCompletionIdParams(completionIds);
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inCaseId";
            dtParam.ParamValue = caseId;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inStartDate";
            dtParam.ParamValue = startDate;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inEndDate";
            dtParam.ParamValue = endDate;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "orderById";
            dtParam.ParamValue = HistorySort;
            parameterList.Add(dtParam);

            ado.LoadTable(productionTable, "cases.LoadTestHistoryToDate", ado, parameterList, CommandType.StoredProcedure);
            parameterList.Clear();

            // startRow here is set to the last row index, Count - 1, not to Count as the paged
            // load does.
            if (productionTable.Rows.Count > 0)
                startRow = productionTable.Rows.Count - 1;
        }

        public void updateSortOrder(List<Int32> completionIds, Int32 caseId, TestHistorySort newSort)
        {
            if (newSort == HistorySort)
                return;
            HistorySort = newSort;

            // The row count is kept so the reload under the new sort shows as many rows as before.
            Int32 rowCount = productionTable.Rows.Count;
            productionTable.Rows.Clear();
            startRow = 0;

            // The completion list is stored first so getProduction sees no change and does not
            // clear the table again.
            copyCompletionIds(completionIds);
            
            getProduction(completionIds, caseCaseId, "Cases.loadTestHistoryTable", "Cases.LoadTestDates", rowCount);

            startRow = rowCount;
        }

        private bool comletionListsEqual(List<Int32> completionIds)
        {
            Boolean areEqual = true;

            // A null list and an empty list count as equal, so switching between them does not
            // trigger a reload.
            if (loadedCompletions == null && completionIds == null)
            {
                return true;
            }

            if (loadedCompletions == null)
            {
                loadedCompletions = new List<int>();
            }

            if (loadedCompletions.Count <= 0 && completionIds == null)
            {
                return true;
            }

            if (loadedCompletions.Count <= 0 && completionIds.Count <= 0)
            {
                return true;
            }

            // The comparison depends on order, so the same ids in another order count as a change.
            // When they differ, the new ids are stored as a side effect.
            if (completionIds == null || loadedCompletions.Count != completionIds.Count)
            {
                areEqual = false;
            }
            else
            {
                for (Int32 i = 0; i < loadedCompletions.Count; i++)
                {
                    if (loadedCompletions[i] != completionIds[i])
                    {
                        areEqual = false;
                        break;
                    }
                }
            }

            if (!areEqual)
            {
                copyCompletionIds(completionIds);
            }

            return areEqual;
        }

        private void copyCompletionIds(List<Int32> completionIds)
        {
            if (loadedCompletions == null)
            {
                loadedCompletions = new List<int>();
            }
            else
            {
                loadedCompletions.Clear();
            }

            if (completionIds != null)
            {
                for (Int32 i = 0; i < completionIds.Count; i++)
                {
                    loadedCompletions.Add(completionIds[i]);
                }
            }
        }

        internal void getProduction(List<Int32> completionIds, Int32 caseId, DateTime startDate, TimeSpan startTime, DateTime endDate, TimeSpan endTime)
        {
            List<dataTableParams> parameterList = new List<dataTableParams>();
            dataTableParams dtParam = new dataTableParams();

            //If case id has change, clear data and get new data.
            if (caseCaseId != caseId)
            {
                caseCaseId = caseId;
                makeDataTable();
                Clear();
            }

            dtParam = BuildCompletionIdParams(completionIds);
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inCaseId";
            dtParam.ParamValue = caseId;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inStartDate";
            dtParam.ParamValue = startDate;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inStartTime";
            dtParam.ParamValue = startTime;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inEndDate";
            dtParam.ParamValue = endDate;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inEndTime";
            dtParam.ParamValue = endTime;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "orderById";
            dtParam.ParamValue = (Int32)TestHistorySort.DateTimeCompletion;
            parameterList.Add(dtParam);

            ado.LoadTable(productionTable, "cases.LoadTestHistoryRange", ado, parameterList, CommandType.StoredProcedure);
            parameterList.Clear();

            if (productionTable.Rows.Count > 0)
                startRow = productionTable.Rows.Count - 1;
        }

        protected List<dataTableParams> AddParameters(Int32 numberOfRows, List<Int32> completionIds)
        {
            List<dataTableParams> parameterList = new List<dataTableParams>();
            dataTableParams dtParam = new dataTableParams();

            dtParam = BuildCompletionIdParams(completionIds);
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inScenId";
            dtParam.ParamValue = CurrentUserClass.Instance.ScenarioId;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "inCaseId";
            dtParam.ParamValue = CurrentUserClass.Instance.CurrentCaseId;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "startRow";
            dtParam.ParamValue = startRow;
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "pageSize";
            // A row count of zero or less falls back to PageSize.
            if (numberOfRows <= 0)
            {
                dtParam.ParamValue = PageSize;
            }
            else
            {
                dtParam.ParamValue = numberOfRows;
            }
            parameterList.Add(dtParam);

            dtParam = new dataTableParams();
            dtParam.ParamName = "orderById";
            dtParam.ParamValue = HistorySort;
            parameterList.Add(dtParam);

            return parameterList;
        }

        private dataTableParams BuildCompletionIdParams(List<Int32> completionIds)
        {
            dataTableParams dtParam = new dataTableParams();
            DataTable dtIds = new DataTable();
            DataColumn col = new DataColumn("CaseId", Type.GetType("System.Int32"));
            dtIds.Columns.Add(col);
            DataRow ro;

            //Build tvp table
            if (completionIds != null)
            {
                for (Int32 i = 0; i < completionIds.Count; i++)
                {
                    ro = dtIds.NewRow();
                    ro[0] = completionIds[i];
                    dtIds.Rows.Add(ro);
                }
                dtParam.ParamValue = dtIds;
                // The table-valued parameter must match the columns of RptData.CaseIdType, which
                // here is a single Int32 column named CaseId.
                dtParam.ParamName = "@inCompletionIds";
                dtParam.dbType = SqlDbType.Structured;
                dtParam.TypeName = "RptData.CaseIdType";
            }

            return dtParam;
        }


        #endregion Input/out of values.

        #region Table creation routines

        /// <summary>
        /// Base routine to build the table headings.
        /// </summary>
        protected void makeDataTable()
        {
            if (productionTable == null)
            {
                productionTable = new DataTable("testHistory");
            }
            else
            {
                // The primary key is removed before the columns are cleared, because columns that
                // belong to a key cannot be removed.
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

            AddDefaultColumns();
            // Product columns are added after the default columns, so they start at this index.
            Int32 startIndex = DisplayList.Count;
            readProductColumns("cases.LoadTestColumns", caseCaseId);
            AddProductColumns(startIndex);
            primeDisplayUnits();
            DisplayList.Sort();
            numberOfProducts = DisplayList.Count - 8;

            // Get the index of the Record status in the results table. This
            // is required as addicitonal checking while data is accessed.
            recordStatusIndex = productionTable.Columns.IndexOf("RecordStatus");

            makeUpdateTable();

            // Get the index of the Orig Date and Orig Time in the results table. This
            // is required as addicitonal checking while data is accessed.
            origDateIndex = productionTable.Columns.IndexOf("OrigDate");
            origTimeIndex = productionTable.Columns.IndexOf("OrigTime");
        }

        // Checks a table row to see if the product is one of the products from
        // the Corporate list of test products. By checking the Product Type the
        // products specific to Corporate Scheduling are primed.
        private Boolean validProduct(ModelPhaseConfigProductsStruc struc)
        {
            bool result = false;
            if (struc.ProductType == Product_TypesEnum.TestProduct)
                result = true;
            return result;
        }

        private void AddDisplayColumns(CurrentCaseClass cc, Int32 productId, Int32 index)
        {
            ProductionColumns pd = new ProductionColumns();
            CorpConventionUnitStruc vUnit = new CorpConventionUnitStruc();

            vUnit.Clear();
            if (productId > 0)
            {
                // The first entry of conventionUnitsList supplies the convention, so the list must
                // not be empty when a product id is positive. If the product is not found, the
                // cleared unit labels are used.
                vUnit.CorpConventionId = cc.conventionUnitsList[0].CorpConventionId;
                vUnit.CorpProductId = productId;

                // See if the passed in Id is in the list.
                Int32 ndx = cc.conventionUnitsList.BinarySearch(vUnit);
                if (ndx >= 0)
                    vUnit = cc.conventionUnitsList[ndx];
            }

            DisplayList[index].baseNUnitLabel = vUnit.BaseUnitLabel;
            DisplayList[index].baseDUnitLabel = vUnit.BaseDUnitLabel;
        }

        private void primeDisplayUnits()
        {
            ModelPhaseConfigProductsStruc mps = new ModelPhaseConfigProductsStruc();
            ProductionColumns iPCs;
            CurrentCaseClass cc = CurrentCaseClass.CurrentCaseClassInstance;

            // The loop starts at 4 to skip the four key columns added by AddDefaultColumns.
            // Columns whose label contains "Status" get no unit labels.
            for (Int32 index = 4; index < DisplayList.Count; index++)
            {
                iPCs = DisplayList[index];
                if (iPCs.ColumnLabel.Contains("Status") == false)
                {
                    AddDisplayColumns(cc, iPCs.ProductId, index);
                    iPCs.typeProduct = Product_TypesEnum.TestProduct;
                }
            }
        }

        protected override void makeUpdateTable()
        {
            updateTable = new DataTable("Updates");

            DataColumn updateCol;
            DataColumn[] keyCols = new DataColumn[4];

            updateCol = new DataColumn("CompletionId", Type.GetType("System.Int32"));
            updateTable.Columns.Add(updateCol);
            keyCols[0] = updateCol;

            updateCol = new DataColumn("CorpProductId", Type.GetType("System.Int32"));
            updateTable.Columns.Add(updateCol);
            keyCols[1] = updateCol;

            updateCol = new DataColumn("Date", Type.GetType("System.DateTime"));
            updateTable.Columns.Add(updateCol);
            keyCols[2] = updateCol;

            updateCol = new DataColumn("Time", Type.GetType("System.TimeSpan"));
            updateTable.Columns.Add(updateCol);
            keyCols[3] = updateCol;

            updateCol = new DataColumn("Value", Type.GetType("System.Double"));
            updateTable.Columns.Add(updateCol);

            updateCol = new DataColumn("Note", Type.GetType("System.String"));
            updateCol.AllowDBNull = true;
            updateTable.Columns.Add(updateCol);

            updateCol = new DataColumn("OrigDate", Type.GetType("System.DateTime"));
            updateTable.Columns.Add(updateCol);

            updateCol = new DataColumn("OrigTime", Type.GetType("System.TimeSpan"));
            updateTable.Columns.Add(updateCol);

            updateCol = new DataColumn("RowAction", Type.GetType("System.Int32"));
            updateTable.Columns.Add(updateCol);

            // The update table key is completion, product, date and time, so each reading of a
            // product has at most one pending row.
            updateTable.PrimaryKey = keyCols;
        }

        /// <summary>
        /// This routine will see if the data exists in the update table. It does this
        /// by looking at the value of Completion id, Product id and the date of the update.
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="prodId"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        private DataRow FindUpdateRow(Int32 compId, Int32 prodId, DateTime d)
        {
            DataRow[] rows;
            DataRow dr;
            // The lookup matches on completion, product and date only. The time is not part of the
            // filter.
            string str = "CompletionId = #compId# and CorpProductId = #prodId# and Date = #date#";

            str =
                str.Replace("#compId#", compId.ToString()).
                        Replace("#prodId#", prodId.ToString()).
                        Replace("#date#", "#" + d.ToString("s").Replace("T", " ") + "#");
            rows = updateTable.Select(str);
            if (rows.Length != 0)
                dr = rows[0];
            else
                dr = null;
            return dr;
        }

        protected override void AddDefaultColumns()
        {
            // In the table key, the order is Well Number, Date, Time, CompletionId. In the column
            // layout, the order is 0 Well Number, 1 CompletionId, 2 Date, 3 Time. Other code reads
            // these columns by position.
            DataColumn[] keyColumns = new DataColumn[4];

            DataColumn dc = new DataColumn("Well Number", Type.GetType("System.String"));
            productionTable.Columns.Add(dc);
            keyColumns[0] = dc;

            ProductionColumns pc = new ProductionColumns();
            pc.ColumnIndex = 0;
            pc.StatusIndex = 0;
            pc.EditStatus = GridEditStatusEnum.ReadOnly;
            pc.ColumnLabel = "Well Number";
            pc.DisplayLabel = "Well Number";
            pc.StatusIndex = -1;
            pc.IsProduct = false;
            pc.MaxWidth = 25;

            DisplayList.Add(pc);

            // Add the key completion id column as the second column. We do this so it is easier
            // to manage throughout the application to access.
            dc = new DataColumn("CompletionId", Type.GetType("System.Int32"));
            productionTable.Columns.Add(dc);
            keyColumns[3] = dc;

            pc = new ProductionColumns();
            pc.ColumnIndex = 1;
            pc.StatusIndex = -1;
            pc.EditStatus = GridEditStatusEnum.Hidden;
            pc.ColumnLabel = "CompletionId";
            pc.DisplayLabel = "CompletionId";
            pc.StatusIndex = -1;
            pc.IsProduct = false;

            DisplayList.Add(pc);

            // Add the key date column as the third column. We do this so it
            // is easier to manage throughout the application to access.
            dc = new DataColumn("Date", Type.GetType("System.DateTime"));
            productionTable.Columns.Add(dc);
            keyColumns[1] = dc;

            pc = new ProductionColumns();
            pc.ColumnIndex = 2;
            pc.StatusIndex = -1;
            pc.EditStatus = GridEditStatusEnum.Date;
            pc.ColumnLabel = "Date";
            pc.DisplayLabel = "Date";
            pc.IsProduct = false;

            DisplayList.Add(pc);

            dc = new DataColumn("Time", Type.GetType("System.TimeSpan"));
            productionTable.Columns.Add(dc);
            keyColumns[2] = dc;

            pc = new ProductionColumns();
            pc.ColumnIndex = 3;
            pc.StatusIndex = -1;
            pc.EditStatus = GridEditStatusEnum.Date;
            pc.ColumnLabel = "Time";
            pc.DisplayLabel = "Time";
            pc.IsProduct = false;

            DisplayList.Add(pc);

            productionTable.PrimaryKey = keyColumns;
        }

        #endregion

        #region Save Production Data

        internal void ResortTestData(List<Int32> completionIds)
        {
            // Clear resets startRow to 0, so the count is saved first, and the same number of rows
            // is reloaded.
            Int32 nRows = startRow;
            Clear();
            getProduction(completionIds, caseCaseId, "Cases.loadTestHistoryTable", "Cases.LoadTestDates", nRows);
            startRow = nRows;
        }

        public override DataRow SetProductValue(Int32 index, string colLabel, Double newValue, Boolean isForecastCell = false)
        {
            // A cell is never passed on as a forecast cell, whatever the caller supplies.
            DataRow dr = base.SetProductValue(index, colLabel, newValue, false);
            AddRowUpdate(dr);
            return dr;
        }

        public override DataRow SetProductValue(Int32 index, string colLabel, DateTime newValue)
        {
            DataRow dr = null;

            dr = base.SetProductValue(index, colLabel, newValue);
            AddRowUpdate(dr);
            return dr;
        }

        public void SetProductValue(Int32 index, string colLabel, TimeSpan newValue)
        {
            Int32 valueIndex;
            DataRow dr = null;

            dr = productionTable.Rows[index];

            valueIndex = productionTable.Columns.IndexOf("Time");
            // Status 1 marks a newly added value. Setting a value where there was a null makes the
            // row 1. Otherwise the row becomes 2 (edited), unless it is already 1, because a new
            // row stays new until it is saved.
            if (dr[valueIndex] == System.DBNull.Value)
            {
                dr.SetField<TimeSpan>(valueIndex, newValue);
                dr.SetField<Int32>(recordStatusIndex, (int)RecordStatus.Insert);
            }
            else
            {
                dr.SetField<TimeSpan>(valueIndex, newValue);
                if (dr.Field<Int32>(recordStatusIndex) != (int)RecordStatus.Insert)
                {
                    dr.SetField<Int32>(recordStatusIndex, (int)RecordStatus.Change);
                }
            }
            AddRowUpdate(dr);
        }

        public void SetProductValue(Int32 index, string colLabel, string newValue)
        {
            Int32 valueIndex;
            Int32 statusIndex;
            DataRow dr = null;

            dr = productionTable.Rows[index];

            FindColumnIndex(colLabel, out valueIndex, out statusIndex);
            if (dr[valueIndex] == System.DBNull.Value)
            {
                dr.SetField<string>(valueIndex, newValue);
                dr.SetField<Int32>(statusIndex, (int)RecordStatus.Insert);
            }
            else
            {
                // An empty string counts like a null, so the value is marked as new.
                if ((string)dr[valueIndex] == string.Empty)
                {
                    dr.SetField<string>(valueIndex, newValue);
                    dr.SetField<Int32>(statusIndex, (int)RecordStatus.Insert);
                }
                else
                {
                    dr.SetField<string>(valueIndex, newValue);
                }
                if (dr.Field<Int32>(statusIndex) != (int)RecordStatus.Insert)
                    dr.SetField<Int32>(statusIndex, (int)RecordStatus.Change);
            }
            AddRowUpdate(dr);
        }

        public DataRow NewRow(String wellNumber, Int32 completionId, DateTime d, TimeSpan t)
        {
            DataRow row;
            Int32 index;
            row = null;
            // A date and time already present in historyDates is rejected, and null is returned,
            // so each date and time appears only once.
            if (addDateTime(d, t))
            {
                row = PrimeRowDefaults(wellNumber, completionId, d, t);

                // The row goes at the index where the date was found. When the date is not found,
                // the row is appended.
                index = DoesDateExist(d, t);
                if (index < 0)
                    productionTable.Rows.Add(row);
                else
                    productionTable.Rows.InsertAt(row, index);
            }
            return row;
        }

        /// <summary>
        /// Routine to add a new row to the current production table at the specific
        /// location that is being passed in. Coded this way since it is the format
        /// of the Dallas routines.
        /// </summary>
        /// <param name="rowIndex">base 0 index to place the new row.</param>
        /// <param name="wellNumber">Completion well identifier.</param>
        /// <param name="d">Date of the new data row.</param>
        /// <param name="t">Time of the new data row.</param>
        /// <returns></returns>
        public DataRow NewRow(Int32 rowIndex, String wellNumber, Int32 completionId, DateTime d, TimeSpan t, string colLabel, Double newValue)
        {
            Int32 index;
            Int32 statusIndex;
            DataRow row;
            row = null;

            if (addDateTime(d, t))
            {
                // The date and time have just been recorded by addDateTime, so the row is primed
                // and inserted here directly.
                row = PrimeRowDefaults(wellNumber, completionId, d, t);
                productionTable.Rows.InsertAt(row, rowIndex);

                FindColumnIndex(colLabel, out index, out statusIndex);

                row.SetField<Double>(index, newValue);
                row.SetField<Int32>(statusIndex, (int)RecordStatus.Insert);
            }
            return row;
        }

        /// <summary>
        /// Routine to add a new row to the current production table at the specific
        /// location that is being passed in. Coded this way since it is the format
        /// of the Dallas routines.
        /// </summary>
        /// <param name="rowIndex">base 0 index to place the new row.</param>
        /// <param name="wellNumber">Completion well identifier.</param>
        /// <param name="d">Date of the new data row.</param>
        /// <param name="t">Time of the new data row.</param>
        /// <returns></returns>
        public DataRow NewRow(Int32 rowIndex, String wellNumber, Int32 completionId, DateTime d, TimeSpan t)
        {
            DataRow row;
            row = null;

            if (addDateTime(d, t))
            {
                row = PrimeRowDefaults(wellNumber, completionId, d, t);
                // rowIndex is not checked against the date order, so the caller is responsible for
                // placing the row correctly.
                productionTable.Rows.InsertAt(row, rowIndex);
            }
            return row;
        }

        /// <summary>
        /// Routine to add a new row to the current production table at the correct date and
        /// time location for the new row.
        /// </summary>
        /// <param name="wellNumber">Name of the well that the value applies to.</param>
        /// <param name="d">Date of the new data row.</param>
        /// <param name="t">Time of the new data row.</param>
        /// <returns></returns>
        public DataRow NewRow(String wellNumber, Int32 completionId, DateTime d, TimeSpan t, string colLabel, Double newValue)
        {
            Int32 index;
            Int32 statusIndex;
            DataRow row;
            row = null;

            row = NewRow(wellNumber, completionId, d, t);

            if (row != null)
            {
                FindColumnIndex(colLabel, out index, out statusIndex);

                row.SetField<Double>(index, newValue);
                row.SetField<Int32>(statusIndex, (int)RecordStatus.Insert);

                AddRowUpdate(row);
            }
            return row;
        }

        public override void InsertProductValue(Int32 index, string colLabel, Double newValue)
        {
            Int32 valueIndex;
            Int32 statusIndex;
            DataRow dr = null;

            dr = productionTable.Rows[index];

            FindColumnIndex(colLabel, out valueIndex, out statusIndex);
            dr.SetField<Double>(valueIndex, newValue);
            dr.SetField<Int32>(statusIndex, (int)RecordStatus.Insert);
            AddRowUpdate(dr);
        }

        /// <summary>
        /// Check to see if the date exists in the history list. If it doesn't returns
        /// true as well as inseret the date at the correct location.
        /// </summary>
        /// <param name="d"></param>
        /// <returns>true if date doesn't exist, false if date does exist.</returns>
        private Boolean addDateTime(DateTime d, TimeSpan t)
        {
            ProductionDates pds = new ProductionDates();
            Boolean result = false;

            pds.testDate = d;
            pds.testTime = t;

            // historyDates is kept sorted. A missing date and time is inserted at the complement
            // of the search result, so order holds without a resort. A date and time that already
            // exist return false and nothing is added.
            Int32 index = historyDates.BinarySearch(pds);
            if (index < 0)
            {
                result = true;
                historyDates.Insert(~index, pds);
            }

            return result;
        }

        private DataRow PrimeRowDefaults(String wellNumber, Int32 completionId, DateTime d, TimeSpan t)
        {
            DataRow row = productionTable.NewRow();

            row.SetField<String>(0, wellNumber);
            // Row positions 0 to 3 match AddDefaultColumns. Setting OrigDate and OrigTime equal to
            // the new date and time means the row is not treated as moved.
            row.SetField<Int32>(1, completionId);
            row.SetField<DateTime>(2, d);
            row.SetField<TimeSpan>(3, t);
            row.SetField<DateTime>(origDateIndex, d);
            row.SetField<TimeSpan>(origTimeIndex, t);
            row.SetField<Int32>(recordStatusIndex, (int)RecordStatus.Insert);

            return row;
        }

        public Int32 DoesDateExist(DateTime d, TimeSpan t)
        {
            ProductionDates pd = new ProductionDates();
            DateTimeCompare ds = new DateTimeCompare();

            pd.testDate = d;
            pd.testTime = t;

            // The search uses DateTimeCompare rather than the default comparer used in
            // addDateTime. A negative result is the complement of the insert position.
            return historyDates.BinarySearch(pd, ds);
        }

        /// <summary>
        /// Returns the index to the production test data that contains a date that matches
        /// the time given. No special logic if two items are on the same day, other then
        /// take the first one.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public override bool FindNearestDate(DateTime d, out Int32 ndx)
        {
            Boolean result = false;
            ndx = 0;
            // When there is no exact match, ndx still receives the nearest row, but the method
            // returns false.
            Int32 index = DoesDateExist(d);
            if (index >= 0)
            {
                result = true;
                ndx = index;
            }
            else
            {
                index = ~index;
                ndx = findClosestDate(d, index);
            }
            return result;
        }

        /// <summary>
        /// Picks the row whose Date is nearer to d, given the insertion point ndx. For example,
        /// with rows dated Jan 1 and Jan 10, d = Jan 4 and ndx = 1, the gaps are 3 and 6 days, so
        /// row 0 is chosen. A tie goes to the earlier row.
        /// </summary>
        private Int32 findClosestDate(DateTime d, Int32 ndx)
        {
            Int32 result = 0;

            if (productionTable == null) return result;
            if (productionTable.Rows.Count <= 0) return result;
            // A point past the last row or at the first row has only one neighbour, so it is
            // returned unchanged. An empty or missing table gives 0.
            if (ndx >= productionTable.Rows.Count) return ndx;
            if (ndx <= 0) return ndx;

            TimeSpan diff1;
            TimeSpan diff2;
            Int32 dateIndex = productionTable.Columns.IndexOf("Date");

            diff1 = d - productionTable.Rows[ndx - 1].Field<DateTime>(dateIndex);
            diff2 = productionTable.Rows[ndx].Field<DateTime>(dateIndex) - d;

            if (diff1 <= diff2)
                result = ndx - 1;
            else
                result = ndx;
            return result;
        }

        internal void deleteDateTime(Int32 ndx)
        {
            // The row is only flagged with status 3 (deleted). It stays in the table until the
            // update is written.
            productionTable.Rows[ndx].SetField<Int32>(recordStatusIndex, (int)RecordStatus.Delete);
        }

        /// <summary>
        /// This function will check to see if the src row is different then the
        /// original date, time and or if the Status is equavalent to Added. If
        /// either check says true then the data will be moved to the destination
        /// row and the source row will have it's Status Clreaed. If no changes 
        /// to the src row are found the return value will be false.
        /// </summary>
        /// <param name="destRow">the new update row.</param>
        /// <param name="srcRow">the existing production test row.</param>
        /// <param name="colLabel">the ColumnLabel entry to match to the status value</param>
        /// <param name="status">the current enumerated value for row status.</param>
        /// <param name="statusIndex">the location in the table for status index.</param>
        /// <returns> true if row was created and needs preocessing.</returns>
        protected Boolean primeUpdateRow(DataRow destRow, DataRow srcRow, string colLabel, Int32 status, Int32 statusIndex)
        {
            // If we are processing a new or edit row the we will be moving the source row
            // to the destination row and clearing the source row status values.

            ProductionColumns pd;

            // Decides whether this status column needs an update row. A row whose date and time
            // still equal their originals and whose status is 0 is skipped. If the date or the
            // time was moved, a status of 0 is raised to 2 (edited), so every product of a moved
            // row is sent again.
            if ((srcRow.Field<DateTime>(2) == srcRow.Field<DateTime>(origDateIndex)))
            {
                // This reads the original time at origDateIndex + 1, so it relies on OrigTime
                // being the column right after OrigDate in productionTable.
                if (srcRow.Field<TimeSpan>(3) == srcRow.Field<TimeSpan>(origDateIndex + 1))
                {
                    if (status == (int)RecordStatus.Clean)    // No changes to this item.
                        return false;
                }
                else
                {   //time selection has changed, set status to edited.
                    if (status == (int)RecordStatus.Clean)
                    {
                        status = (int)RecordStatus.Change;
                    }
                }
            }
            else
            {   //date selection has changed, set status to edited.
                if (status == (int)RecordStatus.Clean)
                {
                    status = (int)RecordStatus.Change;
                }
            }

            // The status column label is mapped back to its display column, which gives the
            // product id and the value column to copy.
            pd = FindDisplayColumnByStatus(colLabel);

            // The target layout follows makeUpdateTable: 0 CompletionId, 1 CorpProductId, 2 Date,
            // 3 Time, 4 Value, 5 Note, 6 OrigDate, 7 OrigTime, 8 RowAction.
            destRow.SetField<Int32>(0, srcRow.Field<Int32>(1));
            destRow.SetField<Int32>(1, pd.ProductId);
            destRow.SetField<DateTime>(2, srcRow.Field<DateTime>(2)); //date
            destRow.SetField<TimeSpan>(3, srcRow.Field<TimeSpan>(3)); //time
            // Deletions and Note columns always send a value of 0. A null product value is also
            // sent as 0, because the Value column holds a Double.
            if (status == (int)RecordStatus.Delete)
            {   // Delete record, value set to 0
                destRow.SetField<Double>(4, 0);
            }
            else if (srcRow[pd.ColumnIndex] == System.DBNull.Value ||
                    pd.ColumnLabel == "Note")
                destRow.SetField<Double>(4, 0);    //value, if value is null, set to 0
            else
                destRow.SetField<Double>(4, srcRow.Field<Double>(pd.ColumnIndex)); //value

            // Only the Note column carries text. Every other product sends a null note, which the
            // Note column allows.
            if (pd.ColumnLabel == "Note")
                destRow.SetField<String>(5, srcRow.Field<String>(pd.ColumnIndex));
            else
                destRow.SetField<String>(5, null);

            // The original date and time are sent so the stored row can be found even after the
            // user moved its date or time.
            destRow.SetField<DateTime>(6, srcRow.Field<DateTime>(origDateIndex)); // orig date
            destRow.SetField<TimeSpan>(7, srcRow.Field<TimeSpan>(origTimeIndex)); // orig time
            destRow.SetField<Int32>(8, status);                               // Application Status

            // Clear the status. Back in the calling routine this row will
            // be updated with the newly entered data.
            srcRow.SetField<Int32>(statusIndex, (int)RecordStatus.Clean);

            return true;
        }

        #endregion

        #region Update table handling

        internal void setAll(IPhdAdo ado)
        {
            Stopwatch s = new Stopwatch();
            s.Start();
            if (productionTable == null) return;
            if (productionTable.Rows.Count <= 0) return;

            // The order matters: pending changes must be collected before WriteUpdateTable sends
            // and clears them. The displayed products are saved afterwards on the same ado.
            fillUpdateTable();
            WriteUpdateTable(ado);
            SaveDisplayList(ado);
            s.Stop();
        }

        private void fillUpdateTable()
        {
            DataRowCollection rows = productionTable.Rows;

            for (Int32 x = 0; x < rows.Count; x++)
                AddRowUpdate(rows[x]);
        }

        private void WriteUpdateTable(IPhdAdo ado)
        {
            if (updateTable.Rows.Count > 0)
            {
                ado.clearParameters();
                ado.AddTableParameterByType("inTable", "cases.CaseTestHistoryType", updateTable);
                ado.CmdText = "Cases.updateCaseTestHistory";
                ado.CmdType = CommandType.StoredProcedure;
                ado.ExecuteNonQuery();
                ado.CloseReader();
                // Only the rows are removed. The columns and the key stay for the next save.
                updateTable.Rows.Clear(); // This just removes the rows from the table. Perserving columns and keys
            }
        }

        private void SaveDisplayList(IPhdAdo ado)
        {
            StringBuilder productList = new StringBuilder();
            ado.clearParameters();
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);

            for (Int32 ndx = 0; ndx < DisplayList.Count; ndx++)
            {
                if (DisplayList[ndx].IsDisplayed == true)
                {
                    if (productList.Length > 0)
                        productList.Append(", ");
                    // The ids are joined with ", ". For example, products 3 and 7 give "3, 7".
                    productList.Append(DisplayList[ndx].ProductId.ToString());
                }
            }
            // With no product displayed, an empty list is sent rather than no parameter.
            if (productList.Length <= 0)
                ado.AddInputParameter("inProductIds", "");
            else
                ado.AddInputParameter("inProductIds", productList.ToString());

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "cases.updateTestHistorySelectedProducts";
            ado.ExecuteNonQuery();
        }

        private void buildDestinationTable()
        {
            WorkTableCl destTable = new WorkTableCl("testHistoryUpdate", "cases");

            destTable.AddRptColumn("CompletionId", "int", 0, false, false);
            destTable.AddRptColumn("CorpProductId", "int", 0, false, false);
            destTable.AddRptColumn("Date", "DateTime", 0, false, false);
            destTable.AddRptColumn("Time", "Time(3)", 0, false, false);
            destTable.AddRptColumn("value", "float", 0, false, true);
            destTable.AddRptColumn("note", "nvarchar", -1, false, true);
            destTable.AddRptColumn("OrigDate", "DateTime", 0, false, false);
            destTable.AddRptColumn("OrigTime", "Time", 3, false, false);
            destTable.AddRptColumn("RowAction", "int", 0, false, false);

            destTable.CreateTable();
        }

        protected override void AddRowUpdate(DataRow row)
        {
            DataRow updateRow;
            Int32 status, ndx;

            // DateRowMove: This is a special case since the Date and Time fields are in the header
            // on the test history details. If the date or time changes we need to flag all
            // related Product updates and then do a history processing. When we
            // get the product wells data in we pass not only the modified date and time but 
            // the original date and time. This is needed to find the original entry in the
            // SQL database.

            for (Int32 ndx1 = startProductStatus; ndx1 < origDateIndex; ndx1++)
            {
                updateRow = updateTable.NewRow();
                ndx = ndx1;
                status = row.Field<Int32>(ndx);
                if (primeUpdateRow(updateRow, row, productionTable.Columns[ndx].ColumnName, status, ndx) == true)
                {
                    // A duplicate key is never added. findUpdateRow copies the new value and note
                    // onto the existing row for the same completion, product, date and time.
                    if (findUpdateRow(updateRow) == null)
                        updateTable.Rows.Add(updateRow);
                }
            }
        }

        private DataRow findUpdateRow(DataRow srcRow)
        {
            DataRow[] dr;
            DataRow result = null;

            Int32 c;
            Int32 p;
            DateTime d;
            TimeSpan t;

            string str = "CompletionId = #completion# and CorpProductId = #product# and Date = #dateStr#";

            c = srcRow.Field<Int32>(0);
            p = srcRow.Field<Int32>(1);
            d = srcRow.Field<DateTime>(2);
            t = srcRow.Field<TimeSpan>(3);

            // The filter matches the date as a short date string only. The time is compared in the
            // loop below, so several readings on one day stay separate.
            str = str.Replace("#completion#", c.ToString()).
                        Replace("#product#", p.ToString()).
                        Replace("#dateStr#", "'" + d.ToShortDateString() + "'");
            dr = updateTable.Select(str);
            if (dr.Length == 0)
                result = null;
            else if (dr.Length != 0)
            {
                //Check time
                for (int x = 0; x < dr.Length; x++ )
                {
                    // The loop does not stop at a match, so if more than one row matches, the last
                    // one is the one returned.
                    if (dr[x].Field<TimeSpan>(3) == t)
                    {   //update new value to existing record.
                        dr[x].SetField<Double>(4, srcRow.Field<Double>(4));
                        dr[x].SetField<String>(5, srcRow.Field<String>(5));
                        result = dr[x];
                    }
                }

            }
            return result;
        }

        #endregion

        #region Test History properties

        internal Int32 HistoryTotalRows
        {
            get { return historyDates.Count; }
        }

        internal DateTime HistoryStartDate
        {
            get
            {
                // When no dates are loaded, the fixed date 31 Dec 1799 is returned instead of
                // throwing an exception.
                if (historyDates != null && historyDates.Count > 0)
                    return historyDates[0].testDate;
                else
                    return new DateTime(1799, 12, 31);
            }
        }

        internal DateTime HistoryEndDate
        {
            get
            {
                if (historyDates != null && historyDates.Count > 0)
                    return historyDates[historyDates.Count - 1].testDate;
                else
                    return new DateTime(1799, 12, 31);
            }
        }

        internal Int32 CaseCaseId
        {
            get { return caseCaseId; }
            set
            {
                // Clear runs before the new id is stored, and only when the id actually changes.
                if (value != caseCaseId)
                {
                    Clear();
                    caseCaseId = value;
                }
            }
        }

        #endregion


        /// <summary>
        /// Only the dates are compared, so two readings on the same day at different times compare
        /// as equal.
        /// </summary>
        public int Compare(ProductionDates x1, ProductionDates x2)
        {
            return DateTime.Compare(x1.testDate, x2.testDate);
        }
    }
}
