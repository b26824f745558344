/*
 * Sends Global Editor graph changes to the database. Each public method reads the user's choices
 * from fixed positions in option.GeActionSteps, turns them into named input parameters and runs
 * one GlbEdit stored procedure. Every call goes through the shared spExecute object in the same
 * order: createDataAccess with this class's DAL label and the editor's temp table name, then the
 * AddInputParameter calls, then addDefaultParameters with the current user id, then executeSpCall.
 * The By Slot methods mirror the label-based ones but target a graph slot instead of a graph
 * label. They send -1 when "Any Graph" is chosen and otherwise a zero-based slot, mostly worked
 * out by getSlotNumber.
 */
using System;
using System.ComponentModel;
using Eco = PRIVARA.PHD.EcoEngine.CaseEco;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using System.Data.SqlClient;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.GlobalEditor
{
    /// <summary>
    /// Keeps no fields of its own; the parameters each method builds are held by spExecute.ado
    /// until executeSpCall runs.
    /// </summary>
    public class GeGraphTemplates
    {
        /// <summary>
        /// Passed as the DAL label to every createDataAccess call in this class, so all methods
        /// share one label.
        /// </summary>
        const string DalLabel = "GEGraphTemplate";

        /// <summary>
        /// Compared with a step's ItemLabel by exact, case-sensitive string equality; a match sends
        /// slot -1 to the By Slot procedures instead of a slot from the step's ItemId.
        /// </summary>
        const string anyGraphLabel = "Any Graph";


        /// <summary>
        /// Adds or removes a product on the graphs with a given label: step 0 supplies the
        /// product's ItemId, step 1 the graph label, and the selected action decides add versus
        /// delete.
        /// </summary>
        public void SetGraphProducts(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // get the id for the product
            // get the graph label


            spExecute.createDataAccess(DalLabel,
                glbEditor.TempTableName);

            spExecute.ado.AddInputParameter("inProductId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inGraphLabel", option.GeActionSteps[1].StepResult.ItemLabel);
            // The GeneralAction value is sent as its underlying integer, so the codes the
            // procedure receives depend on the enum's numeric values; renumbering the enum changes
            // what is sent.
            spExecute.ado.AddInputParameter("inAddOrDelete", (int)option.UserFieldActions.CurrentSelectedAction);
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetGraphProduct", CommandType.StoredProcedure, true);
        }

        /// <summary>
        /// Assigns the template chosen in step 0 to the graphs whose label is chosen in step 1.
        /// </summary>
        public void SetGraphTemplate(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // get the id for the template
            // get the graph label


            spExecute.createDataAccess(DalLabel,
                glbEditor.TempTableName);

            // ItemValue is unboxed straight to int, so it must hold a boxed int; any other boxed
            // type, or null, throws at this cast before the procedure runs.
            spExecute.ado.AddInputParameter("inTemplateId", (int)option.GeActionSteps[0].StepResult.ItemValue);
            spExecute.ado.AddInputParameter("inGraphLabel", option.GeActionSteps[1].StepResult.ItemLabel);
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetGraphTemplate", CommandType.StoredProcedure, true);
        }

        /// <summary>
        /// Renames graphs: the current name is step 0's label and the new name is step 1's value.
        /// </summary>
        public void setGraphName(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            spExecute.createDataAccess(DalLabel,
                glbEditor.TempTableName);

            spExecute.ado.AddInputParameter("inOrigName", option.GeActionSteps[0].StepResult.ItemLabel);
            // The string cast needs ItemValue to be a string or null; a boxed number would throw
            // InvalidCastException here.
            spExecute.ado.AddInputParameter("inNewName", (string)option.GeActionSteps[1].StepResult.ItemValue);
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetGraphName", CommandType.StoredProcedure, true);
        }

        /// <summary>
        /// Applies or removes a graph model template on graphs by label; inApplyRemove true goes
        /// with the RemoveGraphModel branch.
        /// </summary>
        public void SetGraphModels(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            spExecute.createDataAccess(DalLabel,
                glbEditor.TempTableName);
            // this needs a template number and graph label
            // if we take out a template we don't need a name
            if (option.UserFieldActions.CurrentSelectedAction == GeneralAction.RemoveGraphModel)
            {
                spExecute.ado.AddInputParameter("inApplyRemove", true);
                spExecute.ado.AddInputParameter("inTemplateId", (int)option.GeActionSteps[0].StepResult.ItemValue);
                // On removal the label is sent as an empty string while the template id still
                // comes from step 0, so step 1 is not read at all.
                spExecute.ado.AddInputParameter("inGraphLabel", string.Empty);

            }
            else
            {
                // Any action other than RemoveGraphModel lands here and is sent as apply, with
                // step 1's label.
                spExecute.ado.AddInputParameter("inApplyRemove", false);
                spExecute.ado.AddInputParameter("inTemplateId", (int)option.GeActionSteps[0].StepResult.ItemValue);
                spExecute.ado.AddInputParameter("inGraphLabel", option.GeActionSteps[1].StepResult.ItemLabel);

            }
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetGraphModel", CommandType.StoredProcedure, true);

        }

        /// <summary>
        /// Shows or hides a qualifier on graphs with the label from step 1; the scenario comes from
        /// the current user, not from a step.
        /// </summary>
        public void setDisplayQualifiers(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            // The current user's ScenarioId fills both inScenarioId and inCurrentScenarioId.
            spExecute.ado.AddInputParameter("inScenarioId", CurrentUserClass.Instance.ScenarioId);
            spExecute.ado.AddInputParameter("inQualifierId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inCurrentScenarioId", CurrentUserClass.Instance.ScenarioId);
            spExecute.ado.AddInputParameter("inLabel", option.GeActionSteps[1].StepResult.ItemLabel);
            // inRowAction is 1 for ShowQualifier and 3 for every other action.
            if(option.UserFieldActions.CurrentSelectedAction == GeneralAction.ShowQualifier)
            {
                spExecute.ado.AddInputParameter("inRowAction", 1);
            }
            else
            {
                spExecute.ado.AddInputParameter("inRowAction", 3);
            }
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
           spExecute.executeSpCall("GlbEdit.SetDisplayQualifiers", CommandType.StoredProcedure, false);
        }


        /// <summary>
        /// Unlike setDisplayQualifiers, the scenario to show or hide comes from step 0's ItemId,
        /// and the user's scenario goes only into inCurrentScenarioId.
        /// </summary>
        public void setDisplayScenario(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inScenarioId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inCurrentScenarioId", CurrentUserClass.Instance.ScenarioId);
            spExecute.ado.AddInputParameter("inLabel", option.GeActionSteps[1].StepResult.ItemLabel);
            // Same 1-or-3 row-action coding as setDisplayQualifiers, keyed on ShowScenario.
            if (option.UserFieldActions.CurrentSelectedAction == GeneralAction.ShowScenario)
            {
                spExecute.ado.AddInputParameter("inRowAction", 1);
            }
            else
            {
                spExecute.ado.AddInputParameter("inRowAction", 3);
            }

            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetDisplayScenario", CommandType.StoredProcedure,true);
        }

        /// <summary>
        /// Sets the minimum or maximum Y for a product on graphs labelled as in step 3;
        /// option.ActualColumn picks min versus max and step 1's label picks Log or Liner, giving
        /// four possible procedures.
        /// </summary>
        public void setMinOrMaxY(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            //  Option:  0 = Product - Minimum Y , 1 = Y - Axis Scale (Log, Liner), 2 - Value, 3 - graphLabel(YTitle), 
            double minAllowed;
            // Convert.ToString turns a null ItemValue into an empty string, and any value that
            // does not parse as a double ends the method silently with no database call; for
            // example "12.5" goes on, while "" and "abc" return.
            if (!double.TryParse(Convert.ToString(option.GeActionSteps[2].StepResult.ItemValue), out minAllowed)) { return; }
            // Negative values are dropped the same silent way; zero is accepted.
            if (minAllowed < 0) { return; }


            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inProductId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inNewValue", minAllowed);
            spExecute.ado.AddInputParameter("inLabel", option.GeActionSteps[3].StepResult.ItemLabel);
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            // Any ActualColumn other than exactly "MinY" is treated as the maximum.
            if(option.ActualColumn == "MinY")
            {
                // Only an exact, case-sensitive "Log" picks the log procedure; "log" or any other
                // label runs the Liner one.
                if (option.GeActionSteps[1].StepResult.ItemLabel == "Log")
                {

                    spExecute.executeSpCall("GlbEdit.SetMinYLog", CommandType.StoredProcedure, true);
                }
                else
                {
                    spExecute.executeSpCall("GlbEdit.SetMinYLiner", CommandType.StoredProcedure, true);
                }
            }
            else
            {
                if (option.GeActionSteps[1].StepResult.ItemLabel == "Log")
                {

                    spExecute.executeSpCall("GlbEdit.SetMaxYLog", CommandType.StoredProcedure, true);
                }
                else
                {
                    spExecute.executeSpCall("GlbEdit.SetMaxYLiner", CommandType.StoredProcedure, true);
                }
            }
            

        }


        /// <summary>
        /// Sets auto scale for the product in step 0; step 1's ItemLabel is sent as the inLabel
        /// string with no conversion.
        /// </summary>
        public void setAutoScale(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            //  Option:  0 = Product - Minimum Y , 1 = Auto Scale - True or false
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inProductId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inLabel", option.GeActionSteps[1].StepResult.ItemLabel);
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetAutoScale", CommandType.StoredProcedure,false);
        }


        /// <summary>
        /// Sends the convention and product ids from steps 0 and 1 with the unit and graph labels
        /// from steps 2 and 3; no value is checked before the call.
        /// </summary>
        public void setVerticalScaleUnits(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            //  Option:  0 = Convention, 1 = Product, 2 = Unit label, 3 = Graph label
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inConventionId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inProductId", option.GeActionSteps[1].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inUnitLabel", option.GeActionSteps[2].StepResult.ItemLabel);
            spExecute.ado.AddInputParameter("inGraphLabel", option.GeActionSteps[3].StepResult.ItemLabel);
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetVerticalScaleUnits", CommandType.StoredProcedure,false);
        }

        #region By Slot

        /// <summary>
        /// Add or remove a template to 1 or more slot graphs.  Slot 0 relates to 'Any graph slot' in combobox
        /// </summary>
        /// <param name="option"></param>
        /// <param name="glbEditor"></param>
        /// <param name="bg"></param>
        public void SetGraphTemplateByNumber(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // Adds or removes a template on graphs in one slot, or in all slots through "Any
            // Graph".
            spExecute.createDataAccess(DalLabel,
                glbEditor.TempTableName);

            // The template id must be a boxed int, as in SetGraphTemplate.
            spExecute.ado.AddInputParameter("inTemplateId", (int)option.GeActionSteps[0].StepResult.ItemValue);
            // Step 1 holds the slot choice: "Any Graph" sends -1, otherwise getSlotNumber turns
            // its ItemId into a zero-based slot, for example ItemId 2 gives slot 1.
            if (option.GeActionSteps[1].StepResult.ItemLabel == anyGraphLabel)
            {
                spExecute.ado.AddInputParameter("inSlotNumber", -1);
            }
            else
            {
                int slot = getSlotNumber(option, 1);
                spExecute.ado.AddInputParameter("inSlotNumber", slot);
            }
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetGraphTemplateBySlot", CommandType.StoredProcedure, true);
        }
        

        /// <summary>
        /// Set the graph name for all graphs in a graph template slot.
        /// </summary>
        /// <param name="option"></param>
        /// <param name="glbEditor"></param>
        /// <param name="bg"></param>
        public void SetGraphNameBySlot(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            spExecute.createDataAccess(DalLabel,
                glbEditor.TempTableName);

            // The string cast needs ItemValue to be a string or null, as in setGraphName.
            spExecute.ado.AddInputParameter("inNewName", (string)option.GeActionSteps[1].StepResult.ItemValue);
            if (option.GeActionSteps[1].StepResult.ItemLabel == anyGraphLabel)
            {
                spExecute.ado.AddInputParameter("inSlotNumber", -1); 
            }
            else 
            {
                int slot = getSlotNumber(option, 0);
                spExecute.ado.AddInputParameter("inSlotNumber", slot);
            }
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetGraphNameBySlot", CommandType.StoredProcedure, true);
        }

        /// <summary>
        /// Apply or Remove the exsistance of a Graph Model to the graphs in a certain slot.  Slot number 0 == "Any Graph Slot"
        /// </summary>
        /// <param name="option"></param>
        /// <param name="glbEditor"></param>
        /// <param name="bg"></param>
        public void SetGraphModelsBySlot(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            spExecute.createDataAccess(DalLabel,
                glbEditor.TempTableName);
            // this needs a template number and slot number
            if (option.UserFieldActions.CurrentSelectedAction == GeneralAction.ApplyGraphModel)
            {
                // ApplyGraphModel sends false and every other action sends true, the same meaning
                // of inApplyRemove as in SetGraphModels, though here the test is on apply rather
                // than remove.
                spExecute.ado.AddInputParameter("inApplyRemove", false);
            }
            else
            {
                spExecute.ado.AddInputParameter("inApplyRemove", true);
            }
                // Unlike the label version, the template id is sent for both apply and remove, and
                // step 1 is always read for the slot.
                spExecute.ado.AddInputParameter("inTemplateId", (int)option.GeActionSteps[0].StepResult.ItemValue);
            if (option.GeActionSteps[1].StepResult.ItemLabel == anyGraphLabel)
            {
                spExecute.ado.AddInputParameter("inSlotNumber", -1);
            }
            else
            {
                int slot = getSlotNumber(option, 1);
                spExecute.ado.AddInputParameter("inSlotNumber", slot);
            }

            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetGraphModelBySlot", CommandType.StoredProcedure, true);
        }

        /// <summary>
        /// Add or remove a Product to a Graph Slot
        /// </summary>
        /// <param name="option"></param>
        /// <param name="glbEditor"></param>
        /// <param name="bg"></param>
        public void SetGraphProductsBySlot(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // The slot is worked out before createDataAccess, so an exception while reading step 1
            // happens before spExecute is touched.
            int slot;
            if (option.GeActionSteps[1].StepResult.ItemLabel == anyGraphLabel)
            {
                slot = -1;
            }
            else
            {
                // This method does its own mapping instead of calling getSlotNumber; "Any Graph"
                // sends -1 as in the other slot methods, and ItemId 1 gives slot 0.
                slot = option.GeActionSteps[1].StepResult.ItemId - 1;
            }

            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inProductId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inSlotNumber", slot);
            // Same enum-to-int add or delete coding as SetGraphProducts.
            spExecute.ado.AddInputParameter("inAddOrDelete", (int)option.UserFieldActions.CurrentSelectedAction);

            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetGraphProductBySlot", CommandType.StoredProcedure, true);

         }


        /// <summary>
        /// Add or remove the Display Qualifiers Value
        /// </summary>
        /// <param name="option"></param>
        /// <param name="glbEditor"></param>
        /// <param name="bg"></param>
        public void setDisplayQualifiersBySlot(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // Same parameters as setDisplayQualifiers, with inSlotNumber in place of inLabel; both
            // scenario parameters are the current user's scenario.
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inScenarioId", CurrentUserClass.Instance.ScenarioId);
            spExecute.ado.AddInputParameter("inQualifierId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inCurrentScenarioId", CurrentUserClass.Instance.ScenarioId);
            if (option.GeActionSteps[1].StepResult.ItemLabel == anyGraphLabel)
            {
                spExecute.ado.AddInputParameter("inSlotNumber", -1);
            }
            else
            {
                int slot = getSlotNumber(option, 1);
                spExecute.ado.AddInputParameter("inSlotNumber", slot);
            }
            if (option.UserFieldActions.CurrentSelectedAction == GeneralAction.ShowQualifier)
            {
                spExecute.ado.AddInputParameter("inRowAction", 1);
            }
            else
            {
                spExecute.ado.AddInputParameter("inRowAction", 3);
            }
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetDisplayQualifiersBySlot", CommandType.StoredProcedure, false);
        }

        /// <summary>
        /// Add/Remove Display Scenario By Slot
        /// </summary>
        /// <param name="option"></param>
        /// <param name="glbEditor"></param>
        /// <param name="bg"></param>
        public void setDisplayScenarioBySlot(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            // Mirrors setDisplayScenario, with a slot instead of a label.
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inScenarioId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inCurrentScenarioId", CurrentUserClass.Instance.ScenarioId);
            if (option.GeActionSteps[1].StepResult.ItemLabel == anyGraphLabel)
            {
                spExecute.ado.AddInputParameter("inSlotNumber", -1);
            }
            else
            {
                int slot = getSlotNumber(option, 1);
                spExecute.ado.AddInputParameter("inSlotNumber", slot);
            }
            if (option.UserFieldActions.CurrentSelectedAction == GeneralAction.ShowScenario)
            {
                spExecute.ado.AddInputParameter("inRowAction", 1);
            }
            else
            {
                spExecute.ado.AddInputParameter("inRowAction", 3);
            }

            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetDisplayScenarioBySlot", CommandType.StoredProcedure, true);
        }

        public void setMinOrMaxYBySlot(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            //  Option:  0 = Product - Minimum Y , 1 = Y - Axis Scale (Log, Liner), 2 - Value, 3 - graph slot
            // make sure if the input is blank or not a double don't execute
            double minAllowed;
            // The direct string cast needs ItemValue to be a string or null; null makes TryParse
            // return false, but a boxed number throws InvalidCastException here.
            bool isDouble = double.TryParse((string)option.GeActionSteps[2].StepResult.ItemValue, out minAllowed);

            // Only a parse failure stops the call here; a negative value is passed on to the
            // procedure.
            if (!isDouble) { return; }


            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inProductId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inNewValue", minAllowed);
            // Step 3 holds the slot in this method, so getSlotNumber is given index 3.
            if (option.GeActionSteps[3].StepResult.ItemLabel == anyGraphLabel)
            {
                spExecute.ado.AddInputParameter("inSlotNumber", -1);
            }
            else
            {
                int slot = getSlotNumber(option, 3);
                spExecute.ado.AddInputParameter("inSlotNumber", slot);
            }
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            if (option.ActualColumn == "MinY")
            {
                // ToLower makes this test case-insensitive, so "Log", "LOG" and "log" all pick the
                // log procedure; ItemLabel must not be null here.
                if (option.GeActionSteps[1].StepResult.ItemLabel.ToLower() == "log")
                {

                    spExecute.executeSpCall("GlbEdit.SetMinYLogBySlot", CommandType.StoredProcedure, true);
                }
                else
                {
                    spExecute.executeSpCall("GlbEdit.SetMinYLinerBySlot", CommandType.StoredProcedure, true);
                }
            }
            else
            {
                if (option.GeActionSteps[1].StepResult.ItemLabel.ToLower() == "log")
                {

                    spExecute.executeSpCall("GlbEdit.SetMaxYLogBySlot", CommandType.StoredProcedure, true);
                }
                else
                {
                    spExecute.executeSpCall("GlbEdit.SetMaxYLinerBySlot", CommandType.StoredProcedure, true);
                }
            }
            


        }


        /// <summary>
        /// Unlike setAutoScale, no label is sent; only the product and the slot reach the
        /// procedure.
        /// </summary>
        public void setAutoScaleBySlot(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            //  Option:  0 = Product, 1 = Graph slot
           
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inProductId", option.GeActionSteps[0].StepResult.ItemId);
            if (option.GeActionSteps[1].StepResult.ItemLabel == anyGraphLabel)
            {
                spExecute.ado.AddInputParameter("inSlotNumber", -1);
            }
            else
            {
                int slot = getSlotNumber(option, 1);
                spExecute.ado.AddInputParameter("inSlotNumber", slot);
            }
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetAutoScaleBySlot", CommandType.StoredProcedure, false);
        }

        /// <summary>
        /// Turns the 1-based ItemId of step ndx into a zero-based slot. A value of 0 or more drops
        /// by one and a negative value is returned unchanged, so ItemId 3 gives 2, ItemId 1 gives
        /// 0, and ItemId 0 gives -1, the same number the callers send for "Any Graph".
        /// </summary>
        private int getSlotNumber(StandardEditorOption option, int ndx)
        {
            int slot = option.GeActionSteps[ndx].StepResult.ItemId;
            if (slot == 0)
            {
                slot = 0;
            }

            if (slot >= 0)
            {
                slot = slot - 1;
            }

            return slot;
        }

        public void setVerticalScaleUnitsBySlot(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            //  Option:  0 = Convention, 1 = Product, 2 = Unit label, 3 = Graph slot
            spExecute.createDataAccess(DalLabel, glbEditor.TempTableName);
            spExecute.ado.AddInputParameter("inConventionId", option.GeActionSteps[0].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inProductId", option.GeActionSteps[1].StepResult.ItemId);
            spExecute.ado.AddInputParameter("inUnitLabel", option.GeActionSteps[2].StepResult.ItemLabel);
            // Step 3 is the slot here, where setVerticalScaleUnits reads a graph label at the same
            // index.
            if (option.GeActionSteps[3].StepResult.ItemLabel == anyGraphLabel)
            {
                spExecute.ado.AddInputParameter("inSlotNumber", -1);
            }
            else
            {
                int slot = getSlotNumber(option, 3);
                spExecute.ado.AddInputParameter("inSlotNumber", slot);
            }
            spExecute.addDefaultParameters(CurrentUserClass.Instance.CurrentUserId);
            spExecute.executeSpCall("GlbEdit.SetVerticalScaleUnitsBySlot", CommandType.StoredProcedure,false);
        }
        #endregion
    }
}
