using PRIVARA.Common;
using System;
using System.ComponentModel;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.GlobalEditor
{
    /// <summary>
    /// Runs each global-editor action as one stored-procedure call against the temp table that
    /// holds the selected cases. Every public action clears the shared parameter list first, so
    /// actions must not run concurrently on one instance.
    /// </summary>
    public class GeGenInfoActions
    {
        // Database access object shared by all editor actions of this class.
        private IPhdAdo ado;

        public GeGenInfoActions()
        {
            // The connection comes from the default connection string; construction fails if that
            // lookup or the DAL creation throws, before any action can run.
            PhdSqlConnStrCl phdSqlConnStrCl = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal("fred", phdSqlConnStrCl);
        }

        /// <summary>
        /// Calls GlbEdit.setColumnUpperOrLowerCase.
        /// Option.GeActionSteps[1] is the case-to-produce step (upper/lower); its SqlCode is sent with the
        /// action column and join table placeholders replaced.
        /// </summary>
        public void setCase(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // Map step item to a database column name (or keep the label when no mapping exists).
            string strColumnLabel = SwitchColumnLabel(option.GeActionSteps[1].StepResult.ItemId, option.GeActionSteps[1].StepResult.ItemLabel);

            // Build the case-change call and run it in one transaction.
            ado.clearParameters();
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "GlbEdit.setColumnUpperOrLowerCase";
            // The step's SqlCode is a template: both placeholders are replaced before sending, so
            // an unreplaced placeholder reaches the procedure verbatim if the constants do not
            // match the template text.
            ado.AddInputParameter("sqlCode", option.GeActionSteps[1].SqlCode
                .Replace(GeStringConst.ActualColumn, strColumnLabel)
                .Replace(GeStringConst.JoinTableName, glbEditor.GeCaseListCl.GblEditorTableName));
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            try
            {
                // Open, begin, execute happen in this order inside try so that EndTransaction in
                // finally always pairs with a started transaction even when execution fails.
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                // TransactionError must be set before finally runs EndTransaction, which is where
                // the flag decides between rollback and commit.
                ado.TransactionError = true;
                throw new Exception("Unable to alter the case of the selected columns.", ex);
            }
            finally
            {
                // Runs on success and failure alike; closing the connection after ending the
                // transaction keeps the connection open for the commit or rollback.
                ado.EndTransaction();
                ado.closeConnection();
            }
        }

        /// <summary>
        /// Calls GlbEdit.setColumnProperCase for the chosen column.
        /// Option.GeActionSteps[1] supplies the target column name (mapped via SwitchColumnLabel).
        /// </summary>
        public void mixedCase(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // Map step item to a database column name before parameterizing.
            string strColumnLabel = SwitchColumnLabel(option.GeActionSteps[1].StepResult.ItemId, option.GeActionSteps[1].StepResult.ItemLabel);
            // Parameters are added before CmdType and CmdText here; the order does not matter
            // because nothing runs until AsyncNonQuery.
            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            ado.AddInputParameter("actualColumn", strColumnLabel);
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "GlbEdit.setColumnProperCase";
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                ado.TransactionError = true;
                throw new Exception("Unable to update the requested column to mixed case.", ex);
            }
            finally
            {
                ado.EndTransaction();
                ado.closeConnection();
            }
        }

        /// <summary>
        /// Replaces label text for the selected cases (new value, entire, or match-substring modes).
        /// Uses option.ActualColumn when present; otherwise option.Label.
        /// </summary>
        public void replaceLabel(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // Column selected in the editor option (physical name, when defined).
            string strColumnLabel = "";
            // An empty ActualColumn is treated like a missing one, so the display label becomes
            // the column name passed to the procedure.
            if (option.ActualColumn != null && option.ActualColumn != string.Empty)
            {
                strColumnLabel = option.ActualColumn;
            }
            else
            {
                strColumnLabel = option.Label;
            }

            // Apply a new value, an entire replace, or a substring replace per the editor mode.
            switch (option.UserFieldActions.CurrentSelectedAction)
            {
                // Apply writes step 0 as the new value for every selected case; the old value is
                // sent as an empty string because no match is needed.
                case GeneralAction.Apply:
                    ado.clearParameters();
                    ado.AddInputParameter("tName", glbEditor.TempTableName);
                    ado.AddInputParameter("actualColumn", strColumnLabel);
                    // ItemValue.ToString() throws if step 0 has no value, before any database work
                    // starts.
                    ado.AddInputParameter("inValue", option.GeActionSteps[0].StepResult.ItemValue.ToString());
                    ado.AddInputParameter("inOldvalue", "");
                    ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter("inAppId", TableIdCl.AppId);
                    ProcessStoredProcedure("GlbEdit.replaceLabel", "Unable to update the requested column to mixed Cases.");
                    break;

                // ReplaceEntire uses step 0 as the value to find and step 2 as its replacement;
                // step 1 is not read.
                case GeneralAction.ReplaceEntire:
                    ado.clearParameters();
                    ado.AddInputParameter("tName", glbEditor.TempTableName);
                    ado.AddInputParameter("actualColumn", strColumnLabel);
                    ado.AddInputParameter("inValue", option.GeActionSteps[2].StepResult.ItemValue.ToString());
                    // The parameter is spelled inOldValue here but inOldvalue in Apply; the
                    // procedure sees whichever name is passed.
                    ado.AddInputParameter("inOldValue", option.GeActionSteps[0].StepResult.ItemValue.ToString());
                    ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter("inAppId", TableIdCl.AppId);
                    ProcessStoredProcedure("GlbEdit.replaceLabel", "Unable to update the requested column to mixed Cases.");
                    break;

                // ReplaceMatch sends the substring to find and its replacement under different
                // parameter names to a different procedure.
                case GeneralAction.ReplaceMatch:
                    ado.clearParameters();
                    ado.AddInputParameter("tName", glbEditor.TempTableName);
                    ado.AddInputParameter("actualColumn", strColumnLabel);
                    ado.AddInputParameter("inCurrentValue", option.GeActionSteps[0].StepResult.ItemValue.ToString());
                    ado.AddInputParameter("inReplaceValue", option.GeActionSteps[2].StepResult.ItemValue.ToString());
                    ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
                    ado.AddInputParameter("inAppId", TableIdCl.AppId);
                    ProcessStoredProcedure("GlbEdit.replacematch", "Unable to update the requested column to mixed Cases.");
                    break;
                // Any other action sends nothing and leaves the parameter list unchanged.
                default:
                    break;
            }
        }

        /*********************************************
        * Updates the prmsId based on the classification, category and sub-category id
        *********************************************/
        /// <summary>
        /// Sets the PRMS type (prmsId) from the Classification > Category > Sub-Category chain via glbedit.SetprmsId.
        /// Option.GeActionSteps[0..2] carry the three tree levels; qualifier is taken from the current user.
        /// </summary>
        public void replaceClassifications(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            // Scenario and qualifier come from the current user, not the option, so the same
            // selection can give different PRMS types per user.
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            // Steps 0, 1 and 2 must be the classification, category and sub-category in that
            // order; the ids are passed unchecked.
            ado.AddInputParameter("inClassId", option.GeActionSteps[0].StepResult.ItemId);
            ado.AddInputParameter("inCatId", option.GeActionSteps[1].StepResult.ItemId);
            ado.AddInputParameter("inSubCatId", option.GeActionSteps[2].StepResult.ItemId);
            ado.AddInputParameter("inQualifierId", CurrentUserClass.Instance.PRMSQualifierId);
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbedit.SetprmsId";
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                ado.TransactionError = true;
                throw new Exception("Unable to update the cases to the requested PRMS types.", ex);
            }
            finally
            {
                ado.EndTransaction();
                ado.closeConnection();
            }
        }

        /// <summary>
        /// Replaces a numeric column with the value entered in the first step.
        /// The column is mapped from option.OptionFieldId via SwitchColumnLabel.
        /// </summary>
        public void replaceNumeric(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // Mapping uses OptionFieldId, not a step item id; unmapped ids fall back to the option
            // label as the column name.
            string strColumnLabel = SwitchColumnLabel(option.OptionFieldId, option.Label);
            double value = Convert.ToDouble(option.GeActionSteps[0].StepResult.ItemValue);

            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            ado.AddInputParameter("actualColumn", strColumnLabel);
            ado.AddInputParameter("inValue", value);
            ado.AddInputParameter("inuserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ProcessStoredProcedure("GlbEdit.replaceNumeric", "Unable to update the requested column to mixed Cases.");
        }

        #region
        /// <summary>
        /// Sets the Major Phase of the requested cases from the selected product.
        /// </summary>
        public void setMajorPhase(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            int itemId = option.GeActionSteps[0].StepResult.ItemId;

            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            // The integer product id is sent as a double parameter through the generic overload.
            ado.AddInputParameter<double>("inProductId", itemId);
            ado.AddInputParameter("inuserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ProcessStoredProcedure("GlbEdit.setMajorPhase", "Unable to update the requested cases Major Phase.");
        }

        /// <summary>
        /// Updates the well type for the requested cases using the selected well type id from the picklist.
        /// </summary>
        public void ReplaceWellType(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            // This parameter name keeps the @ prefix while tName and inuserId do not; both forms
            // are passed through as given.
            ado.AddInputParameter("@inWellType", Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemId));
            ado.AddInputParameter("inuserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ProcessStoredProcedure("GlbEdit.replaceWelltype", "Unable to update the requested Well Type for the selected Cases.");
        }

        /// <summary>
        /// Updates the field, reservoir, and zone for the requested cases. The picklists deliver the field and reservoir
        /// labels plus the zone id.
        /// </summary>
        public void replaceFieldReservoir(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            // Field and reservoir are sent as labels, while the zone is sent as an id from step 2.
            ado.AddInputParameter("@inField", option.GeActionSteps[0].StepResult.ItemLabel);
            ado.AddInputParameter("@inReservoir", option.GeActionSteps[1].StepResult.ItemLabel);
            ado.AddInputParameter("@inZoneId", Convert.ToInt32(option.GeActionSteps[2].StepResult.ItemId));
            ado.AddInputParameter("inuserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ProcessStoredProcedure("GlbEdit.replaceFieldReservoir", "Unable to update to the requested Field, Reservoir or Zone for the selected Cases.");
        }

        /// <summary>
        /// Update convention for the requested cases
        /// </summary>
        public void ReplaceConvention(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            ado.AddInputParameter("inConventionId", Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemId));
            ado.AddInputParameter("inuserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ProcessStoredProcedure("glbEdit.ReplaceConvention", "Unable to update the requested Convention for the selected Cases.");
        }

        /// <summary>
        /// Update currency for the select cases
        /// </summary>
        public void ReplaceCurrency(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            ado.AddInputParameter("inCurrencyId", Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemId));
            ado.AddInputParameter("inuserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ProcessStoredProcedure("GlbEdit.replaceCurrency", "Unable to update the requested Currency for the selected Cases.");
        }

        /// <summary>
        /// Onshore / offshore editor: Enable marks the cases offshore, with deep water taken from the second step;
        /// Disable marks them onshore and not deep water.
        /// </summary>
        public void UpdateOffShore(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // The mapped column name is discarded; the call has no effect on the parameters sent.
            SwitchColumnLabel(option.OptionFieldId, option.Label);
            ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
            switch (option.UserFieldActions.CurrentSelectedAction)
            {
                case GeneralAction.Enable:
                    // inShoreType is false for offshore; Enable therefore means offshore.
                    ado.AddInputParameter("inShoreType", false);
                    // Deep water is true only when the second step's item id is exactly 1; any
                    // other id gives false.
                    if (option.GeActionSteps[1].StepResult.ItemId == 1)
                    {
                        ado.AddInputParameter("inDeepWater", true);
                    }
                    else
                    {
                        ado.AddInputParameter("inDeepWater", false);
                    }

                    break;

                // An action other than Enable or Disable adds neither inShoreType nor inDeepWater,
                // and the procedure still runs with only the remaining parameters.
                case GeneralAction.Disable:
                    ado.AddInputParameter("inShoreType", true);
                    ado.AddInputParameter("inDeepWater", false);
                    break;
            }
            ado.AddInputParameter("inuserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ProcessStoredProcedure("GlbEdit.setOnOffShore", "Unable to update the requested Currency for the selected Cases.");
        }

        /// <summary>
        /// Clears the memos for the requested cases. The editor can clear every memo or
        /// only those before a selected date.
        /// </summary>
        public void ClearMemos(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // Only ClearByDateMemos clears by date; every other action clears all memos.
            bool clearByDate = option.UserFieldActions.CurrentSelectedAction == GeneralAction.ClearByDateMemos;
            // When not clearing by date, the current time is still sent because the procedure
            // takes a date parameter either way; the procedure is told to ignore it through
            // clearByDate.
            DateTime cutoff = clearByDate ? Convert.ToDateTime(option.GeActionSteps[0].StepResult.ItemValue) : DateTime.Now;
            ado.clearParameters();
            // Unlike the other actions, no user or application id is passed, and the table
            // parameter is named geTableName.
            ado.AddInputParameter("@geTableName", glbEditor.TempTableName);
            ado.AddInputParameter("@clearByDate", clearByDate);
            ado.AddInputParameter("@selectedDate", cutoff);
            ProcessStoredProcedure("GlbEdit.ClearMemos", "Unable to clear the memos for the selected cases.");
        }
        #endregion

        /// <summary>
        /// Calls a stored procedure in a transaction and rolls back on failure.
        /// sqlCode is the fully qualified procedure name (schema.object).
        /// </summary>
        private void ProcessStoredProcedure(string sqlCode, string errMsg)
        {
            // Callers must add all parameters before calling; this helper only sets the command
            // and runs it.
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = sqlCode;
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                // Flag the transaction as failed before rethrowing.
                ado.TransactionError = true;
                // The original exception is kept as the inner exception; callers see only errMsg
                // at the top level.
                throw new Exception(errMsg, ex);
            }
            finally
            {
                ado.EndTransaction();
                ado.closeConnection();
            }
        }

        /// <summary>
        /// Runs command text in a transaction and rolls back on failure.
        /// </summary>
        private void ProcessTransaction(string sqlCode, string errMsg)
        {
            // This is the transact SQL command text code
            ado.CmdType = System.Data.CommandType.Text;
            // The text runs as-is with the current parameter list, so any parameters left from a
            // previous call are still attached.
            ado.CmdText = sqlCode;
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                // Flag the transaction as failed before rethrowing.
                ado.TransactionError = true;
                throw new Exception(errMsg, ex);
            }
            finally
            {
                ado.EndTransaction();
                ado.closeConnection();
            }
        }

        /// <summary>
        /// Translates wizard item ids to the physical column name used by the stored procedures. Ids without a
        /// mapping keep the given label.
        /// </summary>
        private string SwitchColumnLabel(int itemId, string lbl)
        {
            // Only the ids listed below are mapped; for example, id 28 yields "OnShore", while id
            // 5 returns lbl unchanged, including null.
            string strColumnName;
            switch (itemId)
            {
                case 3:
                    strColumnName = "GasGather";
                    break;

                case 7:
                    strColumnName = GeStringConst.CaseNameLabel;
                    break;

                case 13:
                    strColumnName = "OilGather";
                    break;

                case 19:
                    strColumnName = "OperatorName";
                    break;

                case 28:
                    strColumnName = "OnShore";
                    break;

                case 32:
                    strColumnName = GeStringConst.TotalDepthLabel;
                    break;

                case 33:
                    strColumnName = "WellType";
                    break;

                case 131:
                    strColumnName = "CorpConventionId";
                    break;

                case 132:
                    strColumnName = "CorpCurrencyId";
                    break;

                // The label is used as the column name as it stands, so it must match a real
                // column for the procedure to succeed.
                default:
                    strColumnName = lbl;
                    break;
            }
            return strColumnName;
        }
    }
}
