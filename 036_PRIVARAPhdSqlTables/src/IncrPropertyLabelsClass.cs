/*
 * Loads the rows of PhdDefaults.labels.IncrPropertyLabels into the inherited work list and saves
 * that list's pending inserts, changes and deletes back to the table. A read opens the connection,
 * runs a select, fills one record per row through fillWorkStruct, and can then append stream
 * labels and case template labels from two stored procedures. A save first deletes the removed ids
 * in one statement, then upserts each inserted or changed record and writes the returned id back
 * into the list. Every public read and write locks lockObj, so one instance serialises its use of
 * its own ado object.
 */
using System;
using System.Data;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;


namespace PRIVARA.PhdSql.Tables
{
    public class IncrPropertyLabelsClass : phdSqlBaseTable<IncrPropertyLabelsStruc>
    {
        // Singleton instance
        private static readonly IncrPropertyLabelsClass instance = new IncrPropertyLabelsClass();

        /// <summary>
        /// Built in setupSqlStatements with the arguments -1 and -1; no method below uses it.
        /// </summary>
        public SequenceGenerator seqGenerator;

        /// <summary>
        /// getter for class instance
        /// </summary>
        public static IncrPropertyLabelsClass IncrPropertyLabelsClassInstance { get { return instance; }}
		
		/// <summary>
		/// Factory class method
		/// </summary>
        public static IncrPropertyLabelsClass IncrPropertyLabelsClassNewInstance(string dalLabel)
		{
			// Each instance made here gets its own lockObj, so it does not block the shared
			// instance or other labelled instances.
			return new IncrPropertyLabelsClass(dalLabel);
		}

        private CurrentUserClass cu = CurrentUserClass.Instance;
        // create a private lock object to facilitate separation of locking for different ado connections
        private Object lockObj;

        /// <summary>
        /// The SQL text and table schema have to be set up here, before any read or save is made.
        /// </summary>
        internal IncrPropertyLabelsClass()
        {
            this.setupSqlStatements();
            this.lockObj = new object();
        }

        internal IncrPropertyLabelsClass(string dalLabel) :
            base(dalLabel)
        {
            this.setupSqlStatements();
            this.lockObj = new object();
        }

        /// <summary>
        /// Reads only the table rows, so every entry returned is tagged Static.
        /// </summary>
        public override phdBaseListCl<IncrPropertyLabelsStruc> getAll()
        {
           
            lock (this.lockObj)
            {
                PrepRead();
                doTheRead(false);
            }

            return workList;
        }

        /// <summary>
        /// Returns the table rows, then the stream labels, then the template labels for caseId, in
        /// that order.
        /// </summary>
        public virtual phdBaseListCl<IncrPropertyLabelsStruc> getAll(int caseId)
        {
           
            lock (this.lockObj)
            {
                PrepRead();
                doTheRead(true, caseId);
            }

            return workList;
        }

        /// <summary>
        /// Only the Label of the passed record is used for the lookup.
        /// </summary>
        public override phdBaseListCl<IncrPropertyLabelsStruc> getByLabel(IncrPropertyLabelsStruc struc)
        {
            return getByLabel(struc.Label);
        }

        public virtual phdBaseListCl<IncrPropertyLabelsStruc> getByLabel(String inLabel)
        {
            Boolean deleteIfNoException = false;
            
            lock (this.lockObj)
            {
                // Sets a parameterised select that matches only rows whose Label equals inLabel
                // exactly.
                PrepRead(inLabel);

                // The list is cleared first, so it ends up holding only the matching rows, or
                // nothing if no row has that label.
                this.WorkList.Clear();
                try
                {
                    // The flag returned here is passed unchanged to CloseConn in the finally
                    // block, so the connection is handled the same way on success or failure.
                    deleteIfNoException = OpenConn(false);
                    
                    ReadRows();                   
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to read the Incremental Property Labels table.", ex);
                }
                finally
                {
                    CloseConn(deleteIfNoException);
                }
            }
            return this.WorkList;
        }

