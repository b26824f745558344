/*
 * Copies the case data of one source corporate scenario into the target database during a merge,
 * all inside one static method. The match criteria are first split so that the labels of IdCode
 * criteria can be passed on. The PhdMerge.findMatches stored procedure then runs on the target
 * connection. After it, one large T-SQL batch reads the source tables through the database-name
 * prefix and the PhdMerge.TempMerge_* mapping tables, builds a source-to-target case id map, and
 * uses it to merge cases, scenario membership, settings, multipliers, cutoffs, report flags and
 * link dates. The user's choices decide whether matched rows are overwritten and whether unmatched
 * cases are inserted, and the outcome is left in MergeCls.sMsg_CaseMerge as well as returned.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.ViewModels.MergeWizard;
using System.Data;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Merge
{
    public partial class MergeCaseMatchingCls
    {
        /// <summary>
        /// Returns true when both findMatches and the batch complete without an exception, and
        /// false after any exception, which is logged and not rethrown. phdAdo is the target
        /// connection and carries every command here. sSourceServerDBName must be the source
        /// database prefix ending in one separator character, because it is pasted directly before
        /// schema names in the SQL and has its last character cut for the stored procedure.
        /// dictSelectedUserCaseAttbs must contain the UIResources.GeneralInfo and
        /// UIResources.EcoOptions keys.
        /// </summary>
        public static bool AddUpdateTRG_CaseCasesValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, string sSourceCorpScenId, string sTargetCorpScenId, int TargetProjProjectId, int SourceProjProjectId, List<MatchCriteriaStruc> matchCriteriaGInfoIDCodeList)
        {
            var lstStrings1 = new List<string>();
            var lstStrings2 = new List<string>();
            var dictBoolUserCaseAttb = new Dictionary<string, bool>();

            // Every step sits inside this try, including the id parsing, the prefix trimming and
            // the dictionary lookups. A bad scenario id, a missing key or a database error
            // therefore all end in the catch with a false result.
            try
            {
                // Holds first the session-context statement and later the whole merge batch.
                string SQLcmd;
                //Create List of Case Attributes list and Gen Tab Attriutes seperately
                var lstCaseAttb = new List<string>();
                // Gathers the trimmed labels of IdCode criteria; of the two lists, only this one
                // reaches the stored procedure.
                var lstGenAtt = new List<string>();
                string sgenAtrCodeList;
                // Stays empty when no criterion is IdCode, which makes inLabel an empty string
                // below.
                string strGenAttrCodeList = "";

                // int.Parse throws on an empty or non-numeric id. The parsed number, not the raw
                // string, is what gets written into the SQL text here and in the batch.
                int nSourceCorpScenId = int.Parse(sSourceCorpScenId);
                // Stores the source scenario id under the session key UpdatePRMS on the target
                // connection before findMatches runs; the batch sets the same key again before its
                // first MERGE.
                SQLcmd = "EXEC sys.sp_set_session_context N'UpdatePRMS'," + nSourceCorpScenId;
                phdAdo.ExecuteNonQuery(SQLcmd);

                // Splits the criteria by enum name. For example, an IdCode criterion labelled "API
                // " adds "API" to lstGenAtt, while a criterion with any other enum value adds that
                // value's name to lstCaseAttb.
                for (int i = 0; i < matchCriteriaGInfoIDCodeList.Count; i++)
                {
                    var sMatyCriteriaStr = matchCriteriaGInfoIDCodeList[i];
                    // The enum value's name is what gets compared, so renaming the IdCode member
                    // would change which criteria count as label criteria.
                    string matchCritStr = sMatyCriteriaStr.matchCriteriaEnum.ToString();
                    
                    // The string comparison is ordinal and case-sensitive.
                    if (matchCritStr.TrimEnd() == "IdCode")
                    {
                        // For IdCode criteria the label is kept instead of the enum name. Trailing
                        // blanks are cut so the joined list carries none.
                        sgenAtrCodeList = matchCriteriaGInfoIDCodeList[i].sLabel.TrimEnd();
                        lstGenAtt.Add(sgenAtrCodeList);
                    }
                    else
                    {
                        // Criteria of every other kind are recorded by enum name only.
                        lstCaseAttb.Add(matchCritStr);
                    }
                }

                strGenAttrCodeList = "";
                if (lstGenAtt.Count > 0)
                {
                    // Joins the IdCode labels into one string with a helper from
                    // MergeCorporateDataCls. This only happens when at least one label exists.
                    strGenAttrCodeList = MergeCorporateDataCls.Get_StrwithCommafromList(lstGenAtt);
                }

                // phdAdo is shared by every command in this method, so any parameters left from
                // earlier use are cleared before the stored-procedure parameters are added.
                phdAdo.clearParameters();

                //Set Stored Procedure Parameters in SqlCommand
                phdAdo.AddInputParameter("inScenId", sSourceCorpScenId);
                // The prefix keeps a trailing separator for the SQL text below, so its last
                // character is removed to pass a bare name: "SrcDb." becomes "SrcDb". An empty
                // prefix makes Substring throw, which lands in the catch.
                phdAdo.AddInputParameter("inSrcDatabaseName", sSourceServerDBName.Substring(0, sSourceServerDBName.Length - 1));
                // The destination name is read from the open target connection rather than passed
                // in.
                phdAdo.AddInputParameter("indestDatabaseName", phdAdo.getConnection().Database);

                // inLabel is always sent, as an empty string when there are no IdCode criteria.
                if (!string.IsNullOrEmpty(strGenAttrCodeList))
                {
                    phdAdo.AddInputParameter("inLabel", strGenAttrCodeList);
                }
                else
                {
                    phdAdo.AddInputParameter("inLabel", "");
                }
                // Convert.ToInt32 turns the flag into 1 or 0. The batch later receives the same
                // flag as @addNewCases.
                phdAdo.AddInputParameter("inNewCases", Convert.ToInt32(bAddorSkipNewCases));
                // The procedure gets the source scenario id, both database names, the joined
                // labels and the new-case flag. It runs before the batch, which reads the
                // PhdMerge.TempMerge_* tables for every source-to-target id mapping.
                phdAdo.CmdText = "PhdMerge.findMatches";
                phdAdo.CmdType = CommandType.StoredProcedure;
                // If this call throws, the batch is never sent and the method returns false.
                phdAdo.ExecuteNonQuery();

                // mergeGenalInfo becomes @mergeCaseCases. A value of 1 lets matched Cases.Cases
                // rows be overwritten from the source. A value of 0 leaves them as they are, but
                // copies their pairs (IsNewCaseAdded = 0, source id not 0) from
                // TempMerge_CaseSrcTrgId into @CaseIdMapTable, so their child rows are still
                // merged. A missing dictionary key throws here.
                int mergeGenalInfo = (dictSelectedUserCaseAttbs[UIResources.GeneralInfo]) ? 1 : 0;
                // mergeEcoOptions becomes @mergeEcoOptions. It gates only the WHEN MATCHED updates
                // of ScenarioSettings, Multipliers, VolumeMultipliers, Cutoffs and ScenarioReport;
                // unmatched rows in those tables are inserted whatever its value. In the
                // scenario-1 ScenarioReport insert, the source alias list and the VALUES list both
                // swap ExcludeCash and ExcludeVol, so the swaps cancel out; change them together.
                int mergeEcoOptions = (dictSelectedUserCaseAttbs[UIResources.EcoOptions]) ? 1 : 0;
                
                // The batch takes no parameters: the scenario id and the three flags are written
                // in as literals, and the source prefix goes before each source table name. Inside
                // the batch, @CaseIdMapTable maps source case ids to target case ids. @SrcLDTable
                // records each settings row written by a ScenarioSettings MERGE together with its
                // source kill and start link ids. @LDMapTable pairs each copied source LinkDateId
                // with its new identity.
                phdAdo.clearParameters();
                var sTargetDB = phdAdo.getConnection().Database;
                // The Cases.Cases MERGE drops source rows whose convention or major phase has no
                // mapping and treats TrgCaseId 0 as unmatched. It outputs each inserted or updated
                // pair into @CaseIdMapTable, whose scenId is always @inScenId. Scenario, settings,
                // multiplier, cutoff and report merges all join that map, so a case missing from
                // it gets none of those rows. Apart from the scenario membership merge, they read
                // only source scenario @inScenId. When @trgScenId is not 1, scenario 1 also gets
                // membership, report rows, settings for newly added cases (CaseAttributes 51
                // stored as 0) and their link dates. A missing mapping row leaves @trgScenId NULL,
                // and those blocks are skipped.
                SQLcmd = $@"
                    SET nocount ON;
                    SET CONTEXT_INFO 0x01010101;

                    --local table variables used by the OUTPUT clause in the MERGE statements.
                    DECLARE @SrcLDTable table(scenId int NOT null, caseId int NOT null, SrcKillLinkDateId int NOT null, SrcStartLinkDateId int NOT null
                    	PRIMARY KEY(scenId, caseId));

                    DECLARE @LDMapTable table(scenId int NOT null, caseId int NOT null, SrcLinkDateId int NOT null, TrgLinkDateId int NOT null
                    	PRIMARY KEY(scenId, caseId));

                    DECLARE @CaseIdMapTable table(scenId int NOT null, SrcCaseId int NOT null, TrgCaseId int NOT null
                    	PRIMARY KEY(scenId, SrcCaseId));

                    DECLARE @inScenId int = {nSourceCorpScenId}
                    DECLARE @mergeCaseCases int = {mergeGenalInfo.ToString()}
                    DECLARE @mergeEcoOptions int = {mergeEcoOptions.ToString()}
                    DECLARE @addNewCases int = {(bAddorSkipNewCases ? "1" : "0")}

                    DECLARE @trgScenId int;
                    SELECT @trgScenId = CorpScenIdTrg
                    FROM PhdMerge.TempMerge_CorpScenario
                    WHERE CorpScenIdSrc = @inScenId

                    exec sys.sp_set_session_context N'UpdatePRMS', @inScenId;

                        -- ========================================================================
                    MERGE Cases.Cases AS target USING
	                    (SELECT cst.CaseCaseIdTrg, cst.CaseCaseIdSrc, tcc.TrgConventionId,
	                    c.Label, c.CaseGUID, c.WellType, c.CaseType, c.CorpCurrencyId, c.Field, c.Reservoir,
	                    c.County, c.State, c.Country, c.OperatorName, c.Well, c.BaseApicode, c.Latitude, c.Longitude,
	                    c.Location, c.Gradient, c.TubingInnerDiameter, c.TotalDepth, c.Azimuth, c.GasGather,
	                    c.OilGather, c.Area, c.LateralLength, c.TrueVerticalDepth, c.OnShore, c.DeepWater, tp.CorpProdIdTrg
                    FROM {sSourceServerDBName}Cases.Cases c
                        INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId cst ON cst.CaseCaseIdSrc = c.CaseCaseId
                        INNER JOIN PhdMerge.TempMerge_CorpConvention tcc ON tcc.SrcConventionId = c.CorpConventionId
                        INNER JOIN PhdMerge.TempMerge_CorpProd tp ON tp.CorpProdIdSrc = c.MajorPhaseId)
                    source(TrgCaseId, SrcCaseId, CorpConventionId,
	                    Label, caseGUID, WellType, caseType, CorpCurrencyId, Field, Reservoir,
	                    county, State, Country, OperatorName, Well, BaseApicode, Latitude, Longitude,
	                    Location, Gradient, TubingInnerDiameter, TotalDepth, Azimuth, GasGather,
	                    OilGather, Area, LateralLength, TrueVerticalDepth, OnShore, DeepWater, MajorPhaseId) 
                    ON source.TrgCaseId <> 0 AND source.TrgCaseId = target.CaseCaseId
                    WHEN MATCHED AND @mergeCaseCases = 1 THEN
	                    UPDATE SET CorpConventionId = source.CorpConventionId,
	                    Label = source.Label, caseGUID = source.caseGUID, WellType = source.WellType, caseType = source.caseType, CorpCurrencyId = source.CorpCurrencyId, 
	                    Field = source.Field, Reservoir = source.Reservoir, county = source.county, State = source.State, Country = source.Country, 
	                    OperatorName = source.OperatorName, Well = source.Well, BaseApicode = source.BaseApiCode, Latitude = source.Latitude, Longitude = source.Longitude,
	                    Location = source.Location, Gradient = source.Gradient, TubingInnerDiameter = source.TubingInnerDiameter, TotalDepth = source.TotalDepth, 
	                    Azimuth = source.Azimuth, GasGather = source.GasGather, OilGather = source.OilGather, Area = source.Area, 
	                    LateralLength = source.LateralLength, TrueVerticalDepth = source.TrueVerticalDepth, OnShore = source.OnShore, DeepWater = source.DeepWater, 
	                    MajorPhaseId = source.MajorPhaseId
                    WHEN NOT MATCHED AND @addNewCases = 1 THEN
	                    INSERT(CorpConventionId,
	                    Label, caseGUID, WellType, caseType, CorpCurrencyId, Field, Reservoir,
	                    county, State, Country, OperatorName, Well, BaseApicode, Latitude, Longitude,
	                    Location, Gradient, TubingInnerDiameter, TotalDepth, Azimuth, GasGather,
	                    OilGather, Area, LateralLength, TrueVerticalDepth, OnShore, DeepWater, MajorPhaseId)
	                    VALUES(source.CorpConventionId,
	                    source.Label, source.caseGUID, source.WellType, source.caseType, source.CorpCurrencyId, source.Field, source.Reservoir,
	                    source.county, source.State, source.Country, source.OperatorName, source.Well, source.BaseApicode, source.Latitude, source.Longitude,
	                    source.Location, source.Gradient, source.TubingInnerDiameter, source.TotalDepth, source.Azimuth, source.GasGather,
	                    source.OilGather, source.Area, source.LateralLength, source.TrueVerticalDepth, source.OnShore, source.DeepWater, source.MajorPhaseId)
                    OUTPUT @inScenId, source.SrcCaseId, Inserted.CaseCaseId INTO @CaseIdMapTable;

                    -- =======================================================================
                    --Update the temp table for later joins
                    -- =======================================================================
                    UPDATE PhdMerge.TempMerge_CaseSrcTrgId
                    SET CaseCaseIdTrg = cit.TrgCaseId
                    FROM PhdMerge.TempMerge_CaseSrcTrgId tcst
                    INNER JOIN @CaseIdMapTable cit ON cit.SrcCaseId = tcst.casecaseIdSrc;

                    IF @mergeCaseCases = 0
                    BEGIN
                        INSERT INTO @CaseIdMapTable
                        SELECT @inScenId, CaseCaseIdSrc, CaseCaseIdTrg 
                        FROM PhdMerge.TempMerge_CaseSrcTrgId
                        WHERE IsNewCaseAdded = 0 AND CaseCaseIdSrc <> 0;
                    END

                    MERGE dbo.ProjectScenario AS target USING
	                    (SELECT ts.CorpScenIdTrg, sps.ReportDate
	                    FROM {sSourceServerDBName}dbo.ProjectScenario sps
	                    INNER JOIN PhdMerge.TempMerge_CorpScenario ts ON sps.CorpScenarioId = ts.CorpScenIdSrc)
	                    source (TrgScenId, ReportDate)
	                    ON source.TrgScenId = target.CorpScenarioId
	                    WHEN NOT MATCHED THEN
	                    INSERT (ProjProjectId, CorpScenarioId, ReportDate, AllCases)
	                    VALUES (1, source.TrgScenId, source.ReportDate, 0);

                    IF @trgScenId <> 1
                    BEGIN
	                    MERGE Cases.Scenario AS target USING
		                    (SELECT 1, cit.TrgCaseId, scs.Deleted 
		                    FROM  {sSourceServerDBName}Cases.Scenario scs
		                    INNER JOIN PhdMerge.TempMerge_CorpScenario ts ON ts.CorpScenIdSrc = @inScenId AND scs.CorpScenarioId = 1
		                    INNER JOIN @CaseIdMapTable cit ON cit.SrcCaseId = scs.CaseCaseId) AS
		                    source (TrgScenId, TrgCaseId, Deleted)
		                    ON source.TrgCaseId = target.CaseCaseId
		                    WHEN NOT MATCHED THEN
		                    INSERT (ProjProjectId, CorpScenarioId, CaseCaseId, Deleted)
		                    VALUES (1, 1, source.TrgCaseId, source.Deleted);

                        MERGE cases.ScenarioSettings AS target USING
		                    (SELECT 1, cit.CaseCaseIdTrg, ss.ExcludeSum, ss.ExcludeCash, ss.ExcludeVol, ss.CaseDiscountFactor,
		                    ss.MaxEcoYears, case when ss.CaseAttributes = 51 then 0 else ss.CaseAttributes end, ss.KillDateLinkId, ss.StartDateLinkId, ss.LifeOption,
		                    ss.UPDMaxEcoYears, ss.UPDDiscountFactor, 0, ss.MinimumLife, ss.ExtendedLife,
		                    ss.CaseCaseId AS SrcCaseId
		                    FROM  {sSourceServerDBName}Cases.ScenarioSettings ss
		                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId cit ON cit.CaseCaseIdSrc = ss.CaseCaseId AND ss.CorpScenarioId = 1 AND cit.IsNewCaseAdded = 1)
	                    AS source(CorpScenarioId, CaseCaseId, ExcludeSum, ExcludeCash, ExcludeVol, CaseDiscountFactor,
		                    MaxEcoYears, CaseAttributes, KillDateLinkId, StartDateLinkId, LifeOption,
		                    UPDMaxEcoYears, UPDDiscountFactor, IsIncremental, MinimumLife, ExtendedLife,
		                    SrcCaseId)
	                    ON source.CaseCaseId = target.CaseCaseId AND source.CorpScenarioId = target.CorpScenarioId
	                    WHEN NOT MATCHED THEN
		                    INSERT(CorpScenarioId, CaseCaseId, ExcludeSum, ExcludeCash, ExcludeVol, CaseDiscountFactor,
		                    MaxEcoYears, CaseAttributes, KillDateLinkId, StartDateLinkId, LifeOption,
		                    UPDMaxEcoYears, UPDDiscountFactor, IsIncremental, MinimumLife, ExtendedLife)
		                    VALUES(1, source.CaseCaseId, source.ExcludeSum, source.ExcludeCash, source.ExcludeVol, source.CaseDiscountFactor,
		                    source.MaxEcoYears, source.CaseAttributes, source.KillDateLinkId, source.StartDateLinkId, source.LifeOption,
		                    source.UPDMaxEcoYears, source.UPDDiscountFactor, source.IsIncremental, source.MinimumLife, source.ExtendedLife)
	                    OUTPUT source.CorpScenarioId, source.SrcCaseId, source.KillDateLinkId, source.StartDateLinkId
	                    INTO @SrcLDTable(scenId, caseId, SrcKillLinkDateId, SrcStartLinkDateId);

	                    MERGE corp.LinkDate AS target USING 
		                    (SELECT 1 AS CorpScenarioId, ld.LinkDateId, COALESCE(cit.TrgCaseId, 0) AS CaseCaseId, ld.LinkDate, ld.LinkTime, ld.LinkType, 
		                    ld.Offset, tp.CorpProdIdTrg AS ProductId, ld.LinkSegment, ld.CumVal, ld.TypeOf, t.CaseCaseIdTrg AS TrgCaseId
		                    FROM {sSourceServerDBName}Cases.ScenarioSettings ss
		                    INNER JOIN {sSourceServerDBName}Corp.LinkDate ld ON ld.LinkDateId = ss.KillDateLinkId AND ss.CorpScenarioId = 1
		                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON tp.CorpProdIdSrc = ld.ProductId
		                    LEFT JOIN @CaseIdMapTable cit ON cit.SrcCaseId = ld.CaseCaseId
		                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON t.CaseCaseIdSrc = ss.CaseCaseId
		                    INNER JOIN @SrcLDTable sld ON sld.scenId = 1 AND sld.caseId = ss.CaseCaseId)
		                    AS source(scenId, LinkDateId, CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf, TrgCaseId) 
		                    ON 1 = 0
		                    WHEN NOT MATCHED THEN
			                    INSERT(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
			                    VALUES(source.CaseCaseId, source.LinkDate, source.LinkTime, source.LinkType, source.Offset, source.ProductId, source.LinkSegment, source.CumVal, source.TypeOf)
		                    OUTPUT source.scenId, source.TrgCaseId, source.linkdateId, Inserted.LinkDateId INTO @LDMapTable;

	                    UPDATE cases.ScenarioSettings
	                    SET KillDateLinkId = nldt.TrgLinkDateId
	                    FROM cases.ScenarioSettings ss INNER JOIN @LDMapTable nldt ON nldt.scenId = ss.CorpScenarioId AND nldt.caseId = ss.CaseCaseId AND nldt.SrcLinkDateId = ss.KillDateLinkId;
	                    DELETE FROM @LDMapTable;

	                    MERGE corp.LinkDate AS target USING 
		                    (SELECT 1 AS CorpScenarioId, ld.LinkDateId, COALESCE(cit.TrgCaseId, 0) AS CaseCaseId, 
                            case when ld.LinkType = 10 then dateadd(day, ld.Offset, ld.LinkDate) else ld.LinkDate end, 
                            ld.LinkTime, 
                            case when ld.LinkType = 10 then 0 else ld.LinkType end, 
		                    case when ld.LinkType = 10 then 0 else ld.Offset end, 
                            tp.CorpProdIdTrg AS ProductId, ld.LinkSegment, ld.CumVal, ld.TypeOf, t.CaseCaseIdTrg AS TrgCaseId
		                    FROM {sSourceServerDBName}Cases.ScenarioSettings ss
		                    INNER JOIN {sSourceServerDBName}Corp.LinkDate ld ON ld.LinkDateId = ss.StartDateLinkId AND ss.CorpScenarioId = 1
		                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON tp.CorpProdIdSrc = ld.ProductId
		                    LEFT JOIN @CaseIdMapTable cit ON cit.SrcCaseId = ld.CaseCaseId
		                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON t.CaseCaseIdSrc = ss.CaseCaseId
		                    INNER JOIN @SrcLDTable sld ON sld.scenId = 1 AND sld.caseId = ss.CaseCaseId)
		                    AS source(scenId, LinkDateId, CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf, TrgCaseId) 
		                    ON 1 = 0
		                    WHEN NOT MATCHED THEN
			                    INSERT(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
			                    VALUES(source.CaseCaseId, source.LinkDate, source.LinkTime, source.LinkType, source.Offset, source.ProductId, source.LinkSegment, source.CumVal, source.TypeOf)
		                    OUTPUT source.scenId, source.TrgCaseId, source.linkdateId, Inserted.LinkDateId INTO @LDMapTable;

	                    UPDATE cases.ScenarioSettings
	                    SET StartDateLinkId = nldt.TrgLinkDateId
	                    FROM cases.ScenarioSettings ss INNER JOIN @LDMapTable nldt ON nldt.scenId = ss.CorpScenarioId AND nldt.caseId = ss.CaseCaseId AND nldt.SrcLinkDateId = ss.StartDateLinkId;
	                    DELETE FROM @LDMapTable;
	                    DELETE FROM @SrcLDTable;
                    END -- IF @trgScenId <> 1

                    MERGE Cases.Scenario AS target USING
	                    (SELECT ts.CorpScenIdTrg, cit.TrgCaseId, scs.Deleted 
	                    FROM {sSourceServerDBName}Cases.Scenario scs
	                    INNER JOIN PhdMerge.TempMerge_CorpScenario ts ON scs.CorpScenarioId = ts.CorpScenIdSrc
	                    INNER JOIN @CaseIdMapTable cit ON cit.SrcCaseId = scs.CaseCaseId) AS
	                    source (TrgScenId, TrgCaseId, Deleted)
	                    ON source.TrgCaseId = target.CaseCaseId AND source.TrgScenId = target.CorpScenarioId
	                    WHEN NOT MATCHED THEN
	                    INSERT (ProjProjectId, CorpScenarioId, CaseCaseId, Deleted)
	                    VALUES (1, source.TrgScenId, source.TrgCaseId, source.Deleted);

                    MERGE cases.ScenarioSettings AS target USING
	                    (SELECT cs.CorpScenIdTrg, cit.TrgCaseId, ss.ExcludeSum, ss.ExcludeCash, ss.ExcludeVol, ss.CaseDiscountFactor,
	                    ss.MaxEcoYears, ss.CaseAttributes, ss.KillDateLinkId, ss.StartDateLinkId, ss.LifeOption,
	                    ss.UPDMaxEcoYears, ss.UPDDiscountFactor, ss.IsIncremental, ss.MinimumLife, ss.ExtendedLife,
	                    ss.CaseCaseId AS SrcCaseId
	                    FROM {sSourceServerDBName}Cases.ScenarioSettings ss
	                    INNER JOIN PhdMerge.TempMerge_CorpScenario cs ON cs.CorpScenIdSrc = ss.CorpScenarioId
	                    INNER JOIN @CaseIdMapTable cit ON cit.scenId = ss.CorpScenarioId AND cit.SrcCaseId = ss.CaseCaseId) AS

	                    source(CorpScenarioId, CaseCaseId, ExcludeSum, ExcludeCash, ExcludeVol, CaseDiscountFactor,
		                    MaxEcoYears, CaseAttributes, KillDateLinkId, StartDateLinkId, LifeOption,
		                    UPDMaxEcoYears, UPDDiscountFactor, IsIncremental, MinimumLife, ExtendedLife,
		                    SrcCaseId)

	                    ON source.CaseCaseId = target.CaseCaseId AND source.CorpScenarioId = target.CorpScenarioId

	                    WHEN MATCHED AND @mergeEcoOptions = 1 THEN
		                    UPDATE SET CaseCaseId = source.CaseCaseId, ExcludeSum = source.ExcludeSum, ExcludeCash = source.ExcludeCash, ExcludeVol = source.ExcludeVol, 
		                    CaseDiscountFactor = source.CaseDiscountFactor, MaxEcoYears = source.MaxEcoYears, 
		                    CaseAttributes = source.CaseAttributes, KillDateLinkId = source.KillDateLinkId, StartDateLinkId = source.StartDateLinkId, 
		                    LifeOption = source.LifeOption, UPDMaxEcoYears = source.UPDMaxEcoYears, UPDDiscountFactor = source.UPDDiscountFactor, 
		                    IsIncremental = source.IsIncremental, MinimumLife = source.MinimumLife, ExtendedLife = source.ExtendedLife
	                    WHEN NOT MATCHED THEN
		                    INSERT(CorpScenarioId, CaseCaseId, ExcludeSum, ExcludeCash, ExcludeVol, CaseDiscountFactor,
		                    MaxEcoYears, CaseAttributes, KillDateLinkId, StartDateLinkId, LifeOption,
		                    UPDMaxEcoYears, UPDDiscountFactor, IsIncremental, MinimumLife, ExtendedLife)
		                    VALUES(source.CorpScenarioId, source.CaseCaseId, source.ExcludeSum, source.ExcludeCash, source.ExcludeVol, source.CaseDiscountFactor,
		                    source.MaxEcoYears, source.CaseAttributes, source.KillDateLinkId, source.StartDateLinkId, source.LifeOption,
		                    source.UPDMaxEcoYears, source.UPDDiscountFactor, source.IsIncremental, source.MinimumLife, source.ExtendedLife)
	                    OUTPUT source.CorpScenarioId, source.SrcCaseId, source.KillDateLinkId, source.StartDateLinkId
	                    INTO @SrcLDTable(scenId, caseId, SrcKillLinkDateId, SrcStartLinkDateId);

                    MERGE Cases.Multipliers AS target USING
                    (SELECT tcs.CorpScenIdTrg, cit.TrgCaseId, scm.CaseMultiplier, scm.VolumeMultiplier
                    FROM  {sSourceServerDBName}Cases.Multipliers scm
                    INNER JOIN PhdMerge.TempMerge_CorpScenario tcs ON tcs.CorpScenIdSrc = scm.ScenarioId
                    INNER JOIN @CaseIdMapTable cit ON cit.scenId = scm.ScenarioId AND cit.SrcCaseId = scm.CaseId) 
                    AS source (ScenarioId, CaseId, CaseMultiplier, VolumeMultiplier)
                    ON source.ScenarioId = target.ScenarioId AND source.CaseId = target.CaseId
                    WHEN MATCHED AND @mergeEcoOptions = 1 THEN
                    UPDATE SET CaseMultiplier = source.CaseMultiplier, VolumeMultiplier = source.VolumeMultiplier
                    WHEN NOT MATCHED THEN
                    INSERT (ScenarioId, CaseId, CaseMultiplier, VolumeMultiplier)
                    VALUES (source.ScenarioId, source.CaseId, source.CaseMultiplier, source.VolumeMultiplier);

                    MERGE Cases.VolumeMultipliers AS target USING
                    (SELECT tcs.CorpScenIdTrg, cit.TrgCaseId, tp.CorpProdIdTrg, scvm.multiplier
                    FROM  {sSourceServerDBName}Cases.VolumeMultipliers scvm
                    INNER JOIN PhdMerge.TempMerge_CorpScenario tcs ON tcs.CorpScenIdSrc = scvm.ScenarioId
                    INNER JOIN @CaseIdMapTable cit ON cit.scenId = scvm.ScenarioId AND cit.SrcCaseId = scvm.CaseId
                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON tp.CorpProdIdSrc = scvm.CorpProductId)
                    AS source (ScenarioId, CaseId, CorpProductId, multiplier)
                    ON source.ScenarioId = target.ScenarioId AND source.CaseId = target.CaseId and source.CorpProductId = target.CorpProductId
                    WHEN MATCHED AND @mergeEcoOptions = 1 THEN
                    UPDATE SET multiplier = source.multiplier
                    WHEN NOT MATCHED THEN
                    INSERT (ScenarioId, CaseId, CorpProductId, multiplier)
                    VALUES (source.ScenarioId, source.CaseId, source.CorpProductId, source.multiplier);

                    MERGE Cases.Cutoffs AS target USING
                    (SELECT tcs.CorpScenIdTrg, cit.TrgCaseId, tp.CorpProdIdTrg, scc.CutoffValue, scc.CutoffEnabled
                    FROM  {sSourceServerDBName}Cases.Cutoffs scc
                    INNER JOIN PhdMerge.TempMerge_CorpScenario tcs ON tcs.CorpScenIdSrc = scc.ScenarioId
                    INNER JOIN @CaseIdMapTable cit ON cit.scenId = scc.ScenarioId AND cit.SrcCaseId = scc.CaseId
                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON tp.CorpProdIdSrc = scc.CorpProductId)
                    AS source (ScenarioId, CaseId, CorpProductId, CutoffValue, CutoffEnabled)
                    ON source.ScenarioId = target.ScenarioId AND source.CaseId = target.CaseId and source.CorpProductId = target.CorpProductId
                    WHEN MATCHED AND @mergeEcoOptions = 1 THEN
                    UPDATE SET CutoffValue = source.CutoffValue, CutoffEnabled = source.CutoffEnabled
                    WHEN NOT MATCHED THEN
                    INSERT (ScenarioId, CaseId, CorpProductId, CutoffValue, CutoffEnabled)
                    VALUES (source.ScenarioId, source.CaseId, source.CorpProductId, source.CutoffValue, source.CutoffEnabled);

                    MERGE cases.ScenarioReport AS target USING
                    (SELECT cs.CorpScenIdTrg, cit.TrgCaseId, scsr.ExcludeSum, scsr.ExcludeCash, scsr.ExcludeVol
                     FROM {sSourceServerDBName}Cases.ScenarioReport scsr
                     INNER JOIN PhdMerge.TempMerge_CorpScenario cs ON cs.CorpScenIdSrc = scsr.ScenarioId
                     INNER JOIN @CaseIdMapTable cit ON cit.scenId = scsr.ScenarioId AND cit.SrcCaseId = scsr.CaseId) AS
                        source(ScenarioId, CaseId, ExcludeSum, ExcludeCash, ExcludeVol)
                        ON source.ScenarioId = target.ScenarioId AND source.CaseId = target.CaseId
                        WHEN MATCHED AND @mergeEcoOptions = 1 THEN
                        UPDATE SET ExcludeSum = source.ExcludeSum, ExcludeCash = source.ExcludeCash, ExcludeVol = source.ExcludeVol
                        WHEN NOT MATCHED THEN
                        INSERT(ScenarioId, CaseId, ExcludeSum, ExcludeCash, ExcludeVol)
	                    VALUES(source.ScenarioId, source.CaseId, source.ExcludeSum, source.ExcludeCash, source.ExcludeVol);

                    -- Add rows for default scenario to cases.ScenarioReport
                    IF @trgScenId <> 1
                    BEGIN
                    MERGE cases.ScenarioReport AS target USING
                    (SELECT 1, cit.TrgCaseId, scsr.ExcludeSum, scsr.ExcludeCash, scsr.ExcludeVol
                        FROM {sSourceServerDBName}Cases.ScenarioReport scsr
                        INNER JOIN @CaseIdMapTable cit ON cit.scenId = scsr.ScenarioId AND cit.SrcCaseId = scsr.CaseId) AS
                        source(ScenarioId, CaseId, ExcludeSum, ExcludeVol, ExcludeCash)
                        ON source.ScenarioId = target.ScenarioId AND source.CaseId = target.CaseId
                        WHEN NOT MATCHED THEN
                        INSERT(ScenarioId, CaseId, ExcludeSum, ExcludeCash, ExcludeVol)
                    	VALUES(source.ScenarioId, source.CaseId, source.ExcludeSum, source.ExcludeVol, source.ExcludeCash);
                    END

                    -- =======================================================================
                    --INSERT one link date for each row in the @SrcLDTable
                    -- the table will contain the source link date id AND the inserted id
                    -- FROM the identity column, inserted.LinkDateId
                    -- =======================================================================
	                    MERGE corp.LinkDate AS target USING 
		                    (SELECT tcs.CorpScenIdTrg AS CorpScenarioId, ld.LinkDateId, COALESCE(cit.TrgCaseId, 0) AS CaseCaseId, ld.LinkDate, ld.LinkTime, ld.LinkType, 
		                    ld.Offset, tp.CorpProdIdTrg AS ProductId, ld.LinkSegment, ld.CumVal, ld.TypeOf, t.CaseCaseIdTrg AS TrgCaseId
		                    FROM {sSourceServerDBName}Cases.ScenarioSettings ss
		                    INNER JOIN {sSourceServerDBName}Corp.LinkDate ld ON ld.LinkDateId = ss.KillDateLinkId AND ss.CorpScenarioId = @inScenId
		                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON tp.CorpProdIdSrc = ld.ProductId
		                    LEFT JOIN @CaseIdMapTable cit ON cit.SrcCaseId = ld.CaseCaseId
		                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON t.CaseCaseIdSrc = ss.CaseCaseId
		                    INNER JOIN PhdMerge.TempMerge_CorpScenario tcs ON tcs.CorpScenIdSrc = @inScenId
		                    INNER JOIN @SrcLDTable sld ON sld.scenId = tcs.CorpScenIdTrg AND sld.caseId = ss.CaseCaseId)
		                    AS source(scenId, LinkDateId, CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf, TrgCaseId) 
		                    ON 1 = 0
		                    WHEN NOT MATCHED THEN
			                    INSERT(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
			                    VALUES(source.CaseCaseId, source.LinkDate, source.LinkTime, source.LinkType, source.Offset, source.ProductId, source.LinkSegment, source.CumVal, source.TypeOf)
		                    OUTPUT source.scenId, source.TrgCaseId, source.linkdateId, Inserted.LinkDateId INTO @LDMapTable;

	                    UPDATE cases.ScenarioSettings
	                    SET KillDateLinkId = nldt.TrgLinkDateId
	                    FROM cases.ScenarioSettings ss INNER JOIN @LDMapTable nldt ON nldt.scenId = ss.CorpScenarioId AND nldt.caseId = ss.CaseCaseId AND nldt.SrcLinkDateId = ss.KillDateLinkId;
	                    DELETE FROM @LDMapTable;

	                    MERGE corp.LinkDate AS target USING 
		                    (SELECT tcs.CorpScenIdTrg AS CorpScenarioId, ld.LinkDateId, COALESCE(cit.TrgCaseId, 0) AS CaseCaseId, 
                            case when ld.LinkType = 10 then dateadd(day, ld.Offset, ld.LinkDate) else ld.LinkDate end, ld.LinkTime, 
                            case when ld.LinkType = 10 then 0 else ld.LinkType end, 
		                    case when ld.LinkType = 10 then 0 else ld.Offset end, tp.CorpProdIdTrg AS ProductId, ld.LinkSegment, ld.CumVal, ld.TypeOf, t.CaseCaseIdTrg AS TrgCaseId
		                    FROM {sSourceServerDBName}Cases.ScenarioSettings ss
		                    INNER JOIN {sSourceServerDBName}Corp.LinkDate ld ON ld.LinkDateId = ss.StartDateLinkId AND ss.CorpScenarioId = @inScenId
		                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON tp.CorpProdIdSrc = ld.ProductId
		                    LEFT JOIN @CaseIdMapTable cit ON cit.SrcCaseId = ld.CaseCaseId
		                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON t.CaseCaseIdSrc = ss.CaseCaseId
		                    INNER JOIN PhdMerge.TempMerge_CorpScenario tcs ON tcs.CorpScenIdSrc = @inScenId
		                    INNER JOIN @SrcLDTable sld ON sld.scenId = tcs.CorpScenIdTrg AND sld.caseId = ss.CaseCaseId)
		                    AS source(scenId, LinkDateId, CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf, TrgCaseId) 
		                    ON 1 = 0
		                    WHEN NOT MATCHED THEN
			                    INSERT(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
			                    VALUES(source.CaseCaseId, source.LinkDate, source.LinkTime, source.LinkType, source.Offset, source.ProductId, source.LinkSegment, source.CumVal, source.TypeOf)
		                    OUTPUT source.scenId, source.TrgCaseId, source.linkdateId, Inserted.LinkDateId INTO @LDMapTable;

	                    UPDATE cases.ScenarioSettings
	                    SET StartDateLinkId = nldt.TrgLinkDateId
	                    FROM cases.ScenarioSettings ss INNER JOIN @LDMapTable nldt ON nldt.scenId = ss.CorpScenarioId AND nldt.caseId = ss.CaseCaseId AND nldt.SrcLinkDateId = ss.StartDateLinkId;
                ";

                // Each link date copy uses MERGE with ON 1 = 0, so every source row is inserted
                // and OUTPUT can pair the source LinkDateId with Inserted.LinkDateId. The
                // following UPDATE repoints only those settings rows whose KillDateLinkId or
                // StartDateLinkId still equals that source id. Start dates of LinkType 10 are
                // flattened: with Offset 30, the copy stores LinkDate plus 30 days, LinkType 0 and
                // Offset 0. A link date whose own case is missing from the map gets CaseCaseId 0.
                // Matched settings that were not updated are not output, so their link dates are
                // not copied.
                phdAdo.ExecuteNonQuery(SQLcmd);

                // Set only after the batch returns. By then the batch has also written the target
                // id of each inserted or updated case back into TempMerge_CaseSrcTrgId.
                MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                // The message carries the whole exception text, stack trace included, through
                // Exception.ToString.
                MergeCls.sMsg_CaseMerge = $"Error in AddUpdateTRG_CaseCasesValues().{ex}";
                // The same exception is also passed to the merge logger with a short context
                // message.
                MergeCls.MergeLogger("Error in AddUpdateTRG_CaseCasesValues().", ex);
            }
            // Reached only through the catch. The exception is swallowed, so callers must check
            // the return value and the status message.
            return false;
        }
    }
}
