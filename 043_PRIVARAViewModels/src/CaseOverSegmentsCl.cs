/*
 * Wraps one CaseOverSegments record as a bindable row owned by a CaseOverStaticVarCl parent,
 * exposing its segment id, sequence, length and value with change notification and dirty tracking.
 * Each setter writes into the wrapped record, marks the row Changed, and re-raises the display
 * properties that depend on it. Dates are derived from the parent's link date plus a month offset
 * held in _totalLength. The first segment edits the parent's link date directly, and later
 * segments turn a chosen date back into a month offset. Nested notifications are bracketed by
 * incrementing and decrementing CaseOverStaticVarCl.IgnoreEcoEngineUpdate, and explicit casts move
 * between row and record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    public class CaseOverSegmentsCl : PhdBaseCl<CaseOverSegmentsCl>, IComparer<CaseOverSegmentsCl>
    {
        #region Fields

        private CaseOverSegments _workStruc;
        /// <summary>
        /// Month offset of this segment's start from the parent's link date; UpdateSegment writes
        /// it directly, without raising any notification.
        /// </summary>
        public int _totalLength;
        private CorpLinkDateCl _linkDate;
        private bool _displayStartDate;

        #endregion

        #region Declarations

        public ICommand RemoveSegmentCommand { get; private set; }

        #endregion

        #region Properties

        public int ModelDeckSegmentId
        {
            get => _workStruc.ModelDeckSegmentId;
            set
            {
                if (_workStruc.ModelDeckSegmentId == value)
                {
                    return;
                }

                _workStruc.ModelDeckSegmentId = value;
                RaisePropertyChanged(nameof(ModelDeckSegmentId));
                // Goes through the Dirty override below, so a row whose record is still Insert
                // does not take this status.
                Dirty = RecordStatus.Change;
            }
        }

        public int ModelDeckSequence
        {
            get => _workStruc.modelDeckSequence;
            set
            {
                if (_workStruc.modelDeckSequence == value)
                {
                    return;
                }

                _workStruc.modelDeckSequence = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(ModelDeckSequence));
                // The last-row flag and the two visibilities derived from it are re-raised so that
                // bindings read them again after the change.
                RaisePropertyChanged(nameof(IsLastSequence));
                RaisePropertyChanged(nameof(ECLVisible));
                RaisePropertyChanged(nameof(ValueVisible));
            }
        }

        /// <summary>
        /// Decided by the row's position in Parent.Segments, not by ModelDeckSequence; with three
        /// segments, the one at index 2 is the last.
        /// </summary>
        public bool IsLastSequence => Parent.Segments.Count == 1 || Parent.Segments.IndexOf(this) == Parent.Segments.Count() - 1;


        public int ModelDecklength
        {
            get => _workStruc.modelDecklength;
            set
            {
                if (_workStruc.modelDecklength == value)
                {
                    return;
                }

                _workStruc.modelDecklength = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(ModelDecklength));
                RaisePropertyChanged(nameof(IsLastSequence));
                RaisePropertyChanged(nameof(ECLVisible));
                RaisePropertyChanged(nameof(ValueVisible));
            }
        }

        /// <summary>
        /// The last row hides its value field and shows the ECL field instead; ECLVisible is the
        /// exact opposite.
        /// </summary>
        public Visibility ValueVisible => IsLastSequence ? Visibility.Collapsed : Visibility.Visible;

        public Visibility ECLVisible => IsLastSequence ? Visibility.Visible : Visibility.Collapsed;

        public double SegmentValue
        {
            get => _workStruc.SegmentValue;
            set
            {
                // A change smaller than or equal to double.Epsilon counts as no change, so nothing
                // is written, dirtied or raised.
                if (!(Math.Abs(_workStruc.SegmentValue - value) > double.Epsilon))
                {
                    return;
                }

                _workStruc.SegmentValue = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(SegmentValue));
            }
        }

        /// <summary>
        /// For example, a link date of 2020-03-01 with _totalLength 14 gives 2021-05-01; with no
        /// parent, CurrentUser.DefaultDate is returned.
        /// </summary>
        public DateTime ModelStartDate => Parent == null ? CurrentUser.DefaultDate : Parent.LinkDate.HardDate.AddMonths(_totalLength);

        /// <summary>
        /// Assigns and raises even when the value is unchanged, and it reads Parent.LinkDate, so
        /// Parent must already be set.
        /// </summary>
        public int TotalLength
        {
            get => _totalLength;
            set
            {
                _totalLength = value;
                CaseOverStaticVarCl.IgnoreEcoEngineUpdate++;
                RaisePropertyChanged(nameof(ModelStartDate));
                // The start date is shown only when both the link date and the shifted date fall
                // after the user's default date.
                DisplayStartDate = Parent.LinkDate.HardDate > CurrentUser.DefaultDate && Parent.LinkDate.HardDate.AddMonths(_totalLength) > CurrentUser.DefaultDate;
                CaseOverStaticVarCl.IgnoreEcoEngineUpdate--;
                RaisePropertyChanged(nameof(TotalLength));
            }
        }

        [Bindable(true)]
        public CorpLinkDateCl ParentStartDate
        {
            // On first read, caches the parent's link date and hooks LinkChanged only if the link
            // date has no handlers yet, so repeated reads do not stack handlers; the text is
            // refreshed on every read.
            get
            {
                if (_linkDate == null)
                {
                    _linkDate = Parent.LinkDate;
                    if (_linkDate.Handlers.Count <= 0)
                    {
                        _linkDate.AddHandler(LinkChanged);
                    }
                }

                _linkDate.UpdateText();
                return _linkDate;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                Parent.LinkDate = value;
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Handler on the cached link date: copies the changed object back onto the parent and
        /// re-raises the date properties, with only ParentStartDate inside the ignore bracket.
        /// </summary>
        public void LinkChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is CorpLinkDateCl))
            {
                return;
            }

            Parent.LinkDate = (CorpLinkDateCl)sender;
            Dirty = RecordStatus.Change;
            CaseOverStaticVarCl.IgnoreEcoEngineUpdate++;
            RaisePropertyChanged(nameof(ParentStartDate));
            CaseOverStaticVarCl.IgnoreEcoEngineUpdate--;
            RaisePropertyChanged(nameof(ModelStartDate));
        }

        public DateTime SegStartDate
        {
            get => Parent == null ? CurrentUser.DefaultDate : Parent.LinkDate.HardDate.AddMonths(_totalLength);
            set
            {
                // Dates earlier than the default date are dropped without any change.
                if (value < CurrentUser.DefaultDate)
                {
                    return;
                }

                var dt = value;
                // Normalised to the first of the month, so 2021-05-17 becomes 2021-05-01.
                if (value.Day != 1)
                {
                    dt = new DateTime(value.Year, value.Month, 1);
                }

                // Sequence 1 moves the parent's link date itself, which shifts the derived start
                // of every segment, and it marks the parent rather than this row as dirty.
                if (ModelDeckSequence == 1)
                {
                    Parent.LinkDate.HardDate = dt;
                    Parent.Dirty = RecordStatus.Change;
                    CaseOverStaticVarCl.IgnoreEcoEngineUpdate++;
                    RaisePropertyChanged(nameof(ParentStartDate));
                    RaisePropertyChanged(nameof(ModelStartDate));
                    CaseOverStaticVarCl.IgnoreEcoEngineUpdate--;
                }
                else
                {
                    // Whole-month difference from the link date: link 2020-03-01 and dt 2021-05-01
                    // give (2021-2020)*12+5-3 = 14.
                    TotalLength = (dt.Year - Parent.LinkDate.HardDate.Year) * 12 + dt.Month - Parent.LinkDate.HardDate.Month;
                }
                TempDate = dt;
                RaisePropertyChanged(nameof(SegStartDate));
            }
        }

        public DateTime TempDate { get; set; }

        public bool DisplayStartDate
        {
            get => _displayStartDate;
            set
            {
                if (value == _displayStartDate)
                {
                    return;
                }

                _displayStartDate = value;
                NotifyOfPropertyChange(nameof(DisplayStartDate));
            }
        }

        /// <summary>
        /// Compares this row's stored sequence with the smallest absolute sequence among the
        /// parent's segments that are not marked Delete; Min throws if every segment is marked
        /// Delete.
        /// </summary>
        public bool IsFirstSequence => ModelDeckSequence == Parent.Segments.Where(o => o.Dirty != RecordStatus.Delete).Select(o => Math.Abs(o.ModelDeckSequence)).Min();

        public bool DisplayLinkDate => IsFirstSequence;

        public bool IsLinkDate => IsFirstSequence;

        public CaseOverStaticVarCl Parent { get; set; }

        /// <summary>
        /// While the wrapped record is Insert, only Delete is passed on, and it becomes Clean; any
        /// other value leaves the base status unchanged. In every case the record then takes
        /// whatever base.Dirty holds, and the getter reads it from there.
        /// </summary>
        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                if (_workStruc.Status == RecordStatus.Insert)
                {
                    if (value == RecordStatus.Delete)
                    {
                        base.Dirty = RecordStatus.Clean;
                    }
                }
                else
                {
                    base.Dirty = value;
                }

                _workStruc.Status = base.Dirty;
            }
        }

        #endregion

        /// <summary>
        /// In design mode it returns before creating the record or the command, so both stay null.
        /// </summary>
        public CaseOverSegmentsCl()
        {
            if (IsDesignMode())
            {
                return;
            }

            _workStruc = new CaseOverSegments();
            RemoveSegmentCommand = new DelegateCommand<CaseOverSegmentsCl>(RemoveSegmentExecute, CanRemoveSegment);
        }
        
        public CaseOverSegmentsCl(CaseOverStaticVarCl parent)
        {
            if (IsDesignMode())
            {
                return;
            }

            _workStruc = new CaseOverSegments();
            Parent = parent;
            RemoveSegmentCommand = new DelegateCommand<CaseOverSegmentsCl>(RemoveSegmentExecute, CanRemoveSegment);
        }

        /// <summary>
        /// Removal is allowed only while the parent holds more than one segment, so the last
        /// remaining segment cannot be removed.
        /// </summary>
        private bool CanRemoveSegment(CaseOverSegmentsCl s)
        {
            return s.Parent != null && s.Parent.Segments != null && s.Parent.Segments.Count > 1;
        }

        /// <summary>
        /// The index is taken first, the parent is made case-specific if it is not already, and the
        /// row is removed only if it was found.
        /// </summary>
        private void RemoveSegmentExecute(CaseOverSegmentsCl s)
        {
            var segIndx = s.Parent.Segments.IndexOf(s);
            if (!s.Parent.IsCaseSpecific)
            {
                s.Parent.MakeCaseSpecific();
            }

            if (segIndx >= 0)
            {
                s.Parent.Segments.RemoveAt(segIndx);
            }
        }


        /// <summary>
        /// Wraps the given record without copying it; Parent is left unset.
        /// </summary>
        public static explicit operator CaseOverSegmentsCl(CaseOverSegments x)
        {
            return new CaseOverSegmentsCl
            {
                _workStruc = x
            };
        }

        public static explicit operator CaseOverSegments(CaseOverSegmentsCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }


        /// <summary>
        /// Null rows sort before non-null ones, two nulls compare equal, and others are ordered by
        /// ModelDeckSegmentId.
        /// </summary>
        public int Compare(CaseOverSegmentsCl x, CaseOverSegmentsCl y)
        {
            if (x != null)
            {
                if (y != null)
                {
                    return x.ModelDeckSegmentId.CompareTo(y.ModelDeckSegmentId);
                }

                return 1;
            }

            if (y != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Reads other.ModelDeckSegmentId directly, so other must not be null.
        /// </summary>
        public override int CompareTo(CaseOverSegmentsCl other)
        {
            return ModelDeckSegmentId.CompareTo(other.ModelDeckSegmentId);
        }

        #region Custom Methods

        internal void RefreshLastSequence()
        {
            RaisePropertyChanged(nameof(IsLastSequence));
        }

        /// <summary>
        /// Copies the editor's values straight into the record, bypassing the setters, so Dirty is
        /// not touched. A changed value is also pushed to the parent's first segment, followed by
        /// ShowUpdates.
        /// </summary>
        internal void UpdateSegment(ModelDeckSegmentEditorCl mds)
        {
            CaseOverStaticVarCl.IncrementLoading();
            CurrentCaseCl.IncrementLoading();
            if (_workStruc.modelDecklength != mds.Length)
            {
                _workStruc.modelDecklength = mds.Length;
            }
            if (_workStruc.modelDeckSequence != mds.Sequence)
            {
                _workStruc.modelDeckSequence = mds.Sequence;
            }

            // set link date
            Parent.SetLinkDate(mds.ParentStartDate);

            if (_workStruc.SegmentValue != mds.SegmentValue)
            {
                _workStruc.SegmentValue = mds.SegmentValue;
                RaisePropertyChanged(nameof(SegmentValue));
                Parent.FirstSegment.SegmentValue = mds.SegmentValue;
                Parent.ShowUpdates();
            }

            if (_totalLength != mds.TotalLength)
            {
                _totalLength = mds.TotalLength;
            }

            // An empty property name tells WPF bindings that every property of the row has
            // changed.
            RaisePropertyChanged(string.Empty);
            CurrentCaseCl.DecrementLoading();
        }

        public void RefreshDisplay()
        {
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// The date notifications are raised between the current case's IncLoading and DecLoading
        /// calls.
        /// </summary>
        public void RaiseEventsForDateDisplay()
        {
            CurrentCaseCl.Instance.IncLoading();
            RaisePropertyChanged(nameof(ParentStartDate));
            RaisePropertyChanged(nameof(ModelStartDate));
            RaisePropertyChanged(nameof(DisplayStartDate));
            CurrentCaseCl.Instance.DecLoading();
        }

        #endregion
    }
}
