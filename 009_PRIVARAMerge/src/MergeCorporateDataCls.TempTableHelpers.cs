/*
 * Static helpers for copying corporate data from a source database into a target through IPhdAdo
 * connections. The LinkDate methods read one Corp.LinkDate row from the source and swap its
 * CaseCaseId and ProductId for target ids, taken from PhdMerge mapping tables or an in-memory id
 * array. They then insert the row into the target and report the highest target LinkDateId. The
 * mapping tables, each with a source id column, a target id column and a flag column, are created
 * or reset by the Create methods and removed by the Drop methods, and DropTempTables clears the
 * PhdMerge schema and the listed name patterns. Query results become comma lists, string lists or
 * a 2D array whose [0,0] cell carries its row count, and LoadList_From2DArr and
 * Load2DArr_ExistinginSRCList read that count back.
 */
#region NameSpace(s)
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PHD.EcoEngine;
#endregion
namespace PRIVARA.Merge
{
    #region Class MergeCorporateDataCls

    /// <summary>
   /// Class MergeCorporateDataCls.
   /// </summary>
    public partial class MergeCorporateDataCls
    {
        #region Methods
        /// <summary>
        /// Gets the string withcommafrom list.
        /// </summary>
        /// <param name="sLstIDVals">The s list identifier vals.</param>
        /// <returns>System.String.</returns>
        public static string Get_StrwithCommafromList(List<string> sLstIDVals)
        {
            // Joins the values into one comma-separated string: each value has trailing blanks
            // trimmed and a comma appended, then the single trailing comma is removed. Example: ["
            // 12 ", "7"] builds " 12,7,", TrimStart gives "12,7," and Remove returns "12,7". An
            // empty list returns ""; a null list or null element throws, and the exception is
            // rethrown wrapped.
            string sValsIDwithComma = "";
            try
            {
                for (int i = 0; i < sLstIDVals.Count(); i++)
                {

                    sValsIDwithComma = sValsIDwithComma + sLstIDVals[i].TrimEnd() + ",";
                }
                // Only leading blanks of the first value can be removed here, since every later
                // value follows a comma.
                sValsIDwithComma = sValsIDwithComma.TrimStart();
                int iStrLen;
                iStrLen = sValsIDwithComma.Length;
                // The guard keeps Remove from being called with -1 when the list was empty.
                if (iStrLen > 0)
                {
                    sValsIDwithComma = sValsIDwithComma.Remove(iStrLen - 1);
                }

                return sValsIDwithComma.TrimEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_StrwithCommafromList() in MergeCorporateDataCls().", ex);
            }
        }

        /// <summary>
        /// Gets the string with sing quot commafrom list.
        /// </summary>
        /// <param name="sLstIDVals">The s list identifier vals.</param>
        /// <returns>System.String.</returns>
        public static string Get_StrwithSingQuotCommafromList(List<string> sLstIDVals)
        {
            // Same join as Get_StrwithCommafromList, but each trimmed value is wrapped in single
            // quotes in the form of SQL string literals: ["AB ", "C"] returns "'AB','C'". Quotes
            // inside a value are not doubled; each value is placed as is between the quotes.
            string sValsIDwithComma = "";
            string sValWithQuot = "";
            string sSinglVal;
            try
            {
                for (int i = 0; i < sLstIDVals.Count(); i++)
                {
                    sSinglVal = sLstIDVals[i].TrimEnd();
                    sValWithQuot = "'" + sSinglVal + "'";
                    sValsIDwithComma = sValsIDwithComma + sValWithQuot + ",";

                }
                sValsIDwithComma = sValsIDwithComma.TrimStart();
                int iStrLen;
                iStrLen = sValsIDwithComma.Length;
                if (iStrLen > 0)
                {
                    sValsIDwithComma = sValsIDwithComma.Remove(iStrLen - 1);
                }

                return sValsIDwithComma.TrimEnd();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_StrwithSingQuotCommafromList() in MergeCorporateDataCls().", ex);
            }
        }

