/*
 * Runs SQL commands and script files over a single SMO connection, usually inside a transaction.
 * The constructor creates the server and takes its ConnectionContext. It sets "GO" as the batch
 * separator, so scripts with GO lines run as separate batches, and points the connection at the
 * target database. Callers go Connect, beginTransaction, ExecuteCommand or ExecuteFiles,
 * endTransaction, then Disconnect. Any failure sets the shared transactionError flag, and that
 * flag makes endTransaction roll back instead of commit.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Constants;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.IO;

namespace PRIVARA.PhdSql.SmoAccess
{
    public class PhdSmoServer : PhdSmoBase
    {
        
        private ServerConnection srvConn;

        public PhdSmoServer(PhdSqlConnStrCl cStr) : base(cStr)
        {
            this.SetupServer();
            this.srvConn = this.server.ConnectionContext;
            srvConn.BatchSeparator = "GO";
            srvConn.DatabaseName = cStr.DataBaseLabel;
        }

        /// <summary>
        /// Set by any failed command, file read or script run; cleared only by beginTransaction.
        /// </summary>
        public bool transactionError { get; set; }

        public void Connect()
        {
            this.srvConn.Connect();
        }
        public void Disconnect()
        {
            this.srvConn.Disconnect();
        }

        public void beginTransaction()
        {
            transactionError = false;
            this.srvConn.BeginTransaction();
        }
        /// <summary>
        /// Commits only when no step since beginTransaction has set transactionError.
        /// </summary>
        public void endTransaction()
        {
            if (transactionError)
            {
                this.srvConn.RollBackTransaction();
                return;
            }

            this.srvConn.CommitTransaction();
        }

        /// <summary>
        /// Returns 0 on success and 1 on failure. The exception is swallowed here, and only the
        /// flag records it for endTransaction.
        /// </summary>
        public int ExecuteCommand(string sqlCode)
        {
            int returnValue = 0;

            try
            {
                this.srvConn.ExecuteNonQuery(sqlCode);
            }
            catch (Exception ex)
            {
                returnValue = 1;
                string tempMessage = ex.Message;
                transactionError = true;
            }

            return returnValue;
        }

        public int ExecuteFile(string filePath)
        {
            int returnValue = 0;
            string sqlToRun;

            // Each script runs with session context key "Import" set to '1', so server code can
            // tell import runs apart. Because of this prefix the string is never empty, so the
            // check below never returns early; an unreadable file throws from ReadFile.
            sqlToRun = "exec sys.sp_set_session_context N'Import', '1';" + Environment.NewLine + "GO" + Environment.NewLine + ReadFile(filePath);

            if (sqlToRun == null || sqlToRun == String.Empty)
            {
                return 0;
            }


            // On failure the flag is set first, so a caller that catches the rethrown error can
            // still roll back. The message carries the trimmed file name and wraps the original
            // error.
            try
            {
                this.srvConn.ExecuteNonQuery(sqlToRun);
            }
            catch (ExecutionFailureException sqlFailure)
            {
                transactionError = true;
                returnValue = 1;
                throw new Exception("Running the script file " + Path.GetFileName(filePath).Trim() + " failed", sqlFailure);
            }
            catch (Exception ex)
            {
                transactionError = true;
                returnValue = 1;
                throw new Exception("Running the script file " + Path.GetFileName(filePath).Trim() + " failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Runs the files in list order. A failing file throws out of ExecuteFile, so the files
        /// after it are not run. An empty list returns 0.
        /// </summary>
        public int ExecuteFiles(List<string> filePaths)
        {
            int returnValue = 0;

            string tempFile = "";
            try 
            {
                for (int pathIdx = 0; pathIdx < filePaths.Count; pathIdx++)
                {
                    tempFile = filePaths[pathIdx];
                    returnValue = ExecuteFile(tempFile);
                    if (returnValue != 0)
                    {
                        transactionError = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// Any read error marks the transaction for rollback and throws.
        /// </summary>
        private string ReadFile(string filePath)
        {
            string sqlCode = string.Empty;

            try
            {
                // Reads the whole script into memory as one string.
                System.IO.StreamReader sr = new System.IO.StreamReader(filePath);
                sqlCode = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception ex)
            {
                transactionError = true;
                throw new Exception("Reading the script file " + Path.GetFileName(filePath).Trim() + " failed", ex);
            }

            return sqlCode;
        }
    }
}
