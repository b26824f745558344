/*
 * Runs two stored procedures that add and remove global edit locks tied to TableIdCl.AppId. Both
 * static methods share one lazily created data access object. Each call clears parameters, opens
 * the connection and executes. It closes the connection in finally and rewraps any failure with a
 * fixed message.
 */
using System;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Base
{
    public static class globalCaseLocks
    {
        private static IPhdAdo ado;

        public static void AddGlobalLocks(string tName)
        {
            // Created on the first call to either method; later calls reuse it.
            if (ado == null)
            {
                ado = phdSqlDalCl.CreatePhdSqlDal(true, "");
            }

            // The shared object still holds the previous call's parameters, so they are cleared
            // first.
            ado.clearParameters();
            ado.AddInputParameter("tName", tName);
            ado.AddInputParameter("inGuid", TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdUser.LockGlobalEditCases";
            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to add cases to the Global Locks.", ex);
            }
            finally
            {
                // Closes whenever the state is not Closed, including after a failed execute.
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        public static void removeGlobalLocks()
        {
            if (ado == null)
            {
                ado = phdSqlDalCl.CreatePhdSqlDal(true, "");
            }

            ado.clearParameters();
            ado.AddInputParameter("inGuid", TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdUser.RemoveLockedGlobalEditCases";
            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to add cases to the Global Locks.", ex);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }
    }
}
