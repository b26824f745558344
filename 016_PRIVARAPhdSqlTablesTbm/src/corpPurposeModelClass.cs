/*
 * Reads and writes Corp.PurposeModel rows, keeping them in workList as the in-memory copy. Reads
 * run PhdLoad.PurposeModel set up by PrepRead, through doTheRead or getByLabel, which fill the
 * list via ReadRows and fillWorkStruct. setAll pushes pending edits back in one pass. DeleteByPk
 * first removes deleted and flagged items, then changed rows and finally inserted rows go through
 * SetRow to corp.Upsert_PurposeModel. The list events record deletions that DeleteByPk later
 * consumes.
 */
#region Using Statements

using System;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using System.Text;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.EventManager;

#endregion

namespace PRIVARA.PhdSql.Tables.Tbm
{
	public class CorpPurposeModelClass : phdSqlBaseTable<CorpPurposeModelStruc>
	{
		#region Constructor

		public static CorpPurposeModelClass CorpPurposeModelClassInstance {
			get { return instance; }
		}

		public static CorpPurposeModelClass CorpPurposeModelClassNewInstance(string dalLabel) {
			return new CorpPurposeModelClass(dalLabel);
		}

		/// <summary>
		/// Unlike the other constructors, this one runs no setup and does nothing with its
		/// argument.
		/// </summary>
		public CorpPurposeModelClass(int iVal) {
		}

		internal CorpPurposeModelClass()
		{
			setupSqlStatements();
			lockObj = new object();
		}

		internal CorpPurposeModelClass(string dalLabel) : base(dalLabel)
		{
			setupSqlStatements();
			lockObj = new object();
		}

		#endregion

		#region Method OverRides

		public override phdBaseListCl<CorpPurposeModelStruc> getAll()
		{
			PrepRead();
			doTheRead();

			return workList;
		}

		public override phdBaseListCl<CorpPurposeModelStruc> getByPk(CorpPurposeModelStruc struc)
		{
			// The procedure's inId filter alone narrows the rows, and no further filtering happens
			// here.
			PrepRead(struc.PurposeModelId);
			doTheRead();

			return workList;
		}
		/// <summary>
		/// Returns a cleared struct with only the key set, suitable as the argument to getByPk.
		/// </summary>
		public CorpPurposeModelStruc primePkFields(int inPurposeModelId){
			 CorpPurposeModelStruc defStruct;
			 defStruct=new CorpPurposeModelStruc();
			defStruct.Clear();
			defStruct.PurposeModelId = inPurposeModelId;
			return defStruct;
			
		}

		public override phdBaseListCl<CorpPurposeModelStruc> getByLabel(CorpPurposeModelStruc struc)
		{
			// The lookup leaves the single match in WorkList. On a miss nothing is added.
			getByLabel(struc.Label);
			return WorkList;
		}

		#endregion

		#region Get and Search Methods

		/// <summary>
		/// The binary search needs workList sorted by the struct's comparison. A miss (negative
		/// index) triggers a read by label that appends rows without clearing, then a re-sort and a
		/// second search. If the label is still missing, a cleared struct comes back. This path
		/// takes no lock.
		/// </summary>
		public virtual CorpPurposeModelStruc getByLabel(string inLabel)
		{
			CorpPurposeModelStruc tempStruc = new CorpPurposeModelStruc();
			bool canCloseConn = false;

			tempStruc.Label = inLabel;

			//try to find the data in the existing list
			int iPos = workList.BinarySearch(tempStruc);

			if (iPos >= 0)
				tempStruc = workList[iPos];
			else
			{
				PrepRead(inLabel);
				try
				{
					canCloseConn = OpenConn();
					ReadRows();
				}
				catch (Exception ex)
				{
					throw new Exception("Unable to read the PurposeModel table.", ex);
				}
				finally
				{
					CloseConn(canCloseConn);
				}

				//Force a sort again since we added new data
				workList.Sort();

				tempStruc.Label = inLabel;
				iPos = workList.BinarySearch(tempStruc);

				if (iPos >= 0)
					tempStruc = workList[iPos];
				else
				{
					tempStruc.Clear();
				}
			}

			return tempStruc;

		}
		#endregion

		#region Set Methods

