#region Usings

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;

#endregion

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Wraps a CorpCurrencyStruc and keeps its exchange segments back to back: each segment starts
    /// where the previous one ends, counted in months from the currency StartDate.
    /// </summary>
    public class CorpCurrencyCl : PhdBaseCl<CorpCurrencyCl>, IComparer<CorpCurrencyCl>
    {
        private const int DefaultMonths = 12;
        private static readonly DateTime AbsoluteMinimumSegmentStartDate = CurrentUserClass.DefaultDate;

        private SortableObservableCollection<CorpCurrencyExchangeCl> _exchangeList;
        /// <summary>
        /// Set while segment dates are being rewritten so the property changes that causes do not
        /// re-enter the handler.
        /// </summary>
        private bool _updatingSegments = false;

        #region Properties

        public string DisplayLabel => CurrencyCode + " (" + Symbol + ")";

        private CorpCurrencyStruc _workStruc;

        [Bindable(true)]
        public override RecordStatus Dirty
        {
            // Status is read from the wrapped struct, so the struct and the view model report the
            // same state.
            get => _workStruc.Status;

            set
            {
                base.Dirty = value;
                _workStruc.Status = base.Dirty;
                RaisePropertyChanged("Dirty");
            }
        }

        [Bindable(true)]
        public SortableObservableCollection<CorpCurrencyExchangeCl> ExchList
        {
            get
            {
                if (_exchangeList == null)
                {
                    _exchangeList = new SortableObservableCollection<CorpCurrencyExchangeCl>();
                    // Handlers are attached only when the list is first created here; a list
                    // assigned through the setter gets none.
                    _exchangeList.AddPropertyHandler(OnExchangePropertyChanged);
                    _exchangeList.CollectionChanged += OnExchangeListCollectionChanged;
                }

                return _exchangeList;
            }
            set => _exchangeList = value;
        }

        public void AddSegment(CorpCurrencyExchangeCl segment)
        {
            if (segment == null)
            {
                return;
            }

            ExchList.Add(segment);
            // The same segment is added to the struct list too, so both lists stay in step for
            // saving.
            _workStruc.ExchList.Add((CorpCurrencyExchangeStruc)segment);
        }

        public void DeleteSegment(CorpCurrencyExchangeCl segment)
        {
            segment.Dirty = RecordStatus.Delete;
            ExchList.Remove(segment);
            _workStruc.ExchList.Remove((CorpCurrencyExchangeStruc)segment);
        }

        void OnExchangePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only date, rate and month edits outside loading trigger realignment.
            if (Loading > 0 || _updatingSegments) return;
            if (e.PropertyName != nameof(CorpCurrencyExchangeCl.StartDate) && e.PropertyName != nameof(CorpCurrencyExchangeCl.EndDate) && e.PropertyName != nameof(CorpCurrencyExchangeCl.ExchangeRate) && e.PropertyName != nameof(CorpCurrencyExchangeCl.Months)) return;

            if (!(sender is CorpCurrencyExchangeCl segment)) { return; }

            // the currency needs to be in the static list for the minimum start date to properly find it on load in case the paren is a new currency not yet in the database
            if (CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.All(x => x.CorpCurrencyId != CorpCurrencyId))
            {
                // Adds the struct to the shared list when this currency has no id match there yet,
                // so setById below can find it.
                CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.Add(_workStruc);
            }

            // get segment before
            var idx = ExchList.IndexOf(segment);
            var prev = idx > 0 ? ExchList[idx - 1] : null;

            _updatingSegments = true;

            switch (e.PropertyName)
            {
                // on start date change, if this isn't the first item, then set the end dates of this segment and the one before on the previous to this start date
                case nameof(CorpCurrencyExchangeCl.StartDate):
                {
                    if (prev is null)
                    {
                        // Editing the first segment's start moves the whole currency start, which
                        // AlignSegments then uses as the base.
                        StartDate = segment.StartDate;
                    }
                    else
                    {
                        prev.EndDate = segment.StartDate;
                        // Moving a start date shortens or lengthens the previous segment to meet
                        // it.
                        prev.Months = GetMonthDifference(prev.StartDate, prev.EndDate);
                    }

                    break;
                }

                // on end date change that gets the number of months from the difference between the start and end
                case nameof(CorpCurrencyExchangeCl.EndDate):
                {
                    // update months
                    segment.Months = GetMonthDifference(segment.StartDate, segment.EndDate);
                    break;
                }

                // on months change, sets end date from the start date of this segment and adding the months to get the end date
                case nameof(CorpCurrencyExchangeCl.Months):
                {
                    // A month count of 3 on a segment starting 1 Jan gives an end date of 1 Apr.
                    segment.EndDate = segment.StartDate.AddMonths(segment.Months);
                    break;
                }
            }

            // recalculate dates for all the segments again
            AlignSegments(this);

            _updatingSegments = false;
            _workStruc = CorpCurrencyClass.CorpCurrencyClassInstance.setById(_workStruc);
        }

        void OnExchangeListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Loading > 0) { return; }
            if (e.Action != NotifyCollectionChangedAction.Add && e.Action != NotifyCollectionChangedAction.Remove) { return; }
            // New currencies skip realignment on add; only removals and adds to existing
            // currencies realign.
            if (e.Action == NotifyCollectionChangedAction.Add && Dirty == RecordStatus.Insert) { return; }// added segments get dates set automatically when added

            // the currency needs to be in the static list for the minimum start date to properly find it on load in case the paren is a new currency not yet in the database
            if (CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.All(x => x.CorpCurrencyId != CorpCurrencyId))
            {
                CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.Add(_workStruc);
            }

            // Realignment is queued on the dispatcher so it runs after the collection change has
            // finished, not during it.
            Dispatcher.CurrentDispatcher.BeginInvoke(
                new Action(() => {
                    _updatingSegments = true;
                    AlignSegments(this);
                    _updatingSegments = false;
                    _workStruc = CorpCurrencyClass.CorpCurrencyClassInstance.setById(_workStruc);
                }));
        }

        #endregion

        #region Method

        public void LoadSegments(CorpCurrencyCl currencyViewModel, CorpCurrencyStruc currencyStruc)
        {
            // Loading is raised so adding segments neither fires the edit handlers nor leaves them
            // dirty.
            IncrementLoading();
            if (currencyStruc.ExchList == null || currencyStruc.ExchList.Count == 0)
            {
                DecrementLoading();
                return;
            }

            foreach (CorpCurrencyExchangeStruc item in currencyStruc.ExchList)
            {
                CorpCurrencyExchangeCl itemVm = (CorpCurrencyExchangeCl)item;
                currencyViewModel.ExchList.Add(itemVm);
            }

            AlignSegments(currencyViewModel);
            DecrementLoading();
        }

        /// <summary>
        /// Rebuilds sequence, start, end and previous months of every segment in list order from
        /// the currency StartDate; for 12 and 6 months from 1 Jan, segments start 1 Jan, 1 Jan next
        /// year and 1 Jul after that.
        /// </summary>
        public void AlignSegments(CorpCurrencyCl currencyViewModel)
        {
            // if there are no segments, then don't align anything
            if (currencyViewModel == null || currencyViewModel.ExchList == null || currencyViewModel.ExchList.Count == 0) { return; }

            DateTime currentStartDate = currencyViewModel.StartDate;
            int runningMonths = 0;
            CorpCurrencyExchangeCl previousSegment = null;
            int maxIdx = currencyViewModel.ExchList.Count - 1;
            // order the segments
            foreach (CorpCurrencyExchangeCl segment in currencyViewModel.ExchList)
            {
                segment.Sequence = currencyViewModel.ExchList.IndexOf(segment);
                // align start date and month
                segment.StartDate = currentStartDate.AddMonths(runningMonths);

                // A segment may not start before one month after the previous segment's start; the
                // first uses the default date.
                segment.MinimumStartDate = previousSegment != null ? previousSegment.StartDate.AddMonths(1) : AbsoluteMinimumSegmentStartDate;

                // the last record should always be 0 months setting the start and end dates the same value
                // to close the record supposedly
                if (maxIdx == currencyViewModel.ExchList.IndexOf(segment))
                {
                    segment.IsLastSegment = true;
                    // The last segment is forced to zero months, so its end date equals its start
                    // date.
                    segment.Months = 0;
                }
                // all other segments should not be 0 months as they would have zero span
                else
                {
                    segment.IsLastSegment = false;
                    if (segment.Months == 0)
                    {
                        // if 0 months on a segment other than the list use the default of 12
                        segment.Months = DefaultMonths;
                    }
                }

                // end date
                segment.EndDate = segment.StartDate.AddMonths(segment.Months);

                // new situation, for easier calculation of the extended values, this value contains how many months are covered by previous
                // same way you relate to the sequence in the view, it means things are stored more effectively when this is kept up to date, it is set
                // during loading to have 0 dirty flags, otherwise it sends other items in other situations, like one list would change the other list
                segment.PreviousMonths = runningMonths;
                if (Loading > 0)
                {
                    // During loading the recalculated values must not mark records as changed.
                    segment.Dirty = RecordStatus.Clean;
                }

                // need to keep track of the previous for the minimum date
                previousSegment = segment;
                // runningMonths is the month offset of the next segment's start from the currency
                // start.
                runningMonths += segment.Months;
                segment.Notify();
            }

            // the list is in the order to add rows, but needs to be sorted in the actual sequence for where they get applied otherwise
            // they will be in the wrong order
            currencyViewModel.ExchList.Sort(x => x.Sequence);

            // after the viewmodel list is sorted, the database list needs to be sorted too for the same reason
            currencyViewModel._workStruc.ExchList.Sort((x, y) => x.Sequence.CompareTo(y.Sequence));
        }

        private int GetMonthDifference(DateTime startDate, DateTime endDate)
        {
            // Counts calendar months only and ignores days; start March 2020 and end January 2021
            // gives 10. The 12 here is months per year.
            int monthsApart = DefaultMonths * (startDate.Year - endDate.Year) + startDate.Month - endDate.Month;

            return Math.Abs(monthsApart);
        }

        public bool InUse
        {
            get => _workStruc.InUse;
        }

        public int CorpCurrencyId
        {
            get => _workStruc.CorpCurrencyId;
            set
            {
                if (_workStruc.CorpCurrencyId != value)
                {
                    _workStruc.CorpCurrencyId = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("CorpCurrencyId");
                }
            }
        }

        public string Prefix
        {
            get => _workStruc.Prefix ?? string.Empty;
            set
            {
                if (_workStruc.Prefix != value)
                {
                    _workStruc.Prefix = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("Prefix");
                }
            }
        }

        public const string LabelPropertyName = "Label";

        public string Label
        {
            get => _workStruc.Label ?? string.Empty;
            set
            {
                if (_workStruc.Label != value)
                {
                    _workStruc.Label = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged(LabelPropertyName);
                }
            }
        }

        public DateTime StartDate
        {
            get => _workStruc.StartDate;
            set
            {
                if (_workStruc.StartDate != value)
                {
                    _workStruc.StartDate = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("StartDate");
                }
            }
        }

        public int CorpDefault
        {
            get => _workStruc.CorpDefault;
            set
            {
                if (_workStruc.CorpDefault != value)
                {
                    _workStruc.CorpDefault = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("CorpDefault");
                }
            }
        }

        public string CurrencyCode
        {
            get => _workStruc.CurrencyCode ?? string.Empty;
            set
            {
                if (_workStruc.CurrencyCode != value)
                {
                    _workStruc.CurrencyCode = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("CurrencyCode");
                }
            }
        }

        public string Symbol
        {
            get => _workStruc.Symbol ?? string.Empty;
            set
            {
                if (_workStruc.Symbol != value)
                {
                    _workStruc.Symbol = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("Symbol");
                }
            }
        }

        public CorpCurrencyCl()
        {
            if (IsDesignMode())
            {
                return;
            }

            _workStruc = new CorpCurrencyStruc();
            _workStruc.ExchList = new phdBaseListCl<CorpCurrencyExchangeStruc>();

            // New currencies start with prefix "M".
            Prefix = "M"; // default to million since that is the most common
        }

        public static explicit operator CorpCurrencyCl(CorpCurrencyStruc x)
        {
            if (x == null)
            {
                // Converting a null struct throws rather than giving a view model with no backing
                // data.
                throw new InvalidOperationException();
            }

            return new CorpCurrencyCl
            {
                _workStruc = x
            };
        }

        public static implicit operator CorpCurrencyStruc(CorpCurrencyCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }

        public override void LoadList(SortableObservableCollection<CorpCurrencyCl> pList)
        {
            IncrementLoading();
            try
            {
                pList.Clear();
                CorpCurrencyClass.CorpCurrencyClassInstance.getAll();
                foreach (CorpCurrencyStruc item in CorpCurrencyClass.CorpCurrencyClassInstance.WorkList)
                {
                    CorpCurrencyCl itemVm = (CorpCurrencyCl)item;
                    itemVm.Dirty = RecordStatus.Clean;
                    pList.Add(itemVm);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecrementLoading();
            }
        }

        public override void Save(SortableObservableCollection<CorpCurrencyCl> pList)
        {
            try
            {
                // Walks backwards so removing deleted entries does not shift the indexes still to
                // visit.
                for (int idx = pList.Count - 1; idx >= 0; idx--)
                {
                    CorpCurrencyCl item = pList[idx];
                    if (item.Dirty != RecordStatus.Clean)
                    {
                        CorpCurrencyStruc itemStruc = (CorpCurrencyStruc)item;
                        switch (item.Dirty)
                        {
                            case RecordStatus.Insert:
                                // Added records join the shared list before setAll writes
                                // everything.
                                CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.Add(itemStruc);
                                break;

                            case RecordStatus.Delete:
                                pList.Remove(item);
                                break;
                        }
                    }
                }

                CorpCurrencyClass.CorpCurrencyClassInstance.setAll();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        public override void Save()
        {
            try
            {
                var workStruct = (CorpCurrencyStruc)this;
                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.Add(workStruct);
                        break;

                    case RecordStatus.Delete:
                        CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.Remove(
                            CorpCurrencyClass.CorpCurrencyClassInstance.setById(workStruct));
                        // The deleted list is cleared right after the removal.
                        CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.DeletedList.Clear();
                        break;
                }

                // Persisted records skip the write; any other status writes the whole shared list.
                if (Dirty != RecordStatus.Clean) 
                { 
                    CorpCurrencyClass.CorpCurrencyClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        #endregion

        #region ICompare Implementation

        /// <summary>
        /// Orders by CorpCurrencyId, with null sorting before any currency.
        /// </summary>
        public int Compare(CorpCurrencyCl x, CorpCurrencyCl y)
        {
            if (x != null)
            {
                if (y != null)
                {
                    return x.CorpCurrencyId.CompareTo(y.CorpCurrencyId);
                }
                return 1;
            }

            if (y != null)
            {
                return -1;
            }

            return 0;
        }

        public override int CompareTo(CorpCurrencyCl other)
        {
            // Unlike Compare, a null other throws here.
            return CorpCurrencyId.CompareTo(other.CorpCurrencyId);
        }

        #endregion

        /// <summary>
        /// Copies only the id from the view model into the given struct.
        /// </summary>
        public void PrimeUnique(ref CorpCurrencyStruc workStruc, CorpCurrencyCl cv)
        {
            workStruc.CorpCurrencyId = cv.CorpCurrencyId;
        }
    }
}
