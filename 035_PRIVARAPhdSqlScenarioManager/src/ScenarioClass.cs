using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.EventManager;


using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.ScenarioManager
{
	/// <summary>
	/// Contains methods and procedures for accessing table CorpScenario
    /// and its scenario settings.
	/// </summary>
	public class ScenarioClass : phdSqlBaseTable<ScenarioStruc>
	{
        /// <summary>
		/// Used for proper instantiation
		/// </summary>
        static readonly ScenarioClass instance = new ScenarioClass();

		/// <summary>
		 /// A lock object that provides thread safety for all instance  methods.
		 /// </summary>
		private Object lockObj;

        /// <summary>
        /// Datatable for Upsert with Scenario structure only
        /// </summary>
        private System.Data.DataTable scenarioTable;

        /// <summary>
        /// The sequence generator
        /// </summary>
        public PRIVARA.Common.SequenceGenerator seqGenerator;

        /// <summary>
        /// Settings for the current working scenario
        /// </summary>
        public ScenarioSettingsStruc settings;

        /// <summary>
        /// Table for writing the current scenario
        /// </summary>
        System.Data.DataTable settingsTable;

        /// <summary>
        /// This is the shared default instance. It is created once by the static initializer, using
        /// the parameterless constructor.
        /// </summary>
        public static ScenarioClass ScenarioClassInstance => instance;

            // Static method for creating a new instance with a specific DAL label
        public static ScenarioClass ScenarioClassNewInstance(string dalLabel)
        {
            // Each call creates a separate instance with its own lock and work list.
            return new ScenarioClass(dalLabel);
        }

        /// <summary>
        /// Constructor, creates the default Ado object
        /// </summary>
        internal ScenarioClass()
		{
            // setupSqlStatements runs before lockObj is assigned, so it must not take the lock.
            setupSqlStatements();
            lockObj = new Object();
        }
        /// <summary>
        /// Constructor, accepts the calling objects ado
        /// </summary>
        /// <param name="ado">The ado.</param>
        internal ScenarioClass(IPhdAdo ado)
        {
            setupSqlStatements();
			lockObj = new object();
            // The ado is assigned after the base constructor has run, replacing whatever ado it
            // set up.
            PhdAdoClass = ado;
        }
        internal ScenarioClass(string dalLabel):base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }

        #region Abstract Methods

        #region Read Methods
        /// <summary>
        /// Returns a list containing all the rows of the table.
        /// Reads only the primary Fields from
        /// the database. Does not set the Audit Fields.
        /// </summary>
        /// <returns>phdBaseListCl<structure>get all</returns>
        public override phdBaseListCl<ScenarioStruc> getAll()
        {
            // The query is set up and run under the lock. The list returned is the shared
            // work list, which is replaced on the next read.
            lock (lockObj)
            {
                PrepRead();
                doTheRead();
            }
            return workList;
        }

        /// <summary>
        /// Gets the specific Table row using the primary Key
        /// </summary>
        /// <param name="struc">the structure containing primary Key</param>
        /// <returns>phdBaseListCl<structure>get specific record</returns>
        public override phdBaseListCl<ScenarioStruc> getByPk(ScenarioStruc struc)
        {
            // Only CorpScenarioId is passed, with an empty label.
            lock (lockObj)
            {
                PrepRead(struc.CorpScenarioId);
                doTheRead();
            }
            return workList;
        }
        /// <summary>
        /// Primes the primary key fields.
        /// </summary>
        /// <param name="inCorpScenarioId">The in corp scenario identifier.</param>
        /// <returns>Scenario Struct</returns>
        public ScenarioStruc primePkFields(int inCorpScenarioId)
        {
            // Clear resets the struct so that only the key is set.
            ScenarioStruc struc = new ScenarioStruc();
            struc.Clear();

            struc.CorpScenarioId = inCorpScenarioId;

            return struc;
        }
        /// <summary>
        /// Gets all the scenario records by searching by the label.
        /// </summary>
        /// <param name="struc">The struc containing the primary key</param>
        /// <returns>phdBaseListCl of type scenario structure. All scenarios that match the label are returned</returns>
        public override phdBaseListCl<ScenarioStruc> getByLabel(ScenarioStruc struc)
        {
            return getByLabel(struc.label);
        }

        /// <summary>
        /// Gets all the scenario records by searching by the label.
        /// </summary>
        /// <param name="inLabel">Label string.</param>
        /// <returns>phdBaseListCl of type scenario structure. All scenarios that match the label are returned</returns>
        public virtual phdBaseListCl<ScenarioStruc> getByLabel(string inLabel)
        {
			// wasOpen records whether the connection was already open, so CloseConn leaves a
			// connection opened by the caller open.
			bool wasOpen = false;
			lock (lockObj)
			{
				// Id 0 together with a label selects the rows by label. getAll passes 0 and an empty
				// label, which selects every row.
				PrepRead(0, inLabel);
                // The list is cleared inside the lock, as in doTheRead.
                workList.Clear();
				try
				{
                    wasOpen = OpenConn();

                    ReadRows();
                                   }
				catch (Exception ex)
				{
                    throw new Exception("Unable to read the Corp.Scenario table.", ex);
                }
				finally
				{
					CloseConn(wasOpen);
				}

            }
            return WorkList;
        }

        #endregion
        #region Write Methods
        /// <summary>
        /// Writes all records in the workList to the database.
        /// The inTransaction flag for Upsert is ignored,
        /// the SetAll method always runs in a transaction,
        /// The routine steps through thw worklist based
        /// upon status, then the rows are written
        /// to the database in the following order: insert,
        /// update, delete. Does not automatically do a getAll
        /// after save.
        /// </summary>
        public override void setAll()
        {
            ScenarioStruc struc = new ScenarioStruc();

            bool wasOpen = false;
            lock (lockObj)
            {
                try
                {
                    wasOpen = OpenConn(true);
                    // Delete records 
                    for (int ndx = 0; ndx < workList.DeletedList.Count; ndx++)
                    {
                        // Rows parked in DeletedList are removed from the database first. That
                        // happens before the Deleted rows still in the work list are removed and
                        // deleted in step 2.
                        deleteByPk(workList.DeletedList[ndx]);
                    }

                    // step 2:  Remove deleted records from the list and delete them.
                    for (int ndx = workList.Count - 1; ndx >= 0; ndx--)
                    {
                        struc = workList[ndx];
                        if (struc.Status == RecordStatus.Delete)
                        {
                            workList.RemoveAt(ndx);
                            // struc still has status Deleted here, so SetRow calls deleteByPk for
                            // a row that has just left the list.
                            SetRow(ref struc);
                        }

                    } // end for ndx.  

                    // step 3: Update records
                    for (int ndx = 0; ndx < workList.Count; ndx++)
                    {
                        struc = workList[ndx];
                        if (struc.Status == RecordStatus.Change)
                        {
                           SetRow(ref struc);
                        }

                    } // end for ndx.

                    // step 4:  Add New records.
                    for (int ndx = 0; ndx < workList.Count; ndx++)
                    {
                        struc = workList[ndx];
                        if (struc.Status == RecordStatus.Insert)
                        {
                            SetRow(ref struc);
                        }

                    } // end for ndx.
                    // DeletedList is cleared only after every write succeeds. After an exception
                    // it keeps its rows, and a retry deletes them again.
                    workList.DeletedList.Clear();
                    return;
                }

                // This block traps all errors and sets flag to rollback transaction.
                catch (Exception ex)
                {
                    // Setting this flag marks the surrounding transaction for rollback when the
                    // connection is closed.
                    PhdAdoClass.TransactionError = true;
                    // Only the message is rethrown. The original stack trace and inner exception
                    // are lost.
                    throw new Exception(ex.Message);

                }
                finally
                {
                    CloseConn(wasOpen, true);
                }


            } // end of lock
        }

        // end setAll
        /// <summary>
        /// Sets the specific row of the table selected
        /// by the primary key. Also uses the Auditing
        /// fields to compare the last time the row was
        /// written. Modifies struc.Status. Handles transactions
        /// and SqlTransactions.
        /// </summary>
        /// <param name="struc">The structure containing the information</param>
        /// <returns>Scenarios structure</returns>
        public override ScenarioStruc setById(ScenarioStruc struc)
        {
            bool wasOpen = false;
            lock (lockObj)
            {
                try
                {
                    // Passing true opens the connection inside a transaction. CloseConn is given
                    // the same flag so it commits, or rolls back when TransactionError is set.
                    wasOpen = OpenConn(true);

                    SetRow(ref struc);
                                    }
                catch (Exception ex)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    CloseConn(wasOpen, true);
                }
            }
            return struc;
        }

        // end setById

        #endregion

        #endregion
        /// <summary>
        /// Set the specific row based on the row.Status. if the
        /// status is DontTouch or None, the routine does nothing.
        /// </summary>
        /// <param name="struc">The struc.</param>
        private void SetRow(ref ScenarioStruc struc)
        {

            // DontTouch, None and any other status fall through and write nothing.
            switch (struc.Status)
            {
                case RecordStatus.Insert:
                    // Only new rows take the id returned by the upsert. Modified rows keep their
                    // existing CorpScenarioId, and the returned value is discarded.
                    struc.CorpScenarioId = UpsertTable(ref struc, PhdAdoClass);
                    break;
                case RecordStatus.Change:
                    UpsertTable(ref struc, PhdAdoClass);
                    break;
                case RecordStatus.Delete:
                    deleteByPk(struc);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Deletes a specific row of the table by using the primary key.
        /// </summary>
        /// <param name="struc">The structure containing the information</param>
        public void deleteByPk(ScenarioStruc struc)
        { 
            // The current scenario id is read before the delete runs. The reset below depends on
            // the value as it was before this row was removed.
            int cScenario = CurrentUserClass.Instance.ScenarioId;
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inCorpScenarioId", struc.CorpScenarioId);

            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from Corp.Scenario where (CorpScenarioId = @inCorpScenarioId);";

            try
            {
               PhdAdoClass.ExecuteNonQuery();
               //  If no current scenario is set we need to update the userdb
                if (cScenario == -1)
                { 
                    // Find a new scenario to use, defaults to #1.
                    updateUserDb();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to delete Corp. Scenario record using the Primary Key.", ex);
            }

        }

        /// <summary>
        /// Deletes specific rows of the table selected
        /// by the list of Ids contained as a string. Handles
        /// all transactions. Design to work with a checked list
        /// box on some external source.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <returns>bool</returns>
        public bool deleteByPk(string ids)
        {
            bool retVal = true;
            bool wasOpen = false;

            PhdAdoClass.clearParameters();
            // The inIds parameter is bound, but the statement text below does not refer to it. The
            // ids are built into the text directly.
            PhdAdoClass.AddInputParameter("inIds", ids);
            PhdAdoClass.CmdType = CommandType.Text;

            // Only numeric ids are placed into the statement.
            List<string> safeIds = new List<string>();
            foreach (string part in (ids ?? string.Empty).Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    safeIds.Add(id.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            // Only the entries of ids that parse as integers reach the statement, and each is
            // rewritten in invariant culture. For "3, x,7" the statement becomes "in (3,7)". If no
            // entry parses, the list is "in ()", which SQL Server rejects, so the call throws and
            // flags the transaction for rollback.
            PhdAdoClass.CmdText = "delete from Corp.Scenario where (CorpScenarioId in (" + string.Join(",", safeIds) + "))";
            try
            {
                wasOpen = OpenConn(true);
                PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                PhdAdoClass.TransactionError = true;
                throw new Exception("Unable to delete Corp. Scenario record using the Primary Key.", ex);
            }
            finally
            {
                CloseConn(wasOpen, true);
            }
            // Always true. Failures are reported by the exception rather than by this value.
            return retVal;
        }
        /// <summary>
        /// Updates the current scenario. This is used to make sure that
        /// the database has the correct scenario, when the application
        /// introduces a new scenario. The procedure moves along in a non
        /// user-specific manner attempting to insure that the workspace
        /// is non-empty. In other words the routine checks to see if the
        /// existing inCurrScenarioId is a valid scenario, if not,
        /// it attempts to replace it with scenarioId = 1. This procedure can be
        /// used to "make something operational" when a new scenario that is
        /// in use has been deleted before a new one has been substituted.
        /// </summary>
        private void updateUserDb()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);

            PhdAdoClass.AddOutputParameter<int>("outScenId");
            try
            {
                // The stored procedure returns the replacement scenario id through outScenId, the
                // parameter at index 1, after inUserId at index 0. The order of the two Add calls
                // above must match that index.
                int newScenId = PhdAdoClass.ExecuteNonQueryOut("corp.resetUserDb",
                                           CommandType.StoredProcedure, 1);
                // The user's current scenario is replaced by the id chosen by the stored
                // procedure.
                CurrentUserClass.Instance.ScenarioId = newScenId;
            } catch (Exception ex)
            {
                throw new Exception("Unable to update the user database.", ex);
            }
        }

        /// <summary>
        /// Upserts the table with the structure supplied and then
        /// returns the automatic Id from the Upsert procedure
        /// </summary>
        /// <param name="struc">The structure containing the information</param>
        /// <param name="phdAdo">The ado used in the upsert</param>
        /// <returns>The auto id used in the struc</returns>
        private Int32 UpsertTable(ref ScenarioStruc struc, IPhdAdo phdAdo)
        {
            FillTables(struc);

            phdAdo.clearParameters();

            // Cast to allow table-valued parameter
            SqlCommand cmd = (SqlCommand)phdAdo.Command;

            // use a table value parameter to send in the datatable to match the user defined type in sproc
            cmd.Parameters.AddWithValue("@inScenTable", scenarioTable);
            // AddWithValue appends, so Count - 1 is the parameter just added. Its type is then
            // overridden to Structured, with a TypeName that must match the user-defined table
            // type on the server.
            int parCt = cmd.Parameters.Count - 1;
            cmd.Parameters[parCt].SqlDbType = SqlDbType.Structured;
            cmd.Parameters[parCt].TypeName = "dbo.CorpScenarioType";

            cmd.Parameters.AddWithValue("@inSettingsTable", settingsTable);
            parCt = cmd.Parameters.Count - 1;
            cmd.Parameters[parCt].SqlDbType = SqlDbType.Structured;
            cmd.Parameters[parCt].TypeName = "corp.ScenarioSettingsType";

            // The record status is sent as an int, so the server side relies on the numeric values
            // of RecordStatus staying unchanged.
            cmd.Parameters.AddWithValue("@inRowAction", (int)struc.Status);  // inAction
            parCt = cmd.Parameters.Count - 1;
            cmd.Parameters[parCt].Direction = ParameterDirection.Input;
            cmd.Parameters[parCt].SqlDbType = SqlDbType.Int;

            // get back new Id from Upsert.
            cmd.Parameters.AddWithValue("@outAutoId", 0);
            parCt = cmd.Parameters.Count - 1;
            cmd.Parameters[parCt].Direction = ParameterDirection.Output;
            cmd.Parameters[parCt].SqlDbType = SqlDbType.Int;

            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "Corp.Upsert_Scenario";
           
           // The last parameter added is @outAutoId, so Count - 1 points at the output. Any
           // parameter added after it would shift this index.
           int outAutoId = phdAdo.ExecuteNonQueryOut("Corp.Upsert_Scenario", CommandType.StoredProcedure,
                                       PhdAdoClass.Command.Parameters.Count - 1);

            // Reset after the write so a later setAll does not write the same row again.
            struc.Status = RecordStatus.Clean;
            return outAutoId;
        }

        /// <summary>
        /// Prepares the celiable read statement to allow either read all
        /// or read specific lookups by criteria option
        /// </summary>
        /// <param name="scenId">scenario Id</param>
        /// <param name="scenarioLabel">scenario Label</param>
        private void PrepRead(Int32 scenId = 0, string scenarioLabel = "")
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inScenarioId", scenId);
            PhdAdoClass.AddInputParameter("inScenarioLabel", scenarioLabel);

            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.readScenarioSettings";
        }

        /// <summary>
        /// executes reader and loops through until all rows read
        /// </summary>
        private void ReadRows()
        {
            PhdAdoClass.ExecuteReader();
            // Primes the database ordinals
            PrimeOrdinals();
            while (PhdAdoClass.Read())
            {
                // Fills the structure for one row.
                fillWorkStruct();
                // Puts the structure into the worklist
                workList.Add(workStruct);
            }

        }

        /// <summary>
        /// Fills the work structure with the current row
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct = new ScenarioStruc();

            workStruct.CorpScenarioId = PhdAdoClass.GetInt32(ScenarioConst.CorpScenarioIdPos);
            workStruct.OriginalLabel = PhdAdoClass.GetString(ScenarioConst.LabelPos).Trim();
            // Label starts equal to OriginalLabel, so a later difference between the two shows
            // that the label was edited.
            workStruct.Label = workStruct.OriginalLabel;

            workStruct.Abbr = PhdAdoClass.GetString(ScenarioConst.AbbrPos).Trim();

            // Not required
            workStruct.DoNotDelete = PhdAdoClass.GetBoolean(ScenarioConst.DoNotDeletePos);

            workStruct.settings = new ScenarioSettingsStruc();
            workStruct.settings.CorpScenarioId = workStruct.CorpScenarioId;
            workStruct.settings.CashAccrual = (CashAccrualEnum)PhdAdoClass.GetByte(ScenarioConst.CashAccrualPos);
            workStruct.settings.DiscountDate = PhdAdoClass.GetDateTime(ScenarioConst.DiscountDatePos);
            workStruct.settings.DiscountingMethod = (DiscountingTypeEnum)PhdAdoClass.GetByte(ScenarioConst.DiscountingMethodPos);
            workStruct.settings.DiscountsPerYear = PhdAdoClass.GetInt32(ScenarioConst.DiscountsPerYearPos);
            workStruct.settings.MaxEcoYears = PhdAdoClass.GetInt32(ScenarioConst.MaxEcoYearsPos);
            workStruct.settings.PrimaryDiscount = PhdAdoClass.GetDouble(ScenarioConst.PrimnaryDiscountPos);
            workStruct.settings.ReportDate = PhdAdoClass.GetDateTime(ScenarioConst.ReportDatePos);
            workStruct.settings.ReportingPeriod = (EconomicBasisEnum)PhdAdoClass.GetByte(ScenarioConst.ReportPeriodPos);
            workStruct.settings.ScenarioNotes = PhdAdoClass.GetString(ScenarioConst.ScenarioNotesPos);
            workStruct.settings.ReportNotes = PhdAdoClass.GetString(ScenarioConst.ReportNotesPos);
            workStruct.settings.StartOfPeriod = PhdAdoClass.GetByte(ScenarioConst.StartOfPeriodPos);

            // InUse is returned as an Int32 from the stored procedure rather than a bit,
            // so it is compared instead of being read as a boolean.

            if (PhdAdoClass.GetInt32(ScenarioConst.InUsePos) > 0)
            {
                workStruct.InUse = true;
            } 
            else
            {
                workStruct.InUse = false;
            }

            workStruct.settings.InflationModelId= PhdAdoClass.GetInt32(ScenarioConst.InflationModelIdPos);
        }

        /// <summary>
        /// Primes the ordinals.
        /// </summary>
        private void PrimeOrdinals()
        {
            // The ordinals are stored in static fields of ScenarioConst. Every instance shares
            // them, and they are re-primed on each read.
            ScenarioConst.CorpScenarioIdPos = PhdAdoClass.GetOrdinal("CorpScenarioId");
            ScenarioConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
            ScenarioConst.AbbrPos = PhdAdoClass.GetOrdinal("Abbr");
            ScenarioConst.DoNotDeletePos = PhdAdoClass.GetOrdinal("DoNotDelete");
            ScenarioConst.ss_CorpScenarioIdPos = PhdAdoClass.GetOrdinal("ss_CorpScenarioId");
            ScenarioConst.ReportDatePos = PhdAdoClass.GetOrdinal("ReportDate");
            ScenarioConst.ReportPeriodPos = PhdAdoClass.GetOrdinal("ReportingPeriod");
            ScenarioConst.StartOfPeriodPos = PhdAdoClass.GetOrdinal("StartOfPeriod");
            ScenarioConst.MaxEcoYearsPos = PhdAdoClass.GetOrdinal("MaxEcoYears");
            ScenarioConst.PrimnaryDiscountPos = PhdAdoClass.GetOrdinal("PrimaryDiscount");
            ScenarioConst.DiscountDatePos = PhdAdoClass.GetOrdinal("DiscountDate");
            ScenarioConst.DiscountsPerYearPos = PhdAdoClass.GetOrdinal("DiscountsPerYear");
            ScenarioConst.DiscountingMethodPos = PhdAdoClass.GetOrdinal("DiscountingMethod");
            // This repeats the lookup on line 559 and yields the same ordinal.
            ScenarioConst.DiscountsPerYearPos = PhdAdoClass.GetOrdinal("DiscountsPerYear");
            ScenarioConst.CashAccrualPos = PhdAdoClass.GetOrdinal("CashAccrual");
            ScenarioConst.ScenarioNotesPos = PhdAdoClass.GetOrdinal("ScenarioNotes");
            ScenarioConst.ReportNotesPos = PhdAdoClass.GetOrdinal("ReportNotes");
            ScenarioConst.InUsePos = PhdAdoClass.GetOrdinal("InUse");
            // The column is looked up by name, so the spelling must match the result set of
            // corp.readScenarioSettings.
            ScenarioConst.InflationModelIdPos = PhdAdoClass.GetOrdinal("inflationModelId");

        }

        /// <summary>
        /// Perform actual read.
        /// </summary>
        private void doTheRead()
        {
            bool wasOpen = false;

            lock (lockObj)
            {
                workList.Clear();
                try
                {                    
                    wasOpen = OpenConn();
                    ReadRows();

                    // Returning from inside the try still runs finally, so the connection is
                    // closed after the work list is filled.
                    return;                 // Vital that this return is inside this block, so that 
                                            // the WorkList is built before returning.
                }

                catch (Exception ex)
                {
                    throw new Exception("Unable to read the CorpScenario table.", ex);
                }

                finally
                {
                    CloseConn(wasOpen);
                }


            } // end of lock


        }


        #region Constructor_and_Helpers


        /// <summary>
        /// Initializes the SQL statements to be used. Just creates default
        /// before calling them.
        /// </summary>
        private void setupSqlStatements()
        {
            TableName = "CorpScenario";
            // A new generator is started with -1, -1 for each instance.
            seqGenerator = new SequenceGenerator(-1,-1);
        }
        #endregion
        #region Table-Gateway Methods for Event Management

        /// <summary>
        /// Handles the add event by firing add event in workList
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="data">The data.</param>
        protected override void ListAddEventHandler(Object sender, ScenarioStruc data)
        {
            PhdDbEventArgs<ScenarioStruc> eventData = new PhdDbEventArgs<ScenarioStruc>(data, "CorpScenarioList");

            // Subscribers are notified before the list is marked dirty.
            evMgr.Fire<ScenarioEvEnum, PhdDbEventArgs<ScenarioStruc>>(ScenarioEvEnum.ScenarioListAdded, this, eventData);

            workList.ListDirty = true;
        }

        /// <summary>
        /// Handles the change event by firing change event in workList
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="data">The data.</param>
        protected override void ListChangeEventHandler(Object sender, ScenarioStruc data)
        {
            PhdDbEventArgs<ScenarioStruc> eventData =
                new PhdDbEventArgs<ScenarioStruc>(data, "CorpScenarioList");

            evMgr.Fire<ScenarioEvEnum, PhdDbEventArgs<ScenarioStruc>>(
                ScenarioEvEnum.ScenarioListChanged, this, eventData);

            // A change to Deleted status parks the row in the deleted list, so setAll deletes it
            // from the database.
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }

            workList.ListDirty = true;
        }

        /// <summary>
        /// Handles the delete event by firing delete event in workList
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="data">The data.</param>
        protected override void ListDeleteEventHandler(Object sender, ScenarioStruc data)
        {
            PhdDbEventArgs<ScenarioStruc> eventData =
                new PhdDbEventArgs<ScenarioStruc>(data, "CorpScenarioList");

            evMgr.Fire<ScenarioEvEnum, PhdDbEventArgs<ScenarioStruc>>(
                ScenarioEvEnum.ScenarioListDeleted, this, eventData);

            workList.ListDirty = true;
        }
        #endregion
        #region DataTable Construction
        /// <summary>
        /// Builds the database for the TVP structures used in the mutliple
        /// row setByAll methods.
        /// </summary>
        protected void buildTableSchema()        
        {
            // Column order defines the positions used in AddScenarioRow.
            scenarioTable = new System.Data.DataTable("CorpScenario");
            buildTableSchema("CorpScenarioId", "int", ref scenarioTable);
            buildTableSchema("Label", "string", ref scenarioTable);
            buildTableSchema("Abbr", "string", ref scenarioTable);
            buildTableSchema("DoNotDelete", "bool", ref scenarioTable);

            // The settings table is always rebuilt along with the scenario table.
            MakeSettingsTable();
        }

        private void FillTables(ScenarioStruc struc)
        {
            // The schemas are built lazily on the first write, and both tables are created
            // together. settingsTable therefore cannot be null here once scenarioTable exists.
            if (scenarioTable == null)
            {
                buildTableSchema();
            }

            // Each upsert sends exactly one scenario row and one settings row.
            scenarioTable.Rows.Clear();
            settingsTable.Rows.Clear();

            AddScenarioRow(struc);
            AddSettingRow(struc);
        }

        private void AddScenarioRow(ScenarioStruc struc)
        {
            // Columns are filled by position, so the order must match the Add calls in
            // buildTableSchema and the column order of the server table type.
            DataRow r = scenarioTable.NewRow();
            r[0] = struc.CorpScenarioId;
            r[1] = struc.label;

            if (struc.Abbr == null)
            {
                struc.Abbr = string.Empty;
            }
            r[2] = struc.Abbr;
            // DoNotDelete is always sent as false, whatever value the struc holds.
            r[3] = false;

            scenarioTable.Rows.Add(r);
        }
        private void AddSettingRow(ScenarioStruc struc)
        {
            // Columns are filled by position, matching the order in MakeSettingsTable. That order
            // must match the server type corp.ScenarioSettingsType.
            DataRow r = settingsTable.NewRow();
            r[0] = struc.settings.CorpScenarioId;
            r[1] = struc.label;
            r[2] = struc.settings.ReportDate;
            r[3] = (int)struc.settings.ReportingPeriod;

            // Cleanup - make sure StartOfPeriod makes sense.
            if ((struc.settings.StartOfPeriod < 1) || (struc.settings.StartOfPeriod > 12))
            {
                r[4] = 1;
            }
            else
            {
                r[4] = struc.settings.StartOfPeriod;
            }

            // Zero or negative values are replaced with 50 in the struc itself, so the caller's
            // copy also changes, since struc is a reference.
            if (struc.settings.MaxEcoYears <= 0)
            {
                struc.settings.MaxEcoYears = 50;
            }
            r[5] = struc.settings.MaxEcoYears;
            r[6] = struc.settings.PrimaryDiscount;
            r[7] = struc.settings.DiscountDate;
            r[8] = (int)struc.settings.DiscountingMethod;

            // Values outside 1 to 365 are sent as 1. For example, 0 or 400 becomes 1, while 12
            // passes through unchanged.
            if ((struc.settings.DiscountsPerYear < 1) || (struc.settings.DiscountsPerYear > 365))
            {
                r[9] = 1;
            }
            else
            {
                r[9] = struc.settings.DiscountsPerYear;
            }

            // Any value other than Accrual or Cash is forced to Cash in the struc and in the row.
            if ((struc.settings.CashAccrual != CashAccrualEnum.Mid_Month) &&
                (struc.settings.CashAccrual != CashAccrualEnum.End_of_Month))
            {
                struc.settings.CashAccrual = CashAccrualEnum.End_of_Month;
            }
            r[10] = (int)struc.settings.CashAccrual;

            r[11] = struc.settings.ScenarioNotes;
            r[12] = struc.settings.ReportNotes;
            r[13] = struc.settings.InflationModelId;
            
            settingsTable.Rows.Add(r);
        }

        /// <summary>
        /// Makes the settings table, each column corresponds to a field in
        /// the User-Defined type used in the execute non-query. Used by
        /// both upsert and the delete methods
        /// </summary>
        private void MakeSettingsTable()
        {
            settingsTable = new System.Data.DataTable("ScenarioSettings");
            buildTableSchema("CorpScenarioId", "int", ref settingsTable);
            buildTableSchema("Label", "string", ref settingsTable);
            buildTableSchema("ReportDate", "DateTime", ref settingsTable);
            buildTableSchema("ReportPeriod", "int", ref settingsTable);
            buildTableSchema("StartOfPeriod", "byte", ref settingsTable);
            buildTableSchema("MaxEcoYears", "int", ref settingsTable);
            buildTableSchema("PrimaryDiscount", "double", ref settingsTable);
            buildTableSchema("DiscountDate", "DateTime", ref settingsTable);
            buildTableSchema("DiscountingMethod", "byte", ref settingsTable);
            buildTableSchema("DiscountsPerYear", "int", ref settingsTable);
            buildTableSchema("CashAccrual", "byte", ref settingsTable);
            buildTableSchema("ScenarioNotes", "string", ref settingsTable);
            buildTableSchema("ReportNotes", "string", ref settingsTable);
            buildTableSchema("InflationModelId", "int", ref settingsTable);
        }

        #endregion DataTable Construction
    }
}
