/*
 * A bindable view model for one segment of a model deck, kept over a ModelDeckSegmentEditorStruc.
 * BuildList wraps each segment of a deck and gives each one the sum of the lengths before it. The
 * date properties add that offset to the deck's start date to place the segment in months. Setters
 * write to WorkStruc, set Dirty and raise change events. Setting Dirty to Delete also removes the
 * record from the parent's list. ParentStartDate keeps one wrapper of the deck's start date, with
 * LinkChanged subscribed, so edits to the link refresh the dependent date properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
namespace PRIVARA.ViewModels
{
    /// <summary>
    /// ModelDeckSegmentEditorCl
    /// </summary>
    public class ModelDeckSegmentEditorCl : PhdBaseCl<ModelDeckSegmentEditorCl>, IComparer<ModelDeckSegmentEditorCl>
    {

        /// <summary>
        /// The owning deck, set by BuildList or Parent. Only ModelStartDate and SegStartDate check
        /// it for null, so it must be set before any other property that reads it.
        /// </summary>
        private ModelDeckEditorStruc _parent;
        /// <summary>
        /// The record behind most properties. The status returned by Dirty is also kept here.
        /// </summary>
        public ModelDeckSegmentEditorStruc WorkStruc;

        public StaticVariableDeckCl Deck;
        /// <summary>
        /// Created lazily as a new GUID string on first read, then kept for the life of the
        /// instance.
        /// </summary>
        private string _interactionKey;
        /// <summary>
        /// The total length in months of all segments before this one, used as the offset from the
        /// deck's start date.
        /// </summary>
        private int _totalLength;
        /// <summary>
        /// The start-date wrapper that currently has LinkChanged attached. Dispose releases it.
        /// </summary>
        private CorpLinkDateCl _linkDate;


        #region Static Methods
        /// <summary>
        /// Takes the deck iterates through its segments building viewmodels.
        /// </summary>
        /// <param name="pDeck"></param>
        /// <param name="segmentListChanged"></param>
        /// <returns></returns>
        public static SortableObservableCollection<ModelDeckSegmentEditorCl> BuildList(ModelDeckEditorStruc pDeck, PropertyChangedEventHandler segmentListChanged = null)
        {
            SortableObservableCollection<ModelDeckSegmentEditorCl> lList = new SortableObservableCollection<ModelDeckSegmentEditorCl>();
            if (segmentListChanged != null)
            {
                lList.AddPropertyHandler(segmentListChanged);
            }
            // The running offset is given to each segment before its own length is added. For
            // lengths 12, 6 and 24 the offsets are 0, 12 and 18. A deck with no Segments list
            // gives an empty collection.
            int totalLength = 0;
            if (pDeck.Segments != null)
            {
                foreach (var o in pDeck.Segments)
                {
                    var edgeN = new ModelDeckSegmentEditorCl { _parent = pDeck, WorkStruc = o, _totalLength = totalLength };
                    totalLength = totalLength + o.Length;
                    lList.Add(edgeN);
                }
            }
            return lList;
        }
        #endregion

        #region Properties

        public int ModelDeckSegmentId
        {
            get => WorkStruc.ModelDeckSegmentId;
            set
            {
                if (WorkStruc.ModelDeckSegmentId != value)
                {
                    WorkStruc.ModelDeckSegmentId = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged(nameof(ModelDeckSegmentId));
                }
            }
        }

        public int ModelDeckId
        {
            get => WorkStruc.ModelDeckId;
            set
            {
                if (WorkStruc.ModelDeckId != value)
                {
                    WorkStruc.ModelDeckId = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged(nameof(ModelDeckId));
                }
            }
        }

        public int Sequence
        {
            get => WorkStruc.Sequence;
            set
            {
                if (WorkStruc.Sequence != value)
                {
                    WorkStruc.Sequence = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged(nameof(Sequence));
                }
                // These two are raised even when the value is unchanged, because they also depend
                // on the sequences of the other segments.
                RaisePropertyChanged(nameof(IsLastSequence));
                RaisePropertyChanged(nameof(DisplayLinkDate));
            }
        }

        public bool IsParentRecord => false;

        public string InteractionKey
        {
            get
            {
                if (string.IsNullOrEmpty(_interactionKey))
                {
                    _interactionKey = Guid.NewGuid().ToString();
                }

                return _interactionKey;
            }
        }


        /// <summary>
        /// The segment is compared with the lowest sequence among non-deleted segments. LINQ's Min
        /// throws if every segment is deleted. IsLastSequence works the same way with Max.
        /// </summary>
        public bool IsFirstSequence =>
            Sequence == Parent.Segments
                .Where(o => o.Status != RecordStatus.Delete)
                .Select(o => o.Sequence)
                .Min();

        public bool IsLastSequence =>
            Sequence == Parent.Segments
                .Where(o => o.Status != RecordStatus.Delete)
                .Select(o => o.Sequence)
                .Max();

        /// <summary>
        /// Months shares its backing value with Length. Unlike Length, it always marks the record
        /// changed and it stores values below 1 as given.
        /// </summary>
        public int Months
        {
            get => WorkStruc.Length;
            set
            {
                WorkStruc.Length = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(Months));
            }
        }

        public bool DisplayLinkDate => IsFirstSequence;

        public bool IsLinkDate => IsFirstSequence;

        public int Length
        {
            get => WorkStruc.Length;
            set
            {
                if (WorkStruc.Length == value)
                {
                    return;
                }

                // Any value below 1 is stored as -1, which the date text shows as "ECL". For
                // example, 0 becomes -1. A record still marked Insert keeps that status so it is
                // inserted rather than updated.
                WorkStruc.Length = value < 1 ? (-1) : value;
                if (Dirty != RecordStatus.Insert)
                {
                    Dirty = RecordStatus.Change;
                }
                RaisePropertyChanged(nameof(Length));
            }
        }

        public double SegmentValue
        {
            get => WorkStruc.SegmentValue;
            set
            {
                WorkStruc.SegmentValue = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(SegmentValue));
            }
        }

        public double CustomInterest
        {
            get => 0;
            set
            {
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(CustomInterest));
            }
        }


        public override RecordStatus Dirty
        {
            // The status is read back from the record, so ChangeStatus and this setter both show
            // here.
            get => WorkStruc.Status;
            set
            {
                base.Dirty = value;
                WorkStruc.Status = base.Dirty;
                // Only a deletion inside a known parent goes further. It stamps the deck id,
                // passes the parent to setById, removes the record from the parent's segments, and
                // fires ModelDeckEditorChanged with the parent.
                if ((WorkStruc.Status != RecordStatus.Delete) || _parent == null)
                {
                    return;
                }

                WorkStruc.ModelDeckId = _parent.ModelDeckId;
                ModelDeckEditorClass.ModelDeckEditorClassInstance.setById(_parent);
                _parent.Segments.Remove(WorkStruc);
                EventMgr.Fire("ModelDeckEditorChanged", this, new PhdEventArgs<string>("Model Changed", _parent));
            }
        }

        /// <summary>
        /// A CapValue of 5 gives "(5 cap) ". A value of zero or less gives an empty string.
        /// </summary>
        public string CapText => (_parent.CapValue > 0) ? "(" + _parent.CapValue.ToString(CultureInfo.InvariantCulture).Trim() + " cap) " : string.Empty;

        /// <summary>
        /// Currency symbol of the current case.
        /// </summary>
        public string CaseCurrency => CurrencyFunc.GetSymbol(CurrentCaseCl.Instance.CurrencyId);

        /// <summary>
        /// Built from the current case's convention and the parent's product id.
        /// </summary>
        public string CorpProductUom =>
            "/ " + ProductsFunc.BaseUnitLabel(CurrentCaseCl.Instance.CorpConventionId, Parent.CorpProductId).Trim();
        #endregion

        internal void UpdateStruc(ModelDeckSegmentEditorStruc seg)
        {
            WorkStruc = seg;
        }

        #region Text

        public string FromText => "from ";

        public string ToText => " to ";

        public string ForText => (WorkStruc.Length > 0) ? " for " : string.Empty;

        public string MonthText => (WorkStruc.Length > 0) ? " Mo. " : string.Empty;

        public string SegEndDateText
        {
            get
            {
                // The end date is the deck start plus this segment's offset and length. A January
                // start with offset 12 and length 6 gives July of the following year. Negative
                // lengths show as "ECL".
                if (Length >= 0)
                {
                    DateTime tempDate = Parent.StartDate.LinkDate;
                    tempDate = tempDate.AddMonths(_totalLength + Length);
                    return tempDate.ToShortDateString();
                }
                else
                {
                    return "ECL";
                }
            }
            set
            {
                // Convert.ToDateTime uses the current culture and throws on text it cannot parse.
                // Dates not later than the default date are ignored.
                if (Convert.ToDateTime(value) > CurrentUser.DefaultDate)
                {
                    SegEndDate = Convert.ToDateTime(value);
                }
            }
        }


        public string LengthText
        {
            get
            {
                // The text is left empty for non-positive lengths, which keeps -1 hidden in the
                // editor.
                return (WorkStruc.Length > 0) ? WorkStruc.Length.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
            set
            {
                // Convert.ToInt32 returns 0 for null, giving -1, but throws on empty or
                // non-numeric text.
                if (Convert.ToInt32(value) > 0)
                {
                    Length = Convert.ToInt32(value);
                }
                else
                {
                    Length = -1;
                }
            }
        }

        public string CustomIntText => "     Custom Int:";
        #endregion

        public ModelDeckEditorStruc Parent { get => _parent; set => _parent = value; }

        public int TotalLength
        {
            get => _totalLength;
            set
            {
                if (_totalLength != value)
                {
                    _totalLength = value;
                    RaisePropertyChanged(nameof(TotalLength));
                }
                // Raised even when the offset is unchanged, because ModelStartDate also depends on
                // the parent's start date.
                RaisePropertyChanged(nameof(ModelStartDate));
            }
        }

        [Bindable(true)]
        public CorpLinkDateCl ParentStartDate
        {
            get
            {
                // A deck without a start date gets a hard link at the user's default date on first
                // read, wrapped and subscribed at once.
                if (_parent.StartDate == null)
                {
                    _parent.StartDate = new CorpLinkDateStruc { LinkType = Link_DatesEnum.Link_Hard, LinkDate = CurrentUser.DefaultDate };
                    _linkDate = (CorpLinkDateCl)_parent.StartDate;
                    _linkDate.AddHandler(LinkChanged);
                }

                // The handler is moved to a new wrapper only when the deck's start date is replaced,
                // so reading the same date again, saved or not, keeps one wrapper and one handler.
                if ((_linkDate == null) || !ReferenceEquals((CorpLinkDateStruc)_linkDate, _parent.StartDate))
                {
                    _linkDate?.RemoveHandler(LinkChanged);
                    _linkDate = (CorpLinkDateCl)_parent.StartDate;
                    _linkDate.AddHandler(LinkChanged);
                }

                // The wrapper's text is refreshed on every read before it is returned to the
                // binding.
                _linkDate.UpdateText();
                return _linkDate;
            }
            set
            {
                // Null and an equal start date are ignored. The handler is not moved here; the
                // next read of the getter does that once it sees the new reference.
                if (value == null || _parent.StartDate == value)
                {
                    return;
                }

                _parent.StartDate = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(ParentStartDate));
                // The IgnoreEcoEngineUpdate counter is raised only around the two dependent
                // notifications and restored after them. The ParentStartDate notification is
                // raised outside it.
                CaseOverStaticVarCl.IgnoreEcoEngineUpdate++;
                RaisePropertyChanged(nameof(ModelStartDate));
                RaisePropertyChanged(nameof(DisplayStartDate));
                CaseOverStaticVarCl.IgnoreEcoEngineUpdate--;
            }
        }

        /// <summary>
        /// Raised by the start-date wrapper when it changes. It marks this segment changed and
        /// refreshes the three date properties that depend on the link.
        /// </summary>
        public void LinkChanged(object sender, PropertyChangedEventArgs e)
        {
            Dirty = RecordStatus.Change;
            RaisePropertyChanged(nameof(ParentStartDate));
            RaisePropertyChanged(nameof(ModelStartDate));
            RaisePropertyChanged(nameof(DisplayStartDate));
        }

        /// <summary>
        /// Shown only after the first sequence and only while the deck starts on a fixed date.
        /// </summary>
        public bool DisplayStartDate => Sequence > 1 && ParentStartDate.LinkType == Link_DatesEnum.Link_Hard;

        public DateTime ModelStartDate
        {
            get
            {
                if (_parent == null)
                {
                    return CurrentUser.DefaultDate;
                }

                // Start dates that are not hard links have no fixed date to offset from, so the
                // user's default date stands in.
                if (ParentStartDate.LinkType != Link_DatesEnum.Link_Hard)
                {
                    return CurrentUser.DefaultDate;
                }

                // A March start with an offset of 14 gives May of the following year.
                return _parent.StartDate.LinkDate.AddMonths(_totalLength);
            }
        }

        public DateTime SegStartDate
        {
            get
            {
                if (_parent == null)
                {
                    return CurrentUser.DefaultDate;
                }

                if (ParentStartDate.LinkType != Link_DatesEnum.Link_Hard)
                {
                    return CurrentUser.DefaultDate;
                }

                return _parent.StartDate.LinkDate.AddMonths(_totalLength);
            }
            set
            {
                // Dates before the user's default date are dropped without any notification.
                if (value < CurrentUser.DefaultDate)
                {
                    return;
                }

                var testDate = value;
                // Sequence 1 moves the deck's own start date. Later sequences instead change their
                // offset to the whole-month gap from the deck start. A January start and an April
                // date a year later give (12+4)-1 = 15.
                if (Sequence == 1)
                {
                    _parent.StartDate.LinkDate = testDate;
                    _parent.Status = RecordStatus.Change;
                    RaisePropertyChanged(nameof(ParentStartDate));
                }
                else
                {
                    TotalLength = ((testDate.Year * 12) + testDate.Month) - ((_parent.StartDate.LinkDate.Year * 12) + _parent.StartDate.LinkDate.Month);
                }
                // Keeps the last accepted date; no other shown code reads it.
                TempDate = testDate;
            }
        }

        public DateTime TempDate { get; set; }

        public object SegEndDate
        {
            get
            {
                // The type is object because it returns either the text "ECL" for an open length
                // or a boxed DateTime.
                if (Length < 0)
                {
                    return "ECL";
                }

                return _parent.StartDate.LinkDate.AddMonths(_totalLength + (Length));
            }
            set
            {
                // The value must be a DateTime, or the cast throws. An end not after the start
                // only raises notifications, so bindings re-read the unchanged value.
                if ((DateTime)value <= SegStartDate)
                {
                    RaisePropertyChanged(nameof(SegEndDate));
                    RaisePropertyChanged(nameof(SegEndDateText));
                    return;
                }

                // Length is set only when the whole-month gap differs. Days are ignored, so any
                // day in the same month gives the same length.
                if (MonthDifference(SegStartDate, (DateTime)value) != Length)
                {
                    Length = MonthDifference(SegStartDate, (DateTime)value);
                }
            }
        }

        public ICommand RemoveSegmentCommand { get; private set; }
        #region Methods

        public override void Save()
        {
            // Replaces the parent with whatever setById returns for it.
            _parent = ModelDeckEditorClass.ModelDeckEditorClassInstance.setById(_parent);
        }

        /// <summary>
        /// The result is order-insensitive and ignores days. From March to January of the next year
        /// gives 12*(-1)+3-1 = -10, returned as 10.
        /// </summary>
        public static int MonthDifference(DateTime startDate, DateTime endDate)
        {
            var monthsApart = 12 * (startDate.Year - endDate.Year) + startDate.Month - endDate.Month;
            return Math.Abs(monthsApart);

        }
        #endregion

        #region ctor

        public ModelDeckSegmentEditorCl()
        {
            // In design mode no record or command is set, so properties that read WorkStruc are
            // not usable there.
            if (IsDesignMode())
            {
                return;
            }

            WorkStruc = new ModelDeckSegmentEditorStruc();
            RemoveSegmentCommand = MctStaticVariablesViewModel.Instance.RemoveSegmentCommand;
        }
        #endregion

        #region op

        /// <summary>
        /// Copies the segment fields into a new record. Status comes from Dirty, which is the
        /// status held in WorkStruc. A null source throws InvalidOperationException.
        /// </summary>
        public static explicit operator ModelDeckSegmentStruc(ModelDeckSegmentEditorCl x)
        {
            if (x is null)
            {
                throw new InvalidOperationException();
            }

            return new ModelDeckSegmentStruc
            {
                Length = x.Length,
                ModelDeckId = x.ModelDeckId,
                ModelDeckSegmentId = x.ModelDeckSegmentId,
                SegmentValue = x.SegmentValue,
                Sequence = x.Sequence,
                Status = x.Dirty,
            };
        }

        /// <summary>
        /// The wrapper has no parent and an offset of 0. Parent must be set before any property
        /// that reads it.
        /// </summary>
        public static explicit operator ModelDeckSegmentEditorCl(ModelDeckSegmentEditorStruc x)
        {
            if (x is null)
            {
                throw new InvalidOperationException();
            }

            return new ModelDeckSegmentEditorCl
            {
                WorkStruc = x
            };
        }

        public static implicit operator ModelDeckSegmentEditorStruc(ModelDeckSegmentEditorCl x)
        {
            if (x is null)
            {
                throw new InvalidOperationException();
            }

            return x.WorkStruc;
        }

        #region IComparer<ModelDeckSegmentEditorCl>

        /// <summary>
        /// Null entries sort before others. Two nulls are equal. Otherwise segments are ordered by
        /// id.
        /// </summary>
        public int Compare(ModelDeckSegmentEditorCl x, ModelDeckSegmentEditorCl y)
        {
            if (x != null)
            {
                return y != null ? x.ModelDeckSegmentId.CompareTo(y.ModelDeckSegmentId) : 1;
            }

            return y == null ? 0 : -1;
        }

        /// <summary>
        /// Orders by segment id alone and expects a non-null other.
        /// </summary>
        public override int CompareTo(ModelDeckSegmentEditorCl other)
        {
            return ModelDeckSegmentId.CompareTo(other.ModelDeckSegmentId);
        }
        #endregion

        #endregion

        /// <summary>
        /// Added to support dals; updating record with status deletion.
        /// </summary>
        /// <param name="pStatus"></param>
        public void ChangeStatus(RecordStatus pStatus)
        {
            // Writes the record's status directly. This skips the Dirty setter, so no removal from
            // the parent and no event happen.
            WorkStruc.Status = pStatus;
        }

        /// <summary>
        /// Added to support dates appearing when switching the currentcase but no dates are changed in the case.
        /// </summary>
        public void RaiseEventsForDateDisplay()
        {
            // Uses the same counter bracket as the ParentStartDate setter, but here all three
            // notifications fall inside it.
            CaseOverStaticVarCl.IgnoreEcoEngineUpdate++;
            RaisePropertyChanged("ParentStartDate");
            RaisePropertyChanged("ModelStartDate");
            RaisePropertyChanged("DisplayStartDate");
            CaseOverStaticVarCl.IgnoreEcoEngineUpdate--;
        }

        protected override void Dispose(bool native)
        {
            // Releases the start-date wrapper this instance subscribed to before the base disposal
            // runs.
            _linkDate?.Dispose();
            base.Dispose(native);
        }

    }
}
