/*
 * Turns a stored numeric formula, held as up to 100 typed segments in __CLA_CVar_NumForG, into one
 * text expression of at most 1000 characters, and sets up the in-memory DataTable layouts the
 * class works with. NumFormToBigStr walks the segments in order and writes numbers, variable
 * names, operators, functions, commas and line breaks at a running write position. It may replace
 * constants or unknown variables with text from SetFlatDeckProjection. While it runs it resets and
 * refills ProdsInForm and the pif queue with product ids, and it updates the shared fields
 * InBPForm, HasTF and ScalefactorValue. ReplaceRFSumCashTempQ rewrites RFSumQ labels inside a
 * formula string and then hands the result to ReplaceSchedExpStrings, while buildTable creates
 * fourteen tables and defines their columns.
 */
namespace loadDataReader {
    using System;
    using Clarion;

    public partial class For_FileCl : claTableClass 
    {
        #region Method Declarations

        /// <summary>
        /// Rewrites a formula string using the RFSumQ queue. Only queue entries whose LseId equals
        /// the TemplId of the record currently loaded in CashTempQ take part. Each matching entry's
        /// upper-cased label is replaced by the label followed by "[Child]". The result then goes
        /// through ReplaceSchedExpStrings.
        /// </summary>
        [NonProc]
        private ClaString ReplaceRFSumCashTempQ([ClaType(EClaType.String), ParamType(EParamType.Value)] ClaString __CLA_formstr__CLA_ID_30)
        {
            #region Local data
            ClaString formstr = new ClaString(__CLA_formstr__CLA_ID_30, false);
            ClaString intError = new ClaString(0);

            int i = 0;
            #endregion
            // Works on a clipped copy, so trailing padding from the fixed-length input is not
            // carried into the replacements.
            intError.AssignString(RTLProcs.CLIP(formstr));
            i = 0;
            // RECORDS is read again on every pass, and GET fetches entries by 1-based position, so
            // i runs from 1 up to the queue's record count.
            while (i < RTLProcs.RECORDS(__CLA_CVar_RFSumQ)) {
                i++;
                RTLProcs.GET(__CLA_CVar_RFSumQ, i);
                // Stops at the first failed read and keeps the replacements made so far.
                if (RTLSupport.CastNumToBool((double)(RTLProcs.ERRORCODE()))) {
                    break;
                }
                if (GlobalFileDefine.__CLA_CVar_CashTempQ.__CLA_RECORD.TemplId == __CLA_CVar_RFSumQ.__CLA_RECORD.LseId) {
                    // The whole working string is upper-cased again before each replacement. Text
                    // inserted on an earlier pass, such as "Oil[Child]", therefore becomes
                    // "OIL[CHILD]" when a later entry matches.
                    intError.AssignString(par.ReplaceString(new ClaString(RTLProcs.UPPER(intError)), new ClaString(RTLProcs.UPPER(__CLA_CVar_RFSumQ.__CLA_RECORD.label)), new ClaString((string)(__CLA_CVar_RFSumQ.__CLA_RECORD.label) + "[Child]"), 2));
                }
            }
            intError.AssignString(ReplaceSchedExpStrings(intError));
            return new ClaString(intError);
        }
        
        /// <summary>
        /// Returns its input with trailing spaces clipped and makes no other change, so "OIL + GAS
        /// " comes back as "OIL + GAS".
        /// </summary>
        [NonProc]
        private ClaString ReplaceSchedExpStrings([ParamType(EParamType.Value)] [ClaType(EClaType.String)] ClaString __CLA_formstr__CLA_ID_31)
        {
            #region Local data
            ClaString formstr = new ClaString(__CLA_formstr__CLA_ID_31, false);
            ClaString intError = new ClaString(0);
            #endregion
            intError.AssignString(RTLProcs.CLIP(formstr));
            return new ClaString(intError);
        }
        
