/*
 * Drives grid editing of case data for the current user's project and scenario. The constructor
 * loads the grid option lists and creates a uniquely named work table. GetData builds the display
 * list and the editable DataTable for one option, and must run before the row, status, selection
 * and save methods, because they all read dataForEdit. SetData locks every case that appears in
 * the grid, saves through the edit table, then always releases the locks and, if the user's
 * current case was edited, reloads it. The remaining methods insert and copy rows, track each
 * row's RecordStatus, and supply drop-down choices that depend on other cells in the same row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.GlobalEditor;
using PRIVARA.GlobalEditor.GridEditor;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.GridEditor
{
    /// <summary>
    /// Grid-based case editor built on the global edit case list, sharing its work table, DAL
    /// objects and current user.
    /// </summary>
    public class GridEditor : GlbEditCaseList
    {
        /// <summary>
        /// Created by CreateGlbTable; it names the work table, is passed without dashes to GetData,
        /// and is handed to the edit table as its GridGuid in SetData.
        /// </summary>
        private Guid tableGuid;    
        public GridOptionTypesClass gridOptions;
        /// <summary>
        /// A copy of the option last loaded by GetData with SubOptionsList set to null; SetData
        /// saves against it.
        /// </summary>
        public GridOptionTypesStruc currentOption;
        public IdCodeOptionClass idCodeOptions;
        public IDCodeOptionStruc selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3;
        private GridBaseEditTable dataForEdit;
        internal GridUserDisplayList userDisplayList;        
        private GeSelectionLists selectionsList;
        /// <summary>
        /// Column ordinal of RecordStatus in the edit table; it is valid only after GetData has
        /// loaded columns.
        /// </summary>
        public int RecordStatusPos { get; internal set; }
        /// <summary>
        /// Set by writeLocks when the grid contains the user's current case, and cleared by
        /// removeLocks.
        /// </summary>
        private bool reloadCurrentCase;

        public List<GridUserDisplay> UserDisplayList
        {
            get { return userDisplayList.gridDisplayList; }
        }

        /// <summary>
        /// The order matters: the stored-procedure labels and the DAL are set before
        /// MakeGlbEditDataTable, and the display list is created last.
        /// </summary>
        public GridEditor() : base()
        {
            gridOptions = new GridOptionTypesClass();
            gridOptions.getAll();
            idCodeOptions = IdCodeOptionClass.IdCodeOptionClassInstance;
            idCodeOptions.getAll();
            this.InsertSpLabel = "glbEdit.Ins_CaseList";
            this.DeleteSpLabel = "glbEdit.Del_CaseList";
            this.GlbEditCaseListType = "GlbEdit.CaseListType";
            this.FillGroupSelects(1);
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "GridEditor");
            this.MakeGlbEditDataTable();
            userDisplayList = new GridUserDisplayList(base.phdAdo);
            reloadCurrentCase = false;
        }

        /// <summary>
        /// Reads dataForEdit, so it is only usable after GetData.
        /// </summary>
        public DataTable DataValues { get { return dataForEdit.DataForEdit; }  }

        public phdBaseListCl<GridOptionTypesStruc> GridOptionsList
        { get { return gridOptions.WorkList; } }

        public phdBaseListCl<IDCodeOptionStruc> IdCodeOptionsList
        { get { return idCodeOptions.WorkList; } }

        /// <summary>
        /// Creates a fresh guid on each call and names the table GlbEdit.GridEdit_ followed by the
        /// guid's 32 hex digits with no dashes, so each editor gets its own table. The key is
        /// ProjectId, CorpScenarioId and CaseId.
        /// </summary>
        internal override void CreateGlbTable()
        {
            tableGuid = Guid.NewGuid();
            string id = tableGuid.ToString().Replace("-", "");
            this.GblEditorTableName = "GlbEdit.GridEdit_" + id;            

            if (GblEditorTable == null)
            {
                GblEditorTable = new WorkTableCl(ado, GblEditorTableName);
            }
            this.GblEditorTable.AddColumn("ProjectId", "int", false);
            this.GblEditorTable.AddColumn("CorpScenarioId", "int", false);
            this.GblEditorTable.AddColumn("CaseId", "int", false);
            this.GblEditorTable.AddColumn("ParentId", "int", false);
            this.GblEditorTable.AddNullableColumn("IsLocked", "bit");
            // The positional defaults depend on the order of the AddColumn calls: 4 is IsLocked, 5
            // is IsLinked and 7 is PhaseProduct, which gets -1. Inserting a column earlier would
            // shift them.
            this.GblEditorTable.workTable.Columns[4].DefaultValue = 0;
            this.GblEditorTable.AddNullableColumn("IsLinked", "bit");
            this.GblEditorTable.workTable.Columns[5].DefaultValue = 0;
            this.GblEditorTable.AddNullableColumn("QualifierId", "int");
            this.GblEditorTable.AddColumn("PhaseProduct", "int", false);
            this.GblEditorTable.workTable.Columns[7].DefaultValue = -1;

            this.GblEditorTable.AddColumn("CaseName", "nchar", 60, false);
            this.GblEditorTable.AddColumn("Seq", "int", false);
            this.GblEditorTable.AddPkColumn("ProjectId", "");
            this.GblEditorTable.AddPkColumn("CorpScenarioId", "");
            this.GblEditorTable.AddPkColumn("CaseId", "");
            this.GblEditorTable.CreateTable(0, this.GblEditorTableName);
        }

        /// <summary>
        /// Reads the major phase label of a case through a temporary DAL named majorPhase that is
        /// destroyed afterwards. It returns the trimmed first column of the first row, or "Oil"
        /// when there is no row or any exception occurs.
        /// </summary>
        public static string MajorPhaseLabel(int caseId)
        {
            IPhdAdo ado;
            PhdSqlConnStrCl csc = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal("majorPhase", csc);
            ado.clearParameters();
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "gridEdit.readMajorPhaseLabel";
            string s;
            try
            {
                ado.openConnection();
                ado.ExecuteReader();

                if (ado.Read())
                {
                    s = ado.GetString(0).Trim();
                }
                else
                {
                    s = "Oil";
                }
            }
            catch (Exception)
            {
                s = "Oil";
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }

            // Runs after the finally block, so the named DAL is destroyed whether the read
            // succeeded or fell back to "Oil".
            phdSqlDalCl.DestroyPhdSqlDal("majorPhase");

            return s;
        }

        /// <summary>
        /// Drops the work table and wraps any failure in an exception that keeps the original as
        /// the inner exception.
        /// </summary>
        public void DropListTable()
        {
            try
            {
                this.GblEditorTable.DropTable();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to drop data table created for Grid Editor.", ex);
            }
        }

        /// <summary>
        /// The locks are removed in the finally block, so they are released even when the save
        /// throws. reloadCurrentCase is read before removeLocks clears it, and the current case is
        /// reloaded only after its lock is gone.
        /// </summary>
        public void SetData()
        {
            dataForEdit.GridGuid = tableGuid;
            writeLocks();
            try
            {
                dataForEdit.SetData(currentUser.ProjectId, currentUser.ScenarioId,
                  currentUser.CurrentUserId, currentOption, userDisplayList);
            }
            finally
            {
                if (reloadCurrentCase)
                {
                    removeLocks();
                    CaseEco.Instance.ReloadCase(currentUser.ScenarioId, currentUser.CurrentCaseId, 0);
                }
                else
                {
                    removeLocks();
                }
            }            
        }

        /// <summary>
        /// Sends one lock row of (application id, scenario, case id) for each run of consecutive
        /// grid rows with the same case id in column 0. For case ids 5,5,7,5 it sends 5,7,5, so it
        /// relies on rows being grouped by case. It also flags whether the current case is present.
        /// </summary>
        private void writeLocks()
        {
            DataTable dt;
            DataColumn dc;
            DataRow dr;
            Guid g;
            int caseId;
            int uid;
            int lastCaseId = -1;

            dt = new DataTable("GridEditLock");

            dc = new DataColumn("appId", Type.GetType("System.Guid"));
            dt.Columns.Add(dc);
            dc = new DataColumn("ScenarioId", Type.GetType("System.Int32"));
            dt.Columns.Add(dc);
            dc = new DataColumn("caseId", Type.GetType("System.Int32"));
            dt.Columns.Add(dc);

            // Reset first, so a flag left over from an earlier save cannot trigger a reload.
            reloadCurrentCase = false;
            g = TableIdCl.AppId;
            uid = CurrentUserClass.Instance.CurrentUserId;
            for (int indx = 0; indx < dataForEdit.DataForEdit.Rows.Count; indx++)
            {
                caseId = dataForEdit.DataForEdit.Rows[indx].Field<int>(0);
                if (caseId == currentUser.CurrentCaseId)
                {
                    reloadCurrentCase = true;
                }
                if (caseId != lastCaseId)
                {
                    dr = dt.NewRow();
                    dr[0] = g;
                    dr[1] = currentUser.ScenarioId;
                    dr[2] = dataForEdit.DataForEdit.Rows[indx].Field<int>(0);
                    dt.Rows.Add(dr);
                    lastCaseId = caseId;
                }
            }
            ado.clearParameters();
            ado.AddTableParameterByType("@inTable", "GridEdit.EditCasesType",
              dt);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "PhdUser.LockGridEditCases";
            ado.openConnection();
            ado.ExecuteNonQuery();
            ado.closeConnection();
        }
        
        /// <summary>
        /// Releases every lock held under the application id and clears the reload flag, which is
        /// why SetData checks the flag before calling this.
        /// </summary>
        private void removeLocks()
        {
            ado.clearParameters();
            ado.AddInputParameter<Guid>("inGuid", TableIdCl.AppId);           
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "PhdUser.RemoveLockedGlobalEditCases";
            ado.openConnection();
            ado.ExecuteNonQuery();
            ado.closeConnection();
            reloadCurrentCase = false;
        }

        public DataRow AddNewRow()
        {
            return dataForEdit.AddNewRow();
        }

        public void DeleteRow(DataRow dr)
        {
            if (dr != null)
            {
                dataForEdit.DeleteRow(dr);
            }
        }

        public void DeleteRow(int index)
        { 
            dataForEdit.DeleteRow(index); 
        }

        /// <summary>
        /// Builds a row from the template row at index and inserts it above or below that row. For
        /// an empty grid it only appends a blank keyed row. It returns the inserted row.
        /// </summary>
        public DataRow InsertRow(GridOptionTypesStruc option, int index, GridAddRowPositionEnum pos)
        {
            DataRow dr = null;            
            int nameIndex;            
            bool forModels = false;               

            if (dataForEdit.DataForEdit.Rows.Count <= 0)
            {
                dr = AddBlankRowToEmptyGrid();
            }
            else
            {
                dr =  dataForEdit.DataForEdit.NewRow();
                switch (option.OptionId)
                {
                    case GridOptions.Revenue:
                    case GridOptions.Expenses:
                    case GridOptions.Shrinkage:
                        // For these options, a Published cell holding the string "True" switches
                        // the copy to the model-specific UseCurrentValue flags.
                        nameIndex = dataForEdit.DataForEdit.Columns.IndexOf("Published");
                        if (nameIndex >= 0)
                        {
                            if (dataForEdit.DataForEdit.Rows[index].Field<string>(nameIndex) == "True")
                            {
                                forModels = true;
                            }
                        }
                        // A copied row of these options always starts at Sequence 1.
                        nameIndex = dataForEdit.DataForEdit.Columns.IndexOf("Sequence");
                        if (nameIndex >= 0)
                        {
                            dr.SetField(nameIndex, 1);
                        }
                        break;

                }
                
                // CopyNewRow fills dr from the row at index before the row is placed, so index
                // still refers to the template row.
                CopyNewRow(ref dr, index, option, pos, forModels);
                switch (pos)
                {
                    case GridAddRowPositionEnum.Above:
                        dr = dataForEdit.InsertRow(dr, index);
                        break;

                    case GridAddRowPositionEnum.Below:
                        // index + 1 places the new row directly under the template row.
                        dr = dataForEdit.InsertRow(dr, index + 1);
                        switch (option.OptionId)
                        {
                            case GridOptions.DailyData:
                            case GridOptions.MonthlyHist:
                                // Daily and monthly history rows inserted below are marked as
                                // Change rather than keeping whatever status the copy gave them.
                                if (dataForEdit.DataForEdit.Rows.IndexOf(dr) < dataForEdit.DataForEdit.Rows.Count)
                                {
                                    dr.SetField(this.RecordStatusPos, (int)RecordStatus.Change);
                                }
                                break;
                        }
                        break;
                }
            }
            return dr;
        }

        /// <summary>
        /// Walks forward from ndx and returns the last index of the run of rows sharing ndx's case
        /// id. For case ids 3,3,4,4,4 and ndx 0 it returns 1, and for ndx 2 it returns 4. An empty
        /// grid gives 0.
        /// </summary>
        private int FindLastRow(int ndx)
        {
            int indx;
            int prevCaseId;            

            indx = 0;
            if (dataForEdit.DataForEdit.Rows.Count > 0)
            {
                if (ndx == dataForEdit.DataForEdit.Rows.Count - 1)
                {
                    indx = ndx;
                }
                else
                {                    
                    prevCaseId = dataForEdit.DataForEdit.Rows[ndx].Field<int>(0);

                    for (var x = ndx; x < dataForEdit.DataForEdit.Rows.Count; x++)
                    {
                        if (prevCaseId != dataForEdit.DataForEdit.Rows[x].Field<int>(0))
                        {
                            indx = x - 1;
                            break;
                        }
                        else
                        {
                            indx = x;
                        }
                    }                               
                }
            }
            return indx;
        }

        /// <summary>
        /// Walks backward from ndx and returns the first index of the run of rows sharing ndx's
        /// case id. For case ids 3,3,4,4,4 and ndx 3 it returns 2. When ndx is the final row, ndx
        /// itself is returned without walking back.
        /// </summary>
        private int FindFirstRow(int ndx)
        {
            int indx;
            int prevCaseId;                     

            indx = 0;
            if (dataForEdit.DataForEdit.Rows.Count > 0)
            {
                if (ndx == dataForEdit.DataForEdit.Rows.Count - 1)
                {
                    indx = ndx;
                }
                else
                {                    
                    prevCaseId = dataForEdit.DataForEdit.Rows[ndx].Field<int>(0);

                    for (var x = ndx; x >= 0; x--)
                    {
                        if (prevCaseId != dataForEdit.DataForEdit.Rows[x].Field<int>(0))
                        {
                            // When the differing row is at position 0, indx already holds position
                            // 1 from the previous step, which is the first match.
                            if (x > 0)
                            {
                                indx = x + 1;
                            }
                            else
                            {
                                x = 0;
                            }
                            
                            break;
                        }
                        else
                        {
                            indx = x;
                        }
                    }                    
                }
            }
            return indx;
        }
              
        /// <summary>
        /// Adds an empty row and makes Case Id and Case Name writable key columns in the first
        /// display entry, so the user can type the key of a new case. Both columns must be present.
        /// </summary>
        private DataRow AddBlankRowToEmptyGrid()
        {
            DataRow dr = dataForEdit.DataForEdit.NewRow();
            dataForEdit.DataForEdit.Rows.Add(dr);         
            int nameIndex = dataForEdit.DataForEdit.Columns.IndexOf("Case Id");

            dataForEdit.DataForEdit.Columns[nameIndex].ReadOnly = false;
            userDisplayList.gridDisplayList[0].gridDisplayElement[nameIndex].EditStatus = GridEditStatusEnum.Key;
            nameIndex = dataForEdit.DataForEdit.Columns.IndexOf("Case Name");
            dataForEdit.DataForEdit.Columns[nameIndex].ReadOnly = false;
            userDisplayList.gridDisplayList[0].gridDisplayElement[nameIndex].EditStatus = GridEditStatusEnum.Key;

            return dr;
        }

        /// <summary>
        /// Reads one UseCurrentValue flag per column of the option's base query, ordered by
        /// Sequence, and lets the edit table copy the template row using those flags. Any failure
        /// is rethrown with the original exception kept as the inner exception.
        /// </summary>
        private void CopyNewRow(ref DataRow dr, int index, GridOptionTypesStruc option, GridAddRowPositionEnum pos, bool forModels)
        {
            List<bool> useCurrentList = new List<bool>();
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("QueryId", option.QueryId);
            phdAdo.CmdType = CommandType.Text;
            // forModels picks the model-specific flag column; both queries return the same number
            // of rows, in Sequence order.
            if (forModels)
            {
                phdAdo.CmdText = @"select bc.UseCurrentValueModel
          from phdDefaults.PhdQuery.BaseColumns bc 
          where bc.BaseQueryId = @queryId
          order by bc.Sequence";
            }
            else
            {
                phdAdo.CmdText = @"select bc.UseCurrentValue
          from phdDefaults.PhdQuery.BaseColumns bc 
          where bc.BaseQueryId = @queryId
          order by bc.Sequence";
            }

            try
            {
                phdAdo.openConnection();
                phdAdo.ExecuteReader();
                while(phdAdo.Read())
                {
                    useCurrentList.Add(phdAdo.GetBoolean(0));
                }
                
                dataForEdit.CopyDataRow(ref dr, index, useCurrentList, option, pos);
            }
            catch (Exception ex)
            {
                throw new Exception ("Unable to load the information used to copy the data row.", ex);
            }
            finally
            {
                if (phdAdo.State != ConnectionState.Closed)
                {
                    phdAdo.closeConnection();
                }
            }
        }     

        /// <summary>
        /// Builds the display list, which also fills columnNames, then replaces dataForEdit with a
        /// new edit table loaded for the option. If no columns come back, RecordStatusPos and
        /// currentOption keep their previous values.
        /// </summary>
        public void GetData(GridOptionTypesStruc option)
        {   
            List<string> columnNames = new List<string>();

            userDisplayList.FillUserDisplayList(option, columnNames, selectedIdCodeOption1, 
              selectedIdCodeOption2, selectedIdCodeOption3);
            dataForEdit = new GridBaseEditTable(this.GblEditorTableName, (int)option.OptionId, option.QueryId);
            dataForEdit.GetData(columnNames, option, tableGuid.ToString().Replace("-", ""), userDisplayList.gridDisplayList,
              selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3);
            if (dataForEdit.DataForEdit.Columns.Count > 0)
            {
                // Expects a RecordStatus column whenever the table has columns; the status methods
                // use this ordinal.
                this.RecordStatusPos =
                  dataForEdit.DataForEdit.Columns["RecordStatus"].Ordinal;

                currentOption = new GridOptionTypesStruc();
                currentOption.Description = option.Description;
                currentOption.Label = option.Label;
                currentOption.OptionId = option.OptionId;
                currentOption.QueryId = option.QueryId;
                currentOption.SubOptionsList = null;
            }
        }

        /// <summary>
        /// Only the products list is handled here; any other source gets an empty list.
        /// </summary>
        private List<DropListData> LoadDropList(GridEditSourceEnum listId)
        {
            List<DropListData> ddWords;

            switch (listId)
            {
                case GridEditSourceEnum.ProductsList:
                    ddWords = LoadProductList();
                    break;

                default:
                    ddWords = new List<DropListData>();
                    break;
            }
            return ddWords;
        }

        /// <summary>
        /// Reads id, trimmed label and trimmed description rows from corp.LinkdateProducts. Any
        /// failure is rethrown with the original exception kept as the inner exception.
        /// </summary>
        private List<DropListData> LoadProductList()
        {
            bool openConn = false;
            CorpProductClass corpProduct = CorpProductClass.CorpProductClassInstance;
            DropListData ddw;
            List<DropListData> ddWords = new List<DropListData>();
            
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<string>("inLabel", "Grid Edit");
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "corp.LinkdateProducts";
            try
            {
                // Opens the connection only if it is not already open, and the finally block
                // closes only a connection opened here, so a caller's open connection is left as
                // it was.
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    openConn = true;
                }
                phdAdo.ExecuteReader();
                while (phdAdo.Read())
                {
                    ddw = new DropListData();
                    ddw.Id = phdAdo.GetInt32(0); 
                    ddw.Label = phdAdo.GetString(1).Trim(); 
                    ddw.Description = phdAdo.GetString(2).Trim();
                    ddWords.Add(ddw);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load the Product List.", ex);
            }
            finally
            {
                if (openConn && phdAdo.State != ConnectionState.Closed)
                {
                    phdAdo.closeConnection();
                }
            }
            return ddWords;
        }

        /// <summary>
        /// Returns false when there is no IsLinked column or the row's value equals No; any other
        /// integer counts as linked.
        /// </summary>
        public bool IsLinked(int index)
        {
            bool linked = true;
            int indx;

            indx = dataForEdit.DataForEdit.Columns.IndexOf("IsLinked");
            if (indx < 0)
            {
                linked = false;
            } 
            else
            {
                if (dataForEdit.DataForEdit.Rows[index].Field<int>(indx) == (int)YesNoCl.YesNoEnum.No)
                {
                    linked = false;
                }
            }
            return linked;
        }

        public void MarkRowAsEdited(DataRow dr)
        {
            int intStatus = dr.Field<int>(RecordStatusPos);            
            // A row with Insert status stays an insert, so the save still adds it; any other
            // status becomes Change.
            if (intStatus == (int)RecordStatus.Insert)
            {
                return;
            }            
            dr.SetField(RecordStatusPos, (int)RecordStatus.Change);
        }

        /// <summary>
        /// True only for Change; Insert and Delete rows return false.
        /// </summary>
        public bool RowHasBeenEdited(DataRow dr)
        {
            bool edited = false;
            if (dr.Field<int>(RecordStatusPos) == (int)RecordStatus.Change)
            {
                edited=true;
            }
            return edited;
        }

        /// <summary>
        /// True for Change, Insert or Delete; any other status counts as unchanged.
        /// </summary>
        public bool RowHasBeenAddedDeletedOrChanged(DataRow dr)
        { 
            bool irrevocablyChanged = false;
            int intStatus = dr.Field<int>(RecordStatusPos);
            switch (intStatus)
            {
                case (int)RecordStatus.Change:
                case (int)RecordStatus.Insert:
                case (int)RecordStatus.Delete:
                    irrevocablyChanged = true;
                    break;
            }
            return irrevocablyChanged;
        }

        /// <summary>
        /// Creates the selection lists on first use, then picks the drop-down values for a column
        /// by option. rowIndex selects the row whose other cells drive dependent lists. It throws
        /// when the grid has no rows, even for options that ignore the row.
        /// </summary>
        public List<string> getSelections(GridOptionTypesStruc option, string columnName, int rowIndex=0)
        {   
            if (selectionsList == null)
            {
                selectionsList = new GeSelectionLists();
            }
            if (dataForEdit.DataForEdit.Rows.Count <= 0)
            {
                throw new Exception("Invalid call to getSelection function. The Grid Editor Table does not contain any rows.");
            }
            List<string> strings;
            switch (option.OptionId)
            {                
                case GridOptions.GeneralInfo:
                    strings = ProcessGenInfoLabels(columnName, rowIndex);
                    break;
                case GridOptions.Investments:
                    strings = selectionsList.getInvestmentCategories();
                    break;
                case GridOptions.Ownership:
                    strings = selectionsList.getOwnershipLabels(columnName);
                    break;
                case GridOptions.Revenue:
                case GridOptions.PriceEscalation:
                case GridOptions.PriceDifferential:
                    strings = ProcessPriceLabels(columnName, rowIndex);
                    break;
                case GridOptions.Expenses:
                    strings = ProcessExpenseLabels(columnName, rowIndex);
                    break;
                case GridOptions.Shrinkage:
                    strings = ProcessShrinkageLabels(columnName, rowIndex);
                    break;
                case GridOptions.EcoOptions:
                    strings = processEcoOptions(columnName);
                    break;
                case GridOptions.WellboreCompletions:
                    strings = processWellboreOptions(columnName);
                    break;
                default:
                    strings = new List<string>();
                    break;
            }
            return strings;
        }

        private List<string> processWellboreOptions(string colName)
        {
            List<string> strings;
            // Any column whose name contains "datum", in any case, gets the datum list; other
            // names must match exactly.
            if (colName.ToLower().Contains("datum") == true)
            {
                strings = selectionsList.getDatumLabels();
            }
            else
            {
                switch (colName)
                {
                    case "Well Status":
                        strings = selectionsList.getWellStatusLabels();
                        break;
                    case "Hole Direction":
                        strings = selectionsList.getHoleDirectionLabels();
                        break;
                    default:
                        strings = new List<string>();
                        break;
                }
            }
            return strings;
        }

        private List<string> processEcoOptions(string colName)
        {
            List<string> strings;
            switch (colName)
            {
                case "Exclude Volumes":
                    strings = selectionsList.getExcludeVolsLabels();
                    break;
                case "Life Option":
                    strings = selectionsList.getEcoLifeLabels();
                    break;
                default:
                    strings = new List<string>();
                    break;
            }           
            return strings;
        }

        /// <summary>
        /// Price lists cascade within the row: Product depends on the case id in column 0, Deck
        /// Type on the row's Product, and Model on Product, Deck Type and Is Energy. For example,
        /// Is Energy holding "True" asks for Energy Factor models, otherwise Price models.
        /// </summary>
        private List<string> ProcessPriceLabels(string colName, int rowIndex)
        {
            string product, deck;
            int indx;
            List<string> strings;
            
            switch (colName)
            {                
                case "IsEnergy":
                    strings = selectionsList.getTrueFalseNa();
                    break;
                case "Product":
                    int caseId = dataForEdit.DataForEdit.Rows[rowIndex].Field<int>(0);
                    strings = selectionsList.getProducts(caseId);
                    break;
                case "Stream":
                    strings = selectionsList.getStreamLabels("Revenue");
                    break;
                case "Deck Type":
                    indx = dataForEdit.DataForEdit.Columns.IndexOf("Product");
                    product = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx);
                    strings = selectionsList.getDeckTypeLabels("Prices", product);
                    break;
                case "Model":
                    indx = dataForEdit.DataForEdit.Columns.IndexOf("Product");
                    product = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx);
                    indx = dataForEdit.DataForEdit.Columns.IndexOf("Deck Type");
                    deck = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx);
                    // No models are offered until a deck type has been chosen.
                    if (deck == null)
                    {
                        strings = new List<string>();
                    }
                    else
                    {
                        indx = dataForEdit.DataForEdit.Columns.IndexOf("Is Energy");
                        if (indx >= 0)
                        {
                            if (dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx) == "True")
                            {
                                strings = selectionsList.getModelLabels(product, deck, "Energy Factor");
                            }
                            else
                            {
                                strings = selectionsList.getModelLabels(product, deck, "Price");
                            }
                        }
                        else
                        {
                            strings = selectionsList.getModelLabels(product, deck, "Price");
                        }
                        
                    }
                    break;
                default:
                    strings = new List<string>();
                    break;
            }
            return strings;
        }
                
        
        /// <summary>
        /// Expense deck types do not depend on the product, while expense models depend on the
        /// row's Product and Deck Type.
        /// </summary>
        private List<string> ProcessExpenseLabels(string colName, int rowIndex)
        {
            string product, deck;
            int indx;
            List<string> strings;

            switch (colName)
            {
                case "Product":
                    int caseId = dataForEdit.DataForEdit.Rows[rowIndex].Field<int>(0);
                    strings = selectionsList.getExpenseProducts(caseId);
                    break;
                case "Stream":
                    strings = selectionsList.getStreamLabels("Expense");
                    break;
                case "Deck Type":
                    strings = selectionsList.getDeckTypeLabels("Expenses", "");
                    break;
                case "Model":
                    indx = dataForEdit.DataForEdit.Columns.IndexOf("Product");
                    product = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx);
                    indx = dataForEdit.DataForEdit.Columns.IndexOf("Deck Type");
                    deck = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx);
                    strings = selectionsList.getModelLabels(product, deck, "Expense");
                    break;
                default:
                    strings = new List<string>();
                    break;
            }
            return strings;
        }

        /// <summary>
        /// Shrinkage decks are one fixed list, products depend on the row's case, and models depend
        /// on the row's Product and Deck type cells.
        /// </summary>
        private List<string> ProcessShrinkageLabels(string colName, int rowIndex)
        {
            string product, deck;
            int indx, indx2;
            List<string> strings;
            
            switch (colName)
            {
                case "Deck Type":
                    strings = selectionsList.getShrinkageDecks();
                    break;
                case "Product":
                    int caseId = dataForEdit.DataForEdit.Rows[rowIndex].Field<int>(0);
                    strings = selectionsList.getProductsShrinkage(caseId);
                    break;
                case "Model":
                    indx = dataForEdit.DataForEdit.Columns.IndexOf("Product");
                    indx2 = dataForEdit.DataForEdit.Columns.IndexOf("Deck type");
                    product = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx);
                    deck = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx2);
                    strings = selectionsList.getModelLabels(product, deck, "Shrinkage");
                    break;
                default:
                    strings = new List<string>();
                    break;
            }
            return strings;
        }

        /// <summary>
        /// Each dependent list is keyed by the row's parent cell: Category by Classification,
        /// Subcategory by Category, Reservoir by Field. A missing parent column gives an empty
        /// list, and any other column name, Classification included, gets its own label list.
        /// </summary>
        private List<string> ProcessGenInfoLabels(string colName, int rowIndex)
        {
            int indx;
            string sLabel;
            List<string> strings;

            switch (colName)
            {
                case "Classification":
                    strings = selectionsList.getGeneralInfoLabels(colName);
                    break;
                case "Category":
                    indx = dataForEdit.DataForEdit.Columns.IndexOf("Classification");
                    if (indx >= 0)
                    {
                        sLabel = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx);
                        strings = selectionsList.getGeneralInfoCategory(sLabel);
                    }
                    else
                    {
                        strings = new List<string>();
                    }
                    break;
                case "Subcategory":
                    indx = dataForEdit.DataForEdit.Columns.IndexOf("Category");
                    if (indx >= 0)
                    {
                        sLabel = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx);
                        strings = selectionsList.getGeneralInfoSubCategory(sLabel);
                    }
                    else
                    {
                        strings = new List<string>();
                    }
                    break;
                case "Reservoir":
                    indx = dataForEdit.DataForEdit.Columns.IndexOf("Field");
                    if (indx >= 0)
                    {
                        sLabel = dataForEdit.DataForEdit.Rows[rowIndex].Field<string>(indx);
                        strings = selectionsList.getGeneralInfoReservoirs(sLabel);
                    }
                    else
                    {
                        strings = new List<string>();
                    }
                    break;
                default:
                    strings = selectionsList.getGeneralInfoLabels(colName);
                    break;
            }
            return strings;
        }


    }
}
