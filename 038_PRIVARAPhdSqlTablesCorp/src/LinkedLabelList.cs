/*
 * Collects parent and child label pairs and sends each pair to the stored procedure
 * corp.AddCasesNewLink, in the order the pairs were added. The list is not cleared after
 * processing, so Clear is needed before reuse to avoid sending the same pairs again.
 */
using System.Collections.Generic;
using System.Data;

using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp {
   class LinkedLabelCl {
      internal string parentLabel { get; set; }
      internal string childLabel { get; set; }
   }

   class LinkedLabelList {
      private List<LinkedLabelCl> scenList;

      internal LinkedLabelList() {
         scenList = new List<LinkedLabelCl>();
      }

      internal void Clear() {
         scenList.Clear();
      }

      internal int Count {
         get {
            if (scenList != null) { return scenList.Count; }
            return 0;
         }
      }

      internal void addScenarios(string pLabel, string cLabel) {
         LinkedLabelCl tmpSc = new LinkedLabelCl();
         tmpSc.parentLabel = pLabel;
         tmpSc.childLabel = cLabel;
         scenList.Add(tmpSc);
      }

      /// <summary>
      /// Command type and text are set once before the loop, and each pass resets only the
      /// parameters. An empty list executes nothing, and the caller supplies an ado whose
      /// connection is ready.
      /// </summary>
      internal void ProcessNewLinks(IPhdAdo ado) {
         ado.CmdType = CommandType.StoredProcedure;
         ado.CmdText = "corp.AddCasesNewLink";
         for (int i = 0; i < scenList.Count; i++) {
            ado.clearParameters();
            ado.AddInputParameter<string>("inParentLabel", scenList[i].parentLabel);
            ado.AddInputParameter<string>("inChildLabel", scenList[i].childLabel);
            ado.ExecuteNonQuery();
         }
      }
   }
}
