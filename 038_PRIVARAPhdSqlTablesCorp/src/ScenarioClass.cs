/*
 * Reads and writes scenario records, each with its settings, in SQL Server through a shared
 * data-access object held in PhdAdoClass. A read runs one select that joins Corp.Scenario to
 * corp.ScenarioSettings and left-joins corp.LinkedScenarios to flag in-use rows, then maps each
 * row into workList through column ordinals looked up per read. A write goes one row at a time:
 * SetRow picks a parameterized delete or the Corp.Upsert_Scenario stored procedure by
 * RecordStatus, and the procedure receives the scenario and its settings as two one-row
 * table-valued parameters built in DataTables. Every public read and write holds lockObj, because
 * the command text, parameters, workList and both DataTables are instance state that each call
 * rewrites. The list event handlers fire scenario events, mark the list dirty and record deleted
 * items for setAll.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Concrete table class for scenarios; it takes connection handling, workList and the list
    /// event hooks from phdSqlBaseTable and adds the scenario SQL, row mapping and upsert logic.
    /// </summary>
    public class ScenarioClass: phdSqlBaseTable<ScenarioStruc>
    {
        // static instance of the class -- singleton stuff
        private static readonly ScenarioClass instance = new ScenarioClass();

        // read-only property accessor -- singleton stuff
        public static ScenarioClass ScenarioClassInstance
        {
            get
            {
                // The shared instance comes from the parameterless constructor, so no data-access
                // label or ado object is passed to it here.
                return instance;
            }
        }

        /// <summary>
        /// Return an ScenarioClass instance associated with the passed Data Access Layer label.
        /// </summary>
        /// <param name="dalLabel">The data access layer label.</param>
        /// <returns>The constructed ScenarioClass.</returns>
        public static ScenarioClass ScenarioClassNewInstance(string dalLabel)
        {
            // Each call builds a separate instance with its own lockObj and DataTables, so it
            // shares no state with ScenarioClassInstance.
            return new ScenarioClass(dalLabel);
        }

        /// <summary>
        /// Base select for every read; PrepRead appends either an order by or a where clause. The
        /// ss_CorpScenarioId alias keeps the settings key apart from cs.CorpScenarioId so
        /// GetOrdinal can find each one. The left join makes InUse 1 when any LinkedScenarios row
        /// names this label as its parent, and distinct folds the repeated rows that several such
        /// children would otherwise produce into one.
        /// </summary>
        private string selectWithSettings =
            @"select distinct cs.CorpScenarioId, cs.Label, cs.abbr, cs.DoNotDelete,
               ss.CorpScenarioId [ss_CorpScenarioId], ss.ReportDate, ss.ReportingPeriod,
               ss.StartOfPeriod, ss.MaxEcoYears, ss.PrimaryDiscount,
               ss.DiscountDate, ss.DiscountingMethod, ss.DiscountsPerYear,               
               ss.CashAccrual,
               ss.ScenarioNotes, ss.ReportNotes, 
               case when (ls.ParentLabel is not null) then 1 else 0 end [InUse],
               ss.InflationModelId
        from Corp.Scenario cs
        inner join corp.ScenarioSettings ss on 
          ss.CorpScenarioId = cs.CorpScenarioId
        left outer join corp.LinkedScenarios ls on 
          ls.ParentLabel = cs.Label";
            // for when we need to pull the settings too.

        // we will ensure thread safety in our interactions with the SQL Server tables

        /// <summary>
        /// Basic constructor
        /// </summary>
        internal ScenarioClass()
        {
            // Sets TableName and a fresh sequence generator; all three constructors repeat this
            // pair before creating the lock.
            setupSqlStatements();
            // Each instance gets its own lock, so two instances never block each other, even if
            // they use the same data-access object.
            lockObj = new object();
        }

        /// <summary>
        /// Constructs an instance from a provided Data Access layer class.
        /// </summary>
        /// <param name="ado">The Data Access layer to associate with this instance.</param>
        internal ScenarioClass(IPhdAdo ado)
        {
            setupSqlStatements();
            lockObj = new object();
            // Uses the supplied data-access object directly instead of resolving one from a label.
            PhdAdoClass = ado;
        }

        /// <summary>
        /// Constructs an instance from a provided Data Access layer class.
        /// </summary>
        /// <param name="dalLabel">The label associated with the Data Access layer to associate with this instance.</param>
        internal ScenarioClass(string dalLabel) :
            base(dalLabel)
        {
            // base(dalLabel) runs before this body, so the base class finishes its data-access
            // setup before the SQL and lock are prepared.
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// Return all the items in the table.
        /// </summary>
        /// <returns>All the items in the table.</returns>
        public override phdBaseListCl<ScenarioStruc> getAll()
        {
            lock (lockObj)
            {
                // PrepRead only sets command text and parameters on the shared PhdAdoClass;
                // doTheRead has to follow inside the same lock so no other thread can replace the
                // command in between.
                PrepRead();
                // doTheRead takes lockObj again; C# locks are reentrant for the thread that holds
                // them, so this nested lock does not deadlock.
                doTheRead();
            }
            // Returns this instance's workList, which the next read on the instance clears and
            // refills.
            return workList;
        }

        /// <summary>
        /// Returns an item identified by the passed in search structure.
        /// </summary>
        /// <param name="struc">The structure used to isolate a specific item.</param>
        /// <returns>The requested data</returns>
        public override phdBaseListCl<ScenarioStruc> getByPk(ScenarioStruc struc)
        {
            lock (lockObj)
            {
                // Only CorpScenarioId of the passed structure is used (primePkFields builds such a
                // key-only structure); an unknown id returns an empty list because doTheRead
                // clears the list first.
                PrepRead(struc.CorpScenarioId);
                doTheRead();
            }
            return workList;
        }

        /// <summary>
        /// Builds a search key for getByPk: a cleared structure that carries only the given id.
        /// </summary>
        public ScenarioStruc primePkFields(int inCorpScenarioId)
        {
            ScenarioStruc retStruc = new ScenarioStruc();
            retStruc.Clear();
            retStruc.CorpScenarioId = inCorpScenarioId;
            return retStruc;
        }

        public override phdBaseListCl<ScenarioStruc> getByLabel(ScenarioStruc struc)
        {
            // Delegates to the string overload using the structure's label member.
            return getByLabel(struc.label);
        }

        public virtual phdBaseListCl<ScenarioStruc> getByLabel(string inLabel)
        {
            bool weOpenedIt = false;

            lock (lockObj)
            {
                // Filters by an exact label match through the @inLabel parameter; the read below
                // repeats doTheRead's steps inline.
                PrepRead(inLabel);
                // WorkList is cleared inside the lock here, as in doTheRead.
                WorkList.Clear();
                try
                {
                    // The flag from OpenConn is handed to CloseConn in finally, so closing is
                    // decided by whether this call did the opening, whether ReadRows succeeds or
                    // throws.
                    weOpenedIt = OpenConn();
                    ReadRows();
                }
                catch (Exception e)
                {
                    // Wraps any read failure in a message naming the table and keeps the original
                    // as the inner exception.
                    throw new Exception("Unable to read the Corp.Scenario table.", e);
                }
                finally
                {
                    CloseConn(weOpenedIt);
                }
            }
            return WorkList;
        }

        /// <summary>
        /// Set all items in the data store base on the current contents of this object.
        /// </summary>
        public override void setAll()
        {
            ScenarioStruc strct = new ScenarioStruc(); 
            bool weOpenedIt = false;

            lock (lockObj)
            {
                try
                {
                    // OpenConn(true) and the matching CloseConn(weOpenedIt, true) in finally
                    // bracket every write of the batch; the true arguments are used only in
                    // setAll.
                    weOpenedIt = OpenConn(true);

                    // Items in DeletedList are removed by primary key first;
                    // ListChangeEventHandler puts an item there when its status becomes Delete.
                    for (int i = 0; i < workList.DeletedList.Count; i++)
                    {
                        deleteByPk(workList.DeletedList[i]);
                    }

                    // Three passes over workList follow in a fixed order: rows marked Delete, then
                    // Change, then Insert.
                    for (int i = 0; i < workList.Count; i++)
                    {
                        strct = workList[i];
                        if (strct.Status == RecordStatus.Delete)
                        {
                            SetRow(ref strct);
                        }
                    }

                    for (int i = 0; i < workList.Count; i++)
                    {
                        strct = workList[i];
                        if (strct.Status == RecordStatus.Change)
                        {
                            SetRow(ref strct);
                        }
                    }
                    
                    for (int i = 0; i < workList.Count; i++)
                    {
                        strct = workList[i];
                        // In the insert pass, UpsertTable returns the id produced by the stored
                        // procedure and SetRow stores it in CorpScenarioId.
                        if (strct.Status == RecordStatus.Insert)
                        {
                            SetRow(ref strct);
                        }
                    }
                    // DeletedList is cleared only after every pass succeeds; if any write throws,
                    // the list keeps its items.
                    workList.DeletedList.Clear();
                }
                catch (Exception e)
                {
                    // Flags the error on the shared data-access object before rethrowing; only the
                    // message text goes into the new exception.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }
                finally
                {
                    CloseConn(weOpenedIt, true);
                }
            }
        }

        /// <summary>
        /// Update the data store with the passed in structure contents.  
        /// </summary>
        /// <param name="struc">The structure containing the data to be stored.</param>
        public override ScenarioStruc setById(ScenarioStruc struc)
        {
            bool weOpenedIt = false;

            lock (lockObj)
            {
                try
                {
                    // Single-row write using the plain OpenConn; the row's Status decides whether
                    // it is inserted, updated, deleted or left alone.
                    weOpenedIt = OpenConn();

                    SetRow(ref struc);
                }
                catch (Exception e)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }
                finally
                {
                    CloseConn(weOpenedIt);
                }
            }
            // After an upsert the returned structure has Status Clean, and an insert also carries
            // the new CorpScenarioId; a delete leaves the status unchanged.
            return struc;
        }

        private void SetRow(ref ScenarioStruc struc)
        {
            // Clean and any other status fall to default and do nothing, so writing an unchanged
            // row has no effect.
            switch (struc.Status)
            {
                case RecordStatus.Insert:
                    // For an insert the returned output id becomes the key; for Change the return
                    // value is discarded.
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

        private void deleteByPk(ScenarioStruc struc)
        {
            PhdAdoClass.clearParameters();
            // The parameter is added without the @ prefix, and the SQL below refers to it as
            // @inCorpScenarioId; this statement deletes only the Corp.Scenario row.
            PhdAdoClass.AddInputParameter("inCorpScenarioId", struc.CorpScenarioId);

            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from Corp.Scenario where (CorpScenarioId = @inCorpScenarioId);";

            try
            {
                PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to delete Corp. Scenario record using the Primary Key.", e);
            }
        }

        private int UpsertTable(ref ScenarioStruc struc, IPhdAdo phdAdo)
        {
            // FillTables reloads both DataTables with just this structure, so each call sends
            // exactly one scenario row and one settings row.
            FillTables(struc);
            phdAdo.clearParameters();

            // Table-valued parameters need SqlDbType.Structured and a TypeName, so the command is
            // cast to SqlCommand to reach those SqlParameter properties; the cast throws
            // InvalidCastException if the command is any other type.
            SqlCommand cmd = (SqlCommand)phdAdo.Command;

            cmd.Parameters.AddWithValue("@inScenTable", scenarioTable);
            // AddWithValue appends, so Count - 1 is the index of the parameter just added; the
            // same pattern repeats for every parameter below.
            int pos = cmd.Parameters.Count - 1;
            cmd.Parameters[pos].SqlDbType = SqlDbType.Structured;
            cmd.Parameters[pos].TypeName = "dbo.CorpScenarioType";

            cmd.Parameters.AddWithValue("@inSettingsTable", settingsTable);
            pos = cmd.Parameters.Count - 1;
            cmd.Parameters[pos].SqlDbType = SqlDbType.Structured;
            cmd.Parameters[pos].TypeName = "corp.ScenarioSettingsType";

            // The row's RecordStatus is sent as an int, so the procedure can tell an insert from
            // an update.
            cmd.Parameters.AddWithValue("@inRowAction", (int)struc.Status);
            pos = cmd.Parameters.Count - 1;
            cmd.Parameters[pos].Direction = ParameterDirection.Input;
            cmd.Parameters[pos].SqlDbType = SqlDbType.Int;

            // The output parameter is added last, which is why outPos below is Count - 1; adding
            // another parameter after it would shift that index.
            cmd.Parameters.AddWithValue("@outAutoId", 0);
            pos = cmd.Parameters.Count - 1;
            cmd.Parameters[pos].Direction = ParameterDirection.Output;
            cmd.Parameters[pos].SqlDbType = SqlDbType.Int;


            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "Corp.Upsert_Scenario";

            // The index of @outAutoId is passed as outPos, and the int returned here is what
            // SetRow stores as the new id on insert.
            int retVal = phdAdo.ExecuteNonQueryOut("Corp.Upsert_Scenario", cmdType: CommandType.StoredProcedure, 
                                                   outPos: phdAdo.Command.Parameters.Count - 1);

            // The row is marked Clean only after the call returns; if the call throws, its status
            // stays as it was.
            struc.Status = RecordStatus.Clean;
            return retVal;
        }

        /// <summary>
        /// Prepare for a read of all data in the table.
        /// </summary>
        private void PrepRead()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            // Unfiltered read, sorted by label.
            PhdAdoClass.CmdText = selectWithSettings + " order by cs.Label; ";
        }

        private void PrepRead(string inLabel)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inLabel", inLabel);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = selectWithSettings + " where (cs.Label = @inLabel)";
        }

        private void PrepRead(int inId)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inId", inId);
            PhdAdoClass.CmdType = CommandType.Text;
            // Read by primary key through the @inId parameter.
            PhdAdoClass.CmdText = selectWithSettings + " where (cs.CorpScenarioId = @inId)";
        }

        private void ReadRows()
        {
            PhdAdoClass.ExecuteReader();
            // Ordinals are looked up again after every ExecuteReader and stored in the static
            // ScenarioConst members, which fillWorkStruct then reads for each row.
            PrimeOrdinals();
            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                // fillWorkStruct creates a new ScenarioStruc for each row before it is added here.
                workList.Add(workStruct);
            }
        }

        protected override void fillWorkStruct()
        {
            workStruct = new ScenarioStruc();
            workStruct.CorpScenarioId = PhdAdoClass.GetInt32(ScenarioConst.CorpScenarioIdPos);
            // Label is then set from this trimmed value too, so OriginalLabel and Label start out
            // equal.
            workStruct.OriginalLabel = PhdAdoClass.GetString(ScenarioConst.LabelPos).Trim();
            workStruct.Label = workStruct.OriginalLabel;
            workStruct.Abbr = PhdAdoClass.GetString(ScenarioConst.AbbrPos).Trim();
            workStruct.DoNotDelete = PhdAdoClass.GetBoolean(ScenarioConst.DoNotDeletePos);
            workStruct.settings = new ScenarioSettingsStruc();
            // Copying the scenario id is equivalent to reading ss_CorpScenarioId, because the
            // inner join requires the two columns to be equal.
            workStruct.settings.CorpScenarioId = workStruct.CorpScenarioId;     // needed by the Settings table join.
            // CashAccrual, DiscountingMethod and ReportingPeriod are read with GetByte and cast
            // straight to their enums, and StartOfPeriod is also read as a byte.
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
            workStruct.settings.InflationModelId = PhdAdoClass.GetInt32(ScenarioConst.InflationModelIdPos);
            // InUse comes from the select's case expression as 1 or 0.
            if (PhdAdoClass.GetInt32(ScenarioConst.InUsePos) > 0)
            {
                // in use by one or more child scenarios.
                workStruct.InUse = true;
            }
            else
            {
                workStruct.InUse = false;
            }
        }

        private void PrimeOrdinals()
        {
            // Every name here has to match a column or alias in selectWithSettings, or GetOrdinal
            // cannot resolve it.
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
            ScenarioConst.DiscountsPerYearPos = PhdAdoClass.GetOrdinal("DiscountsPerYear");
            ScenarioConst.CashAccrualPos = PhdAdoClass.GetOrdinal("CashAccrual");
            ScenarioConst.ScenarioNotesPos = PhdAdoClass.GetOrdinal("ScenarioNotes");
            ScenarioConst.ReportNotesPos = PhdAdoClass.GetOrdinal("ReportNotes");
            ScenarioConst.InUsePos = PhdAdoClass.GetOrdinal("InUse");
            ScenarioConst.InflationModelIdPos = PhdAdoClass.GetOrdinal("InflationModelId");
        }

        /// <summary>
        /// Do the reading via the PhdAdo class.
        /// </summary>
        private void doTheRead()
        {
            bool weOpenedIt = false;
 
            lock (lockObj)
            {
                // The list is cleared before reading, so results never mix with an earlier read,
                // and an empty result leaves it empty.
                WorkList.Clear();
                try
                {
                    weOpenedIt = OpenConn();
                    ReadRows();
                }
                catch (Exception e)
                {
                    throw new Exception("Unable to read the CorpScenario table.", e);
                }
                finally
                {
                    CloseConn(weOpenedIt);
                }
            }
        }

        private void setupSqlStatements()
        {
            TableName = "CorpScenario";
            // Each instance receives its own SequenceGenerator.
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        protected override void ListAddEventHandler(object sender, ScenarioStruc data)
        {
            PhdDbEventArgs<ScenarioStruc> args = new PhdDbEventArgs<ScenarioStruc>(data, "CorpScenarioList");
            evMgr.Fire<ScenarioEvEnum, PhdDbEventArgs<ScenarioStruc>>(ScenarioEvEnum.ScenarioListAdded, this, args);
            // Any added item marks the list dirty after its event has fired.
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, ScenarioStruc data)
        {
            PhdDbEventArgs<ScenarioStruc> args = new PhdDbEventArgs<ScenarioStruc>(data, "CorpScenarioList");
            evMgr.Fire<ScenarioEvEnum, PhdDbEventArgs<ScenarioStruc>>(ScenarioEvEnum.ScenarioListChanged, this, args);
            if (data.Status == RecordStatus.Delete)
            {
                // A change to Delete status copies the item into the deleted list, which setAll
                // processes before its three passes.
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, ScenarioStruc data)
        {
            PhdDbEventArgs<ScenarioStruc> args = new PhdDbEventArgs<ScenarioStruc>(data, "CorpScenarioList");
            evMgr.Fire<ScenarioEvEnum, PhdDbEventArgs<ScenarioStruc>>(ScenarioEvEnum.ScenarioListDeleted, this, args);
            workList.ListDirty = true;
        }

        protected void buildTableSchema()
        {
            // Built on the first upsert by FillTables; the column order here fixes the indices 0
            // to 3 that AddScenarioRow writes.
            scenarioTable = new System.Data.DataTable("CorpScenario");
            buildTableSchema("CorpScenarioId", "int", ref scenarioTable);
            buildTableSchema("Label", "string", ref scenarioTable);
            buildTableSchema("Abbr", "string", ref scenarioTable);
            buildTableSchema("DoNotDelete", "bool", ref scenarioTable);
            // settingsTable is created together with scenarioTable, which is why FillTables checks
            // only scenarioTable for null.
            MakeSettingsTable();
        }

        private void FillTables(ScenarioStruc struc)
        {
            if (scenarioTable == null)
            {
                buildTableSchema();
            }
            // Both tables are emptied before the new rows are added, so rows from an earlier
            // upsert are never sent again.
            scenarioTable.Rows.Clear();
            settingsTable.Rows.Clear();

            AddScenarioRow(struc);
            AddSettingRow(struc);
        }

        private void AddScenarioRow(ScenarioStruc struc)
        {
            System.Data.DataRow row = scenarioTable.NewRow();

            row[0] = struc.CorpScenarioId;
            row[1] = struc.label;
            if (struc.Abbr == null)
            {
                // A null Abbr is replaced with an empty string on the structure itself, not just
                // in the row.
                struc.Abbr = string.Empty;
            }
            row[2] = struc.Abbr;
            // DoNotDelete is always sent as false, whatever value the structure holds.
            row[3] = false;
            scenarioTable.Rows.Add(row);

        }

        private void AddSettingRow(ScenarioStruc struc)
        {
            System.Data.DataRow row = settingsTable.NewRow();

            // Indices 0 to 13 follow the column order set up in MakeSettingsTable.
            row[0] = struc.settings.CorpScenarioId;
            row[1] = struc.label;
            row[2] = struc.settings.ReportDate;
            row[3] = (int)struc.settings.ReportingPeriod;
            // A StartOfPeriod outside 1 to 12 is sent as 1 while the structure keeps its value;
            // for example 6 is sent as 6, but 0 or 13 are sent as 1.
            if ((struc.settings.StartOfPeriod >= 1) && (struc.settings.StartOfPeriod <= 12))
            {
                row[4] = struc.settings.StartOfPeriod;
            }
            else
            {
                row[4] = 1;
            }
            // A non-positive MaxEcoYears becomes 50 in both the structure and the row; for example
            // 0 or -3 become 50, while 30 is kept.
            if (struc.settings.MaxEcoYears <= 0) { struc.settings.MaxEcoYears = 50; }
            row[5] = struc.settings.MaxEcoYears;
            row[6] = struc.settings.PrimaryDiscount;
            row[7] = struc.settings.DiscountDate;
            row[8] = (int)struc.settings.DiscountingMethod;
            // A DiscountsPerYear outside 1 to 365 is sent as 1 with the structure unchanged; for
            // example 12 is sent as 12, but 0 or 400 are sent as 1.
            if ((struc.settings.DiscountsPerYear >= 1) && (struc.settings.DiscountsPerYear <= 365))
            {
                row[9] = struc.settings.DiscountsPerYear;
            }
            else
            {
                row[9] = 1;
            }
            // Any CashAccrual value other than End_of_Month or Mid_Month is stored as Mid_Month and
            // written back into the struct.
            if ((struc.settings.CashAccrual != CashAccrualEnum.End_of_Month) &&
                 (struc.settings.CashAccrual != CashAccrualEnum.Mid_Month))
            {
                struc.settings.CashAccrual = CashAccrualEnum.Mid_Month;
            }
            row[10] = (int)struc.settings.CashAccrual;
            row[11] = struc.settings.ScenarioNotes;
            row[12] = struc.settings.ReportNotes;
            row[13] = struc.settings.InflationModelId;

            settingsTable.Rows.Add(row);
        }

        private void MakeSettingsTable()
        {
            // The column order here fixes the row indices that AddSettingRow writes.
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

        /// <summary>
        /// Guards every read and write made through this instance.
        /// </summary>
        private object lockObj;

        // table for scenario is larger than the fields in the structure...
        private DataTable scenarioTable;
        public SequenceGenerator seqGenerator;

        /// <summary>
        /// Cache for the settings data.
        /// </summary>
        public ScenarioSettingsStruc settings;
        /// <summary>
        /// Created together with scenarioTable by buildTableSchema and refilled by FillTables for
        /// each upsert.
        /// </summary>
        private DataTable settingsTable;
    }

}
