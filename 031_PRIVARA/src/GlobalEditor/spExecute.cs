/*
 * Runs one stored procedure or command for the global editor through a single static data-access
 * object. Calls must come in order: createDataAccess builds the object and may add a table-name
 * parameter, then addDefaultParameters adds the user and app ids if wanted, then executeSpCall
 * runs the command. executeSpCall always destroys the object and sets it back to null, so every
 * later call needs a fresh createDataAccess first. Because the state is static, overlapping calls
 * from different threads share one object.
 */
using System;
using System.Data;

using PRIVARA.Constants;
using phdCon = PRIVARA.PhdSql.CreateDal.phdSqlDalCl;
using pDal = PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.GlobalEditor {
    public static class spExecute {
        static pDal.IPhdAdo adoInstance = null;
        static string DalLabel = null;

        public static pDal.IPhdAdo ado => adoInstance;

        /// <summary>
        /// An empty tableName, the default, adds no tName parameter.
        /// </summary>
        public static void createDataAccess(string label, string tableName = "") {
            PhdSqlConnStrCl connStrClass = phdCon.GetDefaultConnStr();
            DalLabel = label;
            adoInstance = phdCon.CreatePhdSqlDal(DalLabel, connStrClass);
            adoInstance.clearParameters();

            if (tableName != string.Empty) {
                ado.AddInputParameter("tName", tableName);
            }
        }

        public static void executeSpCall(string spName, CommandType cmdType = CommandType.StoredProcedure, bool useTransaction = true) {
            adoInstance.CmdType = cmdType;
            adoInstance.CmdText = spName;

            try {
                // A transaction begins only if this call opened the connection itself.
                if (adoInstance.State != ConnectionState.Open) {
                    adoInstance.openConnection();
                    if (useTransaction) {
                        adoInstance.BeginTransaction();
                    }
                }
                adoInstance.AsyncNonQuery();
            }
            catch (Exception ex) {
                // The error flag is set before the finally block ends the transaction, so
                // EndTransaction sees that the command failed.
                adoInstance.TransactionError = true;
                throw new Exception("Update Global Editor failed.", ex);
            }
            finally {
                if (useTransaction) {
                    adoInstance.EndTransaction();
                }

                if (adoInstance.State != ConnectionState.Closed) {
                    adoInstance.closeConnection();
                }

                phdCon.DestroyPhdSqlDal(DalLabel);
                adoInstance = null;
            }
        }

        /// <summary>
        /// Uses ado, so it must run after createDataAccess and before executeSpCall, which sets
        /// that object back to null.
        /// </summary>
        public static void addDefaultParameters(int userId) {
            ado.AddInputParameter("@inUserId", userId);
            ado.AddInputParameter("@inAppId", pDal.TableIdCl.AppId);
        }


    }
}
