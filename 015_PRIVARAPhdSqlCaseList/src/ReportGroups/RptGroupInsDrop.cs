/*
 * Calls one of two stored procedures with project, scenario and report group ids and a table name.
 * Both calls share one data-access object, created in the constructor and removed from TableIdCl's
 * list by the finalizer.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    public class RptGroupInsDrop
    {
        /// <summary>
        /// Shared by both methods, so each call clears its parameters before adding new ones.
        /// </summary>
        IPhdAdo ado;
        
        public RptGroupInsDrop()
        {
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "RptGroupInsDrop");
        }
        ~RptGroupInsDrop()
        {
            TableIdCl.removeFromList(ado);
        }
        public void InsertGroupChildren(int projId, int scenId, int reportGrpId, int parentCaseId, string tableName)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inProjId", projId);
            ado.AddInputParameter<int>("inScenId", scenId);
            ado.AddInputParameter<int>("inreportGrpId", reportGrpId);
            ado.AddInputParameter<int>("inParentCaseId", parentCaseId);
            ado.AddInputParameter<string>("inTableName", tableName);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "groups.Upsert_ChildCasesFromRg"; 
            try
            {
                // A connection and transaction are started only when the connection is not already
                // open; otherwise the call runs on the existing one.
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    ado.BeginTransaction();
                }
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // The error flag is set before finally calls EndTransaction.
                ado.TransactionError = true;
                throw new Exception("Insert of child groups cases failed.",e);
            }
            finally
            {
                // Ends the transaction and closes the connection whenever it is not closed,
                // including a connection that was already open before the call.
                if (ado.State != ConnectionState.Closed)
                {
                    ado.EndTransaction();
                    ado.closeConnection();
                }
            }
        }
        
        public void InsertGlbEditCase(int projId, int scenId, int reportGrpId, string tName)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inProjId", projId);
            ado.AddInputParameter<int>("inScenId", scenId);
            ado.AddInputParameter<int>("inreportGroupId", reportGrpId);
            ado.AddInputParameter<string>("inEditorTableName", tName);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.Ins_CasesFromRg";
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    ado.BeginTransaction();
                }
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ado.TransactionError = true;
                throw new Exception("Insert of child groups cases failed.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.EndTransaction();
                    ado.closeConnection();
                }
            }
        }
    }
}
