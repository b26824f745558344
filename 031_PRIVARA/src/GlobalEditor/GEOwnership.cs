/*
 * Sets case ownership for the rows in the editor's temp table through the spExecute helper. The
 * helper creates the data access, adds the default user parameters and runs
 * glbEdit.SetCaseOwnership.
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
    public class GeOwnership
    {
        private const string DalLabel = "GEOwnership";

        public void CopyOwnership(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter<int>("CurrentQualId", CurrentUserClass.Instance.OwnershipQualifierId);
            // Convert.ToInt32 turns a null ItemValue into 0 and throws FormatException on
            // non-numeric text.
            int id = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemValue);
            spExecute.ado.AddInputParameter<int>("caseId", id);
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("glbEdit.SetCaseOwnership", CommandType.StoredProcedure, true);
        }
    }
}
