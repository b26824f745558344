/*
 * Backs a grid editor for one stream type of the current case (expenses, prices or shrinkage). It
 * holds the case's product streams, their decks and each deck's segments in CaseProductStreamList.
 * The constructor fixes the stream type, wires event handlers and a collection monitor over the
 * stream list, then loads products and streams before subscribing to events. Command handlers add
 * or insert segments, streams, decks and products, change a price deck's unit type and delete
 * products, then expand the touched rows and set ItemToEdit so the view can open the new row.
 * Edits are gated by IsEditable, and Dispose unhooks everything the constructor wired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.GlobalEditor;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources;
using PRIVARA.ViewModels.DeckEditor;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels {
	public partial class DeckEditorViewModel : PhdBaseCl<DeckEditorViewModel>, IDataGridEditorViewModel, IBasicDataGridEditorViewModel {
		/// <summary>
		/// Column key placed in ItemToEdit beside a new segment, so the view opens that segment's
		/// adjusted-value cell for editing.
		/// </summary>
		private const string DeckAdjustedValue = "AdjustedValue";
		private const string DeckStartDate = "StartDate";
		private const string DeckEndDate = "EndDate";
		private const string DeckMonthsLength = "LengthString";
		/// <summary>
		/// Corp deck type id used to find a stream's energy-factor deck when a price deck's unit
		/// switches between energy and non-energy.
		/// </summary>
		private const int EnergyFactorCorpDeckTypeId = 8;

		private PropertyChangedEventHandler _handler;
		private bool _disposed;
		private string _interactionKey;
		/// <summary>
		/// Value of _loadedCaseId meaning no case has been loaded; set in CommonConstructorTasks.
		/// </summary>
		private const int DefaultNoCurrentCaseId = -1;
		private ObservableCollection<object> _expandedItems;
		private List<Tuple<int, int>> _replacedExpandedDecks;
		private List<string> _currentProducts;
		private KeyValuePair<object, string> _itemToEdit;
		private List<ModelDeckSegmentCl> _selectedDecks = new List<ModelDeckSegmentCl>();
		private CollectionMonitor<ObservableCollection<CaseProductStreamCl>> _streamMonitor;
		private SortableObservableCollection<ProductDefaults> _productList;
		private Dictionary<string, AddStreamViewModel> _productMenuItems;
		private bool _decksAllExpanded;
		private bool _segmentHeadersInDataRows;
		private bool _updatingPublishedModels;
		private bool? _deckExpansionState;
		private int _loadedCaseId;

		private ModelTranslator _modelTranslator;
		private ProductDefaults _currentProductDefaults;

		/// <summary>
		/// Handlers are kept in fields so Dispose can hand the same delegates to the remove calls
		/// and then null them.
		/// </summary>
		private Func<object, PhdEventArgs<string>, bool> _caseChangedHandler;
		private Func<object, PhdEventArgs<ModelDeckModelsCl>, bool> _modelUpdatedHandler;
		private Func<object, PhdEventArgs<CorpStreamCl>, bool> _streamUpdatedHandler;
		private Func<object, PhdEventArgs<string>, bool> _onCaseSaved;
		private Action<object, PhdEventArgs<string>> _onDisplayQualifierChanged;
		private Action<object, PhdEventArgs<string>> _onReloadQualifier;
		private IList<int> _deckTypeOrder;
		private ICommand _changeUnitTypeAccept;
		/// <summary>
		/// When set, CaseProductStreamList returns this list instead of the monitored collection.
		/// </summary>
		private ObservableCollection<CaseProductStreamCl> _altQualStreamList;
		private bool _multiCellEditAction;

		/// <summary>
		/// Built lazily by CreateDeckTypeOrder on first read; assigning null makes the next read
		/// rebuild it.
		/// </summary>
		private IList<int> DeckTypeOrder {
			get {
				if (_deckTypeOrder == null) {
					_deckTypeOrder = CreateDeckTypeOrder();
				}

				return _deckTypeOrder;
			}
			set {
				_deckTypeOrder = value;
			}
		}

		public DeckEditorViewModel(PropertyChangedEventHandler pHandler, StreamTypeEnum pStreamType) {
			IsExpanded = true;
			_handler = pHandler;
			CommonConstructorTasks(pStreamType);
		}

		private void CommonConstructorTasks(StreamTypeEnum pStreamType) {
			// In design mode nothing below runs, so there is no monitor and CaseProductStreamList
			// hands out a new empty collection on each read.
			if (IsDesignMode()) { return; }

			_caseChangedHandler = OnCaseChanged;

			_modelUpdatedHandler = ModelUpdatedHandler;

			_streamUpdatedHandler = OnStreamUpdated;

			_onCaseSaved = OnCaseSaved;

			// MonitorPropertyChanged makes changes to item properties reach
			// OnStreamPropertyChanged, not only adds and removes.
			_streamMonitor = new CollectionMonitor<ObservableCollection<CaseProductStreamCl>> { MonitorPropertyChanged = true };
			_streamMonitor.PropertyChanged += OnStreamPropertyChanged;
			_streamMonitor.CollectionChanged += OnStreamCollectionChanged;

			// None is mapped to Exp, so QualifierType and the title switch always see a concrete
			// stream type.
			StreamType = pStreamType == StreamTypeEnum.None ? StreamTypeEnum.Exp : pStreamType;

			QualifierType = CurrentUserClass.Instance.GetQualifierType(StreamType);

			switch (StreamType) {
				case StreamTypeEnum.Shr:
					DeckEditorTitle = "Shrinkage";
					break;
				case StreamTypeEnum.Rev:
					DeckEditorTitle = "Prices";
					break;
				case StreamTypeEnum.Exp:
					DeckEditorTitle = "Expenses";
					break;
				default:
					DeckEditorTitle = string.Empty;
					break;
			}

			_modelTranslator = new ModelTranslator(StreamType);
			_replacedExpandedDecks = new List<Tuple<int, int>>();
			_currentProducts = new List<string>();
			_loadedCaseId = DefaultNoCurrentCaseId;

			// The CaseProductStreamList setter writes into _streamMonitor, so this must follow the
			// monitor's creation; with no monitor the assignment is ignored.
			SelectedItems = new ObservableCollection<object>();
			CaseProductStreamList = new ObservableCollection<CaseProductStreamCl>();
			SegmentHeadersInDataRows = false;

			// Commands and loads run after all fields are set, and AddEvents comes last, once the
			// product and stream lists are loaded.
			InitializeCommands();
			LoadProductList();
			LoadStreamList();
			CompleteDeckEditorLoading();
			AddEvents();
		}

		#region Menu Items/Commands
		// If new commands or View Events are added PLEASE update the Regression Tests accordingly. Thx!
		public ICommand DeleteAllProductsCommand { get; private set; }
		public ICommand InsertSegmentCommand { get; private set; }
		public ICommand InsertCopiedSegmentCommand { get; private set; }
		public ICommand ToggleDeckExpansionCommand { get; private set; }
		public ICommand DeleteDeckCommand { get; private set; }
		public ICommand DeleteStreamCommand { get; private set; }
		public ICommand AddSegmentCommand { get; private set; }
		public ICommand DeleteSegmentCommand { get; private set; }
		public ICommand DeleteProductCommand { get; private set; }
		public ICommand DeleteSelectedSegmentsCommand { get; private set; }
		public ICommand DropModelOnDeckCommand { get; private set; }
		public ICommand DropModelOnStreamCommand { get; private set; }
		public ICommand UnpublishModelCommand { get; private set; }
		public ICommand DropProductCommand { get; private set; }
		public ICommand AddProductCommand { get; private set; }
		public ICommand AddFirstStreamCommand { get; private set; }
		public ICommand AddFirstDeckCommand { get; private set; }
		public StreamTypeEnum StreamType { get; private set; }
		public CorpQualifierTypeEnum QualifierType { get; private set; }
		public string DeckEditorTitle { get; private set; }
		#endregion

		/// <summary>
		/// True for a null or empty list; its change is raised together with CaseProductStreamList
		/// in that setter.
		/// </summary>
		public bool CaseProductStreamListIsEmpty { get { return CaseProductStreamList == null || CaseProductStreamList.Count == 0; } }

		public string InteractionKey {
			get {
				// A new GUID string is made on first read and kept for the life of the view model.
				if (string.IsNullOrEmpty(_interactionKey)) { _interactionKey = Guid.NewGuid().ToString(); }
				return _interactionKey;
			}
		}

		public ObservableCollection<object> SelectedItems { get; private set; }
		public ObservableCollection<object> ExpandedItems {
			get { return _expandedItems; }
			set {
				if (_expandedItems == value) { return; }

				_expandedItems = value;
				RaisePropertyChanged("ExpandedItems");
			}
		}
		public KeyValuePair<object, string> ItemToEdit {
			get { return _itemToEdit; }
			set {
				_itemToEdit = value;
				RaisePropertyChanged("ItemToEdit");
			}
		}

		public int LoadNumber { get; set; }

		// This entire implementation is necessary to force a grid to update when new streams are added
		public ObservableCollection<CaseProductStreamCl> CaseProductStreamList {
			// Lookup order is the alternative-qualifier list, then the monitored collection. After
			// Dispose nulls the monitor, each read returns a fresh empty collection, so items
			// added to it are not kept. The setter ignores a null monitor or the same collection.
			get {
				if (_altQualStreamList != null) {
					return _altQualStreamList;
				}

				if (_streamMonitor != null) { return _streamMonitor.Collection; }

				return new ObservableCollection<CaseProductStreamCl>();
			}
			set {
				if (_streamMonitor == null || _streamMonitor.Collection == value) { return; }

				_streamMonitor.Collection = value;

				RaisePropertyChanged("CaseProductStreamList");
				RaisePropertyChanged("CaseProductStreamListIsEmpty");
			}
		}

		public SortableObservableCollection<ProductDefaults> ProductList {
			get { return _productList; }
			set {
				if (_productList == value) { return; }

				_productList = value;
				RaisePropertyChanged("ProductList");
			}
		}

		public Dictionary<string, AddStreamViewModel> ProductMenuItems {
			get { return _productMenuItems; }
			set {
				if (_productMenuItems == value) { return; }

				_productMenuItems = value;
				RaisePropertyChanged("ProductMenuItems");
			}
		}

		public bool? DeckExpansionState {
			get { return _deckExpansionState; }
			set {
				// A non-null value is always pushed into DecksAllExpanded, even if this property
				// is unchanged; null leaves DecksAllExpanded as it is.
				if (value.HasValue) {
					DecksAllExpanded = value.Value;
				}

				if (_deckExpansionState == value) { return; }

				_deckExpansionState = value;
				RaisePropertyChanged("DeckExpansionState");
			}
		}

		public bool DecksAllExpanded {
			get { return _decksAllExpanded; }
			set {
				if (_decksAllExpanded == value) { return; }

				_decksAllExpanded = value;
				RaisePropertyChanged("DecksAllExpanded");
			}
		}

		public bool SegmentHeadersInDataRows {
			get { return _segmentHeadersInDataRows; }
			set {
				if (_segmentHeadersInDataRows == value) { return; }

				_segmentHeadersInDataRows = value;
				RaisePropertyChanged("SegmentHeadersInDataRows");
			}
		}

		public ICommand ChangeUnitTypeAcceptCommand {
			// Created on first read and reused afterwards.
			get { return _changeUnitTypeAccept ?? (_changeUnitTypeAccept = new DelegateCommand<ProdStreamDeckCl>(ChangeUnitTypeExecute)); }
		}

		#region Dispose Methods
		protected override void Dispose(bool native) {
			// Makes repeated calls no-ops.
			if (_disposed) { return; }

			_disposed = true;

			if (_streamMonitor != null) {
				_streamMonitor.PropertyChanged -= OnStreamPropertyChanged;
				_streamMonitor.CollectionChanged -= OnStreamCollectionChanged;
			}

			// Runs while _streamMonitor is still set, so the monitored collection (or the
			// alternative list, when set) is disposed and cleared before the monitor is dropped.
			CaseProductStreamList?.ForEach(c => c.Dispose());
			CaseProductStreamList?.Clear();
			_streamMonitor = null;

			_handler = null;
			_modelTranslator = null;

			LclEvent.removeEventHandler(_caseChangedHandler);
			_caseChangedHandler = null;

			EventMgr.removeEventListener("ModelUpdated", _modelUpdatedHandler);
			_modelUpdatedHandler = null;

			EventMgr.removeEventListener(EventList.Streams.EditorClosing, _streamUpdatedHandler);
			_streamUpdatedHandler = null;

			LclEvent.removeEventHandler(_onCaseSaved);
			_onCaseSaved = null;

			LclEvent.removeEventHandler(_onDisplayQualifierChanged);
			_onDisplayQualifierChanged = null;

			// LclEvent is disposed only after each handler has been removed from it, then the base
			// class finishes.
			LclEvent.Dispose();
			base.Dispose(native);
		}
		#endregion

		#region RibbonMenu Commands

		/// <summary>
		/// Adds another segment to the end of the deck/unit type selected
		/// </summary>
		private void AddSegment(ProdStreamDeckCl deck) {
			// AddNewSegment may return null; then nothing is expanded, selected or queued for
			// editing.
			var newSegment = deck.ModelDeck.AddNewSegment();
			if (newSegment == null) return;

			ExpandItem(deck);
			SelectItem(newSegment);

			ItemToEdit = new KeyValuePair<object, string>(newSegment, DeckAdjustedValue);
		}

		/// <summary>
		/// Inserts after the last selected segment. GetInsertInfoFromDeckSegment gives that
		/// segment's number and owning deck, so selecting segment 2 inserts a new segment at
		/// position 3.
		/// </summary>
		private void InsertSegment() {
			List<ModelDeckSegmentCl> selectedDecks = GetSelectedModelDecks();

			if (selectedDecks == null || !selectedDecks.Any()) return;

			Tuple<int, ProdStreamDeckCl> insertInfo = GetInsertInfoFromDeckSegment(selectedDecks.Last());
			int segNo = insertInfo.Item1 + 1;
			var streamDeck = insertInfo.Item2;
			if (streamDeck == null) {
				return;
			}

			var newSegment = streamDeck.ModelDeck.InsertNewSegment(segNo);
			if (newSegment == null) return;

			ExpandItem(streamDeck);
			SelectItem(newSegment);

			ItemToEdit = new KeyValuePair<object, string>(newSegment, DeckAdjustedValue);
		}

		private bool CanInsertSegment() {
			bool enableState = IsEditable && HasValidInsertSelection();

			return enableState;
		}

		private void InsertCopiedSegment() {
			InsertPasteAction?.Invoke(GridAddRowPositionEnum.Above);
		}

		private bool CanInsertCopiedSegment() {
			// Also needs InsertPasteAction to be provided and the clipboard to hold grid, plain
			// text or CSV data.
			bool enableState = IsEditable && InsertPasteAction != null && HasValidInsertSelection() && ClipboardHasRelevantData();

			return enableState;
		}

		/// <summary>
		/// A selected row counts when it resolves to an unpublished segment: a stream resolves to
		/// its first deck, and a deck to its first segment. A stream with no decks, or a deck with
		/// no segments, stays itself and never counts. Returns on the first match.
		/// </summary>
		private bool HasValidInsertSelection() {
			if (SelectedItems == null || !SelectedItems.Any()) {
				return false;
			}

			foreach (object selectedItem in SelectedItems) {
				var candidateItem = selectedItem;

				if (candidateItem is CaseProductStreamCl) {
					var productStream = (CaseProductStreamCl)candidateItem;
					if (productStream.ProdStreamDeckList != null && productStream.ProdStreamDeckList.Any()) {
						candidateItem = productStream.ProdStreamDeckList.First();
					}
				}

				if (candidateItem is ProdStreamDeckCl) {
					var modelDeck = (ProdStreamDeckCl)candidateItem;
					if (modelDeck.ModelDeckSegmentList != null && modelDeck.ModelDeckSegmentList.Any()) {
						candidateItem = modelDeck.ModelDeckSegmentList.First();
					}
				}

				if (candidateItem is ModelDeckSegmentCl && !((ModelDeckSegmentCl)candidateItem).IsPublished) {
					return true;
				}
			}

			return false;
		}

		private static bool ClipboardHasRelevantData() {
			return Clipboard.ContainsData("DataGridClipboardData") || Clipboard.ContainsData(DataFormats.Text) || Clipboard.ContainsData(DataFormats.CommaSeparatedValue);
		}
		#endregion

		public bool IsEditable {
			get { return !CurrentCaseCl.Instance.IsReadOnly && !EditorIsReadOnly(); }
		}

		private bool EditorIsReadOnly() {
			// Each stream type is read-only when the current case marks that type as incremental;
			// otherwise the case's own read-only flag decides.
			switch (StreamType) {
				case StreamTypeEnum.Exp:
					if (PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.ExpenseIsIncremental) { return true; }

					break;
				case StreamTypeEnum.Rev:
					if (PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.PriceIsIncremental) { return true; }

					break;
				case StreamTypeEnum.Shr:
					if (PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.ShrinkageIsIncremental) { return true; }

					break;
			}

			return CurrentCaseCl.Instance.IsReadOnly;
		}

		/// <summary>
		/// Can only add one of each stream type to each product
		/// </summary>
		private bool CanAddStream(Tuple<string, int> parameter) {
			// Blocks adding when any stream of the product already has a deck with this corp
			// stream id. For example, ("Oil", 5) is refused once an Oil stream holds a deck whose
			// CorpStreamId is 5.
			if (parameter == null) {
				return false;
			}
			string productLabel = parameter.Item1;
			int streamId = parameter.Item2;

			if (CaseProductStreamList.Where(stream => stream.ProductLabel == productLabel)
				.Where(s => s.ProdStreamDeckList.Any(ps => ps.CorpStreamId == streamId))
				.Any()) {
					return false;
			}
			return true;
		}

		/// <summary>
		/// Creates a new stream
		/// </summary>
		private void AddStreamExecute(Tuple<string, int> parameter) {
			if (parameter == null) { return; }

			string productLabel = parameter.Item1;
			int streamId = parameter.Item2;

			// productStream is null when the product has no stream yet and is passed on as is. The
			// product row, the new stream and its last deck are then expanded, and the last
			// segment is queued for editing.
			var productStream = CaseProductStreamList.FirstOrDefault(stream => stream.ProductLabel == productLabel);
			var streamAdded = InsertNewStream(productStream, streamId);

			ExpandItem(new List<string> { streamAdded.ProductLabel });
			ExpandItem(streamAdded);
			if (streamAdded.ProdStreamDeckList.Any()) {
				var lastDeck = streamAdded.ProdStreamDeckList.Last();
				ExpandItem(lastDeck);

				if (lastDeck.ModelDeckSegmentList.Any()) {
					ItemToEdit = new KeyValuePair<object, string>(lastDeck.ModelDeckSegmentList.Last(), DeckAdjustedValue);
				}
			}
		}

		/// <summary>
		/// Adds the product and expands it
		/// </summary>
		/// <param name="product"></param>
		private void AddProductExecute(ProductDefaults product) {
			if (!IsEditable || product == null) { return; }

			// The product row is expanded by its label, and the returned item is expanded as well.
			var newProduct = AddProduct(product);
			ExpandItem(new string[] { product.ProductLabel });
			ExpandItem(newProduct);
		}

		private void AddFirstStreamExecute(string productLabel) {
			// Adds the stream from the first entry of the product's add-stream menu, and only when
			// CanAddStream allows it.
			if (ProductMenuItems == null || ProductMenuItems.Count == 0 || string.IsNullOrWhiteSpace(productLabel) || !ProductMenuItems.ContainsKey(productLabel)) {
				return;
			}
			AddStreamViewModel streamVm = ProductMenuItems[productLabel];
			if (streamVm.MenuItems == null || streamVm.MenuItems.Count == 0) {
				return;
			}
			Tuple<string, int> param = streamVm.MenuItems[0].CommandParameter as Tuple<string, int>;
			if (param == null) {
				return;
			}
			if (CanAddStream(param)) {
				AddStreamExecute(param);
			}
		}

		private bool CanAddFirstStreamExecute(string productLabel) {
			if (ProductMenuItems == null || ProductMenuItems.Count == 0 || string.IsNullOrWhiteSpace(productLabel) || !ProductMenuItems.ContainsKey(productLabel)) {
				return false;
			}
			AddStreamViewModel streamVm = ProductMenuItems[productLabel];
			if (streamVm.MenuItems == null || streamVm.MenuItems.Count == 0) {
				return false;
			}
			// Enablement here comes from the first menu item's own IsEnabled flag rather than from
			// CanAddStream.
			return streamVm.MenuItems[0].IsEnabled;
		}

		private void AddFirstDeckExecute(CaseProductStreamCl productStream) {
			if (productStream.AddDeckMenuItems == null || productStream.AddDeckMenuItems.Count == 0) {
				return;
			}
			object addDeckInfo;
			// Takes the menu entry whose index equals the current deck count, so a stream with 2
			// decks gets entry 2, the third. A price stream whose deck count equals the menu size
			// uses entry 0 instead.
			if (productStream.StreamType == (int)StreamTypeEnum.Rev && productStream.ProdStreamDeckList.Count == productStream.AddDeckMenuItems.Count) {
				// Price decks can seem to be out of order in coords, so use the first since we know it's a basic deck
				addDeckInfo = productStream.AddDeckMenuItems[0].CommandParameter;
			} else {
				addDeckInfo = productStream.AddDeckMenuItems[productStream.ProdStreamDeckList.Count].CommandParameter;
			}
			
			var param = addDeckInfo as Tuple<CaseProductStreamCl, DeckSetStruc>;
			if (param == null) {
				return;
			}
			// An energy-factor deck is not added to a stream that already has three decks.
			if (param.Item2.DeckTypeId == (int)ModelDeckTypesEnum.EnergyFactor) {
				if (productStream.ProdStreamDeckList.Count == 3) {
					return;
				}
			}
			var newDeck = AddDeck(productStream, param.Item2);
			ExpandItem(productStream);
			ExpandItem(newDeck);
		}

		/// <summary>
		/// Executes when user clicks Add Deck Menu
		/// </summary>
		private void AddDeckExecute(Tuple<CaseProductStreamCl, DeckSetStruc> parameter) {
			ProdStreamDeckCl addedDeck = AddDeck(parameter.Item1, parameter.Item2);

			// Menu enablement is refreshed right after the add, so the deck type just used is
			// updated in the menu.
			SetAddDeckMenuItemsEnabled(parameter.Item1);

			ExpandItem(parameter.Item1);
			ExpandItem(addedDeck);

			if (addedDeck.ModelDeckSegmentList.Any()) {
				ItemToEdit = new KeyValuePair<object, string>(addedDeck.ModelDeckSegmentList.Last(), DeckAdjustedValue);
			}
		}

		/// <summary>
		/// Limit one of each deck type
		/// </summary>
		private bool AddDeckCanExecute(Tuple<CaseProductStreamCl, DeckSetStruc> parameter) {
			CaseProductStreamCl st = parameter.Item1;
			DeckSetStruc deckType = parameter.Item2;

			// Deck type labels are compared after trimming and ignoring case in the current
			// culture, so "Base " and "base" count as the same type.
			return st.ProdStreamDeckList.All(deck => !string.Equals(deck.DeckTypeLabel.Trim(), deckType.Label.Trim(), StringComparison.CurrentCultureIgnoreCase));
		}

		private void ChangeUnitTypeExecute(ProdStreamDeckCl pricesDeck) {
			if (pricesDeck == null) {
				return;
			}
			// Closes the popup first; if the chosen unit has the same value as the current
			// override, nothing else changes.
			pricesDeck.ChangeUnitTypeIsOpen = false;

			if (pricesDeck.UnitOverride != null
				&& pricesDeck.SelectedChangeUnitTypeItem != null
				&& pricesDeck.UnitOverride.Value == pricesDeck.SelectedChangeUnitTypeItem.Value) {
				return;
			}

			// The old Unit Type 
			bool isEnergy = pricesDeck.UnitOverride != null && IsEnergyUnit(pricesDeck.UnitOverride.CommandParameter);
			// The new Unit Type
			bool newUnitIsEnergy = pricesDeck.SelectedChangeUnitTypeItem != null && IsEnergyUnit(pricesDeck.SelectedChangeUnitTypeItem.CommandParameter);

			// The parent stream comes from DefaultEnergyFactorDeck. Without it the override is
			// cleared and the method returns before reporting a change.
			var energyFactorParent = pricesDeck.DefaultEnergyFactorDeck != null ? pricesDeck.DefaultEnergyFactorDeck.Item1 : null;
			
			if (pricesDeck.SelectedChangeUnitTypeItem != null && energyFactorParent != null) {
				pricesDeck.UnitOverride = pricesDeck.SelectedChangeUnitTypeItem;
				pricesDeck.IsEnergyFactor = newUnitIsEnergy;

				pricesDeck.ModelDeck.UnitId = pricesDeck.SelectedChangeUnitTypeItem.Value;
				pricesDeck.ModelDeck.UnitText = pricesDeck.SelectedChangeUnitTypeItem.Description;
			} else {
				pricesDeck.UnitOverride = null;
			}

			// Above code still exist as old data has no default unit type. Only add energy factor decks when one exists.
			if (energyFactorParent == null) {
				return;
			}

			// Add/remove energy factor if needed
			if (isEnergy != newUnitIsEnergy) {
				var energyDeckToAddRemove = energyFactorParent.ProdStreamDeckList.FirstOrDefault(x => x.CorpDeckTypesId == EnergyFactorCorpDeckTypeId);
				AddRemoveEnergyFactorDeck(newUnitIsEnergy, energyFactorParent, pricesDeck, energyDeckToAddRemove);
			}

			// The change is reported for the deck's model first, and then the parent stream's
			// resolved price is updated.
			DeckEditorHelper.ReportModelChange(pricesDeck.ModelDeck, RecordStatus.Change);

			UpdateResolvedPrice(energyFactorParent);
		}

		public static string GetEnergyUnitFromProductId(int productId) {
			// Picks the first energy-type base unit for the case's corp convention and this
			// product; returns an empty string when there is none.
			var energyUnit = GasEnergyPriceCl.DeckProductBaseUnits(CurrentCaseCl.Instance.CorpConventionId, productId).FirstOrDefault(x => x.UnitType == DeckModelUnitTypeEnum.Energy);

			if (energyUnit == null) {
				return string.Empty;
			}

			return energyUnit.label;
		}

		public static string GetNonEnergyUnitFromProductId(int productId) {
			// Same lookup as above, but picks the first base unit that is not energy.
			var nonEnergyUnit = GasEnergyPriceCl.DeckProductBaseUnits(CurrentCaseCl.Instance.CorpConventionId, productId).FirstOrDefault(x => x.UnitType != DeckModelUnitTypeEnum.Energy);

			if (nonEnergyUnit == null) {
				return string.Empty;
			}

			return nonEnergyUnit.label;
		}

		public static bool IsEnergyUnit(object parameter) {
			// Only a Tuple<CaseProductStreamCl, enrgryFactorLabels> parameter can count as energy;
			// any other value, including null, gives false.
			var param = parameter as Tuple<CaseProductStreamCl, enrgryFactorLabels>;
			if (param == null) {
				return false;
			}

			return param.Item2.UnitType == DeckModelUnitTypeEnum.Energy;
		}

		private void DeleteProduct(string productLabel) {
			if (string.IsNullOrWhiteSpace(productLabel)) {
				return;
			}
			// The matching streams are copied to a list because they are removed from
			// CaseProductStreamList inside the loop; UpdateEco reports every one of them as
			// deleted before removal.
			var productsToDelete = CaseProductStreamList.Where(product => product.ProductLabel == productLabel).ToList();
			UpdateEco(productsToDelete, RecordStatus.Delete);

			foreach (var removeProduct in productsToDelete) {
				// Streams still marked Insert keep that status; all others are marked Delete
				// before leaving both the editor list and the current case's list.
				if (removeProduct.Dirty != RecordStatus.Insert) {
					removeProduct.Dirty = RecordStatus.Delete;
				}

				CaseProductStreamList.Remove(removeProduct);
                PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.CaseProductStreamList.Remove(removeProduct);
				ProductMenuItems.Remove(productLabel);
				CollapseItem(new string[] { productLabel });

				// Re-enables the product in the product list so it can be added again.
				var product = _productList.FirstOrDefault(prod => prod.ProductLabel == productLabel);
				if (product != null) {
					product.IsEnabled = true;
				}
			}
			ProductMenuItems.Remove(productLabel);
			// Current products and product enablement are recomputed, and the list change is
			// raised by hand because the collection was changed in place, not through the setter.
			UpdateCurrentProducts();
			UpdateProductListEnabled();
			RaisePropertyChanged("CaseProductStreamList");
		}

		private void UpdateEco(List<CaseProductStreamCl> products, RecordStatus status) {
			foreach (var product in products) {
				DeckEditorHelper.ReportModelChange(product.ProdStreamDeckList, status);
			}
		}

		private void DeleteAllProducts() {
			// Labels are collected into a distinct list first, because each DeleteProduct call
			// removes streams from CaseProductStreamList while this loop runs.
			var productLabels = CaseProductStreamList.Select(product => product.ProductLabel).Distinct().ToList();

			foreach (string productLabel in productLabels) {
				DeleteProduct(productLabel);
			}
		}
	}
}
