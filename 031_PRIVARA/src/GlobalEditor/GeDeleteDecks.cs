/*
 * Deletes deck, static-variable and ownership-adjustment data by calling GlbEdit stored procedures
 * with the global editor's temp table name. Each public method follows the same order: create a
 * DAL under the shared label, load parameters from the editor steps and the current user, open the
 * connection, begin a transaction and run the procedure asynchronously. Then, in finally, it ends
 * the transaction and closes the connection, and afterwards it destroys the DAL. The ado field is
 * replaced on every call, so calls running at once on one instance would share it. None of the
 * methods here reads the BackgroundWorker argument.
 */
namespace PRIVARA.GlobalEditor {
    using System.ComponentModel;
    using System.Data;
    using Constants;
    using Common;
    using PhdSql.Framework.Dal;
    using PhdSql.CreateDal;
	
	public class GeDeleteDecks {
		private IPhdAdo ado;
        /// <summary>
        /// Each method creates its DAL under this label and passes the same label to
        /// DestroyPhdSqlDal.
        /// </summary>
        private const string DalLabel = "GEDecks";
		
	    /// <summary>
	    /// Step 0 gives the product id, step 1 the stream id and step 2 the deck type id. The deck
	    /// type also picks the procedure, and the current user's prices qualifier is sent as
	    /// currentQualifierId.
	    /// </summary>
	    public void DeletePriceDeck(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
	        var conn = phdSqlDalCl.GetDefaultConnStr();
	        ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);	          

