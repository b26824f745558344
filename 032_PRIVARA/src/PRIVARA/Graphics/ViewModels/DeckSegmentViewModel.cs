using System;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics.ViewModels
{
    /// <summary>
    /// One step of a deck segment: a value held for MonthOffset months. The steps follow each other
    /// from the parent segment's start, so a step starts after the months of the steps before it.
    /// </summary>
    public class DeckSegmentViewModel : NotifiableDataViewModel
    {
        public DeckSegmentViewModel(GraphSegmentDeckStruc data, SegmentViewModel parentSegment, int deckIndex)
        {
            Data = data;
            ParentSegment = parentSegment;
            _deckIndex = deckIndex;
        }

        private readonly int _deckIndex;

        public GraphSegmentDeckStruc Data { get; }

        public SegmentViewModel ParentSegment { get; }

        /// <summary>
        /// Position of the step in its segment's deck list (the given index while it is in none).
        /// </summary>
        public int DeckIndex
        {
            get
            {
                var index = ParentSegment?.DeckProjectionList.IndexOf(this) ?? -1;
                return index >= 0 ? index : _deckIndex;
            }
        }

        /// <summary>
        /// Index of the step's last plotted point, kept by the drawing code.
        /// </summary>
        public int deckPointsEndIndex { get; set; }

        public double DeckValue
        {
            get => Data.DeckValue;
            set
            {
                if (Utils.NumberNotEquals(Data.DeckValue, value))
                {
                    Data.DeckValue = value;
                    SetChanged();
                    OnPropertyChanged(nameof(DeckValue));
                    OnPropertyChanged(nameof(ScaledDeckValue));
                }
            }
        }

        /// <summary>
        /// The plotted value: the stored value times the active Y conversion factor (when there is
        /// one), and per day for daily plots.
        /// </summary>
        public double ScaledDeckValue
        {
            get
            {
                var value = DeckValue;
                var product = GraphManager.ActiveProduct;
                if (product != null && !Utils.NumberEqualsZero(product.YConversionFactor))
                    value *= product.YConversionFactor;
                if (product != null && product.DayFactor == DayFactorEnum.plotDaily)
                {
                    if (GraphManager.ActiveGraph != null)
                        value /= GraphManager.ActiveGraph.GetDays(product, StartDate);
                    else
                        value /= GlobalConst.DAYS_PER_MONTH;
                }
                return value;
            }
        }

        /// <summary>
        /// Length of the step in months. A change moves the steps after it.
        /// </summary>
        public int MonthOffset
        {
            get => Data.MonthOffset;
            set
            {
                if (Data.MonthOffset != value)
                {
                    Data.MonthOffset = value;
                    SetChanged();
                    OnPropertyChanged(nameof(MonthOffset));
                    OnPropertyChanged(nameof(MonthOffsetString));
                    if (ParentSegment != null)
                    {
                        foreach (var deck in ParentSegment.DeckProjectionList)
                            deck.OnSegmentDateChanged();
                    }
                    else
                    {
                        OnSegmentDateChanged();
                    }
                }
            }
        }

        public string MonthOffsetString => MonthOffset.ToString();

        /// <summary>
        /// The parent's start plus the months of the steps before this one.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                if (ParentSegment == null)
                    return CurrentUser.DefaultDate;
                var date = ParentSegment.SegmentDate;
                for (int i = 0; i < DeckIndex && i < ParentSegment.DeckProjectionList.Count; i++)
                    date = date.AddMonths(ParentSegment.DeckProjectionList[i].MonthOffset);
                return date;
            }
        }

        public DateTime EndDate => StartDate.AddMonths(MonthOffset);

        /// <summary>
        /// Only the first step starts at the segment start, which is the linked date.
        /// </summary>
        public bool DisplayLinkDate => DeckIndex == 0;

        public void OnSegmentDateChanged()
        {
            OnPropertyChanged(nameof(StartDate));
            OnPropertyChanged(nameof(EndDate));
        }

        /// <summary>
        /// Call when the active product, graph or factors change, since ScaledDeckValue depends on
        /// them.
        /// </summary>
        public void UpdateScaledDeckValue()
        {
            OnPropertyChanged(nameof(ScaledDeckValue));
        }

        private void SetChanged()
        {
            if (Data.Status != RecordStatus.Insert && Data.Status != RecordStatus.Delete)
                Data.Status = RecordStatus.Change;
        }
    }
}
