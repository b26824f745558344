/*
 * Runs three global-editor actions on investments as stored procedure calls. Each method builds
 * its call the same way: it sets up spExecute's data access on the editor's temp table, adds
 * inputs specific to the action and the current user's investment qualifier, adds the default
 * parameters for the current user, and then executes. Inputs come from CurrentUserClass.Instance
 * and from the result of the option's first action step. Parameters are added after
 * createDataAccess and before executeSpCall.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.GlobalEditor
{
    public class GeInvestment
    {
        /// <summary>
        /// Label handed to spExecute.createDataAccess when each call's data access is set up.
        /// </summary>
        private const string DalLabel = "GeInvestment";

        /// <summary>
        /// Copies investments from the case chosen in step 1 into the current scenario. The first
        /// step's ItemValue goes through Convert.ToInt32 as the origin case id. A value that can't
        /// convert throws there, before anything is executed.
        /// </summary>
        public void CopyInvenstment(StandardEditorOption option, GlobalEditors glbEditor, System.ComponentModel.BackgroundWorker bg)
        {
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);

            spExecute.ado.AddInputParameter("@inScenId", CurrentUserClass.Instance.ScenarioId);
            spExecute.ado.AddInputParameter("@currentQualifierId", CurrentUserClass.Instance.InvestmentQualifierId);
           
            //from step 1
            Int32 OrigId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemValue);
            spExecute.ado.AddInputParameter("origCaseId", OrigId);

            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("glbEdit.CopyCaseInvenstment", CommandType.StoredProcedure, true);
        }
        /// <summary>
        /// Passes only the qualifier beyond the defaults, with no scenario id, to
        /// glbEdit.ClearCaseInvenstment.
        /// </summary>
        public void ClearInvestments(StandardEditorOption option, GlobalEditors glbEditor, System.ComponentModel.BackgroundWorker bg)
        {
            spExecute.createDataAccess("GeInvestment", glbEditor.TempTableName);

            spExecute.ado.AddInputParameter("@currentQualifierId", CurrentUserClass.Instance.InvestmentQualifierId);

            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("glbEdit.ClearCaseInvenstment", CommandType.StoredProcedure, true);
        }

        public void SetInflationModel(StandardEditorOption option, GlobalEditors glbEditor, System.ComponentModel.BackgroundWorker bg)
        {
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);

            // Unlike CopyInvenstment, this uses the first step's ItemId rather than its ItemValue
            // as the model id.
            spExecute.ado.AddInputParameter("@inEscModelId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("@currentQualifierId", CurrentUserClass.Instance.InvestmentQualifierId);

            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("glbEdit.SetInflationModel", CommandType.StoredProcedure, true);
        }
    }    
}
