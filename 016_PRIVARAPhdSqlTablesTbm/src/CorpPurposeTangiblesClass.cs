/*
 * Copies Corp.PurposeTangibles rows from a source database into the target, rewriting each of the
 * four id columns through old-to-new mapping tables, and also reads the table into a list.
 * Add_CorpPurposeTangibles loads the three MergeCorp_ mapping tables on this instance's connection
 * and fetches the matching source rows. It translates them with Get_FilteredColVal, deletes the
 * target rows for the new investment ids, bulk-inserts the translated rows and drops the work
 * tables. Reads go through PrepRead and then doTheRead, which locks, clears workList and refills
 * it through ReadRows, PrimeOrdinals and fillWorkStruct. Column ordinals live in static
 * CorpPurposeTangiblesConst fields that every instance shares.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.EventManager;

#endregion

namespace PRIVARA.PhdSql.Tables.Tbm
{
	public class CorpPurposeTangiblesClass : phdSqlBaseTable<CorpPurposeTangiblesStruc>
	{
		#region Constructor

		/// <summary>
		/// Unlike the other constructors, this one runs no setup and does nothing with its
		/// argument.
		/// </summary>
		public CorpPurposeTangiblesClass(int iVal)
		{
		}

		/// <summary>
		/// Shared instance, built once through the parameterless internal constructor when the
		/// static field is initialised.
		/// </summary>
		public static CorpPurposeTangiblesClass CorpPurposeTangiblesClassInstance
		{
			get { return instance; }
		}

		/// <summary>
		/// Returns a new instance, not the shared one, bound to the given data-layer label and with
		/// its own lock object.
		/// </summary>
		public static CorpPurposeTangiblesClass CorpPurposeTangiblesClassNewInstance(string dalLabel)
		{
			return new CorpPurposeTangiblesClass(dalLabel);
		}

		internal CorpPurposeTangiblesClass()
		{
			setupSqlStatements();
			lockObj = new object();
		}

		internal CorpPurposeTangiblesClass(string dalLabel)
			: base(dalLabel)
		{
			setupSqlStatements();
			lockObj = new object();
		}
        #endregion

		#region Method OverRides

		/// <summary>
		/// Runs PhdLoad.PurposeTangibles with no parameters, so workList is replaced by every row
		/// the procedure returns.
		/// </summary>
		public override phdBaseListCl<CorpPurposeTangiblesStruc> getAll()
		{
			PrepRead();
			doTheRead();
			
			return workList;
		}

		/// <summary>
		/// Reads the rows for the PurposeInvestmentId and PurposeModelId of the struc argument.
		/// </summary>
		public override phdBaseListCl<CorpPurposeTangiblesStruc> getByPk(CorpPurposeTangiblesStruc struc)
		{
			// The procedure is filtered only by investment id, and RemoveAll then drops rows whose
			// model id differs. With rows (4,1) and (4,2) and a struc of (4,2), one row remains.
			PrepRead(struc.PurposeInvestmentId);
			doTheRead();
			workList.RemoveAll(x => x.PurposeInvestmentId != struc.PurposeInvestmentId || x.PurposeModelId != struc.PurposeModelId);

			return workList;
		}

		#endregion

		/// <summary>
		/// Returns 1 whether or not any rows were copied. Any failure is rethrown with this
		/// method's name, and the original is kept as the inner exception.
		/// </summary>
		public int Add_CorpPurposeTangibles(PhdSqlConnStrCl objPhdSqlConnStrSource, PhdSqlConnStrCl objPhdSqlConnStrTarget)
		{
			try
			{
				PRIVARA.PhdSql.Framework.Dal.IPhdAdo objPhdAdoSource;

				String sPrposeInvsmtIds = "", sSQL = "";

				List<object> LstOldIds = new List<object>();
				List<object> LstNewIds = new List<object>();

				// Corp.PurposeInvestmentId Values Table
				DataTable dtOldNewPurpInsmtn = new DataTable();
				// Each mapping table holds the old id in column 0 and the new id in column 1. All
				// three are read on this instance's own target connection.
				dtOldNewPurpInsmtn = this.Get_DataTable(dtOldNewPurpInsmtn, "MergeCorp_PurposeInvestmentId");

				// Corp.PurposeModel Values Table
				DataTable dtOldNewPurpModel = new DataTable();
				dtOldNewPurpModel = this.Get_DataTable(dtOldNewPurpModel, "MergeCorp_PurposeModel");

				// Corp.ModelDepreciation Values Table
				DataTable dtOldNewModelDeprtn = new DataTable();
				dtOldNewModelDeprtn = this.Get_DataTable(dtOldNewModelDeprtn, "MergeCorp_ModelDepreciation");

				// Only the investment-id mapping decides which rows move: its old ids select the
				// source rows, and its new ids select the target rows to delete.
				foreach (DataRow dr in dtOldNewPurpInsmtn.Rows)
				{
					LstOldIds.Add(dr[0]); // OldId
					LstNewIds.Add(dr[1]); // NewId
				}
				String sOldTangsIds = "", sDelOldTangsIds = "";

				// With an empty mapping table nothing is copied or deleted, but the work tables
				// are still dropped below. The check also keeps SeparateValueswithComma from
				// getting an empty list.
				if (LstOldIds.Count > 0)
				{
					sOldTangsIds = SeparateValueswithComma(LstOldIds);
					sDelOldTangsIds = SeparateValueswithComma(LstNewIds);

					// Get PurposeTangibles from Source Database
					objPhdAdoSource = phdSqlDalCl.CreatePhdSqlDal("Source", objPhdSqlConnStrSource);
					sSQL = "SELECT * FROM Corp.PurposeTangibles WHERE PurposeInvestmentId in (" + sOldTangsIds + ");";
				
					DataTable dtOldValIds = new DataTable();
					dtOldValIds = this.PhdAdoClass.LoadDataTable(sSQL, objPhdAdoSource, "Corp.PurposeTangibles");
					phdSqlDalCl.DestroyPhdSqlDal("Source");

					// Rows are added as strings, and the DataTable converts them to these int
					// columns. The columns follow the order in which values are read from each
					// source row.
					DataTable dtNewValIds = new DataTable();
					dtNewValIds.Columns.Add("PurposeInvestmentId", typeof(int));
					dtNewValIds.Columns.Add("PurposeModelId", typeof(int));
					dtNewValIds.Columns.Add("TangModelDepreciationId", typeof(int));
					dtNewValIds.Columns.Add("InTangModelDepreciationId", typeof(int));

					String sOldTngDepMdlId = "", sOldInTngDepMdlId = "", sOldPurModlId = "", sOldPurInvstId = "", sNewPurInvstId = ""; 
					String sNewTngDepMdlId = sOldTngDepMdlId, sNewInTngDepMdlId = sOldInTngDepMdlId, sNewPurModlId = sOldPurModlId;
					
					if (dtOldValIds.Rows.Count > 0)
					{
						for (int iRows = 0; iRows < dtOldValIds.Rows.Count; iRows++)
						{
							// Source columns are read by position 0 to 3, so the SELECT * column
							// order must match the order labelled in these comments.
							sOldPurInvstId = dtOldValIds.Rows[iRows][0].ToString();	// PurposeInvestmentId
							sNewPurInvstId = Get_FilteredColVal(dtOldNewPurpInsmtn, sOldPurInvstId, iRows);

							sOldPurModlId = dtOldValIds.Rows[iRows][1].ToString();	// PurposeModelId
							sNewPurModlId = Get_FilteredColVal(dtOldNewPurpModel, sOldPurModlId, iRows);

							sOldTngDepMdlId = dtOldValIds.Rows[iRows][2].ToString(); // TangModelDepreciationId
							// Both depreciation columns share the MergeCorp_ModelDepreciation
							// mapping. For example, a mapping row (10,110) turns investment id 10
							// into 110, while model id 5 with no mapping row stays 5.
							sNewTngDepMdlId = Get_FilteredColVal(dtOldNewModelDeprtn, sOldTngDepMdlId, iRows);
							
							sOldInTngDepMdlId = dtOldValIds.Rows[iRows][3].ToString(); // InTangModelDepreciationId
							sNewInTngDepMdlId = Get_FilteredColVal(dtOldNewModelDeprtn, sOldInTngDepMdlId, iRows);

							dtNewValIds.Rows.Add(sNewPurInvstId, sNewPurModlId, sNewTngDepMdlId, sNewInTngDepMdlId);
						}

						// Target rows that already carry the new investment ids are removed first,
						// so the bulk insert replaces them rather than adding rows alongside them.
						this.OpenConn(); // Target Database Connection
						// Deleting Target DB PurposeTangibles
						sSQL = "Delete Corp.PurposeTangibles where PurposeInvestmentId in (" + sDelOldTangsIds + ")";
						this.PhdAdoClass.ExecuteNonQuery(sSQL);

						// Loading Converted Values to Target DB
						this.PhdAdoClass.bulkInsert("Corp.PurposeTangibles", dtNewValIds);

						DropTangibleWorkTables();

						return 1;
					}
				}

				DropTangibleWorkTables();

				return 1;
			}
			catch (Exception ex)
			{
				throw new Exception("Error in Add_CorpPurposeTangibles().", ex);
			}
		}

		/// <summary>
		/// Joins the values' ToString forms with commas, so [3,7,9] gives "3,7,9". An empty list
		/// makes Remove(-1) throw, which is why callers check Count first.
		/// </summary>
		public String SeparateValueswithComma(List<object> oLstVals)
		{
			int iLen;
			String sTemp = "";

			try
			{

				for (int i = 0; i < oLstVals.Count; i++)
				{
					sTemp += oLstVals[i].ToString() + ",";
				}

				iLen = sTemp.Length;
				sTemp = sTemp.Remove(iLen - 1);

				return sTemp;
			}
			catch (Exception ex)
			{
				throw new Exception("Error in SeparateValueswithComma() in Add_CorpPurposeTangibles().",ex);
			}
		}

		/// <summary>
		/// Drops four MergeCorp_ work tables on the target connection, including
		/// MergeCorp_ReportCategory, which this class does not read. The first drop that fails
		/// stops the remaining drops and is rethrown wrapped.
		/// </summary>
		public void DropTangibleWorkTables()
		{
			try
			{
				this.OpenConn(); // Target Database Connection

				String sTblName = "";
				String sSQL = sTblName = "";

				sTblName = "MergeCorp_PurposeModel";
				sSQL = "Drop Table " + sTblName;
				this.PhdAdoClass.ExecuteNonQuery(sSQL);

				sTblName = "MergeCorp_ReportCategory";
				sSQL = "Drop Table " + sTblName;
				this.PhdAdoClass.ExecuteNonQuery(sSQL);

				sTblName = "MergeCorp_PurposeInvestmentId";
				sSQL = "Drop Table " + sTblName;
				this.PhdAdoClass.ExecuteNonQuery(sSQL);

				sTblName = "MergeCorp_ModelDepreciation";
				sSQL = "Drop Table " + sTblName;
				this.PhdAdoClass.ExecuteNonQuery(sSQL);
			}
			catch (Exception ex)
			{
				throw new Exception("Error in DropTangibleWorkTables() in Add_CorpPurposeTangibles().", ex);
			}
		}

		/// <summary>
		/// Returns the column 1 text of the first row whose column 0 text equals sColVal. With no
		/// match or an empty table, the input comes back unchanged, so unmapped ids pass through as
		/// they are.
		/// </summary>
		public String Get_FilteredColVal(DataTable objDtTable, String sColVal, Int32 iIndx)
		{
			try
			{
				if (objDtTable.Rows.Count > 0)
				{
					for (int i = 0; i < objDtTable.Rows.Count; i++)
					{
						if (objDtTable.Rows[i][0].ToString() == sColVal)
						{
							return objDtTable.Rows[i][1].ToString();
						}
					}
					return sColVal;
				}
				return sColVal;
			}
			catch (Exception ex)
			{
				throw new Exception("Error in Get_FilteredColVal() in Add_CorpPurposeTangibles().", ex);
			}
		}

		/// <summary>
		/// The table passed in is replaced by the one LoadDataTable builds from every row of
		/// sTblName.
		/// </summary>
		public DataTable Get_DataTable(DataTable objDtTable, String sTblName)
		{
			try
			{
				String sSQL = "";

				sSQL = "Select * from " + sTblName + ";";
				objDtTable = this.PhdAdoClass.LoadDataTable(sSQL, sTblName);

				return objDtTable;
			}
			catch (Exception ex)
			{
				throw new Exception("Error in Get_DataTable() in Add_CorpPurposeTangibles().", ex);
			}
		}

		#region Set Methods

		#region Set Support Methods

		/// <summary>
		/// Earlier parameters are cleared first. outAutoId is added last, which is why UpsertTable
		/// reads the output at index Count - 1.
		/// </summary>
		private void SetupUpdate(CorpPurposeTangiblesStruc struc, IPhdAdo phdAdo)
		{
			phdAdo.clearParameters();
			
			phdAdo.AddInputParameter("inPurposeInvestmentId", struc.PurposeInvestmentId);
			phdAdo.AddInputParameter("inPurposeModelId", struc.PurposeModelId);
			phdAdo.AddInputParameter("inTangModelDepreciationId", struc.TangModelDepreciationId);
			phdAdo.AddInputParameter("inInTangModelDepreciationId", struc.InTangModelDepreciationId);
			
			phdAdo.AddOutputParameter<int>("outAutoId");
		}

		private int UpsertTable(ref CorpPurposeTangiblesStruc struc, IPhdAdo phdAdo)
		{
			SetupUpdate(struc, phdAdo);
			int iNewId = phdAdo.ExecuteNonQueryOut("corp.Upsert_PurposeTangibles", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
			struc.Status = RecordStatus.Clean;

			return iNewId;
		}

		#endregion

		#endregion

		#region Read Methods

		/// <summary>
		/// Each overload targets the same procedure; they differ only in the input parameter they
		/// add (none, inLabel or inId).
		/// </summary>
		private void PrepRead()
		{
			
			PhdAdoClass.clearParameters();
			PhdAdoClass.CmdType = CommandType.StoredProcedure;
			PhdAdoClass.CmdText = "PhdLoad.PurposeTangibles";
		}
		private void PrepRead(string inLabel)
		{
			
			PhdAdoClass.clearParameters();
			PhdAdoClass.AddInputParameter("inLabel", inLabel);
			PhdAdoClass.CmdType = CommandType.StoredProcedure;
			PhdAdoClass.CmdText = "PhdLoad.PurposeTangibles";
		}
		private void PrepRead(int inId)
		{
			
			PhdAdoClass.clearParameters();
			PhdAdoClass.AddInputParameter("inId", inId);
			PhdAdoClass.CmdType = CommandType.StoredProcedure;
			PhdAdoClass.CmdText = "PhdLoad.PurposeTangibles";
		}

		/// <summary>
		/// Appends to workList without clearing it, so callers wanting a fresh list clear it first,
		/// as doTheRead does. Ordinals are primed once per reader, before the first row.
		/// </summary>
		private void ReadRows()
		{
			PhdAdoClass.ExecuteReader();
			PrimeOrdinals();

			while (PhdAdoClass.Read())
			{
				fillWorkStruct();
				workList.Add(workStruct);
			}
		}

		protected override void fillWorkStruct()
		{
			workStruct = new CorpPurposeTangiblesStruc();

			workStruct.PurposeInvestmentId = PhdAdoClass.GetInt32(CorpPurposeTangiblesConst.PurposeInvestmentIdPos);
			workStruct.PurposeModelId = PhdAdoClass.GetInt32(CorpPurposeTangiblesConst.PurposeModelIdPos);
			workStruct.TangModelDepreciationId = PhdAdoClass.GetInt32(CorpPurposeTangiblesConst.TangModelDepreciationIdPos);
			workStruct.InTangModelDepreciationId = PhdAdoClass.GetInt32(CorpPurposeTangiblesConst.InTangModelDepreciationIdPos);
		}

		/// <summary>
		/// Writes the ordinals into static fields shared by every instance, so this must run after
		/// ExecuteReader and before fillWorkStruct reads any row.
		/// </summary>
		private void PrimeOrdinals()
		{
			
			CorpPurposeTangiblesConst.PurposeInvestmentIdPos = PhdAdoClass.GetOrdinal("PurposeInvestmentId");
			CorpPurposeTangiblesConst.PurposeModelIdPos = PhdAdoClass.GetOrdinal("PurposeModelId");
			CorpPurposeTangiblesConst.TangModelDepreciationIdPos = PhdAdoClass.GetOrdinal("TangModelDepreciationId");
			CorpPurposeTangiblesConst.InTangModelDepreciationIdPos = PhdAdoClass.GetOrdinal("InTangModelDepreciationId");
		}

		/// <summary>
		/// Holds lockObj while clearing and refilling, so concurrent reads on one instance don't
		/// interleave rows. The flag from OpenConn reaches CloseConn in finally, even when the read
		/// throws.
		/// </summary>
		private void doTheRead()
		{
			bool canCloseConn = false;

			lock (lockObj)
			{
				WorkList.Clear();

				try
				{
					canCloseConn = OpenConn();
					ReadRows();
				}
				catch (Exception ex)
				{
					throw new Exception("Unable to read the PurposeTangibles table.", ex);
				}
				finally
				{
					CloseConn(canCloseConn);
				}
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// TableName is set before BuildUpsertStatment, which is given it. A failure there surfaces
		/// with only its message.
		/// </summary>
		private void setupSqlStatements()
		{
			
			TableName = "PurposeTangibles";
			try
			{
				PhdSqlCode.BuildUpsertStatment(TableName, "Corp", "cpi");
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
			buildTableSchema();
			seqGenerator = new SequenceGenerator(-1, -1);
		}

		#endregion

		#region Enable and Disable Triggers

		/// <summary>
		/// Opens no connection itself and runs on whatever connection PhdAdoClass currently holds.
		/// </summary>
		public void DisableInsertTriggers()
		{
			
			PhdAdoClass.clearParameters();
			PhdAdoClass.CmdType = CommandType.Text;
			PhdAdoClass.CmdText = @"disable trigger Corp.AddTangibles_ti on Corp.PurposeInvestment; ";
			PhdAdoClass.ExecuteNonQuery();
		}

		public void EnableInsertTriggers()
		{
			bool canCloseConn = false;
			
			canCloseConn=OpenConn();
			
			// If OpenConn left the connection closed, it is opened here directly and marked for
			// closing, so the trigger statement runs on a live connection.
			if (PhdAdoClass.State != ConnectionState.Open)
			{
				PhdAdoClass.openConnection();
				canCloseConn = true;
			}

			PhdAdoClass.clearParameters();
			PhdAdoClass.CmdType = CommandType.Text;
			PhdAdoClass.CmdText = @"enable trigger Corp.AddTangibles_ti on Corp.PurposeInvestment; ";
			PhdAdoClass.ExecuteNonQuery();

			CloseConn(canCloseConn);
		}

		#endregion

		#region Events

		/// <summary>
		/// Each list handler fires the matching event, tagged with the list name, and then marks
		/// workList dirty.
		/// </summary>
		protected override void ListAddEventHandler(object sender, CorpPurposeTangiblesStruc data)
		{
			
			PhdDbEventArgs<CorpPurposeTangiblesStruc> args = new PhdDbEventArgs<CorpPurposeTangiblesStruc>(data, "PurposeTangiblesList");
			evMgr.Fire(PurposeTangiblesEvEnum.PurposeTangiblesListAdded, this, args);
			workList.ListDirty = true;
		}

		protected override void ListChangeEventHandler(object sender, CorpPurposeTangiblesStruc data)
		{
			PhdDbEventArgs<CorpPurposeTangiblesStruc> args = new PhdDbEventArgs<CorpPurposeTangiblesStruc>(data, "PurposeTangiblesList");
			evMgr.Fire(PurposeTangiblesEvEnum.PurposeTangiblesListChanged, this, args);

			// Save deleted items to the delete list
			if (data.Status == RecordStatus.Delete)
			{
				WorkList.saveToDeleted(data);
			}

			workList.ListDirty = true;
		}

		protected override void ListDeleteEventHandler(object sender, CorpPurposeTangiblesStruc data)
		{
			PhdDbEventArgs<CorpPurposeTangiblesStruc> args = new PhdDbEventArgs<CorpPurposeTangiblesStruc>(data, "PurposeTangiblesList");
			evMgr.Fire(PurposeTangiblesEvEnum.PurposeTangiblesListDeleted, this, args);
			workList.ListDirty = true;
		}

		#endregion

		#region Class Local Variables

		private Object lockObj;

		public SequenceGenerator seqGenerator;

		private static readonly CorpPurposeTangiblesClass instance = new CorpPurposeTangiblesClass();

		#endregion

		#region Database schema

		/// <summary>
		/// Defines the in-memory schema, with RowAction alongside the four table columns.
		/// </summary>
		protected void buildTableSchema()
		{
			
			createDataTable("PurposeTangibles");

			buildTableSchema("PurposeInvestmentId", "int");
			buildTableSchema("PurposeModelId", "int");
			buildTableSchema("TangModelDepreciationId", "int");
			buildTableSchema("InTangModelDepreciationId", "int");
			buildTableSchema("RowAction", "int");
		}

		#endregion
	}
}
