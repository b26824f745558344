/*
 * Exports chosen dbo tables, schema then data, as a SQL script in a zip file, and imports such a
 * file by running its scripts. Export writes Cash Formulas.sql and tableNames.txt into a fresh
 * scratch folder under the local application-data folder. It then zips that folder using the
 * directory, name and extension of the constructor's file path, deletes the folder, and drops the
 * exported tables from the database. Import unzips into another scratch folder, runs its scripts,
 * returns the lines of tableNames.txt and deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common.Zip;

namespace PRIVARA.PhdSql.ManageDatabase
{
    public class InExpCashFormulas
    {
        #region Properties

        private PhdSqlConnStrCl connStr;
        /// <summary>
        /// The name, extension and folder split from the constructor's file path; export passes
        /// them to the zip step.
        /// </summary>
        private string workingFileName { get; set; }
        private string workingExt { get; set; }
        /// <summary>
        /// The zip file startImport reads; only the single-path constructor sets it.
        /// </summary>
        private string importPath;
        private string workingDir;
        private List<PhdSmoObjects> tableNames;

        #endregion Properties   

        #region ConstructorDestructor

        /// <summary>
        /// Each name becomes a user table (type U) in the dbo schema, which is what WriteTableNames
        /// and DropImportTables act on.
        /// </summary>
        public InExpCashFormulas(List<string> tableStrs, string filePath)
        {
            connStr = phdSqlDalCl.GetDefaultConnStr();

            tableNames = new List<PhdSmoObjects>();
            for (int idx = 0; idx < tableStrs.Count; idx++)
            {
                PhdSmoObjects tmp = new PhdSmoObjects();
                tmp.ObjectName = tableStrs[idx];
                tmp.schemaName = "dbo";
                tmp.ObjectType = "U";
                tableNames.Add(tmp); 
            }

            workingFileName = Path.GetFileNameWithoutExtension(filePath);
            workingExt = Path.GetExtension(filePath);
            workingDir = Path.GetDirectoryName(filePath);
        }

        public InExpCashFormulas(string filePath)
        {
            connStr = phdSqlDalCl.GetDefaultConnStr();

            tableNames = new List<PhdSmoObjects>();
            importPath = filePath;

            workingFileName = Path.GetFileNameWithoutExtension(filePath);
            workingExt = Path.GetExtension(filePath);
            workingDir = Path.GetDirectoryName(filePath);
        }
        
        public InExpCashFormulas(PhdSqlConnStrCl cs, List<PhdSmoObjects> tables, string filePath)
        {
            connStr = cs;
            tableNames = tables;
            // The zip name, extension and folder are taken from filePath, as in the other
            // constructors.
            workingFileName = Path.GetFileNameWithoutExtension(filePath);
            workingExt = Path.GetExtension(filePath);
            workingDir = Path.GetDirectoryName(filePath);
 
        }

        #endregion ConstructorDestructor

        public void startExport(IPhdAdo pAdo=null)
        {
            string exportPath=CreateDirectory("\\ExpCashFormulas");

            PhdSqlConnStrCl tmpConn = null;
            // With a caller's DAL, scripting uses that DAL's connection settings. Otherwise
            // ScriptSp falls back to the default connection string.
            if (pAdo != null)
            {
                tmpConn = phdSqlDalCl.getPhdSqlDalConnection(pAdo.ActiveDalLabel);
            }



            // scriptSP Calls
            ScriptSp(tableNames, exportPath + "\\Cash Formulas.sql", tmpConn);
            // tableNames.txt has to sit in the scratch folder before zipping, because startImport
            // reads it back after unzipping.
            WriteTableNames(tableNames, exportPath + "\\Cash Formulas.sql");
            ZipCF(exportPath, workingDir, workingFileName);
            cleanWorkingDir(exportPath);

            // Tables are dropped only after scripting, zipping and cleanup have all succeeded; an
            // earlier exception leaves them in place.
            DropImportTables(pAdo);
        }

        public List<String> startImport()
        {
            List<string> sqlStatements = new List<string>();
            string s;

            string importFolder = CreateDirectory("\\ImportCashFormulas");

            // unZipCF throws when the archive has no .sql file at its top level, so no script runs
            // for such a file.
            unZipCF(importPath, importFolder);

            PhdProcessSqlScripts pss = new PhdProcessSqlScripts(importFolder);
            pss.ProcessDirectory();
            // Each line is a schema.table name in the form WriteTableNames produces, returned to
            // the caller in file order.
            using (StreamReader sr = new StreamReader(File.OpenRead(importFolder + "\\tableNames.txt")))
            {
                s = sr.ReadLine();
                while (s != null)
                {
                    sqlStatements.Add(s);
                    s = sr.ReadLine();
                }
            }

            DeleteDirectory(importFolder);

            return sqlStatements;
        }

        public string CreateDirectory(string dirname)
        {
            // The folder is LocalApplicationData\Phd plus dirname. If ...\Phd\ExpCashFormulas
            // exists, _1 is tried, then _2, and so on, so the first free name, e.g.
            // ExpCashFormulas_2, is created.
            int idxy = 1;
            string defaultExportpath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Phd" + dirname;
            string expScratchFolder = defaultExportpath;

            // Determine an available directory
            while (System.IO.Directory.Exists(expScratchFolder))
            {
                expScratchFolder = defaultExportpath.Trim() + "_" + idxy.ToString();
                idxy++;
            }

            try
            {
                Directory.CreateDirectory(expScratchFolder);
            }
            catch (Exception ex)
            {
                throw new Exception("Creating Export Directory for the Cash Formulas failed.", ex);
            }


            return expScratchFolder;
        }

        private void DeleteDirectory(string dirname)
        {
            Directory.Delete(dirname, true);
        }
        

        /// <summary>
        /// Write the table names to the file in the correct format for import/export.
        /// </summary>
        public void WriteTableNames(List<PhdSmoObjects> rptSp, string savePath)
        {
            // Lists only type U entries, one schema.name per line, in tableNames.txt beside
            // savePath.
            StreamWriter sw = new StreamWriter(Path.GetDirectoryName(savePath).Trim() + "\\tableNames.txt");
            for (int idx = 0; idx < rptSp.Count; idx++)
            {
                if (rptSp[idx].ObjectType == "U")
                    sw.WriteLine(rptSp[idx].schemaName + "." + rptSp[idx].ObjectName);
            }

            sw.Close();
        }
        /// <summary>
        /// Scripts the table structure followed by the table data to a file.
        /// </summary>
        /// <param name="rptSp">An smo collection of database objects to export from</param>
        /// <param name="savePath">A path name representing where to save the output</param>
        public void ScriptSp(List<PhdSmoObjects> rptSp, string savePath, PhdSqlConnStrCl pConnStr=null)
        {
            
            PhdDbScripter scripting;

            if (pConnStr == null)
                pConnStr = phdSqlDalCl.GetDefaultConnStr();

            scripting = new PhdDbScripter(pConnStr, true);

            try
            {
                // Schema is scripted before data, so the file recreates each table before
                // inserting its rows.
                ScriptTableCalls(scripting, rptSp, savePath);
                ScriptSpCalls(scripting, rptSp, savePath);
            }
            catch (Exception ex)
            {
                throw new Exception("Database scripting process failed.", ex);
            }
        }

        public void ScriptSpCalls(PhdDbScripter scripts, List<PhdSmoObjects> rptSp, string savePath)
        {
            // This script will write data only, no schema and no procedures, functions, etc.
            scripts.ScriptOptions.ExtendedProperties = false;
            scripts.ScriptOptions.ScriptDrops = false;
            scripts.ScriptOptions.ToFileOnly = false;
            scripts.ScriptOptions.AppendToFile = true;
            scripts.ScriptOptions.IncludeIfNotExists = false;
            scripts.ScriptOptions.ScriptData = true;
            scripts.ScriptOptions.ScriptSchema = false;
            scripts.ScriptOptions.ScriptBatchTerminator = true;
            scripts.ScriptOptions.NoCommandTerminator = false;
            scripts.ScriptOptions.NoCollation = true;
            
            // Path.Combine returns its second argument when that argument is rooted, so with a
            // full savePath the target is savePath itself. AppendToFile puts the data after the
            // schema already written.
            scripts.ScriptObjectsStatements(rptSp, Path.Combine(savePath, savePath));
        }

        public void ScriptTableCalls(PhdDbScripter scripts,  List<PhdSmoObjects> rptSp, string savePath)
        {

            // This script will write the schema with no data. Also, it will write drop statements.
            scripts.ScriptOptions.ExtendedProperties = false;
            scripts.ScriptOptions.ScriptDrops = true;
            scripts.ScriptOptions.ToFileOnly = true;
            scripts.ScriptOptions.AppendToFile = true;
            scripts.ScriptOptions.IncludeIfNotExists = true;
            scripts.ScriptOptions.ScriptData = false;
            scripts.ScriptOptions.ScriptSchema = true;
            
            // The first pass writes existence-guarded drop statements. The second pass, with drops
            // and guards off, writes the create statements after them.
            scripts.ScriptObjectsStatements(rptSp, Path.Combine(savePath, savePath));

            scripts.ScriptOptions.ScriptDrops = false;
            scripts.ScriptOptions.IncludeIfNotExists = false;

            scripts.ScriptObjectsStatements(rptSp, Path.Combine(savePath, savePath));

        }

        #region Zip calls

        protected void ZipCF(string expscratchfolder, string workingDir, string ZipCF)
        {
            PhdZipFiles pZip = new PhdZipFiles();
            pZip.ZipDirectory(workingDir, expscratchfolder, ZipCF, workingExt);

        }

        private void cleanWorkingDir(string storedCFzip)
        {
            if (Directory.Exists(storedCFzip) == true)
            {
                string[] oldfiles = Directory.GetFiles(storedCFzip); //get all the file names from the path
                // Delete the files in the directory
                for (int i = 0; i < oldfiles.Length; i++)
                {
                    // Clearing attributes lets read-only files be deleted. The non-recursive
                    // Directory.Delete below then needs the folder empty, so a subfolder would
                    // make it throw.
                    File.SetAttributes(oldfiles[i], FileAttributes.Normal);
                    File.Delete(oldfiles[i]);
                }
                Directory.Delete(storedCFzip);
            }
        }

        protected void unZipCF(string unzippedFolder, string expscratchfolder)
        {
            PhdZipFiles pzip = new PhdZipFiles();

            pzip.UnZipFiles(expscratchfolder, unzippedFolder, false);
            if (Directory.GetFiles(expscratchfolder, "*.sql", SearchOption.TopDirectoryOnly).Length == 0)
            {
                throw new Exception("The selected file is not a valid Fiscal Model Transfer File");
            }
        }

        #endregion Zip calls

        private void DropImportTables(IPhdAdo pAdo=null)
        {
            // A caller's DAL is used as given and not opened here, while a new DAL is created and
            // opened. The finally block closes the connection in both cases.
            IPhdAdo ado = pAdo ?? phdSqlDalCl.CreatePhdSqlDal(true);

            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = "";
          

            try
            {
                if (pAdo == null)
                    ado.openConnection();

                for (int idx = 0; idx < tableNames.Count; idx ++)
                {
                    // Names are bracket-quoted with ] doubled. The first failing drop ends the
                    // loop and is rethrown wrapped.
                    ado.CmdText = "drop table [" + tableNames[idx].schemaName.Replace("]", "]]") + "].[" +
                                  tableNames[idx].ObjectName.Replace("]", "]]") + "];";
                    ado.ExecuteNonQuery();
                }
                
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to drop Export tables.", ex);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

        }


    }
}
