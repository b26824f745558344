/*
 * Builds phase-configuration and product state for cases, moving data between Clarion-style
 * in-memory queues, the CasePhase DataTable and SQL run through par and the iAdo reader.
 * LoadPhaseConfigs fills ModPhaseQ from Model.PhaseConfiguration and records the highest config id
 * and the ids labelled "Unknown - Gas" and "Unknown - Oil". AddPhases gives each new lsedata
 * case/arc pair a default phase config plus matching CasePhase and qualifierprojs entries, and
 * AddProductsToPhaseConfig inserts missing Model.PhaseConfigProducts rows and mirrors them into
 * PhaseProd. CheckIndQ stores per-arc flags from the current For_File record in indq, and
 * AdjustFromIndQ reads whatever indq entry is in the buffer, so that entry must be loaded first.
 * DoWellCountFancyStuff queues qualifiers lacking a product 4 projection, sets deck projections
 * for them, then runs DoWellCountDumbStuff's SQL and ImportTables.
 */
#pragma warning disable 109
using System;
using System.Data;
using Clarion;

namespace loadDataReader {
    public partial class For_FileCl : claTableClass {

        /// <summary>
        /// Walks lsedata and, for each lse_id/CurArcSeq pair not yet in casephaseq, picks phase
        /// config 7 when MajorPhase is 1 and 8 otherwise. It adds that choice to casephaseq and
        /// CasePhase, makes sure qualifierprojs has entries for the lse_id, and calls
        /// FillForNoForRecords for records without product.
        /// </summary>
        [NonProc]
        public void AddPhases()
        {
            int x = 0;
            int y = 0;
            int loopto = 0;

            // The true and false LogTimeCum calls with the same name bracket this method's timing,
            // so they must stay paired.
            par.LogTimeCum("AddPhases", true);
            x = 1;
            // The record count is read once before the loop; adding to casephaseq or
            // qualifierprojs does not change the lsedata count.
            loopto = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata);
            for (; x <= loopto; x++)
            {
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_lsedata, x);
                // A failed GET ends the whole walk, so any lsedata records after it are not
                // visited.
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                { break; }
                __CLA_CVar_casephaseq.__CLA_RECORD.lse_id = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id;
                __CLA_CVar_casephaseq.__CLA_RECORD.arcid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq;
                // Looks up casephaseq by keys 1 and 2 on the lse_id and arc just set. A nonzero
                // ERRORCODE means the pair is absent, so only new pairs get work. If lsedata holds
                // the same pair twice, the first pass adds it and the second GET succeeds and
                // skips it.
                RTLProcs.GET(__CLA_CVar_casephaseq, 1, 2);
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    // Example: MajorPhase 1 gives y = 7; any other value, including 0, gives y =
                    // 8.
                    if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase == 1)
                    {
                        y = 7;
                    }
                    else
                    {
                        y = 8;
                    }
                    __CLA_CVar_casephaseq.__CLA_RECORD.PhaseConfigId = y;
                    // The key fields are set again next to PhaseConfigId so the added entry
                    // carries this lsedata pair.
                    __CLA_CVar_casephaseq.__CLA_RECORD.lse_id = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id;
                    __CLA_CVar_casephaseq.__CLA_RECORD.arcid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq;
                    RTLProcs.ADD(__CLA_CVar_casephaseq);
                    DataRow dr;