		/// <summary>
		/// Deletes run first, so removed items are gone from workList before the loops run, and
		/// changes are written before inserts. Each struct is stored back so the list holds its new
		/// status and id. Any failure sets TransactionError before rethrowing with the message
		/// only.
		/// </summary>
		public override void setAll()
		{
			CorpPurposeModelStruc tmpStruc = new CorpPurposeModelStruc();
			bool canCloseConn = false;

			lock (lockObj)
			{
				try
				{
					canCloseConn = OpenConn(true);
					DeleteByPk();

					for (int ii = 0; ii < workList.Count; ii++)
					{
						tmpStruc = workList[ii];

						if (tmpStruc.Status == RecordStatus.Change)
						{
							SetRow(ref tmpStruc);
							workList[ii] = tmpStruc;
						}
					}

					for (int ii = 0; ii < workList.Count; ii++)
					{
						tmpStruc = workList[ii];

						if (tmpStruc.Status == RecordStatus.Insert)
						{
							SetRow(ref tmpStruc);
							workList[ii] = tmpStruc;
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
					CloseConn(canCloseConn, true);
				}
			}
		}

		/// <summary>
		/// Opens the connection, runs the merge procedure and returns ExecuteNonQuery's result.
		/// Nothing here closes the connection.
		/// </summary>
		public int Add_CorpPurposeModel()
		{
			OpenConn();
			PhdAdoClass.CmdText = "PhdMerge.Corp_UpsertPurposeModel";
			PhdAdoClass.CmdType = CommandType.StoredProcedure;
			return PhdAdoClass.ExecuteNonQuery();
		}

		/// <summary>
		/// Writes one struct under the same lock and connection handling as setAll. The returned
		/// struc carries the new status and, for an insert, the new id.
		/// </summary>
		public CorpPurposeModelStruc setById(CorpPurposeModelStruc struc)
		{
			bool canCloseConn = false;

			lock (lockObj)
			{
				try
				{
					canCloseConn = OpenConn(true);
					SetRow(ref struc);
				}
				catch (Exception ex)
				{
					PhdAdoClass.TransactionError = true;
					throw new Exception(ex.Message);
				}
				finally
				{
					CloseConn(canCloseConn, true);
				}
			}

			return struc;
		}

		#region Set Support Methods

		/// <summary>
		/// An Insert stores the id returned by the upsert as PurposeModelId, and a Change discards
		/// it. Rows with any other status are left untouched.
		/// </summary>
		private void SetRow(ref CorpPurposeModelStruc struc)
		{
			switch (struc.Status)
			{
				case RecordStatus.Insert:
					struc.PurposeModelId = UpsertTable(ref struc, PhdAdoClass);
					break;
				case RecordStatus.Change:
					UpsertTable(ref struc, PhdAdoClass);
					break;

			}
		}

		/// <summary>
		/// Gathers ids from DeletedList and from live items flagged Delete, removing the flagged
		/// items back to front so indices stay valid. For example, deleted ids 3 and 7 plus a
		/// flagged item 9 give "in (3, 7, 9)". With nothing to delete no statement runs, and
		/// DeletedList is cleared either way.
		/// </summary>
		private void DeleteByPk()
		{
			StringBuilder tmpStr = new StringBuilder();

			// NOTE: only delete items that can be uniquely identified by the primary key(s)

			for (int ii = 0; ii < workList.DeletedList.Count; ii++)
			{
				if (tmpStr.Length > 0)
					tmpStr.Append(", ");
				tmpStr.Append(workList.DeletedList[ii].PurposeModelId.ToString());
			}

			for (int ii = workList.Count - 1; ii >= 0; ii--)
			{
				if (workList[ii].Status == RecordStatus.Delete)
				{
					if (tmpStr.Length > 0)
						tmpStr.Append(", ");
					tmpStr.Append(workList[ii].PurposeModelId.ToString());
					workList.RemoveAt(ii);
				}
			}

			if (tmpStr.Length > 0)
			{
				PhdAdoClass.clearParameters();
				PhdAdoClass.CmdType = CommandType.Text;
				PhdAdoClass.CmdText = @"delete from Corp.PurposeModel where PurposeModelId in (" + tmpStr.ToString() + ");";
				PhdAdoClass.ExecuteNonQuery();
			}

			workList.DeletedList.Clear();
		}

		/// <summary>
		/// Earlier parameters are cleared first. outAutoId is added last, so UpsertTable reads it
		/// at index Count - 1.
		/// </summary>
		private void SetupUpdate(CorpPurposeModelStruc struc, IPhdAdo phdAdo)
		{
			phdAdo.clearParameters();

			phdAdo.AddInputParameter("inPurposeModelId", struc.PurposeModelId);
			phdAdo.AddInputParameter("inLabel", struc.Label);

			phdAdo.AddOutputParameter<int>("outAutoId");
		}

		private int UpsertTable(ref CorpPurposeModelStruc struc, IPhdAdo phdAdo)
		{
			SetupUpdate(struc, phdAdo);
			int iNewId = phdAdo.ExecuteNonQueryOut("corp.Upsert_PurposeModel", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
			struc.Status = RecordStatus.Clean;

			return iNewId;
		}

		#endregion

		#endregion

		#region Read Methods

		private void PrepRead()
		{
			 
			PhdAdoClass.clearParameters();
			PhdAdoClass.CmdType = CommandType.StoredProcedure;
			PhdAdoClass.CmdText = "PhdLoad.PurposeModel";
		}
		private void PrepRead(string inLabel)
		{
			 
			PhdAdoClass.clearParameters();
			PhdAdoClass.AddInputParameter("inLabel", inLabel);
			PhdAdoClass.CmdType = CommandType.StoredProcedure;
			PhdAdoClass.CmdText = "PhdLoad.PurposeModel";
		}
		private void PrepRead(int inId)
		{
			 
			PhdAdoClass.clearParameters();
			PhdAdoClass.AddInputParameter("inId", inId);
			PhdAdoClass.CmdType = CommandType.StoredProcedure;
			PhdAdoClass.CmdText = "PhdLoad.PurposeModel";
		}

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

		/// <summary>
		/// Label is trimmed, so padded stored labels can match the trimmed labels used by
		/// getByLabel.
		/// </summary>
		protected override void fillWorkStruct()
		{
			workStruct = new CorpPurposeModelStruc();

			workStruct.PurposeModelId = PhdAdoClass.GetInt32(CorpPurposeModelConst.PurposeModelIdPos);
			workStruct.Label = PhdAdoClass.GetString(CorpPurposeModelConst.LabelPos).Trim();

		}

		/// <summary>
		/// The ordinals go into static fields shared by every instance, so this must run after
		/// ExecuteReader and before any row is read.
		/// </summary>
		private void PrimeOrdinals()
		{
			 
			CorpPurposeModelConst.PurposeModelIdPos = PhdAdoClass.GetOrdinal("PurposeModelId");
			CorpPurposeModelConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
		}

		/// <summary>
		/// Holds lockObj while clearing and refilling workList. The flag from OpenConn reaches
		/// CloseConn in finally, even when the read throws.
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
					throw new Exception("Unable to read the PurposeModel table.", ex);
				}
				finally
				{
					CloseConn(canCloseConn);
				}
			}
		}

