/*
 * Prepares a restore against a SQL Server instance. The first constructor builds a master
 * connection, with the flag passed as true, and an SMO wrapper from it, while the second takes
 * both ready-made. Permission failures are collected as messages in the error list rather than
 * thrown.
 */
using System.Collections.Generic;
using PRIVARA.Constants;
using PRIVARA.PhdSql.SmoAccess;

namespace PRIVARA.PhdSql.ManageDatabase {
   public class RestoreMediaCl {
      public string backupName { get; set; }
      public string backupDescription { get; set; }
      public string backupType { get; set; }
      public short Position { get; set; }
      public string dbName { get; set; }
      public System.DateTime ExperationDate { get; set; }
      public string userName { get; set; }
      public System.DateTime backupDate { get; set; }
   }

   public class RestoreSetupCl {
      private PhdSmoBase smo;
      private List<string> errors;
      private PhdSqlConnStrCl connStr;

      public RestoreSetupCl( string srvName ) {
         connStr = new PhdSqlConnStrCl( srvName, "master", true );
         smo = new PhdSmoBase( connStr );
         errors = new List<string>();
      }
      /// <summary>
      /// Leaves errors null, so ErrorList returns null on this path until AddError first runs.
      /// </summary>
      public RestoreSetupCl( PhdSqlConnStrCl connStr, PhdSmoBase smo ) {
         this.connStr = connStr;
         this.smo = smo;
      }

      public List<string> ErrorList { get { return errors; } }

      public PhdSqlConnStrCl ConnectionString { get { return connStr; } }

      public string DefaultBackupPath { get { return smo.DefaultBackupPath; } }

      /// <summary>
      /// Asks DbPermissions, built from the server and database labels of connStr, whether restore
      /// is allowed; on refusal a message is queued and false returned.
      /// </summary>
      public bool CheckPermissions() {
         bool hasRights = true;
         var ckp = new DbPermissions( connStr.SrvLabel, connStr.DataBaseLabel );
         hasRights = ckp.HasRestorePermission();
         if ( !hasRights ) {
            AddError( "You do not have the required permission to perform a Restore operation. Contact your Database System Administrator." );
            hasRights = false; 
         }
         return hasRights;
      }

      private void AddError( string textMsg ) {
         if ( errors == null ) { errors = new List<string>(); }
         errors.Add( textMsg );
      }
   }

}
