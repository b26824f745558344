/*
 * Reads the company-level files of a legacy project file set and turns their records into entries
 * of the shared GlobalFileDefine queues, rows of the company tables, or rows of temporary join
 * tables written through the parent importer par. Each file path is the clipped folder name passed
 * to the constructor plus a fixed file name. Each Import opens its file, throws an Exception when
 * Open returns nonzero, reads records with set and then next until next returns nonzero, and
 * closes the file. The loaders built on LabelFileCl share that loop, call LoadRecord once per
 * record, and log rather than rethrow what LoadRecord throws. Some loaders read queues that others
 * fill: Tit_FileCl.Import walks PartQ, which Grp_FileCl fills, and TplIdCode_FileCl looks
 * templates up in ModelCashTemplateQ, so those queues must be filled before these run.
 */
#pragma warning disable 1591

namespace loadDataReader
{
    using System;
    using Clarion;
    using PRIVARA.Common;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Corp;

    // The loaders of the company-level files of a project file set (importCorpLevel). Each opens
    // its file, throws when it cannot, reads every record into the run's queues or the company
    // tables, and closes the file.

    /// <summary>Reads the version number of the file set (!Version).</summary>
    public class Ver_FileCl : claTableClass
    {
        /// <summary>
        /// Binds this loader to the shared global file object, so the record read here is the one
        /// held by GlobalVer_FileCl.
        /// </summary>
        public Ver_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname)
            : base(iAdo, GlobalVer_FileCl.__CLA_CVar_Ver_File)
        {
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\!Version";
        }

