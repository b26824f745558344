using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics.ViewModels
{
    /// <summary>
    /// Base of every product that carries a forecast (graph products, ribbon products): the
    /// stored forecast (ForecastData), its segments as view models, and the product's history,
    /// projection and form date ranges.
    /// </summary>
    public abstract class ForecastProductViewModel : NotifiableDataViewModel
    {
        private GraphProdTypeEnum? _productDataType;
        private DateTime _minHistoryDate = CurrentUser.DefaultDate;
        private DateTime _maxHistoryDate = CurrentUser.DefaultDate;
        private DateTime _minProjectionDate = CurrentUser.DefaultDate;
        private DateTime _maxProjectionDate = CurrentUser.DefaultDate;
        private DateTime _minFormDate = CurrentUser.DefaultDate;
        private DateTime _maxFormDate = CurrentUser.DefaultDate;
        private bool _lockMajEUR;
        private int? _scenarioId;
        private bool _productPinIsChecked;
        private bool _lockSegments;

        public abstract int ProductId { get; }
        public abstract Product_TypesEnum ProductType { get; }
        public abstract int UnitsN { get; set; }
        public abstract int UnitsD { get; set; }
        public abstract int BaseUnitN { get; }
        public abstract int BaseUnitD { get; }
        public abstract string Label { get; protected set; }

        /// <summary>
        /// The data type the product plots as when none was given to it.
        /// </summary>
        protected abstract GraphProdTypeEnum ProductDataTypeBasedOnSettings { get; }

        public GraphProdTypeEnum ProductDataType
        {
            get => _productDataType ?? ProductDataTypeBasedOnSettings;
            set
            {
                _productDataType = value;
                OnPropertyChanged(nameof(ProductDataType));
            }
        }

        /// <summary>
        /// The stored forecast (case_product_projection row and its segments); null when the case
        /// holds no forecast for the product.
        /// </summary>
        public ForecastProduct ForecastData { get; private set; }

        public ObservableCollection<SegmentViewModel> Segments { get; } = new ObservableCollection<SegmentViewModel>();

        public bool HasSegments => Segments.Count > 0;

        public virtual int CaseId => GraphManager.GetCaseData(this).CaseId;

        /// <summary>
        /// The active scenario unless the product was given one of its own.
        /// </summary>
        public virtual int ScenarioId
        {
            get => _scenarioId ?? GraphManager.ActiveScenario;
            set => _scenarioId = value;
        }

        public virtual int StreamId { get; set; }

        public virtual int StreamCategoryId { get; set; } = -1;

        public virtual Stream_InterestEnum StreamInterest { get; set; } = Stream_InterestEnum.Int_Gross;

        public virtual int CompletionId { get; set; } = -1;

        public virtual bool PlotCum { get; set; }

        public virtual double MinY { get; set; }

        public virtual double MaxY { get; set; }

        public virtual double YConversionFactor { get; set; } = 1.0;

        /// <summary>
        /// Products without a decline of their own (yields, cash, ...) are drawn from monthly
        /// values rather than from segments.
        /// </summary>
        public virtual bool IsNonBaseProduct => GraphUtil.IsNonBaseProduct(ProductType, StreamId, StreamInterest);

        /// <summary>
        /// Only monthly projected products with a stored forecast have segments to edit.
        /// </summary>
        public virtual bool SupportsSegmentEditing => ForecastData != null && ProductDataType == GraphProdTypeEnum.MonthlySched && !IsNonBaseProduct;

        /// <summary>
        /// The product is pinned in the ribbon, so it stays selected across graphs.
        /// </summary>
        public bool ProductPinIsChecked
        {
            get => _productPinIsChecked;
            set { _productPinIsChecked = value; OnPropertyChanged(nameof(ProductPinIsChecked)); }
        }

        /// <summary>
        /// The segment points may not be moved on the graph.
        /// </summary>
        public bool LockSegments
        {
            get => _lockSegments;
            set { _lockSegments = value; OnPropertyChanged(nameof(LockSegments)); }
        }

        public long GetUniqueProductKey() => GraphUtil.GetUniqueProductKey(this);

        #region Forecast data

        public int QualifierId => ForecastData?.QualifierId ?? 0;

        public int CaseProjectionQualifierId => ForecastData?.CaseProjectionQualifierId ?? -1;

        public ProjectionBasisEnum ProjectionBasis
        {
            get => ForecastData?.ProjectionBasis ?? ProjectionBasisEnum.None;
            set
            {
                if (ForecastData == null || ForecastData.ProjectionBasis == value)
                    return;
                ForecastData.ProjectionBasis = value;
                OnPropertyChanged(nameof(ProjectionBasis));
            }
        }

        public History_BasisEnum HistoryBasis => ForecastData?.HistoryBasis ?? History_BasisEnum.None;

        public CorpLinkDateStruc ProjectionStartDate
        {
            get => ForecastData?.ProjectionStartDate;
            set
            {
                if (ForecastData == null)
                    return;
                ForecastData.ProjectionStartDate = value;
                ProjectionStartDateIsDirty = true;
                OnPropertyChanged(nameof(ProjectionStartDate));
            }
        }

        public bool ProjectionStartDateIsDirty { get; set; }

        public int CumXProd
        {
            get => ForecastData?.CumXProd ?? -1;
            set
            {
                if (ForecastData == null)
                    return;
                ForecastData.CumXProd = value;
                OnPropertyChanged(nameof(CumXProd));
            }
        }

        public bool ProjHasPrecedence
        {
            get => ForecastData?.ProjHasPrecedence ?? true;
            set
            {
                if (ForecastData == null)
                    return;
                ForecastData.ProjHasPrecedence = value;
                OnPropertyChanged(nameof(ProjHasPrecedence));
            }
        }

        /// <summary>
        /// Held apart from ForecastData until the product is saved.
        /// </summary>
        public bool LockMajEUR
        {
            get => _lockMajEUR;
            set
            {
                _lockMajEUR = value;
                OnPropertyChanged(nameof(LockMajEUR));
            }
        }

        #endregion

        #region Volumes and dates

        /// <summary>
        /// Ultimate and cumulative of the product as last read from the case, before any edit.
        /// </summary>
        public double OrigUlt { get; set; }

        public double OrigCum { get; set; }

        public double EurVol { get; set; } = -1.0;

        public DateTime MinHistoryDate
        {
            get => _minHistoryDate;
            set { _minHistoryDate = value; OnPropertyChanged(nameof(MinHistoryDate)); }
        }

        public DateTime MaxHistoryDate
        {
            get => _maxHistoryDate;
            set { _maxHistoryDate = value; OnPropertyChanged(nameof(MaxHistoryDate)); }
        }

        public DateTime MinProjectionDate
        {
            get => _minProjectionDate;
            set { _minProjectionDate = value; OnPropertyChanged(nameof(MinProjectionDate)); }
        }

        public DateTime MaxProjectionDate
        {
            get => _maxProjectionDate;
            set { _maxProjectionDate = value; OnPropertyChanged(nameof(MaxProjectionDate)); }
        }

        public DateTime MinFormDate
        {
            get => _minFormDate;
            set { _minFormDate = value; OnPropertyChanged(nameof(MinFormDate)); }
        }

        public DateTime MaxFormDate
        {
            get => _maxFormDate;
            set { _maxFormDate = value; OnPropertyChanged(nameof(MaxFormDate)); }
        }

        /// <summary>
        /// Start and end of production (history).
        /// </summary>
        public DateTime Sop => MinHistoryDate;

        public DateTime Eop => MaxHistoryDate;

        /// <summary>
        /// Start of the first segment, or the default date when there are no segments.
        /// </summary>
        public DateTime GetStartDate() => HasSegments ? Segments.First().SegmentDate : CurrentUser.DefaultDate;

        /// <summary>
        /// End of the last segment, or the default date when there are no segments.
        /// </summary>
        public DateTime GetEndDate() => HasSegments ? Segments.Last().SegmentEnd : CurrentUser.DefaultDate;

        #endregion

        #region Segments

        /// <summary>
        /// Takes the stored forecast and builds one segment view model per stored segment.
        /// </summary>
        protected virtual void AssignForecastData(ForecastProduct forecastProduct)
        {
            ForecastData = forecastProduct;
            if (forecastProduct != null)
                _lockMajEUR = forecastProduct.LockMajEUR;
            ReloadSegmentData();
            OnPropertyChanged(nameof(ForecastData));
        }

        /// <summary>
        /// Rebuilds the segment view models from the stored segments.
        /// </summary>
        public void ReloadSegmentData()
        {
            Segments.Clear();
            if (ForecastData != null)
            {
                foreach (var segment in ForecastData.Segments)
                    Segments.Add(new SegmentViewModel(segment, this, false));
            }
            OnPropertyChanged(nameof(HasSegments));
        }

        /// <summary>
        /// Drops stored segments already deleted and renumbers the rest.
        /// </summary>
        public void ValidateForecastDataSegmentValues()
        {
            if (ForecastData == null)
                return;
            for (int i = ForecastData.Segments.Count - 1; i >= 0; i--)
            {
                if (ForecastData.Segments[i].Status == RecordStatus.Delete)
                    ForecastData.Segments.RemoveAt(i);
            }
            ValidateSegmentIndices(false);
        }

        /// <summary>
        /// After the case was reloaded, takes the case's stored forecast of this product and
        /// rebuilds the segments from it.
        /// </summary>
        public void SyncForecastDataSegments()
        {
            var forecastProducts = GraphManager.GetCaseData(this).ForecastProducts;
            var current = forecastProducts?.FirstOrDefault(f => f.ProductId == ProductId &&
                (ForecastData == null || f.CaseProjectionQualifierId == ForecastData.CaseProjectionQualifierId));
            if (current != null && current != ForecastData)
                ForecastData = current;
            ReloadSegmentData();
        }

        /// <summary>
        /// Takes the history, projection and form ranges of the production dates.
        /// </summary>
        public void UpdateMinMaxDates(ProdDates prodDates)
        {
            MinHistoryDate = prodDates.minHistDate;
            MaxHistoryDate = prodDates.maxHistDate;
            MinProjectionDate = prodDates.minProjDate;
            MaxProjectionDate = prodDates.maxProjDate;
            MinFormDate = prodDates.minFormDate;
            MaxFormDate = prodDates.maxFormDate;
        }

        /// <summary>
        /// Unlocks the scheduled volume of every stored segment.
        /// </summary>
        protected void ClearSegmentLockFlag()
        {
            if (ForecastData == null)
                return;
            foreach (var segment in ForecastData.Segments)
            {
                segment.LockScheduledVolume = false;
            }
        }

        /// <summary>
        /// Stores the segments of the view onto ForecastData (new ones are added as inserts); with
        /// updateDal every changed segment is also written through the case data.
        /// </summary>
        protected void SaveSegmentChanges(bool updateDal)
        {
            if (ForecastData == null)
                return;
            foreach (var segment in Segments)
            {
                if (segment.Segment != null && ForecastData.Segments.IndexOf(segment.Segment) < 0)
                {
                    segment.Segment.Status = RecordStatus.Insert;
                    ForecastData.Segments.Add(segment.Segment);
                }
            }
            if (!updateDal)
                return;
            for (int i = 0; i < ForecastData.Segments.Count; i++)
            {
                if (ForecastData.Segments[i].Status != RecordStatus.Clean)
                {
                    this.SaveSegment(i);
                }
            }
        }

        public SegmentViewModel GetSegment(int index) => index >= 0 && index < Segments.Count ? Segments[index] : null;

        /// <summary>
        /// Puts a new segment at the index, in the view and in the stored list.
        /// </summary>
        public void InsertSegment(int index, SegmentViewModel segment)
        {
            index = Math.Max(0, Math.Min(index, Segments.Count));
            Segments.Insert(index, segment);
            if (ForecastData != null && segment.Segment != null)
            {
                var dataIndex = index < Segments.Count - 1 ? ForecastData.Segments.IndexOf(Segments[index + 1].Segment) : -1;
                if (dataIndex < 0)
                    ForecastData.Segments.Add(segment.Segment);
                else
                    ForecastData.Segments.Insert(dataIndex, segment.Segment);
            }
            OnPropertyChanged(nameof(HasSegments));
        }

        /// <summary>
        /// Renumbers the stored segments in list order; a renumbered stored segment is marked
        /// changed, and with updateDal written through the case data.
        /// </summary>
        public void ValidateSegmentIndices(bool updateDal)
        {
            if (ForecastData == null)
                return;
            for (int i = 0; i < ForecastData.Segments.Count; i++)
            {
                var segment = ForecastData.Segments[i];
                if (segment.SegNdx == i)
                    continue;
                segment.SegNdx = i;
                if (segment.Status == RecordStatus.Clean)
                    segment.Status = RecordStatus.Change;
                if (updateDal)
                    this.SaveSegment(i);
            }
        }

        /// <summary>
        /// Links the projection start; returns whether anything changed.
        /// </summary>
        public bool SetProjectionStartDate(DateTime date, Link_DatesEnum linkType, int offset = 0, int linkSegment = 0)
        {
            var start = ProjectionStartDate;
            if (start == null)
                return false;
            if (start.LinkDate == date && start.LinkType == linkType && start.Offset == offset && start.LinkSegment == linkSegment)
                return false;
            start.LinkDate = date;
            start.LinkType = linkType;
            start.Offset = offset;
            start.LinkSegment = linkSegment;
            ProjectionStartDate = start;
            if (ForecastData.Status == RecordStatus.Clean)
                ForecastData.Status = RecordStatus.Change;
            return true;
        }

        /// <summary>
        /// Deletes the segment at the index: the case is told of the delete, then the segment
        /// leaves the stored list and the view.
        /// </summary>
        public void DeleteSegment(int index)
        {
            if (index < 0 || index >= Segments.Count)
                return;
            var segment = Segments[index];
            if (ForecastData != null && segment.Segment != null)
            {
                int dataIndex = ForecastData.Segments.IndexOf(segment.Segment);
                if (dataIndex >= 0)
                {
                    ForecastData.Segments[dataIndex].Status = RecordStatus.Delete;
                    this.SaveSegment(dataIndex);
                    ForecastData.Segments.RemoveAt(dataIndex);
                }
            }
            Segments.RemoveAt(index);
            OnPropertyChanged(nameof(HasSegments));
        }

        /// <summary>
        /// Writes the product's forecast through the case data.
        /// </summary>
        public virtual void SaveForecastData(bool updateDal = true)
        {
            if (ForecastData == null)
                return;
            SaveSegmentChanges(updateDal);
            ForecastData.LockMajEUR = LockMajEUR;
            if (ForecastData.Status != RecordStatus.Insert)
                ForecastData.Status = RecordStatus.Change;
            if (updateDal)
            {
                this.Save();
                ProjectionStartDateIsDirty = false;
            }
        }

        #endregion
    }
}
