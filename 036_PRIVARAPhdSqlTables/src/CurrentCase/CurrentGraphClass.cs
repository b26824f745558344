/*
 * Holds the graphs of one case in memory and moves them between that list and the database. A load
 * runs phdGrp.Load_Graph, whose result sets come in a fixed order: default titles, per-graph
 * titles, graph products, then graph rows that each also carry one start-end entry. readRows walks
 * those sets in that order and attaches the products and titles to each graph by GraphId. Saves go
 * through setGraph or setById, which act on each graph's RecordStatus and then pass the same
 * connection to the product and title helpers. A shared instance serves the open case,
 * ReadCaseGraphs builds separate instances with their own data access object, a lock object
 * serializes the save paths, and IRLinkedData caches linked data per graph id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.PhdSql.Tables.Corp;
using System.Threading;
using System.Windows.Media;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Graphs of the current case and, their database records.
    /// </summary>
    public class CurrentGraphClass
    {
        /// <summary>
        /// Column index from which fillWorkStruct reads the later graph columns and fillStartEnd
        /// the start-end columns. The product readers and readRows subtract from it, so ProdOffset
        /// - 38 is column 0 and ProdOffset - 13 is column 25. Changing the value shifts all of
        /// these reads together, so the result set layout and this constant must change as a pair.
        /// </summary>
        const int ProdOffset = 38;

        /// <summary>
        /// Scratch graph that fillWorkStruct rebuilds for each new graph id during readRows;
        /// readRows adds it to the returned list and keeps adding start-end entries to its list
        /// while later rows carry the same id.
        /// </summary>
        GraphStruc workStruct;
        /// <summary>
        /// Set by GraphSceanrioList to the graph id last passed in.
        /// </summary>
        int currentGraphId;
        /// <summary>
        /// Default title set read from the first result set of a load. It is kept across loads, so
        /// later loads skip that set, and copyGraphTitles copies its first entry for any graph that
        /// has no titles of its own.
        /// </summary>
        phdBaseListCl<GraphTitleStruc> defaultTitles;
        /// <summary>
        /// Titles of all graphs of the case, read from the second result set and sorted, so
        /// copyGraphTitles can binary search it with a key of GraphId plus GraphTitleId zero.
        /// </summary>
        phdBaseListCl<GraphTitleStruc> graphTitlesList;
        /// <summary>
        /// Products of every graph of the case, filled by readProducts and split per graph by
        /// CopyProducts. readRows clears it and sets it to null once the graphs are built, so it
        /// only holds data while a load is running.
        /// </summary>
        phdBaseListCl<GraphProductData> productList;
        /// <summary>
        /// Writes each graph's products during a save, using the connection that the save passes
        /// in.
        /// </summary>
        CurrentGraphProductsClass prodcutsCl;

        /// <summary>
        /// Linked data per graph id. It is emptied at the start of every readRows, filled on demand
        /// by GetLinkedData, and written back by setGraphFromCase when it holds entries. After
        /// RemoveLinkedDataList, a key can map to null until it is read again.
        /// </summary>
        public SortedList<int, phdBaseListCl<LinkedDataStruc>> IRLinkedData;
        /// <summary>
        /// Serializes the save paths. The public setById takes it and then calls the internal
        /// setById, which takes it again on the same thread; the C# lock statement allows that
        /// re-entry.
        /// </summary>
        private object LockObj;

        /// <summary>
        /// When true, this will cause the graph list to be loaded as part of the
        /// project list load process.
        /// </summary>
        public bool LoadGraphs { get; set; }

        /// <summary>
        /// Supplies the current case, user and scenario ids that the lookups, loads and title
        /// values are keyed on. These are read at each call, so a change of case affects the next
        /// read.
        /// </summary>
        private CurrentUserClass currentUser = CurrentUserClass.Instance;
        /// <summary>
        /// Single shared instance returned by CurrentGraphClassInstance, built through the internal
        /// parameterless constructor with its own data access object.
        /// </summary>
        private static readonly CurrentGraphClass instance = new CurrentGraphClass();

        /// <summary>
        /// Instance for the current graph class.
        /// </summary>
        public static CurrentGraphClass CurrentGraphClassInstance { get { return instance; } }

        /// <summary>
        /// Graphs of the loaded case. GraphStartEndList, GraphProductList and GraphTitles binary
        /// search it, so they rely on it being ordered by GraphStruc's comparison. Its DeletedList
        /// holds the graphs whose rows setGraph deletes before it saves the rest.
        /// </summary>
        internal phdBaseListCl<GraphStruc> graphList;
        /// <summary>
        /// Graph list for case.
        /// </summary>
        public phdBaseListCl<GraphStruc> GraphList { get { return graphList; } }

        /// <summary>
        /// Scenario choices per graph. They are cleared along with the graph list and saved at the
        /// end of setGraph on the caller's connection.
        /// </summary>
        private GraphScenarioListClass GraphScenarioListCl;

        /// <summary>
        /// Writes the graph titles during saves. Its GraphTitlesList is emptied when a graph is
        /// deleted through setById.
        /// </summary>
        public GraphTitlesListClass graphTitles;
        /// <summary>
        /// Source of the Y-axis product choices that GetYAxisProductsList rereads on each call.
        /// </summary>
        GraphYAxisList graphYAxisProducts;
        /// <summary>
        /// Economic values for the case, refreshed by loadGraph and updateTitleValues from the
        /// eco.titleValues procedure.
        /// </summary>
        public graphTitleValues titleValues;

        /// <summary>
        /// Data access object owned by this instance. The public database methods use it, while the
        /// internal overloads take a caller's object so they can run inside a connection and
        /// transaction the caller opened.
        /// </summary>
        private IPhdAdo phdAdo;

        /// <summary>
        /// Looks up the graph first with the current user and current case as part of the key. If
        /// that misses, it retries with case id zero for the same graph and user. A hit returns
        /// that graph's start-end list; a miss on both searches returns a new empty list instead of
        /// null.
        /// </summary>
        public phdBaseListCl<GraphStartEndStruc> GraphStartEndList(int graphId)
        {
            int ndx;
            GraphStruc struc;

            struc = new GraphStruc();

            struc.GraphId = graphId;
            struc.UserId = currentUser.CurrentUserId;
            struc.CaseCaseId = currentUser.CurrentCaseId;
            ndx = graphList.BinarySearch(struc);
            if (ndx < 0)
            {
                struc.GraphId = graphId;
                struc.UserId = currentUser.CurrentUserId;
                struc.CaseCaseId = 0;
                ndx = graphList.BinarySearch(struc);                
                if (ndx < 0)
                    return new phdBaseListCl<GraphStartEndStruc>();
            }
            return graphList[ndx].GraphStartEndList;
        }

        /// <summary>
        /// Does the same two-step search as GraphStartEndList but sorts graphList first, so
        /// BinarySearch works on an ordered list even after entries were replaced in place. Returns
        /// the graph's product list, or a new empty list when neither the current case nor case id
        /// zero matches.
        /// </summary>
        public phdBaseListCl<GraphProductData> GraphProductList(int graphId)
        {
            int ndx;
            GraphStruc struc;

            struc = new GraphStruc();

            graphList.Sort();
            struc.GraphId = graphId;
            struc.UserId = currentUser.CurrentUserId;
            struc.CaseCaseId = currentUser.CurrentCaseId;
            ndx = graphList.BinarySearch(struc);
            if (ndx < 0)
            {
                struc.GraphId = graphId;
                struc.UserId = currentUser.CurrentUserId;
                struc.CaseCaseId = 0;
                ndx = graphList.BinarySearch(struc);                
                if (ndx < 0)
                    return new phdBaseListCl<GraphProductData>();
            }
            return graphList[ndx].productList;
        }

        /// <summary>
        /// Returns the Scenario list for the active Graph.
        /// </summary>
        /// <param name="graphId">The GraphId that should be set as active. 
        /// Required to calculate the available SCenarios for selecting.</param>
        /// <returns></returns>
        public phdBaseListCl<GraphScenarioStruc> GraphSceanrioList(int graphId)
        {
            // Records the graph as the current one, then asks the scenario list using caseCaseId.
            // That is the case the graphs were last loaded for, not necessarily the user's current
            // case.
            currentGraphId = graphId;
            return GraphScenarioListCl.GraphSceanrioList(caseCaseId, graphId);
        }

        /// <summary>
        /// Returns the available titles for the currently active graph.
        /// Used by the Axis choice controls.
        /// </summary>
        /// <param name="graphId"></param>
        /// <returns></returns>
        public phdBaseListCl<GraphTitleStruc> GraphTitles(int graphId)
        {
            phdBaseListCl<GraphTitleStruc> workList = null;
            int bsearchNdx;
            GraphStruc titleStruct;

            titleStruct = new GraphStruc();
            titleStruct.GraphId = graphId;
            // Searches with only GraphId set in the key. A hit returns that graph's titles list; a
            // miss returns null, which callers must handle.
            bsearchNdx = graphList.BinarySearch(titleStruct);

            if (bsearchNdx >= 0)
            {
                workList = graphList[bsearchNdx].graphTitles;
            }
            return workList;
        }

        internal CurrentGraphClass()
        {
            // Creates this instance's data access object before makeObjects, because makeObjects
            // passes phdAdo to the helpers it builds.
            phdAdo = phdSqlDalCl.CreatePhdSqlDal(true, "CurrentGraphClass");
            makeObjects();
            LockObj = new object();
        }

        ~CurrentGraphClass()
        {
            // Passes this instance's data access object to TableIdCl.removeFromList when the
            // instance is finalized.
            TableIdCl.removeFromList(phdAdo);
        }

        internal CurrentGraphClass(string dalLabel)
        {
            // Variant that takes a caller-chosen label for the data access object. ReadCaseGraphs
            // uses it so a batch read gets its own connection and leaves the shared instance's
            // connection alone.
            phdAdo = phdSqlDalCl.CreatePhdSqlDal(dalLabel, "current graph class");
            makeObjects();
            LockObj = new object();
        }

        /// <summary>
        /// Graphs of one case, read on a data access object of their own and not tied to the case
        /// open on screen, for batch graph printing.
        /// </summary>
        public static CurrentGraphClass ReadCaseGraphs(int caseId)
        {
            // A fresh instance, so the graph list and connection of the shared instance used for
            // the open case are not touched.
            var graphs = new CurrentGraphClass("GraphPrint");
            // Sets the case directly rather than from the current user; addParameters then sends
            // it as inCaseId, while the scenario still comes from the current user.
            graphs.caseCaseId = caseId;
            graphs.addParameters(graphs.phdAdo);
            graphs.phdAdo.CmdText = "phdGrp.Load_Graph";
            graphs.phdAdo.CmdType = CommandType.StoredProcedure;
            try
            {
                graphs.phdAdo.openConnection();
                // The reader starts at the first result set, which is where readRows begins.
                // titleValues is not read on this path, so it stays unset on the returned
                // instance.
                graphs.phdAdo.ExecuteReader();
                graphs.graphList = graphs.readRows(graphs.phdAdo);
                graphs.graphList.ListDirty = false;
            }
            finally
            {
                graphs.phdAdo.closeConnection();
            }
            return graphs;
        }

        /// <summary>
        /// Default title lines read with the graphs.
        /// </summary>
        public phdBaseListCl<GraphTitleStruc> DefaultTitles { get { return defaultTitles; } }

        /// <summary>
        /// Deletes the Graph record for the GraphId of the passed in struc.
        /// </summary>
        /// <param name="struc">The current GraphStruc that is to be deleted.</param>
        /// <param name="iAdo">IPhdAdo database access class instance.</param>
        private void DeleteGraph(ref GraphStruc struc, IPhdAdo iAdo)
        {
            // Runs on the caller's connection and inside its transaction. A graph id that matches
            // no row deletes nothing, and ExecuteNonQuery raises no error for that.
            iAdo.clearParameters();

            iAdo.AddInputParameter<int>("inGraphId", struc.GraphId);

            iAdo.CmdText = @"delete from phdGrp.Graph 
       where (GraphId = @inGraphId);";
            iAdo.CmdType = CommandType.Text;
            iAdo.ExecuteNonQuery();
        }

        private void reOrderGraphs(int caseId, IPhdAdo iAdo)
        {
            // Runs phdGrp.RenumberGraphOrder for one case on the caller's connection and
            // transaction.
            iAdo.clearParameters();
            iAdo.AddInputParameter<int>("inCaseId", caseId);
            iAdo.CmdText = "phdGrp.RenumberGraphOrder";
            iAdo.CmdType = CommandType.StoredProcedure;
            iAdo.ExecuteNonQuery();
        }

        /// <summary>
        /// Adds a graph unless one with the same label already exists, comparing trimmed labels and
        /// ignoring case, so " Rates " matches "rates". Returns true when such a label was found
        /// and nothing was added, and false after adding. Before adding, null product and comment
        /// lists are replaced with empty ones, and the list is re-sorted so the binary searches
        /// stay valid.
        /// </summary>
        private bool addGraphRow(ref GraphStruc struc)
        {
            bool haveGraph = false;
            if (graphList == null)
                graphList = new phdBaseListCl<GraphStruc>();
            for (int ndx = 0; ndx < graphList.Count; ndx++)
            {
                if (string.Compare(struc.Label.Trim(), graphList[ndx].Label.Trim(), true) == 0)
                {
                    haveGraph = true;
                    break;
                }
            }
            if (haveGraph == true)
                return haveGraph;
            if (graphList == null)
                graphList = new phdBaseListCl<GraphStruc>();
            if (struc.productList == null)
                struc.productList = new phdBaseListCl<GraphProductData>();
            if (struc.commentsList == null)
                struc.commentsList = new phdBaseListCl<GraphCommentStruc>();
            graphList.AddFromRead(struc);
            graphList.Sort();
            return haveGraph;
        }

        private int findGraphIndex(int graphId)
        {
            // Linear scan by GraphId that does not depend on the list order. Returns the first
            // matching index, or -1 when no graph has that id.
            for (int i = 0; i < graphList.Count; i++)
            {
                if (graphList[i].GraphId == graphId)
                    return i;
            }
            return -1;
        }

        public void Clear()
        {
            // Empties the graph list, if there is one, and the scenario list. defaultTitles and
            // IRLinkedData are left as they are.
            if (graphList != null)
            {
                graphList.Clear();
            }
            GraphScenarioListCl.Clear();
        }

        /// <summary>
        /// Deletes the Graph, List and, Product records for the indicated ndx value, if it falls within
        /// the range of Graph List items. Does nothing otherwise.
        /// </summary>
        /// <param name="ndx"></param>
        public void DeleteAll(int ndx, bool clearComments = true)
        {
            GraphStruc struc;


            // Any index outside 0 to Count - 1 is ignored; with three graphs, only 0, 1 and 2 do
            // anything. The graph at that index is passed by ref to the other overload.
            if (ndx >= 0 && ndx <= graphList.Count - 1)
            {
                struc = graphList[ndx];
                DeleteAll(ref struc, clearComments);
            }
        }


        /// <summary>
        /// Runs cases.RecompletionStartDate for a scenario and case and returns its two output
        /// values. sd and offset start as DateTime.MinValue and 0 before the call. The 2 and 3
        /// passed to ExecuteNonQueryOut are the positions of the output parameters in the order
        /// they were added: inScenId 0, inCaseId 1, startDate 2, recompOffset 3.
        /// </summary>
        public void RecompStartDateOffset(int scenarioId, int caseId, out DateTime sd, out int offset)
        {
            sd = DateTime.MinValue;
            offset = 0;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", scenarioId);
            phdAdo.AddInputParameter<int>("inCaseId", caseId);
            phdAdo.AddOutputParameter<DateTime>("startDate");
            phdAdo.AddOutputParameter<int>("recompOffset");
            try
            {
                phdAdo.openConnection();
                phdAdo.ExecuteNonQueryOut("cases.RecompletionStartDate", CommandType.StoredProcedure, 2,3, ref sd, ref offset);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a new exception that carries only the message. The
                // finally closes the connection either way.
                throw new Exception(ex.Message);
            }
            finally
            {
                phdAdo.closeConnection();
            }
        }

        /// <summary>
        /// Removes the GraphStartEnd List values, the Product records, the GraphTitles and, optionally
        /// the comments of the passed in graph struc and, clears the struc.
        /// </summary>
        /// <param name="struc">Struct to be deleted.</param>
        public void DeleteAll(ref GraphStruc struc, bool clearComments = true)
        {
            // Empties each child list that exists through RemoveAll and skips any that are null.
            // Comments are emptied only when clearComments is set, and struc.Clear gets the same
            // flag.
            if (struc.GraphStartEndList != null)
                struc.GraphStartEndList.RemoveAll();
            if (struc.productList != null)
                struc.productList.RemoveAll();
            if (struc.graphTitles != null)
                struc.graphTitles.RemoveAll();
            if (clearComments && (struc.commentsList != null))
                struc.commentsList.RemoveAll();
            struc.Clear(clearComments);
        }

        public phdBaseListCl<CaseZonesStruc> GetCaseZones(int corpProductId)
        {
            return new phdBaseListCl<CaseZonesStruc>();
        }

        public phdBaseListCl<CaseZonesStruc> GetCaseCompletions(int corpProductId)
        {
            // Uses the current user's case id for the lookup.
            return GetCaseCompletions(currentUser.CurrentCaseId, corpProductId);
        }

        /// <summary>
        /// Reads the completions of a case, joined to their wellbores, as zone entries. The
        /// connection is opened only if it is not already open and is closed only in that case, so
        /// the method can run inside a caller's open connection or transaction without ending it.
        /// </summary>
        public phdBaseListCl<CaseZonesStruc> GetCaseCompletions(int caseId, int productId)
        {
            bool hasToOpenConn = false;
            phdBaseListCl<CaseZonesStruc> workList = new phdBaseListCl<CaseZonesStruc>();
            CaseZonesStruc cz;

            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inProductId", productId);
            phdAdo.AddInputParameter<int>("inCaseId", caseId);
            phdAdo.CmdType = CommandType.Text;
            phdAdo.CmdText = @"select c.CompletionId, c.WellboreId, c.CaseId,
                 c.CompletionAPI, c.LowerPerf, c.UpperPerf,
                 w.Wellnumber, '', 0
          from cases.Completion c 
          inner join cases.Wellbore w on 
            w.WellboreId = c.WellboreId
          where c.CaseId = @incaseid; ";
            try
            {
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    hasToOpenConn = true;
                }
                phdAdo.ExecuteReader();
                // A single cz is created before the loop, and each row overwrites all of its
                // fields before AddFromRead.
                cz = new CaseZonesStruc();
                cz.Clear();
                while (phdAdo.Read())
                {
                    cz.CompletionId = phdAdo.GetInt32(0);
                    // Column 1 of the select is the wellbore id, so CorpZoneId holds the wellbore
                    // id, and ZoneLabel below takes the well number from column 6.
                    cz.CorpZoneId = phdAdo.GetInt32(1);
                    cz.CaseCaseId = phdAdo.GetInt32(2);
                    cz.ApiCode = phdAdo.GetString(3).Trim();
                    cz.LPref = phdAdo.GetInt32(4);
                    cz.UPref = phdAdo.GetInt32(5);
                    cz.ZoneLabel = phdAdo.GetString(6).Trim();
                    cz.ZoneAbbr = phdAdo.GetString(7).Trim();
                    // An "Unknown" label gets the completion id appended, so completion 57 becomes
                    // "Unknown (57)" and several unknown wells stay distinguishable in a list.
                    if (cz.ZoneLabel == "Unknown")
                        cz.ZoneLabel = cz.ZoneLabel + " (" + cz.CompletionId.ToString() + ")";
                    // Any positive value in column 8 maps to 1; zero or a negative value maps to
                    // 0.
                    if (phdAdo.GetInt32(8) > 0)
                        cz.HasHistory = 1;
                    else
                        cz.HasHistory = 0;
                    workList.AddFromRead(cz);
                }
            }
            catch (Exception ex)
            {
                // Wraps any failure with the original exception as the inner exception. The
                // finally still closes a connection that this call opened.
                throw new Exception("Unable to load available Case Zones for the Graph.", ex);
            }
            finally
            {
                if (hasToOpenConn && phdAdo.State != ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
            return workList;
        }


        /// <summary>
        /// Lists the corporate products attached to a case along with their type label. Products
        /// whose type equals the Cash member of Product_TypesEnum are left out through
        /// inTypeOfLimit. The inner join to Corp.ProductTypes also drops any product whose type has
        /// no row there. It uses the same open-only-if-needed connection handling as
        /// GetCaseCompletions.
        /// </summary>
        public phdBaseListCl<CorpProductStruc> GetAvailableProducts(int caseId)
        {
            bool haveToOpen = false;
            phdBaseListCl<CorpProductStruc> workList = new phdBaseListCl<CorpProductStruc>();
            CorpProductStruc struc;

            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inCaseId", caseId);
            phdAdo.AddInputParameter<int>("inTypeOfLimit", (int) Product_TypesEnum.Cash);
            phdAdo.CmdType = CommandType.Text;
            phdAdo.CmdText = @"select caseProd.CorpProductId,  
           corpProd.Label, corpProd.TypeOf,
           ct.Label
        from dbo.CaseProduct caseProd
        inner join Corp.product corpProd on 
         caseProd.CorpProductId = corpProd.CorpProductId and 
         (corpProd.TypeOf <> @inTypeOfLimit)
        inner join Corp.ProductTypes ct on 
        ct.CorpProductTypesId = corpProd.TypeOf  
        where caseProd.CaseCaseId = @inCaseId";
            try
            {
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    haveToOpen = true;
                }

                phdAdo.ExecuteReader();
                while (phdAdo.Read())
                {
                    struc = new CorpProductStruc();
                    struc.CorpProductId = phdAdo.GetInt32(0);
                    struc.Label = phdAdo.GetString(1).Trim();
                    struc.TypeOf = (Product_TypesEnum)phdAdo.GetInt32(2);
                    struc.TypeOfLabel = phdAdo.GetString(3);
                    workList.AddFromRead(struc);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load available products for the Graph.", ex);
            }
            finally
            {
                if (haveToOpen && phdAdo.State != ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
            return workList;
        }

        public phdBaseListCl<GraphProductItemStruct> GetYAxisProductsList(int qualId = 0)
        {
            // Rereads the Y-axis product list for the qualifier on every call, then returns the
            // helper's list.
            graphYAxisProducts.ReadProductList(qualId);
            return graphYAxisProducts.productList;
        }

        /// <summary>
        /// Sends only MinY and MaxY, for the product identified by graph id and product order, to
        /// phdGrp.update_PartialProduct. Nothing in memory changes, including the struc's status.
        /// The connection is opened and closed only when it was not already open.
        /// </summary>
        public void savePartialProduct(ref GraphProductData struc)
        {
            bool haveToEndConn = false;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inGraphId", struc.GraphId);
            phdAdo.AddInputParameter<int>("inProductOrder", struc.ProductOrder);
            phdAdo.AddInputParameter<double>("inMinY", struc.MinY);
            phdAdo.AddInputParameter<double>("inMaxY", struc.MaxY);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = @"phdGrp.update_PartialProduct";
            try
            {
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    haveToEndConn = true;
                }
                phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex) 
            {
                throw new Exception("Update of the Min and Max Y values failed.", ex);
            }           
            finally 
            {
                if (haveToEndConn && phdAdo.State != ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
        }

        /// <summary>
        /// Sends only the RT start year, RT year count and RC X range of one graph, keyed by graph
        /// and case id, to phdGrp.update_PartialGraph. It leaves the in-memory status untouched and
        /// opens the connection only when needed.
        /// </summary>
        public void savePartialGraph(ref GraphStruc struc)
        {
            bool haveToEndConn = false;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inGraphId", struc.GraphId);
            phdAdo.AddInputParameter<int>("inCaseId", struc.CaseCaseId);
            phdAdo.AddInputParameter<int>("inRTStartYear", struc.RTStartYear);
            phdAdo.AddInputParameter<int>("inRTNumberYears", struc.RTNumberYears);
            phdAdo.AddInputParameter<double>("inRCXMin", struc.RCXMin);
            phdAdo.AddInputParameter<double>("inRCXMax", struc.RCXMax);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = @"phdGrp.update_PartialGraph";
            try
            {
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    haveToEndConn = true;
                }
                phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex) 
            {
                throw new Exception("Update of the RTStartyear values failed.", ex);
            }           
            finally 
            {
                if (haveToEndConn && phdAdo.State != ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
        }

        /// <summary>
        /// Saves one graph in its own transaction on this instance's connection. It passes index 0,
        /// which the internal setById treats as the single-record save in its Insert case.
        /// </summary>
        public void setById(ref GraphStruc struc)
        {
            lock (LockObj)
            {
                try
                {
                    phdAdo.openConnection();
                    phdAdo.BeginTransaction();
                    setById(phdAdo, ref struc, 0);

                }
                catch (Exception ex)
                {
                    // The failure flag is set before the rethrow, so EndTransaction in the finally
                    // runs with TransactionError set.
                    phdAdo.TransactionError = true;
                    throw new Exception("Update of Graph record failed.", ex);
                }
                finally
                {
                    // The transaction is ended and the connection closed only while the connection
                    // is still open.
                    if (phdAdo.State == ConnectionState.Open)
                    {
                        phdAdo.EndTransaction();
                        phdAdo.closeConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Acts on the graph's RecordStatus, read before the lock is taken. Clean saves products
        /// and titles, and writes the graph row only when the reference-line checked state is not
        /// Clean. Insert writes the row, takes the returned id and places the graph in the list.
        /// Change writes the row and replaces the list entry found by id. Delete removes the row
        /// and empties the in-memory lists. Any other status does nothing.
        /// </summary>
        internal void setById(IPhdAdo ado, ref GraphStruc struc, int ndx)
        {
            RecordStatus action;

            action = struc.Status;
            lock (this.LockObj)
            {

                switch (action)
                {
                    case RecordStatus.Clean:
                        {
                            prodcutsCl.setGraphProducts(ado, struc);
                            graphTitles.SetAll(ado, struc);
                            if (struc.ReflineCheckedState.Status != RecordStatus.Clean)
                            {
                                UpsertGraph(ref struc, ado);
                            }
                            break;
                        }
                    case RecordStatus.Insert:
                        {
                            // UpsertGraph returns the database id and marks the struc Clean, so
                            // the product and title saves below receive a struc that carries that
                            // id.
                            struc.GraphId = UpsertGraph(ref struc, ado);
                            // An index of zero comes from the single-record save. The graph is
                            // added to the list only when no graph of the same label (trimmed,
                            // case-insensitive) is there yet; addGraphRow returns true for a
                            // duplicate, and then the entry of that label is replaced.
                            if (ndx == 0)
                            {
                                if (addGraphRow(ref struc))
                                {
                                    for (int i = 0; i < graphList.Count; i++)
                                    {
                                        if (string.Compare(struc.Label.Trim(), graphList[i].Label.Trim(), true) == 0)
                                        {
                                            graphList[i] = struc;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A non-zero ndx is the position setGraph is looping over, so the
                                // entry there is replaced directly.
                                graphList[ndx] = struc;
                            }
                            prodcutsCl.setGraphProducts(ado, struc);
                            graphTitles.SetAll(ado, struc);
                            break;
                        }
                    case RecordStatus.Change:
                        {
                            UpsertGraph(ref struc, ado);
                            // Looks up the graph by id rather than trusting ndx, because ndx is
                            // either setGraph's loop position or 0 from the single-record save.
                            // Only when the id is not in the list is the entry at ndx replaced.
                            int pos = findGraphIndex(struc.GraphId);
                            if (pos >= 0)
                            {
                                graphList[pos] = struc;
                            }
                            else
                            {
                                graphList[ndx] = struc;
                            }
                            prodcutsCl.setGraphProducts(ado, struc);
                            graphTitles.SetAll(ado, struc);
                            break;
                        }
                    case RecordStatus.Delete:
                        {
                            // The database row is deleted first, so an exception there leaves the
                            // in-memory lists unchanged. The GraphTitlesList emptied below belongs
                            // to the shared titles helper, not to this graph.
                            DeleteGraph(ref struc, ado);
                            if ((struc.commentsList != null) && (struc.commentsList.Count > 0))
                                struc.commentsList.Clear();
                            if ((struc.productList != null) && (struc.productList.Count > 0))
                                struc.productList.Clear();
                            if ((graphTitles.GraphTitlesList != null) && (graphTitles.GraphTitlesList.Count > 0))
                                graphTitles.GraphTitlesList.Clear();
                            break;
                        }
                    default:
                        break;
                } // End of switch (action) {...
            } 
        }

        public void setGraphFromCase(IPhdAdo ado)
        {
            try
            {
                // Linked data, when any is cached, is written through IncRecLinkedDataCl on the
                // caller's connection before the graphs are saved with setGraph(ado).
                if (IRLinkedData.Count > 0)
                {
                    IncRecLinkedDataCl irLinkedDataCl;

                    irLinkedDataCl = new IncRecLinkedDataCl(ado);
                    irLinkedDataCl.SetLinkedData(IRLinkedData);
                }
                setGraph(ado);
            }
            catch (Exception ex)
            {
                phdAdo.TransactionError = true;
                throw new Exception(ex.Message);
            }
        }

        public void removeModelLink(int graphId)
        {
            phdAdo.clearParameters();
            // Detaches a graph from its template in the database by setting TemplateVersion to
            // Guid.Empty and GraphTemplateId to 0. The graph in graphList keeps its old values.
            // The connection is opened unconditionally and closed in the finally.
            phdAdo.AddInputParameter<Guid>("inGuid", Guid.Empty);
            phdAdo.AddInputParameter<int>("inGraphId", graphId);
            phdAdo.CmdType = CommandType.Text;
            phdAdo.CmdText = @"update phdgrp.Graph
          set TemplateVersion = @inGuid,
              GraphTemplateId = 0
        where GraphId = @inGraphId";
            try
            {
                phdAdo.openConnection();
                phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Removing the Graph Model link failed.", ex);
            }
            finally
            {
                if (phdAdo.State != ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
        }

        /// <summary>
        /// Saves the whole graph list. If the connection is closed, it opens one and starts a
        /// transaction, and then it alone ends the transaction and closes the connection. If a
        /// caller already holds the connection open, the work joins that connection and the caller
        /// is left to end it.
        /// </summary>
        public void setGraph()
        {
            bool needToEnd = false;
            lock (LockObj)
            {
                try
                {
                    if (phdAdo.State != ConnectionState.Open)
                    {
                        phdAdo.openConnection();
                        phdAdo.BeginTransaction();
                        needToEnd = true;
                    }
                    setGraph(phdAdo);
                }
                catch (Exception ex)
                {
                    // The failure flag is set before the rethrow, so EndTransaction in the finally
                    // sees the failure; the new exception carries only the message.
                    phdAdo.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    if (needToEnd)
                    {
                        phdAdo.EndTransaction();
                        if (phdAdo.State == ConnectionState.Open)
                        {
                            phdAdo.closeConnection();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the display options for the reference lines, from the corporate product
        /// display list when loaded, otherwise the default display options.
        /// </summary>
        public CorpProductDisplayStruc readRefLineDisplayOptions()
        {
            CorpProductDisplayStruc displayStruc;
            CorpProductDisplayClass displayCl = CorpProductDisplayClass.CorpProductDisplayClassInstance;

            // The lookup key is built from fixed values: product id 10011, the ReferenceLines
            // product type, stream 0 and interest 0. This struc is then used as the key into
            // WorkList.
            displayStruc = new CorpProductDisplayStruc();
            displayStruc.CorpProductId = 10011;
            displayStruc.ProdType = (int)GraphProdTypeEnum.ReferenceLines;
            displayStruc.CorpStreamId = 0;
            displayStruc.StreamInterest = 0;
            // The defaults are used when the display list has not been loaded or holds no entries.
            if (!displayCl.hasBeenLoaded() || !displayCl.WorkList.Any())
            {
                setDefaultRefLineDisplay(ref displayStruc);
            }
            else
            {
                try
                {
                    CorpProductDisplayStruc listStruc = displayCl.WorkList[displayStruc];
                    displayStruc.ProductColor = listStruc.ProductColor;
                    displayStruc.PrintColor = listStruc.PrintColor;
                    displayStruc.ProductLine = listStruc.ProductLine;
                    displayStruc.ProductPLine = listStruc.ProductPLine;
                    displayStruc.ProductSymbol = listStruc.ProductSymbol;
                    displayStruc.ProjOverHist = listStruc.ProjOverHist;
                    displayStruc.HistSym = listStruc.HistSym;
                    displayStruc.ProjSym = listStruc.ProjSym;
                }
                catch (Exception)
                {
                    // Any exception from the lookup or the field copy also falls back to the
                    // defaults, so the method returns display options rather than throwing.
                    setDefaultRefLineDisplay(ref displayStruc);
                }
            }
            return displayStruc;
        }

        private void setDefaultRefLineDisplay(ref CorpProductDisplayStruc displayStruc)
        {
            // Fallback values shared by both failure paths of readRefLineDisplayOptions. The key
            // fields that the caller already set are left as they are.
            displayStruc.ProductColor = Colors.Purple;
            displayStruc.PrintColor = Colors.Purple;
            displayStruc.ProductLine = 7;
            displayStruc.ProductPLine = 0;
            displayStruc.ProductSymbol = 8;
            displayStruc.ProjOverHist = true;
            displayStruc.HistSym = false;
            displayStruc.ProjSym = false;
        }

        /// <summary>
        /// Loads the graphs of the current case, unless the graph list is already loaded.
        /// </summary>
        public void getGraph()
        {
            if (graphList == null)
                graphList = new phdBaseListCl<GraphStruc>();
            // A list that already holds graphs is kept, so a call made after the case changed
            // returns without reading. Calling Clear first empties the list and forces a reload.
            if (graphList.Count > 0)
                return;
            try
            {
                Clear();
                phdAdo.openConnection();
                // getGraph(ado) only runs the procedure; loadGraph then consumes its result sets.
                // readTitleValues inside it finds the connection already open, so it leaves the
                // closing to the finally here.
                getGraph(phdAdo);
                loadGraph(phdAdo);
            }
            catch (Exception ex)
            {
                throw new Exception("Load Graph Failed.", ex);
            }
            finally
            {
                phdAdo.closeConnection();
            }
        }

        internal void getGraph(IPhdAdo ado)
        {
            // Takes the case id from the current user into caseCaseId, which addParameters and
            // GraphSceanrioList then use. A case id of zero or less throws before any command is
            // prepared.
            caseCaseId = currentUser.CurrentCaseId;
            if (caseCaseId <= 0)
                throw new Exception("Attempt to load Graphs for a Case without setting the Case ID value.");
            addParameters(ado);
            ado.CmdText = "phdGrp.Load_Graph";
            ado.CmdType = CommandType.StoredProcedure;
            try
            {
                // Leaves the reader open on the first result set, which is where readRows expects
                // to start.
                ado.ExecuteReader();
            }
            catch (Exception ex)
            {
                throw new Exception("Attempt to read the Graph tables failed.", ex);
            }
        }

        internal void readGraph(IPhdAdo ado)
        {
            // With LoadGraphs off, the graph list is set to null and the scenarios are cleared
            // instead of reading. GraphList then returns null, and setGraph saves nothing, until a
            // later load.
            if (!LoadGraphs)
            {
                graphList = null;
                GraphScenarioListCl.Clear();
                return;
            }
            try
            {
                getGraph(ado);
                loadGraph(ado);
            }
            catch (Exception ex)
            {
                // The message includes the managed thread id of the failing read along with the
                // original exception.
                throw new Exception("Current Case, CurrentGraph ReadRows failed. " +
                    Thread.CurrentThread.ManagedThreadId.ToString(), ex);
            }
        }

        internal void readGraph()
        {
        }

        private void loadGraph(IPhdAdo ado)
        {
            // Builds the list from the open reader and marks it not dirty, then reads the title
            // values with a separate command on phdAdo.
            graphList = readRows(ado);
            graphList.ListDirty = false;
            titleValues = readTitleValues();
        }

        public void setStartEnd(GraphStruc struc)
        {
            bool haveToEndConn = false;

            // Saves the start-end entries of one graph without a transaction of its own. A null or
            // empty list returns before any database work.
            if ((struc.GraphStartEndList == null) || (struc.GraphStartEndList.Count <= 0))
                return;
            try
            {
                // Opens the connection only when it is not already open, so inside an open
                // transaction the update joins it.
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    haveToEndConn = true;
                }
                updateStartEnd(ref struc, phdAdo);
            }
            catch (Exception ex) 
            {
                throw new Exception("Update of a single Graph Start End list failed.", ex);
            }
            finally 
            {
                if (haveToEndConn && phdAdo.State != ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
        }        

        /// <summary>
        /// Updates the graph and, all child record values.
        /// </summary>
        /// <param name="ado">IPhdAdo database access class instance.</param>
        internal void setGraph(IPhdAdo ado)
        {
            GraphStruc struc;


            // A null list, as left by readGraph with LoadGraphs off, saves nothing, including the
            // scenario choices.
            if (graphList == null)
                return;

            // Reverse order is important because of display order flags
            // caused by compacting gaps in the list on Delete.
            try
            {
                // Deleted graphs go first, each forced to Delete status so setById removes its
                // row. The index passed is the position in DeletedList, which the Delete case does
                // not use.
                for (int ndx = graphList.DeletedList.Count - 1; ndx >= 0; ndx--)
                {
                    struc = graphList.DeletedList[ndx];
                    struc.Status = RecordStatus.Delete;
                    setById(ado, ref struc, ndx);
                }
                graphList.DeletedList.Clear();

                // Then every graph still in the list, from last to first. Its start-end entries
                // are saved after it, because setById returns struc by ref with the database id,
                // which updateStartEnd copies into each entry's ParentId. At index 0, an inserted
                // graph goes through the label search of the Insert case, which replaces the first
                // entry with the same label.
                for (int ndx = graphList.Count - 1; ndx >= 0; ndx--)
                {
                    struc = graphList[ndx];
                    setById(ado, ref struc, ndx);
                    if ((struc.GraphStartEndList != null) && (struc.GraphStartEndList.Count > 0))
                    {
                        updateStartEnd(ref struc, ado);
                    }
                }
                // Scenario choices are saved after all graphs, on the same connection and
                // transaction.
                GraphScenarioListCl.SaveGraphScenarioList(ado);
                if (graphList.Count > 0)
                    ado.CloseReader();
                graphList.DeletedList.Clear();
            }
            catch (Exception ex)
            {
                throw new Exception("Update of the Graph records failed.", ex);
            }
        }

        /// <summary>
        /// Updates the database records for the Graph Start End List instances 
        /// of the graph, or deletes database records as required.
        /// </summary>
        /// <param name="struc">The graph list item that corresponds to the start end
        /// list objects that are being processed.</param>
        /// <param name="ado">The IPhDAdo reference to the database connection and, reader.</param>
        private void updateStartEnd(ref GraphStruc struc, IPhdAdo ado)
        {
            GraphStartEndStruc seStruc;

            // Deleted entries are written first, each forced to Delete status so that status is
            // what the procedure receives as its row action.
            for (int ndx = struc.GraphStartEndList.DeletedList.Count - 1; ndx >= 0; ndx--)
            {
                seStruc = struc.GraphStartEndList.DeletedList[ndx];
                seStruc.Status = RecordStatus.Delete;
                upsert_StartEnd(ref seStruc, ado);
            }

            // Walks from the end so that RemoveAt for a Delete entry does not shift entries not
            // yet visited. Insert and Change entries take the graph's id as ParentId, are written,
            // marked Clean and stored back at their index, and an Insert also keeps the id the
            // procedure returns. Clean entries are skipped.
            for (int ndx = struc.GraphStartEndList.Count - 1; ndx >= 0; ndx--)
            {
                seStruc = struc.GraphStartEndList[ndx];

                switch (seStruc.Status)
                {
                    case RecordStatus.Clean:
                        break;
                    case RecordStatus.Insert:
                        seStruc.ParentId = struc.GraphId;
                        seStruc.GraphStartEndId = upsert_StartEnd(ref seStruc, ado);
                        seStruc.Status = RecordStatus.Clean;
                        struc.GraphStartEndList[ndx] = seStruc;
                        break;
                    case RecordStatus.Change:
                        seStruc.ParentId = struc.GraphId;
                        upsert_StartEnd(ref seStruc, ado);
                        seStruc.Status = RecordStatus.Clean;
                        struc.GraphStartEndList[ndx] = seStruc;
                        break;
                    case RecordStatus.Delete:
                        seStruc.ParentId = struc.GraphId;
                        upsert_StartEnd(ref seStruc, ado);
                        struc.GraphStartEndList.RemoveAt(ndx);
                        break;
                    default:
                        break;
                }

            }
            // The deleted list is emptied only after every entry was written, so an exception
            // partway through leaves it unchanged.
            struc.GraphStartEndList.DeletedList.Clear();
        }

        private int upsert_StartEnd(ref GraphStartEndStruc seStruc, IPhdAdo ado)
        {
            // The entry's status goes in as inRowAction. The 6 passed to ExecuteNonQueryOut is the
            // position of outAutoId, after the six inputs, and its value is returned.
            ado.clearParameters();
            ado.AddInputParameter<int>("inGraphStartEndId", seStruc.GraphStartEndId);
            ado.AddInputParameter<int>("inGraphId", seStruc.ParentId);
            ado.AddInputParameter<int>("inGraphStartOrEnd", (int)seStruc.GraphStartOrEnd);
            ado.AddInputParameter<int>("inGraphStartEndRule", (int)seStruc.GraphStartEndRule);
            ado.AddInputParameter<double>("inGraphRuleOffset", seStruc.GraphRuleOffset);
            ado.AddInputParameter<int>("inRowAction", (int)seStruc.Status);
            ado.AddOutputParameter<int>("outAutoId");            
            return ado.ExecuteNonQueryOut("phdGrp.Upsert_GraphStartEnd", CommandType.StoredProcedure, 6);
        }

        public int IRLinkedCount()
        {
            return IRLinkedData.Count;
        }

        public phdBaseListCl<LinkedDataStruc> GetLinkedData(int caseId, int graphId)
        {
            // Returns the cached linked data for a graph. It reads the data through
            // IncRecLinkedDataCl on first use, or when RemoveLinkedDataList left the entry null.
            // After a first read the position is looked up again, because a new key's place in the
            // sorted keys is known only once it is added; with keys 3 and 9, asking for 5 gives
            // -1, and after the read 5 sits at index 1.
            int ndx = IRLinkedData.Keys.IndexOf(graphId);

            if (ndx < 0)
            {
                ReadLinkedData(ndx, caseId, graphId);
                ndx = IRLinkedData.Keys.IndexOf(graphId);
            }
            else if (IRLinkedData.Values[ndx] == null)
            {
                ReadLinkedData(ndx, caseId, graphId);
            }
            return IRLinkedData.Values[ndx];
        }

        public void RemoveLinkedDataList(int graphId)
        {
            // Empties the cached list and keeps the key with a null value, so the next
            // GetLinkedData reads it again. RemoveGraphFromLinkedData drops the key instead.
            int ndx = IRLinkedData.IndexOfKey(graphId);

            if (ndx >= 0)
            {
                IRLinkedData.Values[ndx].Clear();
                IRLinkedData[graphId] = null;
            }
        }

        public void RemoveGraphFromLinkedData(int graphId)
        {
            int ndx = IRLinkedData.IndexOfKey(graphId);
            if (ndx >= 0)
            {
                IRLinkedData.RemoveAt(ndx);
            }
        }

        private void ReadLinkedData(int index, int caseId, int graphId)
        {
            IncRecLinkedDataCl linkedDatacl;
            phdBaseListCl<LinkedDataStruc> linkedListCl;

            // Reads on this instance's phdAdo. An index below zero means the key is new and is
            // added; otherwise the existing entry is replaced.
            linkedDatacl = new IncRecLinkedDataCl(phdAdo);
            linkedListCl = linkedDatacl.readLinkedData(caseId, graphId);
            if (index < 0)
            {
                IRLinkedData.Add(graphId, linkedListCl);
            }
            else
            {
                IRLinkedData[graphId] = linkedListCl;
            }
        }

        /// <summary>
        /// Creates objects to be used by the Graph tables.
        /// </summary>
        private void makeObjects()
        {
            // The helpers that read or write are given this instance's phdAdo, so they share its
            // connection. The products helper is the exception: it receives a connection on each
            // call.
            GraphScenarioListCl = new GraphScenarioListClass(phdAdo);
            prodcutsCl = new CurrentGraphProductsClass();
            graphList = new phdBaseListCl<GraphStruc>();
            graphYAxisProducts = new GraphYAxisList(phdAdo);
            graphTitles = new GraphTitlesListClass(phdAdo);
        }

        private void addParameters(IPhdAdo ado)
        {
            // Parameters for phdGrp.Load_Graph are the current user's scenario and the case held
            // in caseCaseId, so caseCaseId has to be set first, as getGraph(ado) and
            // ReadCaseGraphs do.
            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", caseCaseId);
        }

        /// <summary>
        /// Case the graphs were last loaded for. It is set by getGraph(ado) and ReadCaseGraphs and
        /// read by addParameters and GraphSceanrioList.
        /// </summary>
        private int caseCaseId;

        /// <summary>
        /// Updates the graph record with the current Parameters values.
        /// Uses the passed in ado value, which is required when doing transactional save. 
        /// </summary>
        /// <param name="phdAdo">IPhdAdo database access class instance.</param>
        /// <returns>Graph Id, database key value.</returns>
        private int UpsertGraph(ref GraphStruc struc, IPhdAdo phdAdo)
        {
            // Sends every graph column to phdGrp.Upsert_Graph. Colors go through ColorConvert as
            // RGB integers, and enums go as their integer values. The graph id and the record's
            // state decide on the database side whether a row is added or updated.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inGraphId", struc.GraphId);
            phdAdo.AddInputParameter<int>("inGraphOrder", struc.GraphOrder);
            phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseCaseId);
            phdAdo.AddInputParameter<int>("inUserId", struc.UserId);
            phdAdo.AddInputParameter<int>("inGraphTemplateId", struc.GraphTemplateId);
            phdAdo.AddInputParameter<int>("inCorpScenarioId", struc.CorpScenarioId);
            phdAdo.AddInputParameter<string>("inLabel", struc.Label);
            phdAdo.AddInputParameter<int>("inGraphStyle", struc.GraphStyle);
            phdAdo.AddInputParameter<byte>("inTitleBlock", struc.TitleBlock);
            phdAdo.AddInputParameter<byte>("inBaseUnit", struc.BaseUnit);
            phdAdo.AddInputParameter<int>("inGraphType", struc.GraphType);
            phdAdo.AddInputParameter<short>("inLegends", struc.Legends);
            phdAdo.AddInputParameter<byte>("inNumLogCycles", struc.NumLogCycles);
            phdAdo.AddInputParameter<int>("inComPsize", struc.ComPsize);
            phdAdo.AddInputParameter<int>("inComVsize", struc.ComVsize);
            phdAdo.AddInputParameter<byte>("inPointSize", struc.PointSize);
            phdAdo.AddInputParameter<bool>("inBlockEdit", struc.BlockEdit);
            phdAdo.AddInputParameter<int>("inRCXProd", struc.RCXProd);
            phdAdo.AddInputParameter<double>("inRCXMin", struc.RCXMin);
            phdAdo.AddInputParameter<double>("inRCXMax", struc.RCXMax);
            phdAdo.AddInputParameter<int>("inRTNumberYears", struc.RTNumberYears);
            phdAdo.AddInputParameter<int>("inRTStartYear", struc.RTStartYear);
            phdAdo.AddInputParameter<int>("inBackStartColor", ColorConvert.ColorToRBG(struc.BackStartColor));
            phdAdo.AddInputParameter<int>("inBackEndColor", ColorConvert.ColorToRBG(struc.BackEndColor));
            phdAdo.AddInputParameter<int>("inGraphStartColor", ColorConvert.ColorToRBG(struc.GraphStartColor));
            phdAdo.AddInputParameter<int>("inGraphEndColor", ColorConvert.ColorToRBG(struc.GraphEndColor));
            phdAdo.AddInputParameter<int>("inTitleScenarioIdOne", struc.TitleScenarioIdOne);
            phdAdo.AddInputParameter<int>("inTitleQualifierIdOne", struc.TitleQualifierIdOne);
            phdAdo.AddInputParameter<int>("inTitleScenarioIdTwo", struc.TitleScenarioIdTwo);
            phdAdo.AddInputParameter<int>("inTitleQualifierIdTwo", struc.TitleQualifierIdTwo);
            phdAdo.AddInputParameter<int>("inGridColor", ColorConvert.ColorToRBG(struc.GridColor));
            phdAdo.AddInputParameter<int>("inBackBitMapId", struc.BackBitMapId);
            phdAdo.AddInputParameter<int>("inBackAlign", struc.BackAlign);
            phdAdo.AddInputParameter<int>("inGraphBitMapId", struc.GraphBitMapId);
            phdAdo.AddInputParameter<int>("inGraphAlign", struc.GraphAlign);
            phdAdo.AddInputParameter<int>("inActiveGraphColor", ColorConvert.ColorToRBG(struc.ActiveGraphColor));
            phdAdo.AddInputParameter<bool>("inIsIpPlot", struc.IsIpPlot);
            phdAdo.AddInputParameter<int>("inRtAxisStyle", (int)struc.RtAxisStyle);
            phdAdo.AddInputParameter<double>("inGraphOpacity", struc.GraphOpacity);
            phdAdo.AddInputParameter<double>("inBackOpacity", struc.BackOpacity);
            phdAdo.AddInputParameter<Guid>("inTemplateVersion", struc.TemplateVersion);
            phdAdo.AddInputParameter<int>("inXLogCycles", struc.XLogCycles);
            phdAdo.AddInputParameter<int>("inSpecialtyGraphId", (int)struc.SpecialtyGraphId);
            phdAdo.AddInputParameter<int>("inNumberDaysDaily", struc.NumberDaysDaily);
            phdAdo.AddInputParameter<int>("inNumberDaysTest", struc.NumberDaysTest);
            phdAdo.AddInputParameter<bool>("ShowIncrRecomp", struc.ShowIncrRecomp);
            phdAdo.AddInputParameter<bool>("QuarterSlopeIsChecked", struc.ReflineCheckedState.QuarterSlopeIsChecked);
            phdAdo.AddInputParameter<bool>("HalfSlopeIsChecked", struc.ReflineCheckedState.HalfSlopeIsChecked);
            phdAdo.AddInputParameter<bool>("UnitSlopeIsChecked", struc.ReflineCheckedState.UnitSlopeIsChecked);
            phdAdo.AddInputParameter<bool>("QuarterSlopeShadeIsChecked", struc.ReflineCheckedState.QuarterSlopeShadeIsChecked);
            phdAdo.AddInputParameter<bool>("HalfSlopeShadeIsChecked", struc.ReflineCheckedState.HalfSlopeShadeIsChecked);
            phdAdo.AddInputParameter<bool>("UnitSlopeShadeIsChecked", struc.ReflineCheckedState.UnitSlopeShadeIsChecked);
            phdAdo.AddInputParameter<byte>("indicatorSource", (byte)struc.ReflineCheckedState.IndicatorSource);
            phdAdo.AddInputParameter<int>("inDailyVolumeIndex", struc.DailyVolumeIndex);
            phdAdo.AddInputParameter<int>("Status", (int)struc.ReflineCheckedState.Status);
            // The output parameter is added last, after the 55 inputs above, so its position is
            // Count - 1, which is 55. Adding any parameter after it would move that position.
            phdAdo.AddOutputParameter<int>("outAutoId");
            int autoid = phdAdo.ExecuteNonQueryOut("phdGrp.Upsert_Graph", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
            // The status is set to Clean only after the procedure returns, so a failing upsert
            // leaves the graph's status as it was.
            struc.Status = RecordStatus.Clean;            
            return autoid;
        }

        protected void fillWorkStruct(IPhdAdo ado)
        {
            // Maps the current reader row to a new graph. Columns 0 to 37 are read by literal
            // index and the rest relative to ProdOffset, so ProdOffset + 4 is column 42. Columns
            // 46 to 49 of the same row belong to the start-end entry and are read by fillStartEnd.
            // The product and start-end lists start empty for readRows to fill.
            workStruct = new GraphStruc();
            workStruct.GraphId = ado.GetInt32(0);
            workStruct.GraphOrder = ado.GetInt32(1);
            workStruct.CaseCaseId = ado.GetInt32(2);
            workStruct.UserId = ado.GetInt32(3);
            workStruct.GraphTemplateId = ado.GetInt32(4);
            workStruct.CorpScenarioId = ado.GetInt32(5);
            workStruct.Label = ado.GetString(6).Trim();
            workStruct.GraphStyle = ado.GetInt32(7);
            workStruct.TitleBlock = ado.GetByte(8);
            workStruct.BaseUnit = ado.GetByte(9);
            workStruct.GraphType = ado.GetInt32(10);
            workStruct.Legends = ado.GetInt16(11);
            workStruct.NumLogCycles = ado.GetByte(12);
            workStruct.ComPsize = ado.GetInt32(13);
            workStruct.ComVsize = ado.GetInt32(14);
            workStruct.PointSize = ado.GetByte(15);
            workStruct.BlockEdit = ado.GetBoolean(16);
            workStruct.RCXProd = ado.GetInt32(17);
            workStruct.RCXMin = ado.GetDouble(18);
            workStruct.RCXMax = ado.GetDouble(19);
            workStruct.RTNumberYears = ado.GetInt32(20);
            workStruct.RTStartYear = ado.GetInt32(21);
            workStruct.BackStartColor = ColorConvert.RBGToColor(ado.GetInt32(22));
            workStruct.BackEndColor = ColorConvert.RBGToColor(ado.GetInt32(23));
            workStruct.GraphStartColor = ColorConvert.RBGToColor(ado.GetInt32(24));
            workStruct.GraphEndColor = ColorConvert.RBGToColor(ado.GetInt32(25));
            workStruct.TitleScenarioIdOne = ado.GetInt32(26);
            workStruct.TitleQualifierIdOne = ado.GetInt32(27);
            workStruct.TitleScenarioIdTwo = ado.GetInt32(28);
            workStruct.TitleQualifierIdTwo = ado.GetInt32(29);
            workStruct.GridColor = ColorConvert.RBGToColor(ado.GetInt32(30));
            workStruct.BackBitMapId = ado.GetInt32(31);
            workStruct.BackAlign = ado.GetInt32(32);
            workStruct.GraphBitMapId = ado.GetInt32(33);
            workStruct.GraphAlign = ado.GetInt32(34);
            workStruct.ActiveGraphColor = ColorConvert.RBGToColor(ado.GetInt32(35));
            workStruct.IsIpPlot = ado.GetBoolean(36);
            workStruct.RtAxisStyle = (RTXAxisStyleEnum)ado.GetInt32(37);
            workStruct.GraphOpacity = ado.GetDouble(ProdOffset);
            workStruct.BackOpacity = ado.GetDouble(ProdOffset + 1);
            workStruct.TemplateVersion = ado.GetGuid(ProdOffset + 2);
            workStruct.XLogCycles = ado.GetInt32(ProdOffset + 3);
            workStruct.NumberDaysDaily = ado.GetInt32(ProdOffset + 5);
            workStruct.NumberDaysTest = ado.GetInt32(ProdOffset + 6);
            workStruct.ShowIncrRecomp = ado.GetBoolean(ProdOffset + 7);
            workStruct.SpecialtyGraphId = (SpecialtyGraphEnum)ado.GetInt32(ProdOffset + 4);
            workStruct.ReflineCheckedState = new ReferenceLineCheckedState();
            workStruct.ReflineCheckedState.QuarterSlopeIsChecked = ado.GetBoolean(ProdOffset + 12);
            workStruct.ReflineCheckedState.HalfSlopeIsChecked = ado.GetBoolean(ProdOffset + 13);
            workStruct.ReflineCheckedState.UnitSlopeIsChecked = ado.GetBoolean(ProdOffset + 14);
            workStruct.ReflineCheckedState.QuarterSlopeShadeIsChecked = ado.GetBoolean(ProdOffset + 15);
            workStruct.ReflineCheckedState.HalfSlopeShadeIsChecked = ado.GetBoolean(ProdOffset + 16);
            workStruct.ReflineCheckedState.UnitSlopeShadeIsChecked = ado.GetBoolean(ProdOffset + 17);
            // The indicator byte from column 56 is read here but applied below, after
            // DailyVolumeIndex from column 57.
            byte enumValue = ado.GetByte(ProdOffset + 18);
            workStruct.DailyVolumeIndex = ado.GetInt32(ProdOffset + 19);

            // A stored 50 maps to None; any other byte is cast to ReferenceLineIndicatorEnum as it
            // is.
            if (enumValue == 50)
            {
                workStruct.ReflineCheckedState.IndicatorSource = ReferenceLineIndicatorEnum.None;
            }
            else
            {
                workStruct.ReflineCheckedState.IndicatorSource = (ReferenceLineIndicatorEnum)enumValue;
            }

            workStruct.productList = new phdBaseListCl<GraphProductData>();
            workStruct.GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();
        }

        /// <summary>
        /// Consumes the load procedure's result sets in order. ReadDefaultTitle reads the defaults,
        /// or skips them when already loaded. If that reached another set, readTitles reads the
        /// per-graph titles. readProducts then fills productList and, when a further set follows,
        /// the first graph row is read. Graph rows are grouped by the id in column 0, so they must
        /// arrive ordered by graph; ids 4, 4, 7 give two graphs, graph 4 with up to two start-end
        /// entries.
        /// </summary>
        internal phdBaseListCl<GraphStruc> readRows(IPhdAdo ado)
        {
            int id;
            int parentID = 0;
            GraphStartEndStruc startEndStruc;
            phdBaseListCl<GraphStartEndStruc> workList = null;
            phdBaseListCl<GraphStruc> returnList = new phdBaseListCl<GraphStruc>();
            bool inRead = false;

            // Linked data cached for the previous load is dropped before the new graphs are read.
            if (IRLinkedData == null)
                IRLinkedData = new SortedList<int, phdBaseListCl<LinkedDataStruc>>();
            else
                IRLinkedData.Clear();
            // If ReadDefaultTitle did not reach another result set, readTitles is skipped and
            // graphTitlesList keeps what it held from before.
            if (ReadDefaultTitle(ado))
                readTitles(ado);
            if (readProducts(ado))
                inRead = ado.Read();
            while (inRead)
            {
                id = ado.GetInt32(ProdOffset - 38);
                if (id != parentID)
                {
                    fillWorkStruct(ado);
                    // Each new graph gets its products copied from the case-wide productList and
                    // its titles from graphTitlesList or the defaults.
                    workStruct.productList = CopyProducts(workStruct.GraphId);
                    workStruct.graphTitles = copyGraphTitles(ado, workStruct.GraphId);
                    returnList.AddFromRead(workStruct);
                    workList = workStruct.GraphStartEndList;
                    parentID = id;
                }
                // Every row also carries one start-end entry. A row with a start-end id of 0 or
                // less adds nothing, so a graph can end up with an empty list.
                startEndStruc = fillStartEnd(ado, workStruct.GraphId);
                if (startEndStruc.GraphStartEndId > 0)
                    workList.AddFromRead(startEndStruc);
                inRead = ado.Read();
            }
            // productList is released once every graph has its own copy, so CopyProducts only
            // works while a load is running.
            productList.Clear();
            productList = null;
            return returnList;
        }

        public void updateTitleValues()
        {
            titleValues = readTitleValues();
        }

        public graphTitleValues readTitleValues()
        {
            // Reads one row of economic values for the current user's scenario and case. With no
            // row, every value stays at 0. It opens the connection only if needed, so inside
            // loadGraph it runs on the connection that is already open.
            bool hasToOpen = false;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
            phdAdo.AddInputParameter<int>("incaseId", currentUser.CurrentCaseId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "eco.titleValues";
            graphTitleValues gv = new graphTitleValues();
            try
            {
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    hasToOpen = true;
                }
                phdAdo.ExecuteReader();
                if (phdAdo.Read())
                {
                    gv.YearsToPayout = phdAdo.GetDouble(0);
                    gv.LifeRemYears = phdAdo.GetDouble(1);
                    gv.LifeTotalYears = phdAdo.GetDouble(2);
                    gv.IROR = phdAdo.GetDouble(3);
                    gv.ROIDiscounted = phdAdo.GetDouble(4);
                    gv.ROIUndiscounted = phdAdo.GetDouble(5);
                    gv.ValueMDiscounted = phdAdo.GetDouble(6);
                    gv.ValueMUndiscounted = phdAdo.GetDouble(7);
                    gv.GasTechEUR = phdAdo.GetDouble(8);
                    gv.OilTechEUR = phdAdo.GetDouble(9);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the title values for the current case.", ex);
            }
            finally
            {
                if (hasToOpen && phdAdo.State != ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
            return gv;
        }

        private phdBaseListCl<GraphTitleStruc> copyGraphTitles(IPhdAdo ado, int graphId)
        {
            int ndx;
            GraphTitleStruc struc;
            phdBaseListCl<GraphTitleStruc> titlesList;

            // Searches the sorted graph titles with GraphTitleId 0 as part of the key. On a hit,
            // the title found there is copied along with its lines; otherwise the first default
            // title set is copied. Either way the returned list holds one title marked Clean, and
            // an empty defaults list makes the fallback throw through copyTitleStruc.
            struc = new GraphTitleStruc();
            titlesList = new phdBaseListCl<GraphTitleStruc>();
            struc.GraphId = graphId;
            struc.GraphTitleId = 0;
            ndx = graphTitlesList.BinarySearch(struc);
            if (ndx >= 0)
            {
                struc = copyTitleStruc(graphTitlesList, ndx);
                struc.titleLines = copyTitleLines(graphTitlesList, ndx);
                titlesList.AddFromRead(struc);
            }
            else
            {
                struc = copyTitleStruc(defaultTitles, 0);
                struc.titleLines = copyTitleLines(defaultTitles, 0);
                titlesList.AddFromRead(struc);
            }
            return titlesList;
        }

        private GraphTitleStruc copyTitleStruc(phdBaseListCl<GraphTitleStruc> list, int ndx)
        {
            GraphTitleStruc struc;

            struc = new GraphTitleStruc();

            // An empty source list throws before any index is used. Otherwise the copy is marked
            // Clean, and titleLines is left null for the caller to fill.
            if (list.Count <= 0)
                throw new Exception("Default Graph Titles failed to load.");

            struc.FonstSize = list[ndx].FonstSize;
            struc.FontColor = list[ndx].FontColor;
            struc.FontFamily = list[ndx].FontFamily;
            struc.GraphId = list[ndx].GraphId;
            struc.GraphTitleId = list[ndx].GraphTitleId;
            struc.Status = RecordStatus.Clean;
            struc.titleLines = null;
            struc.TitlesBottomFreeText = list[ndx].TitlesBottomFreeText;
            struc.TitlesConfig = list[ndx].TitlesConfig;
            struc.TitlesTopFreeText = list[ndx].TitlesTopFreeText;
            struc.TitleType = list[ndx].TitleType;
            return struc;
        }

        private phdBaseListCl<GraphTitleLinesStruc> copyTitleLines(phdBaseListCl<GraphTitleStruc> list, int ndx)
        {
            phdBaseListCl<GraphTitleLinesStruc> workList = new phdBaseListCl<GraphTitleLinesStruc>();
            GraphTitleLinesStruc struc;

            // One struc is reused; each line overwrites its fields and marks it Clean before
            // AddFromRead.
            struc = new GraphTitleLinesStruc();
            for (int tlNdx = 0; tlNdx < list[ndx].titleLines.Count; tlNdx++)
            {
                struc.CorpIdCodeId = list[ndx].titleLines[tlNdx].CorpIdCodeId;
                struc.GraphTitleId = list[ndx].titleLines[tlNdx].GraphTitleId;
                struc.GraphTitleLinesId = list[ndx].titleLines[tlNdx].GraphTitleLinesId;
                struc.Status = RecordStatus.Clean;
                struc.TitleCategory = list[ndx].titleLines[tlNdx].TitleCategory;
                struc.TitleId = list[ndx].titleLines[tlNdx].TitleId;
                struc.TitleLabelFlag = list[ndx].titleLines[tlNdx].TitleLabelFlag;
                struc.TitleLocation = list[ndx].titleLines[tlNdx].TitleLocation;
                struc.TitleOrder = list[ndx].titleLines[tlNdx].TitleOrder;
                workList.AddFromRead(struc);
            }
            return workList;
        }

        private phdBaseListCl<GraphProductData> CopyProducts(int graphId)
        {
            // Picks one graph's products out of the case-wide list by linear scan and keeps their
            // read order. A graph with no products gets an empty list.
            phdBaseListCl<GraphProductData> copyList = new phdBaseListCl<GraphProductData>();
            for (int ndx = 0; ndx < productList.Count; ndx++)
            {
                if (productList[ndx].GraphId == graphId)
                    copyList.Add(productList[ndx]);
            }
            return copyList;
        }

        /// <summary>
        /// Loads a list of the Default Graph Titles, unless already loaded.
        /// </summary>
        /// <param name="ado">Database connection instance reference value.</param>
        /// <returns>
        /// True if the reader moved on to a next result set, otherwise False.
        /// </returns>
        private bool ReadDefaultTitle(IPhdAdo ado)
        {
            bool nextResultSetReturn = false;
            int graphId = 0;
            bool inRead = false;
            int id;
            int parentID = 0;
            GraphTitleStruc titlesStruc;
            GraphTitleLinesStruc lineStruc;
            phdBaseListCl<GraphTitleLinesStruc> workList = null;

            // defaultTitles survives between loads. When it already has entries, the first result
            // set is skipped unread and only the move to the next set is reported.
            if (defaultTitles == null)
                defaultTitles = new phdBaseListCl<GraphTitleStruc>();
            if (defaultTitles.Count > 0)
            {
                if (ado.NextResultSet())
                {
                    nextResultSetReturn = true;
                }
            }
            else
            {
                titlesStruc = new GraphTitleStruc();
                lineStruc = new GraphTitleLinesStruc();
                inRead = ado.Read();
                while (inRead)
                {
                    // Rows are grouped by the title id in column 0. Each new id starts a title,
                    // and every row adds one line to the title being built.
                    id = ado.GetInt32(0);
                    if (id != parentID)
                    {
                        fillTitleStruct(ref titlesStruc, ado, graphId);
                        defaultTitles.AddFromRead(titlesStruc);
                        parentID = id;
                        workList = titlesStruc.titleLines;
                    }
                    FillLineWorkStruct(ref lineStruc, ado);
                    workList.AddFromRead(lineStruc);
                    inRead = ado.Read();
                }
                if (ado.NextResultSet())
                {
                    nextResultSetReturn = true;
                }
            }
            return nextResultSetReturn;
        }

        /// <summary>
        /// Loads the list of the graph product records from the current result set.
        /// </summary>
        /// <param name="ado">The IPhdAdo instance reference used for the read query operation.</param>
        /// <returns>If true, the reader moved on to a next result set.</returns>
        private bool readProducts(IPhdAdo ado)
        {
            bool returnBool = false;
            GraphProductData product;

            product = new GraphProductData();
            // A new productList on every load, filled from the current result set. Each row
            // becomes a new GraphProductData through the IPhdAdo overload of fillProductStruct.
            productList = new phdBaseListCl<GraphProductData>();

            while (ado.Read())
            {
                fillProductStruct(ref product, ado);
                productList.AddFromRead(product);
            }
            if (ado.NextResultSet())
            {
                returnBool = true;
            }
            return returnBool;
        }

        private phdBaseListCl<GraphTitleStruc> readTitles(IPhdAdo ado)
        {
            bool inRead;
            int parentID;
            int id;
            phdBaseListCl<GraphTitleStruc> workList = new phdBaseListCl<GraphTitleStruc>();
            GraphTitleStruc titlesStruc;
            GraphTitleLinesStruc lineStruc;
            phdBaseListCl<GraphTitleLinesStruc> tlsl = null;

            titlesStruc = new GraphTitleStruc();
            lineStruc = new GraphTitleLinesStruc();
            parentID = 0;
            if (graphTitlesList == null)
                graphTitlesList = new phdBaseListCl<GraphTitleStruc>();
            else
                graphTitlesList.Clear();
            // Groups rows by title id in column 0, like ReadDefaultTitle, but skips lines whose id
            // is 0 or less, so a title without lines keeps an empty list. The titles are then
            // sorted for copyGraphTitles' binary search, and the reader moves to the next set.
            inRead = ado.Read();
            while (inRead)
            {
                id = ado.GetInt32(0);
                if (id != parentID)
                {
                    fillTitleStruct(ref titlesStruc, ado, 0);
                    graphTitlesList.AddFromRead(titlesStruc);
                    parentID = id;
                    tlsl = titlesStruc.titleLines;
                }
                FillLineWorkStruct(ref lineStruc, ado);
                if (lineStruc.GraphTitleLinesId > 0)
                    tlsl.AddFromRead(lineStruc);
                inRead = ado.Read();
            }
            graphTitlesList.Sort();
            ado.NextResultSet();
            return workList;
        }

        protected void fillTitleStruct(ref GraphTitleStruc workStruct, IPhdAdo ado, int graphId)
        {
            // Columns 0 to 8 hold the title. The same row's columns 9 to 16 hold one title line,
            // read by FillLineWorkStruct.
            workStruct = new GraphTitleStruc();
            workStruct.GraphTitleId = ado.GetInt32(0);
            workStruct.GraphId = ado.GetInt32(1);
            workStruct.TitlesConfig = ado.GetInt32(2);
            workStruct.TitleType = ado.GetByte(3);
            workStruct.TitlesTopFreeText = ado.GetString(4).Trim();
            workStruct.TitlesBottomFreeText = ado.GetString(5).Trim();
            workStruct.FontFamily = ado.GetString(6).Trim();
            workStruct.FonstSize = ado.GetDouble(7);
            workStruct.FontColor = ColorConvert.RBGToColor(ado.GetInt32(8));
            workStruct.titleLines = new phdBaseListCl<GraphTitleLinesStruc>();
        }

        private void FillLineWorkStruct(ref GraphTitleLinesStruc struc, IPhdAdo ado)
        {
            struc = new GraphTitleLinesStruc();
            struc.GraphTitleLinesId = ado.GetInt32(9);
            struc.GraphTitleId = ado.GetInt32(10);
            struc.TitleLocation = ado.GetByte(11);
            struc.TitleOrder = ado.GetByte(12);
            struc.TitleLabelFlag = ado.GetBoolean(13);
            struc.CorpIdCodeId = ado.GetInt32(14);
            struc.TitleId = ado.GetInt32(15);
            struc.TitleCategory = ado.GetInt32(16);
        }

        private GraphStartEndStruc fillStartEnd(IPhdAdo ado, int pId)
        {
            GraphStartEndStruc workStruct;

            // Builds one start-end entry from columns 46 to 49, which are ProdOffset + 8 to + 11
            // of a graph row, with the given graph id as its parent.
            workStruct = new GraphStartEndStruc();
            workStruct.ParentId = pId;
            workStruct.GraphStartEndId = ado.GetInt32(ProdOffset + 8);
            workStruct.GraphRuleOffset = ado.GetDouble(ProdOffset + 11);
            workStruct.GraphStartEndRule = (GraphStartEndRuleEnum)ado.GetInt32(ProdOffset + 10);
            workStruct.GraphStartOrEnd = (GraphStartOrEndEnum)ado.GetInt32(ProdOffset + 9);
            return workStruct;
        }

        /// <summary>
        /// Fills a graphProdcutStrc instance from a data reader instance, as part of a data read.
        /// </summary>
        /// <param name="workStruct">ref value pointing to a graphProdcutStrc instance.</param>
        /// <param name="reader">IDataReader instance from a phdAdo instance.</param>
        internal void fillProductStruct(ref GraphProductData workStruct, IDataReader reader)
        {
            // IDataReader overload that reads columns 0 to 23 only, so PlotMethod, AutoScale and
            // IsCashFormula keep their defaults. NotInPhase is read here as a boolean, while the
            // IPhdAdo overload converts it from an integer.
            workStruct = new GraphProductData();
            workStruct.GraphId = reader.GetInt32(ProdOffset - 38);
            workStruct.GraphProductId = reader.GetInt32(ProdOffset - 37);
            workStruct.CorpProductId = reader.GetInt32(ProdOffset - 36);
            workStruct.CorpStreamId = reader.GetInt32(ProdOffset - 35);
            workStruct.CorpStreamCategoryId = reader.GetInt32(ProdOffset - 34);
            workStruct.StreamInterest = (Stream_InterestEnum)reader.GetInt32(ProdOffset - 33);
            workStruct.PlotCum = reader.GetBoolean(ProdOffset - 32);
            workStruct.CompletionId = reader.GetInt32(ProdOffset - 31);
            workStruct.NormalizeId = reader.GetInt32(ProdOffset - 30);
            workStruct.NotInPhase = reader.GetBoolean(ProdOffset - 29);
            workStruct.ProductOrder = reader.GetInt32(ProdOffset - 28);
            workStruct.TitlePosition = (TitlePositionEnum)reader.GetByte(ProdOffset - 27);
            workStruct.GraphEndLabel = reader.GetBoolean(ProdOffset - 26);
            workStruct.GraphHistory = reader.GetBoolean(ProdOffset - 25);
            workStruct.GraphForcast = reader.GetBoolean(ProdOffset - 24);
            workStruct.PlotDaily = reader.GetBoolean(ProdOffset - 23);
            workStruct.YAttrib = reader.GetInt32(ProdOffset - 22);
            workStruct.MinY = reader.GetDouble(ProdOffset - 21);
            workStruct.MaxY = reader.GetDouble(ProdOffset - 20);
            workStruct.UnitsN = reader.GetInt32(ProdOffset - 19);
            workStruct.BaseUnitN = reader.GetInt32(ProdOffset - 18);
            workStruct.UnitsD = reader.GetInt32(ProdOffset - 17);
            workStruct.BaseUnitD = reader.GetInt32(ProdOffset - 16);
            workStruct.DisplayDecimalPoints = reader.GetInt32(ProdOffset - 15);
        }

        internal void fillProductStruct(ref GraphProductData workStruct, IPhdAdo reader)
        {
            CorpProductClass corpProdCl = CorpProductClass.CorpProductClassInstance;

            // IPhdAdo overload used by readProducts. It reads the same columns plus 24 and 25, and
            // converts NotInPhase from an integer, so any nonzero value becomes true.
            workStruct = new GraphProductData();
            workStruct.GraphId = reader.GetInt32(ProdOffset - 38);
            workStruct.GraphProductId = reader.GetInt32(ProdOffset - 37);
            workStruct.CorpProductId = reader.GetInt32(ProdOffset - 36);
            workStruct.CorpStreamId = reader.GetInt32(ProdOffset - 35);
            workStruct.CorpStreamCategoryId = reader.GetInt32(ProdOffset - 34);
            workStruct.StreamInterest = (Stream_InterestEnum)reader.GetInt32(ProdOffset - 33);
            workStruct.PlotCum = reader.GetBoolean(ProdOffset - 32);
            workStruct.CompletionId = reader.GetInt32(ProdOffset - 31);
            workStruct.NormalizeId = reader.GetInt32(ProdOffset - 30);
            workStruct.NotInPhase = Convert.ToBoolean(reader.GetInt32(ProdOffset - 29));
            workStruct.ProductOrder = reader.GetInt32(ProdOffset - 28);
            workStruct.TitlePosition = (TitlePositionEnum)reader.GetByte(ProdOffset - 27);
            workStruct.GraphEndLabel = reader.GetBoolean(ProdOffset - 26);
            workStruct.GraphHistory = reader.GetBoolean(ProdOffset - 25);
            workStruct.GraphForcast = reader.GetBoolean(ProdOffset - 24);
            workStruct.PlotDaily = reader.GetBoolean(ProdOffset - 23);
            workStruct.YAttrib = reader.GetInt32(ProdOffset - 22);
            workStruct.MinY = reader.GetDouble(ProdOffset - 21);
            workStruct.MaxY = reader.GetDouble(ProdOffset - 20);
            workStruct.UnitsN = reader.GetInt32(ProdOffset - 19);
            workStruct.BaseUnitN = reader.GetInt32(ProdOffset - 18);
            workStruct.UnitsD = reader.GetInt32(ProdOffset - 17);
            workStruct.BaseUnitD = reader.GetInt32(ProdOffset - 16);
            workStruct.DisplayDecimalPoints = reader.GetInt32(ProdOffset - 15);
            workStruct.PlotMethod = (PlotMethodEnum)reader.GetByte(ProdOffset - 14);
            workStruct.AutoScale = reader.GetInt32(ProdOffset - 13);
            // Only product ids of 50000 and above are looked up in the corporate product list,
            // which must be sorted for BinarySearch; such a product is a cash formula when its
            // type is Cash. Ids below 50000 are never cash formulas, and an id not found in the
            // list keeps the struc's default.
            if (workStruct.CorpProductId >= 50000)
            {
                CorpProductStruc corpProdStruc;
                corpProdStruc = new CorpProductStruc();
                corpProdStruc.CorpProductId = workStruct.CorpProductId;
                int index = corpProdCl.WorkList.BinarySearch(corpProdStruc);
                if (index >= 0)
                {
                    if (corpProdCl.WorkList[index].TypeOf == Product_TypesEnum.Cash)
                        workStruct.IsCashFormula = true;
                    else
                        workStruct.IsCashFormula = false;
                }
            }
            else
            {
                workStruct.IsCashFormula = false;
            }
        }

        /// <summary>
        /// Copies values from template data to the graphStruc passed by reference.
        /// Clears the graph first, keeping its case id, then copies the template settings,
        /// the products valid for the case, the start end list and, the titles.
        /// </summary>
        /// <param name="grpStruc"></param>
        public void CopyFromTemplate(ref GraphStruc grpStruc, ref GraphTemplateStruc grpTempStruc, 
            CurrentCaseClass currentCase, bool clearComments = true)
        {
            // The case id is saved first and put back after DeleteAll, so the graph keeps its case
            // whatever struc.Clear resets.
            int caseId = grpStruc.CaseCaseId;

            DeleteAll(ref grpStruc, clearComments);
            grpStruc.CaseCaseId = caseId;
            // The copy runs in this order: scalar settings, then products filtered by
            // ValidateProduct, then start-end entries, then titles. Every child record is added
            // with Insert status.
            copyTemplate(ref grpStruc, ref grpTempStruc);
            copyProducts(ref grpStruc, ref grpTempStruc, currentCase);
            copyStartEnd(ref grpStruc, ref grpTempStruc);
            copyTitles(ref grpStruc, ref grpTempStruc);
        }

        private void copyTitles(ref GraphStruc graphStruc, ref GraphTemplateStruc graphTemplateStruc)
        {
            int lastTitleId;
            GraphTitleStruc graphTitleStruct;
            GraphTitleLinesStruc graphTitleLineStruct;

            graphTitleStruct = new GraphTitleStruc();
            graphTitleLineStruct = new GraphTitleLinesStruc();
            // Titles get negative placeholder ids in template order, so three template titles
            // become -1, -2 and -3. Each title's lines carry that id as GraphTitleId, which keeps
            // lines matched to their own title before any real id exists.
            lastTitleId = 0;
            // Graph Titles
            for (int ndx = 0; ndx < graphTemplateStruc.GraphTitleList.Count; ndx++)
            {
                graphTitleStruct.GraphId = graphStruc.GraphId;
                lastTitleId--;
                graphTitleStruct.GraphTitleId = lastTitleId;
                graphTitleStruct.Status = RecordStatus.Insert;
                graphTitleStruct.TitlesConfig = graphTemplateStruc.GraphTitleList[ndx].TitlesConfig;
                graphTitleStruct.TitleType = graphTemplateStruc.GraphTitleList[ndx].TitleType;
                graphTitleStruct.TitlesTopFreeText = graphTemplateStruc.GraphTitleList[ndx].TitlesTopFreeText;
                graphTitleStruct.TitlesBottomFreeText = graphTemplateStruc.GraphTitleList[ndx].TitlesBottomFreeText;
                graphTitleStruct.FontFamily = graphTemplateStruc.GraphTitleList[ndx].FontFamily;
                graphTitleStruct.FonstSize = graphTemplateStruc.GraphTitleList[ndx].FontSize;
                graphTitleStruct.FontColor = graphTemplateStruc.GraphTitleList[ndx].FontColor;
                graphTitleStruct.titleLines = new phdBaseListCl<GraphTitleLinesStruc>(50);
                graphTitleStruct.titleLines.Clear();
                //Graph Titles Lines
                for (int lineNdx = 0; lineNdx <
                graphTemplateStruc.GraphTitleList[ndx].TitleLines.Count; lineNdx++)
                {
                    graphTitleLineStruct.GraphTitleId = graphTitleStruct.GraphTitleId;
                    graphTitleLineStruct.Status = RecordStatus.Insert;
                    graphTitleLineStruct.GraphTitleLinesId = 0;
                    graphTitleLineStruct.CorpIdCodeId =
                        graphTemplateStruc.GraphTitleList[ndx].TitleLines[lineNdx].CorpIdCodeId;
                    graphTitleLineStruct.TitleLocation =
                        graphTemplateStruc.GraphTitleList[ndx].TitleLines[lineNdx].TitleLocation;
                    graphTitleLineStruct.TitleOrder =
                        graphTemplateStruc.GraphTitleList[ndx].TitleLines[lineNdx].TitleOrder;
                    graphTitleLineStruct.TitleLabelFlag =
                        graphTemplateStruc.GraphTitleList[ndx].TitleLines[lineNdx].TitleLabelFlag;
                    graphTitleLineStruct.TitleId =
                        graphTemplateStruc.GraphTitleList[ndx].TitleLines[lineNdx].TitleId;
                    graphTitleLineStruct.TitleCategory =
                        graphTemplateStruc.GraphTitleList[ndx].TitleLines[lineNdx].TitleCategory;
                    graphTitleStruct.titleLines.AddFromRead(graphTitleLineStruct);
                }
                // Titles are appended to the graph's titles list, which DeleteAll emptied at the
                // start of CopyFromTemplate.
                graphStruc.graphTitles.AddFromRead(graphTitleStruct);
            }
        }

        private void copyProducts(ref GraphStruc graphStruc, ref GraphTemplateStruc graphTemplateStruc, 
            CurrentCaseClass currentCase)
        {
            GraphProductData graphProductStruct = new GraphProductData();

            // Proudct List
            for (int ndx = 0; ndx < graphTemplateStruc.GraphProductList.Count; ndx++)
            {
                // Template rows whose product or zone is not valid for the case are skipped.
                // Template flags stored as numbers become true only when equal to 1, and the
                // template's ZoneId becomes the product's CompletionId.
                if (!ValidateProduct(currentCase, graphTemplateStruc.GraphProductList[ndx].ProdType,
                    graphTemplateStruc.GraphProductList[ndx].CorpProductId,
                    graphTemplateStruc.GraphProductList[ndx].ZoneId))
                    continue;
                graphProductStruct.Status = RecordStatus.Insert;
                graphProductStruct.GraphId = graphStruc.GraphId;
                graphProductStruct.GraphProductId = 0;
                graphProductStruct.ProductOrder = graphTemplateStruc.GraphProductList[ndx].ProductOrder;
                graphProductStruct.CorpProductId = graphTemplateStruc.GraphProductList[ndx].CorpProductId;
                graphProductStruct.GraphHistory = graphTemplateStruc.GraphProductList[ndx].GraphHistory == 1;
                graphProductStruct.GraphForcast = graphTemplateStruc.GraphProductList[ndx].GraphForcast == 1;
                graphProductStruct.GraphEndLabel = graphTemplateStruc.GraphProductList[ndx].GraphEndLabel == 1;
                graphProductStruct.CompletionId = graphTemplateStruc.GraphProductList[ndx].ZoneId;
                graphProductStruct.YAttrib = graphTemplateStruc.GraphProductList[ndx].GYAttrib;
                graphProductStruct.MinY = graphTemplateStruc.GraphProductList[ndx].MinY;
                graphProductStruct.MaxY = graphTemplateStruc.GraphProductList[ndx].MaxY;
                graphProductStruct.PlotDaily = graphTemplateStruc.GraphProductList[ndx].PlotDaily == 1;
                graphProductStruct.PlotCum = graphTemplateStruc.GraphProductList[ndx].PlotCum;
                graphProductStruct.CorpStreamCategoryId = graphTemplateStruc.GraphProductList[ndx].CorpStreamCategoryId;
                graphProductStruct.CorpStreamId = graphTemplateStruc.GraphProductList[ndx].CorpStreamId;
                graphProductStruct.StreamInterest = (Stream_InterestEnum)graphTemplateStruc.GraphProductList[ndx].StreamInterest;
                graphProductStruct.NormalizeId = graphTemplateStruc.GraphProductList[ndx].NormalizeId;
                graphProductStruct.TitlePosition = graphTemplateStruc.GraphProductList[ndx].TitlePosition;
                graphStruc.productList.AddFromRead(graphProductStruct);
            }
        }

        private void copyStartEnd(ref GraphStruc graphStruc, ref GraphTemplateStruc graphTemplateStruc)
        {
            GraphStartEndStruc graphStartEndStruc = new GraphStartEndStruc();

            // Graph-Start End List
            for (int ndx = 0; ndx < graphTemplateStruc.GraphStartEndList.Count; ndx++)
            {
                // Each template entry is taken as it is, with ParentId set to the template id and
                // Insert status. updateStartEnd replaces ParentId with the graph's id when it
                // saves an Insert entry.
                graphStartEndStruc = graphTemplateStruc.GraphStartEndList[ndx];
                graphStartEndStruc.ParentId = graphTemplateStruc.GraphTemplateId;
                graphStartEndStruc.Status = RecordStatus.Insert;
                graphStruc.GraphStartEndList.AddFromRead(graphStartEndStruc);
            }
        }

        private void copyTemplate(ref GraphStruc graphStruc, ref GraphTemplateStruc graphTemplateStruc)
        {
            graphStruc.TemplateVersion = graphTemplateStruc.TemplateVersion;
            graphStruc.GraphTemplateId = graphTemplateStruc.GraphTemplateId;
            // Only a Clean graph is switched to Change, so that the next save writes it; Insert,
            // Change or Delete status is kept.
            if (graphStruc.Status == RecordStatus.Clean)
                graphStruc.Status = RecordStatus.Change;
            graphStruc.BackEndColor = graphTemplateStruc.BackEndColor;
            graphStruc.BackStartColor = graphTemplateStruc.BackStartColor;
            graphStruc.GraphEndColor = graphTemplateStruc.GraphEndColor;
            graphStruc.GraphStartColor = graphTemplateStruc.GraphStartColor;
            graphStruc.GridColor = graphTemplateStruc.GridColor;
            graphStruc.BackAlign = graphTemplateStruc.BackAlign;
            graphStruc.BackBitMapId = graphTemplateStruc.BackBitMapId;
            graphStruc.BaseUnit = graphTemplateStruc.BaseUnit;
            // The template's bottom title qualifier goes to TitleQualifierIdTwo, and its top one
            // to TitleQualifierIdOne further down.
            graphStruc.TitleQualifierIdTwo = graphTemplateStruc.BottomTitleQualifierId;
            graphStruc.ComPsize = graphTemplateStruc.ComPSize;
            graphStruc.ComVsize = graphTemplateStruc.ComVSize;
            graphStruc.GraphAlign = graphTemplateStruc.GraphAlign;
            graphStruc.GraphBitMapId = graphTemplateStruc.GraphBitMapId;
            graphStruc.GraphStyle = graphTemplateStruc.GraphStyle;
            graphStruc.GraphType = graphTemplateStruc.GraphType;
            graphStruc.IsIpPlot = graphTemplateStruc.IsIpPlot;
            graphStruc.Label = graphTemplateStruc.GraphLabel;
            graphStruc.Legends = graphTemplateStruc.Legends;
            graphStruc.NumLogCycles = graphTemplateStruc.NumberLogCycles;
            graphStruc.XLogCycles = graphTemplateStruc.XLogCycles;
            graphStruc.PointSize = graphTemplateStruc.PointSize;
            graphStruc.RtAxisStyle = graphTemplateStruc.RTAxisStyle;
            graphStruc.TitleBlock = graphTemplateStruc.TitleBlock;
            graphStruc.TitleQualifierIdOne = graphTemplateStruc.TopTitleQualifierId;
            graphStruc.RCXProd = graphTemplateStruc.XProd;
        }

        /// <summary>
        /// Indicates whether the product identified by the IDs is valid for the
        /// current case, as defined by the case zones and, case products lists of the
        /// current case that were presumaby aleady loaded.
        /// Necesary when copying products from a template.
        /// </summary>
        /// <param name="currentCase">An instance of the current case object.</param>
        /// <param name="prodType">An id value for the product type.</param>
        /// <param name="corpProductId">The corportate product id value.</param>
        /// <param name="zoneId">The corporate zone id value.</param>
        /// <returns>True, if the product is valid for the case, otherwise false.</returns>
        public bool ValidateProduct(CurrentCaseClass currentCase, int prodType, int corpProductId, int zoneId)
        {
            bool returnValue = true;

            // A product type of 2 is checked by zone: the zone must be among the case zones, and
            // the test products read for that zone must include the product. The test products are
            // reread on each call that passes the zone check. Any other type only has to appear
            // among the case's products.
            if (prodType == 2)
            {
                if (currentCase.CaseZonesList.FindIndex(x => x.CorpZoneId ==
                    zoneId) < 0)
                {
                    returnValue = false;
                }
                else
                {

                    currentCase.readTestProducts(zoneId);
                    if (currentCase.CaseTestProductsList.FindIndex(x => x.ProductId ==
                        corpProductId) < 0)
                    {
                        returnValue = false;
                    }
                }
            }
            else if (currentCase.xxCaseProductsList.FindIndex(x => x.CorpProductId ==
                            corpProductId) < 0)
            {
                returnValue = false;
            }
            return returnValue;
        }
    }

    /// <summary>
    /// Holder for one row of eco.titleValues, filled field by field by readTitleValues. Fields stay
    /// 0 when the procedure returns no row.
    /// </summary>
    public sealed class graphTitleValues
    {
        public double YearsToPayout;
        public double LifeRemYears;
        public double LifeTotalYears;
        public double IROR;
        public double ROIDiscounted;
        public double ROIUndiscounted;
        public double ValueMDiscounted;
        public double ValueMUndiscounted;
        public double GasTechEUR;
        public double OilTechEUR;
    }
}
