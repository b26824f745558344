#region +using directives
using System;
using System.Data;
using System.Windows;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

#endregion

namespace PRIVARA.PhdSql.Tables.Corp
{
															/// <summary>
															/// This is the ModelPhaseConfigProducts table class & list class. To be used to Insert, Update
															/// and Delete rows in the ModelPhaseConfigProducts table and provides methods to read the ModelPhaseConfigProducts table and
															/// return a list of ModelPhaseConfigProductsStrucs.
															/// It also raises events when rows of the list are added, changed or deleted.
															/// </summary>
	public class ModelPhaseConfigProductsClass : phdSqlBaseTable<ModelPhaseConfigProductsStruc>
	{
		#region constructor & public interface (except for data)
		
		public static ModelPhaseConfigProductsClass ModelPhaseConfigProductsClassInstance
		{
			get { return instance; }
		}

		public static ModelPhaseConfigProductsClass ModelPhaseConfigProductsClassNewInstance(string dalLabel)
		{
			return (new ModelPhaseConfigProductsClass(dalLabel));
		}

		/// <summary>
		/// Sets the table name, builds the upsert statement and the internal table schema.
		/// </summary>
		internal ModelPhaseConfigProductsClass()
		{
			setupSqlStatements();
			lockObj = new object();
		}

		internal ModelPhaseConfigProductsClass(string dalLabel) :
		base(dalLabel)
		{
			setupSqlStatements();
			lockObj = new object();
		}

		/// <summary>
		/// Gets all rows of the ModelPhaseConfigProducts TableName, and puts them in the WorkList.
		/// </summary>
		/// <returns> returns the list of ModelPhaseConfigProductsStrucs</returns>
		public override phdBaseListCl<ModelPhaseConfigProductsStruc> getAll()
		{
			// Set by OpenConn so a connection that was already open, such as one in a surrounding
			// transaction, is left open by CloseConn.
			bool connAlreadyOpen = false;

			PhdAdoClass.clearParameters();
			PhdAdoClass.CmdType = CommandType.Text;
			PhdAdoClass.CmdText = @"select mpcp.ModelPhaseConfigProductsId, mpcp.ModelPhaseConfigurationId, " +
				 @"mpcp.CorpProductId,
                 mpcp.IsPublished, mpcp.IsRequired,
            	   mpcp.ProjectionBasis, mpcp.HistoryBasis,
            	   lpb.Label, lhb.Label
          from Model.PhaseConfigProducts mpcp
          inner join phdDefaults.Labels.ProjectionBasis lpb on 
            lpb.ProjectionBasisId = mpcp.ProjectionBasis
          inner join PhdDefaults.Labels.HistoryBasis lhb on 
           lhb.HistoryBasisId = mpcp.HistoryBasis
          order by mpcp.ModelPhaseConfigurationId, mpcp.CorpProductId; ";
			
			try
			{
				connAlreadyOpen = OpenConn(false);
				PhdAdoClass.ExecuteReader();

				PrimeOrdinals();

				workList = new phdBaseListCl<ModelPhaseConfigProductsStruc>();
				while (PhdAdoClass.Read())
				{
					fillWorkStructSelf();
					// Rows are appended to a fresh workList, so repeated calls do not add
					// duplicates.
					workList.Add(workStruct);
				}
			}
			catch (Exception ex)
			{																throw new Exception("Unable to load Model Phase Configuration Products.", ex);
			}
			finally
			{
				CloseConn(connAlreadyOpen);
			}
			
			return (workList);
		}

		
		public phdBaseListCl<ModelPhaseConfigProductsStruc> getByFk(ModelPhaseConfigProductsStruc struc)
		{
			ModelPhaseConfigurationClass mpcClass = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance;
			ModelPhaseConfigurationStruc mpcStruc = new ModelPhaseConfigurationStruc();
			mpcStruc.ModelPhaseConfigurationId = struc.ModelPhaseConfigurationId;

			mpcClass.getByPk(mpcStruc);

			// If the configuration is not found, an empty list is returned instead of null.
			if (mpcClass.WorkList.Count > 0)
			{
				// The returned list is the configuration's own Products list, not a copy, so
				// changes to it show in that configuration.
				workList = mpcClass.WorkList[0].Products;
			}
			else
			{
				workList = new phdBaseListCl<ModelPhaseConfigProductsStruc>();
				workList.Clear();
			}
			
			return workList;
		}

