/*
 * Mirrors graph segment add, change and delete events into the case's projection tree. The tree
 * runs from the first qualifier in caseProjections, through one product projection per product, to
 * its first model projection, its segment list, and each segment's schedule and deck rows. The add
 * and delete handlers return early when called from any thread other than CreatedThreadId; the
 * change handler runs under lockObj. Lookups find the product entry by CorpProductId, then the
 * model projection by id or the segment by SegNdx. Private helpers either reset the whole tree to
 * -1 ids with Insert status, or remove it bottom-up.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public partial class CurrentCaseClass
    {
        #region Internal Methods

        /// <summary>
        /// Gets and sets the LinkDate inside the first scenario's StartDate. The setter copies out
        /// the scenario and then its StartDate, changes the date, and stores both back in that
        /// order, so the change reaches the list even when these are value types; it then sets
        /// ListDirty. Like every property here, it assumes CaseScenarioList holds at least one
        /// entry.
        /// </summary>
        public System.DateTime CaseStartDate
        {
            get
            {
                return CaseScenarioList[0].StartDate.LinkDate;
            }
            set
            {
                var item = CaseScenarioList[0];
                var dateStruc = item.StartDate;
                dateStruc.LinkDate = value;
                item.StartDate = dateStruc;
                CaseScenarioList[0] = item;
                CaseScenarioList.ListDirty = true;
            }
        }

        /// <summary>
        /// Uses the same copy, change, store-back and ListDirty steps as CaseStartDate, applied to
        /// the first scenario's ExcludeSum flag.
        /// </summary>
        public bool ExcludeSum
        {
            get
            {
                return CaseScenarioList[0].ExcludeSum;
            }
            set
            {
                var item = CaseScenarioList[0];
                item.ExcludeSum = value;
                CaseScenarioList[0] = item;
                CaseScenarioList.ListDirty = true;
            }
        }

        /// <summary>
        /// Uses the same copy-out and store-back pattern for the first scenario's ExcludeVol value.
        /// </summary>
        public ExcludeVolumesEnum ExcludeVol
        {
            get
            {
                return CaseScenarioList[0].ExcludeVol;
            }
            set
            {
                var item = CaseScenarioList[0];
                item.ExcludeVol = value;
                CaseScenarioList[0] = item;
                CaseScenarioList.ListDirty = true;
            }
        }

        /// <summary>
        /// Uses the same copy-out and store-back pattern for the first scenario's ExcludeCash flag.
        /// </summary>
        public bool ExcludeCash
        {
            get
            {
                return CaseScenarioList[0].ExcludeCash;
            }
            set
            {
                var item = CaseScenarioList[0];
                item.ExcludeCash = value;
                CaseScenarioList[0] = item;
                CaseScenarioList.ListDirty = true;
            }
        }

        /// <summary>
        /// Uses the same copy-out and store-back pattern for the first scenario's MaxEcoYears. The
        /// setter takes any int as given; no range is enforced here.
        /// </summary>
        public int MaxEcoYears
        {
            get
            {
                return CaseScenarioList[0].MaxEcoYears;
            }
            set
            {
                var item = CaseScenarioList[0];
                item.MaxEcoYears = value;
                CaseScenarioList[0] = item;
                CaseScenarioList.ListDirty = true;
            }
        }

        /// <summary>
        /// Uses the same copy-out and store-back pattern for the first scenario's MinimumLife.
        /// </summary>
        public int MinimumLife
        {
            get
            {
                return CaseScenarioList[0].MinimumLife;
            }
            set
            {
                var item = CaseScenarioList[0];
                item.MinimumLife = value;
                CaseScenarioList[0] = item;
                CaseScenarioList.ListDirty = true;
            }
        }

        /// <summary>
        /// Uses the same copy-out and store-back pattern for the first scenario's ExtendedLife.
        /// </summary>
        public int ExtendedLife
        {
            get
            {
                return CaseScenarioList[0].ExtendedLife;
            }
            set
            {
                var item = CaseScenarioList[0];
                item.ExtendedLife = value;
                CaseScenarioList[0] = item;
                CaseScenarioList.ListDirty = true;
            }
        }

        /// <summary>
        /// Adds a graph segment to the product projection for its CorpProductId. When the product
        /// has no entry yet, it builds a whole new chain: product projection, model projection
        /// labelled "Auto Add", and one segment. Otherwise it inserts the segment into the first
        /// model projection of the existing product entry. Any ModelProjectionId it assigns is
        /// written back into data.DbData for the caller.
        /// </summary>
        public void SegmentWasAdded(object sender, PhdDbEventArgs<GraphSegmentInfoStruc> data)
        {
            int cppNdx;
            ModelProjectionStruc modelPrj;
            GraphSegmentInfoStruc newItem = data.DbData;
            CaseProductProjectionStruc cpp = new CaseProductProjectionStruc();

            //don't process deleted records
            if (newItem.Status == RecordStatus.Delete)
                return;

            //dont' process events from any thread other than the one that created this collection
            if (CreatedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                return;
            }

            // These three locals are filled in either branch below. The schedule local is reused
            // for every schedule row.
            modelPrj = new ModelProjectionStruc();
            ModelProjSegmentStruc modelProjSegment = new ModelProjSegmentStruc();
            ModelProjSchedSegmentStruc modelProdSchedule = new ModelProjSchedSegmentStruc();
            GraphSegmentDeckStruc deckItem;

            // FindCpp matches on ProductId only. The qualifier id set on the probe is not
            // compared.
            cpp.CaseProjectionQualifierId = caseProjections[0].CaseProjectionQualifierId;
            cpp.ProductId = newItem.CorpProductId;
            cppNdx = FindCpp(ref cpp);
            // An empty product list also makes FindCpp return -1, so both tests send the call down
            // the new-product path.
            if (caseProjections[0].productProjectionList.Count <= 0 || cppNdx < 0)
            {
                //add CPP and make it the current one
                modelPrj.ModelProjectionId = seqGen.NextValue;
                // The args get the copy carrying the new id; without this the sender would not
                // learn which model projection now owns its segment.
                newItem.ModelProjectionId = modelPrj.ModelProjectionId;
                data.DbData = newItem;
                cpp.CaseProductProjectionId = seqGen.NextValue;
                cpp.BeginCumOffset = 0;
                cpp.QiOffset = 0;
                cpp.BeginCumOffset = 0;
                cpp.ProductId = newItem.CorpProductId;
                // The product projection, model projection, start date and segment are all marked
                // Insert, so each is saved as a new row.
                cpp.Status = RecordStatus.Insert;
                cpp.modelProjections = new phdBaseListCl<ModelProjectionStruc>();

                modelPrj.CumXProductId = MajorPhaseId;
                modelPrj.BeginCum = newItem.BegCum;
                modelPrj.CumXProductId = MajorPhaseId;
                modelPrj.Label = "Auto Add";
                // The new projection starts at the segment's own date, with LinkType Link_Eop.
                modelPrj.StartDate = new CorpLinkDateStruc();
                modelPrj.StartDate.Clear();
                modelPrj.StartDate.LinkDate = newItem.SegmentDate;
                modelPrj.StartDate.LinkType = Link_DatesEnum.Link_Eop;
                modelPrj.StartDate.Status = RecordStatus.Insert;
                modelPrj.ProjSegmentList = new phdBaseListCl<ModelProjSegmentStruc>();
                modelPrj.IsPublished = false;
                modelPrj.Status = RecordStatus.Insert;
                // The shared priming step copies rates, decline and status. Because the graph
                // segment's status is not Delete here, an Insert status gives a segment id of -1,
                // and any other status keeps SegId.
                PrimeSegmentStructure(ref modelProjSegment, ref newItem);
                modelProjSegment.Status = RecordStatus.Insert;
                // Empty lists replace nulls, so the Add calls and Count checks below never
                // dereference null.
                if (modelProjSegment.ModelProjSchedSegmentList == null)
                {
                    modelProjSegment.ModelProjSchedSegmentList = new phdBaseListCl<ModelProjSchedSegmentStruc>();
                }
                if (newItem.DeckProjectionList == null)
                {
                    newItem.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
                }
                if (newItem.DeckProjectionList.Count > 0)
                {
                    if (modelProjSegment.DeckProjectionList == null)
                    {
                        modelProjSegment.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
                    }
                    // Each deck row is copied field by field and tied to this segment through
                    // newItem.SegId.
                    for (int i = 0; i < newItem.DeckProjectionList.Count; i++)
                    {
                        deckItem = new GraphSegmentDeckStruc();
                        deckItem.ProjectionSegId = newItem.SegId;
                        deckItem.MonthOffset = newItem.DeckProjectionList[i].MonthOffset;
                        deckItem.DeckValue = newItem.DeckProjectionList[i].DeckValue;
                        deckItem.DeckSegId = newItem.DeckProjectionList[i].DeckSegId;
                        deckItem.Segment = newItem.DeckProjectionList[i].Segment;
                        deckItem.Status = newItem.DeckProjectionList[i].Status;
                        modelProjSegment.DeckProjectionList.Add(deckItem);
                    }
                }
                //handle Schedule Events
                if (newItem.SchedSegList.Count > 0)
                {
                    // Schedule rows keep their own ProjectionSegId and SchedSegId on this path.
                    for (int i = 0; i < newItem.SchedSegList.Count; i++)
                    {
                        modelProdSchedule.MonthOffset = newItem.SchedSegList[i].MonthOffset;
                        modelProdSchedule.ProductValue = newItem.SchedSegList[i].ProductValue;
                        modelProdSchedule.ModelProjSegmentId = newItem.SchedSegList[i].ProjectionSegId;
                        modelProdSchedule.ModelProjSchedSegmentId = newItem.SchedSegList[i].SchedSegId;
                        modelProdSchedule.Status = newItem.SchedSegList[i].Status;
                        modelProjSegment.ModelProjSchedSegmentList.Add(modelProdSchedule);
                    }
                }
                // The chain is assembled from the bottom up: the segment goes into the projection,
                // the projection into the product entry, and that entry into the first qualifier's
                // list.
                modelPrj.ProjSegmentList.Add(modelProjSegment);
                cpp.modelProjections.Add(modelPrj);
                caseProjections[0].productProjectionList.Add(cpp);
            }
            else
            {
                // The product exists, so the segment is attached to modelProjections[0] of that
                // product entry, and its projection id is filled from there.
                if (modelProjSegment.ModelProjectionId == 0)
                {
                    modelProjSegment.ModelProjectionId = caseProjections[0].productProjectionList[cppNdx].modelProjections[0].ModelProjectionId;
                    newItem.ModelProjectionId = modelProjSegment.ModelProjectionId;
                    data.DbData = newItem;
                }
                //the product already exists so we will add to the list
                //find our starting point date
                if (newItem.SegNdx == 0)
                {
                    // A first segment moves the projection start date. A start date still pending
                    // Insert is replaced whole by the segment's link date; otherwise only its
                    // LinkDate is copied. In both cases the date and the projection are marked
                    // Change and stored back.
                    modelPrj = caseProjections[0].productProjectionList[cppNdx].modelProjections[0];
                    if (modelPrj.StartDate.Status != RecordStatus.Insert)
                    {
                        modelPrj.StartDate.LinkDate = newItem.linkDate.LinkDate;
                        modelPrj.StartDate.Status = RecordStatus.Change;
                    }
                    else
                    {
                        modelPrj.StartDate = newItem.linkDate;
                        modelPrj.StartDate.Status = RecordStatus.Change;
                    }
                    modelPrj.Status = RecordStatus.Change;
                    //put the prj object back into its collection
                    caseProjections[0].productProjectionList[cppNdx].modelProjections[0] = modelPrj;
                }
                modelProjSegment.Status = newItem.Status;
                modelProjSegment.Qi = newItem.Q_Beg;
                modelProjSegment.Qf = newItem.Q_End;
                modelProjSegment.Segment = newItem.SegNdx;
                modelProjSegment.BFactor = newItem.BFactor;
                modelProjSegment.ModelProjectionId = newItem.ModelProjectionId;
                // SegmentLength is measured in whole seconds. For example, a segment from the 1st
                // to the 31st of a month spans 30 days, which gives 30 × 86,400 = 2,592,000. Deck
                // projections skip this step and keep their existing value.
                if (newItem.TypeCurve != Projection_TypesEnum.Proj_DeckProjection)
                {
                    System.TimeSpan tsLen = new System.TimeSpan(newItem.SegmentEnd.Ticks - newItem.SegmentDate.Ticks);
                    modelProjSegment.SegmentLength = System.Convert.ToInt64(tsLen.TotalSeconds);
                }
                modelProjSegment.Decline = newItem.Decline;
                modelProjSegment.DMin = newItem.DeclMin;
                // This path takes SegmentCum from EndCum, while PrimeSegmentStructure takes it
                // from segmentCum.
                modelProjSegment.SegmentCum = newItem.EndCum;
                modelProjSegment.SolveFor = newItem.SolveFor;
                modelProjSegment.BFactor = newItem.BFactor;
                modelProjSegment.DeclineType = newItem.DeclineType; //general type volume, fract of Energy etc
                modelProjSegment.LockScheduledVolume = newItem.LockScheduledVolume;
                modelProjSegment.ProjectionType = (int)newItem.TypeCurve;
                modelProjSegment.ModelProjSegmentId = newItem.SegId;
                modelProjSegment.Status = newItem.Status;
                if (modelProjSegment.ModelProjSchedSegmentList == null)
                {
                    modelProjSegment.ModelProjSchedSegmentList = new phdBaseListCl<ModelProjSchedSegmentStruc>();
                }
                // Both of the segment's child lists are made non-null before rows are added, so
                // later walks such as insertProjSegments can read Count safely.
                if (modelProjSegment.DeckProjectionList == null)
                {
                    modelProjSegment.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
                }
                if (newItem.DeckProjectionList == null)
                {
                    newItem.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
                }
                if (newItem.DeckProjectionList.Count > 0)
                {
                    if (modelProjSegment.DeckProjectionList == null)
                    {
                        modelProjSegment.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
                    }
                    for (int i = 0; i < newItem.DeckProjectionList.Count; i++)
                    {
                        deckItem = new GraphSegmentDeckStruc();
                        deckItem.ProjectionSegId = newItem.SegId;
                        deckItem.MonthOffset = newItem.DeckProjectionList[i].MonthOffset;
                        deckItem.DeckValue = newItem.DeckProjectionList[i].DeckValue;
                        deckItem.DeckSegId = newItem.DeckProjectionList[i].DeckSegId;
                        deckItem.Segment = newItem.DeckProjectionList[i].Segment;
                        deckItem.Status = newItem.DeckProjectionList[i].Status;
                        modelProjSegment.DeckProjectionList.Add(deckItem);
                    }
                }
                //handle Schedule Events
                if (newItem.SchedSegList.Count > 0)
                {
                    // Unlike the new-product path, schedule rows here point at this segment's
                    // SegId rather than at their own ProjectionSegId.
                    for (int i = 0; i < newItem.SchedSegList.Count; i++)
                    {
                        modelProdSchedule.ModelProjSegmentId = newItem.SegId;
                        modelProdSchedule.MonthOffset = newItem.SchedSegList[i].MonthOffset;
                        modelProdSchedule.ProductValue = newItem.SchedSegList[i].ProductValue;
                        modelProdSchedule.ModelProjSchedSegmentId = newItem.SchedSegList[i].SchedSegId;
                        modelProdSchedule.Status = newItem.SchedSegList[i].Status;
                        modelProjSegment.ModelProjSchedSegmentList.Add(modelProdSchedule);
                    }
                }
                modelProjSegment.Status = newItem.Status;
                // SegNdx serves as the position in the segment list, so it must lie between 0 and
                // the current count. For example, SegNdx 2 with two existing segments places the
                // new one last.
                caseProjections[0].productProjectionList[cppNdx].modelProjections[0].ProjSegmentList.Insert(modelProjSegment.Segment, modelProjSegment);
            }
        }

        /// <summary>
        /// Scans the first qualifier's product list in order and returns the index of the first
        /// entry whose ProductId matches. It returns -1 when the list is null, empty or has no
        /// match. The ref argument is only read.
        /// </summary>
        private int FindCpp(ref CaseProductProjectionStruc cpp)
        {
            int retval = -1;

            if (caseProjections[0].productProjectionList == null || caseProjections[0].productProjectionList.Count <= 0)
            {
                return retval;
            }
            CaseProductProjectionStruc item;
            for (int i = 0; i < caseProjections[0].productProjectionList.Count; i++)
            {
                item = caseProjections[0].productProjectionList[i];
                if (item.ProductId == cpp.ProductId)
                {
                    retval = i;
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Rewrites an existing segment from the changed graph segment, holding lockObj for the
        /// whole update. It locates the product entry, which throws if the entry is missing, and
        /// updates projection-level data when this is the first segment. It then primes the stored
        /// segment, rebuilds its deck and schedule lists, and stores both the segment and the
        /// updated graph segment back.
        /// </summary>
        public void SegmentWasChanged(object sender, PhdDbEventArgs<GraphSegmentInfoStruc> data)
        {
            lock (lockObj)
            {
                GraphSegmentInfoStruc newSed = data.DbData;
                ModelProjSegmentStruc modelProjSegItem;
                ModelProjectionStruc prj;
                int cppNdx;
                GraphSegmentDeckStruc deckItem;
                ModelProjSchedSegmentStruc schedItem;
                ModelProjSchedSegmentStruc emptySchedItem;

                //don't process deleted records
                if (newSed.Status == RecordStatus.Delete)
                    return;

                //find the index for the CPP to which we are adding this segment
                //By design the caller cannot add a segment until
                //after adding the CPP to Projection Lists
                //If they try to add a product I cannot find we have a serious problem in the UI
                cppNdx = LocateCaseProductProjection(ref newSed);

                // Segments always live under the product's first model projection, so this assumes
                // that projection exists.
                prj = caseProjections[0].productProjectionList[cppNdx].modelProjections[0];
                if (newSed.SegNdx == 0)
                {
                    // Only the first segment carries the projection's cumulative baseline, start
                    // date and IsPublished flag.
                    prj.CumXProductId = MajorPhaseId;
                    prj.BeginCum = newSed.BegCum;
                    // With no link date supplied, one is built from the projection's start date,
                    // with LinkType Link_Eop and the segment's own date.
                    if (newSed.linkDate == null)
                    {
                        if (newSed.SegNdx <= 0)
                        {
                            newSed.linkDate = new CorpLinkDateStruc();
                            newSed.linkDate = prj.StartDate;
                            newSed.linkDate.LinkType = Link_DatesEnum.Link_Eop;
                            newSed.linkDate.LinkDate = newSed.SegmentDate;
                        }
                        else
                        {
                            newSed.linkDate = prj.StartDate;
                        }
                    }
                    prj.StartDate = newSed.linkDate;
                    //start date has changed mark the header as updated
                    //start dates can only be changed on a first segment
                    prj.IsPublished = newSed.IsPublished;
                    //update but leave insert untouched
                    if (prj.Status != RecordStatus.Insert)
                    {
                        // A projection still pending Insert keeps that status, so it is inserted
                        // rather than updated on save.
                        prj.Status = RecordStatus.Change;
                    }
                    caseProjections[0].productProjectionList[cppNdx].modelProjections[0] = prj;
                }
                // The stored segment is found by position, so SegNdx must index an existing entry.
                modelProjSegItem = prj.ProjSegmentList[newSed.SegNdx];
                //set up the new model segment
                PrimeSegmentStructure(ref modelProjSegItem, ref newSed);
                // A missing projection id is filled on both the model segment and the graph
                // segment; the graph copy returns to the caller through data.DbData.
                if (newSed.ModelProjectionId == 0)
                {
                    modelProjSegItem.ModelProjectionId = prj.ModelProjectionId;
                    newSed.ModelProjectionId = prj.ModelProjectionId;
                }
                if (newSed.DeckProjectionList == null)
                {
                    newSed.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
                }
                //handle the decks
                if (newSed.DeckProjectionList.Count > 0)
                {
                    //if we have need of clearing then we want to mark the prior numbers'
                    //status as deleted
                    modelProjSegItem.DeckProjectionList.Clear();
                    // The deck list is emptied and rebuilt from the incoming rows only when at
                    // least one row arrives. An empty incoming list leaves the stored decks
                    // untouched.
                    for (int i = 0; i < newSed.DeckProjectionList.Count; i++)
                    {
                        deckItem = new GraphSegmentDeckStruc();
                        deckItem.DeckValue = newSed.DeckProjectionList[i].DeckValue;
                        deckItem.MonthOffset = newSed.DeckProjectionList[i].MonthOffset;
                        //new decks will have a zero or -1 in their ExpXXXXXX_ID
                        if (newSed.DeckProjectionList[i].ProjectionSegId <= 0)
                        {
                            // Rows with no parent id are tied to this segment's SegId.
                            deckItem.ProjectionSegId = newSed.SegId;
                        }
                        else
                        {
                            deckItem.ProjectionSegId = newSed.DeckProjectionList[i].ProjectionSegId;
                        }
                        deckItem.DeckSegId = newSed.DeckProjectionList[i].DeckSegId;
                        deckItem.Segment = newSed.DeckProjectionList[i].Segment;
                        deckItem.Status = newSed.DeckProjectionList[i].Status;
                        // A row with no DeckSegId has never been saved, so it is forced to Insert
                        // whatever status it arrived with.
                        if (deckItem.DeckSegId <= 0)
                        {
                            deckItem.Status = RecordStatus.Insert;
                        }
                        else
                        {
                            deckItem.Status = newSed.DeckProjectionList[i].Status;
                        }
                        modelProjSegItem.DeckProjectionList.Add(deckItem);
                    }
                    if (newSed.DeckProjectionList.DeletedList.Count > 0)
                    {
                        // Deleted deck rows are passed on as bare entries that carry only their
                        // DeckSegId.
                        for (int i = 0; i < newSed.DeckProjectionList.DeletedList.Count; i++)
                        {
                            deckItem = new GraphSegmentDeckStruc();
                            deckItem.DeckSegId = newSed.DeckProjectionList.DeletedList[i].DeckSegId;
                            modelProjSegItem.DeckProjectionList.DeletedList.Add(deckItem);
                        }
                    }
                }
                //handle Schedule Events (Sales)
                if (newSed.SchedSegList.Count > 0)
                {
                    // Schedule rows are rebuilt the same way: new rows with an id of 0 or less
                    // become Insert, and rows that already have an id keep their incoming status.
                    modelProjSegItem.ModelProjSchedSegmentList.Clear();
                    for (int i = 0; i < newSed.SchedSegList.Count; i++)
                    {
                        schedItem = new ModelProjSchedSegmentStruc();
                        schedItem.MonthOffset = newSed.SchedSegList[i].MonthOffset;
                        schedItem.ProductValue = newSed.SchedSegList[i].ProductValue;
                        schedItem.ModelProjSegmentId = newSed.SchedSegList[i].ProjectionSegId;
                        //get the record Id if we have one
                        schedItem.ModelProjSchedSegmentId = newSed.SchedSegList[i].SchedSegId;
                        //if the schedule element has no ID mark it as inserted
                        //these are deleted during the clear count above but we
                        //store the item only if it has a valid ID
                        if (schedItem.ModelProjSchedSegmentId <= 0)
                        {
                            schedItem.Status = RecordStatus.Insert;
                        }
                        else
                        {
                            schedItem.Status = newSed.SchedSegList[i].Status;
                        }
                        modelProjSegItem.ModelProjSchedSegmentList.Add(schedItem);
                    }
                    //we want to notify the calling method to delete items
                    if (newSed.SchedSegList.DeletedList.Count > 0)
                    {
                        // Deleted schedule ids are copied as cleared entries carrying only the id.
                        for (int i = 0; i < newSed.SchedSegList.DeletedList.Count; i++)
                        {
                            emptySchedItem = new ModelProjSchedSegmentStruc();
                            emptySchedItem.Clear();
                            emptySchedItem.ModelProjSchedSegmentId = newSed.SchedSegList.DeletedList[i].SchedSegId;
                            modelProjSegItem.ModelProjSchedSegmentList.DeletedList.Add(emptySchedItem);
                        }
                    }
                }
                else if (modelProjSegItem.ModelProjSchedSegmentList.Count > 0)
                {
                    // No incoming schedule rows while the segment still holds some means the
                    // schedule was emptied, so the stored list is cleared to match.
                    modelProjSegItem.ModelProjSchedSegmentList.Clear();
                }

                if (newSed.SchedSegList.DeletedList.Count > 0)
                {
                    // This runs whether or not the block above ran. It leaves the segment's
                    // deleted schedule list holding only the incoming deleted ids, one entry each.
                    modelProjSegItem.ModelProjSchedSegmentList.DeletedList.Clear();
                    for (int i = 0; i < newSed.SchedSegList.DeletedList.Count; i++)
                    {
                        schedItem = new ModelProjSchedSegmentStruc();
                        schedItem.ModelProjSchedSegmentId = newSed.SchedSegList.DeletedList[i].SchedSegId;
                        modelProjSegItem.ModelProjSchedSegmentList.DeletedList.Add(schedItem);
                    }
                }
                // As with the projection, a segment pending Insert keeps that status; anything
                // else becomes Change.
                if (modelProjSegItem.Status != RecordStatus.Insert)
                {
                    modelProjSegItem.Status = RecordStatus.Change;
                }
                // The segment is stored back at SegNdx, and the graph segment, with any filled ids
                // or link date, goes back into the args.
                prj.ProjSegmentList[newSed.SegNdx] = modelProjSegItem;
                data.DbData = newSed;
            }
            return;
        }

        /// <summary>
        /// Removes a graph segment from its product's model projection. If that projection holds
        /// one segment or none, the projection and its whole product entry are removed instead. The
        /// handler returns early for calls from another thread or for a CorpProductId of 0 or less.
        /// It throws if the product or the model projection cannot be found.
        /// </summary>
        public void SegmentWasDeleted(object sender, PhdDbEventArgs<GraphSegmentInfoStruc> data)
        {
            int cppNdx;
            int mprjNdx;
            int mprjSegNdx;
            GraphSegmentInfoStruc newItem = data.DbData;
            ModelProjectionStruc modelPrj = new ModelProjectionStruc();
            ModelProjSegmentStruc modelPrjSeg = new ModelProjSegmentStruc();


            //don't process events from any thread other than the one that created this collection
            if (CreatedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                return;
            }
            //perfect client side call should have been braken if no product id exists
            if (newItem.CorpProductId <= 0)
                return;


            //localize the left over CPP 
            cppNdx = LocateCaseProductProjection(ref newItem);
            //get its modelProjection index, all segments should be under (0)
            mprjNdx = LocateModelProjIndex(ref newItem, cppNdx);
            // LocateModelProjIndex returns -1 when no projection carries the segment's
            // ModelProjectionId.
            if (mprjNdx < 0)
            {
                throw new System.Exception("Attempt to delete segment that does not exist. Model Projection Id input " + newItem.ModelProjectionId);
            }
            modelPrj = this.caseProjections[0].productProjectionList[cppNdx].modelProjections[mprjNdx];
            //find this segment's index then we can delete it, this list is handled locally
            //on both the client and the server (in the database)
            //so we don't need to save it as deleted
            if (modelPrj.ProjSegmentList.Count <= 1)
            {
                //simple case, we are deleting the last segment, we should have CaseProductProjection, and this should be the
                //only modeProjection inside of it. delete them both.
                caseProjections[0].productProjectionList[cppNdx].modelProjections.RemoveAt(mprjNdx);
                // The projection is removed first, then its product entry, using the same cppNdx.
                caseProjections[0].productProjectionList.RemoveAt(cppNdx);
            }
            else
            {
                // The probe carries only ModelProjectionId and Segment, so the search must be able
                // to locate the entry from those two fields.
                modelPrjSeg.ModelProjectionId = newItem.ModelProjectionId;
                modelPrjSeg.Segment = newItem.SegNdx;
                mprjSegNdx = modelPrj.ProjSegmentList.BinarySearch(modelPrjSeg);
                modelPrj.ProjSegmentList.RemoveAt(mprjSegNdx);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies the graph segment's rate, decline, type and status fields onto a model segment.
        /// It is shared by the add and change handlers.
        /// </summary>
        private void PrimeSegmentStructure(ref ModelProjSegmentStruc segStruc, ref GraphSegmentInfoStruc gsiStruc)
        {
            segStruc.Qi = gsiStruc.Q_Beg;
            segStruc.Qf = gsiStruc.Q_End;
            segStruc.Segment = gsiStruc.SegNdx;
            segStruc.Status = gsiStruc.Status;
            // An Insert segment gets id -1 so the save treats it as new; any other status keeps
            // the graph's SegId.
            if (segStruc.Status == RecordStatus.Insert)
                segStruc.ModelProjSegmentId = -1;
            else
                segStruc.ModelProjSegmentId = gsiStruc.SegId;
            segStruc.BFactor = gsiStruc.BFactor;
            segStruc.ModelProjectionId = gsiStruc.ModelProjectionId;

            if (gsiStruc.TypeCurve != Projection_TypesEnum.Proj_DeckProjection)
            {
                // Gives the length in seconds from the tick difference. For example, a segment
                // lasting one day gives 86,400; deck projections are skipped.
                System.TimeSpan tsLen = new System.TimeSpan(gsiStruc.SegmentEnd.Ticks - gsiStruc.SegmentDate.Ticks);
                segStruc.SegmentLength = System.Convert.ToInt64(tsLen.TotalSeconds);
            }
            segStruc.Decline = gsiStruc.Decline;
            segStruc.DMin = gsiStruc.DeclMin;
            segStruc.SegmentCum = gsiStruc.segmentCum;
            segStruc.SolveFor = gsiStruc.SolveFor;
            segStruc.BFactor = gsiStruc.BFactor;
            segStruc.DeclineType = gsiStruc.DeclineType; //general type volume, fract of Energy etc
            segStruc.LockScheduledVolume = gsiStruc.LockScheduledVolume;
            segStruc.ProjectionType = (int)gsiStruc.TypeCurve;
        }
        /// <summary>
        /// Finds a model projection by binary search on ModelProjectionId, using a probe that
        /// carries only that id, and returns the element at the index found.
        /// </summary>
        private ModelProjectionStruc LocateModelProjection(ref GraphSegmentInfoStruc gsiStruc, int cqpNdx)
        {
            int ndx;
            ModelProjectionStruc mpStruc = new ModelProjectionStruc();
            mpStruc.ModelProjectionId = gsiStruc.ModelProjectionId;
            ndx = this.caseProjections[0].productProjectionList[cqpNdx].modelProjections.BinarySearch(mpStruc);
            mpStruc = this.caseProjections[0].productProjectionList[cqpNdx].modelProjections[ndx];
            return mpStruc;
        }
        //helper to locate the CPP
        private int LocateCaseProductProjection(ref GraphSegmentInfoStruc gsiStruc)
        {
            int retval;
            CaseProductProjectionStruc cppStruc = new CaseProductProjectionStruc();

            // The null check and the no-match check below both throw, so callers always receive a
            // valid index into the product list.
            if (caseProjections[0].productProjectionList == null)
            {
                throw new System.Exception("This segment does not contain a Product projection.");
            }
            cppStruc.CaseProjectionQualifierId = caseProjections[0].CaseProjectionQualifierId;
            cppStruc.ProductId = gsiStruc.CorpProductId;
            retval = FindCpp(ref cppStruc);
            if (retval < 0)
            {
                throw new System.Exception("The Product for the requested segment is not currently on the graph, add the product and try again.");
            }
            return retval;
        }
        /// <summary>
        /// Scans the product's model projections in order for the first one whose id matches the
        /// graph segment's, returning -1 if none does.
        /// </summary>
        private int LocateModelProjIndex(ref GraphSegmentInfoStruc gsiStruc, int cqpNdx)
        {
            int retval = -1;
            phdBaseListCl<ModelProjectionStruc> mpStruc = this.caseProjections[0].productProjectionList[cqpNdx].modelProjections;
            for (int i = 0; i < mpStruc.Count; i++)
            {
                if (mpStruc[i].ModelProjectionId == gsiStruc.ModelProjectionId)
                {
                    retval = i;
                    break;
                }
            }
            return retval;
        }


        /// <summary>
        /// Helper method for events the SegId field is not available
        /// Some events don't have an actual SegId ie delete a segment
        /// During this event we need to get the same segment we will
        /// actually make the change on and set the
        /// newly adding segments ModelProjectionId
        /// </summary>
        /// <param name="sender">Not Used</param>
        /// <param name="data">GraphSegmentInfoStruc has the Task we need</param>
        private void SetSegmentModel(object sender, PhdDbEventArgs<GraphSegmentInfoStruc> data)
        {
            int index;
            GraphSegmentInfoStruc segment = data.DbData;
            GraphSegmentInfoStruc model = new GraphSegmentInfoStruc();
            ProjectionChangedStruct ck = new ProjectionChangedStruct();
            // Without segment lists there is nothing to update.
            if (graphSegmentInfoLists == null)
                return;
            // The lookup key combines the case id, the current user's scenario, and the segment's
            // product and qualifier.
            ck.CasecaseId = CaseCaseId;
            ck.CorpScenarioId = this.currentUser.ScenarioId;
            ck.CorpProductId = segment.CorpProductId;
            ck.QualifierId = segment.CorpQualifierId;
            // A negative index means no list exists for this key, and the method makes no change.
            index = this.graphSegmentInfoLists.Keys.IndexOf(ck);
            if (index >= 0)
            {
                phdBaseListCl<GraphSegmentInfoStruc> tmp = this.graphSegmentInfoLists.Values[index];
                for (int i = 0; i < tmp.Count; i++)
                {
                    // Only the first entry with the same SegNdx is updated, and the method returns
                    // right after it.
                    if (tmp[i].SegNdx == segment.SegNdx)
                    {
                        model = tmp[i];
                        // data.Data must hold a boxed int; any other value makes this unboxing
                        // cast throw.
                        model.ModelProjectionId = (int)data.Data;
                        tmp[i] = model;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Resets every product projection under the given qualifier, and everything below it, to
        /// Insert with -1 ids. It then keeps the qualifier itself as a Change under origId when
        /// updatePq is true, or marks it Insert with id -1. In both cases it stamps the current
        /// user's qualifier, stores the result as caseProjections[0], and sets
        /// CaseProjections.ListDirty.
        /// </summary>
        private void markProjectionsInserted(int caseId, int qualId, CaseProjectionQualifierStruc struc, int origId, bool updatePq)
        {
            markProductProjectionsInserted(struc.productProjectionList);
            //we may need to insert the projection qualifier if we are saving this case for the first time.
            if (updatePq)
            {
                struc.CaseProjectionQualifierId = origId;
                struc.CorpQualifierId = currentUser.ProjectionQualifierId;
                struc.Status = RecordStatus.Change;
                CaseProjections.ListDirty = true;
                caseProjections[0] = struc;
            }
            else
            {
                struc.CaseProjectionQualifierId = -1;
                struc.CorpQualifierId = currentUser.ProjectionQualifierId;
                struc.Status = RecordStatus.Insert;
                CaseProjections.ListDirty = true;
                caseProjections[0] = struc;
            }
        }

        /// <summary>
        /// Looks up the primary qualifier row for the case and the current user's projection
        /// qualifier. It returns false and fills both out values from the first row when a row
        /// exists; otherwise it returns true with both values set to 0.
        /// </summary>
        private bool isPrimaryEmpty(int caseId, out int projectionId, out int phaseId)
        {
            bool retVal = true;
            bool openedConnection = false;
            projectionId = 0;
            phaseId = 0;

            //load the projection and phase for the primary qualifier, if it doesn't exist return empty = true;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inCaseId", caseId);
            phdAdo.AddInputParameter<int>("inQualId", PRIVARA.Common.CurrentUserClass.Instance.ProjectionQualifierId);
            phdAdo.CmdType = System.Data.CommandType.Text;
            phdAdo.CmdText = "select pq.CaseProjectionQualifierId, pq.ModelPhaseConfigurationId\r\n"
                            + "        from cases.ProjectionQualifier pq\r\n"
                            + "        where pq.CaseCaseId = @inCaseId and \r\n"
                            + "              pq.CorpQualifierId = @inQualId;";
            // The connection is opened only when not already open, and the flag makes sure only a
            // connection opened here is closed here, so a caller's open connection stays open.
            if (phdAdo.State != System.Data.ConnectionState.Open)
            {
                phdAdo.openConnection();
                openedConnection = true;
            }
            phdAdo.ExecuteReader();
            // Only the first row is read; column 0 is the qualifier id and column 1 is the phase
            // configuration id.
            if (phdAdo.Read())
            {
                projectionId = phdAdo.GetInt32(0);
                phaseId = phdAdo.GetInt32(1);
                retVal = false;
            }
            if (openedConnection)
                phdAdo.closeConnection();
            return retVal;
        }

        /// <summary>
        /// Walks each product projection, first resetting its model projections and their segments,
        /// then marking the product itself Insert with both of its ids set to -1. An empty list
        /// leaves ListDirty untouched.
        /// </summary>
        private void markProductProjectionsInserted(phdBaseListCl<CaseProductProjectionStruc> products)
        {
            CaseProductProjectionStruc struc;

            for (int i = 0; i < products.Count; i++)
            {
                struc = products[i];
                markModelProjectionsInserted(struc.modelProjections);
                struc.Status = RecordStatus.Insert;
                struc.CaseProjectionQualifierId = -1;
                struc.CaseProductProjectionId = -1;
                products[i] = struc;
                products.ListDirty = true;
            }
        }

        /// <summary>
        /// Marks each model projection and its segments for insert with id -1. Each element is
        /// replaced in place, so the count never changes and walking backwards gives the same
        /// result.
        /// </summary>
        private void markModelProjectionsInserted(phdBaseListCl<ModelProjectionStruc> modelList)
        {
            ModelProjectionStruc struc;

            for (int i = modelList.Count - 1; i >= 0; i--)
            {
                struc = modelList[i];
                insertProjSegments(struc.ProjSegmentList);
                struc.Status = RecordStatus.Insert;
                struc.ModelProjectionId = -1;
                modelList[i] = struc;
                modelList.ListDirty = true;
            }
        }

        /// <summary>
        /// Resets each segment's schedule and deck rows before the segment itself. This requires
        /// both child lists to be non-null, because their Count is read directly.
        /// </summary>
        private void insertProjSegments(phdBaseListCl<ModelProjSegmentStruc> segs)
        {
            ModelProjSegmentStruc struc;
            for (int i = segs.Count - 1; i >= 0; i--)
            {
                struc = segs[i];
                if (struc.ModelProjSchedSegmentList.Count > 0)
                {
                    insertSchedSegments(segs[i].ModelProjSchedSegmentList);
                }
                if (struc.DeckProjectionList.Count > 0)
                {
                    insertDeckSegments(segs[i].DeckProjectionList);
                }
                struc.Status = RecordStatus.Insert;
                struc.ModelProjSegmentId = -1;
                segs[i] = struc;
                segs.ListDirty = true;
            }
        }

        /// <summary>
        /// Gives every schedule row Insert status and id -1, so each is saved as a new row.
        /// </summary>
        private void insertSchedSegments(phdBaseListCl<ModelProjSchedSegmentStruc> sched)
        {
            ModelProjSchedSegmentStruc struc;
            for (int i = sched.Count - 1; i >= 0; i--)
            {
                struc = sched[i];
                struc.Status = RecordStatus.Insert;
                struc.ModelProjSchedSegmentId = -1;
                sched[i] = struc;
                sched.ListDirty = true;
            }
        }


        /// <summary>
        /// Gives every deck row Insert status and DeckSegId -1, so each is saved as a new row.
        /// </summary>
        private void insertDeckSegments(phdBaseListCl<GraphSegmentDeckStruc> decks)
        {
            GraphSegmentDeckStruc struc;
            for (int i = decks.Count - 1; i >= 0; i--)
            {
                struc = decks[i];
                struc.Status = RecordStatus.Insert;
                struc.DeckSegId = -1;
                decks[i] = struc;
                decks.ListDirty = true;
            }
        }

        /// <summary>
        /// Empties the first qualifier's product list from the end, then removes that qualifier
        /// from caseProjections. Entries below the product level are not visited here.
        /// </summary>
        private void markProjectionsDeleted(int qualId = 0)
        {
            CaseProjectionQualifierStruc struc;

            struc = caseProjections[0];
            for (int i = struc.productProjectionList.Count - 1; i >= 0; i--)
            {
                struc.productProjectionList.RemoveAt(i);
            };
            caseProjections.RemoveAt(0);
        }

        /// <summary>
        /// Removes each product projection from the end, clearing its model projections first, so
        /// children go before their parent. Working backwards keeps the remaining indices valid as
        /// items are removed.
        /// </summary>
        private void markProductProjectionsDeleted(phdBaseListCl<CaseProductProjectionStruc> produtList)
        {
            for (int i = produtList.Count - 1; i >= 0; i--)
            {
                markModelProjectionsDelete(produtList[i].modelProjections);
                produtList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Clears each model projection's segments, then removes the projection itself, from last
        /// to first.
        /// </summary>
        private void markModelProjectionsDelete(phdBaseListCl<ModelProjectionStruc> modelList)
        {
            for (int i = modelList.Count - 1; i >= 0; i--)
            {
                deleteProjSegments(modelList[i].ProjSegmentList);
                modelList.RemoveAt(i);
            }
        }
        /// <summary>
        /// Clears each segment's schedule and deck rows before removing the segment. Both child
        /// lists must be non-null.
        /// </summary>
        private void deleteProjSegments(phdBaseListCl<ModelProjSegmentStruc> segs)
        {
            for (int i = segs.Count - 1; i >= 0; i--)
            {
                if (segs[i].ModelProjSchedSegmentList.Count > 0)
                {
                    deleteSchedSegments(segs[i].ModelProjSchedSegmentList);
                }
                if (segs[i].DeckProjectionList.Count > 0)
                {
                    deleteDeckSegments(segs[i].DeckProjectionList);
                }
                segs.RemoveAt(i);
            }
        }
        /// <summary>
        /// Removes schedule rows one at a time from the end until the list is empty.
        /// </summary>
        private void deleteSchedSegments(phdBaseListCl<ModelProjSchedSegmentStruc> sched)
        {
            for (int i = sched.Count - 1; i >= 0; i--)
            {
                sched.RemoveAt(i);
            }
        }
        /// <summary>
        /// Removes deck rows one at a time from the end until the list is empty.
        /// </summary>
        private void deleteDeckSegments(phdBaseListCl<GraphSegmentDeckStruc> decks)
        {
            for (int i = decks.Count - 1; i >= 0; i--)
            {
                decks.RemoveAt(i);
            }
        }
        #endregion
    }
}
