/*
 * Reads every record of a Clarion table and turns eligible records into rows of an in-memory
 * DataTable, which it then bulk-imports. Along the way it collects tax values and links each case
 * to a tax fiscal-model template through SQL. Import fixes the order: buildTable defines the
 * columns, then loadTable walks the file. loadTable calls LoadData per segment type and stores
 * type 15/16 values into the shared TaxQ queue. TaxCheck then reads TaxQ, TaxCaseQ and lsedata to
 * pick or create templates, and only then is the table sent through par. State passes through the
 * Global* queue record buffers, which each GET overwrites, so the call order matters.
 */
#pragma warning disable 109

using Clarion;
using System;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;

namespace loadDataReader
{
    /// <summary>
    /// Each instance wraps one file, named in the constructor. All SQL, bulk import and error
    /// logging go through the parent object held in par.
    /// </summary>
    public class ModSegment_FileCl : claTableClass
    {
        /// <summary>
        /// Filled by buildTable and LoadData. LoadData writes cells by column index, so the column
        /// order set in buildTable is part of the contract.
        /// </summary>
        [ClaOffset(1)]
        public DataTable ModelDeckSegment;
        /// <summary>
        /// Supplies NonQuery, QuerySingleValue, GetIntList, SetSingleModVal, the bulk import and
        /// LogError. Import, LoadData and TaxCheck all dereference it.
        /// </summary>
        [ClaOffset(2)]
        public ImportPhdTpsBaseCl par;

        public ModSegment_FileCl(IPhdAdo iAdo, [ClaType(EClaType._string), ParamType(EParamType._value)] ClaString __CLA_modname__CLA_ID_134, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File)
        {
            __CLA___ClaInit();
            ClaString modname = new ClaString(__CLA_modname__CLA_ID_134, false);

            // The name is the clipped modname followed by a backslash and "!ModSegment"; for
            // example, "deck   " becomes "deck\!ModSegment".
            this.f[PROP.Name] = RTLProcs.CLIP((string)(modname)) + "\\!ModSegment";
            this.par = mpar;
        }

        private void __CLA___ClaInit()
        {
        }

        [NonProc()]
        public void Import()
        {
            // The table is built before Open, so a failed open throws with an empty, schema-only
            // table left in ModelDeckSegment.
            buildTable();
            if (this.Open() != 0)
            {
                throw new Exception("Unable to open file, ModSegment_FileCl.");
            }
            loadTable();
            // The file is closed before TaxCheck runs. TaxCheck depends on loadTable having
            // already written the type 15/16 values into TaxQ.
            this.close();
            TaxCheck();
            try
            {
                // This runs even when TaxCheck failed, because TaxCheck logs its errors instead of
                // throwing.
                par.iAdoImportTable("Import_ModelDeckSegment", "dbo.import_ModelDeckSegment", ModelDeckSegment);
            }
            catch (Exception ex)
            {
                // Only the message is carried forward; the inner exception's type and stack trace
                // do not reach the caller.
                throw new Exception(ex.Message);
            }
        }

