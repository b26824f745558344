/*
 * Supports a data load by keeping lease/product bookkeeping and unit conventions for the
 * For_FileCl table class. SetFlattQ logs a flat product in a queue and removes its rows from two
 * projection DataTables. SetCPS uses the cpsq queue as a seen-set, so each stream key reaches
 * CaseProductStream at most once. GetScale and CheckFormulaScale read unit scales and swap the
 * current For_File record's unit codes between paired values. CheckAllConv stages each case's
 * product units in a temp table and links each case to an existing or new Corp convention through
 * SQL. All of them read shared global queue buffers and the current For_File record, so what those
 * buffers hold when a method is called decides its result.
 */
#pragma warning disable 1591

namespace loadDataReader
{
    using System;
    using System.Data;
    using Clarion;
    using System.Runtime.CompilerServices;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.CreateDal;
    using PRIVARA.PhdSql.Tables;
    
    public partial class For_FileCl : claTableClass
    {
        /// <summary>
        /// Queues a flat-product key and deletes its rows from ModelProjection and
        /// CaseProductProjection. Rows match on columns 0, 1 and 2 against lseid, flatpcode and
        /// arcseq. The queue record takes its lease id from the current For_File record, not from
        /// the lseid argument.
        /// </summary>
        [NonProc()]
        private void SetFlattQ(int arcseq, int flatpcode, int lseid)
        {
            DataRow row;
            int index = 0;
            int rowCount = 0;
            this.__CLA_CVar_flattq.__CLA_RECORD.lse_id = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID;
            this.__CLA_CVar_flattq.__CLA_RECORD.arcseq = arcseq;
            this.__CLA_CVar_flattq.__CLA_RECORD.pcode = flatpcode;
            RTLProcs.ADD(this.__CLA_CVar_flattq);
            rowCount = this.ModelProjection.Rows.Count;
            index = rowCount - 1;
            // Walks backwards from the last row to index 0, so a row that Delete takes out of the
            // collection cannot shift a row not yet visited. With an empty table the start index
            // is -1 and the body never runs.
            for (int lastIndex = 0, step = -1; ((step >= 0) && (index <= lastIndex)) || ((step < 0) && (index >= lastIndex)); index += -1)
            {
                row = this.ModelProjection.Rows[index];
                if ((RTLSupport.ClaOperators.ClaValueEquality(row[0], lseid) && RTLSupport.ClaOperators.ClaValueEquality(row[1], flatpcode) && RTLSupport.ClaOperators.ClaValueEquality(row[2], arcseq)))
                {
                    row.Delete();
                }
            }
            // The same backward delete runs on the second projection table with the same
            // three-column match.
            rowCount = this.CaseProductProjection.Rows.Count;
            index = rowCount - 1;
            for (int lastIndex = 0, step = -1; ((step >= 0) && (index <= lastIndex)) || ((step < 0) && (index >= lastIndex)); index += -1)
            {
                row = this.CaseProductProjection.Rows[index];
                if ((RTLSupport.ClaOperators.ClaValueEquality(row[0], lseid) && RTLSupport.ClaOperators.ClaValueEquality(row[1], flatpcode) && RTLSupport.ClaOperators.ClaValueEquality(row[2], arcseq)))
                {
                    row.Delete();
                }
            }
            return;
        }
        
