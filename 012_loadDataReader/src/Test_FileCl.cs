/*
 * Walks the records of a file named from the constructor and turns their measurement columns into
 * rows of two DataTables, which are bulk-inserted into Cases.TestHistory and
 * Cases.testHistoryNotes. Import fixes the order: CaseZoneQ is filled from the database, the
 * schemas are built, the file is opened and read by loadTable, closed, and the remaining rows are
 * flushed. loadTable resolves case, source case and wellbore ids when LSE_ID or Type changes, then
 * calls NextRow per column; NextRow finds the completion in CaseZoneQ and adds rows. ImportTables
 * also runs mid-walk once LSE changes pass GlobMaxCaseCount, and par supplies the lsedata lookups
 * and queries.
 */
#pragma warning disable 109, 162, 219, 414
namespace loadDataReader
{
    using Clarion;
    using loadDataReader;
    using System.Collections.Generic;
    using System.Collections;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.Constants;
    using System.ComponentModel;
    using System.Data;
    using System;

    /// <summary>
    /// One instance serves one file. Its record buffer is the global __CLA_CVar_Test_File passed to
    /// the base constructor, so loadTable reads field values from that global rather than from
    /// members of this object.
    /// </summary>
    public class Test_FileCl : claTableClass {
        [ClaOffsetAttribute(1)]
        public DataTable CaseTestHistory;
        [ClaOffsetAttribute(2)]
        public DataTable testHistoryNotes;
        [ClaOffsetAttribute(3)]
        public int counter;
        [ClaOffsetAttribute(4)]
        [FieldValueTypeAttribute(EFieldValueType.FixedArray)]
        public TestProductQ __CLA_CVar_TestProductQ;
        [ClaOffsetAttribute(9)]
        [FieldValueTypeAttribute(EFieldValueType.FixedArray)]
        public CaseZoneQ __CLA_CVar_CaseZoneQ;
        [ClaOffsetAttribute(14)]
        public ImportPhdTpsBaseCl par = null;

        public Test_FileCl(IPhdAdo iAdo, [ParamTypeAttribute(EParamType.Dim)][ClaType(EClaType.UShort)]ClaString __CLA_phdname__CLA_ID_145, ImportPhdTpsBaseCl mpar) : 
                base(iAdo, GlobalTest_FileCl.__CLA_CVar_Test_File) {
            // Runs first so that both queues exist before the file name and parent are assigned.
            this.__CLA___ClaInit();
            ClaString j = new ClaString(__CLA_phdname__CLA_ID_145, false, ClaString.EStringKind.Pascal);
            // CLIP trims trailing spaces before \!Daily is appended, so a passed name of "D:\phd
            // " yields the file name D:\phd\!Daily.
            this.f[PROP.Name] = RTLProcs.CLIP(j) + "\\!Daily";
            this.par = mpar;
        }

        /// <summary>
        /// Zeroes counter and gives each queue a fresh empty instance. In the code shown, only the
        /// constructor calls it.
        /// </summary>
        private void __CLA___ClaInit() {
            this.counter = 0;
            this.__CLA_CVar_TestProductQ = new TestProductQ();
            this.__CLA_CVar_CaseZoneQ = new CaseZoneQ();
        }

        /// <summary>
        /// Order matters. NextRow resolves completions from CaseZoneQ, so that queue is loaded
        /// before reading, and buildtable must create the tables before any row is added. close
        /// runs before the final ImportTables, which sends the rows staged after the last mid-walk
        /// batch.
        /// </summary>
        [NonProc]
        public void Import() {
            this.LoadCaseZoneQ();
            this.buildtable();
            if ((this.Open() != 0)) {
                // A failed Open throws before any record is read, so nothing is staged or
                // inserted, while CaseZoneQ keeps what LoadCaseZoneQ read.
                throw new System.Exception(("Unable to open file, " + "Test_FileCl" + "."));
            }
            this.loadTable();
            this.close();
            this.ImportTables();
        }

