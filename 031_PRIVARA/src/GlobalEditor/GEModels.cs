/*
 * Runs one stored procedure that attaches, detaches or removes price, expense, shrinkage, fiscal
 * or energy-factor models for the rows listed in the global editor's temp table. Each public Set
 * method creates a data access object under the label "GEModels" with the default connection
 * string. It then picks the procedure and its input parameters from the user's selected action,
 * the results of the editor's action steps and ids from CurrentUserClass.Instance. Next it opens
 * the connection, runs the call inside a transaction (the fiscal method uses none), ends the
 * transaction, closes the connection and destroys the object. The ado field carries that object
 * from a Set method into updateEcoStatus, which the energy-factor method calls so that its second
 * procedure runs on the same open connection and transaction.
 */
using System;
using System.ComponentModel;
using System.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.GlobalEditor
{
    public class GeModels
    {
        /// <summary>
        /// Data access object for the current call. Every Set method replaces it with a new one,
        /// and updateEcoStatus works on whichever one is stored here. If updateEcoStatus runs
        /// before any Set method has assigned it, the field is still null and clearParameters
        /// throws NullReferenceException.
        /// </summary>
        private IPhdAdo ado = null;
        /// <summary>
        /// The same label is passed to CreatePhdSqlDal at the start of each method and to
        /// DestroyPhdSqlDal at the end.
        /// </summary>
        private const string DalLabel = "GEModels";
        /// <summary>
        /// Builds the price-model call. For ApplyModel the procedure depends on the deck type
        /// chosen in step 2; DeleteModel and RemoveModel use one procedure each. Step 0 supplies
        /// the product id, step 1 the stream id, step 2 the deck type id and label, and step 3 the
        /// model deck id. Every call also gets PricesQualiferId, the current user id and
        /// TableIdCl.AppId.
        /// </summary>
        public void SetPriceModels(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PhdSqlConnStrCl conn = phdSqlDalCl.GetDefaultConnStr();

            // A new object is created per call and stored in the shared field, replacing whatever
            // an earlier call left there.
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            GeneralAction action = option.UserFieldActions.CurrentSelectedAction;
            switch (action)
            {
                case GeneralAction.ApplyModel:
                    // Step 2's ItemId is read as a DeckTypesEnum value; for example, an id equal
                    // to Deck_Price selects GlbEditPrices.ConnectModels. An id matching none of
                    // the cases below adds no parameters and sets no command text.
                    DeckTypesEnum deckTypeId = (DeckTypesEnum)option.GeActionSteps[2].StepResult.ItemId;
                    switch (deckTypeId)
                    {
                        case DeckTypesEnum.Deck_Price:
                            {
                                // Plain price decks pass the deck label but no qualifier-type or
                                // stream label, unlike the differential and escalation branches.
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                ado.AddInputParameter<int>("currentQualifierId", CurrentUserClass.Instance.PricesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<string>("inDeckLabel", option.GeActionSteps[2].StepResult.ItemLabel);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                ado.CmdText = "GlbEditPrices.ConnectModels";
                                break;
                            }
                        // Both differential deck types share one procedure, which SetExpenseModels
                        // also calls. Here it gets the fixed labels "Prices" and "Revenue", where
                        // the expense side passes "Expenses" for both.
                        case DeckTypesEnum.Deck_Percent_Differential:
                        case DeckTypesEnum.Deck_Add_Differential:
                            {
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                ado.AddInputParameter<int>("currentQualifierId", CurrentUserClass.Instance.PricesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<string>("inDeckLabel", option.GeActionSteps[2].StepResult.ItemLabel);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<string>("inQualifierTypeLabel", "Prices");
                                ado.AddInputParameter<string>("inIncrTypeLabel", "Revenue");
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                ado.CmdText = "glbEdit.ConnectDifferentialModel";
                                break;
                            }
                        // Escalation decks also share a procedure with SetExpenseModels. The
                        // second fixed label goes in inStreamLabel rather than inIncrTypeLabel,
                        // with "Revenue" where the expense side passes "Expense".
                        case DeckTypesEnum.Deck_Percent_Escalation:
                        case DeckTypesEnum.Deck_Add_Escalation:
                            {
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                ado.AddInputParameter<int>("currentQualifierId", CurrentUserClass.Instance.PricesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<string>("inDeckLabel", option.GeActionSteps[2].StepResult.ItemLabel);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<string>("inQualifierTypeLabel", "Prices");
                                ado.AddInputParameter<string>("inStreamLabel", "Revenue");
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                ado.CmdText = "glbEdit.ConnectEscalationModel";
                                break;
                            }
                    }
                    break;
                // Delete sends the same ids as ApplyModel but no deck label, and does not branch
                // on the deck type to choose a procedure.
                case GeneralAction.DeleteModel:
                    ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                    ado.AddInputParameter<int>("currentQualifierId", CurrentUserClass.Instance.PricesQualiferId);
                    ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                    ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                    ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                    ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdText = "glbEditPrices.DisconnectModels";
                    break;
                // Remove adds typeLabel "Prices"; SetExpenseModels calls the same procedure with
                // "Expenses" instead.
                case GeneralAction.RemoveModel:
                    ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                    ado.AddInputParameter<string>("typeLabel", "Prices");
                    ado.AddInputParameter<int>("currentQualifierId", CurrentUserClass.Instance.PricesQualiferId);
                    ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                    ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                    ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                    ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdText = "glbEdit.RemovePriceModels";
                    break;
            }
            // The connection is opened before the transaction begins, and the procedure runs
            // inside that transaction.
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                // Set before the finally block runs EndTransaction, so EndTransaction sees that
                // the call failed.
                ado.TransactionError = true;
                // Rethrown as a new plain Exception whose message is built by ExceptionInfo(true).
                throw new Exception(ex.ExceptionInfo(true));
            }
            finally
            {
                // Runs on both success and failure; the connection is closed only if it is not
                // already closed.
                ado.EndTransaction();
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
            // Reached only when no exception escaped, because the catch always throws.
            phdSqlDalCl.DestroyPhdSqlDal(DalLabel);

        }

        /// <summary>
        /// Expense counterpart of SetPriceModels. Every branch passes ExpensesQualiferId under the
        /// name "CurrentQualifierId". Unlike the price method, DeleteModel and RemoveModel also
        /// branch on the deck type from step 2.
        /// </summary>
        public void SetExpenseModels(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PhdSqlConnStrCl conn = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            GeneralAction action = option.UserFieldActions.CurrentSelectedAction;

            switch (action)
            {
                case GeneralAction.ApplyModel:
                    // Declared in the ApplyModel section but scoped to the whole switch block.
                    // That is why the DeleteModel and RemoveModel sections assign it without
                    // declaring it again; each must assign it before reading, because its value
                    // does not carry across sections.
                    DeckTypesEnum deckTypeId = (DeckTypesEnum)option.GeActionSteps[2].StepResult.ItemId;
                    switch (deckTypeId)
                    {
                        // Expense decks call their own connect procedure and, unlike the price
                        // branch, pass no deck label.
                        case DeckTypesEnum.Deck_Expense:
                            {
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ExpensesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                ado.CmdText = "glbEdit.ConnectExpenseModels";
                                break;
                            }
                        // Same shared procedure as the price differential branch, with "Expenses"
                        // in both label parameters.
                        case DeckTypesEnum.Deck_Percent_Differential:
                        case DeckTypesEnum.Deck_Add_Differential:
                            {
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ExpensesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<string>("inDeckLabel", option.GeActionSteps[2].StepResult.ItemLabel);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<string>("inQualifierTypeLabel", "Expenses");
                                ado.AddInputParameter<string>("inIncrTypeLabel", "Expenses");
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                ado.CmdText = "glbEdit.ConnectDifferentialModel";
                                break;
                            }
                        // Same shared escalation procedure as on the price side. inStreamLabel is
                        // "Expense" here, while the delete branch below passes "Expenses".
                        case DeckTypesEnum.Deck_Percent_Escalation:
                        case DeckTypesEnum.Deck_Add_Escalation:
                            {
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ExpensesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<string>("inQualifierTypeLabel", "Expenses");
                                ado.AddInputParameter<string>("inStreamLabel", "Expense");
                                ado.AddInputParameter<string>("inDeckLabel", option.GeActionSteps[2].StepResult.ItemLabel);
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                ado.CmdText = "glbEdit.ConnectEscalationModel";
                                break;
                            }
                    }
                    break;
                case GeneralAction.DeleteModel:
                    // Delete handles only expense and escalation deck types; a differential deck
                    // type matches no case and adds nothing.
                    deckTypeId = (DeckTypesEnum)option.GeActionSteps[2].StepResult.ItemId;
                    switch (deckTypeId)
                    {
                        case DeckTypesEnum.Deck_Expense:
                            {
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                // The expense disconnect is the only expense call that also passes
                                // the current scenario id.
                                ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
                                ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ExpensesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                ado.CmdText = "glbEdit.DisconnectExpenseModel";
                                break;
                            }
                        // Escalation decks are disconnected through their own procedure, with both
                        // labels fixed to "Expenses".
                        case DeckTypesEnum.Deck_Percent_Escalation:
                        case DeckTypesEnum.Deck_Add_Escalation:
                            {
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ExpensesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<string>("inQualifierTypeLabel", "Expenses");
                                ado.AddInputParameter<string>("inStreamLabel", "Expenses");
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                ado.CmdText = "glbEdit.DisconnectEscalationModel";
                                break;
                            }
                    }
                    break;
                case GeneralAction.RemoveModel:
                    // Both branches below send the same parameters to the procedure used by the
                    // price RemoveModel, with typeLabel "Expenses", so every deck type is removed
                    // the same way.
                    deckTypeId = (DeckTypesEnum)option.GeActionSteps[2].StepResult.ItemId;
                    switch (deckTypeId)
                    {
                        case DeckTypesEnum.Deck_Percent_Escalation:
                        case DeckTypesEnum.Deck_Add_Escalation:
                            {
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ExpensesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<string>("typeLabel", "Expenses");
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.CmdText = "glbEdit.RemovePriceModels";
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                break;
                            }
                        default:
                            {
                                ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                                ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ExpensesQualiferId);
                                ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                                ado.AddInputParameter<int>("deckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                                ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                                ado.AddInputParameter<int>("inModelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                                ado.AddInputParameter<string>("typeLabel", "Expenses");
                                ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                                ado.CmdText = "glbEdit.RemovePriceModels";
                                ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                                break;
                            }
                    }
                    break;
            }
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                ado.TransactionError = true;
                throw new Exception(ex.ExceptionInfo(true));
            }
            finally
            {
                ado.EndTransaction();
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
            phdSqlDalCl.DestroyPhdSqlDal(DalLabel);

        }

        /// <summary>
        /// Shrinkage counterpart, using ShrinkageQualifierId and the parameter name
        /// "inmodelDeckId". ApplyModel and DeleteModel do not branch on the deck type. RemoveModel
        /// derives the deck type id from the step 2 label instead of reading its ItemId.
        /// </summary>
        public void SetShrinkageModels(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PhdSqlConnStrCl conn = phdSqlDalCl.GetDefaultConnStr();

            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            GeneralAction action = option.UserFieldActions.CurrentSelectedAction;
            switch (action)
            {
                case GeneralAction.ApplyModel:
                    ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                    ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ShrinkageQualifierId);
                    ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                    // Apply passes the step 2 label but not the step 2 id.
                    ado.AddInputParameter<string>("inDeckLabel", option.GeActionSteps[2].StepResult.ItemLabel);
                    ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                    ado.AddInputParameter<int>("inmodelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdText = "glbEdit.ConnectShrinkageModel";
                    break;
                case GeneralAction.DeleteModel:

                    ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                    ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ShrinkageQualifierId);
                    ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                    // Delete passes both the id and the label of step 2, under the names
                    // DeckTypeId and DeckLabel.
                    ado.AddInputParameter<int>("DeckTypeId", option.GeActionSteps[2].StepResult.ItemId);
                    ado.AddInputParameter<string>("DeckLabel", option.GeActionSteps[2].StepResult.ItemLabel);
                    ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                    ado.AddInputParameter<int>("inmodelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdText = "glbEdit.DisconnectShrinkModels";

                    break;
                case GeneralAction.RemoveModel:

                    ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                    // Step 2's label is sent as typeLabel, where the price and expense removals
                    // pass a fixed word.
                    ado.AddInputParameter<string>("typeLabel", option.GeActionSteps[2].StepResult.ItemLabel);
                    ado.AddInputParameter<int>("CurrentQualifierId", CurrentUserClass.Instance.ShrinkageQualifierId);
                    ado.AddInputParameter<int>("streamId", option.GeActionSteps[1].StepResult.ItemId);
                    // The string == comparison is ordinal and case-sensitive. "Shrinkage Add" maps
                    // to Deck_Shrinkage_Add, while any other label, such as "shrinkage add",
                    // "Shrinkage Percent" or null, maps to Deck_Shrinkage_Percent.
                    if (option.GeActionSteps[2].StepResult.ItemLabel == "Shrinkage Add")
                    {
                        ado.AddInputParameter<int>("DeckTypeId", (int)DeckTypesEnum.Deck_Shrinkage_Add);
                    }
                    else
                    {
                        ado.AddInputParameter<int>("DeckTypeId", (int)DeckTypesEnum.Deck_Shrinkage_Percent);
                    }

                    ado.AddInputParameter<int>("productId", option.GeActionSteps[0].StepResult.ItemId);
                    ado.AddInputParameter<int>("inmodelDeckId", option.GeActionSteps[3].StepResult.ItemId);
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdText = "glbEdit.RemoveShrinkageModels";

                    break;
            }
            // Same open, begin, execute, end and close sequence as SetPriceModels;
            // DestroyPhdSqlDal below is again skipped when the call throws.
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                ado.TransactionError = true;
                throw new Exception(ex.ExceptionInfo(true));
            }
            finally
            {
                ado.EndTransaction();
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
        }

        /// <summary>
        /// Fiscal-model call using FiscalModelsQualifierId. It reads only step 0, plus step 2 for a
        /// replace. Unlike the other Set methods, it runs the procedure without BeginTransaction or
        /// EndTransaction.
        /// </summary>
        public void SetFiscalModels(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PhdSqlConnStrCl conn = phdSqlDalCl.GetDefaultConnStr();

            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            GeneralAction action = option.UserFieldActions.CurrentSelectedAction;
            switch (action)
            {

                // Disconnects the model whose id comes from step 0.
                case GeneralAction.RemoveFiscalModel:
                    ado.AddInputParameter<int>("inCurrentQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId);
                    ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                    ado.AddInputParameter<int>("inModelId", option.GeActionSteps[0].StepResult.ItemId);
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdText = "glbEdit.DisconnectFiscalModels";

                    break;
                case GeneralAction.ApplyFiscalModel:

                    ado.AddInputParameter<int>("inCurrentQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId);
                    ado.AddInputParameter<string>("tName", glbEditor.TempTableName);

                    // Apply is the only fiscal call that also passes the current scenario id.
                    ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
                    ado.AddInputParameter<int>("inModelId", option.GeActionSteps[0].StepResult.ItemId);
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdText = "glbEdit.ConnectFiscalModels";
                    break;
                // Replace passes step 0 as inFromModelId and step 2 as inreplaceModelId, and sends
                // the temp table name as inTableName rather than tName.
                case GeneralAction.ReplaceFiscalModel:

                    ado.AddInputParameter<int>("inCurrentQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId);
                    ado.AddInputParameter<int>("inFromModelId", option.GeActionSteps[0].StepResult.ItemId);
                    ado.AddInputParameter<int>("inreplaceModelId", option.GeActionSteps[2].StepResult.ItemId);
                    ado.AddInputParameter<string>("inTableName", glbEditor.TempTableName);
                    
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdType = System.Data.CommandType.StoredProcedure;
                    ado.CmdText = "glbEdit.ReplaceFiscalModels";
                    break;
                case GeneralAction.ClearFiscalModels:
                    ado.AddInputParameter<int>("inCurrentQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId);
                    ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
                    // Clear reuses the disconnect procedure, passing inModelId 0 rather than an id
                    // from the steps.
                    ado.AddInputParameter<int>("inModelId", 0);
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdText = "glbEdit.DisconnectFiscalModels";
                    break;
            }
            // No transaction is begun here, so the catch below sets no TransactionError.
            try
            {
                ado.openConnection();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ExceptionInfo(true));
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
        }


        /// <summary>
        /// Connects energy-factor models; only ApplyEnergyModel is handled. The deck type is fixed
        /// to Deck_Energy_Factor, the stream id to 2 and the qualifier to PricesQualiferId. The
        /// product id comes from step 0 and the model id from step 1, a different step layout from
        /// the other model methods.
        /// </summary>
        public void setEnergyFactorModels(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PhdSqlConnStrCl conn = phdSqlDalCl.GetDefaultConnStr();

            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.StoredProcedure;

            switch (option.UserFieldActions.CurrentSelectedAction)
            {
                case GeneralAction.ApplyEnergyModel:

                    ado.AddInputParameter<string>("inTableName", glbEditor.TempTableName);
                    ado.AddInputParameter<int>("currentQualifierId", CurrentUserClass.Instance.PricesQualiferId);
                    ado.AddInputParameter<int>("streamId", 2);
                    ado.AddInputParameter<int>("DeckTypeId", (int)DeckTypesEnum.Deck_Energy_Factor);
                    ado.AddInputParameter<int>("inProductId", option.GeActionSteps[0].StepResult.ItemId);
                    ado.AddInputParameter<int>("inModelId", option.GeActionSteps[1].StepResult.ItemId);
                    ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);
                    ado.CmdText = "glbEdit.ConnectEnergyModels";
                    break;

            }

            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();

                // Runs while this method's connection is open and its transaction begun, so
                // updateEcoStatus finds the state Open and begins no transaction of its own. It
                // also clears the parameters set above, so it has to come after AsyncNonQuery.
                updateEcoStatus(glbEditor);
            }
            catch (Exception ex)
            {

                // Also reached when updateEcoStatus throws; that method has already set
                // TransactionError, and the exception is wrapped again here.
                ado.TransactionError = true;
                throw new Exception(ex.ExceptionInfo(true));
            }
            finally
            {

                ado.EndTransaction();
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
        }

        /// <summary>
        /// Runs FiscalModels.updateEcosFromGlbEdit for the temp table on the object held in the ado
        /// field, replacing its parameters and command. When the connection is already open, it
        /// runs inside the caller's transaction and leaves ending it and closing to the caller.
        /// Otherwise it opens the connection, begins its own transaction and later ends it.
        /// </summary>
        public void updateEcoStatus(GlobalEditors glbEditor)
        {

            // True only when this method opened the connection, so it ends and closes only what it
            // started.
            bool localTransaction = false;
            ado.clearParameters();
            ado.AddInputParameter<string>("inTableName", glbEditor.TempTableName);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "FiscalModels.updateEcosFromGlbEdit";

            try
            {
                // Any state other than Open, not only Closed, leads to opening the connection and
                // starting a local transaction.
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    ado.BeginTransaction();
                    localTransaction = true;
                }
                ado.AsyncNonQuery();
            }
            catch (Exception)
            {
                // The exception is passed on to the caller. Failure is also reported through
                // TransactionError on the shared ado, which the owning EndTransaction then sees.
                ado.TransactionError = true;
                // throw; keeps the original exception and stack trace, unlike the wrapping done in
                // the Set methods.
                throw;
            }
            finally
            {
                // False when called from setEnergyFactorModels, so that method's finally ends the
                // transaction and closes the connection.
                if (localTransaction)
                {
                    ado.EndTransaction();
                    if (ado.State != ConnectionState.Closed)
                        ado.closeConnection();
                }

            }
        }
    }
}
