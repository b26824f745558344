/*
 * Upserts one link date for a case through the Corp.Upsert_LinkDate stored procedure, using a
 * SqlCommand the caller supplies, and returns the new link date id. The date string is parsed with
 * the current culture and the time is always sent as "00:00". The id comes back through an output
 * parameter; -2 means the call threw.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace gridEditUpdate

{
   public class gridInserts
   {
      /// <summary>
      /// Shared with the caller, so its parameters, command type and text are overwritten on each
      /// call.
      /// </summary>
      SqlCommand cmd;

      public gridInserts(SqlCommand cmd)
      {
         this.cmd = cmd;
      }

      public int InsertLinkDate(int ld_caseCaseId, string LinkDate, int ld_LinkType, int ld_Offset, int ld_ProductId,
                                int ld_LinkSegment, double ld_CumVal)
      {
         int status;
         int linkDateId = -1;
         readParameters parameters = new readParameters(cmd);
         cmd.Parameters.Clear();
         // A string that does not parse throws here, before the try, so the caller gets the
         // exception rather than -2.
         DateTime linkDate = DateTime.Parse(LinkDate, CultureInfo.CurrentCulture);

         cmd.Parameters.AddWithValue("@inCorpLinkDateId", -1);
         cmd.Parameters.AddWithValue("@inCaseCaseId", ld_caseCaseId);
         cmd.Parameters.AddWithValue("@inLinkDate", linkDate);
         cmd.Parameters.AddWithValue("@inLinkTime", "00:00");
         cmd.Parameters.AddWithValue("@inLinkType", ld_LinkType);
         cmd.Parameters.AddWithValue("@inOffset", ld_Offset);
         cmd.Parameters.AddWithValue("@inCorpProductId", ld_ProductId);
         cmd.Parameters.AddWithValue("@inLinkSegment", ld_LinkSegment);
         cmd.Parameters.AddWithValue("@inCumVal", ld_CumVal);
         cmd.Parameters.AddWithValue("@inTypeOf", 0);
         parameters.AddOutputParameter();
         // Index of the last parameter, the one AddOutputParameter has just appended; the
         // procedure's result is read from it after execution.
         status = cmd.Parameters.Count - 1;

         cmd.CommandType = CommandType.StoredProcedure;
         cmd.CommandText = "Corp.Upsert_LinkDate";
         try
         {
            cmd.ExecuteNonQuery();
            // The cast throws if the output value is not an int, and the catch then turns that
            // into -2 as well.
            linkDateId = (int)cmd.Parameters[status].Value;
         }
         catch (Exception)
         {
            linkDateId = -2;
         }

         return linkDateId;
      }
   }
}