        /// <summary>
        /// Saves the whole work list inside one lock: deletes first, then upserts each remaining
        /// record, while Clean records are skipped.
        /// </summary>
        public override void setAll()
        {
            IncrPropertyLabelsStruc struc = new IncrPropertyLabelsStruc();
            Boolean OpenAndClosePhd = false;
            lock (this.lockObj)
            {
                try
                {
                    OpenAndClosePhd = OpenConn(true);

                    // Deletes must run first, because DeleteByPk also removes Delete-status
                    // records from workList, so the loop below sees only Insert, Change or Clean
                    // records.
                    DeleteByPk();
                    for (int i = 0; i <= workList.Count - 1; i++)
                    {
                        // The updated record is written back with workList[i] so the list entry
                        // carries the new id and the Clean status that UpsertTable sets.
                        struc = workList[i];
                        switch (struc.Status)
                        {
                            case RecordStatus.Insert:
                                Int32 newId = UpsertTable(ref struc, this.PhdAdoClass);
                                struc.IncrPropertyLabelId = newId;
                                workList[i] = struc;
                                break;
                                    
                            case RecordStatus.Change:
                                UpsertTable(ref struc, this.PhdAdoClass);
                                workList[i] = struc;
                                break;
                       }  
                    }
                }
                catch (Exception ex)
                {
                    // The error flag is set on the ado object before the finally block runs
                    // CloseConn with the transaction argument.
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    CloseConn(OpenAndClosePhd, true);
                }       
            }
        }

