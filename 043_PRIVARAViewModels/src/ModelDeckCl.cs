/*
 * Wraps one deck record (_workStruc) as a view model and keeps an observable list of
 * ModelDeckSegmentCl in step with the record's own segment list. Segments lie end to end.
 * AlignSegments walks the list from a given index, renumbers it, sums lengths into TotalLength and
 * moves start dates forward so no segment starts before its predecessor's start plus that
 * segment's length. Segment edits arrive through a collection monitor and trigger realignment.
 * Once Initialize has run, they also report a model change to DeckEditorHelper and invoke the
 * price callback. The static MultipleEditsAction and IgnoreEditsAction flags batch edits across
 * every deck: changed decks queue in shared static lists and are reported or reflowed when the
 * batch flag is cleared. Table-backed properties write into the record and mark it dirty, while
 * LoadList and Save move records to and from ModelDeckClass's work list.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.DeckEditor;

#endregion

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Every table-backed property reads and writes _workStruc directly, so the record handed out
    /// by the explicit cast to ModelDeckStruc is the live object behind this deck.
    /// </summary>
    public class ModelDeckCl : PhdBaseCl<ModelDeckCl>, IComparer<ModelDeckCl>
    {
        #region Private Fields and Properties

        #region Non-Model

        /// <summary>
        /// Used by UpdateLinkDate: when the resolved start falls before this year, later segments
        /// fall back to CurrentUserClass.DefaultDate instead of an offset from it.
        /// </summary>
        public const int MinValidStartYearInclusive = 1800;
        /// <summary>
        /// Months given to a segment with Length -1 (open-ended) when alignment finds it is not the
        /// last segment.
        /// </summary>
        private const int DefaultSegmentLength = 12;

        /// <summary>
        /// Shared by every deck. While MultipleEditsAction is on, decks whose values changed are
        /// queued here once each, and the MultipleEditsAction setter reports them when the batch
        /// ends.
        /// </summary>
        private static List<ModelDeckCl> _modelsToUpdate = new List<ModelDeckCl>();
        /// <summary>
        /// Shared queue of decks whose segment dates or lengths changed during a batch. Each is
        /// realigned from index 0 when the batch ends.
        /// </summary>
        private static List<ModelDeckCl> _modelsToReflow = new List<ModelDeckCl>();
        /// <summary>
        /// Holds ModelDeckSegmentList and forwards both collection changes and property changes of
        /// the contained segments to this deck's handlers.
        /// </summary>
        private readonly CollectionMonitor<ObservableCollection<ModelDeckSegmentCl>> _segmentMonitor;
        /// <summary>
        /// Re-entrancy guard. While alignment or a link-date update is writing segment properties,
        /// OnSegmentPropertyChanged ignores the resulting notifications instead of starting another
        /// reflow.
        /// </summary>
        private bool _updatingSegments;
        /// <summary>
        /// When true, AlignmentComplete reports nothing. UpdateLinkDate sets it temporarily when
        /// called with pUpdateEco false.
        /// </summary>
        private bool _disableNotify;
        /// <summary>
        /// Set only at the end of Initialize. Until then, ReportModelChange and AlignmentComplete
        /// return without notifying.
        /// </summary>
        private bool _initialized;
        private static bool _multipleEditsAction;
        private static bool _ignoreEditsAction;
        /// <summary>
        /// Kept in fields so that the same delegate instances registered with LclEvent stay
        /// referenced for the deck's lifetime.
        /// </summary>
        private readonly Func<object, PhdEventArgs<string>, bool> _onEcoStartChanged, _onProjectionChanged;
        private DateTime _resolvedStartDate;
        /// <summary>
        /// Cached wrapper around _workStruc.StartDate. The StartDate getter rebuilds it whenever
        /// the record's link date id no longer matches.
        /// </summary>
        private CorpLinkDateCl _startDate;

        #endregion

        #region Model

        private ModelDeckStruc _workStruc;
        /// <summary>
        /// Held only in the view model, not in _workStruc, so saving never writes it.
        /// </summary>
        private int _corpStreamId;

        #endregion

        #endregion

        #region Public Properties

        /// <summary>
        /// Invoked with this deck after a reported model change, and when UpdateLinkDate sets the
        /// first segment's start.
        /// </summary>
        public Action<ModelDeckCl> UpdatePriceCallback { get; set; }
        public Action<ModelDeckCl> UpdateResolvedDateCallback { get; set; }

        /// <summary>
        /// Flushes the queues only on a true-to-false transition: first every queued deck reports
        /// its change, then every queued deck realigns and notifies through UpdateSegments(0). The
        /// flag is already false at that point, so CanReportModelChange lets each report through.
        /// </summary>
        public static bool MultipleEditsAction
        {
            get => _multipleEditsAction;
            set
            {
                bool prevFlag = _multipleEditsAction;
                _multipleEditsAction = value;

                if (prevFlag && !_multipleEditsAction)
                {
                    foreach (ModelDeckCl model in _modelsToUpdate)
                    {
                        model.ReportModelChange();
                    }

                    foreach (ModelDeckCl model in _modelsToReflow)
                    {
                        model.UpdateSegments(0);
                    }
                }

                // Both queues are cleared on every assignment, so setting the flag to true while
                // it is already on discards decks queued so far.
                _modelsToUpdate.Clear();
                _modelsToReflow.Clear();
            }
        }

        /// <summary>
        /// Turning this on also turns on batching, and neither queue is fed while it is on. Turning
        /// it off writes _multipleEditsAction directly, bypassing the flush in the
        /// MultipleEditsAction setter, so edits made in between are neither reported nor reflowed.
        /// </summary>
        public static bool IgnoreEditsAction
        {
            get => _ignoreEditsAction;
            set
            {
                _ignoreEditsAction = value;
                _multipleEditsAction = _ignoreEditsAction;
            }
        }

        /// <summary>
        /// Unlike the table-backed properties, this neither compares the old value nor marks the
        /// record dirty.
        /// </summary>
        public bool IsEnergyFactor
        {
            get => _workStruc.IsEnergy;
            set
            {
                _workStruc.IsEnergy = value;
                RaisePropertyChanged("IsEnergyFactor");
            }
        }

        public DateTime ResolvedStartDate
        {
            get => _resolvedStartDate;
            set
            {
                _resolvedStartDate = value;
                RaisePropertyChanged("ResolvedStartDate");
            }
        }

        public int CurrencyId { get; set; }

        public string CurrencyText { get; set; }

        /// <summary>
        /// The getter returns whatever collection the monitor currently holds. A null collection
        /// set through here would fail at value.Any().
        /// </summary>
        public ObservableCollection<ModelDeckSegmentCl> ModelDeckSegmentList
        {
            get => _segmentMonitor.Collection;

            set
            {
                // The monitor takes the new collection first, so its handlers follow the new list.
                // The record's segment list is rebuilt from scratch only when the new list has
                // items, and an empty assignment leaves the record's old segments in place.
                _segmentMonitor.Collection = value;
                if (value.Any())
                {
                    _workStruc.ModelDeckSegmentList = new ModelDeckSegmentListCl();
                    foreach (ModelDeckSegmentStruc seg in value.Select(seg => (ModelDeckSegmentStruc)seg))
                    {
                        // The status and id are saved before Add and written back afterwards, so
                        // each record segment ends with the status and id it had on entry,
                        // whatever Add or the sign flip changed.
                        RecordStatus status = seg.Status;
                        int id = seg.ModelDeckSegmentId;
                        _workStruc.ModelDeckSegmentList.Add(seg);
                        if (status != RecordStatus.Insert && seg.ModelDeckSegmentId < 0)
                        {
                            seg.ModelDeckSegmentId *= -1;
                        }

                        seg.Status = status;
                        seg.ModelDeckSegmentId = id;
                    }

                    // Realigns the new list from the start without AlignmentComplete, so replacing
                    // the list reports no model change.
                    UpdateSegments(0, false);
                }

                RaisePropertyChanged("ModelDeckSegmentList");
            }
        }

        public double CurrencyFactor { get; set; }
        public double UnitFactor { get; set; }

        public string SegmentUnitText { get; set; }

        public event NotifyCollectionChangedEventHandler SegmentCollectionChanged;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// With pIncLoading true, the deck starts in loading state, and the Dirty setter ignores
        /// writes until loading is decremented.
        /// </summary>
        public ModelDeckCl(bool pIncLoading = false)
        {
            if (pIncLoading)
            {
                IncLoading();
            }

            _segmentMonitor = new CollectionMonitor<ObservableCollection<ModelDeckSegmentCl>>
            {
                MonitorPropertyChanged = true
            };
            _segmentMonitor.CollectionChanged += OnSegmentCollectionChanged;
            _segmentMonitor.PropertyChanged += OnSegmentPropertyChanged;

            // In design mode no record is created and _workStruc stays null, so members that read
            // it need a real record before use.
            if (!IsDesignMode())
            {
                _workStruc = new ModelDeckStruc()
                {
                    ModelDeckSegmentList = new ModelDeckSegmentListCl()
                };
            }

            //Listen to this event for when its interesting point is set.
            _onProjectionChanged = OnProjectionChanged;
            // Handlers are registered by event name with LclEvent. The two events lead to
            // UpdateLinkDate, with and without price notification.
            LclEvent.addEventItem("GraphProjectionChanged", _onProjectionChanged);

            _onEcoStartChanged = OnEcoStartChanged;
            LclEvent.addEventItem("EcoStartChanged", _onEcoStartChanged);
        }

        #endregion

        #region Methods

        #region Non-Model

        private bool OnEcoStartChanged(object sender, PhdEventArgs<string> ea)
        {
            UpdateLinkDate();
            return false;
        }

        /// <summary>
        /// Only positive values in ea.Data cause a reload. The update runs with pUpdateEco false,
        /// so realignment happens but AlignmentComplete stays silent.
        /// </summary>
        private bool OnProjectionChanged(object sender, PhdEventArgs<string> ea)
        {
            if ((int)ea.Data <= 0)
            {
                return false;
            }

            UpdateLinkDate(false);
            return false;
        }

        /// <summary>
        /// Must run once StartDate is usable. It hooks the link-date handler, stores the resolved
        /// start and aligns every segment. The flag passed as updatePrices is true only when the
        /// resolved date differs from the case's start date. _initialized is set only afterwards,
        /// so AlignmentComplete returns early either way and Initialize itself reports no change.
        /// </summary>
        public void Initialize()
        {
            StartDate.AddHandler(OnLinkDateChanged);
            DateTime resolvedDate = GetResolvedStartDate();
            bool suppress = CurrentCaseCl.Instance.StartDate.HardDate != resolvedDate;
            ResolvedStartDate = resolvedDate;
            // The alignment is bracketed by the segment type's static loading counter, which is
            // released again right after it.
            PhdBaseCl<ModelDeckSegmentCl>.IncrementLoading();
            UpdateSegments(0, suppress);
            PhdBaseCl<ModelDeckSegmentCl>.DecrementLoading();
            _initialized = true;
        }

        public ModelDeckSegmentCl AddNewSegment(bool suppressUpdate = false)
        {
            // The sequence is one past the current count. With three segments the new one gets
            // Sequence 4.
            int seqNo = ModelDeckSegmentList == null || ModelDeckSegmentList.Count == 0
                ? 1
                : ModelDeckSegmentList.Count + 1;

            // New segments get negative ids so they cannot clash with stored positive ids. The id
            // is one below the lowest id present, or -1 when no id is negative.
            int id = -1;
            if (ModelDeckSegmentList != null && ModelDeckSegmentList.Any())
            {
                // For example, ids {5, -2, 7} give Min -2 and a new id of -3, while ids {5, 7}
                // give Math.Min(5, 0) = 0 and a new id of -1.
                id = Math.Min(ModelDeckSegmentList.Min(x => x.ModelDeckSegmentId), 0) - 1;
            }

            ModelDeckSegmentCl newSegment = new ModelDeckSegmentCl(this)
            {
                ModelDeckId = ModelDeckId,
                ModelDeckSegmentId = id,
                GridId = Guid.NewGuid(),
                Sequence = seqNo,
                Dirty = RecordStatus.Insert
            };

            // Energy-factor decks give a new segment a starting AdjustedValue. The unit label is
            // upper-cased first, so the MJ/M3 match ignores case, and any other label gets 1000.
            if (CorpDeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor)
            {
                //Default Value for TC options cost
                if ((UnitText != null) && UnitText.ToUpper().Contains(@"MJ/M3"))
                {
                    newSegment.AdjustedValue = 37.432;
                }
                else
                {
                    newSegment.AdjustedValue = 1000;
                }
            }

            // The segment joins both lists here, and the deck is realigned unless the caller
            // suppresses it.
            AddSegment(newSegment, suppressUpdate);
            return newSegment;
        }

        public ModelDeckSegmentCl InsertNewSegment(int index, bool suppressUpdate = false)
        {
            // A negative index, or one at or past the end, appends through AddNewSegment. In that
            // case the segment also gets the energy-factor default value, which a mid-list insert
            // through CreateNewSegment does not get.
            bool appendRequired = index < 0 || (index >= ModelDeckSegmentList.Count);
            ModelDeckSegmentCl newSegment = null;

            if (appendRequired)
            {
                newSegment = AddNewSegment(suppressUpdate);
            }
            else
            {
                newSegment = CreateNewSegment();
                InsertSegment(newSegment, index, suppressUpdate);
            }

            return newSegment;
        }

        /// <summary>
        /// Adds to the record's list before the observable list. The observable Add then raises
        /// OnSegmentCollectionChanged, which finds the id already present and skips it, so the
        /// segment is not added twice.
        /// </summary>
        public void AddSegment(ModelDeckSegmentCl newSegment, bool suppressUpdate = false)
        {
            if (newSegment == null)
            {
                return;
            }

            if (ModelDeckSegmentList == null)
            {
                // Going through the property setter with an empty collection only swaps the
                // monitored collection and leaves the record's list alone.
                ModelDeckSegmentList = new SortableObservableCollection<ModelDeckSegmentCl>();
            }

            ModelDeckSegmentStruc segS = (ModelDeckSegmentStruc)newSegment;
            RecordStatus status = segS.Status;
            _workStruc.ModelDeckSegmentList.Add(segS);
            // A segment not marked Insert is given a positive id after it joins the record list.
            // Its status read before Add is written back afterwards.
            if (status != RecordStatus.Insert && segS.ModelDeckSegmentId < 0)
            {
                segS.ModelDeckSegmentId *= -1;
            }

            segS.Status = status;
            ModelDeckSegmentList.Add(newSegment);

            // Passing suppressUpdate lets a caller add several segments and realign once at the
            // end.
            if (suppressUpdate)
            {
                return;
            }

            UpdateSegments();
        }

        public void InsertSegment(ModelDeckSegmentCl newSegment, int index, bool suppressUpdate = false)
        {
            if (newSegment == null)
            {
                throw new ArgumentNullException(nameof(newSegment));
            }

            // An out-of-range index appends through AddSegment, which realigns unless suppressed,
            // and then this method realigns once more below.
            if (index < 0 || index >= ModelDeckSegmentList.Count)
            {
                AddSegment(newSegment, suppressUpdate);
            }
            else
            {
                ModelDeckSegmentStruc segS = (ModelDeckSegmentStruc)newSegment;
                // As in AddSegment, the record list is updated first so the collection-changed
                // handler finds the id and skips the segment.
                _workStruc.ModelDeckSegmentList.Insert(index, segS);
                ModelDeckSegmentList.Insert(index, newSegment);
            }

            if (suppressUpdate)
            {
                return;
            }

            UpdateSegments();
        }

        public void DeleteSegment(ModelDeckSegmentCl segment, bool suppressUpdate = false)
        {
            if (segment == null)
            {
                return;
            }

            if (ModelDeckSegmentList == null || !ModelDeckSegmentList.Contains(segment))
            {
                return;
            }

            // Segments already stored are flagged Delete. New ones still marked Insert are simply
            // dropped from both lists.
            if (segment.Dirty != RecordStatus.Insert)
            {
                segment.Dirty = RecordStatus.Delete;
            }

            // This is computed before removal. If the open-ended (Length -1) last segment is
            // deleted, the segment that becomes last inherits Length -1. For example, removing the
            // last of lengths 12, 6, -1 leaves 12, -1.
            bool shouldAdjustLength = segment.Length == -1 &&
                                      ModelDeckSegmentList.IndexOf(segment) == ModelDeckSegmentList.Count - 1;

            // Removing from the record list first makes the handler's Remove branch find no
            // matching id and skip.
            _workStruc.ModelDeckSegmentList.Remove((ModelDeckSegmentStruc)segment);
            ModelDeckSegmentList.Remove(segment);
            if (ModelDeckSegmentList.Any())
            {
                if (shouldAdjustLength)
                {
                    ModelDeckSegmentList[ModelDeckSegmentList.Count - 1].Length = -1;
                }

                // The new last segment's LengthString is always cleared.
                ModelDeckSegmentList[ModelDeckSegmentList.Count - 1].LengthString = string.Empty;
            }

            // Deleting from an unpublished deck also marks the current case as changed.
            if (!IsPublished)
            {
                CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
            }

            if (suppressUpdate)
            {
                return;
            }

            UpdateSegments();
        }

        /// <summary>
        /// Alignment writes segment properties, so _updatingSegments is raised around it to keep
        /// those writes from triggering another reflow. updatePrices decides whether
        /// AlignmentComplete runs, and with it the model-change report and price callback.
        /// </summary>
        public void UpdateSegments(int fromIndex = 0, bool updatePrices = true)
        {
            _updatingSegments = true;
            if (updatePrices)
            {
                AlignSegments(fromIndex, AlignmentComplete);
            }
            else
            {
                AlignSegments(fromIndex);
            }

            _updatingSegments = false;
        }

        public static explicit operator ModelDeckCl(ModelDeckStruc x)
        {
            // A null record is replaced by a new one with ModelDeckId -1. A non-null record is
            // used as given, whatever its id.
            ModelDeckStruc chk = x ?? new ModelDeckStruc { ModelDeckId = -1 };
            if (chk.ModelDeckId == -1)
            {
                x = chk;
            }

            // The constructor's fresh record is replaced by x. Assigning an empty segment
            // collection does not touch x's own segment list, so the record keeps its segments
            // while the observable list starts empty.
            return new ModelDeckCl
            {
                _workStruc = x,
                ModelDeckSegmentList = new ObservableCollection<ModelDeckSegmentCl>(),
                CurrencyId = x.CurrencyId
            };
        }

        #endregion

        #region Events

        private void OnLinkDateChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateLinkDate();
        }

        /// <summary>
        /// Any collection change marks the deck changed. Only Add and Remove are mirrored into the
        /// record's list, matched by segment id. Other actions only mark the deck dirty and are
        /// forwarded.
        /// </summary>
        private void OnSegmentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dirty = RecordStatus.Change;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object newSegment in e.NewItems)
                    {
                        // Segments already placed in the record list by AddSegment or
                        // InsertSegment are skipped, which prevents duplicates.
                        if (_workStruc.ModelDeckSegmentList.Any(x =>
                                x.ModelDeckSegmentId == ((ModelDeckSegmentCl)newSegment).ModelDeckSegmentId))
                        {
                            continue;
                        }

                        ModelDeckSegmentStruc segS = (ModelDeckSegmentStruc)(ModelDeckSegmentCl)newSegment;
                        RecordStatus status = segS.Status;
                        _workStruc.ModelDeckSegmentList.Add(segS);

                        if (status != RecordStatus.Insert && segS.ModelDeckSegmentId < 0)
                        {
                            segS.ModelDeckSegmentId *= -1;
                        }

                        segS.Status = status;
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (object newSegment in e.OldItems)
                    {
                        // Segments already removed from the record list, for example by
                        // DeleteSegment, are skipped.
                        if (_workStruc.ModelDeckSegmentList.All(x =>
                                x.ModelDeckSegmentId != ((ModelDeckSegmentCl)newSegment).ModelDeckSegmentId))
                        {
                            continue;
                        }

                        ModelDeckSegmentStruc segS = (ModelDeckSegmentStruc)(ModelDeckSegmentCl)newSegment;
                        _workStruc.ModelDeckSegmentList.Remove(segS);
                    }

                    break;
            }

            // Subscribers receive the original sender and arguments after the record list has been
            // updated.
            SegmentCollectionChanged?.Invoke(sender, e);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// During a batch, this deck is queued once for a later report, unless edits are being
        /// ignored, and the immediate report is refused. Outside a batch, reporting proceeds.
        /// </summary>
        private bool CanReportModelChange()
        {
            if (MultipleEditsAction)
            {
                if (!_ignoreEditsAction && _modelsToUpdate.All(m => m != this))
                {
                    _modelsToUpdate.Add(this);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// The report is skipped before Initialize, and deferred or dropped during a batch.
        /// </summary>
        private void ReportModelChange()
        {
            if (!_initialized)
            {
                return;
            }

            if (!CanReportModelChange())
            {
                return;
            }

            DeckEditorHelper.ReportModelChange(this, RecordStatus.Change);
            NotifyPriceUpdate();
        }

        /// <summary>
        /// Segments still in loading state are ignored, and AlignSegments puts each segment into
        /// loading state while it writes to it. Changes raised during this deck's own updates are
        /// ignored as well.
        /// </summary>
        private void OnSegmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ModelDeckSegmentCl segment = sender as ModelDeckSegmentCl;
            if (segment == null || segment.IsLoading > 0)
            {
                return;
            }

            if (_updatingSegments)
            {
                return;
            }

            // Value changes report a model change at once. Only date and length changes go on to
            // trigger realignment.
            if (e.PropertyName == "SegmentValue" || e.PropertyName == "Fixed" || e.PropertyName == "MajorPhaseCap")
            {
                ReportModelChange();
            }

            if (e.PropertyName != "StartDate" && e.PropertyName != "EndDate" && e.PropertyName != "Length")
            {
                return;
            }

            _updatingSegments = true;
            int index = ModelDeckSegmentList.IndexOf(segment);
            if (e.PropertyName == "StartDate")
            {
                // Moving a segment's start also moves the previous segment's end to it, so
                // neighbouring segments stay contiguous.
                ModelDeckSegmentCl prevSegment = index > 0 ? ModelDeckSegmentList[index - 1] : null;
                if (prevSegment != null)
                {
                    prevSegment.EndDate = segment.StartDate;
                }
            }

            // During a batch, the deck is queued for a full realignment later. Otherwise it
            // realigns immediately, starting at the changed segment, so earlier segments are left
            // alone.
            if (MultipleEditsAction)
            {
                if (!_ignoreEditsAction && _modelsToReflow.All(m => m != this))
                {
                    _modelsToReflow.Add(this);
                }
            }
            else
            {
                AlignSegments(index, AlignmentComplete);
            }

            _updatingSegments = false;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Calculate the total length field on each Segment
        /// also calculate date for each segment
        /// </summary>
        private void AlignSegments(int fromIndex = 0, Action alignmentComplete = null)
        {
            try
            {
                // A negative start index is clamped to 0.
                if (fromIndex < 0)
                {
                    fromIndex = 0;
                }

                int count = ModelDeckSegmentList.Count;
                for (int i = fromIndex; i < count; i++)
                {
                    ModelDeckSegmentCl segment = ModelDeckSegmentList[i];
                    ModelDeckSegmentCl prevSegment = i > 0 ? ModelDeckSegmentList[i - 1] : null;

                    // Raising the segment's loading count makes OnSegmentPropertyChanged ignore
                    // the writes below.
                    segment.IncLoading();
                    segment.Sequence = i + 1;
                    // TotalLength is the sum of all earlier lengths. For lengths 12, 6 and -1 the
                    // totals are 0, 12 and 18.
                    segment.TotalLength = prevSegment == null ? 0 : prevSegment.TotalLength + prevSegment.Length;

                    if (segment.ParentViewModel == null)
                    {
                        segment.SetParent(this);
                    }

                    // The first segment may not start before the deck's start date. Each later
                    // segment may not start before its predecessor's start plus that predecessor's
                    // length, or plus one month when the length is not positive. For example, a
                    // predecessor starting in March with Length 6 gives a minimum of September.
                    segment.MinStartDate = prevSegment == null
                        ? StartDate.HardDate
                        : prevSegment.StartDate.AddMonths(prevSegment.Length > 0 ? prevSegment.Length : 1);
                    segment.MinEndDate = segment.StartDate.AddMonths(1);
                    // A segment that starts too early is pushed forward to its minimum. A later
                    // start is kept.
                    if (segment.MinStartDate > segment.StartDate)
                    {
                        segment.StartDate = segment.MinStartDate;
                    }

                    // Open-ended segments that are not last get the default 12 months. Other
                    // non-last segments recompute their end date from their length, and the last
                    // segment's end date is left as it is.
                    if (segment.Length == -1 && i < count - 1)
                    {
                        segment.Length = DefaultSegmentLength;
                    }
                    else if (i != count - 1)
                    {
                        segment.UpdateEndDateFromLength(segment.Length);
                    }

                    segment.RaiseEventsForDateDisplay();
                    segment.DecLoading();
                }

                // The callback runs only after every segment has been aligned. An exception
                // anywhere skips it and is only logged.
                alignmentComplete?.Invoke();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
            }
        }

        /// <summary>
        /// Tell everything that a model change event ocurred.
        /// </summary>
        private void AlignmentComplete()
        {
            //Reject at the filter if we've badly formatted segments.
            if (!_initialized || _disableNotify || Sequence < 0 || ModelDeckSegmentList.Count <= 0 ||
                (CorpDeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor && ModelDeckSegmentList[0].SegmentValue <= 0))
            {
                return;
            }

            // Unlike ReportModelChange, this does not consult the batch flags, so it reports even
            // while MultipleEditsAction is on.
            DeckEditorHelper.ReportModelChange(this, RecordStatus.Change);
            NotifyPriceUpdate();
        }

        /// <summary>
        /// Reading StartDate can create a hard-linked start date as a side effect. A hard link
        /// returns its date directly, and any other link is resolved first, leaving the result in
        /// HardDate.
        /// </summary>
        private DateTime GetResolvedStartDate()
        {
            if (StartDate == null)
            {
                return CurrentUserClass.DefaultDate;
            }

            if (StartDate.LinkType == Link_DatesEnum.Link_Hard)
            {
                return StartDate.HardDate;
            }

            StartDate.ResolveLinkedDate();
            return StartDate.HardDate;
        }

        private void NotifyPriceUpdate()
        {
            UpdatePriceCallback?.Invoke(this);
        }

        private void NotifyResolvedDateChanged()
        {
            UpdateResolvedDateCallback?.Invoke(this);
        }

        /// <summary>
        /// Re-resolves the deck's start date and restamps every segment's start from it, then
        /// realigns. It does nothing during a batch or when the first segment is hard-linked. The
        /// finally block lowers _updatingSegments on every path, including the early returns.
        /// </summary>
        private void UpdateLinkDate(bool pUpdateEco = true)
        {
            _updatingSegments = true;
            try
            {
                if (MultipleEditsAction)
                {
                    return;
                }

                //check the link type of the first segment
                ModelDeckSegmentCl firstSegment =
                    ModelDeckSegmentList.FirstOrDefault(x => x.Sequence <= 1);
                if (firstSegment != null)
                {
                    if (firstSegment.LinkDate.LinkType == Link_DatesEnum.Link_Hard ||
                        firstSegment.LinkDate.LinkType == Link_DatesEnum.Link_Hard)
                    {
                        return;
                    }
                }

                ResolvedStartDate = GetResolvedStartDate();
                foreach (ModelDeckSegmentCl segment in ModelDeckSegmentList)
                {
                    if (segment.Sequence <= 1)
                    {
                        // A resolved date after the default date becomes the first segment's hard
                        // link date. Otherwise the hard date is cleared.
                        if (ResolvedStartDate > CurrentUser.DefaultDate)
                        {
                            segment.LinkDate.HardDate = ResolvedStartDate;
                        }
                        else
                        {
                            segment.LinkDate.ClearHardDate();
                        }

                        segment.StartDate = segment.LinkDate.HardDate;
                        // The price callback fires here directly, so it is not affected by
                        // _disableNotify.
                        NotifyPriceUpdate();
                    }
                    else
                    {
                        // Later segments start TotalLength months after the resolved start, using
                        // totals from the previous alignment. With TotalLength 18, a segment
                        // starts 18 months after the resolved date.
                        segment.StartDate = ResolvedStartDate.Year < MinValidStartYearInclusive
                            ? CurrentUserClass.DefaultDate
                            : ResolvedStartDate.AddMonths(segment.TotalLength);
                    }
                }

                // The previous _disableNotify value is restored after alignment, so nested
                // suppression is not lost.
                bool disable = _disableNotify;
                if (!pUpdateEco)
                {
                    _disableNotify = true;
                }

                AlignSegments();
                _disableNotify = disable;
            }
            finally
            {
                _updatingSegments = false;
            }
        }

        private ModelDeckSegmentCl CreateNewSegment()
        {
            // The new segment gets count + 1 as its sequence even when it is inserted mid-list.
            // AlignSegments renumbers it by position afterwards.
            int seqNo = ModelDeckSegmentList == null || ModelDeckSegmentList.Count == 0
                ? 1
                : ModelDeckSegmentList.Count + 1;

            int id = -1;
            // As in AddNewSegment, the id is one below the lowest id present, or -1 when no id is
            // negative. Unlike AddNewSegment, this has no empty-list check. Min on an empty
            // collection throws. InsertNewSegment only reaches it when the list is not empty.
            if (ModelDeckSegmentList != null)
            {
                id = Math.Min(ModelDeckSegmentList.Min(x => x.ModelDeckSegmentId), 0) - 1;
            }

            ModelDeckSegmentCl newSegment = new ModelDeckSegmentCl(this)
            {
                ModelDeckId = ModelDeckId,
                ModelDeckSegmentId = id,
                GridId = Guid.NewGuid(),
                Sequence = seqNo,
                Dirty = RecordStatus.Insert
            };

            // The segment is neither added to any list nor given the energy-factor default value.
            // InsertSegment places it.
            return newSegment;
        }

        private void SetSegmentStartDate(ModelDeckSegmentCl segment, DateTime startDate)
        {
            // A start before the minimum falls back to the segment's current start. If that is
            // also too early, nothing changes.
            if (startDate < segment.MinStartDate)
            {
                startDate = segment.StartDate;
                if (startDate < segment.MinStartDate)
                {
                    return;
                }
            }

            segment.StartDate = startDate;
            // Only the first segment without a link date pushes its start back into the deck's
            // StartDate. Triggering the handlers there reaches OnLinkDateChanged and LinkChanged.
            if (segment.Sequence != 1 || segment.LinkDate.IsLinkDate)
            {
                return;
            }

            StartDate.HardDate = startDate;
            StartDate.UpdateText();
            StartDate.TriggerHandlers();
        }

        private void SetDirty()
        {
            // Insert, Delete and Change are kept as they are, so an unsaved insert or pending
            // delete is never downgraded to Change.
            if (Dirty != RecordStatus.Insert && Dirty != RecordStatus.Delete && Dirty != RecordStatus.Change)
            {
                Dirty = RecordStatus.Change;
            }
        }

        #endregion

        #region Disposer and Destructor

        protected override void Dispose(bool native)
        {
            // Both handlers this deck may have added to the start date wrapper are removed before
            // the wrapper is disposed.
            _startDate?.RemoveHandler(LinkChanged);
            _startDate?.RemoveHandler(OnLinkDateChanged);

            _startDate?.RemoveResolvedDateDelegate();
            _startDate?.Dispose();

            // Segments are disposed and the list is cleared while the monitor handlers are still
            // attached. The monitor is unhooked and disposed only after that.
            ModelDeckSegmentList?.ForEach(m => m.Dispose());
            ModelDeckSegmentList?.Clear();
            if (_segmentMonitor != null)
            {
                _segmentMonitor.CollectionChanged -= OnSegmentCollectionChanged;
                _segmentMonitor.PropertyChanged -= OnSegmentPropertyChanged;
                _segmentMonitor.Dispose();
            }

            if (SegmentCollectionChanged != null)
            {
                // Every remaining subscriber is detached from SegmentCollectionChanged, so the
                // deck holds no external handlers after disposal.
                foreach (Delegate d in SegmentCollectionChanged.GetInvocationList())
                {
                    SegmentCollectionChanged -= (NotifyCollectionChangedEventHandler)d;
                }
            }

            base.Dispose(native);

            UpdatePriceCallback = null;
        }

        #endregion

        #endregion Methods

        #region Model

        #region Unmapped Properties

        public DeckModelUnitTypeEnum? GetUnitType()
        {
            // Returns null when no product or unit is set. Gas products search their volume and
            // energy units together, and other products search their own units. The first unit
            // matching by id, or by a non-empty label, wins.
            if (CorpProductId <= 0 || UnitId <= 0)
            {
                return null;
            }

            List<ModelUnits> results = ProductsFunc.ProductType(CorpProductId) == Product_TypesEnum.Gas
                ? UnitsForModels.gasUnits(DeckModelUnitTypeEnum.Volume).Concat(UnitsForModels.gasUnits(DeckModelUnitTypeEnum.Energy)).ToList()
                : UnitsForModels.nonGasUnits(CorpProductId);
            foreach (ModelUnits model in results)
            {
                if (model.UnitId == UnitId ||
                    (!string.IsNullOrEmpty(UnitText) && model.Label == UnitText))
                {
                    return model.UnitType;
                }
            }

            return null;
        }

        #endregion

        #region Table Based Properties

        public int ModelDeckId
        {
            get => _workStruc.ModelDeckId;
            set
            {
                if (_workStruc.ModelDeckId == value)
                {
                    return;
                }

                _workStruc.ModelDeckId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ModelDeckId");
            }
        }

        /// <summary>
        /// Shares its record field with CorpDeckTypeId. The two differ only in the loading check
        /// and in the property name they raise.
        /// </summary>
        public int CorpDeckTypesId
        {
            get => _workStruc.CorpDeckTypesId;
            set
            {
                if (_workStruc.CorpDeckTypesId == value)
                {
                    return;
                }

                _workStruc.CorpDeckTypesId = value;
                // A change made while loading is stored but does not mark the record dirty.
                if (IsLoading < 1)
                {
                    Dirty = RecordStatus.Change;
                }

                RaisePropertyChanged("CorpDeckTypesId");
            }
        }

        public bool IsPublished
        {
            get => _workStruc.IsPublished;
            set
            {
                if (_workStruc.IsPublished != value)
                {
                    _workStruc.IsPublished = value;

                    if (IsLoading < 1)
                    {
                        Dirty = RecordStatus.Change;
                    }
                }

                RaisePropertyChanged("IsPublished");
            }
        }

        public int UnitId
        {
            get => _workStruc.UnitId;
            set
            {
                if (_workStruc.UnitId == value)
                {
                    return;
                }

                _workStruc.UnitId = value;
                if (IsLoading < 1)
                {
                    Dirty = RecordStatus.Change;
                }

                RaisePropertyChanged("UnitId");
            }
        }

        public string UnitText
        {
            get => _workStruc.UnitLabel ?? string.Empty;
            set
            {
                if (_workStruc.UnitLabel == value)
                {
                    return;
                }

                _workStruc.UnitLabel = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("UnitLabel");
            }
        }

        public int DUnitId
        {
            get => _workStruc.DUnitId;
            set
            {
                if (_workStruc.DUnitId == value)
                {
                    return;
                }

                _workStruc.DUnitId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("DUnitId");
            }
        }

        public string DUnitText
        {
            get => _workStruc.DUnitLabel ?? string.Empty;
            set
            {
                if (_workStruc.DUnitLabel == value)
                {
                    return;
                }

                _workStruc.DUnitLabel = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("DUnitLabel");
            }
        }

        public string Label
        {
            // The getter shows "Case Specific" for every unpublished deck, while the setter stores
            // the label regardless.
            get => _workStruc.IsPublished ? _workStruc.Label ?? string.Empty : "Case Specific";
            set
            {
                if (_workStruc.Label == value)
                {
                    return;
                }

                _workStruc.Label = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Label");
            }
        }

        public int CorpProductId
        {
            get => _workStruc.CorpProductId;
            set
            {
                if (_workStruc.CorpProductId == value)
                {
                    return;
                }

                _workStruc.CorpProductId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("CorpProductId");
            }
        }

        /// <summary>
        /// Writes the same record field as CorpDeckTypesId but raises "CorpDeckTypeId". Bindings
        /// watching one name are not told about a change made through the other.
        /// </summary>
        public int CorpDeckTypeId
        {
            get => _workStruc.CorpDeckTypesId;
            set
            {
                if (_workStruc.CorpDeckTypesId == value)
                {
                    return;
                }

                _workStruc.CorpDeckTypesId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("CorpDeckTypeId");
            }
        }

        /// <summary>
        /// Neither marks the record dirty nor notifies. A negative value makes AlignmentComplete
        /// report nothing.
        /// </summary>
        public int Sequence
        {
            get => _workStruc.Sequence;
            set
            {
                if (_workStruc.Sequence == value)
                {
                    return;
                }

                _workStruc.Sequence = value;
            }
        }

        public Deck_ActionsEnum Action
        {
            get => _workStruc.Action;
            set
            {
                if (_workStruc.Action == value)
                {
                    return;
                }

                _workStruc.Action = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Action");
            }
        }

        public CorpLinkDateCl StartDate
        {
            get
            {
                bool isNewDate = false;
                // A record with no start date is given a hard link at the current case's LaterDate
                // on first read.
                if (_workStruc.StartDate == null)
                {
                    isNewDate = true;
                    _workStruc.StartDate = new CorpLinkDateStruc
                    {
                        LinkDate = CurrentCaseCl.Instance.LaterDate.HardDate,
                        LinkType = Link_DatesEnum.Link_Hard
                    };
                }

                // The wrapper is rebuilt when none exists, or when the record's link date id
                // differs from the cached one, for example after the setter assigns a different
                // link date.
                if (_startDate == null || _startDate.LinkDateId != _workStruc.StartDate.LinkDateId)
                {
                    isNewDate = true;
                }

                if (isNewDate)
                {
                    // The LinkChanged handler and the resolved-date delegate move from the old
                    // wrapper to the new one, so only the current wrapper calls back into this
                    // deck.
                    _startDate?.RemoveHandler(LinkChanged);
                    if (_startDate != null && _startDate.AfterDateResolved != null)
                    {
                        _startDate.RemoveResolvedDateDelegate();
                    }

                    _startDate = (CorpLinkDateCl)_workStruc.StartDate;
                    _startDate.LinkDateType = LinkDateType.Deck;
                    _startDate.AddHandler(LinkChanged);
                    if (_startDate != null && _startDate.AfterDateResolved == null)
                    {
                        _startDate.SetResolvedDateDelegate(AfterResolvedDateChanged);
                    }
                }

                // Every read refreshes the wrapper's text.
                _startDate.UpdateText();
                return _startDate;
            }
            set
            {
                // Null and the same record object are ignored. The cached wrapper is replaced on
                // the next read.
                if (value == null || _workStruc.StartDate == (CorpLinkDateStruc)value)
                {
                    return;
                }

                _workStruc.StartDate = (CorpLinkDateStruc)value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("StartDate");
            }
        }

        public double CapValue
        {
            get => _workStruc.CapValue;
            set
            {
                // Values differing by less than double.Epsilon count as unchanged.
                if (Math.Abs(_workStruc.CapValue - value) < double.Epsilon)
                {
                    return;
                }

                _workStruc.CapValue = value;
                // A deck without a positive Sequence takes the first segment's sequence, or 1,
                // which keeps AlignmentComplete's Sequence check from blocking reports.
                if (_workStruc.Sequence <= 0)
                {
                    ModelDeckSegmentCl firstSegment = ModelDeckSegmentList?.FirstOrDefault();
                    if (firstSegment != null)
                    {
                        _workStruc.Sequence = firstSegment.Sequence;
                    }
                    else
                    {
                        _workStruc.Sequence = 1;
                    }
                }

                Dirty = RecordStatus.Change;
                // The cap change is reported to DeckEditorHelper directly, without going through
                // the batch flags.
                if (Loading <= 0)
                {
                    DeckEditorHelper.ReportModelChange(this, RecordStatus.Change);
                }

                RaisePropertyChanged("CapValue");
            }
        }

        public int CaseProductStreamId
        {
            get => _workStruc.CaseProductStreamId;
            set
            {
                if (_workStruc.CaseProductStreamId == value)
                {
                    return;
                }

                _workStruc.CaseProductStreamId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("CaseProductStreamId");
            }
        }

        public int ProdStreamId
        {
            get => _workStruc.ProdStreamId;
            set
            {
                if (_workStruc.ProdStreamId == value)
                {
                    return;
                }

                _workStruc.ProdStreamId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ProdStreamId");
            }
        }

        public int CorpStreamId
        {
            get => _corpStreamId;
            set
            {
                _corpStreamId = value;
                RaisePropertyChanged("CorpStreamId");
            }
        }

        public int CorpQualfierTypesId
        {
            get => _workStruc.CorpQualfierTypesId;
            set
            {
                if (_workStruc.CorpQualfierTypesId == value)
                {
                    return;
                }

                _workStruc.CorpQualfierTypesId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("CorpQualfierTypesId");
            }
        }

        public string ProductLabel
        {
            get => _workStruc.ProductLabel ?? string.Empty;
            set
            {
                if (_workStruc.ProductLabel == value)
                {
                    return;
                }

                _workStruc.ProductLabel = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("ProductLabel");
            }
        }

        public string DeckTypeLabel
        {
            get => _workStruc.DeckTypeLabel ?? string.Empty;
            set
            {
                if (_workStruc.DeckTypeLabel == value)
                {
                    return;
                }

                _workStruc.DeckTypeLabel = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("DeckTypeLabel");
            }
        }

        public bool DoNotApplyCap
        {
            get => _workStruc.DoNotApplyCap;
            set
            {
                if (_workStruc.DoNotApplyCap == value)
                {
                    return;
                }

                _workStruc.DoNotApplyCap = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("DoNotApplyCap");
            }
        }

        public bool UntilMajorCap
        {
            get => _workStruc.UntilMajorCap;
            set
            {
                if (_workStruc.UntilMajorCap == value)
                {
                    return;
                }

                _workStruc.UntilMajorCap = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("UntilMajorCap");
            }
        }

        public bool FixedEscalation
        {
            get => _workStruc.FixedEscalation;
            set
            {
                if (_workStruc.FixedEscalation == value)
                {
                    return;
                }

                _workStruc.FixedEscalation = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("FixedEscalation");
            }
        }

        /// <summary>
        /// The status lives in the record, so it travels with the record into Save. Assignments
        /// made while this deck is loading are ignored.
        /// </summary>
        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                if (IsLoading > 0)
                {
                    return;
                }

                base.Dirty = value;
                _workStruc.Status = base.Dirty;
            }
        }

        #endregion

        #endregion

        #region From Model and Table

        public ModelDeckModelsCl Model { get; set; }

        #region From Model

        #region From Table

        #region Implementation of PhdBaseCl<ModelCl>

        /// <summary>
        /// A change to the start link marks both this deck and the current case changed.
        /// </summary>
        public void LinkChanged(object sender, PropertyChangedEventArgs e)
        {
            Dirty = RecordStatus.Change;
            CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
            RaisePropertyChanged("StartDate");
        }

        /// <summary>
        /// Realigns every segment without the price update, inside the start date's loading
        /// bracket.
        /// </summary>
        private void AfterResolvedDateChanged()
        {
            _startDate.BeginLoading();
            UpdateSegments(0, false);
            _startDate.EndLoading();
        }

        /// <summary>A member-wise copy of the deck's struc.</summary>
        public ModelDeckStruc ShallowClone() => _workStruc.ShallowClone();

        // Explicit cast from Model object to Table object
        public static explicit operator ModelDeckStruc(ModelDeckCl x)
        {
            if (x == null)
            {
                // A null deck cannot be converted and throws instead of yielding a null record.
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }

        public override void LoadList(SortableObservableCollection<ModelDeckCl> pList)
        {
            // The deck stays in loading state for the whole load, and the finally block releases
            // it even after a logged failure.
            IncLoading();
            try
            {
                pList.Clear();
                // getAll refills the work list, which is then converted record by record. Each
                // resulting deck is set Clean so that a freshly loaded list shows no pending
                // changes.
                ModelDeckClass.ModelDeckClassInstance.getAll();
                const bool skipNull = true;
                foreach (ModelDeckStruc item in ModelDeckClass.ModelDeckClassInstance.WorkList)
                {
                    if ((item == null) && skipNull)
                    {
                        continue;
                    }

                    ModelDeckCl tmpRec = (ModelDeckCl)item;
                    tmpRec.Dirty = RecordStatus.Clean;
                    pList.Add(tmpRec);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelDeckCl.LoadList",
                    new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
            finally
            {
                DecLoading();
            }
        }

        /// <summary>
        /// Save all <see cref="ModelDeckCl"/> in the passed list to the database
        /// </summary>
        /// <param name="pList"></param>
        public override void Save(SortableObservableCollection<ModelDeckCl> pList)
        {
            try
            {
                // Iterates backwards so that removing a Delete entry does not shift items not yet
                // visited.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    ModelDeckCl tmpModelDeck = pList[i];
                    if (tmpModelDeck.Dirty == RecordStatus.Clean)
                    {
                        continue;
                    }

                    ModelDeckStruc tmpS = (ModelDeckStruc)tmpModelDeck;
                    // Insert adds the record to the work list, and Delete removes the deck from
                    // pList. Change needs no list work, and every non-clean deck triggers setAll.
                    switch (tmpModelDeck.Dirty)
                    {
                        case RecordStatus.Insert:
                            ModelDeckClass.ModelDeckClassInstance.WorkList.Add(tmpS);
                            break;

                        case RecordStatus.Delete:
                            pList.Remove(tmpModelDeck);
                            break;
                    }

                    ModelDeckClass.ModelDeckClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelDeckCl.Save",
                    new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
        }

        public override void Save()
        {
            try
            {
                // The cast returns the live record, so the work list receives the same object this
                // deck edits.
                ModelDeckStruc tmpS = (ModelDeckStruc)this;
                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        ModelDeckClass.ModelDeckClassInstance.WorkList.Add(tmpS);
                        break;

                    case RecordStatus.Delete:
                        ModelDeckClass.ModelDeckClassInstance.WorkList.Remove(
                            ModelDeckClass.ModelDeckClassInstance.setById(tmpS));
                        // After a delete, the work list's DeletedList is emptied.
                        ModelDeckClass.ModelDeckClassInstance.WorkList.DeletedList.Clear();
                        break;
                }

                if (Dirty != RecordStatus.Clean)
                {
                    ModelDeckClass.ModelDeckClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelDeckCl.Save",
                    new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
        }

        #endregion

        /// <summary>
        /// Nulls sort before any deck, two nulls are equal, and otherwise ModelDeckId decides.
        /// </summary>
        public int Compare(ModelDeckCl x, ModelDeckCl y)
        {
            if (x != null)
            {
                return y != null ? x.ModelDeckId.CompareTo(y.ModelDeckId) : 1;
            }

            return y != null ? -1 : 0;
        }

        public override int CompareTo(ModelDeckCl other)
        {
            // Orders by ModelDeckId. other must not be null.
            return ModelDeckId.CompareTo(other.ModelDeckId);
        }

        /// <summary>
        /// Check to see if there is a unique field defined.  If there is
        /// one then fill it out.
        /// </summary>
        /// <param name="workStruc"></param>
        /// <param name="cv"></param>
        public void PrimeUnique(ref ModelDeckStruc workStruc, ModelDeckCl cv)
        {
            // Only the deck id is copied into the given record.
            workStruc.ModelDeckId = cv.ModelDeckId;
        }

        #endregion

        #endregion

        #endregion
    }
}