        // Added on 25-Aug and Modified on 31-Aug for the Additional CorpTables Merging
        /// <summary>
        /// Adds the get_ link date.
        /// </summary>
        /// <param name="phdAdoSource">The phd ado source.</param>
        /// <param name="objPhdAdoTarget">The object phd ado target.</param>
        /// <param name="sSRCLinkDateID">The s SRC link date identifier.</param>
        /// <param name="sSourceServerDBName">Name of the s source server database.</param>
        /// <returns>System.String.</returns>
        public static string AddGet_LinkDate(IPhdAdo phdAdoSource, IPhdAdo objPhdAdoTarget, string sSRCLinkDateID, string sSourceServerDBName)
        {
            // Copies the source Corp.LinkDate row with the given id into the target, replacing its
            // CaseCaseId and ProductId with target ids when the matching PhdMerge mapping table
            // exists, and returns the highest LinkDateId in the target afterwards as a string.
            // Every failure is recorded in MergeCls.sMsg_CaseMerge and the merge log before being
            // rethrown wrapped.
            string sSourceIDVal = "";

            try
            {
                string sLinkDateId = "", sCaseCaseId = "", sLinkDate = "", sLinkTime = "", sLinkType = "", sProductId = "", sLinkSegment = "", sCumVal = "", sTypeOf = "";

                string sCaseCaseIdVal = ""; string sProductIdVal = ""; string sOffset = "";

                // Cleared so that after a successful call it holds no error text; only the catch
                // block fills it.
                MergeCls.sMsg_CaseMerge = "";

                int iLinkDateNextID = 0;


                // sSourceServerDBName is placed directly before Corp.LinkDate, so it must end with
                // its own separator or be empty; sSRCLinkDateID is inserted unquoted and must be a
                // numeric id. This query runs on the source connection.
                sSourceIDVal = "SELECT LinkDateId, CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf FROM " + sSourceServerDBName + "Corp.LinkDate Where LinkDateId = " + sSRCLinkDateID;
                DataTable dtLinkDate = new DataTable();

                dtLinkDate = phdAdoSource.LoadDataTable(sSourceIDVal, "Corp.LinkDate");

                if (dtLinkDate.Rows.Count > 0)
                {
                    int iLinkDateIndx = 0;
                    foreach (DataRow drLinkDate in dtLinkDate.Rows)
                    {
                        sLinkDateId = iLinkDateNextID.ToString();
                        // Columns are read by position in the SELECT order: 1 CaseCaseId, 2
                        // LinkDate, 3 LinkTime, 4 LinkType, 5 Offset, 6 ProductId, 7 LinkSegment,
                        // 8 CumVal, 9 TypeOf. Each value is trimmed at the end, and DBNull becomes
                        // an empty string.
                        sCaseCaseId = dtLinkDate.Rows[iLinkDateIndx][1].ToString().TrimEnd();
                        sCaseCaseIdVal = sCaseCaseId;
                        // A CaseCaseId of "0" is kept as 0 and not looked up. For other ids the
                        // target's PhdMerge.TempMergeCorp_CaseCaseId table is checked first: if it
                        // does not exist, the source id is inserted unchanged; otherwise the value
                        // Get_ValueStrfromTable returns for the CaseCaseIdSrc match is used.
                        if (sCaseCaseId != "0")
                        {
                            sSourceIDVal = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCorp_CaseCaseId')";
                            if (objPhdAdoTarget.ExecuterScalar<Int32>(sSourceIDVal, CommandType.Text) > 0)
                            {
                                sSourceIDVal = "SELECT CaseCaseIdSrc,CaseCaseIdTrg FROM PhdMerge.TempMergeCorp_CaseCaseId where CaseCaseIdSrc = " + sCaseCaseId;
                                sCaseCaseIdVal = Get_ValueStrfromTable(objPhdAdoTarget, sSourceIDVal);
                            }
                        }

                        sLinkDate = dtLinkDate.Rows[iLinkDateIndx][2].ToString().TrimEnd();
                        sLinkTime = dtLinkDate.Rows[iLinkDateIndx][3].ToString().TrimEnd();
                        sLinkType = dtLinkDate.Rows[iLinkDateIndx][4].ToString().TrimEnd();
                        sOffset = dtLinkDate.Rows[iLinkDateIndx][5].ToString().TrimEnd();

                        sProductId = dtLinkDate.Rows[iLinkDateIndx][6].ToString().TrimEnd();
                        sProductIdVal = sProductId;
                        // ProductId is remapped the same way through PhdMerge.TempMerge_CorpProd;
                        // "0" or a missing table leaves the source value in place.
                        if (sProductId != "0")
                        {
                            sSourceIDVal = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProd')";
                            if (objPhdAdoTarget.ExecuterScalar<Int32>(sSourceIDVal, CommandType.Text) > 0)
                            {
                                sSourceIDVal = "SELECT CorpProdIdSrc,CorpProdIdTrg FROM PhdMerge.TempMerge_CorpProd where CorpProdIdSrc = " + sProductId;
                                sProductIdVal = Get_ValueStrfromTable(objPhdAdoTarget, sSourceIDVal);
                            }
                        }

                        sLinkSegment = dtLinkDate.Rows[iLinkDateIndx][7].ToString().TrimEnd();
                        sCumVal = dtLinkDate.Rows[iLinkDateIndx][8].ToString().TrimEnd();
                        sTypeOf = dtLinkDate.Rows[iLinkDateIndx][9].ToString().TrimEnd();
                    }

                    // working to sql date formate

                    DateTime dt = Convert.ToDateTime(sLinkDate);
                    // The LinkDate text is parsed by Convert.ToDateTime under the current culture
                    // and rewritten as yyyy-MM-dd, so a value parsed as 15 March 2020 becomes
                    // "2020-03-15". A NULL LinkDate arrives as an empty string, which
                    // Convert.ToDateTime rejects, sending the call to the catch block.
                    sLinkDate = string.Format("{0:yyyy-MM-dd}", dt);

                    // LinkDateId is left out of the column list, so its value comes from the
                    // target table's own definition. Every value, numeric ones included, is sent
                    // as a quoted literal with single quotes doubled by Get_SqlLiteralText, and
                    // SQL Server converts it to each column's type.
                    sSourceIDVal = "Insert into Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf) Values('"
                                + Get_SqlLiteralText(sCaseCaseIdVal) + "','" + Get_SqlLiteralText(sLinkDate) + "','" + Get_SqlLiteralText(sLinkTime) + "','" + Get_SqlLiteralText(sLinkType) + "','" + Get_SqlLiteralText(sOffset) + "','" + Get_SqlLiteralText(sProductIdVal) + "','" + Get_SqlLiteralText(sLinkSegment) + "','" + Get_SqlLiteralText(sCumVal) + "','" + Get_SqlLiteralText(sTypeOf) + "')";

                    objPhdAdoTarget.ExecuteNonQuery(sSourceIDVal);
                }

                // Get_MaxIDfromTable returns MAX(LinkDateId)+1, and the decrement turns it back
                // into the current maximum: with 41 as the highest id the call gives 42 and "41"
                // is returned. When the source had no row, nothing is inserted and the existing
                // maximum is still returned ("0" for an empty table).
                iLinkDateNextID = Get_MaxIDfromTable("LinkDateId", "Corp.LinkDate", objPhdAdoTarget);
                iLinkDateNextID--;
                return iLinkDateNextID.ToString();

            }
            catch (Exception ex)
            {
                // The message is reset and then filled with the full exception text, so callers
                // reading MergeCls.sMsg_CaseMerge see why the copy failed.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddGet_LinkDate()." + ex.ToString();
                MergeCls.MergeLogger("Error in AddGet_LinkDate().", ex);
                throw new Exception("Error in AddGet_LinkDate().", ex);
            }
        }

