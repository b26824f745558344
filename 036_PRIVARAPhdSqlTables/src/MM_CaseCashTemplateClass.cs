using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class MM_CaseCashTemplateClass: phdSqlBaseTable<MM_CaseCashTemplateStruc>
    {
        private object lockObj;
        private static readonly MM_CaseCashTemplateClass instance = new MM_CaseCashTemplateClass();

        #region cTor
        /// <summary>
        /// Singleton implementation. On first reference, build the instance
        /// </summary>
        public static MM_CaseCashTemplateClass MM_CaseCashTemplateClassInstance { get { return instance; } }
        /// <summary>
        /// If you really need another instance of this table
        /// in the current module class, and you want it to
        /// re-read the database, implement this factory method.
        /// </summary>
        /// <returns></returns>
        public static MM_CaseCashTemplateClass MM_CaseCashTemplateClassNewInstance(string dalLabel)
        {
            return new MM_CaseCashTemplateClass(dalLabel);
        }
        /// <summary>
        /// This property is only used after an insert for autonumbered tables.
        /// For all other scenarios, do not rely on the contents of this field.
        /// </summary>
        public int NextInsertedId { get { return WorkList.NextInsertedId; } }
        internal MM_CaseCashTemplateClass():base()
       {
          setupSqlStatements();
          lockObj = new object();
       }

    /// <summary>
    /// To create a table class in a different database/dal you must use
    /// this constructor which sets a different catalog value in the
    /// connection string.
    /// The labels are found in the PhdDal/PhdAdo folders in the DalConfig file and
    /// there must be a connection string there, with the given label, in order
    /// for this to work. The labels are usually different versions of the word
    /// 'testing'.
    /// </summary>
        internal MM_CaseCashTemplateClass(string dalLabel): base(dalLabel)
        {
           setupSqlStatements(); 
           lockObj = new object();
        }
        #endregion

        #region public-API
        public override phdBaseListCl<MM_CaseCashTemplateStruc> getAll()
        {
            MM_CaseCashTemplateStruc allStruc = new MM_CaseCashTemplateStruc();
            allStruc.Clear();
            return getByPk( allStruc );
        }

        public virtual phdBaseListCl<MM_CaseCashTemplateStruc> getById(MM_CaseCashTemplateStruc struc)
        {
            return getByPk(struc);
        }
        #region  MM_CaseCashTemplate getByPk
        public override phdBaseListCl<MM_CaseCashTemplateStruc> getByPk(MM_CaseCashTemplateStruc struc)
        {
            phdBaseListCl<MM_CaseCashTemplateStruc> tmpList = new phdBaseListCl<MM_CaseCashTemplateStruc>();
            lock (lockObj)
            {
                PhdAdoClass.clearParameters();
                buildPkSelectStatement(buildPkWhereClause(struc));
                try
                {
                    BaseExecuteReader(tmpList);
                    MergeLists(tmpList);
                }
                catch (PhdDbException pdbe)
                {
                    throw new PhdDbException(pdbe.Message);
                }
            }
            return tmpList;
        }

        public virtual phdBaseListCl<MM_CaseCashTemplateStruc> getByPk(MM_CaseCashTemplateStruc struc, string orderBy)
        {
            phdBaseListCl<MM_CaseCashTemplateStruc> tmpList = new phdBaseListCl<MM_CaseCashTemplateStruc>();
            /// For internal class cluster support, we need to support this method with a
            /// passed-in ado object. Any cluster method must be able to function if its
            /// ado object is part of an active transaction on another class in the 
            /// cluster. Our concurrency primitive also will not support stacked calls.
            lock (lockObj)
            {
                // The order-by is held in shared state for the duration of the call and reset
                // afterwards; nested locking on the same object is allowed because Monitor is
                // reentrant.
                TempOrderBy = orderBy;
                tmpList = getByPk(struc);
                TempOrderBy = String.Empty;
            }
            return tmpList;
        }

        #endregion
        public virtual MM_CaseCashTemplateStruc primePkFields(int  inCaseCashTemplateId )
        {
            MM_CaseCashTemplateStruc retStruc = new MM_CaseCashTemplateStruc();
            retStruc.Clear();
            retStruc.CaseCashTemplateId = inCaseCashTemplateId;
            return retStruc;
        }
        public override phdBaseListCl<MM_CaseCashTemplateStruc> getByCluster(MM_CaseCashTemplateStruc struc)
        {
            return getByPk(struc);
        }
        /// <summary>
        /// The class cluster constructor uses this method to get its data.
        /// </summary>
        /// <param name="ado"></param>
        /// <param name="struc"></param>
        /// <returns></returns>
        internal virtual phdBaseListCl<MM_CaseCashTemplateStruc> getByCluster(IPhdAdo ado, MM_CaseCashTemplateStruc struc)
        {
            // The class ado is swapped out temporarily so the read runs on the cluster's
            // connection and transaction. The swap is made under lockObj and undone in finally,
            // so an exception does not leave the passed ado in place.
            phdBaseListCl<MM_CaseCashTemplateStruc> tmpList;
            lock (lockObj)
            {
                IPhdAdo tmpAdo = PhdAdoClass; // save the class ado
                PhdAdoClass = ado; // place the passed ado into effect.
                try
                {
                    tmpList = getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = tmpAdo; // reset class ado. 
                }
            }
            return tmpList;
        }
        /// <summary>
        /// As the name implies, this method simply reads the rows of a DataReader. The using method
        /// performs the readers clear and close methods, as required.
        /// </summary>
        /// <param name="ado"></param>
        /// <returns></returns>
        internal phdBaseListCl<MM_CaseCashTemplateStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<MM_CaseCashTemplateStruc> tmpList = new phdBaseListCl<MM_CaseCashTemplateStruc>();
            lock (lockObj)
            {
                // The reader is already positioned by the caller; this method only consumes its
                // rows and merges them into the cached list.
                IPhdAdo tmpAdo = PhdAdoClass; // save the class ado
                PhdAdoClass = ado; // place the passed ado into effect.
                while (PhdAdoClass.Read())
                {
                    fillWorkStruct();
                    tmpList.AddFromRead(workStruct);
                }
                MergeLists(tmpList);
                PhdAdoClass = tmpAdo;
            }
            return tmpList;
        }

        public virtual phdBaseListCl<MM_CaseCashTemplateStruc> getByCluster(MM_CaseCashTemplateStruc struc, string orderBy)
        {
            phdBaseListCl<MM_CaseCashTemplateStruc> tmpList = new phdBaseListCl<MM_CaseCashTemplateStruc>();
            /// For internal class cluster support, we need to support this method with a
            /// passed-in ado object. Any cluster method must be able to function if its
            /// ado object is part of an active transaction on another class in the 
            /// cluster. Our concurrency primitive also will not support stacked calls.
            lock (lockObj)
            {
                TempOrderBy = orderBy;
                tmpList = getByCluster(struc);
                TempOrderBy = String.Empty;
            }
            return tmpList;
        }
        public virtual MM_CaseCashTemplateStruc primeClusterFields(int  inCaseCashTemplateId )
        {
            return primePkFields(inCaseCashTemplateId);
        }
        public virtual phdBaseListCl<MM_CaseCashTemplateStruc> getByFk(MM_CaseCashTemplateStruc struc)
        {
            phdBaseListCl<MM_CaseCashTemplateStruc> tmpList = new phdBaseListCl<MM_CaseCashTemplateStruc>();
            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();
                addFkToWhereClause(sb, struc);
                buildFkSelect(sb);
                try
                {
                    BaseExecuteReader(tmpList);
                    MergeLists(tmpList);
                }
                catch (PhdDbException pdbe)
                {
                    throw new PhdDbException(pdbe.Message);
                }
                // Clears any ordering that addFkToWhereClause appended, so it does not leak into
                // the next query.
                TempOrderBy = String.Empty;
            }
            return tmpList;
        }

        public virtual phdBaseListCl<MM_CaseCashTemplateStruc> getByFk(MM_CaseCashTemplateStruc struc, string orderBy)
        {
            phdBaseListCl<MM_CaseCashTemplateStruc> tmpList = new phdBaseListCl<MM_CaseCashTemplateStruc>();
            lock (lockObj)
            {
                TempOrderBy = orderBy;
                tmpList = getByFk(struc);
                TempOrderBy = String.Empty;
            }
            return tmpList;
        }
        /// <summary>
        /// Methods here will insert/update/delete a single row given the layout of the structure.
        /// Unlike previous versions of this code generator, which performed arbitrary inserts/
        /// updates/deletes, this version relies only on selects by PK as the means of verifying
        /// data prior to any changes.
        /// </summary>
        /// <param name="struc"></param>
        public override MM_CaseCashTemplateStruc setById(MM_CaseCashTemplateStruc struc)
        {
            bool closeConnection = false;
            bool transactionActiveHere = false;
            MM_CaseCashTemplateStruc tmpStruc = new MM_CaseCashTemplateStruc();
            /// Do nothing with an unchanged status
            if (struc.Status == RecordStatus.Clean)
                return struc;
            /// Open a connection if invoked from a client.
            if (PhdAdoClass.State != System.Data.ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                closeConnection = true;
            }
            try
            {
                switch (struc.Status)
                {
                    // An insert runs without a transaction started here, while update and delete
                    // each get their own transaction that is ended in the finally block.
                    case RecordStatus.Insert:
                        tmpStruc = insertRow(struc);
                        break;
                    case RecordStatus.Change:
                        // The transaction is flagged only after BeginTransaction succeeds, so the
                        // finally block never ends a transaction that was not started.
                        PhdAdoClass.BeginTransaction();
                        transactionActiveHere = true;
                        tmpStruc = updateRow(struc);
                        break;
                    case RecordStatus.Delete:
                        PhdAdoClass.BeginTransaction();
                        transactionActiveHere = true;
                        deleteRow(struc);
                        break;
                    default:
                        throw new PhdDbException("Invalid value for the RecordStatus field during an update of the Convention table.");
                }
            }
            catch (PhdDbException pdbe)
            {
                throw new PhdDbException(pdbe.Message);
            }
            finally
            {
                if (transactionActiveHere)
                    PhdAdoClass.EndTransaction();
                if (closeConnection)
                    PhdAdoClass.closeConnection();
            }
            return tmpStruc;
        }
        #region MM_CaseCashTemplate setAll

        public override void setAll()
        {
            bool closeConnection = false;
            lock (lockObj) // interlocked
            {
                {
                    // The transaction is opened only when this call also opened the connection; if
                    // the caller already holds an open connection, the caller owns the transaction
                    // and its commit.
                    if (PhdAdoClass.State != System.Data.ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        PhdAdoClass.BeginTransaction();
                        closeConnection = true;
                    }
                    try
                    {
                        // Deletes run first, then updates, then inserts, so that a key freed by a
                        // delete cannot collide with a row changed or added later in the same
                        // batch.
                        deleteAllFromList();
                        updateAllFromList();
                        insertAllFromList();
                    }
                    catch (PhdDbException pdbe)
                    {
                        // Marking the error before rethrowing makes EndTransaction in the finally
                        // block roll back instead of commit.
                        PhdAdoClass.TransactionError = true;
                        throw new PhdDbException(pdbe.Message);
                    }
                    finally
                    {
                        if (closeConnection)
                        {
                            PhdAdoClass.EndTransaction();
                            PhdAdoClass.closeConnection();
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region private-sql-build
        /// <summary>
        /// Method builds the where clause from the primary key fields
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        private string buildPkWhereClause(MM_CaseCashTemplateStruc struc)
        {
            StringBuilder sb = new StringBuilder();
            #region CaseCashTemplateId
            // A negative id leaves the where clause empty, so the select returns every row; getAll
            // relies on this through a cleared struct.
            if (struc.CaseCashTemplateId >= 0)
                addFieldToWhereClause<int>("CaseCashTemplateId", sb, struc.CaseCashTemplateId);
            #endregion
            if (sb.Length > 0)
                return " ("+sb.ToString()+") ";
            return String.Empty;
        }
        private string buildClusterWhereClause(MM_CaseCashTemplateStruc struc)
        {
            return buildPkWhereClause(struc);
        }
        /// <summary>
        /// ***************NOTE*************** </summary>
        ///  This method will be called from externals of the 
        ///  class to use a different connection, primarily
        ///  within the confines of a ClassManager.        
        /// </summary>
        /// <param name="sb"></param>
        private void buildFkSelect(StringBuilder sb)
        {
            // A builder holding one character or less is treated as no filter.
            if (sb.Length > 1 )
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" +DefaultOrderBy;
            else
                SqlStr = baseSelect + DefaultOrderBy ;
        }
        protected virtual void addFkToWhereClause(StringBuilder sb, MM_CaseCashTemplateStruc struc)
        {
            // Only a positive ModelCashtemplateId filters the result; zero or negative returns all
            // rows ordered by the default order.
            if (struc.ModelCashtemplateId>0)
             { 
                addFieldToWhereClause<int>("ModelCashtemplateId", sb, struc.ModelCashtemplateId);
                // The foreign key column is appended to any caller-supplied ordering so rows
                // sharing a template stay grouped.
                if (TempOrderBy.Length > 0)
                     TempOrderBy = TempOrderBy.Trim() + ", ModelCashtemplateId";
                 else
                     TempOrderBy = "ModelCashtemplateId";
             }
        }

        private void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("MM_CaseCashTemplate");
            TableName = "MM_CaseCashTemplate";
            baseSelect = "select CaseCashTemplateId, ModelCashtemplateId, CaseScenarioId\r\n" +
  "  from dbo.MM_CaseCashTemplate";
            DefaultOrderBy = " order by MM_CaseCashTemplate.CaseCashTemplateId";
            PkDefaultOrderBy = " order by CaseCashTemplateId";
            defaultWhere = "  where (CaseCashTemplateId = @InCaseCashTemplateId)";
            defaultRange = " where (CaseCashTemplateId >= @StartCaseCashTemplateId and CaseCashTemplateId <= @EndCaseCashTemplateId)";
            InsertRowsSql = "insert into dbo.MM_CaseCashTemplate(ModelCashtemplateId, CaseScenarioId) \r\n" +
            "select inTbl.ModelCashtemplateId, inTbl.CaseScenarioId from @InTable as inTbl";
            UpdateRowsSql = "update dbo.MM_CaseCashTemplate\r\n" +
             " set ModelCashtemplateId = inTbl.ModelCashtemplateId, CaseScenarioId = inTbl.CaseScenarioId\r\n"+
             " from dbo.MM_CaseCashTemplate\r\n"+
            " inner join @inTable inTbl on \r\n"+
            "dbo.MM_CaseCashTemplate.CaseCashTemplateId = inTbl.CaseCashTemplateId";
            DeleteRowsSql = "delete dbo.MM_CaseCashTemplate\r\n" +
             " from dbo.MM_CaseCashTemplate\r\n"+
            " inner join @inTable inTbl on \r\n"+
            "dbo.MM_CaseCashTemplate.CaseCashTemplateId = inTbl.CaseCashTemplateId";

            buildTableSchema();
        }
        private void insertAllFromList()
        {
            PhdAdoClass.ClearRows();
            // Zero is passed as the auto-number column index, so CaseCashTemplateId is left for
            // the database to assign; InsertRowsSql does not insert that column.
            addListToTable(RecordStatus.Insert, 0);
            PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);
        }
        private void updateAllFromList()
        {
            PhdAdoClass.ClearRows();
            addListToTable(RecordStatus.Change);
            PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
        }

        private void addListToTable(RecordStatus stat, int autoColNumber)
        {
            for (int i = 0; i < workList.Count; i++)
            {
                if (workList[i].Status == stat)
                    addInsertRowToTable(workList[i], autoColNumber);
            }
        }
        private void addListToTable(RecordStatus stat)
        {
            for (int i = 0; i < workList.Count; i++)
            {
                if (workList[i].Status == stat)
                    addRowToTable(workList[i]);
            }
        }
        private void deleteAllFromList()
        {
            int listCount = 0;
            PhdAdoClass.ClearRows();
            listCount += WorkList.DeletedList.Count;
            for( int i = 0; i<WorkList.DeletedList.Count; ++i)
                addDeleteToRowTable(WorkList.DeletedList[i]);
            // The bulk delete must remove exactly as many rows as were queued. For example, 3
            // queued deletes with 2 rows removed throws, and DeletedList is kept so the rows can
            // be retried.
            if (PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql) != listCount)
                throw new PhdDbException("Number of rows do not match");          
            WorkList.DeletedList.Clear( );
        }
        #endregion
        protected override void fillWorkStruct()
        {
              workStruct.CaseCashTemplateId = PhdAdoClass.GetInt32(0);
              workStruct.ModelCashtemplateId = PhdAdoClass.GetInt32(1);
              workStruct.CaseScenarioId = PhdAdoClass.GetInt32(2);
        }
        #region public-insert/update/delete methods
        public MM_CaseCashTemplateStruc insertRow(MM_CaseCashTemplateStruc struc)
        {

            MM_CaseCashTemplateStruc tmpStruc = new MM_CaseCashTemplateStruc();
            lock (lockObj)
            {
                /// This method may be called from the class cluster or from a client. 
                /// If invoked via client doesn't have an active ado, an internal Ado we
                /// already have configured is used.
                tmpStruc = insertRow(struc, PhdAdoClass);
            }
            return tmpStruc;
        }
        public MM_CaseCashTemplateStruc updateRow(MM_CaseCashTemplateStruc struc)
            {
            MM_CaseCashTemplateStruc tmpStruc = new MM_CaseCashTemplateStruc();
            lock (lockObj)
            {
                /// This method may be called from the class cluster or from a client. 
                /// If invoked via client doesn't have an active ado, an internal Ado we
                /// already have configured is used.
                tmpStruc = updateRow(struc, PhdAdoClass);
            }
            return tmpStruc;
        }

        public void deleteRow(MM_CaseCashTemplateStruc struc)
        {
            lock (lockObj)
            {
                deleteRow(struc, PhdAdoClass);
            }
        }
        #endregion

        #region methods based on ado param => for class cluster support
        /// <summary>
        /// InsertRow using the structure AND an ado object.
        /// Also note, this method assumes NO OPEN TRANSACTION or
        /// OPEN CONNECTION exists in the 'ado'. See the comments
        /// for the cluster constructor in the class cluster for 
        /// more information.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="ado"></param>
        /// <returns></returns>
        public MM_CaseCashTemplateStruc insertRow(MM_CaseCashTemplateStruc struc, IPhdAdo ado)
        {
            // The third array element is the output slot for the stored procedure; index 2 tells
            // callSpOut which parameter to read back as the new id. A result of zero or less is
            // treated as a failed insert.
            int inId = 0;;
            MM_CaseCashTemplateStruc tmpStruc = new MM_CaseCashTemplateStruc();
            try
            {
                inId = ado.callSpOut<int>("Ins_MM_CaseCashTemplate", new object[]{ struc.ModelCashtemplateId, struc.CaseScenarioId, inId }, 2);
                if (inId > 0)
                {
                    // The caller's struct is reused, so its status becomes UNCHANGED and it
                    // carries the database-assigned id; the work list is not touched here, unlike
                    // updateRow and deleteRow.
                    tmpStruc = struc;
                    tmpStruc.Status = RecordStatus.Clean;
                    tmpStruc.CaseCashTemplateId = inId;
                    LastAutoInc = inId; // keep internal track of our table's insert autoinc id. (generally not used but available
                } else
                {
                    // TransactionError is set before throwing so that an enclosing transaction on
                    // this ado is marked for rollback rather than commit.
                    ado.TransactionError = true;
                    throw new PhdDbException("Insert failed");
                }
            }
            catch (PhdDbException pdbe)
            {
                ado.TransactionError = true;
                throw new PhdDbException(pdbe.Message);
            }
            return tmpStruc;
        }
        /// <summary>
        /// UpdateRow using the structure AND an ado object.
        /// Also note, this method assumes NO OPEN TRANSACTION or
        /// OPEN CONNECTION exists in the 'ado'. See the comments
        /// for the cluster constructor in the class cluster for 
        /// more information.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="ado"></param>
        /// <returns></returns>
        public MM_CaseCashTemplateStruc updateRow(MM_CaseCashTemplateStruc struc, IPhdAdo ado)
        {
            string sqlUpdate;
            MM_CaseCashTemplateStruc tmpStruc = new MM_CaseCashTemplateStruc();
            sqlUpdate = "update dbo.MM_CaseCashTemplate" +
            " set modelCashtemplateId = @InModelCashtemplateId, \r\n" +
            "caseScenarioId = @InCaseScenarioId\r\n"+
            " where" +
            "(caseCashTemplateId = @InCaseCashTemplateId)";
            try
            {
                ado.clearParameters();
                ado.AddInputParameter<int>("InModelCashtemplateId", struc.ModelCashtemplateId);
                ado.AddInputParameter<int>("InCaseScenarioId", struc.CaseScenarioId);
                ado.AddInputParameter<int>("IncaseCashTemplateId", struc.CaseCashTemplateId);
                // Zero affected rows means the key no longer exists; this is raised as an error so
                // a stale cached row is never silently treated as saved.
                if (ado.ExecuteNonQuery(sqlUpdate) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows updated");
                }
                tmpStruc = struc;
                tmpStruc.Status = RecordStatus.Clean;
                // The cached copy is replaced with the UNCHANGED struct so a later setAll does not
                // send the same row again.
                workList[struc] = tmpStruc;
            }
            catch (PhdDbException pdbe)
            {
                ado.TransactionError = true;
                throw new PhdDbException(pdbe.Message);
            }
            return tmpStruc;
        }
        /// <summary>
        /// Private implementation for deleteRow for use by internal class cluster constructors, etc.
        /// Before this method succeeds, an open connection as well as an active ado transaction
        /// are required.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="ado"></param>
        /// <returns></returns>
        private void deleteRow(MM_CaseCashTemplateStruc struc, IPhdAdo ado)
        {
            string tmpDelete;
            tmpDelete = "delete from dbo.MM_CaseCashTemplate\r\n" +
            " where" +
            "(caseCashTemplateId = @InCaseCashTemplateId)";
            try
            {
                ado.clearParameters();
                ado.AddInputParameter<int>("InCaseCashTemplateId", struc.CaseCashTemplateId);
                // Deleting a row that is already gone counts as a failure, and the cache entry is
                // removed only after the database confirms the delete.
                if (ado.ExecuteNonQuery(tmpDelete) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows deleted");
                }
                // Removing from WorkList can fire the list delete event, which raises ListDeleted
                // and marks the list dirty.
                WorkList.Remove(struc);
            } catch (PhdDbException pdbe)
            {
                ado.TransactionError = true;
                throw new PhdDbException(pdbe.Message);
            }
        }

        #endregion


        #region list-events
        protected override void ListAddEventHandler(object sender, MM_CaseCashTemplateStruc data)
        {
            PhdDbEventArgs<MM_CaseCashTemplateStruc> eventPar = new PhdDbEventArgs<MM_CaseCashTemplateStruc>(data, "MM_CaseCashTemplateList");
            evMgr.Fire<MM_CaseCashTemplateEvEnum, PhdDbEventArgs<MM_CaseCashTemplateStruc>>(MM_CaseCashTemplateEvEnum.MM_CaseCashTemplateListChanged, this, eventPar);
            // Every list event marks the list dirty as well as notifying subscribers.
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, MM_CaseCashTemplateStruc data)
        {
            PhdDbEventArgs<MM_CaseCashTemplateStruc> eventPar = new PhdDbEventArgs<MM_CaseCashTemplateStruc>(data, "MM_CaseCashTemplateList");
            evMgr.Fire<MM_CaseCashTemplateEvEnum, PhdDbEventArgs<MM_CaseCashTemplateStruc>>(MM_CaseCashTemplateEvEnum.MM_CaseCashTemplateListChanged, this, eventPar);
            // A row whose status changes to DELETED is moved to DeletedList so that setAll can
            // delete it from the database.
            if (data.Status == RecordStatus.Delete)
                WorkList.saveToDeleted(data);
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, MM_CaseCashTemplateStruc data)
        {
            PhdDbEventArgs<MM_CaseCashTemplateStruc> eventPar = new PhdDbEventArgs<MM_CaseCashTemplateStruc>(data, "MM_CaseCashTemplateList");
            evMgr.Fire<MM_CaseCashTemplateEvEnum, PhdDbEventArgs<MM_CaseCashTemplateStruc>>(MM_CaseCashTemplateEvEnum.MM_CaseCashTemplateListDeleted, this, eventPar);
            workList.ListDirty = true;
        }
        #endregion
        #region private utility-methods
        protected void addDeleteToRowTable(MM_CaseCashTemplateStruc struc)
        {
            addRowToTable(new object[]{ struc.CaseCashTemplateId} );
        }
        protected void addInsertRowToTable(MM_CaseCashTemplateStruc struc, int autoColNumber)
        {
            addRowToTable(new object[]{ struc.CaseCashTemplateId, struc.ModelCashtemplateId, struc.CaseScenarioId}, autoColNumber );
        }
        protected void addRowToTable(MM_CaseCashTemplateStruc struc)
        {
            addRowToTable(new object[]{ struc.CaseCashTemplateId, struc.ModelCashtemplateId, struc.CaseScenarioId} );
        }
        protected void buildTableSchema()
        {
            createDataTable("MM_CaseCashTemplate");
            buildTableSchema("CaseCashTemplateId", "int", true);
            buildTableSchema("ModelCashtemplateId", "int");
            buildTableSchema("CaseScenarioId", "int");
        }
        #endregion
        #region ImportData
        public void ImportData()
        {
            try
            {
                // The connection is always opened and then closed in finally, because the bulk
                // import does not close it.
                PhdAdoClass.openConnection();
     PhdAdoClass.ImportTable(TableName, "dbo.import_MM_CaseCashTemplate");
            /// bulk copy api does not close connections automatically
            } catch (PhdDbException pdbe)
            {
                throw new PhdDbException(pdbe.Message);
            } finally
            {
                PhdAdoClass.closeConnection();
            }
        }

        #endregion
    }
} // namespace PhdSql.Tables Table MM_CaseCashTemplate
