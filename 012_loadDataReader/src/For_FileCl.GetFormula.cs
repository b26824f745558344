/*
 * Builds the formula text for the current For_File record. Along the way it registers pools and
 * tranche tables with par and adds entries to RFSumQ. GetFormula first checks the product code and
 * curve types, then returns a fixed ratio formula for product codes 11 and 8. For other codes it
 * takes the text from NumFormToBigStr and rewrites it in a fixed order: the scale placeholder,
 * INITBALPOOL, the RFSum flag, TRANCHEFACTOR, Compare, and finally the curve subtraction check.
 * State is shared through instance fields such as HasInitBP, RFSum, ScalefactorValue and
 * CurveSubtraction, the global tfvars array, and par.
 */
using System;
using Clarion;
using PRIVARA;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;
using System.Text.RegularExpressions;

namespace loadDataReader
{
    public partial class For_FileCl : claTableClass
    {
        /// <summary>
        /// Returns the formula for the current record with trailing spaces clipped. The result is
        /// NONE when the record is gated out, when NumForGCount is below zero, when the formula was
        /// turned into a pool registration or an RFSumQ entry, or when the text is blank.
        /// </summary>
        [NonProc]
        public ClaString GetFormula(bool tempform)
        {
            ClaString GetFormula = new ClaString((int) 0);
            ClaString strin = new ClaString((int) 0);
            int lpos = 0;
            int len = 0;
            int pos1 = 0;
            int i = 0;
            int j = 0;
            ClaString row = new ClaString((int) 0);
            int qq = 0;
            int k = 0;
            ClaString name = new ClaString((int) 0);
            int qi = 0;
            int floor = 0;
            int floorOld = 0;
            int top = 0;
            int paycalc = 0;
            bool initbp = false;
            ClaString fldname = new ClaString((int) 0);
            int scaleType = 0;
            ClaString tmpGetFormula = new ClaString((int) 0);
            // NONE is the result of every early exit until a real formula is assigned.
            GetFormula.AssignString("NONE");
            // Permanent formulas go ahead for product codes 11901 and up, or for records whose
            // curve or history type is 6 (formula). Temporary formulas skip this check.
            if (!tempform)
            {
                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode < 11901 &&
                    GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeCurve != 6 &&
                    GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.TypeHist != 6)
                {
                    return new ClaString(GetFormula, (int) 0);
                }
            }

