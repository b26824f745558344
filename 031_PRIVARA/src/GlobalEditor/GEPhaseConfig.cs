/*
 * Applies the phase chosen in step 0 to the rows in the editor's temp table, together with the
 * current scenario and projection qualifier. It runs one stored procedure inside a transaction on
 * its own data access object, labelled "GEPhaseConfig". Because DestroyPhdSqlDal sits in the
 * finally block, that object is destroyed on both success and failure.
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
    public class gePhaseConfig
    {
        private IPhdAdo ado = null;
        private const string DalLabel = "GEPhaseConfig";
        public void SetPhaseConfiguration(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PhdSqlConnStrCl conn = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
            ado.clearParameters();
            
            ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inCurrentQualifier", CurrentUserClass.Instance.ProjectionQualifierId);
            ado.AddInputParameter<int>("inNewPhaseId", option.GeActionSteps[0].StepResult.ItemId);
            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<System.Guid>("inAppId", TableIdCl.AppId);

            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.SetPhaseConfiguration";

            try
            {
                // The connection is opened only when not already open, but a transaction is begun
                // either way.
                if (ado.State != ConnectionState.Open)
                    ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                ado.TransactionError = true;
                // Unlike the model methods, the original exception is kept as the inner exception
                // under a fixed message.
                throw new Exception("Update of Phase Configurations failed.", ex);

            }
            finally
            {
                ado.EndTransaction();
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();

                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
            }

        }
    }
}
