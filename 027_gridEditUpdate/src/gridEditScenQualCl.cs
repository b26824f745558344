/*
 * Runs scenario and qualifier queries through a command and connection that are passed in and can
 * be shared with other callers. Each method first resets the command text, type and parameters, so
 * earlier settings never carry over. isScenarioMember always opens and closes the connection
 * itself. getCurrentQualifier opens it only if it is not already open and closes only what it
 * opened, so it also works inside a caller's open connection. UpdateQualifiers never opens the
 * connection, so the caller must open it first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace gridEditUpdate
{
    public class gridEditScenQualCl
    {
        #region Members

        private SqlCommand cmd;

        private SqlConnection conn;
        #endregion
        public gridEditScenQualCl(SqlCommand cmd, SqlConnection conn)
        {
            this.cmd = cmd;
            this.conn = conn;

        }

        /// <summary>
        /// Check to see if the Case is a member of the Scenario
        /// </summary>
        /// <param name="scenId"></param>
        /// <param name="caseId"></param>
        /// <returns></returns>
        public bool isScenarioMember(int scenId, int caseId)
        {
            // The result stays true unless the count is zero or the query throws. A database error
            // therefore reads the same as "not a member".
            bool tStatus = true;

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inScenId", scenId);
            cmd.Parameters.AddWithValue("@inCaseId", caseId);
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = @"select count(*)
          from Cases.Scenario cs 
          where cs.ProjProjectId = 1 and 
                cs.CorpScenarioId = @inScenId and 
          	    cs.CaseCaseId = @inCaseId and 
          	    cs.Deleted = 0; ";
            try
            {
                conn.Open();
                // count(*) comes back as an int. For example, a count of 0 gives false and a count
                // of 1 gives true.
                if ((int)cmd.ExecuteScalar() <= 0) tStatus = false;
            }
            catch (Exception) { tStatus = false; }
            finally { conn.Close(); }
            return tStatus;
        }
        /// <summary>
        /// Get the current qulifier Id for a particular qualifier
        /// </summary>
        /// <param name="scenId"></param>
        /// <param name="typeLabel"></param>
        /// <param name="currentQualId">exits with current value</param>
        /// <returns></returns>
        public bool getCurrentQualifier(int scenId, string typeLabel,out int currentQualId)
        {
            bool tStatus = true;
            bool closeConn = false;
            cmd.CommandType = CommandType.Text;
            // Top 1 with the sequence ordering returns the qualifier of this type that has the
            // lowest QualifierSequence for the scenario.
            cmd.CommandText = @"select top 1 csql.CorpQualifierId
          from Corp.ScenarioQualifierLink csql
          where CorpScenarioId = @inScenId and CorpQualifierTypeId = dbo.GetQualifierTypeIdByLabel(@inLabel)
          order by CorpScenarioId, CorpQualifierTypeId, QualifierSequence";
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inScenId", scenId);
            cmd.Parameters.AddWithValue("@inLabel", typeLabel);
            // Set before the try so that -1 is what the caller gets when the query fails.
            currentQualId = -1;
            try
            {
                if  (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                    // Remembers that this call opened the connection, so the finally block closes
                    // only a connection it opened.
                    closeConn = true;
                }
                // If no row matches, ExecuteScalar returns null and the cast throws. The catch
                // then returns false, with currentQualId still -1.
                currentQualId = (int)cmd.ExecuteScalar();
            }
            catch (Exception) { tStatus = false; }
            finally { if ((closeConn) && (conn.State != ConnectionState.Closed)) conn.Close(); }

            return tStatus;
        }
        public bool UpdateQualifiers(int scenId,int caseId,string typeLabel,int qualId)
        {
            bool tStatus = true;

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = @"QualWd.Update_CaseQualifierWithData";
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inScenId", scenId);
            cmd.Parameters.AddWithValue("@inCaseId", caseId);
            cmd.Parameters.AddWithValue("@inQualTypeLabel", typeLabel);
            cmd.Parameters.AddWithValue("@inQualId", qualId);
            // There is no try here, so a failure throws to the caller. When the method does
            // return, it always returns true.
            cmd.ExecuteNonQuery();
            return tStatus;
        }
    }
}
