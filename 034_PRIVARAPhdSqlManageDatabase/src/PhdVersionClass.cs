/*
 * Compares the version stored in five databases' PhdVersion tables with the version built into the
 * code, and writes the code version back to a version table. FillDbList reads one row per database
 * through versionSelects into dbList. FillCodeList parses the build label resource, or uses fixed
 * values in test mode, into CodeList. Both lists hold one entry per DbIndex from mainDb to userDb,
 * so the same integer index pairs a database with its code version. The compare methods store each
 * result on the dbList entry, which is what DbUpgradeStatus later returns, so status queries only
 * reflect the most recent comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using PRIVARA.Resources.Properties;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.ManageDatabase
{
  public class PhdVersionClass
  {
    /// <summary>
    /// Filled by FillCodeList in DbIndex order, so CodeList[(int)ndx] is the code version for that
    /// database; updateDbVersions reads it without filling it first.
    /// </summary>
    public List<PhdVersionStruc> CodeList;
    /// <summary>
    /// Same index order as CodeList; where no row was read, or the main database was skipped, the
    /// entry is a blank PhdVersionStruc with no label or numbers assigned.
    /// </summary>
    public List<PhdVersionStruc> dbList;
    private IPhdAdo ado;
    public bool InTestMode { get; set; }

    /// <summary>
    /// Indexed by (int)DbIndex in FillDbList, so the order here must match the enum from mainDb to
    /// userDb; the first query uses the connection's own database, the others name their database
    /// explicitly, and only the first row each returns is used.
    /// </summary>
    public string[] versionSelects = 
      {
          "select majorVer, minorVer, buildNumber, preReleaseNumber\r\n" +
          "        from dbo.PhdVersion; ",
          "select majorVer, minorVer, buildNumber, preReleaseNumber\r\n" +
          "        from phdReports.phdRpt.PhdVersion;",
          "select majorVer, minorVer, buildNumber, preReleaseNumber\r\n" +
          "        from phdRules.imp.PhdVersion;",
          "select majorVer, minorVer, buildNumber, preReleaseNumber\r\n" +
          "        from phdDefaults.defaults.PhdVersion;",
          "select majorVer, minorVer, buildNumber, preReleaseNumber\r\n" +
          "        from phdUsers.phdUser.PhdVersion;"
      };

    /// <summary>
    /// The #tableName# token is replaced by the caller's table name. The merge joins on any row
    /// whose MajorVer is not null, so an existing version row is overwritten and an empty table
    /// gets one inserted row.
    /// </summary>
    public string versionUpdates =
          "merge #tableName# as target using\r\n" +
          "     (select @majVer, @minVer, @buildNumber, @prereleaseNumber) as \r\n" +
          "     source(majVer, minVer, buildNumber, prereleaseNumber) on \r\n" +
          "       target.MajorVer is not null \r\n" +
          "     when matched then \r\n" +
          "       update set \r\n" +
          "         MajorVer = @majVer,\r\n" +
          "         MinorVer = @minVer,\r\n" +
          "     \t  BuildNumber = @buildNumber,\r\n" +
          "     \t  PreReleaseNumber = @preReleaseNumber\r\n" +
          "     when not matched then \r\n" +
          "       insert(majorVer, minorVer, buildNumber, prereleaseNumber)  \r\n" +
          "       values(source.majVer, source.minVer, source.buildNumber, source.prereleaseNumber); ";

    /// <summary>
    /// With fromCreate the DAL is built from the default "manageDb" connection string; otherwise
    /// the other factory overload is used with its own arguments.
    /// </summary>
    public PhdVersionClass(bool fromCreate)
    {
      if (fromCreate)
        ado = phdSqlDalCl.CreatePhdSqlDal(phdSqlDalCl.GetDefaultConnStr("manageDb"));
      else
        ado = phdSqlDalCl.CreatePhdSqlDal(true, "Phd Version");
      InTestMode = false;
    }

    public PhdVersionClass(PhdSqlConnStrCl connStr)
    {
      ado = phdSqlDalCl.CreatePhdSqlDal(connStr);
      InTestMode = false;
    }

    /// <summary>
    /// Runs only when the garbage collector finalizes the object, so removal of the DAL from
    /// TableIdCl's list is not tied to when the caller stops using it.
    /// </summary>
    ~PhdVersionClass()
    {
      TableIdCl.removeFromList(ado);
    }
    /// <summary>
    /// Reloads both lists but compares only the mainDb entry; every other dbList entry keeps
    /// whatever CompareResult a new struct has. Returns true only when the main database is older
    /// than the code.
    /// </summary>
    public bool CompareMainVersion()
    {
      bool retVal = false;
      DatabaseUpgradeEnum compareResult;

      FillDbList();
      FillCodeList();
      for (int i = (int)DbIndex.mainDb; i <= (int)DbIndex.userDb; i++)
      {
        if (i == (int)DbIndex.mainDb)
        {
          compareResult = CompareNumbers(CodeList[i], dbList[i]);
          dbList[i].CompareResult = compareResult;
          if (compareResult == DatabaseUpgradeEnum.DatabaseIsOlder)
            retVal = true;
        }
      }
      return retVal;
    }

    /// <summary>
    /// Compares every database; with fromCreate the main database is neither read nor compared.
    /// Returns true if at least one compared database is older than the code.
    /// </summary>
    public bool CompareVersion(bool fromCreate=false)
    {
      bool retVal = false;
      DatabaseUpgradeEnum compareResult;

      FillDbList(fromCreate);
      FillCodeList();
      for (int i = (int)DbIndex.mainDb; i <= (int)DbIndex.userDb; i++)
      {
        if (!(fromCreate && i == (int)DbIndex.mainDb))
        { 
          compareResult = CompareNumbers(CodeList[i], dbList[i]);
          dbList[i].CompareResult = compareResult;
          if (compareResult == DatabaseUpgradeEnum.DatabaseIsOlder)
            retVal = true;
        }
      }
      return retVal;
    }

    private DatabaseUpgradeEnum CompareNumbers(PhdVersionStruc codeStruc, PhdVersionStruc dbStruc)
    {
      DatabaseUpgradeEnum stat = DatabaseUpgradeEnum.NoUpgradeNeeded;
      
      // Entries that FillDbList added as blank structs carry no DbIndex label, so they are
      // reported as missing instead of being compared number by number.
      if (codeStruc.dbLabel != dbStruc.dbLabel)
        stat = DatabaseUpgradeEnum.DatabaseDoesNotExist;
      else
        stat = codeStruc.EqualVersion(dbStruc);
      return stat;
    }

    /// <summary>
    /// Only meaningful after CompareVersion or CompareMainVersion has run; before any FillDbList
    /// call dbList is null and this throws.
    /// </summary>
    internal DatabaseUpgradeEnum DbUpgradeStatus(DbIndex ndx)
    {
      return dbList[(int)ndx].CompareResult;
    }

    private void FillCodeList()
    {
      string[] numsVals;

      if (CodeList == null)
        CodeList = new List<PhdVersionStruc>();
      else
        CodeList.Clear();

      PhdVersionStruc tmpStruc;

      // Read even in test mode, so a malformed build label still fails there.
      readResourceFile(out numsVals);

      // Test mode gives every database the fixed version 3.0.21.40000, independent of the
      // resource.
      if (InTestMode)
      {
        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.mainDb.ToString();
        tmpStruc.MajorVer = "3";
        tmpStruc.MinorVer = "0";
        tmpStruc.BuildNumber = "21";
        tmpStruc.PreRelaseNumber = "40000";
        CodeList.Add(tmpStruc);

        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.reportDb.ToString();
        tmpStruc.MajorVer = "3";
        tmpStruc.MinorVer = "0";
        tmpStruc.BuildNumber = "21";
        tmpStruc.PreRelaseNumber = "40000";
        CodeList.Add(tmpStruc);

        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.rulesDb.ToString();
        tmpStruc.MajorVer = "3";
        tmpStruc.MinorVer = "0";
        tmpStruc.BuildNumber = "21";
        tmpStruc.PreRelaseNumber = "40000";
        CodeList.Add(tmpStruc);

        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.defaultsDb.ToString();
        tmpStruc.MajorVer = "3";
        tmpStruc.MinorVer = "0";
        tmpStruc.BuildNumber = "21";
        tmpStruc.PreRelaseNumber = "40000";
        CodeList.Add(tmpStruc);

        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.userDb.ToString();
        tmpStruc.MajorVer = "3";
        tmpStruc.MinorVer = "0";
        tmpStruc.BuildNumber = "21";
        tmpStruc.PreRelaseNumber = "40000";
        CodeList.Add(tmpStruc);
      }
      else
      {
        // Every database is given the same code version; the parts need at least four entries or
        // indexing throws.
        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.mainDb.ToString();
        tmpStruc.MajorVer = numsVals[0];
        tmpStruc.MinorVer = numsVals[1];
        tmpStruc.BuildNumber = numsVals[2];
        tmpStruc.PreRelaseNumber = numsVals[3];
        CodeList.Add(tmpStruc);

        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.reportDb.ToString();
        tmpStruc.MajorVer = numsVals[0];
        tmpStruc.MinorVer = numsVals[1];
        tmpStruc.BuildNumber = numsVals[2];
        tmpStruc.PreRelaseNumber = numsVals[3];
        CodeList.Add(tmpStruc);

        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.rulesDb.ToString();
        tmpStruc.MajorVer = numsVals[0];
        tmpStruc.MinorVer = numsVals[1];
        tmpStruc.BuildNumber = numsVals[2];
        tmpStruc.PreRelaseNumber = numsVals[3];
        CodeList.Add(tmpStruc);

        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.defaultsDb.ToString();
        tmpStruc.MajorVer = numsVals[0];
        tmpStruc.MinorVer = numsVals[1];
        tmpStruc.BuildNumber = numsVals[2];
        tmpStruc.PreRelaseNumber = numsVals[3];
        CodeList.Add(tmpStruc);

        tmpStruc = new PhdVersionStruc();
        tmpStruc.dbLabel = DbIndex.userDb.ToString();
        tmpStruc.MajorVer = numsVals[0];
        tmpStruc.MinorVer = numsVals[1];
        tmpStruc.BuildNumber = numsVals[2];
        tmpStruc.PreRelaseNumber = numsVals[3];
        CodeList.Add(tmpStruc);
      }
    }

    /// <summary>
    /// Keeps the text after the first space and splits it on dots. For a label "Build 3.0.21.40000"
    /// this yields "3", "0", "21", "40000". With no space IndexOf gives -1, so Substring(0) keeps
    /// the whole label.
    /// </summary>
    private void readResourceFile(out string[] nums)
    {
      string tmpStr;
      int i;

      tmpStr = UIResources.LoginBuildLabel;
      i = tmpStr.IndexOf(' ');
      tmpStr = tmpStr.Substring(i + 1);
      nums = tmpStr.Split('.');
    }

    public string findOldestVersion()
    {
      return string.Empty;
    }

    public List<PhdVersionStruc> DbVersionStatus { get { return dbList; } }
    /// <summary>
    /// Throws if called before FillDbList has created the list.
    /// </summary>
    public int DbListCount { get { return dbList.Count;} }

    public void FillDbList(bool fromCreate=false)
    {
      PhdVersionStruc tmpStruc;
      if (dbList == null)
        dbList = new List<PhdVersionStruc>();
      else
        dbList.Clear();

      ado.clearParameters();
      ado.CmdType = CommandType.Text;
      try
      {
        ado.openConnection();
        // Stepping the enum with ++ assumes DbIndex values from mainDb to userDb are contiguous
        // and line up with versionSelects.
        for (DbIndex i = DbIndex.mainDb; i <= DbIndex.userDb; i++)
        {
          // A placeholder keeps the main database's slot so later indexes still line up with
          // CodeList.
          if (fromCreate && i == DbIndex.mainDb)
            dbList.Add(new PhdVersionStruc());
          else
          {
            ado.CmdText = versionSelects[(int)i];
            ado.ExecuteReader();
            // A database whose version table has no row gets a blank entry in its place, so
            // CompareNumbers sees the labels mismatch.
            if (ado.Read())
            {
              tmpStruc = new PhdVersionStruc();
              tmpStruc.dbLabel = i.ToString();
              tmpStruc.MajorVer = ado.GetString(0).Trim();
              tmpStruc.MinorVer = ado.GetString(1).Trim();
              tmpStruc.BuildNumber = ado.GetString(2).Trim();
              tmpStruc.PreRelaseNumber = ado.GetString(3).Trim();
              dbList.Add(tmpStruc);
            }
            else
              dbList.Add(new PhdVersionStruc());
            // The reader is closed before the next query because the same DAL object runs all five
            // commands.
            ado.CloseReader();
          }
        }
      }
      catch (Exception ex)
      {
        // Any read failure is rethrown with this message and the original as inner exception; the
        // finally block still closes the connection.
        throw new Exception("Unable to read database version numbers for the minor upgrade.", ex);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
          ado.closeConnection();
      }
    }

    /// <summary>
    /// The four parameters are added once with empty values and then reassigned per database, so
    /// the same command is reused. CodeList must already be filled, for example by CompareVersion;
    /// otherwise the null access is caught and rethrown as an update failure. Each iteration merges
    /// into the same tableName.
    /// </summary>
    public void updateDbVersions(string tableName)
    {
      ado.clearParameters();
      ado.CmdType = CommandType.Text;
      PhdVersionStruc p;

      ado.AddInputParameter<string>("majVer", "");
      ado.AddInputParameter<string>("minVer", "");
      ado.AddInputParameter<string>("buildNumber", "");
      ado.AddInputParameter<string>("preReleaseNumber", "");

      try
      {
        ado.openConnection();
        for (DbIndex i = DbIndex.mainDb; i <= DbIndex.userDb; i++)
        {
          p = CodeList[(int)i];
          ado.SetInputParameter<string>("majVer", p.MajorVer);
          ado.SetInputParameter<string>("minVer", p.MinorVer);
          ado.SetInputParameter<string>("buildNumber", p.BuildNumber);
          ado.SetInputParameter<string>("preReleaseNumber", p.PreRelaseNumber);
          ado.CmdText = versionUpdates.Replace("#tableName#", tableName);
          ado.ExecuteNonQuery();
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to update the database version numbers.", ex);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
          ado.closeConnection();
      }
    }

    /// <summary>
    /// Writes one database's code version; unlike updateDbVersions it fills CodeList itself when
    /// none has been loaded, and adds the parameters with their values directly.
    /// </summary>
    public void updateDbVersion(DbIndex ndx, string tableName)
    {
      ado.clearParameters();
      ado.CmdType = CommandType.Text;

      if (CodeList == null)
      {
        CodeList = new List<PhdVersionStruc>();
        FillCodeList();
      }
      PhdVersionStruc p = CodeList[(int)ndx];
      ado.AddInputParameter<string>("majVer", p.MajorVer);
      ado.AddInputParameter<string>("minVer", p.MinorVer);
      ado.AddInputParameter<string>("buildNumber", p.BuildNumber);
      ado.AddInputParameter<string>("preReleaseNumber", p.PreRelaseNumber);
      ado.CmdText = versionUpdates.Replace("#tableName#", tableName);

      try
      {
        ado.openConnection();
        ado.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to update the database version numbers.", ex);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
          ado.closeConnection();
      }
    }
  }
}
