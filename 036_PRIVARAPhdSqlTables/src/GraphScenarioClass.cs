/*
 * Maps rows of phdGrp.scenarios to GraphScenarioStruc records and writes changed records back
 * through the ado layer's IUD_GraphScenario calls. Reads build a where clause from the struc's key
 * or cluster fields, let the base class build the select, fill a list through BaseExecuteReader
 * and pass it to MergeLists. Writes stage rows in the ado work table through addRowToIUDTable,
 * then send them in one IUD call. PhdAdoClass, TempOrderBy, LastAutoInc and workStruct are shared
 * per instance and touched only under lockObj. The overloads that take an IPhdAdo swap it in and
 * put the previous one back afterwards.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

using PRIVARA.PhdSql.Framework.Dal;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
    public class GraphScenarioClass : phdSqlBaseTable<GraphScenarioStruc>
    {
        /// <summary>
        /// Shared instance built when the type initialises, so its SQL text and table schema are
        /// set up once for every caller of GraphScenarioClassInstance.
        /// </summary>
        private static readonly GraphScenarioClass instance = new GraphScenarioClass();
        /// <summary>
        /// Per-instance monitor; C# locks are re-entrant, so the orderBy overloads can call getByPk
        /// or getByCluster while already holding it.
        /// </summary>
        private object lockObj;

        public static GraphScenarioClass GraphScenarioClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns a separate instance bound to dalLabel, with its own lock, work list and ado
        /// state, unconnected to the shared instance.
        /// </summary>
        public static GraphScenarioClass GraphScenarioClassNewInstance(string dalLabel)
        {
            return new GraphScenarioClass(dalLabel);
        }

        public int NextInsertedId
        {
            get
            {
                return WorkList.NextInsertedId;
            }
        }

        // constructors
        internal GraphScenarioClass() :base()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        internal GraphScenarioClass(string dalLabel) :base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }


        // getAll
        public override phdBaseListCl<GraphScenarioStruc> getAll()
        {
            // If Clear leaves GraphScenarioId below zero, buildPkWhereClause adds no filter and
            // the select returns every row.
            GraphScenarioStruc s = new GraphScenarioStruc();
            s.Clear();
            return getByPk(s);
        }


        // getById
        public virtual phdBaseListCl<GraphScenarioStruc> getById(GraphScenarioStruc struc)
        {
            return getByPk(struc);
        }


        // getByPk
        public override phdBaseListCl<GraphScenarioStruc> getByPk(GraphScenarioStruc struc)
        {
            phdBaseListCl<GraphScenarioStruc> myList = new phdBaseListCl<GraphScenarioStruc>();

            lock (lockObj)
            {
                // Parameters from the previous query on this ado object are dropped before the new
                // where clause adds its own.
                this.PhdAdoClass.clearParameters();

                this.buildPkSelectStatement(this.buildPkWhereClause(struc));

                try
                {
                    this.BaseExecuteReader(myList);

                    // The freshly read rows are passed to MergeLists before the same list is
                    // returned to the caller.
                    MergeLists(myList);
                }
                catch (PhdDbException pde)
                {
                    // Callers receive a new PhdDbException that carries only the original message.
                    throw new PhdDbException(pde.Message);
                }
            }

            return myList;
        }


        public virtual phdBaseListCl<GraphScenarioStruc> getByPk(GraphScenarioStruc struc, string orderBy)
        {
            phdBaseListCl<GraphScenarioStruc> myList;

            lock (lockObj)
            {
                // TempOrderBy is read while the nested getByPk builds its statement, then reset to
                // empty so later queries fall back to the default order.
                this.TempOrderBy = orderBy;

                myList = this.getByPk(struc);

                this.TempOrderBy = String.Empty;
            }

            return myList;
        }


        /// <summary>
        /// Builds a key-only struc for getByPk; primePkFields(42) yields a where clause on
        /// GraphScenarioId 42.
        /// </summary>
        public virtual GraphScenarioStruc primePkFields(int inGraphScenarioId)
        {
            GraphScenarioStruc struc = new GraphScenarioStruc();

            struc.Clear();

            struc.GraphScenarioId = inGraphScenarioId;

            return struc;
        }


        // getByCluster
        public override phdBaseListCl<GraphScenarioStruc> getByCluster(GraphScenarioStruc struc)
        {
            phdBaseListCl<GraphScenarioStruc> myList = new phdBaseListCl<GraphScenarioStruc>();

            lock (lockObj)
            {
                this.PhdAdoClass.clearParameters();

                this.buildClusterSelectStatement(this.buildClusterWhereClause(struc));

                try
                {
                    this.BaseExecuteReader(myList);

                    MergeLists(myList);
                }
                catch (PhdDbException pde)
                {
                    throw new PhdDbException(pde.Message);
                }
            }

            return myList;
        }

        internal virtual phdBaseListCl<GraphScenarioStruc> getByCluster(IPhdAdo ado, GraphScenarioStruc struc)
        {
            phdBaseListCl<GraphScenarioStruc> myList;

            lock (lockObj)
            {
                // The caller's ado runs the query; the finally block restores the instance's own
                // ado even when the query throws.
                IPhdAdo savedAdo = this.PhdAdoClass;

                this.PhdAdoClass = ado;

                try
                {
                    myList = this.getByCluster(struc);
                }
                finally
                {
                    this.PhdAdoClass = savedAdo;
                }
            }

            return myList;
        }

        /// <summary>
        /// Reads from a cursor the caller has already opened on ado: each row is copied into
        /// workStruct by fillWorkStruct and added to the list, and the saved ado is put back after
        /// the last row.
        /// </summary>
        internal phdBaseListCl<GraphScenarioStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<GraphScenarioStruc> myList = new phdBaseListCl<GraphScenarioStruc>();

            lock (lockObj)
            {
                IPhdAdo savedAdo = PhdAdoClass;
                PhdAdoClass = ado;

                while (PhdAdoClass.Read())
                {
                    this.fillWorkStruct();

                    myList.AddFromRead(workStruct);
                }

                PhdAdoClass = savedAdo;
            }

            return myList;
        }

        public virtual phdBaseListCl<GraphScenarioStruc> getByCluster(GraphScenarioStruc struc, string orderBy)
        {
            phdBaseListCl<GraphScenarioStruc> myList;

            lock (lockObj)
            {
                // Same pattern as the getByPk overload: TempOrderBy applies to this one query and
                // is cleared afterwards.
                this.TempOrderBy = orderBy;

                myList = this.getByCluster(struc);

                this.TempOrderBy = String.Empty;
            }

            return myList;
        }


        /// <summary>
        /// Returns a cleared struc; the caller sets whichever of CaseCaseId, GraphId or
        /// CorpScenarioId should filter, each needing a value above zero.
        /// </summary>
        public virtual GraphScenarioStruc primeClusterFields()
        {
            GraphScenarioStruc struc = new GraphScenarioStruc();

            struc.Clear();

            return struc;
        }


        // setById
        public override GraphScenarioStruc setById(GraphScenarioStruc struc)
        {
            // The connection is opened here only if it was closed, and closed in finally only if
            // this call opened it, so a caller's open connection stays open.
            bool openedCn = false;
            GraphScenarioStruc loopVarStruc = new GraphScenarioStruc();

            string id = "IUD_GraphScenarioTable";

            lock (lockObj)
            {
                try
                {
                    if (this.PhdAdoClass.State != System.Data.ConnectionState.Open)
                    {
                        this.PhdAdoClass.openConnection();
                        openedCn = true;
                    }

                    // Clearing the work table first means only this record is sent to the IUD
                    // call.
                    this.PhdAdoClass.ClearRows();

                    this.addRowToIUDTable(struc);

                    // Inserts use IUD_TableWithId, whose return value is kept in LastAutoInc and
                    // copied into GraphScenarioId below, so the caller gets the generated key
                    // back.
                    if (struc.Status == RecordStatus.Insert)
                    {
                        this.LastAutoInc = this.PhdAdoClass.IUD_TableWithId("IUD_GraphScenario", id);
                    }
                    else
                    {
                        this.PhdAdoClass.IUD_Table("IUD_GraphScenario", id);
                    }

                    loopVarStruc = struc;

                    // A Clean struc stages no row, so the IUD call then receives an empty work
                    // table.
                    if (struc.Status == RecordStatus.Insert)
                    {
                        loopVarStruc.GraphScenarioId = this.LastAutoInc;
                    }

                    // Marking the record Clean makes setAll and addRowToIUDTable skip it on later
                    // saves.
                    loopVarStruc.Status = RecordStatus.Clean;
                }
                catch (PhdDbException pde)
                {
                    throw new PhdDbException(pde.Message);
                }
                finally
                {
                    if (openedCn)
                    {
                        this.PhdAdoClass.closeConnection();
                    }
                }
            }

            return loopVarStruc;
        }

        /// <summary>
        /// Rows are staged in this instance's work table but executed on the caller's ado, passed
        /// as InTable; this overload neither opens nor closes a connection, leaving that to the
        /// owner of ado.
        /// </summary>
        internal virtual GraphScenarioStruc setById(IPhdAdo ado, GraphScenarioStruc struc)
        {
            GraphScenarioStruc loopVarStruc = new GraphScenarioStruc();

            lock (lockObj)
            {
                try
                {
                    this.PhdAdoClass.ClearRows();

                    this.addRowToIUDTable(struc);

                    if (struc.Status == RecordStatus.Insert)
                    {
                        this.LastAutoInc = ado.IUD_TableWithId("IUD_GraphScenario", "InTable", this.PhdAdoClass.WorkTable);
                    }
                    else
                    {
                        ado.IUD_Table("IUD_GraphScenario", "InTable", this.PhdAdoClass.WorkTable, true);
                    }

                    loopVarStruc = struc;

                    if (struc.Status == RecordStatus.Insert)
                    {
                        loopVarStruc.GraphScenarioId = this.LastAutoInc;
                    }

                    loopVarStruc.Status = RecordStatus.Clean;
                }
                catch (PhdDbException pde)
                {
                    throw new PhdDbException(pde.Message);
                }
            }

            return loopVarStruc;
        }



        //setAll
        public override void setAll()
        {
            // Saves every pending change in one IUD call: each non-Clean row in the work list plus
            // each row in DeletedList.
            bool openedCn = false;

            string id = "IUD_GraphScenario";

            lock (lockObj)
            {
                try
                {
                    if (this.PhdAdoClass.State != System.Data.ConnectionState.Open)
                    {
                        this.PhdAdoClass.openConnection();
                        openedCn = true;
                    }

                    this.PhdAdoClass.ClearRows();

                    for (int i = 0; i < workList.Count; i++)
                    {
                        if (workList[i].Status != RecordStatus.Clean)
                        {
                            this.addRowToIUDTable(this.workList[i]);
                        }
                    }

                    // Deleted rows sit in DeletedList rather than the main list, so they are
                    // staged separately; their Status tells the IUD call what to do with them.
                    for (int i = 0; i < this.WorkList.DeletedList.Count; i++)
                    {
                        addRowToIUDTable(this.workList.DeletedList[i]);
                    }

                    this.PhdAdoClass.IUD_Table("IUD_GraphScenario", id);
                }
                catch (PhdDbException pde)
                {
                    // The ado is flagged with TransactionError before rethrowing, so a caller
                    // running a wider transaction can see that this save failed.
                    PhdAdoClass.TransactionError = true;

                    throw new PhdDbException(pde.Message);
                }
                finally
                {
                    if (openedCn)
                    {
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        }






        /// <summary>
        /// Stages one record as a six-value row whose last value, Status, fills the RowAction
        /// column built in buildTableSchema; Clean records are skipped. Inserts pass an extra 0 to
        /// addRowToTable, the only difference from the update and delete path.
        /// </summary>
        protected void addRowToIUDTable(GraphScenarioStruc struc)
        {
            if (struc.Status == RecordStatus.Clean)
            {
                return;
            }

            if (struc.Status == RecordStatus.Insert)
            {
                this.addRowToTable(new object[6] { struc.GraphScenarioId, struc.CaseCaseId, struc.GraphId, 
                struc.CorpScenarioId, struc.IsBaseCaseProjection, 
                struc.Status }, 0);
            }
            else
            {
                addRowToTable(new object[6] { struc.GraphScenarioId, struc.CaseCaseId, struc.GraphId, 
                struc.CorpScenarioId, struc.IsBaseCaseProjection, 
                struc.Status });
            }

        }


        private string buildPkWhereClause(GraphScenarioStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Zero counts as a real key here (>= 0), unlike the cluster fields, which need a value
            // above zero.
            if (struc.GraphScenarioId >= 0)
            {
                this.addFieldToWhereClause<int>("GraphScenarioId", sb, struc.GraphScenarioId);
            }

            if (sb.Length > 0)
            {
                // The clause is wrapped in parentheses with surrounding spaces, or left empty when
                // no field was added, so the select builder gets either a full condition or
                // nothing.
                return " (" + sb.ToString() + ") ";
            }
            else
            {
                return String.Empty;
            }
        }

        private string buildClusterWhereClause(GraphScenarioStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Each cluster field filters only when above zero; with CaseCaseId 3, GraphId 0 and
            // CorpScenarioId 5, only CaseCaseId and CorpScenarioId reach the clause.
            if (struc.CaseCaseId > 0)
            {
                this.addFieldToWhereClause<int>("CaseCaseId", sb, struc.CaseCaseId);
            }


            if (struc.GraphId > 0)
            {
                this.addFieldToWhereClause<int>("GraphId", sb, struc.GraphId);
            }


            if (struc.CorpScenarioId > 0)
            {
                this.addFieldToWhereClause<int>("CorpScenarioId", sb, struc.CorpScenarioId);
            }


            if (sb.Length > 0)
            {
                return " (" + sb.ToString() + ") ";
            }
            else
            {
                return String.Empty;
            }
        }


        private void buildFkSelect(StringBuilder sb)
        {
            // A builder holding a single character is treated as empty, and the select falls back
            // to no where clause.
            if (sb.Length > 1)
            {
                this.SqlStr = this.baseSelect + " where (" + sb.ToString() + ")" + this.DefaultOrderBy;
            }
            else
            {
                this.SqlStr = this.baseSelect + this.DefaultOrderBy;
            }
        }


        /// <summary>
        /// Overridable hook for foreign-key filters; here it adds nothing.
        /// </summary>
        protected virtual void addFkToWhereClause(StringBuilder sb, GraphScenarioStruc struc)
        {
            return;
        }


        private void setupSqlStatements()
        {
            this.TableId = TableIdCl.TableId("GraphScenario");

            this.TableName = "GraphScenario";

            // Column order matters: fillWorkStruct reads these five columns by ordinal 0 to 4.
            this.baseSelect = @"select GraphScenarioId, CaseCaseId, GraphId,
 CorpScenarioId, IsBaseCaseProjection
  from phdGrp.scenarios";

            this.DefaultOrderBy = " order by GraphScenarioId";

            this.PkDefaultOrderBy = " order by GraphScenarioId";

            // Parameter names InGraphScenarioId, StartGraphScenarioId and EndGraphScenarioId must
            // match those the base class binds when it uses these clauses.
            this.defaultWhere = @"  where (GraphScenarioId = @InGraphScenarioId)";

            this.defaultRange = @" where (GraphScenarioId >= @StartGraphScenarioId and GraphScenarioId <= @EndGraphScenarioId)";

            // The insert, update and delete SQL stay empty; writes in this class go through the
            // IUD_Table calls instead.
            this.InsertRowsSql = String.Empty;

            this.UpdateRowsSql = String.Empty;

            this.DeleteRowsSql = String.Empty;

            // The work-table schema must be built before addRowToIUDTable stages any row.
            this.buildTableSchema();
        }


        protected override void fillWorkStruct()
        {
            // Ordinals follow the baseSelect column list; reordering either side maps values to
            // the wrong fields.
            this.workStruct.GraphScenarioId = this.PhdAdoClass.GetInt32(0);

            this.workStruct.CaseCaseId = this.PhdAdoClass.GetInt32(1);


            this.workStruct.GraphId = this.PhdAdoClass.GetInt32(2);


            this.workStruct.CorpScenarioId = this.PhdAdoClass.GetInt32(3);


            this.workStruct.IsBaseCaseProjection = this.PhdAdoClass.GetInt32(4);
        }


        protected override void ListAddEventHandler(object sender, GraphScenarioStruc data)
        {
            // A newly added record is stamped with the list's NextInsertedId before listeners see
            // it.
            data.NextInsertedId = this.workList.NextInsertedId;

            PhdDbEventArgs<GraphScenarioStruc> args = new PhdDbEventArgs<GraphScenarioStruc>(data, "GraphScenarioList");

            // Adds and changes both raise GraphScenarioListChanged; only ListDeleteEventHandler
            // raises GraphScenarioListDeleted.
            evMgr.Fire<GraphScenarioEvEnum, PhdDbEventArgs<GraphScenarioStruc>>(GraphScenarioEvEnum.GraphScenarioListChanged, this, args);

            this.workList.ListDirty = true;
        }


        protected override void ListChangeEventHandler(object sender, GraphScenarioStruc data)
        {
            PhdDbEventArgs<GraphScenarioStruc> args = new PhdDbEventArgs<GraphScenarioStruc>(data, "GraphScenarioList");

            evMgr.Fire<GraphScenarioEvEnum, PhdDbEventArgs<GraphScenarioStruc>>(GraphScenarioEvEnum.GraphScenarioListChanged, this, args);

            // Records changed to Delete are copied into DeletedList, which setAll stages for the
            // next save.
            if (data.Status == RecordStatus.Delete)
            {
                this.WorkList.saveToDeleted(data);
            }

            this.workList.ListDirty = true;
        }


        protected override void ListDeleteEventHandler(object sender, GraphScenarioStruc data)
        {
            PhdDbEventArgs<GraphScenarioStruc> args = new PhdDbEventArgs<GraphScenarioStruc>(data, "GraphScenarioList");

            evMgr.Fire<GraphScenarioEvEnum, PhdDbEventArgs<GraphScenarioStruc>>(GraphScenarioEvEnum.GraphScenarioListDeleted, this, args);

            this.workList.ListDirty = true;
        }


        //  ado row management - intermediary
        protected void addRowToTable(GraphScenarioStruc struc)
        {
            // Five-value row without the RowAction value, passed to the base addRowToTable.
            this.addRowToTable(new object[5] { struc.GraphScenarioId, struc.CaseCaseId, struc.GraphId, 
                struc.CorpScenarioId, struc.IsBaseCaseProjection});
        }


        /// <summary>
        /// Six columns in the same order as the values staged by addRowToIUDTable; GraphScenarioId
        /// is the only one passed true, and RowAction receives each record's Status.
        /// </summary>
        protected void buildTableSchema()
        {
            this.createDataTable("GraphScenario");


            this.buildTableSchema("GraphScenarioId", "int", true);

            this.buildTableSchema("CaseCaseId", "int");

            this.buildTableSchema("GraphId", "int");

            this.buildTableSchema("CorpScenarioId", "int");

            this.buildTableSchema("IsBaseCaseProjection", "int");

            this.buildTableSchema("RowAction", "int");
        }



        /// <summary>
        /// Unlike setById, this method opens and closes the connection on every call regardless of
        /// its prior state, and runs outside lockObj.
        /// </summary>
        public void ImportData()
        {
            try
            {
                this.PhdAdoClass.openConnection();

                this.PhdAdoClass.ImportTable(this.TableName, "dbo.import_GraphScenario");
            }
            catch (PhdDbException pde)
            {
                throw new PhdDbException(pde.Message);
            }
            finally
            {
                this.PhdAdoClass.closeConnection();
            }
        }

    }
}
