/*
 * Supplies a SQL Server global temporary table name, plus a per-database variant that appends the
 * database name.
 */
using System.Data.SqlClient;

using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Framework.Dal {
  public static class SingleUserTest {
    public const string TableName = "##PhdSingleUser";
    public static string MakeGlobalTableName(string dbName) {
      return "##PhdSingleUser_" + dbName;
    }
  }
}
