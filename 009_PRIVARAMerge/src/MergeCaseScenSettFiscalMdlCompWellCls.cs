/*
 * Copies case-level data from a source database into a target database during a merge, one table
 * family per method: wellbores and completions, test history, multipliers, scenario settings with
 * their kill and start link dates, fiscal models and id-code entries. Most methods rely on
 * PhdMerge.TempMerge_CaseSrcTrgId, which pairs each source case id with a target case id and flags
 * it IsNewCaseAdded 1 or 0, and most run one pass per flag. ExecWellboreCompletion fills
 * PhdMerge.TempMerge_CompletionSrcTrg, which the test-history copy joins on, so it must run first.
 * Several methods report through the shared MergeCls.sMsg_CaseMerge string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Merge
{
   /// <summary>
   /// Holds only static methods and no fields. Each call receives its connections and the source
   /// database prefix as arguments, so the state the methods share is the PhdMerge mapping tables
   /// on the target and the MergeCls.sMsg_CaseMerge message.
   /// </summary>
   public class MergeCaseScenSettFiscalMdlCompWellCls
    {
        //Merge_Cases_Wellbore_Completion_Values
        public static void ExecWellboreCompletion(IPhdAdo phdAdoTRG, string sSourceServerDBName, int addNew)
        {
            // Builds one T-SQL batch and runs it on the target connection. sSourceServerDBName is
            // pasted directly in front of each schema name, so it must end with a dot: for example
            // "SrcDb." turns "cases.Wellbore" into "SrcDb.cases.Wellbore". addNew is inlined as
            // the IsNewCaseAdded filter, 1 for the new-case pass and 0 for the existing-case pass.
            // The batch first deletes target wellbores reached through completions of the mapped
            // target cases. It then creates the completion id mapping table if it is absent and
            // drops mapping rows for the source completions about to be copied again.
            string s = @"DECLARE @srcWellboreId int
                DECLARE @trgWellboreId int
                DECLARE @srcCompletionId int
                DECLARE @trgCompletionId int

                DELETE cw from cases.Wellbore cw
                INNER JOIN cases.Completion cc ON cw.WellboreId = cc.WellboreId
                INNER JOIN phdmerge.TempMerge_CaseSrcTrgId t ON cc.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = " + addNew + @"

                IF OBJECT_ID('PhdMerge.TempMerge_CompletionSrcTrg') IS NULL
                CREATE TABLE PhdMerge.TempMerge_CompletionSrcTrg (CompletionIdTrg int not null, CompletionIdSrc int not null primary key(CompletionIdSrc));

                DELETE cst FROM PhdMerge.TempMerge_CompletionSrcTrg cst
                INNER JOIN " + sSourceServerDBName + @"cases.Completion scc ON cst.CompletionIdSrc = scc.CompletionId
                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scc.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = " + addNew + @"

                DECLARE wellbore_cursor CURSOR FOR
	                SELECT DISTINCT scw.WellboreId
	                FROM " + sSourceServerDBName + @"cases.Wellbore scw
	                INNER JOIN " + sSourceServerDBName + @"Cases.Completion scc ON scw.WellboreId = scc.WellboreId
	                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scc.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = " + addNew + @"

                OPEN wellbore_cursor 
                FETCH NEXT FROM wellbore_cursor INTO @srcWellboreId

                WHILE @@FETCH_STATUS = 0 
                BEGIN 
	                INSERT INTO Cases.Wellbore
	                  (Wellnumber, OriginalPermit, WellboreApi, MTD, MTD_Datum, TVD, TVD_Datum, PBMTD, PBMTD_Datum, PBTVD, PBTVD_Datum, LateralLength,
		                KBElevation, GroundElevation, WellStatus, SpudDate, PluggedDate, SurfaceHoleLatitude, SurfaceHoleLongitude, BottomHoleLatitude,
		                BottomHoleLongitude, Long_Lat_Datum, HoleDirection)
	                SELECT Wellnumber, OriginalPermit, WellboreApi, MTD, MTD_Datum, TVD, TVD_Datum, PBMTD, PBMTD_Datum, PBTVD, PBTVD_Datum,
                      LateralLength, KBElevation, GroundElevation, WellStatus, SpudDate, PluggedDate, SurfaceHoleLatitude, SurfaceHoleLongitude,
	                  BottomHoleLatitude, BottomHoleLongitude, Long_Lat_Datum, HoleDirection
	                FROM " + sSourceServerDBName + @"cases.Wellbore scw
	                where scw.WellboreId = @srcWellboreId;

	                set @trgWellboreId = scope_identity()

	                DECLARE completion_cursor CURSOR FOR
	                SELECT scc.CompletionId
	                FROM " + sSourceServerDBName + @"cases.Completion scc
	                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scc.CaseId = t.CaseCaseIdSrc AND scc.WellboreId = @srcWellboreId AND t.IsNewCaseAdded = " + addNew + @"

	                OPEN completion_cursor 
	                FETCH NEXT FROM completion_cursor INTO @srcCompletionId

	                WHILE @@FETCH_STATUS = 0 
	                BEGIN 
		                INSERT INTO Cases.Completion
		                (CaseId, WellboreId, CompletionAPI, CompletionDate, LowerPerf, UpperPerf, TubingDiameter, FracProppant, ReservoirPressure, ReservoirTemperature)
		                SELECT t.CaseCaseIdTrg, @trgWellboreId, scc.CompletionAPI, scc.CompletionDate, scc.LowerPerf, scc.UpperPerf, scc.TubingDiameter, scc.FracProppant,
			                scc.ReservoirPressure, scc.ReservoirTemperature
		                FROM " + sSourceServerDBName + @"cases.Completion scc
		                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scc.CaseId = t.CaseCaseIdSrc AND scc.CompletionId = @srcCompletionId AND t.IsNewCaseAdded = " + addNew + @"

		                set @trgCompletionId = SCOPE_IDENTITY()

		                INSERT INTO PhdMerge.TempMerge_CompletionSrcTrg (CompletionIdTrg, CompletionIdSrc)
		                VALUES (@trgCompletionId, @srcCompletionId);

		                FETCH NEXT FROM completion_cursor INTO @srcCompletionId
	                END

	                CLOSE completion_cursor
	                DEALLOCATE completion_cursor

	                FETCH NEXT FROM wellbore_cursor INTO @srcWellboreId
                END

                CLOSE wellbore_cursor 
                DEALLOCATE wellbore_cursor";

            // Inside the batch, the outer cursor walks each distinct source wellbore that has a
            // completion in a mapped case. It copies the wellbore row and takes the new id from
            // SCOPE_IDENTITY. An inner cursor then copies that wellbore's completions in mapped
            // cases, swapping in the target case id and the new wellbore id, and records each
            // target/source completion id pair. A wellbore whose completions belong to two mapped
            // cases is copied once because of DISTINCT. The inner cursor is deallocated inside the
            // loop so the same name can be declared again for the next wellbore.
            phdAdoTRG.ExecuteNonQuery(s);
        }

        //Merge_Cases_Wellbore_Completion_Values
        //adds new and existing cases
        public static bool AddUpdateTRG_CasesWellboreCompletion_Values(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG, string sSourceServerDBName,
            bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, string sCorpSrcScenId, string sTRGScenarioId,
                                                        string[,] s2DArr_TmpCaseIDs)
        {
            //Wellbore and Completion
            try
            {
                // New-case pass: runs only when new cases are being added, and copies wellbores
                // and completions for mapping rows flagged IsNewCaseAdded = 1.
                if (bAddorSkipNewCases)
                {
                    ExecWellboreCompletion(phdAdoTRG, sSourceServerDBName, 1);
                }

                // The existing-case pass runs only when the TestData option is selected. If that
                // key is missing, the dictionary indexer throws KeyNotFoundException, which the
                // catch below wraps. Both passes can run in one call, new cases first.
                if (dictSelectedUserCaseAttbs[UIResources.TestData])
                {
                    ExecWellboreCompletion(phdAdoTRG, sSourceServerDBName, 0);
                }

                // Returns true whenever neither pass throws, including when both flags are off and
                // nothing ran.
                return true;
            }
            catch (Exception ex)
            {
                // The message embeds the full text of the inner exception and also wraps it, so
                // callers that log only Message still see the cause.
                throw new Exception("Error in AddUpdateTRG_CasesWellboreCompletion_Values()." + ex, ex);
            }
        }



        //New Well 
        public static bool Add_NewWellboreValues(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG, string sSourceServerDBName, string sSRCWellboreId)
        {
            // Copies one source wellbore row into the target Cases.Wellbore with literal SQL,
            // outside the mapping tables used by ExecWellboreCompletion. Nothing here records the
            // new wellbore id.
            string s_Query;
            int i_dtrows = 0;
            try
            {
                // Reads the source wellbore by id through the source connection. The id is placed
                // inside single quotes with embedded quotes doubled, and a null id is turned into
                // an empty string before quoting.
                s_Query = "Select SrcCsWlbr.WellboreId,SrcCsWlbr.Wellnumber,SrcCsWlbr.OriginalPermit,SrcCsWlbr.WellboreApi,SrcCsWlbr.MTD,SrcCsWlbr.MTD_Datum,SrcCsWlbr.TVD,SrcCsWlbr.TVD_Datum,SrcCsWlbr.PBMTD,SrcCsWlbr.PBMTD_Datum,SrcCsWlbr.PBTVD,SrcCsWlbr.PBTVD_Datum,SrcCsWlbr.LateralLength,SrcCsWlbr.KBElevation,SrcCsWlbr.GroundElevation,SrcCsWlbr.WellStatus,SrcCsWlbr.SpudDate,SrcCsWlbr.PluggedDate,SrcCsWlbr.SurfaceHoleLatitude,SrcCsWlbr.SurfaceHoleLongitude,SrcCsWlbr.BottomHoleLatitude,SrcCsWlbr.BottomHoleLongitude,SrcCsWlbr.Long_Lat_Datum,SrcCsWlbr.HoleDirection From " + sSourceServerDBName + "Cases.Wellbore SrcCsWlbr Where WellboreId = '" + (sSRCWellboreId ?? "").Replace("'", "''") + "'";
                DataTable dt = new DataTable();
                dt = phdAdoSRC.LoadDataTable(s_Query, "Cases.Wellbore");
                // When no row matches, nothing is inserted and the method still returns true.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Columns are read by position in select-list order. Index 0 is
                        // WellboreId, which is not copied, then 1 Wellnumber through 23
                        // HoleDirection. TrimEnd strips trailing padding, and a DBNull cell turns
                        // into an empty string.
                        var s_WellNumber = dt.Rows[i_dtrows][1].ToString().TrimEnd();
                        var s_OriginalPermit = dt.Rows[i_dtrows][2].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_OriginalPermit))
                        {
                            // Empty values get "0" so the concatenated INSERT never has an empty
                            // slot. For example, a NULL OriginalPermit reads as "" and is stored
                            // as '0'.
                            s_OriginalPermit = "0";
                        }
                        var s_WellboreAPI = dt.Rows[i_dtrows][3].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_WellboreAPI))
                        {
                            s_WellboreAPI = "0";
                        }
                        // MTD through GroundElevation are inlined without quotes, so they must
                        // print as SQL numeric literals. Their "0" default keeps the value list
                        // well formed, giving ",0," instead of ",,".
                        var s_MTD = dt.Rows[i_dtrows][4].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_MTD))
                        {
                            s_MTD = "0";
                        }
                        var s_MTD_Datum = dt.Rows[i_dtrows][5].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_MTD_Datum))
                        {
                            s_MTD_Datum = "0";
                        }
                        var s_TVD = dt.Rows[i_dtrows][6].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_TVD))
                        {
                            s_TVD = "0";
                        }
                        var s_TVD_Datum = dt.Rows[i_dtrows][7].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_TVD_Datum))
                        {
                            s_TVD_Datum = "0";
                        }
                        var s_PBMTD = dt.Rows[i_dtrows][8].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_PBMTD))
                        {
                            s_PBMTD = "0";
                        }
                        var s_PBMTD_Datum = dt.Rows[i_dtrows][9].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_PBMTD_Datum))
                        {
                            s_PBMTD_Datum = "0";
                        }
                        var s_PBTVD = dt.Rows[i_dtrows][10].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_PBTVD))
                        {
                            s_PBTVD = "0";
                        }
                        var s_PBTVD_Datum = dt.Rows[i_dtrows][11].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_PBTVD_Datum))
                        {
                            s_PBTVD_Datum = "0";
                        }
                        var s_LatLength = dt.Rows[i_dtrows][12].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_LatLength))
                        {
                            s_LatLength = "0";
                        }
                        var s_KBelev = dt.Rows[i_dtrows][13].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_KBelev))
                        {
                            s_KBelev = "0";
                        }
                        var s_GrndElev = dt.Rows[i_dtrows][14].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_GrndElev))
                        {
                            s_GrndElev = "0";
                        }
                        // WellStatus also defaults to "0", but it is inserted as a quoted string.
                        var s_WellStatus = dt.Rows[i_dtrows][15].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_WellStatus))
                        {
                            s_WellStatus = "0";
                        }
                        var s_SpudDate = dt.Rows[i_dtrows][16].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_SpudDate))
                        {
                            // Dates default to empty rather than "0". The INSERT turns an empty
                            // date into an unquoted NULL and any other date into a quoted string
                            // that SQL Server converts. The string comes from the value's
                            // ToString, so its format follows the current culture.
                            s_SpudDate = "";
                        }
                        var s_PluggedDate = dt.Rows[i_dtrows][17].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_PluggedDate))
                        {
                            s_PluggedDate = "";
                        }
                        // Coordinates, datum and hole direction default to "0" and are inserted
                        // quoted, leaving SQL Server to convert them to the column types.
                        var s_SurHoleLatitude = dt.Rows[i_dtrows][18].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_SurHoleLatitude))
                        {
                            s_SurHoleLatitude = "0";
                        }
                        var s_SurHoleLongitude = dt.Rows[i_dtrows][19].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_SurHoleLongitude))
                        {
                            s_SurHoleLongitude = "0";
                        }
                        var s_BotHolLatitude = dt.Rows[i_dtrows][20].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_BotHolLatitude))
                        {
                            s_BotHolLatitude = "0";
                        }
                        var s_BotHolLongitude = dt.Rows[i_dtrows][21].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_BotHolLongitude))
                        {
                            s_BotHolLongitude = "0";
                        }
                        var s_LatLongDatum = dt.Rows[i_dtrows][22].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_LatLongDatum))
                        {
                            s_LatLongDatum = "0";
                        }
                        var s_HoleDirection = dt.Rows[i_dtrows][23].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(s_HoleDirection))
                        {
                            s_HoleDirection = "0";
                        }
                        // Builds the INSERT by concatenation. Text columns get single quotes
                        // doubled and numeric columns go in bare. The column list leaves out
                        // WellboreId, as the set-based copy in ExecWellboreCompletion does.
                        s_Query = "Insert into Cases.Wellbore(Wellnumber,OriginalPermit,WellboreApi,MTD,MTD_Datum,TVD,TVD_Datum,PBMTD,PBMTD_Datum,PBTVD,PBTVD_Datum,LateralLength,KBElevation,GroundElevation,WellStatus,SpudDate,PluggedDate,SurfaceHoleLatitude,SurfaceHoleLongitude,BottomHoleLatitude,BottomHoleLongitude,Long_Lat_Datum,HoleDirection) Values('" + s_WellNumber.Replace("'", "''") + "','" + s_OriginalPermit.Replace("'", "''") + "','" + s_WellboreAPI.Replace("'", "''") + "'," + s_MTD + "," + s_MTD_Datum + "," + s_TVD + "," + s_TVD_Datum + ", " + s_PBMTD + "," + s_PBMTD_Datum + "," + s_PBTVD + "," + s_PBTVD_Datum + "," + s_LatLength + "," + s_KBelev + "," + s_GrndElev + ",'" + s_WellStatus.Replace("'", "''") + "'," + (string.IsNullOrEmpty(s_SpudDate) ? "NULL" : "'" + s_SpudDate.Replace("'", "''") + "'") + "," + (string.IsNullOrEmpty(s_PluggedDate) ? "NULL" : "'" + s_PluggedDate.Replace("'", "''") + "'") + ",'" + s_SurHoleLatitude.Replace("'", "''") + "','" + s_SurHoleLongitude.Replace("'", "''") + "','" + s_BotHolLatitude.Replace("'", "''") + "','" + s_BotHolLongitude.Replace("'", "''") + "','" + s_LatLongDatum.Replace("'", "''") + "','" + s_HoleDirection.Replace("'", "''") + "')";
                        // Runs on the target connection while the read used the source connection,
                        // so the two can be different servers.
                        phdAdoTRG.ExecuteNonQuery(s_Query);
                    }
                    i_dtrows = i_dtrows + 1;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Logs through MergeCls.MergeLogger before rethrowing, unlike most methods here,
                // which only wrap and rethrow.
                MergeCls.MergeLogger("Error in Merge Add_NewWellboreValues.", ex);
                throw new Exception("Error in Add_NewWellboreValues()." + ex, ex);
            }
        }



        //Merge_Cases_Wellbore_Completion_TestHistory
        public static bool AddUpdateTRG_Cases_WBCompletion_TestHistory(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG,
            string sSourceServerDBName, bool bAddorSkipNewCases,
            Dictionary<string, bool> dictSelectedUserCaseAttbs, string sCorpSrcScenId,
            string sTRGScenarioId)
        {
            // Replaces target test history for completions of mapped cases with rows from the
            // source, one pass per IsNewCaseAdded flag.
            string s_Query = "";
            try
            {
                // New-case pass: runs only when new cases are being added.
                if (bAddorSkipNewCases) //regular
                {
                    // Deletes target test history for completions of mapped new cases, then copies
                    // the source rows in the same batch. Completion ids are translated through
                    // PhdMerge.TempMerge_CompletionSrcTrg, filled by ExecWellboreCompletion, and
                    // product ids through PhdMerge.TempMergeCorp_CorpProd. Inner joins drop any
                    // source row lacking a completion, case or product mapping. The INSERT names
                    // no columns, so the seven selected values, with a literal 0 third, must line
                    // up with the Cases.TestHistory column order.
                    s_Query = "DELETE cth from Cases.TestHistory cth " +
                        "INNER JOIN Cases.Completion cc ON cc.CompletionId = cth.CompletionId " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cc.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 1 " +

                        "INSERT INTO Cases.TestHistory " +
                        "SELECT cst.CompletionIdTrg, tp.CorpProdIdTrg, 0, TestDate, TestTime, TestValue, TestNote " +
                        "FROM " + sSourceServerDBName + "Cases.TestHistory scth " +
                        "INNER JOIN PhdMerge.TempMerge_CompletionSrcTrg cst ON cst.CompletionIdSrc = scth.CompletionId " +
                        "INNER JOIN " + sSourceServerDBName + "Cases.Completion scc ON scc.CompletionId = scth.CompletionId " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scc.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 1 " +
                        "INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp on scth.CorpProductId = tp.CorpProdIdSrc";
                    // The delete and insert are sent as one batch, so the insert runs only after
                    // the delete has cleared the target rows.
                    phdAdoTRG.ExecuteNonQuery(s_Query);
                }

                // The existing-case pass runs only with the TestData option and repeats the batch
                // with IsNewCaseAdded = 0. A missing key throws KeyNotFoundException.
                if (dictSelectedUserCaseAttbs[UIResources.TestData]) //forced
                {
                    // Same pattern as the new-case batch. For example, a source test row on
                    // completion 40 whose mapping row pairs it with target completion 812 is
                    // inserted under 812, provided its source case is mapped with flag 0.
                    s_Query = "DELETE cth from Cases.TestHistory cth " +
                      "INNER JOIN Cases.Completion cc ON cc.CompletionId = cth.CompletionId " +
                      "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cc.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0 " +

                      "INSERT INTO Cases.TestHistory " +
                        "SELECT cst.CompletionIdTrg, tp.CorpProdIdTrg, 0, TestDate, TestTime, TestValue, TestNote " +
                        "FROM " + sSourceServerDBName + "Cases.TestHistory scth " +
                        "INNER JOIN PhdMerge.TempMerge_CompletionSrcTrg cst ON cst.CompletionIdSrc = scth.CompletionId " +
                        "INNER JOIN " + sSourceServerDBName + "Cases.Completion scc ON scc.CompletionId = scth.CompletionId " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scc.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 0 " +
                        "INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp on scth.CorpProductId = tp.CorpProdIdSrc";
                    phdAdoTRG.ExecuteNonQuery(s_Query);
                }

                // Returns true when neither pass throws, even if no rows were touched.
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in AddUpdateTRG_Cases_WBCompletion_TestHistory()." + ex, ex);
            }
        }



        //Merge_Cases_Multipliers_Volume_Values addnew and exist
        public static bool AddUpdateTRG_Cases_MultipliersVolume_Values(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG,
            string sSourceServerDBName, bool bAddorSkipNewCases,
            string sCorpSrcScenId, string sTRGScenarioId)
        {
            // Builds one batch for a single pass chosen by bAddorSkipNewCases: true filters
            // IsNewCaseAdded = 1, false filters 0. CONTEXT_INFO is set on the session first, so it
            // is in place while the delete and insert run. The delete removes target multipliers
            // only for mapped target cases in scenarios listed as targets in
            // PhdMerge.TempMergeCorp_Scenario. The insert reads source multipliers, translates
            // both scenario and case ids, and drops rows lacking either mapping. Example: source
            // (scenario 3, case 10) with mappings 3→9 and 10→55 lands as (9, 55).
            string s_Query =
                "SET CONTEXT_INFO 0x01010101; " +
                "DELETE cm FROM Cases.Multipliers cm INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON cm.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = " + ((bAddorSkipNewCases) ? "1 " : "0 ") + "INNER JOIN PhdMerge.TempMergeCorp_Scenario cs ON cm.ScenarioId = cs.CorpScenIdTrg; " +
                "INSERT INTO Cases.Multipliers(ScenarioId, CaseId, CaseMultiplier, VolumeMultiplier) SELECT cs.CorpScenIdTrg, t.CaseCaseIdTrg, scm.CaseMultiplier, scm.VolumeMultiplier " +
                "FROM " + sSourceServerDBName + "Cases.Multipliers scm " +
                "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scm.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = " + ((bAddorSkipNewCases) ? "1 " : "0 ") + "INNER JOIN PhdMerge.TempMergeCorp_Scenario cs ON cs.CorpScenIdSrc = scm.ScenarioId; ";
            try
            {
                // Only execution sits inside the try, so database errors are wrapped with the
                // method name.
                phdAdoTRG.ExecuteNonQuery(s_Query);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in AddUpdateTRG_Cases_MultipliersVolume_Values()." + ex, ex);
            }
        }



        //Merge_TRG_Cases_ScenarioSettings_Values   
        //addnew/existing
        public static bool AddUpdate_TRG_ScenarioSettingsValues(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG,
            string sSourceServerDBName, bool bAddorSkipNewCases,
            string sCorpSrcScenId, string sTRGScenarioId)
        {

            // Copies the source scenario's case settings, each with its kill and start link dates,
            // to the target through the stored procedure phdMerge.UpdateCaseScenarioSettings, in
            // batches of up to 5000 rows. Only the new-cases path does any work. With
            // bAddorSkipNewCases false, the method still sets the success message and returns
            // true.
            int iRec = 0;
            string s_Query = "";

            string str_New_CorpScenarioId, str_New_CaseCaseId = "", str_New_ExcludeSum, str_New_ExcludeVol, str_New_ExcludeCash, str_New_CaseDiscountFactor, str_New_MaxEcoYears, str_New_CaseAttributes, str_New_LifeOption, str_New_UPDMaxEcoYears, str_New_UPDDiscountFactor, str_New_IsIncremental, str_New_kd_CaseCaseId, str_New_kd_LinkDate, str_New_kd_LinkTime, str_New_kd_LinkType, str_New_kd_Offset, str_New_kd_ProductId, str_New_kd_LinkSegment, str_New_kd_CumVal, str_New_kd_TypeOf, str_New_sd_CaseCaseId, str_New_sd_LinkDate, str_New_sd_LinkTime, str_New_sd_LinkType,
                str_New_sd_Offset, str_New_sd_ProductId, str_New_sd_LinkSegment, str_New_sd_CumVal, str_New_sd_TypeOf;

            DataTable dtScenarioSet = new DataTable();
            // The shared message is cleared first, so if an exception escapes, callers reading
            // MergeCls.sMsg_CaseMerge see an empty string rather than an earlier success.
            MergeCls.sMsg_CaseMerge = "";
            try
            {
                if (bAddorSkipNewCases)
                {
                    // Checks through dbo.sysobjects that the case mapping table exists. A count of
                    // 0 skips the whole copy.
                    s_Query = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseSrcTrgId')";
                    int isexists;
                    isexists = phdAdoTRG.ExecuterScalar<int>(s_Query, CommandType.Text);

                    if (isexists > 0)
                    {
                        s_Query = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded FROM PhdMerge.TempMerge_CaseSrcTrgId where CaseCaseIdSrc <> 0";
                        // Loads the case id pairs into a 2D string array that is used below to
                        // translate source case ids. The copy proceeds only when the first cell
                        // converts to a positive int, and Convert.ToInt32 throws on non-numeric
                        // text.
                        var sCase2DArr = MergeCorporateDataCls.Load2DArr_FromSQLQuery(s_Query, phdAdoTRG, "PhdMerge.TempMerge_CaseSrcTrgId");
                        if (Convert.ToInt32(sCase2DArr[0, 0]) > 0)
                        {
                            // The 30 columns are sent as the table type
                            // PhdMerge.ScenarioSettingsLinkDates, whose columns are matched by
                            // position. Their order and types must therefore stay in step with
                            // that type and with the row array built below. The first 12 columns
                            // hold the setting, then the kd_ columns come from the KillDate join
                            // and the sd_ columns from the StartDate join.
                            dtScenarioSet.Columns.Add("CorpScenarioId", typeof(int));
                            dtScenarioSet.Columns.Add("CaseCaseId", typeof(int));
                            dtScenarioSet.Columns.Add("ExcludeSum", typeof(int));
                            dtScenarioSet.Columns.Add("ExcludeVol", typeof(int));
                            dtScenarioSet.Columns.Add("ExcludeCash", typeof(int));
                            dtScenarioSet.Columns.Add("CaseDiscountFactor", typeof(string));
                            dtScenarioSet.Columns.Add("MaxEcoYears", typeof(int));
                            dtScenarioSet.Columns.Add("CaseAttributes", typeof(int));
                            dtScenarioSet.Columns.Add("LifeOption", typeof(int));
                            dtScenarioSet.Columns.Add("UPDMaxEcoYears", typeof(int));
                            dtScenarioSet.Columns.Add("UPDDiscountFactor", typeof(int));
                            dtScenarioSet.Columns.Add("IsIncremental", typeof(int));

                            dtScenarioSet.Columns.Add("kd_CaseCaseId", typeof(int));
                            dtScenarioSet.Columns.Add("kd_LinkDate", typeof(string));
                            dtScenarioSet.Columns.Add("kd_LinkTime", typeof(string));
                            dtScenarioSet.Columns.Add("kd_LinkType", typeof(int));
                            dtScenarioSet.Columns.Add("kd_Offset", typeof(int));
                            dtScenarioSet.Columns.Add("kd_ProductId", typeof(int));
                            dtScenarioSet.Columns.Add("kd_LinkSegment", typeof(int));
                            dtScenarioSet.Columns.Add("kd_CumVal", typeof(string));
                            dtScenarioSet.Columns.Add("kd_TypeOf", typeof(int));

                            dtScenarioSet.Columns.Add("sd_CaseCaseId", typeof(int));
                            dtScenarioSet.Columns.Add("sd_LinkDate", typeof(string));
                            dtScenarioSet.Columns.Add("sd_LinkTime", typeof(string));
                            dtScenarioSet.Columns.Add("sd_LinkType", typeof(int));
                            dtScenarioSet.Columns.Add("sd_Offset", typeof(int));
                            dtScenarioSet.Columns.Add("sd_ProductId", typeof(int));
                            dtScenarioSet.Columns.Add("sd_LinkSegment", typeof(int));
                            dtScenarioSet.Columns.Add("sd_CumVal", typeof(string));
                            dtScenarioSet.Columns.Add("sd_TypeOf", typeof(int));

                            // Reads through the target connection with the source prefix, so the
                            // target server must reach the source database. The inner joins keep
                            // only settings whose KillDateLinkId and StartDateLinkId both find a
                            // Corp.LinkDate row. sCorpSrcScenId is inlined bare and must be
                            // numeric text. The select order fixes the indexes used below: 0-11
                            // setting, 12-20 kill date, 21-29 start date.
                            s_Query = "Select ScenSetng.CorpScenarioId, ScenSetng.CaseCaseId, ScenSetng.ExcludeSum, ScenSetng.ExcludeVol,ScenSetng.ExcludeCash, ScenSetng.CaseDiscountFactor, ScenSetng.MaxEcoYears, ScenSetng.CaseAttributes,ScenSetng.LifeOption,ScenSetng.UPDMaxEcoYears,ScenSetng.UPDDiscountFactor, ScenSetng.IsIncremental,KillDate.CaseCaseId, KillDate.LinkDate, KillDate.LinkTime, KillDate.LinkType, KillDate.Offset,KillDate.ProductId, KillDate.LinkSegment, KillDate.CumVal, KillDate.TypeOf,StartDate.CaseCaseId, StartDate.LinkDate, StartDate.LinkTime, StartDate.LinkType,StartDate.Offset, StartDate.ProductId, StartDate.LinkSegment, StartDate.CumVal, StartDate.TypeOf From " + sSourceServerDBName + "Cases.ScenarioSettings ScenSetng Inner Join  " + sSourceServerDBName + "Corp.LinkDate KillDate ON KillDate.LinkDateId = ScenSetng.KillDateLinkId Inner Join " + sSourceServerDBName + "Corp.LinkDate StartDate ON StartDate.LinkDateId = ScenSetng.StartDateLinkId Where ScenSetng.CorpScenarioId = " + sCorpSrcScenId + " Order By ScenSetng.CorpScenarioId,ScenSetng.CaseCaseId";
                            DataTable ObjectTable = new DataTable();
                            ObjectTable = phdAdoTRG.LoadDataTable(s_Query, "Cases.ScenarioSettings");
                            iRec = 0;
                            // An empty result skips the procedure call entirely.
                            if (ObjectTable.Rows.Count > 0)
                            {
                                iRec = 0;
                                foreach (DataRow dr in ObjectTable.Rows)
                                {
                                    // Every row is re-pointed at the target scenario id. The
                                    // source scenario id in column 0 is not used.
                                    str_New_CorpScenarioId = sTRGScenarioId;
                                    // Bit columns read back as "True" or "False", and the
                                    // lowercase test turns them into "1" or "0". A NULL reads as
                                    // an empty string and also becomes "0".
                                    str_New_ExcludeSum = ObjectTable.Rows[iRec][2].ToString().TrimEnd();
                                    if (str_New_ExcludeSum.ToLower() == "true")
                                    {
                                        str_New_ExcludeSum = "1";
                                    }
                                    else
                                    {
                                        str_New_ExcludeSum = "0";
                                    }
                                    str_New_ExcludeVol = ObjectTable.Rows[iRec][3].ToString().TrimEnd();
                                    str_New_ExcludeCash = ObjectTable.Rows[iRec][4].ToString().TrimEnd();
                                    if (str_New_ExcludeCash.ToLower() == "true")
                                    {
                                        str_New_ExcludeCash = "1";
                                    }
                                    else
                                    {
                                        str_New_ExcludeCash = "0";
                                    }
                                    // These values pass through as text, and the DataTable
                                    // converts them to the column types when the row is added. A
                                    // value that does not fit, such as non-numeric text in an int
                                    // column, makes Rows.Add throw.
                                    str_New_CaseDiscountFactor = ObjectTable.Rows[iRec][5].ToString().TrimEnd();
                                    str_New_MaxEcoYears = ObjectTable.Rows[iRec][6].ToString().TrimEnd();
                                    str_New_CaseAttributes = ObjectTable.Rows[iRec][7].ToString().TrimEnd();
                                    str_New_LifeOption = ObjectTable.Rows[iRec][8].ToString().TrimEnd();
                                    str_New_UPDMaxEcoYears = ObjectTable.Rows[iRec][9].ToString().TrimEnd();
                                    if (str_New_UPDMaxEcoYears.ToLower() == "true")
                                    {
                                        str_New_UPDMaxEcoYears = "1";
                                    }
                                    else
                                    {
                                        str_New_UPDMaxEcoYears = "0";
                                    }
                                    str_New_UPDDiscountFactor = ObjectTable.Rows[iRec][10].ToString().TrimEnd();
                                    if (str_New_UPDDiscountFactor.ToLower() == "true")
                                    {
                                        str_New_UPDDiscountFactor = "1";
                                    }
                                    else
                                    {
                                        str_New_UPDDiscountFactor = "0";
                                    }
                                    str_New_IsIncremental = ObjectTable.Rows[iRec][11].ToString().TrimEnd();
                                    if (str_New_IsIncremental.ToLower() == "true")
                                    {
                                        str_New_IsIncremental = "1";
                                    }
                                    else
                                    {
                                        str_New_IsIncremental = "0";
                                    }

                                    // Case id 0 is passed through as 0 with no lookup. Any other
                                    // source case id is replaced by the text found for it in the
                                    // mapping array.
                                    str_New_CaseCaseId = ObjectTable.Rows[iRec][1].ToString().TrimEnd();

                                    string strSourceCaseId = "";
                                    if (str_New_CaseCaseId == "0")
                                    {
                                        strSourceCaseId = "0";
                                    }
                                    else
                                    {
                                        // Whatever text the lookup returns becomes the target case
                                        // id. An empty result drops this source row at the check
                                        // below.
                                        strSourceCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(str_New_CaseCaseId, sCase2DArr);
                                        str_New_CaseCaseId = strSourceCaseId;
                                    }

                                    if (!string.IsNullOrEmpty(strSourceCaseId))
                                    {
                                        str_New_CaseCaseId = strSourceCaseId;
                                        // Kill Date
                                        str_New_kd_CaseCaseId = ObjectTable.Rows[iRec][12].ToString().TrimEnd();
                                        str_New_kd_LinkDate = ObjectTable.Rows[iRec][13].ToString().TrimEnd();
                                        DateTime dtParsedDate;
                                        // Convert.ToDateTime parses the culture-formatted date
                                        // text. A NULL link date reads as an empty string and
                                        // throws FormatException, which aborts the whole method
                                        // through the catch. The date is re-printed as yyyy-MM-dd
                                        // so the text sent on no longer depends on culture.
                                        dtParsedDate = Convert.ToDateTime(str_New_kd_LinkDate);
                                        str_New_kd_LinkDate = $"{dtParsedDate:yyyy-MM-dd}";
                                        str_New_kd_LinkTime = ObjectTable.Rows[iRec][14].ToString().TrimEnd();
                                        str_New_kd_LinkType = ObjectTable.Rows[iRec][15].ToString().TrimEnd();
                                        str_New_kd_Offset = ObjectTable.Rows[iRec][16].ToString().TrimEnd();
                                        str_New_kd_ProductId = ObjectTable.Rows[iRec][17].ToString().TrimEnd();
                                        str_New_kd_LinkSegment = ObjectTable.Rows[iRec][18].ToString().TrimEnd();
                                        str_New_kd_CumVal = ObjectTable.Rows[iRec][19].ToString().TrimEnd();
                                        str_New_kd_TypeOf = ObjectTable.Rows[iRec][20].ToString().TrimEnd();

                                        // Start date
                                        str_New_sd_CaseCaseId = ObjectTable.Rows[iRec][21].ToString().TrimEnd();
                                        str_New_sd_LinkDate = ObjectTable.Rows[iRec][22].ToString().TrimEnd();
                                        DateTime dtParsedDate1;
                                        // The start link date is parsed and re-printed the same
                                        // way, with the same failure on NULL.
                                        dtParsedDate1 = Convert.ToDateTime(str_New_sd_LinkDate);
                                        str_New_sd_LinkDate = $"{dtParsedDate1:yyyy-MM-dd}";
                                        str_New_sd_LinkTime = ObjectTable.Rows[iRec][23].ToString().TrimEnd();
                                        str_New_sd_LinkType = ObjectTable.Rows[iRec][24].ToString().TrimEnd();
                                        str_New_sd_Offset = ObjectTable.Rows[iRec][25].ToString().TrimEnd();
                                        str_New_sd_ProductId = ObjectTable.Rows[iRec][26].ToString().TrimEnd();
                                        str_New_sd_LinkSegment = ObjectTable.Rows[iRec][27].ToString().TrimEnd();
                                        str_New_sd_CumVal = ObjectTable.Rows[iRec][28].ToString().TrimEnd();
                                        str_New_sd_TypeOf = ObjectTable.Rows[iRec][29].ToString().TrimEnd();

                                        //TRG Cases
                                        dtScenarioSet.Rows.Add(new object[] { str_New_CorpScenarioId, str_New_CaseCaseId, str_New_ExcludeSum, str_New_ExcludeVol, str_New_ExcludeCash, str_New_CaseDiscountFactor, str_New_MaxEcoYears, str_New_CaseAttributes, str_New_LifeOption, str_New_UPDMaxEcoYears, str_New_UPDDiscountFactor, str_New_IsIncremental, str_New_kd_CaseCaseId, str_New_kd_LinkDate, str_New_kd_LinkTime, str_New_kd_LinkType, str_New_kd_Offset, str_New_kd_ProductId, str_New_kd_LinkSegment, str_New_kd_CumVal, str_New_kd_TypeOf, str_New_sd_CaseCaseId, str_New_sd_LinkDate, str_New_sd_LinkTime, str_New_sd_LinkType, str_New_sd_Offset, str_New_sd_ProductId, str_New_sd_LinkSegment, str_New_sd_CumVal, str_New_sd_TypeOf });
                                    }
                                    // The row index advances for every source row, kept or not, so
                                    // it counts source rows rather than rows added to the table.
                                    iRec = iRec + 1;
                                    // Flushes every 5000 kept rows. It clears parameters left from
                                    // the previous call on the shared connection object, passes
                                    // the table as @inTable, switches to stored procedure mode,
                                    // runs the procedure, then empties the table for the next
                                    // batch.
                                    if (dtScenarioSet.Rows.Count >= 5000)
                                    {
                                        phdAdoTRG.clearParameters();
                                        phdAdoTRG.AddTableParameterByType("@inTable", "PhdMerge.ScenarioSettingsLinkDates", dtScenarioSet);
                                        phdAdoTRG.CmdType = CommandType.StoredProcedure;
                                        phdAdoTRG.CmdText = "phdMerge.UpdateCaseScenarioSettings";
                                        phdAdoTRG.ExecuteNonQuery();

                                        // Clear removes rows but keeps the columns, so the same
                                        // schema serves the next batch.
                                        dtScenarioSet.Clear();
                                    }
                                }
                                // Final flush. With 12,000 source rows all mapped, the loop
                                // flushes at 5000 and 10,000, and the last 2000 go here because
                                // the table is not empty. With exactly 5000, the loop flushes and
                                // this is skipped, since iRec is 5000 and the table is empty. With
                                // fewer than 5000 source rows, this runs even if every row was
                                // skipped, sending an empty table.
                                if (iRec < 5000 || dtScenarioSet.Rows.Count > 0)
                                {
                                    phdAdoTRG.clearParameters();
                                    phdAdoTRG.AddTableParameterByType("@inTable", "PhdMerge.ScenarioSettingsLinkDates", dtScenarioSet);
                                    phdAdoTRG.CmdType = CommandType.StoredProcedure;
                                    phdAdoTRG.CmdText = "phdMerge.UpdateCaseScenarioSettings";
                                    phdAdoTRG.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                }

                // Set on every normal return, including when the new-case path did not run.
                MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                // Wraps with the method name and the full inner text. The shared message stays
                // empty, as set at the start.
                throw new Exception("Error in AddUpdate_TRG_ScenarioSettingsValues()." + ex, ex);
            }
        }



        //Merge_TRG_CaseFiscalModels   addnew/exist
        public static bool Add_TRG_CaseFiscalModels(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
            string sSourceServerDBName, bool bAddorSkipNewCases,
            Dictionary<string, bool> dictSelectedUserCaseAttbs, string sSourceScenarioId,
            string sTargetScenarioId, string[,] s2DArr_AllCaseCases, string sSelValNewExist)
        {
            // Replaces the target scenario's fiscal models for one group of mapped cases, chosen
            // by sSelValNewExist, with rows copied from the source scenario and bulk inserted.
            int iRowCnt = 0;
            string s_Query = "", str_New_CaseCaseId;
            try
            {
                var str_New_TRGScenId = "0";
                var str_New_TRGCaseId = "0";
                var str_New_TRGModelCashTemplateId = "0";
                MergeCls.sMsg_CaseMerge = "";
                // Proceeds only when the first cell of the case array converts to a positive int.
                // Otherwise the method sets the not-merged message and still returns true.
                if (Convert.ToInt32(s2DArr_AllCaseCases[0, 0]) > 0)
                {
                    // Column order ScenarioId, CaseId, ModelCashTemplateId is the layout handed to
                    // bulkInsert for Cases.FiscalModels.
                    DataTable dtblMulti = new DataTable();
                    dtblMulti.Columns.Add("ScenarioId", typeof(int));
                    dtblMulti.Columns.Add("CaseId", typeof(int));
                    dtblMulti.Columns.Add("ModelCashTemplateId", typeof(int));

                    // "New" handles mapping rows flagged IsNewCaseAdded = 1 and "Existing" handles
                    // rows flagged 0. The comparison is exact and case-sensitive. Any other value
                    // runs no delete and leaves s_Query empty for the load below.
                    if (sSelValNewExist == "New")
                    {
                        // Deletes before reading so the bulk insert replaces, rather than adds to,
                        // the target scenario's models for those cases. Both ids are inlined bare
                        // and must be numeric text.
                        s_Query = "Delete fm from Cases.FiscalModels fm INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON fm.CaseId = t.CaseCaseIdTrg WHERE fm.ScenarioId = " + sTargetScenarioId + " AND t.IsNewCaseAdded = 1";
                        phdAdoTarget.ExecuteNonQuery(s_Query);

                        // Reads the source scenario's models with case ids already translated to
                        // target ids through the mapping table, ordered by target case id. It runs
                        // through the target connection with the source prefix.
                        s_Query = "SELECT ScenarioId,t.CaseCaseIdTrg,ModelCashTemplateId FROM  " + sSourceServerDBName + "Cases.FiscalModels fm INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON fm.CaseId = t.CaseCaseIdSrc Where fm.ScenarioId = " + sSourceScenarioId + " AND t.IsNewCaseAdded = 1 order by t.CaseCaseIdTrg";

                    }

                    if (sSelValNewExist == "Existing")
                    {
                        s_Query = "Delete fm from Cases.FiscalModels fm INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON fm.CaseId = t.CaseCaseIdTrg WHERE fm.ScenarioId = "+ sTargetScenarioId + " AND t.IsNewCaseAdded = 0";
                        phdAdoTarget.ExecuteNonQuery(s_Query);

                        s_Query = "SELECT ScenarioId,t.CaseCaseIdTrg,ModelCashTemplateId FROM  " + sSourceServerDBName + "Cases.FiscalModels fm INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON fm.CaseId = t.CaseCaseIdSrc Where fm.ScenarioId = " + sSourceScenarioId + " AND t.IsNewCaseAdded = 0 order by t.CaseCaseIdTrg  ";
                    }


                    DataTable ObjectTable = new DataTable();
                    ObjectTable = phdAdoTarget.LoadDataTable(s_Query, "Cases.FiscalModels");
                    str_New_CaseCaseId = "";

                    if (ObjectTable.Rows.Count > 0)
                    {
                        iRowCnt = 0;

                        if (Convert.ToInt32(s2DArr_AllCaseCases[0, 0]) > 0)
                        {
                            foreach (DataRow dr in ObjectTable.Rows)
                            {
                                ObjectTable.Rows[iRowCnt][0].ToString().TrimEnd();
                                // Every row is re-pointed at the target scenario. The source
                                // scenario id in column 0 is not used.
                                str_New_TRGScenId = sTargetScenarioId;
                                str_New_TRGCaseId = ObjectTable.Rows[iRowCnt][1].ToString().TrimEnd();
                                // A NULL template id reads as an empty string, and Convert.ToInt32
                                // then throws FormatException, failing the whole method through
                                // the catch.
                                int oldModelCashTemplateId = Convert.ToInt32(ObjectTable.Rows[iRowCnt][2].ToString().TrimEnd());
                                {
                                    int newModelCashTemplateId = 0;
                                    // Translates the source template id through
                                    // PRIVARA.ViewModels.Classes.Import.MergedId, and a result of
                                    // 0 drops the row. Example: (source scenario, target case 120,
                                    // template 33) becomes (target scenario, 120, n) when
                                    // MergedId(33) returns a non-zero n.
                                    newModelCashTemplateId = PRIVARA.ViewModels.Classes.Import.MergedId(oldModelCashTemplateId);
                                    if (newModelCashTemplateId != 0)
                                    {
                                        str_New_TRGModelCashTemplateId = newModelCashTemplateId.ToString();
                                        dtblMulti.Rows.Add(str_New_TRGScenId, str_New_TRGCaseId, str_New_TRGModelCashTemplateId);
                                    }

                                    // The row index advances for every row, kept or dropped, so it
                                    // stays in step with the foreach.
                                    iRowCnt = iRowCnt + 1;
                                }
                            }
                        }
                    }
                    // Bulk inserts only when at least one row survived the template translation.
                    // The delete above has already run either way.
                    if (dtblMulti.Rows.Count > 0)
                    {
                        phdAdoTarget.bulkInsert("Cases.FiscalModels", dtblMulti, false);
                    }
                }
                else
                {
                    // Reached only when the case array's first cell is 0 or less.
                    MergeCls.sMsg_CaseMerge = "Case Fiscal Models not merged, TempMergeCorp_ModelCashTemplate doesn't exist";
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_TRG_CaseFiscalModels()." + ex, ex);
            }
        }



        //Merge_TRG_Cases_IdCodeEntry_Values    add & exist
        public static bool AddUpdateTRG_CaseIdCodeEntryValues(IPhdAdo phdAdo, string sSourceServerDBName, bool bAddorSkipNewCases,
            Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            // Runs the id-code entry copy and turns any exception into a false result: the message
            // gets the error text and the error is logged, but nothing is rethrown. The other
            // public methods here rethrow instead.
            try
            {
                Add_TRG_CaseIdCodeEntryValues(phdAdo, sSourceServerDBName, bAddorSkipNewCases, dictSelectedUserCaseAttbs);
                // Overwrites the message the inner method already set; both set the same text.
                MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_CaseIdCodeEntryValues()." + ex;
                MergeCls.MergeLogger("Error in AddUpdateTRG_CaseIdCodeEntryValues().", ex);
            }
            // Reached only through the catch.
            return false;
        }



        //Merge_TRG_Cases_IdCodeEntry_Values    add & exist
        public static bool Add_TRG_CaseIdCodeEntryValues(IPhdAdo phdAdo, string sSourceServerDBName,
            bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            // Replaces each mapped target case's Cases.IdCodeEntry rows with the source case's
            // rows, translating code ids through PhdMerge.TempMergeCorp_CorpId and issuing one
            // INSERT per entry. Nothing runs unless the GeneralInfo option is selected. The
            // new-case pass also needs bAddorSkipNewCases, while the existing-case pass runs
            // whenever GeneralInfo is set.
            string s_Query = "";
            int isexists;
            try
            {
                string sCaseCaseIdSrc, sCaseCaseIdTrg, sCorpIdCodeIdSrc, sCorpIdCodeIdTrg, sDateValue, sDoubleValue, sStringValue;

                MergeCls.sMsg_CaseMerge = "";
                // A missing GeneralInfo key throws KeyNotFoundException, which the catch wraps.
                if (dictSelectedUserCaseAttbs[UIResources.GeneralInfo])
                {
                    if (bAddorSkipNewCases)
                    {
                        // The new-case pass checks through dbo.sysobjects that the case mapping
                        // table exists and skips itself if it does not.
                        s_Query = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseSrcTrgId')";
                        isexists = phdAdo.ExecuterScalar<int>(s_Query, CommandType.Text);
                        if (isexists > 0)
                        {
                            DataTable dtTbl = new DataTable();
                            // DISTINCT collapses duplicate source/target pairs, so one case is not
                            // cleared and refilled twice in this pass.
                            s_Query = "SELECT Distinct CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded FROM PhdMerge.TempMerge_CaseSrcTrgId where CaseCaseIdSrc <> 0 AND IsNewCaseAdded = 1";
                            dtTbl = phdAdo.LoadDataTable(s_Query, "PhdMerge.TempMerge_CaseSrcTrgId");
                            int iRows = 0;

                            if (dtTbl.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dtTbl.Rows)
                                {
                                    string sDefaultVal = "";
                                    // Resets the value strings for each case; they are reassigned
                                    // from every entry below.
                                    sStringValue = sDefaultVal;
                                    sDoubleValue = sDefaultVal;
                                    sDateValue = sDefaultVal;
                                    sCaseCaseIdSrc = dtTbl.Rows[iRows][0].ToString().TrimEnd();
                                    sCaseCaseIdTrg = dtTbl.Rows[iRows][1].ToString().TrimEnd();

                                    // Clears all target entries of the case before copying. The
                                    // delete runs even when the source case has no entries or none
                                    // can be mapped, leaving the target case with none.
                                    s_Query = "Delete Cases.IdCodeEntry where CaseCaseId = " + sCaseCaseIdTrg;
                                    phdAdo.ExecuteNonQuery(s_Query);

                                    DataTable dtTblICE = new DataTable();
                                    // The source case id is inlined bare, as is the target id in
                                    // the delete above, so both must be numeric text as read from
                                    // the mapping table.
                                    s_Query = "SELECT CaseIdCodeEntryId,CaseCaseId,CorpIdCodeId,DateValue,DoubleValue,StringValue FROM " + sSourceServerDBName + "Cases.IdCodeEntry where CaseCaseId = " + sCaseCaseIdSrc + " ";
                                    dtTblICE = phdAdo.LoadDataTable(s_Query, "Cases.IdCodeEntry");
                                    int i_dtRows = 0;
                                    {
                                        foreach (DataRow dr1 in dtTblICE.Rows)
                                        {
                                            sCorpIdCodeIdSrc = dtTblICE.Rows[i_dtRows][2].ToString().TrimEnd();
                                            sDateValue = dtTblICE.Rows[i_dtRows][3].ToString().TrimEnd();
                                            sDoubleValue = dtTblICE.Rows[i_dtRows][4].ToString().TrimEnd();
                                            sStringValue = dtTblICE.Rows[i_dtRows][5].ToString().TrimEnd();

                                            // Checks for the code mapping table once per entry. If
                                            // it is absent, every entry is skipped, although the
                                            // delete above has already run.
                                            s_Query = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCorp_CorpId')";
                                            if (phdAdo.ExecuterScalar<int>(s_Query, CommandType.Text) > 0)
                                            {
                                                sCorpIdCodeIdTrg = "";
                                                DataTable dtTbl_CorpIdSrcTrg = new DataTable();
                                                // Only the first mapping row is used, and a code id
                                                // with no mapping row skips the entry.
                                                s_Query = "SELECT CorpIdCodeSrc,CorpIdCodeTrg FROM PhdMerge.TempMergeCorp_CorpId where CorpIdCodeSrc  = " + sCorpIdCodeIdSrc;
                                                dtTbl_CorpIdSrcTrg = phdAdo.LoadDataTable(s_Query, "PhdMerge.TempMergeCorp_CorpId");
                                                if (dtTbl_CorpIdSrcTrg.Rows.Count > 0)
                                                {
                                                    sCorpIdCodeIdTrg = dtTbl_CorpIdSrcTrg.Rows[0][1].ToString().TrimEnd();
                                                    // Exactly one INSERT is issued per mapped entry.
                                                    // Each non-empty value overwrites the query built
                                                    // before it, so when more than one is set, the
                                                    // string value wins over the double and the double
                                                    // over the date. For example, an entry with both a
                                                    // date and a string is inserted with only its
                                                    // string. With none set, only the case and code ids
                                                    // are inserted.
                                                    if (string.IsNullOrEmpty(sDoubleValue) && string.IsNullOrEmpty(sDateValue) && string.IsNullOrEmpty(sStringValue))
                                                    {
                                                        s_Query = "Insert into Cases.IdCodeEntry (CaseCaseId,CorpIdCodeId) Values (" + sCaseCaseIdTrg + ", " + sCorpIdCodeIdTrg + ")";
                                                    }
                                                    if (!string.IsNullOrEmpty(sDateValue))
                                                    {
                                                        s_Query = "Insert into Cases.IdCodeEntry (CaseCaseId,CorpIdCodeId,DateValue) Values (" + sCaseCaseIdTrg + ", " + sCorpIdCodeIdTrg + ",'" + sDateValue.Replace("'", "''") + "')";
                                                    }
                                                    if (!string.IsNullOrEmpty(sDoubleValue))
                                                    {
                                                        // The double value is inserted as quoted text for
                                                        // SQL Server to convert. That text comes from the
                                                        // culture-dependent ToString of the value read.
                                                        s_Query = "Insert into Cases.IdCodeEntry (CaseCaseId,CorpIdCodeId,DoubleValue) Values (" + sCaseCaseIdTrg + ", " + sCorpIdCodeIdTrg + ",'" + sDoubleValue.Replace("'", "''") + "')";
                                                    }

                                                    if (!string.IsNullOrEmpty(sStringValue))
                                                    {
                                                        // Single quotes are doubled before the value is
                                                        // placed inside the quoted literal.
                                                        sStringValue = sStringValue.Replace("'", "''");
                                                        s_Query = "Insert into Cases.IdCodeEntry (CaseCaseId,CorpIdCodeId,StringValue) Values (" + sCaseCaseIdTrg + ", " + sCorpIdCodeIdTrg + ",'" + sStringValue + "')";
                                                    }
                                                    phdAdo.ExecuteNonQuery(s_Query);
                                                }
                                            }
                                            i_dtRows = i_dtRows + 1;
                                        }
                                    }
                                    // Manual index kept in step with the foreach over the case
                                    // pairs.
                                    iRows = iRows + 1;
                                }
                            }
                        }
                    }

                    // Existing-case pass: the same steps with IsNewCaseAdded = 0 and without
                    // DISTINCT. It runs after the new-case pass, and each target case is cleared
                    // and filled by the pass matching its flag.
                    s_Query = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseSrcTrgId')";
                    isexists = phdAdo.ExecuterScalar<int>(s_Query, CommandType.Text);
                    if (isexists > 0)
                    {
                        DataTable dtTbl = new DataTable();
                        s_Query = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded FROM PhdMerge.TempMerge_CaseSrcTrgId where CaseCaseIdSrc <> 0 AND IsNewCaseAdded = 0";
                        dtTbl = phdAdo.LoadDataTable(s_Query, "PhdMerge.TempMerge_CaseSrcTrgId");
                        int iRows = 0;

                        if (dtTbl.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dtTbl.Rows)
                            {
                                string sDefaultVal = "";
                                sStringValue = sDefaultVal;
                                sDoubleValue = sDefaultVal;
                                sDateValue = sDefaultVal;
                                sCaseCaseIdSrc = dtTbl.Rows[iRows][0].ToString().TrimEnd();
                                sCaseCaseIdTrg = dtTbl.Rows[iRows][1].ToString().TrimEnd();

                                // Same clear-then-copy per target case as in the new-case pass,
                                // with the same rule that an empty or unmappable source leaves the
                                // case with no entries.
                                s_Query = "Delete Cases.IdCodeEntry where CaseCaseId = " + sCaseCaseIdTrg;
                                phdAdo.ExecuteNonQuery(s_Query);

                                DataTable dtTblICE = new DataTable();
                                s_Query = "SELECT CaseIdCodeEntryId,CaseCaseId,CorpIdCodeId,DateValue,DoubleValue,StringValue FROM " + sSourceServerDBName + "Cases.IdCodeEntry where CaseCaseId = " + sCaseCaseIdSrc + " ";
                                dtTblICE = phdAdo.LoadDataTable(s_Query, "Cases.IdCodeEntry");
                                int i_dtRows = 0;

                                foreach (DataRow dr1 in dtTblICE.Rows)
                                {
                                    sCorpIdCodeIdSrc = dtTblICE.Rows[i_dtRows][2].ToString().TrimEnd();
                                    sDateValue = dtTblICE.Rows[i_dtRows][3].ToString().TrimEnd();
                                    sDoubleValue = dtTblICE.Rows[i_dtRows][4].ToString().TrimEnd();
                                    sStringValue = dtTblICE.Rows[i_dtRows][5].ToString().TrimEnd();

                                    s_Query = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCorp_CorpId')";
                                    if (phdAdo.ExecuterScalar<int>(s_Query, CommandType.Text) > 0)
                                    {
                                        sCorpIdCodeIdTrg = "";
                                        DataTable dtTbl_CorpIdSrcTrg = new DataTable();
                                        // Same lookup as in the new-case pass. The ORDER BY sorts
                                        // on the filtered key, and the first row is the one used.
                                        s_Query = "SELECT CorpIdCodeSrc,CorpIdCodeTrg FROM PhdMerge.TempMergeCorp_CorpId where CorpIdCodeSrc  = " + sCorpIdCodeIdSrc + " Order By CorpIdCodeSrc";
                                        dtTbl_CorpIdSrcTrg = phdAdo.LoadDataTable(s_Query, "PhdMerge.TempMergeCorp_CorpId");
                                        if (dtTbl_CorpIdSrcTrg.Rows.Count > 0)
                                        {
                                            sCorpIdCodeIdTrg = dtTbl_CorpIdSrcTrg.Rows[0][1].ToString().TrimEnd();
                                            if (string.IsNullOrEmpty(sDoubleValue) && string.IsNullOrEmpty(sDateValue) && string.IsNullOrEmpty(sStringValue))
                                            {
                                                s_Query = "Insert into Cases.IdCodeEntry (CaseCaseId,CorpIdCodeId) Values (" + sCaseCaseIdTrg + ", " + sCorpIdCodeIdTrg + ")";
                                            }
                                            if (!string.IsNullOrEmpty(sDateValue))
                                            {
                                                s_Query = "Insert into Cases.IdCodeEntry (CaseCaseId,CorpIdCodeId,DateValue) Values (" + sCaseCaseIdTrg + ", " + sCorpIdCodeIdTrg + ",'" + sDateValue.Replace("'", "''") + "')";
                                            }
                                            if (!string.IsNullOrEmpty(sDoubleValue))
                                            {
                                                s_Query = "Insert into Cases.IdCodeEntry (CaseCaseId,CorpIdCodeId,DoubleValue) Values (" + sCaseCaseIdTrg + ", " + sCorpIdCodeIdTrg + ",'" + sDoubleValue.Replace("'", "''") + "')";
                                            }

                                            if (!string.IsNullOrEmpty(sStringValue))
                                            {
                                                sStringValue = sStringValue.Replace("'", "''");
                                                s_Query = "Insert into Cases.IdCodeEntry (CaseCaseId,CorpIdCodeId,StringValue) Values (" + sCaseCaseIdTrg + ", " + sCorpIdCodeIdTrg + ",'" + sStringValue + "')";
                                            }

                                            // The same single-INSERT rule applies: string over
                                            // double over date, and ids only when all three are
                                            // empty.
                                            phdAdo.ExecuteNonQuery(s_Query);
                                        }
                                    }
                                    i_dtRows = i_dtRows + 1;
                                }
                                iRows = iRows + 1;
                            }
                        }
                    }
                }

                // Success message for the wrapper and other callers. It is set even when
                // GeneralInfo is off and nothing ran.
                MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, this message does not include the inner exception
                // text, so the cause is only in InnerException.
                throw new Exception("Error in Add_TRG_CaseIdCodeEntryValues().", ex);
            }
        }
    }
}
