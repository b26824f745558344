/*
 * Loads and saves the incremental and recompletion cases linked to a graph through stored
 * procedures. dataList holds two LinkedDataStruc entries, addressed by LinkedDataConst.IncrIndex
 * and RecompIndex. It is built on the first read, emptied on later reads, and filled from two
 * result sets. Saving copies every entry whose status is not Clean into two reusable DataTables
 * and sends both in one upsert call. Each method opens the connection only if it is not already
 * open, and closes it only if it opened it there.
 */
using System.Data;
using System.Collections.Generic;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using System;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class IncRecLinkedDataCl
    {
        /// <summary>
        /// Stays null until readLinkedData first runs; callers reach each entry through the
        /// LinkedDataConst indexes.
        /// </summary>
        public phdBaseListCl<LinkedDataStruc> dataList;

        /// <summary>
        /// Both update tables are built once and reused, with their rows cleared before each save.
        /// </summary>
        private DataTable incrUpdateTable;
        private DataTable recompUpdateTable;

        /// <summary>
        /// Parameters are cleared before each command, because one object serves both the read and
        /// the upsert.
        /// </summary>
        private IPhdAdo ado;

        #region Constructor and Destructor 
        public IncRecLinkedDataCl()
        {
            // Builds its own data access object, so this instance does not share a connection with
            // its caller.
            this.ado = phdSqlDalCl.CreatePhdSqlDal(true, ""); // create a new ado object
            this.dataList = null;
        }      // IncrecompLinkedData


        /// <summary>
        /// Uses the caller's data access object; if the caller already opened the connection, the
        /// methods here leave it open.
        /// </summary>
        public IncRecLinkedDataCl(IPhdAdo ado)
        {
            this.ado = ado;
            this.dataList = null;
        }      // incrmeantal linked data
        #endregion Constructor and Destructor 

        #region Public class methods 
        /// <summary>
        /// Needs dataList to exist already; readLinkedData calls this only after createDataList has
        /// run once.
        /// </summary>
        public void Clear()
        {
            dataList[LinkedDataConst.IncrIndex].linkedDataList.Clear();
            dataList[LinkedDataConst.IncrIndex].Status = RecordStatus.Clean;
            dataList[LinkedDataConst.RecompIndex].linkedDataList.Clear();
            dataList[LinkedDataConst.RecompIndex].Status = RecordStatus.Clean;
        }   // clear


        /// <summary>
        /// The two Add calls must keep their order, because entry 0 is taken as incrementals and
        /// entry 1 as recompletions through IncrIndex and RecompIndex.
        /// </summary>
        private void createDataList()
        {
            dataList = new phdBaseListCl<LinkedDataStruc>();
            dataList.Add(new LinkedDataStruc());
            dataList.Add(new LinkedDataStruc());

            dataList[LinkedDataConst.IncrIndex].Label = "Incrementals";
            dataList[LinkedDataConst.IncrIndex].Status = RecordStatus.Clean;
            dataList[LinkedDataConst.IncrIndex].linkedDataList = new phdBaseListCl<IncRecLinkedDataStruct>();
            dataList[LinkedDataConst.IncrIndex].TypeId = Incr_RecomEnum.Incremental;

            dataList[LinkedDataConst.RecompIndex].Label = "Recompletions";
            dataList[LinkedDataConst.RecompIndex].Status = RecordStatus.Clean;
            dataList[LinkedDataConst.RecompIndex].linkedDataList = new phdBaseListCl<IncRecLinkedDataStruct>();
            dataList[LinkedDataConst.RecompIndex].TypeId = Incr_RecomEnum.Recompletion;
        }
        
        
        
        /// <summary>
        /// Returns the same dataList instance on each call, refilled in place, so any list a caller
        /// got earlier shows the new rows.
        /// </summary>
        public phdBaseListCl<LinkedDataStruc> 
            readLinkedData(int caseId, int graphId)
        {
            IncRecLinkedDataStruct item;
            bool openedConnection = false;

            if(dataList == null)
            {
                createDataList();
            }
            else
            {
                Clear();
            }

            ado.clearParameters();
            // The scenario comes from the current user, not from a parameter.
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.AddInputParameter<int>("inGraphId", graphId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "cases.ReadIncRecompLinkedData";

            if (ado.State != ConnectionState.Open) // connection is not open so open it
            {
                ado.openConnection();
                openedConnection = true;
            }   // connection was previously open
            
            try
            {
            // PrimeOrdinals has to run after ExecuteReader, since GetOrdinal reads column
            // positions from the open result. The positions found in the first result set are
            // reused for the second.
            ado.ExecuteReader();
            this.PrimeOrdinals();
            // increment
            while(ado.Read())
            {
                item = new IncRecLinkedDataStruct();
                item.ScenarioId = ado.GetInt32(LinkedDataConst.ScenarioIdPos);
                item.CaseId = ado.GetInt32(LinkedDataConst.CaseIdPos);
                // GraphId is taken from the argument, not from the row.
                item.GraphId = graphId;
                item.CaseName = ado.GetString(LinkedDataConst.CaseNamePos).Trim();
                item.CaseLabel = ado.GetString(LinkedDataConst.LevelLabelPos).Trim();
                // The tier column is read as a 64-bit value and narrowed to int.
                item.Tier = (int)ado.GetInt64(LinkedDataConst.TierPos);
                item.Display = ado.GetBoolean(LinkedDataConst.DisplayPos);
                item.SelectedOpacity = ado.GetDouble(LinkedDataConst.SelectedOpacityPos);
                item.LinkedMonthlyHistory = ado.GetBoolean(LinkedDataConst.MonthlyHistoryPos);
                item.LinkedProjections = ado.GetBoolean(LinkedDataConst.ProjectionsPos);
                this.dataList[LinkedDataConst.IncrIndex].linkedDataList.Add(item);
            } // add in incrementals
            
            // The second result set holds the recompletions; if it is absent, the recompletion
            // list stays empty.
            if(ado.NextResultSet())
            {
                while(ado.Read())
                {
                    item = new IncRecLinkedDataStruct();
                    item.ScenarioId = ado.GetInt32(LinkedDataConst.ScenarioIdPos);
                    item.CaseId = ado.GetInt32(LinkedDataConst.CaseIdPos);
                    item.GraphId = graphId;
                    item.CaseName = ado.GetString(LinkedDataConst.CaseNamePos).Trim();
                    item.CaseLabel = ado.GetString(LinkedDataConst.LevelLabelPos).Trim();
                    item.Tier = (int)ado.GetInt64(LinkedDataConst.TierPos);
                    item.Display = ado.GetBoolean(LinkedDataConst.DisplayPos);
                    item.SelectedOpacity = ado.GetDouble(LinkedDataConst.SelectedOpacityPos);
                    // The link flags are not read for recompletions and are always set to false
                    // here.
                    item.LinkedMonthlyHistory = false;
                    item.LinkedProjections = false;
                    this.dataList[LinkedDataConst.RecompIndex].linkedDataList.Add(item);
                }   // add in recompletions
            } // add recom


            }
            finally
            {
                // A connection opened here is closed even when an exception is thrown.
                if (openedConnection && ado.State != ConnectionState.Closed) // connection was opened here so close it
                {
                    ado.closeConnection();
                }   // connection was opened in this method
            }   // closing the connection
            
            return this.dataList;
        }   // readLinkedData


        /// <summary>
        /// Writes to static fields in LinkedDataConst, so the positions are shared by every
        /// instance and hold whatever the most recent read found. The "Label" column feeds
        /// CaseName.
        /// </summary>
        public void PrimeOrdinals()
        {
            LinkedDataConst.ScenarioIdPos = ado.GetOrdinal("ScenarioId");
            LinkedDataConst.CaseIdPos = ado.GetOrdinal("CaseId");
            LinkedDataConst.CaseNamePos = ado.GetOrdinal("Label");
            LinkedDataConst.TierPos = ado.GetOrdinal("Tier");
            LinkedDataConst.DisplayPos = ado.GetOrdinal("Display");
            LinkedDataConst.SelectedOpacityPos = ado.GetOrdinal("Opacity");
            LinkedDataConst.LevelLabelPos = ado.GetOrdinal("LevelLabel");
            LinkedDataConst.MonthlyHistoryPos = ado.GetOrdinal("MonthlyHistory");
            LinkedDataConst.ProjectionsPos = ado.GetOrdinal("ProjectionsAll");
        }   // prime Ordinals


        /// <summary>
        /// Set the Linked Data.
        /// </summary>
        public void SetLinkedData()
        {
            // Does nothing when no data has been read, so no empty upsert is sent.
            if (dataList == null || dataList.Count <= 0)
                return;
            createUpdateTables();
            FillTables(this.dataList);
            this.setAll();
        }   // SetLinkedData


        /// <summary>
        /// Set the Linked Data .
        /// </summary>
        public void SetLinkedData(SortedList<int, phdBaseListCl<LinkedDataStruc>> IRLinkedData)
        {
            // Every list in the sorted list goes into the same two tables, so a single upsert
            // saves them all. An empty sorted list still calls the procedure, with empty tables.
            createUpdateTables();
            for (int i = 0; i < IRLinkedData.Count; ++i) 
            {
                FillTables(IRLinkedData.Values[i]);
            }   // wells to save linked data for
            setAll();
        }   // SetLinkedData


        /// <summary>
        /// Set the Linked Properties.
        /// </summary>
        private void setAll()
        {
            bool openedConnection = false;

            ado.clearParameters();
            // Both tables are always passed, even when one has no rows, and both use the
            // cases.LinkedDataType table type.
            ado.AddTableParameterByType("inIncTable", "cases.LinkedDataType", incrUpdateTable);
            ado.AddTableParameterByType("inRecTable", "cases.LinkedDataType", recompUpdateTable);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "cases.upsert_LinkedData";

            try
            {
                if (ado.State != ConnectionState.Open) // connection is not open so open it
                {
                    ado.openConnection();
                    openedConnection = true;
                }   // connection was open
                ado.ExecuteNonQuery();
            }
            catch (Exception Excpt1)
            {
                // Any failure, including a failure to open the connection, is rethrown with this
                // message and the original exception as its inner exception.
                throw new Exception("Unable to save the Linked Data.", Excpt1);
            }
            finally
            {
                if (openedConnection && ado.State != ConnectionState.Closed) // connection was opened here so close it
                {
                    ado.closeConnection();
                }   // connection was opened in this method   
            }   // setting errors and connection
        }   // setAll


        /// <summary>
        /// Fill the update tables.
        /// </summary>
        /// <param name="dataList"></param>
        private void FillTables(phdBaseListCl<LinkedDataStruc> dataList)
        {
            // A Clean entry adds no rows, so an unchanged list is not resent.
            if (dataList[LinkedDataConst.IncrIndex].Status != RecordStatus.Clean)
                FillIncrTable(dataList[LinkedDataConst.IncrIndex].linkedDataList);
            if (dataList[LinkedDataConst.RecompIndex].Status != RecordStatus.Clean)
                FillRecompTable(dataList[LinkedDataConst.RecompIndex].linkedDataList);
        }   // FillTables


        /// <summary>
        /// Fill the increment table.
        /// </summary>
        /// <param name="dataList"></param>
        private void FillIncrTable(phdBaseListCl<IncRecLinkedDataStruct> dataList) 
        {
            DataRow row;
            for (int i = 0; i < dataList.Count; ++i)
            {
                // Fills columns by position 0 to 4, which must match the column order in
                // MakeTable. Only ids, display flag and opacity are saved; names, tier and link
                // flags are not.
                row = incrUpdateTable.NewRow();
                row[0] = dataList[i].ScenarioId;
                row[1] = dataList[i].CaseId;
                row[2] = dataList[i].GraphId;
                row[3] = dataList[i].Display;
                row[4] = dataList[i].SelectedOpacity;
                incrUpdateTable.Rows.Add(row);
            }   // each element
        }   // FillIncrTable


        /// <summary>
        /// Fill the recompletion table.
        /// </summary>
        /// <param name="dataList"></param>
        private void FillRecompTable(phdBaseListCl<IncRecLinkedDataStruct> dataList)
        {
            DataRow row;
            for (int i = 0; i < dataList.Count; ++i)
            {
                // Fills the same positions as FillIncrTable, against the recompletion table.
                row = recompUpdateTable.NewRow();
                row[0] = dataList[i].ScenarioId;
                row[1] = dataList[i].CaseId;
                row[2] = dataList[i].GraphId;
                row[3] = dataList[i].Display;
                row[4] = dataList[i].SelectedOpacity;
                recompUpdateTable.Rows.Add(row);
            }   // each element
        }   // FillRecompTable 


        /// <summary>
        /// Create the editable data tables.
        /// </summary>
        private void createUpdateTables()
        {
            // Clearing only the rows keeps the columns, so rows from an earlier save are not sent
            // again.
            if (incrUpdateTable == null)
            {
                this.incrUpdateTable = this.MakeTable("Incremental");
            }
            else
                incrUpdateTable.Rows.Clear();
            if (this.recompUpdateTable == null)
            {
                this.recompUpdateTable = this.MakeTable("Recompletion");
            }
            else
                recompUpdateTable.Rows.Clear();
        }   // createUpdateTables


        /// <summary>
        /// Builds five columns in the order that FillIncrTable and FillRecompTable index by
        /// position: scenarioId, caseId, graphId, display, Opacity.
        /// </summary>
        private DataTable MakeTable(string label)
        {
            DataTable dataTable = new DataTable(label);
            DataColumn column = new DataColumn("scenarioId", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add(column);
            column = new DataColumn("caseId", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add(column);
            column = new DataColumn("graphId", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add(column);
            column = new DataColumn("display", System.Type.GetType("System.Boolean"));
            dataTable.Columns.Add(column);
            column = new DataColumn("Opacity", System.Type.GetType("System.Double"));
            dataTable.Columns.Add(column);

            return dataTable;
        }   // MakeTable
        #endregion Public class methods 
    }   // IncRecLinkedDataCl
}   // PRIVARA.PhdSql.Tables
