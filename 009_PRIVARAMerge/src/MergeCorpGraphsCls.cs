using System;
using System.Data;
using PRIVARA;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.Tables.Tbm;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Copies corporate graph templates and their child rows from the source database into the
    /// target. Each child table is joined to its parent through the source-to-target id pairs
    /// recorded in the PhdMerge temp tables.
    /// </summary>
    public class MergeCorpGraphsCls
    {

        /// <summary>
        /// using different functions add the Corp Grapphs data from source db to target db  
        /// </summary>     
        /// <param name="sSourceServerDBName"></param>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdo"></param>
        ///<returns cref="int">will returns 1 </returns>
        public static int Add_NewCorp_Graphs(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdo)
        {
            // The steps run in a fixed order. Product, StartEnd and Title all read
            // PhdMerge.TempMergeCorp_GraphTemplate, which the first step fills. TitleLines reads
            // PhdMerge.TempMergeCorp_GraphTemplateTitle, which only the Title step fills. Any
            // exception is wrapped and rethrown, so 1 is returned only when every step completed.
            try
            {
                // Cleared first; each step that inserts rows overwrites it, so afterwards it holds
                // only the message of the last step that merged data, or stays empty.
                MergeCls.sMsg_CaseMerge = "";

                Add_CorpGraphTemplate(sSourceServerDBName);

                Add_CorpGraphTemplateProduct(phdAdoSource, phdAdo, sSourceServerDBName);

                Add_CorpGraphTemplateStartEnd(phdAdoSource, phdAdo, sSourceServerDBName);

                Add_CorpGraphTemplateTitle(phdAdoSource, phdAdo, sSourceServerDBName);

                Add_CorpGraphTemplateTitleLines(phdAdoSource, phdAdo, sSourceServerDBName);

                return 1;
            }
            catch (Exception ex)
            {

                throw new Exception("Error in Add_NewCorp_Graphs().", ex);
            }
        }
        /// <summary>
        /// This function is excuting the SP to get the CorpGraphTemplate Data
        /// in the SP write code to add unique data if CorpGraphTemplate name is exists in target db
        /// from latest CorpGraphTemplate names are combined and added to the  table - PhdMerge.TempMergeCorp_GraphTemplate
        /// </summary>
        /// <param name="sSrcDB">Source Server db name</param>
        /// <returns cref="int"></returns>
        public static int Add_CorpGraphTemplate(string sSrcDB)
        {
            try
            {
                // Uses its own DAL instance rather than either passed-in IPhdAdo. The stored
                // procedure receives only the source database name.
                IPhdAdo phdAdoSPUpsert = phdSqlDalCl.CreatePhdSqlDal(true);
                phdAdoSPUpsert.openConnection();
                phdAdoSPUpsert.clearParameters();
                phdAdoSPUpsert.AddInputParameter("srcDB", sSrcDB);

                phdAdoSPUpsert.CmdText = "PhdMerge.Corp_UpsertGraphTemplate";
                phdAdoSPUpsert.CmdType = CommandType.StoredProcedure;
                // Returns the row count reported by ExecuteNonQuery for the procedure, not a
                // template count.
                return phdAdoSPUpsert.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw new Exception("Error in SP Add_CorpGraphTemplate().", ex);
            }
        }

        /// <summary>
        /// wrote the code in first loadDatatable to read the combined records
        /// then fetch thecorp graph traget(GraphTemplateIdTarg) id's from it
        /// using those ids read the graph product data and added to the dataTable dt2
        /// at last bulk insert the dataTable 
        /// </summary>
        /// <param name="phdAdo">PhdAdo to insert or update target </param>
        /// <param name="sSourceServerDBName">Source Server db name</param>
        /// <returns cref="bool"></returns>
        public static bool Add_CorpGraphTemplateProduct(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName)
        {
            try
            {
                string strSQLQuery = "";
                string sProdOrder = "", sCorpProdId = "", sGraphHistory = "", sGraphForcast = "", sGraphEndLabel = "", sPlotMethod = "", sGYAttrib = "";
                string sAutoScale = "", sMinY = "", sMaxY = "", sPlotDaily = "", sZoneId = "", sProdType = "", sCorpStreamId = "", sStreamInterest = "";
                string sNormalizeId = "", sTitlePosition = "", sCorpStreamCategoryId = "";
                string sGraphTemplateId;
                int sPlotCum, sShowLabel;
                DataTable dt1 = new DataTable();
                DataTable dt2 = new DataTable();

                // Values are added positionally with Rows.Add, so the order of these columns must
                // match the order of the arguments passed at the Rows.Add call below.
                dt2.Columns.Add("GraphTemplateProductId", typeof(int));
                dt2.Columns.Add("GraphTemplateId", typeof(int));
                dt2.Columns.Add("ProductOrder", typeof(string));
                dt2.Columns.Add("CorpProductId", typeof(string));
                dt2.Columns.Add("GraphHistory", typeof(string));
                dt2.Columns.Add("GraphForcast", typeof(string));
                dt2.Columns.Add("GraphEndLabel", typeof(string));
                dt2.Columns.Add("PlotMethod", typeof(string));
                dt2.Columns.Add("GYAttrib", typeof(string));
                dt2.Columns.Add("AutoScale", typeof(string));
                dt2.Columns.Add("MinY", typeof(string));
                dt2.Columns.Add("MaxY", typeof(string));
                dt2.Columns.Add("PlotDaily", typeof(string));
                dt2.Columns.Add("ZoneId", typeof(string));
                dt2.Columns.Add("ProdType", typeof(string));
                dt2.Columns.Add("PlotCum", typeof(int));
                dt2.Columns.Add("CorpStreamId", typeof(string));
                dt2.Columns.Add("StreamInterest", typeof(string));
                dt2.Columns.Add("NormalizeId", typeof(string));
                dt2.Columns.Add("TitlePosition", typeof(string));
                dt2.Columns.Add("ShowLabel", typeof(int));
                dt2.Columns.Add("CorpStreamCategoryId", typeof(string));


                // Each row holds a source template id and the target id it maps to; the third
                // column is read but not used here.
                strSQLQuery = "SELECT GraphTemplateIdSrc,GraphTemplateIdTarg,IsNewGraphTemplateId FROM PhdMerge.TempMergeCorp_GraphTemplate";
                dt1 = phdAdo.LoadDataTable(strSQLQuery, "PhdMerge.TempMergeCorp_GraphTemplate");

                if (dt1.Rows.Count > 0)
                {
                    string sSourceIds = "";

                    // Column 1 holds the source id and column 2 the target id; both are trimmed so
                    // they compare as plain strings in the lookup below.
                    string[,] Ids = new string[(dt1.Rows.Count), 3];

                    for (int a = 0; a < dt1.Rows.Count; a++)
                    {
                        Ids[0, 0] = (a + 1).ToString();

                        Ids[a, 1] = dt1.Rows[a][0].ToString().TrimEnd();

                        Ids[a, 2] = dt1.Rows[a][1].ToString().TrimEnd();

                    }

                    // Using this fun get the source data and check with start end 2d array, and get the retun values in string format
                    sSourceIds = MergeCorporateDataCls.SeparateValueswithComma(Ids, dt1.Rows.Count, iColPosition: 1);//insdex for the column data

                    DataTable dt = new DataTable();

                    // Only products of templates listed in the temp table are read, using the
                    // comma list of source ids built from column 1.
                    strSQLQuery = "SELECT GraphTemplateProductId,GraphTemplateId,ProductOrder,CorpProductId,GraphHistory,GraphForcast,GraphEndLabel,PlotMethod," +
                        "GYAttrib,AutoScale,MinY,MaxY,PlotDaily,ZoneId,ProdType,PlotCum,CorpStreamId,StreamInterest,NormalizeId,TitlePosition,ShowLabel,CorpStreamCategoryId " +
                        "FROM " + sSourceServerDBName + "phdGrp.GraphTemplateProduct where GraphTemplateId in (" + sSourceIds + ")";
                    dt = phdAdo.LoadDataTable(strSQLQuery, "phdGrp.GraphTemplateProduct");

                    if (dt.Rows.Count > 0)
                    {
                        // j indexes the current row, and k hands out placeholder keys -1, -2, -3
                        // and so on, one distinct value per row.
                        int j = 0; int k = -1;
                        foreach (DataRow x in dt.Rows)
                        {
                            // This function take the 2 parameter one is serachvalue is the value which was want to match in 
                            // the 2Darray and each row is checked by the ' sSearchValue and 2Darr values '
                            // if match is scuess get the target graph template id from the 2D array
                            sGraphTemplateId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dt.Rows[j][1].ToString().TrimEnd(), Ids);

                            sProdOrder = dt.Rows[j][2].ToString().TrimEnd();

                            sCorpProdId = dt.Rows[j][3].ToString().TrimEnd();

                            if (!string.IsNullOrEmpty(sCorpProdId))
                            {
                                // A source product id is swapped for the matching target id
                                // through PhdMerge.TempMergeCorp_CorpProd, so that product mapping
                                // must already be filled.
                                strSQLQuery = "SELECT CorpProdIdTrg FROM PhdMerge.TempMergeCorp_CorpProd where CorpProdIdSrc  = " + sCorpProdId;
                                sCorpProdId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSQLQuery);
                            }
                            else
                            {
                                sCorpProdId = null; // stored as NULL; an empty string cannot be bulk copied into the id column
                            }


                            sGraphHistory = dt.Rows[j][4].ToString().TrimEnd();

                            sGraphForcast = dt.Rows[j][5].ToString().TrimEnd();

                            sGraphEndLabel = dt.Rows[j][6].ToString().TrimEnd();

                            sPlotMethod = dt.Rows[j][7].ToString().TrimEnd();

                            sGYAttrib = dt.Rows[j][8].ToString().TrimEnd();

                            sAutoScale = dt.Rows[j][9].ToString().TrimEnd();

                            sMinY = dt.Rows[j][10].ToString().TrimEnd();

                            sMaxY = dt.Rows[j][11].ToString().TrimEnd();

                            sPlotDaily = dt.Rows[j][12].ToString().TrimEnd();

                            sZoneId = dt.Rows[j][13].ToString().TrimEnd();

                            sProdType = dt.Rows[j][14].ToString().TrimEnd();

                            // A bit column reads back as "True" or "False" through ToString.
                            // "True" in any case gives 1; "False" or a DBNull (an empty string)
                            // gives 0.
                            sPlotCum = 0;
                            if (dt.Rows[j][15].ToString().TrimEnd().ToLower() == "true")
                            {
                                sPlotCum = 1;
                            }

                            sCorpStreamId = dt.Rows[j][16].ToString().TrimEnd();

                            sStreamInterest = dt.Rows[j][17].ToString().TrimEnd();

                            sNormalizeId = dt.Rows[j][18].ToString().TrimEnd();

                            sTitlePosition = dt.Rows[j][19].ToString().TrimEnd();

                            sShowLabel = 0;
                            if (dt.Rows[j][20].ToString().TrimEnd().ToLower() == "true")
                            {
                                sShowLabel = 1;
                            }

                            sCorpStreamCategoryId = dt.Rows[j][21].ToString().TrimEnd();

                            dt2.Rows.Add(k, sGraphTemplateId, sProdOrder, sCorpProdId, sGraphHistory, sGraphForcast, sGraphEndLabel, sPlotMethod, sGYAttrib, sAutoScale, sMinY, sMaxY, sPlotDaily, sZoneId, 
                                         sProdType, sPlotCum, sCorpStreamId, sStreamInterest, sNormalizeId, sTitlePosition, sShowLabel, sCorpStreamCategoryId);
                            k = k - 1; j++;
                        }
                    }
                }

                // The bulk insert is skipped when there are no source template rows or no product
                // rows, and true is still returned.
                if (dt2.Rows.Count > 0)
                {
                    phdAdo.bulkInsert("phdGrp.GraphTemplateProduct", dt2, false);
                    MergeCls.sMsg_CaseMerge = "Corp phdGrp.GraphTemplateProduct Data Merged.";
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_CorpGraphTemplateProduct().", ex);
            }
        }

        /// <summary>
        /// wrote the code in first loadDatatable to read the combined records
        /// then fetch thecorp graph traget(GraphTemplateIdTarg) id's from it
        /// using those ids read the graph start end data and added to the dataTable dt2
        /// at last bulk insert the dataTable 
        /// </summary>
        /// <param name="phdAdo">PhdAdo to insert or update target </param>
        /// <param name="sSourceServerDBName">Source Server db name</param>
        /// <returns cref="bool"></returns>
        public static bool Add_CorpGraphTemplateStartEnd(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName)
        {
            try
            {
                string strSQLQuery = "";
                string sGraphStartOrEnd = "", sGraphStartEndRule = "", sGraphRuleOffset = "";
                string sGraphTemplateId;
                DataTable dt1 = new DataTable();
                DataTable dt2 = new DataTable();

                // Columns must stay in the same order as the arguments at the Rows.Add call below.
                dt2.Columns.Add("GraphTemplateStartEndId", typeof(int));
                dt2.Columns.Add("GraphTemplateId", typeof(int));
                dt2.Columns.Add("GraphStartOrEnd", typeof(string));
                dt2.Columns.Add("GraphStartEndRule", typeof(string));
                dt2.Columns.Add("GraphRuleOffset", typeof(string));

                // Same source-to-target template mapping as the product step, reloaded from the
                // temp table.
                strSQLQuery = "SELECT GraphTemplateIdSrc,GraphTemplateIdTarg,IsNewGraphTemplateId FROM PhdMerge.TempMergeCorp_GraphTemplate";
                dt1 = phdAdo.LoadDataTable(strSQLQuery, "PhdMerge.TempMergeCorp_GraphTemplate");

                if (dt1.Rows.Count > 0)
                {
                    string sSourceIds = "";

                    string[,] Ids = new string[(dt1.Rows.Count), 3];

                    for (int a = 0; a < dt1.Rows.Count; a++)
                    {
                        Ids[0, 0] = (a + 1).ToString();

                        Ids[a, 1] = dt1.Rows[a][0].ToString().TrimEnd();

                        Ids[a, 2] = dt1.Rows[a][1].ToString().TrimEnd();

                    }

                    // Using this fun get the source data and check with start end 2d array, and get the retun values in string format
                    sSourceIds = MergeCorporateDataCls.SeparateValueswithComma(Ids, dt1.Rows.Count, iColPosition: 1);//insdex for the column data

                    DataTable dt = new DataTable();

                    // Only start/end rules belonging to templates in the mapping are read.
                    strSQLQuery = "SELECT GraphTemplateStartEndId,GraphTemplateId,GraphStartOrEnd,GraphStartEndRule,GraphRuleOffset " +
                        "FROM " + sSourceServerDBName + "phdGrp.GraphTemplateStartEnd where GraphTemplateId in (" + sSourceIds + ")";
                    dt = phdAdo.LoadDataTable(strSQLQuery, "phdGrp.GraphTemplateStartEnd");

                    if (dt.Rows.Count > 0)
                    {
                        // Same placeholder keys -1, -2 and so on as in the product step, one per
                        // row.
                        int j = 0; int k = -1;
                        foreach (DataRow x in dt.Rows)
                        {
                            // This function take the 2 parameter one is serachvalue is the value which was want to match in 
                            // the 2Darray and each row is checked by the ' sSearchValue and 2Darr values '
                            // if match is scuess get the target graph template id from the 2D array
                            sGraphTemplateId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dt.Rows[j][1].ToString().TrimEnd(), Ids);

                            sGraphStartOrEnd = dt.Rows[j][2].ToString().TrimEnd();

                            sGraphStartEndRule = dt.Rows[j][3].ToString().TrimEnd();

                            sGraphRuleOffset = dt.Rows[j][4].ToString().TrimEnd();

                            dt2.Rows.Add(k, sGraphTemplateId, sGraphStartOrEnd, sGraphStartEndRule, sGraphRuleOffset);
                            k = k - 1; j++;
                        }
                    }
                }

                // When nothing was read, nothing is inserted and true is returned.
                if (dt2.Rows.Count > 0)
                {
                    phdAdo.bulkInsert("phdGrp.GraphTemplateStartEnd", dt2, false);
                    MergeCls.sMsg_CaseMerge = "Corp phdGrp.GraphTemplateStartEnd Data Merged.";
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_CorpGraphTemplateStartEnd().", ex);
            }
        }

        /// <summary>
        /// wrote the code in first loadDatatable to read the combined records
        /// then fetch thecorp graph traget(GraphTemplateIdTarg) id's from it
        /// using those ids read the graph title and added to the dataTable dt3
        /// read the graph title dt values and from temptable (TempMergeCorp_GraphTemplateTitle)
        /// read next traget temp id's and insert both source and target id in table (TempMergeCorp_GraphTemplateTitle) 
        /// at last bulk insert the dataTable
        /// </summary>
        /// <param name="phdAdo">PhdAdo to insert or update target </param>
        /// <param name="sSourceServerDBName">DatabseName of the source data</param>
        /// <returns cref="bool"></returns>
        public static bool Add_CorpGraphTemplateTitle(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName)
        {
            try
            {
                string strSQLQuery = "";
                string sTitlesConfig = "", sTitleType = "", sTitlesTopFreeText = "", sTitlesBottomFreeText = "";
                string sFontFamily = "", sFontSize = "", sFontColor = "";
                string sGraphTemplateTitleIdSrc = "", sGraphTemplateTitleIdTarg = "";
                string sGraphTemplateId;
                DataTable dt1 = new DataTable();
                DataTable dt2 = new DataTable();
                DataTable dt3 = new DataTable();

                // Values go in by position: the placeholder key, the target template id, then the
                // eight source title fields in select order.
                dt3.Columns.Add("GraphTemplateTitleId", typeof(int));
                dt3.Columns.Add("GraphTemplateId", typeof(int));
                dt3.Columns.Add("sTitleType", typeof(string));
                dt3.Columns.Add("sTitlesTopFreeText", typeof(string));
                dt3.Columns.Add("sGraphStartEndRule", typeof(string));
                dt3.Columns.Add("sTitlesBottomFreeText", typeof(string));
                dt3.Columns.Add("sFontFamily", typeof(string));
                dt3.Columns.Add("sFontSize", typeof(string));
                dt3.Columns.Add("sFontColor", typeof(string));


                strSQLQuery = "SELECT GraphTemplateIdSrc,GraphTemplateIdTarg,IsNewGraphTemplateId FROM PhdMerge.TempMergeCorp_GraphTemplate";
                dt1 = phdAdo.LoadDataTable(strSQLQuery, "PhdMerge.TempMergeCorp_GraphTemplate");

                if (dt1.Rows.Count > 0)
                {
                    string sSourceIds = "";

                    string[,] Ids = new string[(dt1.Rows.Count), 3];

                    for (int a = 0; a < dt1.Rows.Count; a++)
                    {
                        Ids[0, 0] = (a + 1).ToString();

                        Ids[a, 1] = dt1.Rows[a][0].ToString().TrimEnd();

                        Ids[a, 2] = dt1.Rows[a][1].ToString().TrimEnd();
                    }

                    // Using this fun get the source data and check with start end 2d array, and get the retun values in string format
                    sSourceIds = MergeCorporateDataCls.SeparateValueswithComma(Ids, dt1.Rows.Count, iColPosition: 1);//insdex for the column data

                    // Source titles are read for every template in the mapping; dt2 keeps them in
                    // the order returned, and both loops below walk that same order.
                    strSQLQuery = "SELECT GraphTemplateTitleId,GraphTemplateId,TitlesConfig,TitleType,TitlesTopFreeText,TitlesBottomFreeText,FontFamily,FontSize,FontColor " +
                        "FROM " + sSourceServerDBName + "phdGrp.GraphTemplateTitle where GraphTemplateId in (" + sSourceIds + ")";
                    dt2 = phdAdo.LoadDataTable(strSQLQuery, "phdGrp.GraphTemplateTitle");

                    if (dt2.Rows.Count > 0)
                    {
                        // The title id temp table is prepared only when source titles exist.
                        // Add_CorpGraphTemplateTitleLines therefore checks whether it exists
                        // before reading it.
                        MergeCorporateDataCls.Create_Drop_TempTableNew(phdAdo, "TempMergeCorp_GraphTemplateTitle", "phdGrp.GraphTemplateTitle", "GraphTemplateTitleId", "GraphTemplateTitleIdSrc", "GraphTemplateTitleIdTrg", "IsNewGraphTempTitleIdAdded");

                        int j = 0; int k = -1;
                        foreach (DataRow x in dt2.Rows)
                        {
                            // This function take the 2 parameter one is serachvalue is the value which was want to match in 
                            // the 2Darray and each row is checked by the ' sSearchValue and 2Darr values '
                            // if match is scuess get the target graph template id from the 2D array
                            sGraphTemplateId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dt2.Rows[j][1].ToString().TrimEnd(), Ids);

                            sTitlesConfig = dt2.Rows[j][2].ToString().TrimEnd();

                            sTitleType = dt2.Rows[j][3].ToString().TrimEnd();

                            sTitlesTopFreeText= dt2.Rows[j][4].ToString().TrimEnd();

                            sTitlesBottomFreeText = dt2.Rows[j][5].ToString().TrimEnd();

                            sFontFamily = dt2.Rows[j][6].ToString().TrimEnd();

                            sFontSize = dt2.Rows[j][7].ToString().TrimEnd();

                            sFontColor = dt2.Rows[j][8].ToString().TrimEnd();

                            dt3.Rows.Add(k, sGraphTemplateId, sTitlesConfig, sTitleType, sTitlesTopFreeText, sTitlesBottomFreeText, sFontFamily, sFontSize, sFontColor);
                            k = k - 1; j++;
                        }

                        // The highest title id before the insert; ISNULL turns an empty table into
                        // 0. Every row above it afterwards counts as newly inserted, e.g. max 40
                        // with 3 titles inserted gives the ids above 40.
                        strSQLQuery = "SELECT ISNULL(MAX(GraphTemplateTitleId), 0) FROM phdGrp.GraphTemplateTitle";
                        int iMaxTitleId = phdAdo.ExecuterScalar<int>(strSQLQuery, CommandType.Text);

                        if (dt3.Rows.Count > 0)
                        {
                            phdAdo.bulkInsert("phdGrp.GraphTemplateTitle", dt3, false);
                            MergeCls.sMsg_CaseMerge = "Corp phdGrp.GraphTemplateTitle Data Merged.";

                        }

                        // New ids come back in ascending order, and row j here is paired with
                        // source row j of dt2. The pairing holds only while the bulk insert keeps
                        // dt3 order and no other rows are added to the table in between.
                        strSQLQuery = "SELECT GraphTemplateTitleId FROM phdGrp.GraphTemplateTitle where GraphTemplateTitleId > " + iMaxTitleId + " ORDER BY GraphTemplateTitleId";
                        DataTable dtNewTitles = phdAdo.LoadDataTable(strSQLQuery, "phdGrp.GraphTemplateTitle");

                        //for Read the table Data and insert it to temp table phdMerge.TempMergeCorp_GraphTemplateTitle
                        if (dt2.Rows.Count > 0)
                        {
                            j = 0;
                            foreach (DataRow x in dt2.Rows)
                            {
                                // Only the source title id and the new target id are written to
                                // the temp table. The other fields read in this loop are not used.
                                sGraphTemplateTitleIdSrc = dt2.Rows[j][0].ToString().TrimEnd();

                                sGraphTemplateId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dt2.Rows[j][1].ToString().TrimEnd(), Ids);

                                sTitlesConfig = dt2.Rows[j][2].ToString().TrimEnd();

                                sTitleType = dt2.Rows[j][3].ToString().TrimEnd();

                                sTitlesTopFreeText = dt2.Rows[j][4].ToString().TrimEnd();

                                sTitlesBottomFreeText = dt2.Rows[j][5].ToString().TrimEnd();

                                sFontFamily = dt2.Rows[j][6].ToString().TrimEnd();

                                sFontSize = dt2.Rows[j][7].ToString().TrimEnd();

                                sFontColor = dt2.Rows[j][8].ToString().TrimEnd();

                                sGraphTemplateTitleIdTarg = "";

                                // Needs at least as many new title rows as source titles; with
                                // fewer, Rows[j] throws and the whole step is wrapped and
                                // rethrown.
                                sGraphTemplateTitleIdTarg = dtNewTitles.Rows[j][0].ToString().TrimEnd();

                                // Each pair is stored with IsNewGraphTempTitleIdAdded = 1; the
                                // title lines step maps source title ids to target ids through
                                // these rows.
                                strSQLQuery = "Insert into PhdMerge.TempMergeCorp_GraphTemplateTitle(GraphTemplateTitleIdSrc, GraphTemplateTitleIdTrg, IsNewGraphTempTitleIdAdded) " +
                                              "Values(" + sGraphTemplateTitleIdSrc + "," + sGraphTemplateTitleIdTarg + "," + 1 + ")";
                                phdAdo.ExecuteNonQuery(strSQLQuery);

                                j++;
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_CorpGraphTemplateTitle().", ex);
            }
        }

        /// <summary>
        /// wrote the code in first loadDatatable to read the combined records
        /// then fetch thecorp graph title lines from the source db using the temptable(TempMergeCorp_GraphTemplateTitle)
        /// using those ids read the graph title lines and added to the dataTable dt4
        /// at last bulk insert the dataTable 
        /// </summary>
        /// <param name="phdAdo">PhdAdo to insert or update target </param>
        /// <param name="sSourceServerDBName">DatabseName of the source data</param>
        /// <returns cref="bool"></returns>
        public static bool Add_CorpGraphTemplateTitleLines(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName)
        {
            try
            {
                string strSQLQuery = "";
                string sTitleLocation = "", sTitleOrder = "", sTitleLabelFlag = "", sCorpIdCodeId = "", sTitleId = "", sTitleCategory="";
                string sGraphTemplateTitleId;
                int iCnt;
                DataTable dt2 = new DataTable();
                DataTable dt3 = new DataTable();
                DataTable dt4 = new DataTable();

                dt4.Columns.Add("GraphTemplateTitleLinesId", typeof(int));
                dt4.Columns.Add("GraphTemplateTitleId", typeof(int));
                dt4.Columns.Add("TitleLocation", typeof(string));
                dt4.Columns.Add("TitleOrder", typeof(string));
                dt4.Columns.Add("TitleLabelFlag", typeof(string));
                dt4.Columns.Add("CorpIdCodeId", typeof(string));
                dt4.Columns.Add("TitleId", typeof(string));
                dt4.Columns.Add("TitleCategory", typeof(string));


                // A count above 0 means the temp table exists; otherwise no titles were merged and
                // this step inserts nothing.
                strSQLQuery = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCorp_GraphTemplateTitle')";
                iCnt = phdAdo.ExecuterScalar<int>(strSQLQuery, CommandType.Text);

                if (iCnt > 0)
                {
                    strSQLQuery = "SELECT GraphTemplateTitleIdSrc,GraphTemplateTitleIdTrg,IsNewGraphTempTitleIdAdded FROM PhdMerge.TempMergeCorp_GraphTemplateTitle";
                    dt2 = phdAdo.LoadDataTable(strSQLQuery, "PhdMerge.TempMergeCorp_GraphTemplateTitle");

                    if (dt2.Rows.Count > 0)
                    {
                        string sSourceIds = "";

                        // Column 1 is the source title id and column 2 the target title id written
                        // by the Title step.
                        string[,] Ids = new string[(dt2.Rows.Count), 3];

                        for (int a = 0; a < dt2.Rows.Count; a++)
                        {
                            Ids[0, 0] = (a + 1).ToString();

                            Ids[a, 1] = dt2.Rows[a][0].ToString().TrimEnd();

                            Ids[a, 2] = dt2.Rows[a][1].ToString().TrimEnd();

                        }

                        // Using this fun get the source data and check with start end 2d array, and get the retun values in string format
                        sSourceIds = MergeCorporateDataCls.SeparateValueswithComma(Ids, dt2.Rows.Count, iColPosition: 1);//insdex for the column data

                        // Only lines of titles recorded in the title temp table are read, by
                        // source title id.
                        strSQLQuery = "SELECT GraphTemplateTitleLinesId,GraphTemplateTitleId,TitleLocation,TitleOrder,TitleLabelFlag,CorpIdCodeId,TitleId,TitleCategory " +
                            "FROM " + sSourceServerDBName + "phdGrp.GraphTemplateTitleLines where GraphTemplateTitleId in (" + sSourceIds + ")";
                        dt3 = phdAdo.LoadDataTable(strSQLQuery, "phdGrp.GraphTemplateTitleLines");

                        if (dt3.Rows.Count > 0)
                        {
                            int j = 0; int k = -1;
                            foreach (DataRow x in dt3.Rows)
                            {
                                // This function take the 2 parameter one is serachvalue is the value which was want to match in 
                                // the 2Darray and each row is checked by the ' sSearchValue and 2Darr values '
                                // if match is scuess get the target graph template title id from the 2D array
                                sGraphTemplateTitleId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dt3.Rows[j][1].ToString().TrimEnd(), Ids);

                                sTitleLocation = dt3.Rows[j][2].ToString().TrimEnd();

                                sTitleOrder = dt3.Rows[j][3].ToString().TrimEnd();

                                sTitleLabelFlag = dt3.Rows[j][4].ToString().TrimEnd();

                                sCorpIdCodeId = dt3.Rows[j][5].ToString().TrimEnd();

                                sTitleId = dt3.Rows[j][6].ToString().TrimEnd();

                                sTitleCategory = dt3.Rows[j][7].ToString().TrimEnd();

                                dt4.Rows.Add(k, sGraphTemplateTitleId, sTitleLocation, sTitleOrder, sTitleLabelFlag, sCorpIdCodeId, sTitleId, sTitleCategory);
                                k = k - 1; j++;
                            }
                        }

                        // Lines are inserted only when the temp table exists, has pairs and the
                        // source has matching lines.
                        if (dt4.Rows.Count > 0)
                        {
                            phdAdo.bulkInsert("phdGrp.GraphTemplateTitleLines", dt4, false);
                            MergeCls.sMsg_CaseMerge = "Corp phdGrp.GraphTemplateTitleLines Data Merged.";
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_CorpGraphTemplateTitleLines().", ex);
            }
        }
    }
}