        /// <summary>
        /// Reads from set() onward until next() returns nonzero. Caseid and SourceCaseId are
        /// recomputed only when LSE_ID differs from the previous kept record, and WellboreId only
        /// when LSE_ID or Type differs, so a run of records for one LSE reuses them. Each kept
        /// record can yield up to nine CaseTestHistory rows, one for each product id from 25 to 33.
        /// </summary>
        [NonProc]
        public void loadTable() {

            int Caseid = 0;
            int lseid = 0;
            int lasttype = 0;
            int WellboreId = 0;
            int SourceCaseId = 0;
            int casecount = 0;
            int skiplseid = 0;
            // Any nonzero result from set() ends the method before reading, so no rows are staged.
            if ((int)this.@set() != 0) {
                return;
            }

            casecount = 0;
            // The start values -1, -99 and -999 ensure that a first record with positive LSE_ID
            // and Type differs from lseid and lasttype, so its ids are looked up, and that it is
            // not taken for a skipped LSE.
            lseid = -1;
            lasttype = -99;
            skiplseid = -999;
            this.@counter = 0;
            while (true) {
                if ((int)this.next() != 0) {
                    return;
                }

                // Records whose LSE_ID equals the last LSE that GetLseData rejected are skipped
                // whole and produce no rows.
                if ((RTLSupport.NumEqual(RTLSupport.ConvertToBigNumber(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID), RTLSupport.ConvertToBigNumber(skiplseid)) == false)) {
                    // Entered only on a change of LSE_ID. Consecutive records of the same LSE keep
                    // the Caseid and SourceCaseId computed for the first of them.
                    if ((RTLSupport.NumEqual(RTLSupport.ConvertToBigNumber(lseid), RTLSupport.ConvertToBigNumber(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID)) == false)) {
                        // A true result marks this LSE as skipped. lseid is left unchanged, so the
                        // following records with the same LSE_ID are caught by the skiplseid test
                        // above and GetLseData is not called again.
                        if (this.par.GetLseData(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID) == true) {
                            skiplseid = GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID;
                            continue;
                        }
                        // CaseCaseId comes from the lsedata record that GetLseData has just loaded
                        // for this LSE.
                        Caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                        // casecount counts LSE changes, not rows. With GlobMaxCaseCount 100, the
                        // 101st change flushes the rows of the previous 100 before this LSE stages
                        // any, then counts this LSE as 1, so a run of consecutive records for one
                        // LSE goes out in a single batch.
                        casecount++;
                        if (casecount > GlobalFileDefine.GlobMaxCaseCount) {
                            this.ImportTables();
                            casecount = 1;
                        }

                        // SourceCaseId stays 0 when SourceLseId is 0 or less. It is this record's
                        // own Caseid when SourceLseId equals LSE_ID, the source LSE's CaseCaseId
                        // when GetLseData returns false for that source, and stays 0 when
                        // GetLseData returns true.
                        SourceCaseId = 0;
                        if (GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.SourceLseId > 0) {
                            if ((RTLSupport.NumEqual(RTLSupport.ConvertToBigNumber(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.SourceLseId), RTLSupport.ConvertToBigNumber(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID)) == true)) {
                                SourceCaseId = Caseid;
                            }
                            else {
                                if (this.par.GetLseData(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.SourceLseId) == false) {
                                    SourceCaseId = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                                }
                                // The current LSE is loaded again so later code reads its own lsedata record.
                                this.par.GetLseData(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID);
                            }

                        }

                    }

                    // WellboreId is looked up again on a change of Type or LSE_ID. Type serves as
                    // the zonid key in labq together with the LSE id.
                    if ((RTLSupport.NumEqual(RTLSupport.ConvertToBigNumber(lasttype), RTLSupport.ConvertToBigNumber(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.Type)) == false || (RTLSupport.NumEqual(RTLSupport.ConvertToBigNumber(lseid), RTLSupport.ConvertToBigNumber(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID)) == false))) {
                        GlobalFileDefine.__CLA_CVar_labq.__CLA_RECORD.zonid = GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.Type;
                        GlobalFileDefine.__CLA_CVar_labq.__CLA_RECORD.lseid = GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID;
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_labq, new int[] {
                                2, 
                                4});
                        // A zero ERRORCODE means the labq GET found an entry. On a miss, the
                        // smallest WellboreId among the case's completions is queried instead.
                        if ((RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) == false)) {
                            WellboreId = GlobalFileDefine.__CLA_CVar_labq.__CLA_RECORD.WellboreId;
                        }
                        else
{
                            string str;
                            str = "select min(cc.WellboreId) from cases.completion cc where cc.CaseId = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString();
                            WellboreId = this.par.QuerySingleValue(str);
                        }

                        // lseid and lasttype are updated only here, after the lookups, so the next
                        // record is compared against this one.
                        lseid = GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID;
                        lasttype = GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.Type;
                    }

                    // There are nine calls, one per measurement column, with product ids 25 to 33,
                    // and each value is cast to double. NextRow drops values that are not above
                    // zero. Every call gets the same NOTES, but NextRow writes a note only for id
                    // 25, so a note is stored only when Sitp is positive.
                    this.NextRow(Caseid, WellboreId, 25, SourceCaseId, GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.TDATE, ((double)(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.Sitp)), GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.NOTES);
                    this.NextRow(Caseid, WellboreId, 26, SourceCaseId, GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.TDATE, ((double)(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.Sibhp)), GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.NOTES);
                    this.NextRow(Caseid, WellboreId, 27, SourceCaseId, GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.TDATE, ((double)(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.Bhpz)), GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.NOTES);
                    this.NextRow(Caseid, WellboreId, 28, SourceCaseId, GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.TDATE, ((double)(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.Ftp)), GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.NOTES);
                    this.NextRow(Caseid, WellboreId, 29, SourceCaseId, GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.TDATE, ((double)(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.McfDay)), GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.NOTES);
                    this.NextRow(Caseid, WellboreId, 30, SourceCaseId, GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.TDATE, ((double)(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.BblDay)), GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.NOTES);
                    this.NextRow(Caseid, WellboreId, 31, SourceCaseId, GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.TDATE, ((double)(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.WatDay)), GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.NOTES);
                    this.NextRow(Caseid, WellboreId, 32, SourceCaseId, GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.TDATE, ((double)(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.ChokeSize)), GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.NOTES);
                    this.NextRow(Caseid, WellboreId, 33, SourceCaseId, GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.TDATE, ((double)(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.CsgPres)), GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.NOTES);
                }

            }

        }

        /// <summary>
        /// Creates fresh tables on each call and discards any earlier rows. NextRow fills rows by
        /// index in this same order: CompletionId through TestNote at indexes 0 to 6 for history,
        /// and completionId through Note at indexes 0 to 3 for notes.
        /// </summary>
        [NonProc]
        public void buildtable() {
            this.CaseTestHistory = new DataTable("Cases.TestHistory");
            this.testHistoryNotes = new DataTable("Cases.testHistoryNotes");
            this.iAdo.buildTableSchema("CompletionId", "int", ref this.CaseTestHistory);
            this.iAdo.buildTableSchema("CorpProductId", "int", ref this.CaseTestHistory);
            this.iAdo.buildTableSchema("SourceCaseId", "int", ref this.CaseTestHistory);
            this.iAdo.buildTableSchema("TestDate", "date", ref this.CaseTestHistory);
            this.iAdo.buildTableSchema("TestTime", "time", ref this.CaseTestHistory);
            this.iAdo.buildTableSchema("TestValue", "float", ref this.CaseTestHistory);
            this.iAdo.buildTableSchema("TestNote", "string", ref this.CaseTestHistory);
            this.iAdo.buildTableSchema("completionId", "int", ref this.testHistoryNotes);
            this.iAdo.buildTableSchema("testDate", "date", ref this.testHistoryNotes);
            this.iAdo.buildTableSchema("testtime", "time", ref this.testHistoryNotes);
            this.iAdo.buildTableSchema("Note", "string", ref this.testHistoryNotes);
        }

        /// <summary>
        /// Sends both staged tables, then empties them whether or not the insert worked. The loop
        /// body runs once in every case, because both the success path and the catch set itworked
        /// to false. If the history insert throws, the notes insert is not attempted. A failure in
        /// either insert queues one UserErrorQ entry that carries the history row count taken
        /// before the attempt.
        /// </summary>
        [NonProc]
        public void ImportTables() {
            ClaString str = new ClaString(ClaString.EStringKind.Pascal);
            bool itworked;
            int ct;

            ct = this.CaseTestHistory.Rows.Count;
            itworked = true;
            while (itworked) {
                try {
                    // The timeout is set on the shared command before the inserts, so it applies
                    // to both bulk inserts.
                    this.iAdo.Command.CommandTimeout = 6000;
                    this.iAdo.bulkInsert("Cases.TestHistory", this.CaseTestHistory, false);
                    itworked = false;
                    this.iAdo.bulkInsert("Cases.testHistoryNotes", this.testHistoryNotes, false);
                }
                catch (Exception e) {
                    itworked = false;
                    // The lsedata record is loaded for the current file record's LSE_ID and an
                    // error entry is queued for every bulk insert failure.
                    this.par.GetLseData(GlobalTest_FileCl.__CLA_CVar_Test_File.__CLA_CVar_Record.LSE_ID);
                        GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id;
                        GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString(("Error in " + "Cases.TestHistory" + " rows : " + ct.ToString() + " : " + e.Message));
                        RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
                    str.AssignString(e.Message);
                }

            }

            // Rows are dropped after the attempt even on failure, so a failed batch is not sent
            // again and the next batch starts empty.
            this.CaseTestHistory.Rows.Clear();
            this.testHistoryNotes.Rows.Clear();
        }

        /// <summary>
        /// Empties TestProductQ and refills it from a join of CaseTestProduct, Cases.Completion and
        /// the temporary table #CaseJoin, one entry per result row. An exception while executing or
        /// reading queues one error with casecaseid 0, and entries added before it stay in the
        /// queue.
        /// </summary>
        [NonProc]
        public void LoadTestProductQ() {
            int j = 0;
            RTLProcs.FREE(this.__CLA_CVar_TestProductQ);
            this.iAdo.CmdText = ("select ctp.CaseTestProductId" + ',' + "ctp.CorpProductId" + ',' + "ctp.CompletionId" + " from CaseTestProduct ctp inner join Cases.Completion cz" + " on ctp.CompletionId = cz.CompletionId" + " inner join #CaseJoin cj" + " on cz.CaseId = cj.CaseCaseId");
            this.iAdo.CmdType = CommandType.Text;
            this.iAdo.clearParameters();
            try {
                this.iAdo.ExecuteReader();
                while (this.iAdo.Read()) {
                    // Each column value passes through j into the current record buffer. ADD then
                    // appends that buffer as a new entry, so all three fields must be set before
                    // ADD.
                    j = this.iAdo.GetInt32(0);
                    this.__CLA_CVar_TestProductQ.__CLA_RECORD.CaseTestProductId = j;
                    j = this.iAdo.GetInt32(1);
                    this.__CLA_CVar_TestProductQ.__CLA_RECORD.CorpProductId = j;
                    j = this.iAdo.GetInt32(2);
                    this.__CLA_CVar_TestProductQ.__CLA_RECORD.CompletionId = j;
                    RTLProcs.ADD(this.__CLA_CVar_TestProductQ);
                }

            }
            catch (Exception e) {
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString(("Unable to load TestProductQ" + " " + e.Message));
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
            }

            // CloseReader is reached both after the normal end of reading and after a caught
            // exception.
            this.iAdo.CloseReader();
        }

        /// <summary>
        /// Empties CaseZoneQ and refills it with one CompletionId, WellboreId and CaseCaseId triple
        /// per completion of the cases listed in #CaseJoin. On an exception, an error without the
        /// exception text is queued, and entries read so far remain.
        /// </summary>
        [NonProc]
        public void LoadCaseZoneQ() {
            int j = 0;
            RTLProcs.FREE(this.__CLA_CVar_CaseZoneQ);
            this.iAdo.CmdText = ("select cc.CompletionId" + ", " + "cc.WellboreId" + ", " + "cc.CaseId" + " from Cases.Completion cc inner join #CaseJoin cj" + " on cc.CaseId = cj.CaseCaseId");
            this.iAdo.CmdType = CommandType.Text;
            this.iAdo.clearParameters();
            try {
                this.iAdo.ExecuteReader();
                while (this.iAdo.Read()) {
                    j = this.iAdo.GetInt32(0);
                    this.__CLA_CVar_CaseZoneQ.__CLA_RECORD.CompletionId = j;
                    j = this.iAdo.GetInt32(1);
                    this.__CLA_CVar_CaseZoneQ.__CLA_RECORD.WellboreId = j;
                    j = this.iAdo.GetInt32(2);
                    this.__CLA_CVar_CaseZoneQ.__CLA_RECORD.CaseCaseId = j;
                    RTLProcs.ADD(this.__CLA_CVar_CaseZoneQ);
                }

            }
            catch (Exception e) {
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString(("Unable to load CaseZoneQ" + '.'));
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
            }

            this.iAdo.CloseReader();
        }

        /// <summary>
        /// Returns the CaseTestProductId for a product and completion. If the first select yields 0
        /// or less, it inserts the Cases.TestProduct row and selects again. A positive id is also
        /// added to TestProductQ. If either argument is 0 or negative, it returns 0 without a
        /// query. For example, (26, 1500) with no existing row inserts one, re-selects and returns
        /// the new id.
        /// </summary>
        [NonProc]
        public int GetTestProduct(int corpprodid, int compid) {
            int TestProdid;
            string str;
            int tmpid;

            TestProdid = 0;
            if (corpprodid > 0 && compid > 0) {
                str = "select ctp.CaseTestProductId" + " from Cases.TestProduct ctp  where CorpProductId = " + corpprodid.ToString() + " and CompletionId = " + compid.ToString();
                tmpid = this.par.QuerySingleValue(str);
                if (tmpid <= 0) {
                    str = "insert into Cases.TestProduct (CorpProductId, CompletionId)" + " values(" + corpprodid.ToString() + "," + compid.ToString() + ')';
                    tmpid = this.par.NonQuery(str);
                    str = "select ctp.CaseTestProductId" + " from Cases.TestProduct ctp  where CorpProductId = " + corpprodid.ToString() + " and CompletionId = " + compid.ToString();
                    tmpid = this.par.QuerySingleValue(str);
                }

                if (tmpid > 0) {
                    TestProdid = tmpid;
                    this.__CLA_CVar_TestProductQ.__CLA_RECORD.CaseTestProductId = tmpid;
                    this.__CLA_CVar_TestProductQ.__CLA_RECORD.CorpProductId = corpprodid;
                    this.__CLA_CVar_TestProductQ.__CLA_RECORD.CompletionId = compid;
                    RTLProcs.ADD(this.__CLA_CVar_TestProductQ);
                }

            }

            return TestProdid;
        }

        /// <summary>
        /// Stages one measurement. A CaseTestHistory row is added only when val is above zero and
        /// CaseZoneQ holds a completion for the pair of caseid and WellboreId; otherwise nothing
        /// happens. sourcecase passes straight into the row, and the time column is always zero.
        /// </summary>
        [NonProc]
        public void NextRow(int caseid, int WellboreId, int corpprodid, int sourcecase, int tdate, double val, [ClaType(EClaType.UShort)][ParamTypeAttribute(EParamType.Dim)]ClaString __CLA_notes__CLA_ID_146) {
            ClaString notes = new ClaString(__CLA_notes__CLA_ID_146, false, ClaString.EStringKind.Pascal);
            int completionId;
            DataRow row;
            DateTime frmdate;
            double myval;

            completionId = 0;
            // Values of zero or below are dropped before any date split or lookup.
            if (RTLSupport.NumGreaterThan(RTLSupport.ConvertToBigNumber(val), RTLSupport.ConvertToBigNumber(0))) {
                completionId = 0;
                // YEAR, MONTH and DAY split tdate into the parts of a DateTime at midnight.
                frmdate = new DateTime(RTLProcs.YEAR(tdate), RTLProcs.MONTH(tdate), RTLProcs.DAY(tdate));
                this.__CLA_CVar_CaseZoneQ.__CLA_RECORD.CaseCaseId = caseid;
                this.__CLA_CVar_CaseZoneQ.__CLA_RECORD.WellboreId = WellboreId;
                // The key list 3, 2 matches the ClaOffset values of CaseCaseId and WellboreId, the
                // two fields set just above. On a miss, completionId stays 0 and no row is added.
                RTLProcs.GET(this.__CLA_CVar_CaseZoneQ, new int[] {
                        3, 
                        2});
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) == false) {
                    completionId = this.__CLA_CVar_CaseZoneQ.__CLA_RECORD.CompletionId;
                }

                if (RTLSupport.NumGreaterThan(RTLSupport.ConvertToBigNumber(corpprodid), RTLSupport.ConvertToBigNumber(0)) && RTLSupport.NumGreaterThan(RTLSupport.ConvertToBigNumber(completionId), RTLSupport.ConvertToBigNumber(0))) {
                    myval = (double)val;
                    // Ids 29 to 31 are scaled by the UnitScaleQ entry for the lsedata case and
                    // prodid corpprodid - 28, so 29, 30 and 31 use prodid 1, 2 and 3. If no entry
                    // is found, the raw value is kept. For example, val 500 with a scalefactor of
                    // 0.5 stores 250.
                    if (RTLSupport.NumGreaterThanOrEquals(RTLSupport.ConvertToBigNumber(corpprodid), RTLSupport.ConvertToBigNumber(29)) && RTLSupport.NumLessThanOrEquals(RTLSupport.ConvertToBigNumber(corpprodid), RTLSupport.ConvertToBigNumber(31))) {
                        // The scale lookup uses lsedata's CaseCaseId, not the caseid parameter.
                        GlobalFileDefine.__CLA_CVar_UnitScaleQ.__CLA_RECORD.casecaseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                        GlobalFileDefine.__CLA_CVar_UnitScaleQ.__CLA_RECORD.prodid = corpprodid - 28;
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_UnitScaleQ, new int[] {
                                1, 
                                2});
                        if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) == false) {
                            myval = (double)(val * GlobalFileDefine.__CLA_CVar_UnitScaleQ.__CLA_RECORD.scalefactor);
                        }

                    }

                    this.@counter--;
                    row = this.CaseTestHistory.NewRow();
                    row[0] = completionId;
                    row[1] = corpprodid;
                    row[2] = sourcecase;
                    // ToShortDateString stores the date as text in the current culture's short
                    // date pattern.
                    row[3] = frmdate.ToShortDateString();
                    row[4] = new System.TimeSpan(0L);
                    row[5] = myval;
                    row[6] = "";
                    this.CaseTestHistory.Rows.Add(row);
                    // Only id 25 with a non-blank clipped note adds a notes row, keyed by the same
                    // completion and date as its history row.
                    if (RTLSupport.NumEqual(RTLSupport.ConvertToBigNumber(corpprodid), RTLSupport.ConvertToBigNumber(25)) && RTLSupport.StringNotEqual(RTLProcs.CLIP(notes), "")) {
                        row = this.testHistoryNotes.NewRow();
                        row[0] = completionId;
                        row[1] = frmdate.ToShortDateString();
                        row[2] = new System.TimeSpan(0L);
                        row[3] = RTLProcs.CLIP(notes);
                        this.testHistoryNotes.Rows.Add(row);
                    }

                }

            }

        }

        /// <summary>
        /// Queue of 12-byte records, each holding three Int32 fields. Callers fill __CLA_RECORD and
        /// then ADD it. That buffer is the single m_rec created in init, so each ADD needs the
        /// fields set again first.
        /// </summary>
        [ClaGroupOffsetAttribute(0)]
        [NotTypeOnlyAttribute()]
        [ClassType(EClassType.NormalPrototype)]
        [ClaGroupSizeAttribute(12)]
        public class TestProductQ : CQueue, IClaClass, IEnumerable<TestProductQ.__CLA_QGrp_TestProductQ> {
            public static String[] __CLA____FldNames = new String[] {
                    }            ;
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            /// <summary>
            /// Typed view of the shared m_rec buffer. Assignments through it change the current
            /// record, and a GET loads found values into it.
            /// </summary>
            public __CLA_QGrp_TestProductQ __CLA_RECORD {
                get {
                    return ((TestProductQ.__CLA_QGrp_TestProductQ)(this.m_rec));
                }
            }

            public TestProductQ() {
                this.__CLA___ClaInit();
            }

            private void __CLA___ClaInit() {
                this.m_rec = new TestProductQ.__CLA_QGrp_TestProductQ(null);
            }

            /// <summary>
            /// Copies the base queue state first, then the record buffer through its explicit
            /// IClaClass copy.
            /// </summary>
            public override void __CLA_CopyFrom(object grpFrom) {
                TestProductQ _grpFrom = ((TestProductQ)(grpFrom));
                base.__CLA_CopyFrom(grpFrom);
                ((IClaClass)(this.m_rec)).__CLA_CopyFrom(_grpFrom.m_rec);
            }

            public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) {
                return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
            }

            /// <summary>
            /// Enumerates queued entries as the typed record class.
            /// </summary>
            public virtual IEnumerator<__CLA_QGrp_TestProductQ> GetEnumerator() {
                return RTLSupport.GetTypedEnumerator<__CLA_QGrp_TestProductQ>(base.GetEnumerator());
            }

            /// <summary>
            /// Fields sit at byte offsets 0, 4 and 8, which gives the 12-byte size declared on both
            /// the queue and the record.
            /// </summary>
            [ClaGroupOffsetAttribute(0)]
            [ClaGroupSizeAttribute(12)]
            [ClassType(EClassType.Normal)]
            public class __CLA_QGrp_TestProductQ : CGroup, IClaClass, IQRecord {
                [ClaOffsetAttribute(1), ClaGroupOffsetAttribute(0)]
                public Int32 CaseTestProductId;
                [ClaOffsetAttribute(2), ClaGroupOffsetAttribute(4)]
                public Int32 CorpProductId;
                [ClaOffsetAttribute(3), ClaGroupOffsetAttribute(8)]
                public Int32 CompletionId;
                public static String[] __CLA____FldNames = new String[] {
                        "CaseTestProductId", 
                        "CorpProductId", 
                        "CompletionId"}                ;
                public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
                public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
                private int __CLA___AuxKey;

                public __CLA_QGrp_TestProductQ(string pre) : base(pre) {
                    this.__CLA___ClaInit();
                }

                public __CLA_QGrp_TestProductQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) {
                    this.__CLA___ClaInit();
                }

                public __CLA_QGrp_TestProductQ() {
                    this.__CLA___ClaInit();
                }

                /// <summary>
                /// Zeroes each field while stepping a local offset by the 4-byte field width.
                /// </summary>
                private void __CLA___ClaInit() {
                    uint o = this.m_offset;
                    this.CaseTestProductId = 0;
                    RTLSupport.ModOffset(ref o, 4);
                    this.CorpProductId = 0;
                    RTLSupport.ModOffset(ref o, 4);
                    this.CompletionId = 0;
                    RTLSupport.ModOffset(ref o, 4);
                }

                public override CGroup __CLA____Clone() {
                    TestProductQ.__CLA_QGrp_TestProductQ ret = ((TestProductQ.__CLA_QGrp_TestProductQ)(base.__CLA____Clone()));
                    return ret;
                }

                /// <summary>
                /// Copies all three fields after the base copy.
                /// </summary>
                public override void ___CLA_CopyFrom(object grpFrom) {
                    TestProductQ.__CLA_QGrp_TestProductQ _grpFrom = ((TestProductQ.__CLA_QGrp_TestProductQ)(grpFrom));
                    base.___CLA_CopyFrom(grpFrom);
                    this.CaseTestProductId = _grpFrom.CaseTestProductId;
                    this.CorpProductId = _grpFrom.CorpProductId;
                    this.CompletionId = _grpFrom.CompletionId;
                }

                /// <summary>
                /// Writes the fields in declaration order into consecutive 4-byte slots from the
                /// given offset and returns the offset after them. An offset of 0 in gives 12 out.
                /// </summary>
                public Int32 __CLA____Store(CGroupBuffer __buf, Int32 __CLA___offset) {
                    __buf.SetSystem_Int32(this.CaseTestProductId, __CLA___offset); ;
                    __CLA___offset += 4;
                    __buf.SetSystem_Int32(this.CorpProductId, __CLA___offset); ;
                    __CLA___offset += 4;
                    __buf.SetSystem_Int32(this.CompletionId, __CLA___offset); ;
                    __CLA___offset += 4;
                    return __CLA___offset;
                }

                /// <summary>
                /// Reads the same slots that Store writes, then raises OnPropertyChanged once after
                /// all three fields are loaded.
                /// </summary>
                public Int32 __CLA____Retrieve(CGroupBuffer __buf, Int32 __CLA___offset) {
                    __buf.GetSystem_Int32(ref this.CaseTestProductId, __CLA___offset); ;
                    __CLA___offset += 4;
                    __buf.GetSystem_Int32(ref this.CorpProductId, __CLA___offset); ;
                    __CLA___offset += 4;
                    __buf.GetSystem_Int32(ref this.CompletionId, __CLA___offset); ;
                    __CLA___offset += 4;
                    this.OnPropertyChanged();
                    return __CLA___offset;
                }

                /// <summary>
                /// Always 12, for three 4-byte fields.
                /// </summary>
                public override Int32 __CLA___GetSize() {
                    Int32 len = 0;
                    len += 4;
                    len += 4;
                    len += 4;
                    return len;
                }

                public override void __CLA___Store(CGroupBuffer __buf) {
                    this.__CLA____Store(__buf, 0);
                }

                public override void __CLA___Retrieve(CGroupBuffer __buf) {
                    this.__CLA____Retrieve(__buf, 0);
                }

                /// <summary>
                /// Compares one field chosen by 0-based index in declaration order: 0 is
                /// CaseTestProductId, 1 is CorpProductId and 2 is CompletionId. Any other index
                /// throws ArgumentOutOfRangeException, and an argument of another record type fails
                /// the cast.
                /// </summary>
                public Int32 __CLA___Compare(IQRecord grp, Int32 idx) {
                    __CLA_QGrp_TestProductQ _grp = ((__CLA_QGrp_TestProductQ)(grp));
                    int i = idx;
                    switch (i) {
                        case 2:
                            return this.CompletionId.CompareTo(_grp.CompletionId);                                                                        
                        case 0:
                            return this.CaseTestProductId.CompareTo(_grp.CaseTestProductId);                                                                        
                        case 1:
                            return this.CorpProductId.CompareTo(_grp.CorpProductId);                                                                        
                        default:
                            throw new System.ArgumentOutOfRangeException();                                                                    
                    }
                }

                /// <summary>
                /// Holds a key value set from outside; this record only stores it and returns it
                /// from the getter below.
                /// </summary>
                public void __CLA___SetAuxKey(Int32 auxKey) {
                    this.__CLA___AuxKey = auxKey;
                }

                public Int32 __CLA___GetAuxKey() {
                    return this.__CLA___AuxKey;
                }

                /// <summary>
                /// Hides the inherited member and returns the CGroup clone typed as IQRecord.
                /// </summary>
                public new IQRecord __CLA___Clone() {
                    return ((IQRecord)(this.__CLA____Clone()));
                }

                public void __CLA___CopyFrom(IQRecord grp) {
                    base.__CLA_CopyFrom(((CGroup)(grp)));
                }

                /// <summary>
                /// TestProductQ.__CLA_CopyFrom reaches this explicit implementation when it copies
                /// the record buffer, and it delegates to CGroup's copy.
                /// </summary>
                void IClaClass.__CLA_CopyFrom(object grpFrom) {
                    base.__CLA_CopyFrom(grpFrom);
                }
            }
        }

        /// <summary>
        /// Same layout and mechanics as TestProductQ, with the fields CompletionId, WellboreId and
        /// CaseCaseId. NextRow searches it by case and wellbore to find the completion.
        /// </summary>
        [ClaGroupOffsetAttribute(0)]
        [NotTypeOnlyAttribute()]
        [ClassType(EClassType.NormalPrototype)]
        [ClaGroupSizeAttribute(12)]
        public class CaseZoneQ : CQueue, IClaClass, IEnumerable<CaseZoneQ.__CLA_QGrp_CaseZoneQ> {
            public static String[] __CLA____FldNames = new String[] {
                    }            ;
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            /// <summary>
            /// Current record buffer. NextRow sets the key fields here before GET and reads
            /// CompletionId from it afterwards.
            /// </summary>
            public __CLA_QGrp_CaseZoneQ __CLA_RECORD {
                get {
                    return ((CaseZoneQ.__CLA_QGrp_CaseZoneQ)(this.m_rec));
                }
            }

            public CaseZoneQ() {
                this.__CLA___ClaInit();
            }

            private void __CLA___ClaInit() {
                this.m_rec = new CaseZoneQ.__CLA_QGrp_CaseZoneQ(null);
            }

            /// <summary>
            /// Copies the base queue state first, then the record buffer through its explicit
            /// IClaClass copy.
            /// </summary>
            public override void __CLA_CopyFrom(object grpFrom) {
                CaseZoneQ _grpFrom = ((CaseZoneQ)(grpFrom));
                base.__CLA_CopyFrom(grpFrom);
                ((IClaClass)(this.m_rec)).__CLA_CopyFrom(_grpFrom.m_rec);
            }

            public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp) {
                return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
            }

            public virtual IEnumerator<__CLA_QGrp_CaseZoneQ> GetEnumerator() {
                return RTLSupport.GetTypedEnumerator<__CLA_QGrp_CaseZoneQ>(base.GetEnumerator());
            }

            [ClaGroupOffsetAttribute(0)]
            [ClaGroupSizeAttribute(12)]
            [ClassType(EClassType.Normal)]
            public class __CLA_QGrp_CaseZoneQ : CGroup, IClaClass, IQRecord {
                [ClaOffsetAttribute(1), ClaGroupOffsetAttribute(0)]
                public Int32 CompletionId;
                [ClaOffsetAttribute(2), ClaGroupOffsetAttribute(4)]
                public Int32 WellboreId;
                [ClaOffsetAttribute(3), ClaGroupOffsetAttribute(8)]
                public Int32 CaseCaseId;
                public static String[] __CLA____FldNames = new String[] {
                        "CompletionId", 
                        "WellboreId", 
                        "CaseCaseId"}                ;
                public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
                public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
                private int __CLA___AuxKey;

                public __CLA_QGrp_CaseZoneQ(string pre) : base(pre) {
                    this.__CLA___ClaInit();
                }

                public __CLA_QGrp_CaseZoneQ(string pre, ref uint offset, int sz) : base(pre, ref offset, sz) {
                    this.__CLA___ClaInit();
                }

                public __CLA_QGrp_CaseZoneQ() {
                    this.__CLA___ClaInit();
                }

                /// <summary>
                /// Zeroes each field while stepping a local offset by 4 per field.
                /// </summary>
                private void __CLA___ClaInit() {
                    uint o = this.m_offset;
                    this.CompletionId = 0;
                    RTLSupport.ModOffset(ref o, 4);
                    this.WellboreId = 0;
                    RTLSupport.ModOffset(ref o, 4);
                    this.CaseCaseId = 0;
                    RTLSupport.ModOffset(ref o, 4);
                }

                public override CGroup __CLA____Clone() {
                    CaseZoneQ.__CLA_QGrp_CaseZoneQ ret = ((CaseZoneQ.__CLA_QGrp_CaseZoneQ)(base.__CLA____Clone()));
                    return ret;
                }

                public override void ___CLA_CopyFrom(object grpFrom) {
                    CaseZoneQ.__CLA_QGrp_CaseZoneQ _grpFrom = ((CaseZoneQ.__CLA_QGrp_CaseZoneQ)(grpFrom));
                    base.___CLA_CopyFrom(grpFrom);
                    this.CompletionId = _grpFrom.CompletionId;
                    this.WellboreId = _grpFrom.WellboreId;
                    this.CaseCaseId = _grpFrom.CaseCaseId;
                }

                /// <summary>
                /// Stored byte layout: CompletionId at 0, WellboreId at 4 and CaseCaseId at 8,
                /// relative to the given offset.
                /// </summary>
                public Int32 __CLA____Store(CGroupBuffer __buf, Int32 __CLA___offset) {
                    __buf.SetSystem_Int32(this.CompletionId, __CLA___offset); ;
                    __CLA___offset += 4;
                    __buf.SetSystem_Int32(this.WellboreId, __CLA___offset); ;
                    __CLA___offset += 4;
                    __buf.SetSystem_Int32(this.CaseCaseId, __CLA___offset); ;
                    __CLA___offset += 4;
                    return __CLA___offset;
                }

                /// <summary>
                /// Reverses Store by reading the same slots, then signals a change once.
                /// </summary>
                public Int32 __CLA____Retrieve(CGroupBuffer __buf, Int32 __CLA___offset) {
                    __buf.GetSystem_Int32(ref this.CompletionId, __CLA___offset); ;
                    __CLA___offset += 4;
                    __buf.GetSystem_Int32(ref this.WellboreId, __CLA___offset); ;
                    __CLA___offset += 4;
                    __buf.GetSystem_Int32(ref this.CaseCaseId, __CLA___offset); ;
                    __CLA___offset += 4;
                    this.OnPropertyChanged();
                    return __CLA___offset;
                }

                /// <summary>
                /// Always 12, for three 4-byte fields.
                /// </summary>
                public override Int32 __CLA___GetSize() {
                    Int32 len = 0;
                    len += 4;
                    len += 4;
                    len += 4;
                    return len;
                }

                public override void __CLA___Store(CGroupBuffer __buf) {
                    this.__CLA____Store(__buf, 0);
                }

                public override void __CLA___Retrieve(CGroupBuffer __buf) {
                    this.__CLA____Retrieve(__buf, 0);
                }

                /// <summary>
                /// Index 0 is CompletionId, 1 is WellboreId and 2 is CaseCaseId, following
                /// declaration order. These indexes are one below the fields' ClaOffset values, and
                /// any other index throws ArgumentOutOfRangeException.
                /// </summary>
                public Int32 __CLA___Compare(IQRecord grp, Int32 idx) {
                    __CLA_QGrp_CaseZoneQ _grp = ((__CLA_QGrp_CaseZoneQ)(grp));
                    int i = idx;
                    switch (i) {
                        case 2:
                            return this.CaseCaseId.CompareTo(_grp.CaseCaseId);                                                                        
                        case 1:
                            return this.WellboreId.CompareTo(_grp.WellboreId);                                                                        
                        case 0:
                            return this.CompletionId.CompareTo(_grp.CompletionId);                                                                        
                        default:
                            throw new System.ArgumentOutOfRangeException();                                                                    
                    }
                }

                /// <summary>
                /// Holds a key value set from outside; the getter below returns it unchanged.
                /// </summary>
                public void __CLA___SetAuxKey(Int32 auxKey) {
                    this.__CLA___AuxKey = auxKey;
                }

                public Int32 __CLA___GetAuxKey() {
                    return this.__CLA___AuxKey;
                }

                /// <summary>
                /// Returns the cloned group typed as IQRecord.
                /// </summary>
                public new IQRecord __CLA___Clone() {
                    return ((IQRecord)(this.__CLA____Clone()));
                }

                public void __CLA___CopyFrom(IQRecord grp) {
                    base.__CLA_CopyFrom(((CGroup)(grp)));
                }

                /// <summary>
                /// CaseZoneQ.__CLA_CopyFrom reaches this explicit implementation when it copies the
                /// record buffer, and it delegates to CGroup's copy.
                /// </summary>
                void IClaClass.__CLA_CopyFrom(object grpFrom) {
                    base.__CLA_CopyFrom(grpFrom);
                }
            }
        }
    }
}
