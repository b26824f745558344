/*
 * Helpers for the merge code that do three jobs. They read single values from query results, build
 * a free numbered variant of a label, and convert between comma lists, lists and string[,] arrays.
 * To build a label, an AddDigitatEndofLabel method strips a trailing number to get a stem, queries
 * the target twice through Get_ValueStrfromTableNew, and hands the chosen value to
 * Get_LabelValuewithAddNumberNew to raise its "_n" suffix. The 2D-array helpers share one layout:
 * cell [0,0] holds the row count as text, and entries sit in columns 1 and up of rows 0 to
 * count-1. Every method wraps any failure in a new Exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;


// It has common functions like Get Bool Value from string, Get single value from string etc.

namespace PRIVARA.Merge
{
    public partial class MergeCorporateDataCls
    {
        /// <summary>
        /// Get_BoolValuefromString Function is used to convert string to bool Value
        /// </summary>
        /// <param name="sValYesNo">Source String Value</param>
        /// <returns></returns>
        public static bool Get_BoolValuefromString(string sValYesNo)
        {
            // Returns true only when the text equals "TRUE" in any letter case. Null, empty,
            // "FALSE" and any other text such as "Yes" or "1" all give false.
            try
            {
                int iIsValueSet = 0;
                if (!string.IsNullOrEmpty(sValYesNo) == true)
                {
                    if (sValYesNo.ToUpper() == "TRUE")
                    {
                        iIsValueSet = 1;
                    }
                    if (sValYesNo.ToUpper() == "FALSE")
                    {
                        iIsValueSet = 0;
                    }
                }
                return iIsValueSet == 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_ValuefromTable() in Add_CorpInvestType.", ex);
            }
        }

        /// <summary>
        /// This Function Add Digit at End of the Label
        /// </summary>
        /// <param name="objPhdAdoTRG"></param>
        /// <param name="sLabel"></param>
        /// <param name="sTblName"></param>
        /// <param name="sFieldName"></param>
        /// <param name="sSortFieldName"></param>
        /// <returns></returns>
        public static string AddDigitatEndofLabel_NewMethod(IPhdAdo objPhdAdoTRG, string sLabel, string sTblName, string sFieldName, string sSortFieldName)
        {
            // Finds the next numbered variant of sLabel in column sFieldName of sTblName on the
            // target connection. Example: "Well_3" gives the stem "Well_". With "Well_3" and
            // "Well_12" present, the longest matching length is 7, so "Well_12" is picked and
            // "Well_13" is returned. When nothing shares the stem, the trimmed sLabel comes back
            // unchanged. A label shorter than two characters makes the stem step's Substring
            // throw, and that reaches the caller as the wrapped exception below.
            try
            {
                string sSql, sLblRemovedVal;
                string sNewLabel = "";
                string sValLen = "";
                sLabel = sLabel.TrimEnd();
                // If Label has [ then put it as [[] in the Select Query, otherwise it is read as a pattern.
                string sLikeLabel = sLabel.Replace("[", "[[]");
                sLblRemovedVal = Get_LabelValuewithRemoveNumber_NewMethod(sLikeLabel, sTblName);
                // Doubled quotes let the stem sit inside a T-SQL string literal, and the % makes
                // it a prefix match. An "_" left on the stem still acts as the LIKE
                // single-character wildcard, so "Well_%" also matches "WellA2".
                sLblRemovedVal = sLblRemovedVal.Replace("'", "''") + "%";
                // When no row matches, MAX returns NULL. Get_ValueStrfromTableNew turns that
                // DBNull into an empty string, which sends control to the else branch.
                sSql = "SELECT MAX(LEN(" + sFieldName + ")) FROM " + sTblName + " Where " + sFieldName + " Like '" + sLblRemovedVal + "' ";
                sValLen = Get_ValueStrfromTableNew(objPhdAdoTRG, sSql, sTblName);
                if (!string.IsNullOrEmpty(sValLen))
                {
                    List<string> sLstLabels = new List<string>();
                    // Only rows of the maximum length are read, ordered by sSortFieldName
                    // descending, and the first is kept. So "Well_10" (length 7) beats "Well_9"
                    // (length 6). Because this is a prefix match, a longer label such as
                    // "Well_North" can also be picked, and it then gets "_1" appended.
                    sSql = "SELECT " + sFieldName + " FROM " + sTblName + " Where " + sFieldName + " Like '" + sLblRemovedVal + "' " +
                           "AND LEN(" + sFieldName + ") = " + sValLen + " Order By " + sSortFieldName + " Desc";
                    sLabel = Get_ValueStrfromTableNew(objPhdAdoTRG, sSql, sTblName);
                    sNewLabel = Get_LabelValuewithAddNumberNew(sLabel.TrimEnd(), sTblName);
                    return sNewLabel;
                }
                else
                {
                    sNewLabel = sLabel;
                }
                return sNewLabel;
            }
            catch (Exception ex)
            {
                // Before rethrowing, the error text with the exception details is stored in the
                // shared static MergeCls.sMsg_CaseMerge.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddDigitatEndofLabel_NewMethod()." + ex;
                throw new Exception("Error in AddDigitatEndofLabel_NewMethod() in " + sTblName + ".", ex);
            }
        }

        /// <summary>
        /// This Function Add Digit at End of the Label
        /// </summary>
        public static string AddDigitatEndofLabelNew(IPhdAdo objPhdAdoTRG, string sLabel, string sTblName, string sFieldName, string sSortFieldName)
        {
            // Follows the same flow as AddDigitatEndofLabel_NewMethod, with two differences. The
            // stem comes from Get_LabelValuewithRemoveNumber, which cuts any two trailing digits,
            // so "Zone2024" becomes "Zone20". Model.PhaseConfiguration, matched in any letter
            // case, takes its own branch.
            try
            {
                string sSql, sLblRemovedVal;
                string sNewLabel = "";
                string sValLen = "";
                sLabel = sLabel.TrimEnd();
                // If Label has [ then put it as [[] in the Select Query, otherwise it is read as a pattern.
                string sLikeLabel = sLabel.Replace("[", "[[]");
                sLblRemovedVal = Get_LabelValuewithRemoveNumber(sLikeLabel, sTblName);
                sLblRemovedVal = sLblRemovedVal.Replace("'", "''") + "%";
                sSql = "SELECT MAX(LEN(" + sFieldName + ")) FROM " + sTblName + " Where " + sFieldName + " Like '" + sLblRemovedVal + "' ";
                sValLen = Get_ValueStrfromTableNew(objPhdAdoTRG, sSql, sTblName);
                if (!string.IsNullOrEmpty(sValLen))
                {
                    List<string> sLstLabels = new List<string>();
                    // For Model.PhaseConfiguration there is no length filter, and the ordering
                    // uses the Label column by name. Any match at all means the incoming sLabel
                    // itself gets its suffix raised, so "Phase_2" becomes "Phase_3" whatever
                    // higher numbers exist. If the list comes back empty, nothing is assigned and
                    // the final return gives sNewLabel as initialised.
                    if (sTblName.ToLower() == "model.phaseconfiguration")
                    {
                        sSql = "SELECT " + sFieldName + " FROM " + sTblName + " Where " + sFieldName + " Like '" + sLblRemovedVal + "' " + "Order By Label Desc";
                    // It will get Labels with similar labels for Model.PhaseConfiguration as Labels.
                        sLstLabels = LoadList_FromSQLQuery(sSql, objPhdAdoTRG, sTblName);
                        if (sLstLabels.Count > 0)
                        {
                            sNewLabel = Get_LabelValuewithAddNumberNew(sLabel, sTblName);
                            return sNewLabel;
                        }
                    }
                    else
                    {
                        // Other tables use the same longest-match rule. The cell is passed on
                        // untrimmed, but Get_LabelValuewithAddNumberNew trims its own result.
                        sSql = "SELECT " + sFieldName + " FROM " + sTblName + " Where " + sFieldName + " Like '" + sLblRemovedVal + "' " + "AND LEN(" + sFieldName + ") = " + sValLen + " Order By " + sSortFieldName + " Desc";
                        sLabel = Get_ValueStrfromTableNew(objPhdAdoTRG, sSql, sTblName);
                        sNewLabel = Get_LabelValuewithAddNumberNew(sLabel, sTblName);
                        return sNewLabel;
                    }
                }
                else
                {
                    sNewLabel = sLabel;
                }
                return sNewLabel;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddDigitatEndofLabel()." + ex;
                throw new Exception("Error in AddDigitatEndofLabel() in " + sTblName + ".", ex);
            }
        }
        /// <summary>
        /// This function removes the trailing number from the Label.
        /// </summary>
        /// <param name="sLabel"></param>
        /// <returns></returns>
        public static string Get_LabelValuewithAddNumber_NewMethod(string sLabel, string sTblName)
        {
            // Removes a trailing number: four characters when the last four parse as an integer,
            // else two, else one. Examples: "Zone2024" gives "Zone", "Zone12" gives "Zone",
            // "Zone5" gives "Zone", and "Well_3" gives "Well_" because "_3" does not parse. "Zone"
            // stays unchanged.
            try
            {
                int iLen;
                string sNewLabel;
                sNewLabel = sLabel;
                iLen = sLabel.Length;
                int iNum;

                if (int.TryParse(sLabel.Substring(iLen - 2), out iNum))
                {
                    iLen = sLabel.Length;
                    // The length check keeps Substring from getting a negative start index. "A12"
                    // has length 3, so only two characters are cut, giving "A".
                    if (iLen >= 4 && int.TryParse(sLabel.Substring(iLen - 4), out iNum))
                    {
                        sNewLabel = sLabel.Remove(iLen - 4);
                    }
                    else
                    {
                        sNewLabel = sLabel.Remove(iLen - 2); 
                    }
                }
                else if (int.TryParse(sLabel.Substring(iLen - 1), out iNum))
                {
                    sNewLabel = sLabel.Remove(iLen - 1);
                }
                return sNewLabel;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_LabelValuewithAddNumber_NewMethod() in " + sTblName + ".", ex);
            }
        }

        /// <summary>
        /// This function Remove "_Number" from the Label.
        /// </summary>
        /// <param name="sLabel"></param>
        /// <returns></returns>
        public static string Get_LabelValuewithRemoveNumber_NewMethod(string sLabel, string sTblName)
        {
            // Builds the LIKE stem for AddDigitatEndofLabel_NewMethod. It cuts a trailing number
            // of one or two digits, but leaves the label whole when its last four characters
            // parse. Examples: "Zone12" gives "Zone", "Zone7" gives "Zone", "Zone123" gives
            // "Zone1", and "Zone2024" stays "Zone2024".
            try
            {
                int iLen;
                string sNewLabel;
                sNewLabel = sLabel;
                iLen = sLabel.Length;
                int iNum;

                if (int.TryParse(sLabel.Substring(iLen - 2), out iNum))
                {
                    iLen = sLabel.Length;
                    if (iLen < 4 || !int.TryParse(sLabel.Substring(iLen - 4), out iNum))
                    {
                        sNewLabel = sLabel.Remove(iLen - 2);
                    }
                    else
                    {
                        sNewLabel = sLabel;
                    }
                }
                else if (int.TryParse(sLabel.Substring(iLen - 1), out iNum))
                {
                    sNewLabel = sLabel.Remove(iLen - 1);
                }
                return sNewLabel;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_LabelValuewithRemoveNumber() in " + sTblName + ".", ex);
            }
        }

        /// <summary>
        /// This function Remove "_Number" from the Label.
        /// </summary>
        /// <param name="sLabel"></param>
        /// <returns></returns>
        public static string Get_LabelValuewithRemoveNumber(string sLabel, string sTblName)
        {
            // Cuts the last two characters when they parse as an integer, else the last one:
            // "Zone2024" gives "Zone20", "Zone12" gives "Zone", and "Well_3" gives "Well_".
            // int.TryParse also accepts a sign or a leading space, so an ending of "-5" or " 5"
            // counts as a number too.
            try
            {
                int iLen;
                string sNewLabel;
                sNewLabel = sLabel;
                iLen = sLabel.Length;
                int iNum;

                if (int.TryParse(sLabel.Substring(iLen - 2), out iNum))
                {
                    sNewLabel = sLabel.Remove(iLen - 2);
                }
                else if (int.TryParse(sLabel.Substring(iLen - 1), out iNum))
                {
                    sNewLabel = sLabel.Remove(iLen - 1);
                }
                return sNewLabel;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_LabelValuewithRemoveNumber() in " + sTblName + ".", ex);
            }
        }

        /// <summary>
        /// This function adds the "_number" at the last of the Label.
        /// </summary>
        /// <param name="sLabel"></param>
        /// <returns></returns>
        public static string Get_LabelValuewithAddNumberNew(string sStrLabel, string sTblName)
        {
            // Produces the next suffix. A label without "_" gets "_1". Otherwise the text after
            // the last "_" is parsed and, if it is below 999, raised by one in place. Examples:
            // "Well" gives "Well_1", "Well_12" gives "Well_13", "Base_2_5" gives "Base_2_6",
            // "Well_999" gives "Well_999_1" and "Well_North" gives "Well_North_1". Every path
            // returns trimmed text.
            try
            {
                if (!sStrLabel.Contains("_"))
                { 
                    return sStrLabel.Trim() + "_1";
                }
                int iPosSS = sStrLabel.LastIndexOf("_", StringComparison.Ordinal);
                if (int.TryParse(sStrLabel.Substring(iPosSS + 1), out var iTmpNum) && iTmpNum < 999)
                {
                    iTmpNum++;
                    sStrLabel = sStrLabel.Substring(0, iPosSS + 1) + iTmpNum.ToString();                }
                else
                {
                    sStrLabel = sStrLabel.Trim() + "_1";
                }

                return sStrLabel.Trim();

            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_LabelValuewithAddNumberNew() in " + sTblName + ".", ex);
            }
        }
        /// <summary>
        /// Get_ValueIntfromTable
        /// </summary>
        /// <param name="objPhdAdoTRG"></param>
        /// <param name="sSql"></param>
        /// <returns></returns>
        public static int Get_ValueIntfromTable(IPhdAdo objPhdAdoTRG, string sSql)
        {
            // Converts the first column of the first row to int, and no rows gives 0. A NULL cell,
            // as from MAX over no rows, makes Convert.ToInt32 throw InvalidCastException, which is
            // wrapped below.
            DataTable dtbl;
            int iFieldVal = 0;
            try
            {
                dtbl = objPhdAdoTRG.LoadDataTable(sSql, "");
                if (dtbl.Rows.Count != 0)
                {
                    iFieldVal = Convert.ToInt32(dtbl.Rows[0][0]);
                }
                return iFieldVal;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_ValueIntfromTable().", ex);
            }
        }
        /// <summary>
        /// Get_ValueStrfromTable
        /// </summary>
        /// <param name="objPhdAdoTRG"></param>
        /// <param name="sSql"></param>
        /// <returns></returns>
        public static string Get_ValueStrfromTable(IPhdAdo objPhdAdoTRG, string sSql)
        {
            // Returns the first cell of the first row as text, with trailing spaces removed. No
            // rows and a NULL cell both give an empty string, because DBNull converts to empty
            // text.
            DataTable dtbl;
            string sFieldVal = "";
            try
            {
                dtbl = objPhdAdoTRG.LoadDataTable(sSql, "");
                if(dtbl.Rows.Count != 0)
                {
                    sFieldVal = dtbl.Rows[0][0].ToString();
                }
                return sFieldVal.TrimEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_ValuefromTable().", ex);
            }
        }
        /// <summary>
        /// Get the value from given query and connection.
        /// </summary>
        /// <param name="objPhdAdoTRG"></param>
        public static string Get_ValueStrfromTableNew(IPhdAdo objPhdAdoTRG, string sSql, string sTableName)
        {
            // Works like Get_ValueStrfromTable, but passes sTableName to LoadDataTable and keeps
            // any trailing spaces in the cell. The label methods above rely on its empty result
            // for a NULL MAX to detect that nothing matched.
            string sFieldVal = "";
            try
            {
                DataTable dtbl = new DataTable();
                dtbl = objPhdAdoTRG.LoadDataTable(sSql, sTableName);
                if (dtbl.Rows.Count != 0)
                {
                    sFieldVal = dtbl.Rows[0][0].ToString();
                }
                return sFieldVal;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_ValueStrfromTableNew().", ex);
            }
        }
        /// <summary>
        /// Get_ValuefromTable Function is used to Get Values from Tables
        /// </summary>
        /// <param name="objPhdAdoTRG">Target Table</param>
        /// <param name="objPhdAdoSource">Source Table</param>
        /// <param name="sSelFieldName">Select Field Name</param>
        /// <param name="sWhereFieldName">Where Field Name</param>
        /// <param name="sWhereFieldVal">Where Field Values</param>
        /// <param name="sVal">Value Retrieved From Table</param>
        /// <returns></returns>
        public static string Get_ValuefromTable(IPhdAdo phdAdoSource, IPhdAdo objPhdAdoTarget, string sSelFieldName, string sTblName, string sWhereFieldName, string sWhereFieldVal, string sVal = "")
        {
            // Reads one value with an equality query. sWhereFieldVal goes into the SQL as is, so
            // text values must arrive already quoted. sVal only chooses the connection: any
            // non-empty value queries phdAdoSource, and the default empty string queries
            // objPhdAdoTarget. Both build the same SQL text. Returns the trimmed first cell, or an
            // empty string when no row matches.
            try
            {
                string sSql, sFieldVal = "";
                DataTable dtbl;
                string sValSrc = "Select " + sSelFieldName + " from " + sTblName + " where " + sWhereFieldName + " = " + sWhereFieldVal + " ";
                string sValTrg = "Select " + sSelFieldName + " from " + sTblName + " where " + sWhereFieldName + " = " + sWhereFieldVal + " ";

                if (!string.IsNullOrEmpty(sVal))
                {
                    var sVal1 = sValSrc;
                    sSql = sVal1;
                    dtbl = phdAdoSource.LoadDataTable(sSql, sTblName);
                }
                else
                {
                    var sVal1 = sValTrg;
                    sSql = sVal1;
                    dtbl = objPhdAdoTarget.LoadDataTable(sSql, sTblName);
                }
                if (dtbl.Rows.Count > 0)
                    sFieldVal = dtbl.Rows[0][0].ToString();
                else
                    return sFieldVal.TrimEnd();
                return sFieldVal.TrimEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_ValuefromTable() in MergeCorpDataCls.", ex);
            }
        }
        /// <summary>
        /// Get_CorpScen_ValuefromTable Function is used to Get Values from Tables
        /// </summary>
        /// <param name="objPhdAdoTRG">Target Table</param>
        /// <param name="objPhdAdoSource">Source Table</param>
        /// <param name="sSelFieldName">Select Field Name</param>
        /// <param name="sWhereFieldName">Where Field Name</param>
        /// <param name="sWhereFieldVal">Where Field Values</param>
        /// <param name="sVal">Value Retrieved From Table</param>
        /// <returns></returns>
        public static string Get_CorpScen_ValuefromTable(IPhdAdo phdAdoSource, IPhdAdo objPhdAdoTarget, string sSelFieldName, string sTblName, string sWhereFieldName, string sWhereFieldVal, string sVal)
        {
            // Source lookups (non-empty sVal) use the raw equality query, as Get_ValuefromTable
            // does. Target lookups quote the value themselves, and when it ends in "_" plus one
            // character they search for the stem anywhere in the column.
            try
            {
                int iStringLen, iPos;
                string sSql = "", sFieldVal = "";
                DataTable dtbl;
                string sValSrc = "Select " + sSelFieldName + " from " + sTblName + " where " + sWhereFieldName + " = " + sWhereFieldVal + " ";
                string sValTrg = "Select " + sSelFieldName + " from " + sTblName + " where " + sWhereFieldName + " = " + sWhereFieldVal + " ";

                if (!string.IsNullOrEmpty(sVal))
                {
                    var sVal1 = sValSrc;
                    sSql = sVal1;
                    dtbl = phdAdoSource.LoadDataTable(sSql, sTblName);
                }
                else
                {
                    iPos = 0;
                    sWhereFieldVal = sWhereFieldVal.TrimStart();
                    iStringLen = sWhereFieldVal.Length;
                    // The search starts two characters from the end, so only an underscore in the
                    // last two positions counts. "Base_3" (length 6) finds "_" at 4 and queries
                    // LIKE N'%Base%' ordered by Label descending, keeping the first hit. "Base_12"
                    // finds none and is matched exactly as N'Base_12'. A value shorter than two
                    // characters gives a negative start index, and IndexOf throws.
                    iPos = sWhereFieldVal.IndexOf('_', iStringLen - 2);
                    if (iPos > 0)
                    {
                        sWhereFieldVal = sWhereFieldVal.Remove(iPos);
                        var sVal3 = sWhereFieldVal.TrimEnd();
                        sWhereFieldVal = sVal3.Replace("'", "''");
                        var sVal1 = "Select " + sSelFieldName + " from " + sTblName + " where " + sWhereFieldName + " like N'%" + sWhereFieldVal + "%' Order By Label Desc";
                        sSql = sVal1;
                    }
                    else
                    {
                        // The N prefix makes a Unicode literal, and doubled quotes keep a value
                        // that contains an apostrophe intact inside it.
                        var sVal4 = "N'" + sWhereFieldVal.Replace("'", "''") + "'";
                        sWhereFieldVal = sVal4;
                        var sVal1 = "Select " + sSelFieldName + " from " + sTblName + " where " + sWhereFieldName + " = " + sWhereFieldVal + " ";
                        sSql = sVal1;
                    }
                    dtbl = objPhdAdoTarget.LoadDataTable(sSql, sTblName);
                }
                if (dtbl.Rows.Count > 0)
                    sFieldVal = dtbl.Rows[0][0].ToString();
                else
                    return sFieldVal;
                return sFieldVal.TrimEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_CorpScen_ValuefromTable() in MergeCorpDataCls.", ex);
            }
        }
        /// <summary>
        /// SeparateValueswithComma Function is used to to get values with _Comma seperator
        /// </summary>
        /// <param name="s2DSArrIDVals">2D String array</param>
        /// <param name="iArrCount">Number of Rows in 2d String array</param>
        /// <param name="iColPosition">2D Array column position</param>
        /// <returns></returns>
        public static string SeparateValueswithComma(string[,] s2DSArrIDVals, int iArrCount, int iColPosition)
        {
            // Joins column iColPosition of rows 0 to iArrCount-1, each right-trimmed, into one
            // comma list: rows "10 " and "11" give "10,11". iArrCount must be at least 1, because
            // with no rows the text is empty and Remove(-1) throws. Unlike the [0,0]-count
            // helpers, this one takes its row count from the parameter.
            int iLen;
            string sIDVals = "";
            try
            {
                for (int iRowPos = 0; iRowPos < iArrCount; iRowPos++)
                {
                    sIDVals = sIDVals + s2DSArrIDVals[iRowPos, iColPosition].ToString().TrimEnd() + ",";
                }
                sIDVals = sIDVals.TrimStart();
                iLen = sIDVals.Length;
                sIDVals = sIDVals.Remove(iLen - 1);
                return sIDVals.TrimEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in SeparateValueswithComma() in MergeCorporateDataCls().", ex);
            }
        }

        /// <summary>
        /// This Function gets the string from list of strings with separated by comma(,).
        /// </summary>
        /// <param name="sLstIDVals"></param>
        /// <returns></returns>
        public static string SeparateValueswithCommaFromaList(List<string> sLstIDVals)
        {
            // List form of SeparateValueswithComma. The length check makes an empty list return an
            // empty string rather than throw at Remove.
            int iLen;
            string sIDVals = "";
            try
            {
                for (int iRowPos = 0; iRowPos < sLstIDVals.Count; iRowPos++)
                {
                    sIDVals = sIDVals + sLstIDVals[iRowPos].ToString().TrimEnd() + ",";
                }
                if (sIDVals.Length > 0)
                {
                    sIDVals = sIDVals.TrimStart();
                    iLen = sIDVals.Length;
                    sIDVals = sIDVals.Remove(iLen - 1);
                    return sIDVals.TrimEnd();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in SeparateValueswithCommaFromaList() in MergeCorporateDataCls().", ex);
            }
            return "";
        }

        /// <summary>
        /// Get_ListFromString Function is used to Get List from Source String
        /// </summary>
        /// <param name="sIDVals"></param>
        /// <returns></returns>
        public static List<string> Get_ListFromString(string sIDVals)
        {
            // Splits a comma list into trimmed items by cutting at the first comma each time.
            // Trace for "10, 20, 30": "10" is taken and " 20, 30" remains. Next the comma is found
            // at 3 and "20" is taken; after TrimStart, cutting four characters leaves "30". Two
            // characters or fewer remain, so "30" is added as the last item. A remainder with no
            // comma is added whole, and an empty string returns an empty list.
            int iLen, iPosition;
            string sVal = "";
            List<string> sLstVals = new List<string>();
            try
            {
                sIDVals = sIDVals.TrimStart();
                iLen = sIDVals.Length;
                sIDVals = sIDVals.TrimEnd();
                for (int iCnt = 0; iCnt < iLen; iCnt++)
                {
                    iPosition = sIDVals.IndexOf(',') + 1;
                    if (iPosition <= 0)
                    {
                        sLstVals.Add(sIDVals);
                        return sLstVals;
                    }
                    sVal = sIDVals.Substring(0, iPosition - 1).TrimEnd();
                    sVal = sVal.TrimStart();
                    sLstVals.Add(sVal.TrimEnd());
                    sIDVals = sIDVals.TrimStart();
                    sIDVals = sIDVals.Remove(0, iPosition);
                    if (sIDVals.Length <= 2)
                    {
                        sIDVals = sIDVals.TrimStart();
                        sLstVals.Add(sIDVals.TrimEnd());
                        return sLstVals;
                    }
                }
                return sLstVals;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in GetListFromaString() in MergeCorporateDataCls().", ex);
            }
        }

        /// <summary>
        /// Get_IntListFromString Function is used to Get List from Source String
        /// </summary>
        /// <param name="sIDVals"></param>
        /// <returns></returns>
        public static List<int> Get_IntListFromString(string sIDVals)
        {
            // Splits exactly like Get_ListFromString, but runs each item through Convert.ToInt32,
            // so "1,2,3" gives 1, 2 and 3. A non-numeric or empty item throws FormatException,
            // which is wrapped below.
            int iLen, iPosition;
            string sVal = "";
            List<int> sLstVals = new List<int>();
            try
            {
                sIDVals = sIDVals.TrimStart();
                iLen = sIDVals.Length;
                sIDVals = sIDVals.TrimEnd();
                for (int iCnt = 0; iCnt < iLen; iCnt++)
                {
                    iPosition = sIDVals.IndexOf(',') + 1;
                    if (iPosition <= 0)
                    {
                        sLstVals.Add(Convert.ToInt32(sIDVals));
                        return sLstVals;
                    }
                    sVal = sIDVals.Substring(0, iPosition - 1).TrimEnd();
                    sVal = sVal.TrimStart();
                    sLstVals.Add(Convert.ToInt32(sVal.TrimEnd()));
                    sIDVals = sIDVals.TrimStart();
                    sIDVals = sIDVals.Remove(0, iPosition);
                    if (sIDVals.Length <= 2)
                    {
                        sIDVals = sIDVals.TrimStart();
                        sLstVals.Add(Convert.ToInt32(sIDVals.TrimEnd()));
                        return sLstVals;
                    }
                }
                return sLstVals;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in GetListFromaString() in MergeCorporateDataCls().", ex);
            }
        }

        /// <summary>
        /// Get_SearchedValExistsinList Function is used to Find Searched Values existed in List Or not.
        /// </summary>
        /// <param name="sVal"></param>
        /// <param name="sLstVals"></param>
        /// <returns></returns>
        public static bool GetBol_SearchedValExistsinList(string sVal, List<string> sLstVals)
        {
            // Scans the list in order with case-sensitive ordinal equality and returns true at the
            // first match. An empty list gives false. Nothing is trimmed, so "12 " does not match
            // "12".
            try
            {
                for (int iCnt = 0; iCnt < sLstVals.Count(); iCnt++)
                {
                    if (sLstVals[iCnt] == sVal)
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Find_ValueExistsinList() in MergeCorporateDataCls().", ex);
            }
        }
        /// <summary>
        /// Get_SearchedValFrom2DArr Function is used to get Searched Values from 2D Array
        /// </summary>
        /// <param name="sVal"></param>
        /// <param name="s2DArr_TmpCaseIDs"></param>
        /// <returns></returns>
        public static string GetStr_SearchedValFrom2DArr(string sVal, string[,] s2DArr_TmpCaseIDs)
        {
            // Looks up sVal in column 1 of the first N rows, where N is the count stored as text
            // in [0,0], and returns the matching column 2 value right-trimmed. Row 0 holds both
            // the count and the first entry. With [0,0]="2", [0,1]="A", [0,2]="7", [1,1]="B" and
            // [1,2]="9", the value "B" returns "9". No match gives an empty string.
            string sVals = "";
            try
            {
                for (int iCnt = 0; iCnt < Convert.ToInt32(s2DArr_TmpCaseIDs[0, 0]); iCnt++)
                {
                    if (s2DArr_TmpCaseIDs[iCnt, 1] == sVal)
                    {
                        sVals = s2DArr_TmpCaseIDs[iCnt, 2];
                        return sVals.TrimEnd();
                    }
                }
                return sVals;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_SearchedValFrom2DArr() in MergeCorporateDataCls().", ex);
            }
        }
        /// <summary>
        /// Get_SearchedValFrom2DArrAtSecPos Function is used to get Searched Values from 2D Array
        /// </summary>
        /// <param name="sVal"></param>
        /// <param name="s2DArr_TmpCaseIDs"></param>
        /// <returns></returns>
        public static string GetStr_SearchedValFrom2DArrAtSecPos(string sVal, string[,] s2DArr_TmpCaseIDs)
        {
            // Does the reverse lookup: it matches column 2 and returns column 1, so with the same
            // array "7" returns "A". Stored cells are compared untrimmed.
            string sVals = "";
            try
            {
                for (int iCnt = 0; iCnt < Convert.ToInt32(s2DArr_TmpCaseIDs[0, 0]); iCnt++)
                {
                    if (s2DArr_TmpCaseIDs[iCnt, 2] == sVal)
                    {
                        sVals = s2DArr_TmpCaseIDs[iCnt, 1];
                        return sVals.TrimEnd();
                    }
                }
                return sVals;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in GetStr_SearchedValFrom2DArrAtSecPos() in MergeCorporateDataCls().", ex);
            }
        }

        /// <summary>
        /// Get_Str900withCommafrom2DArr Function is used to Get 900 Items String from 2D Array Source String
        /// </summary>
        /// <param name="s2DArrIDVals"></param>
        /// <param name="iPosition"></param>
        /// <returns></returns>
        public static string[,] Get_Str900withCommafrom2DArr(string[,] s2DArrIDVals, int iPosition)
        {
            // Turns column iPosition of a [0,0]-counted array into comma lists of at most 900 rows
            // each. It returns them in a new 100×3 array in the same layout, with the chunk count
            // in [0,0] and the k-th list in [k,1]. A value equal to the previously kept value is
            // skipped, so "5","5","7" gives "5,7", and that previous value carries over into the
            // next chunk.
            string sIDVals = "";
            try
            {
                string sPrevIDVals = "";
                string[,] sLstIDVals;
                int iSubCount, iCnt, iLen, iCheck, iTmpFrom, iTmpTill;
                int iLimit = 900;
                sLstIDVals = new string[100, 3];
                if (Convert.ToInt32(s2DArrIDVals[0,0]) > iLimit)
                {
                    // Ceiling division: 2000 rows give (2000 + 899) / 900 = 3 chunks, covering
                    // rows 0–899, 900–1799 and 1800–1999. The result array has 100 rows, so more
                    // than 90,000 input rows would index past it and throw.
                    iCheck = (Convert.ToInt32(s2DArrIDVals[0,0]) + iLimit - 1) / iLimit;
                    iTmpTill = iLimit;
                }
                else
                {
                    iCheck = 1;
                    // At 900 rows or fewer, one chunk covers everything. A count of 0 leaves that
                    // chunk empty, and removing the trailing comma then throws.
                    iTmpTill = Convert.ToInt32(s2DArrIDVals[0, 0]);
                }
                iTmpFrom = 0;
                for (iSubCount = 0; iSubCount < iCheck; iSubCount++)
                {
                    for (iCnt = iTmpFrom; iCnt < iTmpTill; iCnt++)
                    {
                        if (s2DArrIDVals[iCnt, iPosition].TrimEnd() != sPrevIDVals)
                        {
                            sIDVals = sIDVals + s2DArrIDVals[iCnt, iPosition].TrimEnd() + ",";
                            sPrevIDVals = s2DArrIDVals[iCnt, iPosition].TrimEnd();
                        }
                        sIDVals = sIDVals.TrimEnd();
                    }
                    sLstIDVals[0, 0] = (iSubCount + 1).ToString();
                    sLstIDVals[iSubCount, 1] = sIDVals.TrimEnd();
                    iTmpFrom = (iSubCount + 1) * iLimit;
                    // Math.Min ends the last chunk at the real row count.
                    iTmpTill = Math.Min((iSubCount + 2) * iLimit, Convert.ToInt32(s2DArrIDVals[0, 0]));
                    sIDVals = sIDVals.TrimStart();
                    iLen = sIDVals.Length;
                    // Strips the trailing comma. A chunk in which every value repeated the
                    // previous one stays empty, and this Remove throws.
                    sIDVals = sIDVals.Remove(iLen - 1);
                    sLstIDVals[iSubCount, 1] = sIDVals.TrimEnd();
                    sIDVals = "";
                }
                return sLstIDVals;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_Str900withCommafrom2DArr() in MergeCorporateDataCls().", ex);
            }
        }

        /// <summary>
        /// Get_StrwithCommafrom2DArr Function is used to Get String from 2D Array Source String
        /// </summary>
        /// <param name="s2DArrVals"></param>
        /// <param name="iColPosition"></param>
        /// <returns></returns>
        public static string Get_StrwithCommafrom2DArr(string[,] s2DArrVals, int iColPosition)
        {
            // Joins column iColPosition of the [0,0]-counted rows into one comma list, with no
            // 900-row split and no duplicate skipping. A count of 0 or less returns an empty
            // string, because the trailing comma is removed only when something was added.
            int iLen;
            string sIDVals = "";
            try
            {
                if (Convert.ToInt32(s2DArrVals[0,0]) > 0)
                {
                    for (int iCnt = 0; iCnt < Convert.ToInt32(s2DArrVals[0,0]); iCnt++)
                    {
                        sIDVals = sIDVals + s2DArrVals[iCnt, iColPosition].TrimEnd() + ",";
                    }
                }
                sIDVals = sIDVals.TrimStart();
                iLen = sIDVals.Length;
                if (iLen > 0)
                    sIDVals = sIDVals.Remove(iLen - 1);
                return sIDVals.TrimEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_StrwithCommafrom2DArr() in MergeCorporateDataCls().", ex);
            }
        }
    }
}
