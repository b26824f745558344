/*
 * Copies qualifier data by calling GlbEdit stored procedures with the global editor's temp table
 * name. Each public Copy method takes its destination from the current user's qualifier of one
 * kind and reads the source from step 0. It returns early when the source is -1 or equals the
 * destination, and otherwise passes its procedure name to the five-argument processRequest.
 * copyEffectiveQualifier instead maps the option field id to a destination and a label and uses
 * the three-argument overload, which always calls GlbEdit.copyEffectiveQualifier. Both overloads
 * wrap the call in a transaction and destroy the DAL in their finally block.
 */
using System;
using System.ComponentModel;

namespace PRIVARA.GlobalEditor {
    using Constants;
    using Common;
    using PhdSql.Framework.Dal;
    using PhdSql.CreateDal;

    public class geCopyQualifier { 
        /// <summary>
        /// Both processRequest overloads replace this DAL on every call.
        /// </summary>
        private IPhdAdo ado;
    
        /// <summary>
        /// The DAL is created and destroyed under this label in both overloads.
        /// </summary>
        private const string DalLabel = "GECopyQ";
    
        /// <summary>
        /// Copies into the user's PRMS qualifier. A source of -1 returns without any database call,
        /// and so does a source equal to the destination, so a qualifier is never copied onto
        /// itself.
        /// </summary>
        public void CopyPrmsQualifier(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            const int missingQualifiers = -1;
        
            // The destination always comes from the current user, never from the editor steps.
            var destinationQualifier = CurrentUserClass.Instance.PRMSQualifierId;
            var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;
        
            if (srcQulifier == missingQualifiers) return;
            if (srcQulifier == destinationQualifier) return;
        
            // The scenario id goes in as scenId, so it is sent only when it is above 0.
            processRequest(glbEditor.TempTableName, srcQulifier, destinationQualifier, "GlbEdit.copyPRMSQualifier", CurrentUserClass.Instance.ScenarioId);
        }
    
        public void CopyInvestmentQualifier(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            const int missingQualifiers = -1;
        
            var destinationQualifier = CurrentUserClass.Instance.InvestmentQualifierId;
            var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;
        
            if (srcQulifier == missingQualifiers) return;
            if (srcQulifier == destinationQualifier) return;
        
            processRequest(glbEditor.TempTableName, srcQulifier, destinationQualifier, "GlbEdit.copyInvestmentQualifier", CurrentUserClass.Instance.ScenarioId);
        }
    
        public void CopyOwnershipQualifier(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            const int missingQualifiers = -1;
        
            var destinationQualifier = CurrentUserClass.Instance.OwnershipQualifierId;
            var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;
        
            if (srcQulifier == missingQualifiers) return;
            if (srcQulifier == destinationQualifier) return;
        
            processRequest(glbEditor.TempTableName, srcQulifier, destinationQualifier, "GlbEdit.copyOwnershipQualifier", CurrentUserClass.Instance.ScenarioId);
        }
    
        /// <summary>
        /// Here the destination is the user's prices qualifier, read from the PricesQualiferId
        /// property.
        /// </summary>
        public void CopyPricesQualifier(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            const int missingQualifiers = -1;
        
            var destinationQualifierId = CurrentUserClass.Instance.PricesQualiferId;
            var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;
        
            if (srcQulifier == missingQualifiers) return;
            if (srcQulifier == destinationQualifierId) return;

            processRequest(glbEditor.TempTableName, srcQulifier, destinationQualifierId, "GlbEdit.CopyPricesQualifier", CurrentUserClass.Instance.ScenarioId);
        }
    
        public void CopyExpensesQualifier(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            const int missingQualifiers = -1;
        
            var destinationQualifier = CurrentUserClass.Instance.ExpensesQualiferId;
            var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;
        
            if (srcQulifier == missingQualifiers) return;
            if (srcQulifier == destinationQualifier) return;
        
            processRequest(glbEditor.TempTableName, srcQulifier, destinationQualifier, "GlbEdit.copyExpenseQualifier", CurrentUserClass.Instance.ScenarioId);
        }
    
        public void CopyShrinkageQualifier(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            const int missingQualifiers = -1;
        
            var destinationQualifier = CurrentUserClass.Instance.ShrinkageQualifierId;
            var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;
        
            if (srcQulifier == missingQualifiers) return;
            if (srcQulifier == destinationQualifier) return;
        
            processRequest(glbEditor.TempTableName, srcQulifier, destinationQualifier, "GlbEdit.copyShrinkageQualifier", CurrentUserClass.Instance.ScenarioId);
        }
    
        /// <summary>
        /// Forecasts copy into the user's projection qualifier and use the projection procedure.
        /// </summary>
        public void CopyForecastsQualifier(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            const int missingQualifiers = -1;
        
            var destinationQualifierId = CurrentUserClass.Instance.ProjectionQualifierId;
            var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;
        
            if (srcQulifier == missingQualifiers) return;
            if (srcQulifier == destinationQualifierId) return;

            processRequest(glbEditor.TempTableName, srcQulifier, destinationQualifierId, "GlbEdit.copyProjectionQualifier", CurrentUserClass.Instance.ScenarioId);
        }
    
