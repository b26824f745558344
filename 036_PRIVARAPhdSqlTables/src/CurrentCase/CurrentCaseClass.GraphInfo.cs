/*
 * Builds and caches the graph data for the current case: segment lists for a product projection
 * and display records for a product. Segment lists are keyed by scenario, case, product and
 * qualifier. Display records also add zone, stream and type to the key. Requests for the current
 * user's scenario and case are filled from projections and configuration already in memory. Other
 * scenarios, cases and unloaded qualifiers are read through phdAdo, either from the
 * phdGrp.LoadSegments procedure or through GraphProductInfoCl. getGraphProductInfo records each
 * qualifier in QualifiersLoadedList, which getGraphSegmentInfo consults; the save methods write
 * edited records back into the same cached lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// This is a class to house information common to the current case beign worked with.  
    /// </summary>
    public partial class CurrentCaseClass
    {
        #region Graph Information

        /// <summary>
        /// This function calls the function that handles the real work of reading the 
        ///   product projection information from the database.
        ///   It checks "headers" to see if the case, qualifier, product, scenario are already in
        ///   memory.  If it is, the function returns, if it isn't, the function will load it.
        ///   The function builds a "display and edit" type array.
        /// </summary>
        /// <param name="struc">The product display structure holding the case, scenario, product and qualifier to be read</param>
        /// <returns>Returns the list of segment information</returns>
        public phdBaseListCl<GraphSegmentInfoStruc> getGraphSegmentInfo(GraphProductInfoStruc struc)
        {
            DateTime linkDate;
            int ndx, j;
            CaseProductProjectionStruc workProjectionStruc = new CaseProductProjectionStruc();
            phdBaseListCl<GraphSegmentInfoStruc> returnList = null;
            ProjectionChangedStruct key = new ProjectionChangedStruct();
            ModelProjectionStruc workModelProjectionStruc = new ModelProjectionStruc();
            GraphSchedSegmentInfoStruc workSchedSeg = new GraphSchedSegmentInfoStruc();
            GraphSegmentInfoStruc workSegmentInfoStruc = new GraphSegmentInfoStruc();
            // Reflects whether QualifiersLoadedList already holds the qualifier; that list is
            // filled by getGraphProductInfo, so calling it first for a qualifier lets this method
            // build from memory.
            bool qualifierAlreadyLoaded = false;
            // Running cumulative, starting at the projection's BeginCum, that non-deck segments
            // advance one after another.
            double curCum;

            phdBaseListCl<GraphSegmentInfoStruc> bl;
            //initialize the list if it hasn't been
            if (graphSegmentInfoLists == null)
            {
                // The cache is created on first use. It maps a case, scenario, product and
                // qualifier key to the list handed out for it, so later calls return the same list
                // instance that saveGraphSegmentInfo edits.
                graphSegmentInfoLists = new SortedList<ProjectionChangedStruct, phdBaseListCl<GraphSegmentInfoStruc>>();
            }

            // A non-zero stream, any interest other than gross, or a test production type gets a
            // fresh empty list that is not cached, so these views never show or store segments.
            if (struc.CorpStreamId != 0 || struc.StreamInterest != Stream_InterestEnum.Int_Gross ||
                struc.ProdType == GraphProdTypeEnum.Test)
            {
                bl = new phdBaseListCl<GraphSegmentInfoStruc>();
                return bl;
            }

            // Cash-formula products carry no projection segments. An empty list is cached under
            // the key on the first request and the same list is returned afterwards, so later
            // saves can find it.
            if (struc.IsCashFormula)
            {
                key.CasecaseId = struc.CaseCaseId;
                key.CorpScenarioId = struc.CorpScenarioId;
                key.CorpProductId = struc.CorpProductId;
                key.QualifierId = struc.QualifierId;
                ndx = graphSegmentInfoLists.Keys.IndexOf(key);
                if (ndx < 0)
                {
                    bl = new phdBaseListCl<GraphSegmentInfoStruc>();
                    graphSegmentInfoLists.Add(key, bl);
                    return bl;
                }
                return graphSegmentInfoLists.Values[ndx];
            }

            // The key is filled here for the general path, using the same four ids as the
            // cash-formula lookup.
            key.CasecaseId = struc.CaseCaseId;
            key.CorpScenarioId = struc.CorpScenarioId;
            key.CorpProductId = struc.CorpProductId;
            key.QualifierId = struc.QualifierId;

            //if it is in the list, leave.
            if (QualifiersLoadedList.BinarySearch(struc.QualifierId) >= 0) qualifierAlreadyLoaded = true;

            //look to see if we've already edited this case's qualifier and product
            ndx = graphSegmentInfoLists.Keys.IndexOf(key);
            // if we have already got this, we're finished
            if (ndx >= 0)
            {
                // Cache hit: the list built or read earlier is returned as is, without checking
                // the projection again.
                returnList = graphSegmentInfoLists.Values[ndx];
            }
            else
            {
                //If the case is not = the current user's case or if if the scenario is not  = the cu, re-read the segment to get the 
                //  eventing set up
                if (struc.CorpScenarioId != currentUser.ScenarioId || struc.CaseCaseId != CaseCaseId ||
                    (struc.QualifierId != 0 && !qualifierAlreadyLoaded))
                {
                    // Another scenario or case, or a non-zero qualifier not yet recorded, goes to
                    // the database. The read passes only the projection id from the struc; its
                    // scenario and case parameters come from currentUser.
                    returnList = readNewSegment(ref struc);
                }
                else
                {
                    //now build the display
                    workProjectionStruc.CaseProjectionQualifierId = struc.CaseProjectionQualifierId;
                    // Finds the product's projection in the first case projection by qualifier id
                    // and product id. BinarySearch relies on productProjectionList being kept
                    // sorted on the comparison these fields feed.
                    workProjectionStruc.ProductId = struc.CorpProductId;
                    ndx = caseProjections[0].productProjectionList.BinarySearch(workProjectionStruc);
                    //if for whatever reason this is not there
                    if (ndx < 0 || caseProjections[0].productProjectionList.Count < 1)
                    {
                        // When the projection is missing, this falls back like the cash-formula
                        // path: an empty list is cached so later lookups and saves share it.
                        key.CasecaseId = struc.CaseCaseId;
                        key.CorpScenarioId = struc.CorpScenarioId;
                        key.CorpProductId = struc.CorpProductId;
                        key.QualifierId = struc.QualifierId;
                        ndx = graphSegmentInfoLists.Keys.IndexOf(key);
                        if (ndx < 0)
                        {
                            bl = new phdBaseListCl<GraphSegmentInfoStruc>();
                            graphSegmentInfoLists.Add(key, bl);
                            return bl;
                        }
                        return graphSegmentInfoLists.Values[ndx];
                    }

                    // Only the first model projection of the matched product projection is turned
                    // into segments.
                    workModelProjectionStruc = caseProjections[0].productProjectionList[ndx].modelProjections[0];
                    workSegmentInfoStruc.CorpProductId = struc.CorpProductId;
                    workSegmentInfoStruc.CaseProjectionQualifierId = struc.CaseProjectionQualifierId;
                    workSegmentInfoStruc.CorpQualifierId = struc.QualifierId;
                    // A ParentEcl later than year 1799 counts as a real date, so segments chain
                    // from it and are flagged as a recompletion. An unset DateTime such as
                    // MinValue (year 1) falls back to the projection's start link date.
                    if (struc.ParentEcl.Year > 1799)
                    {
                        linkDate = struc.ParentEcl;
                        workSegmentInfoStruc.IsRecompletion = true;
                    }
                    else
                    {
                        linkDate = workModelProjectionStruc.StartDate.LinkDate;
                        workSegmentInfoStruc.IsRecompletion = false;
                    }
                    curCum = workModelProjectionStruc.BeginCum;

                    for (int segNdx = 0; segNdx < workModelProjectionStruc.ProjSegmentList.Count; segNdx++)
                    {
                        workSegmentInfoStruc.ModelProjectionId = workModelProjectionStruc.ModelProjectionId;
                        workSegmentInfoStruc.Label = workModelProjectionStruc.Label;
                        workSegmentInfoStruc.IsPublished = workModelProjectionStruc.IsPublished;
                        // A CumXProductId of zero or less is replaced by the case's MajorPhaseId.
                        if (workModelProjectionStruc.CumXProductId <= 0)
                        {
                            workSegmentInfoStruc.CumXProductId = MajorPhaseId;
                        }
                        else
                        {
                            workSegmentInfoStruc.CumXProductId = workModelProjectionStruc.CumXProductId;
                        }

                        // Segments numbered above zero start where the previous one ended. Segment
                        // 0 starts at the parent date or the projection start, and only it
                        // receives the start link-date record.
                        if (workModelProjectionStruc.ProjSegmentList[segNdx].Segment > 0)
                        {
                            workSegmentInfoStruc.SegmentDate = linkDate;
                        }
                        else
                        {
                            if (struc.ParentEcl.Year > 1799)
                            {
                                workSegmentInfoStruc.SegmentDate = struc.ParentEcl;
                            }
                            else
                            {
                                workSegmentInfoStruc.SegmentDate = workModelProjectionStruc.StartDate.LinkDate;
                            }

                            workSegmentInfoStruc.linkDate = workModelProjectionStruc.StartDate;
                        }

                        workSegmentInfoStruc.TypeCurve =
                            (Projection_TypesEnum) workModelProjectionStruc.ProjSegmentList[segNdx].ProjectionType;
                        // Deck segments take their begin and end cumulative straight from Qi and
                        // Qf and leave curCum alone. Other segments chain: BeginCum 1000 with
                        // segment cums 200 and 300 gives 1000 to 1200, then 1200 to 1500.
                        if (workSegmentInfoStruc.TypeCurve == Projection_TypesEnum.Proj_DeckProjection)
                        {
                            workSegmentInfoStruc.BegCum = workModelProjectionStruc.ProjSegmentList[segNdx].Qi;
                            workSegmentInfoStruc.EndCum = workModelProjectionStruc.ProjSegmentList[segNdx].Qf;
                        }
                        else
                        {
                            workSegmentInfoStruc.BegCum = curCum;
                            workSegmentInfoStruc.EndCum = curCum + workModelProjectionStruc.ProjSegmentList[segNdx].SegmentCum;
                            curCum = workSegmentInfoStruc.EndCum;
                        }

                        if (workSegmentInfoStruc.TypeCurve == Projection_TypesEnum.Proj_DeckProjection)
                        {
                            // SegmentLength counts months for deck segments and seconds otherwise.
                            // For example, a 1 January start with 2,678,400 seconds (31 days) ends
                            // on 1 February.
                            workSegmentInfoStruc.SegmentEnd = linkDate.AddMonths((int)
                                workModelProjectionStruc.ProjSegmentList[segNdx].SegmentLength);
                        }
                        else
                        {
                            workSegmentInfoStruc.SegmentEnd = linkDate.AddSeconds(workModelProjectionStruc.ProjSegmentList[segNdx].SegmentLength);
                        }

                        // The end just computed becomes the next segment's start before any deck
                        // extension below, so that extension does not shift later segments.
                        linkDate = workSegmentInfoStruc.SegmentEnd;
                        if (workSegmentInfoStruc.TypeCurve == Projection_TypesEnum.Proj_DeckProjection)
                        {
                            //load the deck
                            workSegmentInfoStruc.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
                            if (workModelProjectionStruc.ProjSegmentList[segNdx].DeckProjectionList != null)
                            {
                                for (j = 0; j < workModelProjectionStruc.ProjSegmentList[segNdx].DeckProjectionList.Count; j++)
                                {
                                    GraphSegmentDeckStruc workDeckSegStruc = new GraphSegmentDeckStruc();
                                    workDeckSegStruc.MonthOffset =
                                        workModelProjectionStruc.ProjSegmentList[segNdx].DeckProjectionList[j].MonthOffset;
                                    if (workDeckSegStruc.MonthOffset <= 0)
                                    {
                                        // A deck entry with a month offset of zero or less pushes
                                        // this segment's end out by MaxEcoYears times 12 months;
                                        // 50 years adds 600 months. Each such entry adds the span
                                        // again.
                                        workSegmentInfoStruc.SegmentEnd = workSegmentInfoStruc.SegmentEnd.AddMonths(instance.MaxEcoYears * 12);
                                    }
                                    workDeckSegStruc.DeckValue =
                                        workModelProjectionStruc.ProjSegmentList[segNdx].DeckProjectionList[j].DeckValue;
                                    workDeckSegStruc.ProjectionSegId = workModelProjectionStruc.ProjSegmentList[segNdx].DeckProjectionList[j].ProjectionSegId;
                                    workDeckSegStruc.Segment = workModelProjectionStruc.ProjSegmentList[segNdx].DeckProjectionList[j].Segment;
                                    workDeckSegStruc.DeckSegId = workModelProjectionStruc.ProjSegmentList[segNdx].DeckProjectionList[j].DeckSegId;
                                    // Copied deck entries are marked Clean so only later edits
                                    // register as changes.
                                    workDeckSegStruc.Status = RecordStatus.Clean;
                                    workSegmentInfoStruc.DeckProjectionList.Add(workDeckSegStruc);
                                }
                            }
                        }
                        workSegmentInfoStruc.Q_Beg = workModelProjectionStruc.ProjSegmentList[segNdx].Qi;
                        workSegmentInfoStruc.Q_End = workModelProjectionStruc.ProjSegmentList[segNdx].Qf;

                        workSegmentInfoStruc.Decline = workModelProjectionStruc.ProjSegmentList[segNdx].Decline;
                        workSegmentInfoStruc.DeclineType =
                            workModelProjectionStruc.ProjSegmentList[segNdx].DeclineType;
                        workSegmentInfoStruc.DeclMin = workModelProjectionStruc.ProjSegmentList[segNdx].DMin;
                        workSegmentInfoStruc.SolveFor =
                            workModelProjectionStruc.ProjSegmentList[segNdx].SolveFor;
                        workSegmentInfoStruc.BFactor =
                            workModelProjectionStruc.ProjSegmentList[segNdx].BFactor;
                        workSegmentInfoStruc.ModelProjectionId = workModelProjectionStruc.ModelProjectionId;
                        workSegmentInfoStruc.SegId = workModelProjectionStruc.ProjSegmentList[segNdx].ModelProjSegmentId;
                        workSegmentInfoStruc.SegNdx = workModelProjectionStruc.ProjSegmentList[segNdx].Segment;

                        // Scheduled values are dated from this segment's start: ProdDate is
                        // SegmentDate plus MonthOffset months, so offset 3 on a 1 January start
                        // gives 1 April.
                        workSegmentInfoStruc.SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>();
                        for (j = 0; j < workModelProjectionStruc.ProjSegmentList[segNdx].ModelProjSchedSegmentList.Count; j++)
                        {
                            workSchedSeg.MonthOffset = workModelProjectionStruc.ProjSegmentList[segNdx].ModelProjSchedSegmentList[j].MonthOffset;
                            workSchedSeg.ProductValue = workModelProjectionStruc.ProjSegmentList[segNdx].ModelProjSchedSegmentList[j].ProductValue;
                            workSchedSeg.ProdDate = workSegmentInfoStruc.SegmentDate.AddMonths(workSchedSeg.MonthOffset);
                            workSchedSeg.SchedSegId = workModelProjectionStruc.ProjSegmentList[segNdx].ModelProjSchedSegmentList[j].ModelProjSchedSegmentId;
                            workSchedSeg.ProjectionSegId = workModelProjectionStruc.ProjSegmentList[segNdx].ModelProjSchedSegmentList[j].ModelProjSegmentId;
                            workSchedSeg.Status = RecordStatus.Clean;
                            workSegmentInfoStruc.SchedSegList.AddFromRead(workSchedSeg);
                        }
                        // The result list is created only when the first segment is added. A
                        // projection with no segments leaves returnList null, and that null is
                        // what gets cached and returned.
                        if (returnList == null)
                        {
                            returnList = new phdBaseListCl<GraphSegmentInfoStruc>();
                        }
                        returnList.AddFromRead(workSegmentInfoStruc);
                        workSegmentInfoStruc.IsInList = true;
                    }
                }

                // This is reached only when the key was not found, so Add does not collide.
                // Whichever list came from the database or from memory is cached under the key.
                graphSegmentInfoLists.Add(key, returnList);
            }

            return returnList;
        }

        /// <summary>
        /// This function will read new projections/segements from the database
        ///   Requires that GraphProductInfoStruc has the fields MaxFormDate and MinFormDAte
        ///   include in it
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        private phdBaseListCl<GraphSegmentInfoStruc> readNewSegment(ref GraphProductInfoStruc struc)
        {
            // Only ModelsProjectionId is passed on; the form-date fields named above are not read
            // here.
            return readNewSegment(struc.ModelsProjectionId);
        }

        /// <summary>
        /// This function will read new projections/segments from the database
        /// </summary>
        /// <param name="modelProjectionId">Model Projection ID to read</param>
        /// <returns>A list of GraphSegmentInfoStruc for that modelprojection ID</returns>
        public phdBaseListCl<GraphSegmentInfoStruc> readNewSegment(int modelProjectionId)
        {
            phdBaseListCl<GraphSegmentInfoStruc> retList = new phdBaseListCl<GraphSegmentInfoStruc>();
            bool newConnection = false;

            // Parameters are cleared first because every query in this class shares phdAdo. The
            // procedure receives the projection id together with the current user's scenario and
            // case.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<Int32>("inModelProjectionId", modelProjectionId);
            phdAdo.AddInputParameter<Int32>("inScenId", currentUser.ScenarioId);
            phdAdo.AddInputParameter<Int32>("inCaseId", currentUser.CurrentCaseId);


            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "phdGrp.LoadSegments";
            try
            {
                // The connection is opened only if it is not already open. Through newConnection,
                // it is closed only by the call that opened it, so a caller already holding an
                // open connection keeps it.
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    newConnection = true;
                }

                phdAdo.ExecuteReader();
                // readModelProjections consumes the result set row by row from the reader that
                // ExecuteReader leaves on phdAdo.
                retList = readModelProjections();
            }
            catch (Exception ex)
            {
                // A failure is rethrown as a plain Exception carrying only the original message;
                // the finally block still closes a connection opened here.
                throw new Exception(ex.Message);
            }
            finally
            {
                if(newConnection){phdAdo.closeConnection();}
            }
            return retList;
        }

        private void readSchedProjectionSeg(ref phdBaseListCl<GraphSegmentInfoStruc> gsList)
        {
            // For each segment in the list, runs one text query for its scheduled rows keyed by
            // SegId. Rows are appended, ordered by MonthOffset, to that segment's SchedSegList, so
            // every entry must already have that list.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<Int32>("inModelProjSegId", 0);
            phdAdo.CmdType = CommandType.Text;
            phdAdo.CmdText = @"select mpSch.ModelProjSegmentId, mpSch.ModelProjSchedSegmentId, 
         mpSch.MonthOffset, mpSch.ProductValue
      from Model.ProjSchedSegment mpSch
      where (mpSch.ModelProjSegmentId = @inModelProjSegId)
      order by mpSch.ModelProjSegmentId, mpSch.MonthOffset";
            GraphSchedSegmentInfoStruc schedSegmentStruc;
            for (int i = 0; i < gsList.Count; i++)
            {
                phdAdo.clearParameters();
                // The parameter is set per segment so one command text serves every iteration.
                phdAdo.SetInputParameter<Int32>("inModelProjSegId", gsList[i].SegId);
                phdAdo.ExecuteReader();
                while (phdAdo.Read())
                {
                    schedSegmentStruc = new GraphSchedSegmentInfoStruc();
                    schedSegmentStruc.SchedSegId = phdAdo.GetInt32(1);
                    schedSegmentStruc.ProjectionSegId = phdAdo.GetInt32(0);
                    schedSegmentStruc.MonthOffset = phdAdo.GetInt32(2);
                    schedSegmentStruc.ProductValue = phdAdo.GetDouble(3);
                    // Each scheduled row is tagged with its parent's SegNdx, which the query
                    // itself does not return.
                    schedSegmentStruc.Segment = gsList[i].SegNdx;
                    gsList[i].SchedSegList.AddFromRead(schedSegmentStruc);
                }
            }
        }

        private phdBaseListCl<GraphSegmentInfoStruc> readModelProjections()
        {
            // Reads the joined result of phdGrp.LoadSegments. Columns 0 to 23 describe a segment
            // and its link date, 24 to 28 an optional deck entry, and 29 to 32 an optional
            // scheduled entry, so one segment can span several rows.
            bool canRead = false;
            int modelProjIndex;
            int thisModelProjId = -1;
            DateTime startingDate = DateTime.Now;
            phdBaseListCl<GraphSegmentInfoStruc> tempList = new phdBaseListCl<GraphSegmentInfoStruc>();
            GraphSegmentInfoStruc workSegInfo = new GraphSegmentInfoStruc();
            canRead = phdAdo.Read();
            if (canRead)
            {
                // The first row's column 5 date seeds the date chain; each later segment starts at
                // the previous segment's end.
                startingDate = phdAdo.GetDateTime(5);
            }

            while (canRead)
            {
                modelProjIndex = phdAdo.GetInt32(16);
                // A change in column 16 from the previous row starts a new segment entry. Rows
                // repeating the same value only add their deck and scheduled children to the
                // current entry.
                if (modelProjIndex != thisModelProjId)
                {
                    workSegInfo.SegNdx = phdAdo.GetInt32(0);
                    // Segment 0 takes its start from column 5, but its end is the seed date plus
                    // column 6 seconds. Later segments start at the previous end: a 1 March start
                    // plus 2,592,000 seconds (30 days) ends on 31 March, where the next begins.
                    if (workSegInfo.SegNdx == 0)
                    {
                        workSegInfo.SegmentDate = phdAdo.GetDateTime(5);
                        workSegInfo.SegmentEnd = startingDate.AddSeconds(phdAdo.GetInt64(6));
                    }
                    else
                    {
                        workSegInfo.SegmentDate = startingDate;
                        workSegInfo.SegmentEnd = workSegInfo.SegmentDate.AddSeconds(phdAdo.GetInt64(6));
                    }
                    startingDate = workSegInfo.SegmentEnd;
                    workSegInfo.Label = phdAdo.GetString(1);
                    workSegInfo.IsPublished = phdAdo.GetBoolean(2);
                    workSegInfo.CumXProductId = phdAdo.GetInt32(3);
                    workSegInfo.TypeCurve = (Projection_TypesEnum)phdAdo.GetInt32(4);
                    workSegInfo.Q_Beg = phdAdo.GetDouble(7);
                    workSegInfo.Q_End = phdAdo.GetDouble(8);
                    workSegInfo.Decline = phdAdo.GetDouble(9);
                    workSegInfo.DeclMin = phdAdo.GetDouble(10);
                    workSegInfo.BegCum = phdAdo.GetDouble(11);
                    workSegInfo.EndCum = phdAdo.GetDouble(12);
                    workSegInfo.BFactor = phdAdo.GetDouble(13);
                    workSegInfo.SolveFor = phdAdo.GetInt32(14);
                    workSegInfo.ModelProjectionId = phdAdo.GetInt32(15);
                    workSegInfo.SegId = phdAdo.GetInt32(16);
                    // A fresh link-date record is built per segment from columns 17 to 23, with
                    // its date set to the segment's start.
                    workSegInfo.linkDate = new CorpLinkDateStruc();
                    workSegInfo.linkDate.LinkDateId = phdAdo.GetInt32(17);
                    workSegInfo.linkDate.LinkDate = workSegInfo.SegmentDate;
                    workSegInfo.linkDate.CaseCaseId = phdAdo.GetInt32(18);
                    workSegInfo.linkDate.LinkType = (Link_DatesEnum)phdAdo.GetInt32(19);
                    workSegInfo.linkDate.Offset = phdAdo.GetInt32(20);
                    workSegInfo.linkDate.ProductId = phdAdo.GetInt32(21);
                    workSegInfo.linkDate.LinkSegment = phdAdo.GetInt32(22);
                    workSegInfo.linkDate.CumVal = phdAdo.GetDouble(23);
                    // Child lists are created new for each segment entry, so deck and scheduled
                    // rows attach to the segment they were joined with.
                    workSegInfo.SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>();
                    workSegInfo.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
                    thisModelProjId = modelProjIndex;
                    tempList.AddFromRead(workSegInfo);
                }
                GraphSegmentDeckStruc deckTypeStruc = ReadDeckTypeSegments();
                // The child columns are read on every row; an id of zero or less means no child
                // was joined, so it is skipped rather than added.
                if (deckTypeStruc.DeckSegId > 0)
                {
                    workSegInfo.DeckProjectionList.Add(deckTypeStruc);
                }
                GraphSchedSegmentInfoStruc schedStruc = readSchedTypeSegments(workSegInfo.SegmentDate);
                if (schedStruc.SchedSegId > 0)
                {
                    workSegInfo.SchedSegList.AddFromRead(schedStruc);
                }

                canRead = phdAdo.Read();
            }
            return tempList;
        }

        private GraphSchedSegmentInfoStruc readSchedTypeSegments(DateTime SegmentDate)
        {
            // Maps columns 29 to 32 of the current row to a scheduled entry dated SegmentDate plus
            // MonthOffset months; the caller drops it when its id is not positive.
            GraphSchedSegmentInfoStruc schedSegStruc = new GraphSchedSegmentInfoStruc();

            schedSegStruc.SchedSegId = phdAdo.GetInt32(29);
            schedSegStruc.ProjectionSegId = phdAdo.GetInt32(30);
            schedSegStruc.MonthOffset = phdAdo.GetInt32(31);
            schedSegStruc.ProductValue = phdAdo.GetDouble(32);
            schedSegStruc.ProdDate = SegmentDate.AddMonths(schedSegStruc.MonthOffset);

            return schedSegStruc;
        }

        private GraphSegmentDeckStruc ReadDeckTypeSegments()
        {
            // Maps columns 24 to 28 of the current row to a deck entry; the caller keeps it only
            // when DeckSegId is positive.
            GraphSegmentDeckStruc deckSegStruc = new GraphSegmentDeckStruc()
            {
                DeckSegId = phdAdo.GetInt32(24),
                ProjectionSegId = phdAdo.GetInt32(25),
                Segment = phdAdo.GetInt32(26),
                MonthOffset = phdAdo.GetInt32(27),
                DeckValue = phdAdo.GetDouble(28)
            };

            return deckSegStruc;
        }

        private void fillSegmentInfoStruc(ref GraphSegmentInfoStruc segStruc, int projIndex)
        {
            // Copies the projection-level fields of modelProjections at projIndex into a segment
            // record; projIndex must be a valid index into that list.
            segStruc.ModelProjectionId = modelProjections[projIndex].ModelProjectionId;
            segStruc.Label = modelProjections[projIndex].Label;
            segStruc.IsPublished = modelProjections[projIndex].IsPublished;
            segStruc.BegCum = modelProjections[projIndex].BeginCum;
            segStruc.CumXProductId = modelProjections[projIndex].CumXProductId;
        }
        /// <summary>
        /// Use this to turn events on
        /// </summary>
        public void SetSegmentEventsOn()
        {
            // Passes false because the shared worker takes true to mean events off.
            SetSegmentEventsOffOn(false);
        }
        /// <summary>
        /// Use this to turn events off
        /// </summary>
        public void SetSegmentEventsOff()
        {
            // Passes true, which the worker stores as ChangeEventsOff on every cached segment
            // list.
            SetSegmentEventsOffOn(true);
        }
        /// <summary>
        /// This sets the event chaning mechanism on or off for the child classes that are changeable
        /// </summary>
        /// <param name="onOff">This is true if events are to be turned off, otherwise false</param>
        protected void SetSegmentEventsOffOn(bool onOff)
        {
            // Applies the flag to each cached segment list. With no cache yet nothing happens, and
            // lists created later keep their own setting.
            if (graphSegmentInfoLists != null)
            {
                for (int i = 0; i < graphSegmentInfoLists.Values.Count; i++)
                {
                    graphSegmentInfoLists.Values[i].ChangeEventsOff = onOff;
                }
            }
        }

        /// <summary>
        /// Set all graph information lists to recalculate
        /// </summary>
        public void SetNeedsUpdateTrue()
        {
            // Returns early when no current segment list has been selected or there is no graph
            // product map.
            if (graphSegmentInfoList == null) return;
            if (graphProductInfoCl == null || graphProductInfoCl.graphProductInfoLists == null) return;

            GraphProductKey key;
            GraphProductInfoStruc graphStruc = new GraphProductInfoStruc();
            for (int i = 0; i < graphProductInfoCl.graphProductInfoLists.Count; i++)
            {
                key = graphProductInfoCl.graphProductInfoLists.Keys[i];
                graphStruc = graphProductInfoCl.graphProductInfoLists.Values[i];
                // Each stored record is flagged, then removed and re-added under its own key, so
                // the record kept in the map carries the flag.
                graphStruc.NeedsUpdate = true;
                graphProductInfoCl.graphProductInfoLists.Remove(key);
                graphProductInfoCl.graphProductInfoLists.Add(key, graphStruc);
            }
        }
        /// <summary>
        /// This is a function to update only the product display part of the graphSegmentInfo list
        /// </summary>
        public void UpdateCorpGraphProductDisplayData()
        {
            // Uses the same guards as SetNeedsUpdateTrue; only records that GraphProductInfoCl
            // reports as changed are written back.
            if (graphSegmentInfoList == null) return;
            if (graphProductInfoCl == null || graphProductInfoCl.graphProductInfoLists == null) return;

            GraphProductKey key;
            GraphProductInfoStruc graphStruc = new GraphProductInfoStruc();
            for (int i = 0; i < graphProductInfoCl.graphProductInfoLists.Count; i++)
            {
                key = graphProductInfoCl.graphProductInfoLists.Keys[i];
                graphStruc = graphProductInfoCl.graphProductInfoLists.Values[i];
                // UpdateCorpProductDisplayInfo edits graphStruc through ref and returns whether
                // anything changed; unchanged records stay untouched.
                if (graphProductInfoCl.UpdateCorpProductDisplayInfo(ref graphStruc))
                {
                    graphProductInfoCl.graphProductInfoLists.Remove(key);
                    graphProductInfoCl.graphProductInfoLists.Add(key, graphStruc);
                }
            }
        }

        /// <summary>
        /// Saves Graph Segment Information to the internal collection assuming the proper
        ///     Scenario id, Case id, are there, combined with the input struc
        /// </summary>
        /// <param name="pcStruc">Scenario, Case, Product are passed to build an edit record</param>
        /// <param name="struc">The modified information record</param>
        public void saveGraphSegmentInfo(ProjectionChangedStruct pcStruc, GraphSegmentInfoStruc struc)
        {
            // Scenario, case and product ids must be positive; the qualifier id is not checked, so
            // zero is accepted.
            if (pcStruc.CorpScenarioId <= 0)
            {
                throw new Exception("Invalid Scenario ID used to save a Segment Information Record.");
            }
            if (pcStruc.CasecaseId <= 0)
            {
                throw new Exception("Invalid Case ID used to save a Segment Information Record.");
            }
            if (pcStruc.CorpProductId <= 0)
            {
                throw new Exception("Invalid Product ID used to save a Segment Information Record.");
            }

            // The key must equal one used by getGraphSegmentInfo. An unknown key, or a segment not
            // found in its list, is ignored without error.
            int index = graphSegmentInfoLists.Keys.IndexOf(pcStruc);

            if (index >= 0)
            {
                // The matched list becomes graphSegmentInfoList, which SetNeedsUpdateTrue and
                // UpdateCorpGraphProductDisplayData test before doing anything.
                graphSegmentInfoList = graphSegmentInfoLists.Values[index];
                // BinarySearch relies on the cached list staying sorted on the segment comparison;
                // a matching record is replaced in place.
                index = graphSegmentInfoList.BinarySearch(struc);
                if (index >= 0)
                {
                    graphSegmentInfoList[index] = struc;
                }
            }
        }

        private void readDateEndSegment(ref GraphProductInfoStruc struc)
        {
            // Adds the summed SegmentLength of every segment in the projection, in seconds, to
            // MaxFormDate; three segments of 86,400 seconds move it forward three days.
            string cmdText = @"select SUM(SegmentLength) 
     from Model.ProjSegment mps
     where mps.ModelProjectionId = @inModelProjId;";

            phdAdo.clearParameters();
            phdAdo.AddInputParameter<Int32>("inModelProjId", struc.ModelsProjectionId);
            Int64 lengthSecs = phdAdo.ExecuterScalar<Int64>(cmdText, CommandType.Text);
            struc.MaxFormDate = struc.MaxFormDate.AddSeconds(lengthSecs);
        }

        /// <summary>
        /// Gets the convention unit for this product
        /// </summary>
        /// <param name="CorpProductId">Corp. Product Id to return a convention unit for</param>
        /// <returns></returns>
        public CorpConventionUnitStruc fillConventionUnit(int CorpProductId)
        {
            // The lookup key pairs the product with the case convention taken from the first entry
            // of CaseGenInfo.WorkList; an empty conventionUnitsList throws before any lookup.
            if (conventionUnitsList.Count <= 0) throw new Exception("Convention Units for this case have not been loaded.");
            CorpConventionUnitStruc conventionStruc = new CorpConventionUnitStruc();
            conventionStruc.CorpProductId = CorpProductId;
            conventionStruc.CorpConventionId = CaseGenInfo.WorkList[0].CorpConventionId;
            conventionStruc = conventionUnitsList[conventionStruc];
            return conventionStruc;
        }

        /// <summary>
        /// This fills the Convention fields for the graph graph product presentation structure
        /// </summary>
        /// <param name="workStruc">The structure to fill</param>
        /// <param name="CorpProductId">The CorpProductId used to locate the convention record to be mapped to</param>
        private void fillConventionUnit(ref GraphProductInfoStruc workStruc, int CorpProductId)
        {
            // Cash-formula products skip the convention lookup: both unit ids become -1 with two
            // decimal places, and the base unit fields keep whatever they held.
            if (workStruc.IsCashFormula)
            {
                workStruc.UnitsN = -1;
                workStruc.UnitsD = -1;
                workStruc.DecimalPoints = 2;
                return;
            }

            // IsCashFormula must already be set when this runs, which is why callers run
            // fillCorpProduct first.
            if (conventionUnitsList.Count <= 0) throw new Exception("Convention Units for this case have not been loaded.");

            CorpConventionUnitStruc conventionStruc = new CorpConventionUnitStruc();
            conventionStruc.CorpProductId = CorpProductId;
            conventionStruc.CorpConventionId = CaseGenInfo.WorkList[0].CorpConventionId;
            // Numerator and denominator units, their base units and display decimals come from the
            // convention record matched by product and case convention.
            conventionStruc = conventionUnitsList[conventionStruc];
            workStruc.UnitsN = conventionStruc.NUnitId;
            workStruc.UnitsD = conventionStruc.DUnitId;
            workStruc.BaseUnitsD = conventionStruc.DBaseUnitId;
            workStruc.BaseUnitsN = conventionStruc.NBaseUnitId;
            workStruc.DecimalPoints = conventionStruc.DisplayDecPlaces;
        }

        /// <summary>
        /// This fills the product type of the product
        /// </summary>
        /// <param name="workStruc">The structure to fill</param>
        /// <param name="corpProductId">The CorpProductId used to locate the convention record to be mapped to</param>
        private bool fillCorpProduct(ref GraphProductInfoStruc workStruc, int corpProductId)
        {
            // Every path that returns gives true; failure shows only as the exception below. When
            // corpProducts is empty, nothing is filled at all.
            bool retVal = true;
            bool badProdId = false;

            if (corpProducts.Count > 0)
            {
                CorpProductStruc corpProductStruc = new CorpProductStruc();
                corpProductStruc.CorpProductId = corpProductId;
                try
                {
                    // A failed lookup triggers one reload through getAll and a second lookup. If
                    // that also fails, the error is thrown with the original as inner exception.
                    corpProductStruc = corpProducts.WorkList[corpProductStruc];
                }
                catch (Exception)
                {
                    badProdId = true;
                }
                if (badProdId)
                {
                    try
                    {
                        corpProducts.getAll();
                        corpProductStruc = corpProducts.WorkList[corpProductStruc];
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("The requested product was not found in the list of Corp. Product.", ex);
                    }
                }

                // Cash products are flagged as cash formulas, which later sends fillConventionUnit
                // and getGraphSegmentInfo down their cash paths.
                workStruc.IsCashFormula = false;
                if (corpProductStruc.TypeOf == Product_TypesEnum.Cash)
                {
                    workStruc.IsCashFormula = true;
                }

                // Each '#' in the label is shown as '/', so a label "A#B" displays as "A/B".
                workStruc.ProductLabel = corpProductStruc.Label.Replace('#', '/');
                workStruc.ProductType = corpProductStruc.TypeOf;

            }
            return retVal;
        }

        /// <summary>
        /// This saves the graph product display information to the master collection
        /// </summary>
        /// <param name="struc">The structrure to save, which contains all information needed.</param>
        public void saveGraphProductInfo(GraphProductInfoStruc struc)
        {
            // This nine-part key must match the one getGraphProductInfo builds, or the stored
            // record is not found.
            GraphProductKey key = new GraphProductKey(struc.CorpScenarioId, 
                struc.CaseCaseId, struc.CorpProductId, struc.QualifierId, struc.ZoneId,
                struc.CorpStreamCategoryId, struc.CorpStreamId, struc.ProdType, 
                struc.StreamInterest);
            int ndx;
            int changedMap = 0;
            // Only negative product ids are rejected; zero passes.
            if (struc.CorpProductId < 0)
            {
                throw new Exception("Invalid Corp. Product ID used in the save request.");
            }

            // The change bits are kept before the stored copy is reset to zero, so the store steps
            // below still see what changed.
            changedMap = struc.ChangedMap;

            ndx = graphProductInfoCl.FindGraphProductStruc(key);
            if (ndx >= 0)
            {
                // An existing record is replaced by the incoming one with ChangedMap cleared. When
                // no record exists nothing is added, but the store steps still run.
                graphProductInfoCl.graphProductInfoLists.RemoveAt(ndx);
                struc.ChangedMap = 0;
                graphProductInfoCl.graphProductInfoLists.Add(key, struc);
            }

            // ChangedMap is a bit set: 1 runs storeLockMajorEur, 2 runs storeCumXId and 4 runs
            // storeProjectionBasis. A value of 5, for example, runs the first and third.
            if (changedMap > 0)
            {
                if ((changedMap & 1) == 1)
                {
                    storeLockMajorEur(ref struc, false);
                }

                if ((changedMap & 2) == 2)
                {
                    storeCumXId(ref struc);
                }

                if ((changedMap & 4) == 4)
                {
                    storeProjectionBasis(ref struc);
                }
            }
        }

        /// <summary>
        /// Retrieves/Loads graph display information based on a string
        /// </summary>
        /// <param name="struc">The display structure</param>
        /// <returns></returns>
        public GraphProductInfoStruc getGraphProductInfo(GraphProductInfoStruc struc)
        {
            bool qualifierAlreadyLoaded = false;
            GraphProductInfoStruc retStruc = new GraphProductInfoStruc();

            // Incremental projections always read against the current case, whatever case the
            // caller passed.
            if (ProjectionIsIncremental) {
                struc.CaseCaseId = CaseCaseId;
            }

            GraphProductKey key = new GraphProductKey(struc.CorpScenarioId, 
                struc.CaseCaseId, struc.CorpProductId, struc.QualifierId, struc.ZoneId,
                struc.CorpStreamCategoryId, struc.CorpStreamId, struc.ProdType, 
                struc.StreamInterest);

            // The product-info holder is created on first use and shares this class's phdAdo.
            if (graphProductInfoCl == null) { graphProductInfoCl = new GraphProductInfoCl(phdAdo); }
            
            retStruc = struc;
            // prodNdx and ProdType are saved so they can be reapplied to a cached record, which
            // may have been stored by a request with different values.
            int prodNdx = struc.prodNdx;
            GraphProdTypeEnum prodType = struc.ProdType;

            //being able to read information from a public case or scenario is important until it isn't:
            //this code will return bad data in many instances if requested column information will not be there
            int ndx = graphProductInfoCl.FindGraphProductStruc(key);
            // A stored record with the same nine-part key is returned without reading anything.
            if (ndx >= 0)
            {
                retStruc = graphProductInfoCl.graphProductInfoLists.Values[ndx];
            }
            else
            {
                //Any qualifier loaded will remain in memory: changing to a new scenario/case will clear the list
                if (QualifiersLoadedList.BinarySearch(struc.QualifierId) >= 0)
                {
                    // The qualifier is recorded before the memory-or-disk choice, so
                    // qualifierAlreadyLoaded reflects only earlier calls; a non-zero qualifier
                    // seen for the first time is read from disk.
                    qualifierAlreadyLoaded = true;
                }
                else
                {
                    //if not, add it to there (so we don't have to search if we find it later
                    QualifiersLoadedList.Add(struc.QualifierId);
                    // Sorting after each insert keeps BinarySearch valid both here and in
                    // getGraphSegmentInfo.
                    QualifiersLoadedList.Sort();
                }

                //If the scenario id is not = the current user's scenario, or if the case is not = the cu case, or
                //   if the qualifier is not 0 and not already loaded into memory
                //Don't load data from memory if the qualifier is not 0 for now.  The qualifier is going to invalidate 
                //      this code still because it doesn't filter by qualifier any more - and the convention items will invalidate the 
                //      rest of this code.  Not ready to remove the issue with convention units...
                if (struc.CorpScenarioId != currentUser.ScenarioId || struc.CaseCaseId != CaseCaseId ||
                    (struc.QualifierId != 0 && !qualifierAlreadyLoaded))
                {
                    // Records outside the current scenario and case, or with a new non-zero
                    // qualifier, are loaded through GraphProductInfoCl and then cached.
                    getGraphProductInfoFromDisk(ref retStruc);
                    graphProductInfoCl.AddToLists(ref retStruc);
                }
                else
                {
                    // Otherwise the record is assembled from case data already in memory and
                    // cached the same way.
                    fillStrucFromMemory(ref retStruc);
                    graphProductInfoCl.AddToLists(ref retStruc);
                }
            }

            // Reapplies the caller's prodNdx and ProdType to whichever record is returned.
            retStruc.prodNdx = prodNdx;
            retStruc.ProdType = prodType;
            return retStruc;
        }

        /// <summary>
        /// This fills the information in a GraphProductInfoStruc from the in-memory information
        /// </summary>
        /// <param name="retStruc"></param>
        private void fillStrucFromMemory(ref GraphProductInfoStruc retStruc)
        {
            // Order matters here: fillCorpProduct sets IsCashFormula before fillConventionUnit
            // reads it, and the projection index found for the qualifier is handed to
            // fillCaseProductProjections.
            fillCorpProduct(ref retStruc, retStruc.CorpProductId);
            fillCorpProductDisplay(ref retStruc);
            fillConventionUnit(ref retStruc, retStruc.CorpProductId);
            int projIndex = fillCaseProjectionQualifier(ref retStruc);
            fillCaseProductProjections(ref retStruc, projIndex);
            fillCaseBasis(ref retStruc);
            fillUnknowns(ref retStruc);
        }

        /// <summary>
        /// This calls the graph product info class, asking it to load the requested graph product info
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        private void getGraphProductInfoFromDisk(ref GraphProductInfoStruc struc)
        {
            // The lock stops concurrent disk loads from interleaving on the shared phdAdo.
            // fillCorpProduct still runs before fillConventionUnit so the cash flag is known.
            lock (lockObj)
            {
                graphProductInfoCl.loadGraphProductInfo(ref struc);
                fillCorpProductDisplay(ref struc);
                fillCorpProduct(ref struc, struc.CorpProductId);
                fillConventionUnit(ref struc, struc.CorpProductId);
                fillUnknowns(ref struc);
            }
        }

        /// <summary>
        /// Fills information from the phase configuration list product configuration
        /// </summary>
        /// <param name="workStruc">The structure to fill</param>
        private void fillCaseBasis(ref GraphProductInfoStruc workStruc)
        {
            // Looks the product up in the first phase configuration by configuration id and
            // product id. When it is absent, the projection basis, history basis and phase product
            // id stay unchanged.
            ModelPhaseConfigProductsStruc modelPhaseConfigProductsStruc = new ModelPhaseConfigProductsStruc();
            modelPhaseConfigProductsStruc.ModelPhaseConfigurationId =
                modelPhaseConfigCl.WorkList[0]
                    .ModelPhaseConfigurationId;
            modelPhaseConfigProductsStruc.CorpProductId = workStruc.CorpProductId;
            int ndx = modelPhaseConfigCl.WorkList[0].Products.BinarySearch(modelPhaseConfigProductsStruc);
            if (ndx >= 0)
            {
                workStruc.ProjectionBasis = modelPhaseConfigCl.WorkList[0].Products[ndx].ProjectionBasis;
                // A positive ZoneId forces scheduled history; otherwise the configured history
                // basis is used.
                if (workStruc.ZoneId > 0)
                {
                    workStruc.TypeHist = History_BasisEnum.Hist_Sched;
                }
                else
                {
                    workStruc.TypeHist = modelPhaseConfigCl.WorkList[0].Products[ndx].HistoryBasis;
                }
                // The index found in modelPhaseConfigCl's product list is reused against the first
                // entry of PhaseConfigurationList, so the two product lists must be in the same
                // order.
                workStruc.ModelPhaseProductId = PhaseConfigurationList[0].Products[ndx].ModelPhaseConfigProductsId;
            }
        }
        #endregion
    }
}
