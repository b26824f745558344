using System;
using System.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables {
	public class CorpStatVarCaseProjQualifierClass : phdSqlBaseTable<MM_CorpStatVarCaseProjQualiferStruc> {
		private static readonly CorpStatVarCaseProjQualifierClass instance = new CorpStatVarCaseProjQualifierClass();
		private object lockObj;

		public SequenceGenerator seqGenerator;

		// returns the shared instance
		public static CorpStatVarCaseProjQualifierClass CorpStatVarCaseProjQualifierClassInstance {
			get {
				return instance;
			}
		}
		public static CorpStatVarCaseProjQualifierClass CorpStatVarCaseProjQualifierClassNewInstance(string dalLabel) {
			return new CorpStatVarCaseProjQualifierClass(dalLabel);
		}

		/// <summary>
		/// CorpStatVarCaseProjQualifierClass Constructor
		/// </summary>
		internal CorpStatVarCaseProjQualifierClass() {
			setupSqlStatements();
			this.lockObj = new object();
		}
		internal CorpStatVarCaseProjQualifierClass(string dalLabel)
			: base(dalLabel) {
			setupSqlStatements();
			this.lockObj = new object();
		}
		/// <summary>
		/// Returns the complete CorpStatVarCaseProjQualifier table.
		/// </summary>
		/// <returns>a list of all CorpStatVarCaseProjQualifierStruc</returns>
		public override phdBaseListCl<MM_CorpStatVarCaseProjQualiferStruc> getAll() {
			bool opened = false;
			PrepRead();
			// Clear runs before the read so the list holds only rows from this read, not rows left
			// from an earlier call.
			Clear();
			try {
				// OpenConn returns true only when this call opened the connection, so CloseConn in
				// finally leaves open a connection that a caller already had open.
				opened = OpenConn();
				ReadRows();
				return workList;
			} catch (PhdDbException e) {
				throw new Exception("Unable to read the Corp MM_Corp StatVar CaseProjQualifier table.", e);
			} finally {
				CloseConn(opened);
			}
		}
		/// <summary>
		/// Loops through the entire workList and updates any records that are dirty.
		/// </summary>
		public override void setAll() {
			MM_CorpStatVarCaseProjQualiferStruc rec = new MM_CorpStatVarCaseProjQualiferStruc();
			bool opened = false;

			// The same lock guards setAll and setById, so writes through one instance never
			// overlap; getAll does not take it.
			lock (this.lockObj) {
				try {
					opened = OpenConn();

					for (int i = 0; i < workList.Count; i++) {
						rec = workList[i];
						switch (rec.Status) {
							case RecordStatus.Change:
								// A Dirty record takes the procedure's return value as its new
								// CorpStaticVariableId, and the updated copy is written back so
								// the list keeps the changed Status.
								rec.CorpStaticVariableId = UpsertTable(ref rec, this.PhdAdoClass); workList[i] = rec;
								break;
							case RecordStatus.Insert:
								// A New record keeps its own CorpStaticVariableId; only its Status
								// is changed by the write, and the copy is stored back into the
								// list.
								UpsertTable(ref rec, this.PhdAdoClass); workList[i] = rec;
								break;
						}
					}
				} catch (PhdDbException e) {
					// Flags the shared connection's transaction as failed before rethrowing; only
					// the message of the original exception is carried forward.
					this.PhdAdoClass.TransactionError = true;
					throw new PhdDbException(e.Message);
				} finally {
					CloseConn(opened);
				}
			}
		}
		/// <summary>
		/// Writes a single record if it is new or dirty.
		/// </summary>
		/// <param name="struc">the struct to write</param>
		/// <returns>the struct after the write</returns>
		public MM_CorpStatVarCaseProjQualiferStruc setById(MM_CorpStatVarCaseProjQualiferStruc struc) {
			bool opened = false;
			lock (this.lockObj) {
				try {
					opened = OpenConn();
					switch (struc.Status) {
						case RecordStatus.Change:
							// Same rule as setAll: only a Dirty record takes the returned id.
							// Records in any other status are returned unchanged without touching
							// the database.
							struc.CorpStaticVariableId = UpsertTable(ref struc, this.PhdAdoClass);
							break;
						case RecordStatus.Insert:
							UpsertTable(ref struc, this.PhdAdoClass);
							break;
					}
					return struc;
				} catch (PhdDbException e) {
					this.PhdAdoClass.TransactionError = true;
					throw new PhdDbException(e.Message);
				} finally {
					CloseConn(opened);
				}
			}
		}

		#region Corp table specific code
		/// <summary>
		/// Sets up for an update of the table with the data in the passed struct
		/// </summary>
		/// <param name="struc">the structure to write to the table</param>
		/// <param name="phdAdo">the Dal being used for this write</param>
		private void SetupUpdate(MM_CorpStatVarCaseProjQualiferStruc struc
			, IPhdAdo phdAdo) {

			phdAdo.clearParameters();
			phdAdo.AddInputParameter<int>("inCorpStaticVariableId", struc.CorpStaticVariableId);
			phdAdo.AddInputParameter<int>("inCaseProjectionQualifierId", struc.CaseProjectionQualifierId);
			phdAdo.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
			// The output parameter is the fourth parameter, after the three inputs.
			phdAdo.AddOutputParameter<Int32>("outAutoId");
		}

		/// <summary>
		/// Writes out the passed struct to the table. 
		/// </summary>
		/// <param name="struc">the struct to save to the table</param>
		/// <param name="phdAdo">the Dal to use</param>
		private int UpsertTable(ref MM_CorpStatVarCaseProjQualiferStruc struc, IPhdAdo phdAdo) {
			int autoId;
			SetupUpdate(struc, phdAdo);
			autoId = phdAdo.ExecuteNonQueryOut("dbo.Upsert_MM_CorpStatVarCaseProjQualifier", CommandType.StoredProcedure, 3);
			// Marking the record NotDirty on the ref copy means a later setAll or setById skips it
			// until it is changed again.
			struc.Status = RecordStatus.Clean;
			return autoId;
		}

		/// <summary>
		/// Set up the SQL statement to read the entire table
		/// </summary>
		private void PrepRead() {
			PhdAdoClass.clearParameters();
			PhdAdoClass.CmdType = CommandType.Text;
			// Rows come back ordered by CorpStaticVariableId, so the work list is in that order
			// too.
			PhdAdoClass.CmdText = @"select svcpq.CorpStaticVariableId, svcpq.CaseProjectionQualifierId, svcpq.ModelDeckId
          from Corp.MM_CorpStatVarCaseProjQualifier svcpq
          order by svcpq.CorpStaticVariableId";
		}
		/// <summary>
		/// Read all the rows in the table
		/// </summary>
		private void ReadRows() {
			PhdAdoClass.ExecuteReader();
			while (PhdAdoClass.Read()) {
				fillWorkStruct();
				workList.AddFromRead(workStruct);
			}
		}
		/// <summary>
		/// Fills the workStruct with the contents of the current row
		/// </summary>
		protected override void fillWorkStruct() {
			// A new struct is created for each row so every entry added to the list is filled
			// separately.
			workStruct = new MM_CorpStatVarCaseProjQualiferStruc();
			workStruct.CorpStaticVariableId = PhdAdoClass.GetInt32(0);
			workStruct.CaseProjectionQualifierId = PhdAdoClass.GetInt32(1);
			workStruct.ModelDeckId = PhdAdoClass.GetInt32(2);
		}
		/// <summary>
		/// Opens the database connector, if it isn't already open
		/// </summary>
		/// <returns>returns true if this call for it to open it</returns>
		private bool OpenConn() {
			bool opened = false;
			if (PhdAdoClass.State != ConnectionState.Open) {
				PhdAdoClass.openConnection();
				opened = true;
			}
			return opened;
		}
		/// <summary>
		/// Closes the database connection, if it is indeed open
		/// </summary>
		/// <param name="opened">set to true if the caller wants it closed, otherwise leaves it untouched</param>
		private void CloseConn(bool opened) {
			if (opened && PhdAdoClass.State == ConnectionState.Open) {
				PhdAdoClass.closeConnection();
			}
		}
		#endregion
		/// <summary>
		/// Sets up the table identity, schema and sequence generator
		/// </summary>
		private void setupSqlStatements() {

			TableId = TableIdCl.TableId("mmStream");
			TableName = "mmStream";
			buildTableSchema();
			// The sequence generator starts from -1 and -1.
			seqGenerator = new SequenceGenerator(-1, -1);
		}
		protected void buildTableSchema() {
			base.createDataTable("MM_CorpStatVarCaseProjQualifier");

			base.buildTableSchema("CorpStaticVariableId", "int");
			base.buildTableSchema("CaseProjectionQualifierId", "int");
			base.buildTableSchema("ModelDeckId", "int");
			// RowAction is part of the schema, but the read query does not select it and
			// fillWorkStruct does not fill it.
			base.buildTableSchema("RowAction", "int");
		}
	}
}