        /// <summary>
        /// Creates fourteen named DataTables and adds typed columns to each through
        /// iAdo.buildTableSchema. Every call passes the table by ref and names the column type as a
        /// text such as "int", "string", "float" or "bigint".
        /// </summary>
        [NonProc]
        public void buildTable()
        {
            // Every call assigns new DataTable objects to these fields, so tables and rows held
            // from an earlier call are no longer referenced through them.
            this.CaseProjectionQualifier = new System.Data.DataTable("CaseProjectionQualifier");
            this.CaseProductProjection = new System.Data.DataTable("CaseProductProjection");
            this.CaseProductStream = new System.Data.DataTable("CaseProductStream");
            this.ModelProjection = new System.Data.DataTable("ModelProjection");
            this.ModelProjSchedSegment = new System.Data.DataTable("ModelProjSchedSegment");
            this.ModelProjDeckSegment = new System.Data.DataTable("ModelProjDeckSegment");
            this.ModelProjSegment = new System.Data.DataTable("ModelProjSegment");
            this.CaseProduct = new System.Data.DataTable("CaseProduct");
            this.CasePhase = new System.Data.DataTable("CasePhase");
            this.CaseBasis = new System.Data.DataTable("CaseBasis");
            this.MM_CorpStatVarCaseProjQualifier = new System.Data.DataTable("MM_CorpStatVarCaseProjQualifier");
            this.MM_CaseCashTemplate = new System.Data.DataTable("MM_CaseCashTemplate");
            this.SchedExp = new System.Data.DataTable("SchedExp");
            this.impconvprod = new System.Data.DataTable("impconvprod");

            // A table's columns are defined in the order of these calls. Column names such as
            // Lse_Id, Pcode and ArcSeq recur in several tables but belong to each table
            // separately.
            iAdo.buildTableSchema("CorpProductId", "int", ref this.SchedExp);
            iAdo.buildTableSchema("Label", "string", ref this.SchedExp);

            iAdo.buildTableSchema("lseid", "int", ref this.MM_CaseCashTemplate);
            iAdo.buildTableSchema("ScenId", "int", ref this.MM_CaseCashTemplate);
            iAdo.buildTableSchema("ModelCashtemplateId", "int", ref this.MM_CaseCashTemplate);

            iAdo.buildTableSchema("ModelProjDeckSegmentId", "int", ref this.ModelProjDeckSegment);
            iAdo.buildTableSchema("ModelProjSegmentId", "int", ref this.ModelProjDeckSegment);
            iAdo.buildTableSchema("Sequence", "int", ref this.ModelProjDeckSegment);
            iAdo.buildTableSchema("MonthOffset", "int", ref this.ModelProjDeckSegment);
            iAdo.buildTableSchema("ProductValue", "float", ref this.ModelProjDeckSegment);

            iAdo.buildTableSchema("Lse_Id", "int", ref this.CaseProduct);
            iAdo.buildTableSchema("Pcode", "int", ref this.CaseProduct);

            iAdo.buildTableSchema("CaseProjectionQualifierId", "int", ref this.CaseProjectionQualifier);
            iAdo.buildTableSchema("CaseCaseId", "int", ref this.CaseProjectionQualifier);
            iAdo.buildTableSchema("CorpQualifierId", "int", ref this.CaseProjectionQualifier);
            iAdo.buildTableSchema("ProjectionHasPrecedence", "int", ref this.CaseProjectionQualifier);
            iAdo.buildTableSchema("RecompletionOffset", "int", ref this.CaseProjectionQualifier);

            iAdo.buildTableSchema("Lse_Id", "int", ref this.ModelProjection);
            iAdo.buildTableSchema("Pcode", "int", ref this.ModelProjection);
            iAdo.buildTableSchema("ArcSeq", "int", ref this.ModelProjection);
            iAdo.buildTableSchema("Label", "string", ref this.ModelProjection);
            iAdo.buildTableSchema("CumXProductId", "int", ref this.ModelProjection);
            iAdo.buildTableSchema("StartDate", "int", ref this.ModelProjection);
            iAdo.buildTableSchema("BeginCum", "float", ref this.ModelProjection);
            iAdo.buildTableSchema("IsPublished", "int", ref this.ModelProjection);

            iAdo.buildTableSchema("Lse_Id", "int", ref this.CaseProductProjection);
            iAdo.buildTableSchema("Pcode", "int", ref this.CaseProductProjection);
            iAdo.buildTableSchema("ArcSeq", "int", ref this.CaseProductProjection);
            iAdo.buildTableSchema("ModeLabel", "string", ref this.CaseProductProjection);
            // StartDateOffset is declared "bigint", unlike the "int" offsets elsewhere.
            iAdo.buildTableSchema("StartDateOffset", "bigint", ref this.CaseProductProjection);
            iAdo.buildTableSchema("QiOffset", "float", ref this.CaseProductProjection);
            iAdo.buildTableSchema("BeginCumOffset", "float", ref this.CaseProductProjection);
            iAdo.buildTableSchema("LockMajorEUR", "int", ref this.CaseProductProjection);

            iAdo.buildTableSchema("ModelProjSchedSegmentId", "int", ref this.ModelProjSchedSegment);
            iAdo.buildTableSchema("ModelProjSegmentId", "int", ref this.ModelProjSchedSegment);
            iAdo.buildTableSchema("MonthOffset", "int", ref this.ModelProjSchedSegment);
            iAdo.buildTableSchema("ProdcutValueOffset", "int", ref this.ModelProjSchedSegment);

            iAdo.buildTableSchema("ModelNum", "int", ref this.ModelProjSegment);
            iAdo.buildTableSchema("Segment", "int", ref this.ModelProjSegment);
            iAdo.buildTableSchema("ModelLabel", "string", ref this.ModelProjSegment);
            iAdo.buildTableSchema("ProjectionType", "int", ref this.ModelProjSegment);
            iAdo.buildTableSchema("SegmentLength", "bigint", ref this.ModelProjSegment);
            iAdo.buildTableSchema("Qi", "float", ref this.ModelProjSegment);
            iAdo.buildTableSchema("Qf", "float", ref this.ModelProjSegment);
            iAdo.buildTableSchema("Decline", "float", ref this.ModelProjSegment);
            iAdo.buildTableSchema("BFactor", "float", ref this.ModelProjSegment);
            iAdo.buildTableSchema("SegmentCum", "float", ref this.ModelProjSegment);
            iAdo.buildTableSchema("DMin", "float", ref this.ModelProjSegment);
            iAdo.buildTableSchema("SolveFor", "int", ref this.ModelProjSegment);

            iAdo.buildTableSchema("Lse_Id", "int", ref this.CaseProductStream);
            iAdo.buildTableSchema("Pcode", "int", ref this.CaseProductStream);
            iAdo.buildTableSchema("CorpStreamId", "int", ref this.CaseProductStream);
            iAdo.buildTableSchema("AffectEcl", "int", ref this.CaseProductStream);
            iAdo.buildTableSchema("CombinedMode", "int", ref this.CaseProductStream);
            iAdo.buildTableSchema("ArcSeq", "int", ref this.CaseProductStream);

            iAdo.buildTableSchema("Lse_Id", "int", ref this.CasePhase);
            iAdo.buildTableSchema("arcid", "int", ref this.CasePhase);
            iAdo.buildTableSchema("ModelPhaseConfigurationId", "int", ref this.CasePhase);

            iAdo.buildTableSchema("CaseBasisId", "int", ref this.CaseBasis);
            iAdo.buildTableSchema("ProjectionBasis", "int", ref this.CaseBasis);
            iAdo.buildTableSchema("HistoryBasis", "int", ref this.CaseBasis);

            iAdo.buildTableSchema("LseId", "int", ref this.MM_CorpStatVarCaseProjQualifier);
            iAdo.buildTableSchema("ArcSeq", "int", ref this.MM_CorpStatVarCaseProjQualifier);
            iAdo.buildTableSchema("ModelDeckId", "int", ref this.MM_CorpStatVarCaseProjQualifier);
            iAdo.buildTableSchema("CorpStaticVariableId", "int", ref this.MM_CorpStatVarCaseProjQualifier);

            iAdo.buildTableSchema("caseid", "int", ref this.impconvprod);
            iAdo.buildTableSchema("CorpProductId", "int", ref this.impconvprod);
            iAdo.buildTableSchema("NUnitId", "int", ref this.impconvprod);
            iAdo.buildTableSchema("DUnitId", "int", ref this.impconvprod);
        }
        
