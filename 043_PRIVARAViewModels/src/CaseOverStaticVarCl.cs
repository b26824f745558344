/*
 * Wraps a case-level override of a template static variable for binding. The held
 * CaseOverStaticVarCl struct stores both the template values (link date, model deck, model
 * segments) and the case override values (override link date, override model id, override
 * segments), and IsCaseSpecific decides by TypeOf which side the bound properties show. Instances
 * come from the explicit operators, which fill the Segments collection and only then attach
 * SegmentsChanged, the current case ListChanged and SegmentsCollectionChanged to it. Editing or
 * adding a segment turns the variable case specific through MakeCaseSpecific, while EditValue
 * writes override fields directly, and each path ends in
 * CaseEco.Instance.UpdateCaseStaticVariable; RemoveCaseSpecific reverts to the template. The
 * static Loading count, IgnoreEcoEngineUpdate and fromListHandler are shared by all instances and
 * keep nested change notices from recursing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Resources;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Common.Interfaces;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels {
    #region CaseOverStaticVarClassCl

    /// <summary>
    /// Ordered by CaseOverModelId both as an IComparer and through CompareTo.
    /// </summary>
    public class CaseOverStaticVarCl : PhdBaseCl<CaseOverStaticVarCl>, IComparer<CaseOverStaticVarCl> {
        /// <summary>
        /// Backing record for nearly every property and for Dirty; the struct cast hands out this
        /// same instance, so a caller that edits the result edits this object.
        /// </summary>
        private CaseOverStaticVarStruc _workStruc;
        /// <summary>
        /// Bound segment wrappers; MakeCaseSpecific and RemoveCaseSpecific replace the whole
        /// collection and attach the three handlers to the new one.
        /// </summary>
        private SortableObservableCollection<CaseOverSegmentsCl> _segments;
        /// <summary>
        /// Cached wrapper over the override link date; the getter rebuilds it when the struct's
        /// override date is null.
        /// </summary>
        private CorpLinkDateCl _caseOverLinkDate;
        /// <summary>
        /// Cached wrapper over the template link date; RemoveCaseSpecific swaps it for the date
        /// reloaded from the template.
        /// </summary>
        private CorpLinkDateCl _linkDate;
        private string _label;
        /// <summary>
        /// Cache for FirstSegment, cleared whenever the segment set is rebuilt so the getter picks
        /// again.
        /// </summary>
        private CaseOverSegments _firstSegment;
        /// <summary>
        /// Counter shared by all instances; while it is above zero, SegmentsChanged skips its date
        /// pass and its CaseEco push. It is public, so outside code can raise it too.
        /// </summary>
        public static int IgnoreEcoEngineUpdate;
        /// <summary>
        /// Raised only around the FixSegmentDates call in SegmentsChanged, so notices raised by
        /// that pass do not start another pass.
        /// </summary>
        private static bool fromListHandler;

        #region Public Properties

        /// <summary>
        /// -1 means no model override. Moving from -1 to a real id marks the record Insert, and
        /// changing one id for another marks Change: -1 to 5 gives Insert, 5 to 7 gives Change.
        /// Setting the same id does nothing.
        /// </summary>
        public int CaseOverModelId {
            get => _workStruc.CaseOverModelId;
            set {
                bool added = false;

                if (_workStruc.CaseOverModelId == value) {
                    return;
                }

                if (_workStruc.CaseOverModelId == -1) {
                    added = true;
                }

                _workStruc.CaseOverModelId = value;
                Dirty = added ? RecordStatus.Insert : RecordStatus.Change;
                RaisePropertyChanged(nameof(CaseOverModelId));
            }
        }

        /// <summary>
        /// Writes only the override link id and, unlike the model id, always marks Change.
        /// </summary>
        public int CaseOverLinkDateId {
            get => _workStruc.CaseOverLinkDateId;
            set {
                if (_workStruc.CaseOverLinkDateId == value) {
                    return;
                }
                _workStruc.CaseOverLinkDateId = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(CaseOverLinkDateId));
            }
        }

        /// <summary>
        /// The getter never returns null. A missing override date becomes a hard link at
        /// CurrentUser.DefaultDate, and a stored date earlier than the default is raised to it. The
        /// wrapper is built once and cached, and a None link type is turned into Link_Hard only at
        /// that point.
        /// </summary>
        public CorpLinkDateCl CaseOverLinkDate {
            get {
                if (_workStruc.CaseOverLinkDate == null) {
                    _caseOverLinkDate = null;
                    _workStruc.CaseOverLinkDate = new CorpLinkDateStruc { LinkDate = CurrentUser.DefaultDate, LinkType = Link_DatesEnum.Link_Hard };
                } else {
                    if (_workStruc.CaseOverLinkDate.LinkDate < CurrentUser.DefaultDate) {
                        _workStruc.CaseOverLinkDate.LinkDate = CurrentUser.DefaultDate;
                    }
                }

                if (_caseOverLinkDate == null) {
                    if (_workStruc.CaseOverLinkDate.LinkType == Link_DatesEnum.None) {
                        _workStruc.CaseOverLinkDate.LinkType = Link_DatesEnum.Link_Hard;
                    }
                     _caseOverLinkDate = (CorpLinkDateCl)_workStruc.CaseOverLinkDate;
                }
                return _caseOverLinkDate;
            }
            // Null is ignored. The new wrapper is written back to the struct only when the struct
            // already has an override date, clamped again to the default date, and the record is
            // then marked Change.
            set {
                if (value == null) {
                    return;
                }

                _caseOverLinkDate = value;
                if (_workStruc.CaseOverLinkDate != null) {
                    _workStruc.CaseOverLinkDate = (CorpLinkDateStruc)_caseOverLinkDate;
                    if (_workStruc.CaseOverLinkDate.LinkDate < CurrentUser.DefaultDate) {
                        _workStruc.CaseOverLinkDate.LinkDate = CurrentUser.DefaultDate;
                    }
                }
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(CaseOverLinkDate));
            }
        }

        /// <summary>
        /// Case-specific variables show the override date. Others show the template date, created
        /// at the default date when absent and cached in _linkDate.
        /// </summary>
        public CorpLinkDateCl LinkDate {
            get {
                if (IsCaseSpecific) {
                    return CaseOverLinkDate;
                }

                if (_workStruc.LinkDate == null) {
                    _linkDate = null;
                    _workStruc.LinkDate = new CorpLinkDateStruc {LinkDate = CurrentUser.DefaultDate};
                }

                if (_linkDate == null) {
                    _linkDate = (CorpLinkDateCl)_workStruc.LinkDate;
                }
                return _linkDate;
            }
            // The setter writes the override, not the template date. The resolved-date delegate is
            // taken off the old override so that AfterResolvedDateChanged keeps firing, and it is
            // attached to the new override only when that one has no delegate yet.
            set {
                if (CaseOverLinkDate?.AfterDateResolved != null) {
                    CaseOverLinkDate.RemoveResolvedDateDelegate();
                }
                    
                CaseOverLinkDate = value;
                if (CaseOverLinkDate != null && CaseOverLinkDate.AfterDateResolved == null) {
                    CaseOverLinkDate.SetResolvedDateDelegate(AfterResolvedDateChanged);
                }
            }
        }

        /// <summary>
        /// Reads the override id when case specific and the template id otherwise. The setter
        /// writes only the override id, clamps the override hard date to the default date and
        /// raises CaseOverLinkDateId.
        /// </summary>
        public int LinkDateId {
            get {
                if (IsCaseSpecific) {
                    return _workStruc.CaseOverLinkDateId;
                }

                return _workStruc.LinkDateId;
            }
            set {
                if (_workStruc.CaseOverLinkDateId == value) {
                    return;
                }

                _workStruc.CaseOverLinkDateId = value;

                if (CaseOverLinkDate.HardDate < CurrentUser.DefaultDate) {
                    CaseOverLinkDate.HardDate = CurrentUser.DefaultDate;
                }

                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(CaseOverLinkDateId));
            }
        }

        public int ModelDeckId => _workStruc.ModelDeckId;

        public int ModelCashTemplateId => _workStruc.ModelCashTemplateId;

        public int StaticVariableId => _workStruc.StaticVariableId;

        public string StaticVariableLabel => _workStruc.StaticVariableLabel;

        /// <summary>
        /// An explicitly set label wins; a null or empty one falls back to the template's
        /// StaticVariableLabel.
        /// </summary>
        public string Label {
            get { return _label.IsNullOrEmpty() ? _workStruc.StaticVariableLabel : _label; }
            set { _label = value; }
        }

        /// <summary>
        /// Assigning a collection marks Change without comparing it to the current one.
        /// </summary>
        public SortableObservableCollection<CaseOverSegmentsCl> Segments {
            get => _segments;
            set {
                _segments = value;
                Dirty    = RecordStatus.Change;
                RaisePropertyChanged(nameof(Segments));
            }
        }

        /// <summary>
        /// Each type has its own test. A date is specific when the override hard date differs from
        /// the default date, a model when an override model id is set, and the numeric kinds when
        /// any override segment is not flagged Delete. For dates the test reads CaseOverLinkDate,
        /// whose getter may create the override date as a side effect.
        /// </summary>
        public bool IsCaseSpecific {
            get {
                if (_workStruc.TypeOf == StaticVarTypeEnum.Date) {
                    return CaseOverLinkDate.HardDate != CurrentUser.DefaultDate;
                }
                if (_workStruc.TypeOf == StaticVarTypeEnum.Model) {
                    return CaseOverModelId != -1;
                }

                return CaseOverrideSegments?.Any(x => x.Status != RecordStatus.Delete) ?? false;
            }
        }

        /// <summary>
        /// Visible only while IsCaseSpecific holds, so the delete action appears only for an
        /// existing override.
        /// </summary>
        public Visibility DeleteCaseOverrideVisiblity {
            get {
                if (!IsCaseSpecific) {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The change check compares list references, so adding to or clearing the list leaves
        /// Dirty and the change notices untouched.
        /// </summary>
        private List<CaseOverSegments> CaseOverrideSegments {
            get => _workStruc.CaseOverrideSegments;
            set {
                if (_workStruc.CaseOverrideSegments == value) {
                    return;
                }
                _workStruc.CaseOverrideSegments = value;
                Dirty                           = RecordStatus.Change;
                RaisePropertyChanged(nameof(CaseOverrideSegments));
            }
        }

        private List<CaseOverSegments> ModelSegments {
            get => _workStruc.ModelSegments;
            set {
                if (_workStruc.ModelSegments == value) {
                    return;
                }
                _workStruc.ModelSegments = value;
                Dirty                    = RecordStatus.Change;
                RaisePropertyChanged(nameof(ModelSegments));
            }
        }

        #endregion

        #region AfterDateResolved

        /// <summary>
        /// Callback handed to the link date wrappers; when a linked date resolves, the segment
        /// start dates are laid out again.
        /// </summary>
        private void AfterResolvedDateChanged() {
            FixSegmentDates();
        }

        #endregion

        #region FixSegmentDates

        /// <summary>
        /// Walks the segments in order, skipping those flagged Delete and stopping at the first
        /// null. Each segment that is not last and has a length below 1 gets 12. The first live
        /// segment supplies the start date and the opening length. Each later segment gets
        /// _totalLength as the sum of the lengths before it, and shows its start date only when
        /// that first start date is after the default date. For example, lengths 24, 0, -1 become
        /// 24, 12, -1, with _totalLength 24 and 36 on the second and third.
        /// </summary>
        public void FixSegmentDates() {
            IncrementLoading();
            var prevSegDate = DateTime.MinValue;
            int nextTotalLength = 0;

            for (var x = 0; x < _segments.Count; x++) {
                var seg = _segments[x];
                if (seg == null)
                    break;

                if (seg.Dirty == RecordStatus.Delete)
                    continue;

                if (x < _segments.Count - 1 && seg.ModelDecklength < 1) {
                    seg.ModelDecklength = 12;
                }
                if (prevSegDate == DateTime.MinValue) {
                    prevSegDate = seg.SegStartDate;
                    nextTotalLength = seg.ModelDecklength;
                } else {
                    seg._totalLength = nextTotalLength;
                    seg.DisplayStartDate = prevSegDate > CurrentUser.DefaultDate;
                    nextTotalLength += seg.ModelDecklength;
                }
                // Every visited segment, the first included, refreshes its date display.
                seg.RaiseEventsForDateDisplay();
            }
            DecrementLoading();
        }

        #endregion

        /// <summary>
        /// Direct pass-through to the struct's xmal field, with no change tracking or notice.
        /// </summary>
        public string Xmal {
            get => _workStruc.xmal;
            set => _workStruc.xmal = value;
        }


        public StaticVarTypeEnum TypeOf => _workStruc.TypeOf;

        /// <summary>
        /// Fixed display names per type; any other value reads as None.
        /// </summary>
        public string TypeOfLabel {
            get {
                switch (_workStruc.TypeOf) {
                    case StaticVarTypeEnum.Date:
                        return "Date";
                    case StaticVarTypeEnum.SingleNumeric:
                        return "Numeric";
                    case StaticVarTypeEnum.MultiNumeric:
                        return "Multi-Segment";
                    case StaticVarTypeEnum.Model:
                        return "Model";

                }
                return "None";
            }
        }

        /// <summary>
        /// Picks once and caches the result. It takes the first override segment when any override
        /// is not deleted, else the first model segment, else a blank segment; the blank segment is
        /// also used when the struct or either list is null.
        /// </summary>
        public CaseOverSegments FirstSegment {
            get {
                if (_firstSegment != null)
                    return _firstSegment;

                if (_workStruc == null || _workStruc.CaseOverrideSegments == null || _workStruc.ModelSegments == null) {
                    _firstSegment = new CaseOverSegments();
                } else if (_workStruc.CaseOverrideSegments.Any(x => x.Status != RecordStatus.Delete)) {
                    _firstSegment = _workStruc.CaseOverrideSegments.FirstOrDefault();
                } else if (_workStruc.ModelSegments.Count > 0) {
                    _firstSegment = _workStruc.ModelSegments.FirstOrDefault();
                } else {
                    _firstSegment = new CaseOverSegments();
                }
                return _firstSegment;
            }
            set => _firstSegment = value;
        }

        /// <summary>
        /// Re-raises the three values a view shows for the variable, for use after the struct has
        /// changed underneath.
        /// </summary>
        public void ShowUpdates() {
            RaisePropertyChanged(nameof(EditValue));
            RaisePropertyChanged(nameof(FirstSegment));
            RaisePropertyChanged(nameof(LinkDate));

        }


        /// <summary>
        /// The value's shape depends on the type: a DateTime for dates, the first segment's number
        /// for single numerics, and a deck label or "Not Applied" for models. Multi-segment and
        /// other types read as an empty string.
        /// </summary>
        public object EditValue {
            get {
                switch (_workStruc.TypeOf) {
                    case StaticVarTypeEnum.Date:
                        if (IsCaseSpecific) {
                            return _workStruc.CaseOverLinkDate.LinkDate;
                        }
                        return _workStruc.LinkDate.LinkDate;
                    case StaticVarTypeEnum.SingleNumeric:
                        return FirstSegment.SegmentValue;
                    case StaticVarTypeEnum.Model:
                        if (_workStruc.ModelDeckId == -1 && _workStruc.CaseOverModelId == -1) {
                            return "Not Applied";
                        }
                        // The override deck id is used when set, otherwise the template deck id; a
                        // deck without a label also reads as "Not Applied".
                        var deck = CurrentCaseClass.CurrentCaseClassInstance.getOverRideModelDeck(_workStruc.CaseOverModelId == -1 ? _workStruc.ModelDeckId : _workStruc.CaseOverModelId);
                        if (deck.Label.IsNullOrEmpty()) return "Not Applied";
                        return deck.Label;
                    default:
                        return string.Empty;
                }
            }
            // Only a changed Date, SingleNumeric or Model value reaches the current case Dirty
            // flag and the CaseEco Update push. An unchanged value, MultiNumeric and other types
            // return early.
            set {
                var updated = false;
                switch (_workStruc.TypeOf) {
                    case StaticVarTypeEnum.Date:
                        if (_workStruc.CaseOverLinkDate.LinkDate == Convert.ToDateTime(value)) {
                            return;
                        }

                        updated = true;
                        // IsCaseSpecific is read before the date is written. Afterwards, any date
                        // other than the default would already count as specific, and the reset
                        // below would be skipped.
                        var caseSpecific = IsCaseSpecific;
                        _workStruc.CaseOverLinkDate.LinkDate = Convert.ToDateTime(value);

                        if (!caseSpecific) {
                            _workStruc.CaseOverLinkDateId = -1;
                            _workStruc.CaseOverModelId = -1;
                            Dirty = RecordStatus.Change;
                            RaisePropertyChanged(nameof(IsCaseSpecific));
                            RaisePropertyChanged(nameof(DeleteCaseOverrideVisiblity));
                        }
                
                        break;
                    case StaticVarTypeEnum.SingleNumeric:
                        // The tolerance is double.Epsilon, so in practice only an identical value
                        // counts as unchanged.
                        if (Math.Abs(FirstSegment.SegmentValue - Convert.ToDouble(value)) < double.Epsilon) {
                            return;}
                        updated = true;
                        if (IsCaseSpecific) {
                            FirstSegment.SegmentValue = Convert.ToDouble(value);
                            FirstSegment.Status = RecordStatus.Change;
                        } else {
                            // A non-specific variable gets a fresh override segment: sequence 1,
                            // temporary id -1, open length -1, flagged Insert. That segment makes
                            // IsCaseSpecific true, and the override link fields are reset to their
                            // empty forms.
                            _firstSegment = new CaseOverSegments { SegmentValue = Convert.ToDouble(value), ModelDeckSegmentId = -1, modelDeckSequence = 1, modelDecklength = -1, Status = RecordStatus.Insert};
                            _workStruc.CaseOverrideSegments.Add(_firstSegment);
                            _workStruc.CaseOverLinkDateId = -1;
                            _workStruc.CaseOverLinkDate   = new CorpLinkDateStruc();
                            _workStruc.CaseOverModelId    = -1;
                            Dirty                         = RecordStatus.Change;
                            RaisePropertyChanged(nameof(IsCaseSpecific));
                            RaisePropertyChanged(nameof(DeleteCaseOverrideVisiblity));
                        }
                        break;
                    case StaticVarTypeEnum.Model:
                        // A value that is not a boxed int counts as -1. The comparison is against
                        // the template ModelDeckId, so picking the template's own deck is ignored;
                        // any other choice becomes the override model id.
                        var selectedModelId = value is int ? (int) value : -1;
                        if (_workStruc.ModelDeckId == selectedModelId) {
                            return;
                        }
                        updated = true;

                        _workStruc.CaseOverLinkDateId = -1;
                        _workStruc.CaseOverLinkDate   = new CorpLinkDateStruc();
                        _workStruc.CaseOverModelId    = selectedModelId;
                        Dirty                         = RecordStatus.Change;
                        RaisePropertyChanged(nameof(IsCaseSpecific));
                        RaisePropertyChanged(nameof(DeleteCaseOverrideVisiblity));
                        break;
                    case StaticVarTypeEnum.MultiNumeric:
                        return;
                    default:
                        return;
                }
                if (updated) {
                    CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
                }

                // The whole variable, converted to a StaticVarDeckStruc, is sent as an Update. A
                // false result writes CaseEco's LastError to the GUI log instead of throwing.
                if (!CaseEco.Instance.UpdateCaseStaticVariable(ModelCashTemplateId, (StaticVarDeckStruc)this, ActionType.Update)) {
                    LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
                }
            }
        }

        /// <summary>
        /// Change state lives in the struct's Status, so it travels with every cast to
        /// CaseOverStaticVarStruc.
        /// </summary>
        public override RecordStatus Dirty {
            get => _workStruc.Status;
            set => _workStruc.Status = value;
        }

        #region DropProductCommand

        public ICommand DropProductCommand { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Each constructor attaches AfterResolvedDateChanged to the current LinkDate and creates
        /// both commands; here the struct starts with its default values.
        /// </summary>
        public CaseOverStaticVarCl() {
            _workStruc = new CaseOverStaticVarStruc();
            LinkDate.SetResolvedDateDelegate(AfterResolvedDateChanged);
            DeleteCaseOverCommand = new DelegateCommand<CaseOverStaticVarCl>(DeleteCaseOverExecute);
            DropProductCommand    = new DelegateCommand<DropCommandParameterNew>(DropStatVarExecute);
        }

        public CaseOverStaticVarCl(CaseOverStaticVarStruc pStatVar) {
            _workStruc = pStatVar;
            LinkDate.SetResolvedDateDelegate(AfterResolvedDateChanged);
            DeleteCaseOverCommand = new DelegateCommand<CaseOverStaticVarCl>(DeleteCaseOverExecute);
            DropProductCommand    = new DelegateCommand<DropCommandParameterNew>(DropStatVarExecute);
        }

        /// <summary>
        /// Converts the template through the explicit operator, then takes over its struct and its
        /// segments collection, with the handlers already attached, and points each segment's
        /// Parent at this instance.
        /// </summary>
        public CaseOverStaticVarCl(StaticVariableDeckCl pStatVar) {
            var source = (CaseOverStaticVarCl)pStatVar;
            _workStruc = (CaseOverStaticVarStruc)source;
            _segments = source._segments;
            foreach (var seg in _segments) {
                seg.Parent = this;
            }
            LinkDate.SetResolvedDateDelegate(AfterResolvedDateChanged);
            DeleteCaseOverCommand = new DelegateCommand<CaseOverStaticVarCl>(DeleteCaseOverExecute);
            DropProductCommand    = new DelegateCommand<DropCommandParameterNew>(DropStatVarExecute);
        }

        /// <summary>
        /// On finalization, detaches the resolved-date delegate from LinkDate and drops both
        /// commands.
        /// </summary>
        ~CaseOverStaticVarCl() {
            LinkDate.RemoveResolvedDateDelegate();
            DeleteCaseOverCommand = null;
            DropProductCommand    = null;
        }

        #endregion

        #region DropStatVarExecute

        /// <summary>
        /// Handles a model deck dropped onto a variable. It acts only when the case is writable,
        /// the target is a CaseOverStaticVarCl and the first dropped item is a ModelDeckModelsCl.
        /// The target is made case specific first, then its override model id is set and it is
        /// marked Insert.
        /// </summary>
        private void DropStatVarExecute(DropCommandParameterNew parameter) {
            if (CurrentCaseCl.Instance.IsReadOnly) {
                return;
            }

            var statVar = parameter?.TargetObject as CaseOverStaticVarCl;

            if (statVar == null) {
                return;
            }
            var data = parameter.Data as IList<object>;
            if (data == null) {
                return;
            }

            if (data.Count <= 0) {
                return;
            }
            var model = data[0] as ModelDeckModelsCl;

            if (model == null) {
                return;
            }

            if (!statVar.IsCaseSpecific) {
                statVar.MakeCaseSpecific();
            }

            statVar.CaseOverModelId = model.ModelDeckId;
            statVar.Dirty = RecordStatus.Insert;
            RaisePropertyChanged(nameof(EditValue));
            RaisePropertyChanged(nameof(DeleteCaseOverrideVisiblity));
        }

        #endregion

        #region Explicit Operators

        /// <summary>
        /// Builds an override wrapper from a template deck. The template id, label, type and start
        /// date are copied, the override date starts at the default date, and each template segment
        /// becomes a new segment listed in both ModelSegments and Segments. Handlers are attached
        /// only after the collection is filled, so these first adds neither lower Loading nor push
        /// Add through SegmentsCollectionChanged.
        /// </summary>
        public static explicit operator CaseOverStaticVarCl(StaticVariableDeckCl x) {
            if (x == null) {
                throw new InvalidOperationException();
            }
            var ws = new CaseOverStaticVarStruc {
                StaticVariableId    = x.CorpStaticVariableId,
                ModelCashTemplateId = x.ModelCashTemplateId,
                StaticVariableLabel = x.Label,
                TypeOf              = x.TypeOf,
                LinkDate            = x.ModelDeck.LinkStartDate,
                CaseOverLinkDate = new CorpLinkDateStruc {LinkDate = CurrentUser.DefaultDate }
            };
            var retCl = new CaseOverStaticVarCl {
                _workStruc = ws,
                _segments   = new SortableObservableCollection<CaseOverSegmentsCl>()
            };
            retCl.LinkDate.SetResolvedDateDelegate(retCl.AfterResolvedDateChanged);

            if (x.Segments.Any()) {
                var totalMonths = 0;
                x.Segments.ForEach(y => {
                    var seg = (CaseOverSegmentsCl)new CaseOverSegments();
                    seg.Parent              = retCl;
                    seg.TotalLength         = totalMonths;
                    totalMonths            += seg.ModelDecklength;
                    seg.ModelDecklength     = y.Length;
                    seg.ModelDeckSegmentId  = y.ModelDeckSegmentId;
                    seg.ModelDeckSequence   = y.Sequence;
                    seg.SegmentValue        = y.SegmentValue;
                    seg.Dirty               = y.Dirty;
                    ws.ModelSegments.Add((CaseOverSegments)seg);
                    retCl.Segments.Add(seg);
                });
                retCl.FixSegmentDates();
            }

            retCl.Segments.AddHandler(SegmentsChanged);
            retCl.Segments.AddHandler(CurrentCaseCl.Instance.ListChanged);
            retCl.Segments.CollectionChanged += SegmentsCollectionChanged;
            return retCl;
        }

        /// <summary>
        /// Runs the same date pass as AfterResolvedDateChanged in an event-handler shape and
        /// returns false.
        /// </summary>
        private bool OnResolvedDateChanged(object sender, PhdEventArgs<string> ea) {
            FixSegmentDates();
            return false;
        }

        /// <summary>
        /// Wraps a stored struct, first raising a too-early override date to the default date.
        /// Stored override segments are wrapped as they are, with running TotalLength values:
        /// lengths 12, 24, -1 give 0, 12, 36. Without override segments, model segments are copied
        /// into new wrappers and FixSegmentDates lays them out. Handlers go on last.
        /// </summary>
        public static explicit operator CaseOverStaticVarCl(CaseOverStaticVarStruc x) {
            if (x == null) {
                throw new InvalidOperationException();
            }
            if (x.CaseOverLinkDate.LinkDate < CurrentUser.DefaultDate) {
                x.CaseOverLinkDate.LinkDate = CurrentUser.DefaultDate;
            }
            var retCl = new CaseOverStaticVarCl(x) {_segments = new SortableObservableCollection<CaseOverSegmentsCl>()};
            retCl.LinkDate.SetResolvedDateDelegate(retCl.AfterResolvedDateChanged);

            if (x.CaseOverrideSegments.Any()) {
                int totalMonths = 0;
                x.CaseOverrideSegments.ForEach(y => {
                   var seg = (CaseOverSegmentsCl)y;
                    seg.Parent = retCl;
                    seg.TotalLength = totalMonths;
                    totalMonths         += seg.ModelDecklength;
                    retCl.Segments.Add(seg);
                });
            } else if (x.ModelSegments.Any()) {
                var totalMonths = 0;
                x.ModelSegments.ForEach(y => {
                    var seg = (CaseOverSegmentsCl)new CaseOverSegments();
                    seg.Parent              = retCl;
                    seg.TotalLength         = totalMonths;
                    totalMonths            += seg.ModelDecklength;
                    seg.ModelDecklength     = y.modelDecklength;
                    seg.ModelDeckSegmentId  = y.ModelDeckSegmentId;
                    seg.ModelDeckSequence   = y.modelDeckSequence;
                    seg.SegmentValue        = y.SegmentValue;
                    seg.Dirty               = y.Status;
                    retCl.Segments.Add(seg);
                });
                retCl.FixSegmentDates();
            }
            retCl.Segments.AddHandler(SegmentsChanged);
            retCl.Segments.AddHandler(CurrentCaseCl.Instance.ListChanged);
            retCl.Segments.CollectionChanged += SegmentsCollectionChanged;
            return retCl;
        }

        /// <summary>
        /// Clamps the override date to the default date and returns the held struct itself, so
        /// edits to the result reach this wrapper.
        /// </summary>
        public static explicit operator CaseOverStaticVarStruc(CaseOverStaticVarCl x) {
            if (x == null) {
                throw new InvalidOperationException();
            }

            if (x._workStruc.CaseOverLinkDate.LinkDate < CurrentUser.DefaultDate) {
                x._workStruc.CaseOverLinkDate.LinkDate = CurrentUser.DefaultDate;
            }

            return x._workStruc;
        }

        /// <summary>
        /// Asks the current case for the deck built from the held struct. It then resolves the
        /// effective link date (the override when case specific) and stores a shallow clone of it
        /// as the deck start date. Every CaseEco push in this class sends this cast as its payload.
        /// </summary>
        public static explicit operator StaticVarDeckStruc(CaseOverStaticVarCl x) {
            if (x == null) {
                throw new InvalidOperationException();
            }

            var deck = CurrentCaseClass.CurrentCaseClassInstance.getOverRideModelDeck(x._workStruc);
            x.LinkDate.ResolveLinkedDate();
            deck.ModelDeck.StartDate = (CorpLinkDateStruc)x.LinkDate.ShallowClone();
            return deck;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends a segment as the new open-ended last one. Existing segments with a length below
        /// 1 get 12. The new segment gets sequence Count+1, a temporary negative id and length -1;
        /// with three segments, that is sequence 4 and id -4. The IncrementLoading here is balanced
        /// by the DecrementLoading that SegmentsCollectionChanged runs when Segments.Add fires, and
        /// the negative id keeps that handler from renumbering the segment.
        /// </summary>
        public void AddSegment(CaseOverSegmentsCl cos) {
            IncrementLoading();
            if (!IsCaseSpecific) {
                MakeCaseSpecific();
            }

            if (Segments.Any()) Segments.Where(x => x.ModelDecklength < 1).ForEach(x => x.ModelDecklength = 12);
            cos.Dirty = RecordStatus.Insert;
            cos.ModelDeckSequence = Segments.Count + 1;
            cos.ModelDeckSegmentId = (Segments.Count + 1) * -1;
            cos.ModelDecklength = -1;
            cos.Parent = this;
            _workStruc.CaseOverrideSegments.Add((CaseOverSegments)cos);
            Segments.Add(cos);
            CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shared by every instance's segment collection. While Loading is above zero, changes are
        /// ignored, and a notice with an empty property name lowers Loading. Bookkeeping properties
        /// are filtered out. Any other segment edit makes the parent case specific, then lays out
        /// its dates and pushes an Update.
        /// </summary>
        private static void SegmentsChanged(object sender, PropertyChangedEventArgs e) {
            if (Loading > 0) {
                if (e.PropertyName == string.Empty) {
                    DecrementLoading();
                }
                return;
            }

            if (e.PropertyName == nameof(CaseOverSegmentsCl.Dirty) ||
                e.PropertyName == nameof(CaseOverSegmentsCl.BaseClass) ||
                e.PropertyName == nameof(CaseOverSegmentsCl.IsLastSequence) ||
                e.PropertyName == nameof(CaseOverSegmentsCl.ECLVisible) ||
                e.PropertyName == nameof(CaseOverSegmentsCl.ValueVisible)) {
                return;
            }

            var seg = sender as CaseOverSegmentsCl;
            if (seg == null) {
                return;
            }

            if (!seg.Parent.IsCaseSpecific) { 
                seg.Parent.MakeCaseSpecific();
            }
            // The guard sits after MakeCaseSpecific, so a nested notice still converts the parent
            // but starts no second date pass or push.
            if (fromListHandler || IgnoreEcoEngineUpdate > 0) {
                return;
            }

            // Both flags stay raised during FixSegmentDates, so the notices that pass raises
            // return at the guard above.
            fromListHandler = true;
            IgnoreEcoEngineUpdate++;
            seg.Parent.FixSegmentDates();
            
            IgnoreEcoEngineUpdate--;
            fromListHandler = false;
            if (!CaseEco.Instance.UpdateCaseStaticVariable(seg.Parent.ModelCashTemplateId, (StaticVarDeckStruc)seg.Parent, ActionType.Update)) {
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
            }
        }

        /// <summary>
        /// Copies the current segments into fresh override segments flagged Insert with negated
        /// ids, so model segment 7 becomes -7. Segments is then rebuilt from those copies and the
        /// handlers are attached. Existing override segments are cleared first, so calling this on
        /// an already specific variable replaces them. The override link date takes the current
        /// LinkDate.
        /// </summary>
        public void MakeCaseSpecific() {
            _workStruc.LinkDateId = -1;
            CaseOverLinkDateId = -1;
            CaseOverLinkDate = LinkDate;
            CaseOverrideSegments.Clear();

            foreach (var seg in Segments) {
                var newSeg = new CaseOverSegments {
                    modelDecklength = seg.ModelDecklength,
                    ModelDeckSegmentId = seg.ModelDeckSegmentId * -1,
                    modelDeckSequence = seg.ModelDeckSequence,
                    SegmentValue = seg.SegmentValue,
                    Status = RecordStatus.Insert
                };
                CaseOverrideSegments.Add(newSeg);
            }
            // A new collection is built instead of reusing the old one; the Segments notice below
            // tells the view to rebind.
            _firstSegment = null;
            _segments = null;
            _segments = new SortableObservableCollection<CaseOverSegmentsCl>();
            CaseOverrideSegments.ForEach(x => {
                var newSeg = (CaseOverSegmentsCl)x;
                newSeg.Parent = this;
                _segments.Add(newSeg);
            });
            _segments.AddHandler(SegmentsChanged);
            _segments.AddHandler(CurrentCaseCl.Instance.ListChanged);
            _segments.CollectionChanged += SegmentsCollectionChanged;

            Dirty = RecordStatus.Insert;
            RaisePropertyChanged(nameof(Segments));
            RaisePropertyChanged(nameof(IsCaseSpecific));
            RaisePropertyChanged(nameof(DeleteCaseOverrideVisiblity));
        }

        /// <summary>
        /// Reverts to the template. It clears the model override, reloads the template link date
        /// from FiscalModelsClassViewModel and moves the resolved-date delegate to it, and resets
        /// the override to a hard default date. Segments are rebuilt from ModelSegments with
        /// running TotalLength values, the record is flagged Delete, and a Delete push follows.
        /// </summary>
        public void RemoveCaseSpecific() {
            if (!IsCaseSpecific) {
                return;
            }
            CaseOverModelId = -1;
            _linkDate?.RemoveResolvedDateDelegate();
            _workStruc.LinkDate = FiscalModelsClassViewModel.Instance.GetStaticVariableLinkDate(ModelCashTemplateId, StaticVariableId);
            _linkDate = (CorpLinkDateCl)_workStruc.LinkDate;
            CaseOverLinkDate = (CorpLinkDateCl)new CorpLinkDateStruc { LinkDate = CurrentUser.DefaultDate, LinkType = Link_DatesEnum.Link_Hard };
            _linkDate.SetResolvedDateDelegate(AfterResolvedDateChanged);

            // Walked backwards so that removing an item does not shift the ones still to visit.
            // Overrides still marked Insert are dropped outright; the others stay in the list
            // flagged Delete.
            for (var c = CaseOverrideSegments.Count - 1; c >= 0; c--) {

                if (( CaseOverrideSegments[c]).Status == RecordStatus.Insert) {
                    CaseOverrideSegments.Remove(( CaseOverrideSegments[c]));
                    continue;
                }
                ( CaseOverrideSegments[c]).Status = RecordStatus.Delete;
            }

            _firstSegment = null;
            _segments = new SortableObservableCollection<CaseOverSegmentsCl>();
            if (ModelSegments.Count >= 0) {
                var totalMonths = 0;
                ModelSegments.ForEach(y => {
                    var seg = (CaseOverSegmentsCl)y;
                    seg.Parent      = this;
                    seg.TotalLength = totalMonths;
                    totalMonths     += seg.ModelDecklength;
                    Segments.Add(seg);
                    seg.RefreshDisplay();
                });
            }

            Segments.AddHandler(SegmentsChanged);
            Segments.AddHandler(CurrentCaseCl.Instance.ListChanged);
            Segments.CollectionChanged += SegmentsCollectionChanged;
            Dirty = RecordStatus.Delete;
            FixSegmentDates();
            // An empty property name tells bindings that every property may have changed; the
            // named notices follow for listeners that watch specific names.
            RaisePropertyChanged(string.Empty);
            RaisePropertyChanged(nameof(FirstSegment));
            RaisePropertyChanged(nameof(EditValue));
            RaisePropertyChanged(nameof(Segments));
            RaisePropertyChanged(nameof(IsCaseSpecific));
            RaisePropertyChanged(nameof(DeleteCaseOverrideVisiblity));

            // ActionType.Delete is sent instead of Update, with the payload now built from the
            // template values.
            if (!CaseEco.Instance.UpdateCaseStaticVariable(ModelCashTemplateId, (StaticVarDeckStruc)this, ActionType.Delete)) {
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
            }
        }

        /// <summary>
        /// Shared handler for Add and Remove on any segment collection; sender is the collection
        /// itself, reached through WrapInEnumerable.
        /// </summary>
        private static void SegmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Add) {
                // The Add branch first lowers Loading, balancing the increment in AddSegment.
                DecrementLoading();
                var parent = sender.WrapInEnumerable().ToList();
                if (!parent.Any()) {
                    return;
                }
                var list = parent.First() as IEnumerable<CaseOverSegmentsCl>;
                if (list == null) {
                    return;
                }

                var numList = list.ToList();
                var last = numList.First();

                var currentMaxSequence = numList.Max(x => x.ModelDeckSequence);
                if (last == null) {
                    return;
                }

                // New items that still carry a non-negative id get the next sequence and its
                // negated id: with a highest sequence of 3, they become sequence 4 and id -4,
                // flagged Insert. Each new item then makes its parent specific, lays out the dates
                // again and pushes Add.
                for (var x = 0; x < e.NewItems.Count; x++) {
                    var seg = e.NewItems[x] as CaseOverSegmentsCl;
                    if (seg == null) {
                        continue;
                    }

                    // An item whose parent has IgnoreEvents set ends the whole handler, later
                    // items included.
                    if (seg.Parent.IgnoreEvents == true) {
                        return;
                    }
                    if (seg.ModelDeckSegmentId >= 0) {
                        seg.ModelDeckSequence = ++currentMaxSequence;
                        seg.ModelDeckSegmentId = seg.ModelDeckSequence * -1;
                        seg.Dirty = RecordStatus.Insert;
                    }

                    if (seg.Parent == null) {
                        continue;
                    }

                    if (!seg.Parent.IsCaseSpecific) {
                        seg.Parent.MakeCaseSpecific();
                    }
                    seg.Parent.FixSegmentDates();

                    if (!CaseEco.Instance.UpdateCaseStaticVariable(seg.Parent.ModelCashTemplateId, (StaticVarDeckStruc)seg.Parent, ActionType.Add)) {
                        LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
                    }

                    // Only the newest segment stays open-ended; any other segment with length -1
                    // gets 12.
                    list.Where(x => x.ModelDecklength == -1 && !ReferenceEquals(x, seg)).ToList().ForEach(
                        y =>
                            y.ModelDecklength =
                                12);
                }

                // Positions come from numList, the snapshot taken before the loop. Segments that
                // are not last and have -1 get 12, and the last is forced to -1, so lengths -1, 12
                // become 12, -1.
                if (list.Count() > 1) {
                    list.Where(x => x.ModelDecklength == -1 &&
                                    numList.IndexOf(x) < list.Count() - 1).ToList().ForEach(
                        y =>
                            y.ModelDecklength =
                                12);
                    list.Where(x => numList.IndexOf(x) == list.Count() - 1 &&
                                    !(x.ModelDecklength == -1)).ToList().ForEach(y =>
                                        y.ModelDecklength = -1);
                }

                // Every segment except the last refreshes its last-sequence state.
                list.Where(x => numList.IndexOf(x) != list.Count() - 1).ToList().ForEach(
                        y =>
                            y.RefreshLastSequence());
                return;
            }
            // A removed item that is not Insert and has a positive id is flagged Delete; any other
            // is taken out of the parent's override list. Dates are laid out again per item, the
            // last remaining segment is made open-ended, and a Delete push is sent through the
            // first remaining segment's parent, so an emptied collection sends none.
            if (e.Action == NotifyCollectionChangedAction.Remove) {
                var parent = sender.WrapInEnumerable().ToList();
                if (!parent.Any()) {
                    return;
                }

                for (var x = 0; x < e.OldItems.Count; x++) {
                    var old = e.OldItems[x] as CaseOverSegmentsCl;
                    if (old == null) {
                        continue;
                    }
                    if (old.Parent.IgnoreEvents == true) {
                        return;
                    }
                    if (old.Dirty != RecordStatus.Insert && old.ModelDeckSegmentId > 0) {
                        old.Dirty = RecordStatus.Delete;
                    } else {
                        ((CaseOverStaticVarStruc)old.Parent).CaseOverrideSegments.Remove((CaseOverSegments)old);
                    }
                        
                    old.Parent.FixSegmentDates();
                }

                var list = parent.First() as IEnumerable<CaseOverSegmentsCl>;
                if (list == null) {
                    return;
                }

                list.Where(x => list.ToList().IndexOf(x) == list.Count() - 1 &&
                                    !(x.ModelDecklength == -1)).ToList().ForEach(y =>
                                        y.ModelDecklength = -1);
                if (list.Any()) {
                    var owner = list.FirstOrDefault();
                    if (owner == null) {
                        return;
                    }
                    if (!CaseEco.Instance.UpdateCaseStaticVariable(owner.Parent.ModelCashTemplateId, (StaticVarDeckStruc)owner.Parent, ActionType.Delete)) {
                        LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
                    }
                }
            }
        }

        #endregion

        #region ICommandDelegates

        /// <summary>
        /// Clears the list and fills it from the case overrides returned by ReadCaseOverrides(0),
        /// converting each by explicit cast.
        /// </summary>
        public override void LoadList(SortableObservableCollection<CaseOverStaticVarCl> pList) {
            IncrementLoading();
            pList.Clear();
            CurrentCaseClass.CurrentCaseClassInstance.ReadCaseOverrides(0).ForEach(c => pList.Add((CaseOverStaticVarCl)c));
        }

        /// <summary>
        /// Nulls sort before any instance; otherwise the order follows CaseOverModelId, so -1 sorts
        /// before 5.
        /// </summary>
        public int Compare(CaseOverStaticVarCl x, CaseOverStaticVarCl y) {
            if (x == null) {
                return y == null ? 0 : -1;
            }

            return y == null ? 1 : x.CaseOverModelId.CompareTo(y.CaseOverModelId);
        }

        public override int CompareTo(CaseOverStaticVarCl other) {
            return CaseOverModelId.CompareTo(other.CaseOverModelId);
        }


        /// <summary>
        /// True only for a non-null variable that currently has an override.
        /// </summary>
        private bool CanDeleteCaseOver(CaseOverStaticVarCl s) {
            return s != null && s.IsCaseSpecific;
        }

        /// <summary>
        /// Read-only cases ignore the command, and a null argument is tolerated.
        /// </summary>
        private void DeleteCaseOverExecute(CaseOverStaticVarCl s) {
            if (CurrentCaseCl.Instance.IsReadOnly)
            {
                return;
            }

            s?.RemoveCaseSpecific();
        }

        public ICommand DeleteCaseOverCommand { get; private set; }

        /// <summary>
        /// When true, SegmentsCollectionChanged returns as soon as it meets a segment belonging to
        /// this variable.
        /// </summary>
        public bool IgnoreEvents { get; internal set; }

        #endregion

        /// <summary>
        /// Loads a parent start date into the template link date while the wrapper's IgnoreHandlers
        /// is raised, creating the wrapper first if none exists. The wrapper and the struct both
        /// take the new value, the text and the bound properties are refreshed, and IgnoreHandlers
        /// is cleared last.
        /// </summary>
        internal void SetLinkDate(CorpLinkDateCl parentStartDate) {
            if (_linkDate == null) {
                _linkDate = (CorpLinkDateCl)(_workStruc.LinkDate ?? new CorpLinkDateStruc {LinkDate = CurrentUser.DefaultDate});
            }
            _linkDate.IgnoreHandlers = true;
            _linkDate.SetStruc((CorpLinkDateStruc)parentStartDate);
            _workStruc.LinkDate = (CorpLinkDateStruc)parentStartDate;
            _linkDate.UpdateText();
            ShowUpdates();
            RaisePropertyChanged(nameof(LinkDate));
            RaisePropertyChanged("LinkText");
            RaisePropertyChanged(nameof(CaseOverLinkDate));
            _linkDate.IgnoreHandlers = false;
        }
    }
        #endregion
}
