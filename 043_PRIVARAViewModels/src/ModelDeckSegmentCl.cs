/*
 * Keeps one segment of a model deck in an editor, with its start date, length in months, end date
 * and value, and writes edits through to a ModelDeckSegmentStruc held in the ModelDeckSegmentClass
 * work list. Start date, length and end date feed each other: a new start or length recomputes the
 * end, and a new end recomputes the length. Dates are moved to the first of the month, and the
 * Loading counter brackets each update so the two sides do not keep re-triggering. The parent
 * ModelDeckCl decides how the value is shown (percent, shrinkage, escalation or currency) and
 * supplies the resolved deck start, from which later segments are offset by TotalLength months.
 * Most edits mark the segment and the current case as changed while the parent deck is not
 * published, and Save or Save(list) pushes changed records into the work list and calls setAll.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Segments order by ModelDeckSegmentId, both through IComparer.Compare and through CompareTo.
    /// </summary>
    public class ModelDeckSegmentCl : PhdBaseCl<ModelDeckSegmentCl>, IComparer<ModelDeckSegmentCl>
    {
        /// <summary>
        /// Smallest length, in months, that LengthString accepts from typed input.
        /// </summary>
        private const int DefaultMinLength = 1;
        /// <summary>
        /// MonthDifference also uses this value as the number of months in a year.
        /// </summary>
        public const int DefaultLength = 12;
        /// <summary>
        /// Leaves the segment without a parent, so SetParent must run before anything reads
        /// IsLastSequence, which dereferences ParentViewModel.
        /// </summary>
        public ModelDeckSegmentCl()
        {
            if (!IsDesignMode())
                _workStruc = new ModelDeckSegmentStruc();
            // Each instance gets a new GridId; it is not written to the struc, so it only tells
            // rows apart while the object lives.
            GridId = Guid.NewGuid();
            MinLength = DefaultMinLength; //let this be in months for now because many decks are monthly
        }
        /// <summary>
        /// Links a segment built with the parameterless constructor to a deck. It copies the deck
        /// id, subscribes to the deck's property changes and sets IsPercent when the deck action is
        /// Deck_Esc. Unlike the deck constructor it leaves the three Display flags unset, and each
        /// call adds one more handler to the deck's PropertyChanged.
        /// </summary>
        public void SetParent(ModelDeckCl modelDeckCl)
        {
            ModelDeckId = modelDeckCl.ModelDeckId;
            ParentViewModel = modelDeckCl;
            ParentViewModel.PropertyChanged += ParentViewModel_PropertyChanged;
            Parent = (ModelDeckStruc)modelDeckCl;
            IsPercent = ParentViewModel.Action == Common.Deck_ActionsEnum.Deck_Esc;
        }

        /// <summary>
        /// Builds a new, empty segment for the given deck and derives from the deck which unit
        /// columns the editor shows.
        /// </summary>
        public ModelDeckSegmentCl(ModelDeckCl modelDeckCl)
        {
            if (!IsDesignMode())
                _workStruc = new ModelDeckSegmentStruc();
            ModelDeckId = modelDeckCl.ModelDeckId;
            ParentViewModel = modelDeckCl;
            ParentViewModel.PropertyChanged += ParentViewModel_PropertyChanged;
            Parent = (ModelDeckStruc)modelDeckCl;
            IsPercent = ParentViewModel.Action == Common.Deck_ActionsEnum.Deck_Esc;
            // The shrinkage unit shows only for a non-percent deck whose type is one of the two
            // shrinkage types and whose action is Deck_Add. Currency and unit show only when none
            // of the other three cases hold.
            DisplayShrinkageUnit = !IsPercent && (ParentViewModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent || ParentViewModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add) && ParentViewModel.Action == Common.Deck_ActionsEnum.Deck_Add;
            DisplayAddEscalationUnit = ParentViewModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Add_Escalation || ParentViewModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Percent_Escalation;
            DisplayCurrencyAndUnit = !DisplayShrinkageUnit && !DisplayAddEscalationUnit && !IsPercent;
            
            // These values go through the property setters, which may mark the record dirty.
            // Length -1 marks the segment as open-ended: LengthString shows it as empty and
            // UpdateEndDateFromLength turns it into the default end date.
            Sequence = 1;
            Length = -1;
            TotalLength = 0;
            GridId = Guid.NewGuid();
            MinLength = DefaultMinLength; //let this be in months for now because many decks are monthly
        }

        /// <summary>
        /// Relays parent changes so bindings on this segment refresh: FixedEscalation surfaces as
        /// Fixed, and UntilMajorCap as "MajorPhaseCap".
        /// </summary>
        private void ParentViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(ParentViewModel.FixedEscalation))
                RaisePropertyChanged(nameof(Fixed));
            else if(e.PropertyName == nameof(ParentViewModel.UntilMajorCap))
                RaisePropertyChanged("MajorPhaseCap");
        }
        /// <summary>
        /// Wraps a stored struc, which becomes the working struc outside design mode, so later
        /// edits write into it.
        /// </summary>
        public ModelDeckSegmentCl(ModelDeckSegmentStruc m, ModelDeckCl p)
        {
            if (!IsDesignMode())
                _workStruc = m;
            GridId = Guid.NewGuid();
            ModelDeckId = p.ModelDeckId;
            Parent = (ModelDeckStruc)p;
            ParentViewModel = p;
            ParentViewModel.PropertyChanged += ParentViewModel_PropertyChanged;
            IsPercent = ParentViewModel.Action == Common.Deck_ActionsEnum.Deck_Esc;
            DisplayShrinkageUnit = !IsPercent && (ParentViewModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent || ParentViewModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add) && ParentViewModel.Action == Common.Deck_ActionsEnum.Deck_Add;
            DisplayAddEscalationUnit = ParentViewModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Add_Escalation || ParentViewModel.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Percent_Escalation;
            DisplayCurrencyAndUnit = !DisplayShrinkageUnit && !DisplayAddEscalationUnit && !IsPercent;
            MinLength = DefaultMinLength; //let this be in months for now because many decks are monthly

            //call the proper method for these properties so the dirty events are not started
            _length = m.Length;
            _segmentValue = m.SegmentValue;
            _workStruc.Sequence = m.Sequence;

            // When no start past the default date is set yet, the segment adopts the deck's link
            // date, moved to the first of its month.
            if (this._startDate <= CurrentUser.DefaultDate)
            {
                _startDate = Parent.StartDate.LinkDate;
                _startDate = SetToDayOne(this._startDate);
                RaisePropertyChanged("StartDate");
            }
            // Reads StartDate through its getter, which may still move the start to the parent's
            // resolved start plus TotalLength. The end date is recomputed without marking anything
            // dirty.
            UpdateEndDateFromLength(this._length);
        }
        public ModelDeckCl ParentViewModel { get; private set; }

        public Guid GridId {get; set;}

        public ModelDeckStruc Parent { get; private set; }
        /// <summary>
        /// Editable only while the current case is not read-only.
        /// </summary>
        public bool IsEditable => !CurrentCaseCl.Instance.IsReadOnly && !EditorIsReadOnly();

        private bool EditorIsReadOnly()
        {
            return CurrentCaseCl.Instance.IsReadOnly;
        }

        /// <summary>
        /// A segment with no parent struc counts as published, so setters that check this skip
        /// SetDirty.
        /// </summary>
        public bool IsPublished => Parent is null || Parent.IsPublished;

        private bool _displayCurrencyAndUnit;
        public bool DisplayCurrencyAndUnit
        {
            get { return this._displayCurrencyAndUnit; }
            set
            {
                this._displayCurrencyAndUnit = value;
                RaisePropertyChanged("DisplayCurrencyAndUnit");
            }
        }

        private bool _displayShrinkageUnit;
        public bool DisplayShrinkageUnit
        {
            get { return this._displayShrinkageUnit; }
            set { this._displayShrinkageUnit = value;
                RaisePropertyChanged("DisplayShrinkageUnit");
            }
        }

        private bool _displayAddEscalationUnit;
        public bool DisplayAddEscalationUnit
        {
            get { return this._displayAddEscalationUnit; }
            set { this._displayAddEscalationUnit = value;
                RaisePropertyChanged("DisplayAddEscalationUnit");
            }
        }

        private int _totalLength;
        public int TotalLength
        {
            get { return this._totalLength; }
            set
            {
                this._totalLength = value;
                // Only segments after the first follow TotalLength, and only once the parent has a
                // resolved start past the default date. For example, TotalLength 24 puts the start
                // two years after the deck start.
                if (ParentViewModel is not null && Sequence > 1 && ParentViewModel.ResolvedStartDate > CurrentUser.DefaultDate)
                {
                    this.StartDate = this.ParentViewModel.ResolvedStartDate.AddMonths(value);
                }
            }
        }
        private DateTime _startDate;
        public DateTime StartDate
        {
            get
            {
                // The getter clamps: a stored start on or before the deck's resolved start is
                // replaced by that start plus TotalLength months. The first segment, with
                // TotalLength 0, therefore starts with the deck.
                if (ParentViewModel is not null && this._startDate <= this.ParentViewModel.ResolvedStartDate)
                {
                    this._startDate = this.ParentViewModel.ResolvedStartDate.AddMonths(this._totalLength);
                }
                return this._startDate;
            }
            set
            {
                // This check runs before rounding to day one. A different day in the same month
                // passes it and is then stored as the same first-of-month value, still raising
                // events.
                if (value == this._startDate)
                {
                    return;
                }
                value = SetToDayOne(value);
                this._startDate = value;
                RaisePropertyChanged("StartDate");
                RaisePropertyChanged("HasResolvedStartDate");

                // The struc is not touched here; only the status moves to Change, through
                // SetDirty's own checks.
                if (Loading <= 0)
                    SetDirty();
                IncrementLoading(); //so we dont do endless updates from both ends of date/length
                UpdateEndDateFromStartDate(this._startDate);
                DecrementLoading(); //so we dont do endless updates from both ends of date/length
            }
        }

        private DateTime _minStartDate;

        public DateTime MinStartDate
        {
            get => this._minStartDate;
            set
            {
                if (value == this._minStartDate)
                {
                    return;
                }

                this._minStartDate = value;
                this.RaisePropertyChanged("MinStartDate");
            }
        }

        private DateTime _endDate;
        public DateTime EndDate
        {
            get
            {
                // With no real start, or with an open-ended (negative) length, the default date is
                // returned. Otherwise the end is recomputed from the stored start on each read;
                // for example, a March start with Length 10 ends in January of the next year.
                if (this._startDate <= CurrentUser.DefaultDate || this.Length < 0)
                    return CurrentUser.DefaultDate;
                if (this._endDate != this._startDate.AddMonths(this.Length))
                {
                    this._endDate = this._startDate.AddMonths(this.Length);
                }
                return this._endDate;
            }
            set
            {
                if (value == this._endDate)
                {
                    return;
                }
                value = SetToDayOne(value);
                this._endDate = value;
                // The length is recomputed before the events fire. UpdateLengthFromEndDate writes
                // the length field directly, so the Length setter and its end date recalculation
                // do not run again.
                this.UpdateLengthFromEndDate(this._endDate);
                IncrementLoading();
                this.RaisePropertyChanged("EndDate");
                this.RaisePropertyChanged("IsEndDateValid");
                DecrementLoading();
            }
        }

        private DateTime _minEndDate;

        public DateTime MinEndDate
        {
            get => this._minEndDate;
            set
            {
                if (value == this._minEndDate)
                {
                    return;
                }

                this._minEndDate = value;
                this.RaisePropertyChanged("MinEndDate");
            }
        }

        /// <summary>
        /// The last segment may be open-ended; any other segment needs an end date later than the
        /// 1801 cut-off in the expression.
        /// </summary>
        public bool IsEndDateValid => IsLastSequence || (EndDate > new DateTime(1801, 1, 1));

        public int Sequence
        {
            get => this._workStruc.Sequence;
            set
            {
                if (this._workStruc.Sequence == value)
                {
                    return;
                }

                this._workStruc.Sequence = value;
                // Unlike Length and SegmentValue, a sequence change is not marked dirty while
                // loading.
                if (this.IsLoading <= 0L && !this.IsPublished)
                    SetDirty();

                RaisePropertyChanged("IsLastSequence");
                // These notifications refresh bindings whose outcome depends on the segment's
                // position.
                RaisePropertyChanged("LengthString");
                RaisePropertyChanged("DisplayLinkDate");
            }
        }

        /// <summary>
        /// return the length, converted from -1 to an empty string
        /// </summary>
        public string LengthString
        {
            get => this.Length > 0 ? this.Length.ToString() : string.Empty;
            set
            {
                try
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (int.TryParse(value, out var iTest))
                        {
                            // Values from MinLength up set the length. A negative number clears it
                            // to -1 only on the last segment, and anything in between is ignored,
                            // such as 0 when MinLength is 1.
                            if (iTest >= this.MinLength)
                            {
                                this.Length = iTest;
                            }
                            else if (iTest < 0 && this.IsLastSequence)
                                this.Length = -1;
                        }
                        else if (value.Trim().ToUpper() == "ECL")
                        {
                            // Typing ECL in any letter case, with surrounding spaces, also makes
                            // the segment open-ended, on any segment.
                            this.Length = -1;
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Raised even when the input was rejected or threw, so the box shows the
                    // stored length again.
                    this.RaisePropertyChanged("LengthString");
                }

            }
        }

        private int _length;
        public int Length
        {
            get => this._length;
            set
            {
                if (this._length == value)
                {
                    return;
                }

                // The struc takes the new length before the field. The end date is then recomputed
                // inside the loading bracket.
                this._workStruc.Length = value;
                if (!this.IsPublished)
                    SetDirty();

                this._length = value;
                this.RaisePropertyChanged("Length");
                this.RaisePropertyChanged("LengthString");

                IncrementLoading(); //so we dont do endless updates from both ends of date/length
                UpdateEndDateFromLength(value);
                DecrementLoading(); //so we dont do endless updates from both ends of date/length
            }
        }

        private int _minLength;

        public int MinLength
        {
            get => this._minLength;
            set
            {
                if (value == this._minLength)
                {
                    return;
                }

                this._minLength = value;
                this.RaisePropertyChanged("MinLength");
            }
        }
        /// <summary>
        /// Needs ParentViewModel; with three segments in the deck, sequence 3 or higher counts as
        /// last.
        /// </summary>
        public bool IsLastSequence => Sequence >= ParentViewModel.ModelDeckSegmentList.Count;

        /// <summary>
        /// disaply the link date only for the first Sequence
        /// </summary>
        public bool DisplayLinkDate => (Sequence == 1);

        /// <summary>
        /// any day past 1799 is a real link of some sort (1801 could be an X deck)
        /// </summary>
        public bool HasResolvedStartDate => StartDate.Year >= 1800;

        /// <summary>
        /// This is used for the segment validation rules, has to access the start date.
        /// </summary>
        public CorpLinkDateCl? LinkDate => (this.ParentViewModel is null) ? new CorpLinkDateCl() : ParentViewModel.StartDate;

        /// <summary>
        /// Set from whether the deck action is Deck_Esc; a change also refreshes AdjustedValue.
        /// </summary>
        private bool _isPercent;
        public bool IsPercent
        {
            get => this._isPercent;

            set
            {
                this._isPercent = value;
                RaisePropertyChanged("IsPercent");
                RaisePropertyChanged("AdjustedValue");
            }
        }

        private string _unitText;
        public string UnitText
        {
            get { return this._unitText; }
            set
            {
                if (this._unitText == value)
                {
                    return;
                }
                this._unitText = value;
                RaisePropertyChanged("UnitText");
            }
        }

        private string _currencyText;
        public string CurrencyText
        {
            get { return this._currencyText; }
            set
            {
                if (this._currencyText == value)
                {
                    return;
                }
                this._currencyText = value;
                RaisePropertyChanged("CurrencyText");
            }
        }

        private double _segmentValue;
        public double SegmentValue
        {
            get => this._segmentValue;
            set
            {
                // A change smaller than double.Epsilon counts as no change.
                if (Math.Abs(this._segmentValue - value) < double.Epsilon)
                {
                    return;
                }
                // While loading, only the field and the events change and the struc keeps its
                // stored value; SetStrucSegmentValue writes the struc alone.
                if (IsLoading <= 0)
                    _workStruc.SegmentValue = value;
                if (!IsPublished)
                    SetDirty();
                this._segmentValue = value;
                this.RaisePropertyChanged("SegmentValue");
                this.RaisePropertyChanged("AdjustedValue");
            }
        }

        public double AdjustedValue
        {
            // Percent segments store a fraction and show it times 100. For example, stored 0.035
            // shows as 3.5, and typing 3.5 stores 0.035.
            get => this.IsPercent ? this.SegmentValue * 100 : this.SegmentValue;
            set => this.SegmentValue = IsPercent ? value * 0.01 : value;
        }

        /// <summary>
        /// used for tool tips on the deck editor and case segment.
        /// </summary>
        public bool Fixed => this.ParentViewModel is not null && this.ParentViewModel.FixedEscalation;

        /// <summary>
        /// Counts calendar months and ignores days: twelve per year of difference plus the month
        /// difference. For example, March of one year to January two years later gives 12 * 2 + (1
        /// - 3) = 22. The year difference is taken as an absolute value.
        /// </summary>
        public static int MonthDifference(DateTime startDate, DateTime endDate)
        {
            var diffYear=Math.Abs(endDate.Year - startDate.Year);
            var diffFromYear = DefaultLength * diffYear;
            var diffMonth = endDate.Month - startDate.Month;
            return diffFromYear + diffMonth;
        }

        /// <summary>
        /// Gives the parent deck struc; a null segment throws InvalidOperationException.
        /// </summary>
        public static explicit operator ModelDeckStruc(ModelDeckSegmentCl x)
        {
            if (x is null) throw new InvalidOperationException();
            return x.Parent;
        }

        public void UpdateEndDateFromLength(int length)
        {
            // A length under 1, including the open-ended -1, gives the default date. Otherwise the
            // end is StartDate, read through its clamping getter, plus that many months; nothing
            // is marked dirty.
            this._endDate = length < 1 ? CurrentUserClass.DefaultDate : this.StartDate.AddMonths(length);
            this._endDate = SetToDayOne(_endDate);
            RaisePropertyChanged("EndDate");
            RaisePropertyChanged("IsEndDateValid");
        }
        /// <summary>
        /// new DateTime drops the time of day as well, while a date already on day 1 is returned
        /// unchanged, time included.
        /// </summary>
        private DateTime SetToDayOne(DateTime dateTime)
        {
            if (dateTime.Day != 1)
            {
                dateTime = new DateTime(dateTime.Year, dateTime.Month, 1);
            }
            return dateTime;
        }

        private void UpdateLengthFromEndDate(DateTime endDate)
        {
            // Called from the EndDate setter before it raises Loading, so SetDirty here still
            // takes effect unless something else is loading.
            var len = MonthDifference(StartDate, endDate);

            // Both field and struc are written directly, bypassing the Length setter so the end
            // date is not recomputed back.
            this._length = len;
            this._workStruc.Length = len;
            RaisePropertyChanged("Length");
            this.RaisePropertyChanged("LengthString");
            SetDirty();
        }

        private void UpdateEndDateFromStartDate(DateTime startDate)
        {
            // The default date is used only when the start is unset and the length is negative.
            // With a real start, the end is start plus Length months even for -1, though the
            // EndDate getter still reports the default date whenever Length is negative.
            if (this._startDate <= CurrentUserClass.DefaultDate && this.Length < 0)
            {
                this._endDate = CurrentUserClass.DefaultDate;
            }
            else
            {
                this._endDate = startDate.AddMonths(Length);
            }
            this._endDate = SetToDayOne(this._endDate);

            RaisePropertyChanged("EndDate");
            RaisePropertyChanged("IsEndDateValid");
        }

        /// <summary>
        /// Only a status other than Change, Insert or Delete moves to Change, so a new or deleted
        /// row keeps its status through edits. Nothing happens while this segment or the current
        /// case is loading, and the current case is marked as changed too.
        /// </summary>
        private void SetDirty()
        {
            if (Loading <= 0 && Dirty != RecordStatus.Change
                && Dirty != RecordStatus.Insert
                && Dirty != RecordStatus.Delete
                && PhdBaseCl<CurrentCaseCl>.Loading <= 0)
            {
                this.Dirty = RecordStatus.Change;
                CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Writes the struc value alone, with no events, no dirty marking and no change to the
        /// SegmentValue field.
        /// </summary>
        public void SetStrucSegmentValue(double value)
        {
            _workStruc.SegmentValue = value;
        }
        public int ModelDeckSegmentId
        {
            get { return this._workStruc.ModelDeckSegmentId; }
            set {
                if (this._workStruc.ModelDeckSegmentId == value)
                {
                    return;
                }
                this._workStruc.ModelDeckSegmentId = value;
                // Assigns Change directly, without SetDirty's loading and status checks, so an
                // Insert status is overwritten.
                this.Dirty = RecordStatus.Change;
                this.RaisePropertyChanged("ModelDeckSegmentId");
            }
        }

        public int ModelDeckId
        {
            get { return this._workStruc.ModelDeckId; }
            set
            {
                if (this._workStruc.ModelDeckId == value)
                {
                    return;
                }
                this._workStruc.ModelDeckId = value;
                // Assigns Change directly, as ModelDeckSegmentId does, so the constructors that
                // copy the deck id mark the segment changed.
                this.Dirty = RecordStatus.Change;
                this.RaisePropertyChanged("ModelDeckId");
            }
        }

        public override RecordStatus Dirty
        {
            // The status lives on the struc. The setter passes through the base setter and then
            // copies the base value back, keeping both in step.
            get { return this._workStruc.Status; }
            set { base.Dirty = value;
                this._workStruc.Status = base.Dirty;}
        }
        public static explicit operator ModelDeckSegmentCl(ModelDeckSegmentStruc x)
        {


            // Runs the parameterless constructor, then replaces its struc with x and sets length
            // and value through the fields so nothing turns dirty. Parent is looked up by deck id,
            // but ParentViewModel stays unset, leaving the Display flags false and IsLastSequence
            // unreadable until SetParent runs.
            return new ModelDeckSegmentCl
                {
                    Parent = GetParent(x.ModelDeckId),
                    _workStruc = x,
                    _length = x.Length,
                    _segmentValue = x.SegmentValue
                };
        }

        //you cant call back to get instance.ParentViewModel as the viewModel is being created to get the struc!
        private static ModelDeckStruc GetParent(int p)
        {
            // FirstOrDefault yields null when no deck matches, and a null Parent makes IsPublished
            // true.
            return ModelDeckClass.ModelDeckClassInstance.getByPk(new ModelDeckStruc { ModelDeckId = p }).FirstOrDefault();
        }

        public static explicit operator ModelDeckSegmentStruc(ModelDeckSegmentCl x)
        {
            // Returns the working struc that the setters write into.
            return x._workStruc;
        }


        /// <summary>
        /// Null only in design mode, where the constructors skip creating it.
        /// </summary>
        private ModelDeckSegmentStruc? _workStruc;
        public override void LoadList(SortableObservableCollection<ModelDeckSegmentCl> pList)
        {
            // Rebuilds the list from every struc in the work list, each marked Clean. An exception
            // is logged and not rethrown, leaving whatever was added so far.
            IncLoading();
            try
            {
                pList.Clear();
                foreach (ModelDeckSegmentStruc t in ModelDeckSegmentClass.ModelDeckSegmentClassInstance.WorkList)
                {
                    ModelDeckSegmentCl tmpCV = (ModelDeckSegmentCl)t;
                    tmpCV.Dirty = RecordStatus.Clean;
                    pList.Add(tmpCV);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelDeckSegmentCl.LoadList",
                    new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
            finally
            {
                DecLoading();
            }

        }

        public override void Save(SortableObservableCollection<ModelDeckSegmentCl> pList)
        {
            try
            {
                // Walks backwards so that removing a deleted item does not skip the next one.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    ModelDeckSegmentCl cv = pList[i];
                    if (cv.Dirty != RecordStatus.Clean)
                    {
                        ModelDeckSegmentStruc workStruc = (ModelDeckSegmentStruc)cv;
                        // Insert adds the struc to the work list, while Delete only drops the item
                        // from pList. For every non-clean item, setAll then runs, once per changed
                        // item.
                        switch (cv.Dirty)
                        {
                            case RecordStatus.Insert:
                                ModelDeckSegmentClass.ModelDeckSegmentClassInstance.WorkList.Add(workStruc);
                                break;
                            case RecordStatus.Delete:
                                pList.Remove(cv);
                                break;
                        }
                        ModelDeckSegmentClass.ModelDeckSegmentClassInstance.setAll();
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelDeckSegmentCl.Save",
                    new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }

        }

        public override void Save()
        {
            try
            {
                ModelDeckSegmentStruc workStruc = (ModelDeckSegmentStruc)this;
                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        ModelDeckSegmentClass.ModelDeckSegmentClassInstance.WorkList.Add(workStruc);
                        break;
                    case RecordStatus.Delete:
                        // Delete removes from the work list whatever setById returns for this
                        // struc, then empties DeletedList.
                        ModelDeckSegmentClass.ModelDeckSegmentClassInstance.WorkList.Remove(ModelDeckSegmentClass
                            .ModelDeckSegmentClassInstance.setById(workStruc));
                        ModelDeckSegmentClass.ModelDeckSegmentClassInstance.WorkList.DeletedList.Clear();
                        break;
                }

                // Change needs no list work here; any non-clean status ends in setAll.
                if (Dirty != RecordStatus.Clean)
                {
                    ModelDeckSegmentClass.ModelDeckSegmentClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelDeckSegmentCl.Save",
                    new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }

        }

        public int Compare(ModelDeckSegmentCl x, ModelDeckSegmentCl y)
        {
            if (x != null)
            {
                // Nulls sort before any segment and two nulls are equal; otherwise the ids decide.
                return y != null ? x.ModelDeckSegmentId.CompareTo(y.ModelDeckSegmentId) : 1;
            }

            return y != null ? -1 : 0;
        }

        public override int CompareTo(ModelDeckSegmentCl other)
        {
            // other must not be null, since its id is read without a check.
            return ModelDeckSegmentId.CompareTo(other.ModelDeckSegmentId);
        }

        public void PrimeUnique(ref ModelDeckSegmentStruc workStruc, ModelDeckSegmentCl cv)
        {
            // Copies the segment id, the unique key, into the struc passed by reference.
            workStruc.ModelDeckSegmentId = cv.ModelDeckSegmentId;
        }

        public void RaiseEventsForDateDisplay()
        {
            // Reading StartDate again lets its getter re-clamp to the parent's resolved start
            // after the deck changes.
            RaisePropertyChanged("StartDate");
            RaisePropertyChanged("EndDate");
            RaisePropertyChanged("DisplayLinkDate");
        }
    }
}
