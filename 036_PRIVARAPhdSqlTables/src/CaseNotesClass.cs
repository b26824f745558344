namespace PRIVARA.PhdSql.Tables
{
    using System;
    using System.Data;
    using System.Text;
    using PhdSql.Framework.Dal;
    using PhdSql.Tables.Base;
    using PRIVARA.Common;
    using PRIVARA.EventManager;
	using System.ComponentModel;
using PRIVARA.PhdSql.Tables.CurrentCase;

    /// <summary>
    /// defines accessor methods for the CaseNotes table.
    /// </summary>
    public class CaseNotesClass : phdSqlBaseTable<CaseNotesStruc>
    {
        /// <summary>
        /// Shared singleton; setupSqlStatements runs while the type is initialised.
        /// </summary>
        private static readonly CaseNotesClass instance = new CaseNotesClass();
		private object lockObj;

        /// <summary>
        /// Gets singleton instance of CaseNotesClass.
        /// </summary>
        public static CaseNotesClass CaseNotesClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets new instance of CaseNotesClass for unit testing
        /// </summary>
        /// <param name="dalLabel">dataabase label</param>
        /// <returns>new instance of table class</returns>
        public static CaseNotesClass CaseNotesClassNewInstance(string dalLabel)
        {
    		return new CaseNotesClass(dalLabel);
        }

        /// <summary>
        /// Initializes a new instance of the CaseNotesClass class. 
        /// </summary>
        internal CaseNotesClass() 
        {
            this.setupSqlStatements();
			this.lockObj = new object();
        }

        /// <summary>
        /// Initializes a new instance of the CaseNotesClass class based upon second database connection. 
        /// </summary>
        /// <param name="dalLabel">database label for the second or alternate database.</param>
        internal CaseNotesClass(string dalLabel) : base(dalLabel)
        {
            this.setupSqlStatements();
			this.lockObj = new object();
        }

        /// <summary>
        /// Next id to hand to a new note, taken from the current working list.
        /// </summary>
        public int NextInsertedId
        {
            get { return this.WorkList.NextInsertedId; }
        }

        /// <summary>
        /// gets all the rows on the CaseNotes table.
        /// </summary>
        /// <returns>a phdBaseListCl of CaseNotesStruc</returns>
        public override phdBaseListCl<CaseNotesStruc> getAll()
        {
            // Notes are loaded through CaseNotes rather than this class's own SQL, and the list it
            // produces replaces workList.
            CaseNotes notes = new CaseNotes();
            notes.LoadCaseNotes();
            this.workList = notes.notesList;
            return this.workList;
        }

        /// <summary>
        /// get CaseNotes by primary key.
        /// </summary>
        /// <param name="struc">primary key field for the table.</param>
        /// <returns>a phdBaseList of CaseNotesStruc</returns>
        public virtual phdBaseListCl<CaseNotesStruc> getById(CaseNotesStruc struc)
        {
            return this.getByPk(struc);
        }

        /// <summary>
        /// Reads from an already executed reader supplied by the caller, then merges the rows into
        /// the working list.
        /// </summary>
        internal phdBaseListCl<CaseNotesStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<CaseNotesStruc> lst = new phdBaseListCl<CaseNotesStruc>();

            lock (this.lockObj)
            {
                // The shared accessor is swapped out for the duration of the read so
                // fillWorkStruct reads from the reader passed in.
                IPhdAdo original = this.PhdAdoClass;
                this.PhdAdoClass = ado;
                try
                {
                while (this.PhdAdoClass.Read())
                {
                    fillWorkStruct();
                    lst.AddFromRead(this.workStruct);
                }

                // merge new with existing list
                this.MergeLists(lst);
                }
                finally
                {
                // The original accessor is restored whether or not Read or MergeLists throws.
                this.PhdAdoClass = original;
                }
            }

            return lst;
        }

        /// <summary>
        /// gets list of case notes based upon the cluster order by.
        /// </summary>
        /// <param name="struc">structure identifying the contents of the search clause.</param>
        /// <param name="orderBy">name of cluster to use to order the rows.</param>
        /// <returns>A phdBaseListCl of CaseNotesStruc rows.</returns>
        public virtual phdBaseListCl<CaseNotesStruc> getByCluster(CaseNotesStruc struc, string orderBy)
        {
			phdBaseListCl<CaseNotesStruc> retList;

            lock (this.lockObj)
            {
                // TempOrderBy holds only for this one call and is reset to empty before the lock
                // is released.
                this.TempOrderBy = orderBy;
                retList = this.getByCluster(struc);
                this.TempOrderBy = string.Empty;
            }

            return retList;
        }

        /// <summary>
        /// Clears the CaseNotes structure and fills in the search field values.
        /// </summary>
        /// <param name="inCaseCaseId">case id to search for.</param>
        /// <param name="inUserId">user id; not used in the search.</param>
        /// <param name="inNoteDate">note date to search for.</param>
        /// <returns>a CaseNotesStruc primed with the search values.</returns>
        public virtual CaseNotesStruc primeClusterFields(int inCaseCaseId, int inUserId, DateTime inNoteDate)
        {
            CaseNotesStruc struc = new CaseNotesStruc();
            struc.Clear();
            struc.CaseCaseId = inCaseCaseId;
            // UserId is left at its cleared value, so the user id argument has no effect on the
            // search.
            struc.NoteDate = inNoteDate;

            return struc;
        }

        /// <summary>
        /// Update, insert the contents of struc to the database.
        /// </summary>
        /// <param name="struc">preloaded struc to change, delete or add.</param>
        /// <returns>Updated struc.</returns>
        public override CaseNotesStruc setById(CaseNotesStruc struc)
        {
            CaseNotes notesCase = new CaseNotes();

            // The struc is added to workList before writing, and the whole list is written, not
            // just this note.
            this.workList.Add(struc);

            notesCase.notesList = this.workList;
            notesCase.writeCaseNotes();

            return struc;
        }

        /// <summary>
        /// Save an unknown for all states of records in the store.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void setAll()
        {
            CaseNotes notesCase = new CaseNotes();

			// The shared workList is handed to the writer under the lock, so no read can replace
			// it partway through a write.
			lock (this.lockObj)
			{
                // write out case notes all at once
                notesCase.notesList = this.workList;
                notesCase.writeCaseNotes();
			}
        }

        /// <summary>
        /// Prepare to read table by a generic SQL key.
        /// </summary>
        private void setupSqlStatements()
        {
            this.TableId = TableIdCl.TableId("CaseNotes");
            this.TableName = "CaseNotes";

            // Column order here fixes the ordinals that fillWorkStruct reads by position: id 0,
            // case 1, date 3.
            this.baseSelect =
                @"select CaseNotesId, CaseCaseId, UserId,
 NoteDate, PrivateToCreator, IsSticky,
 NoteType, Note
  from Cases.Notes";

            this.DefaultOrderBy = " order by CaseCaseId, UserId, NoteDate";
            this.PkDefaultOrderBy = " order by CaseNotesId";
            this.defaultWhere = @"  where (CaseNotesId = @InCaseNotesId)";
            this.defaultRange = @" where (CaseNotesId >= @StartCaseNotesId and CaseNotesId <= @EndCaseNotesId)";

            // The empty insert, update and delete SQL means writes go only through
            // CaseNotes.writeCaseNotes.
            this.InsertRowsSql = string.Empty;
            this.UpdateRowsSql = string.Empty;
            this.DeleteRowsSql = string.Empty;

            this.buildTableSchema();
        }

        /// <summary>
        /// Populate the work structure from a row the PhdAdo object.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // Writes into the existing workStruct without creating a new one, so fields not read
            // here keep their earlier values.
            this.workStruct.CaseNotesId = this.PhdAdoClass.GetInt32(0);
            this.workStruct.CaseCaseId = this.PhdAdoClass.GetInt32(1);
            this.workStruct.NoteDate = this.PhdAdoClass.GetDateTime(3);
            // Reads index 7 (Note in baseSelect order).
            this.workStruct.Note = this.PhdAdoClass.GetString(7).Trim();
        }

        // Below events refer to past when binary tables were all that were created.
        // It is unlikely to be much use for this table except when building a new component over
        // an old one.
        protected override void ListAddEventHandler(object sender, CaseNotesStruc data)
        {
            PhdDbEventArgs<CaseNotesStruc> phdData = new PhdDbEventArgs<CaseNotesStruc>(data, "CaseNotesList");
            // Add raises the Changed event, not an Added one.
            this.evMgr.Fire(CaseNotesEvEnum.CaseNotesListChanged, this, phdData);
            this.workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, CaseNotesStruc data)
        {
            PhdDbEventArgs<CaseNotesStruc> phdData = new PhdDbEventArgs<CaseNotesStruc>(data, "CaseNotesList");
            this.evMgr.Fire(CaseNotesEvEnum.CaseNotesListChanged, this, phdData);

            // move the deleted row to the delete list
            if (data.Status == RecordStatus.Delete)
            {
                this.WorkList.saveToDeleted(data);
            }
            
            this.workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, CaseNotesStruc data)
        {
            PhdDbEventArgs<CaseNotesStruc> phdData = new PhdDbEventArgs<CaseNotesStruc>(data, "CaseNotesList");
            this.evMgr.Fire(CaseNotesEvEnum.CaseNotesListDeleted, this, phdData);
            this.workList.ListDirty = true;
        }

        protected void addRowToTable(CaseNotesStruc struc)
        {
            // The values must keep the order of the schema columns.
            base.addRowToTable(new object[] {
				struc.CaseNotesId,
				struc.CaseCaseId,
				DBNull.Value,
				struc.NoteDate,
				DBNull.Value,
				DBNull.Value,
				DBNull.Value,
				struc.Note,
				DBNull.Value
            });
        }

        protected void buildTableSchema()
        {
            // build table schema for use with typed dataset
            this.createDataTable("CaseNotes");
            
            this.buildTableSchema("CaseNotesId", "int", true);
            this.buildTableSchema("CaseCaseId", "int");
            this.buildTableSchema("UserId", "int");
            this.buildTableSchema("NoteDate", "DateTime");
            this.buildTableSchema("PrivateToCreator", "bool");
            this.buildTableSchema("IsSticky", "bool");
            this.buildTableSchema("NoteType", "int");
            this.buildTableSchema("Note", "string");
            this.buildTableSchema("RowAction", "int");
        }

        public void ImportData()
        {
            try
            {
                // Opened directly, bypassing OpenConn; closeConnection in finally runs even if
                // opening failed.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_CaseNotes");
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            finally
            {
                PhdAdoClass.closeConnection();
            }
        }
    }
}