		/// <summary>
		/// This method takes the structures in the list, workList, and writes them to the database.
		/// Sorts its output so that deleted rows are processed before updated rows, which are processed
		/// befored new rows.
		/// </summary>
		public override void setAll()
		{
			ModelPhaseConfigProductsStruc struc = new ModelPhaseConfigProductsStruc();
			bool connAlreadyOpen = false;



			// Writes on this instance are serialized; the lock is per instance, so separate
			// instances do not block each other.
			lock (lockObj)
			{
				try
				{
					connAlreadyOpen = OpenConn(false);

					// Deleted rows go first, then updated, then new and clean ones, so a row
					// removed and re-added with the same configuration and product key is deleted
					// before the new one is written.
					for (int i = 0; i < workList.Count; i++)
					{
						struc = workList[i];

						if (struc.Status == RecordStatus.Delete)
						{
							SetRow(ref struc);
						}
					}

					for (int i = 0; i < workList.Count; i++)
					{
						struc = workList[i];

						if (struc.Status == RecordStatus.Change)
						{
							SetRow(ref struc);
						}
					}

					for (int i = 0; i < workList.Count; i++)
					{
						struc = workList[i];

						// Clean rows are passed on too, so that their formulas are still saved
						// even though the row itself is not written.
						if ((struc.Status == RecordStatus.Insert) || (struc.Status == RecordStatus.Clean))
						{
							SetRow(ref struc);
						}
					}

				}
				catch (Exception ex)
				{
					// Flags the shared ado object so the transaction owner rolls back instead of
					// committing.
					PhdAdoClass.TransactionError = true;
					
					throw new Exception(ex.Message);
				}
				finally
				{
					CloseConn(connAlreadyOpen);
				}
			}
		}

		public override ModelPhaseConfigProductsStruc setById(ModelPhaseConfigProductsStruc struc)
		{																bool connAlreadyOpen = false;

			lock (lockObj)
			{
				try
				{
					connAlreadyOpen = OpenConn(false);

					SetRow(ref struc);
				}
				catch (Exception ex)
				{
					PhdAdoClass.TransactionError = true;
					
					throw new Exception(ex.Message);
				}
				finally
				{
					CloseConn(connAlreadyOpen);
				}
			}

			return struc;
		}
		#endregion

		#region private interface