        // Handles the removal of phantom/deleted items from the database.
        private void DeleteByPk()
        {
            // Collects every id to delete into one comma-separated string so a single statement
            // removes them all; for example, ids 5 and 7 in DeletedList plus a Delete-status
            // record with id 9 give "5, 7, 9".
            System.Text.StringBuilder strBld = new System.Text.StringBuilder();
            IncrPropertyLabelsStruc struc;

            // empty deletedList
            for(int i = 0; i <= workList.DeletedList.Count - 1; i++)
            {
                struc = workList.DeletedList[i];

                if(strBld.Length > 0)
                    strBld.Append(", ");
                strBld.Append(struc.IncrPropertyLabelId.ToString());
            }

            // remove items that were added to list then deleted
            for(int i = workList.Count - 1; i >= 0; i--)
            {
                struc = workList[i];

                if(struc.Status == RecordStatus.Delete)
                {
                    if(strBld.Length > 0)
                        strBld.Append(", ");
                    strBld.Append(struc.IncrPropertyLabelId.ToString());
                    workList.RemoveAt(i);
                }
            }
            
            // pass list of ids to delete table
            if (strBld.Length > 0)
            {
                // now get rid of database records
                base.PhdAdoClass.clearParameters();
                base.PhdAdoClass.CmdType = CommandType.Text;
                base.PhdAdoClass.AddInputParameter<string>("idStr", strBld.ToString());
                // the next two lines delete
                base.PhdAdoClass.CmdText = "delete from PhdDefaults.Labels.IncrPropertyLabels" + '\n' +
                                            "from PhdDefaults.Labels.IncrPropertyLabels t " + '\n' +
                                            "inner join dbo.DelimitedSplit(@idStr, ',') ds on " + '\n' +
                                            "  ds.Item = t.IncrPropertyLabelId; ";
                base.PhdAdoClass.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Saves a single record according to its Status and returns it; after an Insert it carries
        /// the new id, and after an Insert or Change its status is Clean.
        /// </summary>
        public IncrPropertyLabelsStruc setById(IncrPropertyLabelsStruc struc)
        {
            Boolean OpenAndClosePhd = false;
            
            lock (this.lockObj)
            {
                try
                {
                    OpenAndClosePhd = OpenConn(true);
                    switch (struc.Status)
                    {
                        case RecordStatus.Insert:
                            Int32 newId = UpsertTable(ref struc, this.PhdAdoClass);
                            struc.IncrPropertyLabelId = newId;
                            break;
                
                        case RecordStatus.Change:
                            UpsertTable(ref struc, this.PhdAdoClass);
                            break;
                                        
                        // Unlike setAll, a single delete is run straight away by primary key, with
                        // no id list.
                        case RecordStatus.Delete:
                            deleteByPk(struc);
                            break;                                   
                    }  
                }
                catch (Exception ex)
                {
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    CloseConn(OpenAndClosePhd, true);
                }
                return struc;
            }
        }
        /// <summary>
        /// Takes lockObj again; the lock in C# can be re-entered by the same thread, so calling
        /// this from setById does not block.
        /// </summary>
        private void deleteByPk(IncrPropertyLabelsStruc struc)
        {
            lock (this.lockObj)
            {
                base.PhdAdoClass.clearParameters();
                base.PhdAdoClass.AddInputParameter<Int32>("inIncrPropertyLabelId", struc.IncrPropertyLabelId);
                base.PhdAdoClass.CmdType = CommandType.Text;
                
                base.PhdAdoClass.CmdText = "delete from PhdDefaults.Labels.IncrPropertyLabels where" + '\n' +
                                            "(IncrPropertyLabelId = @inIncrPropertyLabelId);";
                try
                {
                    base.PhdAdoClass.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// outAutoId is added last on purpose, because UpsertTable finds the output value by the
        /// index of the final parameter.
        /// </summary>
        private void SetupUpdate(IncrPropertyLabelsStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<Int32>("inIncrPropertyLabelId", struc.IncrPropertyLabelId);
            phdAdo.AddInputParameter<string>("inLabel", struc.Label);
            phdAdo.AddOutputParameter<Int32>("outAutoId");
        }

        /// <summary>
        /// Runs dbo.Upsert_IncrPropertyLabels for one record, marks the record Clean, and returns
        /// the id from the output parameter.
        /// </summary>
        private Int32 UpsertTable(ref IncrPropertyLabelsStruc struc, IPhdAdo phdAdo)
        {
            SetupUpdate(struc, phdAdo);
            
            // The index is the parameter count minus one, so after the three parameters from
            // SetupUpdate it is 2, which is outAutoId; this holds because callers pass
            // this.PhdAdoClass as phdAdo.
            Int32 newId = phdAdo.ExecuteNonQueryOut("dbo.Upsert_IncrPropertyLabels",
                                              CommandType.StoredProcedure,
                                              base.PhdAdoClass.Command.Parameters.Count - 1);
            struc.Status = RecordStatus.Clean;
            return newId;
        }

        /// <summary>
        /// Rows are ordered by IncrPropertyLabelId, so table entries come into the list in
        /// ascending id order.
        /// </summary>
        private void PrepRead()
        {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.CmdType = CommandType.Text;
            base.PhdAdoClass.CmdText = "select ipl.IncrPropertyLabelId, ipl.Label" + '\n' +
                                      "from PhdDefaults.labels.IncrPropertyLabels ipl" + '\n' +
                                      "order by ipl.IncrPropertyLabelId; ";
        }

        private void PrepRead(String inLabel)
        {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
            base.PhdAdoClass.CmdType = CommandType.Text;

            // BaseSelect is built in setupSqlStatements with the alias ipl, which this where
            // clause relies on.
            base.PhdAdoClass.CmdText = base.PhdSqlCode.BaseSelect + 
                                       " where (ipl.Label = @inLabel)";
        }

        /// <summary>
        /// PrimeOrdinals must run after ExecuteReader and before the first fillWorkStruct, since
        /// fillWorkStruct reads columns by the positions it stores.
        /// </summary>
        private void ReadRows()
        {            
            base.PhdAdoClass.ExecuteReader();
            PrimeOrdinals();
            while (base.PhdAdoClass.Read())
            {                
                fillWorkStruct();
                workList.AddFromRead(workStruct);
            }
        }

        protected override void fillWorkStruct()
        {
            // A new record is made for each row so that each entry added to the list is separate
            // from the last one.
            workStruct = new IncrPropertyLabelsStruc();

            workStruct.IncrPropertyLabelId = base.PhdAdoClass.GetInt32(IncrPropLblConst.IncrPropertyLabelIdPos);
            // Labels are trimmed, so padding stored in the column is not kept in the list.
            workStruct.Label = base.PhdAdoClass.GetString(IncrPropLblConst.LabelPos).Trim();
            workStruct.PropertyType = IncrementalPropertyEnum.Static;
        }
        /// <summary>
        /// Looks up the column positions by name from the open reader and stores them in the
        /// IncrPropLblConst fields.
        /// </summary>
        private void PrimeOrdinals()
        {
            IncrPropLblConst.IncrPropertyLabelIdPos = base.PhdAdoClass.GetOrdinal("IncrPropertyLabelId");
            IncrPropLblConst.LabelPos = base.PhdAdoClass.GetOrdinal("Label");
        }

        /// <summary>
        /// When fromIncremental is false only the table rows are read and caseId is ignored; the
        /// default caseId is 0.
        /// </summary>
        private void doTheRead(Boolean fromIncremental, Int32 caseId = 0)
        {
            Boolean deleteIfNoException = false;
            
            lock (this.lockObj)
            {
                // Clearing first means each read replaces the list contents rather than adding to
                // them.
                base.WorkList.Clear();
                
                try
                {
                    deleteIfNoException = OpenConn(false);
                    // Read table
                    ReadRows();

                    if (fromIncremental)
                    {
                        // We will uses this list to fill out the Log Columns grid
                        ReadStreamLabels();
                        ReadTemplateLabels(caseId);
                    }
                    
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to read the IncrPropertyLabels table.", ex);
                }
                finally
                {
                    CloseConn(deleteIfNoException);
                }
            }
        }

        /// <summary>
        /// Appends the rows of corp.readStreamCatLabel_Ids, read by position with column 0 as id
        /// and column 1 as label, each tagged Stream.
        /// </summary>
        private void ReadStreamLabels()
        {
            // The reader opened by ReadRows is closed before the same ado object runs the next
            // command.
            base.PhdAdoClass.CloseReader();
            
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "corp.readStreamCatLabel_Ids";

            base.PhdAdoClass.ExecuteReader();
            while (base.PhdAdoClass.Read())
            {
                workStruct = new IncrPropertyLabelsStruc();

                workStruct.IncrPropertyLabelId = base.PhdAdoClass.GetInt32(0);
                workStruct.Label = base.PhdAdoClass.GetString(1).Trim();
                workStruct.PropertyType = IncrementalPropertyEnum.Stream;

                workList.AddFromRead(workStruct);
            }
            
        }

        /// <summary>
        /// Replaces any trailing Template entries with the template labels that
        /// dbo.IncrParentCaseTemplateLabels returns for caseId.
        /// </summary>
        private void ReadTemplateLabels(Int32 caseId)
        {
            base.PhdAdoClass.CloseReader();
            // delete the old read 
            // because we might be doing another read.
            // Validity Key reads are kind of incremental.
            RemoveTemplateLables();

            base.PhdAdoClass.clearParameters();
            // Project and scenario ids are fixed at 1 here; only the case id comes from the
            // caller.
            base.PhdAdoClass.AddInputParameter<Int32>("inProjId", 1);
            base.PhdAdoClass.AddInputParameter<Int32>("inScenId", 1);
            base.PhdAdoClass.AddInputParameter<Int32>("inCaseId", caseId);
            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "dbo.IncrParentCaseTemplateLabels";

            base.PhdAdoClass.ExecuteReader();
            while (base.PhdAdoClass.Read())
            {
                workStruct = new IncrPropertyLabelsStruc();

                workStruct.IncrPropertyLabelId = base.PhdAdoClass.GetInt32(0);
                workStruct.Label = base.PhdAdoClass.GetString(1).Trim();
                 workStruct.PropertyType = IncrementalPropertyEnum.Template;

                workList.AddFromRead(workStruct);
            }

        }

        /// <summary>
        /// Removes Template entries from the end of the list back to the first entry that is not a
        /// Template; for example, [Static, Stream, Template, Template] loses its last two entries
        /// and stops at Stream.
        /// </summary>
        private void RemoveTemplateLables()
        {
            // it is import that this property type is added last!
            // because we are about to remove it if it exists.
            if (base.WorkList.Count > 0)
            {
                // The loop condition is checked before each removal, so it stops at once when the
                // last entry is not a Template.
                for (int i = base.WorkList.Count - 1; base.WorkList[i].PropertyType == IncrementalPropertyEnum.Template; i--)
                {
                    base.WorkList.RemoveAt(i);
                }
            }
        }

        // setupSqlStatements is called from the contructor
        private void setupSqlStatements()
        {
            // make sure any table changes update this name
            base.TableName = "IncrPropertyLabels";
            try
            {
                base.PhdSqlCode.BuildSelectStatment(base.TableName, "PhdDefaults.labels", "ipl");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);

        }

        /// <summary>
        /// Each list handler fires its own event with the list name IncrPropertyLabelsList and then
        /// marks the list dirty.
        /// </summary>
        protected override void ListAddEventHandler(Object sender,
                                              IncrPropertyLabelsStruc data)
        {
            var args = new PhdDbEventArgs<IncrPropertyLabelsStruc>(data, "IncrPropertyLabelsList");

            this.evMgr.Fire<IncrPropertyLabelsEvEnum,
                         PhdDbEventArgs<IncrPropertyLabelsStruc>>(
                               IncrPropertyLabelsEvEnum.IncrPropertyLabelsListAdded,
                               this, args);
            this.workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(Object sender,
                                              IncrPropertyLabelsStruc data)
        {
            var args = new PhdDbEventArgs<IncrPropertyLabelsStruc>(data, "IncrPropertyLabelsList");

            this.evMgr.Fire<IncrPropertyLabelsEvEnum,
                         PhdDbEventArgs<IncrPropertyLabelsStruc>>(
                               IncrPropertyLabelsEvEnum.IncrPropertyLabelsListChanged,
                               this, args);
            // A record changed to Delete status is also passed to saveToDeleted on the work list.
            if (data.Status == RecordStatus.Delete)
            {
                this.WorkList.saveToDeleted(data);
            }
            this.workList.ListDirty = true;

        }

        protected override void ListDeleteEventHandler(Object sender,
                                              IncrPropertyLabelsStruc data)
        {
            var args = new PhdDbEventArgs<IncrPropertyLabelsStruc>(data, "IncrPropertyLabelsList");

            this.evMgr.Fire<IncrPropertyLabelsEvEnum,
                         PhdDbEventArgs<IncrPropertyLabelsStruc>>(
                               IncrPropertyLabelsEvEnum.IncrPropertyLabelsListDeleted,
                               this, args);
            this.workList.ListDirty = true;
        }

        /// <summary>
        /// Creates the IncrPropertyLabels data table with three columns: IncrPropertyLabelId as an
        /// int with the extra argument true, Label as a string and RowAction as an int.
        /// </summary>
        protected void buildTableSchema()
        {
            // buildTableSchema uses the Select table name to count selected columns 
            // and construct the data table.
            base.createDataTable("IncrPropertyLabels");
            base.buildTableSchema("IncrPropertyLabelId", "int", true);
            base.buildTableSchema("Label", "string");
            base.buildTableSchema("RowAction", "int");
        }

    }
}
