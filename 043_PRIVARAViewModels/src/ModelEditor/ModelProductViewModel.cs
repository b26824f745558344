using System;
using System.Windows.Data;

using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels.ModelEditor
{
  /// <summary>
  /// A class containing the Deck Type name and the list of associated Model Product lines
  /// </summary>
  public class ModelProductViewModel: PhdBaseViewModel
  {
    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="parentDeckType">The Deck that has the product</param>
    public ModelProductViewModel(ModelDeckTypeCl parentDeckType)
    {
      if (parentDeckType == null)
      {
        throw new ArgumentNullException("parentDeckType");
      }
      // Initialize
      DeckType = parentDeckType;
      // The filter must be attached to this collection's view; replacing _Models later would leave
      // the new view unfiltered.
      _Models = new SortableObservableCollection<ModelDeckModelsCl>();

      // Filter the models based off of search text.
      _Models.CollectionView.Filter = ModelsFilter;
    }

    #endregion

    #region Properties

    #region Public

    #region Models

    private SortableObservableCollection<ModelDeckModelsCl> _models2;

    /// <summary>
    /// Gets or sets the collection holding the models of this product
    /// </summary>
    public SortableObservableCollection<ModelDeckModelsCl> _Models
    {
      get { return _models2; }
      set
      {
        _models2 = value;
        // The change is raised as "Models" because the bound view is read through Models, not
        // _Models.
        OnPropertyChanged("Models");
      }
    }

    /// <summary>
    /// Gets the filtered view of the models of this product
    /// </summary>
    public ListCollectionView Models
    {
      get { return _Models.CollectionView; }
    }

    /// <see cref="FilterText" />
    private string _filterText;

    /// <summary>
    /// Gets or sets the filter text.
    /// </summary>
    public string FilterText
    {
      get { return _filterText; }
      set
      {
        _filterText = value;
        OnPropertyChanged("FilterText");
        // Refresh re-runs ModelsFilter over every item so the list follows each keystroke.
        Models.Refresh();
      }
    }

    /// <summary>
    /// Filter the models based off of search text.
    /// </summary>
    private bool ModelsFilter(object item)
    {
      ModelDeckModelsCl model = item as ModelDeckModelsCl;

      if (model == null)
      {
        return false;
      }

      // A null or empty filter shows every model.
      if (string.IsNullOrEmpty(_filterText))
      {
        return true;
      }
      // Matching is case-insensitive and ignores surrounding spaces on both sides, so " oil"
      // matches "Crude Oil".
      if (model.Label.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()))
      {
        // A matching model is expanded so the hit is visible; the filter changes item state as it
        // runs.
        model.IsExpanded = true;
        return true;
      }
      return false;
    }

    #endregion

    #region Product Id

    /// <summary>
    /// Gets or sets the Product Id
    /// </summary>
    public int ProductId { get; set; }

    #endregion
    #endregion

    #region Private

    #region Deck Type

    /// <summary>
    /// Gets the <see cref="ModelDeckTypeCl"/> that created this product
    /// </summary>
    public ModelDeckTypeCl DeckType { get; private set; }

    #endregion

    #region Product Label

    private string _productLabel;

    /// <summary>
    /// Gets or sets the lebal for this product
    /// </summary>
    public string ProductLabel { get { return _productLabel; } set { _productLabel = value; OnPropertyChanged("ProductLabel"); } }

    #endregion

    #endregion

    #endregion

    #region Methods

    #region Private

    protected override void Dispose(bool native)
    {
      base.Dispose(native);

      DeckType = null;
    }

    #endregion

    #endregion
  }
}
