/*
 * Loads, caches and saves rows of the Cases.Cases table for the current scenario, on top of the
 * shared phdSqlBaseTable machinery. Reads come either from the cases.load_currentCase stored
 * procedure or from SQL built from baseSelect, and each row is decoded by position in
 * fillWorkStruct into workStruct before being added to a result list. Single-row writes go through
 * setById, which chooses insert, update or delete from the row's RecordStatus. Batch writes go
 * through setAll, which sends the work list's deleted, changed and new rows as table-valued
 * parameters. Every public entry point serialises on the instance's lockObj, and several
 * temporarily swap PhdAdoClass for a caller's connection object and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Projects;



namespace PRIVARA.PhdSql.Tables
{
    #region CaseCasesClass
    /// <summary>
    /// Table wrapper typed on CaseCasesStruc. One shared instance serves the default connection,
    /// and extra instances can be bound to other DAL labels; each instance has its own lock and its
    /// own work list state.
    /// </summary>
    public class CaseCasesClass : phdSqlBaseTable<CaseCasesStruc>
    {
        /// <summary>
        /// The shared instance is built eagerly through the parameterless constructor, so it uses
        /// the base class's default DAL.
        /// </summary>
        private static readonly CaseCasesClass instance = new CaseCasesClass();
        /// <summary>
        /// A per-instance lock, so the shared instance and instances from CaseCasesClassNewInstance
        /// do not block each other. C# locks are re-entrant on the same thread, which lets locked
        /// methods here call other locked methods, as getByPk(struc, orderBy) and insertRow do.
        /// </summary>
        private Object lockObj;

        /// <summary>
        /// Returns the same object on every call; state such as TempOrderBy and the work list is
        /// shared by all of its callers.
        /// </summary>
        public static CaseCasesClass CaseCasesClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Creates a new, unshared instance whose base is constructed with the given DAL label.
        /// Each call gives independent state and a separate lock.
        /// </summary>
        public static CaseCasesClass CaseCasesClassNewInstance(string dalLabel)
        {
            return new CaseCasesClass(dalLabel);
        }

        /// <summary>
        /// Passes through the work list's counter, which ListAddEventHandler also stamps onto each
        /// added row.
        /// </summary>
        public int NextInsertedId { get { return WorkList.NextInsertedId; } }

        /// <summary>
        /// Captured once per instance, but ScenarioId, ProjectId and PRMSQualifierId are read from
        /// it at each call, so they follow the current user's selection at call time.
        /// </summary>
        CurrentUserClass currentUser = CurrentUserClass.Instance;

        #region Initialization

        /// <summary>
        /// Both constructors run setupSqlStatements before anything else, so table names, SQL text
        /// and the data-table schema are in place before any query or save.
        /// </summary>
        internal CaseCasesClass()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but the base class receives the DAL label,
        /// presumably choosing which connection PhdAdoClass uses.
        /// </summary>
        internal CaseCasesClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }
        #endregion Initialization

        #region Public Methods
        /// <summary>
        /// Builds an empty key with Clear and hands it to getByPk, so the result depends on how
        /// cases.load_currentCase treats the cleared CaseCaseId for the current scenario.
        /// </summary>
        public override phdBaseListCl<CaseCasesStruc> getAll()
        {
            var ps = new CaseCasesStruc();
            ps.Clear();
            return getByPk(ps);
        }

        /// <summary>
        /// Alias for getByPk; kept virtual so a subclass can change lookup without changing
        /// getByPk.
        /// </summary>
        public virtual phdBaseListCl<CaseCasesStruc> getById(CaseCasesStruc struc)
        {
            return getByPk(struc);
        }

        /// <summary>
        /// Calls cases.load_currentCase with the current user's scenario id and the requested case
        /// id, then decodes every returned row. Unlike getByFk and getByLabel, the rows are not
        /// merged into the work list.
        /// </summary>
        public override phdBaseListCl<CaseCasesStruc> getByPk(CaseCasesStruc struc)
        {
            // Held for the whole call because PhdAdoClass parameters, command text and workStruct
            // are instance state that a second thread would overwrite.
            lock (lockObj)
            {
                var connOpened = false;
                var list = new phdBaseListCl<CaseCasesStruc>();
                try
                {
                    // Parameters left over from an earlier command on the same PhdAdoClass would
                    // otherwise be sent along with this call.
                    PhdAdoClass.clearParameters();

                    PhdAdoClass.AddInputParameter<int>("InScenId", currentUser.ScenarioId);
                    PhdAdoClass.AddInputParameter<int>("InCaseId", struc.CaseCaseId);

                    PhdAdoClass.CmdType = CommandType.StoredProcedure;
                    PhdAdoClass.CmdText = "cases.load_currentCase";

                    // Opens the connection only when needed and records that fact, so the finally
                    // block closes only connections opened here and leaves a caller's open
                    // connection and transaction alone.
                    if (PhdAdoClass.State != ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        connOpened = true;
                    }

                    PhdAdoClass.ExecuteReader();

                    // fillWorkStruct overwrites the single shared workStruct on each row, so
                    // AddFromRead must take its values before the next Read.
                    while (PhdAdoClass.Read())
                    {
                        fillWorkStruct();
                        list.AddFromRead(workStruct);
                    }

                    return list;
                }
                catch (Exception e)
                {
                    // Any failure, including a database error, is wrapped in a plain Exception
                    // with this message, and the original is kept as InnerException.
                    throw new Exception("Case Load by Primary Key failed.", e);
                }
                finally
                {
                    // Runs on success and failure, so the reader is released before the connection
                    // is closed or handed back to the caller.
                    PhdAdoClass.CloseReader();
                    if (connOpened)
                    {
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Sets TempOrderBy around the call and clears it afterwards, both under the lock so no
        /// other thread sees the temporary value. If getByPk throws, the reset line is skipped and
        /// TempOrderBy keeps the given value.
        /// </summary>
        public virtual phdBaseListCl<CaseCasesStruc> getByPk(CaseCasesStruc struc, string orderBy)
        {
            lock (lockObj)
            {
                TempOrderBy = orderBy;
                var returnVal = getByPk(struc);
                TempOrderBy = string.Empty;
                return returnVal;
            }
        }

        /// <summary>
        /// Builds a lookup key: Clear resets every field, then only CaseCaseId is set. For example,
        /// primePkFields(17) gives a struc that getByPk loads as case 17.
        /// </summary>
        public virtual CaseCasesStruc primePkFields(Int32 inCaseCaseId)
        {
            var struc = new CaseCasesStruc();
            struc.Clear();
            struc.CaseCaseId = inCaseCaseId;
            return struc;
        }

        /// <summary>
        /// The cluster lookup is the same as the primary-key lookup for this table.
        /// </summary>
        public override phdBaseListCl<CaseCasesStruc> getByCluster(CaseCasesStruc struc)
        {
            return getByPk(struc);
        }

        /// <summary>
        /// Decodes rows from a reader the caller has already executed on the given ado; nothing is
        /// executed here. The caller keeps ownership of that reader and connection.
        /// </summary>
        internal phdBaseListCl<CaseCasesStruc> readRows(IPhdAdo ado)
        {
            var list = new phdBaseListCl<CaseCasesStruc>();

            lock (lockObj)
            {
                // PhdAdoClass is swapped so fillWorkStruct, which reads through PhdAdoClass, reads
                // from the caller's reader. The finally block restores the original even if
                // decoding or merging throws.
                var currAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                while (PhdAdoClass.Read())
                {
                    fillWorkStruct();
                    list.AddFromRead(workStruct);
                }
                // Merge the list from the database into the one in the worklist
                MergeLists(list);

                }
                finally
                {
                    PhdAdoClass = currAdo;
                }
            } // lock
            return list;
        }


        /// <summary>
        /// Selects rows by any positive foreign-key fields in struc, merges them into the work
        /// list, and returns only the rows read.
        /// </summary>
        public virtual phdBaseListCl<CaseCasesStruc> getByFk(CaseCasesStruc struc)
        {
            var list = new phdBaseListCl<CaseCasesStruc>();
            
            lock (lockObj)
            {
                // Parameters are cleared before addFkToWhereClause, because addFieldToWhereClause
                // may add parameters to PhdAdoClass as it builds the clause.
                StringBuilder sb = new StringBuilder();
            
                PhdAdoClass.clearParameters();

                // Also appends each filtered column to TempOrderBy, which is cleared again after
                // the read.
                addFkToWhereClause(sb, struc);

                // With no positive foreign-key fields the builder stays empty and every row of the
                // table is selected.
                buildFkSelect(sb);

                try
                {
                    BaseExecuteReader(list);
                        
                    // Merge the list from the database into the one in the worklist
                    MergeLists(list);
                }
                catch (PhdDbException e)
                {
                    // Rethrown as a new PhdDbException that carries only the message; the original
                    // exception and its stack are not kept.
                    throw new PhdDbException(e.Message);
                }

                // Clears the sort columns added by addFkToWhereClause so the next query on this
                // shared instance does not inherit them. This line is reached only when the read
                // succeeded.
                TempOrderBy = string.Empty;

                return list;
            } // lock
        }

        /// <summary>
        /// Matches Label without regard to case by applying upper to both sides; the label travels
        /// as the InLabel parameter rather than being written into the SQL text.
        /// </summary>
        public override phdBaseListCl<CaseCasesStruc> getByLabel(CaseCasesStruc struc)
        {
            var list = new phdBaseListCl<CaseCasesStruc>();
            lock (lockObj)
            {
                // Build an select to get all the records by label
                SqlStr = baseSelect + " where (upper(CaseCases.Label) = upper(@InLabel)) order by CaseCases.Label";


                // Cleared after SqlStr is set but before the parameter is added, so only InLabel
                // reaches the command.
                PhdAdoClass.clearParameters();

                PhdAdoClass.AddInputParameter<string>("InLabel", struc.Label);

                try
                {

                    BaseExecuteReader(list);

                    // Merge the list from the database into the one in the worklist
                    MergeLists(list);

                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }

                return list;
            } // lock
        }

        /// <summary>
        /// Saves one row through the caller's connection object, for example one already inside the
        /// caller's transaction.
        /// </summary>
        public CaseCasesStruc setById(IPhdAdo ado, CaseCasesStruc struc, int actualCaseId = 0)
        {
            // The given ado temporarily replaces PhdAdoClass so the save joins that connection and
            // its transaction. The swap is held under the lock and restored even if setById throws.
            lock (lockObj)
            {
                var currAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    return setById(struc, actualCaseId);
                }
                finally
                {
                    PhdAdoClass = currAdo;
                }
            }
        }

        /// <summary>
        /// Dispatches one row by its status. The lock is not taken here but inside insertRow,
        /// updateRow and deleteRow, and the ado overload of setById holds it around the whole call.
        /// </summary>
        public CaseCasesStruc setById(CaseCasesStruc struc, int actualCaseId)
        {
            var connOpened = false;

            var returnStruc = new CaseCasesStruc();

            // A clean row needs no database work, so it is returned as given and no connection is
            // opened.
            if (struc.Status == RecordStatus.Clean)
            {
                return struc;
            }

            try
            {
                // Opens a connection only when none is open, and closes only the one opened here.
                // No transaction is begun here, so each statement runs under whatever transaction
                // the caller has.
                if (PhdAdoClass.State != ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    connOpened = true;
                }

                // Insert returns the struc with its new id, Change returns the clean updated
                // struc, and Delete leaves returnStruc as the new empty struc created above.
                switch (struc.Status)
                {
                    case RecordStatus.Insert:
                        returnStruc = insertRow(struc);
                        break;

                    case RecordStatus.Change:
                        returnStruc = updateRow(struc, actualCaseId);
                        break;

                    // deleteRow removes the row from WorkList only if the database reports at
                    // least one row deleted.
                    case RecordStatus.Delete:
                        deleteRow(struc);
                        break;

                    default:
                        throw new Exception("Invalid value for the RecordStatus field during an update of the Convention table.");

                } // switch
            }
            finally
            {
                if (connOpened)
                {
                    PhdAdoClass.closeConnection();
                }
            }
            return returnStruc;
        }

        /// <summary>
        /// Uses the current user's project and scenario, a fixed start date and zero for every
        /// other numeric field.
        /// </summary>
        public int AddCase(string label, GroupTypesEnum grpType)
        {
            // Fixed start date passed by both short overloads in place of a real start date.
            DateTime dt = new DateTime(1799, 12, 31);
            return AddCase(currentUser.ProjectId, currentUser.ScenarioId, label, grpType, dt, 0, 0, 0, 0, 0, 0, 0, 0);
        }

        public int AddCase(int projectId, int scenarioId, string label, GroupTypesEnum grpType)
        {
            DateTime dt = new DateTime(1799, 12, 31);
            return AddCase(projectId, scenarioId, label, grpType, dt, 0, 0, 0, 0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Inserts a minimal case through dbo.Ins_ShortCase and returns the value of its output
        /// parameter, which is the procedure's result.
        /// </summary>
        public int AddCase(int projectId, int scenarioId, string label, GroupTypesEnum grpType,
                    DateTime startDate, int corpConventionId, int phaseConfigId,
                    int wellType, int caseType, int classSortNumber, int rsvClass, int rsvCat, int corpCurrencyId)
        {
            bool connOpened = false;
            int retVal = 0;

            // A non-positive id falls back to the current user's project. For example, projectId 0
            // with ProjectId 5 on the current user uses 5, and if that is also 0 the method throws
            // before touching the database.
            if (projectId <= 0)
            {
                projectId = currentUser.ProjectId;
                if (projectId <= 0)
                {
                    throw new Exception("Attempt to add a case with a missing Project Id.");
                }
            }

            // Same fallback and check for the scenario id.
            if (scenarioId <= 0)
            {
                scenarioId = currentUser.ScenarioId;
                if (scenarioId <= 0)
                {
                    throw new Exception("Attempt to add a case with a missing Corp. Scenario Id.");
                }
            }


            // Each parameter is added by name, but the output parameter must stay last because the
            // execute call finds it by position.
            PhdAdoClass.clearParameters();

            PhdAdoClass.AddInputParameter<int>("inPrjId", projectId);
            PhdAdoClass.AddInputParameter<int>("inScenId", scenarioId);
            PhdAdoClass.AddInputParameter<int>("inClassSortNumber", classSortNumber);
            PhdAdoClass.AddInputParameter<int>("inrsvClass", rsvClass);
            PhdAdoClass.AddInputParameter<int>("inrsvCat", rsvCat);
            PhdAdoClass.AddInputParameter<int>("incorpConventionId", corpConventionId);
            PhdAdoClass.AddInputParameter<string>("inLabel", label);
            PhdAdoClass.AddInputParameter<int>("ingrpType", (int)grpType);
            PhdAdoClass.AddInputParameter<int>("inwellType", wellType);
            PhdAdoClass.AddInputParameter<int>("incaseType", caseType);
            PhdAdoClass.AddInputParameter<int>("incorpCurrencyId", corpCurrencyId);
            PhdAdoClass.AddInputParameter<int>("inphaseConfigId", phaseConfigId);
            PhdAdoClass.AddInputParameter<DateTime>("instartDate", startDate);

            // Added after all thirteen inputs, so it sits at index Count - 1 in the command's
            // parameters, which is the index passed to ExecuteNonQueryOut.
            PhdAdoClass.AddOutputParameter<int>("retv");

            try
            {
                // A serializable transaction is begun only when this method opens the connection;
                // on a caller's open connection the insert joins whatever transaction the caller
                // already has.
                if (PhdAdoClass.State != ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    PhdAdoClass.BeginTransaction(IsolationLevel.Serializable);
                    connOpened = true;
                }

                // Runs the stored procedure and reads back the output parameter at the last index.
                retVal = PhdAdoClass.ExecuteNonQueryOut("dbo.Ins_ShortCase",
                                System.Data.CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);

                return retVal;

            }
            catch (Exception e)
            {
                // The flag is set before the finally block runs EndTransaction, and the caller's
                // transaction object also carries it when the connection was not opened here.
                PhdAdoClass.TransactionError = true;
                throw new Exception("Add Short Case Failed.", e);
            }
            finally
            {
                // Ends the transaction and closes the connection only when this method opened
                // them, and skips both if the connection has already been closed.
                if (connOpened)
                {
                    if (PhdAdoClass.State != ConnectionState.Closed)
                    {
                        PhdAdoClass.EndTransaction();
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Saves every pending change in the work list in one pass: deletes, then updates, then
        /// inserts.
        /// </summary>
        public override void setAll()
        {
            bool connOpened = false;

            lock (lockObj)
            {

              // The connection and transaction are opened before the try, so a failure while
              // opening leaves nothing for the finally block to end.
              if (PhdAdoClass.State != ConnectionState.Open)
              {
                  PhdAdoClass.openConnection();
                  PhdAdoClass.BeginTransaction();
                  connOpened = true;
              }

              try
              {
                  // Deletes run first, and a row-count mismatch there throws before any update or
                  // insert is sent.
                  deleteAllFromList();
                  updateAllFromList();
                  insertAllFromList();

              }
              catch (PhdDbException e)
              {
                  // Only PhdDbException marks the transaction as failed here; other exception
                  // types pass through with the flag unchanged.
                  PhdAdoClass.TransactionError = true;
                  throw new PhdDbException(e.Message);
              }
              finally
              {
                  if (connOpened)
                  {
                      PhdAdoClass.EndTransaction();
                      PhdAdoClass.closeConnection();
                  }
              }
          }
            
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Builds a key filter for CaseCaseId. Any value of zero or more is added, so a cleared key
        /// with id 0 still filters on 0, while a negative id gives an empty string.
        /// </summary>
        private string buildPkWhereClause(CaseCasesStruc struc)
        {
            var sb = new StringBuilder();

            if (struc.CaseCaseId >= 0) { addFieldToWhereClause<Int32>("CaseCaseId", sb, struc.CaseCaseId); }

            // Only add the where keyword if it's needed.
            return sb.Length > 0 ? " (" + sb.ToString() + ") " : string.Empty;
        }

        /// <summary>
        /// Wraps the clause in parentheses after where and adds the default order by CaseCaseId. An
        /// empty builder gives the plain select with that order.
        /// </summary>
        private void buildFkSelect(StringBuilder sb)
        {
            if (sb.Length > 1)
            {
                // Build an select to get the records by Foreign Key
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
            }
            else
            {
                SqlStr = baseSelect + DefaultOrderBy;
            }
        }

        /// <summary>
        /// Adds one equality filter for each foreign-key field whose value is above zero, since
        /// zero or below means no filter. For example, CaseType 3 and WellType 2 with an empty
        /// TempOrderBy give a clause on both fields and TempOrderBy "CaseType, WellType".
        /// </summary>
        protected virtual void addFkToWhereClause(StringBuilder sb, CaseCasesStruc struc)
        {
            // The same pattern repeats for each field: add the filter, then append the column to
            // TempOrderBy, using a comma only if TempOrderBy already holds something.
            if (struc.CaseType > 0) 
            { 
                addFieldToWhereClause<Int32>("CaseType", sb, struc.CaseType);
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", CaseType";
                }
                else
                {
                    TempOrderBy = "CaseType";
                }
            }

            if (struc.CorpConventionId > 0) 
            { 
                addFieldToWhereClause<Int32>("CorpConventionId", sb, struc.CorpConventionId);
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", CorpConventionId";
                }
                else
                {
                    TempOrderBy = "CorpConventionId";
                }
            }

            if (struc.CorpCurrencyId > 0) 
            { 
                addFieldToWhereClause<Int32>("CorpCurrencyId", sb, struc.CorpCurrencyId);
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", CorpCurrencyId";
                }
                else
                {
                    TempOrderBy = "CorpCurrencyId";
                }
            }

            if (struc.RsvCatSortNumber > 0) 
            { 
                addFieldToWhereClause<Int32>("RsvCatSortNumber", sb, struc.RsvCatSortNumber);
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", RsvCatSortNumber";
                }
                else
                {
                    TempOrderBy = "RsvCatSortNumber";
                }
            }

            if (struc.RsvClassSortNumber > 0) 
            { 
                addFieldToWhereClause<Int32>("RsvClassSortNumber", sb, struc.RsvClassSortNumber);
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", RsvClassSortNumber";
                }
                else
                {
                    TempOrderBy = "RsvClassSortNumber";
                }
            }

            if (struc.WellType > 0)
            {
                addFieldToWhereClause<Int32>("WellType", sb, struc.WellType);
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", WellType";
                }
                else
                {
                    TempOrderBy = "WellType";
                }
            }
        }
        #endregion Private Methods

        #region Private Table Methods
        /// <summary>
        /// Runs from both constructors and sets every piece of per-table SQL text and metadata that
        /// the base class and the methods here use.
        /// </summary>
        void setupSqlStatements()
        {
            // The numeric table id comes from TableIdCl by table name, and the SQL below reads and
            // writes the Cases.Cases table.
            TableId = TableIdCl.TableId("CaseCases");
            TableName = "CaseCases";
            // Thirty-seven columns, indexed 0 to 36, that fillWorkStruct reads by position. Column
            // 6 is an empty string literal, and columns 34 and 35 are constants, not stored
            // values.
            baseSelect = "select CaseCaseId,  ClassSortNumber, RsvClassSortNumber, RsvCatSortNumber,\r\n" +
                         " CorpConventionId, Label, '', CaseGUID,\r\n" +
                         " WellType, CaseType, CorpCurrencyId,\r\n" +
                         " Field, Reservoir, County,\r\n" +
                         " State, Country, OperatorName,\r\n" +
                         " Well, BaseApiCode, Latitude,\r\n" +
                         " Longitude, Location, Gradient,\r\n" +
                         " TubingInnerDiameter, TotalDepth, Azimuth,\r\n" +
                         " GasGather, OilGather, Area,\r\n" +
                         " SpudDate, LateralLength, TrueVerticalDepth, OnShore, DeepWater, -1[IsIncremental], cast(0 as bit), majorPhaseId\r\n" + 
                         "  from Cases.Cases";

            // Used by buildFkSelect. The primary-key default below is kept separately for the base
            // class.
            DefaultOrderBy = " order by CaseCaseId";

            PkDefaultOrderBy = " order by CaseCaseId";

            // Single-key and range filters whose parameter names (InCaseCaseId, StartCaseCaseId,
            // EndCaseCaseId) must match the names the base class binds.
            defaultWhere = "  where (CaseCaseId = @InCaseCaseId)";

            defaultRange = " where (CaseCaseId >= @StartCaseCaseId and CaseCaseId <= @EndCaseCaseId)";

            // Set-based insert that copies every row of the table-valued parameter @InTable into
            // Cases.Cases. CaseCaseId is not in the column list, so the database assigns new ids.
            InsertRowsSql = @"insert into Cases.Cases(RsvClassSortNumber, RsvCatSortNumber, CorpConventionId, 
Label, WellType, CaseType, 
CorpCurrencyId, Field, Reservoir, County, 
State, Country, OperatorName, Well, 
BaseApiCode, Latitude, Longitude, Location, 
Gradient, TubingInnerDiameter, TotalDepth, Azimuth, 
GasGather, OilGather, Area, SpudDate, 
LateralLength, TrueVerticalDepth, OnShore, DeepWater) 
select inTbl.RsvClassSortNumber, inTbl.RsvCatSortNumber, inTbl.CorpConventionId, 
inTbl.Label, inTbl.WellType, inTbl.CaseType, 
inTbl.CorpCurrencyId, inTbl.Field, inTbl.Reservoir, inTbl.County, 
inTbl.State, inTbl.Country, inTbl.OperatorName, inTbl.Well, 
inTbl.BaseApiCode, inTbl.Latitude, inTbl.Longitude, inTbl.Location, 
inTbl.Gradient, inTbl.TubingInnerDiameter, inTbl.TotalDepth, inTbl.Azimuth, 
inTbl.GasGather, inTbl.OilGather, inTbl.Area, inTbl.SpudDate, 
inTbl.LateralLength, inTbl.TrueVerticalDepth, OnShore,DeepWater from @InTable as inTbl";


            // Set-based update that joins the table-valued parameter on CaseCaseId, so only rows
            // whose ids exist in both are changed.
            UpdateRowsSql = @"update Cases.Cases
 set RsvClassSortNumber = inTbl.RsvClassSortNumber, RsvCatSortNumber = inTbl.RsvCatSortNumber, 
CorpConventionId = inTbl.CorpConventionId, Label = inTbl.Label, 
WellType = inTbl.WellType, 
CaseType = inTbl.CaseType, CorpCurrencyId = inTbl.CorpCurrencyId, 
Field = inTbl.Field, Reservoir = inTbl.Reservoir, 
County = inTbl.County, State = inTbl.State, 
Country = inTbl.Country, OperatorName = inTbl.OperatorName, 
Well = inTbl.Well, BaseApiCode = inTbl.BaseApiCode, 
Latitude = inTbl.Latitude, Longitude = inTbl.Longitude, 
Location = inTbl.Location, Gradient = inTbl.Gradient, 
TubingInnerDiameter = inTbl.TubingInnerDiameter, TotalDepth = inTbl.TotalDepth, 
Azimuth = inTbl.Azimuth, GasGather = inTbl.GasGather, 
OilGather = inTbl.OilGather, Area = inTbl.Area, 
SpudDate = inTbl.SpudDate, LateralLength = inTbl.LateralLength, 
TrueVerticalDepth = inTbl.TrueVerticalDepth,
OnShore = inTbl.OnShore, DeepWater = inTbl.DeepWater
from Cases.Cases
 inner join @inTable inTbl on 
Cases.Cases.CaseCaseId = inTbl.CaseCaseId";

            // Set-based delete by the CaseCaseId values in the table parameter. deleteAllFromList
            // compares the affected count with the number of ids it sent.
            DeleteRowsSql = @"delete Cases.Cases
 from Cases.Cases
 inner join @inTable inTbl on 
Cases.Cases.CaseCaseId = inTbl.CaseCaseId";
            // Built last, after the table name and SQL text are set.
            buildTableSchema();
        }

        /// <summary>
        /// ClearRows empties the shared data table first so rows from an earlier batch are not sent
        /// again. Then only rows in Insert status are added and sent with InsertRowsSql.
        /// </summary>
        void insertAllFromList()
        {
            // Add the newly inserted rows to the data table
            PhdAdoClass.ClearRows();
            addListToTable(RecordStatus.Insert, 0);

            // Special table types must be used that correspond to the
            // user defined db type.
            PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);
        }

        /// <summary>
        /// Same flow as insertAllFromList for rows in Change status, sent with UpdateRowsSql.
        /// </summary>
        void updateAllFromList()
        {
            // Add the updated rows to the data table
            PhdAdoClass.ClearRows();
            addListToTable(RecordStatus.Change);

            // Special table types must be used that correspond to the
            // user defined db type.
            PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
        }

        /// <summary>
        /// Copies each work-list row with the given status into the data table, passing
        /// autoColNumber to the insert-row builder; the other overload uses the plain row builder.
        /// </summary>
        void addListToTable(RecordStatus stat, int autoColNumber)
        {
            for (var i = 0; i < workList.Count; ++i)
            {
                // If the status is needed then add it to the list
                if (workList[i].Status == stat)
                {
                    // Add the list row to the datatable row
                    addInsertRowToTable(workList[i], autoColNumber);
                }
            }
        }

        /// <summary>
        /// Same filter as the overload above, but each match is added with addRowToTable.
        /// </summary>
        void addListToTable(RecordStatus stat)
        {
            for (var i = 0; i < workList.Count; ++i)
            {
                // If the status is needed then add it to the list
                if (workList[i].Status == stat)
                {
                    // Add the list row to the datatable row
                    addRowToTable(workList[i]);
                }
            }
        }

        /// <summary>
        /// Sends the ids of every row in WorkList.DeletedList, which ListChangeEventHandler fills
        /// when a row's status becomes Delete.
        /// </summary>
        void deleteAllFromList()
        {
            var numDeleted = 0;

            PhdAdoClass.ClearRows();
            // Build a data table for the database delete which
            // puts all the deleted record id into the data table object.

            numDeleted += WorkList.DeletedList.Count;

            // Only the key goes into each row, through addDeleteToRowTable.
            for (var i = 0; i < WorkList.DeletedList.Count; ++i)
            {
                // Add the list row to the datatable row
                addDeleteToRowTable(WorkList.DeletedList[i]);
            }

            // Special table types must be used that correspond to the
            // user defined db type.
            if (PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql) != numDeleted)
            {
                // For example, 3 queued ids with 2 rows reported deleted throw here, and
                // DeletedList keeps all 3 because the clear below is skipped.
                throw new PhdDbException("Number of rows do not match");
            }

            // Cleared only after a matching count, so the same ids are not sent again on the next
            // setAll.
            WorkList.DeletedList.Clear();
        }
        #endregion Private Database Methods

        #region Read Write Members
        /// <summary>
        /// Decodes the current reader row into the shared workStruct, reading through PhdAdoClass;
        /// any swap of PhdAdoClass by the caller also changes the source of these values.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // Ordinals must follow the column order of baseSelect exactly, including the unnamed
            // '' column at 6 and the constant columns at 34 and 35. Adding or moving a column in
            // the select shifts every later index here.
            workStruct.CaseCaseId = PhdAdoClass.GetInt32(0);
            workStruct.ClassSortNumber = PhdAdoClass.GetInt32(1);
            workStruct.RsvClassSortNumber = PhdAdoClass.GetInt32(2);
            workStruct.RsvCatSortNumber = PhdAdoClass.GetInt32(3);
            workStruct.CorpConventionId = PhdAdoClass.GetInt32(4);
            // Text columns are trimmed, so trailing padding from fixed-width columns does not
            // reach the struct. CaseGUID at index 7 is read without trimming.
            workStruct.Label = PhdAdoClass.GetString(5).Trim();
            workStruct.nameWithExtension = PhdAdoClass.GetString(6).Trim();
            workStruct.CaseGUID = PhdAdoClass.GetString(7);
            workStruct.WellType = PhdAdoClass.GetInt32(8);
            workStruct.CaseType = PhdAdoClass.GetInt32(9);
            workStruct.CorpCurrencyId = PhdAdoClass.GetInt32(10);
            workStruct.Field = PhdAdoClass.GetString(11).Trim();
            workStruct.Reservoir = PhdAdoClass.GetString(12).Trim();
            workStruct.County = PhdAdoClass.GetString(13).Trim();
            workStruct.State = PhdAdoClass.GetString(14).Trim();
            workStruct.Country = PhdAdoClass.GetString(15).Trim();
            workStruct.OperatorName = PhdAdoClass.GetString(16).Trim();
            workStruct.Well = PhdAdoClass.GetString(17).Trim();
            workStruct.BaseApiCode = PhdAdoClass.GetString(18).Trim();
            workStruct.Latitude = PhdAdoClass.GetDouble(19);
            workStruct.Longitude = PhdAdoClass.GetDouble(20);
            workStruct.Location = PhdAdoClass.GetString(21).Trim();
            workStruct.Gradient = PhdAdoClass.GetDouble(22);
            workStruct.TubingInnerDiameter = PhdAdoClass.GetDouble(23);
            workStruct.TotalDepth = PhdAdoClass.GetDouble(24);
            workStruct.Azimuth = PhdAdoClass.GetDouble(25);
            workStruct.GasGather = PhdAdoClass.GetString(26).Trim();
            workStruct.OilGather = PhdAdoClass.GetString(27).Trim();
            workStruct.Area = PhdAdoClass.GetDouble(28);
            workStruct.LateralLength = PhdAdoClass.GetDouble(30);
            workStruct.TrueVerticalDepth = PhdAdoClass.GetDouble(31);
            workStruct.OnShore = PhdAdoClass.GetBoolean(32);
            workStruct.DeepWater = PhdAdoClass.GetBoolean(33);

            // Column 34 is the constant -1 aliased IsIncremental in baseSelect, so rows read
            // through this select always get isIncremental false. Any value above zero is treated
            // as true.
            if (PhdAdoClass.GetInt32(34) > 0)
            {
                workStruct.isIncremental = true;
            }
            else
            {
                workStruct.isIncremental = false;
            }

            // Column 35 is the constant cast(0 as bit) in baseSelect, so this is false for every
            // row read through that select.
            workStruct.LinkedByGeneralInfo = PhdAdoClass.GetBoolean(35);
            // The last column of baseSelect. The select and this method must keep the same length,
            // or this read goes past the end of the row.
            workStruct.MajorPhaseId = PhdAdoClass.GetInt32(36);
        }

        /// <summary>
        /// Takes the lock and runs the ado overload on PhdAdoClass. Because the lock is re-entrant,
        /// this also works when called from setById under the lock.
        /// </summary>
        public CaseCasesStruc insertRow(CaseCasesStruc struc)
        {
            var retStruc = new CaseCasesStruc();
            lock (lockObj)
            {
                retStruc = insertRow(struc, PhdAdoClass);
            }
            return retStruc;
        }

        /// <summary>
        /// Same wrapper pattern for updates; actualCaseId is passed through unchanged.
        /// </summary>
        public CaseCasesStruc updateRow(CaseCasesStruc struc, int actualCaseId)
        {
            var retStruc = new CaseCasesStruc();
            lock (lockObj)
            {
                retStruc = updateRow(struc, PhdAdoClass, actualCaseId);
            }
            return retStruc;
        }

        /// <summary>
        /// Same wrapper pattern for the private ado deleteRow.
        /// </summary>
        public void deleteRow(CaseCasesStruc struc)
        {
            lock (lockObj)
            {
                deleteRow(struc, PhdAdoClass);
            }
        }

        /// <summary>
        /// Inserts one row through the Ins_CaseCases procedure on the given ado and returns the
        /// struc marked Clean with its new id. Any non-positive id marks the ado transaction failed
        /// and throws.
        /// </summary>
        public CaseCasesStruc insertRow(CaseCasesStruc struc, IPhdAdo ado)
        {
            // The current local time is sent as one of the procedure's arguments, and is followed
            // in the array by a literal 0.
            var t = DateTime.Now;
            int newId = 0;
            CaseCasesStruc retStruc = new CaseCasesStruc();

            // Index 33 is the position of newId in the argument array, where the output value
            // comes back. The array has 34 items, so adding an argument before newId moves that
            // index.
            newId = ado.callSpOut<int>("Ins_CaseCases",
                                new object[] {
                                currentUser.ProjectId, currentUser.ScenarioId,
                                struc.RsvClassSortNumber, struc.RsvCatSortNumber, struc.CorpConventionId,
                                struc.Label, struc.WellType, struc.CaseType, struc.CorpCurrencyId,
                                struc.Field, struc.Reservoir, struc.County, struc.State, struc.Country,
                                struc.OperatorName, struc.Well, struc.BaseApiCode, struc.Latitude, struc.Longitude, struc.Location,
                                struc.Gradient, struc.TubingInnerDiameter, struc.TotalDepth, struc.Azimuth, struc.GasGather, struc.OilGather,
                                struc.Area, struc.LateralLength, struc.TrueVerticalDepth, struc.OnShore, struc.DeepWater, t, 0, newId }, 33);

            // Get the identity for phdAdoClass and create a new object for the work list
            if (newId > 0)
            {

                // The returned value carries the new id and Clean status. This method does not add
                // the row to the work list; the caller decides where it goes.
                retStruc = struc;
                retStruc.NextInsertedId = 0;
                retStruc.Status = RecordStatus.Clean;
                retStruc.CaseCaseId = newId;

                // Records the newest identity on the base class for later reference.
                LastAutoInc = newId;
            }
            else
            {
                // Flags the transaction so the connection owner's end-of-transaction handling sees
                // the failure before the exception unwinds.
                ado.TransactionError = true;
                throw new PhdDbException("Insert failed, Identity column was not returned.");
            }

            return retStruc;
        }

        /// <summary>
        /// Updates one case through the cases.Update_cases stored procedure, then writes the clean
        /// result back into the work list.
        /// </summary>
        public CaseCasesStruc updateRow(CaseCasesStruc struc, IPhdAdo ado, int actualCaseId)
        {
            var sqlTxt = "cases.Update_cases";

            var retStruc = new CaseCasesStruc();
            // A null or empty Field or Reservoir is replaced with the text "Find Default" before
            // it is sent, and the returned struc carries that text too.
            if (struc.Field == null || struc.Field == string.Empty)
            {
                struc.Field = @"Find Default";
            }

            if (struc.Reservoir == null || struc.Reservoir == string.Empty)
            {
                struc.Reservoir = @"Find Default";
            }

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = sqlTxt;


            ado.clearParameters();

            ado.AddInputParameter<int>("InScenId", currentUser.ScenarioId);
            ado.AddInputParameter<int>("inCurrentQualifierId", currentUser.PRMSQualifierId);
            ado.AddInputParameter<int>("InClassSortNumber", struc.ClassSortNumber);
            ado.AddInputParameter<int>("InRsvClassSortNumber", struc.RsvClassSortNumber);
            ado.AddInputParameter<int>("InRsvCatSortNumber", struc.RsvCatSortNumber);
            ado.AddInputParameter<int>("InCorpConventionId", struc.CorpConventionId);
            ado.AddInputParameter<string>("InLabel", struc.Label);
            ado.AddInputParameter<int>("InWellType", struc.WellType);
            ado.AddInputParameter<int>("InCaseType", struc.CaseType);
            ado.AddInputParameter<int>("InCorpCurrencyId", struc.CorpCurrencyId);
            ado.AddInputParameter<string>("InField", struc.Field);
            ado.AddInputParameter<string>("InReservoir", struc.Reservoir);
            ado.AddInputParameter<string>("InCounty", struc.County);
            ado.AddInputParameter<string>("InState", struc.State);
            ado.AddInputParameter<string>("InCountry", struc.Country);
            ado.AddInputParameter<string>("InOperatorName", struc.OperatorName);
            ado.AddInputParameter<string>("InWell", struc.Well);
            ado.AddInputParameter<string>("InBaseApiCode", struc.BaseApiCode);
            ado.AddInputParameter<double>("InLatitude", struc.Latitude);
            ado.AddInputParameter<double>("InLongitude", struc.Longitude);
            ado.AddInputParameter<string>("InLocation", struc.Location);
            ado.AddInputParameter<double>("InGradient", struc.Gradient);
            ado.AddInputParameter<double>("InTubingInnerDiameter", struc.TubingInnerDiameter);
            ado.AddInputParameter<double>("InTotalDepth", struc.TotalDepth);
            ado.AddInputParameter<double>("InAzimuth", struc.Azimuth);
            ado.AddInputParameter<string>("InGasGather", struc.GasGather);
            ado.AddInputParameter<string>("InOilGather", struc.OilGather);
            ado.AddInputParameter<double>("InArea", struc.Area);
            ado.AddInputParameter<double>("InLateralLength", struc.LateralLength);
            ado.AddInputParameter<double>("InTrueVerticalDepth", struc.TrueVerticalDepth);
            ado.AddInputParameter<bool>("InOnShore", struc.OnShore);
            ado.AddInputParameter<bool>("inDeepWater", struc.DeepWater);
            ado.AddInputParameter<int>("inMajorPhaseId", struc.MajorPhaseId);
            // A positive actualCaseId chooses the row to update instead of the struc's own id. For
            // example, struc.CaseCaseId 12 with actualCaseId 40 updates case 40 using struc's
            // values.
            if (actualCaseId > 0)
            {
                ado.AddInputParameter<int>("IncaseCaseId", actualCaseId);
            }
            else
            {
                ado.AddInputParameter<int>("IncaseCaseId", struc.CaseCaseId);
            }

            // No affected-row count is checked, so an update that matches no row still returns a
            // Clean struc.
            ado.ExecuteNonQuery();

            retStruc = struc;
            retStruc.Status = RecordStatus.Clean;
            // The clean copy is written through the work list's indexer, keyed by the struc that
            // was passed in.
            workList[struc] = retStruc;

            return retStruc;
        }

        /// <summary>
        /// Deletes one case by id with a parameterised statement on the given ado, and removes it
        /// from WorkList only if at least one row was deleted, so a missing row stays in the list.
        /// </summary>
        void deleteRow(CaseCasesStruc struc, IPhdAdo ado)
        {
            var sqlTxt = @"delete from Cases.Cases
         where(caseCaseId = @InCaseCaseId)";

            try
            {
                ado.clearParameters();

                ado.AddInputParameter<Int32>("InCaseCaseId", struc.CaseCaseId);

                if (ado.ExecuteNonQuery(sqlTxt) > 0)
                {
                    WorkList.Remove(struc);
                }
            }
            catch (PhdDbException e)
            {
                // Marks the ado transaction failed, then rethrows with only the message.
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }
        }


        /// <summary>
        /// Called when a row is added to the work list: it stamps the list's NextInsertedId onto
        /// the row, raises CaseCasesListChanged and marks the list dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, CaseCasesStruc data)
        {
            data.NextInsertedId = workList.NextInsertedId;
            var evData = new PhdDbEventArgs<CaseCasesStruc>(data, "CaseCasesList");
            evMgr.Fire(CaseCasesEvEnum.CaseCasesListChanged, this, evData);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Called when a row changes: it raises the changed event, and a row now in Delete status
        /// is queued by saveToDeleted for the next deleteAllFromList.
        /// </summary>
        protected override void ListChangeEventHandler(object sender, CaseCasesStruc data)
        {
            var evData = new PhdDbEventArgs<CaseCasesStruc>(data, "CaseCasesList");
            evMgr.Fire(CaseCasesEvEnum.CaseCasesListChanged, this, evData);

            // This is the link between marking a row for deletion in memory and the set-based
            // delete in setAll.
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }

            workList.ListDirty = true;
        }

        /// <summary>
        /// Raises the separate deleted event and marks the list dirty; the row is not queued for
        /// deletion here.
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, CaseCasesStruc data)
        {
            var evData = new PhdDbEventArgs<CaseCasesStruc>(data, "CaseCasesList");
            evMgr.Fire(CaseCasesEvEnum.CaseCasesListDeleted, this, evData);
            workList.ListDirty = true;
        }
        #endregion Read Write Members
                
        #region Loader Utility
        /// <summary>
        /// A delete row holds only the key, which is all that DeleteRowsSql joins on.
        /// </summary>
        protected void addDeleteToRowTable(CaseCasesStruc struc)
        {
            addRowToTable(
                new object[] { 
					struc.CaseCaseId 
				}
            );
        }

        /// <summary>
        /// Values are positional, so their order is tied to the data-table columns that
        /// buildTableSchema defines and to the column names that InsertRowsSql reads from the table
        /// type.
        /// </summary>
        protected void addInsertRowToTable(CaseCasesStruc struc, int autoColNumber)
        {
            addRowToTable(
                new object[] { 
					struc.CaseCaseId, 
					struc.RsvClassSortNumber, 
					struc.RsvCatSortNumber, 
					struc.CorpConventionId, 
					struc.Label, 
					struc.WellType, 
					struc.CaseType, 
					struc.CorpCurrencyId, 
					struc.Field, 
					struc.Reservoir, 
					struc.County, 
					struc.State, 
					struc.Country, 
					struc.OperatorName, 
					struc.Well, 
					struc.BaseApiCode, 
					struc.Latitude, 
					struc.Longitude, 
					struc.Location, 
					struc.Gradient, 
					struc.TubingInnerDiameter, 
					struc.TotalDepth, 
					struc.Azimuth, 
					struc.GasGather, 
					struc.OilGather, 
					struc.Area, 
					struc.LateralLength, 
					struc.TrueVerticalDepth, 
					struc.OnShore
				}, autoColNumber
            );
        }

        /// <summary>
        /// Positional row used for updates, with the same values in the same order as the insert
        /// row but without autoColNumber.
        /// </summary>
        protected void addRowToTable(CaseCasesStruc struc)
        {
            addRowToTable(
                new object[] { 
					struc.CaseCaseId, 
					struc.RsvClassSortNumber, 
					struc.RsvCatSortNumber, 
					struc.CorpConventionId, 
					struc.Label, 
					struc.WellType, 
					struc.CaseType, 
					struc.CorpCurrencyId, 
					struc.Field, 
					struc.Reservoir, 
					struc.County, 
					struc.State, 
					struc.Country, 
					struc.OperatorName, 
					struc.Well, 
					struc.BaseApiCode, 
					struc.Latitude, 
					struc.Longitude, 
					struc.Location, 
					struc.Gradient, 
					struc.TubingInnerDiameter, 
					struc.TotalDepth, 
					struc.Azimuth, 
					struc.GasGather, 
					struc.OilGather, 
					struc.Area, 
					struc.LateralLength, 
					struc.TrueVerticalDepth, 
					struc.OnShore
				}
            );
        }

        /// <summary>
        /// Defines the in-memory data table that holds batched rows before UpdateRows or DeleteRows
        /// sends them. The columns are created in the order listed.
        /// </summary>
        protected void buildTableSchema()
        {
            createDataTable("CaseCases");
            // CaseCaseId is the only column built with the extra true argument.
            buildTableSchema("CaseCaseId", "int", true);
            buildTableSchema("RsvClassSortNumber", "int");
            buildTableSchema("RsvCatSortNumber", "int");
            buildTableSchema("CorpConventionId", "int");
            buildTableSchema("Label", "string");
            buildTableSchema("WellType", "int");
            buildTableSchema("CaseType", "int");
            buildTableSchema("CorpCurrencyId", "int");
            buildTableSchema("Field", "string");
            buildTableSchema("Reservoir", "string");
            buildTableSchema("County", "string");
            buildTableSchema("State", "string");
            buildTableSchema("Country", "string");
            buildTableSchema("OperatorName", "string");
            buildTableSchema("Well", "string");
            buildTableSchema("BaseApiCode", "string");
            buildTableSchema("Latitude", "double");
            buildTableSchema("Longitude", "double");
            buildTableSchema("Location", "string");
            buildTableSchema("Gradient", "double");
            buildTableSchema("TubingInnerDiameter", "double");
            buildTableSchema("TotalDepth", "double");
            buildTableSchema("Azimuth", "double");
            buildTableSchema("GasGather", "string");
            buildTableSchema("OilGather", "string");
            buildTableSchema("Area", "double");
            buildTableSchema("SpudDate", "DateTime");
            buildTableSchema("LateralLength", "double");
            buildTableSchema("TrueVerticalDepth", "double");
            buildTableSchema("OnShore", "bool");
        }

        /// <summary>
        /// Loads the table's data through dbo.import_CaseCases by table name.
        /// </summary>
        public void ImportData()
        {
            try
            {
                // Unlike the other methods, this opens the connection without first checking its
                // state.
                PhdAdoClass.openConnection();

                PhdAdoClass.ImportTable(TableName, "dbo.import_CaseCases");
            }
            catch (PhdDbException e)
            {
                throw new PhdDbException(e.Message);
            }
            finally
            {
                // Closes the connection whether or not this method opened it, so a caller's open
                // connection on PhdAdoClass is closed as well.
                PhdAdoClass.closeConnection();
            }
        }
        #endregion Loader Utility
    }
    #endregion CaseCasesClass
}