        /// <summary>
        /// Adds the get cases_ link date.
        /// </summary>
        /// <param name="phdAdoSource">The phd ado source.</param>
        /// <param name="objPhdAdoTarget">The object phd ado target.</param>
        /// <param name="sSRCLinkDateID">The s SRC link date identifier.</param>
        /// <param name="s2DArr_NEWTmpCaseIDs">The s2 d arr_ newtmp case i ds.</param>
        /// <param name="sSourceServerDBName">Name of the s source server database.</param>
        /// <returns>System.String.</returns>
        public static string AddGetCases_LinkDate(IPhdAdo phdAdoSource, IPhdAdo objPhdAdoTarget, string sSRCLinkDateID, string[,] s2DArr_NEWTmpCaseIDs, string sSourceServerDBName)
        {
            // Same copy as AddGet_LinkDate, except that CaseCaseId is translated through the
            // s2DArr_NEWTmpCaseIDs array by GetStr_SearchedValFrom2DArr instead of a mapping
            // table. ProductId is looked up without first checking that
            // PhdMerge.TempMerge_CorpProd exists, so that table must exist whenever a row has a
            // nonzero ProductId. Failures are rethrown wrapped, without setting
            // MergeCls.sMsg_CaseMerge or logging.
            string sSourceIDVal = "";

            try
            {
                string sLinkDateId = "", sCaseCaseId = "", sLinkDate = "", sLinkTime = "", sLinkType = "", sProductId = "", sLinkSegment = "", sCumVal = "", sTypeOf = "";
                string sCaseCaseIdVal = ""; string sOffset = ""; string sProductIdVal = "";

                MergeCls.sMsg_CaseMerge = "";

                int iLinkDateNextID = 0;

                // LinkDate selection  based on the LinkDateId.
                sSourceIDVal = "SELECT LinkDateId, CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf FROM " + sSourceServerDBName + "Corp.LinkDate Where LinkDateId = " + sSRCLinkDateID;
                DataTable dtLinkDate = new DataTable();

                dtLinkDate = phdAdoSource.LoadDataTable(sSourceIDVal, "Corp.LinkDate");

                if (dtLinkDate.Rows.Count > 0)
                {
                    int iLinkDateIndx = 0;
                    foreach (DataRow drLinkDate in dtLinkDate.Rows)
                    {
                        sLinkDateId = iLinkDateNextID.ToString();
                        sCaseCaseId = dtLinkDate.Rows[iLinkDateIndx][1].ToString().TrimEnd();
                        // Every CaseCaseId, "0" included, goes through the array lookup, and its
                        // result is what gets inserted as the case id.
                        sCaseCaseIdVal = GetStr_SearchedValFrom2DArr(sCaseCaseId, s2DArr_NEWTmpCaseIDs);
                        sLinkDate = dtLinkDate.Rows[iLinkDateIndx][2].ToString().TrimEnd();
                        sLinkTime = dtLinkDate.Rows[iLinkDateIndx][3].ToString().TrimEnd();
                        sLinkType = dtLinkDate.Rows[iLinkDateIndx][4].ToString().TrimEnd();
                        sOffset = dtLinkDate.Rows[iLinkDateIndx][5].ToString().TrimEnd();
                        sProductId = dtLinkDate.Rows[iLinkDateIndx][6].ToString().TrimEnd();
                        sProductIdVal = sProductId;
                        if (sProductId != "0")
                        {
                            sSourceIDVal = "SELECT CorpProdIdSrc, CorpProdIdTrg FROM PhdMerge.TempMerge_CorpProd where CorpProdIdSrc = " + sProductId;
                            sProductIdVal = Get_ValueStrfromTable(objPhdAdoTarget, sSourceIDVal);
                        }
                        sLinkSegment = dtLinkDate.Rows[iLinkDateIndx][7].ToString().TrimEnd();
                        sCumVal = dtLinkDate.Rows[iLinkDateIndx][8].ToString().TrimEnd();
                        sTypeOf = dtLinkDate.Rows[iLinkDateIndx][9].ToString().TrimEnd();
                    }

                    // working to sql date formate
                    DateTime dt = Convert.ToDateTime(sLinkDate);
                    // As in AddGet_LinkDate, the date is rewritten as yyyy-MM-dd, and an empty
                    // (NULL) LinkDate makes the parse throw before anything is inserted.
                    sLinkDate = string.Format("{0:yyyy-MM-dd}", dt);

                    // Insert Linkdate value into Corp.Linkdate table. 
                    sSourceIDVal = "Insert into Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf) Values('"
                                + Get_SqlLiteralText(sCaseCaseIdVal) + "','" + Get_SqlLiteralText(sLinkDate) + "','" + Get_SqlLiteralText(sLinkTime) + "','" + Get_SqlLiteralText(sLinkType) + "','" + Get_SqlLiteralText(sOffset) + "','" + Get_SqlLiteralText(sProductIdVal) + "','" + Get_SqlLiteralText(sLinkSegment) + "','" + Get_SqlLiteralText(sCumVal) + "','" + Get_SqlLiteralText(sTypeOf) + "')";

                    objPhdAdoTarget.ExecuteNonQuery(sSourceIDVal);
                }


                // Get the Corp.LinkDate lastinserted Id value and return as string.
                iLinkDateNextID = Get_MaxIDfromTable("LinkDateId", "Corp.LinkDate", objPhdAdoTarget);
                // MAX+1 from Get_MaxIDfromTable minus one is the highest LinkDateId now in the
                // target, e.g. 42 - 1 gives "41".
                iLinkDateNextID--;
                return iLinkDateNextID.ToString();

            }
            catch (Exception ex)
            {
                throw new Exception("Error in AddGetCases_LinkDate().", ex);
            }
        }

        // Added on 25-Aug for the Additional CorpTables Merging
        /// <summary>
        /// Loads the list_ from SQL query.
        /// </summary>
        /// <param name="sSql">The s SQL.</param>
        /// <param name="objPhdAdo">The object phd ado.</param>
        /// <param name="sTableName">Name of the s table.</param>
        /// <returns>List&lt;System.String&gt;.</returns>
        public static List<string> LoadList_FromSQLQuery(string sSql, IPhdAdo objPhdAdo, string sTableName)
        {
            // Runs sSql and returns the first column of each row, trimmed at the end, in row
            // order. Empty values, including DBNull and all-blank text, are skipped; duplicates
            // are kept. A query with no rows gives an empty list. Errors are logged with the full
            // exception text and rethrown wrapped.
            int i;
            string sColName = "";
            DataTable dtTable = new DataTable();
            List<string> sLstColVals = new List<string>();
            try
            {
                i = 0;
                dtTable = objPhdAdo.LoadDataTable(sSql, sTableName);
                if (dtTable.Rows.Count > 0)
                {
                    foreach (DataRow drTable in dtTable.Rows)
                    {
                        // i follows the position of drTable so the row is read by index; only
                        // column 0 is used, whatever else the query returns.
                        sColName = dtTable.Rows[i][0].ToString().TrimEnd();

                        if (!string.IsNullOrEmpty(sColName))
                        {
                            sLstColVals.Add(sColName);
                        }
                        i++;
                    }

                }
                return sLstColVals;
            }
            catch (Exception ex)
            {
                MergeCls.MergeLogger("Error in LoadList_FromSQLQuery() in MergeCorporateDataCls()." + ex?.ToString(), ex);
                throw new Exception("Error in LoadList_FromSQLQuery() in MergeCorporateDataCls().", ex);
            }
        }