	        ado.clearParameters();
	        ado.AddInputParameter("tName", glbEditor.TempTableName);
	        ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
	        ado.AddInputParameter("currentQualifierId", CurrentUserClass.Instance.PricesQualiferId);
	        // The step indexes are fixed, so a step list with fewer than three entries throws
	        // here, before any connection is opened.
	        ado.AddInputParameter("streamId", option.GeActionSteps[1].StepResult.ItemId);
	        ado.AddInputParameter("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
	        ado.AddInputParameter("productId", option.GeActionSteps[0].StepResult.ItemId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            // Percent and add differentials share one procedure, as do the two escalation types.
            // deckTypeId is still sent in every case.
            switch ((DeckTypesEnum)option.GeActionSteps[2].StepResult.ItemId) {
                case DeckTypesEnum.Deck_Price:
                    ado.CmdText = "glbEdit.deleteCaseSpecificPrice";
                    break;
                case DeckTypesEnum.Deck_Percent_Differential:
                    //fall-through intended
                case DeckTypesEnum.Deck_Add_Differential:
                    ado.CmdText = "glbEdit.deleteCaseSpecificPriceDiff";
                    break;
                case DeckTypesEnum.Deck_Percent_Escalation:
                    //fall-through intended
                case DeckTypesEnum.Deck_Add_Escalation:
                    ado.CmdText = "glbEdit.deleteCaseSpecificPriceEsc";
                    break;
            }
            try {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (System.Exception exp) {
                // Marks the failure on the DAL before the finally block calls EndTransaction.
                ado.TransactionError = true;
                throw new System.Exception(exp.ExceptionInfo(true));
            }
            finally {
                // EndTransaction runs whether or not the procedure threw, and always before the
                // connection is closed.
                ado.EndTransaction();
                if (ado.State != ConnectionState.Closed) {
                    ado.closeConnection();
                }
            }
            // This line is reached only when no exception escaped, so after a failure the DAL
            // under this label is not destroyed here.
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
        }
		
	    /// <summary>
	    /// Uses the same parameter layout as the price delete, but with the expenses qualifier. The
	    /// procedure name is chosen before the DAL is created.
	    /// </summary>
	    public void DeleteExpenseDeck(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
	        var sqlCode = string.Empty;                  
            // Percent and add escalations both map to the expense escalation procedure.
            switch ((DeckTypesEnum) option.GeActionSteps[2].StepResult.ItemId) {
                case DeckTypesEnum.Deck_Expense:
                    sqlCode = "glbEdit.deleteCaseSpecificExpense";
                    break;
                case DeckTypesEnum.Deck_Percent_Escalation:
                    //fall-through intended
                case DeckTypesEnum.Deck_Add_Escalation:
                    sqlCode = "glbEdit.deleteCaseSpecificExpenseEsc";
                    break;
            }

	        var conn = phdSqlDalCl.GetDefaultConnStr();
	        ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);

	        ado.clearParameters();
	        ado.AddInputParameter("tName", glbEditor.TempTableName);
	        ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
	        ado.AddInputParameter("currentQualifierId", CurrentUserClass.Instance.ExpensesQualiferId);
	        ado.AddInputParameter("streamId", option.GeActionSteps[1].StepResult.ItemId);
	        ado.AddInputParameter("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
	        ado.AddInputParameter("productId", option.GeActionSteps[0].StepResult.ItemId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ado.CmdText = sqlCode;
            try {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (System.Exception exp) {
                ado.TransactionError = true;
                // Unlike the other deletes, this keeps only the inner exception's message, not the
                // ExceptionInfo text.
                throw new System.Exception(exp.Message);
            }
            finally {
                ado.EndTransaction();
                if (ado.State != ConnectionState.Closed) {
                    ado.closeConnection();
                }
            }
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);                  
        }
		
	    /// <summary>
	    /// Uses one fixed procedure for every deck type and sends the deck's label from step 2
	    /// alongside its id. The shrinkage qualifier is sent as currentQualifierId.
	    /// </summary>
	    public void DeleteShrinkageDeck(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            var conn = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);

	        ado.clearParameters();
	        ado.AddInputParameter("tName", glbEditor.TempTableName);
	        ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
	        ado.AddInputParameter("currentQualifierId", CurrentUserClass.Instance.ShrinkageQualifierId);            	
	        ado.AddInputParameter("streamId", option.GeActionSteps[1].StepResult.ItemId);
	        ado.AddInputParameter("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
	        ado.AddInputParameter("deckLabel", option.GeActionSteps[2].StepResult.ItemLabel);
	        ado.AddInputParameter("productId", option.GeActionSteps[0].StepResult.ItemId);
	        ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
	        ado.AddInputParameter("inAppId", TableIdCl.AppId);
	        ado.CmdType = CommandType.StoredProcedure;
	        ado.CmdText = "GlbEdit.deleteCaseSpecificShrinkage";
	        try {
	            ado.openConnection();
	            ado.BeginTransaction();
	            ado.AsyncNonQuery();
	        }
	        catch (System.Exception exp) {
	            ado.TransactionError = true;
	            throw new System.Exception(exp.ExceptionInfo(true));
	        }
	        finally {
	            ado.EndTransaction();
	            if (ado.State != ConnectionState.Closed) {
	                ado.closeConnection();
	            }
	        }
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);                  
        }
	
		/// <summary>
		/// Deletes static-variable overrides under the fiscal models qualifier. Step 0 gives the
		/// model id and step 1 the static variable id, and no scenario id is sent.
		/// </summary>
		public void DeleteStaticVariables(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
        const int missingQualifiers = -1;
        
	        var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;

            var conn = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
                                 
            ado.clearParameters();
	        ado.AddInputParameter("tName", glbEditor.TempTableName);
            ado.AddInputParameter("inCurrentQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId);
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);            
            
            // When step 0 holds -1, that -1 is sent as both the model and the static variable id,
            // and step 1 is never read. Otherwise both ids come from their steps.
            if (srcQulifier == missingQualifiers) {
                ado.AddInputParameter("inModelId", srcQulifier);
                ado.AddInputParameter("inStaticVarId", srcQulifier);
            }
            else {
                ado.AddInputParameter("inModelId", option.GeActionSteps[0].StepResult.ItemId);
                ado.AddInputParameter("inStaticVarId", option.GeActionSteps[1].StepResult.ItemId);
            }
            
            ado.CmdType = CommandType.StoredProcedure;
	        ado.CmdText = "GlbEdit.deleteCaseOverrideStaticVar";
	        try {
	            ado.openConnection();
	            ado.BeginTransaction();
	            
	            ado.AsyncNonQuery();
	        }
	        catch (System.Exception exp) {
	            ado.TransactionError = true;
	            throw new System.Exception(exp.ExceptionInfo(true));
	        }
	        finally {
	            ado.EndTransaction();
	            if (ado.State != ConnectionState.Closed) {
	                ado.closeConnection();
	            }
	        }
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);                  
        }
	
	    /// <summary>
	    /// Deletes adjusted ownership for the product in step 0 under the current ownership
	    /// qualifier. It sends no scenario, stream or deck parameters.
	    /// </summary>
	    public void DeleteOwnershipAdjustments(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
	        const int missingQualifiers = -1;
        
	        var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;
        
	        // Ids of -1 or below return before a DAL is created, so nothing reaches the database.
	        // For example, -1 or -5 returns here, while 0 goes on.
	        if (srcQulifier <= missingQualifiers) return;
           
            var conn = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
    
            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            ado.AddInputParameter("inQualifierId", CurrentUserClass.Instance.OwnershipQualifierId);
            ado.AddInputParameter("inProductId", option.GeActionSteps[0].StepResult.ItemId);
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "GlbEdit.DeleteAdjustedOwnership";
            
            try {
                ado.openConnection();
                ado.BeginTransaction();
                
                ado.AsyncNonQuery();
            }
            catch (System.Exception exp) {
                ado.TransactionError = true;
                throw new System.Exception(exp.ExceptionInfo(true));
            }
            finally {
                ado.EndTransaction();
                if (ado.State != ConnectionState.Closed) {
                    ado.closeConnection();
                }
            }
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);                              
        }
	}
}
