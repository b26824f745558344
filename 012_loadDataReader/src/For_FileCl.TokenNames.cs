using System;
using Clarion;

namespace loadDataReader
{
    public partial class For_FileCl : claTableClass
    {
        /// <summary>The economic variable names GetProdValTypeFromEconVar knows, for turning a value type back into its name.</summary>
        private static readonly string[] EconVarNames =
        {
            "PRESHRGRS", "SHRGRS", "NET", "MONTHLY", "ANNUAL", "GROSSTECHEUR", "PRESHRWI", "SHRWI", "PRICE", "REVNET",
            "REVGRS", "OPCOSTGRS", "OPCOSTNET", "TRNCOSTGRS", "TRNCOSTNET", "OTHCOSTGRS", "OTHCOSTNET", "ROYGRS", "ROYNET",
            "STTAXGRS", "STTAXNET", "LOCTAXGRS", "LOCTAXNET", "FEDTAXGRS", "FEDTAXNET", "DEPLGRS", "DEPLNET", "DEPRGRS",
            "DEPRNET", "TAXGRS", "TAXNET", "OPCOSTRATE", "TRNCOSTRATE", "OTHCOSTRATE", "WELLCOSTRATE", "WELLCOSTGRS",
            "WELLCOSTNET", "FIXCOSTRATE", "FIXCOSTGRS", "FIXCOSTNET", "COSTGRS", "COSTNET", "INVMONTHGRS", "INVFIRSTDATE",
            "INVMONTHNET", "INVYEARGRS", "INVYEARNET", "INVCUMGRS", "INVCUMNET", "DEPRMONTHGRS", "DEPRMONTHNET",
            "DEPRYEARGRS", "DEPRYEARNET", "DEPRCUMGRS", "DEPRCUMNET", "NONCASH", "CUM", "PRIOR", "PARTNER", "ARCHIVE",
            "QUARTERLY", "GROSSTECHREM", "GROSSECLREM", "QUARTERLYSHR", "GRAVITY", "PRODNAME", "CALCINVMONTHGRS",
            "CALCINVMONTHNET", "CALCDEPRMONTHGRS", "CALCDEPRMONTHNET", "CALCDEPRYEARGRS", "CALCDEPRYEARNET",
            "CALCINVCUMGRS", "CALCINVCUMNET", "CALCDEPRCUMGRS", "CALCDEPRCUMNET", "RINGFENCEGLOBAL", "INVASOFTOECL"
        };

        /// <summary>The keywords of the date family (75) and of the interest family (83), by their GetMiscId code.</summary>
        private static readonly string[] DateKeywords = { "", "ASOF", "STARTHIST", "MAJSEG1", "CURRENTDATE", "ECL", "ENDHIST", "FIRSTMONTHOFYEAR", "LASTMONTHOFYEAR", "FIRSTPRODUCTION", "MONTHFRAC" };
        private static readonly string[] InterestKeywords = { "", "REVINT", "WORKINT", "ENERGYFACTOR", "NPINT", "RINGFENCESUM", "RESERVECLASS", "TOTALDEPTH", "INHERITEDRISK", "COMPOUNDEDRISK", "VOLUMEMULT", "CASEMULT", "RESERVECATEGORY" };

        /// <summary>The text of operator code Action as SortFormula reads it: 1 *, 2 +, 3 -, 4 /, 5 ^, 6 %, 7 &gt;, 8 &gt;=, 9 &lt;, 10 &lt;=, 11 &lt;&gt;, 12 =, 13 (, 14 ).</summary>
        [NonProc]
        public ClaString GetOperatorStr(byte Action)
        {
            string[] ops = { "", "*", "+", "-", "/", "^", "%", ">", ">=", "<", "<=", "<>", "=", "(", ")" };
            return new ClaString(Action < ops.Length ? ops[Action] : "");
        }