        /// <summary>
        /// Loads the2 d arr_ from SQL query.
        /// </summary>
        /// <param name="sSql">The s SQL.</param>
        /// <param name="objPhdAdo">The object phd ado.</param>
        /// <param name="sTableName">Name of the s table.</param>
        /// <returns>System.String[].</returns>
        public static string[,] Load2DArr_FromSQLQuery(string sSql, IPhdAdo objPhdAdo, string sTableName)
        {
            // Returns the query rows as a string[n,3] in the layout read by LoadList_From2DArr and
            // Load2DArr_ExistinginSRCList. Cell [0,0] holds the row count as text, columns 1 and 2
            // hold the first two query columns, and column 0 of the other rows stays null.
            // Example: rows (5,105), (6,106), (7,107) give [0,0]="3", [0,1]="5", [0,2]="105" and
            // so on. With no rows, a string[1,3] with [0,0]="0" is returned, so readers always
            // find a count. The query must return at least two columns.
            int i;
            string sColName = "";
            DataTable dtTable = new DataTable();
            string[,] s2DArr_retVals = new string[1, 3];
            s2DArr_retVals[0, 0] = "0";
            try
            {
                i = 0;
                dtTable = objPhdAdo.LoadDataTable(sSql, sTableName);
                if (dtTable.Rows.Count > 0)
                {
                    s2DArr_retVals = new string[dtTable.Rows.Count, 3];
                    s2DArr_retVals[0, 0] = "0";
                    foreach (DataRow drTable in dtTable.Rows)
                    {
                        // Rewritten on each row, so after the loop it equals the number of rows
                        // stored.
                        s2DArr_retVals[0, 0] = Convert.ToString(i + 1);
                        sColName = dtTable.Rows[i][0].ToString().TrimEnd();
                        s2DArr_retVals[i, 1] = sColName;

                        sColName = dtTable.Rows[i][1].ToString().TrimEnd();
                        s2DArr_retVals[i, 2] = sColName;

                        i++;
                    }

                }
                return s2DArr_retVals;
            }
            catch (Exception ex)
            {
                MergeCls.MergeLogger("Error in Load2DArr_FromSQLQuery() in MergeCorporateDataCls().", ex);    
                throw new Exception("Error in Load2DArr_FromSQLQuery() in MergeCorporateDataCls().", ex);
            }
        }

        //Added on 17-09-2021: To check the Existing details of SRC Merging object in 2DArr.
        /// <summary>
        /// Loads the2 d arr_ existingin SRC list.
        /// </summary>
        /// <param name="sLstVals">The s list vals.</param>
        /// <param name="s2DArrVals">The s2 d arr vals.</param>
        /// <returns>System.String[].</returns>
        public static string[,] Load2DArr_ExistinginSRCList(List<string> sLstVals, string[,] s2DArrVals)
        {
            // Keeps only the rows of s2DArrVals, whose count is in its [0,0], with a column-1
            // value exactly equal to some entry of sLstVals. Columns 1 and 2 are copied into a new
            // array in the same [0,0]-count layout. Matches keep the array's order, not the
            // list's: keys A, B, C with list [C, A] give rows A, C and [0,0]="2". The comparison
            // is ordinal and untrimmed.
            string[,] s2DArr_retVals = new string[3, 3];
            // This 3x3 array with count "0" is returned when the list is empty or the input
            // array's count is 0.
            s2DArr_retVals[0, 0] = "0";
            int iRetValsIndx = 0;
            try
            {
                if (sLstVals.Count > 0)
                {
                    if (Convert.ToInt32(s2DArrVals[0, 0]) != 0)
                    {
                        // Sized by the list length, so at most sLstVals.Count rows can be stored;
                        // more matches than that, from repeated keys in the array, would index
                        // past the end and throw. [0,0] is set only on a match, so with no matches
                        // it stays null, which Convert.ToInt32 reads as 0.
                        s2DArr_retVals = new string[sLstVals.Count, 3];

                        for (int i = 0; i < Convert.ToInt32(s2DArrVals[0, 0]); i++)
                        {
                            for (int j = 0; j < (sLstVals.Count); j++)
                            {
                                if (s2DArrVals[i, 1] == sLstVals[j])
                                {
                                    s2DArr_retVals[0, 0] = Convert.ToString(iRetValsIndx + 1);
                                    s2DArr_retVals[iRetValsIndx, 1] = s2DArrVals[i, 1];
                                    s2DArr_retVals[iRetValsIndx, 2] = s2DArrVals[i, 2];
                                    iRetValsIndx++;
                                    // break stops at the first matching list entry, so a list with
                                    // repeated values still adds the array row once.
                                    break;
                                }
                            }
                        }
                    }
                }
                return s2DArr_retVals;
            }
            catch (Exception ex)
            {
                MergeCls.MergeLogger("Error in Load2DArr_ExistinginSRCList() in MergeCorporateDataCls().", ex);      
                throw new Exception("Error in Load2DArr_ExistinginSRCList() in MergeCorporateDataCls().", ex);
            }
        }