            // These flags and the tfvars array are cleared before the formula is built, so the
            // checks after NumFormToBigStr only see values set during this call.
            initbp = false;
            RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_tfvars);
            HasInitBP = false;
            RFSum = false;
            // With a count of -1 or less, nothing is built and the method returns NONE.
            if (NumForGCount > (int) (-1))
            {
                try
                {
                    {
                        // ScalefactorValue is reset before NumFormToBigStr runs, so a positive
                        // value below can only come from this call.
                        ScalefactorValue = 0;
                        scaleType = 0;
                        if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 11)
                        {
                            GetFormula.AssignString(
                                "100 * Water / (Oil + Water)");
                            return new ClaString(GetFormula, (int) 0);
                        }

                        if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode == 8)
                        {
                            GetFormula.AssignString(
                                "100 * Oil / (Oil + Water)");
                            return new ClaString(GetFormula, (int) 0);
                        }

                        GetFormula.AssignString(NumFormToBigStr());
                        
              // For permanent formulas with a positive scale factor, the _yyy_ placeholder is
              // removed. Division by it gives scaleType 3 and multiplication by it gives scaleType
              // 1, and if both appear, 1 wins because it is checked second. For example, "Oil /
              // _yyy_" becomes "Oil" with scaleType 3, while "_yyy_ * Gas" becomes "Gas" with
              // scaleType 1.
              if (ScalefactorValue > 0 && tempform == false)
              {
                tmpGetFormula.AssignString(GetFormula);

                GetFormula.AssignString(
                  Regex.Replace(
                    GetFormula,
                    "/ _yyy_",
                    ""));
                if (tmpGetFormula.StringNotEqual(GetFormula))
                {
                  scaleType = 3;
                  tmpGetFormula.AssignString(GetFormula);
                }
                tmpGetFormula.AssignString(GetFormula);
                GetFormula.AssignString(
                  Regex.Replace(
                    GetFormula,
                    "_yyy_ \\*",
                    ""));
                GetFormula.AssignString(
                  Regex.Replace(
                    GetFormula,
                    "\\* _yyy_",
                    ""));
                if (tmpGetFormula.StringNotEqual(GetFormula))
                {
                  scaleType = 1;
                  tmpGetFormula.AssignString(GetFormula);
                }

                // process calculation of 1/Scalefactor
                SetScaleProjection(
                  GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode,
                  scaleType,
                  ScalefactorValue);

                // Any _yyy_ left after the operator forms are removed, for example a placeholder
                // with no neighbouring space, becomes the literal 1.
                GetFormula.AssignString(
                  Regex.Replace(
                    GetFormula,
                    "_yyy_",
                    "1"));
              }


                        // StringPos positions are 1-based while Substring takes a 0-based start,
                        // so lpos - 1 + 12 is the first character after "INITBALPOOL(". The first
                        // argument is kept both as text (fldname) and as a number (qq), and the
                        // second argument becomes i.
                        if (HasInitBP)
                        {
                            pos1 = GetFormula.Length;
                            lpos = GetFormula.StringPos("INITBALPOOL(",(true));
                            strin.AssignString(GetFormula.Substring(lpos - 1 + 12, pos1 - lpos - 12 + 1));
                            len = strin.StringPos(",",(false));
                            row.AssignString(strin.Substring((int) 0, len - 1));
                            fldname.AssignString(row);
                            qq = (int) RTLSupport.CastStringToLong(row);
                            pos1 = strin.Length;
                            strin.AssignString(strin.Substring(len, pos1 - len));
                            len = strin.StringPos(",",(false));
                            row.AssignString(strin.Substring((int) 0, len - 1));

                            i = (int) GetValFromStr(row);
                            pos1 = strin.Length;
                            strin.AssignString(strin.Substring(len, pos1 - len));
                            len = strin.StringPos(",",(false));
                            // A further comma after the second argument selects the depreciation
                            // form. The third argument becomes j and the fourth is read but its
                            // value is not kept. The last argument, ending at the next comma or
                            // closing parenthesis, becomes k.
                            if ((int) len > 0)
                            {
                                initbp = true;
                                row.AssignString(strin.Substring((int) 0, len - 1));

                                j = (int) GetValFromStr(row);
                                pos1 = strin.Length;
                                strin.AssignString(strin.Substring(len, pos1 - len));
                                len = strin.StringPos(",",(false));
                                row.AssignString(strin.Substring((int) 0, len - 1));

                                GetValFromStr(row);
                                pos1 = strin.Length;
                                strin.AssignString(strin.Substring(len, pos1 - len));
                            }

                            len = strin.StringPos(",|)",(false));
                            row.AssignString(strin.Substring((int) 0, len - 1));
                            k = (int) GetValFromStr(row);
                            // For example, "INITBALPOOL(5,2,7)" has no comma after 2, so it
                            // reaches SetBalancePool with qq 5, fldname "5", i from "2" and k from
                            // "7".
                            if ((initbp))
                            {
                                par.SetDeprPool(qq, fldname, i,j ,CurLease,k);
                            }
                            else
                            {
                                par.SetBalancePool(qq, fldname, i, k,CurLease);
                            }

                            // Once the pool is registered, no formula is returned for this record.
                            GetFormula.AssignString("NONE");
                        }

                        // The product name is looked up by CurFormProd through key 1, and an
                        // RFSumQ entry is added only when that lookup succeeds. The result is NONE
                        // either way.
                        if (RFSum)
                        {
                            RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_ProductNameQ.__GetRecord());
                            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = CurFormProd;
                            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 1 });
                            if (!(RTLProcs.ERRORCODE() != 0))
                            {
                                __CLA_CVar_RFSumQ.__CLA_RECORD.LseId = CurLease;
                                __CLA_CVar_RFSumQ.__CLA_RECORD.pcode = CurFormProd;
                                __CLA_CVar_RFSumQ.__CLA_RECORD.label.AssignString(GlobalFileDefine
                                    .__CLA_CVar_ProductNameQ
                                    .__CLA_RECORD.ShowDescr);
                                RTLProcs.ADD(__CLA_CVar_RFSumQ);
                            }

                            GetFormula.AssignString("NONE");
                        }

                        //* TRANCHES
                        lpos = GetFormula.StringPos("TRANCHEFACTOR(",(true));
                        // lpos + 13 is the 0-based index just after "TRANCHEFACTOR(". floor marks
                        // the call's closing parenthesis, and when a ")" appears before the first
                        // comma, the search restarts after that comma.
                        if ((int) lpos > 0)
                        {
                            pos1 = GetFormula.Length;
                            lpos = GetFormula.StringPos("TRANCHEFACTOR(",(true));
                            strin.AssignString(GetFormula.Substring(lpos + 13, pos1 - lpos - 13));
                            len = strin.StringPos(",",(false));
                            floor = strin.StringPos(")",(false));
                            if ((int) floor < len)
                            {
                                pos1 = strin.Length;
                                floor = len + strin.Substring(len, pos1 - len).StringPos(")",(false));
                                pos1 = strin.Length;
                            }

                            row.AssignString(strin.Substring((int) 0, len - 1));
                            name.AssignString(row);
                            qi = 0;
                            // Reads up to five level/rate pairs into tfvars slots 0 to 4 and stops
                            // after the pair whose rate ends at a closing parenthesis. Tracing
                            // "Oil,10,0.5,20,0.3)": the name is Oil, slot 0 is 10/0.5, slot 1 is
                            // 20/0.3, and qi ends at 2.
                            while (qi <= (int) 4)
                            {
                                pos1 = strin.Length;
                                strin.AssignString(strin.Substring(len, pos1 - len));
                                len = strin.StringPos(",",(false));
                                row.AssignString(strin.Substring((int) 0, len - 1));
                                GlobalFileDefine.__CLA_CVar_tfvars[qi].level = (double) GetValFromStr(row);
                                pos1 = strin.Length;
                                strin.AssignString(strin.Substring(len, pos1 - len));
                                len = strin.StringPos(",|)",(false));
                                top = strin.StringPos(")",(false));
                                row.AssignString(strin.Substring((int) 0, len - 1));
                                GlobalFileDefine.__CLA_CVar_tfvars[qi].rate = (double) GetValFromStr(row);
                                ++qi;
                                if (len == (int) top)
                                {
                                    break;
                                }
                            }


                            // The number of pairs read is passed to SetTranche under a name built
                            // from the lease id and product code, for example tr12_1. SetTranche's
                            // return value is not used afterwards.
                            floorOld = qi;
                            pos1 = GetFormula.Length;

                            fldname.AssignString("tr" + GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID.ToString() + "_" +  GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode.ToString());
                            paycalc = par.SetTranche(fldname,  floorOld,CurLease);

                            // The text through "TRANCHEFACTOR(" is kept, the arguments are
                            // replaced by the tranche name and the first argument, and the tail is
                            // resumed at the closing parenthesis. Tracing the example above with
                            // lease 12 and product 1 gives "TRANCHEFACTOR(tr12_1,Oil)".
                            GetFormula.AssignString(GetFormula.Substring( (int)0, lpos + 13 ) + fldname + "," + name + GetFormula.Substring( lpos+12+floor, pos1-lpos-12-floor ));
                        }

                        // lpos + 7 skips "Compare(". The first argument becomes the left side of "
                        // = ". Everything up to the first ")" becomes the right side, and the text
                        // from the comma after the second argument onward is appended.
                        lpos = GetFormula.StringPos("Compare(",(true));
                        if ((int) lpos > 0)
                        {
                            pos1 = GetFormula.Length;
                            lpos = GetFormula.StringPos("Compare(",(true));
                            strin.AssignString(GetFormula.Substring(lpos + 7, pos1 - lpos - 7));
                            len = strin.StringPos(",",(false));
                            row.AssignString(strin.Substring((int) 0, len - 1));
                            fldname.AssignString(row);
                            pos1 = strin.Length;
                            strin.AssignString(strin.Substring(len, pos1 - len));
                            len = strin.StringPos(")",(false));
                            row.AssignString(strin.Substring((int) 0, len - 1));
                            len = strin.StringPos(",",(false));
                            pos1 = strin.Length;
                            strin.AssignString(strin.Substring(len - 1, pos1 - len + 1));
                            GetFormula.AssignString(GetFormula.Substring((int) 0, lpos - 1) + fldname + " = " + row +
                                                    strin);
                        }

                        // A formula that is empty after clipping is reported as NONE.
                        if (RTLSupport.StringEqual(RTLProcs.CLIP(GetFormula), ""))
                        {
                            GetFormula.AssignString("NONE");
                        }

                        // CurveSubtraction is only set while it is still 0, so the first match
                        // stays. It becomes 1 for product 1 when both GAS1 and GAS2 appear, and 2
                        // for product 2 when both OIL1 and OIL2 appear.
                        if ((int) CurveSubtraction == 0)
                        {
                            if (CurFormProd == (int) 1 && RTLProcs.INSTRING("GAS1",RTLProcs.CLIP(GetFormula),(int) 1,(int)1) > 0 &&
                                RTLProcs.INSTRING("GAS2",RTLProcs.CLIP(GetFormula),(int) 1,(int)1) > 0)
                            {
                                CurveSubtraction = (int) 1;
                            }

                            if (CurFormProd == (int) 2 && RTLProcs.INSTRING("OIL1",RTLProcs.CLIP(GetFormula),(int) 1,(int)1) > 0 &&
                                RTLProcs.INSTRING("OIL2",RTLProcs.CLIP(GetFormula),(int) 1,(int)1) > 0)
                            {
                                CurveSubtraction = (int) 2;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // After a failure the method returns whatever GetFormula held at that point,
                    // which may be a partly rewritten formula.
                    strin.AssignString((ex.InnerException ?? ex).ToString());
                }
            }

            return new ClaString(new ClaString(RTLProcs.CLIP(GetFormula), (int) 0), (int) 0);
        }
    }
}
