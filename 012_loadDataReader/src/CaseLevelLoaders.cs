/*
 * Loads the case-level files of a project file set into the database, one loader class per file,
 * all built on the read loop of CaseFileCl: open the file named under the set's folder, pass each
 * record to the subclass's LoadRecord, log a record that throws and go on, then close. CaseClass
 * adds one case per lease and fills the lsedata queue and #CaseJoin; the other loaders call
 * par.GetLseData and then read the case id from lsedata's record, so that queue is expected to be
 * filled first. The loaders share state through global queues (ConvQ, PartQ, GroupQ, IDCodeLabelQ,
 * labq) and the temp tables #CaseJoin and #GraphJoin. Grf_FileCl fills #GraphJoin, which
 * Com_FileCl and GTit_FileCl read, so it has to run before them.
 */
#pragma warning disable 1591

namespace loadDataReader
{
    using System;
    using System.Data;
    using Clarion;
    using PRIVARA.Common;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.CurrentCase;

    // The loaders of the case-level files of a project file set (ImportCaseLevel). Records of a
    // lease that has no imported case are skipped; errors of one record are queued against its
    // lease and the next record is read.

    /// <summary>Base of the case-level loaders: the file's name in the folder of the file set and its read loop.</summary>
    public abstract class CaseFileCl : claTableClass
    {
        /// <summary>
        /// The import run behind every loader: it supplies the lookups by lease, product and group,
        /// the SQL helpers and the error and warning log.
        /// </summary>
        public ImportPhdTpsBaseCl par;

        protected CaseFileCl(IPhdAdo iAdo, CFile file, ClaString phdname, string fileName, ImportPhdTpsBaseCl mpar)
            : base(iAdo, file)
        {
            // The path is the clipped folder, a backslash and the file name, so a folder "Proj"
            // padded with blanks gives "Proj\!Lease".
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\" + fileName;
            par = mpar;
        }

        [NonProc]
        public virtual void Import()
        {
            // A nonzero Open result is a failure, and it ends this file with an exception. Errors
            // in single records are only logged. The file is not closed on this path.
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, " + f[PROP.Name] + ".");
            }
            // set() positions the file at its first record, and next() returns 0 for as long as it
            // reads a record into the file's record buffer, which LoadRecord then reads.
            if (set() == 0)
            {
                while (next() == 0)
                {
                    try
                    {
                        LoadRecord();
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps one bad record from stopping the file. The message
                        // is prefixed with the loader's class name so the log shows which file it
                        // came from.
                        par.LogError(0, new ClaString(GetType().Name + " : " + ex.Message));
                    }
                }
            }
            // Reached also when set() fails, so the file opened above is closed.
            close();
        }

