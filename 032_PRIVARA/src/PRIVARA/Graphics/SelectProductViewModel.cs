/*
 * Backs a product-picking panel for the active graph. One side is a filterable list of every
 * product in the current case; the other holds the graph's chosen products, split into a left and
 * a right column of at most three each. Initialize pulls the active graph from GraphManager, fills
 * AllProducts, then wraps each existing graph product in a SelectedGraphProduct with its
 * completion, stream and interest choices. The drop command and the AddProduct, ReorderProduct and
 * DeleteProduct methods change SelectedProducts and the two column collections. After each change,
 * ProductOrder is renumbered and duplicate and column-size errors are recomputed. Save deletes
 * graph products no longer selected, saves each remaining entry and reloads the graph when
 * anything changed.
 */
namespace PRIVARA.Graphics
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows.Data;
  using System.Windows.Input;
  using PRIVARA.Common;
  using PRIVARA.Constants;
  using PRIVARA.Core;
  using PRIVARA.Graphics.ViewModels;
  using PRIVARA.PhdSql.GraphPrint;
  using PRIVARA.PhdSql.Tables;
  using PRIVARA.PhdSql.Tables.Base;
  using PRIVARA.PhdSql.Tables.Corp;
  using PRIVARA.Resources.Properties;
  using PRIVARA.UiCore;
  using PRIVARA.Utilities;
  using PRIVARA.Utilities.Extensions;
  using PRIVARA.ViewModels;
  using PRIVARA.ViewModels.Classes;

  /// <summary>
  /// Select Product View Model.
  /// </summary>
  public class SelectProductViewModel : NotifiableDataViewModel, IGraphPropertyViewModel
  {
    #region [ Private Fields ]
    /// <summary>
    /// Product ids given special handling throughout. Initialize gives both a group label, Ratio
    /// type and ReportStream -1, AddProduct gives both a fixed StreamId of 7, and GetStreamList
    /// builds a dedicated stream list for each.
    /// </summary>
    private const int CaseProductId = 0;
    private const int CaseAndAllProductId = 10004;

    private bool ShowCaseAndAllProducts;
    private const string ProductLabelCase = "Case";
    private const string ProductLabelAll = "All";
    private const string ProductGroupCaseAll = "Pseudo";

    /// <summary>
    /// Graph captured by Initialize. Later methods read products, case data and graph data from it,
    /// so Initialize must have run with a non-null GraphManager.ActiveGraph first.
    /// </summary>
    private GraphViewModel _activeGraph;
    /// <summary>
    /// Label of corp stream record 0. Initialize sets it before LoadSelectedProductsList so that
    /// GetStreamList can add it as the base stream row.
    /// </summary>
    private string _baseStreamLabel;
    private string _filterString;
    private bool _expanded;
    private string _leftProductsError;
    private string _rightProductsError;
    /// <summary>
    /// Stream rows offered to entries whose CorpProductId is CaseAndAllProductId; Initialize
    /// replaces it with GraphUtil.GetAllStreamsExceptBaseAndVolume.
    /// </summary>
    private phdBaseListCl<StreamListStruc> _caseAndAllStreamList = new phdBaseListCl<StreamListStruc>();
    #endregion [ Private Fields ]

    #region [ Public Properties ]
    /// <summary>
    /// Every product of the current case plus any entries Initialize adds; AvailableProducts is its
    /// filtered view.
    /// </summary>
    public SortableObservableCollection<GraphProdListItem> AllProducts { get; } = new SortableObservableCollection<GraphProdListItem>();

    public ICommand DeleteProductCommand { get; }

    public ICommand DropProductCommand { get; }

    public ListCollectionView AvailableProducts { get { return AllProducts.CollectionView; } }

    /// <summary>
    /// Left and right column contents. ApplyProductPositionOrder rebuilds them from
    /// SelectedProducts, while AddProduct and ReorderProduct edit them in place. Each entry belongs
    /// in SelectedProducts and in the column matching its TitlePosition.
    /// </summary>
    public ObservableCollection<SelectedGraphProduct> LeftProducts { get; }

    public ObservableCollection<SelectedGraphProduct> RightProducts { get; }

    /// <summary>
    /// Master list of chosen products. Save, duplicate checks and error checks read this list,
    /// while the two column collections only determine layout and order.
    /// </summary>
    public System.Collections.Generic.List<SelectedGraphProduct> SelectedProducts { get; }

    /// <summary>
    /// Column sizes read by ValidateProductPosition and NextPosition against the limit of three.
    /// </summary>
    public int LeftCount { get => LeftProducts.Count; }

    public int RightCount { get => RightProducts.Count; }

    public string LeftProductsError
    {
      get => _leftProductsError;
      set
      {
        _leftProductsError = value;
        OnPropertyChanged("LeftProductsError");
      }
    }

    public string RightProductsError
    {
      get => _rightProductsError;
      set
      {
        _rightProductsError = value;
        OnPropertyChanged("RightProductsError");
      }
    }

    public bool Expanded
    {
      get => _expanded;
      set
      {
        _expanded = value;
        OnPropertyChanged("Expanded");
      }
    }

    /// <summary>
    /// Setting the filter refreshes AvailableProducts so ProductFilter runs again for every item,
    /// then tells the view whether to expand or collapse its groups.
    /// </summary>
    public string FilterString
    {
      get { return _filterString; }
      set
      {
        var oldValue = _filterString;
        _filterString = value;

        OnPropertyChanged("FilterString");
        AvailableProducts.Refresh();
        ExpandItemsOnSearch(_filterString, oldValue);
      }
    }

    /// <summary>
    /// Callback supplied by the view; ExpandItemsOnSearch calls it with two flags derived from the
    /// old and new filter text.
    /// </summary>
    public Action<bool, bool> ExpandCollapseAvailableProducts { get; set; }

    /// <summary>
    /// Turns a filter change into a call of ExpandCollapseAvailableProducts. Empty to text passes
    /// (true, true), text to empty passes (false, true), and text to other text passes (true,
    /// false). Empty to empty makes no call, and whitespace-only text counts as empty. Nothing
    /// happens when no callback is attached.
    /// </summary>
    private void ExpandItemsOnSearch(string newSearch, string oldSearch)
    {
      if (ExpandCollapseAvailableProducts != null)
      {
        var newHasVal = !string.IsNullOrWhiteSpace(newSearch);
        var oldHasVal = !string.IsNullOrWhiteSpace(oldSearch);

        var expand = newHasVal && !oldHasVal;
        var collapse = !newHasVal && oldHasVal;
        var same = newHasVal && oldHasVal;

        if (collapse)
        {
          ExpandCollapseAvailableProducts(false, true);
        }
        else if (expand)
        {
          ExpandCollapseAvailableProducts(true, true);
        }
        else if (same)
        {
          ExpandCollapseAvailableProducts(true, false);
        }
      }
    }

    /// <summary>
    /// True while Initialize runs; the finally block clears it even when Initialize returns early
    /// or throws.
    /// </summary>
    public bool Initializing { get; internal set; }

    #endregion [ Public Properties ]


    #region [ Ctor ]
    /// <summary>
    /// Creates the view model.
    /// </summary>
    public SelectProductViewModel()
    {
      this.SelectedProducts = null;

      // Both commands are handed to every SelectedGraphProduct so each item can bind delete and
      // drop back to this view model.
      this.DeleteProductCommand = new DelegateCommand<SelectedGraphProduct>(this.DeleteProduct);
      this.DropProductCommand = new DelegateCommand<DropCommandParameterNew>(this.DropProduct, this.CanDropProduct);

      this.SelectedProducts = new System.Collections.Generic.List<SelectedGraphProduct>();
      this.LeftProducts = new ObservableCollection<SelectedGraphProduct>();
      this.RightProducts = new ObservableCollection<SelectedGraphProduct>();
    }
    #endregion [ Ctor ]

    #region [ Singleton ]

    /// <summary>
    /// Singleton define.
    /// </summary>
    private static readonly Object StopLock = new Object();

    /// <summary>
    /// Singleton instance.
    /// </summary>
    private static volatile SelectProductViewModel _vm;

    /// <summary>
    /// Singleton prototype.
    /// </summary>
    public static SelectProductViewModel Instance
    {
      get
      {
        // Double-checked locking. The volatile field lets the outer null test skip the lock once
        // the instance exists, and the inner test keeps two threads from both constructing one.
        // The constructor stays public, so separate instances can still be made.
        if (_vm == null)
        {
          lock (StopLock)
          {
            if (_vm == null)
            {
              _vm = new SelectProductViewModel();
            }
          }
        }
        return _vm;
      }
    }
    #endregion [ Singleton ]



    #region [ Public API ]
    /// <summary>
    /// Rebuilds the whole panel from GraphManager.ActiveGraph. Without an active graph it only
    /// clears both column errors and returns, leaving the earlier lists in place.
    /// </summary>
    public void Initialize()
    {
      try
      {
        this.Initializing = true;
        this.LeftProductsError = string.Empty;
        this.RightProductsError = string.Empty;

        if (GraphManager.ActiveGraph == null)
        {
          return;
        }
        this._activeGraph = GraphManager.ActiveGraph;
        this.LoadAllProductsList();
        // Clearing the filter refreshes the view and, when text had been typed before, fires the
        // collapse callback.
        this.FilterString = string.Empty;

        bool caseStreamPresent = false;
        bool allStreamPresent = false;
        // Normalizes pseudo entries already in the case list. Each gets the pseudo group label
        // when none is set, Ratio type, no cumulative plotting and ReportStream -1. The two flags
        // record which ones exist so they are not added a second time below.
        for (int i = 0; i < this.AllProducts.Count; i++)
        {
          if (this.AllProducts[i].CorpProductId == CaseProductId)
          {
            if (string.IsNullOrEmpty(this.AllProducts[i].GroupLabel))
            {
              this.AllProducts[i].GroupLabel = ProductGroupCaseAll;
            }
            this.AllProducts[i].IsCumProduct = false;
            this.AllProducts[i].ProductType = Common.Product_TypesEnum.Ratio;
            this.AllProducts[i].ReportStream = -1;
            this.AllProducts[i].InPhase = true;
            caseStreamPresent = true;
          }

          if (this.AllProducts[i].CorpProductId == CaseAndAllProductId)
          {
            if (string.IsNullOrEmpty(this.AllProducts[i].GroupLabel))
            {
              this.AllProducts[i].GroupLabel = ProductGroupCaseAll;
            }
            this.AllProducts[i].IsCumProduct = false;
            this.AllProducts[i].ProductType = Common.Product_TypesEnum.Ratio;
            this.AllProducts[i].ReportStream = -1;
            allStreamPresent = true;
          }
        }

        if (ShowCaseAndAllProducts)
        {
          if (caseStreamPresent == false)
          {
            var prod = new GraphProdListItem
            {
              CorpProductId = CaseProductId,
              IsCumProduct = false,
              ProductColor = new System.Windows.Media.Color { A = 255, B = 0, G = 0, R = 0 },
              ProductLabel = ProductLabelAll,
              InPhase = true,
              ProductType = Common.Product_TypesEnum.Ratio,
              ReportStream = -1,
              UniqueId = 0,
              GroupLabel = ProductGroupCaseAll
            };
            this.AllProducts.Add(prod);
          }

          if (allStreamPresent == false)
          {
            var prod = new GraphProdListItem
            {
              CorpProductId = CaseAndAllProductId,
              IsCumProduct = false,
              ProductColor = new System.Windows.Media.Color { A = 255, B = 0, G = 0, R = 0 },
              ProductLabel = ProductLabelCase,
              ProductType = Common.Product_TypesEnum.Ratio,
              ReportStream = -1,
              UniqueId = 0,
              GroupLabel = ProductGroupCaseAll
            };
            this.AllProducts.Add(prod);
          }
        }

        // DeferRefresh suspends view refreshes until disposal, so assigning Filter produces a
        // single refresh when the using block ends.
        using (this.AllProducts.CollectionView.DeferRefresh())
        {
          this.AllProducts.CollectionView.Filter = ProductFilter;
        }

        // Update the InPhase property for all products.
        try
        {
          // Marks products listed in the model phase data as in phase. This block only ever sets
          // true and never clears the flag. Any failure is logged and Initialize carries on.
          var modelPhaseData = GraphManager.CurrentCaseData.GetModelPhaseData();
          if (modelPhaseData != null && modelPhaseData.Products != null)
          {
            var phaseProducts = modelPhaseData.Products;
            foreach (var prod in this.AllProducts)
            {
              if (phaseProducts.Any(p => p.CorpProductId == prod.CorpProductId))
              {
                prod.InPhase = true;
              }
            }
          }
        }
        catch(Exception err)
        {
          LogCl.Instance.GraphLogError(err, true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
        }

        this.OnPropertyChanged("AvailableProducts");


        // Initialize the base stream label and the selected products collection.
        CorpStreamStruc cs;
        // Both values must be set before LoadSelectedProductsList, because GetStreamList, reached
        // through SetProductAdvancedSettings, reads them.
        GraphUtil.GetCorpStreamRecord(0, out cs);
        this._baseStreamLabel = cs.Label;
        this._caseAndAllStreamList = GraphUtil.GetAllStreamsExceptBaseAndVolume();

        this.LoadSelectedProductsList();
        // Duplicate flags depend on the whole list, so they are computed once all entries exist.
        // Raising PropertyChanged with an empty name then tells WPF bindings that every property
        // may have changed.
        this.DuplicateCheckAll();
        this.OnPropertyChanged(string.Empty);

        this.SetUpRelatedCaseAndQualifierCheckboxEnabledStates();
      }
      finally
      {
        this.Initializing = false;
      }
    }

    /// <summary>
    /// The scenario qualifier tree is disabled only while the linked-data checkbox is both enabled
    /// and checked; any other combination enables it.
    /// </summary>
    private void SetUpRelatedCaseAndQualifierCheckboxEnabledStates()
    {
      if (LinkedDataViewModel.Instance.LinkedDataCheckboxEnabled &&
        LinkedDataViewModel.Instance.LinkedDataCheckboxChecked)
      {
        ScenarioTreeViewModel.Instance.ScenarioQualifierTreeIsEnabled = false;
      }
      else
      {
        ScenarioTreeViewModel.Instance.ScenarioQualifierTreeIsEnabled = true;
      }
    }

    /// <summary>
    /// View filter for AvailableProducts. Objects that are not GraphProdListItem are hidden, and an
    /// empty or null filter shows everything. Otherwise a product shows when its ProductLabel or
    /// GroupLabel contains the filter text, compared by upper-casing both sides; for example,
    /// filter "gas" matches the label "Sales Gas".
    /// </summary>
    private bool ProductFilter(object item)
    {
      var prod = item as GraphProdListItem;
      if (prod == null)
      {
        return false;
      }
      if (string.IsNullOrEmpty(this.FilterString))
      {
        return true;
      }

      if (prod.ProductLabel.ToUpper().Contains(this.FilterString.ToUpper()))
      {
        return true;
      }

      if (prod.GroupLabel.ToUpper().Contains(this.FilterString.ToUpper()))
      {
        return true;
      }

      return false;
    }

    protected bool LoadingProducts { get; set; }

    /// <summary>
    /// Initializes the selected products collection.
    /// </summary>
    private void LoadSelectedProductsList()
    {
      // Handlers are removed from the old entries before clearing, so later changes to those
      // objects no longer trigger DuplicateCheckAll here.
      this.LoadingProducts = true;
      foreach (var sp in this.SelectedProducts)
      {
        sp.PropertyChanged -= this.OnSelectedProductPropertyChanged;
      }
      this.SelectedProducts.Clear();
      foreach (var prod in this._activeGraph.Products)
      {
        // Normalized products are locked: the stream, interest, delete and cumulative controls are
        // all disabled for them below, and their delete tooltip says why.
        bool normProd = GraphUtil.IsNormalizedProduct(prod.ProductId, prod.PlotCum, prod.StreamInterest, prod.StreamId, prod.StreamCategoryId);

        // Entries built from existing graph products start as Clean, while entries created by
        // AddProduct start as Insert.
        SelectedGraphProduct selProd = new SelectedGraphProduct(prod)
        {
          Dirty = RecordStatus.Clean,
          ProductOrder = prod.ProductOrder,
          TitlePosition = prod.TitlePosition,
          CorpProductId = prod.ProductId,
          CompletionId = prod.CompletionId,
          TypeOf = prod.ProductType,
          CanHaveCompletions = prod.ProductDataType == GraphProdTypeEnum.MonthlySched,
          StreamId = prod.StreamId,
          StreamInterest = prod.StreamInterest,
          GraphProductId = prod.GraphProductId,
          StreamCategoryId = prod.StreamCategoryId,
          PlotCum = prod.PlotCum,
          PlotMethod = prod.PlotMethod,
          MinY = prod.MinY,
          MaxY = prod.MaxY,
          InPhase = !prod.NotInPhaseConfiguration,
          DropProductCommand = this.DropProductCommand,
          DeleteProductCommand = this.DeleteProductCommand
        };

        // The CaseProductId entry counts as in phase regardless of the stored configuration flag.
        if (prod.ProductId == CaseProductId)
        {
          selProd.InPhase = true;
        }

        this.SetProductAdvancedSettings(ref selProd, false);

        selProd.DeleteProductToolTip = this.GetDeleteProductToolTip(normProd, prod.Label);

        selProd.StreamEnabled = !normProd;
        selProd.InterestListEnabled = !normProd;
        selProd.DeleteProductEnabled = !normProd;
        selProd.IsCumable = !normProd && GraphUtil.IsCumable(prod.ProductType, prod.StreamId, prod.StreamCategoryId);
        this.SelectedProducts.Add(selProd);

        selProd.PropertyChanged += this.OnSelectedProductPropertyChanged;
      }

      // Runs only after every entry is added because it needs the full count of left-positioned
      // products.
      this.ValidateLoadedProductPositions();
      this.LoadingProducts = false;
    }

    /// <summary>
    /// Normalized products get a tooltip built from a resource template, with %1 replaced by the
    /// trimmed product label and %2 by the active graph's trimmed label. Other products get the
    /// standard delete tooltip.
    /// </summary>
    private string GetDeleteProductToolTip(bool isNomalizedProduct, string prodLabel)
    {
      if (isNomalizedProduct)
      {
        return UIResources.NormalizedCannotDeleteToolTip
          .Replace("%1", prodLabel.SafeTrim())
          .Replace("%2", GraphManager.ActiveGraph.Label.SafeTrim());
      }
      else
      {
        return UIResources.ModelEditorDeleteProductToolTip;
      }
    }

    /// <summary>
    /// Reruns the duplicate check for all entries only when a field used by IsProductDuplicate's
    /// comparison changes; other property changes are ignored.
    /// </summary>
    private void OnSelectedProductPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "PlotCum" ||
         e.PropertyName == "CompletionId" ||
         e.PropertyName == "StreamId" ||
         e.PropertyName == "StreamInterest" ||
         e.PropertyName == "SelectedStream")
      {
        this.DuplicateCheckAll();
      }
    }

    /// <summary>
    /// Fills the per-entry choice lists and picks valid selections: the completions for the
    /// product, the fixed interest list, and a stream list from GetStreamList. Passing
    /// isCaseProduct as true skips resetting a completion that no longer exists.
    /// </summary>
    private void SetProductAdvancedSettings(ref SelectedGraphProduct prod, bool isCaseProduct)
    {
      prod.CompletionList = this.GetCompletionsList(prod.CorpProductId);
      // Only Cash products can choose a completion; this overrides whatever CanHaveCompletions the
      // caller set.
      if (prod.TypeOf == Common.Product_TypesEnum.Cash)
      {
        prod.CanHaveCompletions = true;
      }
      else
      {
        prod.CanHaveCompletions = false;
      }

      prod.InterestList = GetInterestList();

      // Don't bother checking on case product because there is only one completion.
      if (!isCaseProduct)
      {
        // Check the current completion id against the list of completions and 
        // reset if the completion no longer exists (i.e. it has been deleted).
        var currentCompletion = prod.CompletionId;
        // Example: with completions 4 and 9 available and a stored CompletionId of 6, the entry
        // switches to 4, the first in the list.
        if (prod.CanHaveCompletions && 
          (prod.CompletionList.Count > 0) &&
          (prod.CompletionList.All(c => c.CompletionId != currentCompletion)))
        {
          prod.CompletionId = prod.CompletionList[0].CompletionId;
        }
      }

      prod.StreamList = this.GetStreamList(prod);

      // Stream selection has three cases, decided by sign. A negative stream with a category means
      // a category-wide choice, and both negative means the catch-all row with category -1 and Id
      // -1. Any other combination looks up the exact stream Id.
      var stId = prod.StreamId;
      var categoryId = prod.StreamCategoryId;

      var category = CorpStreamCategoryClass.CorpStreamCategoryClassInstance
        .getAll().FirstOrDefault(c => c.StreamCategoryId == categoryId);

      if (stId < 0 && categoryId >= 0)
      {
        if (category != null)
        {
          // Stream lists are sorted by category and then Id, so a category header row with Id -1
          // comes first within its category and is the one usually picked here. If no category
          // record matches, SelectedStream is left as it was.
          var dfltStream = prod.StreamList.FirstOrDefault(c => c.StreamCategory == category.StreamCategoryId);
          if (dfltStream != null)
          {
            prod.SelectedStream = dfltStream;
          }
          else
          {
            prod.SelectedStream = prod.StreamList.First();
          }
        }
      }
      else if (stId < 0 && categoryId < 0)
      {
        var dfltStream = prod.StreamList.FirstOrDefault(c => c.StreamCategory == -1 && c.Id == -1);
        if (dfltStream != null)
        {
          prod.SelectedStream = dfltStream;
        }
        else
        {
          prod.SelectedStream = prod.StreamList.First();
        }
      }
      else
      {
        // A stream missing from the list falls back to the first row; an empty list leaves
        // SelectedStream null.
        var st = prod.StreamList.FirstOrDefault(s => s.Id == stId);
        if (st == null &&
          prod.StreamList != null && 
          prod.StreamList.Any())
        {
          st = prod.StreamList.First();
        }

        prod.SelectedStream = st;
      }
      
      // Set interest list and gross/net toggle
      // Set to false for volume streams and their categories
      if (GraphUtil.IsSpecialStream(prod.StreamId, prod.StreamCategoryId))
      {
        // Special streams enable the interest choice only when SupportsInterest allows it for that
        // stream id; all other streams enable it.
        prod.InterestListEnabled = ProductsUtil.SpecialStreams.SupportsInterest(prod.StreamId);
      }
      else
      {
        prod.InterestListEnabled = true;
      }
    }

    /// <summary>
    /// A drop is refused when data or target is missing, when the active graph has a model applied,
    /// or when the data is neither a SelectedGraphProduct nor a non-empty IList&lt;object&gt;.
    /// </summary>
    private bool CanDropProduct(DropCommandParameterNew parameter)
    {
      if (parameter == null ||
        parameter.Data == null ||
        parameter.TargetObject == null)
      {
        return false;
      }

      if (GraphManager.ActiveGraph != null && 
        GraphManager.ActiveGraph.IsModelApplied)
      {
        return false;
      }

      object newProduct = null;
      if (parameter.Data is SelectedGraphProduct selectedGraphProduct)
      {
        newProduct = selectedGraphProduct;
      }
      else if (parameter.Data is IList<object> products)
      {
        if (products.Any())
        {
          newProduct = products.First();
        }
      }

      if (newProduct == null)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Handles two kinds of drop. A list of GraphProdListItem from the available list adds new
    /// entries, and a SelectedGraphProduct dragged within or between the columns is moved. A
    /// SelectedGraphProduct target becomes the item the dropped product is inserted before.
    /// </summary>
    private void DropProduct(DropCommandParameterNew parameter)
    {
      if (parameter == null ||
        parameter.Data == null ||
        parameter.TargetObject == null)
      {
        return;
      }

      // Left is the default. Right is chosen when the target item sits in RightProducts, or when
      // the element passed as Arguments has a Name beginning with "Right".
      TitlePositionEnum positionToInsert = TitlePositionEnum.Left;

      // Make sure the position is set right. Can also check to see if target object belongs to the RightProducts collection.
      if (parameter.TargetObject is SelectedGraphProduct &&
        this.RightProducts.Contains(parameter.TargetObject))
      {
        positionToInsert = TitlePositionEnum.Right;
      }
      else if (parameter.Arguments is System.Windows.FrameworkElement &&
        ((System.Windows.FrameworkElement)parameter.Arguments).Name.StartsWith("Right"))
      {
        positionToInsert = TitlePositionEnum.Right;
      }

      if (parameter.Data is SelectedGraphProduct prod)
      {
        try
        {
          // Dropping an item onto itself does nothing.
          if (prod == parameter.TargetObject)
          {
            return;
          }
          this.ReorderProduct(prod, positionToInsert, parameter.TargetObject as SelectedGraphProduct);
        }
        catch (Exception err)
        {
          LogCl.Instance.GraphLogError(err, true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
        }
      }
      // Add
      else if (parameter.Data is IList<object> products)
      {
        // Each dropped item is handled in its own try block, so a failure on one is logged and the
        // remaining items are still processed.
        foreach (var p in products)
        {
          try
          {
            if (p == parameter.TargetObject)
            {
              continue;
            }

            if (p is GraphProdListItem product)
            {
              this.AddProduct(product, positionToInsert, parameter.TargetObject as SelectedGraphProduct);
            }
            else if (p is SelectedGraphProduct selProd)
            {
              this.ReorderProduct(selProd, positionToInsert, parameter.TargetObject as SelectedGraphProduct);
            }
          }
          catch (Exception err)
          {
            LogCl.Instance.GraphLogError(err, true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
          }
        }
      }
    }

    /// <summary>
    /// Saving requires that no entry is flagged duplicate and that no column holds more than three
    /// products. It reads the stored IsDuplicate flags rather than rechecking them.
    /// </summary>
    public bool CanSaveChanges()
    {
      return
        !this.HasDuplicateSelectedProducts() && 
        string.IsNullOrEmpty(this.LeftProductsError) && 
        string.IsNullOrEmpty(this.RightProductsError);
    }

    /// <summary>
    /// A true result from Save, meaning the graph changed, maps to RebuildGraph; false maps to
    /// SaveSuccessful.
    /// </summary>
    public GraphPropertyViewModelSaveFlag SaveChanges()
    {
      if (this.Save())
      {
        return GraphPropertyViewModelSaveFlag.RebuildGraph;
      }

      return GraphPropertyViewModelSaveFlag.SaveSuccessful;
    }

    /// <summary>
    /// Removal rebuilds both columns from SelectedProducts, renumbers ProductOrder and recomputes
    /// column errors. It then reruns the duplicate check, since the removed entry may have been the
    /// only partner of another flagged entry.
    /// </summary>
    public void DeleteProduct(SelectedGraphProduct product)
    {
      if (product == null)
      {
        return;
      }

      product.PropertyChanged -= this.OnSelectedProductPropertyChanged;
      this.SelectedProducts.Remove(product);

      this.ApplyProductPositionOrder();
      this.ValidateProductPosition();
      this.DuplicateCheckAll();
    }

    /// <summary>
    /// Removes the first entry matching the graph product on product id, stream, interest,
    /// completion and cumulative flag, with the same follow-up steps as DeleteProduct. Returns
    /// false for null input or when nothing matches.
    /// </summary>
    public bool RemoveGraphProduct(GraphProductViewModel product)
    {
      if (product == null)
      {
        return false;
      }

      // Remove SelectedGraphProduct
      var removeProduct = this.SelectedProducts.FirstOrDefault
        (p => p.CorpProductId == product.ProductId &&
              p.StreamId == product.StreamId &&
              p.StreamInterest == product.StreamInterest &&
              p.CompletionId == product.CompletionId &&
              p.PlotCum == product.PlotCum);

      if (removeProduct == null)
      {
        return false;
      }

      removeProduct.PropertyChanged -= this.OnSelectedProductPropertyChanged;
      this.SelectedProducts.Remove(removeProduct);

      this.ApplyProductPositionOrder();
      this.ValidateProductPosition();
      this.DuplicateCheckAll();

      return true;
    }

    /// <summary>
    /// Builds the stream choices for one entry in one of four ways, and each call returns a new
    /// collection. CaseAndAllProductId gets a deduplicated copy of _caseAndAllStreamList, and
    /// CaseProductId gets a category tree. A product whose type has no streams, or whose case has
    /// none for it, gets a full grouped list. Any other product gets its own case streams plus
    /// special streams and category rows.
    /// </summary>
    private SortableObservableCollection<StreamListStruc> GetStreamList(SelectedGraphProduct selProd)
    {
      var retVal = new SortableObservableCollection<StreamListStruc>();

      if (selProd.CorpProductId == CaseAndAllProductId)
      {
        // Keeps the first row for each label; later rows whose label is already present are
        // skipped.
        for (var i = 0; i < this._caseAndAllStreamList.Count; i++)
        {
          var s = this._caseAndAllStreamList[i];
          if (retVal.All(a => a.Label != s.Label))
          {
            retVal.Add(s);
          }
        }

        return retVal;
      }

      System.Collections.Generic.List<CaseProductStreamStruc> caseStreamsForProduct = null;
      // Case streams are looked up only for non-negative product ids. Otherwise, or when case data
      // is missing, an empty list is used, and that sends the product to the full grouped list
      // below.
      if (selProd.CorpProductId > -1)
      {
        var cd = this._activeGraph.CaseData.GetCurrentCaseClassData();
        if (cd != null && cd.CaseProductStreamList != null)
        {
          caseStreamsForProduct = cd.CaseProductStreamList.FindAll(cpsc => cpsc.CorpProductId == selProd.CorpProductId);
        }
      }
      if (caseStreamsForProduct == null)
      {
        caseStreamsForProduct = new System.Collections.Generic.List<CaseProductStreamStruc>(1);
      }

      var categories = CorpStreamCategoryClass.CorpStreamCategoryClassInstance.getAll();

      // All products has a custom streams list because there's no way to specify a section of a report.
      if (selProd.CorpProductId == CaseProductId)
      {
        foreach (var category in categories)
        {
          var s = new StreamListStruc
          {
            Id = -1,
            Label = category.Label,
            StreamCategory = category.StreamCategoryId
          };
          // Exclude base and price stream categories
          if (s.StreamCategory != 0 &&
              s.StreamCategory != 1)
          {
            // Each kept category contributes a header row with Id -1 followed by its streams;
            // streams with positive ids are indented by two spaces.
            retVal.Add(s);
            foreach (var stream in category.Streams)
            {
              s = new StreamListStruc
              {
                Id = stream.StreamId,
                Label = stream.Label,
                StreamCategory = stream.StreamCategoryId
              };
              if (s.Id > 0)
              {
                s.Label = "  " + s.Label;
              }
              retVal.Add(s);
            }
          }
        }

        // Order by category first; need the category listed before other streams
        if (retVal.Any())
        {
          // Sorting by category then Id places each header row before its streams; for example,
          // category 3 with streams 12 and 9 becomes header, 9, 12.
          retVal = new SortableObservableCollection<StreamListStruc>(retVal.OrderBy(s => s.StreamCategory).ThenBy(t => t.Id));
        }
      }
      else if (!ProductSupportsStreams(selProd.TypeOf) || caseStreamsForProduct.Count <= 0)
      {
        // SortOrder groups the rows. The first separator (Id -2) gets 0, the base stream 1, the
        // second separator (Id 999) 2, and every special, category and corp stream row 3. The
        // final sort therefore keeps the groups in that order and orders the last group by
        // category and then Id.
        int sortOrder = 0;
        var streamSeparator = new StreamListStruc
        {
          Id = -2,
          Label = "-",
          StreamCategory = -1,
          SeparatorName = "Case Streams",
          SortOrder = sortOrder
        };
        retVal.Add(streamSeparator);

        // Case Streams next
        ++sortOrder;

        // Setup the base stream
        if (retVal.All(s => s.Label != _baseStreamLabel))
        {
          var sa = new StreamListStruc
          {
            Id = 0,
            Label = _baseStreamLabel.SafeTrim(),
            StreamCategory = 0,
            SortOrder = sortOrder
          };
          retVal.Add(sa);
          ++sortOrder;
        }

        streamSeparator = new StreamListStruc
        {
          Id = 999,
          Label = "-",
          StreamCategory = 0,
          SeparatorName = "Other Streams",
          SortOrder = sortOrder
        };
        retVal.Add(streamSeparator);
        ++sortOrder;

        // Special Streams next
        foreach (var special in ProductsUtil.SpecialStreams.SpecialStreamsList)
        {
          var s = new StreamListStruc
          {
            Id = special.streamId,
            Label = special.streamName.SafeTrim(),
            StreamCategory = -1,
            SortOrder = sortOrder
          };
          s.Label = "  " + s.Label;
          retVal.Add(s);
        }

        if (categories != null)
        {
          // Category wide streams next
          foreach (var category in categories)
          {
            var s = new StreamListStruc
            {
              Id = -1,
              Label = category.Label.SafeTrim() + " Cat.",
              StreamCategory = category.StreamCategoryId,
              SortOrder = sortOrder
            };
            // Don't include the base stream category since the base stream is always listed.
            if (s.StreamCategory != 0)
            {
              retVal.Add(s);
            }
          }
        }


        // All streams
        var corpStreams = CorpStreamClass.CorpStreamClassInstance.getAll();
        if (corpStreams != null)
        {
          for (var i = 0; i < corpStreams.Count; i++)
          {
            var cs = corpStreams[i];
            // Stream 0 is skipped because the base stream already has its own row above.
            if (cs.StreamId == 0)
            {
              continue;
            }
            var s = new StreamListStruc
            {
              Id = cs.StreamId,
              Label = cs.Label.SafeTrim(),
              StreamCategory = cs.StreamCategoryId,
              SortOrder = sortOrder
            };
            if (cs.StreamId > 0)
            {
              s.Label = "  " + s.Label;
            }
            retVal.Add(s);
          }
        }

        // Order by category first; need the category listed before the streams
        if (retVal.Any())
        {
          retVal = new SortableObservableCollection<StreamListStruc>(retVal.OrderBy(s => s.SortOrder).ThenBy(t => t.StreamCategory).ThenBy(u => u.Id));
        }
      }
      else
      {
        // Product specific
        if (retVal.All(s => s.Label != this._baseStreamLabel))
        {
          CorpStreamStruc cs;
          GraphUtil.GetCorpStreamRecord(0, out cs);
          var sa = new StreamListStruc
          {
            Id = 0,
            Label = this._baseStreamLabel,
            StreamCategory = 0
          };
          retVal.Add(sa);
        }

        // Adds the case's streams for this product, taking the category from StreamType and
        // skipping any whose label is already present; positive ids are indented.
        foreach (var cpsc in caseStreamsForProduct)
        {
          if (retVal.All(s => s.Label != cpsc.StreamLabel))
          {
            var st = new StreamListStruc
            {
              Id = cpsc.CorpStreamId,
              Label = cpsc.StreamLabel,
              StreamCategory = cpsc.StreamType
            };
            if (st.Id > 0)
            {
              st.Label = "  " + st.Label;
            }
            retVal.Add(st);
          }
        }

        // Add special streams and the last specified in the catch all category
        var specialStreamCategories = retVal.Select(s => s.StreamCategory).ToList();
        // A special stream is offered only when it is valid for the categories collected so far
        // and its name is not yet present. This loop must therefore run after the case streams are
        // added.
        foreach (var stream in ProductsUtil.SpecialStreams.SpecialStreamsList)
        {
          if (stream.IsStreamValidForProduct(specialStreamCategories) &&
            retVal.All(s => s.Label != stream.streamName))
          {
            var st = new StreamListStruc
            {
              Id = stream.streamId,
              Label = stream.streamName,
              StreamCategory = -1
            };
            retVal.Add(st);
          }
        }

        // Category-wide rows (Id -1) follow, excluding categories 0 and 1; the final sort by
        // category and Id puts each one before the streams of its category.
        foreach (var category in categories)
        {
          var s = new StreamListStruc
          {
            Id = -1,
            Label = category.Label.SafeTrim() + " Cat.",
            StreamCategory = category.StreamCategoryId
          };
          // Don't include the base and price stream categories.
          if (s.StreamCategory != 0 &&
            s.StreamCategory != 1)
          {
            retVal.Add(s);
          }
        }

        // Order by category first; need the category listed before the streams
        if (retVal.Any())
        {
          retVal = new SortableObservableCollection<StreamListStruc>(retVal.OrderBy(s => s.StreamCategory).ThenBy(t => t.Id));
        }
      }

      return retVal;
    }

    /// <summary>
    /// Scalar, Ratio and Cash products have no product-specific stream list, so GetStreamList gives
    /// them the full grouped list.
    /// </summary>
    private bool ProductSupportsStreams(Common.Product_TypesEnum typeOf)
    {
      return (typeOf != Common.Product_TypesEnum.Scalar &&
        typeOf != Common.Product_TypesEnum.Ratio &&
        typeOf != Common.Product_TypesEnum.Cash);
    }

    /// <summary>
    /// Reports the ProductError of the first entry that has one; column-size errors are not part of
    /// this check.
    /// </summary>
    public bool TabHasError(out string error)
    {
      error = string.Empty;
      bool hasError = false;

      if (this.SelectedProducts == null)
      {
        return hasError;
      }

      foreach (var r in this.SelectedProducts)
      {
        if (!string.IsNullOrEmpty(r.ProductError))
        {
          hasError = true;
          error = r.ProductError;
          break;
        }
      }

      return hasError;
    }

    public void ReloadProductList()
    {
    }

    /// <summary>
    /// Recomputes IsDuplicate for every entry and returns whether any is flagged. Every pair is
    /// compared in both directions, so both members of a clashing pair get flagged, and the work
    /// grows with the square of the entry count.
    /// </summary>
    private bool DuplicateCheckAll()
    {
      bool result = false;

      foreach (var r in this.SelectedProducts)
      {
        if (this.DuplicateCheck(r))
        {
          result = true;
        }
      }

      return result;
    }

    /// <summary>
    /// Scans the whole list instead of stopping at the first match, and compares by reference so an
    /// entry is never its own duplicate.
    /// </summary>
    private bool DuplicateCheck(SelectedGraphProduct prod)
    {
      bool result = false;
      foreach (var p in this.SelectedProducts)
      {
        if (p != prod && IsProductDuplicate(prod, p))
        {
          result = true;
        }
      }
      prod.IsDuplicate = result;

      return result;
    }

    /// <summary>
    /// Two entries clash only when both product ids are non-negative, they share product,
    /// completion, interest and cumulative flag, and they resolve to the same stream kind with the
    /// same target. That target is the same category for category rows and the same stream id for
    /// stream rows; Price and Base rows always match.
    /// </summary>
    private static bool IsProductDuplicate(SelectedGraphProduct prod1, SelectedGraphProduct prod2)
    {
      if (prod1.CorpProductId <= -1 || prod2.CorpProductId <= -1)
      {
        return false;
      }

      // Duplicate product candidate - check stream category & stream
      if (prod1.CorpProductId == prod2.CorpProductId &&
        prod1.CompletionId == prod2.CompletionId &&
        prod1.StreamInterest == prod2.StreamInterest &&
        prod1.PlotCum == prod2.PlotCum)
      {
        var c1 = GetStreamCatType(prod1);
        var c2 = GetStreamCatType(prod2);
        // An unclassifiable stream is logged. If both sides are None, the kinds are equal but no
        // switch case applies, so the pair is not a duplicate.
        if (c1 == StreamCatTypeEnum.None || c2 == StreamCatTypeEnum.None)
        {
          LogCl.Instance.DbgError(LogSubsysEnum.Graphics, "SelectProductViewModel.IsProductDuplicate", "Cannot find Stream or Category");
        }

        if (c1 == c2)
        {
          switch (c1)
          {
            case StreamCatTypeEnum.Category:
              {
                if (prod1.StreamCategoryId == prod2.StreamCategoryId)
                {
                  return true;
                }
                break;
              }
            case StreamCatTypeEnum.Stream:
              {
                if (prod1.StreamId == prod2.StreamId)
                {
                  return true;
                }
                break;
              }
            case StreamCatTypeEnum.Price:
            case StreamCatTypeEnum.Base:
              {
                return true;
              }
          }
        }
      }
      return false;
    }

    private enum StreamCatTypeEnum
    {
      None = -1,
      Category = 0,
      Stream = 1,
      Price = 2,
      Base = 3,
    }

    /// <summary>
    /// Classifies by the signs of category and stream id, checked in this order. Both negative
    /// gives Price, both non-negative gives Stream, a negative category with stream 0 gives Base,
    /// and a non-negative category with a negative stream gives Category. A negative category with
    /// a positive stream, such as category -1 and stream 5, gives None.
    /// </summary>
    private static StreamCatTypeEnum GetStreamCatType(SelectedGraphProduct prod)
    {
      StreamCatTypeEnum retVal = StreamCatTypeEnum.None;
      if (prod.StreamCategoryId < 0 &&
          prod.StreamId < 0)
      {
        retVal = StreamCatTypeEnum.Price;
      }
      else if (prod.StreamCategoryId >= 0 &&
        prod.StreamId >= 0)
      {
        retVal = StreamCatTypeEnum.Stream;
      }
      else if (prod.StreamCategoryId < 0 &&
        prod.StreamId == 0)
      {
        retVal = StreamCatTypeEnum.Base;
      }
      else if (prod.StreamCategoryId >= 0 &&
        prod.StreamId < 0)
      {
        retVal = StreamCatTypeEnum.Category;
      }

      return retVal;
    }

    /// <summary>
    /// Returns false without saving when duplicates exist. Otherwise it deletes graph products that
    /// no entry refers to and saves each entry. If anything changed, it reloads the active graph's
    /// products and chart products and returns true.
    /// </summary>
    public bool Save()
    {
      if (this.DuplicateCheckAll())
      {
        return false;
      }

      // Remove deleted graph products.
      var deletedProducts = new System.Collections.Generic.List<GraphProductViewModel>();
      foreach (var prod in this._activeGraph.Products)
      {
        if (!this.SelectedProducts.Any(p => p.GraphProduct == prod))
        {
          deletedProducts.Add(prod);
        }
      }
      bool graphUpdated = deletedProducts.Any();

      foreach (var prod in deletedProducts)
      {
        prod.Delete();
      }

      // Add new/update existing graph products.
      if (this.SelectedProducts.Any())
      {
        // New entries get ids below every current GraphProductId: ctr starts at the minimum and
        // drops by one before each new entry. For example, with a minimum of 3 and two new
        // entries, they receive 2 and then 1, while existing entries are passed the current ctr
        // unchanged.
        var ctr = this.SelectedProducts.Min(p => p.GraphProductId);

        foreach (var selProd in this.SelectedProducts)
        {
          if (selProd.IsNew)
          {
            ctr--;
          }

          var updated = selProd.Save(ctr, this._activeGraph.GraphData);
          if (updated)
          {
            graphUpdated = true;

            // Update any other graphs with same data that this graph has.
            foreach (var g in GraphManager.Graphs)
            {
              // Other graphs holding a product whose ProductId equals this entry's GraphProductId
              // are marked dirty.
              if (g.Products.Any(p => p.ProductId == selProd.GraphProductId))
              {
                g.MakeDirty();
              }
            }
          }
        }
      }

      if (graphUpdated)
      {
        this._activeGraph.LoadProducts(true);
        this._activeGraph.InitializeChartProducts();
      }

      return graphUpdated;
    }

    /// <summary>
    /// Decides whether a completion appears in the list of the entry at index productOrder in
    /// SelectedProducts; an index past the end, or an entry that cannot have completions, shows
    /// none. The entry's own completion always shows, while one used by another entry with the same
    /// product among the first six is hidden. Example: entries 0 and 1 are both product 5, with
    /// completions 2 and 3. For entry 1, completion 2 is hidden, while 3 and all others show.
    /// </summary>
    private bool CustomCompletionFilter(CompletionsListItem item, int productOrder)
    {
      // Only show completions for oil dollars, otherwise don't show any of the choices.
      if (productOrder >= this.SelectedProducts.Count || !this.SelectedProducts[productOrder].CanHaveCompletions)
      {
        return false;
      }

      // This loop assumes 6 products max.
      for (int i = 0; i < 6 && i < this.SelectedProducts.Count; i++)
      {
        if (i == productOrder && item.CompletionId == this.SelectedProducts[i].CompletionId)
        {
          return true;
        }
        if (this.SelectedProducts[i].CorpProductId == this.SelectedProducts[productOrder].CorpProductId &&
            item.CompletionId == this.SelectedProducts[i].CompletionId)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// CustomCompletionFilter0 to CustomCompletionFilter5 are filter event handlers, one per list
    /// position, each passing its fixed index.
    /// </summary>
    public void CustomCompletionFilter0(object sender, FilterEventArgs e)
    {
      e.Accepted = this.CustomCompletionFilter((CompletionsListItem)e.Item, 0);
    }

    public void CustomCompletionFilter1(object sender, FilterEventArgs e)
    {
      e.Accepted = this.CustomCompletionFilter((CompletionsListItem)e.Item, 1);
    }

    public void CustomCompletionFilter2(object sender, FilterEventArgs e)
    {
      e.Accepted = this.CustomCompletionFilter((CompletionsListItem)e.Item, 2);
    }

    public void CustomCompletionFilter3(object sender, FilterEventArgs e)
    {
      e.Accepted = this.CustomCompletionFilter((CompletionsListItem)e.Item, 3);
    }

    public void CustomCompletionFilter4(object sender, FilterEventArgs e)
    {
      e.Accepted = this.CustomCompletionFilter((CompletionsListItem)e.Item, 4);
    }

    public void CustomCompletionFilter5(object sender, FilterEventArgs e)
    {
      e.Accepted = this.CustomCompletionFilter((CompletionsListItem)e.Item, 5);
    }

    public string GraphName
    {
      // Trimmed label of the active graph's data, or empty when there is no active graph or the
      // label is null or empty.
      get
      {
        if (GraphManager.ActiveGraph != null && !string.IsNullOrEmpty(GraphManager.ActiveGraph.GraphData.Label))
        {
          return GraphManager.ActiveGraph.GraphData.Label.Trim();
        }

        return string.Empty;
      }
    }

    /// <summary>
    /// Builds the completion list for product pCode from the current case, with list events turned
    /// off while it fills. Any exception is logged and the items gathered so far are returned.
    /// </summary>
    private SortableObservableCollection<CompletionsListItem> GetCompletionsList(int pCode)
    {
      var retVal = new phdBaseListCl<CompletionsListItem>
      {
        AddEventsOff = true,
        ChangeEventsOff = true,
        DeleteEventsOff = true
      };

      try
      {
        var cd = this._activeGraph.CaseData.GetCurrentCaseClassData();
        if (cd != null)
        {
          var completions = cd.Graph.GetCaseCompletions(pCode);
          if (completions != null)
          {
            foreach (var comp in completions)
            {
              retVal.Add(new CompletionsListItem
              {
                CompletionId = comp.CompletionId,
                CompletionLabel = comp.ZoneLabel,
                CompletionAbbr = comp.ZoneAbbr,
                HasHistory = comp.HasHistory
              });
            }
          }
        }
      }
      catch (Exception err)
      {
        LogCl.Instance.GraphLogError(err, true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
      }

      return (SortableObservableCollection<CompletionsListItem>)retVal;
    }

    /// <summary>
    /// Returns a new collection of the five interest choices, labelled from UI resources, on every
    /// call, so entries never share one list instance.
    /// </summary>
    public static SortableObservableCollection<InterestListStruc> GetInterestList()
    {
      return new SortableObservableCollection<InterestListStruc>
            { new InterestListStruc { Id = Stream_InterestEnum.Int_Gross, Label = PRIVARA.Resources.Properties.UIResources.StreamInterest_Gross},
              new InterestListStruc { Id = Stream_InterestEnum.Int_CoWI, Label = PRIVARA.Resources.Properties.UIResources.StreamInterest_WI},
              new InterestListStruc { Id = Stream_InterestEnum.Int_Net, Label = PRIVARA.Resources.Properties.UIResources.StreamInterest_Net},
              new InterestListStruc { Id = Stream_InterestEnum.Int_ORRI, Label = PRIVARA.Resources.Properties.UIResources.StreamInterest_ORRI},
              new InterestListStruc { Id = Stream_InterestEnum.Int_Ecl, Label = PRIVARA.Resources.Properties.UIResources.StreamInterest_ECL} };
    }

    /// <summary>
    /// Replaces AllProducts with the current case's product list; a null list leaves AllProducts
    /// empty.
    /// </summary>
    public void LoadAllProductsList()
    {
      this.AllProducts.Clear();

      var list = GraphManager.CurrentCaseData.AllProducts;
      if (list == null)
      {
        return;
      }
      foreach (var item in list)
      {
        this.AllProducts.Add(item);
      }
    }

    /// <summary>
    /// Matches on product, cumulative flag, stream, category and interest; completion is not
    /// compared. A ref parameter cannot be captured by a lambda, which is why a local copy is
    /// taken.
    /// </summary>
    public bool ProductIsSelected(ref ForecastProductViewModel forecastProduct)
    {
      var product = forecastProduct; // The lambda expression needs this.
      return this.SelectedProducts.Any(p => p.CorpProductId == product.ProductId &&
                                            p.PlotCum == product.PlotCum &&
                                            p.StreamId == product.StreamId &&
                                            p.StreamCategoryId == product.StreamCategoryId &&
                                            p.StreamInterest == product.StreamInterest);
    }

    /// <summary>
    /// Adds the AllProducts item matching a forecast product's id and type to the next free column.
    /// Returns false when an equal entry is already selected or when no such item exists.
    /// </summary>
    public bool AddProduct(ref ForecastProductViewModel forecastProduct)
    {
      var productId = forecastProduct.ProductId;
      var productType = forecastProduct.ProductType;
      if (ProductIsSelected(ref forecastProduct))
      {
        return false;
      }

      var prod = this.AllProducts.FirstOrDefault(p => p.CorpProductId == productId && p.ProductType == productType);
      if (prod == null)
      {
        return false;
      }

      this.AddProduct(prod);

      return true;
    }

    public void AddProduct(GraphProdListItem product)
    {
      // Places the product in the column chosen by NextPosition and appends it to the end of that
      // column.
      var position = this.NextPosition();
      this.AddProduct(product, position);
    }

    /// <summary>
    /// Adds product to either Left or Right title position.
    /// </summary>
    /// <param name="prod">Product info.</param>
    /// <param name="titlePosition">Position in report, Left or Right.</param>
    public void AddProduct(GraphProdListItem prod, TitlePositionEnum titlePosition, SelectedGraphProduct positionBeforeItem = null)
    {
      // Normalization is checked for a gross, non-cumulative row on stream 0 and category 0,
      // matching the defaults given to the new entry.
      bool normProd = GraphUtil.IsNormalizedProduct(prod.CorpProductId, false, Stream_InterestEnum.Int_Gross, 0, 0);

      // New entries are marked Insert and start on stream 0 with gross interest. ProductOrder here
      // is a placeholder that UpdateProductOrder overwrites at the end.
      SelectedGraphProduct selProd = new SelectedGraphProduct
      {
        CorpProductId = prod.CorpProductId,
        PlotCum = false,
        TypeOf = prod.ProductType,
        CanHaveCompletions = prod.ProductType == Common.Product_TypesEnum.Cash,
        StreamId = 0,
        StreamInterest = Stream_InterestEnum.Int_Gross,
        InPhase = prod.InPhase,
        TitlePosition = titlePosition,
        ProductOrder = this.SelectedProducts.Count,
        DropProductCommand = this.DropProductCommand,
        DeleteProductCommand = this.DeleteProductCommand,
        Dirty = RecordStatus.Insert
      };


      // Only CaseAndAllProductId is passed on as isCaseProduct, which skips the stale-completion
      // reset in SetProductAdvancedSettings. Both pseudo ids get stream 7, Ratio type, completion
      // 0 and no completions.
      bool isCaseProduct = false;
      if (selProd.CorpProductId == CaseAndAllProductId)
      {
        selProd.StreamId = 7;
        selProd.CanHaveCompletions = false;
        selProd.TypeOf = Common.Product_TypesEnum.Ratio;
        selProd.CompletionId = 0;
        isCaseProduct = true;
      }
      else if (selProd.CorpProductId == CaseProductId)
      {
        selProd.StreamId = 7;
        selProd.CanHaveCompletions = false;
        selProd.TypeOf = Common.Product_TypesEnum.Ratio;
        selProd.InPhase = true;
        selProd.CompletionId = 0;
      }

      this.SetProductAdvancedSettings(ref selProd, isCaseProduct);

      selProd.DeleteProductToolTip = this.GetDeleteProductToolTip(normProd, prod.ProductLabel);

      selProd.StreamEnabled = !normProd;
      selProd.InterestListEnabled = !normProd;
      selProd.DeleteProductEnabled = !normProd;
      selProd.IsCumable = !normProd && GraphUtil.IsCumable(prod.ProductType, 0, 0);
      this.SelectedProducts.Add(selProd);

      selProd.PropertyChanged += this.OnSelectedProductPropertyChanged;

      // Insert new product at correct position.
      var insertCollection = titlePosition == TitlePositionEnum.Right ? this.RightProducts : this.LeftProducts;

      // The new entry goes before positionBeforeItem when that item is in the target column;
      // otherwise it is appended.
      var insertPosition = positionBeforeItem != null ? insertCollection.IndexOf(positionBeforeItem) : -1;
      if (insertPosition > -1)
      {
        insertCollection.Insert(insertPosition, selProd);
      }
      else
      {
        insertCollection.Add(selProd);
      }

      this.ValidateProductPosition(selProd);
      this.DuplicateCheckAll();
      // An entry that duplicates another keeps its controls enabled, even for a normalized
      // product. That way its stream, interest or cumulative setting can be changed to resolve the
      // clash, or it can be deleted.
      if (selProd.IsDuplicate)
      {
        selProd.DeleteProductToolTip = UIResources.ModelEditorDeleteProductToolTip;
        selProd.StreamEnabled = true;
        selProd.InterestListEnabled = true;
        selProd.IsCumable = GraphUtil.IsCumable(prod.ProductType, 0, 0);
        selProd.DeleteProductEnabled = true;
      }

      this.UpdateProductOrder();
    }

    /// <summary>
    /// When more than three products are loaded and all are on the left, they are dealt out
    /// alternately by ProductOrder, starting on the left. Five such products end up left, right,
    /// left, right, left, giving three left and two right. In every other case the stored positions
    /// are kept.
    /// </summary>
    private void ValidateLoadedProductPositions()
    {
      var maxNum = 3;
      var numLeftProducts = this.SelectedProducts.Count(p => p.TitlePosition == TitlePositionEnum.Left);

      if (numLeftProducts > maxNum && numLeftProducts == this.SelectedProducts.Count)
      {
        TitlePositionEnum position = TitlePositionEnum.Left;
        foreach (var prod in this.SelectedProducts.OrderBy(p => p.ProductOrder))
        {
          prod.TitlePosition = position;
          position = position == TitlePositionEnum.Left ? TitlePositionEnum.Right : TitlePositionEnum.Left;
        }
      }

      this.ApplyProductPositionOrder();
    }

    /// <summary>
    /// Rebuilds both columns from SelectedProducts, each sorted by ProductOrder, then renumbers so
    /// the orders are contiguous.
    /// </summary>
    private void ApplyProductPositionOrder()
    {
      this.LeftProducts.Clear();
      foreach (var p in this.SelectedProducts.Where(p => p.TitlePosition == TitlePositionEnum.Left).OrderBy(p => p.ProductOrder))
      {
        var z = p.ProductLabel;
        this.LeftProducts.Add(p);
      }

      this.RightProducts.Clear();
      foreach (var p in this.SelectedProducts.Where(p => p.TitlePosition == TitlePositionEnum.Right).OrderBy(p => p.ProductOrder))
      {
        var z = p.ProductLabel;
        this.RightProducts.Add(p);
      }

      this.UpdateProductOrder();
    }

    public void ReorderProduct(SelectedGraphProduct product, TitlePositionEnum titlePosition, SelectedGraphProduct positionBeforeItem = null)
    {
      // Moves an entry from the column matching its current TitlePosition to the requested column,
      // before positionBeforeItem when that item is there. An entry not found in its column is
      // ignored. A moved entry is marked Change.
      var removeCollection = product.TitlePosition == TitlePositionEnum.Right ? this.RightProducts : this.LeftProducts;
      var addCollection = titlePosition == TitlePositionEnum.Right ? this.RightProducts : this.LeftProducts;

      if (!removeCollection.Contains(product))
      {
        return;
      }

      removeCollection.Remove(product);
      product.TitlePosition = titlePosition;
      product.Dirty = RecordStatus.Change;

      var insertPosition = positionBeforeItem != null ? addCollection.IndexOf(positionBeforeItem) : -1;
      if (insertPosition > -1)
      {
        addCollection.Insert(insertPosition, product);
      }
      else
      {
        addCollection.Add(product);
      }

      this.ValidateProductPosition(product);
      this.DuplicateCheckAll();
      this.UpdateProductOrder();
    }

    /// <summary>
    /// Numbers left entries first and right entries after, each in column order. With two left and
    /// three right, the left entries get 0 and 1 and the right entries get 2, 3 and 4.
    /// </summary>
    private void UpdateProductOrder()
    {
      var ndx = 0;
      foreach (var p in this.LeftProducts)
      {
        p.ProductOrder = ndx++;
      }
      foreach (var p in this.RightProducts)
      {
        p.ProductOrder = ndx++;
      }
    }

    /// <summary>
    /// Each column holds at most three products. An overflow sets that column's error text, which
    /// blocks CanSaveChanges until it clears.
    /// </summary>
    public void ValidateProductPosition(SelectedGraphProduct workItem = null)
    {
      var maxNum = 3;
      var diffLeft = this.LeftCount - maxNum;
      var diffRight = this.RightCount - maxNum;

      this.LeftProductsError = (diffLeft > 0) ? "There are too many products assigned to the left." : string.Empty;
      this.RightProductsError = (diffRight > 0) ? "There are too many products assigned to the right." : string.Empty;
    }

    /// <summary>
    /// Picks a column for a new product: left while it has fewer than three, then right while it
    /// has fewer than three, then the side with fewer entries, with left winning a tie. Three left
    /// and three right gives Left; four left and three right gives Right.
    /// </summary>
    public TitlePositionEnum NextPosition()
    {
      var maxNum = 3;
      if (this.LeftCount < maxNum)
      {
        return TitlePositionEnum.Left;
      }
      else if (this.LeftCount >= maxNum && this.RightCount < maxNum)
      {
        return TitlePositionEnum.Right;
      }
      else if (this.LeftCount > this.RightCount)
      {
        return TitlePositionEnum.Right;
      }

      return TitlePositionEnum.Left;
    }

    /// <summary>
    /// Reads the stored IsDuplicate flags, which are only as current as the last DuplicateCheckAll.
    /// </summary>
    public bool HasDuplicateSelectedProducts()
    {
      return this.SelectedProducts.Any(t => t.IsDuplicate);
    }
    #endregion [ Public API ]
  }
}