        // Added on 26-Aug for the Additional CorpTables Merging
        /// <summary>
        /// Drops the temporary table.
        /// </summary>
        /// <param name="objPhdAdoTarget">The object phd ado target.</param>
        /// <param name="sTableName">Name of the s table.</param>
        /// <returns>System.Int32.</returns>
        public static int DropTempTable(IPhdAdo objPhdAdoTarget, string sTableName)
        {
            // Drops sTableName only if object_id finds it, so a missing table is not an error; the
            // name may carry a schema prefix. Returns 1 in both cases; failures are rethrown
            // wrapped.
            try
            {
                string sSql = "";
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('" + sTableName + "')";
                if (objPhdAdoTarget.ExecuterScalar<Int32>(sSql, CommandType.Text) > 0)
                {
                    sSql = "Drop Table " + sTableName;
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }

                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in DropTempTable().", ex);
            }
        }

        // Added on Sep for the additional Tables dropping Issue
        /// <summary>
        /// Drops the remaining temporary tables.
        /// </summary>
        /// <param name="objPhdAdoTarget">The object phd ado target.</param>
        /// <param name="sSchemaName">Name of the s schema.</param>
        /// <param name="sTableName">Name of the s table.</param>
        /// <returns>System.Int32.</returns>
        public static int Drop_RemainingTempTables(IPhdAdo objPhdAdoTarget, string sSchemaName, string sTableName)
        {
            // Finds every object in dbo.sysobjects whose name contains sTableName and drops it as
            // a table under sSchemaName, which is prefixed as is and so must end with a dot, as in
            // "Corp." + "MergeCorp_X". sysobjects names carry no schema and cover all object
            // types, so each match is treated as a table in that schema. A drop that fails stops
            // the loop and leaves the remaining names. In LIKE the underscore matches any one
            // character, so "MergeCorp_" also matches names with another character in that place.
            // Returns 1.
            try
            {
                string sSql = "", sTblName = "";
                Int32 iIndx = 0;

                DataTable dtTable = new DataTable();

                sSql = "";
                sSql = "SELECT Name as TblName FROM dbo.sysobjects where name like '%" + sTableName + "%'";
                dtTable = objPhdAdoTarget.LoadDataTable(sSql, "dbo.sysobjects");

                if (dtTable.Rows.Count > 0)
                {
                    iIndx = 0;
                    foreach (DataRow dr in dtTable.Rows)
                    {
                        sTblName = dtTable.Rows[iIndx][0].ToString().TrimEnd();
                        sSql = "Drop Table " + sSchemaName + sTblName;
                        objPhdAdoTarget.ExecuteNonQuery(sSql);
                        iIndx++;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Drop_RemainingTempTables().", ex);
            }
        }

        /// <summary>
        /// Drops the temporary tables.
        /// </summary>
        /// <param name="phdAdoTarget">The phd ado target.</param>
        public static void DropTempTables(IPhdAdo phdAdoTarget)
        {
            // Clears the merge work tables in a fixed order: every table in the PhdMerge schema,
            // then names containing MergeAmin_ or MergeCorp_ dropped under Corp., then names
            // containing TempMerge_ dropped under dbo. Dropping the PhdMerge tables first removes
            // PhdMerge.TempMerge_CorpProd; otherwise the last, schema-blind sysobjects search
            // would pick up that name and try to drop it as dbo.TempMerge_CorpProd, which would
            // fail.
            try
            {
                DropAll_TempTable(phdAdoTarget, "PhdMerge", "");
                Drop_RemainingTempTables(phdAdoTarget, "Corp.", "MergeAmin_");
                Drop_RemainingTempTables(phdAdoTarget, "Corp.", "MergeCorp_");
                Drop_RemainingTempTables(phdAdoTarget, "dbo.", "TempMerge_");
            }
            catch (Exception ex)
            {
                // Errors are not rethrown. The first failing step ends the cleanup and skips the
                // later steps, and only a process message is added, so the caller carries on.
                MergeCls.AddProcessMessage("Error Dropping Temp Tables." + ex.Message.Trim());
            }

        }

        //Drop all the temp tables from the schema keepign the table name pattern
        /// <summary>
        /// Drops all_ temporary table.
        /// </summary>
        /// <param name="objPhdAdoTarget">The object phd ado target.</param>
        /// <param name="sSchemaName">Name of the s schema.</param>
        /// <param name="sTableName">Name of the s table.</param>
        /// <returns>System.Int32.</returns>
        public static int DropAll_TempTable(IPhdAdo objPhdAdoTarget, string sSchemaName, string sTableName)
        {
            // Lists the tables of schema sSchemaName from INFORMATION_SCHEMA.TABLES, taking all of
            // them when sTableName is empty or only names starting with it otherwise. Each is
            // dropped as schema.name, with names taken from LoadList_FromSQLQuery. A schema with
            // no matching tables drops nothing. Returns 1; failures are rethrown wrapped.
            try
            {
                string sSql = "";
                List<string> sLstSQLID = new List<string>();

                sSql = "";
                // An empty sTableName selects every table of the schema, which is how
                // DropTempTables clears PhdMerge.
                if (sTableName == "")
                {
                    sSql = "Select TABLE_NAME from INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = '" + sSchemaName + "'";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }
                else
                {
                    sSql = "Select TABLE_NAME from INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = '" + sSchemaName + "' AND Table_Name like '" + sTableName + "%'";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }
                sLstSQLID = LoadList_FromSQLQuery(sSql, objPhdAdoTarget, "");
                for (int i = 0; i < (sLstSQLID.Count()); i++)
                {
                    sTableName = sLstSQLID[i];
                    // sSchemaName is passed without a trailing dot, unlike in
                    // Drop_RemainingTempTables, because the dot is added here.
                    sSql = "Drop Table " + sSchemaName + '.' + sTableName;
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in DropAll_TempTable() in Add_ModelPhaseConfigProducts().", ex);
            }
        }

        /// <summary>
        /// Gets the maximum ID from table.
        /// </summary>
        /// <param name="sFieldName">Name of the s field.</param>
        /// <param name="sTableName">Name of the s table.</param>
        /// <param name="objPhdAdoTarget">The object phd ado target.</param>
        /// <returns>System.Int32.</returns>
        public static int Get_MaxIDfromTable(string sFieldName, string sTableName, IPhdAdo objPhdAdoTarget)
        {
            // Returns one more than the largest sFieldName value in sTableName, treating an empty
            // table as 0: max 41 gives 42, and no rows gives 1. Both names go into the SQL
            // unquoted and must be valid column and table names on the target. The LinkDate
            // methods subtract one to get the current maximum back.
            string sSql = "";
            try
            {
                sSql = "SELECT ISNULL(max( " + sFieldName + "),0) FROM " + sTableName;
                return objPhdAdoTarget.ExecuterScalar<Int32>(sSql, CommandType.Text) + 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Method Get_MaxIDfromTable().", ex);
            }
        }

        /// <summary>
        /// Loads the list_ from2 d arr.
        /// </summary>
        /// <param name="iColIndex">Index of the i col.</param>
        /// <param name="s2DArrVals">The s2 d arr vals.</param>
        /// <returns>List&lt;System.String&gt;.</returns>
        public static List<string> LoadList_From2DArr(int iColIndex, string[,] s2DArrVals)
        {
            // Reads the row count from [0,0] and returns column iColIndex of that many rows in
            // order: with count "2" and iColIndex 1 it returns [arr[0,1], arr[1,1]]. A count of
            // "0" or null gives an empty list. A non-numeric count, or one larger than the array,
            // makes the call throw wrapped.
            List<string> sLstRetVals = new List<string>();
            try
            {
                for (int i = 0; i < Convert.ToInt32(s2DArrVals[0, 0]); i++)
                {
                    sLstRetVals.Add(s2DArrVals[i, iColIndex]);
                }
                return sLstRetVals;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in LoadList_From2DArr() in MergeCorporateDataCls().", ex);
            }
        }

        /// <summary>
        /// Gets the filtered col value.
        /// </summary>
        /// <param name="objDtTable">The object dt table.</param>
        /// <param name="sColVal">The s col value.</param>
        /// <param name="iIndxSrch">The i indx SRCH.</param>
        /// <param name="iIndxResult">The i indx result.</param>
        /// <returns>System.String.</returns>
        public static string Get_FilteredColVal(DataTable objDtTable, string sColVal, int iIndxSrch, int iIndxResult)
        {
            // Looks up sColVal in column iIndxSrch of the table, with both sides trimmed at the
            // end, and returns the first matching row's iIndxResult column, trimmed. With rows
            // (5,105) and (6,106), search index 0 and result index 1, "6" returns "106". When
            // nothing matches or the table is empty, sColVal is returned as given and untrimmed,
            // so an unmapped value passes through unchanged.
            try
            {
                if (objDtTable.Rows.Count > 0)
                {
                    for (int i = 0; i < objDtTable.Rows.Count; i++)
                    {

                        if (objDtTable.Rows[i][iIndxSrch].ToString().TrimEnd() == sColVal.TrimEnd())
                        {
                            return objDtTable.Rows[i][iIndxResult].ToString().TrimEnd();
                        }
                    }
                    return sColVal;
                }
                return sColVal;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_FilteredColVal() in MergeModelPhaseConfiguration().", ex);
            }
        }

        /// <summary>
        /// Gets the formulaintext format.
        /// </summary>
        /// <param name="caseEcoInstance">The case eco instance.</param>
        /// <param name="imodelPhaseConfigProdID">The imodel phase configuration production identifier.</param>
        /// <returns>System.String.</returns>
        public static string Get_FormulainTextFormat(CaseEco caseEcoInstance, int imodelPhaseConfigProdID)
        {
            // Asks caseEcoInstance.GetModelFormula for the formula of the given id and cleans it
            // only when the call reports success with non-empty text. Otherwise the out value is
            // returned just as it came back.
            try
            {
                string sAfterformula = ""; string sormulainText = "";

                if (caseEcoInstance.GetModelFormula(imodelPhaseConfigProdID, out sAfterformula) == true)
                {
                    if (string.IsNullOrEmpty(sAfterformula) == false)
                    {
                        // Newlines are removed before the // cut, so everything after the first //
                        // is dropped, later lines included: a formula with the lines A+B, //note
                        // and C becomes A+B//noteC and then A+B.
                        sormulainText = Get_FormulaAfterRemovingRemarks(Get_FormulaAfterRemovingSpecialCharacter(sAfterformula));

                    }
                    else
                    {
                        sormulainText = sAfterformula;
                    }
                }
                else
                {
                    sormulainText = sAfterformula;
                }

                return sormulainText;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_FormulainTextFormat() in Add_PhasConfig_PhasConfigProd().", ex);
            }
        }

        /// <summary>
        /// Gets the formula after removing remarks.
        /// </summary>
        /// <param name="sFormula">The s formula.</param>
        /// <returns>System.String.</returns>
        public static string Get_FormulaAfterRemovingRemarks(string sFormula)
        {
            // Returns the text before the first //, so x//y//z gives x and a formula starting with
            // // gives an empty string. Text without // is returned unchanged; null makes Contains
            // throw, and the exception is rethrown wrapped.
            List<string> lstSQLID = new List<string>();
            try
            {
                if (sFormula.Contains("//"))
                {
                    int index = sFormula.IndexOf("//", 0);
                    return sFormula.Substring(0, index);
                }
                return sFormula;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_FormulaAfterRemovingRemarks() in Add_PhasConfig_PhasConfigProd().", ex);
            }
        }

        /// <summary>
        /// Gets the formula after removing special character.
        /// </summary>
        /// <param name="sFormula">The s formula.</param>
        /// <returns>System.String.</returns>
        public static string Get_FormulaAfterRemovingSpecialCharacter(string sFormula)
        {
            // Removes every line-feed character but leaves carriage returns, so a CR LF line end
            // leaves its CR in the text.
            try
            {
                if (sFormula.Contains("\n"))
                {
                    return sFormula.Replace("\n", "");
                }
                return sFormula;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_FormulaAfterRemovingSpecialCharacter() in Add_PhasConfig_PhasConfigProd().", ex);
            }
        }


        /// <summary>
        /// Creates the drop_ temporary table.
        /// </summary>
        /// <param name="objPhdAdoTarget">The object phd ado target.</param>
        /// <param name="sCreateTmpTblName">Name of the s create temporary table.</param>
        /// <param name="sTblNameSelFrom">The s table name sel from.</param>
        /// <param name="sSelFieldNameFrom">The s sel field name from.</param>
        /// <param name="sTmpTblFieldNameSRC">The s temporary table field name SRC.</param>
        /// <param name="sTmpTblFieldNameTRG">The s temporary table field name TRG.</param>
        /// <param name="sBitColName">Name of the s bit col.</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise.</returns>
        public static bool Create_Drop_TempTable(IPhdAdo objPhdAdoTarget, string sCreateTmpTblName, string sTblNameSelFrom, string sSelFieldNameFrom, string sTmpTblFieldNameSRC, string sTmpTblFieldNameTRG, string sBitColName)
        {
            // Makes sure PhdMerge.<sCreateTmpTblName> exists with int columns sTmpTblFieldNameSRC
            // and sTmpTblFieldNameTRG and a nullable int flag column sBitColName. A missing table
            // is created. An existing table is dropped and recreated empty when its id list is
            // empty, or when Get_ValueStrfromTable gives a non-empty value for its target ids in
            // sSelFieldNameFrom of sTblNameSelFrom; otherwise it keeps its rows. Always returns
            // true; failures throw wrapped.
            string sSql = ""; string sValsIDwithComma = "";
            string[,] s2DArr_ID_IXDCaseMaster = new string[1, 3];
            int iDataRowIndx = 0;

            try
            {
                // Create Temp Table
                sCreateTmpTblName = "PhdMerge." + sCreateTmpTblName;
                // The name is put into the PhdMerge schema before the existence check, so callers
                // pass the bare table name.
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('" + sCreateTmpTblName + "')";
                if (objPhdAdoTarget.ExecuterScalar<Int32>(sSql, CommandType.Text) > 0)
                {
                    DataTable dtTable = new DataTable();
                    sSql = "SELECT " + sTmpTblFieldNameTRG + " FROM " + sCreateTmpTblName;
                    dtTable = objPhdAdoTarget.LoadDataTable(sSql, sCreateTmpTblName);
                    // Only column 0 of this array is filled, one target id per row, and the result
                    // of SeparateValueswithComma over that column is placed inside IN (...).
                    s2DArr_ID_IXDCaseMaster = new string[dtTable.Rows.Count, 3];
                    if (dtTable.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtTable.Rows)
                        {
                            s2DArr_ID_IXDCaseMaster[iDataRowIndx, 0] = dr[0].ToString().TrimEnd();
                            iDataRowIndx = iDataRowIndx + 1;
                        }
                        sValsIDwithComma = SeparateValueswithComma(s2DArr_ID_IXDCaseMaster, dtTable.Rows.Count, 0);
                    }
                    // When the id list is empty, the table is dropped and recreated in the else
                    // branch.
                    if (!string.IsNullOrEmpty(sValsIDwithComma))
                    {
                        sSql = "SELECT " + sSelFieldNameFrom + " FROM " + sTblNameSelFrom + " where " + sSelFieldNameFrom + " in (" + sValsIDwithComma + ")";
                        // A non-empty result is taken to mean some stored target id is already
                        // present in sTblNameSelFrom, and only then is the mapping table replaced
                        // by an empty one; with an empty result the existing rows are kept.
                        if (!string.IsNullOrEmpty(Get_ValueStrfromTable(objPhdAdoTarget, sSql)))
                        {
                            sSql = "DROP TABLE " + sCreateTmpTblName;
                            objPhdAdoTarget.ExecuteNonQuery(sSql);
                            // The flag column is declared [int] NULL here, while Create_TempTable
                            // declares it [bit].
                            sSql = "CREATE TABLE " + sCreateTmpTblName + "(" + sTmpTblFieldNameSRC + " [int]," + sTmpTblFieldNameTRG + "[int], " + sBitColName + "[int] NULL)";
                            objPhdAdoTarget.ExecuteNonQuery(sSql);

                        }
                    }
                    else
                    {
                        sSql = "DROP TABLE " + sCreateTmpTblName;
                        objPhdAdoTarget.ExecuteNonQuery(sSql);
                        sSql = "CREATE TABLE " + sCreateTmpTblName + "(" + sTmpTblFieldNameSRC + " [int]," + sTmpTblFieldNameTRG + "[int], " + sBitColName + "[int] NULL)";
                        objPhdAdoTarget.ExecuteNonQuery(sSql);
                    }
                }
                // End of Temp Table
                else
                {
                    sSql = "CREATE TABLE " + sCreateTmpTblName + "(" + sTmpTblFieldNameSRC + " [int]," + sTmpTblFieldNameTRG + "[int], " + sBitColName + "[int] NULL)";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Create_Drop_TempTable().", ex);
            }
        }

        // Added on 12 - Jan - 2021 for Empty res of table with foreign key issue
        public static bool Create_Drop_TempTableNew(IPhdAdo objPhdAdoTarget, string sCreateTmpTblName, string sTblNameSelFrom, string sSelFieldNameFrom, string sTmpTblFieldNameSRC, string sTmpTblFieldNameTRG, string sBitColName)
        {
            // Same keep-or-reset rule as Create_Drop_TempTable, but the overlap between stored
            // target ids and sSelFieldNameFrom of sTblNameSelFrom is found by an inner join in SQL
            // instead of an IN list built in memory, so the query text does not grow with the
            // number of rows.
            string sSql = "";
            try
            {
                // Create Temp Table
                sCreateTmpTblName = "PhdMerge." + sCreateTmpTblName;
                
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('" + sCreateTmpTblName + "')";
                if (objPhdAdoTarget.ExecuterScalar<Int32>(sSql, CommandType.Text) > 0)
                {
                    DataTable dtTable = new DataTable();

                    sSql = "SELECT " + sTmpTblFieldNameTRG + " FROM " + sCreateTmpTblName;
                    dtTable = objPhdAdoTarget.LoadDataTable(sSql, sCreateTmpTblName);
                    string[,] s2DArr_ID_IXDCaseMaster = new string[dtTable.Rows.Count, 3];

                    if (dtTable.Rows.Count > 0)
                    {                        
                        sSql = "SELECT " + sSelFieldNameFrom + " FROM " + sTblNameSelFrom + " Inner Join " + sCreateTmpTblName + " ON " + sTblNameSelFrom + "." + sSelFieldNameFrom + " = " + sCreateTmpTblName + "." + sTmpTblFieldNameTRG;
                        // A non-empty value from the join means at least one stored target id
                        // equals a value in sTblNameSelFrom, which triggers the reset.
                        if (!string.IsNullOrEmpty(Get_ValueStrfromTable(objPhdAdoTarget, sSql)))
                        {
                            sSql = "DROP TABLE " + sCreateTmpTblName;
                            objPhdAdoTarget.ExecuteNonQuery(sSql);
                            sSql = "CREATE TABLE " + sCreateTmpTblName + "(" + sTmpTblFieldNameSRC + " [int]," + sTmpTblFieldNameTRG + "[int], " + sBitColName + "[int] NULL)";
                            objPhdAdoTarget.ExecuteNonQuery(sSql);
                        }
                    }
                    else
                    {
                        // A mapping table with no rows is always dropped and recreated.
                        sSql = "DROP TABLE " + sCreateTmpTblName;
                        objPhdAdoTarget.ExecuteNonQuery(sSql);
                        sSql = "CREATE TABLE " + sCreateTmpTblName + "(" + sTmpTblFieldNameSRC + " [int]," + sTmpTblFieldNameTRG + "[int], " + sBitColName + "[int] NULL)";
                        objPhdAdoTarget.ExecuteNonQuery(sSql);
                    }
                }
                // End of Temp Table
                else
                {
                    sSql = "CREATE TABLE " + sCreateTmpTblName + "(" + sTmpTblFieldNameSRC + " [int]," + sTmpTblFieldNameTRG + "[int], " + sBitColName + "[int] NULL)";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Create_Drop_TempTable().", ex);
            }
        }

        /// <summary>
        /// Creates the temporary table.
        /// </summary>
        /// <param name="objPhdAdoTarget">The object phd ado target.</param>
        /// <param name="sTmpTblName">Name of the s temporary table.</param>
        /// <param name="sTmpTblFieldNameSRC">The s temporary table field name SRC.</param>
        /// <param name="sTmpTblFieldNameTRG">The s temporary table field name TRG.</param>
        /// <param name="sBitColName">Name of the s bit col.</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise.</returns>
        public static bool Create_TempTable(IPhdAdo objPhdAdoTarget, string sTmpTblName, string sTmpTblFieldNameSRC, string sTmpTblFieldNameTRG, string sBitColName)
        {
            // Creates sTmpTblName, with an int source column, an int target column and a nullable
            // bit flag column, only when object_id does not find it; an existing table keeps its
            // rows and columns. Unlike Create_Drop_TempTable, no PhdMerge prefix is added, so the
            // caller supplies any schema. Always returns true; failures throw wrapped.
            string sSql = "";
            try
            {
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('" + sTmpTblName + "')";
                if (objPhdAdoTarget.ExecuterScalar<Int32>(sSql, CommandType.Text) <= 0)
                {
                    sSql = "CREATE TABLE " + sTmpTblName + "(" + sTmpTblFieldNameSRC + " [int]," + sTmpTblFieldNameTRG + "[int], " + sBitColName + "[bit] NULL)";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }
                return true;
            }
            // End of Temp Table
            catch (Exception ex)
            {
                throw new Exception("Error in Create_TempTable().", ex);
            }
        }

        /// <summary>
        /// Compares the rows.
        /// </summary>
        /// <param name="DtTblSRC">The dt TBL SRC.</param>
        /// <param name="DtTblTRG">The dt TBL trg.</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise.</returns>
        public static bool CompareRows(DataTable DtTblSRC, DataTable DtTblTRG)
        {
            // Returns true only if every row of DtTblSRC has an identical row somewhere in
            // DtTblTRG, comparing ItemArray values in column order with Object.Equals. Extra
            // target rows are ignored, so the test is one-way. An empty source table returns
            // false, as does any source row without a match, which ends the search early. Example:
            // source {(1,a)} and target {(2,b),(1,a)} give true. Values must also share their
            // type, since a boxed int does not equal a boxed long of the same number.
            bool boolRetval = false;
            try
            {
                foreach (DataRow drSRC in DtTblSRC.Rows)
                {
                    foreach (DataRow drTRG in DtTblTRG.Rows)
                    {
                        Object[] ArrayA = drSRC.ItemArray;
                        Object[] ArrayB = drTRG.ItemArray;
                        if (ArrayA.SequenceEqual(ArrayB) == true)
                        {
                            boolRetval = true;
                            break;
                        }
                        // Reset after each failed comparison, so when the inner loop ends without
                        // a match the flag reads false.
                        boolRetval = false;
                    }
                    if (boolRetval == false)
                    {
                        break;
                    }
                }
                return boolRetval;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in CompareRows().", ex);
            }
        }

        /// <summary>
        /// Gets the data table.
        /// </summary>
        /// <param name="objDtTable">The object dt table.</param>
        /// <param name="sTblName">Name of the s TBL.</param>
        /// <param name="phdAdo">The phd ado.</param>
        /// <returns>DataTable.</returns>
        public static DataTable Get_DataTable(DataTable objDtTable, string sTblName, IPhdAdo phdAdo)
        {
            // Loads every row and column of sTblName and returns that new table; the objDtTable
            // passed in is replaced, not filled, so the caller must use the return value.
            try
            {
                string sSql = "";
                sSql = "Select * from " + sTblName + ";";
                objDtTable = phdAdo.LoadDataTable(sSql, sTblName);
                return objDtTable;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Get_DataTable() in Add_CorpPurposeTangibles().", ex);
            }
        }

        /// <summary>
        /// Gets the value with single quotes doubled for use inside a SQL string literal.
        /// </summary>
        /// <param name="sVal">The s value.</param>
        /// <returns>System.String.</returns>
        private static string Get_SqlLiteralText(string sVal)
        {
            // Example: it's becomes it''s. Null is returned as null, which string concatenation in
            // the insert statements treats as empty.
            return sVal == null ? sVal : sVal.Replace("'", "''");
        }
        #endregion
    }
    #endregion
}