		#endregion

		#region Internal methods

		private void setupSqlStatements()
		{
			 
			TableName = "PurposeModel";
			try
			{
				PhdSqlCode.BuildUpsertStatment(TableName, "Corp", "cpm");
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
			buildTableSchema();
			seqGenerator = new SequenceGenerator(-1, -1);
		}

		#endregion

		#region Events

		protected override void ListAddEventHandler(object sender, CorpPurposeModelStruc data)
		{

			PhdDbEventArgs<CorpPurposeModelStruc> args = new PhdDbEventArgs<CorpPurposeModelStruc>(data, "PurposeModelList");
			evMgr.Fire(PurposeModelEvEnum.PurposeModelListAdded, this, args);
			workList.ListDirty = true;
		}

		/// <summary>
		/// Deleted items are moved to the list's deleted set, which DeleteByPk turns into a delete
		/// statement.
		/// </summary>
		protected override void ListChangeEventHandler(object sender, CorpPurposeModelStruc data)
		{
			PhdDbEventArgs<CorpPurposeModelStruc> args = new PhdDbEventArgs<CorpPurposeModelStruc>(data, "PurposeModelList");
			evMgr.Fire(PurposeModelEvEnum.PurposeModelListChanged, this, args);

			// Save deleted items to the delete list
			if (data.Status == RecordStatus.Delete)
			{
				WorkList.saveToDeleted(data);
			}

			workList.ListDirty = true;
		}

		protected override void ListDeleteEventHandler(object sender, CorpPurposeModelStruc data)
		{
			PhdDbEventArgs<CorpPurposeModelStruc> args = new PhdDbEventArgs<CorpPurposeModelStruc>(data, "PurposeModelList");
			evMgr.Fire(PurposeModelEvEnum.PurposeModelListDeleted, this, args);
			workList.ListDirty = true;
		}

		#endregion

		#region Class Local Variables

		private Object lockObj;

		public SequenceGenerator seqGenerator;

		private static readonly CorpPurposeModelClass instance = new CorpPurposeModelClass();

		#endregion

		#region Database schema

		/// <summary>
		/// Defines the in-memory schema, with RowAction alongside the two table columns.
		/// </summary>
		protected void buildTableSchema()
		{
			 
			createDataTable("PurposeModel");

			buildTableSchema("PurposeModelId", "int", true);
			buildTableSchema("Label", "string");
			buildTableSchema("RowAction", "int");
		}

		#endregion
	}
}