        /// <summary>The version of the first record; 0 for an empty file.</summary>
        [NonProc]
        public double Import()
        {
            // Stays 0 when the file has no records or when positioning or reading fails, so an
            // empty version file gives 0 rather than an exception.
            double version = 0;
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, Ver_File.");
            }
            // Only the first record is read; set positions at the start and a single next fetches
            // it, and both must return 0 before VersionNum is taken.
            if (set() == 0 && next() == 0)
            {
                version = GlobalVer_FileCl.__CLA_CVar_Ver_File.__CLA_CVar_Record.VersionNum;
            }
            // The file is closed on both paths, whether or not a record was found.
            close();
            return version;
        }
    }

    /// <summary>Loads the legacy units into UnitQ, each with the company unit of the same abbreviation.</summary>
    public class Unit_FileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        public Unit_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalUnit_FileCl.__CLA_CVar_Unit_File)
        {
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\!Units";
            par = mpar;
        }

        [NonProc]
        public void Import()
        {
            // rec aliases the shared record buffer, which each successful next refills, so rec
            // always shows the current record inside the loop.
            var rec = GlobalUnit_FileCl.__CLA_CVar_Unit_File.__CLA_CVar_Record;
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, Unit_File.");
            }
            // Empties UnitQ before loading, so running Import again replaces the entries instead
            // of appending a second copy.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_UnitQ);
            if (set() == 0)
            {
                while (next() == 0)
                {
                    // Loads the CorpUnitQ key buffer with the abbreviation, clipped of trailing
                    // spaces and upper-cased, so the GET on key 2 looks the company unit up by
                    // that label; for example, "bbl   " is looked up as "BBL".
                    GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)rec.ABBR)));
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpUnitQ, new int[] { 2 });
                    // ERRORCODE is nonzero when the GET found no entry, and the unit then gets
                    // CorpUnitId 0 rather than an id left in the buffer by an earlier match.
                    GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.CorpUnitId = RTLProcs.ERRORCODE() == 0 ? GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId : 0;
                    GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.uid = rec.UnitId;
                    // The abbreviation is stored in the same clipped, upper-cased form used for
                    // the lookup above.
                    GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.abbr.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)rec.ABBR)));
                    GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.ParUid = rec.ParUnitId;
                    GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.scale = rec.Scale;
                    // ADD appends a copy of the filled buffer as a new entry, one per file record.
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UnitQ);
                }
            }
            close();
        }
    }

    /// <summary>Loads the miscellaneous values (by lease, product and record type) into MiscQ.</summary>
    public class Msc_FileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        public Msc_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalMsc_FileCl.__CLA_CVar_Msc_File)
        {
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\!Misc";
            par = mpar;
        }

        [NonProc]
        public void Import()
        {
            var rec = GlobalMsc_FileCl.__CLA_CVar_Msc_File.__CLA_CVar_Record;
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, Msc_File.");
            }
            // Empties MiscQ first, so only the records of this file are present after the load.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_MiscQ);
            if (set() == 0)
            {
                while (next() == 0)
                {
                    GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.lseid = rec.Lse_Id;
                    GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.pcode = rec.ProductCode;
                    GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.type = rec.Type;
                    GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.bytevalue = rec.ByteValue;
                    GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue = rec.LongValue;
                    GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.realvalue = rec.RealValue;
                    // Only the string value is clipped of trailing spaces; the numeric values are
                    // copied as read.
                    GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue.AssignString(RTLProcs.CLIP((string)rec.STRINGVALUE));
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_MiscQ);
                }
            }
            close();
        }
    }

    /// <summary>Loads the economic options of every lease into EcoDataQ; the incremental links are made from it later.</summary>
    public class Eco_FileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        public Eco_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalEco_FileCl.__CLA_CVar_Eco_File)
        {
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\!Econ";
            par = mpar;
        }

        [NonProc]
        public void Import()
        {
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, Eco_File.");
            }
            // Empties EcoDataQ first, so the queue holds exactly the records of this file.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_EcoDataQ);
            if (set() == 0)
            {
                while (next() == 0)
                {
                    // Copies the current file record into the queue buffer in one step, so the
                    // fields of EcoDataQ that match the file record take its values.
                    GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.___CLA_CopyFrom(GlobalEco_FileCl.__CLA_CVar_Eco_File.__CLA_CVar_Record);
                    // Set after the copy so that each new entry starts as not yet processed,
                    // whatever the copy left in the field.
                    GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.incrdone = false;
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_EcoDataQ);
                }
            }
            close();
        }
    }

    /// <summary>
    /// Base of the loaders of a file of labels with a legacy id: each label is found in the company
    /// table, or added there, and the legacy id is mapped to the company id.
    /// </summary>
    public abstract class LabelFileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        /// <summary>
        /// Each instance builds its own Label_File, so every subclass reads the same record layout
        /// (LABEL, ABBR, Id, Flag) from its own file.
        /// </summary>
        protected LabelFileCl(IPhdAdo iAdo, ClaString phdname, string fileName, ImportPhdTpsBaseCl mpar)
            : base(iAdo, new Label_File())
        {
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\" + fileName;
            par = mpar;
        }

        /// <summary>
        /// The cast is valid because the constructor always passes a Label_File as the file object.
        /// </summary>
        protected Label_File.__CLA_Record Record { get { return ((Label_File)f).__CLA_CVar_Record; } }

        [NonProc]
        public void Import()
        {
            if (Open() != 0)
            {
                // Unlike the other loaders, the message carries the full path of the file that
                // failed to open.
                throw new Exception("Unable to open file, " + f[PROP.Name] + ".");
            }
            if (set() == 0)
            {
                while (next() == 0)
                {
                    // A failure on one record is logged with its label and the loop goes on, so
                    // one bad label does not stop the rest of the file from loading.
                    try
                    {
                        LoadRecord(RTLProcs.CLIP((string)Record.LABEL));
                    }
                    catch (Exception ex)
                    {
                        par.LogError(0, new ClaString("Error adding " + RTLProcs.CLIP((string)Record.LABEL) + " : " + ex.Message));
                    }
                }
            }
            close();
        }

        /// <summary>
        /// Receives the clipped label; Record still holds the current record, so implementations
        /// read Id, ABBR and Flag from it.
        /// </summary>
        protected abstract void LoadRecord(string label);
    }

    /// <summary>Reserve categories (!RsvCat): found or added by label in the company categories.</summary>
    public class RsvCategoryClass : LabelFileCl
    {
        /// <summary>
        /// Belongs to this loader instance and is not emptied in this class, so each Import on the
        /// same instance adds its entries after those already there.
        /// </summary>
        private readonly RsvCatQ rsvCatQ = new RsvCatQ();

        public RsvCategoryClass(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, phdname, "!RsvCat", mpar) { }

        protected override void LoadRecord(string label)
        {
            CorpRsvCategoryClass cats = CorpRsvCategoryClass.CorpRsvCategoryClassInstance;
            CorpRsvCategoryStruc cat = new CorpRsvCategoryStruc();
            cat.Label = label;
            // getByLabel returns a list here; its first entry is used only when it has a positive
            // id, and otherwise a new category is inserted.
            var found = cats.getByLabel(cat);
            if (found.Count > 0 && found[0].RsvCategoryId > 0)
            {
                cat = found[0];
            }
            else
            {
                // An id of -1 with Insert status marks a new row; the struc that setById returns
                // supplies the id stored below.
                cat.RsvCategoryId = -1;
                cat.Abbr = RTLProcs.CLIP((string)Record.ABBR);
                cat.Status = RecordStatus.Insert;
                cat = cats.setById(cat);
            }
            // Maps the legacy id from the file to the company id, with the label kept beside them.
            rsvCatQ.__CLA_RECORD.oldid = Record.Id;
            rsvCatQ.__CLA_RECORD.newid = cat.RsvCategoryId;
            rsvCatQ.__CLA_RECORD.label.AssignString(label);
            RTLProcs.ADD(rsvCatQ);
        }
    }

    /// <summary>Reserve classes (!RsvClass): found or added by label in the company classes.</summary>
    public class RsvClassClass : LabelFileCl
    {
        private readonly RsvClassQ rsvClassQ = new RsvClassQ();

        public RsvClassClass(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, phdname, "!RsvClass", mpar) { }

        protected override void LoadRecord(string label)
        {
            CorpRsvClassClass classes = CorpRsvClassClass.CorpRsvClassClassInstance;
            CorpRsvClassStruc cls = new CorpRsvClassStruc();
            cls.Label = label;
            // Same rule as for categories: the first match counts only when its id is positive,
            // and otherwise a class is inserted with the file's abbreviation.
            var found = classes.getByLabel(cls);
            if (found.Count > 0 && found[0].RsvClassId > 0)
            {
                cls = found[0];
            }
            else
            {
                cls.RsvClassId = -1;
                cls.Abbr = RTLProcs.CLIP((string)Record.ABBR);
                cls.Status = RecordStatus.Insert;
                cls = classes.setById(cls);
            }
            // Maps the legacy class id to the company class id.
            rsvClassQ.__CLA_RECORD.oldid = Record.Id;
            rsvClassQ.__CLA_RECORD.newid = cls.RsvClassId;
            rsvClassQ.__CLA_RECORD.label.AssignString(label);
            RTLProcs.ADD(rsvClassQ);
        }
    }

    /// <summary>
    /// Unit conventions (!Convention): found or added by label, mapped in ConvQ. The record
    /// flagged as the project's convention (else the first) gives oldconvid and newconvid.
    /// </summary>
    public class conventionClass : LabelFileCl
    {
        public conventionClass(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, phdname, "!Convention", mpar)
        {
            // ConvQ is emptied in the constructor, not in Import, so it is cleared once per loader
            // instance; the RECORDS check in LoadRecord relies on this.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_ConvQ);
        }

        protected override void LoadRecord(string label)
        {
            CorpConventionClass conventions = CorpConventionClass.CorpConventionClassInstance;
            CorpConventionStruc conv = conventions.getByLabel(label);
            // This getByLabel returns one struc or null; null and a non-positive id both count as
            // not found.
            bool isNew = conv == null || conv.CorpConventionId <= 0;
            if (isNew)
            {
                conv = new CorpConventionStruc();
                conv.CorpConventionId = -1;
                conv.Label = label;
                conv.Status = RecordStatus.Insert;
                conv = conventions.setById(conv);
            }
            // The legacy id is narrowed to short for Cvtid.
            GlobalFileDefine.__CLA_CVar_ConvQ.__CLA_RECORD.Cvtid = (short)Record.Id;
            GlobalFileDefine.__CLA_CVar_ConvQ.__CLA_RECORD.label.AssignString(label);
            GlobalFileDefine.__CLA_CVar_ConvQ.__CLA_RECORD.CorpConventionID = conv.CorpConventionId;
            // Records whether this run inserted the convention, so later steps can tell new
            // conventions from existing ones.
            GlobalFileDefine.__CLA_CVar_ConvQ.__CLA_RECORD.NewConv = isNew;
            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ConvQ);
            // The first entry sets the project convention, and each flagged record overwrites it,
            // so the last flagged record wins. For example, with A (flag 0), B (flag 1) and C
            // (flag 0), A sets it when ConvQ has one entry, B replaces it, and C leaves it as B.
            if (Record.Flag > 0 || RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ConvQ) == 1)
            {
                GlobalFileDefine.oldconvid = Record.Id;
                GlobalFileDefine.newconvid = conv.CorpConventionId;
            }
        }
    }

    /// <summary>The units of each product within each convention (!ConvUnits), added to the company conventions where missing.</summary>
    public class ConvUnit_FileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        public ConvUnit_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalConvUnit_FileCl.__CLA_CVar_ConvUnit_File)
        {
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\!ConvUnits";
            par = mpar;
        }

        [NonProc]
        public void Import()
        {
            var rec = GlobalConvUnit_FileCl.__CLA_CVar_ConvUnit_File.__CLA_CVar_Record;
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, ConvUnit_File.");
            }
            if (set() == 0)
            {
                while (next() == 0)
                {
                    // For each record, the numerator and denominator legacy units are turned into
                    // company unit ids and passed, with the convention id and product code, to
                    // CheckifProdinConvention.
                    par.CheckifProdinConvention(rec.ConvId, rec.ProductCode, par.GetCorpUnitId(rec.NUnit, false), par.GetCorpUnitId(rec.DUnit, false));
                }
            }
            close();
        }
    }

    /// <summary>Investment categories (!InvCategory): found or added by label, mapped by sequence in InvCatQ.</summary>
    public class InvCategory_FileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        public InvCategory_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalInvCategory_FileCl.__CLA_CVar_InvCategory_File)
        {
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\!InvCategory";
            par = mpar;
        }

        [NonProc]
        public void Import()
        {
            var rec = GlobalInvCategory_FileCl.__CLA_CVar_InvCategory_File.__CLA_CVar_Record;
            // The category table instance is taken before the file is opened and reused for every
            // record.
            CorpInvestmentCatClass cats = CorpInvestmentCatClass.CorpInvestmentCatClassInstance;
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, InvCategory_File.");
            }
            // Empties InvCatQ first, so the entries come only from this file.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_InvCatQ);
            if (set() == 0)
            {
                while (next() == 0)
                {
                    string label = RTLProcs.CLIP((string)rec.LABEL);
                    CorpInvestmentCatStruc cat = cats.getByLabel(label);
                    // A null result and a non-positive id both lead to inserting a new category
                    // under the clipped label.
                    if (cat == null || cat.InvestmentCatId <= 0)
                    {
                        cat = new CorpInvestmentCatStruc();
                        cat.InvestmentCatId = -1;
                        cat.Label = label;
                        cat.Status = RecordStatus.Insert;
                        cat = cats.setById(cat);
                    }
                    // The label is kept in its FixString form, the form formulas name it by.
                    GlobalFileDefine.__CLA_CVar_InvCatQ.__CLA_RECORD.Seq = rec.Seq;
                    GlobalFileDefine.__CLA_CVar_InvCatQ.__CLA_RECORD.label.AssignString(RTLProcs.CLIP((string)par.FixString(new ClaString(label))));
                    // The company id stored is either the one found or the one that setById
                    // returned for the inserted row.
                    GlobalFileDefine.__CLA_CVar_InvCatQ.__CLA_RECORD.CorpInvCatId = cat.InvestmentCatId;
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_InvCatQ);
                }
            }
            close();
        }
    }

    /// <summary>
    /// ID codes (!IdCodes): found or added by label among the company id codes, kept in
    /// IDCodeLabelQ by label number and joined in #IdCodeJoin.
    /// </summary>
    public class IdCodesCl : LabelFileCl
    {
        /// <summary>
        /// Fetched lazily on the first record, so getAll loads the company id codes once per loader
        /// instance rather than once per record.
        /// </summary>
        private CorpIdCodesClass idCodes;

        public IdCodesCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, phdname, "!IdCodes", mpar)
        {
            // Emptied in the constructor, so IDCodeLabelQ holds only the codes read by this
            // instance.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ);
        }

        protected override void LoadRecord(string label)
        {
            if (idCodes == null)
            {
                idCodes = CorpIdCodesClass.CorpIdCodesClassInstance;
                idCodes.getAll();
            }
            CorpIdCodesStruc code = new CorpIdCodesStruc();
            code.Label = label;
            // findByLabel runs only when the work list has entries; otherwise code stays the fresh
            // struc built above and goes to the check below.
            if (idCodes.WorkList.Count > 0)
            {
                code = idCodes.findByLabel(code);
            }
            if (code.CorpIdCodeId <= 0)
            {
                code = new CorpIdCodesStruc();
                code.CorpIdCodeId = -1;
                code.Label = label;
                code.IdCodeLevel = IdCodeLevelEnum.CaseId;
                // The record's Flag is cast to PhdVariantType to give the new code its value type,
                // and the same Flag is stored as NumType below.
                code.TypeIdCode = (PhdVariantType)Record.Flag;
                code.Status = RecordStatus.Insert;
                code = idCodes.setById(code);
            }
            GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.LblNum = Record.Id;
            GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.CorpIdCodeId = code.CorpIdCodeId;
            GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.NumType = Record.Flag;
            // Each entry starts with stat 0.
            GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.stat = 0;
            GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.Label.AssignString(label);
            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ);
            // The join row is written only for a positive id, so a code that was not found and
            // failed to insert still gets a queue entry but no #IdCodeJoin row.
            if (code.CorpIdCodeId > 0)
            {
                par.SqlParam("insert into #IdCodeJoin (LblNum, CorpIdCodeId) values (@p0, @p1)", false, Record.Id, code.CorpIdCodeId);
            }
        }
    }

    /// <summary>Cash flow templates of the models file (!Template): each is found or added and mapped by its legacy id in ModelCashTemplateQ.</summary>
    public class Template_FileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        public Template_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString modelpath, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalTemplate_FileCl.__CLA_CVar_Template_File)
        {
            f[PROP.Name] = RTLProcs.CLIP((string)modelpath) + @"\!Template";
            par = mpar;
        }

        [NonProc]
        public void Import()
        {
            var rec = GlobalTemplate_FileCl.__CLA_CVar_Template_File.__CLA_CVar_Record;
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, Template_File.");
            }
            if (set() == 0)
            {
                while (next() == 0)
                {
                    // Each template record is passed to GetModelCashTemplateId with its legacy id,
                    // label, notes, abbreviation, folder, and Published converted to a bool; the
                    // constant 0 is passed as the third argument.
                    par.GetModelCashTemplateId(rec.TplId, rec.LABEL, 0, rec.NOTES, rec.ABBR, rec.Published != 0, rec.FOLDER);
                }
            }
            close();
        }
    }

    /// <summary>
    /// Cash formulas of the templates (!TplProd) into CashTempQ, under lease id 1000000 plus the
    /// template id as the formulas of templates are kept.
    /// </summary>
    public class TplProd_FileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        public TplProd_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString modelpath, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalTplProd_FileCl.__CLA_CVar_TplProd_File)
        {
            f[PROP.Name] = RTLProcs.CLIP((string)modelpath) + @"\!TplProd";
            par = mpar;
        }

        [NonProc]
        public void Import()
        {
            var rec = GlobalTplProd_FileCl.__CLA_CVar_TplProd_File.__CLA_CVar_Record;
            // q aliases the shared CashTempQ buffer; every field is set on each pass, so no value
            // carries over from the previous record.
            var q = GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD;
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, TplProd_File.");
            }
            if (set() == 0)
            {
                while (next() == 0)
                {
                    // Example: template 12 is stored under lease id 1000012.
                    q.lseid = 1000000 + rec.TplId;
                    q.TemplId = rec.TplId;
                    q.Pcode = rec.ProductCode;
                    // Resolves the legacy product code to the company product id once per formula.
                    q.CorpProductId = par.GetCorpProdId(rec.ProductCode);
                    q.formstr.AssignString(RTLProcs.CLIP((string)rec.FORMULA));
                    // The legacy integer flags are stored as bools, nonzero meaning true.
                    q.isDisabled = rec.Disabled != 0;
                    q.interestType = rec.InterestType;
                    q.ConvCurr = rec.ConvCurr != 0;
                    q.sumAcrossCases = rec.SumAcross != 0;
                    q.AnnualSum = rec.AnnualSum != 0;
                    q.RepProduct = rec.RepProduct;
                    q.RepStream = rec.RepStream;
                    q.AffectEcl = rec.AffectEcl != 0;
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CashTempQ);
                }
            }
            close();
        }
    }

    /// <summary>
    /// Partner groups (!Groups) into PartQ: group 1 is the base scenario with qualifier 1; every
    /// other group gets the company scenario and qualifier of its label, added where missing.
    /// </summary>
    public class Grp_FileCl : LabelFileCl
    {
        public Grp_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, phdname, "!Groups", mpar)
        {
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_PartQ);
        }

        protected override void LoadRecord(string label)
        {
            // Group 1 keeps scenario 1 and qualifier 1 and does no table lookup.
            int scenid = 1;
            int qualid = 1;
            if (Record.Id != 1)
            {
                CorpScenarioClass scenarios = CorpScenarioClass.CorpScenarioClassInstance;
                CorpScenarioStruc scen = new CorpScenarioStruc();
                scen.Label = label;
                // The list that getByLabel returns is not used; the match is read from the class's
                // WorkList instead.
                scenarios.getByLabel(scen);
                if (scenarios.WorkList.Count > 0 && scenarios.WorkList[0].CorpScenarioId > 0)
                {
                    scenid = scenarios.WorkList[0].CorpScenarioId;
                }
                else
                {
                    scen.Status = RecordStatus.Insert;
                    scenarios.setById(scen);
                    // Takes LastAutoInc when it is positive, else the id held in the struc passed
                    // to setById.
                    scenid = scenarios.LastAutoInc > 0 ? scenarios.LastAutoInc : scen.CorpScenarioId;
                }
                // The qualifier comes from the group's label, added if missing, through the same
                // helper that Arc_FileCl uses.
                qualid = QualifierId(label);
            }
            GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.label.AssignString(label);
            GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid = Record.Id;
            GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId = scenid;
            GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpQualifierId = qualid;
            // The record's Flag is stored as LinkInv.
            GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.LinkInv = Record.Flag;
            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_PartQ);
        }

        /// <summary>The company qualifier of the label, added when there is none.</summary>
        internal static int QualifierId(string label)
        {
            // Static, so Arc_FileCl can call it; an archive and a group with the same label get
            // the same qualifier.
            CorpQualifierClass quals = CorpQualifierClass.CorpQualifierClassInstance;
            var found = quals.getByLabel(label);
            // As elsewhere, the first match counts only with a positive id; otherwise a qualifier
            // with id -1 and Insert status is saved, and the id that setById returns is passed
            // back.
            if (found.Count > 0 && found[0].CorpQualifierId > 0)
            {
                return found[0].CorpQualifierId;
            }
            CorpQualifierStruc qual = new CorpQualifierStruc();
            qual.CorpQualifierId = -1;
            qual.Label = label;
            qual.Status = RecordStatus.Insert;
            qual = quals.setById(qual);
            return qual.CorpQualifierId;
        }
    }

    /// <summary>Archives (!Archive) into ArcQueue: each archive is a qualifier of the projections, found or added by label.</summary>
    public class Arc_FileCl : LabelFileCl
    {
        public Arc_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, phdname, "!Archive", mpar)
        {
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_ArcQueue);
        }

        protected override void LoadRecord(string label)
        {
            GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.label.AssignString(label);
            GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId = Record.Id;
            // Each archive entry maps the legacy archive id to the company qualifier of its label.
            GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.CorpQualifierId = Grp_FileCl.QualifierId(label);
            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ArcQueue);
        }
    }

    /// <summary>
    /// The project title (!Title): the as-of date of the run, the models file when none was given,
    /// and the project, found or added by name and joined to the partner scenarios in #ProjJoin.
    /// </summary>
    public class Tit_FileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        public Tit_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString phdname, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalTit_FileCl.__CLA_CVar_Tit_File)
        {
            f[PROP.Name] = RTLProcs.CLIP((string)phdname) + @"\!Title";
            par = mpar;
        }

        /// <summary>
        /// Reads the shared global record buffer, which next fills in ReadTitle.
        /// </summary>
        private Tit_File.__CLA_Record Record { get { return GlobalTit_FileCl.__CLA_CVar_Tit_File.__CLA_CVar_Record; } }

        /// <summary>Reads the one title record; throws when the file cannot be opened.</summary>
        private bool ReadTitle()
        {
            bool found;
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, Tit_File.");
            }
            // Only the first record is read; its fields stay in the record buffer after close,
            // which is what GetModPath and Import read.
            found = set() == 0 && next() == 0;
            close();
            return found;
        }

        /// <summary>The models file named by the title record; empty when there is none.</summary>
        [NonProc]
        public ClaString GetModPath()
        {
            // Without a title record this gives an empty string, and no field of the buffer is
            // read.
            return new ClaString(ReadTitle() ? RTLProcs.CLIP((string)Record.MODELPATH) : "");
        }

        [NonProc]
        public void Import([ClaType(EClaType.String)] ClaString projname, ref ClaString ModelPath, ref int ProjectID)
        {
            string label;
            // With no title record, Import returns at once and leaves ModelPath, ProjectID and
            // AsOfDate unchanged.
            if (!ReadTitle())
            {
                return;
            }
            GlobalFileDefine.AsOfDate = Record.AsOfDate;
            // The caller's models path wins; the title's path is used only when the one passed in
            // is empty after clipping.
            if (RTLProcs.CLIP((string)ModelPath) == "")
            {
                ModelPath.AssignString(RTLProcs.CLIP((string)Record.MODELPATH));
            }
            // The project label is the name passed in, or the title when that name is empty after
            // clipping.
            label = RTLProcs.CLIP((string)projname);
            if (label == "")
            {
                label = RTLProcs.CLIP((string)Record.TITLE);
            }
            // Takes the lowest project id with this label; a result of 0 or less is treated as no
            // project.
            ProjectID = par.QueryParam("select min(ProjProjectId) from dbo.ProjProject where Label = @p0", label);
            if (ProjectID <= 0)
            {
                // The result of the insert is taken as the project id, and a value of 0 or less is
                // logged as an error below.
                ProjectID = par.SqlParam("insert into dbo.ProjProject (Label) values (@p0)", true, label);
            }
            if (ProjectID <= 0)
            {
                par.LogError(0, new ClaString("Unable to add project " + label));
                return;
            }
            // Walks PartQ by position from 1 and writes one #ProjJoin row per partner group, so
            // Grp_FileCl must have filled PartQ first; if PartQ is empty, no rows are written.
            for (int i = 1; i <= RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_PartQ); i++)
            {
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ, i);
                par.SqlParam("insert into #ProjJoin (CorpScenarioId, ProjProjectId, GroupId) values (@p0, @p1, @p2)", false,
                    GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId, ProjectID, GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid);
            }
        }
    }

    /// <summary>
    /// The static variable values of the templates (!TplIdCode): each value becomes a deck of the
    /// variable, tied to the template's cash flow template in Cases.MM_TemplateStatVar.
    /// </summary>
    public class TplIdCode_FileCl : claTableClass
    {
        public ImportPhdTpsBaseCl par;

        /// <summary>
        /// Reads this file through its own Value_File object, whose record supplies Id, Code and
        /// Value.
        /// </summary>
        public TplIdCode_FileCl(IPhdAdo iAdo, [ClaType(EClaType.String)] ClaString modelpath, ImportPhdTpsBaseCl mpar)
            : base(iAdo, new Value_File())
        {
            f[PROP.Name] = RTLProcs.CLIP((string)modelpath) + @"\!TplIdCode";
            par = mpar;
        }

        [NonProc]
        public void Import()
        {
            var rec = ((Value_File)f).__CLA_CVar_Record;
            int statid;
            int deckid;
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, TplIdCode_File.");
            }
            if (set() == 0)
            {
                while (next() == 0)
                {
                    // Looks the template up in ModelCashTemplateQ by TplId on key 4; records whose
                    // template is not in the queue are skipped.
                    GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.TplId = rec.Id;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ, new int[] { 4 });
                    if (RTLProcs.ERRORCODE() != 0)
                    {
                        continue;
                    }
                    // Records whose code has no company static variable id (0 or less) are
                    // skipped.
                    statid = par.GetCorpStaticVariableId(rec.Code, new ClaString(""), 0, 0);
                    if (statid <= 0)
                    {
                        continue;
                    }
                    // The deck name joins the variable id, ":tpl:", the template id and the import
                    // time; for example, variable 5 and template 12 give "5:tpl:12:" followed by
                    // ImportTime.
                    deckid = par.SetSingleModValStat(new ClaString(statid.ToString() + ":tpl:" + rec.Id.ToString() + ":" + (string)par.ImportTime), rec.Value, 0);
                    // The link row is written only when a deck was created with a positive id.
                    if (deckid > 0)
                    {
                        par.SqlParam("insert into Cases.MM_TemplateStatVar (CorpStaticVariableId, ModelCashTemplateId, ModelDeckId) values (@p0, @p1, @p2)", false,
                            statid, GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.ModelCashTemplateId, deckid);
                    }
                }
            }
            close();
        }
    }
}
#pragma warning restore 1591
