/*
 * Manages the product streams shown in the deck editor: it adds products with a default deck,
 * ranks decks by type, keeps the energy factor deck of gas revenue products in step with the
 * chosen price unit, deletes decks, and turns selected grid rows into clipboard rows. Both
 * AddProduct overloads work out a stream type, build a CaseProductStreamCl and its menus, add a
 * default deck, and register the stream in the shared current-case list and in this view model's
 * list. After that they refresh menus and prices. InitializeChangeUnitTypeMenu fills the unit menu
 * of the prices deck and then hands off to AddRemoveEnergyFactorDeck. That method decides whether
 * an energy factor deck should exist, and its bool overload adds or deletes the deck.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.GlobalEditor;
using PRIVARA.PhaseConfig.Matching;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.DeckEditor;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.ModelEditor;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// DeckEditorViewModel class
    /// </summary>
    public partial class DeckEditorViewModel : PhdBaseCl<DeckEditorViewModel>, IDataGridEditorViewModel, IBasicDataGridEditorViewModel
    {

        /// <summary>
        /// ResolveIndexFromDeckType
        /// </summary>
        /// <param name="productStream"> productStream value</param>
        /// <param name="deck"> deck value</param>
        /// <returns>integer value</returns>
        private int ResolveIndexFromDeckType(CaseProductStreamCl productStream, ProdStreamDeckCl deck)
        {
            // Both arguments are required, and a null throws ArgumentNullException instead of
            // producing -1.
            if (productStream == null)
            {
                throw new ArgumentNullException(nameof(productStream));
            }
            if (deck == null)
            {
                throw new ArgumentNullException(nameof(deck));
            }
            // This is the rank of the new deck's type in DeckTypeOrder, or -1 when the type is not
            // in the order.
            int deckIndex = DeckTypeOrder.IndexOf(deck.CorpDeckTypesId);

            // For a ranked type, the result is the list position of the first existing deck whose
            // type ranks later, so the new deck goes in just before it. Example with the
            // non-differential revenue order (Price, %Esc, +Esc, ...): the list is [Price, +Esc]
            // and the new deck is %Esc with rank 1. Price has rank 0, which is not greater than 1.
            // +Esc has rank 2, so the method returns 1.
            if (deckIndex >= 0)
            {
                foreach (var itemDeck in productStream.ProdStreamDeckList)
                {
                    // An existing deck whose own type is unranked gets IndexOf -1 and can never be
                    // picked as the insertion point.
                    if (DeckTypeOrder.IndexOf(itemDeck.CorpDeckTypesId) > deckIndex)
                        return productStream.ProdStreamDeckList.IndexOf(itemDeck);
                }
            }
            // No later-ranked deck was found. A single-type order always appends, and a ranked
            // type is placed at the end of the list. An unordered type keeps -1.
            int count = productStream.ProdStreamDeckList.Count;
            if (DeckTypeOrder.Count == 1)
                deckIndex = count;
            else if (deckIndex >= 0)
            {
                deckIndex = count;
            }
            return deckIndex;
        }

        /// <summary>
        /// Create Deck Type Order
        /// </summary>
        /// <returns>Deck type order</returns>
        private IList<int> CreateDeckTypeOrder()
        {
            // Builds the rank list that ResolveIndexFromDeckType uses. Any stream type not handled
            // below leaves the list empty, so every deck then ranks -1.
            List<int> result = new List<int>();
            switch (this.StreamType)
            {
                case StreamTypeEnum.Exp:
                    // Expense streams rank the expense deck first, then percent escalation, then
                    // add escalation.
                    result.AddRange(new int[] { (int)DeckTypesEnum.Deck_Expense, (int)DeckTypesEnum.Deck_Percent_Escalation, (int)DeckTypesEnum.Deck_Add_Escalation });
                    break;
                case StreamTypeEnum.Rev:

                    int[] types;
                    // The revenue order depends on the shared sort direction. With Differential,
                    // the differential types come right after Price. Otherwise the escalation
                    // types come first. Energy factor is last in both orders.
                    if (CorpDeckTypesClass.CorpDeckTypesClassInstance.CurrentSortDirection == DeckTypeSortOrder.Differential)
                        types = new int[] { (int)DeckTypesEnum.Deck_Price, (int)DeckTypesEnum.Deck_Percent_Differential, (int)DeckTypesEnum.Deck_Add_Differential, (int)DeckTypesEnum.Deck_Percent_Escalation, (int)DeckTypesEnum.Deck_Add_Escalation, (int)DeckTypesEnum.Deck_Energy_Factor };
                    else
                        types = new int[] { (int)DeckTypesEnum.Deck_Price, (int)DeckTypesEnum.Deck_Percent_Escalation, (int)DeckTypesEnum.Deck_Add_Escalation, (int)DeckTypesEnum.Deck_Percent_Differential, (int)DeckTypesEnum.Deck_Add_Differential, (int)DeckTypesEnum.Deck_Energy_Factor };

                    result.AddRange(types);
                    break;
                case StreamTypeEnum.Shr:
                    // Shrinkage has exactly one type, so the Count == 1 branch of
                    // ResolveIndexFromDeckType appends every shrinkage deck.
                    result.Add((int)DeckTypesEnum.Deck_Shrinkage_Percent);
                    break;
            }
            return result;
        }


        /// <summary>
        /// Add product to current case view model
        /// </summary>
        /// <param name="Model">model stream</param>
        /// <param name="skipDefault">skip default</param>
        private CaseProductStreamCl AddProduct(ModelDeckModelsCl Model, bool skipDefault = false)
        {
            // With no open case, nothing is created and null is returned.
            if (CurrentCaseCl.Instance == null)
                return null;
            int streamType = -1;
            // The product must appear in ProductList under the model's CorpProductId, or the
            // method returns null.
            ProductDefaults qualifiedProduct = ProductList.FirstOrDefault(x => x.CorpProductId == Model.CorpProductId);
            if (qualifiedProduct == null)
                return null;

            // The stream type is taken from an existing case stream of the same product. Failing
            // that, it comes from the product's default stream. When the default stream's category
            // equals the model's deck type, skipDefault is forced on and no default deck is added.
            var caseProduct = CaseProductStreamList.FirstOrDefault(x => x.CorpProductId == Model.CorpProductId);
            if (caseProduct != null)
            {
                streamType = caseProduct.StreamType;
            }
            else if (qualifiedProduct.DefaultStreams.Count > 0)
            {
                var defaultStream = GetDefaultStreamType(qualifiedProduct);
                if (defaultStream.StreamCategoryId == Model.DeckTypesId)
                    skipDefault = true;
                streamType = defaultStream.StreamId;
            }
            // If no stream type was found (still -1) or it is not positive, the method returns
            // null.
            if (streamType <= 0)
                return null;

            // A product and stream pair that already exists is not added a second time; the method
            // returns null.
            if (CaseProductStreamList.Any(x => x.CorpProductId == qualifiedProduct.CorpProductId && x.CorpStreamId == streamType))
                return null;

            CaseProductStreamCl newProduct = new CaseProductStreamCl(streamType)
            {
                GridId = Guid.NewGuid(),
                CaseId = CurrentCaseCl.Instance.CaseId,
                CaseProductId = qualifiedProduct.CaseProductId,
                CorpProductId = qualifiedProduct.CorpProductId,
                ProductLabel = qualifiedProduct.ProductLabel
            };

            // The menu is built first so that the enabled item matching the model's deck type can
            // supply its label and sequence, which are copied onto the Model.
            newProduct.AddDeckMenuItems = CreateAddDeckMenuItems(newProduct, qualifiedProduct);
            var selectedMenuItem = newProduct.AddDeckMenuItems.FirstOrDefault(x => x.Value == Model.DeckTypesId && x.IsEnabled);
            if (selectedMenuItem != null)
            {
                Model.DeckTypeLabel = selectedMenuItem.Description;
                Model.Sequence = selectedMenuItem.Sequence;
            }

            ProdStreamDeckCl deck = null;
            if (!skipDefault)
            {
                // First throws InvalidOperationException when DefaultDecks holds only shrinkage,
                // expense or energy factor decks.
                var defaultStreamType = qualifiedProduct.DefaultDecks.First(x => x.StreamCategoryId != (int)DeckTypesEnum.Deck_Shrinkage_Percent &&
                    x.StreamCategoryId != (int)DeckTypesEnum.Deck_Expense && x.StreamCategoryId != (int)DeckTypesEnum.Deck_Energy_Factor);
                deck = AddDeck(newProduct, defaultStreamType, -1);
                ExpandItem(deck);
            }


            //update and initialize values
            newProduct.Initialize();

            // Enabled states are refreshed after the default deck has been added, so they reflect
            // the deck already present.
            SetAddDeckMenuItemsEnabled(newProduct);

            newProduct.Dirty = RecordStatus.Insert;

            // The stream goes into the shared current-case list and into this view model's list.
            // The property change lets the grid pick up the addition.
            CurrentCaseClass.CurrentCaseClassInstance.CaseProductStreamList.Add(newProduct);

            CaseProductStreamList.Add(newProduct);

            RaisePropertyChanged(nameof(CaseProductStreamList));

            AddProductMenuItems(qualifiedProduct);

            // For a gas product in the revenue editor, this call can also add or remove the energy
            // factor deck.
            InitializeChangeUnitTypeMenu(newProduct, qualifiedProduct);

            UpdateResolvedPrice(newProduct);
            // The product is disabled in the add list through Dispatcher.BeginInvoke, so the
            // change runs later on the UI thread rather than inside this call.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => qualifiedProduct.IsEnabled = false));


            UpdateCurrentProducts();

            // This runs only when a default deck was added. The deck's model structure is cloned
            // and given the model's segments, then sent to the eco engine while an interactive
            // case is open. A failed update is logged with LastError and does not stop the method,
            // which still returns the new stream.
            if (deck != null)
            {
                List<IModelDeck> decks = new List<IModelDeck>();
                ModelDeckStruc struc = deck.ModelDeckStruc.ShallowClone();
                // A deck sequence of 0 or less is sent as 1. For example, 0 becomes 1 and 3 stays
                // 3.
                struc.Sequence = Math.Max(1, deck.Sequence);
                struc.ProdStreamId = deck.CorpStreamId;
                struc.ModelDeckSegmentList.Clear();
                foreach (var segment in Model.Segments)
                {
                    struc.ModelDeckSegmentList.Add(segment.Segment);
                }
                // The structure takes this view model's own Dirty status, not the deck's status.
                struc.Status = Dirty;
                decks.Add(struc);
                if (CaseEco.Instance.InteractiveCase > 0 && !CaseEco.Instance.UpdateModelDeck(decks))
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.EcoEngine, LogLevelEnum.Error, 0, 0,
                        "ModelDeckCl.UpdateSegments", new StackFrame(0, true).GetFileLineNumber(),
                        CaseEco.Instance.LastError);
                }
            }
            return newProduct;
        }

        /// <summary>
        /// Add product
        /// </summary>
        /// <param name="qualifiedProduct">product to add</param>
        private CaseProductStreamCl AddProduct(ProductDefaults qualifiedProduct)
        {
            // Works like the Model overload, except that a default deck is always added, no menu
            // label is copied, and nothing is sent to the eco engine.
            if (CurrentCaseCl.Instance == null)
                return null;
            int streamType = -1;

            var caseProduct = CaseProductStreamList.FirstOrDefault(x => x.CorpProductId == qualifiedProduct.CorpProductId);
            if (caseProduct != null)
            {
                streamType = caseProduct.StreamType;
            }
            else if (qualifiedProduct.DefaultStreams.Count > 0)
            {
                var defaultStream = GetDefaultStreamType(qualifiedProduct);
                streamType = defaultStream.StreamId;
            }
            if (streamType <= 0)
                return null;

            if (CaseProductStreamList.Any(x => x.CorpProductId == qualifiedProduct.CorpProductId && x.CorpStreamId == streamType))
                return null;


            // The stream is created already marked Insert.
            CaseProductStreamCl newProduct = new CaseProductStreamCl(streamType)
            {
                GridId = Guid.NewGuid(),
                CaseId = CurrentCaseCl.Instance.CaseId,
                CaseProductId = qualifiedProduct.CaseProductId,
                CorpProductId = qualifiedProduct.CorpProductId,
                ProductLabel = qualifiedProduct.ProductLabel,
                Dirty = RecordStatus.Insert
            };

            newProduct.AddDeckMenuItems = CreateAddDeckMenuItems(newProduct, qualifiedProduct);


            // As in the other overload, First throws when there is no default deck other than
            // shrinkage, expense or energy factor.
            var defaultStreamType = qualifiedProduct.DefaultDecks.First(x => x.StreamCategoryId != (int)DeckTypesEnum.Deck_Shrinkage_Percent &&
                x.StreamCategoryId != (int)DeckTypesEnum.Deck_Expense && x.StreamCategoryId != (int)DeckTypesEnum.Deck_Energy_Factor);
            ProdStreamDeckCl deck = AddDeck(newProduct, defaultStreamType, -1);
            ExpandItem(deck);

            newProduct.Initialize();

            SetAddDeckMenuItemsEnabled(newProduct);

            // Dirty is set again after Initialize, so the stream leaves this method marked Insert
            // whatever Initialize assigns.
            newProduct.Dirty = RecordStatus.Insert;

            CurrentCaseClass.CurrentCaseClassInstance.CaseProductStreamList.Add(newProduct);

            CaseProductStreamList.Add(newProduct);

            RaisePropertyChanged(nameof(CaseProductStreamList));

            AddProductMenuItems(qualifiedProduct);

            InitializeChangeUnitTypeMenu(newProduct, qualifiedProduct);

            UpdateResolvedPrice(newProduct);

            Application.Current.Dispatcher.BeginInvoke((Action)(() => qualifiedProduct.IsEnabled = false));

            UpdateCurrentProducts();

            return newProduct;
        }

        /// <summary>
        /// Initialize the change unit type menu of all product streams
        /// </summary>
        private void InitializeChangeUnitTypeMenu()
        {
            // Runs once per stream. A product missing from ProductList yields null defaults, and
            // the overload then returns false without changing anything.
            foreach (CaseProductStreamCl productStream in CaseProductStreamList)
            {
                var product = ProductList.FirstOrDefault(prod => prod.CorpProductId == productStream.CorpProductId);
                InitializeChangeUnitTypeMenu(productStream, product);
            }
        }

        /// <summary>
        /// Initialize the change unit type menu of a product stream
        /// </summary>
        /// <param name="productStream">product stream</param>
        /// <param name="defaults">product defaults</param>
        /// <returns>true if an energy factor deck was added or removed</returns>
        private bool InitializeChangeUnitTypeMenu(CaseProductStreamCl productStream, ProductDefaults defaults)
        {
            // Only gas products in the revenue editor get a change unit type menu.
            if (productStream == null || defaults == null || StreamType != StreamTypeEnum.Rev || defaults.ProductType != Product_TypesEnum.Gas)
                return false;

            ProdStreamDeckCl pricesDeck = productStream.ProdStreamDeckList.FirstOrDefault(x => (DeckTypesEnum)x.CorpDeckTypesId == DeckTypesEnum.Deck_Price);

            // Without a prices deck there is no menu to build, but any energy factor deck still
            // present is removed by the call.
            if (pricesDeck == null)
                return AddRemoveEnergyFactorDeck(productStream, defaults);

            // The cached energy factor deck is cleared, so a later add uses the default deck
            // rather than an earlier cached one.
            pricesDeck.CachedEnergyFactorDeck = null;
            try
            {
                // create a list of all the items that can be used for change unit types
                List<enrgryFactorLabels> pricesUnits = GasEnergyPriceCl.DeckProductBaseUnits(CurrentCaseCl.Instance.CorpConventionId, productStream.CorpProductId);
                // Returns false before the menu or command is touched when the convention offers
                // no base units.
                if (pricesUnits == null || !pricesUnits.Any())
                    return false;

                // Get the default decks for energy factors
                var energyFactorDecks = defaults.DefaultDecks.Where(deckType => deckType.DeckTypeId == (int)DeckTypesEnum.Deck_Energy_Factor).ToList();
                if (!energyFactorDecks.Any())
                    return false;

                // DefaultEnergyFactorDeck pairs the stream with the first default energy factor
                // deck; the bool AddRemoveEnergyFactorDeck overload adds it through
                // AddDeckExecute.
                pricesDeck.ChangeUnitTypeAccept = ChangeUnitTypeAcceptCommand;
                pricesDeck.DefaultEnergyFactorDeck = new Tuple<CaseProductStreamCl, DeckSetStruc>(productStream, energyFactorDecks.First());
                pricesDeck.ChangeUnitTypeItems = new ObservableCollection<MenuItemViewModel>();

                foreach (enrgryFactorLabels unitType in pricesUnits)
                {
                    // Each item's CommandParameter carries the stream and unit. IsEnergyUnit later
                    // reads it to decide whether an energy factor deck is needed.
                    MenuItemViewModel unitTypeAddItem = new MenuItemViewModel
                    {
                        Value = unitType.unitId,
                        Description = unitType.label,
                        CommandParameter = new Tuple<CaseProductStreamCl, enrgryFactorLabels>(productStream, unitType)
                    };

                    pricesDeck.ChangeUnitTypeItems.Add(unitTypeAddItem);
                }

                // The item whose description equals the segment's unit text is preselected.
                // UnitOverride stays null when no item matches.
                pricesDeck.UnitOverride = pricesDeck.ChangeUnitTypeItems.FirstOrDefault(c => c.Description == pricesDeck.SegmentUnitText);
                return AddRemoveEnergyFactorDeck(productStream, defaults);
            }
            catch
            {
                // Any exception clears the menu and returns false, and the energy factor deck is
                // left as it was.
                pricesDeck.ChangeUnitTypeItems = null;
                return false;
            }
        }


        /// <summary>
        /// Add or remove the energy factor deck of a prices deck
        /// </summary>
        /// <param name="pricesDeck">prices deck</param>
        /// <param name="productStream">product stream holding the prices deck</param>
        /// <returns>true if an energy factor deck was added or removed</returns>
        private bool AddRemoveEnergyFactorDeck(ProdStreamDeckCl pricesDeck, CaseProductStreamCl productStream=null)
        {
            // Only price decks in the revenue editor are handled. Any other deck returns false.
            if (StreamType != StreamTypeEnum.Rev || pricesDeck == null || pricesDeck.CorpDeckTypesId != (int)DeckTypesEnum.Deck_Price)
                return false;
            if (productStream == null)
            {
                // When no stream is given, the owning stream is found by scanning every stream's
                // deck list for this exact deck.
                productStream = CaseProductStreamList.FirstOrDefault(stream => stream.ProdStreamDeckList.Contains(pricesDeck));
            }

            if(productStream == null)
                return false;

            // Get the corp product
            ProductDefaults product = ProductList.FirstOrDefault(prod => prod.CorpProductId == productStream.CorpProductId);
            return AddRemoveEnergyFactorDeck(productStream, product, pricesDeck);
        }

        /// <summary>
        /// Add or remove the energy factor deck of a product stream
        /// </summary>
        /// <param name="productStream">product stream</param>
        /// <param name="defaults">product defaults</param>
        /// <param name="pricesDeck">prices deck</param>
        /// <returns>true if an energy factor deck was added or removed</returns>
        private bool AddRemoveEnergyFactorDeck(CaseProductStreamCl productStream, ProductDefaults defaults, ProdStreamDeckCl pricesDeck = null)
        {
            bool handled = false;
            if (productStream == null || defaults == null || StreamType != StreamTypeEnum.Rev || defaults.ProductType != Product_TypesEnum.Gas)
                return false;

            // Without an explicit prices deck, the first price deck of the stream is used.
            if (pricesDeck == null)
                pricesDeck = productStream.ProdStreamDeckList.FirstOrDefault(x => (DeckTypesEnum)x.CorpDeckTypesId == DeckTypesEnum.Deck_Price);

            ProdStreamDeckCl energyDeck = productStream.ProdStreamDeckList.FirstOrDefault(x => (DeckTypesEnum)x.CorpDeckTypesId == DeckTypesEnum.Deck_Energy_Factor);

            // A stream with no price deck cannot keep an energy factor deck, so any existing one
            // is deleted.
            if (pricesDeck == null)
            {
                if (energyDeck != null)
                {
                    DeleteDeck(energyDeck);
                    handled = true;
                }
            }
            else
            {
                bool showDeck = false;
                // For a published deck with a model, the model's unit type decides: Energy shows
                // the energy factor deck. For any other deck, the selected unit override decides.
                // If no override is set yet, price information is refreshed and the override is
                // matched again by segment unit text.
                if (pricesDeck.IsPublished && pricesDeck.ModelDeck != null)
                {
                    showDeck = GetModelUnitType(pricesDeck.ModelDeck, pricesDeck.CorpDeckTypesId) == DeckModelUnitTypeEnum.Energy;
                }
                else
                {
                    if (pricesDeck.UnitOverride == null)
                    {
                        productStream.UpdatePriceInformation();
                        pricesDeck.UnitOverride = pricesDeck.ChangeUnitTypeItems.FirstOrDefault(c => c.Description == pricesDeck.SegmentUnitText);
                    }
                    if (pricesDeck.UnitOverride != null)
                    {
                        showDeck = IsEnergyUnit(pricesDeck.UnitOverride.CommandParameter);
                    }
                }
                // Whatever showDeck is here, the bool overload acts only when the current state
                // differs from the wanted one.
                handled = AddRemoveEnergyFactorDeck(showDeck, productStream, pricesDeck, energyDeck);
            }
            return handled;
        }

        /// <summary>
        /// Add or remove the energy factor deck
        /// </summary>
        /// <param name="addEnergyDeck">true to add the energy factor deck, false to remove it</param>
        /// <param name="productStream">product stream</param>
        /// <param name="pricesDeck">prices deck</param>
        /// <param name="energyDeck">current energy factor deck</param>
        /// <returns>true if an energy factor deck was added or removed</returns>
        private bool AddRemoveEnergyFactorDeck(bool addEnergyDeck, CaseProductStreamCl productStream, ProdStreamDeckCl pricesDeck, ProdStreamDeckCl energyDeck)
        {
            bool handled = false;
            // A deck is added only when none exists yet. The cached deck is preferred; otherwise
            // the default deck is used if the add command can execute. IsEnergyFactor is set even
            // when neither is available, and in that case the method returns false.
            if (addEnergyDeck && energyDeck == null)
            {
                pricesDeck.IsEnergyFactor = true;
                if (pricesDeck.CachedEnergyFactorDeck != null)
                {
                    AddDeckToProductStream(productStream, pricesDeck.CachedEnergyFactorDeck, -1);
                    handled = true;
                }
                else if (AddDeckCanExecute(pricesDeck.DefaultEnergyFactorDeck))
                {
                    AddDeckExecute(pricesDeck.DefaultEnergyFactorDeck);
                    handled = true;
                }
            }
            else if (!addEnergyDeck && energyDeck != null)
            {
                // The deletion runs with the case loading counter raised, and the counter is
                // lowered again right after.
                CurrentCaseCl.Instance.IncLoading();
                DeleteDeck(energyDeck);
                CurrentCaseCl.Instance.DecLoading();
                handled = true;
            }
            return handled;
        }

        /// <summary>
        /// Delete a deck from its product stream
        /// </summary>
        /// <param name="deck">deck to delete</param>
        /// <param name="updatePrices">true to update the resolved price</param>
        private void DeleteDeckFromStream(ProdStreamDeckCl deck, bool updatePrices = true)
        {
            // A null deck, or a deck with no parent stream, is ignored.
            if (deck == null)
                return;
            var productStream = GetParentStream(deck);
            if (productStream == null)
                return;
            // The deck is marked Delete and removed through the stream's own ProdStreamDeckList
            // and through the list reached via the CaseProductStreamStruc cast.
            deck.Dirty = RecordStatus.Delete;
            productStream.ProdStreamDeckList.Remove(deck);
            ((CaseProductStreamStruc)productStream).ProdStreamDeckList.Remove(deck);
            // Whatever its earlier status, the model deck always ends marked Delete.
            if (deck.ModelDeck.Dirty == RecordStatus.Insert)
                deck.ModelDeck.Dirty = RecordStatus.Delete;
            deck.ModelDeck.Dirty = RecordStatus.Delete;
            // The deletion is reported only when Loading is zero or less, so deletions made during
            // loading are not reported.
            if (Loading <= 0)
                DeckEditorHelper.ReportModelChange(deck.ModelDeck, RecordStatus.Delete);
            // Callers that delete several decks can pass false and refresh the resolved price once
            // afterwards.
            if (updatePrices)
                UpdateResolvedPrice(productStream);
        }

        #region Invisible functions

        /// <summary>
        /// Gets or sets cell wise editing enabled.
        /// </summary>
        public bool MultiCellEditAction
        {
            get
            {
                return this._multiCellEditAction;
            }
            set
            {
                // Setting the same value again does nothing. A new value is copied to the static
                // ModelDeckCl.MultipleEditsAction, so it applies to model decks in general, not
                // just this editor.
                if (this._multiCellEditAction == value)
                {
                    return;
                }

                this._multiCellEditAction = value;
                ModelDeckCl.MultipleEditsAction = this._multiCellEditAction;
            }
        }

        /// <summary>
        /// Gets or sets type of the grid editor.
        /// </summary>
        public GridOptions GridEditorType
        {
            get
            {
                // The value is computed from StreamType on every read. A stream type not listed
                // here maps to None.
                switch (StreamType)
                {
                    case StreamTypeEnum.Rev:
                        return GridOptions.Revenue;
                    case StreamTypeEnum.Shr:
                        return GridOptions.Shrinkage;
                    case StreamTypeEnum.Exp:
                        return GridOptions.Expenses;
                    default:
                        return GridOptions.None;
                }
            }
        }

        /// <summary>
        /// Method to add new row in the datagrid
        /// </summary>
        /// <param name="rowIndex">Selected row Index value</param>
        /// <param name="addRowPosition">Add row position (enum)</param>
        /// <returns>Row addition command status</returns>
        public bool AddRow(int rowIndex, GridAddRowPositionEnum addRowPosition)
        {
            // Returns true and changes no data.
            return true;
        }


        /// <summary>
        /// Deletes the selected segments.
        /// </summary>
        /// <param name="presenter">The presenter.</param>
        /// <param name="rowsToDelete">The rows to delete.</param>
        /// <param name="showPrompt">if set to <c>true</c> [show prompt].</param>
        /// <returns>True or False</returns>
        public bool DeleteRow(Infragistics.Windows.DataPresenter.DataPresenterBase presenter, List<object> rowsToDelete, bool showPrompt)
        {
            // The presenter, rowsToDelete and showPrompt arguments are not used. Whatever segments
            // are currently selected are deleted when the command allows it, and the method
            // returns true either way.
            if (this.DeleteSelectedSegmentsCanExecute())
            {
                this.DeleteSelectedSegmentsExecute();
            }
            return true;
        }

        /// <summary>
        /// Assign action for paste command
        /// </summary>
        /// <param name="action">Copy UI</param>
        public void AssignInsertPasteAction(Action<GridAddRowPositionEnum?> action)
        {
            // The action is only stored here and is exposed through InsertPasteAction.
            this.InsertPasteAction = action;
        }

        /// <summary>
        /// Gets paste action
        /// </summary>
        public Action<GridAddRowPositionEnum?> InsertPasteAction { get; private set; }

        /// <summary>
        /// Filter copy and paste data
        /// </summary>
        /// <param name="clipboardData">The clipboard data</param>
        /// <param name="includeHeaders">Include header status</param>
        public void FilterCopiedData(DataGridClipboardData clipboardData, bool includeHeaders)
        {
            // This tracks segments already written from a stream or deck row, so a segment row
            // selected on its own is not copied twice.
            List<ModelDeckSegmentCl> selectedSegments = new List<ModelDeckSegmentCl>();

            // The rows are copied out and the clipboard is cleared, then rebuilt. Each new row
            // takes the current row count as its index, so indexes run 0, 1, 2 and so on. Example:
            // a stream row whose decks hold 2 and 1 segments writes rows 0 to 2. A later row for
            // one of those segments is then skipped.
            List<DataGridClipboardRowData> dataRows = clipboardData.RowData.ToList();
            clipboardData.RowData.Clear();
            // this may expand the number of segments, so we do yet another pass on the list
            foreach (DataGridClipboardRowData dataRow in dataRows)
            {
                // check down the containment hierarchy and expand all of the segments. Fix rowIndex
                if (dataRow.DataItem is CaseProductStreamCl)
                {
                    // A stream row expands to every segment of every one of its decks, in list
                    // order.
                    CaseProductStreamCl caseProductStreamCl = (CaseProductStreamCl)dataRow.DataItem;
                    foreach (ProdStreamDeckCl prodStreamDeckCl in caseProductStreamCl.ProdStreamDeckList)
                    {
                        foreach (ModelDeckSegmentCl modelDeckSegmentCl in prodStreamDeckCl.ModelDeckSegmentList)
                        {
                            selectedSegments.Add(modelDeckSegmentCl);
                            clipboardData.RowData.Add(CopyDeckToClipboardData(modelDeckSegmentCl, clipboardData.RowData.Count));
                        }
                    }
                }
                else if (dataRow.DataItem is ProdStreamDeckCl)
                {
                    ProdStreamDeckCl prodStreamDeckCl = (ProdStreamDeckCl)dataRow.DataItem;
                    foreach (ModelDeckSegmentCl modelDeckSegmentCl in prodStreamDeckCl.ModelDeckSegmentList)
                    {
                        selectedSegments.Add(modelDeckSegmentCl);
                        clipboardData.RowData.Add(CopyDeckToClipboardData(modelDeckSegmentCl, clipboardData.RowData.Count));
                    }
                }
                else if (dataRow.DataItem is ModelDeckSegmentCl)
                {
                    // A segment is written only if no earlier stream or deck row already wrote it.
                    // Rows of any other item type are dropped.
                    ModelDeckSegmentCl modelDeckSegmentCl = (ModelDeckSegmentCl)dataRow.DataItem;
                    if (!selectedSegments.Contains(modelDeckSegmentCl))
                    {
                        clipboardData.RowData.Add(CopyDeckToClipboardData(modelDeckSegmentCl, clipboardData.RowData.Count));
                    }
                }
            }
        }

        /// <summary>
        /// Copy and paste
        /// </summary>
        /// <param name="deck">The model dec type</param>
        /// <param name="rowIndex">The row index</param>
        /// <returns>The clip board row data</returns>
        private DataGridClipboardRowData CopyDeckToClipboardData(ModelDeckSegmentCl deck, int rowIndex)
        {
            DataGridClipboardRowData result = new DataGridClipboardRowData(rowIndex);

            // The text is built as an optional currency prefix, then the value to two decimals
            // using the current culture's separator, then one suffix chosen in this order: percent
            // label, unit text, shrinkage, add escalation. Example: an add escalation with
            // currency "$", value 1.25 and Fixed set gives "$1.25 /fixed". A shrinkage value of 2
            // with null unit text gives "2.00  /month", with two spaces.
            string adjustedValue = string.Empty;
            // Price and above
            if (deck.DisplayCurrencyAndUnit || deck.DisplayAddEscalationUnit)
            {
                if (!string.IsNullOrEmpty(deck.CurrencyText))
                    adjustedValue += deck.CurrencyText;
            }
            adjustedValue += deck.AdjustedValue.ToString("0.00");
            if (deck.IsPercent)
                adjustedValue += UIResources.ModelEditorPercentLabel;
            else if (deck.DisplayCurrencyAndUnit)
            {
                if (!string.IsNullOrEmpty(deck.UnitText))
                    adjustedValue += deck.UnitText;
            }
            else if (deck.DisplayShrinkageUnit)
            {
                string unitText = deck.UnitText == null ? string.Empty : deck.UnitText;
                adjustedValue += " " + unitText + "/month";
            }
            else if (deck.DisplayAddEscalationUnit)
            {
                adjustedValue += " /";
                if (deck.Fixed)
                    adjustedValue += "fixed";
                else
                    adjustedValue += "year";
            }
            // Cells are appended in the order value, start, end, length. Each cell takes the
            // current cell count as its index, so the indexes are 0 to 3.
            result.AddCell<string>(adjustedValue, result.CellData.Count, TypeCode.String, DeckAdjustedValue);

            // When a link date is shown and set, its string takes the start date's place as an
            // Object-typed cell instead of a DateTime cell.
            if (deck.DisplayLinkDate && deck.LinkDate != null)
            {
                result.AddCell<string>(CorpLinkDateCl.GetLinkDateString(deck.LinkDate), result.CellData.Count, TypeCode.Object, DeckStartDate);
            }
            else
            {
                result.AddCell<DateTime>(deck.StartDate, result.CellData.Count, TypeCode.DateTime, DeckStartDate);
            }
            result.AddCell<DateTime>(deck.EndDate, result.CellData.Count, TypeCode.DateTime, DeckEndDate);
            result.AddCell<string>(deck.LengthString, result.CellData.Count, TypeCode.String, DeckMonthsLength);
            return result;
        }

        #endregion

    }
}
