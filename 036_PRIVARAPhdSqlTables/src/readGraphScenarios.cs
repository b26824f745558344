/*
 * Groups scenario rows into one list per case and graph pair. Rows are read in order, and each
 * time the pair in columns 1 and 2 changes, a new list is created and added to the caller's
 * dictionary under a new CaseGraphId. Every row is then filled and appended to the current list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class readGraphScenarios
    {
        public void ReadScenarioList(IPhdAdo phdAdo, ref SortedDictionary<CaseGraphId, phdBaseListCl<GraphScenarioStruc>> scenarioLists)
        {
            GraphScenarioReadRows(phdAdo, ref scenarioLists);
        }

        private void GraphScenarioReadRows(IPhdAdo phdAdo, ref SortedDictionary<CaseGraphId, phdBaseListCl<GraphScenarioStruc>> scenarioLists)
        {
            GraphScenarioStruc graphScenarioStruc = new GraphScenarioStruc();
            CaseGraphId caseGraphId;
            int caseCaseId;
            // Starting at -1 makes the first row always open a new group.
            int caseCaseIdWorking = -1;
            int graphId;
            int graphIdWorking = -1;
            phdBaseListCl<GraphScenarioStruc> scenarioList = null;
            while (phdAdo.Read())
            {
                caseCaseId = phdAdo.GetInt32(1);
                graphId = phdAdo.GetInt32(2);
                if (caseCaseId != caseCaseIdWorking || graphId != graphIdWorking)     //need to load a new graph
                {
                    scenarioList = new phdBaseListCl<GraphScenarioStruc>();
                    caseGraphId = new CaseGraphId(caseCaseId, graphId);
                    // SortedDictionary.Add throws when the key already exists, so each pair's rows
                    // must be contiguous and not already present in the dictionary, which is
                    // neither created nor cleared here.
                    scenarioLists.Add(caseGraphId, scenarioList);
                    caseCaseIdWorking = caseCaseId;
                    graphIdWorking = graphId;
                }
                fillWorkStruct(phdAdo, ref graphScenarioStruc);
                scenarioList.AddFromRead(graphScenarioStruc);
            }
        }

        /// <summary>
        /// Fills the fields of the passed struct from fixed ordinals. HasData is true when column
        /// 11 equals the qualifier id from column 4; for example, 12 and 12 give true, while 0 and
        /// 12 give false.
        /// </summary>
        protected void fillWorkStruct(IPhdAdo phdAdo, ref GraphScenarioStruc workStruct)
        {
            workStruct.GraphScenarioId = phdAdo.GetInt32(0);
            workStruct.CaseCaseId = phdAdo.GetInt32(1);
            workStruct.GraphId = phdAdo.GetInt32(2);
            workStruct.CorpScenarioId = phdAdo.GetInt32(3);
            workStruct.CorpQualifierId = phdAdo.GetInt32(4);
            workStruct.IsBaseCaseProjection = phdAdo.GetInt32(5);
            workStruct.Label = phdAdo.GetString(7).Trim();
            workStruct.Abbr = phdAdo.GetString(8).Trim();
            workStruct.QualifierLabel = phdAdo.GetString(9).Trim();
            workStruct.QualifierAbbr = phdAdo.GetString(10).Trim();
            workStruct.CurrentScenarioId = phdAdo.GetInt32(6);
            if (phdAdo.GetInt32(11) == workStruct.CorpQualifierId)
            { 
                workStruct.HasData = true;
            }
            else
            {
                workStruct.HasData = false;
            }
        }
    }
}