        /// <summary>
        /// Records a case-product stream once per key. Nothing happens unless lseid, stream and
        /// pcode are all positive. The first time a (lseid, pcode, stream) key is seen, an entry
        /// with arcseq -2 is added to cpsq and a row is added to CaseProductStream. A second entry
        /// with arcseq -999 is added when arcseq equals the lease's current archive sequence and
        /// stream is 1. LogTimeCum brackets the work with start and end timing calls.
        /// </summary>
        [NonProc()]
        public void SetCPS(int lseid, int stream, int pcode, int affectecl, int comb, int arcseq)
        {
            DataRow row;
            int streamNo = 0;
            int currentArcSeq = 0;
            this.par.LogTimeCum(new ClaString("SetCPS"), true);
            // The current archive sequence is read from the lsedata buffer before
            // GetLseData(lseid) is called.
            currentArcSeq = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq;
            // When GetLseData returns true, currentArcSeq is replaced, and the -999 branch then
            // runs only for an arcseq equal to that replacement value.
            if (this.par.GetLseData(lseid))
            {
                currentArcSeq = -55555;
            }
            streamNo = stream;
            if ((((lseid > 0) && (streamNo > 0)) && (pcode > 0)))
            {
                this.__CLA_CVar_cpsq.__CLA_RECORD.lseid = lseid;
                this.__CLA_CVar_cpsq.__CLA_RECORD.pcode = pcode;
                this.__CLA_CVar_cpsq.__CLA_RECORD.arcseq = -2;
                this.__CLA_CVar_cpsq.__CLA_RECORD.stream = streamNo;
                // The keyed GET on all four fields is a membership test, and a nonzero ERRORCODE
                // means the key is not yet in cpsq.
                RTLProcs.GET(this.__CLA_CVar_cpsq, new int[] { 1, 2, 3, 4 });
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    // The key fields are assigned again before ADD, so the added entry carries
                    // these values whatever the failed GET left in the buffer.
                    this.__CLA_CVar_cpsq.__CLA_RECORD.lseid = lseid;
                    this.__CLA_CVar_cpsq.__CLA_RECORD.pcode = pcode;
                    this.__CLA_CVar_cpsq.__CLA_RECORD.arcseq = -2;
                    this.__CLA_CVar_cpsq.__CLA_RECORD.stream = streamNo;
                    RTLProcs.ADD(this.__CLA_CVar_cpsq);
                    // affectecl and comb are stored only in the DataTable row, not in the queue.
                    // Column order is lseid, pcode, stream, affectecl, comb, arcseq.
                    row = this.CaseProductStream.NewRow();
                    row[0] = lseid;
                    row[1] = pcode;
                    row[2] = streamNo;
                    row[3] = affectecl;
                    row[4] = comb;
                    row[5] = -2;
                    this.CaseProductStream.Rows.Add(row);
                }
                // Example: SetCPS(5, 1, 3, 0, 0, 12) with CurArcSeq 12 and GetLseData false adds a
                // -2 row and a -999 row. An identical second call adds nothing, because both GETs
                // now succeed.
                if (((arcseq == currentArcSeq) && (stream == 1)))
                {
                    this.__CLA_CVar_cpsq.__CLA_RECORD.lseid = lseid;
                    this.__CLA_CVar_cpsq.__CLA_RECORD.pcode = pcode;
                    this.__CLA_CVar_cpsq.__CLA_RECORD.arcseq = -999;
                    this.__CLA_CVar_cpsq.__CLA_RECORD.stream = streamNo;
                    RTLProcs.GET(this.__CLA_CVar_cpsq, new int[] { 1, 2, 3, 4 });
                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                        this.__CLA_CVar_cpsq.__CLA_RECORD.lseid = lseid;
                        this.__CLA_CVar_cpsq.__CLA_RECORD.pcode = pcode;
                        this.__CLA_CVar_cpsq.__CLA_RECORD.arcseq = -999;
                        this.__CLA_CVar_cpsq.__CLA_RECORD.stream = streamNo;
                        RTLProcs.ADD(this.__CLA_CVar_cpsq);
                        row = this.CaseProductStream.NewRow();
                        row[0] = lseid;
                        row[1] = pcode;
                        row[2] = streamNo;
                        row[3] = affectecl;
                        row[4] = comb;
                        row[5] = -999;
                        this.CaseProductStream.Rows.Add(row);
                    }
                }
            }
            this.par.LogTimeCum(new ClaString("SetCPS"), false);
            return;
        }
        
        /// <summary>
        /// Returns the scale of a unit found in UnitQ, looked up by CorpUnitId (key 5) when corp is
        /// true and by uid (key 1) otherwise. A uid of zero or less, or a failed lookup, gives 1.
        /// For example, GetScale(0, true) returns 1.0 without touching the queue.
        /// </summary>
        [NonProc()]
        private double GetScale(int uid, bool corp)
        {
            var scale = default(double);
            if (uid > 0)
            {
                if (corp)
                {
                    GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.CorpUnitId = uid;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_UnitQ, new int[] { 5 });
                }
                else
                {
                    GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.uid = uid;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_UnitQ, new int[] { 1 });
                }
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    scale = 1;
                }
                else
                {
                    scale = GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.scale;
                }
            }
            else
            {
                scale = 1;
            }
            return scale;
        }
        
        /// <summary>
        /// Adjusts the unit codes of the current For_File record from the scaleq entry for its case
        /// (taken from the lsedata buffer) and its ArcSeq. A found entry can move a code to its
        /// paired value, and a missing entry moves it back. A found entry whose value meets neither
        /// threshold leaves the codes as they are.
        /// </summary>
        [NonProc()]
        private void CheckFormulaScale()
        {
            // For product code 9 the scale entry is looked up under corp product id 7, with keys
            // applied in the order 1, 3, 2.
            if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 9))
            {
                this.__CLA_CVar_scaleq.__CLA_RECORD.corpprodid = 7;
                this.__CLA_CVar_scaleq.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                this.__CLA_CVar_scaleq.__CLA_RECORD.qualid = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq;
                RTLProcs.GET(this.__CLA_CVar_scaleq, new int[] { 1, 3, 2 });
                if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    // A scale value above 999 moves UnitsN from 17 to 16. A value below the 0.002
                    // decimal constant moves UnitsN from 7 to 6. The checks run one after another,
                    // but neither new code matches the other test, so the two changes cannot
                    // chain.
                    if (((this.__CLA_CVar_scaleq.__CLA_RECORD.val > 999) && (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN == 17)))
                    {
                        GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN = 16;
                    }
                    if (((this.__CLA_CVar_scaleq.__CLA_RECORD.val < new ClaDecimal(-1, -1, "0.002")) && (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN == 7)))
                    {
                        GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN = 6;
                    }
                }
                else
                {
                    // With no scale entry, UnitsN is returned from 16 to 17 and from 6 to 7.
                    if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN == 16))
                    {
                        GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN = 17;
                    }
                    if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN == 6))
                    {
                        GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsN = 7;
                    }
                }
            }
            // Products 10, 34 and nglyieldpcode take their corp product id from GetCorpProdId and
            // adjust the denominator unit UnitsD instead.
            if ((((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 10) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 34)) || (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == this.nglyieldpcode)))
            {
                this.__CLA_CVar_scaleq.__CLA_RECORD.corpprodid = this.par.GetCorpProdId(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode);
                this.__CLA_CVar_scaleq.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                this.__CLA_CVar_scaleq.__CLA_RECORD.qualid = GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq;
                RTLProcs.GET(this.__CLA_CVar_scaleq, new int[] { 1, 3, 2 });
                if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    // A value below 0.002 moves UnitsD from 7 to 8 or from 17 to 18. The early
                    // return after 18 exits at the same point the method would end anyway.
                    if ((this.__CLA_CVar_scaleq.__CLA_RECORD.val < new ClaDecimal(-1, -1, "0.002")))
                    {
                        if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD == 7))
                        {
                            GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD = 8;
                        }
                        if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD == 17))
                        {
                            GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD = 18;
                            return;
                        }
                    }
                }
                else
                {
                    // With no scale entry, UnitsD is returned from 8 to 7 and from 18 to 17.
                    if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD == 8))
                    {
                        GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD = 7;
                    }
                    if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD == 18))
                    {
                        GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.UnitsD = 17;
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds the impconvprod table of (case, product, numerator unit, denominator unit) and
        /// bulk-inserts it into the #impconvprod temp table. For each case in lsedata, it then
        /// assigns the lowest existing Corp convention that covers all of that case's products. If
        /// none covers them, it clones a base convention, adapts it and assigns the clone.
        /// </summary>
        [NonProc()]
        private void CheckAllConv()
        {
            int i = 0;
            string sql;
            int caseCount = 0;
            DataRow row;
            int nextConvNo = 0;
            int newConvId = 0;
            int baseConvId = 0;
            int convId = 0;
            int dUnit = 0;
            this.par.LogTimeCum(new ClaString("CheckAllConv"), true);
            // nextConvNo starts one above the highest existing convention id and is used only to
            // name new conventions. For example, with a maximum of 40 the first new convention is
            // named conv41 and the next conv42.
            sql = "select max(CorpConventionId) from Corp.Convention";
            nextConvNo = this.par.QuerySingleValue(sql) + 1;
            this.impconvprod.Clear();
            // The first pass copies every CaseUnitQ entry into impconvprod as it stands.
            i = 1;
            {
                int recordCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_CaseUnitQ);
                int step = 1;
                for (; ((step >= 0) && (i <= recordCount)) || ((step < 0) && (i >= recordCount)); i += step)
                {
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CaseUnitQ, i);
                    if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                        row = this.impconvprod.NewRow();
                        row[0] = GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.caseid;
                        row[1] = GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.CorpProdId;
                        row[2] = GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.NUnit;
                        row[3] = GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.DUnit;
                        this.impconvprod.Rows.Add(row);
                    }
                }
            }
            // The second pass adds a flat product only when its DProd has a CaseUnitQ entry for
            // the case and the flat product itself has none. This keeps it from repeating a row
            // that the first pass already added.
            i = 1;
            {
                int recordCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_FlatProdQ);
                int step = 1;
                for (; ((step >= 0) && (i <= recordCount)) || ((step < 0) && (i >= recordCount)); i += step)
                {
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_FlatProdQ, i);
                    if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                        GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.caseid;
                        GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.CorpProdId = GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.DProd;
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CaseUnitQ, new int[] { 1, 2 });
                        if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                        {
                            GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.caseid;
                            GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.CorpProdId = GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.CorpProdId;
                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CaseUnitQ, new int[] { 1, 2 });
                            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                            {
                                // The denominator unit is read from the CaseUnitQ buffer's NUnit.
                                // Its non-key fields were last loaded by the successful DProd
                                // lookup just above.
                                dUnit = GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.NUnit;
                                row = this.impconvprod.NewRow();
                                row[0] = GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.caseid;
                                row[1] = GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.CorpProdId;
                                row[2] = GlobalFileDefine.__CLA_CVar_FlatProdQ.__CLA_RECORD.NUnit;
                                row[3] = dUnit;
                                this.impconvprod.Rows.Add(row);
                            }
                        }
                    }
                }
            }
            {
                // If the bulk insert throws, the error is logged and the table is written to CSV
                // for inspection. Processing then continues with the per-case queries against
                // #impconvprod.
                try
                {
                    this.iAdo.bulkInsert("#impconvprod", this.impconvprod, false);
                }
                catch (Exception )
                {
                    this.par.LogError(0, new ClaString("Error in temp table for Checking All Conventions"));
                    this.par.DatatabletoCSV(this.impconvprod, "impconvprod");
                }
            }
            i = 1;
            {
                int recordCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata);
                int step = 1;
                // Iterates lsedata by position and stops at the first record that fails to load.
                // Cases with no rows in #impconvprod are skipped.
                for (; ((step >= 0) && (i <= recordCount)) || ((step < 0) && (i >= recordCount)); i += step)
                {
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_lsedata, i);
                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                        break;
                    }
                    sql = "select count(*) from #impconvprod where caseid = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString();
                    caseCount = this.par.QuerySingleValue(sql);
                    if ((caseCount > 0))
                    {
                        // Finds the smallest convention whose ConventionUnit rows match every
                        // imported product of the case. A product matches either when its
                        // numerator is the base unit of the convention's numerator and the
                        // convention's denominator is 0, or when both units match exactly. HAVING
                        // requires the count of matched products to equal the case's product
                        // count, so a partial match does not qualify.
                        sql = "select min(tab.CorpConventionId) from (select CorpConventionId from #impconvprod icp inner join Corp.ConventionUnit ccu on ccu.CorpProductId = icp.CorpProductId and ccu.DUnitId = icp.DUnitId inner join Corp.Unit cu on cu.CorpUnitId = ccu.NUnitId where icp.caseid = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString();
                        sql = sql + " and ((icp.NUnitId = cu.CorpBaseUnitId and ccu.DUnitID = 0) or (icp.NUnitId = ccu.NUnitId and icp.DUnitId = ccu.DUnitId)) group by CorpConventionId HAVING COUNT(DISTINCT ccu.CorpProductId) = (select count(corpproductid) from #impconvprod where caseid = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString() + ")) as tab";
                        convId = this.par.QuerySingleValue(sql);
                        // A result greater than zero is written straight to Cases.Cases. Otherwise
                        // a new convention is built, but only when the case's MajorPhase product
                        // has a CaseUnitQ entry.
                        if ((convId > 0))
                        {
                            sql = "update cc set cc.CorpConventionId = " + convId.ToString() + " from Cases.Cases cc where cc.CaseCaseId = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString();
                            this.par.NonQuery(sql);
                        }
                        else
                        {
                            GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.CorpProdId = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase;
                            GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CaseUnitQ, new int[] { 1, 2 });
                            if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                            {
                                // The template convention is 1, or 2 when the major phase's
                                // numerator unit is 13, 14 or 15. For example, NUnit 14 chooses
                                // template 2 and NUnit 12 chooses template 1.
                                baseConvId = 1;
                                if (((GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.NUnit >= 13) && (GlobalFileDefine.__CLA_CVar_CaseUnitQ.__CLA_RECORD.NUnit <= 15)))
                                {
                                    baseConvId = 2;
                                }
                                sql = "insert into Corp.Convention values('conv" + nextConvNo.ToString() + "',0,0)";
                                newConvId = this.par.QueryWithIdOut(sql);
                                // nextConvNo advances even when the insert returns no id, so a
                                // name used by a failed insert is not used again.
                                nextConvNo += 1;
                                if ((newConvId > 0))
                                {
                                    // Copies every unit row of the template into the new
                                    // convention, then overrides the units of products that have a
                                    // nonzero denominator unit with the imported units.
                                    sql = "insert into Corp.ConventionUnit( CorpConventionId,CorpProductId,NUnitId,DUnitId,DisplayDecPlaces ) select " + newConvId.ToString() + ", CorpProductId, NUnitId, DUnitId, DisplayDecPlaces from Corp.ConventionUnit where CorpConventionId=" + baseConvId.ToString();
                                    this.par.NonQuery(sql);
                                    sql = "update ccu set ccu.NunitId = icp.NUnitId, ccu.DUnitId = icp.DUnitId from Corp.ConventionUnit ccu inner join #impconvprod icp on ccu.CorpProductId = icp.CorpProductId where icp.caseid = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString() + " and ccu.CorpConventionId = " + newConvId.ToString() + " and icp.DUnitId <> 0";
                                    this.par.NonQuery(sql);
                                    // For products with a denominator unit of 0 whose imported
                                    // numerator has a different base unit from the template's, the
                                    // numerator becomes the lowest unit id that shares the
                                    // imported unit's base unit and scale.
                                    sql = "update ccu set ccu.NunitId = (select min(CorpUnitId) from Corp.Unit where CorpBaseUnitId = cu2.CorpBaseUnitId and Scale = cu2.Scale) from Corp.ConventionUnit ccu inner join Corp.Unit cu on cu.CorpUnitId = ccu.NUnitId inner join #impconvprod icp on ccu.CorpProductId = icp.CorpProductId inner join Corp.Unit cu2 on cu2.CorpUnitId = icp.NUnitId where icp.caseid = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString() + " and ccu.CorpConventionId = " + newConvId.ToString() + " and icp.DUnitId = 0 and cu.CorpBaseUnitId <> cu2.CorpBaseUnitId";
                                    this.par.NonQuery(sql);
                                    // Imported products missing from the template are added with 3
                                    // display decimals. The left join together with
                                    // isnull(ccu.NUnitId,-1) < 0 selects only the products that
                                    // have no row yet.
                                    sql = "insert into Corp.ConventionUnit (CorpConventionId,CorpProductId,NUnitId,DUnitId,DisplayDecPlaces) select " + newConvId.ToString() + ",icp.CorpProductId,icp.NunitId,icp.DUnitId,3 from" + "  #impconvprod icp left outer join Corp.ConventionUnit ccu on ccu.CorpProductId = icp.CorpProductId and ccu.CorpConventionId = " + newConvId.ToString() + " where icp.caseid = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString() + "and isnull(ccu.NUnitId,-1) < 0";
                                    this.par.NonQuery(sql);
                                    // The case is linked to the new convention only after all its
                                    // unit rows are in place.
                                    sql = "update cc set cc.CorpConventionId = " + newConvId.ToString() + " from Cases.Cases cc where cc.CaseCaseId = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString();
                                    this.par.NonQuery(sql);
                                }
                            }
                        }
                    }
                }
            }
            this.par.LogTimeCum(new ClaString("CheckAllConv"), false);
            return;
        }
    }
}
#pragma warning restore 1591
