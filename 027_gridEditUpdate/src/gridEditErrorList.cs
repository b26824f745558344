/*
 * Gathers grid-edit errors in memory through AddError and writes them out in one pass with
 * WriteErrors, which runs a stored procedure once per error over the shared command and
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace gridEditUpdate
{
    public class gridEditErrorList
    {
        #region Members
        private List<gridEditError> errors;

        private SqlCommand cmd;

        private SqlConnection conn;

        private Guid tGuid;

        private int userId;
        #endregion

        public gridEditErrorList(SqlCommand cmd, SqlConnection conn, Guid tGuid, int userId)
        {

            errors = new List<gridEditError>();
            this.cmd = cmd;
            this.conn = conn;
            this.tGuid = tGuid;
            this.userId = userId;
        }
        public void Clear()
        {
            errors.Clear();
        }
        public void AddError(int caseId, string textMsg)
        {
            gridEditError tError = new gridEditError();

            tError.caseId = caseId;
            tError.errorMsg = textMsg;
            errors.Add(tError);
        }
        public void WriteErrors()
        {
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "glbEdit.insertErrorLog";
            // The command is shared with other classes, so any parameters left from an earlier
            // call are dropped before this procedure's four are added.
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inGuid", PRIVARA.PhdSql.Framework.Dal.TableIdCl.AppId);
            cmd.Parameters.AddWithValue("@inUserId", userId);
            // Case id and message are only placeholders. The loop overwrites them by position, so
            // indices 2 and 3 depend on the order these parameters are added.
            cmd.Parameters.AddWithValue("@inCaseId", 0);
            cmd.Parameters.AddWithValue("@inErrMsg", "");

            // The connection is opened and closed even when the list is empty, in which case no
            // rows are written.
            conn.Open();

            for (int i=0;i<errors.Count;i++)
            {
                cmd.Parameters[2].Value = errors[i].caseId;
                cmd.Parameters[3].Value = errors[i].errorMsg;
                cmd.ExecuteNonQuery();
            }
            conn.Close();
        }


    }
}
