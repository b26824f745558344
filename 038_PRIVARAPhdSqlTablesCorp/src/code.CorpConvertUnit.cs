/*
 * Loads, looks up and saves rows of the Corp.ConvertBaseUnit table, each linking a
 * CorpConvertBaseId to a ToUnit with a ConvertFactor and a ConvertExpression. PrepRead either
 * selects every row, ordered by base id and target unit, or one row by ConvertUnitId. doTheRead →
 * ReadRows → PrimeOrdinals and fillWorkStruct then replace the cached workList with that result.
 * Writes go setAll or setById → SetRow → UpsertTable → SetupUpdate, and setAll deletes marked rows
 * before writing the rest in list order. lockObj serializes each instance, and a static singleton
 * sits alongside per-DAL instances.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Corp.ConvertBaseUnit contains units and conversions
    /// </summary>
    public class CorpConvertUnitClass : phdSqlBaseTable<CorpConvertUnitStruc>
    {
        /// <summary>
        /// Guards workList and PhdAdoClass command state. Because C# locks are re-entrant,
        /// doTheRead can take it again inside getAll and getByPk.
        /// </summary>
        private object lockObj;
        /// <summary>
        /// Created for every instance in setupSqlStatements, with both arguments -1.
        /// </summary>
        public SequenceGenerator seqGenerator;

        /// <summary>
        /// Create a singleton for this class
        /// </summary>
        private readonly static CorpConvertUnitClass instance = new CorpConvertUnitClass();
        /// <summary>
        /// Access method for the singleton
        /// </summary>
        public static CorpConvertUnitClass CorpConvertUnitClassInstance
        {
            get
            {
                // The same object for every caller, so its cached workList and lock are shared by
                // all code using the singleton.
                return instance;
            }
        }

        /// <summary>
        /// Create a new instance of this class
        /// </summary>
        /// <param name="dalLabel">Use this DAL for database calls</param>
        public static CorpConvertUnitClass CorpConvertUnitClassNewInstance(string dalLabel)
        {
            // Each call builds a separate instance with its own lockObj, so its calls never wait
            // on the singleton's lock.
            return new CorpConvertUnitClass(dalLabel);
        }
        /// <summary>
        ///		Default constructor
        /// </summary>
        internal CorpConvertUnitClass()
            : base()
        {
            // setupSqlStatements runs before lockObj is assigned, so nothing it calls may take the
            // lock.
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        ///		Constructor for setting the dal label
        /// </summary>
        /// <param name="dalLabel">
        ///		The label for the app.confg entry that specifies DAL library info
        ///	</param>
        internal CorpConvertUnitClass(string dalLabel)
            : base(dalLabel)
        {
            // Same order as the default constructor, but the base class receives dalLabel.
            setupSqlStatements();
            lockObj = new object();
        }

        #region primeClusterFields
        /// <summary>
        ///		Prime the lookup fields for this cluster key
        /// </summary>
        /// 
        /// <param name="inCorpConvertBaseId"><see cref="CorpConvertBaseId"/></param>
        /// <param name="inToUnit"><see cref="ToUnit"/></param>
        /// <returns>
        ///		The Prime Struc
        ///	</returns>
        public virtual CorpConvertUnitStruc primeClusterFields(int inCorpConvertBaseId, int inToUnit)
        {
            // Builds a cleared probe carrying only the cluster key, CorpConvertBaseId and ToUnit,
            // the same two columns the full read orders by. Nothing is read from the database.
            CorpConvertUnitStruc primeStruc = new CorpConvertUnitStruc();
            primeStruc.Clear();
            primeStruc.CorpConvertBaseId = inCorpConvertBaseId;
            primeStruc.ToUnit = inToUnit;
            return primeStruc;
        }
        #endregion

        #region getAll
        public override phdBaseListCl<CorpConvertUnitStruc> getAll()
        {
            lock (lockObj)
            {
                // Re-queries every row, ordered by CorpConvertBaseId and then ToUnit, and returns
                // workList, which this read has just refilled.
                PrepRead();
                doTheRead();
            }
            return workList;
        }
        #endregion

        #region getByPk
        /// <summary>
        /// Unlike getAll, this reads only the row whose ConvertUnitId matches, yet it still refills
        /// workList and returns it. After the call the cached list holds zero or one row instead of
        /// the full table. Example: looking up ConvertUnitId 7 on a cache of 40 rows leaves only
        /// row 7, or an empty list if no row has that id.
        /// </summary>
        public override phdBaseListCl<CorpConvertUnitStruc> getByPk(CorpConvertUnitStruc struc)
        {
            lock (lockObj)
            {
                PrepRead(struc.ConvertUnitId);
                doTheRead();
            }
            return workList;
        }
        #endregion

        #region primePkFields
        /// <summary>
        ///		Prime the PkFields
        /// </summary>
        /// <param name="inConvertUnitId"><see cref="ConvertUnitId"/></param>
        /// <returns>
        ///		The Prime Struc
        ///	</returns>
        public CorpConvertUnitStruc primePkFields(int inConvertUnitId)
        {
            // The probe holds only ConvertUnitId, the one field getByPk reads from its argument.
            CorpConvertUnitStruc primeStruc = new CorpConvertUnitStruc();
            primeStruc.Clear();
            primeStruc.ConvertUnitId = inConvertUnitId;
            return primeStruc;
        }
        #endregion

        #region setAll
        public override void setAll()
        {
            CorpConvertUnitStruc wrkStruc = new CorpConvertUnitStruc();
            bool opened = false;
            lock (lockObj)
            {
                try
                {
                    // Starts a write connection. opened is handed back to CloseConn in the finally
                    // block with the same true flag.
                    opened = OpenConn(true);
                    // Runs before the loop, so Delete-status rows are already removed from
                    // workList and never reach SetRow.
                    DeleteByPk();
                    // Every remaining row goes to SetRow, which writes only Insert and Change
                    // rows. Inserts and changes therefore go out in list order, not changes first.
                    for (int pos = 0; pos < workList.Count; pos++)
                    {
                        wrkStruc = workList[pos];
                        SetRow(ref wrkStruc);
                        // Stores the struc SetRow updated back at its position, so the list holds
                        // its Clean status and any new ConvertUnitId.
                        workList[pos] = wrkStruc;
                    }
                }
                catch (Exception e)
                {
                    // Flags the shared PhdAdoClass as failed before rethrowing with only the
                    // original message.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }
                finally
                {
                    CloseConn(opened, true);
                }
            }
        }
        #endregion

        #region setById
        /// <summary>
        /// Saves one caller-supplied record with the same lock and connection handling as setAll.
        /// It returns the struc after SetRow has set its status and, for an insert, its new id. Any
        /// status other than Insert or Change returns it unchanged with no statement run.
        /// </summary>
        public override CorpConvertUnitStruc setById(CorpConvertUnitStruc struc)
        {
            bool opened = false;
            lock (lockObj)
            {
                try
                {
                    opened = OpenConn(true);
                    SetRow(ref struc);
                }
                catch (Exception e)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }
                finally
                {
                    CloseConn(opened, true);
                }
            }
            return struc;
        }
        #endregion

        #region SetRow
        private void SetRow(ref CorpConvertUnitStruc struc)
        {
            // An Insert takes the id the upsert returns, a Change keeps its ConvertUnitId and
            // drops the returned value, and any other status writes nothing.
            switch (struc.Status)
            {
                case RecordStatus.Insert:
                    struc.ConvertUnitId = UpsertTable(ref struc, PhdAdoClass);
                    break;
                case RecordStatus.Change:
                    UpsertTable(ref struc, PhdAdoClass);
                    break;
            }
        }
        #endregion

        #region DeleteByPk
        private void DeleteByPk()
        {
            // Collects ids from DeletedList and from workList rows still marked Delete into one
            // comma-separated list. Example: DeletedList id 3 plus a workList row 15 marked Delete
            // give "delete from Corp.ConvertBaseUnit where ConvertUnitId in (3, 15);". With no ids
            // no statement runs, but DeletedList is still cleared.
            StringBuilder pKeys = new StringBuilder();
            for (int idx = 0; idx < workList.DeletedList.Count; idx++)
            {
                if (pKeys.Length > 0)
                {
                    pKeys.Append(", ");
                }
                pKeys.Append(workList.DeletedList[idx].ConvertUnitId.ToString());
            }
            // Walks backwards so RemoveAt never shifts a row that is still to be visited.
            for (int idx = workList.Count - 1; idx >= 0; idx--)
            {
                if (workList[idx].Status == RecordStatus.Delete)
                {
                    if (pKeys.Length > 0)
                    {
                        pKeys.Append(", ");
                    }
                    pKeys.Append(workList[idx].ConvertUnitId.ToString());
                    workList.RemoveAt(idx);
                }
            }
            if (pKeys.Length > 0)
            {
                PhdAdoClass.clearParameters();
                PhdAdoClass.CmdType = CommandType.Text;
                PhdAdoClass.CmdText = "delete from Corp.ConvertBaseUnit where ConvertUnitId in ("
                            + pKeys.ToString() + ");";
                PhdAdoClass.ExecuteNonQuery();
            }
            workList.DeletedList.Clear();
        }
        #endregion

        #region SetupUpdate
        /// <summary>
        ///		Setup the parameters for the Update
        /// </summary>
        /// <param name="struc">
        ///		The struct to update
        ///	</param>
        private void SetupUpdate(CorpConvertUnitStruc struc, IPhdAdo phdAdo)
        {
            // Clears leftover read or earlier upsert parameters, then adds these in a fixed order
            // with outAutoId last.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inConvertUnitId", struc.ConvertUnitId);
            phdAdo.AddInputParameter<int>("inCorpConvertBaseId", struc.CorpConvertBaseId);
            phdAdo.AddInputParameter<int>("inToUnit", struc.ToUnit);
            phdAdo.AddInputParameter<double>("inConvertFactor", struc.ConvertFactor);
            phdAdo.AddInputParameter<string>("inConvertExpression", struc.ConvertExpression);
            phdAdo.AddOutputParameter<int>("outAutoId");
        }
        #endregion

        #region UpsertTable
        /// <summary>
        ///		Update the table for the given struc
        /// </summary>
        /// <param name="struc">
        ///		The struc to update
        ///	</param>
        private int UpsertTable(ref CorpConvertUnitStruc struc, IPhdAdo phdAdo)
        {
            SetupUpdate(struc, phdAdo);
            // Parameters.Count - 1 picks the last parameter SetupUpdate added, outAutoId, whose
            // value becomes the returned id. The count comes from PhdAdoClass, the object every
            // SetRow call passes as phdAdo.
            int currentId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement, CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1);
            // Marks the row Clean once the statement has returned without throwing.
            struc.Status = RecordStatus.Clean;
            return currentId;
        }
        #endregion

        #region PrepRead
        private void PrepRead()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            // The ccu alias must match the one given to BuildSelectStatment in setupSqlStatements.
            PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " order by ccu.CorpConvertBaseId, ccu.toUnit; ";
        }
        /// <summary>
        /// 	Read by Id
        /// <see cref="CorpConvertUnitStruc.ConvertUnitId"/>
        ///	</summary>
        private void PrepRead(int inId)
        {
            // Clearing first drops any parameters left from an earlier command before the id is
            // bound as inId. The id is passed as a parameter, not written into the statement text.
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inId", inId);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " where ccu.ConvertUnitId = @inId; ";
        }
        #endregion

        #region ReadRows
        private void ReadRows()
        {
            PhdAdoClass.ExecuteReader();
            // Ordinals come from the open result set, so they are looked up after ExecuteReader.
            // They are stored in static CorpConvertUnitConst fields that every instance shares,
            // and each read resets them.
            this.PrimeOrdinals();
            while (PhdAdoClass.Read())
            {
                this.fillWorkStruct();
                workList.Add(workStruct);
            }
        }
        #endregion

        #region fillWorkStruct
        /// <summary>
        ///		Fill the work structure with the current data
        ///	</summary>
        protected override void fillWorkStruct()
        {
            // Builds a fresh struc for each row, reads ConvertFactor as a double and trims
            // ConvertExpression.
            workStruct = new CorpConvertUnitStruc();
            workStruct.ConvertUnitId = PhdAdoClass.GetInt32(CorpConvertUnitConst.ConvertUnitIdPos);
            workStruct.CorpConvertBaseId = PhdAdoClass.GetInt32(CorpConvertUnitConst.CorpConvertBaseIdPos);
            workStruct.ToUnit = PhdAdoClass.GetInt32(CorpConvertUnitConst.ToUnitPos);
            workStruct.ConvertFactor = PhdAdoClass.GetDouble(CorpConvertUnitConst.ConvertFactorPos);
            workStruct.ConvertExpression = PhdAdoClass.GetString(CorpConvertUnitConst.ConvertExpressionPos).Trim();
        }
        #endregion

        #region PrimeOrdinals
        /// <summary>
        ///		Prime all the postition constants from the reader
        ///	</summary>
        private void PrimeOrdinals()
        {
            CorpConvertUnitConst.ConvertUnitIdPos = PhdAdoClass.GetOrdinal("ConvertUnitId");
            CorpConvertUnitConst.CorpConvertBaseIdPos = PhdAdoClass.GetOrdinal("CorpConvertBaseId");
            CorpConvertUnitConst.ToUnitPos = PhdAdoClass.GetOrdinal("ToUnit");
            CorpConvertUnitConst.ConvertFactorPos = PhdAdoClass.GetOrdinal("ConvertFactor");
            CorpConvertUnitConst.ConvertExpressionPos = PhdAdoClass.GetOrdinal("ConvertExpression");
        }
        #endregion

        /// <summary>
        ///		Read the correct rows from the CorpConvertUnit table
        ///		and return the result
        ///	</summary>
        private void doTheRead()
        {
            bool opened = false;
            lock (lockObj)
            {
                // WorkList is cleared before the connection opens, and read errors are rethrown
                // with the table name and the original exception as the inner exception.
                WorkList.Clear();
                try
                {
                    opened = OpenConn(false);
                    this.ReadRows();
                }
                catch (Exception e)
                {
                    throw new Exception("Unable to read the CorpConvertUnit table.", e);
                }
                finally
                {
                    CloseConn(opened, false);
                }
            }
        }

        #region setupSqlStatements
        private void setupSqlStatements()
        {
            // Table "ConvertUnit", schema "corp" and alias "ccu" feed both generated statements.
            // Both PrepRead overloads append clauses that depend on the ccu alias.
            TableName = "ConvertUnit";
            try
            {
                // BaseSelect and UpsertStatement, used by the read and write paths, come from
                // these two builds. A failure is rethrown with only its message.
                this.PhdSqlCode.BuildSelectStatment(this.TableName, "corp", "ccu");
                this.PhdSqlCode.BuildUpsertStatment(this.TableName, "corp", "ccu");
            }
            catch (System.Exception e)
            {
                throw new System.Exception(e.Message);
            }
            this.buildTableSchema();
            this.seqGenerator = new SequenceGenerator(-1, -1);
        }
        #endregion

        #region create Events

        /// <summary>
        /// fires the ChangeEvent using the type of the struc
        /// </summary>
        /// <param name="data">the data to be used in the fire event</param>
        /// <see cref="CorpConvertUnitEvEnum"/>
        protected override void ListAddEventHandler(object sender, CorpConvertUnitStruc data)
        {
            // Each list handler fires its own CorpConvertUnitEvEnum event tagged with the list
            // name CorpConvertUnitList, then sets ListDirty on workList.
            PhdDbEventArgs<CorpConvertUnitStruc> args =
                        new PhdDbEventArgs<CorpConvertUnitStruc>(data, @"CorpConvertUnitList");
            evMgr.Fire(CorpConvertUnitEvEnum.CorpConvertUnitListAdded, this, args);
            workList.ListDirty = true;
        }

        /// <summary>
        /// fires the ChangeEvent using the type of the struc
        /// </summary>
        /// <param name="data">the data to be used in the fire event</param>
        /// <see cref="CorpConvertUnitEvEnum"/>
        protected override void ListChangeEventHandler(object sender, CorpConvertUnitStruc data)
        {
            PhdDbEventArgs<CorpConvertUnitStruc> args =
                        new PhdDbEventArgs<CorpConvertUnitStruc>(data, @"CorpConvertUnitList");
            evMgr.Fire(CorpConvertUnitEvEnum.CorpConvertUnitListChanged, this, args);
            // A row whose status has become Delete is also handed to saveToDeleted.
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        /// <summary>
        /// fires the ChangeEvent using the type of the struc
        /// </summary>
        /// <param name="data">the data to be used in the fire event</param>
        /// <see cref="CorpConvertUnitEvEnum"/>
        protected override void ListDeleteEventHandler(object sender, CorpConvertUnitStruc data)
        {
            PhdDbEventArgs<CorpConvertUnitStruc> args =
                        new PhdDbEventArgs<CorpConvertUnitStruc>(data, @"CorpConvertUnitList");
            evMgr.Fire(CorpConvertUnitEvEnum.CorpConvertUnitListDeleted, this, args);
            workList.ListDirty = true;
        }

        #endregion

        #region dataTable

        /// <summary>
        ///		Build the table schema for a data table
        /// </summary>
        protected void buildTableSchema()
        {
            // Describes a DataTable named CorpConvertUnit with the five struc columns plus
            // RowAction. Only ConvertUnitId is given the third argument true.
            this.createDataTable("CorpConvertUnit");
            this.buildTableSchema("ConvertUnitId", "int", true);
            this.buildTableSchema("CorpConvertBaseId", "int");
            this.buildTableSchema("ToUnit", "int");
            this.buildTableSchema("ConvertFactor", "double");
            this.buildTableSchema("ConvertExpression", "string");
            this.buildTableSchema("RowAction", "int");
        }
        #endregion
    }
}
