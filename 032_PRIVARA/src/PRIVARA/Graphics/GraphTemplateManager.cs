/*
 * Copies graph display settings between stored templates and graphs in both directions, and
 * decides from protection levels and user ids which template actions the current user may take.
 * Every template read and write goes through the shared GraphTemplateClass singleton exposed as
 * DalTemplate. Its WithChildren flag is switched off for header-only reads and switched back on
 * afterwards, so other callers again get product, title and start/end lists.
 * CopyTemplateToGraphStruct reads a template with its children and overwrites a graph's settings,
 * dates, products and titles, and it can also bind the graph to the template and push it into the
 * current case. CopyGraphStructToTemplate works the other way, creating or updating a template
 * record from a graph. The permission helpers only compare protection levels and user ids against
 * the current user.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIVARA.Common;

using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

using PRIVARA.PhdSql;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Users;

using PRIVARA.Resources.Properties;

using PRIVARA.Graphics.ViewModels;

using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Constants;
using GraphProducts = PRIVARA.PhdSql.Tables.GraphProducts;
using System.Windows.Documents;


namespace PRIVARA.Graphics
{    
    /// <summary>
    /// Static helper whose only mutable state is tempProductOrder and the WithChildren flag on the
    /// shared DalTemplate instance; each method reads case, user and stream data from other static
    /// managers at call time.
    /// </summary>
    public static class GraphTemplateManager
    {
        /// <summary>
        /// Running order number handed out by CopyGraphProductData whenever a completion id other
        /// than -1 is passed. It starts at 6 and grows by one per such product, and nothing in this
        /// class resets it, so it keeps counting across graphs for the life of the process.
        /// </summary>
        private static int tempProductOrder = 6;

        /// <summary>
        /// Products whose ProdType equals this value skip the convention-unit lookup in
        /// CopyGraphProductData, so their BaseUnit and Units fields keep the defaults of a new
        /// GraphProductData.
        /// </summary>
        private const int ProductTypeWithoutConventionUnits = 5;

        /// <summary>
        /// Result of CopyTemplateToGraphStruct, letting callers tell a real copy apart from a
        /// rejected template id and from a graph that is already on the template's current version.
        /// </summary>
        public enum CopyTemplateResult
        {
            TemplateCopied = 0,
            TemplateIdNotValid = 1,
            /// <summary>
            /// Returned when the graph already holds both this template id and the same
            /// TemplateVersion Guid, so no field of the graph was touched.
            /// </summary>
            DoNotNeedToCopy = 2
        }


        /// <summary>
        /// Singleton data access object for template rows. Because it is shared, a WithChildren
        /// value set by one method is what the next caller sees unless that caller sets it again.
        /// </summary>
        public static GraphTemplateClass DalTemplate
        {
            get
            {
                return GraphTemplateClass.GraphTemplateClassInstance;
            }
        }



        /// <summary>
        /// Loads every template header without its child lists, so products, titles and start/end
        /// dates are not fetched for each template, then sets WithChildren back to true.
        /// </summary>
        public static phdBaseListCl<GraphTemplateStruc> GetTemplateListNoChildData()
        {
            DalTemplate.WithChildren = false;
            phdBaseListCl<GraphTemplateStruc> list = DalTemplate.getAll();
            // Restored so other readers of the shared instance get child lists again.
            DalTemplate.WithChildren = true;

            return list;
        }

        /// <summary>
        /// Checks only ReferenceLine products: one is valid when the current case has a zone whose
        /// CorpZoneId equals zoneId and a test product whose ProductId equals corpProductId. Any
        /// other product type, or no current case, gives true. Example: a reference line for zone
        /// 12 in a case that lists zones 10 and 11 gives false without the product list being
        /// checked.
        /// </summary>
        public static bool ValidateProduct(int prodType, int corpProductId, int zoneId)
        {
            bool productIsValid = true;

            if (prodType == (int)Product_TypesEnum.ReferenceLine)
            {
                CurrentCaseClass currCase = GraphManager.CurrentCaseData.GetCurrentCaseClassData();

                if (currCase != null)
                {
                    // The zone is tested first, and the test product list is only searched when
                    // the zone exists.
                    if (currCase.CaseZonesList.FindIndex(x => x.CorpZoneId == zoneId) < 0)
                        productIsValid = false;
                    else if (currCase.CaseTestProductsList.FindIndex(x => x.ProductId == corpProductId) < 0)
                        productIsValid = false;
                }
            }

            return productIsValid;
        }



        /// <summary>
        /// Maps a protection level to its display text from UIResources. Any value other than the
        /// four handled cases leaves the result as an empty string.
        /// </summary>
        public static string ConvertProtectionLevelToString(ProtectionLevels protectionLevel)
        {
            string strReturn = string.Empty;

            switch (protectionLevel)
            {
                case Common.ProtectionLevels.PRIVARA: 

                    strReturn = UIResources.PRIVARAProtectionLevelText;
                    break;

                case Common.ProtectionLevels.All:

                    strReturn = UIResources.AllRadioText;
                    break;

                case Common.ProtectionLevels.Public:
                    
                    strReturn = UIResources.SortDialogPublicLabel;
                    break;

                case Common.ProtectionLevels.Private:

                    strReturn = UIResources.PrivateRadioText;
                    break;
            }

            return strReturn;
        }



        /// <summary>
        /// Marks one template row for deletion and hands it to setById. The row is read back
        /// without children first, and the call goes on only if exactly one row comes back and its
        /// id equals templateId; otherwise false is returned and nothing is written. Any exception
        /// is logged, WithChildren is set back to true, and false is returned.
        /// </summary>
        public static bool DeleteTemplateById(int templateId)
        {
            if (DalTemplate == null)
                return false;

            try
            {
                // getByPk is given a new record with only the key filled in, and returns the
                // matching stored rows.
                GraphTemplateStruc template = new GraphTemplateStruc();
                template.GraphTemplateId = templateId;

                // Only the header row is needed to change its status; WithChildren is turned back
                // on right after the read so the shared instance returns to its default.
                DalTemplate.WithChildren = false;
                phdBaseListCl<GraphTemplateStruc> list = DalTemplate.getByPk(template);

                DalTemplate.WithChildren = true;

                if (list.Count != 1)
                    return false;

                if (list[0].GraphTemplateId != templateId)
                    return false;

                template = list[0];
                // The Delete status is the only change made to the record before it is passed to
                // setById.
                template.Status = RecordStatus.Delete;

                DalTemplate.setById(template, false);

                return true;

            }
            catch (Exception unknownException)
            {
                // The read may have thrown while WithChildren was off, so the flag is restored
                // here before logging.
                DalTemplate.WithChildren = true;
                LogCl.Instance.GraphLogError(unknownException);

                return false;
            }


        }



        /// <summary>
        /// Renames a stored template: reads it by id with children, sets Label and status Change,
        /// then saves it. Returns false for a blank name, an id that matches no row, or any
        /// exception during the read or the save, and true only after setById completes.
        /// </summary>
        public static bool SaveTemplateNameToDisk(int templateId, string templateName)
        {
            if (DalTemplate == null)
                return false;

            // IsNullOrWhiteSpace already covers null and empty input, so names such as "" or "   "
            // are rejected here before any database access.
            if (string.IsNullOrEmpty(templateName) || string.IsNullOrWhiteSpace(templateName))
                return false;

            GraphTemplateStruc template = new GraphTemplateStruc();
            try
            {
                //get template by GraphTemplateId
                template.GraphTemplateId = templateId;
                DalTemplate.WithChildren = true;
                phdBaseListCl<GraphTemplateStruc> list = DalTemplate.getByPk(template);

                // A count of zero means templateId matches no stored template, so there is nothing
                // to rename.
                if (list.Count <= 0)
                    return false;

                template = list[0];
            }
            catch
            {
                return false;
            }

            template.Label = templateName;
            template.Status = RecordStatus.Change;

            try
            {
                // The save runs with WithChildren off. The flag is restored right after on success
                // and in the catch on failure, so it ends true either way.
                DalTemplate.WithChildren = false;
                DalTemplate.setById(template, true);
                DalTemplate.WithChildren = true;
            }
            catch
            {
                DalTemplate.WithChildren = true;
                return false;
            }

            return true;
        }



        /// <summary>
        /// Detaches a graph from its template: it drops the model link for the graph, clears
        /// GraphTemplateId and TemplateVersion, and saves the graph definition through its view
        /// model. A null graph, or one whose template id is already 0, returns false and changes
        /// nothing.
        /// </summary>
        public static bool RemoveTemplate(GraphViewModel graph)
        {
            if (graph == null || graph.GraphData.GraphTemplateId == 0)
                return false;


            //delete model link for the graph that the template is being removed from
            CurrentGraphClass.CurrentGraphClassInstance.removeModelLink(graph.GraphId);

            // Template id 0 with version Guid.Empty is the no-template state.
            // GraphCanBeModifiedAndNoTemplateApplied treats template id 0 that way, and
            // CopyTemplateToGraphStruct compares both values when deciding whether a copy is
            // needed.
            graph.GraphData.GraphTemplateId = 0;
            graph.GraphData.TemplateVersion = Guid.Empty;

            //use the graph's viewmodel
            //save to the viewmodel data...this makes sure that the viewmodel is synced to the database
            graph.GraphData.SaveGraphDefinitionData(false);
           
            return true;
        }


        /// <summary>
        /// Overwrites graphStruc with the settings, start/end dates, products and titles of
        /// template templateToCopyToGraphId, and returns the template's name, owner id and
        /// protection level through out parameters. Those outs stay as empty name, user 0 and
        /// Public when the id is negative or not found. With assingAsModel true, the graph also
        /// takes the template's id and version and replaces its entry in the current case's graph
        /// list. updatedGraph is assigned graphStruc on every return path.
        /// </summary>
        public static CopyTemplateResult CopyTemplateToGraphStruct(GraphStruc graphStruc, int templateToCopyToGraphId, out string graphTemplateName, out int graphTemplateUserId, out Common.ProtectionLevels graphTemplateProtectionLevel, bool calledFromApplyTemplateButton, bool printingMode, out GraphStruc updatedGraph, bool assingAsModel = false)
        {
            graphTemplateName = string.Empty;
            graphTemplateUserId = 0;
            graphTemplateProtectionLevel = ProtectionLevels.Public;

            // Negative ids are rejected before any database access. Id 0 is not rejected here and
            // is looked up like any other id.
            if (templateToCopyToGraphId < 0)
            {
                updatedGraph = graphStruc;
                return CopyTemplateResult.TemplateIdNotValid;
            }

            GraphTemplateStruc templateToCopyToGraph = new GraphTemplateStruc();
            templateToCopyToGraph.GraphTemplateId = templateToCopyToGraphId;

            // Children are requested explicitly because the copy below reads the template's
            // product, title and start/end lists.
            DalTemplate.WithChildren = true;
            phdBaseListCl<GraphTemplateStruc> list = DalTemplate.getByPk(templateToCopyToGraph);
            if (list.Count == 0)
            {
                updatedGraph = graphStruc;
                return CopyTemplateResult.TemplateIdNotValid;
            }

            templateToCopyToGraph = list[0];
            graphTemplateName = templateToCopyToGraph.Label;
            graphTemplateUserId = templateToCopyToGraph.UserId;
            graphTemplateProtectionLevel = templateToCopyToGraph.Protection;


            // Early exit when the graph already uses this template at the same version. Example: a
            // graph holding template 7 at version G, with stored template 7 still at G, gets
            // DoNotNeedToCopy. Because assingAsModel writes both values below, repeating the same
            // call afterwards returns DoNotNeedToCopy.
            if (graphStruc.GraphTemplateId == templateToCopyToGraphId 
                && graphStruc.TemplateVersion ==  templateToCopyToGraph.TemplateVersion)
            {
                updatedGraph = graphStruc;
                return CopyTemplateResult.DoNotNeedToCopy;
            }

            // Only the assign-as-model path links the graph to the template's id and version; a
            // plain apply copies settings but leaves the graph's template link as it was.
            if (assingAsModel)
            {
                graphStruc.TemplateVersion = templateToCopyToGraph.TemplateVersion;
                graphStruc.GraphTemplateId = templateToCopyToGraphId;
            }

            // A Clean record is moved to Change so it no longer reads as unmodified; records
            // already marked Insert, Change or Delete keep their status.
            if (graphStruc.Status == RecordStatus.Clean)
                graphStruc.Status = RecordStatus.Change;

            graphStruc.BackEndColor = templateToCopyToGraph.BackEndColor;
            graphStruc.BackStartColor = templateToCopyToGraph.BackStartColor;
            graphStruc.GraphEndColor = templateToCopyToGraph.GraphEndColor;
            graphStruc.GraphStartColor = templateToCopyToGraph.GraphStartColor;
            graphStruc.GridColor = templateToCopyToGraph.GridColor;
            graphStruc.BackAlign = templateToCopyToGraph.BackAlign;
            graphStruc.BackBitMapId = templateToCopyToGraph.BackBitMapId;
            graphStruc.BaseUnit = templateToCopyToGraph.BaseUnit;
            // The template's bottom and top qualifier ids map onto the graph's TitleQualifierIdTwo
            // and TitleQualifierIdOne, and XProd maps onto RCXProd. CopyGraphStructToTemplate maps
            // them back the same way.
            graphStruc.TitleQualifierIdTwo = templateToCopyToGraph.BottomTitleQualifierId;
            graphStruc.ComPsize = templateToCopyToGraph.ComPSize;
            graphStruc.ComVsize = templateToCopyToGraph.ComVSize;
            graphStruc.GraphAlign = templateToCopyToGraph.GraphAlign;
            graphStruc.GraphBitMapId = templateToCopyToGraph.GraphBitMapId;
            graphStruc.GraphStyle = templateToCopyToGraph.GraphStyle;
            graphStruc.GraphType = templateToCopyToGraph.GraphType;
            graphStruc.IsIpPlot = templateToCopyToGraph.IsIpPlot;
            graphStruc.Legends = templateToCopyToGraph.Legends;
            graphStruc.NumLogCycles = templateToCopyToGraph.NumberLogCycles;
            graphStruc.XLogCycles = templateToCopyToGraph.XLogCycles;
            graphStruc.PointSize = templateToCopyToGraph.PointSize;
            graphStruc.RtAxisStyle = templateToCopyToGraph.RTAxisStyle;
            graphStruc.TitleBlock = templateToCopyToGraph.TitleBlock;
            graphStruc.TitleQualifierIdOne = templateToCopyToGraph.TopTitleQualifierId;
            graphStruc.RCXProd = templateToCopyToGraph.XProd;            
            graphStruc.DailyVolumeIndex = templateToCopyToGraph.DailyVolumeIndex;
            graphStruc.ReflineCheckedState = templateToCopyToGraph.ReflineCheckedState;

            //copy start end dates            
            if (graphStruc.GraphStartEndList == null)
                graphStruc.GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();

            // Existing start/end entries are dropped and replaced by the template's entries. Each
            // template entry is given this graph's id as ParentId and status Insert before it is
            // added.
            graphStruc.GraphStartEndList.ClearList();

            foreach (GraphStartEndStruc se in templateToCopyToGraph.GraphStartEndList)
            {
                se.ParentId = graphStruc.GraphId;
                se.Status = RecordStatus.Insert;
                graphStruc.GraphStartEndList.Add(se);
            }



            //copy graph products
            if (graphStruc.productList == null)
                graphStruc.productList = new phdBaseListCl<GraphProducts.GraphProductData>();
            else
                graphStruc.productList.ClearList();

            // Streams are loaded once here and reused for the label lookup of every template
            // product below.
            phdBaseListCl<StreamListStruc> allStreams = GraphUtil.GetAllStreams();
            phdBaseListCl<GraphTemplateProductStruc> huffNPuffList = new phdBaseListCl<GraphTemplateProductStruc>();


            //rule for copy/paste, the prod label must match
            for (int i = 0; i < templateToCopyToGraph.GraphProductList.Count; i++)
            {
                // Reference-line products are gathered into huffNPuffList, one per CorpProductId,
                // instead of being passed to CopyGraphProductData.
                if (templateToCopyToGraph.GraphProductList[i].ProdType == (int)Product_TypesEnum.ReferenceLine)
                {
                    if (huffNPuffList.Any(p => p.CorpProductId == templateToCopyToGraph.GraphProductList[i].CorpProductId) == false)
                        huffNPuffList.Add(templateToCopyToGraph.GraphProductList[i]);
                }
                else
                {
                    if (ValidateProduct(templateToCopyToGraph.GraphProductList[i].ProdType, 
                                        templateToCopyToGraph.GraphProductList[i].CorpProductId, 
                                        templateToCopyToGraph.GraphProductList[i].ZoneId) == false)
                        continue;

                    // Stays -1 when the template product has no stream label or its label is
                    // "Price", matching CopyGraphStructToTemplate, which stores "Price" for
                    // products whose stream id and stream category id are both -1.
                    int streamIdToUse = -1;

                    if (!string.IsNullOrEmpty(templateToCopyToGraph.GraphProductList[i].StreamLabel.SafeTrim()) && templateToCopyToGraph.GraphProductList[i].StreamLabel.SafeTrim() != "Price")
                    {
                        bool matchingStreamFound = false;


                        for (int j = 0; j < allStreams.Count(); j++)
                        {
                            // Both labels are lowercased and passed through SafeTrim before
                            // comparing. The first equal stream wins and its Id becomes the stream
                            // id of the copied product.
                            if (allStreams[j].Label.ToLower().SafeTrim() == templateToCopyToGraph.GraphProductList[i].StreamLabel.ToLower().SafeTrim())
                            {
                                streamIdToUse = allStreams[j].Id;
                                matchingStreamFound = true;
                                break;
                            }
                        }



                        //if the template stream name does not exist, continue
                        if (matchingStreamFound == false)
                            continue;
                    }

                    // productList is passed by ref, and CopyGraphProductData appends one new
                    // GraphProductData to it for this template product.
                    CopyGraphProductData(templateToCopyToGraph.GraphProductList[i], graphStruc.GraphId, calledFromApplyTemplateButton, streamIdToUse, ref graphStruc.productList);
                }
            }


            // The title list is rebuilt from scratch, so no title from the graph's earlier setup
            // survives the copy.
            if (graphStruc.graphTitles == null)
                graphStruc.graphTitles = new phdBaseListCl<GraphTitleStruc>();
            else
                graphStruc.graphTitles.ClearList();


            // A new title object is created for each template title and a new line object for
            // each title line, so every entry in graphTitles keeps its own values.
            GraphTitleStruc title;
            GraphTitleLinesStruc titleLine;

            // Counts down from 0, so the new titles get ids -1, -2, -3 for three template titles,
            // distinct among the new titles. Each title's lines carry the same value in
            // GraphTitleId, which keeps them linked to their title.
            int orderCounter = 0;

            for (int i = 0; i < templateToCopyToGraph.GraphTitleList.Count; i++)
            {
                title = new GraphTitleStruc();
                title.GraphId = graphStruc.GraphId;

                orderCounter--;
                title.GraphTitleId = orderCounter;

                title.Status = RecordStatus.Insert;

                title.TitlesConfig = templateToCopyToGraph.GraphTitleList[i].TitlesConfig;
                title.TitleType = templateToCopyToGraph.GraphTitleList[i].TitleType;
                title.TitlesTopFreeText = templateToCopyToGraph.GraphTitleList[i].TitlesTopFreeText;
                title.TitlesBottomFreeText = templateToCopyToGraph.GraphTitleList[i].TitlesBottomFreeText;
                title.FontFamily = templateToCopyToGraph.GraphTitleList[i].FontFamily;
                title.FonstSize = templateToCopyToGraph.GraphTitleList[i].FontSize;
                title.FontColor = templateToCopyToGraph.GraphTitleList[i].FontColor;


                // Whether a new title starts with a null titleLines depends on GraphTitleStruc;
                // both branches end with an empty list, created with capacity 50 when it was null.
                if (title.titleLines == null)
                    title.titleLines = new phdBaseListCl<GraphTitleLinesStruc>(50);
                else
                    title.titleLines.ClearList();




                for (int j = 0; j < templateToCopyToGraph.GraphTitleList[i].TitleLines.Count; j++)
                {
                    titleLine = new GraphTitleLinesStruc();
                    titleLine.GraphTitleId = title.GraphTitleId;
                    titleLine.Status = RecordStatus.Insert;
                    // Line ids stay 0 with status Insert, so every copied line is a new record
                    // rather than a reference to a template line.
                    titleLine.GraphTitleLinesId = 0;
                    titleLine.CorpIdCodeId = templateToCopyToGraph.GraphTitleList[i].TitleLines[j].CorpIdCodeId;
                    titleLine.TitleLocation = templateToCopyToGraph.GraphTitleList[i].TitleLines[j].TitleLocation;
                    titleLine.TitleOrder = templateToCopyToGraph.GraphTitleList[i].TitleLines[j].TitleOrder;
                    titleLine.TitleLabelFlag = templateToCopyToGraph.GraphTitleList[i].TitleLines[j].TitleLabelFlag;
                    titleLine.TitleId = templateToCopyToGraph.GraphTitleList[i].TitleLines[j].TitleId;
                    titleLine.TitleCategory = templateToCopyToGraph.GraphTitleList[i].TitleLines[j].TitleCategory;

                    title.titleLines.Add(titleLine);
                }

                graphStruc.graphTitles.Add(title);
            }

            // graphFound and graphId are only read on the assign-as-model path below.
            bool graphFound = false;
            int graphId = graphStruc.GraphId;

            if (assingAsModel)
            {
                //if assigning as model, must save template to the current graph
                graphStruc.Label = GraphsDialogViewModel.ValidateGraphName(graphTemplateName, graphStruc.GraphId);

                // Replaces the case's entry that has the same GraphId with graphStruc. When no
                // entry matches, nothing is persisted or refreshed and the method still returns
                // TemplateCopied.
                for (int i = 0; i < GraphManager.CurrentCaseData.Graphs.Count; i++)
                {
                    if (GraphManager.CurrentCaseData.Graphs[i].GraphId == graphId)
                    {
                        GraphManager.CurrentCaseData.Graphs[i] = graphStruc;
                        graphFound = true;
                        break;
                    }
                }


                if (graphFound)
                {
                    try
                    {
                        // The list is sorted by graph order after the replacement and before
                        // saving, reloading the searchable list and renaming the pane header.
                        GraphManager.CurrentCaseData.Graphs.Sort(new GraphManager.GraphListSortByGraphOrder());


                        // In printing mode the case graphs are not written and IsDirty keeps its
                        // value, but the searchable list and the pane header are still refreshed.
                        if (printingMode == false)
                        {
                            CurrentCaseClass currCase = GraphManager.CurrentCaseData.GetCurrentCaseClassData();

                            if (currCase != null)
                            {
                                // setGraph is the step the error message below calls pushing to
                                // disk; IsDirty is cleared only after it returns.
                                currCase.Graph.setGraph();

                                GraphManager.IsDirty = false;
                            }
                        }


                        SearchableGraphsViewModel.Instance.LoadData();
                        GraphManager.ChangeGraphPaneHeader(GraphManager.ActiveGraph, graphStruc.Label);


                        //make sure graph is still in the graph list
                        graphFound = GraphManager.CurrentCaseData.Graphs.Any(g => g.GraphId == graphId);
                        // If the graph is missing from the list after saving, only an error is
                        // logged, and the result is still TemplateCopied.
                        if (graphFound == false)
                            LogCl.Instance.GraphLogError("error finding saved graph after pushing to disk.");
                    }
                    catch (Exception ex)
                    {
                        // Failures while sorting, saving or refreshing are logged and not
                        // rethrown. The copied settings stay in graphStruc and the call still
                        // reports TemplateCopied.
                        LogCl.Instance.GraphLogError(ex);

                        updatedGraph = graphStruc;
                        return CopyTemplateResult.TemplateCopied;
                    }

                }
                else
                {


                    updatedGraph = graphStruc;
                    return CopyTemplateResult.TemplateCopied;
                }
            }

            updatedGraph = graphStruc;
            return CopyTemplateResult.TemplateCopied;
        }


        /// <summary>
        /// Sorts products by TitlePosition and then by their current ProductOrder, renumbers them 0
        /// to n-1 in that order, and writes the sorted items back into productList slot by slot.
        /// Example: items (P2, order 0), (P1, order 5) and (P1, order 2), where P1 sorts before P2,
        /// end as (P1, 0), (P1, 1), (P2, 2).
        /// </summary>
        private static void UpdateProductOrder(ref phdBaseListCl<GraphProducts.GraphProductData> productList)
        {
            // ToList materializes the sorted sequence, so the in-place writes below cannot change
            // the order being read.
            List<GraphProducts.GraphProductData> updatedList = productList.OrderBy(p => p.TitlePosition).ThenBy(p => p.ProductOrder).ToList();

            for (int i = 0; i < updatedList.Count; i++)
            {
                updatedList[i].ProductOrder = i;
                productList[i] = updatedList[i];
            }

            return;
        }


        /// <summary>
        /// Builds one GraphProductData from a template product and appends it to productList.
        /// GraphProductId is -1 and status is Insert, so every call adds a new row. MinY and MaxY
        /// are copied only when the apply-template button started the copy; otherwise they keep
        /// GraphProductData's defaults.
        /// </summary>
        private static void CopyGraphProductData(
            GraphTemplateProductStruc graphTemplateProductStruc,
            int graphId,
            bool fromApplyTemplateButton,
            int matchingStreamId,
            ref phdBaseListCl<GraphProducts.GraphProductData> productList,
            int completionId = -1)
        {
            GraphProducts.GraphProductData gpd = new GraphProducts.GraphProductData();
            // Convention units come from the current case, only for a positive CorpProductId whose
            // type is not ProductTypeWithoutConventionUnits. With no current case the four unit
            // fields stay at their defaults.
            if (graphTemplateProductStruc.CorpProductId > 0 && graphTemplateProductStruc.ProdType != ProductTypeWithoutConventionUnits)
            {
                CurrentCaseClass currCase = GraphManager.CurrentCaseData.GetCurrentCaseClassData();
                if (currCase != null)
                {
                    CorpConventionUnitStruc results = currCase.fillConventionUnit(graphTemplateProductStruc.CorpProductId);
                    gpd.BaseUnitN = results.NBaseUnitId;
                    gpd.BaseUnitD = results.DBaseUnitId;
                    gpd.UnitsN = results.NUnitId;
                    gpd.UnitsD = results.DUnitId;
                }
            }

            gpd.Status = RecordStatus.Insert;

            gpd.GraphId = graphId;
            gpd.GraphProductId = -1;
            gpd.ProductOrder = graphTemplateProductStruc.ProductOrder;


            // With the default completionId of -1, the template's stored title position is kept
            // along with its ProductOrder.
            if (completionId == -1)
                gpd.TitlePosition = graphTemplateProductStruc.TitlePosition;
            else
            {
                // Otherwise the order comes from the shared static counter, and the product is
                // placed Left until three Left products are already in productList, then Right.
                // Example: with 3 Left products and 1 Right product present, the new product goes
                // Right.
                gpd.ProductOrder = tempProductOrder;
                tempProductOrder++;

                int topPositionCounter = productList.Where(p => p.TitlePosition == TitlePositionEnum.Left).ToList().Count;
                int bottomPositionCounter = productList.Count - topPositionCounter;

                //if there are greater than or equal to 3 products that belong to the TOP group...add this product to the bottom group
                if (topPositionCounter >= 3)
                {
                    gpd.TitlePosition = TitlePositionEnum.Right;
                }
                else
                {
                    gpd.TitlePosition = TitlePositionEnum.Left;
                }
            }


            gpd.CorpProductId = graphTemplateProductStruc.CorpProductId;
            // The template stores these flags as integers, and only 1 maps to true, so 0, 2 or any
            // other value becomes false.
            gpd.GraphHistory = (graphTemplateProductStruc.GraphHistory == 1) ? true : false;
            gpd.GraphForcast = (graphTemplateProductStruc.GraphForcast == 1) ? true : false;
            gpd.GraphEndLabel = (graphTemplateProductStruc.GraphEndLabel == 1) ? true : false;

            gpd.CompletionId = completionId;

            gpd.YAttrib = graphTemplateProductStruc.GYAttrib;

            if (fromApplyTemplateButton)
            {
                gpd.MinY = graphTemplateProductStruc.MinY;
                gpd.MaxY = graphTemplateProductStruc.MaxY;
            }


            gpd.AutoScale = (int)(graphTemplateProductStruc.AutoScale);
            gpd.PlotDaily = (graphTemplateProductStruc.PlotDaily == 1) ? true : false;

            gpd.PlotCum = graphTemplateProductStruc.PlotCum;
            gpd.PlotMethod = (PlotMethodEnum)graphTemplateProductStruc.PlotMethod;

            // Uses the stream id resolved by label in CopyTemplateToGraphStruct, or -1 for no
            // label or "Price", rather than the stream id stored on the template product.
            gpd.CorpStreamId = matchingStreamId;
            gpd.CorpStreamCategoryId = graphTemplateProductStruc.CorpStreamCategoryId;

            // StreamInterest and PlotMethod are plain integer casts, so a stored value outside the
            // enum is carried over unchanged.
            gpd.StreamInterest = (Stream_InterestEnum)graphTemplateProductStruc.StreamInterest;
           
            gpd.NormalizeId = graphTemplateProductStruc.NormalizeId;

            // The final CompletionId is the template's ZoneId, with negative values clamped to 0.
            // Example: ZoneId -1 gives 0 and ZoneId 14 gives 14, whatever completionId was passed
            // in.
            gpd.CompletionId = (graphTemplateProductStruc.ZoneId < 0) ? 0 : graphTemplateProductStruc.ZoneId;

            gpd.ProdLabel = graphTemplateProductStruc.ProductLabel;
            gpd.TypeOf = (Product_TypesEnum)graphTemplateProductStruc.ProdType;


            gpd.StreamLabel = graphTemplateProductStruc.StreamLabel;


            productList.Add(gpd);
        }



        /// <summary>
        /// Saves a graph's settings as a template. A positive graphTemplateId that exists is
        /// updated in place; any other id produces a new record with a sequence-generated id and a
        /// new TemplateVersion. On success graphTemplateId receives the id on the record setById
        /// returns; if setById throws, false is returned and the ref value is left alone.
        /// useGraphStrucProducts chooses the product source: graphStruc.productList matched against
        /// corporate products, or the open graph view model.
        /// </summary>
        public static bool CopyGraphStructToTemplate(GraphStruc graphStruc, string templateNameForInsert, Common.ProtectionLevels protectionLevel, ref int graphTemplateId, bool useGraphStrucProducts = false)
        {
            if (DalTemplate == null)
                return false;



            //get graph template to see if we are adding or updating
            GraphTemplateStruc newTemplateToSave = new GraphTemplateStruc();


            bool addingTemplateRecord = false;

            // Ids of 0 or below always create a template. A positive id that no longer exists also
            // creates one, but under the next sequence id, not the requested one.
            if (graphTemplateId > 0)
            {
                newTemplateToSave.GraphTemplateId = graphTemplateId;
                phdBaseListCl<GraphTemplateStruc> list = DalTemplate.getByPk(newTemplateToSave);


                if (list.Count == 0)
                    addingTemplateRecord = true;
                else
                {
                    addingTemplateRecord = false;
                    newTemplateToSave = list[0];
                }
            }
            else
            {
                addingTemplateRecord = true;
            }


            // A new record takes the next value from the shared sequence generator and a fresh
            // version Guid.
            if (addingTemplateRecord)
            {
                //if adding, update the GraphTemplateId (PK) and TemplateVersion
                newTemplateToSave.GraphTemplateId = DalTemplate.seqGenerator.NextValue;
                newTemplateToSave.TemplateVersion = System.Guid.NewGuid();
            }
            else
            {
                //check to see if TemplateVersion is null AND IS updating an existing template
                //if so, add in Guid
                if (newTemplateToSave.TemplateVersion == System.Guid.Empty)
                    newTemplateToSave.TemplateVersion = System.Guid.NewGuid();
            }



            newTemplateToSave.Protection = protectionLevel;

            
            // Public and Private templates are owned by the current user; any other level, such as
            // All or PRIVARA, gets user 0, which GraphCanBeModified treats as open to every user.
            if (protectionLevel == ProtectionLevels.Public || protectionLevel == ProtectionLevels.Private)
                newTemplateToSave.UserId = CurrentUser.CurrentUserId;
            else
                newTemplateToSave.UserId = 0;


            newTemplateToSave.BackEndColor = graphStruc.BackEndColor;
            newTemplateToSave.BackStartColor = graphStruc.BackStartColor;
            newTemplateToSave.GraphEndColor = graphStruc.GraphEndColor;
            newTemplateToSave.GraphStartColor = graphStruc.GraphStartColor;
            newTemplateToSave.GridColor = graphStruc.GridColor;
            newTemplateToSave.BackAlign = graphStruc.BackAlign;
            newTemplateToSave.BackBitMapId = graphStruc.BackBitMapId;
            newTemplateToSave.BaseUnit = graphStruc.BaseUnit;
            newTemplateToSave.BottomTitleQualifierId = graphStruc.TitleQualifierIdTwo;
            newTemplateToSave.ComPSize = graphStruc.ComPsize;
            newTemplateToSave.ComVSize = graphStruc.ComVsize;
            newTemplateToSave.GraphAlign = graphStruc.GraphAlign;
            newTemplateToSave.GraphBitMapId = graphStruc.GraphBitMapId;
            newTemplateToSave.GraphStyle = graphStruc.GraphStyle;
            newTemplateToSave.GraphType = graphStruc.GraphType;
            newTemplateToSave.IsIpPlot = graphStruc.IsIpPlot;


            //if template is new, use incoming template name
            //if template is old, leave it the same
            //if template was given a new name (this is done elsewhere), use the name
            //if the projected graph Lable (this is what we should always use) is empty, use the template name.
            //if the template name is also empty, well the saving should fail somewhere
            if (addingTemplateRecord)
            {
                // Only a new record takes the caller's name. An existing record keeps its stored
                // Label unless that label is blank, in which case the graph's label fills it just
                // below.
                newTemplateToSave.Label = templateNameForInsert;
                newTemplateToSave.GraphLabel = templateNameForInsert;
            }


            if (string.IsNullOrEmpty(newTemplateToSave.Label) || string.IsNullOrWhiteSpace(newTemplateToSave.Label))
            {
                newTemplateToSave.Label = graphStruc.Label;
                newTemplateToSave.GraphLabel = graphStruc.Label;
            }

            // GraphLabel always ends as the graph's label, whatever the two assignments above set
            // it to.
            newTemplateToSave.GraphLabel = graphStruc.Label;


            newTemplateToSave.Legends = graphStruc.Legends;
            newTemplateToSave.NumberLogCycles = graphStruc.NumLogCycles;
            newTemplateToSave.XLogCycles = graphStruc.XLogCycles;
            newTemplateToSave.PointSize = graphStruc.PointSize;
            newTemplateToSave.RTAxisStyle = graphStruc.RtAxisStyle;
            newTemplateToSave.TitleBlock = graphStruc.TitleBlock;
            newTemplateToSave.TopTitleQualifierId = graphStruc.TitleQualifierIdOne;

            newTemplateToSave.XProd = graphStruc.RCXProd;
            newTemplateToSave.XLogCycles = graphStruc.XLogCycles;

            newTemplateToSave.DailyVolumeIndex = graphStruc.DailyVolumeIndex;
            newTemplateToSave.ReflineCheckedState = graphStruc.ReflineCheckedState;

            // The status decides whether setById treats the header as a new row or a change to the
            // existing one.
            if (addingTemplateRecord)
                newTemplateToSave.Status = RecordStatus.Insert;
            else
                newTemplateToSave.Status = RecordStatus.Change;

            //old template got deleted because the delete in graphtemplate table deleted this table
            //as well as all child rows in this table and the producttable
            //now added checks to see if these children aware still NULL and create new objects/lists to add to

            if (newTemplateToSave.GraphStartEndList == null)
                newTemplateToSave.GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();

            // The start/end list is emptied and refilled from the graph; each entry is given the
            // template's id as ParentId, id 0 and status Insert.
            newTemplateToSave.GraphStartEndList.ClearList();

            for (int i = 0; i < graphStruc.GraphStartEndList.Count; i++)
            {
                GraphStartEndStruc graphStartEnd = graphStruc.GraphStartEndList[i];

                graphStartEnd.ParentId = newTemplateToSave.GraphTemplateId;
                graphStartEnd.Status = RecordStatus.Insert;
                graphStartEnd.GraphStartEndId = 0;

                newTemplateToSave.GraphStartEndList.Add(graphStartEnd);
            }

            if (newTemplateToSave.GraphProductList == null)
                newTemplateToSave.GraphProductList = new phdBaseListCl<GraphTemplateProductStruc>();

            newTemplateToSave.GraphProductList.ClearList();


            // First product source: the graph struct's own products, each matched to a corporate
            // product so the template records a corporate product id for it.
            if (useGraphStrucProducts == true)
            {

                //recording products from contents of graphstruc
                //need to use a combo of test products (corp db)and completions (currcase)
                //that way there is a reference to which test product a completion is assigned to

                if (graphStruc.productList.Count > 0)
                {
                    phdBaseListCl<StreamListStruc> allStreams = GraphUtil.GetAllStreams();
                    // Products are read in ProductOrder sequence, and each kept product gets
                    // ProductOrder equal to the count already added. Template orders therefore run
                    // 0, 1, 2 with no gaps even when some graph products are skipped.
                    List<GraphProducts.GraphProductData> seqProds = graphStruc.productList.OrderBy(p => p.ProductOrder).ToList();

                    // The corporate product list is loaded only when it is null or empty, and is
                    // then reused for every match below.
                    if (CorpProductClass.CorpProductClassInstance.WorkList == null || CorpProductClass.CorpProductClassInstance.WorkList.Count == 0)
                        CorpProductClass.CorpProductClassInstance.getAll();

                    foreach (GraphProducts.GraphProductData gpd in seqProds)
                    {
                        //validate
                        if (string.IsNullOrEmpty(gpd.ProdLabel))
                            continue;

                        StreamListStruc currentStream = null;

                        // A stream lookup happens only when the product has no stream label but a
                        // positive stream category id, and the product is kept only if some
                        // stream's label equals its stream label after SafeTrim. In every other
                        // case a placeholder with Id -1 is used, so the stored CorpStreamId is -1.
                        if (string.IsNullOrEmpty(gpd.StreamLabel) && gpd.CorpStreamCategoryId > 0)
                        {
                            for (int i = 0; i < allStreams.Count(); i++)
                            {
                                if (allStreams[i].Label.SafeTrim() == gpd.StreamLabel.SafeTrim())
                                {
                                    currentStream = allStreams[i];
                                    break;
                                }
                            }


                            //if a stream wasnt found, continue
                            if (currentStream == null)
                                continue;
                        }
                        else
                        {
                            currentStream = new StreamListStruc();
                            currentStream.Id = -1;
                        }

                     
                        CorpProductStruc currentProduct = new CorpProductStruc();
                        bool corpProductsFound = false;

                        for (int i = 0; i < CorpProductClass.CorpProductClassInstance.WorkList.Count; i++)
                        {
                            CorpProductStruc cps = CorpProductClass.CorpProductClassInstance.WorkList[i];
                            if (string.IsNullOrEmpty(cps.Label) == false)
                            {
                                // Corporate labels have spaces replaced by underscores, both sides
                                // are lowercased and passed through SafeTrim, and the product
                                // types must be equal. Example: corporate "Oil Rate" matches graph
                                // label "oil_rate" of the same type. Products with no match are
                                // not added.
                                if (cps.Label.Replace(" ", "_").ToLower().SafeTrim() == gpd.ProdLabel.ToLower().SafeTrim() && cps.TypeOf == gpd.TypeOf)
                                {
                                    currentProduct = cps;
                                    corpProductsFound = true;
                                    break;
                                }
                            }
                        }

                        if (corpProductsFound == true)
                        {
                            GraphTemplateProductStruc graphTemplateProduct = new GraphTemplateProductStruc()
                            {
                                Status = RecordStatus.Insert,
                                GraphTemplateId = newTemplateToSave.GraphTemplateId,
                                ProductOrder = newTemplateToSave.GraphProductList.Count,
                                TitlePosition = gpd.TitlePosition,
                                CorpProductId = currentProduct.CorpProductId,
                                ShowLabel = true,
                                GraphHistory = (gpd.GraphHistory) ? 1 : 0,
                                GraphForcast = (gpd.GraphForcast) ? 1 : 0,
                                GraphEndLabel = (gpd.GraphEndLabel) ? 1 : 0,
                                PlotMethod = (int)(gpd.PlotMethod),
                                ZoneId = gpd.CompletionId,
                                GYAttrib = gpd.YAttrib,
                                MinY = gpd.MinY,
                                MaxY = gpd.MaxY,
                                AutoScale = gpd.AutoScale,
                                PlotDaily = (gpd.PlotDaily) ? 1 : 0,
                                ProdType = (int)(gpd.TypeOf),
                                PlotCum = gpd.PlotCum,
                                CorpStreamId = currentStream.Id,
                                CorpStreamCategoryId = gpd.CorpStreamCategoryId,
                                StreamInterest = (int)(gpd.StreamInterest),
                                NormalizeId = gpd.NormalizeId,
                                ProductLabel = gpd.ProdLabel
                            };

                            // Stream id and category id both -1 mark a price product, which is
                            // stored under the label "Price"; CopyTemplateToGraphStruct turns that
                            // label back into stream id -1.
                            if (gpd.CorpStreamId == -1 && gpd.CorpStreamCategoryId == -1)
                                graphTemplateProduct.StreamLabel = "Price";
                            else
                                graphTemplateProduct.StreamLabel = gpd.StreamLabel;

                            newTemplateToSave.GraphProductList.Add(graphTemplateProduct);
                        }
                    }
                }
            }
            else
            {
                //recording the products from from the current graph's product list that is selectd.
                //either remember the selection...or do not look at the selection and save it all
                //updated to remember the selection.  this code was used before to save the entire list
                int graphId = graphStruc.GraphId;
                // Second product source: the open graph view model with this graph's id. If no
                // such graph is open, the template is saved with an empty product list.
                GraphViewModel currGraph = null;

                if (GraphManager.Graphs != null && GraphManager.Graphs.Count > 0)
                    currGraph = GraphManager.Graphs.FirstOrDefault(g => g.GraphId == graphId);

                if (currGraph != null)
                {
                    foreach (GraphProductViewModel prod in currGraph.Products)
                    {
                        // Reference lines are never written to the template on this path.
                        if (prod.ProductType == Product_TypesEnum.ReferenceLine)
                            continue;
                        

                        // Order and title position are taken from the view model as they are,
                        // without renumbering, unlike the first path.
                        GraphTemplateProductStruc graphTemplateProduct = new GraphTemplateProductStruc()
                        {
                            Status = RecordStatus.Insert,
                            GraphTemplateId = newTemplateToSave.GraphTemplateId,
                            ProductOrder = prod.ProductOrder,
                            TitlePosition = prod.TitlePosition,
                            CorpProductId = prod.ProductId,
                            ShowLabel = true,
                            GraphHistory = (prod.GraphHistory) ? 1 : 0,
                            GraphForcast = (prod.GraphForecast) ? 1 : 0,
                            GraphEndLabel = (prod.GraphEndLabel) ? 1 : 0,
                            PlotMethod = (int)(prod.PlotMethod),
                            ZoneId = prod.CompletionId,
                            GYAttrib = prod.YAttribute,
                            MinY = prod.MinY,
                            MaxY = prod.MaxY,
                            AutoScale = prod.AutoScaleUnits,
                            PlotDaily = (prod.PlotDaily) ? 1 : 0,
                            ProdType = (int)(prod.ProductType),
                            PlotCum = prod.PlotCum,
                            CorpStreamId = prod.StreamId,
                            CorpStreamCategoryId = prod.StreamCategoryId,
                            StreamInterest = (int)(prod.StreamInterest),
                            NormalizeId = prod.NormalizeId,
                            ProductLabel = ProductsFunc.ProductLabel(prod.ProductId)
                        };

                        // "Price" marks a price product, a non-negative stream id is stored as
                        // that stream's name, and any other stream id leaves StreamLabel null.
                        if (prod.StreamId == -1 && prod.StreamCategoryId == -1)
                            graphTemplateProduct.StreamLabel = "Price";
                        else if (prod.StreamId >= 0)
                            graphTemplateProduct.StreamLabel = GraphUtil.GetStreamName(prod.StreamId, false);
                        else
                            graphTemplateProduct.StreamLabel = null;

                        newTemplateToSave.GraphProductList.Add(graphTemplateProduct);
                    }
                }

            }


            if (newTemplateToSave.GraphTitleList == null)
                newTemplateToSave.GraphTitleList = new phdBaseListCl<GraphTemplateTitleStruc>();

            newTemplateToSave.GraphTitleList.ClearList();

            int orderCounter = 0;



            //title change
            //fill newly created title list with base title
            //load this base title at the case or completion level, whichever is latest
            phdBaseListCl<GraphTitleStruc> baseTitles = GraphManager.CurrentCaseData.GetGraphTitlesList(graphStruc.GraphId);

            if (baseTitles.Count == 0)
                baseTitles = graphStruc.graphTitles;


            if (baseTitles != null)
            {
                for (int i = 0; i < baseTitles.Count; i++)
                {
                    GraphTemplateTitleStruc newTitle = new GraphTemplateTitleStruc();
                    // Same negative numbering as in CopyTemplateToGraphStruct (-1, -2, ...); each
                    // title's lines point at it through GraphTemplateTitleId.
                    orderCounter--;
                    newTitle.GraphTemplateTitleId = orderCounter;

                    newTitle.GraphTemplateId = newTemplateToSave.GraphTemplateId;
                    newTitle.Status = RecordStatus.Insert;

                    newTitle.TitlesConfig = baseTitles[i].TitlesConfig;
                    newTitle.TitleType = baseTitles[i].TitleType;
                    newTitle.TitlesTopFreeText = baseTitles[i].TitlesTopFreeText;
                    newTitle.TitlesBottomFreeText = baseTitles[i].TitlesBottomFreeText;
                    newTitle.FontFamily = baseTitles[i].FontFamily;
                    newTitle.FontSize = baseTitles[i].FonstSize;
                    newTitle.FontColor = baseTitles[i].FontColor;


                    if (newTitle.TitleLines == null)
                        newTitle.TitleLines = new phdBaseListCl<GraphTemplateTitleLinesStruc>();
                    else
                        newTitle.TitleLines.ClearList();


                    for (int j = 0; j < baseTitles[i].titleLines.Count; j++)
                    {
                        GraphTemplateTitleLinesStruc newTitleLines = new GraphTemplateTitleLinesStruc()
                        {
                            CorpIdCodeId = baseTitles[i].titleLines[j].CorpIdCodeId,
                            GraphTemplateTitleId = newTitle.GraphTemplateTitleId,
                            TitleLocation = baseTitles[i].titleLines[j].TitleLocation,
                            TitleOrder = baseTitles[i].titleLines[j].TitleOrder,
                            TitleLabelFlag = baseTitles[i].titleLines[j].TitleLabelFlag,
                            TitleId = baseTitles[i].titleLines[j].TitleId,
                            TitleCategory = baseTitles[i].titleLines[j].TitleCategory,
                            Status = RecordStatus.Insert,
                        };

                        newTitle.TitleLines.Add(newTitleLines);
                    }


                    newTemplateToSave.GraphTitleList.Add(newTitle);
                }
            }            

            GraphTemplateStruc getNewId;
            try
            {
                // The record returned by setById supplies the id handed back through
                // graphTemplateId. Any exception makes the method return false.
                getNewId = DalTemplate.setById(newTemplateToSave, false);
            }
            catch
            {
                return false;
            }

            graphTemplateId = getNewId.GraphTemplateId;

            return true;
        }



        /// <summary>
        /// True when the owner id is 0, meaning no owner, or equals the current user's id; any
        /// other owner blocks modification.
        /// </summary>
        public static bool GraphCanBeModified(int userId)
        {
            //modification is allowed.
            //grave will show template may be applied to graph only if the logged in user is the creator of the template
            //...or the graph/template is public

            if (userId == 0 || userId == GraphManager.CurrentUserModel.CurrentUserId)
                return true;

            return false;
        }



        /// <summary>
        /// Requires both a modifiable graph and no applied template, meaning template id 0.
        /// Example: the current user's own graph with template 4 applied gives false.
        /// </summary>
        public static bool GraphCanBeModifiedAndNoTemplateApplied(int userId, int templateId)
        {
            if (!GraphCanBeModified(userId))
                return false;

            if (templateId != 0)
                return false;

            return true;
        }



        //will always allow public or private modification, if template not yet applied
        public static ProtectionLevels GraphProtectionLevel(int userId)
        {
            //if graph has never been assigned a user, default to public view, otherwise private to the creator
            if (userId == 0)
                return ProtectionLevels.All;
            else
                return ProtectionLevels.Private;
        }



        /// <summary>
        /// Lists the levels a template may be widened to: Private may become All or Public, Public
        /// may become All, and All or PRIVARA may not change. Any other value also gives an empty
        /// list.
        /// </summary>
        public static List<Common.ProtectionLevels> CanChangeProtectionLevelToList(Common.ProtectionLevels origProtectionLevel)
        {
            List<Common.ProtectionLevels> levels = new List<ProtectionLevels>(10);

            switch (origProtectionLevel)
            {
                //cannot change protection in template that currently has no protection
                case Common.ProtectionLevels.PRIVARA:
                    break;

                //cannot change protection in template that currently has no protection
                case Common.ProtectionLevels.All:
                    break;

                //can open template to all if current protection is public
                case Common.ProtectionLevels.Public:
                    levels.Add(Common.ProtectionLevels.All);
                    break;

                //can open template to all or make it public if current protection is private
                case Common.ProtectionLevels.Private:
                    levels.Add(Common.ProtectionLevels.All);
                    levels.Add(Common.ProtectionLevels.Public);
                    break;
            }

            return levels;
        }



        /// <summary>
        /// First requires GraphCanBeModified. The graph's level then comes from userId: 0 gives
        /// All, which accepts PRIVARA, All or Public templates, while the current user's own id
        /// gives Private, which accepts only Private templates. Example: the current user's graph
        /// with a Public template gives false.
        /// </summary>
        public static bool CanApplyTemplate(Common.ProtectionLevels graphTemplateProtectionLevel, int userId)
        {
            if (GraphCanBeModified(userId) == false)
                return false;

            ProtectionLevels protectionLevel = GraphTemplateManager.GraphProtectionLevel(userId);

            switch (protectionLevel)
            {
                case ProtectionLevels.PRIVARA:
                case ProtectionLevels.All:
                case ProtectionLevels.Public:

                    if (graphTemplateProtectionLevel == ProtectionLevels.PRIVARA ||
                        graphTemplateProtectionLevel == ProtectionLevels.All ||
                        graphTemplateProtectionLevel == ProtectionLevels.Public)
                        return true;
                    else
                        return false;

                case ProtectionLevels.Private:

                    if (graphTemplateProtectionLevel == ProtectionLevels.Private)
                        return true;
                    else
                        return false;
                 
            }

            return false;
        }



        /// <summary>
        /// PRIVARA templates can never be deleted and All templates can always be deleted. Public
        /// and Private templates can be deleted only by their owner, and any other level gives
        /// false.
        /// </summary>
        public static bool CanDeleteTemplate(int graphTemplateId, Common.ProtectionLevels graphTemplateProtectionLevel, int graphTemplateUserId)
        {
            switch (graphTemplateProtectionLevel)
            {
                case Common.ProtectionLevels.PRIVARA:
                    return false;

                case Common.ProtectionLevels.All:
                    return true;

                case Common.ProtectionLevels.Public:
                case Common.ProtectionLevels.Private:

                    if (GraphManager.CurrentUserModel.CurrentUserId == graphTemplateUserId)
                        return true;
                    else
                        return false;

            }

            return false;
        }


        /// <summary>
        /// First requires GraphCanBeModified. PRIVARA, All and Public templates can then always be
        /// removed from the graph, while a Private template can be removed only by its owner. A
        /// level outside these four falls through to true.
        /// </summary>
        public static bool CanRemoveTemplateFromGraph(Common.ProtectionLevels graphTemplateProtectionLevel, int graphTemplateUserId, int userId)
        {

            
            if (GraphCanBeModified(userId) == false)
                return false;

            switch (graphTemplateProtectionLevel)
            {
                case Common.ProtectionLevels.PRIVARA:
                case Common.ProtectionLevels.All:
                case Common.ProtectionLevels.Public:

                    return true;

                case Common.ProtectionLevels.Private:

                    if (graphTemplateUserId == GraphManager.CurrentUserModel.CurrentUserId)
                        return true;
                    else
                        return false;

            }
                        
            return true;

        }



    }
}
