using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Manages a list of scenario objects for each graph object. 
    /// </summary>
    class GraphScenarioListClass
    {
        /// <summary>
        /// Connection and command holder shared by every read, delete and upsert in this class;
        /// SaveGraphScenarioList can swap it for the duration of a save.
        /// </summary>
        private IPhdAdo phdAdo;
        /// <summary>
        /// List of all graph objects remain on an improvement after the loadGraphs method has been called.
        /// Remains only on an improvement
        /// </summary>
        internal phdBaseListCl<GraphScenarioStruc> graphScenarioList;
        /// <summary>
        /// Holds the lists of graph objects one for each unique set of case id and graph id
        /// </summary>
        internal SortedDictionary<CaseGraphId, phdBaseListCl<GraphScenarioStruc>> graphScenarioLists;


        /// <summary>
        /// Manages a list of graph objects. 
        /// </summary>
        /// <param name="ado">object used to make any direct SQL calls</param>
        internal GraphScenarioListClass( IPhdAdo ado)
            : base()
        {
            phdAdo = ado;
        }


        internal phdBaseListCl<GraphScenarioStruc> GraphScenList
        {
            get
            {
                // May be null until SaveGraphScenarioList has run at least once.
                return graphScenarioList;
            }

        }

        internal int Count
        {
            get
            {
                // Counts only the list last touched by a save, not the cached lists, and gives
                // zero before any save.
                if (graphScenarioList == null)
                {
                    return 0;
                }
                return graphScenarioList.Count;
            }
        }
        /// <summary>
        /// Clears all current Graph objects
        /// </summary>
        public void Clear()
        {
            // Empties the cache so the next request for any case and graph reads fresh rows; the
            // list last touched by a save is left in place.
            if (graphScenarioLists != null)
            {
                graphScenarioLists.Clear();
            }
        }



        /// <summary>
        /// Gets the list of case graph objects from the Load_Scenarios stored procedure for the selected case and graph id
        /// </summary>
        /// <param name="caseCaseId">case id of the selected case</param>
        /// <param name="graphId">graph id of selected graph</param>
        internal phdBaseListCl<GraphScenarioStruc> GraphSceanrioList(int caseCaseId, int graphId)
        {
            phdBaseListCl<GraphScenarioStruc> workList = null;
            CaseGraphId id = new CaseGraphId();

            // The cache is built lazily, so Clear before the first request leaves it null.
            if ( graphScenarioLists == null )
            {
                graphScenarioLists = new SortedDictionary<CaseGraphId, phdBaseListCl<GraphScenarioStruc>>();
            }

            id.CaseId = caseCaseId;
            id.graphId = graphId;

            bool found;
            try
            {
                found = graphScenarioLists.TryGetValue(id, out workList);
            }
            catch (Exception ex)
            {
                // Wraps any lookup failure with an empty message; the cause is kept in the inner
                // exception.
                throw (new Exception("", ex));
            }

            // Only a miss goes to the database; a cached list is returned as is, including its
            // unsaved edits.
            if (!found)
            {
                workList = new phdBaseListCl<GraphScenarioStruc>();
                ReadList(ref workList, caseCaseId, graphId);
                // Added only after a successful read, so a failed read leaves no empty entry
                // behind.
                graphScenarioLists.Add(id, workList);
            }
           
            return workList;
        }



        /// <summary>
        /// Reads the rows from Load_Scenarios stored procedure for a particular case and graph
        /// </summary>
        /// <param name="list">List to hold the graph objects</param>
        /// <param name="caseCaseId">case selected id</param>
        /// <param name="graphId">Graph selected id</param>
        internal void ReadList(ref phdBaseListCl<GraphScenarioStruc> list, int caseCaseId, int graphId)
        {
            // True only when this method opened the connection itself, so a connection the caller
            // opened is never closed here.
            bool needToReopen = false;
            

            phdAdo.clearParameters();
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "phdGrp.Load_Scenarios";

            // The current user's scenario id is sent along with the case and graph ids, so the
            // rows returned depend on who is signed in.
            phdAdo.AddInputParameter<int>("inCurrentScenarioId", CurrentUserClass.Instance.ScenarioId);
            phdAdo.AddInputParameter<int>("inCaseId", caseCaseId);
            phdAdo.AddInputParameter<int>("inGraphId", graphId);


            try
            {
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    needToReopen = true;
                }

                phdAdo.ExecuteReader();
                GraphScenarioReadRows(ref list);
                // Freshly read rows match the database, so the list starts clean.
                list.ListDirty = false;
            }
            catch (Exception ex)
            {
                throw new Exception("Read of Graph Scenarios failed.", ex);
            }
            finally
            {
                // Closes only a connection opened above, whether the read succeeded or threw.
                if (needToReopen)
                {
                    phdAdo.closeConnection();
                }
            }

        }


        /// <summary>
        /// updates a graph object with data from the current row in the database.
        /// </summary>
        /// <param name="list">list to hold the graphs being read</param>
        internal void GraphScenarioReadRows(ref phdBaseListCl<GraphScenarioStruc> list)
        {
            // One struct is reused for every row; this works only if AddFromRead keeps a copy,
            // which holds when GraphScenarioStruc is a value type.
            GraphScenarioStruc workStruct = new GraphScenarioStruc();
            while (phdAdo.Read())
            {
                fillWorkStruct(ref workStruct);
                list.AddFromRead(workStruct);
            }
        }



        /// <summary>
        /// fills a graph object from the current row on the query
        /// </summary>
        /// <param name="workStruct">graph object to hold the data from the database</param>
        protected void fillWorkStruct(ref GraphScenarioStruc workStruct)
        {
            // Positions come from GraphScenarioColId and must match the column order returned by
            // phdGrp.Load_Scenarios; reordering either side misreads columns.
            workStruct.GraphScenarioId = phdAdo.GetInt32((int)GraphScenarioColId.graphScenarioId);
            workStruct.CaseCaseId = phdAdo.GetInt32((int)GraphScenarioColId.caseCaseId);
            workStruct.GraphId = phdAdo.GetInt32((int)GraphScenarioColId.graphId);
            workStruct.CorpScenarioId = phdAdo.GetInt32((int)GraphScenarioColId.corpScenarioId);
            workStruct.CorpQualifierId = phdAdo.GetInt32((int)GraphScenarioColId.corpQualifierId);
            workStruct.IsBaseCaseProjection = phdAdo.GetInt32((int)GraphScenarioColId.isBaseCaseProj);
            // Text columns are trimmed to drop padding; a null column would make GetString throw.
            workStruct.Label = phdAdo.GetString((int)GraphScenarioColId.label).Trim();
            workStruct.Abbr = phdAdo.GetString((int)GraphScenarioColId.abbr).Trim();
            workStruct.QualifierLabel = phdAdo.GetString((int)GraphScenarioColId.qLabel).Trim();
            workStruct.QualifierAbbr = phdAdo.GetString((int)GraphScenarioColId.qAbbr).Trim();
            workStruct.CurrentScenarioId = phdAdo.GetInt32((int)GraphScenarioColId.currentScenarioId); 

            // The hasData column is compared with the qualifier id rather than read as a flag; for
            // example, hasData 3 with qualifier 3 sets HasData, while hasData 0 with qualifier 3
            // clears it.
            if (phdAdo.GetInt32((int)GraphScenarioColId.hasData) == workStruct.CorpQualifierId)
            {
                workStruct.HasData = true;
            }
            else
            {
                workStruct.HasData = false;
            }
        }


        /// <summary>
        /// Writes every cached list: deletes first, then inserts and updates. When an ado is passed
        /// it is used for this save only and the original is restored afterwards.
        /// </summary>
        internal void SaveGraphScenarioList(IPhdAdo ado = null )
        {
            IPhdAdo tmpAdo = phdAdo;
            phdBaseListCl<GraphScenarioStruc> list = null;
            GraphScenarioStruc workStruc = new GraphScenarioStruc();

            // With nothing ever loaded there is nothing to save, and the ado swap is skipped.
            if ( graphScenarioLists == null )
            {
                return;
            }

            if ( ado != null )
            {
                phdAdo = ado;
            }

            try
            {
            foreach (KeyValuePair<CaseGraphId, phdBaseListCl<GraphScenarioStruc>> dic in graphScenarioLists)
            {
                list = dic.Value;
                // Lets GraphScenList and Count reflect the list being saved; after the loop they
                // show the last list saved.
                graphScenarioList = list;
                // Deletes run before upserts, and DeleteByPk also removes the deleted rows from
                // the list, so the loop below never meets them.
                DeleteByPk(list);
                for (int i = 0; i < list.Count; i++)
                {
                    workStruc = list[i];
                    switch (workStruc.Status)
                    {
                        case RecordStatus.Insert:
                            // A new row takes the id returned from the upsert so later saves
                            // update it instead of inserting it again.
                            workStruc.GraphScenarioId = UpsertGraphScenario(ref workStruc);
                            list[i] = workStruc;
                            break;
                        case RecordStatus.Change:

                            UpsertGraphScenario(ref workStruc);
                            list[i] = workStruc;
                            break;
                        default:
                            // Rows in any other status are left untouched.
                            continue;
                    }
                }
            }

            }
            finally
            {
                // The original ado is restored even when a delete or upsert throws.
                if ( ado != null )
                {
                    phdAdo = tmpAdo;
                }
            }
        }

        /// <summary>
        /// Gathers the ids from the list's deleted records and from rows still marked DELETE into
        /// one comma separated string, for example "12, 15, 40", and removes them all in a single
        /// statement.
        /// </summary>
        private void DeleteByPk(phdBaseListCl<GraphScenarioStruc> GraphScenList)
        {

            StringBuilder workStr = new StringBuilder();
            for (int i = 0; i < GraphScenList.DeletedList.Count; i++)
            {
                if (workStr.Length > 0)
                {
                    workStr.Append(", ");
                }
                workStr.Append(GraphScenList.DeletedList[i].GraphScenarioId.ToString());
            }


            // Walks backwards so RemoveAt does not shift rows that have not been checked yet.
            for (int i = GraphScenList.Count - 1; i >= 0; i--)
            {
                if (GraphScenList[i].Status == RecordStatus.Delete)
                {
                    if (workStr.Length > 0)
                    {
                        workStr.Append(", ");
                    }
                    workStr.Append(GraphScenList[i].GraphScenarioId.ToString());
                    GraphScenList.RemoveAt(i);

                }
            }

            // With no ids there is no statement, so an empty delete is never sent.
            if (workStr.Length > 0)
            {
                phdAdo.clearParameters();
                phdAdo.CmdType = CommandType.Text;
                // The ids go in as one parameter and are split on commas by dbo.DelimitedSplit, so
                // every id must be a plain integer.
                phdAdo.AddInputParameter<string>("idStr", workStr.ToString());
                phdAdo.CmdText =
@"delete from phdGrp.scenario
          from phdGrp.scenario t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.GraphScenarioId; ";
                phdAdo.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts or updates one row and returns the output id; the row's status is reset to
        /// DEFAULT so a second save does not write it again.
        /// </summary>
        private int UpsertGraphScenario(ref GraphScenarioStruc struc)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inGraphScenarioId", struc.GraphScenarioId);
            phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseCaseId);
            phdAdo.AddInputParameter<int>("inGraphId", struc.GraphId);
            phdAdo.AddInputParameter<int>("inCorpScenarioId", struc.CorpScenarioId);
            phdAdo.AddInputParameter<int>("inCorpQualifierId", struc.CorpQualifierId);
            phdAdo.AddInputParameter<int>("inIsBaseCaseProjection", struc.IsBaseCaseProjection);
            // The current user's scenario id is sent in place of the struct's CurrentScenarioId.
            phdAdo.AddInputParameter<int>("inCurrentScenarioId", CurrentUserClass.Instance.ScenarioId);
            phdAdo.AddOutputParameter<int>("outAutoId");

            // The 6 is passed through to ExecuteNonQueryOut unchanged.
            int result = phdAdo.ExecuteNonQueryOut("phdGrp.Upsert_GraphScenario", CommandType.StoredProcedure, 6);

            struc.Status = RecordStatus.Clean;
            return result;
        }
    }
}
