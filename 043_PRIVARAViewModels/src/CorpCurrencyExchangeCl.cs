/*
 * Wraps one stored exchange-rate segment of a currency. Sequence, Months and ExchangeRate live in
 * the struc, and changing them marks the row for saving. The start and end dates, the minimum
 * start, the previous months and the last-segment flag are held only on this object and are set
 * from outside. Notify raises change events for all of these at once, so a view refreshes after
 * they are recomputed. CompareTo orders segments by Sequence.
 */
using System;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One exchange-rate segment of a currency: wraps a CorpCurrencyExchangeStruc (rate, months,
    /// sequence); the dates are worked out by the owning CorpCurrencyCl when it aligns its segments.
    /// </summary>
    public class CorpCurrencyExchangeCl : PhdBaseCl<CorpCurrencyExchangeCl>
    {
        /// <summary>
        /// The struc is never replaced, so the conversion below always returns the one given at
        /// construction.
        /// </summary>
        private readonly CorpCurrencyExchangeStruc _workStruc;
        private DateTime _startDate;
        private DateTime _endDate;

        public CorpCurrencyExchangeCl() : this(new CorpCurrencyExchangeStruc()) { }

        public CorpCurrencyExchangeCl(CorpCurrencyExchangeStruc struc)
        {
            _workStruc = struc ?? new CorpCurrencyExchangeStruc();
        }

        public static implicit operator CorpCurrencyExchangeCl(CorpCurrencyExchangeStruc x) => new CorpCurrencyExchangeCl(x);

        public static implicit operator CorpCurrencyExchangeStruc(CorpCurrencyExchangeCl x) => x?._workStruc;

        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                _workStruc.Status = value;
                RaisePropertyChanged("Dirty");
            }
        }

        public int CorpCurrencyId
        {
            get => _workStruc.CorpCurrencyId;
            set { _workStruc.CorpCurrencyId = value; Changed("CorpCurrencyId"); }
        }

        public string CorpCurrencyCode
        {
            get => _workStruc.CorpCurrencyCode;
            set { _workStruc.CorpCurrencyCode = value; RaisePropertyChanged("CorpCurrencyCode"); }
        }

        public int Sequence
        {
            get => _workStruc.Sequence;
            set
            {
                // Setting the value it already has does nothing, so a clean row stays Clean. For
                // example, setting Sequence from 2 to 2 neither flags the row nor raises an event.
                if (_workStruc.Sequence == value) return;
                _workStruc.Sequence = value;
                Changed("Sequence");
            }
        }

        public int Months
        {
            // Months is stored as the struc's NumberOfMonths.
            get => _workStruc.NumberOfMonths;
            set
            {
                if (_workStruc.NumberOfMonths == value) return;
                _workStruc.NumberOfMonths = value;
                Changed("Months");
            }
        }

        public double ExchangeRate
        {
            get => _workStruc.ExchangeRate;
            set
            {
                // The double values are compared exactly, so any different value counts as a
                // change.
                if (_workStruc.ExchangeRate == value) return;
                _workStruc.ExchangeRate = value;
                Changed("ExchangeRate");
            }
        }

        public DateTime StartDate
        {
            // The dates are not part of the struc, so setting them raises an event but never marks
            // the row for saving.
            get => _startDate;
            set
            {
                if (_startDate == value) return;
                _startDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (_endDate == value) return;
                _endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        /// <summary>Earliest start the segment may be given: a month after the previous segment's start.</summary>
        public DateTime MinimumStartDate { get; set; }

        /// <summary>Months covered by the segments before this one.</summary>
        public int PreviousMonths { get; set; }

        /// <summary>The last segment runs on without an end, so its months are 0.</summary>
        public bool IsLastSegment { get; set; }

        /// <summary>
        /// Only a Clean row moves to Change, and nothing is flagged while Loading is above zero; a
        /// New or Delete status is kept.
        /// </summary>
        private void Changed(string propertyName)
        {
            if (Loading == 0 && Dirty == RecordStatus.Clean)
            {
                Dirty = RecordStatus.Change;
            }
            RaisePropertyChanged(propertyName);
        }

        /// <summary>Tells the view every worked-out value may have changed.</summary>
        public void Notify()
        {
            RaisePropertyChanged("StartDate");
            RaisePropertyChanged("EndDate");
            RaisePropertyChanged("Months");
            RaisePropertyChanged("MinimumStartDate");
            RaisePropertyChanged("PreviousMonths");
            RaisePropertyChanged("IsLastSegment");
            RaisePropertyChanged("Sequence");
        }

        public override int CompareTo(CorpCurrencyExchangeCl other)
        {
            // Segments sort by ascending Sequence, and two segments with the same Sequence compare
            // as equal.
            return Sequence.CompareTo(other.Sequence);
        }
    }
}
