/*
 * Copies phase configurations, the products attached to them and each product's formula from a
 * source database into a target database, through two IPhdAdo connections and SQL text in which
 * source tables are reached through the sSourceServerDBName prefix. Rows are matched across the
 * two databases by label: a phase configuration by Model.PhaseConfiguration.Label, and a product
 * by Corp.Product.Label, which turns a source CorpProductId into the target's CorpProductId. A
 * copy that clashes with a same-labelled target row is inserted under a label computed by
 * AddDigitatEndofLabelNew. New target IDs are taken from Get_MaxIDfromTable before inserting, so
 * source-to-target ID pairs can be recorded in PhdMerge temp tables and int arrays that later
 * steps read and then drop, which makes the steps depend on call order. Failures are rethrown
 * wrapped in an Exception naming the step, and Instance builds the generic table merger for the
 * same table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PHD.EcoEngine;

// Handles merging of PHD data between different data sources.
namespace PRIVARA.Merge
{
   /// <summary>
   /// Holds no fields of its own. Each step is a static method that works only through the IPhdAdo
   /// connections, DataTables, arrays and CaseEco instances it is given or reaches through
   /// CaseEco.Instance, plus the PhdMerge temp tables in the target database that carry results
   /// from one step to the next.
   /// </summary>
   public static class MergeModelPhaseConfigurationCls
    {



        #region for merging ModelPhaseConfiguration Table

        /// <summary>
        /// Hands the whole table merge to the stored procedure
        /// PhdMerge.Corp_UpsertModelPhaseConfiguration, passing the source database name as the
        /// srcDB parameter. It returns the count that ExecuteNonQuery reports on the given
        /// connection.
        /// </summary>
        public static int Add_ModelPhaseConfiguration(string sSrcDB, IPhdAdo phdAdo)
        {
            
            int iResult = 0;
            try
            {
                // The adapter's parameter collection is reused across commands, so it is cleared
                // first; otherwise parameters left by an earlier command on the same IPhdAdo would
                // be sent to this procedure as well.
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("srcDB", sSrcDB);
                phdAdo.CmdText = "PhdMerge.Corp_UpsertModelPhaseConfiguration";
                phdAdo.CmdType = CommandType.StoredProcedure;
                iResult = phdAdo.ExecuteNonQuery();
                return iResult;
            }
            catch (Exception ex)
            {
                // The caught exception becomes the InnerException, so the database error text is
                // kept beneath the step message that callers see.
                throw new Exception("Error in SP PhdMerge.Copr_UpsertModelPhaseConfiguration in Add_ModelPhaseConfiguration.", ex);
            }
        }

        // different Major / Minor ID
        public static int Add_ModelPhaseConfiguration_WithDiffVals
        (string sSourceServerDBName, IPhdAdo objPhdAdoSource, IPhdAdo phdAdoTarget)
        {
            DataTable dtModelPhaseConfiguration = new DataTable();
            string sSqlCmd = "";

            try
            {
                // Sets up the ID-pair temp table in the target before the source is queried. It
                // receives the table name, the table it mirrors, and the ID and flag column names
                // used for source and target IDs.
                MergeCorporateDataCls.Create_Drop_TempTableNew
                    (phdAdoTarget, "TempMergeCorp_ModelPhaseConfigforDiffVals", "Model.PhaseConfiguration", "ModelPhaseConfigurationId", "ModelPhaseConfigIdSrc", "ModelPhaseConfigIdTrg", "IsNewlyAdded");

                sSqlCmd = "";
                DataTable dtTableData = new DataTable();
                // Selects source rows whose Label also exists in the target but with a different
                // MajorPhaseId or MinorPhaseId. For example, source 'Oil' with Major 1 and Minor 2
                // against target 'Oil' with Major 1 and Minor 3 is returned, while identical pairs
                // or labels found on one side only are not. sSourceServerDBName is glued directly
                // before "Model.", so it must end with a separator, for example "SrcDb." giving
                // SrcDb.Model.PhaseConfiguration; an empty prefix names the connection's own
                // table.
                sSqlCmd = "SELECT SRC.ModelPhaseConfigurationId, " +
                            "SRC.Label, " +
                            "SRC.MajorPhaseId, " +
                            "SRC.MinorPhaseId, " +
                            "SRC.IsDefault, " +
                            "SRC.DoNotDelete, " +
                            "SRC.PhaseAttribute " +
                            "FROM " + sSourceServerDBName + "Model.PhaseConfiguration SRC " +
                            "INNER JOIN Model.PhaseConfiguration TRG " +
                            "ON SRC.Label = TRG.Label " +
                            "AND (SRC.MajorPhaseId <> TRG.MajorPhaseId OR SRC.MinorPhaseId <> TRG.MinorPhaseId)";

                // The query runs on the source connection. The TRG table has no prefix, so it
                // resolves in the database that connection opens, while SRC is reached through
                // sSourceServerDBName. The join therefore expects the source connection's own
                // database to be the target one.
                dtTableData= objPhdAdoSource.LoadDataTable(sSqlCmd, "Model.PhaseConfiguration");
                // When no label clashes, nothing is dropped or inserted, and the target is left as
                // the temp-table setup above made it.
                if (dtTableData.Rows.Count > 0)
                {
                    // Dropping the prepared table here lets
                    // Add_ModelPhaseConfig_DiffMajorMinorPhaseId create it again on its first row,
                    // with its own three columns ModelPhaseConfigIdSrc, ModelPhaseConfigIdTrg and
                    // IsNewModelPhaseConfigAdded.
                    MergeCorporateDataCls.DropTempTable(phdAdoTarget, "PhdMerge.TempMergeCorp_ModelPhaseConfigforDiffVals");
                    Add_ModelPhaseConfig_DiffMajorMinorPhaseId(dtTableData, phdAdoTarget);
                }
                // Returns 0 whether or not rows were copied; failures surface only as the wrapped
                // exception below.
                return 0;

            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_ModelPhaseConfiguration_WithDiffVals() in MergeModelPhaseConfiguration().", ex);
            }

        }
        /// <summary>
        /// Inserts each clashing source row into the target as a new phase configuration, then
        /// records its source ID and the target ID assumed for it in
        /// PhdMerge.TempMergeCorp_ModelPhaseConfigforDiffVals. Fields are read by position, so the
        /// table must have the column order of the query in
        /// Add_ModelPhaseConfiguration_WithDiffVals: ID, Label, MajorPhaseId, MinorPhaseId,
        /// IsDefault, DoNotDelete, PhaseAttribute. An empty table inserts nothing; the method
        /// returns 1 either way.
        /// </summary>
        public static int Add_ModelPhaseConfig_DiffMajorMinorPhaseId(DataTable dtModelPhaseConfiguration,
             IPhdAdo phdAdoTarget)
        {
            try
            {
                int iMajorPhaseId, iMinorPhaseId, iIsDefault, iDoNotDelete, iPhaseAttribute, iModelPhaseConfigIDSRC;
                // The ID recorded for the first inserted row is whatever Get_MaxIDfromTable
                // returns, and the loop adds one per row. If it returns 40, three rows are
                // recorded as 40, 41 and 42. The insert itself leaves ModelPhaseConfigurationId to
                // the database, so the pairs are right only when the database hands out that same
                // run of IDs.
                int iModelPhaseConfigIDTRG = MergeCorporateDataCls.Get_MaxIDfromTable("ModelPhaseConfigurationId", "Model.PhaseConfiguration", phdAdoTarget);

                string sModelPhaseConfigLbl;
                string sModified_ModelPhaseConfigLbl;
                string sIsDefault;
                string sDoNotDelete;
                string sSqlCmd;


                // dtModelPhaseConfiguration contains the Model.PhaseConfiguration.Label values found in both databases
                // whose MajorPhaseId or MinorPhaseId differ.
                foreach (DataRow dr in dtModelPhaseConfiguration.Rows)
                {
                    // dr[0] is the source ModelPhaseConfigurationId. Going through ToString turns
                    // a DBNull into an empty string, on which Convert.ToInt32 throws
                    // FormatException and the whole batch stops.
                    iModelPhaseConfigIDSRC = Convert.ToInt32(dr[0].ToString());
                    sModelPhaseConfigLbl = (dr[1]).ToString();
                    sModified_ModelPhaseConfigLbl = "";
                    // The copy is inserted under the label AddDigitatEndofLabelNew computes
                    // against the target's Label column, not under the label the join matched on.
                    // This keeps it apart from the existing target row that has different phase
                    // IDs.
                    sModified_ModelPhaseConfigLbl = MergeCorporateDataCls.AddDigitatEndofLabelNew
                                                                          (phdAdoTarget, sModelPhaseConfigLbl, "Model.PhaseConfiguration", "Label", "Label");

                    iMajorPhaseId = Convert.ToInt32(dr[2].ToString());
                    iMinorPhaseId = Convert.ToInt32(dr[3].ToString());
                    sIsDefault = (dr[4]).ToString();
                    // A bit column's ToString gives "True" or "False", and the lower-case test
                    // turns it into 0 or 1. Any other text, including the empty string from a
                    // DBNull, ends up as 1.
                    if (sIsDefault.ToLower() == "false")
                    {
                        sIsDefault = "0";
                    }
                    else
                    {
                        sIsDefault = "1";
                    }
                    iIsDefault = Convert.ToInt32(sIsDefault);


                    sDoNotDelete = (dr[5]).ToString();
                    // Same mapping as IsDefault: only a value reading "false" in any case becomes
                    // 0, and everything else becomes 1.
                    if (sDoNotDelete.ToLower() == "false")
                    {
                        sDoNotDelete = "0";
                    }
                    else
                    {
                        sDoNotDelete = "1";
                    }
                    iDoNotDelete = Convert.ToInt32(sDoNotDelete);



                    // Converted straight from the object, with no null handling; a DBNull
                    // PhaseAttribute makes Convert.ToInt32 throw InvalidCastException.
                    iPhaseAttribute = Convert.ToInt32(dr[6]);


                    sSqlCmd = "";
                    // Only the label is free text, so only it goes through EscapeSqlLiteral; the
                    // other values are formatted from ints. DoNotDelete and PhaseAttribute are
                    // written as quoted strings and left to SQL Server to convert to the column
                    // types.
                    sSqlCmd = "Insert into Model.PhaseConfiguration(Label,MajorPhaseId,MinorPhaseId,IsDefault,DonotDelete,PhaseAttribute) " +
                        "Values('" + EscapeSqlLiteral(sModified_ModelPhaseConfigLbl) + "', " + iMajorPhaseId.ToString() + ", " + iMinorPhaseId.ToString() + ", " + iIsDefault.ToString() + ", '" + iDoNotDelete.ToString()  +  "','" + iPhaseAttribute.ToString() + "')";
                    phdAdoTarget.ExecuteNonQuery(sSqlCmd);


                    // Checked on every row; the first row usually finds the table gone after the
                    // drop in Add_ModelPhaseConfiguration_WithDiffVals and creates it, and later
                    // rows skip the CREATE. The IF OBJECT_ID guard inside the statement also
                    // covers a table created in between.
                    sSqlCmd = "SELECT count(*) as IsExists " +
                              "FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCorp_ModelPhaseConfigforDiffVals')";
                    if (phdAdoTarget.ExecuterScalar<Int32>(sSqlCmd, CommandType.Text) == 0)
                    {
                        sSqlCmd = "IF OBJECT_ID(N'PhdMerge.TempMergeCorp_ModelPhaseConfigforDiffVals', N'U') IS NULL " +
                                    "CREATE TABLE PhdMerge.TempMergeCorp_ModelPhaseConfigforDiffVals" +
                                    "(ModelPhaseConfigIdSrc [int], ModelPhaseConfigIdTrg [int], IsNewModelPhaseConfigAdded[int])";
                        phdAdoTarget.ExecuteNonQuery(sSqlCmd);
                    }


                    // Stores the pair, for example source 7 with target 40, with
                    // IsNewModelPhaseConfigAdded set to 1.
                    // Get_ModelPhaseConfigSRCID_FromTempMergeCorp_ModelPhaseConfigforDiffVals
                    // later reads the source column of this table.
                    sSqlCmd = "Insert into PhdMerge.TempMergeCorp_ModelPhaseConfigforDiffVals" +
                        "(ModelPhaseConfigIdSrc,ModelPhaseConfigIdTrg, IsNewModelPhaseConfigAdded)" +
                        " Values(" + iModelPhaseConfigIDSRC.ToString() + "," + iModelPhaseConfigIDTRG.ToString() + ", 1)";
                    phdAdoTarget.ExecuteNonQuery(sSqlCmd);

                    // Advances only after the pair is written, so each row's recorded target ID is
                    // one higher than the previous row's.
                    iModelPhaseConfigIDTRG = iModelPhaseConfigIDTRG + 1;
                }

                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_ModelPhaseConfig_DiffMajorMinorPhaseId().", ex);
            }
        }


        #endregion for merging ModelPhaseConfiguration Table





        #region for merging ModelPhaseConfigProducts Table

        // ---------------------------------------------------------------------------------
        /// <summary>
        /// In Case ModelPhaseConfig have been renamed, 
        ///     If Model.PhaseConfigProducts not in the Target query not run.
        ///     Else (Model.PhaseConfigProducts exist in the target database), Model. PhaseConfigProducts must be reviewed.
        ///     Most likely there will be a new entry for the new Model. PhaseConfigProducts
        /// </summary>
        public static void AddRemaining_ModelPhaseConfigProducts
            (PhdSqlConnStrCl objPhdSqlConnStrSource, string sSourceServerDBName, string sScenarioIDSRC,
            List<int> iLstPhasConfigIDSRC, CaseEco instCaseEcoSRC,
            IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
        {
            string sPhsConfigIdSRC;
            string sSqlCmd = "";
            string sPhsProdCorpProdLblSRC;

            try
            {
                // Holds the result of ComparePhaseConfig_ForMissingPhaseConfigProducts; its 2x2
                // starting value is replaced by the returned array before it is read.
                string[,] s2DArrPhsConfigProdIDsLabelsSRC = new string[2, 2];

                // Takes the first item of the comma-separated scenario list: "12,15" gives "12",
                // and a string with no comma is kept whole.
                string sCaseId = sScenarioIDSRC.Split(',')[0];

                sSqlCmd = "SELECT CorpProductId, Label FROM " + sSourceServerDBName + "Corp.Product";
                DataTable dtCorpProductSRC = new DataTable();
                dtCorpProductSRC = phdAdoSource.LoadDataTable(sSqlCmd, "Corp.Product");

                DataTable dtCorpProductTRG = new DataTable();
                sSqlCmd = "SELECT CorpProductId, Label FROM Corp.Product";
                dtCorpProductTRG = phdAdoTarget.LoadDataTable(sSqlCmd, "Corp.Product");
                bool bModelPhaseConfigIDExists = false;
                bool bModelPhaseConfigAdded = false;



                // Source configurations ordered by ID; this table drives the main loop, and its
                // column 0 (ID) and column 1 (Label) are read by row index.
                DataTable dtMdlPhsConfigSRC = new DataTable();
                sSqlCmd = "Select ModelPhaseConfigurationId,Label from " + sSourceServerDBName + "Model.PhaseConfiguration Order By ModelPhaseConfigurationId;";
                dtMdlPhsConfigSRC = phdAdoSource.LoadDataTable(sSqlCmd, "Model.PhaseConfiguration");

                // Target configurations, used only to turn a source label into the ID of the
                // same-labelled target configuration.
                DataTable dtMdlPhsConfigTRG = new DataTable();
                sSqlCmd = "Select ModelPhaseConfigurationId,Label from  Model.PhaseConfiguration Order By ModelPhaseConfigurationId;";
                dtMdlPhsConfigTRG = phdAdoTarget.LoadDataTable(sSqlCmd, "Model.PhaseConfiguration");



                DataTable dtMdlPhsConfigProducts = new DataTable();
                sSqlCmd = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis from " + sSourceServerDBName + "Model.PhaseConfigProducts Order By ModelPhaseConfigProductsId;";
                dtMdlPhsConfigProducts = phdAdoSource.LoadDataTable(sSqlCmd, "Model.PhaseConfigProducts");

                // Only the target product IDs are fetched. Their row count sets the size of the
                // ID-pair arrays that
                // Add_PhaseConfig_PhaseConfigProducts_ForRenamedProd_WthDiffVals allocates.
                sSqlCmd = "Select ModelPhaseConfigProductsId from Model.PhaseConfigProducts";
                DataTable dtMdlPhsConfigProductsTRG = new DataTable();
                dtMdlPhsConfigProductsTRG = phdAdoTarget.LoadDataTable(sSqlCmd, "Model.PhaseConfigProducts");


                // iCounter follows the foreach position and is used to index Rows directly; it
                // must be increased once per pass, at the end of the loop body.
                int iCounter = 0;
                foreach (DataRow dr in dtMdlPhsConfigSRC.Rows)
                {
                    // Both flags are reset for every configuration so an earlier configuration's
                    // outcome cannot steer this one.
                    bModelPhaseConfigIDExists = false;
                    bModelPhaseConfigAdded = false;
                    sPhsConfigIdSRC = dtMdlPhsConfigSRC.Rows[iCounter][0].ToString();
                    sPhsProdCorpProdLblSRC = dtMdlPhsConfigSRC.Rows[iCounter][1].ToString();
                    // Looks up the target configuration whose Label (column 1) equals the
                    // trailing-trimmed source label and returns its ID (column 0). For a label the
                    // target lacks, the result is whatever Get_FilteredColVal returns for no
                    // match.
                    string sModelPhaseConfigProdTrgID = MergeCorporateDataCls.Get_FilteredColVal(dtMdlPhsConfigTRG, sPhsProdCorpProdLblSRC.TrimEnd(), 1, 0);


                    // This temp table is optional; it is read only if it exists in the target, and
                    // it is dropped after the loop ends.
                    sSqlCmd = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCorp_CorpProd_WthDiffTypeOff')";

                    if (phdAdoTarget.ExecuterScalar<Int32>(sSqlCmd, CommandType.Text) > 0)
                    {
                        DataTable dt_TempMergeCorp_CorpProd_WthDiffTypeOff = new DataTable();
                        sSqlCmd = "SELECT CorpProductIdSrc, CorpProductLabelSrc , CorpProductIdTarg, CorpProductLabelTarg FROM PhdMerge.TempMergeCorp_CorpProd_WthDiffTypeOff";

                        dt_TempMergeCorp_CorpProd_WthDiffTypeOff = phdAdoTarget.LoadDataTable(sSqlCmd, "PhdMerge.TempMergeCorp_CorpProd_WthDiffTypeOff");

                        // With rows present, a configuration that uses any source product listed
                        // in the table is copied whole, with its products mapped through the
                        // table's target IDs instead of by label.
                        if (dt_TempMergeCorp_CorpProd_WthDiffTypeOff.Rows.Count > 0)
                        {
                            // True as soon as one product of this configuration has a
                            // CorpProductId equal to the table's CorpProductIdSrc column.
                            bModelPhaseConfigIDExists = ComparePhaseConfigProducts_WthDiffTypeOff
                                                        (sPhsConfigIdSRC, dt_TempMergeCorp_CorpProd_WthDiffTypeOff,
                                                        phdAdoSource, phdAdoTarget, sSourceServerDBName);
                            if (bModelPhaseConfigIDExists)
                            {
                                // The temp table is passed so that products it lists take their
                                // CorpProductIdTarg directly, while other products fall back to
                                // label matching. The target product rows are passed only to size
                                // the ID arrays.
                                Add_PhaseConfig_PhaseConfigProducts_ForRenamedProd_WthDiffVals
                                (sPhsConfigIdSRC, dt_TempMergeCorp_CorpProd_WthDiffTypeOff,
                                phdAdoSource, phdAdoTarget, instCaseEcoSRC, sSourceServerDBName, dtMdlPhsConfigProductsTRG);
                                bModelPhaseConfigIDExists = true;
                            }
                        }
                    }

                    // Configurations not already copied through the temp table are handled here,
                    // unless their source ID appears in iLstPhasConfigIDSRC.
                    if (!bModelPhaseConfigIDExists)
                    {
                        int iPhsConfigIdSRC = 0;
                        bool bMustCompare = true;
                        iPhsConfigIdSRC = Convert.ToInt32(sPhsConfigIdSRC);

                        // A linear scan: a source ID found in iLstPhasConfigIDSRC skips the
                        // comparison and leaves bModelPhaseConfigAdded false, so the
                        // missing-products check below still runs for it.
                        for (int i = 0; i < iLstPhasConfigIDSRC.Count; i++)
                        {
                            if (iPhsConfigIdSRC == iLstPhasConfigIDSRC[i])
                            {
                                bModelPhaseConfigAdded = false;
                                bMustCompare = false;
                                break;
                            }
                        }

                        if (bMustCompare)
                        {
                            // returns TRUE when the phase config products differ
                            bModelPhaseConfigAdded = ComparePhaseConfigProducts_ForMismatchedVals
                                                     (sPhsConfigIdSRC, sModelPhaseConfigProdTrgID, phdAdoSource, phdAdoTarget, sSourceServerDBName, instCaseEcoSRC);

                            if (bModelPhaseConfigAdded)
                            {
                                // Passing null means no temp-table mapping, so every product of
                                // the copied configuration is matched to a target product by
                                // Corp.Product label only.
                                Add_PhaseConfig_PhaseConfigProducts_ForRenamedProd_WthDiffVals
                                (sPhsConfigIdSRC, null,
                                phdAdoSource, phdAdoTarget, instCaseEcoSRC, sSourceServerDBName, dtMdlPhsConfigProductsTRG);

                                bModelPhaseConfigAdded = true;
                            }
                            else
                            {
                                bModelPhaseConfigAdded = false;
                            }
                        }
                    }
                    else
                    {
                        // A configuration already copied through the temp table is marked as
                        // added, so the missing-products step below is skipped for it.
                        bModelPhaseConfigAdded = true;
                    }



                    // Reached when nothing was copied for this configuration: either the
                    // comparison found no differing product, or the ID was in iLstPhasConfigIDSRC.
                    if (!bModelPhaseConfigAdded)
                    {
                        // Returns the source product rows of this configuration whose Corp.Product
                        // label has no match among the products of the target configuration, with
                        // the count as text in element [0, 2].
                        s2DArrPhsConfigProdIDsLabelsSRC = ComparePhaseConfig_ForMissingPhaseConfigProducts
                                                         (sPhsConfigIdSRC, sModelPhaseConfigProdTrgID, phdAdoSource, phdAdoTarget, sSourceServerDBName);

                        // The count is stored as a string, so "0" skips the step. A count above
                        // zero hands the whole array to Add_Missing_PhaseConfigProductsOnly, which
                        // reads exactly that many rows.
                        if (Convert.ToInt32(s2DArrPhsConfigProdIDsLabelsSRC[0, 2]) > 0)
                        {
                            // add the missing Model phase config products
                            Add_Missing_PhaseConfigProductsOnly
                            (sPhsConfigIdSRC, sModelPhaseConfigProdTrgID, phdAdoSource, phdAdoTarget, s2DArrPhsConfigProdIDsLabelsSRC, instCaseEcoSRC, sSourceServerDBName);
                            bModelPhaseConfigIDExists = true;
                        }
                    }


                    iCounter = iCounter + 1;

                }

                // These temp tables are dropped once every configuration is processed.
                // TempMergeCorp_ModelPhaseConfig is also read by Add_ModelProductFormula, so that
                // method must run before this one.
                MergeCorporateDataCls.DropTempTable(phdAdoTarget, "PhdMerge.TempMergeCorp_CorpProd_WthDiffTypeOff");
                MergeCorporateDataCls.DropTempTable(phdAdoTarget, "PhdMerge.TempMergeCorp_CorpProdNewLabels");

                MergeCorporateDataCls.DropTempTable(phdAdoTarget, "PhdMerge.TempMergeCorp_ModelPhaseConfig");
            }
            catch (Exception ex)
            {
                throw new Exception("Error in AddRemaining_ModelPhaseConfigProducts().", ex);
            }
        }

        /// <summary>
        /// For each listed source product row that belongs to sPhsConfigIdSRC, inserts a matching
        /// row into the target configuration sPhsConfigIdTRG, using the target CorpProductId with
        /// the same label, and then copies its formula. The array has the layout from
        /// ComparePhaseConfig_ForMissingPhaseConfigProducts: column 0 is the source
        /// ModelPhaseConfigProductsId, column 1 the product label, and [0, 2] the count. Returns 1.
        /// </summary>
        public static int Add_Missing_PhaseConfigProductsOnly(
            string sPhsConfigIdSRC, string sPhsConfigIdTRG,
            IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
            string[,] s2DArrPhsConfigProdIDsLabelsSRC, CaseEco instCaseEcoSRC, string sSourceServerDBName)
        {

            // This is the situation where 
            // 1. Model.PhaseConfiguration.Label the same in Source and Target databases.
            // 2. Model.PhaseConfigProducts in Source has not been found in the Target database
            //    when comparing by CorpProduct.Label.

            string sModelPhaseConfigProdsLblSRC;
            string sCorpProdIDSRC;
            string sCorpProdLblsSRC, sCorpProdIDTRGFrmLblSRC;
            string sSql = "";
            string sProjectionBasis;
            string sHistoryBasis;

            int iRowCounter;
            int iProdCount;

            int iPhsConfigIdSRC;
            int iModelPhaseConfigProdMaxID;
            try
            {
                
                // iRowCounter is set but never read in the loop.
                iRowCounter = 0;
                // The loop covers exactly the count stored in [0, 2]. Entries past it are never
                // read, even though the array may have more rows.
                iProdCount = Convert.ToInt32(s2DArrPhsConfigProdIDsLabelsSRC[0, 2]);
                for (int i = 0; i < iProdCount; i++)
                {
                    // Despite its name, this variable receives column 0 of the array, the source
                    // ModelPhaseConfigProductsId, and the query below uses it as such.
                    iPhsConfigIdSRC = Convert.ToInt32(s2DArrPhsConfigProdIDsLabelsSRC[i, 0].ToString());
                    sModelPhaseConfigProdsLblSRC = s2DArrPhsConfigProdIDsLabelsSRC[i, 1];
                    // We know it is missing because we know it exists in the SRC Database. It
                    // is just not found in the Target Database.

                    DataTable dtMdlPhsConfigProducts = new DataTable();
                    // The table has no sSourceServerDBName prefix and the query runs on the source
                    // connection, so it resolves in that connection's own database. Filtering on
                    // both the configuration and the product-row ID narrows the result to the
                    // listed row, and only Rows[0] is used.
                    sSql = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis from " +
                        " Model.PhaseConfigProducts where " + " ModelPhaseConfigurationId = '" + sPhsConfigIdSRC + "'" +
                        " AND ModelPhaseConfigProductsId = " + iPhsConfigIdSRC.ToString() + ";";
                    dtMdlPhsConfigProducts = phdAdoSource.LoadDataTable(sSql, "Model.PhaseConfigProducts");

                    // New arrays are made for every listed product. Column 0 holds the source
                    // product-row ID, column 1 the target ID it is assumed to get, and [0, 2] the
                    // count that Add_ModelProductFormula_ForRenamedProd_WthDiffVals loops up to;
                    // the second array holds source and target CorpProductIds the same way.
                    int[,] iArrTempMdlPhsConfigProdIDsSRCTRG = new int[iProdCount, 3];
                    int[,] iArrTempCorpProdIDsSRCTRG = new int[iProdCount, 3];

                    // A listed ID that no longer returns a row is skipped without an error.
                    if (dtMdlPhsConfigProducts.Rows.Count > 0)
                    {
                        DataTable dtCorpProduct = new DataTable();
                        sSql = "SELECT CorpProductId, Label FROM Corp.Product";
                        // Both product lists are reloaded for every listed row. Column 0 is
                        // CorpProductId and column 1 is Label, which is the column order the
                        // Get_FilteredColVal lookups below rely on.
                        dtCorpProduct = phdAdoSource.LoadDataTable(sSql, "Corp.Product");

                        DataTable dtCorpProductTRG = new DataTable();
                        sSql = "SELECT CorpProductId, Label FROM Corp.Product";
                        dtCorpProductTRG = phdAdoTarget.LoadDataTable(sSql, "Corp.Product");

                        // Fetched again for each row, because the previous pass inserted a row.
                        // The insert below does not set ModelPhaseConfigProductsId, so the formula
                        // is linked to the right row only if the database gives the new row this
                        // value.
                        iModelPhaseConfigProdMaxID = MergeCorporateDataCls.Get_MaxIDfromTable("ModelPhaseConfigProductsId",
                            "Model.PhaseConfigProducts", phdAdoTarget);

                        sHistoryBasis = sProjectionBasis = sCorpProdIDTRGFrmLblSRC = "";
                        int iModelPhaseConfigProdsIDSRC = Convert.ToInt32(dtMdlPhsConfigProducts.Rows[0][0].ToString());
                        sCorpProdIDSRC = dtMdlPhsConfigProducts.Rows[0][2].ToString();
                        // Maps the product by label: source CorpProductId 7 gives its source
                        // label, and that label gives the target CorpProductId, for example 12,
                        // with trailing spaces trimmed before each lookup.
                        sCorpProdLblsSRC = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProduct, sCorpProdIDSRC.TrimEnd(), 0, 1);
                        sCorpProdIDTRGFrmLblSRC = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProductTRG, sCorpProdLblsSRC.TrimEnd(), 1, 0);
                        sProjectionBasis = dtMdlPhsConfigProducts.Rows[0][3].ToString();
                        sHistoryBasis = dtMdlPhsConfigProducts.Rows[0][4].ToString();

                        // A product whose label the target Corp.Product lacks is skipped, and no
                        // product row or formula is written for it.
                        if (!string.IsNullOrEmpty(sCorpProdIDTRGFrmLblSRC))
                        {
                            // Entries are stored at index i. [0, 2] is set to i + 1 so the formula
                            // step's loop reaches this entry.
                            iArrTempMdlPhsConfigProdIDsSRCTRG[i, 0] = iModelPhaseConfigProdsIDSRC;
                            iArrTempMdlPhsConfigProdIDsSRCTRG[i, 1] = iModelPhaseConfigProdMaxID;
                            iArrTempMdlPhsConfigProdIDsSRCTRG[0, 2] = i + 1;

                            iArrTempCorpProdIDsSRCTRG[i, 0] = Convert.ToInt32(sCorpProdIDSRC);
                            iArrTempCorpProdIDsSRCTRG[i, 1] = Convert.ToInt32(sCorpProdIDTRGFrmLblSRC);
                            iRowCounter = i + 1;

                            iArrTempCorpProdIDsSRCTRG[0, 2] = iRowCounter;


                            // The new row belongs to the target configuration, uses the mapped
                            // CorpProductId, and is written with IsPublished and IsRequired set to
                            // 0. The bases are copied as text from the source row.
                            sSql = "Insert into Model.PhaseConfigProducts" +
                                  "(ModelPhaseConfigurationId, CorpProductId, IsPublished, IsRequired, ProjectionBasis, HistoryBasis) " +
                                  "Values" +
                                  "('" + sPhsConfigIdTRG + "','" + sCorpProdIDTRGFrmLblSRC + "', " +
                                  0.ToString() + ", " +
                                  0.ToString() + ",'" +
                                  sProjectionBasis + "','" +
                                  sHistoryBasis + "')";
                            phdAdoTarget.ExecuteNonQuery(sSql);

                            // The formula is copied right after its product row is inserted, using
                            // the source and target product-row IDs and the CorpProductId pair
                            // stored above.
                            Add_ModelProductFormula_ForRenamedProd_WthDiffVals(phdAdoSource, phdAdoTarget,
                                 iArrTempMdlPhsConfigProdIDsSRCTRG, iArrTempCorpProdIDsSRCTRG, sSourceServerDBName);

                            iModelPhaseConfigProdMaxID = iModelPhaseConfigProdMaxID + 1;
                        }
                    }
                }

                // Returns 1 whether or not any row was inserted.
                return 1;

            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_Missing_PhaseConfigProductsOnly().", ex);
            }
        }


        // ------------------------------------------------------------------------------
        /// <summary>
        /// Returns the Model.PhaseConfigProducts of the source phase config whose Corp.Product label
        /// is not found among the products of the target phase config with the same label.
        /// Element [0, 2] holds the number of entries found.
        /// </summary>
        public static string[,] ComparePhaseConfig_ForMissingPhaseConfigProducts(string sPhsConfigIDSRC, string sPhsConfigIDTRG, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName)
        {
            // The lookups below rely on Get_FilteredColVal(table, value, filterColumn,
            // resultColumn): (0, 1) turns an ID into a Label, and (1, 0) turns a Label into an ID.
            string sCorpProdSRCID;
            string sCorpProdSRCLbl;
            string sSqlCmd = "";
            
            string sModelPhaseConfigProdIDSRC;
            string sModelPhsConfigLblSRC, sModelPhsConfigLblTRG;
            string sCorpProdTRGID, sCorpProdTRGLbl;
            

            try
            {
                int iModelPhaseConifgTRGCounter;
                string[,] s2DArrModelPhaseConfigProdID_Lbl_Output;
                bool bFoundLabel_NotFoundColor;


                DataTable dtCorpProdSRC = new DataTable();
                sSqlCmd = "SELECT CorpProductId, Label FROM " + sSourceServerDBName + "Corp.Product  order by CorpProductId";
                dtCorpProdSRC = phdAdoSource.LoadDataTable(sSqlCmd, "Corp.Product");

                phdAdoTarget.LoadDataTable(sSqlCmd, "Corp.Product");

                DataTable dtModelPhaseConfigSRC = new DataTable();
                // Both configuration tables are loaded so that each product row's configuration ID
                // can be turned into a label on its own side.
                sSqlCmd = "Select ModelPhaseConfigurationId,Label from " + sSourceServerDBName + "Model.PhaseConfiguration order by ModelPhaseConfigurationId;";
                dtModelPhaseConfigSRC = phdAdoSource.LoadDataTable(sSqlCmd, "Model.PhaseConfiguration");



                DataTable dtModelPhaseConfigTRG = new DataTable();
                sSqlCmd = "Select ModelPhaseConfigurationId,Label from Model.PhaseConfiguration order by ModelPhaseConfigurationId;";
                dtModelPhaseConfigTRG = phdAdoTarget.LoadDataTable(sSqlCmd, "Model.PhaseConfiguration");

                DataTable dtModelPhaseConfigProdsSRC = new DataTable();
                // Source product rows of the source configuration, ordered by CorpProductId; the
                // output rows keep that order.
                sSqlCmd = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId from " + sSourceServerDBName + "Model.PhaseConfigProducts where " +
                    "ModelPhaseConfigurationId = '" + sPhsConfigIDSRC + "' order by CorpProductId;";
                dtModelPhaseConfigProdsSRC = phdAdoSource.LoadDataTable(sSqlCmd, "Model.PhaseConfigProducts");
                // The output gets at least one row, so [0, *] can always be written. No source
                // products gives a 1x3 array whose count is "0", and three source products give
                // room for three missing entries.
                s2DArrModelPhaseConfigProdID_Lbl_Output = new string[Math.Max(1, dtModelPhaseConfigProdsSRC.Rows.Count), 3];

                DataTable dtModelPhaseConfigProdsTRG = new DataTable();
                sSqlCmd = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId from " + "Model.PhaseConfigProducts where " +
                    "ModelPhaseConfigurationId = '" + sPhsConfigIDTRG + "'  order by CorpProductId;";
                // Product rows of the target configuration. If there are none, the loop below is
                // skipped and the result reports nothing missing, so products are never reported
                // against a target configuration that has no products.
                dtModelPhaseConfigProdsTRG = phdAdoTarget.LoadDataTable(sSqlCmd, "Model.PhaseConfigProducts");

                // Row 0 starts empty with count "0"; this is what callers receive when nothing is
                // found.
                s2DArrModelPhaseConfigProdID_Lbl_Output[0, 0] = "";
                s2DArrModelPhaseConfigProdID_Lbl_Output[0, 1] = "";
                s2DArrModelPhaseConfigProdID_Lbl_Output[0, 2] = "0";

                iModelPhaseConifgTRGCounter = 0;

                // check if Model.PhaseConfigProduct exists
                if (dtModelPhaseConfigProdsSRC.Rows.Count > 0)
                {
                    sModelPhaseConfigProdIDSRC = sCorpProdTRGID = "";
                    int i = 0;

                    // check if target exists
                    if (dtModelPhaseConfigProdsTRG.Rows.Count > 0)
                    {
                        // For each source product, resolves the configuration label and the
                        // product label, then looks among the target configuration's products for
                        // one with the same product label.
                        foreach (DataRow dr in dtModelPhaseConfigProdsSRC.Rows)
                        {
                            sModelPhaseConfigProdIDSRC = dtModelPhaseConfigProdsSRC.Rows[i][0].ToString();

                            int iModelPhsConfigLblSRCID = Convert.ToInt32(sPhsConfigIDSRC);
                            // The configuration label is the same for every source row, because
                            // all of them belong to sPhsConfigIDSRC.
                            sModelPhsConfigLblSRC = MergeCorporateDataCls.Get_FilteredColVal(dtModelPhaseConfigSRC, sPhsConfigIDSRC.TrimEnd(), 0, 1);

                            sCorpProdSRCID = dtModelPhaseConfigProdsSRC.Rows[i][2].ToString();
                            sCorpProdSRCLbl = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProdSRC, sCorpProdSRCID.TrimEnd(), 0, 1);

                            int j = 0;
                            bFoundLabel_NotFoundColor = false;
                            // The flag turns true once a target row with the same configuration
                            // label has a different product label. It goes back to false and the
                            // loop stops when the product labels match, so a product is reported
                            // only after being compared and not matched.
                            foreach (DataRow drTRG in dtModelPhaseConfigProdsTRG.Rows)
                            {
                                // The parameter sPhsConfigIDTRG is overwritten with each target
                                // row's own configuration ID before it is turned into a label.
                                sPhsConfigIDTRG = dtModelPhaseConfigProdsTRG.Rows[j][1].ToString();
                                sModelPhsConfigLblTRG = MergeCorporateDataCls.Get_FilteredColVal(dtModelPhaseConfigTRG, sPhsConfigIDTRG.TrimEnd(), 0, 1);

                                if (string.Equals(sModelPhsConfigLblSRC, sModelPhsConfigLblTRG))
                                {
                                    sCorpProdTRGID = dtModelPhaseConfigProdsTRG.Rows[j][2].ToString();
                                    sCorpProdTRGID = sCorpProdTRGID.TrimEnd();

                                    sSqlCmd = "Select Label from " +
                                              "Corp.Product where CorpProductId = " + sCorpProdTRGID;
                                    // The target product label is read with a separate query per
                                    // compared target row, so the round trips grow with the number
                                    // of source rows times target rows.
                                    sCorpProdTRGLbl = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, sSqlCmd);

                                    // match found in SRC and TRG Corp.Product
                                    if (string.Equals(sCorpProdSRCLbl, sCorpProdTRGLbl))
                                    {
                                        bFoundLabel_NotFoundColor = false;
                                        break;
                                    }

                                    j++;
                                    bFoundLabel_NotFoundColor = true;
                                }
                            }

                            // Model.PhaseConfigProduct is missing in the target
                            if (bFoundLabel_NotFoundColor)
                            {
                                // Missing products fill output rows 0, 1, 2 and so on, holding the
                                // source product-row ID and the source product label. [0, 2]
                                // always holds the running count: two missing products give rows 0
                                // and 1 filled and "2" in [0, 2].
                                s2DArrModelPhaseConfigProdID_Lbl_Output[iModelPhaseConifgTRGCounter, 0] = sModelPhaseConfigProdIDSRC;
                                s2DArrModelPhaseConfigProdID_Lbl_Output[iModelPhaseConifgTRGCounter, 1] = sCorpProdSRCLbl;
                                s2DArrModelPhaseConfigProdID_Lbl_Output[0, 2] = (iModelPhaseConifgTRGCounter + 1).ToString();
                                iModelPhaseConifgTRGCounter++;
                            }

                            i++;
                        }
                    }
                }
                // Returns the array even when nothing is missing, so callers can always read [0,
                // 2].
                return s2DArrModelPhaseConfigProdID_Lbl_Output;

            }
            catch (Exception ex)
            {
                throw new Exception("Error in ComparePhaseConfig_ForMissingPhaseConfigProducts().", ex);
            }
        }

        /// <summary>
        /// Returns true as soon as any product row of the source configuration has a CorpProductId
        /// equal to column 0 (CorpProductIdSrc) of any row in the given table, and false when
        /// nothing matches or either table is empty.
        /// </summary>
        public static bool ComparePhaseConfigProducts_WthDiffTypeOff
        (string sPhsConfigIDSRC, DataTable dtTempMergeCorp_CorpProd_WthDiffTypeOff,
         IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName)
        {
            bool bFoundLabel_NotFoundColor = false;
            string sModelPhsConfigProdsIDSRC;
            string sSql = "";
            try
            {
                 DataTable dtMdlPhsConfgProdsSRC = new DataTable();
                // This query has no sSourceServerDBName prefix and runs on the source connection,
                // so it reads that connection's own database.
                sSql = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis from " +
                 " Model.PhaseConfigProducts where " + "ModelPhaseConfigurationId = '" + sPhsConfigIDSRC + "' order by ModelPhaseConfigurationId;";
                dtMdlPhsConfgProdsSRC = phdAdoSource.LoadDataTable(sSql, "Model.PhaseConfigProducts");

                for(int j = 0;j< dtTempMergeCorp_CorpProd_WthDiffTypeOff.Rows.Count; j++)
                {
                    
                        for (int i = 0; i < dtMdlPhsConfgProdsSRC.Rows.Count; i++)
                        {
                            sModelPhsConfigProdsIDSRC = dtTempMergeCorp_CorpProd_WthDiffTypeOff.Rows[j][0].ToString();
                            // Both sides are compared as the text of their values, so source
                            // product 7 matches a table value of 7; the first match ends the
                            // search.
                            if (dtMdlPhsConfgProdsSRC.Rows[i][2].ToString() == sModelPhsConfigProdsIDSRC )
                            {
                                return true;
                            }
                        }
                    
                }
                return bFoundLabel_NotFoundColor;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in ComparePhaseConfigProducts_ForRenamedCorpProdVals().", ex);
            }
        }

        /// <summary>
        /// Returns true when at least one source product of the configuration has a same-labelled
        /// product in the target configuration whose ProjectionBasis, HistoryBasis or formula text
        /// differs. Products present on only one side never make it true, and an empty source
        /// configuration returns false.
        /// </summary>
        public static bool ComparePhaseConfigProducts_ForMismatchedVals
       (string sPhsConfigIDSRC, string sPhsConfigIDTRG, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, CaseEco caseEcoInstSRC)
        {
            // assume equal
            bool bFoundLabel_NotFoundColor = false;
            string sMdlPhsConfigLblSRC, sMdlPhsConfigLblTRG;
            string sCorpProdIDSRC, sCorpProdIDTRG, sCorpProdLblSRC, sCorpProdLblTRG;
            int iProjectionBasisSRC, iHistoryBasisSRC, iProjectionBasisTRG, iHistoryBasisTRG;
            string sMdlPhsConfigProdsIDSRC, sMdlPhsConfigProdsIDTRG;
            string sSql = "";
            try
            {
                // The product and configuration tables are loaded once here; the loops below only
                // look values up in them, apart from the formula check.
                DataTable dtCorpProdSRC = new DataTable();
                sSql = "SELECT CorpProductId, Label FROM " + sSourceServerDBName + "Corp.Product";
                dtCorpProdSRC = phdAdoSource.LoadDataTable(sSql, "Corp.Product");
                DataTable dtCorpProdTRG = new DataTable();
                sSql = "SELECT CorpProductId, Label FROM Corp.Product";
                dtCorpProdTRG = phdAdoTarget.LoadDataTable(sSql, "Corp.Product");

                DataTable dtMdlPhsConfigSRC = new DataTable();
                // The prefix here is followed by a space before Model.PhaseConfiguration, while
                // the other queries attach it directly.
                sSql = "Select ModelPhaseConfigurationId,Label from " + sSourceServerDBName + " Model.PhaseConfiguration;";
                dtMdlPhsConfigSRC = phdAdoSource.LoadDataTable(sSql, "Model.PhaseConfiguration");
                DataTable dtMdlPhsConfigTRG = new DataTable();
                sSql = "Select ModelPhaseConfigurationId,Label from  Model.PhaseConfiguration;";
                dtMdlPhsConfigTRG = phdAdoTarget.LoadDataTable(sSql, "Model.PhaseConfiguration");

                int iCorpIDSRCLocCounter = 0;
                int iCorpIDTRGLocCounter = 0;

                DataTable dtMdlPhsConfigProdsSRC = new DataTable();
                // Product rows of the source configuration, on the source side; their column order
                // (ID, configuration, CorpProductId, ProjectionBasis, HistoryBasis) is what the
                // index reads below depend on.
                sSql = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis from " + sSourceServerDBName + "Model.PhaseConfigProducts where " +
                       "ModelPhaseConfigurationId = '" + sPhsConfigIDSRC + "' order by ModelPhaseConfigurationId;";

                dtMdlPhsConfigProdsSRC = phdAdoSource.LoadDataTable(sSql, "Model.PhaseConfigProducts");
                DataTable dtMdlPhsConfigProdsTRG = new DataTable();
                // The same columns for the target configuration, read on the target connection;
                // the inner loop compares each source row with all of these.
                sSql = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis from " +
                        " Model.PhaseConfigProducts where " +
                       "ModelPhaseConfigurationId = '" + sPhsConfigIDTRG + "' order by ModelPhaseConfigurationId;";
                dtMdlPhsConfigProdsTRG = phdAdoTarget.LoadDataTable(sSql, "Model.PhaseConfigProducts");

                bFoundLabel_NotFoundColor = false;
                // get ready to start the comparisson
                // Check if column labels exist in another Model.PhaseConfigProducts
                if (dtMdlPhsConfigProdsSRC.Rows.Count > 0)
                {

                    // iCorpIDSRCLocCounter follows the outer foreach, and iCorpIDTRGLocCounter is
                    // reset for each source row so the inner loop reads target rows from index 0.
                    foreach (DataRow drCorPSRC in dtMdlPhsConfigProdsSRC.Rows)
                    {
                        iCorpIDTRGLocCounter = 0;
                        if (bFoundLabel_NotFoundColor == true)
                        {
                            return true;
                        }
                        sMdlPhsConfigLblSRC = sMdlPhsConfigProdsIDSRC = sMdlPhsConfigLblTRG = sCorpProdLblTRG = "";
                        // Fields are read by index instead of from drCorPSRC; the counter moves on
                        // at the end of each pass, and a skipped increment would read the wrong
                        // row.
                        sMdlPhsConfigProdsIDSRC = dtMdlPhsConfigProdsSRC.Rows[iCorpIDSRCLocCounter][0].ToString();

                        sPhsConfigIDSRC = dtMdlPhsConfigProdsSRC.Rows[iCorpIDSRCLocCounter][1].ToString();
                        int iMdlPhsCnfgLblSRCLoc = Convert.ToInt32(sPhsConfigIDSRC);
                        string sMdlPhsConfigLblSRCFilVal = sPhsConfigIDSRC.TrimEnd();
                        sMdlPhsConfigLblSRC = MergeCorporateDataCls.Get_FilteredColVal(dtMdlPhsConfigSRC, sMdlPhsConfigLblSRCFilVal, 0, 1);

                        sCorpProdIDSRC = dtMdlPhsConfigProdsSRC.Rows[iCorpIDSRCLocCounter][2].ToString();
                        string sCorpProdLblSRCFilVal = sCorpProdIDSRC.TrimEnd();
                        // Products are compared by label, not by ID, so a product with different
                        // CorpProductIds in the two databases still pairs up.
                        sCorpProdLblSRC = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProdSRC, sCorpProdLblSRCFilVal, 0, 1);

                        // Going through ToString and TrimEnd turns a DBNull basis into an empty
                        // string, on which Convert.ToInt32 throws FormatException, caught below.
                        iProjectionBasisSRC = Convert.ToInt32(dtMdlPhsConfigProdsSRC.Rows[iCorpIDSRCLocCounter][3].ToString().TrimEnd());
                        iHistoryBasisSRC = Convert.ToInt32(dtMdlPhsConfigProdsSRC.Rows[iCorpIDSRCLocCounter][4].ToString().TrimEnd());

                        // Check if column labels exist in another Model.PhaseConfigProducts in TRG DB
                        // if the column IDs are same, labels and colors values are different
                        // investigate values, end for
                        foreach (DataRow drCorPTRG in dtMdlPhsConfigProdsTRG.Rows)
                        {
                            // The target product-row ID is kept so the formula check can load the
                            // target formula for this very row.
                            sMdlPhsConfigProdsIDTRG = dtMdlPhsConfigProdsTRG.Rows[iCorpIDTRGLocCounter][0].ToString();

                            // or if column label names are different
                            sPhsConfigIDTRG = dtMdlPhsConfigProdsTRG.Rows[iCorpIDTRGLocCounter][1].ToString();
                            string sMdlPhsConfigLblTRGFilVal = sPhsConfigIDTRG.TrimEnd();
                            sMdlPhsConfigLblTRG = MergeCorporateDataCls.Get_FilteredColVal(dtMdlPhsConfigTRG, sMdlPhsConfigLblTRGFilVal, 0, 1);

                            sCorpProdIDTRG = dtMdlPhsConfigProdsTRG.Rows[iCorpIDTRGLocCounter][2].ToString();
                            string sCorpProdLblTRGFilVal = sCorpProdIDTRG.TrimEnd();
                            // The target product label is looked up in the target's Corp.Product
                            // table loaded above, with no per-row query.
                            sCorpProdLblTRG = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProdTRG, sCorpProdLblTRGFilVal, 0, 1);

                            iProjectionBasisTRG = Convert.ToInt32(dtMdlPhsConfigProdsTRG.Rows[iCorpIDTRGLocCounter][3].ToString().TrimEnd());
                            iHistoryBasisTRG = Convert.ToInt32(dtMdlPhsConfigProdsTRG.Rows[iCorpIDTRGLocCounter][4].ToString().TrimEnd());

                            // Only a target product with the same label is inspected further.
                            // Because the bases are compared before
                            // CheckIf_ModelProductFormula_IsDifferent and || stops early, the
                            // formulas are compared only when both bases are equal.
                            if (string.Equals(sCorpProdLblSRC, sCorpProdLblTRG))
                            {

                                // When the ColIDs match, there is a mismatch of properties
                                // else the prop names just don't match
                                if ((iProjectionBasisSRC != iProjectionBasisTRG) ||
                                    (iHistoryBasisSRC != iHistoryBasisTRG) ||
                                    (CheckIf_ModelProductFormula_IsDifferent(sMdlPhsConfigProdsIDSRC, sMdlPhsConfigProdsIDTRG, caseEcoInstSRC) == true))
                                {

                                    // The first mismatch found ends the whole comparison with
                                    // true, and no further products are examined.
                                    bFoundLabel_NotFoundColor = true;
                                    return bFoundLabel_NotFoundColor;
                                }
                                else
                                {
                                    // An equal pair ends the inner search for this source product,
                                    // and the outer loop moves to the next one.
                                    bFoundLabel_NotFoundColor = false;
                                    iCorpIDTRGLocCounter = iCorpIDTRGLocCounter + 1;
                                    break;

                                }


                            }
                            // Advances for target rows whose label did not match, keeping the
                            // index in step with the inner foreach.
                            iCorpIDTRGLocCounter = iCorpIDTRGLocCounter + 1;


                        }

                        iCorpIDSRCLocCounter = iCorpIDSRCLocCounter + 1;
                    }
                }
                // False here means every same-labelled pair matched on bases and formula text.
                return bFoundLabel_NotFoundColor;
            }
            catch (Exception ex)
            {
                // This is the only step in this file that also records the failure in the shared
                // MergeCls.sMsg_CaseMerge text and passes it to MergeCls.MergeLogger before
                // rethrowing.
                MergeCls.sMsg_CaseMerge = "";
                
                    MergeCls.sMsg_CaseMerge = "Error in ComparePhaseConfigProducts_ForMismatchedVals()." + ex;
                    MergeCls.MergeLogger("Error in ComparePhaseConfigProducts_ForMismatchedVals().", ex);
                throw new Exception("Error in ComparePhaseConfigProducts_ForMismatchedVals().", ex);
            }
        }

        /// <summary>
        /// Copies one source configuration into the target under a new label, reads back the ID the
        /// target gave it, and then bulk-inserts its products with CorpProductIds mapped to the
        /// target. Products listed in dtTempMergeCorp_CorpProdExistingLabels take that table's
        /// target ID, and others are matched by label; a product with no match is left out.
        /// Formulas are copied after the bulk insert. Returns 1.
        /// </summary>
        public static int Add_PhaseConfig_PhaseConfigProducts_ForRenamedProd_WthDiffVals(
             string sPhsConfigIDSRC, DataTable dtTempMergeCorp_CorpProdExistingLabels,
            IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, CaseEco instCaseEcoSRC, string sSourceServerDBName, DataTable dt_TRGPhsConfgProd)
        {

            string sSqlCmd = "";
            string sModelPhaseConfigLbl;
            string sModified_ModelPhaseConfigLbl;
            string sMajorPhaseIDSRC;
            string sMinorPhaseIDSRC;
            string sIsDefault;
            string sDoNotDelete;
            int iMajorPhaseIDSRC;
            int iMinorPhaseIDSRC;
            int iIsDefault;
            int iDoNotDelete;
            int iPhaseAttribute;
            int iModelPhaseConfigProdsIDSRC;
            string sCorpProdIDSRC;
            string sCorpProdLblSRC;
            string sCorpProdIDTRG;
            string sModelPhaseConfigQuery;
            
           
            string sProjectionBasis;
            string sHistoryBasis;
            
            string sModelPhaseConfigIDTRG;
            int iModelPhaseConfigProdMaxID;// Used to create a new PhaseConfigProduct
            int iColCounter = 0;
            // The mapping holds at most 100 rows: column 0 is the source CorpProductId, column 1
            // the target one, and [0, 2] the count. A mapping table with more rows runs past the
            // array bounds and the method throws.
            string[,] sArrColIDLabelTRG = new string[100, 3];
            DataTable dtMdlPhsConfigProds;
            DataTable dtCorpProduct;
            DataTable dtCorpProductTRG;
            int[,] iArrTempMdlPhsConfigProdIDsSRCTRG;
            int[,] iArrTempCorpProdIDsSRCTRG;
            
            try
            {
                    new DataTable();
                    // This query has no prefix and runs on the source connection, so the
                    // configuration is read from that connection's own database; filtering by ID
                    // yields at most the one row the loop copies.
                    sModelPhaseConfigQuery = "Select ModelPhaseConfigurationId, Label, MajorPhaseId, MinorPhaseId, IsDefault, DoNotDelete, PhaseAttribute from " +
                         "Model.PhaseConfiguration Where " +
                        "ModelPhaseConfigurationId = '" + sPhsConfigIDSRC + "';";

                    DataTable dtTempDataTableModelPhase = new DataTable();
                    dtTempDataTableModelPhase = phdAdoSource.LoadDataTable(sModelPhaseConfigQuery, "Model.PhaseConfiguration");


                    foreach (DataRow dr in dtTempDataTableModelPhase.Rows)
                    {
                        int iModelPhaseConfigIDSRC = Convert.ToInt32(dr[0].ToString());
                        sModelPhaseConfigLbl = dr[1].ToString();
                        sModified_ModelPhaseConfigLbl = "";
                        iColCounter = 0;

                        // The copy gets the label AddDigitatEndofLabelNew computes against the
                        // target's Label column. The new row's ID is later found by this label, so
                        // it needs to be a label no other target row carries.
                        sModified_ModelPhaseConfigLbl = MergeCorporateDataCls.AddDigitatEndofLabelNew(
                        phdAdoTarget, sModelPhaseConfigLbl, "Model.PhaseConfiguration", "Label", "Label");

                        sMajorPhaseIDSRC = dr[2].ToString();
                        iMajorPhaseIDSRC = Convert.ToInt32(sMajorPhaseIDSRC);

                        sMinorPhaseIDSRC = dr[3].ToString();
                        iMinorPhaseIDSRC = Convert.ToInt32(sMinorPhaseIDSRC);

                        sIsDefault = dr[4].ToString();
                        // As in the diff-phase copy, the text "false" in any case gives 0, and
                        // every other value, including an empty DBNull, gives 1; the same rule is
                        // applied to DoNotDelete below.
                        if (sIsDefault.ToLower() == "false")
                        {
                            sIsDefault = "0";
                        }
                        else
                        {
                            sIsDefault = "1";
                        }
                        iIsDefault = Convert.ToInt32(sIsDefault);

                        sDoNotDelete = dr[5].ToString();
                        if (sDoNotDelete.ToLower() == "false")
                        {
                            sDoNotDelete = "0";
                        }
                        else
                        {
                            sDoNotDelete = "1";
                        }
                        iDoNotDelete = Convert.ToInt32(sDoNotDelete);

                        iPhaseAttribute = Convert.ToInt32(dr[6]);




                        // All values are written as quoted text and left to SQL Server to convert;
                        // only the label can carry quotes, and EscapeSqlLiteral doubles them.
                        sSqlCmd = "Insert into Model.PhaseConfiguration" +
                            " (Label,MajorPhaseId,MinorPhaseId,IsDefault,DoNotDelete,PhaseAttribute) Values" +
                            "('" + EscapeSqlLiteral(sModified_ModelPhaseConfigLbl) + "', " +
                            "'" + iMajorPhaseIDSRC.ToString() + "', " +
                            "'" + iMinorPhaseIDSRC.ToString() + "','" +
                            iIsDefault.ToString() + "','" +
                            iDoNotDelete.ToString() + "','" +
                            iPhaseAttribute.ToString() + "')";
                        phdAdoTarget.ExecuteNonQuery(sSqlCmd);

                        // this is for the Case SRCModelPhaseConfigIDs
                        new DataTable();
                        // Reads back the database-assigned ID by looking for the new label.
                        sSqlCmd = "Select ModelPhaseConfigurationId, Label from " +
                                  "Model.PhaseConfiguration Where " +
                                  "Label = '" + EscapeSqlLiteral(sModified_ModelPhaseConfigLbl) + "';";

                        // From that result, the row whose Label (column 1) equals the new label
                        // gives its ModelPhaseConfigurationId (column 0), which becomes the
                        // configuration of every product row inserted below.
                        sModelPhaseConfigIDTRG = MergeCorporateDataCls.Get_FilteredColVal(phdAdoTarget.LoadDataTable(sSqlCmd,
                            "Model.PhaseConfiguration"), sModified_ModelPhaseConfigLbl, 1, 0);



                        dtMdlPhsConfigProds = new DataTable();
                        // Product rows of the source configuration, read on the source connection
                        // without a prefix. A configuration without products still gets copied,
                        // but the rest of the method is skipped.
                        sSqlCmd = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis from " + " Model.PhaseConfigProducts where " +
                            " ModelPhaseConfigurationId = '" + sPhsConfigIDSRC + "';";
                        dtMdlPhsConfigProds = phdAdoSource.LoadDataTable(sSqlCmd, "Model.PhaseConfigProducts");

                        sCorpProdLblSRC = sCorpProdIDSRC = "";
                        if (dtMdlPhsConfigProds.Rows.Count > 0)
                        {
                            dtCorpProduct = new DataTable();
                            sSqlCmd = "SELECT CorpProductId, Label FROM Corp.Product";
                            dtCorpProduct = phdAdoSource.LoadDataTable(sSqlCmd, "Corp.Product");

                            dtCorpProductTRG = new DataTable();
                            sSqlCmd = "SELECT CorpProductId, Label FROM Corp.Product";
                            dtCorpProductTRG = phdAdoTarget.LoadDataTable(sSqlCmd, "Corp.Product");

                            // This value becomes the explicit ModelPhaseConfigProductsId of the
                            // first bulk row and rises by one for each row kept. The formula step
                            // links formulas to these IDs, so they have to be the IDs the rows end
                            // up with in the target.
                            iModelPhaseConfigProdMaxID = MergeCorporateDataCls.Get_MaxIDfromTable("ModelPhaseConfigProductsId",
                                "Model.PhaseConfigProducts", phdAdoTarget);

                            iColCounter = 0;
                            // Rows of the mapping table are read as column 0 (CorpProductIdSrc)
                            // and column 2 (CorpProductIdTarg), following the column order
                            // selected from PhdMerge.TempMergeCorp_CorpProd_WthDiffTypeOff.
                            if (dtTempMergeCorp_CorpProdExistingLabels != null)
                            {
                                foreach (DataRow drdtTempMergeCorp_CorpProdExistingLabels in dtTempMergeCorp_CorpProdExistingLabels.Rows)
                                {
                                    sArrColIDLabelTRG[iColCounter, 0] = dtTempMergeCorp_CorpProdExistingLabels.Rows[iColCounter][0].ToString();
                                    sArrColIDLabelTRG[iColCounter, 1] = dtTempMergeCorp_CorpProdExistingLabels.Rows[iColCounter][2].ToString();
                                    sArrColIDLabelTRG[0, 2] = (iColCounter + 1).ToString();
                                    iColCounter = iColCounter + 1;
                                }
                            }
                            else
                            {
                                // A "0" count makes every product go straight to label matching;
                                // this is the case when callers pass null.
                                sArrColIDLabelTRG[0, 2] = "0";
                            }

                            // Both arrays are sized by the number of target product rows but
                            // indexed by the source row position, so the source configuration must
                            // have no more products than the target table has rows.
                            iArrTempMdlPhsConfigProdIDsSRCTRG = new int[dt_TRGPhsConfgProd.Rows.Count, 3];
                            iArrTempCorpProdIDsSRCTRG = new int[dt_TRGPhsConfgProd.Rows.Count, 3];



                            // The in-memory table has the target table's columns in order and is
                            // bulk-inserted as a whole. IsPublished and IsRequired are written as
                            // 0.
                            DataTable dtTempPhsConfigProd = new DataTable();
                            dtTempPhsConfigProd.Columns.Add("ModelPhaseConfigProductsId", typeof(System.Int32));
                            dtTempPhsConfigProd.Columns.Add("ModelPhaseConfigurationId", typeof(System.Int32));
                            dtTempPhsConfigProd.Columns.Add("CorpProductId", typeof(System.Int32));
                            dtTempPhsConfigProd.Columns.Add("IsPublished", typeof(System.Int32));
                            dtTempPhsConfigProd.Columns.Add("IsRequired", typeof(System.Int32));
                            dtTempPhsConfigProd.Columns.Add("ProjectionBasis", typeof(System.Int32));
                            dtTempPhsConfigProd.Columns.Add("HistoryBasis", typeof(System.Int32));

                            int iLoopCounter = 0;
                            foreach (DataRow drdtMdlPhsConfigProds in dtMdlPhsConfigProds.Rows)
                            {
                                sCorpProdLblSRC = sCorpProdIDTRG = sCorpProdLblSRC = "";

                                iModelPhaseConfigProdsIDSRC = Convert.ToInt32(dtMdlPhsConfigProds.Rows[iLoopCounter][0].ToString());
                                sCorpProdIDSRC = dtMdlPhsConfigProds.Rows[iLoopCounter][2].ToString();
                                sCorpProdIDTRG = "";

                                // The mapping is searched first, as a linear scan comparing the
                                // IDs as ints; source CorpProductId 7 with a mapping row (7, 15)
                                // gives target 15.
                                if (sArrColIDLabelTRG[0, 2] == "0")
                                {
                                    sCorpProdIDTRG = "";
                                }
                                else
                                {
                                    for (int i = 0; i < Convert.ToInt32(sArrColIDLabelTRG[0, 2]); i++)
                                    {
                                        if (Convert.ToInt32(sCorpProdIDSRC) == Convert.ToInt32(sArrColIDLabelTRG[i, 0]))
                                        {
                                            sCorpProdIDTRG = sArrColIDLabelTRG[i, 1];
                                            break;
                                        }
                                    }
                                }

                                // With no mapping entry, the product is matched by label in the
                                // two Corp.Product tables; trailing spaces are trimmed before each
                                // lookup.
                                if (string.IsNullOrEmpty(sCorpProdIDTRG))
                                {
                                    sCorpProdLblSRC = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProduct, sCorpProdIDSRC.TrimEnd(), 0, 1);
                                    sCorpProdIDTRG = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProductTRG, sCorpProdLblSRC.TrimEnd(), 1, 0);
                                }

                               
                                sProjectionBasis = dtMdlPhsConfigProds.Rows[iLoopCounter][3].ToString();
                                sHistoryBasis = dtMdlPhsConfigProds.Rows[iLoopCounter][4].ToString();

                                // Products with no target match are left out of the bulk insert
                                // and of the formula arrays, and do not use up a predicted ID.
                                if (!string.IsNullOrEmpty(sCorpProdIDTRG))
                                {
                                    // The strings are converted to the Int32 column types when the
                                    // row is added.
                                    dtTempPhsConfigProd.Rows.Add(iModelPhaseConfigProdMaxID,
                                         sModelPhaseConfigIDTRG, sCorpProdIDTRG, 0, 0, sProjectionBasis, sHistoryBasis);

                                    iArrTempMdlPhsConfigProdIDsSRCTRG[iLoopCounter, 0] = iModelPhaseConfigProdsIDSRC;
                                    iArrTempMdlPhsConfigProdIDsSRCTRG[iLoopCounter, 1] = iModelPhaseConfigProdMaxID;
                                    // The count is set to one past this row's index, so a product
                                    // skipped before it leaves a zero-filled entry that is still
                                    // inside the count.
                                    iArrTempMdlPhsConfigProdIDsSRCTRG[0, 2] = iLoopCounter + 1;

                                    iArrTempCorpProdIDsSRCTRG[iLoopCounter, 0] = Convert.ToInt32(sCorpProdIDSRC);
                                    iArrTempCorpProdIDsSRCTRG[iLoopCounter, 1] = Convert.ToInt32(sCorpProdIDTRG);
                                    iArrTempCorpProdIDsSRCTRG[0, 2] = iLoopCounter + 1;

                               

                                    // Moves only when a row was kept: three source products with
                                    // the middle one unmatched get IDs M and M+1.
                                    iModelPhaseConfigProdMaxID = iModelPhaseConfigProdMaxID + 1;

                                }
                                iLoopCounter  = iLoopCounter + 1;
                            }



                            // The insert and the formula copy happen only when at least one
                            // product mapped. Formulas come after the bulk insert so the target
                            // product-row IDs they point to already exist.
                            if (dtTempPhsConfigProd.Rows.Count > 0)
                            {
                            
                                phdAdoTarget.bulkInsert("Model.PhaseConfigProducts", dtTempPhsConfigProd, false);

                                Add_ModelProductFormula_ForRenamedProd_WthDiffVals(phdAdoSource,
                                    phdAdoTarget, iArrTempMdlPhsConfigProdIDsSRCTRG, iArrTempCorpProdIDsSRCTRG, sSourceServerDBName);
                            }
                        }
                    }

                
                
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_PhaseConfig_PhaseConfigProducts_ForRenamedProd_WthDiffVals().", ex);
            }

        }


        #region 'Find ModelPhaseConfigProductsId and add if not exist in Target

        /// <summary>
        /// For each recorded pair of product rows, copies the source formula into the target under
        /// a new ModelProductFormulaId, linking it to the target product-row ID in column 1. When
        /// the source and target CorpProductIds differ, the formula's product references are
        /// rewritten first. The loop reads the count from [0, 2] of the product-row array and takes
        /// entry j of both arrays together. Returns 1.
        /// </summary>
        public static int Add_ModelProductFormula_ForRenamedProd_WthDiffVals(
            IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, int[,] i2DArrMdlPhasConfigProdIDSRCTRG,
            int [,] i2DArrCorpProdIDSRCTRG, string sSourceServerDBName)
        {
            string sXMLForm;
            string sSql = "";
            int iModelProductFormulaIDTarg;
            int iCorpIDSRC, iCorpIDTRG;
            bool bReplacedFormula = true;
            bool bTempFormulaReplaced = false;
            // Source-to-target CorpProductId pairs build up across the loop, so later formulas are
            // rewritten with every pair gathered so far; Dictionary.Add throws ArgumentException
            // if the same source CorpProductId appears twice with different IDs.
            Dictionary<int, int> dicSearchCorpProds = new Dictionary<int, int>();
            byte[] bBinForm = null;
            try
            {
                sXMLForm = "";

                iModelProductFormulaIDTarg = iCorpIDSRC = iCorpIDTRG = 0;
                for (int j = 0; j < i2DArrMdlPhasConfigProdIDSRCTRG[0, 2]; j++)
                {

                    // Fetched again for each entry because every upsert adds a formula row; the
                    // value goes to the procedure as inModelProductFormulaId.
                    iModelProductFormulaIDTarg =
                         MergeCorporateDataCls.Get_MaxIDfromTable("ModelProductFormulaId", "Model.ProductFormula", phdAdoTarget);



                    iCorpIDSRC = Convert.ToInt32(i2DArrCorpProdIDSRCTRG[j, 0]);
                    iCorpIDTRG = Convert.ToInt32(i2DArrCorpProdIDSRCTRG[j, 1]);
                    // Products whose IDs are equal in both databases need no rewriting; for
                    // example (7, 7) adds no pair, while (7, 12) adds 7 mapped to 12.
                    if (iCorpIDSRC != iCorpIDTRG)
                    {
                        bTempFormulaReplaced = true;
                        dicSearchCorpProds.Add(iCorpIDSRC, iCorpIDTRG);
                    }
                    else
                    {
                        bTempFormulaReplaced = false;
                    }

                    DataTable dt_ModeL = new DataTable();
                    // Formulas are read from the source database through the prefix, keyed by the
                    // source product-row ID in column 0.
                    sSql = "Select ModelProductFormulaId,ModelPhaseConfigProductsId,XMLForm,BinForm FROM " +
                    sSourceServerDBName + "Model.ProductFormula Where " +
                    "ModelPhaseConfigProductsId = " + i2DArrMdlPhasConfigProdIDSRCTRG[j, 0].ToString() + ";";

                    dt_ModeL = phdAdoSource.LoadDataTable(sSql, "Model.ProductFormula");
                    // A source product with no formula is skipped and nothing is written for it.
                    if (dt_ModeL.Rows.Count > 0)
                    {
                        sXMLForm = dt_ModeL.Rows[0][2].ToString();
                        // A DBNull BinForm makes the byte[] cast throw InvalidCastException, which
                        // stops the batch.
                        bBinForm = (byte[])dt_ModeL.Rows[0][3];

                        // don't replace the formula when columns already match up!
                        if (bTempFormulaReplaced)
                        {
                            // Rewrites the product references in the XML text and produces a new
                            // BinForm through the out parameter. This goes through the shared
                            // CaseEco.Instance, not a source-specific instance.
                            bReplacedFormula = CaseEco.Instance.SearchReplaceFormulaProducts(
                              dicSearchCorpProds, ref sXMLForm, out bBinForm);
                        }


                        // Parameters are cleared first because the target adapter is reused for
                        // every entry.
                        phdAdoTarget.clearParameters();
                        phdAdoTarget.AddInputParameter("inModelProductFormulaId", iModelProductFormulaIDTarg);
                        phdAdoTarget.AddInputParameter("inModelPhaseConfigProductsId", i2DArrMdlPhasConfigProdIDSRCTRG[j, 1]);
                        phdAdoTarget.AddInputParameter("inXMLForm", sXMLForm);
                        phdAdoTarget.AddInputParameter("inBinForm", bBinForm);
                        phdAdoTarget.AddOutputParameter<int>("outAutoId");

                        // The last parameter index, Count - 1, is the outAutoId output added just
                        // above.
                        phdAdoTarget.ExecuteNonQueryOut("dbo.Upsert_ModelProductFormula", CommandType.StoredProcedure,
                         phdAdoTarget.Command.Parameters.Count - 1);
                    }

                }

              

                return 1;

            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_ModelProductFormula_ForRenamedProd_WthDiffVals() in Add_PhasConfig_PhasConfigProd().", ex);
            }
        }



        /// <summary>
        /// Returns the ModelPhaseConfigIdSrc values of the named temp table in row order, or an
        /// empty list when it has no rows. A table that does not exist makes the query fail, and
        /// the method throws.
        /// </summary>
        public static List<int> Get_ModelPhaseConfigSRCID_FromTempMergeCorp_ModelPhaseConfigforDiffVals(string sTempTableName,
             IPhdAdo phdAdoTarget)
        {

            List<int> lstModelPhaseConfigIDSRC = new List<int>();
            int iLoopCounter = 0;
            string sSql;
            string sModelPhaseConfigIDSRC = "";

            try
            {
                DataTable dt_TempMergeCorp_ModelPhaseConfig = new DataTable();
                // The table name is concatenated into the SQL, so it must be a name valid in the
                // target database.
                sSql = "SELECT ModelPhaseConfigIdSrc, ModelPhaseConfigIdTrg FROM " + sTempTableName + ";";
                dt_TempMergeCorp_ModelPhaseConfig = phdAdoTarget.LoadDataTable(sSql, sTempTableName);


                if (dt_TempMergeCorp_ModelPhaseConfig.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt_TempMergeCorp_ModelPhaseConfig.Rows)
                    {
                        sModelPhaseConfigIDSRC = dt_TempMergeCorp_ModelPhaseConfig.Rows[iLoopCounter][0].ToString();
                        lstModelPhaseConfigIDSRC.Add(Convert.ToInt32(sModelPhaseConfigIDSRC));
                        iLoopCounter = iLoopCounter + 1;
                    }
                }
                return lstModelPhaseConfigIDSRC;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_ModelPhaseConfigSRCID_FromTempMergeCorp_ModelPhaseConfigforDiffVals().", ex);
            }
        }
        /// <summary>
        /// Reads (source config, target config) pairs from the named temp table and copies each
        /// source configuration's products onto its target configuration, mapped to target
        /// CorpProductIds by label. Rows are inserted one at a time, each followed by its formula.
        /// The temp table is dropped after its rows are processed, so
        /// Get_ModelPhaseConfigSRCID_FromTempMergeCorp_ModelPhaseConfigforDiffVals has to read the
        /// same table before this runs. Returns 1, and does nothing when the table is missing.
        /// </summary>
        public static int Add_ModelPhaseConfigProducts_ForNewlyAddedModelPhaseConfig(
            string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sTempTableName)
        {

            string sModelPhaseConfigIDSRC;
            string sModelPhaseConfigIDTRG;
            string sSql = "";
            string sColIDSRC;
            string sProjectionBasisSRC;
            string sModelPhaseConfigProdColIDsTRGNew;
            string sPhaseConfigProdsTRGIDsNew;

            int iRowCounter;
            int iColCounter;
            int iClearOnce2;
            int iModelPhaseConfigProdID_SRC;

            try
            {

                // The product tables from both sides are loaded once and serve as label lookups
                // for every pair.
                DataTable dtCorpProductSRC = new DataTable();
                sSql = "SELECT CorpProductId, Label FROM " + sSourceServerDBName + "Corp.Product"; ;
                dtCorpProductSRC = phdAdoSource.LoadDataTable(sSql, "Corp.Product");
                DataTable dtCorpProductTRG = new DataTable();
                sSql = "SELECT CorpProductId, Label FROM Corp.Product"; ;
                dtCorpProductTRG = phdAdoTarget.LoadDataTable(sSql, "Corp.Product");


                // all rows needed if one of the rows is different.
                DataTable dtMdlPhsConfigSRC = new DataTable();
                sSql = "Select ModelPhaseConfigurationId,Label from " + sSourceServerDBName + "Model.PhaseConfiguration;";
                dtMdlPhsConfigSRC = phdAdoSource.LoadDataTable(sSql, "Model.PhaseConfiguration");
                DataTable dtMdlPhsConfigTRG = new DataTable();
                sSql = "Select ModelPhaseConfigurationId,Label from Model.PhaseConfiguration;";
                dtMdlPhsConfigTRG = phdAdoTarget.LoadDataTable(sSql, "Model.PhaseConfiguration");


                iClearOnce2 = iColCounter = 0;

                // iClearOnce2 first holds the existence count of the temp table, then is reused as
                // the row index of the pair loop.
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('" + sTempTableName + "')";
                iClearOnce2 = phdAdoTarget.ExecuterScalar<Int32>(sSql, CommandType.Text);
                if (iClearOnce2 > 0)
                {
                    iClearOnce2 = 0;

                    DataTable dt_TempMergeCorp_ModelPhaseConfig = new DataTable();
                    sSql = "SELECT ModelPhaseConfigIdSrc, ModelPhaseConfigIdTrg FROM " + sTempTableName + ";";
                    dt_TempMergeCorp_ModelPhaseConfig = phdAdoTarget.LoadDataTable(sSql, sTempTableName);

                    sModelPhaseConfigIDSRC = sModelPhaseConfigIDTRG = "";
                    
                    string sProjBasis;
                    string sHistBasis;


                    iModelPhaseConfigProdID_SRC = iRowCounter = 0;
                    sColIDSRC = sModelPhaseConfigIDSRC = sModelPhaseConfigIDTRG = sProjectionBasisSRC = sPhaseConfigProdsTRGIDsNew = sModelPhaseConfigProdColIDsTRGNew = "";



                    if (dt_TempMergeCorp_ModelPhaseConfig.Rows.Count > 0)
                    {
                        
                        foreach (DataRow dr in dt_TempMergeCorp_ModelPhaseConfig.Rows)
                        {
                            iColCounter = 0;
                            // Column 0 is the source configuration ID and column 1 the target
                            // configuration the products are attached to.
                            sModelPhaseConfigIDSRC = dt_TempMergeCorp_ModelPhaseConfig.Rows[iClearOnce2][0].ToString();
                            sModelPhaseConfigIDTRG = dt_TempMergeCorp_ModelPhaseConfig.Rows[iClearOnce2][1].ToString();

                            // Get PHASE CONFIG PRODUCTS that belong to IDSRC In the SRC DB
                            
                            DataTable dtMdlPhsConfigProd = new DataTable();
                            // Products are read from the source database through the prefix.
                            sSql = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis from " + sSourceServerDBName +
                                "Model.PhaseConfigProducts where " +
                                " ModelPhaseConfigurationId = '" + sModelPhaseConfigIDSRC + "';";
                            dtMdlPhsConfigProd = phdAdoSource.LoadDataTable(sSql, "Model.PhaseConfigProducts");

                            if (dtMdlPhsConfigProd.Rows.Count > 0)
                            {
                                // Add the entry to the target DB for Model.PhaseConfigProducts
                                
                                foreach (DataRow drMdlPhsConfigPros in dtMdlPhsConfigProd.Rows)
                                {
                                    iModelPhaseConfigProdID_SRC = Convert.ToInt32(dtMdlPhsConfigProd.Rows[iColCounter][0].ToString());
                              
                                    sColIDSRC = dtMdlPhsConfigProd.Rows[iColCounter][2].ToString();

                                    // -- Find the LABEL for the corp product in the server

                                    string sColLblSRC = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProductSRC,
                                        sColIDSRC.TrimEnd(), 0, 1);
                                    // Source CorpProductId gives the source label, and that label
                                    // gives the target CorpProductId. An empty result means the
                                    // target has no product with that label, and the row is
                                    // skipped.
                                    string sColIDTRGFrmColLblSRC = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProductTRG, 
                                        sColLblSRC.TrimEnd(), 1, 0);

                                    sProjBasis = dtMdlPhsConfigProd.Rows[iColCounter][3].ToString();
                                    sHistBasis = dtMdlPhsConfigProd.Rows[iColCounter][4].ToString();
                                    if (!string.IsNullOrEmpty(sColIDTRGFrmColLblSRC))
                                    {
                                            
                                        // Each row is inserted alone and followed directly by its
                                        // formula copy, because
                                        // Add_ModelProductFormula_ForAddedModelPhaseConfig finds
                                        // the new target row from the table's current highest ID.
                                        sSql = "Insert into Model.PhaseConfigProducts" +
                                            "(ModelPhaseConfigurationId, CorpProductId, IsPublished, IsRequired, ProjectionBasis, HistoryBasis) " +
                                            "Values" +
                                            "('" + sModelPhaseConfigIDTRG + "','" + sColIDTRGFrmColLblSRC + "', " +
                                            0.ToString() + ", " +
                                            0.ToString() + ",'" +
                                            sProjBasis + "','" +
                                            sHistBasis + "')";
                                        // only for single entry
                                        phdAdoTarget.ExecuteNonQuery(sSql);



                                        // only applicable for only one entry
                                        Add_ModelProductFormula_ForAddedModelPhaseConfig(phdAdoSource, phdAdoTarget, iModelPhaseConfigProdID_SRC);


                                        // iRowCounter counts inserted rows, and the per-row values
                                        // are cleared before the next product.
                                        iRowCounter = iRowCounter + 1;
                                        sProjBasis = "";
                                        sHistBasis = "";
                                        sColIDTRGFrmColLblSRC = "";
                                    }

                                    iColCounter = iColCounter + 1;
                                }
                            }
                            // The pair index moves in step with the foreach over pairs.
                            iClearOnce2 = iClearOnce2 + 1;
                        }
                        // Dropped only when the table had rows; an existing empty table is left in
                        // place.
                        MergeCorporateDataCls.DropTempTable(phdAdoTarget, sTempTableName);
                    }

                }
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_ModelPhaseConfigProducts_ForNewlyAddedModelPhaseConfig().", ex);
            }
        }

        // Singly For Single New Added Record
        public static int Add_ModelProductFormula_ForAddedModelPhaseConfig(
            IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, int iModelPhaseConfigProdIdSRC)
        {

            string sXMLForm;
            string sSqlCmd;
            int iModelProductFormulaIDTarg = 0;
            int iMdlPhsConfigProdsIDTRG = 0;
            byte[] bBinForm = null;
            try
            {
              
                // Takes the ID one below Get_MaxIDfromTable's result as the target product row to
                // link. This points at the row inserted just before the call only if that result
                // is one past the highest existing ID, for example 51 after row 50 was inserted.
                iMdlPhsConfigProdsIDTRG = MergeCorporateDataCls.Get_MaxIDfromTable("ModelPhaseConfigProductsId", "Model.PhaseConfigProducts", phdAdoTarget);
                iMdlPhsConfigProdsIDTRG = iMdlPhsConfigProdsIDTRG - 1;


                    // The same method gives the ID passed to the upsert for the new formula.
                    iModelProductFormulaIDTarg =
                                            MergeCorporateDataCls.Get_MaxIDfromTable("ModelProductFormulaId", "Model.ProductFormula", phdAdoTarget);




                    DataTable dtModelProductFormulaSRC = new DataTable();
                    // This query has no prefix and runs on the source connection, keyed by the
                    // source product-row ID; only Rows[0] is used.
                    sSqlCmd =
                     "Select ModelProductFormulaId,ModelPhaseConfigProductsId,XMLForm,BinForm FROM " +
                     "Model.ProductFormula Where " +
                    "ModelPhaseConfigProductsId = " + iModelPhaseConfigProdIdSRC.ToString() + ";";

                    dtModelProductFormulaSRC = phdAdoSource.LoadDataTable(sSqlCmd, "Model.PhaseConfigProducts");


                    // A source product with no formula leaves the target unchanged, and the method
                    // still returns 1.
                    if (dtModelProductFormulaSRC.Rows.Count > 0)
                    {


                        sXMLForm = dtModelProductFormulaSRC.Rows[0][2].ToString();
                        // A DBNull BinForm makes this cast throw InvalidCastException.
                        bBinForm = (byte[])dtModelProductFormulaSRC.Rows[0][3];
                        phdAdoTarget.clearParameters();
                        phdAdoTarget.AddInputParameter("inModelProductFormulaId", iModelProductFormulaIDTarg);
                        phdAdoTarget.AddInputParameter("inModelPhaseConfigProductsId", iMdlPhsConfigProdsIDTRG);
                        phdAdoTarget.AddInputParameter("inXMLForm", sXMLForm);
                        phdAdoTarget.AddInputParameter("inBinForm", bBinForm);
                        phdAdoTarget.AddOutputParameter<int>("outAutoId");


                        // Count - 1 points at the outAutoId output, the last parameter added.
                        phdAdoTarget.ExecuteNonQueryOut("dbo.Upsert_ModelProductFormula", CommandType.StoredProcedure,
                         phdAdoTarget.Command.Parameters.Count - 1);


                    }
                
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_ModelProductFormula_ForAddedModelPhaseConfig() in Add_PhasConfig_PhasConfigProd().", ex);
            }
        }



        #endregion 'Find ModelPhaseConfigProductsId



        /// <summary>
        /// Copies one formula per row of PhdMerge.TempMergeCorp_ModelPhaseConfig, linking it to the
        /// target ID in column 1. It must run before AddRemaining_ModelPhaseConfigProducts drops
        /// that table. Returns 1, including when the table is empty.
        /// </summary>
        public static int Add_ModelProductFormula
        (IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
        {
            string sXMLForm;
            string sSqlCmd;
            int iModelProductFormulaIDTarg = 0;
            int iMdlPhsConfigProdsIDTRG = 0;
            byte[] bBinForm = null;
            string sModelPhaseConfigProdColIDsTRG = "";
            try
            {
                DataTable dtModelPhaseConfigIDSRCTRG = new DataTable();
                // The DataTable name passed to LoadDataTable differs from the queried table; only
                // the rows are used.
                sSqlCmd = "SELECT ModelPhaseConfigIdSrc, ModelPhaseConfigIdTrg FROM PhdMerge.TempMergeCorp_ModelPhaseConfig";
                dtModelPhaseConfigIDSRCTRG = phdAdoTarget.LoadDataTable(sSqlCmd, " PhdMerge.TempMergeCorp_CorpProdNewLabels");


                if (dtModelPhaseConfigIDSRCTRG.Rows.Count > 0)
                {
                    // Fetched once for the whole loop; the counter then rises by two per row, so a
                    // starting value of 100 gives formula IDs 101, 103 and 105 for three rows.
                    iModelProductFormulaIDTarg =
                                            MergeCorporateDataCls.Get_MaxIDfromTable("ModelProductFormulaId", "Model.ProductFormula", phdAdoTarget);

                    for (int i = 0; i < dtModelPhaseConfigIDSRCTRG.Rows.Count; i++)
                    {
                        // Column 0 of the pair is used as the source ModelPhaseConfigProductsId
                        // when looking up the formula.
                        sModelPhaseConfigProdColIDsTRG = dtModelPhaseConfigIDSRCTRG.Rows[i][0].ToString();

                        // Column 1 is the target product-row ID the upserted formula is linked to.
                        iMdlPhsConfigProdsIDTRG = Convert.ToInt32(dtModelPhaseConfigIDSRCTRG.Rows[i][1].ToString());


                        DataTable dtModelProductFormulaSRC = new DataTable();
                        // This query has no prefix and runs on the source connection, so it reads
                        // formulas from that connection's own database.
                        sSqlCmd = "Select ModelProductFormulaId,ModelPhaseConfigProductsId,XMLForm,BinForm FROM " +
                        "Model.ProductFormula Where " +
                        "ModelPhaseConfigProductsId = '" + sModelPhaseConfigProdColIDsTRG + "';";



                        dtModelProductFormulaSRC = phdAdoSource.LoadDataTable(sSqlCmd, "Model.PhaseConfigProducts");
                        // Rows[0] is read without a count check, so a pair whose source formula
                        // does not exist throws IndexOutOfRangeException and stops the rest of the
                        // loop.
                        sXMLForm = dtModelProductFormulaSRC.Rows[0][2].ToString();
                        bBinForm = (byte[])dtModelProductFormulaSRC.Rows[0][3];
                        iModelProductFormulaIDTarg = iModelProductFormulaIDTarg + 1;


                        phdAdoTarget.clearParameters();
                        phdAdoTarget.AddInputParameter("inModelProductFormulaId", iModelProductFormulaIDTarg);
                        phdAdoTarget.AddInputParameter("inModelPhaseConfigProductsId", iMdlPhsConfigProdsIDTRG);
                        phdAdoTarget.AddInputParameter("inXMLForm", sXMLForm);
                        phdAdoTarget.AddInputParameter("inBinForm", bBinForm);
                        phdAdoTarget.AddOutputParameter<int>("outAutoId");


                        phdAdoTarget.ExecuteNonQueryOut("dbo.Upsert_ModelProductFormula", CommandType.StoredProcedure,
                         phdAdoTarget.Command.Parameters.Count - 1);

                        // Together with the increment before the upsert, this is what makes the
                        // formula ID rise by two per row.
                        iModelProductFormulaIDTarg = iModelProductFormulaIDTarg + 1;
                    }

                    return 1;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_ModelProductFormula() in Add_PhasConfig_PhasConfigProd().", ex);
            }
        }

        /// <summary>
        /// Reports whether two product rows' formulas differ, comparing their text forms. The
        /// source text is built with the CaseEco passed in and the target text with
        /// CaseEco.Instance, so each ID is read through its own side's engine.
        /// </summary>
        public static bool CheckIf_ModelProductFormula_IsDifferent
        (string sMdlPhaseConfigProdIDSRC, string sMdlPhaseConfigProdIDTRG, CaseEco caseEcoDynInstTSRC)
        {
            int iMdlPhsConfigProdIDSRC = 0;
            int iMdlPhsConfigProdIDTRG = 0;
            string sTextFormatSRC;
            string sTextFormatTRG;

            try
            {
                // Both IDs arrive as strings; a non-numeric or empty value throws FormatException,
                // which is wrapped below.
                iMdlPhsConfigProdIDSRC = Convert.ToInt32(sMdlPhaseConfigProdIDSRC);
                iMdlPhsConfigProdIDTRG = Convert.ToInt32(sMdlPhaseConfigProdIDTRG);

                sTextFormatSRC = MergeCorporateDataCls.Get_FormulainTextFormat(caseEcoDynInstTSRC, iMdlPhsConfigProdIDSRC);
                sTextFormatTRG = MergeCorporateDataCls.Get_FormulainTextFormat(CaseEco.Instance, iMdlPhsConfigProdIDTRG);


                // string.Compare is case-sensitive and uses the current culture. Two null texts
                // compare equal and give false, while a null text against a non-null one gives
                // true.
                if (string.Compare(sTextFormatSRC, sTextFormatTRG) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Checkif_ModelProductFormula_IsDifferent() in Add_PhasConfig_PhasConfigProd().", ex);
            }
        }


        /// <summary>
        /// Copies the products of one source configuration onto the target configuration
        /// sModelPhaseConfigIdTRG, mapping CorpProductIds by label through the two product tables
        /// passed in, with one bulk insert. If any row was inserted, it then calls
        /// Add_ModelProductFormula, which works from PhdMerge.TempMergeCorp_ModelPhaseConfig rather
        /// than from the rows built here. Returns 1 in every non-failing case.
        /// </summary>
        public static int Add_PhaseConfigProducts(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sPhsConfigIDSRC, string sModelPhaseConfigIdTRG,
          DataTable dtCorpProductSRC, DataTable dtCorpProductTRG)
        {

            string sSqlCmd = "";
            string sCorpProdIDTRG;
            string sColIDSRC;
            string sColIDTRG;
            string sMdlPhaseConfigIdSRC;
            string sProjectionBasis;
            string sHistoryBasis;
            string sNewMdlPhaseConfigProdColIDTRG;

            int iModelPhaseConfigProdMaxID;


            try
            {
                DataTable dt_MdlPhsConfigProd = new DataTable();
                // This query has no prefix and runs on the source connection, so the products come
                // from that connection's own database.
                sSqlCmd = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis from  Model.PhaseConfigProducts where " +
                " ModelPhaseConfigurationId = '" + sPhsConfigIDSRC + "';";

                dt_MdlPhsConfigProd = phdAdoSource.LoadDataTable(sSqlCmd, "Model.PhaseConfigProducts");
                string[,] sArrMdlPhsConfigProdIDsSRCTRG = new string[dt_MdlPhsConfigProd.Rows.Count, 3];




                if (dt_MdlPhsConfigProd.Rows.Count > 0)
                {
                    // The in-memory rows follow the target table's column order for the bulk
                    // insert, with IsPublished and IsRequired set to 0.
                    DataTable dtMdlPhsConfigProdclNew = new DataTable();
                    dtMdlPhsConfigProdclNew.Columns.Add("ModelPhaseConfigProductsId", typeof(System.Int32));
                    dtMdlPhsConfigProdclNew.Columns.Add("ModelPhaseConfigurationId", typeof(System.Int32));
                    dtMdlPhsConfigProdclNew.Columns.Add("CorpProductId", typeof(System.Int32));
                    dtMdlPhsConfigProdclNew.Columns.Add("IsPublished", typeof(System.Int32));
                    dtMdlPhsConfigProdclNew.Columns.Add("IsRequired", typeof(System.Int32));
                    dtMdlPhsConfigProdclNew.Columns.Add("ProjectionBasis", typeof(System.Int32));
                    dtMdlPhsConfigProdclNew.Columns.Add("HistoryBasis", typeof(System.Int32));

                    // This is the explicit ModelPhaseConfigProductsId of the first bulk row, and
                    // it rises for each source row.
                    iModelPhaseConfigProdMaxID = MergeCorporateDataCls.Get_MaxIDfromTable("ModelPhaseConfigProductsId",
                                  "Model.PhaseConfigProducts", phdAdoTarget);

                    int iRowCounter2 = 0;
                    foreach (DataRow dr in dt_MdlPhsConfigProd.Rows)
                    {

                        sMdlPhaseConfigIdSRC = dt_MdlPhsConfigProd.Rows[iRowCounter2][0].ToString();



                        
                        sColIDSRC = dt_MdlPhsConfigProd.Rows[iRowCounter2][2].ToString();
                        // Despite its name, sColIDTRG holds the source product label found from
                        // the source CorpProductId; the next lookup turns that label into the
                        // target CorpProductId.
                        sColIDTRG = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProductSRC, sColIDSRC.TrimEnd(), 0, 1);


                        sCorpProdIDTRG = MergeCorporateDataCls.Get_FilteredColVal(dtCorpProductTRG, sColIDTRG.TrimEnd(), 1, 0);



                        sProjectionBasis = dt_MdlPhsConfigProd.Rows[iRowCounter2][3].ToString();
                        sHistoryBasis = dt_MdlPhsConfigProd.Rows[iRowCounter2][4].ToString();




                        // Products whose label the target lacks are left out of the bulk insert.
                        if (!string.IsNullOrEmpty(sCorpProdIDTRG))
                        {
                            dtMdlPhsConfigProdclNew.Rows.Add(iModelPhaseConfigProdMaxID, sModelPhaseConfigIdTRG, sCorpProdIDTRG, 0, 0, sProjectionBasis, sHistoryBasis);
                        }






                        sNewMdlPhaseConfigProdColIDTRG = iModelPhaseConfigProdMaxID.ToString();
                        sArrMdlPhsConfigProdIDsSRCTRG[iRowCounter2, 0] = sMdlPhaseConfigIdSRC;
                        sArrMdlPhsConfigProdIDsSRCTRG[iRowCounter2, 1] = sNewMdlPhaseConfigProdColIDTRG;

                        // Advances for every source row, kept or not, so three source rows with
                        // the middle one unmatched get IDs M and M+2.
                        iModelPhaseConfigProdMaxID = iModelPhaseConfigProdMaxID + 1;
                        iRowCounter2 = iRowCounter2 + 1;


                    }


                    // With no matched products, nothing is inserted and no formulas are copied.
                    if (dtMdlPhsConfigProdclNew.Rows.Count > 0)
                    {
                        phdAdoTarget.bulkInsert("Model.PhaseConfigProducts", dtMdlPhsConfigProdclNew, false);


                        Add_ModelProductFormula(phdAdoSource, phdAdoTarget);
                        return 1;
                    }
                    else
                    {
                        return 1;
                    }


                }
                else
                {
                    return 1;
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_PhaseConfigProducts() in Add_PhasConfig_PhasConfigProd().", ex);
            }


        }


        #endregion  END for merging ModelPhaseConfigProducts Table
        // End Region for merging ModelPhaseConfigProducts Table

        public static MergeCorporateTableCls<ModelPhaseConfigurationStruc> Instance
            (MergeCls parentMergeCls, string sourceDalLabel, string targetDalLabel)
        {
            // The match keys are registered with the parent under
            // MergeTableEnum.ModelPhaseConfiguration, and the same instance is given to the merger
            // built below.
            ModelPhaseConfigurationMatchKeysClass matchKeyInstance = new ModelPhaseConfigurationMatchKeysClass(parentMergeCls);
            parentMergeCls.AddMatchingKeys(MergeTableEnum.ModelPhaseConfiguration, matchKeyInstance);

            // The source reader is always a new instance bound to sourceDalLabel.
            IGetAll<ModelPhaseConfigurationStruc> srcGetAll =
                ModelPhaseConfigurationClass.ModelPhaseConfigurationClassNewInstance(sourceDalLabel);
            IGetAll<ModelPhaseConfigurationStruc> trgGetAll = null;
            // For the default DAL the shared ModelPhaseConfigurationClassInstance reads the
            // target. Any other label gets its own instance wired to the parent's
            // MergeTargetIPhdAdo, so reads go through the merge's target connection.
            if (targetDalLabel == phdSqlDalCl.DefaultDal)
            {
                trgGetAll = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance;
            }
            else
            {
                ModelPhaseConfigurationClass targetInstance =
                    ModelPhaseConfigurationClass.ModelPhaseConfigurationClassNewInstance(targetDalLabel);
                targetInstance.PhdAdoClass = parentMergeCls.MergeTargetIPhdAdo;
                trgGetAll = targetInstance;
            }
            // Builds the merger from the source reader, the target reader, a
            // ModelPhaseConfigurationMergeComparer and the registered match keys, and returns it
            // without running it.
            MergeCorporateTableCls<ModelPhaseConfigurationStruc> srcMergeCorporate = new MergeCorporateTableCls<ModelPhaseConfigurationStruc>(
               parentMergeCls, srcGetAll, trgGetAll, new ModelPhaseConfigurationMergeComparer(),
               matchKeyInstance);
            return srcMergeCorporate;
        }

        // doubles single quotes so a text value can be placed in a SQL string literal
        private static string EscapeSqlLiteral(string sValue)
        {
            // Null is returned as null; when concatenated into a SQL string, C# treats it as empty
            // text.
            if (sValue == null)
            {
                return null;
            }
            // Doubling each single quote keeps the value inside its SQL literal: Gas 'A' becomes
            // Gas ''A'', which SQL Server reads back as Gas 'A'.
            return sValue.Replace("'", "''");
        }
    }
}
