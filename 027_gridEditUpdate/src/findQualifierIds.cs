/*
 * Looks up qualifier ids for a scenario through a caller-supplied command and connection.
 * Investment data comes from a stored procedure's return status, and ownership comes from the
 * first qualifier linked to the scenario. Both lookups rebuild the command's parameters, open the
 * connection only if it is not open, and close it only if they opened it, so a caller's open
 * connection survives. Both yield 0 when the database gives NULL; only the ownership lookup also
 * swallows exceptions and returns 0.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace gridEditUpdate
{
  public class findQualifierIds
  {
    public findQualifierIds()
    {
    }

    /// <summary>
    /// Thin wrapper that returns the investment lookup through an out parameter.
    /// </summary>
    public void findInvestmentQualifiers(SqlCommand cmd, SqlConnection conn, int scenId, int caseId, out int hasData)
    {
      hasData = findInvestmentHasDataQualifier(cmd, conn, scenId, caseId);
    }
    public int findInvestmentHasDataQualifier(SqlCommand cmd, SqlConnection conn, int scenId, int caseId)
    {
      SqlParameter parm;

      int hasData = 0;
      bool openedConnection = false;

      cmd.Parameters.Clear();
      cmd.Parameters.AddWithValue("inScenId", scenId);
      cmd.Parameters.AddWithValue("inCaseId", caseId);
      cmd.Parameters.AddWithValue("QualType", "Investments");
      // parameter for the output value
      parm = cmd.CreateParameter();
      parm.DbType = DbType.Int32;
      // ReturnValue captures the procedure's RETURN status. It is the fourth parameter added,
      // hence Parameters[3] below.
      parm.Direction = ParameterDirection.ReturnValue;
      parm.ParameterName = "@retv";
      cmd.Parameters.Add(parm);

      cmd.CommandType = CommandType.StoredProcedure;
      cmd.CommandText = "dbo.get_QualifierWD";
      if (conn.State != ConnectionState.Open)
      {
        conn.Open();
        openedConnection = true;
      }
      cmd.ExecuteNonQuery();
      // A NULL status leaves hasData at 0.
      if (cmd.Parameters[3].Value != DBNull.Value)
      {
        hasData = (int)cmd.Parameters[3].Value;
      }
      if (conn.State != ConnectionState.Closed)
      {
        if (openedConnection)
        {
          conn.Close();
        }
      }

      return hasData;
    }
    public int findCurrentOwnershipQualifier(SqlCommand cmd, SqlConnection conn, int scenId, int caseId)
    {
      SqlParameter parm;

      int ownershipId = 0;
      bool openedConnection = false;

      cmd.Parameters.Clear();
      cmd.Parameters.AddWithValue("inScenId", scenId);
      // The SQL converts this label to a type id through dbo.GetQualifierTypeIdByLabel.
      cmd.Parameters.AddWithValue("QualType", "Ownership");
      // parameter for the output value
      parm = cmd.CreateParameter();
      parm.DbType = DbType.Int32;
      parm.Direction = ParameterDirection.Output;
      parm.ParameterName = "@outOwnershipId";
      cmd.Parameters.Add(parm);

      cmd.CommandType = CommandType.Text;
      // With the order by, top 1 picks the lowest QualifierSequence. If nothing matches, the
      // output parameter stays NULL.
      cmd.CommandText = @"select top 1 @outOwnershipId = csql.CorpQualifierId 
          from Corp.ScenarioQualifierLink csql
          where CorpScenarioId = @inScenId and CorpQualifierTypeId = dbo.GetQualifierTypeIdByLabel(@QualType)
          order by CorpScenarioId, CorpQualifierTypeId, QualifierSequence; ";
      try
      {
        if (conn.State != ConnectionState.Open)
        {
          conn.Open();
          openedConnection = true;
        }
        cmd.ExecuteNonQuery();
        // The output parameter is the third one added, so its index is 2.
        if (cmd.Parameters[2].Value != DBNull.Value)
        {
          ownershipId = (int)cmd.Parameters[2].Value;
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          if (openedConnection)
          {
            conn.Close();
          }
        }
      }

      // Returns 0 when no row matches, when the value is NULL, or when any exception was swallowed
      // above.
      return ownershipId;
    }

  }
}
