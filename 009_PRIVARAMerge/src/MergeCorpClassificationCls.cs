/*
 * Merges the Classification, RsvClass and RsvCategory lookup tables from a source database into
 * the target database by matching labels, and adds class-to-category pairs from the source to
 * Corp.MM_ClassToCategory. Each of the three Add_Corp methods reads the source rows whose label
 * the target lacks and inserts them with consecutive sort numbers taken from Get_MaxIDfromTable.
 * It then fills a PhdMerge temp table that links each source sort number to the target sort number
 * with the same label. The mapping merge turns source id pairs into labels, turns the labels into
 * target ids, and bulk inserts the pairs the target does not yet have. The helpers pass rows
 * around in string[,] arrays that keep a row count in [0,0] and values in columns 1 and 2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using PRIVARA.Core;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Holds no fields, so its methods share data only through parameters, returned arrays and the
    /// database tables they write. Source tables are reached by putting sSourceServerDBName
    /// directly in front of names such as "Corp.Classification", so that prefix must already end
    /// with its own separator.
    /// </summary>
    public static class MergeCorpClassificationCls
    {

        /// <summary>
        /// Copies source classifications whose label is missing from the target into the target,
        /// then records the source-to-target sort number pairs in
        /// PhdMerge.TempMerge_Classification. It returns 1 when it succeeds and throws a wrapped
        /// exception on any failure.
        /// </summary>
        public static int Add_CorpClassificationCls(string sSourceServerDBName, IPhdAdo phdAdo)
        {
            try
            {
                int iCnt;
                int MaxID;
                string sqlCmd;
                string strLabel;
                string strAbbr;
                string strInUse;
                DataTable dtSourceData = new DataTable();


                // The outer table carries the source prefix but the subquery does not, so the
                // label test runs against the table in the connection's own database. Distinct
                // drops source rows that repeat across all five selected columns.
                sqlCmd = "Select Distinct CA.ClassificationId, CA.ClassSortNumber, CA.Label, CA.Abbr, CA.InUse " +
                    "From " + sSourceServerDBName + "Corp.Classification CA" +
                    "\tWhere Label not in" +
                    "\t(Select CB.Label from Corp.Classification CB)";

                dtSourceData = phdAdo.LoadDataTable(sqlCmd, "Corp.Classification");

                // The temp table is dropped and created again on each call, so it holds only this
                // run's pairs. Its key on the source sort number lets each source sort number
                // appear only once.
                sqlCmd = "DROP TABLE IF EXISTS PhdMerge.TempMerge_Classification;\r\n" +
                    "                    CREATE TABLE PhdMerge.TempMerge_Classification (SrcClassSortNum int, TrgClassSortNum int PRIMARY KEY(SrcClassSortNum));";
                phdAdo.ExecuteNonQuery(sqlCmd);

                // New rows start one past the target's current highest sort number. For example, a
                // highest value of 7 gives the new rows 8, 9 and 10, and an empty table starts at
                // 1.
                MaxID = Get_MaxIDfromTable("ClassSortNumber", "Corp.Classification");

                for (iCnt = 0; iCnt < dtSourceData.Rows.Count; iCnt++)
                {
                    int.Parse(dtSourceData.Rows[iCnt][0].ToString());
                    // A DBNull cell converts to an empty string here, and TrimEnd strips trailing
                    // blanks that fixed-width columns may carry.
                    strLabel = dtSourceData.Rows[iCnt][2].ToString().TrimEnd();
                    strAbbr = dtSourceData.Rows[iCnt][3].ToString().TrimEnd();
                    strInUse = dtSourceData.Rows[iCnt][4].ToString().TrimEnd();
                    // Only a value that reads "false" in any letter case is written as 0. Any
                    // other value, including an empty one from a NULL cell, is written as 1.
                    if (strInUse.ToLower() == "false")
                    {
                        strInUse = "0";
                    }
                    else
                    {
                        strInUse = "1";
                    }

                    // Single quotes are doubled so the text stays inside its SQL literal: a label
                    // A'B is written as 'A''B'. The source ClassificationId is not written, so
                    // only the new sort number and the text columns reach the target.
                    sqlCmd = "Insert into Corp.Classification (ClassSortNumber,Label,Abbr,InUse) Values(" + MaxID + ",'" + strLabel.Replace("'", "''") + "','" + strAbbr.Replace("'", "''") + "','" + strInUse + "')";
                    phdAdo.ExecuteNonQuery(sqlCmd);
                    // MaxID goes up once per inserted row, so the new rows get gap-free sort
                    // numbers in the order the query returned them.
                    MaxID++;
                }

                // The join is by label over all source rows, so it pairs both the rows just
                // inserted and the source rows whose label already existed in the target. If two
                // target rows share a label, the same source sort number appears twice and breaks
                // the temp table's key.
                sqlCmd = "INSERT INTO PhdMerge.TempMerge_Classification (SrcClassSortNum, TrgClassSortNum)\r\n" +
                    "                    SELECT scrc.ClassSortNumber, crc.ClassSortNumber\r\n" +
                    "                    FROM " + sSourceServerDBName + "Corp.Classification scrc\r\n" +
                    "                    INNER JOIN Corp.Classification crc \r\n" +
                    "                    ON scrc.Label = crc.Label;";
                phdAdo.ExecuteNonQuery(sqlCmd);

                // The return value is fixed; failures reach the caller only as the wrapped
                // exception below.
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_CorpClassificationCls() in MergeCorpClassRsvMM().", ex);
            }
        }

        /// <summary>
        /// Follows the same steps as Add_CorpClassificationCls for Corp.RsvClass, with
        /// RsvClassSortNumber as the sort column and PhdMerge.TempMerge_RsvClass as the pair table.
        /// </summary>
        public static int Add_CorpRsvClass(string sSourceServerDBName, IPhdAdo phdAdo)
        {
            try
            {
                int iCnt;
                int MaxID;
                string sqlCmd;
                string strLabel;
                string strAbbr;
                string strInUse;
                DataTable dtSourceData = new DataTable();


                // The label subquery has no prefix, so it reads the target's RsvClass through the
                // current connection.
                sqlCmd = "Select Distinct CA.RsvClassId, CA.RsvClassSortNumber, CA.Label, CA.Abbr, CA.InUse " +
                    "From " + sSourceServerDBName + "Corp.RsvClass CA" +
                    "\tWhere Label not in" +
                    "\t(Select CB.Label from Corp.RsvClass CB)";

                dtSourceData = phdAdo.LoadDataTable(sqlCmd, "Corp.RsvClass");

                // The table is rebuilt on every call. Its key on SrcRsvClassSortNum lets each
                // source sort number be stored only once.
                sqlCmd = "DROP TABLE IF EXISTS PhdMerge.TempMerge_RsvClass;\r\n" +
                        "                        CREATE TABLE PhdMerge.TempMerge_RsvClass (SrcRsvClassSortNum int, TrgRsvClassSortNum int PRIMARY KEY(SrcRsvClassSortNum));";
                phdAdo.ExecuteNonQuery(sqlCmd);

                // Sort numbers for the new rows continue from the target's highest
                // RsvClassSortNumber plus one, or start at 1 when the table is empty.
                MaxID = Get_MaxIDfromTable("RsvClassSortNumber", "Corp.RsvClass");

                for (iCnt = 0; iCnt < dtSourceData.Rows.Count; iCnt++)
                {
                    int.Parse(dtSourceData.Rows[iCnt][0].ToString());
                    strLabel = dtSourceData.Rows[iCnt][2].ToString().TrimEnd();
                    strAbbr = dtSourceData.Rows[iCnt][3].ToString().TrimEnd();
                    strInUse = dtSourceData.Rows[iCnt][4].ToString().TrimEnd();
                    if (strInUse.ToLower() == "false")
                    {
                        strInUse = "0";
                    }
                    else
                    {
                        strInUse = "1";
                    }

                    // Quotes in the label and abbreviation are doubled before being embedded.
                    // InUse is written as the quoted text '0' or '1'.
                    sqlCmd = "Insert into Corp.RsvClass (RsvClassSortNumber,Label,Abbr,InUse) Values(" + MaxID + ",'" + strLabel.Replace("'", "''") + "','" + strAbbr.Replace("'", "''") + "','" + strInUse + "')";
                    phdAdo.ExecuteNonQuery(sqlCmd);
                    MaxID++;
                }

                // This pairs every source row with the target row that has the same label, whether
                // or not that target row was added above.
                sqlCmd = "INSERT INTO PhdMerge.TempMerge_RsvClass (SrcRsvClassSortNum, TrgRsvClassSortNum)\r\n" +
                    "                    SELECT scrc.RsvClassSortNumber, crc.RsvClassSortNumber\r\n" +
                    "                    FROM " + sSourceServerDBName + "Corp.RsvClass scrc\r\n" +
                    "                    INNER JOIN Corp.RsvClass crc \r\n" +
                    "                    ON scrc.Label = crc.Label;";
                phdAdo.ExecuteNonQuery(sqlCmd);

                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_CorpRsvClass() in MergeCorpClassRsvMM().", ex);
            }
        }

        /// <summary>
        /// Follows the same steps for Corp.RsvCategory, with one more flag column, ShutIn, that is
        /// converted the same way as InUse.
        /// </summary>
        public static int Add_CorpRsvCategory(string sSourceServerDBName, IPhdAdo phdAdo)
        {
            try
            {
                int iCnt;
                int MaxID;
                string sqlCmd;
                string strLabel;
                string strAbbr;
                string strInUse;
                string strShutIn;

                DataTable dtSourceData = new DataTable();

                // The columns are read by position, so the order here matters: ShutIn must be
                // column 4 and InUse column 5 for the loop below.
                sqlCmd = "Select Distinct CA.RsvCategoryId, CA.RsvCatSortNumber, CA.Label, CA.Abbr, CA.ShutIn, CA.InUse " +
                    "From " + sSourceServerDBName + "Corp.RsvCategory CA" +
                    "\tWhere Label not in" +
                    "\t(Select CB.Label from Corp.RsvCategory CB)";

                dtSourceData = phdAdo.LoadDataTable(sqlCmd, "Corp.RsvCategory");

                // The pair table for categories is rebuilt on each call and keyed on
                // SrcRsvSortNum.
                sqlCmd = "DROP TABLE IF EXISTS PhdMerge.TempMerge_CorpRsvCat;\r\n" +
                        "                        CREATE TABLE PhdMerge.TempMerge_CorpRsvCat(SrcRsvSortNum int, TrgRsvSortNum int PRIMARY KEY(SrcRsvSortNum));";
                phdAdo.ExecuteNonQuery(sqlCmd);

                // For example, a highest RsvCatSortNumber of 12 makes the first inserted category
                // 13.
                MaxID = Get_MaxIDfromTable("RsvCatSortNumber", "Corp.RsvCategory");

                for (iCnt = 0; iCnt < dtSourceData.Rows.Count; iCnt++)
                {
                    int.Parse(dtSourceData.Rows[iCnt][0].ToString());
                    strLabel = dtSourceData.Rows[iCnt][2].ToString().TrimEnd();
                    strAbbr = dtSourceData.Rows[iCnt][3].ToString().TrimEnd();
                    // As with InUse, only "false" in any letter case becomes 0. A NULL or any
                    // other text becomes 1.
                    strShutIn = dtSourceData.Rows[iCnt][4].ToString().TrimEnd();
                    if (strShutIn.ToLower() == "false")
                    {
                        strShutIn = "0";
                    }
                    else
                    {
                        strShutIn = "1";
                    }

                    strInUse = dtSourceData.Rows[iCnt][5].ToString().TrimEnd();
                    if (strInUse.ToLower() == "false")
                    {
                        strInUse = "0";
                    }
                    else
                    {
                        strInUse = "1";
                    }

                    // Both flags go in as quoted '0' or '1' text, after the doubled-quote label
                    // and abbreviation.
                    sqlCmd = "Insert into Corp.RsvCategory (RsvCatSortNumber, Label, Abbr, ShutIn, InUse) Values(" + MaxID + ",'" + strLabel.Replace("'", "''") + "','" + strAbbr.Replace("'", "''") + "', '" + strShutIn + "', '" + strInUse + "')";
                    phdAdo.ExecuteNonQuery(sqlCmd);
                    MaxID++;
                }

                // Source and target categories are paired by label, so a category's pair is
                // recorded even if the category was already in the target before this run.
                sqlCmd = "INSERT INTO PhdMerge.TempMerge_CorpRsvCat (SrcRsvSortNum, TrgRsvSortNum)\r\n" +
                    "                    SELECT scrc.RsvCatSortNumber, crc.RsvCatSortNumber\r\n" +
                    "                    FROM " + sSourceServerDBName + "Corp.RsvCategory scrc\r\n" +
                    "                    INNER JOIN Corp.RsvCategory crc \r\n" +
                    "                    ON scrc.Label = crc.Label;";
                phdAdo.ExecuteNonQuery(sqlCmd);

                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_CorpRsvCategory() in MergeCorpClassRsvMM().", ex);
            }
        }

        /// <summary>
        /// This program process AddNew and Existing MM_ClassToCategory Mapping.
        /// </summary>

        public static int Add_MMClasstoCategory(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName)
        {
            try
            {
                int iResult;

                // The delegated result is not used. This method returns 1 whenever the call does
                // not throw, even when nothing was inserted.
                iResult = Add_NewExistingMMClasstoCategory(phdAdoSource, phdAdoTarget, sSourceServerDBName);

                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_ClasstoCategory() in MergeCorpClassRsvMM().", ex);
            }
        }

        /// <summary>
        /// Builds label pairs for the source and target class-to-category rows and bulk inserts,
        /// with target ids, the source pairs the target lacks. All queries go through a connection
        /// this method opens itself.
        /// </summary>
        public static int Add_ExistingMMClasstoCategory(IPhdAdo phdAdoSource, IPhdAdo phdAdoTargetstring, string sSourceServerDBName)
        {
            try
            {
                string sqlCmd;
                int iSrcRowCount;
                int iTargetRowCount;

                string[,] sArrStrSrcMMClasstoCatID;
                string[,] sArrStrSrcMMClasstoCatLabels;

                string[,] sArrStrSrcClassificationLabels;
                string[,] sArrStrSrcRsvClassLabels;

                string[,] sArrStrTrgtMMClasstoCatID;
                string[,] sArrStrTrgtMMClasstoCatLabels;

                string[,] sArrStrTrgtClassificationLabels;
                string[,] sArrStrTrgtRsvClassLabels;


                DataTable dtSourceMMClasstoCategory;
                DataTable dtSourceClassification;
                DataTable dtSourceRsvClass;
                // Every query below runs on this one connection. The source tables are reached
                // only through the sSourceServerDBName prefix.
                IPhdAdo phdAdo = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true);
                phdAdo.openConnection();

                DataTable dtTargetMMClasstoCategory;
                DataTable dtTargetClassification;
                DataTable dtTargetRsvClass;

                DataTable dtSourceBulkInsert = new DataTable();

                dtSourceMMClasstoCategory = new DataTable();
                // Source pairs are read as raw ids; the next steps turn them into labels so they
                // can be compared across the two databases.
                sqlCmd = "SELECT ClassificationId , RsvClassId FROM " + sSourceServerDBName + "Corp.MM_ClassToCategory";
                dtSourceMMClasstoCategory = phdAdo.LoadDataTable(sqlCmd, "dbo.MM_ClassToCategory");

                // The array keeps the row count in [0,0] and the ClassificationId and RsvClassId
                // values in columns 1 and 2.
                sArrStrSrcMMClasstoCatID = Get_Str2DArrfromDataTable(dtSourceMMClasstoCategory);
                iSrcRowCount = dtSourceMMClasstoCategory.Rows.Count;

                dtSourceClassification = new DataTable();
                sqlCmd = "Select ClassificationId, Label From " + sSourceServerDBName + "Corp.Classification";
                sArrStrSrcClassificationLabels = Get_Str2DArrfromDataTable(phdAdo.LoadDataTable(sqlCmd, "Corp.Classification"));

                dtSourceRsvClass = new DataTable();
                sqlCmd = "Select Distinct RsvClassId, Label From " + sSourceServerDBName + "Corp.RsvClass";
                sArrStrSrcRsvClassLabels = Get_Str2DArrfromDataTable(phdAdo.LoadDataTable(sqlCmd, "Corp.RsvClass"));

                // After this call, each source pair is a classification label in column 1 and a
                // reserve-class label in column 2. An id with no matching label becomes an empty
                // string.
                sArrStrSrcMMClasstoCatLabels = Get_Labels2DArr_MMClasstoCat_Labels(sArrStrSrcMMClasstoCatID, iSrcRowCount, sArrStrSrcClassificationLabels, sArrStrSrcRsvClassLabels, phdAdo);

                dtTargetMMClasstoCategory = new DataTable();
                sqlCmd = "SELECT ClassificationId,RsvClassId FROM Corp.MM_ClassToCategory";
                dtTargetMMClasstoCategory = phdAdo.LoadDataTable(sqlCmd, "dbo.MM_ClassToCategory");

                sArrStrTrgtMMClasstoCatID = Get_Str2DArrfromDataTable(dtTargetMMClasstoCategory);
                iTargetRowCount = dtTargetMMClasstoCategory.Rows.Count;

                dtTargetClassification = new DataTable();
                sqlCmd = "Select ClassificationId, Label From Corp.Classification";
                sArrStrTrgtClassificationLabels = Get_Str2DArrfromDataTable(phdAdo.LoadDataTable(sqlCmd, "Corp.Classification"));

                dtTargetRsvClass = new DataTable();
                sqlCmd = "Select Distinct RsvClassId, Label From Corp.RsvClass";
                sArrStrTrgtRsvClassLabels = Get_Str2DArrfromDataTable(phdAdo.LoadDataTable(sqlCmd, "Corp.RsvClass"));

                // Target pairs are converted the same way, so the two label arrays can be compared
                // directly.
                sArrStrTrgtMMClasstoCatLabels = Get_Labels2DArr_MMClasstoCat_Labels(sArrStrTrgtMMClasstoCatID, iTargetRowCount, sArrStrTrgtClassificationLabels, sArrStrTrgtRsvClassLabels, phdAdo);


                // The returned array holds target ids for the source pairs not found in the
                // target. These become int columns named after the target table's fields.
                dtSourceBulkInsert = Get_DataTablefromStr2DArr(Get_s2DSArrMMClasstoCatTargID_Result(sSourceServerDBName, sArrStrSrcMMClasstoCatLabels, iSrcRowCount, sArrStrTrgtMMClasstoCatLabels, iTargetRowCount,
                                                                                                                    sArrStrTrgtClassificationLabels, sArrStrTrgtRsvClassLabels, phdAdo), "ClassificationId", "RsvClassId");
                // Empty results skip the bulk insert, so an all-matching merge writes nothing.
                if (dtSourceBulkInsert.Rows.Count > 0)
                {
                    phdAdo.bulkInsert("Corp.MM_ClassToCategory", dtSourceBulkInsert, false);
                }
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_ExistingMMClasstoCategory() in MergeCorpClassRsvMM().", ex);
            }
        }

        /// <summary>
        /// For each source label pair, it searches the target label pairs for a row with the same
        /// classification and reserve-class labels. A pair with no match gets its two labels looked
        /// up as target ids and is appended to the result. The comparison uses string.Compare,
        /// which is case-sensitive and culture-aware.
        /// </summary>
        public static string[,] Get_s2DSArrMMClasstoCatTargID_Result(string sSourceServerDBName, string[,] s2DArrStr_MMClassCatSrcLabels, int iRowCountMMSrc,
                                                    string[,] s2DArrStr_MMClassCatTargLabels, int iRowCountMMTarg, string[,] s2DArrStr_Classification_LabelsIDs,
                                                    string[,] s2DArrStr_Rsv_LabelsIDs, IPhdAdo phdAdo)
        {
            try
            {
                int iCnt;
                int iTargIndex;
                int iCntNew = iTargIndex = 0;
                string[,] sArrStrResult;
                string strTarget_ClassificationId;
                string strTarget_RsvClassId;
                string strSrc_Classification;
                string strSrc_RsvClass;

                bool bTaskMatch = false;
                string strTarg_Classification = "";

                // Row [0,0] of the labels array holds the row count, not a label; the result has one
                // extra row, keeps its own count in [0,0] and the ids in columns 1 and 2, and only
                // the first iCntNew rows are filled.
                sArrStrResult = new string[Convert.ToInt32(s2DArrStr_MMClassCatSrcLabels[0, 0]) + 1, 3];

                // A null count in [0,0] converts to 0, so an empty source gives an array whose
                // count cell stays null.
                for (iCnt = 0; iCnt < (Convert.ToInt32(s2DArrStr_MMClassCatSrcLabels[0, 0])); iCnt++)
                {
                    strTarg_Classification = ""; 
                    strTarget_ClassificationId = strTarget_RsvClassId = "";
                    strSrc_Classification = s2DArrStr_MMClassCatSrcLabels[iCnt, 1];//First check the Classification
                    strSrc_RsvClass = s2DArrStr_MMClassCatSrcLabels[iCnt, 2];
                    bTaskMatch = true;
                    // When the target has no pairings, [0,0] is 0 or null, converts to 0, and the
                    // search is skipped, so every source pairing is added.
                    if (Convert.ToInt32(s2DArrStr_MMClassCatTargLabels[0, 0]) > 0)//Existing Data for MM_ClassToCategory 
                    {
                        if (!string.IsNullOrEmpty(strSrc_RsvClass))
                        {
                            for (iTargIndex = 0; iTargIndex < Convert.ToInt32(s2DArrStr_MMClassCatTargLabels[0, 0]); iTargIndex++)
                            {
                                // A match found in the previous pass leaves the flag false and
                                // leaves the outer loop, so the pairing is not added below.
                                if (!bTaskMatch)
                                {
                                    break;
                                }
                                // Only the classification label is tested first; the reserve-class
                                // label is checked only on rows where this one matches.
                                if ((string.Compare(s2DArrStr_MMClassCatTargLabels[iTargIndex, 1], strSrc_Classification) == 0))
                                {
                                    // Once the classification label matches, this inner loop tests
                                    // the reserve-class label against the row that matched.
                                    for (int icnt1 = iTargIndex; icnt1 <= iTargIndex; icnt1++)
                                    {
                                        if ((string.Compare(s2DArrStr_MMClassCatTargLabels[icnt1, 2], strSrc_RsvClass) == 0))
                                        {
                                            bTaskMatch = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                        // A flag that is still true here means no target row carried both labels,
                        // or the search was skipped.
                        if ((bTaskMatch))//add to the new Array
                        {
                            // Labels are turned into N'...' literals with quotes doubled, and null
                            // becomes empty, so they can be placed in the lookup's WHERE value.
                            string stlabelSrc_Classification = "N'" + (strSrc_Classification ?? "").Replace("'", "''") + "'";
                            string strlabelSrc_RsvClass = "N'" + (strSrc_RsvClass ?? "").Replace("'", "''") + "'";

                            // Both ids come from the target tables by label. A label missing from
                            // the target leaves whatever the lookup returns for no match in that
                            // slot.
                            strTarget_ClassificationId = MergeCorporateDataCls.Get_ValuefromTable(phdAdo, phdAdo, "ClassificationId", "Corp.Classification", "Label", stlabelSrc_Classification, "Target");
                            strTarget_RsvClassId = MergeCorporateDataCls.Get_ValuefromTable(phdAdo, phdAdo, "RsvClassId", "Corp.RsvClass", "Label", strlabelSrc_RsvClass, "Target");

                            // The count is rewritten on each append, so [0,0] always equals the
                            // number of filled rows. For example, three appended pairs leave "3"
                            // there.
                            sArrStrResult[0, 0] = (iCntNew + 1).ToString();
                            sArrStrResult[iCntNew, 1] = strTarget_ClassificationId;
                            sArrStrResult[iCntNew, 2] = strTarget_RsvClassId;
                            iCntNew++;
                        }
                }

                return sArrStrResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_Labels2DArr_MMClasstoCat() in Add_ExistingMMClasstoCategory().", ex);
            }
        }

        /// <summary>
        /// Reports whether sLabel equals, after trimming trailing blanks, the entry in column
        /// iPosition of any row whose column 0 is non-empty. It walks as many rows as dt_TmpTbl
        /// has, so that table must not have more rows than the array.
        /// </summary>
        public static bool Check_LabelExists(string sLabel, string[,] s2DArrStr_MMClassCatTargLabels, int iPosition, DataTable dt_TmpTbl)
        {
            try
            {
                for (int iCnt = 0; iCnt < dt_TmpTbl.Rows.Count; iCnt++)
                {
                    // The comparison is an exact ordinal match with ==. Only the array side is
                    // trimmed, so sLabel must already be trimmed.
                    if ((!string.IsNullOrEmpty(s2DArrStr_MMClassCatTargLabels[iCnt, 0])) &&
                        sLabel == (s2DArrStr_MMClassCatTargLabels[iCnt, iPosition]).TrimEnd())
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_Labels2DArr_MMClasstoCat() in Add_ExistingMMClasstoCategory().", ex);
            }
        }

        /// <summary>
        /// Returns the trimmed column 0 value of the first row whose trimmed column 1 equals
        /// sLabel, or an empty string when no row matches. The row bound comes from dt_TmpTbl, not
        /// from the array.
        /// </summary>
        public static string Get_IDfromLabel(string sLabel, string[,] s2DArrStr_IDLabels, DataTable dt_TmpTbl)
        {
            int iCnt;
            string strIDValue = "";
            try
            {
                for (iCnt = 0; iCnt < dt_TmpTbl.Rows.Count; iCnt++)
                {
                    // Rows with an empty column 0 are skipped before their label is read.
                    if ((!string.IsNullOrEmpty(s2DArrStr_IDLabels[iCnt, 0])) && (sLabel == (s2DArrStr_IDLabels[iCnt, 1]).TrimEnd()))
                    {
                        strIDValue = s2DArrStr_IDLabels[iCnt, 0];
                        return strIDValue.TrimEnd();
                    }
                }

                return strIDValue.TrimEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_Labels2DArr_MMClasstoCat() in Add_ExistingMMClasstoCategory().", ex);
            }
        }

        /// <summary>
        /// Turns id pairs into label pairs: each row's column 1 id is looked up in the
        /// classification array and its column 2 id in the reserve-class array. The result has
        /// iRowCountMM + 1 rows, with the count in [0,0].
        /// </summary>
        public static string[,] Get_Labels2DArr_MMClasstoCat_Labels(string[,] s2DArrStr_MMClassCat, int iRowCountMM, string[,] s2DArrStr_Classification_LabelsIDs, string[,] s2DArrStr_Rsv_LabelsIDs, IPhdAdo phdAdo)
        {
            int iRowCounter;
            // The extra row matches the layout of Get_Str2DArrfromDataTable. Row 0 holds both the
            // count in column 0 and the first pair in columns 1 and 2.
            string[,] sArrStrClassIDLabel = new string[iRowCountMM + 1, 3];

            try
            {
                for (iRowCounter = 0; iRowCounter < iRowCountMM; iRowCounter++)
                {
                    // The lookup walks every row of the label array, whatever its size.
                    string strClassificationID = Get_LabelfromID(s2DArrStr_MMClassCat[iRowCounter, 1], s2DArrStr_Classification_LabelsIDs, iRowCountMM);
                    // After the loop, [0,0] equals iRowCountMM. When iRowCountMM is 0, it stays
                    // null, which Convert.ToInt32 reads as 0.
                    sArrStrClassIDLabel[0, 0] = (iRowCounter + 1).ToString();
                    sArrStrClassIDLabel[iRowCounter, 1] = strClassificationID;

                    string sRsvClassID = Get_LabelfromID(s2DArrStr_MMClassCat[iRowCounter, 2], s2DArrStr_Rsv_LabelsIDs, iRowCountMM);
                    sArrStrClassIDLabel[iRowCounter, 2] = sRsvClassID;
                }

                return sArrStrClassIDLabel;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_Labels2DArr_MMClasstoCat() in Add_ExistingMMClasstoCategory().", ex);
            }
        }

        /// <summary>
        /// Returns the trimmed label whose id exactly equals sID, or an empty string. The iCount
        /// argument is not used by the search.
        /// </summary>
        public static string Get_LabelfromID(string sID, string[,] s2DArrStr_IDLabels, int iCount)
        {
            int iCnt;
            string strLabelValue = "";
            try
            {
                // The loop runs over every row of the label array, ids in column 1 and labels in
                // column 2; rows with an empty id slot are skipped.
                for (iCnt = 0; iCnt < s2DArrStr_IDLabels.GetLength(0); iCnt++)
                {
                    // The id is compared without trimming, so stored ids and sID must have the
                    // same form. For example, "5" does not match "5 ".
                    if ((!string.IsNullOrEmpty(s2DArrStr_IDLabels[iCnt, 1])) && (sID == s2DArrStr_IDLabels[iCnt, 1]))
                    {
                        strLabelValue = s2DArrStr_IDLabels[iCnt, 2];
                        return strLabelValue.TrimEnd();
                    }
                }
                return strLabelValue.TrimEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_Labels2DArr_MMClasstoCat() in Add_ExistingMMClasstoCategory().", ex);
            }
        }
        /// <summary>
        /// Get the desired max ID from database
        /// </summary>
        /// <param name="sFieldName">table field name</param>
        /// <param name="sTableName">table name</param>
        /// <returns>the max ID plus one</returns>
        public static int Get_MaxIDfromTable(string sFieldName, string sTableName)
        {
            string sqlCmd = "";
            try
            {
                // This opens a separate connection rather than using one passed in, so the value
                // read reflects what that connection sees.
                IPhdAdo PhdAdo = phdSqlDalCl.CreatePhdSqlDal(true);
                PhdAdo.openConnection();

                // ISNULL turns an empty table's NULL maximum into 0, so the method returns 1 for
                // an empty table and max + 1 otherwise. For example, a maximum of 41 returns 42.
                sqlCmd = "SELECT ISNULL(max( " + sFieldName + "),0) FROM " + sTableName;
                return (PhdAdo.ExecuterScalar<int>(sqlCmd, System.Data.CommandType.Text)) + 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in " + sTableName + " Get_MaxIDfromTable().", ex);
            }
        }
       

        /// <summary>
        /// Reads the source classification, reserve-class and mapping tables through phdAdoTarget
        /// using the source prefix. It then bulk inserts into the target mapping the translated
        /// pairs the target lacks. Returns 1 if rows were inserted and 0 otherwise.
        /// </summary>
        public static int Add_NewExistingMMClasstoCategory(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName)
        {
            try
            {
                DataTable dtSourceClassification;
                string strCmd;

                dtSourceClassification = new DataTable();
                // All three source reads use phdAdoTarget; the source database is reached only
                // through the table-name prefix.
                strCmd = "SELECT ClassificationId , Label FROM " + sSourceServerDBName + "Corp.Classification";
                dtSourceClassification = phdAdoTarget.LoadDataTable(strCmd, "Corp.Classification");

                string[,] sArrStrClassification = Get_Str2DArrfromDataTable(dtSourceClassification);

                DataTable dtSourceRsvClass;
                dtSourceRsvClass = new DataTable();
                strCmd = "SELECT RsvClassId , Label FROM " + sSourceServerDBName + "Corp.RsvClass";
                string[,] sArrStrRsvClass = Get_Str2DArrfromDataTable(phdAdoTarget.LoadDataTable(strCmd, "Corp.RsvClass"));

                DataTable dtSourceMMClasstoCategory;
                dtSourceMMClasstoCategory = new DataTable();
                strCmd = "SELECT ClassificationId , RsvClassId FROM " + sSourceServerDBName + "Corp.MM_ClassToCategory";
                dtSourceMMClasstoCategory = phdAdoTarget.LoadDataTable(strCmd, "Corp.MM_ClassToCategory");

                string[,] sArrStrMMClasstoCateg = Get_Str2DArrfromDataTable(dtSourceMMClasstoCategory);

                // The translation step runs only when the source mapping has rows. This is what
                // ensures the count cell it reads is at least 1.
                if (dtSourceMMClasstoCategory.Rows.Count > 0)
                {
                    DataTable dtSourceBulkInsert = new DataTable();

                    // The pairs come back as target ids. Get_DataTablefromStr2DArr turns them into
                    // two int columns named after the target's fields.
                    dtSourceBulkInsert = Get_DataTablefromStr2DArr(Get_Target2DArr_MMClasstoCat(sSourceServerDBName, phdAdoSource, phdAdoTarget, sArrStrMMClasstoCateg, sArrStrClassification, sArrStrRsvClass),
                                                                    "ClassificationId", "RsvClassId");
                    if (dtSourceBulkInsert.Rows.Count > 0)
                    {
                        phdAdoTarget.bulkInsert("Corp.MM_ClassToCategory", dtSourceBulkInsert, false);
                        return 1;
                    }
                }
                // A return of 0 covers both an empty source mapping and a source whose pairs all
                // exist in the target.
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_NewExistingMMClasstoCategory() in MergeCorpClassRsvMM().", ex);
            }
        }

        /// <summary>
        /// Drops each named table in list order on a connection this method opens. The first
        /// failure stops the loop, leaves later tables in place, and throws.
        /// </summary>
        public static void DropTempTables(List<string> sLstTblName)
        {
            try
            {
                IPhdAdo phdAdo = phdSqlDalCl.CreatePhdSqlDal(true);
                phdAdo.openConnection();

                string strQuery = "";

                for (int iCnt = 0; iCnt < sLstTblName.Count; iCnt++)
                {
                    // The statement has no IF EXISTS, so a name that does not exist fails the drop
                    // and ends the loop.
                    strQuery = "Drop Table " + sLstTblName[iCnt];
                    phdAdo.ExecuteNonQuery(strQuery);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in DropTangibleWorkTables() in Add_CorpPurposeTangibles().", ex);
            }
        }

        /// <summary>
        /// For each source id pair, it reads the source label for each id and then the target id
        /// with that label. It keeps the pair only if the target mapping does not already hold it.
        /// Kept pairs are packed with the count in [0,0] and the target ids in columns 1 and 2.
        /// </summary>
        public static string[,] Get_Target2DArr_MMClasstoCat(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdo,
                                                               string[,] s2DArrStr_MMClassCatSrc, string[,] s2DArrStr_Classif, string[,] s2DArrStr_Rsv)
        {
            int i;
            int iCnt;
            string strMMField;
            string strSrc_Classification;
            string strTarget_ClassificationId;
            string strSrc_RsvClassId;
            string strTarget_RsvClassId;
            string sqlCmd = "";
            // This array has exactly as many rows as the source count, with no extra row, so the
            // count shares row 0 with the first kept pair.
            string[,] sArrStrResult = new string[Convert.ToInt32(s2DArrStr_MMClassCatSrc[0, 0]), 3];

            try
            {
                iCnt = 0;
                for (i = 0; i < (Convert.ToInt32(s2DArrStr_MMClassCatSrc[0, 0])); i++)
                {
                    strMMField = s2DArrStr_MMClassCatSrc[i, 2];
                    // The reserve-class id in column 2 is looked up in the prefixed source
                    // RsvClass to get its label. That label is then quoted as N'...' with quotes
                    // doubled.
                    string strSrc_Label = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "Label", sSourceServerDBName + "Corp.RsvClass", "RsvClassId", strMMField, "Source");
                    string strFinalSrc_Label = "N'" + (strSrc_Label ?? "").Replace("'", "''") + "'";
                    // The same label is then looked up in the target RsvClass, unprefixed, to get
                    // the target's RsvClassId.
                    strSrc_RsvClassId = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "RsvClassId", "Corp.RsvClass", "Label", strFinalSrc_Label, "");

                    strMMField = s2DArrStr_MMClassCatSrc[i, 1];
                    // The classification id goes through the same two lookups: first the source
                    // label, then the target ClassificationId for that label.
                    string strSrc_Classification1 = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "Label", sSourceServerDBName + "Corp.Classification", "ClassificationId", strMMField, "Source");
                    string strFinalSrc_Classification = "N'" + (strSrc_Classification1 ?? "").Replace("'", "''") + "'";
                    strSrc_Classification = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "ClassificationId", "Corp.Classification", "Label", strFinalSrc_Classification, "");

                    // Both target ids are embedded unquoted, as numbers, in the existence check
                    // against the target mapping.
                    sqlCmd = "SELECT ClassificationId,RsvClassId FROM Corp.MM_ClassToCategory where ClassificationId = " + strSrc_Classification + " AND RsvClassId = " + strSrc_RsvClassId;
                    // An empty or null result is taken to mean the pair is not yet in the target.
                    // For example, source pair (5, 12) translated to target (9, 3) is kept only if
                    // (9, 3) is not already there.
                    if (string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sqlCmd)))
                    {
                        //MM_ClassificationId, MM_RsvClassId
                        sArrStrResult[0, 0] = (iCnt + 1).ToString();
                        sArrStrResult[iCnt, 1] = strSrc_Classification;
                        sArrStrResult[iCnt, 2] = strSrc_RsvClassId;
                        iCnt++;
                    }
                }

                return sArrStrResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_DataTable() in Add_CorpPurposeTangibles().", ex);
            }
        }

        /// <summary>
        /// Searches the first [0,0] rows for an exact match of sSrcID in column 1 and returns
        /// column 2 trimmed. It returns an empty string when there is no match or the count is
        /// null.
        /// </summary>
        public static string Get_TargetIDfromSrcID(string[,] s2DArrStr, string sSrcID)
        {
            int iCnt;
            string strTargetValue = "";

            try
            {
                for (iCnt = 0; iCnt < Convert.ToInt32(s2DArrStr[0, 0]); iCnt++)
                {
                    if (sSrcID == s2DArrStr[iCnt, 1])
                    {
                        strTargetValue = s2DArrStr[iCnt, 2];
                        return strTargetValue.TrimEnd();
                    }
                }

                return strTargetValue;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_DataTable() in Add_CorpPurposeTangibles().", ex);
            }
        }
       
        /// <summary>
        /// Get the Data from the given DataTable
        /// </summary>
        /// <param name="objDtTable">DataTable</param>
        /// <param name="sTblName">Table Name</param>
        /// <returns>the loaded table</returns>
        public static DataTable Get_DataTable(DataTable objDtTable, string sTblName)
        {
            try
            {
                // The incoming table's contents are not used; it is replaced by a fresh load on a
                // newly opened connection.
                IPhdAdo phdAdo = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true);
                phdAdo.openConnection();

                string sCmdDatatable = "";

                // The table name is placed in the query as given, so it must be a valid, possibly
                // schema-qualified, name.
                sCmdDatatable = "Select * from " + sTblName + ";";

                objDtTable = phdAdo.LoadDataTable(sCmdDatatable, sTblName);

                return objDtTable;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_DataTable() in Add_CorpPurposeTangibles().", ex);
            }
        }

        /// <summary>
        /// Copies the first two columns of each DataTable row as strings into columns 1 and 2 of a
        /// string array, with the row count in [0,0]. Column 0 of rows after the first is left
        /// null.
        /// </summary>
        public static string[,] Get_Str2DArrfromDataTable(DataTable objDtTable)
        {
            int i;

            // The array has one row more than the table. For example, a 3-row table gives a 4-by-3
            // array with rows 0 to 2 filled and row 3 empty.
            string[,] sArrStr = new string[objDtTable.Rows.Count + 1, 3];

            try
            {
                // An empty table leaves [0,0] null, which the readers convert to a count of 0.
                if (objDtTable.Rows.Count > 0)
                {
                    sArrStr[0, 0] = "0";
                    for (i = 0; i < objDtTable.Rows.Count; i++)
                    {
                        sArrStr[0, 0] = (i + 1).ToString();
                        sArrStr[i, 1] = objDtTable.Rows[i][0].ToString();
                        sArrStr[i, 2] = objDtTable.Rows[i][1].ToString();
                    }
                }

                return sArrStr;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_Str2DArrfromDataTable() in Add_MM_ClassToCategory().", ex);
            }
        }

        /// <summary>
        /// Builds a two-int-column table from an array that keeps its count in [0,0] and its ids in
        /// columns 1 and 2. It reads rows until the count or the first empty column 1.
        /// </summary>
        public static DataTable Get_DataTablefromStr2DArr(string[,] Str2DArrMM_ClassToCateg, string sColumnNameFirst, string sColumnNameSecond)
        {
            int iCntMM;
            int iMMCnt;
            DataTable dtTableNew = new DataTable();

            dtTableNew.Columns.Add(sColumnNameFirst, typeof(int));
            dtTableNew.Columns.Add(sColumnNameSecond, typeof(int));
            try
            {
                // A null count converts to 0 and gives an empty table. For example, "2" with rows
                // ("9","3") and ("4","7") gives two rows.
                iCntMM = Convert.ToInt32(Str2DArrMM_ClassToCateg[0, 0]);

                if (iCntMM > 0)
                {
                    for (iMMCnt = 0; iMMCnt < iCntMM; iMMCnt++)
                    {

                        // The first row with an empty column 1 ends the copy, and the rows read up
                        // to that point are returned.
                        if (!(string.IsNullOrEmpty(Str2DArrMM_ClassToCateg[iMMCnt, 1])))
                        {
                            // A non-numeric or empty id makes Convert.ToInt32 throw, and the catch
                            // below wraps the error.
                            int iClassificationId = Convert.ToInt32(Str2DArrMM_ClassToCateg[iMMCnt, 1]);
                            int iRsvClassId = Convert.ToInt32(Str2DArrMM_ClassToCateg[iMMCnt, 2]);

                            dtTableNew.Rows.Add(iClassificationId, iRsvClassId);
                        }
                        else
                        {
                            return dtTableNew;
                        }
                    }
                }
                return dtTableNew;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_DataTablefromStr2DArr() in Add_MM_ClassToCategory().", ex);
            }
        }

        /// <summary>
        /// Registers the classification match keys with the parent merge, then builds source and
        /// target classification readers and returns a generic merge table that compares them with
        /// CorpClassificationMergeComparer.
        /// </summary>
        public static MergeCorporateTableCls<ClassificationStruc> Instance(MergeCls parentMergeCls, string sourceDalLabel, string targetDalLabel)
        {
            var _mergeMatchKeysClass = new CorpClassificationMatchKeysClass(parentMergeCls);
            parentMergeCls.AddMatchingKeys(MergeTableEnum.CorpClassification, _mergeMatchKeysClass);
            IGetAll<ClassificationStruc> srcTbl;
            IGetAll<ClassificationStruc> trgTbl = null;

            srcTbl = ClassificationClass.ClassificationClassNewInstance(sourceDalLabel);

            // With the default DAL label, the shared ClassificationClass instance is reused as the
            // target. Any other label gets a new instance bound to the parent's merge target
            // connection.
            if (targetDalLabel == phdSqlDalCl.DefaultDal)
                trgTbl = ClassificationClass.ClassificationClassInstance;
            else
            {
                var trgCls = ClassificationClass.ClassificationClassNewInstance(targetDalLabel);
                // The new instance's WorkTable is copied onto the parent connection before
                // PhdAdoClass is replaced. After the swap, the instance points at the parent's
                // connection.
                parentMergeCls.MergeTargetIPhdAdo.WorkTable = trgCls.PhdAdoClass.WorkTable;
                trgCls.PhdAdoClass = parentMergeCls.MergeTargetIPhdAdo;
                trgTbl = trgCls;
            }

            // Both sides are set to include child data before the merge table is built around
            // them.
            srcTbl.WithChildren = true;
            trgTbl.WithChildren = true;
            var mergeCorporateTableCls = new MergeCorporateTableCls<ClassificationStruc>(parentMergeCls, srcTbl, trgTbl, new CorpClassificationMergeComparer(),
                _mergeMatchKeysClass, null);
            return mergeCorporateTableCls;
        }
    }
}