        /// <summary>
        /// Builds the formula text in strAffected by appending one piece per segment and advancing
        /// intFormulaPos by that piece's length. Processing stops when a segment has ValueType 0,
        /// when 100 segments have been read, or when intFormulaPos passes 900. If a piece would run
        /// past position 999, only the part that fits is written and the clipped text is returned
        /// at once.
        /// </summary>
        [NonProc]
        public ClaString NumFormToBigStr()
        {
            #region Local data
            int intSegmentLoop    ;
            ClaString strSingleValue = new ClaString(0);
            short lngAffectingLength;
            ClaString strAffected = new ClaString(0);
            bool okayToContinue;
            int intFormulaPos;
            int intCounter;
            ClaString strRFSum = new ClaString(0);
            int prodID = 0;
            bool strFlatAdded;
            double sngFlatDeck;
            int lngtempFuncCounter;
            int lngBPCounter;
            #endregion
            // Clears the product-id string and the pif queue, so each call reports only the
            // products found in this formula.
            this.ProdsInForm = "";
            RTLProcs.FREE(this.__CLA_CVar_pif);
            // strFlatAdded records whether a flat projection has already been inserted. Once it is
            // set, later numeric constants are dropped (see the ValueType 1 branch).
            strFlatAdded = false;
            strAffected.AssignString("");
            strRFSum.AssignString("");
            lngtempFuncCounter = 0;
            lngBPCounter = 0;
            intSegmentLoop = 0;
            intFormulaPos = 0;
            // Segment indexes run from 0 to 99. intSegmentLoop can also be advanced inside the
            // body by the ValueType 4 branch.
            while (intSegmentLoop <= 99) {
                if ((__CLA_CVar_NumForG[intSegmentLoop].ValueType == 0) || (intFormulaPos > 900)) {
                    break;
                }
                strSingleValue.AssignString("");
                okayToContinue = true;
                // A first pass over the current segment arms the counters. For a ValueType 5
                // segment, Action 16 to 19 sets lngtempFuncCounter to 1 and Action 12 sets
                // lngBPCounter to 1. Action 15 and the other actions change nothing. The opening
                // operator handled later moves these counters on.
                switch (__CLA_CVar_NumForG[intSegmentLoop].ValueType) {
                    case 5:
                        switch (__CLA_CVar_NumForG[intSegmentLoop].Action) {
                            case 15:
                                break;
                            case 16:
                                lngtempFuncCounter = 1;
                                break;
                            case 17:
                                lngtempFuncCounter = 1;
                                break;
                            case 18:
                                lngtempFuncCounter = 1;
                                break;
                            case 19:
                                lngtempFuncCounter = 1;
                                break;
                            case 12:
                                lngBPCounter = 1;
                                break;
                        }
                        break;
                }
                switch (__CLA_CVar_NumForG[intSegmentLoop].ValueType) {
                    case 1:
                        // A value inside an open function bracket moves lngtempFuncCounter from 2
                        // to 3.
                        if (lngtempFuncCounter == 2) {
                            lngtempFuncCounter = 3;
                        }
                        // Constants are checked for scale markers only when CurFormProd is below
                        // 11950.
                        if (CurFormProd < 11950) {
                            // A constant whose magnitude lies strictly between 999.99 and 1000.01
                            // is written as the marker "_yyy_" and sets ScalefactorValue to 2. For
                            // example, ValueReal -1000 gives ABS 1000, so the marker is used with
                            // factor 2.
                            if ((RTLProcs.ABS(__CLA_CVar_NumForG[intSegmentLoop].ValueReal) > 999.99) && (RTLProcs.ABS(__CLA_CVar_NumForG[intSegmentLoop].ValueReal) < 1000.01)) {
                                strSingleValue.AssignString("_yyy_");
                                ScalefactorValue = 2;
                            }
                            // Likewise, a magnitude strictly between 0.000999 and 0.00101, such as
                            // 0.001, gives the marker and ScalefactorValue 1.
                            if ((RTLProcs.ABS(__CLA_CVar_NumForG[intSegmentLoop].ValueReal) > 0.000999) && (RTLProcs.ABS(__CLA_CVar_NumForG[intSegmentLoop].ValueReal) < 0.00101)) {
                                strSingleValue.AssignString("_yyy_");
                                ScalefactorValue = 1;
                            }
                            // Constants that are not markers may go through the flat-deck logic
                            // below.
                            if (RTLSupport.StringNotEqual(strSingleValue, "_yyy_")) {
                                prodID = 0;
                                sngFlatDeck = 0;
                                // After one flat projection has been added, further constants are
                                // not written. SUB cuts strAffected to intFormulaPos-2 characters,
                                // dropping the tail of the text written before this constant.
                                // intFormulaPos itself is left unchanged, and continue skips the
                                // normal append and the increment at the loop's end.
                                if (strFlatAdded) {
                                    if (RTLProcs.LEN(strAffected) > 1 && intFormulaPos > 2) {
                                        strAffected.AssignString(RTLProcs.SUB(strAffected, 0, intFormulaPos - (2)));
                                    }
                                    intSegmentLoop++;
                                    continue;
                                }
                                // Only when stream switch 3 of the current record is 1 is the
                                // constant treated as a possible flat deck.
                                if (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[3] == 1 && !strFlatAdded) {
                                    strSingleValue.AssignString(NumFormToBigStrOld());
                                    try {
                                        // The value is taken from evaluating the older formula
                                        // text. If evaluation throws, or gives exactly 0, the
                                        // segment's own ValueReal is used instead.
                                        sngFlatDeck = (double)Evaluate(strSingleValue);
                                    } catch {
                                        sngFlatDeck = 0;
                                    }
                                    if (sngFlatDeck == 0) {
                                        sngFlatDeck = __CLA_CVar_NumForG[intSegmentLoop].ValueReal;
                                    }
                                    // A neighbouring operator segment with Action 2 or 3 blocks
                                    // the flat projection. The next segment is checked only when
                                    // the index is below 98.
                                    if (intSegmentLoop < 98 && __CLA_CVar_NumForG[intSegmentLoop + 1].ValueType == 3) {
                                        if (__CLA_CVar_NumForG[intSegmentLoop + 1].Action == 2 || __CLA_CVar_NumForG[intSegmentLoop + 1].Action == 3) {
                                            okayToContinue = false;
                                        }
                                    }
                                    // The previous segment is checked only when the index is above
                                    // 1.
                                    if (intSegmentLoop > 1 && __CLA_CVar_NumForG[intSegmentLoop - 1].ValueType == 3) {
                                        if (__CLA_CVar_NumForG[intSegmentLoop - 1].Action == 2 || __CLA_CVar_NumForG[intSegmentLoop - 1].Action == 3) {
                                            okayToContinue = false;
                                        }
                                    }
                                    if (okayToContinue) {
                                        // SetFlatDeckProjection receives the product code, the
                                        // value, LSE_ID, ArcSeq, the current strFlatAdded and
                                        // strRFSum, which holds the text of the last operator
                                        // seen. Any non-empty result marks the flat projection as
                                        // added.
                                        strSingleValue.AssignString(SetFlatDeckProjection(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode, sngFlatDeck, GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID, GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq, strFlatAdded, strRFSum));
                                        if (RTLSupport.StringNotEqual(strSingleValue, "")) {
                                            strFlatAdded = true;
                                        }
                                    } else {
                                        // When a neighbouring operator blocks the flat projection,
                                        // the raw value is written using .NET's default double
                                        // formatting.
                                        strSingleValue.AssignString(__CLA_CVar_NumForG[intSegmentLoop].ValueReal.ToString());
                                    }
                                }
                            }
                        }
                        // If nothing has been produced yet (no marker, no flat-deck text and no
                        // raw value), the constant is formatted with FormatRealToString.
                        if (RTLSupport.StringEqual(strSingleValue, "")) {
                            if (prodID > 0 && CurFormProd < 11950) {
                                par.SetStatVar(2, 1, prodID, GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID, GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode, 0, __CLA_CVar_NumForG[intSegmentLoop].ValueReal);
                            } else {
                                strSingleValue.AssignString(FormatRealToString(__CLA_CVar_NumForG[intSegmentLoop].ValueReal));
                            }
                        }
                        // LEFT followed by CLIP measures the text without its leading or trailing
                        // spaces, and that same trimmed text is what gets written.
                        lngAffectingLength = ((short)(RTLProcs.LEN(RTLProcs.CLIP(RTLProcs.LEFT(strSingleValue)))));
                        // Overflow example: with intFormulaPos 998 and a 5-character value,
                        // 998+5-1 = 1002 > 999. Only SUB(value, 1, 2) is written, and the clipped
                        // text is returned right away.
                        if (intFormulaPos + lngAffectingLength - 1 > 999) {
                            strAffected.ReplaceSlice((int)(intFormulaPos), 1000, RTLProcs.SUB(RTLProcs.CLIP(RTLProcs.LEFT(strSingleValue)), 1, 999 - intFormulaPos + (1)));
                            return new ClaString(RTLProcs.CLIP(strAffected));
                        }
                        // Normal append example: with intFormulaPos 10 and "1.5", the slice from
                        // 10 to 13 receives the text and intFormulaPos becomes 13.
                        strAffected.ReplaceSlice((int)(intFormulaPos), intFormulaPos + lngAffectingLength - 1 + 1, RTLProcs.CLIP(RTLProcs.LEFT(strSingleValue)));
                        intFormulaPos = intFormulaPos + lngAffectingLength;
                        break;
                    case 2:
                        // A variable with PCode 32 is always written as "Liquids" and its product
                        // id is looked up by that old name. Any other variable gets its text from
                        // GetVariableStr and its id from GetCorpProdId.
                        if (__CLA_CVar_NumForG[intSegmentLoop].PCode == 32) {
                            intCounter = par.GetCorpProdIdFromOldName(new ClaString("Liquids"), 1);
                            strSingleValue.AssignString("Liquids");
                        } else {
                            strSingleValue.AssignString(GetVariableStr(__CLA_CVar_NumForG[intSegmentLoop].PCode, __CLA_CVar_NumForG[intSegmentLoop].ProdValType));
                            intCounter = par.GetCorpProdId(__CLA_CVar_NumForG[intSegmentLoop].PCode);
                        }
                        // Only positive ids are recorded, both as a new pif queue entry and
                        // appended to ProdsInForm. A variable can therefore add the same id more
                        // than once if it appears repeatedly.
                        if (intCounter > 0) {
                            this.__CLA_CVar_pif.__CLA_RECORD.prodid = intCounter;
                            RTLProcs.ADD(this.__CLA_CVar_pif);
                            ProdsInForm += intCounter;
                        }

                        // A variable whose text is "UNKNOWN" (any case) is replaced by a flat
                        // projection of value 0, under the same stream-switch-3 and CurFormProd
                        // conditions used for constants. A warning is logged only when par.TimerOn
                        // is set.
                        if (RTLSupport.StringEqual(RTLProcs.UPPER(strSingleValue), "UNKNOWN") && GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[3] == 1 && CurFormProd < 11950) {
                            sngFlatDeck = 0;
                            strSingleValue.AssignString(SetFlatDeckProjection(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode, sngFlatDeck, GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID, GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ArcSeq, strFlatAdded, strRFSum));
                            if (RTLSupport.StringNotEqual(strSingleValue, "")) {
                                strFlatAdded = true;
                                if (par.TimerOn) {
                                    par.LogWarn(GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.LSE_ID, new ClaString((string)("added flat projection of ") + strSingleValue));
                                }
                            }
                        }

                        if (lngtempFuncCounter == 2) {
                            lngtempFuncCounter = 3;
                        }
                        // The length here is measured after CLIP only, so leading spaces in a
                        // variable name are counted and written.
                        lngAffectingLength = ((short)(RTLProcs.LEN(RTLProcs.CLIP(strSingleValue))));
                        if (intFormulaPos + lngAffectingLength - 1 > 999) {
                            strAffected.ReplaceSlice((int)(intFormulaPos), 1000, RTLProcs.SUB(RTLProcs.CLIP(RTLProcs.LEFT(strSingleValue)), 1, 999 - intFormulaPos + (1)));
                            return new ClaString(RTLProcs.CLIP(strAffected));
                        }
                        strAffected.ReplaceSlice((int)(intFormulaPos), intFormulaPos + lngAffectingLength - 1 + 1, RTLProcs.CLIP(strSingleValue));
                        intFormulaPos = intFormulaPos + lngAffectingLength;
                        break;
                    case 3:
                        // The operator's text is also kept in strRFSum, so the next
                        // SetFlatDeckProjection call sees the most recent operator.
                        strSingleValue.AssignString(GetOperatorStr(__CLA_CVar_NumForG[intSegmentLoop].Action));
                        strRFSum.AssignString(strSingleValue);
                        // Action 13 and 14 operators are written without padding. The default
                        // branch pads every other operator with one space on each side.
                        switch (__CLA_CVar_NumForG[intSegmentLoop].Action) {
                            case 13:
                                // An Action 13 operator that follows an armed ValueType 5 action
                                // 16 to 19 opens the bracket state: the counter becomes 2 and
                                // InBPForm is set.
                                if (lngtempFuncCounter == 1 && __CLA_CVar_NumForG[intSegmentLoop].Action == 13) {
                                    lngtempFuncCounter = 2;
                                    InBPForm = true;
                                }
                                if (InBPForm && __CLA_CVar_NumForG[intSegmentLoop].Action == 14) {
                                    lngtempFuncCounter = 0;
                                    InBPForm = false;
                                }
                                // An Action 13 operator that follows an armed Action 12 sets HasTF
                                // and moves lngBPCounter to 2.
                                if (lngBPCounter == 1 && __CLA_CVar_NumForG[intSegmentLoop].Action == 13) {
                                    lngBPCounter = 2;
                                    HasTF = true;
                                }
                                if (HasTF && __CLA_CVar_NumForG[intSegmentLoop].Action == 14) {
                                    lngBPCounter = 0;
                                    HasTF = false;
                                }
                                lngAffectingLength = ((short)(RTLProcs.LEN(RTLProcs.CLIP(strSingleValue))));
                                if (intFormulaPos + lngAffectingLength - 1 > 999) {
                                    strAffected.ReplaceSlice((int)(intFormulaPos), 1000, RTLProcs.SUB(RTLProcs.CLIP(RTLProcs.LEFT(strSingleValue)), 1, 999 - intFormulaPos + (1)));
                                    return new ClaString(RTLProcs.CLIP(strAffected));
                                }
                                strAffected.ReplaceSlice((int)(intFormulaPos), intFormulaPos + lngAffectingLength - 1 + 1, RTLProcs.CLIP(strSingleValue));
                                break;
                            case 14:
                                if (lngtempFuncCounter == 1 && __CLA_CVar_NumForG[intSegmentLoop].Action == 13) {
                                    lngtempFuncCounter = 2;
                                    InBPForm = true;
                                }
                                // An Action 14 operator closes whichever bracket state is open,
                                // resetting its counter to 0 and clearing InBPForm or HasTF.
                                if (InBPForm && __CLA_CVar_NumForG[intSegmentLoop].Action == 14) {
                                    lngtempFuncCounter = 0;
                                    InBPForm = false;
                                }
                                if (lngBPCounter == 1 && __CLA_CVar_NumForG[intSegmentLoop].Action == 13) {
                                    lngBPCounter = 2;
                                    HasTF = true;
                                }
                                if (HasTF && __CLA_CVar_NumForG[intSegmentLoop].Action == 14) {
                                    lngBPCounter = 0;
                                    HasTF = false;
                                }
                                lngAffectingLength = ((short)(RTLProcs.LEN(RTLProcs.CLIP(strSingleValue))));
                                if (intFormulaPos + lngAffectingLength - 1 > 999) {
                                    strAffected.ReplaceSlice((int)(intFormulaPos), 1000, RTLProcs.SUB(RTLProcs.CLIP(RTLProcs.LEFT(strSingleValue)), 1, 999 - intFormulaPos + (1)));
                                    return new ClaString(RTLProcs.CLIP(strAffected));
                                }
                                strAffected.ReplaceSlice((int)(intFormulaPos), intFormulaPos + lngAffectingLength - 1 + 1, RTLProcs.CLIP(strSingleValue));
                                break;
                            default:
                                // The padded length is the operator length plus 2. For example,
                                // "+" becomes " + ", and intFormulaPos advances by 3.
                                lngAffectingLength = ((short)(RTLProcs.LEN(RTLProcs.CLIP(strSingleValue)) + 2));
                                if (intFormulaPos + lngAffectingLength - 1 > 999) {
                                    // On overflow the leading space is kept, and the operator text
                                    // is cut to 999-intFormulaPos characters so that the space and
                                    // the text together fill the slice up to 999.
                                    strAffected.ReplaceSlice((int)(intFormulaPos), 1000, (string)(" ") + RTLProcs.SUB(RTLProcs.CLIP(RTLProcs.LEFT(strSingleValue)), 1, 999 - intFormulaPos));
                                    return new ClaString(RTLProcs.CLIP(strAffected));
                                }
                                strAffected.ReplaceSlice((int)(intFormulaPos), intFormulaPos + lngAffectingLength - 1 + 1, (string)(" ") + RTLProcs.CLIP(strSingleValue) + (string)(" "));
                                break;
                        }
                        // The position advances by lngAffectingLength for every operator branch.
                        // For Action 13 and 14 this is the unpadded length.
                        intFormulaPos = intFormulaPos + lngAffectingLength;
                        break;
                    case 4:
                        strSingleValue.AssignString(GetFunctionStr(__CLA_CVar_NumForG[intSegmentLoop].Action));
                        switch (__CLA_CVar_NumForG[intSegmentLoop].Action) {
                            // For function actions 13 to 19 the index is moved one extra step
                            // here, on top of the increment at the loop's end, so the segment that
                            // follows the function is skipped. The function text was already
                            // fetched before the step.
                            case 13:
                                intSegmentLoop++;
                                break;
                            case 14:
                                intSegmentLoop++;
                                break;
                            case 15:
                                intSegmentLoop++;
                                break;
                            case 16:
                                intSegmentLoop++;
                                break;
                            case 17:
                                intSegmentLoop++;
                                break;
                            case 18:
                                intSegmentLoop++;
                                break;
                            case 19:
                                intSegmentLoop++;
                                break;
                        }
                        lngAffectingLength = ((short)(RTLProcs.LEN(RTLProcs.CLIP(strSingleValue))));
                        if (intFormulaPos + lngAffectingLength - 1 > 999) {
                            strAffected.ReplaceSlice((int)(intFormulaPos), 1000, RTLProcs.SUB(RTLProcs.CLIP(RTLProcs.LEFT(strSingleValue)), 1, 999 - intFormulaPos + (1)));
                            return new ClaString(RTLProcs.CLIP(strAffected));
                        }
                        strAffected.ReplaceSlice((int)(intFormulaPos), intFormulaPos + lngAffectingLength - 1 + 1, RTLProcs.CLIP(strSingleValue));
                        intFormulaPos = intFormulaPos + lngAffectingLength;
                        break;
                    case 5:
                        // Second handling of ValueType 5: after the counters were armed in the
                        // first pass, its text from GetFuncMultStr is appended like a function
                        // name.
                        strSingleValue.AssignString(GetFuncMultStr(__CLA_CVar_NumForG[intSegmentLoop].Action));
                        lngAffectingLength = ((short)(RTLProcs.LEN(RTLProcs.CLIP(strSingleValue))));
                        if (intFormulaPos + lngAffectingLength - 1 > 999) {
                            strAffected.ReplaceSlice((int)(intFormulaPos), 1000, RTLProcs.SUB(RTLProcs.CLIP(RTLProcs.LEFT(strSingleValue)), 1, 999 - intFormulaPos + (1)));
                            return new ClaString(RTLProcs.CLIP(strAffected));
                        }
                        strAffected.ReplaceSlice((int)(intFormulaPos), intFormulaPos + lngAffectingLength - 1 + 1, RTLProcs.CLIP(strSingleValue));
                        intFormulaPos = intFormulaPos + lngAffectingLength;
                        break;
                    case 6:
                        // A separator always writes one comma and advances by one. This branch has
                        // no length check before writing.
                        strAffected.ReplaceSlice((int)(intFormulaPos), intFormulaPos + (1), ",");
                        intFormulaPos++;
                        break;
                    case 8:
                        // A line break needs two characters, so it is written only while
                        // intFormulaPos+1 stays within 999. Otherwise the text built so far is
                        // returned.
                        if (intFormulaPos + (1) > 999) {
                            return new ClaString(RTLProcs.CLIP(strAffected));
                        }
                        // Writes CR LF into the two positions starting at intFormulaPos, then
                        // advances by 2.
                        strAffected.ReplaceSlice((int)(intFormulaPos), intFormulaPos + ((1)) + 1, "\r\n");
                        intFormulaPos = intFormulaPos + 2;
                        break;
                }
                intSegmentLoop++;
            }
            // Reached when a ValueType 0 terminator is found, 100 segments have been read, or
            // intFormulaPos has passed 900. Trailing spaces are clipped from the result.
            return new ClaString(RTLProcs.CLIP(strAffected));
        }
        
        #endregion
    }
}
