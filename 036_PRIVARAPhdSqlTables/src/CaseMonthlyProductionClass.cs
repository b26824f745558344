namespace PRIVARA.PhdSql.Tables
{
    using System;
    using System.Data;

    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using System.ComponentModel;
    using PRIVARA.PhdSql.Tables.Base;

    /// <summary>
    /// defines accessor methods for the CaseMonthlyProduction table.
    /// </summary>
    public class CaseMonthlyProductionClass : phdSqlBaseTable<CaseMonthlyProductionStruc>
    {
        /// <summary>
        /// Single shared instance built at type load; its constructor runs setupSqlStatements, so a
        /// failure there surfaces as a type initialization error on first use.
        /// </summary>
        private static readonly CaseMonthlyProductionClass instance = new CaseMonthlyProductionClass();

        /// <summary>
        /// Serialises reads and writes on this instance, since workList and the shared PhdAdoClass
        /// parameters are reused by every call.
        /// </summary>
        private object lockObj;

        /// <summary>
        /// generates insert row sequence numbers
        /// </summary>
        public SequenceGenerator seqGenerator;

/// <summary>
/// performs a custom search for months and products associated to a case.
/// </summary>
/// <param name="caseId">CaseCaseId value</param>
/// <param name="productId">CorpProductId value</param>
/// <returns>a phdBaseListCl containing case monthly production rows</returns>
public phdBaseListCl<CaseMonthlyProductionStruc> getByCaseProduct(int caseId, int productId)
{
    // Sets parameters and command text on the shared PhdAdoClass, so it must run immediately
    // before doTheRead with nothing else touching the command in between.
    lock (this.lockObj)
    {
        PrepRead(caseId, productId);
        doTheRead();

        return workList;
    }
}

private void PrepRead(int caseId, int productId)
{
    this.PhdAdoClass.clearParameters();
    this.PhdAdoClass.AddInputParameter("inCaseId", caseId);
    this.PhdAdoClass.AddInputParameter("inproductId", productId);

    this.PhdAdoClass.CmdType = CommandType.Text;
    // Rows come back in month order, so callers can treat the list as a time series for one case
    // and product.
    this.PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect +
   @" where cmp.CaseCaseId = @inCaseId and cmp.CorpProductId = @inProductId order by cmp.ProductionMonth; ";
}
        /// <summary>
        /// Gets singleton instance of CaseMonthlyProductionClass.
        /// </summary>
        public static CaseMonthlyProductionClass CaseMonthlyProductionClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets new instance of CaseMonthlyProductionClass for unit testing
        /// </summary>
        /// <param name="dalLabel">dataabase label</param>
        /// <returns>new instance of table class</returns>
        public static CaseMonthlyProductionClass CaseMonthlyProductionClassNewInstance(string dalLabel)
        {
    		return new CaseMonthlyProductionClass(dalLabel);
        }

        /// <summary>
        /// Initializes a new instance of the CaseMonthlyProductionClass class. 
        /// </summary>
        internal CaseMonthlyProductionClass()
        {
            this.setupSqlStatements();
			this.lockObj = new object();
        }

        /// <summary>
        /// Initializes a new instance of the CaseMonthlyProductionClass class based upon second database connection. 
        /// </summary>
        /// <param name="dalLabel">database label for the second or alternate database.</param>
        internal CaseMonthlyProductionClass(string dalLabel) : base(dalLabel)
        {
            this.setupSqlStatements();
			this.lockObj = new object();
        }

        /// <summary>
		/// Get all the rows in the CaseMonthlyProduction table.  The Select statement for this
		/// will be ordered by the Cluster index defined for the table.
		/// </summary>
        /// <returns>a phdBaseList of CaseMonthlyProduction.</returns>
        public override phdBaseListCl<CaseMonthlyProductionStruc> getAll()
        {
            // workList is replaced on every read, so a returned list reflects only the latest
            // query run on this instance.
            lock (this.lockObj)
            {
                this.PrepRead();
                this.doTheRead();

                return this.workList;
            }
        }

		/// <summary>
		/// Get the CaseMonthlyProduction based upon its primary key.
		/// </summary>
		/// <param name="struc">key field</param>
		/// <returns>a phdBaseList of CaseMonthlyProductionClass</returns>
        public override phdBaseListCl<CaseMonthlyProductionStruc> getByPk(CaseMonthlyProductionStruc struc)
		{
			lock (this.lockObj)
			{
			this.PhdAdoClass.clearParameters();
			// Unlike the other builders this name carries the "@" prefix, so AddInputParameter
			// receives both forms of the name.
			this.PhdAdoClass.AddInputParameter("@inCaseMonthlyProductionId", struc.CaseMonthlyProductionId);

			this.PhdAdoClass.CmdType = CommandType.Text;
			this.PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect +
				" where (cmp.CaseMonthlyProductionId = @inCaseMonthlyProductionId)";

			this.doTheRead();

			return this.workList;
			}
		}

        /// <summary>
        /// Save an unknown for all states of records in the store.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public override void setAll()
		{
			// Struct copy; SetRow works on this local, so status and id changes reach workList
			// only where they are written back below, and never reach DeletedList.
			CaseMonthlyProductionStruc struc = new CaseMonthlyProductionStruc();
			bool dbOpen = false;

            lock (this.lockObj)
            {
                try
                {
                    // Opens with the transaction flag set; CloseConn with the same flag ends that
                    // transaction, and TransactionError set in the catch is what marks it as
                    // failed.
                    dbOpen = this.OpenConn(true);

			        if (this.workList.DeletedList.Count > 0)
			        {
				        // Deletes run first and in reverse order so removed rows leave the
				        // database before any upserts of the remaining rows.
				        for (int j = this.workList.DeletedList.Count - 1; j >= 0; --j)
				        {
					        struc = this.workList.DeletedList[j];
					        this.SetRow(ref struc);
				        }
			        }

			        // just update entire list regardless of dirty flag
			        for (int i = 0; i < this.workList.Count; ++i)
			        {
				        struc = this.workList[i];
				        // Rows whose status is not INSERT, UPDATE or DELETE fall through SetRow
				        // without touching the database.
				        this.SetRow(ref struc);
				        if (struc.Status == RecordStatus.Clean)
				        {
					        this.workList[i] = struc;
				        }
			        }
		        }
		        catch (Exception ex)
		        {
			        this.PhdAdoClass.TransactionError = true;
			        // Rethrowing with only the message drops the original exception type and stack
			        // trace.
			        throw new System.Exception(ex.Message);
		        }
		        finally
		        {
			        this.CloseConn(dbOpen, true);
		        }
	        }
        }

        /// <summary>
        /// Upserts a particular CaseMonthlyProduction structure.  This overload is used to update a row for the CaseMonthlyProductionId
        /// without having to pass in an adoAccessor object.
        /// </summary>
        /// <param name="struc">structure identifiung the CaseMonthlyProduction row to create/update.</param>
        /// <returns>updated CaseMonthlyProduction structure</returns>
		public CaseMonthlyProductionStruc setById(CaseMonthlyProductionStruc struc)
        {
			bool dbOpen = false;

            lock (this.lockObj)
            {
                try
                {
                    dbOpen = this.OpenConn(true);

				    // Passed by ref so the id from an insert and the FROZEN status reach the struc
				    // returned to the caller.
				    this.SetRow(ref struc);
			    }
			    catch (Exception ex)
			    {
				    this.PhdAdoClass.TransactionError = true;
				    throw new System.Exception(ex.Message);
			    }
			    finally
			    {
				    this.CloseConn(dbOpen, true);
			    }
            }

			return struc;
		}

		private void SetRow(ref CaseMonthlyProductionStruc struc)
		{
			switch (struc.Status)
			{
				case RecordStatus.Insert:
					// Only an insert takes the id generated by the database; an update leaves the
					// existing key as it is.
					struc.CaseMonthlyProductionId = this.UpsertTable(ref struc, this.PhdAdoClass);
					break;

				case RecordStatus.Change:
					this.UpsertTable(ref struc, this.PhdAdoClass);
					break;

				case RecordStatus.Delete:
					this.DeleteByPk(ref struc);
					break;

				default:
					break;
			}
		}

		private void DeleteByPk(ref CaseMonthlyProductionStruc struc)
		{
			this.PhdAdoClass.clearParameters();
			this.PhdAdoClass.AddInputParameter("inCaseMonthlyProductionId", struc.CaseMonthlyProductionId);
			
			this.PhdAdoClass.CmdType = CommandType.Text;
			this.PhdAdoClass.CmdText = "delete from dbo.CaseMonthlyProduction where (CaseMonthlyProductionId = @inCaseMonthlyProductionId);";
			this.PhdAdoClass.ExecuteNonQuery();
		}

        private void SetupUpdate(CaseMonthlyProductionStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();
			phdAdo.AddInputParameter("inCaseMonthlyProductionId", struc.CaseMonthlyProductionId);
		    phdAdo.AddInputParameter("inCaseCaseId", struc.CaseCaseId);
		    phdAdo.AddInputParameter("inCorpProductId", struc.CorpProductId);
		    phdAdo.AddInputParameter("inCorpScenarioId", struc.CorpScenarioId);
		    phdAdo.AddInputParameter("inProductionMonth", struc.ProductionMonth);
		    phdAdo.AddInputParameter("inProductionAmount", struc.ProductionAmount);
			// The output parameter is added last because UpsertTable reads it by the final
			// parameter index.
			phdAdo.AddOutputParameter<int>("outAutoId");
        }

		private int UpsertTable(ref CaseMonthlyProductionStruc struc, IPhdAdo phdAdo)
		{
    		this.SetupUpdate(struc, phdAdo);
            // The index Count - 1 points at outAutoId only while it stays the last parameter added
            // in SetupUpdate.
            int autoId = phdAdo.ExecuteNonQueryOut(this.PhdSqlCode.UpsertStatement, CommandType.StoredProcedure, this.PhdAdoClass.Command.Parameters.Count - 1);
			// After a successful upsert the row becomes FROZEN, so a later setAll call passes it
			// by.
			struc.Status = RecordStatus.Clean;

			return autoId; 
		}

        /// <summary>
        /// Prepares to do select all on the CaseMonthlyProduction table.
        /// </summary>
        private void PrepRead()
        {
			this.PhdAdoClass.clearParameters();

            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect +
				" order by cmp.CaseMonthlyProductionId; ";
        }

        private void PrepRead(int inId)
        {
            this.PhdAdoClass.clearParameters();

			this.PhdAdoClass.AddInputParameter("inId", inId);

            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect +
				" where (cmp. = @inId)";
        }

        /// <summary>
        /// Read through PhdAdoClass result set.
        /// </summary>
        private void ReadRows()
        {
            // The ordinals are fetched again for every result set, so column order in BaseSelect
            // may change without breaking fillWorkStruct.
            this.PhdAdoClass.ExecuteReader();
			this.PrimeOrdinals();

            while (this.PhdAdoClass.Read())
            {
				this.fillWorkStruct();
                this.workList.Add(this.workStruct);
            }
        }

		/// <summary>
		/// Populate a CaseMonthlyProduction structure from the current row the PhdAdoClass.
		/// </summary>
        protected override void fillWorkStruct()
        {
			// A fresh struct per row keeps each row added to workList separate from the next one
			// filled.
			this.workStruct = new CaseMonthlyProductionStruc();
            
			this.workStruct.CaseMonthlyProductionId = this.PhdAdoClass.GetInt32(CaseMonthlyProductionConst.CaseMonthlyProductionIdPos);
			this.workStruct.CaseCaseId = this.PhdAdoClass.GetInt32(CaseMonthlyProductionConst.CaseCaseIdPos);
			this.workStruct.CorpProductId = this.PhdAdoClass.GetInt32(CaseMonthlyProductionConst.CorpProductIdPos);
			this.workStruct.CorpScenarioId = this.PhdAdoClass.GetInt32(CaseMonthlyProductionConst.CorpScenarioIdPos);
			this.workStruct.ProductionMonth = this.PhdAdoClass.GetDateTime(CaseMonthlyProductionConst.ProductionMonthPos);
			this.workStruct.ProductionAmount = this.PhdAdoClass.GetDouble(CaseMonthlyProductionConst.ProductionAmountPos);
        }

        private void PrimeOrdinals()
        {
			// The positions live in static fields shared by all instances, so concurrent reads on
			// separate instances overwrite each other's values.
			CaseMonthlyProductionConst.CaseMonthlyProductionIdPos = this.PhdAdoClass.GetOrdinal("CaseMonthlyProductionId");
			CaseMonthlyProductionConst.CaseCaseIdPos = this.PhdAdoClass.GetOrdinal("CaseCaseId");
			CaseMonthlyProductionConst.CorpProductIdPos = this.PhdAdoClass.GetOrdinal("CorpProductId");
			CaseMonthlyProductionConst.CorpScenarioIdPos = this.PhdAdoClass.GetOrdinal("CorpScenarioId");
			CaseMonthlyProductionConst.ProductionMonthPos = this.PhdAdoClass.GetOrdinal("ProductionMonth");
			CaseMonthlyProductionConst.ProductionAmountPos = this.PhdAdoClass.GetOrdinal("ProductionAmount");
        }

		private void doTheRead()
		{
			bool dbOpen = false;

            lock (this.lockObj)
            {
                // The list is cleared before opening the connection, so a failed read leaves it
                // empty.
                this.WorkList.Clear();

                try
                {
                    dbOpen = this.OpenConn(false);
                    this.ReadRows();
                }
                catch (Exception ex)
                {
                    throw new System.Exception("Unable to read the CaseMonthlyProduction table.", ex);
                }
                finally
                {
                    this.CloseConn(dbOpen, false);
                }
            }
		}

		private void setupSqlStatements()
        {
            this.TableName = "CaseMonthlyProduction";

			// Define the select statement for this table.
            try
            {
                this.PhdSqlCode.BuildSelectStatment(this.TableName, "dbo", "cmp");
                this.PhdSqlCode.BuildUpsertStatment(this.TableName, "dbo", "cmp");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

			this.buildTableSchema();

            // Starts at -1 and steps by -1, which keeps the temporary ids for unsaved rows from
            // colliding with positive database ids.
            this.seqGenerator = new SequenceGenerator(-1, -1);
        }

        // Below events refer to past when binary tables were all that were created.
        // It is unlikely to be much use for this table except when building a new component over
        // an old one.
		protected override void ListAddEventHandler(object sender, CaseMonthlyProductionStruc data)
		{
            PhdDbEventArgs<CaseMonthlyProductionStruc> phdData = new PhdDbEventArgs<CaseMonthlyProductionStruc>(data, "CaseMonthlyProductionList");
            this.evMgr.Fire(CaseMonthlyProductionEvEnum.CaseMonthlyProductionListAdded, this, phdData);
            this.workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, CaseMonthlyProductionStruc data)
        {
            PhdDbEventArgs<CaseMonthlyProductionStruc> phdData = new PhdDbEventArgs<CaseMonthlyProductionStruc>(data, "CaseMonthlyProductionList");
            this.evMgr.Fire(CaseMonthlyProductionEvEnum.CaseMonthlyProductionListChanged, this, phdData);

            // move the deleted row to the delete list
            if (data.Status == RecordStatus.Delete)
            {
                // Rows flagged DELETE move to DeletedList, and setAll removes them from the
                // database before saving the rest.
                this.WorkList.saveToDeleted(data);
            }
            
            this.workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, CaseMonthlyProductionStruc data)
        {
            PhdDbEventArgs<CaseMonthlyProductionStruc> phdData = new PhdDbEventArgs<CaseMonthlyProductionStruc>(data, "CaseMonthlyProductionList");
            this.evMgr.Fire(CaseMonthlyProductionEvEnum.CaseMonthlyProductionListDeleted, this, phdData);
            this.workList.ListDirty = true;
        }

        protected void buildTableSchema()
        {
            // build table schema for use with typed dataset
            this.createDataTable("CaseMonthlyProduction");
            
            this.buildTableSchema("CaseMonthlyProductionId", "int", true);
            this.buildTableSchema("CaseCaseId", "int");
            this.buildTableSchema("CorpProductId", "int");
            this.buildTableSchema("CorpScenarioId", "int");
            this.buildTableSchema("ProductionMonth", "DateTime");
            this.buildTableSchema("ProductionAmount", "double");
            // RowAction appears only in the typed dataset schema; fillWorkStruct never reads it
            // from the database.
            this.buildTableSchema("RowAction", "int");
        }
	}
}
