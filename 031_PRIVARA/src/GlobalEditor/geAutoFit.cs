/*
 * Runs four batch edits (auto fit, Dmin, years past EOP and trim before EOP) over the cases in a
 * global-editor temp table, using the CaseEco singleton and stored procedures. Each public entry
 * method creates a DAL under a fixed label and builds a per-product option list from the option's
 * field steps. It then asks glbEdit.PrepAutoFit for the case ids and has the engine write its
 * output to a freshly named table. Finally it passes that table's name, with the temp table's
 * name, to a stored procedure that processes the result. The DAL, case id list and option lists
 * are instance fields shared by these steps, so the fill, setup and process calls must run in that
 * order within one entry call. geAutoFitDefaults holds static defaults read from the database,
 * which the fill steps fall back on when a user value does not parse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Users;
using EcoIface;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Constants;

namespace PRIVARA.GlobalEditor
{
    public class geAutoFit
    {
        /// <summary>
        /// Case ids read by setupCases from the first column of glbEdit.PrepAutoFit's result; it is
        /// replaced on every setupCases call and handed to each CaseEco call.
        /// </summary>
        private List<int> caseIdList;
        /// <summary>
        /// Name of the engine output table, regenerated by createAutoFitTableName before every
        /// engine call; ProcessResults and ProcessForecastResults prefix it with the GlbEdit
        /// schema.
        /// </summary>
        private string autoFitTableName;

        /// <summary>
        /// Label under which each entry method creates the DAL and later destroys it; both calls
        /// must use the same label.
        /// </summary>
        const string DalLabel = "GEAutoFit";

        /// <summary>
        /// One entry per option field, built by FillAutoFitLists or FillDminLists; makeAutoFitLists
        /// recreates it so a run never carries entries from an earlier one.
        /// </summary>
        List<AutofitOptionsStruct> autoFitOptions;
        List<YrsPastEOPStruct> yearsPastList;

        /// <summary>
        /// Product ids taken from the trim-before-EOP fields; processTrimBefore uses only the
        /// first.
        /// </summary>
        List<int> productsList;

        /// <summary>
        /// Set only while an entry method runs and nulled in its finally block; the public process
        /// methods depend on an entry method having set it.
        /// </summary>
        IPhdAdo ado;

        /// <summary>
        /// Auto-fit entry. Any failure in the three steps is wrapped in one "Auto Fit Failed."
        /// exception with the original as inner, and the DAL is destroyed on both success and
        /// failure.
        /// </summary>
        public void SetAutoFitArps(GeGroupOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PRIVARA.Constants.PhdSqlConnStrCl connSt = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(DalLabel, connSt);

            try
            {
                // The fill step already queries the database for defaults, so it needs the DAL
                // created above.
                FillAutoFitLists(option);
                setupCases(glbEditor.TempTableName);
                processAutoFit(CurrentUserClass.Instance.ScenarioId, glbEditor.TempTableName);
                
            }
            catch (Exception ex)
            {
                throw new Exception("Auto Fit Failed.", ex);
            }
            finally
            {
                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            }
        }

        public void processAutoFit(int scenarioId, string tName)
        {
            // Results are processed only when the engine reports success; a false return skips
            // ProcessResults.
            if (processEconomics(tName))
            {
                ProcessResults(scenarioId, tName);
                CleanUpEconomics();
            }
        }

        private bool processEconomics(string tName)
        {
            CaseEco ecoEngine = CaseEco.Instance;

            // A new name per run keeps the output tables of separate runs apart.
            createAutoFitTableName();

            // Passes the shared caseIdList and autoFitOptions, so both must be filled before this
            // call.
            return ecoEngine.AutofitMulti(caseIdList, autoFitOptions, autoFitTableName);
        }

        /// <summary>
        /// Calls glbEdit.ProcessAutoFitResult with the scenario, temp table name, schema-qualified
        /// output table and app id; the auto-fit, Dmin and years-past paths all share it. It opens
        /// and closes the connection itself and rethrows errors under a fixed message wrapping the
        /// original.
        /// </summary>
        private void ProcessResults(int scenarioId, string tName)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", scenarioId);
            ado.AddInputParameter<string>("geTableName", tName);
            ado.AddInputParameter<string>("autoFitTableName", "GlbEdit." + autoFitTableName);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);

            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.ProcessAutoFitResult";

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception dex)
            {
                throw new Exception("Unable to process the auto fit for the cases input.", dex);
            }
            finally
            {
                // Closes the connection, after success or failure, only if it is not already
                // closed.
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// Forecast counterpart of ProcessResults, used by the trim-before-EOP path; it also passes
        /// the user id and the projection qualifier id to glbEdit.ProcessForecastEditResult.
        /// </summary>
        private void ProcessForecastResults(string tName, string ecoTableName)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("@inScenId", CurrentUser.ScenarioId);
            ado.AddInputParameter<int>("@inUserId", CurrentUser.CurrentUserId);
            ado.AddInputParameter("@inAppId", TableIdCl.AppId);
            ado.AddInputParameter<string>("@geTableName", tName);
            ado.AddInputParameter("@forecastTableName", "GlbEdit." + ecoTableName);
            ado.AddInputParameter("@currentQualifierId", CurrentUserClass.Instance.ProjectionQualifierId);

            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.ProcessForecastEditResult";

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to process the forecast edits.", ex);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        private void CleanUpEconomics()
        {
        }

        /// <summary>
        /// Builds autoFitOptions for the auto-fit path. The flags come from the first row of
        /// ReadAutofitValues and are set once for all fields; the numbers for each field come from
        /// its step results, falling back on the defaults list.
        /// </summary>
        private void FillAutoFitLists(GeGroupOption option)
        {
            AutofitOptionsStruct struc;
            struc = new AutofitOptionsStruct();

            PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.Users.AutofitValuesStruc> teststruc = new AutofitValues().ReadAutofitValues();

            struc.allowIncline = teststruc[0].AllowIncliningForecast;
            // The stored value says whether to fit the most recent trend, so it is inverted: true
            // there gives fitAllData false.
            struc.fitAllData = !teststruc[0].DataToFitMostRecentTrend;
            struc.yrsPastEOP = teststruc[0].MaxYearsPastEop;
            struc.overlapHistory = teststruc[0].OverlapHistory;


            // load defaults for those values not entered by the user.
            geAutoFitDefaults.loadAutoFitDefaultsImport(ado);

            makeAutoFitLists();

            //use the default values if the user failed to enter the values.
            for (int i = 0; i < option.FieldList.Count; i++)
            {
                // Steps 0, 2, 4 and 6 hold product id, dMin, minBfact and maxBfact; the odd steps
                // are not read here. The product id is cast directly, so ItemValue must be a boxed
                // int.
                struc.corpProductId = (int)option.FieldList[i].GeActionSteps[0].StepResult.ItemValue;

                // Default indexes follow the row order of readAutoFitDefaults' first result set: 0
                // for dMin, 1 for minBfact, 2 for maxBfact. For example, a blank minimum b-factor
                // entry yields autoFitDefaultList[1].
                struc.dMin = readDoubleValue(option.FieldList[i].GeActionSteps[2].StepResult, 0);
                struc.minBfact = readDoubleValue(option.FieldList[i].GeActionSteps[4].StepResult, 1);
                struc.maxBfact = readDoubleValue(option.FieldList[i].GeActionSteps[6].StepResult, 2);

                // The flags on struc stay as set above; only the product id and the three numbers
                // change per field.
                autoFitOptions.Add(struc);
            }
        }

        /// <summary>
        /// Dmin entry with the same shape as SetAutoFitArps; only the dMin value is taken from each
        /// field, and the engine call is SetDMinMulti.
        /// </summary>
        public void SetDmin(GeGroupOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PRIVARA.Constants.PhdSqlConnStrCl connSt = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(DalLabel, connSt);

            try
            {
                FillDminLists(option);
                setupCases(glbEditor.TempTableName);
                processDmin(CurrentUserClass.Instance.ScenarioId, glbEditor.TempTableName);
            }
            catch (Exception ex)
            {
                throw new Exception("Auto Fit Failed.", ex);
            }
            finally
            {
                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            }
        }

        public void processDmin(int scenarioId, string tName)
        {
            CaseEco ecoEngine = CaseEco.Instance;

            createAutoFitTableName();

            if (ecoEngine.SetDMinMulti(caseIdList, autoFitOptions, autoFitTableName))
            {
                ProcessResults(scenarioId, tName);
            }
        }

        /// <summary>
        /// Unlike FillAutoFitLists, this takes the flags and years past EOP from the second result
        /// set of readAutoFitDefaults through the ref parameter, not from ReadAutofitValues; each
        /// field sets only product id and dMin.
        /// </summary>
        private void FillDminLists(GeGroupOption option)
        {
            double dblTemp;
            AutofitOptionsStruct struc;
            struc = new AutofitOptionsStruct();

            // load defaults for those values not entered by the user.
            geAutoFitDefaults.loadAutoFitDefaults(ado, ref struc);

            makeAutoFitLists();

            //use the default values if the user failed to enter the values.
            for (int i = 0; i < option.FieldList.Count; i++)
            {
                struc.corpProductId = (int)option.FieldList[i].GeActionSteps[0].StepResult.ItemValue;

                // Step 2 holds the user's Dmin text; an unparsable value takes default index 0.
                dblTemp = readDoubleValue(option.FieldList[i].GeActionSteps[2].StepResult, 0);

                struc.dMin = dblTemp;

                autoFitOptions.Add(struc);
            }
        }

        /// <summary>
        /// Trim-before-EOP entry; its results go through ProcessForecastResults instead of
        /// ProcessResults.
        /// </summary>
        public void trimBeforeEop(GeGroupOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PRIVARA.Constants.PhdSqlConnStrCl connSt = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(DalLabel, connSt);

            try
            {
                FillBeforeEopLists(option);
                setupCases(glbEditor.TempTableName);
                processTrimBefore(CurrentUserClass.Instance.ScenarioId, glbEditor.TempTableName);
            }
            catch (Exception ex)
            {
                throw new Exception("Setting trim before EOP failed.", ex);
            }
            finally
            {
                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            }
        }

        private void FillBeforeEopLists(GeGroupOption option)
        {
            // Rebuilt on each call from step 0 of every field; no other step is read.
            productsList = new List<int>();

            for (int i = 0; i < option.FieldList.Count; i++)
            {
                productsList.Add((int)option.FieldList[i].GeActionSteps[0].StepResult.ItemValue);
            }
        }

        public void processTrimBefore(int scenarioId, string tName)
        {
            CaseEco ecoEngine = CaseEco.Instance;

            // With no fields there is nothing to send, so this returns before creating a table
            // name or calling the engine.
            if (productsList.Count <= 0)
            {
                return;
            }

            createAutoFitTableName();

            // Only the first product id is passed, even when several fields were entered.
            if (ecoEngine.TruncateAtEOP(caseIdList, productsList[0], autoFitTableName))
            {
                ProcessForecastResults(tName, autoFitTableName);
            }
        }

        /// <summary>
        /// Years-past-EOP entry; it fills yearsPastList rather than autoFitOptions and calls
        /// SetYrsPastEOP.
        /// </summary>
        public void SetYearsPast(GeGroupOption option, GlobalEditors glbEditor, BackgroundWorker bg)
        {
            PRIVARA.Constants.PhdSqlConnStrCl connSt = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(DalLabel, connSt);

            try
            {
                FillYearsPastLists(option);
                setupCases(glbEditor.TempTableName);

                processYearsPast(CurrentUserClass.Instance.ScenarioId, glbEditor.TempTableName);
            }
            catch (Exception ex)
            {
                throw new Exception("Setting Years past EOP failed.", ex);
            }
            finally
            {
                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
                ado = null;
            }
        }

        private void FillYearsPastLists(GeGroupOption option)
        {
            int yearsPast;
            YrsPastEOPStruct struc;

            yearsPastList = new List<YrsPastEOPStruct>();

            //use the default value if the user failed to enter the values.
            for (int i = 0; i < option.FieldList.Count; i++)
            {
                struc = new YrsPastEOPStruct();

                struc.corpProductId = (int)option.FieldList[i].GeActionSteps[0].StepResult.ItemValue;

                // Step 2 is cast to string and parsed as an integer: "5" gives 5, while "5.5" or
                // an empty entry falls back on the database default, costing one query per such
                // field.
                if (!int.TryParse((string)option.FieldList[i].GeActionSteps[2].StepResult.ItemValue, out yearsPast))
                {
                    struc.yrsPastEOP = geAutoFitDefaults.loadYearsDefaults(ado);
                }
                else
                {
                    struc.yrsPastEOP = yearsPast;
                }

                yearsPastList.Add(struc);
            }

        }

        public void processYearsPast(int scenarioId, string tName)
        {
            CaseEco ecoEngine = CaseEco.Instance;

            createAutoFitTableName();

            if (ecoEngine.SetYrsPastEOP(caseIdList, yearsPastList, autoFitTableName))
            {
                ProcessResults(scenarioId, tName);
            }
        }

        /// <summary>
        /// Runs glbEdit.PrepAutoFit for the given temp table and user inside a transaction and
        /// collects the case ids it returns. caseIdList is reset before the call, so after a
        /// failure it holds only the ids read so far.
        /// </summary>
        private void setupCases(string tableName)
        {
            ado.clearParameters();
            ado.AddInputParameter("tName", tableName);
            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);

            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.PrepAutoFit";

            caseIdList = new List<int>();

            try
            {
                ado.openConnection();

                ado.BeginTransaction();

                ado.ExecuteReader();

                fillCaseList();
            }
            catch (Exception ex)
            {
                // Marks the transaction as failed before the finally block ends it; the rethrown
                // exception carries the formatted text of the original.
                ado.TransactionError = true;

                throw new Exception(ex.ExceptionInfo(true));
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
        /// Reads the first column of every row as an int, then closes the reader.
        /// </summary>
        private void fillCaseList()
        {
            while (ado.Read())
            {
                caseIdList.Add(ado.GetInt32(0));
            }

            ado.CloseReader();
        }

        /// <summary>
        /// Parses the step's text as a double in the current culture and returns
        /// autoFitDefaultList[ndx] when that fails, including for null. The defaults must already
        /// be loaded with at least ndx + 1 rows.
        /// </summary>
        private double readDoubleValue(GeStepItem item, int ndx)
        {
            double dblTemp;

            if (!double.TryParse((string)item.ItemValue, out dblTemp))
            {
                dblTemp = geAutoFitDefaults.autoFitDefaultList[ndx];
            }

            return dblTemp;

        }

        private void createAutoFitTableName()
        {
            Guid tempGuid = Guid.NewGuid();
            // Removing the dashes leaves 32 hex digits after the autoFitTable prefix, so each call
            // yields a new name.
            autoFitTableName = "autoFitTable" + tempGuid.ToString().Replace("-", "");
        }

        private void makeAutoFitLists()
        {
            autoFitOptions = new List<AutofitOptionsStruct>();
        }

    }

    /// <summary>
    /// Static defaults shared by all geAutoFit instances; each loader overwrites
    /// autoFitDefaultList.
    /// </summary>
    public static class geAutoFitDefaults
    {
        /// <summary>
        /// Numeric defaults in the row order returned by glbEdit.readAutoFitDefaults; unparsable
        /// rows are stored as 0.0 so later rows keep their index.
        /// </summary>
        public static List<double> autoFitDefaultList;

        /// <summary>
        /// Reads both result sets: the numeric defaults into autoFitDefaultList, and the flags plus
        /// years past EOP into the caller's struc.
        /// </summary>
        public static void loadAutoFitDefaults(IPhdAdo ado, ref AutofitOptionsStruct struc)
        {
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.readAutoFitDefaults";

            try
            {
                ado.openConnection();

                autoFitDefaultList = new List<double>();

                ado.ExecuteReader();
                double dblTemp;
                while (ado.Read())
                {
                    if (double.TryParse(ado.GetString(0).Trim(), out dblTemp))
                    {
                        autoFitDefaultList.Add(dblTemp);
                    }
                    else
                    {
                        autoFitDefaultList.Add(0.0);
                    }
                }

                if (ado.NextResultSet())
                {
                    //all fields are mandatory so we don't need to verify that any of them have data
                    while (ado.Read())
                    {
                        struc.fitAllData = ado.GetBoolean(0);
                        struc.overlapHistory = ado.GetBoolean(1);
                        struc.allowIncline = ado.GetBoolean(2);
                        struc.yrsPastEOP = ado.GetInt32(3);
                    }
                }
            }
            catch (Exception ex)
            {
                ado.TransactionError = true;

                throw new Exception(ex.ExceptionInfo(true));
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
        /// Reads the same first result set as loadAutoFitDefaults but leaves the flags to the
        /// caller, which in FillAutoFitLists reads them from ReadAutofitValues.
        /// </summary>
        public static void loadAutoFitDefaultsImport(IPhdAdo ado)
        {
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.readAutoFitDefaults";

            try
            {
                ado.openConnection();

                autoFitDefaultList = new List<double>();

                ado.ExecuteReader();
                double dblTemp;
                while (ado.Read())
                {
                    if (double.TryParse(ado.GetString(0).Trim(), out dblTemp))
                    {
                        autoFitDefaultList.Add(dblTemp);
                    }
                    else
                    {
                        autoFitDefaultList.Add(0.0);
                    }
                }

            }
            catch (Exception ex)
            {
                ado.TransactionError = true;

                throw new Exception(ex.ExceptionInfo(true));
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
        /// Reads the stored years-past-EOP default from one OptionSteps row; it returns 0 when no
        /// row comes back or the text is not an integer.
        /// </summary>
        public static int loadYearsDefaults(IPhdAdo ado)
        {
            int yrsPastEOP = 0;
            
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = 
                @"select os.FillFunction
          from GlbEdit.OptionSteps os
          where os.OptionFieldsId = 144 and
                os.Sequence = 3
          order by os.Sequence; ";

            try
            {
                ado.openConnection();

                autoFitDefaultList = new List<double>();

                ado.ExecuteReader();
                if (ado.Read())
                {
                    if (!int.TryParse(ado.GetString(0).Trim(), out yrsPastEOP))
                    {
                        yrsPastEOP = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                ado.TransactionError = true;

                throw new Exception(ex.ExceptionInfo(true));
            }
            finally
            {
                ado.EndTransaction();

                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }

            return yrsPastEOP;
        }

        public static List<int> products = null;

        /// <summary>
        /// Builds the product list once on the first call and returns the same list afterwards.
        /// </summary>
        public static List<int> loadDefaultProducts(IPhdAdo ado)
        {
            if (products == null)
            {
                products = new List<int> { 1, 2, 3 };
            }

            return products;
        }

        /// <summary>
        /// Returns -ln(1 - dm/100): dm = 10 gives -ln(0.9) ≈ 0.1054, dm = 0 gives 0, and dm = 100
        /// gives positive infinity.
        /// </summary>
        public static double CalcDmin(double dm)
        {
            return -Math.Log((100 - dm) / 100);
        }

    }
}
