/*
 * Creates, restores, drops and checks for a SQL Server snapshot of one database, stored as a
 * database named phd_<snapShotName>_ss. Call prepSnapshot first: it builds the shared connection
 * object that every other method uses and creates the snapshot folder. Each operation fills
 * placeholders in a T-SQL template with escaped values and runs it through that shared object,
 * opening and closing the connection each time. The public operations return 0 on success and 1 on
 * failure or a skipped action, and they write the reason to Trace.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace SnapShots
{
    public class snapShot
    {
        string srvName;
        string databaseName;
        string snapShotPath;
        string snapShotName;
        string logicalDbName;

        /// <summary>
        /// Both stay null until prepSnapshot calls setupConnStr, and every command method uses ado
        /// before its try block.
        /// </summary>
        PhdSqlConnStrCl connStr;
        IPhdAdo ado;

        public snapShot(string srvName, string databaseName, string snapShotName, string snapShotPath)
        {
            this.srvName = srvName;
            this.databaseName = databaseName;
            this.snapShotPath = snapShotPath;
            this.snapShotName = snapShotName;
            // No logical file name is given here, so it stays null and the database name is used
            // in its place.
            this.logicalDbName = null;
        }

        public snapShot(string srvName, 
                        string databaseName, 
                        string snapShotName, 
                        string snapShotPath,
                        string logicalFileName) :
            this(srvName, databaseName, snapShotName, snapShotPath)
        {
            this.logicalDbName = logicalFileName;
        }

        /// <summary>
        /// The Name clause must be the source's logical data file name; when none was given, the
        /// database name is assumed to match it. Example: snapShotName "x" and path "C:\ss" give
        /// database [phd_x_ss] with file C:\ss\phd_x.ss.
        /// </summary>
        public int createSnapShot()
        {
            int flag = 0;
            string sqlCode;

            if (logicalDbName == null)
            {
                sqlCode = @"create database [phd_#ssName#_ss] on (
         Name = [#dbName#],
         Filename = '#ss_path#\phd_#ssFile#.ss'
       ) as snapshot of [#dbName#];".
               Replace("#dbName#", escapeName(this.databaseName)).
               Replace("#ss_path#", escapeLiteral(this.snapShotPath)).
               Replace("#ssFile#", escapeLiteral(this.snapShotName)).
               Replace("#ssName#", escapeName(this.snapShotName));

            }
            else
            {

                sqlCode = @"create database [phd_#ssName#_ss] on (
         Name = [#logicaldbName#],
         Filename = '#ss_path#\phd_#ssFile#.ss'
       ) as snapshot of [#dbName#];".
                Replace("#logicaldbName#", escapeName(this.logicalDbName)).
                Replace("#dbName#", escapeName(this.databaseName)).
                Replace("#ss_path#", escapeLiteral(this.snapShotPath)).
                Replace("#ssFile#", escapeLiteral(this.snapShotName)).
                Replace("#ssName#", escapeName(this.snapShotName));

            }

            // An existing snapshot is reported as 1 and no SQL runs, so the caller must delete it
            // before creating it again.
            if (!doesSnapShotExist())
            {
                flag = processAdoCommand(sqlCode, "Snap shot creation failed. Exception -> ");
            }
            else
            {
                flag = 1;
                Trace.WriteLine("The snap shot already exists. Drop the snap shot and run try to create again.");
            }

            return flag;
        } // createSnapShot

        public int restoreSnapShot()
        {
            int flag;

            // Single-user mode with rollback immediate ends other sessions so the restore can get
            // exclusive access, and multi-user mode is set again afterwards; use master keeps the
            // batch's own session off the target database.
            string sqlCode = @"use master;
       alter database [#dbName#] set single_user with rollback immediate;
       restore database [#dbName#] from
       database_snapshot = 'phd_#ssName#_ss';
       alter database [#dbName#] set multi_user;".
       Replace("#dbName#", escapeName(this.databaseName)).
       Replace("#ssName#", escapeLiteral(this.snapShotName));
            if (doesSnapShotExist())
            {
                flag = processAdoCommand(sqlCode, "Snap shot Restore failed. Exception -> ");
            }
            else
            {
                flag = 1;
                Trace.WriteLine("The snap shot was not found. Check the spelling of the name.");
                // Logs the raw, unescaped snapshot name.
                Trace.WriteLine("Snap Shot label used phd_#ssName#_ss".Replace("#ssName#", this.snapShotName));
            }
            return flag;
        } // restoreSnapShot

        public int deleteSnapShot()
        {
            // Starts at 1, so a missing snapshot returns the same value as a failed drop.
            int flag = 1;
            if (doesSnapShotExist())
            {
                string sqlCode = "drop database [phd_#ssName#_ss];".Replace("#ssName#", escapeName(this.snapShotName));
                flag = processAdoCommand(sqlCode, "Snap shot deletion failed. Exception -> ");
            }
            return flag;
        } // deleteSnapShot

        /// <summary>
        /// Any exception is logged with errMsg and turned into 1. The finally block closes the
        /// connection whether or not the command succeeded.
        /// </summary>
        private int processAdoCommand(string sqlCode, string errMsg)
        {
            int flag = 0;

            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = sqlCode;
            try
            {
                this.ado.openConnection();
                this.ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Trace.WriteLine(errMsg + " " + e.Message);
                flag = 1;
            }
            finally
            {
                if (this.ado.State != ConnectionState.Closed)
                    this.ado.closeConnection();
            }

            return flag;
        }  // processAdoCommand

        /// <summary>
        /// Snapshots are read-only databases, so a row with the expected name and is_read_only = 1
        /// counts as found. Any exception is treated as not found, which makes create try again and
        /// makes restore and delete skip.
        /// </summary>
        public bool doesSnapShotExist()
        {
            bool flag = true;

            string sqlCode = @"select d.name
       from sys.databases d
       where d.name = 'phd_#ssName#_ss' and 
             d.is_read_only = 1;".Replace("#ssName#", escapeLiteral(this.snapShotName));
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = sqlCode;
            try
            {
                this.ado.openConnection();
                this.ado.ExecuteReader();
                if (this.ado.Read())
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception )
            {
                flag = false;
            }
            finally
            {
                if (this.ado.State != ConnectionState.Closed)
                    this.ado.closeConnection();
            }

            return flag;
        } // doesSnapShotExist

        /// <summary>
        /// Returns only the folder result. Connection setup is not checked here.
        /// </summary>
        public int prepSnapshot()
        {
            setupConnStr();
            return makePath();
        }  // prepSnapshot

        /// <summary>
        /// Returns 0 if the folder already exists or is created, and 1 with a trace message if
        /// creation throws, for example on an invalid path.
        /// </summary>
        private int makePath()
        {
            int flag = 0;

            try
            {
                if (!Directory.Exists(this.snapShotPath))
                {
                    Directory.CreateDirectory(this.snapShotPath);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Creation of the path for the snap shot failed. Exception -> " + e.Message);
                flag = 1;
            }

            return flag;
        }  // makePath

        /// <summary>
        /// Connects to the source database with Windows integrated security. restoreSnapShot
        /// switches to master itself.
        /// </summary>
        private void setupConnStr()
        {
            connStr = new PhdSqlConnStrCl();
            connStr.SrvLabel = srvName;
            connStr.DataBaseLabel = databaseName;
            connStr.IntegratedSecurity = true;

            ado = phdSqlDalCl.CreatePhdSqlDal(connStr);
        }  // SetupConnStr

        /// <summary>
        /// Doubles closing brackets so the value stays inside [ ]: a]b becomes [a]]b]. Null passes
        /// through unchanged.
        /// </summary>
        private static string escapeName(string value)
        {
            return value == null ? value : value.Replace("]", "]]");
        }  // escapeName

        /// <summary>
        /// Doubles single quotes so the value stays inside a '...' literal: O'Hara becomes
        /// 'O''Hara'. Null passes through unchanged.
        /// </summary>
        private static string escapeLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }  // escapeLiteral
        
    }
}
