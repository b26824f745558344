/*
 * Imports an exported database package into a SQL Server instance and rebuilds it as a new
 * database. TransferIn drives the steps in a fixed order. It checks the working directory, copies
 * the package into it, checks the connection and instance, then decrypts, unzips and patches the
 * scripts, and compares version numbers. Next it creates the database from the unpacked .sql
 * scripts, or through an external schema tool when there are none, then bulk-loads every exported
 * table with foreign keys switched off. Each step returns a bool and records its own error
 * message, and a false result stops the later steps. State is shared through fields of the base
 * class, such as the working path, the DAL object ado, the BCP handle hDbc and DatabaseName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Diagnostics;

using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.Resources;
using PRIVARA.Common.Zip;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using System.Text.RegularExpressions;

namespace PRIVARA.PhdSql.ManageDatabase
{
   public class transferDatabaseIn : TransferDatabase
   {

      /// <summary>
      /// When true, a non-empty working directory is emptied with CleanDirectory before the import;
      /// when false, a non-empty directory fails the check.
      /// </summary>
      private bool forceDirClean;
      /// <summary>
      /// Full path of the package file the caller passed in; CopySourceFile copies it into the
      /// working directory.
      /// </summary>
      private string sourceTransferFile;
      /// <summary>
      /// Set only by CheckSourceDirectory, from the directory part of sourceTransferFile.
      /// </summary>
      private string sourceTransferPath;

      /// <summary>
      /// Version read from the package's version.number file by ReadInVesionNumber;
      /// CheckVersionNumber compares it with the instance's majorId and minorId, and
      /// updateVersionNumber writes it out.
      /// </summary>
      private int inMajId;
      private int inMinId;
      private int inBuildNumber;
      private int inPreReleaseNumber;
      /// <summary>
      /// Appended to holdTransferPath, not to transferPathIn, to locate the table-types script that
      /// removeCollation rewrites.
      /// </summary>
      const string collationCleanUpPath = "\\temp\\transfer\\B_tableTypesScript.sql";
      /// <summary>
      /// Removed from the table-types script, so each column takes the target database's default
      /// collation.
      /// </summary>
      const string collationLabel = "COLLATE SQL_Latin1_General_CP1_CI_AS";

      /// <summary>
      /// Option codes passed to Control_bcp and Control_bcpBatch in setupBcpFile; their values are
      /// kept as they stand.
      /// </summary>
      const int BCPBATCH = 4;
      const int BCPKEEPIDENTITY = 8;
      /// <summary>
      /// Value passed with BCPBATCH to Control_bcpBatch for every table.
      /// </summary>
      static int batchSize = 500000;

      /// <summary>
      /// Integrated-security form. A non-empty workDir makes the base class's transferPath the
      /// working directory. Otherwise the working directory is "&lt;current dir&gt;\temp\transfer",
      /// and the base path is kept in holdTransferPath, which TransferIn deletes recursively after
      /// a successful import.
      /// </summary>
      public transferDatabaseIn(string srvLabel, string dbLabel, string sourceFile,
                                          string workDir, string phzPw, bool force = true)
                              : base(srvLabel, dbLabel, false, sourceFile, workDir, phzPw, false)
      {

         sourceTransferFile = sourceFile;

         if (workDir != null && workDir != "")
         {
            transferPathIn = transferPath;
         }
         else
         {
            transferPathIn = Directory.GetCurrentDirectory() + "\\temp\\transfer";
            holdTransferPath = transferPath;
         }

         forceDirClean = force;
      }

      /// <summary>
      /// Same setup as the other constructor, but it passes a user id and password to the base
      /// class, and forceDirClean defaults to false.
      /// </summary>
      public transferDatabaseIn(string srvLabel, string dbLabel, string userId, string pw, string sourceFile,
                                string workDir, string phzPw, bool force = false)
                              : base(srvLabel, dbLabel, userId, pw, false, sourceFile, workDir, phzPw, true)
      {

         sourceTransferFile = sourceFile;

         if (workDir != null && workDir != "")
         {
            transferPathIn = transferPath;
         }
         else
         {
            transferPathIn = Directory.GetCurrentDirectory() + "\\temp\\transfer";
            holdTransferPath = transferPath;
         }

         forceDirClean = force;
      }

      /// <summary>
      /// The order matters. The decrypt step must come before unzip, because unzip opens the .phz3
      /// files. Collation cleanup must precede schema creation, and foreign keys must be disabled
      /// before BCP loads tables in arbitrary order. It returns false as soon as any validation
      /// fails.
      /// </summary>
      public bool TransferIn()
      {
         bool b_rc = false;
         bool cont = true;

         // The DAL object is created first because readErrMsg, CheckDuplicate, the FK steps and
         // resetRecoveryMode all reuse it.
         ado = phdSqlDalCl.CreatePhdSqlDal("transferDatabase", connStr);

         if (!ValidDirectoryAndFile()) return false;
         if (!ValidConnection()) return false;
         if (!ValidInstance()) return false;
         System.Diagnostics.Trace.WriteLine("Before decrypt file.");
         cont = decryptFile();
         if (cont)
            System.Diagnostics.Trace.WriteLine("After decrypt file, Passed");
         else
            System.Diagnostics.Trace.WriteLine("After decrypt file, Failed");

         if (cont)
         {
            cont = unZipExportedData();

            if (cont)
            {

               cont = removeCollation();
            }


            if (cont)
            {
               // A version mismatch cleans the directory and returns at once, so TransferComplete
               // is not called on this path.
               cont = CheckVersionNumber();
               if (!cont)
               {
                  CleanDirectory();
                  return false;
               }
            }

            if (cont)
            {
               // If unpacked .sql scripts exist, the schema is built from them. Otherwise
               // NewDatabase builds it with NewSchemaDatabase.exe.
               if (CheckForSqlFiles())
               {
                  cont = TransferDatabaseSchema();
               }
               else
               {
                  cont = NewDatabase();
               }
            }

            if (cont)
            {
               cont = importTheData();
               if (cont)
                  b_rc = true;
            }
         }

         // On success the work files and the held base directory are removed, and the new database
         // goes back to simple recovery after being BULK_LOGGED for the load. On failure only the
         // log files are deleted, so the unpacked files stay for inspection.
         if (cont)
         {
            CleanDirectory();
            System.IO.Directory.Delete(holdTransferPath, true);
            System.Diagnostics.Trace.WriteLine("Before reset recovery");
            resetRecoveryMode();
            System.Diagnostics.Trace.WriteLine("after reset recovery");
         }
         else
         {
            DeleteLogFiles();
         }

         TransferComplete(b_rc);
         Trace.WriteLine("End of Transfer In function");
         return cont;
      }

      /// <summary>
      /// A package that is not encrypted passes unchanged with rc true. An encrypted one is
      /// decrypted to holder.phz3 in the same directory. Any exception, such as one thrown for a
      /// wrong password, is reported with the message text from readErrMsg.
      /// </summary>
      private bool decryptFile()
      {

         transferPhzCrypto TPC;
         bool rc = true;
         try
         {

            TPC = new transferPhzCrypto(phzPw);

            if (TPC.isEncryptedFile(transferPathIn + "\\" + fileName + ".phz3"))
            {
               rc = TPC.decryptFile(transferPathIn + "\\" + fileName + ".phz3", transferPathIn + "\\holder.phz3");
            }
         }
         catch (System.Exception exc)
         {

            AddErrorMsg(readErrMsg());
            rc = false;
         }
         return rc;
      }

      /// <summary>
      /// Reads the first label, in label order, from the transpwMsg table. If there is no row, a
      /// blank value or a query error, it falls back to "Invalid Password.".
      /// </summary>
      private string readErrMsg()
      {
         string label = string.Empty;
         ado.clearParameters();
         ado.CmdType = System.Data.CommandType.Text;
         ado.CmdText = "select top (1) label from phddefaults.labels.transpwMsg order by label;";
         try
         {
            ado.openConnection();
            ado.ExecuteReader();
            if (ado.Read())
            {

               label = ado.GetString(0).Trim();
            }
            if (label == null || label == string.Empty)
               label = "Invalid Password.";
         }
         catch (System.Exception exc)
         {
            AddErrorMsg(exc);
            label = "Invalid Password.";

         }
         finally
         {
            ado.closeConnection();
         }
         return label;
      }

      /// <summary>
      /// Reads the whole script, strips every occurrence of collationLabel and overwrites the file.
      /// A missing file throws, so it is caught here and the whole transfer fails.
      /// </summary>
      private bool removeCollation()
      {
         bool rc = true;
         try
         {
            System.IO.StreamReader SR = new System.IO.StreamReader(holdTransferPath + collationCleanUpPath);
            string fileString = SR.ReadToEnd();
            SR.Close();
            fileString = fileString.Replace(collationLabel, "");
            StreamWriter SW = new StreamWriter(holdTransferPath + collationCleanUpPath, false);
            SW.Write(fileString);
            SW.Close();
         }
         catch (System.Exception exc)
         {

            rc = false;
            AddErrorMsg("Collation clean up failed. " + exc.Message);
         }
         return rc;
      }

      private bool CheckVersionNumber()
      {
         bool rc = true;
         Trace.WriteLine("Begin version number check.");
         // The instance version must be loaded first, because majorId and minorId come from
         // readInstanceVersionNumber. For example, with instance 5.2, package 5.3 is refused,
         // while packages 5.1 and 4.9 are accepted.
         if (!readInstanceVersionNumber()) return false;
         if (!ReadInVesionNumber()) return false;

         // The package is refused if its major number is higher than the instance's, or if the
         // major numbers match and its minor number is higher. Build and pre-release numbers are
         // not compared.
         if (inMajId > majorId)
         {
            rc = false;
         }

         if (inMajId == majorId && inMinId > minorId)
         {
            rc = false;
         }


         if (rc)
            Trace.WriteLine("version number check passed.");
         else
            Trace.WriteLine("version number check failed.");


         return rc;
      }

      /// <summary>
      /// Expects the first line of version.number to hold four space-separated integers, for
      /// example "5 2 17 0". An empty file returns false. A line with fewer than four tokens throws
      /// IndexOutOfRangeException, which the catch turns into false.
      /// </summary>
      private bool ReadInVesionNumber()
      {
         bool rc = true;
         if (!System.IO.File.Exists(transferPathIn + "\\version.number"))
         {
            AddErrorMsg("The file containing the database version number was not found.");
            return false;
         }
         System.IO.StreamReader sr = new System.IO.StreamReader(transferPathIn + "\\version.number");
         string cStr;

         try
         {
            cStr = sr.ReadLine();
            if (cStr == null)
            {
               rc = false;
            }
            else
            {
               string[] list = cStr.Split(' ');
               if (!int.TryParse(list[0], out inMajId)) rc = false;
               if (!int.TryParse(list[1], out inMinId)) rc = false;
               if (!int.TryParse(list[2], out inBuildNumber)) rc = false;
               if (!int.TryParse(list[3], out inPreReleaseNumber)) rc = false;
            }

         }
         catch (System.Exception exc)
         {
            rc = false;
         }
         finally
         {
            sr.Close();

         }
         return rc;
      }

      /// <summary>
      /// Each *.expDat file holds one table. An empty list means the package had no data, which
      /// counts as a failure. The loop stops at the first table that fails setup or import. Even
      /// when all succeed, any leftover .errLog file fails the step.
      /// </summary>
      private bool ImportData()
      {

         string[] fileList;
         string tableName;
         bool rc = true;

         fileList = System.IO.Directory.GetFiles(transferPathIn, "*.expDat");

         if (fileList.Length == 0)
         {
            return false;
         }

         for (int i = 0; i < fileList.Length; i++)
         {
            tableName = TableNameFromFile(fileList[i]);
            // Rows of the logged-in-user table are never imported.
            if (tableName.ToLower().Contains("loggedinuser")) continue;

            if (validTable(tableName))
            {
               System.Diagnostics.Trace.WriteLine("Importing table " + tableName);
               if (!setupBcpFile(tableName, fileList[i]))
               {
                  System.Diagnostics.Trace.WriteLine("Setup BCP for the table " + tableName.Trim() + " Failed.");
                  rc = false;
                  break;
               }

               if (!ImportTable())
               {
                  System.Diagnostics.Trace.WriteLine("Importing the table " + tableName.Trim() + " Failed.");
                  System.Diagnostics.Trace.WriteLine("There is a log file named " + tableName.Trim() + ".errLog located in this directory " + transferPathIn);
                  System.Diagnostics.Trace.WriteLine("Please locate the file and contact support.");
                  System.Diagnostics.Trace.WriteLine("The database was created but is not valid and should be deleted.");
                  rc = false;
                  break;
               }
            }
         }

         if (rc)
         {
            if (AnyImportErrors())
               rc = false;
         }

         return rc;
      }

      /// <summary>
      /// Returns false for tables that must not be loaded. The test is a case-insensitive substring
      /// match on the schema-qualified name. For example, "glbEdit.t_Foo" is excluded, and so is
      /// any name containing both "glbedit" and "autofit". "dbo.Cases" is kept, but
      /// "cases.copyQualifier_1" is excluded.
      /// </summary>
      private bool validTable(string testString)
      {
         bool rc = true;

         if (testString.ToLower().Contains("usertables")) rc = false;
         if (testString.ToLower().Contains("grouplist")) rc = false;

         if (testString.ToLower().Contains("glbedit."))
         {
            if (testString.ToLower().Contains("t_")) rc = false;
            if (testString.ToLower().Contains("staticvars")) rc = false;
         }
         // Covers the bracketed form "[glbEdit].", where the dot follows the closing bracket.
         if (testString.ToLower().Contains("glbedit].") && testString.ToLower().Contains("t_"))
            rc = false;

         if (testString.ToLower().Contains("glbeditsetup")) rc = false;

         if (testString.ToLower().Contains("glbedit"))
         {
            if (testString.ToLower().Contains("staticvars")) rc = false;
            if (testString.ToLower().Contains("afimport")) rc = false;
            if (testString.ToLower().Contains("autofit")) rc = false;
            if (testString.ToLower().Contains("projforcestd")) rc = false;
            if (testString.ToLower().Contains("projshiftstdt")) rc = false;
            if (testString.ToLower().Contains("projalignstdt")) rc = false;
            if (testString.ToLower().Contains("projtruncstadt")) rc = false;
            if (testString.ToLower().Contains("projforceenddt")) rc = false;
            if (testString.ToLower().Contains("copyprojection")) rc = false;
         }

         if (testString.ToLower().Contains("cases") && testString.ToLower().Contains("copyqualifier_")) 
            rc = false;

         if (testString.ToLower().Contains("glbeditsetup"))
            rc = false;

         return rc;
      }

      /// <summary>
      /// Steps run in order and short-circuit. First it binds the data file and a per-table error
      /// file to the BCP handle, then sets the keep-identity option, then the batch size. A failed
      /// step skips the later ones.
      /// </summary>
      private bool setupBcpFile(string tableName, string dataPath)
      {
         bool rc = true;
         if (!init_BcpFile(hDbc, tableName, dataPath, MakeErrFileName(tableName)))
         {
            rc = false;
         }

         if (rc && !Control_bcp(hDbc, BCPKEEPIDENTITY, true))
         {
            rc = false;
         }

         if (rc && !Control_bcpBatch(hDbc, BCPBATCH, batchSize))
         {
            rc = false;
         }
         return rc;
      }

      /// <summary>
      /// Foreign keys are turned off so tables can load in any order. The BCP connection is opened
      /// only when disabling succeeded. When disabling fails, only a trace line records it and rc
      /// stays true.
      /// </summary>
      private bool importTheData()
      {
         bool rc = true;

         Trace.WriteLine("Disable FK");
         if (DisableFks())
         {
            Trace.WriteLine("Disable FK Passed");
            if (!GetBcpConnection())
            {
               Trace.WriteLine("BCP Connection Attempt Failed.");
               AddErrorMsg("BCP Connection Attempt Failed.");
               return false;
            }

         }
         else
         {
            Trace.WriteLine("Disable FK failed");
         }


         if (rc)
         {
            rc = ImportData();

            if (rc)
            {
               // Re-enabling runs only when every table loaded. It uses WITH CHECK, so rows that
               // break a foreign key make this step fail.
               rc = EnableFks();
            }

         }

         if (rc)
            Trace.WriteLine("Data Import Passed");
         else
            Trace.WriteLine("Data Import failed");

         return rc;
      }

      /// <summary>
      /// Adds the Phd prefix, then replaces every character that is not a letter or digit with '_'.
      /// Replace swaps every occurrence of that character at once, so "my db-1" becomes "my_db_1".
      /// CheckDuplicate may then add a numeric suffix before the database and its objects are
      /// created.
      /// </summary>
      private bool TransferDatabaseSchema()
      {
         bool rc = true;

         DatabaseName = DatabasePrefix.AddPhdToName(DatabaseName);

         for (int i = 0; i < DatabaseName.Length; i++)
         {
            if (!System.Char.IsLetterOrDigit(DatabaseName[i]))
            {
               DatabaseName = DatabaseName.Replace(DatabaseName[i], '_');
            }
         }
         Trace.WriteLine("Check for duplicate database names.");
         rc = CheckDuplicate();
         Trace.WriteLine("After for duplicate database names.");

         if (rc)
            rc = CreateDatabase();

         if (rc)
         {
            rc = CreateDatabaseObjects();
         }

         return rc;
      }

      /// <summary>
      /// The CREATE and ALTER statements go through the SMO wrapper with the quoted, prefixed name.
      /// After that, NewSchemaDatabase.exe from the current directory builds the schema. The tool
      /// runs even if the SQL steps failed, and a non-zero exit code makes the result false.
      /// </summary>
      private bool NewDatabase()
      {
         bool rc = true;
         System.Diagnostics.Process process = new System.Diagnostics.Process();
         System.Diagnostics.ProcessStartInfo startinfo = new System.Diagnostics.ProcessStartInfo();

         PhdSmoBase SMO = new PhdSmoBase(connStr);
         string b = "create database " + QuoteDbName(DatabasePrefix.AddPhdToName(DatabaseName));
   
         rc = SMO.CreateNewDatabase(b);
         // This alter uses the same prefixed name as the create statement above, and runs only
         // when the create succeeded.
         b = "alter database " + QuoteDbName(DatabasePrefix.AddPhdToName(DatabaseName)) + " SET recovery BULK_LOGGED WITH NO_WAIT;";
         if (rc)
            rc = SMO.CreateNewDatabase(b);



         startinfo.FileName = Directory.GetCurrentDirectory() + "\\NewSchemaDatabase.exe";
         startinfo.Arguments = BuildCommandLine();
         process.StartInfo = startinfo;
         process.Start();
         process.WaitForExit();
         if (process.ExitCode != 0)
         {
            rc = false;
         }

         return rc;
      }

      /// <summary>
      /// Wraps a name in brackets and doubles any closing bracket, so "a]b" becomes "[a]]b]" and a
      /// null becomes "[]".
      /// </summary>
      private static string QuoteDbName(string name)
      {
         return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
      }

      private string BuildCommandLine()
      {
         StringBuilder cStr = new StringBuilder();

         // Integrated security passes only the server and database. Otherwise the user name and
         // password go on the command line too. Each value is quoted, so spaces or quotes in it
         // stay in one argument.
         if (connStr.IntegratedSecurity)
         {
            cStr.Append("/server:" + CreateSupportDbs.QuoteArg(connStr.SrvLabel) + " /database:" + CreateSupportDbs.QuoteArg(DatabaseName));
         }
         else
         {
            cStr.Append("/server:" + CreateSupportDbs.QuoteArg(connStr.SrvLabel) + " /database:" + CreateSupportDbs.QuoteArg(DatabaseName) + " /username:" + CreateSupportDbs.QuoteArg(connStr.UserName) + " /password:" + CreateSupportDbs.QuoteArg(connStr.PassW));
         }
         return cStr.ToString();
      }

      /// <summary>
      /// Runs every .sql file except the dbscript file, in the order GetFiles returns them, against
      /// the prefixed database. Table and view scripts pass true as the last argument and all other
      /// scripts pass false. It stops at the first script that fails, and if there are no .sql
      /// files it returns false.
      /// </summary>
      private bool CreateDatabaseObjects()
      {
         PhdSmoBase SMO = new PhdSmoBase(connStr);
         System.IO.StreamReader sr = null;
         string cStr;
         bool rc = true; ;
         Trace.WriteLine("Begin create database objects.");
         try
         {

            string[] fileList = System.IO.Directory.GetFiles(transferPathIn, "*.sql");

            if (fileList.Length == 0)
            {
               rc = false;
            }
            else
            {
               for (int i = 0; i < fileList.Length; i++)
               {
                  // This match is case-sensitive, unlike the lower-cased tests below.
                  if (!fileList[i].Contains("dbscript"))
                  {
                     Trace.WriteLine("Script File " + System.IO.Path.GetFileName(fileList[i]));
                     sr = new StreamReader(fileList[i]);
                     cStr = sr.ReadToEnd();
                     if (fileList[i].ToLower().Contains("tablescript") || fileList[i].ToLower().Contains("viewscript"))
                     {
                        rc = SMO.ExecuteSqlScript(cStr, DatabasePrefix.AddPhdToName(DatabaseName), true);
                     }
                     else
                     {

                        if (fileList[i].ToLower().Contains("proceduresscript"))
                        {
                           // Procedures in the glbEditSetup schema are cut from the procedures
                           // script, matching validTable, which also skips that schema's data.
                           cStr = RemoveSchema(cStr, "glbEditSetup");
                        }
                        rc = SMO.ExecuteSqlScript(cStr, DatabasePrefix.AddPhdToName(DatabaseName), false);
                     }
                     sr.Close();

                     if (!rc) break;
                  }
               }
            }
         }
         catch (System.Exception exc)
         {
            AddErrorMsg(exc);
            rc = false;
         }
         finally
         {
            // Closes the reader still open if ExecuteSqlScript threw, because the loop's own Close
            // is skipped in that case.
            if (sr != null)
               sr.Close();
         }
         if (rc)
            Trace.WriteLine("create database objects passed.");
         else
            Trace.WriteLine("create database objects failed.");
         return rc;
      }


      /// <summary>
      /// Creates the database under the prefixed name, then sets BULK_LOGGED recovery for the bulk
      /// load. When the create fails, each reason the SMO wrapper puts in failureList is added as
      /// its own error message.
      /// </summary>
      private bool CreateDatabase()
      {
         Trace.WriteLine("Begin Create Database.");
         string dbName;
         List<string> failureList;
         PhdSmoBase SMO = new PhdSmoBase(connStr);
         bool rc = true;
         dbName = "create database " + DatabasePrefix.AddPhdToName(DatabaseName); ;
         failureList = new List<string>();
         rc = SMO.CreateNewDatabase(dbName, failureList);
         if (rc)
         {
            dbName = "alter database " + DatabasePrefix.AddPhdToName(DatabaseName) + " SET recovery BULK_LOGGED WITH NO_WAIT;";
            rc = SMO.CreateNewDatabase(dbName);
            if (!rc)
            {
               AddErrorMsg("Alter Database Recovery mode failed for " + DatabaseName.Trim() + ".");
               Trace.WriteLine("Alter Database Recovery mode failed.");
            }

         }
         else
         {
            AddErrorMsg("The Transfer In process failed because the database named " + DatabaseName.Trim() + " could not be created, causes are list below this line.");
            for (int j = 0; j < failureList.Count; j++)
            {
               AddErrorMsg(failureList[j]);
            }
            Trace.WriteLine("Create Database Failed.");
         }
         Trace.WriteLine("End Create Database.");
         return rc;
      }

      /// <summary>
      /// Runs the bulk copy set up by setupBcpFile on hDbc. The copied row count is returned
      /// through rows but not used.
      /// </summary>
      private bool ImportTable()
      {
         bool rc = true;
         int rows = 0;
         if (!exec_Bcp(hDbc, ref rows))
         {
            rc = false;
         }
         return rc;
      }

      /// <summary>
      /// Binds one table's data file and error file to the BCP handle, like the first step of
      /// setupBcpFile, but records an error message on failure.
      /// </summary>
      private bool InitBcpForTable(string tName, string fileName)
      {
         bool rc = true;

         if (!init_BcpFile(hDbc, tName, fileName, MakeErrFileName(tName)))
         {

            AddErrorMsg("Initialization for the table, " + tName + " failed.");
            rc = false;
         }

         return rc;
      }

      private bool DisableFks()
      {
         bool rc = true;
         Trace.WriteLine("Begin Disabling FK");
         ado.clearParameters();
         // sp_msforeachtable replaces the ? with each table name, so every constraint on every
         // table is switched off.
         ado.AddInputParameter<string>("Command1", "ALTER TABLE ? NOCHECK CONSTRAINT all");
         ado.CmdType = CommandType.StoredProcedure;
         ado.CmdText = "sp_msforeachtable";
         try
         {
            ado.openConnection();
            ado.ExecuteNonQuery();
         }
         catch (System.Exception exc)
         {
            AddErrorMsg("Disable of FK failed.");
            Trace.WriteLine("Disable of FK failed.");
            rc = false;
         }
         finally
         {
            ado.closeConnection();
         }
         Trace.WriteLine("End Disabling FK");
         return rc;

      }

      private bool EnableFks()
      {
         bool rc = true;
         Trace.WriteLine("Begin Enabling FK");
         ado.clearParameters();
         ado.AddInputParameter<string>("Command1", "ALTER TABLE ? WITH CHECK CHECK CONSTRAINT all");
         ado.CmdType = CommandType.StoredProcedure;
         ado.CmdText = "sp_msforeachtable";
         try
         {
            ado.openConnection();
            ado.ExecuteNonQuery();
         }
         catch (System.Exception exc)
         {
            AddErrorMsg("Enabling FK failed.");
            Trace.WriteLine("Enabling FK Failed");
            rc = false;
         }
         finally
         {
            ado.closeConnection();
         }
         Trace.WriteLine("End Enabling FK");
         return rc;
      }
      /// <summary>
      /// Uses two regular expressions, both case-insensitive and in single-line mode, so '.' also
      /// matches newlines. The first removes each "create procedure &lt;schema&gt;." block, with or
      /// without brackets around the schema and with spaces or non-breaking spaces between words. A
      /// block runs up to the next "create procedure" or the end of the text. The second removes a
      /// trailing GO / SET ANSI_NULLS ON / GO / SET QUOTED_IDENTIFIER ON / GO block. The result is
      /// trimmed.
      /// </summary>
      public string RemoveSchema(string input, string schemaName)
      {
         if (string.IsNullOrEmpty(input))
            return input;

         // Escape schema name in case it contains special chars
         string escapedSchema = Regex.Escape(schemaName);

var sqlServerPattern =
@"(?is)create[\s\u00A0]+procedure[\s\u00A0]+\[?" + escapedSchema + @"\]?\..*?(?=create[\s\u00A0]+procedure|$)";

// For example, "create procedure [glbEditSetup].p1 ... create procedure dbo.p2 ..." keeps only the
// part from "create procedure dbo.p2".
var replaced = Regex.Replace(input, sqlServerPattern, string.Empty);
string schemaClosePattern = @"(?is)GO\s+SET\s+ANSI_NULLS\s+ON\s+GO\s+SET\s+QUOTED_IDENTIFIER\s+ON\s+GO\s*$";

return Regex.Replace(replaced, schemaClosePattern, string.Empty).Trim();

    }

   /// <summary>
   /// Queries sys.databases with the candidate name. While it exists, it tries nameTry_1, nameTry_2
   /// and so on, reusing the open connection and only swapping the parameter. For example, if PhdX
   /// and PhdX_1 exist, DatabaseName ends as PhdX_2. The final name is written to the registry
   /// value "transferName".
   /// </summary>
   private bool CheckDuplicate()
   {

      PHDRegistryCurrentUser winRegIn = new PHDRegistryCurrentUser(Phd_WinEnum.isTransfer);
      bool rc = true;
      bool continueUp = true;
      string name;
      string nameTry;
      int attempts = 0;

      Trace.WriteLine("Begin check duplicate name.");
      nameTry = DatabaseName;
      ado.clearParameters();
      ado.AddInputParameter<string>("dbName", DatabaseName);
      ado.CmdType = CommandType.Text;
      ado.CmdText = @"select d.Name 
          from sys.databases d
          where d.Name = @dbName; ";
      try
      {
         ado.openConnection();
         while (continueUp)
         {
            ado.ExecuteReader();
            if (ado.Read())
            {
               name = ado.GetString(0).Trim();
               
               // The reader must be closed before the next ExecuteReader on the same connection.
               ado.CloseReader();
               
               attempts++;
               Trace.WriteLine("Check duplicate name, attempt number " + attempts.ToString());
               // The tenth hit stops the search with rc false. DatabaseName keeps the last suffix
               // tried, _9, and that name is still written to the registry below.
               if (attempts >= 10)
               {
                  AddErrorMsg("There are already ten databases using the name, " + nameTry + ".");
                  AddErrorMsg("These database have a numeric value appended to the name, example " + nameTry + "_3.");
                  Trace.WriteLine("Check duplicate name exceeded max attempts.");
                  break;
               }
               DatabaseName = nameTry + "_" + attempts.ToString();
               ado.SetInputParameter<string>("dbName", DatabaseName);
               rc = false;
            }
            else
            {
               rc = true;
               continueUp = false;
            }
         }

         winRegIn.openKey(Phd_WinEnum.isTransfer);
         winRegIn.SetValue("transferName", DatabaseName);
         winRegIn.Close();
      }
      catch (System.Exception exc)
      {
         rc = false;

      }
      finally
      {
         if (ado.State != ConnectionState.Closed)
         {
            ado.closeConnection();
            Trace.WriteLine("End Check Duplicate name.");
         }
      }
      return rc;
   }

      /// <summary>
      /// Deletes log files first, then counts any *.errLog that remain. The search is in the parent
      /// of transferPathIn: for "C:\w\temp\transfer" it looks in "C:\w\temp".
      /// </summary>
      private bool AnyImportErrors()
      {
         bool rc = false;

         DeleteLogFiles();
         string[] list = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(transferPathIn), "*.errLog");
         if (list.Length != 0)
         {
            rc = true;
         }

         return rc;
      }

      /// <summary>
      /// Export file names use '#' in place of the schema dot, so "dbo#Cases.expDat" becomes
      /// "dbo.Cases".
      /// </summary>
      private string TableNameFromFile(string tName)
      {
         return System.IO.Path.GetFileNameWithoutExtension(tName).Replace('#', '.');
      }

      /// <summary>
      /// This step adds its message straight to Errors, even though TransferIn then switches to
      /// NewDatabase when it returns false.
      /// </summary>
      private bool CheckForSqlFiles()
      {
         bool rc = true;
         Trace.WriteLine("Begin check for schema files");
         string[] list = System.IO.Directory.GetFiles(transferPathIn, "*.sql");

         if (list.Length == 0)
         {
            Errors.Add("The Transfer Process could not locate the files used to create the database schema. The transfer file used should be deleted.");
            rc = false;
         }

         if (rc)
            Trace.WriteLine("check for schema files passed");
         else
            Trace.WriteLine("check for schema files failed");

         return rc;
      }

      /// <summary>
      /// Extracts every .phz3 archive into the directory it sits in. The copied package stays there
      /// as well, so fewer than two files afterwards means the archive held nothing.
      /// </summary>
      protected bool unZipExportedData()
      {
         bool rc = true;
         PhdZipFiles zf = new PhdZipFiles();

         Trace.WriteLine("Begin unzip files");

         try
         {
            zf.UnZipDirectory(transferPathIn, transferPathIn, "*.phz3");
         }
         catch (System.Exception exc)
         {
            rc = false;
            Trace.WriteLine("unzip files failed");
            AddErrorMsg("Unable to open the compressed transfer file. System Error message " + exc.Message);
         }

         if (rc)
         {
            string[] filesList = Directory.GetFiles(transferPathIn);
            if (filesList.Length <= 1)
            {
               AddErrorMsg("There were no files found in the working directory, the transfer file is not valid.");
               rc = false;
            }

            if (rc)
               Trace.WriteLine("unzip files passed");
            else
               Trace.WriteLine("unzip files failed");
         }
         return rc;
      }

      /// <summary>
      /// No try block here, so a failure to switch to simple recovery throws back into TransferIn.
      /// </summary>
      private void resetRecoveryMode()
      {
         Trace.WriteLine("Begin Reset Recovery mode.");
         ado.clearParameters();
         ado.CmdType = CommandType.Text;
         ado.CmdText = "alter database " + QuoteDbName(DatabasePrefix.AddPhdToName(DatabaseName)) + " set recovery simple with no_wait; ";
         ado.openConnection();
         ado.ExecuteNonQuery();
         ado.closeConnection();
         Trace.WriteLine("end Reset Recovery mode.");
      }

      /// <summary>
      /// Upserts the package version into the new database's PhdVersion table, matching on major,
      /// minor and build number. A match sets PreReleaseNumber to 0, while a new row takes the
      /// package's pre-release number. The values are sent as string parameters, and the database
      /// name is spliced in through the #dbName# token.
      /// </summary>
      private bool updateVersionNumber()
      {
         bool rc = true;

         ado.clearParameters();
         ado.AddInputParameter<string>("inMajId", inMajId.ToString());
         ado.AddInputParameter<string>("inMinId", inMinId.ToString());
         ado.AddInputParameter<string>("inBuildNumber", inBuildNumber.ToString());
         ado.AddInputParameter<string>("inPreReleaseNumber", inPreReleaseNumber.ToString());

         ado.CmdType = CommandType.Text;
         ado.CmdText = "merge #dbName#.dbo.PhdVersion as target using" + "\r\n" +
                       "         (select @inMajId, @inMinId, @inBuildNumber, @inPreReleaseNUmber) as " + "\r\n" +
                       "         source(MajId, MinId, BuildNumber, PreReleaseNumber) on " + "\r\n" +
                       "           target.MajorVer = source.MajId and " + "\r\n" +
                       "           target.MinorVer = source.MinId and " + "\r\n" +
                       "           target.BuildNumber = source.BuildNumber" + "\r\n" +
                       "         when matched then  " + "\r\n" +
                       "           update set" + "\r\n" +
                       "             target.MajorVer = source.MajId, " + "\r\n" +
                       "             target.MinorVer = source.MinId," + "\r\n" +
                       "             target.BuildNumber = source.BuildNumber," + "\r\n" +
                       "             target.PreReleaseNumber = 0" + "\r\n" +
                       "         when not matched then " + "\r\n" +
                       "         insert(MajorVer, MinorVer, BuildNumber, PreReleaseNumber)" + "\r\n" +
                       "         values(source.MajId, source.MinId, source.BuildNumber, source.PreReleaseNumber); ";

         ado.CmdText = ado.CmdText.Replace("#dbName#", DatabasePrefix.AddPhdToName(DatabaseName));

         try
         {
            ado.openConnection();
            ado.ExecuteNonQuery();
         }
         catch (System.Exception exc)
         {
            string message = exc.Message;
            rc = false;
         }
         finally
         {
            if (ado.State != ConnectionState.Closed)
               ado.closeConnection();
         }
         return rc;
      }

      /// <summary>
      /// Only opens and closes a connection to prove the server is reachable. The connection error
      /// is added after a general message.
      /// </summary>
      private bool ValidConnection()
      {
         bool rc = true;

         try
         {
            ado.openConnection();
         }
         catch (System.Exception exc)
         {
            AddErrorMsg("Unable to establish a connection to the database.");
            AddErrorMsg(exc);
            rc = false;
         }
         finally
         {
            if (ado.State != System.Data.ConnectionState.Closed)
               ado.closeConnection();
         }

         return rc;
      }

      /// <summary>
      /// The order matters here. The directory must exist and be writable before it can be checked
      /// for emptiness, and it must be empty before the package is copied in.
      /// </summary>
      private bool ValidDirectoryAndFile()
      {
         bool rc = true;
         Trace.WriteLine("Begin Directory CHecks.");
         if (!CheckInputDirectory())
            return false;


         if (!checkForEmptyDirectory())
            return false;



         if (!CopySourceFile())
            rc = false;

         Trace.WriteLine("End Directory Checks.");
         return rc;
      }
      /// <summary>
      /// With forceDirClean, it cleans the directory and checks again, failing with a message if
      /// files remain. Without forceDirClean, any existing file fails the check and no message is
      /// added.
      /// </summary>
      private bool checkForEmptyDirectory()
      {
         bool rc = true;

         if (!isDirectoryEmpty(transferPathIn))
         {
            if (forceDirClean)
            {
               CleanDirectory();
               if (!isDirectoryEmpty(transferPathIn))
               {
                  AddErrorMsg("The directory, " + transferPathIn.Trim() + ", for the transfer in process is not empty.  Manually remove the files from the directory and try the transfer again.");
                  rc = false;
               }

            }
            else
               rc = false;
         }
         if (rc)
            Trace.WriteLine("Check empty directory passed");
         else
            Trace.WriteLine("Check empty directory failed");

         return rc;
      }

      /// <summary>
      /// Copies the package into the working directory under its own file name, overwriting any
      /// file of the same name.
      /// </summary>
      private bool CopySourceFile()
      {
         bool rc = true;

         try
         {
            string fileName = Path.GetFileName(sourceTransferFile);
            System.IO.File.Copy(sourceTransferFile, transferPathIn.Trim() + "\\" + fileName, true);
         }
         catch (System.Exception exc)
         {
            AddErrorMsg("Copying of the transfer file to the temporary working directory failed. " + exc.Message);
            rc = false;
         }

         if (rc)
            Trace.WriteLine("Copy source file passed");
         else
            Trace.WriteLine("Copy source file failed");

         return rc;
      }

      /// <summary>
      /// Creates the working directory if it is missing. Only a newly created directory is tested
      /// for write access, by creating an empty tryit.txt, which is left in place.
      /// </summary>
      private bool CheckInputDirectory()
      {
         bool rc = true;
         bool newDir = false;
         if (!System.IO.Directory.Exists(transferPathIn))
         {
            try
            {
               System.IO.Directory.CreateDirectory(transferPathIn);
               newDir = true;
            }
            catch (System.Exception exc)
            {
               AddErrorMsg(exc);
               rc = false;
            }

         }

         try
         {
            if (newDir)
            {
               StreamWriter sw = new StreamWriter(transferPathIn + "\\tryit.txt");
               sw.Close();
            }
         }
         catch (System.Exception exc)
         {
            rc = false;
            AddErrorMsg(exc);
         }

         if (rc)
            Trace.WriteLine("Check input directory passed");
         else
            Trace.WriteLine("Check input directory failed");


         return rc;
      }

      /// <summary>
      /// Checks the directory and the file separately, so a missing directory adds both messages.
      /// Both checks run before the result is returned.
      /// </summary>
      private bool CheckSourceDirectory()
      {
         bool rc = true;
         sourceTransferPath = System.IO.Path.GetDirectoryName(sourceTransferFile);
         if (!System.IO.Directory.Exists(sourceTransferPath))
         {
            AddErrorMsg("The path or directory, " + sourceTransferPath.Trim() + ", to the file for the transfer in operation was not found.");
            rc = false;
         }
         if (!System.IO.File.Exists(sourceTransferFile))
         {
            AddErrorMsg("The file, " + sourceTransferFile.Trim() + ", for the transfer in operation was not found.");
            rc = false;
         }

         return rc;
      }
   }
}
