using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics.ViewModels
{
    /// <summary>
    /// One forecast segment of a product as the graphs and the forecast editor see it. The values
    /// live in the wrapped GraphSegmentInfoStruc (Segment); every change marks that record changed
    /// (a new or deleted record keeps its status) so the next save writes it.
    /// </summary>
    public class SegmentViewModel : NotifiableDataViewModel
    {
        /// <summary>
        /// Which graphs are told of a saved change: all of them, or all but the active one (which
        /// has already drawn the change itself while dragging).
        /// </summary>
        public enum SaveOptions
        {
            AllGraphs,
            NonActiveGraphs
        }

        private GraphSegmentInfoStruc _segment;
        private double _volume;
        private bool _isExpanded;
        private DeckSegmentViewModel _selectedDeck;

        /// <summary>
        /// A new segment (isNew) whose record is still Clean is marked Insert, so its first save
        /// adds it.
        /// </summary>
        public SegmentViewModel(GraphSegmentInfoStruc data, ForecastProductViewModel forecastProduct, bool isNew)
        {
            ForecastProduct = forecastProduct;
            Segment = data;
            if (isNew && data != null && data.Status == RecordStatus.Clean)
            {
                data.Status = RecordStatus.Insert;
            }
        }

        #region Data

        /// <summary>
        /// The wrapped record. Setting it rebuilds the scheduled and deck lists from the record.
        /// </summary>
        public GraphSegmentInfoStruc Segment
        {
            get => _segment;
            set
            {
                _segment = value;
                LoadChildLists();
                OnPropertyChanged(nameof(Segment));
            }
        }

        public ForecastProductViewModel ForecastProduct { get; }

        /// <summary>
        /// The product as a graph product, or null when the segment's product is not on a graph.
        /// </summary>
        public GraphProductViewModel GraphProduct => ForecastProduct as GraphProductViewModel;

        public bool IsSegmentOnGraph => GraphProduct != null;

        public int ProductId => ForecastProduct?.ProductId ?? NullProductId;

        private const int NullProductId = -1;

        /// <summary>
        /// Position in the product's segment list, or the record's index when the segment is not
        /// (yet) in that list.
        /// </summary>
        public int SegmentIndex
        {
            get
            {
                if (ForecastProduct != null && ForecastProduct.Segments.Contains(this))
                    return ForecastProduct.Segments.IndexOf(this);
                return _segment?.SegNdx ?? -1;
            }
        }

        public int SegmentCount => ForecastProduct?.Segments.Count ?? 0;

        /// <summary>
        /// One-based number of the segment as the editor lists it.
        /// </summary>
        public string SegmentIndexLabel => (SegmentIndex + 1).ToString();

        public string SegmentName => GraphUtil.TypecurveToString(SegmentType);

        public Projection_TypesEnum SegmentType => _segment?.TypeCurve ?? Projection_TypesEnum.None;

        public int ModelProjectionId => _segment?.ModelProjectionId ?? -1;

        public int SegmentId => _segment?.SegId ?? -1;

        public bool IsDirty => _segment != null && _segment.Status != RecordStatus.Clean;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        #endregion

        #region Values

        public DateTime SegmentDate => _segment?.SegmentDate ?? CurrentUser.DefaultDate;

        public DateTime SegmentEnd => _segment?.SegmentEnd ?? CurrentUser.DefaultDate;

        public DateTime BegDate => SegmentDate;

        public double BegQ
        {
            get => _segment?.Q_Beg ?? 0.0;
            set
            {
                if (Utils.NumberNotEquals(_segment.Q_Beg, value))
                {
                    _segment.Q_Beg = value;
                    SetChanged(nameof(BegQ));
                    OnPropertyChanged(nameof(ScaledBegQ));
                }
            }
        }

        public double EndQ
        {
            get => _segment?.Q_End ?? 0.0;
            set
            {
                if (Utils.NumberNotEquals(_segment.Q_End, value))
                {
                    _segment.Q_End = value;
                    SetChanged(nameof(EndQ));
                    OnPropertyChanged(nameof(ScaledEndQ));
                }
            }
        }

        public double Decline
        {
            get => _segment?.Decline ?? 0.0;
            set
            {
                if (Utils.NumberNotEquals(_segment.Decline, value))
                {
                    _segment.Decline = value;
                    SetChanged(nameof(Decline));
                }
            }
        }

        public double BFactor
        {
            get => _segment?.BFactor ?? 0.0;
            set
            {
                if (Utils.NumberNotEquals(_segment.BFactor, value))
                {
                    _segment.BFactor = value;
                    SetChanged(nameof(BFactor));
                }
            }
        }

        public double MinDecline
        {
            get => _segment?.DeclMin ?? 0.0;
            set
            {
                if (Utils.NumberNotEquals(_segment.DeclMin, value))
                {
                    _segment.DeclMin = value;
                    SetChanged(nameof(MinDecline));
                }
            }
        }

        public DateTime DMinDate => _segment?.DMinDate ?? CurrentUser.DefaultDate;

        public double BegCum
        {
            get => _segment?.BegCum ?? 0.0;
            set
            {
                if (Utils.NumberNotEquals(_segment.BegCum, value))
                {
                    _segment.BegCum = value;
                    SetChanged(nameof(BegCum));
                }
            }
        }

        /// <summary>
        /// An end cum of -1 marks a segment that runs to the EUR of the cum-x product (CumXEur).
        /// </summary>
        public double EndCum
        {
            get => _segment?.EndCum ?? 0.0;
            set
            {
                if (Utils.NumberNotEquals(_segment.EndCum, value))
                {
                    _segment.EndCum = value;
                    SetChanged(nameof(EndCum));
                }
            }
        }

        public bool CumXEur => _segment != null && Utils.NumberEquals(_segment.EndCum, -1);

        /// <summary>
        /// The factor that turns the cum-x product's ultimate into this product's cum units: the
        /// ratio factor for ratio products, else 1.
        /// </summary>
        public double CumXFactor
        {
            get
            {
                if (ForecastProduct != null && ForecastProduct.ProductType == Product_TypesEnum.Ratio)
                {
                    var factor = GraphManager.GetRatioYConvFactor(ForecastProduct);
                    if (!Utils.NumberEqualsZero(factor))
                        return factor;
                }
                return 1.0;
            }
        }

        public int SolveFor
        {
            get => _segment?.SolveFor ?? 0;
            set
            {
                if (_segment.SolveFor != value)
                {
                    _segment.SolveFor = value;
                    SetChanged(nameof(SolveFor));
                }
            }
        }

        public DeclineDisplayFormatEnum DeclineType => _segment?.DeclineType ?? 0;

        /// <summary>
        /// The segment's volume as last worked out by SegmentUtils (not stored in the record).
        /// </summary>
        public double Volume
        {
            get => _volume;
            set
            {
                _volume = value;
                OnPropertyChanged(nameof(Volume));
            }
        }

        public double ScaledBegQ => ScaleRate(BegQ, SegmentDate);

        public double ScaledEndQ => ScaleRate(EndQ, SegmentEnd);

        /// <summary>
        /// A segment without length: its end is not after its start (end cum not above begin cum
        /// on a cum basis, unless it runs to the EUR).
        /// </summary>
        public bool isZeroSegment
        {
            get
            {
                if (_segment == null)
                    return true;
                if (ForecastProduct != null && ForecastProduct.ProjectionBasis == ProjectionBasisEnum.CumBased)
                    return !CumXEur && EndCum <= BegCum;
                return SegmentEnd <= SegmentDate;
            }
        }

        #endregion

        #region Link date

        /// <summary>
        /// The segment's link date, or the product's projection start when the segment has none.
        /// </summary>
        public CorpLinkDateStruc LinkDate => _segment?.linkDate ?? ForecastProduct?.ProjectionStartDate;

        /// <summary>
        /// Only the first segment carries the projection start link.
        /// </summary>
        public bool ShowLinkDate => SegmentIndex == 0;

        #endregion

        #region Scheduled volumes and decks

        public ObservableCollection<ScheduledSegmentViewModel> ScheduledSegmentList { get; } = new ObservableCollection<ScheduledSegmentViewModel>();

        public ObservableCollection<DeckSegmentViewModel> DeckProjectionList { get; } = new ObservableCollection<DeckSegmentViewModel>();

        public DeckSegmentViewModel SelectedDeck
        {
            get => _selectedDeck;
            set
            {
                if (_selectedDeck != value)
                {
                    _selectedDeck = value;
                    OnPropertyChanged(nameof(SelectedDeck));
                    OnPropertyChanged(nameof(SelectedDeckIndex));
                }
            }
        }

        /// <summary>
        /// Index of the selected deck entry, -1 when none.
        /// </summary>
        public int SelectedDeckIndex
        {
            get => _selectedDeck == null ? -1 : DeckProjectionList.IndexOf(_selectedDeck);
            set => SelectedDeck = value >= 0 && value < DeckProjectionList.Count ? DeckProjectionList[value] : null;
        }

        public void AddScheduledSegment(GraphSchedSegmentInfoStruc data)
        {
            if (_segment.SchedSegList == null)
                _segment.SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>();
            _segment.SchedSegList.Add(data);
            ScheduledSegmentList.Add(new ScheduledSegmentViewModel(data, this));
            _segment.ProjSchedListisDirty = true;
            SetChanged(nameof(ScheduledSegmentList));
        }

        /// <summary>
        /// The record goes to the list's deleted items, so the next save removes it.
        /// </summary>
        public void DeleteScheduledSegment(ScheduledSegmentViewModel scheduledSegment)
        {
            if (scheduledSegment == null)
                return;
            scheduledSegment.Data.Status = RecordStatus.Delete;
            // Found by reference: new months all share the id -1 that their equality compares.
            var dataIndex = _segment.SchedSegList?.FindIndex(d => ReferenceEquals(d, scheduledSegment.Data)) ?? -1;
            if (dataIndex >= 0)
                _segment.SchedSegList.RemoveAt(dataIndex);
            ScheduledSegmentList.Remove(scheduledSegment);
            _segment.ProjSchedListisDirty = true;
            SetChanged(nameof(ScheduledSegmentList));
        }

        private void LoadChildLists()
        {
            _selectedDeck = null;
            ScheduledSegmentList.Clear();
            DeckProjectionList.Clear();
            if (_segment == null)
                return;
            if (_segment.SchedSegList != null)
            {
                foreach (var item in _segment.SchedSegList)
                    ScheduledSegmentList.Add(new ScheduledSegmentViewModel(item, this));
            }
            if (_segment.DeckProjectionList != null)
            {
                for (int i = 0; i < _segment.DeckProjectionList.Count; i++)
                    DeckProjectionList.Add(new DeckSegmentViewModel(_segment.DeckProjectionList[i], this, i));
            }
        }

        #endregion

        #region Dates and cums

        /// <summary>
        /// Sets both dates (and the length in seconds), moves the scheduled and deck entries with
        /// the start, and, when the dates really changed, moves the neighbouring segments so the
        /// forecast stays continuous.
        /// </summary>
        public void SetSegmentDates(DateTime startDate, DateTime endDate)
        {
            bool changed = GraphUtil.DateNotEquals(SegmentDate, startDate) || GraphUtil.DateNotEquals(SegmentEnd, endDate);
            SetDates(startDate, endDate);
            if (changed)
            {
                ShiftPriorSegmentDates();
                ShiftSubsequentSegmentDates();
            }
        }

        /// <summary>
        /// Moves the start. Scheduled and deck segments keep their month span, other segments keep
        /// their end.
        /// </summary>
        public void SetStartDate(DateTime startDate)
        {
            var endDate = SegmentEnd;
            if (SegmentType == Projection_TypesEnum.Proj_ProjSched || SegmentType == Projection_TypesEnum.Proj_DeckProjection)
            {
                endDate = startDate.AddMonths(GraphUtil.monthDifference(SegmentDate, SegmentEnd));
            }
            SetSegmentDates(startDate, endDate);
        }

        public void SetEndDate(DateTime endDate)
        {
            SetSegmentDates(SegmentDate, endDate);
        }

        /// <summary>
        /// Sets both cums and the segment's cum length.
        /// </summary>
        public void SetSegmentCums(double begCum, double endCum)
        {
            _segment.BegCum = begCum;
            _segment.EndCum = endCum;
            _segment.segmentCum = GraphUtil.ValidateCumSegmentLength(endCum - begCum);
            SetChanged(nameof(BegCum));
            OnPropertyChanged(nameof(EndCum));
        }

        /// <summary>
        /// The previous segment is made to end where this one starts.
        /// </summary>
        public void ShiftPriorSegmentDates()
        {
            var index = SegmentIndex;
            if (ForecastProduct == null || index <= 0 || index > ForecastProduct.Segments.Count - 1)
                return;
            var prior = ForecastProduct.Segments[index - 1];
            if (GraphUtil.DateNotEquals(prior.SegmentEnd, SegmentDate))
                prior.SetDates(prior.SegmentDate, SegmentDate);
        }

        /// <summary>
        /// The following segments are moved, each keeping its length, so each starts where the one
        /// before it ends.
        /// </summary>
        public void ShiftSubsequentSegmentDates()
        {
            var index = SegmentIndex;
            if (ForecastProduct == null || index < 0)
                return;
            var previous = this;
            for (int i = index + 1; i < ForecastProduct.Segments.Count; i++)
            {
                var next = ForecastProduct.Segments[i];
                if (!GraphUtil.DateNotEquals(next.SegmentDate, previous.SegmentEnd))
                    break;
                next.SetDates(previous.SegmentEnd, previous.SegmentEnd + (next.SegmentEnd - next.SegmentDate));
                previous = next;
            }
        }

        /// <summary>
        /// The date at zero time, or, with forceToFirst, the nearest first of a month (a date after
        /// the 15th goes to the next month).
        /// </summary>
        public DateTime RoundDate(DateTime date, bool forceToFirst = false)
        {
            if (!GraphUtil.DateIsValid(date))
                return date;
            if (!forceToFirst)
                return date.Date;
            var first = GraphUtil.FirstDayOfMonth(date);
            return date.Day > 15 ? first.AddMonths(1) : first;
        }

        private void SetDates(DateTime startDate, DateTime endDate)
        {
            _segment.SegmentDate = startDate;
            _segment.SegmentEnd = endDate;
            _segment.SegmentLength = (long)(endDate - startDate).TotalSeconds;

            foreach (var scheduled in ScheduledSegmentList)
            {
                var date = startDate;
                if (GraphUtil.TryAddMonths(ref date, scheduled.MonthOffset) && GraphUtil.DateNotEquals(scheduled.Data.ProdDate, date))
                {
                    scheduled.Data.ProdDate = date;
                    if (scheduled.Data.Status != RecordStatus.Insert && scheduled.Data.Status != RecordStatus.Delete)
                        scheduled.Data.Status = RecordStatus.Change;
                }
            }
            foreach (var deck in DeckProjectionList)
                deck.OnSegmentDateChanged();

            SetChanged(nameof(SegmentDate));
            OnPropertyChanged(nameof(SegmentEnd));
            OnPropertyChanged(nameof(BegDate));
        }

        #endregion

        #region Saving

        /// <summary>
        /// Writes the segment to its product (and the case) when saveToDal, clears the graphs'
        /// cached values of the segment and tells the graphs of the change.
        /// </summary>
        public void Save(SaveOptions options, bool saveToDal)
        {
            if (saveToDal)
                SaveSegment(true);

            CacheSegmentValues.ClearCachedSegmentValues(this);
            CacheSegmentValues.ClearCachedCumSegmentValues(this);
            GraphManager.OnSegmentChanged(this, options == SaveOptions.NonActiveGraphs);
        }

        /// <summary>
        /// Marks the record changed and, with updateDal, writes it through the product.
        /// </summary>
        public void SaveSegment(bool updateDal)
        {
            if (_segment.Status == RecordStatus.Clean)
                _segment.Status = RecordStatus.Change;
            if (updateDal)
                this.SaveToDal();
        }

        /// <summary>
        /// Removes the segment from its product, which deletes its record.
        /// </summary>
        public void Delete()
        {
            var index = SegmentIndex;
            if (ForecastProduct != null && index >= 0 && index < ForecastProduct.Segments.Count && ForecastProduct.Segments[index] == this)
            {
                ForecastProduct.DeleteSegment(index);
            }
            else if (_segment != null)
            {
                _segment.Status = RecordStatus.Delete;
            }
        }

        #endregion

        private double ScaleRate(double rate, DateTime date)
        {
            var graphProduct = GraphProduct ?? GraphManager.ActiveProduct;
            if (graphProduct != null && !Utils.NumberEqualsZero(graphProduct.YConversionFactor))
                rate *= graphProduct.YConversionFactor;
            if (ForecastProduct != null && ForecastProduct.ProductType == Product_TypesEnum.Ratio)
                rate *= GraphManager.GetRatioYConvFactor(ForecastProduct);
            if (graphProduct != null && graphProduct.DayFactor == DayFactorEnum.plotDaily)
            {
                if (GraphManager.ActiveGraph != null)
                    rate /= GraphManager.ActiveGraph.GetDays(graphProduct, date);
                else
                    rate /= GlobalConst.DAYS_PER_MONTH;
            }
            return rate;
        }

        private void SetChanged(string propertyName)
        {
            if (_segment.Status != RecordStatus.Insert && _segment.Status != RecordStatus.Delete)
                _segment.Status = RecordStatus.Change;
            OnPropertyChanged(propertyName);
            OnPropertyChanged(nameof(IsDirty));
        }
    }
}
