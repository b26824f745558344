/*
 * Loads formula and table data for an import run: ImportFormulas compiles model formulas from
 * ProdFormQ, rewrites and compiles per-lease cash formulas from CashFormQ, then compiles cash
 * templates from the global CashTempQ, and finally AddUsedTemps writes case-to-template links to
 * the database. The queues, the global MiscQ, ProductNameQ and lsedata records, and the CurLease
 * and CurFormProd fields are shared state, so each step reads what earlier steps left. RFSumQ is
 * read by ReplaceRFSumCashFormQ, then freed and rebuilt from CashTempQ before the template pass
 * reads it. ImportTables separately pushes a set of DataTables to the database, one guarded step
 * each, and then empties them.
 */
using System;
using Clarion;

namespace loadDataReader

{

    // MEMBERS OF CLASS ===================================================
    public partial class For_FileCl : claTableClass
    {
        /// <summary>
        /// Compiles model formulas, rewrites and compiles cash formulas per lease, then cash
        /// templates, and links used templates to cases. Failures inside the main block are
        /// logged, and when GlobAbortImport is set they are also rethrown as a new
        /// exception carrying only the message.
        /// </summary>
        [Clarion.NonProcAttribute]
        public void ImportFormulas(int ProjId)
        {
            // formula, text, pos, found and replaced are scratch values shared by the three passes
            // and reassigned before use; templateId carries over from one cash entry to the next
            // (see the case check below).
            int caseId = 0;
            int corpProductId = 0;
            int lseId = 0;
            ClaString formula = new ClaString(ClaString.EStringKind.String);
            string text;
            bool ok = false;
            bool isModel = false;
            int index = 0;
            int lastCaseId = 0;
            int templateId = 0;
            bool replaced = false;
            int pos = 0;
            int found = 0;
            int prodId = 0;

            // Opens a cumulative timing entry that the last line closes; when the catch rethrows,
            // that closing call is not reached.
            par.LogTimeCum(new ClaString("ImportFormulas", ClaString.EStringKind.String), true);
            // SchedExpFromProds runs outside both try blocks, so an exception from it is not
            // logged here and goes straight to the caller.
            SchedExpFromProds();
            index = 0;
            lastCaseId = -1;
            try
            {
                // The three eco updates run in this order only when eco work is not skipped. Their
                // results are overwritten and not read; an exception from any one skips the later
                // ones, is logged against lease 0, and does not stop the formula passes.
                if (!par.SkipEco)
                {
                    ok = eco.UpdateCorpConventions();
                    ok = eco.UpdateCorpProduct();
                    ok = eco.UpdateCorpStaticVariable();
                }
            }
            catch (Exception ex)
            {
                par.LogError(0, new ClaString("Error doing UpdateCorpProduct in eco engine: " + ex.Message, ClaString.EStringKind.String));
            }
            try
            {
                index = 0;
                // Clarion queue positions are 1-based: index is incremented before each GET, so it
                // runs 1..RECORDS, and RECORDS is re-read every turn. A GET error ends the pass
                // early.
                while (index < RTLProcs.RECORDS(__CLA_CVar_ProdFormQ))
                {
                    index++;
                    RTLProcs.GET(__CLA_CVar_ProdFormQ, index);
                    if (RTLProcs.ERRORCODE() != 0)
                    {
                        break;
                    }
                    // The return value of GetLseData is not used here; the case id is looked up
                    // from the entry's lease.
                    par.GetLseData(__CLA_CVar_ProdFormQ.__CLA_RECORD.lseid);
                    caseId = par.GetCaseCaseId(__CLA_CVar_ProdFormQ.__CLA_RECORD.lseid);
                    corpProductId = __CLA_CVar_ProdFormQ.__CLA_RECORD.CorpProductId;
                    lseId = __CLA_CVar_ProdFormQ.__CLA_RECORD.lseid;
                    formula.AssignString(__CLA_CVar_ProdFormQ.__CLA_RECORD.formstr);
                    // Only entries that IsFormModel accepts are compiled in this pass; all others
                    // are passed over without logging.
                    isModel = IsFormModel(lseId, __CLA_CVar_ProdFormQ.__CLA_RECORD.arcid, corpProductId);
                    if (isModel)
                    {
                        lastCaseId = caseId;
                        if (!par.SkipEco)
                        {
                            // The phase configuration product id comes from the global PhaseProd
                            // record as it currently stands; nothing in this loop changes it, so
                            // every model formula in the pass is compiled against the same value.
                            ok = eco.CompileModelFormula(corpProductId, GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigProductId, (string)formula);
                            if (!ok)
                            {
                                // After a failed compile the product's default formula is tried.
                                // An empty default, or one that also fails, falls through to the
                                // error log; a default that compiles skips the log through
                                // continue.
                                formula.AssignString(GetDefaultFormStr(corpProductId));
                                if (RTLSupport.StringNotEqual((string)formula, ""))
                                {
                                    ok = eco.CompileModelFormula(corpProductId, GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigProductId, (string)formula);
                                    if (ok)
                                    {
                                        continue;
                                    }
                                }
                                // The message quotes the queue's original formstr, not the default
                                // tried last, followed by the engine's LastError.
                                par.LogError(__CLA_CVar_ProdFormQ.__CLA_RECORD.lseid, new ClaString(
                                    "Error compiling Model.PhaseConfiguration formula: "
                                    + GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigProductId.ToString()
                                    + " : " + corpProductId.ToString()
                                    + " : " + (string)__CLA_CVar_ProdFormQ.__CLA_RECORD.formstr
                                    + " : " + eco.LastError, ClaString.EStringKind.String));
                            }
                        }
                    }
                }
                index = 0;
                // Ring-fence labels are substituted into the cash formulas before the pool rewrite
                // below reads formstr.
                if (RTLProcs.RECORDS(__CLA_CVar_RFSumQ) > 0)
                {
                    ReplaceRFSumCashFormQ();
                }
                // Reset so the first cash entry that reaches the case check fetches a template id,
                // unless its case id is -1.
                lastCaseId = -1;
                while (index < RTLProcs.RECORDS(__CLA_CVar_CashFormQ))
                {
                    // Same 1-based walk, this time over CashFormQ.
                    index++;
                    RTLProcs.GET(__CLA_CVar_CashFormQ, index);
                    if (RTLProcs.ERRORCODE() != 0)
                    {
                        break;
                    }
                    // Clears MiscQ's buffer, sets the lease and the type value 69 (the same type
                    // AddUsedTemps filters on), and does a GET on key fields 3 and 1 with those
                    // values.
                    RTLProcs.CLEAR((object)GlobalFileDefine.__CLA_CVar_MiscQ.__GetRecord());
                    GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.lseid = __CLA_CVar_CashFormQ.__CLA_RECORD.lseid;
                    GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.type = 69;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_MiscQ, new int[] { 3, 1 });
                    // Only leases with no such entry, or one whose longvalue is zero or negative,
                    // are processed; a lease with a positive longvalue is handled by AddUsedTemps,
                    // which uses that value as a template id.
                    if (RTLProcs.ERRORCODE() != 0 || GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue <= 0)
                    {
                        // Also passed over: formulas containing INITBALP in any letter case, and
                        // leases for which GetLseData returns true.
                        if (RTLProcs.INSTRING("INITBALP", RTLProcs.UPPER((string)__CLA_CVar_CashFormQ.__CLA_RECORD.formstr), 1, 1) <= 0 && !par.GetLseData(__CLA_CVar_CashFormQ.__CLA_RECORD.lseid))
                        {
                            pos = 0;
                            formula.AssignString(__CLA_CVar_CashFormQ.__CLA_RECORD.formstr);
                            // Rewrites pool calls left to right. Each turn tests the three names
                            // in fixed order but takes one only when FirstPoolCall says it is the
                            // earliest call at or after pos, so advancing pos never jumps an
                            // earlier call of another name. Example: "GetBalPool(1)+AddBalPool(2)"
                            // with pos 0: AddBalPool at 14 is not first, GetBalPool at 0 is, so it
                            // is replaced and pos becomes 11; next turn AddBalPool is earliest and
                            // is replaced.
                            while (pos < RTLProcs.LEN(RTLProcs.CLIP((string)__CLA_CVar_CashFormQ.__CLA_RECORD.formstr)))
                            {
                                replaced = false;
                                found = 0;
                                // text is re-read from formstr after each replacement because
                                // ReplacePoolId may change the string's length and so the
                                // positions of later calls.
                                text = (string)__CLA_CVar_CashFormQ.__CLA_RECORD.formstr;
                                found = text.IndexOf("AddBalPool(", pos);
                                if (found >= 0 && found == FirstPoolCall(text, pos))
                                {
                                    // found is 0-based from IndexOf, so found + 1 is the 1-based
                                    // position, and 11 is the length of "AddBalPool(". The result
                                    // is clipped, stored and PUT back to the queue entry.
                                    __CLA_CVar_CashFormQ.__CLA_RECORD.formstr.AssignString(RTLProcs.CLIP((string)ReplacePoolId(__CLA_CVar_CashFormQ.__CLA_RECORD.formstr, found + 1, 11, __CLA_CVar_CashFormQ.__CLA_RECORD.lseid, new ClaString("AddBalPool", ClaString.EStringKind.String))));
                                    RTLProcs.PUT(__CLA_CVar_CashFormQ);
                                    // Moves pos just past the name and its opening parenthesis, so
                                    // the same call is not found again.
                                    pos = found + 11;
                                    replaced = true;
                                }
                                text = (string)__CLA_CVar_CashFormQ.__CLA_RECORD.formstr;
                                found = text.IndexOf("DeductBalPool(", pos);
                                if (found >= 0 && found == FirstPoolCall(text, pos))
                                {
                                    // 14 is the length of "DeductBalPool(".
                                    __CLA_CVar_CashFormQ.__CLA_RECORD.formstr.AssignString(RTLProcs.CLIP((string)ReplacePoolId(__CLA_CVar_CashFormQ.__CLA_RECORD.formstr, found + 1, 14, __CLA_CVar_CashFormQ.__CLA_RECORD.lseid, new ClaString("DeductBalPool", ClaString.EStringKind.String))));
                                    RTLProcs.PUT(__CLA_CVar_CashFormQ);
                                    pos = found + 14;
                                    replaced = true;
                                }
                                text = (string)__CLA_CVar_CashFormQ.__CLA_RECORD.formstr;
                                found = text.IndexOf("GetBalPool(", pos);
                                if (found >= 0 && found == FirstPoolCall(text, pos))
                                {
                                    // 11 is the length of "GetBalPool(".
                                    __CLA_CVar_CashFormQ.__CLA_RECORD.formstr.AssignString(RTLProcs.CLIP((string)ReplacePoolId(__CLA_CVar_CashFormQ.__CLA_RECORD.formstr, found + 1, 11, __CLA_CVar_CashFormQ.__CLA_RECORD.lseid, new ClaString("GetBalPool", ClaString.EStringKind.String))));
                                    RTLProcs.PUT(__CLA_CVar_CashFormQ);
                                    pos = found + 11;
                                    replaced = true;
                                }
                                // A turn with no replacement means no pool call remains at or
                                // after pos; without this break the loop would never end while pos
                                // is still below the length.
                                if (!replaced)
                                {
                                    break;
                                }
                            }
                            caseId = par.GetCaseCaseId(__CLA_CVar_CashFormQ.__CLA_RECORD.lseid);
                            // templateId is fetched only when the case differs from the last
                            // processed entry and otherwise reused from it. Entries of one case
                            // that are not adjacent in CashFormQ cause a fresh fetch each time the
                            // case reappears.
                            if (lastCaseId != caseId)
                            {
                                // The name arguments are built from the global lsedata record's
                                // CaseCaseId, not from caseId above; for example CaseCaseId 7
                                // gives "caseid7" and "c7".
                                templateId = par.GetModelCashTemplateId(0,
                                    new ClaString("caseid" + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString(), ClaString.EStringKind.String),
                                    __CLA_CVar_CashFormQ.__CLA_RECORD.lseid,
                                    new ClaString("", ClaString.EStringKind.String),
                                    new ClaString("c" + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString(), ClaString.EStringKind.String),
                                    true,
                                    new ClaString("imported", ClaString.EStringKind.String));
                            }
                            lastCaseId = caseId;
                            // Loads the ProductNameQ record for the entry's corporate product
                            // through key 3 before compiling.
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = __CLA_CVar_CashFormQ.__CLA_RECORD.CorpProductId;
                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 3 });
                            if (!par.SkipEco)
                            {
                                // Compiles the rewritten formstr under the case's template,
                                // passing the entry's flags unchanged.
                                ok = eco.CompileCashFormula(templateId, __CLA_CVar_CashFormQ.__CLA_RECORD.CorpProductId, __CLA_CVar_CashFormQ.__CLA_RECORD.AffectEcl, __CLA_CVar_CashFormQ.__CLA_RECORD.AnnualSum, __CLA_CVar_CashFormQ.__CLA_RECORD.ConvCurr, __CLA_CVar_CashFormQ.__CLA_RECORD.interestType, __CLA_CVar_CashFormQ.__CLA_RECORD.isDisabled, __CLA_CVar_CashFormQ.__CLA_RECORD.RepProduct, __CLA_CVar_CashFormQ.__CLA_RECORD.RepStream, __CLA_CVar_CashFormQ.__CLA_RECORD.sumAcrossCases, (string)__CLA_CVar_CashFormQ.__CLA_RECORD.formstr);
                                if (!ok)
                                {
                                    ok = eco.CompileCashFormula(templateId, __CLA_CVar_CashFormQ.__CLA_RECORD.CorpProductId, __CLA_CVar_CashFormQ.__CLA_RECORD.AffectEcl, __CLA_CVar_CashFormQ.__CLA_RECORD.AnnualSum, __CLA_CVar_CashFormQ.__CLA_RECORD.ConvCurr, __CLA_CVar_CashFormQ.__CLA_RECORD.interestType, __CLA_CVar_CashFormQ.__CLA_RECORD.isDisabled, __CLA_CVar_CashFormQ.__CLA_RECORD.RepProduct, __CLA_CVar_CashFormQ.__CLA_RECORD.RepStream, __CLA_CVar_CashFormQ.__CLA_RECORD.sumAcrossCases, "0   /*" + (string)__CLA_CVar_CashFormQ.__CLA_RECORD.formstr + "*/");
                                }
                            }
                        }
                    }
                }
                // RFSumQ is emptied here and rebuilt from CashTempQ below, so the contents read by
                // ReplaceRFSumCashFormQ do not reach the template pass.
                RTLProcs.FREE(__CLA_CVar_casetempq);
                RTLProcs.FREE(__CLA_CVar_RFSumQ);
                // Walks CashTempQ from the last position down to 1 (3 records: index starts at 4
                // and GETs 3, 2, 1) because entries may be DELETEd; going backwards keeps the
                // positions still to visit unchanged.
                index = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_CashTempQ) + 1;
                while (index > 1)
                {
                    index--;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CashTempQ, index);
                    if (RTLProcs.ERRORCODE() != 0)
                    {
                        break;
                    }
                    // text is an uppercased copy, so both searches match in any letter case.
                    text = RTLProcs.UPPER((string)GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.formstr);
                    pos = text.IndexOf("RINGFENCESUM");
                    if (pos >= 0)
                    {
                        // For a RINGFENCESUM template the product record is found by Pcode through
                        // key 1; on a hit, an RFSumQ entry stores the template id in its LseId
                        // field, the Pcode, and the product's ShowDescr as label.
                        RTLProcs.CLEAR((object)GlobalFileDefine.__CLA_CVar_ProductNameQ.__GetRecord());
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.Pcode;
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 1 });
                        if (RTLProcs.ERRORCODE() == 0)
                        {
                            __CLA_CVar_RFSumQ.__CLA_RECORD.LseId = GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.TemplId;
                            __CLA_CVar_RFSumQ.__CLA_RECORD.pcode = GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.Pcode;
                            __CLA_CVar_RFSumQ.__CLA_RECORD.label.AssignString(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr);
                            RTLProcs.ADD(__CLA_CVar_RFSumQ);
                        }
                    }
                    // Templates containing INITBALANCE( go through the same conversion and
                    // GetFormula call as the forward pass, then are deleted from CashTempQ, so the
                    // forward pass does not compile them.
                    pos = text.IndexOf("INITBALANCE(");
                    if (pos >= 0)
                    {
                        ConvertFormulaFromBigToNumForm(GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.Pcode, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.formstr);
                        // CurLease is 1000000 plus the template id, so TemplId 42 gives 1000042;
                        // the forward pass passes the same value to ReplacePoolId.
                        CurLease = 1000000 + GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.TemplId;
                        CurFormProd = GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.Pcode;
                        formula.AssignString(GetFormula(true));
                        ok = false;
                        RTLProcs.DELETE(GlobalFileDefine.__CLA_CVar_CashTempQ);
                    }
                }
                index = 0;
                // Forward pass over the templates that remain after the deletions.
                while (index < RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_CashTempQ))
                {
                    index++;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CashTempQ, index);
                    if (RTLProcs.ERRORCODE() != 0)
                    {
                        break;
                    }
                    // Converts the template formula, sets CurLease and CurFormProd, and takes the
                    // text to compile from GetFormula(true); a clipped result of NONE leaves the
                    // template uncompiled.
                    ConvertFormulaFromBigToNumForm(GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.Pcode, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.formstr);
                    CurLease = 1000000 + GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.TemplId;
                    CurFormProd = GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.Pcode;
                    formula.AssignString(GetFormula(true));
                    if (!RTLSupport.StringEqual(RTLProcs.CLIP((string)formula), "NONE"))
                    {
                        // RFSumQ here holds only the entries built from CashTempQ in the backward
                        // pass.
                        if (RTLProcs.RECORDS(__CLA_CVar_RFSumQ) > 0)
                        {
                            formula.AssignString(ReplaceRFSumCashTempQ(formula));
                        }
                        pos = 0;
                        // Same left-to-right pool rewrite as the cash pass, but applied to the
                        // local formula only, with CurLease as the id; the CashTempQ entry's
                        // formstr is not rewritten.
                        while (pos < RTLProcs.LEN(RTLProcs.CLIP((string)formula)))
                        {
                            replaced = false;
                            found = 0;
                            text = (string)formula;
                            found = text.IndexOf("AddBalPool(", pos);
                            if (found >= 0 && found == FirstPoolCall(text, pos))
                            {
                                formula.AssignString(RTLProcs.CLIP((string)ReplacePoolId(formula, found + 1, 11, CurLease, new ClaString("AddBalPool", ClaString.EStringKind.String))));
                                RTLProcs.PUT(__CLA_CVar_CashFormQ);
                                pos = found + 11;
                                replaced = true;
                            }
                            text = (string)formula;
                            found = text.IndexOf("DeductBalPool(", pos);
                            if (found >= 0 && found == FirstPoolCall(text, pos))
                            {
                                formula.AssignString(RTLProcs.CLIP((string)ReplacePoolId(formula, found + 1, 14, CurLease, new ClaString("DeductBalPool", ClaString.EStringKind.String))));
                                RTLProcs.PUT(__CLA_CVar_CashFormQ);
                                pos = found + 14;
                                replaced = true;
                            }
                            text = (string)formula;
                            found = text.IndexOf("GetBalPool(", pos);
                            if (found >= 0 && found == FirstPoolCall(text, pos))
                            {
                                formula.AssignString(RTLProcs.CLIP((string)ReplacePoolId(formula, found + 1, 11, CurLease, new ClaString("GetBalPool", ClaString.EStringKind.String))));
                                RTLProcs.PUT(__CLA_CVar_CashFormQ);
                                pos = found + 11;
                                replaced = true;
                            }
                            if (!replaced)
                            {
                                break;
                            }
                        }
                        // Templates whose CorpProductId is zero or less are not compiled.
                        prodId = GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.CorpProductId;
                        if (prodId > 0)
                        {
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.CorpProductId;
                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 3 });
                            if (!par.SkipEco)
                            {
                                ok = eco.CompileCashFormula(GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.TemplId, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.CorpProductId, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.AffectEcl, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.AnnualSum, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.ConvCurr, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.interestType, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.isDisabled, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.RepProduct, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.RepStream, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.sumAcrossCases, (string)formula);
                                if (!ok)
                                {
                                    ok = eco.CompileCashFormula(GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.TemplId, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.CorpProductId, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.AffectEcl, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.AnnualSum, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.ConvCurr, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.interestType, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.isDisabled, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.RepProduct, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.RepStream, GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.sumAcrossCases, "0   /*" + (string)formula + "*/");
                                }
                            }
                        }
                    }
                }
                // Reached only if every pass above finished without an exception.
                AddUsedTemps();
            }
            catch (Exception ex)
            {
                ok = false;
                // Any exception in this block is logged; with the abort flag it is also rethrown.
                par.LogError(0, new ClaString("Error in ImportFormulas: " + ex.Message, ClaString.EStringKind.String));
                if (GlobalFileDefine.GlobAbortImport)
                {
                    throw new Exception("Fatal error in ImportFormulas: " + ex.Message);
                }
            }
            par.LogTimeCum(new ClaString("ImportFormulas", ClaString.EStringKind.String), false);
        }

        /// <summary>
        /// Sets the SQL Server session's CONTEXT_INFO, then imports each table, ModelProjection
        /// through ImportModelProjection and the rest through par.iAdoImportTable, each step in its
        /// own try so a failure is logged against the current lsedata lse_id and the next table
        /// still runs. tableName labels the timing entry; each closing LogTimeCum sits after its
        /// try, so it runs even when the import throws. Finally the DataTables are cleared and the
        /// working queues freed.
        /// </summary>
        [Clarion.NonProcAttribute]
        public void ImportTables()
        {
            ClaString tableName = new ClaString(ClaString.EStringKind.String);
            try
            {
                // A failure here is only logged; the imports below still run.
                string sql = "set context_info 0x01010101";
                par.NonQuery(sql);
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
            try
            {
                tableName.AssignString("CaseProjectionQualifier");
                par.LogTimeCum(tableName, true);
                par.iAdoImportTable("CaseProjectionQualifier", "dbo.import_CaseProjectionQualifier", CaseProjectionQualifier);
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
            par.LogTimeCum(tableName, false);
            try
            {
                tableName.AssignString("ModelProjection");
                par.LogTimeCum(tableName, true);
                ImportModelProjection();
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
            par.LogTimeCum(tableName, false);
            try
            {
                tableName.AssignString("ModelProjSegment");
                par.LogTimeCum(tableName, true);
                par.iAdoImportTable("Import_ModelProjSegment", "dbo.import_ModelProjSegment", ModelProjSegment);
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
            par.LogTimeCum(tableName, false);
            try
            {
                tableName.AssignString("CaseProductProjection");
                par.LogTimeCum(tableName, true);
                par.iAdoImportTable("Import_CaseProductProjection", "dbo.import_CaseProductProjection", CaseProductProjection);
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
            par.LogTimeCum(tableName, false);
            try
            {
                tableName.AssignString("MML_CaseProdModelLink");
                par.LogTimeCum(tableName, true);
                par.iAdoImportTable("Import_CaseProductProjection", "dbo.import_MML_CaseProdModelLink", CaseProductProjection);
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
            par.LogTimeCum(tableName, false);
            try
            {
                tableName.AssignString("CaseProductStream");
                par.LogTimeCum(tableName, true);
                par.iAdoImportTable("Import_CaseProductStream", "dbo.import_CaseProductStream", CaseProductStream);
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
            par.LogTimeCum(tableName, false);
            try
            {
                tableName.AssignString("MM_CorpStatVarCaseProjQualifier");
                par.LogTimeCum(tableName, true);
                par.iAdoImportTable("Import_MM_CorpStatVarCaseProjQualifier", "dbo.import_MM_CorpStatVarCaseProjQualifier", MM_CorpStatVarCaseProjQualifier);
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
            par.LogTimeCum(tableName, false);
            try
            {
                tableName.AssignString("CasePhase");
                par.LogTimeCum(tableName, true);
                par.iAdoImportTable("Import_CasePhase", "dbo.import_CasePhase", CasePhase);
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
            par.LogTimeCum(tableName, false);
            try
            {
                // All clears and frees share one try: if one throws, the rest are skipped and the
                // error is logged.
                ModelProjection.Rows.Clear();
                ModelProjSegment.Rows.Clear();
                CaseProjectionQualifier.Rows.Clear();
                MM_CorpStatVarCaseProjQualifier.Rows.Clear();
                CaseProductProjection.Rows.Clear();
                CaseProductStream.Rows.Clear();
                RTLProcs.FREE(__CLA_CVar_cpsq);
                RTLProcs.FREE(__CLA_CVar_flattq);
                RTLProcs.FREE(__CLA_CVar_CaseProductQueue);
                RTLProcs.FREE(__CLA_CVar_scaleq);
                CasePhase.Rows.Clear();
            }
            catch (Exception ex)
            {
                par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(ex.Message, ClaString.EStringKind.String));
            }
        }

        /// <summary>
        /// For every MiscQ entry of type 69, looks up ModelCashTemplateQ through key 4 with the
        /// entry's longvalue as TplId and, on a hit, inserts one cases.FiscalModels row per
        /// #CaseJoin row for that lease, with QualifierId 1. Rows are not checked for existence
        /// first, so each qualifying entry runs one insert. #CaseJoin is a temp table and must
        /// already exist in the session par.NonQuery uses; a failing insert propagates to the
        /// caller.
        /// </summary>
        [Clarion.NonProcAttribute]
        public void AddUsedTemps()
        {
            string sql;
            int modelCashTemplateId = 0;
            // count is read once, so the loop covers the entries present when it starts.
            int count = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_MiscQ);
            for (int index = 1; index <= count; index++)
            {
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_MiscQ, index);
                if (GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.type == 69)
                {
                    GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.TplId = GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ, new int[] { 4 });
                    // ERRORCODE gates the insert: with no matching template, nothing is written
                    // for that entry.
                    if (RTLProcs.ERRORCODE() == 0)
                    {
                        modelCashTemplateId = GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.ModelCashTemplateId;
                        // Both ids are integers formatted with ToString, so only digits and a sign
                        // enter the SQL text.
                        sql = "insert into cases.FiscalModels (CaseId, QualifierId, ModelCashTemplateId) select cj.CaseCaseId,1, " + modelCashTemplateId.ToString() + " from #CaseJoin cj where cj.Lse_id = " + GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.lseid.ToString();
                        par.NonQuery(sql);
                    }
                }
            }
        }

        /// <summary>
        /// For each CashFormQ entry, every RFSumQ entry with the same LseId rewrites the formula:
        /// the uppercased label is replaced by the label plus "[Child]", then the pattern written
        /// as "\]\[" is replaced by a comma. Both calls receive the formula uppercased, so a
        /// formula with any match leaves the second call uppercased, "[CHILD]" included. Every
        /// entry, matched or not, then goes through ReplaceSchedExpStrings and is PUT back.
        /// </summary>
        [Clarion.NonProcAttribute]
        public void ReplaceRFSumCashFormQ()
        {
            int index = 0;
            ClaString formula = new ClaString(ClaString.EStringKind.String);
            int sumIndex = 0;
            while (index < RTLProcs.RECORDS(__CLA_CVar_CashFormQ))
            {
                index++;
                RTLProcs.GET(__CLA_CVar_CashFormQ, index);
                if (RTLProcs.ERRORCODE() != 0)
                {
                    // A GET error returns at once, leaving later entries unprocessed.
                    return;
                }
                sumIndex = 0;
                formula.AssignString(__CLA_CVar_CashFormQ.__CLA_RECORD.formstr);
                // The inner walk is 1-based like the outer one; an error ends only the inner walk.
                while (sumIndex < RTLProcs.RECORDS(__CLA_CVar_RFSumQ))
                {
                    sumIndex++;
                    RTLProcs.GET(__CLA_CVar_RFSumQ, sumIndex);
                    if (RTLProcs.ERRORCODE() != 0)
                    {
                        break;
                    }
                    if (__CLA_CVar_CashFormQ.__CLA_RECORD.lseid == __CLA_CVar_RFSumQ.__CLA_RECORD.LseId)
                    {
                        formula.AssignString(par.ReplaceString(
                            new ClaString(RTLProcs.UPPER((string)formula), ClaString.EStringKind.String),
                            new ClaString(RTLProcs.UPPER((string)__CLA_CVar_RFSumQ.__CLA_RECORD.label), ClaString.EStringKind.String),
                            new ClaString((string)__CLA_CVar_RFSumQ.__CLA_RECORD.label + "[Child]", ClaString.EStringKind.String), 2));
                        formula.AssignString(par.ReplaceString(
                            new ClaString(RTLProcs.UPPER((string)formula), ClaString.EStringKind.String),
                            new ClaString("\\]\\[", ClaString.EStringKind.String),
                            new ClaString(",", ClaString.EStringKind.String), 2));
                    }
                }
                __CLA_CVar_CashFormQ.__CLA_RECORD.formstr.AssignString(ReplaceSchedExpStrings(formula));
                RTLProcs.PUT(__CLA_CVar_CashFormQ);
            }
        }

        /// <summary>
        /// Returns the 0-based index of the earliest pool call at or after pos, or -1 if none.
        /// </summary>
        private static int FirstPoolCall(string text, int pos)
        {
            // first stays -1 until a name is found; a later hit replaces it only if it lies
            // further left.
            int first = -1;
            // Each name includes its "(", so an identifier that merely starts with one of them,
            // followed by other letters, is not matched.
            foreach (string name in new string[] { "AddBalPool(", "DeductBalPool(", "GetBalPool(" })
            {
                // pos must lie between 0 and text.Length, or IndexOf throws
                // ArgumentOutOfRangeException.
                int at = text.IndexOf(name, pos);
                if (at >= 0 && (first < 0 || at < first))
                {
                    first = at;
                }
            }
            // Example: "x+DeductBalPool(1)+AddBalPool(2)" with pos 0 finds AddBalPool at 19,
            // DeductBalPool at 2 and no GetBalPool, so 2 is returned.
            return first;
        }

    }
}
