/*
 * Loads the user actions for one option field and action group from the glbEdit tables and exposes
 * them as FieldAction entries. The UserFieldAction constructor runs the whole load. It creates a
 * DAL and calls readActions, which calls PrimeOrdinals once the reader is open, and it keeps the
 * first loaded action as the current selection. The column ordinals live in static fields, so
 * every instance shares them and each load overwrites them.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace PRIVARA.GlobalEditor {
    using Constants;
    using Common;
    using PhdSql.Framework.Dal;
    using PhdSql.CreateDal;

    /// <summary>
    /// Holds one row of the action query. DisplaySteps is 'All' when the query's isnull supplies
    /// it, that is, when the left join finds no displaySteps row for this field and action.
    /// </summary>
    public class FieldAction {
        public GeneralAction Action { get; set; }
        public string Label { get; set; }
        public int ActionGroup { get; internal set; }
        public string Description { get; set; }
        public string DisplaySteps { get; internal set; }
    }
    
    public class UserFieldAction {
        /// <summary>
        /// These are static, so all instances share them. PrimeOrdinals sets them for each query
        /// before the first row is read.
        /// </summary>
        static int UserActionsIdPos, LabelPos, ActionGroupPos, DescriptionPos, DisplayStepsPos;
        private IPhdAdo ado;
        
        public ActionListTypeEnum ListType;
        public GeneralAction CurrentSelectedAction { get; set; }
        public List<FieldAction> Actions;
        
        public UserFieldAction(ActionListTypeEnum listType, int optFieldId) {
            if (ado == null)
                ado = phdSqlDalCl.CreatePhdSqlDal(false, "UserFieldAction");
            
            this.ListType = listType;
            this.Actions = new List<FieldAction>();
            // This call fills Actions as a side effect. When no rows come back, the selection
            // becomes GeneralAction.None.
            this.CurrentSelectedAction = this.readActions(optFieldId);
        }
        
        private GeneralAction readActions(int optFieldId) {
            this.ado.clearParameters();
            this.ado.AddInputParameter("inOptFieldId", optFieldId);
            this.ado.AddInputParameter("inTypeId", (int) ListType);
            this.ado.CmdType = System.Data.CommandType.Text;
            this.ado.CmdText = @"select ua.UserActionsId, ual.Label, ua.ActionGroup, ual.Description,
                 isnull(ds.DisplaySteps, 'All') [DisplaySteps]
          from glbEdit.UserActions ua 
          inner join glbEdit.UserActionsLabels ual on 
            ual.UserActionsId = ua.UserActionsId
          left outer join glbEdit.displaySteps ds on 
            ds.optionFieldsId = @inOptFieldId and 
            ds.UserActionId = ua.UserActionsId
          where (ua.ActionGroup = @inTypeId)";
            try {
                this.ado.openConnection();
                this.ado.ExecuteReader();
                // Ordinals can only be looked up after ExecuteReader has produced a result set, so
                // this call must come after it and before the first Read.
                this.PrimeOrdinals();
                
                while(this.ado.Read()) {
                    // Label, description and display steps are trimmed. ActionGroup is read with
                    // GetByte, so that column must come back as a single byte or the read throws.
                    var currAct = new FieldAction {
                        Action = (GeneralAction)this.ado.GetInt32(UserActionsIdPos),
                        Label = this.ado.GetString(LabelPos).Trim(),
                        ActionGroup = this.ado.GetByte(ActionGroupPos),
                        Description = this.ado.GetString(DescriptionPos).Trim(),
                        DisplaySteps = this.ado.GetString(DisplayStepsPos).Trim()
                    };
                    this.Actions.Add(currAct);
                }
            }
            catch (Exception ex) {
                // Any failure, including a failed ordinal lookup or cast, is rethrown with this
                // fixed message and the original as the inner exception.
                throw new Exception("Unable to load the User Actions for this field.", ex);
            }
            finally {
                if (this.ado.State != System.Data.ConnectionState.Closed) {
                    this.ado.closeConnection();
                }
            }
            // For example, three loaded rows make Actions[0].Action the current selection. Zero
            // rows give GeneralAction.None.
            return this.Actions.Count > 0 ? 
                this.Actions[0].Action : 
                GeneralAction.None;
        }
        
        private void PrimeOrdinals() {
            UserActionsIdPos = this.ado.GetOrdinal("UserActionsId");
            LabelPos = this.ado.GetOrdinal("Label");
            ActionGroupPos = this.ado.GetOrdinal("ActionGroup");
            DescriptionPos = this.ado.GetOrdinal("Description");
            DisplayStepsPos = this.ado.GetOrdinal("DisplaySteps");
        }
    }
}
