/*
 * Finds SQL Server instances and their Phd databases, reports version strings for an instance's
 * support databases or for a single database, and creates support databases that are missing.
 * Results come back as strings: a version, or a status code such as "0" for a missing database,
 * "-1" for an invalid server, "-2" for the invalidDatabase code, "-3" for other connection
 * failures, "-4" for leftover data files and "-5" for failed creation. getInstanceVersionNumber
 * first tests the connection with checkServerName, then readInstanceVersion checks for the support
 * databases, handles missing ones and returns the oldest version among their PhdVersion tables.
 * Error messages accumulate in errorList across calls and are not cleared here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Data;
using System.Data.SqlClient;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.ManageDatabase
{
  public class srvNameVersion
  {
    /// <summary>
    /// Set by anyOldlDbFiles; its MdfPath and LdfPath hold the file paths found by the most recent
    /// check.
    /// </summary>
    protected DatabasePresence dbPrecence;

    private List<string> versionNumberQueries;
    /// <summary>
    /// Ends in "from " so a table name from versionNumberQueries, aliased pv, can be appended; each
    /// row is "major.minor.build.prerelease" with the first three parts right-trimmed.
    /// </summary>
    private const string instanceVersionQuery = "select rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber) + '.' + pv.PreReleaseNumber\r\n        from ";
    private const string databaseVersionQuery = 
      "select rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber) + '.' + pv.PreReleaseNumber\r\n" +
      "        from dbo.PhdVersion pv";
    private const string invalidSrvName  = "Invalid Server or Instance Name.";
    private const string invalidServer   = "-1";
    private const string invalidDatabase = "-2";
    private const string missingDatabase = "0";

    private const string instanceVersionDb = "PhdReports";

    /// <summary>
    /// Created on first use by createMissing or anyOldlDbFiles and only ever appended to.
    /// </summary>
    public List<string> errorList;

    private List<string> dbnameList;
    /// <summary>
    /// #type# becomes MDF or LDF and #srvPath# the file path reported by DatabasePresence.
    /// </summary>
    private string mdfLdfErrorMsg = "An #type# file was found in the directory used by the Server, this file must be removed before the database can be created. The file name is #srvPath#.";

    /// <summary>
    /// Each versionNumberQueries entry is a three-part table name with alias pv, appended after
    /// "from " in getOldestVersionNumber.
    /// </summary>
    public srvNameVersion()
    {
      versionNumberQueries = new List<string>();
      versionNumberQueries.Add("PhdReports.PhdRpt.PhdVersion pv");
      versionNumberQueries.Add("PhdDefaults.Defaults.PhdVersion pv");
      versionNumberQueries.Add("PhdRules.Imp.PhdVersion pv");
      versionNumberQueries.Add("PhdUsers.PhdUser.PhdVersion pv");

      dbnameList = new List<string>();
      dbnameList.Add("PhdUsers");
      dbnameList.Add("PhdRules");
      dbnameList.Add("PhdDefaults");
      dbnameList.Add(instanceVersionDb);
    }

    public List<PhdServerCl> readServerNames(bool readDatabaseNames = true)
    {
      return PhdSmoBrowser.GetSqlServerAndVersion(false);
    }

    /// <summary>
    /// Clears or creates srv.Databases, connects through SMO with Windows or SQL login depending on
    /// srv.IntegratedSecurity, and lets ReadDatabaseNamesList append the matching names.
    /// </summary>
    public bool readDatabaseNames(PhdServerCl srv, bool onlyPhd = true)
    {
      bool retFlag = true;
      Server s;
      ServerConnection sc;

      if (srv.Databases == null)
        srv.Databases = new List<PhdDatabaseCl>();
      else
        srv.Databases.Clear();

      if (srv.IntegratedSecurity)
        sc = new ServerConnection(srv.Label);
      else
        sc = new ServerConnection(srv.Label, srv.UserId, srv.Password);
      s = new Server(sc);

      if (s == null)
      {
        srv.Label = invalidSrvName;
        srv.Version = string.Empty;
        retFlag = false;
      }
      else
        fillDatabaseName(s, srv, onlyPhd);

      return retFlag;
    }

    /// <summary>
    /// Queries master's sys.databases directly through a DAL registered as "serverTest", which is
    /// destroyed once the names are read. srv.Databases is replaced with a new list rather than
    /// cleared.
    /// </summary>
    public bool readDatabaseNames(PhdServerCl srv, string userId, string pw, bool onlyPhd = true)
    {
      bool retFlag = true;
      IPhdAdo sqlCmd;
      PhdSqlConnStrCl conStr;
      PhdDatabaseCl db;
      conStr = new PhdSqlConnStrCl();
      conStr.SrvLabel = srv.Label;
      conStr.DataBaseLabel = "master";
      conStr.IntegratedSecurity = false;
      conStr.UserName = userId;
      conStr.PassW = pw;

      sqlCmd = phdSqlDalCl.CreatePhdSqlDal("serverTest", conStr); 
      sqlCmd.clearParameters();
      sqlCmd.CmdType = CommandType.Text;
      // The brackets make the underscore literal, so only names starting with Phd followed by an
      // underscore match; whether case matters depends on the server collation.
      sqlCmd.CmdText = "select d.name\r\n" +
                       "         from sys.databases d\r\n" +
                       "         where d.name like('Phd[_]%');";
      sqlCmd.openConnection();
      sqlCmd.ExecuteReader();
      srv.Databases = new List<PhdDatabaseCl>();
      while (sqlCmd.Read())
      {
        db = new PhdDatabaseCl();
        db.Label = sqlCmd.GetString(0).Trim();
        srv.Databases.Add(db);
      }
      sqlCmd.closeConnection();
      phdSqlDalCl.DestroyPhdSqlDal("serverTest");
      return retFlag;
    }

    /// <summary>
    /// The returned list is always empty; the names go into srv.Databases through
    /// ReadDatabaseNamesList.
    /// </summary>
    private List<PhdDatabaseCl> fillDatabaseName(Server s, PhdServerCl srv, bool onlyPhd)
    {
      List<PhdDatabaseCl>  retList;

      retList = new List<PhdDatabaseCl>();
      ReadDatabaseNamesList(s, srv, onlyPhd);
      return retList;
    }
    private List<PhdDatabaseCl> fillDatabaseName(Server s, PhdServerCl srv, string userId, string pw, bool onlyPhd)
    {
      List<PhdDatabaseCl> retList;

      retList = new List<PhdDatabaseCl>();
      ReadDatabaseNamesList(s, srv, onlyPhd);
      return retList;
    }
    /// <summary>
    /// Appends to srv.Databases without clearing it, so the caller must reset the list first.
    /// </summary>
    private void ReadDatabaseNamesList(Server s, PhdServerCl srv, bool onlyPhd)
    {
      for (int i = 0; i < s.Databases.Count; i++)
      {
        if (validDatabase(s.Databases[i], onlyPhd))
        {
          PhdDatabaseCl D;
          D = new PhdDatabaseCl();
          D.Label = s.Databases[i].Name;
          srv.Databases.Add(D);
        }
      }
    }
    /// <summary>
    /// An empty label is marked invalid without connecting. Otherwise SQL login details are copied
    /// onto the connection when integrated security is off, and any non-empty code from
    /// checkServerName is stored in place of a version.
    /// </summary>
    public void getInstanceVersionNumber(PhdServerCl ser)
    {
      PhdServerConnection sc;
      string versionNumStr;

      versionNumStr = string.Empty;
      if (ser.Label == null || ser.Label == string.Empty)
      {
        ser.Label = invalidSrvName;
        ser.phdInstanceVersion = invalidServer;
      }
      else
      {
        sc = new PhdServerConnection(ser.Label);
        if (!ser.IntegratedSecurity)
        {
          sc.srvConn.LoginSecure = false;
          sc.srvConn.Login = ser.UserId;
          sc.srvConn.Password = ser.Password;
        }
        versionNumStr = checkServerName(sc);
        if (versionNumStr == string.Empty)
          ser.phdInstanceVersion = readInstanceVersion(sc);
        else
          ser.phdInstanceVersion = versionNumStr;
      }
    }

    /// <summary>
    /// Maps the support-database status to a result. When some databases are missing, leftover MDF
    /// or LDF files give "-4" and nothing is created; otherwise the missing ones are created,
    /// giving "-5" on any failure or else the oldest version read afterwards.
    /// </summary>
    private string readInstanceVersion(PhdServerConnection sc)
    {
      string retStr;
      List<supportDbEnum> missingDbs;
      InstanceStatusEnum stat;
      checkForSupportDbs chkDbs;

      retStr = string.Empty;
      chkDbs = new checkForSupportDbs(sc);
      stat = chkDbs.checkForAllSupport(out missingDbs);
      switch(stat)
      {
        case InstanceStatusEnum.emptyInstance:
          retStr = missingDatabase;
          break;
        case InstanceStatusEnum.validInstance:
          retStr = getOldestVersionNumber(sc);
          break;
        case InstanceStatusEnum.oneOrMoreMissing:
          stat = anyOldlDbFiles(sc, missingDbs);
          if (stat == InstanceStatusEnum.OldFilesFound)
            retStr = "-4";
          else
          {
            stat = createMissing(sc, missingDbs);
            if (stat == InstanceStatusEnum.creationFailed)
              retStr = "-5";
            else
              retStr = getOldestVersionNumber(sc);
          }
          break;
      }
      return retStr.Trim();
    }

    /// <summary>
    /// Connects to master with integrated security, not the caller's login, and tries every missing
    /// database even after one fails. Each failure records its message and the message of every
    /// inner exception, and turns the overall status into creationFailed.
    /// </summary>
    public InstanceStatusEnum createMissing(PhdServerConnection sc, List<supportDbEnum> missingDbs)
    {
      InstanceStatusEnum stat;
      CreateSupportDbs cDbs;
      PhdSqlConnStrCl conStr;
      Exception ex;

      conStr = new PhdSqlConnStrCl();
      stat = InstanceStatusEnum.validInstance;
      conStr.SrvLabel = sc.srvConn.ServerInstance;
      conStr.DataBaseLabel = "master";
      conStr.IntegratedSecurity = true;
      cDbs = new CreateSupportDbs(conStr);
      if (errorList == null)
        errorList = new List<string>();

      for (int i = 0; i < missingDbs.Count; i++)
      {
        try
        {
          cDbs.CreateDatabase(missingDbs[i]);
        }
        catch (Exception e)
        {
          stat = InstanceStatusEnum.creationFailed;
          errorList.Add(e.Message);
          ex = e.InnerException;
          while (ex != null)
          {
            errorList.Add(ex.Message);
            ex = ex.InnerException;
          }
        }
      }

      return stat;
    }

    /// <summary>
    /// Checks both MDF and LDF for every missing database, so all leftover files are reported in
    /// errorList, not just the first one found.
    /// </summary>
    private InstanceStatusEnum anyOldlDbFiles(PhdServerConnection sc, List<supportDbEnum> missingDbs)
    {
      PhdSqlConnStrCl conStr = new PhdSqlConnStrCl();
      InstanceStatusEnum stat = InstanceStatusEnum.validInstance;

      conStr.SrvLabel = sc.srvConn.ServerInstance;
      conStr.DataBaseLabel = "master";
      conStr.IntegratedSecurity = true;
      dbPrecence = new DatabasePresence(conStr);
      if (errorList == null)
        errorList = new List<string>();

      for (int i = 0; i < missingDbs.Count; i++)
      {
        if (dbPrecence.CheckForMdf(SupportDbs.dbList[(int)(missingDbs[i])].dbName))
        {
          stat = InstanceStatusEnum.OldFilesFound;
          errorList.Add(mdfLdfErrorMsg.Replace("#type#", "MDF").Replace("#srvPath#", dbPrecence.MdfPath));
        }
        if (dbPrecence.CheckForLog(SupportDbs.dbList[(int)(missingDbs[i])].dbName))
        {
          stat = InstanceStatusEnum.OldFilesFound;
          errorList.Add(mdfLdfErrorMsg.Replace("#type#", "LDF").Replace("#srvPath#", dbPrecence.LdfPath));
        }
      }
      return stat;
    }

    /// <summary>
    /// Looks up the support databases by name in master, excluding those whose owner_sid is 1. If
    /// none match, a second, pattern-based query is run and no rows there means an empty instance.
    /// Fewer than four rows marks as missing each of the first three SupportDbs.dbList entries
    /// absent from whichever result set was kept.
    /// </summary>
    private InstanceStatusEnum checkForAllSupport(ServerConnection sc, out List<supportDbEnum> missingDbs)
    {
      Database db;
      DataSet ds;
      InstanceStatusEnum stat = InstanceStatusEnum.validInstance;


      missingDbs = new List<supportDbEnum>();
      StringBuilder sb = new StringBuilder();


      string listMissingDb =
      "select d.name\r\n" +
      "          from sys.databases d\r\n" +
      "          where d.owner_sid <> 1 and\r\n" +
      "                lower(d.name) like('Phd_')\r\n" + 
      "          order by d.name; ";      
      
      string checkSqlVersion = 
      "select d.name\r\n" +
      "          from sys.databases d\r\n" +
      "          where d.owner_sid <> 1 and\r\n" +
      "                d.name in (#dbNames#)\r\n" +
      "          order by d.name; ";

      formatDbQuery(sb);
      db = new Server(sc).Databases["Master"];
      ds = db.ExecuteWithResults(checkSqlVersion.Replace("#dbNames#", sb.ToString()));
      if (ds.Tables[0].Rows.Count == 0)
      {
        ds = db.ExecuteWithResults(listMissingDb);
        if (ds.Tables[0].Rows.Count == 0)
          return InstanceStatusEnum.emptyInstance;
      }
      if (ds.Tables[0].Rows.Count < 4)
      {
        for (int i = 0; i < 3; i++)
        {
          if (ds.Tables[0].Select("name = '" + SupportDbs.dbList[i].dbName + "'").Length == 0)
            missingDbs.Add((supportDbEnum)i);
        }
        stat = InstanceStatusEnum.oneOrMoreMissing;
      }
      else
        stat = InstanceStatusEnum.validInstance;

      db = null;
      ds.Tables[0].Rows.Clear();
      ds.Clear();
      ds = null;
      return stat;
    }

    /// <summary>
    /// Walks the enum from phdUsers to phdReports. Every value in that range must have an entry in
    /// SupportDbs.dbList.
    /// </summary>
    private void formatDbQuery(StringBuilder sb)
    {
      // Produces a quoted, comma-separated list for an SQL IN clause; for entries X and Y it
      // yields 'X', 'Y'.
      for (supportDbEnum i = supportDbEnum.phdUsers;
           i <= supportDbEnum.phdReports;
           i++)
      {
        if (sb.Length > 0)
          sb.Append(", ");
        sb.Append ("'" + SupportDbs.dbList[(int)i].dbName + "'");
      }
    }

    /// <summary>
    /// Joins the four version selects with UNION into one query run from master using three-part
    /// names. UNION removes duplicate rows, so when every support database has the same version
    /// exactly one row comes back and is returned directly; otherwise findOldest picks among the
    /// rows.
    /// </summary>
    private string getOldestVersionNumber(PRIVARA.PhdSql.SmoAccess.PhdServerConnection sc)
    {
      Database db;
      DataSet ds;
      string retStr = string.Empty;
      Server s;
      StringBuilder sb = new StringBuilder();

      for (int i = 0; i < versionNumberQueries.Count; i++)
      {
        sb.Append(instanceVersionQuery + versionNumberQueries[i]);
        if (i < versionNumberQueries.Count - 1)
          sb.Append(" union ");
      }
      s = new Server(sc.srvConn);
      if (s == null)
        retStr = invalidServer;
      else
      {
        if (s.Databases == null)
          retStr = invalidServer;
        else
        {
          try
          {
            db = s.Databases["master"];
          }
          catch(Exception)
          {
            retStr = invalidServer;
            db = null;
          }
          if (db != null)
          {
            ds = db.ExecuteWithResults(sb.ToString());
            if (ds != null)
            {
              if (ds.Tables[0].Rows.Count == 1)
                retStr = ds.Tables[0].Rows[0].Field<string>(0).Trim();
              else
                retStr = findOldest(ds.Tables[0].Select());
            }
          }
          else if (retStr != invalidServer)
            retStr = missingDatabase;
        }
      }
      return retStr;
    }
    /// <summary>
    /// Drops the part after the last dot and joins the remaining digits into one integer, so
    /// "3.0.21.40000" becomes 3021. The list is sorted by that number and the full string of the
    /// smallest is returned; the prerelease part does not affect the order.
    /// </summary>
    private string findOldest(DataRow[] rows)
    {
      int i;
      string t;
      verNums vn;
      List<verNums> l = new List<verNums>();

      for (int j = 0; j < rows.Length; j++)
      {
        i = rows[j].Field<string>(0).LastIndexOf('.');
        vn = new verNums();
        t = rows[j].Field<string>(0).Substring(0, i).Replace(".", "");
        vn.verNum = Convert.ToInt32(t);
        vn.verStr = rows[j].Field<string>(0);
        l.Add(vn);
      }
      l.Sort();
      return l[0].verStr;
    }

    /// <summary>
    /// With no databases listed, a single placeholder labelled as invalid with the invalid-server
    /// code is added. Otherwise the version is read from dbo.PhdVersion in the database at position
    /// ndx.
    /// </summary>
    public void getDatabaseVersionNumber(PhdServerCl ser, int ndx=0)
    {
      if (ser.Databases == null || ser.Databases.Count<=0)
      {
        ser.Databases = new List<PhdDatabaseCl>();
        ser.Databases.Add(new PhdDatabaseCl());
        ser.Databases[ndx].Label = "Invalid Database";
        ser.Databases[ndx].Version = invalidServer;
      }
      else
      {
        ServerConnection sc;

        if (!ser.IntegratedSecurity)
          sc = new ServerConnection(ser.Label, ser.UserId, ser.Password);
        else
          sc = new ServerConnection(ser.Label);
        ser.Databases[ndx].Version = getVersionNumber(sc, ser.Databases[ndx].Label, databaseVersionQuery);
      }
    }
    /// <summary>
    /// SMO's name indexer returns null for an unknown database, which yields missingDatabase "0";
    /// an exception during the lookup yields invalidServer. The first column of the first row is
    /// returned trimmed.
    /// </summary>
    private string getVersionNumber(ServerConnection sc, string databaseName, string query)
    {
      Database db;
      DataSet ds;
      string retStr = string.Empty;
      Server s;

  
      s = new Server(sc);
      if (s == null)
        retStr = invalidServer;
      else
      {
        if (s.Databases == null)
          retStr = invalidServer;
        else
        {
          try
          {
            db = s.Databases[databaseName];
          }
          catch (Exception)
          {
            retStr = invalidServer;
            db = null;
          }
          if (db != null)
          {
            ds = db.ExecuteWithResults(query);
            if (ds != null)
              retStr = ds.Tables[0].Rows[0].Field<string>(0).Trim();
          }
          else if (retStr != invalidServer)
            retStr = missingDatabase;
        }
      }
      return retStr;
    }
    /// <summary>
    /// System databases are always excluded. With onlyPhd, names of four or more characters must
    /// begin with "Phd_" or "phd_", while names of three characters or fewer skip the prefix test.
    /// </summary>
    private bool validDatabase(Database d, bool onlyPhd)
    {
      string tmpstr;
      bool retVal = true;


      if (d.IsSystemObject)
        retVal = false;
      if (onlyPhd && d.Name.Length > 3)
      {
        tmpstr = d.Name.Substring(0, 4);
        if (tmpstr != "Phd_" && tmpstr != "phd_")
          retVal = false;
      }
      return retVal;
    }

    /// <summary>
    /// Opens a plain SqlConnection to master with the same credentials; an empty result means the
    /// connection succeeded. SqlException severity 16 or below gives the invalidDatabase code,
    /// higher severity the invalidServer code, and any other exception "-3".
    /// </summary>
    private string checkServerName(PhdServerConnection sc)
    {
      string retVal = string.Empty;
      SqlConnection conn = new SqlConnection();
      SqlConnectionStringBuilder sqlSb = new SqlConnectionStringBuilder();

      sqlSb.InitialCatalog = "master";
      sqlSb.DataSource = sc.srvConn.ServerInstance;
      if (sc.srvConn.LoginSecure)
        sqlSb.IntegratedSecurity = true;
      else
      {
        sqlSb.IntegratedSecurity = false;
        sqlSb.UserID = sc.srvConn.Login;
        sqlSb.Password = sc.srvConn.Password;
      }

      conn.ConnectionString = sqlSb.ConnectionString;

      try
      {
        conn.Open();
      }
      catch (InvalidOperationException)
      {
        retVal = "-3";
      }
      catch (SqlException ex)
      {
        if (ex.Class <= 16)
          retVal = invalidDatabase;
        else
          retVal = invalidServer;
      }
      catch (Exception)
      {
        retVal = "-3";
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
          conn.Close();
      }
      return retVal;
    }  
  }

  /// <summary>
  /// Orders versions by verNum alone, which is what findOldest's Sort relies on.
  /// </summary>
  internal class verNums : IComparable<verNums>
  {
    internal string verStr;
    internal Int32 verNum;

    public int CompareTo(verNums rvn)
    {
      return (verNum.CompareTo(rvn.verNum));
    }
  }
}
