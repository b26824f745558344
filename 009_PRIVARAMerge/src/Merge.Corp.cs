/*
 * Copies corporate reference data from a source database into the target database that the IPhdAdo
 * objects connect to. Some tables are merged entirely by PhdMerge stored procedures that receive
 * the source database name. Others are merged row by row in C#: a source row whose label matches a
 * target row but differs in other fields is inserted again under a new label. Each row-by-row step
 * writes source-to-target id pairs into PhdMerge or Corp work tables, and later steps read those
 * tables to remap foreign keys, so the steps have to run in dependency order. The helpers at the
 * end do label-based id lookups, build comma lists and drop the Corp work tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.Merge
{
    /// <summary>
    /// All members are static and the class holds no fields, so any state shared between steps
    /// lives in database work tables. Every method wraps a failure in a new Exception that names
    /// the method and keeps the original as InnerException.
    /// </summary>
    public static class MergeCorpProductsCls
    {
        /// <summary>
        /// Method to add CorpProfucts
        /// </summary>
        /// <param name="sSrcDB"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        public static int Add_CorpProduct(string sSrcDB, IPhdAdo phdAdo)
        {
            try
            {
                // The same IPhdAdo instance is reused across merge steps, so parameters are
                // cleared first to keep a previous command's parameters from being sent with this
                // one.
                phdAdo.clearParameters();
                // The procedure takes the source database name as its only parameter and does the
                // whole upsert on the server; no rows come back to C#.
                phdAdo.AddInputParameter("srcDB", sSrcDB);
                phdAdo.CmdText = "PhdMerge.Corp_UpsertCorpProduct";
                phdAdo.CmdType = CommandType.StoredProcedure;
                phdAdo.ExecuteNonQuery();

                // Returns a fixed 1 however many rows the procedure touched, so a failure shows up
                // only as the wrapped exception.
                return 1;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Add_CorpProduct().", Ex);
            }
        }

        /// <summary>
        /// Method to add CorpGroupsIdCode
        /// </summary>
        /// <param name="sSrcDB"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        public static int Add_CorpGroupsIdCode(string sSrcDB, IPhdAdo phdAdo)
        {
            try
            {
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("srcDB", sSrcDB);
                // Follows the same pattern as Add_CorpProduct: it clears parameters, passes the
                // source name, runs the procedure and returns a fixed 1.
                phdAdo.CmdText = "PhdMerge.Corp_UpsertGroupsIdCode";
                phdAdo.CmdType = CommandType.StoredProcedure;
                phdAdo.ExecuteNonQuery();

                return 1;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in SP Add_CorpGroupsIdCode().", Ex);
            }
        }

        /// <summary>
        /// Method to add CorpIdCodes
        /// </summary>
        /// <param name="sSrcDB"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        public static int Add_CorpIdCodes(string sSrcDB, IPhdAdo phdAdo)
        {
            try
            {
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("srcDB", sSrcDB);
                // Follows the same pattern again, with the same fixed result of 1 on success.
                phdAdo.CmdText = "PhdMerge.Corp_UpsertCorpIdCodes";
                phdAdo.CmdType = CommandType.StoredProcedure;
                phdAdo.ExecuteNonQuery();

                return 1;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in SP Add_CorpIdCodes().", Ex);
            }
        }

        /// <summary>
        /// Method to add CorpIdCodes which are already exists in target, but with different
        /// values.
        /// </summary>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        public static int Add_CorpIdCodes_WithDiffValues(string sSourceServerDBName, IPhdAdo phdAdo)
        {
            string sQry;
            string sLabelName, sIdCodeLevel, sGroupLabel, sTypeIdCode, sDoNotDelete;

            int iCorpIdCodeId, iLocIndx, iNewMaxNo;
            DataTable oDt;
            int iFnRet;
            try
            {
                sQry = "";
                oDt = new DataTable();
                // The join pairs each source id code with a target code of the same Label when any
                // of IdCodeLevel, GroupLabel, TypeIdCode or DoNotDelete differs, so identical rows
                // are left out. sSourceServerDBName is prepended directly to "Corp.IdCodes", so it
                // has to end with the dot that joins it to the schema name, while the unprefixed
                // table is the target one.
                sQry = "SELECT SRC.CorpIdCodeId, SRC.IdCodeLevel, SRC.GroupLabel, SRC.Label, SRC.TypeIdCode, SRC.DoNotDelete FROM "
                       + sSourceServerDBName + "Corp.IdCodes SRC INNER JOIN Corp.IdCodes TRG ON SRC.Label = TRG.Label "
                       + "AND (SRC.IdCodeLevel <> TRG.IdCodeLevel OR SRC.GroupLabel <> TRG.GroupLabel "
                       + "OR SRC.TypeIdCode <> TRG.TypeIdCode OR SRC.DoNotDelete <> TRG.DoNotDelete) Order By SRC.CorpIdCodeId asc";

                // Rows come back in ascending source id order, and that is the order in which
                // target ids are counted off from iNewMaxNo below.
                oDt = phdAdo.LoadDataTable(sQry, "Corp.IdCodes");
                // iNewMaxNo is read once before any insert and raised by one per inserted row, so
                // the nth row is recorded with the returned value plus n-1. For example, a start
                // of 40 and three rows give 40, 41 and 42. This pairing holds only while nothing
                // else inserts into Corp.IdCodes at the same time.
                iNewMaxNo = MergeCorporateDataCls.Get_MaxIDfromTable("CorpIdCodeId", "Corp.IdCodes", phdAdo);

                if (oDt.Rows.Count > 0)
                {
                    // The work table is created only when absent and is never dropped here, so
                    // mappings from earlier calls remain and Add_RemainingCorpIdCodes_InTempTable
                    // can exclude source ids that are already mapped.
                    sQry = "IF OBJECT_ID(N'PhdMerge.TempMerge_CorpId', N'U') IS NULL CREATE TABLE PhdMerge.TempMerge_CorpId"
                                + "(CorpIdCodeSrc [int], CorpIdCodeTrg [int], IsNewCorpIdCodeAdded[bit])";
                    phdAdo.ExecuteNonQuery(sQry);

                    foreach (DataRow oDR in oDt.Rows)
                    {
                        iCorpIdCodeId = Convert.ToInt32(oDR[0].ToString());
                        sIdCodeLevel = oDR[1].ToString();
                        // TrimEnd removes trailing padding, so the label used for the new-label
                        // lookup and for the insert has no trailing spaces.
                        sGroupLabel = oDR[2].ToString().TrimEnd();
                        sLabelName = oDR[3].ToString().TrimEnd();
                        // The plain label already exists in the target, so AddDigitatEndofLabelNew
                        // is asked for a variant checked against Corp.IdCodes.Label, and the new
                        // row is inserted under the label it returns.
                        sLabelName = MergeCorporateDataCls.AddDigitatEndofLabelNew(phdAdo, sLabelName, "Corp.IdCodes", "Label", "Label");
                        sTypeIdCode = oDR[4].ToString();
                        sDoNotDelete = oDR[5].ToString();


                        // Every value goes in as a quoted string literal with single quotes
                        // doubled, so a label such as it's becomes 'it''s'; SQL Server converts
                        // the literals to the column types.
                        sQry = "Insert into Corp.IdCodes(IdCodeLevel, GroupLabel, Label, TypeIdCode, DoNotDelete) Values('" + sIdCodeLevel.Replace("'", "''") + "', '"
                                    + sGroupLabel.Replace("'", "''") + "','" + sLabelName.Replace("'", "''") + "','" + sTypeIdCode.Replace("'", "''") + "','" + sDoNotDelete.Replace("'", "''") + "');";
                        phdAdo.ExecuteNonQuery(sQry);



                        // The expression (iLocIndx = 0) assigns 0 and writes '0' into
                        // IsNewCorpIdCodeAdded, pairing the source id with the counted target id.
                        sQry = "Insert into PhdMerge.TempMerge_CorpId(CorpIdCodeSrc,CorpIdCodeTrg,IsNewCorpIdCodeAdded) Values("
                                + iCorpIdCodeId.ToString() + "," + iNewMaxNo.ToString() + ",'" + (iLocIndx = 0).ToString() + "')";
                        phdAdo.ExecuteNonQuery(sQry);
                        iNewMaxNo = iNewMaxNo + 1;
                    }

                    // Returns 1 when at least one differing row was processed and 0 when none
                    // matched; the work table is created only in the first case.
                    iFnRet = 1;
                }
                else
                {
                    iFnRet = 0;
                }
                return iFnRet;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Add_CorpIdCodes_WithDiffValues().", Ex);
            }
        }

        /// <summary>
        /// Method to add remaining CorpIdCodes which are the leftover after the exection 
        /// of Add_CorpIdCodes_WithDiffValues() in temp table.
        /// </summary>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        public static int Add_RemainingCorpIdCodes_InTempTable(string sSourceServerDBName, IPhdAdo phdAdo)
        {
            string sQry;
            int iCorpIdCodeId, iTmpIdCodeId;
            int iUpDtSt;
            DataTable oDt;
            int iFnRet;
            try
            {
                sQry = "";
                oDt = new DataTable();

                // The existence check decides whether the mapping query can exclude mapped source
                // ids, because a NOT IN subquery over a table that does not exist would make the
                // query fail.
                sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpId')";

                if (phdAdo.ExecuterScalar<int>(sQry, CommandType.Text) > 0)
                {
                    // Pairs every source id code with the target code of the same label, both ids
                    // unchanged. Codes already written by Add_CorpIdCodes_WithDiffValues sit in
                    // the work table and are skipped here.
                    sQry = "SELECT SRC.CorpIdCodeId, TRG.CorpIdCodeId FROM "
                                + sSourceServerDBName + "Corp.IdCodes SRC INNER JOIN Corp.IdCodes TRG ON SRC.Label = TRG.Label where SRC.CorpIdCodeId not in (Select TMP.CorpIdCodeSrc from PhdMerge.TempMerge_CorpId TMP) Order By SRC.CorpIdCodeId asc";
                }
                else
                {
                    sQry = "SELECT SRC.CorpIdCodeId, TRG.CorpIdCodeId FROM "
                                + sSourceServerDBName + "Corp.IdCodes SRC INNER JOIN Corp.IdCodes TRG ON SRC.Label = TRG.Label Order By SRC.CorpIdCodeId asc";
                }

                oDt = phdAdo.LoadDataTable(sQry, "Corp.IdCodes");

                if (oDt.Rows.Count > 0)
                {
                    foreach (DataRow oDR in oDt.Rows)
                    {
                        iCorpIdCodeId = Convert.ToInt32(oDR[0].ToString());
                        iTmpIdCodeId = Convert.ToInt32(oDR[1].ToString());

                        // The create-if-absent statement runs for every row; it changes nothing
                        // once the table exists, and it covers the branch where the table did not
                        // exist when the query above was built.
                        sQry = "IF OBJECT_ID(N'PhdMerge.TempMerge_CorpId', N'U') IS NULL CREATE TABLE PhdMerge.TempMerge_CorpId"
                               + "(CorpIdCodeSrc [int], CorpIdCodeTrg [int], IsNewCorpIdCodeAdded[bit])";
                        phdAdo.ExecuteNonQuery(sQry);

                        // Writes '1' into IsNewCorpIdCodeAdded for plain label matches, which is
                        // the opposite flag from the rows written by
                        // Add_CorpIdCodes_WithDiffValues.
                        sQry = "Insert into PhdMerge.TempMerge_CorpId(CorpIdCodeSrc,CorpIdCodeTrg,IsNewCorpIdCodeAdded) Values("
                        + iCorpIdCodeId.ToString() + "," + iTmpIdCodeId.ToString() + ",'" + (iUpDtSt = 1).ToString() + "')";
                        phdAdo.ExecuteNonQuery(sQry);

                    }
                    // Returns 1 when any pair was written and 0 otherwise.
                    iFnRet = 1;
                }
                else
                {
                    iFnRet = 0;
                }
                return iFnRet;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Add_RemainingCorpIdCodes_InTempTable().", Ex);
            }
        }



        /// <summary>
        /// Method to add CorpProductDisplay for Corp.Product 
        /// CorpProductDisplayId, CorpProductId, CaseProjectionQualifierId, 
        /// DisplayAttr, ProdType, ProductColor, ProductLine, PrintColor, ProductSymbol,
        /// ProductPLine, HistSym, ProjSym, ProjOverHist, CorpStreamId, StreamInterest
        /// </summary>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        public static int Add_CorpProductDisplayforCorpProd(string sSourceServerDBName, IPhdAdo phdAdo)
        {
            try
            {
                string sQry, sListProductIds;


                sListProductIds = "";

                // Does nothing and returns 0 unless PhdMerge.TempMerge_CorpProdNewLabels exists;
                // that table supplies the source-to-target product id pairs.
                sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[PhdMerge].[TempMerge_CorpProdNewLabels]')";

                if (phdAdo.ExecuterScalar<int>(sQry, CommandType.Text) > 0)
                {
                    DataTable oDt = new DataTable();
                    string[,] s2DSArrSelPrdIDs;
                    int iLoop;

                    sQry = "Select CorpProductIdSrc, CorpProductIdTarg from PhdMerge.TempMerge_CorpProdNewLabels";
                    oDt = phdAdo.LoadDataTable(sQry, "PhdMerge.TempMerge_CorpProdNewLabels");
                    // The array holds one row per mapping: column 0 is the trimmed source product
                    // id and column 1 the trimmed target id. It feeds both the IN list and the
                    // later id rewrite.
                    s2DSArrSelPrdIDs = new string[oDt.Rows.Count, 2];

                    if (oDt.Rows.Count > 0)
                    {
                        for (iLoop = 0; iLoop < oDt.Rows.Count; iLoop++)
                        {
                            s2DSArrSelPrdIDs[iLoop, 0] = oDt.Rows[iLoop][0].ToString().TrimEnd();
                            s2DSArrSelPrdIDs[iLoop, 1] = oDt.Rows[iLoop][1].ToString().TrimEnd();
                        }

                        // The list is built from column 0 of the array and placed inside IN (...),
                        // so it has to come back as comma-separated source ids.
                        sListProductIds = MergeCorporateDataCls.SeparateValueswithComma(s2DSArrSelPrdIDs, oDt.Rows.Count, 0);
                        DataTable DtTblPrdDisp = new DataTable();
                        sQry = "SELECT CorpProductDisplayId,CorpProductId,CaseProjectionQualifierId,DisplayAttr,ProdType,ProductColor,"
                                   + "ProductLine,PrintColor,ProductSymbol,ProductPLine,HistSym,ProjSym,ProjOverHist,CorpStreamId,StreamInterest FROM " +
                                   sSourceServerDBName + "Corp.ProductDisplay where CorpProductId in (" + sListProductIds + ")";
                        DtTblPrdDisp = phdAdo.LoadDataTable(sQry, "Corp.ProductDisplay");
                        // Replaces each row's display id and product id before the insert; see
                        // Get_ModifiedCorPrdDispDataTable.
                        DtTblPrdDisp = Get_ModifiedCorPrdDispDataTable(DtTblPrdDisp, s2DSArrSelPrdIDs, oDt.Rows.Count, phdAdo);

                        if (DtTblPrdDisp.Rows.Count > 0)
                        {
                            // All rows go in with one bulk call, and the DataTable's columns
                            // follow the order of the SELECT list above.
                            phdAdo.bulkInsert("Corp.ProductDisplay", DtTblPrdDisp, false);
                        }

                        // Returns 1 whenever the mapping table has rows, even if none of those
                        // products had display rows in the source.
                        return 1;
                    }
                }
                return 0;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Add_CorpProductDisplayforCorpProd().", Ex);
            }
        }

        /// <summary>
        /// Rewrites the passed table in place and returns the same instance.
        /// </summary>
        public static DataTable Get_ModifiedCorPrdDispDataTable(DataTable DtTblPrdDisp, string[,] s2DSArrSelPrdIDs, int iTblSrcPrdIDRowsCnt, IPhdAdo phdAdo)
        {
            try
            {
                int iKLoop;

                int iNewId = 0;

                for (iKLoop = 0; iKLoop < DtTblPrdDisp.Rows.Count; iKLoop++)
                {

                    // Column 0 receives -1, -2, -3 and so on, one distinct negative value per row
                    // in row order, so the source display ids are not carried over.
                    DtTblPrdDisp.Rows[iKLoop][0] =  iNewId = iNewId - 1;
                   
                    string sSrcProdID = DtTblPrdDisp.Rows[iKLoop][1].ToString().TrimEnd();
                    // The source product id is mapped through the array. If it has no entry,
                    // Get_TargetProdID returns "" and Convert.ToInt32 throws, which surfaces as
                    // the wrapped exception. Rows were selected by the same ids, so each one
                    // should find an entry.
                    int iTrgProdID = Convert.ToInt32(Get_TargetProdID(s2DSArrSelPrdIDs, sSrcProdID, iTblSrcPrdIDRowsCnt));
                        
                    DtTblPrdDisp.Rows[iKLoop][1] = iTrgProdID;
                   
                }
                return DtTblPrdDisp;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Get_ModifiedCorPrdDispDataTable() in Add_CoprProd().", Ex);
            }
        }

        /// <summary>
        /// Scans the first iRowCount rows and returns column 1 of the first row whose column 0
        /// equals sSrcProdID exactly, including case and spaces, or "" when nothing matches. With
        /// rows {"12","305"} and {"14","306"}, "14" gives "306" and "15" gives "".
        /// </summary>
        public static string Get_TargetProdID(string[,] Str2DArrVals, string sSrcProdID, int iRowCount)
        {
            int iLocRowIndx;
            string sTrgProdID = "";

            try
            {
                for (iLocRowIndx = 0; iLocRowIndx < iRowCount; iLocRowIndx++)
                {
                    if (!string.IsNullOrEmpty(Str2DArrVals[iLocRowIndx, 0]) && Str2DArrVals[iLocRowIndx, 0] == sSrcProdID)
                    {
                        sTrgProdID = Str2DArrVals[iLocRowIndx, 1];
                        return sTrgProdID;
                    }
                }
                return sTrgProdID;
            }
            catch (Exception Ex)
            {

                throw new Exception("Error in Get_TargetProdID() in Add_ProdID.", Ex);

            }
        }

        /// <summary>
        /// Method to add CorpProducts which are already exists in target, but with different
        /// values.
        /// </summary>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdoTarget"></param>
        /// <returns></returns>
        public static int Add_CorpProduct_WithDiffTypeOf(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
        {
            try
            {
                string sQry = "", sProdLabel, sProdLabelTemp;
                int iProdNewTypeOf, iProdDontDel, iCorpProdNote, iProdUsedBy, iMaxId;
                string sProdNote;
                DataTable oDt = new DataTable();

                // The diff-TypeOf work table is dropped first so it holds only pairs from this
                // run; it is recreated when the first product is inserted.
                MergeCorporateDataCls.DropTempTable(phdAdoTarget, "PhdMerge.TempMerge_CorpProd_WthDiffTypeOff");

                // Runs on the source connection and picks source products whose Label matches a
                // Corp.Product row with a different TypeOf. The unprefixed Corp.Product is
                // resolved in whatever database that connection is using.
                sQry = "SELECT SRC.CorpProductId, SRC.Label, SRC.TypeOf, SRC.DoNotDelete, SRC.Note, SRC.UsedBy FROM " + sSourceServerDBName + "Corp.Product SRC INNER JOIN Corp.Product TRG ON SRC.Label = TRG.Label AND SRC.TypeOf <> TRG.TypeOf  Order By SRC.CorpProductId asc";

                oDt = phdAdoSource.LoadDataTable(sQry, "Corp.Product");

                // iMaxId is read from the target before the loop and raised by one per inserted
                // product, so the nth product is recorded with the start value plus n-1. This
                // holds only while nothing else inserts into Corp.Product at the same time.
                iMaxId = MergeCorporateDataCls.Get_MaxIDfromTable("CorpProductId", "Corp.Product", phdAdoTarget);

                if (oDt.Rows.Count > 0)
                {


                    foreach (DataRow oDR in oDt.Rows)
                    {
                        sProdLabel = oDR[1].ToString();
                        string sProdTypeOfTemp = oDR[2].ToString();
                        // The original label already exists in the target with another TypeOf, so
                        // the new row uses the label AddDigitatEndofLabelNew returns for target
                        // Corp.Product.Label.
                        sProdLabelTemp = MergeCorporateDataCls.AddDigitatEndofLabelNew(phdAdoTarget, sProdLabel, "Corp.Product", "Label", "Label");
                        iProdNewTypeOf = Convert.ToInt32(sProdTypeOfTemp);
                        // DoNotDelete and UsedBy have to render as integer text. A non-numeric
                        // value throws FormatException and ends the loop, while products inserted
                        // in earlier passes stay in place.
                        iProdDontDel = Convert.ToInt32(oDR[3].ToString());
                        sProdNote = oDR[4].ToString();
                        iProdUsedBy = Convert.ToInt32(oDR[5].ToString());

                        // Numeric fields are written unquoted; the label and note are quoted with
                        // single quotes doubled.
                        sQry = "Insert into Corp.Product (Label, TypeOf, DoNotDelete, Note, UsedBy) Values('" + sProdLabelTemp.Replace("'", "''") + "'," + iProdNewTypeOf.ToString() + ","
                               + iProdDontDel.ToString() + ",'" + sProdNote.Replace("'", "''") + "'," + iProdUsedBy.ToString() + ")";
                        phdAdoTarget.ExecuteNonQuery(sQry);

                        string sCorpProdId = oDR[0].ToString();
                        iCorpProdNote = Convert.ToInt32(sCorpProdId);

                        // The label columns are nchar(100), so stored labels are padded with
                        // trailing spaces and readers have to trim them.
                        sQry = "IF OBJECT_ID(N'PhdMerge.TempMerge_CorpProd_WthDiffTypeOff', N'U') IS NULL CREATE TABLE PhdMerge.TempMerge_CorpProd_WthDiffTypeOff"
                                + "(CorpProductIdSrc [int], CorpProductLabelSrc [nchar](100), CorpProductIdTarg [int], CorpProductLabelTarg [nchar](100))";
                        phdAdoTarget.ExecuteNonQuery(sQry);

                        // Records the source id and trimmed original label together with the
                        // counted target id and the new label.
                        sQry = "Insert into PhdMerge.TempMerge_CorpProd_WthDiffTypeOff(CorpProductIdSrc, CorpProductLabelSrc , CorpProductIdTarg, CorpProductLabelTarg) Values("
                                + iCorpProdNote.ToString() + ",'" + sProdLabel.TrimEnd().Replace("'", "''") + "'," + iMaxId.ToString() + ",'" + sProdLabelTemp.Replace("'", "''") + "')";

                        phdAdoTarget.ExecuteNonQuery(sQry);
                        // The display row is copied straight after its product is inserted because
                        // that method takes the highest Corp.Product id as the new product's id.
                        // Inserting another product in between would pair the display with the
                        // wrong product.
                        Add_CorpProductDisplayforCorpProd_WithDiffTypeOf(sSourceServerDBName, phdAdoSource, phdAdoTarget, sCorpProdId);

                        iMaxId = iMaxId + 1;
                    }
                    // Returns 1 if any product was inserted and 0 otherwise; inserts already
                    // executed are not undone if a later row fails.
                    return 1;
                }
                return 0;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Add_CorpProduct_WithDiffTypeOf().", Ex);
            }
        }

        /// <summary>
        /// Method to add remaining CorpProductId which are the leftover after the exection 
        /// of Add_Remaining_CorpIdCodes() in temp table.
        /// </summary>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="objPhdAdoSource"></param>
        /// <param name="objPhdAdoTarget"></param>
        /// <returns></returns>
        public static int Add_RemainingCorpProdId_InTempTable(string sSourceServerDBName, IPhdAdo objPhdAdoSource, IPhdAdo objPhdAdoTarget)
        {
            try
            {
                string sQry;
                Boolean bTrgIsNull = false;

                string sSrcProdID;
                string sTrgProdID;

                int iTotalResult = 0;

                sQry = "";

                // Prepares PhdMerge.TempMerge_CorpProd with its three columns. The three blocks
                // below bulk-insert source-to-target product id pairs into that table.
                MergeCorporateDataCls.Create_Drop_TempTable(objPhdAdoTarget, "TempMerge_CorpProd",
                                                            "Corp.Product", "CorpProductId", "CorpProdIdSrc", "CorpProdIdTrg",
                                                            "IsNewCorpProdIdAdded");

                // iTotalResult first holds this existence count. Later it serves as the row index
                // in each loop, reset to 0 before each one.
                sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProdNewLabels')";
                iTotalResult = objPhdAdoTarget.ExecuterScalar<int>(sQry, CommandType.Text);

                if (iTotalResult > 0)
                {

                    // Create_Drop_TempTableNew is called only when the new-labels table exists,
                    // and existence is checked again before that table is read.
                    MergeCorporateDataCls.Create_Drop_TempTableNew(objPhdAdoTarget, "TempMerge_CorpProd"
                                                                    , "Corp.Product", "CorpProductId", "CorpProdIdSrc", "CorpProdIdTrg",
                                                                    "IsNewCorpProdIdAdded");

                    sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProdNewLabels')";
                    iTotalResult = objPhdAdoTarget.ExecuterScalar<int>(sQry, CommandType.Text);

                    if (iTotalResult > 0)
                    {
                        bTrgIsNull = true;
                        int iIsNewProdIdAdded = 1;
                        DataTable DtTblMergeCorpProdId = new DataTable();
                        // The three columns line up by position with the work table. The flag
                        // column is typed string, so the int flags added below are stored as "1"
                        // or "0".
                        DtTblMergeCorpProdId.Columns.Add("CorpProdIdSrc", typeof(int));
                        DtTblMergeCorpProdId.Columns.Add("CorpProdIdTrg", typeof(int));
                        DtTblMergeCorpProdId.Columns.Add("IsNewCorpIdAdded", typeof(string));

                        sQry = "Select CorpProductIdSrc, CorpProductIdTarg from  PhdMerge.TempMerge_CorpProdNewLabels TMP Order By CorpProductIdSrc asc";
                        DataTable oDtTmpMergeCorpProdNewLabels = new DataTable();
                        oDtTmpMergeCorpProdNewLabels = objPhdAdoTarget.LoadDataTable(sQry, "");
                        if (oDtTmpMergeCorpProdNewLabels.Rows.Count > 0)
                        {
                            iTotalResult = 0;
                            foreach (DataRow oDTMCPL in oDtTmpMergeCorpProdNewLabels.Rows)
                            {
                                // Rows are read through the running index rather than the foreach
                                // variable; both walk the same rows in the same order.
                                sSrcProdID = oDtTmpMergeCorpProdNewLabels.Rows[iTotalResult][0].ToString().TrimEnd();
                                sTrgProdID = oDtTmpMergeCorpProdNewLabels.Rows[iTotalResult][1].ToString().TrimEnd();
                                // Pairs taken from the new-labels table get flag 1.
                                DtTblMergeCorpProdId.Rows.Add(sSrcProdID, sTrgProdID, iIsNewProdIdAdded);
                                iTotalResult++;
                            }
                            if (DtTblMergeCorpProdId.Rows.Count > 0)
                            {
                                objPhdAdoTarget.bulkInsert("PhdMerge.TempMerge_CorpProd", DtTblMergeCorpProdId, false);
                            }
                        }
                    }
                }
                // Pairs recorded by Add_CorpProduct_WithDiffTypeOf, when its table exists, are
                // added with flag 0.
                sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProd_WthDiffTypeOff')";
                iTotalResult = objPhdAdoTarget.ExecuterScalar<int>(sQry, CommandType.Text);
                if (iTotalResult > 0)
                {
                    DataTable oDtTmpMergeCorpProdWthDiffTypeOff = new DataTable();
                    bTrgIsNull = false;
                    sQry = "Select CorpProductIdSrc, CorpProductIdTarg from  PhdMerge.TempMerge_CorpProd_WthDiffTypeOff TMP Order By CorpProductIdSrc asc";
                    oDtTmpMergeCorpProdWthDiffTypeOff = objPhdAdoTarget.LoadDataTable(sQry, "");
                    if (oDtTmpMergeCorpProdWthDiffTypeOff.Rows.Count > 0)
                    {
                        iTotalResult = 0;
                        DataTable DtTblMergeCorp_DiffType = new DataTable();
                        DtTblMergeCorp_DiffType.Columns.Add("CorpProdIdSrc", typeof(int));
                        DtTblMergeCorp_DiffType.Columns.Add("CorpProdIdTrg", typeof(int));
                        DtTblMergeCorp_DiffType.Columns.Add("IsNewCorpIdAdded", typeof(string));

                        foreach (DataRow oDTMDS in oDtTmpMergeCorpProdWthDiffTypeOff.Rows)
                        {
                            int iIsNewProdIdAdded = 0;
                            sSrcProdID = oDtTmpMergeCorpProdWthDiffTypeOff.Rows[iTotalResult][0].ToString().TrimEnd();
                            sTrgProdID = oDtTmpMergeCorpProdWthDiffTypeOff.Rows[iTotalResult][1].ToString().TrimEnd();
                            if (!bTrgIsNull) { iIsNewProdIdAdded = 0; }
                            DtTblMergeCorp_DiffType.Rows.Add(sSrcProdID, sTrgProdID, iIsNewProdIdAdded);
                            iTotalResult++;
                        }
                        if (DtTblMergeCorp_DiffType.Rows.Count > 0)
                        {
                            objPhdAdoTarget.bulkInsert("PhdMerge.TempMerge_CorpProd", DtTblMergeCorp_DiffType, false);
                        }
                    }
                }

                // Selects label matches that are not yet in PhdMerge.TempMerge_CorpProd, so
                // products handled by the two blocks above keep their recorded target ids. The
                // query runs on the target connection and reaches the source through the prefix.
                sQry = "SELECT SRC.CorpProductId, TRG.CorpProductId FROM "
                            + sSourceServerDBName + "Corp.Product SRC INNER JOIN Corp.Product TRG ON SRC.Label = TRG.Label where SRC.CorpProductId not in (Select CorpProdIdSrc from PhdMerge.TempMerge_CorpProd TMP) Order By SRC.CorpProductId asc";

                DataTable oDt = new DataTable();

                oDt = objPhdAdoTarget.LoadDataTable(sQry, "");

                if (oDt.Rows.Count > 0)
                {
                    iTotalResult = 0;
                    bTrgIsNull = false;
                    int iIsNewProdIdAdded = 0;
                    DataTable DtTblMergeCorpProd = new DataTable();
                    DtTblMergeCorpProd.Columns.Add("CorpProdIdSrc", typeof(int));
                    DtTblMergeCorpProd.Columns.Add("CorpProdIdTrg", typeof(int));
                    DtTblMergeCorpProd.Columns.Add("IsNewCorpProdIdAdded", typeof(string));

                    foreach (DataRow oDR in oDt.Rows)
                    {
                        sSrcProdID = oDt.Rows[iTotalResult][0].ToString().TrimEnd();
                        sTrgProdID = oDt.Rows[iTotalResult][1].ToString().TrimEnd();

                        // The remaining plain label matches also get flag 0.
                        DtTblMergeCorpProd.Rows.Add(sSrcProdID, sTrgProdID, iIsNewProdIdAdded);
                        iTotalResult++;
                    }
                    if (DtTblMergeCorpProd.Rows.Count > 0)
                    {
                        objPhdAdoTarget.bulkInsert("PhdMerge.TempMerge_CorpProd", DtTblMergeCorpProd, false);
                    }

                }
                // Always returns 1, even when nothing was added.
                return 1;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Add_RemainingCorpIdCodes_InTempTable().", Ex);

            }
        }

        public static int Add_CorpProductDisplayforCorpProd_WithDiffTypeOf(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSrcProdID)
        {
            try
            {

                string sQry;

                string sStreamInterest,
                        sProjHist1,
                        sProjHist2;
                int iIntbStreamInterest,
                    iProjHist1,
                    iProjHist2;

                int iLocIndx;

                DataTable oDt;
                oDt = new DataTable();

                // sSrcProdID is placed unquoted inside IN (...), so it has to be a numeric id or a
                // comma list of ids. This SELECT has no display id column, so indexes 0 to 13 run
                // from CorpProductId to StreamInterest.
                sQry = "SELECT CorpProductId,CaseProjectionQualifierId,DisplayAttr,ProdType,ProductColor,ProductLine,PrintColor,ProductSymbol,ProductPLine,HistSym,ProjSym,ProjOverHist,CorpStreamId,StreamInterest FROM "
                        + sSourceServerDBName + "Corp.ProductDisplay where CorpProductId in (" + sSrcProdID + ")";

                oDt = phdAdoSource.LoadDataTable(sQry, "Corp.ProductDisplay");

                if (oDt.Rows.Count > 0)
                {
                    // Only the first returned row is used; any further display rows for the same
                    // product are not copied.
                    int iCorpProdId = Convert.ToInt32(oDt.Rows[iLocIndx = 0][0].ToString().TrimEnd());

                    // The caller inserts the new product just before this call, so the highest
                    // Corp.Product id is used as that product's id. ISNULL falls back to 1 when
                    // the table is empty.
                    sQry = "SELECT ISNULL(MAX(CorpProductId),1) FROM Corp.Product";
                    int iCorpProdIdNEW = phdAdoTarget.ExecuterScalar<int>(sQry, CommandType.Text);

                    // In this select list, index 9 is HistSym, 10 is ProjSym and 11 is
                    // ProjOverHist. Each becomes 0 when its text is "false" in any case and 1
                    // otherwise, so "True" and an empty value from DBNull both give 1.
                    sStreamInterest = oDt.Rows[iLocIndx][9].ToString().TrimEnd();
                    if (sStreamInterest.ToLower().TrimEnd() == "false")
                    {
                        sStreamInterest = "0";
                    }
                    else { sStreamInterest = "1"; }
                    iIntbStreamInterest = Convert.ToInt32(sStreamInterest);

                    oDt.Rows[iLocIndx][9] = iIntbStreamInterest;

                    sProjHist1 = oDt.Rows[iLocIndx][10].ToString().TrimEnd();
                    if (sProjHist1.ToLower().TrimEnd() == "false")
                    {
                        sProjHist1 = "0";
                    }
                    else { sProjHist1 = "1"; }
                    iProjHist1 = Convert.ToInt32(sProjHist1);

                    oDt.Rows[iLocIndx][10] = iProjHist1;

                    sProjHist2 = oDt.Rows[iLocIndx][11].ToString().TrimEnd();
                    if (sProjHist2.ToLower().TrimEnd() == "false")
                    {
                        sProjHist2 = "0";
                    }
                    else
                    {
                        sProjHist2 = "1";
                    }
                    iProjHist2 = Convert.ToInt32(sProjHist2);

                    oDt.Rows[iLocIndx][11] = iProjHist2;

                    // The remaining columns are concatenated unquoted, so each one has to render
                    // as a literal SQL accepts for its column. The converted 0/1 values take
                    // positions 9 to 11.
                    sQry = "Insert into Corp.ProductDisplay (CorpProductId,CaseProjectionQualifierId,DisplayAttr,ProdType,"
                           + "ProductColor,ProductLine,PrintColor,ProductSymbol,ProductPLine,HistSym,ProjSym,ProjOverHist,CorpStreamId,StreamInterest)"
                           + "Values(" + iCorpProdIdNEW.ToString() + "," + oDt.Rows[iLocIndx][1].ToString().TrimEnd() + "," + oDt.Rows[iLocIndx][2].ToString().TrimEnd() + "," + oDt.Rows[iLocIndx][3].ToString().TrimEnd()
                           + "," + oDt.Rows[iLocIndx][4].ToString().TrimEnd() + "," + oDt.Rows[iLocIndx][5].ToString().TrimEnd() + "," + oDt.Rows[iLocIndx][6].ToString().TrimEnd() + " ," + oDt.Rows[iLocIndx][7].ToString().TrimEnd()
                           + "," + oDt.Rows[iLocIndx][8].ToString().TrimEnd() + "," + iIntbStreamInterest.ToString() + "," + iProjHist1.ToString() + "," + iProjHist2.ToString()
                           + "," + oDt.Rows[iLocIndx][12].ToString().TrimEnd() + "," + oDt.Rows[iLocIndx][13].ToString().TrimEnd() + ")";
                    phdAdoTarget.ExecuteNonQuery(sQry);
                    // Returns 1 after inserting one row, and 0 when the source product has no
                    // display row.
                    return 1;
                }

                return 0;

            }
            catch (Exception Ex)
            {
                throw new Exception("Error Add_CorpProductDisplayforCorpProd_WithDiffTypeOf in Add_CorpProduct_WithDiffTypeOf().", Ex);

            }
        }

        /// <summary>
        /// Method to add CorpPurposeModel
        /// </summary>
        /// <param name="sSrcDB"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        public static int Add_CorpPurposeModel(string sSrcDB, IPhdAdo phdAdo)
        {
            try
            {
                phdAdo.clearParameters();

                phdAdo.AddInputParameter("srcDB", sSrcDB);

                phdAdo.CmdText = "PhdMerge.Corp_UpsertPurposeModel";
                phdAdo.CmdType = CommandType.StoredProcedure;
                // Unlike the first three wrappers, this returns ExecuteNonQuery's result instead
                // of a fixed 1.
                return phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in SP PhdMerge.Corp_UpsertPurposeModel in Add_CorpPurposeModel.",ex);
            }
        }


        /// <summary>
        /// Method to add CorpPurposeInvestment
        /// </summary>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdoTarget"></param>
        /// <returns></returns>
        public static int Add_CorpPurposeInvestment(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
        {
            try
            {
                int iMaxId, iModelCashTemplID;
                string sQry, sPurpInvstIdFn, sPurpInvstId, sModelCashTemplID, sInvestCatLabel, sInvestCatId, sTrgInvestCatId;
                DataTable oDt = new DataTable();
                // Loads every column of the source rows. The loop reads column 0 as the source id,
                // column 1 as the cash template id and column 2 as the investment category id, so
                // it depends on that column order.
                sQry = "SELECT * FROM" + sSourceServerDBName + " Corp.PurposeInvestment;";
                oDt = phdAdoSource.LoadDataTable(sQry, "Corp.PurposeInvestment");

                iMaxId = 0;
                // The start value for the ids written both to the mapping table and to the
                // bulk-inserted rows.
                iMaxId = MergeCorporateDataCls.Get_MaxIDfromTable("PurposeInvestmentId", "Corp.PurposeInvestment", phdAdoTarget);

                DataTable oDtCmnTols = new DataTable();
                oDtCmnTols = MergeCorporateDataCls.Get_DataTable(oDtCmnTols, "Cases.FiscalModels", phdAdoTarget);

                DataTable oDtInvCatSrc = new DataTable();
                sQry = "SELECT InvestmentCatId,Label FROM " + sSourceServerDBName + "Corp.InvestmentCat;";
                oDtInvCatSrc = phdAdoSource.LoadDataTable(sQry, "Corp.InvestmentCat");

                phdAdoTarget.LoadDataTable(sQry, "Corp.InvestmentCat");

                // The mapping table is dropped and recreated empty on each run.
                // Add_CorpPurposeTangibles later reads it to translate source PurposeInvestmentId
                // values, and DropTangibleWorkTables removes it.
                sQry = "IF OBJECT_ID(N'Corp.MergeCorp_PurposeInvestmentId', N'U') IS NOT NULL DROP TABLE Corp.MergeCorp_PurposeInvestmentId "
                        + "CREATE TABLE Corp.MergeCorp_PurposeInvestmentId(SourceInvestmentId [int], TargetInvestmentId [int]); ";
                phdAdoTarget.ExecuteNonQuery(sQry);

                // Target categories by id and label, used to translate source category ids through
                // their labels.
                DataTable oDt_Ic = new DataTable();//Table present in Target db
                sQry = "SELECT InvestmentCatId,Label FROM Corp.InvestmentCat;";
                oDt_Ic = phdAdoTarget.LoadDataTable(sQry, "Corp.InvestmentCat");


                DataTable DtTblModelCashTemp = new DataTable();
                DtTblModelCashTemp.Columns.Add("PurposeInvestmentId", typeof(int));
                DtTblModelCashTemp.Columns.Add("ModelCashTemplatelId", typeof(int));
                DtTblModelCashTemp.Columns.Add("InvestmentCatId", typeof(int));

                // iMaxId is lowered by one here and raised at the top of each pass, so the first
                // source row gets exactly the fetched value; a start of 20 gives 20, 21 and 22 for
                // three rows. Every row uses up a number, including rows skipped below as already
                // present.
                int iArrayCt = 0; iMaxId = iMaxId - 1;
                if (oDt.Rows.Count > 0)
                {

                    foreach (DataRow oDr in oDt.Rows)
                    {
                        iMaxId = iMaxId + 1;
                        sPurpInvstId = iMaxId.ToString();

                        // The source template id passes through Import.MergedId before it is used
                        // for the lookup and the insert.
                        iModelCashTemplID = PRIVARA.ViewModels.Classes.Import.MergedId(Convert.ToInt32(oDt.Rows[iArrayCt][1].ToString()));
                        sModelCashTemplID = iModelCashTemplID.ToString();

                        sInvestCatId = oDt.Rows[iArrayCt][2].ToString();
                        // Translation takes two steps: the source category id gives its source
                        // label, then that label gives the target id. Get_FilteredColVal returns
                        // its input when nothing matches, so an unknown id or label passes through
                        // unchanged.
                        sInvestCatLabel = Get_FilteredColVal(oDtInvCatSrc, sInvestCatId, 0, 1);
                        sTrgInvestCatId = Get_FilteredColVal(oDt_Ic, sInvestCatLabel, 1, 0);

                        // If a target PurposeInvestment already has this template and category,
                        // the row is skipped and gets neither a mapping row nor an insert.
                        sQry = "Select PurposeInvestmentId from Corp.PurposeInvestment where ModelCashTemplateId = '"
                             + sModelCashTemplID + "' AND InvestmentCatId = '" + sTrgInvestCatId.Replace("'", "''") + "';";

                        sPurpInvstIdFn = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, sQry);

                        if (string.IsNullOrEmpty(sPurpInvstIdFn))
                        {
                            // The mapping row and the bulk row share the same counted id, so the
                            // mapping holds only if the bulk insert keeps these
                            // PurposeInvestmentId values.
                            sQry = "Insert into Corp.MergeCorp_PurposeInvestmentId (SourceInvestmentId, TargetInvestmentId) Values('"
                                    + oDr[0].ToString().Replace("'", "''") + "',  '" + sPurpInvstId + "');";
                            phdAdoTarget.ExecuteNonQuery(sQry);
                            DtTblModelCashTemp.Rows.Add(sPurpInvstId, sModelCashTemplID, sTrgInvestCatId);

                        }
                        iArrayCt++;
                    }
                }
                if (DtTblModelCashTemp.Rows.Count > 0)
                {
                    phdAdoTarget.bulkInsert("Corp.PurposeInvestment", DtTblModelCashTemp, false);
                }

                // Always returns 1, including when the source table is empty.
                return 1;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Add_CorpPurposeInvestment().", Ex);
            }
        }

        /// <summary>
        /// Method to add CorpPurposeTangibles
        /// </summary>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdoTarget"></param>
        /// <returns></returns>
        public static int Add_CorpPurposeTangibles(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
        {
            try
            {
                string sQry, sPurpInvstId, sPurpModId, sTangModId, sInTangModId, sPOutVal;
                string sArrVal2, sArrVal4, sArrOutVal;

                List<object> olstInVestIdSrc = new List<object>();
                List<object> olstInVestIdTrg = new List<object>();

                DataTable oDt;

                // Loads the mapping that Add_CorpPurposeInvestment and Add_Remaining_CorpInvstCat
                // write: column 0 is the source id and column 1 the target id.
                oDt = MergeCorporateDataCls.Get_DataTable(new DataTable(), "Corp.MergeCorp_PurposeInvestmentId", phdAdoTarget);

                foreach (DataRow oDr in oDt.Rows)
                {
                    olstInVestIdSrc.Add(oDr[0]);
                    olstInVestIdTrg.Add(oDr[1]);
                }

                // The source and target PurposeModel and Model.Depreciation tables are loaded by
                // id and label for label-based translation below.
                DataTable oDtPurpMod = new DataTable();
                sQry = "SELECT PurposeModelId,Label FROM " + sSourceServerDBName + "Corp.PurposeModel;";
                oDtPurpMod = phdAdoSource.LoadDataTable(sQry, "Corp.PurposeModel");

                DataTable oDtPurpMod2 = new DataTable();
                sQry = "SELECT PurposeModelId,Label FROM Corp.PurposeModel;";
                oDtPurpMod2 = phdAdoTarget.LoadDataTable(sQry, "Corp.PurposeModel");

                DataTable oDtModDep = new DataTable();
                sQry = "SELECT ModelDepreciationId,Label FROM " + sSourceServerDBName + "Model.Depreciation;";
                oDtModDep = phdAdoSource.LoadDataTable(sQry, "Model.Depreciation");

                DataTable oDtModDep2 = new DataTable();
                sQry = "SELECT ModelDepreciationId,Label FROM Model.Depreciation;";
                oDtModDep2 = phdAdoTarget.LoadDataTable(sQry, "Model.Depreciation");
                string sJoinedPurpInvstIds = "";
                // An empty mapping table means nothing is read or written and the method still
                // returns 1; the check also keeps the comma helper from receiving an empty list.
                if (olstInVestIdSrc.Count > 0)
                {
                    sJoinedPurpInvstIds = SeparateValueswithComma(olstInVestIdSrc);

                    // Reads only tangibles whose PurposeInvestmentId is in the mapping. The loop
                    // takes indexes 0 to 3 of these columns as investment, model, tangible
                    // depreciation and intangible depreciation.
                    sQry = "SELECT * FROM " + sSourceServerDBName + "Corp.PurposeTangibles WHERE PurposeInvestmentId in ("
                            + sJoinedPurpInvstIds + ");";
                    DataTable oDt2 = new DataTable();
                    oDt2 = phdAdoSource.LoadDataTable(sQry, "Corp.PurposeTangibles");

                    DataTable DtTblCorpProTang = new DataTable();

                    DtTblCorpProTang.Columns.Add("PurposeInvestmentId", typeof(int));
                    DtTblCorpProTang.Columns.Add("PurposeModelId", typeof(int));
                    DtTblCorpProTang.Columns.Add("TangModelDepreciationId", typeof(int));
                    DtTblCorpProTang.Columns.Add("InTangModelDepreciationId", typeof(int));

                    if (oDt2.Rows.Count > 0)
                    {
                        sArrVal2 = sArrVal4 = sArrOutVal = "";

                        sPurpInvstId = sPurpModId = sTangModId = sInTangModId = sPOutVal = "";

                        for (int i = 0; i < oDt2.Rows.Count; i++)
                        {
                            sPurpInvstId = oDt2.Rows[i][0].ToString();
                            // The investment id is translated through the mapping. The model id
                            // and both depreciation ids go from source id to source label, then
                            // from label to target id. Any failed lookup keeps the source value,
                            // because Get_FilteredColVal falls back to its input.
                            sPOutVal = Get_FilteredColVal(oDt, sPurpInvstId, 0, 1);

                            sPurpModId = oDt2.Rows[i][1].ToString();
                            sArrVal2 = Get_FilteredColVal(oDtPurpMod, sPurpModId, 0, 1);

                            sPurpModId = Get_FilteredColVal(oDtPurpMod2, sArrVal2, 1, 0);

                            sTangModId = oDt2.Rows[i][2].ToString();
                            sArrVal4 = Get_FilteredColVal(oDtModDep, sTangModId, 0, 1);
                            sTangModId = Get_FilteredColVal(oDtModDep2, sArrVal4, 1, 0);

                            sInTangModId = oDt2.Rows[i][3].ToString();
                            sArrOutVal = Get_FilteredColVal(oDtModDep, sInTangModId, 0, 1);
                            sInTangModId = Get_FilteredColVal(oDtModDep2, sArrOutVal, 1, 0);

                            // A row is added only when the target has no tangibles row with all
                            // four translated ids.
                            sQry = "Select PurposeInvestmentId from  Corp.PurposeTangibles  where  PurposeInvestmentId = '" + sPOutVal.Replace("'", "''")
                                    + "' AND PurposeModelId = '" + sPurpModId.Replace("'", "''") + "' AND TangModelDepreciationId = '" + sTangModId.Replace("'", "''") + "' AND InTangModelDepreciationId = '" + sInTangModId.Replace("'", "''") + "';";

                            if (string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, sQry)))
                            {
                                DtTblCorpProTang.Rows.Add(sPOutVal, sPurpModId, sTangModId, sInTangModId);

                                sPOutVal = sPurpModId = sTangModId = sInTangModId = "";
                            }
                        }
                    }
                    if (DtTblCorpProTang.Rows.Count > 0)
                    {
                        phdAdoTarget.bulkInsert("Corp.PurposeTangibles", DtTblCorpProTang, false);
                        // Work tables are dropped only after a non-empty insert; when no row is
                        // added they stay in the database.
                        DropTangibleWorkTables();
                    }
                    return 1;
                }
                // Returns 1 on every path.
                return 1;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Add_CorpPurposeTangibles().", Ex);
            }
        }

        /// <summary>
        /// Appends each item's ToString followed by a comma, then removes the last character, so
        /// [3, 7, 9] gives "3,7,9," and then "3,7,9". An empty list makes Remove(-1) throw, which
        /// is wrapped; Add_CorpPurposeTangibles checks Count before calling.
        /// </summary>
        public static string SeparateValueswithComma(List<object> oLstVals)
        {
            int iLenStr;
            string sInVestIds = "";

            try
            {
                for (int i = 0; i < oLstVals.Count; i++)
                {
                    sInVestIds = sInVestIds + oLstVals[i].ToString() + ",";
                }
                iLenStr = sInVestIds.Length; sInVestIds = sInVestIds.Remove(iLenStr - 1);
                return sInVestIds;
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in SeparateValueswithComma() in Add_CorpPurposeTangibles().", Ex);
            }
        }

        /// <summary>
        /// Opens its own connection from CreatePhdSqlDal(true, "") instead of using the caller's.
        /// It looks up each of five Corp work tables by object_id in dbo.sysobjects and drops the
        /// ones found, so a repeated call finds nothing to drop.
        /// </summary>
        public static void DropTangibleWorkTables()
        {
            try
            {
                IPhdAdo phdAdo = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true,"");
                phdAdo.openConnection();
                string sQry, sTableName = sQry = "";

                sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_PurposeModel]')";

                if (phdAdo.ExecuterScalar<int>(sQry, CommandType.Text) > 0)
                {
                    sTableName = "Corp.MergeCorp_PurposeModel"; sQry = "Drop Table " + sTableName;
                    phdAdo.ExecuteNonQuery(sQry);
                }

                sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_ReportCategory]')";
                if (phdAdo.ExecuterScalar<int>(sQry, CommandType.Text) > 0)
                {
                    sTableName = "Corp.MergeCorp_ReportCategory"; sQry = "Drop Table " + sTableName;
                    phdAdo.ExecuteNonQuery(sQry);
                }

                sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_PurposeInvestmentId]')";
                if (phdAdo.ExecuterScalar<int>(sQry, CommandType.Text) > 0)
                {
                    sTableName = "Corp.MergeCorp_PurposeInvestmentId"; sQry = "Drop Table " + sTableName;
                    phdAdo.ExecuteNonQuery(sQry);
                }

                sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_ModelDepreciation]')";
                if (phdAdo.ExecuterScalar<int>(sQry, CommandType.Text) > 0)
                {
                    sTableName = "Corp.MergeCorp_ModelDepreciation"; sQry = "Drop Table " + sTableName;
                    phdAdo.ExecuteNonQuery(sQry);
                }

                sQry = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[Corp].[MergeCorp_InvestmentCatId]')";
                if (phdAdo.ExecuterScalar<int>(sQry, CommandType.Text) > 0)
                {
                    sTableName = "Corp.MergeCorp_InvestmentCatId"; sQry = "Drop Table " + sTableName;
                    phdAdo.ExecuteNonQuery(sQry);
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in DropTangibleWorkTables() in Add_CorpPurposeTangibles().", Ex);
            }
        }

        /// <summary>
        /// Returns the trimmed iIndxResult column of the first row whose trimmed iIndxSrch column
        /// equals the trimmed sColVal. With no match or no rows it returns sColVal unchanged and
        /// untrimmed. For rows {5,"Cash"} and {6,"Debt"}, searching "6" in column 0 gives "Debt"
        /// and searching "7" gives "7".
        /// </summary>
        public static string Get_FilteredColVal(DataTable objDtTable, string sColVal, int iIndxSrch, int iIndxResult)
        {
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
            catch (Exception Ex)
            {
                throw new Exception("Error in Get_FilteredColVal() in Add_CorpPurposeTangibles().", Ex);
            }
        }

        /// <summary>
        /// Method to add CorpReportCategory
        /// </summary>
        /// <param name="sSrcDB"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        public static int Add_CorpReportCategory(string sSrcDB, IPhdAdo phdAdo)
        {
            try
            {
                phdAdo.clearParameters();

                phdAdo.AddInputParameter("srcDB", sSrcDB);

                // Same stored-procedure pattern as the earlier wrappers; this one returns the
                // affected-row result.
                phdAdo.CmdText = "PhdMerge.Corp_UpsertReportCategory";
                phdAdo.CmdType = CommandType.StoredProcedure;
                return phdAdo.ExecuteNonQuery();
            }
            catch(Exception ex)
            {
                throw new Exception("Error in SP PhdMerge.Corp_UpsertReportCategory in Add_CorpReportCategory.",ex);
            }
        }

        /// <summary>
        /// Method to add CorpInvstCat_PurpInvst
        /// </summary>
        /// <param name="sSrcDB"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        public static int Add_Corp_InvstCat_PurpInvst(string sSrcDB, IPhdAdo phdAdo)
        {
            try
            {
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("srcDB", sSrcDB);
                // Same pattern, running the investment upsert procedure and returning its
                // affected-row result.
                phdAdo.CmdText = "PhdMerge.Corp_UpsertInvestment";
                phdAdo.CmdType = CommandType.StoredProcedure;
                return phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in SP PhdMerge.Corp_UpsertInvestment in Add_Corp_InvstCat_PurpInvst.", ex);
            }
        }

        /// <summary>
        /// Method to add CorpInvstCat
        /// </summary>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="objPhdAdoSource"></param>
        /// <param name="phdAdoTarget"></param>
        /// <returns></returns>
        public static int Add_Remaining_CorpInvstCat(string sSourceServerDBName, IPhdAdo objPhdAdoSource, IPhdAdo phdAdoTarget)
        {
            try
            {

                string sQry, sLabel, sReportCategoryId, sLabelRepCat, sRepCatId;
                string sSrcInvCatId;
                int iDoNotDelete, iRunAfterEcl, iRepCatId, iMaxId;
                DataTable oDt;
                oDt = new DataTable();

                // Runs on the target connection and selects source categories whose Label is
                // absent from the target Corp.InvestmentCat, comparing labels as stored.
                sQry = "SELECT SRC.InvestmentCatId, SRC.Label, SRC.DoNotDelete, SRC.RunAfterEcl, SRC.ReportCategoryId FROM "
                        + sSourceServerDBName + "Corp.InvestmentCat SRC WHERE SRC.Label not in(Select TRG.Label from Corp.InvestmentCat TRG)";

                oDt = phdAdoTarget.LoadDataTable(sQry, "Corp.InvestmentCat");
                if (oDt.Rows.Count > 0)
                {
                    // Creates the mapping table only if it is missing, so rows already written by
                    // Add_CorpPurposeInvestment stay; this method adds source-to-target
                    // InvestmentCatId pairs to the same table.
                    sQry = "IF OBJECT_ID(N'Corp.MergeCorp_PurposeInvestmentId', N'U') IS NULL CREATE TABLE Corp.MergeCorp_PurposeInvestmentId(SourceInvestmentId [int], TargetInvestmentId [int]); ";
                    phdAdoTarget.ExecuteNonQuery(sQry);

                    foreach (DataRow oDR in oDt.Rows)
                    {
                        sSrcInvCatId = oDR[0].ToString().TrimEnd();
                        sLabel = oDR[1].ToString().TrimEnd();
                        // DoNotDelete and RunAfterEcl have to render as integer text for
                        // Convert.ToInt32 to accept them.
                        iDoNotDelete = Convert.ToInt32(oDR[2].ToString());
                        iRunAfterEcl = Convert.ToInt32(oDR[3].ToString());
                        sReportCategoryId = oDR[4].ToString();
                        // The report category is translated by label. The source id gives the
                        // source label, held in sRepCatId and copied to sLabelRepCat, and that
                        // label gives the target id. If the label is not in the target,
                        // Get_RepValuefromTable throws and the method stops.
                        sRepCatId = Get_RepValuefromTable("Label", sSourceServerDBName + "Corp.ReportCategory", "ReportCategoryId", sReportCategoryId, phdAdoTarget);
                        sLabelRepCat = sRepCatId;
                        iRepCatId = Convert.ToInt32(Get_RepValuefromTable("ReportCategoryId", "Corp.ReportCategory", "Label", sLabelRepCat, phdAdoTarget));

                        sQry = "Insert into Corp.InvestmentCat (Label, DoNotDelete, RunAfterEcl, ReportCategoryId ) Values('" + sLabel.Replace("'", "''") + "',  " + iDoNotDelete.ToString()
                                + ", " + iRunAfterEcl.ToString() + ", " + iRepCatId.ToString() + ")";
                        phdAdoTarget.ExecuteNonQuery(sQry);

                        iMaxId = 0;
                        // The new id is read back by label right after the insert, taking the
                        // first matching row.
                        iMaxId = Convert.ToInt32(Get_RepValuefromTable("InvestmentCatId", "Corp.InvestmentCat", "Label", sLabel, phdAdoTarget));
                        sQry = "Insert into Corp.MergeCorp_PurposeInvestmentId(SourceInvestmentId, TargetInvestmentId) Values('"
                              + sSrcInvCatId.Replace("'", "''") + "',  " + iMaxId.ToString() + ");";
                        phdAdoTarget.ExecuteNonQuery(sQry);
                    }
                    // Returns 1 if any category was added and 0 otherwise.
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_Remaining_CorpInvstCat().", ex);
            }

        }

        /// <summary>
        /// Builds "Select field from table where field = 'value'" with single quotes in the value
        /// doubled and a null value treated as ""; field and table names go in exactly as given.
        /// Returns the first row's first column trimmed, and a result with no rows makes Rows[0]
        /// throw, which is wrapped.
        /// </summary>
        public static string Get_RepValuefromTable(string sSelFieldName, string sTblName, string sWhereFieldName, string sWhereFieldVal, IPhdAdo phdAdo)
        {
            try
            {
                string sQry = "";
                sQry = "Select " + sSelFieldName + " from " + sTblName + " where " + sWhereFieldName + " = '" + (sWhereFieldVal ?? "").Replace("'", "''") + "'";
                DataTable oDt = new DataTable();
                oDt = phdAdo.LoadDataTable(sQry, sTblName);
                return oDt.Rows[0][0].ToString().TrimEnd();
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in Get_ValuefromTable() in Add_CorpInvestType.", Ex);

            }
        }

        /// <summary>
        /// Method to add CorpModelDepreciation
        /// </summary>
        /// <param name="sSrcDB"></param>
        /// <param name="phdAdoTrg"></param>
        /// <returns></returns>
        public static int Add_CorpModelDepreciation(string sSrcDB, IPhdAdo phdAdoTrg)
        {
            try
            {
                phdAdoTrg.clearParameters();
                // Uses the generic AddInputParameter<string> but otherwise follows the same
                // wrapper pattern and returns the affected-row result.
                phdAdoTrg.AddInputParameter<string>("srcDB", sSrcDB);
                phdAdoTrg.CmdText = "PhdMerge.Corp_UpsertModelDepreciation";
                phdAdoTrg.CmdType = CommandType.StoredProcedure;
                return phdAdoTrg.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Error in SP PhdMerge.Corp_UpsertModelDepreciation in Add_CorpModelDepreciation.", ex);
            }
        }

        /// <summary>
        /// Method to add ModelCashTemplate which also contains data in target but 
        /// have different values.
        /// </summary>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdoTrg"></param>
        /// <returns></returns>
        public static int Add_ModelCashTemplate_WithDiffValues(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTrg)
        {
            string sQry;
            int iLocIndx;
            string sNotes, sModelCashTemplateId, sTmpmodCassTempId, sParentId, sLabel, sLinkNode, sLinkLevel;
            string sNewLabel;
            Boolean bDoNotDelete;

            DataTable oDt;
            int iFnRet;

            try
            {
                // Opens each connection only when it is not already open, so the method accepts
                // connections in either state.
                if (phdAdoSource.State != System.Data.ConnectionState.Open)
                {
                    phdAdoSource.openConnection();
                }
                if (phdAdoTrg.State != System.Data.ConnectionState.Open)
                {
                    phdAdoTrg.openConnection();
                }
                oDt = new DataTable();

                // Loads every source cash template, not only those that differ; LinkNode is
                // selected through its ToString() method at index 5.
                sQry = "SELECT ModelCashTemplateId,ParentId,Label,DoNotDelete,Notes,LinkNode.ToString(),LinkLevel FROM "
                        + sSourceServerDBName + "Model.CashTemplate";

                oDt = phdAdoSource.LoadDataTable(sQry, "Model.CashTemplate");
                string[,] strSrcTmpMCIDs = new string[oDt.Rows.Count, 3];

                if (oDt.Rows.Count > 0)
                {
                    iLocIndx = 0;

                    // The work table for template id pairs is prepared once, before the loop.
                    MergeCorporateDataCls.Create_Drop_TempTable(phdAdoTrg, "TempMerge_CorpModelCashTemplate",
                                                                "Model.CashTemplate", "ModelCashTemplateId",
                                                                "ModelCashTemplateIdSrc", "ModelCashTemplateIdTrg",
                                                                "IsNewModelCashTemplateIdAdded");

                    foreach (DataRow oDR in oDt.Rows)
                    {
                        sModelCashTemplateId = oDt.Rows[iLocIndx][0].ToString();
                        sParentId = oDt.Rows[iLocIndx][1].ToString();
                        sLabel = oDt.Rows[iLocIndx][2].ToString().TrimEnd();
                        // Each template gets a label from AddDigitatEndofLabelNew, checked against
                        // target Model.CashTemplate.Label, and is then created through
                        // FiscalModels.UpsertFiscalModel.
                        sNewLabel = MergeCorporateDataCls.AddDigitatEndofLabelNew(phdAdoTrg, sLabel, "Model.CashTemplate", "Label", "Label");
                        bDoNotDelete = MergeCorporateDataCls.Get_BoolValuefromString(oDt.Rows[iLocIndx][3].ToString());
                        sNotes = oDt.Rows[iLocIndx][4].ToString();
                        sLinkNode = oDt.Rows[iLocIndx][5].ToString();
                        sLinkNode = "'" + sLinkNode + "'";
                        sLinkLevel = oDt.Rows[iLocIndx][6].ToString();

                        // Parameters are cleared on each pass because the same target object also
                        // ran the previous pass's queries and procedure call.
                        phdAdoTrg.clearParameters();
                        phdAdoTrg.AddInputParameter("@inLabel", sNewLabel.TrimEnd() + "");
                        phdAdoTrg.AddInputParameter("@inMctId", Convert.ToInt32("-1"));
                        phdAdoTrg.AddInputParameter("@notes", sNotes);
                        phdAdoTrg.AddInputParameter("@outAutoId", Convert.ToInt32("0"));
                        // ParentId is passed through from the source unchanged; Convert.ToInt32
                        // throws FormatException if it is empty.
                        phdAdoTrg.AddInputParameter("@inParentId", Convert.ToInt32(sParentId));
                        phdAdoTrg.CmdText = "FiscalModels.UpsertFiscalModel";
                        phdAdoTrg.CmdType = CommandType.StoredProcedure;
                        phdAdoTrg.ExecuteNonQuery();

                        // Both labels are wrapped in quotes with inner quotes doubled before being
                        // passed on as lookup values.
                        sLabel = "'" + sLabel.TrimEnd().Replace("'", "''") + "'";
                        sNewLabel = "'" + sNewLabel.TrimEnd().Replace("'", "''") + "'";
                        // The source id is looked up by the original label in the source table and
                        // the target id by the new label in the target table.
                        sModelCashTemplateId = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTrg, "ModelCashTemplateId",
                                                                                        sSourceServerDBName + "Model.CashTemplate", "Label", sLabel,"Source");
                        sTmpmodCassTempId = MergeCorporateDataCls.Get_ValuefromTable(phdAdoTrg, phdAdoTrg, "ModelCashTemplateId",
                                                                                         "Model.CashTemplate", "Label", sNewLabel,"");

                        // Both ids are concatenated unquoted, and (iFnRet = 1) writes '1' into the
                        // flag column.
                        sQry = "Insert into PhdMerge.TempMerge_CorpModelCashTemplate(ModelCashTemplateIdSrc, ModelCashTemplateIdTrg, IsNewModelCashTemplateIdAdded) Values("
                                + sModelCashTemplateId + "," + sTmpmodCassTempId + ",'" + (iFnRet = 1).ToString() + "')";
                        phdAdoTrg.ExecuteNonQuery(sQry);


                        strSrcTmpMCIDs[iLocIndx, 0] = (iLocIndx + 1).ToString();
                        strSrcTmpMCIDs[iLocIndx, 1] = sModelCashTemplateId;
                        strSrcTmpMCIDs[iLocIndx, 2] = sTmpmodCassTempId;
                        iLocIndx++;
                    }
                    iFnRet = 1;
                }
                else
                {
                    iFnRet = 0;
                }
            }
            catch (Exception Ex)
            {
                // On failure, sets TransactionError on the target object, logs through
                // MergeCls.MergeLogger, then rethrows the wrapped exception; what the flag
                // triggers is up to whoever checks it.
                phdAdoTrg.TransactionError = true;
                MergeCls.MergeLogger("Error merging Add_ModelCashTemplate_WithDiffValues Table." + Ex, Ex);
                throw new Exception("Error in Add_ModelCashTemplate_WithDiffValues().", Ex);
            }
            // Returns 1 when templates were processed and 0 when the source table is empty.
            return iFnRet;
        }

    }
}
