/*
 * Applies Global Editor projection edits to the cases the user selected. Clear, DMin, lock, unlock
 * and precedence each pass parameters straight to one stored procedure. Copy, force end, truncate
 * start, force start, shift start and align start gather case ids into caseIdList, mostly through
 * the PrepCopyProjections procedure. A CaseEco.Instance method then writes output to a freshly
 * named table, and only when that call returns true does a second procedure apply the table using
 * the editor's temp table. Copy from normalized curve gathers cases and then calls one procedure.
 * Each public method creates the shared ado under DalLabel and calls DestroyPhdSqlDal in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.GlobalEditor
{
    public class GeProjections
    {
        /// <summary>
        /// Created by each public method and used by every private helper, so helpers must only run
        /// after their public caller has assigned it.
        /// </summary>
        private IPhdAdo ado;
        /// <summary>
        /// Filled by setupCases or setupCasesForceStartDate and handed to the CaseEco calls. It is
        /// created on first use and cleared, not replaced, on later runs, so each action starts
        /// from an empty list.
        /// </summary>
        private List<int> caseIdList;

        //Table Names
        private string projectionTableName;
        /// <summary>
        /// This field and the next four each hold the last generated output table name for one
        /// action. The matching create method sets the name just before the CaseEco call, and
        /// ProcessForecastResults reads it afterwards, so that order must be kept.
        /// </summary>
        private string forceEndDtTableName;
        private string truncStartDtTableName;
        private string forceStartDtTableName;
        private string shiftStartDtTableName;
        private string alignStartDtTableName;
        /// <summary>
        /// Passed to both CreatePhdSqlDal and DestroyPhdSqlDal so every method tears down the
        /// object it created.
        /// </summary>
        private const string DalLabel = "GeProjections";

        //copy projections
        public void CopyProjections(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);
            try
            {
                // Must run first, because it fills caseIdList, which CopyProjectionSegments reads.
                setupCases(glbEditor.TempTableName);

 
                // Step 0's ItemValue becomes processCopy's caseId argument, step 1's ItemId its
                // productId, and step 2's ItemId its optionId. Convert.ToInt32 throws on
                // non-numeric text, and the catch wraps that as "Copy Projections Failed.".
                var sourceProductId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemValue);
                var projectionToCopyId = Convert.ToInt32(option.GeActionSteps[1].StepResult.ItemId);
                var replaceDeclinePhases = Convert.ToInt32(option.GeActionSteps[2].StepResult.ItemId);
                processCopy(glbEditor.TempTableName, sourceProductId, projectionToCopyId, replaceDeclinePhases);
            }
            catch (Exception e)
            {
                throw new Exception("Copy Projections Failed.", e);
            }
            finally
            {
                // Runs whether the copy succeeded or not. Nulling ado keeps later code on this
                // instance from reaching the object created here.
                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            }
        }

        //Clear projections
        public void ClearProjections(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);

            ado.clearParameters();
            ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
            // The scenario and qualifier ids come from the current user session, so the clear
            // applies only to the projections of that scenario and qualifier.
            ado.AddInputParameter<int>("@inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("@currentQualifierId", CurrentUserClass.Instance.ProjectionQualifierId);

            // Reads the product from step 0's ItemValue, while the date-based actions use ItemId.
            // A null ItemValue converts to 0 under Convert.ToInt32.
            var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemValue);
            ado.AddInputParameter<int>("@inProductId", productId);

            ado.AddInputParameter<int>("@inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<Guid>("@inAppId", TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.ClearCaseProjections";
            try
            {
                // Opens only when not already open. The finally block closes the connection and
                // calls DestroyPhdSqlDal even when the call throws.
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                }

                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Clear Projections failed.", ex);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }

                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
            }
        }

        //set dmin
        public void SetDMin(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);

            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
            ado.AddInputParameter<int>("@currentQualifierId", CurrentUserClass.Instance.ProjectionQualifierId);

            // Step 1 is not read here. Product comes from step 0 and the DMin value from step 2.
            var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemValue);
            ado.AddInputParameter<int>("@inProductId", productId);

            double resultDecimal;
            // Step 2 holds a percentage: "7.5" becomes 7.5 / 100 = 0.075, and "12.345678912"
            // becomes 0.12345678912, rounded to 0.12345679 at 8 places. A null or unparsable value
            // falls back to 0.05. A non-string ItemValue makes the cast throw before TryParse
            // runs.
            if (double.TryParse((string) option.GeActionSteps[2].StepResult.ItemValue, out resultDecimal))
            {
                //set value to percentage for sp to handle.
                resultDecimal = Math.Round(resultDecimal / 100, 8);
            }
            else
            {
                resultDecimal = 0.05;
            }
            ado.AddInputParameter<double>("@inDmin", resultDecimal);
            ado.AddInputParameter<int>("@inUserId", CurrentUserClass.Instance.CurrentUserId);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.setDmin";
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                }

                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Set DMin failed.", ex);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }

                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
            }
        }

        //lock endpoint
        public void LockEndPoint(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);

            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
            ado.AddInputParameter<int>("currentQualifierId", CurrentUserClass.Instance.ProjectionQualifierId);

            var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemValue);
            ado.AddInputParameter<int>("@inProductId", productId);
            ado.AddInputParameter<int>("@inUserId", CurrentUserClass.Instance.CurrentUserId);

            // Lock sends true and every other selected action sends false, so this method also
            // unlocks when a different action is chosen.
            if (option.UserFieldActions.CurrentSelectedAction == GeneralAction.Lock)
            {
                ado.AddInputParameter<bool>("@inLockValue", true);
            }
            else
            {
                ado.AddInputParameter<bool>("@inLockValue", false);
            }

            ado.AddInputParameter<Guid>("@inAppId", TableIdCl.AppId);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.LockMajorEUR";
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                }

                ado.AsyncNonQuery();
            }
            catch (Exception ex)
            {
                // Unlike most methods here, rethrows with ExceptionInfo(true) as the message
                // instead of keeping the original as the inner exception.
                throw new Exception(ex.ExceptionInfo(true));
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }

                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
            }
        }

        //Unlock endpoint 
        public void UnLockEndPoint(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);

            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
            ado.AddInputParameter<int>("@currentQualifierId", CurrentUserClass.Instance.ProjectionQualifierId);

            var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemValue);
            ado.AddInputParameter<int>("@inProductId", productId);
            ado.AddInputParameter<int>("@inUserId", CurrentUserClass.Instance.CurrentUserId);
            // Always false, so this calls the same LockMajorEUR procedure as LockEndPoint with the
            // unlock value, whatever action is selected.
            ado.AddInputParameter<bool>("@inLockValue", false);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.LockMajorEUR";
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                }

                ado.AsyncNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception("Lock Major EUR failed.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }

                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
            }
        }

        //force end date
        public void ForceEndDate(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);
            try
            {
                // Fills caseIdList through PrepCopyProjections before the CaseEco step reads it.
                setupCases(glbEditor.TempTableName);
                var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemId);
                // Convert.ToDateTime parses step 1's value. A null gives DateTime.MinValue instead
                // of throwing, and invalid text throws and is wrapped by the catch.
                var newDate = Convert.ToDateTime(option.GeActionSteps[1].StepResult.ItemValue); 
                processForceEndDate(glbEditor.TempTableName, newDate, productId);
            }
            catch (Exception e)
            {
                throw new Exception("Force End Date Failed.", e);
            }
            finally
            {
                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            }
        }

        //truncate start date
        public void TruncateStartDate(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);
            try
            {
                setupCases(glbEditor.TempTableName);

                // Gathers and converts inputs the same way as ForceEndDate; only the CaseEco call
                // and the output table prefix differ.
                var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemId);
                var newDate = Convert.ToDateTime(option.GeActionSteps[1].StepResult.ItemValue); 
                processTruncateStartDate(glbEditor.TempTableName, newDate, productId);
            }
            catch (Exception e)
            {
                throw new Exception("Truncate Start Date Failed.", e);
            }
            finally
            {
                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            }
        }

        //shift start date
        public void ShiftStartDate(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);
            try
            {
                setupCases(glbEditor.TempTableName);
                var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemId);
                // Offset comes from step 1's value and offsetType from step 2's id. Both are
                // passed unchanged to CaseEco.ShiftStartDate.
                var offset = Convert.ToInt32(option.GeActionSteps[1].StepResult.ItemValue);
                var offsetType = Convert.ToInt32(option.GeActionSteps[2].StepResult.ItemId);
                processShiftStartDate(glbEditor.TempTableName, productId, offset, offsetType);
            }
            catch (Exception e)
            {
                throw new Exception("Shift Start Date Failed.", e);
            }
            finally
            {
                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            } 
        }

        //force  start date
        public void ForceStartDate(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);

            try
            {
                // Takes case ids from the editor's in-memory case table instead of the
                // PrepCopyProjections procedure, so no database call happens before the CaseEco
                // step.
                setupCasesForceStartDate(glbEditor.EditorCaseList);
                var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemId);
                // readLinkDate turns a null step result into a default hard link. Step 2 is not
                // read, and the offset and its type come from steps 3 and 4.
                var newDate = readLinkDate(option.GeActionSteps[1].StepResult); 
                var offset =  Convert.ToInt32(option.GeActionSteps[3].StepResult.ItemValue);
                var offsetType = Convert.ToInt32(option.GeActionSteps[4].StepResult.ItemId);
                processForceStartDate(glbEditor.TempTableName, newDate, productId, offset, offsetType);
            }
            catch (Exception e)
            {
                throw new Exception("Force Start Date Failed.", e);
            }
            finally
            {
                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            } 
        }

        //copy normalized peak curve
        public void CopyFromNormCurve(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);

            try
            {
                // Fills caseIdList like the other multi-step edits before the denormalize
                // procedure runs.
                setupCases(glbEditor.TempTableName);
                var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemValue);
                var sourceCompGroupId = Convert.ToInt32(option.GeActionSteps[1].StepResult.ItemId);
                // Through processDenormalize's parameter order, step 0's value is sent as
                // @inSourceCaseId and step 1's id as @inProductId.
                processDenormalize(glbEditor.TempTableName, productId, sourceCompGroupId);

            }
            catch (Exception e)
            {
                throw new Exception("Denormalize Failed.", e);
            }
            finally
            {
                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            } 
        }

        /// <summary>
        /// A null step result yields a cleared CorpLinkDateStruc with LinkType Link_Hard and the
        /// fixed LinkDate set below. Otherwise ItemValue is cast to CorpLinkDateStruc, and that
        /// cast throws if it holds a different type.
        /// </summary>
        private  CorpLinkDateStruc readLinkDate(GeStepItem item)
        {
            CorpLinkDateStruc clDate;
            if (item == null)
            {
                clDate = new CorpLinkDateStruc();
                clDate.Clear();
                clDate.LinkDate = new DateTime(1799,12,31);
                clDate.LinkType = Link_DatesEnum.Link_Hard;
                return clDate;
            }
            else
            {
                clDate = (CorpLinkDateStruc)item.ItemValue;
                return clDate; 
            }
        }

        public void AlignStartDtToMajorPhase(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);
            try
            {
                setupCases(glbEditor.TempTableName);
                // Align needs only the product id from step 0; the target dates are left to
                // CaseEco.AlignStartToMajorPhase.
                var productId = Convert.ToInt32(option.GeActionSteps[0].StepResult.ItemId);
                processAlignStartDate(glbEditor.TempTableName, productId);
            }
            catch (Exception e)
            {
                throw new Exception("Align Start Date Failed.", e);
            }
            finally
            {
                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            }
        }
        /// <summary>
        /// Runs PrepCopyProjections with the editor's temp table inside a transaction and reads
        /// each returned row's first column as a case id. The list is reset before the query, so
        /// after a failure it is empty or only partly filled. On error it sets TransactionError
        /// before EndTransaction runs in finally, then throws with ExceptionInfo(true). It always
        /// leaves the connection closed, so later steps reopen it.
        /// </summary>
        private void setupCases(String tableName)
        {
            ado.clearParameters();
            ado.AddInputParameter<string>("tName", tableName);
            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.PrepCopyProjections";

            if (caseIdList == null)
            {
                caseIdList = new List<int>();
            }
            else
            {
                caseIdList.Clear();
            }

            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.ExecuteReader();
                fillCaseList();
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

        //For the Force Start Date
        private void setupCasesForceStartDate(DataTable casesDt)
        {
            if (caseIdList == null)
            {
                caseIdList = new List<int>();
            }
            else
            {
                caseIdList.Clear();
            }

            IEnumerable < DataRow> dataRows = casesDt.Rows.OfType<DataRow>();
   
            foreach (var row in dataRows)
            {
                // Field<int>(2) reads the third column, and a DBNull there throws
                // InvalidCastException. An empty table leaves caseIdList empty, and that empty
                // list still goes to the CaseEco call.
                int caseId = row.Field<int>(2); 
                caseIdList.Add(caseId);
            }
        }

        /// <summary>
        /// Must be called right after ExecuteReader. It reads every row's first column with
        /// GetInt32, then closes the reader before setupCases' finally block ends the transaction
        /// and closes the connection.
        /// </summary>
        private void fillCaseList()
        {
            while (ado.Read())
            {
                caseIdList.Add(ado.GetInt32(0));
            }

            ado.CloseReader();
        }

        //copy projections
        private void processCopy(string tableName, int caseId, int productId, int optionId)
        {

            // Results are applied only when CopyProjectionSegments returns true. A false return
            // ends the copy without an exception.
            if (processCopyEconomics(caseId, productId, optionId))
            {
                ProcessCopyResults(caseId, tableName);
            }
        }

        /// <summary>
        /// The table name is regenerated before the CaseEco call so each run writes to its own
        /// table, and ProcessCopyResults later reads the same name from projectionTableName.
        /// </summary>
        private bool processCopyEconomics(int caseId, int productId, int optionId)
        {
            var caseEco = CaseEco.Instance;
            createProjectionTableName();
            return caseEco.CopyProjectionSegments(caseIdList, productId, caseId, optionId, projectionTableName);
        }

        private void createProjectionTableName()
        {
            var uniqueId = Guid.NewGuid();
            // Guid.ToString() gives 36 characters with four hyphens. Removing them leaves 32 hex
            // digits, so the name is 14 + 32 = 46 characters.
            projectionTableName = "copyProjection" + uniqueId.ToString().Replace("-", "");
        }

        private void ProcessCopyResults(int srcCaseId, string tName)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("@inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("@inSourceCaseId", srcCaseId);
            ado.AddInputParameter<int>("@inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<Guid>("@inAppId", TableIdCl.AppId);
            ado.AddInputParameter<string>("@geTableName", tName);
            ado.AddInputParameter<string>("@projCopyTableName", "GlbEdit." + projectionTableName);
            ado.AddInputParameter<int>("@currentQualifierId", CurrentUserClass.Instance.ProjectionQualifierId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.ProcessProjectionCopyResult";
            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to process the auto fit for the cases input.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }


        //Force End Date
        private void processForceEndDate(String tableName, DateTime newDate, int productId)
        {
            // Skips result processing when the CaseEco call returns false, without raising an
            // error.
            if (processForceEndDtEco(productId, newDate))
            {
                ProcessForecastResults(tableName, forceEndDtTableName);
            }
        }

        private bool processForceEndDtEco(int productId, DateTime newDate)
        {
            var caseEco = CaseEco.Instance;
            createForceEndDtTableName();
            // Writes into a new table named "projForceEndDt" plus 32 hex digits, which
            // ProcessForecastResults then reads.
            return caseEco.ForceEndDate(caseIdList, productId, newDate, forceEndDtTableName);
        }

        private void createForceEndDtTableName()
        {
            var uniqueId = Guid.NewGuid();
            forceEndDtTableName = "projForceEndDt" + uniqueId.ToString().Replace("-", "");
        }

        /// <summary>
        /// Shared by force end, truncate start, force start, shift start and align start. Each
        /// caller passes its own output table name, which gets the "GlbEdit." prefix here, along
        /// with the editor's temp table. The connection opened here is closed in finally.
        /// </summary>
        private void ProcessForecastResults(String tName, String ecoTableName)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("@inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("@inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<Guid>("@inAppId", TableIdCl.AppId);
            ado.AddInputParameter<string>("@geTableName", tName);
            ado.AddInputParameter<string>("@forecastTableName", "GlbEdit." + ecoTableName);
            ado.AddInputParameter<int>("@currentQualifierId", CurrentUserClass.Instance.ProjectionQualifierId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.ProcessForecastEditResult";
            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to process the forecast edits.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        //Trunc Start Date
        private void processTruncateStartDate(String tableName, DateTime newDate, int productId)
        {
            // Applies results only when TruncateStartDate returns true, using the table named by
            // createTruncateStartDtTableName.
            if (processTruncateStartDtEco(productId, newDate))
            {
                ProcessForecastResults(tableName, truncStartDtTableName);
            }
        }


        private bool processTruncateStartDtEco(int productId, DateTime newDate)
        {
            var caseEco = CaseEco.Instance;
            createTruncateStartDtTableName();
            return caseEco.TruncateStartDate(caseIdList, productId, newDate, truncStartDtTableName);
        }

        private void createTruncateStartDtTableName()
        {
            var uniqueId = Guid.NewGuid();
            truncStartDtTableName = "projTruncStDt" + uniqueId.ToString().Replace("-", "");
        }


        //Force St Date
        private void processForceStartDate(String tableName, CorpLinkDateStruc newDate, int productId, int offset, int offsetType)
        {
            // Applies results only when the CaseEco call returns true; the output table name is
            // set inside processForceStartDtEco.
            if (processForceStartDtEco(productId, newDate, offset, offsetType ))
            {
                ProcessForecastResults(tableName, forceStartDtTableName);
            }
        }

        private bool processForceStartDtEco(int productId, CorpLinkDateStruc newDate, int offset, int offsetType)
        {
            var caseEco = CaseEco.Instance;
            createForceStartDtTableName();
            // Copies the link fields one to one. A default from readLinkDate carries its hard date
            // and Link_Hard type into the CaseEco call.
            ProjLinkDate newLinkDate = new ProjLinkDate()
            {
                corpProductId = newDate.ProductId,
                hardDate = newDate.LinkDate,
                linkType = newDate.LinkType,
                offset = newDate.Offset,
                segment = newDate.LinkSegment
            };
            // The offset and offsetType from steps 3 and 4 go separately from newDate.Offset,
            // which travels inside newLinkDate.
            return caseEco.ForceStartDate(caseIdList, productId,  newLinkDate, offset, offsetType, forceStartDtTableName);
        }

        private void createForceStartDtTableName()
        {
            var uniqueId = Guid.NewGuid();
            forceStartDtTableName = "projForceStDt" + uniqueId.ToString().Replace("-", "");
        }

        private void processShiftStartDate(String tableName, int productId, int offset, int offsetType)
        {
            // Applies results only when ShiftStartDate returns true.
            if (processShiftStartDtEco(productId, offset, offsetType))
            {
                ProcessForecastResults(tableName, shiftStartDtTableName);
            }
        }

        private bool processShiftStartDtEco(int productId,  int offset, int offsetType)
        {
            var caseEco = CaseEco.Instance;
            createShiftStartDtTableName();
            return caseEco.ShiftStartDate(caseIdList, productId, offset, offsetType, shiftStartDtTableName);
        }

        private void createShiftStartDtTableName()
        {
            var uniqueId = Guid.NewGuid();
            shiftStartDtTableName = "projShiftStDt" + uniqueId.ToString().Replace("-", "");
        }

        //align all to Start Date
        private void processAlignStartDate(String tableName, int productId)
        {
            // Applies results only when AlignStartToMajorPhase returns true.
            if (processAlignStartDtEco(productId))
            {
                ProcessForecastResults(tableName, alignStartDtTableName);
            }
        }

        private bool processAlignStartDtEco(int productId)
        {
            var caseEco = CaseEco.Instance;
            createAlignStartDtTableName();
            return caseEco.AlignStartToMajorPhase(caseIdList, productId, alignStartDtTableName);
        }

        private void createAlignStartDtTableName()
        {
            var uniqueId = Guid.NewGuid();
            alignStartDtTableName = "projAlignStDt" + uniqueId.ToString().Replace("-", "");
        }


        //Denormalize projections
        private void processDenormalize(string tableName, int caseId, int productId)
        {
            // Runs ProcessProjectionDenormalize directly without a CaseEco step or output table,
            // using the editor's temp table and the session's scenario and qualifier ids.
            ado.clearParameters();
            ado.AddInputParameter<int>("@inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("@inSourceCaseId", caseId);
            ado.AddInputParameter<int>("@inProductId", productId);
            ado.AddInputParameter<int>("@inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<Guid>("@inAppId", TableIdCl.AppId);
            ado.AddInputParameter<string>("@geTableName", tableName);
            ado.AddInputParameter<int>("@currentQualifierId", CurrentUserClass.Instance.ProjectionQualifierId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "GlbEdit.ProcessProjectionDenormalize";

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to process denormalize for the cases input.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        //set projection precedence
        public void setPrecedence(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);
            // Sends the editor's temp table and session qualifier so the procedure can update
            // precedence for the selected cases.
            ado.AddInputParameter<string>("tName", glbEditor.TempTableName);
            ado.AddInputParameter<int>("@currentQualifierId", CurrentUserClass.Instance.ProjectionQualifierId);
            // An exact, case-sensitive match: only the label "History" sends false, and any other
            // label, including null, sends true.
            if (option.GeActionSteps[0].StepResult.ItemLabel == "History")
            {
                ado.AddInputParameter<bool>("@inProjectionHasPrecedence", false);
            }
            else
            {
                ado.AddInputParameter<bool>("@inProjectionHasPrecedence", true);
            }

            ado.AddInputParameter<int>("@inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<Guid>("@inAppId", TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbedit.setPrecedence";
            try
            {
                // Opens without a state check and runs synchronously. The finally block closes the
                // connection, calls DestroyPhdSqlDal and nulls ado.
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception("Updating Projection Precedence failed.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }

                phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            }
        }

    }
}
