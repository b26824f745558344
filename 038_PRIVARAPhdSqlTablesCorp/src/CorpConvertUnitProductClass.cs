/*
 * Reads and writes Corp.ConvertUnitProduct rows through the inherited workList and PhdAdoClass,
 * under a lock held by each instance. Reads set the SQL text in PrepRead; doTheRead then empties
 * workList, opens the connection, resolves the column ordinals and fills one struct per row.
 * Writes go through setAll, which deletes first and then upserts each row according to its Status,
 * or through setById for a single row. Write errors set TransactionError and are rethrown. A
 * shared instance is created at type initialization, and CorpConvertUnitProductClassNewInstance
 * builds further instances for a given DAL label.
 */
using System;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public class CorpConvertUnitProductClass : phdSqlBaseTable<CorpConvertUnitProductStruc>
    {
        /// <summary>
        /// Lock object.
        /// </summary>
        private object lockObj;
        #region Properties

        /// <summary>
        /// Singleton
        /// </summary>
        public static CorpConvertUnitProductClass CorpConvertUnitProductClassInstance
        {
            get
            {
                // Returns the instance built by the parameterless constructor. Instances from
                // CorpConvertUnitProductClassNewInstance have their own list and lock.
                return instance;
            }

        }

        public static CorpConvertUnitProductClass CorpConvertUnitProductClassNewInstance(string dalLabel)
        {
            return new CorpConvertUnitProductClass(dalLabel);
        }

        #endregion

        internal CorpConvertUnitProductClass()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        internal CorpConvertUnitProductClass(string dalLabel) : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }

        public SequenceGenerator seqGenerator;

        public override phdBaseListCl<CorpConvertUnitProductStruc> getAll()
        {
            lock (lockObj)
            {
                // PrepRead sets the command, then doTheRead clears and refills workList. The
                // returned object is this instance's own workList, so the next read empties and
                // replaces what the caller holds. The nested lock in doTheRead does not block,
                // because Monitor locks are re-entrant on the same thread.
                PrepRead();
                doTheRead();
                return workList;
            }
        }

        public override phdBaseListCl<CorpConvertUnitProductStruc> getByPk(CorpConvertUnitProductStruc struc)
        {
            lock (lockObj)
            {
                // Only CorpConvertUnitProductId is taken from the argument, and primePkFields
                // builds such a probe. The resulting list holds the matching row, or is empty if
                // no row has that id.
                PrepRead(struc.CorpConvertUnitProductId);
                doTheRead();
                return workList;
            }
        }

        public CorpConvertUnitProductStruc primePkFields(int inCorpConvertUnitProductId)
        {
            CorpConvertUnitProductStruc retStruc = new CorpConvertUnitProductStruc();
            retStruc.Clear();

            retStruc.CorpConvertUnitProductId = inCorpConvertUnitProductId;

            return retStruc;
        }

        public override void setAll()
        {
            CorpConvertUnitProductStruc workStruc = new CorpConvertUnitProductStruc();
            Boolean connOpenedInternaly = false;

            lock (lockObj)
            {
                try
                {
                    // The flag returned by OpenConn is handed back to CloseConn in finally,
                    // together with the same true argument.
                    connOpenedInternaly = this.OpenConn(true);

                    // Do the deletes first.
                    DeleteByPk();

                    // Deletes run first because DeleteByPk also removes Delete-status rows from
                    // workList, so this loop only sees rows to insert, change or skip. Each struct
                    // is copied out, updated by ref and written back. The indexer yields a copy,
                    // so without the write-back the new id and Clean status would be lost.
                    for (int i = 0; i < this.workList.Count; i++)
                    {
                        workStruc = workList[i];
                        SetRow(ref workStruc);
                        workList[i] = workStruc;

                    }
                }
                catch (Exception x)
                {
                    // Sets TransactionError on the shared ADO object, then throws a new exception
                    // that carries only the caught message, with no inner exception.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(x.Message);
                }
                finally
                {
                    this.CloseConn(connOpenedInternaly, true);
                }
            }
        }

        public CorpConvertUnitProductStruc setById(CorpConvertUnitProductStruc struc)
        {
            // Works on a copy and leaves the caller's struct unchanged. The returned value carries
            // the new id after an insert and Status Clean after any upsert.
            CorpConvertUnitProductStruc workStruc = struc;
            Boolean connOpenedInternaly = false;

            lock (lockObj)
            {
                try
                {
                    connOpenedInternaly = OpenConn(true);
                    SetRow(ref workStruc);
                }
                catch (Exception x)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(x.Message);
                }
                finally
                {
                    CloseConn(connOpenedInternaly, true);
                }
            }

            return workStruc;
        }

        // Performs the Db insert and updates. One row only. An internal function.
        private void SetRow(ref CorpConvertUnitProductStruc struc)
        {
            // Insert stores the id returned by the upsert and Change discards it. Clean, Delete
            // and any other status write nothing.
            switch (struc.Status)
            {
                case RecordStatus.Insert:
                    struc.CorpConvertUnitProductId = UpsertTable(ref struc, PhdAdoClass);
                    break;
                case RecordStatus.Change:
                    UpsertTable(ref struc, PhdAdoClass);
                    break;
            }
        }

        /// <summary>
        /// Delete the selected records, Id marked with the Deleted Status.
        /// </summary>
        private void DeleteByPk()
        {
            // Builds a single comma-separated id list from every row in DeletedList, then from
            // workList rows marked Delete. Example: DeletedList ids 4 and 9 plus a Delete row with
            // id 12 give "4, 9, 12", run as one delete with in (4, 9, 12).
            StringBuilder delIds = new StringBuilder();

            //First from the delete list.
            for (int i = 0; i < workList.DeletedList.Count; i++)
            {
                if (delIds.Length > 0)
                {
                    delIds.Append(", ");
                }

                delIds.Append(workList.DeletedList[i].CorpConvertUnitProductId.ToString());
            }

            //Then from the workList
            for (int i = workList.Count - 1; i >= 0; i--)
            {
                // The scan runs backwards, so RemoveAt(i) only shifts rows that have already been
                // visited.
                if (workList[i].Status == RecordStatus.Delete)
                {
                    if (delIds.Length > 0)
                    {
                        delIds.Append(", ");
                    }

                    delIds.Append(workList[i].CorpConvertUnitProductId.ToString());
                    workList.RemoveAt(i);
                }
            }

            // With no ids, no statement runs, but DeletedList is still cleared below.
            if (delIds.Length > 0)
            {
                PhdAdoClass.clearParameters();
                PhdAdoClass.CmdType = CommandType.Text;

                PhdAdoClass.CmdText = "delete " +
                    "from Corp.ConvertUnitProduct " +
                    "where CorpConvertUnitProductId in (" + delIds.ToString() + ");";

                PhdAdoClass.ExecuteNonQuery();
            }

            workList.DeletedList.Clear();
        }


        /// <summary>
        /// Insert or Update the CorpConvertUnitProduct object.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="phdAdo"></param>
        private void SetupUpdate(CorpConvertUnitProductStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();

            // The four inputs follow the struct's field order, and the output parameter is added
            // last; UpsertTable depends on that position.
            phdAdo.AddInputParameter<Int32>("inCorpConvertUnitProductId", struc.CorpConvertUnitProductId);
            phdAdo.AddInputParameter<Int32>("inConvertUnitId", struc.ConvertUnitId);
            phdAdo.AddInputParameter<Int32>("inProductId", struc.ProductId);
            phdAdo.AddInputParameter<double>("inConvertFactor", struc.ConvertFactor);
            phdAdo.AddOutputParameter<Int32>("outAutoId");
        }

        private int UpsertTable(ref CorpConvertUnitProductStruc struc, IPhdAdo phdAdo)
        {
            int ret;
            SetupUpdate(struc, phdAdo);

            // The output index is the Count - 1 of PhdAdoClass's parameters, which is the last one
            // SetupUpdate added: five parameters give index 4, outAutoId. The returned int becomes
            // the new id on insert.
            ret = phdAdo.ExecuteNonQueryOut("dbo.Upsert_CorpConvertUnitProduct", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
            // Marked Clean only after the procedure returns. If it throws, Status is unchanged, so
            // the next setAll tries the row again.
            struc.Status = RecordStatus.Clean;
            return ret;
        }

        private void PrepRead()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;

            // The ccup alias matches the one passed to BuildSelectStatment in setupSqlStatements.
            PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
                " order by ccup.ConvertUnitId, ccup.ProductId; ";
        }

        private void PrepRead(int inId)
        {
            PhdAdoClass.clearParameters();
            // Binds to the @inId placeholder in the command text below.
            PhdAdoClass.AddInputParameter("inId", inId);
            PhdAdoClass.CmdType = CommandType.Text;

            PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
                " where ccup.CorpConvertUnitProductId = @inId; ";
        }

        private void ReadRows()
        {
            PhdAdoClass.ExecuteReader();
            // Ordinals are resolved once per reader, after ExecuteReader and before the first row,
            // for fillWorkStruct to use.
            PrimeOrdinals();
            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                workList.Add(workStruct);
            }
        }

        protected override void fillWorkStruct()
        {
            workStruct = new CorpConvertUnitProductStruc();
            // Status and NextInsertedId are not read from the row and keep their default values.
            workStruct.CorpConvertUnitProductId = PhdAdoClass.GetInt32(CorpConvertUnitProductConst.CorpConvertUnitProductIdPos);
            workStruct.ConvertUnitId = PhdAdoClass.GetInt32(CorpConvertUnitProductConst.ConvertUnitIdPos);
            workStruct.ProductId = PhdAdoClass.GetInt32(CorpConvertUnitProductConst.ProductIdPos);
            workStruct.ConvertFactor = PhdAdoClass.GetDouble(CorpConvertUnitProductConst.ConvertFactorPos);
        }

        private void PrimeOrdinals()
        {
            // Positions are stored in CorpConvertUnitProductConst, which is shared by every
            // instance, so each read overwrites what the last read set.
            CorpConvertUnitProductConst.CorpConvertUnitProductIdPos = PhdAdoClass.GetOrdinal("CorpConvertUnitProductId");
            CorpConvertUnitProductConst.ConvertUnitIdPos = PhdAdoClass.GetOrdinal("ConvertUnitId");
            CorpConvertUnitProductConst.ProductIdPos = PhdAdoClass.GetOrdinal("ProductId");
            CorpConvertUnitProductConst.ConvertFactorPos = PhdAdoClass.GetOrdinal("ConvertFactor");
        }

        private void doTheRead()
        {
            lock (lockObj)
            {
                Boolean connOpenedInternaly = false;
                // The list is emptied before the connection opens, so a failed read leaves it
                // empty or partly filled, never holding the old rows.
                base.WorkList.Clear();
                try
                {
                    connOpenedInternaly = OpenConn(false);
                    ReadRows();
                }
                catch (Exception x)
                {
                    // Unlike the write paths, read failures keep the caught exception as the inner
                    // exception.
                    throw new Exception("Unable to read the CorpConvertUnitProduct table.", x);
                }
                finally
                {
                    CloseConn(connOpenedInternaly, false);
                }
            }
        }

        #region Initialization

        /// <summary>
        /// Created during type initialization, so an exception from setupSqlStatements surfaces as
        /// TypeInitializationException on first use of the class.
        /// </summary>
        private static readonly CorpConvertUnitProductClass instance = new CorpConvertUnitProductClass();

        private void setupSqlStatements()
        {
            // Set first because both statement builders below receive it.
            TableName = "ConvertUnitProduct";

            try
            {
                PhdSqlCode.BuildSelectStatment(TableName, "Corp", "ccup");

                PhdSqlCode.BuildUpsertStatment(TableName, "Corp", "ccup");
            }
            catch (Exception x)
            {
                throw new Exception(x.Message);
            }

            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        protected override void ListAddEventHandler(object sender, CorpConvertUnitProductStruc data)
        {
            PhdDbEventArgs<CorpConvertUnitProductStruc> args =
                 new PhdDbEventArgs<CorpConvertUnitProductStruc>(data, "CorpConvertUnitProductList");

            // Each list handler fires its event with the list name "CorpConvertUnitProductList"
            // and marks the list dirty.
            evMgr.Fire(CorpConvertUnitProductEvEnum.CorpConvertUnitProductListAdded, this, args);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, CorpConvertUnitProductStruc data)
        {
            PhdDbEventArgs<CorpConvertUnitProductStruc> args =
                 new PhdDbEventArgs<CorpConvertUnitProductStruc>(data, "CorpConvertUnitProductList");

            evMgr.Fire(CorpConvertUnitProductEvEnum.CorpConvertUnitProductListChanged, this, args);

            // If the item has been deleted by the gui add it to the deleted list.
            if (data.Status ==  RecordStatus.Delete)
            {
                // Rows whose status is Delete go to saveToDeleted, and DeleteByPk reads
                // DeletedList on the next setAll.
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, CorpConvertUnitProductStruc data)
        {
            PhdDbEventArgs<CorpConvertUnitProductStruc> args =
                 new PhdDbEventArgs<CorpConvertUnitProductStruc>(data, "CorpConvertUnitProductList");

            evMgr.Fire(CorpConvertUnitProductEvEnum.CorpConvertUnitProductListDeleted, this, args);

            workList.ListDirty = true;
        }

        protected void buildTableSchema()
        {
            createDataTable("CorpConvertUnitProduct");
            // The columns mirror the struct's four data fields plus RowAction; only the id column
            // passes true.
            buildTableSchema("CorpConvertUnitProductId", "int", true);
            buildTableSchema("ConvertUnitId", "int");
            buildTableSchema("ProductId", "int");
            buildTableSchema("ConvertFactor", "double");
            buildTableSchema("RowAction", "int");


        }

        #endregion Initialization

    }
}
