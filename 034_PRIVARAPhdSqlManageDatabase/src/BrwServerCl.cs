using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.SmoAccess;

namespace PRIVARA.PhdSql.ManageDatabase
{
  /// <summary>
  /// Manage SQL server browsing operations
  /// </summary>
  public class BrwServerCl
  {
    string srvName;
    string dbName;

    /// <summary>
    /// Database used for browing
    /// </summary>
    /// <param name="srvName">Server name</param>
    /// <param name="dbName">Database name</param>
    public BrwServerCl(string srvName, string dbName)
    {
      this.srvName = srvName;
      this.dbName = dbName;
    }

    /// <summary>
    /// Get the names of the available SQL servers
    /// </summary>
    /// <returns></returns>
    public static List<string> GetServers()
    {
      // When no server is found the list gets a single message entry, so callers never receive an
      // empty list.
      List<string> servers = PhdSmoBrowser.GetSqlServers(false);
      if ((servers.Count <= 0))
      {
        servers.Add("No Servers found.");
      }
      return servers;
    }

    public List<string> GetDatabases(string srvName)
    {
      // The browser is built with an empty database name because only the server is needed to list
      // its databases.
      return new PhdSmoBrowser(srvName, "").GetDatabases(true);
    }

  }
}
