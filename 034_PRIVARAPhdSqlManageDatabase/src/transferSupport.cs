/*
 * Base class for moving a SQL Server database in or out through a native bulk-copy library called
 * by P/Invoke, with table data written to per-table files in a work folder. The constructors only
 * fix paths and connection settings. GetBcpConnection must succeed before the native bulk calls
 * can use hEnv and hDbc, and TransferComplete releases those handles and the named data layer at
 * the end. The file helpers create, test and empty transferPath, which CheckOutSchemaDirectory can
 * redirect to a version-keyed cache folder. readInstanceVersionNumber fills majorId, minorId and
 * buildNumber, which the cache path and cache clean-up depend on, so it has to run first.
 */
using System.Diagnostics;
using PRIVARA.PhdSql.Framework.Dal;
using System.Runtime.InteropServices;
using System.Text;
using System.Data;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Constants;
using System;
using System.IO;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.ManageDatabase {
   class supportDbInformation {
     internal string dbName;
     internal string vesionTableName;
     internal string scriptName;
     internal DatabaseUpgradeEnum failureId;
   }
   public class TransferDatabase  {
      /// <summary>
      /// Handles from the native library are plain ints; GetBcpConnection treats zero from BcpInit
      /// or BcpConnect as failure.
      /// </summary>
      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl )]
      public static extern int BcpInit();

      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl )]
      public static extern int BcpKill( int hEnv, int hDbc );

      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi )]
      public static extern int BcpConnect( int hEnv, string connStr );

      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi )]
      public static extern bool init_BcpOut( int hDbc, string tName, string outFile, string errorLog );

      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi )]
      public static extern bool init_BcpFile( int hDbc, string tName, string inFile, string errorLog );

      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl )]
      public static extern bool exec_Bcp( int hDbc, ref int rows );

      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl )]
      public static extern bool Control_bcp( int hDbc, int eOption, bool iValue );

      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl )]
      public static extern bool Control_bcpBatch( int hDbc, int eOption, int iValue );

      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl )]
      public static extern bool SingleUser( int hDbc, string dbLabel );

      [DllImport( "cla_bcp.dll", CallingConvention = CallingConvention.Cdecl )]
      public static extern bool MultiUser( int hDbc, string dbLabel );

      /// <summary>
      /// Filled by readInstanceVersionNumber and used to name and age the schema cache folders.
      /// </summary>
      protected int majorId;
      protected int minorId;
      protected int buildNumber;
      protected int preReleaseNumber;

      public List<string> Errors;

      protected int hEnv;
      protected int hDbc;

      /// <summary>
      /// Not assigned by these constructors; setSession, ValidInstance, defaultDbExist and
      /// readInstanceVersionNumber all need it set first.
      /// </summary>
      protected IPhdAdo ado; 

      /// <summary>
      /// transferPath is where data, log and script files go; holdTransferPath is the per-instance
      /// root above it, or the same path when no work folder is given.
      /// </summary>
      protected string transferPath;
      protected string holdTransferPath;
      protected string transferPathIn;
      protected bool TransferEntireDatabase;
      protected string DatabaseName { get; set; }

      protected bool IncludeExtendedProps { get; set; }
      protected PhdSqlConnStrCl connStr;
      protected string bcpConnStr; 
      protected string fileName;
      protected string phzPw;

      /// <summary>
      /// With workDir "C:\work" each instance gets a fresh GUID folder, giving transferPath
      /// "C:\work\{guid}\temp\transfer" and holdTransferPath "C:\work\{guid}", so two transfers do
      /// not share files. Without workDir both point to temp\transfer under the current directory.
      /// Only the bare name of filename is kept, without folder or extension.
      /// </summary>
      public TransferDatabase( string srvLabel, string dbLabel, bool transOut, string filename, string workDir, string phzPw, bool entireDatabase = true ) {

         var workGuid = Guid.NewGuid();
         TransferEntireDatabase = entireDatabase;
         if ( workDir == null || workDir == String.Empty ) {
            transferPath = Directory.GetCurrentDirectory() + "\\temp\\transfer";
            holdTransferPath = transferPath;
         } else {
            transferPath = workDir + "\\" + workGuid.ToString() + "\\temp\\transfer";
            holdTransferPath = workDir + "\\" + workGuid.ToString();
         }
         DatabaseName = dbLabel;

         fileName = Path.GetFileNameWithoutExtension( filename );

         connStr = new PhdSqlConnStrCl();
         connStr.SrvLabel = srvLabel; // Set the server label
         // Outbound transfers connect to the named database, inbound ones to master.
         if ( transOut ) { connStr.DataBaseLabel = dbLabel; } else { connStr.DataBaseLabel = "master"; }

         connStr.IntegratedSecurity = true;
         this.phzPw = phzPw;
      }

      /// <summary>
      /// The chained constructor runs first and sets integrated security, which is then switched
      /// off in favour of the supplied login.
      /// </summary>
      public TransferDatabase( string srvLabel, string dbLabel, string userId, string pw, bool transOut, string fileName, string workDir, string phzPw, bool entireDatabase = true ) :
         this( srvLabel, dbLabel, transOut, fileName, workDir, phzPw, entireDatabase ) {
            connStr.IntegratedSecurity = false;
            connStr.UserName = userId;
            connStr.PassW = pw;
      }	      

