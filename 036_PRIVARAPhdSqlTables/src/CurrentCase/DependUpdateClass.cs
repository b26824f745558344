/*
 * Calls groups.updateDependGuid for a scenario with a fixed dependency type string, "Link Date" or
 * "Group".
 */
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public static class DependUpdateClass
    {        
        public static void UpdateLinkDateGuid(IPhdAdo ado, int scenId)
        {
            WriteIt(ado, scenId, "Link Date");
        }
        public static void UpdateGroupGuid(IPhdAdo ado, int scenId)
        {
            WriteIt(ado, scenId, "Group");
        }
        /// <summary>
        /// Opens and closes no connection itself, so connection state is left to the caller.
        /// </summary>
        private static void WriteIt(IPhdAdo ado, int scenId, string dependType)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", scenId);
            ado.AddInputParameter<string>("inTypeOf", dependType);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText ="groups.updateDependGuid";
            ado.ExecuteNonQuery();
        }
    }
    
}
