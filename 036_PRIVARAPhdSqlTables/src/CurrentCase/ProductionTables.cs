/*
 * Holds production values in a DataTable keyed by date, with one nullable value column per
 * product, a matching per-product status column, a row-level RecordStatus column and original
 * date/time columns. Edits are recorded as status codes, and AddRowUpdate later turns each marked
 * cell into a row of a separate update table for a stored procedure. makeDataTable must run first:
 * it builds the schema, fills DisplayList from a stored procedure or a derived hook, and sorts
 * DisplayList so every lookup can binary-search it by label. getProduction then loads pages of
 * rows and the date list that NewRow and the date searches keep sorted beside the table.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using EcoIface;
using PRIVARA.Common.Interfaces;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

#endregion

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class ProductionTables
    {
        #region Members
        /// <summary>
        /// Single data access object created in the constructor; every read in this class goes
        /// through it, and it is also handed to LoadTable as an argument.
        /// </summary>
        protected IPhdAdo ado;
        /// <summary>
        /// Dates read by LoadDates; DoesDateExist and addDate binary-search it, so it has to stay
        /// ascending, which addDate keeps by inserting at the complemented search result.
        /// </summary>
        protected List<ProductionDates> historyDates;
        /// <summary>
        /// Paging offset sent as the startRow parameter; makeDataTable resets it to 0 and
        /// getProduction advances it after each page.
        /// </summary>
        protected int startRow;
        /// <summary>
        /// Column order after makeDataTable is Date, the DisplayList data columns, one status
        /// column per non-RecordStatus descriptor, OrigDate, then OrigTime for non-daily tables;
        /// ResortTable replaces this reference with a new table.
        /// </summary>
        internal DataTable productionTable;
        /// <summary>
        /// Batch of pending changes filled by AddRowUpdate; its columns are written by position in
        /// primeUpdateRow, so their order in makeUpdateTable is fixed.
        /// </summary>
        protected DataTable updateTable;



        /// <summary>
        /// Column descriptors; makeDataTable sorts the list, and every
        /// FindColumnIndex/FindDisplayColumn call binary-searches it, so entries added later
        /// without re-sorting can be missed.
        /// </summary>
        public List<ProductionColumns> DisplayList;   
        /// <summary>
        /// Index of the RecordStatus column, used as the status column for Date/Time edits and for
        /// new rows.
        /// </summary>
        protected int recordStatusIndex;
        /// <summary>
        /// Index of the first per-product status column, set in AddProductColumns.
        /// </summary>
        protected int startProductStatus;
        protected int numberOfProducts;
        protected int numberMarkedDeletion;
        /// <summary>
        /// Rows requested per page when a caller passes numberOfRows of 0 or less.
        /// </summary>
        public int PageSize = 100;
        /// <summary>
        /// Refreshed in PrimeRowDefaults and read by primeUpdateRow to fill the OrigDay column.
        /// </summary>
        protected int origDateIndex;
        protected int origTimeIndex;
        /// <summary>
        /// Sent as inPhaseId by AddParameters.
        /// </summary>
        protected int phaseId;
        protected int conventionId;
        protected bool hasBeenLoaded;
        #endregion
        #region init
        public ProductionTables()
        {
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "ProductionTables");
            hasBeenLoaded = false;
        }
        #endregion

        #region  data aquisition
        /// <summary>
        /// Fills productionTable with one page from spName, then reloads historyDates from
        /// dateSpName. caseId is used only for the date query; the page query takes its case id
        /// from the current user instead. startRow moves by the requested count, not by rows
        /// returned: with PageSize 100 and numberOfRows 0, successive calls send offsets 0, 100,
        /// 200; passing 25 moves it by 25.
        /// </summary>
        internal virtual void getProduction(int caseId, string spName, string dateSpName, int numberOfRows = 0)
        {
            List<dataTableParams> parms = AddParameters( numberOfRows);

            ado.LoadTable(productionTable, spName, ado, parms, CommandType.StoredProcedure);
            parms.Clear();
            if ( numberOfRows <= 0)
            {
                startRow += PageSize;
            }
            else
            {
                startRow += numberOfRows;
            }
            // Now read dates
            LoadDates(dateSpName, caseId);
            hasBeenLoaded = true;
        }

        /// <summary>
        /// Builds five parameters: scenario and case come from the current user singleton, phase
        /// from phaseId, and startRow is the current offset. pageSize is numberOfRows when
        /// positive, otherwise PageSize.
        /// </summary>
        protected virtual List<dataTableParams> AddParameters( int numberOfRows)
        {
            List<dataTableParams> parms = new List<dataTableParams>();
            dataTableParams d = new dataTableParams();

            d.ParamName = "inScenId";
            d.ParamValue = CurrentUserClass.Instance.ScenarioId;
            parms.Add(d);

            d = new dataTableParams();
            d.ParamName = "inCaseId";
            d.ParamValue = CurrentUserClass.Instance.CurrentCaseId;
            parms.Add(d);

            d = new dataTableParams();
            d.ParamName = "inPhaseId";
            d.ParamValue = phaseId;
            parms.Add(d);

            d = new dataTableParams();
            d.ParamName = "startRow";
            d.ParamValue = startRow;
            parms.Add(d);

            d = new dataTableParams();
            d.ParamName = "pageSize";
            if ( numberOfRows <= 0)
            {
                d.ParamValue = PageSize;
            }
            else
            {
                d.ParamValue = numberOfRows;
            }
            parms.Add(d);
            return parms;
        }


        #endregion

        #region manipulating data
        /// <summary>
        /// Writes the value and unconditionally marks that product's status Insert, whatever the
        /// cell held before.
        /// </summary>
        public virtual void InsertProductValue(int index, string colLabel, double newValue)
        {
            DataRow r = productionTable.Rows[index];

            int colIndex, statusIndex;
            FindColumnIndex(colLabel, out colIndex, out statusIndex);

            r.SetField<double>(colIndex, newValue);
            r.SetField<int>(statusIndex, (int)RecordStatus.Insert);
        }
        /// <summary>
        /// Only marks the product's status Delete and leaves the value in place, so primeUpdateRow
        /// can still send the amount. An unknown label yields status index -1, so nothing is
        /// marked.
        /// </summary>
        public virtual void deleteProduct(int rowIndex, string colLabel)
        {
            DataRow r = productionTable.Rows[rowIndex];
            int colIndex, statusIndex;
            FindColumnIndex(colLabel, out colIndex, out statusIndex);
            if ( statusIndex > 0)
            {
                r.SetField<int>(statusIndex, (int)RecordStatus.Delete);
            }
        }
        /// <summary>
        /// Marks rows rowIndex up to rowIndex + numberRows - 1; for example rowIndex 5 and
        /// numberRows 3 mark rows 5, 6 and 7. Every index in that range must exist in the table.
        /// </summary>
        public virtual void deleteProduct(int rowIndex, string colLabel, int numberRows)
        {
            int colIndex, statusIndex;
            int sIndex = rowIndex + numberRows;
            FindColumnIndex(colLabel, out colIndex, out statusIndex);
            if ( statusIndex > 0)
            {
                for ( int i = rowIndex; i < sIndex; i++)
                {
                    productionTable.Rows[i].SetField<int>(statusIndex, (int)RecordStatus.Delete);
                }
            }
        }
        /// <summary>
        /// Forwards with isForecastCell false, so an existing value is treated as a change.
        /// </summary>
        public virtual DataRow SetProductValue(IMonthProduction prod)
        {
            return SetProductValue(prod.RowIndex, prod.ColumnName, prod.ProductionAmount, false);
        }

        /// <summary>
        /// Chooses the status from the cell's previous state: an empty (DBNull) cell becomes
        /// Insert; a filled forecast cell also becomes Insert; any other filled cell becomes Change
        /// unless it is already Insert.
        /// </summary>
        public virtual DataRow SetProductValue(int index, string colLabel, double newValue, bool isForecastCell=false)
        {
            
            DataRow r=null;
            int colIndex, statusIndex;

            r = productionTable.Rows[index];

            FindColumnIndex(colLabel, out colIndex, out statusIndex);
            if (r[colIndex] == System.DBNull.Value)
            {                
                r.SetField<double>(colIndex, newValue);
                r.SetField<int>(statusIndex, (int)RecordStatus.Insert);
            }
            else
            {
                r.SetField<double>(colIndex, newValue);
                if ( isForecastCell )
                {
                    r.SetField<int>(statusIndex, (int)RecordStatus.Insert);
                }
                else
                {
                    // Keeping an existing Insert means a value not yet written stays an insert
                    // even after further edits.
                    if (r.Field<int>(statusIndex)!=(int)RecordStatus.Insert)
                        r.SetField<int>(statusIndex, (int)RecordStatus.Change);
                }
            }

            return r;
        }

        /// <summary>
        /// colLabel is not used; this always writes the Date column and tracks the change in the
        /// row-level RecordStatus, with the same Insert/Change rule as the numeric overload.
        /// </summary>
        public virtual DataRow SetProductValue(int index, string colLabel, DateTime newValue)
        {
            DataRow r = null;
            int colIndex;

            r = productionTable.Rows[index];

            colIndex = productionTable.Columns.IndexOf("Date");
            if (r[colIndex] == System.DBNull.Value)
            {
                r.SetField<DateTime>(colIndex, newValue);
                r.SetField<int>(recordStatusIndex, (int)RecordStatus.Insert);
            }
            else
            {
                r.SetField<DateTime>(colIndex, newValue);
                if (r.Field<int>(recordStatusIndex)!=(int)RecordStatus.Insert)
                    r.SetField<int>(recordStatusIndex, (int)RecordStatus.Change);
            }

            return r;
        }

        /// <summary>
        /// Creates the DateTime Date column as the table's first column and its primary key, so two
        /// rows with the same date cannot coexist. Its descriptor goes to the front of DisplayList
        /// as read-only with no status column (StatusIndex -1).
        /// </summary>
        protected virtual void AddDefaultColumns()
        {
            ProductionColumns pc;
            DataColumn[] pkColumn = {new DataColumn("Date", System.Type.GetType("System.DateTime"))};
            productionTable.Columns.Add(pkColumn[0]);

            pc = new ProductionColumns();
            pc.ColumnIndex = 0;
            pc.StatusIndex = -1;
            pc.EditStatus = GridEditStatusEnum.ReadOnly;
            pc.ColumnLabel = "Date";
            pc.DisplayLabel = "Date";
            pc.IsProduct = false;
            DisplayList.Insert(0, pc);

            productionTable.PrimaryKey = pkColumn;
        }

        /// <summary>
        /// Same Date column and key for another table, but the descriptor is appended to
        /// DisplayList rather than inserted at the front.
        /// </summary>
        protected virtual void AddDefaultColumns(DataTable dt)
        {
            ProductionColumns pc;
            DataColumn[] pkColumn = { new DataColumn("Date", System.Type.GetType("System.DateTime")) };
            dt.Columns.Add(pkColumn[0]);

            pc = new ProductionColumns();
            pc.ColumnIndex = 0;
            pc.StatusIndex = -1;
            pc.EditStatus = GridEditStatusEnum.ReadOnly;
            pc.ColumnLabel = "Date";
            pc.DisplayLabel = "Date";
            pc.IsProduct = false;
            DisplayList.Add(pc);

            dt.PrimaryKey = pkColumn;
        }
        /// <summary>
        /// Column positions 0 to 6 here are the positions primeUpdateRow writes to, so reordering
        /// or inserting columns changes what each update row carries.
        /// </summary>
        protected virtual void makeUpdateTable()
        {
            updateTable = new DataTable("mp");
            DataColumn d = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            updateTable.Columns.Add(d);
            d = new DataColumn("ProductId", System.Type.GetType("System.Int32"));
            updateTable.Columns.Add(d);
            d = new DataColumn("CorpScenario", System.Type.GetType("System.Int32"));
            updateTable.Columns.Add(d);
            d = new DataColumn("ProductionDay", System.Type.GetType("System.DateTime"));
            updateTable.Columns.Add(d);
            d = new DataColumn("ProductionAmount", System.Type.GetType("System.Double"));
            updateTable.Columns.Add(d);
            d = new DataColumn("OrigDay", System.Type.GetType("System.DateTime"));
            updateTable.Columns.Add(d);
            d = new DataColumn("RowAction", System.Type.GetType("System.Int32"));
            updateTable.Columns.Add(d);
        }
        /// <summary>
        /// Reads one descriptor per result row: field 0 is the label, fields 1 to 6 map to
        /// ProductId, DecimalPlaces, nUnitId, nUnitLabel, dUnitId and dUnitLabel. ColumnIndex is
        /// the list count, which equals the future table column position because Date sits at 0 and
        /// AddProductColumns adds columns in list order.
        /// </summary>
        protected virtual void readProductColumns(string spName, int caseId, int phaseId)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.AddInputParameter<int>("inphaseId", phaseId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = spName;
            ado.openConnection();
            ado.ExecuteReader();

            ProductionColumns pc;
            while (ado.Read())
            {
                pc = new ProductionColumns();
                pc.ColumnLabel = ado.GetString(0).Trim();
                // For example a label "Oil#Gas_Rate" is displayed as "Oil/Gas Rate".
                pc.DisplayLabel = pc.ColumnLabel.Trim().Replace('#', '/').Replace('_', ' ');
                pc.IsProduct = true;

                pc.ColumnIndex = DisplayList.Count;
                pc.StatusIndex = -1;
                pc.ProductId = ado.GetInt32(1);
                pc.DecimalPlaces = ado.GetInt32(2);
                pc.nUnitId = ado.GetInt32(3);
                pc.nUnitLabel = ado.GetString(4).Trim();
                pc.dUnitId = ado.GetInt32(5);
                pc.dUnitLabel = ado.GetString(6).Trim();
                DisplayList.Add(pc);
            }
            ado.closeConnection();
            // A RecordStatus descriptor is appended after the products so AddProductColumns
            // creates the Int32 RecordStatus column after them.
            pc = new ProductionColumns();
            pc.ColumnLabel = "RecordStatus";
            pc.DisplayLabel = "RecordStatus";
            pc.IsProduct = false;
            pc.ColumnIndex = DisplayList.Count - 1;
            pc.StatusIndex = -1;
            pc.ProductId = -1;
            pc.DecimalPlaces = 0;
            pc.nUnitId = -1;
            pc.nUnitLabel = "";
            pc.dUnitId = -1;
            pc.dUnitLabel = "";
            DisplayList.Add(pc);
        }

        /// <summary>
        /// Merges dt into the current table (with a primary key, rows whose Date matches an
        /// existing row update it) and then swaps in a new table sorted by ascending Date. Code
        /// holding the old table reference will not see the sorted copy.
        /// </summary>
        protected virtual void ResortTable(DataTable dt)
        {
            DataView dv = new DataView();
            productionTable.Merge(dt);
            dv.Table = productionTable;
            dv.Sort = "Date asc";
            productionTable = dv.ToTable();
        }

        /// <summary>
        /// Variant that passes the current user id instead of a phase and reads field 7: any value
        /// above 0 sets IsDisplayed. The label from field 0 is used untrimmed here.
        /// </summary>
        protected virtual void readProductColumns(string spName, int caseId)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = spName;
            ado.openConnection();
            ado.ExecuteReader();

            ProductionColumns pc;
            while (ado.Read())
            {
                pc = new ProductionColumns();
                pc.ColumnLabel = ado.GetString(0);
                pc.DisplayLabel = pc.ColumnLabel.Replace('#', '/').Replace('_', ' ');
                pc.IsProduct = true;
                if ( ado.GetInt32(7) > 0)
                {
                    pc.IsDisplayed = true;
                }
                else
                {
                    pc.IsDisplayed = false;
                }

                pc.ColumnIndex = DisplayList.Count;
                pc.StatusIndex = -1;
                pc.ProductId = ado.GetInt32(1);
                pc.DecimalPlaces = ado.GetInt32(2);
                pc.nUnitId = ado.GetInt32(3);
                pc.nUnitLabel = ado.GetString(4).Trim();
                pc.dUnitId = ado.GetInt32(5);
                pc.dUnitLabel = ado.GetString(6).Trim();
                DisplayList.Add(pc);
            }
            ado.closeConnection();

            // The Note descriptor becomes a String column in AddProductColumns, and since only
            // RecordStatus is skipped there, it also gets a NoteStatus column.
            pc = new ProductionColumns();
            pc.ColumnLabel = "Note";
            pc.DisplayLabel = "Notes";
            pc.EditStatus = GridEditStatusEnum.ReadOnly;
            pc.IsProduct = false;
            pc.ColumnIndex = DisplayList.Count;
            pc.StatusIndex = -1;
            pc.ProductId = -1;
            pc.DecimalPlaces = 0;
            pc.nUnitId = -1;
            pc.nUnitLabel = "";
            pc.dUnitId = -1;
            pc.dUnitLabel = "";
            DisplayList.Add(pc);


            pc = new ProductionColumns();
            pc.ColumnLabel = "RecordStatus";
            pc.DisplayLabel = "RecordStatus";
            pc.IsProduct = false;
            pc.ColumnIndex = DisplayList.Count;
            pc.StatusIndex = -1;
            pc.ProductId = -1;
            pc.DecimalPlaces = 0;
            pc.nUnitId = -1;
            pc.nUnitLabel = "";
            pc.dUnitId = -1;
            pc.dUnitLabel = "";
            DisplayList.Add(pc);
        }

        /// <summary>
        /// Reuses the list, emptying it before the query; each row contributes its field 0 as
        /// testDate, with testTime left at zero.
        /// </summary>
        protected virtual void LoadDates(string spName, int caseId)
        {

            if (historyDates == null)
            {
                historyDates = new List<ProductionDates>();
            }
            if (historyDates.Count > 0)
            {
                historyDates.Clear();
            }


            ado.openConnection();
            ado.clearParameters();
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = spName;
            ado.ExecuteReader();
            ProductionDates pdt;
            while (ado.Read())
            {
                pdt = new ProductionDates();
                pdt.testDate = ado.GetDateTime(0);
                historyDates.Add(pdt);
            }
            ado.closeConnection();
        }
        #endregion

        #region find stuff

        /// <summary>
        /// Orders by testDate alone, ignoring testTime.
        /// </summary>
        public int Compare(ProductionDates ls, ProductionDates rs)
        {
            return ls.testDate.CompareTo(rs.testDate);
        }
        // This routine is specifically for finding the User-entered date to aid in displaying
        // that date..if everything goes well that date will already exist in the table..the only
        // other case would be if the user selects a day outside of the range in the daily table..then
        // the user will enter a date that isn't found
        public int DoesDateExist(DateTime d)
        {
            // DateCompare compares only testDate, but testDate is a full DateTime, so d must match
            // a stored value to the time of day. The result is the match index or the bitwise
            // complement of the insertion point: with dates 1 Jan, 1 Feb and 1 Mar, searching 15
            // Feb returns ~2, which is -3.
            ProductionDates testDate = new ProductionDates();
            DateCompare itc = new DateCompare();
            testDate.testDate = d;
            testDate.testTime = new TimeSpan(0);

            return historyDates.BinarySearch(testDate, itc);
        }
        /// <summary>
        /// Returns true only on an exact match. Otherwise ndx comes from findClosestDate using an
        /// index found in historyDates but applied to productionTable rows, so the two must list
        /// the same dates in the same order.
        /// </summary>
        virtual public bool FindNearestDate(DateTime d, out int ndx)
        {
            bool retVal = false;
            ndx = 0;
            int fndx = DoesDateExist(d);
            if (fndx >= 0)
            {
                retVal = true;
                ndx = fndx;
            }
            else
            {
                // For example -3 becomes 2, the position of the first later date.
                fndx = ~fndx;   // Complement back to the location of the closest row
                // Interpolated table...get the closest date
                ndx = findClosestDate(d, fndx);
            }

            return retVal;
        }

        /// <summary>
        /// Find the date that is closest to the date the user selects to.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="ndx"></param>
        /// <returns></returns>
        private int findClosestDate(DateTime d, int ndx)
        {
            int retVal = 0;
            if (productionTable == null)
            {
                return retVal;
            }
            if (productionTable.Rows.Count <= 0)
            {
                return retVal;
            }
            // An insertion point past the last row comes back unchanged, which is one past the end
            // of the table.
            if (ndx >= productionTable.Rows.Count)
            {
                return ndx;
            }
            // At 0 there is no earlier row to compare with, so the first row is used.
            if (ndx <= 0)
            {
                return ndx;
            }
            TimeSpan left;
            TimeSpan right;

            int index = productionTable.Columns.IndexOf("Date");
            left = d - productionTable.Rows[ndx - 1].Field<DateTime>(index);

            right = productionTable.Rows[ndx].Field<DateTime>(index) - d;
            // The nearer neighbour wins and a tie goes to the earlier row: with rows 1 Feb and 1
            // Mar in a 28-day February, 15 Feb is 14 days from each, so ndx - 1 is returned.
            if (left <= right)
            {
                retVal = ndx - 1;
            }
            else
            {
                retVal = ndx;
            }
            return retVal;

        }
        /// <summary>
        /// Looks up the descriptor by label through binary search on the sorted DisplayList. Date
        /// and Time report the row-level RecordStatus column as their status; other labels report
        /// their own status column. An unknown label sets both outputs to -1.
        /// </summary>
        virtual public bool FindColumnIndex(string columnLabel, out int colIndex, out int statusIndex)
        {
            bool retVal = false;
            int found;
            ProductionColumns pc = new ProductionColumns();
            pc.ColumnLabel = columnLabel;
            found = DisplayList.BinarySearch(pc);
            if (found >= 0)
            {
                if (columnLabel == "Date" || columnLabel == "Time")
                {
                    statusIndex = recordStatusIndex;
                }
                else
                {
                    statusIndex = DisplayList[found].StatusIndex;
                }
                colIndex = DisplayList[found].ColumnIndex;
                return retVal;
            }
            statusIndex = -1;
            colIndex = -1;
            return retVal;
        }

        /// <summary>
        /// Maps a status column name back to its product's status index by cutting the name at the
        /// first "Status": "OilStatus" searches for "Oil". A name without "Status" gives IndexOf
        /// -1, and Substring then throws ArgumentOutOfRangeException. Returns -1 when no descriptor
        /// matches.
        /// </summary>
        internal int FindColumnIndexByStatus(string columnLabel)
        {
            int found;
            int retVal = -1;
            ProductionColumns pc = new ProductionColumns();

            int index = columnLabel.IndexOf("Status");
            pc.ColumnLabel = columnLabel.Substring(0, index);
            found = DisplayList.BinarySearch(pc);
            if (found >= 0)
            {
                retVal = DisplayList[found].StatusIndex;
            }
            return retVal;
        }

        /// <summary>
        /// Same label cut as FindColumnIndexByStatus but returns the descriptor, or null on a miss;
        /// primeUpdateRow relies on it to get the product id and value column for a status column.
        /// </summary>
        internal ProductionColumns FindDisplayColumnByStatus(string columnLabel)
        {
            int found;
            ProductionColumns retVal = null;
            ProductionColumns pc = new ProductionColumns();

            int index = columnLabel.IndexOf("Status");
            pc.ColumnLabel = columnLabel.Substring(0, index);
            found = DisplayList.BinarySearch(pc);
            if (found >= 0)
            {
                retVal = DisplayList[found];
            }
            return retVal;
        }
        /// <summary>
        /// Returns the descriptor for an exact label, or null.
        /// </summary>
        internal ProductionColumns FindDisplayColumn(string columnLabel)
        {
            int found;
            ProductionColumns retVal = null;
            ProductionColumns pc = new ProductionColumns();
            pc.ColumnLabel = columnLabel;
            found = DisplayList.BinarySearch(pc);
            if (found >= 0)
            {
                retVal = DisplayList[found];
            }
            return retVal;
        }
        /// <summary>
        /// ndx is the raw BinarySearch result, so on a miss it is the negative complement of the
        /// insertion point rather than -1.
        /// </summary>
        internal ProductionColumns FindDisplayColumn(string columnLabel, out int ndx)
        {
            ProductionColumns retVal = null;
            ProductionColumns pc = new ProductionColumns();
            pc.ColumnLabel = columnLabel;
            ndx = DisplayList.BinarySearch(pc);
            if (ndx >= 0)
            {
                retVal = DisplayList[ndx];
            }
            return retVal;
        }
        #endregion


        #region internal functions
        /// <summary>
        /// For descriptors from startIndex onward, adds a String column for "note" (default ""), an
        /// Int32 column for "recordstatus" (default 0) and a nullable Double column for anything
        /// else. It then adds an Int32 status column, default 0, for each descriptor other than
        /// RecordStatus and stores its position in StatusIndex. With products Oil and Gas the
        /// result is Date, Oil, Gas, RecordStatus, OilStatus, GasStatus, OrigDate, OrigTime, and
        /// startProductStatus is 4.
        /// </summary>
        protected virtual void AddProductColumns(int startIndex)
        {
            DataColumn d;
            for (int i = startIndex; i < DisplayList.Count; i++)
            {
                if (DisplayList[i].ColumnLabel.ToLower( ) == "note")
                {
                    d = new DataColumn(DisplayList[i].ColumnLabel, System.Type.GetType("System.String"));
                    d.DefaultValue = "";
                    d.AllowDBNull = true;
                }
                else if (DisplayList[i].ColumnLabel.ToLower() == "recordstatus")
                {
                    d = new DataColumn(DisplayList[i].ColumnLabel, System.Type.GetType("System.Int32"));
                    d.DefaultValue = 0;
                }
                else
                {
                    d = new DataColumn(DisplayList[i].ColumnLabel, System.Type.GetType("System.Double"));
                    d.AllowDBNull = true;
                }
                productionTable.Columns.Add(d);
            }
            // Status columns start right after RecordStatus. AddRowUpdate scans from this index up
            // to OrigDate, so OrigDate and OrigTime are not treated as status columns.
            startProductStatus = productionTable.Columns.IndexOf("RecordStatus") + 1;
            for (int i = startIndex; i < DisplayList.Count; i++)
            {
                if (DisplayList[i].ColumnLabel.ToLower() != "recordstatus")
                {
                    d = new DataColumn(DisplayList[i].ColumnLabel.Trim() + "Status", System.Type.GetType("System.Int32"));
                    d.DefaultValue = 0;
                    productionTable.Columns.Add(d);
                    DisplayList[i].StatusIndex = productionTable.Columns.Count - 1;
                }
            }
            d = new DataColumn("OrigDate", System.Type.GetType("System.DateTime"));
            productionTable.Columns.Add(d);
            // Tables whose name contains "Daily" get no OrigTime column.
            if ( ! productionTable.TableName.Contains("Daily"))
            {
                d = new DataColumn("OrigTime", System.Type.GetType("System.TimeSpan"));
                productionTable.Columns.Add(d);
            }
        }

        /// <summary>
        /// Fills destRow by position: 0 case, 1 product id, 2 scenario, 3 the row's Date, 4 amount,
        /// 5 original day, 6 action. It returns false, leaving the row unused, when the status is
        /// Clean, the status column maps to no descriptor, or the cell is null, so marking an empty
        /// cell for deletion sends nothing.
        /// </summary>
        protected virtual bool primeUpdateRow(DataRow destRow, DataRow srcRow, string colLabel, int caseId, RecordStatus status)
        {
            // RecordStatus.Clean means nothing changed, so no row is primed.
            if (status == RecordStatus.Clean)
            {
                return false;
            }
            ProductionColumns pc;
            DateTime dt, origDt;
            if (srcRow.Table.TableName == "Monthly History")
            {
                // Monthly history rows send the original date moved to the 15th of its month, for
                // example 3 Apr becomes 15 Apr.
                origDt = srcRow.Field<DateTime>(origDateIndex);
                dt = new DateTime(origDt.Year, origDt.Month, 15);
            }
            else
            {
                dt = srcRow.Field<DateTime>(origDateIndex);
            }
            pc = FindDisplayColumnByStatus(colLabel);
            if (pc == null)
            {
                return false;
            }
            destRow.SetField<int>(0, caseId);
            destRow.SetField<int>(1, pc.ProductId);
            int cn = 0;
            // The scenario column gets the current scenario id only when the first group's SumPlot
            // is Corporate, Unit, Field or Comb; otherwise, or with no groups, it stays 0.
            if (CurrentCaseClass.CurrentCaseClassInstance.GroupPropertiesList.Count > 0)
            {
                if (CurrentCaseClass.CurrentCaseClassInstance.GroupPropertiesList[0].SumPlot == GroupTypesEnum.Corporate ||
                    CurrentCaseClass.CurrentCaseClassInstance.GroupPropertiesList[0].SumPlot == GroupTypesEnum.Unit||
                    CurrentCaseClass.CurrentCaseClassInstance.GroupPropertiesList[0].SumPlot == GroupTypesEnum.Field ||
                    CurrentCaseClass.CurrentCaseClassInstance.GroupPropertiesList[0].SumPlot == GroupTypesEnum.Comb)
                    cn = CurrentUser.ScenarioId;
            }
            destRow.SetField<int>(2, cn);
            destRow.SetField<DateTime>(3, srcRow.Field<DateTime>(0));
            double? pa = srcRow.Field<double?>(pc.ColumnIndex);
            if (!pa.HasValue)
            {
                return false;
            }
            double v = 0.0;
            // A negative amount is sent as 0 and the grid cell is also reset to 0.
            if ( pa < v)
            {
                destRow.SetField<double>(4, 0.0);
                srcRow.SetField<double>(pc.ColumnIndex, 0.0);
            }
           else
            {
                destRow.SetField<double>(4, srcRow.Field<double>(pc.ColumnIndex));
            }
            destRow.SetField<DateTime>(5, dt);
            destRow.SetField<int>(6, (int)status);
            return true;
        }
        /// <summary>
        /// Sends dt as the "inTable" parameter typed by tableTypeName and runs spName as a
        /// non-query. It uses the ado argument, not the field.
        /// </summary>
        protected virtual void WriteUpdateTable(IPhdAdo ado, string spName, string tableTypeName, DataTable dt)
        {
            ado.clearParameters();
            ado.AddTableParameterByType("inTable", tableTypeName, dt);
            ado.CmdText = spName;
            ado.CmdType = CommandType.StoredProcedure;
            ado.ExecuteNonQuery();
            ado.CloseReader();
        }
        /// <summary>
        /// Walks every column from startProductStatus up to, but not including, OrigDate, so
        /// OrigDate and OrigTime are never read as statuses. Each Insert, Change or Delete cell
        /// adds one primed row to updateTable; Clean and any other value add nothing. Calling it
        /// twice for the same row adds duplicate update rows.
        /// </summary>
        protected virtual void AddRowUpdate(DataRow row)
        {
            int statusIndex = row.Field<int>(recordStatusIndex);
            DataRow rNew;
            for (int i = startProductStatus; i < productionTable.Columns.IndexOf("OrigDate"); i++)
            {
                switch (row.Field<int>(i))
                {
                    case (int)RecordStatus.Insert: // Insert
                        rNew = updateTable.NewRow();
                        if (primeUpdateRow(rNew, row, productionTable.Columns[i].ColumnName, CurrentUserClass.Instance.CurrentCaseId, RecordStatus.Insert))
                            updateTable.Rows.Add(rNew);
                        break;
                    case (int)RecordStatus.Change: // Update
                        rNew = updateTable.NewRow();
                        if (primeUpdateRow(rNew, row, productionTable.Columns[i].ColumnName, CurrentUserClass.Instance.CurrentCaseId, RecordStatus.Change))
                            updateTable.Rows.Add(rNew);
                        break;
                    case (int)RecordStatus.Delete: // Delete
                        rNew = updateTable.NewRow();
                        if (primeUpdateRow(rNew, row, productionTable.Columns[i].ColumnName, CurrentUserClass.Instance.CurrentCaseId, RecordStatus.Delete))
                            updateTable.Rows.Add(rNew);
                        break;
                }
            }
        }
        protected virtual void makeDataTable(string tableName, string colSpName, int caseId, int phaseId)
        {

            // An existing table is reused; its primary key is dropped first because a column
            // belonging to a key constraint cannot be removed by Columns.Clear.
            if (productionTable == null)
            {
                productionTable = new DataTable(tableName);
            }
            else
            {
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
            startRow = 0;
            AddDefaultColumns();

            int startIndex = DisplayList.Count; // Be just past the Date column at the first
            // Without a column procedure name the product descriptors come from the
            // readMonthlyPhase hook instead of a stored procedure.
            if (colSpName == "")
            {
                readMonthlyPhase();
            }
            else
            {
                readProductColumns(colSpName, caseId, phaseId);
            }

            // Columns must be added before sorting, because AddProductColumns walks DisplayList in
            // table-column order from startIndex; after the sort that order no longer holds.
            AddProductColumns(startIndex);
            DisplayList.Sort();
            recordStatusIndex = productionTable.Columns.IndexOf("RecordStatus");
            makeUpdateTable();
        }

        /// <summary>
        /// The base version adds no descriptors, so the table gets only Date, OrigDate and, unless
        /// its name contains "Daily", OrigTime, and recordStatusIndex ends up -1.
        /// </summary>
        protected virtual void readMonthlyPhase()
        {
            // Default to nothing
        }
        #endregion

        #region add rows and columns

        // This should be called as you scroll through the table
        // Show a few days past the last displayed day.
        // If a user scrolls backwards..if the days just below the end
        // weren't pre-loaded they would be new days and need to be
        // added to the datatable.
        public virtual DataRow NewRow(DateTime d)
        {

            // Returns null when d is already in historyDates, so no duplicate row is created.
            DataRow r = null;
            if (addDate(d))
            {
                r = PrimeRowDefaults(d);
                // addDate has just inserted d, so this search normally finds it and the row is
                // placed at the same index it has in historyDates; appending is the fallback when
                // the search misses.
                int fndx = DoesDateExist(d);
                if (fndx < 0)
                {
                    productionTable.Rows.Add(r);
                }
                else
                {
                    productionTable.Rows.InsertAt(r, fndx);
                }
            }
            return r;
        }

        /// <summary>
        /// Searches with ProductionDates.CompareTo (date, then time) and, on a miss, inserts at the
        /// complemented result so the list stays ascending. Returns true only when the date was
        /// added.
        /// </summary>
        private bool addDate(DateTime d)
        {
            bool retVal = false;
            ProductionDates pd = new ProductionDates();
            pd.testDate = d;
            int sn = historyDates.BinarySearch(pd);
            if (sn < 0)
            {
                retVal = true;
                historyDates.Insert(~sn, pd);
            }
            return retVal;
        }
        /// <summary>
        /// Builds, but does not attach, a row with Date and OrigDate set to d and RecordStatus set
        /// to Insert; every product status stays at its default 0.
        /// </summary>
        private DataRow PrimeRowDefaults(DateTime d)
        {
            origDateIndex = productionTable.Columns.IndexOf("OrigDate");
            DataRow r = productionTable.NewRow();
            r.SetField<DateTime>(0, d);
            r.SetField<DateTime> (origDateIndex, d); 
            r.SetField<int>(recordStatusIndex, (int)RecordStatus.Insert);
            return r;
        }
        #endregion
    }
    /// <summary>
    /// Compare DateTimes -- used to create a complete pioChoice list for all days/times displayed for user to pick 
    /// from.  Probably not needed for the forecast program
    /// </summary>
    public class ProductionDates : IComparable<ProductionDates>
    {
        public DateTime testDate;
        public TimeSpan testTime;

        /// <summary>
        /// Orders by testDate and breaks ties with testTime; addDate's BinarySearch without a
        /// comparer uses this ordering.
        /// </summary>
        public int CompareTo(ProductionDates struc)
        {
            int iOut;
            iOut = this.testDate.CompareTo(struc.testDate);
            if (iOut == 0)
                iOut = this.testTime.CompareTo(struc.testTime);
            return iOut;
        }
    }
    /// <summary>
    /// Compare Dates and Times...needed for binary search without interpolation protection...
    /// bad stuff can happen if you don't search for exact values -- and if you don't do that
    /// you'll get a random record
    /// </summary>
    public class DateTimeCompare : IComparer<ProductionDates>
    {
        /// <summary>
        /// Same date-then-time ordering as ProductionDates.CompareTo, for searches that take an
        /// explicit comparer.
        /// </summary>
        public int Compare(ProductionDates lsStruc, ProductionDates rsStruc)
        {
            int iOut;
            iOut = lsStruc.testDate.CompareTo(rsStruc.testDate);
            if (iOut == 0)
                iOut = lsStruc.testTime.CompareTo(rsStruc.testTime);
            return iOut;
        }
    }
    /// <summary>
    /// Compare Dates and ignore Times -- needed for binary search without insertion protection
    /// bad stuff can happen if you don't search for exact values
    /// need to create a DateTime record with just Date to use this search..the Date may be
    /// something like "1/31/1975 12:00 AM" in the DailyHistory..if you are trying to find the
    /// closest year you need to search for "1/1/1975 12:00 am"...if you don't you're back to
    /// "Getting a random record" and that leads to nothing but trouble
    /// </summary>
    public class DateCompare : IComparer<ProductionDates>
    {
        /// <summary>
        /// testTime is ignored here; testDate keeps its own time of day, so two dates on the same
        /// day at different times still compare unequal.
        /// </summary>
        public int Compare(ProductionDates lsStruc, ProductionDates rsStruc)
        {
            int iOut;
            iOut = lsStruc.testDate.CompareTo(rsStruc.testDate);
            return iOut;
        }
    }
}
