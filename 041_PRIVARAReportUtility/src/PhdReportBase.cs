/*
 * Holds the settings of one report run as a sorted list of named values and turns them into a SQL
 * Server connection and report identifiers. The values come either from command-line XML under
 * /PhdReports/Start/DatabaseServer or from fillFromRegistry. Every lookup builds a probe element
 * holding only a node name and binary-searches the list, which relies on the list being sorted by
 * the same case-insensitive comparison. setupRptConn must run before ReadReportName, the
 * ReportName property or DeleteReportData, because it creates the shared connection and command
 * they use; each of those opens the connection and closes it again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Win32;

namespace PRIVARA.ReportUtility
{
  public class PhdReportBase
  {
    SqlConnectionStringBuilder        connStrBuild;
    SqlConnection                     conn;
    SqlCommand                        cmd;

    string cmdLineXml;
    List<cmdLineElement> cmdElements;

    string mainDatabseName;

    string reportDestination;
    xmlParser xmlCmd;
    string reportName;
    string reportTheme;

    string guidStr;

    int reportId;
    int reportNamesId;
    int caseId;

    public string GuidStr
    {
      get { return guidStr; }
    }

    public int CaseId
    {
      get { return caseId; }
    }

    public SqlConnectionStringBuilder ConnectionStr
    {
      get { return connStrBuild; }
    }

    public List<cmdLineElement> CmdElements
    {
      get { return cmdElements; }
    }

    /// <summary>
    /// Falls back to Preview, and stores it, while findDestination has not set a value.
    /// </summary>
    public string ReportDestination
    {
      get {  
        if(reportDestination == null)
        {
          reportDestination = "Preview";
        }

        return reportDestination; }
    }

    public string ReportTheme
    {
      get { return reportTheme; }
    }
    
    public string ReportName
    {
      // Loaded from the database on first read and cached; this needs the connection created by
      // setupRptConn.
      get {  
        if (reportName == null)
        {
          reportName = ReadReportName();
        }

        return reportName; 
      }
    }

    public int ReportNamesId
    {
      get { return reportNamesId; }
    }

    public int ReportId
    {
      get { return reportId; }
    }

    /// <summary>
    /// An instance made this way has an empty element list until fillFromRegistry replaces it.
    /// </summary>
    public PhdReportBase()
    {
      cmdLineXml = string.Empty;

      xmlCmd = new xmlParser(cmdLineXml);

      cmdElements = new List<cmdLineElement>();
    }

    public PhdReportBase(string cmdLine)
    {
      cmdLineXml = cmdLine;

      xmlCmd = new xmlParser(cmdLineXml);

      cmdElements = new List<cmdLineElement>();

      // Parsing fills and sorts cmdElements, so the binary searches in the other methods can find
      // each node.
      xmlCmd.ReadNodes(@"/PhdReports/Start/DatabaseServer", cmdElements);
    }

    public string CheckReportPath()
    {
      // Example: with current directory C:\Work the result is C:\Work\Reports, created if missing.
      var directoryPath = Directory.GetCurrentDirectory() + PhdBaseReportConst.reportSubDirectory;

      if (!Directory.Exists(directoryPath))
        Directory.CreateDirectory(directoryPath);

      return directoryPath;
    }

    public void findDestination()
    {
      int indx;

      var nd = new cmdLineElement();
      nd.node = PhdBaseReportConst.destinationNameNode;

      // A missing Destination node gives a negative index from BinarySearch, and indexing with it
      // throws.
      indx = this.cmdElements.BinarySearch(nd);

      reportDestination = this.cmdElements[indx].nodeValue;
    }

    public void setupRptConn()
    {
      cmdLineElement     compareNode = new cmdLineElement();

      BuildConnStr();

      conn = new SqlConnection();
      conn.ConnectionString = connStrBuild.ConnectionString;
      cmd = new SqlCommand();
      cmd.Connection = conn;
      int i;

      compareNode.node = PhdBaseReportConst.reportIdNameNode;
      i = this.cmdElements.BinarySearch(compareNode);
      // TryParse leaves the id at 0 when the value is not a number, e.g. "abc" gives 0 rather than
      // an error.
      Int32.TryParse(this.cmdElements[i].nodeValue, out reportId);

      compareNode.node = PhdBaseReportConst.caseIdNameNode;
      i = this.cmdElements.BinarySearch(compareNode);
      Int32.TryParse(this.cmdElements[i].nodeValue, out caseId);

      compareNode.node = PhdBaseReportConst.reportNamesIdNode;
      i = this.cmdElements.BinarySearch(compareNode);
      Int32.TryParse(this.cmdElements[i].nodeValue, out reportNamesId);

      compareNode.node = PhdBaseReportConst.reportThemeNameNode;
      i = this.cmdElements.BinarySearch(compareNode);
      reportTheme = this.cmdElements[i].nodeValue;

      compareNode.node = PhdBaseReportConst.guidNameNode;
      i = this.cmdElements.BinarySearch(compareNode);
      // Guid is the only optional node here: when it is absent BinarySearch returns a negative
      // index and guidStr becomes null; ReportId, CaseId, ReportNamesId and Theme must all be
      // present.
      guidStr = i >= 0 ? this.cmdElements[i].nodeValue : null;
    }

    public void BuildConnStr()
    {
      int indx;

      var nd = new cmdLineElement();

      connStrBuild = new SqlConnectionStringBuilder();

      nd.node = PhdBaseReportConst.srvNameNode;

      indx = this.cmdElements.BinarySearch(nd);

      connStrBuild.DataSource = this.cmdElements[indx].nodeValue;

      nd.node = PhdBaseReportConst.dbNameNode;

      indx = this.cmdElements.BinarySearch(nd);

      mainDatabseName = this.cmdElements[indx].nodeValue;
      connStrBuild.InitialCatalog = mainDatabseName;

      nd.node = PhdBaseReportConst.userNameNode;

      indx = this.cmdElements.BinarySearch(nd);

      // An empty DatabaseUser selects Windows integrated security and returns before
      // DatabasePassword is looked up, so that node may then be absent; any other user name
      // switches to SQL login with the given password.
      if(cmdElements[indx].nodeValue == string.Empty)
      {
        connStrBuild.IntegratedSecurity = true;
        return;
      }

      connStrBuild.IntegratedSecurity = false;
      connStrBuild.UserID = this.cmdElements[indx].nodeValue;

      nd.node = PhdBaseReportConst.pwNameNode;

      indx = this.cmdElements.BinarySearch(nd);
      connStrBuild.Password = this.cmdElements[indx].nodeValue;
    }

    public void DeleteReportData()
    {
      SqlParameter      prm;
      int               reportControlId;
      int               reportIndx;

      var nd = new cmdLineElement();
      nd.node = PhdBaseReportConst.reportIdNameNode;

      reportIndx = this.cmdElements.BinarySearch(nd);

      // The value comes straight from the ReportId node; an unparsable value sends 0 to the
      // procedure.
      Int32.TryParse(this.cmdElements[reportIndx].nodeValue, out reportControlId);

      // Clearing first drops any parameter left on the shared command by an earlier call such as
      // ReadReportName.
      cmd.Parameters.Clear();
      prm = cmd.CreateParameter();
      prm.DbType = DbType.Int32;
      prm.Direction = ParameterDirection.Input;
      prm.ParameterName = PhdBaseReportConst.reportDeleteParamName;
      prm.Value = reportControlId;

      cmd.Parameters.Add(prm);

      cmd.CommandType = CommandType.StoredProcedure;
      cmd.CommandText = PhdBaseReportConst.reportDeleteSp;

      try
      {
        conn.Open();

        cmd.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        // Any failure, including one while opening the connection, is rethrown with the original
        // as inner exception.
        throw new Exception("Deletion failed.", ex);
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
          conn.Close();
      }
    }

    public string ReadReportName()
    {
      SqlDataReader     rdr;
      SqlParameter      prm;
      int               reportNameId;
      int               reportNamesIdIndx;

      var nd = new cmdLineElement();
      nd.node = PhdBaseReportConst.reportNamesIdNode;

      reportNamesIdIndx = this.cmdElements.BinarySearch(nd);

      // Example: ReportNamesId "12" sends 12 as @inReportNamesId; a value that fails to parse
      // sends 0.
      Int32.TryParse(this.cmdElements[reportNamesIdIndx].nodeValue, out reportNameId);

      cmd.Parameters.Clear();
      prm = cmd.CreateParameter();
      prm.DbType = DbType.Int32;
      prm.Direction = ParameterDirection.Input;
      prm.ParameterName = "@inReportNamesId";
      prm.Value = reportNameId;

      cmd.Parameters.Add(prm);

      cmd.CommandType = CommandType.Text;
      cmd.CommandText = @"select rn.ReportName
          from phdreports.RptMeta.ReportNames rn
          where rn.ReportNamesId = @inReportNamesId; ";

      try
      {
        conn.Open();

        rdr = cmd.ExecuteReader();
        // Only the first row's first column is used, trimmed of surrounding spaces; no matching
        // row gives the name ReportOut.
        if(rdr.Read())
        {
          reportName = rdr.GetString(0).Trim();
        }
        else
        {
          reportName = "ReportOut";
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Read report name failed.", ex);
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
          conn.Close();
      }

      return reportName;
    }
    /// <summary>
    /// Registry.GetValue returns null when the key itself is missing and the supplied default when
    /// only the value is missing, so each output becomes an empty string in both cases.
    /// </summary>
    public void readRegistry(out string srv, out string db, out string rptId)
    {
      srv = (string)Registry.GetValue(PhdBaseReportConst.registryKey, "ServerName", "") ?? "";
      db = (string)Registry.GetValue(PhdBaseReportConst.registryKey, "dbName", "") ?? "";
      rptId = (string)Registry.GetValue(PhdBaseReportConst.registryKey, "reportId", "") ?? "";
    }
    /// <summary>
    /// Replaces cmdElements with a fixed set of nodes so the class can run without command-line
    /// XML: ReportNamesId and CaseId are 0, Destination is Preview and Theme is Blue; no Guid node
    /// is added, so setupRptConn sets guidStr to null.
    /// </summary>
    public void fillFromRegistry(string srv, string db, string user, string pw, string reportId)
    {
      var structure = new cmdLineElement();
      cmdElements = new List<cmdLineElement>();

      structure.node = "DatabaseServer";
      structure.nodeType = nodeTypeEnum.param;
      structure.nodeValue = srv;
      cmdElements.Add(structure);

      structure = new cmdLineElement();
      structure.node = "DatabaseName";
      structure.nodeType = nodeTypeEnum.param;
      structure.nodeValue = db;
      cmdElements.Add(structure);

      structure = new cmdLineElement();
      structure.node = "DatabaseUser";
      structure.nodeType = nodeTypeEnum.param;
      structure.nodeValue = user;
      cmdElements.Add(structure);

      structure = new cmdLineElement();
      structure.node = "DatabasePassword";
      structure.nodeType = nodeTypeEnum.param;
      structure.nodeValue = pw;            
      cmdElements.Add(structure);

      structure = new cmdLineElement();
      structure.node = "ReportNamesId";
      structure.nodeType = nodeTypeEnum.param;
      structure.nodeValue = "0";
      cmdElements.Add(structure);

      structure = new cmdLineElement();
      structure.node = "ReportId";
      structure.nodeType = nodeTypeEnum.param;
      structure.nodeValue = reportId.ToString();
      cmdElements.Add(structure);

      structure = new cmdLineElement();
      structure.node = "CaseId";
      structure.nodeType = nodeTypeEnum.param;
      structure.nodeValue = "0";
      cmdElements.Add(structure);

      structure = new cmdLineElement();
      structure.node = "Destination";
      structure.nodeType = nodeTypeEnum.param;
      structure.nodeValue = "Preview";
      cmdElements.Add(structure);

      structure = new cmdLineElement();
      structure.node = PhdBaseReportConst.reportThemeNameNode;
      structure.nodeType = nodeTypeEnum.param;
      structure.nodeValue = "Blue";
      cmdElements.Add(structure);

      // Sorting is required because the nodes are added in an order that does not match the
      // case-insensitive name order BinarySearch expects; after sorting CaseId comes first and
      // Theme last.
      cmdElements.Sort();
    }
  }
}
