/*
 * Exposes one GraphSchedSegmentInfoStruc row of a scheduled segment for binding and ties it to its
 * parent SegmentViewModel. The value, date and month-offset setters write into Data, mark it
 * Change unless it is Insert or Delete, and raise change notifications; IsDirty reads that status.
 * ScaledProductValue converts the stored value to plotted units using the active product's Y
 * conversion factor, the ratio factor and daily plotting, and its setter undoes that conversion.
 * Changing the date also moves the parent segment's start so that this date minus MonthOffset
 * months matches it.
 */
using System;
using System.ComponentModel;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics.ViewModels
{
    public class ScheduledSegmentViewModel : NotifiableDataViewModel
    {
        /// <summary>
        /// These fields hold UI-only state that is not kept in Data.
        /// </summary>
        private CorpLinkDateCl _projectionLinkDate;
        private bool _displayLinkDate;
        private bool _dateIsEnabled = true;

        public ScheduledSegmentViewModel(GraphSchedSegmentInfoStruc data, SegmentViewModel parentSegment)
        {
            Data = data;
            ParentSegment = parentSegment;
        }

        public double ProductValue
        {
            get => Data.ProductValue;
            set
            {
                // An unchanged value neither marks the record changed nor raises notifications.
                if (Utils.NumberNotEquals(Data.ProductValue, value))
                {
                    Data.ProductValue = value;
                    // Insert and Delete are kept so a pending insert or removal is not downgraded
                    // to an update.
                    if (Data.Status != RecordStatus.Insert && Data.Status != RecordStatus.Delete)
                    {
                        Data.Status = RecordStatus.Change;
                    }
                    OnPropertyChanged(nameof(ProductValue));
                    // ScaledProductValue is derived from ProductValue, so it must be notified too.
                    OnPropertyChanged(nameof(ScaledProductValue));
                    
                }
            }
        }
        public double ScaledProductValue
        {
            get
            {
                // Example: a stored 300 with a Y factor of 2, a non-ratio product and daily
                // plotting where GetDays returns 30 gives 300 × 2 / 30 = 20. The setter reverses
                // this: 20 / 2 × 30 = 300.
                var volume = ProductValue;
                // A zero factor is skipped rather than applied, which keeps the setter from
                // dividing by zero.
                if ((GraphManager.ActiveProduct != null) && !(Utils.NumberEqualsZero(GraphManager.ActiveProduct.YConversionFactor)))
                {
                    volume *= GraphManager.ActiveProduct.YConversionFactor;
                }
                if (ParentSegment != null && ParentSegment.ForecastProduct.ProductType == Product_TypesEnum.Ratio)
                {
                    // For ratio products, the factor GraphManager supplies for the parent's
                    // forecast product is also applied.
                    volume *= GraphManager.GetRatioYConvFactor(ParentSegment.ForecastProduct);
                }
                if (GraphManager.ActiveProduct != null && GraphManager.ActiveProduct.DayFactor == DayFactorEnum.plotDaily)
                {
                    if (GraphManager.ActiveGraph != null)
                    {
                        volume /= GraphManager.ActiveGraph.GetDays(GraphManager.ActiveProduct, ProductDate);
                    }
                    else
                    {
                        // With no active graph, the constant DAYS_PER_MONTH stands in for the
                        // graph's day count.
                        volume /= GlobalConst.DAYS_PER_MONTH;
                    }
                }

                return volume;
            }
            // This is the inverse of the getter, so getter and setter round-trip.
            // Assigning through ProductValue keeps its status and notification rules.
            set
            {
                // get value relative to the current y conversion factor
                double scaledValue;
                if ((GraphManager.ActiveProduct != null) && !(Utils.NumberEqualsZero(GraphManager.ActiveProduct.YConversionFactor)))
                {
                    // The steps run in the same conditions as the getter so the two stay inverse.
                    scaledValue = value / GraphManager.ActiveProduct.YConversionFactor;
                }
                else
                {
                    scaledValue = value;
                }

                // get value relative to the conc and ratio factors
                if (ParentSegment != null && ParentSegment.ForecastProduct.ProductType == Product_TypesEnum.Ratio)
                {
                    scaledValue /= GraphManager.GetRatioYConvFactor(ParentSegment.ForecastProduct);
                }

                // get value relative to the plotted values.
                if (GraphManager.ActiveProduct != null && GraphManager.ActiveProduct.DayFactor == DayFactorEnum.plotDaily)
                {
                    if (GraphManager.ActiveGraph != null)
                    {
                        // The day count uses the current ProductDate, the same one the getter
                        // reads.
                        scaledValue *= GraphManager.ActiveGraph.GetDays(GraphManager.ActiveProduct, ProductDate);
                    }
                    else
                    {
                        scaledValue *= GlobalConst.DAYS_PER_MONTH;
                    }
                }

                // product value should now be relative to the underlying graph products. these
                // will be based on the current case's settings.
                ProductValue = scaledValue;
            }
        }

        public DateTime ProductDate
        {
            get => Data.ProdDate;
            set
            {
                // we assign segments based on month offset value. So in order
                // to update we have to also update the parent segment based
                // on this date.
                DateTime zeroTimeDate = GraphUtil.ForceDayOfMonthZeroTime(value, 1);
                // The value is first normalized by GraphUtil with day 1; an invalid result is
                // dropped with no change or notification.
                if (!GraphUtil.DateIsValid(zeroTimeDate))
                {
                    return;
                }

                if (GraphUtil.DateNotEquals(Data.ProdDate, zeroTimeDate))
                {                 
                    Data.ProdDate = zeroTimeDate;
                    if (Data.Status != RecordStatus.Insert && Data.Status != RecordStatus.Delete)
                    {
                        Data.Status = RecordStatus.Change;
                    }

                    // offset is how many months are in between this date and the parent segment. We update
                    // this whenever the date of this product is updated.
                    if (ParentSegment != null && GraphUtil.DateIsValid(Data.ProdDate))
                    {
                        var parentDate = Data.ProdDate;
                        // Example: a date in March with MonthOffset 2 gives January. If the
                        // parent's SegmentDate is not already January, the parent start is moved
                        // there. If the month arithmetic fails, the parent is left alone.
                        if (GraphUtil.TryAddMonths(ref parentDate, -MonthOffset) && !GraphUtil.DateEquals(ParentSegment.SegmentDate, parentDate))
                        {
                            ParentSegment.SetStartDate(parentDate);
                        }
                    }

                    OnPropertyChanged(nameof(ProductDate));
                    RaisePropertyChanged(nameof(ProductDateString));                    
                }
            }
        }



        /// <summary>
        /// The "/" in the format is the culture's date separator, so the text can vary by culture.
        /// </summary>
        public string ProductDateString => ProductDate.ToString("MM/yyyy");

        public bool DisplayLinkDate
        {
            get => _displayLinkDate;
            set
            {
                _displayLinkDate = value;
                OnPropertyChanged(nameof(DisplayLinkDate));
            }
        }

        public bool DateIsEnabled
        {
            get => _dateIsEnabled;
            set
            {
                _dateIsEnabled = value;
                OnPropertyChanged(nameof(DateIsEnabled));
            }
        }

        public CorpLinkDateCl ProjectionLinkDate
        {
            get => _projectionLinkDate;
            set
            {
                // Assigning the same value raises no notification.
                if (value != _projectionLinkDate)
                {
                    _projectionLinkDate = value;
                    OnPropertyChanged(nameof(ProjectionLinkDate));
                }
            }
        }

        public PropertyChangedEventHandler LinkDatePropertyChangedEventHandler { get; set; }

        public int MonthOffset
        {
            get => Data.MonthOffset;
            set
            {
                // Changing the offset neither moves the date nor updates the parent; only the
                // ProductDate setter applies the offset to the parent.
                if (Data.MonthOffset != value)
                {
                    Data.MonthOffset = value;
                    if (Data.Status != RecordStatus.Insert && Data.Status != RecordStatus.Delete)
                    {
                        Data.Status = RecordStatus.Change;
                    }
                    OnPropertyChanged(nameof(MonthOffset));
                }
            }
        }

        public bool IsDirty
        {
            // Any status other than Clean counts as dirty, including Insert and Delete.
            get { return Data.Status != RecordStatus.Clean; }
        }

        /// <summary>
        /// Replacing Data raises no notifications, so bound views keep showing the old values until
        /// notified.
        /// </summary>
        public GraphSchedSegmentInfoStruc Data { get; set; }

        public SegmentViewModel ParentSegment { get; }

        /// <summary>
        /// The scaled value depends on GraphManager state this class does not watch, so callers use
        /// this to refresh it after that state changes.
        /// </summary>
        public void UpdateScaledProductValue()
        {
            OnPropertyChanged(nameof(ScaledProductValue));
        }
    }
}
