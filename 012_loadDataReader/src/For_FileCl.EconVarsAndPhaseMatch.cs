/*
 * Maps economic variable names to numeric codes, evaluates multiplier chains stored in the shared
 * NumForG formula array, picks a solve-for code from bit flags and curve type, and assigns a phase
 * configuration to each archive of a case. ConvertFormulaFromBigToNumForm clears NumForG before
 * passing the formula string to SortFormula, and GetFormMultVal reads entries of that same array.
 * doPhase reads the product queue CaseProductQueue and the queues ArcQueue, indq, ModPhaseQ and
 * PhaseProd. It writes its choice to casephaseq and to the CasePhase table, then frees
 * CaseProductQueue. The remaining methods walk CashTempQ and SchedExpQ record by record.
 */
#region Usings
using System;

using Clarion;
#endregion


namespace loadDataReader
{
    public partial class For_FileCl : claTableClass
    {
        #region MethodCodeSection
        /// <summary>
        /// Turns an economic variable name into its numeric value-type code through a fixed chain
        /// of exact string tests. The first test that matches decides the result, and a name that
        /// matches none returns 0. Two different names never share a code in this chain, so the
        /// order of the tests does not change the result.
        /// </summary>
        [NonProc]
        public long GetProdValTypeFromEconVar([ClaType(EClaType.String), ParamType(EParamType.Value)] ClaString __CLA_VarName__CLA_ID_44)
        {
            ClaString VarName = new ClaString(__CLA_VarName__CLA_ID_44);

            long RetValue = 0;
            // The name is left-aligned, then trailing blanks are clipped, then it is uppercased
            // before any comparison. For example, "  price " becomes "PRICE" and returns 1, and "
            // RoyNet" becomes "ROYNET" and returns 89.
            var strTemp = RTLProcs.UPPER(RTLProcs.CLIP(RTLProcs.LEFT(VarName)));

            if (strTemp == "PRESHRGRS")
            {
                RetValue = 33;
            }
            else if (strTemp == "SHRGRS")
            {
                RetValue = 34;
            }
            else if (strTemp == "NET")
            {
                RetValue = 35;
            }
            else if (strTemp == "MONTHLY")
            {
                RetValue = 37;
            }
            else if (strTemp == "ANNUAL")
            {
                RetValue = 38;
            }
            else if (strTemp == "GROSSTECHEUR")
            {
                RetValue = 76;
            }
            else if (strTemp == "PRESHRWI")
            {
                RetValue = 39;
            }
            else if (strTemp == "SHRWI")
            {
                RetValue = 40;
            }
            else if (strTemp == "PRICE")
            {
                RetValue = 1;
            }
            else if (strTemp == "REVNET")
            {
                RetValue = 41;
            }
            else if (strTemp == "REVGRS")
            {
                RetValue = 42;
            }
            else if (strTemp == "OPCOSTGRS")
            {
                RetValue = 43;
            }
            else if (strTemp == "OPCOSTNET")
            {
                RetValue = 44;
            }
            else if (strTemp == "TRNCOSTGRS")
            {
                RetValue = 45;
            }
            else if (strTemp == "TRNCOSTNET")
            {
                RetValue = 46;
            }
            else if (strTemp == "OTHCOSTGRS")
            {
                RetValue = 47;
            }
            else if (strTemp == "OTHCOSTNET")
            {
                RetValue = 48;
            }
            else if (strTemp == "ROYGRS")
            {
                RetValue = 88;
            }
            else if (strTemp == "ROYNET")
            {
                RetValue = 89;
            }
            else if (strTemp == "STTAXGRS")
            {
                RetValue = 49;
            }
            else if (strTemp == "STTAXNET")
            {
                RetValue = 50;
            }
            else if (strTemp == "LOCTAXGRS")
            {
                RetValue = 51;
            }
            else if (strTemp == "LOCTAXNET")
            {
                RetValue = 52;
            }
            else if (strTemp == "FEDTAXGRS")
            {
                RetValue = 79;
            }
            else if (strTemp == "FEDTAXNET")
            {
                RetValue = 80;
            }
            else if (strTemp == "DEPLGRS")
            {
                RetValue = 90;
            }
            else if (strTemp == "DEPLNET")
            {
                RetValue = 91;
            }
            else if (strTemp == "DEPRGRS")
            {
                RetValue = 92;
            }
            else if (strTemp == "DEPRNET")
            {
                RetValue = 93;
            }
            else if (strTemp == "TAXGRS")
            {
                RetValue = 64;
            }
            else if (strTemp == "TAXNET")
            {
                RetValue = 65;
            }
            else if (strTemp == "OPCOSTRATE")
            {
                RetValue = 5;
            }
            else if (strTemp == "TRNCOSTRATE")
            {
                RetValue = 6;
            }
            else if (strTemp == "OTHCOSTRATE")
            {
                RetValue = 8;
            }
            else if (strTemp == "WELLCOSTRATE")
            {
                RetValue = 3;
            }
            else if (strTemp == "WELLCOSTGRS")
            {
                RetValue = 55;
            }
            else if (strTemp == "WELLCOSTNET")
            {
                RetValue = 56;
            }
            else if (strTemp == "FIXCOSTRATE")
            {
                RetValue = 4;
            }
            else if (strTemp == "FIXCOSTGRS")
            {
                RetValue = 53;
            }
            else if (strTemp == "FIXCOSTNET")
            {
                RetValue = 54;
            }
            else if (strTemp == "COSTGRS")
            {
                RetValue = 62;
            }
            else if (strTemp == "COSTNET")
            {
                RetValue = 63;
            }
            else if (strTemp == "INVMONTHGRS")
            {
                RetValue = 66;
            }
            else if (strTemp == "INVFIRSTDATE")
            {
                RetValue = 107;
            }
            else if (strTemp == "INVMONTHNET")
            {
                RetValue = 68;
            }
            else if (strTemp == "INVYEARGRS")
            {
                RetValue = 84;
            }
            else if (strTemp == "INVYEARNET")
            {
                RetValue = 85;
            }
            else if (strTemp == "INVCUMGRS")
            {
                RetValue = 67;
            }
            else if (strTemp == "INVCUMNET")
            {
                RetValue = 69;
            }
            else if (strTemp == "DEPRMONTHGRS")
            {
                RetValue = 70;
            }
            else if (strTemp == "DEPRMONTHNET")
            {
                RetValue = 72;
            }
            else if (strTemp == "DEPRYEARGRS")
            {
                RetValue = 86;
            }
            else if (strTemp == "DEPRYEARNET")
            {
                RetValue = 87;
            }
            else if (strTemp == "DEPRCUMGRS")
            {
                RetValue = 71;
            }
            else if (strTemp == "DEPRCUMNET")
            {
                RetValue = 73;
            }
            else if (strTemp == "NONCASH")
            {
                RetValue = 58;
            }
            else if (strTemp == "CUM")
            {
                RetValue = 60;
            }
            else if (strTemp == "PRIOR")
            {
                RetValue = 61;
            }
            else if (strTemp == "PARTNER")
            {
                RetValue = 77;
            }
            else if (strTemp == "ARCHIVE")
            {
                RetValue = 78;
            }
            else if (strTemp == "QUARTERLY")
            {
                RetValue = 81;
            }
            else if (strTemp == "GROSSTECHREM")
            {
                RetValue = 108;
            }
            else if (strTemp == "GROSSECLREM")
            {
                RetValue = 109;
            }
            else if (strTemp == "QUARTERLYSHR")
            {
                RetValue = 82;
            }
            else if (strTemp == "GRAVITY")
            {
                RetValue = 95;
            }
            else if (strTemp == "PRODNAME")
            {
                RetValue = 96;
            }
            else if (strTemp == "CALCINVMONTHGRS")
            {
                RetValue = 97;
            }
            else if (strTemp == "CALCINVMONTHNET")
            {
                RetValue = 98;
            }
            else if (strTemp == "CALCDEPRMONTHGRS")
            {
                RetValue = 99;
            }
            else if (strTemp == "CALCDEPRMONTHNET")
            {
                RetValue = 100;
            }
            else if (strTemp == "CALCDEPRYEARGRS")
            {
                RetValue = 110;
            }
            else if (strTemp == "CALCDEPRYEARNET")
            {
                RetValue = 111;
            }
            else if (strTemp == "CALCINVCUMGRS")
            {
                RetValue = 101;
            }
            else if (strTemp == "CALCINVCUMNET")
            {
                RetValue = 102;
            }
            else if (strTemp == "CALCDEPRCUMGRS")
            {
                RetValue = 103;
            }
            else if (strTemp == "CALCDEPRCUMNET")
            {
                RetValue = 104;
            }
            else if (strTemp == "RINGFENCEGLOBAL")
            {
                RetValue = 105;
            }
            else if (strTemp == "INVASOFTOECL")
            {
                RetValue = 106;
            }
            else
            {
                // Any name outside the list, including one with a space inside it, falls through
                // to 0, which is the same value RetValue already held.
                RetValue = 0;
            }

            return RetValue;
        }
        [NonProc]
        private double GetFormMultVal(int I)
        {
            double RetValue = 0;
            double X0 = 0;
            bool B0 = false;

            RetValue = 1;

            // The recursion stops here, because from index 98 onward the method returns 1 without
            // reading NumForG.
            if (I >= 98)
            {
                return RetValue;
            }
            B0 = false;
            // An entry that is not a multiply or divide operator ends the chain with the neutral
            // value 1, so the caller's product is left as it was.
            if (__CLA_CVar_NumForG[I].ValueType == 3)
            {
                if (__CLA_CVar_NumForG[I].Action == 1 || __CLA_CVar_NumForG[I].Action == 4)
                {
                    if (__CLA_CVar_NumForG[I].Action == 4)
                    {
                        B0 = true;
                    }
                    // If the operand after the operator is not of ValueType 1, the term keeps the
                    // value 1. A divide term with such an operand also gives 1, since 1/1 is 1.
                    if (__CLA_CVar_NumForG[I + 1].ValueType == 1)
                    {
                        RetValue = __CLA_CVar_NumForG[I + 1].ValueReal;
                    }
                    if (B0)
                    {
                        // A zero divisor is not inverted, so a divide term with operand 0
                        // contributes 0 and the whole product becomes 0.
                        if (RetValue != 0)
                        {
                            RetValue = 1 / RetValue;
                        }
                    }
                    // The rest of the chain starts two entries later, just past this operator and
                    // its operand. A result of exactly 1 is skipped, since multiplying by it would
                    // change nothing.
                    X0 = GetFormMultVal(I + 2);
                    if (X0 != 1)
                    {
                        RetValue = RetValue * X0;
                    }
                }
            }
            return RetValue;
        }
        /// <summary>
        /// Returns a solve-for code. The code comes from BitVal when that is nonzero; otherwise a
        /// default is chosen from CurveType, StreamType and EURCheck.
        /// </summary>
        [NonProc]
        public int GetSolveFor(double BitVal, int CurveType, int StreamType, int EURCheck)
        {
            long J = 0;
            // The cast truncates toward zero, so a BitVal of 2.9 gives J = 2 and 0.7 gives J = 0.
            J = (long)BitVal;
            // When bit value 2 is set, 2 is added, which clears that bit and carries into the next
            // bit. For example, 2 becomes 4, 3 becomes 5 and 6 becomes 8, while 1, 4 and 5 pass
            // unchanged. J is nonzero after the addition, so the defaults below are never applied
            // in this case.
            if (((int)J & 2) != 0)
            {
                J += 2;
            }
            // Defaults apply only when the truncated BitVal is 0, for example any BitVal between
            // -1 and 1 exclusive.
            if (J == 0)
            {
                // Curve types 0 and 3 give 48 for stream type 1 and 32 otherwise. Type 4 gives 36
                // when EURCheck is nonzero and 32 otherwise. Types 9 and 10 give 32. Any other
                // curve type leaves the result at 0.
                switch (CurveType)
                {
                    case 3:
                        {
                            if (StreamType == 1)
                            {
                                J = 48;
                            }
                            else
                            {
                                J = 32;
                            }
                            break;
                        }
                    case 0:
                        {
                            if (StreamType == 1)
                            {
                                J = 48;
                            }
                            else
                            {
                                J = 32;
                            }
                            break;
                        }
                    case 4:
                        {
                            if (EURCheck != 0)
                            {
                                J = 36;
                            }
                            else
                            {
                                J = 32;
                            }
                            break;
                        }
                    case 9:
                        {
                            J = 32;
                            break;
                        }
                    case 10:
                        {
                            J = 32;
                            break;
                        }
                }
            }
            return (int)J;
        }
        /// <summary>
        /// Rebuilds the shared NumForG array from a formula string for product code PCode.
        /// </summary>
        [NonProc]
        public void ConvertFormulaFromBigToNumForm(int PCode, [ClaType(EClaType.String), ParamType(EParamType.Value)] ClaString __CLA_BigStr__CLA_ID_45)
        {
            ClaString BigStr = new ClaString(__CLA_BigStr__CLA_ID_45);
            // The array is cleared first so that no entries from an earlier formula remain.
            // GetFormMultVal reads operator and operand entries from this array, so stale entries
            // could otherwise join a chain.
            RTLProcs.CLEAR(__CLA_CVar_NumForG);
            SortFormula(BigStr, PCode);
        }
        /// <summary>
        /// For each archive of the case that has queued products, this method chooses a phase
        /// configuration id and records it in casephaseq and CasePhase. It then calls
        /// AddProductsToPhaseConfig for that archive. An existing phase from ModPhaseQ is reused
        /// when every product it lists agrees with the queued products. Otherwise fixed ids, or a
        /// newly created config, are used.
        /// </summary>
        [NonProc]
        public void doPhase()
        {
            bool InProdAll = false;
            int PhaseId = 0;
            int FoundPhaseConfigId = 0;
            int CntPhase = 0;
            int A1 = 0;
            int I1 = 0;
            int A2 = 0;
            int I2 = 0;
            int CntProd = 0;
            int LseId = 0;
            long SEq = 0;
            ClaString Q = new ClaString();
            int MajPhase = 0;
            ClaString NewLabel = new ClaString();
            ClaString TempLabel = new ClaString();
            // Nothing is done and nothing is logged when no products are queued.
            if (RTLProcs.RECORDS(__CLA_CVar_CaseProductQueue) == 0)
            {
                return;
            }
            // The counters and the timing log are kept on par. The matching LogTimeCum call with
            // false is at the end of the method.
            par.Count1 = par.Count1 + 1;
            par.LogTimeCum(new ClaString("DoPhase"), true);
            CntProd = 0;
            // SEq is compared with ModPhaseQ.Attr to tell apart the phase rows used for case type
            // 2 from all other rows.
            SEq = 2;
            // The lse_id of the first queued product is used as the lease id for every archive in
            // this run.
            RTLProcs.GET(__CLA_CVar_CaseProductQueue, 1);
            LseId = __CLA_CVar_CaseProductQueue.__CLA_RECORD.lse_id;
            // A true result from GetLseData ends the method here. This exit comes after the
            // opening LogTimeCum, so the closing timer call and the FREE of the product queue are
            // not reached.
            if (par.GetLseData(__CLA_CVar_CaseProductQueue.__CLA_RECORD.lse_id))
            {
                return;
            }
            // CurveSubtraction values 1 and 2 are replaced by 999, and any other value is kept.
            if (CurveSubtraction > 0 && CurveSubtraction < 3)
            {
                CurveSubtraction = 999;
            }
            // FoundPhaseConfigId is set to 0 here once, not once per archive. It is zeroed again
            // only when a ModPhaseQ row passes the match tests below. If no row passes for an
            // archive, the id left by the previous archive stays, and the fallback block is
            // skipped.
            FoundPhaseConfigId = 0;
            InProdAll = false;
            A1 = -999;
            CntPhase = 0;
            I1 = 1;
            // Walks the archives by position, and a read error ends the walk.
            while ((I1 <= RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ArcQueue)))
            {
                // The major phase is reloaded for each archive, so the gas/oil switch made for one
                // archive does not carry over to the next one.
                MajPhase = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase;
                par.Count2 = par.Count2 + 1;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ArcQueue, I1);
                if (RTLProcs.ERRORCODE() != 0)
                {
                    break;
                }
                // Archive ids below -2 are skipped, except -999. The id -999 is included because it passes this
                // test, and it then stands for the current archive sequence.
                if (GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId >= -2 || GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId == -999)
                {
                    A2 = GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId;
                    if (GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.ArcId == -999)
                    {
                        A2 = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq;
                    }
                    // Setting ArcSeq and doing a keyed GET tests whether any product is queued for
                    // this archive. If none is found, the archive gets no casephaseq row and no
                    // AddProductsToPhaseConfig call.
                    __CLA_CVar_CaseProductQueue.__CLA_RECORD.ArcSeq = A2;
                    RTLProcs.GET(__CLA_CVar_CaseProductQueue, new int[] { 3 });
                    if (RTLProcs.ERRORCODE() == 0)
                    {
                        __CLA_CVar_indq.__CLA_RECORD.arcseq = A2;
                        // The indq entry for this archive is looked up. If it is missing, a
                        // cleared entry holding only arcseq is added, so the tests below read
                        // zeros for its other fields.
                        RTLProcs.GET(__CLA_CVar_indq, new int[] { 1 });
                        if (RTLProcs.ERRORCODE() != 0)
                        {
                            RTLProcs.CLEAR(__CLA_CVar_indq.__GetRecord());
                            __CLA_CVar_indq.__CLA_RECORD.arcseq = A2;
                            RTLProcs.ADD(__CLA_CVar_indq);
                        }
                        // The two switches run in order, and the second one sees the result of the
                        // first. For example, with MajPhase 1, gaspr 0, gorcp 2, oilpr 0 and yldcp
                        // 1, the first switch changes it to 2 and the second changes it back to 1.
                        if (MajPhase == 1 && __CLA_CVar_indq.__CLA_RECORD.gaspr == 0 && __CLA_CVar_indq.__CLA_RECORD.gorcp == 2)
                        {
                            MajPhase = 2;
                        }
                        if (MajPhase == 2 && __CLA_CVar_indq.__CLA_RECORD.oilpr == 0 && __CLA_CVar_indq.__CLA_RECORD.yldcp == 1)
                        {
                            MajPhase = 1;
                        }
                        // The per-archive search state is reset: A1 holds the candidate phase id,
                        // and CntPhase counts the products found in PhaseProd for that phase.
                        InProdAll = false;
                        A1 = 0;
                        CntProd = 0;
                        CntPhase = 0;
                        I2 = 1;
                        // Scans the ModPhaseQ rows in queue order.
                        while ((I2 <= RTLProcs.RECORDS(__CLA_CVar_ModPhaseQ)))
                        {
                            RTLProcs.GET(__CLA_CVar_ModPhaseQ, I2);
                            if (RTLProcs.ERRORCODE() != 0)
                            {
                                break;
                            }
                            PhaseId = __CLA_CVar_ModPhaseQ.__CLA_RECORD.phaseid;
                            // When the phase id changes and the previous candidate phase matched
                            // with more than one product, the scan stops so that this candidate is
                            // kept.
                            if (PhaseId != A1)
                            {
                                if (InProdAll)
                                {
                                    if (A1 > 0)
                                    {
                                        if (CntPhase > 1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            
                            
                            
                            // A waterflood lease takes phase 9 on the first ModPhaseQ row.
                            // CntPhase is set to 5 so that the acceptance test after the loop
                            // passes. If ModPhaseQ is empty, the fallback below still gives 9,
                            // unless the case type is 2.
                            if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.Waterflood)
                            {
                                A1 = 9;
                                CntPhase = 5;
                                InProdAll = true;
                                break;
                            }
                            if (MajPhase == __CLA_CVar_ModPhaseQ.__CLA_RECORD.MajorPhaseId)
                            {
                                // Taken together, these two tests require Attr to equal SEq (2)
                                // when CaseType is 2, and to differ from it for any other case
                                // type. For example, CaseType 1 with Attr 2 passes the first test
                                // and fails the second.
                                if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseType != 2 || __CLA_CVar_ModPhaseQ.__CLA_RECORD.Attr == SEq)
                                {
                                    if (__CLA_CVar_ModPhaseQ.__CLA_RECORD.Attr != SEq || GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseType == 2)
                                    {
                                        InProdAll = true;
                                        FoundPhaseConfigId = 0;
                                        // CntProd keeps the largest product count seen for earlier
                                        // candidates before CntPhase restarts for this row.
                                        if (CntPhase > CntProd)
                                        {
                                            CntProd = CntPhase;
                                        }
                                        CntPhase = 0;
                                        A1 = PhaseId;

                                        // Each product queued for this archive is checked against
                                        // this phase's PhaseProd row, looked up by phase id and
                                        // corporate product id. Reading by position moves the
                                        // current CaseProductQueue record.
                                        for (int ct = 1; ct <= RTLProcs.RECORDS(__CLA_CVar_CaseProductQueue); ct++)
                                        {
                                            par.Count3 = par.Count3 + 1;
                                            RTLProcs.GET(__CLA_CVar_CaseProductQueue, ct);
                                            if (RTLProcs.ERRORCODE() != 0)
                                            {
                                                break;
                                            }
                                            if (A2 == __CLA_CVar_CaseProductQueue.__CLA_RECORD.ArcSeq)
                                            {
                                                AdjustFromIndQ();
                                                GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigId = PhaseId;
                                                GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.CorpProdId = par.GetCorpProdId(__CLA_CVar_CaseProductQueue.__CLA_RECORD.Pcode);
                                                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PhaseProd, new int[]{
                                                    1,
                                                    2
                                                });
                                                if (RTLProcs.ERRORCODE() == 0)
                                                {
                                                    // Only products that have a PhaseProd row are
                                                    // counted. A product without a row neither counts
                                                    // nor rejects the phase.
                                                    CntPhase++;
                                                    // A different projection or history basis rejects
                                                    // this phase, and the remaining products are not
                                                    // checked.
                                                    if (GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.ProjBasis != __CLA_CVar_CaseProductQueue.__CLA_RECORD.ProjBasis || GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.HistBasis != __CLA_CVar_CaseProductQueue.__CLA_RECORD.HistBasis)
                                                    {
                                                        InProdAll = false;
                                                        break;
                                                    }
                                                    // For corporate products other than 6 and 9, with
                                                    // projection basis 3 or history basis 2, the binary
                                                    // formulas must match in length and content. The
                                                    // check is made only when both formulas are
                                                    // non-empty, so an empty one never rejects the
                                                    // phase.
                                                    if (GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.CorpProdId != 6 && GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.CorpProdId != 9)
                                                    {
                                                        if (GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.ProjBasis == 3 || GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.HistBasis == 2)
                                                        {
                                                            if (GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.BinForm != null && __CLA_CVar_CaseProductQueue.__CLA_RECORD.BinForm != null && GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.BinForm.Length > 0 && __CLA_CVar_CaseProductQueue.__CLA_RECORD.BinForm.Length > 0)
                                                            {
                                                                if (GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.BinForm.Length != __CLA_CVar_CaseProductQueue.__CLA_RECORD.BinForm.Length || RTLSupport.StringNotEqual(GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.BinForm, __CLA_CVar_CaseProductQueue.__CLA_RECORD.BinForm))
                                                                {
                                                                    InProdAll = false;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            I2++;
                            
                        }
                        // The last candidate is accepted only if all of its checked products
                        // agreed and at least two were found in PhaseProd. For example, a phase
                        // with a single matching product is not accepted.
                        if (InProdAll && A1 > 0 && CntPhase > 1)
                        {
                            FoundPhaseConfigId = A1;
                        }
                        // The fallbacks are tried in order: case type 2 gives 12, a waterflood
                        // lease gives 9, and otherwise the choice depends on how many products are
                        // queued for this archive.
                        if (FoundPhaseConfigId == 0)
                        {
                            if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseType == 2)
                            {
                                FoundPhaseConfigId = 12;
                            }
                            else if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.Waterflood)
                            {
                                FoundPhaseConfigId = 9;
                            }
                            else
                            {
                                CntProd = 0;
                                I2 = 1;
                                while (I2 <= RTLProcs.RECORDS(__CLA_CVar_CaseProductQueue))
                                {
                                    RTLProcs.GET(__CLA_CVar_CaseProductQueue, I2);
                                    if (RTLProcs.ERRORCODE() == 0)
                                    {
                                        if (__CLA_CVar_CaseProductQueue.__CLA_RECORD.ArcSeq == A2)
                                        {
                                            CntProd++;
                                        }
                                    }
                                    I2++;
                                }
                                // Zero or one product gives 7 for major phase 1 and 8 for any
                                // other major phase.
                                if (CntProd <= 1)
                                {
                                    if (MajPhase == 1)
                                    {
                                        FoundPhaseConfigId = 7;
                                    }
                                    else
                                    {
                                        FoundPhaseConfigId = 8;
                                    }
                                }
                                else
                                {
                                    // With several products, a new config is requested with the
                                    // major phase passed first. A result above 0 is logged as a
                                    // warning with the archive label. A result of zero or less is
                                    // stored as it is, with no warning.
                                    if (MajPhase == 1)
                                    {
                                        FoundPhaseConfigId = GetNewPhaseConfig(1, 2);
                                    }
                                    else
                                    {
                                        FoundPhaseConfigId = GetNewPhaseConfig(2, 1);
                                    }
                                    if (FoundPhaseConfigId > 0)
                                    {
                                        par.LogWarn(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString("New phase config created for archive " + (string)GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.label + " with PhaseConfigId of " + FoundPhaseConfigId));
                                    }
                                }
                            }
                        }
                        // For the current archive, an extra casephaseq row is also kept under
                        // arcid -999. It is added only when no row for this lease and -999 exists
                        // yet; an existing row is not changed.
                        if (A2 == GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CurArcSeq)
                        {
                            __CLA_CVar_casephaseq.__CLA_RECORD.lse_id = LseId;
                            __CLA_CVar_casephaseq.__CLA_RECORD.arcid = -999;
                            RTLProcs.GET(__CLA_CVar_casephaseq, new int[]{
                                1,
                                2
                            });
                            if (RTLProcs.ERRORCODE() != 0)
                            {
                                __CLA_CVar_casephaseq.__CLA_RECORD.PhaseConfigId = FoundPhaseConfigId;
                                __CLA_CVar_casephaseq.__CLA_RECORD.lse_id = LseId;
                                __CLA_CVar_casephaseq.__CLA_RECORD.arcid = -999;
                                RTLProcs.ADD(__CLA_CVar_casephaseq);
                                // The CasePhase row holds the case id from GetCaseCaseId, the
                                // archive id and the phase config id, in columns 0, 1 and 2.
                                var newRow = this.CasePhase.NewRow();
                                newRow[0] = par.GetCaseCaseId(LseId);
                                newRow[1] = -999;
                                newRow[2] = FoundPhaseConfigId;
                                CasePhase.Rows.Add(newRow);
                            }
                        }
                        // A row keyed by the archive's own sequence is added the same way, so the
                        // current archive ends up with two rows, one under -999 and one under A2.
                        __CLA_CVar_casephaseq.__CLA_RECORD.lse_id = LseId;
                        __CLA_CVar_casephaseq.__CLA_RECORD.arcid = A2;
                        RTLProcs.GET(__CLA_CVar_casephaseq, new int[]{
                            1,
                            2
                        });
                        if (RTLProcs.ERRORCODE() != 0)
                        {
                            __CLA_CVar_casephaseq.__CLA_RECORD.PhaseConfigId = FoundPhaseConfigId;
                            __CLA_CVar_casephaseq.__CLA_RECORD.lse_id = LseId;
                            __CLA_CVar_casephaseq.__CLA_RECORD.arcid = A2;
                            RTLProcs.ADD(__CLA_CVar_casephaseq);
                            var newRow = this.CasePhase.NewRow();
                            newRow[0] = par.GetCaseCaseId(LseId);
                            newRow[1] = A2;
                            newRow[2] = FoundPhaseConfigId;
                            CasePhase.Rows.Add(newRow);

                        }
                        // This call is made with the config id just found, even when a casephaseq
                        // row for this archive already existed with an earlier id.
                        AddProductsToPhaseConfig(A2, FoundPhaseConfigId, LseId);
                    }
                }
                I1++;
            }
            // After this, the product queue is empty, so another call returns at the first check
            // until products are queued again.
            RTLProcs.FREE(__CLA_CVar_CaseProductQueue);


            par.LogTimeCum(new ClaString("DoPhase"), false);
        }
        [NonProc]
        public void PhaseMatchSlow()
        {
        }
        /// <summary>
        /// Reads each CashTempQ record by position and returns at the first read error.
        /// </summary>
        [NonProc]
        public void ParseTempForms()
        {
            int I = 0;
            I = 1;
            while (I <= RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_CashTempQ))
            {
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CashTempQ, I);
                if (RTLProcs.ERRORCODE() != 0)
                {
                    return;
                }
                I++;
            }
        }
        /// <summary>
        /// Reads each SchedExpQ record by position. A read error ends the walk, and an exception
        /// adds an entry to UserErrorQ and the walk goes on.
        /// </summary>
        [NonProc]
        public void SchedExpFromProds()
        {
            int I = 0;
            I = 0;
            
            while ((I < RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_SchedExpQ)))
            {
                try
                {
                    I++;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_SchedExpQ, I);
                    if (RTLProcs.ERRORCODE() != 0)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    
                    // The error entry has case id 0, and its text carries whatever label the
                    // SchedExpQ buffer holds when the exception is caught.
                    GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                    GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Error deleting corp product " + (string)GlobalFileDefine.__CLA_CVar_SchedExpQ.__CLA_RECORD.label);
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
                }
            }
        }
        #endregion
    }
}
