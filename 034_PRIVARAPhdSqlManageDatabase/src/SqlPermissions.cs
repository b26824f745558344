using System;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.IO;

namespace PRIVARA.PhdSql.ManageDatabase {

   /// <summary>
   /// Class <c>SqlPermissions</c> is designed to be used to discover if the current
   /// user has permissions to perform various operations on SQL Server.
   /// </summary>
   /// <param name = "server">The Server object we wish to use for checking the available paths.</param>
   /// <remarks>
   /// SQL Server has the capability to authorize the use of UNC paths for backups, but the people
   /// that configure the server must turn this feature on. If they have turned it on the following test
   /// will be successful, if not then it will not be successful.
   /// </remarks>
   public class SqlPermissions {
      private Server server;

      public SqlPermissions( Server srv ) {
         server = srv;
      }
      /// <summary>
      /// This method is designed to test if the current user (Windows user of the current process) has permissions on a given UNC file path.
      /// This is used by the backup method so that "virtual machines" can use UNC paths for backups within the test environment.
      /// SQL Server has the capability to authorize the use of UNC paths for backups, but the people
      /// that configure the server must turn this feature on. If they have turned it on the method will return and valid result, if not
      /// it could return an unreliable result.
      /// </summary>
      /// <param name="testPath">A string containing the UNC path on the remote machine.</param>
      public bool hasGeneralRW( string testPath ) { return hasFileIOPermission( testPath, false ); }

      /// <summary>
      /// This method is designed to test if the current user (Windows user of the current process) has permissions on the servers Backup path.
      /// This is used by the backup method so that "virtual machines" can use UNC paths for backups within the test environment.
      /// SQL Server has the capability to authorize the use of UNC paths for backups, but the people
      /// that configure the server must turn this feature on. If they have turned it on the method will return and valid result, if not
      /// it could return an unreliable result.
      /// </summary>
      public bool hasServerBackPath( bool isLocal = false ) { 
         // The server reports its own backup directory; pass isLocal true to test a non-UNC path
         // as well.
         return hasFileIOPermission( server.BackupDirectory, isLocal ); }

      public bool hasServerDataPath() {
         return hasFileIOPermission( server.MasterDBPath ); }

      public bool hasServerLogPath() {
         return hasFileIOPermission( server.MasterDBLogPath ); }

      /// <summary>
      /// This method is designed to test if the current user (Windows user of the current process) has permissions on a given UNC file path.
      /// This is used by the backup method so that "virtual machines" can use UNC paths for backups within the test environment.
      /// SQL Server has the capability to authorize the use of UNC paths for backups, but the people
      /// that configure the server must turn this feature on. If they have turned it on the method will return and valid result, if not
      /// it could return an unreliable result.
      /// </summary>
      /// <param name="dirPath">A string containing the UNC path on the remote machine.</param>
      public bool hasFileIOPermission( string dirPath, bool isLocal = false ) {
         // Empty or null paths count as having no access.
         if ( String.IsNullOrEmpty( dirPath ) ) return false;

         bool hasIoRights = true;
         // Unless isLocal is set, only UNC paths beginning with two backslashes are tested; any
         // other path is assumed writable and returns true without touching the disk.
         if ( !isLocal ) {
            if ( dirPath.Length < 2 || dirPath.Substring( 0, 2 ) != @"\\" ) { hasIoRights = true; return hasIoRights; }
         }
         // Access is proven by creating and then deleting a file named testfile.txt in the folder,
         // so the caller needs both create and delete rights there.
         if ( !Directory.Exists( dirPath ) ) { hasIoRights = false; } else {
            try { using ( FileStream fs = File.Create( dirPath + "\\testfile.txt" ) ) { } } 
            catch ( Exception ) { hasIoRights = false; }
         }
         // A delete failure here throws rather than returning false.
         if ( hasIoRights ) { File.Delete( dirPath + "\\testfile.txt" ); }
         return hasIoRights;

      }

   }
}