        /// <summary>The name of single-argument function code Action (the inverse of GetFunctionId). The oil-equivalent
        /// functions 13 to 19 take the bracket that follows them in with their name.</summary>
        [NonProc]
        public ClaString GetFunctionStr(byte Action)
        {
            string[] names = { "", "LN", "LOG", "SQRT", "ABS", "SIN", "COS", "TAN", "ASIN", "ACOS", "ATAN", "MONTH", "YEAR",
                "OILEQVOLGAS", "OILEQVOLNGL", "OILEQVOLCONDENSATE", "OILEQVOLETHANE", "OILEQVOLPROPANE", "OILEQVOLBUTANE", "OILEQVOLPENTANEPLUS" };
            if (Action >= names.Length) return new ClaString("");
            return new ClaString(Action >= 13 ? names[Action] + "(" : names[Action]);
        }

        /// <summary>The name of multi-argument function or keyword code Action (the inverse of GetFuncMultId).</summary>
        [NonProc]
        public ClaString GetFuncMultStr(byte Action)
        {
            string[] names = { "", "IF", "AND", "OR", "NOT", "INRANGE", "MAX", "MIN", "DATE", "ADDMONTHSTODATE", "MONTHSBETWEENDATES",
                "COMPARE", "TRANCHEFACTOR", "FLOOR", "CEILING", "INITBALANCE", "DEDUCTBALANCE", "ADDBALANCE", "GETBALANCE", "GETLASTBALANCE",
                "ROUND", "INT" };
            return new ClaString(Action < names.Length ? names[Action] : "");
        }

        /// <summary>
        /// The text of a variable of a formula: a keyword of the date (75) or interest (83) family,
        /// else the product's label with its economic value type in brackets, as in Oil[PRICE].
        /// A product code not in ProductNameQ gives "Unknown".
        /// </summary>
        [NonProc]
        public ClaString GetVariableStr(int PCode, byte ProdValType)
        {
            if (ProdValType == 75)
                return new ClaString(PCode > 0 && PCode < DateKeywords.Length ? DateKeywords[PCode] : "Unknown");
            if (ProdValType == 83)
                return new ClaString(PCode > 0 && PCode < InterestKeywords.Length ? InterestKeywords[PCode] : "Unknown");
            GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode = PCode;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 1 });
            if (RTLProcs.ERRORCODE() != 0)
                return new ClaString("Unknown");
            string label = RTLProcs.CLIP((string)GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr);
            if (ProdValType > 0)
            {
                foreach (string name in EconVarNames)
                {
                    if (GetProdValTypeFromEconVar(new ClaString(name)) == ProdValType)
                        return new ClaString(label + "[" + name + "]");
                }
            }
            return new ClaString(label);
        }

        /// <summary>
        /// The formula of NumForG as plain text, token after token with no flat decks or static
        /// variables made, so that a formula of numbers can be evaluated. Stops at the first empty
        /// entry and is never longer than 1000 characters.
        /// </summary>
        [NonProc]
        public ClaString NumFormToBigStrOld()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; i <= 99 && text.Length < 1000; i++)
            {
                NumForG entry = __CLA_CVar_NumForG[i];
                switch (entry.ValueType)
                {
                    case 0:
                        i = 100;
                        break;
                    case 1:
                        text.Append(entry.ValueReal.ToString(RTLSupport.ClaCulture));
                        break;
                    case 2:
                        text.Append(RTLProcs.CLIP((string)GetVariableStr(entry.PCode, entry.ProdValType)));
                        break;
                    case 3:
                        string op = (string)GetOperatorStr(entry.Action);
                        text.Append(entry.Action == 13 || entry.Action == 14 ? op : " " + op + " ");
                        break;
                    case 4:
                        text.Append((string)GetFunctionStr(entry.Action));
                        if (entry.Action >= 13) i++;
                        break;
                    case 5:
                        text.Append((string)GetFuncMultStr(entry.Action));
                        break;
                    case 6:
                        text.Append(",");
                        break;
                    case 8:
                        text.Append("\r\n");
                        break;
                }
            }
            return new ClaString(RTLProcs.CLIP(text.Length > 1000 ? text.ToString(0, 1000) : text.ToString()));
        }

        /// <summary>
        /// The product code a forecast record is filed under. The legacy files keep each forecast
        /// under its own product code, so the code is returned as it is.
        /// </summary>
        [NonProc]
        public int GetProdIdByType(int pcode, int streamSwitch3, int streamSwitch7, bool isCurArc)
        {
            return pcode;
        }
    }
}
