/*
 * Loads a user's batch print definitions through stored procedures into an in-memory list of
 * batches, each holding its detail report rows, together with lookup lists for sort orders,
 * filters, scenarios and report groups, and writes changed batches back. readBatchReports first
 * reloads the lookup lists, then runs the read procedure and groups the flat result rows into
 * batches and details by control breaks. Column ordinals are resolved on each read into static
 * fields of BatchReportsConst, and both fill helpers read the reader's current row, so they only
 * work inside the read loop. Saving sends one batch at a time: its deleted and changed details go
 * into a reusable table-valued parameter, the upsert procedure runs inside a transaction, and on
 * success the batch and its details become Clean. All calls share one data access object, so its
 * parameters and command are reset before each use.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt.BatchPrint;
using d = PRIVARA.PhdSql.CreateDal;
using t = PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Rpt {
	//---------------------------------------------------------------------------------------------
	// This is the entity class for the BatchPrint (BatchPrint_ table)
	//---------------------------------------------------------------------------------------------
	public class BatchReports {
		/// <summary>
		/// One data access object shared by every read and save in this class, so each method
		/// resets its parameters and command text before use.
		/// </summary>
		private IPhdAdo ado;
		/// <summary>
		/// Batches in the order their first row arrives from the read procedure; each batch owns
		/// its own list of detail rows.
		/// </summary>
		private phdBaseListCl<BatchReportsStruc> batchReports;
		/// <summary>
		/// Created lazily on the first save and kept, since it is only needed to build the table
		/// parameter's schema.
		/// </summary>
		private dataTableByType dtBytype;
		/// <summary>
		/// Table-valued parameter reused across saves; its rows are cleared before each batch is
		/// filled.
		/// </summary>
		private DataTable updateTable;
		/// <summary>
		/// Supplies the ReportId values written for newly inserted detail rows during a save.
		/// </summary>
		private t.SequenceGenerator sg;
		//
		// properties to support the Filters table
		public List<BatchPrint.supportStruc> SortOrders;
		/// <summary>
		/// Lookup lists are rebuilt as new instances on every readBatchReports call, so a caller
		/// holding an earlier list keeps the old contents.
		/// </summary>
		public List<BatchPrint.supportStruc> Filters;
		public List<supportStruc> Scenarios;
		public List<supportStruc> reportGroups;
		//
		// Number of batch reports read
		public int NumberBatchReports {
			// Counts batches only; detail rows are counted per batch through ReportStrucs.
			get { return batchReports.Count; }
		}
		//
		// gets the list of BatchReports
		public phdBaseListCl<BatchReportsStruc> BatchReportsList {
			// Returns the live list, so changes made by callers are what saveBatchPrint later
			// sends.
			get { return batchReports; }
		}
		//
		//-------------------------------------------------------------------------
		// Standard constructor
		//-------------------------------------------------------------------------
		public BatchReports() {
			ado = d.phdSqlDalCl.CreatePhdSqlDal(true, "");
			// Starts empty; nothing is loaded until readBatchReports is called.
			batchReports = new phdBaseListCl<BatchReportsStruc>();
			// -1, -1 causes non parameterized creation of SG instance.
			sg = new t.SequenceGenerator(-1, -1);
		}
		//---------------------------------------------------------------------
		// Clear
		// Note the delete list is cleared.  
		//---------------------------------------------------------------------
		public void Clear() {
			// Each batch's detail list is cleared before the outer list, so batch objects still
			// referenced elsewhere are left with no details.
			if (batchReports != null) {
				for (int i = 0; i < batchReports.Count; i++) {
					batchReports[i].ReportStrucs.Clear();
				}
				batchReports.Clear();
			}
		}
		//-------------------------------------------------------------------------------
		// Read BatchReports Rows
		// The Batch Report Name is read as well as the Type of report and the report name.
		//-------------------------------------------------------------------------------
		public void readBatchReports() {
			BatchReportsStruc batchReport;
			BatchReportStruc breakdetail;
			phdBaseListCl<BatchReportStruc> breakDetails = null;

			int batchReportIdRead;
			// The current values start at -1 and empty so that the first row always triggers both
			// the batch break and the detail break.
			int currentbatchReportId = -1;
			string reportNameRead;
			string currentReportName = string.Empty;
			int ordinalPositionRead;
			int currentOrdinalPos = -1;
			int currentBreakId = -1;
			// The support lists are read first because that call opens and closes its own
			// connection and resets the shared parameters; setUpSpCall then replaces them for the
			// main read.
			readSupportLists();
			Clear();
			setUpSpCall();
			try {
				ado.openConnection();
				ado.ExecuteReader();
				// Ordinals must be looked up after ExecuteReader and before the first Read, since
				// both fill helpers index columns by these stored positions.
				primeOrdinals();
				while (ado.Read()) {
					batchReportIdRead = ado.GetInt32(BatchReportsConst.BatchReportsIdPos);
					// on control break build a BatchReport
					if (batchReportIdRead != currentbatchReportId) {
						// A new batch starts whenever the id differs from the previous row, so
						// rows for one batch must arrive together; an id seen again after a
						// different one produces a second batch.
						batchReport = fillReportsStruc(batchReportIdRead);
						batchReports.Add(batchReport);
						currentbatchReportId = batchReportIdRead;
						breakDetails = batchReport.ReportStrucs;
					}
					reportNameRead = ado.GetString(BatchReportsConst.ReportNamePos).Trim();
					ordinalPositionRead = ado.GetInt32(BatchReportsConst.ordinalposPos);
					// A new detail is added when the batch id, report name or ordinal position
					// changes. Example: rows (5,"A",1), (5,"A",1), (5,"B",2), (7,"",0) give batch
					// 5 with details A and B, and batch 7 with no details.
					if (currentBreakId != batchReportIdRead || reportNameRead != currentReportName || ordinalPositionRead != currentOrdinalPos) {
						// An empty report name means the batch row carries no report, so the batch
						// is kept without details and the break values are left unchanged.
						if (reportNameRead != "") {
							currentReportName = reportNameRead;
							currentBreakId = batchReportIdRead;
							currentOrdinalPos = ordinalPositionRead;
							breakdetail = fillReportStruc(currentbatchReportId, reportNameRead);
							breakDetails.Add(breakdetail);
						}
					}
				}
			} catch (System.Exception e) {
				// Any failure, including a missing column in primeOrdinals, is rethrown with the
				// original exception as the inner exception; batches read before the failure stay
				// in the list.
				throw new System.Exception("Reading the batch reports failed.", e);
			} finally {
				// The connection is closed only if it is still open, covering failures that happen
				// before or after openConnection.
				if (ado.State != ConnectionState.Closed) {
					ado.closeConnection();
				}
			}
		}
		//---------------------------------------------------------------
		//
		//---------------------------------------------------------------
		private BatchReportsStruc fillReportsStruc(int batchReportIdRead) {
			// Reads the batch-level columns from the current row, so it must be called while the
			// reader is positioned on the row that started the batch.
			return new BatchReportsStruc {
				BatchReportsId = batchReportIdRead,
				BatchName = ado.GetString(BatchReportsConst.BatchNamePos).Trim(),
				ProtectionLevel = (t.ProtectionLevels)ado.GetInt16(BatchReportsConst.ProtectionPos)
			};
		}
		//---------------------------------------------------------------
		//
		//---------------------------------------------------------------
		private BatchReportStruc fillReportStruc(int breakId, string brName) {
			// Reads the detail columns from the current row; ReportGroupProtectionLevel is set to
			// All here instead of being taken from the row.
			return new BatchReportStruc {
				BatchReportsId = breakId,
				ReportName = brName,
				ReportLabel = ado.GetString(BatchReportsConst.ReportLabelPos).Trim(),
				ScenarioId = ado.GetInt32(BatchReportsConst.ScenarioIdPos),
				ScenarioLabel = ado.GetString(BatchReportsConst.ScenarioLabelPos).Trim(),
				SortId = ado.GetInt32(BatchReportsConst.SortIdPos),
				SortLabel = ado.GetString(BatchReportsConst.SortLabelPos).Trim(),
				SortProtectionLevel = (t.ProtectionLevels)ado.GetInt16(BatchReportsConst.SortProtectionPos),
				FilterId = ado.GetInt32(BatchReportsConst.FilterIdPos),
				FilterLabel = ado.GetString(BatchReportsConst.FilterLabelPos).Trim(),
				FilterProtectionLevel = (t.ProtectionLevels)ado.GetInt16(BatchReportsConst.FilterProtectionPos),
				ReportGroupId = ado.GetInt32(BatchReportsConst.ReportGroupIdPos),
				ReportGroupLabel = ado.GetString(BatchReportsConst.ReportGroupLabelPos).Trim(),
				ReportGroupProtectionLevel = t.ProtectionLevels.All,
				ordinalPos = ado.GetInt32(BatchReportsConst.ordinalposPos),
				ReportId = ado.GetInt32(BatchReportsConst.reportIdPos)
			};
		}
		//-------------------------------------------------------------------------
		// setUpSpCall
		//-------------------------------------------------------------------------
		private void setUpSpCall() {
			// Clearing first matters because the same object still holds the parameters of the
			// support-list call.
			ado.clearParameters();
			// The read procedure is scoped to the current user's id.
			ado.AddInputParameter<int>("inUserId", t.CurrentUserClass.Instance.CurrentUserId);
			ado.CmdType = CommandType.StoredProcedure;
			ado.CmdText = "BatchPrint.readBatchReports";
		}
		//------------------------------------------------------------------------------
		// primeOrdinals
		//------------------------------------------------------------------------------
		private void primeOrdinals() {
			// Each GetOrdinal fails if the result set lacks that column name, which aborts the
			// whole read.
			BatchReportsConst.BatchReportsIdPos = ado.GetOrdinal("BatchReportsId");
			BatchReportsConst.BatchNamePos = ado.GetOrdinal("BatchName");
			BatchReportsConst.ReportNamePos = ado.GetOrdinal("ReportName");
			BatchReportsConst.ReportLabelPos = ado.GetOrdinal("ReportLabel");
			BatchReportsConst.ScenarioIdPos = ado.GetOrdinal("ScenarioId");
			BatchReportsConst.ScenarioLabelPos = ado.GetOrdinal("ScenarioLabel");
			BatchReportsConst.SortIdPos = ado.GetOrdinal("SortId");
			BatchReportsConst.SortLabelPos = ado.GetOrdinal("SortLabel");
			BatchReportsConst.SortProtectionPos = ado.GetOrdinal("SortProtection");
			BatchReportsConst.FilterIdPos = ado.GetOrdinal("FilterId");
			BatchReportsConst.FilterLabelPos = ado.GetOrdinal("FilterLabel");
			BatchReportsConst.FilterProtectionPos = ado.GetOrdinal("FilterProtection");
			BatchReportsConst.ReportGroupIdPos = ado.GetOrdinal("ReportGroupId");
			BatchReportsConst.ReportGroupLabelPos = ado.GetOrdinal("ReportGroupLabel");
			BatchReportsConst.ReportGroupProtectionPos = ado.GetOrdinal("ReportGroupProtection");
			BatchReportsConst.ProtectionPos = ado.GetOrdinal("ProtectionLevel");
			BatchReportsConst.ordinalposPos = ado.GetOrdinal("OrdinalPos");
			BatchReportsConst.reportIdPos = ado.GetOrdinal("reportId");
		}
		//--------------------------------------------------------------------------
		// saveBatchPrint
		//--------------------------------------------------------------------------
		public void saveBatchPrint() {
			// Each batch is saved in its own connection and transaction, so a failure on one batch
			// leaves earlier batches already saved and later ones untouched.
			for (int i = 0; i < batchReports.Count; i++) {
				saveBatchPrint(batchReports[i]);
			}
		}
		//-------------------------------------------------------------------------------
		//
		//-------------------------------------------------------------------------------
		public void saveBatchPrint(BatchReportsStruc brStruc) {
			// Parameters and the table parameter are built before the connection opens; this also
			// empties the batch's deleted list.
			setupParameters(brStruc);
			try {
				ado.openConnection();
				ado.BeginTransaction();
				if (brStruc.Status == t.RecordStatus.Insert) {
					// The last parameter index is the outAutoId output, which setupParameters adds
					// last; for a new batch the returned id replaces the -1 placeholder when it is
					// positive.
					int autoId = ado.ExecuteNonQueryOut("BatchPrint.upsertBatchReports", CommandType.StoredProcedure, ado.Command.Parameters.Count - 1);
					// A zero or negative result leaves BatchReportsId unchanged.
					if (autoId > 0) {
						brStruc.BatchReportsId = autoId;
					}
				}else {
					ado.ExecuteNonQueryOut("BatchPrint.upsertBatchReports", CommandType.StoredProcedure, ado.Command.Parameters.Count - 1);
				}
				// The batch and its detail rows are marked Unchanged as soon as the call succeeds,
				// so a later save does not send the same details again.
				brStruc.Status = t.RecordStatus.Clean;
				for (int i = 0; i < brStruc.ReportStrucs.Count; i++) {
					brStruc.ReportStrucs[i].Status = t.RecordStatus.Clean;
				}
			} catch (System.Exception e) {
				// The error flag is set before the finally block runs EndTransaction, so the
				// transaction is ended knowing the call failed; the exception is then rethrown
				// wrapped.
				ado.TransactionError = true;
				throw new System.Exception("Unable to process the batch reports.", e);
			} finally {
				// The transaction is ended and the connection closed on both success and failure.
				ado.EndTransaction();
				ado.closeConnection();
			}
		}
		//-------------------------------------------------------------------------------
		//
		//-------------------------------------------------------------------------------
		private void setupParameters(BatchReportsStruc brStruc) {
			// The table is prepared before the parameters because AddTableParameterByType below
			// takes the filled table.
			prepUpdateTable(); ;
			fillReportTable(brStruc);
			ado.clearParameters();
			ado.AddInputParameter<int>("inBatchReportsId", brStruc.BatchReportsId);
			ado.AddInputParameter<string>("inBatchName", brStruc.BatchName);
			ado.AddInputParameter<int>("inUserId", t.CurrentUserClass.Instance.CurrentUserId);
			ado.AddInputParameter<short>("inProtectionLevel", (short)brStruc.ProtectionLevel);
			// The batch's own record status is sent as an integer so the procedure can choose
			// between insert and update for the batch row.
			ado.AddInputParameter<int>("inRowAction", (int)brStruc.Status);
			ado.AddTableParameterByType("InReporttable", "batchPrint.BatchReportType", updateTable);
			// Must stay the last parameter added, since saveBatchPrint reads the output by index
			// Count - 1.
			ado.AddOutputParameter<int>("outAutoId");
		}
		//-------------------------------------------------------------------------------
		//
		//-------------------------------------------------------------------------------
		private void prepUpdateTable() {
			// The type helper is bound to the shared data access object the first time a save
			// runs.
			if (dtBytype == null) {
				dtBytype = new dataTableByType(ado);
			}
			// The first save creates the table from the database type batchPrint.BatchReportType;
			// later saves reuse it.
			if (updateTable == null) {
				updateTable = dtBytype.create("batchPrint", "BatchReportType");
			} else {
				// Without clearing, rows from the previous batch would be sent again with the next
				// one.
				updateTable.Rows.Clear();
			}

		}
		//-------------------------------------------------------------------------------
		// fillReportTable
		//-------------------------------------------------------------------------------
		private void fillReportTable(BatchReportsStruc brStruc) {
			DataRow row;
			//
			// the deleted report IDs
			for (int i = 0; i < brStruc.ReportStrucs.DeletedList.Count; i++) {
				// Deleted details are written first, each marked Delete, using the owning batch's
				// id and name instead of values stored on the detail.
				BatchReportStruc brs = brStruc.ReportStrucs.DeletedList[i];
				row = updateTable.NewRow();
				row[BatchReportsConst.tableBatchNamesIdPos] = brStruc.BatchReportsId;
				row[BatchReportsConst.tableBatchNamePos] = brStruc.BatchName;
				row[BatchReportsConst.tableReportNamePos] = brs.ReportName; 
				row[BatchReportsConst.tableScenarioIdPos] = brs.ScenarioId; 
				row[BatchReportsConst.tableReportGroupIdPos] = brs.ReportGroupId;
				row[BatchReportsConst.tableSortIdPos] = brs.SortId;
				row[BatchReportsConst.tableFilterIdPos] = brs.FilterId;
				row[BatchReportsConst.tableOrdinalPos] = brs.ordinalPos;
				row[BatchReportsConst.tableReportIdPos] = brs.ReportId;
				// The status column is set to Delete whatever status the detail had when it was
				// removed.
				row[BatchReportsConst.tableStatusPos] = t.RecordStatus.Delete;
				updateTable.Rows.Add(row);
			}
			// The deleted list is emptied as soon as its rows are copied, before the procedure
			// runs, so these rows are not included in a later save of this batch.
			brStruc.ReportStrucs.DeletedList.Clear();
			for (int i = 0; i < brStruc.ReportStrucs.Count; i++) {
				// Only details whose status is not Clean are sent; Clean details produce no row at
				// all.
				if (brStruc.ReportStrucs[i].Status != t.RecordStatus.Clean) {
					row = updateTable.NewRow();
					row[BatchReportsConst.tableBatchNamesIdPos] = brStruc.BatchReportsId;
					row[BatchReportsConst.tableBatchNamePos] = brStruc.BatchName;
					row[BatchReportsConst.tableReportNamePos] = brStruc.ReportStrucs[i].ReportName;
					row[BatchReportsConst.tableScenarioIdPos] = brStruc.ReportStrucs[i].ScenarioId;
					row[BatchReportsConst.tableReportGroupIdPos] = brStruc.ReportStrucs[i].ReportGroupId;
					row[BatchReportsConst.tableSortIdPos] = brStruc.ReportStrucs[i].SortId;
					row[BatchReportsConst.tableFilterIdPos] = brStruc.ReportStrucs[i].FilterId;
					row[BatchReportsConst.tableOrdinalPos] = brStruc.ReportStrucs[i].ordinalPos;
					// New details get their ReportId from the sequence generator; other details
					// keep the id read from the database.
					if (brStruc.ReportStrucs[i].Status == t.RecordStatus.Insert) {
						row[BatchReportsConst.tableReportIdPos] = sg.NextValue;
					} else {
						row[BatchReportsConst.tableReportIdPos] = brStruc.ReportStrucs[i].ReportId;
					}
					// The detail's own status is written so the procedure can tell inserted rows
					// from updated ones.
					row[BatchReportsConst.tableStatusPos] = brStruc.ReportStrucs[i].Status;
					updateTable.Rows.Add(row);
				}
			}

		}
		//-------------------------------------------------------------------------------
		//
		//-------------------------------------------------------------------------------
		private void readSupportLists() {
			// Fresh lists are created on each call, so repeated reads never append to earlier
			// results.
			SortOrders = new List<supportStruc>();
			Filters = new List<supportStruc>();
			Scenarios = new List<supportStruc>();
			reportGroups = new List<supportStruc>();


			ado.clearParameters();
			ado.AddInputParameter<int>("inUserId", t.CurrentUserClass.Instance.CurrentUserId);
			ado.CmdType = CommandType.StoredProcedure;
			ado.CmdText = "batchPrint.LoadSupportData";
			ado.openConnection();
			ado.ExecuteReader();
			// Result sets are consumed in a fixed order: sort orders, filters, scenarios, then
			// report groups; each missing result set leaves its list empty.
			fillSupportList(SortOrders);
			if (ado.NextResultSet()) {
				fillSupportList(Filters);
			}
			if (ado.NextResultSet()) {
				fillSupportList(Scenarios);
			}
			if (ado.NextResultSet()) {
				fillSupportList(reportGroups);
				// A fifth result set is also appended to reportGroups, and it is only checked when
				// the fourth one exists.
				if (ado.NextResultSet()) {
					fillSupportList(reportGroups);
				}
			}
			// The connection is closed outside any try block, so an exception while reading leaves
			// closing to the caller's path.
			ado.closeConnection();
		}
		//--------------------------------------------------------------------------------
		// fillSupportLists
		//--------------------------------------------------------------------------------
		private void fillSupportList(List<supportStruc> list) {
			// Every support result set is read by position: column 0 is the id, 1 the label, 2 the
			// protection level as a 16-bit value.
			while (ado.Read()) {
				supportStruc ss = new supportStruc();
				ss.Id = ado.GetInt32(0);
				ss.label = ado.GetString(1).Trim();
				ss.ProtectionLevel = (t.ProtectionLevels)ado.GetInt16(2);
				// Labels equal to no sort or no filter, ignoring case after trimming, are moved to
				// the front; if several are read, the last one ends up first.
				if (ss.label.ToLower() == "no sort" || ss.label.ToLower() == "no filter") {
					list.Insert(0, ss);
				} else {
					list.Add(ss);
				}
			}
		}
	}
	/// <summary>
	/// One batch definition with its id, name, protection level, record status and the detail rows
	/// it contains.
	/// </summary>
	public class BatchReportsStruc {
		public int BatchReportsId { get; set; }
		public string BatchName { get; set; }
		public t.ProtectionLevels ProtectionLevel { get; set; }
		public t.RecordStatus Status { get; set; }
		/// <summary>
		/// Tracks removed details separately in DeletedList, which fillReportTable reads to send
		/// delete rows.
		/// </summary>
		public phdBaseListCl<BatchReportStruc> ReportStrucs;
		//-------------------------------------------------------------------------------------
		// Constructor
		//-------------------------------------------------------------------------------------
		public BatchReportsStruc() {
			// Calling Clear here guarantees ReportStrucs is never null after construction.
			Clear();
		}
		//-------------------------------------------------------------------------------------
		// Clear - reset
		//-------------------------------------------------------------------------------------
		public void Clear() {
			// An id of -1 marks a batch not yet stored; a successful insert replaces it with the
			// returned id.
			BatchReportsId = -1;
			BatchName = string.Empty;
			ProtectionLevel = t.ProtectionLevels.All;
			// An existing list is cleared in place rather than replaced, so outside references to
			// it see the reset.
			if (ReportStrucs == null) {
				ReportStrucs = new phdBaseListCl<BatchReportStruc>();
			} else {
				ReportStrucs.Clear();
			}
		}
	}
	/// <summary>
	/// One report entry within a batch, holding the ids sent on save and the labels only shown
	/// after a read.
	/// </summary>
	public class BatchReportStruc {
		public int ordinalPos { get; set; }
		public int BatchReportsId { get; set; }
		public string ReportName { get; set; }
		public string ReportLabel { get; set; }
		public int ScenarioId { get; set; }
		public string ScenarioLabel { get; set; }
		public int ReportGroupId { get; set; }
		public string ReportGroupLabel { get; set; }
		public int ReportId { get; set; }
		public t.ProtectionLevels ReportGroupProtectionLevel { get; set; }
		public int SortId { get; set; }
		public string SortLabel { get; set; }
		public t.ProtectionLevels SortProtectionLevel { get; set; }
		public int FilterId { get; set; }
		public string FilterLabel { get; set; }
		public t.ProtectionLevels FilterProtectionLevel { get; set; }
		public t.RecordStatus Status { get; set; }
		//------------------------------------------------------------------
		// Constructor
		//------------------------------------------------------------------
		public BatchReportStruc() {
			// Every new detail starts Clean, so it is not sent on save until its Status is
			// changed.
			Clear();
		}
		//-------------------------------------------------------------------------------------
		// Clear - reset
		//-------------------------------------------------------------------------------------
		public void Clear() {
			ReportId = -1;
			BatchReportsId = -1;
			ReportName = string.Empty;
			ReportLabel = string.Empty;
			ScenarioId = -1;
			ScenarioLabel = string.Empty;
			SortId = -1;
			SortLabel = string.Empty;
			SortProtectionLevel = t.ProtectionLevels.All;
			FilterId = -1;
			FilterLabel = string.Empty;
			FilterProtectionLevel = t.ProtectionLevels.All;
			ReportGroupId = -1;
			ReportGroupLabel = string.Empty;
			ReportGroupProtectionLevel = t.ProtectionLevels.All;
			// Clean is the status fillReportTable skips, so a reset detail is excluded from the
			// next save.
			Status = t.RecordStatus.Clean;
		}
	}
}
