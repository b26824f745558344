/*
 * A process-wide singleton view model that holds the corporate product list and exposes it through
 * a filtered ListCollectionView for adding, selecting and deleting products. ProductsView loads
 * the list lazily and attaches a filter that hides disabled products and matches the filter text
 * against Label or TypeOfLabel. The two selection setters save a dirty product before moving to a
 * different one. Deletion is refused while a phase configuration in
 * ModelPhaseConfigurationViewModel still references the product.
 * ApplyPhaseConfigurationsProductsView switches IsEnabled per tab, which changes what the filter
 * lets through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources;
using PRIVARA.ViewModels.Classes;

#nullable disable
namespace PRIVARA.ViewModels
{
  public class CorpProductViewModel : PhdBaseViewModel<CorpProductCl>
  {
    private string _filterString = "";
    private CorpProductCl _selectedProduct;
    private CorpProductCl _selectedDetailProduct;
    /// <summary>
    /// Volatile so a thread that reads a non-null value in Instance outside the lock sees the fully
    /// built object.
    /// </summary>
    private static volatile CorpProductViewModel _csVm;
    private static readonly object StopLock = new object();
    /// <summary>
    /// Static, so the delete-confirmation choice is shared by every instance and survives Clear.
    /// </summary>
    private static bool _showDeleteConfirmation = true;
    private bool _expanded;

    public static CorpProductViewModel Instance
    {
      get
      {
        // Double-checked locking: the second null test inside the lock stops two threads that both
        // passed the first test from each building an instance.
        if (CorpProductViewModel._csVm == null)
        {
          lock (CorpProductViewModel.StopLock)
          {
            if (CorpProductViewModel._csVm == null)
            {
              CorpProductViewModel viewModel = new CorpProductViewModel();
              // Moves the current position to the first item and then one step further.
              viewModel.WorkList.MoveCurrentToFirst();
              viewModel.WorkList.MoveCurrentToNext();
              viewModel.AddProductCommand = new DelegateCommand(new Action(viewModel.OnAddProduct));
              viewModel.DeleteProductCommand = new DelegateCommand<CorpProductCl>(new Action<CorpProductCl>(viewModel.DeleteProduct), new Func<CorpProductCl, bool>(viewModel.CanDeleteProduct));
              // Published only after both commands are assigned, so other threads never get an
              // instance without commands.
              CorpProductViewModel._csVm = viewModel;
            }
          }
        }
        return CorpProductViewModel._csVm;
      }
    }

    public static void Clear()
    {
      // Disposes the current instance; the next read of Instance builds and sets up a new one.
      CorpProductViewModel._csVm?.Dispose(true);
      CorpProductViewModel._csVm = null;
    }

    private void OnAddProduct()
    {
      // Clears the filter text, which refreshes ProductsView, before the add-product dialog opens.
      this.FilterString = string.Empty;
      DialogService.Instance.Show(new ProductsDialogViewModel());
    }

    public CorpProductCl SelectedDetailProduct
    {
      get
      {
        // When nothing has been selected yet, the list's current object becomes the selection and
        // is marked expanded.
        if (this._selectedDetailProduct == null && this.WorkList.CurrentObject != null)
        {
          this._selectedDetailProduct = (CorpProductCl) this.WorkList.CurrentObject;
          this._selectedDetailProduct.Expanded = true;
        }
        return this._selectedDetailProduct;
      }
      set
      {
        // A dirty outgoing product is saved only when the new value is null or has a different
        // CorpProductId. For example, dirty id 5 replaced by id 7 saves 5, but replaced by another
        // object with id 5 does not.
        if (this._selectedDetailProduct != null)
        {
          RecordStatus dirty = this._selectedDetailProduct.Dirty;
          // A Dirty value of zero is treated as unchanged, so nothing is saved.
          if (dirty != 0)
          {
            CorpProductCl corpProductCl = value;
            if (corpProductCl == null || this._selectedDetailProduct.CorpProductId != corpProductCl.CorpProductId)
              this._selectedDetailProduct.Save();
          }
        }
        this._selectedDetailProduct = value;
        if (this._selectedDetailProduct != null)
        {
          this._selectedDetailProduct.Expanded = true;
          this._selectedDetailProduct.RefreshVisibility();
        }
        this.RaisePropertyChanged(nameof (SelectedDetailProduct));
        // Keeps the view's current item in step with the selection, then refreshes so the filter
        // and the expanded state are re-applied.
        this.ProductsView.MoveCurrentTo(value);
        this.ProductsView.Refresh();
      }
    }

    /// <summary>
    /// Follows the same save, expand and sync rules as SelectedDetailProduct, but keeps its own
    /// backing field.
    /// </summary>
    public CorpProductCl SelectedProduct
    {
      get
      {
        if (this._selectedProduct == null && this.WorkList.CurrentObject != null)
        {
          this._selectedProduct = (CorpProductCl) this.WorkList.CurrentObject;
          this._selectedProduct.Expanded = true;
        }
        return this._selectedProduct;
      }
      set
      {
        if (this._selectedProduct != null)
        {
          RecordStatus dirty = this._selectedProduct.Dirty;
          if (dirty != 0)
          {
            CorpProductCl corpProductCl = value;
            if (corpProductCl == null || this._selectedProduct.CorpProductId != corpProductCl.CorpProductId)
              this._selectedProduct.Save();
          }
        }
        this._selectedProduct = value;
        if (this._selectedProduct != null)
        {
          this._selectedProduct.Expanded = true;
          this._selectedProduct.RefreshVisibility();
        }
        this.RaisePropertyChanged(nameof (SelectedProduct));
        this.ProductsView.MoveCurrentTo(value);
        this.ProductsView.Refresh();
      }
    }

    public ICommand AddProductCommand { get; set; }

    public ICommand DeleteProductCommand { get; set; }

    public CorpProductViewModel()
    {
      this.WorkStruct = new CorpProductCl();
      this.ViewModelName = "CorpProduct";
    }

    public override void Load()
    {
      // Fills the existing work list rather than a new one, then notifies bindings of
      // ProductsView.
      this.WorkStruct.LoadList(this._workList);
      this.RaisePropertyChanged("ProductsView");
    }

    public SortableObservableCollection<CorpProductCl> LoadIncludeCase()
    {
      return this.WorkStruct.LoadListIncludeCase();
    }

    public string FilterString
    {
      get => this._filterString;
      set
      {
        this._filterString = value;
        this.RaisePropertyChanged(nameof (FilterString));
        // Reading ProductsView here also loads the list if it is null or empty.
        ListCollectionView productsView = this.ProductsView;
        if (productsView == null)
          return;
        productsView.Refresh();
      }
    }

    public CorpProductCl GetProductById(int productId)
    {
      SortableObservableCollection<CorpProductCl> workList = this._workList;
      // Returns null when the list is null or no product has the given id.
      return workList == null ? null : workList.FirstOrDefault<CorpProductCl>(x => x.CorpProductId == productId);
    }

    public ListCollectionView ProductsView
    {
      get
      {
                // An empty list is treated like an unloaded one, so an empty load result is
                // queried again on each read. The filter is set inside DeferRefresh so the view
                // refreshes once, when the using block ends.
                if (this._workList == null || this._workList.Count == 0)
        {
          this._workList = new SortableObservableCollection<CorpProductCl>();
          this.WorkStruct.LoadList(this._workList);
          using ((this._workList.CollectionView)?.DeferRefresh())
            this._workList.CollectionView.Filter = new Predicate<object>(this.Filter);
        }
        // Puts the filter back if the view has none, so disabled products stay hidden.
        if (this._workList.CollectionView.Filter == null)
        {
          using ((this._workList.CollectionView)?.DeferRefresh())
            this._workList.CollectionView.Filter = new Predicate<object>(this.Filter);
        }
        return this._workList.CollectionView;
      }
    }

    private bool Filter(object item)
    {
      CorpProductCl corpProductCl = item as CorpProductCl;
      // Disabled products are hidden whatever the filter text is.
      if (corpProductCl == null || !corpProductCl.IsEnabled)
        return false;
      // Matching is a case-insensitive substring test; for example, filter "gas" matches the label
      // "Natural Gas" because both sides are upper-cased.
      return string.IsNullOrEmpty(this._filterString) || corpProductCl.Label.ToUpper().Contains(this._filterString.ToUpper()) || corpProductCl.TypeOfLabel.ToUpper().Contains(this._filterString.ToUpper());
    }

    public bool? AddProduct(CorpProductCl newProd)
    {
      // A null product returns null, neither true nor false, and leaves the list unchanged.
      if (newProd == null)
        return new bool?();
      // Dirty is set to Insert before SaveChanges; on success the product becomes SelectedProduct,
      // which may first save a dirty previous selection.
      this._workList.Add(newProd);
      newProd.Dirty = RecordStatus.Insert;
      bool flag = newProd.SaveChanges(false);
      if (flag)
      {
        this.SelectedProduct = newProd;
        this.ProductsView.Refresh();
      }
      return new bool?(flag);
    }

    public void DeleteProduct(CorpProductCl product, bool showDeleteConfirmation)
    {
      // Overrides the static confirmation flag for this single call and restores it afterwards, so
      // a "do not show again" choice made during the call is not kept.
      bool showDeleteConfirmation1 = CorpProductViewModel._showDeleteConfirmation;
      CorpProductViewModel._showDeleteConfirmation = showDeleteConfirmation;
      this.DeleteProduct(product);
      CorpProductViewModel._showDeleteConfirmation = showDeleteConfirmation1;
    }

    private bool CanDeleteProduct(CorpProductCl product)
    {
      // Also used as the command's CanExecute: the product must exist, be enabled and have
      // DoNotDelete equal to 0.
      return product != null && product.IsEnabled && product.DoNotDelete == 0;
    }

    private void DeleteProduct(CorpProductCl product)
    {
      // Collects every phase configuration that contains this product's id. One match names that
      // configuration in the warning; more than one reports "multiple Product Configurations".
      List<ModelPhaseConfigurationCl> list = ModelPhaseConfigurationViewModel.Instance.WorkList.Where<ModelPhaseConfigurationCl>(item => item.ContainsProduct(product.CorpProductId)).ToList<ModelPhaseConfigurationCl>();
      if (list.Any<ModelPhaseConfigurationCl>())
      {
        string text = list.Count > 1 ? "multiple Product Configurations" : string.Format("Phase Configuration: '{0}'", list.First().Label);
        string caption = "Delete Product";
        PrivaraMessageBoxModes icon = PrivaraMessageBoxModes.Warning;
        string message = string.Format("The product '{0}' is being used in {1}. To delete the product, remove the product from {2}.", product.Label, text, list.Count > 1 ? "all Phase Configurations" : "the Configured Products list");
        DialogService.Instance.ShowMessage(message, caption, false, null, null, icon, null);
      }
      else
      {
        if (CorpProductViewModel._showDeleteConfirmation)
        {
          // Starts as false, because this branch runs only while confirmations are on.
          bool doNotShowAgain = !CorpProductViewModel._showDeleteConfirmation;
          string message = string.Format("Are you sure you want to delete '{0}'?", product.Label);
          string caption = "Delete Product?";
          PrivaraDialogResults result = DialogService.Instance.ShowApprovedConfirmationDialog(message, caption, PrivaraMessageBoxButtons.YesNo, ref doNotShowAgain, PrivaraMessageBoxModes.Question);
          if (result == PrivaraDialogResults.No || result == PrivaraDialogResults.Cancel)
            return;
          // Ticking "do not show again" turns the confirmation off for later deletes.
          CorpProductViewModel._showDeleteConfirmation = !doNotShowAgain;
        }
        // The product is removed from the list, marked Delete and saved; the selection is then
        // cleared and the view refreshed.
        this._workList.Remove(product);
        product.Dirty = RecordStatus.Delete;
        product.Save();
        this.SelectedProduct = null;
        this.ProductsView.Refresh();
      }
    }

    /// <summary>
    /// Tab 0 disables id 10 and the Cash, TestProduct and ReferenceLine types. Tab 2 enables only
    /// Gas and Non_Gas products other than id 10. Tab 1 and any other value enable everything.
    /// Because Filter rejects disabled items, this sets which products the view shows.
    /// </summary>
    public void ApplyPhaseConfigurationsProductsView(int tab)
    {
      foreach (CorpProductCl corpProductCl in (IEnumerable<CorpProductCl>) this._workList)
      {
        switch (tab)
        {
          case 0:
            if (corpProductCl.CorpProductId == 10 || corpProductCl.TypeOf == (int)Product_TypesEnum.Cash || corpProductCl.TypeOf == (int)Product_TypesEnum.TestProduct || corpProductCl.TypeOf == (int)Product_TypesEnum.ReferenceLine)
              corpProductCl.IsEnabled = false;
            else
              corpProductCl.IsEnabled = true;
            continue;
          case 1:
            corpProductCl.IsEnabled = true;
            continue;
          case 2:
            // Since && binds tighter than ||, this reads: id 10, or a type that is neither Non_Gas
            // nor Gas.
            if (corpProductCl.CorpProductId == 10 || corpProductCl.TypeOf != (int)Product_TypesEnum.Non_Gas && corpProductCl.TypeOf != (int)Product_TypesEnum.Gas)
              corpProductCl.IsEnabled = false;
            else
              corpProductCl.IsEnabled = true;
            continue;
          default:
            corpProductCl.IsEnabled = true;
            continue;
        }
      }
      // Refreshes once, after all flags are set, instead of once per product.
      this._workList.CollectionView.Refresh();
    }

    public bool Expanded
    {
      get => this._expanded;
      set
      {
        this._expanded = value;
        this.RaisePropertyChanged(nameof (Expanded));
      }
    }

    /// <summary>
    /// Looks up by CorpProductId. The getter returns a new empty CorpProductCl when no item
    /// matches; the setter replaces the matching item and does nothing when there is no match.
    /// </summary>
    public override CorpProductCl this[CorpProductCl index]
    {
      get
      {
        CorpProductCl corpProductCl = new CorpProductCl();
        for (int index1 = 0; index1 < this._workList.Count; ++index1)
        {
          if (this._workList[index1].CorpProductId == index.CorpProductId)
          {
            corpProductCl = this._workList[index1];
            break;
          }
        }
        return corpProductCl;
      }
      set
      {
        var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpProductId == index.CorpProductId));
        if (pos >= 0) _workList[pos] = value;
      }
    }

  }
}
