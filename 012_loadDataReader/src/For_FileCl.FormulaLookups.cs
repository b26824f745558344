/*
 * Resolves tokens inside cash-formula strings into numeric codes, and supplies related lookups for
 * a partial table-loading class. GetOldFormula finds the next brace-delimited token at or after a
 * start position and splits off an optional parenthesised qualifier. It picks a value type from
 * that qualifier, then maps the name to a code through keyword tests or the global lookup queues.
 * The code comes back as a string, while the chosen type and the position after the token are left
 * in the prodvaltype and newpos fields. GetValFromStr evaluates simple "a op b" text through
 * par.GetIdVal for CurLease. FillForNoForRecords writes projection settings through SetCPS and
 * uses the cpqdoneq queue to add at most one qualifier row per lease; IsFormModel consumes a
 * one-time NeedsForm flag.
 */
using System;
using System.Data.SqlClient;
using Clarion;
using PRIVARA.PhdSql;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;


namespace loadDataReader
{
    public partial class For_FileCl : claTableClass {

        [NonProc]
        public ClaString GetOldFormula(ClaString __CLA_EquationStr__CLA_ID_41, int Startpos, int ProdValTypeNum, ClaString __CLA_ProductDescr__CLA_ID_42) {
            ClaString EquationStr = new ClaString(__CLA_EquationStr__CLA_ID_41, false);
            ClaString ProductDescr = new ClaString(__CLA_ProductDescr__CLA_ID_42, false);
            long pcode = 0;
            long ipos = 0;
            long epos = 0;
            ClaString divstr = new ClaString(50);
            long divpos = 0;
            long epos2 = 0;
            short xErrCode = 0;
            short i = 0;

            pcode = 0;
            // The incoming ProdValTypeNum is overwritten before use, so every call starts with the
            // prodvaltype field at 0. Later branches can replace it, and callers read the adjusted
            // type from the field rather than from the return string.
            ProdValTypeNum = 0;
            prodvaltype = ProdValTypeNum;
            // newpos stays at Startpos unless a closing brace is found, so the no-brace and
            // unclosed-brace paths leave it unchanged.
            newpos = Startpos;
            // INSTRING returns the 1-based position of the first "{" at or after newpos, or 0.
            // With no brace the method skips everything below and returns "0" from the final line.
            ipos = RTLProcs.INSTRING("{", RTLProcs.CLIP(EquationStr), 1, newpos);
            if (ipos > 0) {
                epos = RTLProcs.INSTRING("}", RTLProcs.CLIP(EquationStr), 1, (int)(ipos + 1));
                if (epos > 0) {
                    // Example with "oil*{Gas(Price)}" and Startpos 1: ipos is 5 and epos is 16, so
                    // newpos becomes 17, just past the token.
                    newpos = (int)(epos + 1);
                    // The first ")" after the open brace only counts as a qualifier close if it
                    // lies inside the braces. One found beyond "}" belongs to later text, so CLEAR
                    // zeroes it and the token is treated as having no qualifier.
                    epos2 = RTLProcs.INSTRING(")", RTLProcs.CLIP(EquationStr), 1, (int)(ipos + 1));
                    if (epos2 > epos) {
                        RTLProcs.CLEAR(ref epos2);
                    }
                    if (epos2 > 0) {
                        // The "(" must also sit before the ")" that was kept. In the example,
                        // divpos is 9 and epos2 is 15, so both stay set.
                        divpos = RTLProcs.INSTRING("(", RTLProcs.CLIP(EquationStr), 1, (int)(ipos + 1));
                        if (divpos > epos2) {
                            RTLProcs.CLEAR(ref divpos);
                        }
                        if (divpos > 0) {
                            // An empty "()" is skipped, and prodvaltype stays 0. Otherwise the
                            // qualifier text between the parentheses goes to
                            // GetProdValTypeFromEconVar. In the example, SUB(…, 10, 15-9-1) passes
                            // "Price".
                            if (epos2 > divpos + 1) {
                                prodvaltype = (int)GetProdValTypeFromEconVar(new ClaString(RTLProcs.SUB(RTLProcs.CLIP(EquationStr), (int)(divpos + 1), (int)(epos2 - divpos - 1))));
                            }
                        } else {
                            prodvaltype = 0;
                        }
                    } else {
                        prodvaltype = 0;
                    }

                    // -1 is only a starting value. Every branch below either returns its own code
                    // or reassigns pcode before the final return.
                    pcode = -1;
                    // ProductDescr receives the whole brace contents, qualifier included. In the
                    // example, SUB(…, 6, 16-5-1) gives "Gas(Price)".
                    divstr.AssignString(RTLProcs.SUB(RTLProcs.CLIP(EquationStr), (int)(ipos + 1), (int)(epos - ipos - 1)));
                    ProductDescr.AssignString(RTLProcs.LEFT(divstr));
                    // When a qualifier exists, divstr is cut back to the name before "(": SUB(…,
                    // 6, 9-5-1) gives "Gas". LEFT then drops leading blanks so the keyword
                    // comparisons below are not thrown off by spacing.
                    if (RTLSupport.CastNumToBool(divpos)) {
                        divstr.AssignString(RTLProcs.SUB(RTLProcs.CLIP(EquationStr), (int)(ipos + 1), (int)(divpos - ipos - 1)));
                    }

                    divstr.AssignString(RTLProcs.LEFT(divstr));
                    // The category string from GetProdValTypeCat is converted to a number. This
                    // number, not prodvaltype itself, selects the first branch and is reused by
                    // the COMBINED test further down.
                    xErrCode = (short)RTLSupport.CastStringToLong(GetProdValTypeCat(prodvaltype));
                    if (xErrCode == 11 || xErrCode == 16) {
                        ClaString caseStr = new ClaString(RTLProcs.UPPER(RTLProcs.CLIP(divstr)));

                        // Three keywords short-circuit before any queue lookup: ALL gives -3, TAN
                        // gives -2 and INTAN gives -1. The comparison is case-insensitive because
                        // caseStr is upper-cased.
                        if (RTLSupport.StringEqual(caseStr, "ALL")) {
                            pcode = -3;
                            return new ClaString(pcode.ToString());
                        } else if (RTLSupport.StringEqual(caseStr, "TAN")) {
                            i = -2;
                            return new ClaString(i.ToString());
                        } else if (RTLSupport.StringEqual(caseStr, "INTAN")) {
                            i = -1;
                            return new ClaString(i.ToString());
                        }

                        // FixString only runs on non-blank names; a blank name is looked up as it
                        // stands.
                        if (RTLSupport.StringNotEqual(RTLProcs.CLIP(divstr), "")) {
                            divstr.AssignString(par.FixString(divstr));
                        }
                        GlobalFileDefine.__CLA_CVar_InvCatQ.__CLA_RECORD.label.AssignString(RTLProcs.CLIP(divstr));
                        // The inventory category queue is searched by its second key on label. The
                        // Seq in the record buffer is returned without checking ERRORCODE, so the
                        // result reflects whatever the buffer holds after the GET.
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_InvCatQ, new int[] { 2 });
                        return new ClaString(GlobalFileDefine.__CLA_CVar_InvCatQ.__CLA_RECORD.Seq.ToString());
                    } else if (prodvaltype == 58) {
                        ClaString caseStr = new ClaString(RTLProcs.UPPER(RTLProcs.CLIP(divstr)));
                        if (RTLSupport.StringEqual(caseStr, "NETPROFIT")) {
                            i = 0;
                            return new ClaString(i.ToString());
                        } else {
                            i = -2;
                            return new ClaString(i.ToString());
                        }
                    } else if (prodvaltype == 105) {  //want *name* pcode
                        // The upper-cased name is looked up first exactly as written, by the
                        // product queue's fifth key on OrigName.
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(divstr)));
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 5 });
                        // If the exact lookup fails, the name is normalised with par.FixString and
                        // retried once. A second failure is logged and yields pcode 0 rather than
                        // a negative code.
                        if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                            divstr.AssignString(par.FixString(divstr));
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(
                              RTLProcs.UPPER(RTLProcs.CLIP(divstr)));
                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 5 });
                            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                                par.LogError(0, new ClaString("Cash Formula Parser: Error getting pcode for " + (string)divstr));
                                pcode = 0;
                            } else {
                                pcode = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode;
                            }
                        } else {
                            pcode = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode;
                        }
                        return new ClaString(pcode.ToString());
                    } else if (prodvaltype == 77) {
                        // CURRENT returns -1. Any other name is normalised and resolved through
                        // PartQ, whose Groupid becomes the result.
                        ClaString caseStr = new ClaString(RTLProcs.UPPER(RTLProcs.CLIP(RTLProcs.LEFT(divstr))));
                        if (RTLSupport.StringEqual(caseStr, "CURRENT")) {
                            i = -1;
                            return new ClaString(i.ToString());
                        }
                        if (RTLSupport.StringNotEqual(RTLProcs.CLIP(divstr), "")) {
                            divstr.AssignString(par.FixString(divstr));
                        }
                        GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.label.AssignString(RTLProcs.CLIP(divstr));
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ, new int[] { 1 });
                        return new ClaString(GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid.ToString());
                    } else if (prodvaltype == 78) {
                        // FixString runs before the keyword test here, so DEFAULT and CURRENT are
                        // compared against the normalised text, unlike the type 77 branch above.
                        if (RTLSupport.StringNotEqual(RTLProcs.CLIP(divstr), "")) {
                            divstr.AssignString(par.FixString(divstr));
                        }
                        ClaString caseStr = new ClaString(RTLProcs.UPPER(RTLProcs.CLIP(RTLProcs.LEFT(divstr))));
                        if (RTLSupport.StringEqual(caseStr, "DEFAULT")) {
                            pcode = -2;
                            return new ClaString(pcode.ToString());
                        } else if (RTLSupport.StringEqual(caseStr, "CURRENT")) {
                            pcode = -1;
                            return new ClaString(pcode.ToString());
                        }

                        // Names other than DEFAULT (-2) and CURRENT (-1) are looked up in ArcQueue
                        // by label, and the buffer's ArcId is returned.
                        GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.label.AssignString(RTLProcs.CLIP(divstr));
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ArcQueue, new int[] { 1 });
                        return new ClaString(GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId.ToString());
                    } else if (prodvaltype == 96) {
                        // Type 96 maps a fixed keyword set without any lookup: MAJORPHASE gives
                        // -1, GAS gives 1, OIL gives 2, and any other name gives 0.
                        ClaString caseStr = new ClaString(RTLProcs.UPPER(RTLProcs.CLIP(RTLProcs.LEFT(divstr))));
                        if (RTLSupport.StringEqual(caseStr, "MAJORPHASE")) {
                            pcode = -1;
                            return new ClaString(pcode.ToString());
                        } else if (RTLSupport.StringEqual(caseStr, "GAS")) {
                            pcode = 1;
                            return new ClaString(pcode.ToString());
                        } else if (RTLSupport.StringEqual(caseStr, "OIL")) {
                            pcode = 2;
                            return new ClaString(pcode.ToString());
                        } else {
                            pcode = 0;
                            return new ClaString(pcode.ToString());
                        }
                    } else if (RTLSupport.StringEqual(RTLProcs.UPPER(RTLProcs.CLIP(divstr)), "COMBINED")) {
                        i = xErrCode;
                        if (i == 4) {
                            pcode = 5;
                            return new ClaString(pcode.ToString());
                        } else {
                            pcode = -2;
                            return new ClaString(pcode.ToString());
                        }
                    } else if (RTLSupport.StringEqual(RTLProcs.UPPER(RTLProcs.CLIP(divstr)), "ALL")) {
                        // ALL is accepted only for the 22 value types listed below, each of which
                        // yields 10003. Any other type returns -2.
                        int valType = prodvaltype;
                        if (valType == 42) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 41) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 88) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 89) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 49) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 50) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 51) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 52) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 64) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 65) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 43) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 44) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 45) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 46) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 47) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 48) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 53) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 54) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 55) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 56) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 62) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else if (valType == 63) {
                            pcode = 10003;
                            return new ClaString(pcode.ToString());
                        } else {
                            return new ClaString((-2).ToString());
                        }
                    } else if (RTLSupport.StringEqual(RTLProcs.UPPER(RTLProcs.CLIP(divstr)), "DEFAULTFEDTAX")) {
                        // DEFAULTFEDTAX, DEFAULTDEPL and DEFAULTDEPR are valid only with type 61.
                        // Each returns 10003 and rewrites the prodvaltype field to 80, 91 or 93
                        // respectively, so the caller sees a different type than the qualifier
                        // produced.
                        if (prodvaltype == 61) {
                            pcode = 10003;
                            prodvaltype = 80;
                            return new ClaString(pcode.ToString());
                        } else {
                            i = -2;
                            return new ClaString(i.ToString());
                        }
                    } else if (RTLSupport.StringEqual(RTLProcs.UPPER(RTLProcs.CLIP(divstr)), "DEFAULTDEPL")) {
                        if (prodvaltype == 61) {
                            pcode = 10003;
                            prodvaltype = 91;
                            return new ClaString(pcode.ToString());
                        } else {
                            i = -2;
                            return new ClaString(i.ToString());
                        }
                    } else if (RTLSupport.StringEqual(RTLProcs.UPPER(RTLProcs.CLIP(divstr)), "DEFAULTDEPR")) {
                        if (prodvaltype == 61) {
                            pcode = 10003;
                            prodvaltype = 93;
                            return new ClaString(pcode.ToString());
                        } else {
                            i = -2;
                            return new ClaString(i.ToString());
                        }
                    } else {  // try a pcode name
                        // Any other name is treated as a product name. A failed lookup by OrigName
                        // gives -1, which then falls into the fallback chain because it is not
                        // positive.
                        GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(divstr)));
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 5 });

                        if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                            pcode = -1;
                        } else {
                            pcode = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode;
                        }

                        // Fallbacks only apply when no qualifier type was set (prodvaltype 0).
                        // With a qualifier, a failed product lookup goes straight to -4.
                        if (pcode <= 0) {
                            if (prodvaltype == 0) { //try total field
                                // GetMiscId is tried first. If it gives nothing positive, the name
                                // is normalised and matched against every IDCodeLabelQ label in
                                // order.
                                pcode = GetMiscId(divstr, prodvaltype);
                                if (pcode <= 0) {
                                    pcode = 0;
                                    if (RTLSupport.StringNotEqual(RTLProcs.CLIP(divstr), "")) {
                                        divstr.AssignString(par.FixString(divstr));
                                    }
                                    // The scan compares both sides trimmed and upper-cased, so "
                                    // total " matches "TOTAL". The first match wins, switches
                                    // prodvaltype to 74 and returns its LblNum. A failing GET by
                                    // position ends the scan early.
                                    for (i = 1; i <= RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ); i++) {
                                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ, i);
                                        if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                                            break;
                                        }
                                        if (RTLSupport.StringEqual(RTLProcs.UPPER(RTLProcs.CLIP(RTLProcs.LEFT(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.Label))),
                                          RTLProcs.UPPER(RTLProcs.CLIP(RTLProcs.LEFT(divstr))))) {
                                            prodvaltype = 74;
                                            pcode = GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.LblNum;
                                            break;
                                        }
                                    }
                                }
                            }
                            // -4 is the result for a name that no lookup could resolve.
                            if (pcode <= 0) {
                                pcode = -4;
                            }
                        }
                    }
                } else {
                    // The unclosed-brace case takes everything after "{" to the end of the clipped
                    // text. For "a+{Gas", ipos is 3 and the length is 6, so SUB(…, 4, 3) gives
                    // "Gas". That text becomes ProductDescr, and "-1" is returned with newpos
                    // unchanged.
                    epos = RTLProcs.LEN(RTLProcs.CLIP(EquationStr));
                    divstr.AssignString(RTLProcs.SUB(RTLProcs.CLIP(EquationStr), (Int32)(ipos + 1), (Int32)(epos - ipos)));
                    ProductDescr.AssignString(RTLProcs.CLIP(divstr));
                    i = -1;
                    return new ClaString(i.ToString());
                }
            }
            return new ClaString(pcode.ToString());
        }
        // The following function turns a PCode into a product name

        [NonProc]
        public ClaString GetProductName(int PCode) {
            ClaString productName = new ClaString();

            productName.AssignString("UNKNOWN");
            // The product queue is searched by its first key on Pcode. When the entry is missing,
            // the preset "UNKNOWN" is kept; otherwise ShowDescr is returned with trailing blanks
            // clipped.
            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = PCode;

            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 1 });
            if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                productName.AssignString(RTLProcs.CLIP(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr));
            }
            return new ClaString(productName);
        }

        // Connects the lease's case projections to every ArcId of the lease
        //   and adds a qualifier row for the lease if it has none yet.

        [NonProc]
        public void FillForNoForRecords(int lseid, int caseid, int phaseconfig) {

            int i = 0;
            int j = 0;
            int cpid = 0;
            int caseProd = 0;
            int totalWellsProd = 0;

            // Both corporate product ids are resolved by name once, before the loop, and reused
            // for every SetCPS call below.
            caseProd = par.GetCorpProdIdFromName(new ClaString("Case"));
            totalWellsProd = par.GetCorpProdIdFromName(new ClaString("Total_Wells"));

            // Only the j equal to 10 pass writes settings. Passes 1 to 9 only fetch a corporate
            // product id into cpid, and SetCPS is not called in them.
            for (j = 1; j <= 10; j++) {
                if (j == 10) //Caseids for Case(All Wells) Projection
                {

                    // Each ArcQueue entry gets a pair of calls, for the Case and Total_Wells
                    // products. A failing GET by position stops the walk early, but the -999 pair
                    // after the loop is still written.
                    for (i = 1; i <= RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ArcQueue); i++) {
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ArcQueue, i);
                        if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                            break;
                        }
	                    SetCPS(lseid, 7, caseProd, 1, 0, GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId);
	                    SetCPS(lseid, 6, totalWellsProd, 1, 0, GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId);
                    }
                    // -999 is the arc value used for the lease-wide entry. The same value is used
                    // below as the cpqdoneq key and in the qualifier row.
                    SetCPS(lseid, 7, caseProd, 1, 0, -999);
                    SetCPS(lseid, 6, totalWellsProd, 1, 0, -999);
                    cpid = caseProd;
                } else {
                    cpid = par.GetCorpProdId(j);
                }
            }
            // These two calls run once per call of the method, whatever ArcQueue contains.
            SetCPS(lseid, 1, 1, 0, 0, -999);
            SetCPS(lseid, 1, 2, 0, 0, -999);

            __CLA_CVar_cpqdoneq.__CLA_RECORD.lseid = lseid;
            __CLA_CVar_cpqdoneq.__CLA_RECORD.arcid = -999;
            // cpqdoneq is keyed on lease and arc. A hit means a qualifier row for this lease at
            // arc -999 was already added, so nothing more is done.
            RTLProcs.GET(__CLA_CVar_cpqdoneq, new int[] { 1, 2 });
            if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                var CaseProjectionQualifierRow = CaseProjectionQualifier.NewRow();
                // The row id is derived from the lease: lseid 42 gives 900042. Recording the lease
                // in cpqdoneq straight after the Rows.Add keeps repeat calls for the same lease
                // from adding a second row with that id.
                CaseProjectionQualifierRow[0] = 900000 + lseid;
                CaseProjectionQualifierRow[1] = lseid;
                CaseProjectionQualifierRow[2] = -999;
                CaseProjectionQualifierRow[3] = 0;
                CaseProjectionQualifierRow[4] = 0;
                CaseProjectionQualifier.Rows.Add(CaseProjectionQualifierRow);
                __CLA_CVar_cpqdoneq.__CLA_RECORD.lseid = lseid;
                __CLA_CVar_cpqdoneq.__CLA_RECORD.arcid = -999;
                RTLProcs.ADD(__CLA_CVar_cpqdoneq);
            }
            return;
        }

        [NonProc]
        private double GetValFromStr(ClaString __CLA_teststr__CLA_ID_43) {
            ClaString teststr = new ClaString(__CLA_teststr__CLA_ID_43, false);

            double cval = 0;
            ClaString oper = new ClaString();
            ClaString wstr = new ClaString();
            int i = 0;
            int j = 0;
            ClaString subst = new ClaString();
            double val1 = 0;
            double val2 = 0;
            wstr.AssignString(RTLProcs.CLIP(teststr));
            // The text is split at single spaces into a left operand, an operator and the
            // remainder. For "oil * gor", "oil" and "gor" are each valued through par.GetIdVal for
            // CurLease and multiplied.
            j = RTLProcs.STRPOS(wstr, " ", false);
            if (j > 0) {
                subst.AssignString(RTLProcs.SUB(wstr, 0, j - 1));
                val1 = par.GetIdVal(subst, CurLease);
                i = RTLProcs.LEN(wstr);
                wstr.AssignString(RTLProcs.SUB(wstr, j + 1, i - j));
                j = RTLProcs.STRPOS(wstr, " ", false);
                subst.AssignString(RTLProcs.SUB(wstr, 0, j - 1));
                oper.AssignString(subst);
                i = RTLProcs.LEN(wstr);
                wstr.AssignString(RTLProcs.SUB(wstr, j + 1, i - j));
                // Everything after the second space is valued as one operand. In "a + b + c", for
                // example, val2 comes from GetIdVal on "b + c".
                val2 = par.GetIdVal(wstr, CurLease);
                ClaString operStr = new ClaString(RTLProcs.CLIP(oper));

                // Both "*" and "x" multiply. "/" with val2 of zero yields an infinite or NaN
                // double rather than an exception.
                if (RTLSupport.StringEqual(operStr, "*")) {
                    cval = val1 * val2;
                } else if (RTLSupport.StringEqual(operStr, "x")) {
                    cval = val1 * val2;
                } else if (RTLSupport.StringEqual(operStr, "+")) {
                    cval = val1 + val2;
                } else if (RTLSupport.StringEqual(operStr, "-")) {
                    cval = val1 - val2;
                } else if (RTLSupport.StringEqual(operStr, "/")) {
                    cval = val1 / val2;
                } else {
                    // An unrecognised operator, or text with no space at all, is passed whole to
                    // GetIdVal, so a single identifier like "oil" is valued directly.
                    cval = par.GetIdVal(teststr, CurLease);
                }
            } else {
                cval = par.GetIdVal(teststr, CurLease);
            }
            return (double)cval;
        }

        [NonProc]
        private ClaString GetDefaultFormStr(int prodid) {
            ClaString formStr = new ClaString();
            // Only product ids 8 and 7 have a default formula; every other id returns the empty
            // string set here.
            formStr.AssignString("");
            int prodCase = prodid;
            if (prodCase == 8)
                formStr.AssignString("Gas / Oil");
            else if (prodCase == 7)
                formStr.AssignString("Oil / Gas");
            return new ClaString(formStr);
        }
        [NonProc]
        public bool IsFormModel(int lse_id, int arcid, int CorpProductId) {
            bool ret = false;
            bool okflag = false;

            okflag = false;
            ret = false;
            // The case phase keys are set again only when the lease or arc changes. Otherwise
            // the keys from the previous call are reused and the record is fetched again.
            if (__CLA_CVar_casephaseq.__CLA_RECORD.lse_id != lse_id || __CLA_CVar_casephaseq.__CLA_RECORD.arcid != arcid) {
                __CLA_CVar_casephaseq.__CLA_RECORD.lse_id = lse_id;
                __CLA_CVar_casephaseq.__CLA_RECORD.arcid = arcid;
                RTLProcs.GET(__CLA_CVar_casephaseq, new int[] { 1, 2 });
                if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                    okflag = true;
                }
            } else {
                RTLProcs.GET(__CLA_CVar_casephaseq, new int[] { 1, 2 });
                okflag = !RTLSupport.CastNumToBool(RTLProcs.ERRORCODE());
            }

            if (okflag) {
                GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigId = __CLA_CVar_casephaseq.__CLA_RECORD.PhaseConfigId;
                GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.CorpProdId = CorpProductId;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PhaseProd, new int[] { 1, 2 });
                if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                    // NeedsForm is a one-shot flag. The first call that finds it set returns true,
                    // clears it and PUTs the entry back, so later calls for the same phase
                    // configuration and product return false.
                    if (GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.NeedsForm) {
                        ret = true;
                        GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.NeedsForm = false;
                        RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_PhaseProd);
                    }
                }
            }
            return ret;
        }

        [NonProc]
        public ClaString GetBlankFormDefault(short pcode) {
            ClaString retstr = new ClaString();
            int pcodeCase = pcode;
            // Each listed pcode maps to a fixed default formula text. Codes not listed leave
            // retstr as constructed.
            if (pcodeCase == 1)
                retstr.AssignString("oil * gor");
            else if (pcodeCase == 2)
                retstr.AssignString("gas * yield");
            else if (pcodeCase == 9)
                retstr.AssignString("gas / oil");
            else if (pcodeCase == 10)
                retstr.AssignString("oil / gas");
            else if (pcodeCase == 11)
                retstr.AssignString("100 * Water / (Oil + Water)");
            else if (pcodeCase == 21)
                retstr.AssignString("gas * NGL_Yield");
            else if (pcodeCase == 22)
                retstr.AssignString("gas * Condensate_Yield");
            else if (pcodeCase == 24)
                retstr.AssignString("gas * Ethane_Yield");
            else if (pcodeCase == 25)
                retstr.AssignString("gas * Propane_Yield");
            else if (pcodeCase == 26)
                retstr.AssignString("gas * Butane_Yield");
            else if (pcodeCase == 27)
                retstr.AssignString("gas * PentanePlus_Yield");
            else if (pcodeCase == 28)
                retstr.AssignString("gas * Sulfer_Yield");
            else if (pcodeCase == 29)
                retstr.AssignString("Water / Oil");
            else if (pcodeCase == 31)
                retstr.AssignString("Oil + Water");
            else if (pcodeCase == LiquidsPcode)
                retstr.AssignString("Oil + Water");
            else if (pcodeCase == 34)
                retstr.AssignString("Water / Gas");

            return new ClaString(retstr);
        }
    }
}
