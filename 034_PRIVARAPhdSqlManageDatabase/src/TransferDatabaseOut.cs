using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.PhdSql.Tables.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace PRIVARA.PhdSql.ManageDatabase
{
  /// <summary>
  /// Runs the outbound transfer: scripts the schema (or reuses a cached copy), bulk-copies each
  /// selected table to data files, zips everything into a .phz3 archive, moves it to the
  /// destination and then encrypts it.
  /// </summary>
  public class transferDatabaseOut : TransferDatabase
  {

    private List<string> tablesList;
    private string outDestination;
    private bool allowUserDefined;
    /// <summary>
    /// constructor for the object, extends the parent class.
    /// </summary>
    /// <param name="srvLabel"></param>
    /// <param name="dbLabel"></param>
    /// <param name="fileName">this is the name of the export file and then compress file, only the name no other data must be in this parameter</param>
    /// <param name="workDir">this is the directory of out path, the files will be placed in the database subfolder and then zipped and placed in the out putpath directory.</param>
    /// <param name="pw">during the export and before the zipping the files will be encrypted with this password.</param>
    /// <param name="entireDatabase">this indicates if everything in the database be exported or just the table and view that the customer have designated as user defined.</param>
    public transferDatabaseOut(string srvLabel, string dbLabel, string fileName, string destination, string workDir, string pw, bool entireDatabase = true)
      : base(srvLabel, dbLabel, true, fileName, workDir, pw, entireDatabase)
    {
      // Extended properties are left out of the generated scripts for outbound transfers.
      IncludeExtendedProps = false;
      // Only this overload trims the destination; the other stores it as given, so paths built
      // from outDestination may differ by trailing blanks.
      outDestination = destination.Trim();
    }
    /// <summary>
    /// constructor for the object, extends the parent class.
    /// </summary>
    /// <param name="srvLabel">name of the instance the database resides in.</param>
    /// <param name="dbLabel">database anem.</param>
    /// <param name="userId">for armored access and comand line database. Login used.  In not then the current windows user Id is used.</param>
    /// <param name="password">login password for a armored system.</param>
    /// <param name="fileName">Name of the phz3 file which will eventually be created by the outbound transfer process.</param>
    /// <param name="workDir">this is the directory of out path, the files will be placed in the database subfolder and then zipped and placed in the out putpath directory.</param>
    /// <param name="pw">during the export and before the zipping the files will be encrypted with this password.</param>
    /// <param name="destination">final file destination for the access database file to be transfered.  Must not be the same as workDir.</param>
    /// <param name="entireDatabase">this indicates if everything in the database be exported or just the table and view that the customer have designated as user defined.</param>
    public transferDatabaseOut(string srvLabel, string dbLabel, string userId, string pw, string fileName, string destination, string workDir, string phzPw, bool entireDatabase = true)
      : base(srvLabel, dbLabel, userId, pw, true, fileName, workDir, phzPw, entireDatabase)
    {
      IncludeExtendedProps = false;
      outDestination = destination;
    }

    /// <summary>
    /// the invokable method of the object, executes the transfer out function.
    /// </summary>
    /// <returns>true = if the operation was susccessful</returns>
    public bool TransferOut()
    {
      bool retCd = true;
      bool bcpInit = false;
      string holdTransferPath;

      // Every later step, including loadChangedList, the table list and the single/multi user
      // statements, uses this connection object, so it must be created first.
      ado = phdSqlDalCl.CreatePhdSqlDal("transferDatabase", connStr);

      schemaChangedCl changed = new schemaChangedCl(ado);
      // A failure here leaves the changed list as loaded; scripting still runs and uses whatever
      // the list holds.
      changed.loadChangedList("");   // If this call fails it does not return a exception, the called process writes to the trace

      System.Diagnostics.Trace.WriteLine("Before Check Directory");
      if (CheckOutDirectory() != true)
      {
        System.Diagnostics.Trace.WriteLine("Check Directory Failed");
        return false;
      }

      System.Diagnostics.Trace.WriteLine("Read instance Version Number");
      if (!readInstanceVersionNumber())
      {
        System.Diagnostics.Trace.WriteLine("Read instance Version Number Failed");
        return false;
      }

      // isSchemaPresent repoints transferPath at the schema cache folder; the work path is saved
      // here so it can be put back once the cache has been copied.
      holdTransferPath = transferPath;

      System.Diagnostics.Trace.WriteLine("Check for schema cache");
      if (isSchemaPresent())
      {
        System.Diagnostics.Trace.WriteLine("Cache was found");
        // With a complete cache the schema is not scripted again, only its files are copied into
        // the work directory.
        copyFromCacheDirectory(holdTransferPath);
      }
      else
      {
        System.Diagnostics.Trace.WriteLine("Before Script Database");
        // The cache is stale or incomplete, so it is cleared and rebuilt before being copied.
        CleanDirectory();

        System.Diagnostics.Trace.WriteLine("Write version number file");
        WriteVersionNumber();

        ScriptDatabase(changed);
        System.Diagnostics.Trace.WriteLine("After Script Database");

        copyFromCacheDirectory(holdTransferPath);
        System.Diagnostics.Trace.WriteLine("After Copy From Cache");
      }

      // set transfer path 
      transferPath = holdTransferPath;

      // bcpInit is passed by value, so the true set inside dataExport never reaches
      // TransferComplete below; it always receives false.
      retCd = dataExport(bcpInit);


      // If operation was successful then compress files.
      if (retCd)
      {
        // Log files are deleted before zipping so they do not end up in the archive.
        DeleteLogFiles();

        System.Diagnostics.Trace.WriteLine("Begin zip of export files");
        retCd = ZipExportedData(connStr.DataBaseLabel);

        System.Diagnostics.Trace.WriteLine("End zip of export files " + retCd.ToString());
        if (retCd == true)
        {
          // Only after a good zip are the intermediate files removed and the archive moved to the
          // destination.
          cleanupDirectories();
        }
        else
        {
          System.Diagnostics.Trace.WriteLine("Zip of export files Failed");
        }

      }

      if (retCd)
      {
        // Encryption reads the archive from outDestination, so it must follow cleanupDirectories,
        // which performs the copy there.
        retCd = doTheEncription();
      }

      System.Diagnostics.Trace.WriteLine("Before set for BCP completed.");
      // Runs whether or not the export succeeded, so the completion step is always reached once
      // the early checks pass.
      TransferComplete(bcpInit);
      System.Diagnostics.Trace.WriteLine("after set for BCP completed.");

      return retCd;
    }

    private bool doTheEncription()
    {
      bool retCd;
      // The source file is the archive already copied to the destination; the encrypted output
      // goes to a fixed holder.phz3 name in the same folder.
      string sFile = outDestination + @"\" + fileName.Trim() + ".phz3";
      string dFile = outDestination + @"\holder.phz3";

      try
      {
        transferPhzCrypto enc = new transferPhzCrypto(phzPw);
        retCd = enc.encryptFile(phzPw, sFile, dFile);
      }
      catch (Exception ex)
      {
        AddErrorMsg("Attempt to encrypt the file failed.");
        AddErrorMsg(ex);
        retCd = false;
      }

      return retCd;
    }

    /// <summary>
    /// starrts the data export process.  The actual export process is started on a separate thread handle.
    /// </summary>
    /// <param name="bcpInit">indicates if processl completed successfulky</param>
    /// <returns>success/failure</returns>
    protected bool dataExport(bool bcpInit)
    {
      // Stays false when no tables are found or the list cannot be read, so an empty table list
      // fails the whole transfer.
      bool retCd = false; ;

      // Assigning the parameter changes only the local copy.
      bcpInit = false;
      if (readTableList() == 0)
      {
        System.Diagnostics.Trace.WriteLine("Before Export of data");
        retCd = ExportData();  // This is not a failure unless out transaction was aborted.
        if (retCd == true)
        {
          System.Diagnostics.Trace.WriteLine("Export of data Passed");
          bcpInit = true;
        }
        else
        {
          System.Diagnostics.Trace.WriteLine("Export of data Failed");
        }
      }


      return retCd;
    }


    /// <summary>
    /// cleans the files and directory which were used by the procss.  This will leave only the encrypted database file.
    /// </summary>
    protected void cleanupDirectories()
    {
      System.Diagnostics.Trace.WriteLine("Zip of export files passed");

      // Data and SQL files go first, then the archive is copied out before the version files and
      // the work folder are removed.
      DeleteDataFiles();
      DeleteSqlFiles();
      CopyToOutDestination();
      DeleteVersionFiles();


      // Recursive delete of the whole work folder; anything still in it is lost.
      Directory.Delete(holdTransferPath, true);
      System.Diagnostics.Trace.WriteLine("Clean up completed");
    }

    /// <summary>
    /// reads the list of tables which will be exported.
    /// </summary>
    /// <returns>0 = tables were found, 1 = the read failed or no tables were found.</returns>
    protected int readTableList()
    {
      // The whole inner exception chain is logged so the server's own message reaches the user.
      Exception innerEx;
      int retCd = 1;

      try
      {
        System.Diagnostics.Trace.WriteLine("Before Read of table list");
        FillTableList();
        System.Diagnostics.Trace.WriteLine("End Read of table list");
        // Zero usable tables counts as failure and returns 1, the same as a read error.
        if (tablesList.Count > 0)
        {
          retCd = 0;
        }
      }
      catch (Exception ex)
      {
        AddErrorMsg("The database is missing a stored procedure.");
        for (innerEx = ex; innerEx != null; innerEx = innerEx.InnerException)
        {
          AddErrorMsg("Server Error -> " + innerEx.Message);
        }
      }

      return retCd;
    }

    /// <summary>
    /// copies the files of the schema cache into the transfer directory.
    /// </summary>
    /// <param name="holdTransferpath">directory the files are copied to.</param>
    /// <returns>always 0.</returns>
    protected int copyFromCacheDirectory(string holdTransferpath)
    {
      int retCds = 0;
      int fileCnt;
      string[] sFiles;

      // transferPath points at the cache folder here; copies go to the saved work path and
      // overwrite existing files.
      sFiles = Directory.GetFiles(transferPath, "*.*");
      for (fileCnt = 0; fileCnt < sFiles.Length; fileCnt++)
      {
        System.Diagnostics.Trace.WriteLine("Copy file from cache " + Path.GetFileName(sFiles[fileCnt]));
        File.Copy(sFiles[fileCnt], holdTransferpath + @"\" + Path.GetFileName(sFiles[fileCnt]), true);
      }

      return retCds;
    }

    /// <summary>
    /// Transfers the schema(database) out of the database into a file.
    /// </summary>
    /// <returns>True/False</returns>
    public bool TransferSchemaOut()
    {
      bool retCd = true;

      ado = phdSqlDalCl.CreatePhdSqlDal("transferDatabase", connStr);

      schemaChangedCl changed = new schemaChangedCl(ado);
      changed.loadChangedList("");   // If this call fails it does not return a exception, the called process writes to the trace

      System.Diagnostics.Trace.WriteLine("Before Read Version Number");
      if (readInstanceVersionNumber())
      {
        System.Diagnostics.Trace.WriteLine("Read Version Passed");
      }
      else
      {
        System.Diagnostics.Trace.WriteLine("Read Version Failed");
        return false;
      }

      System.Diagnostics.Trace.WriteLine("Before Check Directory");
      // Unlike TransferOut, the version is read before the directory is checked, since the schema
      // output path may depend on it.
      if (CheckOutSchemaDirectory() != true)
      {
        System.Diagnostics.Trace.WriteLine("Check Directory Failed");
        return false;
      }
      System.Diagnostics.Trace.WriteLine("Check Directory Passed");

      System.Diagnostics.Trace.WriteLine("Check is output needed");
      // A complete cache means nothing needs to be written and the call returns success.
      if (!isOutputNeeded())
      {
        System.Diagnostics.Trace.WriteLine("Output is not needed.");
        return retCd;
      }
      CleanDirectory();
      System.Diagnostics.Trace.WriteLine("Output is needed.");

      if (!WriteVersionNumber())
      {
        return false;
      }

      System.Diagnostics.Trace.WriteLine("Before Script Database");
      ScriptDatabase(changed);
      System.Diagnostics.Trace.WriteLine("After Script Database");

      return retCd;
    }

    /// <summary>
    /// Leaves transferPath set to the schema cache path on return; TransferOut relies on this to
    /// copy from the cache.
    /// </summary>
    private bool isSchemaPresent()
    {
      bool retCd = false;
      string holdCacheName = transferPath;

      transferPath = makeSchemaOutputPath();
      if (isOutputNeeded() == false)
      {
        retCd = true;
      }

      return retCd;
    }

    /// <summary>
    /// Output is needed when the folder is missing, does not hold exactly 13 files, or the name
    /// checks below do not add up to 13.
    /// </summary>
    private bool isOutputNeeded()
    {
      bool retCd = false;
      int missingCnt = 0;
      string[] files;

      if (!Directory.Exists(transferPath))
      {
        return true;
      }
      files = Directory.GetFiles(transferPath, "*.*");

      // Only the exact total of 13 counts as complete; one extra or one missing file forces a
      // rebuild.
      if (files.Length != 13)
      {
        return true;
      }

      // Each pattern adds the number of files it matches. C_FunctionsScript.sql is counted twice,
      // so 12 distinct names can reach the required 13.
      files = Directory.GetFiles(transferPath, "*.number");
      missingCnt = missingCnt + files.Length;

      // Substring(1) removes the leading backslash so only the bare file name is used as the
      // search pattern.
      files = Directory.GetFiles(transferPath, @"\dbscript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\A_SchemaScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\C_FunctionsScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\B_tableTypesScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\C_FunctionsScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\D_tableScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\E_FunctionsScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\F_F_KeysScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\I_ViewScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\H_proceduresScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\K_TriggersScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      files = Directory.GetFiles(transferPath, @"\L_TriggersScript.sql".Substring(1));
      missingCnt = missingCnt + files.Length;

      if (missingCnt != 13)
      {
        retCd = true;
      }

      return retCd;
    }

    /// <summary>
    /// Changes the database to single user.  This fires off application to application messaging to
    /// properly log users out anf then forces the connection into the database.
    /// </summary>
    /// <param name="dbName">database name</param>
    /// <returns>true/false</returns>
    private bool SingleUser(string dbName)
    {
      bool retCd = true;

      ado.clearParameters();
      ado.CmdType = CommandType.Text;

      //-----------------------------------------------------------------
      // The instant we change this to single user mode all kinds of application messages
      // firew which cause the application items to be disconnected due to clean up.
      // Once single user mode stuff clears we can change the back to multi user mode.
      //-----------------------------------------------------------------

      ado.CmdText = "Alter database [" + dbName.Replace("]", "]]") + "] set SINGLE_USER with Rollback immediate; ";

      try
      {
        ado.openConnection();
        ado.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        retCd = false;
        AddErrorMsg("Unable to gain exclusive access to the database. " + ex.Message);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
        {
          ado.closeConnection();
        }
      }



      return retCd;
    }

    /// <summary>
    /// changes the database back to multi user.
    /// </summary>
    /// <param name="dbName">database name</param>
    /// <returns>true/false</returns>
    private bool MultileUser(string dbName)
    {
      bool retCd = true;
      ado.clearParameters();
      ado.CmdType = CommandType.Text;

      // Uses the same bracket escaping as SingleUser.
      ado.CmdText = "Alter database [" + dbName.Replace("]", "]]") + "] set MULTI_USER; ";

      try
      {
        ado.openConnection();
        ado.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        retCd = false;
        AddErrorMsg("Unable to set the database back to multiple users. " + ex.Message);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
        {
          ado.closeConnection();
        }
      }

      return retCd;
    }

    private void FillTableList()
    {
      string artNbr;

      ado.clearParameters();
      // A constant false is passed here, not the allowUserDefined field.
      ado.AddInputParameter<Boolean>("allowUserDefined", false);
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.readTablesFoDataTransfer";

      // The list is reused when it already exists, so calling this twice never keeps rows from the
      // earlier read.
      if (tablesList == null)
      {
        tablesList = new List<string>();
      }
      else
      {
        tablesList.Clear();
      }

      try
      {
        ado.openConnection();
        ado.ExecuteReader();

        while (ado.Read())
        {
          artNbr = ado.GetString(0);

          if (validTable(artNbr) == true)
          {
            // The name is trimmed only after it passes validTable, which checks the untrimmed
            // value.
            tablesList.Add(artNbr.Trim());
          }
        }
        return;
      }
      catch (Exception ex)
      {
        // The original exception stays as InnerException; readTableList logs that chain.
        throw new Exception("Unable to read the tables for the transfer operation.", ex);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
        {
          ado.closeConnection();
        }
      }
    }

    /// <summary>
    /// Returns false to leave a table out. The checks are case-insensitive substring matches, so
    /// any name that contains a fragment is excluded, for example any glbedit-schema name
    /// containing "t_".
    /// </summary>
    private bool validTable(string testString)
    {
      bool retCd = true;

      if (testString.ToLower().Contains("usertables"))
      {
        retCd = false;
      }

      if (testString.ToLower().Contains("grouplist"))
      {
        retCd = false;
      }

      if (testString.ToLower().Contains("glbedit."))
      {
        if (testString.ToLower().Contains("t_"))
        {
          retCd = false;
        }

        if (testString.ToLower().Contains("staticvars"))
        {
          retCd = false;
        }
      }

      // Covers the bracketed form, where the schema name is followed by "]." and not by ".".
      if (testString.ToLower().Contains("glbedit].") && testString.ToLower().Contains("t_"))
      {
        retCd = false;
      }

      if (testString.ToLower().Contains("glbeditsetup"))
      {
        retCd = false;
      }

      if (testString.ToLower().Contains("glbedit"))
      {
        if (testString.ToLower().Contains("staticvars"))
        {
          retCd = false;
        }

        if (testString.ToLower().Contains("afimport"))
        {
          retCd = false;
        }

        if (testString.ToLower().Contains("autofit"))
        {
          retCd = false;
        }

        if (testString.ToLower().Contains("projforcestd"))
        {
          retCd = false;
        }

        if (testString.ToLower().Contains("projshiftstdt"))
        {
          retCd = false;
        }

        if (testString.ToLower().Contains("projalignstdt"))
        {
          retCd = false;
        }

        if (testString.ToLower().Contains("projtruncstadt"))
        {
          retCd = false;
        }

        if (testString.ToLower().Contains("projforceenddt"))
        {
          retCd = false;
        }

        if (testString.ToLower().Contains("copyprojection"))
        {
          retCd = false;
        }
      }

      if (testString.ToLower().Contains("glbeditsetup"))
      {
        retCd = false;
      }

      return retCd;
    }

    /// <summary>
    /// Each object type goes to its own file; the letter prefixes set the file order, for example
    /// schemas (A) before tables (D) before foreign keys (F).
    /// </summary>
    private void ScriptDatabase(schemaChangedCl changed)
    {
      PhdDbScripter scrp;
      // These names are passed to the check and scalar function scripting steps; the list is
      // sorted before use.
      List<string> noCheckList = new List<string>();

      noCheckList.Add("getDefaultCaseType");
      noCheckList.Add("getDefaultConvention");
      noCheckList.Add("getDefaultCurrency");
      noCheckList.Add("getDefaultPhaseConfiguration");
      noCheckList.Add("getDefaultPhdDate");
      noCheckList.Add("getDefaultWellType");
      noCheckList.Add("LinksGetGroupTypeId");
      noCheckList.Add("validGroupCaseId");
      noCheckList.Add("CheckOnlyOneInitOwnPerCase");
      noCheckList.Sort();

      // Script the databased and all of it's objects.
      scrp = new PhdDbScripter(connStr, IncludeExtendedProps);

      // The connect timeout is 600 seconds, since scripting a large database can be slow.
      scrp.CurrentServer.ConnectionContext.ConnectTimeout = 600;

      scrp.CurrentDatabase(connStr.DataBaseLabel);
      scrp.ScriptDatabase(transferPath + @"\dbscript.sql");

      System.Diagnostics.Trace.WriteLine("Script Schema's");
      scrp.ScriptOneObject(transferPath + @"\A_SchemaScript.sql", "SC", DatabaseName, null, null, false);

      System.Diagnostics.Trace.WriteLine("Script Table Types");
      scrp.ScriptOneObject(transferPath + @"\B_tableTypesScript.sql", "TT", DatabaseName, null, null, false);

      System.Diagnostics.Trace.WriteLine("Script Sequence Generators");
      scrp.ScriptOneObject(transferPath + @"\BB_sequenceTypesScript.sql", "SO", DatabaseName, null, null, false);

      System.Diagnostics.Trace.WriteLine("Script Checks");
      scrp.ScriptOneObject(transferPath + @"\C_FunctionsScript.sql", "CK_FN", DatabaseName, noCheckList, null, false);

      System.Diagnostics.Trace.WriteLine("Script Tables");
      // Only tables and views get the changed list and the allowUserDefined flag.
      scrp.ScriptOneObject(transferPath + @"\D_tableScript.sql", "U", DatabaseName, null, changed, allowUserDefined);

      System.Diagnostics.Trace.WriteLine("Script Scalar Function");
      scrp.ScriptOneObject(transferPath + @"\E_FunctionsScript.sql", "FN", DatabaseName, noCheckList, null, false);

      System.Diagnostics.Trace.WriteLine("Script FK");
      // The file name was changed by placing a _ before "Keys" to prevent the files from being embedded into the phz3 file.
      scrp.ScriptOneObject(transferPath + @"\F_F_KeysScript.sql", "FK", DatabaseName, null, null, false);

      System.Diagnostics.Trace.WriteLine("Script Views");
      scrp.ScriptOneObject(transferPath + @"\I_ViewScript.sql", "V", DatabaseName, null, changed, allowUserDefined);

      System.Diagnostics.Trace.WriteLine("Script Stored Procedures");
      scrp.ScriptOneObject(transferPath + @"\H_proceduresScript.sql", "P", DatabaseName, null, null, false);

      System.Diagnostics.Trace.WriteLine("Script Assembly");
      scrp.ScriptOneObject(transferPath + @"\G_AssyScript.sql", "AS", DatabaseName, null, null, false);

      System.Diagnostics.Trace.WriteLine("Script Triggers");
      scrp.ScriptOneObject(transferPath + @"\K_TriggersScript.sql", "DbT", DatabaseName, null, null, false);
      // K_ holds the database triggers and L_ the table triggers.
      scrp.ScriptOneObject(transferPath + @"\L_TriggersScript.sql", "TbT", DatabaseName, null, null, false);

      System.Diagnostics.Trace.WriteLine("End Script Database");
    }



    private bool ExportData()
    {
      int ndx;
      bool exported = true;

      System.Diagnostics.Trace.WriteLine("New version ");

      System.Diagnostics.Trace.WriteLine("Before Get BCP Connection ");
      if (GetBcpConnection() == false)
      {
        System.Diagnostics.Trace.WriteLine("BCP Connection Attempt Failed");
        return false;
      }

      System.Diagnostics.Trace.WriteLine("Set Single User");
      // The result is ignored, so the export goes ahead even if single user mode could not be set.
      TransferDatabase.SingleUser(hDbc, DatabaseName);

      System.Diagnostics.Trace.WriteLine("Loop for Export Data");
      // The loop stops at the first table that fails, and the result then reports the partial
      // export as a failure.
      for (ndx = 0; ndx < tablesList.Count; ndx++)
      {
        System.Diagnostics.Trace.WriteLine("Init for " + tablesList[ndx]);
        if (InitBcpForTable(ndx) == false)
        {
          System.Diagnostics.Trace.WriteLine("Init for " + tablesList[ndx] + " Failed" );
          exported = false;
          break;
        }

        System.Diagnostics.Trace.WriteLine("Export for " + tablesList[ndx]);
        if (ExportTable() == false)
        {
          System.Diagnostics.Trace.WriteLine("Export for " + tablesList[ndx] + " Failed");
          exported = false;
          break;
        }
      }

      System.Diagnostics.Trace.WriteLine("Set Multi User");
      // Always runs after the loop so the database is returned to multi user even after a table
      // fails.
      bool retCd = TransferDatabase.MultiUser(hDbc, DatabaseName) && exported;

      System.Diagnostics.Trace.WriteLine("End Export Data");
      return retCd;
    }


    private bool ExportTable()
    {
      bool retCd = true;
      int rowCount = 0;

      // rowCount is filled by the call but is not used.
      if (TransferDatabase.exec_Bcp(hDbc, ref rowCount) == false)
      {
        retCd = false;
      }

      return retCd;
    }

    private bool InitBcpForTable(int ndx)
    {
      bool retCd = true;

      string tblToOut;
      //--------------------------------
      //Transfer the table.
      //--------------------------------

      tblToOut = AddBrackets(tablesList[ndx]);
      // The bracketed name is used both for the bulk copy and to build the data and error file
      // names.
      if (TransferDatabase.init_BcpOut(hDbc, tblToOut, MakeDataFileName(tblToOut), MakeErrFileName(tblToOut)) == false)
      {
        retCd = false;
      }

      return retCd;
    }

    /// <summary>
    /// compresses the exported files into the phz3 file.
    /// </summary>
    /// <param name="dbLabel"></param>
    /// <returns>true if everything goes well.</returns>
    protected bool ZipExportedData(string dbLabel)
    {
      bool retCd = true;

      System.Diagnostics.Trace.WriteLine("Start zip files");
      PRIVARA.Common.Zip.PhdZipFiles phzZip = new PRIVARA.Common.Zip.PhdZipFiles();
      // The archive is written into the same folder it compresses; the file check below is the
      // only proof of success.
      phzZip.ZipDirectory(transferPath, transferPath, fileName, ".phz3");

      if (!File.Exists(transferPath + @"\" + fileName + ".phz3"))
      {
        System.Diagnostics.Trace.WriteLine("Zip Files failed");
        retCd = false;
      }

      return retCd;
    }

    /// <summary>
    /// Writes the version number into a file so the in transfer can make sure that the 
    /// data being transfered in will fit into the database.
    /// </summary>
    /// <returns>true means the write was successsful.</returns>
    private bool WriteVersionNumber()
    {
      bool retCd = true;

      if (!Directory.Exists(transferPath))
      {
        Directory.CreateDirectory(transferPath);
      }

      // The writer is opened before the version check, so an invalid version still leaves an empty
      // version.number file behind.
      StreamWriter sw = new StreamWriter(transferPath.Trim() + @"\version.number");
      string sVersion;

      // A major id of zero or below means the version was not read, and the write is refused.
      if (majorId <= 0)
      {
        AddErrorMsg("The database version number was not found or not read correctly.");
        sw.Close();
        return false;
      }

      // Four numbers separated by spaces, for example "5 2 17 0".
      sVersion = majorId.ToString() + " " +
                 minorId.ToString() + " " +
                 buildNumber.ToString().Trim() + " " +
                 preReleaseNumber.ToString();

      try
      {
        sw.WriteLine(sVersion);
      }
      catch (Exception ex1)
      {
        AddErrorMsg("Unable to store the database version number.  System error follows.");
        AddErrorMsg(ex1);
        retCd = false;
      }
      finally
      {
        sw.Close();
      }

      return retCd;
    }

    private bool CopyToOutDestination()
    {
      bool retCd = true;

      System.Diagnostics.Trace.WriteLine("begin copy to destination.");

      System.Diagnostics.Trace.WriteLine("output destination " + outDestination.Trim());

      System.Diagnostics.Trace.WriteLine("transfer path " + transferPath + @"\" + fileName.Trim() + ".phz3");

      if (!Directory.Exists(outDestination))
      {
        Directory.CreateDirectory(outDestination);
      }

      // Overwrites any file with the same name at the destination and then removes the work copy,
      // so only one archive remains.
      File.Copy(transferPath + @"\" + fileName.Trim() + ".phz3", outDestination + @"\" + fileName.Trim() + ".phz3", true);
      File.Delete(transferPath + @"\" + fileName.Trim() + ".phz3");

      System.Diagnostics.Trace.WriteLine("end copy to destination.");
      return retCd;
    }
  }
}
