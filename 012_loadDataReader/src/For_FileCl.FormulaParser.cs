/*
 * Turns a formula string into a numbered list of parsed entries in the __CLA_CVar_NumForG array,
 * with helpers that map function and keyword names to numeric ids. SortFormula reads the text one
 * character or token at a time and tags each entry with a ValueType, and with an Action or a
 * value. For text between braces it calls GetOldFormula, then reads the prodvaltype and newpos
 * fields, so anything that changes those calls changes how references are coded. Unrecognised
 * words go through FindOperator, GetFuncMultId and GetFunctionId, in that order. Separate helpers
 * rewrite pool references, snap B-factors to zero, derive a stream code from the global For_File
 * record, and load projection qualifiers into a DataTable.
 */
#pragma warning disable 1591

namespace loadDataReader
{
    using System;
    using Clarion;
    
    public partial class For_FileCl : claTableClass
    {
        
        /// <summary>
        /// Maps a single-argument function name to its numeric id, or to -1 when the name is not
        /// one of the names listed here. SortFormula stores the id in Action with ValueType 4, and
        /// only after GetFuncMultId has rejected the same text.
        /// </summary>
        [NonProcAttribute()]
        public int GetFunctionId([ClaType(EClaType.String), ParamType(EParamType.Value)] ClaString __CLA_FunctionStr__CLA_ID_35)
        {
            // Works on a private copy, so the caller's string is never changed by the trimming and
            // upper-casing below.
            ClaString FunctionStr = new ClaString(__CLA_FunctionStr__CLA_ID_35.ToString());
            // Left-justifies, clips trailing blanks and upper-cases before comparing, so matching
            // ignores case and surrounding spaces; for example "  sqrt  " becomes "SQRT" and
            // returns 3.
            string ClipFunc = RTLProcs.UPPER(RTLProcs.CLIP(RTLProcs.LEFT(FunctionStr)));
            // The ids do not follow list order: LOG is 2 and LN is 1, so code that reads Action
            // must use these numbers rather than positions.
            if (RTLSupport.StringEqual(ClipFunc, "LOG"))
            {
                return 2;
            }
            if (RTLSupport.StringEqual(ClipFunc, "LN"))
            {
                return 1;
            }
            if (RTLSupport.StringEqual(ClipFunc, "SQRT"))
            {
                return 3;
            }
            if (RTLSupport.StringEqual(ClipFunc, "ABS"))
            {
                return 4;
            }
            if (RTLSupport.StringEqual(ClipFunc, "SIN"))
            {
                return 5;
            }
            if (RTLSupport.StringEqual(ClipFunc, "COS"))
            {
                return 6;
            }
            if (RTLSupport.StringEqual(ClipFunc, "TAN"))
            {
                return 7;
            }
            if (RTLSupport.StringEqual(ClipFunc, "ASIN"))
            {
                return 8;
            }
            if (RTLSupport.StringEqual(ClipFunc, "ACOS"))
            {
                return 9;
            }
            if (RTLSupport.StringEqual(ClipFunc, "ATAN"))
            {
                return 10;
            }
            if (RTLSupport.StringEqual(ClipFunc, "MONTH"))
            {
                return 11;
            }
            if (RTLSupport.StringEqual(ClipFunc, "YEAR"))
            {
                return 12;
            }
            // The OILEQVOL names take the consecutive ids 13 to 19; each must match in full after
            // trimming, so a name with extra characters falls through to -1.
            if (RTLSupport.StringEqual(ClipFunc, "OILEQVOLGAS"))
            {
                return 13;
            }
            if (RTLSupport.StringEqual(ClipFunc, "OILEQVOLNGL"))
            {
                return 14;
            }
            if (RTLSupport.StringEqual(ClipFunc, "OILEQVOLCONDENSATE"))
            {
                return 15;
            }
            if (RTLSupport.StringEqual(ClipFunc, "OILEQVOLETHANE"))
            {
                return 16;
            }
            if (RTLSupport.StringEqual(ClipFunc, "OILEQVOLPROPANE"))
            {
                return 17;
            }
            if (RTLSupport.StringEqual(ClipFunc, "OILEQVOLBUTANE"))
            {
                return 18;
            }
            if (RTLSupport.StringEqual(ClipFunc, "OILEQVOLPENTANEPLUS"))
            {
                return 19;
            }
            // -1 is the not-found value; SortFormula tests for oper >= 0, so no listed name may
            // ever be given a negative id.
            return -1;
        }
        
