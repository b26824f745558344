/*
 * Checks what the current SQL Server login may do on an instance or database, and can change
 * server and database settings. Every query goes through one shared DAL object: a method clears
 * its parameters, sets the command text, opens the connection, reads, and closes it in a finally
 * block. Calls must therefore run one after another, never overlapping. Permission checks pair
 * SetupServerCheck or SetupDatabaseCheck with ReadPermission or ReadPermissionList.
 * ChekCreatePermissions and CheckDbPermissions collect failures as readable messages exposed by
 * PermissionErrors. CheckServiceBroker tries to switch on Service Broker for the connection's
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.ManageDatabase
{
    #region DbPermissions
    public class DbPermissions
    {
        #region Fields
        /// <summary>
        /// Stays null until the first message is added, so PermissionErrors returns null, not an
        /// empty list, when nothing has failed. Nothing clears it, so messages from repeated checks
        /// on the same instance pile up.
        /// </summary>
        private List<string> errors;
        public List<string> PermissionErrors { get { return errors; } }
 
        /// <summary>
        /// Minimum database permissions CheckDbPermissions demands. The same seven names are also
        /// written into the IN list of the parameterless SetupDatabaseCheck query, so both places
        /// must change together.
        /// </summary>
        private string[] dbMinUser = new string[] { 
                                                    "Alter", 
                                                    "Connect", 
                                                    "Delete", 
                                                    "Insert", 
                                                    "Execute", 
                                                    "Select", 
                                                    "Update" };
        private const string sysAdminLabel = "SYSADMIN";
        private const string controlServerLabel = "CONTROL SERVER";
        private const string dbCreatorLabel = "DBCREATOR";
        private const string AlterSetting = "ALTER SETTINGS";
        private const string CreateDatabase = "CREATE ANY DATABASE";
        private const string AlterDatabase = "ALTER ANY DATABASE";
        private const string BackupDatabase = "BACKUP DATABASE";
        private const string BackupLog = "BACKUP LOG";
        private const string CreateTable = "CREATE TABLE";
        private const string CreateLogin = "ALTER ANY LOGIN";
        /// <summary>
        /// Lists the fixed server roles of the login named by system_user by joining
        /// server_role_members to server_principals twice, once for the role and once for the
        /// member. Column 1 holds the role name. HasRestorePermission replaces the trailing
        /// system_user with a quoted Windows account name to test that account instead.
        /// </summary>
        private const string readRoleMembership =
            "select srm.role_principal_id, role.name RoleName, \r\n" +
            "               srm.member_principal_id, member.name MemberName\r\n" +
            "        from sys.server_role_members srm\r\n" +
            "        inner join sys.server_principals AS role\r\n" +
            "          on srm.role_principal_id = role.principal_id\r\n" +
            "        inner join sys.server_principals AS member\r\n" +
            "          on srm.member_principal_id = member.principal_id\r\n" +
            "        where member.name = system_user; ";

        private IPhdAdo ado;
        private PhdSqlConnStrCl connStr;
        #endregion // Fields
        #region Constructor/Destructor
        public DbPermissions()
        {
            // Points the default "permissions" connection at master, so the server-wide catalog
            // views and fn_my_permissions checks do not depend on a target database.
            connStr = phdSqlDalCl.GetDefaultConnStr("permissions");
            connStr.DataBaseLabel = "master";
            ado = phdSqlDalCl.CreatePhdSqlDal(connStr);
        }
       
        public DbPermissions(string dbName)
        {
            // Takes the default connection string with no label and retargets it to dbName, so
            // database-level checks and IsBrokerEnabled apply to that database.
            connStr = phdSqlDalCl.GetDefaultConnStr();
            connStr.DataBaseLabel = dbName;
            ado = phdSqlDalCl.CreatePhdSqlDal(connStr);
        }
       
        /// <summary>
        /// Uses Windows authentication against srvName and dbName, and registers the DAL under the
        /// caller's label instead of "permissions".
        /// </summary>
        public DbPermissions(string srvName, string dbName, string dalLabel)
        {
            connStr = new PhdSqlConnStrCl();
            connStr.SrvLabel = srvName;
            connStr.DataBaseLabel = dbName;
            connStr.IntegratedSecurity = true;
            ado = phdSqlDalCl.CreatePhdSqlDal(dalLabel, connStr);
        }

        public DbPermissions(string srvName, string dbName)
        {
            connStr = new PhdSqlConnStrCl();
            connStr.SrvLabel = srvName;
            connStr.DataBaseLabel = dbName;
            connStr.IntegratedSecurity = true;
            ado = phdSqlDalCl.CreatePhdSqlDal("permissions", connStr);
        }

        /// <summary>
        /// Uses SQL Server authentication with the given login and password in place of Windows
        /// authentication.
        /// </summary>
        public DbPermissions(string srvName, string dbName, string userId, string pw)
        {
            connStr = new PhdSqlConnStrCl();
            connStr.SrvLabel = srvName;
            connStr.DataBaseLabel = dbName;
            connStr.IntegratedSecurity = false;
            connStr.UserName = userId;
            connStr.PassW = pw;
            ado = phdSqlDalCl.CreatePhdSqlDal("permissions", connStr);
        }

        /// <summary>
        /// Runs when the garbage collector finalizes the object. It unregisters the DAL from
        /// TableIdCl, then destroys the DAL registered as "permissions", whichever label the
        /// constructor used.
        /// </summary>
        ~DbPermissions()
        {
            TableIdCl.removeFromList(ado);
            phdSqlDalCl.DestroyPhdSqlDal("permissions");
        }
        #endregion

        /// <summary>
        /// Returns true when sys.databases has no database whose name starts with phd_, meaning the
        /// next one created would be the first. The [_] makes the underscore literal, since a bare
        /// _ in LIKE matches any one character. A failure is rethrown with the cause attached.
        /// </summary>
        public bool FirstDbCheck()
        {
            bool retVal = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("dummy", 0);
            ado.CmdType = CommandType.Text;
            ado.CmdText = "select d.name\r\n" +
                          "          from sys.databases d\r\n" +
                          "          where d.name like ('phd[_]%');";
            try
            {
                ado.openConnection();
                ado.ExecuteReader();

                if (!ado.Read())
                    retVal = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to test for the first database.", ex);
            }
            finally
            {
                // Checking the state lets the finally block run cleanly whether or not
                // openConnection succeeded.
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
            return retVal;
        }
        
        /// <summary>
        /// Returns false and adds a message for each failed condition. The first-database test runs
        /// first, and because &amp;&amp; short-circuits, the sysadmin and CONTROL SERVER queries
        /// run only when no phd_ database exists. If that test fails, nothing else is checked.
        /// Otherwise CLR, CREATE ANY DATABASE and ALTER ANY DATABASE are all checked, so one call
        /// can add up to three messages.
        /// </summary>
        public bool ChekCreatePermissions()
        {
            bool retVal = true;

            // Check if this will the first database created on this instance and if so 
            // SysAdmin or Server Control permissions are required
            if (FirstDbCheck() && !IsUserSysAdmin() && !CheckControlServerSettings())
            {
                AddErrorMessage("This would be the first database created on this " +
                                "server instance and the current user does not have " +
                                "sufficient permissions to create the first database. " +
                                "Contact your system administrator and have them create " +
                                "the first database.");
                retVal = false;
            }


            // If not creating the first database continue to check individual permissions
            if (retVal)
            {

                // Check if CLR is enabled and attempt to enable if not
                if (!IsClrEnabled())
                {
                    // Errors from SetClr are swallowed here. The second IsClrEnabled call decides
                    // the outcome, so a login that cannot run sp_configure simply ends up with the
                    // message below.
                    try
                    {
                        SetClr();
                    }
                    catch (Exception)
                    {
                    }
                    if (!IsClrEnabled())
                    {
                        retVal = false; 
                        
                        AddErrorMessage("The CLR is not enabled on the server and " +
                                        "you do not have sufficient permissions to " +
                                        "enable. Contact your system administrator.");
                    }
                }


                // Check the Create Database is granted
                if (!CreateDbPermissions())
                {
                    retVal = false;
                    AddErrorMessage("You do not have Create Database permissions " + 
                                    "on the server so a new database will not be created.  " + 
                                    "If there are other databases already created you may " +
                                    "log into those. Contact your system administrator if " +
                                    "you need to create databases.");
                }

                // Check the Alter permissions for the new database.
                if (!AlterDbPermissions())
                {
                    retVal = false;
                    AddErrorMessage("You do not have Alter Database permissions " + 
                                    "on the server. If there are other databases " + 
                                    "already created you may log into those. " +
                                    "Contact your system administrator if you " +
                                    "need to create or alter databases.");
                }
            }

                
                
            return retVal;
        }

        private void AddErrorMessage(string s)
        {
            if (errors == null)
                errors = new List<string>();

            errors.Add(s);
        }

        #region Public serverCheck methods

        /// <summary>
        /// Check current logged in user for database update permissions for the selected database.
        /// 
        /// </summary>
        /// <returns>True if the permissions are granted, otherwise false.</returns>
        public bool CheckDbPermissions()
        {
            List<string> grantedPermissions;
            bool retVal = true;

            // If user is a System Administrator then the required permissions checks can be skipped.
            if (IsUserSysAdmin())
                return retVal;

            // If user is a Database Owner then the required permissions checks can be skipped.
            if (isDb_Owner())
                return retVal;

            // Sysadmins and db_owner members have already returned above without any
            // per-permission query. Either of those checks throws if its query fails.
            SetupDatabaseCheck();
            grantedPermissions = ReadPermissionList();

            // ReadPermissionList returns an empty list both when no rows match and when the query
            // fails, so both cases end in the single general message below.
            if (grantedPermissions.Count > 0)
            {
                for (int idx = 0; idx < dbMinUser.Length; idx++)
                {
                    // BinarySearch relies on the query's ORDER BY for a sorted list. Each required
                    // name is upper-cased to match the upper-case names fn_my_permissions returns.
                    // A negative result adds a message and the loop goes on, so e.g. missing
                    // Delete and Update give two messages.
                    if ((grantedPermissions.BinarySearch(dbMinUser[idx].ToUpper())) < 0)
                    {
                        AddErrorMessage("You do not have " + dbMinUser[idx] + 
                                        " permission on this database.");
                        retVal = false;
                    }
                }
            }
            else
            {
                AddErrorMessage("You do not have any of the required permissions" + 
                                " on this database.  Contact your system administrator.");
                retVal = false;
            }


            return retVal;
        }

        /// <summary>
        /// True only when the login's effective server permissions include CONTROL SERVER. A
        /// missing row and a failed query both give false, because ReadPermission then returns an
        /// empty string.
        /// </summary>
        public bool CheckControlServerSettings()
        {
            bool controlSrv = false;

            SetupServerCheck(controlServerLabel);

            if (ReadPermission() == controlServerLabel)
                controlSrv = true;

            return controlSrv;
        }

        /// <summary>
        /// Same pattern for the ALTER SETTINGS server permission. CheckServiceBroker uses this as
        /// the gate before it alters the database.
        /// </summary>
        public bool CheckAlterSettings()
        {
            bool alterSrv = false;

            SetupServerCheck(AlterSetting);

            if (ReadPermission() == AlterSetting)
                alterSrv = true;

            return alterSrv;
        }

        /// <summary>
        /// True only when CREATE ANY DATABASE is among the login's effective server permissions;
        /// errors give false.
        /// </summary>
        public bool CreateDbPermissions()
        {
            bool retVal = false;

            SetupServerCheck(CreateDatabase);

            if (ReadPermission() == CreateDatabase)
                retVal = true;

            return retVal;
        }

        /// <summary>
        /// True only when ALTER ANY DATABASE is among the login's effective server permissions;
        /// errors give false.
        /// </summary>
        public bool AlterDbPermissions()
        {
            bool retVal = false;

            SetupServerCheck(AlterDatabase);

            if (ReadPermission() == AlterDatabase)
                retVal = true;

            return retVal;
        }

        public bool IsClrEnabled()
        {
            // Starts as true, so if sys.configurations returns no row for clr enabled, CLR is
            // reported as enabled. A value of 0 or a query error gives false.
            bool retVal = true;

            ado.clearParameters();
            ado.AddInputParameter<string>("optionName", "clr enabled");
            ado.CmdType = CommandType.Text;

            ado.CmdText = "select cast(conf.value as int) \r\n" +
                          "            from sys.configurations conf\r\n" +
                          "            where name = @optionName; ";
            try
            {
                // Opens the connection only if it is not already open. The finally block closes it
                // either way.
                if (ado.State != ConnectionState.Open)
                    ado.openConnection();
                
                ado.ExecuteReader();

                if (ado.Read())
                {
                    if (ado.GetInt32(0) == 0)
                        retVal = false;
                    else
                        retVal = true;
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retVal;
        }

        /// <summary>
        /// Turns on show advanced options and applies it, then sets clr enabled to 1 when off is
        /// empty and to 0 for any other value. For example, SetClr("no") also disables CLR. Each
        /// RECONFIGURE makes the preceding sp_configure take effect. Exceptions reach the caller,
        /// and the connection is still closed by the finally block.
        /// </summary>
        public void SetClr(string off = "")
        {
            try
            {
                ado.clearParameters();
                ado.CmdType = CommandType.Text;

                if (ado.State != ConnectionState.Open)
                    ado.openConnection();

                ado.CmdText = "sp_configure 'show advanced options', 1;";
                ado.ExecuteNonQuery();

                ado.CmdText = "RECONFIGURE;";
                ado.ExecuteNonQuery();

                
                if (off == "")
                    ado.CmdText = "sp_configure 'clr enabled', 1;";
                else
                    ado.CmdText = "sp_configure 'clr enabled', 0;";

                ado.ExecuteNonQuery();

                ado.CmdText = "RECONFIGURE;";
                ado.ExecuteNonQuery();

                
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

          public bool HasRestorePermission()
        {              
               bool retVal = false;
               ado.clearParameters();

               ado.CmdType = CommandType.Text;
               ado.CmdText = readRoleMembership;

               try
               {
                   ado.openConnection();
                   ado.ExecuteReader();
                   string s;

                   while (ado.Read())
                   {
                       s = ado.GetString(1).Trim();
                       if (s.ToUpper() == sysAdminLabel)
                       {
                           retVal = true;
                           break;
                       }
                       
                       if (s.ToUpper() == dbCreatorLabel)
                       {
                           retVal = true;
                           break;
                       }
                   }

                   if (!retVal)
                   {
                       ado.CmdText = readRoleMembership.Replace("system_user", "'" + 
                           (Environment.UserDomainName + "\\" + Environment.UserName).Replace("'", "''") + "'");
                       
                       // The first reader has to be closed before ExecuteReader runs again on the
                       // same connection.
                       ado.CloseReader();

                       ado.ExecuteReader();

                       while (ado.Read())
                       {
                           s = ado.GetString(1).Trim();
                           if (s.ToUpper() == sysAdminLabel)
                           {
                               retVal = true;
                               break;
                           }

                           if (s.ToUpper() == dbCreatorLabel)
                           {
                               retVal = true;
                               break;
                           }
                       }
                   }
               }
               catch (Exception ex)
               {
                   retVal = false;
               }
               finally
               {
                   if (ado.State != ConnectionState.Closed)
                       ado.closeConnection();
               }

               return retVal;
        }

        /// <summary>
        /// Checks if the currently logged in user is a member the system administrator role.
        /// </summary>
        /// <returns>True if the user is a member fo the sysadmin role.</returns>
        public bool IsUserSysAdmin()
        {
           // Checks only the system_user login, and stops at the first sysadmin row. On failure it
           // throws a new exception with a fixed message. ChekCreatePermissions and
           // CheckDbPermissions let that exception propagate.
           bool retVal=false;
           ado.clearParameters();
            
           ado.CmdType = CommandType.Text;

           ado.CmdText = readRoleMembership;
           
           try
           {
               ado.openConnection();

               ado.ExecuteReader();
               

               while (ado.Read())
               {
                   if (ado.GetString(1).Trim().ToUpper() == sysAdminLabel)
                   {
                       retVal = true;
                       break;
                   }
               }
           }
           catch (Exception ex)
           {
               throw new Exception("Attempt to read Administrator permissions failed.  Either " +
                                   "the database does not exist or you do not have the required permissions.");
           }
           finally
           {
               if (ado.State != ConnectionState.Closed)
                   ado.closeConnection();
           }

           return retVal; 
        }
            
        /// <summary>
        /// Checks if the currently logged in user is a member the db_owner fixed database role.
        /// </summary>
        /// <returns>True if the user is a member fo the db_owner role.</returns>
        public bool isDb_Owner()
        {
            // IS_MEMBER evaluates db_owner in the database the connection targets. Only a result
            // of 1 counts as membership; no row gives false.
            bool retVal = false;
            ado.clearParameters();

            ado.CmdType = CommandType.Text;

            ado.CmdText = "select is_member('db_owner');";

            try
            {
                ado.openConnection();
                ado.ExecuteReader();

                if (ado.Read())
                {
                    if (ado.GetInt32(0) == 1)
                        retVal = true;
                }
            }
            catch (Exception)
            {
                throw new Exception("Attempt to read Database Owner permissions failed. " + 
                                    "Either the database does not exist or you do not have the required permissions.");
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retVal;
        }
            
        /// <summary>
        /// Checks if the currently logged in user is a member the security administrator role.
        /// </summary>
        /// <returns>True if the user is a member fo the securityadmin role.</returns>
        public bool is_SecurityAdmin()
        {
            return CheckServerRole("select is_srvrolemember('securityadmin');");
        }

        /// <summary>
        /// is_srvrolemember yields 1 for a member. CheckServerRole turns every other value into
        /// false and turns query errors into an exception.
        /// </summary>
        public bool isDbCreator()
        {
            return CheckServerRole("select is_srvrolemember('dbcreator')");
        }
       
        /// <summary>
        /// Runs a single-value role query and returns true only when the first column of the first
        /// row is 1. No row gives false, and any failure throws with a generic message.
        /// </summary>
        private bool CheckServerRole(string sqlCode)
        {
            bool retVal = false;
            ado.clearParameters();

            ado.CmdType = CommandType.Text;

            ado.CmdText = sqlCode;

            try
            {
                ado.openConnection();
                ado.ExecuteReader();

                if (ado.Read())
                {
                    if (ado.GetInt32(0) == 1)
                        retVal = true;
                }
            }
            catch (Exception)
            {
                retVal = false;
                throw new Exception("Attempt to read Server permissions failed.");
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retVal;
        }
        
        /// <summary> 
        /// Checks if the currently logged in user has permissions to create and alter a database.
        /// </summary>
        public bool HasBaseCreatePermission()
        {
            // Returns at the first missing permission, so ALTER ANY DATABASE is never queried when
            // CREATE ANY DATABASE is absent.
            bool retVal = true;

            if (!CreateDbPermissions())
                return false;

            if (!AlterDbPermissions())
                return false;

            return retVal;
        }

        public bool HasFullBackupPermission()
        {
            // Both lookups run before the results are combined. True needs both BACKUP DATABASE
            // and BACKUP LOG in the connection's database.
            bool retVal = false;
            bool backupDb = HasBackupDbPermission();
            bool backupxlog = HasBackupLogPermission();

            if (backupDb)
            {
                if (backupxlog)
                    retVal = true;
            }
            
            return retVal;
        }
    
        /// <summary>
        /// Checks the database-scoped BACKUP DATABASE permission in the database the connection
        /// targets; errors give false.
        /// </summary>
        public bool HasBackupDbPermission()
        {
            bool retVal = false;

            SetupDatabaseCheck(BackupDatabase);

            if (ReadPermission() == BackupDatabase)
                retVal = true;

            return retVal;
        }
    
        /// <summary>
        /// Checks the database-scoped BACKUP LOG permission the same way.
        /// </summary>
        public bool HasBackupLogPermission()
        {
            bool retVal = false;

            SetupDatabaseCheck(BackupLog);

            if (ReadPermission() == BackupLog)
                retVal = true;

            return retVal;
        }

        /// <summary>
        /// The query asks for the CREATE TABLE permission, and the result is compared with it.
        /// </summary>
        public bool HasAllDbPermission()
        {
            bool retVal = false;

            SetupDatabaseCheck(CreateTable);

            if (ReadPermission() == CreateTable)
                retVal = true;

            return retVal;
        }

        public bool HasCreateTablePermission()
        {
            // Same query and comparison as HasAllDbPermission.
            bool retVal = false;

            SetupDatabaseCheck(CreateTable);

            if (ReadPermission() == CreateTable)
                retVal = true;

            return retVal;
        }

        /// <summary>
        /// Determine if the database is enabled for Service Broker. 
        /// </summary>
        /// <returns>An enumeration.  Enabled, Not Enabled, Unknown</returns>
        public ServiceBrokerEnum IsBrokerEnabled()
        {
            // AttemptFailed is kept when no row matches or the flag is false, so a disabled broker
            // and an unknown database return the same value. A query error returns NotEnable
            // instead.
            ServiceBrokerEnum retVal = ServiceBrokerEnum.AttemptFailed;
            string sqlcmd =
                "select d.is_broker_enabled\r\n" +
                "          from sys.databases d\r\n" +
                "          where d.name = @inDatabaseName; ";

            ado.clearParameters();
            // The name comes from the connection string, which is master for the parameterless
            // constructor.
            ado.AddInputParameter<string>("inDatabaseName", connStr.DataBaseLabel);
            ado.CmdType = CommandType.Text;
            ado.CmdText = sqlcmd;

            try
            {
                ado.openConnection();
                ado.ExecuteReader();

                if (ado.Read())
                    if (ado.GetBoolean(0))
                        retVal = ServiceBrokerEnum.IsEnabled;
            }
            catch (Exception ex)
            {
                retVal = ServiceBrokerEnum.NotEnable;
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retVal;
        }
    
       /// <summary>
        /// Checks if Service Broker is already enabled and attempts to enable Service Broker. 
        /// </summary>
        /// <returns>Enumeration describing the result.</returns>
        public ServiceBrokerEnum CheckServiceBroker()
        {
            // If the broker is already enabled, the method returns at once. Without ALTER SETTINGS
            // it returns AlterPermissionOff and alters nothing. Otherwise it tries ENABLE_BROKER,
            // and if that fails, NEW_BROKER. Success maps to IsEnabled and failure to
            // AttemptFailed.
            ServiceBrokerEnum retVal = IsBrokerEnabled();

            if (retVal == ServiceBrokerEnum.IsEnabled)
                return retVal;

            if (!CheckAlterSettings())
                retVal = ServiceBrokerEnum.AlterPermissionOff;
            else
            {
                retVal = EnableServiceBroker();

                switch (retVal)
                {
                    case ServiceBrokerEnum.AttemptFailed:
                    case ServiceBrokerEnum.NotEnable:
                        retVal = EnableNewServiceBroker();
                        retVal = (retVal == ServiceBrokerEnum.AttemptPassed) ? 
                            ServiceBrokerEnum.IsEnabled : ServiceBrokerEnum.AttemptFailed;
                        break;
                    case ServiceBrokerEnum.AttemptPassed:
                        retVal = ServiceBrokerEnum.IsEnabled;
                        break;
                }
            }
            
            return retVal;
        }
        
        #endregion // Public serverCheck methods

        #region Private Helpers

        private ServiceBrokerEnum EnableServiceBroker()
        {
            ServiceBrokerEnum retVal = ServiceBrokerEnum.AttemptPassed;
            // The trimmed name is bracket-quoted with any ] doubled, so a]b becomes [a]]b]. WITH
            // ROLLBACK IMMEDIATE rolls back other sessions' open transactions, so the ALTER does
            // not wait on them.
            string sqlCmd = "alter database [" + connStr.DataBaseLabel.Trim().Replace("]", "]]") + "] set enable_broker with rollback immediate; ";


             ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = sqlCmd;

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                retVal = ServiceBrokerEnum.NotEnable;
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retVal;
        }

        private ServiceBrokerEnum EnableNewServiceBroker()
        {
            ServiceBrokerEnum retVal = ServiceBrokerEnum.AttemptPassed;
            // NEW_BROKER gives the database a new Service Broker identifier and ends existing
            // conversations. It is tried only after ENABLE_BROKER has failed.
            string sqlCmd = "alter database [" + connStr.DataBaseLabel.Trim().Replace("]", "]]") + "] set new_broker with rollback immediate; ";

            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = sqlCmd;

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                retVal = ServiceBrokerEnum.NotEnable;
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retVal;
        }

        /// <summary>
        /// Checks to see if the database recovery model is set to simple or if the simple recovery model
        /// may be set.
        /// </summary>
        /// <returns>True if SIMPLE</returns>
        public bool RecoveryModeIsSimple(string dbName)
        {
            // recovery_model is a tinyint in which 3 means SIMPLE. dbName is passed as a
            // parameter, so it can name a database other than the connection's. An unknown name or
            // any error gives false.
            bool retVal = false;

            try
            {
                ado.clearParameters();
                ado.AddInputParameter<string>("inDbName", dbName);
                ado.CmdType = CommandType.Text;
                ado.CmdText = "select d.recovery_model\r\n" +
                              "            from sys.databases d\r\n" +
                              "            where d.name = @inDbName";


                ado.openConnection();
                ado.ExecuteReader();

                if (ado.Read())
                {
                    if (ado.GetByte(0) == 3)
                        retVal = true;
                }
            }
            catch (Exception ex)
            {
                retVal = false;
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retVal;
        }
       
        #endregion Private Helpers

        #region Adonet Helpers
        /// <summary>
        /// Only prepares the command, filtering the login's effective server permissions to one
        /// name. The caller must follow with ReadPermission, which runs whatever command the DAL
        /// holds.
        /// </summary>
        private void SetupServerCheck(string permissionName)
        {
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.AddInputParameter<string>("inLabel", permissionName);

            ado.CmdText = "select p.permission_name\r\n" +
                          "          from sys.fn_my_permissions(null, 'SERVER') p\r\n" +
                          "          where permission_name = @inLabel; ";
        }

        private void SetupDatabaseCheck()
        {
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.AddInputParameter<string>("inLabel", "");

            // Returns just the required permissions the login holds, sorted by name for the
            // BinarySearch in CheckDbPermissions.
            ado.CmdText = "select p.permission_name\r\n" +
                          "          from sys.fn_my_permissions(null, 'database') p\r\n" +
                          "          where p.permission_name in ('Alter', 'Connect', 'Delete', " + 
                          "'Insert', 'Execute', 'Select', 'Update')\r\n" +
                          "          order by p.permission_name; ";

        }

        /// <summary>
        /// Database-scoped counterpart of SetupServerCheck, evaluated in the database the
        /// connection targets.
        /// </summary>
        private void SetupDatabaseCheck(string permissionName)
        {
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.AddInputParameter<string>("inLabel", permissionName);

            ado.CmdText = "select p.permission_name\r\n" +
                          "          from sys.fn_my_permissions(null, 'DATABASE') p\r\n" +
                          "          where permission_name = @inLabel; ";
        }

        /// <summary>
        /// Runs the prepared command and returns the trimmed first column of the first row. No row
        /// or any error gives an empty string, which matches no label, so callers read it as not
        /// granted.
        /// </summary>
        private string ReadPermission()
        {
            string retVal = string.Empty;

            try
            {   
                ado.openConnection();
                
                ado.ExecuteReader();

                if (ado.Read())
                {
                    retVal = ado.GetString(0).Trim();
                }
            }
            catch (Exception ex)
            {
                retVal = "";
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retVal;
        }

        /// <summary>
        /// Collects the first column of every row. On an error, rows already read are discarded and
        /// an empty list is returned.
        /// </summary>
        private List<string> ReadPermissionList()
        {
            List<string> retVal = new List<string>();
            try
            {
                ado.openConnection();
                ado.ExecuteReader();

                while(ado.Read())
                {
                    retVal.Add(ado.GetString(0).Trim());
                }
            }
            catch (Exception ex)
            {
                retVal = new List<string>();
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return retVal;
        }
        #endregion // Adonet Helpers
    }
    #endregion // DbPermissions
}