		private void SetRow(ref ModelPhaseConfigProductsStruc struc)
		{
			ModelProductFormulaClass mpfFormula = ModelProductFormulaClass.ModelProductFormulaClassInstance;

			switch (struc.Status)
			{
				case RecordStatus.Delete:
					deleteByPk(struc);

					break;
				case RecordStatus.Clean:
					// A clean row is never written itself; only its formulas go through the
					// formula class on the same connection object.
					if (struc.Formulas != null)
					{																mpfFormula.setAll(PhdAdoClass, struc.Formulas);
					}
					break;
				case RecordStatus.Insert:
					// A new row needs its generated key before its formulas can be written,
					// because each formula is stamped with that key first.
					struc.ModelPhaseConfigProductsId = UpsertTable(ref struc, PhdAdoClass);

					if (struc.Formulas != null)
					{
						// Every formula gets the parent's new key; with a null formula list the
						// row is written on its own.
						for (int i = 0; i < struc.Formulas.Count; i++)
						{																	struc.Formulas[i].ModelPhaseConfigProductsId = struc.ModelPhaseConfigProductsId;
						}

						mpfFormula.setAll(PhdAdoClass, struc.Formulas);
					}
				
					break;
				case RecordStatus.Change:
					// The key returned here is -1 and is ignored, so an updated row keeps its
					// existing key.
					UpsertTable(ref struc, PhdAdoClass);
					if (struc.Formulas != null)
					{																mpfFormula.setAll(PhdAdoClass, struc.Formulas);
					}
				
					break;
			}
		}
		/// <summary>
		/// Deletion goes through the same upsert procedure as inserts and updates; the row status
		/// sent as inRowAction tells it what to do.
		/// </summary>
		private void deleteByPk(ModelPhaseConfigProductsStruc struc)
		{
			SetupUpdate(struc, PhdAdoClass);

			PhdAdoClass.CmdType = CommandType.StoredProcedure;
			PhdAdoClass.CmdText = @"cases.upsert_PhaseProducts";

			try
			{
				PhdAdoClass.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}

		private void SetupUpdate(ModelPhaseConfigProductsStruc struc, IPhdAdo phdAdo)
		{
			phdAdo.clearParameters();

			phdAdo.AddInputParameter<int>("inModelPhaseConfigurationId",
				struc.ModelPhaseConfigurationId);

			phdAdo.AddInputParameter<int>("inCorpProductId",
				struc.CorpProductId);

			phdAdo.AddInputParameter<int>("inProjectionBasis",
				(int)struc.ProjectionBasis);

			phdAdo.AddInputParameter<int>("inHistoryBasis",
				(int)struc.HistoryBasis);

			// The procedure picks insert, update or delete from this value, so the RecordStatus
			// numbering must match what it expects.
			phdAdo.AddInputParameter<int>("inRowAction",
				(int)struc.Status);

			// The output parameter must be added last, because the key is read from the last
			// position of the parameter collection.
			phdAdo.AddOutputParameter<Int32>("outAutoId");
		}

		/// <summary>
		/// Inserts or updates the given row to the Database depending on wheather or not the struc.Action
		/// is RecordAction#Add or Record Action#Update
		/// </summary>
		/// <param name="struc">the ModelPhaseConfigProductsStruc to write to the database</param>
		private int UpsertTable(ref ModelPhaseConfigProductsStruc struc, IPhdAdo phdAdo)
		{																int newKey = (-1);
			
			SetupUpdate(struc, phdAdo);
			
			if (struc.Status == RecordStatus.Insert)
			{															newKey = phdAdo.ExecuteNonQueryOut("cases.upsert_PhaseProducts",
					CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
			}
			else
			{
				phdAdo.CmdType = CommandType.StoredProcedure;

				phdAdo.CmdText = @"cases.upsert_PhaseProducts";

				phdAdo.ExecuteNonQuery();
			}
			
			// The row is marked clean after writing, so a second setAll call writes only its
			// formulas.
			struc.Status = RecordStatus.Clean;

			return newKey;
		}

		private void PrepRead(int inId)
		{
			PhdAdoClass.clearParameters();
			PhdAdoClass.AddInputParameter<int>("inId", inId);

			PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
			PhdAdoClass.CmdText = @"PhdLoad.ModelPhaseConfigProducts";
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
		/// Fills the workStruct with the data of the current ModelPhaseConfigProductsStruc row in the IPhdAdo object
		/// ModelPhaseConfigProducts#PhdAdoClass.
		/// </summary>
		protected override void fillWorkStruct()
		{
			// ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId

			workStruct = new ModelPhaseConfigProductsStruc();

			workStruct.ModelPhaseConfigProductsId = PhdAdoClass.GetInt32(MPCPConst.ModelPhaseConfigProductsIdPos);
			workStruct.ModelPhaseConfigurationId = PhdAdoClass.GetInt32(MPCPConst.ModelPhaseConfigurationIdPos);
			workStruct.CorpProductId = PhdAdoClass.GetInt32(MPCPConst.CorpProductIdPos);

		}

		private void fillWorkStructSelf()
		{
			// ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis
			// and the two basis labels

			workStruct = new ModelPhaseConfigProductsStruc();

			workStruct.ModelPhaseConfigProductsId = PhdAdoClass.GetInt32(MPCPConst.ModelPhaseConfigProductsIdPos);
			workStruct.ModelPhaseConfigurationId = PhdAdoClass.GetInt32(MPCPConst.ModelPhaseConfigurationIdPos);
			workStruct.CorpProductId = PhdAdoClass.GetInt32(MPCPConst.CorpProductIdPos);
			// Ordinals 5 to 8 are fixed positions in the getAll select: the two basis ids, then
			// the two labels. Changing the column order of that query breaks these reads.
			workStruct.ProjectionBasis = (ProjectionBasisEnum)PhdAdoClass.GetInt32(5);
			workStruct.HistoryBasis = (History_BasisEnum)PhdAdoClass.GetInt32(6);
			// Labels are trimmed to remove padding from fixed-width columns; a null label would
			// throw here because of the inner joins' assumption of a value.
			workStruct.ProjectionBasisLabel = PhdAdoClass.GetString(7).Trim();
			workStruct.HistoryBasisLabel = PhdAdoClass.GetString(8).Trim();
			// The formula list starts empty, so SetRow will call the formula class for it rather
			// than skip it as null.
			workStruct.Formulas = new phdBaseListCl<ModelProductFormulaStruc>();
		}

		/// <summary>
		/// Ordinals are looked up by name after each reader opens and stored in shared MPCPConst
		/// fields, so they reflect the last query run.
		/// </summary>
		private void PrimeOrdinals()
		{
			MPCPConst.ModelPhaseConfigProductsIdPos = PhdAdoClass.GetOrdinal(@"ModelPhaseConfigProductsId");
			MPCPConst.ModelPhaseConfigurationIdPos = PhdAdoClass.GetOrdinal(@"ModelPhaseConfigurationId");
			MPCPConst.CorpProductIdPos = PhdAdoClass.GetOrdinal(@"CorpProductId");
			MPCPConst.IsPublishedPos = PhdAdoClass.GetOrdinal(@"IsPublished");
			MPCPConst.IsRequiredPos = PhdAdoClass.GetOrdinal(@"IsRequired");
		}

		/// <summary>
		/// Do the actual read from the database of the ModelPhaseConfigProducts TableName using the
		/// ModelPhaseConfigProducts#PhdAdoClass field to execute a SQL statement and retrieve the ModelPhaseConfigProductsStrucs.
		/// </summary>
		private void doTheRead()
		{
			bool connAlreadyOpen = false;

			lock (lockObj)
			{
				// The list is emptied before reading, so a read replaces rather
				// than appends.
				WorkList.Clear();
				try
				{
					connAlreadyOpen = OpenConn(false);

					ReadRows();

				}
				catch (Exception ex)
				{
					throw new Exception("Unable to read the ModelPhaseConfigProducts table.", ex);
				}
				finally
				{
					CloseConn(connAlreadyOpen);
				}
			}
		}

		/// <summary>
		/// Sets the Sql and Table Name and any other info needed in the read or write operations.
		/// Also builds the internal table schema.
		/// </summary>
		private void setupSqlStatements()
		{																TableName = "ModelPhaseConfigProducts";
			
			try
			{
				PhdSqlCode.BuildUpsertStatment(TableName, "dbo", "mpcp");
			}
			catch (System.Exception ex)
			{															throw new System.Exception(ex.Message);
			}

			buildTableSchema();

			// Sequence values start at -1 and step by -1, so temporary ids stay negative and
			// cannot clash with database keys.
			seqGenerator = new PRIVARA.Common.SequenceGenerator(-1, -1);
		}
		
		protected override void ListAddEventHandler(object sender, ModelPhaseConfigProductsStruc data)
		{																var e = new PhdDbEventArgs<ModelPhaseConfigProductsStruc>(data, "ModelPhaseConfigProductsList");
			
			evMgr.Fire<ModelPhaseConfigProductsEvEnum, PhdDbEventArgs<ModelPhaseConfigProductsStruc>>
				(ModelPhaseConfigProductsEvEnum.ModelPhaseConfigProductsListAdded, this, e);

			workList.ListDirty = true;
		}

		protected override void ListChangeEventHandler(object sender, ModelPhaseConfigProductsStruc data)
		{																var e = new PhdDbEventArgs<ModelPhaseConfigProductsStruc>(data, "ModelPhaseConfigProductsList");

			evMgr.Fire<ModelPhaseConfigProductsEvEnum,PhdDbEventArgs<ModelPhaseConfigProductsStruc>>
				(ModelPhaseConfigProductsEvEnum.ModelPhaseConfigProductsListChanged, this, e);
			
			// A row marked deleted is kept in the list's deleted set so a later save can still
			// send its delete.
			if (data.Status == RecordStatus.Delete)
			{												workList.saveToDeleted(data);
			}

			workList.ListDirty = true;
		}

		protected override void ListDeleteEventHandler(object sender, ModelPhaseConfigProductsStruc data)
		{																var e = new PhdDbEventArgs<ModelPhaseConfigProductsStruc>(data, "ModelPhaseConfigProductsList");

			evMgr.Fire<ModelPhaseConfigProductsEvEnum, PhdDbEventArgs<ModelPhaseConfigProductsStruc>>
				(ModelPhaseConfigProductsEvEnum.ModelPhaseConfigProductsListDeleted, this, e);
			
			workList.ListDirty = true;
		}

		/// <summary>
		/// Called in the constructor to build the internal structure of the DataTable, TableSchema. It will
		/// look the same as the database table and will be used in the write methods as the source of the
		/// data to write to the database.
		/// </summary>
		protected void buildTableSchema()
		{																createDataTable("ModelPhaseConfigProducts");

			buildTableSchema("ModelPhaseConfigProductsId", "int", true);
			buildTableSchema("ModelPhaseConfigurationId", "int");
			buildTableSchema("CorpProductId", "int");
			buildTableSchema("IsPublished", "bool");
			buildTableSchema("IsRequired", "bool");
			buildTableSchema("RowAction", "int");
		}

#endregion

		#region Transaction based methods
		/// <summary>
		/// Runs setAll against a caller's list and connection, such as one inside an open
		/// transaction, then restores the instance's own list and connection. The restore also runs
		/// if setAll throws.
		/// </summary>
		public virtual void setAll(phdBaseListCl<ModelPhaseConfigProductsStruc> list, IPhdAdo ado)
		{								IPhdAdo tmp = PhdAdoClass;
			phdBaseListCl<ModelPhaseConfigProductsStruc> tmpList = workList;

			workList = list;
			PhdAdoClass = ado;
			
			try
			{
				setAll();
			}
			finally
			{
				PhdAdoClass = tmp;
				workList = tmpList;
			}
		}

		private void deleteByPk(ModelPhaseConfigProductsStruc struc, IPhdAdo ado)
		{
			ado.clearParameters();
			ado.AddInputParameter<int>("inModelPhaseConfigProductsId", struc.ModelPhaseConfigProductsId);

			ado.CmdType = CommandType.Text;
			ado.CmdText =
@"delete from Model.PhaseConfigProducts where (ModelPhaseConfigProductsId = @inModelPhaseConfigProductsId);";
			try
			{
				ado.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}
		#endregion Transaction based methods

		#region private data
		/// <summary>
		/// The shared instance uses the parameterless constructor and so the base's default data
		/// access label; ModelPhaseConfigProductsClassNewInstance builds one for another label.
		/// </summary>
		private static readonly ModelPhaseConfigProductsClass
			instance = new ModelPhaseConfigProductsClass();

		object lockObj;

		public SequenceGenerator seqGenerator;
#endregion
	}
}
