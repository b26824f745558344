/*
 * Clears monthly or daily production for the cases named in the Global Editor's temp table by
 * calling one stored procedure. Both public methods build the same parameters on the shared ado
 * field: table name, clear type, product id, a date, user id and app id. They then set the
 * procedure name and hand off to executeAdo, which opens the connection, runs the call inside a
 * transaction and closes it again. The ado field has to be created before executeAdo runs, and
 * DestroyPhdSqlDal is then called with the same label.
 */
using System;
using System.ComponentModel;
using System.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.GlobalEditor
{
    public class geProduction
    {
        /// <summary>
        /// Each public method assigns this from CreatePhdSqlDal, and executeAdo reads it, so calls
        /// on one instance share the same object.
        /// </summary>
        private IPhdAdo ado;
        /// <summary>
        /// The same label goes to CreatePhdSqlDal and DestroyPhdSqlDal, which pairs each creation
        /// with its teardown.
        /// </summary>
        private const string DalLabel = "GEProductionCall";

        public void ClearMonthly(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);
            ado.clearParameters();
            ado.AddInputParameter<string>("tName", glbEditor.TempTableName);

            //variant to allow for multi clear types(simplified as this moves forward).
            var actType = option.UserFieldActions.CurrentSelectedAction;
            // The selected action is sent as its enum's integer value, and the same value decides
            // below which date is sent.
            ado.AddInputParameter<int>("inClearType", (int) actType);


            ado.AddInputParameter<int>("inProductId", option.GeActionSteps[0].StepResult.ItemId);
            // ClearAll sends the current time and never reads step 1. Any other action must supply
            // a parsable date in step 1, or the method throws before anything reaches the
            // database.
            if (actType == GeneralAction.ClearAll)
            {
                ado.AddInputParameter<DateTime>("inDate", DateTime.Now);
            }
            else
            {
                // The cast throws if ItemValue holds a non-string value. A null string makes
                // TryParse return false, which leads to the "Invalid date" exception.
                if (DateTime.TryParse((string) option.GeActionSteps[1].StepResult.ItemValue, out var dtDate))
                {
                    ado.AddInputParameter<DateTime>("inDate", dtDate);
                }
                else
                {
                    throw new Exception("Invalid date for the Global Editor was entered.");
                }
            }

            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.ClearMonthlyProduction";
            // Runs only after CmdType and CmdText are set, because executeAdo just opens, begins
            // the transaction and executes whatever command is already configured.
            executeAdo();
            phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
        }

        /// <summary>
        /// Follows the same steps as ClearMonthly, including the ClearAll and date rules; only the
        /// stored procedure named in CmdText differs.
        /// </summary>
        public void ClearDaily(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);
            ado.clearParameters();
            ado.AddInputParameter<string>("tName", glbEditor.TempTableName);

            var actType = option.UserFieldActions.CurrentSelectedAction;
            ado.AddInputParameter<int>("inClearType", (int) actType);

            ado.AddInputParameter<int>("inProductId", option.GeActionSteps[0].StepResult.ItemId);
            if (actType == GeneralAction.ClearAll)
            {
                ado.AddInputParameter<DateTime>("inDate", DateTime.Now);
            }
            else
            {
                if (DateTime.TryParse((string) option.GeActionSteps[1].StepResult.ItemValue, out var dtDate))
                {
                    ado.AddInputParameter<DateTime>("inDate", dtDate);
                }
                else
                {
                    throw new Exception("Invalid date for the Global Editor was entered.");
                }
            }

            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.ClearDailyProduction";
            executeAdo();
            phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
        }

        /// <summary>
        /// Runs the command configured on ado inside a transaction. On failure it sets
        /// TransactionError before the finally block calls EndTransaction, then throws a new
        /// exception whose message is ExceptionInfo(true), with no inner exception. The connection
        /// is closed unless it is already closed.
        /// </summary>
        private void executeAdo()
        {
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
                {
                    ado.closeConnection();
                }
            }
        }
    }
}
