/*
 * Deck-management helpers for the deck editor: wiring commands, building and enabling the add-deck
 * menus, finding a segment's parent deck or a deck's parent stream, and creating, resetting,
 * unpublishing or replacing decks. Decks live in each stream's ProdStreamDeckList inside
 * CaseProductStreamList. Reset, unpublish and replace all remove the old deck through
 * DeleteDeckFromStream and put the new deck at the old position. Expansion moves to the new deck
 * through ExpandedItems, and unpublish and replace also record it in _replacedExpandedDecks. New
 * model decks get negative ids and Insert status, and their price and date callbacks lead back
 * here to refresh the owning stream.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.DeckEditor;
using PRIVARA.ViewModels.Interfaces;
using Properties = PRIVARA.Resources.Properties.UIResources;

namespace PRIVARA.ViewModels
{
    public partial class DeckEditorViewModel : PhdBaseCl<DeckEditorViewModel>, IDataGridEditorViewModel, IBasicDataGridEditorViewModel
    {
        #region Methods

        #region Private

        /// <summary>
        /// Binds each command to its execute handler and, where given, a can-execute check; typed
        /// commands receive their UI command parameter as that type, such as a stream, deck,
        /// segment or drop descriptor.
        /// </summary>
        private void InitializeCommands()
        {
            AddProductCommand = new DelegateCommand<ProductDefaults>(AddProductExecute);
            AddFirstStreamCommand = new DelegateCommand<string>(AddFirstStreamExecute, CanAddFirstStreamExecute);
            AddFirstDeckCommand = new DelegateCommand<CaseProductStreamCl>(AddFirstDeckExecute);
            AddSegmentCommand = new DelegateCommand<ProdStreamDeckCl>(AddSegment);
            InsertSegmentCommand = new DelegateCommand(InsertSegment, CanInsertSegment);
            InsertCopiedSegmentCommand = new DelegateCommand(InsertCopiedSegment, CanInsertCopiedSegment);
            DeleteAllProductsCommand = new DelegateCommand(DeleteAllProducts, CanDeleteAllProducts);
            DeleteProductCommand = new DelegateCommand<string>(DeleteProduct);
            DeleteStreamCommand = new DelegateCommand<CaseProductStreamCl>(DeleteStream);
            DeleteDeckCommand = new DelegateCommand<ProdStreamDeckCl>(DeleteDeck);
            DeleteSegmentCommand = new DelegateCommand<ModelDeckSegmentCl>(DeleteSegment, CanDeleteSegment);
            DeleteSelectedSegmentsCommand = new DelegateCommand(DeleteSelectedSegmentsExecute, DeleteSelectedSegmentsCanExecute);
            DropProductCommand = new DelegateCommand<DropCommandParameterNew>(DropProductExecute, DropProductCanExecute);
            DropModelOnDeckCommand = new DelegateCommand<DropCommandParameterNew>(DropModelOnDeckExecute, DropModelOnDeckCanExecute);
            DropModelOnStreamCommand = new DelegateCommand<DropCommandParameterNew>(DropModelOnStreamExecute, DropModelOnStreamCanExecute);
            ToggleDeckExpansionCommand = new DelegateCommand<bool>(ToggleDeckExpansion);
            UnpublishModelCommand = new DelegateCommand<ProdStreamDeckCl>(UnpublishModel, UnpublishModelCanExecute);
        }

        /// <summary>
        /// Creates the menu items for adding new decks to a stream given a stream.
        /// </summary>
        /// <param name="productStream">The stream to use for creating the menu items.</param>
        /// <param name="currentProductDefaults">The product defaults used to create the menu item.</param>
        /// <returns>Returns the list of menu items to show in the UI.</returns>
        private ObservableCollection<MenuItemViewModel> CreateAddDeckMenuItems(CaseProductStreamCl productStream, ProductDefaults currentProductDefaults)
        {
            // With no product defaults, an empty collection is returned, so the stream shows an
            // empty add-deck menu instead of failing.
            if (currentProductDefaults == null)
            {
                return new ObservableCollection<MenuItemViewModel>();
            }

            // Get the decks from the product defaults.
            // Sort the decks by using the deck order from the db.
            IEnumerable<MenuItemViewModel> temp = currentProductDefaults.DefaultDecks
                .Where(deckType => (DeckTypesEnum)deckType.DeckTypeId != DeckTypesEnum.Deck_Energy_Factor)
                .Select(deck => new MenuItemViewModel
                {
                    Description = deck.Label,
                    Value = deck.DeckTypeId,
                    Sequence = deck.DeckSequence,
                    IsEnabled = true,
                    Command = new DelegateCommand<Tuple<CaseProductStreamCl, DeckSetStruc>>(AddDeckExecute, AddDeckCanExecute),
                    CommandParameter = new Tuple<CaseProductStreamCl, DeckSetStruc>(productStream, deck),
                });

            // Energy-factor decks are left out of the menu, and the rest are ordered by
            // DeckSequence. Every item shares AddDeckExecute and pairs the stream with the deck
            // type in its parameter, so the handler knows where to add and what to add.
            return new ObservableCollection<MenuItemViewModel>(temp.OrderBy(x => x.Sequence));
        }

        /// <summary>
        /// Sets the 'IsEnabled' property for the menu items associated with a stream.
        /// </summary>
        /// <param name="stream">The stream to enable/disable menu items for.</param>
        private void SetAddDeckMenuItemsEnabled(CaseProductStreamCl stream)
        {
            // Nothing to update unless the stream, its deck list and its menu all exist.
            if (stream == null || stream.ProdStreamDeckList == null || stream.AddDeckMenuItems == null)
            {
                return;
            }

            foreach (MenuItemViewModel menuItem in stream.AddDeckMenuItems)
            {
                // An item whose parameter is not the stream/deck-type tuple ends the loop, so any
                // items after it keep their current IsEnabled value.
                if (!(menuItem.CommandParameter is Tuple<CaseProductStreamCl, DeckSetStruc> parameter))
                {
                    return;
                }

                DeckSetStruc deckType = parameter.Item2;
                // Each item is re-enabled first, so an item that was disabled earlier becomes
                // available again once the deck blocking it is gone.
                menuItem.IsEnabled = true;

                // A stream may hold only one price deck, so the price item is disabled as soon as
                // one exists.
                if ((DeckTypesEnum)deckType.DeckTypeId == DeckTypesEnum.Deck_Price)
                {
                    if (stream.ProdStreamDeckList.Any(deck => (DeckTypesEnum)deck.CorpDeckTypesId == DeckTypesEnum.Deck_Price))
                    {
                        menuItem.IsEnabled = false;
                        continue;
                    }
                }

                if ((DeckTypesEnum)deckType.DeckTypeId == DeckTypesEnum.Deck_Energy_Factor)
                {
                    if (stream.ProdStreamDeckList.Any(deck => (DeckTypesEnum)deck.CorpDeckTypesId == DeckTypesEnum.Deck_Energy_Factor))
                    {
                        menuItem.IsEnabled = false;
                        continue;
                    }
                }

                // Shrinkage and escalation items are blocked only by a deck of the same type with
                // the same sequence. For example, a menu item with Sequence 3 is disabled by a
                // shrinkage deck with Sequence 3, but not by one with Sequence 5.
                if ((DeckTypesEnum)deckType.DeckTypeId == DeckTypesEnum.Deck_Shrinkage_Percent)
                {
                    if (stream.ProdStreamDeckList.Any(deck =>
                        (DeckTypesEnum)deck.CorpDeckTypesId == DeckTypesEnum.Deck_Shrinkage_Percent &&
                        deck.Sequence == menuItem.Sequence))
                    {
                        menuItem.IsEnabled = false;
                        continue;
                    }
                }

                if ((DeckTypesEnum)deckType.DeckTypeId == DeckTypesEnum.Deck_Percent_Escalation)
                {
                    if (stream.ProdStreamDeckList.Any(deck => (DeckTypesEnum)deck.CorpDeckTypesId == DeckTypesEnum.Deck_Percent_Escalation &&
                        deck.Sequence == menuItem.Sequence))
                    {
                        menuItem.IsEnabled = false;
                        continue;
                    }
                }

                // Every item that reaches this point, including price, shrinkage or escalation
                // items that passed the checks above, is enabled only when no existing deck has
                // the same label. Labels are trimmed and compared ignoring case, so an existing "
                // Add Diff" blocks "add diff".
                CaseProductStreamCl localStream = parameter.Item1;
                DeckSetStruc localDeck = parameter.Item2;
                menuItem.IsEnabled = localStream.ProdStreamDeckList.All(deck => 
                    !string.Equals(deck.DeckTypeLabel.Trim(), localDeck.Label.Trim(), StringComparison.CurrentCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Gets the parent deck for the specified model deck segment model class.
        /// </summary>
        /// <param name="modelDeckSegment">The model deck segment to find the parent deck for.</param>
        /// <returns>Returns the parent deck view model if found; otherwise, a value of null.</returns>
        private ProdStreamDeckCl GetParentDeck(ModelDeckSegmentCl modelDeckSegment)
        {
            // Searches the decks of every stream and returns the first deck whose segment list
            // contains this segment instance, or null if none does.
            return CaseProductStreamList
                .SelectMany(stream => stream.ProdStreamDeckList)
                .FirstOrDefault(deck => deck.ModelDeckSegmentList.Contains(modelDeckSegment));
        }

        /// <summary>
        /// Gets the parent stream for the specified deck view model.
        /// </summary>
        /// <param name="deck">The deck to find the parent stream for.</param>
        /// <returns>Returns the parent stream if found; otherwise, a value of null.</returns>
        private CaseProductStreamCl GetParentStream(ProdStreamDeckCl deck)
        {
            // Returns the first stream whose deck list contains this deck instance, or null if
            // none does.
            return CaseProductStreamList.FirstOrDefault(stream => stream.ProdStreamDeckList.Contains(deck));
        }

        /// <summary>
        /// Returns the segment's index within its parent deck together with that deck. The segment
        /// must belong to a deck in CaseProductStreamList, because the parent deck is used without
        /// a null check.
        /// </summary>
        private Tuple<int, ProdStreamDeckCl> GetInsertInfoFromDeckSegment(ModelDeckSegmentCl deck)
        {
            ProdStreamDeckCl parentDeck = GetParentDeck(deck);
            return new Tuple<int, ProdStreamDeckCl>(parentDeck.ModelDeckSegmentList.IndexOf(deck), parentDeck);
        }

        /// <summary>
        /// Resets the specified deck.
        /// </summary>
        /// <param name="deck">The deck to reset.</param>
        private void ResetDeck(ProdStreamDeckCl deck)
        {
            // A null deck, or a deck no stream owns, is ignored.
            if (deck == null)
            {
                return;
            }

            CaseProductStreamCl parentStream = GetParentStream(deck);

            if (parentStream == null)
            {
                return;
            }

            // The position and expansion state are read before DeleteDeckFromStream runs, so the
            // fresh deck can take the same slot and the same expanded state.
            int deckIndex = parentStream.ProdStreamDeckList.IndexOf(deck);
            bool replacedDeckIsExpanded = ExpandedItems.Contains(deck);
            DeleteDeckFromStream(deck, true);

            // Looks up the default deck definition with the same deck type id in
            // _currentProductDefaults. AddDeck then builds a blank deck of that type at the old
            // index.
            DeckSetStruc defaultDeck = _currentProductDefaults.DefaultDecks
                .FirstOrDefault(product => product.DeckTypeId == deck.CorpDeckTypesId);

            ProdStreamDeckCl newDeck = AddDeck(parentStream, defaultDeck, deckIndex);

            // Re-expands the replacement so the user's view does not collapse after a reset.
            if (replacedDeckIsExpanded)
            {
                ExpandedItems.Add(newDeck);
            }
        }

        /// <summary>
        /// Unpublis the source model of the specified deck
        /// </summary>
        /// <param name="deck">The deck to unpublish the source model</param>
        private void UnpublishDeckModel(ProdStreamDeckCl deck)
        {
            // A null deck, or a deck no stream owns, is left untouched.
            if (deck == null)
            {
                return;
            }

            CaseProductStreamCl parentStream = CaseProductStreamList.FirstOrDefault(stream => stream.ProdStreamDeckList.Contains(deck));

            if (parentStream == null)
            {
                return;
            }
            // Builds an unpublished copy of the deck's model with Insert status. The id is
            // negated, so ModelDeckId 57 becomes -57. Units are copied from the old model deck,
            // and the callbacks send later price and date changes back to the owning stream.
            ModelDeckCl newModelDeck = new ModelDeckCl(true)
            {
                ModelDeckId = (deck.ModelDeckId * -1),
                Sequence = deck.Sequence,
                CorpDeckTypesId = deck.CorpDeckTypesId,
                CorpStreamId = deck.CorpStreamId,
                CorpProductId = deck.CorpProductId,
                ProdStreamId = deck.ProdStreamId,
                IsEnergyFactor = deck.IsEnergyFactor,
                CaseProductStreamId = deck.CaseProductStreamId,
                DeckTypeLabel = deck.DeckTypeLabel,
                CorpQualfierTypesId = deck.CorpQualfierTypesId,
                UpdatePriceCallback = UpdateResolvedPrice,
                UpdateResolvedDateCallback = UpdateResolvedDate,
                Action = deck.Action,
                UnitId = deck.ModelDeck.UnitId,
                UnitText = deck.ModelDeck.UnitText,
                DUnitId = deck.ModelDeck.DUnitId,
                DUnitText = deck.ModelDeck.DUnitText,
                ModelDeckSegmentList = new SortableObservableCollection<ModelDeckSegmentCl>(),
                IsPublished = false,
                StartDate = deck.StartDate,
                ProductLabel = deck.ProductLabel,
                CapValue = deck.CapValue,
                Dirty = RecordStatus.Insert
            };

            newModelDeck.DecLoading();

            // The qualifier type copied above is overwritten based on the parent stream: revenue
            // streams use Prices, expense streams use Expenses, and any other stream uses None.
            switch (parentStream.StreamType)
            {
                case (int)StreamTypeEnum.Rev:
                    newModelDeck.CorpQualfierTypesId = (int)CorpQualifierTypeEnum.Prices;
                    break;

                case (int)StreamTypeEnum.Exp:
                    newModelDeck.CorpQualfierTypesId = (int)CorpQualifierTypeEnum.Expenses;
                    break;

                default:
                    newModelDeck.CorpQualfierTypesId = (int)CorpQualifierTypeEnum.None; // no qualifier
                    break;
            }
            // Initialize runs only after the qualifier type has been settled by the switch.
            newModelDeck.Initialize();

            // Copied segments get ids that count down from -1: the first segment gets -1, the
            // second -2, and so on. Each copy keeps the published segment's value, sequence,
            // length and grid id.
            int segmentId = -1;
            foreach (ModelDeckSegmentCl oldSegment in deck.ModelDeck.ModelDeckSegmentList)
            {
                ModelDeckSegmentCl deckSegment = new ModelDeckSegmentCl(newModelDeck)
                {
                    ModelDeckId = deck.ModelDeckId * -1,
                    ModelDeckSegmentId = segmentId--,
                    SegmentValue = oldSegment.SegmentValue,
                    Sequence = oldSegment.Sequence,
                    Length = oldSegment.Length,
                    GridId = oldSegment.GridId,
                    Dirty = RecordStatus.Insert
                };
                newModelDeck.AddSegment(deckSegment);
            }

            // The published deck is removed before segments are recalculated and the new deck is
            // inserted; false is passed here where ResetDeck passes true.
            DeleteDeckFromStream(deck, false);
            newModelDeck.UpdateSegments(updatePrices: false);

            // Wraps the copied model in a new stream deck with a fresh GridId and carries over the
            // old deck's identifiers, qualifier, deck type, label and cap.
            ProdStreamDeckCl newStreamDeck = new ProdStreamDeckCl(newModelDeck, StreamType)
            {
                GridId = Guid.NewGuid(),
                Sequence = deck.Sequence,
                CaseProductStreamId = deck.CaseProductStreamId,
                CorpProductId = deck.CorpProductId,
                CorpStreamId = deck.CorpStreamId,
                ProdStreamId = deck.CorpStreamId,
                Action = deck.Action,
                CorpQualfierTypesId = deck.CorpQualfierTypesId,
                CorpQualifierId = deck.CorpQualifierId,
                CorpDeckTypeId = deck.CorpDeckTypeId,
                CorpDeckTypesId = deck.CorpDeckTypesId,
                DeckTypeLabel = deck.DeckTypeLabel,
                CapValue = deck.CapValue,
                Dirty = RecordStatus.Insert
            };

            // Aligns every segment's ModelDeckId with the id the new stream deck reports.
            foreach (ModelDeckSegmentCl segment in newStreamDeck.ModelDeckSegmentList)
            {
                segment.ModelDeckId = newStreamDeck.ModelDeckId;
            }

            // The new deck gets fresh options built from its own product and settings.
            newStreamDeck.SourceOptions = GenerateDeckOptions(newStreamDeck);

            // Keeps the energy factor deck's unit when unpublishing it
            if(newModelDeck.CorpDeckTypesId==(int)DeckTypesEnum.Deck_Energy_Factor)
            {
                // Energy-factor decks take the energy price unit for the case's convention instead
                // of the unit copied from the old model.
                newModelDeck.UnitId = ProductsFunc.NUnitId(CurrentCaseCl.Instance.CorpConventionId, ProductsFunc.ProductId("Energy_Factor"));
                newModelDeck.UnitText = GasEnergyPriceCl.EnergyPriceDeckLabels(CurrentCaseCl.Instance.CorpConventionId);
            }

            newStreamDeck.Action = deck.Action;
            // Inserts the new deck at index Sequence - 1, so a deck with Sequence 1 goes to index
            // 0.
            AddDeckToProductStream(parentStream, newStreamDeck, deck.Sequence - 1);
            DeckEditorHelper.ReportModelChange(newModelDeck, RecordStatus.Change);

            // Expansion only needs to be carried over when the old deck was expanded.
            if (!ExpandedItems.Contains(deck))
            {
                return;
            }

            // Records the stream id and new sequence as a replaced expanded deck, then moves
            // expansion from the old deck to the new one.
            _replacedExpandedDecks.Add(new Tuple<int, int>(parentStream.CaseProductStreamId, newStreamDeck.Sequence));
            CollapseItem(deck);
            ExpandItem(newStreamDeck);

            // When the old deck's source model is a price or differential model and IsUsed is
            // false, the major-phase cap is enabled again on both that model's options and its
            // source options.
            if (deck.ModelDeck.Model != null)
            {
                if (deck.ModelDeck.Model.DeckTypesId == (int)DeckTypesEnum.Deck_Price ||
                    deck.ModelDeck.Model.DeckTypesId == (int)DeckTypesEnum.Deck_Add_Differential ||
                    deck.ModelDeck.Model.DeckTypesId == (int)DeckTypesEnum.Deck_Percent_Differential)
                {
                    if (deck.ModelDeck.Model.IsUsed == false)
                    {
                        deck.ModelDeck.Model.Options.EnableMajorPhaseCap = true;
                        deck.ModelDeck.Model.SourceOptions.EnableMajorPhaseCap = true;
                    }
                }
            }

        }

        /// <summary>
        /// Replaces an exiting deck with a published deck
        /// </summary>
        /// <param name="model">The published model to use in the replacement</param>
        /// <param name="targetDeck">The deck that is going to be replaced</param>
        /// <returns>The new deck that replaced the old deck</returns>
        private ProdStreamDeckCl ReplaceDeck(ModelDeckModelsCl model, ProdStreamDeckCl targetDeck)
        {
            // Returns null when there is nothing to replace or no stream owns the target deck.
            if (model == null || targetDeck == null)
            {
                return null;
            }

            CaseProductStreamCl parentStream = CaseProductStreamList.FirstOrDefault(stream => stream.ProdStreamDeckList.Contains(targetDeck));

            if (parentStream == null)
            {
                return null;
            }

            // The translator builds the replacement from the published model; a null result ends
            // the call before the stream is changed.
            ProdStreamDeckCl newProdStreamDeck = _modelTranslator.GenerateReplacementDeckFromModel(parentStream, targetDeck, model);

            if (newProdStreamDeck == null)
            {
                return null;
            }

            // Sequences are sorted before the index is read, so the replacement lands where the
            // target sits in Sequence order.
            UpdateDeckSequences(parentStream.ProdStreamDeckList);

            int deckIndex = parentStream.ProdStreamDeckList.IndexOf(targetDeck);
            DeleteDeckFromStream(targetDeck, false);

            // The loading count is raised around the list edits and lowered again by the
            // DecLoading call below.
            IncLoading();

            // An index at or past the end, which happens when the target was the last deck,
            // appends the replacement; any other index inserts it in place. The cast reaches the
            // deck list declared on CaseProductStreamStruc, which is kept in step with the view
            // model's list.
            if (deckIndex >= parentStream.ProdStreamDeckList.Count)
            {
                parentStream.ProdStreamDeckList.Add(newProdStreamDeck);
                ((CaseProductStreamStruc)parentStream).ProdStreamDeckList.Add(newProdStreamDeck);
            }
            else
            {
                parentStream.ProdStreamDeckList.Insert(deckIndex, newProdStreamDeck);
                ((CaseProductStreamStruc)parentStream).ProdStreamDeckList.Insert(deckIndex, newProdStreamDeck);
            }

            UpdateDeckSequences(parentStream.ProdStreamDeckList);

            DecLoading();

            // The model change is reported only when no outer loading is still active.
            if (Loading <= 0)
            {
                DeckEditorHelper.ReportModelChange(newProdStreamDeck.ModelDeck, RecordStatus.Change);
            }

            // Price information is refreshed for the stream, and a new price deck also rebuilds
            // the stream's unit-type menu from its product defaults.
            parentStream.UpdatePriceInformation();
            if (newProdStreamDeck.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Price)
            {
                ProductDefaults defaults = ProductList.FirstOrDefault(prod => prod.CorpProductId == parentStream.CorpProductId);
                InitializeChangeUnitTypeMenu(parentStream, defaults);
            }
            // When the target deck was expanded, its expansion moves to the replacement and is
            // recorded the same way as in UnpublishDeckModel.
            if (!ExpandedItems.Contains(targetDeck))
            {
                return newProdStreamDeck;
            }

            _replacedExpandedDecks.Add(new Tuple<int, int>(parentStream.CaseProductStreamId, newProdStreamDeck.Sequence));
            CollapseItem(targetDeck);
            ExpandItem(newProdStreamDeck);

            return newProdStreamDeck;
        }

        /// <summary>
        /// Generates new deck options for the specified deck.
        /// </summary>
        /// <param name="deck">The deck to create deck options for.</param>
        /// <returns>A new instance of deck options.</returns>
        private static DeckOptionsViewModel GenerateDeckOptions(ProdStreamDeckCl deck)
        {
            // Fixed and the major-phase cap come from the deck. The cap option can be changed only
            // when the deck's product is not the case's major phase.
            return new DeckOptionsViewModel
            {
                Title = string.Format(Properties.DeckEditorOptionsTitleLabel, deck.DeckTypeLabel),
                Fixed = deck.Fixed,
                MajorPhaseCap = deck.UntilMajorPhaseCap,
                DisplayFixed = true,
                DisplayMajorPhaseCap = true,
                EnableMajorPhaseCap = CurrentCaseCl.Instance.MajorPhase != deck.CorpProductId,
                IsDirty = false
            };
        }

        /// <summary>
        /// Gets the default action for the specified deck type ID.
        /// </summary>
        /// <param name="pDeckTypesId">The deck ID to get the default action from.</param>
        /// <param name="pAlt">Does the new deck need to be the ALT version.</param>
        /// <returns>The default deck action.</returns>
        private Deck_ActionsEnum GetDefaultAction(int pDeckTypesId, bool pAlt)
        {
            // Maps a deck type to its starting action. For example, price and energy-factor decks
            // multiply, differential and escalation decks add, and shrinkage and any unlisted type
            // use percent.
            switch ((DeckTypesEnum)pDeckTypesId)
            {
                case DeckTypesEnum.Deck_Price:
                case DeckTypesEnum.Deck_Energy_Factor:
                    return Deck_ActionsEnum.Deck_Multi;

                case DeckTypesEnum.Deck_Percent_Differential:
                case DeckTypesEnum.Deck_Add_Differential:
                    return Deck_ActionsEnum.Deck_Add;

                case DeckTypesEnum.Deck_Shrinkage_Percent:
                    return Deck_ActionsEnum.Deck_Pct;

                case DeckTypesEnum.Deck_Percent_Escalation:
                    return Deck_ActionsEnum.Deck_Add;

                default:
                    return Deck_ActionsEnum.Deck_Pct;
            }
        }

        /// <summary>
        /// Gets the default stream for the specified product.
        /// </summary>
        /// <param name="defaults">The product defaults to use when getting the default stream.</param>
        /// <returns>The default stream for the specified product.</returns>
        private CorpStreamStruc GetDefaultStreamType(ProductDefaults defaults)
        {
            // DefaultStreams must hold at least one entry, because First throws on an empty
            // sequence. The first stream's id is the fallback when no branch below applies.
            if (defaults == null)
            {
                throw new ArgumentNullException(nameof(defaults));
            }

            int streamType = defaults.DefaultStreams.First().StreamId;

            // Expense and shrinkage views pick their own stream type. In a revenue view, Gas,
            // Non_Gas and Scalar products pick revenue, Cash picks Tax, and the one listed pseudo
            // product picks Base.
            if (StreamType == StreamTypeEnum.Exp)
            {
                streamType = (int)StreamTypeEnum.Exp;
            }
            else if (StreamType == StreamTypeEnum.Shr)
            {
                streamType = (int)StreamTypeEnum.Shr;
            }
            else if (StreamType == StreamTypeEnum.Rev)
            {
                switch (defaults.ProductType)
                {
                    case Product_TypesEnum.Gas:
                    case Product_TypesEnum.Non_Gas:
                    case Product_TypesEnum.Scalar:
                        streamType = (int)StreamTypeEnum.Rev;
                        break;

                    case Product_TypesEnum.Cash:
                        streamType = (int)StreamTypeEnum.Tax;
                        break;

                    case Product_TypesEnum.Pseudo:
                        if (defaults.CorpProductId == 10004)
                        {
                            streamType = (int)StreamTypeEnum.Base;
                        }
                        break;
                }
            }

            // Returns null when the product defaults have no stream of the chosen type.
            return defaults.DefaultStreams.FirstOrDefault(stream => stream.StreamId == streamType);
        }

        private void UpdateResolvedDate(ModelDeckCl model)
        {
            // Called back by a model deck; finds the stream that holds a deck wrapping this model
            // and passes the model's resolved start date to that stream, or does nothing if no
            // stream holds it.
            CaseProductStreamCl productStream = CaseProductStreamList.FirstOrDefault(stream => stream.ProdStreamDeckList.FirstOrDefault(deck => deck.ModelDeck == model) != null);
            if (productStream == null)
            {
                return;
            }
            UpdateResolvedDate(productStream, model.ResolvedStartDate);
        }

        private static void UpdateResolvedDate(CaseProductStreamCl stream, DateTime pResolvedDate)
        {
            stream.UpdateResolvedDate(pResolvedDate);
        }

        private void UpdateResolvedPrice(ModelDeckCl model)
        {
            // Called back by a model deck; finds the stream that holds a deck wrapping this model
            // and refreshes that stream's price information, or does nothing if no stream holds
            // it.
            CaseProductStreamCl productStream = CaseProductStreamList.FirstOrDefault(stream => stream.ProdStreamDeckList.FirstOrDefault(deck => deck.ModelDeck == model) != null);

            if (productStream == null)
            {
                return;
            }

            UpdateResolvedPrice(productStream);
        }

        private static void UpdateResolvedPrice(CaseProductStreamCl stream)
        {
            stream.UpdatePriceInformation();
        }

        private ProdStreamDeckCl CreateNewDeck(CaseProductStreamCl productStream, DeckSetStruc deckType)
        {
            // The new id is one more than the largest MaxModelDeckId across all streams, negated.
            // A maximum of 12 gives -13, and with no streams the id is -1.
            int maxProductId = CaseProductStreamList.Any() ? CaseProductStreamList.Max(x => x.MaxModelDeckId) + 1 : 1;

            ModelDeckCl newModelDeck = new ModelDeckCl(false)
            {
                ModelDeckId = (maxProductId * -1),
                Sequence = deckType.DeckSequence,
                CorpDeckTypesId = deckType.DeckTypeId,
                CorpProductId = productStream.CorpProductId,
                CorpStreamId = productStream.CorpStreamId,
                ProdStreamId = productStream.CorpStreamId,
                CaseProductStreamId = productStream.CaseProductStreamId,
                DeckTypeLabel = deckType.Label,
                CorpQualfierTypesId = (int)StreamType,
                ModelDeckSegmentList = new SortableObservableCollection<ModelDeckSegmentCl>(),
                Action = GetDefaultAction(deckType.DeckTypeId, productStream.ProdStreamDeckList.Count == 1),
                Dirty = RecordStatus.Insert
            };
            // Energy factor decks use the energy price units
            if (newModelDeck.CorpDeckTypesId==(int)DeckTypesEnum.Deck_Energy_Factor)
            {
                 newModelDeck.UnitId  = ProductsFunc.NUnitId(CurrentCaseCl.Instance.CorpConventionId, ProductsFunc.ProductId("Energy_Factor"));
                 newModelDeck.UnitText =   GasEnergyPriceCl.EnergyPriceDeckLabels(CurrentCaseCl.Instance.CorpConventionId);
            }
            // Initialize runs before AddNewSegment, so every new deck starts with one segment.
            newModelDeck.Initialize();
            newModelDeck.AddNewSegment();

            // The stream deck uses the model's id, type and sequence, a fresh GridId, and the
            // current user's qualifier id for this view's stream type.
            ProdStreamDeckCl newProdStreamDeck = new ProdStreamDeckCl(newModelDeck, StreamType)
            {
                Dirty = RecordStatus.Insert,
                ModelDeckId = newModelDeck.ModelDeckId,
                GridId = Guid.NewGuid(),
                Sequence = newModelDeck.Sequence,
                CaseProductStreamId = productStream.CaseProductStreamId,
                CorpProductId = productStream.CorpProductId,
                CorpStreamId = productStream.CorpStreamId,
                ProdStreamId = productStream.CorpStreamId,
                CorpQualfierTypesId = (int)StreamType,
                CorpQualifierId = CurrentUserClass.Instance.GetQualifierId(StreamType),
                CorpDeckTypeId = newModelDeck.CorpDeckTypeId,
                CorpDeckTypesId = newModelDeck.CorpDeckTypesId,
                DeckTypeLabel = newModelDeck.DeckTypeLabel
            };

            // The callbacks tie later price and date changes in the model back to this view
            // model's stream refresh methods.
            newModelDeck.UpdatePriceCallback = UpdateResolvedPrice;
            newModelDeck.UpdateResolvedDateCallback = UpdateResolvedDate;
            newProdStreamDeck.SourceOptions = GenerateDeckOptions(newProdStreamDeck);

            return newProdStreamDeck;
        }

        private static ModelDeckStruc GetValidModelDeck(ProdStreamDeckStruc deck)
        {
            // A deck with no model decks gets an empty model struct that carries only its product,
            // deck type and stream ids.
            if (deck.modelDeckList == null || deck.modelDeckList.Count == 0)
            {
                return new ModelDeckStruc()
                {
                    ModelDeckSegmentList = new PRIVARA.PhdSql.Tables.CurrentCase.ModelDeckSegmentListCl(),
                    CorpProductId = deck.CorpProductId,
                    CorpDeckTypesId = deck.CorpDeckTypesId,
                    CaseProductStreamId = deck.CaseProductStreamId
                };
            }

            // Otherwise the first model deck is used, and its product, stream, deck type and
            // case-stream ids are overwritten from the deck.
            ModelDeckStruc retVal = deck.modelDeckList[0];
            retVal.CorpProductId = deck.CorpProductId;
            retVal.ProdStreamId = deck.CorpStreamId;
            retVal.CorpDeckTypesId = deck.CorpDeckTypesId;
            retVal.CaseProductStreamId = deck.CaseProductStreamId;
            return retVal;
        }

        private void UpdateDeckSequences(IList<ProdStreamDeckCl> decks)
        {
            // A null list or a list with one deck or fewer needs no reordering. Any other list
            // must be an ObservableCollection for the cast below to succeed.
            if (decks == null || decks.Count <= 1)
            {
                return;
            }

            List<ProdStreamDeckCl> ordered = decks.OrderBy(x => x.Sequence).ToList();
            ObservableCollection<ProdStreamDeckCl> observableDecks = (ObservableCollection<ProdStreamDeckCl>)decks;

            foreach (ProdStreamDeckCl deck in ordered)
            {
                // Moves each deck to its index in the Sequence-sorted snapshot, so the collection
                // raises move notifications. For example, sequences [3,1,2] become [1,3,2] after
                // the first move and [1,2,3] after the second, and the third move leaves the order
                // unchanged.
                observableDecks.Move(observableDecks.IndexOf(deck), ordered.IndexOf(deck));
            }
        }

        private void SetDirty()
        {
            // Only an unchanged status is raised to Change; Insert, Change or Delete are kept, so
            // a new or deleted record keeps its status.
            if (this.Dirty != RecordStatus.Insert && this.Dirty != RecordStatus.Change && this.Dirty != RecordStatus.Delete)
            {
                this.Dirty = RecordStatus.Change;
            }
        }

        private void NotifyChanges(string propertyName)
        {
            // Notifications are suppressed while published models are updating or while LoadNumber
            // is above zero. Otherwise the view model is marked dirty before the event is raised.
            if (_updatingPublishedModels || LoadNumber > 0)
            { 
                return;
            }
                
            SetDirty();
            _handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void UpdateCurrentProducts()
        {
            // The emptiness notification is raised before the early return, so the UI follows the
            // list even when it is empty. In that case _currentProducts keeps its previous value.
            RaisePropertyChanged(nameof(CaseProductStreamListIsEmpty));

            if (CaseProductStreamListIsEmpty)
            {
                return;
            }

            // Holds each product label once, in the order it first appears among the streams.
            _currentProducts = CaseProductStreamList.Select(stream => stream.ProductLabel).Distinct().ToList();
        }

        #endregion

        #endregion
    }
}
