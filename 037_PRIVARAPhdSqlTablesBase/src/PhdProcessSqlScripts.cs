/*
 * Runs SQL script files against the database through one data-access object created in the
 * constructor, splitting each file into batches at lines that read exactly GO. All files given to
 * one call run on one connection inside one transaction. A failure in any batch marks the
 * transaction as failed and rethrows, and the connection is closed afterwards in every case. Blank
 * lines are dropped, and lines starting with -- are kept only when IncludeComments is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Base
{
    public class PhdProcessSqlScripts
    {
        private const string crLf = "\r\n";
        private const string commentMarker = "--";

        private IPhdAdo ado;

        private string sqlFilesDir;

        public Boolean IncludeComments { get; set; }
      
        public PhdProcessSqlScripts()
        {
            // The data-access object is created once and reused for every batch of every file this
            // instance processes.
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "PhdProcessSqlScripts");
            IncludeComments = false;
        }

        /// <summary>
        /// When the instance is finalized, its data-access object is removed from the list kept by
        /// TableIdCl.
        /// </summary>
        ~PhdProcessSqlScripts() { TableIdCl.removeFromList(ado); }

        public PhdProcessSqlScripts(string filePath)
            : this()
        {
            sqlFilesDir = filePath;
        }

        public void ProcessDirectory()
        {
            // Only files matching *.sql in sqlFilesDir are run, in the order Directory.GetFiles
            // returns them; a directory with none opens no connection.
            string[] fileList = Directory.GetFiles(sqlFilesDir, "*.sql");
            if (fileList.Length == 0)
                return;

            processSqlFiles(fileList);
        }

        public void ProcessDirectory(string filePath)
        {
            sqlFilesDir = filePath;
            ProcessDirectory();
        }

        public void ProcessFiles(string[] sqlCodeFiles)
        {
            if (sqlCodeFiles == null || sqlCodeFiles.Length == 0)
                return;
            processSqlFiles(sqlCodeFiles);
        }

        private void processSqlFiles(string[] sqlCodeFiles)
        {
            ado.clearParameters();
            ado.CmdType = CommandType.Text;

            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                for (int i = 0; i < sqlCodeFiles.Length; i++)
                    processSqlFile(sqlCodeFiles[i]);

            }
            catch (Exception e)
            {
                // The flag is set before the finally block calls EndTransaction, so the
                // transaction is ended with the error recorded; the original exception travels on
                // as the inner exception.
                ado.TransactionError = true;
                throw new Exception("Unable to execute all the script files.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    if (ado.TransactionActive)
                        ado.EndTransaction();
                    ado.closeConnection();
                }
            }
        }

              
        private void processSqlFile(string fileName)
        {

            StringBuilder sb = new StringBuilder();

            StreamReader srFile = new StreamReader(fileName);
            Boolean notDone = true;

            while (notDone)
            {
                string aline = srFile.ReadLine();
                if (aline == null)
                    notDone = false;
                else if (aline  == String.Empty)
                {
                }
                else if (aline.Length > 1 && aline.Substring(0, 2) == commentMarker)
                {
                    // Only lines whose first two characters are -- count as comments; an indented
                    // comment or a one-character line falls through and is added to the batch
                    // text.
                    if (IncludeComments)
                        sb.Append(aline + crLf);
                }
                else if (aline == "GO")
                {
                    // A batch ends only on a line equal to GO, with no spaces and in upper case;
                    // the buffered text runs and the buffer is emptied for the next batch.
                    ado.CmdText = sb.ToString();
                    ado.ExecuteNonQuery();
                    sb.Remove(0, sb.Length);
                }
                else
                    sb.Append(aline + crLf);

            }
            // Text after the last GO still runs, but only if it holds something besides
            // whitespace, so a file ending in GO adds no extra command.
            if (sb.ToString().Trim().Length > 0)
            {
                ado.CmdText = sb.ToString();
                ado.ExecuteNonQuery();
                sb.Remove(0, sb.Length);
            }
            srFile.Close();

        }
    }
}