        [NonProc()]
        public void loadTable()
        {
            // A nonzero set() returns silently, leaving the table empty. Import still runs
            // TaxCheck and imports the empty table.
            if (this.set() != 0)
            {
                return;
            }
            // Positions sequential reading on the record's Id key before next() starts stepping
            // through the file.
            RTLProcs.SET(GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.Id, GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.Id);
            // Ends at the first nonzero next(), whether that is end of file or a read error.
            while (true)
            {
                if (this.next() != 0)
                {
                    break;
                }
                else
                {

                    // Records with Type above 18 are skipped entirely and produce neither a row
                    // nor a tax value.
                    if (GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type <= 18)
                    {
                        // Types 15 and 16 never add a DataTable row. They only copy Value and
                        // Value2 into the matching TaxQ entry, which TaxCheck reads later. If
                        // either the TaxCaseQ or the TaxQ lookup fails, the record is dropped.
                        if (GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type == 15 || GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type == 16)
                        {
                            GlobalFileDefine.__CLA_CVar_TaxCaseQ.__CLA_RECORD.mpvid = GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Mpv_Id;
                            GlobalFileDefine.__CLA_CVar_TaxCaseQ.__CLA_RECORD.ttype = GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type;
                            TaxCaseQ taxCaseQ = GlobalFileDefine.__CLA_CVar_TaxCaseQ;
                            // Looks up the TaxCaseQ entry for the mpvid and ttype set just above.
                            // ERRORCODE reports whether it was found.
                            RTLProcs.GET(taxCaseQ, (2), (3));
                            if ((RTLProcs.ERRORCODE() == 0))
                            {

                                GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.mpvid = GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Mpv_Id;
                                GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.ttype = GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type;
                                TaxQ taxQ = GlobalFileDefine.__CLA_CVar_TaxQ;
                                RTLProcs.GET(taxQ, (1), (2));
                                if ((RTLProcs.ERRORCODE() == 0))
                                {
                                    // val holds the amount later named "DollarRate" and val2 the
                                    // one named "Percent". PUT writes them back into the same TaxQ
                                    // entry.
                                    GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.val = (double)(GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Value);
                                    GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.val2 = (double)(GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Value2);
                                    RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_TaxQ);
                                }
                            }
                        }
                        else
                        {
                            // A type 18 record is split into two deck types, 14 and 15. LoadData
                            // gives them oldtype 114 and 115 for the ModUsedQ lookup.
                            if (GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type == 18)
                            {
                                LoadData(14);
                                LoadData(15);
                            }
                            else
                            {
                                // A type 17 record is split into deck types 1 and 16, which
                                // LoadData looks up as oldtype 101 and 116.
                                if (GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type == 17)
                                {
                                    LoadData(1);
                                    LoadData(16);
                                }
                                else
                                {
                                    // Types 0 to 14 map one-to-one, with modtype equal to the
                                    // record Type.
                                    LoadData(GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The columns are created in the order 0 to 5 that LoadData relies on. Each call replaces
        /// the table, discarding earlier rows.
        /// </summary>
        [NonProc()]
        public void buildTable()
        {
            ModelDeckSegment = new DataTable("ModelDeckSegment");
            iAdo.buildTableSchema("mpvid", "int", ref ModelDeckSegment);
            iAdo.buildTableSchema("oldtype", "int", ref ModelDeckSegment);
            iAdo.buildTableSchema("Sequence", "int", ref ModelDeckSegment);
            iAdo.buildTableSchema("Length", "int", ref ModelDeckSegment);
            iAdo.buildTableSchema("SegmentValue", "float", ref ModelDeckSegment);
            iAdo.buildTableSchema("CustomInterest", "float", ref ModelDeckSegment);
        }

        /// <summary>
        /// Adds at most one row for the current file record. It first finds the ModUsedQ entry for
        /// the record's Mpv_Id and old type, then derives the final oldtype, the segment count and
        /// the scaled value. Errors are logged and the row is skipped, so loadTable keeps going.
        /// </summary>
        [NonProc()]
        public void LoadData(int modtype)
        {
            DataRow dr;
            int oldtype = 0;
            int segno = 0;
            string sqlStr;
            double Dvalue = 0;

            try
            {
                // Split records get 100 plus the deck type; for example, type 18 with modtype 15
                // gives 115. Other records use their own Type.
                if ((GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type == 18) || (GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type == 17))
                {
                    oldtype = 100 + modtype;
                }
                else
                {
                    oldtype = (int)(GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type);
                }

                // For split types, decktype is also set and a third key is passed, so both halves
                // of a type 17/18 record can find different ModUsedQ entries.
                GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer = GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Mpv_Id;
                GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.oldtype = oldtype;
                if ((GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type == 18) || (GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type == 17))
                {
                    GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.decktype = modtype;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModUsedQ, 2, 6, 1);
                }
                else
                {
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModUsedQ, 2, 6);
                }
                // A row is added only if the entry exists, is not flagged InDB and has a positive
                // ModPointer.
                if ((RTLProcs.ERRORCODE() == 0) && (!GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.InDB) && (GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer > 0))
                {
                    // For every type except 18, the oldtype becomes pcode times 1000 plus Type;
                    // for example, pcode 3 and Type 5 give 3005. Type 17 yields the same value for
                    // both halves, while type 18 keeps 114 or 115.
                    if (GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type != 18)
                    {
                        oldtype = (GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.pcode * 1000) + GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type;
                    }
                    // Length is the segment count. Values of -1 or more are stored as they are.
                    segno = (int)(GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Length);
                    // A Length below -1, for example -4, flags the matching decks UntilMajorCap =
                    // 1 through #ModJoin, using the oldtype just computed, and then stores -1 as
                    // the count.
                    if (GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Length < -1)
                    {
                        sqlStr = "update md set md.UntilMajorCap = 1 from Model.Deck md inner join #ModJoin mj on md.ModelDeckId = mj.ModelDeckId where mj.mpvid = " + GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Mpv_Id.ToString() + " and mj.oldtype = " + oldtype.ToString();
                        par.NonQuery(sqlStr);
                        segno = -1;
                    }

                    // The scaling is chosen by the record's Type, not by modtype, so both halves
                    // of a split record scale the same way.
                    Dvalue = (double)(GetSegValueByType((double)(GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Value), GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Type, GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.addtype));
                    // Division applies only when ScaleDiv is positive and outside 0.999 to 1.001.
                    // For example, Value 250 with Type 2 and addtype 0 gives 2.5, and ScaleDiv 12
                    // then gives about 0.2083. A ScaleDiv of 1.0005, 0 or a negative value leaves
                    // the value unchanged.
                    if (GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ScaleDiv > 0)
                    {
                        if ((GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ScaleDiv < 0.999) || (GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ScaleDiv > 1.001))
                        {
                            Dvalue = (double)(Dvalue / GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ScaleDiv);
                        }

                    }
                    dr = ModelDeckSegment.NewRow();
                    dr[0] = GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Mpv_Id;
                    dr[1] = oldtype;
                    dr[2] = GlobalModSegment_FileCl.__CLA_CVar_ModSegment_File.__CLA_CVar_RECORD.Seq;
                    dr[3] = segno;
                    dr[4] = Dvalue;
                    // CustomInterest is always written as 0 here.
                    dr[5] = 0;
                    ModelDeckSegment.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                // Logging instead of rethrowing means one bad record costs only its own row.
                par.LogError(0, new ClaString(ex.Message));
            }
        }
        /// <summary>
        /// Returns val unchanged except for types 2, 9–14, 17 and 18 with addtype of 0 or less.
        /// Those are divided by 100; for example, Type 9 with val 7.5 and addtype 0 gives 0.075.
        /// </summary>
        [NonProc()]
        public double GetSegValueByType(double val, int Oldtype, int addtype)
        {
            double rval = 0;

            // This default also covers any Type that no case lists, which is returned unchanged.
            rval = (double)(val);
            switch ((int)Oldtype)
            {
                case 1:
                    rval = (double)(val);
                    break;
                case 2:
                    if (addtype > 0)
                    {
                        rval = (double)(val);
                    }
                    else
                    {
                        rval = (double)(val / 100.0D);
                    }
                    break;
                case 18:
                    if (addtype > 0)
                    {
                        rval = (double)(val);
                    }
                    else
                    {
                        rval = (double)(val / 100.0D);
                    }
                    break;
                case 9:
                    if (addtype > 0)
                    {
                        rval = (double)(val);
                    }
                    else
                    {
                        rval = (double)(val / 100.0D);
                    }
                    break;
                case 10:
                    if (addtype > 0)
                    {
                        rval = (double)(val);
                    }
                    else
                    {
                        rval = (double)(val / 100.0D);
                    }
                    break;
                case 11:
                    if (addtype > 0)
                    {
                        rval = (double)(val);
                    }
                    else
                    {
                        rval = (double)(val / 100.0D);
                    }
                    break;
                case 12:
                    if (addtype > 0)
                    {
                        rval = (double)(val);
                    }
                    else
                    {
                        rval = (double)(val / 100.0D);
                    }
                    break;
                case 13:
                    if (addtype > 0)
                    {
                        rval = (double)(val);
                    }
                    else
                    {
                        rval = (double)(val / 100.0D);
                    }
                    break;
                case 14:
                    if (addtype > 0)
                    {
                        rval = (double)(val);
                    }
                    else
                    {
                        rval = (double)(val / 100.0D);
                    }
                    break;
                // Types 3 to 8, 15 and 16 never depend on addtype.
                case 3:
                    rval = (double)(val);
                    break;
                case 4:
                    rval = (double)(val);
                    break;
                case 5:
                    rval = (double)(val);
                    break;
                case 6:
                    rval = (double)(val);
                    break;
                case 7:
                    rval = (double)(val);
                    break;
                case 8:
                    rval = (double)(val);
                    break;
                case 15:
                    rval = (double)(val);
                    break;
                case 16:
                    rval = (double)(val);
                    break;
                case 17:
                    if (addtype > 0)
                    {
                        rval = (double)(val);
                    }
                    else
                    {
                        rval = (double)(val / 100.0D);
                    }
                    break;

            }
            return (double)(rval);
        }

        /// <summary>
        /// Handles each case in lsedata whose state name has at least two characters. It gathers
        /// the case's positive tax rates into TaxStatVarQ slots 1–10, then attaches a fiscal-model
        /// template. A case with no rates, or one flagged local, gets the template labelled with
        /// the state name. Otherwise it gets an existing template whose stats match, or a newly
        /// numbered one. Any exception stops the remaining cases and skips the final delete.
        /// </summary>
        [NonProc()]
        public void TaxCheck()
        {
            int I = 0;
            int x = 0;
            int y = 0;
            int caseid = 0;
            int tempid = 0;
            int lseCount = 0;
            int taxCaseCount = 0;
            int intListCount = 0;
            int taxPubCount = 0;
            bool found = false;
            string sqlStr;
            ClaString PctVarName = new ClaString();
            ClaString DollarVarName = new ClaString();
            ClaString PassedTempName = new ClaString();
            ClaString tStr = new ClaString();
            ClaString baseStr = new ClaString();
            ClaString finalTempName = new ClaString();
            ClaString tpctStr = new ClaString();
            string ix;
            double cnt = 0;
            int match = 0;

            try
            {
                // The count is read once at the start, and the loop stops at the first failed GET.
                for (I = 1, lseCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata); I <= lseCount; I++)
                {
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_lsedata, I);
                    if ((RTLProcs.ERRORCODE() != 0))
                    {
                        break;
                    }
                    //.............. fill tax stat variables

                    caseid = (int)GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                    found = false;
                    // A name shorter than two characters skips the case entirely, with no template
                    // and no stat entry.
                    tpctStr = par.GetStateName(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.state);
                    if (tpctStr.Length >= 2)
                    {
                        // Clears the buffer and keys on caseid. If no entry exists, a new one is
                        // added so the PUT below has an entry to update.
                        RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__GetRecord());
                        GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.caseid = caseid;
                        TaxStatVarQ statVarQ = GlobalFileDefine.__CLA_CVar_TaxStatVarQ;
                        RTLProcs.GET(statVarQ, new int[] { 1 });
                        if ((RTLProcs.ERRORCODE() != 0))
                        {
                            GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.caseid = caseid;
                            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_TaxStatVarQ);
                        }

                        // Scans every TaxCaseQ entry, because a case can have several tax entries,
                        // for example one with ttype 15 and one with ttype 16.
                        for (x = 1, taxCaseCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_TaxCaseQ); x <= taxCaseCount; x++)
                        {
                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_TaxCaseQ, x);
                            if ((RTLProcs.ERRORCODE() == 0))
                            {
                                if ((GlobalFileDefine.__CLA_CVar_TaxCaseQ.__CLA_RECORD.caseid == caseid))
                                {

                                    {

                                        GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.mpvid = GlobalFileDefine.__CLA_CVar_TaxCaseQ.__CLA_RECORD.mpvid;
                                        GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.ttype = GlobalFileDefine.__CLA_CVar_TaxCaseQ.__CLA_RECORD.ttype;
                                        TaxQ taxQ = GlobalFileDefine.__CLA_CVar_TaxQ;
                                        RTLProcs.GET(taxQ, (1), (2));
                                        if ((RTLProcs.ERRORCODE() == 0))
                                        {
                                            // found becomes true only when a rate is positive, so
                                            // zero-valued tax entries count as no tax.
                                            if ((GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.val > 0) || (GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.val2 > 0))
                                            {
                                                if (found == false)
                                                {
                                                    found = true;
                                                }
                                                // The variable name is built from the prefix, the
                                                // clipped pname and a suffix. For example, ttype 15
                                                // with pname "Abc" and a positive val gives
                                                // "StateTaxAbcDollarRate".
                                                if ((GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.ttype == 15))
                                                {
                                                    tStr = "StateTax";
                                                }
                                                else
                                                {
                                                    tStr = "LocalTax";
                                                }

                                                if (GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.val > 0)
                                                {
                                                    DollarVarName = tStr + (RTLProcs.CLIP(GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.pname)) + "DollarRate";
                                                    AddStatVar(DollarVarName, GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.val, tempid);
                                                }
                                                if (GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.val2 > 0)
                                                {
                                                    PctVarName = tStr + (RTLProcs.CLIP(GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.pname)) + "Percent";
                                                    AddStatVar(PctVarName, GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.val2, tempid);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Saves the values AddStatVar wrote into the buffer's val slots back into
                        // this case's queue entry.
                        RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_TaxStatVarQ);
                        // Tax-free cases, and cases flagged local, use the template whose label
                        // exactly equals the state name, with quotes doubled for SQL.
                        if (!found || GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.local)
                        {
                            sqlStr = "select ModelCashTemplateId from Model.CashTemplate where label = '" + ((string)RTLProcs.CLIP(tpctStr)).Replace("'", "''") + "' and parentid = 78";
                            tempid = par.QuerySingleValue(sqlStr);
                            sqlStr = "insert into cases.FiscalModels (CaseId,QualifierId, ModelCashTemplateId) values(" + caseid.ToString() + ",1," + tempid.ToString() + ")";
                            par.NonQuery(sqlStr);
                            if (GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.local)
                            {
                                // Local cases also get override rows for each nonzero slot,
                                // compared against a tolerance of 1e-6. An override is inserted
                                // only when SetSingleModVal returns a positive deck id.
                                for (x = 1; x <= 10; x++)
                                {
                                    if (((double)(RTLProcs.ABS(GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.val[x]))) > 0.000001d)
                                    {
                                        match = par.SetSingleModVal(caseid, x, new ClaString(""), (double)(GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.val[x]), 0);
                                        if (match > 0 && GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId > 0)
                                        {
                                            sqlStr = "insert into Cases.OverrideStaticVar (CaseId,QualifierId,ModelCashTemplateId,ModelDeckId,CorpStaticVariableId) values(" + caseid.ToString() + ",1," + tempid.ToString() + "," + match.ToString() + "," + x.ToString() + ") ";
                                            par.NonQuery(sqlStr);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An empty template list counts as a mismatch, so a new template is made below.
                            cnt = 1;
                            tempid = 0;
                            // Candidate templates are those whose label starts with the state
                            // name, so both "AB" and "AB3" match "AB".
                            sqlStr = "select mct.ModelCashTemplateId from Model.CashTemplate mct where mct.ParentId = 78 and mct.Label like '" + ((string)tpctStr).Replace("'", "''") + "%'";
                            par.GetIntList(sqlStr);
                            for (x = 1, intListCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_IntListQ); x <= intListCount; x++)
                            {
                                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_IntListQ, x);
                                if ((RTLProcs.ERRORCODE() != 0))
                                {
                                    break;
                                }
                                else
                                {
                                    // Resetting to 0 means a candidate with no comparable stats
                                    // counts as a match.
                                    cnt = 0;

                                    // The loop below reads TaxPubQ as this candidate's published
                                    // stat values.
                                    par.LoadTaxStatVars(GlobalFileDefine.__CLA_CVar_IntListQ.__CLA_RECORD.ival);
                                    for (y = 1, taxPubCount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_TaxPubQ); y <= taxPubCount; y++)
                                    {
                                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_TaxPubQ, y);
                                        if ((RTLProcs.ERRORCODE() != 0))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            if (GlobalFileDefine.__CLA_CVar_TaxPubQ.__CLA_RECORD.statid <= 10)
                                            {
                                                // Only slots where the case's value is nonzero are
                                                // compared. For example, a case value of 0.05
                                                // against a template value of 0.05 adds 0, while
                                                // 0.06 adds 0.01 and rejects the candidate.
                                                if (!(RTLProcs.ABS(GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.val[GlobalFileDefine.__CLA_CVar_TaxPubQ.__CLA_RECORD.statid]) < 0.000001d))
                                                {
                                                    cnt = (double)(cnt + RTLProcs.ABS(GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.val[GlobalFileDefine.__CLA_CVar_TaxPubQ.__CLA_RECORD.statid] - GlobalFileDefine.__CLA_CVar_TaxPubQ.__CLA_RECORD.val));
                                                    if (cnt > 0.000001d)
                                                    {
                                                        break;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    // The first candidate whose total difference stays within 1e-6
                                    // is used, and the search stops there.
                                    if (cnt <= 0.000001d)
                                    {
                                        tempid = GlobalFileDefine.__CLA_CVar_IntListQ.__CLA_RECORD.ival;
                                        break;
                                    }
                                }
                            }
                            if (cnt > 0.000001d)
                            {
                                //'first check if fiscal model already exists with this name
                                baseStr = tpctStr;
                                // Ordering by length and then by label picks the highest-numbered
                                // name. From "AB", "AB2" and "AB10" it picks "AB10".
                                sqlStr = "select top 1 Label from model.CashTemplate t where t.ParentId = 78 and t.Label like '" + ((string)baseStr).Replace("'", "''") + "%' order by len(Label) desc, Label desc";
                                tpctStr = RTLProcs.CLIP(par.QuerySingleString(sqlStr));
                                // Continuing that example, the suffix "10" becomes 11, giving
                                // "AB11". If only "AB" exists the result is "AB1". A non-numeric
                                // suffix makes int.Parse throw, which ends TaxCheck through the
                                // outer catch.
                                if ((RTLSupport.StringNotEqual(RTLProcs.CLIP(tpctStr), "")) && tpctStr.Length > baseStr.Length)
                                {
                                    ix = (string)(RTLProcs.SUB(tpctStr, baseStr.Length + 1, tpctStr.Length - baseStr.Length));
                                    x = int.Parse(ix);
                                    x += 1;
                                    finalTempName = (string)baseStr + x.ToString();
                                }
                                else
                                {
                                    finalTempName = (string)baseStr + "1";
                                }
                                // Kept across cases; in the matched branch below it is copied back
                                // but not used further.
                                PassedTempName = finalTempName;
                            }
                            else
                            {
                                finalTempName = PassedTempName;
                            }
                            if ((tempid <= 0) && (cnt > 0.000001d))
                            {
                                // If no template can be created, the case is skipped and gets no
                                // FiscalModels row.
                                tempid = par.GetFiscalModel(finalTempName, 78);
                                if (tempid <= 0)
                                {
                                    continue;
                                }
                                // The new template receives all ten of the case's stat values,
                                // zeros included, as its stored variables.
                                for (x = 1; x <= 10; x++)
                                {
                                    // Store base model stat as overridden variables for tax model.
                                    AddStatVartoDB(x, GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.val[x], tempid);
                                }
                            }
                            if (tempid > 0)
                            {
                                // Both the matched and the newly created branches end here,
                                // linking the case to the chosen template.
                                sqlStr = "insert into cases.FiscalModels (CaseId,QualifierId, ModelCashTemplateId) select " + caseid.ToString() + ",1, " + tempid.ToString();
                                par.NonQuery(sqlStr);
                            }
                        }
                    }
                }
                // Dont update settings if settings were loaded for this scenario
                // Added join to filter due to new toggle in MEC
                sqlStr = "delete cf from cases.FiscalModels cf inner join cases.ScenarioSettings css on css.CaseCaseId = cf.CaseId inner join #CaseJoin cj on cj.CaseCaseId = cf.CaseId where css.CaseAttributes = 1 or css.CaseAttributes = 3";
                // Runs after all inserts, so rows just added for cases whose scenario settings
                // have CaseAttributes 1 or 3 are removed again.
                par.NonQuery(sqlStr);
            }
            catch (Exception ex)
            {
                // The message is prefixed so it can be told apart from LoadData's errors in the
                // same log.
                par.LogError(0, new ClaString("Error in TaxCheck: " + ex.Message));
            }
        }
        /// <summary>
        /// Maps a variable name to its stat slot and stores the value in the current TaxStatVarQ
        /// buffer. TaxCheck's later PUT persists it. The tempid argument is not read.
        /// </summary>
        [NonProc()]
        private void AddStatVar([ClaType(EClaType._string), ParamType(EParamType._value)] ClaString __CLA_sname__CLA_ID_135, double val, int tempid)
        {
            ClaString sname = new ClaString(__CLA_sname__CLA_ID_135, false);

            GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(sname)));
            CorpStaticVariableQ corpVarQ = GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ;
            // The lookup is on the upper-cased, clipped label, so "StateTaxAbcPercent" must exist
            // as "STATETAXABCPERCENT". An unknown name is ignored.
            RTLProcs.GET(corpVarQ, new int[] { 2 });
            if ((RTLProcs.ERRORCODE() == 0))
            {
                // Only ids 1 to 10 have a slot in val; other ids are dropped.
                if (GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId > 0 && GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId <= 10)
                {
                    GlobalFileDefine.__CLA_CVar_TaxStatVarQ.__CLA_RECORD.val[GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId] = (double)val;
                }
            }
        }

        /// <summary>
        /// Links one stat slot of a template to the deck id returned by SetSingleModVal.
        /// </summary>
        [NonProc()]
        private void AddStatVartoDB(int prodid, double val, int tempid)
        {
            int match = 0;

            // Case id 0 is passed here, unlike the local-override path in TaxCheck, which passes
            // the real caseid.
            match = par.SetSingleModVal(0, prodid, new ClaString(""), (double)(val), 0);

            string sqlStr;

            // The merge only inserts. If a row for this variable and template already exists, it
            // is left untouched, including its ModelDeckId.
            sqlStr = "merge Cases.MM_TemplateStatVar using ( values(" + prodid.ToString() + "," + tempid.ToString() + "," + match.ToString() + ")) as foo (CorpStaticVariableId,ModelCashTemplateId,ModelDeckId) on Cases.MM_TemplateStatVar.CorpStaticVariableId = foo.CorpStaticVariableId and Cases.MM_TemplateStatVar.ModelCashTemplateId = foo.ModelCashTemplateId when not matched then insert (CorpStaticVariableId,ModelCashTemplateId,ModelDeckId) values(" + prodid.ToString() + "," + tempid.ToString() + "," + match.ToString() + ");";
            par.NonQuery(sqlStr);
        }
    }
}
