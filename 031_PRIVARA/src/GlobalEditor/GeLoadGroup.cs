/*
 * Loads Global Editor option groups and their fields from glbEdit.readOptions, loads the action
 * steps of one field from glbEdit.readSteps, and builds the choices offered by a list step.
 * ReadOptions refills one shared list, starting a new group whenever OptionId changes between
 * consecutive rows. ReadSteps appends rows to the option it is given. FillList either returns the
 * case list's operators or evaluates the step's FillFunction against GeEvalFunctions. All reads go
 * through one IPhdAdo per instance: each read resets its parameters and command and then opens and
 * closes the connection itself.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Evaluation;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using System;
using System.Collections.Generic;
using System.Data;

namespace PRIVARA.GlobalEditor
{
    internal class GeLoadGroup
	{
        const Int32 ListProjIdPos = 0;
        const Int32 ListScenIdPos = 1;
        const Int32 ListCaseIdPos = 2;

        const Int32 GecaseIdPos = 0;
        const Int32 GeCaseNamePos = 1;
        const Int32 GeColOneFieldPos = 2;
        const Int32 GeColTwoFieldPos = 3;

        /// <summary>
        /// Ordinals found by name in PrimeOrdinals on every options read. They are static, so all
        /// instances share them and each read overwrites them.
        /// </summary>
        static Int32 OptionIdPos;
        static Int32 LabelPos;
        static Int32 DescriptionPos;
        static Int32 OptionTablePos; 

        /// <summary>
        /// Column names that PrimeOrdinals resolves to the ordinals above.
        /// </summary>
        const String OptionIdLbl = "OptionId";
        const String LabelLbl = "Label";
        const String DescriptionLbl = "Description";
        const String OptionTableLbl = "OptionTable"; 
        
        /// <summary>
        /// Evaluator bound to GeEvalFunctions; FillList clears it before each use, so one instance
        /// serves every step.
        /// </summary>
        private FleeEvaluate eval;
        private IPhdAdo ado;
        /// <summary>
        /// Built by ReadRows and returned by reference from ReadOptions, which clears and refills
        /// this same list on every call.
        /// </summary>
        private phdBaseListCl<GeGroupOption> options;
        private C_ListSelections baseSelections;
   
        internal GeLoadGroup()
		{
            options = new phdBaseListCl<GeGroupOption>();
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "GeLoadGroup");
            baseSelections = C_ListSelections.Instance;
            eval = new FleeEvaluate(typeof(GeEvalFunctions));
            
		}

        /// <summary>
        /// On collection, hands this instance's data access to TableIdCl.removeFromList.
        /// </summary>
        ~GeLoadGroup()
        {
            TableIdCl.removeFromList(ado);
        }

        /// <summary>
        /// A second call clears and refills the list returned by the first, so earlier holders see
        /// the new contents.
        /// </summary>
        internal phdBaseListCl<GeGroupOption> ReadOptions()
        {
            ReadTopOptions();
            return this.options;
        }

        private void ReadTopOptions()
        {
            // Parameters and command text are set before the connection opens and the reader runs.
            prepRead();

            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                // GetOrdinal needs the reader's result columns, so this must follow ExecuteReader
                // and precede ReadRows, which uses the ordinals.
                PrimeOrdinals();
                ReadRows();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing column name, is wrapped here; the finally block
                // still closes the connection.
                throw new Exception("Unable to load Global Editor Options.", ex);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// Grouping relies on row order: a group starts only when OptionId differs from the
        /// previous row. Ids 3,3,5,3 give group 3 with two fields, group 5, and a second group 3
        /// with one field.
        /// </summary>
        private void ReadRows()
        {
            StandardEditorOption opt;
            GeGroupOption newgrp = null;
            bool reading;
            Int32 optionId;
            // Starting at -1 makes the first row open a group, since a real OptionId is compared
            // against it.
            Int32 lastOption = -1;

            this.options.Clear();
            reading = ado.Read();

            //read the top groups first then fill in the fields of each group
            while (reading)
            {
                //add group, then add field; new group when OptionId changes
                optionId = ado.GetInt32(OptionIdPos);
                if (optionId != lastOption)
                {
                    newgrp = FillStruc();
                    this.options.AddFromRead(newgrp);
                    lastOption = optionId;
                }

                // Every row, including the one that opened a group, adds one field to the current
                // group.
                opt = FillOptionStruc();
                newgrp.FieldList.Add(opt);
                reading = ado.Read();
            }
        }

        private GeGroupOption FillStruc()
        {
            // Group columns are read through the name-based ordinals; Trim strips padding from the
            // text columns.
            return new GeGroupOption(ado.GetInt32(OptionIdPos), ado.GetString(LabelPos).Trim(), ado.GetString(DescriptionPos).Trim());
        }

        /// <summary>
        /// Field columns are read by fixed position, so the procedure's column order must match
        /// these indexes.
        /// </summary>
        private StandardEditorOption FillOptionStruc()
        {
            StandardEditorOption newOp = new StandardEditorOption();

            newOp.SysId = ado.GetInt32(4);
            newOp.Label = ado.GetString(5).Trim();
            newOp.FieldAction = ado.GetByte(6);
            newOp.OptionHint = ado.GetString(7).Trim();
            newOp.LoadAll = ado.GetBoolean(10);
            newOp.ProcessNamespace = ado.GetString(11).Trim();
            newOp.ProcessClass = ado.GetString(12).Trim();
            newOp.ProcessFunction = ado.GetString(13).Trim();
            newOp.ActualColumn = ado.GetString(14).Trim();
            newOp.GeActionSteps = new List<GeActionStep>();
            // OptionFieldId is assigned before UserFieldActions, which is built from it and from
            // FieldAction cast to ActionListTypeEnum.
            newOp.OptionFieldId = ado.GetInt32(9);
            newOp.UserFieldActions = new UserFieldAction((ActionListTypeEnum)newOp.FieldAction, newOp.OptionFieldId);
            return newOp;
        }

        private void prepRead()
        {
            ado.clearParameters();
            ado.AddInputParameter("inFieldId", 0);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.readOptions";
        }

        private void PrimeOrdinals()
        {            
            OptionIdPos = ado.GetOrdinal(OptionIdLbl);
            LabelPos = ado.GetOrdinal(LabelLbl);
            DescriptionPos = ado.GetOrdinal(DescriptionLbl);
            OptionTablePos = ado.GetOrdinal(OptionTableLbl);        
        }

        /// <summary>
        /// Rows are appended to option.GeActionSteps without clearing it, so reading the same
        /// option twice duplicates its steps. The list must already exist, as FillOptionStruc
        /// creates it.
        /// </summary>
        internal void ReadSteps(StandardEditorOption option)
        {
            ado.clearParameters();
            ado.AddInputParameter("inFieldId", option.OptionFieldId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.readSteps";

            try
            {
                ado.openConnection();
                ado.ExecuteReader();

                while (ado.Read())
                {
                    GeActionStep newRow = new GeActionStep();
                    newRow.Sequence = ado.GetInt32(0);
                    // NextSequence is one below Sequence, so a step at sequence 3 points to 2.
                    newRow.NextSequence = newRow.Sequence - 1;
                    newRow.HasOperators = ado.GetBoolean(1);
                    newRow.FillFunction = ado.GetString(2).Trim();
                    newRow.ActionStepType = (ActionStepTypeEnum)ado.GetInt32(3);
                    newRow.RequiresPrevious = ado.GetBoolean(4);
                    newRow.CallFunction = ado.GetString(5).Trim();
                    newRow.CallType = ado.GetInt32(6);
                    newRow.OptionFieldId = ado.GetInt32(7);
                    newRow.RunTimeLabel = ado.GetString(8).Trim();
                    newRow.FillParam = ado.GetString(9).Trim();
                    newRow.SqlCode = ado.GetString(10).Trim();
                    newRow.DecimalPoints = ado.GetByte(11);
                    newRow.watermarkText = ado.GetString(12).Trim();

                    //add the static text
                    if(newRow.ActionStepType == ActionStepTypeEnum.StaticText)
					{
                        newRow.StaticText = newRow.RunTimeLabel;
                    }
                    else
					{
                        newRow.StaticText = String.Empty;
                    }
                    option.GeActionSteps.Add(newRow);
                }
            }
            catch (Exception e)
            {
                // Wrapped as with options; the finally block still closes the connection.
                throw new Exception("Unable to load the steps for this field.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// The values of a list step: its FillFunction is a call to a GeEvalFunctions routine (a bare
        /// name is called with no arguments) that may read the variables FillParam, SqlCode,
        /// PreviousId and PreviousLabel (the previous step's result, -1 and empty when there is
        /// none). An operator step without a FillFunction offers the case list's string or numeric
        /// operators (id, label, SQL operator); any other step without one offers nothing.
        /// </summary>
        internal List<GeStepItem> FillList(GeActionStep step, GeStepItem previous)
        {
            List<GeStepItem> items = new List<GeStepItem>();
            if (step.FillFunction == String.Empty)
            {
                List<C_ListOperStruc> opers = null;
                // Only the two operator step types map to a list; any other type leaves opers null
                // and returns an empty list.
                if (step.ActionStepType == ActionStepTypeEnum.StringOperators)
                {
                    opers = baseSelections.StringOperList;
                }
                else if (step.ActionStepType == ActionStepTypeEnum.NumericOperators)
                {
                    opers = baseSelections.NumericOperList;
                }
                if (opers != null)
                {
                    foreach (C_ListOperStruc oper in opers)
                    {
                        items.Add(new GeStepItem { ItemId = oper.OperId, ItemLabel = oper.Label, ItemValue = oper.ActualOper });
                    }
                }
                return items;
            }

            // Clearing first keeps the variables and expression of an earlier step out of this
            // evaluation.
            eval.Clear();
            eval.AddVariables("FillParam", step.FillParam);
            eval.AddVariables("SqlCode", step.SqlCode);
            eval.AddVariables("PreviousId", previous == null ? -1 : previous.ItemId);
            eval.AddVariables("PreviousLabel", previous == null ? String.Empty : previous.ItemLabel);
            eval.AddExpressionAndCompile(step.FillFunction.Contains("(") ? step.FillFunction : step.FillFunction + "()");
            // The routine named by FillFunction must yield a List<GeStepItem>, which becomes the
            // step's choices as is.
            return eval.Evaluate<List<GeStepItem>>();
        }
    }
       
}
