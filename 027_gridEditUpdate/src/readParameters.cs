using System;
using System.Data;
using System.Data.SqlClient;

namespace gridEditUpdate
{
    /// <summary>
    /// Adds the parameters the grid edit commands share to the command given to the constructor.
    /// </summary>
    public class readParameters
    {
        private SqlCommand cmd;

        public readParameters(SqlCommand cmd)
        {
            this.cmd = cmd;
        }

        public void AddCaseIdParam(int caseId)
        {
            cmd.Parameters.AddWithValue("@inCaseId", caseId);
        }

        public void AddQualiferIdParam(int qualId)
        {
            cmd.Parameters.AddWithValue("@inQualId", qualId);
        }

        /// <summary>
        /// Adds the int output parameter last, so callers read it at Parameters.Count - 1.
        /// </summary>
        public void AddOutputParameter()
        {
            SqlParameter param = cmd.CreateParameter();
            param.ParameterName = "@outAutoId";
            param.DbType = DbType.Int32;
            param.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(param);
        }
    }

    /// <summary>
    /// Builds the select of every column of a staged grid edit table, in table order, for the rows
    /// of one case (parameter @inCaseId).
    /// </summary>
    public class UpdSelectStatment
    {
        public string selectStatement { get; private set; }

        /// <summary>
        /// False when the table has no columns or the read fails. Opens the connection only if it
        /// is closed, and then closes it.
        /// </summary>
        public bool buildSelectStatment(SqlCommand cmd, SqlConnection conn, string tableName)
        {
            bool success = true;
            bool opened = false;
            System.Text.StringBuilder cols = new System.Text.StringBuilder();

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inTableName", tableName);
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = @"select c.name
          from sys.columns c
          where c.object_id = object_id(@inTableName)
          order by c.column_id; ";
            try
            {
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                    opened = true;
                }
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (cols.Length > 0)
                        {
                            cols.Append(", ");
                        }
                        cols.Append("[" + reader.GetString(0).Replace("]", "]]") + "]");
                    }
                }
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                if (opened && conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            if (cols.Length == 0)
            {
                return false;
            }
            selectStatement = "select " + cols.ToString() + "\r\n       from " + tableName +
                " gei\r\n       where gei.[Case Id] = @inCaseId; ";
            return success;
        }
    }
}
