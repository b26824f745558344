using PRIVARA.Constants;

namespace PRIVARA.PhdSql.ManageDatabase
{
  /// <summary>
  /// Holds the connection to one server and database for the checks run before an upgrade.
  /// prefix is passed on to the connection settings, as PhdSqlConnStrCl takes it.
  /// </summary>
  public class DatabaseManager
  {
    PhdSqlConnStrCl connStr;

    public DatabaseManager(string srvName, string dbName, bool prefix = true)
    {
      connStr = new PhdSqlConnStrCl(srvName, dbName, prefix);
    }

    public DatabaseManager(string srvName, string dbName, string userId, string pw, bool prefix = true, bool integratedSecurity = false)
    {
      connStr = new PhdSqlConnStrCl(srvName, dbName, userId, pw, prefix);
      connStr.IntegratedSecurity = integratedSecurity;
    }

    /// <summary>
    /// True when the other databases of the instance, the support databases, are all present.
    /// </summary>
    public bool CheckForOthers()
    {
      return new DatabasePresence(connStr).checkForSupportDatabases().Count == 0;
    }
  }
}