        public void CopyFiscalModelsQualifier(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            const int missingQualifiers = -1;
        
            var destinationQualifier = CurrentUserClass.Instance.FiscalModelsQualifierId;
            var srcQulifier = option.GeActionSteps[0].StepResult.ItemId;
        
            if (srcQulifier == missingQualifiers) return;
            if (srcQulifier == destinationQualifier) return;
        
            processRequest(glbEditor.TempTableName, srcQulifier, destinationQualifier, "GlbEdit.CopyFiscalModelsQualifier", CurrentUserClass.Instance.ScenarioId);
        }
    
        /// <summary>
        /// scenId defaults to 0, and only values above 0 are sent as inScenId. A zero or negative
        /// scenario leaves that parameter out entirely, so the procedure gets one parameter fewer.
        /// </summary>
        private void processRequest(string tempTableName, int srcQualId, int destQualId, string spName, int scenId=0) {
            var conn = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);

            ado.clearParameters();
            ado.AddInputParameter("tName", tempTableName);
            ado.AddInputParameter("inSrcQualId", srcQualId);
            ado.AddInputParameter("inDestQualId", destQualId);
            if (scenId > 0)
                ado.AddInputParameter("inScenId", scenId);
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
        
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = spName;
        
            try {
                ado.openConnection();
                ado.BeginTransaction();
            
                ado.AsyncNonQuery();
            }
            catch (Exception e) {
                // Flags the failure on the DAL so that EndTransaction, which runs next in finally,
                // sees it.
                ado.TransactionError = true;
                throw new Exception(e.ExceptionInfo(true));
            }
            finally {
                ado.EndTransaction();
                if (ado.State != System.Data.ConnectionState.Closed)
                    ado.closeConnection();
                // This sits in finally, so the labelled DAL is destroyed whether the procedure
                // succeeded or threw.
                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
            }
        }
    
        /// <summary>
        /// The destination and label come only from the option field id. The editor steps and the
        /// BackgroundWorker are not read.
        /// </summary>
        public void copyEffectiveQualifier(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            var destinationQualifier = -1;
            var qualifierTypeLabel = string.Empty;
            // An id outside these cases leaves the destination at -1 and the label empty, and both
            // are still sent to the procedure.
            switch ((copyEffEnum)option.OptionFieldId) {
                case copyEffEnum.Investments:
                    destinationQualifier = CurrentUserClass.Instance.InvestmentQualifierId;
                    qualifierTypeLabel = "Investments";
                    break;
                case copyEffEnum.Prices:
                    destinationQualifier = CurrentUserClass.Instance.PricesQualiferId;
                    qualifierTypeLabel = "Prices";
                    break;
                case copyEffEnum.Expenses:
                    destinationQualifier = CurrentUserClass.Instance.ExpensesQualiferId;
                    qualifierTypeLabel = "Expenses";
                    break;
                case copyEffEnum.Ownership:
                    destinationQualifier = CurrentUserClass.Instance.OwnershipQualifierId;
                    qualifierTypeLabel = "Ownership";
                    break;
                case copyEffEnum.Projections:
                    destinationQualifier = CurrentUserClass.Instance.ProjectionQualifierId;
                    qualifierTypeLabel = "Projections";
                    break;
                case copyEffEnum.Shrinkage:
                    destinationQualifier = CurrentUserClass.Instance.ShrinkageQualifierId;
                    qualifierTypeLabel = "Shrinkage";
                    break;
                case copyEffEnum.PRMS:
                    destinationQualifier = CurrentUserClass.Instance.PRMSQualifierId;
                    qualifierTypeLabel = "PRMS";
                    break;
                // FiscalModels uses the user's fiscal models qualifier as its destination.
                case copyEffEnum.FiscalModels:
                    destinationQualifier = CurrentUserClass.Instance.FiscalModelsQualifierId;
                    qualifierTypeLabel = "Fiscal Models";
                    break;
            }
        
            // This call resolves to the three-argument overload by its (string, int, string)
            // signature.
            processRequest(glbEditor.TempTableName, destinationQualifier, qualifierTypeLabel);
        }
    
        /// <summary>
        /// Sends the temp table as inTName rather than tName, always sends the current scenario id,
        /// and adds the type label as inQualTypeLabel.
        /// </summary>
        private void processRequest(string tempTableName, int destQualId, string qualifierTypeLabel) {
            var conn = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);

            ado.clearParameters();
            // The parameter names differ from the other overload's, so the two cannot be merged
            // without changing what the procedures receive.
            ado.AddInputParameter("inTName", tempTableName);
            ado.AddInputParameter("inDestQualId", destQualId);
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inQualTypeLabel", qualifierTypeLabel);
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
        
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "GlbEdit.copyEffectiveQualifier";
        
            try {
                ado.openConnection();
                ado.BeginTransaction();
            
                ado.AsyncNonQuery();
            }
            catch (Exception e) {
                ado.TransactionError = true;
                throw new Exception(e.ExceptionInfo(true));
            }
            finally {
                ado.EndTransaction();
                if (ado.State != System.Data.ConnectionState.Closed)
                    ado.closeConnection();
                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
            }
        }
    }
}