        /// <summary>
        /// Maps a function name that takes several arguments, or a logical keyword, to its id, or
        /// to -1 when the name is not listed. Its ids overlap those of GetFunctionId (1 is IF here
        /// but LN there), so SortFormula uses ValueType 5 for these and ValueType 4 for the others
        /// to tell the two apart.
        /// </summary>
        [NonProcAttribute()]
        public int GetFuncMultId([ParamType(EParamType.Value), ClaType(EClaType.String)] ClaString __CLA_FunctionStr__CLA_ID_36)
        {
            ClaString FunctionStr = new ClaString(__CLA_FunctionStr__CLA_ID_36.ToString());
            // Same normalisation as GetFunctionId: leading and trailing blanks are dropped and
            // case is ignored, so " If " returns 1.
            string ClipFunc = RTLProcs.UPPER(RTLProcs.CLIP(RTLProcs.LEFT(FunctionStr)));
            if (RTLSupport.StringEqual(ClipFunc, "IF"))
            {
                return 1;
            }
            if (RTLSupport.StringEqual(ClipFunc, "AND"))
            {
                return 2;
            }
            if (RTLSupport.StringEqual(ClipFunc, "OR"))
            {
                return 3;
            }
            if (RTLSupport.StringEqual(ClipFunc, "NOT"))
            {
                return 4;
            }
            if (RTLSupport.StringEqual(ClipFunc, "INRANGE"))
            {
                return 5;
            }
            // MIN is 7 and MAX is 6, which is out of order. SortFormula tests for Action 6 with
            // ValueType 5 to recognise MAX, so these two values must not be swapped without
            // changing that test.
            if (RTLSupport.StringEqual(ClipFunc, "MIN"))
            {
                return 7;
            }
            if (RTLSupport.StringEqual(ClipFunc, "MAX"))
            {
                return 6;
            }
            if (RTLSupport.StringEqual(ClipFunc, "DATE"))
            {
                return 8;
            }
            if (RTLSupport.StringEqual(ClipFunc, "ADDMONTHSTODATE"))
            {
                return 9;
            }
            if (RTLSupport.StringEqual(ClipFunc, "MONTHSBETWEENDATES"))
            {
                return 10;
            }
            if (RTLSupport.StringEqual(ClipFunc, "COMPARE"))
            {
                return 11;
            }
            if (RTLSupport.StringEqual(ClipFunc, "TRANCHEFACTOR"))
            {
                return 12;
            }
            if (RTLSupport.StringEqual(ClipFunc, "FLOOR"))
            {
                return 13;
            }
            if (RTLSupport.StringEqual(ClipFunc, "CEILING"))
            {
                return 14;
            }
            // ROUND and INT take 20 and 21, after the balance functions' 15 to 19, which follow
            // below.
            if (RTLSupport.StringEqual(ClipFunc, "ROUND"))
            {
                return 20;
            }
            if (RTLSupport.StringEqual(ClipFunc, "INT"))
            {
                return 21;
            }
            // The balance functions take the consecutive ids 15 to 19.
            if (RTLSupport.StringEqual(ClipFunc, "INITBALANCE"))
            {
                return 15;
            }
            if (RTLSupport.StringEqual(ClipFunc, "DEDUCTBALANCE"))
            {
                return 16;
            }
            if (RTLSupport.StringEqual(ClipFunc, "ADDBALANCE"))
            {
                return 17;
            }
            if (RTLSupport.StringEqual(ClipFunc, "GETBALANCE"))
            {
                return 18;
            }
            if (RTLSupport.StringEqual(ClipFunc, "GETLASTBALANCE"))
            {
                return 19;
            }
            // Not found; callers treat any negative result as no match.
            return -1;
        }
        
