using System;
using System.Data;
using System.ComponentModel;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using gridEditUpdate;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.GlobalEditor
{
    /// <summary>
    /// Use the gridedit engine to edit the model shared by all the cases in the editor case list.
    /// 
    /// The deck-wide edit will fail if any of the models are corporate models or 
    /// if the current user does not have edit permissions for any of the models.
    /// </summary>
    public class GlobalEditorDeckClass
	{
		private IPhdAdo		ado;
		private const string DalLabel = "GEDeckCall";

		/// <summary>
		/// Edits the model shared by the cases in the global edit table directly in the db.
		/// When the disconnect action is selected, the model is disconnected for the
		/// selected product, stream class and stream.
		/// </summary>
		public void EditModel(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
		{
			int productId;
			int streamClassId;
			int streamId;

			try
			{
				//============= Extract the selected product type ===========
				productId = option.GeActionSteps[0].StepResult.ItemId;
				// ItemId == -1 is: No concept of this item in the data model
				if (productId != -1 && productId <= 0) return; 

				//============= Extract the selected stream class type ===========
				streamClassId = option.GeActionSteps[1].StepResult.ItemId;
				// ItemId == -1 is: No concept of this item in the data model
				if (streamClassId != -1 && streamClassId <= 0) return;

				//============= Extract the selected stream type ===========
				streamId = option.GeActionSteps[2].StepResult.ItemId;
				// ItemId == -1 is: No concept of this item in the data model
				if (streamId != -1 && streamId <= 0) return;

            }
            catch (Exception)
            {
                // A missing action step, for example fewer than three, also ends the edit without
                // doing anything.
                return;
            }

			// These values are okay so continue

			PhdSqlConnStrCl connStr = phdSqlDalCl.GetDefaultConnStr();

			ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);

			//============= Create the parameters for the SP ===========
			ado.clearParameters();

			// Required -----------------
			ado.AddInputParameter<string>("inGlbEditTableName",	glbEditor.TempTableName);

			ado.AddInputParameter<int>("inProductId",			productId);
			// The parameter name ends in a space, and it is passed to the procedure exactly as
			// written.
			ado.AddInputParameter<int>("inStreamCategoryId ",	streamClassId);
			ado.AddInputParameter<int>("inStreamId",			streamId);

			// Must use the transaction interface to tell the SP not to use the 
			// local connection but to use the connection created here. 
			// Otherwise it will deadlock the caller.
			ado.openConnection();
			ado.BeginTransaction();

			try
			{
				// Only the Disconnect action runs the procedure; for any other action the
				// transaction is opened and then ended with no work done.
				if (option.UserFieldActions.CurrentSelectedAction == GeneralAction.Disconnect)
				{
					// The last parameter added is passed as the output index.
					ado.ExecuteNonQueryOut("GlbEdit.DisconnectModel", CommandType.StoredProcedure, ado.Command.Parameters.Count - 1);
				}
			}
            catch (PhdDbException ex)
            {
                // This flag is set before EndTransaction runs in finally, so the transaction can
                // end with an error state.
                ado.TransactionError = true;
                throw new PhdDbException(ex.ExceptionInfo(true));
            }
            finally
			{
				ado.EndTransaction();
				ado.closeConnection();
				phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
			}
		}
	}
}