                    // Columns are filled by position as CaseCaseId, CurArcSeq, phase config id, so
                    // their order must match CasePhase's column order.
                    dr = CasePhase.NewRow();
                    dr[0] = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                    dr[1] = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq;
                    dr[2] = y;
                    CasePhase.Rows.Add(dr);
                    __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id;
                    __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq;
                    // qualifierprojs is looked up by lse_id and ArcSeq. When that pair is missing,
                    // two entries are added with ProjHasPrecedence and RecompletionOffset 0: one
                    // for the current arc and one with ArcSeq -999.
                    RTLProcs.GET(__CLA_CVar_qualifierprojs, 1, 2);
                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id;
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq;
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.ProjHasPrecedence = 0;
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.RecompletionOffset = 0;
                        RTLProcs.ADD(__CLA_CVar_qualifierprojs);
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id;
                        // Only the current arc is looked up, so a later arc of the same lse_id
                        // that is also missing adds another -999 entry.
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq = -999;
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.ProjHasPrecedence = 0;
                        __CLA_CVar_qualifierprojs.__CLA_RECORD.RecompletionOffset = 0;
                        RTLProcs.ADD(__CLA_CVar_qualifierprojs);
                    }
                    // FillForNoForRecords runs only for pairs added in this pass, and it receives
                    // the phase config chosen above.
                    if (!GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.HasProduct)
                    {
                        FillForNoForRecords(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, y);
                    }
                }
            }
            par.LogTimeCum("AddPhases", false);
        }

        /// <summary>
        /// Scans CaseProductQueue for entries whose ArcSeq is ThisArc and whose lse_id is ThisCase,
        /// and maps each Pcode to a corporate product id through par.GetCorpProdId. When
        /// Model.PhaseConfigProducts has no row for ThisPhase and that id, it inserts one, reads
        /// its id back and adds a matching PhaseProd entry.
        /// </summary>
        [NonProc]
        public void AddProductsToPhaseConfig(int ThisArc, int ThisPhase, int ThisCase)
        {
            int x = 0;
            int y = 0;
            int by = 0;
            int bx = 0;
            int projBasis = 0;
            int histBasis = 0;
            int isRequired = 0;
            string headbl = null;

            // y holds the queue size, taken once before the loop.
            y = RTLProcs.RECORDS(__CLA_CVar_CaseProductQueue);
            x = 1;

            for (; x <= y; x++)
            {
                RTLProcs.GET(__CLA_CVar_CaseProductQueue, x);
                // A failed GET returns from the method, so no entry after it is examined.
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                { return; }
                if (ThisArc == __CLA_CVar_CaseProductQueue.__CLA_RECORD.ArcSeq && ThisCase == __CLA_CVar_CaseProductQueue.__CLA_RECORD.lse_id)
                {

                    // The try covers one matching entry, so a failure is logged with that entry's
                    // lse_id and Pcode and the loop goes on to the next one.
                    try
                    {
                        by = par.GetCorpProdId(__CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode);

                        // Corporate ids of zero or below are skipped. Inside a for loop, continue
                        // still runs x++.
                        if (by <= 0)
                        {
                            continue;
                        }
                        // A ThisPhase of zero or below makes the method do nothing with any entry;
                        // by > 0 already holds at this point.
                        if (ThisPhase > 0 && by > 0)
                        {
                            bx = 0;
                            projBasis = __CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis;
                            histBasis = __CLA_CVar_CaseProductQueue.__CLA_RECORD.HistBasis;
                            headbl = "select min(tab.ModelPhaseConfigProductsId) from Model.PhaseConfigProducts tab where tab.ModelPhaseConfigurationId = " + Convert.ToString(ThisPhase) + " and tab.CorpProductId = " + Convert.ToString(by);
                            // A result of zero or below is taken to mean no row exists yet for
                            // this phase config and product pair.
                            bx = par.QuerySingleValue(headbl);
                            if (bx <= 0)
                            {
                                // Example: by = 7 is inserted with IsRequired 1, while by = 4 is
                                // inserted with IsRequired 0.
                                if (by == 1 || by == 2 || by == 7 || by == 8)
                                {
                                    isRequired = 1;
                                }
                                else
                                {
                                    isRequired = 0;
                                }
                                // IsPublished is always 1; ProjectionBasis and HistoryBasis come
                                // from the queue entry's ProjBasis and HistBasis.
                                headbl = "insert into Model.PhaseConfigProducts (ModelPhaseConfigurationId,CorpProductId,IsPublished, " + "IsRequired,ProjectionBasis,HistoryBasis) values(" + Convert.ToString(ThisPhase) + "," + Convert.ToString(by) + " , 1, " + Convert.ToString(isRequired) + ", " + Convert.ToString(projBasis) + "," + Convert.ToString(histBasis) + ")";
                                bx = par.NonQuery(headbl);
                                headbl = "select min(tab.ModelPhaseConfigProductsId) from Model.PhaseConfigProducts tab where tab.ModelPhaseConfigurationId = " + Convert.ToString(ThisPhase) + " and tab.CorpProductId = " + Convert.ToString(by);
                                // The new row's id is read back with the same min() query, so bx
                                // ends up as the lowest id for the pair.
                                bx = par.QuerySingleValue(headbl);
                                // The PhaseProd entry is added only when the read-back id is
                                // positive.
                                if (bx > 0)
                                {
                                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigId = ThisPhase;
                                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.CorpProdId = by;
                                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigProductId = bx;
                                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.ProjBasis = projBasis;
                                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.HistBasis = histBasis;
                                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.isRequired = false;
                                    // Example: ProjBasis 1 with HistBasis 2 sets NeedsForm. The
                                    // BinForm is then copied, and a null BinForm is stored as an
                                    // empty string.
                                    if (projBasis == 3 || histBasis == 2)
                                    {
                                        GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.NeedsForm = true;
                                        if (__CLA_CVar_CaseProductQueue.__CLA_RECORD.BinForm != null)
                                        {
                                            GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.BinForm = __CLA_CVar_CaseProductQueue.__CLA_RECORD.BinForm;
                                        }
                                        else
                                        {
                                            GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.BinForm = "";
                                        }
                                    }
                                    else
                                    {
                                        GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.NeedsForm = false;
                                    }
                                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_PhaseProd);
                                }
                            }

                        }
                    }
                    catch (Exception)
                    {
                        // The exception is logged and not rethrown, so the caller sees no failure.
                        par.LogError(__CLA_CVar_CaseProductQueue.__CLA_RECORD.lse_id, "Error adding phase config product " + Convert.ToString(__CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode));
                    }
                }
            }
        }

        /// <summary>
        /// Clears ModPhaseQ, PhaseProd and the three tracked ids, then rebuilds them from every
        /// Model.PhaseConfiguration row before calling par.LoadPhaseConfig.
        /// </summary>
        [NonProc]
        public void LoadPhaseConfigs(bool addprod)
        {
            int x = 0;
            int y = 0;
            int z = 0;
            ClaString label = new ClaString(70);
            int i = 0;

            par.LogTimeCum("LoadPhaseConfigs", true);

            // These resets stop values from an earlier load from surviving. If no label matches,
            // ukgas or ukoil stays 0.
            ukgas = 0;
            ukoil = 0;
            RTLProcs.FREE(__CLA_CVar_ModPhaseQ);
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_PhaseProd);
            highestphaseconfig = 0;

            // The reader reads columns by position (0 id, 1 label, 2 major phase, 3 attribute), so
            // the select list order must not change.
            iAdo.CmdText = "select pcp.ModelPhaseConfigurationId,pcp.Label,pcp.MajorPhaseId,pcp.PhaseAttribute from Model.PhaseConfiguration pcp";
            iAdo.CmdType = System.Data.CommandType.Text;
            iAdo.clearParameters();
            try
            {
                iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    i = iAdo.GetInt32(0);
                    x = i;
                    label.AssignString(iAdo.GetString(1));
                    i = iAdo.GetInt32(2);
                    y = i;
                    i = iAdo.GetInt32(3);
                    z = i;
                    __CLA_CVar_ModPhaseQ.__CLA_RECORD.MajorPhaseId = y;
                    __CLA_CVar_ModPhaseQ.__CLA_RECORD.label.AssignString(label);
                    __CLA_CVar_ModPhaseQ.__CLA_RECORD.phaseid = x;
                    __CLA_CVar_ModPhaseQ.__CLA_RECORD.Attr = z;
                    // Config ids 10 and 11 are left out of ModPhaseQ but still count for the label
                    // checks and for highestphaseconfig. Example: if 11 is the largest id,
                    // highestphaseconfig becomes 11 even though it is not queued.
                    if (x != 10 && x != 11)
                    {
                        RTLProcs.ADD(__CLA_CVar_ModPhaseQ);
                    }
                    // CLIP removes the trailing padding of the fixed 70-character label, so the
                    // comparison needs the exact label text.
                    if (RTLSupport.StringEqual(RTLProcs.CLIP(label), "Unknown - Gas"))
                    {
                        ukgas = x;
                    }
                    if (RTLSupport.StringEqual(RTLProcs.CLIP(label), "Unknown - Oil"))
                    {
                        ukoil = x;
                    }
                    if (x > highestphaseconfig)
                    {
                        highestphaseconfig = x;
                    }
                }
                iAdo.CloseReader();
            }
            catch (Exception exc)
            {
                // The error is logged against whichever lse_id is currently in the lsedata buffer.
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, "LoadPhaseConfigs: " + exc.Message);
            }


            par.LogTimeCum("LoadPhaseConfigs", false);

            // par.LoadPhaseConfig runs even when the read above failed and was logged.
            par.LoadPhaseConfig();
        }
        /// <summary>
        /// Runs two SQL statements over the same join. They target product 4 projections with
        /// LockMajorEUR 0 in #CaseJoin cases whose phase config has CorpProductId 4 with
        /// ProjectionBasis 1. The insert appends one segment after each projection's last segment,
        /// and the update then sets LockMajorEUR to 1 for those same projections. The insert must
        /// run first, because after the update those projections no longer pass the LockMajorEUR =
        /// 0 filter.
        /// </summary>
        [NonProc]
        void DoWellCountDumbStuff()
        {
            __CLA_WellCountProjQ__CLA_ID_46 _CLA_CVar_wellcountprojq = new __CLA_WellCountProjQ__CLA_ID_46();

            string headbl = null;
            string before = null;
            string wherex = null;
            string uqual = null;
            string constjoin = null;
            string fullstucky = null;

            // Each fragment ends with a space so the pieces join into valid SQL. The same pieces
            // are reused in both statements, so both select the same projections.
            headbl = "from Cases.ProjectionQualifier cpq ";
            before = "inner join #CaseJoin cj on cj.CaseCaseId = cpq.CaseCaseId inner join Model.PhaseConfigProducts mpcp on mpcp.ModelPhaseConfigurationId = cpq.ModelPhaseConfigurationId ";
            uqual = "and mpcp.CorpProductId = 4 and mpcp.ProjectionBasis = 1 inner join Cases.ProductProjection cpp on cpp.CaseProjectionQualifierId = cpq.CaseProjectionQualifierId and cpp.ProductId = 4 ";
            constjoin = "inner join Model.MML_CaseProdModelLink mm on mm.CaseProductProjectionId = cpp.CaseProductProjectionId inner join Model.ProjSegment mps on mps.ModelProjectionId = mm.ModelProjectionId ";
            // The correlated subquery keeps only each projection's highest Segment, so each
            // projection gets exactly one new segment, numbered from that maximum plus one.
            wherex = "where cpp.LockMajorEUR = 0 and mps.Segment = (select max(mps2.Segment)  from Model.ProjSegment mps2 where mps2.ModelProjectionId = mps.ModelProjectionId  group by ModelProjectionId) ";
            fullstucky = "insert into Model.ProjSegment (ModelProjectionId,Segment,ProjectionType,SegmentLength,Qi,Qf,Decline,BFactor,SegmentCum,DMin,SolveFor) ";
            // Qi and Qf both take the last segment's Qf, or 1 when it is 0. Example: a Qf of 0
            // gives Qi = Qf = 1, and a Qf of 250 gives 250 for both. The other inserted values are
            // fixed constants.
            fullstucky = fullstucky + "select mm.ModelProjectionId,mps.Segment+1,1,94694400, (CASE mps.Qf WHEN 0 THEN 1 ELSE mps.Qf END),(CASE mps.Qf WHEN 0 THEN 1 ELSE mps.Qf END),0,0,0,0,8 ";
            fullstucky = fullstucky + headbl + before + uqual + constjoin + wherex;
            // #CaseJoin is a temp table, so it must exist on the connection par.NonQuery uses.
            par.NonQuery(fullstucky);

            fullstucky = "update Cases.ProductProjection set LockMajorEUR = 1 where CaseProductProjectionId in (select cpp.CaseProductProjectionId ";
            fullstucky = fullstucky + headbl + before + uqual + constjoin + wherex + ")";
            par.NonQuery(fullstucky);
        }
        /// <summary>
        /// First queues one entry per #CaseJoin case and #QualJoin qualifier whose config's product
        /// 4 has ProjectionBasis 1 and no product 4 projection, but does have a projection for the
        /// config's MajorPhaseId. Next, for each queued entry, it finds the case's latest positive
        /// product 4 production and calls SetDeckProj. It then runs DoWellCountDumbStuff and
        /// ImportTables. Any failure along the way adds one UserErrorQ entry.
        /// </summary>
        [NonProc]
        void DoWellCountFancyStuff()
        {
            string headbl = null;
            string before = null;
            string addy = null;
            string constjoin = null;
            string wherex = null;

            bool wheredbn = false;
            int j = 0;
            int i = 0;
            int stupid = 0;
            double here = 0;
            int dummy = 0;
            int yr = 0;
            int mo = 0;
            int dayst = 0;
            int kPcid = 0;

            __CLA_WellCountProjQ__CLA_ID_47 _CLA_CVar_wellcountprojq = new __CLA_WellCountProjQ__CLA_ID_47();

            // dummy tracks the lse id handled last; starting at -99 makes sure the first row
            // queries production.
            dummy = -99;

            par.LogTimeCum("DoWellCountFancyStuff", true);

            headbl = "select cj.Lse_Id, qj.ArcSeq, cpq.ModelPhaseConfigurationId from #CaseJoin cj inner join Cases.ProjectionQualifier cpq ";
            before = "on cpq.CaseCaseId = cj.CaseCaseId inner join Model.PhaseConfigProducts mpcp on mpcp.ModelPhaseConfigurationId = cpq.ModelPhaseConfigurationId and mpcp.CorpProductId = 4 and mpcp.ProjectionBasis = 1 ";
            addy = "inner join Model.PhaseConfiguration mpc on mpc.ModelPhaseConfigurationId = cpq.ModelPhaseConfigurationId ";
            constjoin = "left outer join Cases.ProductProjection cpp on cpp.CaseProjectionQualifierId = cpq.CaseProjectionQualifierId and cpp.ProductId = 4 inner join #QualJoin qj on qj.CorpQualifierId = cpq.CorpQualifierId ";
            wherex = "left outer join Cases.ProductProjection cpp2 on cpp2.CaseProjectionQualifierId = cpq.CaseProjectionQualifierId and cpp2.ProductId = mpc.MajorPhaseId ";
            // Rows are ordered by casecaseid, so rows for the same case are next to each other and
            // can reuse one production lookup.
            iAdo.CmdText = headbl + before + addy + constjoin + wherex + "where cpp.CaseProductProjectionId is null and cpp2.CaseProductProjectionId is not null order by cj.casecaseid";
            iAdo.CmdType = System.Data.CommandType.Text;
            iAdo.clearParameters();

            try
            {
                par.LogTimeCum("WellStuff1", true);

                iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    j = iAdo.GetInt32(0);
                    _CLA_CVar_wellcountprojq.__CLA_RECORD.lseid = j;
                    j = iAdo.GetInt32(1);
                    _CLA_CVar_wellcountprojq.__CLA_RECORD.qualid = j;
                    j = iAdo.GetInt32(2);
                    // Example: config id 9 or 13 gives LockEUR 0, and any other id gives LockEUR
                    // 1.
                    if (j == 9 || j == 13)
                    {
                        _CLA_CVar_wellcountprojq.__CLA_RECORD.LockEUR = 0;
                    }
                    else
                    {
                        _CLA_CVar_wellcountprojq.__CLA_RECORD.LockEUR = 1;
                    }
                    RTLProcs.ADD(_CLA_CVar_wellcountprojq);
                }
                iAdo.CloseReader();
                par.LogTimeCum("WellStuff1", false);

                par.LogTimeCum("WellStuff2", true);

                // i holds the previous row's qualid; starting it at -333 makes the first row count
                // as a qualid change.
                i = -333;
                j = 1;
                int loopto = RTLProcs.RECORDS(_CLA_CVar_wellcountprojq);
                for (j = 1; j <= loopto; j++)
                {
                    RTLProcs.GET(_CLA_CVar_wellcountprojq, j);
                    stupid = _CLA_CVar_wellcountprojq.__CLA_RECORD.lseid;

                    // A row is processed only when par.GetLseData returns false for its lse id.
                    // The production query below then reads CaseCaseId from the lsedata buffer.
                    // Skipped rows leave i and dummy unchanged.
                    if (par.GetLseData(_CLA_CVar_wellcountprojq.__CLA_RECORD.lseid) != true)
                    {
                        // The lookup runs only when the lse id differs from the previous processed
                        // row. Otherwise yr, mo, kPcid and wheredbn carry over from that row.
                        if (stupid != dummy)
                        {
                            dummy = -333;
                            wheredbn = false;
                            // top 1 with a descending month order returns the latest month with a
                            // positive amount. If there is none, wheredbn stays false and
                            // SetDeckProj receives -2.
                            iAdo.CmdText = "select top 1 year(cmp.ProductionMonth),month(cmp.ProductionMonth),cmp.ProductionAmount from Cases.MonthlyProduction cmp where cmp.CaseCaseId = " + Convert.ToString(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId) + " and cmp.CorpProductId = 4 and cmp.ProductionAmount > 0 order by cmp.ProductionMonth desc";
                            iAdo.CmdType = System.Data.CommandType.Text;
                            iAdo.clearParameters();

                            iAdo.ExecuteReader();
                            while (iAdo.Read())
                            {
                                yr = iAdo.GetInt32(0);
                                mo = iAdo.GetInt32(1);
                                here = iAdo.GetDouble(2);
                                // Only a converted amount above zero sets wheredbn; a converted
                                // value of 0 counts as no production.
                                kPcid = ClaUtils.IntNoRoundToNumericTypeValue<int>(here);

                                if (kPcid > 0)
                                {
                                    wheredbn = true;
                                }
                                dummy = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                            }
                            iAdo.CloseReader();
                            // dayst is the first day of the month after the latest production
                            // month. Example: month 12 gives month 13, which DATE carries into
                            // January of the next year.
                            dayst = RTLProcs.DATE(1 + mo, 1, yr);
                        }

                        // SaveSegment is reset to 0 whenever the qualifier changes between
                        // consecutive processed rows, before SetDeckProj runs for the new
                        // qualifier.
                        if (i != _CLA_CVar_wellcountprojq.__CLA_RECORD.qualid)
                        {
                            dummy = -999;
                            SaveSegment = 0;
                        }

                        // Without positive production, SetDeckProj gets -2 and 1 in place of the
                        // start date and the production value.
                        if (!wheredbn)
                        {
                            SetDeckProj(-2, 4, 1, _CLA_CVar_wellcountprojq.__CLA_RECORD.lseid, _CLA_CVar_wellcountprojq.__CLA_RECORD.qualid, _CLA_CVar_wellcountprojq.__CLA_RECORD.LockEUR, -1, false, false, 1);
                        }
                        else
                        {
                            SetDeckProj(dayst, 4, kPcid, _CLA_CVar_wellcountprojq.__CLA_RECORD.lseid, _CLA_CVar_wellcountprojq.__CLA_RECORD.qualid, _CLA_CVar_wellcountprojq.__CLA_RECORD.LockEUR, -1, false, false, 1);
                        }

                        i = _CLA_CVar_wellcountprojq.__CLA_RECORD.qualid;
                        // Storing this lse id lets the next row for the same lse id skip the
                        // production query.
                        dummy = stupid;
                    }
                }

                par.LogTimeCum("WellStuff2", false);

                par.LogTimeCum("WellStuff3", true);

                // The SQL in DoWellCountDumbStuff runs after all SetDeckProj calls in this pass.
                DoWellCountDumbStuff();

                par.LogTimeCum("WellStuff3", false);

                par.LogTimeCum("WellStuff4", true);
                ImportTables();
                par.LogTimeCum("WellStuff4", false);
            }
            catch (Exception)
            {
                // An exception in any step, including ImportTables, skips the steps after it and
                // adds one UserErrorQ entry with casecaseid 0.
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Error generating wellcount projections.");
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
            }
            par.LogTimeCum("DoWellCountFancyStuff", false);
        }

        /// <summary>
        /// Handles only For_File records with ProductCode 1, 2, 9 or 10. It finds or creates the
        /// indq entry for the record's ArcSeq and, unless TypeCurve is 6, sets that code's flag to
        /// 2 when Q_Beg[0] is positive and to 1 otherwise. For codes 9 and 10, TypeCurve 9 or 10
        /// also stores CumXProd.
        /// </summary>
        [NonProc]
        void CheckIndQ()
        {
            if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode != 1 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode != 2 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode != 9 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode != 10)
            {
                return;
            }
            __CLA_CVar_indq.__CLA_RECORD.arcseq = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq;
            // Looks up indq by key 1, which is the arcseq just set.
            RTLProcs.GET(__CLA_CVar_indq, new int[] { 1 });
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
            {
                // CLEAR zeroes the buffer, so a new entry starts with every flag 0, meaning no
                // record of that code has been seen for the arc. AdjustFromIndQ relies on this
                // with its > 0 tests.
                RTLProcs.CLEAR(__CLA_CVar_indq.__CLA_RECORD);
                __CLA_CVar_indq.__CLA_RECORD.arcseq = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq;
                RTLProcs.ADD(__CLA_CVar_indq);
            }
            if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 1 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve != 6)
            {
                // Example: ProductCode 1, TypeCurve 3 and Q_Beg[0] = 0 give gaspr = 1; a Q_Beg[0]
                // of 5 would give 2.
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_Beg[0] > 0)
                {
                    __CLA_CVar_indq.__CLA_RECORD.gaspr = 2;
                }
                else
                {
                    __CLA_CVar_indq.__CLA_RECORD.gaspr = 1;
                }
            }
            if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 2 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve != 6)
            {
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_Beg[0] > 0)
                {
                    __CLA_CVar_indq.__CLA_RECORD.oilpr = 2;
                }
                else
                {
                    __CLA_CVar_indq.__CLA_RECORD.oilpr = 1;
                }
            }
            if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 9 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve != 6)
            {
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 10 || GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 9)
                {
                    __CLA_CVar_indq.__CLA_RECORD.gorcp = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.CumXProd;
                }
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_Beg[0] > 0)
                {
                    __CLA_CVar_indq.__CLA_RECORD.gorpr = 2;
                }
                else
                {
                    __CLA_CVar_indq.__CLA_RECORD.gorpr = 1;
                }
            }
            if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 10 && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve != 6)
            {
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 10 || GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve == 9)
                {
                    __CLA_CVar_indq.__CLA_RECORD.yldcp = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.CumXProd;
                }
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.Q_Beg[0] > 0)
                {
                    __CLA_CVar_indq.__CLA_RECORD.yldpr = 2;
                }
                else
                {
                    __CLA_CVar_indq.__CLA_RECORD.yldpr = 1;
                }
            }
            // PUT writes the updated flags back to the indq entry that was just fetched or added.
            RTLProcs.PUT(__CLA_CVar_indq);
        }

        /// <summary>
        /// Changes the current CaseProductQueue entry's ProjBasis from 1 to 3 when any of four
        /// Pcode, MajorPhase and indq flag combinations holds, then writes it back. It uses the
        /// indq and lsedata buffers as they are, so both must already hold the entries for this
        /// product.
        /// </summary>
        [NonProc]
        void AdjustFromIndQ()
        {
            bool x = false;

            x = false;
            // Example: Pcode 9, MajorPhase 2, gorpr 1, ProjBasis 1, gaspr 2 and oilpr 1 meet this
            // test, so ProjBasis becomes 3.
            if (__CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode == 9 && GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase == 2 && __CLA_CVar_indq.__CLA_RECORD.gorpr == 1 && __CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis == 1 && __CLA_CVar_indq.__CLA_RECORD.gaspr > 0 && __CLA_CVar_indq.__CLA_RECORD.oilpr > 0)
            {
                x = true;
            }
            if (__CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode == 10 && GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase == 1 && __CLA_CVar_indq.__CLA_RECORD.yldpr == 1 && __CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis == 1 && __CLA_CVar_indq.__CLA_RECORD.gaspr > 0 && __CLA_CVar_indq.__CLA_RECORD.oilpr > 0)
            {
                x = true;
            }
            // Unlike the first two tests, this one needs gaspr to be exactly 1 and gorpr to be 2.
            if (__CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode == 1 && GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase == 2 && __CLA_CVar_indq.__CLA_RECORD.gorpr == 2 && __CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis == 1 && __CLA_CVar_indq.__CLA_RECORD.gaspr == 1 && __CLA_CVar_indq.__CLA_RECORD.oilpr > 0)
            {
                x = true;
            }
            if (__CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode == 2 && GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase == 1 && __CLA_CVar_indq.__CLA_RECORD.yldpr == 2 && __CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis == 1 && __CLA_CVar_indq.__CLA_RECORD.gaspr > 0 && __CLA_CVar_indq.__CLA_RECORD.oilpr == 1)
            {
                x = true;
            }
            // PUT runs only when a test matched, so unmatched entries stay unchanged in the queue.
            if (x)
            {
                __CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis = 3;
                RTLProcs.PUT(__CLA_CVar_CaseProductQueue);
            }
        }
    }
}
