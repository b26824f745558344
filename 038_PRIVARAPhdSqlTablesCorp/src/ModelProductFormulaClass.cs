/*
 * Reads and writes rows of the Model.ProductFormula table as ModelProductFormulaStruc records. The
 * reads run a text query, turn each row into a record through fillWorkStruct and add it to
 * workList, which they then return. Saves go by each record's Status: setAll first deletes, in one
 * statement, every record queued as deleted or marked Delete, then sends Insert and Change records
 * to dbo.Upsert_ModelProductFormula, and setById does the same for a single record. Each database
 * call holds lockObj and opens and closes the connection around its work, and list events are
 * passed to the event manager and mark the list dirty.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using System;
using System.Data;
using System.Text;


namespace PRIVARA.PhdSql.Tables.Corp
{
    public class ModelProductFormulaClass : phdSqlBaseTable<ModelProductFormulaStruc>
    {
        /// <summary>
        /// Shared instance built with the parameterless constructor;
        /// ModelProductFormulaClassNewInstance instead returns a separate object built through the
        /// base constructor that takes dalLabel.
        /// </summary>
        private static readonly ModelProductFormulaClass instance = new ModelProductFormulaClass();
        /// <summary>
        /// Lock held by each instance for its own calls, so the shared instance and instances from
        /// ModelProductFormulaClassNewInstance do not block each other. It keeps the command setup,
        /// execution and read on one instance from interleaving.
        /// </summary>
        private object lockObj;

        public PRIVARA.Common.SequenceGenerator seqGenerator;

        public static ModelProductFormulaClass ModelProductFormulaClassInstance
        {
            get { return instance; }
        }

        public static ModelProductFormulaClass ModelProductFormulaClassNewInstance(String dalLabel)
        {
            return new ModelProductFormulaClass(dalLabel);
        }

        internal ModelProductFormulaClass()
        {
            setupSqlStatements();
            lockObj = new Object();
        }

        internal ModelProductFormulaClass(String dalLabel) : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new Object();
        }

        /// <summary>
        /// Clear runs before the lock is taken, and the rows are added to workList, so the caller
        /// gets the instance's working list itself rather than a copy. Rows come back ordered by
        /// ModelPhaseConfigProductsId.
        /// </summary>
        public override phdBaseListCl<ModelProductFormulaStruc> getAll()
        {
            bool isOpen = false;
            phdBaseListCl<ModelProductFormulaStruc> newList = new phdBaseListCl<ModelProductFormulaStruc>();


            Clear();
            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();
                string sqlSelect = @"select mpf.ModelProductFormulaId, mpf.ModelPhaseConfigProductsId, 
                 mpf.XMLForm, mpf.BinForm
          from Model.ProductFormula mpf 
          order by mpf.ModelPhaseConfigProductsId;";
                PhdAdoClass.CmdType = CommandType.Text;
                PhdAdoClass.CmdText = sqlSelect;
                try
                {
                    isOpen = OpenConn(false);
                    ReadRows();
                }
                catch (PhdDbException de)
                {
                    throw new Exception("Unable to read the Model.ProductFormula table.", de);
                }
                finally
                {
                    CloseConn(isOpen, false);
                }
            }

            return workList;
        }

        /// <summary>
        /// Reads the formulas of one product row; only struc.ModelPhaseConfigProductsId is used, as
        /// the query parameter. Unlike getAll, every exception is wrapped.
        /// </summary>
        public virtual phdBaseListCl<ModelProductFormulaStruc> getByFk(ModelProductFormulaStruc struc)
        {
            bool isOpen = false;
            phdBaseListCl<ModelProductFormulaStruc> newList = new phdBaseListCl<ModelProductFormulaStruc>();


            Clear();
            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();

                PhdAdoClass.AddInputParameter<int>("inModelPhaseConfigProductsId", struc.ModelPhaseConfigProductsId);

                string sqlSelect = @"select mpf.ModelProductFormulaId, mpf.ModelPhaseConfigProductsId, 
                 mpf.XMLForm, mpf.BinForm
          from Model.ProductFormula mpf 
          where (mpf.ModelPhaseConfigProductsId = @inModelPhaseConfigProductsId);";
                PhdAdoClass.CmdType = CommandType.Text;
                PhdAdoClass.CmdText = sqlSelect;
                try
                {
                    isOpen = OpenConn(false);
                    ReadRows();
                }
                catch (Exception de)
                {
                    throw new Exception("Unable to read the Model.ProductFormula table.", de);
                }
                finally
                {
                    CloseConn(isOpen, false);
                }
            }

            return workList;
        }


        /// <summary>
        /// Saves workList over one connection, deletes first and then inserts and changes in list
        /// order. DeleteByPk removes the Delete records from the list before the loop runs, so none
        /// remain for the loop. On any failure TransactionError is set before the exception is
        /// rethrown with the same message, and the finally still closes the connection.
        /// </summary>
        public override void setAll()
        {
            ModelProductFormulaStruc tmpStruc = new ModelProductFormulaStruc();
            bool isOpen = false;

            lock (lockObj)
            {
                try
                {
                    // open transaction
                    isOpen = OpenConn(false);

                    // Do deletes by PK
                    DeleteByPk();

                    // add/update entire list
                    for (int i = 0; i < workList.Count; ++i)
                    {
                        tmpStruc = workList[i];
                        switch (tmpStruc.Status)
                        {
                            case RecordStatus.Delete:
                                break;
                            case RecordStatus.Insert:
                                // An insert takes the id the procedure returns, while a change
                                // keeps its id and ignores the return; UpsertTable marks both
                                // Clean.
                                tmpStruc.ModelProductFormulaId = UpsertTable(ref tmpStruc, PhdAdoClass);
                                workList[i] = tmpStruc;
                                break;
                            case RecordStatus.Change:
                                UpsertTable(ref tmpStruc, PhdAdoClass);
                                workList[i] = tmpStruc;
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    // close transaction
                    CloseConn(isOpen, false);
                }
            }
        }

        /// <summary>
        /// Collects the ids from workList.DeletedList and from records marked Delete into one
        /// comma-separated string, e.g. DeletedList {7} and a marked record 12 give "7, 12", and
        /// deletes them all with one statement joined on dbo.DelimitedSplit. The current list is
        /// walked backwards, so RemoveAt does not shift entries not yet visited. If no ids are
        /// found, no statement runs.
        /// </summary>
        private void DeleteByPk()
        {

            // include all deleted from saved copy of list
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < workList.DeletedList.Count; ++i)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(
                    workList.DeletedList[i].ModelProductFormulaId.ToString());
            }

            // include any marked as deleted in current list
            for (int i = workList.Count - 1; i >= 0; --i)
            {
                if (workList[i].Status == RecordStatus.Delete)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(workList[i].ModelProductFormulaId.ToString());

                    // remove it, since we are saving it
                    // in the deleted list
                    workList.RemoveAt(i);
                }
            }

            if (sb.Length > 0)
            {
                PhdAdoClass.clearParameters();
                PhdAdoClass.CmdType = CommandType.Text;
                // The ids are sent as one string parameter, and the split function turns them back
                // into rows for the join.
                PhdAdoClass.AddInputParameter<string>("idStr", sb.ToString());
                PhdAdoClass.CmdText = @"delete from Model.ProductFormula
          from Model.ProductFormula t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.ModelProductFormulaId; ";

                PhdAdoClass.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Saves one record without touching workList. A record not marked Delete that has neither
        /// XMLForm nor BinForm is marked Clean and returned without a connection, since SetupUpdate
        /// would add no parameters for it. A Clean record with a form still opens and closes the
        /// connection but matches no case.
        /// </summary>
        public ModelProductFormulaStruc setById(ModelProductFormulaStruc struc)
        {
            bool isOpen = false;

            if (struc.Status != RecordStatus.Delete && struc.XMLForm == null && struc.BinForm == null)
            {
                struc.Status = RecordStatus.Clean;
                return struc;
            }

            lock (lockObj)
            {
                try
                {
                    isOpen = OpenConn(false);

                    switch (struc.Status)
                    {
                        case RecordStatus.Insert:
                            struc.ModelProductFormulaId = UpsertTable(ref struc, PhdAdoClass);
                            break;
                        case RecordStatus.Change:
                            UpsertTable(ref struc, PhdAdoClass);
                            break;
                        case RecordStatus.Delete:
                            deleteByPk(struc);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    CloseConn(isOpen, false);
                }
            }
            return struc;
        }

        /// <summary>
        /// Deletes one row by its own id; a PhdDbException is rethrown as a new PhdDbException that
        /// carries only the message.
        /// </summary>
        private void deleteByPk(ModelProductFormulaStruc struc)
        {
            PhdAdoClass.clearParameters();

            PhdAdoClass.AddInputParameter<int>("inModelProductFormulaId", struc.ModelProductFormulaId);

            PhdAdoClass.CmdType = CommandType.Text;

            PhdAdoClass.CmdText = @"delete from Model.ProductFormula where (ModelProductFormulaId = @inModelProductFormulaId);";

            try
            {
                PhdAdoClass.ExecuteNonQuery();
            }
            catch (PhdDbException ex)
            {
                throw new PhdDbException(ex.Message);
            }
        }

        /// <summary>
        /// Clears old parameters, then adds the id, the owning product row id, the XML text and the
        /// binary form as inputs and the new id as an output. If both forms are null it leaves the
        /// parameter list empty. A null BinForm is replaced on the record itself by a one-byte
        /// array, so after a save the record's BinForm is no longer null.
        /// </summary>
        private void SetupUpdate(ModelProductFormulaStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();

            // default status is Unchanged.  Should not enter Upsert in this case
            if (struc.XMLForm == null && struc.BinForm == null)
            {
                return;
            }

            phdAdo.AddInputParameter<int>("inModelProductFormulaId", struc.ModelProductFormulaId);

            phdAdo.AddInputParameter<int>("inModelPhaseConfigProductsId", struc.ModelPhaseConfigProductsId);

            phdAdo.AddInputParameter<string>("inXMLForm", struc.XMLForm);

            if (struc.BinForm == null)
            {
                struc.BinForm = new byte[1];
            }
            phdAdo.AddInputParameter<byte[]>("inBinForm", struc.BinForm);

            phdAdo.AddOutputParameter<int>("outAutoId");
        }

        /// <summary>
        /// The int from ExecuteNonQueryOut is returned as the new id. Status becomes Clean only
        /// after the call returns, so a failed call leaves Status as it was.
        /// </summary>
        private int UpsertTable(ref ModelProductFormulaStruc struc, IPhdAdo phdAdo)
        {
            SetupUpdate(struc, phdAdo);
            int newID = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ModelProductFormula",
                            CommandType.StoredProcedure, 4);
            struc.Status = RecordStatus.Clean;
            return newID;
        }

        private void PrepRead(String inLabel = "")
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = @"select mpf.ModelProductFormulaId, mpf.ModelPhaseConfigProductsId, 
                 mpf.XMLForm, mpf.BinForm
          from Model.ProductFormula mpf 
          where (mpf.ModelPhaseConfigProductsId = @inModelPhaseConfigProductsId);";
        }

        /// <summary>
        /// Runs the reader on the command already set up and, for each row, builds a fresh record
        /// in workStruct and adds it to workList through AddFromRead; callers set CmdText and open
        /// the connection first.
        /// </summary>
        private void ReadRows()
        {
            PhdAdoClass.ExecuteReader();

            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                workList.AddFromRead(workStruct);
            }
        }

        /// <summary>
        /// Column order follows the select lists: 0 id, 1 owning product row id, 2 XML text, 3
        /// binary form. Setting XMLForm also computes the record's CanonicalFormula. The result of
        /// GetBytes(3) with only the column number is used as the length, and a length of zero
        /// stores null rather than an empty array.
        /// </summary>
        protected override void fillWorkStruct()
        {

            workStruct = new ModelProductFormulaStruc();
            workStruct.ModelProductFormulaId = PhdAdoClass.GetInt32(0);
            workStruct.ModelPhaseConfigProductsId = PhdAdoClass.GetInt32(1);
            workStruct.XMLForm = PhdAdoClass.GetString(2).Trim();

            int count = PhdAdoClass.GetBytes(3);
            if (count > 0)
            {
                workStruct.BinForm = new byte[count];
                PhdAdoClass.GetBytes(3, 0, workStruct.BinForm, 0, count);
            }
            else
            {
                workStruct.BinForm = null;
            }
        }

        /// <summary>
        /// Both constructors run this before lockObj is assigned, so it must not take the lock.
        /// </summary>
        private void setupSqlStatements()
        {
            TableName = "Stream";
            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        /// <summary>
        /// Each list handler fires the matching ModelProductFormulaEvEnum event with the record and
        /// the list name, then marks workList dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, ModelProductFormulaStruc data)
        {
            PhdDbEventArgs<ModelProductFormulaStruc> eventArgs = new PhdDbEventArgs<ModelProductFormulaStruc>(data, "ModelProductFormulaList");
            evMgr.Fire<ModelProductFormulaEvEnum, PhdDbEventArgs<ModelProductFormulaStruc>>(ModelProductFormulaEvEnum.ModelProductFormulaListAdded, this, eventArgs);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, ModelProductFormulaStruc data)
        {
            PhdDbEventArgs<ModelProductFormulaStruc> eventArgs = new PhdDbEventArgs<ModelProductFormulaStruc>(data, "ModelProductFormulaList");
            evMgr.Fire<ModelProductFormulaEvEnum, PhdDbEventArgs<ModelProductFormulaStruc>>(ModelProductFormulaEvEnum.ModelProductFormulaListChanged, this, eventArgs);
            // A change to Delete status also copies the record into the deleted list, which
            // DeleteByPk reads on the next save.
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, ModelProductFormulaStruc data)
        {
            PhdDbEventArgs<ModelProductFormulaStruc> eventArgs = new PhdDbEventArgs<ModelProductFormulaStruc>(data, "ModelProductFormulaList");
            evMgr.Fire<ModelProductFormulaEvEnum, PhdDbEventArgs<ModelProductFormulaStruc>>(ModelProductFormulaEvEnum.ModelProductFormulaListDeleted, this, eventArgs);
            workList.ListDirty = true;
        }

        protected void buildTableSchema()
        {
            createDataTable("ModelProductFormula");
            buildTableSchema("ModelProductFormulaId", "int", true);
            buildTableSchema("ModelPhaseConfigProductsId", "int");
            buildTableSchema("XMLForm", "string");
            buildTableSchema("BinForm", "byte[]");
            buildTableSchema("RowAction", "int");
        }

        /// <summary>
        /// Swaps the caller's ado and list into PhdAdoClass and workList so that setAll runs
        /// unchanged against them, which saves the formulas through the caller's ado.
        /// </summary>
        public virtual void setAll(IPhdAdo ado, phdBaseListCl<ModelProductFormulaStruc> list)
        {
            phdBaseListCl<ModelProductFormulaStruc> temp = workList;
            IPhdAdo savedado = PhdAdoClass;
            PhdAdoClass = ado;
            workList = list;

            // The swap is undone even if setAll throws.
            try
            {
                setAll();
            }
            finally
            {
                PhdAdoClass = savedado;
                workList = temp;
            }
        }

    }
}
