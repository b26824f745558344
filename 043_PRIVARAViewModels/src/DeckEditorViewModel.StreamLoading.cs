/*
 * Builds and rebuilds the deck editor's tree of product streams, decks and segments for the
 * current case and stream type, and handles drag-and-drop of models onto streams. Case-loaded,
 * case-saved, stream-editor-closing and qualifier events each lead to a reload: LoadProductList
 * fills ProductList first, because stream building looks up each stream's product defaults there.
 * LoadStreamList then pairs InitializeStreamList with CompleteStreamList, which raise and lower
 * LoadNumber and the static loading counters of the four stream, deck and segment classes. A
 * model-updated event regenerates the ModelDeck of every deck that uses that model, while
 * _updatingPublishedModels is set.
 */
using System; 
using System.Collections.Generic; 
using System.Collections.ObjectModel; 
using System.ComponentModel; 
using System.Linq; 
using PRIVARA.Common; 
using PRIVARA.Constants;


using Newtonsoft.Json;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.ViewModels.DeckEditor;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.ViewModels
{
    public partial class DeckEditorViewModel : PhdBaseCl<DeckEditorViewModel>, IDataGridEditorViewModel, IBasicDataGridEditorViewModel
    {
        /// <summary>
        /// Handles a drop of one or more models onto a stream: each model either replaces an
        /// existing deck of the same type or is added as a new deck, and the stream and deck are
        /// then expanded.
        /// </summary>
        private void DropModelOnStreamExecute(Classes.DropCommandParameterNew parameter)
        {
            if (parameter.Data == null || parameter.TargetObject == null)
            {
                return;
            }

            // A drop whose data is not an object list, or is an empty list, does nothing.
            if (!(parameter.Data is IList<object> droppedDecks) || droppedDecks.Count ==0)
            {
                return;
            }

            // Models are processed in ascending DeckTypesId order; for example ids 9, 2, 5 are
            // handled as 2, 5, 9. The cast assumes every dropped item is a ModelDeckModelsCl.
            droppedDecks = droppedDecks.OrderBy(x => ((ModelDeckModelsCl)x).DeckTypesId).ToList();

            foreach (object deck in droppedDecks)
            {
                if (deck is ModelDeckModelsCl model)
                {
                    CaseProductStreamCl stream = parameter.TargetObject as CaseProductStreamCl;

                    // A target that is not a stream ends the whole drop, not just this model.
                    if (stream == null)
                    {
                        return;
                    }

                    // A shrinkage-percent model dropped on a stream with no decks, whose Action is
                    // not None, first gets the stream's default deck. The default is the first
                    // DefaultDecks entry of a fresh ProductDefaults for the stream type, and it is
                    // added and expanded before the model itself is handled.
                    if (model.DeckTypesId == (int)DeckTypesEnum.Deck_Shrinkage_Percent && stream.ProdStreamDeckList.Count <= 0 && model.Action != Deck_ActionsEnum.None)
                    {

                        ProductDefaults productDefault = new ProductDefaults();
                        StreamTypeEnum streamType = (StreamTypeEnum)stream.StreamType;
                        productDefault.GetDefaults(pStreamType: streamType);

                        if (productDefault.DefaultDecks != null && productDefault.DefaultDecks.Count > 0)
                        {
                            DeckSetStruc deckEditor = productDefault.DefaultDecks[0];
                            ProdStreamDeckCl addedDeck = this.AddDeck(stream, deckEditor);
                            this.ExpandItem(addedDeck);
                        }
                    }

                    ProdStreamDeckCl changedDeck = null;

                    // A model with no sequence takes its Sequence and DeckTypeLabel from the
                    // enabled add-deck menu item of the same deck type. If no such item exists,
                    // the sequence stays unset.
                    if (model.Sequence <= 0)
                    {
                        MenuItemViewModel menuItem = stream.AddDeckMenuItems
                            .FirstOrDefault(x => x.IsEnabled && x.Value == model.DeckTypesId);

                        if (menuItem != null)
                        {
                            model.Sequence = menuItem.Sequence;
                            model.DeckTypeLabel = menuItem.Description;
                        }
                    }

                    // Replacement applies only when the stream already has a deck of this type and
                    // its add menu no longer offers that type. SetAddDeckMenuItemsEnabled runs
                    // after each earlier model in the same drop, so this test sees menu state
                    // those models changed.
                    if (stream.ProdStreamDeckList.Any(x => x.CorpDeckTypesId == model.DeckTypesId)
                        && !stream.AddDeckMenuItems.Any(x => x.IsEnabled && x.Value == model.DeckTypesId))
                    {
                        // Only the first deck of the matching type is replaced; a failed
                        // replacement skips this model.
                        ProdStreamDeckCl deckToReplace = stream.ProdStreamDeckList.FirstOrDefault(x => x.CorpDeckTypesId == model.DeckTypesId);
                        if (deckToReplace != null)
                        {
                            changedDeck = ReplaceDeck(model, deckToReplace);
                            if (changedDeck == null)
                            {
                                continue;
                            }

                            SetAddDeckMenuItemsEnabled(stream);
                            ConvertModelValues(changedDeck.ModelDeck, model);
                        }
                    }
                    else
                    {
                        // Energy-factor models are never added directly here.
                        // AddRemoveEnergyFactorDeck below manages that deck from the deck that
                        // changed.
                        if (!_modelTranslator.CanCreateDeckFromModel(model, stream, true) || model.DeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor)
                        {
                            continue;
                        }

                        changedDeck = AddDeck(stream, model);
                        if (changedDeck == null)
                        {
                            continue;
                        }

                        SetAddDeckMenuItemsEnabled(stream);
                        ConvertModelValues(changedDeck.ModelDeck, model);
                    }

                    AddRemoveEnergyFactorDeck(changedDeck, stream);
                    ExpandItem(stream);
                    ExpandItem(changedDeck);

                }
            }
        }

        /// <summary>
        /// Decides whether a drop is allowed. Each dropped model must pass every check, and the
        /// first failure rejects the whole drop. Items that are not ModelDeckModelsCl are skipped,
        /// so they never block it.
        /// </summary>
        private bool DropModelOnStreamCanExecute(Classes.DropCommandParameterNew parameter)
        {
            if (parameter.Data == null || parameter.TargetObject == null)
            {
                return false;
            }

            if (!(parameter.Data is IList<object> droppedDecks) || droppedDecks.Count == 0)
            {
                return false;
            }

            foreach (object deck in droppedDecks)
            {
                if (deck is ModelDeckModelsCl model)
                {
                    CaseProductStreamCl stream = parameter.TargetObject as CaseProductStreamCl;

                    if (stream == null)
                    {
                        return false;
                    }

                    // A model that already backs a deck on this stream cannot be dropped again.
                    if (stream.ProdStreamDeckList.Any(x => x.ModelDeckId == model.ModelDeckId))
                    {
                        return false;
                    }

                    // The stream's add-deck menu must have an enabled entry for the model's deck
                    // type.
                    MenuItemViewModel menuItem = stream.AddDeckMenuItems
                                                       .FirstOrDefault(x => x.Value == model.DeckTypesId && x.IsEnabled);

                    if (menuItem == null)
                    {
                        return false;
                    }

                    // Expense streams accept only five deck types: other transportation adjustment
                    // cost, market-center netback, both equivalence factors and processing
                    // allowance adjustment.
                    if (stream.StreamType == (int)StreamTypeEnum.Exp && 
                        model.DeckTypesId != (int)Deck_TypesEnum.Transportation_Adj_Other_Cost 
                        && model.DeckTypesId != (int)Deck_TypesEnum.MarketCenter_NetBack
                        && model.DeckTypesId != (int)Deck_TypesEnum.EnergyEquivalenceFactor
                        && model.DeckTypesId != (int)Deck_TypesEnum.CrossFromEquivalenceFactor
                        && model.DeckTypesId != (int)Deck_TypesEnum.ProcessingAllowanceAdj
                        )
                    {
                        return false;
                    }

                    if (stream.StreamType == (int)StreamTypeEnum.Rev)
                    {
                        // On revenue streams, an equivalence-factor model needs an existing deck
                        // for the same CorpProductId. For example, dropping an energy equivalence
                        // factor for product 7 fails unless some deck on the stream has
                        // CorpProductId 7.
                        if (stream.ProdStreamDeckList.All(x => x.CorpProductId != model.CorpProductId) 
                            && (model.DeckTypesId == (int) Deck_TypesEnum.EnergyEquivalenceFactor 
                                || model.DeckTypesId == (int) Deck_TypesEnum.CrossFromEquivalenceFactor))
                        {
                            return false;
                        }

                        // Revenue streams accept only price, netback, both equivalence factors,
                        // processing allowance adjustment and fractionation allocation adjustment.
                        if (model.DeckTypesId != (int)DeckTypesEnum.Deck_Price 
                            && model.DeckTypesId != (int)Deck_TypesEnum.MarketCenter_NetBack 
                            && model.DeckTypesId != (int) Deck_TypesEnum.EnergyEquivalenceFactor
                            && model.DeckTypesId != (int)Deck_TypesEnum.CrossFromEquivalenceFactor
                            && model.DeckTypesId != (int)Deck_TypesEnum.ProcessingAllowanceAdj
                            && model.DeckTypesId != (int)Deck_TypesEnum.FractionationAllocation_Adj
                            )
                        {
                            return false;
                        }
                    }

                    // Shrinkage streams accept only average-fees forecast adjustment and revenue
                    // recovery fees.
                    if (stream.StreamType == (int)StreamTypeEnum.Shr
                        && model.DeckTypesId != (int) Deck_TypesEnum.Forecast_AverageFees_Adj
                        && model.DeckTypesId != (int)Deck_TypesEnum.RevenueRecoveryFees)
                    {
                        return false;
                    }
                    // The translator check runs last and with the same arguments that
                    // DropModelOnStreamExecute uses when adding.
                    if (!_modelTranslator.CanCreateDeckFromModel(model, stream, true))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the unpublished segments behind the current selection, reusing and clearing the
        /// shared _selectedDecks list on every call. The returned list is therefore replaced by the
        /// next call.
        /// </summary>
        private List<ModelDeckSegmentCl> GetSelectedModelDecks()
        {
            this._selectedDecks.Clear();

            // A read-only editor always yields an empty list.
            if (EditorIsReadOnly())
            {
                return this._selectedDecks; 
            }
             
            if (SelectedItems == null || !SelectedItems.Any())
            {
                return this._selectedDecks;
            }

            foreach (object obj in SelectedItems)
            {
                object temp = obj;
                // A selected stream stands for its first deck, and a deck, selected or reached
                // from a stream, stands for its first segment. For example, a stream whose first
                // deck has segments A and B contributes only A.
                if (temp is CaseProductStreamCl productStream)
                {
                    if (productStream.ProdStreamDeckList != null 
                        && productStream.ProdStreamDeckList.Any())
                    {
                        temp = productStream.ProdStreamDeckList.First();
                    }
                }

                if (temp is ProdStreamDeckCl deck)
                {
                    if (deck.ModelDeckSegmentList != null 
                        && deck.ModelDeckSegmentList.Any())
                    {
                        temp = deck.ModelDeckSegmentList.First();
                    }
                }

                if (temp is ModelDeckSegmentCl segment)
                {
                    // Duplicates are compared by reference and published segments are left out.
                    if (!_selectedDecks.Any(s => s == segment) && !segment.IsPublished)
                    {
                        _selectedDecks.Add(segment);
                    }
                }
            }

            return _selectedDecks;
        }

        private void ToggleDeckExpansion(bool expand)
        {
            DeckExpansionState = expand; 
        }
         
        private void UnpublishModel(ProdStreamDeckCl deck)
        {
            if (deck == null) return;
            UnpublishDeckModel(deck);
        }

        /// <summary>
        /// Unpublishing is allowed whenever the current case's LockTest is off; the deck argument
        /// is not consulted.
        /// </summary>
        private bool UnpublishModelCanExecute(ProdStreamDeckCl deck)
        {
            var enable = !CurrentCaseCl.Instance.LockTest;

            return enable;
        }

        /// <summary>
        /// Any change to a deck's segment collection is reported under the single name
        /// "StreamCollectionChanged".
        /// </summary>
        private void OnStreamCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyChanges("StreamCollectionChanged");
        }

        private void OnStreamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Dirty changes on a stream are passed on; every other property change is
            // ignored.
            if (e.PropertyName != GetPropertyName(() => Dirty))
                return;

            NotifyChanges(e.PropertyName);
        }

        /// <summary>
        /// Rebuilds the whole editor for the current case while keeping which items were expanded.
        /// </summary>
        private void ReloadStreamData()
        {
            Console.WriteLine("processing EventList.Case.Changed - DeckEditorViewModel Ln 38");

            // Expanded items are copied before clearing, because the rebuild replaces the stream
            // objects. SetExpansionState then receives the saved copy.
            var savedExpanded = ExpandedItems.ToList();
            ExpandedItems.Clear();

            SelectedItems.Clear();

            // ProductList must be loaded before LoadStreamList, because stream building reads
            // product defaults from it.
            LoadProductList();

            // InitializeChangeUnitTypeMenu runs with LoadNumber raised by one; the same bracket is
            // used in VerifyRecordStatusAfterSave and CompleteDeckEditorLoading.
            LoadNumber++;
            InitializeChangeUnitTypeMenu();
            LoadNumber--;

            LoadStreamList(); 
            LoadProductMenuItems(false); 
            
            SetExpansionState(existingItems: savedExpanded);
            // Decks recorded in _replacedExpandedDecks are handled after the general expansion
            // state is restored.
            ProcessReplacedDecksForExpansion(_replacedExpandedDecks);

            // An empty property name tells WPF bindings that every property may have changed.
            RaisePropertyChanged(string.Empty);

            // The loaded case id is recorded only after the rebuild has finished.
            _loadedCaseId = CurrentCaseCl.Instance.CaseId;
        }

        private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
        {

            ReloadStreamData();
            return true;
        }
         
        /// <summary>
        /// Pushes an updated model into every deck that uses it, across all streams.
        /// </summary>
        private bool ModelUpdatedHandler(object sender, PhdEventArgs<ModelDeckModelsCl> ea)
        {
            if (!(ea.Data is ModelDeckModelsCl model))
            {
                return false;
            }

            // The matching decks are collected into a list first, so stream contents are not
            // enumerated while their decks are being changed.
            var updatedDeckList = CaseProductStreamList
                                  .SelectMany(stream => stream.ProdStreamDeckList)
                                  .Where(deck => deck.ModelDeckId == model.ModelDeckId)
                                  .ToList();

            // _updatingPublishedModels stays set while decks receive new ModelDeck objects and is
            // cleared before any price update runs.
            this._updatingPublishedModels = true;

            List<CaseProductStreamCl> streams = new List<CaseProductStreamCl>();
            foreach (ProdStreamDeckCl deck in updatedDeckList)
            {
                // Each deck's owning stream is looked up again, and each stream is recorded once.
                // For example, one model used by three decks on two streams gives three
                // regenerated decks and two price updates.
                var productStream = CaseProductStreamList.FirstOrDefault(stream => stream.ProdStreamDeckList.Contains(deck));
                if (productStream != null)
                {
                    if (!streams.Contains(productStream))
                    {
                        streams.Add(productStream);
                    }

                    var newDeck = _modelTranslator.GenerateDeckModelFromModel(model, productStream);

                    if (newDeck != null)
                    {
                        // The regenerated deck keeps the old deck's Sequence so its position does
                        // not change.
                        newDeck.Sequence = deck.Sequence;

                        ConvertModelValues(newDeck, model);

                        deck.ModelDeck = newDeck;

                        // The energy-factor deck is added or removed to match the new deck.
                        AddRemoveEnergyFactorDeck(deck, productStream);
                    }
                }
            }

            this._updatingPublishedModels = false;

            foreach (CaseProductStreamCl stream in streams)
            {
                // Resolved prices are recomputed once per affected stream, after all its decks are
                // updated.
                UpdateResolvedPrice(stream);
            }

            return false;
        }

        private bool OnStreamUpdated(object sender, PhdEventArgs<CorpStreamCl> ea)
        {
            ReloadStreamData();
            return true;
        }

        /// <summary>
        /// After a save the editor is fully rebuilt, and then the change-unit-type menu is
        /// initialized once more.
        /// </summary>
        private bool OnCaseSaved(object arg1, PhdEventArgs<string> arg2)
        {
            ReloadStreamData();
            VerifyRecordStatusAfterSave();
            return false;
        }

        private void VerifyRecordStatusAfterSave()
        {
            LoadNumber++;
            InitializeChangeUnitTypeMenu();
            LoadNumber--;
        }

        /// <summary>
        /// InitializeStreamList and CompleteStreamList must run as a pair: the first raises
        /// LoadNumber and the loading counters, the second lowers them. GetStreamListData catches
        /// its own exceptions, so the pair is completed even if building fails.
        /// </summary>
        private void LoadStreamList()
        {
            InitializeStreamList();
            CompleteStreamList(GetStreamListData(this));
        }

        private void InitializeStreamList()
        {
            LoadNumber++;

            // The four classes' loading counters are raised while the tree is rebuilt and are
            // lowered in the same order in CompleteStreamList.
            CaseProductStreamCl.IncrementLoading();
            ProdStreamDeckCl.IncrementLoading();
            ModelDeckCl.IncrementLoading();
            ModelDeckSegmentCl.IncrementLoading();

            if (CaseProductStreamList == null)
            {
                CaseProductStreamList = new ObservableCollection<CaseProductStreamCl>();
            }
            else
            {
                // Existing streams are disposed before the collection is cleared; the collection
                // object itself is kept, not replaced.
                CaseProductStreamList.ForEach(c => c.Dispose());
                CaseProductStreamList.Clear();
            }

            // _currentProductDefaults is refreshed for the editor's StreamType only when a current
            // case instance exists.
            if (CurrentCaseClass.CurrentCaseClassInstance != null)
            {
                _currentProductDefaults = new ProductDefaults();
                _currentProductDefaults.GetDefaults(StreamType);
            }
        }

        /// <summary>
        /// Converts the current case's stream records of this editor's StreamType into stream
        /// objects with their decks and segments. The returned streams are not yet added to
        /// CaseProductStreamList.
        /// </summary>
        private static List<CaseProductStreamCl> GetStreamListData(DeckEditorViewModel deckEditor)
        {
            var streamList = new List<CaseProductStreamCl>();

            try
            {
                if (deckEditor != null && CurrentCaseClass.CurrentCaseClassInstance != null && CurrentCaseCl.Instance.CaseId > 0)
                {
                    // Get all streams that match this viewModels current stream type
                    foreach (CaseProductStreamStruc stream in CurrentCaseClass.CurrentCaseClassInstance.CaseProductStreamList
                                                             .Where(stream => stream.StreamType == (int)deckEditor.StreamType))
                    {
                        // Perform detailed data transfer 
                        CaseProductStreamCl productStream = (CaseProductStreamCl)stream;
                        // Get product default associated with item for use when determining available menu items
                        ProductDefaults productDefault = deckEditor.ProductList.FirstOrDefault(prod => prod.CorpProductId == stream.CorpProductId);
                        // The add-deck menu is built from the stream's product defaults, which is
                        // null when ProductList has no product with this CorpProductId.
                        productStream.AddDeckMenuItems = deckEditor.CreateAddDeckMenuItems(productStream, productDefault);

                        // Collect all decks attached to this product stream and bind to their products
                        foreach (ProdStreamDeckStruc pStremaDeck in stream.ProdStreamDeckList)
                        {
                            ProdStreamDeckCl currentDeck = (ProdStreamDeckCl)pStremaDeck;
                            //need to get a valid daily or weekly deck.
                            ModelDeckStruc mStruc = GetValidModelDeck(pStremaDeck);
                            ModelDeckCl deck = (ModelDeckCl)mStruc;
                            deck.CorpStreamId = stream.CorpStreamId;

                            // Collect all segments attached to this deck
                            ObservableCollection<ModelDeckSegmentCl> segmentList = new ObservableCollection<ModelDeckSegmentCl>();
                            foreach (var segment in mStruc.ModelDeckSegmentList)
                            {
                                // Each segment is wrapped with a reference to its deck.
                                ModelDeckSegmentCl mSegment = new ModelDeckSegmentCl(segment, deck); 
                                segmentList.Add(mSegment);
                            }                             

                            deck.ModelDeckSegmentList = segmentList;

                            if (deck.IsPublished)
                            {
                                // Published decks have their model unit updated from the deck type
                                // before anything else is set on them.
                                UpdateModelUnit(deck, deck.CorpDeckTypesId, deckEditor); 
                            }

                            // The model takes its Sequence from the stream-deck record and gets
                            // the editor's price and resolved-date callbacks.
                            deck.Sequence = currentDeck.Sequence;
                            deck.UpdatePriceCallback = deckEditor.UpdateResolvedPrice;
                            deck.UpdateResolvedDateCallback = deckEditor.UpdateResolvedDate;
                            currentDeck.ModelDeck = deck;

                            // Determine all available models based in the model translator  
                            currentDeck.SourceOptions =  GenerateDeckOptions(currentDeck);

                            // Initialize runs only after segments, sequence and callbacks are in
                            // place.
                            deck.Initialize();

                            // Listen for change to segment collection
                            deck.SegmentCollectionChanged += deckEditor.OnStreamCollectionChanged;

                            // The parent link is set before the deck is added to the stream's
                            // list.
                            currentDeck.Parent = productStream;
                            productStream.ProdStreamDeckList.Add(currentDeck);

                        }

                        // Menu enabling and the change-unit-type menu run once per stream, after
                        // all its decks are attached.
                        deckEditor.SetAddDeckMenuItemsEnabled(productStream);

                        streamList.Add(productStream);

                        deckEditor.InitializeChangeUnitTypeMenu(productStream, productDefault);
                        productStream.Initialize();
                    }
                }
                 
            }
            catch (Exception ex)
            {
                // Errors are logged at Info level. Streams finished before the failure are still
                // returned; the stream being built when it failed is dropped, since it is added
                // only after its decks.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0,
                    "DeckEditorViewModel.GetStreamListData", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(),
                    ex.ExceptionInfo());
            }

            return streamList;
        }

        /// <summary>
        /// Switches the editor to the streams of a non-primary qualifier of this editor's
        /// QualifierType, or clears _altQualStreamList for any other qualifier.
        /// </summary>
        public void DisplayAlternateQualifier(QualifierStatusBarCl qual)
        {
            // DeckExpansionState is set to false during the switch and set back to true once the
            // change notifications have been raised.
            DeckExpansionState = false;
            if (qual.QualifierType == QualifierType && !qual.IsPrimary)
            {
                _altQualStreamList = new ObservableCollection<CaseProductStreamCl>(GetStreamListData(this, qual));
            }
            else
            {
                _altQualStreamList = null;
            }

            UpdateProductListEnabled();
            UpdateCurrentProducts();
            RaisePropertyChanged(GetPropertyName(() => CaseProductStreamList));
            RaisePropertyChanged(GetPropertyName(() => CaseProductStreamListIsEmpty));
            DeckExpansionState = true;
        }

        /// <summary>
        /// Builds stream objects the same way as the other GetStreamListData overload, but from the
        /// stream records that readStreamProductQualifier returns for the qualifier's _workStruc.
        /// This path does not change LoadNumber or the loading counters.
        /// </summary>
        private static List<CaseProductStreamCl> GetStreamListData(DeckEditorViewModel deckEditor, QualifierStatusBarCl qual)
        {
            var streamList = new List<CaseProductStreamCl>();

            try
            {
                if (deckEditor != null && CurrentCaseClass.CurrentCaseClassInstance != null && CurrentCaseCl.Instance.CaseId > 0)
                {
                    var allAltProds = CurrentCaseClass.CurrentCaseClassInstance.readStreamProductQualifier(qual._workStruc);
                    // Get all streams that match this viewModels current stream type
                    foreach (CaseProductStreamStruc stream in allAltProds
                                                              .Where(stream => stream.StreamType == (int)deckEditor.StreamType))
                    {
                        // Perform detailed data transfer 
                        CaseProductStreamCl productStream = (CaseProductStreamCl)stream;
                        // Get product default associated with item for use when determining available menu items
                        ProductDefaults productDefault = deckEditor.ProductList.FirstOrDefault(prod => prod.CorpProductId == stream.CorpProductId);
                        productStream.AddDeckMenuItems = deckEditor.CreateAddDeckMenuItems(productStream, productDefault);

                        // Collect all decks attached to this product stream and bind to their products
                        foreach (ProdStreamDeckStruc pStremaDeck in stream.ProdStreamDeckList)
                        {
                            ProdStreamDeckCl currentDeck = (ProdStreamDeckCl)pStremaDeck;
                            //need to get a valid daily or weekly deck.
                            ModelDeckStruc mStruc = GetValidModelDeck(pStremaDeck);
                            ModelDeckCl deck = (ModelDeckCl)mStruc;
                            deck.CorpStreamId = stream.CorpStreamId;

                            // Collect all segments attached to this deck
                            ObservableCollection<ModelDeckSegmentCl> segmentList = new ObservableCollection<ModelDeckSegmentCl>();
                            foreach (var segment in mStruc.ModelDeckSegmentList)
                            {
                                ModelDeckSegmentCl mSegment = new ModelDeckSegmentCl(segment, deck);
                                segmentList.Add(mSegment);
                            }

                            deck.ModelDeckSegmentList = segmentList;

                            if (deck.IsPublished)
                            {
                                UpdateModelUnit(deck, deck.CorpDeckTypesId, deckEditor);
                            }

                            deck.Sequence = currentDeck.Sequence;
                            deck.UpdatePriceCallback = deckEditor.UpdateResolvedPrice;
                            deck.UpdateResolvedDateCallback = deckEditor.UpdateResolvedDate;
                            currentDeck.ModelDeck = deck;

                            // Determine all available models based in the model translator  
                            currentDeck.SourceOptions = GenerateDeckOptions(currentDeck);

                            deck.Initialize();

                            // Listen for change to segment collection
                            deck.SegmentCollectionChanged += deckEditor.OnStreamCollectionChanged;

                            currentDeck.Parent = productStream;
                            productStream.ProdStreamDeckList.Add(currentDeck);

                        }

                        deckEditor.SetAddDeckMenuItemsEnabled(productStream);

                        streamList.Add(productStream);

                        deckEditor.InitializeChangeUnitTypeMenu(productStream, productDefault);
                        productStream.Initialize();
                    }
                }

            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0,
                    "DeckEditorViewModel.GetStreamListData", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(),
                    ex.ExceptionInfo());
            }

            return streamList;
        }

        /// <summary>
        /// Adds the built streams in alphabetical StreamLabel order, but only when a case is
        /// loaded. For example, labels Oil, Gas and NGL are added as Gas, NGL, Oil.
        /// </summary>
        private void CompleteStreamList(List<CaseProductStreamCl> streamList)
        {
            if (CurrentCaseCl.Instance.CaseId > 0)
            {
                foreach (CaseProductStreamCl stream in streamList.OrderBy(stream => stream.StreamLabel))
                {
                    CaseProductStreamList.Add(stream);
                }

                UpdateProductListEnabled();
                UpdateCurrentProducts();
            }

            // The counters are lowered whether or not a case is loaded, balancing
            // InitializeStreamList.
            LoadNumber--;

            CaseProductStreamCl.DecrementLoading();
            ProdStreamDeckCl.DecrementLoading();
            ModelDeckCl.DecrementLoading();
            ModelDeckSegmentCl.DecrementLoading();
        }

        private void OnDisplayQualifierChanged(object sender, PhdEventArgs<string> ea)
        {
            if (ea.Data == null) return;
            // Events whose data is not a QualifierStatusBarCl are ignored.
            if (!(ea.Data is QualifierStatusBarCl qual)) return;
            DisplayAlternateQualifier(qual);
        }

        private void OnReloadQualifier(object sender, PhdEventArgs<string> ea)
        {
            if (ea.Data == null)
            {
                return;
            }

            // Only qualifiers of this editor's QualifierType trigger a reload.
            if (!(ea.Data is QualifierStatusBarCl qual) || qual.QualifierType != QualifierType)
            {
                return;
            }

            // Products are loaded before streams, for the same reason as in ReloadStreamData.
            // Expansion and the change-unit-type menu are then reset by CompleteDeckEditorLoading.
            LoadProductList();
            LoadStreamList();
            CompleteDeckEditorLoading();
            UpdateProductListEnabled();
            UpdateCurrentProducts();
            RaisePropertyChanged(GetPropertyName(() => CaseProductStreamList));
            RaisePropertyChanged(GetPropertyName(() => CaseProductStreamListIsEmpty));
            DeckExpansionState = true;
        }

        private void CompleteDeckEditorLoading()
        {
            // Expansion state is reset from an empty list, so no item stays expanded after this
            // load.
            SetExpansionState(new List<object>());
            LoadNumber++;
            InitializeChangeUnitTypeMenu();
            LoadNumber--;

            LoadProductMenuItems(true);
        }

        private void AddEvents()
        {
            // The current case id is recorded when the handlers are registered.
            _loadedCaseId = CurrentCaseCl.Instance.CaseId;

            // Handlers are registered on two sources: LclEvent for case-loaded, case-saved and
            // qualifier events, and EventMgr for model updates and stream-editor closing.
            LclEvent.addEventItem("VM_CaseLoaded", _caseChangedHandler);
            EventMgr.addEventListner("ModelUpdated", _modelUpdatedHandler);
            EventMgr.addEventListner(Common.Events.EventList.Streams.EditorClosing, _streamUpdatedHandler);
            LclEvent.addEventItem("Case_Saved", _onCaseSaved);
            // The two qualifier handlers are stored in fields before registration, so the same
            // delegate instances are kept in those fields.
            _onDisplayQualifierChanged = OnDisplayQualifierChanged;
            LclEvent.addEventItem("DisplayQualifierChanged", _onDisplayQualifierChanged);
            _onReloadQualifier = OnReloadQualifier;
            LclEvent.addEventItem("ReloadQualifier", _onReloadQualifier);
        }

        /// <summary>
        /// Fills ProductList with the qualified products for this editor's StreamType. Each product
        /// gets its stream-type defaults.
        /// </summary>
        private void LoadProductList()
        {
            try
            {
                SortableObservableCollection<ProductDefaults> tempProductList = new SortableObservableCollection<ProductDefaults>();
                if (CurrentUser.CurrentCaseId > 0)
                {
                    phdBaseListCl<QualifiedProductsStruc> QpList;

                    // Expense, shrinkage and revenue streams ask for "Expenses", "Shrinkage" and
                    // "Prices"; base and any other stream type ask for "Available".
                    switch (StreamType)
                    {
                        case StreamTypeEnum.Exp:
                            QpList = CurrentCaseClass.CurrentCaseClassInstance.getAllQualifiedProducts("Expenses");
                            break;
                        case StreamTypeEnum.Shr:
                            QpList = CurrentCaseClass.CurrentCaseClassInstance.getAllQualifiedProducts("Shrinkage");
                            break;

                        case StreamTypeEnum.Rev:
                            QpList = CurrentCaseClass.CurrentCaseClassInstance.getAllQualifiedProducts("Prices");
                            break;

                        case StreamTypeEnum.Base:
                            QpList = CurrentCaseClass.CurrentCaseClassInstance.getAllQualifiedProducts("Available");
                            break;
                        default:
                            QpList = CurrentCaseClass.CurrentCaseClassInstance.getAllQualifiedProducts("Available");
                            break;
                    }

                    if (QpList != null)
                    {
                        IEnumerable<ProductDefaults> qpList = QpList.Select(cQps => (ProductDefaults)cQps);

                        foreach (ProductDefaults product in qpList)
                        {
                            // Cash and pseudo products are left out.
                            if (product.ProductType != Product_TypesEnum.Cash
                                && product.ProductType != Product_TypesEnum.Pseudo)
                            {
                                product.GetDefaults(StreamType);
                                tempProductList.Add(product);
                            }
                        }
                    }
                }

                //Sort the List since the method used to generate the list sorts by productId.
                tempProductList.Sort(product => product.CorpProductId, ListSortDirection.Ascending);
                // ProductList is replaced only if loading succeeds; when no case is open it
                // becomes an empty list, and after an exception it keeps its previous value.
                ProductList = tempProductList;
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0,
                    "DeckEditorViewModel.LoadProductList", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(),
                    ex.ExceptionInfo());
            }
            finally
            {
                // The change notification is raised even after an exception, so bindings always
                // re-read ProductList.
                RaisePropertyChanged(GetPropertyName(() => ProductList));
            }
        }
    }
}