        /// <summary>
        /// Looks up a named setting keyword and returns its number within a group, and records the
        /// group code in the prodvaltype field. Numbers repeat across groups (ASOF and REVINT both
        /// return 1), so a caller must read prodvaltype after the call to tell which keyword
        /// matched.
        /// </summary>
        [NonProcAttribute()]
        public int GetMiscId([ClaType(EClaType.String), ParamType(EParamType.Value)] ClaString __CLA_CheckStr__CLA_ID_37, int PVTNum)
        {
            ClaString CheckStr = new ClaString(__CLA_CheckStr__CLA_ID_37.ToString());
            // repValue is held as a long and cast to int on return; every value assigned is
            // between 0 and 12.
            long repValue = 0;
            byte pvType = 0;
            // Trims and upper-cases as the other lookups do, so "asof " matches ASOF.
            string ClipStr = RTLProcs.UPPER(RTLProcs.CLIP(RTLProcs.LEFT(CheckStr)));
            // The first ten keywords, ASOF to MONTHFRAC, all set pvType 75 and return 1 to 10 in
            // list order.
            if (RTLSupport.StringEqual(ClipStr, "ASOF"))
            {
                repValue = 1;
                pvType = 75;
            }
            else
            {
                if (RTLSupport.StringEqual(ClipStr, "STARTHIST"))
                {
                    repValue = 2;
                    pvType = 75;
                }
                else
                {
                    if (RTLSupport.StringEqual(ClipStr, "MAJSEG1"))
                    {
                        repValue = 3;
                        pvType = 75;
                    }
                    else
                    {
                        if (RTLSupport.StringEqual(ClipStr, "CURRENTDATE"))
                        {
                            repValue = 4;
                            pvType = 75;
                        }
                        else
                        {
                            if (RTLSupport.StringEqual(ClipStr, "ECL"))
                            {
                                repValue = 5;
                                pvType = 75;
                            }
                            else
                            {
                                if (RTLSupport.StringEqual(ClipStr, "ENDHIST"))
                                {
                                    repValue = 6;
                                    pvType = 75;
                                }
                                else
                                {
                                    if (RTLSupport.StringEqual(ClipStr, "FIRSTMONTHOFYEAR"))
                                    {
                                        repValue = 7;
                                        pvType = 75;
                                    }
                                    else
                                    {
                                        if (RTLSupport.StringEqual(ClipStr, "LASTMONTHOFYEAR"))
                                        {
                                            repValue = 8;
                                            pvType = 75;
                                        }
                                        else
                                        {
                                            if (RTLSupport.StringEqual(ClipStr, "FIRSTPRODUCTION"))
                                            {
                                                repValue = 9;
                                                pvType = 75;
                                            }
                                            else
                                            {
                                                if (RTLSupport.StringEqual(ClipStr, "MONTHFRAC"))
                                                {
                                                    repValue = 10;
                                                    pvType = 75;
                                                }
                                                else
                                                {
                                                    // From REVINT on, every keyword sets pvType 83 and
                                                    // the numbering starts again at 1. The order is not
                                                    // sequential: NPINT is 4 and ENERGYFACTOR is 3.
                                                    if (RTLSupport.StringEqual(ClipStr, "REVINT"))
                                                    {
                                                        repValue = 1;
                                                        pvType = 83;
                                                    }
                                                    else
                                                    {
                                                        if (RTLSupport.StringEqual(ClipStr, "WORKINT"))
                                                        {
                                                            repValue = 2;
                                                            pvType = 83;
                                                        }
                                                        else
                                                        {
                                                            if (RTLSupport.StringEqual(ClipStr, "NPINT"))
                                                            {
                                                                repValue = 4;
                                                                pvType = 83;
                                                            }
                                                            else
                                                            {
                                                                if (RTLSupport.StringEqual(ClipStr, "ENERGYFACTOR"))
                                                                {
                                                                    repValue = 3;
                                                                    pvType = 83;
                                                                }
                                                                else
                                                                {
                                                                    if (RTLSupport.StringEqual(ClipStr, "RINGFENCESUM"))
                                                                    {
                                                                        repValue = 5;
                                                                        pvType = 83;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (RTLSupport.StringEqual(ClipStr, "RESERVECLASS"))
                                                                        {
                                                                            repValue = 6;
                                                                            pvType = 83;
                                                                        }
                                                                        else
                                                                        {
                                                                            // RESERVECATEGORY returns 12, although it is tested
                                                                            // before TOTALDEPTH (7); its number is the highest
                                                                            // in the group, not the next in list order.
                                                                            if (RTLSupport.StringEqual(ClipStr, "RESERVECATEGORY"))
                                                                            {
                                                                                repValue = 12;
                                                                                pvType = 83;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (RTLSupport.StringEqual(ClipStr, "TOTALDEPTH"))
                                                                                {
                                                                                    repValue = 7;
                                                                                    pvType = 83;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (RTLSupport.StringEqual(ClipStr, "INHERITEDRISK"))
                                                                                    {
                                                                                        repValue = 8;
                                                                                        pvType = 83;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (RTLSupport.StringEqual(ClipStr, "COMPOUNDEDRISK"))
                                                                                        {
                                                                                            repValue = 9;
                                                                                            pvType = 83;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (RTLSupport.StringEqual(ClipStr, "VOLUMEMULT"))
                                                                                            {
                                                                                                repValue = 10;
                                                                                                pvType = 83;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (RTLSupport.StringEqual(ClipStr, "CASEMULT"))
                                                                                                {
                                                                                                    repValue = 11;
                                                                                                    pvType = 83;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // An unknown keyword yields 0 in both values, so a
                                                                                                    // result of 0 means no match.
                                                                                                    repValue = 0;
                                                                                                    pvType = 0;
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
                }
            }
            // prodvaltype is an instance field, so the group code stays set for later readers
            // until something else overwrites it.
            this.prodvaltype = pvType;
            PVTNum = pvType;
            // Returns the number within the group; it is meaningful only together with
            // prodvaltype.
            return (int)(repValue);
        }
        
        /// <summary>
        /// Tokenises a formula into __CLA_CVar_NumForG starting at index 0 and stores the index of
        /// the last meaningful entry in NumForGCount. Each entry gets a ValueType: 1 for a number
        /// in ValueReal, 2 for a braced reference with PCode and ProdValType, 3 for an operator in
        /// Action, 4 or 5 for a function id in Action, 6 for a comma, and 8 for a line separator.
        /// The PCode parameter is not read.
        /// </summary>
        [NonProcAttribute()]
        public void SortFormula([ParamType(EParamType.Value), ClaType(EClaType.String)] ClaString __CLA_FormulaStr__CLA_ID_38, int PCode)
        {
            ClaString FormulaStr = new ClaString(__CLA_FormulaStr__CLA_ID_38.ToString());
            // iNumForG is the index of the entry being written; pos is the read cursor into
            // iformula.
            short iNumForG = 0;
            short pos = 0;
            short oper = 0;
            short fPos = 0;
            ClaString iformula = new ClaString();
            short oPos = 0;
            short len = 0;
            // SubString holds one token at a time: a braced reference, or the text up to the next
            // operator or to the end of the formula.
            ClaString SubString = new ClaString(100);
            short OpPos = 0;
            int oldpcode = 0;
            byte prodValtype = 0;
            byte valtyp = 0;
            // minus is set by a unary minus and is cleared only when it is applied to a numeric
            // literal. If a function or a reference comes first, the flag carries over to the next
            // number.
            bool minus = false;
            // matchstr is passed to GetOldFormula and is cut back to the text before its first "("
            // when a reference is rejected.
            ClaString matchstr = new ClaString(50);
            short startseg = 0;
            // Clears the whole array so that entries from an earlier formula don't survive beyond
            // the new NumForGCount.
            RTLProcs.CLEAR(__CLA_CVar_NumForG);
            pos = 0;
            iNumForG = 0;
            oper = 0;
            minus = false;
            // A formula that is blank after clipping skips the parse, so oper stays 0 and
            // NumForGCount becomes 0.
            if (RTLSupport.StringNotEqual(RTLProcs.CLIP(FormulaStr), ""))
            {
                iformula.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(FormulaStr)));
                // len is the length of the trimmed text and is the bound for the loop and for
                // every one-character look-ahead.
                len = ((short)(RTLProcs.LEN(RTLProcs.CLIP(RTLProcs.LEFT(iformula)))));
                // Each pass consumes one token. Skipped characters (spaces, "}", a unary minus, a
                // "{" with no closing brace) use continue, which skips the index increment at the
                // bottom.
                while ((pos <= len))
                {
                    // Stops after 101 entries (indices 0 to 100) and drops the rest of the
                    // formula, because the check runs before each entry is written.
                    if ((iNumForG > 100))
                    {
                        break;
                    }
                    // A two-character look-ahead comes first, so that a CR LF pair is consumed as
                    // one separator rather than as two unknown characters.
                    string tmpclp1 = RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.SUB(iformula, pos, 2)));
                    if (RTLSupport.StringEqual(tmpclp1, "\r\n"))
                    {
                        // A line break and "|" both produce ValueType 8 with no Action; the
                        // trailing-separator trim after the loop relies on that.
                        __CLA_CVar_NumForG[iNumForG].ValueType = 8;
                        pos += 2;
                    }
                    else
                    {
                        string tmpclp2 = RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.SUB(iformula, pos, 1)));
                        if (RTLSupport.StringEqual(tmpclp2, "|"))
                        {
                            __CLA_CVar_NumForG[iNumForG].ValueType = 8;
                            pos += 1;
                        }
                        else
                        {
                            // "*", "X" and "x" all mean multiplication (Action 1). As a result a
                            // word containing X can be split by the operator search, which the MAX
                            // special case below handles.
                            if (RTLSupport.StringEqual(tmpclp2, "*"))
                            {
                                __CLA_CVar_NumForG[iNumForG].Action = 1;
                                __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                pos += 1;
                            }
                            else
                            {
                                if (RTLSupport.StringEqual(tmpclp2, "X"))
                                {
                                    __CLA_CVar_NumForG[iNumForG].Action = 1;
                                    __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                    pos += 1;
                                }
                                else
                                {
                                    if (RTLSupport.StringEqual(tmpclp2, "x"))
                                    {
                                        __CLA_CVar_NumForG[iNumForG].Action = 1;
                                        __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                        pos += 1;
                                    }
                                    else
                                    {
                                        // Single-character operators each get their own Action
                                        // with ValueType 3: "+" is 2, "/" is 4, "^" is 5, "%" is
                                        // 6, "(" is 13 and ")" is 14.
                                        if (RTLSupport.StringEqual(tmpclp2, "+"))
                                        {
                                            __CLA_CVar_NumForG[iNumForG].Action = 2;
                                            __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                            pos += 1;
                                        }
                                        else
                                        {
                                            if (RTLSupport.StringEqual(tmpclp2, "/"))
                                            {
                                                __CLA_CVar_NumForG[iNumForG].Action = 4;
                                                __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                pos += 1;
                                            }
                                            else
                                            {
                                                if (RTLSupport.StringEqual(tmpclp2, "^"))
                                                {
                                                    __CLA_CVar_NumForG[iNumForG].Action = 5;
                                                    __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                    pos += 1;
                                                }
                                                else
                                                {
                                                    if (RTLSupport.StringEqual(tmpclp2, "%"))
                                                    {
                                                        __CLA_CVar_NumForG[iNumForG].Action = 6;
                                                        __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                        pos += 1;
                                                    }
                                                    else
                                                    {
                                                        if (RTLSupport.StringEqual(tmpclp2, "("))
                                                        {
                                                            __CLA_CVar_NumForG[iNumForG].Action = 13;
                                                            __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                            pos += 1;
                                                        }
                                                        else
                                                        {
                                                            if (RTLSupport.StringEqual(tmpclp2, ")"))
                                                            {
                                                                __CLA_CVar_NumForG[iNumForG].Action = 14;
                                                                __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                pos += 1;
                                                            }
                                                            else
                                                            {
                                                                // A "-" is unary at position 1 or right after "(",
                                                                // and binary elsewhere.
                                                                if (RTLSupport.StringEqual(tmpclp2, "-"))
                                                                {
                                                                    // In "(-5)" the "-" follows "(", so it sets minus
                                                                    // instead of creating an entry, and the 5 is then
                                                                    // stored as -5.
                                                                    if (((pos == 1) 
                                                                                || RTLSupport.StringEqual(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.SUB(iformula, (pos - 1), 1))), "(")))
                                                                    {
                                                                        // No entry is written for a unary minus, so the next
                                                                        // token takes the same index.
                                                                        minus = true;
                                                                        pos += 1;
                                                                        continue;
                                                                    }
                                                                    // A binary minus is an operator entry with Action 3.
                                                                    __CLA_CVar_NumForG[iNumForG].Action = 3;
                                                                    __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                    pos += 1;
                                                                }
                                                                else
                                                                {
                                                                    // The ">" family: ">=" is Action 8 and uses two
                                                                    // characters, and a lone ">" is Action 7.
                                                                    if (RTLSupport.StringEqual(tmpclp2, ">"))
                                                                    {
                                                                        // pos < len keeps the look-ahead inside the formula,
                                                                        // so a ">" as the last character is read as a plain
                                                                        // ">".
                                                                        if (((pos < len) 
                                                                                    && RTLSupport.StringEqual(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.SUB(iformula, (pos + 1), 1))), "=")))
                                                                        {
                                                                            __CLA_CVar_NumForG[iNumForG].Action = 8;
                                                                            __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                            pos += 2;
                                                                        }
                                                                        else
                                                                        {
                                                                            __CLA_CVar_NumForG[iNumForG].Action = 7;
                                                                            __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                            pos += 1;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // "<=" is Action 10, "<>" is Action 11, and a lone
                                                                        // "<" is Action 9; the two-character forms advance
                                                                        // pos by 2.
                                                                        if (RTLSupport.StringEqual(tmpclp2, "<"))
                                                                        {
                                                                            if (((pos < len) 
                                                                                        && RTLSupport.StringEqual(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.SUB(iformula, (pos + 1), 1))), "=")))
                                                                            {
                                                                                __CLA_CVar_NumForG[iNumForG].Action = 10;
                                                                                __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                                pos += 2;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (((pos < len) 
                                                                                            && RTLSupport.StringEqual(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.SUB(iformula, (pos + 1), 1))), ">")))
                                                                                {
                                                                                    __CLA_CVar_NumForG[iNumForG].Action = 11;
                                                                                    __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                                    pos += 2;
                                                                                }
                                                                                else
                                                                                {
                                                                                    __CLA_CVar_NumForG[iNumForG].Action = 9;
                                                                                    __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                                    pos += 1;
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // "=>" and "=<" are taken as the same operators as
                                                                            // ">=" (8) and "<=" (10); a lone "=" is Action 12.
                                                                            if (RTLSupport.StringEqual(tmpclp2, "="))
                                                                            {
                                                                                if (((pos < len) 
                                                                                            && RTLSupport.StringEqual(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.SUB(iformula, (pos + 1), 1))), ">")))
                                                                                {
                                                                                    __CLA_CVar_NumForG[iNumForG].Action = 8;
                                                                                    __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                                    pos += 2;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (((pos < len) 
                                                                                                && RTLSupport.StringEqual(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.SUB(iformula, (pos + 1), 1))), "<")))
                                                                                    {
                                                                                        __CLA_CVar_NumForG[iNumForG].Action = 10;
                                                                                        __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                                        pos += 2;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        __CLA_CVar_NumForG[iNumForG].Action = 12;
                                                                                        __CLA_CVar_NumForG[iNumForG].ValueType = 3;
                                                                                        pos += 1;
                                                                                    }
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // A "{" starts a reference that runs up to the next
                                                                                // "}", and the whole braced text is resolved to a
                                                                                // code through GetOldFormula.
                                                                                if (RTLSupport.StringEqual(tmpclp2, "{"))
                                                                                {
                                                                                    // The search for "}" starts at pos on the clipped
                                                                                    // formula; fPos is 0 when there is none.
                                                                                    fPos = ((short)(RTLProcs.INSTRING("}", RTLProcs.CLIP(iformula), 1, pos)));
                                                                                    // A closing brace is required after the opening one;
                                                                                    // otherwise the "{" is skipped without an entry, and
                                                                                    // the text inside is then parsed as ordinary tokens.
                                                                                    if ((fPos > pos))
                                                                                    {
                                                                                        OpPos = 0;
                                                                                        // The braces are kept in SubString. For "{ABC}" with
                                                                                        // pos 5 and fPos 9, the length is 9 - 5 + 1 = 5,
                                                                                        // giving "{ABC}".
                                                                                        SubString.AssignString(RTLProcs.SUB(iformula, pos, ((fPos - pos) 
                                                                                                        + 1)));
                                                                                        // OpPos is reset to 0 before each call. The returned
                                                                                        // string is converted to a long and held as
                                                                                        // oldpcode, and matchstr may be filled by the call.
                                                                                        oldpcode = RTLSupport.CastStringToLong(this.GetOldFormula(SubString, OpPos, prodValtype, matchstr));
                                                                                        // prodValtype is read from the prodvaltype field
                                                                                        // right after the call, so this order matters;
                                                                                        // reading it before the call would give the previous
                                                                                        // reference's value.
                                                                                        prodValtype = ((byte)(this.prodvaltype));
                                                                                        // The newpos field is copied into OpPos after the
                                                                                        // call; the parsing below does not use it.
                                                                                        OpPos = ((short)(newpos));
                                                                                        // valtyp is the category code for this prodValtype,
                                                                                        // again converted from the string that is returned.
                                                                                        valtyp = ((byte)(RTLSupport.CastStringToLong(this.GetProdValTypeCat(prodValtype))));

                                                                                        // For the categories 11, 16, 19, 18 and 23, each
                                                                                        // category has its own range of accepted oldpcode
                                                                                        // values, tested below.
                                                                                        if (RTLSupport.CastNumToBool(RTLProcs.INLIST(valtyp.ToString(), "11", "16", new string[] {
                                                                                                        "19",
                                                                                                        "18",
                                                                                                        "23"})))
                                                                                        {
                                                                                            // A reference is rejected when oldpcode is 0, or
                                                                                            // below -3 for categories 11 and 16, below -2 for
                                                                                            // 19, below -1 for 18, or, for 23, outside -1, 1 and
                                                                                            // 2. For example, with valtyp 19, -2 is kept and -3
                                                                                            // is rejected.
                                                                                            if (((oldpcode == 0) 
                                                                                                        || (RTLSupport.CastNumToBool(RTLProcs.INLIST(valtyp.ToString(), "11", "16", new string[] {})) 
                                                                                                        && (oldpcode < -3)) 
                                                                                                        || ((valtyp == 19) 
                                                                                                        && (oldpcode < -2)) 
                                                                                                        || ((valtyp == 18) 
                                                                                                        && (oldpcode < -1)) 
                                                                                                        || ((valtyp == 23) 
                                                                                                        && ((oldpcode < -1) 
                                                                                                        || (oldpcode == 0) 
                                                                                                        || (oldpcode > 2)))))
                                                                                            {
                                                                                                // A rejected reference still becomes a ValueType 2
                                                                                                // entry, with PCode and ProdValType both 0.
                                                                                                __CLA_CVar_NumForG[iNumForG].ValueType = 2;
                                                                                                __CLA_CVar_NumForG[iNumForG].PCode = 0;
                                                                                                __CLA_CVar_NumForG[iNumForG].ProdValType = 0;
                                                                                                // matchstr is cut back to the text before its first
                                                                                                // "(": "ABC(1)" has startseg 4 and becomes "ABC". It
                                                                                                // is left as it is when "(" is missing (0) or is the
                                                                                                // first character (1).
                                                                                                startseg = ((short)(RTLProcs.INSTRING("(", matchstr, 1, 1)));
                                                                                                if ((startseg > 1))
                                                                                                {
                                                                                                    matchstr.AssignString(RTLProcs.SUB(matchstr, 1, (startseg - 1)));
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // An accepted reference keeps both the code and the
                                                                                                // type that were resolved.
                                                                                                __CLA_CVar_NumForG[iNumForG].ValueType = 2;
                                                                                                __CLA_CVar_NumForG[iNumForG].PCode = oldpcode;
                                                                                                __CLA_CVar_NumForG[iNumForG].ProdValType = prodValtype;
                                                                                            }
                                                                                        }

                                                                                        else
                                                                                        {
                                                                                            // For prodValtype 58 the test is reversed: a nonzero
                                                                                            // oldpcode is zeroed, and an oldpcode of 0 is stored
                                                                                            // as 0 together with ProdValType 58.
                                                                                            if ((prodValtype == 58))
                                                                                            {

                                                                                                if ((oldpcode != 0))
                                                                                                {
                                                                                                    __CLA_CVar_NumForG[iNumForG].ValueType = 2;
                                                                                                    __CLA_CVar_NumForG[iNumForG].PCode = 0;
                                                                                                    __CLA_CVar_NumForG[iNumForG].ProdValType = 0;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    __CLA_CVar_NumForG[iNumForG].ValueType = 2;
                                                                                                    __CLA_CVar_NumForG[iNumForG].PCode = oldpcode;
                                                                                                    __CLA_CVar_NumForG[iNumForG].ProdValType = prodValtype;
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // For other categories a non-positive code triggers
                                                                                                // a second lookup, this time with an empty fixed
                                                                                                // string instead of matchstr.
                                                                                                if ((oldpcode <= 0))
                                                                                                {

                                                                                                    OpPos = 0;
                                                                                                    // prodValtype from the first lookup is passed in
                                                                                                    // again, and the prodvaltype and newpos fields are
                                                                                                    // read afresh after this call.
                                                                                                    oldpcode = RTLSupport.CastStringToLong(this.GetOldFormula(SubString, OpPos, prodValtype, new ClaString("", ClaString.EStringKind.Fixed)));
                                                                                                    prodValtype = ((byte)(this.prodvaltype));
                                                                                                    OpPos = ((short)(newpos));

                                                                                                    // If the retry still gives 0 or less, the entry is
                                                                                                    // zeroed and matchstr is trimmed in the same way as
                                                                                                    // in the rejection branch above.
                                                                                                    if ((oldpcode <= 0))
                                                                                                    {
                                                                                                        __CLA_CVar_NumForG[iNumForG].PCode = 0;
                                                                                                        __CLA_CVar_NumForG[iNumForG].ProdValType = 0;
                                                                                                        startseg = ((short)(RTLProcs.INSTRING("(", matchstr, 1, 1)));
                                                                                                        if ((startseg > 1))
                                                                                                        {
                                                                                                            matchstr.AssignString(RTLProcs.SUB(matchstr, 1, (startseg - 1)));
                                                                                                        }
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        __CLA_CVar_NumForG[iNumForG].PCode = oldpcode;
                                                                                                        __CLA_CVar_NumForG[iNumForG].ProdValType = prodValtype;
                                                                                                    }
                                                                                                    // ValueType 2 is set whichever way the retry went,
                                                                                                    // so every braced reference with a closing brace
                                                                                                    // yields one entry.
                                                                                                    __CLA_CVar_NumForG[iNumForG].ValueType = 2;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // A positive first result is stored without a retry.
                                                                                                    __CLA_CVar_NumForG[iNumForG].ValueType = 2;
                                                                                                    __CLA_CVar_NumForG[iNumForG].PCode = oldpcode;
                                                                                                    __CLA_CVar_NumForG[iNumForG].ProdValType = prodValtype;
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                        // pos is left on the "}", which the next pass skips;
                                                                                        // the increment at the bottom of the loop moves to
                                                                                        // the next entry.
                                                                                        pos = fPos;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // A lone "{" is stepped over without an entry.
                                                                                        pos += 1;
                                                                                        continue;
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // A "}" reached on its own, including the one left
                                                                                    // by the reference branch, is consumed silently.
                                                                                    if (RTLSupport.StringEqual(tmpclp2, "}"))
                                                                                    {
                                                                                        pos += 1;
                                                                                        continue;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (RTLSupport.StringEqual(tmpclp2, " "))
                                                                                        {
                                                                                            pos += 1; /* ignore spaces */
                                                                                            continue;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // A comma, which separates function arguments,
                                                                                            // becomes a ValueType 6 entry with no Action.
                                                                                            if (RTLSupport.StringEqual(tmpclp2, ","))
                                                                                            {
                                                                                                __CLA_CVar_NumForG[iNumForG].ValueType = 6;
                                                                                                pos += 1;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // Any other character starts a word or a number;
                                                                                                // oPos is where FindOperator reports that the token
                                                                                                // ends, and -1 means the rest of the formula is the
                                                                                                // final token.
                                                                                                oPos = ((short)(this.FindOperator(iformula, pos)));
                                                                                                if ((oPos == -1))
                                                                                                {
                                                                                                    // Takes everything from pos to the end of the
                                                                                                    // clipped text. With a clipped length of 10 and pos
                                                                                                    // 7, the length is 10 - 7 + 1 = 4, covering
                                                                                                    // characters 7 to 10.
                                                                                                    SubString.AssignString(RTLProcs.SUB(iformula, pos, (RTLProcs.LEN(RTLProcs.CLIP(iformula)) - pos + 1)));
                                                                                                    // Classification order: a multi-argument function
                                                                                                    // name first, then a single-argument function, and
                                                                                                    // otherwise a number. Because the two id tables
                                                                                                    // overlap, it is the ValueType (5 or 4) that records
                                                                                                    // which table matched.
                                                                                                    oper = ((short)(this.GetFuncMultId(SubString)));
                                                                                                    if ((oper >= 0))
                                                                                                    {
                                                                                                        __CLA_CVar_NumForG[iNumForG].Action = ((byte)(oper));
                                                                                                        __CLA_CVar_NumForG[iNumForG].ValueType = 5;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        oper = ((short)(this.GetFunctionId(SubString)));
                                                                                                        if ((oper >= 0))
                                                                                                        {
                                                                                                            __CLA_CVar_NumForG[iNumForG].Action = ((byte)(oper));
                                                                                                            __CLA_CVar_NumForG[iNumForG].ValueType = 4;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            // Text that names no function is converted with
                                                                                                            // CastStringToReal and stored in ValueReal as a
                                                                                                            // ValueType 1 entry.
                                                                                                            __CLA_CVar_NumForG[iNumForG].ValueType = 1;
                                                                                                            __CLA_CVar_NumForG[iNumForG].ValueReal = RTLSupport.CastStringToReal(SubString);
                                                                                                            // A pending unary minus is applied here and cleared,
                                                                                                            // so "-3" at the start of a formula stores -3.
                                                                                                            if (minus)
                                                                                                            {
                                                                                                                __CLA_CVar_NumForG[iNumForG].ValueReal = (__CLA_CVar_NumForG[iNumForG].ValueReal * -1);
                                                                                                                minus = false;
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                    // This is the last token, so the entry is counted
                                                                                                    // here and the loop is left; the break skips the
                                                                                                    // increment at the bottom.
                                                                                                    iNumForG += 1;
                                                                                                    break;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // The token is the text from pos up to, but not
                                                                                                    // including, the operator at oPos.
                                                                                                    SubString.AssignString(RTLProcs.SUB(iformula, pos, (oPos - pos)));

                                                                                                    
                                                                                                    // Because "X" is also the multiplication sign, a
                                                                                                    // token "MA" followed by an X is rebuilt as "MAX"
                                                                                                    // before the lookup.
                                                                                                    if ((RTLSupport.StringEqual(RTLProcs.UPPER(RTLProcs.CLIP(SubString)), "MA") 
                                                                                                                && RTLSupport.StringEqual(RTLProcs.UPPER(RTLProcs.SUB(iformula, oPos, 1)), "X")))
                                                                                                    {
                                                                                                        SubString.AssignString("MAX");
                                                                                                    }
                                                                                                    // Same classification as in the end-of-formula
                                                                                                    // branch: multi-argument function, then
                                                                                                    // single-argument function, then number.
                                                                                                    oper = ((short)(this.GetFuncMultId(SubString)));
                                                                                                    if ((oper >= 0))
                                                                                                    {
                                                                                                        __CLA_CVar_NumForG[iNumForG].Action = ((byte)(oper));
                                                                                                        __CLA_CVar_NumForG[iNumForG].ValueType = 5;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        oper = ((short)(this.GetFunctionId(SubString)));
                                                                                                        if ((oper >= 0))
                                                                                                        {
                                                                                                            __CLA_CVar_NumForG[iNumForG].Action = ((byte)(oper));
                                                                                                            __CLA_CVar_NumForG[iNumForG].ValueType = 4;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            __CLA_CVar_NumForG[iNumForG].ValueType = 1;
                                                                                                            __CLA_CVar_NumForG[iNumForG].ValueReal = RTLSupport.CastStringToReal(SubString);
                                                                                                            if (minus)
                                                                                                            {
                                                                                                                __CLA_CVar_NumForG[iNumForG].ValueReal = (__CLA_CVar_NumForG[iNumForG].ValueReal * -1);
                                                                                                                minus = false;
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                    // pos stops on the operator character, which the
                                                                                                    // next pass then reads as its own token.
                                                                                                    pos = oPos;  /* to allow for '(' or ')' */
                                                                                                    // Action 6 with ValueType 5 is only produced by MAX
                                                                                                    // ("%" is also Action 6 but has ValueType 3). For
                                                                                                    // MAX the X at oPos is stepped over so it is not
                                                                                                    // read as a multiplication.
                                                                                                    if (((__CLA_CVar_NumForG[iNumForG].Action == 6) 
                                                                                                                && (__CLA_CVar_NumForG[iNumForG].ValueType == 5)))
                                                                                                    {
                                                                                                        pos += 1;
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
                    }
                    // Every branch that writes an entry ends here, so each pass that writes adds
                    // exactly one entry.
                    iNumForG += 1;
                }
                // oper becomes the index of the last entry written; with entries at 0, 1 and 2,
                // iNumForG is 3 and oper is 2.
                oper = ((short)((iNumForG - 1)));
            }
            // Walks back from the last entry, removing trailing separators; index 0 is never
            // visited because the loop stops above 0.
            iNumForG = oper;
            for (; (iNumForG > 0); iNumForG--)
            {
                // The walk stops at the first entry that is not a separator.
                if ((__CLA_CVar_NumForG[iNumForG].ValueType != 8))
                {
                    break;
                }
                // A trailing separator is cleared to ValueType 0, and the count drops by one. If
                // the last entry is number 4 followed by a "|" at 5, index 5 is cleared and
                // NumForGCount becomes 4.
                __CLA_CVar_NumForG[iNumForG].ValueType = 0;
                oper = ((short)((iNumForG - 1)));
            }
            // NumForGCount holds the index of the last kept entry, not a count of entries. It is 0
            // both for an empty formula and for a one-entry formula.
            NumForGCount = oper;
        }
        
        /// <summary>
        /// Reads the pool number that follows a match in oldstr, maps it to a pool id for lseid,
        /// and looks that pool up in the global poolq queue. When that pool's depr flag is set, it
        /// returns oldstr with strmatch replaced by the rewritten match text; otherwise it returns
        /// oldstr as it was.
        /// </summary>
        [NonProcAttribute()]
        private ClaString ReplacePoolId([ClaType(EClaType.String), ParamType(EParamType.Value)] ClaString __CLA_oldstr__CLA_ID_39, int strloc, int slen, int lseid, [ClaType(EClaType.String), ParamType(EParamType.Value)] ClaString __CLA_strmatch__CLA_ID_40)
        {
            ClaString oldstr = new ClaString(__CLA_oldstr__CLA_ID_39.ToString());
            ClaString strmatch = new ClaString(__CLA_strmatch__CLA_ID_40.ToString());
            ClaString outstr = new ClaString();
            ClaString tmpstr = new ClaString();
            ClaString cbstrnew = new ClaString();
            int strlen = 0;
            int tempvar = 0;
            int poolid = 0;
            int poolno = 0;
            ClaString poolstr = new ClaString();
            ClaString cbstr2 = new ClaString();
            strlen = RTLProcs.LEN(oldstr);
            outstr.AssignString("");
            // cbstr2 is strmatch passed through par.ReplaceString with "Bal" and "Depr" as the
            // search and replacement arguments, and it serves as the replacement text below.
            cbstr2.AssignString(par.ReplaceString(strmatch, new ClaString("Bal", ClaString.EStringKind.Fixed), new ClaString("Depr", ClaString.EStringKind.Fixed), 0));
            // Takes the text after the match: it starts at strloc + slen - 1 and has length strlen
            // - strloc - (slen - 1). With strlen 20, strloc 5 and slen 4, that is 12 characters
            // starting at position 8.
            tmpstr.AssignString(RTLProcs.SUB(oldstr, ((strloc + slen) 
                                - 1), ((strlen - strloc) 
                            - (slen - 1))));
            // The first match of the ",|)" pattern ends the pool number.
            tempvar = RTLProcs.STRPOS(tmpstr, ",|)", false);
            // poolstr is the text before that delimiter, and CastStringToLong converts it to the
            // pool number.
            poolstr.AssignString(RTLProcs.SUB(tmpstr, 0, (tempvar - 1)));
            poolno = RTLSupport.CastStringToLong(poolstr);
            // The pool number is combined with lseid through par.GetPoolId to give the id used as
            // the queue key.
            poolid = par.GetPoolId(poolno, lseid);
            // The key field is filled in first because GET with a key reads the matching entry
            // into the record buffer, and depr is read from that buffer.
            GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.newpoolid = poolid;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_poolq, new int[] { 3 });
            if (GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.depr)
            {
                // Every occurrence of strmatch in oldstr is handed to ReplaceString with cbstr2 as
                // the replacement.
                outstr.AssignString(par.ReplaceString(oldstr, strmatch, cbstr2, 0));
            }
            else
            {
                outstr.AssignString(oldstr);
            }
            // Returns a fresh ClaString built from the text, so the caller receives a separate
            // string rather than the local outstr.
            return new ClaString(outstr.ToString());
        }
        
        /// <summary>
        /// Returns 0 for values whose magnitude lies just around 0.001, and otherwise returns the
        /// input unchanged. For example 0.001 and -0.001 give 0, while 0.0011 and -0.7 are returned
        /// as they are.
        /// </summary>
        [NonProcAttribute()]
        public double FixBfactor(double Bfact)
        {
            double rvar = 0;
            // The band is open at both ends, 0.000999999 < |Bfact| < 0.00100001, so it is both the
            // sign and tiny rounding errors around 0.001 that are absorbed.
            if (((RTLProcs.ABS(Bfact) > 0.000999999) 
                        && (RTLProcs.ABS(Bfact) < 0.00100001)))
            {
                rvar = 0;
            }
            else
            {
                rvar = Bfact;
            }
            // Values below -0.5 always keep their input value.
            if ((Bfact < -0.5))
            {
                rvar = Bfact;
            }
            return ((double)(rvar));
        }
        
        /// <summary>
        /// Derives a stream code from the record currently loaded into the global For_File buffer;
        /// it reads StreamSwitch[3], then StreamSwitch[8] or ProductCode. The record must already
        /// be loaded, because the method reads only that buffer.
        /// </summary>
        [NonProcAttribute()]
        public int GetCorpStream()
        {
            int rval = 0;
            rval = 0;
            // StreamSwitch[3] equal to 1 gives 1, whatever the other fields hold.
            if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[3] == 1))
            {
                rval = 1;
            }
            else
            {
                if ((GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[3] == 3))
                {
                    // When StreamSwitch[3] is 3, StreamSwitch[8] selects the code: 1 gives 2, 2
                    // gives 3, 4 gives 5, 5 gives 9 and 6 gives 8.
                    switch (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.StreamSwitch[8])
                    {
                        case 1:
                            rval = 2;
                            break;
                        case 2:
                            rval = 3;
                            break;
                        case 4:
                            rval = 5;
                            break;
                        case 5:
                            rval = 9;
                            break;
                        case 6:
                            rval = 8;
                            break;
                        // Any other StreamSwitch[8] value, including 3, gives -1.
                        default:
                            rval = -1;
                            break;
                    }
                }
                else
                {
                    // For any other StreamSwitch[3] value the product code decides: 4 gives 6, 18
                    // gives 7, and anything else gives -1.
                    switch (GlobalFor_FileCl.__CLA_CVar_For_File.__CLA_CVar_Record.ProductCode)
                    {
                        case 4:
                            rval = 6;
                            break;
                        case 18:
                            rval = 7;
                            break;
                        default:
                            rval = -1;
                            break;
                    }
                }
            }
            // Every branch assigns rval, so the initial 0 is never returned; callers see 1 to 9 or
            // -1.
            return rval;

        }
        
        /// <summary>
        /// Copies the qualifierprojs queue into the CaseProjectionQualifier DataTable, keeping one
        /// row per lse_id and ArcSeq pair. It then empties the queue and calls ImportTables, so the
        /// rows must be in the table before that call.
        /// </summary>
        [NonProcAttribute()]
        private void doProjQual()
        {
            System.Data.DataRow newrow;

            // The true and false calls to LogTimeCum bracket the work and measure the time taken
            // under the "doProjQual" label.
            par.LogTimeCum(new ClaString("doProjQual"), true);
            {
                int i;
                // The record count is read once before the loop, so the bound is fixed for the
                // whole loop.
                int upperLimit2 = RTLProcs.RECORDS(__CLA_CVar_qualifierprojs);
                for (i = 1; (i <= upperLimit2); i += 1)
                {
                    // Entries are read by position from 1 upwards; a read error ends the loop
                    // early, and the queue is still freed and ImportTables still runs.
                    RTLProcs.GET(__CLA_CVar_qualifierprojs, i);
                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                        break;
                    }
                    // Fills the key of the cpqdoneq queue with this entry's pair to test whether
                    // the pair has already been written.
                    __CLA_CVar_cpqdoneq.__CLA_RECORD.lseid = __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id;
                    __CLA_CVar_cpqdoneq.__CLA_RECORD.arcid = __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq;
                    RTLProcs.GET(__CLA_CVar_cpqdoneq, 1, 2);
                    // A failed GET means the pair has not been seen, so only the first entry for
                    // each pair produces a row; later duplicates are skipped.
                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                        newrow = CaseProjectionQualifier.NewRow();
                        // Column 0 holds the queue position i, so when duplicates are skipped the
                        // values in this column have gaps.
                        newrow[0] = i;
                        newrow[1] = __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id;
                        newrow[2] = __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq;
                        newrow[3] = __CLA_CVar_qualifierprojs.__CLA_RECORD.ProjHasPrecedence;
                        newrow[4] = __CLA_CVar_qualifierprojs.__CLA_RECORD.RecompletionOffset;

                        CaseProjectionQualifier.Rows.Add(newrow);

                        // The pair is recorded in cpqdoneq after the row is added. cpqdoneq is not
                        // freed here, so pairs recorded by an earlier call are also skipped.
                        __CLA_CVar_cpqdoneq.__CLA_RECORD.lseid = __CLA_CVar_qualifierprojs.__CLA_RECORD.lse_id;
                        __CLA_CVar_cpqdoneq.__CLA_RECORD.arcid = __CLA_CVar_qualifierprojs.__CLA_RECORD.ArcSeq;
                        RTLProcs.ADD(__CLA_CVar_cpqdoneq);
                    }
                }
            }
            // Empties qualifierprojs once all of its entries have been copied, so the next call
            // starts with only the entries added after this point.
            RTLProcs.FREE(__CLA_CVar_qualifierprojs);
            this.ImportTables();
            par.LogTimeCum(new ClaString("doProjQual"), false);
        }
    }
}
#pragma warning restore 1591
