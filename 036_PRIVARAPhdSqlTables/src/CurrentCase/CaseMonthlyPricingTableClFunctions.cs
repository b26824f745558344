/*
 * Loads and saves the notes of the current user's scenario and case, plus one report note per
 * case, through an IPhdAdo data access object. A smaller class passes phase configuration reads to
 * a shared instance and searches a phase list. LoadCaseNotes runs a stored procedure, and readRows
 * reads the note rows and then the next result set for the report note. writeCaseNotes gathers
 * deleted and live notes into a DataTable, sends it as a table parameter to an upsert procedure,
 * then reloads the list. When there are no notes, only the report note is written. Connections are
 * opened only when needed and closed only by the method that opened them.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
	#region CaseNotes_class
	/// <summary>
	/// Holds a phase configuration list and a search key for it; reads go to
	/// ModelPhaseConfigurationClass rather than filling phaseConfigList here.
	/// </summary>
	class ModelPhaseConfigClass
	{
        private IPhdAdo phdAdo;
        internal phdBaseListCl<ModelPhaseConfigurationStruc> phaseConfigList;
        internal CurrentUserClass currentUser = CurrentUserClass.Instance;
        /// <summary>
        /// Both findModelPhaseIndex overloads use this struc as the binary search key, so it must
        /// hold the key fields the list is sorted by before a search.
        /// </summary>
        internal ModelPhaseConfigurationStruc searchStruc = new ModelPhaseConfigurationStruc();

		internal ModelPhaseConfigClass(IPhdAdo ado) 
        {
			phdAdo = ado;
		}

        public phdBaseListCl<ModelPhaseConfigurationStruc> PhaseConfigurationList 
        {
          get { return phaseConfigList; }
		}

        /// <summary>
        /// This method calls the overloaded version of readPhaseConfig using the current User Values and the ado member of the class.
        /// </summary>
        internal void ReadPhaseConfig()
        {
            ReadPhaseConfig(currentUser.ScenarioId, currentUser.CurrentCaseId);
        } // end internal void readPHaseConfig() {

        /// <summary>
        /// The project id always comes from the current user, while scenario and case come from the
        /// caller; nothing read is stored in this class.
        /// </summary>
        internal void ReadPhaseConfig(int scenId, int caseId)
        {
            ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.ReadPhaseConfiguration(currentUser.ProjectId, scenId, caseId,
                             phdAdo);
        } // end internal void readPhaseConfig()
	

		/// <summary>
		/// Returns the BinarySearch result of phaseConfigList; a negative value means no match.
		/// </summary>
		internal int findModelPhaseIndex(int scenId, int caseId) 
        {
            return phaseConfigList.BinarySearch(searchStruc);
        }

        internal int findModelPhaseIndex()
        {
            return phaseConfigList.BinarySearch(searchStruc);
        }
	}
	#endregion

    class CaseNotes
    {
        /// <summary>
        /// Reader ordinals used by fillWorkStruct; they follow the column order that
        /// dbo.Load_CaseNotes returns in its first result set.
        /// </summary>
        private const int CaseCaseIdPos = 0;
        private const int NoteDatePos = 1;
        private const int NotePos = 2;
        private const int CaseNotesIdPos = 3;
        private const int RecordStatusPos = 4;
        internal CaseReportNoteStruc ReportNote;

		private bool currentUserOnly;
        private CurrentUserClass currentUser = CurrentUserClass.Instance;
		private DataTable noteTable;
        private IPhdAdo phdAdo;
        private phdSqlCodeTable phdSqlCode;
        internal phdBaseListCl<CaseNotesStruc> notesList;

        internal CaseNotes()
            : this(phdSqlDalCl.CreatePhdSqlDal(true, ""))
        { 
        } // end default constructor


        internal CaseNotes(IPhdAdo ado) 
        {
            phdAdo = ado;
            notesList = new phdBaseListCl<CaseNotesStruc>();
            phdSqlCode = new phdSqlCodeTable();
         } // end constructor

		/// <summary>
		/// The constructor always creates notesList, so the lazy load runs only after a caller has
		/// set the list to null.
		/// </summary>
		internal phdBaseListCl<CaseNotesStruc> CaseNotesList 
        {
            get 
            {
                if (notesList == null)
                    LoadCaseNotes();
                return notesList;
            }
            set { notesList = value; }
		} // end CaseNotes

		internal bool CurrentUserOnly 
        {
			get { return currentUserOnly; }
			set { currentUserOnly = value; }
		} // end currentUserOnly

		/// <summary>
		/// Expects a reader already open on phdAdo at the notes result set; this method does not
		/// execute a command itself.
		/// </summary>
		internal void readCaseNotes() 
        {
            newNoteList();

            try
            {
                readRows(phdAdo);
                // A fresh read matches the database, so the list is marked clean.
                notesList.ListDirty = false;
            }
            catch (Exception ex)
            {
                throw new Exception("Current Case, CaseNotes Read failed.", ex);
            }
		} // end readCaseNotes


        /// <summary>
        /// NEW adaption to all the other PHd DAL classes
        /// </summary>
        internal void LoadCaseNotes()
        {
            // Records whether this method opened the connection, so the finally block closes only
            // a connection it owns.
            bool closeConnection = false;
            newNoteList();

            // Parameters left from an earlier command on the shared ado object are cleared before
            // the new ones are added.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
            phdAdo.AddInputParameter<int>("inCaseId", currentUser.CurrentCaseId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "dbo.Load_CaseNotes";

            try
            {
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    closeConnection = true;
                }

                phdAdo.ExecuteReader();
                // readRows also calls ReadReportNote, so the report note is read with the notes.
                notesList = readRows(phdAdo);
                notesList.ListDirty = false;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
             finally
            {
                if (closeConnection)
                    phdAdo.closeConnection();
            }
        } // end LoadCaseNotes

        /// <summary>
        /// The report note comes from the second result set, and only its first row is used. If
        /// there is no such set or row, an empty note keyed to the current user's scenario and case
        /// is made, so ReportNote is never null after a read.
        /// </summary>
        private void ReadReportNote()
        {
            ReportNote = null;
            if (phdAdo.NextResultSet() && phdAdo.Read())
            {
                ReportNote = new CaseReportNoteStruc();
                ReportNote.ScenarioId = phdAdo.GetInt32(0);
                ReportNote.caseId = phdAdo.GetInt32(1);
                ReportNote.Note = phdAdo.GetString(2).Trim();
            } // end if
            if (ReportNote == null)
            {
                ReportNote = new CaseReportNoteStruc();
                ReportNote.ScenarioId = currentUser.ScenarioId;
                ReportNote.caseId = currentUser.CurrentCaseId;
                ReportNote.Note = String.Empty;
            }
        } // end readReportNote

        /// <summary>
        /// Reads until the current result set is exhausted, then moves to the next set for the
        /// report note. The reader must therefore still be on the first result set when this is
        /// called.
        /// </summary>
        internal phdBaseListCl<CaseNotesStruc> readRows(IPhdAdo ado)
        {
            while (phdAdo.Read())
            {
                CaseNotesStruc tempStruc = fillWorkStruct();
                notesList.AddFromRead(tempStruc);
            } // end while loop

            ReadReportNote();
            return notesList;
        } // end readData()

        /// <summary>
        /// Builds one note from the current reader row and marks it Clean, because it matches the
        /// stored row.
        /// </summary>
        protected CaseNotesStruc fillWorkStruct()
        {
            CaseNotesStruc caseNotesStruc = new CaseNotesStruc();
            {
                caseNotesStruc.CaseCaseId = phdAdo.GetInt32(CaseCaseIdPos);
                caseNotesStruc.NoteDate = phdAdo.GetDateTime(NoteDatePos);
                caseNotesStruc.Note = phdAdo.GetString(NotePos).Trim();
                caseNotesStruc.CaseNotesId = phdAdo.GetInt32(CaseNotesIdPos);
                caseNotesStruc.Status = RecordStatus.Clean;
            }

            return caseNotesStruc;
        } // end public void fillWorkStruct()

        /// <summary>
        /// ReportNote must already be set by a load, or the status check below throws. The method
        /// returns at once when the report note is unchanged and there are no notes and no
        /// deletions.
        /// </summary>
        internal void writeCaseNotes()
        {
            if((ReportNote.Status == RecordStatus.Clean) &&
                (notesList == null || (notesList.Count <= 0 && notesList.DeletedList.Count <= 0)))
            {
                return;
            }

            // The table is built once and reused; clearing its rows keeps rows from a previous
            // write from being sent again.
            if (noteTable == null)
                noteTable = MakeNoteTable();
            else
                noteTable.Rows.Clear();

            int tmpScenId = currentUser.ScenarioId;

            try
            {
                // Each removed note is stamped Delete before its row is added, so the procedure
                // receives that status in the RecordStatus column.
                for (int loop = notesList.DeletedList.Count - 1; loop >= 0; loop--)
                {
                    notesList.DeletedList[loop].Status = RecordStatus.Delete;
                    AddTableRow(notesList.DeletedList[loop], tmpScenId);
                } // end for loop

                // Example: the report note was edited, and the case has no notes and no deletions;
                // only the report note merge runs, and the method returns without reloading.
                if (notesList.Count <= 0 && notesList.DeletedList.Count <= 0)
                {
                    WriteReportNote();
                    return;
                }

                // Every live note is sent with its current status, including Clean ones, and the
                // procedure decides what to do with each row.
                for (int loop = 0; loop < notesList.Count; loop++)
                {
                    AddTableRow(notesList[loop], tmpScenId);
                } // end for loop

                if (noteTable.Rows.Count > 0)
                    WriteNotes();

                // Reloads from the database so that new notes get their stored ids. The reader
                // left open by LoadCaseNotes is closed, and the deleted list is emptied so those
                // rows are not sent again.
                notesList.Clear();
                LoadCaseNotes();
                phdAdo.CloseReader();
                notesList.ListDirty = false;
                notesList.DeletedList.Clear();
            } // end try block
            catch (Exception ex)
            {
                throw new Exception("Current Case, Case Notes Update failed.", ex);
            }
        } // end method writeCaseNotes()

        /// <summary>
        /// Column positions match MakeNoteTable: 0 case id, 1 date, 2 note text, 3 note id, 4
        /// status. A null note is stored as placeholder text.
        /// </summary>
        private void AddTableRow(CaseNotesStruc struc, int scenId)
        {
            DataRow aRow = noteTable.NewRow();
            aRow.SetField<int>(3, struc.CaseNotesId);
            aRow.SetField<int>(0, struc.CaseCaseId);
            aRow.SetField<DateTime>(1, struc.NoteDate);
            if (struc.Note == null)
            { aRow.SetField<String>(2, "Nothing Entered"); }
            else { aRow.SetField<String>(2, struc.Note); }
            aRow.SetField<int>(4, (int)struc.Status);
            noteTable.Rows.Add(aRow);
        } // end AddTableRow

        /// <summary>
        /// make the notes table including the new fields of cases, short description and notes.
        /// </summary>
        /// <returns></returns>
        private DataTable MakeNoteTable()
        {
            // The column order is the order the rows are filled in, and the table is passed to the
            // procedure as the Cases.noteType table parameter.
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("CaseCaseId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);
            dc = new DataColumn("NoteDate", System.Type.GetType("System.DateTime"));
            dt.Columns.Add(dc);
            dc = new DataColumn("Note", System.Type.GetType("System.String"));
            dt.Columns.Add(dc);
            dc = new DataColumn("CaseNotesId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);
            dc = new DataColumn("RecordStatus", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);
            return dt;
        } // end make note Table

        /// <summary>
        /// Merges the report note on scenario and case. Status value 3 deletes a matched row, 2
        /// updates a matched row, and 1 inserts when there is no match. Any other pair does
        /// nothing, for example status 2 with no stored row.
        /// </summary>
        private void WriteReportNote()
        {
            bool closeAdo = false;
            if (ReportNote.Status == RecordStatus.Clean)
            {
                return;
            }
            
            if (phdAdo.State != ConnectionState.Open)
            {
                phdAdo.openConnection();
                closeAdo = true;
            }

            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", ReportNote.ScenarioId);
            phdAdo.AddInputParameter<int>("inCaseId", ReportNote.caseId);
            phdAdo.AddInputParameter<string>("inRptNote", ReportNote.Note);
            phdAdo.AddInputParameter<Int32>("inRptNoteStatus", (int)ReportNote.Status);
            phdAdo.CmdType = CommandType.Text;

            phdAdo.CmdText = "merge cases.ReportNotes as target using\r\n" +
                                "         (select @inScenId, @inCaseId, @inRptNote, @inRptNoteStatus) as \r\n" +
                                "         source(ScenId, CaseId, RptNote, RptNoteStatus) on \r\n" +
                                "           target.ScenarioId = source.ScenId and \r\n" +
                                "       \ttarget.CaseId = source.CaseId \r\n" +
                                "         when matched and (source.RptNoteStatus = 3) then \r\n" +
                                "           delete\r\n" +
                                "         when matched and (source.RptNoteStatus = 2) then \r\n" +
                                "           update set target.Note = source.RptNote\r\n" +
                                "         when not matched and (source.RptNoteStatus = 1) then \r\n" +
                                "           insert(ScenarioId, CaseId, Note)\r\n" +
                                "       \tvalues(source.ScenId, source.CaseId, source.RptNote);";
            phdAdo.ExecuteNonQuery();

            // The connection is closed only if this method opened it and it is still not closed.
            if (closeAdo == true && phdAdo.State != ConnectionState.Closed)
                phdAdo.closeConnection();

        } // end private void writeReportNote()

        private void WriteNotes()
        {
            bool closeAdo = false;
            if (phdAdo.State != ConnectionState.Open)
            {
                phdAdo.openConnection();
                closeAdo = true;
            }

            phdAdo.clearParameters();
            // The note table and the report note fields go in a single procedure call, so the
            // report note is saved with the notes here and WriteReportNote is not called.
            phdAdo.AddTableParameterByType("InTable", "Cases.noteType", noteTable);
            phdAdo.AddInputParameter<int>("inScenId", ReportNote.ScenarioId);
            phdAdo.AddInputParameter<int>("inCaseId", ReportNote.caseId);
            phdAdo.AddInputParameter<string>("inRptNote", ReportNote.Note);
            phdAdo.AddInputParameter<Int32>("inRptNoteStatus", (int)ReportNote.Status);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "cases.upsert_CaseNotes";
            phdAdo.ExecuteNonQuery();

            if (closeAdo == true && phdAdo.State != ConnectionState.Closed)
                phdAdo.closeConnection();

         }// end method WriteNotes()

        /// <summary>
        /// The existing instance is cleared rather than replaced, so callers that hold the list see
        /// the reloaded contents.
        /// </summary>
        private void newNoteList()
        {
            if (notesList == null)
                notesList = new phdBaseListCl<CaseNotesStruc>();
            else
                notesList.Clear();
        } // end private void newNoteList()

    } // end PRIVARA.PhdSql.TableCl.CaseNotes.Functions class
} // end namespace
