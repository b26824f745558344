/*
 * Merges corporate purpose data from a source database into the target. Purpose models go through
 * the PhdMerge.Corp_UpsertPurposeModel procedure, and purpose investments and their tangibles go
 * through ad hoc SQL and bulk inserts. Add_CorpPurposeInvetsment assigns new target ids and
 * translates category ids by matching Labels. It records each new source/target id pair in the
 * Corp.MergeCorp_PurposeInvestmentId work table. Add_CorpPurposeTangibles reads that table, so it
 * must run afterwards, and it drops the work tables once it has inserted rows. Instance builds the
 * IMatchKeys-based merge object for Corp.PurposeModel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Tbm;

namespace PRIVARA.Merge
{
    public static class MergeCorpPurposeModelCls
    {

        /// <summary>
        /// Passes the source database name to the procedure as srcDB and returns the row count
        /// ExecuteNonQuery reports; any failure is rethrown, wrapped with the procedure name.
        /// </summary>
        public static int Add_CorpPurposeModel(string sSrcDB,IPhdAdo phdAdo)
        {
            try
            {

                phdAdo.clearParameters();
                phdAdo.AddInputParameter<String>("srcDB", sSrcDB);
                phdAdo.CmdText = "PhdMerge.Corp_UpsertPurposeModel";
                phdAdo.CmdType = CommandType.StoredProcedure;
                int count = phdAdo.ExecuteNonQuery();

                return count;
            }
            catch (Exception e)
            {
                throw new Exception("Error in SP PhdMerge.Corp_UpsertPurposeModel in Add_CorpPurposeModel.",e);
            }

        }


        /// <summary>
        /// sSourceServerDBName is concatenated directly in front of each schema-qualified table
        /// name, so it must already end with the separator the server expects. Success always
        /// returns 1, regardless of how many rows were added.
        /// </summary>
        public static int Add_CorpPurposeInvetsment(string sSourceServerDBName,IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
        {
            try
            {
                List<object> lstPIIDs = new List<object>();
                List<object> lstCashTemplateId = new List<object>();
                int MaxExistingPurposeInvestmentId, MaxNewPurposeInvestmentId;
                string sSQL, PurposeInvestmentId, ModelCashTemplateId, InvestmentCatId, ExistingInvestCatId, ExistingPIId;

                DataTable dtSourcePurposeInvestment = new DataTable();
                sSQL = "SELECT * FROM " + sSourceServerDBName + "Corp.PurposeInvestment;";
                dtSourcePurposeInvestment = phdAdoSource.LoadDataTable(sSQL, "Corp.PurposeInvestment");
   
                //Get the PurposeInvestmentId of existing record
                MaxExistingPurposeInvestmentId = 0;
                // The counter is set one below this value and incremented before each row, so the
                // first source row gets exactly the returned value. Example: if 100 is returned
                // and there are three source rows, the ids are 100, 101 and 102.
                MaxExistingPurposeInvestmentId = MergeCorporateDataCls.Get_MaxIDfromTable("PurposeInvestmentId", "Corp.PurposeInvestment", phdAdoTarget);

                DataTable dtExistingModelCashTemplate = new DataTable();
                dtExistingModelCashTemplate = Get_DataTable(dtExistingModelCashTemplate, "Cases.FiscalModels", phdAdoTarget);


                DataTable dtSourceInvestCat = new DataTable();
                sSQL = "SELECT InvestmentCatId,Label FROM " + sSourceServerDBName + "Corp.InvestmentCat;";
                dtSourceInvestCat = phdAdoSource.LoadDataTable(sSQL, "Corp.InvestmentCat");

                DataTable dtExistingInvestCat = new DataTable();
                dtExistingInvestCat = phdAdoTarget.LoadDataTable(sSQL, "Corp.InvestmentCat");

                // Recreates the id-map work table empty on each run, discarding pairs left from an
                // earlier run; Add_CorpPurposeTangibles reads it later.
                sSQL = "IF OBJECT_ID(N'Corp.MergeCorp_PurposeInvestmentId', N'U') IS NOT NULL DROP TABLE Corp.MergeCorp_PurposeInvestmentId CREATE TABLE Corp.MergeCorp_PurposeInvestmentId(SourceInvestmentId [int], TargetInvestmentId [int]); ";
                phdAdoTarget.ExecuteNonQuery(sSQL);


                //Get InvestmentCatId for exixting records
                DataTable dtExistingInvestCatId = new DataTable();
                sSQL = "SELECT InvestmentCatId,Label FROM Corp.InvestmentCat;";
                // Target categories with their Labels, the key used to translate source
                // InvestmentCatId values below.
                dtExistingInvestCatId = phdAdoTarget.LoadDataTable(sSQL, "Corp.InvestmentCat");
              

                // Rows to bulk insert, one for each source investment that has no counterpart in
                // the target.
                DataTable dtNewTargetCases_FiscalyModels = new DataTable();
            
                dtNewTargetCases_FiscalyModels.Columns.Add("PurposeInvestmentId", typeof(int));
                dtNewTargetCases_FiscalyModels.Columns.Add("ModelCashTemplatelId", typeof(int));
                dtNewTargetCases_FiscalyModels.Columns.Add("InvestmentCatId", typeof(int));
                int Index;
                Index = 0;
                MaxExistingPurposeInvestmentId = MaxExistingPurposeInvestmentId - 1;
                if (dtSourcePurposeInvestment.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtSourcePurposeInvestment.Rows)
                    {
                        // The counter advances for every source row, including rows that already
                        // exist in the target, so the assigned ids can have gaps.
                        MaxExistingPurposeInvestmentId = MaxExistingPurposeInvestmentId + 1;
                        MaxNewPurposeInvestmentId = MaxExistingPurposeInvestmentId;
                        PurposeInvestmentId = MaxNewPurposeInvestmentId.ToString();

                        // Columns are read by position (1 as ModelCashTemplateId, 2 as
                        // InvestmentCatId), and Index follows the same row as dr.
                        ModelCashTemplateId = dtSourcePurposeInvestment.Rows[Index][1].ToString();
                        InvestmentCatId = dtSourcePurposeInvestment.Rows[Index][2].ToString();
                        //Get the Label for Corp.InvestmentCat table by searching InvestmentCatILId
                        ExistingInvestCatId = Get_FilteredColVal(dtSourceInvestCat, InvestmentCatId, 0, 1);
                        // Get the Exixting Investment Id  by searching the Label
                        ExistingInvestCatId = Get_FilteredColVal(dtExistingInvestCatId, ExistingInvestCatId, 1, 0);

                        // The category id is translated from source id to Label to target id. If
                        // either lookup fails, Get_FilteredColVal passes the value through
                        // unchanged, so an unmatched source id is used as is. If a target row
                        // already has the same template and category, the source row is not added.
                        sSQL = "Select PurposeInvestmentId from Corp.PurposeInvestment where ModelCashTemplateId = '" + EscapeSqlLiteral(ModelCashTemplateId) + "' AND InvestmentCatId = '" + EscapeSqlLiteral(ExistingInvestCatId) + "';";
                        ExistingPIId = "";
                        ExistingPIId = Get_ValuefromTable(sSQL, phdAdoTarget);

                        // Only new rows get a work-table pair; a skipped row leaves no mapping, so
                        // its tangibles are not copied later.
                        if (String.IsNullOrEmpty(ExistingPIId))
                        {
                            // Each pair is written by its own statement as it is found, before the
                            // investments themselves are bulk inserted.
                            sSQL = "Insert into Corp.MergeCorp_PurposeInvestmentId (SourceInvestmentId, TargetInvestmentId) Values('" + EscapeSqlLiteral(dr[0].ToString()) + "',  '" + EscapeSqlLiteral(PurposeInvestmentId) + "');";
                            phdAdoTarget.ExecuteNonQuery(sSQL);


                            dtNewTargetCases_FiscalyModels.Rows.Add(PurposeInvestmentId, ModelCashTemplateId, ExistingInvestCatId);                        
                          

                        }                      

                        Index = Index + 1;

                    }
                }

                if (dtNewTargetCases_FiscalyModels.Rows.Count > 0)
                {
                    // One bulk insert for all new investments, carrying the ids chosen above.
                    phdAdoTarget.bulkInsert("Corp.PurposeInvestment", dtNewTargetCases_FiscalyModels, false);
                }

                return 1;

            }
            catch (Exception e)
            {
                throw new Exception("Error in Add_CorpPurposeInvetsment().",e);
            }
        }

        /// <summary>
        /// Expects Corp.MergeCorp_PurposeInvestmentId to exist, as created by
        /// Add_CorpPurposeInvetsment; returns 1 whether or not anything was inserted.
        /// </summary>
        public static int Add_CorpPurposeTangibles(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
        {
            try
            {
                string sPIIDs, sSQL, Id, PurposeInvestmentId, PurposeModelId, TangModelDepreciationId, InTangModelDepreciationId;
                string ExistingInvestCatIds, ExistingPMIds, ExistingMDIds, ExistingInTangMDIds;
                List<object> lstPIIDs = new List<object>();
                List<object> lstExistingInvestCatIds = new List<object>();
                DataTable dtExistingPI = new DataTable();


                //Get Existing PurposeInvestmentId         
                dtExistingPI = Get_DataTable(dtExistingPI, "Corp.MergeCorp_PurposeInvestmentId", phdAdoTarget);
                // In each work-table row, column 0 is the source investment id and column 1 the
                // target id assigned to it.
                foreach (DataRow dr in dtExistingPI.Rows)
                {
                    lstPIIDs.Add(dr[0]);
                    lstExistingInvestCatIds.Add(dr[1]);
                }
                // Purpose models and depreciation models are matched between the two databases by
                // Label, the same way categories are.
                DataTable dtSourcePMIds = new DataTable();
                sSQL = "SELECT PurposeModelId,Label FROM " + sSourceServerDBName + "Corp.PurposeModel;";
                dtSourcePMIds = phdAdoSource.LoadDataTable(sSQL, "Corp.PurposeModel");


                DataTable dtExistingPMIds = new DataTable();
                sSQL = "SELECT PurposeModelId,Label FROM Corp.PurposeModel;";
                dtExistingPMIds = phdAdoTarget.LoadDataTable(sSQL, "Corp.PurposeModel");


                DataTable dtSourceMDIds = new DataTable();
                sSQL = "SELECT ModelDepreciationId,Label FROM " + sSourceServerDBName + "Model.Depreciation;";
                dtSourceMDIds = phdAdoSource.LoadDataTable(sSQL, "Model.Depreciation");


                DataTable dtExistingMDIds = new DataTable();
                sSQL = "SELECT ModelDepreciationId,Label FROM Model.Depreciation;";
                dtExistingMDIds = phdAdoTarget.LoadDataTable(sSQL, "Model.Depreciation");
              


               sPIIDs = "";
                // An empty id map means no investment was added, so no tangibles are read; this
                // guard also keeps SeparateValueswithComma from receiving an empty list.
                if (lstPIIDs.Count > 0)
                {
                    sPIIDs = SeparateValueswithComma(lstPIIDs);
                    ExistingInvestCatIds = SeparateValueswithComma(lstExistingInvestCatIds);

                    // Fetches only tangibles of newly added investments, using an IN list such as
                    // (12,15,20).
                    sSQL = "SELECT * FROM " + sSourceServerDBName + "Corp.PurposeTangibles WHERE PurposeInvestmentId in (" + sPIIDs + ");";
                    DataTable dtSourcePurposeTangibles = new DataTable();
                    dtSourcePurposeTangibles = phdAdoSource.LoadDataTable(sSQL, "Corp.PurposeTangibles");


                    DataTable dtTargetPurposeTangibles = new DataTable();                   
                    dtTargetPurposeTangibles.Columns.Add("PurposeInvestmentId", typeof(int));
                    dtTargetPurposeTangibles.Columns.Add("PurposeModelId", typeof(int));
                    dtTargetPurposeTangibles.Columns.Add("TangModelDepreciationId", typeof(int));
                    dtTargetPurposeTangibles.Columns.Add("InTangModelDepreciationId", typeof(int));

                    PurposeInvestmentId = TangModelDepreciationId = InTangModelDepreciationId = PurposeModelId = ExistingInvestCatIds = ExistingPMIds = ExistingMDIds = ExistingInTangMDIds = "";
                    if (dtSourcePurposeTangibles.Rows.Count>0)
                    {
                        Id = PurposeInvestmentId = TangModelDepreciationId = InTangModelDepreciationId = PurposeModelId = "";

                        for (int index = 0; index < dtSourcePurposeTangibles.Rows.Count; index++)
                        {

                            // Columns are read by position: 0 is the investment, 1 the purpose
                            // model, and 2 and 3 the tangible and intangible depreciation ids.
                            PurposeInvestmentId = dtSourcePurposeTangibles.Rows[index][0].ToString();
                            // Maps the source investment id to its target id through the work
                            // table.
                            ExistingInvestCatIds = Get_FilteredColVal(dtExistingPI, PurposeInvestmentId, 0, 1);


                            PurposeModelId = dtSourcePurposeTangibles.Rows[index][1].ToString();
                            ExistingPMIds = Get_FilteredColVal(dtSourcePMIds, PurposeModelId, 0, 1);
                            ExistingPMIds = Get_FilteredColVal(dtExistingPMIds, ExistingPMIds, 1, 0);

                            TangModelDepreciationId = dtSourcePurposeTangibles.Rows[index][2].ToString();
                            // Id holds the intermediate Label for each depreciation lookup.
                            Id = Get_FilteredColVal(dtSourceMDIds, TangModelDepreciationId, 0, 1);
                            ExistingMDIds = Get_FilteredColVal(dtExistingMDIds, Id, 1, 0);

                            InTangModelDepreciationId = dtSourcePurposeTangibles.Rows[index][3].ToString();
                            Id = Get_FilteredColVal(dtSourceMDIds, InTangModelDepreciationId, 0, 1);
                            ExistingInTangMDIds = Get_FilteredColVal(dtExistingMDIds, Id, 1, 0);

                            // A target row that already has all four translated ids is not added
                            // again.
                            sSQL = "Select PurposeInvestmentId from  Corp.PurposeTangibles  where  PurposeInvestmentId = '" + EscapeSqlLiteral(ExistingInvestCatIds) + "' AND PurposeModelId = '" + EscapeSqlLiteral(ExistingPMIds) + "' AND TangModelDepreciationId = '" + EscapeSqlLiteral(ExistingMDIds) + "' AND InTangModelDepreciationId = '" + EscapeSqlLiteral(ExistingInTangMDIds) + "';";

                            if (String.IsNullOrEmpty(Get_ValuefromTable(sSQL, phdAdoTarget)))
                            {
                                dtTargetPurposeTangibles.Rows.Add(ExistingInvestCatIds, ExistingPMIds, ExistingMDIds, ExistingInTangMDIds);


                                ExistingInvestCatIds = ExistingPMIds = ExistingMDIds = ExistingInTangMDIds = InTangModelDepreciationId = PurposeInvestmentId = TangModelDepreciationId = PurposeModelId = "";

                            }
                        }

                    }
                    if (dtTargetPurposeTangibles.Rows.Count > 0)
                    {
                        phdAdoTarget.bulkInsert("Corp.PurposeTangibles", dtTargetPurposeTangibles, false);

                        // The work tables are dropped only when tangibles were inserted; otherwise
                        // Corp.MergeCorp_PurposeInvestmentId remains in the target.
                        DropTangibleWorkTables();
                    }


                    return 1;
                }
                else
                {
                    return 1;
                }


            }

            catch (Exception e)

            {
                throw new Exception("Error in Add_CorpPurposeTangibles().",e);
            }
        }



        /// <summary>
        /// Returns the first column of the first row with trailing spaces removed, or an empty
        /// string when the query returns no rows; callers treat the empty result as no match.
        /// </summary>
        public static string Get_ValuefromTable(string sSQL, IPhdAdo phdAdo)
        {
            try
            {
                String sVal = "";
                DataTable dtPM = phdAdo.LoadDataTable(sSQL, "");
                if (dtPM.Rows.Count > 0)
                {
                    sVal = dtPM.Rows[0][0].ToString();
                    return (sVal.TrimEnd());
                }
                else
                    return sVal;
            }
                catch (Exception e)
            {
                throw new Exception("Error in Get_ValuefromTable() in Add_CorpInvestType.",e);
            }
        }

        /// <summary>
        /// Example: [3, 8] builds "3,8," and the last character is removed, giving "3,8". An empty
        /// list makes Remove(-1) throw, and that exception is rethrown wrapped.
        /// </summary>
        public static string SeparateValueswithComma(List<object> oLstVals)
        {

            int tempLength;
            String sCommaSeparatedVals = "";
            try
            {
                for (int index = 0; index < oLstVals.Count; index++)
                {
                    sCommaSeparatedVals = sCommaSeparatedVals + oLstVals[index].ToString() + ",";
                }
                tempLength = sCommaSeparatedVals.Length;
                sCommaSeparatedVals = sCommaSeparatedVals.Remove((tempLength - 1));

                return sCommaSeparatedVals;
            }
            catch (Exception caught)
            {
                throw new Exception("Error in SeparateValueswithComma() in Add_CorpPurposeTangibles().",caught);
            }
        }


        /// <summary>
        /// Creates its own IPhdAdo through phdSqlDalCl.CreatePhdSqlDal(true). It checks each of the
        /// five merge work tables by object_id in sysobjects and drops only those that exist, so a
        /// missing table raises no error.
        /// </summary>
        public static void DropTangibleWorkTables()
        {
            try
            {
                IPhdAdo phdAdo = phdSqlDalCl.CreatePhdSqlDal(true);
                phdAdo.openConnection();
                string sSQL;
                string sObjectName = sSQL = "";

               sSQL = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_PurposeModel]')";
                if (phdAdo.ExecuterScalar<int>(sSQL, CommandType.Text) > 0)
                {
                    sObjectName = "Corp.MergeCorp_PurposeModel";
                    sSQL = "Drop Table " + sObjectName;
                    phdAdo.ExecuteNonQuery(sSQL);

                }

                sSQL = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_ReportCategory]')";
                if (phdAdo.ExecuterScalar<int>(sSQL, CommandType.Text) > 0)
                {
                    sObjectName = "Corp.MergeCorp_ReportCategory";
                    sSQL = "Drop Table " + sObjectName;
                    phdAdo.ExecuteNonQuery(sSQL);
                }

                sSQL = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_PurposeInvestmentId]')";
                if (phdAdo.ExecuterScalar<int>(sSQL, CommandType.Text) > 0)
                {
                    sObjectName = "Corp.MergeCorp_PurposeInvestmentId";
                    sSQL = "Drop Table " + sObjectName;
                    phdAdo.ExecuteNonQuery(sSQL);
                }

                sSQL = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_ModelDepreciation]')";
                if (phdAdo.ExecuterScalar<int>(sSQL, CommandType.Text) > 0)
                {
                    sObjectName = "Corp.MergeCorp_ModelDepreciation";
                    sSQL = "Drop Table " + sObjectName;
                    phdAdo.ExecuteNonQuery(sSQL);
                }
                sSQL = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_InvestmentCatId]')";
                if (phdAdo.ExecuterScalar<int>(sSQL, CommandType.Text) > 0)
                {
                    sObjectName = "Corp.MergeCorp_InvestmentCatId";
                    sSQL = "Drop Table " + sObjectName;
                    phdAdo.ExecuteNonQuery(sSQL);
                }
            }
            catch (Exception caught)
            { 
                throw new Exception("Error in DropTangibleWorkTables() in Add_CorpPurposeTangibles().",caught);
            }
         }

        /// <summary>
        /// Linear search that compares text forms with trailing spaces trimmed and returns the
        /// trimmed result-column value of the first hit. When nothing matches, or the table is
        /// empty, the search value comes back unchanged. Example: for rows (5, Land) and (7,
        /// Plant), searching column 0 for "7" gives "Plant", while "9" gives "9".
        /// </summary>
        public static string Get_FilteredColVal(DataTable  objDtTable,String sColVal, int iIndxSrch, int  iIndxResult)
        {
            try
            {
                if (objDtTable.Rows.Count > 0)
                {
                    for (int index = 0; index < objDtTable.Rows.Count; index++)
                    {
                        if (objDtTable.Rows[index][iIndxSrch].ToString().TrimEnd() == sColVal.TrimEnd())
                        {
                            return objDtTable.Rows[index][iIndxResult].ToString().TrimEnd();
                        }
                    }

                    return sColVal;

                }

                return sColVal;
            }
            catch (Exception e)
            {
                throw new Exception("Error in Get_FilteredColVal() in Add_CorpPurposeTangibles().",e);
            }
        }

        /// <summary>
        /// The table argument is replaced, not filled, by the result of a SELECT * on sTblName.
        /// </summary>
        public static DataTable Get_DataTable(DataTable objDtTable, String sTblName, IPhdAdo phdAdo)
        {
            try
            {
                String sSQL="";

                sSQL = "Select * from " + sTblName + ";";
                objDtTable = phdAdo.LoadDataTable(sSQL, sTblName);

                return objDtTable;
            }

            catch (Exception e)
            {
                throw new Exception("Error in Get_DataTable() in Add_CorpPurposeTangibles().",e);
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal (a'b becomes
        /// a''b); null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return (value == null) ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// The match keys are registered with the parent under CorpPurposeModel before the table
        /// object is built, so other tables' match keys can reach them through GetIMatchKeysObject.
        /// </summary>
        public static MergeCorporateTableCls<CorpPurposeModelStruc> Instance(MergeCls parentMergeCls, string sourceDalLabel, string targetDalLabel)
        {
            CorpPurposeModelMatchKeysClass classToPassForMatchKeys = new CorpPurposeModelMatchKeysClass(parentMergeCls);
            parentMergeCls.AddMatchingKeys(MergeTableEnum.CorpPurposeModel, classToPassForMatchKeys);

            IGetAll<CorpPurposeModelStruc> sourceDal = CorpPurposeModelClass.CorpPurposeModelClassNewInstance(sourceDalLabel);
            IGetAll<CorpPurposeModelStruc> targetDal = null;

            // The default label reuses the shared target DAL instance; any other label gets a new
            // instance bound to the parent's target connection.
            if (targetDalLabel == phdSqlDalCl.DefaultDal)
            {
                targetDal = CorpPurposeModelClass.CorpPurposeModelClassInstance;
            }
            else
            {
                CorpPurposeModelClass classObj = CorpPurposeModelClass.CorpPurposeModelClassNewInstance(targetDalLabel);
                classObj.PhdAdoClass = parentMergeCls.MergeTargetIPhdAdo;
                targetDal = classObj;
            }

            // Both DALs load rows without child records.
            sourceDal.WithChildren = false;
            targetDal.WithChildren = false;

            MergeCorporateTableCls<CorpPurposeModelStruc> mergeTable = new MergeCorporateTableCls<CorpPurposeModelStruc>(parentMergeCls, sourceDal, targetDal,
                new CorpPurposeModelMergeComparer(), classToPassForMatchKeys);

            return (mergeTable);
        }
    }
}
