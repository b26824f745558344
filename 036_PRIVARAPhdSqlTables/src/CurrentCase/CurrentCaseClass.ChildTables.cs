/*
 * Turns forecast product segments into model projection, segment, schedule-segment and deck
 * records ready to be written. It also runs single-row reads for major phase start dates,
 * cumulative history and per-product decline values, and manages this case's child collections:
 * group properties, wellbore completions, cutoffs, graph comments, product streams and phase
 * configuration. Every database call goes through the one phdAdo object, so each read clears its
 * parameters before setting its own. Most helper objects and lists are created or loaded on first
 * use. The completion and graph comment readers advance a multi-result read already in progress,
 * so they depend on being called at the right point in that sequence.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.GraphProducts;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public partial class CurrentCaseClass
    {

        /// <summary>
        /// Fills a projection header from the forecast product. The start date comes through
        /// setLinkDate and the begin cum from the segment at segmentIndex, so that index must be
        /// valid in forecastProduct.Segments. The header leaves with status Insert and an empty
        /// segment list; this method adds no segments to it.
        /// </summary>
        private void primeModelProjectionStruc(ref ModelProjectionStruc modStruc, ForecastProduct forecastProduct, int segmentIndex, bool isAdd = false)
        {
            modStruc.BeginCum = 0;
            modStruc.CumXProductId = MajorPhaseId;
            modStruc.IsPublished = false;
            modStruc.Label = "Auto Add";
            modStruc.ModelProjectionId = forecastProduct.ModelProjectionId;
            modStruc.StartDate = new CorpLinkDateStruc();
            // setLinkDate reads the case's first scenario, and for a recompletion it also writes
            // into forecastProduct.ProjectionStartDate, not only into the new start date.
            setLinkDate(modStruc.StartDate, forecastProduct.ProjectionStartDate);
            modStruc.BeginCum = forecastProduct.Segments[segmentIndex].BegCum;
            if (isAdd)
            {
                // With isAdd the start date gets id -1 and status Insert. This follows the same
                // pairing PrimeSegmentStruc uses for inserted segments.
                modStruc.StartDate.LinkDateId = -1;
                modStruc.StartDate.Status = RecordStatus.Insert;
            }
            modStruc.ProjSegmentList = new phdBaseListCl<ModelProjSegmentStruc>();
            modStruc.Status = RecordStatus.Insert;
        }


        /// <summary>
        /// Fills destDate from one of two sources. It reads the scenario list through the
        /// CurrentCaseClass.instance singleton rather than this object, and only element 0 is
        /// consulted, so that list must hold at least one scenario. For a recompletion the date
        /// comes from the scenario's own start date and CaseCaseId from its ParentCaseId; otherwise
        /// all eight fields are copied from srcDate.
        /// </summary>
        private void setLinkDate(CorpLinkDateStruc destDate, CorpLinkDateStruc srcDate)
        {
            CurrentCaseClass cc = CurrentCaseClass.instance;

            if (cc.CaseScenarioList[0].isRecompletion)
            {
                destDate.LinkDate = cc.CaseScenarioList[0].StartDate.LinkDate;
                destDate.LinkType = cc.CaseScenarioList[0].StartDate.LinkType;
                // The id comes from StartDateLinkId on the scenario itself, not from
                // StartDate.LinkDateId.
                destDate.LinkDateId = cc.CaseScenarioList[0].StartDateLinkId;
                destDate.CaseCaseId = cc.CaseScenarioList[0].ParentCaseId;
                destDate.CumVal = cc.CaseScenarioList[0].StartDate.CumVal;
                destDate.LinkSegment = cc.CaseScenarioList[0].StartDate.LinkSegment;
                destDate.Offset = cc.CaseScenarioList[0].StartDate.Offset;
                destDate.ProductId = cc.CaseScenarioList[0].StartDate.ProductId;

                //then copy back all info from the link Date
                srcDate.LinkDate = cc.CaseScenarioList[0].StartDate.LinkDate;
                // Only LinkDate, LinkType and LinkDateId are written back into srcDate. Its
                // CumVal, Offset, LinkSegment, ProductId and CaseCaseId keep their old values.
                srcDate.LinkType = cc.CaseScenarioList[0].StartDate.LinkType;
                srcDate.LinkDateId = cc.CaseScenarioList[0].StartDateLinkId;
            }
            else
            {
                // The plain case copies each field from srcDate, so destDate mirrors the forecast
                // product's own start date.
                destDate.LinkDate = srcDate.LinkDate;
                destDate.LinkType = srcDate.LinkType;
                destDate.LinkDateId = srcDate.LinkDateId;
                destDate.CaseCaseId = srcDate.CaseCaseId;
                destDate.CumVal = srcDate.CumVal;
                destDate.LinkSegment = srcDate.LinkSegment;
                destDate.Offset = srcDate.Offset;
                destDate.ProductId = srcDate.ProductId;
            }

        }


        /// <summary>
        /// Copies one forecast segment into a segment record. When the product has no segments,
        /// nothing is set and segStruc comes back as passed in. Otherwise segmentIndex must be in
        /// range. The segment id is assigned before the deck and schedule lists are built because
        /// both helpers stamp that id onto their child rows.
        /// </summary>
        private void PrimeSegmentStruc(ref ModelProjSegmentStruc segStruc, ForecastProduct forecastProduct, int segmentIndex)
        {
            if (forecastProduct.Segments.Count > 0)
            {
                segStruc.Qi = forecastProduct.Segments[segmentIndex].Q_Beg;
                segStruc.Qf = forecastProduct.Segments[segmentIndex].Q_End;
                segStruc.Segment = forecastProduct.Segments[segmentIndex].SegNdx;
                segStruc.Status = forecastProduct.Segments[segmentIndex].Status;
                // A segment still marked Insert has no database id yet, so it is given -1.
                // Existing rows keep their SegId.
                if (segStruc.Status == RecordStatus.Insert)
                    segStruc.ModelProjSegmentId = -1;
                else
                    segStruc.ModelProjSegmentId = forecastProduct.Segments[segmentIndex].SegId;
                segStruc.BFactor = forecastProduct.Segments[segmentIndex].BFactor;
                segStruc.ModelProjectionId = forecastProduct.Segments[segmentIndex].ModelProjectionId;
                segStruc.SegmentLength = forecastProduct.Segments[segmentIndex].SegmentLength;
                segStruc.Decline = forecastProduct.Segments[segmentIndex].Decline;
                segStruc.DMin = forecastProduct.Segments[segmentIndex].DeclMin;
                // The segment's own volume is the difference of its cumulative bounds; for example
                // BegCum 1000 and EndCum 1500 give SegmentCum 500.
                segStruc.SegmentCum = forecastProduct.Segments[segmentIndex].EndCum - forecastProduct.Segments[segmentIndex].BegCum;
                segStruc.SolveFor = forecastProduct.Segments[segmentIndex].SolveFor;
                segStruc.BFactor = forecastProduct.Segments[segmentIndex].BFactor;
                segStruc.DeclineType = forecastProduct.Segments[segmentIndex].DeclineType;
                segStruc.LockScheduledVolume = forecastProduct.Segments[segmentIndex].LockScheduledVolume;
                // The TypeCurve value is stored as its integer value.
                segStruc.ProjectionType = (int)forecastProduct.Segments[segmentIndex].TypeCurve;
                segStruc.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
                //Prime secondary Decks if there are any
                if (forecastProduct.Segments[segmentIndex].DeckProjectionList.Count > 0)
                {
                    segStruc.DeckProjectionList.Clear();
                    // Each deck row created here receives segStruc.ModelProjSegmentId, which is -1
                    // for an inserted segment.
                    primeDeckSegmentList(ref segStruc, forecastProduct.Segments[segmentIndex].DeckProjectionList);
                }
                //Prime Schedline Segment List
                segStruc.ModelProjSchedSegmentList = new phdBaseListCl<ModelProjSchedSegmentStruc>();
                // The schedule list is always replaced with a new one, and it is filled only when
                // the forecast segment has schedule rows.
                if (forecastProduct.Segments[segmentIndex].SchedSegList.Count > 0)
                {
                    //Prime Schedline Segment List
                    primeSchedSegmentList(ref segStruc, forecastProduct.Segments[segmentIndex].SchedSegList);
                }
            }
        }

        /// <summary>
        /// Rebuilds the schedule rows of one segment from segList, then records its deleted rows.
        /// Deleted entries carry only their SchedSegId and are kept in the order given by
        /// BinarySearch, with duplicates skipped.
        /// </summary>
        private void primeSchedSegmentList(ref ModelProjSegmentStruc segStruc, phdBaseListCl<GraphSchedSegmentInfoStruc> segList)
        {
            segStruc.ModelProjSchedSegmentList.clearSchedSegments();
            ModelProjSchedSegmentStruc mps;
            for (int i = 0; i < segList.Count; i++)
            {
                mps = new ModelProjSchedSegmentStruc();
                mps.MonthOffset = segList[i].MonthOffset;
                mps.ProductValue = segList[i].ProductValue;
                // A zero or negative ProjectionSegId is replaced by the parent segment's id, which
                // is -1 when that segment is being inserted.
                if (segList[i].ProjectionSegId <= 0)
                    mps.ModelProjSegmentId = segStruc.ModelProjSegmentId;
                else
                    mps.ModelProjSegmentId = segList[i].ProjectionSegId;
                mps.ModelProjSchedSegmentId = segList[i].SchedSegId;
                mps.Status = segList[i].Status;
                segStruc.ModelProjSchedSegmentList.Add(mps);
            }
            for (int i = 0; i < segList.DeletedList.Count; i++)
            {
                mps = new ModelProjSchedSegmentStruc();
                mps.ModelProjSchedSegmentId = segList.DeletedList[i].SchedSegId;
                // List.BinarySearch returns the bitwise complement of the insertion point when no
                // match exists. For example -2 gives ~(-2) = 1, so the entry goes in at index 1. A
                // non-negative result means the id is already listed and nothing is added.
                int tidx = segStruc.ModelProjSchedSegmentList.DeletedList.BinarySearch(mps);
                if (tidx < 0)
                    segStruc.ModelProjSchedSegmentList.DeletedList.Insert(~tidx, mps);
            }
        }

        /// <summary>
        /// Rebuilds the deck rows of one segment from deckList. Every row is tied to the parent
        /// segment's id, whatever ProjectionSegId the source row had. Deleted decks are appended in
        /// source order, carrying only their DeckSegId and with no duplicate search.
        /// </summary>
        private void primeDeckSegmentList(ref ModelProjSegmentStruc segStruc, phdBaseListCl<GraphSegmentDeckStruc> deckList)
        {
            segStruc.DeckProjectionList.clearDeckSegments();
            GraphSegmentDeckStruc decolls;
            for (int i = 0; i < deckList.Count; i++)
            {
                decolls = new GraphSegmentDeckStruc();

                decolls.DeckSegId = deckList[i].DeckSegId;
                decolls.ProjectionSegId = segStruc.ModelProjSegmentId;
                decolls.MonthOffset = deckList[i].MonthOffset;
                decolls.DeckValue = deckList[i].DeckValue;
                decolls.DeckSegId = deckList[i].DeckSegId;
                // Segment is renumbered from the row's position, so three decks get 0, 1 and 2.
                decolls.Segment = i;
                decolls.Status = deckList[i].Status;
                segStruc.DeckProjectionList.Add(decolls);
            }
            for (int i = 0; i < deckList.DeletedList.Count; i++)
            {
                decolls = new GraphSegmentDeckStruc();
                decolls.DeckSegId = deckList.DeletedList[i].DeckSegId;
                segStruc.DeckProjectionList.DeletedList.Add(decolls);
            }
        }

        /// <summary>
        /// Returns the major phase start date of one case in scenario scenId, or DateTime.MinValue
        /// when the query returns no row. A caseId of zero or less means the current user's case.
        /// Any failure is rethrown wrapped with a fixed message. The connection is closed in
        /// finally whenever it is not already closed.
        /// </summary>
        public DateTime readMajorPhaseStartGt(int scenId, int caseId = 0)
        {
            // phdAdo is shared by every database call in this class, so parameters from the
            // previous command must be cleared first.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inScenId", scenId);
            if (caseId <= 0)
                phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
            else
                phdAdo.AddInputParameter("inCaseId", caseId);
            phdAdo.CmdType = System.Data.CommandType.Text;
            phdAdo.CmdText = "select mps.CaseId, mps.mpStartDate\r\n" +
                 "      from Cases.majorStartDate(@inScenId) mps\r\n" +
                "      where mps.CaseId = @inCaseId;";
            DateTime workingDate = DateTime.MinValue;
            try
            {
                phdAdo.openConnection();
                phdAdo.ExecuteReader();
                // Only the first row is read. Ordinal 1 is mpStartDate because CaseId comes first
                // in the select list.
                if (phdAdo.Read())
                    workingDate = phdAdo.GetDateTime(1);
                else
                    workingDate = DateTime.MinValue;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the Major Phase Start Date.", ex);
            }
            finally
            {
                // ConnectionState.Closed is zero, so any other state, such as Open or Fetching,
                // leads to a close.
                if (phdAdo.State > System.Data.ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
            return workingDate;
        }

        /// <summary>
        /// Reads one row from cases.readHistoryAndEndDateGt. Ordinals 0 to 7 are paired as
        /// cumulative value and end date for oil, gas, water and NGL, in that order. With no row,
        /// the returned object keeps its freshly constructed values. A caseId of zero or less falls
        /// back to the current user's case.
        /// </summary>
        public cumHistoryAndEndDate readHistoryAndEndDateGt(int caseId = 0)
        {
            cumHistoryAndEndDate HistoryAndEnd = new cumHistoryAndEndDate();
            phdAdo.clearParameters();

            if (caseId <= 0)
                phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
            else
                phdAdo.AddInputParameter("inCaseId", caseId);
            phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
            phdAdo.CmdText = "cases.readHistoryAndEndDateGt";
            try
            {
                phdAdo.openConnection();
                phdAdo.ExecuteReader();
                if (phdAdo.Read())
                {
                    HistoryAndEnd.oilCum = phdAdo.GetDouble(0);
                    HistoryAndEnd.oilEndDate = phdAdo.GetDateTime(1);
                    HistoryAndEnd.gasCum = phdAdo.GetDouble(2);
                    HistoryAndEnd.gasEndDate = phdAdo.GetDateTime(3);
                    HistoryAndEnd.waterCum = phdAdo.GetDouble(4);
                    HistoryAndEnd.waterEndDate = phdAdo.GetDateTime(5);
                    HistoryAndEnd.NGLCum = phdAdo.GetDouble(6);
                    HistoryAndEnd.NGLEndDate = phdAdo.GetDateTime(7);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the History and cumlative Values.", ex);
            }
            finally
            {
                if (phdAdo.State > System.Data.ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
            return HistoryAndEnd;
        }

        /// <summary>
        /// The four product wrappers differ only in the lowercase label passed to the stored
        /// procedure.
        /// </summary>
        public productionsValuesGt readProjectionValuesOilGt(int scenId, int caseId = 0)
        {
            return readProductionValues(scenId, "oil", caseId);
        }
        public productionsValuesGt readProjectionValuesWaterGt(int scenId, int caseId = 0)
        {
            return readProductionValues(scenId, "water", caseId);
        }
        public productionsValuesGt readProjectionValuesNglGt(int scenId, int caseId = 0)
        {
            return readProductionValues(scenId, "ngl", caseId);
        }
        /// <summary>
        /// Unlike the other three wrappers, this one has no default for caseId, so callers must
        /// pass it; zero or less still means the current user's case.
        /// </summary>
        public productionsValuesGt readProjectionValuesGasGt(int scenId, int caseId)
        {
            return readProductionValues(scenId, "gas", caseId);
        }

        /// <summary>
        /// Reads the b-factor, initial decline, initial rate and trimmed forecast method for one
        /// product label. Ordinal 0 is skipped and values come from ordinals 1 to 4 of the first
        /// row only. With no row, the returned object keeps its default values.
        /// </summary>
        private productionsValuesGt readProductionValues(int scenId, string productLabel, int caseId = 0)
        {
            productionsValuesGt newOil = new productionsValuesGt();
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inProductLabel", productLabel);
            phdAdo.AddInputParameter("inScenId", scenId);
            if (caseId <= 0)
                phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
            else
                phdAdo.AddInputParameter("inCaseId", caseId);
            phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
            phdAdo.CmdText = "cases.readProductionValues";
            try
            {
                phdAdo.openConnection();
                phdAdo.ExecuteReader();
                if (phdAdo.Read())
                {
                    newOil.BFactor = phdAdo.GetDouble(1);
                    newOil.InitDecline = phdAdo.GetDouble(2);
                    newOil.Qi = phdAdo.GetDouble(3);
                    newOil.InitialForecastMethod = phdAdo.GetString(4).Trim();
                }
            }
            catch (Exception ex)
            {
                // The product label is put into the message so a failure can be traced to the
                // product that was being read.
                throw new Exception("Unable to read the Production Values for " + productLabel + ".", ex);
            }
            finally
            {
                if (phdAdo.State > System.Data.ConnectionState.Closed)
                    phdAdo.closeConnection();
            }
            return newOil;
        }

        #region caseGroups properties

        /// <summary>
        /// Reloads the group properties. OriginalCaseId is used when it is positive, otherwise
        /// CaseCaseId. The current list object is emptied before the property receives the newly
        /// read list.
        /// </summary>
        internal void LoadCaseProperties()
        {
            GroupPropertiesList.Clear();
            if (OriginalCaseId <= 0)
                GroupPropertiesList = caseGroups.getByCaseId(CaseCaseId, phdAdo);
            else
                GroupPropertiesList = caseGroups.getByCaseId(OriginalCaseId, phdAdo);
        }

        public List<duplicateGrpCases> DuplicateGrpNames
        {
            get { return caseGroups.DupCaseNames; }
        }

        /// <summary>
        /// Only the first group property record is considered, and only when it is not Clean. The
        /// record returned by setById is marked Clean and stored back at index 0, so a second call
        /// writes nothing until that record changes again.
        /// </summary>
        internal void WriteCaseProperties()
        {
            if (GroupPropertiesList.Count > 0 && GroupPropertiesList[0].Status != RecordStatus.Clean)
            {
                CaseGroupPropertyStruc caseGroupProperty = caseGroups.setById(GroupPropertiesList[0], phdAdo);
                caseGroupProperty.Status = RecordStatus.Clean;
                GroupPropertiesList[0] = caseGroupProperty;
            }
        }
        #endregion

        #region WellBoreCompletions

        public void ClearWellbore()
        {
            if (this.wellboreCompletions!=null)
                this.wellboreCompletions.Clear();
        }

        public bool LoadWellboreCompletions { get; set; }

        /// <summary>
        /// Takes the shared wellbore completion instance on first use. Its work list is loaded for
        /// the current user's case, not CaseCaseId, whenever the list is null or empty, so a case
        /// with no completions queries again on each access.
        /// </summary>
        public phdBaseListCl<WellboreCompletionStruc> WellBoreCompletionsList
        {
            get
            {
                if (wellboreCompletions == null)
                    wellboreCompletions = WellboreCompletionClass.WellboreCompletionClassInstance;
                if (wellboreCompletions.WorkList == null || wellboreCompletions.WorkList.Count <= 0)
                    wellboreCompletions.GetByCase(currentUser.CurrentCaseId);
                return wellboreCompletions.WorkList;
            }
        }

        /// <summary>
        /// completionRead adds to the completionsList field without creating it, so the list must
        /// exist before a read, for example through this getter.
        /// </summary>
        public phdBaseListCl<CaseCompletionStrucSt> Completions
        {
            get {
                if (completionsList == null)
                    completionsList = new phdBaseListCl<CaseCompletionStrucSt>();
                return completionsList;
            }
        }

        /// <summary>
        /// Writes when there are rows or pending deletions. wellboreCompletions must already be
        /// set, for example through WellBoreCompletionsList.
        /// </summary>
        private void writeWellBoreCompletions()
        {
            if (wellboreCompletions.Count > 0 || wellboreCompletions.WorkList.DeletedList.Count > 0)
                wellboreCompletions.setAll(phdAdo);
        }
        #region completion reads

        /// <summary>
        /// Advances phdAdo to the next result set of a read already in progress. It must be called
        /// when the completion rows are the next set, and it throws if no further set exists.
        /// </summary>
        private void ReadCompletions()
        {
            if (!phdAdo.NextResultSet())
                throw new Exception("Call to Next Result Set for the Case Zone read failed.");
            completionRead();
        }
        /// <summary>
        /// Looks up column positions once for the current result set, then turns every row into a
        /// completion record added through AddFromRead. Any error is rethrown wrapped with a
        /// generic message, so the detail is in the inner exception.
        /// </summary>
        private void completionRead()
        {
            try
            {
                primeCompletionOrdinals();
                while (PhdAdo.Read())
                {
                    CaseCompletionStrucSt struc = fillCompletionStruc();
                    completionsList.AddFromRead(struc);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("error Message", ex);
            }
        }

        /// <summary>
        /// Reads columns by the positions primeCompletionOrdinals stored in CaseCompletionConst, so
        /// that method must run first for the current result set. Derived classes can override the
        /// mapping.
        /// </summary>
        protected virtual CaseCompletionStrucSt fillCompletionStruc()
        {
            CaseCompletionStrucSt current = new CaseCompletionStrucSt()
            {
                C_CompletionId = PhdAdo.GetInt32(CaseCompletionConst.cCompletionIdPos),
                C_CaseId =  PhdAdo.GetInt32(CaseCompletionConst.cCaseIdPos),
                C_WellboreId = PhdAdo.GetInt32(CaseCompletionConst.cWellboreIdPos),
                C_CompletionAPI = PhdAdo.GetString(CaseCompletionConst.cCompletionAPIPos).Trim(),
                C_CompletionDate =  PhdAdo.GetDateTime( CaseCompletionConst.cCompletionDatePos),
                C_LowerPerf =  PhdAdo.GetInt32( CaseCompletionConst.cLowerPerfPos),
                C_Uppererf =  PhdAdo.GetInt32( CaseCompletionConst.cUppererfPos),
                C_TubingDiameter =  PhdAdo.GetDouble( CaseCompletionConst.cTubingDiameterPos),
                C_FracProppant =  PhdAdo.GetDouble( CaseCompletionConst.cFracProppantPos),
                W_WellboreId =  PhdAdo.GetInt32( CaseCompletionConst.wWellboreIdPos),
                W_Wellnumber =  PhdAdo.GetString( CaseCompletionConst.wWellnumberPos).Trim()
            };
            return current;
        }
        /// <summary>
        /// Columns are looked up by name, so their order in the result set does not matter. The
        /// "UpperPerf" column is stored in cUppererfPos, and the w_ names are the wellbore columns.
        /// </summary>
        protected virtual void primeCompletionOrdinals()
        {
            CaseCompletionConst.cCompletionIdPos = PhdAdo.GetOrdinal("CompletionId");
            CaseCompletionConst.cCaseIdPos = PhdAdo.GetOrdinal("CaseId");
            CaseCompletionConst.cWellboreIdPos = PhdAdo.GetOrdinal("WellboreId");
            CaseCompletionConst.cCompletionAPIPos = PhdAdo.GetOrdinal("CompletionAPI");
            CaseCompletionConst.cCompletionDatePos = PhdAdo.GetOrdinal("CompletionDate");
            CaseCompletionConst.cLowerPerfPos = PhdAdo.GetOrdinal("LowerPerf");
            CaseCompletionConst.cUppererfPos = PhdAdo.GetOrdinal("UpperPerf");
            CaseCompletionConst.cTubingDiameterPos = PhdAdo.GetOrdinal("TubingDiameter");
            CaseCompletionConst.cFracProppantPos = PhdAdo.GetOrdinal("FracProppant");
            CaseCompletionConst.wWellboreIdPos = PhdAdo.GetOrdinal("w_WellboreId");
            CaseCompletionConst.wWellnumberPos = PhdAdo.GetOrdinal("w_Wellnumber");
        }
        #endregion

        #endregion

        #region cutoffs
        /// <summary>
        /// The flag lives on the cutoffs object and not on this class, so reading or setting it
        /// needs CaseCuttoffsCl to exist.
        /// </summary>
        public bool LoadCutoffs
        {
            get
            {
                return CaseCuttoffsCl.LoadCutoffs;
            }
            set
            {
                CaseCuttoffsCl.LoadCutoffs = value;
            }
        }

        /// <summary>
        /// With LoadCutoffs set, the cached list is returned when it has rows, and otherwise it is
        /// read from the database; an empty result therefore reads again on each access. With the
        /// flag off, nothing is read and an empty list is created if none exists.
        /// </summary>
        public phdBaseListCl<CaseCutOffsStruc> CaseCutoffList
        {
            get
            {
                if (LoadCutoffs)
                {
                    if (CaseCuttoffsCl.cutoffsList.Count > 0)
                        return CaseCuttoffsCl.cutoffsList;
                    return GetCutoffs();
                }
                if (CaseCuttoffsCl.cutoffsList == null)
                    CaseCuttoffsCl.cutoffsList = new phdBaseListCl<CaseCutOffsStruc>();
                return CaseCuttoffsCl.cutoffsList;
            }
        }

        public void ClearCutoffs()
        {
            if (CaseCuttoffsCl != null)
                CaseCuttoffsCl.Clear();
        }

        /// <summary>
        /// Returns 0 when no cutoffs object exists yet.
        /// </summary>
        public int CountCutoffs()
        {
            int count = 0;

            if (CaseCuttoffsCl != null)
                count =  CaseCuttoffsCl.Count;
            return count;
        }

        /// <summary>
        /// Builds a unit label for productId under the case's convention, taken from the first
        /// CaseGenInfo record. conventionUnitsList must be sorted by the ordering BinarySearch
        /// uses. A found entry gives "base/denominator", or just the base label when the
        /// denominator label is null or empty. No match gives an empty string. Every "#" is then
        /// turned into "/", so "M#d" would read "M/d".
        /// </summary>
        public string findUnitLabels(int productId)
        {
            int idx;
            string tempLabel = string.Empty;
            CorpConventionUnitStruc finder;
            finder = new CorpConventionUnitStruc();
            finder.CorpConventionId = CaseGenInfo.WorkList[0].CorpConventionId;
            finder.CorpProductId = productId;
            idx = conventionUnitsList.BinarySearch(finder);
            if (idx >= 0)
            {
                finder = conventionUnitsList[idx];
                if (finder.BaseDUnitLabel != null && finder.BaseDUnitLabel != string.Empty)
                    tempLabel = finder.BaseUnitLabel + "/" + finder.BaseDUnitLabel;
                else
                    tempLabel = finder.BaseUnitLabel;
            }
            return tempLabel.Replace("#", "/");
        }

        /// <summary>
        /// Creates the cutoffs object with the shared phdAdo when needed. It reads from the
        /// database on every call and returns the list that read filled.
        /// </summary>
        public phdBaseListCl<CaseCutOffsStruc> GetCutoffs()
        {
            if (CaseCuttoffsCl == null)
                CaseCuttoffsCl = new CaseCutoffsClass(phdAdo);
            CaseCuttoffsCl.readCaseCutoffs();
            return CaseCuttoffsCl.cutoffsList;
        }

        /// <summary>
        /// Does nothing when no cutoffs object has been created.
        /// </summary>
        public void WriteCutoffs()
        {
            if (CaseCuttoffsCl != null)
                CaseCuttoffsCl.writeCutoffs();
        }
        #endregion

        #region Comments
        public bool LoadGraphComments { get; set; }

        /// <summary>
        /// Loads all comments for CaseCaseId when the work list is null, or when it is empty and
        /// not dirty. A dirty list that is empty is returned as it is instead of being reloaded.
        /// </summary>
        public phdBaseListCl<GraphCommentStruc> GraphCommentsList
        {
            get
            {
                if (graphComments.WorkList == null || graphComments.WorkList.Count <= 0)
                    if (graphComments.WorkList == null || !graphComments.WorkList.ListDirty)
                        graphComments.getAll(CaseCaseId);
                return graphComments.WorkList;
            }
        }

        /// <summary>
        /// The result set is advanced whether or not LoadGraphComments is set, so the reader moves
        /// past the comment rows in both cases. They are only read when the flag is on.
        /// </summary>
        internal void ReadGraphComments()
        {
            if (phdAdo.NextResultSet())
                if (LoadGraphComments)
                    graphComments.ReadComments(phdAdo);
        }

        /// <summary>
        /// Writes only a dirty list, and it expects graphComments.WorkList to be non-null.
        /// </summary>
        internal void WriteGraphComments()
        {
            if (graphComments.WorkList.ListDirty)
                graphComments.setAll();
        }
        #endregion

        #region ProductStreams

        public bool LoadCaseProductStreams { get; set; }

        public CaseProductStreamListCl CaseProductStreamList { get => caseProductStreamList; }

        /// <summary>
        /// Saves product streams unless there is nothing to save or all three incremental
        /// properties (prices, expenses and shrinkage) are linked. The link flags are stored in
        /// fields before that check. Missing product ids are resolved, and resetQualifiers runs
        /// only after an actual write; each early return skips it.
        /// </summary>
        internal void writeCaseProductStream()
        {
            if (caseProductStreamList == null)
                return;

            if (caseProductStreamList.Count <= 0 && caseProductStreamList.DeletedList.Count <= 0)
                return; // don't update if empty

            CaseIncrPropertiesCl tIncr = null;
            tIncr = incrmentalProperties.getProperty(StaticIncrementalPropertyEnum.Prices);
            linkedByPrices = tIncr.IsLinked;
            tIncr = incrmentalProperties.getProperty(StaticIncrementalPropertyEnum.Expenses);
            linkedByExpenses = tIncr.IsLinked;
            tIncr = incrmentalProperties.getProperty(StaticIncrementalPropertyEnum.Shrinkage);
            linkedByShrikage = tIncr.IsLinked;
            if (linkedByPrices && linkedByExpenses && linkedByShrikage)
                return;
            for (int x = 0; x < caseProductStreamList.Count; x += 1)
            {
                // Rows whose CorpProductId is zero or less get an id from findCaseProductId before
                // the write.
                if (caseProductStreamList[x].CorpProductId <= 0)
                    caseProductStreamList[x].CorpProductId = findCaseProductId(caseProductStreamList[x].CorpProductId);
            }
            // For incremental cases, revenue rows take the base case id from the prices property
            // and expense rows take it from the expenses property. These rows are in the stream
            // object's own list, caseProductStreamCl.caseProductStreamList.
            if (GenInfoIsIncremental)
            {
                tIncr = incrmentalProperties.getProperty(StaticIncrementalPropertyEnum.Prices);
                for (int x = 0; x < caseProductStreamCl.caseProductStreamList.Count; x += 1)
                {
                    if (caseProductStreamCl.caseProductStreamList[x].CorpStreamId == (int)StreamTypeEnum.Rev)  // prices
                        caseProductStreamCl.caseProductStreamList[x].CaseId = tIncr.baseCaseId;
                }
                tIncr = incrmentalProperties.getProperty(StaticIncrementalPropertyEnum.Expenses);
                for (int x = 0; x < caseProductStreamCl.caseProductStreamList.Count; x += 1)
                {
                    if (caseProductStreamCl.caseProductStreamList[x].CorpStreamId == (int)StreamTypeEnum.Exp)  // expenses
                        caseProductStreamCl.caseProductStreamList[x].CaseId = tIncr.baseCaseId;
                }
            }
            caseProductStreamCl.writeCaseProductStream(linkedByPrices, linkedByExpenses, linkedByShrikage);
            resetQualifiers(currentUser.ScenarioId);
        }

        /// <summary>
        /// Each read creates the stream object on first use and replaces caseProductStreamList with
        /// the loaded rows. ListDirty is then cleared so freshly read rows do not count as edits.
        /// </summary>
        public CaseProductStreamListCl readPriceProductStream(int qualId)
        {
            if (caseProductStreamCl == null)
                caseProductStreamCl = new CaseProductStreamCl(phdAdo);
            caseProductStreamList = caseProductStreamCl.LoadCasePriceProductStream(CaseCaseId, qualId, currentUser.ScenarioId);
            caseProductStreamList.ListDirty = false;
            return caseProductStreamList;
        }

        public CaseProductStreamListCl readExpenseProductStream(int qualId)
        {
            if (caseProductStreamCl == null)
                caseProductStreamCl = new CaseProductStreamCl(phdAdo);
            caseProductStreamList = caseProductStreamCl.LoadCaseExpenseProductStream(CaseCaseId, qualId, currentUser.ScenarioId);
            caseProductStreamList.ListDirty = false;
            return caseProductStreamList;
        }

        public CaseProductStreamListCl readShrinkageProductStream(int qualId)
        {
            if (caseProductStreamCl == null)
                caseProductStreamCl = new CaseProductStreamCl(phdAdo);
            caseProductStreamList = caseProductStreamCl.LoadCaseShrinkageProductStream(CaseCaseId, qualId, currentUser.ScenarioId);
            caseProductStreamList.ListDirty = false;
            return caseProductStreamList;
        }

        /// <summary>
        /// Unlike the price, expense and shrinkage reads, this one passes 0 as the second argument
        /// and no scenario id.
        /// </summary>
        internal CaseProductStreamListCl readCaseProductStream()
        {

            if (caseProductStreamCl == null)
                caseProductStreamCl = new CaseProductStreamCl(phdAdo);
            caseProductStreamList = caseProductStreamCl.LoadCaseProductStream(CaseCaseId, 0);
            caseProductStreamList.ListDirty = false;

            return caseProductStreamList;
        }

        /// <summary>
        /// These lookups create the stream object on first use and pass it back as the source
        /// argument.
        /// </summary>
        public ProdStreamDeckListCl getDecks(CorpQualifierTypeEnum CorpQualifierTypeId)
        {
            if (caseProductStreamCl == null)
                caseProductStreamCl = new CaseProductStreamCl(phdAdo);
            return caseProductStreamCl.getDecks(CorpQualifierTypeId);
        }
        public CaseProductStreamListCl getCPSByQualifierType(CorpQualifierTypeEnum qualType)
        {
            if (caseProductStreamCl == null)
                caseProductStreamCl = new CaseProductStreamCl(phdAdo);
            return caseProductStreamCl.getCPSByQualifierType(qualType, caseProductStreamCl);
        }

        public CaseProductStreamListCl getCPSByStreamCategoryType(StreamTypeEnum sType)
        {
            if (caseProductStreamCl == null)
                caseProductStreamCl = new CaseProductStreamCl(phdAdo);
            return caseProductStreamCl.getCPSByStreamCategoryType(sType, caseProductStreamCl );
        }

        public CaseProductStreamListCl getCPSByDeckType(DeckTypesEnum deckType)
        {
            if (caseProductStreamCl == null)
                caseProductStreamCl = new CaseProductStreamCl(phdAdo);
            return caseProductStreamCl.getCPSByDeckType(deckType, caseProductStreamCl);
        }

        /// <summary>
        /// Merges rows from cpsCl into caseProductStreamList, which must already be loaded and
        /// sorted for BinarySearch. A matching row is handed to resetCaseProdStream, and a row with
        /// no match is added through AddFromRead.
        /// </summary>
        public void putCPS(CaseProductStreamListCl cpsCl)
        {
            for (int i = 0; i < cpsCl.Count; ++i)
            {
                CaseProductStreamStruc struc = cpsCl[i];
                int idx = caseProductStreamList.BinarySearch(struc);
                if (idx >= 0)
                {
                    CaseProductStreamStruc what = caseProductStreamList[idx];
                    resetCaseProdStream(ref what, struc);
                }
                else
                    caseProductStreamList.AddFromRead(cpsCl[i]);
            }
        }

        /// <summary>
        /// Copies fifteen fields, Status included, from newStruc. Fields not listed here keep their
        /// values.
        /// </summary>
        private void resetCaseProdStream(ref CaseProductStreamStruc struc, CaseProductStreamStruc newStruc)
        {
            struc.AffectEcl = newStruc.AffectEcl;
            struc.CaseProductId = newStruc.CaseProductId;
            struc.CombinedMode = newStruc.CombinedMode;
            struc.CorpProductId = newStruc.CorpProductId;
            struc.CorpStreamId = newStruc.CorpStreamId;
            struc.EclInterest = newStruc.EclInterest;
            struc.InputIntType = newStruc.InputIntType;
            struc.InputStream = newStruc.InputStream;
            struc.NetInterest = newStruc.NetInterest;
            struc.ProductLabel = newStruc.ProductLabel;
            struc.ProductType = newStruc.ProductType;
            struc.StreamAbbr = newStruc.StreamAbbr;
            struc.StreamLabel = newStruc.StreamLabel;
            struc.StreamType = newStruc.StreamType;
            struc.Status = newStruc.Status;
        }

        public ProdStreamDeckListCl getDecks(CorpQualifierTypeEnum CorpQualifierTypeId, int corpProductId)
        {
            return caseProductStreamCl.getDecks(CorpQualifierTypeId);
        }

        public ProdStreamDeckListCl getDecks()
        {
            return null;
        }

        #endregion

        #region PhaseState
        /// <summary>
        /// Runs dbo.UpdatePhaseConfiguration for the current scenario, case and projection
        /// qualifier. If the connection is not open, this method opens it, begins its own
        /// transaction, and ends and closes both in finally. If it is already open, the call joins
        /// the caller's work and leaves closing to the caller. On failure TransactionError is set
        /// before the wrapped exception is thrown.
        /// </summary>
        public void UpdatePhaseConfiguration(int newPhaseId)
        {
            bool startTrans = false;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inScenId", currentUser.ScenarioId);
            phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
            phdAdo.AddInputParameter("inActiveQualId", currentUser.ProjectionQualifierId);
            phdAdo.AddInputParameter("inNewPhaseId", newPhaseId);
            phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
            phdAdo.CmdText = "dbo.UpdatePhaseConfiguration";
            try
            {
                if (phdAdo.State != System.Data.ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    phdAdo.BeginTransaction();
                    startTrans = true;
                }
                phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                phdAdo.TransactionError = true;
                throw new Exception("Unable to update the Phase Configuration.", ex);
            }
            finally
            {
                if (startTrans)
                {
                    phdAdo.EndTransaction();
                    if (phdAdo.State > System.Data.ConnectionState.Closed)
                        phdAdo.closeConnection();
                }
            }
        }

        /// <summary>
        /// Takes the shared phase configuration instance on first use. ReadPhaseConfig(0) runs
        /// whenever phaseList is null or empty, so an empty configuration is read again on each
        /// access.
        /// </summary>
        public phdBaseListCl<ModelPhaseConfigurationStruc> PhaseConfigurationList
        {
            get
            {
                if (this.modelPhaseConfigCl==null)
                    this.modelPhaseConfigCl = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance;
                if (this.phaseList==null || this.phaseList.Count<=0)
                    ReadPhaseConfig(0);
                return phaseList;
            }
        }

        #endregion
    }
}