        /// <summary>
        /// Works on the record that next() has just read into the buffer of the file passed to the
        /// constructor.
        /// </summary>
        protected abstract void LoadRecord();
    }

    /// <summary>
    /// The leases (!Lease): one case each, added through dbo.Ins_ShortCase in the run's project and
    /// scenario, joined in #CaseJoin and kept in lsedata. A lease whose case cannot be added goes
    /// to SkipCaseQ.
    /// </summary>
    public class CaseClass : CaseFileCl
    {
        /// <summary>
        /// The scenario and project of the run, stored by Import(int, int) before the read loop
        /// because LoadRecord takes no arguments.
        /// </summary>
        private int scenId;
        private int projectId;

        public CaseClass(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalCaseCl.__CLA_CVar_Act_File, phdname, "!Lease", mpar) { }

        [NonProc]
        public void Import(int ScenID, int ProjId)
        {
            scenId = ScenID;
            projectId = ProjId;
            // Emptying lsedata first means the queue holds only the leases of this run, which the
            // later loaders look up.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_lsedata);
            Import();
        }

        protected override void LoadRecord()
        {
            // rec is the record just read from !Lease. lse is lsedata's record buffer, which is
            // filled below and appended with ADD.
            var rec = GlobalCaseCl.__CLA_CVar_Act_File.__CLA_CVar_Record;
            var lse = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD;
            string label = RTLProcs.CLIP((string)rec.LSENAME);
            int convid = GlobalFileDefine.newconvid;
            int caseid;
            DateTime start = new DateTime(1799, 12, 31);

            // A lease with no name still gets a label, so Lse_ID 17 becomes "Case17".
            if (label == "")
            {
                label = "Case" + rec.Lse_ID.ToString();
            }
            // ConvQ is searched by key 1 on the file's convention id. Only a match with a positive
            // CorpConventionID replaces the default newconvid.
            GlobalFileDefine.__CLA_CVar_ConvQ.__CLA_RECORD.Cvtid = (short)rec.ConvId;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ConvQ, new int[] { 1 });
            if (RTLProcs.ERRORCODE() == 0 && GlobalFileDefine.__CLA_CVar_ConvQ.__CLA_RECORD.CorpConventionID > 0)
            {
                convid = GlobalFileDefine.__CLA_CVar_ConvQ.__CLA_RECORD.CorpConventionID;
            }
            // The run's as-of date is the case start date only when GoodDate accepts it; otherwise
            // the fixed default set above is kept.
            if (par.GoodDate(GlobalFileDefine.AsOfDate))
            {
                start = new DateTime(RTLProcs.YEAR(GlobalFileDefine.AsOfDate), RTLProcs.MONTH(GlobalFileDefine.AsOfDate), RTLProcs.DAY(GlobalFileDefine.AsOfDate));
            }

            // The data access object is shared by every call, so the parameters of the previous
            // call are removed before this list is built.
            iAdo.clearParameters();
            iAdo.AddInputParameter<int>("inPrjId", projectId);
            iAdo.AddInputParameter<int>("inScenId", scenId);
            iAdo.AddInputParameter<int>("inClassSortNumber", 0);
            iAdo.AddInputParameter<int>("inrsvClass", 0);
            iAdo.AddInputParameter<int>("inrsvCat", 0);
            iAdo.AddInputParameter<int>("incorpConventionId", convid);
            iAdo.AddInputParameter<string>("inLabel", label);
            // Any nonzero IsGroup is passed as 1, and zero as 0.
            iAdo.AddInputParameter<int>("ingrpType", rec.IsGroup != 0 ? 1 : 0);
            iAdo.AddInputParameter<int>("inwellType", 0);
            iAdo.AddInputParameter<int>("incaseType", rec.CaseType);
            iAdo.AddInputParameter<int>("incorpCurrencyId", 0);
            iAdo.AddInputParameter<int>("inphaseConfigId", 0);
            iAdo.AddInputParameter<DateTime>("instartDate", start);
            iAdo.AddOutputParameter<int>("retv");
            // The index given is that of the last parameter added, the output retv, so its value
            // becomes caseid.
            caseid = iAdo.ExecuteNonQueryOut("dbo.Ins_ShortCase", CommandType.StoredProcedure, iAdo.Command.Parameters.Count - 1);
            // A lease whose case could not be added gets no #CaseJoin row and no lsedata entry, so
            // the later loaders skip its records. Its error goes to SkipCaseQ under its lease id.
            if (caseid <= 0)
            {
                GlobalFileDefine.__CLA_CVar_SkipCaseQ.__CLA_RECORD.casecaseid = rec.Lse_ID;
                GlobalFileDefine.__CLA_CVar_SkipCaseQ.__CLA_RECORD.errstr.AssignString("Unable to add case " + label);
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_SkipCaseQ);
                return;
            }
            // Joins the lease, and its current archive sequence, to the new case for the set-based
            // steps that use #CaseJoin.
            par.SqlParam("insert into #CaseJoin (Lse_Id, CaseCaseId, CurArcSeq) values (@p0, @p1, @p2)", false, rec.Lse_ID, caseid, rec.CurArcSeq);

            // Clearing first means fields not set below do not carry over values from the previous
            // lease.
            RTLProcs.CLEAR(lse);
            lse.lse_id = rec.Lse_ID;
            lse.MajorPhase = rec.MajorPhase;
            lse.ConvId = convid;
            lse.CurArcSeq = rec.CurArcSeq;
            lse.CaseCaseId = caseid;
            lse.FieldId = par.GetFieldByName(rec.FIELD);
            // The reservoir is looked up under the field just found, so a reservoir of the same
            // name in another field is not picked.
            lse.ReservoirId = par.GetReservoirByName(rec.RESERVOIR, lse.FieldId);
            lse.CaseType = rec.CaseType;
            lse.state.AssignString(RTLProcs.CLIP((string)rec.STATE));
            lse.Waterflood = rec.Waterflood != 0;
            lse.td = rec.TD;
            lse.isgroupcase = rec.IsGroup != 0;
            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_lsedata);
        }
    }

    /// <summary>
    /// The values of the ID codes by lease (!IdValues): LoadIDCodeQ fills IDValsQ for the
    /// formulas; LoadData and Import write each case's values into Cases.IdCodeEntry.
    /// </summary>
    public class IdCodeValuesCl : CaseFileCl
    {
        /// <summary>
        /// Also selects the pass that LoadRecord runs: null means the queue pass of LoadIDCodeQ,
        /// and a table means the row pass of LoadData.
        /// </summary>
        public DataTable CaseIdCodeEntry;
        /// <summary>
        /// Ids for new rows, counted down from zero.
        /// </summary>
        private int counter;

        public IdCodeValuesCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, new Value_File(), phdname, "!IdValues", mpar) { }

        /// <summary>
        /// The current record of this loader's own Value_File instance, read after each next().
        /// </summary>
        private Value_File.__CLA_Record Record { get { return ((Value_File)f).__CLA_CVar_Record; } }

        /// <summary>Reads every value into IDValsQ by label number and lease (template ids, above 1000000, as tmpid).</summary>
        [NonProc]
        public void LoadIDCodeQ()
        {
            CaseIdCodeEntry = null;
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_IDValsQ);
            // base.Import calls the inherited read loop, not the override below, which would
            // return at once on a null table.
            base.Import();
        }

        /// <summary>Reads the values again into rows of Cases.IdCodeEntry for the imported cases.</summary>
        [NonProc]
        public void LoadData()
        {
            CaseIdCodeEntry = new DataTable("CaseIdCodeEntry");
            // The columns are added in the order that LoadRecord fills by index, 0 to 5.
            iAdo.buildTableSchema("CaseIdCodeEntryId", "int", ref CaseIdCodeEntry);
            iAdo.buildTableSchema("CaseCaseId", "int", ref CaseIdCodeEntry);
            iAdo.buildTableSchema("CorpIdCodeId", "int", ref CaseIdCodeEntry);
            iAdo.buildTableSchema("DateValue", "date", ref CaseIdCodeEntry);
            iAdo.buildTableSchema("DoubleValue", "float", ref CaseIdCodeEntry);
            iAdo.buildTableSchema("StringValue", "string", ref CaseIdCodeEntry);
            // Resetting the counter makes the first row of each load get -1, the second -2, and so
            // on, so the ids in one table are distinct.
            counter = 0;
            base.Import();
        }

        /// <summary>
        /// Writes the rows that LoadData built, so it is called after LoadData. With no table or no
        /// rows it does nothing.
        /// </summary>
        [NonProc]
        public override void Import()
        {
            if (CaseIdCodeEntry == null || CaseIdCodeEntry.Rows.Count == 0)
            {
                return;
            }
            try
            {
                iAdo.bulkInsert("Cases.IdCodeEntry", CaseIdCodeEntry, false);
            }
            catch (Exception ex)
            {
                // On failure the rows are saved as a CSV file named CaseIdCodeEntry before the
                // error is logged, so the values are not lost.
                par.DatatabletoCSV(CaseIdCodeEntry, "CaseIdCodeEntry");
                par.LogError(0, new ClaString("Error importing id code values: " + ex.Message));
            }
            // Clearing the rows means a second call writes nothing again.
            CaseIdCodeEntry.Rows.Clear();
        }

        protected override void LoadRecord()
        {
            if (CaseIdCodeEntry == null)
            {
                var q = GlobalFileDefine.__CLA_CVar_IDValsQ.__CLA_RECORD;
                q.LblNum = Record.Id;
                // Template values go to tmpid and lease values go to lseid. Lse_Id 1000005 gives
                // tmpid 5 and lseid 0, while Lse_Id 42 gives tmpid 0 and lseid 42.
                q.tmpid = Record.Lse_Id > 1000000 ? Record.Lse_Id - 1000000 : 0;
                q.lseid = Record.Lse_Id > 1000000 ? 0 : Record.Lse_Id;
                q.idval = Record.Value;
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_IDValsQ);
                return;
            }
            // Template records have no case, and a lease that GetLseData rejects has no imported
            // case, so neither gets a row.
            if (Record.Lse_Id > 1000000 || par.GetLseData(Record.Lse_Id))
            {
                return;
            }
            // The label number is mapped to a CorpIdCodeId through IDCodeLabelQ (key 1). A label
            // that is not found, or has no positive id, is dropped.
            RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__GetRecord());
            GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.LblNum = Record.Id;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ, new int[] { 1 });
            if (RTLProcs.ERRORCODE() != 0 || GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.CorpIdCodeId <= 0)
            {
                return;
            }
            counter--;
            DataRow row = CaseIdCodeEntry.NewRow();
            // Each row takes the next negative id, and its case comes from the lsedata record that
            // GetLseData has just positioned.
            row[0] = counter;
            row[1] = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
            row[2] = GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.CorpIdCodeId;
            // Only the double and string values are filled from the file. The date column is
            // stored as null.
            row[3] = DBNull.Value;
            row[4] = Record.Value;
            row[5] = RTLProcs.CLIP((string)Record.STRVALUE);
            CaseIdCodeEntry.Rows.Add(row);
        }
    }

    /// <summary>The leases of each partner group (!GrpList) into PartListQ.</summary>
    public class LSE_FileCl : CaseFileCl
    {
        public LSE_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, new Value_File(), phdname, "!GrpList", mpar)
        {
            // The queue is emptied when the loader is made, not when it imports, so each new
            // LSE_FileCl starts PartListQ afresh.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_PartListQ);
        }

        protected override void LoadRecord()
        {
            // Here the Value_File record's Id is the partner group id, and Lse_Id is the lease in
            // that group.
            GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.Groupid = ((Value_File)f).__CLA_CVar_Record.Id;
            GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.LseId = ((Value_File)f).__CLA_CVar_Record.Lse_Id;
            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_PartListQ);
        }
    }

    /// <summary>
    /// Ownership (!Owner) into Cases.Ownership, under the qualifier of the partner group (1 for the
    /// base group) and with the reversion date as its link date.
    /// </summary>
    public class Own_FileCl : CaseFileCl
    {
        public Own_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalOwn_FileCl.__CLA_CVar_Own_File, phdname, "!Owner", mpar) { }

        /// <summary>The qualifier of the partner group: the group's own, else 1.</summary>
        internal static int GroupQualifier(int grpId)
        {
            // PartQ is searched by key 4 on the group id. A group that is not found, or has no
            // positive qualifier, falls back to 1, the base group's.
            GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid = grpId;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ, new int[] { 4 });
            if (RTLProcs.ERRORCODE() == 0 && GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpQualifierId > 0)
            {
                return GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpQualifierId;
            }
            return 1;
        }

        protected override void LoadRecord()
        {
            var rec = GlobalOwn_FileCl.__CLA_CVar_Own_File.__CLA_CVar_Record;
            int linkid;
            if (par.GetLseData(rec.Lse_Id))
            {
                return;
            }
            // The reversion date becomes a link date of the lease, and its id is stored on the
            // ownership row.
            linkid = par.GetLinkDate(rec.Lse_Id, rec.RevDate, 0, new ClaString("None"));
            // NPIAdjNetVolume and Action are always written as 0. The product is 0 when
            // ProductCode is not positive, and is otherwise mapped by GetCorpProdId.
            par.SqlParam("insert into Cases.Ownership (CaseCaseId, CorpQualifierId, Sequence, ReversionType, InitialBalance, WI, RI, NRI, NPI, DiscountRate, InterestRate,"
                + " IncludeInvestments, ReversionValue, InterestType, CorpProductId, ORRI, NPIAdjNetVolume, Action, CorpLinkDateId)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, 0, 0, @p16)", false,
                GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, GroupQualifier(rec.Grp_Id), rec.Seq, rec.RevType, rec.InitBal, rec.WI, rec.RI, rec.NRI, rec.NPI,
                rec.DiscRate, rec.IntRate, rec.InclInv, rec.RevValue, rec.InterestType, rec.ProductCode > 0 ? par.GetCorpProdId(rec.ProductCode) : 0, rec.ORRI, linkid);
        }
    }

    /// <summary>Ownership adjustments by product (!AdjOwn) into Cases.AdjOwnership, under the ownership row of the same case, group and sequence.</summary>
    public class Adj_FileCl : CaseFileCl
    {
        public Adj_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, new Own_File(), phdname, "!AdjOwn", mpar) { }

        protected override void LoadRecord()
        {
            var rec = ((Own_File)f).__CLA_CVar_Record;
            int ownid;
            int prodid;
            if (par.GetLseData(rec.Lse_Id))
            {
                return;
            }
            // Uses the same case, GroupQualifier and sequence that Own_FileCl used, so !Owner has
            // to be loaded first. When several rows match, the lowest id is taken.
            ownid = par.QueryParam("select min(CaseOwnershipId) from Cases.Ownership where CaseCaseId = @p0 and CorpQualifierId = @p1 and Sequence = @p2",
                GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, Own_FileCl.GroupQualifier(rec.Grp_Id), rec.Seq);
            prodid = par.GetCorpProdId(rec.ProductCode);
            // An adjustment needs both an existing ownership row and a known product. Otherwise a
            // warning is logged under the lease and the record is dropped.
            if (ownid <= 0 || prodid <= 0)
            {
                par.LogWarn(rec.Lse_Id, new ClaString("Ownership adjustment without ownership or product skipped: " + rec.ProductCode.ToString()));
                return;
            }
            par.SqlParam("insert into Cases.AdjOwnership (CaseOwnershipId, CorpProductId, RI, ORRI, NRI, WI) values (@p0, @p1, @p2, @p3, @p4, @p5)", false,
                ownid, prodid, rec.RI, rec.ORRI, rec.NRI, rec.WI);
        }
    }

    /// <summary>The report group cases (!RptGroup): each group case gets its group properties in every scenario it is in.</summary>
    public class Rpg_FileCl : CaseFileCl
    {
        public Rpg_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalRpg_FileCl.__CLA_CVar_Rpg_File, phdname, "!RptGroup", mpar) { }

        protected override void LoadRecord()
        {
            var rec = GlobalRpg_FileCl.__CLA_CVar_Rpg_File.__CLA_CVar_Record;
            // The case is looked up directly rather than through GetLseData, and only a positive
            // id gets group properties. The flag fields are turned into booleans by testing for
            // nonzero.
            int caseid = par.GetCaseCaseId(rec.Lse_Id);
            if (caseid > 0)
            {
                par.SetGroupParent(caseid, rec.SumPlot, rec.VolInt, rec.VolGath, rec.IncTest != 0, rec.EcoLife, rec.CaseLife, rec.DebugMode != 0, rec.Rpg_Id);
            }
        }
    }

    /// <summary>
    /// The member cases of the report groups (!RptList): each member is linked as a child of its
    /// group case, with the group's sum plot type, in every scenario the member is in.
    /// </summary>
    public class Rpl_FileCl : CaseFileCl
    {
        public Rpl_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, new Value_File(), phdname, "!RptList", mpar) { }

        protected override void LoadRecord()
        {
            var rec = ((Value_File)f).__CLA_CVar_Record;
            int childid;
            // GroupQ is searched by key 3 on the file's group id. A report group with no entry
            // there skips the record.
            GlobalFileDefine.GroupQ.__CLA_RECORD.oldgrpid = rec.Id;
            RTLProcs.GET(GlobalFileDefine.GroupQ, new int[] { 3 });
            if (RTLProcs.ERRORCODE() != 0)
            {
                return;
            }
            // Every PartQ entry is visited. The member's case in that entry's group is looked up,
            // and a member with no case there is passed over.
            for (int i = 1; i <= RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_PartQ); i++)
            {
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ, i);
                childid = par.GetCaseIdinScen(rec.Lse_Id, GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid);
                if (childid <= 0)
                {
                    continue;
                }
                iAdo.clearParameters();
                // The link is made in the PartQ entry's scenario, under GroupQ's group case and
                // sum plot type, with no offset. The result of the call is not used.
                iAdo.AddInputParameter<int>("inGroupType", GlobalFileDefine.GroupQ.__CLA_RECORD.sp);
                iAdo.AddInputParameter<int>("inScenId", GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId);
                iAdo.AddInputParameter<int>("inBaseCaseId", GlobalFileDefine.GroupQ.__CLA_RECORD.caseid);
                iAdo.AddInputParameter<int>("inChildCaseId", childid);
                iAdo.AddInputParameter<int>("inOffset", 0);
                iAdo.ExecuteNonQueryOut("dbo.LinksIns_ChildCase", CommandType.StoredProcedure, 0);
            }
        }
    }

    /// <summary>The escalation types of the models (!BaseStruc) into EscModQ, each with its deck type.</summary>
    public class Bas_FileCl : CaseFileCl
    {
        public Bas_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString modelpath, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalBas_FileCl.__CLA_CVar_Bas_File, modelpath, "!BaseStruc", mpar) { }

        /// <summary>Reads the models file given; when that one cannot be opened, the one of the original models path.</summary>
        [NonProc]
        public void GetEscTypes([ClaType(EClaType.String)] ClaString origModPath)
        {
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_EscModQ);
            // When the given models file will not open and an original path is set, the name is
            // switched to that path's !BaseStruc. Otherwise the file is closed, so that Import can
            // open it again.
            if (Open() != 0 && RTLProcs.CLIP((string)origModPath) != "")
            {
                f[PROP.Name] = RTLProcs.CLIP((string)origModPath) + @"\!BaseStruc";
            }
            else
            {
                close();
            }
            Import();
        }

        protected override void LoadRecord()
        {
            var rec = GlobalBas_FileCl.__CLA_CVar_Bas_File.__CLA_CVar_Record;
            GlobalFileDefine.__CLA_CVar_EscModQ.__CLA_RECORD.mpvid = rec.Mpv_Id;
            // The deck type comes from the escalation type together with the add type, and the add
            // type is also kept on its own.
            GlobalFileDefine.__CLA_CVar_EscModQ.__CLA_RECORD.DeckType = par.getdecktype(rec.Type, rec.AddType);
            GlobalFileDefine.__CLA_CVar_EscModQ.__CLA_RECORD.addtype = rec.AddType;
            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_EscModQ);
        }
    }

    /// <summary>Production before the monthly history (!PreCum) into Cases.PriorHistory.</summary>
    public class Cum_FileCl : CaseFileCl
    {
        public Cum_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, new Value_File(), phdname, "!PreCum", mpar) { }

        protected override void LoadRecord()
        {
            var rec = ((Value_File)f).__CLA_CVar_Record;
            int prodid;
            // Zero values are dropped along with leases that have no case. A product code that is
            // not known is also dropped, without any message.
            if (par.GetLseData(rec.Lse_Id) || rec.Value == 0)
            {
                return;
            }
            prodid = par.GetCorpProdId(rec.Code);
            if (prodid > 0)
            {
                par.SqlParam("insert into Cases.PriorHistory (PriorValue, CaseCaseId, CorpProductId) values (@p0, @p1, @p2)", false,
                    rec.Value, GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, prodid);
            }
        }
    }

    /// <summary>
    /// Wellbores and completions (!Zones): each zone's wellbore is found or added, its completion
    /// set for the case, and the zone kept in labq for the test data.
    /// </summary>
    public class Zon_FileCl : CaseFileCl
    {
        public Zon_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalZon_FileCl.__CLA_CVar_Zon_File, phdname, "!Zones", mpar) { }

        protected override void LoadRecord()
        {
            var rec = GlobalZon_FileCl.__CLA_CVar_Zon_File.__CLA_CVar_Record;
            int caseid;
            int wellboreid;
            if (par.GetLseData(rec.Lse_Id))
            {
                return;
            }
            caseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
            // The wellbore is found by name and API number, or added, for the case. The completion
            // is then set on it with its API number, perforation depths and tubing diameter.
            wellboreid = par.GetWelboreByName(caseid, rec.WELLNAME, rec.API);
            par.SetCaseZone(caseid, wellboreid, rec.COMPAPI, rec.LPerf, rec.UPerf, rec.TubingDiam);
            // labq maps the lease and zone number to the wellbore, under the clipped well name,
            // for the test data loaded later.
            GlobalFileDefine.__CLA_CVar_labq.__CLA_RECORD.label.AssignString(RTLProcs.CLIP((string)rec.WELLNAME));
            GlobalFileDefine.__CLA_CVar_labq.__CLA_RECORD.zonid = rec.ZoneNum;
            GlobalFileDefine.__CLA_CVar_labq.__CLA_RECORD.WellboreId = wellboreid;
            GlobalFileDefine.__CLA_CVar_labq.__CLA_RECORD.lseid = rec.Lse_Id;
            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_labq);
        }
    }

    /// <summary>The gravity of each case's products (!Gravity), saved through the case gravity table.</summary>
    public class Gravity_FileCl : CaseFileCl
    {
        public Gravity_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, new Value_File(), phdname, "!Gravity", mpar) { }

        protected override void LoadRecord()
        {
            var rec = ((Value_File)f).__CLA_CVar_Record;
            CaseGravityCl gravity;
            CaseGravityStruc item;
            int prodid;
            // Because of the short-circuit, prodid is assigned only for a lease that has a case.
            // An unknown product, which gives 0 or less, skips the record.
            if (par.GetLseData(rec.Lse_Id) || (prodid = par.GetCorpProdId(rec.Code)) <= 0)
            {
                return;
            }
            // A new gravity table object is made for each record, with a single Insert item, and
            // setGravity saves that item.
            gravity = new CaseGravityCl(iAdo);
            item = new CaseGravityStruc();
            item.CaseId = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
            item.productId = prodid;
            item.Gravity = rec.Value;
            item.Status = RecordStatus.Insert;
            gravity.workList.Add(item);
            gravity.setGravity();
        }
    }

    /// <summary>The graphs of the cases (!Graphs) into PhdGrp.Graph, each joined by lease and graph order in #GraphJoin.</summary>
    public class Grf_FileCl : CaseFileCl
    {
        public Grf_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalGrf_FileCl.__CLA_CVar_Grf_File, phdname, "!Graphs", mpar) { }

        protected override void LoadRecord()
        {
            var rec = GlobalGrf_FileCl.__CLA_CVar_Grf_File.__CLA_CVar_Record;
            int graphid;
            if (par.GetLseData(rec.Lse_Id))
            {
                return;
            }
            // With true as its second argument, SqlParam's result is taken as the new GraphId.
            // Only a positive one is recorded in #GraphJoin.
            graphid = par.SqlParam("insert into PhdGrp.Graph (GraphOrder, CaseCaseId, Label, GraphStyle) values (@p0, @p1, @p2, @p3)", true,
                rec.GraphOrder, GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, RTLProcs.CLIP((string)rec.LABEL), rec.Style);
            if (graphid > 0)
            {
                par.SqlParam("insert into #GraphJoin (Lse_Id, GraphOrder, GraphId) values (@p0, @p1, @p2)", false, rec.Lse_Id, rec.GraphOrder, graphid);
            }
        }

        /// <summary>The graph made for the lease's graph of that order; 0 when there is none.</summary>
        internal static int GraphId(ImportPhdTpsBaseCl par, int lseid, int graphOrder)
        {
            // The lowest graph id joined for that lease and graph order. The lookup reads
            // #GraphJoin only, so it finds graphs that Grf_FileCl has already loaded.
            return par.QueryParam("select min(GraphId) from #GraphJoin where Lse_Id = @p0 and GraphOrder = @p1", lseid, graphOrder);
        }
    }

    /// <summary>The comments on the graphs (!Comments) into PhdGrp.Comment.</summary>
    public class Com_FileCl : CaseFileCl
    {
        public Com_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalCom_FileCl.__CLA_CVar_Com_File, phdname, "!Comments", mpar) { }

        protected override void LoadRecord()
        {
            var rec = GlobalCom_FileCl.__CLA_CVar_Com_File.__CLA_CVar_Record;
            int graphid;
            // Only non-blank top text is kept, after clipping, and a comment whose graph is not
            // found in #GraphJoin is dropped.
            if (par.GetLseData(rec.Lse_Id) || RTLProcs.CLIP((string)rec.TOPTEXT) == "")
            {
                return;
            }
            graphid = Grf_FileCl.GraphId(par, rec.Lse_Id, rec.GraphOrder);
            if (graphid > 0)
            {
                par.SqlParam("insert into PhdGrp.Comment (CaseId, GraphId, Comment) values (@p0, @p1, @p2)", false,
                    GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, graphid, RTLProcs.CLIP((string)rec.TOPTEXT));
            }
        }
    }

    /// <summary>The titles of the graphs (!GraphTitles) into PhdGrp.Title, for the graphs that show them.</summary>
    public class GTit_FileCl : CaseFileCl
    {
        public GTit_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, new Grf_File(), phdname, "!GraphTitles", mpar) { }

        /// <summary>
        /// Reads !GraphTitles with the Grf_File record layout. A graph with TitlesOn at 0 is
        /// skipped before any lookup of its lease.
        /// </summary>
        protected override void LoadRecord()
        {
            var rec = ((Grf_File)f).__CLA_CVar_Record;
            int graphid;
            if (rec.TitlesOn == 0 || par.GetLseData(rec.Lse_Id))
            {
                return;
            }
            // The titles attach to the graph joined for the same lease and graph order. The
            // clipped top and bottom free text go in with the titles configuration.
            graphid = Grf_FileCl.GraphId(par, rec.Lse_Id, rec.GraphOrder);
            if (graphid > 0)
            {
                par.SqlParam("insert into PhdGrp.Title (GraphId, TitlesConfig, TitlesTopFreeText, TitlesBottomFreeText) values (@p0, @p1, @p2, @p3)", false,
                    graphid, rec.TitlesConfig, RTLProcs.CLIP((string)rec.TOPTEXT), RTLProcs.CLIP((string)rec.BOTTOMTEXT));
            }
        }
    }
}
#pragma warning restore 1591
