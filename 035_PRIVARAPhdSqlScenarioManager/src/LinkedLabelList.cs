/*
 * Collects parent/child scenario label pairs and replays them against the database.
 * ProcessNewLinks runs corp.AddCasesNewLink once per pair on the caller's data-access object.
 */
using System.Collections.Generic;
using System.Data;

using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.ScenarioManager
{
    internal class LinkedLabelCl
    {
        internal string parentLabel { get; set; }
        internal string childLabel { get; set; }

    }
    internal class LinkedLabelList
    {
        private List<LinkedLabelCl> scenList;
        internal LinkedLabelList()
        {
            scenList = new List<LinkedLabelCl>();
        }

        internal void Clear()
        {
            scenList.Clear();
        }

        internal int Count
        {
            get
            {
                // Reports 0 instead of failing if the list is null, though the constructor always
                // creates it.
                if(scenList != null)
                {
                    return scenList.Count;
                }
                return 0;
            }
        }
        
        internal void addScenarios(string pLabel, string cLabel)
        {
            LinkedLabelCl newLLabel = new LinkedLabelCl();
            newLLabel.parentLabel = pLabel;
            newLLabel.childLabel = cLabel;
            scenList.Add(newLLabel);
        }

        internal void ProcessNewLinks(IPhdAdo ado)
        {
            // Command type and text are set once, and parameters are cleared before each pair so
            // only that pair's two labels are sent. An empty list executes nothing. The caller
            // owns the connection.
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.AddCasesNewLink"; 
            
            for (int i = 0; i < scenList.Count; i++)
            {
                ado.clearParameters();
                ado.AddInputParameter<string>("inParentLabel", scenList[i].parentLabel);
                ado.AddInputParameter<string>("inChildLabel", scenList[i].childLabel);
                ado.ExecuteNonQuery();
            }
        }


    }
}
