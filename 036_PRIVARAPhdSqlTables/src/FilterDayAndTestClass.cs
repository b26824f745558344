namespace PRIVARA.PhdSql.Tables
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    /// <summary>
    /// One choice in a day-count list; CurrentOption marks the selected entry.
    /// </summary>
    public class NumberDaysOptions
    {
        public string Label { get; internal set; }
        public bool CurrentOption { get; internal set; }
        public NumberDaysOptions()
        {

        }
    }

    static class FdtConst
    {
        /// <summary>
        /// Column names matched against the select in PrepRead; renaming a column there means
        /// changing it here too.
        /// </summary>
        public static string LabelLbl = "Label";
        public static string NumberOfDaysLbl = "NumberOfDays";

        /// <summary>
        /// Positions set by PrimeOrdinals are static and shared by every instance.
        /// </summary>
        public static int LabelPos;
        public static int NumberOfDaysPos;
    }

    /// <summary>
    /// defines accessor methods for the FilterDayAndTest table.
    /// </summary>
    public class FilterDayAndTestClass : phdSqlBaseTable<FilterDayAndTestStruc>
    {
        private static readonly FilterDayAndTestClass instance = new FilterDayAndTestClass();

        public List<NumberDaysOptions> dayOptions;
        public List<NumberDaysOptions> testOptions;

        private object lockObj;

        /// <summary>
        /// Gets singleton instance of FilterDayAndTestClass.
        /// </summary>
        public static FilterDayAndTestClass FilterDayAndTestClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets new instance of FilterDayAndTestClass for unit testing
        /// </summary>
        /// <param name="dalLabel">dataabase label</param>
        /// <returns>new instance of table class</returns>
        public static FilterDayAndTestClass FilterDayAndTestClassNewInstance(string dalLabel)
        {
    		return new FilterDayAndTestClass(dalLabel);
        }

        /// <summary>
        /// Initializes a new instance of the FilterDayAndTestClass class. 
        /// </summary>
        internal FilterDayAndTestClass()
        {
            this.setupSqlStatements();
			this.lockObj = new object();
        }

        /// <summary>
        /// Initializes a new instance of the FilterDayAndTestClass class based upon second database connection. 
        /// </summary>
        /// <param name="dalLabel">database label for the second or alternate database.</param>
        internal FilterDayAndTestClass(string dalLabel) : base(dalLabel)
        {
            this.setupSqlStatements();
			this.lockObj = new object();
        }

        /// <summary>
		/// Get all the rows in the FilterDayAndTest table.  The Select statement for this
		/// will be ordered by the Cluster index defined for the table.
		/// </summary>
        /// <returns>a phdBaseList of FilterDayAndTest.</returns>
        public override phdBaseListCl<FilterDayAndTestStruc> getAll()
        {
		 	bool dbOpen = false;

            // getAll takes lockObj, so it cannot run alongside setDays on the same instance.
            lock (this.lockObj)
            {
            this.Clear();
            this.PrepRead();

            try
            {
                dbOpen = this.OpenConn(false);
                this.ReadRows();
                // The first reader is closed before FillTimes runs its own reader on the same
                // connection.
                this.PhdAdoClass.CloseReader();
                this.FillTimes();
            }
            catch (Exception ex)
            {
                throw new System.Exception("Unable to read the Corp.FilterDayAndTest table.", ex);
            }
            finally
            {
                this.CloseConn(dbOpen, false);
            }

			return this.workList;
            }
        }

        private void FillTimes()
        {
            // Both lists are rebuilt from scratch on every getAll call.
            this.dayOptions = new List<NumberDaysOptions>();
            this.testOptions = new List<NumberDaysOptions>();

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter("inId", 0);

            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            // The id argument is always 0.
            this.PhdAdoClass.CmdText = "phdDefaults.labels.readDayTestOptions";

            this.PhdAdoClass.ExecuteReader();
            
            while (this.PhdAdoClass.Read())
            {
                NumberDaysOptions day = new NumberDaysOptions();
                // Each row produces one daily entry and one test entry with the same label; column
                // 1 marks the daily choice, column 2 the test choice.
                day.Label = this.PhdAdoClass.GetString(0).Trim();
                day.CurrentOption = this.PhdAdoClass.GetBoolean(1);
                this.dayOptions.Add(day);

                day = new NumberDaysOptions();
                day.Label = this.PhdAdoClass.GetString(0).Trim();
                day.CurrentOption = this.PhdAdoClass.GetBoolean(2);

                this.testOptions.Add(day);
            }

            this.PhdAdoClass.CloseReader();
        }

        public void setDays(string days, string test)
        {
            FilterDayAndTestStruc struc = new FilterDayAndTestStruc();
			bool dbOpen = false;

            lock (this.lockObj)
            {
                try
                {
                    dbOpen = this.OpenConn(true);

                    // Blank labels throw inside the try, so even a validation failure marks the
                    // transaction as failed.
                    this.UpsertTable(this.PhdAdoClass, days, test);
                }
                catch (Exception ex)
                {
                    this.PhdAdoClass.TransactionError = true;
                    throw new System.Exception(ex.Message);
                }
                finally
                {
                    this.CloseConn(dbOpen, true);
                }
            }
        }

        private void UpsertTable(IPhdAdo phdAdo, string dayLabel, string testLabel)
        {
            // Null and empty labels are rejected; whitespace-only labels still get through.
            if (dayLabel == null || dayLabel == string.Empty)
            {
                throw new Exception("The Value for the number of days for Daily History cannot be blank.");
            }

            if (testLabel == null || testLabel == string.Empty)
            {
                throw new Exception("The Value for the number of days for Test History cannot be blank.");
            }

            phdAdo.clearParameters();

            phdAdo.AddInputParameter("inDayLabel", dayLabel);
            phdAdo.AddInputParameter("inTestLabel", testLabel);

            phdAdo.CmdType = CommandType.StoredProcedure;
            // Takes labels, not day counts; turning a label into NumberOfDays happens in the
            // stored procedure.
            phdAdo.CmdText = "corp.Upsert_FilterDayAndTest";
            
            phdAdo.ExecuteNonQuery();
        }

        /// <summary>
        /// Prepares to do select all on the FilterDayAndTest table.
        /// </summary>
        private void PrepRead()
        {
			this.PhdAdoClass.clearParameters();

            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = 
            @"select fdt.Label, fdt.NumberOfDays
          from corp.FilterDayAndTest fdt; ";
        }

        /// <summary>
        /// Read through PhdAdoClass result set.
        /// </summary>
        private void ReadRows()
        {
            this.PhdAdoClass.ExecuteReader();
			this.PrimeOrdinals();

            while (this.PhdAdoClass.Read())
            {
                this.fillWorkStruct();
                this.workList.Add(this.workStruct);
            }
        }

		/// <summary>
		/// Populate a FilterDayAndTest structure from the current row the PhdAdoClass.
		/// </summary>
        protected override void fillWorkStruct()
        {
			this.workStruct = new FilterDayAndTestStruc();
            
            this.workStruct.Label = this.PhdAdoClass.GetString(FdtConst.LabelPos).Trim();
            this.workStruct.NumberOfDays = this.PhdAdoClass.GetInt32(FdtConst.NumberOfDaysPos);
        }

        private void PrimeOrdinals()
        {
			FdtConst.LabelPos = this.PhdAdoClass.GetOrdinal(FdtConst.LabelLbl);
			FdtConst.NumberOfDaysPos = this.PhdAdoClass.GetOrdinal(FdtConst.NumberOfDaysLbl);
        }

		private void setupSqlStatements()
        {
            // TableId uses the schema-qualified name while TableName does not; the select in
            // PrepRead names corp.FilterDayAndTest directly.
            this.TableId = TableIdCl.TableId("Corp.FilterDayAndTest");
            this.TableName = "FilterDayAndTest";
            this.buildTableSchema();
        }

        // Below events refer to past when binary tables were all that were created.
        // It is unlikely to be much use for this table except when building a new component over
        // an old one.
		protected override void ListAddEventHandler(object sender, FilterDayAndTestStruc data)
		{
            PhdDbEventArgs<FilterDayAndTestStruc> phdData = new PhdDbEventArgs<FilterDayAndTestStruc>(data, "FilterDayAndTestList");
            this.evMgr.Fire(FilterDayAndTestEvEnum.FilterDayAndTestListAdded, this, phdData);
            this.workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, FilterDayAndTestStruc data)
        {
            PhdDbEventArgs<FilterDayAndTestStruc> phdData = new PhdDbEventArgs<FilterDayAndTestStruc>(data, "FilterDayAndTestList");
            this.evMgr.Fire(FilterDayAndTestEvEnum.FilterDayAndTestListChanged, this, phdData);

            // move the deleted row to the delete list
            if (data.Status == RecordStatus.Delete)
            {
                // Rows flagged DELETE are moved to DeletedList, but this class has no save step
                // that reads that list.
                this.WorkList.saveToDeleted(data);
            }
            
            this.workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, FilterDayAndTestStruc data)
        {
            PhdDbEventArgs<FilterDayAndTestStruc> phdData = new PhdDbEventArgs<FilterDayAndTestStruc>(data, "FilterDayAndTestList");
            this.evMgr.Fire(FilterDayAndTestEvEnum.FilterDayAndTestListDeleted, this, phdData);
            this.workList.ListDirty = true;
        }

        protected void buildTableSchema()
        {
            // build table schema for use with typed dataset
            this.createDataTable("FilterDayAndTest");
            
            this.buildTableSchema("Label", "string");
            this.buildTableSchema("NumberOfDays", "int");
            this.buildTableSchema("RowAction", "int");
        }
	}
}
