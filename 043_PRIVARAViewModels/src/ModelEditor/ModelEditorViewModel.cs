/*
 * Maintains a four-level editable tree of deck models for a data grid: top-level groups, then deck
 * types, then products, then models, each model holding its dated segments. LoadData fills the
 * tree from the deck-type and product data classes, and every login, case-list, import or
 * new-product event rebuilds it. Commands add or delete products, models and segments; each edit
 * ends in SaveDeckType, which writes the whole owning deck type back and fires "ModelAdded". While
 * MultiCellEditAction is on, those saves are queued in _saveDeckTypesList and run once when the
 * flag turns off. The copy and paste members turn grid rows into segment-shaped clipboard rows and
 * map pasted rows onto target segments, inserting segments where needed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Caliburn.Micro;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.GlobalEditor;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.DeckEditor;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.ModelEditor {
   /// <summary>
   /// The grid-editor interfaces let the shared grid code route row deletion, copying, paste
   /// filtering and insert-paste through this class instead of editing rows itself.
   /// </summary>
   public class ModelEditorViewModel : PhdBaseViewModel, IDataGridEditorViewModel, IBasicDataGridEditorViewModel {
      private static readonly object StopLock = new object();
      private static ModelEditorViewModel _instance;
      /// <summary>
      /// The instance is created lazily inside the lock, and creating it runs LoadData. Dispose
      /// clears _instance, so the next read builds a fresh view model and reloads all data.
      /// </summary>
      public static ModelEditorViewModel Instance {
         get {
            lock (StopLock) {
               if (_instance != null)
                  return _instance;
               _instance = new ModelEditorViewModel();
               return _instance;
            }
         }
      }

      /// <summary>
      /// These four names are used both as grid field names (ItemToEdit, clipboard cell column
      /// names) and as the keys that paste filtering matches on, so they must stay identical to the
      /// grid's field names.
      /// </summary>
      private const string ModelLabelFieldName = "Label";
      private const string ModelAdjustedValueFieldName = "AdjustedValue";
      private const string ModelDateFieldName = "StartDate";
      private const string ModelMonthsFieldName = "MonthsString";

      private ObservableCollection<object> _expandedItems = null;
      private ObservableCollection<object> _selectedItems = null;
      /// <summary>
      /// Each pair is a field name and the data item behind a selected cell. Insert logic falls
      /// back to these when no whole row of a model or segment is selected.
      /// </summary>
      private ObservableCollection<KeyValuePair<string, object>> _selectedFields;
      private IList<CorpProductStruc> _availableProducts = null;
      /// <summary>
      /// The pair is a data item and the name of the field to start editing. It starts as two
      /// nulls, which means no edit has been requested.
      /// </summary>
      private KeyValuePair<object, string> _itemToEdit = new KeyValuePair<object, string>(null, null);
      private string _interactionKey = null;
      private string _filterText = null;
      private bool _segmentHeadersUnlocked = false;
      private bool _modelsAllExpanded = false;
      /// <summary>
      /// Null means no explicit expand or collapse has been requested. Any value set through the
      /// property is also copied into ModelsAllExpanded.
      /// </summary>
      private bool? _modelsExpansionState = null;
      /// <summary>
      /// The handlers are held in fields so that the same delegate instance is registered and later
      /// unregistered. Dispose passes _modelUpdatedHandler back to removeEventListener.
      /// </summary>
      private Func<object, PhdEventArgs<ModelDeckModelsCl>, bool> _modelUpdatedHandler = null;
      private Func<object, PhdEventArgs<string>, bool> _onLoginComplete = null;
      private Func<object, PhdEventArgs<string>, bool> _onRefreshCaselist = null;
      private readonly Action<object, PhdEventArgs<string>> _onRefreshAfterImport = null;
      private Action<object, PhdEventArgs<CorpProductCl>> _onNewProductAdded = null;
      /// <summary>
      /// The grid binds to this collection's CollectionView, which is exposed as Models and
      /// filtered through ModelFilter.
      /// </summary>
      private SortableObservableCollection<ModelViewModel> _models = null;
      /// <summary>
      /// Backing field for MultiCellEditAction. While it is true, SaveDeckType only queues deck
      /// types.
      /// </summary>
      private bool _multiCellEditAction = false;

      public ICommand ToggleModelsExpansionCommand { get; private set; }
      public ICommand AddProductCommand { get; private set; }
      public ICommand AddSegmentCommand { get; private set; }
      public ICommand DeleteProductCommand { get; private set; }
      public ICommand DeleteProductsCommand { get; private set; }
      public ICommand DeleteModelCommand { get; private set; }
      public ICommand DeleteSegmentCommand { get; private set; }
      public ICommand DeleteSelectedSegmentsCommand { get; private set; }
      public ICommand InsertSegmentCommand { get; private set; }
      public ICommand InsertCopiedSegmentCommand { get; private set; }
      /// <summary>
      /// The grid calls this with the data item, the old label and the new label. An empty string
      /// means the name is accepted; any other string is the error to show.
      /// </summary>
      public Func<object, string, string, string> ValidateModelNameCallback { get; private set; }

      /// <summary>
      /// The order matters. The collection and its filter must exist before LoadData fills them,
      /// ExpandedItems must exist before SetInitialExpansion adds to it, and the commands must
      /// exist before LoadData builds the add-product menus.
      /// </summary>
      public ModelEditorViewModel() {
         _models = new SortableObservableCollection<ModelViewModel>();
         _models.CollectionView.Filter = ModelFilter;
         _modelUpdatedHandler = ModelUpdatedHandler;
         SelectedItems = new ObservableCollection<object>();
         SelectedFields = new ObservableCollection<KeyValuePair<string, object>>();
         ExpandedItems = new ObservableCollection<object>();
         // A new GUID per instance keys every confirmation and notification dialog this view model
         // asks InteractionService to show.
         InteractionKey = Guid.NewGuid().ToString();
         ValidateModelNameCallback = ValidateModelName;
         // Setup commands
         InitializeCommands();
         // Load the models
         LoadData();
         _onLoginComplete = OnLoginComplete;
         // The login, case-list refresh, import and new-product handlers each rebuild the
         // products, the model tree and the initial expansion through LoadData.
         LclEvent.addEventItem("Login_Success", _onLoginComplete);
         _onRefreshCaselist = OnCaseListRefreshed;
         LclEvent.addEventItem("RefreshCaselist", _onRefreshCaselist);
         _onRefreshAfterImport = OnRefreshAfterImport;
         // now subscribe to the refresh after import in lcl events here
         LclEvent.addEventItem("RefreshAfterImport", _onRefreshAfterImport);
         _onNewProductAdded = OnNewProductAdded;
         LclEvent.addEventItem(Common.Events.EventList.CorpProducts.NewProductAdded, _onNewProductAdded);
         // add the model updated event
         EventMgr.addEventListner("ModelUpdated", _modelUpdatedHandler);
      }

      /// <summary>
      /// Loads the models grid data
      /// </summary>
      private void LoadData() {
         // Products must be loaded first, because LoadModels builds each deck type's add-product
         // menu from _availableProducts. Expansion runs last, because it walks the tree that
         // LoadModels has just built.
         LoadAvailableProducts();
         LoadModels();
         SetInitialExpansion();
      }

      /// <summary>
      /// The base disposal runs only while LclEvent is still set, and LclEvent is then cleared, so
      /// a second Dispose skips it. Clearing _instance makes the Instance getter build a new view
      /// model on its next use.
      /// </summary>
      protected override void Dispose(bool native) {
         if (LclEvent != null) {
            base.Dispose(native);
            LclEvent = null;
         }
         _instance = null;
         EventMgr.removeEventListener("ModelUpdated", _modelUpdatedHandler);
         _modelUpdatedHandler = null;
      }

      #region Properties
      /// <summary>
      /// This is the filtered view, not the collection itself. Calling Refresh on it reruns
      /// ModelFilter on each top-level group.
      /// </summary>
      public ListCollectionView Models {
         get {
            return _models.CollectionView;
         }
      }

      public ObservableCollection<object> SelectedItems {
         get {
            return _selectedItems;
         }
         // The CollectionChanged handler is detached from the old collection and attached to the
         // new one, so only the current selection collection is watched. SelectItem can replace
         // the collection through this setter.
         set {
            if (_selectedItems != null) {
               _selectedItems.CollectionChanged -= OnSelectedItemsCollectionChanged;
            }
            _selectedItems = value;
            if (_selectedItems != null) {
               _selectedItems.CollectionChanged += OnSelectedItemsCollectionChanged;
            }
            OnPropertyChanged("SelectedItems");
         }
      }

      /// <summary>
      /// Keeps the selection free of models whose deck types conflict. Only Add notifications are
      /// handled, and only the first new item is checked. If CanSelectItem reports a conflict with
      /// any selected item, the new model is flagged CanSelect = false and its removal is posted to
      /// the dispatcher at Send priority, because the collection cannot be changed while it is
      /// still raising this notification. CanSelect is set back to true once the removal has run.
      /// </summary>
      private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
         if (e.Action != NotifyCollectionChangedAction.Add) {
            return;
         }
         var items = sender as ObservableCollection<object>;
         if (items == null || items.Count <= 0 || e.NewItems == null || e.NewItems.Count == 0) {
            return;
         }
         if (!(e.NewItems[0] is ModelDeckModelsCl)) {
            return;
         }
         var deckModel = e.NewItems[0] as ModelDeckModelsCl;
         // The new model is itself in items, but CanSelectItem returns false for an item of the
         // same deck type, so the model never conflicts with itself or with models of its own deck
         // type.
         if (items.Any(x => CanSelectItem(deckModel.DeckTypesId, x as ModelDeckModelsCl))) {
            deckModel.CanSelect = false;
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new System.Windows.Threading.DispatcherOperationCallback((p) => {
               items.Remove(deckModel);
               deckModel.CanSelect = true;
               return null;
            }), null);
         }
      }

      /// <summary>
      /// A true result means the selected item conflicts with the deck type and the caller drops
      /// the new model. A null item or an identical deck type never conflicts. A deck type not
      /// listed below conflicts with every other deck type. For example, a new Deck_Price model
      /// while a Deck_Expense model with CanSelect true is selected returns true, so the new model
      /// is removed.
      /// </summary>
      private bool CanSelectItem(int deckTypesId, ModelDeckModelsCl item) {
         if (item == null) {
            return false;
         }
         if (deckTypesId == item.DeckTypesId) {
            return false;
         }
         switch (deckTypesId) {
            case (int)DeckTypesEnum.Deck_Shrinkage_Percent:
            case (int)DeckTypesEnum.Deck_Percent_Escalation:
            case (int)DeckTypesEnum.Deck_Add_Escalation:
            case (int)DeckTypesEnum.Deck_Shrinkage_Add:
               // The escalation and shrinkage types conflict only with the two shrinkage types,
               // and CanSelect is not consulted for them. The other cases ignore items already
               // flagged CanSelect = false, that is, items whose removal is still pending.
               return item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add || item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent;
            case (int)DeckTypesEnum.Deck_Price:
               return item.CanSelect && (item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add || item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent
                  || item.DeckTypesId == (int)DeckTypesEnum.Deck_Add_Differential || item.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential || item.DeckTypesId == (int)DeckTypesEnum.Deck_Expense);
            case (int)DeckTypesEnum.Deck_Add_Differential:
               return item.CanSelect && (item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add || item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent
                  || item.DeckTypesId == (int)DeckTypesEnum.Deck_Price || item.DeckTypesId == (int)DeckTypesEnum.Deck_Expense || item.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential || item.DeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor);
            case (int)DeckTypesEnum.Deck_Energy_Factor:
               return item.CanSelect && (item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add || item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent
                  || item.DeckTypesId == (int)DeckTypesEnum.Deck_Add_Differential || item.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential || item.DeckTypesId == (int)DeckTypesEnum.Deck_Expense);
            case (int)DeckTypesEnum.Deck_Percent_Differential:
            case (int)DeckTypesEnum.Deck_Expense:
               return item.CanSelect && (item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add || item.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent
                  || item.DeckTypesId == (int)DeckTypesEnum.Deck_Price || item.DeckTypesId == (int)DeckTypesEnum.Deck_Add_Differential || item.DeckTypesId == (int)DeckTypesEnum.Deck_Expense || item.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential || item.DeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor);
            default:
               return true;
         }
      }

      /// <summary>
      /// The collection is replaced as a whole, and no change handler is attached to it.
      /// </summary>
      public ObservableCollection<KeyValuePair<string, object>> SelectedFields {
         get {
            return _selectedFields;
         }
         set {
            _selectedFields = value;
            OnPropertyChanged("SelectedFields");
         }
      }

      public ObservableCollection<object> ExpandedItems {
         get {
            return _expandedItems;
         }
         set {
            _expandedItems = value;
            OnPropertyChanged("ExpandedItems");
         }
      }

      /// <summary>
      /// A non-null value is copied into ModelsAllExpanded before notifying. Setting null leaves
      /// ModelsAllExpanded as it was.
      /// </summary>
      public bool? ModelsExpansionState {
         get {
            return _modelsExpansionState;
         }
         set {
            if (value.HasValue)
               ModelsAllExpanded = value.Value;
            _modelsExpansionState = value;
            OnPropertyChanged("ModelsExpansionState");
         }
      }

      public bool ModelsAllExpanded {
         get {
            return _modelsAllExpanded;
         }
         set {
            _modelsAllExpanded = value;
            OnPropertyChanged("ModelsAllExpanded");
         }
      }

      public bool SegmentHeadersUnlocked {
         get {
            return _segmentHeadersUnlocked;
         }
         set {
            _segmentHeadersUnlocked = value;
            OnPropertyChanged("SegmentHeadersUnlocked");
         }
      }

      /// <summary>
      /// Setting the same text does nothing, so no filter pass runs. For non-empty text, setting
      /// false and then true raises two expansion changes that end on expanded. The bound tree
      /// therefore expands everything even if the state was already true.
      /// </summary>
      public string FilterText {
         get {
            return _filterText;
         }
         set {
            if (_filterText == value)
               return;
            _filterText = value;
            OnPropertyChanged("FilterText");
            Models.Refresh();
            if (!string.IsNullOrEmpty(_filterText)) {
               ToggleModelsExpansionExecute(false);
               ToggleModelsExpansionExecute(true);
            }
         }
      }

      /// <summary>
      /// Runs for each top-level group. Empty filter text shows every group. Otherwise the trimmed,
      /// upper-cased filter is searched in each deck type's own label, then its model labels, then
      /// its product labels. The first deck type with a hit is expanded and stamped with the filter
      /// text, the group is added to ExpandedItems, and true is returned, so later deck types are
      /// not checked. For example, " ship" matches a product label "Shipping" because both sides
      /// become "SHIP".
      /// </summary>
      private bool ModelFilter(object item) {
         var model = item as ModelViewModel;
         if (model == null) {
            return false;
         }
         if (string.IsNullOrEmpty(_filterText)) {
            model.FilterText = _filterText;
            return true;
         }
         foreach (ModelDeckTypeCl deckType in model.DeckTypes) {
            if (deckType.ModelDeckLabel.Trim().ToUpper().Contains(_filterText.Trim().ToUpper())) {
               deckType.IsExpanded = true;
               model.FilterText = _filterText;
               deckType.FilterText = _filterText;
               ExpandItem(model);
               return true;
            }
            if (deckType._modelDeckList.Any(md => md.Label.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()))) {
               deckType.IsExpanded = true;
               model.FilterText = _filterText;
               deckType.FilterText = _filterText;
               ExpandItem(model);
               return true;
            }
            if (deckType._products.Any(p => p.ProductLabel.Trim().ToUpper().Contains(_filterText.Trim().ToUpper()))) {
               deckType.IsExpanded = true;
               model.FilterText = _filterText;
               deckType.FilterText = _filterText;
               ExpandItem(model);
               return true;
            }
         }
         // A match on the group's own label is checked only after all its deck types fail. It
         // stores an empty FilterText on the group rather than the filter text.
         if (model.Label.Trim().ToUpper().Contains(_filterText.Trim().ToUpper())) {
            model.FilterText = string.Empty;
            ExpandItem(model);   
            return true;
         }
         return false;
      }

      /// <summary>
      /// Raising this property asks the view to start editing the named field of the given item.
      /// AddModel, AddSegmentExecute and InsertSegmentExecute use it right after they create a row.
      /// </summary>
      public KeyValuePair<object, string> ItemToEdit {
         get { 
            return _itemToEdit;
         }
         set {
            _itemToEdit = value;
            OnPropertyChanged("ItemToEdit");
         }
      }

      public string InteractionKey {
         get {
            return _interactionKey;
         }
         set {
            _interactionKey = value;
            OnPropertyChanged("InteractionKey");
         }
      }
      #endregion
      
      /// <summary>
      /// Executes toggling the expansion state of all the available models
      /// </summary>
      /// <param name="expand"></param>
      private void ToggleModelsExpansionExecute(bool expand) {
         // Goes through the property so that ModelsAllExpanded and the change notification follow.
         ModelsExpansionState = expand;
      }

      /// <summary>
      /// Executes adding a product to the specified deck type
      /// </summary>
      /// <param name="parameter"></param>
      private void AddProductExecute(KeyValuePair<int, ModelDeckTypeCl> parameter) {
         // The parameter comes from a menu item built in GenerateAddProductMenuItems and pairs a
         // product id with its target deck type. Ids of 0 or less are ignored. The product is
         // looked up in _availableProducts before the model is added and the deck type is saved.
         var productId = parameter.Key;
         var deckType = parameter.Value;
         if (productId <= 0) {
            return;
         }
         var product = _availableProducts.FirstOrDefault(p => p.CorpProductId == productId);
         AddModel(deckType, product);
         SaveDeckType(deckType);
      }

      /// <summary>
      /// Executes adding all products to the specified deck type, creating models for products that do not currently have any
      /// </summary>
      /// <param name="parameter"></param>
      private void AddAllProductExecute(ModelDeckTypeCl parameter) {
         var deckType = parameter;
         // Looks up the product record stored under key 0 and adds one model for it to the deck
         // type. First throws if the lookup returns nothing.
         var product = CorpProductClass.CorpProductClassInstance.getByPk(new CorpProductStruc() { CorpProductId = 0 }).First();
         AddModel(deckType, product);
         SaveDeckType(deckType);
      }
   
      /// <summary>
      /// Executes adding a segment for the specified model
      /// </summary>
      /// <param name="model"></param>
      private void AddSegmentExecute(ModelDeckModelsCl model) {
         // AddSegment may return null, and then nothing is expanded, selected or saved. During a
         // multi-cell edit, which is how paste reaches this method, the selection and ItemToEdit
         // are left alone, and SaveDeckType only queues the deck type.
         if (model == null) {
            return;
         }
         var segment = model.AddSegment();
         if (segment == null) {
            return;
         }
         ExpandItem(model);
         if (!MultiCellEditAction) {
            // Select the newly added sequence
            SelectItem(segment);
            // Attempt to edit the newly added segment’s
            ItemToEdit = new KeyValuePair<object, string>(segment, ModelAdjustedValueFieldName);
         }
         
         // check if save can happen
         var deckType = FindDeckType(model.ModelDeckId);
         if (deckType != null) {
            SaveDeckType(deckType);
         }
      }

      /// <summary>
      /// Searches each top-level group's deck types and returns the first one whose model list
      /// contains a model with this ModelDeckId. Returns null when no deck type has one.
      /// </summary>
      private ModelDeckTypeCl FindDeckType(int modelDeckId) {
         ModelDeckTypeCl deckType = null;
         foreach (ModelViewModel item in Models) {
            deckType = item._deckTypes.FirstOrDefault(type => type._modelDeckList.Any(deckModel => deckModel.ModelDeckId == modelDeckId));
            if (deckType != null) {
               break;
            }
         }
         return deckType;
      }

      /// <summary>
      /// The CanExecute check is repeated because this can also be reached without going through
      /// the command's own gate. Examples of the index: a selected segment at index 2 inserts at 3;
      /// a selected model row with 4 segments gives 3, so the new segment is appended at 4; a
      /// selected model cell gives 0, so the new segment lands at 1.
      /// </summary>
      private void InsertSegmentExecute() {
         if (!InsertSegmentCanExecute()) {
            return;
         }
         var sourceInfo = GetInsertInfoFromSelection();
         // The helper returns the position of the selection, so this adds one to insert after it.
         var insertIndex = sourceInfo.Item1 + 1;
         var model = sourceInfo.Item2;
         if (model == null) {
            return;
         }
         var segment = model.InsertSegment(insertIndex);
         if (segment == null) {
            return;
         }
         ExpandItem(model);
         // Select the newly added sequence
         SelectItem(segment);
         // Attempt to edit the newly added segment’s
         ItemToEdit = new KeyValuePair<object, string>(segment, ModelAdjustedValueFieldName);
      }

      /// <summary>
      /// Read-only cases block inserting. Otherwise a model or segment must be selected, either as
      /// a whole row or through one of its cells.
      /// </summary>
      private bool InsertSegmentCanExecute() {
         if (CurrentCaseCl.Instance.IsReadOnly) {
            return false;
         }
         return HasValidInsertSelection();
      }

      private bool HasValidInsertSelection() {
         if (SelectedItems != null) {
            if (SelectedItems.Any(s => s is ModelDeckModelsCl || s is SegmentViewModel))
               return true;
         }
         if (SelectedFields != null) {
            if (SelectedFields.Any(s => s.Value is ModelDeckModelsCl || s.Value is SegmentViewModel))
               return true;
         }
         return false;
      }

      /// <summary>
      /// Counts the grid's own custom clipboard format, plain text or CSV as pasteable data.
      /// </summary>
      private static bool ClipboardHasRelevantData() {
         return System.Windows.Clipboard.ContainsData("DataGridClipboardData") || 
            System.Windows.Clipboard.ContainsData(DataFormats.Text) ||
            System.Windows.Clipboard.ContainsData(DataFormats.CommaSeparatedValue);
      }

      /// <summary>
      /// InsertPasteAction is supplied by the shared grid code through AssignInsertPasteAction.
      /// Until then this does nothing. Below asks that code to paste into new rows after the
      /// selection.
      /// </summary>
      private void InsertCopiedSegmentExecute() {
         // route to the global editor code behind
         InsertPasteAction?.Invoke(GridAddRowPositionEnum.Below);
      }

      /// <summary>
      /// All three must hold: the action has been assigned, a model or segment is selected, and the
      /// clipboard holds one of the recognised formats.
      /// </summary>
      private bool InsertCopiedSegmentCanExecute() {
         if (CurrentCaseCl.Instance.IsReadOnly) {
            return false;
         }
         return InsertPasteAction != null && HasValidInsertSelection() && ClipboardHasRelevantData();
      }

      /// <summary>
      /// Executes deleting a product and associated models
      /// </summary>
      /// <param name="product"></param>
      private void DeleteProductExecute(ModelProductViewModel product) {
         // The dialog answers through a callback, and only an explicit true result deletes; false
         // or null cancels. The deck type is read before DeleteProduct, which may dispose the
         // product. The deck type is then marked changed and saved.
         if (product == null) {
            return;
         }
         var message = string.Format(UIResources.ModelEditorDeleteProductConfirmation, product.ProductLabel);
         InteractionService.Instance.ShowConfirmationDialog(InteractionKey, message, (IInteractionViewModel dialog) =>
         {
            if (dialog.Result != true) {
               return;
            }
            var deckType = product.DeckType;
            DeleteProduct(product);
            deckType.Dirty = RecordStatus.Change;
            SaveDeckType(deckType);
         });
      }

      /// <summary>
      /// The loop runs from the end because DeleteProduct removes each product from the deck type's
      /// product list. A product whose models are in use is kept, and the deck type is still saved
      /// once at the end.
      /// </summary>
      private void DeleteProductsExecute(ModelDeckTypeCl deckType) {
         if (deckType == null) {
            return;
         }
         var message = string.Format(UIResources.ModelEditorDeleteProductsConfirmation, deckType.ModelDeckLabel);
         InteractionService.Instance.ShowConfirmationDialog(InteractionKey, message, (IInteractionViewModel dialog) =>
         {
            if (dialog.Result != true) {
               return;
            }
            for (int i = deckType.Products.Count - 1; i >= 0; i--) {
               var product = deckType._products[i];
               DeleteProduct(product);
               deckType.Dirty = RecordStatus.Change;
            }
            SaveDeckType(deckType);
         });
      }

      /// <summary>
      /// The command is enabled only when the deck type has at least one product.
      /// </summary>
      private bool DeleteProductsCanExecute(ModelDeckTypeCl deckType) {
         if (deckType == null) {
            return false;
         }
         return deckType.Products != null && deckType.Products.Count > 0;
      }

      /// <summary>
      /// Executes deleting a model
      /// </summary>
      /// <param name="model"></param>
      private void DeleteModelExecute(ModelDeckModelsCl model) {
         // After confirmation, the owning deck type is found through the model's struc id, and the
         // product through the model's CorpProductId. A product left with no models is removed as
         // well. If DeleteModel refuses because the model is in use, the product keeps its models
         // and survives, but the deck type is still saved.
         if (model == null) {
            return;
         }
         var message = string.Format(UIResources.ModelEditorDeleteModelConfirmation, model.Label);
         InteractionService.Instance.ShowConfirmationDialog(InteractionKey, message, (IInteractionViewModel dialog) =>
         {
            if (dialog.Result != true) {
               return;
            }
            var struc = (ModelDeckModelsStruc)model;
            var deckType = FindDeckType(struc.ModelDeckId);
            if (deckType == null) {
               return;
            }
            var product = deckType._products.FirstOrDefault(prod => prod.ProductId == model.CorpProductId);
            if (product == null) {
               return;
            }
            DeleteModel(product, model);
            if (product.Models.Count == 0) {
               DeleteProduct(product);
            }
            SaveDeckType(deckType);
         });
      }

      /// <summary>
      /// Executes deleting a segment
      /// </summary>
      /// <param name="segment"></param>
      private void DeleteSegmentExecute(SegmentViewModel segment) {
         // Deletes without confirmation and saves the owning deck type. The command's CanExecute
         // blocks deleting the last segment, so a model always keeps at least one.
         if (segment == null) {
            return;
         }
         segment.Model.DeleteSegment(segment);
         var deckType = FindDeckType(segment.Model.ModelDeckId);
         if (deckType == null) {
            return;
         }
         SaveDeckType(deckType);
      }

      private bool DeleteSegmentCanExecute(SegmentViewModel segment) {
         if (segment == null || segment.Model == null) {
            return false;
         }
         return segment.Model.Segments.Count > 1;
      }

      /// <summary>
      /// Handles every tree level in the selection, walking from the last item to the first. With
      /// more than one item, batch mode is switched on, so each SaveDeckType only queues its deck
      /// type. Restoring the flag in finally saves each queued deck type once. For example, three
      /// selected segments of one model give selectedCount 2, three deletions queue the same deck
      /// type once, and one save runs. If batch mode was already on, restoring true causes no save
      /// here.
      /// </summary>
      private void DeleteSelectedSegments() {
         if (this.SelectedItems == null || this.SelectedItems.Count == 0) {
            return;
         }
         // delete from the end to the beginning
         // multiple selected items fires multiple events, so set the selected model edit state to on, 
         // and do the save only once after the multiple deletions are complete.
         // NOTE: the previous state is restored after the loop.

         int selectedCount = SelectedItems.Count - 1;
         bool previousMultiCellEditAction = MultiCellEditAction;
         MultiCellEditAction = selectedCount > 0;
         try {
            for (int i = selectedCount; i >= 0; i--) {
               var item = SelectedItems[i];
               if (item is ModelDeckTypeCl) {
                  DeleteProductsExecute(item as ModelDeckTypeCl);
               }
               if (item is ModelProductViewModel) {
                  DeleteProductExecute(item as ModelProductViewModel);
               }
               if (item is ModelDeckModelsCl) {
                  DeleteModelExecute(item as ModelDeckModelsCl);
               }
               // Segments are skipped when they are the last one of their model, the same limit
               // DeleteSegmentCanExecute applies.
               if (item is SegmentViewModel && (item as SegmentViewModel).Model.Segments.Count > 1) {
                  DeleteSegmentExecute(item as SegmentViewModel);
               }
            }
         } finally {
            MultiCellEditAction = previousMultiCellEditAction;
         }
      }

      /// <summary>
      /// An empty selection still enables the command; DeleteSelectedSegments returns at once in
      /// that case.
      /// </summary>
      private bool DeleteSelectedSegmentsCanExecute() {
         if (CurrentCaseCl.Instance.IsReadOnly) {
            return false;
         }
         if (SelectedItems == null) {
            return false;   
         }
         return true;
      }

      /// <summary>
      /// The event handler signature returns a bool, and these handlers return false after
      /// reloading.
      /// </summary>
      private bool OnLoginComplete(object sender, PhdEventArgs<string> ea) {
         LoadData();
         return false;
      }

      private void OnRefreshAfterImport(object sender, PhdEventArgs<string> ea) {
         LoadData();
      }
      private bool OnCaseListRefreshed(object sender, PhdEventArgs<string> ea) {
         LoadData();
         return false;
      }

      private void OnNewProductAdded(object sender, PhdEventArgs<CorpProductCl> ea) {
         LoadData();
      }

      /// <summary>
      /// Saves the deck type that owns the updated model. The change is reported through
      /// DeckEditorHelper only when a case is open, meaning CurrentCaseId is above 0. SaveDeckType
      /// fires "ModelAdded", not "ModelUpdated", so saving here does not call this handler again.
      /// </summary>
      private bool ModelUpdatedHandler(object sender, PhdEventArgs<ModelDeckModelsCl> ea) {
         var model = ea.Data as ModelDeckModelsCl;
         if (model == null) {
            return false;
         }
         var deckType = FindDeckType(model.ModelDeckId);
         if (deckType == null) {
            return false;
         }
         SaveDeckType(deckType);
         // Report the change if processing a current case deck
         if (CurrentUser.CurrentCaseId > 0) {
            DeckEditorHelper.ReportModelChange(model, RecordStatus.Change);
         }
         return false;
      }

      /// <summary>
      /// Loads each models' data
      /// </summary>
      private void LoadModels() {
         // Rebuilds the whole tree from scratch. Three groups with fixed labels are created, and
         // each deck type goes to one of them by label. Under each deck type, products come from
         // the distinct (product id, label) pairs of its model decks, and each product gets every
         // model deck with its id, along with their segments. Groups without deck types are left
         // out. The rest are added in the order price and expense, escalation, shrinkage.
         _models.Clear();
         var priceExpenseModel = new ModelViewModel("Price & Expense Models");
         var escalationModel = new ModelViewModel("Escalation Models");
         var shrinkageModel = new ModelViewModel("Shrinkage Models");
         var deckTypes = ModelDeckTypesClass.ModelDeckTypesClassInstance.getAll();
         foreach (var deckType in deckTypes) {
            // Cast into domain model
            var deckTypeCl = (ModelDeckTypeCl)deckType;
            // Create products observable collection
            deckTypeCl._products = new SortableObservableCollection<ModelProductViewModel>();
            // Generate the list of menu items with commands for adding new products
            var addProductMenuItems = GenerateAddProductMenuItems(_availableProducts, deckTypeCl);
            deckTypeCl.AddProductMenuItems = addProductMenuItems;
            deckTypeCl.AddAllProductCommand = new DelegateCommand<ModelDeckTypeCl>(AddAllProductExecute);
            // Group all model decks associated with the deck type by product
            var productsCollection = deckType.ModelDeckList.Select(model => new KeyValuePair<int, string>(model.CorpProductId, model.ProductLabel)).Distinct();
            foreach (var product in productsCollection) {
               // Create new product view model and reference back to parent model deck type
               var productViewModel = new ModelProductViewModel(deckTypeCl) { ProductLabel = product.Value, ProductId = product.Key };
               deckTypeCl._products.Add(productViewModel);
               // Create all the populated decks with their associated segments
               foreach (var modelDeck in deckType.ModelDeckList.Where(model => model.CorpProductId == product.Key)) {
                  // Each struc is converted into the model view model, and display flags derived
                  // from the deck type and the action are set on it. The same flags are copied
                  // onto every segment below.
                  var modelDeckViewModel = (ModelDeckModelsCl)modelDeck;
                  modelDeckViewModel.DeckTypeLabel = deckTypeCl.ModelDeckLabel;
                  modelDeckViewModel.SourceOptions = GenerateModelOptions(modelDeckViewModel, deckTypeCl.ModelDeckLabel);
                  // GenerateModelOptions falls back to the first currency when the model's
                  // currency is not listed, so the symbol always comes from a selected currency.
                  modelDeckViewModel.CurrencyText = ModelDeckModelsCl.GetCurrencySymbol(modelDeckViewModel.SourceOptions.SelectedCurrency.Key);
                  modelDeckViewModel.IsPercent = modelDeckViewModel.Action == Deck_ActionsEnum.Deck_Pct;
                  modelDeckViewModel.IsEnergyFactor = deckTypeCl.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor || modelDeck.IsEnergy;
                  if (modelDeckViewModel.IsEnergyFactor) {
                     modelDeckViewModel.UnitText = modelDeckViewModel.SourceOptions.SelectedUnit.Value;
                  }
                  modelDeckViewModel.DisplayShrinkageTextBlock = modelDeckViewModel.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add;
                  modelDeckViewModel.DisplayAddEscalationTextBlock = (modelDeckViewModel.DeckTypesId == (int)DeckTypesEnum.Deck_Add_Escalation ||
                                                                      modelDeckViewModel.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Escalation);
                  modelDeckViewModel.HideUnitText = modelDeckViewModel.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential;
                  // Generate all the mode deck's segments using the type specific view model
                  foreach (ModelDeckSegmentStruc modelDeckSegment in modelDeck.SegmentList) {
                     var segmentViewModel = new SegmentViewModel(modelDeckSegment, modelDeckViewModel) {
                        CurrencyText = modelDeckViewModel.CurrencyText,
                        UnitText = modelDeckViewModel.UnitText,
                        IsEnergyFactor = modelDeckViewModel.IsEnergyFactor,
                        DisplayShrinkageTextBlock = modelDeckViewModel.DisplayShrinkageTextBlock,
                        DisplayAddEscalationTextBlock = modelDeckViewModel.DisplayAddEscalationTextBlock,
                        HideUnitText = modelDeckViewModel.HideUnitText,
                        IsPercent = modelDeckViewModel.Action == Deck_ActionsEnum.Deck_Pct
                     };
                     // The previous segment is the last one already in Segments, so this relies on
                     // the list being built in sequence order.
                     if (segmentViewModel.Sequence > 1) {
                        segmentViewModel.MinStartDate = modelDeckViewModel.Segments[modelDeckViewModel.Segments.Count - 1].StartDate.AddMonths(1);
                     }
                     modelDeckViewModel.Segments.Add(segmentViewModel);
                  }
                  // UpdateSegments(0) runs over the complete list starting at the first segment.
                  // Only after that are the segments flagged Initialized and the model
                  // initialized.
                  modelDeckViewModel.UpdateSegments(0);
                  foreach (var segment in modelDeckViewModel.Segments) {
                     segment.Initialized = true;
                  }
                  modelDeckViewModel.Initialize();
                  productViewModel._Models.Add(modelDeckViewModel);
               }
            }
            // Determine the parent model based on the deck type.
            if (deckTypeCl.ModelDeckLabel.Contains("Escalation")) {
               escalationModel._deckTypes.Add(deckTypeCl);
            } else if (deckTypeCl.ModelDeckLabel.Contains("Shrinkage")) {
               shrinkageModel._deckTypes.Add(deckTypeCl);
            } else {
               priceExpenseModel._deckTypes.Add(deckTypeCl);
            }
         }
         // Add each parent typed model if it has deck types
         if (priceExpenseModel._deckTypes.Any()) {
            _models.Add(priceExpenseModel);
         }
         if (escalationModel._deckTypes.Any()) {
            _models.Add(escalationModel);
         }
         if (shrinkageModel._deckTypes.Any()) {
            _models.Add(shrinkageModel);
         }
      }

      private void ReloadProducts() {
         foreach (ModelViewModel model in Models) {
            foreach (ModelDeckTypeCl deckType in model.DeckTypes) {
               // Generate the list of menu items with commands for adding new products
               deckType.AddProductMenuItems.Clear();
               deckType._products = new SortableObservableCollection<ModelProductViewModel>();
               var addProductMenuItems = GenerateAddProductMenuItems(_availableProducts, deckType);
               deckType.AddProductMenuItems = addProductMenuItems;
               deckType.AddAllProductCommand = new DelegateCommand<ModelDeckTypeCl>(AddAllProductExecute);
               // Group all model decks associated with the deck type by product
               var productsCollection = deckType._modelDeckList.Select(deckModel => new KeyValuePair<int, string>(deckModel.CorpProductId, deckModel.ProductLabel)).Distinct();
               foreach (var product in productsCollection) {
                  // Create new product view model and reference back to parent model deck type
                  var productViewModel = new ModelProductViewModel(deckType) { ProductLabel = product.Value, ProductId = product.Key };
                  deckType._products.Add(productViewModel);
               }
            }
         }
      }

      /// <summary>
      /// Loads all products that have a matching model
      /// </summary>
      private void LoadAvailableProducts() {
         // get new for the product viewmodel call
         _availableProducts = CorpProductClass.CorpProductClassInstance.getAllForModels();
      }

      #region GridCommands

      /// <summary>
      /// Creates a new unsaved model with one segment under the deck type, creating the product row
      /// if needed. The link date is the case start date when it exists and falls before the report
      /// date, and the report date otherwise. The label is unique within the deck type and product.
      /// The unit, action, options, currency and display flags are derived here. The model is
      /// marked Insert and handed to the deck type at once, while adding it to the product row and
      /// expanding its path are posted to the dispatcher.
      /// </summary>
      private void AddModel(ModelDeckTypeCl deckType, CorpProductStruc product) {
         if (deckType == null) {
            // The deck type is required. A null product is not checked here.
            throw new ArgumentNullException(nameof(deckType));
         }
         var startDate = CurrentCaseCl.Instance.StartDate?.HardDate;
         var rptDate = CurrentCaseCl.Instance.RptDate;
         // For example, a start date earlier than the report date links the model to the start
         // date; an equal or later start date, or none, links it to the report date.
         var linkDate = startDate.HasValue && startDate.Value < rptDate ? CurrentCaseCl.Instance.StartDate : (CorpLinkDateCl)CurrentCaseCl.Instance.RptDate;
         // Find the product view model, or create one
         var productViewModel = deckType._products.FirstOrDefault(prod => prod.ProductId == product.CorpProductId);
         if (productViewModel == null) {
            productViewModel = new ModelProductViewModel(deckType) { ProductId = product.CorpProductId, ProductLabel = product.Label };
            deckType._products.Add(productViewModel);
         }
         // Create a defaulted model deck struc,ensure it has a segment list, and cast into the view model
         var newModelStruc = new ModelDeckModelsStruc() { SegmentList = new phdBaseListCl<ModelDeckSegmentStruc>() };
         ModelDeckModelsCl viewModel = newModelStruc;
         var deckTypeId = deckType.CorpDeckTypesId;
         viewModel.Initialize();
         viewModel.IsPublished = true;
         viewModel.DeckTypesId = deckType.CorpDeckTypesId;
         viewModel.DeckTypeLabel = deckType.ModelDeckLabel;
         viewModel.ProductLabel = product.Label;
         viewModel.CorpProductId = product.CorpProductId;
         viewModel.StartDate = linkDate;
         viewModel.Label = GetNewModelLabel(viewModel.DeckTypesId, product.CorpProductId);
         viewModel.CapValue = 0.0;
         viewModel.CurrencyId = CorpCurrencyViewModel.GetDefaultCurrencyId();
         // Energy-factor deck types take the default convention's unit for the product looked up
         // as "Energy_Factor". Every other deck type takes the base unit of the chosen product
         // under the default convention.
         if (deckTypeId == (int)DeckTypesEnum.Deck_Energy_Factor) {
            viewModel.UnitId = ProductsFunc.UnitId(CorpConventionViewModel.GetDefaultId(), 
               ProductsFunc.ProductId("Energy_Factor"));
         } else {
            viewModel.UnitId = ProductsFunc.BaseUnitId(CorpConventionViewModel.GetDefaultId(), product.CorpProductId);
         }
         viewModel.Action = GetDefaultAction(deckType.CorpDeckTypesId);
         viewModel.SourceOptions = GenerateModelOptions(viewModel, deckType.ModelDeckLabel);
         viewModel.CurrencyText = ModelDeckModelsCl.GetCurrencySymbol(viewModel.SourceOptions.SelectedCurrency.Key);
         var matchedUnit = viewModel.SourceOptions.Units.FirstOrDefault(unit => unit.Key == viewModel.UnitId);
         // A missing unit gives a default pair with a null Value. In that case the options' own
         // default, which is the first unit, is kept.
         viewModel.SourceOptions.SelectedUnit = matchedUnit.Value != null ? matchedUnit : viewModel.SourceOptions.SelectedUnit;
         var selectedUnit = viewModel.SourceOptions.SelectedUnit;
         if (!string.IsNullOrEmpty(selectedUnit.Value)) {
            viewModel.SourceOptions.SelectedUnit = selectedUnit;
            viewModel.UnitText = viewModel.SourceOptions.SelectedUnit.Value;
         } else {
            // When the selected unit has no text, the model's UnitId is switched to that option's
            // key, so the id and the displayed unit agree.
            viewModel.UnitId = viewModel.SourceOptions.SelectedUnit.Key;
            viewModel.UnitText = viewModel.SourceOptions.SelectedUnit.Value;
         }
         var productType = ProductsFunc.ProductType(viewModel.CorpProductId);
         viewModel.IsPercent = viewModel.Action == Deck_ActionsEnum.Deck_Pct;
         // A model counts as an energy factor when its deck type is the energy-factor type, or
         // when it is a gas price model whose unit is GJ or MMBtu.
         viewModel.IsEnergyFactor = deckTypeId == (int)DeckTypesEnum.Deck_Energy_Factor ||
            (deckTypeId == (int)DeckTypesEnum.Deck_Price && productType == Product_TypesEnum.Gas && 
            (viewModel.UnitId == (int)CorpUnitsEnum.GJ || viewModel.UnitId == (int)CorpUnitsEnum.MMBtu 
            || viewModel.UnitId == (int)CorpUnitsEnum.GJ));
         viewModel.DisplayShrinkageTextBlock = viewModel.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add;
         viewModel.DisplayAddEscalationTextBlock = (viewModel.DeckTypesId == (int)DeckTypesEnum.Deck_Add_Escalation ||
                                                    viewModel.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Escalation);
         viewModel.HideUnitText = viewModel.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential;
         //resetting date to case evaluate date, because in this function it was getting changed to current date.
         viewModel.StartDate.HardDate = CurrentCaseCl.Instance.LaterDate.HardDate;
         viewModel.StartDate.LinkDateType = LinkDateType.Deck;
         viewModel.StartDate.LinkType = Link_DatesEnum.Link_Hard;
         viewModel.Dirty = RecordStatus.Insert;
         // The model is marked Insert before its first segment is added, and the deck type
         // receives it afterwards.
         viewModel.AddSegment();
         // Add model to deck type
         deckType.AddModelDeck(viewModel);
         // The posted callback runs after this method returns. ItemToEdit below is raised before
         // the model is in the product's Models. The Contains check stops the struc from being
         // listed twice if it is already in the deck type's list.
         Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((p) => {
            productViewModel._Models.Add(viewModel);
            var deckTypeStruc = (ModelDeckTypesStruc)deckType;
            if (!deckTypeStruc.ModelDeckList.Contains(newModelStruc))
               deckTypeStruc.ModelDeckList.Add(newModelStruc);
            ExpandItem(deckType);
            ExpandItem(productViewModel);
            ExpandItem(viewModel);
            return null;
         }), null);
         ItemToEdit = new KeyValuePair<object, string>(viewModel, ModelLabelFieldName);
      }

      /// <summary>
      /// Models that DeleteModel refuses to delete stay on the product, and then the product itself
      /// is kept. Otherwise the product is collapsed, removed from its deck type and disposed.
      /// </summary>
      private void DeleteProduct(ModelProductViewModel product) {
         if (product == null) {
            return;
         }
         DeleteModelsFromProduct(product);
         if (product._Models.Count > 0) {
            return;
         }
         if (ExpandedItems.Contains(product)) {
            ExpandedItems.Remove(product);
         }
         product.DeckType.Products.Remove(product);
         product.Dispose();
      }

      /// <summary>
      /// Removes models associated with a product. Marks each model's dirty state as needing to be deleted
      /// </summary>
      /// <param name="product"></param>
      private void DeleteModelsFromProduct(ModelProductViewModel product) {
         if (product == null) {
            return;
         }
         // The loop runs from the end because DeleteModel removes each model from product._Models.
         for (int i = product._Models.Count - 1; i >= 0; i--) {
            var model = product._Models[i];
            DeleteModel(product, model);
         }
      }

      /// <summary>
      /// Removes the specified model. Marks its dirty state as needing to be deleted
      /// </summary>
      /// <param name="model"></param>
      private void DeleteModel(ModelProductViewModel product, ModelDeckModelsCl model) {
         // A model the data class reports as in use is kept and an error dialog names it.
         // Otherwise it is collapsed, marked Delete, and removed from the product and from the
         // deck type's model list. Nothing is written here; callers save the deck type afterwards.
         if (model == null) {
            return;
         }
         if (ModelDeckTypesClass.ModelDeckTypesClassInstance.InUse(model.ModelDeckId)) {
            var message = string.Format(UIResources.ModelEditorModelInUseNotification, model.Label);
            InteractionService.Instance.ShowNotificationDialog(InteractionKey, message, "ERROR", null);
            return;
         }
         if (ExpandedItems.Contains(model)) {
            ExpandedItems.Remove(model);
         }
         model.Dirty = RecordStatus.Delete;
         product.Models.Remove(model);
         product.DeckType.ModelDeckList.Remove(model);
      }

      /// <summary>
      /// Commands created without a CanExecute delegate are always enabled. Commands with one call
      /// it to decide.
      /// </summary>
      private void InitializeCommands() {
         ToggleModelsExpansionCommand = new DelegateCommand<bool>(ToggleModelsExpansionExecute);
         AddProductCommand = new DelegateCommand<KeyValuePair<int, ModelDeckTypeCl>>(AddProductExecute);
         AddSegmentCommand = new DelegateCommand<ModelDeckModelsCl>(AddSegmentExecute);
         InsertSegmentCommand = new DelegateCommand(InsertSegmentExecute, InsertSegmentCanExecute);
         InsertCopiedSegmentCommand = new DelegateCommand(InsertCopiedSegmentExecute, InsertCopiedSegmentCanExecute);
         DeleteProductCommand = new DelegateCommand<ModelProductViewModel>(DeleteProductExecute);
         DeleteProductsCommand = new DelegateCommand<ModelDeckTypeCl>(DeleteProductsExecute, DeleteProductsCanExecute);
         DeleteModelCommand = new DelegateCommand<ModelDeckModelsCl>(DeleteModelExecute);
         DeleteSegmentCommand = new DelegateCommand<SegmentViewModel>(DeleteSegmentExecute, DeleteSegmentCanExecute);
         DeleteSelectedSegmentsCommand = new DelegateCommand(DeleteSelectedSegments, DeleteSelectedSegmentsCanExecute);
      }
      #endregion

      #region Helpers
      /// <summary>
      /// Generates a list of menu items. Adds command for adding products to the specified model and parameter for the specified product.
      /// Models assigned to products in add model menu are filtered by product type
      /// </summary>
      /// <param name="products"></param>
      /// <param name="deckType"></param>
      /// <returns></returns>
      private ObservableCollection<MenuItemViewModel> GenerateAddProductMenuItems(IEnumerable<CorpProductStruc> products, ModelDeckTypeCl deckType) {
         if (products == null) {
            return new ObservableCollection<MenuItemViewModel>();
         }
         IEnumerable<MenuItemViewModel> collection;
         if (deckType.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent || deckType.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Add) {
            collection = products.Where(x => x.TypeOf == Product_TypesEnum.Gas || x.TypeOf == Product_TypesEnum.Non_Gas)
            .Select(product => new MenuItemViewModel() {
               Description = product.Label,
               Command = AddProductCommand,
               CommandParameter = new KeyValuePair<int, ModelDeckTypeCl>(product.CorpProductId, deckType)
            });
         } else if (deckType.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor) {
            collection = products.Where(x => x.TypeOf == Product_TypesEnum.Gas)
            .Select(product => new MenuItemViewModel() {
               Description = product.Label,
               Command = AddProductCommand,
               CommandParameter = new KeyValuePair<int, ModelDeckTypeCl>(product.CorpProductId, deckType)
            });
         } else {
            collection = products
            .Select(product => new MenuItemViewModel() {
               Description = product.Label,
               Command = AddProductCommand,
               CommandParameter = new KeyValuePair<int, ModelDeckTypeCl>(product.CorpProductId, deckType)
            });
         }
         return new ObservableCollection<MenuItemViewModel>(collection);
      }

      /// <summary>
      /// Sets the initial expanded elements of the tree
      /// </summary>
      private void SetInitialExpansion() {
         // Expands every deck type and product row. Top-level groups and model rows are left
         // collapsed.
         foreach (ModelViewModel model in Models) {
            foreach (ModelDeckTypeCl deckType in model.DeckTypes) {
               ExpandedItems.Add(deckType);
               foreach (var product in deckType.Products) {
                  ExpandedItems.Add(product);
               }
            }
         }
      }

      /// <summary>
      /// Determines if the specified model exists based on label and deck type type
      /// </summary>
      /// <param name="label"></param>
      /// <param name="deckTypeId"></param>
      /// <returns></returns>
      private bool ModelExists(string label, int deckTypeId, int productId) {
         if (string.IsNullOrWhiteSpace(label)) {
            return false;
         }
         var modelLabel = label.Trim();
         foreach (ModelViewModel model in Models) {
            foreach (ModelDeckTypeCl deckType in model.DeckTypes) {
               if (deckType.CorpDeckTypesId == deckTypeId) {
                  if (deckType._products.Any(product => product.ProductId == productId && product._Models.Any(deckModel => deckModel.Label.Trim() == modelLabel))) {
                     return true;
                  }
               }
            }
         }
         return false;
      }

      /// <summary>
      /// The first check runs before the duplicate check so that keeping a model's current
      /// non-blank name does not match the model itself. An empty string means valid, and data
      /// items that are not models are never rejected. A blank name, or one already used in the
      /// same deck type and product, returns the matching resource message.
      /// </summary>
      private string ValidateModelName(object dataItem, string oldValue, string newValue) {
         if (oldValue != null && oldValue.Trim() == newValue.Trim() && !string.IsNullOrWhiteSpace(newValue)) {
            return string.Empty;
         }
         var model = dataItem as ModelDeckModelsCl;
         if (model == null) {
            return string.Empty;
         }
         if (string.IsNullOrWhiteSpace(newValue)) {
            return UIResources.ModelEditorModelNameEmptyError;
         }
         if (ModelExists(newValue, model.DeckTypesId, model.CorpProductId)) {
            return UIResources.ModelEditorModelNameExistsError;
         }
         return string.Empty;
      }
      
      /// <summary>
      /// Generates a model label that does not already exist based on the deck type and product id
      /// </summary>
      /// <param name="deckTypesId"></param>
      /// <param name="productId"></param>
      /// <returns></returns>
      private string GetNewModelLabel(int deckTypesId, int productId) {
         // The plain resource label is used when it is free. Otherwise a format string is built by
         // appending the count resource to it, and counts 1, 2, 3 and so on are tried until
         // ModelExists reports no match. For example, if the plain label and count 1 are taken,
         // count 2 is returned.
         string modelLabel = UIResources.ModelEditorNewModelLabel;
         bool modelLabelExists = ModelExists(modelLabel, deckTypesId, productId);
         // If the model label does not exist return it immediately
         if (!modelLabelExists) {
            return modelLabel;
         }
         int count = 1;
         string countLabel = UIResources.ModelEditorNewModelLabel + UIResources.ModelEditorNewModelCount;
         while (modelLabelExists) {
            modelLabel = string.Format(countLabel, count);
            modelLabelExists = ModelExists(modelLabel, deckTypesId, productId);
            count++;
         }
         return modelLabel;
      }

      /// <summary>
      /// Selects and scrolls to the specified item
      /// </summary>
      /// <param name="item"></param>
      private void SelectItem(object item) {
         // Leaves exactly one selected item. A missing collection is created through the setter so
         // the change handler gets attached. The Add still passes through
         // OnSelectedItemsCollectionChanged, which never removes a lone item because it cannot
         // conflict with itself.
         if (SelectedItems == null) {
            SelectedItems = new ObservableCollection<object>() { item };
            return;
         }
         // remove all previous highlights
         SelectedItems.Clear();
         SelectedItems.Add(item);   
      }

      /// <summary>
      /// Expands the specified item
      /// </summary>
      /// <param name="item"></param>
      private void ExpandItem(object item) {
         // Skips null items and items already present, so ExpandedItems holds each item at most
         // once when it is filled through this method.
         if (item == null || ExpandedItems.Contains(item)) {
            return;
         }
         ExpandedItems.Add(item);
      }

      /// <summary>
      /// Retrieves the default action base on the specified deck type id
      /// </summary>
      /// <param name="deckTypeId"></param>
      /// <returns></returns>
      private Deck_ActionsEnum GetDefaultAction(int deckTypeId) {
         // Percentage deck types default to Deck_Pct, expense and additive types to Deck_Add, and
         // energy factor and any unlisted type to Deck_Multi.
         switch (deckTypeId) {
            case (int)DeckTypesEnum.Deck_Shrinkage_Percent:
            case (int)DeckTypesEnum.Deck_Percent_Differential:
            case (int)DeckTypesEnum.Deck_Percent_Escalation:
               return Deck_ActionsEnum.Deck_Pct;
            case (int)DeckTypesEnum.Deck_Expense:
            case (int)DeckTypesEnum.Deck_Add_Escalation:
            case (int)DeckTypesEnum.Deck_Shrinkage_Add:
               return Deck_ActionsEnum.Deck_Add;
            case (int)DeckTypesEnum.Deck_Energy_Factor:
            default:
               return Deck_ActionsEnum.Deck_Multi;
         }
      }

      /// <summary>
      /// Generates a model options view model based on the provided model and deck type label. Sets the appropriate properties, 
      /// commands, and selected options
      /// </summary>
      /// <param name="model"></param>
      /// <param name="deckTypeLabel"></param>
      /// <returns></returns>
      private ModelOptionsViewModel GenerateModelOptions(ModelDeckModelsCl model, string deckTypeLabel) {
         // set up the model's options
         var title = string.Format(UIResources.ModelOptionsTitleLabel, deckTypeLabel);
         // The unit list depends on the deck type and the product type: energy units for energy
         // factor, gas price units for gas price models, other gas units for other gas models, and
         // per-product units for non-gas. Duplicate unit or currency ids keep their first label.
         // Display flags are set per deck type; flags a case does not set keep the values the
         // options object starts with, except currency, which starts visible.
         var ModelOptions = new ModelOptionsViewModel { Title = title };
         DeckTypesEnum deckType = (DeckTypesEnum)model.DeckTypesId;
         Product_TypesEnum productType = ProductsFunc.ProductType(model.CorpProductId);
         List<ModelUnits> units;
         if (deckType == DeckTypesEnum.Deck_Energy_Factor) {
            units = UnitsForModels.gasUnits(DeckModelUnitTypeEnum.Energy).ToList();
         } else if (productType == Product_TypesEnum.Gas) {
            if (deckType == DeckTypesEnum.Deck_Price) {
               units = UnitsForModels.gasUnitPriceModels().ToList();
            } else {
               units = UnitsForModels.gasUnits(DeckModelUnitTypeEnum.Volume).ToList();
            }
         } else {
            // get the values for the product type
            units = UnitsForModels.nonGasUnits(model.CorpProductId).ToList();
         }
         foreach (var unit in units) {
            if (!ModelOptions.Units.ContainsKey(unit.UnitId)) {
               ModelOptions.Units.Add(unit.UnitId, unit.Label);
            }
         }
         foreach (var currency in ModelDeckTypesClass.ModelDeckTypesClassInstance.CurrencyList) {
            if (!ModelOptions.Currencies.ContainsKey(currency.CorpCurrencyId)) {
               ModelOptions.Currencies.Add(currency.CorpCurrencyId, currency.Label);
            }
         }
         // Set default values and state of controls
         ModelOptions.DisplayCurrency = true;
         switch (deckType) {
            case DeckTypesEnum.Deck_Percent_Escalation:
               ModelOptions.DisplayAction = true;
               ModelOptions.DisplayUnits = false;
               ModelOptions.DisplayCurrency = false;
               ModelOptions.DisplayFixed = true;
               ModelOptions.DisplayMajorPhaseCap = true;
               ModelOptions.EnableMajorPhaseCap = !model.IsUsed;
               break;
            case DeckTypesEnum.Deck_Add_Escalation:
               ModelOptions.DisplayUnits = false;
               ModelOptions.DisplayCurrency = false;
               ModelOptions.DisplayAction = false;
               ModelOptions.DisplayFixed = true;
               ModelOptions.DisplayMajorPhaseCap = true;
               ModelOptions.EnableMajorPhaseCap = false;
               break;
            case DeckTypesEnum.Deck_Expense:
               ModelOptions.DisplayFixed = false;
               ModelOptions.DisplayAction = true;
               ModelOptions.DisplayCurrency = false;
               break;
            case DeckTypesEnum.Deck_Percent_Differential:
               ModelOptions.DisplayFixed = true;
               ModelOptions.DisplayAction = true;
               ModelOptions.DisplayCurrency = false;
               break;
            case DeckTypesEnum.Deck_Shrinkage_Add:
               ModelOptions.DisplayAction = true;
               ModelOptions.DisplayCurrency = false;
               break;
            case DeckTypesEnum.Deck_Shrinkage_Percent:
               ModelOptions.DisplayFixed = false;
               ModelOptions.DisplayAction = false;
               ModelOptions.DisplayCurrency = false;
               break;
            case DeckTypesEnum.Deck_Energy_Factor:
               ModelOptions.DisplayCurrency = false;
               break;
         }
         // Deck_Price and Deck_Add_Differential match no case, so their action list stays empty.
         switch (deckType) {
            case DeckTypesEnum.Deck_Percent_Differential:
            case DeckTypesEnum.Deck_Expense:
            case DeckTypesEnum.Deck_Percent_Escalation:
            case DeckTypesEnum.Deck_Add_Escalation:
               ModelOptions.Actions.Add((int)Deck_ActionsEnum.Deck_Add, UIResources.ModelActionAddLabel);
               ModelOptions.Actions.Add((int)Deck_ActionsEnum.Deck_Pct, UIResources.ModelActionPercentLabel);
               break;
            case DeckTypesEnum.Deck_Shrinkage_Add:
               ModelOptions.Actions.Add((int)Deck_ActionsEnum.Deck_Add, UIResources.ModelActionAddLabel);
               break;
            case DeckTypesEnum.Deck_Shrinkage_Percent:
               ModelOptions.Actions.Add((int)Deck_ActionsEnum.Deck_Pct, UIResources.ModelActionPercentLabel);
               break;
            case DeckTypesEnum.Deck_Energy_Factor:
               ModelOptions.Actions.Add((int)Deck_ActionsEnum.Deck_Multi, UIResources.ModelActionMultiplyLabel);
               break;
         }
         ModelOptions.Fixed = model.FixedEscalation;
         // The major-phase cap is reported as set only for models not in use, matching
         // EnableMajorPhaseCap above.
         ModelOptions.MajorPhaseCap = !model.IsUsed && model.UntilMajorCap;
         // Select matching items based on properties in the model if they do not already have a value
         ModelOptions.SelectedAction = ModelOptions.Actions.FirstOrDefault(pair => pair.Key == (int)model.Action);
         if ((ModelOptions.SelectedAction.Key == 0) && (ModelOptions.Actions.Count > 0)) {
            ModelOptions.SelectedAction = ModelOptions.Actions.First();
         }
         ModelOptions.SelectedUnit = ModelOptions.Units.FirstOrDefault(unit => unit.Key == model.UnitId);
         if (ModelOptions.SelectedUnit.Key == 0) {
            ModelOptions.SelectedUnit = ModelOptions.Units.FirstOrDefault();
         }
         ModelOptions.SelectedCurrency = ModelOptions.Currencies.FirstOrDefault(currency => currency.Key == model.CurrencyId);
         if (ModelOptions.SelectedCurrency.Key == 0) {
            ModelOptions.SelectedCurrency = ModelOptions.Currencies.First();
         }
         // Default state to not dirty
         ModelOptions.IsDirty = false;
         return ModelOptions;
      }

      /// <summary>
      /// Returns the index of the selection. A selected row puts the index at the last
      /// segment of its model, or at the selected segment; the last selected row wins. With only
      /// cells selected, the first one counts and the index is at its segment, or 0 for a model.
      /// Callers add one more.
      /// </summary>
      private Tuple<int, ModelDeckModelsCl> GetInsertInfoFromSelection() {
         var insertIndex = 0;
         ModelDeckModelsCl model = null;
         if (SelectedItems != null) {
            if (SelectedItems.Any(s => s is ModelDeckModelsCl || s is SegmentViewModel)) {
               // For example, if the selected rows are segment 1 of model A and then model B with
               // 3 segments, model B is the last match and (2, B) is returned.
               var selectedItem = SelectedItems.LastOrDefault(s => s is ModelDeckModelsCl || s is SegmentViewModel);
               if (selectedItem is ModelDeckModelsCl) {
                  model = (ModelDeckModelsCl)selectedItem;
                  insertIndex = model.Segments.Count - 1;
               } else if (selectedItem is SegmentViewModel) {
                  var segment = (SegmentViewModel)selectedItem;
                  model = segment.Model;
                  insertIndex = model.Segments.IndexOf(segment);
               }
               return new Tuple<int, ModelDeckModelsCl>(insertIndex, model);
            }
         }

         // If insert not determined, then check selected fields for selection in the case where multiple cells are selected on a row but the row itself is not selected
         if (SelectedFields != null) {
            if (SelectedFields.Any(s => s.Value is ModelDeckModelsCl || s.Value is SegmentViewModel)) {
               var selectedItem = SelectedFields.FirstOrDefault(s => s.Value is ModelDeckModelsCl || s.Value is SegmentViewModel);
               if (selectedItem.Value is ModelDeckModelsCl) {
                  model = (ModelDeckModelsCl)selectedItem.Value;
                  insertIndex = 0;
               } else if (selectedItem.Value is SegmentViewModel) {
                  var segment = (SegmentViewModel)selectedItem.Value;
                  model = segment.Model;
                  insertIndex = model.Segments.IndexOf(segment);
               }
            }
         }
         // With no matching row or cell the result is (0, null), and callers stop when the model
         // is null.
         return new Tuple<int, ModelDeckModelsCl>(insertIndex, model);
      }

      /// <summary>
      /// Determines if the deck type has completed being added to the models list.
      /// If not it adds it to the list of models to save to the case.
      /// </summary>
      /// <param name="deckType"></param>
      /// <returns></returns>
      private bool CanSaveDeckType(ModelDeckTypeCl deckType) {
         // During a batch the deck type is queued at most once, compared by reference, and the
         // save is refused. The queue is run by the MultiCellEditAction setter.
         if (MultiCellEditAction) {
            if (!_saveDeckTypesList.Any(m => m == deckType)) {
               _saveDeckTypesList.Add(deckType);
            }
            return false;
         }
         return true;
      }

      /// <summary>
      /// Called to save updated deck type data back to the database
      /// </summary>
      /// <param name="deckType"></param>
      private void SaveDeckType(ModelDeckTypeCl deckType) {
         // Null deck types and deck types queued during a batch are not written. Otherwise the
         // whole deck type struc goes to setById inside a mouse transaction, and the struc that
         // comes back is applied to the deck type. Errors are shown in a dialog and not rethrown.
         // The finally block ends the transaction and fires "ModelAdded" even when the write
         // failed.
         if (deckType == null) {
            return;
         }
         if (!CanSaveDeckType(deckType)) {
            return;
         }
         try {
            // it takes a while
            MouseManager.StartTransaction();
            deckType.SetStruc(ModelDeckTypesClass.ModelDeckTypesClassInstance.setById((ModelDeckTypesStruc)deckType));
         } catch (Exception e) {
            ShowDataError(e.ExceptionInfo(true));
         } finally {
            MouseManager.EndTransaction(true);
            EventMgr.Fire("ModelAdded", this, new PhdEventArgs<ModelDeckTypeCl>("ModelAdded", deckType));
         }
      }

      private void ShowDataError(string message) {
         InteractionService.Instance.ShowNotificationDialog(InteractionKey, message, "ERROR", null);
      }
      #endregion
      #region IDataGridEditorViewModel
      //Multiple cell edit. This will prevent Collection Changed event inside SortableObservableCollection.
      //When all entries are done, then we will check the property and do OnCollectionChanged event, to make
      //Sure everything is recalculated.
      public bool MultiCellEditAction {
         // Setting the current value does nothing. The flag is copied to the static
         // ModelDeckModelsCl.MultipleEditsAction, so every model sees it. On the change to false
         // the field is already false, so each queued SaveDeckType really writes instead of
         // queueing again. The queue is then cleared on either change, so a new batch starts
         // empty.
         get { return _multiCellEditAction; }
         set {
            if (_multiCellEditAction == value)
               return;
            _multiCellEditAction = value;
            ModelDeckModelsCl.MultipleEditsAction = _multiCellEditAction;
            if (!_multiCellEditAction) {
               foreach (var deckType in _saveDeckTypesList) {
                  SaveDeckType(deckType);
               }
            }
            _saveDeckTypesList.Clear();
         }
      }

      /// <summary>
      /// Tags the paste items built in FilterPasteData with the grid type they belong to.
      /// </summary>
      public GridOptions GridEditorType {
         get { return GridOptions.DeckModels; }
      }

      public bool AddRow(int rowIndex, GridAddRowPositionEnum addRowPosition) {
         return true;
      }

      /// <summary>
      /// The presenter, the row list and the prompt flag are not used. The current SelectedItems
      /// are deleted when allowed, and true is returned either way.
      /// </summary>
      public bool DeleteRow(DataPresenterBase presenter, List<object> rowsToDelete, bool showPrompt) {
         if (DeleteSelectedSegmentsCanExecute()) {
            DeleteSelectedSegments();
         }
         return true;
      }

      public Action<GridAddRowPositionEnum?> InsertPasteAction { get; private set; }

      public void AssignInsertPasteAction(Action<GridAddRowPositionEnum?> action) {
         InsertPasteAction = action;
      }

      /// <summary>
      /// Deck types waiting for a save during a batch. The field initializer runs before the
      /// constructor body, so the list exists before LoadData or any command can reach
      /// SaveDeckType.
      /// </summary>
      private List<ModelDeckTypeCl> _saveDeckTypesList = new List<ModelDeckTypeCl>();

      #endregion
      #region Copy Paste
      /// <summary>
      /// Replaces the grid's copied rows with segment-shaped rows. Each selected row is expanded
      /// down to its segments, and copiedSegments makes sure a segment reached twice, say through
      /// its model and through itself, is copied once. A directly selected segment gets its own
      /// header row when headers are included and raw values when they are not. If nothing was
      /// produced, the original rows are left in place.
      /// </summary>
      public void FilterCopiedData(DataGridClipboardData clipboardData, bool includeHeaders) {
         //we only need to copy segment data
         List<SegmentViewModel> copiedSegments = new List<SegmentViewModel>();
         var copiedData = new List<DataGridClipboardRowData>();
         foreach (var clipboardRow in clipboardData.RowData) {
            if (clipboardRow.DataItem is ModelViewModel) {
               CopyData(copiedData, (ModelViewModel)clipboardRow.DataItem, copiedSegments, includeHeaders);
            } else if (clipboardRow.DataItem is ModelDeckTypeCl) {
               CopyData(copiedData, (ModelDeckTypeCl)clipboardRow.DataItem, copiedSegments, includeHeaders);
            } else if (clipboardRow.DataItem is ModelProductViewModel) {
               CopyData(copiedData, (ModelProductViewModel)clipboardRow.DataItem, copiedSegments, includeHeaders);
            } else if (clipboardRow.DataItem is ModelDeckModelsCl) {
               CopyData(copiedData, (ModelDeckModelsCl)clipboardRow.DataItem, copiedSegments, includeHeaders);
            } else if (clipboardRow.DataItem is SegmentViewModel) {
               CopyData(copiedData, (SegmentViewModel)clipboardRow.DataItem, copiedSegments, includeHeaders, !includeHeaders);
            }
         }
         if (copiedData.Any()) {
            clipboardData.RowData.Clear();
            clipboardData.RowData.AddRange(copiedData);
         }
      }

      /// <summary>
      /// With headers, this group, and the deck type and product below it, each add a single-cell
      /// row holding their label, then recurse into their children. Each new row's index is the
      /// current row count.
      /// </summary>
      public void CopyData(List<DataGridClipboardRowData> clipboardData, ModelViewModel dataItem, List<SegmentViewModel> copiedSegments, bool includeHeaders) {
         if (dataItem == null) {
            return;
         }
         if (includeHeaders) {
            var newColumnData = new DataGridClipboardRowData(clipboardData.Count);
            newColumnData.AddCell(dataItem.Label, newColumnData.CellData.Count, TypeCode.String, null);
            clipboardData.Add(newColumnData);
         }
         foreach (ModelDeckTypeCl deckType in dataItem.DeckTypes) {
            CopyData(clipboardData, deckType, copiedSegments, includeHeaders);
         }
      }

      public void CopyData(List<DataGridClipboardRowData> clipboardData, ModelDeckTypeCl dataItem, List<SegmentViewModel> copiedSegments, bool includeHeaders) {
         if (dataItem == null) {
            return;
         }
         if (includeHeaders) {
            var newColumnData = new DataGridClipboardRowData(clipboardData.Count);
            newColumnData.AddCell(dataItem.ModelDeckLabel, newColumnData.CellData.Count, TypeCode.String, null);
            clipboardData.Add(newColumnData);
         }
         foreach (ModelProductViewModel product in dataItem.Products) {
            CopyData(clipboardData, product, copiedSegments, includeHeaders);
         }
      }

      public void CopyData(List<DataGridClipboardRowData> clipboardData, ModelProductViewModel dataItem, List<SegmentViewModel> copiedSegments, bool includeHeaders) {
         if (dataItem == null) {
            return;
         }
         if (includeHeaders) {
            var newColumnData = new DataGridClipboardRowData(clipboardData.Count);
            newColumnData.AddCell(dataItem.ProductLabel, newColumnData.CellData.Count, TypeCode.String, null);
            clipboardData.Add(newColumnData);
         }
         foreach (ModelDeckModelsCl model in dataItem.Models) {
            CopyData(clipboardData, model, copiedSegments, includeHeaders);
         }
      }

      /// <summary>
      /// A model with no segments adds nothing, not even its header. With headers, the model row
      /// and a segment column-header row come first, and the segments follow without their own
      /// headers and as formatted text. Without headers the segments are raw values.
      /// </summary>
      public void CopyData(List<DataGridClipboardRowData> clipboardData, ModelDeckModelsCl dataItem, List<SegmentViewModel> copiedSegments, bool includeHeaders) {
         if (dataItem == null || dataItem.Segments.Count == 0) {
            return;
         }
         if (includeHeaders) {
            CopyModelToClipboardData(clipboardData, dataItem);
            AddSegmentRowHeader(clipboardData);
         }
         foreach (var segment in dataItem.Segments) {
            CopyData(clipboardData, segment, copiedSegments, false, !includeHeaders);
         }
      }
      
      /// <summary>
      /// A segment already copied is skipped. With includeHeaders, a column-header row is written
      /// before each segment, which happens only for directly selected segments.
      /// </summary>
      public void CopyData(List<DataGridClipboardRowData> clipboardData, SegmentViewModel segment, List<SegmentViewModel> copiedSegments, bool includeHeaders, bool copyValuesOnly) {
         if (segment == null || copiedSegments.Contains(segment)) {
            return;
         }
         if (includeHeaders) {
            AddSegmentRowHeader(clipboardData);
         }
         copiedSegments.Add(segment);
         CopySegmentToClipboardData(clipboardData, segment, copyValuesOnly);
      }

      private void AddSegmentRowHeader(List<DataGridClipboardRowData> clipboardData) {
         var segmentRowData = new DataGridClipboardRowData(clipboardData.Count);
         segmentRowData.AddCell("Adjusted Value", segmentRowData.CellData.Count, TypeCode.String, null);
         segmentRowData.AddCell("Start Date", segmentRowData.CellData.Count, TypeCode.String, null);
         segmentRowData.AddCell("Months", segmentRowData.CellData.Count, TypeCode.String, null);
         clipboardData.Add(segmentRowData);
      }

      /// <summary>
      /// Price and additive-differential models get a second cell holding the cap. For example, a
      /// cap of 12.5 with currency text "$" gives the cap label, a space and "$12.50". A percent
      /// model gives "12.50" followed by the percent label instead.
      /// </summary>
      private void CopyModelToClipboardData(List<DataGridClipboardRowData> clipboardData, ModelDeckModelsCl model) {
         var modelCell = new DataGridClipboardRowData(clipboardData.Count);
         modelCell.AddCell(model.Label, modelCell.CellData.Count, TypeCode.String, null);
         if (model.DeckTypesId == (int)DeckTypesEnum.Deck_Price || model.DeckTypesId == (int)DeckTypesEnum.Deck_Add_Differential) {
            string value = string.Empty;
            if (!model.IsPercent) {
               value = UIResources.ModelEditorCapLabel;
               value += " ";
               if (!string.IsNullOrEmpty(model.CurrencyText)) {
                  value += model.CurrencyText;
               }
            }
            value += model.AdjustedCapValue.ToString("0.00");
            if (model.IsPercent) {
               value += UIResources.ModelEditorPercentLabel;
            }
            modelCell.AddCell(value, modelCell.CellData.Count, TypeCode.String, "AdjustedCapValue");
         }
         clipboardData.Add(modelCell);
      }

      /// <summary>
      /// Raw mode copies the adjusted value as a typed double. Otherwise the value gets two
      /// decimals, a currency prefix only for models that are not percent, energy-factor or
      /// shrinkage, and one suffix: the percent label, " unit/month" for shrinkage, " /fixed" or "
      /// /year" for escalation, or the unit. For example, 4.5 with currency "$" and unit "bbl"
      /// becomes "$4.50 /bbl". An energy factor omits the slash.
      /// </summary>
      private void CopySegmentToClipboardData(List<DataGridClipboardRowData> clipboardData, SegmentViewModel segment, bool valuesOnly) {
         var segmentRowData = new DataGridClipboardRowData(clipboardData.Count);
         if (valuesOnly) {
            segmentRowData.AddCell(segment.AdjustedValue, segmentRowData.CellData.Count, TypeCode.Double, ModelAdjustedValueFieldName);
         } else {
            string value = string.Empty;
            if (!segment.IsPercent && !segment.IsEnergyFactor && !segment.DisplayShrinkageTextBlock && !string.IsNullOrEmpty(segment.CurrencyText)) {
               value = segment.CurrencyText;
            }
            value += segment.AdjustedValue.ToString("0.00");
            if (segment.IsPercent) {
               value += UIResources.ModelEditorPercentLabel;
            } else if (segment.DisplayShrinkageTextBlock) {
               string unitText = segment.UnitText == null ? string.Empty : segment.UnitText;
               value += " " + unitText + "/month";
            } else if (segment.DisplayAddEscalationTextBlock && !segment.HideUnitText) {
               value += " /";
               if (segment.Fixed) {
                  value += "fixed";
               } else {
                  value += "year";
               }
            } else if (!string.IsNullOrEmpty(segment.UnitText)) {
               value += " ";
               if (!segment.IsEnergyFactor) {
                  value += "/";
               }
               value += segment.UnitText;
            }
            segmentRowData.AddCell(value, segmentRowData.CellData.Count, TypeCode.String, ModelAdjustedValueFieldName);
         }
         // The date cell is the link-date text when a link date is shown, the start date when a
         // start date is shown (a DateTime in raw mode, month/four-digit-year text otherwise), and
         // an empty string otherwise, so every row keeps three cells.
         if (segment.DisplayLinkDate && segment.LinkDate != null) {
            string linkDate = CorpLinkDateCl.GetLinkDateString(segment.LinkDate);
            segmentRowData.AddCell(linkDate, segmentRowData.CellData.Count, valuesOnly ? TypeCode.Object : TypeCode.String, ModelDateFieldName);
         } else if (segment.DisplayStartDate) {
            if (valuesOnly) {
               segmentRowData.AddCell(segment.StartDate, segmentRowData.CellData.Count, TypeCode.DateTime, ModelDateFieldName);
            } else {
               segmentRowData.AddCell(segment.StartDate.ToString("M/yyyy"), segmentRowData.CellData.Count, TypeCode.String, ModelDateFieldName);
            }
         } else {
            segmentRowData.AddCell(string.Empty, segmentRowData.CellData.Count, TypeCode.String, ModelDateFieldName);
         }
         // The last segment takes the resource text in place of a month count. Other segments copy
         // MonthsString.
         if (segment.IsLastSequence) {
            segmentRowData.AddCell(Resources.Properties.UIResources.EclCellText, segmentRowData.CellData.Count, TypeCode.String, ModelMonthsFieldName);
         } else {
            segmentRowData.AddCell(segment.MonthsString, segmentRowData.CellData.Count, TypeCode.String, ModelMonthsFieldName);
         }
         clipboardData.Add(segmentRowData);
      }

      /// <summary>
      /// First, each selected row becomes a target model plus an insert index. A group or deck type
      /// drills down through its first children to the first model at index 0. A model row gives
      /// index 0, or its segment count when pasting Below. A segment gives its index, plus one when
      /// pasting Below. Indexes are kept unique and sorted per model. If no model was found the
      /// paste is cancelled. Otherwise each model's indexes are turned into target segments,
      /// inserting or appending segments as needed. Any exception is shown in a dialog and null is
      /// returned.
      /// </summary>
      public FilteredPasteData FilterPasteData(DataGridClipboardData clipboardData, SortedRowData selectedRows, GridAddRowPositionEnum? addRowPosition) {
         try {
            var targetCollection = new Dictionary<ModelDeckModelsCl, SortedSet<int>>();
            bool itemsContainSegments = false;
            foreach (var selectedRow in selectedRows) {
               var insertIndex = 0;
               ModelDeckModelsCl modelDeckModel = null;
               var dataItem = selectedRow.DataItem;
               if (dataItem is ModelViewModel) {
                  var model = (ModelViewModel)dataItem;
                  if (model._deckTypes.Any()) {
                     dataItem = model._deckTypes.First();
                  }
               }
               if (dataItem is ModelDeckTypeCl) {
                  var deckType = (ModelDeckTypeCl)dataItem;
                  if (deckType._products.Any()) {
                     dataItem = deckType._products.First();
                  }
               }
               if (dataItem is ModelProductViewModel) {
                  var product = (ModelProductViewModel)dataItem;
                  if (product._Models.Any()) {
                     modelDeckModel = product._Models.First();
                  }
               } else if (dataItem is ModelDeckModelsCl) {
                  modelDeckModel = (ModelDeckModelsCl)dataItem;
                  if (addRowPosition == GridAddRowPositionEnum.Below) {
                     insertIndex = modelDeckModel.Segments.Count;
                  }
               } else if (dataItem is SegmentViewModel) {
                  itemsContainSegments = true;
                  var segment = (SegmentViewModel)dataItem;
                  modelDeckModel = segment.Model;
                  // Math.Max turns the -1 that IndexOf returns for a missing segment into 0.
                  insertIndex = Math.Max(0, modelDeckModel.Segments.IndexOf(segment));
                  if (addRowPosition == GridAddRowPositionEnum.Below) {
                     insertIndex++;
                  }
               }
               if (modelDeckModel != null) {
                  if (targetCollection.ContainsKey(modelDeckModel)) {
                     var list = targetCollection[modelDeckModel];
                     if (!list.Contains(insertIndex)) {
                        list.Add(insertIndex);
                     }
                  } else {
                     targetCollection.Add(modelDeckModel, new SortedSet<int> { insertIndex });
                  }
               }
            }
            if (!targetCollection.Any()) {
               return new FilteredPasteData { CancelPaste = true };
            }
            // If not adding a row, and there is only one selection, and it was within a segment this can be a special case if the clipboard
            // rows count exceeds the free space that remains. If this is the case add rows to make the required amount for the operation
            if (addRowPosition == null && targetCollection.Count == 1 && itemsContainSegments) {
               var pair = targetCollection.First();
               var model = pair.Key;
               var insertIndexes = pair.Value;
               var modelRowCount = insertIndexes.Count;
               var nextIndex = insertIndexes.Any() ? insertIndexes.Last() + 1 : 0;
               if (nextIndex < model.Segments.Count) {
                  modelRowCount += model.Segments.Count - nextIndex;
               }
               if (modelRowCount >= clipboardData.RowCount) {
                  for (int i = 1; i < clipboardData.RowCount; i++) {
                     insertIndexes.Add(nextIndex++);
                  }
               }
            }
            FilteredPasteData filteredPasteData = new FilteredPasteData();
            foreach (var modelId in targetCollection.Keys) {
               var insertIndex = 0;
               var insertIndexes = targetCollection[modelId];
               if (addRowPosition == GridAddRowPositionEnum.Below) {
                  // Below pastes insert one new segment per clipboard row, starting at the highest
                  // index. For example, a segment at index 2 gives index 3, and 2 clipboard rows
                  // insert at 3 and 4. A row whose InsertSegment returns null is skipped without
                  // advancing the index.
                  insertIndex = insertIndexes.Any() ? insertIndexes.Last() : modelId.Segments.Count;
                  for (int i = 0; i < clipboardData.RowCount; i++) {
                     var segment = modelId.InsertSegment(insertIndex);
                     if (segment != null) {
                        UpdateClipboardSegmentColumnNames(clipboardData, i);
                        var itemData = new FilteredPasteDataItem(GridEditorType, clipboardData.RowData[i], null);
                        itemData.TargetData = segment;
                        filteredPasteData.Add(itemData);
                        insertIndex++;
                     }
                  }
               } else {
                  // With fewer indexes than clipboard rows, consecutive indexes are added after
                  // the last one. For example, {0} with 3 rows becomes {0, 1, 2}.
                  if (insertIndexes.Count < clipboardData.RowCount) {
                     var nextIndex = insertIndexes.Any() ? insertIndexes.Last() + 1 : 0;
                     int requiredRows = clipboardData.RowCount - insertIndexes.Count;
                     for (int i = 0; i < requiredRows; i++) {
                        insertIndexes.Add(nextIndex++);
                     }
                  }
                  var rowIndex = 0;
                  foreach (var dataItemIndex in insertIndexes) {
                     // With more indexes than clipboard rows, the clipboard rows are reused in
                     // turn. For example, 4 indexes and 2 rows paste rows 0, 1, 0, 1.
                     if (rowIndex >= clipboardData.RowCount) {
                        rowIndex = 0;
                     }
                     UpdateClipboardSegmentColumnNames(clipboardData, rowIndex);
                     var itemData = new FilteredPasteDataItem(GridEditorType, clipboardData.RowData[rowIndex], null);
                     // An index past the end appends one segment through AddSegmentExecute, which
                     // also saves or queues the deck type. If the index is still out of range
                     // after that, the index gets no target and the clipboard row is not advanced.
                     if (dataItemIndex >= modelId.Segments.Count) {
                        AddSegmentExecute(modelId);
                     }
                     if (dataItemIndex < modelId.Segments.Count) {
                        itemData.TargetData = modelId.Segments[dataItemIndex];
                        ValidateSegmentPasteData(itemData, filteredPasteData);
                        filteredPasteData.Add(itemData);
                        rowIndex++;
                     }
                  }
               }
            }
            return filteredPasteData;
         } catch (Exception ex) {
            ShowDataError(ex.ExceptionInfo(true));
         }
         return null;
      }

      /// <summary>
      /// If the main start date and the months cell has been copied, some rounding can occur that will change the months number when cell value
      /// is set, so just replace the months cell if both cells exists.
      /// </summary>
      /// <param name="pasteItem"></param>
      /// <param name="pasteData"></param>
      public void ValidateSegmentPasteData(FilteredPasteDataItem pasteItem, FilteredPasteData pasteData) {
         // Works only when both this row and the previous pasted row carry a date cell that is a
         // DateTime or parses as one. The month difference goes into the previous row's months
         // cell, and a result below 0 or above 1200 becomes 1. An existing months cell is
         // rewritten only when its value differs. Otherwise a new months cell with the computed
         // count is appended to the previous row.
         var previousPasteDataItem = pasteData.HasData ? pasteData.DataItems.Last() : null;
         if (previousPasteDataItem == null || !pasteItem.ColumnData.CellData.Any(c => c.ColumnName == ModelDateFieldName) ||
             !previousPasteDataItem.ColumnData.CellData.Any(c => c.ColumnName == ModelDateFieldName)) {
            return;
         }
         var newSegmentDateColumn = pasteItem.ColumnData.CellData.First(c => c.ColumnName == ModelDateFieldName);
         var exitingSegmentDateColumn = previousPasteDataItem.ColumnData.CellData.First(c => c.ColumnName == ModelDateFieldName);
         DateTime? newSegmentDate = null;
         DateTime? existingSegmentDate = null;
         DateTime tempDate;
         if (newSegmentDateColumn.CellValue is DateTime) {
            newSegmentDate = (DateTime)newSegmentDateColumn.CellValue;
         } else if (newSegmentDateColumn.CellValue is string && DateTime.TryParse((string)newSegmentDateColumn.CellValue, out tempDate)) {
            newSegmentDate = tempDate;
         }
         if (exitingSegmentDateColumn.CellValue is DateTime) {
            existingSegmentDate = (DateTime)exitingSegmentDateColumn.CellValue;
         } else if (exitingSegmentDateColumn.CellValue is string && DateTime.TryParse((string)exitingSegmentDateColumn.CellValue, out tempDate)) {
            existingSegmentDate = tempDate;
         }

         if (!newSegmentDate.HasValue || !existingSegmentDate.HasValue) {
            return;
         }
         // The new row's date is passed first and the previous row's date second.
         int months = ModelDeckModelsCl.GetMonthDifference(newSegmentDate.Value, existingSegmentDate.Value);
         if (months < 0 || months > 1200) {
            months = 1;
         }
         // set the months cell
         var monthsColumnIndex = -1;
         for (int i = 0; i < previousPasteDataItem.ColumnData.CellData.Count; i++) {
            if (previousPasteDataItem.ColumnData.CellData[i].ColumnName == ModelMonthsFieldName) {
               monthsColumnIndex = i;
               break;
            }
         }
         if (monthsColumnIndex > 0) {
            var monthsColumn = previousPasteDataItem.ColumnData.CellData[monthsColumnIndex];
            int? existingMonthsColumn = null;
            if (monthsColumn.CellValue is int || monthsColumn.CellValue is double) {
               existingMonthsColumn = Convert.ToInt32(monthsColumn.CellValue);
            } else {
               int tempMonths;
               if (monthsColumn.CellValue is string && int.TryParse((string)monthsColumn.CellValue, out tempMonths)) {
                  existingMonthsColumn = tempMonths;
               }
            }
            if (existingMonthsColumn == null || existingMonthsColumn.Value != months) {
               monthsColumn.CellValue = months.ToString();
               monthsColumn.DataType = System.TypeCode.Int32;
               previousPasteDataItem.ColumnData.CellData[monthsColumnIndex] = monthsColumn;
            }
         } else {
            previousPasteDataItem.ColumnData.CellData.Add(new DataGridClipboardCellData(previousPasteDataItem.ColumnData.CellData.Count, ModelMonthsFieldName, months.ToString()));
         }
      }

      public void DataCopiedToClipboard(DataGridClipboardData clipboardData, DataPresenterBase dataPresenter) {}

      /// <summary>
      /// Rebuilds a clipboard row with at most three cells, named by position when a cell's name is
      /// not one of the three segment fields; extra cells are dropped. An adjusted value held as
      /// text has its number extracted, and any other non-numeric value becomes 0.0. A date that is
      /// neither a date nor text becomes null, and a month count that is neither number nor text
      /// becomes "1". For example, three unnamed text cells become AdjustedValue, StartDate and
      /// MonthsString, in that order.
      /// </summary>
      private void UpdateClipboardSegmentColumnNames(DataGridClipboardData clipboardData, int rowIndex) {
         var filterableCells = new[] { ModelAdjustedValueFieldName, ModelDateFieldName, ModelMonthsFieldName };
         var filterableCellsData = clipboardData.RowData[rowIndex].CellData.ToList();
         clipboardData.RowData[rowIndex].CellData.Clear();
         for (int i = 0; i < filterableCellsData.Count && i < filterableCells.Length; i++) {
            var cell = filterableCellsData[i];
            if (!filterableCells.Contains(cell.ColumnName)) {
               cell.ColumnName = filterableCells[i];
            }
            // pull the number out of the adjusted value string if it is format 
            switch (cell.ColumnName) {
               case ModelAdjustedValueFieldName:
                  if (DataGridClipboardHelper.IsStringType(cell.DataType)) {
                     cell.CellValue = DataGridClipboardHelper.ExtractNumberInString(cell.CellValue as string);
                  } else if (!DataGridClipboardHelper.IsNumberType(cell.DataType)) {
                     cell.CellValue = 0.0;
                  }
                  break;
               case ModelDateFieldName:
                  if (!DataGridClipboardHelper.IsDateTimeType(cell.DataType) && !DataGridClipboardHelper.IsStringType(cell.DataType)) {
                     cell.CellValue = null;
                  }
                  break;
               case ModelMonthsFieldName:
                  if (!DataGridClipboardHelper.IsStringType(cell.DataType) && !DataGridClipboardHelper.IsNumberType(cell.DataType)) {
                     cell.CellValue = "1";
                  }
                  break;
            }
            clipboardData.RowData[rowIndex].CellData.Add(cell);
         }
      }
      #endregion
   }
}