//===================================================================================================

      protected void TransferComplete( bool killBcp ) {
         Trace.WriteLine( "Before BCP Kill." );
         // Pass killBcp false when GetBcpConnection produced no handles; the data layer named
         // "transferDatabase" is destroyed either way.
         if ( killBcp ) { BcpKill( hEnv, hDbc ); }
         Trace.WriteLine( "After BCP Kill." );
         phdSqlDalCl.DestroyPhdSqlDal( "transferDatabase" );
      }

      /// <summary>
      /// Creates the filename in which all output by BCP is directed to. This is a data output.
      /// </summary>
      /// <param name="tName">The name of table we are attaching to</param>
      /// <returns>A string containing a filename</returns>
      protected string MakeDataFileName( string tName ) {
         // Dots become '#' so a schema-qualified name maps to one flat file: "dbo.Wells" gives
         // transferPath\dbo#Wells.expDat, and MakeErrFileName gives the matching dbo#Wells.errLog
         // that DeleteLogFiles later looks for.
         return transferPath + "\\" + tName.Replace( '.', '#' ) + ".expDat";
      }

      /// <summary>
      /// Creates the filename in which all BCP error logs are written. This is an error log file.
      /// </summary>
      /// <param name="tName">The name of table we are attached to</param>
      /// <returns>A string containing a filename</returns>
      protected string MakeErrFileName( string tName ) { return transferPath + "\\" + tName.Replace( '.', '#' ) + ".errLog"; }

      /// <summary>
      /// Uses the native connection utility to interface with Microsoft's BCP utility, and
      /// makes a connection so that BCP functions as expected.
      /// </summary>
      /// <returns>True of False</returns>
      protected bool GetBcpConnection() {

         Trace.WriteLine( "start of get bcp" );
         bool returnValue = true;
         // A failure to load or call the native library is rethrown with context rather than added
         // to Errors.
         try { hEnv = BcpInit(); Trace.WriteLine( "After Init" ); } catch ( Exception ex ) { throw new Exception( "BCP Initialization failed.", ex ); }

         // A zero environment handle returns false without adding a message.
         if ( hEnv == 0 ) { returnValue = false; } else {
            bcpConnStr = BuildConnectionString();
            Trace.WriteLine( "Connection String " + HidePassword( bcpConnStr ) );
            // BuildConnectionString returns the literal "Not Found" as a sentinel when the
            // expected ODBC driver is missing.
            if ( bcpConnStr == "Not Found" ) {
               Trace.WriteLine( "ODBC 13 Driver does not appear to be installed, the transfer cannot complete." );
               AddErrorMsg( "ODBC 13 Driver does not appear to be installed, the transfer cannot complete." );
               returnValue = false;
            } else {
               hDbc = BcpConnect( hEnv, bcpConnStr );
               if ( hDbc == 0 ) {
                  Trace.WriteLine( "Connection attempted by BCP failed." );
                  // The connection string that is logged and stored is masked by HidePassword.
                  AddErrorMsg( "The Connection attempt for the bulk operations failed. Connection string used -> " + HidePassword( bcpConnStr ) );
                  returnValue = false; }
            }
         }
         return returnValue;
      }


      private string BuildConnectionString() {
         StringBuilder connString = new StringBuilder();
         // Only a result of "ODBC 13" is accepted; any other driver report yields the sentinel.
         var vi = TableIdCl.CheckSqlNcliVerion();
         Trace.WriteLine( "version " + vi );
         if ( vi == "ODBC 13" ) { connString.Append( "Driver={ODBC Driver 13 for SQL Server};server=" );
         } else { connString.Append( "Not Found" ); }

         // Example with integrated security and server SRV1: Driver={ODBC Driver 13 for SQL
         // Server};server=SRV1;Database=(name from AddPhdToName);Trusted_Connection=yes; while a
         // SQL login adds Uid and Pwd instead.
         if ( connString.ToString() != "Not Found" ) {
            connString.Append( connStr.SrvLabel + ";" );
            connString.Append( "Database=" + DatabasePrefix.AddPhdToName( DatabaseName ) + ";" );
            if ( connStr.IntegratedSecurity ) {
               connString.Append( "Trusted_Connection=yes;" );
            } else {
               connString.Append( "Uid=" + connStr.UserName + ";" );
               connString.Append( "Pwd=" + connStr.PassW + ";" );
            }
         }
         Trace.WriteLine( "end of build " + HidePassword( connString.ToString() ) );
         return connString.ToString();
      }

      private string HidePassword( string connString ) {
         // Masks only the exact "Pwd=password;" segment that BuildConnectionString writes; with
         // integrated security or no password the text is returned unchanged.
         if ( connString == null || connStr.IntegratedSecurity || String.IsNullOrEmpty( connStr.PassW ) ) { return connString; }
         return connString.Replace( "Pwd=" + connStr.PassW + ";", "Pwd=*****;" );
      }

      /// <summary>
      /// Only clears pending ado parameters; the result is always 0.
      /// </summary>
      internal int setSession() { int returnValue = 0;  ado.clearParameters();  return returnValue; }

      /// <summary>
      /// Uses the database table information to create a fully qualified table path.
      /// </summary>
      /// <param name="tName">A string containing the name of the table that needs to have brackets.</param>
      /// <returns>A string that is the input name with brackets</returns>
      protected string AddBrackets( string tName ) {
         
         // A name without a dot gives an empty string. For "dbo.Wells" a bracket is inserted after
         // the first dot and one appended after trimming, giving "dbo.[Wells]"; the schema part is
         // left unbracketed.
         string returnValue = "";
         int pos =tName.IndexOf(".");
         if ( pos < 0 ) { return returnValue; }
         tName = tName.Insert( pos + 1, "[" );
         tName = tName.Trim() + "]";
         returnValue = tName;
         return returnValue;
      }
      protected string makeSchemaOutputPath() {
         // Version 3.2.5 gives LocalApplicationData\Phd\TransferCached_3_2_5; the pre-release
         // number is not part of the name, so builds differing only there share a cache.
         string version = majorId.ToString() + "_" + minorId.ToString() + "_" + buildNumber.ToString();
         return Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\Phd\\TransferCached_" + version;
      }

      /// <summary>
      /// Searches through the transfer folder and directory and deletes any errLog files that are empty, ie 
      /// no BCP Errors.
      /// </summary>
      protected void DeleteLogFiles() {
         Trace.WriteLine( "" );
         Trace.WriteLine( "Begin Delete Error Logs." );
         string[] fileNames = Directory.GetFiles( transferPath );
         for ( int i = 0; i < fileNames.Length; i++ ) {
            FileInfo fileAttributes = new FileInfo( fileNames[i] );
            // The equality test matches only files whose sole attribute is ReadOnly; those are
            // reset to Normal before deletion is tried.
            if ( fileAttributes.Attributes == FileAttributes.ReadOnly ) {
               Trace.WriteLine( "The file " + fileNames[i].Trim() + " was read only." );
               fileAttributes.Attributes = FileAttributes.Normal;
            }
            // Only zero-length .errLog files are removed, leaving logs that recorded bulk-copy
            // errors; a delete failure is traced and the loop continues.
            if ( fileAttributes.Length <= 0 && fileNames[i].Contains( ".errLog" ) ) {
               Trace.WriteLine( "File to be deleted " + fileNames[i] );
               try {
                  File.Delete( fileNames[i] );
               } catch ( Exception ex ) {
                  Trace.WriteLine( "Deleting the File " + fileNames[i] + " caused an exception " + ex.Message ); } } }
         Trace.WriteLine( "End Delete Error Logs." );
         Trace.WriteLine( "" );
      }

      protected void DeleteVersionFiles() {
         Trace.WriteLine( "begin delete version files." );
         // Removes every file directly in transferPath, whatever its extension; subfolders are
         // untouched and a delete failure is only traced.
         string[] fileNames = Directory.GetFiles( transferPath );
         Trace.WriteLine( "Count of files " + fileNames.Length.ToString() );
         for ( int i = 0; i < fileNames.Length; i++ ) {
            FileInfo fileAttributes = new FileInfo( fileNames[i] );
            if ( fileAttributes.Attributes == FileAttributes.ReadOnly ) {
               Trace.WriteLine( "The file " + fileNames[i].Trim() + " was read only." );
               fileAttributes.Attributes = FileAttributes.Normal;
            }
            try {
               File.Delete( fileNames[i] );
            } catch ( Exception ex ) {
               Trace.WriteLine( "Deleting the File " + fileNames[i] + " caused an exception " + ex.Message ); } }
         Trace.WriteLine( "end delete version files." );
      }

      protected void DeleteSqlFiles() {
         Trace.WriteLine( "begin delete sql files." );
         Trace.WriteLine( "" );
         string[] fileNames = Directory.GetFiles( transferPath );
         Trace.WriteLine( "Count of files " + fileNames.Length.ToString() );
         for ( int i = 0; i < fileNames.Length; i++ ) {
            FileInfo fileAttributes = new FileInfo( fileNames[i] );
            if ( fileAttributes.Attributes == FileAttributes.ReadOnly ) {
               Trace.WriteLine( "The file " + fileNames[i].Trim() + " was read only." );
               fileAttributes.Attributes = FileAttributes.Normal;
            }
            // Any name containing ".sql" matches, including longer extensions that start with it.
            if ( fileNames[i].Contains( ".sql" ) ) {
               Trace.WriteLine( "File to be deleted " + fileNames[i] );
               try {
                  File.Delete( fileNames[i] );
               } catch ( Exception ex ) {
                  Trace.WriteLine( "Deleting the File " + fileNames[i] + " caused an exception " + ex.Message ); } } }
         Trace.WriteLine( "end delete sql files." );
         Trace.WriteLine( "" );
      }
      protected void DeleteDataFiles() {
         Trace.WriteLine( "begin delete data files.");
         Trace.WriteLine( "" );
         string[] fileNames = Directory.GetFiles( transferPath );
         for ( int i = 0; i < fileNames.Length; i++ ) {
            FileInfo fileAttributes = new FileInfo( fileNames[i] );
            // Unlike the other delete helpers there is no read-only reset or catch here, so a
            // failed delete throws to the caller.
            if ( fileNames[i].Contains( ".expDat" ) ) { File.Delete( fileNames[i] ); } }
         Trace.WriteLine( "End delete data files." );
         Trace.WriteLine( "" );
      }

      /// <summary>
      /// Checks the transfer directory to see if it has the correct permissions. These permissions do not come by 
      /// default for this directory.
      /// </summary>
      /// <returns>True or False</returns>
      protected bool CheckOutDirectory() {
         bool dirExists;   // Does the directory exist at all
         bool checkFile = true;
      
         // A folder created here is taken as writable and skips the test write. An existing folder
         // must accept testfile.txt, and any exception during that write makes the check fail.
         dirExists = Directory.Exists( transferPath ); if ( !dirExists ) { Directory.CreateDirectory( transferPath ); dirExists = Directory.Exists( transferPath ); if ( dirExists ) { checkFile = false; } }
         if ( dirExists ) { if ( checkFile ) {
            try { StreamWriter sw = new StreamWriter( transferPath + "\\testfile.txt" );
               if ( File.Exists( transferPath + "\\testfile.txt" ) ) { 
                  sw.Close(); File.Delete( transferPath + "\\testfile.txt" ); } }
            catch ( Exception ex ) {
               Trace.WriteLine( ex.Message );
               dirExists = false; }
         } }
         // On success the folder is emptied so files from an earlier run cannot mix with this one.
         if ( dirExists ) { CleanDirectory(); }
         return dirExists;
      }

      /// <summary>
      /// Switches the transfer path to the schema cache folder and creates that folder if it is missing.
      /// </summary>
      /// <returns>True or False</returns>
      protected bool CheckOutSchemaDirectory() {

         // Overwrites transferPath for the rest of this instance, so later file names, cleanup and
         // directory checks all work in the cache folder, and the version fields must already be
         // read. Unlike CheckOutDirectory it does not empty an existing folder, so cached files
         // stay.
         transferPath = makeSchemaOutputPath();
         Trace.WriteLine( "Schema only transfer output directory changed" );
         Trace.WriteLine( transferPath );
         Trace.WriteLine( "" );

         bool dirExists = Directory.Exists( transferPath ); // Does the directory exist at all
         if ( !dirExists ) { Directory.CreateDirectory( transferPath ); dirExists = Directory.Exists( transferPath ); }
         
         return dirExists;
      }

      /// <summary>
      /// Checks the transfer directory for input from BCP.
      /// </summary>
      /// <returns>True or False</returns>
      protected bool CheckInDirectory() {
         bool returnFlag = false;
         // Only the parent of transferPath must exist; the result then depends on whether the file
         // at transferPathIn exists, which is false when it is null.
         if ( Directory.Exists( Path.GetDirectoryName( transferPath ) ) ) {
            returnFlag = File.Exists( transferPathIn ); }
         return returnFlag;
      }

      /// <summary>
      /// Checks the transfer directory to see if it is empty.
      /// </summary>
      /// <param name="dir">The directory to be testing</param>
      /// <returns>True or False</returns>
      protected bool isDirectoryEmpty( string dir ) {
         bool flag = true;
         // Counts files only, so a folder holding just subfolders is reported empty; a missing
         // folder throws from Directory.GetFiles.
         string[] fileNames = Directory.GetFiles( dir );
         if ( fileNames.Length != 0 ) { flag = false; }
         return flag;
      }

      /// <summary>
      /// Cleans the transfer directory for another pass at BCPIN or BCPOUT.
      /// </summary>
      protected void CleanDirectory() {
         Trace.WriteLine( "Begin Clean Directory'" );
         // A missing folder is not an error. Only top-level files are deleted, and any failed
         // delete propagates.
         if ( !Directory.Exists( transferPath ) ){ return; }
         Trace.WriteLine( "Clean Directory, transfer path was found" );

         string[] fileNames = Directory.GetFiles( transferPath );
         for ( int i = 0; i < fileNames.Length; i++ ) {
            File.Delete( fileNames[i] );
            Trace.WriteLine( "File Deleted " + fileNames[i] );
         }
         Trace.WriteLine( "End Clean Directory" );
      }

      protected void deletePriorCaches() {
         string[] fields;
         // Scans CommonApplicationData\Phd; a subfolder is removed with all its contents only when
         // its name contains TransferCached_ and checkCacheVersion judges it older.
         var cacheLocation = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + "\\Phd";
         if ( !Directory.Exists( cacheLocation ) ) return;
         fields = Directory.GetDirectories( cacheLocation );
         for ( int i = 0; i < fields.Length; i++ ) {
            if ( fields[i].Contains( "TransferCached_" ) && checkCacheVersion( fields[i] ) ) {
               Directory.Delete( fields[i], true );
            }
         }
      }
      private bool checkCacheVersion( string filePath ) {
         bool result = false;
         if ( !File.Exists( filePath + "\\version.number" ) ) return false;
         int major;
         // The current version is built by joining the numbers and a trailing zero: 3, 2, 5 gives
         // "3250", so 3250. A folder whose version.number reads "3 2 4 0" parses as 3240 and is
         // deleted. A missing file, unreadable or empty text (0), non-numeric text (-1) and an
         // equal or newer version all keep the folder.
         if ( !Int32.TryParse( majorId.ToString() + minorId.ToString() + buildNumber.ToString() + "0", out major ) ) return false;

         int fileVersion = getPriorVersionNumber( filePath );
         if ( fileVersion > 0 &&  fileVersion < major  ){ result = true; };
         return result;
      }

      private int getPriorVersionNumber( string filePath ) {
         int returnValue = 0;
         string fileText = string.Empty;

         fileText = readVersionFile( filePath );
         if ( fileText != string.Empty ) {
            // Spaces are removed before parsing, so "3 2 4 0" reads as 3240; empty text stays 0
            // and unparsable text becomes -1.
            fileText = fileText.Replace( " ", "" );
            if ( !Int32.TryParse( fileText, out returnValue ) ) { returnValue = -1; }
         }

         return returnValue;
      }

      private string readVersionFile( string filePath ) {
         string returnValue = string.Empty;
         StreamReader versionFile = null;
         try {
            versionFile = new StreamReader( filePath + "\\version.number" );
            returnValue = versionFile.ReadToEnd();
         } catch ( Exception ) { returnValue = string.Empty;  } finally { if ( versionFile != null ) { versionFile.Close(); } }
         return returnValue;
      }

      /// <summary>
      /// Adds an error message to the error array list in this class. The error array list is instatiated
      /// if it does not exist.
      /// </summary>
      /// <param name="msgText">A string containing the text of the error message.</param>
      protected void AddErrorMsg( string msgText ) {
         if ( Errors == null ) { Errors = new List<string>(); }
         Errors.Add( msgText );
      }

      protected void AddErrorMsg( Exception ex ) {
         if ( Errors == null ) { Errors = new List<string>(); }
         Errors.Add( ex.Message );
         // Inner exceptions are appended after the outer message, outermost first, so the list
         // reads from the reported error down to its cause.
         var inEx = ex.InnerException;
         while ( inEx != null ) {
            Errors.Add( inEx.Message );
            inEx = inEx.InnerException; }
      }
      protected bool ValidInstance() {
         bool returnValue = true;
         // All four system databases must exist. The first missing one adds a single message and
         // ends the loop, and an exception from the check adds a heading plus the whole exception
         // chain.
         string[] phdSysDbs = { "PhdReports", "PhdDefaults", "PhdUsers", "PhdRules" };
         Trace.WriteLine( "Begin check instance." );
         try {
            for ( int i = 0; i < phdSysDbs.Length; i++ ) {
               if ( !TableIdCl.DoesDatabaseExist( ado, phdSysDbs[i] ) ) {
                  returnValue = false;
                  AddErrorMsg( "This server entered does not appear to be a valid PHDWin instance, one or more of the system databases were not found." );
                  break;
               }
            }
         } catch ( Exception ex ) {
            AddErrorMsg( "Unable to check for default system databases, system error follows." );
            AddErrorMsg( ex );
            returnValue = false;
         }
         if ( returnValue ) { Trace.WriteLine( "valid instance passed." );
         } else { Trace.WriteLine( "valid instance failed." ); }         
         return returnValue;
      }

     private int defaultDbExist( string dbLabel ) {
         ado.clearParameters();
         ado.AddInputParameter<string>( "inDbLabel", dbLabel );
         // db_id returns the database id, or NULL when no such database exists.
         return ado.ExecuterScalar<int>( "select db_id(@indbLabel); ", CommandType.Text );
      }

      protected bool readInstanceVersionNumber() {
         bool returnValue = true;
         ado.clearParameters();
         ado.AddInputParameter<int>( "dummy", 1 );
         ado.CmdType = CommandType.Text;
         ado.CmdText = @"select pv.MajorVer, pv.MinorVer, pv.BuildNumber, pv.preReleaseNumber
         from phdReports.PhdRpt.PhdVersion pv";
         try {
            ado.openConnection();
            ado.ExecuteReader();
            // Only the first row is read; if none comes back the version fields keep their prior
            // values, which start at 0 and so make the check fail.
            if ( ado.Read() ) {
               if ( !Int32.TryParse( ado.GetString( 0 ).Trim(), out majorId ) ) { majorId = -1; }
               if ( !Int32.TryParse( ado.GetString( 1 ).Trim(), out minorId ) ) { majorId = -1; }
               if ( !Int32.TryParse( ado.GetString( 2 ).Trim(), out buildNumber ) ) { majorId = -1; }
            }
         } catch ( Exception ex ) {
            AddErrorMsg( "Unable to read the database version number. System error follows." );
            AddErrorMsg( ex );
            returnValue = false;

         } finally { if ( ado.State != ConnectionState.Closed ) { ado.closeConnection(); } }
         // A parse failure sets majorId to -1, so any value of 0 or below means the version is
         // unusable and false is returned even without an exception.
         if ( majorId <= 0 ) { returnValue = false; }
         return returnValue;
      }
   }
}
