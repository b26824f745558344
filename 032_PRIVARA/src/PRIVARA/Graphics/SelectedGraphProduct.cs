/*
 * Holds one product row of the graph product selector as bindable state: stream, category,
 * interest, cumulative flag, completion, order and title side. Property setters cascade into each
 * other. Choosing a stream sets its category and id, and the id then decides whether the product
 * can be cumulative and whether interest can be chosen. Changes also raise label and delete-button
 * updates and set NeedsReload. Save copies that state into a GraphProductViewModel, which is
 * created on first save and persisted when new or dirty. Helper row types for the stream, interest
 * and completion lists follow the main class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
	/// <summary>
	/// The IComparer is implemented explicitly, so Compare is only reachable through an
	/// IComparer&lt;SelectedGraphProduct&gt; reference.
	/// </summary>
	public class SelectedGraphProduct : NotifiableDataViewModel, IComparer<SelectedGraphProduct>
	{
		#region Fields

		private SortableObservableCollection<CompletionsListItem> _completionList;
		private bool _canHaveCompletions;

		private SortableObservableCollection< StreamListStruc>  _streamList;
		private int _streamId;

		private Stream_InterestEnum _streamInterest;
		private bool _plotCum;
        private TitlePositionEnum _titlePosition;

		private Product_TypesEnum _typeOf;
		private StreamListStruc _selectedStream;

        private SortableObservableCollection< InterestListStruc> _interestList;
        private bool _interestListEnabled = true;
        public double StreamOpacity { get; set; } = 1.0;
        public double InterestListOpacity { get; set; } = 1.0;

        private bool _streamEnabled = true;

		private int _streamCategoryId = -1;
        private bool _isCumable = true;

        private bool _isDuplicate;

        private int _productOrder;
        private int _corpProductId;
        private int _completionId;
        private bool _deleteProductEnabled = true;


		#endregion

		#region Constructors

		public SelectedGraphProduct()
		{
			GraphProduct = null;
		}

		public SelectedGraphProduct(GraphProductViewModel product)
		{
			GraphProduct = product;
		}

		#endregion

        #region Methods

        /// <summary>
        /// A new row first gets a GraphProductViewModel built from the wizard values under
        /// newProductId. Any changed values are then pushed into it. It returns true only when the
        /// graph product was new or dirty and was saved.
        /// </summary>
        public bool Save(int newProductId, GraphDataModel dataModel)
        {
            if (IsNew)
            {
                CreateNewProduct(newProductId, dataModel);
            }

            CopyChangesToExistingProduct();

            var saved = false;

            // A freshly created product is always new here, so it is always saved. An existing one
            // is saved only if the copy step or earlier edits dirtied it.
            if (GraphProduct.IsNew || GraphProduct.GraphProductDataIsDirty)
            {
                GraphProduct.SaveGraphProduct();
                saved = true;
            }

            return saved;
        }

        /// <summary>
        /// Each field is assigned only when it differs, so unchanged values do not touch the graph
        /// product.
        /// </summary>
        private void CopyChangesToExistingProduct()
        {
            if (GraphProduct == null) return;

            if (GraphProduct.StreamId != StreamId)
            {
                GraphProduct.StreamId = StreamId;
            }

            // A graph product holding -1 and a row holding 0 count as the same category. With -1
            // versus 0, nothing is copied; with -1 versus 3, the 3 is copied.
            if (GraphProduct.StreamCategoryId != StreamCategoryId && 
                !(GraphProduct.StreamCategoryId == -1 && StreamCategoryId == 0))
            {
                GraphProduct.StreamCategoryId = StreamCategoryId;
            }

            if (GraphProduct.StreamInterest != StreamInterest)
            {
                GraphProduct.StreamInterest = StreamInterest;
            }

            if (GraphProduct.PlotCum != PlotCum)
            {
                GraphProduct.PlotCum = PlotCum;
            }

            if (GraphProduct.CompletionId != CompletionId)
            {
                GraphProduct.CompletionId = CompletionId;
            }

            if (GraphProduct.ProductOrder != ProductOrder)
            {
                GraphProduct.ProductOrder = ProductOrder;
            }
            if (GraphProduct.TitlePosition != TitlePosition)
            {
                GraphProduct.TitlePosition = TitlePosition;
            }
        }

        /// <summary>
        /// For a test product on the current case, the product id is first added to the case's test
        /// products, so the case knows it before the graph product data is made.
        /// </summary>
        public void CreateNewProduct(int id, GraphDataModel dataModel)
        {
            if (IsTestProduct && dataModel.CaseData.IsCurrentCase)
            {
                var curCase = dataModel.CaseData.GetCurrentCaseClassData();
                curCase?.AddTestProduct(CorpProductId);
            }

            // The negated InPhase flag is passed as an argument; the two trailing true flags are
            // passed through as given.
            var data = dataModel.CaseData.GetNewGraphProductData(dataModel.GraphId, id, CorpProductId, ProductOrder, TitlePosition,
                StreamId, StreamCategoryId, StreamInterest, CompletionId, PlotCum, !InPhase, true, true);

            GraphProdTypeEnum? productType;
            // The checks run in order, so a test product wins over a cash product. Only the cash
            // branch marks the data as a cash formula. Every other type becomes MonthlySched.
            if (IsTestProduct)
                productType = GraphProdTypeEnum.Test;
            else if (IsCashFormula)
            {
                productType = GraphProdTypeEnum.CashFormula;
                data.IsCashFormula = true;
            }
            else
                productType = GraphProdTypeEnum.MonthlySched;

            var forecast = dataModel.CaseData.GetForecastProduct(CorpProductId);
            GraphProduct = new GraphProductViewModel(data, forecast, dataModel, productType);
        }

        #endregion

        #region Properties

        public GraphProductViewModel GraphProduct { get; private set; }
        /// <summary>
        /// A row counts as new until Save or GetLabel has created its graph product.
        /// </summary>
        public bool IsNew => GraphProduct == null;

        public bool IsDuplicate
        {
            get { return _isDuplicate; }
            set 
            {
                _isDuplicate = value;
                // ProductError is derived from the duplicate flag, so it is raised as well to
                // refresh any error display.
                OnPropertyChanged(nameof(IsDuplicate));
                OnPropertyChanged(nameof(ProductError));
            }
        }

        /// <summary>
        /// Null means no error. When the row is a duplicate, the message text includes the label,
        /// so reading it can run GetLabel.
        /// </summary>
        public string ProductError
        {
            get
            {
                return !_isDuplicate ? null : $"'{GetLabel()}' is a duplicate. Change its settings to make the product unique.";
            }
        }

        /// <summary>
        /// The product label calculation logic is duplicated in GraphProductViewModel.CreateLabel and here in SelectedGraphProduct.GetLabel.  The reason for this is that
        /// this model has the bindable properties of StreamId, StreamInterest, StreamCategoryId, etc that are persisted in the graph product wizard and therefore
        /// use those bound properties to display the label in the UI.  The GraphProductViewModel has its own copy or duplicate of these properties that are persisted
        /// into the graph product data in the database.  This is pretty messy now that events needed to be added so that the selected product label will auto update
        /// when a bound property is changed.  Every instance of a GraphProductViewModel does not have the PropertyChanged event or OnPropertyChanged method due
        /// to its inheritance from DataViewModel instead of NotificationDataViewModel.
        /// </summary>
        private string GetLabel()
        {
            if (GraphProduct == null)
            {
                // The UI now calls GetLabel() from InterestList_OnDropDownOpened.  The InterestList combobox
                // is populated only when the product selector UI is displayed and a product is selected.  In the past
                // the initialization of the product wizard combobox selection was null initially.  This changed
                // so when the UI opens, it's populated with the first product; thus, to avoid having to restore
                // the original UI code to what it was before, this section of code will "fake" the initialization of a new
                // product into GraphProduct if it's null.  By doing this, the InterestList combobox will have a valid selection
                // in the drop down SelectionChanged event.

                var id = SelectProductViewModel.Instance.SelectedProducts.Min(p => p.GraphProductId);
                // One less than the smallest GraphProductId in the selector gives an id that no
                // selected product uses. For example, a minimum of -2 yields -3. Min throws if
                // SelectedProducts is empty.
                id--;
                // This replaces GraphProduct with a new product from the active graph. Reading the
                // label can therefore change IsNew to false.
                CreateNewProduct(id, GraphManager.ActiveGraph.GraphData);

            }

            // When PlotCum is set, the label is built as cumulative whatever data type the product
            // itself has.
            var prodDataType = PlotCum ? GraphProdTypeEnum.Cum : GraphProduct.ProductDataType;

            return ProductsUtil.GetProductLabel(GraphProduct.ProductName, GraphProduct.ProductId, prodDataType,
                GraphProduct.ProductType, CompletionId, StreamId, StreamCategoryId, StreamInterest);
        }

        public int ProductOrder
        {
            get { return _productOrder; }
            set
            {
                _productOrder = value;
                OnPropertyChanged(nameof(ProductOrder));
            }
        }

        public TitlePositionEnum TitlePosition
        {
            get { return _titlePosition; }
            set
            {
                _titlePosition = value;
                OnPropertyChanged(nameof(TitlePosition));
            }
        }

        public int CorpProductId
        {
            get { return _corpProductId; }
            set
            {
                _corpProductId = value;
                OnPropertyChanged(nameof(CorpProductId));
            }
        }

        public int CompletionId
        {
            get { return _completionId; }
            set
            {
                _completionId = value;
                OnPropertyChanged(nameof(CompletionId));
                // The label includes the completion, so it is refreshed as well.
                OnPropertyChanged(nameof(ProductLabel));
            }
        }

        public SortableObservableCollection<CompletionsListItem> CompletionList
        {
            get { return _completionList; }
            set
            {
                _completionList = value;
                OnPropertyChanged(nameof(CompletionList));
            }
        }

        public bool CanHaveCompletions
        {
            get { return _canHaveCompletions; }
            set
            {
                _canHaveCompletions = value;
                OnPropertyChanged(nameof(CanHaveCompletions));
            }
        }

        public bool StreamEnabled
        {
            // The stream picker is enabled only when there is more than one stream to choose from
            // and the flag is set. A null list or a single entry disables it regardless of the
            // flag.
            get { return StreamList != null && StreamList.Count > 1 && _streamEnabled; }
            set
            {
                _streamEnabled = value;
                // A disabled picker is drawn at half opacity. The change is raised explicitly
                // because StreamOpacity is a plain auto-property.
                StreamOpacity = value ? 1.0 : 0.5;
                OnPropertyChanged(nameof(StreamEnabled));
                OnPropertyChanged(nameof(StreamOpacity));
                UpdateDeleteButtonEnabledState();
			}
        }

        /// <summary>
        /// Delete is allowed for any product that GraphUtil does not call normalized. A normalized
        /// product can still be deleted while it is flagged as a duplicate.
        /// </summary>
        private void UpdateDeleteButtonEnabledState()
		{
            DeleteProductEnabled = !(GraphUtil.IsNormalizedProduct(CorpProductId, PlotCum, StreamInterest, StreamId, StreamCategoryId)) ||
                                    IsDuplicate;
        }

        public bool InterestListEnabled
        {
            get { return _interestListEnabled; }
            set
            {
                _interestListEnabled = value;
                // Disabling the interest list forces gross interest. That goes through the
                // StreamInterest setter, which can set NeedsReload and refreshes the label.
                if (!_interestListEnabled)
                {
                    StreamInterest = Stream_InterestEnum.Int_Gross;
                    OnPropertyChanged(nameof(StreamInterest));
                }
                InterestListOpacity = value ? 1.0 : 0.5;
                OnPropertyChanged(nameof(InterestListEnabled));
                OnPropertyChanged(nameof(InterestListOpacity));
                UpdateDeleteButtonEnabledState();
            }
        }

        public SortableObservableCollection<StreamListStruc> StreamList
        {
            get { return _streamList; }
            set
            {
                _streamList = value;
                OnPropertyChanged(nameof(StreamList));
				// StreamEnabled reads the list's count, so a new list must refresh it.
				OnPropertyChanged(nameof(StreamEnabled));
			}
        }
        public StreamListStruc SelectedStream
        {
            get { return _selectedStream; }
            set
            {
				// Null is ignored, so a binding can never clear the selection. Reassigning the
				// same object is ignored too.
				if (value == null)
					return;

	            if (SelectedStream == value)
		            return;

                _selectedStream = value;
            	// The category is set before the id because the StreamId setter uses
            	// _streamCategoryId to decide cumability and special-stream handling. In the
            	// opposite order, those checks would see the previous category.
            	if (_selectedStream != null && StreamCategoryId != _selectedStream.StreamCategory)
            		StreamCategoryId = _selectedStream.StreamCategory;
				if (_selectedStream != null && StreamId != _selectedStream.Id)
					StreamId = _selectedStream.Id;
				OnPropertyChanged(nameof(SelectedStream));
            }
        }

        public int StreamId
        {
            get { return _streamId; }
            set
            {
                // NeedsReload is written only when the id actually changes. It becomes true
                // outside initialization and false during it.
                if (_streamId != value)
                    NeedsReload = !SelectProductViewModel.Instance.Initializing;

                _streamId = value;
                // A stream that cannot be cumulative forces PlotCum off, which in turn refreshes
                // the label and the delete state.
                IsCumable = GraphUtil.IsCumable(TypeOf, _streamId, _streamCategoryId);
                if (!IsCumable)
                    PlotCum = false;

                // A special stream enables the interest list only if it supports interest. Every
                // other stream re-enables it.
                if (GraphUtil.IsSpecialStream(_streamId, _streamCategoryId))
                {
                    InterestListEnabled = ProductsUtil.SpecialStreams.SupportsInterest(_streamId);
                }
                else
                {
                    InterestListEnabled = true;
                }

                OnPropertyChanged(nameof(StreamId));
                OnPropertyChanged(nameof(IsCumable));
                OnPropertyChanged(nameof(ProductLabel));
                UpdateDeleteButtonEnabledState();
            }
        }
        public int StreamCategoryId
        {
            get { return _streamCategoryId; }
            set
            {
	            // Category -1 forces PlotCum off before anything else.
	            if (value == -1)
					PlotCum = false;

                if (_streamCategoryId != value)
                    NeedsReload = !SelectProductViewModel.Instance.Initializing;

                _streamCategoryId = value;
                // IsCumable itself is recomputed only in the StreamId setter. The event here just
                // makes bindings re-read it.
                OnPropertyChanged(nameof(IsCumable));
                OnPropertyChanged(nameof(ProductLabel));
                UpdateDeleteButtonEnabledState();
            }
        }
        public Stream_InterestEnum StreamInterest
        {
            get { return _streamInterest; }
            set
            {
                if (_streamInterest != value)
                    NeedsReload = !SelectProductViewModel.Instance.Initializing;

                _streamInterest = value;
                OnPropertyChanged(nameof(StreamInterest));
                OnPropertyChanged(nameof(ProductLabel));
                UpdateDeleteButtonEnabledState();
            }
        }

        public Product_TypesEnum TypeOf
        {
            get { return _typeOf; }
            set
            {
                _typeOf = value;
				OnPropertyChanged(nameof(TypeOf));
				// IsTestProduct is computed from TypeOf, so it is refreshed with it.
				OnPropertyChanged(nameof(IsTestProduct));
            }
        }
		public bool IsTestProduct => TypeOf == Product_TypesEnum.TestProduct;
		public bool IsCashFormula => TypeOf == Product_TypesEnum.Cash;

		public string ProductLabel
		{
			get
			{
			    // These two ids return fixed labels before GetLabel runs, so no graph product is
			    // created for them.
			    if (CorpProductId == 10004) return "Case";
			    if (CorpProductId == 0) return "All";

				return GetLabel();
			}
		}
        public bool PlotCum
        {
            get { return _plotCum; }
            set
            {
                // As with the other stream settings, only a real change touches NeedsReload: true
                // normally, false while the selector is initializing.
                if (_plotCum != value)
                    NeedsReload = !SelectProductViewModel.Instance.Initializing;

                _plotCum = value;
                OnPropertyChanged(nameof(PlotCum));
                OnPropertyChanged(nameof(ProductLabel));
                UpdateDeleteButtonEnabledState();
            }
        }

        public SortableObservableCollection<InterestListStruc> InterestList
        {
            get { return _interestList; }
            set
            {
                _interestList = value;
                OnPropertyChanged(nameof(InterestList));
            }
        }

        public int GraphProductId { get; set; }
        public bool IsCumable
        {
            get { return _isCumable; }
            set
            {
                _isCumable = value;
                OnPropertyChanged(nameof(IsCumable));
            }
        }

        public bool InPhase { get; set; }
        public RecordStatus Dirty { get; set; }
        public ICommand DropProductCommand { get; set; }
        public ICommand DeleteProductCommand { get; set; }
        public PlotMethodEnum PlotMethod { get; set; }

        public double MinY { get; set; }
        public double MaxY { get; set; }
        
        
                
        public bool NeedsReload { get; set; }

        public string DeleteProductToolTip { get; set; }

        /// <summary>
        /// Change notification fires only when the value actually changes, so repeated updates from
        /// the setters above raise nothing.
        /// </summary>
        public bool DeleteProductEnabled
        {
            get { return _deleteProductEnabled; }
            set
            {
                if (_deleteProductEnabled != value)
                {
                    _deleteProductEnabled = value;
                    OnPropertyChanged(nameof(DeleteProductEnabled));
                }
            }
        }

        #endregion

        /// <summary>
        /// Each value goes through its setter, so notifications, NeedsReload updates and
        /// delete-state updates still fire. Setting StreamId to 0 recomputes IsCumable, which is
        /// then overwritten with false a few lines later. GraphProduct, IsDuplicate, NeedsReload
        /// and the opacities are not reset.
        /// </summary>
        public void Clear()
        {

            ProductOrder = -1;
            CorpProductId = -1;
            CompletionId = 0;
            CompletionList = null;
            CanHaveCompletions = false;
            StreamList = null;
            StreamId = 0;
            StreamInterest = Stream_InterestEnum.Int_Gross;
            TypeOf = Product_TypesEnum.None;
            PlotCum = false;
            TitlePosition = TitlePositionEnum.Left;
            InterestList = null;
            InterestListEnabled = true;
            IsCumable = false;
            InPhase = false;
            Dirty = RecordStatus.Clean;
            GraphProductId = 0;
        }

        #region IComparer<SelectedGraphProduct> Members

        /// <summary>
        /// A null on either side compares equal. Otherwise rows order by CorpProductId, StreamId,
        /// StreamInterest, PlotCum (false before true) and then CompletionId. Rows that differ only
        /// in category, title side or order compare as 0.
        /// </summary>
        int IComparer<SelectedGraphProduct>.Compare(SelectedGraphProduct x1, SelectedGraphProduct x2)
        {
            if (x1 == null || x2 == null) return 0;

            if (x1.CorpProductId != x2.CorpProductId)
                return x1.CorpProductId.CompareTo(x2.CorpProductId);
            if (x1.StreamId != x2.StreamId)
                return x1.StreamId.CompareTo(x2.StreamId);
            if (x1.StreamInterest != x2.StreamInterest)
                return x1.StreamInterest.CompareTo(x2.StreamInterest);
            if (x1.PlotCum != x2.PlotCum)
                return x1.PlotCum.CompareTo(x2.PlotCum);
            if (x1.CompletionId != x2.CompletionId)
                return x1.CompletionId.CompareTo(x2.CompletionId);
            return 0;
        }

        #endregion

    }

    public class StreamListStruc : NotifiableDataViewModel, IComparer< StreamListStruc>
    {
        private string _label;
        private int _id;

        public int Id
        {
            get { return _id; }
            set
            {
	            _id = value;
	            OnPropertyChanged(nameof(Id));
            }
        }

        public string Label
        {
            get { return _label; }
            set
            {
				_label = value;
				OnPropertyChanged(nameof(Label));
			}
        }

        public int StreamCategory { get; set; }
        public string SeparatorName { get; set; }
        public int SortOrder { get; set; }

        /// <summary>
        /// The fields are written directly, so no change notification is raised.
        /// </summary>
        public void Clear()
        {
            _id = -1;
            _label = string.Empty;
        }
        /// <summary>
        /// Labels are compared ordinally and ignoring case, so "oil" and "OIL" compare equal. A
        /// null row compares equal to anything.
        /// </summary>
        public int Compare(StreamListStruc x, StreamListStruc y)
        {
            if (x == null || y == null)
                return 0;
            return 0 != String.Compare(x.Label, y.Label, StringComparison.OrdinalIgnoreCase) ? 
				String.Compare(x.Label, y.Label, StringComparison.OrdinalIgnoreCase) : 0;
        }

    }

    public class InterestListStruc : NotifiableDataViewModel
    {
        private string _label;
        private Stream_InterestEnum _id;

        public Stream_InterestEnum Id
        {
            get { return _id; }
            set
            {
                _id = value; 
				OnPropertyChanged(nameof(Id));
			}
        }

        public string Label
        {
            get { return _label; }
            set
            {
				_label = value;
				OnPropertyChanged(nameof(Label));
			}
        }

        /// <summary>
        /// The fields are written directly, so bindings are not notified of the reset.
        /// </summary>
        public void Clear()
        {
            _id = Stream_InterestEnum.Int_Gross;
            _label = string.Empty;
        }
    }

    public class CompletionsListItem : NotifiableDataViewModel, IComparer<CompletionsListItem>
    {
        private int _completionId;
        private string _completionLabel;
        private string _completionAbbr;
        private int _hasHistory;

        public int CompletionId
        {
            get { return _completionId; }
            set
            {
                if (_completionId != value)
                {
                    _completionId = value;
                    OnPropertyChanged("CompletionId");
                }
            }
        }
        public string CompletionLabel
        {
            get { return _completionLabel; }
            set
            {
                if (_completionLabel != value)
                {
                    _completionLabel = value;
                    OnPropertyChanged("CompletionLabel");
                }
            }
        }
        public string CompletionAbbr
        {
            get { return _completionAbbr; }
            set
            {
                if (_completionAbbr != value)
                {
                    _completionAbbr = value;
                    OnPropertyChanged("CompletionAbbr");
                }
            }
        }

        public int HasHistory
        {
            get { return _hasHistory; }
            set
            {
                if (_hasHistory != value)
                {
                    _hasHistory = value;
                    OnPropertyChanged("HasHistory");
                }
            }
        }

        /// <summary>
        /// This goes through the setters, so each changed value notifies. CompletionAbbr and
        /// HasHistory keep their values.
        /// </summary>
        public void Clear()
        {
            CompletionId = 0;
            CompletionLabel = "";
        }

        /// <summary>
        /// This is an explicit implementation that orders by completion id ascending. A null on
        /// either side compares equal.
        /// </summary>
        int IComparer<CompletionsListItem>.Compare(CompletionsListItem x1, CompletionsListItem x2)
        {
            if (x1 == null || x2 == null) return 0;

            if (x1._completionId < x2._completionId)
                return -1;
            if (x1._completionId > x2._completionId)
                return 1;

            return 0;
        }
    }

}
