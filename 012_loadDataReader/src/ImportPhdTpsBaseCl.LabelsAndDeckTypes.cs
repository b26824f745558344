/*
 * Helpers for an import run. They find or create stream records for products, turn label text into
 * identifier-like strings, map type codes to deck type codes, push DataTables through iAdo with
 * retries, and register group properties for a case once per scenario. Several methods read and
 * write the shared record buffers of GlobalFileDefine queues and files: ProductNameQ, CorpStreamQ,
 * lsedata, PartQ, PartListQ, GroupQ and UserErrorQ. A GET in one method therefore changes what the
 * next method sees in that buffer. Errors are mostly logged or queued to UserErrorQ rather than
 * thrown to the caller.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using Clarion;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;

namespace loadDataReader
{
    public partial class ImportPhdTpsBaseCl
    {
        #region Processes

        /// <summary>
        /// Returns the stream id for product pcode, either from the CorpStreamQ cache or by
        /// inserting a new corp.Stream row. A result of 0 means no product name was found, the
        /// product is marked deleted, or the insert did not complete. A new product uses OrigName
        /// as its name; any other product passes OrigName through CheckUnLabel first. lseid is only
        /// used when logging an error.
        /// </summary>
        [NonProc]
        public int GetSchedExpStream(int lseid, int pcode)
        {
            int iret = 0;
            CorpStreamStruc cStream;
            ClaString label = new ClaString();
            ClaString Prodname = new ClaString();
            int newid = 0;
            // Looks the product up by pcode on key 1. On a miss the name stays empty, and an empty
            // name blocks creating a stream below.
            GlobalFileDefine.ProductNameQ.__CLA_RECORD.Pcode = pcode;
            Clarion.RTLProcs.GET(GlobalFileDefine.ProductNameQ, new int[] { 1 });
            if (Clarion.RTLProcs.ERRORCODE() == 0)
            {
                if (GlobalFileDefine.ProductNameQ.__CLA_RECORD.newprod == true)
                {
                    Prodname.Value = (string)GlobalFileDefine.ProductNameQ.__CLA_RECORD.OrigName;
                }
                else
                {
                    Prodname.Value = (string)CheckUnLabel(GlobalFileDefine.ProductNameQ.__CLA_RECORD.OrigName, "Stream");
                } //if new
            }
            else
            {
                Prodname.Value = "";
            } //if
            //look for a stream with this label
            Clarion.RTLProcs.CLEAR(GlobalFileDefine.CorpStreamQ.__GetRecord());
            // The cache is searched by the clipped, upper-cased name, the same form stored at the
            // end. Names that differ only in case or trailing spaces therefore share one stream.
            GlobalFileDefine.CorpStreamQ.__CLA_RECORD.Label.Value = RTLProcs.UPPER(Clarion.RTLProcs.CLIP(Prodname.Value));
            Clarion.RTLProcs.GET(GlobalFileDefine.CorpStreamQ, new int[] { 1 });
            if (Clarion.RTLProcs.ERRORCODE() == 0)
            {
                iret = GlobalFileDefine.CorpStreamQ.__CLA_RECORD.CorpStreamId;
                // On a cache hit the stream is reused. If the product is new and not deleted, its
                // existing corporate product is removed first, found by its ShowDescr label.
                if (GlobalFileDefine.ProductNameQ.__CLA_RECORD.deleted == false && GlobalFileDefine.ProductNameQ.__CLA_RECORD.newprod == true)
                {
                    //delete the existing product, we're going to overwrite it anyway
                    DelCorpProductbyLabel(RTLProcs.CLIP((string)GlobalFileDefine.ProductNameQ.__CLA_RECORD.ShowDescr));
                }
            }
            else if (Equals(Prodname.Value, "") == false && GlobalFileDefine.ProductNameQ.__CLA_RECORD.deleted == false)
            {
                // Same cleanup as on a cache hit, but keyed by the product name itself, since no
                // cached stream exists yet.
                if (GlobalFileDefine.ProductNameQ.__CLA_RECORD.newprod == true)
                {
                    DelCorpProductbyLabel(RTLProcs.CLIP(Prodname.Value));
                }
                iret = 0;
                cStream = new CorpStreamStruc();
                // The abbreviation starts as a substring of at most 10 characters. CheckUnLabel
                // may lengthen it, and any result over 10 falls back to a 5-character prefix plus
                // a random number from 0 to 9999, such as the prefix followed by 4821.
                label.Value = RTLProcs.SUB(Prodname.Value, 0, 10);
                label.Value = (string)CheckUnLabel(label, "Stream");
                if (label.Length > 10)
                {
                    label.Value = RTLProcs.SUB(Prodname.Value, 0, 5) + RTLProcs.RANDOM(0, 9999);
                }
                // The struct only carries values into the SQL below; StreamId and Status are not
                // part of the insert.
                cStream.StreamId = -1;
                cStream.Status = RecordStatus.Clean;
                cStream.Label = RTLProcs.CLIP(Prodname.Value);
                cStream.Abbr = RTLProcs.CLIP(label.Value);
                cStream.StreamCategoryId = 3;
                cStream.NetInterest = 2;
                cStream.ECLInterest = 1;
                cStream.InputStream = 0;
                cStream.InputInterest = 0;
                cStream.DoNotDelete = 0;
                try
                {
                    // Abbr must not already exist in corp.Stream; if a row matches, the
                    // abbreviation is replaced by the prefix plus a random number. Single quotes
                    // are doubled because the values are formatted straight into the SQL text.
                    string sql5 = "select StreamId from corp.Stream cs where cs.Abbr = '{0}'";
                    sql5 = string.Format(sql5, cStream.Abbr.Replace("'", "''"));
                    newid = QuerySingleValue(sql5);
                    if (newid > 0)
                    {
                        label.Value = RTLProcs.SUB(Prodname.Value, 0, 5) + RTLProcs.RANDOM(0, 9999);
                        cStream.Abbr = RTLProcs.CLIP(label.Value);
                    }
                    // StreamCategoryId is written to the StreamType column. The value returned by
                    // QueryWithIdOut becomes the method's result.
                    string sql7 = "insert into corp.Stream (Label, Abbr, StreamType, NetInterest"+
                        ", ECLInterest, InputStream, InputInterest, DoNotDelete, AnnualSum) "+
                        "values('{0}','{1}',{2},{3},{4},{5},{6},{7},{8})";
                    sql7 = string.Format(sql7, cStream.Label.Replace("'", "''"), cStream.Abbr.Replace("'", "''"), cStream.StreamCategoryId, cStream.NetInterest,
                      cStream.ECLInterest, cStream.InputStream, cStream.InputInterest, cStream.DoNotDelete,
                      Clarion.RTLSupport.CastBoolToString(cStream.AnnualSum));
                    iret = QueryWithIdOut(sql7);
                }
                catch (Exception e)
                {
                    // The error is logged and not rethrown. iret keeps the value it had, 0 if the
                    // insert did not return, and that value is still cached below.
                    LogError(lseid, "Error adding scheduled expense : " + e.Message);
                }
                // Caching the id under the upper-cased name means the next call for the same
                // product takes the hit path at the lookup above instead of inserting again.
                GlobalFileDefine.CorpStreamQ.__CLA_RECORD.Label.Value = RTLProcs.UPPER(Clarion.RTLProcs.CLIP(Prodname.Value));
                GlobalFileDefine.CorpStreamQ.__CLA_RECORD.CorpStreamId = iret;
                GlobalFileDefine.CorpStreamQ.__CLA_RECORD.Abbr.Value = RTLProcs.CLIP(label.Value);
                Clarion.RTLProcs.ADD(GlobalFileDefine.CorpStreamQ);
            } //if
            return iret;
        }

        /// <summary>
        /// Normalizes the text through FixStringScenQual, then prefixes "z" when the first
        /// character is a digit. For example "3 Phase" becomes "3_Phase" and then "z3_Phase".
        /// </summary>
        [NonProc]
        public ClaString FixString([ClaType(EClaType.CString), ParamType(EParamType.Value)] ClaString OldString)
        {
            ClaString tStr1 = new ClaString((string)OldString, false);
            ClaString Newstring = new ClaString();
            Newstring.Value = (string)FixStringScenQual(tStr1);
            if (RTLProcs.INSTRING(RTLProcs.SUB(Newstring.Value, 0, 1), "$0123456789") > 0)
            {
                Newstring.Value = "z" + Newstring.Value;
            }
            return new ClaString(Newstring.Value, ClaString.EStringKind.CString);
        }

        /// <summary>
        /// Turns free text into an identifier-like token. Whitespace becomes underscores first,
        /// then symbols are spelled out or removed in a fixed order. For example "A &amp; B/C (x)"
        /// becomes "A_&amp;_B/C_(x)", then "A_and_B/C_(x)", then "A_and_BdivC_(x)", and finally
        /// "A_and_BdivC_x".
        /// </summary>
        [NonProc]
        public ClaString FixStringScenQual([ClaType(EClaType.CString), ParamType(EParamType.Value)] ClaString OldString)
        {
            ClaString tStr1 = new ClaString((string)OldString, false);
            ClaString Newstring = new ClaString();
            Newstring.Value = Regex.Replace(RTLProcs.CLIP((string)tStr1), @"\s", "_");
            string newstr = RTLProcs.CLIP(Newstring.Value);
            // A lone slash becomes "Num" instead of going through the "div" replacement.
            if (Equals(newstr, "/"))
            {
                Newstring.Value = "Num";
            }
            // These two exact values return early with "/" turned into "#", skipping the
            // replacement of "#" by "Num" below. Both come out as "BHP#Z".
            if (Equals(RTLProcs.CLIP(Newstring.Value), "BHP/Z") || Equals(RTLProcs.CLIP(Newstring.Value), "BHP#Z"))
            {
                Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"/", "#");
                return new ClaString(Newstring.Value, ClaString.EStringKind.CString);
            }
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\#", "Num");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"&", "and");
            // Whitespace was already replaced above, so the spaces put in for commas stay in the
            // result; "a,b" becomes "a b".
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @",", " ");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"/", "div");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\$", "Dol");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\*", "_");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\)", "");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\(", "");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\[", "");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\]", "");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\-", "_");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\+", "Plus");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\{", "br");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\}", "br");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\'", "");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @"\.", "point");
            // A leading underscore, whether from whitespace, "-" or "*", gets "zz" in front. For
            // example "-Oil" becomes "_Oil" and then "zz_Oil".
            if (Equals(RTLProcs.SUB(Newstring.Value, 0, 1), "\x005F"))
            {
                Newstring.Value = "zz" + Newstring.Value;
            }
            return new ClaString(Newstring.Value, ClaString.EStringKind.CString);
        }

        /// <summary>
        /// Returns "Blank" for an empty or all-space value. Otherwise it removes the literal tokens
        /// {incr} and {inc1} through {inc4} from the clipped text, so "Rate{inc2}" becomes "Rate".
        /// A value made only of such tokens comes back empty, not "Blank", because the blank check
        /// runs before the removal.
        /// </summary>
        [NonProc]
        public ClaString FixBlankString([ClaType(EClaType.CString), ParamType(EParamType.Value)] ClaString OldString)
        {
            ClaString tStr1 = new ClaString((string)OldString, false);
            var ret = new ClaString();
            if (Equals(RTLProcs.CLIP((string)tStr1), ""))
                ret.Value = "Blank";
            else
            {
                ret.Value = RTLProcs.CLIP((string)tStr1);
                ret.Value = Regex.Replace(RTLProcs.CLIP(ret.Value), @"\{incr}", "");
                ret.Value = Regex.Replace(RTLProcs.CLIP(ret.Value), @"\{inc1}", "");
                ret.Value = Regex.Replace(RTLProcs.CLIP(ret.Value), @"\{inc2}", "");
                ret.Value = Regex.Replace(RTLProcs.CLIP(ret.Value), @"\{inc3}", "");
                ret.Value = Regex.Replace(RTLProcs.CLIP(ret.Value), @"\{inc4}", "");
            }
            return new ClaString(ret.Value, ClaString.EStringKind.CString);
        }
        
        /// <summary>
        /// Trims both ends, drops apostrophes and turns commas into spaces. For example " it's, ok
        /// " becomes "its, ok" and then "its  ok".
        /// </summary>
        [NonProc]
        public ClaString CleanString([ClaType(EClaType.CString), ParamType(EParamType.Value)] ClaString OldString)
        {
            ClaString tStr1 = new ClaString((string)OldString, false);
            ClaString Newstring = new ClaString();
            string newstr = RTLProcs.CLIP((string)tStr1);
            Newstring.Value = Regex.Replace(newstr.Trim(), @"\'", "");
            Newstring.Value = Regex.Replace(RTLProcs.CLIP(Newstring.Value), @",", " ");
            return new ClaString(Newstring.Value, ClaString.EStringKind.CString);
        }

        /// <summary>
        /// teststr is clipped and used as a regular expression pattern; OldString is the text
        /// searched, without clipping. Metacharacters in teststr keep their regex meaning, which is
        /// why callers such as iAdoImportTable pass plain words.
        /// </summary>
        [NonProc]
        public bool StringContains([ClaType(EClaType.CString), ParamType(EParamType.Value)] ClaString teststr,
            [ClaType(EClaType.CString), ParamType(EParamType.Value)] ClaString OldString)
        {
            ClaString tStr1 = new ClaString((string)teststr, false);
            ClaString tStr2 = new ClaString((string)OldString, false);
            bool retval = false;
            ClaString ltest = new ClaString();
            ltest.Value = RTLProcs.CLIP((string)tStr1);
            retval = Regex.IsMatch(tStr2.Value, ltest.Value);
            return retval;
        }

        /// <summary>
        /// Each single quote is replaced with a double-quote character rather than removed, so
        /// "it's" becomes it"s.
        /// </summary>
        [NonProc]
        public ClaString FixStringSQL([ClaType(EClaType.CString), ParamType(EParamType.Value)] ClaString OldString)
        {
            ClaString tStr1 = new ClaString((string)OldString, false);
            ClaString Newstring = new ClaString();
            //Clean the ' chars from the file
            Newstring.Value = Regex.Replace(RTLProcs.CLIP((string)tStr1), @"\'", "\"");
            return new ClaString(Newstring.Value, ClaString.EStringKind.CString);
        }


        /// <summary>
        /// Maps a type code to a deck type code; addtype &gt; 0 picks the second variant for codes
        /// that have two. Codes 2, 9 to 14 and 18 give 15 or 14, and code 17 gives 16 or 1. Code 1
        /// gives 2, codes 3 to 8 give 9, and 15, 16 and any unlisted code give 0. For example
        /// getdecktype(12, 0) is 14 and getdecktype(12, 3) is 15.
        /// </summary>
        [NonProc]
        public int getdecktype(int mpvtype, int addtype)
        {
            int decktype = 0;
            switch (mpvtype)
            {
                case 1:
                    decktype = 2;
                    break;
                case 2:
                    if (addtype > 0)
                    {
                        decktype = 15;
                    }
                    else
                    {
                        decktype = 14;
                    }
                    break;
                case 3:
                    decktype = 9;
                    break;
                case 4:
                    decktype = 9;
                    break;
                case 5:
                    decktype = 9;
                    break;
                case 6:
                    decktype = 9;
                    break;
                case 7:
                    decktype = 9;
                    break;
                case 8:
                    decktype = 9;
                    break;
                case 9:
                    if (addtype > 0)
                    {
                        decktype = 15;
                    }
                    else
                    {
                        decktype = 14;
                    }
                    break;
                case 10:
                    if (addtype > 0)
                    {
                        decktype = 15;
                    }
                    else
                    {
                        decktype = 14;
                    }
                    break;
                case 11:
                    if (addtype > 0)
                    {
                        decktype = 15;
                    }
                    else
                    {
                        decktype = 14;
                    }
                    break;
                case 12:
                    if (addtype > 0)
                    {
                        decktype = 15;
                    }
                    else
                    {
                        decktype = 14;
                    }
                    break;
                case 13:
                    if (addtype > 0)
                    {
                        decktype = 15;
                    }
                    else
                    {
                        decktype = 14;
                    }
                    break;
                case 14:
                    if (addtype > 0)
                    {
                        decktype = 15;
                    }
                    else
                    {
                        decktype = 14;
                    }
                    break;
                case 18:
                    if (addtype > 0)
                    {
                        decktype = 15;
                    }
                    else
                    {
                        decktype = 14;
                    }
                    break;
                case 15:
                    decktype = 0;
                    break;
                case 16:
                    decktype = 0;
                    break;
                case 17:
                    if (addtype > 0)
                    {
                        decktype = 16;
                    }
                    else
                    {
                        decktype = 1;
                    }
                    break;
                default:
                    decktype = 0;
                    break;
            }

            return decktype;
        }

        /// <summary>
        /// Delegates to getdecktype, so both methods return the same code for the same arguments.
        /// </summary>
        [NonProc]
        public int getpubdecktype(int mpvtype, int addtype)
        {
            int decktype = 0;
            decktype = getdecktype(mpvtype, addtype);
            return decktype;
        }

        /// <summary>
        /// Returns true on failure and false on success. The file is read by key 1 only when the
        /// buffer holds a different lse_id, so repeated calls for the same case reuse the loaded
        /// record. Any other code that loads lsedata, such as SetGroupParent, changes what this
        /// method sees.
        /// </summary>
        [NonProc]
        public bool GetLseData(long lseid)
        {
            bool getfail = false;
            getfail = false;
            if (GlobalFileDefine.lsedata.__CLA_RECORD.lse_id != lseid)
            {
                GlobalFileDefine.lsedata.__CLA_RECORD.lse_id = (int)lseid;
                Clarion.RTLProcs.GET(GlobalFileDefine.lsedata, new int[] { 1 });
                if (Clarion.RTLProcs.ERRORCODE() != 0)
                {
                    // Clearing the buffer on a miss zeroes CaseCaseId, so the check below also
                    // fails. It also zeroes lse_id, so the next call for a nonzero id reads the
                    // file again.
                    Clarion.RTLProcs.CLEAR(GlobalFileDefine.lsedata.__GetRecord());
                    getfail = true;
                } //if
            } //if
            // Even a cached or freshly read record counts as a failure when it has no positive
            // CaseCaseId.
            if (GlobalFileDefine.lsedata.__CLA_RECORD.CaseCaseId <= 0)
            {
                getfail = true;
            } //if
            return getfail;
        }

        /// <summary>
        /// Sends dt through iAdo.ImportTable with up to five attempts. Only errors whose message
        /// contains "memory pressure" are retried, after a one-second pause; any other error ends
        /// the loop at its first failure. On success trycnt is set to 7 to leave the loop.
        /// </summary>
        [NonProc]
        public void iAdoImportTable(string label, string spname, DataTable dt)
        {
            int trycnt = 0;
            trycnt = 0;
            while (trycnt < 5)
            {
                try
                {
                    trycnt++;
                    iAdo.ImportTable(label, spname, dt);
                    trycnt = 7;
                }
                catch (Exception e)
                {
                    if (StringContains("memory pressure", e.Message))
                    {
                        //kick off a wait timer and try again later
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        trycnt = 5;
                    }
                    // Reached after the fifth memory-pressure failure, which still sleeps first,
                    // or after any other error. The table is written to CSV under label and the
                    // error is logged. A message naming IX_LgEconmic becomes a warning against the
                    // current lsedata case, and the raw error is logged as well only when TimerOn.
                    if (trycnt >= 5)
                    {
                        DatatabletoCSV(dt, label);
                        //handle multiple economic groups
                        if (StringContains("IX_LgEconmic", e.Message))
                        {
                            LogWarn(GlobalFileDefine.lsedata.__CLA_RECORD.lse_id,
                                "Unable to add case to more than one economic group. Check to ensure it belongs to the groups you intend.");
                            if (TimerOn)
                                LogError(label + " : " + e.Message);
                        }
                        else
                        {
                            LogError(label + " : " + e.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Upserts group properties for caseid once per PartQ entry through
        /// Groups.Upsert_CaseProperty. Each positive returned id is recorded in GroupQ alongside
        /// oldid. Exceptions are caught and added to UserErrorQ for the case, so a failure stops
        /// the remaining entries without reaching the caller.
        /// </summary>
        [NonProc]
        public void SetGroupParent(int caseid, int sumplot, int volint, int volgath, bool inctest, int ecolife, int caselife,
            bool debugmode, int oldid)
        {
            int anum = 0;
            int eflife = 0;
            int clife = 0;
            int retval = 0;
            int allowlate = 0;
            int onblended = 0;
            allowlate = 0;
            // allowlate is taken from the raw caselife, before caselife is range-checked below.
            if (caselife == 1)
            {
                allowlate = 1;
            }
            try
            {

                // sumplot codes 1, 2 and 5 are remapped to 1, 20 and 23, and other codes pass
                // through unchanged. For example 3 stays 3, which also turns blended ownership on
                // below.
                switch (sumplot)
                {
                    case 1:
                        anum = 1;
                        break;
                    case 2:
                        anum = 20;
                        break;
                    case 5:
                        anum = 23;
                        break;
                    default:
                        anum = sumplot;
                        break;
                }

                // A negative caseid returns here, after the mapping but before any queue or
                // database work.
                if (caseid < 0) return;
                eflife = ecolife;
                clife = caselife;
                // Values outside 1 to 2 fall back to 1; for example ecolife 0 sends 1 as
                // inEconomicLife.
                if (ecolife < 1 || ecolife > 2) eflife = 1;
                if (caselife < 1 || caselife > 2) clife = 1;
                if (anum == 1 || anum == 3)
                {
                    onblended = 1;
                }
                else
                {
                    onblended = 0;
                }
                for (int Q = 1, qcount = Clarion.RTLProcs.RECORDS(GlobalFileDefine.PartQ); Q <= qcount; Q++)
                {
                    Clarion.RTLProcs.GET(GlobalFileDefine.PartQ, Q);
                    if (Clarion.RTLProcs.ERRORCODE() != 0)
                    {
                        break;
                    }
                    // Entries with CorpScenarioId 1 are always processed. For the others, the
                    // case's lsedata row is loaded by key 5, and PartListQ must hold the pair
                    // (Groupid, lse_id) or the entry is skipped. That GET replaces the lsedata
                    // buffer that GetLseData caches on.
                    if (GlobalFileDefine.PartQ.__CLA_RECORD.CorpScenarioId != 1)
                    {
                        GlobalFileDefine.lsedata.__CLA_RECORD.CaseCaseId = caseid;
                        Clarion.RTLProcs.GET(GlobalFileDefine.lsedata, new int[] { 5 });
                        GlobalFileDefine.PartListQ.__CLA_RECORD.Groupid = GlobalFileDefine.PartQ.__CLA_RECORD.Groupid;
                        GlobalFileDefine.PartListQ.__CLA_RECORD.LseId = GlobalFileDefine.lsedata.__CLA_RECORD.lse_id;
                        Clarion.RTLProcs.GET(GlobalFileDefine.PartListQ, new int[] { 1, 2 });
                        if (Clarion.RTLProcs.ERRORCODE() != 0)
                        {
                            continue;
                        }
                    } //if prime
                    // The parameters are rebuilt for every entry; between passes only the scenario
                    // id differs.
                    iAdo.clearParameters();
                    iAdo.AddInputParameter("inCorpScenarioId", GlobalFileDefine.PartQ.__CLA_RECORD.CorpScenarioId);
                    iAdo.AddInputParameter("inCaseId", caseid);
                    iAdo.AddInputParameter("inSumPlot", Convert.ToByte(anum));
                    iAdo.AddInputParameter("inVolumeInterest", Convert.ToByte(volint));
                    iAdo.AddInputParameter("inVolumeGather", Convert.ToByte(volgath));
                    iAdo.AddInputParameter("inIncludeTestData", inctest);
                    iAdo.AddInputParameter("inEconomicLife", Convert.ToByte(eflife));
                    iAdo.AddInputParameter("inCaseLife", Convert.ToByte(clife));
                    iAdo.AddInputParameter("inDebugMode", debugmode);
                    iAdo.AddInputParameter("inNormalizeOn", Convert.ToByte(1));
                    iAdo.AddInputParameter("inBeginNormalization", Convert.ToByte(1));
                    iAdo.AddInputParameter("inUseBlendedOwnership", Convert.ToByte(onblended));
                    iAdo.AddInputParameter("inCasesCanDieBeforeTheGEL", Convert.ToByte(allowlate));
                    iAdo.AddInputParameter("inSumDaily", Convert.ToByte(0));
                    iAdo.AddInputParameter("inBOEAllocations", Convert.ToByte(0));
                    iAdo.AddInputParameter("inFromMerge", Convert.ToByte(0));
                    iAdo.AddOutputParameter<int>("outAutoId");
                    retval = iAdo.ExecuteNonQueryOut("Groups.Upsert_CaseProperty", CommandType.StoredProcedure, 0);
                    // Only a positive result is recorded. GroupQ links the case and oldid to the
                    // new group id, together with the economic life and the mapped sumplot that
                    // were used.
                    if (retval > 0)
                    {
                        GlobalFileDefine.GroupQ.__CLA_RECORD.caseid = caseid;
                        GlobalFileDefine.GroupQ.__CLA_RECORD.oldgrpid = oldid;
                        GlobalFileDefine.GroupQ.__CLA_RECORD.newgrpid = retval;
                        GlobalFileDefine.GroupQ.__CLA_RECORD.ecogrp = eflife;
                        GlobalFileDefine.GroupQ.__CLA_RECORD.sp = anum;
                        Clarion.RTLProcs.ADD(GlobalFileDefine.GroupQ);
                    } //if
                } //for
            }
            catch (Exception e)
            {
                GlobalFileDefine.UserErrorQ.__CLA_RECORD.casecaseid = caseid;
                GlobalFileDefine.UserErrorQ.__CLA_RECORD.errstr.Value = "Error adding group properties. Exception: " +
                                                            e.Message;
                Clarion.RTLProcs.ADD(GlobalFileDefine.UserErrorQ);
            } //try
        }

        [NonProc]
        public int ResolveLinkDate(short LinkUser, bool offset, int lseid)
        {
            long unlinkedtime = 0;
            unlinkedtime = 0;
            return (int) unlinkedtime;
        }

        /// <summary>
        /// Copies strdate and passes it to GetLinkDateWP with 0 as the last argument, returning
        /// that result unchanged.
        /// </summary>
        [NonProc]
        public int GetLinkDate(long lseid, long linkid, double linkoffset,
            [ClaType(EClaType.CString), ParamType(EParamType.Value)] ClaString strdate)
        {
            ClaString tStr1 = new ClaString((string)strdate, false);
            int retval = 0;
            retval = GetLinkDateWP(lseid, linkid, linkoffset, tStr1, 0);
            return retval;
        }

        #endregion Processes
    }
}
