/*
 * Runs an automatic fit over a set of cases and writes the results back through stored procedures.
 * AutoFitFromImport builds an in-memory table with one row per case, bulk-copies it into a newly
 * created GlbEdit work table recorded in working.usertables, and calls glbEdit.PrepAutoFit on it.
 * The economics engine's AutofitMulti then fits the cases into a GUID-named auto-fit table. Only
 * when it reports success does glbEdit.ProcessAutoFitResult process that table for the scenario.
 * The steps share state through instance fields, so within one call they must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using PRIVARA.PhdSql.Framework.Dal;


using Eco = PRIVARA.PHD.EcoEngine.CaseEco;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Evaluation;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PHD.EcoEngine;




namespace PRIVARA.GlobalEditor
{
    public class geImportAutoFit
    {

        private const string DalLabel = "GEImportAutoFit";

        /// <summary>
        /// Set at the start of each AutoFitFromImport run and nulled in its finally block, so the
        /// private helpers only work inside that run.
        /// </summary>
        IPhdAdo ado;
        /// <summary>
        /// Built by MakeDataTable, filled by fillDataTable and set to null by writeGeTable once it
        /// has been bulk inserted.
        /// </summary>
        DataTable importDt;

        /// <summary>
        /// Set in processEconomics and read later by ProcessResults, so ProcessResults must follow
        /// processEconomics.
        /// </summary>
        string autoFitTableName;


        WorkTableCl importGeTable;
        /// <summary>
        /// Holds either the caller's list or one built by fillOptionsList; it is what AutofitMulti
        /// receives.
        /// </summary>
        List<AutofitOptionsStruct> autoFitOptions;







        /// <summary>
        /// Fits with default settings: loads the default product list and default values, gives
        /// every product the same three defaults, then hands off to the full overload.
        /// </summary>
        public bool AutoFitFromImport(int scenarioId, List<int> caseIdList)
        {

            PhdSqlConnStrCl phdConnStr = phdSqlDalCl.GetDefaultConnStr();
            List<double> dmins = new List<double>();
            List<double> minBfs = new List<double>();
            List<double> maxBfs = new List<double>();

            // setup & create database accsess
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel.Trim(), phdConnStr);
            // This DAL is used only to load the defaults; the overload called below assigns ado
            // again from its own CreatePhdSqlDal call.
            List<int> products = geAutoFitDefaults.loadDefaultProducts(ado);
            geAutoFitDefaults.loadAutoFitDefaultsImport(ado);

            

            // One entry per product goes into each list, so fillOptionsList finds the same
            // default options for every product.
            for (int i = 0; i < products.Count; i++)
            {
                // autoFitDefaultList positions 0, 1 and 2 end up as dMin, minBfact and maxBfact in
                // fillOptionsList.
                dmins.Add(geAutoFitDefaults.autoFitDefaultList[0]);
                minBfs.Add(geAutoFitDefaults.autoFitDefaultList[1]);
                maxBfs.Add(geAutoFitDefaults.autoFitDefaultList[2]);
            }

            // aopts is null here, so processEconomics builds the options from these three lists.
            return AutoFitFromImport(scenarioId, caseIdList, products, dmins, minBfs, maxBfs, null);
            

            
        }

        /// <summary>
        /// Returns false when AutofitMulti reports failure, and results are then not processed; any
        /// exception is rethrown wrapped as "Auto Fit Process failed." with the original as its
        /// inner exception.
        /// </summary>
        public bool AutoFitFromImport(int scenarioId, List<int> caseIdList, List<int> products, List<double> dmin, List<double> minBfactors, List<double> maxBfactors, List<AutofitOptionsStruct> aopts = null)
        {
            bool success = true;
            PhdSqlConnStrCl phdConnStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel.Trim(), phdConnStr);

            try
            {
                // makeTables needs ado already created, because the work table is registered
                // through it.
                makeTables();
                // Must follow makeTables, which creates importDt, and come before writeGeTable,
                // which clears it and sets it to null.
                fillDataTable(scenarioId, caseIdList);
                writeGeTable();
                // PrepAutoFit receives the schema-qualified work table name.
                prepAutoFit(importGeTable.DefaultSchema + "." + importGeTable.TableName);

                success = processEconomics(scenarioId, caseIdList, products, dmin, minBfactors, maxBfactors, aopts);
                if (success)
                {
                    ProcessResults(scenarioId);
                    CleanUpEconomics();
                }
            }
            catch (Exception ex)
            {

                throw new Exception("Auto Fit Process failed.", ex);


            }
            finally
            {
                // Destroys the DAL by label even on failure, and ado is cleared so no helper can
                // reuse it after the run.
                phdSqlDalCl.DestroyPhdSqlDal(DalLabel.Trim());
                ado = null;

            }
            return success;
        }


        private void CleanUpEconomics()
        {
        }

        /// <summary>
        /// Runs glbEdit.PrepAutoFit inside a transaction; the reader is closed without reading any
        /// rows.
        /// </summary>
        private void prepAutoFit(string tableName)
        {
            ado.clearParameters();
            ado.AddInputParameter("tName", tableName);
            ado.AddInputParameter("inUserId", PRIVARA.Common.CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", PhdSql.Framework.Dal.TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.PrepAutoFit";
            try
            {

                ado.openConnection();
                ado.BeginTransaction();
                ado.ExecuteReader();
                ado.CloseReader();



            }
            catch (Exception excpt)
            {
                // Marks the transaction as failed before EndTransaction runs in finally; the new
                // Exception carries only the ExceptionInfo text, so neither the original type nor
                // an inner exception is kept.
                ado.TransactionError = true;
                throw new Exception(PRIVARA.Constants.Extensions.ExceptionInfo(excpt, true));

            }
            finally
            {

                ado.EndTransaction();
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }


        }

        /// <summary>
        /// Passes both the import work table and the GlbEdit auto-fit table names to
        /// glbEdit.ProcessAutoFitResult, with no transaction, unlike prepAutoFit.
        /// </summary>
        private void ProcessResults(int scenarioId)
        {
            ado.clearParameters();
            ado.AddInputParameter("inScenId", scenarioId);
            
            ado.AddInputParameter("geTableName", importGeTable.DefaultSchema + "." + importGeTable.TableName);
            ado.AddInputParameter("autoFitTableName", "GlbEdit." + autoFitTableName);
            ado.AddInputParameter("inAppId", PhdSql.Framework.Dal.TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.ProcessAutoFitResult";
            try
            {

                ado.openConnection();
                ado.ExecuteNonQuery();



            }
            catch (Exception excpt)
            {
                throw new Exception("Unable to process the auto fit for the cases input.",excpt);
                

            }
            finally
            {

                
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }

        }

        private bool processEconomics(int scenarioId, List<int> caseIdList, List<int> products, List<double> dmin, List<double> minBfactors, List<double> maxBfactors, List<AutofitOptionsStruct> aopts)
        {
            // A new GUID with its dashes removed leaves 32 hex digits, which make the auto-fit
            // table name different on each run.
            string guid = Guid.NewGuid().ToString().Replace("-", "");
            Eco calc = Eco.Instance;


            autoFitTableName = "autoFitTable" + guid;
            // A null aopts and an empty aopts are treated the same, and both fall back to the
            // parallel lists.
            if (aopts == null || aopts.Count == 0)
            {
                fillOptionsList(products, dmin, minBfactors, maxBfactors);
            }
            else
            {
                autoFitOptions = aopts;
            }
            

           return calc.AutofitMulti(caseIdList, autoFitOptions, autoFitTableName);

            
        }

        /// <summary>
        /// Builds one option per product by index; dmin, minBfactors and maxBfactors need at least
        /// products.Count entries or the indexer throws ArgumentOutOfRangeException. An empty
        /// products list gives an empty options list.
        /// </summary>
        private void fillOptionsList(List<int> products, List<double> dmin, List<double> minBfactors, List<double> maxBfactors)
        {
            autoFitOptions = new List<AutofitOptionsStruct>();
            AutofitOptionsStruct tmpOptions;

            for (int i = 0; i < products.Count; i++)
            {
                tmpOptions = new AutofitOptionsStruct();
                tmpOptions.corpProductId = products[i];
                tmpOptions.dMin = dmin[i];
                tmpOptions.minBfact = minBfactors[i];
                tmpOptions.maxBfact = maxBfactors[i];

                autoFitOptions.Add(tmpOptions);
            }
        }
  

        


        private void writeGeTable()
        {
            // Write the temporary data to the import ge 
            ado.bulkInsert(importGeTable.DefaultSchema + "." + importGeTable.TableName, importDt, false);

            //  clear the temporary ge table to free resources
            importDt.Rows.Clear();
            importDt.Columns.Clear();
            // Once this is null, fillDataTable cannot run again until makeTables rebuilds the
            // table.
            importDt = null;
        }

        /// <summary>
        /// Adds one row per case by column position: ProjectId 1, the scenario, the case id as both
        /// CaseId and ParentId, both flags false and QualifierId 0. Duplicate case ids give
        /// duplicate rows.
        /// </summary>
        private void fillDataTable(int scenarioId, List<int> cases)
        {



            DataRow row;
            for (int i = 0; i < cases.Count; i++)
            {
                row = importDt.NewRow();
                row[0] = 1;
                row[1] = scenarioId;
                row[2] = cases[i];
                row[3] = cases[i];

                row[4] = false;
                row[5] = false;
                row[6] = 0;
                importDt.Rows.Add(row);
            }

        }

        private void makeTables()
        {
            MakeDataTable();
            makeAfEditTable();

        }

       
        /// <summary>
        /// fillDataTable's numeric indexes depend on the order in which these columns are added.
        /// </summary>
        private void MakeDataTable()
        {
            importDt = new DataTable("importAf");
            // The following columns need to be populated with data
            DataColumn wpColumn = new DataColumn("ProjectId", Type.GetType("System.Int32"));
            importDt.Columns.Add(wpColumn);
            wpColumn = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
            importDt.Columns.Add(wpColumn);
            wpColumn = new DataColumn("CaseId", Type.GetType("System.Int32"));
            importDt.Columns.Add(wpColumn);
            wpColumn = new DataColumn("ParentId", Type.GetType("System.Int32"));
            importDt.Columns.Add(wpColumn);
            wpColumn = new DataColumn("IsLocked", Type.GetType("System.Boolean"));
            importDt.Columns.Add(wpColumn);
            wpColumn = new DataColumn("IsLincked", Type.GetType("System.Boolean"));
            importDt.Columns.Add(wpColumn);
            wpColumn = new DataColumn("QualifierId", Type.GetType("System.Int32"));
            importDt.Columns.Add(wpColumn);
            


           
        }

        private void makeAfEditTable()
        {
            // The GUID suffix gives each run its own work table name.
            importGeTable = new WorkTableCl("GlbEdit.AfImport" + Guid.NewGuid().ToString().Replace("-",""));

            // The following columns need to be populated with data
            importGeTable.AddColumn("ProjectId", "int", false);
            importGeTable.AddColumn("CorpScenarioId", "int", false);
            importGeTable.AddColumn("CaseId", "int", false);
            importGeTable.AddColumn("ParentId", "int", false);

            importGeTable.AddColumn("IsLocked", "bit", false);
            importGeTable.AddColumn("IsLinked", "bit", false);

            importGeTable.AddColumn("QualifierId", "int", false);
            

            importGeTable.CreateTable();
            // Registration runs only after CreateTable, using the table name the work table
            // reports.
            addToWorking();
        }

        private void addToWorking()
        {

            // ADD the new table to the working list so it's can be deleted later
            ado.clearParameters();
            ado.AddInputParameter("@inGuid", PhdSql.Framework.Dal.TableIdCl.AppId);
            ado.AddInputParameter("@inTableName", "glbEdit." + importGeTable.TableName);
            ado.CmdType = CommandType.Text;
            ado.CmdText = @"insert into working.usertables(appId, tableName) 
        values(@inGuid, @inTableName);";

            try
            {

                ado.openConnection();
                ado.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw new Exception("Unable to set up the Import working tables.", ex);

            }
            finally
            {

                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }

        }
    }
}
